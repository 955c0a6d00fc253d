/*
 * Declares the numeric error codes, their text descriptions and several signature option values
 * for the SBOffice code, and registers the descriptions with SBErrors. The codes fall into five
 * groups spaced 256 apart. Each group starts just above its base and is split into one or more
 * FIRST/LAST ranges, and each range is paired with a description array of the same length and
 * order. Initialize runs the registration only on its first call, guarded by the Initialized flag.
 * RegisterErrors can also be called directly, and then it repeats the registration each time. Any
 * new code must get its text at the matching array position and a moved LAST bound, because
 * SBErrors receives only the array and the range's first and last code.
 */
using System;

namespace SBOfficeConstants {
/// <summary>
/// All members are constants or static, so the class is used without creating an instance.
/// </summary>
public class __Global {
    /// <summary>
    /// Root of the numbering. Each group base is this value plus a multiple of 256: security +256 =
    /// 733440, package +512 = 733696, binary core +768 = 733952 and XML core +1024 = 734208. Every
    /// code of a group lies above its own base and below the next one.
    /// </summary>
    public const int SB_OFFICE_ERROR_BASE = 733184;
    public const int SB_OFFICE_ERROR_SECURITY_BASE = 733440;
    public const int SB_OFFICE_ERROR_PACKAGE_BASE = 733696;
    public const int SB_OFFICE_ERROR_BINARY_CORE_BASE = 733952;
    public const int SB_OFFICE_ERROR_XML_CORE_BASE = 734208;
    /// <summary>
    /// General codes start at base plus 1, so 733184 + 1 = 733185 is the internal error, and they
    /// run up to 733187.
    /// </summary>
    public const int SB_OFFICE_ERROR_INTERNAL_ERROR = 733185;
    public const int SB_OFFICE_ERROR_NOT_IMPLEMENTED = 733186;
    public const int SB_OFFICE_ERROR_INDEX_OUT_OF_BOUNDS = 733187;
    /// <summary>
    /// Bounds of the first general range: 733187 − 733185 + 1 = 3 codes, matching the three entries
    /// of OfficeErrorDescriptions1.
    /// </summary>
    public const int SB_OFFICE1_ERROR_FIRST = 733185;
    public const int SB_OFFICE1_ERROR_LAST = 733187;
    /// <summary>
    /// The second general range starts at 733195, which leaves 733188 to 733194 with no constant
    /// and no description.
    /// </summary>
    public const int SB_OFFICE_ERROR_DOCUMENT_NOT_OPENED = 733195;
    public const int SB_OFFICE_ERROR_DOCUMENT_NOT_ENCRYPTED = 733196;
    public const int SB_OFFICE_ERROR_DOCUMENT_FORMAT_UNSUPPORTED_OPERATION = 733197;
    public const int SB_OFFICE_ERROR_SECURITY_HANDLER_ALREADY_REGISTERED = 733198;
    public const int SB_OFFICE_ERROR_INVALID_DOCUMENT_FORMAT = 733199;
    public const int SB_OFFICE_ERROR_INVALID_DOCUMENT_TYPE = 733200;
    public const int SB_OFFICE_ERROR_INVALID_SIGNATURE_HANDLER = 733201;
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTION_HANDLER = 733202;
    public const int SB_OFFICE_ERROR_ENCRYPTION_HANDLER_CHANGE_FAILED = 733203;
    public const int SB_OFFICE_ERROR_SIGNATURE_CALCULATED_CANT_ATTACH = 733204;
    public const int SB_OFFICE_ERROR_SIGNATURE_HANDLER_NOT_ATTACHED = 733205;
    public const int SB_OFFICE_ERROR_CANT_ATTACH_SIGNATURE = 733206;
    public const int SB_OFFICE_ERROR_SIGNATURE_CALCULATED_CANT_DETACH = 733207;
    public const int SB_OFFICE_ERROR_SHARED_WORKBOOK_CANT_SIGN = 733208;
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTION_STREAM = 733209;
    public const int SB_OFFICE_ERROR_INVALID_USER_EDIT_ATOM = 733210;
    public const int SB_OFFICE_ERROR_INVALID_PERSIST_DIRECTORY_ATOM = 733211;
    public const int SB_OFFICE_ERROR_ENCRYPTED_PACKAGE_ENTRY_NOT_FOUND = 733212;
    public const int SB_OFFICE_ERROR_ENCRYPTION_HANDLER_CANT_ENCRYPT_DOCUMENT = 733213;
    public const int SB_OFFICE_ERROR_WORKBOOK_BOF_RECORD_NOT_FOUND = 733214;
    public const int SB_OFFICE_ERROR_ENCRYPTION_FAILED_DOCUMENT_ENCRYPTED = 733215;
    public const int SB_OFFICE_ERROR_ENCRYPTION_FAILED_DOCUMENT_SIGNED = 733216;
    public const int SB_OFFICE_ERROR_INVALID_ART_BSTORE_CONTAINER_FILE_BLOCK = 733217;
    public const int SB_OFFICE_ERROR_UNSUPPORTED_ART_BSTORE_CONTAINER_FILE_BLOCK = 733218;
    public const int SB_OFFICE_ERROR_DATA_SPACES_VERSION_ENTRY_NOT_FOUND = 733219;
    public const int SB_OFFICE_ERROR_DATA_SPACE_MAP_ENTRY_NOT_FOUND = 733220;
    public const int SB_OFFICE_ERROR_DATA_SPACE_INFO_ENTRY_NOT_FOUND = 733221;
    public const int SB_OFFICE_ERROR_DATA_SPACES_TRANSFORM_INFO_ENTRY_NOT_FOUND = 733222;
    public const int SB_OFFICE_ERROR_STRONG_ENCRYPTION_DATA_SPACE_ENTRY_NOT_FOUND = 733223;
    public const int SB_OFFICE_ERROR_DATA_SPACES_STRONG_ENCRYPTION_TRANSFORM_NOT_FOUND = 733224;
    public const int SB_OFFICE_ERROR_DATA_SPACES_STRONG_ENCRYPTION_TRANSFORM_PRIMARY_NOT_FOUND = 733225;
    public const int SB_OFFICE_ERROR_INVALID_DATA_SPACE_DEFINITION_TRANSFORM_REFERENCE_ENTRY = 733226;
    public const int SB_OFFICE_ERROR_INVALID_TRANSFORM_INFO_HEADER = 733227;
    public const int SB_OFFICE_ERROR_ENCRYPTION_INFO_ENTRY_NOT_FOUND = 733228;
    public const int SB_OFFICE_ERROR_INVALID_CURRENT_USER_STREAM_SIZE = 733229;
    public const int SB_OFFICE_ERROR_CORRUPTED_PACKAGE_SIGNATURE = 733230;
    public const int SB_OFFICE_ERROR_ORIGIN_PART_NOT_FOUND = 733231;
    public const int SB_OFFICE_ERROR_DATA_READ_FAILED = 733232;
    public const int SB_OFFICE_ERROR_FIXED_DOCUMENT_PART_NOT_FOUND = 733233;
    public const int SB_OFFICE_ERROR_FIXED_DOCUMENT_SEQUENCE_PART_NOT_FOUND = 733234;
    public const int SB_OFFICE_ERROR_INVALID_SIGNATURE_DEFINITION_PART = 733235;
    public const int SB_OFFICE_ERROR_NO_SIGNATURE_DEFINITION = 733236;
    public const int SB_OFFICE_ERROR_INVALID_PARAM_VALUE = 733237;
    public const int SB_OFFICE_ERROR_NO_OFFICE_DOCUMENT_PART = 733238;
    public const int SB_OFFICE_ERROR_CALC_PROPS_FAILED_SIGNED_SPREADSHEET = 733239;
    /// <summary>
    /// Bounds of the second general range: 733239 − 733195 + 1 = 45 codes, one for each entry of
    /// OfficeErrorDescriptions2, in the same order as the constants above.
    /// </summary>
    public const int SB_OFFICE2_ERROR_FIRST = 733195;
    public const int SB_OFFICE2_ERROR_LAST = 733239;
    /// <summary>
    /// Security codes start at SB_OFFICE_ERROR_SECURITY_BASE plus 1 (733440 + 1 = 733441).
    /// </summary>
    public const int SB_OFFICE_ERROR_UNSUPPORTED_ALGORITHM = 733441;
    public const int SB_OFFICE_ERROR_UNSUPPORTED_DIGEST_ALGORITHM = 733442;
    public const int SB_OFFICE_ERROR_INVALID_CIPHER_MODE = 733443;
    public const int SB_OFFICE_ERROR_INVALID_PASSWORD = 733444;
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTED_PACKAGE_STREAM_SIZE_VALUE = 733445;
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTION_HEADER_FLAGS = 733446;
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTION_ALGORITHM = 733447;
    public const int SB_OFFICE_ERROR_INVALID_DIGEST_ALGORITHM = 733448;
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTION_ALGORITHM_KEY_SIZE = 733449;
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTION_VERIFIER_SALT_SIZE = 733450;
    public const int SB_OFFICE_ERROR_INVALID_SALT_SIZE = 733451;
    public const int SB_OFFICE_ERROR_INVALID_BLOCK_SIZE = 733452;
    public const int SB_OFFICE_ERROR_INVALID_HASH_SIZE = 733453;
    public const int SB_OFFICE_ERROR_INVALID_SPIN_COUNT = 733454;
    public const int SB_OFFICE_ERROR_INVALID_HMAC_KEY_SIZE = 733455;
    public const int SB_OFFICE_ERROR_INVALID_CHECKSUM = 733456;
    public const int SB_OFFICE_ERROR_INVALID_FILE_ENTRY_SIZE_VALUE = 733457;
    public const int SB_OFFICE_ERROR_INVALID_VERIFIER_HASH_SIZE = 733458;
    public const int SB_OFFICE_ERROR_INVALID_KEY_LENGTH = 733459;
    public const int SB_OFFICE_ERROR_INSUFFICIENT_DATA = 733460;
    public const int SB_OFFICE_ERROR_ENCRYPTED_PACKAGE_DATA_SIZE_READ_FAILED = 733461;
    public const int SB_OFFICE_ERROR_ENCRYPTED_PACKAGE_DATA_SIZE_WRITE_FAILED = 733462;
    public const int SB_OFFICE_ERROR_CANT_MODIFY_ENCRYPTION_HANDLER_PROPERTIES = 733463;
    public const int SB_OFFICE_ERROR_CANT_MODIFY_SIGNATURE_PROPERTIES = 733464;
    public const int SB_OFFICE_ERROR_CANT_MODIFY_KEY_ENCRYPTORS = 733465;
    public const int SB_OFFICE_ERROR_PASSWORD_TOO_SHORT = 733466;
    public const int SB_OFFICE_ERROR_PASSWORD_TOO_LONG = 733467;
    public const int SB_OFFICE_ERROR_DATA_INTEGRITY_ERROR = 733468;
    public const int SB_OFFICE_ERROR_FILE_ENTRY_NOT_ENCRYPTED = 733469;
    public const int SB_OFFICE_ERROR_UNSUPPORTED_AUTO_INCREMENT_PARAMETER_VALUE = 733470;
    public const int SB_OFFICE_ERROR_NO_CERTIFICATE = 733471;
    public const int SB_OFFICE_ERROR_NO_KEY_DATA = 733472;
    public const int SB_OFFICE_ERROR_SIGNATURE_CALCULATED_CANT_SIGN = 733473;
    public const int SB_OFFICE_ERROR_PROTECTED_DOCUMENT_SIGN_UNSUPPORTED = 733474;
    public const int SB_OFFICE_ERROR_SIGNATURE_NOT_CALCULATED_CANT_VALIDATE = 733475;
    public const int SB_OFFICE_ERROR_NOTHING_TO_SIGN = 733476;
    public const int SB_OFFICE_ERROR_PACKAGE_OBJECT_ELEMENT_NOT_FOUND = 733477;
    public const int SB_OFFICE_ERROR_INVALID_PACKAGE_OBJECT_ELEMENT = 733478;
    public const int SB_OFFICE_ERROR_INVALID_PACKAGE_PART_CONTENT_TYPE = 733479;
    public const int SB_OFFICE_ERROR_INVALID_TRANSFORM_IN_PACKAGE_MANIFEST_ELEMENT = 733480;
    /// <summary>
    /// No constant is declared for 733481, so this code follows 733480 by one gap.
    /// OfficeSecurityErrorDescriptions1 still holds an entry at that position, which keeps this
    /// text aligned with 733482.
    /// </summary>
    public const int SB_OFFICE_ERROR_UNSUPPORTED_CANONICALIZATION_METHOD = 733482;
    public const int SB_OFFICE_ERROR_NO_PACKAGE_PART = 733483;
    public const int SB_OFFICE_ERROR_NO_RELATIONSHIPS = 733484;
    public const int SB_OFFICE_ERROR_NO_SIGNED_PART = 733485;
    public const int SB_OFFICE_ERROR_NO_SIGNED_ENTRY = 733486;
    public const int SB_OFFICE_ERROR_SIGNED_PART_NOT_ATTACHED = 733487;
    public const int SB_OFFICE_ERROR_PACKAGE_PART_NOT_FOUND = 733488;
    public const int SB_OFFICE_ERROR_PACKAGE_ENTRY_NOT_FOUND = 733489;
    public const int SB_OFFICE_ERROR_CANT_MODIFY_SIGNED_PARTS = 733490;
    public const int SB_OFFICE_ERROR_CANT_MODIFY_SIGNED_ENTRIES = 733491;
    public const int SB_OFFICE_ERROR_SIGNED_RELATIONSHIP_PART_EXISTS = 733492;
    public const int SB_OFFICE_ERROR_SIGNED_PART_EXISTS = 733493;
    public const int SB_OFFICE_ERROR_SIGNED_ENTRY_EXISTS = 733494;
    public const int SB_OFFICE_ERROR_SIGNATURE_CALCULATED_CANT_EMBED_CERTIFICATE = 733495;
    /// <summary>
    /// Bounds of the first security range: 733495 − 733441 + 1 = 55 positions, including the
    /// unnamed 733481, matching the 55 entries of OfficeSecurityErrorDescriptions1.
    /// </summary>
    public const int SB_OFFICE_SECURITY1_ERROR_FIRST = 733441;
    public const int SB_OFFICE_SECURITY1_ERROR_LAST = 733495;
    /// <summary>
    /// The second security range begins at 733510, so 733496 to 733509 are unassigned.
    /// </summary>
    public const int SB_OFFICE_ERROR_CANT_COMPLETE_ASYNC_SIGN_NO_SIGNATURE = 733510;
    public const int SB_OFFICE_ERROR_ASYNC_STATE_CERTIFICATE_LOAD_FAILED = 733511;
    public const int SB_OFFICE_ERROR_BAD_ASYNC_STATE = 733512;
    /// <summary>
    /// Three codes, 733510 to 733512, matching the three entries of
    /// OfficeSecurityErrorDescriptions2.
    /// </summary>
    public const int SB_OFFICE_SECURITY2_ERROR_FIRST = 733510;
    public const int SB_OFFICE_SECURITY2_ERROR_LAST = 733512;
    /// <summary>
    /// Package codes start at SB_OFFICE_ERROR_PACKAGE_BASE plus 1 (733696 + 1 = 733697).
    /// </summary>
    public const int SB_OFFICE_ERROR_PART_CREATE_FAILED_EXISTS = 733697;
    public const int SB_OFFICE_ERROR_PART_CREATE_FAILED_READONLY = 733698;
    public const int SB_OFFICE_ERROR_PART_DELETE_FAILED_READONLY = 733699;
    public const int SB_OFFICE_ERROR_PART_STREAM_CREATE_FAILED_READONLY = 733700;
    public const int SB_OFFICE_ERROR_PART_STREAM_DELETE_FAILED_READONLY = 733701;
    public const int SB_OFFICE_ERROR_PACKAGE_DIRECTORY_NOT_EXISTS = 733702;
    public const int SB_OFFICE_ERROR_CONTENT_TYPES_STREAM_NOT_FOUND = 733703;
    public const int SB_OFFICE_ERROR_MANIFEST_STREAM_NOT_FOUND = 733704;
    public const int SB_OFFICE_ERROR_MIMETYPE_STREAM_NOT_FOUND = 733705;
    public const int SB_OFFICE_ERROR_STREAM_OPEN_FOR_WRITING_FAILED = 733706;
    public const int SB_OFFICE_ERROR_STREAM_EXISTS = 733707;
    public const int SB_OFFICE_ERROR_DUPLICATE_PART = 733708;
    public const int SB_OFFICE_ERROR_INTERLEAVED_PART_STREAM_GET_FAILED = 733709;
    /// <summary>
    /// 733709 − 733697 + 1 = 13 codes, matching the 13 entries of OfficePackageErrorDescriptions.
    /// </summary>
    public const int SB_OFFICE_PACKAGE_ERROR_FIRST = 733697;
    public const int SB_OFFICE_PACKAGE_ERROR_LAST = 733709;
    /// <summary>
    /// Binary core codes start at 733952 + 1 = 733953.
    /// </summary>
    public const int SB_OFFICE_ERROR_OUTPUT_BUFFER_TOO_SMALL = 733953;
    public const int SB_OFFICE_ERROR_VALUE_READ_FAILED = 733954;
    public const int SB_OFFICE_ERROR_VALUE_WRITE_FAILED = 733955;
    public const int SB_OFFICE_ERROR_NO_STREAM_PARAMETER = 733956;
    public const int SB_OFFICE_ERROR_INVALID_RESERVED_VALUE = 733957;
    public const int SB_OFFICE_ERROR_INVALID_DATA_SPACES_FEATURE_IDENTIFIER = 733958;
    public const int SB_OFFICE_ERROR_INVALID_DATA_SPACES_READER_VERSION = 733959;
    public const int SB_OFFICE_ERROR_INVALID_DATA_SPACE_MAP_HEADER_LENGTH = 733960;
    public const int SB_OFFICE_ERROR_INVALID_DATA_SPACE_MAP_ENTRY_LENGTH = 733961;
    public const int SB_OFFICE_ERROR_INVALID_DATA_SPACE_DEFINITION_HEADER_LENGTH = 733962;
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTION_HEADER_SIZE_EXTRA = 733963;
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTION_HEADER_LENGTH = 733964;
    public const int SB_OFFICE_ERROR_INVALID_BIN_ENCRYPTION_VERIFIER_SALT_SIZE = 733965;
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTED_STREAM_NAME_LENGTH = 733966;
    public const int SB_OFFICE_ERROR_INVALID_CERTIFICATE_INFO_SIZE = 733967;
    public const int SB_OFFICE_ERROR_INVALID_CERTIFICATE_INFO_VERSION = 733968;
    public const int SB_OFFICE_ERROR_INVALID_CERTIFICATE_INFO_SIGNER_NAME_LENGTH = 733969;
    public const int SB_OFFICE_ERROR_INVALID_CERTIFICATE_INFO_ISSUER_NAME_LENGTH = 733970;
    public const int SB_OFFICE_ERROR_INVALID_DOC_SIG_SERIALIZED_CERT_STORE_VERSION = 733971;
    public const int SB_OFFICE_ERROR_INVALID_DOC_SIG_SERIALIZED_CERT_STORE_FILE_TYPE = 733972;
    public const int SB_OFFICE_ERROR_INVALID_INTERMEDIATE_CERTIFICATES_STORE_SIZE = 733973;
    public const int SB_OFFICE_ERROR_INVALID_END_ELEMENT_MARKER_ENTRY = 733974;
    public const int SB_OFFICE_ERROR_INVALID_PERSIST_DIRECTORY_ENTRY = 733975;
    public const int SB_OFFICE_ERROR_INVALID_RECORD_SIZE = 733976;
    /// <summary>
    /// 733976 − 733953 + 1 = 24 codes, matching OfficeBinaryCoreErrorDescriptions entry for entry.
    /// </summary>
    public const int SB_OFFICE_BINARY_CORE_ERROR_FIRST = 733953;
    public const int SB_OFFICE_BINARY_CORE_ERROR_LAST = 733976;
    /// <summary>
    /// XML core codes start at 734208 + 1 = 734209.
    /// </summary>
    public const int SB_OFFICE_ERROR_INVALID_LOGICAL_ITEM_SUFFIX_NAME = 734209;
    public const int SB_OFFICE_ERROR_INVALID_XML_ELEMENT = 734210;
    public const int SB_OFFICE_ERROR_NO_XML_ELEMENT_PARAMETER = 734211;
    public const int SB_OFFICE_ERROR_NO_XML_DOCUMENT_PARAMETER = 734212;
    public const int SB_OFFICE_ERROR_INVALID_KEY_ENCRYPTOR_XML_ELEMENT = 734213;
    public const int SB_OFFICE_ERROR_SIGNATURE_INFO_V1_NO_REQUIRED_ELEMENT = 734214;
    public const int SB_OFFICE_ERROR_NEGATIVE_INTEGER = 734215;
    public const int SB_OFFICE_ERROR_VERSION_STRING_TOO_LONG = 734216;
    public const int SB_OFFICE_ERROR_SIGNATURE_COMMENTS_STRING_TOO_LONG = 734217;
    public const int SB_OFFICE_ERROR_SIGNATURE_PROVIDER_URL_STRING_TOO_LONG = 734218;
    public const int SB_OFFICE_ERROR_SIGNATURE_TEXT_STRING_TOO_LONG = 734219;
    /// <summary>
    /// 734219 − 734209 + 1 = 11 codes, matching the 11 entries of OfficeXmlCoreErrorDescriptions.
    /// </summary>
    public const int SB_OFFICE_XML_CORE_ERROR_FIRST = 734209;
    public const int SB_OFFICE_XML_CORE_ERROR_LAST = 734219;
    /// <summary>
    /// Signature provider detail values. Zero sets no bit, and each other value is a distinct power
    /// of two, so OR-ed combinations never overlap. For example, 2 | 8 = 10 holds exactly the
    /// INVISIBLE and APPLICATION_UI bits.
    /// </summary>
    public const int SB_OFFICE_SIGNATURE_PROVIDER_DETAILS_NO_RESTRICTION = 0;
    public const int SB_OFFICE_SIGNATURE_PROVIDER_DETAILS_UI = 1;
    public const int SB_OFFICE_SIGNATURE_PROVIDER_DETAILS_INVISIBLE = 2;
    public const int SB_OFFICE_SIGNATURE_PROVIDER_DETAILS_VISIBLE = 4;
    public const int SB_OFFICE_SIGNATURE_PROVIDER_DETAILS_APPLICATION_UI = 8;
    public const int SB_OFFICE_SIGNATURE_PROVIDER_DETAILS_APPLICATION_STAMP_UI = 16;
    /// <summary>
    /// Provider identifiers are kept as brace-wrapped GUID text rather than as Guid values.
    /// </summary>
    public const string SB_OFFICE_SIGNATURE_PROVIDER_ID_DEFAULT = "{00000000-0000-0000-0000-000000000000}";
    public const string SB_OFFICE_SIGNATURE_PROVIDER_ID_EAST_ASIAN = "{000CD6A4-0000-0000-C000-000000000046}";
    /// <summary>
    /// The two signature type values are 1 and 2, unlike the detail values above, which define zero
    /// as a meaningful setting.
    /// </summary>
    public const int SB_OFFICE_SIGNATURE_TYPE_NO_PRINT = 1;
    public const int SB_OFFICE_SIGNATURE_TYPE_PRINT = 2;
    /// <summary>
    /// URN-form text identifiers for the two binary signature handler types, CryptoAPI and XML,
    /// declared as string constants like the provider IDs.
    /// </summary>
    public const string SB_OFFICE_BINARY_SIGNATURE_HANDLER_TYPE_CRYPTOAPI = "urn:schemas-mivazo-com:signatures";
    public const string SB_OFFICE_BINARY_SIGNATURE_HANDLER_TYPE_XML = "urn:schemas-mivazo-com:xmlsignatures";

