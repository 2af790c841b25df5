/*
 * One named metadata value attached to a category.
 */
namespace GALREVAN.Framework.Entities.Metadata;

public class MetadataValue
{
    public string? FieldName { get; set; }
    public string? Value { get; set; }
}
