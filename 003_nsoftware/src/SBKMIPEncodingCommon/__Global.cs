using System;
using System.Text;
using SBDumper;
using SBKMIPConstants;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;

// Written from its callers (TElKMIPNode, the TTLV and XML encoders, the KMIP object and message classes): the absent
// __Global of SBKMIPEncodingCommon. The tag values and names are those of the KMIP specification (OASIS, tags 0x420001
// to 0x4200F7); the item type codes are the TTLV type bytes.
namespace SBKMIPEncodingCommon
{
	public class __Global
	{
		public const int SB_KMIP_TYPE_STRUCTURE = 1;
		public const int SB_KMIP_TYPE_INTEGER = 2;
		public const int SB_KMIP_TYPE_LONG_INTEGER = 3;
		public const int SB_KMIP_TYPE_BIG_INTEGER = 4;
		public const int SB_KMIP_TYPE_ENUMERATION = 5;
		public const int SB_KMIP_TYPE_BOOLEAN = 6;
		public const int SB_KMIP_TYPE_TEXT_STRING = 7;
		public const int SB_KMIP_TYPE_BYTE_STRING = 8;
		public const int SB_KMIP_TYPE_DATE_TIME = 9;
		public const int SB_KMIP_TYPE_INTERVAL = 10;

		public const int SB_KMIP_TAGTYPE_STRUCTURE = SB_KMIP_TYPE_STRUCTURE;
		public const int SB_KMIP_TAGTYPE_ENUMERATION = SB_KMIP_TYPE_ENUMERATION;
		public const int SB_KMIP_TAGTYPE_TEXT_STRING = SB_KMIP_TYPE_TEXT_STRING;
		public const int SB_KMIP_TAGTYPE_BYTE_STRING = SB_KMIP_TYPE_BYTE_STRING;

		public const int TYPE_STRUCTURE = SB_KMIP_TYPE_STRUCTURE;
		public const int TYPE_BIGINTEGER = SB_KMIP_TYPE_BIG_INTEGER;
		public const int TYPE_BYTESTRING = SB_KMIP_TYPE_BYTE_STRING;

