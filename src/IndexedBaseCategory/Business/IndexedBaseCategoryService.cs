/*
 * Serves paged category lists from an Elasticsearch index when the caller asks for it, and from
 * the base repository path otherwise. GetAllAsync picks the route. The search route builds a NEST
 * query from the query model, runs it against the index named by the application's settings, and
 * then reloads the matching entities by id through the base service. The query builders combine
 * term filters with &=, and each builder is virtual, so one part of the query can be overridden
 * without touching the rest.
 */
using System.Linq.Expressions;
using Nest;
using GALREVAN.BaseCategories.Models;
using GALREVAN.BaseCategory.Business;
using GALREVAN.BaseCategory.Business.Interceptors;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.ElasticSearch;
using GALREVAN.Framework.ElasticSearch.Configs;
using GALREVAN.Metadata.Models.Query;
using GALREVAN.SearchService.Business;
using GALREVAN.SearchService.Business.Core;
using GALREVAN.SearchService.Common;
using GALREVAN.SearchService.Entities;

namespace GALREVAN.IndexedBaseCategory.Business;

public class IndexedBaseCategoryService : BaseCategoryService, IBaseCategoryService
{
    /// <summary>
    /// Resolves Elasticsearch settings per application id.
    /// </summary>
    private readonly IElasticSearchSettingResolver _searchSettingResolver;
    private readonly IEsQueryHelper _esQueryHelper;

    public IndexedBaseCategoryService(
        IBaseCategoryRepository baseCategoryRepository,
        IEnumerable<IBaseCategoryBeforeSaveInterceptor> baseCategoryBeforeSaveInterceptors,
        IEnumerable<IBaseCategoryAfterSavedInterceptor> baseCategoryAfterSavedInterceptors,
        IEnumerable<IBaseCategoryAfterDeletedInterceptor> baseCategoryAfterDeletedInterceptors,
        IEnumerable<IBaseCategoryBeforeDeletedInterceptor> baseCategoryBeforeDeletedInterceptors,
        IElasticSearchSettingResolver searchSettingResolver, IEsQueryHelper esQueryHelper) : base(baseCategoryRepository,
        baseCategoryBeforeSaveInterceptors, baseCategoryAfterSavedInterceptors, baseCategoryAfterDeletedInterceptors,
        baseCategoryBeforeDeletedInterceptors)
    {
        _searchSettingResolver = searchSettingResolver;
        _esQueryHelper = esQueryHelper;
    }

    public override async Task<Pagination<BaseCategoryEntity>> GetAllAsync(Guid applicationId, string type,
        BaseCategoryQueryModel queryModel, RequestUser actor)
    {
        // Search is opt-in: a null or false UseSearchEngine keeps the repository query.
        if (queryModel.UseSearchEngine is null || !queryModel.UseSearchEngine.Value)
        {
            return await base.GetAllAsync(applicationId, type, queryModel, actor);
        }

        // Settings are looked up by the application id as a string. A null result means search is
        // not configured for this application, so the repository path is used instead.
        var settings = _searchSettingResolver.GetSetting(applicationId.ToString());
        if (settings is null)
        {
            return await base.GetAllAsync(applicationId, type, queryModel, actor);
        }

        var res = await GetAllSearchDocumentAsync(applicationId, queryModel, settings);
        // Only the ids are taken from the hits, and the entities come from ListByIdsAsync.
        // TotalRecords, CurrentPage and PageSize come from the search response, so the content can
        // hold fewer items than a page if some ids are dropped or not found.
        return new Pagination<BaseCategoryEntity>(await ConvertSearchDocumentsToBaseCategoryEntities(applicationId, type,
            res.Content), res.TotalRecords, res.CurrentPage, res.PageSize);
    }

    /// <summary>
    /// Perform query search engine to get all data and convert to Pagination.
    /// </summary>
    /// <param name="applicationId"></param>
    /// <param name="queryModel"></param>
    /// <param name="settings"></param>
    /// <returns></returns>
    public virtual async Task<Pagination<SearchDocumentResponseModel>> GetAllSearchDocumentAsync(Guid applicationId,
        BaseCategoryQueryModel queryModel, ElasticSearchSettings settings)
    {
        // A client is built from the settings on every call, and the index name is derived from
        // the same settings.
        var client = ElasticUtils.BuildClient(settings);

        //searching query object
        QueryContainer searchQuery = BuildBaseCategorySimpleQuery(applicationId, queryModel);
        var sortQuery = _esQueryHelper.BuildSimpleBaseSorts(queryModel.Sort);
        // queryModel is passed along for paging together with the query and sorts.
        return await client.GetPagedAsync<SearchDocumentResponseModel>(new SearchRequest<SearchDocumentResponseModel>(
            ElasticUtils.BuildIndexName(settings))
        {
            Query = searchQuery,
            Sort = sortQuery,
        }, queryModel);
    }

