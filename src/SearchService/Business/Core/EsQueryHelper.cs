/*
 * Turns query model pieces into NEST sort and query objects for the search document type. It
 * builds sort fields from a comma list, term queries on metadata keyword fields, a terms query on
 * ids, and multi-match text searches over title, code and description.
 */
using System.Linq.Expressions;
using Nest;
using GALREVAN.Metadata.Models.Query;
using GALREVAN.SearchService.Common;
using GALREVAN.SearchService.Entities;

namespace GALREVAN.SearchService.Business.Core;

public class EsQueryHelper : IEsQueryHelper
{
    public List<ISort> BuildSimpleBaseSorts(string? sort)
    {
        // Example: "title.keyword, -order" gives title.keyword ascending, then order descending;
        // null or blank gives no sorts.
        return (sort ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(x => (ISort)new FieldSort
            {
                Field = x.TrimStart('-'),
                Order = x.StartsWith('-') ? SortOrder.Descending : SortOrder.Ascending,
            }).ToList();
    }

    /// <summary>
    /// Each metadata query must match, unless minimumShouldMatch says how many must.
    /// </summary>
    public QueryContainer BuildMetadataSearch(MetadataQueryModel queryModel, string? minimumShouldMatch)
    {
        var queries = (queryModel.MetaDataQueries ?? new List<MetadataQuery>()).Select(x => (QueryContainer)new TermQuery
        {
            // FieldName Color becomes the field metadata.Color.keyword, matched against the exact
            // value.
            Field = $"metadata.{x.FieldName}.keyword",
            Value = x.Value,
        }).ToList();
        return new BoolQuery
        {
            Should = queries,
            MinimumShouldMatch = minimumShouldMatch ?? queries.Count.ToString(),
        };
    }

    public QueryContainer BuildListSearchQuery(IEnumerable<Guid> ids,
        Expression<Func<SearchDocumentResponseModel, object>> field)
    {
        // The Guids are boxed into objects for a terms match on the chosen field.
        return new TermsQuery { Field = field, Terms = ids.Cast<object>() };
    }

    public Fields GetTextSearchFields()
    {
        return Infer.Fields<SearchDocumentResponseModel>(x => x.Title, x => x.Code, x => x.Description);
    }

    public QueryContainer BuildListTextSearchQuery(IEnumerable<string> texts, Fields fields, string? minimumShouldMatch)
    {
        return new BoolQuery
        {
            Should = texts.Select(x => (QueryContainer)new MultiMatchQuery { Query = x, Fields = fields }).ToList(),
            MinimumShouldMatch = minimumShouldMatch ?? "1",
        };
    }

    public QueryContainer BuildFullTextSearchQuery(string text, Fields fields, string? minimumShouldMatch)
    {
        return new MultiMatchQuery
        {
            Query = text,
            Fields = fields,
            MinimumShouldMatch = minimumShouldMatch != null ? (MinimumShouldMatch)minimumShouldMatch : null,
        };
    }
}
