/*
 * Lets callers log input and output byte ranges under a label, and log text messages at a numeric
 * level.
 */
using System;

namespace ipc200E
{
    internal interface IDataLogger
    {
        void LogInput(String label, byte[] data, int offset, int count);
        /// <summary>
        /// A caller can check IsLogging and LogLevel before building a message, so it skips that
        /// work when nothing is recorded.
        /// </summary>
        bool IsLogging();
        void LogOutput(String label, byte[] data, int offset, int count);
        int LogLevel();
        void Log(int level, String message, String logType);
    }
}
