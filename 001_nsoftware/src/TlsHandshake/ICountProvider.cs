/*
 * Internal contract exposing a count as an int.
 */
namespace TlsHandshake{
internal interface ICountProvider{int GetCount();}}
