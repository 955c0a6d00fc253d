/*
 * Extends IHttpServerEvents with a per-ConnectionID FireExternalSign whose result goes into the
 * SignedData array.
 */
using Core;
namespace CadesSigning
{
public interface IConnectedExternalSignEvents : IHttpServerEvents
{
    void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
}
}