		public static readonly byte[] SB_KMIP_TAG_ASYNCHRONOUS_CAPABILITY = new byte[] { 0x42, 0x00, 0xF0 };
		public static readonly byte[] SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE = new byte[] { 0x42, 0x00, 0x06 };
		public static readonly byte[] SB_KMIP_TAG_ASYNCHRONOUS_INDICATOR = new byte[] { 0x42, 0x00, 0x07 };
		public static readonly byte[] SB_KMIP_TAG_ATTESTATION_ASSERTION = new byte[] { 0x42, 0x00, 0xCC };
		public static readonly byte[] SB_KMIP_TAG_ATTESTATION_CAPABILITY = new byte[] { 0x42, 0x00, 0xF1 };
		public static readonly byte[] SB_KMIP_TAG_ATTESTATION_CAPABLE_INDICATOR = new byte[] { 0x42, 0x00, 0xD3 };
		public static readonly byte[] SB_KMIP_TAG_ATTESTATION_MEASUREMENT = new byte[] { 0x42, 0x00, 0xCB };
		public static readonly byte[] SB_KMIP_TAG_ATTESTATION_TYPE = new byte[] { 0x42, 0x00, 0xC7 };
		public static readonly byte[] SB_KMIP_TAG_ATTRIBUTE = new byte[] { 0x42, 0x00, 0x08 };
		public static readonly byte[] SB_KMIP_TAG_ATTRIBUTE_INDEX = new byte[] { 0x42, 0x00, 0x09 };
		public static readonly byte[] SB_KMIP_TAG_ATTRIBUTE_NAME = new byte[] { 0x42, 0x00, 0x0A };
		public static readonly byte[] SB_KMIP_TAG_ATTRIBUTE_VALUE = new byte[] { 0x42, 0x00, 0x0B };
		public static readonly byte[] SB_KMIP_TAG_AUTHENTICATION = new byte[] { 0x42, 0x00, 0x0C };
		public static readonly byte[] SB_KMIP_TAG_BATCH_COUNT = new byte[] { 0x42, 0x00, 0x0D };
		public static readonly byte[] SB_KMIP_TAG_BATCH_ERROR_CONTINUATION_OPTION = new byte[] { 0x42, 0x00, 0x0E };
		public static readonly byte[] SB_KMIP_TAG_BATCH_ITEM = new byte[] { 0x42, 0x00, 0x0F };
		public static readonly byte[] SB_KMIP_TAG_BATCH_ORDER_OPTION = new byte[] { 0x42, 0x00, 0x10 };
		public static readonly byte[] SB_KMIP_TAG_BLOCK_CIPHER_MODE = new byte[] { 0x42, 0x00, 0x11 };
		public static readonly byte[] SB_KMIP_TAG_CANCELLATION_RESULT = new byte[] { 0x42, 0x00, 0x12 };
		public static readonly byte[] SB_KMIP_TAG_CAPABILITY_INFORMATION = new byte[] { 0x42, 0x00, 0xF7 };
		public static readonly byte[] SB_KMIP_TAG_CERTIFICATE = new byte[] { 0x42, 0x00, 0x13 };
		public static readonly byte[] SB_KMIP_TAG_CERTIFICATE_TYPE = new byte[] { 0x42, 0x00, 0x1D };
		public static readonly byte[] SB_KMIP_TAG_CERTIFICATE_VALUE = new byte[] { 0x42, 0x00, 0x1E };
		public static readonly byte[] SB_KMIP_TAG_COMMON_TEMPLATE_ATTRIBUTE = new byte[] { 0x42, 0x00, 0x1F };
		public static readonly byte[] SB_KMIP_TAG_CORRELATION_VALUE = new byte[] { 0x42, 0x00, 0xD6 };
		public static readonly byte[] SB_KMIP_TAG_COUNTER_LENGTH = new byte[] { 0x42, 0x00, 0xD0 };
		public static readonly byte[] SB_KMIP_TAG_CREDENTIAL = new byte[] { 0x42, 0x00, 0x23 };
		public static readonly byte[] SB_KMIP_TAG_CREDENTIAL_TYPE = new byte[] { 0x42, 0x00, 0x24 };
		public static readonly byte[] SB_KMIP_TAG_CREDENTIAL_VALUE = new byte[] { 0x42, 0x00, 0x25 };
		public static readonly byte[] SB_KMIP_TAG_CRITICALITY_INDICATOR = new byte[] { 0x42, 0x00, 0x26 };
		public static readonly byte[] SB_KMIP_TAG_CRT_COEFFICIENT = new byte[] { 0x42, 0x00, 0x27 };
		public static readonly byte[] SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM = new byte[] { 0x42, 0x00, 0x28 };
		public static readonly byte[] SB_KMIP_TAG_CRYPTOGRAPHIC_LENGTH = new byte[] { 0x42, 0x00, 0x2A };
		public static readonly byte[] SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS = new byte[] { 0x42, 0x00, 0x2B };
		public static readonly byte[] SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK = new byte[] { 0x42, 0x00, 0x2C };
		public static readonly byte[] SB_KMIP_TAG_D = new byte[] { 0x42, 0x00, 0x2E };
		public static readonly byte[] SB_KMIP_TAG_DATA = new byte[] { 0x42, 0x00, 0xC2 };
		public static readonly byte[] SB_KMIP_TAG_DATA_LENGTH = new byte[] { 0x42, 0x00, 0xC4 };
		public static readonly byte[] SB_KMIP_TAG_DERIVATION_DATA = new byte[] { 0x42, 0x00, 0x30 };
		public static readonly byte[] SB_KMIP_TAG_DERIVATION_METHOD = new byte[] { 0x42, 0x00, 0x31 };
		public static readonly byte[] SB_KMIP_TAG_DERIVATION_PARAMETERS = new byte[] { 0x42, 0x00, 0x32 };
		public static readonly byte[] SB_KMIP_TAG_DESTROY_ACTION = new byte[] { 0x42, 0x00, 0xF3 };
		public static readonly byte[] SB_KMIP_TAG_DEVICE_IDENTIFIER = new byte[] { 0x42, 0x00, 0xA2 };
		public static readonly byte[] SB_KMIP_TAG_DEVICE_SERIAL_NUMBER = new byte[] { 0x42, 0x00, 0xB0 };
		public static readonly byte[] SB_KMIP_TAG_DIGEST_VALUE = new byte[] { 0x42, 0x00, 0x35 };
		public static readonly byte[] SB_KMIP_TAG_DIGITAL_SIGNATURE_ALGORITHM = new byte[] { 0x42, 0x00, 0xAE };
		public static readonly byte[] SB_KMIP_TAG_DRBG_ALGORITHM = new byte[] { 0x42, 0x00, 0xDB };
		public static readonly byte[] SB_KMIP_TAG_ENCODING_OPTION = new byte[] { 0x42, 0x00, 0xA3 };
		public static readonly byte[] SB_KMIP_TAG_ENCRYPTION_KEY_INFORMATION = new byte[] { 0x42, 0x00, 0x36 };
		public static readonly byte[] SB_KMIP_TAG_EXTENSION_INFORMATION = new byte[] { 0x42, 0x00, 0xA4 };
		public static readonly byte[] SB_KMIP_TAG_EXTENSION_NAME = new byte[] { 0x42, 0x00, 0xA5 };
		public static readonly byte[] SB_KMIP_TAG_EXTENSION_TAG = new byte[] { 0x42, 0x00, 0xA6 };
		public static readonly byte[] SB_KMIP_TAG_EXTENSION_TYPE = new byte[] { 0x42, 0x00, 0xA7 };
		public static readonly byte[] SB_KMIP_TAG_FINAL_INDICATOR = new byte[] { 0x42, 0x00, 0xD8 };
		public static readonly byte[] SB_KMIP_TAG_FIPS186_VARIATION = new byte[] { 0x42, 0x00, 0xDC };
		public static readonly byte[] SB_KMIP_TAG_FIXED_FIELD_LENGTH = new byte[] { 0x42, 0x00, 0xCF };
		public static readonly byte[] SB_KMIP_TAG_G = new byte[] { 0x42, 0x00, 0x37 };
		public static readonly byte[] SB_KMIP_TAG_HASH_ALGORITHM = new byte[] { 0x42, 0x00, 0x38 };
		public static readonly byte[] SB_KMIP_TAG_INITIALIZATION_VECTOR = new byte[] { 0x42, 0x00, 0x3A };
		public static readonly byte[] SB_KMIP_TAG_INITIAL_COUNTER_VALUE = new byte[] { 0x42, 0x00, 0xD1 };
		public static readonly byte[] SB_KMIP_TAG_INIT_INDICATOR = new byte[] { 0x42, 0x00, 0xD7 };
		public static readonly byte[] SB_KMIP_TAG_INVOCATION_FIELD_LENGTH = new byte[] { 0x42, 0x00, 0xD2 };
		public static readonly byte[] SB_KMIP_TAG_ISSUER_ALTERNATIVE_NAME = new byte[] { 0x42, 0x00, 0xB1 };
		public static readonly byte[] SB_KMIP_TAG_ISSUER_DISTINGUISHED_NAME = new byte[] { 0x42, 0x00, 0xB2 };
		public static readonly byte[] SB_KMIP_TAG_ITERATION_COUNT = new byte[] { 0x42, 0x00, 0x3C };
		public static readonly byte[] SB_KMIP_TAG_IVCOUNTERNONCE = new byte[] { 0x42, 0x00, 0x3D };
		public static readonly byte[] SB_KMIP_TAG_IV_LENGTH = new byte[] { 0x42, 0x00, 0xCD };
		public static readonly byte[] SB_KMIP_TAG_J = new byte[] { 0x42, 0x00, 0x3E };
		public static readonly byte[] SB_KMIP_TAG_KEY = new byte[] { 0x42, 0x00, 0x3F };
		public static readonly byte[] SB_KMIP_TAG_KEY_BLOCK = new byte[] { 0x42, 0x00, 0x40 };
		public static readonly byte[] SB_KMIP_TAG_KEY_COMPRESSION_TYPE = new byte[] { 0x42, 0x00, 0x41 };
		public static readonly byte[] SB_KMIP_TAG_KEY_FORMAT_TYPE = new byte[] { 0x42, 0x00, 0x42 };
		public static readonly byte[] SB_KMIP_TAG_KEY_MATERIAL = new byte[] { 0x42, 0x00, 0x43 };
		public static readonly byte[] SB_KMIP_TAG_KEY_ROLE_TYPE = new byte[] { 0x42, 0x00, 0x83 };
		public static readonly byte[] SB_KMIP_TAG_KEY_VALUE = new byte[] { 0x42, 0x00, 0x45 };
		public static readonly byte[] SB_KMIP_TAG_KEY_WRAPPING_DATA = new byte[] { 0x42, 0x00, 0x46 };
		public static readonly byte[] SB_KMIP_TAG_KEY_WRAPPING_SPECIFICATION = new byte[] { 0x42, 0x00, 0x47 };
		public static readonly byte[] SB_KMIP_TAG_LINKED_OBJECT_IDENTIFIER = new byte[] { 0x42, 0x00, 0x4C };
		public static readonly byte[] SB_KMIP_TAG_LINK_TYPE = new byte[] { 0x42, 0x00, 0x4B };
		public static readonly byte[] SB_KMIP_TAG_MACHINE_IDENTIFIER = new byte[] { 0x42, 0x00, 0xA9 };
		public static readonly byte[] SB_KMIP_TAG_MACSIGNATURE = new byte[] { 0x42, 0x00, 0x4D };
		public static readonly byte[] SB_KMIP_TAG_MACSIGNATURE_KEY_INFORMATION = new byte[] { 0x42, 0x00, 0x4E };
		public static readonly byte[] SB_KMIP_TAG_MAC_DATA = new byte[] { 0x42, 0x00, 0xC6 };
		public static readonly byte[] SB_KMIP_TAG_MAXIMUM_ITEMS = new byte[] { 0x42, 0x00, 0x4F };
		public static readonly byte[] SB_KMIP_TAG_LOCATED_ITEMS = new byte[] { 0x42, 0x00, 0xD5 };
		public static readonly byte[] SB_KMIP_TAG_OFFSET_ITEMS = new byte[] { 0x42, 0x00, 0xD4 };
		public static readonly byte[] SB_KMIP_TAG_OBJECT_GROUP_MEMBER = new byte[] { 0x42, 0x00, 0xAC };
		public static readonly byte[] SB_KMIP_TAG_MAXIMUM_RESPONSE_SIZE = new byte[] { 0x42, 0x00, 0x50 };
		public static readonly byte[] SB_KMIP_TAG_MEDIA_IDENTIFIER = new byte[] { 0x42, 0x00, 0xAA };
		public static readonly byte[] SB_KMIP_TAG_MESSAGE_EXTENSION = new byte[] { 0x42, 0x00, 0x51 };
		public static readonly byte[] SB_KMIP_TAG_MODULUS = new byte[] { 0x42, 0x00, 0x52 };
		public static readonly byte[] SB_KMIP_TAG_NAME_TYPE = new byte[] { 0x42, 0x00, 0x54 };
		public static readonly byte[] SB_KMIP_TAG_NAME_VALUE = new byte[] { 0x42, 0x00, 0x55 };
		public static readonly byte[] SB_KMIP_TAG_NETWORK_IDENTIFIER = new byte[] { 0x42, 0x00, 0xAB };
		public static readonly byte[] SB_KMIP_TAG_NONCE = new byte[] { 0x42, 0x00, 0xC8 };
		public static readonly byte[] SB_KMIP_TAG_NONCE_ID = new byte[] { 0x42, 0x00, 0xC9 };
		public static readonly byte[] SB_KMIP_TAG_NONCE_VALUE = new byte[] { 0x42, 0x00, 0xCA };
		public static readonly byte[] SB_KMIP_TAG_OBJECT_TYPE = new byte[] { 0x42, 0x00, 0x57 };
		public static readonly byte[] SB_KMIP_TAG_OFFSET = new byte[] { 0x42, 0x00, 0x58 };
		public static readonly byte[] SB_KMIP_TAG_OPAQUE_OBJECT = new byte[] { 0x42, 0x00, 0x5B };
		public static readonly byte[] SB_KMIP_TAG_OPERATION = new byte[] { 0x42, 0x00, 0x5C };
		public static readonly byte[] SB_KMIP_TAG_P = new byte[] { 0x42, 0x00, 0x5E };
		public static readonly byte[] SB_KMIP_TAG_PADDING_METHOD = new byte[] { 0x42, 0x00, 0x5F };
		public static readonly byte[] SB_KMIP_TAG_PASSWORD = new byte[] { 0x42, 0x00, 0xA1 };
		public static readonly byte[] SB_KMIP_TAG_PGP_KEY = new byte[] { 0x42, 0x00, 0xBD };
		public static readonly byte[] SB_KMIP_TAG_PREDICTION_RESISTANCE = new byte[] { 0x42, 0x00, 0xDD };
		public static readonly byte[] SB_KMIP_TAG_PRIME_EXPONENT_P = new byte[] { 0x42, 0x00, 0x60 };
		public static readonly byte[] SB_KMIP_TAG_PRIME_EXPONENT_Q = new byte[] { 0x42, 0x00, 0x61 };
		public static readonly byte[] SB_KMIP_TAG_PRIVATE_EXPONENT = new byte[] { 0x42, 0x00, 0x63 };
		public static readonly byte[] SB_KMIP_TAG_PRIVATE_KEY = new byte[] { 0x42, 0x00, 0x64 };
		public static readonly byte[] SB_KMIP_TAG_PRIVATE_KEY_TEMPLATE_ATTRIBUTE = new byte[] { 0x42, 0x00, 0x65 };
		public static readonly byte[] SB_KMIP_TAG_PRIVATE_KEY_UNIQUE_IDENTIFIER = new byte[] { 0x42, 0x00, 0x66 };
		public static readonly byte[] SB_KMIP_TAG_PROFILE_INFORMATION = new byte[] { 0x42, 0x00, 0xEB };
		public static readonly byte[] SB_KMIP_TAG_PROFILE_NAME = new byte[] { 0x42, 0x00, 0xEC };
		public static readonly byte[] SB_KMIP_TAG_PROTOCOL_VERSION = new byte[] { 0x42, 0x00, 0x69 };
		public static readonly byte[] SB_KMIP_TAG_PUBLIC_EXPONENT = new byte[] { 0x42, 0x00, 0x6C };
		public static readonly byte[] SB_KMIP_TAG_PUBLIC_KEY = new byte[] { 0x42, 0x00, 0x6D };
		public static readonly byte[] SB_KMIP_TAG_PUBLIC_KEY_TEMPLATE_ATTRIBUTE = new byte[] { 0x42, 0x00, 0x6E };
		public static readonly byte[] SB_KMIP_TAG_PUBLIC_KEY_UNIQUE_IDENTIFIER = new byte[] { 0x42, 0x00, 0x6F };
		public static readonly byte[] SB_KMIP_TAG_PUT_FUNCTION = new byte[] { 0x42, 0x00, 0x70 };
		public static readonly byte[] SB_KMIP_TAG_Q = new byte[] { 0x42, 0x00, 0x71 };
		public static readonly byte[] SB_KMIP_TAG_Q_STRING = new byte[] { 0x42, 0x00, 0x72 };
		public static readonly byte[] SB_KMIP_TAG_RANDOM_IV = new byte[] { 0x42, 0x00, 0xC5 };
		public static readonly byte[] SB_KMIP_TAG_RECOMMENDED_CURVE = new byte[] { 0x42, 0x00, 0x75 };
		public static readonly byte[] SB_KMIP_TAG_REPLACED_UNIQUE_IDENTIFIER = new byte[] { 0x42, 0x00, 0x76 };
		public static readonly byte[] SB_KMIP_TAG_REQUEST_HEADER = new byte[] { 0x42, 0x00, 0x77 };
		public static readonly byte[] SB_KMIP_TAG_REQUEST_MESSAGE = new byte[] { 0x42, 0x00, 0x78 };
		public static readonly byte[] SB_KMIP_TAG_REQUEST_PAYLOAD = new byte[] { 0x42, 0x00, 0x79 };
		public static readonly byte[] SB_KMIP_TAG_RESPONSE_HEADER = new byte[] { 0x42, 0x00, 0x7A };
		public static readonly byte[] SB_KMIP_TAG_RESPONSE_MESSAGE = new byte[] { 0x42, 0x00, 0x7B };
		public static readonly byte[] SB_KMIP_TAG_RESPONSE_PAYLOAD = new byte[] { 0x42, 0x00, 0x7C };
		public static readonly byte[] SB_KMIP_TAG_RESULT_MESSAGE = new byte[] { 0x42, 0x00, 0x7D };
		public static readonly byte[] SB_KMIP_TAG_RESULT_REASON = new byte[] { 0x42, 0x00, 0x7E };
		public static readonly byte[] SB_KMIP_TAG_RESULT_STATUS = new byte[] { 0x42, 0x00, 0x7F };
		public static readonly byte[] SB_KMIP_TAG_REVOCATION_MESSAGE = new byte[] { 0x42, 0x00, 0x80 };
		public static readonly byte[] SB_KMIP_TAG_REVOCATION_REASON = new byte[] { 0x42, 0x00, 0x81 };
		public static readonly byte[] SB_KMIP_TAG_REVOCATION_REASON_CODE = new byte[] { 0x42, 0x00, 0x82 };
		public static readonly byte[] SB_KMIP_TAG_RNG_ALGORITHM = new byte[] { 0x42, 0x00, 0xDA };
		public static readonly byte[] SB_KMIP_TAG_RNG_MODE = new byte[] { 0x42, 0x00, 0xF5 };
		public static readonly byte[] SB_KMIP_TAG_RNG_PARAMETERS = new byte[] { 0x42, 0x00, 0xD9 };
		public static readonly byte[] SB_KMIP_TAG_SALT = new byte[] { 0x42, 0x00, 0x84 };
		public static readonly byte[] SB_KMIP_TAG_SECRET_DATA = new byte[] { 0x42, 0x00, 0x85 };
		public static readonly byte[] SB_KMIP_TAG_SERVER_PORT = new byte[] { 0x42, 0x00, 0xEE };
		public static readonly byte[] SB_KMIP_TAG_SERVER_URI = new byte[] { 0x42, 0x00, 0xED };
		public static readonly byte[] SB_KMIP_TAG_SHREDDING_ALGORITHM = new byte[] { 0x42, 0x00, 0xF4 };
		public static readonly byte[] SB_KMIP_TAG_SIGNATURE_DATA = new byte[] { 0x42, 0x00, 0xC3 };
		public static readonly byte[] SB_KMIP_TAG_SPLIT_KEY = new byte[] { 0x42, 0x00, 0x89 };
		public static readonly byte[] SB_KMIP_TAG_STATE = new byte[] { 0x42, 0x00, 0x8D };
		public static readonly byte[] SB_KMIP_TAG_STORAGE_STATUS_MASK = new byte[] { 0x42, 0x00, 0x8E };
		public static readonly byte[] SB_KMIP_TAG_STREAMING_CAPABILITY = new byte[] { 0x42, 0x00, 0xEF };
		public static readonly byte[] SB_KMIP_TAG_SUBJECT_ALTERNATIVE_NAME = new byte[] { 0x42, 0x00, 0xB3 };
		public static readonly byte[] SB_KMIP_TAG_SUBJECT_DISTINGUISHED_NAME = new byte[] { 0x42, 0x00, 0xB4 };
		public static readonly byte[] SB_KMIP_TAG_SYMMETRIC_KEY = new byte[] { 0x42, 0x00, 0x8F };
		public static readonly byte[] SB_KMIP_TAG_TAG_LENGTH = new byte[] { 0x42, 0x00, 0xCE };
		public static readonly byte[] SB_KMIP_TAG_TEMPLATE_ATTRIBUTE = new byte[] { 0x42, 0x00, 0x91 };
		public static readonly byte[] SB_KMIP_TAG_TIME_STAMP = new byte[] { 0x42, 0x00, 0x92 };
		public static readonly byte[] SB_KMIP_TAG_UNIQUE_BATCH_ITEM_ID = new byte[] { 0x42, 0x00, 0x93 };
		public static readonly byte[] SB_KMIP_TAG_UNIQUE_IDENTIFIER = new byte[] { 0x42, 0x00, 0x94 };
		public static readonly byte[] SB_KMIP_TAG_UNWRAP_MODE = new byte[] { 0x42, 0x00, 0xF2 };
		public static readonly byte[] SB_KMIP_TAG_USERNAME = new byte[] { 0x42, 0x00, 0x99 };
		public static readonly byte[] SB_KMIP_TAG_VALIDATION_AUTHORITY_COUNTRY = new byte[] { 0x42, 0x00, 0xE1 };
		public static readonly byte[] SB_KMIP_TAG_VALIDATION_AUTHORITY_TYPE = new byte[] { 0x42, 0x00, 0xE0 };
		public static readonly byte[] SB_KMIP_TAG_VALIDATION_AUTHORITY_URI = new byte[] { 0x42, 0x00, 0xE2 };
		public static readonly byte[] SB_KMIP_TAG_VALIDATION_CERTIFICATE_IDENTIFIER = new byte[] { 0x42, 0x00, 0xE7 };
		public static readonly byte[] SB_KMIP_TAG_VALIDATION_CERTIFICATE_URI = new byte[] { 0x42, 0x00, 0xE8 };
		public static readonly byte[] SB_KMIP_TAG_VALIDATION_INFORMATION = new byte[] { 0x42, 0x00, 0xDF };
		public static readonly byte[] SB_KMIP_TAG_VALIDATION_LEVEL = new byte[] { 0x42, 0x00, 0xE6 };
		public static readonly byte[] SB_KMIP_TAG_VALIDATION_PROFILE = new byte[] { 0x42, 0x00, 0xEA };
		public static readonly byte[] SB_KMIP_TAG_VALIDATION_TYPE = new byte[] { 0x42, 0x00, 0xE5 };
		public static readonly byte[] SB_KMIP_TAG_VALIDATION_VENDOR_URI = new byte[] { 0x42, 0x00, 0xE9 };
		public static readonly byte[] SB_KMIP_TAG_VALIDATION_VERSION_MAJOR = new byte[] { 0x42, 0x00, 0xE3 };
		public static readonly byte[] SB_KMIP_TAG_VALIDATION_VERSION_MINOR = new byte[] { 0x42, 0x00, 0xE4 };
		public static readonly byte[] SB_KMIP_TAG_VALIDITY_INDICATOR = new byte[] { 0x42, 0x00, 0x9B };
		public static readonly byte[] SB_KMIP_TAG_VENDOR_EXTENSION = new byte[] { 0x42, 0x00, 0x9C };
		public static readonly byte[] SB_KMIP_TAG_VENDOR_IDENTIFICATION = new byte[] { 0x42, 0x00, 0x9D };
		public static readonly byte[] SB_KMIP_TAG_WRAPPING_METHOD = new byte[] { 0x42, 0x00, 0x9E };
		public static readonly byte[] SB_KMIP_TAG_X = new byte[] { 0x42, 0x00, 0x9F };
		public static readonly byte[] SB_KMIP_TAG_Y = new byte[] { 0x42, 0x00, 0xA0 };
		public static readonly byte[] SB_KMIP_TAG_PROTOCOL_VERSION_MAJOR = new byte[] { 0x42, 0x00, 0x6A };
		public static readonly byte[] SB_KMIP_TAG_PROTOCOL_VERSION_MINOR = new byte[] { 0x42, 0x00, 0x6B };
		public static readonly byte[] SB_KMIP_TAG_QLENGTH = new byte[] { 0x42, 0x00, 0x73 };
		public static readonly byte[] SB_KMIP_TAG_USAGE_LIMITS_TOTAL = new byte[] { 0x42, 0x00, 0x97 };
		public static readonly byte[] SB_KMIP_TAG_USAGE_LIMITS_COUNT = new byte[] { 0x42, 0x00, 0x96 };
		public static readonly byte[] SB_KMIP_TAG_USAGE_LIMITS_UNIT = new byte[] { 0x42, 0x00, 0x98 };
		public static readonly byte[] SB_KMIP_TAG_APPLICATION_NAMESPACE = new byte[] { 0x42, 0x00, 0x03 };
		public static readonly byte[] SB_KMIP_TAG_APPLICATION_DATA = new byte[] { 0x42, 0x00, 0x02 };
		public static readonly byte[] SB_KMIP_TAG_ALTERNATIVE_NAME_VALUE = new byte[] { 0x42, 0x00, 0xC0 };
		public static readonly byte[] SB_KMIP_TAG_ALTERNATIVE_NAME_TYPE = new byte[] { 0x42, 0x00, 0xC1 };
		public static readonly byte[] SB_KMIP_TAG_KEY_VALUE_LOCATION_VALUE = new byte[] { 0x42, 0x00, 0xB9 };
		public static readonly byte[] SB_KMIP_TAG_KEY_VALUE_LOCATION_TYPE = new byte[] { 0x42, 0x00, 0xBA };
		public static readonly byte[] SB_KMIP_TAG_CERTIFICATE_SERIAL_NUMBER = new byte[] { 0x42, 0x00, 0xAF };
		public static readonly byte[] SB_KMIP_TAG_SPLIT_KEY_PARTS = new byte[] { 0x42, 0x00, 0x8B };
		public static readonly byte[] SB_KMIP_TAG_KEY_PART_IDENTIFIER = new byte[] { 0x42, 0x00, 0x44 };
		public static readonly byte[] SB_KMIP_TAG_SPLIT_KEY_THRESHOLD = new byte[] { 0x42, 0x00, 0x8C };
		public static readonly byte[] SB_KMIP_TAG_SPLIT_KEY_METHOD = new byte[] { 0x42, 0x00, 0x8A };
		public static readonly byte[] SB_KMIP_TAG_SECRET_DATA_TYPE = new byte[] { 0x42, 0x00, 0x86 };
		public static readonly byte[] SB_KMIP_TAG_OPAQUE_DATA_TYPE = new byte[] { 0x42, 0x00, 0x59 };
		public static readonly byte[] SB_KMIP_TAG_OPAQUE_DATA_VALUE = new byte[] { 0x42, 0x00, 0x5A };
		public static readonly byte[] SB_KMIP_TAG_PGP_KEY_VERSION = new byte[] { 0x42, 0x00, 0xBE };
		// (cr) The tags of the operation items written in SBKMIPOperations.Items.cs.
		public static readonly byte[] SB_KMIP_TAG_CERTIFICATE_REQUEST = new byte[] { 0x42, 0x00, 0x18 };
		public static readonly byte[] SB_KMIP_TAG_CERTIFICATE_REQUEST_TYPE = new byte[] { 0x42, 0x00, 0x19 };
		public static readonly byte[] SB_KMIP_TAG_COMPROMISE_OCCURRENCE_DATE = new byte[] { 0x42, 0x00, 0x21 };
		public static readonly byte[] SB_KMIP_TAG_LAST_CHANGE_DATE = new byte[] { 0x42, 0x00, 0x48 };
		public static readonly byte[] SB_KMIP_TAG_LEASE_TIME = new byte[] { 0x42, 0x00, 0x49 };
		public static readonly byte[] SB_KMIP_TAG_PRIME_FIELD_SIZE = new byte[] { 0x42, 0x00, 0x62 };
		public static readonly byte[] SB_KMIP_TAG_QUERY_FUNCTION = new byte[] { 0x42, 0x00, 0x74 };
		public static readonly byte[] SB_KMIP_TAG_VALIDITY_DATE = new byte[] { 0x42, 0x00, 0x9A };

