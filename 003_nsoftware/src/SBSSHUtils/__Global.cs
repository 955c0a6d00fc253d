/*
 * Encodes values in SSH wire form: byte strings with a big-endian 32-bit length prefix,
 * multi-precision integers and single-byte booleans. It also reads booleans back and builds or
 * splits DateTime values. The Write methods return new arrays.
 */
using System;

namespace SBSSHUtils
{
	public partial class __Global
	{
		public const int MILLISECONDS_PER_DAY = 86400000;

		public const int SECONDS_PER_DAY = 86400;

		public const string SInvalidSize = "Invalid size";

		public const int MAX_STRING_SIZE = 32768;

		public static byte[] WriteString(byte[] S, bool AddZero = false)
		{
			byte[] result = default;
			uint i;
			bool zp = false;
			bool zq;

			// Zero padding only happens when AddZero is set and S is non-empty. With a null S the
			// result is just the four length bytes, all zero.
			if (AddZero)
			{
				if ((object)S != null)
					zq = ((System.Array)S).Length > 0;
				else
					zq = false;
			}
			else
				zq = false;

			// When the high bit is set, a 0 byte is prepended so the data is not read as negative.
			// For example, {0x80} with AddZero becomes {0,0,0,2,0,0x80}.
			if (((zq) && (S[0] >= 128)))
			{
				result = SBBufferUtils.__Global.SBConcatArrays((byte) 0, S);
				zp = true;
			}
			else
				result = S;

			if ((object)result != null)
				i = (uint)((System.Array)result).Length;
			else
				i = 0;

			byte[] res = default;
			SBUtils.__Global.SetLength(ref res, (int) i + 4);

			res[0] = (byte)(i >> 24);
			res[1] = (byte)((i >> 16) & 0xFF);
			res[2] = (byte)((i >> 8) & 0xFF);
			res[3] = (byte)(i & 0xFF);

			if (i > 0)
				SBBufferUtils.__Global.SBMove(result, 0, res, 4, (int) i);

			// Only the padded temporary is released. Without padding, result is S itself and stays
			// untouched.
			if (zp)
				SBUtils.__Global.ReleaseArray(ref result);

			return res;
		}

		public static bool ReadBoolean(byte[] P, int Size)
		{
			bool result;

			if ((Size > 0) && (P[0] != 0))
				result = true;
			else
				result = false;

			return result;
		}

		/// <summary>
		/// Size is the total length of P, so AIndex must be below it. Any nonzero byte counts as
		/// true.
		/// </summary>
		public static bool ReadBoolean(byte[] P, int AIndex, int Size)
		{
			bool result;

			if ((Size > AIndex) && (P[AIndex] != 0))
				result = true;
			else
				result = false;

			return result;
		}

		public static System.DateTime EncodeTime(ushort Hour, ushort Min, ushort Sec, ushort MSec)
		{
			System.DateTime result;

			// Out-of-range parts are clamped rather than rejected. The date part is always 1
			// January of year 1.
			if (Hour > 23)
				Hour = 23;

			if (Min > 59)
				Min = 59;

			if (Sec > 59)
				Sec = 59;

			if (MSec > 999)
				MSec = 999;

			result = new System.DateTime((int) 1, (int) 1, (int) 1, (int) Hour, (int) Min, (int) Sec, (int) MSec);

			return result;
		}

		public static System.DateTime EncodeDate(ushort Year, ushort Mon, ushort Day)
		{
			System.DateTime result;
			// Unlike EncodeTime, nothing is clamped here, so an invalid date makes the DateTime
			// constructor throw.
			result = new System.DateTime((int) Year, (int) Mon, (int) Day, (int) 0, (int) 0, (int) 0, (int) 0);

			return result;
		}

		public static void DecodeTime(System.DateTime Time, ref ushort Hour, ref ushort Min, ref ushort Sec, ref ushort MSec)
		{
			Hour = (ushort) Time.Hour;
			Min = (ushort) Time.Minute;
			Sec = (ushort) Time.Second;
			MSec = (ushort) Time.Millisecond;
		}

		public static byte[] WriteSSH2MPInt(byte[] P, int Size)
		{
			int L;
			int i;
			byte[] result = default;

			// For Size 0 the result is two zero bytes.
			if (Size == 0)
			{
				SBUtils.__Global.SetLength(ref result, (int) 2);
				result[0] = (byte) 0;
				result[1] = (byte) 0;
				return result;
			}

			i = 0;
			// Leading zero bytes are skipped by advancing i and shrinking Size. An all-zero input
			// ends with Size 0 and gets a zero length prefix.
			while ((Size > 0) && (P[0 + i] == 0))
			{
				i++;
				Size--;
			}

			// The top bit of the first significant byte is set, so the length grows by one and a 0
			// byte follows the prefix. For example, P={0,0xFF} with Size 2 gives length 2, then 0,
			// then 0xFF.
			if ((Size > 0) && (P[0 + i] >> (int) 7 == 1))
			{
				result = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint) (Size + 1));
				int prefixLength;
				if ((object)result != null)
					prefixLength = ((System.Array)result).Length;
				else
					prefixLength = 0;
				SBUtils.__Global.SetLength(ref result, prefixLength + 1);
				int newLength;
				if ((object)result != null)
					newLength = ((System.Array)result).Length;
				else
					newLength = 0;
				result[newLength - 1] = (byte) 0;
			}
			else
				result = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint) Size);

			if ((object)result != null)
				L = ((System.Array)result).Length;
			else
				L = 0;

			SBUtils.__Global.SetLength(ref result, L + Size);
			// The copy starts at i, so the stripped leading zeros are left out.
			SBBufferUtils.__Global.SBMove(P, i, result, L, Size);

			return result;
		}

		public static byte[] WriteBoolean(bool B)
		{
			byte[] result = default;

			SBUtils.__Global.SetLength(ref result, (int) 1);

			// A single byte of 1 or 0, which ReadBoolean reads back as true for any nonzero byte.
			if (B)
				result[0] = 1;
			else
				result[0] = 0;

			return result;
		}

		public __Global()
		{
		}
	}
}
