/*
 * Extends IConnectionEvents with per-request callbacks for an HTTP server: one for each method
 * (GET, POST, PUT and the rest), authentication attempts, resource access checks, file errors and
 * header preparation, each keyed by ConnectionId.
 */
using Core;
namespace App.Events
{
    public interface IHttpRequestEvents : IConnectionEvents
    {
        /// <summary>
        /// AuthAttempt passes the credentials offered, and the implementer grants or refuses them
        /// by writing to Allow.
        /// </summary>
        void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
        void FireCustomRequest(long ConnectionId, string URI, string HTTPMethod, bool[] Handled);
        void FireDeleteRequest(long ConnectionId, string URI, bool[] Handled);
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireFileError(long ConnectionId, string FileName, int ErrorCode);
        /// <summary>
        /// The request callbacks share one shape: writing to Handled tells the raiser the
        /// implementer dealt with the request.
        /// </summary>
        void FireGetRequest(long ConnectionId, string URI, bool[] Handled);
        void FireHeadRequest(long ConnectionId, string URI, bool[] Handled);
        void FireOptionsRequest(long ConnectionId, string URI, bool[] Handled);
        void FirePatchRequest(long ConnectionId, string URI, bool[] Handled);
        void FirePostRequest(long ConnectionId, string URI, bool[] Handled);
        void FirePutRequest(long ConnectionId, string URI, bool[] Handled);
        /// <summary>
        /// ResourceAccess can refuse the request through Allow or supply a RedirectURI for it.
        /// </summary>
        void FireResourceAccess(long ConnectionId, string HTTPMethod, string URI, bool[] Allow, string[] RedirectURI);
        void FireTraceRequest(long ConnectionId, string URI, bool[] Handled);
        void FireHeadersPrepared(long ConnectionId);
    }
}
