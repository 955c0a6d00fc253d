/*
 * Client event contract that joins command tracing, progress with a Cancel array, external signing
 * and the host-keyed TLS members shared with ITlsEvents2. FireCommandData and FireCommandReply
 * carry a second string next to Cmd, but none of the three command members can send anything back.
 */
using System;

namespace CadesSigning
{
public interface IFtpClientEvents
{
    void FireCommand(string Cmd);

    void FireCommandData(string Cmd, string Data);

    void FireCommandReply(string Cmd, string Reply);

    void FireBeforeAuth();

    void FireError(int ErrorCode, string Description);

    void FireProgress(long Total, long Current, bool[] Cancel);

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
