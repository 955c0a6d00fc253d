using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mobile.Services;
using Secure.Auth.Suite.Mobile.Utils;

namespace Secure.Auth.Suite.Mobile.Managers
{
    /// <summary>
    /// Absent from the first commit: the view models' access to the renewal reminders, written from its callers; it
    /// passes to the platform's INotificationService.
    /// </summary>
    public static class NotificationManager
    {
        private static INotificationService Service => ServiceHelper.GetService<INotificationService>();

        public static void ScheduleNotification(Certificate cert) => Service.ScheduleNotification(cert);

        public static void RemoveNotificationForCertificate(int certificateId) => Service.RemoveNotificationForCertificate(certificateId);
    }
}