		// The tag table: value (3 bytes, big-endian) and the specification's name.
		static readonly int[] TagValues = {
			0x420001, 0x420002, 0x420003, 0x420004, 0x420005, 0x420006, 0x420007, 0x420008,
			0x420009, 0x42000A, 0x42000B, 0x42000C, 0x42000D, 0x42000E, 0x42000F, 0x420010,
			0x420011, 0x420012, 0x420013, 0x420014, 0x420015, 0x420016, 0x420017, 0x420018,
			0x420019, 0x42001A, 0x42001B, 0x42001C, 0x42001D, 0x42001E, 0x42001F, 0x420020,
			0x420021, 0x420022, 0x420023, 0x420024, 0x420025, 0x420026, 0x420027, 0x420028,
			0x420029, 0x42002A, 0x42002B, 0x42002C, 0x42002D, 0x42002E, 0x42002F, 0x420030,
			0x420031, 0x420032, 0x420033, 0x420034, 0x420035, 0x420036, 0x420037, 0x420038,
			0x420039, 0x42003A, 0x42003B, 0x42003C, 0x42003D, 0x42003E, 0x42003F, 0x420040,
			0x420041, 0x420042, 0x420043, 0x420044, 0x420045, 0x420046, 0x420047, 0x420048,
			0x420049, 0x42004A, 0x42004B, 0x42004C, 0x42004D, 0x42004E, 0x42004F, 0x420050,
			0x420051, 0x420052, 0x420053, 0x420054, 0x420055, 0x420056, 0x420057, 0x420058,
			0x420059, 0x42005A, 0x42005B, 0x42005C, 0x42005D, 0x42005E, 0x42005F, 0x420060,
			0x420061, 0x420062, 0x420063, 0x420064, 0x420065, 0x420066, 0x420067, 0x420068,
			0x420069, 0x42006A, 0x42006B, 0x42006C, 0x42006D, 0x42006E, 0x42006F, 0x420070,
			0x420071, 0x420072, 0x420073, 0x420074, 0x420075, 0x420076, 0x420077, 0x420078,
			0x420079, 0x42007A, 0x42007B, 0x42007C, 0x42007D, 0x42007E, 0x42007F, 0x420080,
			0x420081, 0x420082, 0x420083, 0x420084, 0x420085, 0x420086, 0x420087, 0x420088,
			0x420089, 0x42008A, 0x42008B, 0x42008C, 0x42008D, 0x42008E, 0x42008F, 0x420090,
			0x420091, 0x420092, 0x420093, 0x420094, 0x420095, 0x420096, 0x420097, 0x420098,
			0x420099, 0x42009A, 0x42009B, 0x42009C, 0x42009D, 0x42009E, 0x42009F, 0x4200A0,
			0x4200A1, 0x4200A2, 0x4200A3, 0x4200A4, 0x4200A5, 0x4200A6, 0x4200A7, 0x4200A8,
			0x4200A9, 0x4200AA, 0x4200AB, 0x4200AC, 0x4200AD, 0x4200AE, 0x4200AF, 0x4200B0,
			0x4200B1, 0x4200B2, 0x4200B3, 0x4200B4, 0x4200B5, 0x4200B6, 0x4200B7, 0x4200B8,
			0x4200B9, 0x4200BA, 0x4200BB, 0x4200BC, 0x4200BD, 0x4200BE, 0x4200BF, 0x4200C0,
			0x4200C1, 0x4200C2, 0x4200C3, 0x4200C4, 0x4200C5, 0x4200C6, 0x4200C7, 0x4200C8,
			0x4200C9, 0x4200CA, 0x4200CB, 0x4200CC, 0x4200CD, 0x4200CE, 0x4200CF, 0x4200D0,
			0x4200D1, 0x4200D2, 0x4200D3, 0x4200D4, 0x4200D5, 0x4200D6, 0x4200D7, 0x4200D8,
			0x4200D9, 0x4200DA, 0x4200DB, 0x4200DC, 0x4200DD, 0x4200DE, 0x4200DF, 0x4200E0,
			0x4200E1, 0x4200E2, 0x4200E3, 0x4200E4, 0x4200E5, 0x4200E6, 0x4200E7, 0x4200E8,
			0x4200E9, 0x4200EA, 0x4200EB, 0x4200EC, 0x4200ED, 0x4200EE, 0x4200EF, 0x4200F0,
			0x4200F1, 0x4200F2, 0x4200F3, 0x4200F4, 0x4200F5, 0x4200F6, 0x4200F7,
		};

