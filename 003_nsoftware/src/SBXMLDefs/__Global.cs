/*
 * Gathers the shared constants of the XML security and SOAP code: numeric mode codes, error codes
 * laid out in contiguous groups, namespace URIs and prefixes, algorithm and type identifiers,
 * message texts, and tables of specification version URIs. Each error group has an internal
 * description array whose length equals the number of codes from its first to its last code, and
 * RegisterErrors passes these arrays with their bounds to SBErrors.__Global.RegisterErrors.
 * Initialize runs that registration once, behind the Initialized flag. The static arrays and
 * TElVersionURI objects near the end come from static field initializers, which run in textual
 * order, so each version array exists before the object that takes it.
 */
using System;
using SBErrors;
using SBUtils;

namespace SBXMLDefs
{
	public partial class __Global
	{
		/// <summary>
		/// The xcm codes are consecutive shorts from 0 to 7, one per canonicalization variant named
		/// in the constant. xcmNone is 0, which is also the default of an unassigned short field,
		/// so a field that was never set reads as xcmNone. A value outside 0 to 7 matches none of
		/// these constants.
		/// </summary>
		public const short xcmNone = 0;
		public const short xcmCanon = 1;
		public const short xcmCanonComment = 2;
		public const short xcmExclCanon = 3;
		public const short xcmExclCanonComment = 4;
		/// <summary>
		/// xcmMinCanon takes 5, so the two 1.1 variants come after it at 6 and 7. The numbering
		/// therefore does not group variants by version: the plain and with-comments forms of the
		/// first version are 1 and 2, and those of 1.1 are 6 and 7.
		/// </summary>
		public const short xcmMinCanon = 5;
		public const short xcmCanon_v1_1 = 6;
		public const short xcmCanonComment_v1_1 = 7;
		/// <summary>
		/// ttNormal is 0, the default value of a short, so an unset field of this kind reads as
		/// ttNormal rather than ttBase64.
		/// </summary>
		public const short ttNormal = 0;
		public const short ttBase64 = 1;
		/// <summary>
		/// The XML group bases sit 256 apart: the utils base 725248 is 724992 + 256, and transform,
		/// security, encryption and XAdES are + 512, + 768, + 1024 and + 1280. Every named code
		/// lies above its base and none equals a base value. XML groups 1 to 5 share
		/// SB_XML_ERROR_BASE and begin at base + 1, + 10, + 30, + 50 and + 90 (724993, 725002,
		/// 725022, 725042, 725082).
		/// </summary>
		public const int SB_XML_ERROR_BASE = 724992;
		public const int SB_XML_ERROR_UTILS_BASE = 725248;
		public const int SB_XML_ERROR_TRANSFORM_BASE = 725504;
		public const int SB_XML_ERROR_SECURITY_BASE = 725760;
		public const int SB_XML_ERROR_ENCRYPTION_BASE = 726016;
		public const int SB_XML_ERROR_XADES_BASE = 726272;
		/// <summary>
		/// The SOAP base is 4096 above SB_XML_ERROR_BASE (729088 − 724992), and the SOAP bases
		/// again step by 256: WSS 729344, security 729600, client 729856. SOAP groups 1 and 2 sit
		/// under the SOAP base at + 1 and + 11; groups 3, 4 and 5 start one above the WSS, security
		/// and client bases.
		/// </summary>
		public const int SB_SOAP_ERROR_BASE = 729088;
		public const int SB_SOAP_ERROR_WSS_BASE = 729344;
		public const int SB_SOAP_ERROR_SECURITY_BASE = 729600;
		public const int SB_SOAP_ERROR_CLIENT_BASE = 729856;
		/// <summary>
		/// Group 1 holds four contiguous codes, base + 1 to base + 4, and XmlErrorDescriptions1 has
		/// four entries. By position, SB_XML_ERROR_INDEX_OUT_OF_BOUNDS (724995) is two past the
		/// first code and lines up with the third entry, "Index out of bounds".
		/// </summary>
		public const int SB_XML_ERROR_INTERNAL_ERROR = 724993;
		public const int SB_XML_ERROR_NOT_IMPLEMENTED = 724994;
		public const int SB_XML_ERROR_INDEX_OUT_OF_BOUNDS = 724995;
		public const int SB_XML_ERROR_INVALID_PARAMATER = 724996;
		/// <summary>
		/// The _FIRST and _LAST constants repeat the lowest and highest code of a group as plain
		/// numbers, not as references to the named codes. Adding a code at the end of a group
		/// therefore means raising _LAST, appending a text to the group's description array and
		/// changing the matching RegisterErrors call, which names the last code directly rather
		/// than using _LAST.
		/// </summary>
		public const int SB_XML1_ERROR_FIRST = 724993;
		public const int SB_XML1_ERROR_LAST = 724996;
		/// <summary>
		/// Group 2 holds eleven contiguous codes, 725002 to 725012, matching the eleven entries of
		/// XmlErrorDescriptions2. For example, SB_XML_ERROR_ELEMENT_NOT_FOUND is 725010, eight past
		/// the first code, and lines up with the ninth entry, "XML element not found".
		/// </summary>
		public const int SB_XML_ERROR_NO_DOCUMENT_PARAMETER = 725002;
		public const int SB_XML_ERROR_NO_ELEMENT_PARAMETER = 725003;
		public const int SB_XML_ERROR_NO_NODE_PARAMETER = 725004;
		public const int SB_XML_ERROR_NO_NODE_LIST_PARAMETER = 725005;
		public const int SB_XML_ERROR_NO_ELEMENT = 725006;
		public const int SB_XML_ERROR_NO_NODE = 725007;
		public const int SB_XML_ERROR_INVALID_NODE = 725008;
		public const int SB_XML_ERROR_INVALID_ELEMENT = 725009;
		public const int SB_XML_ERROR_ELEMENT_NOT_FOUND = 725010;
		public const int SB_XML_ERROR_NODE_NOT_FOUND = 725011;
		public const int SB_XML_ERROR_UNEXPECTED_ELEMENT = 725012;
		public const int SB_XML2_ERROR_FIRST = 725002;
		public const int SB_XML2_ERROR_LAST = 725012;
		/// <summary>
		/// Group 3 holds six codes, 725022 to 725027. The range 725013 to 725021, between groups 2
		/// and 3, has no named code, so a new code placed there belongs to neither group's
		/// registration.
		/// </summary>
		public const int SB_XML_ERROR_INVALID_CHARACTER_AT_POSITION = 725022;
		public const int SB_XML_ERROR_UNEXPECTED_END_OF_FILE = 725023;
		public const int SB_XML_ERROR_NO_ENCODING = 725024;
		public const int SB_XML_ERROR_MALFORMED_SEQUENCE = 725025;
		public const int SB_XML_ERROR_INVALID_SEQUENCE = 725026;
		public const int SB_XML_ERROR_INVALID_CHAR = 725027;
		public const int SB_XML3_ERROR_FIRST = 725022;
		public const int SB_XML3_ERROR_LAST = 725027;
		/// <summary>
		/// Group 4 holds seventeen codes, 725042 to 725058, one per entry of XmlErrorDescriptions4.
		/// SB_XML_ERROR_INVALID_ENCODING is 725055, thirteen past the first code, and lines up with
		/// the fourteenth entry, "Canonical form must be encoded using UTF-8"; the text, not the
		/// constant's name, is what the description array holds for it.
		/// </summary>
		public const int SB_XML_ERROR_PARSE_FAILED_AT_POSITION = 725042;
		public const int SB_XML_ERROR_DOCUMENT_ELEMENT_EMPTY_NAME = 725043;
		public const int SB_XML_ERROR_ELEMENT_EMPTY_NAME = 725044;
		public const int SB_XML_ERROR_NODE_EMPTY_NAME = 725045;
		public const int SB_XML_ERROR_NODE_DATA_RELOAD_FAILED = 725046;
		public const int SB_XML_ERROR_RAW_DATA_LOAD_FAILED = 725047;
		public const int SB_XML_ERROR_NODE_NO_CHILD_NODES = 725048;
		public const int SB_XML_ERROR_NODE_WRONG_DOCUMENT = 725049;
		public const int SB_XML_ERROR_NODE_INVALID_NODE_TYPE = 725050;
		public const int SB_XML_ERROR_NODE_HAS_PARENT = 725051;
		public const int SB_XML_ERROR_NODE_PARENT_EQUAL_SELF = 725052;
		public const int SB_XML_ERROR_NODE_INVALID_QUOTE = 725053;
		public const int SB_XML_ERROR_INVALID_PARAMETER_OFFSET = 725054;
		public const int SB_XML_ERROR_INVALID_ENCODING = 725055;
		public const int SB_XML_ERROR_DEFAULT_PREFIX_OVERRIDE = 725056;
		public const int SB_XML_ERROR_INVALID_C14N_METHOD = 725057;
		public const int SB_XML_ERROR_NO_C14N_METHOD = 725058;
		public const int SB_XML4_ERROR_FIRST = 725042;
		public const int SB_XML4_ERROR_LAST = 725058;
		/// <summary>
		/// Group 5 holds only two codes, 725082 and 725083, and is the last group under
		/// SB_XML_ERROR_BASE; it ends well below the utils base 725248.
		/// </summary>
		public const int SB_XML_ERROR_INVALID_XPATH_NODE_TYPE = 725082;
		public const int SB_XML_ERROR_INVALID_XPATH_VARIABLE_VALUE = 725083;
		public const int SB_XML5_ERROR_FIRST = 725082;
		public const int SB_XML5_ERROR_LAST = 725083;
		/// <summary>
		/// The utils group holds five codes, 725249 to 725253, which are the utils base + 1 to + 5,
		/// matching the five entries of XmlUtilsErrorDescriptions.
		/// </summary>
		public const int SB_XML_ERROR_BASE64_ENCODING_FAILED = 725249;
		public const int SB_XML_ERROR_BASE64_DECODING_FAILED = 725250;
		public const int SB_XML_ERROR_ID_EXTRACT_FAILED = 725251;
		public const int SB_XML_ERROR_DATETIME_PARSE_FAILED = 725252;
		public const int SB_XML_ERROR_UNSUPPORTED_DATETIME_FORMAT = 725253;
		public const int SB_XML_UTILS_ERROR_FIRST = 725249;
		public const int SB_XML_UTILS_ERROR_LAST = 725253;
		/// <summary>
		/// Security group 1 holds six codes, the security base + 1 to + 6 (725761 to 725766).
		/// Security group 2 begins at the base + 10, so 725767 to 725769 carry no named code.
		/// </summary>
		public const int SB_XML_ERROR_INVALID_PUBLIC_KEY = 725761;
		public const int SB_XML_ERROR_NO_SIGNING_CERTIFICATE = 725762;
		public const int SB_XML_ERROR_UNSUPPORTED_DIGEST_ALGORITHM = 725763;
		public const int SB_XML_ERROR_UNSUPPORTED_EC_FIELD_TYPE = 725764;
		public const int SB_XML_ERROR_UNSUPPORTED_MASK_GENERATION_FUNCTION = 725765;
		public const int SB_XML_ERROR_UNSUPPORTED_EC_PRIME_NUMBER_TYPE = 725766;
		public const int SB_XML_SECURITY1_ERROR_FIRST = 725761;
		public const int SB_XML_SECURITY1_ERROR_LAST = 725766;
		/// <summary>
		/// Security group 2 holds twenty-three codes, 725770 to 725792, matching the twenty-three
		/// entries of XmlSecurityErrorDescriptions2. SB_XML_ERROR_TIMESTAMP_FAILED is 725784,
		/// fourteen past the first code, and lines up with the fifteenth entry, "Timestamping
		/// failed".
		/// </summary>
		public const int SB_XML_ERROR_NO_KEY_DATA = 725770;
		public const int SB_XML_ERROR_NO_HMAC_KEY_DATA = 725771;
		public const int SB_XML_ERROR_NO_DSA_KEY_DATA = 725772;
		public const int SB_XML_ERROR_NO_RSA_KEY_DATA = 725773;
		public const int SB_XML_ERROR_NO_ECDSA_KEY_DATA = 725774;
		public const int SB_XML_ERROR_NO_GOST94_KEY_DATA = 725775;
		public const int SB_XML_ERROR_NO_GOST2001_KEY_DATA = 725776;
		public const int SB_XML_ERROR_INVALID_KEY_DATA = 725777;
		public const int SB_XML_ERROR_UNSUPPORTED_HMAC_METHOD = 725778;
		public const int SB_XML_ERROR_UNSUPPORTED_SIGNATURE_METHOD = 725779;
		public const int SB_XML_ERROR_UNSUPPORTED_SIGNATURE_ALGORITHM = 725780;
		public const int SB_XML_ERROR_BAD_ASYNC_STATE = 725781;
		public const int SB_XML_ERROR_NO_ASYNC_SIGNATURE = 725782;
		public const int SB_XML_ERROR_ASYNC_MODE_NOT_SUPPORTED = 725783;
		public const int SB_XML_ERROR_TIMESTAMP_FAILED = 725784;
		public const int SB_XML_ERROR_SIGNATURE_NOT_LOADED = 725785;
		public const int SB_XML_ERROR_NO_RSA_PSS_PARAMETERS = 725786;
		public const int SB_XML_ERROR_TOO_MANY_QUALIFYING_PROPERTIES = 725787;
		public const int SB_XML_ERROR_TOO_MANY_SIGNATURE_PROPERTIES = 725788;
		public const int SB_XML_ERROR_NO_SIGNATURE_PROPERTIES = 725789;
		public const int SB_XML_ERROR_ASYNC_STATE_CERTIFICATE_LOAD_FAILED = 725790;
		public const int SB_XML_ERROR_UNSUPPORTED_CERTIFICATE_PUBLIC_KEY_ALGORITHM = 725791;
		public const int SB_XML_ERROR_REMOTE_SIGN_FAILED = 725792;
		public const int SB_XML_SECURITY2_ERROR_FIRST = 725770;
		public const int SB_XML_SECURITY2_ERROR_LAST = 725792;
		/// <summary>
		/// The encryption group holds twenty-six codes, the encryption base + 1 to + 26 (726017 to
		/// 726042), matching the twenty-six entries of XmlEncryptionErrorDescriptions.
		/// SB_XML_ERROR_CANT_ENCRYPT_ATTRIBUTE_NODE is 726040, twenty-three past the first code,
		/// and lines up with the twenty-fourth entry, "Cannot encrypt attribute".
		/// </summary>
		public const int SB_XML_ERROR_INVALID_AES_KEY_LENGTH = 726017;
		public const int SB_XML_ERROR_INVALID_CAMELLIA_KEY_LENGTH = 726018;
		public const int SB_XML_ERROR_INVALID_AES_WRAPPED_KEY_LENGTH = 726019;
		public const int SB_XML_ERROR_INVALID_EXTERNAL_MODE_FOR_NODE_ENCRYPTION = 726020;
		public const int SB_XML_ERROR_INVALID_EXTERNAL_MODE_FOR_NODE_LIST_ENCRYPTION = 726021;
		public const int SB_XML_ERROR_INVALID_ELEMENT_MODE_FOR_NODE_LIST_ENCRYPTION = 726022;
		public const int SB_XML_ERROR_INVALID_ELEMENT_MODE_FOR_BINARY_ENCRYPTION = 726023;
		public const int SB_XML_ERROR_INVALID_CONTENT_MODE_FOR_BINARY_ENCRYPTION = 726024;
		public const int SB_XML_ERROR_ENCRYPTED_DATA_NOT_LOADED = 726025;
		public const int SB_XML_ERROR_NO_KEY_ENCRYPTION_KEY_DATA = 726026;
		public const int SB_XML_ERROR_INVALID_KEY_ENCRYPTION_KEY_DATA = 726027;
		public const int SB_XML_ERROR_INVALID_KEY_WRAP_METHOD = 726028;
		public const int SB_XML_ERROR_UNSUPPORTED_ENCRYPTION_METHOD = 726029;
		public const int SB_XML_ERROR_UNSUPPORTED_ENCRYPTION_ALGORITHM = 726030;
		public const int SB_XML_ERROR_UNSUPPORTED_KEY_ENCRYPTION_KEY_METHOD = 726031;
		public const int SB_XML_ERROR_UNSUPPORTED_KEY_ENCRYPTION_TYPE = 726032;
		public const int SB_XML_ERROR_UNSUPPORTED_KEY_WRAP_METHOD = 726033;
		public const int SB_XML_ERROR_UNSUPPORTED_KEY_TRANSPORT_METHOD = 726034;
		public const int SB_XML_ERROR_INVALID_TRIPLE_DES_WRAPPED_KEY_LENGTH = 726035;
		public const int SB_XML_ERROR_INVALID_AES_ENCRYPTED_WRAPPED_KEY_LENGTH = 726036;
		public const int SB_XML_ERROR_INVALID_ENCRYPTED_WRAPPED_KEY = 726037;
		public const int SB_XML_ERROR_INVALID_ENCRYPTED_DATA = 726038;
		public const int SB_XML_ERROR_INVALID_TRIPLE_DES_ENCRYPTED_WRAPPED_KEY_LENGTH = 726039;
		public const int SB_XML_ERROR_CANT_ENCRYPT_ATTRIBUTE_NODE = 726040;
		public const int SB_XML_ERROR_NO_CIPHER_VALUE = 726041;
		public const int SB_XML_ERROR_KEY_DERIVATION_METHOD_NOT_SUPPORTED = 726042;
		public const int SB_XML_ENCRYPTION_ERROR_FIRST = 726017;
		public const int SB_XML_ENCRYPTION_ERROR_LAST = 726042;
		/// <summary>
		/// The transform group is declared after the encryption group although its codes are lower:
		/// thirteen codes, the transform base + 1 to + 13 (725505 to 725517). The order of
		/// declaration here is not numeric order. XmlTransformErrorDescriptions also has thirteen
		/// entries, and SB_XML_ERROR_UNSUPPORTED_TRANSFORM_ALGORITHM, three past the first code,
		/// lines up with the fourth entry, "Unsupported transform algorithm".
		/// </summary>
		public const int SB_XML_ERROR_REFERENCE_NO_CONTEXT = 725505;
		public const int SB_XML_ERROR_TRANSFORM_CHAIN_NO_DATA = 725506;
		public const int SB_XML_ERROR_UNSUPPORTED_TRANSFORM = 725507;
		public const int SB_XML_ERROR_UNSUPPORTED_TRANSFORM_ALGORITHM = 725508;
		public const int SB_XML_ERROR_TRANSFORM_ALREADY_REGISTERED = 725509;
		public const int SB_XML_ERROR_INVALID_TRANSFORM_ORDER = 725510;
		public const int SB_XML_ERROR_BASE64_TRANSFORM_FAILED = 725511;
		public const int SB_XML_ERROR_XPATH_TRANSFORM_NO_CONTEXT = 725512;
		public const int SB_XML_ERROR_XPATH_FILTER2_TRANSFORM_NO_CONTEXT = 725513;
		public const int SB_XML_ERROR_BINARY_DATA_TRANSFORM_FAILED = 725514;
		public const int SB_XML_ERROR_DECRYPTION_TRANSFORM_FAILED = 725515;
		public const int SB_XML_ERROR_BINARY_DECRYPTION_TRANSFORM_FAILED = 725516;
		public const int SB_XML_ERROR_INVALID_DECRYPTION_TRANSFORM_RESULT = 725517;
		public const int SB_XML_TRANSFORM_ERROR_FIRST = 725505;
		public const int SB_XML_TRANSFORM_ERROR_LAST = 725517;
		/// <summary>
		/// The XAdES group holds twenty-three codes, the XAdES base + 1 to + 23 (726273 to 726295).
		/// SB_XML_ERROR_NO_TSP_CLIENT is 726283, ten past the first code, and lines up with the
		/// eleventh entry of XmlXAdESErrorDescriptions, "No TSP client available".
		/// </summary>
		public const int SB_XML_ERROR_INVALID_XADES_VERSION = 726273;
		public const int SB_XML_ERROR_UNSUPPORTED_XADES_VERSION = 726274;
		public const int SB_XML_ERROR_INVALID_OBJECT_TYPE_PARAMETER = 726275;
		public const int SB_XML_ERROR_UNSUPPORTED_QUALIFIER_TYPE = 726276;
		public const int SB_XML_ERROR_UNSUPPORTED_PKI_DATA_ENCODING_METHOD = 726277;
		public const int SB_XML_ERROR_UNSUPPORTED_XADES_V111_PROPERTY = 726278;
		public const int SB_XML_ERROR_UNSUPPORTED_XADES_V111_V122_PROPERTY = 726279;
		public const int SB_XML_ERROR_UNSUPPORTED_XADES_FORM = 726280;
		public const int SB_XML_ERROR_INCLUCE_NO_CONTEXT = 726281;
		public const int SB_XML_ERROR_INCLUDE_INVALID_CONTEXT = 726282;
		public const int SB_XML_ERROR_NO_TSP_CLIENT = 726283;
		public const int SB_XML_ERROR_SIGNING_CERTIFICATE_NOT_FOUND = 726284;
		public const int SB_XML_ERROR_QUALIFYING_PROPERTIES_NOT_FOUND = 726285;
		public const int SB_XML_ERROR_VALIDATION_INFORMATION_INCOMPLETE = 726286;
		public const int SB_XML_ERROR_SIGNER_PROCESSOR_EXPECTED = 726287;
		public const int SB_XML_ERROR_RETRIEVED_CERTIFICATE_NOT_MATCH = 726288;
		public const int SB_XML_ERROR_RETRIEVED_CRL_NOT_MATCH = 726289;
		public const int SB_XML_ERROR_RETRIEVED_OCSP_RESPONSE_NOT_MATCH = 726290;
		public const int SB_XML_ERROR_UNSIGNED_SIGNATURE_PROPERTY_ADD_FAILED = 726291;
		public const int SB_XML_ERROR_UNSIGNED_SIGNATURE_PROPERTY_ALREADY_EXISTS = 726292;
		public const int SB_XML_ERROR_DOCUMENT_SIGNED_CANT_ADD_ALL_DATA_OBJECTS_TIMESTAMP = 726293;
		public const int SB_XML_ERROR_CANT_ADD_ARCHIVE_TIMESTAMP = 726294;
		public const int SB_XML_ERROR_VERIFIER_PROCESSOR_EXPECTED = 726295;
		public const int SB_XML_XADES_ERROR_FIRST = 726273;
		public const int SB_XML_XADES_ERROR_LAST = 726295;
		/// <summary>
		/// SOAP group 1 runs from 729089 to 729093, five codes, but only three are named: 729091
		/// and 729092 have no constant. SoapErrorDescriptions1 still keeps an entry for each of the
		/// five codes, so "Unsupported operation" stays fifth and lines up with 729093.
		/// </summary>
		public const int SB_SOAP_ERROR_INTERNAL_ERROR = 729089;
		public const int SB_SOAP_ERROR_NOT_IMPLEMENTED = 729090;
		public const int SB_SOAP_ERROR_UNSUPPORTED_OPERATION = 729093;
		public const int SB_SOAP1_ERROR_FIRST = 729089;
		public const int SB_SOAP1_ERROR_LAST = 729093;
		/// <summary>
		/// SOAP group 2 holds seven codes, 729099 to 729105, the SOAP base + 11 to + 17, one per
		/// entry of SoapErrorDescriptions2.
		/// </summary>
		public const int SB_SOAP_ERROR_DOCUMENT_ELEMENT_EXISTS = 729099;
		public const int SB_SOAP_ERROR_ENVELOPE_BODY_ELEMENT_EXISTS = 729100;
		public const int SB_SOAP_ERROR_ENVELOPE_HEADER_ELEMENT_EXISTS = 729101;
		public const int SB_SOAP_ERROR_BODY_ELEMENT_NOT_LOADED = 729102;
		public const int SB_SOAP_ERROR_HEADER_ELEMENT_NOT_LOADED = 729103;
		public const int SB_SOAP_ERROR_HEADER_BLOCK_NOT_LOADED = 729104;
		public const int SB_SOAP_ERROR_MESSAGE_NOT_LOADED = 729105;
		public const int SB_SOAP2_ERROR_FIRST = 729099;
		public const int SB_SOAP2_ERROR_LAST = 729105;
		/// <summary>
		/// SOAP group 3 holds fifteen codes, the WSS base + 1 to + 15 (729345 to 729359). It mixes
		/// wsse and wsu element states; SB_SOAP_ERROR_WSU_DATETIME_NOT_LOADED is 729356, eleven
		/// past the first code, and lines up with the twelfth entry, "DateTime is not loaded".
		/// </summary>
		public const int SB_SOAP_ERROR_WSSE_NO_HEADER_BLOCK = 729345;
		public const int SB_SOAP_ERROR_WSSE_TOKEN_NOT_LOADED = 729346;
		public const int SB_SOAP_ERROR_WSSE_ELEMENT_NOT_LOADED = 729347;
		public const int SB_SOAP_ERROR_WSSE_BINARY_SECURITY_TOKEN_NOT_LOADED = 729348;
		public const int SB_SOAP_ERROR_WSSE_PASSWORD_NOT_LOADED = 729349;
		public const int SB_SOAP_ERROR_WSSE_NONCE_NOT_LOADED = 729350;
		public const int SB_SOAP_ERROR_WSSE_ADD_TOKEN_FAILED = 729351;
		public const int SB_SOAP_ERROR_WSSE_INVALID_BINARY_SECURITY_TOKEN_VALUE_TYPE = 729352;
		public const int SB_SOAP_ERROR_WSSE_USERNAME_TOKEN_NONCE_ELEMENT_EXISTS = 729353;
		public const int SB_SOAP_ERROR_WSSE_USERNAME_TOKEN_PASSWORD_ELEMENT_EXISTS = 729354;
		public const int SB_SOAP_ERROR_WSSE_USERNAME_TOKEN_USERNAME_ELEMENT_EXISTS = 729355;
		public const int SB_SOAP_ERROR_WSU_DATETIME_NOT_LOADED = 729356;
		public const int SB_SOAP_ERROR_WSU_TIMESTAMP_CREATED_ELEMENT_EXISTS = 729357;
		public const int SB_SOAP_ERROR_WSU_TIMESTAMP_EXPIRES_ELEMENT_EXISTS = 729358;
		public const int SB_SOAP_ERROR_WSSE_USERNAME_TOKEN_CREATED_ELEMENT_EXISTS = 729359;
		public const int SB_SOAP3_ERROR_FIRST = 729345;
		public const int SB_SOAP3_ERROR_LAST = 729359;
		/// <summary>
		/// SOAP group 4 holds thirteen codes, the security base + 1 to + 13 (729601 to 729613).
		/// 729610, between SB_SOAP_ERROR_NO_KEY_DATA and
		/// SB_SOAP_ERROR_SIGNATURE_ELEMENT_MODIFICATION_FAILED, has no constant, yet
		/// SoapErrorDescriptions4 keeps a tenth entry for it so the later texts stay aligned.
		/// </summary>
		public const int SB_SOAP_ERROR_SECURITY_HANDLER_ALREADY_REGISTERED = 729601;
		public const int SB_SOAP_ERROR_SIGNATURE_HANDLER_NOT_ATTACHED = 729602;
		public const int SB_SOAP_ERROR_SIGNATURE_CALCULATED_CANT_SIGN = 729603;
		public const int SB_SOAP_ERROR_SIGNATURE_NOT_CALCULATED_CANT_VALIDATE = 729604;
		public const int SB_SOAP_ERROR_NO_SIGNATURE_CANT_COMPLETE_ASYNC_SIGN = 729605;
		public const int SB_SOAP_ERROR_TARGET_ELEMENT_HAS_NO_ID = 729606;
		public const int SB_SOAP_ERROR_NOTHING_TO_SIGN = 729607;
		public const int SB_SOAP_ERROR_NO_CERTIFICATE = 729608;
		public const int SB_SOAP_ERROR_NO_KEY_DATA = 729609;
		public const int SB_SOAP_ERROR_SIGNATURE_ELEMENT_MODIFICATION_FAILED = 729611;
		public const int SB_SOAP_ERROR_INVALID_PARAMETERS_COMBINATION = 729612;
		public const int SB_SOAP_ERROR_SIGNATURE_CALCULATED_CANT_CHANGE_SECURITY_HEADER_BLOCK = 729613;
		public const int SB_SOAP4_ERROR_FIRST = 729601;
		public const int SB_SOAP4_ERROR_LAST = 729613;
		/// <summary>
		/// SOAP group 5 holds eight codes, the client base + 1 to + 8 (729857 to 729864), one per
		/// entry of SoapErrorDescriptions5.
		/// </summary>
		public const int SB_SOAP_ERROR_UNEXPECTED_HTTP_STATUS_CODE = 729857;
		public const int SB_SOAP_ERROR_NO_HTTP_CLIENT = 729858;
		public const int SB_SOAP_ERROR_INVALID_PARTS_LIST_PARAMETER = 729859;
		public const int SB_SOAP_ERROR_INVALID_BOOLEAN_VALUE = 729860;
		public const int SB_SOAP_ERROR_INVALID_NUMBER_VALUE = 729861;
		public const int SB_SOAP_ERROR_INVALID_DATETIME_VALUE = 729862;
		public const int SB_SOAP_ERROR_INVALID_BASE64_VALUE = 729863;
		public const int SB_SOAP_ERROR_INVALID_PARAMETER_NAME = 729864;
		public const int SB_SOAP5_ERROR_FIRST = 729857;
		public const int SB_SOAP5_ERROR_LAST = 729864;

