/*
 * Declares the version 2 address controller on the V2_0 base, with the same readwrite_access
 * policy as version 1. It overrides only Update, which answers 501 for any tenant, year or address
 * list without calling the service, while still taking the V1_0 Address DTO in the body. The
 * constructor gives the injected V2_0 address service the configured tenant config file name.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Torrovel.Privolia.Common.AppService;
using Torrovel.Privolia.Common.AppService.V1_0.Dto;
using Torrovel.Privolia.Common.WebApi.Configuration;
using Torrovel.Privolia.Common.AppService.V1_0;
using Microsoft.Extensions.Options;
using Torrovel.Privolia.Common.WebApi.Api.V1_0.Authorization;
using Torrovel.Privolia.Common.WebApi.Api;

namespace Torrovel.Privolia.Common.WebApi.Api.V2_0
{
    /// <summary>
    /// Controller des Enums AddressType bzw. der Tabelle Address (in der model für die API:Adresstyp)
    /// Die Tabelle existiert nicht in der Datenbank, sondern wird von der AppService-Schicht umgesetzt
    /// </summary>
    [ApiVersion("2")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight(new UserRight[] { })]
    public class AddressesController : Cytarel.Core.WebApi.Controllers.Common.V2_0.AddressesControllerBase
    {
        // Filled from the options in the constructor and read only there.
        private readonly Sage50CommonConfiguration sage50CommonConfiguration;

        /// <inheritdoc />
        public AddressesController(Cytarel.Core.WebApi.AppServices.Common.V2_0.IAddressAppService addressAppService, IOptions<Sage50CommonConfiguration> sage50CommonConfiguration)
        : base(addressAppService)
        {
            // The cast on the next line requires the V2_0 service to also derive from
            // AppServiceBase, or construction throws InvalidCastException.
            this.sage50CommonConfiguration = sage50CommonConfiguration.Value;
            ((AppServiceBase)AddressAppService).TenantConfigFileName = this.sage50CommonConfiguration.MandantConfigFileName;
        }

        /// <inheritdoc />
        public override IActionResult Update(
            string tenantId,
            string financialYearId,
            [FromBody] IEnumerable<Cytarel.Core.WebApi.Dtos.Common.V1_0.Address>
                addresses)
        {
            // noch nicht implementiert
            return StatusCode(StatusCodes.Status501NotImplemented);
        }
    }
}
