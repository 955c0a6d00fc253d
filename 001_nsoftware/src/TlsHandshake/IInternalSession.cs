/*
 * Combines hash, bytes and envelope sources with a session value as BigNumber2.
 */
namespace TlsHandshake{
internal interface IInternalSession:IHashProvider ,IBytesProvider ,IEnvelopeSource{BigNumber2 GetSessionNumber();}}