		/// <summary>
		/// XML namespace names are compared as exact strings, so every character counts: the
		/// encryption and signature namespaces end in '#', and a form without it is a different
		/// namespace. The "xml" prefix below is the one prefix that XML itself binds, always to the
		/// first namespace here.
		/// </summary>
		public const String xmlNamespace = "http://www.w3.org/XML/1998/namespace";
		public const String xmlSchemaNamespace = "http://www.w3.org/2001/XMLSchema";
		public const String xmlSchemaInstanceNamespace = "http://www.w3.org/2001/XMLSchema-instance";
		public const String xmlEncryptionNamespace = "http://www.w3.org/2001/04/xmlenc#";
		public const String xmlEncryptionNamespace_v1_1 = "http://www.w3.org/2009/xmlenc11#";
		public const String xmlSignatureNamespace = "http://www.w3.org/2000/09/xmldsig#";
		/// <summary>
		/// The extra signature namespace and the PSS namespace are separate strings; algorithm URIs
		/// below are built on one or the other, so the same algorithm family can appear under
		/// either.
		/// </summary>
		public const String xmlSignatureNamespaceMore = "http://www.w3.org/2001/04/xmldsig-more#";
		public const String xmlSignatureNamespace_v1_1 = "http://www.w3.org/2009/xmldsig11#";
		public const String xmlSignatureNamespace_v2 = "http://www.w3.org/2010/xmldsig2#";
		public const String xmlSignatureNamespacePSS = "http://www.w3.org/2007/05/xmldsig-more#";

