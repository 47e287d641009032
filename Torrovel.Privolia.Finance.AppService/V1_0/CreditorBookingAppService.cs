/*
 * Creates, updates, deletes and reads creditor bookings for one tenant and financial year, storing
 * each booking as a creditor open item through the data-access service. Every public method first
 * passes the permission and licence check, which returns the tenant path whose full name keys all
 * later reads and writes. Create and Update follow a fixed sequence: input checks, per-item
 * validation, EndToEndId filling, bulk lookups of creditors, bank details and accounts, business
 * validation, then default resolution. Create also numbers bookings while holding a per-tenant
 * semaphore kept in a static map. Reads batch-load creditors, vouchers, accounts and the currency
 * before mapping each open item back to a booking.
 */
using FluentValidation;
using Cytarel.Core.WebApi.AppServices.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0.Defaultables;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Torrovel.Privolia.Finance.AppService.V1_0.Mapper;
using Torrovel.Privolia.Finance.AppService.V1_0.Validator;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;
using Sesam.Business.Domain;
using System.Collections.Concurrent;

namespace Torrovel.Privolia.Finance.AppService.V1_0
{
    public class CreditorBookingAppService : AppServiceBase, ICreditorBookingAppService
    {
        /// <summary>
        /// Takes the tenant configuration factory from the static registry and passes only that
        /// factory to the base class.
        /// </summary>
        public CreditorBookingAppService() : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
        {
        }


        /// <summary>
        /// Lets callers supply the data-access service, the accounting service and the tenant
        /// configuration factory, which are handed to the base class.
        /// </summary>
        public CreditorBookingAppService(ISesamDalService sesamDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory) : base(sesamDalService, sage50Service, tenantConfigurationFactory)
        {
        }

