/*
 * Serves the version 1 text type actions behind the readwrite_access policy and the Sage50 user
 * right attribute. Construction gives the injected text type service the tenant config file name,
 * but none of the overrides call that service. Each answers 501 Not Implemented, whatever the
 * tenant, year, type or id.
 */
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Cytarel.Core.WebApi.Controllers.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0.Enum;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Torrovel.Privolia.Common.AppService;
using Torrovel.Privolia.Common.AppService.V1_0;
using Torrovel.Privolia.Common.AppService.V1_0.Dto;
using Torrovel.Privolia.Common.WebApi.Api.V1_0.Authorization;
using Torrovel.Privolia.Common.WebApi.Configuration;

namespace Torrovel.Privolia.Common.WebApi.Api.V1_0
{
    /// <summary>
    /// IgnoreApi keeps these actions out of the API explorer, so generated API descriptions do not
    /// list them.
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRightAttribute()]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class TextTypesController : TextTypesControllerBase
    {
        private readonly Sage50CommonConfiguration sage50CommonConfiguration;

        public TextTypesController(ITextTypeAppService textTypeAppService, Microsoft.Extensions.Options.IOptions<Sage50CommonConfiguration> sage50CommonConfiguration)
            : base(textTypeAppService)
        {
            // Sets the same config file name on the text type service. The cast has the same
            // precondition as in TenantsController.
            this.sage50CommonConfiguration = sage50CommonConfiguration.Value;
            ((AppServiceBase)TextTypeAppService).TenantConfigFileName = this.sage50CommonConfiguration.MandantConfigFileName;
        }

        public override IActionResult GetAll(string tenantId, string financialYearId, [FromQuery] int limit = 50, [FromQuery] int offset = 0, [FromQuery] string orderBy = "type")
        {
            // Every action returns 501 without calling the service, so the tenant and year ids are
            // never looked at.
            return StatusCode(StatusCodes.Status501NotImplemented);
        }

        /// <summary>
        /// The requested TextTypeType value is ignored, so every type gets the same 501.
        /// </summary>
        public override IActionResult GetByType(string tenantId, string financialYearId, TextTypeType type)
        {
            return StatusCode(StatusCodes.Status501NotImplemented);
        }

        /// <summary>
        /// Neither the type nor the text type id is checked, so unknown ids also get 501 rather
        /// than 404.
        /// </summary>
        public override IActionResult GetByTypeAndTextTypeId(string tenantId, string financialYearId, TextTypeType type, string textTypeId)
        {
            return StatusCode(StatusCodes.Status501NotImplemented);
        }
    }
}
