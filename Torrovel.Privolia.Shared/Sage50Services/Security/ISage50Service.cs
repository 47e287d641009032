/*
 * Gathers the Sage 50 security checks behind one entry point, and every member takes a security
 * config location. The user name from GetSage50UserName is the input that
 * CheckSage50UserPermission and CheckSage50UserAccessToTenant take.
 * CheckSage50UserSecurityAndLicense takes the parameters of all of these and returns a string. The
 * Check members return nothing, so a caller learns of a failed check only through how an
 * implementation signals it.
 */
using System.Security.Claims;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;

namespace Torrovel.Privolia.Shared.Sage50Services.Security
{
    public interface ISage50Service
    {
        string CheckSage50UserSecurityAndLicense(string sageCloudIdentityId, string tenantId, Permission requiredSage50Permission, string spiSecurityconfigLocation, ITenantConfigurationFactory tenantConfigurationFactory, string configFileName);

        string GetSage50UserName(string sageCloudIdentityId, string spiSecurityconfigLocation);

        void CheckSage50UserPermission(string sage50UserName, Permission requiredSage50Permission, string spiSecurityconfigLocation);

        void CheckWebApiLicense(string spiSecurityconfigLocation);

        void CheckSage50UserAccessToTenant(string spiSecurityconfigLocation, ITenantConfigurationFactory tenantConfigurationFactory, string configFileName, string sage50UserName, string tenantId);
    }
}
