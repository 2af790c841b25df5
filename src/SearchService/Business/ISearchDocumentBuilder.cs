using GALREVAN.SearchService.Entities;

namespace GALREVAN.SearchService.Business;

public interface ISearchDocumentBuilder<T>
{
    /// <summary>
    /// A new document carrying the object's identity.
    /// </summary>
    SearchDocumentResponseModel Build(T obj);
}
