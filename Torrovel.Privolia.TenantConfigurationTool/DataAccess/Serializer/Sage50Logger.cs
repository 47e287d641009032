using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Torrovel.Privolia.TenantConfigurationTool.DataAccess.Serializer
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class configurationLog4net
    {

        private configurationLog4netAppender appenderField;

        private configurationLog4netRoot rootField;

        public configurationLog4netAppender appender
        {
            get
            {
                return this.appenderField;
            }
            set
            {
                this.appenderField = value;
            }
        }

        public configurationLog4netRoot root
        {
            get
            {
                return this.rootField;
            }
            set
            {
                this.rootField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class configurationLog4netAppender
    {

        private configurationLog4netAppenderFile fileField;

        private configurationLog4netAppenderAppendToFile appendToFileField;

        private configurationLog4netAppenderRollingStyle rollingStyleField;

        private configurationLog4netAppenderMaxSizeRollBackups maxSizeRollBackupsField;

        private configurationLog4netAppenderMaximumFileSize maximumFileSizeField;

        private configurationLog4netAppenderStaticLogFileName staticLogFileNameField;

        private configurationLog4netAppenderLayout layoutField;

        private configurationLog4netAppenderFilter filterField;

        private string nameField;

        private string typeField;

        public configurationLog4netAppenderFile file
        {
            get
            {
                return this.fileField;
            }
            set
            {
                this.fileField = value;
            }
        }

        public configurationLog4netAppenderAppendToFile appendToFile
        {
            get
            {
                return this.appendToFileField;
            }
            set
            {
                this.appendToFileField = value;
            }
        }

        public configurationLog4netAppenderRollingStyle rollingStyle
        {
            get
            {
                return this.rollingStyleField;
            }
            set
            {
                this.rollingStyleField = value;
            }
        }

        public configurationLog4netAppenderMaxSizeRollBackups maxSizeRollBackups
        {
            get
            {
                return this.maxSizeRollBackupsField;
            }
            set
            {
                this.maxSizeRollBackupsField = value;
            }
        }

        public configurationLog4netAppenderMaximumFileSize maximumFileSize
        {
            get
            {
                return this.maximumFileSizeField;
            }
            set
            {
                this.maximumFileSizeField = value;
            }
        }

        public configurationLog4netAppenderStaticLogFileName staticLogFileName
        {
            get
            {
                return this.staticLogFileNameField;
            }
            set
            {
                this.staticLogFileNameField = value;
            }
        }

        public configurationLog4netAppenderLayout layout
        {
            get
            {
                return this.layoutField;
            }
            set
            {
                this.layoutField = value;
            }
        }

        public configurationLog4netAppenderFilter filter
        {
            get
            {
                return this.filterField;
            }
            set
            {
                this.filterField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class configurationLog4netAppenderFile
    {

        private string typeField;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class configurationLog4netAppenderLayout
    {

        private configurationLog4netAppenderLayoutConversionPattern conversionPatternField;

        private string typeField;

        public configurationLog4netAppenderLayoutConversionPattern conversionPattern
        {
            get
            {
                return this.conversionPatternField;
            }
            set
            {
                this.conversionPatternField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class configurationLog4netAppenderFilter
    {

        private configurationLog4netAppenderFilterParam[] paramField;

        private string typeField;

        [System.Xml.Serialization.XmlElementAttribute("param")]
        public configurationLog4netAppenderFilterParam[] param
        {
            get
            {
                return this.paramField;
            }
            set
            {
                this.paramField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class configurationLog4netRoot
    {

        private configurationLog4netRootLevel levelField;

        private configurationLog4netRootAppenderref appenderrefField;

        public configurationLog4netRootLevel level
        {
            get
            {
                return this.levelField;
            }
            set
            {
                this.levelField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("appender-ref")]
        public configurationLog4netRootAppenderref appenderref
        {
            get
            {
                return this.appenderrefField;
            }
            set
            {
                this.appenderrefField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class configurationLog4netRootAppenderref
    {

        private string refField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string @ref
        {
            get
            {
                return this.refField;
            }
            set
            {
                this.refField = value;
            }
        }
    }


    /// <summary>
    /// The class is used to serialize/deserialize the Logger Configuration.
    /// </summary>
    public class Sage50LoggerSerializer
    {
        private static readonly string restApiLogFileName = "log4net-sage50RestApi.config";
        // A serializer built with a root override is not cached by .NET, so it is kept here.
        private static XmlSerializer rootSerializer;

        public bool Deserialize(string LoggerFilePath, out Sage50LoggerData loggerData, out string errormessage)
        {
            errormessage = string.Empty;
            loggerData = new Sage50LoggerData();

            if (!string.IsNullOrEmpty(LoggerFilePath) && File.Exists(LoggerFilePath))
            {
                string absoluteLocation = Path.Combine(Path.GetDirectoryName(LoggerFilePath), restApiLogFileName);

                if (!File.Exists(absoluteLocation))
                {
                    errormessage = global::Torrovel.Privolia.TenantConfigurationTool.Properties.Resources.Privolia_RestApi_Konfigtool_ErrorControl_Text_Deserialize_Sage50Logger_Error + " Path: " + absoluteLocation;
                    return false;
                }
                XmlRootAttribute xRoot = new XmlRootAttribute();
                xRoot.ElementName = "configuration";
                xRoot.IsNullable = true;
                try
                {

                    var formatter = rootSerializer ??= new XmlSerializer(typeof(Sage50LoggerData), xRoot);
                    using (XmlReader reader = XmlReader.Create(absoluteLocation))
                    {
                        loggerData = (Sage50LoggerData)formatter.Deserialize(reader);
                        return true;
                    }
                }
                catch
                {
                    errormessage = global::Torrovel.Privolia.TenantConfigurationTool.Properties.Resources.Privolia_RestApi_Konfigtool_ErrorControl_Text_Deserialize_Sage50Logger_Error;
                    return false;
                }
            }
            return false;

        }
        public bool Serialize(Sage50LoggerData loggerData, string LoggerFilePath, out string errormessage)
        {
            errormessage = string.Empty;
            if (!string.IsNullOrEmpty(LoggerFilePath) && File.Exists(LoggerFilePath))
            {
                string absoluteLocation = Path.Combine(Path.GetDirectoryName(LoggerFilePath), restApiLogFileName);
                if (!File.Exists(absoluteLocation))
                {
                    errormessage = global::Torrovel.Privolia.TenantConfigurationTool.Properties.Resources.Privolia_RestApi_Konfigtool_ErrorControl_Text_Serialize_Sage50Logger_Error + " Path: " + absoluteLocation;
                    return false;
                }
                XmlSerializerNamespaces nameSpace = new XmlSerializerNamespaces();
                nameSpace.Add("", "");
                XmlSerializer serializer = new XmlSerializer(typeof(Sage50LoggerData));
                try
                {
                    using (XmlTextWriter xmlWriter = new XmlTextWriter(absoluteLocation, Encoding.UTF8) { Formatting = Formatting.Indented })
                    {
                        serializer.Serialize(xmlWriter, loggerData, nameSpace);
                        return true;
                    }
                }
                catch
                {
                    errormessage = global::Torrovel.Privolia.TenantConfigurationTool.Properties.Resources.Privolia_RestApi_Konfigtool_ErrorControl_Text_Serialize_Sage50Logger_Error;
                    return false;
                }
            }
            return false;
        }
    }

}
