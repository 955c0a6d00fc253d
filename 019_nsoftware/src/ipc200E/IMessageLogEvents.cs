/*
 * Carries the same callbacks as the message events, and adds FireLog, which passes a level, a
 * message and a log type.
 */
using System;

namespace ipc200E
{
    internal interface IMessageLogEvents
    {
        void FireError(int errorCode, String description);
        void FireRecipientInfo(String issuer, String serialNumber, String subjectKeyIdentifier, String encryptionAlgorithm);
        void FireSignerCertInfo(String issuer, String serialNumber, String subjectKeyIdentifier, byte[] certEncoded);
        /// <summary>
        /// Takes the same three arguments as IDataLogger.Log, so a log call can be forwarded to it
        /// unchanged.
        /// </summary>
        void FireLog(int logLevel, String message, String logType);
    }
}
