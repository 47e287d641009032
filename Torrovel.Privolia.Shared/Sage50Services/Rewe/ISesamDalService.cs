/*
 * Declares the data-access contract for one mandant, and every member takes a mandant path as its
 * first argument. Each member reads or writes one kind of record: accounts, currencies, daily
 * rates, tax rates, vouchers, addresses, contacts, payment terms, bank details, open items or
 * mandant settings. Most record kinds come in Kredi and Debi pairs with matching signatures.
 * Writes take whole sequences and return nothing. The Personenkonto and OffenerPosten create
 * methods take an Einstellung, the type the ReadLastId readers return, so a caller reads such a
 * setting before creating.
 */
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Sesam.Business.Domain;
using System;
using System.Collections.Generic;

namespace Torrovel.Privolia.Shared.Sage50Services.Rewe
{
    public interface ISesamDalService
    {
        /// <summary>
        /// Returns an Einstellung, the type PersonenkontoKrediCreate takes as its lastIdSetting;
        /// the Debi reader below plays the same part for PersonenkontoDebiCreate.
        /// </summary>
        Einstellung ReadLastIdCreditorSetting(string mandantePath);

        Einstellung ReadLastIdDebtorSetting(string mandantePath);

        Einstellung ReadMandateCurrency(string mandantePath);

        /// <summary>
        /// Pages through the Kredi accounts: limit and offset select a slice, for example 50
        /// records from offset 100, and orderBy is passed as plain text.
        /// </summary>
        IEnumerable<Personenkonto> PersonenkontoKrediFindAll(string mandantePath, int limit, int offset, string orderBy, bool includeSubresource);

        /// <summary>
        /// Declared nullable, so an unknown id can come back as null; the list overload below
        /// defaults includeSubresource to false, while here it must be given.
        /// </summary>
        Personenkonto? PersonenkontoKrediFindByID(string mandantePath, int personenkontoId, bool includeSubresource);

        IEnumerable<Personenkonto> PersonenkontoKrediFindByID(string mandantePath, IEnumerable<int> personenkontoIds, bool includeSubresource = false);

        IEnumerable<Personenkonto> PersonenkontoDebiFindByID(string mandantePath, IEnumerable<int> personenkontoIds, bool includeSubresource = false);

        /// <summary>
        /// Takes the whole batch of new accounts together with a lastIdSetting Einstellung of the
        /// kind ReadLastIdCreditorSetting returns, and returns nothing.
        /// </summary>
        void PersonenkontoKrediCreate(string mandantePath, IEnumerable<PersonenkontoKredi> personenkontos, Einstellung lastIdSetting);

        void PersonenkontoKrediUpdate(string mandantePath, IEnumerable<PersonenkontoKredi> personenkontos);

        void PersonenkontoDebiUpdate(string mandantePath, IEnumerable<PersonenkontoDebi> personenkontos);

        /// <summary>
        /// Mirrors PersonenkontoKrediFindAll, with the same limit, offset, orderBy and
        /// includeSubresource parameters.
        /// </summary>
        IEnumerable<Personenkonto> PersonenkontoDebiFindAll(string mandantePath, int limit, int offset, string orderBy, bool includeSubresource);

        Personenkonto? PersonenkontoDebiFindByID(string mandantePath, int personenkontoId, bool includeSubresource);

        void PersonenkontoDebiCreate(string mandantePath, IEnumerable<PersonenkontoDebi> personenkontos, Einstellung lastIdSetting);

        IEnumerable<Konto> KontoFindAll(string mandantePath);

        /// <summary>
        /// Cost centers use the same Konto type as ordinary accounts but have their own FindAll and
        /// FindByID members.
        /// </summary>
        IEnumerable<Konto> KontoCostCenterFindAll(string mandantePath);

        /// <summary>
        /// Konto ids are strings, unlike the int ids of Personenkonto.
        /// </summary>
        Konto? KontoCostCenterFindByID(string mandantePath, string kontoId);

        Konto? KontoFindByID(string mandantePath, string kontoId);

        IEnumerable<Konto> KontoFindByID(string mandantePath, IEnumerable<string> kontoIds);

        IEnumerable<Waehrung> WaehrungFindAll(string mandantePath);

        Waehrung? WaehrungFindByWaehrungID(string mandantePath, string waehrungId);

        IEnumerable<Tageskurs> TageskursFindAll(string mandantePath);

        /// <summary>
        /// Looks up one daily rate by currency id and key date; the result is nullable, so a
        /// missing rate for that pair can return null.
        /// </summary>
        Tageskurs? TageskursFindByWaehrungUndStichDatum(string mandatePath, string waehrungId, DateTime stichDatum);

