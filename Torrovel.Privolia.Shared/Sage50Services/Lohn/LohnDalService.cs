using System.Globalization;
using Cytarel.Core.WebApi.Dtos.Payroll.V1_0;
using Microsoft.Data.Sqlite;
using Sesam.DAL.DbAccess;
using Torrovel.Privolia.Shared.MandateConfiguration;

namespace Torrovel.Privolia.Shared.Sage50Services.Lohn
{
    /// <summary>
    /// Class holding the logic for fetching employees from payroll.
    /// </summary>
    public class LohnDalService : ILohnDalService
    {
        /// <summary>
        /// The payroll tables in the store of the salary data folder, created when missing. AccountingPeriod holds a day
        /// of the period as text 'yyyy-MM-dd'.
        /// </summary>
        private const string CreateTables =
            "CREATE TABLE IF NOT EXISTS \"Employee\" (\"EmployeeId\" TEXT PRIMARY KEY, \"Name\" TEXT);" +
            "CREATE TABLE IF NOT EXISTS \"PayrollData\" (\"EmployeeId\" TEXT, \"SalaryTypeId\" TEXT, \"AccountingPeriod\" TEXT, \"Amount\" REAL);";

        private const string SelectPayrollData = "SELECT \"EmployeeId\", \"SalaryTypeId\", \"AccountingPeriod\", \"Amount\" FROM \"PayrollData\" ";

        /// <summary>
        /// The columns a list may be ordered by; any other orderBy orders by the first one.
        /// </summary>
        private static readonly string[] EmployeeColumns = { "EmployeeId", "Name" };
        private static readonly string[] PayrollDataColumns = { "SalaryTypeId", "EmployeeId", "AccountingPeriod", "Amount" };

        /// <summary>
        /// Initializes a new instance of the <see cref="LohnDalService"/> class.
        /// </summary>
        public LohnDalService()
        {
        }

        /// <summary>
        /// Find all employees with a list of filters.
        /// Return an empty collection if no employee found.
        /// </summary>
        /// <param name="mandantePath">Physical path of mandante.</param>
        /// <returns>A list of employees.</returns>
        public IEnumerable<Employee> EmployeeFindAll(string mandantePath, int limit, int offset, string orderBy)
        {
            // Offset 1 is the first employee of the order.
            return DalEmployeeFindAll(mandantePath, limit, offset, orderBy);
        }

        /// <summary>
        /// Find an employee with specify id mapped to the database.
        /// </summary>
        /// <param name="mandantePath">Physical path of mandante.</param>
        /// <param name="employeeId">The id of the employee.</param>
        /// <returns>An employee or null if not found.</returns>
        public Employee EmployeeFindById(string mandantePath, string employeeId)
        {
            // Null when the store holds no employee with this id.
            return DalEmployeeFindById(mandantePath, employeeId);
        }

        /// <summary>
        /// Create an employee with specify id mapped to the database.
        /// </summary>
        /// <param name="mandantePath">Physical path of mandante.</param>
        /// <param name="payrollData">The payroll data to be created.</param>
        /// <returns>The created payroll data.</returns>
        public IEnumerable<PayrollData> EmployeeCreate(string mandantePath, IEnumerable<PayrollData> payrollData)
        {
            // All rows are stored in one transaction; the result holds the stored rows.
            return DalEmployeeCreate(mandantePath, payrollData);
        }

        /// <summary>
        /// Returns the payroll data of one employee for the period holding the reference date; the
        /// result is an empty list, never null.
        /// </summary>
        public IEnumerable<PayrollData> GetByEmployeeId(string mandantePath, string tenantId, string financialYearId,string employeeId, DateTime accountingPeriodReferenceDate)
        {
            return DalGetByEmployeeId(mandantePath,tenantId,financialYearId,employeeId, accountingPeriodReferenceDate);
        }

        /// <summary>
        /// These defaults page 50 entries from offset 1, ordered by SalaryTypeId. Keep them equal
        /// to the defaults on ILohnDalService, because calls made through the interface use the
        /// interface's values.
        /// </summary>
        public IEnumerable<PayrollData> GetBySalaryTypeId(string mandantePath, string tenantId, string financialYearId, string salaryTypeId, DateTime accountingPeriodReferenceDate, int limit = 50,int offset = 1, string orderBy = "SalaryTypeId")
        {
            return DalGetBySalaryTypeId(mandantePath, tenantId, financialYearId, salaryTypeId, accountingPeriodReferenceDate, limit, offset, orderBy);
        }

