/*
 * Represents one timestamp token: type, encoding and spec reference strings plus the raw token
 * bytes, stored in JSON as type, encoding, specRef and val. A token with all three strings empty
 * is treated as an RFC 3161 token. Only such a token can be turned into a TElClientTSPInfo by
 * passing its bytes to ParseTimestampInfo.
 */
using System;
using SBUtils;
using SBConstants;
using SBTypes;
using SBStrUtils;
using SBJAdESCore;
using SBJWCrypto;
using SBTSPClient;
using SBJSON;

namespace SBJAdESCore
{
	public class TElJAdESTimestampToken : TElJAdESBaseObject
	{
		internal string FTokenType;
		internal string FEncoding;
		internal string FSpecReference;
		internal byte[] FValue;

		public TElJAdESTimestampToken() :
			base()
		{
			FTokenType = SBStrUtils.__Global.EmptyString;
			FEncoding = SBStrUtils.__Global.EmptyString;
			FSpecReference = SBStrUtils.__Global.EmptyString;
			FValue = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FTokenType);
			SBUtils.__Global.ReleaseString(ref FEncoding);
			SBUtils.__Global.ReleaseString(ref FSpecReference);
			SBUtils.__Global.ReleaseArray(ref FValue);
			base.Destroy();
		}

		public override void Clear()
		{
			FTokenType = SBStrUtils.__Global.EmptyString;
			FEncoding = SBStrUtils.__Global.EmptyString;
			FSpecReference = SBStrUtils.__Global.EmptyString;
			FValue = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Only the byte value decides emptiness, and a null value counts as empty; the three
		/// strings are ignored.
		/// </summary>
		public override bool IsEmpty()
		{
			byte[] value = FValue;
			int size;
			if (value != null)
			{
				size = value.Length;
			}
			else
			{
				size = 0;
			}
			bool result = size == 0;
			return result;
		}

		public override void LoadFromJSON(TElJsonObject JSON, short Version)
		{
			// Clear runs before the null check, so a null argument leaves every field reset and
			// then throws.
			Clear();
			if (JSON == null)
			{
				throw new EElJAdESError(738565, "No JSON object available.");
			}
			FTokenType = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "type", SBStrUtils.__Global.EmptyString);
			FEncoding = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "encoding", SBStrUtils.__Global.EmptyString);
			FSpecReference = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "specRef", SBStrUtils.__Global.EmptyString);
			FValue = SBJWCrypto.__Global.GetJSONByteArrayUrl(JSON, "val", true);
		}

		public override TElJsonObject SaveToJSON(short Version)
		{
			TElJsonObject result = new TElJsonObject();
			SBJWCrypto.__Global.SaveStringToJSON(result, "type", FTokenType);
			SBJWCrypto.__Global.SaveStringToJSON(result, "encoding", FEncoding);
			SBJWCrypto.__Global.SaveStringToJSON(result, "specRef", FSpecReference);
			SBJWCrypto.__Global.SaveByteArrayToJSON(result, "val", FValue);
			return result;
		}

		/// <summary>
		/// Returns true only when type, encoding and specRef are all empty. Setting any one of
		/// them, for example TokenType, makes the method return false, whatever the bytes contain.
		/// </summary>
		public bool IsRFC3161TimestampToken()
		{
			bool result = SBStrUtils.__Global.StringIsEmpty(FTokenType) && SBStrUtils.__Global.StringIsEmpty(FEncoding) && SBStrUtils.__Global.StringIsEmpty(FSpecReference);
			return result;
		}

		public TElClientTSPInfo GetTimestampInfo()
		{
			TElClientTSPInfo result;
			TElJAdESTimestampToken self = this;
			// The check comes before parsing, so a token with any descriptor string set throws
			// EElJAdESError instead of being parsed.
			if (!self.IsRFC3161TimestampToken())
			{
				throw new EElJAdESError(738570, "Failed to parse timestamp token its not IETF RFC 3161");
			}
			result = __Global.ParseTimestampInfo(FValue);
			return result;
		}

		public string TokenType
		{
			get
			{
				return FTokenType;
			}
			set
			{
				FTokenType = value;
			}
		}

		public string Encoding
		{
			get
			{
				return FEncoding;
			}
			set
			{
				FEncoding = value;
			}
		}

		public string SpecReference
		{
			get
			{
				return FSpecReference;
			}
			set
			{
				FSpecReference = value;
			}
		}

		public byte[] Value
		{
			get
			{
				return FValue;
			}
			set
			{
				// The array is stored by reference without a copy; null is accepted, and IsEmpty
				// treats it as empty.
				FValue = value;
			}
		}
	}
}
