/*
 * A notification carrying a numeric connection id and a unique identifier string.
 */
namespace CadesSigning
{
    public delegate void ConnectionClosedHandler(object Sender, long ConnectionId, string UniqueIdentifier);
}
