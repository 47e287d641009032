// Stand-in for the core Web API contract package (Cytarel.Core.WebApi): the Finance app service interfaces.

using Cytarel.Core.WebApi.Dtos.Finance.V1_0;

namespace Cytarel.Core.WebApi.AppServices.Finance.V1_0
{
    public interface ICreditorAppService
    {
        IEnumerable<Creditor> GetAll(string authId, string tenantId, string financialYearId, int limit, int offset, string orderBy, bool includeSubresource = false);
        IEnumerable<Creditor> GetById(string authId, string tenantId, string financialYearId, int creditorId, bool includeSubresource = false);
        Creditor GetByIdAndCurrencyId(string authId, string tenantId, string financialYearId, int creditorId, string currencyId, bool includeSubresource = false);
        IEnumerable<Creditor> Create(string authId, string tenantId, string financialYearId, IEnumerable<Creditor> creditors);
    }

    public interface ICreditorBookingAppService
    {
        IEnumerable<CreditorBooking> Create(string authId, string tenantId, string financialYearId, IEnumerable<CreditorBooking> creditorBookings, int languageId);
        IEnumerable<CreditorBooking> GetByCreditorIdAndVoucherDate(string authId, string tenantId, string financialYearId, int creditorIdFrom, int creditorIdTo, DateTime? voucherDateFrom, DateTime? voucherDateTo, int limit, int offset);
    }

    public interface ICreditorPaymentDetailAppService
    {
        CreditorPaymentDetail GetById(string authId, string tenantId, string financialYearId, int creditorPaymentDetailId);
        CreditorPaymentDetail GetByCreditorIdAndExternalDescription(string authId, string tenantId, string financialYearId, string externalDescription, int creditorId);
        IEnumerable<CreditorPaymentDetail> GetByCreditorId(string authId, string tenantId, string financialYearId, int creditorId);
        IEnumerable<CreditorPaymentDetail> Create(string authId, string tenantId, string financialYearId, IEnumerable<CreditorPaymentDetail> creditorPaymentDetails);
        IEnumerable<CreditorPaymentDetail> Update(string authId, string tenantId, string financialYearId, IEnumerable<CreditorPaymentDetail> creditorPaymentDetails);
    }

    public interface IDebtorAppService
    {
        IEnumerable<Debtor> GetAll(string authId, string tenantId, string financialYearId, int limit, int offset, string orderBy, bool includeSubresource = false);
        IEnumerable<Debtor> GetById(string authId, string tenantId, string financialYearId, int debtorId, bool includeSubresource = false);
        Debtor GetByIdAndCurrencyId(string authId, string tenantId, string financialYearId, int debtorId, string currencyId, bool includeSubresource = false);
        IEnumerable<Debtor> Create(string authId, string tenantId, string financialYearId, IEnumerable<Debtor> debtors);
    }

    public interface IDebtorBookingAppService
    {
        IEnumerable<DebtorBooking> Create(string authId, string tenantId, string financialYearId, IEnumerable<DebtorBooking> debtorBookings, int languageId);
        IEnumerable<DebtorBooking> GetByDebtorIdAndVoucherDate(string authId, string tenantId, string financialYearId, int debtorIdFrom, int debtorIdTo, DateTime? voucherDateFrom, DateTime? voucherDateTo, int limit, int offset);
    }

    public interface ILedgerBookingAppService
    {
        IEnumerable<LedgerBooking> Create(string authId, string tenantId, string financialYearId, IEnumerable<LedgerBooking> ledgerBookings, int languageId);
        IEnumerable<LedgerBooking> GetByValueDate(string authId, string tenantId, string financialYearId, DateTime valueFromDate, DateTime valueToDate, int limit, int offset);
        LedgerBooking GetById(string authId, string tenantId, string financialYearId, int voucherId, int ledgerTransactionId);
    }

    public interface IReminderAppService
    {
        IEnumerable<Reminder> GetAll(string authId, string tenantId, string financialYearId);
        Reminder GetById(string authId, string tenantId, string financialYearId, int reminderId);
    }
}
