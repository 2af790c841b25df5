/*
 * A category row as stored and indexed: identity and application, texts, a parent link, ordering
 * and flags, audit fields stamped on save, and lists of labels, access entries and metadata
 * values.
 */
using GALREVAN.Framework.Entities.Metadata;

namespace GALREVAN.BaseService.Entities;

public class BaseCategoryEntity
{
    /// <summary>
    /// Empty means new: BaseCategoryService replaces it with a fresh Guid on save.
    /// </summary>
    public Guid Id { get; set; }
    public Guid ApplicationId { get; set; }
    public string? Name { get; set; }
    public string? Code { get; set; }
    public string? Description { get; set; }
    public string? ImageUrl { get; set; }
    public string? Type { get; set; }
    public string? DisplayName { get; set; }
    public string? Detail { get; set; }
    public string? MetaContentType { get; set; }
    public string? CompleteCode { get; set; }
    public string? CompleteName { get; set; }
    public string? CompletePath { get; set; }
    public Guid? ParentId { get; set; }
    public byte Status { get; set; }
    public int Order { get; set; }
    public int c_left { get; set; }
    public int c_right { get; set; }
    public int c_level { get; set; }
    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
    public Guid? CreatedByUserId { get; set; }
    public Guid? LastModifiedByUserId { get; set; }
    public DateTime? CreatedOnDate { get; set; }
    public DateTime? LastModifiedOnDate { get; set; }
    public List<string>? LabelsObjs { get; set; }
    public List<string>? ACLObject { get; set; }
    /// <summary>
    /// Starts as an empty list. An object initializer can therefore add items with a collection
    /// initializer, and the converter finds a list to read.
    /// </summary>
    public List<MetadataValue> MetadataContentObjs { get; set; } = new();
}
