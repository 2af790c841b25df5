namespace GALREVAN.SearchService.Business;

public interface ISearchObjectGetterService<T>
{
    /// <summary>
    /// The value of the named public property of the object, null where T has none.
    /// </summary>
    object? GetValue(T obj, string propertyName);
}
