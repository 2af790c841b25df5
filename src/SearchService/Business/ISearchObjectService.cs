using Nest;

namespace GALREVAN.SearchService.Business;

/// <summary>
/// Indexes objects of T for an application; each call gives null where the application has no
/// settings or the answer is not valid.
/// </summary>
public interface ISearchObjectService<T>
{
    Task<IndexResponse?> IndexAsync(Guid applicationId, T obj);
    Task<BulkResponse?> IndexAsync(Guid applicationId, IEnumerable<T> objs);
    Task<DeleteResponse?> DeleteAsync(Guid applicationId, Guid id);
}
