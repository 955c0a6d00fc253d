// Absent from the first commit: the Digest credential the first-commit TElHTTPSServer.CheckDigestAuth reads
// (RequestMethod, Init, RequestURI, UserName, Nonce, Response, FPassword, CalcHash), written from that caller: RFC 7616/2617,
// MD5, qop=auth (or none). With the challenge of the first-commit AddAuthHeaders (nonce: the base64 UTC time and random
// hex; a random opaque) and ValidateDigestNonce (the nonce's time not older than AuthDigestExpire seconds), for the written
// connection threads of the HTTP and WebDAV servers: Check takes the user's password (or stored HA1) from their users.
using System;
using System.Text;
using SBStringList;

namespace SBHTTPSServer
{
	public class TElDigestAuth : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FPassword = "";
		public string RequestMethod = "", RequestURI = "", UserName = "", Realm = "", Nonce = "", Response = "", CNonce = "", NC = "", Qop = "";

		/// <summary>Reads the parameters of a "Digest" Authorization value.</summary>
		public void Init(string UserParams)
		{
			TElStringList P = SBSASL.__Global.DigestMD5Parse(UserParams);
			UserName = P.Value("username"); Realm = P.Value("realm"); Nonce = P.Value("nonce"); RequestURI = P.Value("uri");
			Response = P.Value("response"); CNonce = P.Value("cnonce"); NC = P.Value("nc"); Qop = P.Value("qop");
		}

		static string MD5(string S)
		{
			byte[] H = SBSASL.__Global.ScramCalculateHash(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, Encoding.UTF8.GetBytes(S));
			return SBBufferUtils.__Global.BinaryToString(H).ToLowerInvariant();
		}

		/// <summary>The response expected from the stored HA1, or from FPassword when PasswordHash is empty.</summary>
		public string CalcHash(string PasswordHash)
		{
			string HA1 = string.IsNullOrEmpty(PasswordHash) ? MD5(UserName + ":" + Realm + ":" + FPassword) : PasswordHash;
			return MD5(HA1 + ":" + Nonce + (Qop.Length == 0 ? "" : ":" + NC + ":" + CNonce + ":" + Qop) + ":" + MD5(RequestMethod + ":" + RequestURI));
		}

		/// <summary>The WWW-Authenticate value of a Digest challenge.</summary>
		public static string Challenge(string Realm)
		{
			return "Digest realm=\"" + Realm + "\", qop=\"auth\", nonce=\"" + SBEncoding.__Global.Base64EncodeString(SBDateUtils.__Global.DateTimeToUTCTime(DateTime.UtcNow, false), true) +
				SBBufferUtils.__Global.BinaryToString(__Global.GenerateRandomArray(5)).ToLowerInvariant() + "\", opaque=\"" + SBBufferUtils.__Global.BinaryToString(__Global.GenerateRandomArray(16)).ToLowerInvariant() + "\"";
		}

		public static bool ValidateDigestNonce(string Nonce, int Expire)
		{
			try
			{
				return (DateTime.UtcNow - SBDateUtils.__Global.UTCTimeToDateTime(SBEncoding.__Global.Base64DecodeString(Nonce.Substring(0, Nonce.Length - 10)), false)).TotalSeconds <= Expire;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>A "Digest " Authorization value checked against the users: the request's URI, the server's realm, a known
		/// user, the response his password (or stored HA1) gives, a nonce not expired.</summary>
		public static bool Check(TElHTTPSUsers Users, string Realm, int Expire, TElHTTPServerRequestParams R, string Auth, out string User)
		{
			TElDigestAuth D = new TElDigestAuth();
			D.RequestMethod = R.MethodStr;
			D.Init(Auth.Substring(7));
			User = D.UserName;
			int Index = Users.IndexOfUser(User);
			if (D.RequestURI != R.URL || D.Realm != Realm || Index < 0)
				return false;
			TElHTTPSUser U = Users[Index];
			if (U.FSalt.Length > 0 && U.FPasswordHA1.Length == 0)
				throw new NotSupportedException("Salted passwords are not supported");
			D.FPassword = U.FPassword;
			return D.CalcHash(U.FPasswordHA1) == D.Response && ValidateDigestNonce(D.Nonce, Expire);
		}
	}
}