		/// <summary>
		/// The XAdES namespaces are one per version. The three older versions share the prefix
		/// "xades", while the newest has its own prefix "xadesv141", so a document can declare both
		/// at once without a clash.
		/// </summary>
		public const String xmlDecryptionNamespace = "http://www.w3.org/2002/07/decrypt#";
		public const String xmlXAdESNamespace_v1_1_1 = "http://uri.etsi.org/01903/v1.1.1#";
		public const String xmlXAdESNamespace_v1_2_2 = "http://uri.etsi.org/01903/v1.2.2#";
		public const String xmlXAdESNamespace_v1_3_2 = "http://uri.etsi.org/01903/v1.3.2#";
		public const String xmlXAdESNamespace_v1_4_1 = "http://uri.etsi.org/01903/v1.4.1#";
		public const String xmlExclCanonicalizationNamespace = "http://www.w3.org/2001/10/xml-exc-c14n#";
		public const String xmlXKMSNamespace = "http://www.w3.org/2002/03/xkms#";
		public const String xmlXPathFilter2Namespace = "http://www.w3.org/2002/06/xmldsig-filter2";
		public const String xmlXPathFilter2Namespace04 = "http://www.w3.org/2002/04/xmldsig-filter2";
		/// <summary>
		/// xmlEBICSNamespaceBaseURN is the leading text of the H4 and H5 namespaces, so a
		/// starts-with test against it matches those two but not H3, which uses an http form
		/// instead of a URN.
		/// </summary>
		public const String xmlEBICSNamespaceH3 = "http://www.ebics.org/H003";
		public const String xmlEBICSNamespaceBaseURN = "urn:org:ebics:";
		public const String xmlEBICSNamespaceH4 = "urn:org:ebics:H004";
		public const String xmlEBICSNamespaceH5 = "urn:org:ebics:H005";
		public const String xmlCPXMLSpecNamespace = "urn:ietf:params:xml:ns:cpxmlsec";
		/// <summary>
		/// Only the SOAP 1.1 envelope namespace is a plain constant; the 1.2 envelope namespaces
		/// are gathered further down into xmlSOAPEnvelopeNamespace_v1_2 with all their listed
		/// forms.
		/// </summary>
		public const String xmlSOAPEnvelopeNamespace_v1_1 = "http://schemas.xmlsoap.org/soap/envelope/";
		public const String xmlSOAPSecurityNamespace = "http://schemas.xmlsoap.org/soap/security/2000-12";
		/// <summary>
		/// The wsse namespaces for 1.0 and 1.1 are distinct strings, each with its own prefix below
		/// ("wsse" and "wsse11"); the wsu namespace has a single form.
		/// </summary>
		public const String xmlWSSENamespace_v1_0 = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
		public const String xmlWSSENamespace_v1_1 = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
		public const String xmlWSUNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";

