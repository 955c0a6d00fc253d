/*
 * Internal contract giving reader, writer and stream values as BigNumber2.
 */
namespace TlsHandshake{
internal interface IEndpointSource{BigNumber2 GetReader();BigNumber2 GetWriter();BigNumber2 GetStream();}}
