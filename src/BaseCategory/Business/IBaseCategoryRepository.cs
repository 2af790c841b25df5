using GALREVAN.BaseCategories.Models;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseCategory.Business;

/// <summary>
/// The category store.
/// </summary>
public interface IBaseCategoryRepository
{
    /// <summary>
    /// One page of an application's categories, of the type unless it is empty, in a stable order.
    /// </summary>
    Task<Pagination<BaseCategoryEntity>> GetAllAsync(Guid applicationId, string type, BaseCategoryQueryModel queryModel);
    Task<BaseCategoryEntity?> GetAsync(Guid applicationId, Guid id);
    Task<List<BaseCategoryEntity>> ListByIdsAsync(Guid applicationId, IEnumerable<Guid> ids);
    Task SaveAsync(BaseCategoryEntity category);
    Task DeleteAsync(Guid applicationId, Guid id);
}
