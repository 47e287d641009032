/*
 * Exposes the version 1 financial year endpoints. These are the inherited list and single lookup,
 * plus a List route added here that takes only a tenant id. Each action passes the current user's
 * identity id and the route ids to the injected financial year service. The constructor has first
 * given that service the configured tenant config file name.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Torrovel.Privolia.Shared.Extensions;
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Torrovel.Privolia.Common.AppService;
using Torrovel.Privolia.Common.AppService.V1_0.Dto;
using Torrovel.Privolia.Common.WebApi.Configuration;
using Torrovel.Privolia.Common.AppService.V1_0;
using Microsoft.Extensions.Options;
using Torrovel.Privolia.Common.WebApi.Api.V1_0.Authorization;

namespace Torrovel.Privolia.Common.WebApi.Api.V1_0
{
    /// <summary>
    /// Controller des Enums FinancialYear bzw. der Tabelle FinancialYear (in der model für die API: Geschaeftsjahr)
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight(new UserRight[] { })]
    public class FinancialYearsController : Cytarel.Core.WebApi.Controllers.Common.V1_0.FinancialYearsControllerBase
    {
        // Only the constructor writes and reads this field.
        private readonly Sage50CommonConfiguration sage50CommonConfiguration;

        /// <inheritdoc />
        public FinancialYearsController(IFinancialYearAppService financialYearAppService, IOptions<Sage50CommonConfiguration> sage50CommonConfiguration)
            : base(financialYearAppService)
        {
            // The service must derive from AppServiceBase for the cast on the next line. For the
            // List route it must also be the concrete FinancialYearAppService.
            this.sage50CommonConfiguration = sage50CommonConfiguration.Value;
            ((AppServiceBase)FinancialYearAppService).TenantConfigFileName = this.sage50CommonConfiguration.MandantConfigFileName;
        }

        /// <inheritdoc />
        public override IActionResult GetAll(
            string tenantId,
            string financialYearId)
        {
            // Even this listing takes a financialYearId and forwards it to the service, unlike
            // GetAllWithoutYearChecking, which gets only the tenant.
            return Ok(FinancialYearAppService.GetAll(User.GetSageCloudIdentityId(), tenantId, financialYearId));
        }

        /// <summary>
        /// GetAll (all years)
        /// </summary>
        /// <param name="tenantId">Schlüsselwert des Mandanten</param>
        [HttpGet("List")]
        [ProducesResponseType(typeof(IEnumerable<Cytarel.Core.WebApi.Dtos.Common.V1_0.FinancialYear>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        public IActionResult GetAllWithoutYearChecking(
            string tenantId)
        {
            // The method is reached through the concrete FinancialYearAppService type, so this
            // route needs that class to be the injected implementation. Its result is always
            // returned with 200.
            return Ok((FinancialYearAppService as Torrovel.Privolia.Common.AppService.V1_0.FinancialYearAppService).GetAllWithoutYearChecking(User.GetSageCloudIdentityId(), tenantId));
        }

        /// <inheritdoc />
        public override IActionResult GetById(
            string tenantId,
            string financialYearId)
        {
            // The lookup uses only the tenant and financial-year ids; there is no separate entity
            // id.
            var entity = FinancialYearAppService.GetById(User.GetSageCloudIdentityId(), tenantId, financialYearId);
            // A null year gives 404.
            if (entity == null)
            {
                return NotFound();
            }

            return Ok(entity);
        }
    }
}
