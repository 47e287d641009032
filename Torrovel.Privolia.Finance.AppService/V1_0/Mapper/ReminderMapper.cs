/*
 * Turns each Mahnverfahren entry of a MahnTool into a Reminder, with the entry's key as ReminderId
 * and its value as Name.
 */
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Sesam.Business.Domain;
using System.Collections.Generic;
using static Sesam.Business.Domain.MahnTool;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Mapper
{
    public static class ReminderMapper
    {
        public static List<Reminder> ToReminder(this MahnTool mahnTool)
        {
            List<Reminder> reminders = new List<Reminder>();

            // The list keeps the enumeration order of Mahnverfahren, and an empty collection
            // yields an empty list.
            foreach (var entry in mahnTool.Mahnverfahren)
            {
                Reminder reminder = new Reminder
                {
                    ReminderId = entry.Key,
                    Name = entry.Value
                };
                reminders.Add(reminder);
            }
            return reminders;
        }
    }
}
