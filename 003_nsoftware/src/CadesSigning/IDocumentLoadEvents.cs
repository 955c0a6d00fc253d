/*
 * Error and notification members plus a DocumentLoaded callback whose Cancel array the implementer
 * may set.
 */
namespace CadesSigning
{
public interface IDocumentLoadEvents
{
    void FireError(int ErrorCode, string Description);

    void FireNotification(string EventID, string EventParam);

    void FireDocumentLoaded(bool[] Cancel);
}
}
