using System;
namespace Core {
	/// <summary>
	/// The class containing the constant values.
	/// </summary>
	public class XmlErrorCodes {
		/// <summary><para>Input file does not exist.</para></summary>
		public const int SB_ERROR_XML_INPUTFILE_NOT_EXISTS = 0x02600001;

		/// <summary><para>Data file does not exist.</para></summary>
		public const int SB_ERROR_XML_DATAFILE_NOT_EXISTS = 0x02600002;

		/// <summary><para>Unsupported signature method type specified.</para></summary>
		public const int SB_ERROR_XML_UNSUPPORTED_SIGNATURE_METHOD_TYPE = 0x02600003;

		/// <summary><para>Unsupported hash algorithm specified.</para></summary>
		public const int SB_ERROR_XML_UNSUPPORTED_HASH_ALGORITHM = 0x02600004;

		/// <summary><para>Key of unsupported type.</para></summary>
		public const int SB_ERROR_XML_UNSUPPORTED_KEY_TYPE = 0x02600005;

		/// <summary><para>Invalid key type.</para></summary>
		public const int SB_ERROR_XML_INVALID_KEY_TYPE = 0x02600006;

		/// <summary><para>Invalid encryption method specified.</para></summary>
		public const int SB_ERROR_XML_INVALID_ENCRYPTION_METHOD = 0x02600007;

		/// <summary><para>Requested item not found.</para></summary>
		public const int SB_ERROR_XML_NOT_FOUND = 0x02600008;

		/// <summary><para>No element ID defined.</para></summary>
		public const int SB_ERROR_XML_NO_ELEMENT_ID = 0x02600009;

		/// <summary><para>First error code of the block.</para></summary>
		public const int SB_ERROR_XML_FIRST = 0x02600001;

		/// <summary><para>Last error code of the block.</para></summary>
		public const int SB_ERROR_XML_LAST = 0x02600009;
		
	}

	/// <summary>
	/// The class containing the constant values.
	/// </summary>
	public class XmlServiceIds {
		/// <summary><para>Base identifier of the XML services.</para></summary>
		public const int SB_SA_ID_XML_BASE = 0x00000700;

		/// <summary><para>XML reference.</para></summary>
		public const int SB_SA_ID_XML_XMLREFERENCE = 0x00000701;

		/// <summary><para>XML signer.</para></summary>
		public const int SB_SA_ID_XML_XMLSIGNER = 0x00000702;

		/// <summary><para>XAdES signer.</para></summary>
		public const int SB_SA_ID_XML_XADESSIGNER = 0x00000703;

		/// <summary><para>XML verifier.</para></summary>
		public const int SB_SA_ID_XML_XMLVERIFIER = 0x00000704;

		/// <summary><para>XAdES verifier.</para></summary>
		public const int SB_SA_ID_XML_XADESVERIFIER = 0x00000705;

		/// <summary><para>XML namespace.</para></summary>
		public const int SB_SA_ID_XML_NAMESPACE = 0x00000707;

		/// <summary><para>XML encryptor.</para></summary>
		public const int SB_SA_ID_XML_ENCRYPTOR = 0x00000708;

		/// <summary><para>XML decryptor.</para></summary>
		public const int SB_SA_ID_XML_DECRYPTOR = 0x00000709;

		/// <summary><para>Key info item.</para></summary>
		public const int SB_SA_ID_XML_KEYINFOITEM = 0x0000070a;

		/// <summary><para>XML signature.</para></summary>
		public const int SB_SA_ID_XML_SIGNATURE = 0x0000070b;

		/// <summary><para>XAdES signature.</para></summary>
		public const int SB_SA_ID_XAdES_SIGNATURE = 0x0000070c;
		
	}

	/// <summary>
	/// The class containing the supported values.
	/// </summary>
	[ClassName("XMLSignatureType")]
	public class XMLSignatureType {
		/// <summary><para>The signature is enveloped, i.e. the signature resides inside the signed data, as one of its elements.</para></summary>
		public const int Enveloped = 1;

		/// <summary><para>The signature is enveloping, i.e. the signed data is located within the signature itself.</para></summary>
		public const int Enveloping = 2;

		/// <summary><para>The signed data resides outside the signature element.</para></summary>
		public const int Detached = 4;
		
	}

	/// <summary>
	/// The class containing the supported values.
	/// </summary>
	[ClassName("XMLCanonicalizationMethod")]
	public class XMLCanonicalizationMethod {
		/// <summary><para>Canonical XML 1.0.</para></summary>
		public const int Canonical10 = 0;

		/// <summary><para>Canonical XML 1.0, with comments included.</para></summary>
		public const int Canonical10WithComments = 1;

		/// <summary><para>Exclusive XML Canonicalization 1.0.</para></summary>
		public const int ExclusiveCanonical10 = 2;

		/// <summary><para>Exclusive XML Canonicalization 1.0, with comments included.</para></summary>
		public const int ExclusiveCanonical10WithComments = 3;

		/// <summary><para>Canonical XML 1.1.</para></summary>
		public const int Canonical11 = 4;

		/// <summary><para>Canonical XML 1.1, with comments included.</para></summary>
		public const int Canonical11WithComments = 5;

		/// <summary><para>Exclusive XML Canonicalization 1.1.</para></summary>
		public const int ExclusiveCanonical11 = 6;

