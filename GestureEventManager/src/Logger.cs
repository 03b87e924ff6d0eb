using System;
using UnHandleExceptionLog;

namespace GestureEventManager
{
    /// <summary>
    /// Writes the program's log entries to the shared log file of myUnHandleExceptionLog. Logging
    /// never throws: an entry that cannot be written is dropped.
    /// </summary>
    public class Logger
    {
        private static readonly Logger instance = new Logger();

        private Logger()
        {
        }

        public static Logger Instance
        {
            get { return instance; }
        }

        public void Info(string message)
        {
            Write("Info: " + message);
        }

        public void Error(string message, Exception exception)
        {
            Write("Error: " + message + " " + exception);
        }

        private static void Write(string message)
        {
            try
            {
                myUnHandleExceptionLog.WriteLog(message);
            }
            catch (Exception)
            {
            }
        }
    }
}
