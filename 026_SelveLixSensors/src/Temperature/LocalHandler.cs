/*
 * Polls a sensor on a timer and checks each reading against the low and high thresholds. Every
 * reading goes to Trigger.TriggerRead, but TriggerNotify fires only when the shared Alarm changes
 * state. While tripped with continuous alerts on, a second timer resends the current state every
 * few minutes. Both timer callbacks wait up to one second on a ManualResetEvent, reset it, then
 * set it when done, to keep their sensor reads apart. Trigger must be assigned before Start.
 */
using System;
using System.IO.Ports;
using System.Timers;
using SelveLix.Common;
using System.Threading;
using Timer = System.Timers.Timer;

namespace SelveLix.Sensors.Temperature
{
    public class LocalHandler : IHandler<TemperatureData>
    {
        public ITrigger<TemperatureData> Trigger { get; set; }
        private Alarm _alarm; // has the alarm been tripped or not.
        private ISensor _sensor;

        /// <summary>
        /// Milliseconds a callback waits for the other before reading anyway.
        /// </summary>
        private const int WAIT_MAX = 1000;
        /// <summary>
        /// Starts unsignaled, so the first callback waits the full WAIT_MAX; after that, each
        /// callback's finally sets it.
        /// </summary>
        private ManualResetEvent _sensorReadEvent;
        
        private Timer _readTimer;
        private Timer _continuousTimer;

        private double _lowTemperature;
        private double _highTemperature;

        private bool _enableContinuous;
        private int _continuousFrequency;

        private string _units;

        /// <summary>
        /// interval is in seconds and continuousFrequency in minutes. Thresholds are compared with
        /// TemperatureInConfiguredUnits.
        /// </summary>
        public LocalHandler(uint interval, double lowAlarm, double highAlarm, bool enableContinuous, int continuousFrequency, ISensor sensor)
        {

            // Seconds to milliseconds, e.g. interval 60 gives 60000.
            double converted = interval * 1000;

            _sensor = sensor;

            _lowTemperature = lowAlarm;
            _highTemperature = highAlarm;
            _enableContinuous = enableContinuous;
            _continuousFrequency = continuousFrequency;

            _alarm = new Alarm();

            _sensorReadEvent = new ManualResetEvent(false);

            _readTimer = new Timer(converted);
            _readTimer.AutoReset = true;
            _readTimer.Elapsed += new ElapsedEventHandler(OnReadTimerElapsed);
        }

        public void Start()
        {
            // Takes one reading at once so data exists before the first interval elapses.
            InternalRead();
            _readTimer.Start();
        }

        public void Stop()
        {
            // turn it off if it's still on.
            if (_continuousTimer != null)
            {
                _continuousTimer.Stop();
                _continuousTimer = null;
            }

            _readTimer.Stop();
            _sensor.Dispose();
        }

        #region HandlerProperties

        /// <summary>
        /// This handler opts out of event-viewer output but accepts logs, notifications and
        /// additional services.
        /// </summary>
        public bool AcceptsEventViewer
        {
            get
            {
                return false;
            }
        }

        public bool AcceptsLogs
        {
            get
            {
                return true;
            }
        }
        
        public bool AcceptsNotifications
        {
            get
            {
                return true;
            }
        }

        public bool AcceptsAdditionalServices
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region TimerEvents

        private void OnReadTimerElapsed(object sender, ElapsedEventArgs eea)
        {
            try
            {
                // The wait result is ignored: after WAIT_MAX the read goes ahead even if the event
                // is still reset.
                _sensorReadEvent.WaitOne(WAIT_MAX, false);
                _sensorReadEvent.Reset();

                InternalRead();
            }
            catch (System.Exception e)
            {
                ExceptionHandler.Write(e.ToString());
            }
            finally
            {
                // Set in finally so that a failed read still releases the other timer.
                _sensorReadEvent.Set();
            }
        }

        private void InternalRead()
        {
            try
            {
                bool send = false;
                string type = string.Empty;
                TemperatureReading reading = (TemperatureReading) _sensor.Read();
                
                TemperatureData data = new TemperatureData() { Alarm = _alarm, Reading = reading };

                // A value equal to a threshold counts as Normal, e.g. with low 10 and high 30: 9.5
                // is LowAlarm, 30 is Normal and 30.1 is HighAlarm.
                if (data.TemperatureInConfiguredUnits < _lowTemperature)
                {
                    send = Trip(data.TemperatureInConfiguredUnits);
                    type = "LowAlarm";
                }
                else if (data.TemperatureInConfiguredUnits > _highTemperature)
                {
                    send = Trip(data.TemperatureInConfiguredUnits);
                    type = "HighAlarm";
                }
                else // within thresholds now.
                {
                    send = Reset(data.TemperatureInConfiguredUnits);
                    type = "Normal";
                }

                // Trip sends only when the alarm was off, and Reset only when it was on, so a jump
                // straight from low to high sends nothing new.
                if (send)
                {
                    Trigger.TriggerNotify(type, data);
                }

                // Every successful read is published, with or without a notification.
                Trigger.TriggerRead(data);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.Write(e.ToString());
            }
        }

        /// <summary>
        /// Resends the current state without changing the alarm; a reading back in range goes out
        /// as Normal, and only the next polling read resets the alarm.
        /// </summary>
        private void OnContinuousTimerElapsed(object sender, ElapsedEventArgs eea)
        {
            try
            {
                _sensorReadEvent.WaitOne(WAIT_MAX, false);
                _sensorReadEvent.Reset();

                string type = string.Empty;
                TemperatureReading reading = (TemperatureReading) _sensor.Read();
                
                TemperatureData data = new TemperatureData() { Alarm = _alarm, Reading = reading };

                if (data.TemperatureInConfiguredUnits < _lowTemperature)
                {
                    type = "LowAlarm";
                }
                else if (data.TemperatureInConfiguredUnits > _highTemperature)
                {
                    type = "HighAlarm";
                }
                else // within thresholds now.
                {
                    type = "Normal";
                }

                Trigger.TriggerNotify(type, data);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.Write(e.ToString());
            }
            finally
            {
                _sensorReadEvent.Set();
            }
        }

        #endregion

        #region Internals

        private bool Trip(float temperature)
        {
            bool send = false;

            // If we weren't in a tripped state already, trip it.
            if (_alarm.On == false)
            {
                send = true;
            }

            _alarm.On = true;

            // If we just went into a tripped state, and we're supposed to send out
            // continuous emails while they're in the tripped state, create the timer.
            if (_enableContinuous && _continuousTimer == null)
            {
                // Minutes to milliseconds, e.g. 15 gives 900000; the null check keeps a single
                // timer across repeated trips.
                _continuousTimer = new Timer(_continuousFrequency * 60 * 1000);
                _continuousTimer.AutoReset = true;
                _continuousTimer.Elapsed += new ElapsedEventHandler(OnContinuousTimerElapsed);
                _continuousTimer.Start();
            }

            return send;
        }

        private bool Reset(float temperature)
        {
            bool send = false;

            // If we were in a tripped state, reset it and mark it for notification.
            if (_alarm.On == true)
            {
                // Clearing the timer reference lets a later Trip create a new one.
                _alarm.On = false;

                // if we were in a tripped state, turn off the timer.
                if (_continuousTimer != null)
                {
                    _continuousTimer.Stop();
                    _continuousTimer = null;
                }

                send = true;
            }

            return send;
        }

        #endregion
    }
}
