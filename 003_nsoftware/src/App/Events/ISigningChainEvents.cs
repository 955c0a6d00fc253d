/*
 * Callbacks for signing with chain building: external signing, chain element needs, downloads and
 * validation progress, timestamp requests and TLS stages. The members match IChainStartEvents
 * apart from Start.
 */
namespace App.Events
{
    public interface ISigningChainEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireNotification(string EventID, string EventParam);
        void FireChainElementNeeded(int ElementKind, string Cert, string CACert);
        void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);
        void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);
        /// <summary>
        /// TimestampRequest lets the implementer write a TimestampResponse and set SuppressDefault
        /// for the given TSA request.
        /// </summary>
        void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
        void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
        void FireTLSHandshake(string Host, bool[] Abort);
        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);
        void FireTLSShutdown(string Host);
        void FireTLSCertNeeded(string Host, string CANames);
    }
}
