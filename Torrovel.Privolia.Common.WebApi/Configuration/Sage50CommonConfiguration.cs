namespace Torrovel.Privolia.Common.WebApi.Configuration
{
    /// <summary>
    /// configuration
    /// </summary>
    public class Sage50CommonConfiguration
    {
        /// <summary>
        /// file name of the config file in the mandant directory
        /// </summary>
        public string MandantConfigFileName { get; set; }

        /// <summary>
        /// the required database version
        /// </summary>
        public string DatabaseVersion { get; set; }

        /// <summary>
        /// the required one50 version
        /// </summary>
        public string RequiredOne50Version { get; set; }
    }
}
