/*
 * Schedules, cancels and checks one alarm per notification id; when the alarm fires, it hands a
 * prebuilt Android notification to NotificationReceiver. ScheduleNotification first cancels any
 * alarm for the same id. It then builds two PendingIntents keyed by that id: an activity intent
 * that opens MainActivity with the certificate and device ids and serves as the tap action, and a
 * broadcast intent that carries the notification and is given to AlarmManager. CancelNotification
 * and IsNotificationScheduled find that broadcast PendingIntent through GetPendingIntent, so all
 * three must use the same receiver class and request code.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mobile.Droid;
using Notification = Android.App.Notification;

namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    public class AndroidNotificationAssistant
    {
        /// <summary>
        /// Schedules the given notification to be triggered at the specified time.
        /// </summary>
        internal static void ScheduleNotification(Context ctx, Secure.Auth.Suite.Common.Models.Data.Notification n, Account account)
        {
            int notificationId = n.Id;
            // An id of zero or below is ignored: nothing is cancelled and nothing is scheduled.
            if (notificationId > 0)
            {
                Intent notificationReceiverIntent = new Intent(ctx, typeof(NotificationReceiver));
                //cancel in case an active alarm exists, previously scheduled, it would then be replaced with current one
                CancelNotification(notificationId, ctx, notificationReceiverIntent);
                var deviceId = n.UserId;
                var certId = n.CertificateId;
                long triggerTimeMs = n.TriggerTime;
                //handler to activate when notification body is tapped, deviceId and certId used for lookup and automatic verification
                var certLookupIntent = new Intent(ctx, typeof(Android.MainActivity));
                certLookupIntent.PutExtra("NOTIFICATION_CERTID", certId);
                certLookupIntent.PutExtra("NOTIFICATION_DEVICEID", deviceId);
                // Using the notification id as the request code gives each id its own
                // PendingIntent. UpdateCurrent overwrites the extras of an existing one with that
                // id, so it never keeps a stale certificate id.
                PendingIntent pendingCertLookupIntent = PendingIntent.GetActivity(ctx, notificationId, certLookupIntent,
                     PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);
                //obtain notification to for posting
                Notification notification = BuildNotification(ctx, account, n.Message);
                //assign handler intent
                notification.ContentIntent = pendingCertLookupIntent; //must call for each notification else would appear inactive
                                                                      //embed the notification in the intent
                notificationReceiverIntent.PutExtra("NOTIFICATION_ID", notificationId);
                // The whole Notification travels as a parcelable extra, so the receiver can post
                // it when the alarm fires without rebuilding it.
                notificationReceiverIntent.PutExtra("NOTIFICATION_CONTENT", notification);
                PendingIntent pendingIntent = PendingIntent.GetBroadcast(ctx, notificationId, notificationReceiverIntent,
                    PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);
                AlarmManager alarmManager = ctx.GetSystemService(Context.AlarmService) as AlarmManager;
                if (alarmManager != null)
                {
                    //tell the alarm manager that it is a special high priority task, so it will not kill the process while the alarm is set
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                    {
                        // RtcWakeup reads TriggerTime as wall-clock milliseconds since the Unix
                        // epoch, so a value one hour past the current time fires an hour from now
                        // and wakes the device.
                        alarmManager.SetAndAllowWhileIdle(AlarmType.RtcWakeup, triggerTimeMs, pendingIntent);
                    }
                    else
                    {
                        alarmManager.SetExact(AlarmType.RtcWakeup, triggerTimeMs, pendingIntent);
                    }
                }
            }
        }

        /// <summary>
        /// Cancels the scheduled notification using the pending intent.
        /// </summary>
        public static void CancelNotification(int id, Context ctx, Intent pIntent = null)
        {
            // Returns null when no matching broadcast PendingIntent exists, so cancelling an id
            // that was never scheduled does nothing.
            PendingIntent pendingIntent = GetPendingIntent(id, ctx, pIntent);
            //alert manager no longer needed
            if (pendingIntent != null)
            {
                AlarmManager alarmManager = ctx.GetSystemService(Context.AlarmService) as AlarmManager;
                if (alarmManager != null)
                {
                    alarmManager.Cancel(pendingIntent);
                    // Cancelling the PendingIntent itself, not just the alarm, makes a later
                    // IsNotificationScheduled call for this id return false.
                    pendingIntent.Cancel();
                }
            }
        }

        public static bool IsNotificationScheduled(int id, Context ctx)
        {
            return GetPendingIntent(id, ctx, null) != null;
        }

        private static PendingIntent GetPendingIntent(int id, Context ctx, Intent pIntent = null)
        {
            // Without a supplied intent, a bare one for NotificationReceiver is built. It still
            // matches a scheduled intent because extras play no part in PendingIntent matching.
            // NoCreate makes the lookup return null instead of creating a new PendingIntent.
            if (pIntent == null)
            {
                pIntent = new Intent(ctx, typeof(NotificationReceiver));
            }
            //we need to pass immutable and no create.
            return PendingIntent.GetBroadcast(ctx, id, pIntent, PendingIntentFlags.Immutable | PendingIntentFlags.NoCreate);
        }

        private static Notification BuildNotification(Context ctx, Account account, String msg)
        {
            // The title falls back to the account's UserId only when Name is null, not when it is
            // empty. Auto-cancel removes the notification once it is tapped.
            AndroidX.Core.App.NotificationCompat.Builder builder = new AndroidX.Core.App.NotificationCompat.Builder(ctx, "CERTIFICATE_RENEWAL")
            .SetContentTitle(account.Name ?? account.UserId)
            .SetContentText(msg)
            .SetAutoCancel(true)
            .SetSmallIcon(Resource.Drawable.mipmap_logo)
            .SetDefaults((int)(NotificationDefaults.Sound | NotificationDefaults.Vibrate)); //vibrate, sound
            Bitmap largeIcondBitmap = BitmapFactory.DecodeResource(ctx.Resources, Resource.Drawable.mipmap_logo_notif);
            builder.SetLargeIcon(largeIcondBitmap);
            builder.SetDefaults((int)(NotificationDefaults.Sound | NotificationDefaults.Vibrate)); //vibrate, sound
            return builder.Build();
        }
    }
}
