namespace GALREVAN.Framework.Common;

public class PaginationRequest
{
    /// <summary>
    /// The page to read, counted from 1.
    /// </summary>
    public int CurrentPage { get; set; } = 1;
    public int PageSize { get; set; } = 20;
    public Guid? Id { get; set; }
    public List<Guid>? ListId { get; set; }
}
