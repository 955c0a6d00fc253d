/*
 * Combines key, hash and bytes sources with a route value as BigNumber2.
 */
namespace TlsHandshake{
internal interface IRouteSource:IKeyProvider ,IHashProvider ,IBytesProvider{BigNumber2 GetRouteNumber();}}
