/*
 * Holds two settings as plain strings, read through IOptions by the controllers.
 */
namespace Torrovel.Privolia.Payroll.WebApi.Configuration
{
    public class Sage50LohnConfiguration
    {
        public string MandantConfigFileName { get; set; }

        public string RequiredOne50Version { get; set; }
    }
}