		/// <summary><para>Exclusive XML Canonicalization 1.1, with comments included.</para></summary>
		public const int ExclusiveCanonical11WithComments = 7;
		
	}

	/// <summary>
	/// The class containing the supported values.
	/// </summary>
	[ClassName("XMLSignatureMethodType")]
	public class XMLSignatureMethodType {
		/// <summary><para>Standard signature method.</para></summary>
		public const int Standard = 0;

		/// <summary><para>Alternative signature method.</para></summary>
		public const int Alternative = 1;
		
	}

	/// <summary>
	/// The class containing the supported values.
	/// </summary>
	[ClassName("XMLTextType")]
	public class XMLTextType {
		/// <summary><para>Text is inserted as plain text.</para></summary>
		public const int Plain = 0;

		/// <summary><para>Text is inserted as a CDATA section.</para></summary>
		public const int CData = 1;
		
	}

	/// <summary>
	/// Version of the XAdES standard.
	/// </summary>
	[ClassName("XAdESVersionEnum")]
	public class XAdESVersionEnum {
		/// <summary><para>Unknown XAdES version.</para></summary>
		public const int VersionUnknown = 0;

		/// <summary><para>XAdES v1.1.1.</para></summary>
		public const int Version111 = 1;

		/// <summary><para>XAdES v1.2.2.</para></summary>
		public const int Version122 = 2;

		/// <summary><para>XAdES v1.3.2.</para></summary>
		public const int Version132 = 3;

		/// <summary><para>XAdES v1.4.1.</para></summary>
		public const int Version141 = 4;
		
	}

	/// <summary>
	/// XAdES upgrade kinds.
	/// </summary>
	[ClassName("XAdESUpgradeKinds")]
	public class XAdESUpgradeKinds {
		/// <summary><para>Upgrade to XAdES-T.</para></summary>
		public const int UpgradeToT = 0x0100;

		/// <summary><para>Upgrade to XAdES-C.</para></summary>
		public const int UpgradeToC = 0x0200;

		/// <summary><para>Upgrade to XAdES-X.</para></summary>
		public const int UpgradeToX = 0x0400;

		/// <summary><para>Upgrade to XAdES-X-L.</para></summary>
		public const int UpgradeToXL = 0x0800;

		/// <summary><para>Mask of the base bits.</para></summary>
		public const int UpgradeBaseMask = 0xFF;

		/// <summary><para>Mask of the extended upgrade bits.</para></summary>
		public const int UpgradeExtendedMask = 0x0F00;
		
	}

	/// <summary>
	/// XAdES compatibility error flags.
	/// </summary>
	[ClassName("XAdESCompatibilityErrors")]
	public class XAdESCompatibilityErrors {
		/// <summary><para>The XAdES version is not supported.</para></summary>
		public const int UnsupportedVersion = 0x0001;

		/// <summary><para>A required element is missing.</para></summary>
		public const int MissingElement = 0x0010;
		
	}

	/// <summary>
	/// The class containing the supported values.
	/// </summary>
	[ClassName("XMLEncryptedDataType")]
	public class XMLEncryptedDataType {
		/// <summary><para>Encrypted XML element.</para></summary>
		public const int Element = 0;

		/// <summary><para>Encrypted XML element content.</para></summary>
		public const int Content = 1;

		/// <summary><para>Other encrypted data.</para></summary>
		public const int OtherData = 2;
		
	}

	/// <summary>
	/// The class containing the supported values.
	/// </summary>
	[ClassName("XMLKeyEncryptionType")]
	public class XMLKeyEncryptionType {
		/// <summary><para>Encryption key is a symmetric key.</para></summary>
		public const int Symmetric = 0;

		/// <summary><para>A one-time encryption key is generated and then encrypted using the public key specified.</para></summary>
		public const int Asymmetric = 1;
		
	}

	/// <summary>
	/// The class containing the supported values.
	/// </summary>
	[ClassName("XMLKeyTransportMethod")]
	public class XMLKeyTransportMethod {
		/// <summary><para>Key transport with RSA/PKCS1 encryption.</para></summary>
		public const int RsaPkcs1 = 0;

		/// <summary><para>Key transport with RSA/OAEP encryption.</para></summary>
		public const int RsaOaep = 1;
		
	}

	/// <summary>
	/// The class containing the supported values.
	/// </summary>
	[ClassName("XMLReferenceTargetType")]
	public class XMLReferenceTargetType {
		/// <summary><para>Unknown reference target.</para></summary>
		public const int Unknown = 0;

		/// <summary><para>Reference targets an element by its ID.</para></summary>
		public const int Id = 1;

		/// <summary><para>Reference targets a resource by its URI.</para></summary>
		public const int Uri = 2;

		/// <summary><para>Reference targets data by an XPointer expression.</para></summary>
		public const int Xpointer = 3;
		
	}

	/// <summary>
	/// The class containing the supported values.
	/// </summary>
	[ClassName("XMLDataType")]
	public class XMLDataType {
		/// <summary><para>Unknown data type.</para></summary>
		public const int Unknown = 0;

		/// <summary><para>Data is generic binary data.</para></summary>
		public const int Binary = 1;

		/// <summary><para>Data is an XML document.</para></summary>
		public const int Xml = 2;
		
	}

}
