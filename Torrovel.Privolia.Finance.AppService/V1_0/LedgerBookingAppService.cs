/*
 * Creates, updates, deletes and reads ledger bookings in one company's fiscal year. Each public
 * method checks the Sage50 user, the license and an operation-specific permission, and gets back
 * the fiscal year directory that every data access call uses. Writes reject a null or empty list,
 * or one containing null, before the permission check runs. Create and Update then validate every
 * booking, and only Create resolves default tax rates. Reads load the accounts the bookings touch
 * and give accounts without a foreign currency the company currency before mapping.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FluentValidation;
using Cytarel.Core.WebApi.AppServices.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0.Defaultables;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Torrovel.Privolia.Finance.AppService.V1_0.Mapper;
using Torrovel.Privolia.Finance.AppService.V1_0.Validator;
using Torrovel.Privolia.Shared.Exceptions;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;
using Sesam.Business.Domain;
using Konto = Sesam.Business.Domain.Konto;

namespace Torrovel.Privolia.Finance.AppService.V1_0;

public class LedgerBookingAppService : AppServiceBase, ILedgerBookingAppService
{
    public LedgerBookingAppService()
        : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
    {
    }

    public LedgerBookingAppService(
        ISesamDalService sesamDalService,
        ISage50Service sage50Service,
        ITenantConfigurationFactory tenantConfigurationFactory)
        : base(sesamDalService, sage50Service, tenantConfigurationFactory)
    {
    }

    /// <summary>
    /// Returns the same booking instances it received, after FillDefaultValues has changed their
    /// tax rate fields in place.
    /// </summary>
    public IEnumerable<LedgerBooking> Create(string authId, string tenantId, string financialYearId,
        IEnumerable<LedgerBooking> ledgerBookings, int languageId)
    {
        if (ledgerBookings == null || ledgerBookings.Count() == 0 || ledgerBookings.Where(item => item == null).Any())
            throw new ValidationException("Missing Bookings");

        DirectoryInfo fiscalYearPath = CheckSage50UserSecurityAndLicense(authId, Permission.LedgerBookingCreating, tenantId, financialYearId);
        var validator = new LedgerBookingValidator();

        // ValidateAndThrow stops at the first invalid booking, so nothing is written unless every
        // booking passes.
        ledgerBookings.ToList().ForEach(item => { validator.ValidateAndThrow(item); });

        FillDefaultValues(fiscalYearPath, ledgerBookings);

        SesamDalService.BelegCreate(fiscalYearPath.FullName, ledgerBookings);

        return ledgerBookings;
    }

    public IEnumerable<LedgerBooking> Update(string authId, string tenantId, string financialYearId,
        IEnumerable<LedgerBooking> ledgerBookings, int languageId)
    {
        if (ledgerBookings == null || ledgerBookings.Count() == 0 || ledgerBookings.Where(item => item == null).Any())
            throw new ValidationException("Missing Bookings");

        System.IO.DirectoryInfo fiscalYearPath = CheckSage50UserSecurityAndLicense(authId, Permission.LedgerBookingUpdating, tenantId, financialYearId);

        var validator = new LedgerBookingValidator();
        ledgerBookings.ToList().ForEach(item => { validator.ValidateAndThrow(item); });

        // Unlike Create, no tax rate defaults are resolved here, so bookings are stored with the
        // tax rate values they arrived with.
        SesamDalService.BelegUpdate(fiscalYearPath.FullName, ledgerBookings);

        return ledgerBookings;
    }

    public IEnumerable<LedgerBooking> Delete(string authId, string tenantId, string financialYearId,
        IEnumerable<LedgerBooking> ledgerBookings, int languageId)
    {
        if (ledgerBookings == null || ledgerBookings.Count() == 0 || ledgerBookings.Where(item => item == null).Any())
            throw new ValidationException("Missing Bookings");

        System.IO.DirectoryInfo path = CheckSage50UserSecurityAndLicense(authId, Permission.LedgerBookingDeleting, tenantId, financialYearId);
        // Only the null and empty checks guard deletion; the bookings are not run through the
        // validator.
        SesamDalService.BelegDelete(path.FullName, ledgerBookings);

        return ledgerBookings;
    }

    public IEnumerable<LedgerBooking> GetByValueDate(string authId, string tenantId, string financialYearId,
        DateTime valueFromDate, DateTime valueToDate, int limit, int offset)
    {
        System.IO.DirectoryInfo path = CheckSage50UserSecurityAndLicense(authId, Permission.LedgerBookingReading, tenantId, financialYearId);

        var bookings = SesamDalService.BelegFindByValueDate(path.FullName, valueFromDate, valueToDate, limit, offset);

        // Builds one distinct list of every account and contra account used by any posting. For
        // example, postings (1200, 8400) and (1200, 1576) give [1200, 8400, 1576], so each account
        // is fetched once.
        var kontoIds = bookings.SelectMany(item => item.BuchungListeSortiert).Select(item => item.KontoID).Distinct().ToList();
        bookings.SelectMany(item => item.BuchungListeSortiert).Select(item => item.GegenKontoID).Distinct().Where(item => !kontoIds.Contains(item)).ToList().ForEach(item => { kontoIds.Add(item); });

        // This is null when the company currency record is missing, and then accounts without
        // their own currency also stay without one.
        string defaultCurrency = SesamDalService.ReadMandateCurrency(path.FullName)?.Wert;

        var kontos = SesamDalService.KontoFindByID(path.FullName, kontoIds);

        // This changes the loaded account objects, so the mapper sees the company currency for
        // accounts that have none set.
        kontos.Where(item => string.IsNullOrEmpty(item.FremdwaehrungKuerzel)).ToList().ForEach(item => item.FremdwaehrungKuerzel = defaultCurrency);
        // ToDictionary throws if two loaded accounts share a KontoID.
        var kontosByID = kontos.ToDictionary(item => item.KontoID, item => item);

        // The mapping is deferred and runs when the caller enumerates the result.
        return bookings.Select(item => LedgerBookingMapper.ToLedgerBooking(item, defaultCurrency, kontosByID));
    }

    public LedgerBooking GetById(string authId, string tenantId, string financialYearId, int voucherId, int ledgerTransactionId)
    {
        System.IO.DirectoryInfo path = CheckSage50UserSecurityAndLicense(authId, Permission.LedgerBookingReading, tenantId, financialYearId);
        // The booking is looked up by voucher number alone, and null is returned when none exists.
        var booking = SesamDalService.BelegFindByBelegNummer(path.FullName, voucherId);

        if (booking == null) return null;

        string defaultCurrency = SesamDalService.ReadMandateCurrency(path.FullName)?.Wert;

        var kontos = SesamDalService.KontoFindByID(path.FullName, booking.KontoIDListe);
        kontos.Where(item => string.IsNullOrEmpty(item.FremdwaehrungKuerzel)).ToList().ForEach(item => item.FremdwaehrungKuerzel = defaultCurrency);
        var kontosByID = kontos.ToDictionary(item => item.KontoID, item => item);

        return booking == null ? null : LedgerBookingMapper.ToLedgerBooking(booking, defaultCurrency, kontosByID);
    }
    
    /// <summary>
    /// Reconciles each transaction's tax rate with its account's standard tax rate. If the account
    /// default is 3, a transaction flagged UseDefault gets Id 3. A transaction with an explicit Id
    /// 3 is flagged UseDefault. An Id of 5 stays unchanged. The dictionary indexer throws
    /// KeyNotFoundException when a transaction's AccountId is not returned by the account lookup.
    /// </summary>
    private void FillDefaultValues(DirectoryInfo mandantePath, IEnumerable<LedgerBooking> ledgerBookings)
    {
        var accountIds = ledgerBookings.SelectMany(item => item.LedgerTransactions.Select(transaction => transaction.AccountId)).Distinct();
        var accountsById = SesamDalService.KontoFindByID(mandantePath.FullName, accountIds).ToDictionary(account => account.KontoID, account => account);
        foreach (var ledgerBooking in ledgerBookings)
        {
            foreach (var ledgerTransaction in ledgerBooking.LedgerTransactions)
            {
                if (ledgerTransaction.TaxRateId.UseDefault)
                    ledgerTransaction.TaxRateId.Id = accountsById[ledgerTransaction.AccountId].StandardSteuersatzID;
                else if(ledgerTransaction.TaxRateId.Id == accountsById[ledgerTransaction.AccountId].StandardSteuersatzID)
                    ledgerTransaction.TaxRateId.UseDefault = true;
            }
        }
    }
}