    /// <summary>
    /// Build query container to get according domain objects.
    /// </summary>
    /// <param name="applicationId"></param>
    /// <param name="query"></param>
    /// <returns></returns>
    public virtual QueryContainer BuildBaseCategorySimpleQuery(Guid applicationId, BaseCategoryQueryModel query)
    {
        QueryContainer? searchQuery = BuildSimpleQuery(applicationId, query);
        // BuildTextSearchQuery returns null when neither ListTextSearch nor FullTextSearch is set.
        // NEST treats a null operand of &= as absent, so in that case the filter stays as it was.
        searchQuery &= BuildTextSearchQuery(query);

        if (query.MetaDataQueries != null && query.MetaDataQueries.Any())
        {
            searchQuery &= _esQueryHelper.BuildMetadataSearch(query, query.MinimumShouldMatch);
        }

        if (!string.IsNullOrEmpty(query.Type))
        {
            searchQuery &= new TermQuery
            {
                Field = Infer.Field<SearchDocumentResponseModel>(x =>
                    x.ObjectType.Suffix("keyword")),
                Value = query.Type,
            };
        }

        // Every search is limited to documents whose originalType.keyword equals the entity class
        // name, which keeps documents of other types out of the results even if they are in the
        // same index.
        searchQuery &= new TermQuery
        {
            Field = Infer.Field<SearchDocumentResponseModel>(x =>
                x.Suffix("originalType").Suffix("keyword")),
            Value = typeof(BaseCategoryEntity).Name,
        };

        return searchQuery;
    }

    /// <summary>
    /// Build simple query cross id, available and is not deleted.
    /// </summary>
    /// <param name="applicationId"></param>
    /// <param name="queryModel"></param>
    /// <returns></returns>
    public virtual QueryContainer BuildSimpleQuery(Guid applicationId, PaginationRequest queryModel)
    {
        // Starts from null, so the first &= simply yields the TermQuery, because NEST drops a null
        // side when it combines queries.
        QueryContainer searchQuery = null;
        // Excludes every document whose AdditionProperties.IsDeleted is not false.
        searchQuery &= new TermQuery
        {
            Field = Infer.Field<SearchDocumentResponseModel>(x =>
                x.AdditionProperties.Suffix("IsDeleted")),
            Value = false,
        };

        searchQuery &= new TermQuery
        {
            Field = Infer.Field<SearchDocumentResponseModel>(x =>
                x.ApplicationId.Suffix("keyword")),
            Value = applicationId,
        };

        // Id and ListId narrow the results further. When both are set, a document must satisfy
        // both.
        if (queryModel.Id != null)
        {
            searchQuery &= new TermQuery
            {
                Field = Infer.Field<SearchDocumentResponseModel>(x =>
                    x.Id.Suffix("keyword")),
                Value = queryModel.Id.Value,
            };
        }

        if (queryModel.ListId != null && queryModel.ListId.Any())
        {
            searchQuery &= _esQueryHelper.BuildListSearchQuery(queryModel.ListId,
                x => x.Id.Suffix("keyword"));
        }

        return searchQuery;
    }

    /// <summary>
    /// Build query container to search text in fields property of domain object
    /// </summary>
    /// <param name="query"></param>
    /// <returns></returns>
    public virtual QueryContainer BuildTextSearchQuery(BaseCategoryQueryModel query)
    {
        QueryContainer? textSearchQuery = null;
        // The same field set is used for both the keyword list and the full-text query.
        var textSearchField = _esQueryHelper.GetTextSearchFields();
        //search in multiple fields by keywords
        if (query.ListTextSearch != null && query.ListTextSearch.Any())
        {
            textSearchQuery &= _esQueryHelper.BuildListTextSearchQuery(query.ListTextSearch, textSearchField,
                query.MinimumShouldMatch);
        }

        //search in multiple fields with query string
        if (!string.IsNullOrWhiteSpace(query.FullTextSearch))
        {
            // When both inputs are given they are ANDed, so a document must match the keyword list
            // and the query string.
            textSearchQuery &=
                _esQueryHelper.BuildFullTextSearchQuery(query.FullTextSearch, textSearchField,
                    query.MinimumShouldMatch);
        }

        return textSearchQuery;
    }

    /// <summary>
    /// Convert to Domain objects from SearchDocument
    /// </summary>
    /// <param name="applicationId"></param>
    /// <param name="type"></param>
    /// <param name="searchDocuments"></param>
    /// <returns></returns>
    protected virtual async Task<IEnumerable<BaseCategoryEntity>> ConvertSearchDocumentsToBaseCategoryEntities(
        Guid applicationId,
        string type,
        IEnumerable<SearchDocumentResponseModel> searchDocuments)
    {
        // Ids that are not GUIDs are skipped instead of throwing. For example, hits with the ids
        // "abc" and a valid GUID yield a one-element list.
        var ids = searchDocuments.Where(x => Guid.TryParse(x.Id, out _)).Select(x => Guid.Parse(x.Id)).ToList();
        return await ListByIdsAsync(applicationId, type, ids);
    }
}
