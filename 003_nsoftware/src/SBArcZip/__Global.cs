/*
 * Gathers the archive unit's shared constants and one stream helper in a single base class, so
 * derived classes such as Unit can use them without qualification. Enum members are re-exported as
 * constants. Numeric error codes are built from a facility and a flag. Event, action and
 * entry-relation codes and the English message strings are plain literals. CalculateStreamCRC32
 * reads the bytes remaining in a stream in 64 KiB chunks, folds them into one CRC-32, and can
 * restore the stream position afterwards. Every member is a constant or static, so no instance
 * state is involved.
 */
namespace SBArcZip
{
    public class __Global
    {
        //;Types
        //TSBZipUnixFileType
        public const TSBZipUnixFileType uftNamedPipe = TSBZipUnixFileType.uftNamedPipe;
        public const TSBZipUnixFileType uftCharacterSpecial = TSBZipUnixFileType.uftCharacterSpecial;
        public const TSBZipUnixFileType uftDirectory = TSBZipUnixFileType.uftDirectory;
        public const TSBZipUnixFileType uftBlockSpecial = TSBZipUnixFileType.uftBlockSpecial;
        public const TSBZipUnixFileType uftRegularFile = TSBZipUnixFileType.uftRegularFile;
        public const TSBZipUnixFileType uftSymbolicLink = TSBZipUnixFileType.uftSymbolicLink;
        public const TSBZipUnixFileType uftSocket = TSBZipUnixFileType.uftSocket;
        //TSBZipFilenameOriginPreference
        public const TSBZipFilenameOriginPreference fopHeader = TSBZipFilenameOriginPreference.fopHeader;
        public const TSBZipFilenameOriginPreference fopExtension = TSBZipFilenameOriginPreference.fopExtension;
        public const TSBZipFilenameOriginPreference fopAuto = TSBZipFilenameOriginPreference.fopAuto;

        //; Constants

        //TBlackBoxZipArchive
        public const int ERROR_FACILITY_ZIP = 0x1E000;
        public const int ERROR_ZIP_ERROR_FLAG = 0x800;

        //ExceptionZip
        public const int SB_ZIP_ERROR_BASE = ERROR_ZIP_ERROR_FLAG | ERROR_FACILITY_ZIP;