        public IEnumerable<CreditorBooking> Create(string authId, string tenantId, string financialYearId, IEnumerable<CreditorBooking> creditorBookings, int languageId)
        {
            // A null list, an empty list or any null entry, such as [b1, null], is rejected before
            // the permission check runs.
            if (creditorBookings == null || creditorBookings.Count() == 0 || creditorBookings.Where(item => item == null).Any())
            {
                throw new ValidationException($"Missing Creditor Bookings");
            }

            // Throws if the user lacks the creating permission; the returned directory's FullName
            // identifies the tenant data for every data-access call below.
            var mandantePath = CheckSage50UserSecurityAndLicense(
                authId,
                Permission.CreditorBookingCreating,
                tenantId,
                financialYearId);

            var validator = new CreditorBookingValidator();

            // Each booking is validated on its own, and the first invalid one aborts the whole
            // batch before anything is read or written.
            creditorBookings.ToList().ForEach(item => validator.ValidateAndThrow(item));

            // Runs before the lock and before Validate, so the EndToEndId duplicate check has a
            // value for every booking.
            FillEmptyEndToEndIds(creditorBookings);

            // check if creditors exist
            var creditorIds = creditorBookings.Select(item => item.CreditorId).Distinct();
            // Keyed by creditor id. Validate compares its size with the number of distinct
            // requested ids, and FillDefaultValues indexes it directly.
            var creditors = SesamDalService.PersonenkontoKrediFindByID(mandantePath.FullName, creditorIds, false).ToDictionary(pk => pk.PkID, pk => pk as PersonenkontoKredi);

            // check if payment detail exist
            var paymentDetails = SesamDalService.BankverbindungKrediFindByPkID(mandantePath.FullName, creditorIds).GroupBy(bv => bv.PkID).ToDictionary(group => group.Key, group => group.ToList() as IEnumerable<Bankverbindung>);

            // check if accounts exist
            var accountIds = creditorBookings.SelectMany(item => item.LedgerBooking.LedgerTransactions.Select(transaction => transaction.AccountId)).Distinct();
            // Holds the accounts of every ledger transaction in the batch; an account that was not
            // found surfaces later in FillDefaultValues as a ValidationException.
            var kontos = SesamDalService.KontoFindByID(mandantePath.FullName, accountIds).ToDictionary(account => account.KontoID, account => account);

            // One semaphore per tenant path, with paths compared case-insensitively, serialises
            // creates for the same tenant within this process, while different tenants proceed in
            // parallel.
            SemaphoreSlim tenantLock = TenantLocks.GetOrAdd(mandantePath.FullName, _ => new SemaphoreSlim(1, 1));
            // Blocks the calling thread until the previous create for this tenant releases the
            // semaphore.
            tenantLock.Wait();
            try
            {
                // The last issued booking number is read under the lock, so two creates cannot
                // start from the same value; it is also passed on to the create call.
                var lastIdSetting = SesamDalService.ReadLastIdCreditorBookingSetting(mandantePath.FullName);

                GenerateIds(lastIdSetting, creditorBookings);

                // Duplicate and existence checks run inside the lock, after numbering, so that the
                // generated ids are checked as well and a concurrent create cannot insert the same
                // id or EndToEndId between the check and the write.
                Validate(mandantePath, creditorBookings, creditors, paymentDetails);

                // Must follow Validate, which ensures that every creditor id is in the dictionary
                // that FillDefaultValues indexes without a check.
                FillDefaultValues(creditorBookings, creditors, paymentDetails, kontos);

                // The lookup is deferred, so paymentDetails is read only when
                // OffenerPostenKrediCreate enumerates the sequence, which happens after
                // GenerateIds. A creditor without bank details or a detail id with no match yields null.
                var offenerPostenCreditors = creditorBookings.Select(item => item.ToOffenerPosten(paymentDetails.GetValueOrDefault(item.CreditorId)?.FirstOrDefault(detail => detail.BankverbindungID == item.CreditorPaymentDetailId.Id) as BankverbindungKredi));

                // Receives the open items, the original bookings and the last-id setting read
                // above.
                SesamDalService.OffenerPostenKrediCreate(mandantePath.FullName, offenerPostenCreditors, creditorBookings, lastIdSetting);
            }
            finally
            {
                // Released in finally, so a validation failure or a data-access exception inside
                // the lock does not leave the tenant blocked.
                tenantLock.Release();
            }

            // Returns the same bookings, which now carry the generated ids, the EndToEndIds and
            // the resolved default values.
            return creditorBookings;
        }

