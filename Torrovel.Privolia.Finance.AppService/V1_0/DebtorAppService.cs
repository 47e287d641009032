using System.IO;
using Cytarel.Core.WebApi.AppServices.Finance.V1_0;
using Torrovel.Privolia.Shared;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using FluentValidation;
using System.Linq;
using System.Collections.Generic;
using Sesam.Business.Domain;
using Torrovel.Privolia.Finance.AppService.V1_0.Mapper;
using Torrovel.Privolia.Finance.AppService.V1_0.Validator;
using Torrovel.Privolia.Common.AppService.V1_0.Mapper;

namespace Torrovel.Privolia.Finance.AppService.V1_0
{
    public class DebtorAppService : AppServiceBase, IDebtorAppService
    {
        /// <summary>
        /// Standard constructor that uses <see cref="TenantConfigurationFactoryRegistry.TenantConfigurationFactory"/>
        /// to initialize this service.
        /// </summary>
        public DebtorAppService()
            : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
        {
        }

        /// <summary>
        /// Constructor for testing purposes that uses passed parameters
        /// to initialize this service.
        /// </summary>
        /// <param name="sesamDalService">The sesam dal service to use.</param>
        /// <param name="sage50Service">The privolia service to use.</param>
        /// <param name="tenantConfigurationFactory">The tenant configuration factory to use.</param>
        public DebtorAppService(ISesamDalService sesamDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory)
            : base(sesamDalService, sage50Service, tenantConfigurationFactory)
        {
        }

        /// <summary>
        /// Gets all items with optional start index and limit value. The response
        /// contains max limit items. The response is sorted ascending by item id.
        /// </summary>
        /// <param name="authId">Authentication token of logged in user. The user gets
        /// generated token via login api.</param>
        /// <param name="tenantId">Tenant id of the requested binary table.</param>
        /// <param name="financialYearId">Financial year id of database to read from.</param>
        /// <param name="limit">Maximum number of documents to fetch
        /// (defaults to 100000).</param>
        /// <param name="offset">Index of the starting object i.e. starting index
        /// (defaults to 0).</param>
        /// <param name="orderBy">The column to sort the result by.</param>
        /// <param name="includeSubresource">Automatically queries and attaches collection- or
        /// single-subresources (joins) to a collection of entities.</param>
        /// <returns>List of items</returns>
        public IEnumerable<Debtor> GetAll(string authId, string tenantId, string financialYearId, int limit, int offset, string orderBy, bool includeSubresource = false)
        {
            // The rights and licence check also gives the company data directory. Every data call
            // that follows uses its full path.
            DirectoryInfo mandantePath = CheckSage50UserSecurityAndLicense(authId, Permission.DebtorReading, tenantId, financialYearId);

            // The orderBy value is turned into a storage column name before the query. The list is
            // filled eagerly, so the read finishes inside this call.
            return SesamDalService.PersonenkontoDebiFindAll(mandantePath.FullName, limit, offset, DebtorMapper.ToColumnName(orderBy), includeSubresource)
                .Select(personenkonto => DebtorMapper.ToDebtor(personenkonto)).ToList();
        }

        /// <summary>
        /// Gets a specific debtor.
        /// </summary>
        /// <param name="authId">Authentication token of logged in user. The user gets
        /// generated token via login api.</param>
        /// <param name="tenantId">Tenant id of the requested binary table.</param>
        /// <param name="financialYearId">Financial year id of database to read from.</param>
        /// <param name="debtorId">The debtor id to query.</param>
        /// <param name="includeSubresource">Automatically queries and attaches collection- or
        /// single-subresources (joins) to a collection of entities.</param>
        /// <returns>A single item or null, if not found.</returns>
        public IEnumerable<Debtor> GetById(string authId, string tenantId, string financialYearId, int debtorId, bool includeSubresource = false)
        {
            DirectoryInfo mandantePath = CheckSage50UserSecurityAndLicense(authId, Permission.DebtorReading, tenantId, financialYearId);

            Personenkonto debtor = SesamDalService.PersonenkontoDebiFindByID(mandantePath.FullName, debtorId, includeSubresource);
            if (debtor == null)
            {
                // No match returns null rather than an empty list.
                return null;
            }

            return new List<Debtor> { DebtorMapper.ToDebtor(debtor) };
        }

