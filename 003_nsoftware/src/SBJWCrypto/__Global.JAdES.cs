// Written from the JAdES units' callers: the SBJWCrypto JSON savers and "alg" name they name.
using SBJSON;

namespace SBJWCrypto
{
	public partial class __Global
	{
		public static string JWSignAlgorithmToString(TSBJWSignAlgorithm Value)
		{
			int i = (int)Value;
			return (i >= 0 && i < SSignAlgorithmValues.Length) ? SSignAlgorithmValues[i] : "";
		}

		/// <summary>Bytes as standard base64; an empty value is not written (optional members, and choices such as byKey/byName).</summary>
		public static void SaveByteArrayToJSON(TElJsonObject Json, string Name, byte[] Value)
		{
			if (Value != null && Value.Length > 0)
				Json.SetStringValue(Name, SBEncoding.__Global.Base64EncodeArray(Value, false));
		}

		/// <summary>Bytes as base64url; an empty value is not written.</summary>
		public static void SaveByteArrayUrlToJSON(TElJsonObject Json, string Name, byte[] Value)
		{
			if (Value != null && Value.Length > 0)
				Json.SetStringValue(Name, Base64UrlEncodeBytes(Value));
		}

		/// <summary>Reads the string array Name into List (cleared first); an absent member raises when MustExist.</summary>
		public static void ParseJSONStringList(TElJsonObject Json, string Name, SBStringList.TElStringList List, bool MustExist)
		{
			List.Clear();
			TElJsonArray a = Json.GetArrayIfExists(Name);
			if (a == null)
			{
				if (MustExist)
					throw new EElJWCryptoError("Required JSON value \"" + Name + "\" not found");
				return;
			}
			for (int i = 0; i < a.Length; i++)
				List.Add(a.GetStringValue(i));
		}
	}
}
