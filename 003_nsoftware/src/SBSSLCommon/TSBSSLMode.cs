// Written from the callers (issue 21): the mail and FTPS clients' TLS mode, absent from every file of the repo.
namespace SBSSLCommon
{
	public enum TSBSSLMode
	{
		smNone,
		smImplicit,
		smExplicit,
		smImplicitOnly
	}
}
