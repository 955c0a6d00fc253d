using System;

namespace Secure.Auth.Suite.Common.Interfaces
{
    /// <summary>
    /// ILog - Infrastructure logging interface
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Debug
        /// </summary>
        /// <param name="log">log</param>
        void Debug(string log);

        /// <summary>
        /// Debug
        /// </summary>
        /// <param name="title">title</param>
        /// <param name="log">log</param>
        void Debug(string title, string log);

        /// <summary>
        /// Information
        /// </summary>
        /// <param name="log">log</param>
        void Information(string log);

        /// <summary>
        /// Information
        /// </summary>
        /// <param name="title">title</param>
        /// <param name="log">log</param>
        void Information(string title, string log);

        /// <summary>
        /// Warning
        /// </summary>
        /// <param name="log">log</param>
        void Warning(string log);

        /// <summary>
        /// Warning
        /// </summary>
        /// <param name="log">log</param>
        /// <param name="ex">ex</param>
        void Warning(string log, Exception ex);

        /// <summary>
        /// Warning
        /// </summary>
        /// <param name="title">title</param>
        /// <param name="log">log</param>
        void Warning(string title, string log);

        /// <summary>
        /// Warning
        /// </summary>
        /// <param name="title">title</param>
        /// <param name="log">log</param>
        /// <param name="ex">ex</param>
        void Warning(string title, string log, Exception ex);

        /// <summary>
        /// Error
        /// </summary>
        /// <param name="log">log</param>
        void Error(string log);

        /// <summary>
        /// Error
        /// </summary>
        /// <param name="log">log</param>
        /// <param name="ex">ex</param>
        void Error(string log, Exception ex);

        /// <summary>
        /// Error
        /// </summary>
        /// <param name="title">title</param>
        /// <param name="log">log</param>
        void Error(string title, string log);

        /// <summary>
        /// Error
        /// </summary>
        /// <param name="title">title</param>
        /// <param name="log">log</param>
        /// <param name="ex">ex</param>
        void Error(string title, string log, Exception ex);
    }
}
