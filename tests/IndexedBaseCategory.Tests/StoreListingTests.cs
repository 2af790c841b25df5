/*
 * Tests that run with no search server configured. Without settings, listing gives the same
 * results whatever UseSearchEngine says, and saving stores the category but logs one error. The
 * last test uses Hangfire's in-memory storage to check that enqueuing the indexing job twice for
 * the same application creates only one job.
 */
using Hangfire;
using Hangfire.InMemory;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.BaseCategories.Models;
using GALREVAN.BaseCategory.Business;
using GALREVAN.BaseService.Entities;
using GALREVAN.IndexedBaseCategory.Business;
using static IndexedBaseCategory.Tests.TestServices;

namespace IndexedBaseCategory.Tests;

public class StoreListingTests
{
    [Fact]
    public async Task Listing_reads_the_store_unless_the_search_engine_is_asked_for_and_set_up()
    {
        var applicationId = Guid.NewGuid();
        // No engines are passed, so no application has search settings.
        using var services = Create(new LogRecorder());
        var service = services.GetRequiredService<IBaseCategoryService>();
        foreach (var (name, type) in new[] { ("Apple", "Fruit"), ("Pear", "Fruit"), ("Carrot", "Vegetable") })
        {
            await service.SaveAsync(applicationId, new BaseCategoryEntity { Name = name, Type = type }, Actor);
        }

        // Even with true, the results match the other two runs, because the search engine is not
        // set up for this application.
        foreach (var useSearchEngine in new bool?[] { null, false, true })
        {
            var fruits = await service.GetAllAsync(applicationId, "Fruit",
                new BaseCategoryQueryModel { UseSearchEngine = useSearchEngine }, Actor);
            Assert.Equal(new[] { "Apple", "Pear" }, fruits.Content.Select(x => x.Name).Order());

            var page = await service.GetAllAsync(applicationId, string.Empty,
                new BaseCategoryQueryModel { UseSearchEngine = useSearchEngine, PageSize = 2 }, Actor);
            // Three categories at two per page: the first page holds 2, and the total gives 2
            // pages.
            Assert.Equal((2, 3L, 2), (page.Content.Count(), page.TotalRecords, page.TotalPages));
        }
    }

    [Fact]
    public async Task Saving_without_search_settings_stores_the_category_and_logs_the_index_failure()
    {
        var logs = new LogRecorder();
        var applicationId = Guid.NewGuid();
        using var services = Create(logs);

        var saved = await services.GetRequiredService<IBaseCategoryService>()
            .SaveAsync(applicationId, new BaseCategoryEntity { Name = "Apple" }, Actor);

        Assert.Same(saved, await services.GetRequiredService<IBaseCategoryRepository>().GetAsync(applicationId, saved.Id));
        // The service fills ApplicationId and CreatedByUserId from its arguments, not from the
        // entity passed in.
        Assert.Equal((applicationId, Actor.Id), (saved.ApplicationId, saved.CreatedByUserId));
        Assert.Equal("FailedToIndexCategory", Assert.Single(logs.Errors));
    }

    [Fact]
    public void The_same_indexing_job_is_queued_once()
    {
        var client = new BackgroundJobClient(new InMemoryStorage());
        var applicationId = Guid.NewGuid();

        // A null job id means no job was created. The second call with the same application id
        // gets null, while a different application id queues again.
        Assert.NotNull(client.Enqueue<CategoryMngIndexer>(x => x.IndexCategories(applicationId)));
        Assert.Null(client.Enqueue<CategoryMngIndexer>(x => x.IndexCategories(applicationId)));
        Assert.NotNull(client.Enqueue<CategoryMngIndexer>(x => x.IndexCategories(Guid.NewGuid())));
    }
}
