/*
 * Holds categories in a concurrent dictionary keyed by id. Every read checks the application, so a
 * row is only returned for its own application. Listing sorts by creation date, then by id, before
 * it cuts the page. Saving replaces any row with the same id.
 */
using System.Collections.Concurrent;
using GALREVAN.BaseCategories.Models;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseCategory.Business;

/// <summary>
/// Keeps the categories in memory; registered as a singleton so every scope sees the same rows.
/// </summary>
public class BaseCategoryRepository : IBaseCategoryRepository
{
    /// <summary>
    /// Keyed by category id alone; the application is a field of the row, not part of the key.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, BaseCategoryEntity> _categories = new();

    public Task<Pagination<BaseCategoryEntity>> GetAllAsync(Guid applicationId, string type,
        BaseCategoryQueryModel queryModel)
    {
        var categories = _categories.Values
            .Where(x => x.ApplicationId == applicationId && (string.IsNullOrEmpty(type) || x.Type == type))
            .OrderBy(x => x.CreatedOnDate).ThenBy(x => x.Id).ToList();
        // Pages count from 1: CurrentPage 2 with PageSize 20 skips 20 rows and takes the next 20,
        // and the total is the count before paging.
        var content = categories.Skip((queryModel.CurrentPage - 1) * queryModel.PageSize).Take(queryModel.PageSize);
        return Task.FromResult(new Pagination<BaseCategoryEntity>(content.ToList(), categories.Count,
            queryModel.CurrentPage, queryModel.PageSize));
    }

    public Task<BaseCategoryEntity?> GetAsync(Guid applicationId, Guid id)
    {
        return Task.FromResult(_categories.TryGetValue(id, out var category) && category.ApplicationId == applicationId
            ? category
            : null);
    }

    public Task<List<BaseCategoryEntity>> ListByIdsAsync(Guid applicationId, IEnumerable<Guid> ids)
    {
        // Ids that are missing or belong to another application are dropped. The rest keep the
        // order of ids, and a repeated id yields its row twice.
        return Task.FromResult(ids.Select(id => _categories.GetValueOrDefault(id))
            .Where(x => x != null && x.ApplicationId == applicationId).Select(x => x!).ToList());
    }

    public Task SaveAsync(BaseCategoryEntity category)
    {
        // Stores the reference itself, so later changes to the passed object show up in the store.
        _categories[category.Id] = category;
        return Task.CompletedTask;
    }

    public Task DeleteAsync(Guid applicationId, Guid id)
    {
        _categories.TryRemove(id, out _);
        return Task.CompletedTask;
    }
}