		static readonly string[] TagNames = {
			"Activation Date", "Application Data", "Application Namespace", "Application Specific Information", "Archive Date", "Asynchronous Correlation Value",
			"Asynchronous Indicator", "Attribute", "Attribute Index", "Attribute Name", "Attribute Value", "Authentication",
			"Batch Count", "Batch Error Continuation Option", "Batch Item", "Batch Order Option", "Block Cipher Mode", "Cancellation Result",
			"Certificate", "Certificate Identifier", "Certificate Issuer", "Certificate Issuer Alternative Name", "Certificate Issuer Distinguished Name", "Certificate Request",
			"Certificate Request Type", "Certificate Subject", "Certificate Subject Alternative Name", "Certificate Subject Distinguished Name", "Certificate Type", "Certificate Value",
			"Common Template-Attribute", "Compromise Date", "Compromise Occurrence Date", "Contact Information", "Credential", "Credential Type",
			"Credential Value", "Criticality Indicator", "CRT Coefficient", "Cryptographic Algorithm", "Cryptographic Domain Parameters", "Cryptographic Length",
			"Cryptographic Parameters", "Cryptographic Usage Mask", "Custom Attribute", "D", "Deactivation Date", "Derivation Data",
			"Derivation Method", "Derivation Parameters", "Destroy Date", "Digest", "Digest Value", "Encryption Key Information",
			"G", "Hashing Algorithm", "Initial Date", "Initialization Vector", "Issuer", "Iteration Count",
			"IV/Counter/Nonce", "J", "Key", "Key Block", "Key Compression Type", "Key Format Type",
			"Key Material", "Key Part Identifier", "Key Value", "Key Wrapping Data", "Key Wrapping Specification", "Last Change Date",
			"Lease Time", "Link", "Link Type", "Linked Object Identifier", "MAC/Signature", "MAC/Signature Key Information",
			"Maximum Items", "Maximum Response Size", "Message Extension", "Modulus", "Name", "Name Type",
			"Name Value", "Object Group", "Object Type", "Offset", "Opaque Data Type", "Opaque Data Value",
			"Opaque Object", "Operation", "Operation Policy Name", "P", "Padding Method", "Prime Exponent P",
			"Prime Exponent Q", "Prime Field Size", "Private Exponent", "Private Key", "Private Key Template-Attribute", "Private Key Unique Identifier",
			"Process Start Date", "Protect Stop Date", "Protocol Version", "Protocol Version Major", "Protocol Version Minor", "Public Exponent",
			"Public Key", "Public Key Template-Attribute", "Public Key Unique Identifier", "Put Function", "Q", "Q String",
			"Qlength", "Query Function", "Recommended Curve", "Replaced Unique Identifier", "Request Header", "Request Message",
			"Request Payload", "Response Header", "Response Message", "Response Payload", "Result Message", "Result Reason",
			"Result Status", "Revocation Message", "Revocation Reason", "Revocation Reason Code", "Key Role Type", "Salt",
			"Secret Data", "Secret Data Type", "Serial Number", "Server Information", "Split Key", "Split Key Method",
			"Split Key Parts", "Split Key Threshold", "State", "Storage Status Mask", "Symmetric Key", "Template",
			"Template-Attribute", "Time Stamp", "Unique Batch Item ID", "Unique Identifier", "Usage Limits", "Usage Limits Count",
			"Usage Limits Total", "Usage Limits Unit", "Username", "Validity Date", "Validity Indicator", "Vendor Extension",
			"Vendor Identification", "Wrapping Method", "X", "Y", "Password", "Device Identifier",
			"Encoding Option", "Extension Information", "Extension Name", "Extension Tag", "Extension Type", "Fresh",
			"Machine Identifier", "Media Identifier", "Network Identifier", "Object Group Member", "Certificate Length", "Digital Signature Algorithm",
			"Certificate Serial Number", "Device Serial Number", "Issuer Alternative Name", "Issuer Distinguished Name", "Subject Alternative Name", "Subject Distinguished Name",
			"X.509 Certificate Identifier", "X.509 Certificate Issuer", "X.509 Certificate Subject", "Key Value Location", "Key Value Location Value", "Key Value Location Type",
			"Key Value Present", "Original Creation Date", "PGP Key", "PGP Key Version", "Alternative Name", "Alternative Name Value",
			"Alternative Name Type", "Data", "Signature Data", "Data Length", "Random IV", "MAC Data",
			"Attestation Type", "Nonce", "Nonce ID", "Nonce Value", "Attestation Measurement", "Attestation Assertion",
			"IV Length", "Tag Length", "Fixed Field Length", "Counter Length", "Initial Counter Value", "Invocation Field Length",
			"Attestation Capable Indicator", "Offset Items", "Located Items", "Correlation Value", "Init Indicator", "Final Indicator",
			"RNG Parameters", "RNG Algorithm", "DRBG Algorithm", "FIPS186 Variation", "Prediction Resistance", "Random Number Generator",
			"Validation Information", "Validation Authority Type", "Validation Authority Country", "Validation Authority URI", "Validation Version Major", "Validation Version Minor",
			"Validation Type", "Validation Level", "Validation Certificate Identifier", "Validation Certificate URI", "Validation Vendor URI", "Validation Profile",
			"Profile Information", "Profile Name", "Server URI", "Server Port", "Streaming Capability", "Asynchronous Capability",
			"Attestation Capability", "Unwrap Mode", "Destroy Action", "Shredding Algorithm", "RNG Mode", "Client Registration Method",
			"Capability Information",
		};

