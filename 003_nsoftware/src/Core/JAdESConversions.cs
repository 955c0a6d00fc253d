// Written from its callers: the conversions the JAdES engines (Core.JadesSignatureComponent, Core.JadesSigner)
// and the public JAdESSignature make between their settings and the SB JAdES unit. The option sets (validation data details,
// encoding options) travel in the config strings as their decimal flag values; the JAdES header objects as their JSON text.
using SBJAdESCore;

namespace Core
{
	public static class JAdESConversions
	{
		static string FormatFlags(int Value)
		{
			return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		// An empty or unreadable value keeps Default.
		static int ParseFlags(string Value, int Default)
		{
			int Result;
			if (string.IsNullOrEmpty(Value) || !int.TryParse(Value.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out Result))
				return Default;
			return Result;
		}

		public static string FormatCertificateOptions(short Value) { return FormatFlags(Value); }
		public static string FormatInclusionOptions(short Value) { return FormatFlags(Value); }
		public static string FormatStorageOptions(short Value) { return FormatFlags(Value); }
		public static string FormatEncodingOptions(int Value) { return FormatFlags(Value); }

		public static short ParseCertificateOptions(string Value, short Default) { return (short)ParseFlags(Value, Default); }
		public static short ParseInclusionOptions(string Value, short Default) { return (short)ParseFlags(Value, Default); }
		public static short ParseStorageOptions(string Value, short Default) { return (short)ParseFlags(Value, Default); }
		public static int ParseEncodingOptions(string Value) { return ParseFlags(Value, 0); }

		/// <summary>The unit's JAdES version code as the public JAdESVersions value (javUnknown 0, jav111 1).</summary>
		public static int GetJAdESVersion(short Value)
		{
			return Value == SBJAdESCore.__Global.JAdES_v1_1_1 ? 1 : 0;
		}

		public static short GetJAdESVersionNative(int Value)
		{
			return Value == 1 ? SBJAdESCore.__Global.JAdES_v1_1_1 : (short)0;
		}

		// The public JAdESSignedDataTypes and the unit's TSBJAdESSignedDataType list the same kinds in the same order.
		public static int GetJAdESSignedDataType(SBJAdES.TSBJAdESSignedDataType Value)
		{
			return (int)Value;
		}

		public static SBJAdES.TSBJAdESSignedDataType GetJAdESSignedDataTypeNative(int Value)
		{
			return (Value >= 0 && Value <= (int)SBJAdES.TSBJAdESSignedDataType.jasdtCustom) ? (SBJAdES.TSBJAdESSignedDataType)Value : SBJAdES.TSBJAdESSignedDataType.jasdtPayload;
		}

		/// <summary>The unit's timestamp kinds (1 signed data, 2 signature, 3 refs only, 4 signature and refs, 5 archive)
		/// as the public timestamp types (tstSignedData, tstSignature, tstRefsOnly, tstSigAndRefs, tstArchive); others unknown.</summary>
		public static int MapHashAlgorithm(int TimestampType)
		{
			switch (TimestampType)
			{
				case 1: return 15;
				case 2: return 12;
				case 3: return 13;
				case 4: return 14;
				case 5: return 7;
				default: return 0;
			}
		}

		public static string SaveJAdESObjectToString(TElJAdESBaseObject Obj)
		{
			if (Obj == null || Obj.IsEmpty())
				return "";
			SBJSON.TElJsonObject Json = Obj.SaveToJSON(SBJAdESCore.__Global.JAdES_v1_1_1);
			try { return Json.Write(); }
			finally { Json.Free(); }
		}

		public static string SaveJAdESArrayToString(TElJAdESBaseArray Arr)
		{
			if (Arr == null || Arr.IsEmpty())
				return "";
			SBJSON.TElJsonArray Json = Arr.SaveToJSON(SBJAdESCore.__Global.JAdES_v1_1_1);
			try { return Json.Write(); }
			finally { Json.Free(); }
		}

		/// <summary>Loads Obj from its JSON text; an empty text clears it.</summary>
		public static void LoadJAdESObjectFromString(TElJAdESBaseObject Obj, string Value)
		{
			if (Obj == null)
				return;
			if (string.IsNullOrEmpty(Value))
			{
				Obj.Clear();
				return;
			}
			SBJSON.TElJsonEntity Json = SBJSON.TElJsonEntity.Read(Value);
			try { Obj.LoadFromJSON(SBJWCrypto.__Global.GetJSONObject(Json, false), SBJAdESCore.__Global.JAdES_v1_1_1); }
			finally { Json.Free(); }
		}

		public static void LoadJAdESArrayFromString(TElJAdESBaseArray Arr, string Value)
		{
			if (Arr == null)
				return;
			if (string.IsNullOrEmpty(Value))
			{
				Arr.Clear();
				return;
			}
			SBJSON.TElJsonEntity Json = SBJSON.TElJsonEntity.Read(Value);
			try
			{
				SBJSON.TElJsonArray A = Json as SBJSON.TElJsonArray;
				if (A == null)
					throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_NO_JSON_ARRAY, SBJAdESCore.__Global.SNoJsonArrayAvailable);
				Arr.LoadFromJSON(A, SBJAdESCore.__Global.JAdES_v1_1_1);
			}
			finally { Json.Free(); }
		}
	}
}
