/*
 * Holds shared helpers for PKCS#12 encoding: object identifier byte constants, key-derivation
 * selector IDs, and routines that move integers and password-based-encryption parameters between
 * native values and ASN.1 tags. ProcessPBEAlgorithmParams reads a SEQUENCE holding a salt OCTET
 * STRING and an iteration INTEGER, and SavePBEAlgorithmParams writes the same shape, using
 * IntToBuf for the integer. CompareInt32Mem compares integer contents that may differ by one
 * leading zero byte, which is the padding IntToBuf adds.
 */
using System;
using SBConstants;
using SBUtils;
using SBPKCS5;
using SBASN1Tree;
using SBASN1;

#pragma warning disable 1591

namespace SBPKCS12
{
	public partial class __Global
	{
		// well-known OIDs

		internal static SBConstants.TByteArrayConst SB_OID_KEY_BAG = new SBConstants.TByteArrayConst(new byte[]
		{0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x01});
		internal static SBConstants.TByteArrayConst SB_OID_PKCS8_SHROUDED_KEY_BAG = new SBConstants.TByteArrayConst(new byte[]
		{0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x02});
		internal static SBConstants.TByteArrayConst SB_OID_CERT_BAG = new SBConstants.TByteArrayConst(new byte[]
		{0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x03});
		internal static SBConstants.TByteArrayConst SB_OID_CRL_BAG = new SBConstants.TByteArrayConst(new byte[]
		{0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x04});
		internal static SBConstants.TByteArrayConst SB_OID_SECRET_BAG = new SBConstants.TByteArrayConst(new byte[]
		{0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x05});
		internal static SBConstants.TByteArrayConst SB_OID_SAFE_CONTENTS_BAG = new SBConstants.TByteArrayConst(new byte[]
		{0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x0A, 0x01, 0x06});
		internal static SBConstants.TByteArrayConst SB_OID_LOCAL_KEY_ID = new SBConstants.TByteArrayConst(new byte[]
		{0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x15});
		internal static SBConstants.TByteArrayConst SB_OID_CERT_TYPE_X509 = new SBConstants.TByteArrayConst(new byte[]
		{0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x16, 0x01});
		internal static SBConstants.TByteArrayConst SB_OID_CRL_TYPE_X509 = new SBConstants.TByteArrayConst(new byte[]
		{0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x17, 0x01});
		public const int SB_PKCS12_KEYDERIVATION_ID_KEY = 1;
		public const int SB_PKCS12_KEYDERIVATION_ID_IV  = 2;
		public const int SB_PKCS12_KEYDERIVATION_ID_MAC = 3;

		/// <summary>
		/// Produces the minimal big-endian content bytes of an ASN.1 INTEGER for a non-negative
		/// value. Digits are written backwards from the end of a 5-byte scratch array, and then the
		/// used tail is copied out.
		/// </summary>
		public static byte[] IntToBuf(int Number)
		{
			int BufEnd;
			byte[] result = null;
			byte[] Buffer;
			// For zero the loop would not run and no digit would be written, so zero is
			// special-cased as the single byte 0x00.
			if (Number == 0)
				return SBBufferUtils.__Global.GetByteArrayFromByte(0);
			BufEnd = 5;
			result = new byte[BufEnd];
			while (Number > 0)
			{
				BufEnd--;
				result[BufEnd] = (byte)(Number & 0xFF);
				Number >>= 8;
			}
			// A top byte of 0x80 or more would read as negative in two's complement, so a 0x00 is
			// prepended; 128 gives 00 80, while 300 gives 01 2C with no padding.
			if (result[BufEnd] >= 0x80)
			{
				BufEnd--;
				result[BufEnd] = 0;
			}
			Buffer = new byte[result.Length - BufEnd];
			SBBufferUtils.__Global.SBMove(result, BufEnd, Buffer, 0, Buffer.Length);
			return Buffer;
		}

