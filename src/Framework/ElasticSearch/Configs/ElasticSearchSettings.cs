/*
 * The cluster address and the index name for one application.
 */
namespace GALREVAN.Framework.ElasticSearch.Configs;

public class ElasticSearchSettings
{
    public string Url { get; set; } = string.Empty;
    public string IndexName { get; set; } = string.Empty;
}
