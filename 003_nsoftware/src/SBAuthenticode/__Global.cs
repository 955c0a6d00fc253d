/*
 * Shared constants and helpers for the Authenticode code. Enum values are re-exported as
 * constants, and error codes are paired with message strings. The digest-algorithm enum is
 * translated to and from numeric algorithm identifiers and OIDs, and statement types are turned
 * into OIDs. A buffer can be hashed in one call, and certificates copied between storages.
 * Initialize registers the error descriptions at most once, guarded by a static flag.
 */
using System;
using SBAuthenticode;

namespace SBAuthenticode 
{
	using SBASN1Tree;
	using SBCustomCertStorage;
	using SBConstants;
	using SBUtils;

	public static partial class __Global
	{
#region Constants

		/// <summary>
		/// Constant aliases for every TSBAuthenticodeDigestAlgorithm member, so callers can name
		/// them without the enum prefix.
		/// </summary>
		public const
			TSBAuthenticodeDigestAlgorithm
			acdUnknown = TSBAuthenticodeDigestAlgorithm.acdUnknown,
			acdMD5 = TSBAuthenticodeDigestAlgorithm.acdMD5,
			acdSHA1 = TSBAuthenticodeDigestAlgorithm.acdSHA1,
			acdSHA224 = TSBAuthenticodeDigestAlgorithm.acdSHA224,
			acdSHA256 = TSBAuthenticodeDigestAlgorithm.acdSHA256,
			acdSHA384 = TSBAuthenticodeDigestAlgorithm.acdSHA384,
			acdSHA512 = TSBAuthenticodeDigestAlgorithm.acdSHA512,
			acdSHA3_224 = TSBAuthenticodeDigestAlgorithm.acdSHA3_224,
			acdSHA3_256 = TSBAuthenticodeDigestAlgorithm.acdSHA3_256,
			acdSHA3_384 = TSBAuthenticodeDigestAlgorithm.acdSHA3_384,
			acdSHA3_512 = TSBAuthenticodeDigestAlgorithm.acdSHA3_512;

		/// <summary>
		/// Constant aliases for the statement-type enum; acsUnknown is the value that
		/// GetStatementTypeOID turns into an empty OID.
		/// </summary>
		public const
			TSBAuthenticodeStatementType
			acsUnknown = TSBAuthenticodeStatementType.acsUnknown,
			acsIndividual = TSBAuthenticodeStatementType.acsIndividual,
			acsCommercial = TSBAuthenticodeStatementType.acsCommercial;

		/// <summary>
		/// Constant aliases for the validity results a signature check can report.
		/// </summary>
		public const
			TSBAuthenticodeValidity
			acvUnknown = TSBAuthenticodeValidity.acvUnknown,
			acvValid = TSBAuthenticodeValidity.acvValid,
			acvInvalid = TSBAuthenticodeValidity.acvInvalid,
			acvCorrupted = TSBAuthenticodeValidity.acvCorrupted,
			acvNoSigner = TSBAuthenticodeValidity.acvNoSigner,
			acvFileChanged = TSBAuthenticodeValidity.acvFileChanged;

		/// <summary>
		/// Constant aliases for the two timestamp kinds.
		/// </summary>
		public const
			TSBAuthenticodeTimestampType
			actLegacy = TSBAuthenticodeTimestampType.actLegacy,
			actTrusted = TSBAuthenticodeTimestampType.actTrusted;

		/// <summary>
		/// 1024 * 1024 = 1048576 bytes, a 1 MiB default buffer.
		/// </summary>
		public const
			int
			DefaultBufferSize = 1024 * 1024;

		/// <summary>
		/// A second set of digest aliases with the shorter "ac" prefix; it has no alias for
		/// acdUnknown.
		/// </summary>
		public const
			TSBAuthenticodeDigestAlgorithm
			acMD5 = TSBAuthenticodeDigestAlgorithm.acdMD5,
			acSHA1 = TSBAuthenticodeDigestAlgorithm.acdSHA1,
			acSHA224 = TSBAuthenticodeDigestAlgorithm.acdSHA224,
			acSHA256 = TSBAuthenticodeDigestAlgorithm.acdSHA256,
			acSHA384 = TSBAuthenticodeDigestAlgorithm.acdSHA384,
			acSHA512 = TSBAuthenticodeDigestAlgorithm.acdSHA512,
			acSHA3_224 = TSBAuthenticodeDigestAlgorithm.acdSHA3_224,
			acSHA3_256 = TSBAuthenticodeDigestAlgorithm.acdSHA3_256,
			acSHA3_384 = TSBAuthenticodeDigestAlgorithm.acdSHA3_384,
			acSHA3_512 = TSBAuthenticodeDigestAlgorithm.acdSHA3_512;

