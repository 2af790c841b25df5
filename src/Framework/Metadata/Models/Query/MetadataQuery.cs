/*
 * One field and the value it must match as a keyword term.
 */
namespace GALREVAN.Metadata.Models.Query;

public class MetadataQuery
{
    public string? FieldName { get; set; }
    public string? Value { get; set; }
}
