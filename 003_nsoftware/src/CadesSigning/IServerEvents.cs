/*
 * Declares per-connection callbacks for a key and object server: authentication, request
 * filtering, destroy actions, and before and after hooks around key and certificate generation.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public interface IServerEvents
    {

        void FireError(int ErrorCode, string Description);

        void FireAuthAttempt(long ConnectionId, string Username, string Password, bool[] Allow);

        /// <summary>
        /// Reject and Remove arrays let the implementer refuse a request or keep an object.
        /// </summary>
        void FireRequest(long ConnectionId, string Operation, string Username, bool[] Reject);

        void FireDestroyAction(long ConnectionId, string UniqueIdentifier, int ObjectType, int ObjectState, bool[] Remove);

        /// <summary>
        /// The KeyAlgorithm, KeyLength and DefaultECCurve arrays let the implementer override
        /// generation parameters.
        /// </summary>
        void FireBeforeGenerateKey(long ConnectionId, string[] KeyAlgorithm, int[] KeyLength, string[] DefaultECCurve);

        void FireBeforeGenerateCert(long ConnectionId);

        void FireAfterGenerateKey(long ConnectionId, string UniqueIdentifier);

        void FireAfterGenerateCert(long ConnectionId, string UniqueIdentifier);

        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

        void FireNotification(string EventID, string EventParam);
    }

};
