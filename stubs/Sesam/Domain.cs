// Stands in for the Sesam data layer: domain objects, enums and constants. Every domain object keeps its values in one
// column dictionary (keys are the store's column names); the indexer and the typed properties read and write it.
using System.Collections;
using System.Globalization;
using System.Runtime.CompilerServices;
using Sesam.Components;

namespace Sesam.Business
{
    public static class Constants
    {
        public const string DefaultBankverbindungID = "";
        public const int NullBelegNummer = 0;
        public const int MinimumBelegNummer = 1;
        public const string NullWaehrungKuerzel = "";
    }
}

namespace Sesam.Components
{
    public enum NebenbuecherTyp { Debi, Kredi, Debitor = Debi, Kreditor = Kredi }
}

namespace Sesam.Business.ExternalAddress
{
    using Sesam.Business.Domain;

    public class InterneAdresse : Adresse
    {
        public string FirmenName { get => Get<string>("m_Firma2"); set => Set(value, "m_Firma2"); }
    }
}

namespace Sesam.Business.Domain
{
    public enum EinstellungKey
    {
        Zaehler, Buchungszaehler, Leitwaehrung, LetzterVerwendeterBelegNummernkreis, DefaultBuchungBelegNummernkreis,
        MandantName, MandantStrasse, MandantPLZOrt, MandantEmailAdresse, GeschaeftsjahrVonDatum, GeschaeftsjahrBisDatum,
        ErlaubteBuchungsPeriodeVonDatum, ErlaubteBuchungsPeriodeBisDatum, FremdwaehrungsBetraegeAufFuenferRunden,
        SteuerBetraegeAufFuenferRunden, MwstAbrechnungNachPauschalSteuersatz
    }
    public enum EinstellungSection { AllgemeineEinstellungen, PersonenkontoKreditor, PersonenkontoDebitor, Buchen }
    public enum BuchungsUrsprung { NormaleBuchung, ManuelleBuchung, ManuelleBuchungExtern }
    public enum BuchungsMaskeTyp { Buchung, Split, OffenePosten }
    public enum SollHaben { Soll, Haben }
    public enum BuchungsTyp { Normal, Steuerbuchung }
    public enum KontoTyp { Aufwand, Bestand, Ertrag, Zusatz, Sachkonto, Kostenstelle, Kostentraeger, Kostenart, Leistungsart, LstArtGrp, Projekt, ProjektPhase }
    public enum KontaktTyp { Allgemein, Lieferant, Kreditoren, Debitoren, Person, Zahlschluessel, Adresse, ABC }
    public enum OffenerPostenTyp { Rechnung, Anzahlung }
    public enum ZahlungsartKrediTyp { BankPost, EuroCheque, Cash, CheckingAccount, Post1, Post2, Post3, Post4, Post5, AccountIBAN, QRIBAN, ESR, AdHoc }
    public enum InterneBankTyp { }
    public enum ZahlungsFreigabeTyp { }

    public abstract class DomainObject
    {
        internal readonly Dictionary<string, object> Values = new();

        /// <summary>Reads or writes one column; an unknown or unset column reads null.</summary>
        public object this[string field] { get => Values.TryGetValue(field, out var value) ? value : null; set => Values[field] = value; }
        public long RecordId { get => Get<long>(); set => Set(value); }
        public int Revision { get => Get<int>(); set => Set(value); }

        protected T Get<T>([CallerMemberName] string key = null) => To<T>(this[key]);
        protected void Set(object value, [CallerMemberName] string key = null) => this[key] = value;

        /// <summary>Converts a stored value (text, integer, real or the typed value itself) to the property's type.</summary>
        internal static T To<T>(object value)
        {
            if (value is T typed) return typed;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (value == null || value is DBNull || (value is string { Length: 0 } && type != typeof(string))) return default;
            if (type.IsEnum) return (T)(value is string name ? Enum.Parse(type, name) : Enum.ToObject(type, value));
            if (type == typeof(DateTime) && value is string text) return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(bool) && value is string flag) return (T)(object)(flag == "1" || flag.Equals("true", StringComparison.OrdinalIgnoreCase));
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    public class Einstellung : DomainObject
    {
        public EinstellungKey Key { get => Get<EinstellungKey>(); set => Set(value); }
        public EinstellungSection Section { get => Get<EinstellungSection>(); set => Set(value); }
        public string Wert { get => Get<string>(); set => Set(value); }
    }