		static readonly string[] TypeNames = { "Structure", "Integer", "LongInteger", "BigInteger", "Enumeration", "Boolean",
			"TextString", "ByteString", "DateTime", "Interval" };

		/// <summary>The name's words joined, each beginning with a capital ("Template-Attribute" gives "TemplateAttribute",
		/// "IV/Counter/Nonce" gives "IVCounterNonce", "X.509 Certificate Issuer" gives "X509CertificateIssuer").</summary>
		public static string CamelCase(string Name)
		{
			StringBuilder sb = new StringBuilder();
			bool start = true;
			foreach (char c in Name ?? "")
			{
				if (!char.IsLetterOrDigit(c))
				{
					start = true;
					continue;
				}
				sb.Append(start ? char.ToUpperInvariant(c) : c);
				start = false;
			}
			return sb.ToString();
		}

		/// <summary>The tag of the specification name Name (its CamelCase form when IsCamelCase); an unknown name raises.</summary>
		public static byte[] TagValueByName(string Name, bool IsCamelCase)
		{
			for (int i = 0; i < TagNames.Length; i++)
			{
				string n = IsCamelCase ? CamelCase(TagNames[i]) : TagNames[i];
				if (string.Equals(n, Name, StringComparison.OrdinalIgnoreCase))
					return TagBytes(TagValues[i]);
			}
			throw new EElKMIPError("Unknown KMIP tag name: " + Name);
		}

