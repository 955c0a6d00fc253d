// Written from their callers (the first-commit WriteMSKeyBlob/WriteMSKeyBlobEx/WriteCNGECCKeyBlob of this unit, SBX509's MS key
// blob load): the unit's error class, ParseMSKeyBlob, EstimateBlobSize, the RSA/DSS private-key blob writers and the CNG magic
// numbers are absent from the first commit. The blobs are CryptoAPI PRIVATEKEYBLOBs: BLOBHEADER, then RSAPUBKEY ("RSA2", bit length,
// public exponent) with modulus, prime1, prime2, exponent1, exponent2, coefficient and private exponent, or DSSPUBKEY ("DSS2", bit
// length) with p, q, g, x and DSSSEED; every number little-endian and padded to its field. The keys on the other side are the DER
// forms the key materials save and load: RSAPrivateKey (PKCS #1) and SEQUENCE { 0, p, q, g, y, x } for DSA. The CryptoPro GOST
// blob (WriteCPGOSTPrivateKey) is a proprietary format written nowhere: it raises "unsupported algorithm".
using System;
using System.Numerics;

namespace SBMSKeyBlob
{
	public class EElMSKeyBlobError : SBBaseClasses.ESecureBlackboxError
	{
		public EElMSKeyBlobError(string AMessage) : base(AMessage) { }
		public EElMSKeyBlobError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}

	public partial class __Global
	{
		public const uint BCRYPT_ECDH_PUBLIC_P256_MAGIC = 0x314B4345;
		public const uint BCRYPT_ECDH_PRIVATE_P256_MAGIC = 0x324B4345;
		public const uint BCRYPT_ECDH_PUBLIC_P384_MAGIC = 0x334B4345;
		public const uint BCRYPT_ECDH_PRIVATE_P384_MAGIC = 0x344B4345;
		public const uint BCRYPT_ECDH_PUBLIC_P521_MAGIC = 0x354B4345;
		public const uint BCRYPT_ECDH_PRIVATE_P521_MAGIC = 0x364B4345;
		public const uint BCRYPT_ECDSA_PUBLIC_P256_MAGIC = 0x31534345;
		public const uint BCRYPT_ECDSA_PRIVATE_P256_MAGIC = 0x32534345;
		public const uint BCRYPT_ECDSA_PUBLIC_P384_MAGIC = 0x33534345;
		public const uint BCRYPT_ECDSA_PRIVATE_P384_MAGIC = 0x34534345;
		public const uint BCRYPT_ECDSA_PUBLIC_P521_MAGIC = 0x35534345;
		public const uint BCRYPT_ECDSA_PRIVATE_P521_MAGIC = 0x36534345;

		const uint CALG_RSA_SIGN = 0x2400, CALG_RSA_KEYX = 0xA400, CALG_DSS_SIGN = 0x2200;
		static readonly byte[] DSS2 = { 0x44, 0x53, 0x53, 0x32 };

