// Stands in for the Sesam data layer: the finders. Every call reads the stored rows into fresh objects.
using Sesam.Business.Domain;
using Sesam.Business.ExternalAddress;
using Sesam.Business.Selection;
using Sesam.Components;

namespace Sesam.DAL
{
    public enum DbTableType { Personenkonto_K, Personenkonto_D, OffenerPosten_K, OffenerPosten_D }
}

namespace Sesam.DAL.Finder
{
    using Sesam.DAL;
    using DbAccess = global::Sesam.DAL.DbAccess.DbAccess;

    public interface IPersonenkontoSqlFinder
    {
        bool JoinAdresse { get; set; }
        bool JoinFibuKonto { get; set; }
        IEnumerable<Personenkonto> FindAll(int limit, int offset, string orderBy);
    }

    public interface IPersonenkontoFinder
    {
        bool JoinAdresse { get; set; }
        bool JoinFibuKonto { get; set; }
        Personenkonto FindByPkID(int pkId);
        IEnumerable<Personenkonto> FindByPkIDList(List<int> pkIds);
    }

    public class PersonenkontoFinder(DbAccess db, DbTableType table) : IPersonenkontoSqlFinder, IPersonenkontoFinder
    {
        public bool JoinAdresse { get; set; }
        public bool JoinFibuKonto { get; set; }
        private readonly string offenePosten = table == DbTableType.Personenkonto_K ? "OffenerPosten_K" : "OffenerPosten_D";

        private Personenkonto Create() => table == DbTableType.Personenkonto_K ? new PersonenkontoKredi() : new PersonenkontoDebi();

        public IEnumerable<Personenkonto> FindAll(int limit, int offset, string orderBy) =>
            Fill(Store.Query(db, Create, table.ToString(), null, orderBy, limit, offset));

        public Personenkonto FindByPkID(int pkId) => FindByPkIDList(new List<int> { pkId }).FirstOrDefault();

        public IEnumerable<Personenkonto> FindByPkIDList(List<int> pkIds) => Fill(Store.FindIn(db, Create, table.ToString(), "m_PkKey", pkIds));

        private List<Personenkonto> Fill(List<Personenkonto> konten)
        {
            var pkIds = konten.Select(k => k.PkID).ToList();
            var salden = Store.FindIn<Row, int>(db, offenePosten, "PkID", pkIds).GroupBy(op => DomainObject.To<int>(op["PkID"])).ToDictionary(g => g.Key, g => g.Sum(op => DomainObject.To<decimal>(op["BruttoSaldo"])));
            var adressen = JoinAdresse ? Store.FindIn<InterneAdresse, string>(db, "Adresse", "m_AdrId", konten.Select(k => k.AdresseID)).ToDictionary(a => a.AdresseID) : new();
            var fibuKonten = JoinFibuKonto ? Store.FindIn<Konto, string>(db, "Konto", "KontoID", konten.Select(k => k.KontoID)).ToDictionary(k => k.KontoID) : new();
            foreach (var konto in konten)
            {
                konto.NebenbuecherTyp = table == DbTableType.Personenkonto_K ? NebenbuecherTyp.Kredi : NebenbuecherTyp.Debi;
                konto.NettoSaldoLeitwaehrung = salden.GetValueOrDefault(konto.PkID);
                konto.Adresse = konto.AdresseID != null ? adressen.GetValueOrDefault(konto.AdresseID) : null;
                konto.FibuKonto = konto.KontoID != null ? fibuKonten.GetValueOrDefault(konto.KontoID) : null;
            }
            return konten;
        }
    }

    public class KontoFinder(DbAccess db)
    {
        public IEnumerable<Konto> FindAll(AuswahlKontoTyp auswahl)
        {
            var typen = (auswahl == AuswahlKontoTyp.Kostenstellen ? Konto.KostenTypen : Konto.FibuTypen).Select(t => t.ToString());
            return Store.FindIn(db, () => new Konto(), "Konto", "KontoTyp", typen, "KontoID");
        }

        public Konto FindByKontoID(string kontoId) => FindByKontoID(new[] { kontoId }).FirstOrDefault();
        public IEnumerable<Konto> FindByKontoID(IEnumerable<string> kontoIds) => Store.FindIn<Konto, string>(db, "Konto", "KontoID", kontoIds);
    }

    public class WaehrungFinder(DbAccess db)
    {
        public IEnumerable<Waehrung> FindAll() => Store.Find<Waehrung>(db, "Waehrung", null);
        public Waehrung FindByWaehrungID(string waehrungId) => Store.Find<Waehrung>(db, "Waehrung", "\"Kuerzel\" = @p0", waehrungId).FirstOrDefault();
    }

    public class TageskursFinder(DbAccess db)
    {
        public IEnumerable<Tageskurs> FindAll() => Store.Find<Tageskurs>(db, "Tageskurs", null);

