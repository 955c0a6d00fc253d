/*
 * Host-keyed TLS event contract with the same nine members as IClientCertEvents. Neither interface
 * derives from the other, so a class needing both must list both, though one public method per
 * member implements each pair.
 */
using System;

namespace CadesSigning
{
public interface ITlsEvents2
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
