/*
 * Turns search-index documents into BaseCategoryEntity objects for the indexed category service.
 * The base-class override drops the application id and hands off to a type-only overload, which
 * maps each document through ConvertSearchDocumentToBaseCategoryEntity. That method copies the
 * document's top-level fields first, then overwrites or fills entity fields from the
 * AdditionProperties dictionary. Each such field is touched only when its key is present and its
 * value parses to the target type. Metadata comes from a public virtual hook that returns an empty
 * list here, so subclasses can supply their own.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GALREVAN.BaseCategory.Business;
using GALREVAN.BaseCategory.Business.Interceptors;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.IndexedBaseCategory.Business;
using GALREVAN.SearchService.Business;
using GALREVAN.SearchService.Common;
using GALREVAN.SearchService.Entities;

namespace GALREVAN.FileManagementService.Business.Nodes
{
    public class DirectMappingIndexedBaseCategoryService : IndexedBaseCategoryService
    {
        public DirectMappingIndexedBaseCategoryService(IBaseCategoryRepository baseCategoryRepository, 
            IEnumerable<IBaseCategoryBeforeSaveInterceptor> baseCategoryBeforeSaveInterceptors, 
            IEnumerable<IBaseCategoryAfterSavedInterceptor> baseCategoryAfterSavedInterceptors, 
            IEnumerable<IBaseCategoryAfterDeletedInterceptor> baseCategoryAfterDeletedInterceptors, 
            IEnumerable<IBaseCategoryBeforeDeletedInterceptor> baseCategoryBeforeDeletedInterceptors, 
            IElasticSearchSettingResolver searchSettingResolver, 
            IEsQueryHelper esQueryHelper) 
            : base(baseCategoryRepository, 
                baseCategoryBeforeSaveInterceptors, 
                baseCategoryAfterSavedInterceptors, 
                baseCategoryAfterDeletedInterceptors, 
                baseCategoryBeforeDeletedInterceptors, 
                searchSettingResolver, esQueryHelper)
        {
        }

        /// <summary>
        /// The applicationId argument is ignored; each entity's ApplicationId is read from its own
        /// document instead.
        /// </summary>
        protected override Task<IEnumerable<BaseCategoryEntity>> ConvertSearchDocumentsToBaseCategoryEntities(System.Guid applicationId, string type, IEnumerable<SearchDocumentResponseModel> searchDocuments)
        {
            return ConvertSearchDocumentsToBaseCategoryEntities(type, searchDocuments);
        }

        protected virtual Task<IEnumerable<BaseCategoryEntity>> ConvertSearchDocumentsToBaseCategoryEntities(string type, IEnumerable<SearchDocumentResponseModel> searchDocuments)
        {
            // Select is deferred, so the Task is already complete but no document has been
            // converted yet. Conversion, and any FormatException from Guid.Parse, happens when the
            // caller enumerates the result. Enumerating it again converts everything again and
            // yields new entity instances.
            return Task.FromResult(searchDocuments.Select(x =>
            {
                return ConvertSearchDocumentToBaseCategoryEntity(type, x);
            }));
        }

        protected virtual BaseCategoryEntity ConvertSearchDocumentToBaseCategoryEntity(string type, SearchDocumentResponseModel document)
        {
            // Guid.Parse throws on a malformed Id or ApplicationId, unlike the TryParse calls
            // below, so one bad document fails the whole enumeration. Type always comes from the
            // caller, never from the document.
            var category = new BaseCategoryEntity
            {
                Id = System.Guid.Parse(document.Id),
                
                LabelsObjs = document.LabelsObjs,
                ACLObject = document.ACLObject,
                Name = document.Title,
                Code = document.Code,
                Description = document.Description,
                ImageUrl = document.ImageUrl,
                Type = type,
                ApplicationId = System.Guid.Parse(document.ApplicationId),
            };
            // Assigned after the initializer so that subclasses overriding
            // ConvertToMetadataContentObjs can read the fully populated document.
            category.MetadataContentObjs = ConvertToMetadataContentObjs(document);

            // Every block below follows one rule: a missing key, a null value or an unparsable
            // value leaves the field at its initializer or default value. Values go through
            // ToString, so a boxed bool true becomes "True", which bool.TryParse accepts.
            if (document.AdditionProperties.TryGetValue("IsDeleted", out var isDeletedValue))
            {
                if (bool.TryParse(isDeletedValue?.ToString(), out bool isDelete))
                {
                    category.IsDeleted = isDelete;
                }
            }

            if (document.AdditionProperties.TryGetValue("IsActive", out var isActiveValue))
            {
                if (bool.TryParse(isActiveValue?.ToString(), out bool isActiveVal))
                {
                    category.IsActive = isActiveVal;
                }
            }

            // The c_level, c_right and c_left values must be plain integers. A stored "3.0" fails
            // int.TryParse and is skipped, leaving the field at its default.
            if (document.AdditionProperties.TryGetValue("c_level", out var cLevelValue))
            {
                if (int.TryParse(cLevelValue?.ToString(), out int cLevel))
                {
                    category.c_level = cLevel;
                }
            }

            if (document.AdditionProperties.TryGetValue("c_right", out var cRightValue))
            {
                if (int.TryParse(cRightValue?.ToString(), out int cRight))
                {
                    category.c_right = cRight;
                }
            }

            if (document.AdditionProperties.TryGetValue("c_left", out var cLeftValue))
            {
                if (int.TryParse(cLeftValue?.ToString(), out int cLeft))
                {
                    category.c_left = cLeft;
                }
            }
            // Status is a byte, so only 0 to 255 parse; "256" or "-1" is ignored rather than
            // wrapped.
            if (document.AdditionProperties.TryGetValue("Status", out var statusValue))
            {
                if (byte.TryParse(statusValue?.ToString(), out byte status))
                {
                    category.Status = status;
                }
            }
            if (document.AdditionProperties.TryGetValue("Order", out var orderValue))
            {
                if (int.TryParse(orderValue?.ToString(), out int order))
                {
                    category.Order = order;
                }
            }
            // Code overrides document.Code set above, but only when non-empty, so an empty stored
            // code never blanks the top-level one; a key present with a null value is skipped.
            if (document.AdditionProperties.TryGetValue("Code", out var codeValue))
            {
                if (!string.IsNullOrEmpty(codeValue?.ToString()))
                {
                    category.Code = codeValue.ToString();
                }
            }
            // The string fields from here on are set only when non-empty, so an empty additional
            // value never erases what the entity already holds.
            if (document.AdditionProperties.TryGetValue("CompleteCode", out var completeCodeValue))
            {
                if (!string.IsNullOrEmpty(completeCodeValue?.ToString()))
                {
                    category.CompleteCode = completeCodeValue.ToString();
                }
            }
            if (document.AdditionProperties.TryGetValue("CompletePath", out var completePathValue))
            {
                if (!string.IsNullOrEmpty(completePathValue?.ToString()))
                {
                    category.CompletePath = completePathValue.ToString();
                }
            }
            if (document.AdditionProperties.TryGetValue("CompleteName", out var completeNameValue))
            {
                if (!string.IsNullOrEmpty(completeNameValue?.ToString()))
                {
                    category.CompleteName = completeNameValue.ToString();
                }
            }
            if (document.AdditionProperties.TryGetValue("DisplayName", out var displayNameValue))
            {
                if (!string.IsNullOrEmpty(displayNameValue?.ToString()))
                {
                    category.DisplayName = displayNameValue.ToString();
                }
            }
            if (document.AdditionProperties.TryGetValue("Detail", out var detailValue))
            {
                if (!string.IsNullOrEmpty(detailValue?.ToString()))
                {
                    category.Detail = detailValue.ToString();
                }
            }
            // Like Code, this replaces document.Description copied in the initializer whenever the
            // additional value is non-empty.
            if (document.AdditionProperties.TryGetValue("Description", out var descriptionValue))
            {
                if (!string.IsNullOrEmpty(descriptionValue?.ToString()))
                {
                    category.Description = descriptionValue.ToString();
                }
            }
            if (document.AdditionProperties.TryGetValue("MetaContentType", out var metaContentTypeValue))
            {
                if (!string.IsNullOrEmpty(metaContentTypeValue?.ToString()))
                {
                    category.MetaContentType = metaContentTypeValue.ToString();
                }
            }

            // User ids and ParentId accept any format Guid.TryParse understands; anything else
            // leaves the Guid at its default (Guid.Empty for a non-nullable property).
            if (document.AdditionProperties.TryGetValue("LastModifiedByUserId", out var lastModifiedByUserIdValue))
            {
                if (System.Guid.TryParse(lastModifiedByUserIdValue?.ToString(), out System.Guid lastModifiedByUserId))
                {
                    category.LastModifiedByUserId = lastModifiedByUserId;
                }
            }
            if (document.AdditionProperties.TryGetValue("CreatedByUserId", out var createdByUserIdValue))
            {
                if (System.Guid.TryParse(createdByUserIdValue?.ToString(), out System.Guid createdByUserId))
                {
                    category.CreatedByUserId = createdByUserId;
                }
            }

            if (document.AdditionProperties.TryGetValue("ParentId", out var parentIdValue))
            {
                if (System.Guid.TryParse(parentIdValue?.ToString(), out System.Guid parentId))
                {
                    category.ParentId = parentId;
                }
            }
            

            // DateTime.TryParse uses the current culture, so the same stored text can parse
            // differently, or fail, on hosts with other culture settings. A string with a UTC "Z"
            // suffix comes back converted to local time.
            if (document.AdditionProperties.TryGetValue("LastModifiedOnDate", out var lastModifiedOnDateValue))
            {
                if (System.DateTime.TryParse(lastModifiedOnDateValue?.ToString(), out System.DateTime lastModifiedOnDate))
                {
                    category.LastModifiedOnDate = lastModifiedOnDate;
                }
            }

            if (document.AdditionProperties.TryGetValue("CreatedOnDate", out var createdOnDateValue))
            {
                if (System.DateTime.TryParse(createdOnDateValue?.ToString(), out System.DateTime createdOnDate))
                {
                    category.CreatedOnDate = createdOnDate;
                }
            }
            return category;
        }

        /// <summary>
        /// Returns a new empty list on each call, so MetadataContentObjs is non-null but empty
        /// unless a subclass overrides this.
        /// </summary>
        public virtual List<MetadataValue> ConvertToMetadataContentObjs(SearchDocumentResponseModel document)
        {
            return new List<MetadataValue>();
        }
    }
}
