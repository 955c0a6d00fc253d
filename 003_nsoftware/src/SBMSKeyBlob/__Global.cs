/*
 * Builds key blobs in the Windows CryptoAPI and CNG layouts. WriteMSKeyBlob writes an 8-byte
 * header and then hands the body to an RSA or DSS private-key writer. WriteMSKeyBlobEx picks that
 * path from an algorithm identifier, or assembles a 16-byte-header GOST blob itself.
 * WriteCNGECCKeyBlob builds a complete elliptic-curve blob from raw coordinates. WriteRSAPUBKEY
 * and EncodeRSAPublicKey are smaller helpers: a 12-byte RSA header, and a DER SEQUENCE holding
 * modulus and exponent.
 */
using System;
using SBASN1;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBStrUtils.__Global;
using static SBConstants.__Global;
using static SBBaseClasses.__Global;

namespace SBMSKeyBlob
{
	public partial class __Global
	{
		
		/// <summary>
		/// The error codes run consecutively from 8449 to 8456. They are returned as int results,
		/// as in WriteRSAPUBKEY, and passed to EElMSKeyBlobError, as in WriteCNGECCKeyBlob.
		/// </summary>
		public const int SB_MSKEYBLOB_ERROR_UNSUPPORTED_BLOB_TYPE = 8449;
		
		public const int SB_MSKEYBLOB_ERROR_INVALID_FORMAT = 8450;
		
		public const int SB_MSKEYBLOB_ERROR_UNSUPPORTED_VERSION = 8451;
		
		public const int SB_MSKEYBLOB_ERROR_BUFFER_TOO_SMALL = 8452;
		
		public const int SB_MSKEYBLOB_ERROR_NO_PRIVATE_KEY = 8453;
		
		public const int SB_MSKEYBLOB_ERROR_UNSUPPORTED_ALGORITHM = 8454;
		
		public const int SB_MSKEYBLOB_ERROR_UNSUPPORTED_CURVE = 8455;
		
		public const int SB_MSKEYBLOB_ERROR_INVALID_PARAMETER = 8456;
		
		public const int SB_KEY_BLOB_RSA = 1;
		
		public const int SB_KEY_BLOB_DSS = 2;
		
		/// <summary>
		/// Blob-type values: WriteRSAPUBKEY compares against them, and byte 0 of the written
		/// headers holds one of them.
		/// </summary>
		public const int MS_SIMPLEKEYBLOB = 1;
		
		public const int MS_PUBLICKEYBLOB = 6;
		
		public const int MS_PRIVATEKEYBLOB = 7;
		
		public const int MS_PLAINTEXTKEYBLOB = 8;
		
		public const int MS_VERSION = 2;
		
		public const int MS_CP_VERSION = 32;

		/// <summary>
		/// OutSize is in/out: callers pass the capacity of OutBuffer and get back the bytes written
		/// or, on shortage, the size needed. So a call with OutSize 0 works as a size query.
		/// </summary>
		public static bool WriteMSKeyBlob(byte[] Buffer, ref byte[] OutBuffer, ref int OutSize, byte BlobType)
		{
			int Offset, Ret, Estimation;
			uint AlgoDWORD;
			bool result;
			try
			{
				Ret = EstimateBlobSize(Buffer, BlobType);
			}
			catch (Exception E)
			{
				// DefaultExceptionHandler decides whether the estimation failure propagates; if it
				// does not, the call reports failure with OutSize 0.
				if (DefaultExceptionHandler(E, ""))
					throw;
				OutSize = 0;
				result = false;
				return result;
			}

			if (Ret > OutSize)
			{
				// Reports the required size so the caller can allocate and call again.
				OutSize = Ret;
				result = false;
				return result;
			}

			// Header layout: blob type, version, two zero bytes, then the algorithm DWORD in bytes
			// 4-7.
			Offset = 0;
			OutBuffer[0] = MS_PRIVATEKEYBLOB;
			OutBuffer[1] = MS_VERSION;
			OutBuffer[2] = 0;
			OutBuffer[3] = 0;

			if (BlobType == (byte)SB_KEY_BLOB_DSS)
				AlgoDWORD = 0x220000;
			else if (BlobType == (byte)SB_KEY_BLOB_RSA)
				AlgoDWORD = 0xA40000;
			else
				AlgoDWORD = 0;
			OutBuffer[4] = (byte)(AlgoDWORD >> 24);
			OutBuffer[5] = (byte)((AlgoDWORD >> 16) & 0xFF);
			OutBuffer[6] = (byte)((AlgoDWORD >> 8) & 0xFF);
			OutBuffer[7] = (byte)(AlgoDWORD & 0xFF);
			Offset = Offset + 8;

			// The body writer chosen must match the DWORD just stored in the header, so both
			// branches test the same value.
			if (AlgoDWORD == 0x220000/* AlgoDSS */)
				Estimation = WriteDSSPrivateKey(Buffer, ref OutBuffer, Offset);
			else if (AlgoDWORD == 0xA40000 /* AlgoRSA */)
				Estimation = WriteRSAPrivateKey(Buffer, ref OutBuffer, Offset);
			else
				Estimation = -1;
			if (Estimation != -1)
			{
				// The writer returns the body length, excluding the header. For example, a body of
				// 300 bytes yields OutSize 308. On -1, OutSize keeps the caller's value.
				OutSize = 8 + Estimation;
				result = true;
			}
			else
				result = false;
			return result;
		}

