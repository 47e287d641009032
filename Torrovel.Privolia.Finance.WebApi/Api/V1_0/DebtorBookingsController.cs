using Cytarel.Core.WebApi.AppServices.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Torrovel.Privolia.Finance.AppService;
using Torrovel.Privolia.Finance.AppService.V1_0;
using Torrovel.Privolia.Finance.WebApi.Api.V1_0.Authorization;
using Torrovel.Privolia.Finance.WebApi.Api.V1_0.Constants;
using Torrovel.Privolia.Finance.WebApi.Configuration;
using Torrovel.Privolia.Shared.Extensions;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using System;
using System.Collections.Generic;
using AppServiceDtos = Torrovel.Privolia.Finance.AppService.V1_0.Dto;

namespace Torrovel.Privolia.Finance.WebApi.Api.V1_0;

/// <summary>
/// Requests must pass readwrite_access and the ReceivablesManager rights check handled by the
/// attribute.
/// </summary>
[ApiVersion("1")]
[Authorize(Policy = "readwrite_access")]
[RequiredSage50UserRight(AppServiceDtos.UserRight.ReceivablesManager)]
public class DebtorBookingsController : Cytarel.Core.WebApi.Controllers.Finance.V1_0.DebtorBookingsControllerBase
{
    #region Private members
    private readonly Sage50ReweConfiguration sage50ReweConfiguration;

    #endregion

    #region Constructor
    /// <summary>
    /// The injected service must derive from AppServiceBase for the constructor cast. Update,
    /// Delete and the opId reads also need it to be a DebtorBookingAppService, because the `as`
    /// cast is not null-checked.
    /// </summary>
    public DebtorBookingsController(IDebtorBookingAppService debtorBookingAppService, 
        IOptions<Sage50ReweConfiguration> sage50ReweConfiguration) : base(debtorBookingAppService)
    {
        // Read once per controller instance and pushed into the service before any action runs.
        this.sage50ReweConfiguration = sage50ReweConfiguration.Value;
        // We need to set some configuration parameter here that are not accessable as
        // constructor parameters.
        ((AppServiceBase)DebtorBookingAppService).TenantConfigFileName = this.sage50ReweConfiguration.MandantConfigFileName;
    }
    #endregion

    #region Api methods

    /// <summary>
    /// Create one new or more DebtorBookings.
    /// </summary>
    public override IActionResult Create(string tenantId, string financialYearId, [FromBody] IEnumerable<DebtorBooking> debtorBookings)
    {
        // Every booking write passes SesamDalService.CyraliaSprachCodeDummy as the final argument.
        IEnumerable<DebtorBooking> createdDebtorBookings = DebtorBookingAppService.Create(User.GetSageCloudIdentityId(),
            tenantId, financialYearId, debtorBookings, SesamDalService.CyraliaSprachCodeDummy);
        // The location reads the created bookings by their ids.
        return Created($"/Api/v1/Tenants/{tenantId}/FinancialYears/{financialYearId}/DebtorBookings/GetByOpIdList?opIdList={string.Join(",", createdDebtorBookings.Select(item => item.DebtorBookingId))}",
            createdDebtorBookings);
    }

    /// <summary>
    /// Update one or more DebtorBookings.
    /// </summary>
    [HttpPut]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public IActionResult Update(string tenantId, string financialYearId, [FromBody] IEnumerable<DebtorBooking> debtorBookings)
    {
        // If the service is not a DebtorBookingAppService, the cast gives null and the call throws
        // NullReferenceException.
        IEnumerable<DebtorBooking> updatedDebtorBookings =
            (DebtorBookingAppService as DebtorBookingAppService)
            .Update(User.GetSageCloudIdentityId(), tenantId, financialYearId, debtorBookings, SesamDalService.CyraliaSprachCodeDummy);
        // Returns the service's result as 200, even when it is null.
        return Ok(updatedDebtorBookings);
    }

    /// <summary>
    /// Delete one or more DebtorBookings.
    /// </summary>
    [HttpDelete]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public IActionResult Delete(string tenantId, string financialYearId, [FromBody] IEnumerable<DebtorBooking> debtorBookings)
    {
        (DebtorBookingAppService as DebtorBookingAppService)
            .Delete(User.GetSageCloudIdentityId(), tenantId, financialYearId, debtorBookings, SesamDalService.CyraliaSprachCodeDummy);

        // Returns 200 with no body after the service call completes.
        return Ok();
    }

    /// <summary>
    /// Read one or more debtor bookings of a debtor.
    /// </summary>
    [HttpGet]
    public override IActionResult GetByDebtorIdAndVoucherDate(string tenantId, string financialYearId,
        [FromQuery] int debtorIdFrom = 0, [FromQuery] int debtorIdTo = 99999999, [FromQuery] DateTime? voucherDateFrom = null, [FromQuery] DateTime? voucherDateTo = null, [FromQuery] int limit = 50, [FromQuery] int offset = 0)
    => Ok(DebtorBookingAppService
        .GetByDebtorIdAndVoucherDate(User.GetSageCloudIdentityId(), tenantId, financialYearId, debtorIdFrom, debtorIdTo, voucherDateFrom ?? DateTimeConstants.DateTimeMinValue, voucherDateTo ?? DateTimeConstants.DateTimeMaxValue, limit, offset));

    /// <summary>
    /// Read one debtor booking by its opId.
    /// </summary>
    [HttpGet("GetByOpId")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public IActionResult GetByOpId(string tenantId, string financialYearId, [FromQuery] string opId)
    {
        // Always wrapped in Ok. A null result becomes 204 under the default formatters, not 404.
        return Ok((DebtorBookingAppService as DebtorBookingAppService).GetByOpId(User.GetSageCloudIdentityId(), tenantId, financialYearId, opId));
    }

    /// <summary>
    /// Read debtor booking by either one opId or a comma separated list of opIds
    /// </summary>
    [HttpGet("GetByOpIdList")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public IActionResult GetByOpIdList(string tenantId, string financialYearId, [FromQuery] string opIdList)
    {
        // Separators are comma, semicolon and space, and empty entries are kept, so "X,,Y" yields
        // "X", "", "Y". A query without opIdList is answered with 400.
        if (opIdList == null)
        {
            return BadRequest();
        }
        return Ok((DebtorBookingAppService as DebtorBookingAppService)
            .GetByOpIdList(User.GetSageCloudIdentityId(), tenantId, financialYearId, opIdList.Split(new char[] { ',', ';', ' ' })));
    }
    #endregion
}
