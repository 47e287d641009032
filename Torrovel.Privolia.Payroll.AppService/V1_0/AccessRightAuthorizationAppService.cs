/*
 * Answers whether a user has access within a tenant, with one overload for a single right and one
 * for a collection of rights; both return true for any input, including null.
 */
using System.Collections.Generic;
using Torrovel.Privolia.Payroll.AppService.V1_0.Dto;
using Torrovel.Privolia.Payroll.AppService.V1_0.Interface;

namespace Torrovel.Privolia.Payroll.AppService.V1_0
{
    internal class AccessRightAuthorizationAppService : IAccessRightAuthorizationAppService
    {
        public bool HasUserAccess(string userId, string tenantId, UserRight userRight)
        {
            return true;
        }

        public bool HasUserAccess(string userId, string tenantId, IEnumerable<UserRight> userRights)
        {
            return true;
        }
    }
}
