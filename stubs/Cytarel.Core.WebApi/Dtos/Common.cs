// Stand-in for the core Web API contract package (Cytarel.Core.WebApi): the Common DTOs, the DTO base and the Defaultable base.

using Cytarel.Core.WebApi.Dtos.Common.V1_0.Enum;

namespace Cytarel.Core.WebApi.Dtos.Common.V1_0.Base
{
    public abstract class BaseDto
    {
    }
}

namespace Cytarel.Core.WebApi.Dtos.Common.V1_0.Defaultables
{
    public abstract class Defaultable
    {
        public string Id { get; set; }
        public bool UseDefault { get; set; }
    }
}

namespace Cytarel.Core.WebApi.Dtos.Common.V1_0
{
    public class Account
    {
        public string AccountId { get; set; }
        public string Name { get; set; }
        public AccountType AccountType { get; set; }
        public bool IsDebitAccount { get; set; }
        public string CurrencyId { get; set; }
        public bool IsForeignCurrencyAccount { get; set; }
        public string TaxRateId { get; set; }
        public string CostCenterCostUnitId { get; set; }
        public string? CostTypeId { get; set; }
        public bool IsAccrAccount { get; set; }
        public bool IsAPSummaryAccount { get; set; }
        public bool IsARSummaryAccount { get; set; }
        public DateTime BlockFromDate { get; set; }
        public bool IsSummaryAccountAssets { get; set; }
        public decimal BalanceStandardCurrency { get; set; }
        public decimal BalanceAccountCurrency { get; set; }
        public bool IsLockedForDirectBooking { get; set; }
    }

    public class Address
    {
        public string AddressId { get; set; }
        public string AddressType { get; set; }
        public string MatchCode { get; set; }
        public string Title { get; set; }
        public string TitlePersonal { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string PoBox { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string CountryId { get; set; }
        public string RegionId { get; set; }
        public string LanguageId { get; set; }
        public string PhoneNumber1 { get; set; }
        public string PhoneNumber2 { get; set; }
        public string Mobile { get; set; }
        public string Fax { get; set; }
        public string EMail { get; set; }
        public string Internet { get; set; }
        public bool IsBlocked { get; set; }
    }

    public class CostCenterCostUnit
    {
        public string CostCenterCostUnitId { get; set; }
        public string Name { get; set; }
        public CostCenterType CostCenterType { get; set; }
    }

    public class Currency
    {
        public string CurrencyId { get; set; }
        public string Name { get; set; }
        public decimal FixedExchangeRate { get; set; }
        public decimal UnitFactor { get; set; }
        public decimal Rounding { get; set; }
        public int TypeCurrencyStateId { get; set; }
    }

    public class ExchangeRate
    {
        public string CurrencyId { get; set; }
        public PostingType PostingType { get; set; }
        public DateTime ValidFromDate { get; set; }
        public decimal ExchangeRateValue { get; set; }
    }

    public class FinancialYear
    {
        public string FinancialYearId { get; set; }
        public DateTime FinancialYearFromDate { get; set; }
        public DateTime FinancialYearToDate { get; set; }
        public DateTime BookingPeriodFromDate { get; set; }
        public DateTime BookingPeriodToDate { get; set; }
        public string CurrencyId { get; set; }
    }

    public class PaymentTerm
    {
        public string PaymentTermId { get; set; }
        public string Name { get; set; }
    }

    public class TaxRate
    {
        public string TaxId { get; set; }
        public decimal TaxRatePercent { get; set; }
        public AmountType AmountType { get; set; }
        public string TaxAccountId { get; set; }
        public decimal ProposedRate { get; set; }
        public string BookingText { get; set; }
        public TaxType TaxType { get; set; }
        public DateTime ValidFromDate { get; set; }
        public DateTime ValidToDate { get; set; }
    }

    public class Tenant
    {
        public string TenantId { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string PostalCodeAndCity { get; set; }
        public string PhoneNumber { get; set; }
        public string Fax { get; set; }
        public string EMail { get; set; }
        public string CurrencyId { get; set; }
        public VatType VatType { get; set; }
        public bool IsCostAccountActive { get; set; }
    }
}
