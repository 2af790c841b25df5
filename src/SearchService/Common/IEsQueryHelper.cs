using System.Linq.Expressions;
using Nest;
using GALREVAN.Metadata.Models.Query;
using GALREVAN.SearchService.Entities;

namespace GALREVAN.SearchService.Common;

/// <summary>
/// Builds the index queries shared by the search services.
/// </summary>
public interface IEsQueryHelper
{
    /// <summary>
    /// "a,-b" sorts on field a ascending, then on b descending.
    /// </summary>
    List<ISort> BuildSimpleBaseSorts(string? sort);
    QueryContainer BuildMetadataSearch(MetadataQueryModel queryModel, string? minimumShouldMatch);
    QueryContainer BuildListSearchQuery(IEnumerable<Guid> ids, Expression<Func<SearchDocumentResponseModel, object>> field);
    Fields GetTextSearchFields();
    QueryContainer BuildListTextSearchQuery(IEnumerable<string> texts, Fields fields, string? minimumShouldMatch);
    QueryContainer BuildFullTextSearchQuery(string text, Fields fields, string? minimumShouldMatch);
}
