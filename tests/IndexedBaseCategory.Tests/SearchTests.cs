using System.Net;
using System.Net.Sockets;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.BaseCategories.Models;
using GALREVAN.BaseCategory.Business;
using GALREVAN.BaseService.Entities;
using GALREVAN.FileManagementService.Business.Nodes;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Metadata.Models.Query;
using GALREVAN.SearchService.Business;
using static IndexedBaseCategory.Tests.TestServices;

namespace IndexedBaseCategory.Tests;

public class SearchTests : IClassFixture<ElasticSearchFixture>
{
    private readonly ElasticSearchFixture _elasticSearch;
    private readonly Guid _applicationId = Guid.NewGuid();

    public SearchTests(ElasticSearchFixture elasticSearch)
    {
        _elasticSearch = elasticSearch;
    }

    /// <summary>
    /// This test's application id is always added after the ids in more, and every one of them
    /// points at the stub; an application left out has no search settings at all.
    /// </summary>
    private ServiceProvider Create(LogRecorder logs, Action<IServiceCollection>? register = null, params Guid[] more)
    {
        return TestServices.Create(logs, register,
            more.Append(_applicationId).Select(x => (x, _elasticSearch.Url)).ToArray());
    }

    private static Task<GALREVAN.Framework.Common.Pagination<BaseCategoryEntity>> Search(IBaseCategoryService service,
        Guid applicationId, BaseCategoryQueryModel query, string type = "")
    {
        // The flag is set on the caller's query object itself, so a query reused after this call
        // keeps UseSearchEngine set to true.
        query.UseSearchEngine = true;
        return service.GetAllAsync(applicationId, type, query, Actor);
    }

    [Fact]
    public async Task Saving_indexes_and_deleting_unindexes_the_category()
    {
        var logs = new LogRecorder();
        using var services = Create(logs);
        var service = services.GetRequiredService<IBaseCategoryService>();
        var saved = await service.SaveAsync(_applicationId, new BaseCategoryEntity
        {
            Name = "Apple", Type = "Fruit",
            MetadataContentObjs = { new MetadataValue { FieldName = "Color", Value = "red" } },
        }, Actor);

        var found = await Search(service, _applicationId, new BaseCategoryQueryModel { Id = saved.Id });
        // Assert.Same shows that the default service hands back the stored object itself. The
        // direct-mapping service in a later test instead returns new objects built from the
        // documents.
        Assert.Same(saved, Assert.Single(found.Content));

        await service.DeleteAsync(_applicationId, saved.Id, Actor);
        Assert.Equal(0, (await Search(service, _applicationId, new BaseCategoryQueryModel { Id = saved.Id })).TotalRecords);
        // No error may be logged, so an index write that fails and is only logged by the service
        // still fails this test.
        Assert.Empty(logs.Errors);
    }

    [Fact]
    public async Task Re_indexing_puts_every_stored_category_of_a_valid_application_in_the_index()
    {
        // Guid.Empty is given search settings too, so its zero count below cannot be put down to
        // missing settings.
        using var services = Create(new LogRecorder(), null, Guid.Empty);
        var repository = services.GetRequiredService<IBaseCategoryRepository>();
        // Saves 501 categories for this application and 1 for Guid.Empty through the repository,
        // not the service, so the counts checked below come from the Index calls.
        foreach (var applicationId in Enumerable.Repeat(_applicationId, 501).Append(Guid.Empty))
        {
            await repository.SaveAsync(new BaseCategoryEntity { Id = Guid.NewGuid(), ApplicationId = applicationId });
        }

        var indexer = services.GetRequiredService<ISearchIndexer>();
        // A string that is not a Guid and Guid.Empty go in first; neither call may throw, and
        // neither may add documents to either application.
        await indexer.Index("not-a-guid");
        await indexer.Index(Guid.Empty.ToString());
        await indexer.Index(_applicationId.ToString());

        var service = services.GetRequiredService<IBaseCategoryService>();
        Assert.Equal(501, (await Search(service, _applicationId, new BaseCategoryQueryModel())).TotalRecords);
        Assert.Equal(0, (await Search(service, Guid.Empty, new BaseCategoryQueryModel())).TotalRecords);
    }