		/// <summary>
		/// RSA and DSA identifiers delegate to WriteMSKeyBlob. GOST is handled here, and any other
		/// identifier fails with OutSize 0.
		/// </summary>
		public static bool WriteMSKeyBlobEx(byte[] Buffer, ref byte[] OutBuffer, ref int OutSize, TElAlgorithmIdentifier Algorithm)
		{
			byte[] TmpBuffer = null;
			int Len;
			uint AlgoDWORD;
			bool result;
			try
			{
				SetLength(ref TmpBuffer, 0);
				if (Algorithm is TElRSAAlgorithmIdentifier)
					result = WriteMSKeyBlob(Buffer, ref OutBuffer, ref OutSize, SB_KEY_BLOB_RSA);
				else if (Algorithm is TElDSAAlgorithmIdentifier)
					result = WriteMSKeyBlob(Buffer, ref OutBuffer, ref OutSize, SB_KEY_BLOB_DSS);
				else if (Algorithm is TElGOST3410AlgorithmIdentifier)
				{
					// The GOST path needs the full 114-byte working size up front, even when the
					// finished blob is shorter.
					if (OutSize < 114)
					{
						OutSize = 114;
						result = false;
						return result;
					}
					// The blob is assembled in a temporary buffer and only copied to OutBuffer on
					// success. The finally block releases the temporary buffer on every exit.
					SetLength(ref TmpBuffer, 114);
					TmpBuffer[0] = MS_PRIVATEKEYBLOB;
					TmpBuffer[1] = MS_VERSION;
					TmpBuffer[2] = 0;
					TmpBuffer[3] = 0;
					if (CompareContent(Algorithm.AlgorithmOID, SB_OID_GOST_R3410_1994))
						AlgoDWORD = 0x1E2E0000;
					else if (CompareContent(Algorithm.AlgorithmOID, SB_OID_GOST_R3410_2001))
						AlgoDWORD = 0x232E0000;
					else
						AlgoDWORD = 0;
					TmpBuffer[4] = (byte)(AlgoDWORD >> 24);
					TmpBuffer[5] = (byte)((AlgoDWORD >> 16) & 0xFF);
					TmpBuffer[6] = (byte)((AlgoDWORD >> 8) & 0xFF);
					TmpBuffer[7] = (byte)(AlgoDWORD & 0xFF);
					TmpBuffer[8] = 0x4D; // M
					TmpBuffer[9] = 0x41; // A
					TmpBuffer[10] = 0x47; // G
					TmpBuffer[11] = 0x31; // 1
					// Bytes 8-15 extend the 8-byte header with a marker, a version byte and three
					// zero bytes, so the key body starts at offset 16.
					TmpBuffer[12] = MS_CP_VERSION;
					TmpBuffer[13] = 0;
					TmpBuffer[14] = 0;
					TmpBuffer[15] = 0;
					Len = WriteCPGOSTPrivateKey(Buffer, ref TmpBuffer, 16, Algorithm);
					if (Len > 0)
					{
						// Len counts only the key body, hence the extra 16.
						OutSize = Len + 16;
						SBMove(TmpBuffer, 0, OutBuffer, 0, OutSize);
						result = true;
					}
					else
					{
						result = false;
						OutSize = 0;
					}
				}
				else
				{
					result = false;
					OutSize = 0;
					return result;
				}
			}
			finally
			{
				ReleaseArray(ref TmpBuffer);
			}
			return result;
		}

