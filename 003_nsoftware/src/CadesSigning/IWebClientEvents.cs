/*
 * Declares callbacks for a web client: external signing, the TLS steps, a browser launch hook and
 * a wait report.
 */
using System;
using System.ComponentModel;

namespace CadesSigning
{
    public interface IWebClientEvents
    {

        void FireError(int ErrorCode, string Description);

        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

        void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);

        void FireTLSCertNeeded(string Host, string CANames);

        void FireTLSPSK(string Host, string Hint);

        void FireTLSHandshake(string Host, bool[] Abort);

        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);

        void FireTLSShutdown(string Host);

        /// <summary>
        /// Handled lets the implementer report that it dealt with the URL.
        /// </summary>
        void FireLaunchBrowser(string URL, bool[] Handled);

        /// <summary>
        /// Stop is writable by the implementer on each TimeLeft report.
        /// </summary>
        void FireWait(int TimeLeft, bool[] Stop);
    }

};
