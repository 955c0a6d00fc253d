/*
 * Declares encryption callbacks: an Encrypted notice per key with a SkipThis answer, a document
 * loaded notice with Cancel, and external decryption returning Data.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public interface IEncryptionEvents
    {

        void FireError(int ErrorCode, string Description);

        void FireEncrypted(bool CertUsed, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool NeedCredential, bool[] SkipThis);

        void FireDocumentLoaded(bool[] Cancel);

        void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);

        void FireNotification(string EventID, string EventParam);
    }

};
