using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;

using Cytarel.Core.WebApi.AppServices.Finance.V1_0;
using Cytarel.Core.WebApi.Controllers.Finance.V1_0;

using Torrovel.Privolia.Finance.AppService;
using Torrovel.Privolia.Finance.AppService.V1_0.Dto;
using Torrovel.Privolia.Finance.WebApi.Api.V1_0.Authorization;
using Torrovel.Privolia.Finance.WebApi.Configuration;
using Torrovel.Privolia.Shared.Extensions;

namespace Torrovel.Privolia.Finance.WebApi.Api.V1_0
{
    /// <summary>
    /// Reminders controller implementation
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight]
    public class RemindersController : RemindersControllerBase
    {
        /// <summary>
        /// Bound once per controller instance; only MandantConfigFileName is read, in the
        /// constructor.
        /// </summary>
        private readonly Sage50ReweConfiguration sage50ReweConfiguration;

        /// <summary>
        /// Creates an instance of RemindersController
        /// </summary>
        /// <param name="reminderAppService">Reminder application service</param>
        /// <param name="sage50ReweConfiguration">Privolia Rewe configuration</param>
        public RemindersController(IReminderAppService reminderAppService, IOptions<Sage50ReweConfiguration> sage50ReweConfiguration)
            :base(reminderAppService)
        {
            this.sage50ReweConfiguration = sage50ReweConfiguration.Value;
            // Throws InvalidCastException when the injected service does not derive from
            // AppServiceBase.
            var appService = (AppServiceBase)this.ReminderAppService;
            // The tenant config file name must be set before GetAll or GetById calls the app
            // service.
            appService.TenantConfigFileName = this.sage50ReweConfiguration.MandantConfigFileName;
        }

        /// <summary>
        /// Requests all reminders
        /// </summary>
        /// <param name="tenantId">Identification of the tenant whose reminders should be returned</param>
        /// <param name="financialYearId">Identification of the financial year whose reminders should be returned</param>
        /// <returns>List of reminders</returns>
        public override IActionResult GetAll(string tenantId, string financialYearId)
        {
            var reminders = this.ReminderAppService.GetAll(this.User.GetSageCloudIdentityId(), tenantId, financialYearId);
            return this.Ok(reminders);
        }

        /// <summary>
        /// Requests a Reminder by the given id
        /// </summary>
        /// <param name="tenantId">Identification of the tenant whose reminder should be returned</param>
        /// <param name="financialYearId">Identification of the financial year whose reminder should be returned</param>
        /// <param name="reminderId">Reminder identification number that should be returned</param>
        /// <returns>A successful result with found reminder, otherwise not found result</returns>
        public override IActionResult GetById(string tenantId, string financialYearId, int reminderId)
        {
            var reminder = this.ReminderAppService.GetById(this.User.GetSageCloudIdentityId(), tenantId, financialYearId, reminderId);
            // Null from the app service is the only case answered with 404.
            return reminder == null ? this.NotFound() : this.Ok(reminder);
        }
    }
}
