using GALREVAN.Framework.ElasticSearch.Configs;

namespace GALREVAN.SearchService.Business;

public interface IElasticSearchSettingResolver
{
    /// <summary>
    /// The application's Elasticsearch settings, null where it has none.
    /// </summary>
    ElasticSearchSettings? GetSetting(string applicationId);
}
