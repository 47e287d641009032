/*
 * Exposes creditor read, create and update operations over the Sesam data layer, each of which
 * first checks the caller's permission for the given tenant and financial year and then works with
 * the returned mandate's FullName. Reads map stored Personenkonto records to Creditor DTOs, and
 * GetByIdAndCurrencyId adds a currency filter. Create and Update share one sequence: reject a
 * null, empty or null-containing input, validate every item, check that referenced addresses,
 * accounts, expense accounts and payment terms exist, fill in Address and CurrencyId on the
 * caller's objects, map to Personenkonto and fill contact fields. Only then do they write. Create
 * also numbers creditors that arrive with id 0, continuing from the stored last id setting.
 */
using FluentValidation;
using Cytarel.Core.WebApi.AppServices.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Torrovel.Privolia.Finance.AppService.V1_0.Mapper;
using Torrovel.Privolia.Finance.AppService.V1_0.Validator;
using Sesam.Business.Domain;
using Torrovel.Privolia.Common.AppService.V1_0.Mapper;
using Torrovel.Privolia.Shared;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;

namespace Torrovel.Privolia.Finance.AppService.V1_0;

public class CreditorAppService : AppServiceBase, ICreditorAppService
{
    /// <summary>
    /// Parameterless constructor that takes its tenant configuration factory from the static
    /// registry; the services it uses come from the base class.
    /// </summary>
    public CreditorAppService() : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory) { }

    /// <summary>
    /// Constructor for supplying the data layer, Sage 50 service and tenant configuration factory
    /// directly, for example in tests.
    /// </summary>
    public CreditorAppService(
        ISesamDalService sesamDalService,
        ISage50Service sage50Service,
        ITenantConfigurationFactory tenantConfigurationFactory)
        : base(sesamDalService, sage50Service, tenantConfigurationFactory) { }

    public IEnumerable<Creditor> GetAll(string authId, string tenantId, string financialYearId, int limit, int offset, string orderBy, bool includeSubresource = false)
    {
        var currentMandate = CheckSage50UserSecurityAndLicense(authId, Permission.CreditorReading, tenantId, financialYearId);

        // Paging and sorting are done by the data layer; orderBy is translated to a storage column
        // name by CreditorMapper before the query.
        return SesamDalService.PersonenkontoKrediFindAll(currentMandate.FullName, limit, offset, CreditorMapper.ToColumnName(orderBy), includeSubresource)
            .Select(personenkonto => CreditorMapper.ToCreditor(personenkonto))
            .ToList();
    }

    public IEnumerable<Creditor> GetById(string authId, string tenantId, string financialYearId, int creditorId, bool includeSubresource = false)
    {
        var currentMandate = CheckSage50UserSecurityAndLicense(authId, Permission.CreditorReading, tenantId, financialYearId);

        var personenkonto = SesamDalService.PersonenkontoKrediFindByID(currentMandate.FullName, creditorId, includeSubresource);
        if (personenkonto == null)
        {
            // Returns null rather than an empty list when the id is not found, so callers can tell
            // a missing creditor from an empty result.
            return null;
        }

        return new List<Creditor> { CreditorMapper.ToCreditor(personenkonto) };
    }

    public Creditor GetByIdAndCurrencyId(string authId, string tenantId, string financialYearId, int creditorId, string currencyId, bool includeSubresource = false)
    {
        var currentMandate = CheckSage50UserSecurityAndLicense(
            authId, Permission.CreditorReading, tenantId, financialYearId);

        var personenkonto = SesamDalService.PersonenkontoKrediFindByID(currentMandate.FullName, creditorId, includeSubresource);
        if (personenkonto == null)
        {
            return null;
        }

        // An empty currencyId matches only creditors whose ledger account has no foreign currency
        // code; a missing FibuKonto also counts as no code.
        if (string.IsNullOrEmpty(currencyId))
        {
            if (!string.IsNullOrEmpty(personenkonto.FibuKonto?.FremdwaehrungKuerzel))
            {
                return null;
            }
        }
        else if (!currencyId.Equals(personenkonto.FibuKonto?.FremdwaehrungKuerzel))
        {
            return null;
        }

        return CreditorMapper.ToCreditor(personenkonto);
    }

    public IEnumerable<Creditor> Create(string authId, string tenantId, string financialYearId, IEnumerable<Creditor> creditors)
    {
        // Runs before the permission check, so malformed input is rejected without touching the
        // mandate.
        if (creditors == null || creditors.Count() == 0 || creditors.Where(item => item == null).Any())
        {
            throw new ValidationException("Missing creditors");
        }

        var currentMandate = CheckSage50UserSecurityAndLicense(authId, Permission.CreditorCreating, tenantId, financialYearId);
        var validator = new CreditorValidator();
        // Every creditor is validated before any lookup or write, and the first invalid one
        // throws, so a batch is never partly created.
        creditors.ToList().ForEach(item => validator.ValidateAndThrow(item));

        // Ids are made distinct before lookup so that several creditors sharing one address,
        // account or payment term do not make the count comparisons below fail.
        var addressIds = creditors.Select(item => item.AddressId).Distinct().ToList();
        var accountIds = creditors.Select(item => item.AccountId).Distinct().ToList();
        var paymentTermId = creditors.Select(item => item.PaymentTermId).Distinct().ToList();
        // Expense accounts are optional: empty values are dropped, and the existence check runs
        // only when at least one remains.
        var expenseAccountId = creditors.Select(item => item.ExpenseAccountId).Where(item => !string.IsNullOrEmpty(item)).Distinct().ToList();

        var addresses = SesamDalService.AdresseFindByID(currentMandate.FullName, addressIds);
        if (addresses.Count() != addressIds.Count())
        {
            throw new ValidationException("Missing one or more addresses");
        }

        var accounts = SesamDalService.KontoFindByID(currentMandate.FullName, accountIds);
        if (accounts.Count() != accountIds.Count())
        {
            throw new ValidationException("Missing one or more accounts");
        }

        // Every main account must be of type Sachkonto; expense accounts are only checked for
        // existence.
        if (accounts.Any(item => item.KontoTyp != KontoTyp.Sachkonto))
        {
            throw new ValidationException("One or more accounts are not valid to create creditors");
        }

        if (expenseAccountId.Count() > 0 && SesamDalService.KontoFindByID(currentMandate.FullName, expenseAccountId).Count() != expenseAccountId.Count())
        {
            throw new ValidationException("Missing one or more expense accounts");
        }

        var paymentTerms = SesamDalService.ZahlungsbedingungFindByID(currentMandate.FullName, paymentTermId);
        if (paymentTerms.Count() != paymentTermId.Count())
        {
            throw new ValidationException("Missing one or more payment terms");
        }

        var addressDictionary = addresses.ToDictionary(item => item.AdresseID, item => item);
        var defaultCurrency = SesamDalService.ReadMandateCurrency(currentMandate.FullName)?.Wert;
        // Accounts without a foreign currency code get the mandate currency, so every creditor
        // below receives a CurrencyId, null only if the mandate setting is missing.
        accounts.Where(item => string.IsNullOrEmpty(item.FremdwaehrungKuerzel)).ToList().ForEach(item => item.FremdwaehrungKuerzel = defaultCurrency);

        var accountDictionary = accounts.ToDictionary(item => item.KontoID, item => item);

        // Fills Address and CurrencyId on the caller's own Creditor objects, which are what the
        // method returns after the write.
        creditors.ToList().ForEach(item =>
        {
            item.Address = AddressMapper.ToAddress(addressDictionary[item.AddressId]);
            item.CurrencyId = accountDictionary[item.AccountId].FremdwaehrungKuerzel;
        });

        var lastIdSetting = SesamDalService.ReadLastIdCreditorSetting(currentMandate.FullName);
        // Must run before mapping to Personenkonto so that the generated ids are carried into the
        // records to be created.
        GenerateIds(lastIdSetting, creditors);

        var personenkontoKreditoren = creditors.Select(item => CreditorMapper.ToPersonenkonto(item)).ToList();

        // Fehlt noch die Kontktdaten von Adresse, solange nicht in der Anpassung von Sesam wird dies hier gemacht
        foreach (var personenKonto in personenkontoKreditoren)
        {
            // The contact person is taken from the first contact found for the address, trying
            // type Allgemein, then Lieferant, then Kreditoren, then Debitoren.
            var adresseKontakt = SesamDalService.KontaktFindByID(currentMandate.FullName, personenKonto.AdresseID, KontaktTyp.Allgemein);
            if (adresseKontakt == null)
            {
                adresseKontakt = SesamDalService.KontaktFindByID(currentMandate.FullName, personenKonto.AdresseID, KontaktTyp.Lieferant);
            }

            if (adresseKontakt == null)
            {
                adresseKontakt = SesamDalService.KontaktFindByID(currentMandate.FullName, personenKonto.AdresseID, KontaktTyp.Kreditoren);
            }

            if (adresseKontakt == null)
            {
                adresseKontakt = SesamDalService.KontaktFindByID(currentMandate.FullName, personenKonto.AdresseID, KontaktTyp.Debitoren);
            }

            if (adresseKontakt != null)
            {
                // A contact whose first name and name are both blank leaves the contact person
                // unset.
                if (!string.IsNullOrWhiteSpace(adresseKontakt.Name) || !string.IsNullOrWhiteSpace(adresseKontakt.Vorname))
                {
                    // The first name and name are joined and trimmed, so an empty first name and
                    // name "Muster" give "Muster". The value goes both into the m_KontaktPer field
                    // and the Kontaktperson property.
                    personenKonto["m_KontaktPer"] = personenKonto.Kontaktperson = $"{adresseKontakt.Vorname} {adresseKontakt.Name}".Trim();
                }
            }
        }

        // The same last id setting read before numbering is passed on with the new records.
        SesamDalService.PersonenkontoKrediCreate(currentMandate.FullName, personenkontoKreditoren, lastIdSetting);

        // Write back created data
        return creditors;
    }

    /// <summary>
    /// Follows the same checks and enrichment as Create, but it does not generate ids and carries
    /// stored values over from the existing records.
    /// </summary>
    public IEnumerable<Creditor> Update(string authId, string tenantId, string financialYearId, IEnumerable<Creditor> creditors)
    {
        if (creditors == null || creditors.Count() == 0 || creditors.Where(item => item == null).Any())
        {
            throw new ValidationException("Missing creditors");
        }

        var currentMandate = CheckSage50UserSecurityAndLicense(authId, Permission.CreditorUpdating, tenantId, financialYearId);
        var validator = new CreditorValidator();
        creditors.ToList().ForEach(item => validator.ValidateAndThrow(item));

        var addressIds = creditors.Select(item => item.AddressId).Distinct().ToList();
        var accountIds = creditors.Select(item => item.AccountId).Distinct().ToList();
        var paymentTermId = creditors.Select(item => item.PaymentTermId).Distinct().ToList();
        var expenseAccountId = creditors.Select(item => item.ExpenseAccountId).Where(item => !string.IsNullOrEmpty(item)).Distinct().ToList();

        var addresses = SesamDalService.AdresseFindByID(currentMandate.FullName, addressIds);
        if (addresses.Count() != addressIds.Count())
        {
            throw new ValidationException("Missing one or more addresses");
        }

        var accounts = SesamDalService.KontoFindByID(currentMandate.FullName, accountIds);
        if (accounts.Count() != accountIds.Count())
        {
            throw new ValidationException("Missing one or more accounts");
        }

        if (accounts.Any(item => item.KontoTyp != KontoTyp.Sachkonto))
        {
            throw new ValidationException("One or more accounts are not valid to update creditors");
        }

        if (expenseAccountId.Count() > 0 && SesamDalService.KontoFindByID(currentMandate.FullName, expenseAccountId).Count() != expenseAccountId.Count())
        {
            throw new ValidationException("Missing one or more expense accounts");
        }

        var paymentTerms = SesamDalService.ZahlungsbedingungFindByID(currentMandate.FullName, paymentTermId);
        if (paymentTerms.Count() != paymentTermId.Count())
        {
            throw new ValidationException("Missing one or more payment terms");
        }

        var addressDictionary = addresses.ToDictionary(item => item.AdresseID, item => item);
        var defaultCurrency = SesamDalService.ReadMandateCurrency(currentMandate.FullName)?.Wert;
        accounts.Where(item => string.IsNullOrEmpty(item.FremdwaehrungKuerzel)).ToList().ForEach(item => item.FremdwaehrungKuerzel = defaultCurrency);

        var accountDictionary = accounts.ToDictionary(item => item.KontoID, item => item);

        creditors.ToList().ForEach(item =>
        {
            item.Address = AddressMapper.ToAddress(addressDictionary[item.AddressId]);
            item.CurrencyId = accountDictionary[item.AccountId].FremdwaehrungKuerzel;
        });

        var personenkontoKreditoren = creditors.Select(item => CreditorMapper.ToPersonenkonto(item)).ToList();

        // Loads the current stored records for all submitted PkIDs in one call, without
        // subresources, so that values the DTO does not hold can be copied back before the update.
        var existingPersonenkonto = SesamDalService.PersonenkontoKrediFindByID(currentMandate.FullName,
            personenkontoKreditoren.Select(o => o.PkID), false);


        // Fehlt noch die Kontktdaten von Adresse, solange nicht in der Anpassung von Sesam wird dies hier gemacht
        foreach (var konto in personenkontoKreditoren)
        {
            // A creditor without a stored match gets empty strings for the copied fields and keeps
            // its mapped RecordId and Revision.
            var pkexisting = existingPersonenkonto.FirstOrDefault(o => o.PkID == konto.PkID);

            konto["m_KontaktPer"] = pkexisting?["m_KontaktPer2"] ?? string.Empty;
            konto["m_KontaktPer2"] = pkexisting?["m_KontaktPer2"] ?? string.Empty;
            konto["m_KontaktTel"] = pkexisting?["m_KontaktTel"] ?? string.Empty;
            konto["m_BankNr"] = pkexisting?["m_BankNr"] ?? string.Empty;
            konto["m_Code"] = pkexisting?["m_Code2"] ?? string.Empty;
            konto["m_Code2"] = pkexisting?["m_Code2"] ?? string.Empty;
            // RecordId and Revision are taken from the stored record when present, so the update
            // refers to the existing row and its current revision.
            konto.RecordId = pkexisting?.RecordId ?? konto.RecordId;
            konto.Revision = pkexisting?.Revision ?? konto.Revision;
        }

        // All records are written in one call after the loop has set their preserved fields.
        SesamDalService.PersonenkontoKrediUpdate(currentMandate.FullName, personenkontoKreditoren);

        // Write back created data
        return creditors;
    }

    /// <summary>
    /// Assigns ids in input order to creditors whose CreditorId is 0, counting up from the last id
    /// stored in the mandate settings.
    /// </summary>
    private void GenerateIds(Einstellung lastIdSetting, IEnumerable<Creditor> creditors)
    {
        // Write back generated data
        var lastIdValue = lastIdSetting?.Wert;
        // A missing setting or an empty value starts numbering at 0, so the first new creditor
        // gets 1; a non-numeric value makes int.Parse throw.
        var lastId = string.IsNullOrEmpty(lastIdValue) ? 0 : int.Parse(lastIdValue);
        creditors.ToList().ForEach(item =>
        {
            if (item.CreditorId == 0)
            {
                // Pre-increment means the stored value itself is never reused: a stored 10 gives
                // 11 for the first zero entry.
                item.CreditorId = ++lastId;
            }
            else
            {
                // A creditor that already has a higher number moves the counter to that number, so
                // later zero entries continue from it. With a stored 10 and input numbers 0, 50, 0,
                // the result is 11, 50, 51; a lower given number leaves the counter where it is.
                lastId = Math.Max(lastId, item.CreditorId);
            }
        });
    }
}
