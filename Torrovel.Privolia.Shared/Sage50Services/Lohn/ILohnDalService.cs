using Cytarel.Core.WebApi.Dtos.Payroll.V1_0;

namespace Torrovel.Privolia.Shared.Sage50Services.Lohn
{
    /// <summary>
    /// Interfaces for the payroll DAL service for fetching employees and payroll data.
    /// </summary>
    public interface ILohnDalService
    { 
        /// <summary>
        /// Find all employees.
        /// </summary>
        /// <param name="mandantePath">Physical path of mandante.</param>
        /// <returns>A list of employees.</returns>
        IEnumerable<Employee> EmployeeFindAll(string mandantePath, int limit, int offset, string orderBy);

        /// <summary>
        /// Find an employee with specify id mapped to the database.
        /// </summary>
        /// <param name="mandantePath">Physical path of mandante.</param>
        /// <param name="employeeId">The id of the employee.</param>
        /// <returns>An employee or null if not found.</returns>
        Employee EmployeeFindById(string mandantePath, string employeeId);

        /// <summary>
        /// Create an employee mapped to the database.
        /// </summary>
        /// <param name="mandantePath">Physical path of mandante.</param>
        /// <param name="payrollData">The payroll data to be created.</param>
        /// <returns>The created payroll data.</returns>
        IEnumerable<PayrollData>EmployeeCreate(string mandantePath, IEnumerable<PayrollData> payrollData);

        /// <summary>
        /// Find an payroll data with specify id mapped to the database.
        /// </summary>
        /// <param name="mandantePath">Physical path of mandante.</param>
        /// <param name="employeeId">The id of the employee.</param>
        /// <returns>The payroll data of the employee.</returns>
        IEnumerable<PayrollData> GetByEmployeeId(string mandantePath, string tenantId, string financialYearId, string employeeId, DateTime accountingPeriodReferenceDate);

        /// <summary>
        /// Find an payroll data with specify id mapped to the database.
        /// </summary>
        /// <param name="mandantePath">Physical path of mandante.</param>
        /// <param name="salaryTypeId">The id of the salary type.</param>
        /// <returns>The payroll data of the salary type.</returns>
        IEnumerable<PayrollData> GetBySalaryTypeId(string mandantePath, string tenantId, string financialYearId, string salaryTypeId, DateTime accountingPeriodReferenceDate, int limit = 50, int offset = 1, string orderBy = "SalaryTypeId");
    }
}
