/*
 * Turns one object into the document written to the search index.
 */
using GALREVAN.SearchService.Entities;

namespace GALREVAN.SearchService.Business;

public interface ISearchDocumentConverter<T>
{
    Task<SearchDocumentResponseModel> ConvertAsync(T obj);
}
