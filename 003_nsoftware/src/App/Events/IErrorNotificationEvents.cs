/*
 * Error and notification callbacks; IErrorOnlyEvents declares the same pair.
 */
namespace App.Events
{
    public interface IErrorNotificationEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }
}
