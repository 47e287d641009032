/*
 * Reads and writes the SPISecurity.config XML file in a given folder, mapping it to and from
 * SPISecurityData. Both methods return a success flag and report failures through an out message
 * instead of throwing. An empty or missing folder gives false with an empty message. A missing
 * file or any exception gives a resource text.
 */
namespace Torrovel.Privolia.TenantConfigurationTool.DataAccess.Serializer;

using Torrovel.Privolia.TenantConfigurationTool.Properties;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

public class SPISecuritySerializer
{
    private static readonly string spiSecurityFileName = "SPISecurity.config";
    // A serializer built with a root override is not cached by .NET, so it is kept here.
    private static XmlSerializer rootSerializer;

    /// <summary>
    /// The out data starts as an empty SPISecurityData, so callers get a non-null object even when
    /// this returns false.
    /// </summary>
    public bool Deserialize(string spiSecurityFolderPath, out SPISecurityData spiSecurityData, out string errormessage)
    {
        errormessage = string.Empty;
        spiSecurityData = new SPISecurityData();

        if (!string.IsNullOrEmpty(spiSecurityFolderPath) && Directory.Exists(spiSecurityFolderPath))
        {
            var spiSecurityFilePath = Path.Combine(spiSecurityFolderPath, spiSecurityFileName);

            if (!File.Exists(spiSecurityFilePath))
            {
                // Only this branch appends the path; the catch below reports the same text without
                // it.
                errormessage = Resources.Privolia_RestApi_Konfigtool_ErrorControl_Text_Deserialize_spiSecurityFilePath_Error + " Path:" + spiSecurityFilePath;
                return false;
            }

            XmlRootAttribute xmlRootAttribute = new XmlRootAttribute
            {
                ElementName = "SPISecurity",
                IsNullable = true
            };

            try
            {
                // Built on the first successful call and reused by every later call.
                var xmlSerializer = rootSerializer ??= new XmlSerializer(typeof(SPISecurityData), xmlRootAttribute);

                using (XmlReader xmlReader = XmlReader.Create(spiSecurityFilePath))
                {
                    spiSecurityData = (SPISecurityData)xmlSerializer.Deserialize(xmlReader);
                    return true;
                }
            }
            catch
            {
                errormessage = Resources.Privolia_RestApi_Konfigtool_ErrorControl_Text_Deserialize_spiSecurityFilePath_Error;
                return false;
            }
        }

        // Reached for a null, empty or nonexistent folder, leaving errormessage empty.
        return false;
    }

    public bool Serialize(SPISecurityData spiSecurity, string spiSecurityFolderPath, out string errormessage)
    {
        errormessage = string.Empty;

        if (!string.IsNullOrEmpty(spiSecurityFolderPath) && Directory.Exists(spiSecurityFolderPath))
        {
            var spiSecurityFilePath = Path.Combine(spiSecurityFolderPath, spiSecurityFileName);

            // Writing only replaces an existing file; a missing one is reported rather than
            // created.
            if (!File.Exists(spiSecurityFilePath))
            {
                errormessage = Resources.Privolia_RestApi_Konfigtool_ErrorControl_Text_Serialize_SPISecurity_Error + " Path: " + spiSecurityFilePath;
                return false;
            }

            // No root override here, so the XmlRoot attribute on SPISecurityData decides the root
            // element name.
            XmlSerializer serializer = new XmlSerializer(typeof(SPISecurityData));
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            // An empty prefix mapped to an empty namespace stops the serializer from adding its
            // default xsi and xsd declarations to the root.
            namespaces.Add(string.Empty, string.Empty);

            try
            {

                // Truncates and rewrites the existing file as indented UTF-8.
                using (XmlTextWriter xmlTextWriter = new XmlTextWriter(spiSecurityFilePath, Encoding.UTF8))
                {
                    xmlTextWriter.Formatting = Formatting.Indented;
                    serializer.Serialize(xmlTextWriter, spiSecurity, namespaces);
                    return true;
                }
            }
            catch
            {
                errormessage = Resources.Privolia_RestApi_Konfigtool_ErrorControl_Text_Serialize_SPISecurity_Error;
                return false;
            }
        }

        return false;
    }

}