        /// <summary>The latest rate of the currency valid on the given day, or null.</summary>
        public Tageskurs FindByKuerzel(string waehrungId, DateTime stichDatum) =>
            Store.Query(db, () => new Tageskurs(), "Tageskurs", "\"Kuerzel\" = @p0 AND substr(\"GueltigAbDatumZeitUTC\", 1, 10) <= @p1", "GueltigAbDatumZeitUTC", -1, 0,
                waehrungId, Store.Day(stichDatum)).LastOrDefault();
    }

    public class SteuersatzFinder(DbAccess db)
    {
        public IEnumerable<Steuersatz> FindAll() => Store.Find<Steuersatz>(db, "Steuersatz", null);
        public Steuersatz FindBySteuersatzID(string steuersatzId) => FindBySteuersatzID(new[] { steuersatzId }).FirstOrDefault();
        public IEnumerable<Steuersatz> FindBySteuersatzID(IEnumerable<string> steuersatzIds) => Store.FindIn<Steuersatz, string>(db, "Steuersatz", "SteuersatzID", steuersatzIds);
    }

    public class ZahlungsbedingungFinder(DbAccess db)
    {
        public IEnumerable<Zahlungsbedingung> FindAll() => Store.Find<Zahlungsbedingung>(db, "Zahlungsbedingung", null);
        public Zahlungsbedingung FindByZahlungsbedingungID(string id) => FindByZahlungsbedingungID(new List<string> { id }).FirstOrDefault();
        public IEnumerable<Zahlungsbedingung> FindByZahlungsbedingungID(List<string> ids) => Store.FindIn<Zahlungsbedingung, string>(db, "Zahlungsbedingung", "ZahlungsbedingungID", ids);
    }

    public class AdresseFinder(DbAccess db)
    {
        public IEnumerable<Adresse> FindAll(int limit, int offset, string orderBy) => Store.Query(db, () => new Adresse(), "Adresse", null, orderBy, limit, offset);
        public Adresse FindByAdresseID(string adresseId) => FindByAdresseID(new List<string> { adresseId }).FirstOrDefault();
        public IEnumerable<Adresse> FindByAdresseID(List<string> adresseIds) => Store.FindIn<Adresse, string>(db, "Adresse", "m_AdrId", adresseIds);
    }

    public class KontaktFinder(DbAccess db)
    {
        public Kontakt FindByAdresseID(string adresseId, KontaktTyp typ) =>
            Store.Find<Kontakt>(db, "Kontakt", "\"AdresseID\" = @p0 AND \"KontaktTyp\" = @p1", adresseId, typ).FirstOrDefault();
    }

    public class BankverbindungFinder(DbAccess db, NebenbuecherTyp typ)
    {
        private readonly string table = typ == NebenbuecherTyp.Kreditor ? "Bankverbindung_K" : "Bankverbindung_D";
        private Bankverbindung Create() => typ == NebenbuecherTyp.Kreditor ? new BankverbindungKredi() : new BankverbindungDebi();

        public IEnumerable<Bankverbindung> FindAllByPkIDList(List<int> pkIds) => Store.FindIn(db, Create, table, "PkID", pkIds);
        public IEnumerable<Bankverbindung> FindAllByPkId(int pkId) => FindAllByPkIDList(new List<int> { pkId });
        public Bankverbindung FindById(int pkId, string bankverbindungId) =>
            Store.Query(db, Create, table, "\"PkID\" = @p0 AND \"BankverbindungID\" = @p1", null, -1, 0, pkId, bankverbindungId).FirstOrDefault();
    }

    public class BelegNummernkreisFinder(DbAccess db)
    {
        /// <summary>The range; its last number is the highest one recorded for it in the Buchen settings, if that is higher.</summary>
        public BelegNummernkreis FindByBelegNummernkreisID(string id)
        {
            var kreis = Store.Find<BelegNummernkreis>(db, "BelegNummernkreis", "\"BelegNummernkreisID\" = @p0", id).FirstOrDefault();
            if (kreis == null) return null;
            var prefix = kreis.BelegNummernkreisID + BelegNummernkreis.BelegNummernkreisDataSeparator;
            var verwendet = Store.Find<Einstellung>(db, "Einstellung", "\"Section\" = @p0 AND \"Key\" = @p1", EinstellungSection.Buchen, EinstellungKey.LetzterVerwendeterBelegNummernkreis)
                .Where(e => e.Wert != null && e.Wert.StartsWith(prefix))
                .Select(e => int.TryParse(e.Wert.Split(BelegNummernkreis.BelegNummernkreisDataSeparator)[1], out var nummer) ? nummer : 0);
            kreis.LetzteBelegNummer = verwendet.Append(kreis.LetzteBelegNummer).Max();
            return kreis;
        }
    }

    public class EinstellungFinder(DbAccess db)
    {
        public Einstellungen FindAll() => new(Store.Find<Einstellung>(db, "Einstellung", null));
        public Einstellungen FindBySection(EinstellungSection section) => new(Store.Find<Einstellung>(db, "Einstellung", "\"Section\" = @p0", section));
        public Einstellungen FindBySectionAndKey(EinstellungSection section, EinstellungKey key) =>
            new(Store.Find<Einstellung>(db, "Einstellung", "\"Section\" = @p0 AND \"Key\" = @p1", section, key));
    }

