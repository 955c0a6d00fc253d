/*
 * Declares error, notification, external signing and a password request whose Password and Cancel
 * arrays carry the answer back.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public interface IPasswordEvents
    {

        void FireError(int ErrorCode, string Description);

        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

        void FirePasswordNeeded(string[] Password, bool[] Cancel);

        void FireNotification(string EventID, string EventParam);
    }

};
