/*
 * Combines key, cipher and bytes sources with a peer value as BigNumber2.
 */
namespace TlsHandshake{
internal interface IPeerSource:IKeyProvider ,ICipherProvider ,IBytesProvider{BigNumber2 GetPeerNumber();}}