    /// <summary>
    /// Each description array lines up with its range: entry i sits at the position of code FIRST +
    /// i. For example, index 2 here is 733185 + 2 = 733187, SB_OFFICE_ERROR_INDEX_OUT_OF_BOUNDS.
    /// Reordering or dropping an entry shifts every later text onto the wrong code.
    /// </summary>
    internal static readonly String[] OfficeErrorDescriptions1 =  { "Internal error", "Not implemented", "Index out of bounds" };
    /// <summary>
    /// Entry 0 lines up with 733195 and entry 44 with 733239. The unused codes 733188 to 733194 lie
    /// outside both general ranges, so no array covers them.
    /// </summary>
    internal static readonly String[] OfficeErrorDescriptions2 =  { "Document is not opened", "Document is not encrypted", "Operation is not supported for this document format", "Security handler already registered", "Invalid document format", "Invalid document type", "Invalid signature handler", "Invalid encryption handler", "Cannot change encryption handler", "Cannot attach (signature already calculated)", "The signature handler is not attached to a document", "Cannot attach (signature already attached)", "Cannot detach (signature already calculated)", "Cannot sign shared workbook", "Invalid encryption stream", "Invalid UserEditAtom", "Invalid PersistDirectoryAtom", "EncryptedPackage stream entry not found", "Cannot encrypt document using this encryption handler", "Workbook BOF record not found", "Cannot encrypt encrypted document", "Cannot encrypt signed document", "Invalid OfficeArtBStoreContainerFileBlock", "Unsupported OfficeArtBStoreContainerFileBlock", "DataSpaces\\Version stream entry not found", "DataSpaceMap stream entry not found", "DataSpaceInfo storage entry not found", "DataSpaces\\TransformInfo storage entry not found", "StrongEncryptionDataSpace stream entry not found", "DataSpaces\\TransformInfo\\StrongEncryptionTransform storage entry not found", "DataSpaces\\TransformInfo\\StrongEncryptionTransform\\Primary stream entry not found", "Invalid DataSpaceDefinition TransformReference entry", "Invalid TransformInfoHeader", "EncryptionInfo stream entry not found", "Invalid Current User stream size", "Package signature corrupted", "Digital Signature Origin part not found", "Failed to read data", "Fixed Document part not found", "Fixed Document Sequence part not found", "Invalid Signature Definitions part", "No signature definition available", "Invalid parameter value", "No office document part", "Cannot modify calculation properties for signed spreadsheet" };
    /// <summary>
    /// Index 40 is the position of 733481, which has no constant. The canonicalization text at
    /// index 41 lines up with 733441 + 41 = 733482, and removing index 40 would move every later
    /// description onto the code before it.
    /// </summary>
    internal static readonly String[] OfficeSecurityErrorDescriptions1 =  { "Unsupported algorithm", "Unsupported hash algorithm", "Invalid cipher mode", "Invalid password", "Invalid EncryptedPackage stream size value", "Invalid EncryptionHeader flags", "Invalid encryption algorithm", "Invalid hash algorithm", "Invalid encryption algorithm key size", "Invalid EncryptionVerifier salt size", "Invalid salt size", "Invalid block size", "Invalid hash size", "Invalid spin count", "Invalid HMAC key size", "Invalid checksum", "Invalid file entry size value", "Invalid verifier hash size", "Invalid key length", "Insufficient data", "Failed to read data size from EncryptedPackage", "Failed to write data size to EncryptedPackage", "Cannot modify encryption handler properties (document already encrypted)", "Cannot modify signature properties (signature already calculated)", "Cannot modify key encryptors (document already encrypted)", "Password is too short", "Password is too long", "Data integrity error", "File entry is not encrypted", "Unsupported auto increment parameter value", "No certificate", "No key data", "Cannot sign (signature already calculated)", "Cannot sign protected document", "Cannot validate (signature is not calculated)", "Nothing to sign", "The package-specific Object element not found", "Invalid package-specific Object element", "Invalid package part content type", "Invalid transform in package-specific Manifest element", "", "Unsupported canonicalization method", "No package part available", "No relationships", "No signed part available", "No signed entry available", "The signed part is not attached to a signature handler", "Package part not found", "Package entry not found", "Cannot modify signed parts (signature already calculated)", "Cannot modify signed entries (signature already calculated)", "Signed relationship part already exists", "Signed part already exists", "Signed entry already exists", "Cannot embed certificate into a signed part after signing" };
    /// <summary>
    /// Indexes 0 to 2 line up with 733510 to 733512, the async signing codes.
    /// </summary>
    internal static readonly String[] OfficeSecurityErrorDescriptions2 =  { "Cannot complete async sign (no signature)", "Failed to load certificate from async state", "Bad asynchronous operation state" };
    /// <summary>
    /// Entry 0 is 733697, the part-already-exists case, and entry 12 is 733697 + 12 = 733709, the
    /// interleaved part stream case.
    /// </summary>
    internal static readonly String[] OfficePackageErrorDescriptions =  { "Cannot create part which already exists", "Failed to create part (package is read-only)", "Failed to delete part (package is read-only)", "Failed to create part stream (package is read-only)", "Failed to delete part stream (package is read-only)", "The package directory does not exists", "Content Types stream not found", "Manifest stream not found", "MIME Media Type stream not found", "Failed to open part stream for writing", "The stream already exists", "Duplicate part", "Failed to get interleaved part stream" };
    /// <summary>
    /// Entry 23, the last, is 733953 + 23 = 733976, SB_OFFICE_ERROR_INVALID_RECORD_SIZE.
    /// </summary>
    internal static readonly String[] OfficeBinaryCoreErrorDescriptions =  { "Output buffer too small", "Failed to read value", "Failed to write value", "No Stream Available", "Invalid reserved value", "Invalid DataSpaces feature identifier", "Invalid DataSpaces reader version", "Invalid DataSpacesMap header length", "Invalid DataSpacesMapEntry length", "Invalid DataSpacesDefinition header length", "Invalid EncryptionHeader size extra value", "Invalid EncryptionHeader length", "Invalid EncryptionVerifier salt size", "Invalid encrypted stream name length", "Invalid CertificateInfo size", "Invalid CertificateInfo version", "Invalid CertificateInfo signer name length", "Invalid CertificateInfo issuer name length", "Invalid DocSigSerializedCertStore version", "Invalid DocSigSerializedCertStore file type", "Invalid IntermediateCertificatesStore size", "Invalid EndElementMarkerEntry", "Invalid PersistDirectoryEntry", "Invalid record size" };
    /// <summary>
    /// Entry 6 lines up with 734209 + 6 = 734215, SB_OFFICE_ERROR_NEGATIVE_INTEGER, whose text says
    /// a positive integer is expected.
    /// </summary>
    internal static readonly String[] OfficeXmlCoreErrorDescriptions =  { "Invalid suffix name for a logical item", "Invalid XML element", "No XML element available", "No XML document available", "Invalid key encryptor XML element", "Required element is missing (in SignatureInfoV1 element)", "A positive integer is expected", "Version string is too long", "Signature comments string is too long", "Signature provider url string is too long", "Signature text string is too long" };


