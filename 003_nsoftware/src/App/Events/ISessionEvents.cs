/*
 * Per-connection callbacks for a server that creates and receives assertions: accept, connect,
 * session established and closed, metadata requests, assertion events, credential checks and
 * external signing.
 */
namespace App.Events
{
    public interface ISessionEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
        void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);
        void FireDisconnect(long ConnectionID);
        void FireSessionClosed(long ConnectionID);
        void FireSessionEstablished(long ConnectionID, string Username);
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        /// <summary>
        /// MetadataRequest and the assertion callbacks pass Metadata or Content as arrays, so the
        /// implementer can supply or rewrite the text.
        /// </summary>
        void FireMetadataRequest(long ConnectionID, string[] Metadata);
        void FireAssertionReceived(long ConnectionID, int AssertionOrigin, string[] Content);
        void FireAssertionCreated(long ConnectionID, int AssertionOrigin, string AssertionType, string[] Content);
        /// <summary>
        /// VerifyCredentials gives the username, password and body, and the implementer answers
        /// through Accept.
        /// </summary>
        void FireVerifyCredentials(long ConnectionID, string Username, string Password, string Body, bool[] Accept);
        void FireNotification(string EventID, string EventParam);
    }
}
