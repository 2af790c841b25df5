/*
 * Registers the settings resolver and the query helper, each as a single shared instance.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.SearchService.Business.Core;
using GALREVAN.SearchService.Common;

namespace GALREVAN.SearchService.Business;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection RegisterSearchComponents(this IServiceCollection services,
        IConfiguration configuration)
    {
        // Built here with the given configuration rather than by the container, so it reads
        // exactly that configuration.
        services.AddSingleton<IElasticSearchSettingResolver>(new ElasticSearchSettingResolver(configuration));
        services.AddSingleton<IEsQueryHelper, EsQueryHelper>();
        return services;
    }
}
