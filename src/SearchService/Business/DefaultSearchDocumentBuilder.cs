/*
 * Starts a search document from an object's Id, ApplicationId and Type properties, read by name,
 * plus the name of T.
 */
using GALREVAN.SearchService.Entities;

namespace GALREVAN.SearchService.Business;

public class DefaultSearchDocumentBuilder<T> : ISearchDocumentBuilder<T>
{
    private readonly ISearchObjectGetterService<T> _searchObjectGetterService;

    public DefaultSearchDocumentBuilder(ISearchObjectGetterService<T> searchObjectGetterService)
    {
        _searchObjectGetterService = searchObjectGetterService;
    }

    public SearchDocumentResponseModel Build(T obj)
    {
        // A missing or null Id or ApplicationId becomes an empty string; a BaseCategoryEntity, for
        // example, gets OriginalType "BaseCategoryEntity".
        return new SearchDocumentResponseModel
        {
            Id = _searchObjectGetterService.GetValue(obj, "Id")?.ToString() ?? string.Empty,
            ApplicationId = _searchObjectGetterService.GetValue(obj, "ApplicationId")?.ToString() ?? string.Empty,
            ObjectType = _searchObjectGetterService.GetValue(obj, "Type")?.ToString(),
            OriginalType = typeof(T).Name,
        };
    }
}