		/// <summary>
		/// Apart from "xml", a prefix is only a local binding that a document may choose freely, so
		/// these strings name the prefixes used when elements are written; reading XML by
		/// namespace, not by prefix, keeps to the XML rule that the URI identifies the element.
		/// </summary>
		public const String xmlPrefix = "xml";
		public const String xmlSchemaPrefix = "xs";
		public const String xmlSchemaInstancePrefix = "xsi";
		public const String xmlEncryptionPrefix = "xenc";
		public const String xmlEncryptionPrefix_v1_1 = "xenc11";
		/// <summary>
		/// Two prefixes, "ds" and "dsig", exist for signature markup alongside the versioned
		/// "dsig11" and "dsig2"; which namespace each is bound to is decided where the prefix is
		/// used.
		/// </summary>
		public const String xmlSignaturePrefix = "ds";
		public const String xmlDSIGPrefix = "dsig";
		public const String xmlDSIGPrefix_v1_1 = "dsig11";
		public const String xmlDSIGPrefix_v2 = "dsig2";
		public const String xmlXAdESPrefix = "xades";
		public const String xmlXAdESPrefix_v1_4_1 = "xadesv141";
		public const String xmlDecryptionPrefix = "dcrpt";
		public const String xmlExclCanonicalizationPrefix = "ec";
		public const String xmlXKMSPrefix = "xkms";
		public const String xmlXPathFilter2Prefix = "xf";
		public const String xmlCPXMLSpecPrefix = "cpxmlsec";
		/// <summary>
		/// SOAP 1.1 and 1.2 envelopes get different prefixes, "SOAP-ENV" and "env", matching the
		/// separate envelope namespaces for the two versions.
		/// </summary>
		public const String xmlSOAPEnvelopePrefix_v1_1 = "SOAP-ENV";
		public const String xmlSOAPEnvelopePrefix_v1_2 = "env";
		public const String xmlSOAPSecurityPrefix = "SOAP-SEC";
		public const String xmlWSSEPrefix = "wsse";
		public const String xmlWSSEPrefix_v1_1 = "wsse11";
		public const String xmlWSUPrefix = "wsu";
		public const String xmlECDSAPrefix = "ecdsa";
		public const String xmlPSSPrefix = "pss";

