using System;
using System.Text;

// Written from their caller: the SASL mechanism clients that the first-commit SBSASL.__Global.CreateSASLClient
// (in SBIMAPClient/SBIMAPClient.cs) names and that are in no file of the repo. Each works on the client's named values
// ("UserName", "Password", "AccessToken", "AuthID", "Realm", "URI") and the unit's own helpers (DigestMD5Parse, the Scram*
// functions, the error codes): LOGIN (user name, then password), CRAM-MD5 (RFC 2195), DIGEST-MD5 (RFC 2831, qop=auth; with
// the request members the first-commit SBHTTPAuth sets, HTTP Digest: RFC 7616/2617, MD5, qop=auth),
// XOAUTH2 (the bearer-token initial response), SCRAM-SHA-1/SHA-256 (RFC 5802/7677, no channel binding). NTLM needs the
// Windows/NTLM message engine, in no file of the repo: its client raises "unsupported". An empty first challenge asks
// for the initial response (empty where the mechanism has none).
namespace SBSASL
{
	public abstract class TElSASLStepClient : TElSASLClient
	{
		protected internal int FStep;
		protected internal bool FComplete;

		protected internal override bool GetComplete()
		{
			return FComplete;
		}

		protected internal static byte[] UTF8(string S)
		{
			return Encoding.UTF8.GetBytes(S ?? "");
		}

		protected internal static string Hex(byte[] Data)
		{
			return BitConverter.ToString(Data).Replace("-", "").ToLowerInvariant();
		}

		protected internal static bool IsEmpty(byte[] Data)
		{
			return Data == null || Data.Length == 0;
		}

		protected internal static string NewNonce()
		{
			byte[] R = new byte[18];
			SBRandom.__Global.SBRndGenerate(R, 0, R.Length);
			return Convert.ToBase64String(R);
		}
	}

