/*
 * Turns a BaseCategoryEntity into the document stored in the search index, adding category data on
 * top of the default conversion. Each override first awaits the base implementation and then adds
 * its own values, so the default fields are in place before anything category-specific is written.
 */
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
    /// Description is set after the base call, so any value the base conversion wrote there is
    /// replaced by the entity's own Description.
    /// </summary>
    protected override async Task AddDocumentInfo(SearchDocumentResponseModel document, BaseCategoryEntity entity)
    {
        await base.AddDocumentInfo(document, entity);
        document.Description = entity.Description;
    }

    protected override async Task BuildAdditionProperties(SearchDocumentResponseModel document, BaseCategoryEntity entity)
    {
        await base.BuildAdditionProperties(document, entity);
        // Copies the category fields into the document's AdditionProperties under these keys. The
        // IsDeleted entry is the one IndexedBaseCategoryService.BuildSimpleQuery filters on, so a
        // document indexed without it would not match that filter.
        var additionProperties = document.AdditionProperties;
        TryAddProps(additionProperties, "DisplayName", entity.DisplayName);
        TryAddProps(additionProperties, "ParentId", entity.ParentId);
        TryAddProps(additionProperties, "Detail", entity.Detail);
        TryAddProps(additionProperties, "Description", entity.Description);
        TryAddProps(additionProperties, "Status", entity.Status);
        TryAddProps(additionProperties, "MetaContentType", entity.MetaContentType);
        TryAddProps(additionProperties, "CompleteCode", entity.CompleteCode);
        TryAddProps(additionProperties, "CompleteName", entity.CompleteName);
        TryAddProps(additionProperties, "CompletePath", entity.CompletePath);
        TryAddProps(additionProperties, "c_left", entity.c_left);
        TryAddProps(additionProperties, "c_level", entity.c_level);
        TryAddProps(additionProperties, "c_right", entity.c_right);
        TryAddProps(additionProperties, "Order", entity.Order);
        TryAddProps(additionProperties, "IsActive", entity.IsActive);
        TryAddProps(additionProperties, "IsDeleted", entity.IsDeleted);
    }
}
