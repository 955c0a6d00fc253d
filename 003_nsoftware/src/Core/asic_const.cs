/*
 * Holds integer constants for ASiC containers. These are error codes in one contiguous block,
 * engine and object identifiers from 0x2000 up, and sets of values for signature type and
 * extraction mode.
 */
namespace Core
{
// ASiC specific consants

	public class AsicErrorCodes
	{
		public const int SB_ERROR_ASIC_UNSUPPORTED_LEVEL = 0x01000001;
		public const int SB_ERROR_ASIC_UNSUPPORTED_SIGNATURE_FORM = 0x01000002;
		public const int SB_ERROR_ASIC_UNSUPPORTED_SIGNATURE_TYPE = 0x01000003;
		public const int SB_ERROR_ASIC_UNSUPPORTED_EXTRACTION_MODE = 0x01000004;
		public const int SB_ERROR_ASIC_INPUTFILE_NOT_EXISTS = 0x01000005;
		public const int SB_ERROR_ASIC_OUTPUTFILE_ALREADY_EXISTS = 0x01000006;
		public const int SB_ERROR_ASIC_CONTAINER_SIGNED = 0x01000007;
		public const int SB_ERROR_ASIC_CONTAINER_NOT_SIGNED = 0x01000008;
		/// <summary>
		/// FIRST and LAST bound the eight codes 0x01000001 through 0x01000008 inclusive, the same
		/// form RegisterErrors takes as its FirstError and LastError.
		/// </summary>
		public const int SB_ERROR_ASIC_FIRST = 0x01000001;
		public const int SB_ERROR_ASIC_LAST = 0x01000008;
	}

	public class AsicSaIdentifiers
	{
		public const int SB_SA_ID_ASIC_BASE = 0x2000; /* Start ID for SecureBlackbox ASiC framework */
		public const int SB_SA_ID_ASIC_SIGNER = 0x2001; /* ID of SecureBlackbox ASiC signing engine */
		public const int SB_SA_ID_ASIC_VERIFIER = 0x2002; /* ID of SecureBlackbox ASiC verification engine */
		public const int SB_SA_ID_ASIC_SIGNATURE = 0x2003; /* ID of the ASiC signature object */
	}

	[ClassName("ASiCSignatureType")]
	public class AsicSignatureType
	{
		/// <summary>
		/// The values 0 to 3 are plain ints rather than an enum, so any int can be passed where a
		/// type is expected.
		/// </summary>
		public const int Default = 0;
		public const int Xades = 1;
		public const int Cades = 2;
		public const int Timestamp = 3;
	}

    [ClassName("ASiCExtractionMode")]
	public class AsicExtractionMode
	{
		/// <summary>
		/// The modes run from 0, extract everything, to 3, extract nothing.
		/// </summary>
		public const int ExtractAll = 0;
		public const int ExtractFiles = 1;
		public const int ExtractContainer = 2;
		public const int ExtractNone = 3;
	}

}