        /// <summary>
        /// Gets a specific debtor.
        /// </summary>
        /// <param name="authId">Authentication token of logged in user. The user gets
        /// generated token via login api.</param>
        /// <param name="tenantId">Tenant id of the requested binary table.</param>
        /// <param name="financialYearId">Financial year id of database to read from.</param>
        /// <param name="debtorId">The debtor id to query.</param>
        /// <param name="currencyId">The currency id of the debtor.</param>
        /// <param name="includeSubresource">Automatically queries and attaches collection- or
        /// single-subresources (joins) to a collection of entities.</param>
        /// <returns>A single item or null, if not found.</returns>
        public Debtor GetByIdAndCurrencyId(string authId, string tenantId, string financialYearId, int debtorId, string currencyId, bool includeSubresource = false)
        {
            DirectoryInfo mandantePath = CheckSage50UserSecurityAndLicense(authId, Permission.DebtorReading, tenantId, financialYearId);

            Personenkonto debtor = SesamDalService.PersonenkontoDebiFindByID(mandantePath.FullName, debtorId, includeSubresource);
            if (debtor == null)
            {
                return null;
            }

            // With no currency given, only a debtor whose account has no foreign-currency code
            // matches. With a currency given, it must equal the account's code exactly, and the
            // comparison is case-sensitive. A missing FibuKonto never matches a non-empty
            // currencyId.
            if (string.IsNullOrEmpty(currencyId))
            {
                if (!string.IsNullOrEmpty(debtor.FibuKonto?.FremdwaehrungKuerzel))
                {
                    return null;
                }
            }
            else if (!currencyId.Equals(debtor.FibuKonto?.FremdwaehrungKuerzel))
            {
                return null;
            }

            return DebtorMapper.ToDebtor(debtor);
        }

        /// <summary>
        /// Create a new list of debtors.
        /// </summary>
        /// <param name="authId">Authentication token of logged in user. The user gets
        /// generated token via login api.</param>
        /// <param name="tenantId">Tenant id of the requested binary table.</param>
        /// <param name="financialYearId">Financial year id of database to read from.</param>
        /// <param name="debtors">The list of debtors to create</param>
        /// <returns>The created debtors.</returns>
        public IEnumerable<Debtor> Create(string authId, string tenantId, string financialYearId, IEnumerable<Debtor> debtors)
        {
            // The check runs before any rights check. An empty list, a null list, or any null
            // element is rejected.
            if (debtors == null || debtors.Count() == 0 || debtors.Where(item => item == null).Any())
            {
                throw new ValidationException("Missing debtors");
            }

            DirectoryInfo mandantePath = CheckSage50UserSecurityAndLicense(authId, Permission.DebtorCreating, tenantId, financialYearId);

            DebtorValidator validator = new DebtorValidator();
            // Each debtor is validated on its own field rules first. The first invalid item
            // throws, and nothing is written.
            debtors.ToList().ForEach(item => validator.ValidateAndThrow(item));

            Validate(mandantePath.FullName, debtors, out IEnumerable<Adresse> addresses, out IEnumerable<Konto> accounts);

            // ToDictionary throws on duplicate keys. The lookups are made from distinct ids, so
            // each address and account is expected to appear only once.
            Dictionary<string, Adresse> addressDictionary = addresses.ToDictionary(item => item.AdresseID, item => item);

            var defaultCurrency = SesamDalService.ReadMandateCurrency(mandantePath.FullName)?.Wert;

            // Linked ledger accounts with no foreign-currency code are given the company currency
            // from the setting. If that setting is missing, the code stays null. Only these
            // in-memory Konto objects are changed, and their currency then goes to each debtor's
            // CurrencyId.
            accounts.Where(item => string.IsNullOrEmpty(item.FremdwaehrungKuerzel))
                .ToList()
                .ForEach(item => item.FremdwaehrungKuerzel = defaultCurrency);

            Dictionary<string, Konto> accountDictionary = accounts.ToDictionary(item => item.KontoID, item => item);

            debtors.ToList().ForEach(item =>
            {
                // Indexing cannot miss here, because Validate has already confirmed that every
                // AddressId and AccountId was found.
                item.Address = AddressMapper.ToAddress(addressDictionary[item.AddressId]);
                item.CurrencyId = accountDictionary[item.AccountId].FremdwaehrungKuerzel;
            });

            // The setting object is also passed to PersonenkontoDebiCreate together with the new
            // accounts.
            Einstellung lastIdSetting = SesamDalService.ReadLastIdDebtorSetting(mandantePath.FullName);

            // GenerateIds assigns ids on the same Debtor objects that are returned to the caller,
            // so it must run before ToPersonenkonto copies them into the records to be stored.
            GenerateIds(lastIdSetting, debtors);

            List<PersonenkontoDebi> personenkonten = debtors.Select(item => DebtorMapper.ToPersonenkonto(item)).ToList();

            // Contact types are tried in a fixed order: Person, then Zahlschluessel, then Adresse,
            // then ABC, and the first hit wins. The contact person is set only when the contact
            // has a first or last name. Example: Vorname "Anna" with empty Name gives "Anna",
            // because Trim drops the trailing space.
            foreach (PersonenkontoDebi personenkonto in personenkonten)
            {
                Kontakt kontakt = SesamDalService.KontaktFindByID(mandantePath.FullName, personenkonto.AdresseID, KontaktTyp.Person);
                if (kontakt == null)
                    kontakt = SesamDalService.KontaktFindByID(mandantePath.FullName, personenkonto.AdresseID, KontaktTyp.Zahlschluessel);
                if (kontakt == null)
                    kontakt = SesamDalService.KontaktFindByID(mandantePath.FullName, personenkonto.AdresseID, KontaktTyp.Adresse);
                if (kontakt == null)
                    kontakt = SesamDalService.KontaktFindByID(mandantePath.FullName, personenkonto.AdresseID, KontaktTyp.ABC);

                if (kontakt != null)
                {
                    if (!string.IsNullOrWhiteSpace(kontakt.Name) || !string.IsNullOrWhiteSpace(kontakt.Vorname))
                    {
                        // The contact name is written both to the property and to the raw
                        // m_KontaktPer field.
                        personenkonto["m_KontaktPer"] = personenkonto.Kontaktperson = (kontakt.Vorname + " " + kontakt.Name).Trim();
                    }
                }
            }

            SesamDalService.PersonenkontoDebiCreate(mandantePath.FullName, personenkonten, lastIdSetting);

            return debtors;
        }

