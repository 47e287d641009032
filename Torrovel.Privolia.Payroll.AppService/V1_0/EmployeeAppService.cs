/*
 * Serves employee reads for the V1_0 payroll API. Each call first runs the base class's user
 * security and license check for the employee-reading permission, tenant and financial year, which
 * yields a data directory. The full path of that directory is then handed to the Lohn data
 * service, which fetches the employees. The parameterless constructor takes the tenant
 * configuration factory from a static registry, while the other lets callers supply all three
 * services.
 */
namespace Torrovel.Privolia.Payroll.AppService.V1_0
{
    using Cytarel.Core.WebApi.AppServices.Payroll.V1_0;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
    using Torrovel.Privolia.Shared.Sage50Services.Lohn;
    using Torrovel.Privolia.Shared.Sage50Services.Security;
    using Cytarel.Core.WebApi.Dtos.Payroll.V1_0;

    /// <remarks>
    /// Version V1_0
    /// </remarks>
    public sealed class EmployeeAppService : AppServiceBase, IEmployeeAppService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmployeeAppService"/> class.
        /// </summary>
        public EmployeeAppService()
            : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="EmployeeAppService"/> class.
        /// </summary>
        public EmployeeAppService(ILohnDalService lohnDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory)
            : base(lohnDalService, sage50Service, tenantConfigurationFactory)
        {
        }

        IEnumerable<Employee> IEmployeeAppService.GetAll(string authId, string tenantId, string financialYearId, DateTime lastModifiedDate, int limit, int offset, string orderBy)
        {
            DirectoryInfo sage50DataPath = CheckSage50UserSecurityAndLicense(authId, Permission.EmployeesReading, tenantId, financialYearId);

            // limit, offset and orderBy pass unchanged to the data service, which does the paging
            // and ordering.
            return LohnDalService.EmployeeFindAll(sage50DataPath.FullName, limit, offset, orderBy);
        }

        Employee IEmployeeAppService.GetById(string authId, string tenantId, string financialYearId, string employeeId)
        {
            DirectoryInfo sage50DataPath = CheckSage50UserSecurityAndLicense(authId, Permission.EmployeesReading, tenantId, financialYearId);

            // No paging applies here, and the employee id is passed unchanged to the data service.
            return LohnDalService.EmployeeFindById(sage50DataPath.FullName, employeeId);
        }
    }
}