    /// <summary>The settings rows a finder returned; the typed values are read from those rows.</summary>
    public class Einstellungen : IEnumerable<Einstellung>
    {
        private readonly List<Einstellung> entries;
        internal Einstellungen(List<Einstellung> entries) => this.entries = entries;

        public Einstellung GetEinstellung(EinstellungSection section, EinstellungKey key) => entries.FirstOrDefault(e => e.Section == section && e.Key == key);
        private string Allgemein(EinstellungKey key) => GetEinstellung(EinstellungSection.AllgemeineEinstellungen, key)?.Wert;
        // A date without a zone is the mandate's local day; it is handed out in UTC.
        private DateTime Datum(EinstellungKey key) => string.IsNullOrEmpty(Allgemein(key)) ? default
            : DateTime.Parse(Allgemein(key), CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal | DateTimeStyles.AdjustToUniversal);

        public string LeitwaehrungKuerzel => Allgemein(EinstellungKey.Leitwaehrung);
        public string MandantName => Allgemein(EinstellungKey.MandantName);
        public string MandantStrasse => Allgemein(EinstellungKey.MandantStrasse);
        public string MandantPLZOrt => Allgemein(EinstellungKey.MandantPLZOrt);
        public string MandantEmailAdresse => Allgemein(EinstellungKey.MandantEmailAdresse);
        public DateTime GeschaeftsjahrVonDatumUTC => Datum(EinstellungKey.GeschaeftsjahrVonDatum);
        public DateTime GeschaeftsjahrBisDatumUTC => Datum(EinstellungKey.GeschaeftsjahrBisDatum);
        public DateTime ErlaubteBuchungsPeriodeVonDatumUTC => Datum(EinstellungKey.ErlaubteBuchungsPeriodeVonDatum);
        public DateTime ErlaubteBuchungsPeriodeBisDatumUTC => Datum(EinstellungKey.ErlaubteBuchungsPeriodeBisDatum);
        public bool FremdwaehrungsBetraegeAufFuenferRunden => DomainObject.To<bool>(Allgemein(EinstellungKey.FremdwaehrungsBetraegeAufFuenferRunden));
        public bool SteuerBetraegeAufFuenferRunden => DomainObject.To<bool>(Allgemein(EinstellungKey.SteuerBetraegeAufFuenferRunden));
        public bool MwstAbrechnungNachPauschalSteuersatz => DomainObject.To<bool>(Allgemein(EinstellungKey.MwstAbrechnungNachPauschalSteuersatz));
        public string DefaultBuchungBelegNummernkreis => GetEinstellung(EinstellungSection.Buchen, EinstellungKey.DefaultBuchungBelegNummernkreis)?.Wert;

        public IEnumerator<Einstellung> GetEnumerator() => entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BelegNummernkreis : DomainObject
    {
        public static readonly string BelegNummernkreisDataSeparator = ";";
        public string BelegNummernkreisID { get => Get<string>(); set => Set(value); }
        public int NaechsteBelegNummer { get => Get<int>(); set => Set(value); }
        public int LetzteBelegNummer { get => Get<int>(); set => Set(value); }
        public string GegenkontoID { get => Get<string>(); set => Set(value); }
    }

    public class Konto : DomainObject
    {
        internal static readonly KontoTyp[] FibuTypen = { KontoTyp.Aufwand, KontoTyp.Bestand, KontoTyp.Ertrag, KontoTyp.Zusatz };
        internal static readonly KontoTyp[] KostenTypen = { KontoTyp.Kostenstelle, KontoTyp.Kostentraeger, KontoTyp.Kostenart, KontoTyp.Leistungsart, KontoTyp.LstArtGrp, KontoTyp.Projekt, KontoTyp.ProjektPhase };

