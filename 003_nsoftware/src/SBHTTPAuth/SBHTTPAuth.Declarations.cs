// Minimal declaration: the first-commit SBHTTPAuth/__Global.cs stays out: NTLM and Negotiate run over Windows
// SSPI (the SBSSPI unit is absent from the repo). Only what TElHTTPSClient names: the conversation record, its start/end
// (nothing to free: no SSPI handle is ever taken), the scheme list check, which keeps Basic and Digest only (no SSPI
// package is available), and the challenge answer: Digest over SBSASL's digest client as the first commit has it,
// NTLM/Negotiate raise "unsupported"; Basic is TElHTTPSClient's own.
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

		// The first commit's Digest branch (AuthConverse): a new SASL digest client for the request answers the raw challenge.
		public static bool AddAuthorizationHeader(ref string Str, string Scheme, string AuthData, string UserName, string Password, string WebDomain, ref bool NeedMoreData, bool ForProxy, ref AUTH_SEQ aSeq)
		{
			if (!string.Equals(Scheme, "Digest", System.StringComparison.OrdinalIgnoreCase))
				throw new System.NotSupportedException("HTTP " + Scheme + " authentication is not supported (no SSPI unit in the build)");
			SBSASL.TElSASLDigestMD5Client digest = new SBSASL.TElSASLDigestMD5Client();
			digest.UserName = UserName;
			digest.Password = Password;
			digest.RequestURI = aSeq.RequestURI;
			digest.RequestMethod = aSeq.RequestMethod;
			digest.CustomRequestMethod = aSeq.cRequest;
			byte[] BuffOut;
			digest.ProcessChallenge(SBUtils.__Global.BytesOfString(AuthData), out BuffOut);
			NeedMoreData = !digest.Complete;
			Str = (ForProxy ? "Proxy-Authorization: " : "Authorization: ") + Scheme + " " + SBUtils.__Global.StringOfBytes(BuffOut);
			return true;
		}
	}
}