        /// <summary>
        /// Update a list of debtors.
        /// </summary>
        /// <param name="authId">Authentication token of logged in user. The user gets
        /// generated token via login api.</param>
        /// <param name="tenantId">Tenant id of the requested binary table.</param>
        /// <param name="financialYearId">Financial year id of database to read from.</param>
        /// <param name="debtors">The list of debtors to update</param>
        /// <returns>The created debtors.</returns>
        public IEnumerable<Debtor> Update(string authId, string tenantId, string financialYearId, IEnumerable<Debtor> debtors)
        {
            if (debtors == null || debtors.Count() == 0 || debtors.Where(item => item == null).Any())
            {
                throw new ValidationException("Missing debtors");
            }

            DirectoryInfo mandantePath = CheckSage50UserSecurityAndLicense(authId, Permission.DebtorUpdating, tenantId, financialYearId);

            DebtorValidator validator = new DebtorValidator();
            debtors.ToList().ForEach(item => validator.ValidateAndThrow(item));

            Validate(mandantePath.FullName, debtors, out IEnumerable<Adresse> addresses, out IEnumerable<Konto> accounts);

            Dictionary<string, Adresse> addressDictionary = addresses.ToDictionary(item => item.AdresseID, item => item);

            var defaultCurrency = SesamDalService.ReadMandateCurrency(mandantePath.FullName)?.Wert;

            accounts.Where(item => string.IsNullOrEmpty(item.FremdwaehrungKuerzel))
                .ToList()
                .ForEach(item => item.FremdwaehrungKuerzel = defaultCurrency);

            Dictionary<string, Konto> accountDictionary = accounts.ToDictionary(item => item.KontoID, item => item);

            debtors.ToList().ForEach(item =>
            {
                item.Address = AddressMapper.ToAddress(addressDictionary[item.AddressId]);
                item.CurrencyId = accountDictionary[item.AccountId].FremdwaehrungKuerzel;
            });

            List<PersonenkontoDebi> personenkonten = debtors.Select(item => DebtorMapper.ToPersonenkonto(item)).ToList();

            // One batch lookup for all updated records, without subresources. Each stored record
            // is then matched to its update by PkID.
            IEnumerable<Personenkonto> dbPersonenkonten = SesamDalService.PersonenkontoDebiFindByID(mandantePath.FullName, personenkonten.Select(o => o.PkID), false);

            foreach (PersonenkontoDebi personenkonto in personenkonten)
            {
                Personenkonto pk = dbPersonenkonten.FirstOrDefault(o => o.PkID == personenkonto.PkID);

                // The stored second contact person is copied into both contact fields, and the
                // stored second code into both code fields. The request values for these fields
                // are overwritten. If no stored record matches, they become empty strings.
                personenkonto["m_KontaktPer"] = pk?["m_KontaktPer2"] ?? string.Empty;
                personenkonto["m_KontaktPer2"] = pk?["m_KontaktPer2"] ?? string.Empty;
                personenkonto["m_KontaktTel"] = pk?["m_KontaktTel"] ?? string.Empty;
                personenkonto["m_BankNr"] = pk?["m_BankNr"] ?? string.Empty;
                personenkonto["m_Code"] = pk?["m_Code2"] ?? string.Empty;
                personenkonto["m_Code2"] = pk?["m_Code2"] ?? string.Empty;
                // RecordId and Revision come from the stored record, so the update targets the row
                // as it is currently stored. The mapped values are kept only when no stored record
                // matches the PkID.
                personenkonto.RecordId = pk?.RecordId ?? personenkonto.RecordId;
                personenkonto.Revision = pk?.Revision ?? personenkonto.Revision;
            }

            SesamDalService.PersonenkontoDebiUpdate(mandantePath.FullName, personenkonten);

            return debtors;
        }

