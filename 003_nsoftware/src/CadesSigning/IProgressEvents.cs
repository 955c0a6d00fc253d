/*
 * Error and notification members plus a Total/Current progress member with a writable Cancel
 * array.
 */
namespace CadesSigning
{
public interface IProgressEvents
{
    void FireError(int ErrorCode, string Description);

    void FireProgress(long Total, long Current, bool[] Cancel);

    void FireNotification(string EventID, string EventParam);
}
}
