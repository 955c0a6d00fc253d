/*
 * Internal contract that yields a byte array.
 */
namespace TlsHandshake{
internal interface IBytesProvider{byte[] GetBytes();}}
