/*
 * Writes error and info messages to the console, each prefixed with the local time
 * (day-month-year, 24-hour clock) and its type in brackets.
 */
using System;

namespace DalbeDex
{
    public static class Logger
    {
        private const string DATE_FORMAT = "dd-MM-yyyy HH:mm:ss";
        private const string TYPE_ERROR = "error";
        private const string TYPE_INFO = "info";

        public static void Error(Exception ex)
        {
            // Only one level is unwrapped: the inner exception's message is logged if present,
            // otherwise the outer one.
            ex = ex.InnerException ?? ex;
            Error(ex.Message);
        }

        public static void Error(string message)
        {
            Write(TYPE_ERROR, message);
        }

        public static void Info(string message)
        {
            Write(TYPE_INFO, message);
        }

        private static void Write(string type, string message)
        {
            Console.WriteLine(DateTime.Now.ToString(DATE_FORMAT) + " [" + type + "]: " + message);
        }
    }
}