        public string KontoID { get => Get<string>(); set => Set(value); }
        public string BezeichnungOhneZeilenumbruch => Get<string>("Bezeichnung")?.ReplaceLineEndings(" ");
        public KontoTyp KontoTyp { get => Get<KontoTyp>(); set => Set(value); }
        public bool IstSollKonto { get => Get<bool>(); set => Set(value); }
        public bool IstFremdwaehrungsKonto { get => Get<bool>(); set => Set(value); }
        public bool Gesperrt { get => Get<bool>(); set => Set(value); }
        public string FremdwaehrungKuerzel { get => Get<string>(); set => Set(value); }
        public string StandardSteuersatzID { get => Get<string>(); set => Set(value); }
        public string StandardKostenstelleID { get => Get<string>(); set => Set(value); }
        public bool IstKostenstelle => KostenTypen.Contains(KontoTyp);
    }

    public class Adresse : DomainObject
    {
        public string AdresseID { get => Get<string>("m_AdrId"); set => Set(value, "m_AdrId"); }
        public string AdresseKuerzel { get => Get<string>("m_SortId2"); set => Set(value, "m_SortId2"); }
        public string Anrede { get => Get<string>("m_Anrede2"); set => Set(value, "m_Anrede2"); }
        public string BriefAnrede { get => Get<string>("m_Briefanrede"); set => Set(value, "m_Briefanrede"); }
        public string Firma { get => Get<string>("m_Firma2"); set => Set(value, "m_Firma2"); }
        public string Zusatz1 { get => Get<string>("m_Zusatz1_2"); set => Set(value, "m_Zusatz1_2"); }
        public string Zusatz2 { get => Get<string>("m_Zusatz2_2"); set => Set(value, "m_Zusatz2_2"); }
        public string Strasse { get => Get<string>("m_Strasse2"); set => Set(value, "m_Strasse2"); }
        public string PLZ { get => Get<string>("m_Plz2"); set => Set(value, "m_Plz2"); }
        public string Ort { get => Get<string>("m_Ort2"); set => Set(value, "m_Ort2"); }
        public string LaenderCode { get => Get<string>("m_Land"); set => Set(value, "m_Land"); }
        public string SprachCode { get => Get<string>("m_Sprache"); set => Set(value, "m_Sprache"); }
        public string TelefonGeschaeft { get => Get<string>("m_TelefonG"); set => Set(value, "m_TelefonG"); }
        public string TelefonPrivat { get => Get<string>("m_TelefonP"); set => Set(value, "m_TelefonP"); }
        public string TelefonMobil { get => Get<string>("m_Natel"); set => Set(value, "m_Natel"); }
        public string Fax { get => Get<string>("m_Telefax"); set => Set(value, "m_Telefax"); }
        public string Email { get => Get<string>("m_EMail2"); set => Set(value, "m_EMail2"); }
        public string Homepage { get => Get<string>("m_HomePage2"); set => Set(value, "m_HomePage2"); }
        public string FirmaObsolet { get => Get<string>("m_Firma"); set => Set(value, "m_Firma"); }
        public string Zusatz1Obsolet { get => Get<string>("m_Zusatz1"); set => Set(value, "m_Zusatz1"); }
        public string Zusatz2Obsolet { get => Get<string>("m_Zusatz2"); set => Set(value, "m_Zusatz2"); }
        public string StrasseObsolet { get => Get<string>("m_Strasse"); set => Set(value, "m_Strasse"); }
        public string PLZObsolet { get => Get<string>("m_Plz"); set => Set(value, "m_Plz"); }
        public string OrtObsolet { get => Get<string>("m_Ort"); set => Set(value, "m_Ort"); }
    }

    public class Kontakt : DomainObject
    {
        public string Name { get => Get<string>(); set => Set(value); }
        public string Vorname { get => Get<string>(); set => Set(value); }
    }