		/// <summary>The specification name of the tag; an unknown tag raises.</summary>
		public static string TagNameByValue(byte[] Tag)
		{
			if (Tag != null && Tag.Length == 3)
			{
				int v = (Tag[0] << 16) | (Tag[1] << 8) | Tag[2];
				int i = Array.IndexOf(TagValues, v);
				if (i >= 0)
					return TagNames[i];
			}
			throw new EElKMIPError("Unknown KMIP tag: 0x" + BinaryToString(Tag));
		}

		/// <summary>The XML encoding's type name of a TTLV item type ("Structure", "TextString" ...).</summary>
		public static string TagTypeName(int TagType)
		{
			if (TagType >= SB_KMIP_TYPE_STRUCTURE && TagType <= SB_KMIP_TYPE_INTERVAL)
				return TypeNames[TagType - 1];
			throw new EElKMIPError("Invalid KMIP item type: " + TagType.ToString());
		}

		/// <summary>The TTLV item type of an XML encoding type name; no name is a structure (the encoding leaves the type out
		/// there), an unknown name raises.</summary>
		public static int TagTypeValue(string TypeName)
		{
			if (string.IsNullOrEmpty(TypeName))
				return SB_KMIP_TYPE_STRUCTURE;
			for (int i = 0; i < TypeNames.Length; i++)
				if (TypeNames[i] == TypeName)
					return i + 1;
			throw new EElKMIPError("Invalid KMIP item type: " + TypeName);
		}

		static byte[] TagBytes(int Value)
		{
			return new byte[] { (byte)(Value >> 16), (byte)(Value >> 8), (byte)Value };
		}

		/// <summary>Writes the node tree to the dumper, one line per node (tag, type, value), children indented.</summary>
		public static void DumperKMIPNode(TSBDumperDetailLevel Level, string ObjectID, string Package, string Module, string ClassName, string Method, TElKMIPNode Node)
		{
			DumpNode(Level, ObjectID, Package, Module, ClassName, Method, Node, "");
		}

		static void DumpNode(TSBDumperDetailLevel Level, string ObjectID, string Package, string Module, string ClassName, string Method, TElKMIPNode Node, string Indent)
		{
			if (Node == null)
				return;
			string Line = Indent + "0x" + BinaryToString(Node.TagName) + " (" + (Node.TagType >= 1 && Node.TagType <= 10 ? TypeNames[Node.TagType - 1] : Node.TagType.ToString()) + ")";
			if (Node.TagType != SB_KMIP_TYPE_STRUCTURE)
				Line = Line + ": " + Node.ValueAsString;
			SBDumper.__Global.Dumper().WriteString(Level, ObjectID, Package, Module, ClassName, Method, Line);
			for (int i = 0; i < Node.ChildNodesCount; i++)
				DumpNode(Level, ObjectID, Package, Module, ClassName, Method, Node[i], Indent + "  ");
		}

		struct EnumItem
		{
			public int Tag, Value;
			public string Name;
			public EnumItem(int Tag, int Value, string Name) { this.Tag = Tag; this.Value = Value; this.Name = Name; }
		}

