using System;
using System.Text;
using System.Diagnostics;
using System.ComponentModel;

namespace ValteMex.PelvaRen.Common {
    /// <summary>
    /// Level of detail of a diagnostic report.
    /// </summary>
    [Flags]
    public enum DiagnosticInfoLevel {
        /// <summary>
        /// No diagnostic information.
        /// </summary>
        None = 0,
        /// <summary>
        /// Basic diagnostic information.
        /// </summary>
        Basic = 1,
        /// <summary>
        /// Debug diagnostic information.
        /// </summary>
        Debug = 2,
        /// <summary>
        /// Custom level 0.
        /// </summary>
        Custom0 = 16,
        /// <summary>
        /// Custom level 1.
        /// </summary>
        Custom1 = 32,
        /// <summary>
        /// Custom level 2.
        /// </summary>
        Custom2 = 64,
        /// <summary>
        /// Custom level 3.
        /// </summary>
        Custom3 = 128,
        /// <summary>
        /// All diagnostic information.
        /// </summary>
        Full = 16777215,
    }

    /// <summary>
    /// Delegate wrapping the definition of ImmediateExtendableEvent.
    /// </summary>
    public delegate void ExtendableEventArgsHandler(object sender, ExtendableEventArgs e);

    /// <summary>
    /// Provider of diagnostic information.
    /// </summary>
    public interface IDiagnosticInfo {
        /// <summary>
        /// Appends diagnostic information to a string builder.
        /// </summary>
        /// <param name="sb">String builder receiving the information.</param>
        /// <param name="level">Level of detail requested.</param>
        void GetDiagnosticInfo(ref StringBuilder sb, DiagnosticInfoLevel level);
    }

    /// <summary>
    /// Log proxy interface.
    /// </summary>
    public interface ILogProxy {
        /// <summary>
        /// Writes a message to the log.
        /// </summary>
        /// <param name="source">Source of the message.</param>
        /// <param name="message">Message being logged.</param>
        /// <param name="severity">Severity of the message.</param>
        void Write(object source, object message, LogType severity);

        /// <summary>
        /// Raised when a message is written to the log.
        /// </summary>
        event WriteToLog LogWriter;
    }

    /// <summary>
    /// Severity of a logged message.
    /// </summary>
    [Flags]
    public enum LogType {
        /// <summary>
        /// Critical error.
        /// </summary>
        Critical = 1,
        /// <summary>
        /// Error.
        /// </summary>
        Error = 2,
        /// <summary>
        /// Warning.
        /// </summary>
        Warning = 4,
        /// <summary>
        /// Information.
        /// </summary>
        Info = 8,
        /// <summary>
        /// Verbose information.
        /// </summary>
        Verbose = 16,
        /// <summary>
        /// Resume of an operation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Resume = 2048,
        /// <summary>
        /// Start of an operation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Start = 256,
        /// <summary>
        /// Stop of an operation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Stop = 512,
        /// <summary>
        /// Suspension of an operation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Suspend = 1024,
        /// <summary>
        /// Transfer of an operation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Transfer = 4096,
    }

    /// <summary>
    /// Delegate wrapping the definition of a log event handler.
    /// </summary>
    /// <param name="timeStamp">Timestamp of message being logged represented as a System.DateTime</param>
    /// <param name="message">Message being logged</param>
    /// <param name="severity">Log type respresenting the severity of the message</param>
    [Serializable]
    public delegate void WriteToLog(object timeStamp, object message, LogType severity);
}
