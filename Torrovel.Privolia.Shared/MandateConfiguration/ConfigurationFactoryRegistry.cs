using Torrovel.Privolia.Shared;
using Sesam.Components.Configuration;
using Sesam.Components.Framework;
using Sesam.DAL.Database;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Torrovel.Privolia.Shared.MandateConfiguration
{
    /// <summary>
    /// Static class containing the registered instance of the IConfigurationFactory interface.
    /// </summary>
    public static class ConfigurationFactoryRegistry
    {
        /// <summary>
        /// Backing field, read and written only through the synchronized property.
        /// </summary>
        private static IConfigurationFactory _configurationFactory;

        /// <summary>
        /// Initializes the static part of the ConfigurationFactoryRegistry class.
        /// </summary>
        static ConfigurationFactoryRegistry()
        {
            // Default factory; callers may replace it at any time through the setter.
            ConfigurationFactory = new ConfigurationFactory();

            // Set env variable PRIVOLIA_REWE_STARTUP_CONFIG_FOLDER for the executing assembly (could be a WebApi as well)
            string startupfolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Set before InitializeFrameworkUILess runs, so the variable is in place during
            // framework startup; it names the folder of this shared assembly, which need not be
            // the host's own folder.
            Environment.SetEnvironmentVariable("PRIVOLIA_REWE_STARTUP_CONFIG_FOLDER", startupfolder);

            // Reading sage50options.json during initialization with ApplicationFramework.KernelInitMode
            ApplicationFramework.InitializeFrameworkUILess();

            // Force the creation of the DatabaseAccessLayer by starting it with any method or property.
            //      => otherwise it would be initailized after the initailisation of the ApplicationFramework in this ConfigurationFactoryRegistry-class
            DatabaseAccessLayer dbLayer = new DatabaseAccessLayer();
        }

        /// <summary>
        /// Gets or sets the registered configuration factory.
        /// </summary>
        public static IConfigurationFactory ConfigurationFactory
        {
            // Synchronized on a static member locks on the type object, so getter and setter
            // serialize against each other.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _configurationFactory;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _configurationFactory = value;
            }
        }
    }
}
