// Stand-in for the core Web API contract package (Cytarel.Core.WebApi): the Common app service interfaces (V1 and V2).

using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0.Enum;

namespace Cytarel.Core.WebApi.AppServices.Common.V1_0
{
    public interface IAccountAppService
    {
        IEnumerable<Account> GetAll(string authId, string tenantId, string financialYearId);
        Account? GetById(string authId, string tenantId, string financialYearId, string accountId);
    }

    public interface IAddressAppService
    {
        IEnumerable<Address> GetAll(string authId, string tenantId, string financialYearId, int limit, int offset, string orderBy);
        Address? GetById(string authId, string tenantId, string financialYearId, string addressId);
        IEnumerable<Address> Create(string authId, string tenantId, string financialYearId, IEnumerable<Address> addresses);
    }

    public interface IContactPersonAppService
    {
    }

    public interface ICostCenterCostUnitAppService
    {
        IEnumerable<CostCenterCostUnit> GetAll(string authId, string tenantId, string financialYearId);
        CostCenterCostUnit? GetById(string authId, string tenantId, string financialYearId, string costCenterCostUnitId);
    }

    public interface ICostTypeAppService
    {
    }

    public interface ICurrencyAppService
    {
        IEnumerable<Currency> GetAll(string authId, string tenantId, string financialYearId);
        Currency? GetById(string authId, string tenantId, string financialYearId, string currencyId);
    }

    public interface IExchangeRateAppService
    {
        IEnumerable<ExchangeRate> GetAll(string authId, string tenantId, string financialYearId);
        ExchangeRate? GetById(string authId, string tenantId, string financialYearId, string currencyId, DateTime dayDate, BookingType bookingType);
    }

    public interface IFinancialYearAppService
    {
        IEnumerable<FinancialYear> GetAll(string authId, string tenantId, string financialYearId);
        FinancialYear? GetById(string authId, string tenantId, string financialYearId);
    }

    public interface IPaymentTermAppService
    {
        IEnumerable<PaymentTerm> GetAll(string authId, string tenantId, string financialYearId, int languageId);
        PaymentTerm GetById(string authId, string tenantId, string financialYearId, string paymentTermId, int languageId);
    }

    public interface IPurchasePersonAppService
    {
    }

    public interface ISalesPersonAppService
    {
    }

    public interface ITaxRateAppService
    {
        IEnumerable<TaxRate> GetAll(string authId, string tenantId, string financialYearId, int languageId);
        TaxRate? GetById(string authId, string tenantId, string financialYearId, string taxId, DateTime dayDate, int languageId);
    }

    public interface ITenantAppService
    {
        IEnumerable<Tenant> GetAll(string authId, string tenantId, string financialYearId, int limit, int offset, string orderBy);
        Tenant? GetById(string authId, string tenantId, string financialYearId);
    }

    public interface ITextTypeAppService
    {
    }
}

namespace Cytarel.Core.WebApi.AppServices.Common.V2_0
{
    public interface IAddressAppService
    {
    }
}
