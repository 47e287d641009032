/*
 * Reads the tax rates of one tenant's financial year and turns each into a TaxRate DTO. The
 * mapping also receives the year's begin and end dates, taken from the tenant data in UTC. Both
 * methods pass the TaxrateReading check first and query the working directory it returns.
 */
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Sage.CRE.DataModel.Rewe.QueryPoints;
using Torrovel.Privolia.Common.AppService.V1_0.Mapper;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Security;

namespace Torrovel.Privolia.Common.AppService.V1_0;

public class TaxRateAppService : AppServiceBase, ITaxRateAppService
{
    public TaxRateAppService() : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
    {
    }

    public TaxRateAppService(ISesamDalService sesamDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory) : base(sesamDalService, sage50Service, tenantConfigurationFactory)
    {
    }

    public IEnumerable<TaxRate> GetAll(string authId, string tenantId, string financialYearId, int languageId)
    {
        var workingDirectory = CheckSage50UserSecurityAndLicense(authId, Permission.TaxrateReading, tenantId, financialYearId);
        var items = SesamDalService.SteuersatzFindAll(workingDirectory.FullName);

        var taxRates = new List<TaxRate>();
        // With no rates, the year bounds are never looked up and an empty list is returned, never
        // null.
        if (items != null && items.Any())
        {
            // The bounds are read once, before the loop, and the same pair goes to every item.
            var finYearBegin = SesamDalService.MandantFindGeschaeftsjahrVonDatumUTC(workingDirectory.FullName);
            var finYearEnd = SesamDalService.MandantFindGeschaeftsjahrBisDatumUTC(workingDirectory.FullName);

            foreach (var item in items)
            {
                taxRates.Add(TaxRateMapper.ToTaxRate(item, finYearBegin, finYearEnd));
            }
        }
        return taxRates;
    }

    public TaxRate? GetById(string authId, string tenantId, string financialYearId, string taxId, DateTime dayDate, int languageId)
    {
        var workingDirectory = CheckSage50UserSecurityAndLicense(authId, Permission.TaxrateReading, tenantId, financialYearId);
        var item = SesamDalService.SteuersatzFindBySteuersatzID(workingDirectory.FullName, taxId);
        // An unknown taxId returns null before the year bounds are read.
        if (item == null) return null;

        // Same bounds as GetAll, so a single rate maps exactly as it would in the full list.
        var finYearBegin = SesamDalService.MandantFindGeschaeftsjahrVonDatumUTC(workingDirectory.FullName);
        var finYearEnd = SesamDalService.MandantFindGeschaeftsjahrBisDatumUTC(workingDirectory.FullName);
        return TaxRateMapper.ToTaxRate(item, finYearBegin, finYearEnd);
    }
}
