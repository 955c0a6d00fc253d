using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace SelveLix.Common
{
    /// <summary>
    /// A group of settings that a dialog edits in place: Snapshot before, then Commit or Rollback.
    /// </summary>
    public abstract class Configuration
    {
        private object _snapshot;

        public void Snapshot()
        {
            _snapshot = MemberwiseClone();
        }

        public void Commit()
        {
            _snapshot = null;
        }

        public void Rollback()
        {
            if (_snapshot == null) return;
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                if (property.CanWrite) property.SetValue(this, property.GetValue(_snapshot, null), null);
            }
            _snapshot = null;
        }
    }

    public class MonitorConfiguration : Configuration
    {
        public string Serial { get; set; } = string.Empty;
        public string Units { get; set; } = "F";
        public uint Interval { get; set; } = 60;
        public double LowAlarm { get; set; } = 50;
        public double HighAlarm { get; set; } = 90;
        public decimal Offset { get; set; }
        public bool EnableContinuousAlerts { get; set; }
        public int AlertFrequency { get; set; } = 15;
    }

    public class OnlineConfiguration : Configuration
    {
        public bool EnableOnline { get; set; }
        public string APIKey { get; set; } = string.Empty;
    }

    public class LoggingConfiguration : Configuration
    {
        public string LogDirectory { get; set; } = string.Empty;
        public bool EnableEventLog { get; set; }
        public bool EnableFileLog { get; set; } = true;
        public bool EnableGraphLog { get; set; }

        // The names the console's XAML binds to.
        [XmlIgnore] public bool EnableTextLogFile { get { return EnableFileLog; } set { EnableFileLog = value; } }
        [XmlIgnore] public bool LogToEventLog { get { return EnableEventLog; } set { EnableEventLog = value; } }
    }

    public class EmailConfiguration : Configuration
    {
        public string EmailFrom { get; set; } = string.Empty;
        public string EmailTo { get; set; } = string.Empty;
        public string StatusEmailTo { get; set; } = string.Empty;
        public string SmtpServer { get; set; } = string.Empty;
        public int SmtpPort { get; set; } = 25;
        public string SmtpUsername { get; set; } = string.Empty;
        public string SmtpPassword { get; set; } = string.Empty;
        public bool UseSSL { get; set; }
        public string EmailBody { get; set; } = "Temperature: {Current} (low {Low}, high {High})";
        public string EmailSubjectPrefix { get; set; } = "Temperature@lert";
        public int StatusInterval { get; set; }
        public bool AttachGraph { get; set; }
        public bool EnableStatusEmail { get; set; }

        // The names the console's XAML binds to.
        [XmlIgnore] public string From { get { return EmailFrom; } set { EmailFrom = value; } }
        [XmlIgnore] public string AlertTo { get { return EmailTo; } set { EmailTo = value; } }
        [XmlIgnore] public string StatusTo { get { return StatusEmailTo; } set { StatusEmailTo = value; } }
        [XmlIgnore] public string SMTP { get { return SmtpServer; } set { SmtpServer = value; } }
        [XmlIgnore] public int Port { get { return SmtpPort; } set { SmtpPort = value; } }
        [XmlIgnore] public string SMTPUsername { get { return SmtpUsername; } set { SmtpUsername = value; } }
        [XmlIgnore] public bool IsSecure { get { return UseSSL; } set { UseSSL = value; } }
        [XmlIgnore] public string Message { get { return EmailBody; } set { EmailBody = value; } }
        [XmlIgnore] public string Subject { get { return EmailSubjectPrefix; } set { EmailSubjectPrefix = value; } }
        [XmlIgnore] public int StatusFrequency { get { return StatusInterval; } set { StatusInterval = value; } }
    }

    public class SnmpConfiguration : Configuration
    {
        public bool EnableSnmpServer { get; set; }
        public bool EnableSnmpTraps { get; set; }
        public string RemoteServer { get; set; } = string.Empty;
        public int RemotePort { get; set; } = 162;
        public string RemoteCommunity { get; set; } = "public";
    }

    public class ShutdownConfiguration : Configuration
    {
        public bool EnableShutdown { get; set; }
        public int ShutdownMinutes { get; set; } = 5;
    }

    public class ScriptConfiguration : Configuration
    {
        public bool EnableScript { get; set; }
        public string ScriptFile { get; set; } = string.Empty;
    }

    /// <summary>
    /// What the settings file holds.
    /// </summary>
    [XmlRoot("Settings")]
    public class SettingsData
    {
        public MonitorConfiguration Monitor { get; set; } = new MonitorConfiguration();
        public OnlineConfiguration Online { get; set; } = new OnlineConfiguration();
        public LoggingConfiguration Logging { get; set; } = new LoggingConfiguration();
        public EmailConfiguration Email { get; set; } = new EmailConfiguration();
        public SnmpConfiguration Snmp { get; set; } = new SnmpConfiguration();
        public ShutdownConfiguration Shutdown { get; set; } = new ShutdownConfiguration();
        public ScriptConfiguration Script { get; set; } = new ScriptConfiguration();
    }

    /// <summary>
    /// The settings file: the path in SELVELIX_SETTINGS, else settings.xml in the common application data folder.
    /// </summary>
    public class SettingsManager
    {
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(SettingsData));
        private readonly SettingsData _data;

        public static string FilePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("SELVELIX_SETTINGS")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SelveLix", "settings.xml");
            }
        }

        public SettingsManager()
        {
            if (File.Exists(FilePath))
            {
                using (Stream stream = File.OpenRead(FilePath))
                {
                    _data = (SettingsData)_serializer.Deserialize(stream);
                }
            }
            else
            {
                _data = new SettingsData();
            }
        }

        public MonitorConfiguration Monitor { get { return _data.Monitor; } }
        public OnlineConfiguration Online { get { return _data.Online; } }
        public LoggingConfiguration Logging { get { return _data.Logging; } }
        public EmailConfiguration Email { get { return _data.Email; } }
        public SnmpConfiguration Snmp { get { return _data.Snmp; } }
        public ShutdownConfiguration Shutdown { get { return _data.Shutdown; } }
        public ScriptConfiguration Script { get { return _data.Script; } }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            using (Stream stream = File.Create(FilePath))
            {
                _serializer.Serialize(stream, _data);
            }
        }
    }

    /// <summary>
    /// The service's read-only view of the settings file, read once.
    /// </summary>
    public static class SettingsWrapper
    {
        private static readonly SettingsManager _settings = new SettingsManager();

        public static MonitorConfiguration Monitor { get { return _settings.Monitor; } }
        public static OnlineConfiguration Online { get { return _settings.Online; } }
        public static LoggingConfiguration Logging { get { return _settings.Logging; } }
        public static EmailConfiguration Email { get { return _settings.Email; } }
        public static SnmpConfiguration Snmp { get { return _settings.Snmp; } }
        public static ShutdownConfiguration Shutdown { get { return _settings.Shutdown; } }
        public static ScriptConfiguration Script { get { return _settings.Script; } }
    }
}
