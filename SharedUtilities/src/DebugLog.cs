/*
 * Passes each debug message unchanged to myUnHandleExceptionLog.WriteLog.
 */
using UnHandleExceptionLog;

namespace SharedUtilities
{
    public static class DebugLog
    {
        public static void WriteLineFile(string message)
        {
            myUnHandleExceptionLog.WriteLog(message);
        }
    }
}
