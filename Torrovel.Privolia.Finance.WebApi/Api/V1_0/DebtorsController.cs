using System.Collections.Generic;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;

using Cytarel.Core.WebApi.AppServices.Finance.V1_0;
using Cytarel.Core.WebApi.Controllers.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;

using Torrovel.Privolia.Finance.AppService;
using Torrovel.Privolia.Finance.AppService.V1_0;
using Torrovel.Privolia.Finance.AppService.V1_0.Dto;
using Torrovel.Privolia.Finance.WebApi.Api.V1_0.Authorization;
using Torrovel.Privolia.Finance.WebApi.Configuration;
using Torrovel.Privolia.Shared.Extensions;

namespace Torrovel.Privolia.Finance.WebApi.Api.V1_0
{
    /// <summary>
    /// Debtors controller implementation
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight]
    public class DebtorsController : DebtorsControllerBase
    {
        /// <summary>
        /// Bound once per controller instance from the options; only MandantConfigFileName is read
        /// from it, in the constructor.
        /// </summary>
        private readonly Sage50ReweConfiguration sage50ReweConfiguration;

        /// <summary>
        /// Creates an instance of DebtorsController
        /// </summary>
        /// <param name="debtorAppService">Debtor application service</param>
        /// <param name="sage50ReweConfiguration">Privolia Rewe configuration</param>
        public DebtorsController(IDebtorAppService debtorAppService, IOptions<Sage50ReweConfiguration> sage50ReweConfiguration)
            : base(debtorAppService)
        {
            this.sage50ReweConfiguration = sage50ReweConfiguration.Value;
            // The cast throws InvalidCastException when the injected service does not derive from
            // AppServiceBase, so construction fails before any action runs.
            var appService = (AppServiceBase)this.DebtorAppService;
            // The app service needs the tenant config file name before any call below, so it is
            // set here and not per action. Every new controller writes it again on the service
            // instance it was given.
            appService.TenantConfigFileName = this.sage50ReweConfiguration.MandantConfigFileName;
        }

        /// <summary>
        /// Requests all debtors
        /// </summary>
        /// <param name="tenantId">Identification of the tenant whose debtors should be returned</param>
        /// <param name="financialYearId">Identification of the financial year whose debtors should be returned</param>
        /// <param name="limit">Limit for paging</param>
        /// <param name="offset">Offset for paging</param>
        /// <param name="orderBy">Order by column</param>
        /// <param name="includeSubresource">Determines whether to resolve subresources for the debtors</param>
        /// <returns>List of debtors</returns>
        public override IActionResult GetAll(string tenantId, string financialYearId, [FromQuery]int limit = 50, [FromQuery]int offset = 0, [FromQuery]string orderBy = "debtorId", [FromQuery]bool includeSubresource = false)
        {
            // The caller's identity id goes first in every app service call. limit, offset and
            // orderBy reach the app service unchecked. With no query string, the request asks for
            // the first 50 debtors ordered by debtorId.
            var debtors = this.DebtorAppService.GetAll(this.User.GetSageCloudIdentityId(), tenantId, financialYearId,
                                                       limit, offset, orderBy, includeSubresource);
            return this.Ok(debtors);
        }

        /// <summary>
        /// Requests a debtor by the given id
        /// </summary>
        /// <param name="tenantId">Identification of the tenant whose debtor should be returned</param>
        /// <param name="financialYearId">Identification of the financial year whose debtor should be returned</param>
        /// <param name="debtorId">Debtor identification number that should be returned</param>
        /// <param name="includeSubresource">Determines whether to resolve subresources for the debtor</param>
        /// <returns>A successful result with found debtor (customer), otherwise not found result</returns>
        public override IActionResult GetById(string tenantId, string financialYearId, int debtorId, [FromQuery]bool includeSubresource = false)
        {
            var principal = this.User.GetSageCloudIdentityId();
            var debtor = this.DebtorAppService.GetById(principal, tenantId, financialYearId, debtorId, includeSubresource);
            // Null from the app service is the only not-found signal.
            return debtor == null ? this.NotFound() : this.Ok(debtor);
        }

        /// <summary>
        /// Request the MasterData of a Debtor for one specific Currency
        /// </summary>
        /// <param name="tenantId">mandant id</param>
        /// <param name="financialYearId">financial year id</param>
        /// <param name="debtorId">debtor id</param>
        /// <param name="currencyId">currency id</param>
        /// <param name="includeSubresource">if set to <c>true</c> [include subresource].</param>
        public override IActionResult GetByIdAndCurrencyId(string tenantId, string financialYearId, int debtorId, string currencyId, [FromQuery]bool includeSubresource = false)
        {
            var principal = this.User.GetSageCloudIdentityId();
            // Returns 404 when this debtor has no master data in the given currency.
            var debtor= this.DebtorAppService.GetByIdAndCurrencyId(principal, tenantId, financialYearId, debtorId, currencyId, includeSubresource);
            return debtor == null ? this.NotFound() : this.Ok(debtor);
        }

        /// <summary>
        /// Creates new debtors
        /// </summary>
        /// <param name="tenantId">Identification of the tenant whose debtor should be created</param>
        /// <param name="financialYearId">Identification of the financial whose debtor should be created</param>
        /// <param name="debtors">Debtors to be created</param>
        /// <returns>A successful result with created debtors</returns>
        public override IActionResult Create(string tenantId, string financialYearId, [FromBody]IEnumerable<Debtor> debtors)
        {
            // All debtors in the body go to the app service in one call. The response is 201
            // Created, with the app service result as its body.
            var createdDebtors = this.DebtorAppService.Create(this.User.GetSageCloudIdentityId(), tenantId, financialYearId, debtors);
            return this.Created($"/Api/v1/Tenants/{tenantId}/FinancialYears/{financialYearId}/Debtors/{string.Join(",", createdDebtors.Select(item => item.DebtorId))}", createdDebtors);
        }

        /// <summary>
        /// Updates an existing debtor
        /// </summary>
        /// <param name="tenantId">Identification of the tenant whose debtors should be updated</param>
        /// <param name="financialYearId">Identification of the financial whose debtors should be updated</param>
        /// <param name="debtors">Debtors to be updated</param>
        /// <returns>A successful result with partial create result contains created debtor records, otherwise a bad request result with error details</returns>
        /// <response code="200">Returns a success result with a partial create result contains created debtor records</response>
        /// <response code="400">Returns a bad request result with error details which indicates that no change has been made, 
        /// set the debtor in MaintenanceMode to allow changes</response>
        [HttpPut]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        public IActionResult Update(string tenantId, string financialYearId, [FromBody]IEnumerable<Debtor> debtors)
        {
            var principal = this.User.GetSageCloudIdentityId();
            // Update is reached through the concrete DebtorAppService. If the injected service is
            // another type, the conditional access yields null and Ok is returned with a null
            // value rather than an exception.
            var updateResult = (this.DebtorAppService as DebtorAppService)?.Update(principal, tenantId, financialYearId, debtors);
            return this.Ok(updateResult);
        }
    }
}
