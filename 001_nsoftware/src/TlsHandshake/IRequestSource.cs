/*
 * Internal contract giving access to an ITokenSource.
 */
namespace TlsHandshake{
internal interface IRequestSource{ITokenSource GetTokenSource();}}
