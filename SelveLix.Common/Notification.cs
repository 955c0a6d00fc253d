using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Mail;

namespace SelveLix.Common
{
    /// <summary>
    /// Sends the notifier's messages by SMTP.
    /// </summary>
    public abstract class BaseEmailNotifier : INotifier
    {
        public string From { get; set; }
        public string AlertTo { get; set; }
        public string StatusTo { get; set; }
        public string SMTP { get; set; }
        public string SMTPUsername { get; set; }
        public string SMTPPassword { get; set; }
        public int Port { get; set; }
        public bool IsSecure { get; set; }

        public abstract void Notify(string type, object data);

        /// <summary>
        /// Sends to AlertTo unless another recipient is given; failures are thrown to the caller.
        /// </summary>
        protected void Send(string body, string subject, string to = null, string attachmentPath = null)
        {
            using (MailMessage message = new MailMessage(From, to ?? AlertTo, subject, body))
            using (SmtpClient client = new SmtpClient(SMTP, Port))
            {
                if (attachmentPath != null && File.Exists(attachmentPath))
                {
                    message.Attachments.Add(new Attachment(attachmentPath));
                }
                if (!string.IsNullOrEmpty(SMTPUsername))
                {
                    client.Credentials = new NetworkCredential(SMTPUsername, SMTPPassword);
                }
                client.EnableSsl = IsSecure;
                client.Send(message);
            }
        }
    }

    public static class EmailFormatter
    {
        /// <summary>
        /// Puts the reading and the alarm limits in place of {Current}, {Low} and {High}.
        /// </summary>
        public static string Format(string template, float current, double low, double high)
        {
            return (template ?? string.Empty)
                .Replace("{Current}", current.ToString(CultureInfo.InvariantCulture))
                .Replace("{Low}", low.ToString(CultureInfo.InvariantCulture))
                .Replace("{High}", high.ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Writes errors to error.log in LogDirectory and, when EventLogWrite is set, to the event log.
    /// </summary>
    public static class ExceptionHandler
    {
        private static readonly object _lock = new object();

        public static string LogDirectory { get; set; }
        public static bool EventLogWrite { get; set; }

        public static void Write(string text)
        {
            Log("Error", text, EventLogEntryType.Warning);
        }

        public static void WriteUnhandled(string text)
        {
            Log("Unhandled", text, EventLogEntryType.Error);
        }

        private static void Log(string kind, string text, EventLogEntryType entryType)
        {
            try
            {
                lock (_lock)
                {
                    string file = Path.Combine(LogDirectory ?? string.Empty, "error.log");
                    File.AppendAllText(file, string.Format("{0:u} {1}: {2}{3}", DateTime.Now, kind, text, Environment.NewLine));
                }
                if (EventLogWrite)
                {
                    EventLog.WriteEntry("Temperature@lert", text, entryType);
                }
            }
            catch { }
        }
    }
}
