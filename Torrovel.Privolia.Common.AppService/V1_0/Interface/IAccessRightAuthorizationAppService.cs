/*
 * Contract for checking whether a user holds a right within a tenant, for a single right or a
 * collection of rights.
 */
using Torrovel.Privolia.Common.AppService.V1_0.Dto;
using System.Collections.Generic;

namespace Torrovel.Privolia.Common.AppService.V1_0.Interface
{
    public interface IAccessRightAuthorizationAppService
    {
        bool HasUserAccess(string userId, string tenantId, UserRight userRight);

        bool HasUserAccess(string userId, string tenantId, IEnumerable<UserRight> userRights);
    }
}
