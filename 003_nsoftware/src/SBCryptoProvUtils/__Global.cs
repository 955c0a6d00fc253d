// Written from its callers (SBPublicKeyCrypto, the built-in provider's keys, cryptos and hash): the absent SBCryptoProvUtils
// unit. Only the members those callers use: property values travel as byte buffers; integers are written big-endian
// (4 bytes, 8 for Int64 and pointers), a boolean as one byte (1/0). A reader given an empty buffer returns its default.
using System;

namespace SBCryptoProvUtils
{
	public static class __Global
	{
		public static byte[] GetBufferFromBool(bool Value)
		{
			return new byte[] { (byte)(Value ? 1 : 0) };
		}

		public static bool GetBoolFromBuffer(byte[] Value, bool Default)
		{
			if (Value == null || Value.Length == 0)
				return Default;
			return Value[0] != 0;
		}

		public static byte[] GetBufferFromInteger(int Value)
		{
			return new byte[] { (byte)(Value >> 24), (byte)(Value >> 16), (byte)(Value >> 8), (byte)Value };
		}

		public static int GetIntegerPropFromBuffer(byte[] Value, int Default)
		{
			return (int)GetInt64PropFromBuffer(Value, Default);
		}

		public static byte[] GetBufferFromInt64(long Value)
		{
			byte[] Result = new byte[8];
			for (int i = 7; i >= 0; i--, Value >>= 8)
				Result[i] = (byte)Value;
			return Result;
		}

		/// <summary>Reads a big-endian integer of up to 8 bytes.</summary>
		public static long GetInt64PropFromBuffer(byte[] Value, long Default)
		{
			if (Value == null || Value.Length == 0)
				return Default;
			long Result = 0;
			foreach (byte b in Value)
				Result = (Result << 8) | b;
			return Result;
		}

		/// <summary>A key/object handle as text: the decimal form of Value.</summary>
		public static string GetStringFromInt64(long Value)
		{
			return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public static byte[] GetBufferFromPointer(IntPtr Value)
		{
			return GetBufferFromInt64(Value.ToInt64());
		}

		public static IntPtr GetPointerFromBuffer(byte[] Value)
		{
			return new IntPtr(GetInt64PropFromBuffer(Value, 0));
		}

		/// <summary>The boolean value of the first parameter with this OID, else Default.</summary>
		public static bool GetBoolParameter(SBCryptoProv.TElCPParameters Params, byte[] OID, bool Default)
		{
			if (Params != null)
				for (int i = 0; i < Params.Count; i++)
					if (SBBufferUtils.__Global.CompareContent(Params.get_OIDs(i), OID))
						return GetBoolFromBuffer(Params[i], Default);
			return Default;
		}
	}
}
