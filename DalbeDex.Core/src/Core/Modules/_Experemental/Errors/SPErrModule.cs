/*
 * Defines the negative error codes that scripts see, and builds PlatformModuleException instances
 * that carry them, each with a fixed message prefix. Modules throw what these factory methods
 * return, and Code maps any caught exception back to a code, so a failure can be returned to the
 * script as a plain number. Every code is below zero, which lets a function such as
 * SPObjModule.Create return either a handle or a code.
 */
using System;

using DalbeDex.Core.Modules._Experemental.Common.Interfaces;

using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;

namespace DalbeDex.Core.Modules._Experemental.Errors
{
    /// <summary>
    /// Error codes of the SP functions and the exceptions that carry them. A script gets the code
    /// back from the functions that return one (OK when all went well).
    /// </summary>
    [PlatformModule]
    public class SPErrModule : SPModuleBase
    {
        /// <summary>
        /// ERROR is also the fallback that Code gives for any exception that is not a
        /// PlatformModuleException.
        /// </summary>
        [PlatformConst]
        public const int ERROR = -1;

        [PlatformConst]
        public const int WRONG_HNDL = -2;

        [PlatformConst]
        public const int WRONG_PROPS = -3;

        [PlatformConst]
        public const int NOT_SUPPORTED = -4;

        [PlatformConst]
        public const int TIMEOUT = -5;

        [PlatformConst]
        public const int ACCESS_DENIED = -6;

        [PlatformConst]
        public const int BUSY = -7;

        [PlatformConst]
        public const int WRONG_STATE = -8;

        public SPErrModule(Platform platform, SP_Factory factory)
            : base(platform, factory)
        {
        }

        public static Exception WrongHndl()
        {
            return new DalbeDex.Core.Platforms.PlatformModuleException(WRONG_HNDL, "Wrong handle");
        }

        /// <summary>
        /// The name goes into the message: WrongProps("Port") gives "Wrong property: Port" with
        /// code -3.
        /// </summary>
        public static Exception WrongProps(string name)
        {
            return new DalbeDex.Core.Platforms.PlatformModuleException(WRONG_PROPS, "Wrong property: " + name);
        }

        public static Exception NotSupported(string message)
        {
            return new DalbeDex.Core.Platforms.PlatformModuleException(NOT_SUPPORTED, "Not supported: " + message);
        }

        public static Exception Timeout(string message)
        {
            return new DalbeDex.Core.Platforms.PlatformModuleException(TIMEOUT, "Timeout: " + message);
        }

        public static Exception AccessDenied(string message)
        {
            return new DalbeDex.Core.Platforms.PlatformModuleException(ACCESS_DENIED, "Access denied: " + message);
        }

        public static Exception Busy(string message)
        {
            return new DalbeDex.Core.Platforms.PlatformModuleException(BUSY, "Busy: " + message);
        }

        /// <summary>
        /// Used when an object is in no state for the call, such as a read on a UART whose port is
        /// not connected.
        /// </summary>
        public static Exception WrongState(string message)
        {
            return new DalbeDex.Core.Platforms.PlatformModuleException(WRONG_STATE, "Wrong state: " + message);
        }

        /// <summary>
        /// The code an exception carries: the module's code, or ERROR for any other failure.
        /// </summary>
        public static int Code(Exception ex)
        {
            // A PlatformModuleException yields its own ErrorCode, while null or any other
            // exception type falls through to ERROR. For example, an InvalidCastException gives
            // -1.
            return (ex as DalbeDex.Core.Platforms.PlatformModuleException)?.ErrorCode ?? ERROR;
        }
    }
}
