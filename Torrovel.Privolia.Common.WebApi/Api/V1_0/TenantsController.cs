/*
 * Answers tenant queries by reading the caller's identity from the request user and passing it,
 * along with paging and ordering values, to the injected tenant app service. Each action relies on
 * casts to concrete service types, so the injected service must fit both AppServiceBase and, for
 * the list route, TenantAppService.
 */
using System.Collections.Generic;
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Cytarel.Core.WebApi.Controllers.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Torrovel.Privolia.Common.AppService;
using Torrovel.Privolia.Common.AppService.V1_0;
using Torrovel.Privolia.Common.AppService.V1_0.Dto;
using Torrovel.Privolia.Common.WebApi.Api.V1_0.Authorization;
using Torrovel.Privolia.Common.WebApi.Configuration;
using Torrovel.Privolia.Shared.Extensions;

namespace Torrovel.Privolia.Common.WebApi.Api.V1_0
{
    /// <summary>
    /// With version 1 the route resolves to Api/v1/Tenants, and callers must satisfy the
    /// readwrite_access policy.
    /// </summary>
    [ApiVersion("1")]
    [Route("Api/v{version:apiVersion}/[controller]")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRightAttribute()]
    public class TenantsController : TenantsControllerBase
    {
        private readonly Sage50CommonConfiguration sage50CommonConfiguration;

        public TenantsController(ITenantAppService tenantAppService, Microsoft.Extensions.Options.IOptions<Sage50CommonConfiguration> sage50CommonConfiguration)
            : base(tenantAppService)
        {
            // The config file name must be set on the app service before any action runs. The cast
            // throws, and construction fails, if the service does not derive from AppServiceBase.
            this.sage50CommonConfiguration = sage50CommonConfiguration.Value;
            ((AppServiceBase)TenantAppService).TenantConfigFileName = this.sage50CommonConfiguration.MandantConfigFileName;
        }

        /// <summary>
        /// By default the request asks for 50 tenants from offset 0, ordered by tenantId, and the
        /// service result goes into Ok with no null check.
        /// </summary>
        public override IActionResult GetAll(string tenantId, string financialYearId, [FromQuery] int limit = 50,
            [FromQuery] int offset = 0, [FromQuery] string orderBy = "tenantId")
        {
            return Ok(TenantAppService.GetAll(User.GetSageCloudIdentityId(), tenantId, financialYearId, limit, offset, orderBy));
        }

        /// <summary>
        /// Adds a List sub-route under the controller route that takes no tenant or financial-year
        /// values, only paging and ordering.
        /// </summary>
        [HttpGet("List")]
        [ProducesResponseType(typeof(IEnumerable<Tenant>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        public IActionResult GetAllWithoutYearChecking([FromQuery] int limit = 50,
            [FromQuery] int offset = 0, [FromQuery] string orderBy = "tenantId")
        {
            // The cast throws InvalidCastException unless the injected service is a
            // TenantAppService.
            return Ok(((TenantAppService)TenantAppService).GetAllWithoutYearChecking(User.GetSageCloudIdentityId(), limit, offset, orderBy));
        }

        public override IActionResult GetById(string tenantId, string financialYearId)
        {
            var tenant = TenantAppService.GetById(User.GetSageCloudIdentityId(), tenantId, financialYearId);
            // A null from the service becomes 404, and any tenant found is returned with 200.
            if(tenant != null)
            {
                return Ok(tenant);
            }
            return NotFound();
        }
    }
}
