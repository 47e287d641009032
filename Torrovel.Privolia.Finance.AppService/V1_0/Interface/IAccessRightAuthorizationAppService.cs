/*
 * Declares a check of one user's access within a tenant, against either one UserRight or a
 * collection of them.
 */
using Torrovel.Privolia.Finance.AppService.V1_0.Dto;
using System.Collections.Generic;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Interface
{
    public interface IAccessRightAuthorizationAppService
    {
        bool HasUserAccess(string userId, string tenantId, UserRight userRight);

        bool HasUserAccess(string userId, string tenantId, IEnumerable<UserRight> userRights);
    }
}
