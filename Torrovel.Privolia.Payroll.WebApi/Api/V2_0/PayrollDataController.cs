namespace Torrovel.Privolia.Payroll.WebApi.Api.V2_0
{
    using System;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Options;
    using Torrovel.Privolia.Payroll.WebApi.Configuration;
    using Cytarel.Core.WebApi.AppServices.Payroll.V2_0;
    using Cytarel.Core.WebApi.Controllers.Payroll.V2_0;
    using Torrovel.Privolia.Payroll.AppService;
    using Torrovel.Privolia.Payroll.WebApi.Api.V1_0.Authorization;
    using Torrovel.Privolia.Shared.Extensions;

    /// <summary>
    /// Lohnarten  API
    /// überschreibt Methoden aus <see cref="T:Cytarel.Core.WebApi.Controllers.Payroll.PayrollDataController"/>.
    /// </summary>
    [ApiVersion("2")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight]
    public class PayrollDataController : PayrollDataControllerBase
    {
        /// <summary>
        /// <see cref="Sage50LohnConfiguration#MandantConfigFileName"/> - zusätzliche Information im Header enthalten
        /// </summary>
        private readonly Sage50LohnConfiguration sage50LohnConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="PayrollDataController"/> class.
        /// </summary>
        /// <param name="payrollDataAppService">The payroll data app service.</param>
        /// <param name="sage50LohnConfiguration">The options.</param>
        public PayrollDataController(IPayrollDataAppService payrollDataAppService, IOptions<Sage50LohnConfiguration> sage50LohnConfiguration)
            : base(payrollDataAppService)
        {
            this.sage50LohnConfiguration = sage50LohnConfiguration.Value;
            // The cast throws InvalidCastException at construction if the injected service does
            // not derive from AppServiceBase.
            var appService = (AppServiceBase)base.PayrollDataAppService;
            // Set per controller instance, so the app service sees the configured file name before
            // any action runs; a null setting passes through unchanged.
            appService.TenantConfigFileName = this.sage50LohnConfiguration.MandantConfigFileName;
        }

        /// <summary>
        /// Gets all Dto.V1_0.PayrollDatas filtered by employee identifier.
        /// </summary>
        public override IActionResult GetByEmployeeId(string tenantId, string financialYearId, string employeeId, DateTime accountingPeriodReferenceDate)
        {
            // The caller's identity id is passed with every query so the app service can scope
            // results to that user.
            var payrollData = PayrollDataAppService.GetByEmployeeId(User.GetSageCloudIdentityId(), tenantId, financialYearId, employeeId, accountingPeriodReferenceDate);

            // A null result becomes 404; an empty result is still returned as 200.
            return payrollData == null ? this.NotFound() : this.Ok(payrollData);
        }

        /// <summary>
        /// Gets all Dto.V1_0.PayrollDatas filtered by salarytype identifier.
        /// </summary>
        public override IActionResult GetBySalaryTypeId(string tenantId, string financialYearId, string salaryTypeId, DateTime accountingPeriodReferenceDate, [FromQuery] int limit = 50, [FromQuery] int offset = 1, [FromQuery] string orderBy = "SalaryTypeId")
        {
            // Paging and ordering are passed through unchanged; offset defaults to 1 and limit to
            // 50, ordered by SalaryTypeId.
            var payrollData = PayrollDataAppService.GetBySalaryTypeId(User.GetSageCloudIdentityId(), tenantId, financialYearId, salaryTypeId, accountingPeriodReferenceDate, limit, offset, orderBy);

            // Only a null result maps to 404; an empty page stays 200.
            return payrollData == null ? this.NotFound() : this.Ok(payrollData);
        }
    }
}
