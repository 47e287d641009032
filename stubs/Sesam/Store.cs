// Stands in for the Sesam data layer: the SQLite store of one mandate and the database access objects.
//
// Store layout: one file "sesam.db" in the mandate directory; the tables below are created when it is first opened.
// Every table has "RecordId" INTEGER PRIMARY KEY and "Revision" INTEGER, then its columns: text columns default to '',
// columns marked :i are INTEGER (ints, flags 0/1), :d are REAL (amounts), all default 0. Enums are stored by member
// name (e.g. KontoTyp 'Bestand'), dates as text 'yyyy-MM-dd[ HH:mm:ss]'. The last field is the unique key.
//   Einstellung        Section Key Wert (Section/Key: EinstellungSection/EinstellungKey names)        key RecordId
//                      AllgemeineEinstellungen: Leitwaehrung, Mandant*, the year and booking period dates (local day),
//                      the rounding flags (1/0); Buchen: DefaultBuchungBelegNummernkreis (a range id)
//   BelegNummernkreis  BelegNummernkreisID NaechsteBelegNummer:i LetzteBelegNummer:i GegenkontoID
//   Konto              KontoID Bezeichnung KontoTyp IstSollKonto:i IstFremdwaehrungsKonto:i FremdwaehrungKuerzel
//                      StandardSteuersatzID StandardKostenstelleID Gesperrt:i
//   Waehrung           Kuerzel Name Kurs:d Einheiten:i IstAktiviert:i
//   Tageskurs          Kuerzel GueltigAbDatumZeitUTC MittelKurs:d                                    key Kuerzel+date
//   Steuersatz         SteuersatzID SteuersatzFaktor:d QuoteFaktor:d SteuerKontoID Buchungstext EingabewertIstNettobetrag:i
//   Zahlungsbedingung  ZahlungsbedingungID Text
//   Kontakt            AdresseID KontaktTyp Name Vorname                                              key RecordId
//   Bank               BankId BankKto BankZeile1..4 Swift BankIdNeu HqId
//   InterneBank        InterneBankID ... (the InterneBank properties)
//   Mahnverfahren      MahnverfahrenID:i Name
//   Adresse, Personenkonto_K/_D, Bankverbindung_K/_D, OffenerPosten_K/_D, Beleg, Buchung: written by the writers.
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Globalization;
using Microsoft.Data.Sqlite;
using Sesam.Business.Domain;
using Sesam.Components.Configuration.Mandate;

namespace Sesam.DAL
{
    using DbAccessT = global::Sesam.DAL.DbAccess.DbAccess;

    /// <summary>A plain row of a table that has no domain object of its own.</summary>
    internal sealed class Row : DomainObject { }

    internal static class Store
    {
        internal const string FileName = "sesam.db";
        private const string Personenkonto = "m_PkKey:i m_AdrId m_SortId m_SortId2 m_Bezeichnung m_Bezeichnung2 notActive:i m_KreditLim:d m_KtoId m_GKtoId m_KontaktPer m_KontaktPer2 m_KontaktTel m_KundenNr m_ZbId m_Code m_Code2 m_BankNr m_EgIdent reserved m_VKtoId reserved2 m_EbppId m_MahnId:i stampid stampdate|m_PkKey";
        private const string Bankverbindung = "PkID:i BankverbindungID IstStandardBankverbindung:i ZahlungsartTyp BankId KontoNummerBankPost KontoNummerIBAN ESRTeilnehmerNummerKreditor|PkID BankverbindungID";
        private const string OffenerPosten = "OpID PkID:i ValutaDatum RechnungsDatum FaelligDatum OffenerPostenTyp ZahlungsbedingungID ESRNummer Referenz BuchungsText BankNr BruttoBetragLeitwaehrung:d BruttoBetragFremdwaehrung:d IstFremdwaehrungsOP:i BruttoBetrag:d BruttoSaldo:d MahnStufe:i RevisionInfoID:i BankID KontoNummerIBAN KontoNummerBankPost Zahlungsart|OpID";

