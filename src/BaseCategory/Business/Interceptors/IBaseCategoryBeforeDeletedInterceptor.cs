/*
 * A hook called before a category is removed; an exception from it stops the removal.
 */
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Business;

namespace GALREVAN.BaseCategory.Business.Interceptors;

public interface IBaseCategoryBeforeDeletedInterceptor
{
    int Order { get; set; }
    Task Intercept(Guid applicationId, BaseCategoryEntity category, RequestUser actor);
}
