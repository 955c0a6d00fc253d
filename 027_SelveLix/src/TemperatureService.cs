/*
 * Runs the temperature monitoring as a Windows service. On start it hooks an unhandled-exception
 * reporter, applies logging settings to ExceptionHandler, builds the temperature monitor into a
 * list, starts an IPC receiver with a bridge chosen from settings, and creates an SNMP receiver
 * when enabled. After that it starts each collected monitor. On stop it stops the IPC receiver
 * first and then each monitor.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;

using SelveLix.Common;
using SelveLix.Sensors.Temperature;

namespace SelveLix
{
    public class TemperatureService : System.ServiceProcess.ServiceBase
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private readonly System.ComponentModel.Container components = null;

        /// <summary>
        /// Instance of IPC
        /// </summary>
        private IPCReceiver _ipcReceiver = null;

        /// <summary>
        /// Instance of device-specific monitor
        /// </summary>
        private List<IMonitor> _monitorCollection = null;

        /// <summary>
        /// SNMP trap receiver
        /// </summary>
        private SnmpReceiver _snmpReceiver = null;

        public TemperatureService()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        // The main entry point for the process
        static void Main()
        {
            System.ServiceProcess.ServiceBase.Run(new TemperatureService());
        }

        /// <summary>
        /// Runs the same start and stop sequence from a console. OnStart gets null arguments, and
        /// Console.Read blocks until input arrives, after which OnStop runs.
        /// </summary>
        private static void DebugRun()
        {
            TemperatureService temperatureService = new TemperatureService();
            temperatureService.OnStart(null);
            Console.Read();
            temperatureService.OnStop();
        }

        private void InitializeComponent()
        {
            // 
            // TemperatureService
            // 
            this.ServiceName = "Temperature@lert Monitoring Service";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        protected override void OnStart(string[] args)
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;

            // Registered before any initializer runs, so unhandled exceptions in the domain reach
            // ReportUnhandledException.
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(ReportUnhandledException);

            // The list must exist before InitializeTemperatureMonitor adds to it. If building the
            // monitor fails, the list stays empty and the loop below starts nothing.
            _monitorCollection = new List<IMonitor>();

            // Runs first so that ExceptionHandler.Write calls in the later steps use the
            // configured log directory and event-log flag.
            InitializeExceptionHandler();
            InitializeTemperatureMonitor();
            InitializeIPC();
            InitializeSnmpReceiver();

            foreach (IMonitor monitor in _monitorCollection)
            {
                monitor.Start();
            }
        }

        protected override void OnStop()
        {
            _ipcReceiver.Stop();

            foreach (IMonitor monitor in _monitorCollection)
            {
                monitor.Stop();
            }
        }

        #region UnhandledException
        /// <summary>
        /// Exception objects that are not Exception instances are ignored. For the rest, the full
        /// ToString text, including type, message and stack trace, goes to WriteUnhandled.
        /// </summary>
        private void ReportUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception)
            {
                Exception exception = e.ExceptionObject as Exception;
                ExceptionHandler.WriteUnhandled(exception.ToString());
            }
        }
        #endregion

        /// <summary>
        /// If reading the settings fails, the error is written and ExceptionHandler keeps its
        /// previous LogDirectory and EventLogWrite values. Startup then continues.
        /// </summary>
        private void InitializeExceptionHandler()
        {
            try
            {
                ExceptionHandler.LogDirectory = SettingsWrapper.Logging.LogDirectory;
                ExceptionHandler.EventLogWrite = SettingsWrapper.Logging.EnableEventLog;
            }
            catch (Exception ex)
            {
                ExceptionHandler.Write(ex.ToString());
            }
        }

        /// <summary>
        /// A failure while building the monitor is logged and swallowed, so the service keeps
        /// running without a temperature monitor.
        /// </summary>
        private void InitializeTemperatureMonitor()
        {
            try
            {
                TemperatureBuilder builder = new TemperatureBuilder();
                _monitorCollection.Add(builder.Construct());
            }
            catch (Exception ex)
            {
                ExceptionHandler.Write(ex.ToString());
            }
        }

        /// <summary>
        /// With online enabled, the bridge is an OnlineBridge keyed by the device ID found from the
        /// monitor serial, plus the API key. If that lookup returns null, the bridge stays null but
        /// the receiver still starts. Otherwise the bridge is a LocalBridge using the log directory
        /// and units. Unlike the other initializers, this one has no try/catch.
        /// </summary>
        private void InitializeIPC()
        {
            ITemperatureBridge bridge = null;

            if (SettingsWrapper.Online.EnableOnline)
            {
                ulong? deviceID = Devices.GetUniqueID(SettingsWrapper.Monitor.Serial);

                if (deviceID != null)
                {
                    bridge = new OnlineBridge { DeviceID = deviceID.Value,
                                                APIKey = SettingsWrapper.Online.APIKey };
                }
            }
            else
            {
                bridge = new LocalBridge { LogDirectory = SettingsWrapper.Logging.LogDirectory,
                                           Units = SettingsWrapper.Monitor.Units };
            }

            _ipcReceiver = new IPCReceiver();
            _ipcReceiver.Container = new IPCContainer { Bridge = bridge };
            _ipcReceiver.Start();
        }

        private void InitializeSnmpReceiver()
        {
            // The receiver is created only when the setting enables it. Nothing else in this class
            // starts or stops it.
            if (SettingsWrapper.Snmp.EnableSnmpServer)
            {
                _snmpReceiver = new SnmpReceiver();
            }
        }
    }
}
