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
/// PayablesManager is handed to the rights attribute. The attribute decides how it is checked,
/// not this class.
/// </summary>
[ApiVersion("1")]
[Authorize(Policy = "readwrite_access")]
[RequiredSage50UserRight(AppServiceDtos.UserRight.PayablesManager)]
public class CreditorBookingsController : Cytarel.Core.WebApi.Controllers.Finance.V1_0.CreditorBookingsControllerBase
{
    #region Private members
    private readonly Sage50ReweConfiguration sage50ReweConfiguration;

    #endregion

    #region Constructor
    /// <summary>
    /// The injected service must derive from AppServiceBase for the constructor cast. Update,
    /// Delete, GetByOpId and GetByOpIdList also need it to be a CreditorBookingAppService, because
    /// they call it through an `as` cast without a null check.
    /// </summary>
    public CreditorBookingsController(ICreditorBookingAppService creditorBookingAppService, 
        IOptions<Sage50ReweConfiguration> sage50ReweConfiguration) : base(creditorBookingAppService)
    {
        // Read once per controller instance and pushed into the service before any action method
        // runs.
        this.sage50ReweConfiguration = sage50ReweConfiguration.Value;
        // We need to set some configuration parameter here that are not accessable as
        // constructor parameters.
        ((AppServiceBase)CreditorBookingAppService).TenantConfigFileName = this.sage50ReweConfiguration.MandantConfigFileName;
    }
    #endregion

    #region Api methods

    /// <summary>
    /// Create one new or more CreditorBookings.
    /// </summary>
    public override IActionResult Create(string tenantId, string financialYearId, [FromBody] IEnumerable<CreditorBooking> creditorBookings)
    {
        // Every booking write passes SesamDalService.CyraliaSprachCodeDummy as the final argument.
        // The read methods take no such argument.
        IEnumerable<CreditorBooking> createdCreditorBookings = CreditorBookingAppService.Create(User.GetSageCloudIdentityId(),
            tenantId, financialYearId, creditorBookings, SesamDalService.CyraliaSprachCodeDummy);
        // The location reads the created bookings by their ids.
        return Created($"/Api/v1/Tenants/{tenantId}/FinancialYears/{financialYearId}/CreditorBookings/GetByOpIdList?opIdList={string.Join(",", createdCreditorBookings.Select(item => item.CreditorBookingId))}",
            createdCreditorBookings);
    }

    /// <summary>
    /// Update one or more CreditorBookings.
    /// </summary>
    [HttpPut]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public IActionResult Update(string tenantId, string financialYearId, [FromBody] IEnumerable<CreditorBooking> creditorBookings)
    {
        // The `as` cast yields null if the service is any other implementation, and the call then
        // throws NullReferenceException.
        IEnumerable<CreditorBooking> updatedCreditorBookings =
            (CreditorBookingAppService as CreditorBookingAppService)
            .Update(User.GetSageCloudIdentityId(), tenantId, financialYearId, creditorBookings, SesamDalService.CyraliaSprachCodeDummy);
        return Ok(updatedCreditorBookings);
    }

    /// <summary>
    /// Delete one or more CreditorBookings.
    /// </summary>
    [HttpDelete]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public IActionResult Delete(string tenantId, string financialYearId, [FromBody] IEnumerable<CreditorBooking> creditorBookings)
    {
        (CreditorBookingAppService as CreditorBookingAppService)
            .Delete(User.GetSageCloudIdentityId(), tenantId, financialYearId, creditorBookings, SesamDalService.CyraliaSprachCodeDummy);

        // Returns 200 with no body. The deleted bookings are not echoed back.
        return Ok();
    }

    /// <summary>
    /// Read one or more creditor bookings of a creditor.
    /// </summary>
    [HttpGet]
    public override IActionResult GetByCreditorIdAndVoucherDate(string tenantId, string financialYearId,
        [FromQuery] int creditorIdFrom = 0, [FromQuery] int creditorIdTo = 99999999, [FromQuery] DateTime? voucherDateFrom = null, [FromQuery] DateTime? voucherDateTo = null, [FromQuery] int limit = 50, [FromQuery] int offset = 0)
    => Ok(CreditorBookingAppService
        .GetByCreditorIdAndVoucherDate(User.GetSageCloudIdentityId(), tenantId, financialYearId, creditorIdFrom, creditorIdTo, voucherDateFrom ?? DateTimeConstants.DateTimeMinValue, voucherDateTo ?? DateTimeConstants.DateTimeMaxValue, limit, offset));

    /// <summary>
    /// Read one CreditorBooking by its opId.
    /// </summary>
    [HttpGet("GetByOpId")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public IActionResult GetByOpId(string tenantId, string financialYearId, [FromQuery] string opId)
    {
        // The result is always wrapped in Ok. A null from the service becomes 204 under the
        // default output formatters, not 404.
        return Ok((CreditorBookingAppService as CreditorBookingAppService).GetByOpId(User.GetSageCloudIdentityId(), tenantId, financialYearId, opId));
    }

    /// <summary>
    /// Read CreditorBookings by either one opId or a comma separated list of opIds
    /// </summary>
    [HttpGet("GetByOpIdList")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public IActionResult GetByOpIdList(string tenantId, string financialYearId, [FromQuery] string opIdList)
    {
        // opId values may be separated by comma, semicolon or space. For example "A1,B2;C3 D4"
        // yields four ids. Empty entries are kept, so "A1, B2" yields "A1", "", "B2". A query
        // without opIdList is answered with 400.
        if (opIdList == null)
        {
            return BadRequest();
        }
        return Ok((CreditorBookingAppService as CreditorBookingAppService)
            .GetByOpIdList(User.GetSageCloudIdentityId(), tenantId, financialYearId, opIdList.Split(new char[] { ',', ';', ' ' })));
    }
    #endregion
}
