// Stand-in for the core Web API contract package (Cytarel.Core.WebApi): the Payroll app service interfaces (V1 and V2).

using Cytarel.Core.WebApi.Dtos.Payroll.V1_0;

namespace Cytarel.Core.WebApi.AppServices.Payroll.V1_0
{
    public interface IEmployeeAppService
    {
        IEnumerable<Employee> GetAll(string authId, string tenantId, string financialYearId, DateTime lastModifiedDate, int limit, int offset, string orderBy);
        Employee GetById(string authId, string tenantId, string financialYearId, string employeeId);
    }

    public interface IPayrollDataAppService
    {
        IEnumerable<PayrollData> Create(string authId, string tenantId, string financialYearId, IEnumerable<PayrollData> payrollData);
    }
}

namespace Cytarel.Core.WebApi.AppServices.Payroll.V2_0
{
    public interface IPayrollDataAppService
    {
        IEnumerable<PayrollData> GetByEmployeeId(string authId, string tenantId, string financialYearId, string employeeId, DateTime accountingPeriodReferenceDate);
        IEnumerable<PayrollData> GetBySalaryTypeId(string authId, string tenantId, string financialYearId, string salaryTypeId, DateTime accountingPeriodReferenceDate, int limit, int offset, string orderBy);
    }
}
