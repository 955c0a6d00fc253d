/*
 * Encodes a big-endian unsigned byte array as an SSH mpint: a four-byte big-endian length, then
 * the bytes, with a zero byte inserted when the top bit is set.
 */
using System;
using SBSSHCommon;
using SBUtils;
using SBASN1;
using SBMD;
using SBMath;
using SBCryptoProv;
using SBHashFunction;
using SBRSA;
using SBDSA;
using SBPKCS7;
using SBX509;
using SBConstants;
using SBStrUtils;

namespace SBSSHClient
{
	public static partial class __Global
	{
		/// <summary>
		/// See reference <see href="https://datatracker.ietf.org/doc/html/rfc4251">Section 5</see>
		/// </summary>
		internal static byte[] WriteInt(byte[] S)
		{
			byte[] Result = null;


			// Null or empty S gives a length of zero.
			int len = (S != null ? ((System.Array)S).Length : 0);
			bool hasExpandedWithLeadingZero = false;
			// A first byte of 0x80 or above would read as negative, so one zero byte is prepended;
			// S = {0x80, 0x01} yields 00 00 00 03 00 80 01.
			if (((S != null ? ((System.Array)S).Length : 0) > 0) && (S[0] >= 0x80))
			{
				len = len + 1;
				hasExpandedWithLeadingZero = true;
			}

			byte[] MSB = default(byte[]);
			SBUtils.__Global.SetLength(ref MSB, 4);
			MSB[0] = (byte)(len >> 24);
			MSB[1] = (byte)((len >> 16) & 0xFF);
			MSB[2] = (byte)((len >> 8) & 0xFF);
			MSB[3] = (byte)(len & 0xFF);

			if (hasExpandedWithLeadingZero)
			{
				byte[] LEADING = SBBufferUtils.__Global.GetByteArrayFromByte(0);
				Result = SBBufferUtils.__Global.SBConcatArrays(MSB, LEADING, S);
				SBUtils.__Global.ReleaseArray(ref LEADING);
			}
			else
			{
				Result = SBBufferUtils.__Global.SBConcatArrays(MSB, S);
			}


			SBUtils.__Global.ReleaseArray(ref MSB);
			return Result;
		}
	}
}