		/// <summary>
		/// An empty or null D selects a public blob; any other D selects a private one. The result
		/// is magic and coordinate size as little-endian DWORDs, followed by X, Y and, for private
		/// keys only, D, each padded to the coordinate size.
		/// </summary>
		public static byte[] WriteCNGECCKeyBlob(int Curve, bool ECDH, byte[] X, byte[] Y, byte[] D)
		{
			bool privateKey;
			int i;
			uint magic = 0, coordSize = 0;
			byte[] xPadded, yPadded;
			byte[] dPadded = null, blob;
			// The six parallel tables form twelve rows, one per combination of curve ID, ECDH flag
			// and private flag.
			int[] curveIDs = new int[] {25101, 25101, 25102, 25102, 25103, 25103,
					25101, 25101, 25102, 25102, 25103, 25103};
			bool[] ecdhStates = new bool[] {true, true, true, true, true, true, false, false, false, false, false, false};
			bool[] privateStates = new bool[] {false, true, false, true, false, true, false, true, false, true, false, true};
			uint[] magicValues = new uint[] {BCRYPT_ECDH_PUBLIC_P256_MAGIC, BCRYPT_ECDH_PRIVATE_P256_MAGIC, BCRYPT_ECDH_PUBLIC_P384_MAGIC, BCRYPT_ECDH_PRIVATE_P384_MAGIC, BCRYPT_ECDH_PUBLIC_P521_MAGIC, BCRYPT_ECDH_PRIVATE_P521_MAGIC,
					BCRYPT_ECDSA_PUBLIC_P256_MAGIC, BCRYPT_ECDSA_PRIVATE_P256_MAGIC, BCRYPT_ECDSA_PUBLIC_P384_MAGIC, BCRYPT_ECDSA_PRIVATE_P384_MAGIC, BCRYPT_ECDSA_PUBLIC_P521_MAGIC, BCRYPT_ECDSA_PRIVATE_P521_MAGIC};

			uint[] coordLengths = new uint[] {32, 32, 48, 48, 66, 66, 32, 32, 48, 48, 66, 66};

			if ((Curve != 25101)
				&& (Curve != 25102)
				&& (Curve != 25103))
				throw new EElMSKeyBlobError(SB_MSKEYBLOB_ERROR_UNSUPPORTED_CURVE, "Unsupported curve: " + IntToStr(Curve));

			privateKey = BytesOfObject(D) > 0;

			magic = 0;
			// Because the curve ID was checked above, exactly one row matches. For example, Curve
			// 25102 with ECDH false and a non-empty D matches index 9: coordSize 48, giving an 8 +
			// 3*48 = 152-byte blob.
			for (i = 0; i <= 11; i++)
			{
				if ((curveIDs[i] == Curve)
					&& (ecdhStates[i] == ECDH)
					&& (privateStates[i] == privateKey))
				{
					magic = magicValues[i];
					coordSize = coordLengths[i];
					break;
				}
			}

			// Shorter values are accepted and padded, but longer ones cannot fit a fixed-width
			// field.
			if ((BytesOfObject(X) > coordSize)
				|| (BytesOfObject(Y) > coordSize)
				|| (BytesOfObject(D) > coordSize))
				throw new EElMSKeyBlobError(SB_MSKEYBLOB_ERROR_INVALID_PARAMETER, "Invalid curve parameter length: (" + IntToStr(BytesOfObject(X)) + ", " + IntToStr(BytesOfObject(Y)) + ", " + IntToStr(BytesOfObject(D)) + ")");

			xPadded = PadByteArray(X, (int)(coordSize), 0, false);
			yPadded = PadByteArray(Y, (int)(coordSize), 0, false);
			if (privateKey)
				dPadded = PadByteArray(D, (int)(coordSize), 0, false);

			blob = SBConcatArrays(GetByteArrayFromDWordLE(magic), GetByteArrayFromDWordLE(coordSize));
			blob = SBConcatArrays(blob, xPadded, yPadded);

			if (privateKey)
				blob = SBConcatArrays(blob, dPadded);

			return blob;
		}

