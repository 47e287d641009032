// Stand-in for the core Web API contract package (Cytarel.Core.WebApi): the Payroll DTOs.

namespace Cytarel.Core.WebApi.Dtos.Payroll.V1_0
{
    public class Employee
    {
        public string EmployeeId { get; set; }
        public string Name { get; set; }
    }

    public class PayrollData
    {
        public string EmployeeId { get; set; }
        public string SalaryTypeId { get; set; }
        public DateTime AccountingPeriod { get; set; }
        public decimal Amount { get; set; }
    }
}
