/*
 * Assembles a temperature monitor from stored settings. BuildMonitor picks an online or local
 * handler for the configured serial device and wraps it in a TemperatureMonitor. The other
 * overrides subscribe loggers, notifiers and extra services to its Read and Notify events. All of
 * them use _monitor, so BuildMonitor must run first.
 */
using System.IO.Ports;
using SelveLix.Common;

namespace SelveLix.Sensors.Temperature
{
    public class TemperatureBuilder : MonitorBuilder
    {
        protected override void BuildMonitor()
        {
            MonitorConfiguration mc = SettingsWrapper.Monitor;
            OnlineConfiguration onl = SettingsWrapper.Online;

            IHandler<TemperatureData> handler = null;

            string port = Devices.GetPort(mc.Serial);
            // The same sensor object goes to whichever handler is chosen.
            ISensor sensor = new TemperatureSensor(port, mc.Serial);

            if (onl.EnableOnline)
            {
                ulong? UID = Devices.GetUniqueID(mc.Serial);

                // With online enabled but no unique ID found, handler stays null and the monitor
                // is built without one.
                if (UID != null)
                {
                    handler = new OnlineHandler(UID.Value, onl.APIKey, sensor);
                }
            }
            else
            {
                handler = new LocalHandler(mc.Interval, mc.LowAlarm, mc.HighAlarm, mc.EnableContinuousAlerts, mc.AlertFrequency, sensor);
            }

            _monitor = new TemperatureMonitor(handler);
            // Global keeps the latest reading for LocalBridge.
            _monitor.Read += new DeviceEventHandler(Global.Device_TemperatureRead);
        }

        protected override void BuildEventLogger()
        {
            EventViewerNotifier viewer = new EventViewerNotifier();
            // Attached to Notify, so the event viewer sees alerts and not every read.
            _monitor.Notify += new DeviceEventHandler(viewer.Monitor_TemperatureNotify);
        }

        protected override void BuildLogs()
        {
            MonitorConfiguration mc = SettingsWrapper.Monitor;
            LoggingConfiguration lc = SettingsWrapper.Logging;

            // Database logging is always attached; graph, event-viewer and file logs each depend
            // on their flag.
            string logDirectory = lc.LogDirectory;

            // log to database.
            DatabaseLog dblog = new DatabaseLog(logDirectory);
            _monitor.Read += new DeviceEventHandler(dblog.Monitor_TemperatureRead);

            // log to graph
            if (lc.EnableGraphLog)
            {
                // graph.png in the log directory is the same file the email notifier may attach.
                GraphLog glog = new GraphLog() { LogDirectory = logDirectory, GraphFile = "graph.png", Units = mc.Units };
                _monitor.Read += new DeviceEventHandler(glog.Monitor_TemperatureRead);
            }

            // log to the event viewer (log)
            if (lc.EnableEventLog)
            {
                EventViewerLog evelog = new EventViewerLog();
                _monitor.Read += new DeviceEventHandler(evelog.Monitor_TemperatureRead);
            }

            // log to files
            if (lc.EnableFileLog)
            {
                FileLog flog = new FileLog(logDirectory);
                _monitor.Read += new DeviceEventHandler(flog.Monitor_TemperatureRead);
            }
        }

        protected override void BuildNotificationServices()
        {
            MonitorConfiguration mc = SettingsWrapper.Monitor;
            EmailConfiguration ec = SettingsWrapper.Email;
            LoggingConfiguration lc = SettingsWrapper.Logging;

            string logDirectory = lc.LogDirectory;

            // Adds a trailing separator when missing, e.g. "C:\Logs" becomes "C:\Logs\"; an empty
            // directory is left as it is.
            if ((logDirectory.Length > 0) && (logDirectory[logDirectory.Length - 1] != System.IO.Path.DirectorySeparatorChar))
            {
                logDirectory = logDirectory + System.IO.Path.DirectorySeparatorChar;
            }

            // Email settings, the graph path and the event-log flag go to the constructor; sender,
            // recipients and SMTP details are set as properties before subscribing.
            var notifier = new EmailNotifier(mc.Units, ec.EmailBody, ec.EmailSubjectPrefix, ec.StatusInterval, ec.AttachGraph, System.IO.Path.Combine(logDirectory, "graph.png"), lc.EnableEventLog);
            
            notifier.From = ec.EmailFrom;
            notifier.AlertTo = ec.EmailTo;
            notifier.StatusTo = ec.StatusEmailTo;

            notifier.Port = ec.SmtpPort;
            notifier.SMTP = ec.SmtpServer;
            notifier.SMTPUsername = ec.SmtpUsername;
            notifier.SMTPPassword = ec.SmtpPassword;
            notifier.IsSecure = ec.UseSSL;
            
            _monitor.Notify += new DeviceEventHandler(notifier.Monitor_TemperatureNotify);
        }

        protected override void BuildAdditionalServices()
        {
            // SNMP, shutdown and scripting are each added only when enabled in their settings.
            BuildSnmp();
            BuildShutdownAgent();
            BuildScripting();
        }

        private void BuildSnmp()
        {
            SnmpConfiguration sc = SettingsWrapper.Snmp;

            if (sc.EnableSnmpTraps)
            {
                SnmpNotifier n = new SnmpNotifier(sc.RemoteServer, sc.RemotePort, sc.RemoteCommunity);
                _monitor.Notify += new DeviceEventHandler(n.Monitor_TemperatureNotify);
            }
        }

        private void BuildShutdownAgent()
        {
            EmailConfiguration ec = SettingsWrapper.Email;
            ShutdownConfiguration sc = SettingsWrapper.Shutdown;

            if (sc.EnableShutdown)
            {
                // The shutdown notifier reuses the email subject prefix so its mail matches the
                // alerts.
                ShutdownAgent shutdown = new ShutdownAgent(sc.ShutdownMinutes, new ShutdownNotifier(ec.EmailSubjectPrefix));
                _monitor.Read += new DeviceEventHandler(shutdown.Monitor_TemperatureRead);
            }
        }

        private void BuildScripting()
        {
            ScriptConfiguration sc = SettingsWrapper.Script;

            if (sc.EnableScript)
            {
                ScriptEngine scripty = new ScriptEngine() { ScriptFile = sc.ScriptFile };
                // Attached to Read, so the script runs for every reading, not only alarms.
                _monitor.Read += new DeviceEventHandler(scripty.Monitor_TemperatureRead);
            }
        }
    }
}
