/*
 * Exposes creditor payment details, which are bank connections attached to creditor accounts, for
 * reading, creating and updating through a data-access service. Every public operation first
 * resolves the tenant's data path via CheckSage50UserSecurityAndLicense with an operation-specific
 * permission, and all further DAL calls use that path's FullName. Create and Update first reject
 * missing or null items, then run the item validator, then run cross-record checks
 * (ValidateOnCreate or ValidateOnUpdate). Those checks load the referenced banks, and the same
 * bank list is reused to build the response, so bank data is not queried a second time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FluentValidation;
using Cytarel.Core.WebApi.AppServices.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Torrovel.Privolia.Finance.AppService.V1_0.Mapper;
using Torrovel.Privolia.Finance.AppService.V1_0.Validator;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;
using Sesam.Business.Domain;

namespace Torrovel.Privolia.Finance.AppService.V1_0
{
    public class CreditorPaymentDetailAppService : AppServiceBase, ICreditorPaymentDetailAppService
    {
        /// <summary>
        /// Takes the tenant configuration factory from the static registry, while the other
        /// constructor receives the DAL service, the service and the factory from the caller.
        /// </summary>
        public CreditorPaymentDetailAppService() : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
        { }
        public CreditorPaymentDetailAppService(ISesamDalService sesamDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory) : base(sesamDalService, sage50Service, tenantConfigurationFactory)
        { }

        public IEnumerable<CreditorPaymentDetail> GetByCreditorId(string authId, string tenantId, string financialYearId, int creditorId)
        {
            // The permission check runs before any data access, and its returned directory is the
            // tenant path passed to every later DAL call.
            var mandantePath = CheckSage50UserSecurityAndLicense(authId, Permission.CreditorPaymentDetailReading, tenantId, financialYearId);

            var existingPersonenkonto = SesamDalService.PersonenkontoKrediFindByID(mandantePath.FullName, creditorId, false);
            // An unknown creditor yields null rather than an empty sequence, so callers can tell
            // "no such creditor" apart from "creditor without bank connections".
            if (null == existingPersonenkonto)
                return null;

            // Null entries and entries with a null or empty BankverbindungID are filtered out;
            // Cast throws if an element is not a BankverbindungKredi.
            var bankverbindungen = SesamDalService
                .BankverbindungKrediFindByCreditorID(mandantePath.FullName, creditorId)
                .Cast<BankverbindungKredi>()
                .Where(bk => !string.IsNullOrEmpty(bk?.BankverbindungID));

            // The Select is deferred, so each per-item BankFindByID call runs only when the caller
            // enumerates the result; a bank that is not found is replaced by an empty Bank
            // instance.
            return bankverbindungen.Select(bk => CreditorPaymentDetailMapper.ToCreditorPaymentDetail(bk, SesamDalService.BankFindByID(mandantePath.FullName, bk.BankId) ?? new Bank()));
        }

        public CreditorPaymentDetail GetByCreditorIdAndExternalDescription(string authId, string tenantId, string financialYearId, string externalDescription, int creditorId)
        {
            var mandantePath = CheckSage50UserSecurityAndLicense(authId, Permission.CreditorPaymentDetailReading, tenantId, financialYearId);

            // The explicit cast throws InvalidCastException if the DAL returns a connection of
            // another type; a null result passes through and leads to a null return.
            var bankverbindung = (BankverbindungKredi)SesamDalService.BankverbindungKrediFindByID(mandantePath.FullName, externalDescription, creditorId);

            CreditorPaymentDetail creditorPaymentDetail = null;

            if (null != bankverbindung)
            {
                // A connection without a BankId is mapped against an empty Bank instead of being
                // looked up.
                var bank = bankverbindung.BankId == null ? new Bank() : SesamDalService.BankFindByID(mandantePath.FullName, bankverbindung.BankId);
                creditorPaymentDetail = CreditorPaymentDetailMapper.ToCreditorPaymentDetail(bankverbindung, bank);
            }

            return creditorPaymentDetail;
        }

        public CreditorPaymentDetail GetById(string authId, string tenantId, string financialYearId, int creditorPaymentDetailId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<CreditorPaymentDetail> Create(string authId, string tenantId, string financialYearId, IEnumerable<CreditorPaymentDetail> creditorPaymentDetails)
        {
            // Input is checked before the permission check, so empty or null-containing requests
            // fail with a ValidationException without touching security or data.
            if (null == creditorPaymentDetails || creditorPaymentDetails.Count() == 0 || creditorPaymentDetails.Where(item => null == item).Any())
                throw new ValidationException("Missing creditor payment details data");

            var mandantePath = CheckSage50UserSecurityAndLicense(authId, Permission.CreditorPaymentDetailCreating, tenantId, financialYearId);

            var validator = new CreditorPaymentDetailValidator();
            // Each item is validated in sequence; the first invalid item throws and stops the
            // whole batch before anything is written.
            creditorPaymentDetails.ToList().ForEach(item => validator.ValidateAndThrow(item));

            // existingBanks is filled by the bank-existence check and reused below to attach bank
            // data to the created records.
            ValidateOnCreate(creditorPaymentDetails, mandantePath, out List<Bank> existingBanks);

            var creditorPaymentDetailsToCreate = creditorPaymentDetails
                .Select(c => CreditorPaymentDetailMapper.ToBankverbindungKredi(c))
                .ToList();

            // All mapped connections are passed to the DAL in one call after every validation has
            // passed.
            SesamDalService.BankverbindungKrediCreate(mandantePath.FullName, creditorPaymentDetailsToCreate);

            return ConvertToCreditorPaymentDetails(creditorPaymentDetailsToCreate, existingBanks);
        }

        public IEnumerable<CreditorPaymentDetail> Update(string authId, string tenantId, string financialYearId, IEnumerable<CreditorPaymentDetail> creditorPaymentDetails)
        {
            if (null == creditorPaymentDetails || creditorPaymentDetails.Count() == 0 || creditorPaymentDetails.Where(c => null == c).Any())
                throw new ValidationException("Missing creditor payment details data");

            var mandantePath = CheckSage50UserSecurityAndLicense(authId, Permission.CreditorPaymentDetailUpdating, tenantId, financialYearId);

            var validator = new CreditorPaymentDetailValidator();
            creditorPaymentDetails.ToList().ForEach(item => validator.ValidateAndThrow(item));

            // Besides the banks, this returns the stored connections of every creditor in the
            // request, which are the records that get updated.
            ValidateOnUpdate(creditorPaymentDetails, mandantePath, out List<Bank> existingBanks, out List<Bankverbindung> existingCreditorPaymentDetails);

            // Stored connections are matched to request items on the key ExternalDescription =
            // BankverbindungID and CreditorId = PkID; when several request items share a key,
            // First applies the earliest one's values.
            var creditorPaymentDetailsToUpdate = existingCreditorPaymentDetails.Where(
                    pk => creditorPaymentDetails.Any(
                        c => c.ExternalDescription == pk.BankverbindungID && c.CreditorId == pk.PkID))
                .Cast<BankverbindungKredi>()
                .Select(pk => CreditorPaymentDetailMapper.UpdateWith(pk, creditorPaymentDetails.First(c => c.ExternalDescription == pk.BankverbindungID && c.CreditorId == pk.PkID)))
                .ToList();

            SesamDalService.BankverbindungKrediUpdate(mandantePath.FullName, creditorPaymentDetailsToUpdate);

            return ConvertToCreditorPaymentDetails(creditorPaymentDetailsToUpdate, existingBanks);
        }

        private IEnumerable<CreditorPaymentDetail> ConvertToCreditorPaymentDetails(IEnumerable<Bankverbindung> bankverbindungen, List<Bank> banks)
        {
            // Bank data comes from the preloaded list matched on BankId, with an empty Bank when
            // nothing matches.
            return bankverbindungen.Cast<BankverbindungKredi>().Select(c => CreditorPaymentDetailMapper.ToCreditorPaymentDetail(c, banks.FirstOrDefault((Bank b) => b.BankId == c.BankId) ?? new Bank()));
        }

        private bool HasNonExistingBanks(IEnumerable<string> bankIds, DirectoryInfo mandantePath, out List<Bank> existingBanks)
        {
            // The ClearingNumber values from the request serve as bank IDs for this lookup.
            existingBanks = SesamDalService.BankFindByID(mandantePath.FullName, bankIds.ToList()).ToList();

            // The caller passes distinct IDs, so a shorter result means some bank is missing; for
            // example, IDs ["A","B"] with only "A" found gives 1 != 2, which is true.
            return existingBanks.Count() != bankIds.Count();
        }


        /// <summary>
        /// The checks run in a fixed order: duplicates within the request, unknown creditors, keys
        /// already stored, then unknown banks. existingBanks is assigned only when the method
        /// completes without throwing.
        /// </summary>
        private void ValidateOnCreate(IEnumerable<CreditorPaymentDetail> creditorPaymentDetails, DirectoryInfo mandantePath, out List<Bank> existingBanks)
        {
            if (HasDuplicates(creditorPaymentDetails))
            {
                throw new ValidationException("Duplicate data is not allowed on creation. You have sent items with the same creditor ID and external description.");
            }

            var creditorIds = creditorPaymentDetails.Select(c => c.CreditorId).Distinct().ToList();

            if (HasNonExistingCreditors(creditorIds, mandantePath))
                throw new ValidationException("Missing one or more creditors");

            // Loads every stored connection of the involved creditors, so the key clash below is
            // checked in memory.
            var creditorPaymentDetailPks = SesamDalService.BankverbindungKrediFindByPkID(mandantePath.FullName, creditorIds).ToList();

            if (HasExistingCreditorPaymentDetails(creditorPaymentDetails, creditorPaymentDetailPks))
                throw new ValidationException("Contains creditor ID and external description of existing creditor payment details");

            var bankIds = creditorPaymentDetails.Select(c => c.ClearingNumber).Distinct().ToList();

            if (HasNonExistingBanks(bankIds, mandantePath, out existingBanks))
                throw new ValidationException("Contains non-existing banks");
        }

        private bool HasExistingCreditorPaymentDetails(IEnumerable<CreditorPaymentDetail> creditorPaymentDetails, List<Bankverbindung> existingBankverbindungen)
        {
            return creditorPaymentDetails.Any(c => existingBankverbindungen
                .Exists(pk => c.ExternalDescription == pk.BankverbindungID && c.CreditorId == pk.PkID));
        }

        private bool HasNonExistingCreditors(List<int> personenkontoIds, DirectoryInfo mandantePath)
        {
            var existingPersonenkontos = SesamDalService.PersonenkontoKrediFindByID(mandantePath.FullName, personenkontoIds, false);
            // The IDs are distinct, so a count mismatch means at least one creditor is missing;
            // for example, [1,2,3] with two found gives 3 != 2.
            return personenkontoIds.Count() != existingPersonenkontos.Count();
        }

        private bool HasDuplicates(IEnumerable<CreditorPaymentDetail> creditorPaymentDetails)
        {
            // Items are grouped by the key of creditor ID and external description; for example,
            // (5,"A"), (5,"A"), (5,"B") give 3 items but 2 groups, so a duplicate is reported.
            var creditorPaymentDetailsGroupedByPk = creditorPaymentDetails.GroupBy(c => new { c.CreditorId, c.ExternalDescription });
            return creditorPaymentDetails.Count() != creditorPaymentDetailsGroupedByPk.Count();
        }

        private bool HasAllExistingCreditorPaymentDetails(IEnumerable<CreditorPaymentDetail> creditorPaymentDetails, List<Bankverbindung> existingBankverbindungen)
        {
            // Every request item must match a stored connection on the same key that Update later
            // uses to select the records.
            return creditorPaymentDetails.All(c => existingBankverbindungen
                .Exists(pk => c.ExternalDescription == pk.BankverbindungID && c.CreditorId == pk.PkID));
        }

        private bool HasNonAllowedDefaultChange(IEnumerable<CreditorPaymentDetail> creditorPaymentDetails, List<Bankverbindung> existingBankverbindungen)
        {
            // Flags a request item whose IsDefault is false while its stored connection has
            // IstStandardBankverbindung set.
            return creditorPaymentDetails.Any(c => existingBankverbindungen
                .Exists(pk => (!c.IsDefault) && pk.IstStandardBankverbindung && c.ExternalDescription == pk.BankverbindungID && c.CreditorId == pk.PkID));
        }

        private void ValidateOnUpdate(IEnumerable<CreditorPaymentDetail> creditorPaymentDetails, DirectoryInfo mandantePath, out List<Bank> existingBanks,
            out List<Bankverbindung> existingBankverbindungen)
        {
            // Update accepts duplicate keys in the request, since no duplicate check runs here.
            var creditorIds = creditorPaymentDetails.Select(c => c.CreditorId).Distinct().ToList();
            if (HasNonExistingCreditors(creditorIds, mandantePath))
                throw new ValidationException("Missing one or more creditors");

            // This list is returned through the out parameter and is the source from which Update
            // selects the records to modify.
            existingBankverbindungen = SesamDalService.BankverbindungKrediFindByPkID(mandantePath.FullName, creditorIds).ToList();

            if (!HasAllExistingCreditorPaymentDetails(creditorPaymentDetails, existingBankverbindungen))
                throw new ValidationException("Contains external description of non-existing creditor payment details");

            if (HasNonAllowedDefaultChange(creditorPaymentDetails, existingBankverbindungen))
                throw new ValidationException("If you change the IsDefault flag, you can only set it to false");

            var bankIds = creditorPaymentDetails.Select(c => c.ClearingNumber).Distinct().ToList();

            if (HasNonExistingBanks(bankIds, mandantePath, out existingBanks))
                throw new ValidationException("Contains non-existing banks");
        }
    }
}