    [Fact]
    public async Task Search_listing_applies_each_filter_sort_and_page()
    {
        var otherApplicationId = Guid.NewGuid();
        using var services = Create(new LogRecorder(), null, otherApplicationId);
        var service = services.GetRequiredService<IBaseCategoryService>();
        var ids = new Dictionary<string, Guid>();
        // Code takes the first three letters of the name, for example "Car" for Carrot. "Red fig"
        // is saved as deleted, so every listing below must leave it out.
        foreach (var (name, type, color) in new[]
                 {
                     ("Red apple", "Fruit", "red"), ("Green pear", "Fruit", "green"), ("Carrot", "Vegetable", "orange"),
                     ("Red fig", "Fruit", "red"),
                 })
        {
            ids[name] = (await service.SaveAsync(_applicationId, new BaseCategoryEntity
            {
                Name = name, Type = type, Code = name[..3], IsDeleted = name == "Red fig",
                MetadataContentObjs = { new MetadataValue { FieldName = "Color", Value = color } },
            }, Actor)).Id;
        }

        await service.SaveAsync(otherApplicationId, new BaseCategoryEntity { Name = "Red cherry", Type = "Fruit" }, Actor);

        // Checks that the whole result fits on one page, then sorts the names, so the assertions
        // do not depend on the order of the hits.
        async Task<string[]> Names(BaseCategoryQueryModel query)
        {
            var page = await Search(service, _applicationId, query);
            Assert.Equal(page.TotalRecords, page.Content.Count());
            return page.Content.Select(x => x.Name!).Order().ToArray();
        }

        // Carrot is left out by its type, Red fig because it is deleted, and Red cherry because it
        // belongs to the other application.
        Assert.Equal(new[] { "Green pear", "Red apple" }, await Names(new BaseCategoryQueryModel { Type = "Fruit" }));
        // The match ignores case: "RED" finds Red apple, while Red fig stays out because it is
        // deleted.
        Assert.Equal(new[] { "Red apple" }, await Names(new BaseCategoryQueryModel { FullTextSearch = "RED" }));
        // The stub's multi_match compares whole lowercased words. "car" therefore finds Carrot
        // through its code "Car", not through a prefix of the name "Carrot".
        Assert.Equal(new[] { "Carrot" }, await Names(new BaseCategoryQueryModel { FullTextSearch = "car" }));
        var words = new List<string> { "red", "pear" };
        // By default one listed word is enough: "red" finds Red apple and "pear" finds Green pear.
        Assert.Equal(new[] { "Green pear", "Red apple" }, await Names(new BaseCategoryQueryModel { ListTextSearch = words }));
        // With "2", a category needs both words, and none has both: Red apple has only "red", and
        // Green pear has only "pear".
        Assert.Empty(await Names(new BaseCategoryQueryModel { ListTextSearch = words, MinimumShouldMatch = "2" }));
        Assert.Equal(new[] { "Carrot" }, await Names(new BaseCategoryQueryModel { Id = ids["Carrot"] }));
        // Red fig's id is in the list but it is deleted, so only two of the three ids come back.
        Assert.Equal(new[] { "Carrot", "Red apple" },
            await Names(new BaseCategoryQueryModel { ListId = new() { ids["Red apple"], ids["Carrot"], ids["Red fig"] } }));
        var red = new MetadataQuery { FieldName = "Color", Value = "red" };
        var green = new MetadataQuery { FieldName = "Color", Value = "green" };
        Assert.Equal(new[] { "Red apple" }, await Names(new BaseCategoryQueryModel { MetaDataQueries = new() { red } }));
        // Both metadata conditions are required by default, and no category is both red and green.
        // With MinimumShouldMatch "1", either colour is enough.
        Assert.Empty(await Names(new BaseCategoryQueryModel { MetaDataQueries = new() { red, green } }));
        Assert.Equal(new[] { "Green pear", "Red apple" },
            await Names(new BaseCategoryQueryModel { MetaDataQueries = new() { red, green }, MinimumShouldMatch = "1" }));

        // A leading "-" sorts descending, giving R, G, C; the stub reads "title.keyword" as the
        // title field itself.
        var sorted = await Search(service, _applicationId, new BaseCategoryQueryModel { Sort = "-title.keyword" });
        Assert.Equal(new[] { "Red apple", "Green pear", "Carrot" }, sorted.Content.Select(x => x.Name));
        // In ascending title order, page 1 holds Carrot and Green pear, and page 2 holds only Red
        // apple. Three records at two per page make two pages, which also shows that CurrentPage
        // counts from 1.
        var page = await Search(service, _applicationId,
            new BaseCategoryQueryModel { Sort = "title.keyword", PageSize = 2, CurrentPage = 2 });
        Assert.Equal("Red apple", Assert.Single(page.Content).Name);
        Assert.Equal((3L, 2), (page.TotalRecords, page.TotalPages));
    }