		/// <summary>The INTEGERs of the DER SEQUENCE in Buffer as non-negative numbers; null when Buffer is no such sequence.</summary>
		static BigInteger[] ReadIntegers(byte[] Buffer)
		{
			SBASN1Tree.TElASN1ConstrainedTag Root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Buffer == null || !Root.LoadFromBuffer(Buffer) || Root.Count != 1 || !Root.GetField(0).CheckType(0x30, true))
					return null;
				SBASN1Tree.TElASN1ConstrainedTag Seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(Root.GetField(0));
				BigInteger[] R = new BigInteger[Seq.Count];
				for (int i = 0; i < Seq.Count; i++)
				{
					if (!Seq.GetField(i).CheckType(2, false))
						return null;
					byte[] c = SBASN1Tree.TElASN1CustomTag.op_Implicit(Seq.GetField(i)).Content;
					R[i] = FromBigEndian(c, 0, c.Length);
				}
				return R;
			}
			finally
			{
				object Obj = Root;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		static BigInteger FromBigEndian(byte[] B, int Index, int Count)
		{
			byte[] le = new byte[Count + 1];
			for (int i = 0; i < Count; i++)
				le[i] = B[Index + Count - 1 - i];
			return new BigInteger(le);
		}

		static BigInteger FromLittleEndian(byte[] B, int Index, int Count)
		{
			byte[] le = new byte[Count + 1];
			Array.Copy(B, Index, le, 0, Count);
			return new BigInteger(le);
		}

		static byte[] ToBigEndian(BigInteger V)
		{
			byte[] le = V.ToByteArray();
			int n = le.Length;
			while (n > 1 && le[n - 1] == 0)
				n--;
			byte[] be = new byte[n];
			for (int i = 0; i < n; i++)
				be[i] = le[n - 1 - i];
			return be;
		}

		/// <summary>Writes V little-endian into Size bytes at Offset; false when it does not fit.</summary>
		static bool PutLE(BigInteger V, byte[] Out, int Offset, int Size)
		{
			byte[] le = V.ToByteArray();
			int n = le.Length;
			while (n > 0 && le[n - 1] == 0)
				n--;
			if (n > Size)
				return false;
			Array.Clear(Out, Offset, Size);
			Array.Copy(le, 0, Out, Offset, n);
			return true;
		}

		static int ByteLength(BigInteger V)
		{
			return V.IsZero ? 0 : ToBigEndian(V).Length;
		}

		/// <summary>The whole blob's size (header included) for the DER key in Buffer; raises EElMSKeyBlobError for a bad key.</summary>
		internal static int EstimateBlobSize(byte[] Buffer, byte BlobType)
		{
			BigInteger[] I = ReadIntegers(Buffer);
			if (BlobType == SB_KEY_BLOB_RSA && I != null && I.Length == 9)
			{
				int k = ByteLength(I[1]), h = (k + 1) / 2;
				return 8 + 12 + 2 * k + 5 * h;
			}
			if (BlobType == SB_KEY_BLOB_DSS && I != null && I.Length == 6)
				return 8 + 8 + 2 * ByteLength(I[1]) + 20 + 20 + 24;
			throw new EElMSKeyBlobError(SB_MSKEYBLOB_ERROR_INVALID_FORMAT, "Invalid key format");
		}

		/// <summary>RSAPUBKEY and the private key fields after the header; the bytes written, or -1.</summary>
		internal static int WriteRSAPrivateKey(byte[] Buffer, ref byte[] OutBuffer, int Offset)
		{
			BigInteger[] I = ReadIntegers(Buffer);
			if (I == null || I.Length != 9 || I[2] > uint.MaxValue)
				return -1;
			int k = ByteLength(I[1]), h = (k + 1) / 2, Size = 12;
			if (WriteRSAPUBKEY(MS_PRIVATEKEYBLOB, (uint)(k * 8), (uint)I[2], ref OutBuffer, Offset, ref Size) != 0)
				return -1;
			int Pos = Offset + 12;
			// modulus, prime1, prime2, exponent1, exponent2, coefficient, privateExponent
			int[] Index = { 1, 4, 5, 6, 7, 8, 3 };
			int[] Len = { k, h, h, h, h, h, k };
			for (int i = 0; i < Index.Length; i++)
			{
				if (!PutLE(I[Index[i]], OutBuffer, Pos, Len[i]))
					return -1;
				Pos += Len[i];
			}
			return Pos - Offset;
		}

		/// <summary>DSSPUBKEY, p, q, g, x and an unused DSSSEED (counter 0xFFFFFFFF) after the header; the bytes written, or -1.</summary>
		internal static int WriteDSSPrivateKey(byte[] Buffer, ref byte[] OutBuffer, int Offset)
		{
			BigInteger[] I = ReadIntegers(Buffer);
			if (I == null || I.Length != 6)
				return -1;
			int k = ByteLength(I[1]);
			Array.Copy(DSS2, 0, OutBuffer, Offset, 4);
			Array.Copy(BitConverter.GetBytes((uint)(k * 8)), 0, OutBuffer, Offset + 4, 4);
			int Pos = Offset + 8;
			if (!PutLE(I[1], OutBuffer, Pos, k) || !PutLE(I[2], OutBuffer, Pos + k, 20) || !PutLE(I[3], OutBuffer, Pos + k + 20, k)
				|| !PutLE(I[5], OutBuffer, Pos + 2 * k + 20, 20))
				return -1;
			Pos += 2 * k + 40;
			for (int i = 0; i < 4; i++)
				OutBuffer[Pos + i] = 0xFF;
			Array.Clear(OutBuffer, Pos + 4, 20);
			return Pos + 24 - Offset;
		}

		internal static int WriteCPGOSTPrivateKey(byte[] Buffer, ref byte[] OutBuffer, int Offset, SBAlgorithmIdentifier.TElAlgorithmIdentifier Algorithm)
		{
			throw new EElMSKeyBlobError(SB_MSKEYBLOB_ERROR_UNSUPPORTED_ALGORITHM, "Unsupported algorithm");
		}

		/// <summary>
		/// Reads an RSA or DSS PRIVATEKEYBLOB into its DER private key (two-pass: with OutSize too small, OutSize is set to the size
		/// needed and 8452 returned). Results: 0, or 8449 not a private-key blob, 8450 malformed, 8451 other version, 8454 other algorithm.
		/// </summary>
		public static int ParseMSKeyBlob(byte[] Buffer, ref byte[] OutBuffer, ref int OutSize, out int BlobType)
		{
			BlobType = 0;
			int L = Buffer == null ? 0 : Buffer.Length;
			if (L < 16)
				return SB_MSKEYBLOB_ERROR_INVALID_FORMAT;
			if (Buffer[0] != MS_PRIVATEKEYBLOB)
				return SB_MSKEYBLOB_ERROR_UNSUPPORTED_BLOB_TYPE;
			if (Buffer[1] != MS_VERSION)
				return SB_MSKEYBLOB_ERROR_UNSUPPORTED_VERSION;
			uint Alg = BitConverter.ToUInt32(Buffer, 4);
			uint BitLen = BitConverter.ToUInt32(Buffer, 12);
			byte[] Der = null;
			int DerSize = 0;
			if (Alg == CALG_RSA_KEYX || Alg == CALG_RSA_SIGN)
			{
				int k = (int)((BitLen + 7) / 8), h = (k + 1) / 2;
				if (Buffer[8] != 0x52 || Buffer[9] != 0x53 || Buffer[10] != 0x41 || Buffer[11] != 0x32 || L < 20 + 2 * k + 5 * h)
					return SB_MSKEYBLOB_ERROR_INVALID_FORMAT;
				byte[] E = ToBigEndian(new BigInteger(BitConverter.ToUInt32(Buffer, 16)));
				int Pos = 20;
				byte[] M = ToBigEndian(FromLittleEndian(Buffer, Pos, k));
				byte[] P = ToBigEndian(FromLittleEndian(Buffer, Pos + k, h));
				byte[] Q = ToBigEndian(FromLittleEndian(Buffer, Pos + k + h, h));
				byte[] D = ToBigEndian(FromLittleEndian(Buffer, Pos + k + 5 * h, k));
				BlobType = SB_KEY_BLOB_RSA;
				SBRSA.__Global.EncodePrivateKey(M, 0, M.Length, E, 0, E.Length, D, 0, D.Length, P, 0, P.Length, Q, 0, Q.Length, ref Der, 0, ref DerSize);
				Der = new byte[DerSize];
				if (!SBRSA.__Global.EncodePrivateKey(M, 0, M.Length, E, 0, E.Length, D, 0, D.Length, P, 0, P.Length, Q, 0, Q.Length, ref Der, 0, ref DerSize))
					return SB_MSKEYBLOB_ERROR_INVALID_FORMAT;
			}
			else if (Alg == CALG_DSS_SIGN)
			{
				int k = (int)((BitLen + 7) / 8);
				if (Buffer[8] != DSS2[0] || Buffer[9] != DSS2[1] || Buffer[10] != DSS2[2] || Buffer[11] != DSS2[3] || L < 16 + 2 * k + 40)
					return SB_MSKEYBLOB_ERROR_INVALID_FORMAT;
				BigInteger p = FromLittleEndian(Buffer, 16, k), q = FromLittleEndian(Buffer, 16 + k, 20);
				BigInteger g = FromLittleEndian(Buffer, 36 + k, k), x = FromLittleEndian(Buffer, 36 + 2 * k, 20);
				if (p.IsZero)
					return SB_MSKEYBLOB_ERROR_INVALID_FORMAT;
				BigInteger y = BigInteger.ModPow(g, x, p);
				BlobType = SB_KEY_BLOB_DSS;
				SBDSA.__Global.EncodePrivateKey(ToBigEndian(p), ToBigEndian(q), ToBigEndian(g), ToBigEndian(y), ToBigEndian(x), ref Der, ref DerSize);
				Der = new byte[DerSize];
				SBDSA.__Global.EncodePrivateKey(ToBigEndian(p), ToBigEndian(q), ToBigEndian(g), ToBigEndian(y), ToBigEndian(x), ref Der, ref DerSize);
			}
			else
				return SB_MSKEYBLOB_ERROR_UNSUPPORTED_ALGORITHM;
			if (OutSize < DerSize || OutBuffer == null || OutBuffer.Length < DerSize)
			{
				OutSize = DerSize;
				return SB_MSKEYBLOB_ERROR_BUFFER_TOO_SMALL;
			}
			Array.Copy(Der, OutBuffer, DerSize);
			OutSize = DerSize;
			return 0;
		}
	}
}
