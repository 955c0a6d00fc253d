/*
 * Callbacks for an operation that opens with a checksum report and may involve external signing,
 * retrieving certificate chain elements, timestamp requests and a TLS connection. Array parameters
 * such as Cancel, Action, Accept and Abort let the implementer send decisions back.
 */
namespace App.Events
{
    public interface IChainStartEvents
    {
        void FireError(int ErrorCode, string Description);
        /// <summary>
        /// Start passes both checksums and IsSigned, so the implementer can compare them and write
        /// to Cancel.
        /// </summary>
        void FireStart(int SpecifiedChecksum, int ActualChecksum, bool IsSigned, bool[] Cancel);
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