		// The enumerations and masks of the KMIP specification whose values the XML encoding can write as names (by tag);
		// values of other tags, and values missing here, are written and read as hexadecimal ("0x" and 8 digits).
		static readonly EnumItem[] Enums = {
			new EnumItem(0x420057, 0x1, "Certificate"),
			new EnumItem(0x420057, 0x2, "Symmetric Key"),
			new EnumItem(0x420057, 0x3, "Public Key"),
			new EnumItem(0x420057, 0x4, "Private Key"),
			new EnumItem(0x420057, 0x5, "Split Key"),
			new EnumItem(0x420057, 0x6, "Template"),
			new EnumItem(0x420057, 0x7, "Secret Data"),
			new EnumItem(0x420057, 0x8, "Opaque Object"),
			new EnumItem(0x420057, 0x9, "PGP Key"),
			new EnumItem(0x42005C, 0x1, "Create"),
			new EnumItem(0x42005C, 0x2, "Create Key Pair"),
			new EnumItem(0x42005C, 0x3, "Register"),
			new EnumItem(0x42005C, 0x4, "Re-key"),
			new EnumItem(0x42005C, 0x5, "Derive Key"),
			new EnumItem(0x42005C, 0x6, "Certify"),
			new EnumItem(0x42005C, 0x7, "Re-certify"),
			new EnumItem(0x42005C, 0x8, "Locate"),
			new EnumItem(0x42005C, 0x9, "Check"),
			new EnumItem(0x42005C, 0xA, "Get"),
			new EnumItem(0x42005C, 0xB, "Get Attributes"),
			new EnumItem(0x42005C, 0xC, "Get Attribute List"),
			new EnumItem(0x42005C, 0xD, "Add Attribute"),
			new EnumItem(0x42005C, 0xE, "Modify Attribute"),
			new EnumItem(0x42005C, 0xF, "Delete Attribute"),
			new EnumItem(0x42005C, 0x10, "Obtain Lease"),
			new EnumItem(0x42005C, 0x11, "Get Usage Allocation"),
			new EnumItem(0x42005C, 0x12, "Activate"),
			new EnumItem(0x42005C, 0x13, "Revoke"),
			new EnumItem(0x42005C, 0x14, "Destroy"),
			new EnumItem(0x42005C, 0x15, "Archive"),
			new EnumItem(0x42005C, 0x16, "Recover"),
			new EnumItem(0x42005C, 0x17, "Validate"),
			new EnumItem(0x42005C, 0x18, "Query"),
			new EnumItem(0x42005C, 0x19, "Cancel"),
			new EnumItem(0x42005C, 0x1A, "Poll"),
			new EnumItem(0x42005C, 0x1B, "Notify"),
			new EnumItem(0x42005C, 0x1C, "Put"),
			new EnumItem(0x42005C, 0x1D, "Re-key Key Pair"),
			new EnumItem(0x42005C, 0x1E, "Discover Versions"),
			new EnumItem(0x42005C, 0x1F, "Encrypt"),
			new EnumItem(0x42005C, 0x20, "Decrypt"),
			new EnumItem(0x42005C, 0x21, "Sign"),
			new EnumItem(0x42005C, 0x22, "Signature Verify"),
			new EnumItem(0x42005C, 0x23, "MAC"),
			new EnumItem(0x42005C, 0x24, "MAC Verify"),
			new EnumItem(0x42005C, 0x25, "RNG Retrieve"),
			new EnumItem(0x42005C, 0x26, "RNG Seed"),
			new EnumItem(0x42005C, 0x27, "Hash"),
			new EnumItem(0x42005C, 0x28, "Create Split Key"),
			new EnumItem(0x42005C, 0x29, "Join Split Key"),
			new EnumItem(0x420028, 0x1, "DES"),
			new EnumItem(0x420028, 0x2, "3DES"),
			new EnumItem(0x420028, 0x3, "AES"),
			new EnumItem(0x420028, 0x4, "RSA"),
			new EnumItem(0x420028, 0x5, "DSA"),
			new EnumItem(0x420028, 0x6, "ECDSA"),
			new EnumItem(0x420028, 0x7, "HMAC-SHA1"),
			new EnumItem(0x420028, 0x8, "HMAC-SHA224"),
			new EnumItem(0x420028, 0x9, "HMAC-SHA256"),
			new EnumItem(0x420028, 0xA, "HMAC-SHA384"),
			new EnumItem(0x420028, 0xB, "HMAC-SHA512"),
			new EnumItem(0x420028, 0xC, "HMAC-MD5"),
			new EnumItem(0x420028, 0xD, "DH"),
			new EnumItem(0x420028, 0xE, "ECDH"),
			new EnumItem(0x420028, 0xF, "ECMQV"),
			new EnumItem(0x420028, 0x10, "Blowfish"),
			new EnumItem(0x420028, 0x11, "Camellia"),
			new EnumItem(0x420028, 0x12, "CAST5"),
			new EnumItem(0x420028, 0x13, "IDEA"),
			new EnumItem(0x420028, 0x14, "MARS"),
			new EnumItem(0x420028, 0x15, "RC2"),
			new EnumItem(0x420028, 0x16, "RC4"),
			new EnumItem(0x420028, 0x17, "RC5"),
			new EnumItem(0x420028, 0x18, "SKIPJACK"),
			new EnumItem(0x420028, 0x19, "Twofish"),
			new EnumItem(0x420028, 0x1A, "EC"),
			new EnumItem(0x42007F, 0x0, "Success"),
			new EnumItem(0x42007F, 0x1, "Operation Failed"),
			new EnumItem(0x42007F, 0x2, "Operation Pending"),
			new EnumItem(0x42007F, 0x3, "Operation Undone"),
			new EnumItem(0x42007E, 0x1, "Item Not Found"),
			new EnumItem(0x42007E, 0x2, "Response Too Large"),
			new EnumItem(0x42007E, 0x3, "Authentication Not Successful"),
			new EnumItem(0x42007E, 0x4, "Invalid Message"),
			new EnumItem(0x42007E, 0x5, "Operation Not Supported"),
			new EnumItem(0x42007E, 0x6, "Missing Data"),
			new EnumItem(0x42007E, 0x7, "Invalid Field"),
			new EnumItem(0x42007E, 0x8, "Feature Not Supported"),
			new EnumItem(0x42007E, 0x9, "Operation Canceled By Requester"),
			new EnumItem(0x42007E, 0xA, "Cryptographic Failure"),
			new EnumItem(0x42007E, 0xB, "Illegal Operation"),
			new EnumItem(0x42007E, 0xC, "Permission Denied"),
			new EnumItem(0x42007E, 0xD, "Object Archived"),
			new EnumItem(0x42007E, 0xE, "Index Out of Bounds"),
			new EnumItem(0x42007E, 0xF, "Application Namespace Not Supported"),
			new EnumItem(0x42007E, 0x10, "Key Format Type Not Supported"),
			new EnumItem(0x42007E, 0x11, "Key Compression Type Not Supported"),
			new EnumItem(0x42007E, 0x12, "Encoding Option Error"),
			new EnumItem(0x42007E, 0x13, "Key Value Not Present"),
			new EnumItem(0x42007E, 0x14, "Attestation Required"),
			new EnumItem(0x42007E, 0x15, "Attestation Failed"),
			new EnumItem(0x42007E, 0x100, "General Failure"),
			new EnumItem(0x420042, 0x1, "Raw"),
			new EnumItem(0x420042, 0x2, "Opaque"),
			new EnumItem(0x420042, 0x3, "PKCS#1"),
			new EnumItem(0x420042, 0x4, "PKCS#8"),
			new EnumItem(0x420042, 0x5, "X.509"),
			new EnumItem(0x420042, 0x6, "ECPrivateKey"),
			new EnumItem(0x420042, 0x7, "Transparent Symmetric Key"),
			new EnumItem(0x420042, 0x8, "Transparent DSA Private Key"),
			new EnumItem(0x420042, 0x9, "Transparent DSA Public Key"),
			new EnumItem(0x420042, 0xA, "Transparent RSA Private Key"),
			new EnumItem(0x420042, 0xB, "Transparent RSA Public Key"),
			new EnumItem(0x420042, 0xC, "Transparent DH Private Key"),
			new EnumItem(0x420042, 0xD, "Transparent DH Public Key"),
			new EnumItem(0x420042, 0xE, "Transparent ECDSA Private Key"),
			new EnumItem(0x420042, 0xF, "Transparent ECDSA Public Key"),
			new EnumItem(0x420042, 0x10, "Transparent ECDH Private Key"),
			new EnumItem(0x420042, 0x11, "Transparent ECDH Public Key"),
			new EnumItem(0x420042, 0x12, "Transparent ECMQV Private Key"),
			new EnumItem(0x420042, 0x13, "Transparent ECMQV Public Key"),
			new EnumItem(0x420042, 0x14, "Transparent EC Private Key"),
			new EnumItem(0x420042, 0x15, "Transparent EC Public Key"),
			new EnumItem(0x420042, 0x16, "PKCS#12"),
			new EnumItem(0x420054, 0x1, "Uninterpreted Text String"),
			new EnumItem(0x420054, 0x2, "URI"),
			new EnumItem(0x42008D, 0x1, "Pre-Active"),
			new EnumItem(0x42008D, 0x2, "Active"),
			new EnumItem(0x42008D, 0x3, "Deactivated"),
			new EnumItem(0x42008D, 0x4, "Compromised"),
			new EnumItem(0x42008D, 0x5, "Destroyed"),
			new EnumItem(0x42008D, 0x6, "Destroyed Compromised"),
			new EnumItem(0x42001D, 0x1, "X.509"),
			new EnumItem(0x42001D, 0x2, "PGP"),
			new EnumItem(0x420011, 0x1, "CBC"),
			new EnumItem(0x420011, 0x2, "ECB"),
			new EnumItem(0x420011, 0x3, "PCBC"),
			new EnumItem(0x420011, 0x4, "CFB"),
			new EnumItem(0x420011, 0x5, "OFB"),
			new EnumItem(0x420011, 0x6, "CTR"),
			new EnumItem(0x420011, 0x7, "CMAC"),
			new EnumItem(0x420011, 0x8, "CCM"),
			new EnumItem(0x420011, 0x9, "GCM"),
			new EnumItem(0x420011, 0xA, "CBC-MAC"),
			new EnumItem(0x420011, 0xB, "XTS"),
			new EnumItem(0x420011, 0xC, "AESKeyWrapPadding"),
			new EnumItem(0x420011, 0xD, "NISTKeyWrap"),
			new EnumItem(0x420011, 0xE, "X9.102 AESKW"),
			new EnumItem(0x420011, 0xF, "X9.102 TDKW"),
			new EnumItem(0x420011, 0x10, "X9.102 AKW1"),
			new EnumItem(0x420011, 0x11, "X9.102 AKW2"),
			new EnumItem(0x42005F, 0x1, "None"),
			new EnumItem(0x42005F, 0x2, "OAEP"),
			new EnumItem(0x42005F, 0x3, "PKCS5"),
			new EnumItem(0x42005F, 0x4, "SSL3"),
			new EnumItem(0x42005F, 0x5, "Zeros"),
			new EnumItem(0x42005F, 0x6, "ANSI X9.23"),
			new EnumItem(0x42005F, 0x7, "ISO 10126"),
			new EnumItem(0x42005F, 0x8, "PKCS1 v1.5"),
			new EnumItem(0x42005F, 0x9, "X9.31"),
			new EnumItem(0x42005F, 0xA, "PSS"),
			new EnumItem(0x420038, 0x1, "MD2"),
			new EnumItem(0x420038, 0x2, "MD4"),
			new EnumItem(0x420038, 0x3, "MD5"),
			new EnumItem(0x420038, 0x4, "SHA-1"),
			new EnumItem(0x420038, 0x5, "SHA-224"),
			new EnumItem(0x420038, 0x6, "SHA-256"),
			new EnumItem(0x420038, 0x7, "SHA-384"),
			new EnumItem(0x420038, 0x8, "SHA-512"),
			new EnumItem(0x420038, 0x9, "RIPEMD-160"),
			new EnumItem(0x420038, 0xA, "Tiger"),
			new EnumItem(0x420038, 0xB, "Whirlpool"),
			new EnumItem(0x420038, 0xC, "SHA-512/224"),
			new EnumItem(0x420038, 0xD, "SHA-512/256"),
			new EnumItem(0x42000E, 0x1, "Continue"),
			new EnumItem(0x42000E, 0x2, "Stop"),
			new EnumItem(0x42000E, 0x3, "Undo"),
			new EnumItem(0x420024, 0x1, "Username and Password"),
			new EnumItem(0x420024, 0x2, "Device"),
			new EnumItem(0x420024, 0x3, "Attestation"),
			new EnumItem(0x42004B, 0x101, "Certificate Link"),
			new EnumItem(0x42004B, 0x102, "Public Key Link"),
			new EnumItem(0x42004B, 0x103, "Private Key Link"),
			new EnumItem(0x42004B, 0x104, "Derivation Base Object Link"),
			new EnumItem(0x42004B, 0x105, "Derived Key Link"),
			new EnumItem(0x42004B, 0x106, "Replacement Object Link"),
			new EnumItem(0x42004B, 0x107, "Replaced Object Link"),
			new EnumItem(0x42004B, 0x108, "Parent Link"),
			new EnumItem(0x42004B, 0x109, "Child Link"),
			new EnumItem(0x42004B, 0x10A, "Previous Link"),
			new EnumItem(0x42004B, 0x10B, "Next Link"),
			new EnumItem(0x420082, 0x1, "Unspecified"),
			new EnumItem(0x420082, 0x2, "Key Compromise"),
			new EnumItem(0x420082, 0x3, "CA Compromise"),
			new EnumItem(0x420082, 0x4, "Affiliation Changed"),
			new EnumItem(0x420082, 0x5, "Superseded"),
			new EnumItem(0x420082, 0x6, "Cessation of Operation"),
			new EnumItem(0x420082, 0x7, "Privilege Withdrawn"),
			new EnumItem(0x42009E, 0x1, "Encrypt"),
			new EnumItem(0x42009E, 0x2, "MAC/sign"),
			new EnumItem(0x42009E, 0x3, "Encrypt then MAC/sign"),
			new EnumItem(0x42009E, 0x4, "MAC/sign then encrypt"),
			new EnumItem(0x42009E, 0x5, "TR-31"),
			new EnumItem(0x4200A3, 0x1, "No Encoding"),
			new EnumItem(0x4200A3, 0x2, "TTLV Encoding"),
			new EnumItem(0x420074, 0x1, "Query Operations"),
			new EnumItem(0x420074, 0x2, "Query Objects"),
			new EnumItem(0x420074, 0x3, "Query Server Information"),
			new EnumItem(0x420074, 0x4, "Query Application Namespaces"),
			new EnumItem(0x420074, 0x5, "Query Extension List"),
			new EnumItem(0x420074, 0x6, "Query Extension Map"),
			new EnumItem(0x420074, 0x7, "Query Attestation Types"),
		};

