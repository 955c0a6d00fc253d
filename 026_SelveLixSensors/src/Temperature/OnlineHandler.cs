using System;
using System.Globalization;
using System.Timers;
using SelveLix.Common;
using SelveLix.Sensors.Fenvovan;

namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// Reads the sensor on the configured interval and submits each reading to the online service,
    /// which keeps the history and decides the alarm state; a change of that state is notified.
    /// </summary>
    public class OnlineHandler : IHandler<TemperatureData>
    {
        private readonly ulong _uid;
        private readonly string _apiKey;
        private readonly ISensor _sensor;
        private readonly Alarm _alarm = new Alarm();
        private readonly Timer _readTimer;
        private string _state = "Normal";

        public ITrigger<TemperatureData> Trigger { get; set; }

        public OnlineHandler(ulong uid, string apiKey, ISensor sensor)
        {
            _uid = uid;
            _apiKey = apiKey;
            _sensor = sensor;
            _readTimer = new Timer(SettingsWrapper.Monitor.Interval * 1000.0) { AutoReset = true };
            _readTimer.Elapsed += (s, e) => InternalRead();
        }

        public void Start()
        {
            InternalRead();
            _readTimer.Start();
        }

        public void Stop()
        {
            _readTimer.Stop();
            _sensor.Dispose();
        }

        public bool AcceptsEventViewer { get { return true; } }
        public bool AcceptsLogs { get { return false; } }
        public bool AcceptsNotifications { get { return false; } }
        public bool AcceptsAdditionalServices { get { return true; } }

        private void InternalRead()
        {
            try
            {
                TemperatureReading reading = (TemperatureReading)_sensor.Read();
                TemperatureData data = new TemperatureData() { Alarm = _alarm, Reading = reading };

                QueryMessage message = new QueryMessage() { DeviceID = (decimal)_uid, APIKey = _apiKey };
                message.Parameters = new QueryParameters()
                {
                    { "celcius", reading.Celcius.ToString(CultureInfo.InvariantCulture) },
                    { "date", reading.ReadingDate.ToString("o") }
                };

                Fenvovan_ReportClient client = new Fenvovan_ReportClient();
                DeviceStatus status = client.Submit(new SubmitRequest() { message = message }).SubmitResult;
                client.Close();

                _alarm.On = status.State != "Normal";
                if (status.State != _state)
                {
                    _state = status.State;
                    Trigger.TriggerNotify(status.State, data);
                }
                Trigger.TriggerRead(data);
            }
            catch (Exception e)
            {
                ExceptionHandler.Write(e.ToString());
            }
        }
    }
}
