/*
 * Client-side TLS event contract keyed by host strings. Its nine members match ITlsEvents2 one for
 * one, so a single public method per member can implement both interfaces at once.
 */
using System;

namespace CadesSigning
{
public interface IClientCertEvents
{
    void FireError(int ErrorCode, string Description);

    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);

    void FireTLSCertNeeded(string Host, string CANames);

    void FireTLSPSK(string Host, string Hint);

    void FireTLSHandshake(string Host, bool[] Abort);

    void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);

    void FireTLSShutdown(string Host);

    void FireNotification(string EventID, string EventParam);
}
}
