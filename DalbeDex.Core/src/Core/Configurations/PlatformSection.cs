/*
 * Reads the "platform" section of the configuration file through ConfigurationManager and exposes
 * its servers as an indexed collection of ServerElement entries, each identified by its host
 * attribute.
 */
using System.Configuration;

namespace DalbeDex.Core.Configurations {

    /// <summary>
    /// The "platform" section of the application's configuration file:
    /// &lt;platform&gt;&lt;servers&gt;&lt;server host="http://127.0.0.1:5088" base="api/" cookie="..." /&gt;&lt;/servers&gt;&lt;/platform&gt;
    /// </summary>
    public class PlatformSection : ConfigurationSection {
        public const string SECTION_NAME = "platform";

        // ---
        public static PlatformSection GetPlatformSettings() {
            // Null when the configuration file has no section of this name, so callers must check
            // before reading Servers.
            return (PlatformSection)ConfigurationManager.GetSection( SECTION_NAME );
        }

        [ConfigurationProperty( "servers" )]
        public ServerElementCollection Servers {
            get { return (ServerElementCollection)this["servers"]; }
        }
    }

    // ---
    [ConfigurationCollection( typeof( ServerElement ), AddItemName = "server" )]
    public class ServerElementCollection : ConfigurationElementCollection {
        public ServerElement this[int index] {
            get { return (ServerElement)BaseGet( index ); }
        }

        protected override ConfigurationElement CreateNewElement() {
            return new ServerElement();
        }

        /// <summary>
        /// Host is required and marked as the key, so every element the collection builds has a key
        /// to be indexed by.
        /// </summary>
        protected override object GetElementKey( ConfigurationElement element ) {
            return ( (ServerElement)element ).Host;
        }
    }
}
