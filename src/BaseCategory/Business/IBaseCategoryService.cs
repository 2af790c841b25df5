/*
 * The operations callers use: a paged listing by type, a save that returns the stored category,
 * and a delete by id, each done for an actor.
 */
using GALREVAN.BaseCategories.Models;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseCategory.Business;

public interface IBaseCategoryService
{
    Task<Pagination<BaseCategoryEntity>> GetAllAsync(Guid applicationId, string type,
        BaseCategoryQueryModel queryModel, RequestUser actor);
    Task<BaseCategoryEntity> SaveAsync(Guid applicationId, BaseCategoryEntity category, RequestUser actor);
    Task DeleteAsync(Guid applicationId, Guid id, RequestUser actor);
}
