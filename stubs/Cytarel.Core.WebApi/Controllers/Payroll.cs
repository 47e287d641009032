// Stand-in for the core Web API contract package (Cytarel.Core.WebApi): the Payroll controller bases (V1 and V2).

using Cytarel.Core.WebApi.Dtos.Payroll.V1_0;
using Microsoft.AspNetCore.Mvc;

namespace Cytarel.Core.WebApi.Controllers.Payroll.V1_0
{
    using Cytarel.Core.WebApi.AppServices.Payroll.V1_0;

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class EmployeesControllerBase : ControllerBase
    {
        protected EmployeesControllerBase(IEmployeeAppService employeeAppService) => EmployeeAppService = employeeAppService;

        protected IEmployeeAppService EmployeeAppService { get; }

        [HttpGet]
        public abstract IActionResult GetAll(string tenantId, string financialYearId, [FromQuery] DateTime lastModifiedDate, [FromQuery] int limit = 50, [FromQuery] int offset = 1, [FromQuery] string orderBy = "EmployeeId");

        [HttpGet("{employeeId}")]
        public abstract IActionResult GetById(string tenantId, string financialYearId, string employeeId);
    }

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class PayrollDataControllerBase : ControllerBase
    {
        protected PayrollDataControllerBase(IPayrollDataAppService payrollDataAppService) => PayrollDataAppService = payrollDataAppService;

        protected IPayrollDataAppService PayrollDataAppService { get; }

        [HttpPost]
        public abstract IActionResult Create(string tenantId, string financialYearId, [FromBody] IEnumerable<PayrollData> payrollData);
    }
}

namespace Cytarel.Core.WebApi.Controllers.Payroll.V2_0
{
    using Cytarel.Core.WebApi.AppServices.Payroll.V2_0;

    [Route("Api/v{version:apiVersion}/Tenants/{tenantId}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class PayrollDataControllerBase : ControllerBase
    {
        protected PayrollDataControllerBase(IPayrollDataAppService payrollDataAppService) => PayrollDataAppService = payrollDataAppService;

        protected IPayrollDataAppService PayrollDataAppService { get; }

        [HttpGet("Employees/{employeeId}")]
        public abstract IActionResult GetByEmployeeId(string tenantId, string financialYearId, string employeeId, [FromQuery] DateTime accountingPeriodReferenceDate);

        [HttpGet("SalaryTypes/{salaryTypeId}")]
        public abstract IActionResult GetBySalaryTypeId(string tenantId, string financialYearId, string salaryTypeId, [FromQuery] DateTime accountingPeriodReferenceDate,
            [FromQuery] int limit = 50, [FromQuery] int offset = 1, [FromQuery] string orderBy = "SalaryTypeId");
    }
}