        IEnumerable<Steuersatz> SteuersatzFindAll(string mandantePath);

        /// <summary>
        /// Unlike most single lookups here, this one is not declared nullable.
        /// </summary>
        Steuersatz SteuersatzFindBySteuersatzID(string mandantePath, string steuersatzId);

        IEnumerable<Steuersatz> SteuersatzFindBySteuersatzID(string mandantePath, IEnumerable<string> steuersatzIds);

        /// <summary>
        /// BelegCreate is overloaded on ledger, creditor and debtor bookings; only ledger bookings
        /// have BelegUpdate and BelegDelete, while creditor and debtor bookings are also passed to
        /// the OffenerPosten update and delete members.
        /// </summary>
        void BelegCreate(string mandantePath, IEnumerable<LedgerBooking> ledgerBookings);

        void BelegUpdate(string mandantePath, IEnumerable<LedgerBooking> ledgerBookings);

        void BelegDelete(string mandantePath, IEnumerable<LedgerBooking> ledgerBookings);

        void BelegCreate(string mandantePath, IEnumerable<CreditorBooking> creditorBookings);

        void BelegCreate(string mandantePath, IEnumerable<DebtorBooking> debtorBookings);

        /// <summary>
        /// Pages vouchers by a value-date range, with limit and offset as in the Personenkonto
        /// lists.
        /// </summary>
        IEnumerable<Beleg> BelegFindByValueDate(string mandantePath, DateTime valueFromDate, DateTime valueToDate, int limit, int offset);

        Beleg? BelegFindByBelegNummer(string mandantePath, int belegNummer);

        IEnumerable<Beleg> BelegFindByOffenerPostenId(string mandantePath, IEnumerable<string> opIds);

        /// <summary>
        /// Each Mandant reader returns one field of the mandant per call, so reading several fields
        /// takes several calls; EinstellungFindAll instead returns all settings as one
        /// Einstellungen object.
        /// </summary>
        string MandantFindName(string mandantePath);

        string MandantFindStrasse(string mandantePath);

        string MandantFindPLZOrt(string mandantePath);

        string MandantFindEmailAdresse(string mandantePath);

        string MandantFindLeitwaehrung(string mandantePath);

        /// <summary>
        /// Period and fiscal-year bounds are returned as DateTime values, and the names mark them
        /// as UTC.
        /// </summary>
        DateTime MandantFindBuchungsPeriodeVonDatumUTC(string mandantePath);

        DateTime MandantFindBuchungsPeriodeBisDatumUTC(string mandantePath);

        DateTime MandantFindGeschaeftsjahrVonDatumUTC(string mandantePath);

        DateTime MandantFindGeschaeftsjahrBisDatumUTC(string mandantePath);

        /// <summary>
        /// These three flags are read one per call, like the other Mandant readers.
        /// </summary>
        bool MandantFindFremdwaehrungsBetraegeAufFuenferRunden(string mandantePath);

        bool MandantFindSteuerBetraegeAufFuenferRunden(string mandantePath);

        bool MandantFindMwstAbrechnungNachPauschalSteuersatz(string mandantePath);

        Einstellungen EinstellungFindAll(string mandantePath);

        /// <summary>
        /// Address paging takes limit, offset and orderBy but, unlike the Personenkonto lists, no
        /// includeSubresource.
        /// </summary>
        IEnumerable<Adresse> AdresseFindAll(string mandantePath, int limit, int offset, string orderBy);

        Adresse? AdresseFindByID(string mandantePath, string adresseId);

        IEnumerable<Adresse> AdresseFindByID(string mandantePath, IEnumerable<string> adresseIds);

        void AdresseCreate(string mandantePath, IEnumerable<Adresse> adressen);

        void AdresseUpdate(string mandantePath, IEnumerable<Adresse> adressen);
        /// <summary>
        /// A contact is addressed by an address id together with a KontaktTyp, and the result is
        /// nullable.
        /// </summary>
        Kontakt? KontaktFindByID(string mandantePath, string adresseId, KontaktTyp type);

        IEnumerable<Zahlungsbedingung> ZahlungsbedingungFindAll(string mandantePath);

        Zahlungsbedingung? ZahlungsbedingungFindByID(string mandantePath, string paymentTermId);

        IEnumerable<Zahlungsbedingung> ZahlungsbedingungFindByID(string mandantePath, IEnumerable<string> paymentTermIds);

        /// <summary>
        /// Bank details are found by an external description within one creditor id; they have only
        /// Kredi members and no delete.
        /// </summary>
        Bankverbindung BankverbindungKrediFindByID(string mandantePath, string externalDescription, int creditorId);

        IEnumerable<Bankverbindung> BankverbindungKrediFindByCreditorID(string mandantePath, int creditorId);

