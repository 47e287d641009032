using Cytarel.Core.WebApi.Dtos.Payroll.V1_0;

namespace Torrovel.Privolia.Shared.Sage50Services.Lohn
{
    /// <summary>
    /// Class holding the logic for fetching employees from payroll.
    /// </summary>
    public class LohnDalService : ILohnDalService
    {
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
            // Delegates to the private implementation, which ignores every argument and returns a
            // new empty list, so callers get zero employees rather than null.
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
            // The private implementation always returns a newly constructed Employee, so this
            // never returns null for any id.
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
            // The payroll data passed in is not read; the result is always a new empty list.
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
            // The list stays empty; limit, offset and orderBy are not applied.
            var employees = new List<Employee>();
            var previousTime = DateTime.Now;
            var elapsedMilisec = DateTime.Now.Millisecond - previousTime.Millisecond;
            return employees;
        }

        private Employee DalEmployeeFindById(string mandantePath, string employeeId)
        {
            return new Employee();
        }

        private IEnumerable<PayrollData> DalEmployeeCreate(string mandantePath, IEnumerable<PayrollData> payrollData)
        {
            var actualMonthData = new List<PayrollData>();
            var employee = new Employee();
            var previousTime = DateTime.Now;
            var elapsedMilisec = DateTime.Now.Millisecond - previousTime.Millisecond;

            return actualMonthData;
        }

        private IEnumerable<PayrollData> DalGetByEmployeeId(string mandantePath, string tenantId, string financialYearId, string employeeId, DateTime accountingPeriodReferenceDate)
        {
            var actualMonthData = new List<PayrollData>();
            var employee = new Employee();
            var previousTime = DateTime.Now;
            var elapsedMilisec = DateTime.Now.Millisecond - previousTime.Millisecond;

            return actualMonthData;
        }

        private IEnumerable<PayrollData> DalGetBySalaryTypeId(string mandantePath, string tenantId, string financialYearId, string salaryTypeId, DateTime accountingPeriodReferenceDate, int limit, int offset, string orderBy)
        {
            var actualMonthData = new List<PayrollData>();
            var employee = new Employee();
            var previousTime = DateTime.Now;
            var elapsedMilisec = DateTime.Now.Millisecond - previousTime.Millisecond;

            return actualMonthData;
        }

    }
}
