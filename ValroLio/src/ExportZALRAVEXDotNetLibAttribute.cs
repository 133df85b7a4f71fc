/*
 * Declares a MEF export attribute that marks a plugin class as an IJSRDotNET export and exposes
 * descriptive metadata about it. When the attribute is constructed, the public constructor reads
 * the plugin's type name, assembly version and file product version from the type's assembly. It
 * stores these with the caller's friendly name, connection types, model names and identifier.
 * InstrumentOpenCriteria reuses PLUGIN_TYPE_DEFAULT as the guid it reports when none was given.
 */
using System;
using System.ComponentModel.Composition;

namespace ValroLio
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    [MetadataAttribute]
    public class ExportZALRAVEXDotNETLibAttribute : ExportAttribute,IJSRDotNETLibMetadata
    {
        /// <summary>
        /// Fallback identifier, used when the constructor receives a null or whitespace guid
        /// string.
        /// </summary>
        internal const string PLUGIN_TYPE_DEFAULT = "af9fad00-d782-49d7-bb28-22523c04f5ee";

        private string m_name;
        public virtual string Name
        {
            get { return m_name; }
        }


        private string m_guid;
        public virtual string GUID
        {
            get { return m_guid; }
        }

        private string m_friendlyName;
        public virtual string FriendlyName
        {
            get { return m_friendlyName; }
        }

        private CONNECTION_TYPE[] m_connectionType;
        public virtual CONNECTION_TYPE[] ConnectionType
        {
            get { return m_connectionType; }
        }

        private string[] m_openOptions;
        public virtual string[] OpenOptions
        {
            get { return m_openOptions; }
            // This is the only settable metadata value, and both constructors start it as an empty
            // array.
            set { m_openOptions = value; }
        }

        private string[] m_supportedModels;
        public virtual string[] SupportedModels
        {
            get { return m_supportedModels; }
        }

        private int m_interfaceVersion;
        public virtual int InterfaceVersion
        {
            get { return m_interfaceVersion;}
        }

        private string m_strVersion;
        public virtual string Version
        {
            get { return m_strVersion; }
        }


        
        public ExportZALRAVEXDotNETLibAttribute(Type pluginType, 
            string friendlyName, 
            CONNECTION_TYPE[] connType, 
            string [] supportedModelNames,
            string guidStr)
            : base(typeof(IJSRDotNET))
        {
            // The assembly file on disk supplies the product version text. The assembly name
            // supplies the numeric version, which feeds InterfaceVersion and is the fallback text
            // when the product version is blank.
            System.Reflection.Assembly pluginAssembly = System.Reflection.Assembly.GetAssembly(pluginType);
            System.Diagnostics.FileVersionInfo fileVersionInfo = 
                    System.Diagnostics.FileVersionInfo.GetVersionInfo(pluginAssembly.Location);
            Version pluginVersion = pluginAssembly.GetName().Version;

            string strVersion = fileVersionInfo.ProductVersion;
            m_name = pluginType.Name;

            m_friendlyName = friendlyName;
            m_connectionType = connType;
            m_supportedModels = supportedModelNames;
            m_openOptions = new string[0];
            m_strVersion = string.IsNullOrWhiteSpace(strVersion) ? pluginVersion.ToString() : strVersion;
            m_interfaceVersion = ExportZALRAVEXDotNETLibAttribute.CreateInterfaceVersion(pluginVersion);
            if (string.IsNullOrWhiteSpace(guidStr))
            {
                m_guid = PLUGIN_TYPE_DEFAULT;
            }
            else
            {
                m_guid = guidStr;
            }
            
        }
        
        /// <summary>
        /// Produces blank metadata. m_guid is not assigned here and stays null.
        /// </summary>
        internal ExportZALRAVEXDotNETLibAttribute()
            : base(typeof(IJSRDotNET))
        {
            m_name = string.Empty;
            m_friendlyName = string.Empty;
            m_connectionType = new CONNECTION_TYPE[0];
            m_supportedModels = new string[0];
            m_openOptions = new string[0];
            m_strVersion = string.Empty;
            m_interfaceVersion = 0;
        }

        public static int CreateInterfaceVersion(Version version)
        {
            // Packs major and minor into one integer, so 2.5 gives 205. A minor of 100 or more
            // overlaps the next major: 1.105 also gives 205.
            return version.Major * 100 + version.Minor;
        }
    }
  
}
