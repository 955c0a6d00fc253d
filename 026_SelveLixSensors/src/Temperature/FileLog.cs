/*
 * Appends one line per temperature reading, holding the local date-time and the value in
 * configured units, to a text file in the log directory. Write errors are passed to
 * ExceptionHandler and that reading is not recorded.
 */
using System;
using System.Linq;
using SelveLix.Common;
using System.IO;

namespace SelveLix.Sensors.Temperature
{
    public class FileLog
    {
        private string _logDirectory;

        public FileLog(string logDirectory)
        {
            _logDirectory = logDirectory;
        }

        public void Monitor_TemperatureRead(object sender, DeviceEventArgs ea)
        {
            TemperatureData data = (ea as TemperatureReadEventArgs).Data;

            // construct the log name.

            string name = "TEMPERATURE-" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";

            try
            {
                // The yyyy-MM-dd stamp in the name starts a new file each local day.
                string logFile = Path.Combine(_logDirectory, name);

                // FileMode.Append creates the file if missing and writes at its end, so the day's
                // earlier lines are kept.
                FileStream fs = new FileStream(logFile, FileMode.Append, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs);

                sw.WriteLine(DateTime.Now.ToString() + "," + data.TemperatureInConfiguredUnits.ToString());

                sw.Close();
                fs.Close();
            }
            catch (Exception e)
            {
                ExceptionHandler.Write(e.ToString());
            }
        }
    }
}
