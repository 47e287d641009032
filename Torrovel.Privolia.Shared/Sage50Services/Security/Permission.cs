/*
 * Lists the permissions that a Sage 50 user can hold. The permission checks take one of these in
 * ISage50AuthorizationService.CheckUserPermission and ISage50Service. Values are explicit, and
 * each number from 0 to 35 is used exactly once across the 36 members.
 */
namespace Torrovel.Privolia.Shared.Sage50Services.Security
{
    /// <summary>
    /// Zuordnung der Zugriffs-Berechtigungen, die in der
    /// Benutzerverwaltung beschriftet werden können.
    /// Die Berechtigungen sind gleichzeitig stellvertretend für die WEB API Funktionen,
    /// die sie für einen Benutzer autorisieren.
    /// </summary>
    public enum Permission : int
    {
        /// <summary>
        /// The numbers are set explicitly, so reordering the members leaves their values unchanged;
        /// the next unused number is 36.
        /// </summary>
        FinancialyearReading = 0,
        TenantReading = 1,
        AccountReading = 2,
        CostCenterCostUnitReading = 3,
        CurrencyReading = 4,
        ExchangerateReading = 5,
        LedgerBookingReading = 6,
        LedgerBookingCreating = 7,
        TaxrateReading = 8,
        AddressReading = 9,
        AddressCreating = 10,
        AddressUpdating = 11,
        PaymentTermReading = 12,
        DebtorReading = 13,
        DebtorCreating = 14,
        DebtorBookingReading = 15,
        DebtorBookingCreating = 16,
        CreditorReading = 17,
        CreditorCreating = 18,
        CreditorBookingReading = 19,
        CreditorBookingCreating = 20,
        CreditorPaymentDetailReading = 21,
        CreditorPaymentDetailCreating = 22,
        CreditorPaymentDetailUpdating = 23,
        ReminderReading = 24,
        PayrollReading = 25,
        PayrollCreating = 26,
        EmployeesReading = 27,
        /// <summary>
        /// Update and delete permissions sit at 28 to 35, after the payroll and employee ones, so
        /// numeric order does not group permissions by area.
        /// </summary>
        LedgerBookingUpdating = 28,
        LedgerBookingDeleting = 29,
        CreditorBookingUpdating = 30,
        CreditorBookingDeleting = 31,
        DebtorBookingUpdating = 32,
        DebtorBookingDeleting = 33,
        DebtorUpdating = 34,
        CreditorUpdating = 35,
    }
}
