/*
 * A hook called before storing, given the prior row or null and the stamped category, which it may
 * still change.
 */
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Business;

namespace GALREVAN.BaseCategory.Business.Interceptors;

public interface IBaseCategoryBeforeSaveInterceptor
{
    int Order { get; set; }
    Task Intercept(Guid applicationId, BaseCategoryEntity? oldBaseCategory, BaseCategoryEntity savedBaseCategory,
        RequestUser actor);
}
