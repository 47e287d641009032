/*
 * Serves the financial years of a tenant. It takes each year's data folder from the tenant
 * configuration entries, reads that folder's settings through SesamDalService and maps them with
 * FinancialYearMapper. GetAll runs one permission and license check for the requested year and
 * then lists every year of the tenant. GetAllWithoutYearChecking checks each year on its own and
 * leaves out years that fail. A year whose settings come back null or empty is skipped, not
 * reported.
 */
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Sage.CRE.DataModel.Rewe.QueryPoints;
using Torrovel.Privolia.Common.AppService.V1_0.Mapper;
using Torrovel.Privolia.Shared.Exceptions;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;

namespace Torrovel.Privolia.Common.AppService.V1_0;

public class FinancialYearAppService : AppServiceBase, IFinancialYearAppService
{
    /// <summary>
    /// Passes only the factory held in TenantConfigurationFactoryRegistry to the base, while the
    /// other constructor passes in all three dependencies explicitly.
    /// </summary>
    public FinancialYearAppService() : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
    {
    }

    public FinancialYearAppService(ISesamDalService sesamDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory) : base(sesamDalService, sage50Service, tenantConfigurationFactory)
    {
    }

    public IEnumerable<FinancialYear> GetAll(string authId, string tenantId, string financialYearId)
    {
        // Only the requested year is checked here, and the returned working directory is not used;
        // the years listed below get no check of their own.
        CheckSage50UserSecurityAndLicense(authId, Permission.FinancialyearReading, tenantId, financialYearId);

        // ToList fixes the entries before the loop, which queries one settings folder per entry.
        var financialYears = GetFinancialYearConfigurationData(tenantId).OrderBy(data => data.TenantID).ToList();

        var retVal = new List<FinancialYear>();
        foreach (var financialYear in financialYears)
        {
            var settings = SesamDalService.EinstellungFindAll(financialYear.FinanceDataFilesystemLocation);
            // A folder that yields no settings drops that year from the result instead of failing
            // the call.
            if (settings != null && settings.Any())
            {
                var financialYearElement = FinancialYearMapper.ToFinancialYear(settings, financialYear.FinancialYearID);
                retVal.Add(financialYearElement);
            }
        }
        return retVal;
    }

    public IEnumerable<FinancialYear> GetAllWithoutYearChecking(string authId, string tenantId)
    {
        // Reads all configuration entries and filters them by TenantID here, instead of passing
        // tenantId to the lookup.
        var financialYears = GetFinancialYearConfigurationData().Where(o => o.TenantID == tenantId).OrderBy(data => data.TenantID).ToList();

        var retVal = new List<FinancialYear>();
        foreach (var financialYear in financialYears)
        {
            var settings = SesamDalService.EinstellungFindAll(financialYear.FinanceDataFilesystemLocation);
            if (settings != null && settings.Any())
            {
                try
                {
                    // Checked per year, so one refused year removes only itself; exception types
                    // other than AppServiceException still propagate.
                    CheckSage50UserSecurityAndLicense(authId, Permission.FinancialyearReading, tenantId, financialYear.FinancialYearID);
                    var financialYearElement = FinancialYearMapper.ToFinancialYear(settings, financialYear.FinancialYearID);
                    retVal.Add(financialYearElement);
                }
                catch (AppServiceException) { } // not allowed to open that fy, don't take this element
            }
        }
        return retVal;
    }

    public FinancialYear? GetById(string authId, string tenantId, string financialYearId)
    {
        // The settings folder is the working directory returned by the check, not a separate
        // configuration lookup.
        var workingDirectory = CheckSage50UserSecurityAndLicense(authId, Permission.FinancialyearReading, tenantId, financialYearId);

        var settings = SesamDalService.EinstellungFindAll(workingDirectory.FullName);

        FinancialYear? retItem = null;
        if (settings != null && settings.Any())
        {
            retItem = FinancialYearMapper.ToFinancialYear(settings, financialYearId);
        }
        return retItem;
    }

    public List<DirectoryInfo> GetFinancialYearConfigurations(string authId, string tenantId)
    {
        // DirectoryInfo construction does not touch the disk, so a configured folder that does not
        // exist is still listed.
        return GetFinancialYearConfigurationData(tenantId).Select(dir => new DirectoryInfo(dir.FinanceDataFilesystemLocation)).ToList();
    }

    public DirectoryInfo GetFinancialYearConfiguration(string authId, string tenantId, string financialYearId)
    {
        return new DirectoryInfo(GetFinancialYearConfigurationData(tenantId, financialYearId).FinanceDataFilesystemLocation);
    }
}
