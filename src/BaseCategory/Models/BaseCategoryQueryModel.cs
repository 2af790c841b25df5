/*
 * Adds a type filter, a sort string, full-text and list text search, and a minimum-should-match
 * value to paging and metadata queries.
 */
using GALREVAN.Metadata.Models.Query;

namespace GALREVAN.BaseCategories.Models;

public class BaseCategoryQueryModel : MetadataQueryModel
{
    public bool? UseSearchEngine { get; set; }
    public string? Type { get; set; }
    public string? Sort { get; set; }
    public string? FullTextSearch { get; set; }
    public List<string>? ListTextSearch { get; set; }
    public string? MinimumShouldMatch { get; set; }
}
