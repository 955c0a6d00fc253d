using System;

namespace SelveLix.Common
{
    /// <summary>
    /// Base of the arguments a monitor raises with its Read and Notify events.
    /// </summary>
    public class DeviceEventArgs : EventArgs
    {
    }

    public delegate void DeviceEventHandler(object sender, DeviceEventArgs ea);

    /// <summary>
    /// A device that gives one reading a call.
    /// </summary>
    public interface ISensor : IDisposable
    {
        object Read();
    }

    /// <summary>
    /// Receives what a handler read or decided to report (type: Normal, HighAlarm, LowAlarm, ShuttingDown).
    /// </summary>
    public interface ITrigger<T>
    {
        void TriggerRead(T data);
        void TriggerNotify(string type, T data);
    }

    /// <summary>
    /// Reads a sensor and says which of the builder's services it takes.
    /// </summary>
    public interface IHandler
    {
        void Start();
        void Stop();
        bool AcceptsEventViewer { get; }
        bool AcceptsLogs { get; }
        bool AcceptsNotifications { get; }
        bool AcceptsAdditionalServices { get; }
    }

    public interface IHandler<T> : IHandler
    {
        ITrigger<T> Trigger { get; set; }
    }

    public interface IMonitor
    {
        IHandler Handler { get; }
        void Start();
        void Stop();
        event DeviceEventHandler Read;
        event DeviceEventHandler Notify;
    }

    public interface INotifier
    {
        void Notify(string type, object data);
    }

    /// <summary>
    /// Builds a monitor, then attaches the services its handler accepts.
    /// </summary>
    public abstract class MonitorBuilder
    {
        protected IMonitor _monitor;

        public IMonitor Construct()
        {
            BuildMonitor();

            IHandler handler = _monitor.Handler;
            if (handler != null)
            {
                if (handler.AcceptsEventViewer) BuildEventLogger();
                if (handler.AcceptsLogs) BuildLogs();
                if (handler.AcceptsNotifications) BuildNotificationServices();
                if (handler.AcceptsAdditionalServices) BuildAdditionalServices();
            }
            return _monitor;
        }

        protected abstract void BuildMonitor();
        protected virtual void BuildEventLogger() { }
        protected virtual void BuildLogs() { }
        protected virtual void BuildNotificationServices() { }
        protected virtual void BuildAdditionalServices() { }
    }

    public static class PowerShell
    {
        /// <summary>
        /// True when the PowerShell engine assembly can be loaded.
        /// </summary>
        public static bool IsInstalled()
        {
            return Type.GetType("System.Management.Automation.Runspaces.RunspaceFactory, System.Management.Automation") != null;
        }
    }
}
