/*
 * Declares the version 1 cost type controller, which ApiExplorerSettings excludes from API
 * documentation. Its GetAll and GetById both reply 501 without touching the service. The
 * constructor still reads the options and sets the tenant config file name on the injected
 * service, so that dependency must resolve and be an AppServiceBase.
 */
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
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
    ///  Controller des Enums CostType bzw. der Tabelle CostType (in der model für die API:Kostenart)
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight(new UserRight[] { })]
    [Microsoft.AspNetCore.Mvc.ApiExplorerSettings(IgnoreApi = true)]
    public class CostTypesController : Cytarel.Core.WebApi.Controllers.Common.V1_0.CostTypesControllerBase
    {
        // Written in the constructor; nothing else in this class reads it.
        private readonly Sage50CommonConfiguration sage50CommonConfiguration;

        /// <inheritdoc />
        public CostTypesController(ICostTypeAppService costTypeAppService, IOptions<Sage50CommonConfiguration> sage50CommonConfiguration)
            : base(costTypeAppService)
        {
            // The value is taken once. The following cast throws InvalidCastException for a
            // service not derived from AppServiceBase.
            this.sage50CommonConfiguration = sage50CommonConfiguration.Value;
            ((AppServiceBase)CostTypeAppService).TenantConfigFileName = this.sage50CommonConfiguration.MandantConfigFileName;
        }

        /// <inheritdoc />
        public override IActionResult GetAll(
            string tenantId,
            string financialYearId)
        {
            // The tenant and financial-year ids are ignored.
            return StatusCode(StatusCodes.Status501NotImplemented);
        }

        /// <inheritdoc />
        public override IActionResult GetById(
            string tenantId,
            string financialYearId,
            string costTypeId)
        {
            // The answer is the same for every costTypeId, so callers cannot tell a known id from
            // an unknown one.
            return StatusCode(StatusCodes.Status501NotImplemented);
        }
    }
}
