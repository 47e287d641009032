/*
 * Builds the API tenant record from the company settings, copying only name, street, postal code
 * with city, and email.
 */
using Sesam.Business.Domain;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using System.Linq.Expressions;
using Cytarel.Core.WebApi.Dtos.Common.V1_0.Enum;

namespace Torrovel.Privolia.Common.AppService.V1_0.Mapper
{
    /// <summary>
    /// Builds the tenant record from the company details in the settings.
    /// </summary>
    public static class TenantMapper
    {
        /// <summary>
        /// The tenant id comes from the caller, not from the settings.
        /// </summary>
        public static Tenant ToTenant(this Einstellungen einstellungen, string tenantID)
        {
            // Phone, fax and currency are always empty, VAT type is fixed to Effektiv and cost
            // accounting is off, whatever the settings hold.
            return new Tenant
            {
                TenantId = tenantID,
                Name = einstellungen.MandantName,
                Address = einstellungen.MandantStrasse,
                PostalCodeAndCity = einstellungen.MandantPLZOrt,
                PhoneNumber = string.Empty,
                Fax = string.Empty,
                EMail = einstellungen.MandantEmailAdresse,
                CurrencyId = string.Empty,
                VatType = VatType.Effektiv,
                IsCostAccountActive = false
            };
        }
    }
}
