/*
 * Rewrites index.xml on every reading with a single report: port, version text, temperature with
 * units and time, plus the alarm state and its min and max thresholds. The file points at
 * SelveLix.xsl for display and allows readers while it is written.
 */
using System;
using System.IO;
using SelveLix.Common;

namespace SelveLix.Sensors.Temperature
{
    public class XmlLog
    {
        private string _logDirectory;
        private string _version;

        public XmlLog(string logDirectory, string version)
        {
            _logDirectory = logDirectory;
            _version = version;
        }

        public void Monitor_TemperatureRead(object sender, DeviceEventArgs ea)
        {
            TemperatureData data = (ea as TemperatureReadEventArgs).Data;

            // _logDirectory is concatenated directly, so it needs a trailing separator for
            // index.xml to land inside it; FileMode.Create replaces the previous content.
            try
            {
                // first create the index.xml file and overwrite it.

                FileStream fs = new FileStream(_logDirectory + "index.xml", FileMode.Create, FileAccess.Write, FileShare.Read);
                StreamWriter sw = new StreamWriter(fs);

                // write the header info.
                sw.WriteLine("<?xml version=\"1.0\" ?> ");
                // The href is relative, so SelveLix.xsl must sit beside index.xml.
                sw.WriteLine("<?xml-stylesheet type=\"text/xsl\" href=\"SelveLix.xsl\"?>");

                sw.WriteLine("<SelveLix>");

                // write temperature info.
                sw.WriteLine("\t<reports>");
                sw.WriteLine("\t\t<report port=\"" + data.Reading.Port + "\" desc=\"" + _version + "\">");
                // Value and units are joined with no space between them.
                sw.WriteLine("\t\t\t<property type=\"temperature\" val=\"" + data.TemperatureInConfiguredUnits.ToString() + data.Units + "\" />");
                sw.WriteLine("\t\t\t<property type=\"time\" val=\"" + DateTime.Now.ToString() + "\" />");
                sw.WriteLine("\t\t</report>");
                sw.WriteLine("\t</reports>");

                // write alert info.
                sw.WriteLine(" <alarms>");
                // A bool prints as True or False.
                sw.WriteLine("\t\t<alarm tripped=\"" + data.Alarm.On + "\">");
                sw.WriteLine("\t\t\t<property type=\"min\" val=\"" + data.LowAlarm + data.Units + "\" />");
                sw.WriteLine("\t\t\t<property type=\"max\" val=\"" + data.HighAlarm + data.Units + "\" />");
                sw.WriteLine("\t\t</alarm>");
                sw.WriteLine(" </alarms>");

                // finish it off.
                sw.WriteLine("</SelveLix>");

                sw.Close();
            }
            catch (Exception e)
            {
                ExceptionHandler.Write(e.ToString());
            }
        }
    }
}
