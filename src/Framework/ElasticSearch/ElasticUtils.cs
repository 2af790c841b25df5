using Nest;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.ElasticSearch.Configs;

namespace GALREVAN.Framework.ElasticSearch;

public static class ElasticUtils
{
    public static ElasticClient BuildClient(ElasticSearchSettings settings)
    {
        return new ElasticClient(new ConnectionSettings(new Uri(settings.Url)));
    }

    /// <summary>
    /// Elasticsearch takes no upper case in index names.
    /// </summary>
    public static string BuildIndexName(ElasticSearchSettings settings)
    {
        return settings.IndexName.ToLowerInvariant();
    }

    /// <summary>
    /// Runs the search for one page of the request, with the exact total of hits.
    /// </summary>
    public static async Task<Pagination<T>> GetPagedAsync<T>(this IElasticClient client, SearchRequest<T> request,
        PaginationRequest page) where T : class
    {
        request.From = (page.CurrentPage - 1) * page.PageSize;
        request.Size = page.PageSize;
        request.TrackTotalHits = true;
        var response = await client.SearchAsync<T>(request);
        if (!response.IsValid)
        {
            throw new InvalidOperationException(response.DebugInformation, response.OriginalException);
        }

        return new Pagination<T>(response.Documents, response.Total, page.CurrentPage, page.PageSize);
    }
}
