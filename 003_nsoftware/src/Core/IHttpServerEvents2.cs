/*
 * Lists the request-level callbacks an HTTP server raises on top of the inherited connection
 * callbacks: authentication, one callback per HTTP method plus a custom one, resource access, file
 * errors, external signing and headers-prepared. Each per-method request callback takes a Handled
 * array the implementer can set for the server to read. FireFileError and FireHeadersPrepared are
 * the only ones here with no writable array.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IHttpServerEvents2 : IConnectionEvents {
		/// <summary>
		/// The credentials arrive as plain string parameters, and Allow is the writable answer.
		/// </summary>
		void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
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
		/// This callback takes both an Allow array and a RedirectURI array, so the implementer can
		/// return a decision together with a target.
		/// </summary>
		void FireResourceAccess(long ConnectionId, string HTTPMethod, string URI, bool[] Allow, string[] RedirectURI);
		void FireTraceRequest(long ConnectionId, string URI, bool[] Handled);
		void FireHeadersPrepared(long ConnectionId);
	}
}