        void BankverbindungKrediCreate(string mandantePath, IEnumerable<Bankverbindung> bankverbindungKredis);

        void BankverbindungKrediUpdate(string mandantePath, IEnumerable<Bankverbindung> bankverbindungKredis);

        /// <summary>
        /// Takes Personenkonto ids as int, the same id type PersonenkontoKrediFindByID uses.
        /// </summary>
        IEnumerable<Bankverbindung> BankverbindungKrediFindByPkID(string mandantePath, IEnumerable<int> personenkontoIds);

        Bank BankFindByID(string mandantePath, string bankId);

        IEnumerable<Bank> BankFindAll(string mandantePath);

        IEnumerable<Bank> BankFindByID(string mandantePath, IEnumerable<string> bankIds);

        /// <summary>
        /// These booking id settings are separate from ReadLastIdCreditorSetting and
        /// ReadLastIdDebtorSetting, and they return the same Einstellung type the OffenerPosten
        /// create methods take.
        /// </summary>
        Einstellung ReadLastIdCreditorBookingSetting(string mandantePath);

        Einstellung ReadLastIdDebtorBookingSetting(string mandantePath);

        /// <summary>
        /// Pages open items by a creditor id range and a voucher-date range, using limit and
        /// offset.
        /// </summary>
        IEnumerable<OffenerPosten> OffenerPostenKrediFindByIdAndDate(string mandantePath, int creditorIdFrom, int creditorIdTo, DateTime voucherDateFrom, DateTime voucherDateTo, int limit, int offset);

        OffenerPosten OffenerPostenKrediFindByOpId(string mandantePath, string opId);

        IEnumerable<OffenerPosten> OffenerPostenKrediFindByOpIdList(string mandantePath, IEnumerable<string> opIds);

        IEnumerable<OffenerPosten> OffenerPostenDebiFindByIdAndDate(string mandantePath, int debtorIdFrom, int debtorIdTo, DateTime voucherDateFrom, DateTime voucherDateTo, int limit, int offset);

        OffenerPosten OffenerPostenDebiFindByOpId(string mandantePath, string opId);

        IEnumerable<OffenerPosten> OffenerPostenDebiFindByOpIdList(string mandantePath, IEnumerable<string> opIds);

        /// <summary>
        /// Creates open items and their bookings in one call, with both sequences passed side by
        /// side plus a lastIdSetting.
        /// </summary>
        void OffenerPostenKrediCreate(string mandantePath, IEnumerable<OffenerPostenKredi> offenerPostens, IEnumerable<CreditorBooking> creditorBookings, Einstellung lastIdSetting);

        void OffenerPostenDebiCreate(string mandantePath, IEnumerable<OffenerPostenDebi> offenerPostens, IEnumerable<DebtorBooking> debtorBookings, Einstellung lastIdSetting);

        void OffenerPostenKrediUpdate(string mandantePath, IEnumerable<OffenerPostenKredi> offenerPostens, IEnumerable<CreditorBooking> creditorBookings);

        void OffenerPostenDebiUpdate(string mandantePath, IEnumerable<OffenerPostenDebi> offenerPostens, IEnumerable<DebtorBooking> debtorBookings);

        void OffenerPostenKrediDelete(string mandantePath, IEnumerable<OffenerPostenKredi> offenerPostens, IEnumerable<CreditorBooking> creditorBookings);

        void OffenerPostenDebiDelete(string mandantePath, IEnumerable<OffenerPostenDebi> offenerPostens, IEnumerable<DebtorBooking> debtorBookings);

        /// <summary>
        /// These lookups take booking ids or booking references as strings rather than open-item
        /// ids.
        /// </summary>
        IEnumerable<OffenerPosten> OffenerPostenKrediFindById(string mandantePath, IEnumerable<string> creditorBookingIds);

        IEnumerable<OffenerPosten> OffenerPostenDebiFindById(string mandantePath, IEnumerable<string> debtorBookingIds);

        IEnumerable<OffenerPosten> OffenerPostenKrediFindByReferenz(string mandantePath, IEnumerable<string> creditorBookingReferences);

        IEnumerable<OffenerPosten> OffenerPostenDebiFindByReferenz(string mandantePath, IEnumerable<string> debtorBookingReferences);

        /// <summary>
        /// MahnTool and InterneBank have only find members here.
        /// </summary>
        IEnumerable<MahnTool> MahnToolFindAll(string mandantePath);


        IEnumerable<InterneBank> InterneBankFindAll(string mandantePath);

        IEnumerable<InterneBank> InterneBankFindByID(string mandantePath, IEnumerable<string> interneBankIds);
    }
}