        private static readonly Dictionary<string, string> Tables = new()
        {
            ["Einstellung"] = "Section Key Wert|RecordId",
            ["BelegNummernkreis"] = "BelegNummernkreisID NaechsteBelegNummer:i LetzteBelegNummer:i GegenkontoID|BelegNummernkreisID",
            ["Konto"] = "KontoID Bezeichnung KontoTyp IstSollKonto:i IstFremdwaehrungsKonto:i FremdwaehrungKuerzel StandardSteuersatzID StandardKostenstelleID Gesperrt:i|KontoID",
            ["Waehrung"] = "Kuerzel Name Kurs:d Einheiten:i IstAktiviert:i|Kuerzel",
            ["Tageskurs"] = "Kuerzel GueltigAbDatumZeitUTC MittelKurs:d|Kuerzel GueltigAbDatumZeitUTC",
            ["Steuersatz"] = "SteuersatzID SteuersatzFaktor:d QuoteFaktor:d SteuerKontoID Buchungstext EingabewertIstNettobetrag:i|SteuersatzID",
            ["Zahlungsbedingung"] = "ZahlungsbedingungID Text|ZahlungsbedingungID",
            ["Kontakt"] = "AdresseID KontaktTyp Name Vorname|RecordId",
            ["Bank"] = "BankId BankKto BankZeile1 BankZeile2 BankZeile3 BankZeile4 Swift BankIdNeu HqId|BankId",
            ["InterneBank"] = "InterneBankID InterneBankTyp IstInLiquiditaetsPlanungUnterdrueckt:i ZahlungsFreigabeTyp BankID FibuKontoID KontoNummerBankPost KontoNummerIBAN QRIID KontoNummerQRIBAN Kreditlimite:d EsrNummer KontoBeschreibung EbankingSyncDatumZeitUTC EbankingSyncKontosaldo:d DtaAuftraggeberID DtaSenderID|InterneBankID",
            ["Mahnverfahren"] = "MahnverfahrenID:i Name|MahnverfahrenID",
            ["Adresse"] = "m_AdrId m_SortId m_Anrede m_Firma m_Zusatz1 m_Zusatz2 m_Strasse m_Plz m_Ort m_Land m_Briefanrede m_Sprache m_FibuKonto m_TelefonG m_TelefonP m_Natel m_Telefax m_Code stampid m_EMail m_HomePage m_SortId2 m_Anrede2 m_Firma2 m_Zusatz1_2 m_Zusatz2_2 m_Strasse2 m_Plz2 m_Ort2 m_EMail2 m_HomePage2 stampdate|m_AdrId",
            ["Personenkonto_K"] = Personenkonto,
            ["Personenkonto_D"] = Personenkonto,
            ["Bankverbindung_K"] = Bankverbindung,
            ["Bankverbindung_D"] = Bankverbindung,
            ["OffenerPosten_K"] = OffenerPosten,
            ["OffenerPosten_D"] = OffenerPosten,
            ["Beleg"] = "BelegNummer:i BuchungsDatum DokumentID BuchungsUrsprung BuchungsMaskeTyp OpID_EntstandenerOP PkID_EntstandenerOP:i|BelegNummer",
            ["Buchung"] = "BelegNummer:i Pos:i ParentPos:i KontoID IstSollBuchung:i BuchungsTyp BuchungsText NettoBetragLeitwaehrung:d SteuerBetragLeitwaehrung:d BruttoBetragLeitwaehrung:d BruttoBetragFremdwaehrung:d SteuersatzID OpID|RecordId",
        };

        private static readonly Dictionary<string, string[]> Columns = Tables.ToDictionary(t => t.Key, t => t.Value.Split('|')[0].Split(' ').Select(c => c.Split(':')[0]).ToArray());
        private static readonly Dictionary<string, string[]> Keys = Tables.ToDictionary(t => t.Key, t => t.Value.Split('|')[1].Split(' '));
        private static readonly ConcurrentDictionary<string, bool> Created = new();

        private static string Q(string name) => $"\"{name}\"";

        private static string Ddl(string table, string layout)
        {
            var parts = layout.Split('|');
            var columns = parts[0].Split(' ').Select(c => c.Split(':')).Select(c => $"{Q(c[0])} " + (c.Length == 1 ? "TEXT DEFAULT ''" : c[1] == "i" ? "INTEGER DEFAULT 0" : "REAL DEFAULT 0"));
            var unique = parts[1] == "RecordId" ? "" : $", UNIQUE({string.Join(", ", parts[1].Split(' ').Select(Q))})";
            return $"CREATE TABLE IF NOT EXISTS {Q(table)} (\"RecordId\" INTEGER PRIMARY KEY, \"Revision\" INTEGER DEFAULT 0, {string.Join(", ", columns)}{unique});";
        }