		public static String EmptyXMLString = string.Empty;
		/// <summary>
		/// Both EncryptedData type URIs are xmlEncryptionNamespace followed by a fragment,
		/// "Element" or "Content"; xmlEncryptedKeyType is the same namespace followed by
		/// "EncryptedKey". The Element/Content pair corresponds to the element and content modes
		/// named in the encryption error texts.
		/// </summary>
		public const String xmlEncryptedDataTypeElement = "http://www.w3.org/2001/04/xmlenc#Element";
		public const String xmlEncryptedDataTypeContent = "http://www.w3.org/2001/04/xmlenc#Content";
		/// <summary>
		/// Three SignedProperties reference types exist: two tied to the versioned XAdES namespaces
		/// and one without a version. The versioned ones equal the matching XAdES namespace
		/// followed by "SignedProperties".
		/// </summary>
		public const String xmlRefTypeSignedProperties_v1_1_1 = "http://uri.etsi.org/01903/v1.1.1#SignedProperties";
		public const String xmlRefTypeSignedProperties_v1_2_2 = "http://uri.etsi.org/01903/v1.2.2#SignedProperties";
		public const String xmlRefTypeSignedProperties = "http://uri.etsi.org/01903#SignedProperties";
		public const String xmlRefTypeCountersignedSignature = "http://uri.etsi.org/01903#CountersignedSignature";
		public const String xmlEncryptedKeyType = "http://www.w3.org/2001/04/xmlenc#EncryptedKey";
		public const String xmlMimeTypeXML = "text/xml";
		/// <summary>
		/// Digest URIs are spread over several namespaces: SHA-256 is defined twice, once under the
		/// encryption namespace and once under the signature namespace, and SHA-512 and RIPEMD-160
		/// sit under the encryption namespace. An exact-string match must list every spelling to
		/// accept them all.
		/// </summary>
		public const String xmlDigestMethodSHA1 = "http://www.w3.org/2000/09/xmldsig#sha1";
		public const String xmlDigestMethodMD5 = "http://www.w3.org/2001/04/xmldsig-more#md5";
		public const String xmlDigestMethodSHA224 = "http://www.w3.org/2001/04/xmldsig-more#sha224";
		public const String xmlDigestMethodSHA256 = "http://www.w3.org/2001/04/xmlenc#sha256";
		public const String xmlDigestMethodSHA256_DSig = "http://www.w3.org/2000/09/xmldsig#sha256";
		public const String xmlDigestMethodSHA384 = "http://www.w3.org/2001/04/xmldsig-more#sha384";
		public const String xmlDigestMethodSHA512 = "http://www.w3.org/2001/04/xmlenc#sha512";
		public const String xmlDigestMethodRIPEMD160 = "http://www.w3.org/2001/04/xmlenc#ripemd160";
		public const String xmlDigestMethodWhirlpool = "http://www.w3.org/2007/05/xmldsig-more#whirlpool";
		public const String xmlDigestMethodSHA3_224 = "http://www.w3.org/2007/05/xmldsig-more#sha3-224";
		public const String xmlDigestMethodSHA3_256 = "http://www.w3.org/2007/05/xmldsig-more#sha3-256";
		public const String xmlDigestMethodSHA3_384 = "http://www.w3.org/2007/05/xmldsig-more#sha3-384";
		public const String xmlDigestMethodSHA3_512 = "http://www.w3.org/2007/05/xmldsig-more#sha3-512";
		/// <summary>
		/// The four GOST R 34.11 digest spellings are repeated, in this order, in
		/// xmlDigestMethodGOSTR3411_Vers, and the URN form is the one handed to the
		/// xmlDigestMethodGOSTR3411 object.
		/// </summary>
		public const String xmlDigestMethodGOSTR3411_Draft0 = "http://www.w3.org/2001/04/xmldsig-more#gostr3411";
		public const String xmlDigestMethodGOSTR3411_Draft1 = "http://www.w3.org/2006/10/xmldsig-gost#gostr3411";
		public const String xmlDigestMethodGOSTR3411_Draft2 = "urn:ietf:params:xml:ns:xmlsec-gost:algorithms:gostr3411";
		public const String xmlDigestMethodGOSTR3411_URN = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr3411";
		/// <summary>
		/// The block-cipher methods here use CBC mode, while the three GCM methods sit under the
		/// encryption 1.1 namespace. AES 128, 192 and 256 correspond to the three key sizes named
		/// in the first encryption error text; a key of any other size falls outside these methods.
		/// </summary>
		public const String xmlEncryptionMethod3DES = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
		public const String xmlEncryptionMethodAES128 = "http://www.w3.org/2001/04/xmlenc#aes128-cbc";
		public const String xmlEncryptionMethodAES192 = "http://www.w3.org/2001/04/xmlenc#aes192-cbc";
		public const String xmlEncryptionMethodAES256 = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
		public const String xmlEncryptionMethodDES = "http://www.w3.org/2001/04/xmlenc#des-cbc";
		public const String xmlEncryptionMethodCamellia128 = "http://www.w3.org/2001/04/xmldsig-more#camellia128-cbc";
		public const String xmlEncryptionMethodCamellia192 = "http://www.w3.org/2001/04/xmldsig-more#camellia192-cbc";
		public const String xmlEncryptionMethodCamellia256 = "http://www.w3.org/2001/04/xmldsig-more#camellia256-cbc";
		public const String xmlEncryptionMethodRC4 = "http://www.w3.org/2001/04/xmldsig-more#arcfour";
		public const String xmlEncryptionMethodSEED = "http://www.w3.org/2007/05/xmldsig-more#seed128-cbc";
		public const String xmlEncryptionMethodAES128_GCM = "http://www.w3.org/2009/xmlenc11#aes128-gcm";
		public const String xmlEncryptionMethodAES192_GCM = "http://www.w3.org/2009/xmlenc11#aes192-gcm";
		public const String xmlEncryptionMethodAES256_GCM = "http://www.w3.org/2009/xmlenc11#aes256-gcm";
		/// <summary>
		/// Key-wrap methods carry the wrapping key's algorithm and size. In the standard AES key
		/// wrap the output is the input plus one 8-byte block, so a 16-byte key wraps to 24 bytes;
		/// the encryption error texts state the length rules that decide such cases.
		/// </summary>
		public const String xmlKeyWrapMethod3DES = "http://www.w3.org/2001/04/xmlenc#kw-tripledes";
		public const String xmlKeyWrapMethodAES128 = "http://www.w3.org/2001/04/xmlenc#kw-aes128";
		public const String xmlKeyWrapMethodAES192 = "http://www.w3.org/2001/04/xmlenc#kw-aes192";
		public const String xmlKeyWrapMethodAES256 = "http://www.w3.org/2001/04/xmlenc#kw-aes256";
		public const String xmlKeyWrapMethodCamellia128 = "http://www.w3.org/2001/04/xmldsig-more#kw-camellia128";
		public const String xmlKeyWrapMethodCamellia192 = "http://www.w3.org/2001/04/xmldsig-more#kw-camellia192";
		public const String xmlKeyWrapMethodCamellia256 = "http://www.w3.org/2001/04/xmldsig-more#kw-camellia256";
		public const String xmlKeyWrapMethodSEED = "http://www.w3.org/2007/05/xmldsig-more#kw-seed128";
		/// <summary>
		/// Key transport covers RSA with PKCS#1 v1.5 padding and RSA-OAEP with MGF1; both live
		/// under the encryption namespace.
		/// </summary>
		public const String xmlKeyTransportMethodRSA15 = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
		public const String xmlKeyTransportMethodRSAOAEP = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
		/// <summary>
		/// The two decryption transforms equal xmlDecryptionNamespace followed by "Binary" or
		/// "XML"; the base64, enveloped-signature and null transforms sit under the signature
		/// namespace.
		/// </summary>
		public const String xmlTransformBase64 = "http://www.w3.org/2000/09/xmldsig#base64";
		public const String xmlTransformEnvelopedSignature = "http://www.w3.org/2000/09/xmldsig#enveloped-signature";
		public const String xmlTransformNull = "http://www.w3.org/2000/09/xmldsig#null";
		public const String xmlTransformDecryptBinary = "http://www.w3.org/2002/07/decrypt#Binary";
		public const String xmlTransformDecryptXML = "http://www.w3.org/2002/07/decrypt#XML";
		/// <summary>
		/// The minimal canonicalization URI is under the signature namespace and corresponds to
		/// xcmMinCanon; it has no version table, unlike the other canonicalization methods below.
		/// </summary>
		public const String xmlCanonicalizationMinimal = "http://www.w3.org/2000/09/xmldsig#minimal";
		/// <summary>
		/// Signature algorithm URIs join the key algorithm and the hash. DSA with SHA-256 sits
		/// under the signature 1.1 namespace, while the RSA variants mostly sit under the extra
		/// signature namespace.
		/// </summary>
		public const String xmlSignatureAlgorithmDSASHA1 = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
		public const String xmlSignatureAlgorithmDSASHA256 = "http://www.w3.org/2009/xmldsig11#dsa-sha256";
		public const String xmlSignatureAlgorithmRSASHA1 = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
		public const String xmlSignatureAlgorithmRSAMD5 = "http://www.w3.org/2001/04/xmldsig-more#rsa-md5";
		public const String xmlSignatureAlgorithmRSASHA224 = "http://www.w3.org/2007/05/xmldsig-more#rsa-sha224";
		public const String xmlSignatureAlgorithmRSASHA256 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
		public const String xmlSignatureAlgorithmRSASHA384 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";
		public const String xmlSignatureAlgorithmRSASHA512 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";
		public const String xmlSignatureAlgorithmRSARIPEMD160 = "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160";
		/// <summary>
		/// xmlSignatureAlgorithmRSARIPEMD160Typo differs from the line above only by a '/' where
		/// that one has '#', so both spellings are defined as separate identifiers.
		/// </summary>
		public const String xmlSignatureAlgorithmRSARIPEMD160Typo = "http://www.w3.org/2001/04/xmldsig-more/rsa-ripemd160";
		public const String xmlSignatureAlgorithmRSAWhirlpool = "http://www.w3.org/2007/05/xmldsig-more#rsa-whirlpool";
		public const String xmlSignatureAlgorithmECDSASHA1 = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1";
		public const String xmlSignatureAlgorithmECDSASHA224 = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224";
		public const String xmlSignatureAlgorithmECDSASHA256 = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256";
		public const String xmlSignatureAlgorithmECDSASHA384 = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384";
		public const String xmlSignatureAlgorithmECDSASHA512 = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512";
		public const String xmlSignatureAlgorithmECDSARIPEMD160 = "http://www.w3.org/2007/05/xmldsig-more#ecdsa-ripemd160";
		public const String xmlSignatureAlgorithmECDSAWhirlpool = "http://www.w3.org/2007/05/xmldsig-more#ecdsa-whirlpool";
		/// <summary>
		/// GOST R 34.10 signature URIs come in several draft and URN spellings. The 94 pair and the
		/// 2001 set are repeated in the two _Vers arrays below, in the same order as declared here.
		/// </summary>
		public const String xmlSignatureAlgorithmGOSTR341094_GOSTR3411_Draft0 = "http://www.w3.org/2001/04/xmldsig-more#gostr341094-gostr3411";
		public const String xmlSignatureAlgorithmGOSTR341094_GOSTR3411_Draft1 = "http://www.w3.org/2001/04/xmldsig-gost#gostr341094-gostr3411";
		public const String xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_Draft0 = "http://www.w3.org/2001/04/xmldsig-more#gostr34102001-gostr3411";
		public const String xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_Draft1 = "http://www.w3.org/2006/10/xmldsig-gost#gostr34102001-gostr3411";
		public const String xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_Draft2 = "urn:ietf:params:xml:ns:xmlsec-gost:algorithms:gostr34102001-gostr3411";
		public const String xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_URN = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102001-gostr3411";
		/// <summary>
		/// xmlSignatureAlgorithmRSAPSS names PSS without a fixed hash, and the hash-specific
		/// entries fix both hash and MGF1; xmlMaskGenerationFunctionMGF1 names the mask function on
		/// its own, which a PSS parameters block can refer to.
		/// </summary>
		public const String xmlSignatureAlgorithmRSAPSS = "http://www.w3.org/2007/05/xmldsig-more#rsa-pss";
		public const String xmlSignatureAlgorithmRSAPSS_MD5_MGF1 = "http://www.w3.org/2007/05/xmldsig-more#md5-rsa-MGF1";
		public const String xmlSignatureAlgorithmRSAPSS_SHA1_MGF1 = "http://www.w3.org/2007/05/xmldsig-more#sha1-rsa-MGF1";
		public const String xmlSignatureAlgorithmRSAPSS_SHA224_MGF1 = "http://www.w3.org/2007/05/xmldsig-more#sha224-rsa-MGF1";
		public const String xmlSignatureAlgorithmRSAPSS_SHA256_MGF1 = "http://www.w3.org/2007/05/xmldsig-more#sha256-rsa-MGF1";
		public const String xmlSignatureAlgorithmRSAPSS_SHA384_MGF1 = "http://www.w3.org/2007/05/xmldsig-more#sha384-rsa-MGF1";
		public const String xmlSignatureAlgorithmRSAPSS_SHA512_MGF1 = "http://www.w3.org/2007/05/xmldsig-more#sha512-rsa-MGF1";
		public const String xmlSignatureAlgorithmRSAPSS_RIPEMD160_MGF1 = "http://www.w3.org/2007/05/xmldsig-more#ripemd160-rsa-MGF1";
		public const String xmlSignatureAlgorithmRSAPSS_Whirlpool_MGF1 = "http://www.w3.org/2007/05/xmldsig-more#whirlpool-rsa-MGF1";
		public const String xmlMaskGenerationFunctionMGF1 = "http://www.w3.org/2007/05/xmldsig-more#MGF1";
		/// <summary>
		/// HMAC-SHA1 sits under the base signature namespace and the other HMAC variants under the
		/// extra signature namespace, so the two groups cannot be told apart by one namespace test.
		/// </summary>
		public const String xmlSignatureHMACSHA1 = "http://www.w3.org/2000/09/xmldsig#hmac-sha1";
		public const String xmlSignatureHMACMD5 = "http://www.w3.org/2001/04/xmldsig-more#hmac-md5";
		public const String xmlSignatureHMACSHA224 = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha224";
		public const String xmlSignatureHMACSHA256 = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256";
		public const String xmlSignatureHMACSHA384 = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha384";
		public const String xmlSignatureHMACSHA512 = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha512";
		public const String xmlSignatureHMACRIPEMD160 = "http://www.w3.org/2001/04/xmldsig-more#hmac-ripemd160";
		/// <summary>
		/// Most KeyInfo type URIs equal xmlSignatureNamespace followed by the element name, e.g.
		/// "RSAKeyValue"; the GOST one adds a path segment, and a separate URN form exists for it.
		/// </summary>
		public const String xmlKeyInfoDSA = "http://www.w3.org/2000/09/xmldsig#DSAKeyValue";
		public const String xmlKeyInfoRSA = "http://www.w3.org/2000/09/xmldsig#RSAKeyValue";
		public const String xmlKeyInfoGOST = "http://www.w3.org/2000/09/xmldsig#KeyValue/GostKeyValue";
		public const String xmlKeyInfoGOST_URN = "urn:ietf:params:xml:ns:cpxmlsec:GOSTKeyValue";
		public const String xmlKeyInfoX509Data = "http://www.w3.org/2000/09/xmldsig#X509Data";
		public const String xmlKeyInfoPGPData = "http://www.w3.org/2000/09/xmldsig#PGPData";
		public const String xmlKeyInfoSPKIData = "http://www.w3.org/2000/09/xmldsig#SPKIData";
		public const String xmlKeyInfoMgmtData = "http://www.w3.org/2000/09/xmldsig#MgmtData";
		public const String xmlKeyInfoRawX509Certificate = "http://www.w3.org/2000/09/xmldsig#rawX509Certificate";
		public const String xmlKeyInfoPKCS7signedData = "http://www.w3.org/2001/04/xmldsig-more#PKCS7signedData";
		public const String xmlKeyInfoRawPKCS7signedData = "http://www.w3.org/2001/04/xmldsig-more#rawPKCS7signedData";
		/// <summary>
		/// The key derivation methods sit under the encryption 1.1 namespace; a method outside
		/// those supported is reported with SB_XML_ERROR_KEY_DERIVATION_METHOD_NOT_SUPPORTED, whose
		/// text also appears in SXMLKeyDerivationMethodNotSupported.
		/// </summary>
		public const String xmlDeriveMethodConcatKDF = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
		public const String xmlDeriveMethodPBKDF2 = "http://www.w3.org/2009/xmlenc11#pbkdf2";
		/// <summary>
		/// EC and DER-encoded key values are KeyInfo types of the signature 1.1 namespace, not of
		/// the base signature namespace used by the DSA and RSA types above.
		/// </summary>
		public const String xmlKeyInfoECKeyValue = "http://www.w3.org/2009/xmldsig11#ECKeyValue";
		public const String xmlKeyInfoDEREncodedKeyValue = "http://www.w3.org/2009/xmldsig11#DEREncodedKeyValue";
		/// <summary>
		/// Reference types for Object, Manifest and SignatureProperties are the signature
		/// namespace's base followed by the element name; a Reference's Type attribute would carry
		/// one of these to say what it points to.
		/// </summary>
		public const String xmlReferenceObject = "http://www.w3.org/2000/09/xmldsig#Object";
		public const String xmlReferenceManifest = "http://www.w3.org/2000/09/xmldsig#Manifest";
		public const String xmlReferenceSignatureProperties = "http://www.w3.org/2000/09/xmldsig#SignatureProperties";
		public const String xmlReferenceSignatureProperty = "http://www.w3.org/2000/02/xmldsig#SignatureProperty";
		/// <summary>
		/// WS-Security token-profile identifiers: the encoding type, the STR transform and the
		/// binary security token value types. A value type outside these matches the case reported
		/// by SB_SOAP_ERROR_WSSE_INVALID_BINARY_SECURITY_TOKEN_VALUE_TYPE.
		/// </summary>
		public const String xmlWSSEncodingBase64Binary = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
		public const String xmlWSSTransformSTR = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#STR-Transform";
		public const String xmlWSSBinaryTokenPKCS7 = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#PKCS7";
		public const String xmlWSSBinaryTokenX509v3 = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
		public const String xmlWSSBinaryTokenX509v1 = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v1";
		public const String xmlWSSBinaryTokenX509PKIPathv1 = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1";
		public const String xmlWSSBinaryTokenX509SubjectKeyIdentifier = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509SubjectKeyIdentifier";
		/// <summary>
		/// Names starting with S are complete messages, names starting with SF are composite-format
		/// strings with numbered placeholders. The SXMLNo... texts repeat entries of
		/// XmlErrorDescriptions2 as separate literals, so editing one does not change the other.
		/// </summary>
		public const String SXMLNoNodeAvailable = "No XML node available.";
		public const String SXMLNoDocumentAvailable = "No XML document available.";
		public const String SXMLNoElementAvailable = "No XML element available.";
		public const String SXMLNoNodeListAvailable = "No XML node list available.";
		public const String SXMLNoKeyDataAvailable = "No key data available.";
		public const String SXMLInvalidNode = "Invalid XML node.";
		public const String SXMLInvalidElement = "Invalid XML element.";
		public const String SXMLNoInclusiveNamespacesPrefixList = "Canonicalization method doesn't support InclusiveNamespaces PrefixList.";
		/// <summary>
		/// Formatting SFXMLElementNotFound with the argument "Signature" gives "XML element
		/// 'Signature' not found."; SFXMLIndexOutOfBounds with 5 gives "Index out of bounds (5).".
		/// </summary>
		public const String SFXMLElementNotFound = "XML element '{0}' not found.";
		public const String SFXMLIndexOutOfBounds = "Index out of bounds ({0}).";
		/// <summary>
		/// These two take a prefix and a local name: formatting with "ds" and "Signature" gives
		/// "Invalid XML element: expected ds:Signature element" for the first and "Invalid XML
		/// element: ds:Signature" for the second.
		/// </summary>
		public const String SFXMLInvalidElementExpectedElementNS = "Invalid XML element: expected {0}:{1} element";
		public const String SFXMLInvalidElementNS = "Invalid XML element: {0}:{1}";
		public const String SFXMLUnexpectedElement = "Unexpected XML element: {0}";
		public const String SFXMLCertificateLoadFailedFromAsyncState = "Failed to load certificate from async state: {0}";
		public const String SXMLKeyDerivationMethodNotSupported = "Specified key derivation method is not supported";
		/// <summary>
		/// Each specification family has an undated _Latest URI followed by dated ones. The dated
		/// values reappear in the matching _Vers array further down, written again as literals
		/// rather than referring to these constants.
		/// </summary>
		public const String xmlEncryption_Latest = "http://www.w3.org/TR/xmlenc-core/";
		public const String xmlEncryption_20021210 = "http://www.w3.org/TR/2002/REC-xmlenc-core-20021210/";
		public const String xmlEncryption_20021003 = "http://www.w3.org/TR/2002/PR-xmlenc-core-20021003/";
		public const String xmlSignature_Latest = "http://www.w3.org/TR/xmldsig-core/";
		public const String xmlSignature_20020212 = "http://www.w3.org/TR/2002/REC-xmldsig-core-20020212/";
		public const String xmlSignature_RFC3275 = "http://www.ietf.org/rfc/rfc3275.txt";
		public const String xmlSignature_20010820 = "http://www.w3.org/TR/2001/PR-xmldsig-core-20010820/";
		public const String xmlSignature_20010419 = "http://www.w3.org/TR/2001/CR-xmldsig-core-20010419/";
		public const String xmlSignature_RFC3075 = "http://www.ietf.org/rfc/rfc3075.txt";
		public const String xmlXSLT_Latest = "http://www.w3.org/TR/xslt";
		public const String xmlXSLT_19991116 = "http://www.w3.org/TR/1999/REC-xslt-19991116";
		public const String xmlXSLT_19991008 = "http://www.w3.org/TR/1999/PR-xslt-19991008";
		public const String xmlXSLT_19990813 = "http://www.w3.org/1999/08/WD-xslt-19990813";
		public const String xmlXSLT_19990709 = "http://www.w3.org/1999/07/WD-xslt-19990709";
		public const String xmlXSLT_19990421 = "http://www.w3.org/TR/1999/WD-xslt-19990421";
		public const String xmlXSLT_19981216 = "http://www.w3.org/TR/1998/WD-xsl-19981216";
		public const String xmlXSLT_19980818 = "http://www.w3.org/TR/1998/WD-xsl-19980818";
		public const String xmlXPath_Latest = "http://www.w3.org/TR/xpath";
		public const String xmlXPath_19991116 = "http://www.w3.org/TR/1999/REC-xpath-19991116";
		public const String xmlXPath_19991008 = "http://www.w3.org/TR/1999/PR-xpath-19991008";
		public const String xmlXPath_19990813 = "http://www.w3.org/1999/08/WD-xpath-19990813";
		public const String xmlXPath_19990709 = "http://www.w3.org/1999/07/WD-xpath-19990709";
		public const String xmlXPath_19990421 = "http://www.w3.org/TR/1999/WD-xslt-19990421";
		public const String xmlXPathFilter2_Latest = "http://www.w3.org/TR/xmldsig-filter2";
		public const String xmlXPathFilter2_20021108 = "http://www.w3.org/TR/2002/REC-xmldsig-filter2-20021108";
		public const String xmlXPathFilter2_20020827 = "http://www.w3.org/TR/2002/PR-xmldsig-filter2-20020827";
		public const String xmlXPathFilter2_20020718 = "http://www.w3.org/TR/2002/CR-xmldsig-filter2-20020718";
		public const String xmlXPathFilter2_20020620 = "http://www.w3.org/TR/2002/WD-xmldsig-filter2-20020620";
		public const String xmlXPathFilter2_20020425 = "http://www.w3.org/TR/2002/WD-xmldsig-filter2-20020425";
		/// <summary>
		/// The last two filter-2 entries are namespace forms, not document addresses; the first of
		/// them equals xmlXPathFilter2Namespace and is the first argument of the xmlXPathFilter2
		/// object.
		/// </summary>
		public const String xmlXPathFilter2_200206 = "http://www.w3.org/2002/06/xmldsig-filter2";
		public const String xmlXPathFilter2_200204 = "http://www.w3.org/2002/04/xmldsig-filter2";
		public const String xmlCanonicalization_Latest = "http://www.w3.org/TR/xml-c14n";
		/// <summary>
		/// Three constants, one per canonicalization family, all hold the same "#WithComments"
		/// anchor; the with-comments objects below receive the anchor as a literal rather than
		/// through these names.
		/// </summary>
		public const String xmlCanonicalizationWithComments_Anchor = "#WithComments";
		public const String xmlCanonicalization_20010315 = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
		public const String xmlCanonicalization_20010119 = "http://www.w3.org/TR/2001/PR-xml-c14n-20010119";
		public const String xmlCanonicalization_20001212 = "http://www.w3.org/TR/2000/CR-xml-c14n-20001212";
		public const String xmlCanonicalization_20001026 = "http://www.w3.org/TR/2000/CR-xml-c14n-20001026";
		public const String xmlCanonicalization_20001011 = "http://www.w3.org/TR/2000/WD-xml-c14n-20001011";
		public const String xmlCanonicalization_20000907 = "http://www.w3.org/TR/2000/WD-xml-c14n-20000907";
		public const String xmlCanonicalization_20000710 = "http://www.w3.org/TR/2000/WD-xml-c14n-20000710";
		public const String xmlCanonicalization_20000613 = "http://www.w3.org/TR/2000/WD-xml-c14n-20000613";
		public const String xmlCanonicalization_20000601 = "http://www.w3.org/TR/2000/WD-xml-c14n-20000601";
		public const String xmlCanonicalization_20000119 = "http://www.w3.org/TR/2000/WD-xml-c14n-20000119";
		public const String xmlCanonicalization_19991115 = "http://www.w3.org/TR/1999/WD-xml-c14n-19991115";
		public const String xmlCanonicalization_19991109 = "http://www.w3.org/TR/1999/WD-xml-c14n-19991109";
		public const String xmlCanonicalization_19990729 = "http://www.w3.org/1999/07/WD-xml-c14n-19990729";
		public const String xmlCanonicalizationExcl_Latest = "http://www.w3.org/TR/xml-exc-c14n/";
		public const String xmlCanonicalizationExclWithComments_Anchor = "#WithComments";
		public const String xmlCanonicalizationExcl_20020718 = "http://www.w3.org/TR/2002/REC-xml-exc-c14n-20020718/";
		public const String xmlCanonicalizationExcl_20020524 = "http://www.w3.org/TR/2002/PR-xml-exc-c14n-20020524/";
		public const String xmlCanonicalizationExcl_20020212 = "http://www.w3.org/TR/2002/CR-xml-exc-c14n-20020212";
		public const String xmlCanonicalizationExcl_20011120 = "http://www.w3.org/TR/2001/WD-xml-exc-c14n-20011120";
		/// <summary>
		/// xmlCanonicalizationExcl_200110_Def is the same string as
		/// xmlExclCanonicalizationNamespace, with a trailing '#'; the form without '#' on the line
		/// above is a distinct string and is kept as a separate entry.
		/// </summary>
		public const String xmlCanonicalizationExcl_200110 = "http://www.w3.org/2001/10/xml-exc-c14n";
		public const String xmlCanonicalizationExcl_200110_Def = "http://www.w3.org/2001/10/xml-exc-c14n#";
		public const String xmlCanonicalization_v1_1_Latest = "http://www.w3.org/TR/xml-c14n11";
		public const String xmlCanonicalizationWithComments_v1_1_Anchor = "#WithComments";
		public const String xmlCanonicalization_v1_1_20080502 = "http://www.w3.org/TR/2008/REC-xml-c14n11-20080502";
		public const String xmlCanonicalization_v1_1_20080129 = "http://www.w3.org/TR/2008/PR-xml-c14n11-20080129";
		public const String xmlCanonicalization_v1_1_20070621 = "http://www.w3.org/TR/2007/CR-xml-c14n11-20070621";
		public const String xmlCanonicalization_v1_1_20061220 = "http://www.w3.org/TR/2006/WD-xml-c14n11-20061220";
		public const String xmlCanonicalization_v1_1_20060915 = "http://www.w3.org/TR/2006/WD-xml-c14n11-20060915";
		/// <summary>
		/// The 1.1 family has a URN form besides its document URIs, and
		/// xmlCanonicalization_v1_1_Def is a further form that is not part of
		/// xmlCanonicalization_v1_1_Vers.
		/// </summary>
		public const String xmlCanonicalization_v1_1_URN = "urn:xml-dsig:transformation:v1.1";
		public const String xmlCanonicalization_v1_1_Def = "http://www.w3.org/2006/12/xml-c14n11";
		public const String xmlCanonicalization_v2_Latest = "http://www.w3.org/TR/xml-c14n2";
		public const String xmlCanonicalization_v2_20100831 = "http://www.w3.org/TR/2010/WD-xml-c14n2-20100831";
		public const String xmlCanonicalization_v2_20100304 = "http://www.w3.org/TR/2010/WD-xml-c14n2-20100304";
		public const String xmlCanonicalization_v2_20091022 = "http://www.w3.org/TR/2009/WD-xml-c14n2-20091022";
		/// <summary>
		/// The 1.2 envelope _Latest constant and the next one hold the same string, which also
		/// heads xmlSOAPEnvelopeNamespace_v1_2_Vers.
		/// </summary>
		public const String xmlSOAPEnvelopeNamespace_v1_2_Latest = "http://www.w3.org/2003/05/soap-envelope";
		public const String xmlSOAPEnvelopeNamespace_v1_2_200305 = "http://www.w3.org/2003/05/soap-envelope";
		public const String xmlSOAPEnvelopeNamespace_v1_2_200212 = "http://www.w3.org/2002/12/soap-envelope";
		public const String xmlSOAPEnvelopeNamespace_v1_2_200205 = "http://www.w3.org/2002/06/soap-envelope";
		public const String xmlSOAPEnvelopeNamespace_v1_2_200112 = "http://www.w3.org/2001/12/soap-envelope";
		public const String xmlSOAPEnvelopeNamespace_v1_2_200109 = "http://www.w3.org/2001/09/soap-envelope";
		public const String xmlSOAPEnvelopeNamespace_v1_2_200106 = "http://www.w3.org/2001/06/soap-envelope";

