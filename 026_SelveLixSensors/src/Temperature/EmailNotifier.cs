using System;
using System.Diagnostics;
using SelveLix.Common;

namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// Emails each alarm notification, optionally with the graph attached.
    /// </summary>
    public class EmailNotifier : BaseEmailNotifier
    {
        private readonly string _units;
        private readonly string _body;
        private readonly string _subjectPrefix;
        private readonly int _statusInterval;
        private readonly bool _attachGraph;
        private readonly string _graphPath;
        private readonly bool _eventLog;

        public EmailNotifier(string units, string body, string subjectPrefix, int statusInterval, bool attachGraph, string graphPath, bool eventLog)
        {
            _units = units;
            _body = body;
            _subjectPrefix = subjectPrefix;
            _statusInterval = statusInterval;
            _attachGraph = attachGraph;
            _graphPath = graphPath;
            _eventLog = eventLog;
        }

        public override void Notify(string type, object data)
        {
            TemperatureData temperature = data as TemperatureData;
            float current = temperature.TemperatureInConfiguredUnits;

            string subject = string.Format("{0} -- {1}: {2}{3} --", _subjectPrefix, type, current.ToString("N2"), _units);
            string body = EmailFormatter.Format(_body, current, temperature.LowAlarm, temperature.HighAlarm);

            try
            {
                Send(body, subject, null, _attachGraph ? _graphPath : null);
            }
            catch (Exception e)
            {
                ExceptionHandler.Write(e.ToString());
                if (_eventLog)
                {
                    EventLog.WriteEntry("Temperature@lert", "Email failed: " + e.Message, EventLogEntryType.Warning);
                }
            }
        }

        public void Monitor_TemperatureNotify(object sender, DeviceEventArgs ea)
        {
            TemperatureNotificationEventArgs e = ea as TemperatureNotificationEventArgs;
            Notify(e.Type, e.Data);
        }
    }
}