        /// <summary>
        /// Prepares the bookings the same way as Create, but keeps the supplied ids, takes no lock,
        /// skips the duplicate checks and writes with the revision data of the stored open items.
        /// </summary>
        public IEnumerable<CreditorBooking> Update(string authId, string tenantId, string financialYearId, IEnumerable<CreditorBooking> creditorBookings, int languageId)
        {
            if (creditorBookings == null || creditorBookings.Count() == 0 || creditorBookings.Where(item => item == null).Any())
            {
                throw new ValidationException($"Missing Creditor Bookings");
            }

            var mandantePath = CheckSage50UserSecurityAndLicense(
                authId,
                Permission.CreditorBookingUpdating,
                tenantId,
                financialYearId);

            var validator = new CreditorBookingValidator();

            creditorBookings.ToList().ForEach(item => validator.ValidateAndThrow(item));

            FillEmptyEndToEndIds(creditorBookings);

            var creditorIds = creditorBookings.Select(item => item.CreditorId).Distinct();
            var creditors = SesamDalService.PersonenkontoKrediFindByID(mandantePath.FullName, creditorIds, false).ToDictionary(pk => pk.PkID, pk => pk as PersonenkontoKredi);

            // check if payment detail exist
            var paymentDetails = SesamDalService.BankverbindungKrediFindByPkID(mandantePath.FullName, creditorIds).GroupBy(bv => bv.PkID).ToDictionary(group => group.Key, group => group.ToList() as IEnumerable<Bankverbindung>);

            // check if accounts exist
            var accountIds = creditorBookings.SelectMany(item => item.LedgerBooking.LedgerTransactions.Select(transaction => transaction.AccountId)).Distinct();
            var kontos = SesamDalService.KontoFindByID(mandantePath.FullName, accountIds).ToDictionary(account => account.KontoID, account => account);

            // No id generation takes place on update, and no tenant lock is taken.
            Validate(mandantePath, creditorBookings, creditors, paymentDetails, true);

            FillDefaultValues(creditorBookings, creditors, paymentDetails, kontos);

            // Materialised with ToList, so the revision fields copied in below stay on the same
            // objects that are passed to the update.
            var offenerPostenCreditors = creditorBookings.Select(item => item.ToOffenerPosten(paymentDetails.GetValueOrDefault(item.CreditorId)?.FirstOrDefault(detail => detail.BankverbindungID == item.CreditorPaymentDetailId.Id) as BankverbindungKredi)).ToList();

            // Loads the stored rows for all OpIDs in one call.
            var existingOffenerPostenCreditors = SesamDalService.OffenerPostenKrediFindById(mandantePath.FullName, offenerPostenCreditors.Select(o => o.OpID)).ToList();
            foreach (var op in offenerPostenCreditors)
            {
                // fill because of concurrency reasons
                var fillFromObject = existingOffenerPostenCreditors.FirstOrDefault(o => o.OpID == op.OpID);
                // Where no stored row matches, or a stored value is null, the value produced by
                // the mapping is kept.
                op.RecordId = fillFromObject?.RecordId ?? op.RecordId;
                op.Revision = fillFromObject?.Revision ?? op.Revision;
                op.RevisionInfoID = fillFromObject?.RevisionInfoID ?? op.RevisionInfoID;
            }

            // update creditor bookings
            SesamDalService.OffenerPostenKrediUpdate(mandantePath.FullName, offenerPostenCreditors, creditorBookings);

            return creditorBookings;
        }

        /// <summary>
        /// Needs only the OpIDs: no validator runs, no EndToEndIds are filled and no creditors,
        /// bank details or accounts are looked up.
        /// </summary>
        public IEnumerable<CreditorBooking> Delete(string authId, string tenantId, string financialYearId, IEnumerable<CreditorBooking> creditorBookings, int languageId)
        {
            if (creditorBookings == null || creditorBookings.Count() == 0 || creditorBookings.Where(item => item == null).Any())
            {
                throw new ValidationException($"Missing Creditor Bookings");
            }

            var mandantePath = CheckSage50UserSecurityAndLicense(
                authId,
                Permission.CreditorBookingDeleting,
                tenantId,
                financialYearId);

            // Mapped without bank details; the stored rows then supply the record and revision
            // fields.
            var offenerPostenCreditors = creditorBookings.Select(item => item.ToOffenerPosten(null)).ToList();
            var existingOffenerPostenCreditors = SesamDalService.OffenerPostenKrediFindById(mandantePath.FullName, offenerPostenCreditors.Select(o => o.OpID)).ToList();
            foreach (var op in offenerPostenCreditors)
            {
                // fill because of concurrency reasons
                var fillFromObject = existingOffenerPostenCreditors.FirstOrDefault(o => o.OpID == op.OpID);
                op.RecordId = fillFromObject?.RecordId ?? op.RecordId;
                op.Revision = fillFromObject?.Revision ?? op.Revision;
                op.RevisionInfoID = fillFromObject?.RevisionInfoID ?? op.RevisionInfoID;
            }

            // delete creditor bookings
            SesamDalService.OffenerPostenKrediDelete(mandantePath.FullName, offenerPostenCreditors, creditorBookings);

            return creditorBookings;
        }

