/*
 * Exception for platform module failures that carries an integer ErrorCode alongside the optional
 * message.
 */
using System;

namespace DalbeDex.Core.Platforms {
    // ---
    public class PlatformModuleException : Exception {
        public PlatformModuleException(int errorCode, string message = null):base(message) {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}
