/*
 * A minimal signing contract: error, notification, and an external sign hook whose SignedData
 * array returns the result.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public interface IExternalSignEvents
    {

        void FireError(int ErrorCode, string Description);

        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

        void FireNotification(string EventID, string EventParam);
    }

};
