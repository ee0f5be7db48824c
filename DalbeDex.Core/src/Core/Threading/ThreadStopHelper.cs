/*
 * Stops a thread by aborting it and waiting up to five seconds. A timeout is reported through the
 * application's RaiseException instead of being thrown, and the caller's variable is then set to
 * null.
 */
using System.Threading;

using DalbeDex.Exceptions;

namespace DalbeDex.Core.Threading {
    // ---
    public static class ThreadStopHelper {
        const int JOIN_TIMEOUT = 5000;

        // ---
        public static void Stop( ref Thread thread, string name ) {
            if( thread == null ) {
                return;
            }

            thread.Abort();

            if( !thread.Join( JOIN_TIMEOUT ) ) {
                FennelinApplication.Current.RaiseException(new ThreadStopTimeoutException( "Thread stop timeout: " + name ) );
            }

            thread = null;
        }
    }

    // ---
    public class ThreadStopTimeoutException : PlatformException {
        public ThreadStopTimeoutException( string message, params object[] args ) : base( message, args ) {
        }
    }
}
