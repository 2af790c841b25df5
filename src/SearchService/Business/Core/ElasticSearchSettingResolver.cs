/*
 * Looks up one application's index settings by binding a configuration section named after the
 * application's id. It keeps the configuration it was given and reads it again on every call.
 */
using Microsoft.Extensions.Configuration;
using GALREVAN.Framework.ElasticSearch.Configs;

namespace GALREVAN.SearchService.Business.Core;

/// <summary>
/// Reads each application's settings from the configuration section ElasticSearch:&lt;applicationId&gt;.
/// </summary>
public class ElasticSearchSettingResolver : IElasticSearchSettingResolver
{
    private readonly IConfiguration _configuration;

    public ElasticSearchSettingResolver(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public ElasticSearchSettings? GetSetting(string applicationId)
    {
        // Get yields null when the section does not exist, which the search object service treats
        // as no index for that application.
        return _configuration.GetSection($"ElasticSearch:{applicationId}").Get<ElasticSearchSettings>();
    }
}
