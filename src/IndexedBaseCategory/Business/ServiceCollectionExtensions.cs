/*
 * Registers the search-backed category stack. The plain category and search components come first,
 * then the search pipeline bindings for BaseCategoryEntity, the indexing interceptors, the indexer
 * and the search-aware category service.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.BaseCategory.Business;
using GALREVAN.BaseCategory.Business.Interceptors;
using GALREVAN.BaseService.Entities;
using GALREVAN.IndexedBaseCategory.Business.Converters;
using GALREVAN.IndexedBaseCategory.Business.Interceptors;
using GALREVAN.SearchService.Business;

namespace GALREVAN.IndexedBaseCategory.Business;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection RegisterIndexedCategoryComponents(this IServiceCollection services,
        IConfiguration configuration)
    {
        services.RegisterBaseCategoryComponents(configuration);
        
        services.RegisterSearchComponents(configuration);
        services.AddScoped<ISearchDocumentBuilder<BaseCategoryEntity>, DefaultSearchDocumentBuilder<BaseCategoryEntity>>();
        services.AddScoped<ISearchDocumentConverter<BaseCategoryEntity>, BaseCategorySearchDocumentConverter>();
        services.AddScoped<ISearchObjectService<BaseCategoryEntity>, DefaultSearchObjectService<BaseCategoryEntity>>();
        services.AddScoped<ISearchObjectGetterService<BaseCategoryEntity>, DefaultSearchObjectGetterService<BaseCategoryEntity>>();
        services.AddScoped<IObjectIndexer<BaseCategoryEntity>, DefaultObjectIndexer<BaseCategoryEntity>>();

        services.AddScoped<IBaseCategoryAfterSavedInterceptor, IndexBaseCategoryAfterSavedInterceptor>();
        services.AddScoped<IBaseCategoryAfterDeletedInterceptor, IndexBaseCategoryAfterDeletedInterceptor>();

        // CategoryMngIndexer is registered separately under two interfaces, so within one scope
        // the container creates a separate instance for each interface.
        services.AddScoped<ISearchIndexer, CategoryMngIndexer>();
        services.AddScoped<ICategoryMngIndexer, CategoryMngIndexer>();
        // This comes after RegisterBaseCategoryComponents, so if that call also registers
        // IBaseCategoryService, this later registration is the one resolved when a single
        // IBaseCategoryService is requested.
        services.AddScoped<IBaseCategoryService, IndexedBaseCategoryService>();
        return services;
    }
}
