// Stand-in for the core Web API contract package (Cytarel.Core.WebApi): the Common controller bases (V1 and V2).

using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0.Enum;
using Microsoft.AspNetCore.Mvc;

namespace Cytarel.Core.WebApi.Controllers.Common.V1_0
{
    using Cytarel.Core.WebApi.AppServices.Common.V1_0;

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class AccountsControllerBase : ControllerBase
    {
        protected AccountsControllerBase(IAccountAppService accountAppService) => AccountAppService = accountAppService;

        protected IAccountAppService AccountAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId);

        [HttpGet("{accountId}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, string accountId);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class AddressesControllerBase : ControllerBase
    {
        protected AddressesControllerBase(IAddressAppService addressAppService) => AddressAppService = addressAppService;

        protected IAddressAppService AddressAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId, [FromQuery] int limit = 50, [FromQuery] int offset = 0, [FromQuery] string orderBy = "AddressId");

        [HttpGet("{addressId}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, string addressId);

        [HttpPost]
        public abstract IActionResult Create(string tenantId, string financialYearId, [FromBody] IEnumerable<Address> addresses);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class ContactPersonsControllerBase : ControllerBase
    {
        protected ContactPersonsControllerBase(IContactPersonAppService contactPersonAppService) => ContactPersonAppService = contactPersonAppService;

        protected IContactPersonAppService ContactPersonAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId, [FromQuery] int limit = 50, [FromQuery] int offset = 0, [FromQuery] string orderBy = "contactPersonId");

        [HttpGet("{contactPersonId}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, string contactPersonId);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class CostCenterCostUnitsControllerBase : ControllerBase
    {
        protected CostCenterCostUnitsControllerBase(ICostCenterCostUnitAppService costCenterCostUnitAppService) => CostCenterCostUnitAppService = costCenterCostUnitAppService;

        protected ICostCenterCostUnitAppService CostCenterCostUnitAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId);

        [HttpGet("{costCenterCostUnitId}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, string costCenterCostUnitId);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class CostTypesControllerBase : ControllerBase
    {
        protected CostTypesControllerBase(ICostTypeAppService costTypeAppService) => CostTypeAppService = costTypeAppService;

        protected ICostTypeAppService CostTypeAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId);

        [HttpGet("{costTypeId}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, string costTypeId);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class CurrenciesControllerBase : ControllerBase
    {
        protected CurrenciesControllerBase(ICurrencyAppService currencyAppService) => CurrencyAppService = currencyAppService;

        protected ICurrencyAppService CurrencyAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId);

        [HttpGet("{currencyId}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, string currencyId);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class ExchangeRatesControllerBase : ControllerBase
    {
        protected ExchangeRatesControllerBase(IExchangeRateAppService exchangeRateAppService) => ExchangeRateAppService = exchangeRateAppService;

        protected IExchangeRateAppService ExchangeRateAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId);

        [HttpGet("{currencyId}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, string currencyId, [FromQuery] DateTime dayDate, [FromQuery] BookingType bookingType);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/[controller]/")]
    public abstract class FinancialYearsControllerBase : ControllerBase
    {
        protected FinancialYearsControllerBase(IFinancialYearAppService financialYearAppService) => FinancialYearAppService = financialYearAppService;

        protected IFinancialYearAppService FinancialYearAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId);

        [HttpGet("{financialYearId}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class PaymentTermsControllerBase : ControllerBase
    {
        protected PaymentTermsControllerBase(IPaymentTermAppService paymentTermAppService) => PaymentTermAppService = paymentTermAppService;

        protected IPaymentTermAppService PaymentTermAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId);

        [HttpGet("{paymentTermId}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, string paymentTermId);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class PurchasePersonsControllerBase : ControllerBase
    {
        protected PurchasePersonsControllerBase(IPurchasePersonAppService purchasePersonAppService) => PurchasePersonAppService = purchasePersonAppService;

        protected IPurchasePersonAppService PurchasePersonAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId, [FromQuery] int limit = 50, [FromQuery] int offset = 0, [FromQuery] string orderBy = "purchasePersonId");

        [HttpGet("{purchasePersonId}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, string purchasePersonId);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class SalesPersonsControllerBase : ControllerBase
    {
        protected SalesPersonsControllerBase(ISalesPersonAppService salesPersonAppService) => SalesPersonAppService = salesPersonAppService;

        protected ISalesPersonAppService SalesPersonAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId, [FromQuery] int limit = 50, [FromQuery] int offset = 0, [FromQuery] string orderBy = "salesPersonId");

        [HttpGet("{salesPersonId}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, string salesPersonId);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class TaxRatesControllerBase : ControllerBase
    {
        protected TaxRatesControllerBase(ITaxRateAppService taxRateAppService) => TaxRateAppService = taxRateAppService;

        protected ITaxRateAppService TaxRateAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId);

        [HttpGet("{taxId}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, string taxId, [FromQuery] DateTime dayDate);
    }

    [Route("Api/v{version:apiVersion}/[controller]/")]
    public abstract class TenantsControllerBase : ControllerBase
    {
        protected TenantsControllerBase(ITenantAppService tenantAppService) => TenantAppService = tenantAppService;

        protected ITenantAppService TenantAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId, [FromQuery] int limit = 50, [FromQuery] int offset = 0, [FromQuery] string orderBy = "tenantId");

        [HttpGet("{tenantId}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class TextTypesControllerBase : ControllerBase
    {
        protected TextTypesControllerBase(ITextTypeAppService textTypeAppService) => TextTypeAppService = textTypeAppService;

        protected ITextTypeAppService TextTypeAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId, [FromQuery] int limit = 50, [FromQuery] int offset = 0, [FromQuery] string orderBy = "type");

        [HttpGet("{type}")]
        public abstract IActionResult GetByType(string tenantId, string financialYearId, TextTypeType type);

        [HttpGet("{type}/{textTypeId}")]
        public abstract IActionResult GetByTypeAndTextTypeId(string tenantId, string financialYearId, TextTypeType type, string textTypeId);
    }
}

namespace Cytarel.Core.WebApi.Controllers.Common.V2_0
{
    using Cytarel.Core.WebApi.AppServices.Common.V2_0;

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class AddressesControllerBase : ControllerBase
    {
        protected AddressesControllerBase(IAddressAppService addressAppService) => AddressAppService = addressAppService;

        protected IAddressAppService AddressAppService { get; }

        [HttpPut]
        public abstract IActionResult Update(string tenantId, string financialYearId, [FromBody] IEnumerable<Address> addresses);
    }
}