        /// <summary>
        /// For example, SB_ZIP_ERROR_INTERNAL_ERROR is 0x1E800 + 1 = 0x1E801, and
        /// SB_ZIP_ERROR_INVALID_ENCRYPTED_DATA is 0x1E800 + 32 = 0x1E820.
        /// </summary>
        public const int SB_ZIP_ERROR_INTERNAL_ERROR = SB_ZIP_ERROR_BASE + 1;
        public const int SB_ZIP_ERROR_NO_OUTPUT_STREAM = SB_ZIP_ERROR_BASE + 2;
        public const int SB_ZIP_ERROR_INVALID_PROPERTY_VALUE = SB_ZIP_ERROR_BASE + 3;
        public const int SB_ZIP_ERROR_ENC_METHOD_NOT_SUPPORTED = SB_ZIP_ERROR_BASE + 4;
        public const int SB_ZIP_ERROR_COMP_ALG_NOT_SUPPORTED = SB_ZIP_ERROR_BASE + 5;
        public const int SB_ZIP_ERROR_INVALID_STRUCTURE = SB_ZIP_ERROR_BASE + 6;
        public const int SB_ZIP_ERROR_NO_INPUT = SB_ZIP_ERROR_BASE + 7;
        public const int SB_ZIP_ERROR_INVALID_PATH = SB_ZIP_ERROR_BASE + 8;
        public const int SB_ZIP_ERROR_INVALID_PASSWORD = SB_ZIP_ERROR_BASE + 9;
        public const int SB_ZIP_ERROR_INVALID_RECIPIENT_KEY = SB_ZIP_ERROR_BASE + 10;
        public const int SB_ZIP_ERROR_NO_ENC_INFO = SB_ZIP_ERROR_BASE + 11;
        public const int SB_ZIP_ERROR_NO_DEC_PASSWORD = SB_ZIP_ERROR_BASE + 12;
        public const int SB_ZIP_ERROR_NO_DEC_CERT = SB_ZIP_ERROR_BASE + 13;
        public const int SB_ZIP_ERROR_INV_KEY_SIZE = SB_ZIP_ERROR_BASE + 14;
        public const int SB_ZIP_ERROR_DEC_FAILED = SB_ZIP_ERROR_BASE + 15;
        public const int SB_ZIP_ERROR_INVALID_PARAMS = SB_ZIP_ERROR_BASE + 16;
        public const int SB_ZIP_ERROR_INVALID_ACTION = SB_ZIP_ERROR_BASE + 17;
        public const int SB_ZIP_ERROR_FILE_EXISTS = SB_ZIP_ERROR_BASE + 18;
        public const int SB_ZIP_ERROR_CANT_CREATE_FILE = SB_ZIP_ERROR_BASE + 19;
        public const int SB_ZIP_ERROR_INVALID_MAC = SB_ZIP_ERROR_BASE + 20;
        public const int SB_ZIP_ERROR_NO_SIGNER_CERT = SB_ZIP_ERROR_BASE + 21;
        public const int SB_ZIP_ERROR_INVALID_INDEX = SB_ZIP_ERROR_BASE + 22;
        public const int SB_ZIP_ERROR_DIRECTORY_EXISTS = SB_ZIP_ERROR_BASE + 23;
        public const int SB_ZIP_ERROR_ARCHIVE_NOT_OPENED = SB_ZIP_ERROR_BASE + 24;
        public const int SB_ZIP_ERROR_FILE_ALREADY_IN_ARCHIVE = SB_ZIP_ERROR_BASE + 25;
        public const int SB_ZIP_ERROR_PARENT_NOT_DIRECTORY = SB_ZIP_ERROR_BASE + 26;
        public const int SB_ZIP_ERROR_INVALID_METHOD_SEQUENCE = SB_ZIP_ERROR_BASE + 27;
        public const int SB_ZIP_ERROR_NO_OLD_ENC_IN_FIPS = SB_ZIP_ERROR_BASE + 28;
        public const int SB_ZIP_ERROR_INVALID_PARAMETER = SB_ZIP_ERROR_BASE + 29;
        public const int SB_ZIP_ERROR_CANT_ADD_MIME_ENTRY = SB_ZIP_ERROR_BASE + 30;
        public const int SB_ZIP_ERROR_INVALID_SIGNATURE_DATA = SB_ZIP_ERROR_BASE + 31;
        public const int SB_ZIP_ERROR_INVALID_ENCRYPTED_DATA = SB_ZIP_ERROR_BASE + 32;
        /// <summary>
        /// No constant here uses offsets 33 to 39, so this code jumps to 0x1E800 + 40 = 0x1E828.
        /// </summary>
        public const int SB_ZIP_ERROR_OPERATION_CANCELLED = SB_ZIP_ERROR_BASE + 40;

        //TSBZipArchiveEntryRelation
        public const short aerAdded = 0;
        public const short aerReplaced = 1;
        public const short aerUpdated = 2;
        public const short aerSkipped = 3;

        //TSBZipArchive
        public const ulong ZIP_OFFSET_UNDEFINED = 0xFFFF_FFFF_FFFF_FFFF;

        //Events
        public const int ZIP_EVENT_EXTRACTION_FAILED = 0x1001;
        public const int ZIP_EVENT_CRC_MISMATCH = 0x1002;
        public const int ZIP_EVENT_INVALID_PASSWORD = 0x1003;
        public const int ZIP_EVENT_FILE_ALREADY_EXISTS = 0x1004;
        public const int ZIP_EVENT_CANNOT_CREATE_FILE = 0x1005;
        public const int ZIP_EVENT_DIR_ALREADY_EXISTS = 0x1006;
        public const int ZIP_EVENT_FILE_ALREADY_ADDED = 0x1007;

        /// <summary>
        /// Action codes reuse 0x1001 to 0x1004, the same numbers as the first four events, so a
        /// bare value does not show which set it came from; the context must decide.
        /// </summary>
        public const int ZIP_ACTION_IGNORE = 0x1001;
        public const int ZIP_ACTION_ABORT = 0x1002;
        public const int ZIP_ACTION_RETRY = 0x1003;
        public const int ZIP_ACTION_SKIP = 0x1004;

