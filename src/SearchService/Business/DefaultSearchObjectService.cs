using Nest;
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

    public async Task<IndexResponse?> IndexAsync(Guid applicationId, T obj)
    {
        var settings = _searchSettingResolver.GetSetting(applicationId.ToString());
        if (settings == null)
        {
            return null;
        }

        var response = await _objectIndexer.IndexAsync(settings, await _searchDocumentConverter.ConvertAsync(obj));
        return response.IsValid ? response : null;
    }

    public async Task<BulkResponse?> IndexAsync(Guid applicationId, IEnumerable<T> objs)
    {
        var settings = _searchSettingResolver.GetSetting(applicationId.ToString());
        if (settings == null)
        {
            return null;
        }

        var documents = new List<SearchDocumentResponseModel>();
        foreach (var obj in objs)
        {
            documents.Add(await _searchDocumentConverter.ConvertAsync(obj));
        }

        var response = await _objectIndexer.IndexManyAsync(settings, documents);
        return response.IsValid ? response : null;
    }

    public async Task<DeleteResponse?> DeleteAsync(Guid applicationId, Guid id)
    {
        var settings = _searchSettingResolver.GetSetting(applicationId.ToString());
        if (settings == null)
        {
            return null;
        }

        var response = await _objectIndexer.DeleteAsync(settings, id.ToString());
        return response.IsValid ? response : null;
    }
}