    public class BelegFinder(DbAccess db)
    {
        /// <summary>The smallest voucher number from start on that no voucher uses.</summary>
        public int GetNextFreeBelegNummer(int start) => Convert.ToInt32(Store.Scalar(db,
            "SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM \"Beleg\" WHERE \"BelegNummer\" = @p0) THEN @p0 ELSE (SELECT MIN(b.\"BelegNummer\") + 1 FROM \"Beleg\" b " +
            "WHERE b.\"BelegNummer\" >= @p0 AND NOT EXISTS (SELECT 1 FROM \"Beleg\" c WHERE c.\"BelegNummer\" = b.\"BelegNummer\" + 1)) END", start));

        public IEnumerable<Beleg> FindByDatum(DateTime von, DateTime bis, int limit, int offset) =>
            Fill(Store.Query(db, () => new Beleg(), "Beleg", "substr(\"BuchungsDatum\", 1, 10) BETWEEN @p0 AND @p1", null, limit, offset, Store.Day(von), Store.Day(bis)));

        public Beleg FindByBelegNummer(int belegNummer) => Fill(Store.Find<Beleg>(db, "Beleg", "\"BelegNummer\" = @p0", belegNummer)).FirstOrDefault();

        /// <summary>The vouchers with a posting that belongs to one of the open items.</summary>
        public IEnumerable<Beleg> FindByOpID(List<string> opIds)
        {
            var nummern = Store.FindIn<Buchung, string>(db, "Buchung", "OpID", opIds).Select(b => b["BelegNummer"]);
            return Fill(Store.FindIn<Beleg, object>(db, "Beleg", "BelegNummer", nummern));
        }

        private List<Beleg> Fill(List<Beleg> belege)
        {
            var buchungen = Store.FindIn<Buchung, int>(db, "Buchung", "BelegNummer", belege.Select(b => b.BelegNummer)).ToLookup(b => DomainObject.To<int>(b["BelegNummer"]));
            foreach (var beleg in belege)
            {
                var liste = buchungen[beleg.BelegNummer].OrderBy(b => DomainObject.To<int>(b["Pos"])).ToList();
                foreach (var buchung in liste)
                {
                    var parent = DomainObject.To<int>(buchung["ParentPos"]);
                    if (parent == 0) beleg.Buchungen.Add(buchung);
                    else liste.First(b => DomainObject.To<int>(b["Pos"]) == parent).KostenstellenBuchungen.Add(buchung);
                }
                beleg.Verknuepfen();
            }
            return belege;
        }
    }

    public class OffenerPostenFinder(DbAccess db, DbTableType table)
    {
        private OffenerPosten Create() => table == DbTableType.OffenerPosten_K ? new OffenerPostenKredi() : new OffenerPostenDebi();

        public IEnumerable<OffenerPosten> FindByPkIDRangeAndDate(int pkIdVon, int pkIdBis, DateTime von, DateTime bis, int limit, int offset) =>
            Store.Query(db, Create, table.ToString(), "\"PkID\" BETWEEN @p0 AND @p1 AND substr(\"RechnungsDatum\", 1, 10) BETWEEN @p2 AND @p3", "PkID", limit, offset,
                pkIdVon, pkIdBis, Store.Day(von), Store.Day(bis));

        public OffenerPosten FindByOpID(string opId) => FindByOpIDList(new List<string> { opId }).FirstOrDefault();
        public IEnumerable<OffenerPosten> FindByOpIDList(List<string> opIds) => Store.FindIn(db, Create, table.ToString(), "OpID", opIds);
        public IEnumerable<OffenerPosten> FindByReferenz(List<string> referenzen) => Store.FindIn(db, Create, table.ToString(), "Referenz", referenzen);
    }

    public class BankFinder(DbAccess db)
    {
        public Bank FindById(string bankId) => FindByBankId(new List<string> { bankId }).FirstOrDefault();
        public IEnumerable<Bank> FindAll() => Store.Find<Bank>(db, "Bank", null);
        public IEnumerable<Bank> FindByBankId(List<string> bankIds) => Store.FindIn<Bank, string>(db, "Bank", "BankId", bankIds);
    }

    public class MahnToolFinder(DbAccess db)
    {
        /// <summary>One reminder tool holding every stored reminder procedure; none when no procedure is stored.</summary>
        public IEnumerable<MahnTool> FindAll()
        {
            var tool = new MahnTool();
            foreach (var row in Store.Find<Row>(db, "Mahnverfahren", null))
                tool.Mahnverfahren[DomainObject.To<int>(row["MahnverfahrenID"])] = DomainObject.To<string>(row["Name"]);
            return tool.Mahnverfahren.Count == 0 ? new List<MahnTool>() : new List<MahnTool> { tool };
        }
    }

    public class InterneBankFinder(DbAccess db)
    {
        public IEnumerable<InterneBank> FindAll() => Store.Find<InterneBank>(db, "InterneBank", null);
        public IEnumerable<InterneBank> FindByBankNr(IEnumerable<string> bankNummern) => Store.FindIn<InterneBank, string>(db, "InterneBank", "InterneBankID", bankNummern);
    }
}
