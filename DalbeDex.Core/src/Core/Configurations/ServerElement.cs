using System.Configuration;

namespace DalbeDex.Core.Configurations {

    /// <summary>
    /// One catalog server: Host is "scheme://host[:port]" without a trailing "/", Base the API
    /// root under it ending with "/", Cookie the name of the session cookie.
    /// </summary>
    public class ServerElement : ConfigurationElement {

        [ConfigurationProperty( "host", IsRequired = true, IsKey = true )]
        public string Host {
            get { return (string)this["host"]; }
        }

        [ConfigurationProperty( "base", IsRequired = true )]
        public string Base {
            get { return (string)this["base"]; }
        }

        [ConfigurationProperty( "cookie", IsRequired = true )]
        public string Cookie {
            get { return (string)this["cookie"]; }
        }
    }
}
