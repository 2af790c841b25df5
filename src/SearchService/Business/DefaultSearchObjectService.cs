/*
 * Resolves the application's settings first, then converts objects to documents and hands them to
 * the indexer. A delete needs only the id. All three operations share one helper, so each behaves
 * the same way when settings are missing.
 */
using Nest;
using GALREVAN.Framework.ElasticSearch.Configs;
using GALREVAN.SearchService.Entities;

namespace GALREVAN.SearchService.Business;

public class DefaultSearchObjectService<T> : ISearchObjectService<T>
{
    private readonly IElasticSearchSettingResolver _searchSettingResolver;
    private readonly ISearchDocumentConverter<T> _searchDocumentConverter;
    private readonly IObjectIndexer<T> _objectIndexer;

    public DefaultSearchObjectService(IElasticSearchSettingResolver searchSettingResolver,
        ISearchDocumentConverter<T> searchDocumentConverter, IObjectIndexer<T> objectIndexer)
    {
        _searchSettingResolver = searchSettingResolver;
        _searchDocumentConverter = searchDocumentConverter;
        _objectIndexer = objectIndexer;
    }

    public Task<IndexResponse?> IndexAsync(Guid applicationId, T obj)
    {
        // Conversion happens inside the write, so the object is not converted for an application
        // without settings.
        return WriteAsync(applicationId,
            async settings => await _objectIndexer.IndexAsync(settings, await _searchDocumentConverter.ConvertAsync(obj)));
    }

    public Task<BulkResponse?> IndexAsync(Guid applicationId, IEnumerable<T> objs)
    {
        return WriteAsync(applicationId, async settings =>
        {
            var documents = new List<SearchDocumentResponseModel>();
            // Objects are converted one at a time in order, and are enumerated only once settings
            // exist.
            foreach (var obj in objs)
            {
                documents.Add(await _searchDocumentConverter.ConvertAsync(obj));
            }

            return await _objectIndexer.IndexManyAsync(settings, documents);
        });
    }

    public Task<DeleteResponse?> DeleteAsync(Guid applicationId, Guid id)
    {
        // id.ToString() gives the same dashed form the builder gets from a Guid Id, so it targets
        // the document indexed for that object.
        return WriteAsync(applicationId, settings => _objectIndexer.DeleteAsync(settings, id.ToString()));
    }

    /// <summary>
    /// Runs the write with the application's settings; null where it has none or the answer is not valid.
    /// </summary>
    private async Task<TResponse?> WriteAsync<TResponse>(Guid applicationId,
        Func<ElasticSearchSettings, Task<TResponse>> write) where TResponse : class, IResponse
    {
        var settings = _searchSettingResolver.GetSetting(applicationId.ToString());
        if (settings == null)
        {
            return null;
        }

        var response = await write(settings);
        // An invalid answer becomes null, and the caller gets none of its details.
        return response.IsValid ? response : null;
    }
}
