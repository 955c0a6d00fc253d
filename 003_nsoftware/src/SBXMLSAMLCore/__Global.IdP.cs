// Written from the callers: the SAML core globals the identity provider names (TElSAMLIdentityProvider's
// request processing), absent from every file.
using System;
using System.IO;

namespace SBXMLSAMLCore
{
	public partial class __Global
	{
		/// <summary>The bytes from the stream's position to its end.</summary>
		public static byte[] StreamToArray(Stream Strm)
		{
			MemoryStream Res = new MemoryStream();
			Strm.CopyTo(Res);
			return Res.ToArray();
		}

		/// <summary>Now, in UTC (SAML time instants are UTC).</summary>
		public static DateTime CurrentDateTime()
		{
			return SBDateUtils.__Global.UTCNow();
		}

		/// <summary>An xs:ID value of Len characters: "id", then random hex digits.</summary>
		public static string GenerateID(int Len)
		{
			string Res = "id";
			while (Res.Length < Len)
				Res += RandomString();
			return Res.Substring(0, Len);
		}
	}
}
