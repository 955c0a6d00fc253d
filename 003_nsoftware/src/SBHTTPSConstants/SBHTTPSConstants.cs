// Absent from the first commit: the unit's __Global, written from its callers. TElHTTPSClient indexes the
// command table by its method code minus one (1 GET, 2 POST, 3 HEAD, 4 OPTIONS, 5 DELETE, 6 TRACE, 7 PUT) and the version
// table by TSBHTTPVersion.
namespace SBHTTPSConstants
{
	public class __Global
	{
		public static readonly string[] HTTPCommandStrings = new string[] { "GET", "POST", "HEAD", "OPTIONS", "DELETE", "TRACE", "PUT" };

		public static readonly string[] HTTPVersionStrings = new string[] { "HTTP/1.0", "HTTP/1.1" };
	}
}
