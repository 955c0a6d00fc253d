// Absent from the first commit: the request method enum of SBHTTPSCommon, written from its callers. The order
// is the one Core.HttpsServerComponent's switch gives the codes 0-6 (GET, POST, HEAD, OPTIONS, DELETE, TRACE, PUT); CONNECT
// (the server's tunnel stage) and any other method (hmCustom) follow.
namespace SBHTTPSCommon
{
	public enum TSBHTTPMethod { hmGet, hmPost, hmHead, hmOptions, hmDelete, hmTrace, hmPut, hmConnect, hmCustom }
}
