// Stands in for the Sesam data layer: voucher composition and the voucher write transactions.
using Sesam.Business.Domain;
using Sesam.Components.Configuration.Mandate;
using Sesam.DAL;
using Sesam.DAL.Finder;

namespace Sesam.Business.Selection
{
    public enum AuswahlKontoTyp { FibuKonten, Kostenstellen }
}

namespace Sesam.Business.Buchen
{
    using DbAccess = global::Sesam.DAL.DbAccess.DbAccess;

    /// <summary>Adds postings to a voucher: one per ledger line, its cost postings under it. Amounts are gross, in key currency.</summary>
    public class BelegComposer
    {
        private readonly DbAccess db;
        private readonly Beleg beleg;

        /// <summary>Notes whether the voucher's number is a stored voucher, which the voucher then replaces when written.</summary>
        public BelegComposer(DbAccess db, Beleg beleg)
        {
            (this.db, this.beleg) = (db, beleg);
            beleg.ErsetztGespeicherten = new BelegFinder(db).GetNextFreeBelegNummer(beleg.BelegNummer) != beleg.BelegNummer;
        }

        public Buchung CreateFibuBuchungOhneSteuer(string kontoId, SollHaben sollHaben, string text, decimal betrag, decimal fremdwaehrungsBetrag) =>
            Add(beleg.Buchungen, kontoId, sollHaben == SollHaben.Soll, text, betrag, 0m, fremdwaehrungsBetrag, null);

        /// <summary>The tax is the part of the gross amount the rate makes up: gross * f / (1 + f), rounded to cents.</summary>
        public Buchung CreateFibuBuchungMitSteuer(string kontoId, SollHaben sollHaben, string text, decimal betrag, decimal fremdwaehrungsBetrag, Steuersatz steuersatz)
        {
            var steuer = Math.Round(betrag * steuersatz.SteuersatzFaktor / (1 + steuersatz.SteuersatzFaktor), 2, MidpointRounding.AwayFromZero);
            return Add(beleg.Buchungen, kontoId, sollHaben == SollHaben.Soll, text, betrag, steuer, fremdwaehrungsBetrag, steuersatz.SteuersatzID);
        }

        public Buchung CreateKostenstellenBuchung(Buchung fibuBuchung, string kostenstelleId, decimal betrag) =>
            Add(fibuBuchung.KostenstellenBuchungen, kostenstelleId, fibuBuchung.IstSollBuchung, fibuBuchung.BuchungsText, betrag, 0m, 0m, null);

        private Buchung Add(List<Buchung> liste, string kontoId, bool soll, string text, decimal brutto, decimal steuer, decimal fremd, string steuersatzId)
        {
            var buchung = new Buchung
            {
                KontoID = kontoId, IstSollBuchung = soll, BuchungsTyp = BuchungsTyp.Normal, BuchungsText = text, BruttoBetragLeitwaehrung = brutto,
                SteuerBetragLeitwaehrung = steuer, NettoBetragLeitwaehrung = brutto - steuer, BruttoBetragFremdwaehrung = fremd, SteuersatzID = steuersatzId,
                KontoUnbekannt = new KontoFinder(db).FindByKontoID(kontoId) == null,
            };
            liste.Add(buchung);
            beleg.Verknuepfen();
            return buchung;
        }
    }
}

namespace Sesam.Business.Transaction
{
    using DbAccess = global::Sesam.DAL.DbAccess.DbAccess;

    /// <summary>Runs in one transaction (or behind a savepoint of the open one) and reports a failure instead of throwing.</summary>
    public abstract class BelegTransaction(MandateConfiguration configuration)
    {
        public bool EndedSuccessfully { get; private set; }
        public string FailureDescription { get; private set; }

        public void Execute()
        {
            try
            {
                using var db = global::Sesam.DAL.DbAccess.DbAccessFactory.CreateDbAccess(configuration);
                db.RunInTransaction(() => Run(db));
                EndedSuccessfully = true;
            }
            catch (Exception e)
            {
                EndedSuccessfully = false;
                FailureDescription = e.Message;
            }
        }

        private protected abstract void Run(DbAccess db);
    }

    /// <summary>
    /// Writes the vouchers in order. A voucher composed on a stored voucher's number replaces it; a new voucher takes the
    /// next free number from its own on, as does a number already used earlier in the batch. The open item a voucher
    /// created is noted on its postings.
    /// </summary>
    public class InsertBelegTransaction(MandateConfiguration configuration, IEnumerable<Beleg> belege) : BelegTransaction(configuration)
    {
        private protected override void Run(DbAccess db)
        {
            var vergeben = new HashSet<int>();
            var finder = new BelegFinder(db);
            foreach (var beleg in belege)
            {
                if (!beleg.ErsetztGespeicherten)
                    beleg.BelegNummer = finder.GetNextFreeBelegNummer(beleg.BelegNummer);
                while (!vergeben.Add(beleg.BelegNummer))
                    beleg.BelegNummer = finder.GetNextFreeBelegNummer(beleg.BelegNummer + 1);
                Store.Execute(db, "DELETE FROM \"Buchung\" WHERE \"BelegNummer\" = @p0", beleg.BelegNummer);
                Store.Execute(db, "DELETE FROM \"Beleg\" WHERE \"BelegNummer\" = @p0", beleg.BelegNummer);
                Store.Insert(db, "Beleg", beleg);
                var pos = 0;
                foreach (var buchung in beleg.Buchungen)
                {
                    if (beleg.IstEntstehungsbelegOP) buchung.OpID = beleg.OpID_EntstandenerOP;
                    var parent = Write(db, beleg, buchung, ++pos, 0);
                    foreach (var kosten in buchung.KostenstellenBuchungen)
                        Write(db, beleg, kosten, ++pos, parent);
                }
            }
        }

        private static int Write(DbAccess db, Beleg beleg, Buchung buchung, int pos, int parent)
        {
            buchung["BelegNummer"] = beleg.BelegNummer;
            buchung["Pos"] = pos;
            buchung["ParentPos"] = parent;
            Store.Insert(db, "Buchung", buchung);
            return pos;
        }
    }

    /// <summary>Deletes the vouchers with the given numbers; a number with no voucher fails the whole batch.</summary>
    public class DeleteBelegTransaction(IEnumerable<int> belegNummern, MandateConfiguration configuration) : BelegTransaction(configuration)
    {
        private protected override void Run(DbAccess db)
        {
            foreach (var nummer in belegNummern)
            {
                Store.Execute(db, "DELETE FROM \"Buchung\" WHERE \"BelegNummer\" = @p0", nummer);
                if (Store.Execute(db, "DELETE FROM \"Beleg\" WHERE \"BelegNummer\" = @p0", nummer) == 0)
                    throw new InvalidOperationException($"There is no voucher {nummer} to delete.");
            }
        }
    }
}
