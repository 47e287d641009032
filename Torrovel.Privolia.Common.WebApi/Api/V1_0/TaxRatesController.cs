/*
 * Provides the version 1 tax rate endpoints over the injected tax rate service, which the
 * constructor first gives the configured tenant config file name. GetAll lists a tenant's rates
 * for a financial year, and GetById selects one rate by tax id and day. Both add the user identity
 * and the fixed language code SesamDalService.CyraliaSprachCodeDummy.
 */
using System;
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Torrovel.Privolia.Shared.Extensions;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Common.AppService;
using Torrovel.Privolia.Common.AppService.V1_0.Dto;
using Torrovel.Privolia.Common.WebApi.Configuration;
using Torrovel.Privolia.Common.AppService.V1_0;
using Microsoft.Extensions.Options;
using Torrovel.Privolia.Common.WebApi.Api.V1_0.Authorization;

namespace Torrovel.Privolia.Common.WebApi.Api.V1_0
{
    /// <summary>
    /// Controller des Enums TaxRate bzw. der Tabelle TaxRate (in der model für die API: Steuerschluessel)
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight(new UserRight[] { })]
    public class TaxRatesController : Cytarel.Core.WebApi.Controllers.Common.V1_0.TaxRatesControllerBase
    {
        // Set and consumed only in the constructor.
        private readonly Sage50CommonConfiguration sage50CommonConfiguration;

        /// <inheritdoc />
        public TaxRatesController(ITaxRateAppService taxRateAppService, IOptions<Sage50CommonConfiguration> sage50CommonConfiguration)
            : base(taxRateAppService)
        {
            // The value is copied once. The following cast throws InvalidCastException unless the
            // service derives from AppServiceBase.
            this.sage50CommonConfiguration = sage50CommonConfiguration.Value;
            ((AppServiceBase)TaxRateAppService).TenantConfigFileName = this.sage50CommonConfiguration.MandantConfigFileName;
        }

        /// <inheritdoc />
        public override IActionResult GetAll(
            string tenantId,
            string financialYearId)
        {
            // Uses the fixed language code SesamDalService.CyraliaSprachCodeDummy, the same one
            // GetById passes.
            return Ok(TaxRateAppService.GetAll(User.GetSageCloudIdentityId(), tenantId, financialYearId, SesamDalService.CyraliaSprachCodeDummy));
        }

        /// <inheritdoc />
        public override IActionResult GetById(
            string tenantId,
            string financialYearId,
            string taxId,
            [FromQuery] DateTime dayDate)
        {
            // dayDate comes from the query. If it is missing, binding leaves DateTime's default
            // value, which the service receives unchanged along with taxId and the fixed language
            // code.
            var entity = TaxRateAppService.GetById(User.GetSageCloudIdentityId(), tenantId, financialYearId, taxId, dayDate, SesamDalService.CyraliaSprachCodeDummy);
            // No rate for that tax id and day gives null and therefore 404.
            if (entity == null)
            {
                return NotFound();
            }

            return Ok(entity);
        }
    }
}
