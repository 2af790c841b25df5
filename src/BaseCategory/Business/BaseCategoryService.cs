/*
 * Save stamps a category with its application, a new id if it has none, and its creator and
 * modification data. It then stores the category between the before-save and after-saved
 * interceptors. Delete loads the row first and runs the before-deleted and after-deleted
 * interceptors around the removal. Each interceptor is awaited before the next starts, so a later
 * one sees what an earlier one changed. Listing goes straight to the repository.
 */
using GALREVAN.BaseCategories.Models;
using GALREVAN.BaseCategory.Business.Interceptors;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseCategory.Business;

/// <summary>
/// Lists, saves and deletes categories in the store, running the interceptors around each change in
/// their Order.
/// </summary>
public class BaseCategoryService : IBaseCategoryService
{
    private readonly IBaseCategoryRepository _baseCategoryRepository;
    /// <summary>
    /// Every registered implementation is injected; an empty set means no interceptors of that kind
    /// run.
    /// </summary>
    private readonly IEnumerable<IBaseCategoryBeforeSaveInterceptor> _beforeSaveInterceptors;
    private readonly IEnumerable<IBaseCategoryAfterSavedInterceptor> _afterSavedInterceptors;
    private readonly IEnumerable<IBaseCategoryAfterDeletedInterceptor> _afterDeletedInterceptors;
    private readonly IEnumerable<IBaseCategoryBeforeDeletedInterceptor> _beforeDeletedInterceptors;

    public BaseCategoryService(IBaseCategoryRepository baseCategoryRepository,
        IEnumerable<IBaseCategoryBeforeSaveInterceptor> baseCategoryBeforeSaveInterceptors,
        IEnumerable<IBaseCategoryAfterSavedInterceptor> baseCategoryAfterSavedInterceptors,
        IEnumerable<IBaseCategoryAfterDeletedInterceptor> baseCategoryAfterDeletedInterceptors,
        IEnumerable<IBaseCategoryBeforeDeletedInterceptor> baseCategoryBeforeDeletedInterceptors)
    {
        _baseCategoryRepository = baseCategoryRepository;
        _beforeSaveInterceptors = baseCategoryBeforeSaveInterceptors;
        _afterSavedInterceptors = baseCategoryAfterSavedInterceptors;
        _afterDeletedInterceptors = baseCategoryAfterDeletedInterceptors;
        _beforeDeletedInterceptors = baseCategoryBeforeDeletedInterceptors;
    }

    public virtual async Task<Pagination<BaseCategoryEntity>> GetAllAsync(Guid applicationId, string type,
        BaseCategoryQueryModel queryModel, RequestUser actor)
    {
        return await _baseCategoryRepository.GetAllAsync(applicationId, type, queryModel);
    }

    /// <summary>
    /// The stored categories with the given ids, in the order of the ids, of the type unless it is empty.
    /// </summary>
    public virtual async Task<IEnumerable<BaseCategoryEntity>> ListByIdsAsync(Guid applicationId, string type,
        List<Guid> ids)
    {
        var categories = await _baseCategoryRepository.ListByIdsAsync(applicationId, ids);
        return categories.Where(x => string.IsNullOrEmpty(type) || x.Type == type);
    }

    public virtual async Task<BaseCategoryEntity> SaveAsync(Guid applicationId, BaseCategoryEntity category,
        RequestUser actor)
    {
        // Loaded before an id is assigned, so a new category has a null old row and interceptors
        // can tell a create from an update.
        var oldCategory = await _baseCategoryRepository.GetAsync(applicationId, category.Id);
        // One timestamp serves both dates, so on a first save CreatedOnDate equals
        // LastModifiedOnDate.
        var now = DateTime.UtcNow;
        if (category.Id == Guid.Empty)
        {
            category.Id = Guid.NewGuid();
        }

        category.ApplicationId = applicationId;
        // On update the creator and creation date come from the stored row, so a caller cannot
        // change them; on a first save they come from the actor and now.
        category.CreatedByUserId = oldCategory?.CreatedByUserId ?? actor.Id;
        category.CreatedOnDate = oldCategory?.CreatedOnDate ?? now;
        category.LastModifiedByUserId = actor.Id;
        category.LastModifiedOnDate = now;

        // Runs after stamping, so interceptors see the final id and dates; an exception here stops
        // the save before the store is written.
        foreach (var interceptor in _beforeSaveInterceptors.OrderBy(x => x.Order))
        {
            await interceptor.Intercept(applicationId, oldCategory, category, actor);
        }

        await _baseCategoryRepository.SaveAsync(category);

        // If an after-saved interceptor throws, the row stays stored and the later interceptors
        // don't run.
        foreach (var interceptor in _afterSavedInterceptors.OrderBy(x => x.Order))
        {
            await interceptor.Intercept(applicationId, oldCategory, category, actor);
        }

        // The same instance that was passed in, now carrying its id and stamps.
        return category;
    }

    public virtual async Task DeleteAsync(Guid applicationId, Guid id, RequestUser actor)
    {
        var category = await _baseCategoryRepository.GetAsync(applicationId, id);
        // An unknown id, or one of another application, ends here: no interceptor runs and no
        // error is raised.
        if (category == null)
        {
            return;
        }

        // An exception from a before-deleted interceptor stops the removal.
        foreach (var interceptor in _beforeDeletedInterceptors.OrderBy(x => x.Order))
        {
            await interceptor.Intercept(applicationId, category, actor);
        }

        await _baseCategoryRepository.DeleteAsync(applicationId, id);

        // After removal, interceptors still get the row as it was loaded.
        foreach (var interceptor in _afterDeletedInterceptors.OrderBy(x => x.Order))
        {
            await interceptor.Intercept(applicationId, category, actor);
        }
    }
}