	public class TElSASLLoginClient : TElSASLStepClient
	{
		protected internal override string GetMechanismName()
		{
			return __Global.SB_SASL_MECHANISM_LOGIN;
		}

		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			Response = new byte[0];
			if (FStep == 0 && IsEmpty(Challenge))
				return;
			if (FStep == 0)
				Response = UTF8(RequestValue("UserName"));
			else if (FStep == 1)
			{
				Response = UTF8(RequestValue("Password"));
				FComplete = true;
			}
			FStep++;
		}
	}

	public class TElSASLCRAMMD5Client : TElSASLStepClient
	{
		// The HMAC-MD5 algorithm code of the built-in hash function (SBCryptoProvBuiltInHash).
		const int SB_ALGORITHM_MAC_HMACMD5 = 29446;

		protected internal override string GetMechanismName()
		{
			return __Global.SB_SASL_MECHANISM_CRAM_MD5;
		}

		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			Response = new byte[0];
			if (IsEmpty(Challenge))
			{
				if (FStep++ == 0)
					return;
				throw new EElSASLError(__Global.SB_SASL_CRAM_ERROR_EMPTY_CHALLENGE, __Global.SEmptyChallenge);
			}
			byte[] Mac = __Global.ScramCalculateHMAC(SB_ALGORITHM_MAC_HMACMD5, Challenge, UTF8(RequestValue("Password")));
			Response = UTF8(RequestValue("UserName") + " " + Hex(Mac));
			FComplete = true;
		}
	}

	public class TElSASLDigestMD5Client : TElSASLStepClient
	{
		protected internal string FCNonce = "";
		protected internal string FRspAuth;
		// HTTP Digest (RFC 7616/2617; SBHTTPAuth's caller): with a RequestURI the challenge is answered for that request.
		public string RequestURI;
		public int RequestMethod;
		public string CustomRequestMethod = "";

		public string UserName { get { return GetValue("UserName"); } set { SetValue("UserName", value); } }

		public string Password { get { return GetValue("Password"); } set { SetValue("Password", value); } }

		protected internal override string GetMechanismName()
		{
			return __Global.SB_SASL_MECHANISM_DIGEST_MD5;
		}

		static byte[] MD5(byte[] Data)
		{
			return __Global.ScramCalculateHash(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, Data);
		}

		static byte[] Concat(byte[] A, byte[] B)
		{
			byte[] R = new byte[A.Length + B.Length];
			Buffer.BlockCopy(A, 0, R, 0, A.Length);
			Buffer.BlockCopy(B, 0, R, A.Length, B.Length);
			return R;
		}

		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			Response = new byte[0];
			if (IsEmpty(Challenge))
			{
				if (FStep++ == 0)
					return;
				throw new EElSASLError(__Global.SB_SASL_DIGEST_ERROR_INVALID_CHALLENGE, __Global.SInvalidChallenge);
			}
			SBStringList.TElStringList Options = __Global.DigestMD5Parse(Encoding.UTF8.GetString(Challenge));
			if (FRspAuth != null)
			{
				// The server's proof after a successful exchange.
				if (Options.Value(__Global.SB_SASL_DIGEST_MD5_RESPONSE_AUTH) != FRspAuth)
					throw new EElSASLError(__Global.SB_SASL_DIGEST_ERROR_INVALID_CHALLENGE, __Global.SInvalidChallenge);
				FComplete = true;
				return;
			}
			DoChallenge(Options);
			string Nonce = Options.Value(__Global.SB_SASL_DIGEST_MD5_NONCE);
			if (string.IsNullOrEmpty(Nonce))
				throw new EElSASLError(__Global.SB_SASL_DIGEST_ERROR_PARAMETER_NOT_SPECIFIED, __Global.SDigestMD5NoRequiredParameter, __Global.SB_SASL_DIGEST_MD5_NONCE);
			string Realm = Options.Value(__Global.SB_SASL_DIGEST_MD5_REALM) ?? "";
			string UserRealm = RequestValue("Realm");
			if (!string.IsNullOrEmpty(UserRealm))
			{
				if (Options.IndexOf(__Global.SB_SASL_DIGEST_MD5_REALM + "=" + UserRealm) < 0)
					throw new EElSASLError(__Global.SB_SASL_DIGEST_ERROR_INVALID_REALM, __Global.SDigestMD5RealmError);
				Realm = UserRealm;
			}
			if (FCNonce.Length == 0)
				FCNonce = NewNonce();
			string User = RequestValue("UserName"), AuthzID = RequestValue("AuthID"), Uri = RequestValue("URI");
			const string NC = "00000001", Qop = __Global.SB_SASL_DIGEST_MD5_QOP_AUTH;
			if (RequestURI != null)
			{
				string Method = RequestMethod != 0 ? SBHTTPSConstants.__Global.HTTPCommandStrings[RequestMethod - 1] : CustomRequestMethod, Opaque = Options.Value("opaque");
				string HA = Hex(MD5(UTF8(Hex(MD5(UTF8(User + ":" + Realm + ":" + RequestValue("Password")))) + ":" + Nonce + ":" + NC + ":" + FCNonce + ":" + Qop + ":" + Hex(MD5(UTF8(Method + ":" + RequestURI))))));
				Response = UTF8("username=\"" + User + "\", realm=\"" + Realm + "\", nonce=\"" + Nonce + "\", uri=\"" + RequestURI + "\", qop=" + Qop + ", nc=" + NC +
					", cnonce=\"" + FCNonce + "\", response=\"" + HA + "\"" + (Opaque.Length > 0 ? ", opaque=\"" + Opaque + "\"" : ""));
				FComplete = true;
				return;
			}
			byte[] A1 = Concat(MD5(UTF8(User + ":" + Realm + ":" + RequestValue("Password"))), UTF8(":" + Nonce + ":" + FCNonce
				+ (string.IsNullOrEmpty(AuthzID) || AuthzID == User ? "" : ":" + AuthzID)));
			string HA1 = Hex(MD5(A1)), Tail = ":" + Nonce + ":" + NC + ":" + FCNonce + ":" + Qop + ":";
			string Resp = Hex(MD5(UTF8(HA1 + Tail + Hex(MD5(UTF8("AUTHENTICATE:" + Uri))))));
			FRspAuth = Hex(MD5(UTF8(HA1 + Tail + Hex(MD5(UTF8(":" + Uri))))));
			StringBuilder sb = new StringBuilder();
			sb.Append("username=\"").Append(User).Append("\",realm=\"").Append(Realm).Append("\",nonce=\"").Append(Nonce)
				.Append("\",cnonce=\"").Append(FCNonce).Append("\",nc=").Append(NC).Append(",qop=").Append(Qop)
				.Append(",digest-uri=\"").Append(Uri).Append("\",response=").Append(Resp).Append(",charset=utf-8");
			if (!string.IsNullOrEmpty(AuthzID) && AuthzID != User)
				sb.Append(",authzid=\"").Append(AuthzID).Append('"');
			Response = UTF8(sb.ToString());
		}
	}

	public class TElSASLNTLMClient : TElSASLStepClient
	{
		protected internal override string GetMechanismName()
		{
			return __Global.SB_SASL_MECHANISM_NTLM;
		}

		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			throw new EElSASLError(__Global.SB_SASL_ERROR_INVALID_MECHANISM, __Global.SInvalidMechanism, __Global.SB_SASL_MECHANISM_NTLM);
		}
	}

	public class TElSASLXOAuth2Client : TElSASLStepClient
	{
		protected internal override string GetMechanismName()
		{
			return __Global.SB_SASL_MECHANISM_XOAUTH2;
		}

		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			Response = new byte[0];
			if (FStep++ == 0)
			{
				Response = UTF8("user=" + RequestValue("UserName") + "\u0001auth=Bearer " + RequestValue("AccessToken") + "\u0001\u0001");
				FComplete = true;
				return;
			}
			// A challenge after the initial response is the server's JSON error ({"status":"401",...}).
			FComplete = false;
			string Json = Encoding.UTF8.GetString(Challenge ?? new byte[0]);
			int I = Json.IndexOf("\"status\"", StringComparison.Ordinal);
			int Q1 = I < 0 ? -1 : Json.IndexOf('"', Json.IndexOf(':', I) + 1);
			int Q2 = Q1 < 0 ? -1 : Json.IndexOf('"', Q1 + 1);
			if (Q2 < 0)
				throw new EElSASLError(__Global.SB_SASL_XOAUTH2_ERROR_UNKNOWN_RESPONSE, __Global.SXOAuth2UnknownResponse);
			throw new EElSASLError(__Global.SB_SASL_XOAUTH2_ERROR_AUTHENTICATION_FAILED, __Global.SXOAuth2AuthenticationFailed, Json.Substring(Q1 + 1, Q2 - Q1 - 1));
		}
	}

	public abstract class TElSASLScramClient : TElSASLStepClient
	{
		protected internal string FCNonce = "";
		protected internal string FClientFirstBare;
		protected internal byte[] FServerSignature;

		protected internal abstract int MacAlgorithm { get; }

		protected internal abstract int HashAlgorithm { get; }

		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			Response = new byte[0];
			if (FStep == 0)
			{
				// client-first-message: gs2 header "n,," (no channel binding, no authzid) + "n=user,r=nonce".
				if (FCNonce.Length == 0)
					FCNonce = NewNonce();
				FClientFirstBare = "n=" + RequestValue("UserName").Replace("=", "=3D").Replace(",", "=2C") + ",r=" + FCNonce;
				Response = UTF8("n,," + FClientFirstBare);
				FStep = 1;
			}
			else if (FStep == 1)
			{
				string ServerFirst = Encoding.UTF8.GetString(Challenge ?? new byte[0]);
				string R, S;
				int I;
				__Global.ScramSplitServerMessage(ServerFirst, out R, out S, out I);
				if (!R.StartsWith(FCNonce, StringComparison.Ordinal) || S.Length == 0)
					throw new EElSASLError(__Global.SB_SASL_SCARM_ERROR_INVALID_SERVER_PARAMETER, __Global.SDigestMD5InvalidServerParameter, "r");
				byte[] Salted = __Global.ScramHi(MacAlgorithm, __Global.ScramNormalize(RequestValue("Password")), S, I);
				byte[] ClientKey = __Global.ScramCalculateHMAC(MacAlgorithm, "Client Key", Salted);
				byte[] StoredKey = __Global.ScramCalculateHash(HashAlgorithm, ClientKey);
				string WithoutProof = "c=biws,r=" + R;
				string AuthMessage = FClientFirstBare + "," + ServerFirst + "," + WithoutProof;
				byte[] ClientSignature = __Global.ScramCalculateHMAC(MacAlgorithm, AuthMessage, StoredKey);
				FServerSignature = __Global.ScramCalculateHMAC(MacAlgorithm, AuthMessage, __Global.ScramCalculateHMAC(MacAlgorithm, "Server Key", Salted));
				Response = UTF8(WithoutProof + ",p=" + __Global.ScramCalculateClientProof(ClientKey, ClientSignature));
				FStep = 2;
			}
			else if (FStep == 2)
			{
				// server-final-message "v=" + base64(ServerSignature).
				string ServerFinal = Encoding.UTF8.GetString(Challenge ?? new byte[0]);
				if (!ServerFinal.StartsWith("v=", StringComparison.Ordinal) || ServerFinal.Substring(2) != Convert.ToBase64String(FServerSignature))
					throw new EElSASLError(__Global.SB_SASL_SCRAM_ERROR_INVALID_SERVER_SIGNATURE, __Global.SScramInvalidServerSignature);
				FComplete = true;
				FStep = 3;
			}
		}
	}

	public class TElSASLScramSHA1Client : TElSASLScramClient
	{
		protected internal override string GetMechanismName()
		{
			return __Global.SB_SASL_MECHANISM_SCRAM_SHA1;
		}

		protected internal override int MacAlgorithm { get { return SBConstants.ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA1; } }

		protected internal override int HashAlgorithm { get { return SBConstants.__Global.SB_ALGORITHM_DGST_SHA1; } }
	}

	public class TElSASLScramSHA256Client : TElSASLScramClient
	{
		protected internal override string GetMechanismName()
		{
			return __Global.SB_SASL_MECHANISM_SCRAM_SHA256;
		}

		protected internal override int MacAlgorithm { get { return SBConstants.ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA256; } }

		protected internal override int HashAlgorithm { get { return SBConstants.__Global.SB_ALGORITHM_DGST_SHA256; } }
	}
}
