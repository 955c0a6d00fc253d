/*
 * Callback contract for message processing that reports errors, each recipient by issuer and
 * serial, and signer certificate details with the encoded certificate.
 */
using System;

namespace ipc200E
{
    internal interface IMessageEvents
    {
        void FireError(int errorCode, String description);
        void FireRecipientInfo(String issuer, String serialNumber, String subjectKeyIdentifier, String encryptionAlgorithm);
        void FireSignerCertInfo(String issuer, String serialNumber, String subjectKeyIdentifier, byte[] certEncoded);
    }
}
