/*
 * Internal contract exposing an envelope value as BigNumber2.
 */
namespace TlsHandshake{
internal interface IEnvelopeSource{BigNumber2 GetEnvelopeNumber();}}