    public abstract class Personenkonto : DomainObject
    {
        public int PkID { get => Get<int>("m_PkKey"); set => Set(value, "m_PkKey"); }
        public string AdresseID { get => Get<string>("m_AdrId"); set => Set(value, "m_AdrId"); }
        public string Kurzname { get => Get<string>("m_SortId2"); set => Set(value, "m_SortId2"); }
        public string Bezeichnung { get => Get<string>("m_Bezeichnung2"); set => Set(value, "m_Bezeichnung2"); }
        public bool IstInaktiv { get => Get<bool>("notActive"); set => Set(value, "notActive"); }
        public decimal Kreditlimite { get => Get<decimal>("m_KreditLim"); set => Set(value, "m_KreditLim"); }
        public string KontoID { get => Get<string>("m_KtoId"); set => Set(value, "m_KtoId"); }
        public string GegenkontoID { get => Get<string>("m_GKtoId"); set => Set(value, "m_GKtoId"); }
        public string UnsereKundennummer { get => Get<string>("m_KundenNr"); set => Set(value, "m_KundenNr"); }
        public string ZahlungsbedingungID { get => Get<string>("m_ZbId"); set => Set(value, "m_ZbId"); }
        public string Kontaktperson { get => Get<string>("m_KontaktPer2"); set => Set(value, "m_KontaktPer2"); }
        public string InterneBankID { get => Get<string>("m_BankNr"); set => Set(value, "m_BankNr"); }
        public int MahnverfahrenID { get => Get<int>("m_MahnId"); set => Set(value, "m_MahnId"); }
        /// <summary>The sum of the open balances of this account's open items, filled by the finders.</summary>
        public decimal NettoSaldoLeitwaehrung { get; internal set; }
        public NebenbuecherTyp NebenbuecherTyp { get; set; }
        public Adresse Adresse { get; set; }
        public Konto FibuKonto { get; set; }
    }

    public class PersonenkontoKredi : Personenkonto { }
    public class PersonenkontoDebi : Personenkonto { }

    public abstract class Bankverbindung : DomainObject
    {
        public int PkID { get => Get<int>(); set => Set(value); }
        public string BankverbindungID { get => Get<string>(); set => Set(value); }
        public bool IstStandardBankverbindung { get => Get<bool>(); set => Set(value); }
    }

    public class BankverbindungKredi : Bankverbindung
    {
        public ZahlungsartKrediTyp ZahlungsartTyp { get => Get<ZahlungsartKrediTyp>(); set => Set(value); }
        public string BankId { get => Get<string>(); set => Set(value); }
        public string KontoNummerBankPost { get => Get<string>(); set => Set(value); }
        public string KontoNummerIBAN { get => Get<string>(); set => Set(value); }
        public string ESRTeilnehmerNummerKreditor { get => Get<string>(); set => Set(value); }
    }

    public class BankverbindungDebi : Bankverbindung { }

    public class Bank : DomainObject
    {
        private string Text([CallerMemberName] string key = null) => Get<string>(key) ?? string.Empty;
        public string BankId { get => Text(); set => Set(value); }
        public string BankKto { get => Text(); set => Set(value); }
        public string BankZeile1 { get => Text(); set => Set(value); }
        public string BankZeile2 { get => Text(); set => Set(value); }
        public string BankZeile3 { get => Text(); set => Set(value); }
        public string BankZeile4 { get => Text(); set => Set(value); }
        public string Swift { get => Text(); set => Set(value); }
        public string BankIdNeu { get => Text(); set => Set(value); }
        public string HqId { get => Text(); set => Set(value); }
    }

    public class InterneBank : DomainObject
    {
        public string InterneBankID { get => Get<string>(); set => Set(value); }
        public InterneBankTyp InterneBankTyp { get => Get<InterneBankTyp>(); set => Set(value); }
        public bool IstInLiquiditaetsPlanungUnterdrueckt { get => Get<bool>(); set => Set(value); }
        public ZahlungsFreigabeTyp ZahlungsFreigabeTyp { get => Get<ZahlungsFreigabeTyp>(); set => Set(value); }
        public string BankID { get => Get<string>(); set => Set(value); }
        public string FibuKontoID { get => Get<string>(); set => Set(value); }
        public string KontoNummerBankPost { get => Get<string>(); set => Set(value); }
        public string KontoNummerIBAN { get => Get<string>(); set => Set(value); }
        public string QRIID { get => Get<string>(); set => Set(value); }
        public string KontoNummerQRIBAN { get => Get<string>(); set => Set(value); }
        public decimal Kreditlimite { get => Get<decimal>(); set => Set(value); }
        public string EsrNummer { get => Get<string>(); set => Set(value); }
        public string KontoBeschreibung { get => Get<string>(); set => Set(value); }
        public DateTime EbankingSyncDatumZeitUTC { get => Get<DateTime>(); set => Set(value); }
        public decimal EbankingSyncKontosaldo { get => Get<decimal>(); set => Set(value); }
        public string DtaAuftraggeberID { get => Get<string>(); set => Set(value); }
        public string DtaSenderID { get => Get<string>(); set => Set(value); }
    }

