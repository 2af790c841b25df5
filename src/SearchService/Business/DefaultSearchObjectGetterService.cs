/*
 * Reads a public property by name through reflection on typeof(T), not on the object's runtime
 * type.
 */
namespace GALREVAN.SearchService.Business;

public class DefaultSearchObjectGetterService<T> : ISearchObjectGetterService<T>
{
    public object? GetValue(T obj, string propertyName)
    {
        return typeof(T).GetProperty(propertyName)?.GetValue(obj);
    }
}
