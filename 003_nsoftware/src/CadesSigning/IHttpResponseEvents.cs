/*
 * Declares client-side HTTP callbacks: headers received and prepared, progress, redirection,
 * cookies, document begin and end, external signing, and the TLS steps.
 */
using System;
using System.ComponentModel;

namespace CadesSigning
{
    public interface IHttpResponseEvents
    {

        void FireError(int ErrorCode, string Description);

        void FireHeadersReceived();

        void FireHeadersPrepared();

        void FireProgress(long Total, long Current, bool[] Cancel);

        /// <summary>
        /// NewURL and AllowRedirection are arrays, letting the implementer change the target or
        /// refuse the redirect from OldURL.
        /// </summary>
        void FireRedirection(string OldURL, string[] NewURL, bool[] AllowRedirection);

        /// <summary>
        /// Each cookie arrives as its raw text.
        /// </summary>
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

};
