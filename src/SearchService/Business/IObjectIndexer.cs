using Nest;
using GALREVAN.Framework.ElasticSearch.Configs;
using GALREVAN.SearchService.Entities;

namespace GALREVAN.SearchService.Business;

/// <summary>
/// Writes the documents of T to the index that the settings name.
/// </summary>
public interface IObjectIndexer<T>
{
    Task<IndexResponse> IndexAsync(ElasticSearchSettings settings, SearchDocumentResponseModel document);
    Task<BulkResponse> IndexManyAsync(ElasticSearchSettings settings, IEnumerable<SearchDocumentResponseModel> documents);
    Task<DeleteResponse> DeleteAsync(ElasticSearchSettings settings, string id);
}
