using System;
namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// Tracks whether an alarm is on and how long the alarm has been in place.
    /// </summary>
    public class Alarm
    {
        private bool _alarmOn;
        private DateTime _originalAlarmTime;
        private DateTime _currentAlarmTime;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Alarm"/> class.
        /// </summary>
        public Alarm()
        {
            _alarmOn = false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [alarm].
        /// </summary>
        /// <value><c>true</c> if [alarm]; otherwise, <c>false</c>.</value>
        public bool On
        {
            get { return _alarmOn; }
            set
            {
                bool alarmIsOn = value;
                // Switching off resets both times to DateTime.MinValue, so MinutesElapsed reads 0.
                if (alarmIsOn == false)
                {
                    _originalAlarmTime = DateTime.MinValue;
                    _currentAlarmTime = DateTime.MinValue;
                }
                else
                {
                    DateTime now = DateTime.Now;
                    if (_alarmOn == false)
                    {
                        if (alarmIsOn == true)
                        {
                            // Only the off-to-on transition sets the start time. Repeated true
                            // assignments keep it.
                            _originalAlarmTime = now;
                        }
                    }

                    // Every assignment of true moves the current time to now. Elapsed
                    // time therefore grows only when On is set again.
                    _currentAlarmTime = now;
                }
                _alarmOn = value;
            }
        }

        /// <summary>
        /// Gets the minutes elapsed.
        /// </summary>
        /// <value>The minutes elapsed.</value>
        public int MinutesElapsed
        {
            get 
            {
                // Truncates toward zero, so 10:00 to 10:02:59 gives 2.
                return (int)(_currentAlarmTime - _originalAlarmTime).TotalMinutes;
            }
        }

        /// <summary>
        /// Gets the original alarm time.
        /// </summary>
        /// <value>The original alarm time.</value>
        public DateTime OriginalAlarmTime
        {
            get { return _originalAlarmTime; }
        }

        /// <summary>
        /// Gets the current alarm time.
        /// </summary>
        /// <value>The current alarm time.</value>
        public DateTime CurrentAlarmTime
        {
             get { return _currentAlarmTime; }
        }       
    }
}
