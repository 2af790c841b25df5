// The caller's part: saves, searches, deletes and re-indexes a few categories of one application.
// Start the Elasticsearch stand-in first (see the README).
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GALREVAN.BaseCategories.Models;
using GALREVAN.BaseCategory.Business;
using GALREVAN.BaseService.Entities;
using GALREVAN.FileManagementService.Business.Nodes;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.IndexedBaseCategory.Business;
using GALREVAN.SearchService.Business;

// Loads appsettings.json from the build output folder, not the working directory; ApplicationId
// below must be a Guid there.
var configuration = new ConfigurationBuilder()
    .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json")).Build();
var applicationId = configuration.GetValue<Guid>("ApplicationId");
// A new actor id on every run, so the stamped creator and modifier ids differ between runs.
var actor = new RequestUser { Id = Guid.NewGuid() };
// Disposed at the end of the program by using var; the category service below comes from the root
// provider.
using var services = new ServiceCollection().AddLogging(x => x.AddConsole())
    .RegisterIndexedCategoryComponents(configuration).BuildServiceProvider();
var categoryService = services.GetRequiredService<IBaseCategoryService>();

// No Id is given, so each save gets a new Guid; the returned entity's Id becomes the apple's
// ParentId.
var fruits = await categoryService.SaveAsync(applicationId,
    new BaseCategoryEntity { Name = "Fruits", Code = "FRU", Type = "Fruit", IsActive = true }, actor);
// The only category with metadata: Color=red, besides "red" in its Name.
await categoryService.SaveAsync(applicationId, new BaseCategoryEntity
{
    Name = "Red apple", Code = "APL", Type = "Fruit", ParentId = fruits.Id, Order = 1, Status = 2, IsActive = true,
    MetadataContentObjs = { new MetadataValue { FieldName = "Color", Value = "red" } },
}, actor);
// Kept so it can be deleted later; IsActive stays false by default.
var pear = await categoryService.SaveAsync(applicationId,
    new BaseCategoryEntity { Name = "Green pear", Code = "PER", Type = "Fruit", Order = 2 }, actor);
await categoryService.SaveAsync(applicationId, new BaseCategoryEntity { Name = "Carrot", Code = "CAR", Type = "Vegetable" }, actor);

// Forces UseSearchEngine on every query and passes query.Type, or an empty string when it has
// none. An empty type means all types in the repository's rules. With mapped it prints every
// listed field, and the creation date in the universal "u" format.
async Task Print(string title, IBaseCategoryService service, BaseCategoryQueryModel query, bool mapped = false)
{
    query.UseSearchEngine = true;
    var page = await service.GetAllAsync(applicationId, query.Type ?? string.Empty, query, actor);
    Console.WriteLine($"{title}: total {page.TotalRecords}");
    foreach (var category in page.Content)
    {
        Console.WriteLine(mapped
            ? $"  {category.Name} | {category.Code} | {category.Type} | parent {category.ParentId} | status {category.Status}" +
              $" | order {category.Order} | active {category.IsActive} | created {category.CreatedOnDate:u}"
            : $"  {category.Name} | {category.Code} | {category.Type}");
    }
}

// No Type, so the search covers every type of the application.
await Print("Full-text search \"red\"", categoryService, new BaseCategoryQueryModel { FullTextSearch = "red" });
// Sort uses the form that BuildSimpleBaseSorts reads: comma-separated fields, with a leading '-'
// for descending.
await Print("Type Fruit", categoryService, new BaseCategoryQueryModel { Type = "Fruit", Sort = "title.keyword" });

// BaseCategoryService skips the delete interceptors when the id is unknown; here the id is known.
await categoryService.DeleteAsync(applicationId, pear.Id, actor);
await Print("Type Fruit after deleting Green pear", categoryService,
    new BaseCategoryQueryModel { Type = "Fruit", Sort = "title.keyword" });

// Re-indexes the application, whose id is passed as a string.
await services.GetRequiredService<ISearchIndexer>().Index(applicationId.ToString());

// FileManagementService registers the direct-mapping service in place of IBaseCategoryService.
using var fileServices = new ServiceCollection().AddLogging(x => x.AddConsole())
    .RegisterIndexedCategoryComponents(configuration)
    .AddScoped<IBaseCategoryService, DirectMappingIndexedBaseCategoryService>().BuildServiceProvider();
// mapped: true prints the wider line for each category.
await Print("Mapped from the index, type Fruit", fileServices.GetRequiredService<IBaseCategoryService>(),
    new BaseCategoryQueryModel { Type = "Fruit", Sort = "title.keyword" }, mapped: true);