		/// <summary>
		/// Unlike the const strings, the _Vers arrays and the TElVersionURI objects are static
		/// fields created during type initialization. Static field initializers run in textual
		/// order, so these arrays must stay above the objects that take them; moved below, the
		/// objects would receive null.
		/// </summary>
		public static String[] xmlEncryptionVers = new String[] { "http://www.w3.org/TR/2002/REC-xmlenc-core-20021210/", "http://www.w3.org/TR/2002/PR-xmlenc-core-20021003/" };
		public static String[] xmlSignatureVers = new String[] { "http://www.w3.org/TR/2002/REC-xmldsig-core-20020212/", "http://www.ietf.org/rfc/rfc3275.txt", "http://www.w3.org/TR/2001/PR-xmldsig-core-20010820/", "http://www.w3.org/TR/2001/CR-xmldsig-core-20010419/", "http://www.ietf.org/rfc/rfc3075.txt" };
		public static String[] xmlXSLTVers = new String[] { "http://www.w3.org/TR/1999/REC-xslt-19991116", "http://www.w3.org/TR/1999/PR-xslt-19991008", "http://www.w3.org/1999/08/WD-xslt-19990813", "http://www.w3.org/1999/07/WD-xslt-19990709", "http://www.w3.org/TR/1999/WD-xslt-19990421", "http://www.w3.org/TR/1998/WD-xsl-19981216", "http://www.w3.org/TR/1998/WD-xsl-19980818" };
		public static String[] xmlXPathVers = new String[] { "http://www.w3.org/TR/1999/REC-xpath-19991116", "http://www.w3.org/TR/1999/PR-xpath-19991008", "http://www.w3.org/1999/08/WD-xpath-19990813", "http://www.w3.org/1999/07/WD-xpath-19990709", "http://www.w3.org/TR/1999/WD-xslt-19990421" };
		public static String[] xmlXPathFilter2Vers = new String[] { "http://www.w3.org/TR/2002/REC-xmldsig-filter2-20021108", "http://www.w3.org/TR/2002/PR-xmldsig-filter2-20020827", "http://www.w3.org/TR/2002/CR-xmldsig-filter2-20020718", "http://www.w3.org/TR/2002/WD-xmldsig-filter2-20020620", "http://www.w3.org/TR/2002/WD-xmldsig-filter2-20020425", "http://www.w3.org/2002/06/xmldsig-filter2", "http://www.w3.org/2002/04/xmldsig-filter2" };
		/// <summary>
		/// The canonicalization table lists thirteen dated URIs and leaves out the undated _Latest
		/// value; none of its entries carries the "#WithComments" anchor.
		/// </summary>
		public static String[] xmlCanonicalizationVers = new String[] { "http://www.w3.org/TR/2001/REC-xml-c14n-20010315", "http://www.w3.org/TR/2001/PR-xml-c14n-20010119", "http://www.w3.org/TR/2000/CR-xml-c14n-20001212", "http://www.w3.org/TR/2000/CR-xml-c14n-20001026", "http://www.w3.org/TR/2000/WD-xml-c14n-20001011", "http://www.w3.org/TR/2000/WD-xml-c14n-20000907", "http://www.w3.org/TR/2000/WD-xml-c14n-20000710", "http://www.w3.org/TR/2000/WD-xml-c14n-20000613", "http://www.w3.org/TR/2000/WD-xml-c14n-20000601", "http://www.w3.org/TR/2000/WD-xml-c14n-20000119", "http://www.w3.org/TR/1999/WD-xml-c14n-19991115", "http://www.w3.org/TR/1999/WD-xml-c14n-19991109", "http://www.w3.org/1999/07/WD-xml-c14n-19990729" };
		public static String[] xmlCanonicalizationExclVers = new String[] { "http://www.w3.org/TR/2002/REC-xml-exc-c14n-20020718/", "http://www.w3.org/TR/2002/PR-xml-exc-c14n-20020524/", "http://www.w3.org/TR/2002/CR-xml-exc-c14n-20020212", "http://www.w3.org/TR/2001/WD-xml-exc-c14n-20011120", "http://www.w3.org/2001/10/xml-exc-c14n", "http://www.w3.org/2001/10/xml-exc-c14n#" };
		public static String[] xmlCanonicalization_v1_1_Vers = new String[] { "http://www.w3.org/TR/2008/REC-xml-c14n11-20080502", "http://www.w3.org/TR/2008/PR-xml-c14n11-20080129", "http://www.w3.org/TR/2007/CR-xml-c14n11-20070621", "http://www.w3.org/TR/2006/WD-xml-c14n11-20061220", "http://www.w3.org/TR/2006/WD-xml-c14n11-20060915", "urn:xml-dsig:transformation:v1.1" };
		public static String[] xmlCanonicalization_v2_Vers = new String[] { "http://www.w3.org/TR/2010/WD-xml-c14n2-20100831", "http://www.w3.org/TR/2010/WD-xml-c14n2-20100304", "http://www.w3.org/TR/2009/WD-xml-c14n2-20091022" };
		/// <summary>
		/// The three GOST arrays repeat, in declaration order, the spellings declared earlier: four
		/// for the digest, two for the 94 signature and four for the 2001 signature.
		/// </summary>
		public static String[] xmlDigestMethodGOSTR3411_Vers = new String[] { "http://www.w3.org/2001/04/xmldsig-more#gostr3411", "http://www.w3.org/2006/10/xmldsig-gost#gostr3411", "urn:ietf:params:xml:ns:xmlsec-gost:algorithms:gostr3411", "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr3411" };
		public static String[] xmlSignatureAlgorithmGOSTR341094_GOSTR3411_Vers = new String[] { "http://www.w3.org/2001/04/xmldsig-more#gostr341094-gostr3411", "http://www.w3.org/2001/04/xmldsig-gost#gostr341094-gostr3411" };
		public static String[] xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_Vers = new String[] { "http://www.w3.org/2001/04/xmldsig-more#gostr34102001-gostr3411", "http://www.w3.org/2006/10/xmldsig-gost#gostr34102001-gostr3411", "urn:ietf:params:xml:ns:xmlsec-gost:algorithms:gostr34102001-gostr3411", "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102001-gostr3411" };
		public static String[] xmlSOAPEnvelopeNamespace_v1_2_Vers = new String[] { "http://www.w3.org/2003/05/soap-envelope", "http://www.w3.org/2002/12/soap-envelope", "http://www.w3.org/2002/06/soap-envelope", "http://www.w3.org/2001/12/soap-envelope", "http://www.w3.org/2001/09/soap-envelope", "http://www.w3.org/2001/06/soap-envelope" };
		/// <summary>
		/// Each object receives a first URI, a second URI equal to the family's _Latest constant,
		/// and the family's version array. For encryption, signature, XSLT, XPath and
		/// canonicalization the first URI equals the array's first entry.
		/// </summary>
		public static TElVersionURI xmlEncryption = new TElVersionURI("http://www.w3.org/TR/2002/REC-xmlenc-core-20021210/", "http://www.w3.org/TR/xmlenc-core/", xmlEncryptionVers);
		public static TElVersionURI xmlSignature = new TElVersionURI("http://www.w3.org/TR/2002/REC-xmldsig-core-20020212/", "http://www.w3.org/TR/xmldsig-core/", xmlSignatureVers);
		public static TElVersionURI xmlXSLT = new TElVersionURI("http://www.w3.org/TR/1999/REC-xslt-19991116", "http://www.w3.org/TR/xslt", xmlXSLTVers);
		public static TElVersionURI xmlXPath = new TElVersionURI("http://www.w3.org/TR/1999/REC-xpath-19991116", "http://www.w3.org/TR/xpath", xmlXPathVers);
		/// <summary>
		/// For XPath Filter 2 the first argument is the namespace form that sits sixth in
		/// xmlXPathFilter2Vers, not the array's first entry.
		/// </summary>
		public static TElVersionURI xmlXPathFilter2 = new TElVersionURI("http://www.w3.org/2002/06/xmldsig-filter2", "http://www.w3.org/TR/xmldsig-filter2", xmlXPathFilter2Vers);
		public static TElVersionURI xmlCanonicalization = new TElVersionURI("http://www.w3.org/TR/2001/REC-xml-c14n-20010315", "http://www.w3.org/TR/xml-c14n", xmlCanonicalizationVers);
		/// <summary>
		/// Built from the xmlCanonicalization object and the anchor text, so it depends on that
		/// field being initialized first; declared above it, this constructor would receive null.
		/// The exclusive and 1.1 with-comments objects below rely on the same order.
		/// </summary>
		public static TElVersionURI xmlCanonicalizationWithComments = new TElVersionURI(xmlCanonicalization, "#WithComments");
		/// <summary>
		/// The exclusive form's first argument is the '#'-terminated namespace, which is the last
		/// entry of xmlCanonicalizationExclVers.
		/// </summary>
		public static TElVersionURI xmlCanonicalizationExcl = new TElVersionURI("http://www.w3.org/2001/10/xml-exc-c14n#", "http://www.w3.org/TR/xml-exc-c14n/", xmlCanonicalizationExclVers);
		public static TElVersionURI xmlCanonicalizationExclWithComments = new TElVersionURI(xmlCanonicalizationExcl, "#WithComments");
		/// <summary>
		/// The 1.1 form's first argument is xmlCanonicalization_v1_1_Def, which does not appear in
		/// xmlCanonicalization_v1_1_Vers.
		/// </summary>
		public static TElVersionURI xmlCanonicalization_v1_1 = new TElVersionURI("http://www.w3.org/2006/12/xml-c14n11", "http://www.w3.org/TR/xml-c14n11", xmlCanonicalization_v1_1_Vers);
		public static TElVersionURI xmlCanonicalizationWithComments_v1_1 = new TElVersionURI(xmlCanonicalization_v1_1, "#WithComments");
		/// <summary>
		/// For the second canonicalization version, both URI arguments are the undated _Latest
		/// string, which is not in xmlCanonicalization_v2_Vers.
		/// </summary>
		public static TElVersionURI xmlCanonicalization_v2 = new TElVersionURI("http://www.w3.org/TR/xml-c14n2", "http://www.w3.org/TR/xml-c14n2", xmlCanonicalization_v2_Vers);
		/// <summary>
		/// The three GOST objects pass the same string in both URI positions: the URN spelling for
		/// the digest and the 2001 signature (last entry of their arrays) and the second spelling
		/// for the 94 signature.
		/// </summary>
		public static TElVersionURI xmlDigestMethodGOSTR3411 = new TElVersionURI("urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr3411", "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr3411", xmlDigestMethodGOSTR3411_Vers);
		public static TElVersionURI xmlSignatureAlgorithmGOSTR341094_GOSTR3411 = new TElVersionURI("http://www.w3.org/2001/04/xmldsig-gost#gostr341094-gostr3411", "http://www.w3.org/2001/04/xmldsig-gost#gostr341094-gostr3411", xmlSignatureAlgorithmGOSTR341094_GOSTR3411_Vers);
		public static TElVersionURI xmlSignatureAlgorithmGOSTR34102001_GOSTR3411 = new TElVersionURI("urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102001-gostr3411", "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102001-gostr3411", xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_Vers);
		/// <summary>
		/// The 1.2 envelope object passes the _Latest string in both URI positions; it is also the
		/// first entry of xmlSOAPEnvelopeNamespace_v1_2_Vers.
		/// </summary>
		public static TElVersionURI xmlSOAPEnvelopeNamespace_v1_2 = new TElVersionURI("http://www.w3.org/2003/05/soap-envelope", "http://www.w3.org/2003/05/soap-envelope", xmlSOAPEnvelopeNamespace_v1_2_Vers);
		/// <summary>
		/// Each description array has exactly as many entries as codes from its group's first to
		/// last code, so read in order, entry k lines up with code first + k. Adding, removing or
		/// reordering an entry shifts every later text onto the wrong code.
		/// </summary>
		internal static readonly String[] XmlErrorDescriptions1 = new String[] { "Internal error", "Not implemented", "Index out of bounds", "Invalid parameter" };
		/// <summary>
		/// Entries 2 and 5 carry the same text, "No XML element available.", lining up with
		/// SB_XML_ERROR_NO_ELEMENT_PARAMETER (725003) and SB_XML_ERROR_NO_ELEMENT (725006); the
		/// node pair at 725004 and 725007 likewise share a text.
		/// </summary>
		internal static readonly String[] XmlErrorDescriptions2 = new String[] { "No XML document available.", "No XML element available.", "No XML node available.", "No XML node list available.", "No XML element available.", "No XML node available.", "Invalid XML node.", "Invalid XML element.", "XML element not found", "XML node not found", "Unexpected XML element" };
		internal static readonly String[] XmlErrorDescriptions3 = new String[] { "Invalid character", "Unexpected end of file or invalid stream position", "Encoding is not set", "Malformed sequence", "Invalid sequence", "Invalid char" };
		internal static readonly String[] XmlErrorDescriptions4 = new String[] { "XML parse error", "Cannot create a document with empty root tag name", "Cannot create an element with empty tag name", "Cannot create an entity with empty name", "Failed to reload node data", "Failed to load raw data", "Node cannot have child elements", "Wrong document node", "Invalid node type", "Node has a parent", "Node parent refers to itself", "Invalid attribute quote", "Invalid offset parameter", "Canonical form must be encoded using UTF-8", "Cannot override the default prefix", "Invalid canonicalization method", "No canonicalization method used" };
		internal static readonly String[] XmlErrorDescriptions5 = new String[] { "Invalid XPath node type", "Invalid XPath variable value" };
		internal static readonly String[] XmlUtilsErrorDescriptions = new String[] { "Failed to encode to Base64", "Failed to decode from Base64", "Failed to extract Id (invalid local URI)", "Failed to parse XML date and time", "Unsupported data and time format" };
		internal static readonly String[] XmlSecurityErrorDescriptions1 = new String[] { "Invalid public key", "No signing certificate", "Unsupported hash algorithm", "Unsupported EC field type", "Mask generation function is unknown or unsupported", "Unsupported prime number type" };
		/// <summary>
		/// Twenty-three entries for 725770 to 725792. SB_XML_ERROR_NO_RSA_PSS_PARAMETERS is 725786,
		/// sixteen past the first code, and lines up with the seventeenth entry, "RSA-PSS
		/// parameters expected".
		/// </summary>
		internal static readonly String[] XmlSecurityErrorDescriptions2 = new String[] { "No key data available.", "HMAC key data expected", "DSA key data expected", "RSA key data expected", "ECDSA key data expected", "GOST R 34.10-94 key data expected", "GOST R 34.10-2001 key data expected", "Invalid key data", "HMAC method not supported", "Signature method not supported for this certificate type", "Unsupported signature algorithm", "Bad asynchronous operation state", "Pre-signed signature element not found", "Async mode is not supported for this signature method type", "Timestamping failed", "Signature not loaded or already removed", "RSA-PSS parameters expected", "Too many QualifyingProperties elements", "SignatureProperties element exist in more than one QualifyingProperties", "SignatureProperties element does not exist in QualifyingProperties", "Failed to load certificate from async state", "Unsupported certificate public key algorithm", "Remote signing failed" };
		/// <summary>
		/// Twenty-six entries for 726017 to 726042. SB_XML_ERROR_INVALID_AES_WRAPPED_KEY_LENGTH
		/// (726019) lines up with the third entry, which states the multiple-of-8-bytes rule for
		/// key-wrap data.
		/// </summary>
		internal static readonly String[] XmlEncryptionErrorDescriptions = new String[] { "The length of AES key is either 128, 192 or 256 bits", "The length of Camellia key is either 128, 192 or 256 bits", "The length of the data in Key Wrap must be 8, 16, 24 and etc. bytes", "xedtExternal mode not allowed for Node encryption", "xedtExternal mode not allowed for Node list encryption", "xedtElement mode not allowed for Node list encryption", "xedtElement mode not allowed for Binary encryption", "xedtContent mode not allowed for Binary encryption", "EncryptedData not loaded", "No Key Encryption Key (KEK) data available", "Invalid Key Encryption Key (KEK) data", "The Key Wrap method is incorrect for the current Key Encryption Key (KEK)", "The encryption method is incorrect", "", "Unsupported Key Encryption Key (KEK) type", "Unsupported Key Encryption Key (KEK) algorithm", "Unsupported Key Encryption Key (KEK) wrap method", "Unsupported Key Encryption Key (KEK) transport method", "The length of the data in Wrapped Key is either 16, 24 or 32 bytes", "The length of the encrypted data in Key Wrap must be 16, 24, 32 and etc. bytes", "The encrypted data in Key Wrap is corrupted or Key Encryption Key (KEK) is incorrect", "The encrypted data is corrupted or Key is incorrect", "The length of the data in Encrypted Wrapped Key is either 32, 40 or 48 bytes", "Cannot encrypt attribute", "CipherValue is missing", "Specified key derivation method is not supported" };
		internal static readonly String[] XmlTransformErrorDescriptions = new String[] { "Reference requires a context", "Transform chain returned no data", "Bad transform algorithm", "Unsupported transform algorithm", "Transform already registered", "XPath Filter 2.0 transform that contains expression with here() function should be a first transform in the transform chain (not supported)", "Transform from Base64 failed", "Context required for here() function (XPath transform is not saved)", "Context required for here() function (XPath Filter 2.0 transform is not saved)", "Cannot apply transform to binary data", "Decryption transform failed", "Binary decryption transform failed", "Decryption transform returned binary data" };
		/// <summary>
		/// Twenty-three entries for 726273 to 726295; entries 6 and 7 share a text and line up with
		/// the two unsupported-property codes 726278 and 726279.
		/// </summary>
		internal static readonly String[] XmlXAdESErrorDescriptions = new String[] { "Invalid XAdES version", "XAdES version not supported", "Invalid type cast", "Qualifier type not supported", "ASN.1 data encoding method not supported", "Property not supported in specified XAdES version", "Property not supported in specified XAdES version", "XAdES form not supported by this XAdES version", "Include require context", "Include has a wrong context", "No TSP client available", "Signing certificate not found", "QualifyingProperties object not found (or signature is not calculated)", "Collected validation information is incomplete", "Signer processor expected", "Retrieved certificate does not match specified CertID", "Retrieved CRL does not match specified CRLRef", "Retrieved OCSP response does not match specified OCSPRef", "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form", "", "Cannot add AllDataObjectsTimeStamp to the signed XML document", "", "Verifier processor expected" };
		/// <summary>
		/// Five entries for five codes, 729089 to 729093; the middle two stand for 729091 and
		/// 729092, which have no named constant, so "Unsupported operation" stays aligned with
		/// 729093.
		/// </summary>
		internal static readonly String[] SoapErrorDescriptions1 = new String[] { "Internal error", "Not implemented", "", "", "Unsupported operation" };
		internal static readonly String[] SoapErrorDescriptions2 = new String[] { "The XML document already contains a Document element", "SOAP envelope already contain a Body element", "SOAP envelope already contain a Header element", "Body element is not loaded", "Header element is not loaded", "Header block is not loaded", "SOAP message is not loaded" };
		/// <summary>
		/// Fifteen entries for 729345 to 729359;
		/// SB_SOAP_ERROR_WSSE_USERNAME_TOKEN_CREATED_ELEMENT_EXISTS, the last code, lines up with
		/// the last entry.
		/// </summary>
		internal static readonly String[] SoapErrorDescriptions3 = new String[] { "No header block available", "Token is not loaded", "Element is not loaded", "BinarySecurityToken is not loaded", "Password is not loaded", "Nonce is not loaded", "Cannot add/move token element", "Invalid value type", "UsernameToken element already contains a Nonce element", "UsernameToken element already contains a Password element", "UsernameToken element already contains a Username element", "DateTime is not loaded", "Timestamp element already contains a Created element", "Timestamp element already contains a Expires element", "UsernameToken element already contains a Created element" };
		/// <summary>
		/// Thirteen entries for 729601 to 729613; the tenth stands for 729610, which has no
		/// constant. SB_SOAP_ERROR_NO_CERTIFICATE is 729608, seven past the first code, and lines
		/// up with the eighth entry, "No certificate".
		/// </summary>
		internal static readonly String[] SoapErrorDescriptions4 = new String[] { "Security handler already registered", "The signature handler is not attached to the envelope", "Cannot sign (signature already calculated)", "Cannot validate (signature is not calculated)", "Cannot complete async sign (no signature)", "The target element does not have an Id", "Nothing to sign", "No certificate", "No key data", "", "Failed to modify signature element", "This combination of parameters could not be used for this signature handler", "Failed to change security header block for calculated signature" };
		/// <summary>
		/// Eight entries for 729857 to 729864; SB_SOAP_ERROR_INVALID_BASE64_VALUE (729863) is six
		/// past the first code and lines up with the seventh entry.
		/// </summary>
		internal static readonly String[] SoapErrorDescriptions5 = new String[] { "Unexpected HTTP status code", "HTTP client is missing", "Invalid PartsList parameter", "Invalid boolean value", "Parameter value is not a number", "Parameter value is not properly formatted date and time", "Parameter value is not Base64 encoded binary", "Invalid parameter name" };