		/// <summary>
		/// acPrivate is another name for acsIndividual, not a separate statement type.
		/// </summary>
		public const
			TSBAuthenticodeStatementType
			acPrivate = TSBAuthenticodeStatementType.acsIndividual,
			acCommercial = TSBAuthenticodeStatementType.acsCommercial;

		/// <summary>
		/// Position i holds the text for code SB_AUTHENTICODE_ERROR_FIRST + i, e.g. index 1 is
		/// "Operation cancelled" for 0x2402; adding a code means appending its text here in the
		/// same order.
		/// </summary>
		internal readonly static string[] ErrorDescriptions = {
			"Invalid argument value",
			"Operation cancelled",
			"File is too small to contain a correct EXE",
			"The file is missing a correct MZ stamp and therefore is not a valid EXE file",
			"The file is missing a correct PE stamp and therefore is not a valid PE file",
			"No authenticode signature",
			"The included Authenticode block cannot be parsed correctly",
			"No PE file is currently open",
			"The authenticode block is not the last block in the executable, removing it is not safe",
			"Cannot change a timestamped signature: remove the timestamp first",
			"Failed to generate a timestamp request",
			"Invalid response from the timestamping server",
			"No pending timestamp; call StartTimestamp method first",
			"PE image data flags are not supported"
		};

		/// <summary>
		/// Codes run from 0x2401 to 0x240E, fourteen values matching the fourteen ErrorDescriptions
		/// entries; FIRST and LAST bound the range passed to RegisterErrors.
		/// </summary>
		public const
			int
			SB_AUTHENTICODE_ERROR_BASE = 0x2400,
			SB_AUTHENTICODE_ERROR_INVALID_ARGUMENT = (SB_AUTHENTICODE_ERROR_BASE + 1),
			SB_AUTHENTICODE_ERROR_CANCELLED = (SB_AUTHENTICODE_ERROR_BASE + 2),
			SB_AUTHENTICODE_ERROR_FILE_TOO_SMALL = (SB_AUTHENTICODE_ERROR_BASE + 3),
			SB_AUTHENTICODE_ERROR_INVALID_EXECUTABLE = (SB_AUTHENTICODE_ERROR_BASE + 4),
			SB_AUTHENTICODE_ERROR_INVALID_PE_FORMAT = (SB_AUTHENTICODE_ERROR_BASE + 5),
			SB_AUTHENTICODE_ERROR_NO_SIGNATURES = (SB_AUTHENTICODE_ERROR_BASE + 6),
			SB_AUTHENTICODE_ERROR_SIGNATURE_CORRUPTED = (SB_AUTHENTICODE_ERROR_BASE + 7),
			SB_AUTHENTICODE_ERROR_FILE_NOT_OPEN = (SB_AUTHENTICODE_ERROR_BASE + 8),
			SB_AUTHENTICODE_ERROR_SIGNATURE_NOT_LAST = (SB_AUTHENTICODE_ERROR_BASE + 9),
			SB_AUTHENTICODE_ERROR_SIGNATURE_TIMESTAMPED = (SB_AUTHENTICODE_ERROR_BASE + 10),
			SB_AUTHENTICODE_ERROR_CANNOT_TIMESTAMP = (SB_AUTHENTICODE_ERROR_BASE + 11),
			SB_AUTHENTICODE_ERROR_INVALID_TIMESTAMP = (SB_AUTHENTICODE_ERROR_BASE + 12),
			SB_AUTHENTICODE_ERROR_NO_PENDING_TIMESTAMP = (SB_AUTHENTICODE_ERROR_BASE + 13),
			SB_AUTHENTICODE_ERROR_SIGNATURE_NOT_SUPPORTED = (SB_AUTHENTICODE_ERROR_BASE + 14),
			SB_AUTHENTICODE_ERROR_FIRST = SB_AUTHENTICODE_ERROR_INVALID_ARGUMENT,
			SB_AUTHENTICODE_ERROR_LAST = SB_AUTHENTICODE_ERROR_SIGNATURE_NOT_SUPPORTED;

