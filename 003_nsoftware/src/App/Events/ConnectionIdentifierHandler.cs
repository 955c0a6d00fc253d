/*
 * Pairs a numeric ConnectionId with a string UniqueIdentifier for the subscriber.
 */
namespace App.Events
{
    public delegate void ConnectionIdentifierHandler(object Sender, long ConnectionId, string UniqueIdentifier);
}