        /// <summary>
        /// These are plain English message texts, and this class defines no link between them and
        /// the numeric codes.
        /// </summary>
        public const string SInvalidClassOwner = "Invalid class owner";
        public const string SInternalError = "Internal error";
        public const string SNoOutputStream = "No output stream";
        public const string SEncryptionMethodNotSupported = "Encryption method is not supported";
        public const string SCompressionAlgorithmNotSupported = "Compression algorithm is not supported";
        public const string SInvalidLocalFileHeader = "Invalid local file header";
        public const string SInvalidFileDataOffset = "Invalid file data offset";
        public const string SCRCMismatch = "CRC mismatch";
        public const string SUnsupportedCompressionAlgorithm = "Unsupported compression algorithm";
        public const string SNoInputForCompression = "No input for compression";
        public const string SInvalidPath = "Invalid path";
        public const string SInvalidPassword = "Invalid password";
        public const string SInvalidRecipientKey = "Invalid recipient key";
        public const string SNoStrongEncryptionInfoAvailable = "No strong encryption info available";
        public const string SNoPasswordForDecryption = "Decryption failed : no password specified";
        public const string SNoCertificateForDecryption = "Decryption failed : no certificate";
        public const string SInvalidKeySize = "Invalid key size";
        public const string SInvalidEncryptedData = "Invalid encrypted data";
        public const string SDecryptionFailed = "Decryption failed";
        public const string SAuthenticationCodeCheckFailed = "Authentication code check failed";
        public const string SFileAlreadyExists = "File already exists";
        public const string SCannotCreateFile = "Cannot create file";
        public const string SInvalidActionRequested = "Invalid action requested";
        public const string SInvalidPropertyValue = "Invalid property value";
        public const string SInvalidCompressionLevel = "Invalid compression level";
        public const string SInvalidCertificateStorage = "Invalid certificate storage";
        public const string SInvalidCertificateAlgorithm = "Invalid certificate algorithm";
        public const string SInvalidSignatureData = "Invalid signature data";
        public const string SInvalidHashAlgorithm = "Invalid hash algorithm";
        public const string SInvalidEncryptionAlgorithm = "Invalid encryption algorithm";
        public const string SSignerCertificateNotFound = "Signer certificate not found";
        public const string SHashNotCalculated = "Hash not calculated";
        public const string SInvalidIndex = "Invalid index";
        public const string SDirectoryAlreadyExists = "Directory already exists";
        public const string SArchiveNotOpened = "Archive is not opened";
        public const string SFileAlreadyInArchive = "File is already in archive";
        public const string SParentIsNotDirectory = "Parent is not a directory";
        public const string SInvalidMethodSequence = "Invalid method sequence";
        public const string SOldStyleEncryptionIsNotAvailable = "Old-style encryption is not available in FIPS mode";
        public const string SInvalidParameter = "Invalid parameter";
        public const string SCannotAddMimeTypeEntry = "Cannot add mimetype entry : it should be the first item in archive";
        public const string SInvalidDataDescriptor = "Invalid data descriptor";

        /// <summary>
        /// Returns a CRC-32 over the bytes that SBStreams reports as remaining from the current
        /// position. The stream must report Position, and it must support Seek when SeekBack is
        /// true.
        /// </summary>
        internal static uint CalculateStreamCRC32(System.IO.Stream Stream, bool SeekBack)
        {
            uint ResCRC = 0;
            byte[] Buf = null;

            // The position is captured before any read so that SeekBack can return the stream to
            // where the caller left it; without SeekBack, the stream is left past the hashed
            // bytes.
            ulong Pos = (ulong)Stream.Position;
            ulong NumBytes = (ulong)SBStreams.__Global.StreamBytesRemaining(Stream);

            // A single 65536-byte buffer is reused for every chunk; for example, 150000 remaining
            // bytes with full reads give chunks of 65536, 65536 and 18928.
            SBUtils.__Global.SetLength(ref Buf, 65536);

            int count;
            // The CRC starts from all ones; with an empty stream the loop is skipped, and the
            // final XOR yields 0xFFFFFFFF ^ 0xFFFFFFFF = 0.
            ResCRC = 0xFFFFFFFF;
            while (NumBytes > 0)
            {
                // Read may return fewer bytes than requested, so the count actually read drives
                // both the remaining total and the length passed to the CRC.
                count = Stream.Read(Buf, 0, 65536);
                NumBytes -= (uint)count;
                // The running value is passed back in, so each chunk continues one checksum
                // instead of starting a new one.
                ResCRC = SBCRC.__Global.CRC32(Buf, 0, count, ResCRC);
            }
            SBUtils.__Global.ReleaseArray(ref Buf);
            // The final inversion completes the CRC-32 conditioning begun by the all-ones start.
            ResCRC ^= uint.MaxValue;

            // The seek goes to the absolute position saved earlier, so it does not depend on how
            // many reads took place.
            if (SeekBack) Stream.Seek((long)Pos, System.IO.SeekOrigin.Begin);

            return ResCRC;
        }
    }
}
