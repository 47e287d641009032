/*
 * Checks a Sage 50 user name against one Permission, and checks access to a tenant through a
 * tenant configuration factory and config file name; it is disposable.
 */
using System;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;

namespace Torrovel.Privolia.Shared.Sage50Services.Security
{
    public interface ISage50AuthorizationService : IDisposable
    {
        void CheckUserPermission(string sage50UserName, Permission requiredSage50Permission);

        void CheckSage50UserAccessToTenant(ITenantConfigurationFactory tenantConfigurationFactory, string configFileName, string sage50UserName, string tenantId);
    }
}
