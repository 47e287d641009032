/*
 * Serves version 2.0 payroll reads. Each method first checks the caller's PayrollReading
 * permission and licence through the base class, which also yields the salary data directory. It
 * then queries LohnDalService with that path. The parameterless constructor takes its factory from
 * TenantConfigurationFactoryRegistry.
 */
namespace Torrovel.Privolia.Payroll.AppService.V2_0
{
    using Cytarel.Core.WebApi.AppServices.Payroll.V2_0;
    using Cytarel.Core.WebApi.Dtos.Payroll.V1_0;
    using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
    using Torrovel.Privolia.Shared.Sage50Services.Lohn;
    using Torrovel.Privolia.Shared.Sage50Services.Security;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <remarks>
    /// Version V2_0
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

        public System.Collections.Generic.IEnumerable<PayrollData> GetByEmployeeId(string authId, string tenantId, string financialYearId, string employeeId, DateTime accountingPeriodReferenceDate)
        {
            // Only a read permission is needed. The check must pass before the query runs.
            DirectoryInfo sage50DataPath = CheckSage50UserSecurityAndLicense(authId, Permission.PayrollReading, tenantId, financialYearId);
            // Besides the data path, tenantId and financialYearId go on to the data service
            // unchanged.
            return this.LohnDalService.GetByEmployeeId(sage50DataPath.FullName, tenantId, financialYearId, employeeId, accountingPeriodReferenceDate);
        }

        public IEnumerable<PayrollData> GetBySalaryTypeId(string authId, string tenantId, string financialYearId, string salaryTypeId, DateTime accountingPeriodReferenceDate, int limit, int offset, string orderBy)
        {
            // An unconfigured tenant or year throws here, before paging arguments are used.
            DirectoryInfo sage50DataPath = this.CheckSage50UserSecurityAndLicense(authId, Permission.PayrollReading, tenantId, financialYearId);
            // The limit, offset and orderBy values are passed through without any checking here.
            // Their meaning rests with LohnDalService.
            return this.LohnDalService.GetBySalaryTypeId(sage50DataPath.FullName, tenantId, financialYearId, salaryTypeId, accountingPeriodReferenceDate, limit, offset, orderBy);
        }
    }
}
