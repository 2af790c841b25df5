/*
 * Declares category indexing per application: index one category, index all of them, and remove
 * one from the index.
 */
using GALREVAN.BaseService.Entities;

namespace GALREVAN.IndexedBaseCategory.Business;

public interface ICategoryMngIndexer
{
    Task IndexCategory(Guid applicationId, BaseCategoryEntity category);
    Task IndexCategories(Guid applicationId);
    Task DeleteIndexedCategory(Guid applicationId, BaseCategoryEntity category);
}
