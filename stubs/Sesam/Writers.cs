// Stands in for the Sesam data layer: the writers and the factory of finders and writers. Writers run in the session's
// open transaction, if there is one, when they execute.
using Sesam.Business.Domain;
using Sesam.Components;
using Sesam.DAL.Finder;
using Sesam.DAL.Writer;

namespace Sesam.DAL.Writer
{
    using Sesam.DAL;
    using DbAccess = global::Sesam.DAL.DbAccess.DbAccess;

    public interface IBankverbindungWriter
    {
        void CreateStandardBankverbindung(Bankverbindung bankverbindung);
        void Create(Bankverbindung bankverbindung);
        void Update(Bankverbindung bankverbindung);
    }

    public interface IOffenerPostenWriter
    {
        void Insert(IEnumerable<OffenerPosten> offenePosten);
        void Update(IEnumerable<OffenerPosten> offenePosten);
        void Delete(IEnumerable<OffenerPosten> offenePosten);
    }

    public interface IEinstellungWriter
    {
        void InsertEinstellung(Einstellung einstellung);
        void UpdateEinstellung(Einstellung einstellung);
    }

    public class PersonenkontoWriter(DbAccess db)
    {
        private static string Table(Personenkonto konto) => konto is PersonenkontoKredi ? "Personenkonto_K" : "Personenkonto_D";

        /// <summary>Fails on an account number that is already stored.</summary>
        public void Insert(IEnumerable<Personenkonto> konten)
        {
            foreach (var konto in konten) Store.Insert(db, Table(konto), konto);
        }

        public void Update(IEnumerable<Personenkonto> konten)
        {
            foreach (var konto in konten) Store.Update(db, Table(konto), konto);
        }
    }

    public class AdresseWriter(DbAccess db)
    {
        public void Insert(Adresse adresse) => Store.Insert(db, "Adresse", adresse);
        public void Update(Adresse adresse) => Store.Update(db, "Adresse", adresse);
    }

    /// <summary>Each account has one standard bank connection: writing a standard connection clears the flag on its others.</summary>
    public class BankverbindungWriter(DbAccess db, NebenbuecherTyp typ) : IBankverbindungWriter
    {
        private readonly string table = typ == NebenbuecherTyp.Kreditor ? "Bankverbindung_K" : "Bankverbindung_D";

        public void CreateStandardBankverbindung(Bankverbindung bankverbindung)
        {
            bankverbindung.IstStandardBankverbindung = true;
            Create(bankverbindung);
        }

        public void Create(Bankverbindung bankverbindung)
        {
            Store.Insert(db, table, bankverbindung);
            KeepOneStandard(bankverbindung);
        }

        public void Update(Bankverbindung bankverbindung)
        {
            Store.Update(db, table, bankverbindung);
            KeepOneStandard(bankverbindung);
        }

        private void KeepOneStandard(Bankverbindung bankverbindung)
        {
            if (bankverbindung.IstStandardBankverbindung)
                Store.Execute(db, $"UPDATE \"{table}\" SET \"IstStandardBankverbindung\" = 0 WHERE \"PkID\" = @p0 AND \"BankverbindungID\" <> @p1",
                    bankverbindung.PkID, bankverbindung.BankverbindungID);
        }
    }

    /// <summary>An open item starts with its full amount open; an update moves the open balance by the change of the amount.</summary>
    public class OffenerPostenWriter(DbAccess db) : IOffenerPostenWriter
    {
        private static string Table(OffenerPosten op) => op is OffenerPostenKredi ? "OffenerPosten_K" : "OffenerPosten_D";
        private static decimal Betrag(OffenerPosten op) => op.IstFremdwaehrungsOP ? op.BruttoBetragFremdwaehrung : op.BruttoBetragLeitwaehrung;

        public void Insert(IEnumerable<OffenerPosten> offenePosten)
        {
            foreach (var op in offenePosten)
            {
                op.BruttoBetrag = op.BruttoSaldo = Betrag(op);
                Store.Insert(db, Table(op), op);
            }
        }

