using Torrovel.Privolia.Shared;
using System.Runtime.CompilerServices;

namespace Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration
{
    /// <summary>
    /// Static class containing the registered instance of the ITenantConfigurationFactory interface.
    /// </summary>
    public static class TenantConfigurationFactoryRegistry
    {
        private static ITenantConfigurationFactory tenantConfigurationFactory;

        // Static initialization is thread safe by definition. So no need for further lock.
        static TenantConfigurationFactoryRegistry()
        {
            // Default factory; replaceable through the setter.
            TenantConfigurationFactory = new TenantConfigurationFactory();
        }

        /// <summary>
        /// Gets or sets the registered tenant configuration factory.
        /// </summary>
        public static ITenantConfigurationFactory TenantConfigurationFactory
        {
            // Synchronized on a static member locks on the type object, so reads and writes of the
            // registered factory serialize.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return tenantConfigurationFactory;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                tenantConfigurationFactory = value;
            }
        }
    }
}
