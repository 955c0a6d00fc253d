/*
 * Combines cipher, bytes and request sources with access to an IDecoder.
 */
namespace TlsHandshake{
internal interface IRecordSource:ICipherProvider ,IBytesProvider ,IRequestSource{IDecoder GetDecoder();}}