		/// <summary>
		/// Returns false without touching Salt or Iterations unless Buffer parses as exactly one
		/// SEQUENCE holding a primitive OCTET STRING (the salt) followed by a primitive INTEGER
		/// (the iteration count); both outputs are set only after every check passes.
		/// </summary>
		internal static bool ProcessPBEAlgorithmParams(byte[] Buffer, ref byte[] Salt, ref int Iterations)
		{
			TElASN1ConstrainedTag RootTag;
			byte[] IT = SBUtils.__Global.EmptyArray();
			bool result = false;
			RootTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!RootTag.LoadFromBuffer(Buffer))
					return result;
				if (RootTag.Count != 1)
					return result;
				// The values 0x30, 0x04 and 0x02 are the DER tags for SEQUENCE, OCTET STRING and
				// INTEGER.
				if (!RootTag.GetField(0).IsConstrained || (RootTag.GetField(0).TagId != 0x30))
					return result;
				if (SBASN1Tree.TElASN1CustomTag.op_Implicit(RootTag.GetField(0)).Count != 2)
					return result;
				if (SBASN1Tree.TElASN1CustomTag.op_Implicit(RootTag.GetField(0)).GetField(0).IsConstrained || (SBASN1Tree.TElASN1CustomTag.op_Implicit(RootTag.GetField(0)).GetField(0).TagId != 0x04) || SBASN1Tree.TElASN1CustomTag.op_Implicit(RootTag.GetField(0)).GetField(1).IsConstrained || (SBASN1Tree.TElASN1CustomTag.op_Implicit(RootTag.GetField(0)).GetField(1).TagId != 0x02))
					return result;
				Salt = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(RootTag.GetField(0)).GetField(0)).Content;
				IT = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(RootTag.GetField(0)).GetField(1)).Content;
				Iterations = BufToInt(IT);
				result = true;
			}
			finally
			{
				// The tree is freed on every path, including the early returns above.
				object temp = RootTag;
				SBUtils.__Global.FreeAndNil(ref temp);
				RootTag = (TElASN1ConstrainedTag)temp;
			}
			return result;
		}

		/// <summary>
		/// With no PBE object, fills Tag with the same SEQUENCE shape that
		/// ProcessPBEAlgorithmParams accepts. Otherwise it loads the PBE object's encoded
		/// parameters into Tag and ignores Salt and Iterations. Either way it returns true.
		/// </summary>
		internal static bool SavePBEAlgorithmParams(byte[] Salt, int Iterations, TElASN1ConstrainedTag Tag, TElPKCS5PBE PBE)
		{
			bool result;
			if (PBE == null)
			{
				Tag.TagId = 0x30;
				TElASN1SimpleTag SubTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
				SubTag.TagId = 0x04;
				SubTag.Content = SBBufferUtils.__Global.CloneArray(Salt);
				SubTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
				SubTag.TagId = 0x02;
				SubTag.Content = IntToBuf(Iterations);
			}
			else
			{
				// A null parameter array is loaded as length 0.
				Tag.LoadFromBuffer(PBE.EncryptionAlgorithmParams, 0, PBE.EncryptionAlgorithmParams != null ? PBE.EncryptionAlgorithmParams.Length : 0);
				Tag.WriteHeader = false;
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Treats both buffers as big-endian integer contents and counts them equal when they match
		/// outright or when the longer one has exactly one extra leading 0x00, so {0x80} equals
		/// {0x00, 0x80}. A null buffer counts as length 0.
		/// </summary>
		internal static bool CompareInt32Mem(byte[] Buffer1, byte[] Buffer2)
		{
			int Size1, Size2;
			bool result = false;
			Size1 = (Buffer1 != null ? Buffer1.Length : 0);
			Size2 = (Buffer2 != null ? Buffer2.Length : 0);
			// Lengths that differ by more than one can never match under this rule.
			if (Size1 != Size2 && Size1+1 != Size2 && Size1-1 != Size2)
				return result;
			// Only the single extra byte is checked for zero; for example, Buffer1 {0x00, 0x01}
			// against Buffer2 {0x01} takes the last branch and compares only the trailing bytes.
			if (Size1 == Size2)
				result = SBBufferUtils.__Global.CompareMem(Buffer1, 0, Buffer2, 0);
			else if ((Size1 + 1) == Size2)
				result = ((Buffer2[0] == 0) && SBBufferUtils.__Global.CompareMem(Buffer1, 0, Buffer2, 1));
			else if ((Size1 - 1) == Size2)
				result = ((Buffer1[0] == 0) && SBBufferUtils.__Global.CompareMem(Buffer1, 1, Buffer2, 0));
			return result;
		}

	}

}