        /// <summary>
        /// Reads one page of creditor open items for a creditor id range and an optional voucher
        /// date range, then adds each item's creditor, voucher, accounts and the tenant currency.
        /// </summary>
        public IEnumerable<CreditorBooking> GetByCreditorIdAndVoucherDate(string authId, string tenantId, string financialYearId, int creditorIdFrom, int creditorIdTo, DateTime? voucherDateFrom, DateTime? voucherDateTo, int limit, int offset)
        {
            var mandantePath = CheckSage50UserSecurityAndLicense(
                authId,
                Permission.CreditorBookingReading,
                tenantId,
                financialYearId);

            // A missing voucher date leaves that end of the range open.
            var offenerPostenCreditors = SesamDalService.OffenerPostenKrediFindByIdAndDate(mandantePath.FullName, creditorIdFrom, creditorIdTo, voucherDateFrom ?? DateTime.MinValue, voucherDateTo ?? DateTime.MaxValue, limit, offset);

            // Distinct ids keep each follow-up lookup to a single call, whatever the page size.
            var pkIDs = offenerPostenCreditors.Select(item => item.PkID).Distinct().ToList();
            var opIDs = offenerPostenCreditors.Select(item => item.OpID).Distinct().ToList();

            var creditors = SesamDalService.PersonenkontoKrediFindByID(mandantePath.FullName, pkIDs, true).ToDictionary(item => item.PkID, item => item);
            var belege = SesamDalService.BelegFindByOffenerPostenId(mandantePath.FullName, opIDs);
            // Groups vouchers by the first non-empty OpID among their sorted booking lines and
            // keeps the first voucher for each OpID.
            var belegByOpID = belege.GroupBy(
                beleg => beleg.BuchungListeSortiert.Where(buchung => !string.IsNullOrEmpty(buchung.OpID)).Select(buchung => buchung.OpID).FirstOrDefault()
            ).ToDictionary(item => item.Key, item => item.FirstOrDefault());

            var accountIds = belege.SelectMany(item => item.BuchungListeSortiert.Select(item => item.KontoID)).Distinct().ToList();
            belege.SelectMany(item => item.BuchungListeSortiert.Select(item => item.GegenKontoID)).Distinct().Where(item => !accountIds.Contains(item)).ToList().ForEach(item => accountIds.Add(item));
            // Null when the tenant has no currency setting; the value is passed on to the mapping
            // as it is.
            var defaultCurrency = SesamDalService.ReadMandateCurrency(mandantePath.FullName)?.Wert;
            var kontosByID = SesamDalService.KontoFindByID(mandantePath.FullName, accountIds).ToDictionary(item => item.KontoID, item => item);

            // Deferred projection: the mapping runs each time the caller enumerates the result.
            return offenerPostenCreditors.Select(item =>
            {
                // An open item without a matching voucher or creditor is mapped with null in that
                // place.
                var beleg = belegByOpID.ContainsKey(item.OpID) ? belegByOpID[item.OpID] : default;
                var creditor = creditors.ContainsKey(item.PkID) ? creditors[item.PkID] : default;
                return item.ToCreditorBooking(creditor, beleg, defaultCurrency, kontosByID);
            });
        }

        /// <summary>
        /// Wraps the single id in a one-element list and delegates to the list lookup.
        /// </summary>
        public IEnumerable<CreditorBooking> GetByOpId(string authId, string tenantId, string financialYearId, string opId)
        {
            return GetByOpIdList(
                authId,
                tenantId,
                financialYearId,
                new List<string> { opId }
            );
        }