        private IEnumerable<Employee> DalEmployeeFindAll(string mandantePath, int limit, int offset, string orderBy)
        {
            using var dbAccess = Open(mandantePath);
            var sql = $"SELECT \"EmployeeId\", \"Name\" FROM \"Employee\" ORDER BY \"{OrderColumn(EmployeeColumns, orderBy)}\", rowid LIMIT @p0 OFFSET @p1";
            var employees = Read(Command(dbAccess, sql, limit, offset - 1), ReadEmployee);
            return employees;
        }

        private Employee DalEmployeeFindById(string mandantePath, string employeeId)
        {
            using var dbAccess = Open(mandantePath);
            return Read(Command(dbAccess, "SELECT \"EmployeeId\", \"Name\" FROM \"Employee\" WHERE \"EmployeeId\" = @p0", employeeId), ReadEmployee).FirstOrDefault();
        }

        private IEnumerable<PayrollData> DalEmployeeCreate(string mandantePath, IEnumerable<PayrollData> payrollData)
        {
            var actualMonthData = payrollData.ToList();
            using var dbAccess = Open(mandantePath);
            using var transaction = dbAccess.DbConnection.BeginTransaction();
            foreach (var data in actualMonthData)
            {
                using var command = Command(dbAccess, "INSERT INTO \"PayrollData\" (\"EmployeeId\", \"SalaryTypeId\", \"AccountingPeriod\", \"Amount\") VALUES (@p0, @p1, @p2, @p3)",
                    data.EmployeeId, data.SalaryTypeId, Day(data.AccountingPeriod), data.Amount);
                command.Transaction = transaction;
                command.ExecuteNonQuery();
            }
            transaction.Commit();

            return actualMonthData;
        }

        private IEnumerable<PayrollData> DalGetByEmployeeId(string mandantePath, string tenantId, string financialYearId, string employeeId, DateTime accountingPeriodReferenceDate)
        {
            using var dbAccess = Open(mandantePath);
            var sql = SelectPayrollData + "WHERE \"EmployeeId\" = @p0 AND substr(\"AccountingPeriod\", 1, 7) = @p1 ORDER BY \"SalaryTypeId\", rowid";
            var actualMonthData = Read(Command(dbAccess, sql, employeeId, Month(accountingPeriodReferenceDate)), ReadPayrollData);

            return actualMonthData;
        }

        private IEnumerable<PayrollData> DalGetBySalaryTypeId(string mandantePath, string tenantId, string financialYearId, string salaryTypeId, DateTime accountingPeriodReferenceDate, int limit, int offset, string orderBy)
        {
            using var dbAccess = Open(mandantePath);
            var sql = SelectPayrollData + $"WHERE \"SalaryTypeId\" = @p0 AND substr(\"AccountingPeriod\", 1, 7) = @p1 ORDER BY \"{OrderColumn(PayrollDataColumns, orderBy)}\", rowid LIMIT @p2 OFFSET @p3";
            var actualMonthData = Read(Command(dbAccess, sql, salaryTypeId, Month(accountingPeriodReferenceDate), limit, offset - 1), ReadPayrollData);

            return actualMonthData;
        }

        /// <summary>
        /// Opens the store of the salary data folder through the data layer and creates the payroll tables if missing.
        /// </summary>
        private static DbAccess Open(string mandantePath)
        {
            var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
            using var command = Command(dbAccess, CreateTables);
            command.ExecuteNonQuery();
            return dbAccess;
        }

        private static SqliteCommand Command(DbAccess dbAccess, string sql, params object[] args)
        {
            var command = dbAccess.DbConnection.CreateCommand();
            command.CommandText = sql;
            for (var i = 0; i < args.Length; i++)
                command.Parameters.AddWithValue($"@p{i}", args[i] ?? DBNull.Value);
            return command;
        }

        private static List<T> Read<T>(SqliteCommand command, Func<SqliteDataReader, T> read)
        {
            using (command)
            using (var reader = command.ExecuteReader())
            {
                var result = new List<T>();
                while (reader.Read())
                    result.Add(read(reader));
                return result;
            }
        }

        private static Employee ReadEmployee(SqliteDataReader reader) =>
            new Employee { EmployeeId = reader.GetValue(0) as string, Name = reader.GetValue(1) as string };

        private static PayrollData ReadPayrollData(SqliteDataReader reader) => new PayrollData
        {
            EmployeeId = reader.GetValue(0) as string,
            SalaryTypeId = reader.GetValue(1) as string,
            AccountingPeriod = DateTime.ParseExact(reader.GetString(2), "yyyy-MM-dd", CultureInfo.InvariantCulture),
            Amount = reader.GetDecimal(3),
        };

        private static string OrderColumn(string[] columns, string orderBy) => columns.Contains(orderBy) ? orderBy : columns[0];

        private static string Day(DateTime date) => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        private static string Month(DateTime date) => date.ToString("yyyy-MM", CultureInfo.InvariantCulture);
    }
}