    public class Waehrung : DomainObject
    {
        public string Kuerzel { get => Get<string>(); set => Set(value); }
        public string Name { get => Get<string>(); set => Set(value); }
        public decimal Kurs { get => Get<decimal>(); set => Set(value); }
        public int Einheiten { get => Get<int>(); set => Set(value); }
        public bool IstAktiviert { get => Get<bool>(); set => Set(value); }
    }

    public class Tageskurs : DomainObject
    {
        public string Kuerzel { get => Get<string>(); set => Set(value); }
        public DateTime GueltigAbDatumZeitUTC { get => Get<DateTime>(); set => Set(value); }
        public decimal MittelKurs { get => Get<decimal>(); set => Set(value); }
    }

    public class Steuersatz : DomainObject
    {
        public string SteuersatzID { get => Get<string>(); set => Set(value); }
        public decimal SteuersatzFaktor { get => Get<decimal>(); set => Set(value); }
        public decimal QuoteFaktor { get => Get<decimal>(); set => Set(value); }
        public string SteuerKontoID { get => Get<string>(); set => Set(value); }
        public string Buchungstext { get => Get<string>(); set => Set(value); }
        public bool EingabewertIstNettobetrag { get => Get<bool>(); set => Set(value); }
    }

    public class Zahlungsbedingung : DomainObject
    {
        public string ZahlungsbedingungID { get => Get<string>(); set => Set(value); }
        public string Text { get => Get<string>(); set => Set(value); }
    }

    public class MahnTool
    {
        public Dictionary<int, string> Mahnverfahren { get; } = new();
    }

    public abstract class OffenerPosten : DomainObject
    {
        public string OpID { get => Get<string>(); set => Set(value); }
        public int PkID { get => Get<int>(); set => Set(value); }
        public DateTime ValutaDatum { get => Get<DateTime>(); set => Set(value); }
        public DateTime RechnungsDatum { get => Get<DateTime>(); set => Set(value); }
        public DateTime FaelligDatum { get => Get<DateTime>(); set => Set(value); }
        public OffenerPostenTyp OffenerPostenTyp { get => Get<OffenerPostenTyp>(); set => Set(value); }
        public string ZahlungsbedingungID { get => Get<string>(); set => Set(value); }
        public string ESRNummer { get => Get<string>(); set => Set(value); }
        public string Referenz { get => Get<string>(); set => Set(value); }
        public string BuchungsText { get => Get<string>(); set => Set(value); }
        public string BankNr { get => Get<string>(); set => Set(value); }
        public decimal BruttoBetragLeitwaehrung { get => Get<decimal>(); set => Set(value); }
        public decimal BruttoBetragFremdwaehrung { get => Get<decimal>(); set => Set(value); }
        public bool IstFremdwaehrungsOP { get => Get<bool>(); set => Set(value); }
        public decimal BruttoBetrag { get => Get<decimal>(); set => Set(value); }
        public decimal BruttoSaldo { get => Get<decimal>(); set => Set(value); }
        public int MahnStufe { get => Get<int>(); set => Set(value); }
        public int RevisionInfoID { get => Get<int>(); set => Set(value); }
        public NebenbuecherTyp NebenbuecherTyp { get; set; }
    }

    public class OffenerPostenKredi : OffenerPosten
    {
        public string BankID { get => Get<string>(); set => Set(value); }
        public string KontoNummerIBAN { get => Get<string>(); set => Set(value); }
        public string KontoNummerBankPost { get => Get<string>(); set => Set(value); }
        public ZahlungsartKrediTyp Zahlungsart { get => Get<ZahlungsartKrediTyp>(); set => Set(value); }
    }

