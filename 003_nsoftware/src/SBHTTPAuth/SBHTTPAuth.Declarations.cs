// Minimal declaration (issue 21): the first-commit SBHTTPAuth/__Global.cs stays out: NTLM and Negotiate run over Windows
// SSPI (the SBSSPI unit is absent from the repo) and Digest over SBSASL's digest client (not in the build). Only what
// TElHTTPSClient names: the conversation record, its start/end (nothing to free: no SSPI handle is ever taken), and the
// scheme list check, which keeps Basic and Digest only (no SSPI package is available). A challenge answer for
// NTLM/Digest/Negotiate raises "unsupported"; Basic is TElHTTPSClient's own.
namespace SBHTTPAuth
{
	public enum TSBUsernameOption { unoSplitUsername, unoFullUsernameNoDomain, unoFullUsernameAndDomain }

	public struct AUTH_SEQ
	{
		public bool NewConversation;
		public bool HaveCredHandle;
		public bool HaveCtxtHandle;
		public bool UUEncodeData;
		public int MaxToken;
		public string cNonce;
		public int cNonceCount;
		public string sNonce;
		public int RequestMethod;
		public string RequestURI;
		public string cRequest;
	}

	public static class __Global
	{
		public static bool secInit = false;

		public static void AuthInit(ref AUTH_SEQ pAS)
		{
			pAS.NewConversation = true;
			pAS.HaveCredHandle = false;
			pAS.HaveCtxtHandle = false;
			pAS.UUEncodeData = true;
			pAS.cNonce = "";
			pAS.cNonceCount = 0;
			pAS.sNonce = "";
		}

		public static void AuthTerm(ref AUTH_SEQ pAS)
		{
			pAS.HaveCredHandle = false;
			pAS.HaveCtxtHandle = false;
		}

		public static void ClearAuthSeq(ref AUTH_SEQ Rec)
		{
			Rec.NewConversation = false;
			Rec.HaveCredHandle = false;
			Rec.HaveCtxtHandle = false;
			Rec.UUEncodeData = false;
			Rec.MaxToken = 0;
		}

		public static void InitAuthLib()
		{
			secInit = true;
		}

		public static void ValidateSecPacks(SBStringList.TElStringList ls)
		{
			for (int i = ls.Count - 1; i >= 0; i--)
				if (!string.Equals(ls[i], "Basic", System.StringComparison.OrdinalIgnoreCase) && !string.Equals(ls[i], "Digest", System.StringComparison.OrdinalIgnoreCase))
					ls.RemoveAt(i);
		}

		public static bool AddAuthorizationHeader(ref string Str, string Scheme, string AuthData, string UserName, string Password, string WebDomain, ref bool NeedMoreData, bool ForProxy, ref AUTH_SEQ aSeq)
		{
			throw new System.NotSupportedException("HTTP " + Scheme + " authentication is not supported (SSPI/SASL units not in the build)");
		}
	}
}