        public void Update(IEnumerable<OffenerPosten> offenePosten)
        {
            foreach (var op in offenePosten)
            {
                Store.Update(db, Table(op), op, nameof(OffenerPosten.BruttoBetrag), nameof(OffenerPosten.BruttoSaldo));
                Store.Execute(db, $"UPDATE \"{Table(op)}\" SET \"BruttoSaldo\" = \"BruttoSaldo\" + (@p0 - \"BruttoBetrag\"), \"BruttoBetrag\" = @p0 WHERE \"OpID\" = @p1", Betrag(op), op.OpID);
            }
        }

        public void Delete(IEnumerable<OffenerPosten> offenePosten)
        {
            foreach (var op in offenePosten) Store.Delete(db, Table(op), op);
        }
    }

    /// <summary>Settings rows are told apart by their row id (one section and key can hold several rows).</summary>
    public class EinstellungWriter(DbAccess db) : IEinstellungWriter
    {
        public void InsertEinstellung(Einstellung einstellung) => Store.Insert(db, "Einstellung", einstellung);
        public void UpdateEinstellung(Einstellung einstellung) => Store.Update(db, "Einstellung", einstellung);
    }
}

namespace Sesam.DAL
{
    using DbAccessT = global::Sesam.DAL.DbAccess.DbAccess;

    public static class DalObjectFactory
    {
        public static IPersonenkontoSqlFinder CreatePersonenkontoSqlFinder(DbAccessT db, DbTableType table) => new PersonenkontoFinder(db, table);
        public static IPersonenkontoFinder CreatePersonenkontoFinder(DbAccessT db, DbTableType table) => new PersonenkontoFinder(db, table);
        public static PersonenkontoWriter CreatePersonenkontoWriter(DbAccessT db) => new(db);
        public static IBankverbindungWriter CreateBankverbindungWriter(DbAccessT db, NebenbuecherTyp typ = NebenbuecherTyp.Debitor) => new BankverbindungWriter(db, typ);
        public static BankverbindungFinder CreateBankverbindungFinder(DbAccessT db, NebenbuecherTyp typ) => new(db, typ);
        public static KontoFinder CreateKontoFinder(DbAccessT db) => new(db);
        public static WaehrungFinder CreateWaehrungFinder(DbAccessT db) => new(db);
        public static TageskursFinder CreateTageskursFinder(DbAccessT db) => new(db);
        public static SteuersatzFinder CreateSteuersatzFinder(DbAccessT db) => new(db);
        public static BelegNummernkreisFinder CreateBelegNummernkreisFinder(DbAccessT db) => new(db);
        public static BelegFinder CreateBelegFinder(DbAccessT db) => new(db);
        public static EinstellungFinder CreateEinstellungFinder(DbAccessT db) => new(db);
        public static IEinstellungWriter CreateEinstellungWriter(DbAccessT db) => new EinstellungWriter(db);
        public static AdresseFinder CreateAdresseSqlFinder(DbAccessT db) => new(db);
        public static AdresseFinder CreateAdresseFinder(DbAccessT db) => new(db);
        public static AdresseWriter CreateAdressWriter(DbAccessT db) => new(db);
        public static KontaktFinder CreateKontaktFinder(DbAccessT db) => new(db);
        public static ZahlungsbedingungFinder CreateZahlungsbedingungFinder(DbAccessT db) => new(db);
        public static OffenerPostenFinder CreateOffenerPostenSqlFinder(DbAccessT db, DbTableType table) => new(db, table);
        public static OffenerPostenFinder CreateOffenerPostenFinder(DbAccessT db, DbTableType table) => new(db, table);
        public static IOffenerPostenWriter CreateOffenerPostenWriter(DbAccessT db) => new OffenerPostenWriter(db);
        public static BankFinder CreateBankFinder(DbAccessT db) => new(db);
        public static MahnToolFinder CreateMahnToolFinder(DbAccessT db) => new(db);
        public static InterneBankFinder CreateInterneBankFinder(DbAccessT db) => new(db);
    }
}
