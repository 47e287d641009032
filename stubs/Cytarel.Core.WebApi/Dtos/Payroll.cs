// Stand-in for the core Web API contract package (Cytarel.Core.WebApi): the Payroll DTOs.

namespace Cytarel.Core.WebApi.Dtos.Payroll.V1_0
{
    public class Employee
    {
    }

    public class PayrollData
    {
    }
}