    public class OffenerPostenDebi : OffenerPosten { }

    /// <summary>One posting of a voucher; cost postings hang under the ledger posting they split.</summary>
    public class Buchung : DomainObject
    {
        public string KontoID { get => Get<string>(); internal set => Set(value); }
        public bool IstSollBuchung { get => Get<bool>(); internal set => Set(value); }
        public bool IstHabenBuchung => !IstSollBuchung;
        public BuchungsTyp BuchungsTyp { get => Get<BuchungsTyp>(); internal set => Set(value); }
        public string BuchungsText { get => Get<string>(); internal set => Set(value); }
        public decimal NettoBetragLeitwaehrung { get => Get<decimal>(); internal set => Set(value); }
        public decimal SteuerBetragLeitwaehrung { get => Get<decimal>(); internal set => Set(value); }
        public decimal BruttoBetragLeitwaehrung { get => Get<decimal>(); internal set => Set(value); }
        public decimal BruttoBetragFremdwaehrung { get => Get<decimal>(); internal set => Set(value); }
        public string SteuersatzID { get => Get<string>(); internal set => Set(value); }
        public string OpID { get => Get<string>(); internal set => Set(value); }
        /// <summary>The other side's account of a one-to-one voucher, otherwise "div".</summary>
        public string GegenKontoID { get; internal set; }
        public List<Buchung> KostenstellenBuchungen { get; } = new();
        internal bool KontoUnbekannt;
    }

    public class Beleg : DomainObject
    {
        internal const string DiverseKonten = "div";
        internal readonly List<Buchung> Buchungen = new();
        internal bool ErsetztGespeicherten;

        public int BelegNummer { get => Get<int>(); set => Set(value); }
        public DateTime BuchungsDatum { get => Get<DateTime>(); set => Set(value); }
        public string DokumentID { get => Get<string>(); set => Set(value); }
        public BuchungsUrsprung BuchungsUrsprung { get => Get<BuchungsUrsprung>(); set => Set(value); }
        public BuchungsMaskeTyp BuchungsMaskeTyp { get => Get<BuchungsMaskeTyp>(); set => Set(value); }
        public string OpID_EntstandenerOP { get => Get<string>(); set => Set(value); }
        public int PkID_EntstandenerOP { get => Get<int>(); set => Set(value); }

        public IEnumerable<Buchung> BuchungListeSortiert => Buchungen.ToList();
        public IEnumerable<string> KontoIDListe => Buchungen.Select(b => b.KontoID).Distinct().ToList();
        public List<string> OpIDListe => Buchungen.Select(b => b.OpID).Where(id => !string.IsNullOrEmpty(id)).Distinct().ToList();
        public bool IstEntstehungsbelegOP => !string.IsNullOrEmpty(OpID_EntstandenerOP);
        public bool IstLeer => Buchungen.Count == 0;

        /// <summary>Valid when the voucher has postings, debit equals credit and every account it names exists.</summary>
        public bool IstGueltig => Buchungen.Count > 0
            && Buchungen.Where(b => b.IstSollBuchung).Sum(b => b.BruttoBetragLeitwaehrung) == Buchungen.Where(b => b.IstHabenBuchung).Sum(b => b.BruttoBetragLeitwaehrung)
            && !Buchungen.Concat(Buchungen.SelectMany(b => b.KostenstellenBuchungen)).Any(b => b.KontoUnbekannt);

        /// <summary>Sets each posting's counter account: the other side's account when one debit meets one credit.</summary>
        internal void Verknuepfen()
        {
            var soll = Buchungen.Where(b => b.IstSollBuchung).ToList();
            var haben = Buchungen.Where(b => b.IstHabenBuchung).ToList();
            foreach (var buchung in Buchungen)
                buchung.GegenKontoID = soll.Count == 1 && haben.Count == 1 ? (buchung.IstSollBuchung ? haben[0] : soll[0]).KontoID : DiverseKonten;
        }
    }
}