        /// <summary>
        /// Enriches the items the same way as the voucher-date search, but selects the open items
        /// by the given OpIDs.
        /// </summary>
        public IEnumerable<CreditorBooking> GetByOpIdList(string authId, string tenantId, string financialYearId, IEnumerable<string> list)
        {
            var mandantePath = CheckSage50UserSecurityAndLicense(
                authId,
                Permission.CreditorBookingReading,
                tenantId,
                financialYearId);

            var offenerPostenCreditors = SesamDalService.OffenerPostenKrediFindByOpIdList(mandantePath.FullName, list);

            var pkIDs = offenerPostenCreditors.Select(item => item.PkID).Distinct().ToList();
            var opIDs = offenerPostenCreditors.Select(item => item.OpID).Distinct().ToList();

            var creditors = SesamDalService.PersonenkontoKrediFindByID(mandantePath.FullName, pkIDs, true).ToDictionary(item => item.PkID, item => item);
            var belege = SesamDalService.BelegFindByOffenerPostenId(mandantePath.FullName, opIDs);
            var belegByOpID = belege.GroupBy(
                beleg => beleg.BuchungListeSortiert.Where(buchung => !string.IsNullOrEmpty(buchung.OpID)).Select(buchung => buchung.OpID).FirstOrDefault()
            ).ToDictionary(item => item.Key, item => item.FirstOrDefault());

            var accountIds = belege.SelectMany(item => item.BuchungListeSortiert.Select(item => item.KontoID)).Distinct().ToList();
            belege.SelectMany(item => item.BuchungListeSortiert.Select(item => item.GegenKontoID)).Distinct().Where(item => !accountIds.Contains(item)).ToList().ForEach(item => accountIds.Add(item));
            var defaultCurrency = SesamDalService.ReadMandateCurrency(mandantePath.FullName)?.Wert;
            var kontosByID = SesamDalService.KontoFindByID(mandantePath.FullName, accountIds).ToDictionary(item => item.KontoID, item => item);

            return offenerPostenCreditors.Select(item =>
            {
                var beleg = belegByOpID.ContainsKey(item.OpID) ? belegByOpID[item.OpID] : default;
                var creditor = creditors.ContainsKey(item.PkID) ? creditors[item.PkID] : default;
                return item.ToCreditorBooking(creditor, beleg, defaultCurrency, kontosByID);
            });
        }

