/*
 * Exposes payroll data creation for version 1.0 by checking the caller's Sage 50 creating
 * permission and then writing through LohnDalService into the tenant's salary data directory. The
 * parameterless constructor takes its configuration factory from
 * TenantConfigurationFactoryRegistry.
 */
using Cytarel.Core.WebApi.AppServices.Payroll.V1_0;
using Cytarel.Core.WebApi.Dtos.Payroll.V1_0;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Lohn;
using Torrovel.Privolia.Shared.Sage50Services.Security;
using System;
using System.Collections.Generic;
using System.IO;

namespace Torrovel.Privolia.Payroll.AppService.V1_0
{
    /// <remarks>
    /// Version V1_0
    /// </remarks>
    public class PayrollDataAppService : AppServiceBase, IPayrollDataAppService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PayrollDataAppService"/> class.
        /// </summary>
        public PayrollDataAppService()
            : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PayrollDataAppService"/> class.
        /// </summary>
        public PayrollDataAppService(ILohnDalService lohnDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory)
            : base(lohnDalService, sage50Service, tenantConfigurationFactory)
        {
        }

        public IEnumerable<PayrollData> Create(string authId, string tenantId, string financialYearId, IEnumerable<PayrollData> payrollData)
        {
            // Needs PayrollCreating. If the tenant or year is not configured, this throws, and
            // EmployeeCreate is never reached.
            DirectoryInfo sage50DataPath = CheckSage50UserSecurityAndLicense(authId, Permission.PayrollCreating, tenantId, financialYearId);
            // Passes the directory's full path, and returns whatever EmployeeCreate returns.
            return this.LohnDalService.EmployeeCreate(sage50DataPath.FullName, payrollData);
        }
    }
}