        /// <summary>Opens the mandate's store; the tables are created when the file is first opened.</summary>
        internal static SqliteConnection Open(string mandatePath)
        {
            var file = Path.Combine(mandatePath, FileName);
            var isNew = !File.Exists(file) || !Created.ContainsKey(file);
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Mode = SqliteOpenMode.ReadWriteCreate }.ToString());
            connection.Open();
            if (isNew)
            {
                using var command = connection.CreateCommand();
                command.CommandText = "PRAGMA journal_mode=WAL;" + string.Concat(Tables.Select(t => Ddl(t.Key, t.Value)));
                command.ExecuteNonQuery();
                Created[file] = true;
            }
            return connection;
        }

        private static object ToDb(object value) => value switch
        {
            null => DBNull.Value,
            Enum e => e.ToString(),
            bool b => b ? 1L : 0L,
            decimal d => (double)d,
            DateTime t => t.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture),
            _ => value,
        };

        /// <summary>A date as the text its column comparisons use (the day part of the stored dates).</summary>
        internal static string Day(DateTime value) => value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        private static SqliteCommand Command(DbAccessT db, string sql, IEnumerable<object> args)
        {
            var command = db.DbConnection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = db.TransactionManager.Current;
            var i = 0;
            foreach (var arg in args)
                command.Parameters.AddWithValue($"@p{i++}", ToDb(arg));
            return command;
        }

        internal static int Execute(DbAccessT db, string sql, params object[] args)
        {
            using var command = Command(db, sql, args);
            return command.ExecuteNonQuery();
        }

        internal static object Scalar(DbAccessT db, string sql, params object[] args)
        {
            using var command = Command(db, sql, args);
            var result = command.ExecuteScalar();
            return result is DBNull ? null : result;
        }

        /// <summary>Reads rows into fresh objects. orderBy must name a column of the table, else the first key column is used.</summary>
        internal static List<T> Query<T>(DbAccessT db, Func<T> create, string table, string where, string orderBy, int limit, int offset, params object[] args) where T : DomainObject
        {
            var order = Columns[table].Contains(orderBy) ? orderBy : Keys[table][0];
            var sql = $"SELECT * FROM {Q(table)}{(where == null ? "" : " WHERE " + where)} ORDER BY {Q(order)}, \"RecordId\" LIMIT @p{args.Length} OFFSET @p{args.Length + 1}";
            using var command = Command(db, sql, args.Append(limit).Append(offset));
            using var reader = command.ExecuteReader();
            var result = new List<T>();
            while (reader.Read())
            {
                var item = create();
                for (var i = 0; i < reader.FieldCount; i++)
                    item[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                result.Add(item);
            }
            return result;
        }

        internal static List<T> Find<T>(DbAccessT db, string table, string where, params object[] args) where T : DomainObject, new() =>
            Query(db, () => new T(), table, where, null, -1, 0, args);

        /// <summary>The rows whose column holds one of the ids; null and empty ids are left out, each row comes once.</summary>
        internal static List<T> FindIn<T, TId>(DbAccessT db, Func<T> create, string table, string column, IEnumerable<TId> ids, string orderBy = null) where T : DomainObject
        {
            var list = ids.Where(id => id != null && !(id is string { Length: 0 })).Distinct().Cast<object>().ToArray();
            return list.Length == 0 ? new List<T>()
                : Query(db, create, table, $"{Q(column)} IN ({string.Join(", ", list.Select((_, i) => $"@p{i}"))})", orderBy, -1, 0, list);
        }

        internal static List<T> FindIn<T, TId>(DbAccessT db, string table, string column, IEnumerable<TId> ids) where T : DomainObject, new() =>
            FindIn(db, () => new T(), table, column, ids);

        /// <summary>Inserts the columns the object holds; the store assigns the RecordId.</summary>
        internal static void Insert(DbAccessT db, string table, DomainObject item)
        {
            var columns = Columns[table].Where(item.Values.ContainsKey).ToList();
            Execute(db, columns.Count == 0 ? $"INSERT INTO {Q(table)} DEFAULT VALUES"
                : $"INSERT INTO {Q(table)} ({string.Join(", ", columns.Select(Q))}) VALUES ({string.Join(", ", columns.Select((_, i) => $"@p{i}"))})",
                columns.Select(c => item[c]).ToArray());
            item.RecordId = (long)Scalar(db, "SELECT last_insert_rowid()");
        }

        /// <summary>Writes the columns the object holds to the row with the same key and counts up its revision.</summary>
        internal static void Update(DbAccessT db, string table, DomainObject item, params string[] leaveOut)
        {
            var keys = Keys[table];
            var columns = Columns[table].Where(c => item.Values.ContainsKey(c) && !keys.Contains(c) && !leaveOut.Contains(c)).ToList();
            var set = columns.Select((c, i) => $"{Q(c)} = @p{i}").Append("\"Revision\" = \"Revision\" + 1");
            var sql = $"UPDATE {Q(table)} SET {string.Join(", ", set)} WHERE {KeyCondition(keys, columns.Count)}";
            if (Execute(db, sql, columns.Concat(keys).Select(c => item[c]).ToArray()) == 0)
                throw new InvalidOperationException($"{table}: there is no stored row {string.Join("/", keys.Select(k => item[k]))} to update.");
        }

        internal static void Delete(DbAccessT db, string table, DomainObject item)
        {
            var keys = Keys[table];
            if (Execute(db, $"DELETE FROM {Q(table)} WHERE {KeyCondition(keys, 0)}", keys.Select(k => item[k]).ToArray()) == 0)
                throw new InvalidOperationException($"{table}: there is no stored row {string.Join("/", keys.Select(k => item[k]))} to delete.");
        }

        private static string KeyCondition(string[] keys, int first) => string.Join(" AND ", keys.Select((k, i) => $"{Q(k)} = @p{first + i}"));
    }
}

