/*
 * Creates, updates, deletes and reads debtor open items for a tenant's financial year, translating
 * between DebtorBooking objects and stored open-item records. Every public operation first calls
 * CheckSage50UserSecurityAndLicense with its own permission and uses the returned directory's full
 * path for all later data access. Create and Update validate each booking, fill missing end-to-end
 * ids, load the referenced debtors and accounts, check references and fill defaults before mapping
 * and writing. Only Create numbers bookings from a stored last-id setting under a per-tenant lock.
 * Both read paths join open items with debtor accounts, vouchers and accounts before mapping back.
 */
namespace Torrovel.Privolia.Finance.AppService.V1_0
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Text.RegularExpressions;
    using FluentValidation;
    using Cytarel.Core.WebApi.AppServices.Finance.V1_0;
    using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
    using Torrovel.Privolia.Finance.AppService.V1_0.Mapper;
    using Torrovel.Privolia.Finance.AppService.V1_0.Validator;
    using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
    using Torrovel.Privolia.Shared.Sage50Services.Rewe;
    using Torrovel.Privolia.Shared.Sage50Services.Security;
    using Sesam.Business.Domain;

    public class DebtorBookingAppService : AppServiceBase, IDebtorBookingAppService
    {
        /// <summary>
        /// Holds one semaphore per tenant data path, shared by all instances through the static
        /// field. Keys compare case-insensitively, so paths that differ only in letter case share
        /// one lock; entries are added on first use and never removed here.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> TenantLocks =
            new ConcurrentDictionary<string, SemaphoreSlim>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Uses the registered tenant configuration factory for the base class; the other
        /// constructor takes the services from the caller.
        /// </summary>
        public DebtorBookingAppService() : base(
            TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
        {
        }

        public DebtorBookingAppService(
            ISesamDalService sesamDalService,
            ISage50Service sage50Service,
            ITenantConfigurationFactory tenantConfigurationFactory) : base(sesamDalService, sage50Service, tenantConfigurationFactory)
        {
        }

        /// <summary>
        /// Returns the same booking objects it received, now carrying generated ids, end-to-end ids
        /// and filled defaults. The sequence is enumerated several times and its items are changed
        /// in place, so it must yield the same objects on each pass.
        /// </summary>
        public IEnumerable<DebtorBooking> Create(string authId, string tenantId, string financialYearId, IEnumerable<DebtorBooking> debtorBookings,
           int languageId)
        {
            // A null or empty sequence, or one holding a null item, is rejected before any
            // permission check or data access.
            if (debtorBookings == null || debtorBookings.Count() == 0 || debtorBookings.Where(item => item == null).Any())
            {
                throw new ValidationException("Missing Debtor Bookings");
            }

            // Throws if the user lacks the create permission; the returned directory's full path
            // identifies the tenant data for every later call.
            var mandantePath = CheckSage50UserSecurityAndLicense(authId, Permission.DebtorBookingCreating, tenantId, financialYearId);

            DebtorBookingValidator validator = new DebtorBookingValidator();
            // The field-level rules run on each booking in turn, and the first failing booking
            // throws a ValidationException before any lookups.
            debtorBookings.ToList().ForEach(item => validator.ValidateAndThrow(item));
            FillEmptyEndToEndIds(debtorBookings);

            var debtorIds = debtorBookings.Select(item => item.DebtorId).Distinct();
            // Both lookups are built once and passed to FillDefaultValues; ToDictionary throws if
            // the data service returns the same id twice.
            var personenKontoByID = SesamDalService.PersonenkontoDebiFindByID(mandantePath.FullName, debtorIds).ToDictionary(pk => pk.PkID, pk => (PersonenkontoDebi)pk);

            var accountIds = debtorBookings.SelectMany(item => item.LedgerBooking.LedgerTransactions.Select(transaction => transaction.AccountId)).Distinct();
            var kontoByID = SesamDalService.KontoFindByID(mandantePath.FullName, accountIds).ToDictionary(account => account.KontoID, account => account);

            // The lock covers reading the last id, numbering, the checks and the write, so two
            // creates for the same tenant path run one at a time. The finally block releases it
            // even when validation throws.
            var tenantLock = TenantLocks.GetOrAdd(mandantePath.FullName, key => new SemaphoreSlim(1, 1));
            tenantLock.Wait();
            try
            {
                Einstellung lastIdSetting = SesamDalService.ReadLastIdDebtorBookingSetting(mandantePath.FullName);

                // Ids must be generated before mapping, because the mapper takes the booking id as
                // the open item id, and before the checks, so that generated ids are checked too.
                GenerateIds(lastIdSetting, debtorBookings);

                // Throws if any debtor, explicit payment term or explicit own payment id is
                // unknown, or if a booking id or end-to-end id is already in use.
                Validate(mandantePath, debtorBookings);

                FillDefaultValues(debtorBookings, personenKontoByID, kontoByID);

                // A missing currency setting yields null, which the mapper then receives as the
                // default currency.
                var defaultCurrency = SesamDalService.ReadMandateCurrency(mandantePath.FullName)?.Wert;
                var offenerPostens = debtorBookings.Select(item => DebtorBookingMapper.ToOffenerPosten(item, defaultCurrency));
                // The mapped sequence is not materialised, so mapping runs when the data service
                // enumerates it; lastIdSetting is passed along with the new items.
                SesamDalService.OffenerPostenDebiCreate(mandantePath.FullName, offenerPostens, debtorBookings, lastIdSetting);
            }
            finally
            {
                tenantLock.Release();
            }

            return debtorBookings;
        }

        /// <summary>
        /// Follows the Create steps without id generation and without the tenant lock, and skips
        /// the duplicate checks in Validate. It then copies stored record identity onto the mapped
        /// items before writing.
        /// </summary>
        public IEnumerable<DebtorBooking> Update(string authId, string tenantId, string financialYearId, IEnumerable<DebtorBooking> debtorBookings, int languageId)
        {
            if (debtorBookings == null || debtorBookings.Count() == 0 || debtorBookings.Where(item => item == null).Any())
            {
                throw new ValidationException("Missing Debtor Bookings");
            }

            var mandantePath = CheckSage50UserSecurityAndLicense(authId, Permission.DebtorBookingUpdating, tenantId, financialYearId);

            DebtorBookingValidator validator = new DebtorBookingValidator();
            debtorBookings.ToList().ForEach(item => validator.ValidateAndThrow(item));
            FillEmptyEndToEndIds(debtorBookings);

            var debtorIds = debtorBookings.Select(item => item.DebtorId).Distinct();
            var personenKontoByID = SesamDalService.PersonenkontoDebiFindByID(mandantePath.FullName, debtorIds).ToDictionary(pk => pk.PkID, pk => (PersonenkontoDebi)pk);

            var accountIds = debtorBookings.SelectMany(item => item.LedgerBooking.LedgerTransactions.Select(transaction => transaction.AccountId)).Distinct();
            var kontoByID = SesamDalService.KontoFindByID(mandantePath.FullName, accountIds).ToDictionary(account => account.KontoID, account => account);

            Validate(mandantePath, debtorBookings, isUpdate: true);

            FillDefaultValues(debtorBookings, personenKontoByID, kontoByID);

            var defaultCurrency = SesamDalService.ReadMandateCurrency(mandantePath.FullName)?.Wert;
            // ToList keeps one set of objects, so the identity fields set below stay on the same
            // items that are passed to the update.
            var offenerPostens = debtorBookings.Select(item => DebtorBookingMapper.ToOffenerPosten(item, defaultCurrency)).ToList();

            var opids = offenerPostens.Select(o => o.OpID);
            var existingPostens = SesamDalService.OffenerPostenDebiFindById(mandantePath.FullName, opids).ToList();
            // For each mapped item, the stored row with the same OpID supplies RecordId, Revision
            // and RevisionInfoID. When no row matches, the values from the mapper stay.
            foreach (var op in offenerPostens)
            {
                var existing = existingPostens.FirstOrDefault(o => o.OpID == op.OpID);

                op.RecordId = existing?.RecordId ?? op.RecordId;
                op.Revision = existing?.Revision ?? op.Revision;
                op.RevisionInfoID = existing?.RevisionInfoID ?? op.RevisionInfoID;
            }

            SesamDalService.OffenerPostenDebiUpdate(mandantePath.FullName, offenerPostens, debtorBookings);

            return debtorBookings;
        }

        /// <summary>
        /// Maps the bookings without validation, default filling or currency, then takes record
        /// identity from the stored rows in the same way Update does.
        /// </summary>
        public IEnumerable<DebtorBooking> Delete(string authId, string tenantId, string financialYearId, IEnumerable<DebtorBooking> debtorBookings, int languageId)
        {
            if (debtorBookings == null || debtorBookings.Count() == 0 || debtorBookings.Where(item => item == null).Any())
            {
                throw new ValidationException("Missing Debtor Bookings");
            }

            var mandantePath = CheckSage50UserSecurityAndLicense(authId, Permission.DebtorBookingDeleting, tenantId, financialYearId);

            var offenerPostens = debtorBookings.Select(item => DebtorBookingMapper.ToOffenerPosten(item, null)).ToList();

            var opids = offenerPostens.Select(o => o.OpID);
            var existingPostens = SesamDalService.OffenerPostenDebiFindById(mandantePath.FullName, opids).ToList();
            foreach (var op in offenerPostens)
            {
                var existing = existingPostens.FirstOrDefault(o => o.OpID == op.OpID);

                op.RecordId = existing?.RecordId ?? op.RecordId;
                op.Revision = existing?.Revision ?? op.Revision;
                op.RevisionInfoID = existing?.RevisionInfoID ?? op.RevisionInfoID;
            }

            SesamDalService.OffenerPostenDebiDelete(mandantePath.FullName, offenerPostens, debtorBookings);

            return debtorBookings;
        }

        /// <summary>
        /// Reads one page of open items, using limit and offset, for debtors with ids from
        /// debtorIdFrom to debtorIdTo, then joins each item with its debtor account, voucher and
        /// accounts.
        /// </summary>
        public IEnumerable<DebtorBooking> GetByDebtorIdAndVoucherDate(string authId, string tenantId, string financialYearId, int debtorIdFrom, int debtorIdTo,
            DateTime? voucherDateFrom, DateTime? voucherDateTo, int limit, int offset)
        {
            var mandantePath = CheckSage50UserSecurityAndLicense(authId, Permission.DebtorBookingReading, tenantId, financialYearId);

            // A missing voucher date leaves that end of the range open.
            var offenerPostens = SesamDalService.OffenerPostenDebiFindByIdAndDate(mandantePath.FullName, debtorIdFrom, debtorIdTo, voucherDateFrom ?? DateTime.MinValue, voucherDateTo ?? DateTime.MaxValue,
                limit, offset);

            // Related data is fetched with one call per kind for the whole page rather than one
            // call per item.
            List<int> pkIds = offenerPostens.Select(item => item.PkID).Distinct().ToList();
            List<string> opIDs = offenerPostens.Select(item => item.OpID).Distinct().ToList();
            Dictionary<int, Personenkonto> personenKontoByPkId = SesamDalService.PersonenkontoDebiFindByID(mandantePath.FullName, pkIds, includeSubresource: true).ToDictionary(item => item.PkID, item => item);
            IEnumerable<Beleg> belege = SesamDalService.BelegFindByOffenerPostenId(mandantePath.FullName, opIDs);
            // Each voucher is keyed by the first non-empty OpID in its sorted booking list; when
            // several vouchers share an OpID, only the first is kept.
            Dictionary<string, Beleg> belegByOpID = belege.GroupBy(beleg => beleg.BuchungListeSortiert.Where(buchung => !string.IsNullOrEmpty(buchung.OpID)).Select(buchung => buchung.OpID).FirstOrDefault()).ToDictionary(item => item.Key,
                item => item.FirstOrDefault());
            // Collects booking accounts and counter accounts, each once, so a single KontoFindByID
            // call covers both. Example: a booking on 1200 against 8400 and one on 8400 against
            // 1200 give [1200, 8400].
            List<string> kontoIds = belege.SelectMany(item => item.BuchungListeSortiert).Select(item => item.KontoID).Distinct().ToList();
            belege.SelectMany(item => item.BuchungListeSortiert).Select(item => item.GegenKontoID).Distinct().Where(item => !kontoIds.Contains(item)).ToList().ForEach(item => kontoIds.Add(item));
            var defaultCurrency = SesamDalService.ReadMandateCurrency(mandantePath.FullName)?.Wert;
            Dictionary<string, Konto> kontosByID = SesamDalService.KontoFindByID(mandantePath.FullName, kontoIds).ToDictionary(item => item.KontoID, item => item);

            // The result is lazy, so mapping runs when the caller enumerates it. An item with no
            // voucher or no debtor account is mapped with null for that part.
            return offenerPostens.Select(item =>
            {
                var beleg = belegByOpID.ContainsKey(item.OpID) ? belegByOpID[item.OpID] : null;
                var personenkonto = personenKontoByPkId.ContainsKey(item.PkID) ? personenKontoByPkId[item.PkID] : null;
                return DebtorBookingMapper.ToDebtorBooking(item, personenkonto, beleg, defaultCurrency, kontosByID);
            });
        }

        /// <summary>
        /// Wraps the single id in a list and reuses the list lookup.
        /// </summary>
        public IEnumerable<DebtorBooking> GetByOpId(string authId, string tenantId, string financialYearId, string opId)
        {
            return this.GetByOpIdList(authId, tenantId, financialYearId, new List<string> { opId });
        }

        /// <summary>
        /// Performs the same join and mapping as GetByDebtorIdAndVoucherDate, but selects the open
        /// items by the given OpID list.
        /// </summary>
        public IEnumerable<DebtorBooking> GetByOpIdList(string authId, string tenantId, string financialYearId, IEnumerable<string> list)
        {
            var mandantePath = CheckSage50UserSecurityAndLicense(authId, Permission.DebtorBookingReading, tenantId, financialYearId);

            var offenerPostens = SesamDalService.OffenerPostenDebiFindByOpIdList(mandantePath.FullName, list);

            List<int> pkIds = offenerPostens.Select(item => item.PkID).Distinct().ToList();
            List<string> opIDs = offenerPostens.Select(item => item.OpID).Distinct().ToList();
            Dictionary<int, Personenkonto> personenKontoByPkId = SesamDalService.PersonenkontoDebiFindByID(mandantePath.FullName, pkIds, includeSubresource: true).ToDictionary(item => item.PkID, item => item);
            IEnumerable<Beleg> belege = SesamDalService.BelegFindByOffenerPostenId(mandantePath.FullName, opIDs);
            Dictionary<string, Beleg> belegByOpID = belege.GroupBy(beleg => beleg.BuchungListeSortiert.Where(buchung => !string.IsNullOrEmpty(buchung.OpID)).Select(buchung => buchung.OpID).FirstOrDefault()).ToDictionary(item => item.Key,
                item => item.FirstOrDefault());
            List<string> kontoIds = belege.SelectMany(item => item.BuchungListeSortiert).Select(item => item.KontoID).Distinct().ToList();
            belege.SelectMany(item => item.BuchungListeSortiert).Select(item => item.GegenKontoID).Distinct().Where(item => !kontoIds.Contains(item)).ToList().ForEach(item => kontoIds.Add(item));
            var defaultCurrency = SesamDalService.ReadMandateCurrency(mandantePath.FullName)?.Wert;
            Dictionary<string, Konto> kontosByID = SesamDalService.KontoFindByID(mandantePath.FullName, kontoIds).ToDictionary(item => item.KontoID, item => item);

            return offenerPostens.Select(item =>
            {
                var beleg = belegByOpID.ContainsKey(item.OpID) ? belegByOpID[item.OpID] : null;
                var personenkonto = personenKontoByPkId.ContainsKey(item.PkID) ? personenKontoByPkId[item.PkID] : null;
                return DebtorBookingMapper.ToDebtorBooking(item, personenkonto, beleg, defaultCurrency, kontosByID);
            });
        }

        /// <summary>
        /// Gives each booking whose EndToEndId is null or empty a new GUID string, changing the
        /// items in place. On create, these values are then checked against existing references.
        /// </summary>
        private void FillEmptyEndToEndIds(IEnumerable<DebtorBooking> debtorBookings)
        {
            debtorBookings.Where(item => string.IsNullOrEmpty(item.EndToEndId)).ToList().ForEach(item => item.EndToEndId = Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Runs after Validate has confirmed that every debtor exists, so the debtor lookups here
        /// find their keys. For each id that can default, UseDefault true copies in the debtor's or
        /// account's default, and an explicit id equal to that default is flagged as default
        /// instead. Example: with a debtor default payment term PT1, a booking with Id PT1 and
        /// UseDefault false ends with UseDefault true.
        /// </summary>
        private void FillDefaultValues(IEnumerable<DebtorBooking> debtorBookings, IDictionary<int, PersonenkontoDebi> personenKontos, IDictionary<string, Konto> kontos)
        {
            foreach (DebtorBooking debtorBooking in debtorBookings)
            {
                if (debtorBooking.PaymentTermId.UseDefault)
                {
                    debtorBooking.PaymentTermId.Id = personenKontos[debtorBooking.DebtorId].ZahlungsbedingungID;
                }
                else if (debtorBooking.PaymentTermId.Id == personenKontos[debtorBooking.DebtorId].ZahlungsbedingungID)
                {
                    debtorBooking.PaymentTermId.UseDefault = true;
                }

                if (debtorBooking.OwnPaymentId.UseDefault)
                {
                    debtorBooking.OwnPaymentId.Id = personenKontos[debtorBooking.DebtorId].InterneBankID;
                }
                else if (debtorBooking.OwnPaymentId.Id == personenKontos[debtorBooking.DebtorId].InterneBankID)
                {
                    debtorBooking.OwnPaymentId.UseDefault = true;
                }

                // kontos only holds the accounts that were found.
                foreach (LedgerTransaction ledgerTransaction in debtorBooking.LedgerBooking.LedgerTransactions)
                {
                    if (!kontos.ContainsKey(ledgerTransaction.AccountId))
                    {
                        throw new ValidationException("Missing one or more accounts");
                    }

                    // Applies the same default rule as for payment terms, using the account's
                    // standard tax rate.
                    if (ledgerTransaction.TaxRateId.UseDefault)
                    {
                        ledgerTransaction.TaxRateId.Id = kontos[ledgerTransaction.AccountId].StandardSteuersatzID;
                    }
                    else if (ledgerTransaction.TaxRateId.Id == kontos[ledgerTransaction.AccountId].StandardSteuersatzID)
                    {
                        ledgerTransaction.TaxRateId.UseDefault = true;
                    }
                }
            }
        }

        /// <summary>
        /// Checks that referenced records exist by comparing the number found with the number of
        /// distinct ids requested; a shortfall throws a ValidationException naming the kind.
        /// Example: bookings for debtors 10, 10 and 11 ask for [10, 11] and need two debtors back.
        /// </summary>
        private void Validate(DirectoryInfo mandantePath, IEnumerable<DebtorBooking> debtorBookings, bool isUpdate = false)
        {
            List<int> debtorIds = debtorBookings.Select(item => item.DebtorId).Distinct().ToList();
            if (SesamDalService.PersonenkontoDebiFindByID(mandantePath.FullName, debtorIds).Count() != debtorIds.Count)
            {
                throw new ValidationException("Missing one or more debtors");
            }

            // On create, the ids have been numbered by GenerateIds before Validate runs.
            List<string> opids = debtorBookings.Select(item => item.DebtorBookingId).ToList();
            // Only on create, booking ids must be unused among both debtor and creditor open
            // items, and end-to-end ids must be unused as debtor references. Each message lists
            // the clashing ids.
            if (!isUpdate)
            {
                var existingDebtorBookings = SesamDalService.OffenerPostenDebiFindById(mandantePath.FullName, opids);
                if (existingDebtorBookings.Count() > 0)
                {
                    var ids = existingDebtorBookings.Select(item => item.OpID).ToList();
                    throw new ValidationException("Debtor bookings already exist for given DebtorBookingId " + string.Join(", ", ids));
                }

                var existingCreditorBookings = SesamDalService.OffenerPostenKrediFindById(mandantePath.FullName, opids);
                if (existingCreditorBookings.Count() > 0)
                {
                    var ids = existingCreditorBookings.Select(item => item.OpID).ToList();
                    throw new ValidationException("Creditor bookings already exist for given DebtorBookingId " + string.Join(", ", ids));
                }

                List<string> endtoEndIds = debtorBookings.Select(item => item.EndToEndId).ToList();
                var existingByReferenceIds = SesamDalService.OffenerPostenDebiFindByReferenz(mandantePath.FullName, endtoEndIds);
                if (existingByReferenceIds.Count() > 0)
                {
                    var ids = existingByReferenceIds.Select(item => item.Referenz).ToList();
                    throw new ValidationException("Debtor bookings already exist for given debtor booking EndToEndId " + string.Join(", ", ids));
                }
            }

            // Only explicit ids are checked, since a default one is filled from the debtor later.
            // With no explicit ids the list is empty and zero found records are expected.
            List<string> paymentTermIds = debtorBookings.Where(item => !item.PaymentTermId.UseDefault).Select(item => item.PaymentTermId.Id).Distinct().ToList();
            if (SesamDalService.ZahlungsbedingungFindByID(mandantePath.FullName, paymentTermIds).Count() != paymentTermIds.Count)
            {
                throw new ValidationException("Missing one or more payment terms");
            }

            // Unlike payment terms, explicit but empty own payment ids are also left out of this
            // check.
            List<string> ownPaymentIDs = debtorBookings.Where(item => !item.OwnPaymentId.UseDefault && !string.IsNullOrEmpty(item.OwnPaymentId.Id)).Select(item => item.OwnPaymentId.Id).Distinct().ToList();
            if (SesamDalService.InterneBankFindByID(mandantePath.FullName, ownPaymentIDs).Count() != ownPaymentIDs.Count)
            {
                throw new ValidationException("Missing one or more own payment IDs");
            }
        }

        /// <summary>
        /// Numbers bookings in input order, continuing from the stored last id. A booking whose id
        /// is null, empty or "0" gets the next id, and a booking with its own id makes that id the
        /// base for the bookings after it.
        /// </summary>
        private void GenerateIds(Einstellung lastIdSetting, IEnumerable<DebtorBooking> debtorBookings)
        {
            string? lastIdText = lastIdSetting?.Wert;
            // With no setting, or an empty value, numbering starts from "0", so the first
            // generated id is 1.
            var lastId = string.IsNullOrEmpty(lastIdText) ? "0" : lastIdText;
            debtorBookings.ToList().ForEach((item) =>
            {
                if (string.IsNullOrEmpty(item.DebtorBookingId) || item.DebtorBookingId.Equals("0"))
                {
                    // The pattern splits off the trailing digits and increments them as a long,
                    // keeping the prefix. "A7" becomes "A8", and "A0099" becomes "A100" because
                    // long.Parse drops the leading zeros. More digits than a long holds make
                    // long.Parse throw.
                    var match = Regex.Match(lastId, @"^(.*?)([0-9]+)$");
                    if (match.Success)
                    {
                        lastId = match.Groups[1].Value + (long.Parse(match.Groups[2].Value) + 1);
                    }
                    else
                    {
                        // With no trailing digits, a "0" is appended, so "ABC" becomes "ABC0" and
                        // the next generated id would be "ABC1".
                        lastId = lastId + "0";
                    }

                    item.DebtorBookingId = lastId;
                }
                else
                {
                    // An explicit id becomes the base for the next generated one, so for ["X5",
                    // null] the second booking gets "X6".
                    lastId = item.DebtorBookingId;
                }
            });
        }
    }
}
