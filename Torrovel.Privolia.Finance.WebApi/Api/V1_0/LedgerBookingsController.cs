using System;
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
using Torrovel.Privolia.Finance.WebApi.Api.V1_0.Constants;
using Torrovel.Privolia.Finance.WebApi.Configuration;
using Torrovel.Privolia.Shared.Extensions;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;

namespace Torrovel.Privolia.Finance.WebApi.Api.V1_0
{
    /// <summary>
    /// LedgerBookings controller implementation
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight]
    public class LedgerBookingsController : LedgerBookingsControllerBase
    {
        /// <summary>
        /// Bound once per controller instance; only MandantConfigFileName is read, in the
        /// constructor.
        /// </summary>
        private readonly Sage50ReweConfiguration sage50ReweConfiguration;

        /// <summary>
        /// Creates an instance of LedgerBookingsController
        /// </summary>
        /// <param name="ledgerBookingAppService">LedgerBooking application service</param>
        /// <param name="sage50ReweConfiguration">Privolia Rewe configuration</param>
        public LedgerBookingsController(ILedgerBookingAppService ledgerBookingAppService, IOptions<Sage50ReweConfiguration> sage50ReweConfiguration)
            : base(ledgerBookingAppService)
        {
            this.sage50ReweConfiguration = sage50ReweConfiguration.Value;
            // Throws InvalidCastException when the injected service does not derive from
            // AppServiceBase.
            var appService = (AppServiceBase)this.LedgerBookingAppService;
            // Must be set before any action calls the app service.
            appService.TenantConfigFileName = this.sage50ReweConfiguration.MandantConfigFileName;

        }

        /// <summary>
        /// Create LedgerBooking over Rewe Api, 
        /// </summary>
        /// <remarks>
        /// You can only create an LedgerBooking with the same Voucher. Different Vouchers doesn't work!
        /// </remarks>
        /// <param name="tenantId">Identification of the tenant whose LedgerBooking should be created</param>
        /// <param name="financialYearId">Identification of the financial whose LedgerBooking should be created</param>
        /// <param name="ledgerBookings">LedgerBookings to be created</param>
        /// <returns>A successful result with created ledgerBooking</returns>
        public override IActionResult Create(string tenantId, string financialYearId, [FromBody] IEnumerable<LedgerBooking> ledgerBookings)
        {
            // All bookings in the body are sent in one call; the remarks above require them to
            // share one voucher. Create, Update and Delete all pass
            // SesamDalService.CyraliaSprachCodeDummy as the last argument.
            var createdLedgerBooking = this.LedgerBookingAppService.Create(this.User.GetSageCloudIdentityId(), tenantId, financialYearId, ledgerBookings, SesamDalService.CyraliaSprachCodeDummy);
            return this.Created($"/Api/v1/Tenants/{tenantId}/FinancialYears/{financialYearId}/LedgerBookings/{createdLedgerBooking}", createdLedgerBooking);
        }

        /// <summary>
        /// Updates an existing LedgerBooking,
        /// </summary>
        /// <param name="tenantId">Identification of the tenant whose LedgerBooking should be updated</param>
        /// <param name="financialYearId">Identification of the financial whose LedgerBooking should be updated</param>
        /// <param name="ledgerBookings">LedgerBookings to be updated</param>
        /// <returns>A successful result with partial result contains updated LedgerBooking records</returns>
        [HttpPut]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        public IActionResult Update(string tenantId, string financialYearId, [FromBody] IEnumerable<LedgerBooking> ledgerBookings)
        {
            var principal = this.User.GetSageCloudIdentityId();

            // Update is called on the concrete LedgerBookingAppService. This direct cast throws
            // InvalidCastException when another implementation is injected, unlike the conditional
            // cast in the debtors controller.
            var ledgerBookingResults = ((LedgerBookingAppService) this.LedgerBookingAppService)
                .Update(principal, tenantId, financialYearId, ledgerBookings, SesamDalService.CyraliaSprachCodeDummy);

            return this.Ok(ledgerBookingResults);
        }

        /// <summary>
        /// Deletes an existing LedgerBooking
        /// </summary>
        /// <param name="tenantId">Identification of the tenant whose LedgerBooking should be deleted</param>
        /// <param name="financialYearId">Identification of the financial whose LedgerBooking should be deleted</param>
        /// <param name="ledgerBookings">LedgerBookings to be deleted</param>
        /// <returns>A successful result with partial result contains deleted LedgerBooking records</returns>
        [HttpDelete]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        public IActionResult Delete(string tenantId, string financialYearId, [FromBody] IEnumerable<LedgerBooking> ledgerBookings)
        {
            var principal = this.User.GetSageCloudIdentityId();
            // Same concrete cast as Update; another implementation makes this throw
            // InvalidCastException.
            var deleteResult = ((LedgerBookingAppService) this.LedgerBookingAppService)
                               .Delete(principal, tenantId, financialYearId, ledgerBookings, SesamDalService.CyraliaSprachCodeDummy);

            return this.Ok(deleteResult);
        }

        /// <summary>
        /// Requests all ledgerBookings filtered by a certain valueDate (value date). If no values are provided, all ledgerBookings for a certain financial year will be returned
        /// </summary>
        /// <param name="tenantId">Identification of the tenant whose ledgerBookings should be returned</param>
        /// <param name="financialYearId">Identification of the financial year whose ledgerBookings should be returned</param>
        /// <param name="valueFromDate">From (lower bound) value date filter</param>
        /// <param name="valueToDate">To (upper bound) value date filter</param>
        /// <param name="limit">Limit for paging</param>
        /// <param name="offset">Offset for paging</param>
        /// <returns>List of ledgerBookings matching the filter(s)</returns>
        public override IActionResult GetByValueDate(string tenantId, string financialYearId, [FromQuery]DateTime valueFromDate, [FromQuery]DateTime valueToDate, [FromQuery]int limit = 50, [FromQuery]int offset = 0)
        {
            // A query date that is not supplied binds to DateTime.MinValue. A missing lower bound
            // becomes 1900-01-01 and a missing upper bound becomes 2999-12-31, so with neither
            // given the range spans 1900-01-01 to 2999-12-31. An explicit 0001-01-01 is treated
            // the same as a missing value.
            valueFromDate = valueFromDate.CompareTo(DateTime.MinValue) == 0 ? DateTimeConstants.DateTimeMinValue : valueFromDate;
            valueToDate = valueToDate.CompareTo(DateTime.MinValue) == 0 ? DateTimeConstants.DateTimeMaxValue : valueToDate;

            var ledgerBookingResults = this.LedgerBookingAppService.GetByValueDate(this.User.GetSageCloudIdentityId(), tenantId, financialYearId, valueFromDate, valueToDate, limit, offset);
            return this.Ok(ledgerBookingResults);
        }

        /// <summary>
        /// Requests a ledgerBooking by the given id
        /// </summary>
        /// <param name="tenantId">Identification of the tenant whose ledgerBooking should be returned</param>
        /// <param name="financialYearId">Identification of the financial year whose ledgerBooking should be returned</param>
        /// <param name="ledgerTransactionId">LedgerTransaction identification number that should be returned</param>
        /// <param name="voucherId">Voucher identification number that should be returned</param>
        /// <returns>A successful result with found ledgerBooking, otherwise not found result</returns>
        public override IActionResult GetById(string tenantId, string financialYearId, int ledgerTransactionId, [FromQuery] int voucherId)
        {
            // The app service takes voucherId before ledgerTransactionId, the reverse of this
            // action's parameters. Keep that order when editing this call.
            var ledgerBooking = this.LedgerBookingAppService.GetById(this.User.GetSageCloudIdentityId(), tenantId, financialYearId, voucherId, ledgerTransactionId);
            return ledgerBooking == null ? this.NotFound() : this.Ok(ledgerBooking);
        }
    }
}
