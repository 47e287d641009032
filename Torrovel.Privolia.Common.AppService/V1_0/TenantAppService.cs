/*
 * Lists tenants by reducing the financial-year configuration entries to one per TenantID. For
 * each, it reads that entry's settings folder and maps it with TenantMapper. GetAll checks
 * TenantReading once for the requested year. GetAllWithoutYearChecking checks tenant access per
 * tenant and drops tenants that raise AppServiceException. Both return null, not an empty list,
 * when nothing maps.
 */
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Sage.CRE.DataModel.Rewe.QueryPoints;
using Torrovel.Privolia.Common.AppService.V1_0.Mapper;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Exceptions;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Security;

namespace Torrovel.Privolia.Common.AppService.V1_0;

public class TenantAppService : AppServiceBase, ITenantAppService
{
    public TenantAppService() : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
    {
    }

    public TenantAppService(ISesamDalService sesamDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory) : base(sesamDalService, sage50Service, tenantConfigurationFactory)
    {
    }

    public IEnumerable<Tenant> GetAll(string authId, string tenantId, string financialYearId, int limit, int offset, string orderBy)
    {
        CheckSage50UserSecurityAndLicense(authId, Permission.TenantReading, tenantId, financialYearId);

        // DistinctBy keeps the first entry seen for each TenantID, so that entry's folder supplies
        // the settings: entries (A, 2022), (A, 2023), (B, 2023) give A from its 2022 folder, then
        // B.
        var financialYears = GetFinancialYearConfigurationData(tenantId).DistinctBy(o => o.TenantID).OrderBy(data => data.TenantID).ToList();

        var retVal = new List<Tenant>();
        foreach (var financialYear in financialYears)
        {
            var settings = SesamDalService.EinstellungFindAll(financialYear.FinanceDataFilesystemLocation);
            if (settings != null && settings.Any())
            {
                var tenant = TenantMapper.ToTenant(settings, financialYear.TenantID);
                retVal.Add(tenant);
            }
        }

        // Callers must expect null when no tenant has settings.
        return retVal.Count > 0 ? retVal : null;
    }

    public IEnumerable<Tenant> GetAllWithoutYearChecking(string authId, int limit, int offset, string orderBy)
    {
        // Takes the entries of every tenant, not just one, so the result covers all configured
        // tenants.
        var financialYears = GetFinancialYearConfigurationData().DistinctBy(o => o.TenantID).OrderBy(data => data.TenantID).ToList();

        var retVal = new List<Tenant>();
        foreach (var financialYear in financialYears)
        {
            var settings = SesamDalService.EinstellungFindAll(financialYear.FinanceDataFilesystemLocation);
            if (settings != null && settings.Any())
            {
                try
                {
                    // Access is checked against the tenant alone, with no financial year involved.
                    CheckSage50UserAccessToTenant(authId, Permission.TenantReading, financialYear.TenantID);
                    var tenant = TenantMapper.ToTenant(settings, financialYear.TenantID);
                    retVal.Add(tenant);
                }
                catch (AppServiceException) { } // not allowed to open that fy, don't take this element
            }
        }

        // As in GetAll, an empty result becomes null.
        return retVal.Count > 0 ? retVal : null;
    }

    public Tenant? GetById(string authId, string tenantId, string financialYearId)
    {
        var workingDirectory = CheckSage50UserSecurityAndLicense(authId, Permission.TenantReading, tenantId, financialYearId);

        var settings = SesamDalService.EinstellungFindAll(workingDirectory.FullName);

        Tenant? retItem = null;
        if (settings != null && settings.Any())
        {
            // The tenant id comes from the request, while the settings come from the checked
            // working directory.
            retItem = TenantMapper.ToTenant(settings, tenantId);
        }
        return retItem;
    }

    public List<FinancialYearConfigurationData> GetTenantConfigurations(string authId)
    {
        // Returns every configuration entry of every tenant, one per financial year.
        return GetFinancialYearConfigurationData().ToList();
    }

    public List<DirectoryInfo> GetTenantConfigurations(string authId, string tenantId)
    {
        // DirectoryInfo construction does not touch the disk, so folders are listed whether or not
        // they exist.
        return GetFinancialYearConfigurationData(tenantId).Select(dir => new DirectoryInfo(dir.FinanceDataFilesystemLocation)).ToList();
    }

    public DirectoryInfo GetTenantConfiguration(string authId, string tenantId, string financialYearId)
    {
        return new DirectoryInfo(GetFinancialYearConfigurationData(tenantId, financialYearId).FinanceDataFilesystemLocation);
    }
}
