/*
 * Callbacks for an SSH client: host key recognition, authentication attempts and outcomes, the
 * banner, password change and private key requests, connect and disconnect, command start and
 * completion, and per-channel data flow.
 */
namespace App.Events
{
    public interface ISshClientEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireKnownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256);
        /// <summary>
        /// UnknownKeyReceived carries the key's algorithm, bit size and SHA-256 fingerprint, and
        /// the implementer writes an Action code back.
        /// </summary>
        void FireUnknownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256, int[] Action);
        void FireAuthFailed(int AuthenticationType);
        void FireAuthSucceeded();
        void FireAuthAttempt(int AuthType);
        /// <summary>
        /// The banner text and its language arrive as raw bytes rather than strings.
        /// </summary>
        void FireBanner(byte[] Text, byte[] Language);
        void FirePasswordChangeRequest(string Prompt, string[] NewPassword, bool[] Cancel);
        void FirePrivateKeyNeeded(bool[] Skip);
        void FireConnect();
        void FireDisconnect(int CloseReason);
        /// <summary>
        /// CommandCompleted reports ExitStatus, ExitMessage and ExitSignal alongside the command
        /// text.
        /// </summary>
        void FireCommandCompleted(string Command, int ExitStatus, string ExitMessage, string ExitSignal);
        void FireCommandStart(string Command);
        void FireDataReceived(int Channel, int BytesReceived, int TotalBytesPending);
        void FireDataSent(int BytesSent, int BytesPending);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireNotification(string EventID, string EventParam);
    }
}
