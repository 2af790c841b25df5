/*
 * Reindexes a category after each save by handing the saved entity to the category indexer.
 */
using GALREVAN.BaseCategory.Business.Interceptors;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Business;

namespace GALREVAN.IndexedBaseCategory.Business.Interceptors;

public class IndexBaseCategoryAfterSavedInterceptor : IBaseCategoryAfterSavedInterceptor
{
    /// <summary>
    /// Defaults to 999, like the delete interceptor.
    /// </summary>
    public int Order { get; set; } = 999;
    private readonly ICategoryMngIndexer _categoryMngIndexer;

    public IndexBaseCategoryAfterSavedInterceptor(ICategoryMngIndexer categoryMngIndexer)
    {
        _categoryMngIndexer = categoryMngIndexer;
    }

    public async Task Intercept(Guid applicationId, BaseCategoryEntity? oldBaseCat, BaseCategoryEntity updatedBaseCat,
        RequestUser actor)
    {
        // Only the updated entity is sent, and oldBaseCat and actor are ignored.
        await _categoryMngIndexer.IndexCategory(applicationId, updatedBaseCat);
    }
}
