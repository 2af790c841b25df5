/*
 * Writes, bulk-writes and deletes search documents in the application's index. It builds a new
 * client from the settings on every call and lowercases the index name each time.
 */
using Elasticsearch.Net;
using Nest;
using GALREVAN.Framework.ElasticSearch;
using GALREVAN.Framework.ElasticSearch.Configs;
using GALREVAN.SearchService.Entities;

namespace GALREVAN.SearchService.Business;

/// <summary>
/// Each write waits for a refresh, so that what it wrote can be searched when it returns.
/// </summary>
public class DefaultObjectIndexer<T> : IObjectIndexer<T>
{
    public async Task<IndexResponse> IndexAsync(ElasticSearchSettings settings, SearchDocumentResponseModel document)
    {
        // The document id is document.Id, so indexing the same object again replaces its earlier
        // document.
        return await ElasticUtils.BuildClient(settings).IndexAsync(document,
            x => x.Index(ElasticUtils.BuildIndexName(settings)).Id(document.Id).Refresh(Refresh.WaitFor));
    }

    public async Task<BulkResponse> IndexManyAsync(ElasticSearchSettings settings,
        IEnumerable<SearchDocumentResponseModel> documents)
    {
        // Each bulk item gets its own document id, and one refresh wait covers the whole batch.
        return await ElasticUtils.BuildClient(settings).BulkAsync(x => x.Index(ElasticUtils.BuildIndexName(settings))
            .IndexMany(documents, (descriptor, document) => descriptor.Id(document.Id)).Refresh(Refresh.WaitFor));
    }

    public async Task<DeleteResponse> DeleteAsync(ElasticSearchSettings settings, string id)
    {
        // Deletes by id in the same lowercased index name that the writes use.
        return await ElasticUtils.BuildClient(settings).DeleteAsync<SearchDocumentResponseModel>(id,
            x => x.Index(ElasticUtils.BuildIndexName(settings)).Refresh(Refresh.WaitFor));
    }
}
