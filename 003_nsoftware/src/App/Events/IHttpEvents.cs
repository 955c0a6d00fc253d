/*
 * Callbacks for an HTTP client: headers prepared and received, document begin and end, progress,
 * cookies, redirects, external signing and each TLS stage of the connection.
 */
namespace App.Events
{
    public interface IHttpEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireHeadersReceived();
        void FireHeadersPrepared();
        void FireProgress(long Total, long Current, bool[] Cancel);
        /// <summary>
        /// Redirection supplies the old URL; the implementer can write a replacement into NewURL
        /// and decide through AllowRedirection.
        /// </summary>
        void FireRedirection(string OldURL, string[] NewURL, bool[] AllowRedirection);
        void FireCookie(string CookieText);
        void FireDocumentBegin();
        void FireDocumentEnd();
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
