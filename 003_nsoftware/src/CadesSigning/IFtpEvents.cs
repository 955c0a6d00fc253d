/*
 * Declares callbacks for a command-based client session: a hook before authentication, each
 * command, its reply and reply data, progress with cancel, external signing, and the TLS steps.
 */
using System;
using System.ComponentModel;

namespace CadesSigning
{
    public interface IFtpEvents
    {


        void FireBeforeAuth();

        void FireCommand(string Cmd);

        /// <summary>
        /// CommandReply and CommandReplyData both repeat Cmd alongside the reply or data string.
        /// </summary>
        void FireCommandReply(string Cmd, string Reply);

        void FireCommandReplyData(string Cmd, string Data);

        void FireError(int ErrorCode, string Description);

        /// <summary>
        /// Progress takes Total before Current, and Cancel is writable.
        /// </summary>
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

};
