namespace Torrovel.Privolia.Payroll.WebApi.Api.V1_0
{
    using System;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Options;
    using Torrovel.Privolia.Payroll.WebApi.Configuration;
    using Cytarel.Core.WebApi.AppServices.Payroll.V1_0;
    using Cytarel.Core.WebApi.Controllers.Payroll.V1_0;
    using Torrovel.Privolia.Payroll.AppService;
    using Torrovel.Privolia.Payroll.WebApi.Api.V1_0.Authorization;
    using Torrovel.Privolia.Shared.Extensions;

    /// <summary>
    /// Employee-REST-API
    /// überschreibt Methoden aus <see cref="T:Cytarel.Core.WebApi.Controllers.Payroll.EmployeesController"/>.
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight]
    public class EmployeesController : EmployeesControllerBase
    {
        /// <summary>
        /// <see cref="Sage50LohnConfiguration#MandantConfigFileName"/> - zusätzliche Information im Header enthalten
        /// </summary>
        private readonly Sage50LohnConfiguration sage50LohnConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmployeesController"/> class.
        /// </summary>
        /// <param name="employeeAppService">The employee app service.</param>
        /// <param name="sage50LohnConfiguration">The options.</param>
        public EmployeesController(IEmployeeAppService employeeAppService, IOptions<Sage50LohnConfiguration> sage50LohnConfiguration)
            : base(employeeAppService)
        {
            this.sage50LohnConfiguration = sage50LohnConfiguration.Value;
            // Throws at construction unless the injected employee service derives from
            // AppServiceBase, because the config file name is set through that type.
            var appService = (AppServiceBase)base.EmployeeAppService;
            // Must run before any action, since the app service reads the tenant configuration
            // file name when queried.
            appService.TenantConfigFileName = this.sage50LohnConfiguration.MandantConfigFileName;
        }

        /// <summary>
        /// Gets all Dto.Employees.
        /// </summary>
        public override IActionResult GetAll(string tenantId, string financialYearId, [FromQuery] DateTime lastModifiedDate, [FromQuery] int limit = 50, [FromQuery] int offset = 1, [FromQuery] string orderBy = "EmployeeId")
        {
            // Always 200: the result is returned even when null or empty, unlike GetById. Paging
            // defaults are limit 50, offset 1, ordered by EmployeeId.
            return Ok(EmployeeAppService.GetAll(User.GetSageCloudIdentityId(), tenantId, financialYearId, lastModifiedDate, limit, offset, orderBy));
        }

        /// <summary>
        /// Gets the employee filtered by identifier.
        /// </summary>
        public override IActionResult GetById(string tenantId, string financialYearId, string employeeId)
        {
            var employee = EmployeeAppService.GetById(User.GetSageCloudIdentityId(), tenantId, financialYearId, employeeId);

            // A null employee gives 404.
            return employee != null ? Ok(employee) : NotFound();
        }
    }
}
