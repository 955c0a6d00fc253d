/*
 * Error and notification callbacks, plus an external-sign hook whose SignedData array returns the
 * implementer's output to the caller.
 */
namespace App.Events
{
    public interface IBasicSignEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireNotification(string EventID, string EventParam);
    }
}
