/*
 * Adds FireChainElementStore, taking an element kind, a byte[] Body and a URI string array, to
 * ISignatureChainEvents.
 */
namespace CadesSigning
{
public interface IChainElementStoreEvents : ISignatureChainEvents
{
    void FireChainElementStore(int ElementKind, byte[] Body, string[] URI);
}
}
