/*
 * Writes timestamped log lines to debug output and forwards analytics events to a Firebase logger.
 * Every level helper funnels into Write, which filters against the settable static LogLevel.
 * Error(Exception) recurses down the inner-exception chain. The Firebase logger is resolved once
 * through DependencyService and cached in a static field.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;

namespace Com.Sage.AllaRix.Reusable.Logging
{
    public static class Logger
    {
        public static LogLevel LogLevel { get; set; } = LogLevel.WARNING;
        private static readonly LogMode LogMode = LogMode.DIAGNOSTIC;
        private static IFirebaseLogger firebaseLogger = null;

        public static void Write(LogLevel level, string text)
        {
            // A message is written only when the configured LogLevel compares strictly greater
            // than its level, so the enum's declared order decides what prints and a message at
            // exactly the configured level is dropped.
            if (LogLevel > level)
            {

                string value = "███████████████████████████████_" + DateTime.Now.ToString("dd MMM HH:mm:ss") + " " + level.ToString() + " " + text;
                if (LogMode == LogMode.DIAGNOSTIC)
                {
                    System.Diagnostics.Debug.WriteLine(value);
                }
                else
                {
                    throw new LogModeNotImplementedException();
                }
            }
        }

        public static void WriteLine(string v)
        {
            Write(LogLevel.INFO, v);
        }

        public static void Warning(string text)
        {
            Write(LogLevel.WARNING, text);
        }

        public static void Debug(string text)
        {
            Write(LogLevel.DEBUG, text);
        }

        public static void Info(string text)
        {
            Write(LogLevel.INFO, text);
        }

        public static void Error(string text)
        {
            Write(LogLevel.ERROR, text);
        }

        public static void Error(Exception ex)
        {
           
            Write(LogLevel.ERROR, ex.Message);
            // Each exception in the chain logs its message at ERROR and its stack trace at
            // WARNING, so the two can pass the level filter independently; ex must not be null.
            Write(LogLevel.WARNING, ex.StackTrace);
            if (ex.InnerException != null)
            {
                Error(ex.InnerException);
            }
        }

        public static void LogToFirebase(FirebaseEvent firebaseEvent, Dictionary<string, string> parameters = null)
        {
            // While no implementation has been resolved, the lookup repeats on each call and the
            // null-conditional call below drops the event.
            if (firebaseLogger == null)
            {
                firebaseLogger = DependencyService.Get<IFirebaseLogger>();
            }

            firebaseLogger?.LogEvent(firebaseEvent, parameters);
        }
    }

    #region Exceptions
    class LogModeNotImplementedException : Exception
    {
        public LogModeNotImplementedException() { }
        public LogModeNotImplementedException(string message) : base(message) { }
        public LogModeNotImplementedException(string message, Exception innerException) : base(message, innerException) { }
    }
    #endregion
}
