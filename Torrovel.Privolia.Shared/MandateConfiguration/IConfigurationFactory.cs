using Torrovel.Privolia.Shared;
using Sesam.Components.Configuration;
using Sesam.Components.Configuration.Mandate;

namespace Torrovel.Privolia.Shared.MandateConfiguration
{
    /// <summary>
    /// Interface for a factory which can be used to create different kind of configuration objects.
    /// </summary>
    public interface IConfigurationFactory
    {
        /// <summary>
        /// Creates a mandate configuration on the base of the mandate file stored in the mandate
        /// directory.
        /// </summary>
        /// <param name="mandantePath">Must point to a valid mandate directory.</param>
        /// <exception cref="ArgumentException">The mandate directory does not exist.</exception>
        /// <returns>The mandate configuration created from the mandate file stored in the given mandate directory.</returns>
        Sesam.Components.Configuration.Mandate.MandateConfiguration CreateMandateConfiguration(string mandantePath);
    }
}
