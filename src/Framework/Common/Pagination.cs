namespace GALREVAN.Framework.Common;

/// <summary>
/// One page of a listing with the total number of records it was cut from.
/// </summary>
public class Pagination<T>
{
    public Pagination(IEnumerable<T> content, long totalRecords, int currentPage, int pageSize)
    {
        Content = content;
        TotalRecords = totalRecords;
        CurrentPage = currentPage;
        PageSize = pageSize;
    }

    public IEnumerable<T> Content { get; }
    public long TotalRecords { get; }
    public int CurrentPage { get; }
    public int PageSize { get; }
    public int TotalPages => PageSize > 0 ? (int)((TotalRecords + PageSize - 1) / PageSize) : 0;
}
