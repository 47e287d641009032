using Sesam.Components.Configuration;
using Sesam.Components.Configuration.Mandate;

namespace Torrovel.Privolia.Shared.MandateConfiguration
{
    /// <summary>
    /// Class implementing the IConfigurationFactory interface.
    /// </summary>
    public class ConfigurationFactory : IConfigurationFactory
    {
        /// <summary>
        /// Creates a mandate configuration on the base of the mandate file stored in the mandate
        /// directory.
        /// </summary>
        /// <param name="mandantePath">Must point to a valid mandate directory.</param>
        /// <exception cref="ArgumentException">The mandate directory does not exist.</exception>
        /// <returns>The mandate configuration created from the mandate file stored in the given mandate directory.</returns>
        public Sesam.Components.Configuration.Mandate.MandateConfiguration CreateMandateConfiguration(string mandantePath)
        {
            // Null, empty and whitespace-only paths are rejected before the file system is
            // touched, so the caller gets this message rather than an error from DirectoryInfo.
            if (string.IsNullOrWhiteSpace(mandantePath))
            {
                throw new ArgumentException(string.Format("The mandante path is not given."));
            }

            // A path naming a file rather than a directory also fails here, because
            // DirectoryInfo.Exists is false for files.
            if (new DirectoryInfo(mandantePath).Exists == false)
            {
                throw new ArgumentException(string.Format("The Mandant directory does not exist. path: {0}", mandantePath));
            }

            // Calling the CreateMandateConfiguration() of the ConfigurationFactory from the factory registry
            // instead of the one of the SesamDAL default implementation in the SesamDAL base folder
            // gives the opportunity to customize the settings.
            var config = Sesam.Components.Configuration.ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);
            // The result comes from whichever factory the Sesam registry holds at the time of the
            // call.
            return config; 
        }
    }
}