		static readonly EnumItem[] Masks = {
			new EnumItem(0x42002C, 0x1, "Sign"),
			new EnumItem(0x42002C, 0x2, "Verify"),
			new EnumItem(0x42002C, 0x4, "Encrypt"),
			new EnumItem(0x42002C, 0x8, "Decrypt"),
			new EnumItem(0x42002C, 0x10, "Wrap Key"),
			new EnumItem(0x42002C, 0x20, "Unwrap Key"),
			new EnumItem(0x42002C, 0x40, "Export"),
			new EnumItem(0x42002C, 0x80, "MAC Generate"),
			new EnumItem(0x42002C, 0x100, "MAC Verify"),
			new EnumItem(0x42002C, 0x200, "Derive Key"),
			new EnumItem(0x42002C, 0x400, "Content Commitment"),
			new EnumItem(0x42002C, 0x800, "Key Agreement"),
			new EnumItem(0x42002C, 0x1000, "Certificate Sign"),
			new EnumItem(0x42002C, 0x2000, "CRL Sign"),
			new EnumItem(0x42002C, 0x4000, "Generate Cryptogram"),
			new EnumItem(0x42002C, 0x8000, "Validate Cryptogram"),
			new EnumItem(0x42002C, 0x10000, "Translate Encrypt"),
			new EnumItem(0x42002C, 0x20000, "Translate Decrypt"),
			new EnumItem(0x42002C, 0x40000, "Translate Wrap"),
			new EnumItem(0x42002C, 0x80000, "Translate Unwrap"),
			new EnumItem(0x42008E, 0x1, "On-line Storage"),
			new EnumItem(0x42008E, 0x2, "Archival Storage"),
		};

		static int TagInt(byte[] Tag)
		{
			return (Tag != null && Tag.Length == 3) ? (Tag[0] << 16) | (Tag[1] << 8) | Tag[2] : -1;
		}

		static string Hex32(int Value)
		{
			return "0x" + BinaryToString(GetByteArrayFromDWordBE((uint)Value));
		}

		static bool TryParseNumber(string Text, bool AllowDecimal, out int Value)
		{
			Value = 0;
			if (Text == null)
				return false;
			if (Text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
			{
				uint v;
				bool ok = uint.TryParse(Text.Substring(2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out v);
				Value = (int)v;
				return ok;
			}
			return AllowDecimal && int.TryParse(Text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out Value);
		}

		static bool FindName(EnumItem[] Table, int Tag, string Name, bool IsCamelCase, out int Value)
		{
			foreach (EnumItem e in Table)
				if (e.Tag == Tag && (string.Equals(IsCamelCase ? CamelCase(e.Name) : e.Name, Name, StringComparison.OrdinalIgnoreCase) || string.Equals(e.Name, Name, StringComparison.OrdinalIgnoreCase)))
				{
					Value = e.Value;
					return true;
				}
			Value = 0;
			return false;
		}

		/// <summary>The XML encoding's text of an enumeration value of the tag EnumTag: its name (CamelCase), else hexadecimal.</summary>
		public static string GetEnumAsText(byte[] EnumTag, int Value)
		{
			int t = TagInt(EnumTag);
			foreach (EnumItem e in Enums)
				if (e.Tag == t && e.Value == Value)
					return CamelCase(e.Name);
			return Hex32(Value);
		}

		/// <summary>The value of an enumeration of the tag EnumTag written as hexadecimal ("0x...") or by name (CamelCase
		/// when IsCamelCase); LiberalMode also takes a decimal number. Other text raises.</summary>
		public static int GetEnumValue(byte[] EnumTag, string Value, bool LiberalMode, bool IsCamelCase)
		{
			int Result;
			if (TryParseNumber(Value, LiberalMode, out Result) || FindName(Enums, TagInt(EnumTag), Value, IsCamelCase, out Result))
				return Result;
			throw new EElKMIPError("Invalid enumeration value: " + Value);
		}

		/// <summary>The names (CamelCase) of the bits set in a mask of the tag MaskTag, joined by Separator; bits without a
		/// name follow as one hexadecimal value.</summary>
		public static string GetMaskAsText(byte[] MaskTag, int Value, string Separator)
		{
			int t = TagInt(MaskTag);
			StringBuilder sb = new StringBuilder();
			int rest = Value;
			foreach (EnumItem e in Masks)
				if (e.Tag == t && (Value & e.Value) == e.Value)
				{
					if (sb.Length > 0)
						sb.Append(Separator);
					sb.Append(CamelCase(e.Name));
					rest &= ~e.Value;
				}
			if (rest != 0 || sb.Length == 0)
			{
				if (sb.Length > 0)
					sb.Append(Separator);
				sb.Append(Hex32(rest));
			}
			return sb.ToString();
		}

		/// <summary>The mask of the tag MaskTag written as names and/or numbers separated by Separator (or '|'); an unknown
		/// name raises.</summary>
		public static int GetMaskValue(byte[] MaskTag, string Value, string Separator)
		{
			int t = TagInt(MaskTag);
			int Result = 0;
			foreach (string token in (Value ?? "").Split(new string[] { Separator, "|" }, StringSplitOptions.RemoveEmptyEntries))
			{
				int v;
				string tk = token.Trim();
				if (!TryParseNumber(tk, true, out v) && !FindName(Masks, t, tk, true, out v))
					throw new EElKMIPError("Invalid mask value: " + tk);
				Result |= v;
			}
			return Result;
		}
	}
}
