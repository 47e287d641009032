// Stand-in for the core Web API contract package (Cytarel.Core.WebApi): the enums of the Common and Finance DTOs.

namespace Cytarel.Core.WebApi.Dtos.Common.V1_0.Enum
{
    public enum AccountType { Aufwand, Bestand, Ertrag, Zusatzkonto }

    public enum AmountType { GrossAmount, NetAmount }

    public enum BookingType { }

    public enum CostCenterType { Kst, Kte, Kko, Lko, Lkg, Projects, ProjektPhasen }

    public enum PostingType { Entry }

    public enum TaxType { Vat }

    public enum TextTypeType { }

    public enum VatType { Effektiv }
}

namespace Cytarel.Core.WebApi.Dtos.Finance.V1_0.Enum
{
    public enum CreditorPaymentDetailType { BankPostNumber, Qriid, PostButton, Giro, NestleClientNumber, EDI, ESR, PhoneReference, CashOnDelivery }

    public enum CreditorVoucherType { Rechnung, Gutschrift, Anzahlung }

    public enum DebitCreditType { Debit, Credit }

    public enum DebtorVoucherState { BookingOutstanding, FullVoucherOutstanding, FullVoucherPaid }

    public enum EntryMode { Betrag }

    public enum LedgerBookingState { Completed }

    public enum VoucherType { Rechnung, Gutschrift }
}
