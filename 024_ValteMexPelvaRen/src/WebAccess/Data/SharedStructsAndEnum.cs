using System;
using System.Runtime.InteropServices;
using ValteMex.PelvaRen.Common;

namespace ValteMex.PelvaRen.WebAccess.Data {
    /// <summary>
    /// Interface that defines the logger available to COM.
    /// </summary>
    [Guid("C8969468-81DC-40a3-89B4-C9129C8A9273")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    public interface ILogger {
        /// <summary>
        /// Starts the logger.
        /// </summary>
        /// <param name="webAccessDbPath">Directory path of the database file.</param>
        [DispId(1)]
        void Start(string webAccessDbPath);

        /// <summary>
        /// Stops the logger.
        /// </summary>
        [DispId(2)]
        void Stop();

        /// <summary>
        /// Enqueues event.
        /// </summary>
        /// <param name="eventType">Event Type.</param>
        /// <param name="parameter1">Event Parameter 1.</param>
        /// <param name="parameter2">Event Parameter 2.</param>
        /// <param name="parameter3">Event Parameter 3.</param>
        /// <param name="parameter4">Event Parameter 4.</param>
        /// <param name="parameter5">Event Parameter 5.</param>
        /// <param name="parameter6">Event Parameter 6.</param>
        [DispId(3)]
        void Enqueue(EventType eventType, string parameter1, string parameter2, string parameter3, string parameter4, string parameter5, string parameter6);

        /// <value>
        /// Gets a bool status value indicating whether the engine has 
        /// been successfully started.
        /// </value>
        [DispId(4)]
        bool Started { get; }

        /// <summary>
        /// Handles an event immediately.
        /// </summary>
        /// <param name="eventType">Event Type.</param>
        /// <param name="parameter1">Event Parameter 1.</param>
        /// <param name="parameter2">Event Parameter 2.</param>
        /// <param name="parameter3">Event Parameter 3.</param>
        /// <param name="parameter4">Event Parameter 4.</param>
        /// <param name="parameter5">Event Parameter 5.</param>
        /// <param name="parameter6">Event Parameter 6.</param>
        /// <returns>A bool value indicating whether the event was processed.</returns>
        /// <remarks>ExImmediate differs in that it will add the syslog event
        /// directly to the EventViewer without having to wait for
        /// the polling interval to occur.</remarks>
        [DispId(5)]
        bool ExImmediate(EventType eventType, string parameter1, string parameter2, string parameter3, string parameter4, string parameter5, string parameter6);

        /// <summary>
        /// Gets a diagnostic report of the logger.
        /// </summary>
        /// <returns>A diagnostic report of the logger.</returns>
        [DispId(6)]
        string GetDiagnosticReport();
    }

    /// <summary>
    /// Interface that defines the ILoggerEvents definition available to COM.
    /// </summary>
    [Guid("240D7D1A-60C7-4d04-94E5-870FD4762090")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    public interface ILoggerEvents {
        /// <summary>
        /// Event Source and Message of any error that occured within the DLL.
        /// </summary>
        /// <param name="source">Source of the event.</param>
        /// <param name="message">Message of the event.</param>
        [DispId(1)]
        void Error(object source, string message);

        /// <summary>
        /// Event Source and Message of a status that occured within the DLL.
        /// </summary>
        /// <param name="source">Source of the event.</param>
        /// <param name="message">Message of the event.</param>
        [DispId(2)]
        void Status(object source, string message);
    }

    /// <summary>
    /// Interface that defines the EventType definition available to COM.
    /// </summary>
    [Guid("95B40A98-0F45-4f86-8EB0-872BC8E6AFDD")]
    [ComVisible(true)]
    public enum EventType {
        /// <summary>
        /// COM clients pass this enum to ILogger.Enqueue and ExImmediate as a plain number. The
        /// numeric values are part of the published COM contract, so changing either value makes
        /// existing callers send an event type this side reads differently.
        /// </summary>
        PelvaRenEvent = 4,
        /// <summary>
        /// New members need new, unused numbers, and existing numbers must not be reused. Callers
        /// compiled against the old values keep sending those numbers.
        /// </summary>
        OtherEvent = 99
    }

    /// <summary>
    /// Delegate definition.
    /// </summary>
    [Serializable]
    public delegate void LogMethod(object source, string message);
}