        /// <summary>
        /// Validates a list of debtors.
        /// </summary>
        /// <param name="mandantePath">The mandants path.</param>
        /// <param name="debtors">The list of debtors to update</param>
        /// <param name="addresses">The addresses referenced by <paramref name="debtors"/>.</param>
        /// <param name="accounts">The accounts references by <paramref name="debtors"/>.</param>
        private void Validate(string mandantePath, IEnumerable<Debtor> debtors, out IEnumerable<Adresse> addresses, out IEnumerable<Konto> accounts)
        {
            // Read addresses referenced
            var addressIds = debtors.Select(item => item.AddressId).Distinct().ToList();

            var accountIds = debtors.Select(item => item.AccountId).Distinct().ToList();

            var paymentTermIds = debtors.Select(item => item.PaymentTermId).Distinct().ToList();

            // An empty revenue account is optional and is left out of the check. The same goes for
            // a reminder id of 0 or below.
            var revenueAccountIds = debtors.Select(item => item.RevenueAccountId).Where(item => !string.IsNullOrEmpty(item)).Distinct().ToList();

            var reminderIds = debtors.Select(item => item.ReminderId).Where(item => item > 0).Distinct().ToList();

            addresses = SesamDalService.AdresseFindByID(mandantePath, addressIds);

            // Each list is checked by comparing the count found with the count of distinct ids
            // requested. This assumes the lookup returns one row per id.
            if (addresses.Count() != addressIds.Count())
            {
                throw new ValidationException("Missing one or more addresses");
            }

            accounts = SesamDalService.KontoFindByID(mandantePath, accountIds);

            if (accounts.Count() != accountIds.Count())
            {
                throw new ValidationException("Missing one or more accounts");
            }

            // Every linked account must be a Sachkonto. Any other KontoTyp rejects the whole
            // batch.
            if (accounts.Any(item => item.KontoTyp != KontoTyp.Sachkonto))
            {
                throw new ValidationException("One or more accounts are not valid to create debtors");
            }

            if (revenueAccountIds.Count() > 0)
            {
                if (SesamDalService.KontoFindByID(mandantePath, revenueAccountIds).Count() != revenueAccountIds.Count())
                {
                    throw new ValidationException("Missing one or more revenue accounts");
                }
            }

            IEnumerable<Zahlungsbedingung> paymentTerms = SesamDalService.ZahlungsbedingungFindByID(mandantePath, paymentTermIds);
            if (paymentTerms.Count() != paymentTermIds.Count())
            {
                throw new ValidationException("Missing one or more payment terms");
            }

            // The reminders are read from the dunning tool settings, flattened, and then checked
            // for membership, because there is no lookup by id.
            IEnumerable<int> foundReminderIds = SesamDalService.MahnToolFindAll(mandantePath).SelectMany(item => ReminderMapper.ToReminder(item)).Select(reminder => reminder.ReminderId);

            if(!reminderIds.All(reminderId => foundReminderIds.Contains(reminderId)))
            {
                throw new ValidationException("Missing one or more reminders");
            }
        }

        /// <summary>
        /// Generates Ids for the debtors.
        /// </summary>
        /// <param name="lastIdSetting">The last id setting database object.</param>
        /// <param name="debtors">The debtors to validate and to create</param>
        private void GenerateIds(Einstellung lastIdSetting, IEnumerable<Debtor> debtors)
        {
            string lastIdStr = lastIdSetting?.Wert;
            // A missing setting or an empty value starts numbering at 0, so the first generated id
            // is 1. A non-numeric value makes int.Parse throw before anything is written.
            int lastId = string.IsNullOrEmpty(lastIdStr) ? 0 : int.Parse(lastIdStr);

            // Auflösung der IDs
            // Wenn keine ID angegeben wird, dann die letzte ID + 1 verwenden
            // Wird eine ID angegeben, dann diese nehmen und letzte id auf diese stellen, wenn sie grösser ist
            debtors.ToList().ForEach(item =>
            {
                if (item.DebtorId == 0)
                {
                    item.DebtorId = ++lastId;
                }
                else
                {
                    lastId = Math.Max(lastId, item.DebtorId);
                }
            });
        }
    }
}
