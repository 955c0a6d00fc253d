/*
 * Declares only FireError and FireNotification; the other interfaces here redeclare this pair
 * instead of inheriting it.
 */
namespace CadesSigning
{
public interface IBasicEvents
{
    void FireError(int ErrorCode, string Description);

    void FireNotification(string EventID, string EventParam);
}
}
