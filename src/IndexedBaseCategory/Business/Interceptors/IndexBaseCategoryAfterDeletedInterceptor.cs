/*
 * Hooks category deletion into search indexing: after a category is deleted, this asks the
 * category indexer to remove that category's indexed document.
 */
using GALREVAN.BaseCategory.Business.Interceptors;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Business;
using GALREVAN.SearchService.Business;
using GALREVAN.SearchService.Business.Core;
using GALREVAN.SearchService.Entities;

namespace GALREVAN.IndexedBaseCategory.Business.Interceptors;

public class IndexBaseCategoryAfterDeletedInterceptor : IBaseCategoryAfterDeletedInterceptor
{
    /// <summary>
    /// Defaults to 999 and can be changed after construction.
    /// </summary>
    public int Order { get; set; } = 999;

    private readonly ICategoryMngIndexer _categoryMngIndexer;

    public IndexBaseCategoryAfterDeletedInterceptor(ICategoryMngIndexer categoryMngIndexer)
    {
        _categoryMngIndexer = categoryMngIndexer;
    }

    public async Task Intercept(Guid applicationId, BaseCategoryEntity deletedBaseCategory,
        RequestUser actor)
    {
        // Only the application id and the deleted entity are passed on, and actor is not used.
        await _categoryMngIndexer.DeleteIndexedCategory(applicationId, deletedBaseCategory);
    }
}
