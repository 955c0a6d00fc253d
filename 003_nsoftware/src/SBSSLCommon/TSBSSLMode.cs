// Written from the callers: the mail and FTPS clients' TLS mode, absent from every file of the repo.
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
