/*
 * Provides the version 1 currency endpoints: two reads that go straight to the injected currency
 * service. The constructor sets the configured tenant config file name on the service before
 * GetAll or GetById can use it. Each action then passes the current user's identity id with the
 * tenant and financial-year ids.
 */
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Torrovel.Privolia.Shared.Extensions;
using Torrovel.Privolia.Common.AppService;
using Torrovel.Privolia.Common.AppService.V1_0.Dto;
using Torrovel.Privolia.Common.WebApi.Configuration;
using Torrovel.Privolia.Common.AppService.V1_0;
using Microsoft.Extensions.Options;
using Torrovel.Privolia.Common.WebApi.Api.V1_0.Authorization;

namespace Torrovel.Privolia.Common.WebApi.Api.V1_0
{
    /// <summary>
    /// Controller des Enums Currency bzw. der Tabelle Currency (in der model für die API:Waehrung)
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight(new UserRight[] { })]
    public class CurrenciesController : Cytarel.Core.WebApi.Controllers.Common.V1_0.CurrenciesControllerBase
    {
        // Assigned in the constructor, which is also its only reader.
        private readonly Sage50CommonConfiguration sage50CommonConfiguration;

        /// <inheritdoc />
        public CurrenciesController(ICurrencyAppService currencyAppService, IOptions<Sage50CommonConfiguration> sage50CommonConfiguration)
            : base(currencyAppService)
        {
            // Copies IOptions.Value. The cast on the next line requires a service derived from
            // AppServiceBase, or it throws.
            this.sage50CommonConfiguration = sage50CommonConfiguration.Value;
            ((AppServiceBase)CurrencyAppService).TenantConfigFileName = this.sage50CommonConfiguration.MandantConfigFileName;
        }

        /// <inheritdoc />
        public override IActionResult GetAll(
            string tenantId,
            string financialYearId)
        {
            // Whatever collection the service returns, an empty one included, is sent with 200.
            return Ok(CurrencyAppService.GetAll(User.GetSageCloudIdentityId(), tenantId, financialYearId));
        }

        /// <inheritdoc />
        public override IActionResult GetById(
            string tenantId,
            string financialYearId,
            string currencyId)
        {
            var entity = CurrencyAppService.GetById(User.GetSageCloudIdentityId(), tenantId, financialYearId, currencyId);
            // A null currency maps to 404. Any other currency is returned with 200 and the entity.
            if (entity == null)
            {
                return NotFound();
            }

            return Ok(entity);
        }
    }
}