		/// <summary>
		/// Size is in/out. On success it is set to 12, and a too-small Size is raised to 12 before
		/// returning the error. The result is 0 or an SB_MSKEYBLOB error code. Only
		/// MS_PUBLICKEYBLOB and MS_PRIVATEKEYBLOB are accepted, each with its own 4-byte magic.
		/// </summary>
		internal static int WriteRSAPUBKEY(int BlobType, uint BitLen, uint PubExp, ref byte[] Buffer, int StartIndex, ref int Size)
		{
			byte[] RSA1 = { 82, 83, 65, 49 }; // RSA1
			byte[] RSA2 = { 82, 83, 65, 50 }; // RSA2
			int ExpectedSize;
			byte[] MagicValue;
			int result;
			ExpectedSize = 12;
			if (Size < ExpectedSize)
			{
				Size = ExpectedSize;
				result = SB_MSKEYBLOB_ERROR_BUFFER_TOO_SMALL;
				return result;
			}

			if (BlobType == MS_PUBLICKEYBLOB)
				MagicValue = RSA1;
			else if (BlobType == MS_PRIVATEKEYBLOB)
				MagicValue = RSA2;
			else
			{
				result = SB_MSKEYBLOB_ERROR_INVALID_FORMAT;
				return result;
			}

			Buffer[StartIndex] = MagicValue[0];
			Buffer[StartIndex + 1] = MagicValue[1];
			Buffer[StartIndex + 2] = MagicValue[2];
			Buffer[StartIndex + 3] = MagicValue[3];
			// BitLen and PubExp are stored little-endian, least significant byte first.
			Buffer[StartIndex + 4] = (byte)(BitLen & 0xFF);
			Buffer[StartIndex + 5] = (byte)((BitLen >> 8) & 0xFF);
			Buffer[StartIndex + 6] = (byte)((BitLen >> 16) & 0xFF);
			Buffer[StartIndex + 7] = (byte)((BitLen >> 24) & 0xFF);
			Buffer[StartIndex + 8] = (byte)(PubExp & 0xFF);
			Buffer[StartIndex + 9] = (byte)((PubExp >> 8) & 0xFF);
			Buffer[StartIndex + 10] = (byte)((PubExp >> 16) & 0xFF);
			Buffer[StartIndex + 11] = (byte)((PubExp >> 24) & 0xFF);
			Size = ExpectedSize;
			result = 0;
			return result;
		}

		/// <summary>
		/// Produces SEQUENCE { INTEGER modulus, INTEGER exponent }, and the result is whatever
		/// SaveToBuffer returns.
		/// </summary>
		internal static bool EncodeRSAPublicKey(byte[] Modulus, byte[] Exponent, ref byte[] OutBuffer, ref int OutSize)
		{
			TElASN1ConstrainedTag Grp = null;
			TElASN1SimpleTag Tag = null;
			byte[] TransformedPart = null;
			int ModulusSize, ExponentSize, Start;
			bool result;
			try
			{
				ModulusSize = BytesOfObject(Modulus);
				ExponentSize = BytesOfObject(Exponent);

				// encode with ASN.1
				Grp = TElASN1ConstrainedTag.CreateInstance();
				Grp.TagId = (int)(TSBASN1CommonTags.SB_ASN1_SEQUENCE);

				Tag = TElASN1CustomTag.op_Implicit(Grp.GetField(Grp.AddField(false)));
				Tag.TagId = 2;
				// DER integers are two's complement, so a leading byte of 128 or more gets a zero
				// byte in front to keep the value positive. For example, a 256-byte modulus
				// starting 0xC3 becomes 257 bytes of content.
				if (Modulus[0] < 128)
				{
					SetLength(ref TransformedPart, ModulusSize);
					Start = 0;
				}
				else
				{
					SetLength(ref TransformedPart, ModulusSize + 1);
					TransformedPart[0] = 0;
					Start = 1;
				}

				try
				{
					SBMove(Modulus, 0, TransformedPart, Start, BytesOfObject(TransformedPart) - Start);
				  // Content receives a copy because TransformedPart is resized and reused for the
				  // exponent.
				  Tag.Content = SBBufferUtils.__Global.CloneArray(TransformedPart);

				  Tag = TElASN1CustomTag.op_Implicit(Grp.GetField(Grp.AddField(false)));
				  Tag.TagId = 2;
				  if (Exponent[0] < 128)
				  {
					  SetLength(ref TransformedPart, ExponentSize);
					  Start = 0;
				  }
				  else
				  {
					  SetLength(ref TransformedPart, ExponentSize + 1);
					  TransformedPart[0] = 0;
					  Start = 1;
				  }

				  SBMove(Exponent, 0, TransformedPart, Start, BytesOfObject(TransformedPart) - Start);
				  Tag.Content = SBBufferUtils.__Global.CloneArray(TransformedPart);

				  result = Grp.SaveToBuffer(ref OutBuffer, ref OutSize);
                }
				finally
				{
					// The tag tree is freed whether or not encoding succeeds.
					object tempRefParam = Grp;
					FreeAndNil(ref tempRefParam);
					Grp = (TElASN1ConstrainedTag)tempRefParam;
                }
			}
			finally
			{
				ReleaseArray(ref TransformedPart);
			}
			return result;
		}
	}
}
