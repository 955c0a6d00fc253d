/*
 * A callback about an object on a connection; the handler sets ref Remove.
 */
namespace CadesSigning
{
    public delegate void ObjectRemoveHandler(object Sender, long ConnectionId, string UniqueIdentifier, int ObjectType, int ObjectState, ref bool Remove);
}
