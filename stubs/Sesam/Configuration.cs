// Stands in for the Sesam data layer: mandate configuration, the configuration registry and file utility, and the
// engine start-up (which has nothing to do here).
using System.Xml;
using System.Xml.Serialization;

namespace Sesam.Components.Configuration.Mandate
{
    /// <summary>Names the mandate directory whose data store is used.</summary>
    public class MandateConfiguration
    {
        internal MandateConfiguration(string mandatePath) => MandatePath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(mandatePath));
        internal string MandatePath { get; }
    }
}

namespace Sesam.Components.Configuration
{
    using Sesam.Components.Configuration.Mandate;

    public interface ISerializableConfiguration
    {
        void ReadFromConfigurationObject(object configurationObject);
        void WriteToConfigurationObject(object configurationObject);
    }

    public interface IMandateConfigurationFactory
    {
        MandateConfiguration CreateMandateConfiguration(string mandantePath);
    }

    public class MandateConfigurationFactory : IMandateConfigurationFactory
    {
        public MandateConfiguration CreateMandateConfiguration(string mandantePath) => new(mandantePath);
    }

    public static class ConfigurationFactoryRegistry
    {
        public static IMandateConfigurationFactory ConfigurationFactory { get; } = new MandateConfigurationFactory();
    }
}

namespace Sesam.Components.Utility
{
    using Sesam.Components.Configuration;

    public static class ConfigurationUtility
    {
        /// <summary>Fills the serializable object from the configuration and writes it as XML to the file targetPath.</summary>
        public static void SerializeConfigurationFile<T>(object configuration, string targetPath, ISerializableConfiguration serializableConfiguration, Type configurationType)
        {
            serializableConfiguration.ReadFromConfigurationObject(configuration);
            using var writer = XmlWriter.Create(targetPath, new XmlWriterSettings { Indent = true });
            new XmlSerializer(typeof(T)).Serialize(writer, serializableConfiguration);
        }

        public static FileStream CreateReadOnlyFileStream(string path, Type configurationType) => new(path, FileMode.Open, FileAccess.Read, FileShare.Read);

        public static T DeserializeConfigurationFile<T>(Stream stream, Type configurationType) => (T)new XmlSerializer(typeof(T)).Deserialize(stream);

        /// <summary>Fills the configuration object from the deserialized one.</summary>
        public static void WriteToConfigurationObject(ISerializableConfiguration serializableConfiguration, object configuration, Type configurationType) =>
            serializableConfiguration.WriteToConfigurationObject(configuration);
    }
}

namespace Sesam.Components.Framework
{
    public static class ApplicationFramework
    {
        /// <summary>Engine start-up; the SQLite store needs none.</summary>
        public static void InitializeFrameworkUILess() { }
    }
}

namespace Sesam.DAL.Database
{
    /// <summary>Engine start-up; the SQLite store needs none.</summary>
    public class DatabaseAccessLayer { }
}

// Namespaces the code imports without using anything from them; a namespace exists for other assemblies only with a type in it.
namespace Sesam.Business.Query { internal static class NamespaceAnchor { } }
namespace Sesam.Components.Datatypes.Interface { internal static class NamespaceAnchor { } }
namespace Sesam.Components.Datatypes.Mandate { internal static class NamespaceAnchor { } }
namespace Sage.CRE.DataModel.Rewe.QueryPoints { internal static class NamespaceAnchor { } }
