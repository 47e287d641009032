/*
 * Exposes the version 1 address endpoints: a paged listing, a lookup by id, a bulk create and a
 * bulk update that this class adds beyond the base controller. Every action passes the current
 * user's identity id from User, with the tenant and financial-year ids, to the injected address
 * service. The constructor must first set the configured tenant config file name on that service
 * through its AppServiceBase type.
 */
using System.Collections.Generic;
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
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
    /// Controller des Enums AddressType bzw. der Tabelle Address (in der model für die API:Adresstyp)
    /// Die Tabelle existiert nicht in der Datenbank, sondern wird von der AppService-Schicht umgesetzt
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight(new UserRight[] { })]
    public class AddressesController : Cytarel.Core.WebApi.Controllers.Common.V1_0.AddressesControllerBase
    {
        // Set once in the constructor and not read anywhere else in this class.
        private readonly Sage50CommonConfiguration sage50CommonConfiguration;

        /// <inheritdoc />
        public AddressesController(IAddressAppService addressAppService, IOptions<Sage50CommonConfiguration> sage50CommonConfiguration)
        : base(addressAppService)
        {
            // The options value is read once. The hard cast below needs the injected service to
            // derive from AppServiceBase, otherwise construction throws InvalidCastException.
            this.sage50CommonConfiguration = sage50CommonConfiguration.Value;
            ((AppServiceBase)AddressAppService).TenantConfigFileName = this.sage50CommonConfiguration.MandantConfigFileName;
        }

        /// <inheritdoc />
        public override IActionResult GetAll(
            string tenantId,
            string financialYearId,
            [FromQuery] int limit = 50,
            [FromQuery] int offset = 0,
            [FromQuery] string orderBy = "AddressId")
        {
            // Paging and ordering reach the service unchanged. With no query string it receives
            // limit 50, offset 0 and orderBy AddressId, while ?limit=20&offset=40 passes 20 and 40
            // exactly as given.
            return Ok(AddressAppService.GetAll(User.GetSageCloudIdentityId(), tenantId, financialYearId, limit, offset, orderBy));
        }

        /// <inheritdoc />
        public override IActionResult GetById(
            string tenantId,
            string financialYearId,
            string addressId)
        {
            var entity = AddressAppService.GetById(User.GetSageCloudIdentityId(), tenantId, financialYearId, addressId);
            // A null address maps to 404.
            if (entity == null)
            {
                return NotFound();
            }

            return Ok(entity);
        }

        /// <inheritdoc />
        public override IActionResult Create(
            string tenantId,
            string financialYearId,
            [FromBody] IEnumerable<Cytarel.Core.WebApi.Dtos.Common.V1_0.Address>
                addresses)
        {
            var result = AddressAppService.Create(User.GetSageCloudIdentityId(), tenantId, financialYearId, addresses);
            // The Location path embeds the route ids and the string form of result. For example,
            // tenant T1, year Y1 and a result that prints as 7 give
            // /Api/v1/Tenants/T1/FinancialYears/Y1/Addresses/7. The same result is also the body
            // of the 201.
            return Created($"/Api/v1/Tenants/{tenantId}/FinancialYears/{financialYearId}/Addresses/{result}", result);
        }

        /// <summary>
        /// Update addresses
        /// </summary>
        [HttpPut]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        public IActionResult Update(
            string tenantId,
            string financialYearId,
            [FromBody] IEnumerable<Cytarel.Core.WebApi.Dtos.Common.V1_0.Address>
                addresses)
        {
            // The first AddressAppService is the inherited property and the second is the concrete
            // class. If the injected service is another implementation, the as-cast yields null,
            // the Update call is skipped and entity stays null.
            var entity = (AddressAppService as AddressAppService)?.Update(User.GetSageCloudIdentityId(), tenantId, financialYearId, addresses);
            // Answers 200 in every case, passing to Ok either what the service returned or null.
            return Ok(entity);
        }
    }
}