namespace Sesam.DAL.DbAccess
{
    using Sesam.DAL;

    /// <summary>
    /// A session on one mandate's store. Opened while another session of the same mandate holds an open transaction in
    /// the same flow, it joins that session's connection and transaction.
    /// </summary>
    public sealed class DbAccess : IDisposable
    {
        private static readonly AsyncLocal<ImmutableDictionary<string, DbAccess>> Ambient = new();
        private readonly DbAccess owner;
        private SqliteConnection connection;

        internal DbAccess(MandateConfiguration configuration)
        {
            MandatePath = configuration.MandatePath;
            if (Ambient.Value != null && Ambient.Value.TryGetValue(MandatePath, out var open) && open.TransactionManager.HasTransactions)
                owner = open;
            TransactionManager = owner?.TransactionManager ?? new TransactionManager(this);
        }

        internal string MandatePath { get; }
        public TransactionManager TransactionManager { get; }
        public SqliteConnection DbConnection
        {
            get
            {
                TryOpenSessionIfNotOpen();
                return owner?.DbConnection ?? connection;
            }
        }

        public void TryOpenSessionIfNotOpen()
        {
            if (owner == null && connection == null)
                connection = Store.Open(MandatePath);
        }

        internal static void Enter(DbAccess db) => Ambient.Value = (Ambient.Value ?? ImmutableDictionary<string, DbAccess>.Empty).SetItem(db.MandatePath, db);

        internal static void Leave(DbAccess db)
        {
            if (Ambient.Value != null && Ambient.Value.TryGetValue(db.MandatePath, out var open) && open == db)
                Ambient.Value = Ambient.Value.Remove(db.MandatePath);
        }

        /// <summary>Runs the action in the open transaction (behind a savepoint) or, without one, in a transaction of its own.</summary>
        internal void RunInTransaction(Action action)
        {
            var current = TransactionManager.Current;
            if (current != null)
            {
                current.Save("sesam");
                try { action(); current.Release("sesam"); }
                catch { current.Rollback("sesam"); throw; }
                return;
            }
            using var transaction = DbConnection.BeginTransaction();
            TransactionManager.PushTransaction(transaction);
            try { action(); transaction.Commit(); }
            finally { TransactionManager.PopTransaction(); }
        }

        public void Dispose()
        {
            if (owner != null) return;
            connection?.Dispose();
            connection = null;
        }
    }

    public sealed class TransactionManager
    {
        private readonly Stack<SqliteTransaction> transactions = new();
        private readonly DbAccess session;

        internal TransactionManager(DbAccess session) => this.session = session;

        public bool HasTransactions => transactions.Count > 0;
        internal SqliteTransaction Current => transactions.Count > 0 ? transactions.Peek() : null;

        public void PushTransaction(SqliteTransaction transaction)
        {
            transactions.Push(transaction);
            DbAccess.Enter(session);
        }

        public SqliteTransaction PopTransaction()
        {
            var transaction = transactions.Pop();
            if (transactions.Count == 0) DbAccess.Leave(session);
            return transaction;
        }
    }

    public static class DbAccessFactory
    {
        public static DbAccess CreateDbAccess(MandateConfiguration configuration) => new(configuration);
    }
}
