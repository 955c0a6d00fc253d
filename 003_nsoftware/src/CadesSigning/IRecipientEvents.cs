/*
 * Declares callbacks for recipient lookup by issuer, serial and key id, external decryption
 * returning Data, and error reporting.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public interface IRecipientEvents
    {

        void FireRecipientFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound);

        void FireError(int ErrorCode, string Description);

        void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);

        void FireNotification(string EventID, string EventParam);
    }

};