    [Fact]
    public async Task Direct_mapping_builds_the_categories_from_the_documents()
    {
        // The added registration comes after the default one, so GetRequiredService resolves the
        // direct-mapping service.
        using var services = Create(new LogRecorder(),
            x => x.AddScoped<IBaseCategoryService, DirectMappingIndexedBaseCategoryService>());
        var service = services.GetRequiredService<IBaseCategoryService>();
        var saved = await service.SaveAsync(_applicationId, new BaseCategoryEntity
        {
            Name = "Apple", Code = "APL", Description = "A fruit", DisplayName = "Apples", Type = "Fruit",
            ParentId = Guid.NewGuid(), Status = 3, Order = 7, c_left = 2, c_right = 5, c_level = 1, IsActive = true,
            MetadataContentObjs = { new MetadataValue { FieldName = "Color", Value = "red" } },
        }, Actor);

        var mapped = Assert.Single((await Search(service, _applicationId, new BaseCategoryQueryModel(), "Fruit")).Content);

        Assert.NotSame(saved, mapped);
        Assert.Equal(
            (saved.Id, saved.ApplicationId, "Apple", "APL", "A fruit", "Apples", "Fruit", saved.ParentId, (byte)3, 7),
            (mapped.Id, mapped.ApplicationId, mapped.Name, mapped.Code, mapped.Description, mapped.DisplayName, mapped.Type,
                mapped.ParentId, mapped.Status, mapped.Order));
        Assert.Equal((2, 5, 1, true, Actor.Id), (mapped.c_left, mapped.c_right, mapped.c_level, mapped.IsActive,
            mapped.CreatedByUserId));
        // The mapped date is compared in UTC and within one second, which tolerates a change of
        // DateTimeKind or lost sub-second precision in the round trip.
        Assert.Equal(saved.CreatedOnDate!.Value, mapped.CreatedOnDate!.Value.ToUniversalTime(), TimeSpan.FromSeconds(1));
        // Metadata is not mapped back from the document, so the list stays empty.
        Assert.Empty(mapped.MetadataContentObjs);

        // A second document is built from the saved category under a new id, with three
        // AdditionProperties set to null. It is indexed directly, so it exists only in the index,
        // not in the store.
        var document = await services.GetRequiredService<ISearchDocumentConverter<BaseCategoryEntity>>().ConvertAsync(saved);
        document.Id = Guid.NewGuid().ToString();
        foreach (var key in new[] { "Code", "ParentId", "CreatedOnDate" })
        {
            document.AdditionProperties[key] = null!;
        }
        await services.GetRequiredService<IObjectIndexer<BaseCategoryEntity>>().IndexAsync(
            services.GetRequiredService<IElasticSearchSettingResolver>().GetSetting(_applicationId.ToString())!, document);
        var withNulls = Assert.Single((await Search(service, _applicationId,
            new BaseCategoryQueryModel { Id = Guid.Parse(document.Id) }, "Fruit")).Content);
        // Code stays "APL", so the mapping reads it from the document's own Code rather than from
        // AdditionProperties, while ParentId and CreatedOnDate take the nulls.
        Assert.Equal(("APL", null, null), (withNulls.Code, withNulls.ParentId, withNulls.CreatedOnDate));
    }

    [Fact]
    public async Task Saving_while_the_search_server_is_unreachable_stores_the_category_and_logs_the_failure()
    {
        // Binding port 0 makes the system pick a free port; stopping the listener straight away
        // leaves an address where nothing answers.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();
        var logs = new LogRecorder();
        using var services = TestServices.Create(logs, null, (_applicationId, url));

        var saved = await services.GetRequiredService<IBaseCategoryService>()
            .SaveAsync(_applicationId, new BaseCategoryEntity { Name = "Apple" }, Actor);

        // The category is stored even though indexing fails, and exactly one error is logged,
        // whose formatted text is "FailedToIndexCategory".
        Assert.Same(saved, await services.GetRequiredService<IBaseCategoryRepository>().GetAsync(_applicationId, saved.Id));
        Assert.Equal("FailedToIndexCategory", Assert.Single(logs.Errors));
    }
}
