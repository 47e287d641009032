/*
 * Runs the Sage 50 security checks for one request in a fixed order. It first resolves the Sage 50
 * user name from the cloud identity id, then checks the required permission. It then checks the
 * Web-API license when that is enabled, and finally checks access to the tenant. Each step creates
 * and disposes its own service against the same SPISecurity config folder, so the steps share no
 * state. A missing license throws ForbiddenAppServiceException, which stops the tenant check from
 * running.
 */
using Torrovel.Privolia.Shared.Configuration;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;

namespace Torrovel.Privolia.Shared.Sage50Services.Security;

public class Sage50Service : ISage50Service
{
    public string CheckSage50UserSecurityAndLicense(
        string sageCloudIdentityId,
        string tenantId,
        Permission requiredSage50Permission,
        string spiSecurityconfigLocation,
        ITenantConfigurationFactory tenantConfigurationFactory,
        string configFileName)
    {
        // The name is resolved first because the permission and tenant checks both take it as
        // input.
        string sage50UserName = this.GetSage50UserName(sageCloudIdentityId, spiSecurityconfigLocation);
        this.CheckSage50UserPermission(sage50UserName, requiredSage50Permission, spiSecurityconfigLocation);
        // The static setting decides per call; when it is off, no license service is created at
        // all.
        if (SharedWebApiConfiguration.IsLicenceCheckingEnabled)
        {
            this.CheckWebApiLicense(spiSecurityconfigLocation);
        }
        this.CheckSage50UserAccessToTenant(spiSecurityconfigLocation, tenantConfigurationFactory, configFileName, sage50UserName, tenantId);

        // The resolved name is returned so callers can use it without another lookup.
        return sage50UserName;
    }

    public string GetSage50UserName(string sageCloudIdentityId, string spiSecurityconfigLocation)
    {
        string sage50UserName = string.Empty;
        // The using block disposes the authentication service even if the lookup throws.
        using (ISage50AuthenticationService sage50AuthenticationService = new Sage50AuthenticationService(spiSecurityconfigLocation))
        {
            sage50UserName = sage50AuthenticationService.GetSage50UserName(sageCloudIdentityId);
        }

        return sage50UserName;
    }

    public void CheckSage50UserPermission(string sage50UserName, Permission requiredSage50Permission, string spiSecurityconfigLocation)
    {
        using (ISage50AuthorizationService sage50AuthorizationService = new Sage50AuthorizationService(spiSecurityconfigLocation))
        {
            sage50AuthorizationService.CheckUserPermission(sage50UserName, requiredSage50Permission);
        }
    }

    public void CheckWebApiLicense(string spiSecurityconfigLocation)
    {
        // An empty or whitespace location is passed through, and the license service then falls
        // back to the assembly folder.
        using (ISage50LicenseService sage50LicenseService = new Sage50LicenseService(spiSecurityconfigLocation))
        {
            sage50LicenseService.CheckWebApiLicenseExists();
        }
    }

    public void CheckSage50UserAccessToTenant(
        string spiSecurityconfigLocation,
        ITenantConfigurationFactory tenantConfigurationFactory,
        string configFileName,
        string sage50UserName,
        string tenantId)
    {
        // This is a new authorization instance, separate from the one used for the permission
        // check.
        using (ISage50AuthorizationService sage50AuthorizationService = new Sage50AuthorizationService(spiSecurityconfigLocation))
        {
            sage50AuthorizationService.CheckSage50UserAccessToTenant(tenantConfigurationFactory, configFileName, sage50UserName, tenantId);
        }
    }

}
