using System;

namespace DalbeDex.Utils
{
    /// <summary>
    /// Operating system version, sent to the server on every request and returned to Lua by
    /// GetOSVersion.
    /// </summary>
    public static class OSVersionInfo
    {
        /// <summary>
        /// The platform and version, for example "Microsoft Windows NT 6.2.9200.0".
        /// </summary>
        public static string GetVersion()
        {
            return Environment.OSVersion.VersionString;
        }
    }
}