		/// <summary>
		/// The same "&lt;&lt;&lt;Obsolete&gt;&gt;&gt;" text in two encodings: the ASCII form is 14
		/// bytes, and the Unicode form puts a zero byte before each character, giving 28 bytes.
		/// </summary>
		internal readonly static TByteArrayConst
			SB_AUTHENTICODE_PE_IMAGE_DATA_UNICODE_STAMP = (TByteArrayConst)"\0<\0<\0<\0O\0b\0s\0o\0l\0e\0t\0e\0>\0>\0>",
			SB_AUTHENTICODE_PE_IMAGE_DATA_ASCII_STAMP = (TByteArrayConst)"<<<Obsolete>>>";

		/// <summary>
		/// Message texts for exceptions; SAuthenticodeInvalidHeaderOffset is a format string taking
		/// the header offset as {0} and the file size as {1}.
		/// </summary>
		public const string
			SAuthenticodeStreamTooSmall = "File is too small to contain a correct EXE",
			SAuthenticodeInvalidEXE = "The file is missing a correct MZ stamp and therefore is not a valid EXE file",
			SAuthenticodeInvalidPE = "The file is missing a correct PE stamp and therefore is not a valid PE file",
			SAuthenticodeInvalidSignatureParameters = "Signature parameters are invalid",
			SAuthenticodeSignatureTooSmall = "Signature section is too small, so it must be corrupted",
			SAuthenticodeInvalidSignatureSize = "Actual signature size differs from the size stored in the signature metadata",
			SAuthenticodeMagicNumberNotFound = "The magic number is missing, the signature must be corrupted",
			SAuthenticodeInvalidContentType = "Invalid authenticode content type",
			SAuthenticodeInvalidSignedData = "Invalid authenticode signed data",
			SAuthenticodeInvalidStructure = "Invalid authenticode signed data structure",
			SAuthenticodeInvalidPEImageDataOID = "Invalid PE image data OID",
			SAuthenticodeInvalidPEImageDataStructure = "Invalid PE image data structure",
			SAuthenticodeInvalidPEImageDataFlags = "PE image data flags are not supported",
			SAuthenticodeInvalidPEImageDataStamp = "Invalid PE image stamp",
			SAuthenticodeInvalidDigest = "Cannot get signed digest",
			SAuthenticodeNoSignatures = "No authenticode signature",
			SAuthenticodeInvalidAlgorithm = "Invalid algorithm or unsupported algorithm",
			SAuthenticodeFileNotOpen = "No PE file is currently open",
			SAuthenticodeSignatureNotLast = "The authenticode block is not the last block in the executable, removing it is not safe",
			SAuthenticodeSignatureTimestamped = "Cannot change a timestamped signature: remove the timestamp first",
			SAuthenticodeUnknownStatement = "Statement types cannot include \"unknown\" values",
			SAuthenticodeNoPrivateKey = "The signing certificate must have its private key available",
			SAuthenticodeNilSigningCertificate = "Signing certificate cannot be null/nil",
			SAuthenticodeCancelled = "Operation cancelled",
			SAuthenticodeInvalidArgument = "Invalid argument value",
			SAuthenticodeCannotTimestamp = "Failed to generate a timestamp request",
			SAuthenticodeInvalidTimestampResponse = "Invalid response from the timestamping server",
			SAuthenticodeNoPendingTimestamp = "No pending timestamp; call StartTimestamp method first",
			SAuthenticodeSignatureCorrupted = "The included Authenticode block cannot be parsed correctly",
			SAuthenticodeUnsupportedRemoteSigningParams = "One or more remote signing parameters are not supported",
			SAuthenticodeInvalidHeaderOffset = "PE header offset {0} is greater then file size {1}";

		internal readonly static TByteArrayConst
			SB_OID_TIMESTAMP_REQUEST = (TByteArrayConst)"";

		public const int
			AuthenticodeTagMark = 0x003456;
#endregion

		/// <summary>
		/// Incremented only by TickCounter, one step per call.
		/// </summary>
		internal static long G_TickCounter = 0;
		/// <summary>
		/// Set by Initialize so that error registration runs once per process.
		/// </summary>
		internal static bool Initialized = false;

		internal static void TickCounter()
		{
			G_TickCounter++;
		}

		/// <summary>
		/// Little-endian packing: 0x12345678 becomes the bytes 78 56 34 12.
		/// </summary>
		internal static byte[] UInt32ToBytes(uint Value)
		{
			byte[] Result = null;

			SBUtils.__Global.SetLength(ref Result, 4);
			Result[0] = (byte)(Value & 0xff);
			Result[1] = (byte)((Value >> 8) & 0xff);
			Result[2] = (byte)((Value >> 16) & 0xff);
			Result[3] = (byte)((Value >> 24) & 0xff);

			return Result;
		}