        /// <summary>
        /// Gives every booking whose EndToEndId is null or empty a new GUID string; given values
        /// are kept.
        /// </summary>
        private void FillEmptyEndToEndIds(IEnumerable<CreditorBooking> creditorBookings)
        {
            creditorBookings.Where(item => string.IsNullOrEmpty(item.EndToEndId)).ToList().ForEach(item => item.EndToEndId = Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Normalises each reference that has a default, in both directions: a set UseDefault flag
        /// replaces the id with the default, and an id equal to the default sets the flag. For
        /// example, if a creditor's payment term is 3, a booking naming term 3 gets UseDefault
        /// true, and a flagged booking gets Id 3.
        /// </summary>
        private void FillDefaultValues(IEnumerable<CreditorBooking> creditorBookings, IDictionary<int, PersonenkontoKredi> personenkontos, IDictionary<int, IEnumerable<Bankverbindung>> paymentDetails, IDictionary<string, Konto> kontos)
        {
            foreach (var creditorBooking in creditorBookings)
            {
                // A creditor without bank details, or without a default one, has no default detail.
                var defaultPaymentDetailId = paymentDetails.TryGetValue(creditorBooking.CreditorId, out var creditorPaymentDetails)
                    ? creditorPaymentDetails.FirstOrDefault(bv => bv.IstStandardBankverbindung)?.BankverbindungID : null;

                // if the UseDefault flag is set, take default detail
                if (creditorBooking.CreditorPaymentDetailId.UseDefault)
                {
                    // With no default bank detail, this sets the id to null.
                    creditorBooking.CreditorPaymentDetailId.Id = defaultPaymentDetailId;
                }
                // otherwise, check if the default detail id is given and set flag appropriately
                else if (defaultPaymentDetailId != null && creditorBooking.CreditorPaymentDetailId.Id == defaultPaymentDetailId)
                {
                    creditorBooking.CreditorPaymentDetailId.UseDefault = true;
                }

                // if the UseDefault flag is set, take default detail from creditors
                if (creditorBooking.PaymentTermId.UseDefault)
                {
                    // Indexing without a check relies on Validate having confirmed that every
                    // creditor exists.
                    creditorBooking.PaymentTermId.Id = personenkontos[creditorBooking.CreditorId].ZahlungsbedingungID;
                }
                // otherwise, check if the default detail id is given and set flag appropriately
                else if (creditorBooking.PaymentTermId.Id == personenkontos[creditorBooking.CreditorId].ZahlungsbedingungID)
                {
                    creditorBooking.PaymentTermId.UseDefault = true;
                }

                // if the UseDefault flag is set, take default detail
                if (creditorBooking.OwnPaymentId.UseDefault)
                {
                    creditorBooking.OwnPaymentId.Id = personenkontos[creditorBooking.CreditorId].InterneBankID;
                }
                // otherwise, check if the default detail id is given and set flag appropriately
                else if (creditorBooking.OwnPaymentId.Id == personenkontos[creditorBooking.CreditorId].InterneBankID)
                {
                    creditorBooking.OwnPaymentId.UseDefault = true;
                }

                // if the UseDefault flag is set, take default detail from general
                foreach (var transaction in creditorBooking.LedgerBooking.LedgerTransactions)
                {
                    // kontos only holds accounts that were found
                    if (!kontos.ContainsKey(transaction.AccountId))
                    {
                        // In Create this is raised inside the lock but before anything is written,
                        // and the finally block still releases the lock.
                        throw new ValidationException($"Missing one or more accounts");
                    }

                    if (transaction.TaxRateId.UseDefault)
                    {
                        transaction.TaxRateId.Id = kontos[transaction.AccountId].StandardSteuersatzID;
                    }
                    // otherwise, check if the default tax id is given and set flag appropriately
                    else if (transaction.TaxRateId.Id == kontos[transaction.AccountId].StandardSteuersatzID)
                    {
                        transaction.TaxRateId.UseDefault = true;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the bookings against stored data and throws a ValidationException naming what is
        /// missing or already present. With isUpdate true, the checks against existing open items
        /// are skipped; the reference checks still run.
        /// </summary>
        private void Validate(DirectoryInfo mandantePath, IEnumerable<CreditorBooking> creditorBookings, Dictionary<int, PersonenkontoKredi> creditorsById, IDictionary<int, IEnumerable<Bankverbindung>> paymentDetails, bool isUpdate = false)
        {
            // check if creditors do exist
            if (creditorsById.Count() != creditorBookings.Select(item => item.CreditorId).Distinct().Count())
            {
                // For example, bookings for creditors 7, 7 and 9 need two dictionary entries; if
                // only 7 exists, 1 ≠ 2 and the batch is rejected.
                throw new ValidationException($"Missing one or more creditors");
            }

            // check if creditor bookings do already exist
            // id exists
            var creditorBookingIds = creditorBookings.Select(item => item.CreditorBookingId).ToList();
            if (!isUpdate)
            {
                // 1. via id, because the same ids are accepted when inserting again
                var opCreditorFindById = SesamDalService.OffenerPostenKrediFindById(mandantePath.FullName, creditorBookingIds);
                // Any match rejects the whole batch and lists the ids that were found.
                if (opCreditorFindById.Count() > 0)
                {
                    var list = opCreditorFindById.Select(item => item.OpID).ToList();
                    throw new ValidationException($"Creditor bookings already exist for given CreditorBookingId {string.Join(", ", list)}");
                }
                // 2. check debtors also (because opids are the same!)
                var opDebtorFindById = SesamDalService.OffenerPostenDebiFindById(mandantePath.FullName, creditorBookingIds);
                if (opDebtorFindById.Count() > 0)
                {
                    var list = opDebtorFindById.Select(item => item.OpID).ToList();
                    throw new ValidationException($"Debtor bookings already exist for given CreditorBookingId {string.Join(", ", list)}");
                }

                // 3. via EndToEndId
                var endToEndIds = creditorBookings.Select(item => item.EndToEndId).ToList();
                // Stored EndToEndIds are compared through the open items' Referenz field.
                var opCreditorFindByReference = SesamDalService.OffenerPostenKrediFindByReferenz(mandantePath.FullName, endToEndIds);
                if (opCreditorFindByReference.Count() > 0)
                {
                    var list = opCreditorFindByReference.Select(item => item.Referenz).ToList();
                    throw new ValidationException($"Creditor bookings already exist for given creditor booking EndToEndId {string.Join(", ", list)}");
                }
            }

            // check if payment terms do exist
            var paymentTermIds = creditorBookings.Where(item => !item.PaymentTermId.UseDefault).Select(item => item.PaymentTermId.Id).Distinct().ToList();
            // Ids are de-duplicated before the counts are compared, so two bookings using the same
            // term count once.
            if (SesamDalService.ZahlungsbedingungFindByID(mandantePath.FullName, paymentTermIds).Count() != paymentTermIds.Count())
            {
                throw new ValidationException($"Missing one or more payment terms");
            }

            // check if own payment ids do exist
            var ownPaymentIds = creditorBookings.Where(item => !item.OwnPaymentId.UseDefault && !string.IsNullOrEmpty(item.OwnPaymentId.Id)).Select(item => item.OwnPaymentId.Id).Distinct().ToList();
            // Empty own payment ids are left out, so a booking with an empty id passes this check.
            if (SesamDalService.InterneBankFindByID(mandantePath.FullName, ownPaymentIds).Count() != ownPaymentIds.Count())
            {
                throw new ValidationException($"Missing one or more own payment IDs");
            }

            // check if payment details for each creditor do exist
            foreach (var creditorBooking in creditorBookings.Where(item => !item.CreditorPaymentDetailId.UseDefault && !string.IsNullOrEmpty(item.CreditorPaymentDetailId.Id)))
            {
                // A creditor without bank details has none to match.
                if (!paymentDetails.TryGetValue(creditorBooking.CreditorId, out var creditorPaymentDetails) || !creditorPaymentDetails.Any(paymentDetail => paymentDetail.BankverbindungID == creditorBooking.CreditorPaymentDetailId.Id))
                {
                    throw new ValidationException($"Missing one or more payment details");
                }
            }
        }

        /// <summary>
        /// Numbers bookings in list order, starting from the last stored id. An empty or "0" id
        /// gets the next value, and a given id becomes the new starting point. For example, setting
        /// "RE9" with ids ["", "X20", "0"] gives RE10, X20 and X21.
        /// </summary>
        private void GenerateIds(Einstellung lastIdSetting, IEnumerable<CreditorBooking> creditorBookings)
        {
            // A missing setting or an empty value starts from "0", so the first generated id is
            // "1".
            string lastId = string.IsNullOrEmpty(lastIdSetting?.Wert) ? "0" : lastIdSetting?.Wert;
            creditorBookings.ToList().ForEach(item =>
            {
                // check if id is in given or is generated
                if (string.IsNullOrEmpty(item.CreditorBookingId) || item.CreditorBookingId.Equals("0"))
                {
                    // Splits off the trailing digits; the lazy prefix leaves all of them to the
                    // second group.
                    var match = System.Text.RegularExpressions.Regex.Match(lastId, @"^(.*?)([0-9]+)$");

                    if (match.Success)
                    {
                        // A digit run longer than a long can hold makes long.Parse throw an
                        // OverflowException.
                        var number = long.Parse(match.Groups[2].Value);

                        lastId = match.Groups[1].Value + (number + 1).ToString();
                    }
                    else
                    {
                        // Without trailing digits a "0" is appended, so "ABC" becomes "ABC0" and
                        // the next id becomes "ABC1".
                        lastId += "0";
                    }

                    item.CreditorBookingId = lastId;
                }
                else
                {
                    lastId = item.CreditorBookingId;
                }
            });
        }

        /// <summary>
        /// Static, so the per-tenant semaphores are shared by every instance of this service in the
        /// process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> TenantLocks = new(StringComparer.OrdinalIgnoreCase);
    }
}
