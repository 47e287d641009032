// Stand-in for the core Web API contract package (Cytarel.Core.WebApi): the Finance DTOs and their Defaultable wrappers.

using Cytarel.Core.WebApi.Dtos.Common.V1_0.Defaultables;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0.Defaultables;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0.Enum;

namespace Cytarel.Core.WebApi.Dtos.Finance.V1_0.Defaultables
{
    public class DefaultablePaymentTerm : Defaultable
    {
    }

    public class DefaultableOwnPayment : Defaultable
    {
    }

    public class DefaultableTax : Defaultable
    {
    }

    public class DefaultableCreditorPaymentDetail : Defaultable
    {
    }
}

namespace Cytarel.Core.WebApi.Dtos.Finance.V1_0
{
    public class Creditor
    {
        public Common.V1_0.Address? Address { get; set; }
        public string AddressId { get; set; }
        public int CreditorId { get; set; }
        public string MatchCode { get; set; }
        public string Name { get; set; }
        public string CurrencyId { get; set; }
        public bool IsBlocked { get; set; }
        public decimal CreditLine { get; set; }
        public string AccountId { get; set; }
        public string PreregistryAccountId { get; set; }
        public string ExpenseAccountId { get; set; }
        public string ProposedCostCenterId { get; set; }
        public int TypeMarketId { get; set; }
        public string TaxCode { get; set; }
        public string CustomerNumber { get; set; }
        public string PaymentTermId { get; set; }
        public decimal Balance { get; set; }
    }

    public class Debtor
    {
        public Common.V1_0.Address? Address { get; set; }
        public string AddressId { get; set; }
        public int DebtorId { get; set; }
        public string MatchCode { get; set; }
        public string Name { get; set; }
        public bool IsBlocked { get; set; }
        public string CurrencyId { get; set; }
        public decimal CreditLine { get; set; }
        public string AccountId { get; set; }
        public string RevenueAccountId { get; set; }
        public string ProposedCostCenterId { get; set; }
        public int TypeMarketId { get; set; }
        public string TaxCode { get; set; }
        public string SupplierNumber { get; set; }
        public string PaymentTermId { get; set; }
        public int ReminderId { get; set; }
        public decimal Balance { get; set; }
    }

    public class CreditorBooking
    {
        public string CreditorBookingId { get; set; }
        public int CreditorId { get; set; }
        public string CurrencyId { get; set; }
        public DateTime OpenInvoiceValueDate { get; set; }
        public DateTime OpenInvoiceVoucherDate { get; set; }
        public string VoucherIdExternal { get; set; }
        public DateTime ExpiryDate { get; set; }
        public CreditorVoucherType VoucherType { get; set; }
        public EntryMode EntryMode { get; set; }
        public DefaultablePaymentTerm PaymentTermId { get; set; }
        public string ISRNumber { get; set; }
        public string EndToEndId { get; set; }
        public string VoucherText { get; set; }
        public DefaultableOwnPayment OwnPaymentId { get; set; } = new();
        public DefaultableCreditorPaymentDetail CreditorPaymentDetailId { get; set; } = new();
        public LedgerBooking? LedgerBooking { get; set; }
    }

    public class DebtorBooking
    {
        public string DebtorBookingId { get; set; }
        public int DebtorId { get; set; }
        public string CurrencyId { get; set; }
        public DateTime OpenInvoiceValueDate { get; set; }
        public DateTime OpenInvoiceVoucherDate { get; set; }
        public string VoucherIdExternal { get; set; }
        public DateTime ExpiryDate { get; set; }
        public VoucherType VoucherType { get; set; }
        public DefaultablePaymentTerm PaymentTermId { get; set; }
        public string ISRNumber { get; set; }
        public string EndToEndId { get; set; }
        public string VoucherText { get; set; }
        public DefaultableOwnPayment OwnPaymentId { get; set; } = new();
        public LedgerBooking? LedgerBooking { get; set; }
        public int ReminderLevel { get; set; }
        public DebtorVoucherState VoucherState { get; set; }
    }

    public class LedgerBooking
    {
        public int VoucherId { get; set; }
        public int VoucherIdOriginal { get; set; }
        public DateTime ValueDate { get; set; }
        public DateTime VoucherDate { get; set; }
        public string Reference { get; set; }
        public decimal TotalAmountKeyCurrencyGross { get; set; }
        public decimal TotalAmountKeyCurrencyNet { get; set; }
        public decimal TotalAmountKeyCurrencyTax { get; set; }
        public LedgerBookingState LedgerBookingState { get; set; }
        public List<LedgerTransaction> LedgerTransactions { get; set; }
    }

    public class LedgerTransaction
    {
        public string AccountId { get; set; }
        public DebitCreditType AccountType { get; set; }
        public string CurrencyId { get; set; }
        public decimal ExchangeRate { get; set; }
        public DefaultableTax TaxRateId { get; set; } = new();
        public string Text { get; set; }
        public decimal Amount { get; set; }
        public List<CostBooking> CostBookings { get; set; } = new();
        public decimal AmountKeyCurrencyGross { get; set; }
        public decimal AmountKeyCurrencyNet { get; set; }
        public decimal AmountKeyCurrencyTax { get; set; }
        public decimal AmountAccountGross { get; set; }
        public decimal AmountAccountNet { get; set; }
        public decimal AmountAccountTax { get; set; }
        public decimal AmountBookingGross { get; set; }
        public decimal AmountBookingNet { get; set; }
        public decimal AmountBookingTax { get; set; }
    }

    public class CostBooking
    {
        public decimal Amount { get; set; }
        public string CostCenterCostUnit1Id { get; set; }
        public string Text { get; set; }
    }

    public class CreditorPaymentDetail
    {
        public CreditorPaymentDetailType PaymentType { get; set; }
        public int CreditorId { get; set; }
        public bool IsDefault { get; set; }
        public string ClearingNumber { get; set; }
        public string AccountNumber { get; set; }
        public string AccountIbanNumber { get; set; }
        public string ESRParticipant { get; set; }
        public string PostalAccountNumber { get; set; }
        public string ExternalDescription { get; set; }
        public string Bic { get; set; }
        public string Name { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
    }

    public class Reminder
    {
        public int ReminderId { get; set; }
        public string Name { get; set; }
    }
}
