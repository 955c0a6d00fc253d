/*
 * A password request without a NeededFor target, plus external signing; the Password and Cancel
 * arrays carry the implementer's answer back.
 */
namespace App.Events
{
    public interface IPasswordRequestEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FirePasswordNeeded(string[] Password, bool[] Cancel);
        void FireNotification(string EventID, string EventParam);
    }
}
