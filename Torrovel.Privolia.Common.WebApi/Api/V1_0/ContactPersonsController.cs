/*
 * Defines the version 1 contact person controller, which answers both of its actions with status
 * 501 and never calls its service. ApiExplorerSettings hides it from API exploration, yet it still
 * sits behind the readwrite_access policy. Its constructor still sets the configured tenant config
 * file name on the injected service.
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
    /// Controller des Enums ContactPerson bzw. der Tabelle ContactPerson (in der model für die API:Ansprechpartner)
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight(new UserRight[] { })]
    [Microsoft.AspNetCore.Mvc.ApiExplorerSettings(IgnoreApi = true)]
    public class ContactPersonsController : Cytarel.Core.WebApi.Controllers.Common.V1_0.ContactPersonsControllerBase
    {
        // Assigned in the constructor and used only there.
        private readonly Sage50CommonConfiguration sage50CommonConfiguration;

        /// <inheritdoc />
        public ContactPersonsController(IContactPersonAppService contactPersonAppService, IOptions<Sage50CommonConfiguration> sage50CommonConfiguration)
            : base(contactPersonAppService)
        {
            // Construction throws InvalidCastException if the injected service is not an
            // AppServiceBase, even though neither action uses the service.
            this.sage50CommonConfiguration = sage50CommonConfiguration.Value;
            ((AppServiceBase)ContactPersonAppService).TenantConfigFileName = this.sage50CommonConfiguration.MandantConfigFileName;
        }

        /// <inheritdoc />
        public override IActionResult GetAll(
            string tenantId,
            string financialYearId,
            [FromQuery] int limit = 50,
            [FromQuery] int offset = 0,
            [FromQuery] string orderBy = "contactPersonId")
        {
            // The limit, offset and orderBy values have no effect on the response. This includes
            // their defaults of 50, 0 and contactPersonId; they only mirror the base signature.
            return StatusCode(StatusCodes.Status501NotImplemented);
        }

        /// <inheritdoc />
        public override IActionResult GetById(
            string tenantId,
            string financialYearId,
            string contactPersonId)
        {
            // Every contactPersonId, whether it exists or not, gets 501 rather than 404.
            return StatusCode(StatusCodes.Status501NotImplemented);
        }
    }
}
