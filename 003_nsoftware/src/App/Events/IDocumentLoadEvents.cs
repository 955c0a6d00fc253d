/*
 * Error and notification callbacks, plus DocumentLoaded, whose Cancel array the implementer may
 * set.
 */
namespace App.Events
{
    public interface IDocumentLoadEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
        void FireDocumentLoaded(bool[] Cancel);
    }
}
