// Stands in for the platform's NotificationService (absent from the repo; on Android it schedules the certificate renewal
// reminders through AndroidNotificationAssistant): the reminders are recorded and printed. Only the members the app calls
// (through NotificationManager) do work.
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mobile.Services;

namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    public class NotificationService : INotificationService
    {
        /// <summary>The certificates whose renewal reminder is scheduled.</summary>
        public readonly List<Certificate> Scheduled = new List<Certificate>();

        public void ScheduleNotification(Certificate cert)
        {
            lock (Scheduled) Scheduled.Add(cert);
            Console.WriteLine($"[notification] renewal reminder scheduled for certificate {cert.SerialNumber} (valid to {cert.ValidTo:u})");
        }

        public void RemoveNotificationForCertificate(int certificateId)
        {
            lock (Scheduled) Scheduled.RemoveAll(c => c.Id == certificateId);
            Console.WriteLine($"[notification] renewal reminder removed for certificate record {certificateId}");
        }

        public void CheckNotificationsForExistingCerts(List<Certificate> certs) => throw new NotSupportedException("Not called by the app.");

        public void RemoveNotificationForDevice(int deviceId) => throw new NotSupportedException("Not called by the app.");

        public void ReadPendingNotifications() => throw new NotSupportedException("Not called by the app.");
    }
}
