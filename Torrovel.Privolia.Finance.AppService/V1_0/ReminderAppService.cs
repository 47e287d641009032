/*
 * Reads dunning reminders by loading every dunning tool record for the fiscal year through the
 * data access service. Each record is expanded into one or more Reminder objects. Both methods run
 * the Sage50 user, permission and license check first and use the returned directory as the data
 * location. Results are produced lazily through LINQ.
 */
#nullable disable
using System.Collections.Generic;
using System.Linq;
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Cytarel.Core.WebApi.AppServices.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Torrovel.Privolia.Finance.AppService.V1_0.Mapper;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;

namespace Torrovel.Privolia.Finance.AppService.V1_0;

/// <summary>
/// Reads dunning reminders of one company and fiscal year; needs the ReminderReading permission.
/// </summary>
public class ReminderAppService : AppServiceBase, IReminderAppService
{
    public ReminderAppService()
        : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
    {
    }

    public ReminderAppService(
        ISesamDalService sesamDalService,
        ISage50Service sage50Service,
        ITenantConfigurationFactory tenantConfigurationFactory)
        : base(sesamDalService, sage50Service, tenantConfigurationFactory)
    {
    }

    public IEnumerable<Reminder> GetAll(string authId, string tenantId, string financialYearId)
    {
        System.IO.DirectoryInfo path = CheckSage50UserSecurityAndLicense(authId, Permission.ReminderReading, tenantId, financialYearId);

        return SesamDalService
               .MahnToolFindAll(path.FullName)
               .SelectMany(item => ReminderMapper.ToReminder(item));
    }

    public Reminder GetById(string authId, string tenantId, string financialYearId, int reminderId)
    {
        System.IO.DirectoryInfo path = CheckSage50UserSecurityAndLicense(authId, Permission.ReminderReading, tenantId, financialYearId);

        // There is no direct lookup by id, so all reminders are loaded and filtered in memory. The
        // first match is returned, or null when no reminder has that id.
        return
            SesamDalService
               .MahnToolFindAll(path.FullName)
               .SelectMany(item => ReminderMapper.ToReminder(item))
               .Where(item => item.ReminderId == reminderId)
               .FirstOrDefault();
    }
}
