/*
 * Two callbacks: an error with code and text, and an event notification.
 */
namespace App.Events
{
    public interface INotifyEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }
}
