/*
 * Minimal contract: an error with code and description, plus a notification.
 */
namespace App.Events
{
    public interface IDiagnosticEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }
}
