/*
 * Registers the in-memory repository as one shared instance and the category service per scope, so
 * every scope works on the same rows.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GALREVAN.BaseCategory.Business;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection RegisterBaseCategoryComponents(this IServiceCollection services,
        IConfiguration configuration)
    {
        services.AddSingleton<IBaseCategoryRepository, BaseCategoryRepository>();
        services.AddScoped<IBaseCategoryService, BaseCategoryService>();
        return services;
    }
}
