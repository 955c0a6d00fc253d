/*
 * Schedules a notification per certificate and checks a list of existing certificates. It removes
 * notifications by device ID or certificate ID and reads pending ones.
 */
using Secure.Auth.Suite.Common.Models.Data;
using System.Collections.Generic;

namespace Secure.Auth.Suite.Mobile.Services
{
    public interface INotificationService
    {
        void ScheduleNotification(Certificate cert);

        void CheckNotificationsForExistingCerts(List<Certificate> certs);

        void RemoveNotificationForDevice(int deviceId);

        void RemoveNotificationForCertificate(int certificateId);

        void ReadPendingNotifications();
    }
}
