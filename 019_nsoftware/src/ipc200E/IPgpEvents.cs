/*
 * Callback contract for PGP processing that reports errors, passphrase requests, recipient and
 * signature details, verification status, status text and progress.
 */
namespace ipc200E
{
    internal interface IPgpEvents
    {
        void FireError(int errorCode, string description);
        /// <summary>
        /// The passphrase is a string array, so a handler can place a value in one of its elements
        /// and the caller can read it back.
        /// </summary>
        void FireKeyPassphrase(string userId, string keyId, string[] passphrase);
        void FireRecipientInfo(string keyId, string publicKeyAlgorithm);
        void FireSignatureInfo(string keyId, string signingAlgorithm, string publicKeyAlgorithm);
        void FireVerificationStatus(string keyId, int status);
        void FireStatus(string message);
        /// <summary>
        /// isEOF is a bool array, so a handler can set an element that the caller sees after the
        /// call.
        /// </summary>
        void FireProgress(long bytesProcessed, int percentProcessed, int operation, bool[] isEOF);
    }
}
