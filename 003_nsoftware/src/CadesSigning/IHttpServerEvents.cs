/*
 * Extends IServerEvents3 with per-connection HTTP server callbacks: authentication, one hook per
 * request method, file errors, resource access and external signing.
 */
namespace CadesSigning
{
    public interface IHttpServerEvents : IServerEvents3
    {

        /// <summary>
        /// Allow carries the implementer's authentication verdict back.
        /// </summary>
        void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);

        /// <summary>
        /// Each request hook gets a Handled array the implementer sets to report that it processed
        /// the request for URI.
        /// </summary>
        void FireCustomRequest(long ConnectionId, string URI, string HTTPMethod, bool[] Handled);

        void FireDeleteRequest(long ConnectionId, string URI, bool[] Handled);

        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

        void FireFileError(long ConnectionId, string FileName, int ErrorCode);

        void FireGetRequest(long ConnectionId, string URI, bool[] Handled);

        void FireHeadRequest(long ConnectionId, string URI, bool[] Handled);

        void FireOptionsRequest(long ConnectionId, string URI, bool[] Handled);

        void FirePatchRequest(long ConnectionId, string URI, bool[] Handled);

        void FirePostRequest(long ConnectionId, string URI, bool[] Handled);

        void FirePutRequest(long ConnectionId, string URI, bool[] Handled);

        /// <summary>
        /// The Allow and RedirectURI arrays let the implementer permit access or name a redirect
        /// target.
        /// </summary>
        void FireResourceAccess(long ConnectionId, string HTTPMethod, string URI, bool[] Allow, string[] RedirectURI);

        void FireTraceRequest(long ConnectionId, string URI, bool[] Handled);

        void FireHeadersPrepared(long ConnectionId);
    }

};
