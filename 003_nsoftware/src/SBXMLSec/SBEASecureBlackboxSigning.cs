using SBXMLSec;

using SBArrayTypes;
using SBControlsTypes;
using SBConstants;
using SBUtils;


namespace SBXMLSec {
	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLSignatureType"/> object.
	/// </summary>
	internal static class TElXMLSignatureType {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLSignatureType"/> object. </summary>
		public static short SignatureTypeCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLSignatureTypes"/> object.
	/// </summary>
	internal static class TElXMLSignatureTypes {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLSignatureTypes"/> object. </summary>
		public static short SignatureTypesCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLSignatureCompliance"/> object.
	/// </summary>
	internal static class TElXMLSignatureCompliance {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLSignatureCompliance"/> object. </summary>
		public static short SignatureComplianceCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLSigMethodType"/> object.
	/// </summary>
	internal static class TElXMLSigMethodType {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLSigMethodType"/> object. </summary>
		public static short SigMethodTypeCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLDigestMethod"/> object.
	/// </summary>
	internal static class TElXMLDigestMethod {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLDigestMethod"/> object. </summary>
		public static short DigestMethodCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLSignatureMethod"/> object.
	/// </summary>
	internal static class TElXMLSignatureMethod {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLSignatureMethod"/> object. </summary>
		public static short SignatureMethodCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLMACMethod"/> object.
	/// </summary>
	internal static class TElXMLMACMethod {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLMACMethod"/> object. </summary>
		public static short MacMethodCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLKeyInfoX509DataParam"/> object.
	/// </summary>
	internal static class TElXMLKeyInfoX509DataParam {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLKeyInfoX509DataParam"/> object. </summary>
		public static short KeyInfoX509DataParamCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLKeyInfoX509DataParams"/> object.
	/// </summary>
	internal static class TElXMLKeyInfoX509DataParams {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLKeyInfoX509DataParams"/> object. </summary>
		public static short KeyInfoX509DataParamsCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLKeyInfoPGPDataParam"/> object.
	/// </summary>
	internal static class TElXMLKeyInfoPGPDataParam {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLKeyInfoPGPDataParam"/> object. </summary>
		public static short KeyInfoPgpDataParamCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLEncryptedDataType"/> object.
	/// </summary>
	internal static class TElXMLEncryptedDataType {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLEncryptedDataType"/> object. </summary>
		public static short EncryptedDataTypeCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLEncryptionMethod"/> object.
	/// </summary>
	internal static class TElXMLEncryptionMethod {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLEncryptionMethod"/> object. </summary>
		public static short EncryptionMethodCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLKeyEncryptionType"/> object.
	/// </summary>
	internal static class TElXMLKeyEncryptionType {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLKeyEncryptionType"/> object. </summary>
		public static short KeyEncryptionTypeCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLKeyTransportMethod"/> object.
	/// </summary>
	internal static class TElXMLKeyTransportMethod {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLKeyTransportMethod"/> object. </summary>
		public static short KeyTransportMethodCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLKeyWrapMethod"/> object.
	/// </summary>
	internal static class TElXMLKeyWrapMethod {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLKeyWrapMethod"/> object. </summary>
		public static short KeyWrapMethodCode;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfo"/> type.
	/// </summary>
	internal static class ElXMLKeyInfo {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfo"/> type. </summary>
		public static TElXMLKeyInfo KeyInfoHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLAlgorithmParameters"/> type.
	/// </summary>
	internal static class ElXMLAlgorithmParameters {
		/// <summary> Class reference for the <see cref="TElXMLAlgorithmParameters"/> type. </summary>
		public static TElXMLAlgorithmParameters AlgorithmParametersHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLReference"/> type.
	/// </summary>
	internal static class ElXMLReference {
		/// <summary> Class reference for the <see cref="TElXMLReference"/> type. </summary>
		public static TElXMLReference ReferenceHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLReferenceList"/> type.
	/// </summary>
	internal static class ElXMLReferenceList {
		/// <summary> Class reference for the <see cref="TElXMLReferenceList"/> type. </summary>
		public static TElXMLReferenceList ReferenceListHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoItem"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoItem {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoItem"/> type. </summary>
		public static TElXMLKeyInfoItem KeyInfoItemHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoData"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoData {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoData"/> type. </summary>
		public static TElXMLKeyInfoData KeyInfoDataHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoHMACData"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoHMACData {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoHMACData"/> type. </summary>
		public static TElXMLKeyInfoHMACData KeyInfoHmacDataHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoSymmetricData"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoSymmetricData {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoSymmetricData"/> type. </summary>
		public static TElXMLKeyInfoSymmetricData KeyInfoSymmetricDataHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoKeyDerivationMethod"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoKeyDerivationMethod {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoKeyDerivationMethod"/> type. </summary>
		public static TElXMLKeyInfoKeyDerivationMethod KeyInfoKeyDerivationMethodHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoPBKDF2DerivationMethod"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoPBKDF2DerivationMethod {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoPBKDF2DerivationMethod"/> type. </summary>
		public static TElXMLKeyInfoPBKDF2DerivationMethod KeyInfoPbkdf2Holder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoConcatKDFDerivationMethod"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoConcatKDFDerivationMethod {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoConcatKDFDerivationMethod"/> type. </summary>
		public static TElXMLKeyInfoConcatKDFDerivationMethod KeyInfoConcatKdfHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoDerivedKeyData"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoDerivedKeyData {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoDerivedKeyData"/> type. </summary>
		public static TElXMLKeyInfoDerivedKeyData KeyInfoDerivedKeyDataHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoAsymmetricData"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoAsymmetricData {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoAsymmetricData"/> type. </summary>
		public static TElXMLKeyInfoAsymmetricData KeyInfoAsymmetricDataHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoRSAData"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoRSAData {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoRSAData"/> type. </summary>
		public static TElXMLKeyInfoRSAData KeyInfoRsaDataHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoDSAData"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoDSAData {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoDSAData"/> type. </summary>
		public static TElXMLKeyInfoDSAData KeyInfoDsaDataHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoDHData"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoDHData {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoDHData"/> type. </summary>
		public static TElXMLKeyInfoDHData KeyInfoDhDataHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoPGPData"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoPGPData {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoPGPData"/> type. </summary>
		public static TElXMLKeyInfoPGPData KeyInfoPgpDataHolder;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TSBXMLECKeyValueFormat"/> object.
	/// </summary>
	internal static class TSBXMLECKeyValueFormat {
		/// <summary> Initializes or returns a value for the <see cref="TSBXMLECKeyValueFormat"/> object. </summary>
		public static short EcKeyValueFormatCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TSBXMLECPrimeNumberType"/> object.
	/// </summary>
	internal static class TSBXMLECPrimeNumberType {
		/// <summary> Initializes or returns a value for the <see cref="TSBXMLECPrimeNumberType"/> object. </summary>
		public static short EcPrimeNumberTypeCode;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLIssuerSerial"/> type.
	/// </summary>
	internal static class ElXMLIssuerSerial {
		/// <summary> Class reference for the <see cref="TElXMLIssuerSerial"/> type. </summary>
		public static TElXMLIssuerSerial IssuerSerialHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoX509Data"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoX509Data {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoX509Data"/> type. </summary>
		public static TElXMLKeyInfoX509Data KeyInfoX509DataHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoNode"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoNode {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoNode"/> type. </summary>
		public static TElXMLKeyInfoNode KeyInfoNodeHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoRetrievalMethod"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoRetrievalMethod {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoRetrievalMethod"/> type. </summary>
		public static TElXMLKeyInfoRetrievalMethod KeyInfoRetrievalMethodHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLKeyInfoAgreementMethod"/> type.
	/// </summary>
	internal static class ElXMLKeyInfoAgreementMethod {
		/// <summary> Class reference for the <see cref="TElXMLKeyInfoAgreementMethod"/> type. </summary>
		public static TElXMLKeyInfoAgreementMethod KeyInfoAgreementMethodHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLProperty"/> type.
	/// </summary>
	internal static class ElXMLProperty {
		/// <summary> Class reference for the <see cref="TElXMLProperty"/> type. </summary>
		public static TElXMLProperty PropertyHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLProperties"/> type.
	/// </summary>
	internal static class ElXMLProperties {
		/// <summary> Class reference for the <see cref="TElXMLProperties"/> type. </summary>
		public static TElXMLProperties PropertiesHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLProcessor"/> type.
	/// </summary>
	internal static class ElXMLProcessor {
		/// <summary> Class reference for the <see cref="TElXMLProcessor"/> type. </summary>
		public static TElXMLProcessor ProcessorHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLFormatter"/> type.
	/// </summary>
	internal static class ElXMLFormatter {
		/// <summary> Class reference for the <see cref="TElXMLFormatter"/> type. </summary>
		public static TElXMLFormatter FormatterHolder;
	}
}
