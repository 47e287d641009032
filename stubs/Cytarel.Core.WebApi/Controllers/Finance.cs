// Stand-in for the core Web API contract package (Cytarel.Core.WebApi): the Finance controller bases.

using Cytarel.Core.WebApi.AppServices.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Microsoft.AspNetCore.Mvc;

namespace Cytarel.Core.WebApi.Controllers.Finance.V1_0
{
    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class CreditorBookingsControllerBase : ControllerBase
    {
        protected CreditorBookingsControllerBase(ICreditorBookingAppService creditorBookingAppService) => CreditorBookingAppService = creditorBookingAppService;

        protected ICreditorBookingAppService CreditorBookingAppService { get; }

        [HttpPost]
        public abstract IActionResult Create(string tenantId, string financialYearId, [FromBody] IEnumerable<CreditorBooking> creditorBookings);

        [HttpGet]
        public abstract IActionResult GetByCreditorIdAndVoucherDate(string tenantId, string financialYearId, [FromQuery] int creditorIdFrom = 0, [FromQuery] int creditorIdTo = 99999999,
            [FromQuery] DateTime? voucherDateFrom = null, [FromQuery] DateTime? voucherDateTo = null, [FromQuery] int limit = 50, [FromQuery] int offset = 0);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class CreditorPaymentDetailsControllerBase : ControllerBase
    {
        protected CreditorPaymentDetailsControllerBase(ICreditorPaymentDetailAppService creditorPaymentDetailAppService) => CreditorPaymentDetailAppService = creditorPaymentDetailAppService;

        protected ICreditorPaymentDetailAppService CreditorPaymentDetailAppService { get; }

        [HttpGet("{creditorPaymentDetailId:int}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, int creditorPaymentDetailId);

        [HttpGet("Creditors/{creditorId:int}/{externalDescription}")]
        public abstract IActionResult GetByCreditorIdAndExternalDescription(string tenantId, string financialYearId, string externalDescription, int creditorId);

        [HttpGet("Creditors/{creditorId:int}")]
        public abstract IActionResult GetByCreditorId(string tenantId, string financialYearId, int creditorId);

        [HttpPost]
        public abstract IActionResult Create(string tenantId, string financialYearId, [FromBody] IEnumerable<CreditorPaymentDetail> creditorPaymentDetails);

        [HttpPut]
        public abstract IActionResult Update(string tenantId, string financialYearId, [FromBody] IEnumerable<CreditorPaymentDetail> creditorPaymentDetails);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class CreditorsControllerBase : ControllerBase
    {
        protected CreditorsControllerBase(ICreditorAppService creditorAppService) => CreditorAppService = creditorAppService;

        protected ICreditorAppService CreditorAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId, [FromQuery] int limit = 50, [FromQuery] int offset = 0, [FromQuery] string orderBy = "creditorId", [FromQuery] bool includeSubresource = false);

        [HttpGet("{creditorId:int}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, int creditorId, [FromQuery] bool includeSubresource = false);

        [HttpGet("{creditorId:int}/{currencyId}")]
        public abstract IActionResult GetByIdAndCurrencyId(string tenantId, string financialYearId, int creditorId, string currencyId, [FromQuery] bool includeSubresource = false);

        [HttpPost]
        public abstract IActionResult Create(string tenantId, string financialYearId, [FromBody] IEnumerable<Creditor> creditors);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class DebtorBookingsControllerBase : ControllerBase
    {
        protected DebtorBookingsControllerBase(IDebtorBookingAppService debtorBookingAppService) => DebtorBookingAppService = debtorBookingAppService;

        protected IDebtorBookingAppService DebtorBookingAppService { get; }

        [HttpPost]
        public abstract IActionResult Create(string tenantId, string financialYearId, [FromBody] IEnumerable<DebtorBooking> debtorBookings);

        [HttpGet]
        public abstract IActionResult GetByDebtorIdAndVoucherDate(string tenantId, string financialYearId, [FromQuery] int debtorIdFrom = 0, [FromQuery] int debtorIdTo = 99999999,
            [FromQuery] DateTime? voucherDateFrom = null, [FromQuery] DateTime? voucherDateTo = null, [FromQuery] int limit = 50, [FromQuery] int offset = 0);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class DebtorsControllerBase : ControllerBase
    {
        protected DebtorsControllerBase(IDebtorAppService debtorAppService) => DebtorAppService = debtorAppService;

        protected IDebtorAppService DebtorAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId, [FromQuery] int limit = 50, [FromQuery] int offset = 0, [FromQuery] string orderBy = "debtorId", [FromQuery] bool includeSubresource = false);

        [HttpGet("{debtorId:int}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, int debtorId, [FromQuery] bool includeSubresource = false);

        [HttpGet("{debtorId:int}/{currencyId}")]
        public abstract IActionResult GetByIdAndCurrencyId(string tenantId, string financialYearId, int debtorId, string currencyId, [FromQuery] bool includeSubresource = false);

        [HttpPost]
        public abstract IActionResult Create(string tenantId, string financialYearId, [FromBody] IEnumerable<Debtor> debtors);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class LedgerBookingsControllerBase : ControllerBase
    {
        protected LedgerBookingsControllerBase(ILedgerBookingAppService ledgerBookingAppService) => LedgerBookingAppService = ledgerBookingAppService;

        protected ILedgerBookingAppService LedgerBookingAppService { get; }

        [HttpPost]
        public abstract IActionResult Create(string tenantId, string financialYearId, [FromBody] IEnumerable<LedgerBooking> ledgerBookings);

        [HttpGet]
        public abstract IActionResult GetByValueDate(string tenantId, string financialYearId, [FromQuery] DateTime valueFromDate, [FromQuery] DateTime valueToDate, [FromQuery] int limit = 50, [FromQuery] int offset = 0);

        [HttpGet("{ledgerTransactionId:int}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, int ledgerTransactionId, [FromQuery] int voucherId);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class RemindersControllerBase : ControllerBase
    {
        protected RemindersControllerBase(IReminderAppService reminderAppService) => ReminderAppService = reminderAppService;

        protected IReminderAppService ReminderAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId);

        [HttpGet("{reminderId:int}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, int reminderId);
    }
}
