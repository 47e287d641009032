namespace Torrovel.Privolia.Payroll.WebApi.Api.V1_0
{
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
    /// Lohnarten (Personaldaten) API.
    /// überschreibt Methoden aus <see cref="T:Cytarel.Core.WebApi.Controllers.Payroll.PayrollDataController"/>.
    /// </summary>
    [ApiVersion("1")]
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
            // Same cast as the other controllers; fails on construction if the service is not an
            // AppServiceBase.
            var appService = (AppServiceBase)base.PayrollDataAppService;
            appService.TenantConfigFileName = this.sage50LohnConfiguration.MandantConfigFileName;
        }

        /// <summary>
        /// Creates the periode data filterd by company and period identifier.
        /// </summary>
        public override IActionResult Create(string tenantId, string financialYearId, [FromBody] System.Collections.Generic.IEnumerable<Cytarel.Core.WebApi.Dtos.Payroll.V1_0.PayrollData> payrollData)
        {
            // The whole body is handed to the app service in one call; an empty collection is
            // passed on as is.
            var periodeData = PayrollDataAppService.Create(User.GetSageCloudIdentityId(), tenantId, financialYearId, payrollData);

            // The Location path embeds the result via its ToString, so a collection result yields
            // its type name rather than ids; the body carries the created data.
            return this.Created($"/Api/v1/Tenants/{tenantId}/FinancialYears/{financialYearId}/PayrollData/{periodeData}", periodeData);
        }
    }
}
