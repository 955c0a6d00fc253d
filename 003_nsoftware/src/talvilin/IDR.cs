/*
 * Delegate returning a bool, given origin, root, binder bytes, state and provider requirements.
 */
namespace talvilin
{

internal delegate bool IDR(object Sender, IDD Origin, byte[] LocationBinder, IDD Root, object StateObject, SBCryptoProv.TElCPParameters CryptoProviderRequirements);
}
