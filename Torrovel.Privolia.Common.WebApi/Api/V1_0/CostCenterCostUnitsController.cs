/*
 * Handles the version 1 endpoints for links between cost centers and cost units, as a thin layer
 * over the injected application service. The constructor gives that service the configured tenant
 * config file name. After that, GetAll returns the service's list for a tenant and financial year,
 * and GetById returns one link or 404. Both actions identify the caller by the identity id read
 * from User.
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
    ///  Controller des Enums CostUnit bzw. der Tabelle CostCenterCostUnit (in der model für die API:Kostenstelle-Kostenträger-Verbindung)
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight(new UserRight[] { })]
    public class CostCenterCostUnitsController : Cytarel.Core.WebApi.Controllers.Common.V1_0.CostCenterCostUnitsControllerBase
    {
        // Holds the options value; it is assigned and read only in the constructor.
        private readonly Sage50CommonConfiguration sage50CommonConfiguration;

        /// <inheritdoc />
        public CostCenterCostUnitsController(ICostCenterCostUnitAppService costCenterCostUnitAppService, IOptions<Sage50CommonConfiguration> sage50CommonConfiguration)
            : base(costCenterCostUnitAppService)
        {
            // The service must be an AppServiceBase. Any other implementation makes the cast on
            // the next line throw.
            this.sage50CommonConfiguration = sage50CommonConfiguration.Value;
            ((AppServiceBase)CostCenterCostUnitAppService).TenantConfigFileName = this.sage50CommonConfiguration.MandantConfigFileName;
        }

        /// <inheritdoc />
        public override IActionResult GetAll(
            string tenantId,
            string financialYearId)
        {
            // There are no paging parameters here, so the service alone decides how many links
            // come back.
            return Ok(CostCenterCostUnitAppService.GetAll(User.GetSageCloudIdentityId(), tenantId, financialYearId));
        }

        /// <inheritdoc />
        public override IActionResult GetById(
            string tenantId,
            string financialYearId,
            string costCenterCostUnitId)
        {
            var entity = CostCenterCostUnitAppService.GetById(User.GetSageCloudIdentityId(), tenantId, financialYearId, costCenterCostUnitId);
            // Only a null entity leads to 404. Any non-null object, however sparsely filled, is
            // returned with 200.
            if (entity == null)
            {
                return NotFound();
            }

            return Ok(entity);
        }
    }
}
