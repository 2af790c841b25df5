using GALREVAN.BaseService.Entities;
using GALREVAN.IndexedBaseCategory.Business.Converters;
using GALREVAN.SearchService.Business;
using GALREVAN.SearchService.Common;
using GALREVAN.SearchService.Entities;

namespace GALREVAN.IndexedBaseCategory.Business.Converters;

public class
    BaseCategorySearchDocumentConverter : DefaultSearchDocumentConverter<BaseCategoryEntity>,
        ISearchDocumentConverter<BaseCategoryEntity>
{
    public BaseCategorySearchDocumentConverter(ISearchDocumentBuilder<BaseCategoryEntity> searchDocumentBuilder,
        ISearchObjectGetterService<BaseCategoryEntity> searchObjectGetterService) : base(searchDocumentBuilder,
        searchObjectGetterService)
    {
    }
    
    /// <summary>
    /// Copies Description into the document's own field in addition to the base document info.
    /// </summary>
    protected override async Task AddDocumentInfo(SearchDocumentResponseModel document, BaseCategoryEntity entity)
    {
        await base.AddDocumentInfo(document, entity);
        document.Description = entity.Description;
    }

    /// <summary>
    /// Copies category fields into AdditionProperties under fixed names that index queries filter
    /// on, such as IsDeleted.
    /// </summary>
    protected override async Task BuildAdditionProperties(SearchDocumentResponseModel document, BaseCategoryEntity entity)
    {
        await base.BuildAdditionProperties(document, entity);
        var additionProperties = document.AdditionProperties;
        string? IsReferencedPropName = null;
        IsReferencedPropName = "DisplayName";
        TryAddProps(additionProperties, IsReferencedPropName, entity.DisplayName);
        IsReferencedPropName = "ParentId";
        TryAddProps(additionProperties, IsReferencedPropName, entity.ParentId);
        IsReferencedPropName = "Detail";
        TryAddProps(additionProperties, IsReferencedPropName, entity.Detail);
        IsReferencedPropName = "Description";
        TryAddProps(additionProperties, IsReferencedPropName, entity.Description);
        IsReferencedPropName = "Status";
        TryAddProps(additionProperties, IsReferencedPropName, entity.Status);
        IsReferencedPropName = "MetaContentType";
        TryAddProps(additionProperties, IsReferencedPropName, entity.MetaContentType);
        IsReferencedPropName = "CompleteCode";
        TryAddProps(additionProperties, IsReferencedPropName, entity.CompleteCode);
        IsReferencedPropName = "CompleteName";
        TryAddProps(additionProperties, IsReferencedPropName, entity.CompleteName);
        IsReferencedPropName = "CompletePath";
        TryAddProps(additionProperties, IsReferencedPropName, entity.CompletePath);
        IsReferencedPropName = "c_left";
        TryAddProps(additionProperties, IsReferencedPropName, entity.c_left);
        IsReferencedPropName = "c_level";
        TryAddProps(additionProperties, IsReferencedPropName, entity.c_level);
        IsReferencedPropName = "c_right";
        TryAddProps(additionProperties, IsReferencedPropName, entity.c_right);
        IsReferencedPropName = "Order";
        TryAddProps(additionProperties, IsReferencedPropName, entity.Order);
        IsReferencedPropName = "IsActive";
        TryAddProps(additionProperties, IsReferencedPropName, entity.IsActive);
        // IndexedBaseCategoryService filters on this name; renaming it hides or reveals deleted
        // categories in searches.
        IsReferencedPropName = "IsDeleted";
        TryAddProps(additionProperties, IsReferencedPropName, entity.IsDeleted);
    }
}
