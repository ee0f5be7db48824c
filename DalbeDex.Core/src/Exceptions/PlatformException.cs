using System;

namespace DalbeDex.Exceptions
{
    /// <summary>
    /// Represents an error encountered in plugin-supported platform domain
    /// </summary>
    public class PlatformException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <seealso cref="PlatformException"/> class
        /// </summary>
        public PlatformException(string message, params object[] args)
            : base(string.Format(message, args)) { }
    }
}