		/// <summary>
		/// A null or empty buffer skips Update, so the result is the digest of zero bytes; the hash
		/// object is freed in the finally block even when Update or Finish throws.
		/// </summary>
		internal static byte[] HashBuffer(int Algorithm, byte[] Buffer)
		{
			SBHashFunction.TElHashFunction Hash = new SBHashFunction.TElHashFunction(Algorithm, null);

			try
			{
				int BufferLength = Buffer != null ? Buffer.Length : 0;
				if (BufferLength > 0)
					Hash.Update(Buffer, 0, BufferLength);

				return Hash.Finish();
			}
			finally
			{
				System.Object __tempObject0 = Hash;
				SBUtils.__Global.FreeAndNil(ref __tempObject0);
				Hash = (SBHashFunction.TElHashFunction) __tempObject0;
			}
		}

		/// <summary>
		/// The table is indexed by the enum's integer value, so position N must hold the identifier
		/// for the member whose value is N. The int overload of GetAuthenticodeDigestAlgorithm is
		/// its inverse, and the two must be changed together. A value outside 0..10 makes the array
		/// access throw IndexOutOfRangeException.
		/// </summary>
		public static int GetDigestAlgorithm(TSBAuthenticodeDigestAlgorithm Algorithm)
		{
			int[] Algorithms = new int[]
			{
				0xFFFF,
				0x7102,
				0x7101,
				0x7107,
				0x7104,
				0x7105,
				0x7106,
				0x710F,
				0x7112,
				0x7110,
				0x7111
			};

			// acdUnknown reads slot 0 and yields 0xFFFF, which the int overload maps back to
			// acdUnknown through its default case.
			return Algorithms[(int)Algorithm];
		}

		/// <summary>
		/// acdUnknown and any value without a case give an empty array, so callers have to check
		/// the length rather than null.
		/// </summary>
		public static byte[] GetDigestAlgorithmOID(TSBAuthenticodeDigestAlgorithm Algorithm)
		{
			switch (Algorithm)
			{
				case TSBAuthenticodeDigestAlgorithm.acdMD5:
					return (byte[])SBConstants.__Global.SB_OID_MD5;

				case TSBAuthenticodeDigestAlgorithm.acdSHA1:
					return (byte[])SBConstants.__Global.SB_OID_SHA1;

				case TSBAuthenticodeDigestAlgorithm.acdSHA224:
					return (byte[])SBConstants.__Global.SB_OID_SHA224;

				case TSBAuthenticodeDigestAlgorithm.acdSHA256:
					return (byte[])SBConstants.__Global.SB_OID_SHA256;

				case TSBAuthenticodeDigestAlgorithm.acdSHA384:
					return (byte[])SBConstants.__Global.SB_OID_SHA384;

				case TSBAuthenticodeDigestAlgorithm.acdSHA512:
					return (byte[])SBConstants.__Global.SB_OID_SHA512;

				case TSBAuthenticodeDigestAlgorithm.acdSHA3_224:
					return (byte[])SBConstants.__Global.SB_OID_SHA3_224;

				case TSBAuthenticodeDigestAlgorithm.acdSHA3_256:
					return (byte[])SBConstants.__Global.SB_OID_SHA3_256;

				case TSBAuthenticodeDigestAlgorithm.acdSHA3_384:
					return (byte[])SBConstants.__Global.SB_OID_SHA3_384;

				case TSBAuthenticodeDigestAlgorithm.acdSHA3_512:
					return (byte[])SBConstants.__Global.SB_OID_SHA3_512;

				default:
					return SBUtils.__Global.EmptyArray();
			}
		}

		/// <summary>
		/// Reverses the GetDigestAlgorithm table, e.g. 0x7104 gives acdSHA256; any identifier not
		/// listed, including 0xFFFF, gives acdUnknown.
		/// </summary>
		public static TSBAuthenticodeDigestAlgorithm GetAuthenticodeDigestAlgorithm(int Algorithm)
		{
			switch (Algorithm)
			{
				case 0x7101:
					return TSBAuthenticodeDigestAlgorithm.acdSHA1;

				case 0x7102:
					return TSBAuthenticodeDigestAlgorithm.acdMD5;

				case 0x7107:
					return TSBAuthenticodeDigestAlgorithm.acdSHA224;

				case 0x7104:
					return TSBAuthenticodeDigestAlgorithm.acdSHA256;

				case 0x7105:
					return TSBAuthenticodeDigestAlgorithm.acdSHA384;

				case 0x7106:
					return TSBAuthenticodeDigestAlgorithm.acdSHA512;

				case 0x710F:
					return TSBAuthenticodeDigestAlgorithm.acdSHA3_224;

				case 0x7112:
					return TSBAuthenticodeDigestAlgorithm.acdSHA3_256;

				case 0x7110:
					return TSBAuthenticodeDigestAlgorithm.acdSHA3_384;

				case 0x7111:
					return TSBAuthenticodeDigestAlgorithm.acdSHA3_512;


				default:
					return TSBAuthenticodeDigestAlgorithm.acdUnknown;
			}
		}

