/*
 * Client TLS event contract that, unlike ITlsEvents2, has no TLSPSK member and adds chain element,
 * chain validation progress and timestamp request callbacks instead. Its TLSCertValidate and
 * TLSEstablished match TlsCertValidateHandler and TlsEstablishedHandler in shape, and TLSShutdown
 * matches HostHandler2, so these methods can be bound to those delegates.
 */
using System;

namespace CadesSigning
{
public interface ITlsClientEvents
{
    void FireError(int ErrorCode, string Description);

    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireNotification(string EventID, string EventParam);

    void FireChainElementNeeded(int ElementKind, string Cert, string CACert);

    void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);

    void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);

    void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);

    void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);

    void FireTLSHandshake(string Host, bool[] Abort);

    void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);

    void FireTLSShutdown(string Host);

    void FireTLSCertNeeded(string Host, string CANames);
}
}