    /// <summary>
    /// Guard flag for Initialize. It is internal and not readonly, so code elsewhere in the
    /// assembly can read or reset it.
    /// </summary>
    internal static bool Initialized = false;
    /// <summary>
    /// Registers the descriptions only on the first call. The flag is set before InternalInitialize
    /// runs, so a call that re-enters Initialize during registration returns at once. For the same
    /// reason, if registration throws, later calls do not try again.
    /// </summary>
    public static void Initialize() {
        if (!Initialized) {
            Initialized = true;
            InternalInitialize();
        }
    }

    /// <summary>
    /// Single setup step reached from Initialize; it only registers the error descriptions.
    /// </summary>
    internal static void InternalInitialize() {
        RegisterErrors();
    }

    /// <summary>
    /// Hands each description array to SBErrors together with its range bounds, making seven calls
    /// for seven ranges. Unlike Initialize, it neither checks nor sets Initialized, so a direct
    /// call repeats the whole registration every time.
    /// </summary>
    public static void RegisterErrors() {
        // The calls follow the code numbering, from the general ranges through security, package,
        // binary core and XML core. Each call receives only an array and its first and last code,
        // so the array length must equal LAST − FIRST + 1.
        SBErrors.__Global.RegisterErrors(OfficeErrorDescriptions1, SB_OFFICE1_ERROR_FIRST, SB_OFFICE1_ERROR_LAST);
        SBErrors.__Global.RegisterErrors(OfficeErrorDescriptions2, SB_OFFICE2_ERROR_FIRST, SB_OFFICE2_ERROR_LAST);
        SBErrors.__Global.RegisterErrors(OfficeSecurityErrorDescriptions1, SB_OFFICE_SECURITY1_ERROR_FIRST, SB_OFFICE_SECURITY1_ERROR_LAST);
        SBErrors.__Global.RegisterErrors(OfficeSecurityErrorDescriptions2, SB_OFFICE_SECURITY2_ERROR_FIRST, SB_OFFICE_SECURITY2_ERROR_LAST);
        SBErrors.__Global.RegisterErrors(OfficePackageErrorDescriptions, SB_OFFICE_PACKAGE_ERROR_FIRST, SB_OFFICE_PACKAGE_ERROR_LAST);
        SBErrors.__Global.RegisterErrors(OfficeBinaryCoreErrorDescriptions, SB_OFFICE_BINARY_CORE_ERROR_FIRST, SB_OFFICE_BINARY_CORE_ERROR_LAST);
        SBErrors.__Global.RegisterErrors(OfficeXmlCoreErrorDescriptions, SB_OFFICE_XML_CORE_ERROR_FIRST, SB_OFFICE_XML_CORE_ERROR_LAST);
    }
}
}