		/// <summary>
		/// The OID is compared by content against each known digest OID in turn, and the first
		/// match wins; an OID that matches none of them yields acdUnknown.
		/// </summary>
		public static TSBAuthenticodeDigestAlgorithm GetAuthenticodeDigestAlgorithm(byte[] OID)
		{
			if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD5))
				return TSBAuthenticodeDigestAlgorithm.acdMD5;
			else
			{
				if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1))
					return TSBAuthenticodeDigestAlgorithm.acdSHA1;
				else
				{
					if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA224))
						return TSBAuthenticodeDigestAlgorithm.acdSHA224;
					else
					{
						if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA256))
							return TSBAuthenticodeDigestAlgorithm.acdSHA256;
						else
						{
							if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA384))
								return TSBAuthenticodeDigestAlgorithm.acdSHA384;
							else
							{
								if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA512))
									return TSBAuthenticodeDigestAlgorithm.acdSHA512;
								else
								{
									if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_224))
										return TSBAuthenticodeDigestAlgorithm.acdSHA3_224;
									else
									{
										if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_256))
											return TSBAuthenticodeDigestAlgorithm.acdSHA3_256;
										else
										{
											if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_384))
												return TSBAuthenticodeDigestAlgorithm.acdSHA3_384;
											else
											{
												if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_512))
													return TSBAuthenticodeDigestAlgorithm.acdSHA3_512;
												else
													return TSBAuthenticodeDigestAlgorithm.acdUnknown;
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Goes through the numeric identifier from GetDigestAlgorithm, so it has the same index
		/// bounds as that table.
		/// </summary>
		public static string GetAuthenticodeDigestAlgorithmName(TSBAuthenticodeDigestAlgorithm Algorithm)
		{
			int Alg = GetDigestAlgorithm(Algorithm);

			return SBConstants.__Global.GetAlgorithmNameByAlgorithm(Alg);
		}

		/// <summary>
		/// Only individual and commercial statements have an OID; acsUnknown and anything else give
		/// an empty array.
		/// </summary>
		internal static byte[] GetStatementTypeOID(TSBAuthenticodeStatementType StatementType)
		{
			switch (StatementType)
			{
				case TSBAuthenticodeStatementType.acsIndividual:
					return SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_SPC_INDIVIDUAL_SP_KEY_PURPOSE);

				case TSBAuthenticodeStatementType.acsCommercial:
					return SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_SPC_COMMERCIAL_SP_KEY_PURPOSE);

				default:
					return SBUtils.__Global.EmptyArray();
			}
		}

		/// <summary>
		/// If either storage is null, nothing is copied; an empty source runs the loop zero times,
		/// since Count - 1 is -1.
		/// </summary>
		internal static void CopyCertificates(TElCustomCertStorage FromStorage, TElCustomCertStorage ToStorage)
		{
			if (FromStorage == null || ToStorage == null)
				return;

			for (int i = 0; i <= FromStorage.Count - 1; i++)
				ToStorage.Add(FromStorage[i], true);
		}

		/// <summary>
		/// The flag is set before InternalInitialize runs, so a nested or repeated call does not
		/// register the errors twice; if registration throws, the flag stays true and it is not
		/// retried.
		/// </summary>
		public static void Initialize()
		{
			if (!Initialized)
			{
				Initialized = true;
				InternalInitialize();
			}
		}

		/// <summary>
		/// Hands the whole description table and the 0x2401..0x240E range to the shared error
		/// registry in one call.
		/// </summary>
		public static void RegisterErrors()
		{
			SBErrors.__Global.RegisterErrors(ErrorDescriptions, SB_AUTHENTICODE_ERROR_FIRST, SB_AUTHENTICODE_ERROR_LAST);
		}

		/// <summary>
		/// Registering errors is the only start-up step this module performs.
		/// </summary>
		internal static void InternalInitialize()
		{
			RegisterErrors();
		}

		internal static void InternalFinalize()
		{
		}
	}
}
