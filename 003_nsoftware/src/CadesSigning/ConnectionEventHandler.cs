/*
 * Has the same signature as ConnectionClosedHandler: sender, connection id and identifier string.
 */
namespace CadesSigning
{
    public delegate void ConnectionEventHandler(object Sender, long ConnectionId, string UniqueIdentifier);
}
