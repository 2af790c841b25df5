namespace GALREVAN.SearchService.Entities;

/// <summary>
/// The document that the search index holds for one object.
/// </summary>
public class SearchDocumentResponseModel
{
    public string Id { get; set; } = string.Empty;
    public string ApplicationId { get; set; } = string.Empty;
    public string? ObjectType { get; set; }
    /// <summary>
    /// The name of the class the document was built from.
    /// </summary>
    public string? OriginalType { get; set; }
    public string? Title { get; set; }
    public string? Code { get; set; }
    public string? Description { get; set; }
    public string? ImageUrl { get; set; }
    public List<string>? LabelsObjs { get; set; }
    public List<string>? ACLObject { get; set; }
    public Dictionary<string, object> Metadata { get; set; } = new();
    public Dictionary<string, object> AdditionProperties { get; set; } = new();
}
