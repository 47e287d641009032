/*
 * Serves the version 1 payment term endpoints by delegating to the injected payment term service.
 * The constructor passes the configured tenant config file name to that service. Both actions send
 * the fixed language code SesamDalService.CyraliaSprachCodeDummy along with the user identity and
 * the tenant and financial-year ids.
 */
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
    ///  Controller des Enums PaymentTerm bzw. der Tabelle PaymentTerm (in der model für die API: Zahlungsbedingung)
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight(new UserRight[] { })]
    public class PaymentTermsController : Cytarel.Core.WebApi.Controllers.Common.V1_0.PaymentTermsControllerBase
    {
        // Assigned in the constructor and referenced nowhere else here.
        private readonly Sage50CommonConfiguration sage50CommonConfiguration;

        /// <inheritdoc />
        public PaymentTermsController(IPaymentTermAppService paymentTermAppService, IOptions<Sage50CommonConfiguration> sage50CommonConfiguration)
            : base(paymentTermAppService)
        {
            // The options value is read once. The cast throws InvalidCastException unless the
            // service derives from AppServiceBase.
            this.sage50CommonConfiguration = sage50CommonConfiguration.Value;
            ((AppServiceBase)PaymentTermAppService).TenantConfigFileName = this.sage50CommonConfiguration.MandantConfigFileName;
        }

        /// <inheritdoc />
        public override IActionResult GetAll(
            string tenantId,
            string financialYearId)
        {
            // The language code is fixed by SesamDalService.CyraliaSprachCodeDummy, so the caller
            // cannot choose the language of the texts.
            return Ok(PaymentTermAppService.GetAll(User.GetSageCloudIdentityId(), tenantId, financialYearId, SesamDalService.CyraliaSprachCodeDummy));
        }

        /// <inheritdoc />
        public override IActionResult GetById(
            string tenantId,
            string financialYearId,
            string paymentTermId)
        {
            // The same fixed language code as in GetAll is passed together with the paymentTermId.
            var entity = PaymentTermAppService.GetById(User.GetSageCloudIdentityId(), tenantId, financialYearId, paymentTermId, SesamDalService.CyraliaSprachCodeDummy);
            // A null result maps to 404; any other result returns 200 with the term.
            if (entity == null)
            {
                return NotFound();
            }

            return Ok(entity);
        }
    }
}
