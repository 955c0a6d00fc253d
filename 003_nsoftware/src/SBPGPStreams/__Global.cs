/*
 * Names the PGP signature validity values as bare constants, and defines the state codes that the
 * PGP stream processors step through: envelope, decrypt, encrypt, unenvelope, dearmor, cleartext
 * verify and one-pass verify. It also defines the armor block size and the byte sequences that
 * open a cleartext-signed message and its hash line. Each processor's codes start again at 0, so a
 * state value only has meaning next to the kind of stream that holds it.
 */
using SBConstants;
using SBPGPKeys;
using SBPGPUtils;

namespace SBPGPStreams
{
	public static class __Global
	{
		/// <summary>
		/// These mirror the TSBPGPSignatureValidity members so that code can use the short names.
		/// </summary>
		public const TSBPGPSignatureValidity svValid = TSBPGPSignatureValidity.svValid;
		public const TSBPGPSignatureValidity svCorrupted = TSBPGPSignatureValidity.svCorrupted;
		public const TSBPGPSignatureValidity svUnknownAlgorithm = TSBPGPSignatureValidity.svUnknownAlgorithm;
		public const TSBPGPSignatureValidity svNoKey = TSBPGPSignatureValidity.svNoKey;
		public const TSBPGPSignatureValidity svUnknown = TSBPGPSignatureValidity.svUnknown;
		/// <summary>
		/// At 255 this value lies outside every processor's own range, so it can serve as a shared
		/// end marker.
		/// </summary>
		public const int STATE_STRM_OVER = 255;
		public const int STATE_STRM_START = 0;
		public const int STATE_STRM_ENVELOPE_START = 0;
		public const int STATE_STRM_ENVELOPE_DATA = 1;
		public const int STATE_STRM_DECRYPT_START = 0;
		public const int STATE_STRM_DECRYPT_ESKS = 1;
		public const int STATE_STRM_DECRYPT_DATA = 2;
		public const int STATE_STRM_DECRYPT_DATA_PREFIX = 3;
		public const int STATE_STRM_ENCRYPT_START = 0;
		public const int STATE_STRM_ENCRYPT_DATA = 1;
		public const int STATE_STRM_UNENVELOPE_START = 0;
		public const int STATE_STRM_UNENVELOPE_DATA = 1;
		public const int STATE_STRM_DEARMOR_START = 0;
		public const int STATE_STRM_DEARMOR_HEADERS = 1;
		public const int STATE_STRM_DEARMOR_DATA = 2;
		public const int STATE_STRM_DEARMOR_CRC = 3;
		public const int STATE_STRM_DEARMOR_FOOTER = 4;
		public const int STATE_STRM_CLEARTEXT_VERIFY_START = 0;
		public const int STATE_STRM_CLEARTEXT_VERIFY_HEADER = 1;
		public const int STATE_STRM_CLEARTEXT_VERIFY_DATA = 2;
		public const int STATE_STRM_CLEARTEXT_VERIFY_SIG = 3;
		public const int STATE_STRM_ONEPASS_VERIFY_START = 0;
		public const int STATE_STRM_ONEPASS_VERIFY_CONT = 2;
		public const int STATE_STRM_ONEPASS_VERIFY_SIGPKT = 3;
		public const int SB_PGP_ARMOR_BLOCK_SIZE = 16;
		/// <summary>
		/// The header carries its CRLF line ending. The hash line keeps a trailing space so that
		/// the algorithm name can be appended straight after it.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst HEADER = (SBConstants.TByteArrayConst) "-----BEGIN PGP SIGNED MESSAGE-----\r\n";
		internal static readonly SBConstants.TByteArrayConst HASHLINE = (SBConstants.TByteArrayConst) "Hash: ";
	}
}
