using SelveLix.Common;

namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// Raises the handler's readings and notifications as Read and Notify events.
    /// </summary>
    public class TemperatureMonitor : IMonitor, ITrigger<TemperatureData>
    {
        private readonly IHandler<TemperatureData> _handler;

        public TemperatureMonitor(IHandler<TemperatureData> handler)
        {
            _handler = handler;
            _handler.Trigger = this;
        }

        public IHandler Handler { get { return _handler; } }

        public event DeviceEventHandler Read;
        public event DeviceEventHandler Notify;

        public void Start() { _handler.Start(); }

        public void Stop() { _handler.Stop(); }

        public void TriggerRead(TemperatureData data)
        {
            Read?.Invoke(this, new TemperatureReadEventArgs { Data = data });
        }

        public void TriggerNotify(string type, TemperatureData data)
        {
            Notify?.Invoke(this, new TemperatureNotificationEventArgs { Type = type, Data = data });
        }
    }
}
