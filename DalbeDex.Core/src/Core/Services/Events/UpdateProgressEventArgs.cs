/*
 * Reports progress of update work: the event args stamp each message with the short local time,
 * and extension methods report through a possibly null UpdateProgressHandler, where plain messages
 * are dropped but errors turn into exceptions.
 */
using System;

namespace DalbeDex.Core.Services.Events
{
    public class UpdateProgressEventArgs : EventArgs
    {
        public UpdateProgressEventArgs(String message = null, Boolean error = false)
        {
            // E.g. message "done" at 14:05 gives "14:05 : done"; the time format follows the
            // current culture.
            Message = String.Format("{0} : {1}", DateTime.Now.ToShortTimeString(), message);
            Error = error;
        }

        public String Message { get; private set; }

        public Boolean Error { get; private set; }
    }

    public static class UpdateProgressHandlerExtension
    {
        public static Boolean Message(this UpdateProgressHandler handler, String message)
        {
            if (handler == null) return false;

            handler(new UpdateProgressEventArgs(message));
            return true;
        }

        /// <summary>
        /// With no handler the error cannot be reported, so it is thrown as an Exception carrying
        /// the message.
        /// </summary>
        public static Boolean Error(this UpdateProgressHandler handler, String message)
        {
            if (handler == null)
                throw new Exception(message);

            handler(new UpdateProgressEventArgs(message, true));
            return true;
        }

        public static Boolean Error(this UpdateProgressHandler handler, Exception error)
        {
            return Error(handler, error.Message);
        }
    }
}