		/// <summary>
		/// Starts false, and in the code shown only Initialize sets it, to true, before
		/// registration runs.
		/// </summary>
		internal static bool Initialized = false;
		/// <summary>
		/// Registers the error descriptions once, no matter how often it is called.
		/// </summary>
		public static void Initialize()
		{
			if (!Initialized)
			{
				// The flag is raised before InternalInitialize, so a call back into Initialize
				// during registration returns at once; if registration throws, the flag stays true
				// and later calls do not try again.
				Initialized = true;
				InternalInitialize();
			}
		}

		/// <summary>
		/// Runs the actual setup, which is just RegisterErrors; through Initialize it runs at most
		/// once.
		/// </summary>
		internal static void InternalInitialize()
		{
			RegisterErrors();
		}

		/// <summary>
		/// Each call passes a description array with the first and last code of its group, and in
		/// every call the array length equals last − first + 1. Being public, it can also be called
		/// directly, which skips the Initialized flag; how a repeated registration is handled is up
		/// to SBErrors.__Global.RegisterErrors.
		/// </summary>
		public static void RegisterErrors()
		{
			// For example, XmlErrorDescriptions1 has four entries and the bounds 724993 to 724996
			// span four codes.
			SBErrors.__Global.RegisterErrors(XmlErrorDescriptions1, SB_XML_ERROR_INTERNAL_ERROR, SB_XML_ERROR_INVALID_PARAMATER);
			SBErrors.__Global.RegisterErrors(XmlErrorDescriptions2, SB_XML_ERROR_NO_DOCUMENT_PARAMETER, SB_XML_ERROR_UNEXPECTED_ELEMENT);
			SBErrors.__Global.RegisterErrors(XmlErrorDescriptions3, SB_XML_ERROR_INVALID_CHARACTER_AT_POSITION, SB_XML_ERROR_INVALID_CHAR);
			SBErrors.__Global.RegisterErrors(XmlErrorDescriptions4, SB_XML_ERROR_PARSE_FAILED_AT_POSITION, SB_XML_ERROR_NO_C14N_METHOD);
			SBErrors.__Global.RegisterErrors(XmlErrorDescriptions5, SB_XML_ERROR_INVALID_XPATH_NODE_TYPE, SB_XML_ERROR_INVALID_XPATH_VARIABLE_VALUE);
			SBErrors.__Global.RegisterErrors(XmlUtilsErrorDescriptions, SB_XML_ERROR_BASE64_ENCODING_FAILED, SB_XML_ERROR_UNSUPPORTED_DATETIME_FORMAT);
			SBErrors.__Global.RegisterErrors(XmlSecurityErrorDescriptions1, SB_XML_ERROR_INVALID_PUBLIC_KEY, SB_XML_ERROR_UNSUPPORTED_EC_PRIME_NUMBER_TYPE);
			// The bounds name the first and last codes of security group 2 directly, 725770 and
			// 725792, the same values as the _FIRST and _LAST constants of that group.
			SBErrors.__Global.RegisterErrors(XmlSecurityErrorDescriptions2, SB_XML_ERROR_NO_KEY_DATA, SB_XML_ERROR_REMOTE_SIGN_FAILED);
			SBErrors.__Global.RegisterErrors(XmlEncryptionErrorDescriptions, SB_XML_ERROR_INVALID_AES_KEY_LENGTH, SB_XML_ERROR_KEY_DERIVATION_METHOD_NOT_SUPPORTED);
			SBErrors.__Global.RegisterErrors(XmlXAdESErrorDescriptions, SB_XML_ERROR_INVALID_XADES_VERSION, SB_XML_ERROR_VERIFIER_PROCESSOR_EXPECTED);
			// The SOAP group 1 bounds span five codes although only three are named, which is why
			// SoapErrorDescriptions1 holds five entries.
			SBErrors.__Global.RegisterErrors(SoapErrorDescriptions1, SB_SOAP_ERROR_INTERNAL_ERROR, SB_SOAP_ERROR_UNSUPPORTED_OPERATION);
			SBErrors.__Global.RegisterErrors(SoapErrorDescriptions2, SB_SOAP_ERROR_DOCUMENT_ELEMENT_EXISTS, SB_SOAP_ERROR_MESSAGE_NOT_LOADED);
			SBErrors.__Global.RegisterErrors(SoapErrorDescriptions3, SB_SOAP_ERROR_WSSE_NO_HEADER_BLOCK, SB_SOAP_ERROR_WSSE_USERNAME_TOKEN_CREATED_ELEMENT_EXISTS);
			SBErrors.__Global.RegisterErrors(SoapErrorDescriptions4, SB_SOAP_ERROR_SECURITY_HANDLER_ALREADY_REGISTERED, SB_SOAP_ERROR_SIGNATURE_CALCULATED_CANT_CHANGE_SECURITY_HEADER_BLOCK);
			SBErrors.__Global.RegisterErrors(SoapErrorDescriptions5, SB_SOAP_ERROR_UNEXPECTED_HTTP_STATUS_CODE, SB_SOAP_ERROR_INVALID_PARAMETER_NAME);
		}
	}
}
