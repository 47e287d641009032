/*
 * Declares the version 1 sales person controller, which is left out of API documentation by
 * ApiExplorerSettings and requires the readwrite_access policy. Both of its actions answer 501 and
 * never reach the service. The constructor still configures the injected service with the tenant
 * config file name from the options.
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
    ///  Controller des Enums SalesPerson bzw. der Tabelle SalesPerson (in der model für die API: Verkaeufer)
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight(new UserRight[] { })]
    [Microsoft.AspNetCore.Mvc.ApiExplorerSettings(IgnoreApi = true)]
    public class SalesPersonsController : Cytarel.Core.WebApi.Controllers.Common.V1_0.SalesPersonsControllerBase
    {
        // Only the constructor assigns and reads this value.
        private readonly Sage50CommonConfiguration sage50CommonConfiguration;

        /// <inheritdoc />
        public SalesPersonsController(ISalesPersonAppService salesPersonAppService, IOptions<Sage50CommonConfiguration> sage50CommonConfiguration)
            : base(salesPersonAppService)
        {
            // The next cast requires an AppServiceBase-derived service, otherwise the controller
            // cannot be created and InvalidCastException is thrown.
            this.sage50CommonConfiguration = sage50CommonConfiguration.Value;
            ((AppServiceBase)SalesPersonAppService).TenantConfigFileName = this.sage50CommonConfiguration.MandantConfigFileName;
        }

        /// <inheritdoc />
        public override IActionResult GetAll(
            string tenantId,
            string financialYearId,
            [FromQuery] int limit = 50,
            [FromQuery] int offset = 0,
            [FromQuery] string orderBy = "salesPersonId")
        {
            // The limit, offset and orderBy query values, defaulting to 50, 0 and salesPersonId,
            // do not affect the 501 result.
            return StatusCode(StatusCodes.Status501NotImplemented);
        }

        /// <inheritdoc />
        public override IActionResult GetById(
            string tenantId,
            string financialYearId,
            string salesPersonId)
        {
            // The status is identical for every salesPersonId, so an unknown id is not reported as
            // 404.
            return StatusCode(StatusCodes.Status501NotImplemented);
        }
    }
}
