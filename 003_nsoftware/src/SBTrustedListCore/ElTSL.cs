using System;

using SBTrustedListCore;
using SBASN1;
using SBASN1Tree;

using System.Collections.Generic;


namespace SBTrustedListCore
{
	/// <summary>
	/// Base class for all errors regarding TSL generation and verification.
	/// </summary>
	public class EElTSLError: SBBaseClasses.ESecureBlackboxError
	{

		/// <summary>
		/// Every constructor only forwards to the base error class. Any formatting of the message
		/// with its parameters and error codes happens in the base class.
		/// </summary>
		public EElTSLError(string AMessage):
			base(AMessage)
			{}


		public EElTSLError(int AErrorCode, string AMessage):
			base(AErrorCode, AMessage)
			{}


		public EElTSLError(int AErrorCode, int ASupplErrorCode, string AMessage):
			base(AErrorCode, ASupplErrorCode, AMessage)
			{}


		public EElTSLError(int AErrorCode, string AMessage, Exception InnerException):
			base(AErrorCode, AMessage, InnerException)
			{}


		/// <summary>
		/// The flag is passed to the base class, which decides whether the error code appears in
		/// the message text.
		/// </summary>
		public EElTSLError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage):
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
			{}


		/// <summary>
		/// AMessageFormat is a format string that receives the following parameters, in order.
		/// </summary>
		public EElTSLError(int AErrorCode, string AMessageFormat, string Param1):
			base(AErrorCode, AMessageFormat, Param1)
			{}


		public EElTSLError(int AErrorCode, string AMessageFormat, int Param1):
			base(AErrorCode, AMessageFormat, Param1)
			{}


		public EElTSLError(int AErrorCode, string AMessageFormat, string Param1, int Param2):
			base(AErrorCode, AMessageFormat, Param1, Param2)
			{}


		public EElTSLError(int AErrorCode, string AMessageFormat, int Param1, string Param2):
			base(AErrorCode, AMessageFormat, Param1, Param2)
			{}

		public EElTSLError(int AErrorCode, string AMessageFormat, int Param1, int Param2):
			base(AErrorCode, AMessageFormat, Param1, Param2)
			{}

		public EElTSLError(int AErrorCode, string AMessageFormat, string Param1, string Param2):
			base(AErrorCode, AMessageFormat, Param1, Param2)
			{}

		public EElTSLError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3):
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
			{}


		public EElTSLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3): 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)            
			{}


		public EElTSLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4):
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
			{}

		/// <summary>
		/// The supplementary code travels next to the main code so that a caller can tell apart
		/// causes that share one main code.
		/// </summary>
		public EElTSLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1):
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
			{}

		
		public EElTSLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1):
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
			{}

		public EElTSLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2):
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
			{}

		public EElTSLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2):
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
			{}

		public EElTSLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2):
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
			{}

	}

	

	/// <summary>
	/// This class holds module-level constants and helper methods shared by the trusted-list code.
	/// </summary>
	public class __Global
	{
		/// <summary>
		/// These constants alias the enum members so callers can use the short names through
		/// __Global.
		/// </summary>
		public const TSBTSLCriteriaMatchResult 
			tslcmUnsupported = TSBTSLCriteriaMatchResult.tslcmUnsupported,
			tslcmNoMatch = TSBTSLCriteriaMatchResult.tslcmNoMatch,
			tslcmMatch = TSBTSLCriteriaMatchResult.tslcmMatch;

		/// <summary>
		/// Version numbers are plain shorts that compare by value. When a version is added,
		/// TSL_LAST_VERSION below must move to it, and the namespace and prefix helpers above
		/// decide which namespace it gets.
		/// </summary>
		public const short
			TSL_v1 = 1,
			TSL_v2 = 2,
			TSL_v3 = 3,
			TSL_v4 = 4,
			TSL_v5 = 5,
			TSL_v6 = 6;
		/// <summary>
		/// Only version 1 selects the v1.1.1 namespace. Every other value selects the v2 namespace,
		/// including 2 to 6 and out-of-range numbers such as 0 or 7, so this method never rejects a
		/// version.
		/// </summary>
		public static string GetTSLNamespaceURI(short TSLVersion)
		{
			string ret;

			if (TSLVersion == TSL_v1)
				ret = xmlTSLNamespace_v1_1_1;
			else
				ret = xmlTSLNamespace_v2;
			return ret;
		}
		/// <summary>
		/// This follows the same split as GetTSLNamespaceURI: version 1 yields "tsl_v111" and any
		/// other value yields "tsl_v2". If a version is ever mapped to a new namespace, both
		/// methods must change together so the prefix keeps matching its namespace.
		/// </summary>
		internal static String GetTSLVersionedPrefix(short TSLVersion)
		{
			string ret;
			if (TSLVersion == TSL_v1)
				ret = xmlTSLPrefix + "_v111";
			else
				ret = xmlTSLPrefix + "_v2";
			return ret;
		}
		/// <summary>
		/// The territory is trimmed and upper-cased with the invariant culture before it is
		/// appended, so " de" becomes the prefix followed by "DE". Using the invariant culture
		/// keeps the URI the same whatever the current culture is.
		/// </summary>
		internal static string TSLGetSchemeRulesTerritoryURI(string Territory)
		{
			return xmlTSLSchemeRulesEUTerritoryPrefix + SBStrUtils.__Global.StringToUpperInvariant(SBStrUtils.__Global.StringTrim(Territory));
		}

		// Errors
		public const int 
			ERROR_FACILITY_TSL = 741376;
		/// <summary>
		/// Codes are grouped by offset from ERROR_FACILITY_TSL: general codes at +1 to +5, the XML
		/// group from +256 and the ASN.1 group from +512. For example, SB_TSL_ERROR_XML is 741376 +
		/// 256 = 741632, and SB_TSL_ERROR_NO_CERTIFICATE is 741376 + 256 + 15 = 741647. A new code
		/// must stay inside its group's range and must not reuse an existing offset, or two errors
		/// will become indistinguishable.
		/// </summary>
		public const int
		  SB_TSL_ERROR_BASE                               = ERROR_FACILITY_TSL + 0,
		  SB_TSL_ERROR_XML                                = ERROR_FACILITY_TSL + 256,
		  SB_TSL_ERROR_ASN1                               = ERROR_FACILITY_TSL + 512,

		  SB_TSL_ERROR_INTERNAL_ERROR                     = ERROR_FACILITY_TSL + 1,
		  SB_TSL_ERROR_NOT_IMPLEMENTED                    = ERROR_FACILITY_TSL + 2,
		  SB_TSL_ERROR_INDEX_OUT_OF_BOUNDS                = ERROR_FACILITY_TSL + 3,
		  SB_TSL_ERROR_INVALID_PARAMATER                  = ERROR_FACILITY_TSL + 4,
		  SB_TSL_ERROR_INVALID_OBJECT_TYPE_PARAMETER      = ERROR_FACILITY_TSL + 5,
		  SB_TSL_ERROR_NO_XML_ELEMENT_PARAMETER           = ERROR_FACILITY_TSL + 256 + 11,
		  SB_TSL_ERROR_NO_XML_DOCUMENT_PARAMETER          = ERROR_FACILITY_TSL + 256 + 12,
		  SB_TSL_ERROR_INVALID_XML_ELEMENT                = ERROR_FACILITY_TSL + 256 + 13,
		  SB_TSL_ERROR_NO_KEY_DATA                        = ERROR_FACILITY_TSL + 256 + 14,
		  SB_TSL_ERROR_NO_CERTIFICATE                     = ERROR_FACILITY_TSL + 256 + 15,
		  SB_TSL_ERROR_ASYNC_STATE_CERTIFICATE_LOAD_FAILED = ERROR_FACILITY_TSL + 256 + 21,
		  SB_TSL_ERROR_SIGNATURE_CALCULATED_CANT_SIGN     = ERROR_FACILITY_TSL + 256 + 22,
		  SB_TSL_ERROR_SIGNATURE_NOT_CALCULATED_CANT_VALIDATE = ERROR_FACILITY_TSL + 256 + 23;

		/// <summary>
		/// These URIs are matched as exact strings against list content and written out as they
		/// stand. Changing a single character, including case or a trailing "#", stops matching
		/// against existing lists.
		/// </summary>
		public const string
			  // TSL namespaces
			  /// <summary>
			  /// Namespace defining old-style TSL v1.1.1
			  /// </summary>
			  xmlTSLNamespace_v1_1_1 = "http://uri.etsi.org/02231/v1.1.1#",

			  /// <summary>
			  /// Namespace defining new-style TSL v2
			  /// </summary>
			  xmlTSLNamespace_v2 = "http://uri.etsi.org/02231/v2#",

			  // This namespace is defined to declare SBs prefix for XML references.
			  xmlTSLSvcInfoExt = "http://uri.etsi.org/TrstSvc/SvcInfoExt/eSigDir-1999-93-EC-TrustedList/#",
			  xmlTSLPrefix = "tsl",

			  // TSL additional types namespace
			  /// <summary>
			  /// Namespace defining additional TSL types of TSL v2
			  /// </summary>
			  xmlTSLAdditionalTypesNamespace = "http://uri.etsi.org/02231/v2/additionaltypes#",

			  // TSL tag values (http://uri.etsi.org/ts_102231v010201_asn1.txt)
			  xmlTSLTag02231 = "http://uri.etsi.org/02231/TSLTag",
			  xmlTSLTag19612 = "http://uri.etsi.org/19612/TSLTag",

			  // TSL Types as per 5.3.1
			  /// <summary>
			  /// URI defining generic TSL (5.6.1)
			  /// </summary>
			  xmlTSLTypeGeneric = "http://uri.etsi.org/TrstSvc/TSLType/generic",
			  /// <summary>
			  /// URI defining TSL of TS schems (5.6.2)
			  /// </summary>
			  xmlTSLTypeSchemes = "http://uri.etsi.org/TrstSvc/TSLType/schemes",

			  // List status determination approaches
			  /// <summary>
			  /// URI defining active list status determination approach (5.3.9)
			  /// </summary>
			  xmlTSLStatusDetnApproachActive = "http://uri.etsi.org/TrstSvc/TSLType/StatusDetn/active",
			  /// <summary>
			  /// URI defining passive list status determination approach (5.3.9)
			  /// </summary>
			  xmlTSLStatusDetnApproachPassive = "http://uri.etsi.org/TrstSvc/TSLType/StatusDetn/passive",
			  /// <summary>
			  /// URI defining list status determination approach (5.3.9)
			  /// </summary>
			  xmlTSLStatusDetnApproachDelinquent = "http://uri.etsi.org/TrstSvc/TSLType/StatusDetn/delinquent",
			  /// <summary>
			  /// URI defining list status determination approach (5.3.9)
			  /// </summary>
			  xmlTSLStatusDetnApproachList = "http://uri.etsi.org/TrstSvc/TSLType/StatusDetn/list",

			  // Predefined service Types
			  /// <summary>
			  /// URI defining Certification Authority for Public Key Certificates service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeCAPKC = "http://uri.etsi.org/TrstSvc/Svctype/CA/PKC",
			  /// <summary>
			  /// URI defining Certification Authority for Qualified Certificates service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeCAQC = "http://uri.etsi.org/TrstSvc/Svctype/CA/QC",
			  /// <summary>
			  /// URI defining Timestamping Authority service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeTSA = "http://uri.etsi.org/TrstSvc/Svctype/TSA",
			  /// <summary>
			  /// URI defining Qualified Time Stamings service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeTSAQTST = "http://uri.etsi.org/TrstSvc/Svctype/TSA/QTST",
			  /// <summary>
			  /// URI defining QC Time Stamping service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeTSATSS_QC = "http://uri.etsi.org/TrstSvc/Svctype/TSA/TSS-QC",
			  /// <summary>
			  /// URI defining AdES QC and QES Time STamping authority service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeTSATSS_AdESQCandQES = "http://uri.etsi.org/TrstSvc/Svctype/TSA/TSS-AdESQCandQES",
			  /// <summary>
			  /// URI defining OCSP service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeCertStatusOCSP = "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/OCSP",
			  /// <summary>
			  /// URI defining QC OCSP service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeCertStatusOCSPQC = "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/OCSP/QC",
			  /// <summary>
			  /// URI defining CRL service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeCertStatusCRL = "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/CRL",
			  /// <summary>
			  /// URI defining QC CRL service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeCertStatusCRLQC = "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/CRL/QC",
			  /// <summary>
			  /// URI defining Electronic Delivery Service service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeEDS = "http://uri.etsi.org/TrstSvc/Svctype/EDS",
			  /// <summary>
			  /// URI defining Qualified Electronic Delivery Service service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeEDSQ = "http://uri.etsi.org/TrstSvc/Svctype/EDS/Q",
			  /// <summary>
			  /// URI defining Electronic Registered Email Service service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeEDSREM = "http://uri.etsi.org/TrstSvc/Svctype/EDS/REM",
			  /// <summary>
			  /// URI defining Qualified Electronic Registered Email Service service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeEDSREMQ = "http://uri.etsi.org/TrstSvc/Svctype/EDS/REM/Q",
			  /// <summary>
			  /// URI defining Preservation Service service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypePSES = "http://uri.etsi.org/TrstSvc/Svctype/PSES",
			  /// <summary>
			  /// URI defining Qualified Signature Preservation Service service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypePSESQ = "http://uri.etsi.org/TrstSvc/Svctype/PSES/Q",
			  /// <summary>
			  /// URI defining Qualified Signature Validation Service service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeQESValidationQ = "http://uri.etsi.org/TrstSvc/Svctype/QESValidation/Q",

			  // As per eTranslation, service names for the Additional Service Information
			  /// <summary>
			  /// topic-3, URI defining Advanced Signatures Validation Service service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeAdESValidation = "http://uri.etsi.org/TrstSvc/Svctype/AdESValidation",
			  /// <summary>
			  /// topic-3, URI defining Advanced Signatures Generation Service service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeAdESGeneration = "http://uri.etsi.org/TrstSvc/Svctype/AdESGeneration",
			  /// <summary>
			  /// topic-5, URI defining Remote QSig CD Management Service service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeRemoteQSigCDManagementQ = "http://uri.etsi.org/TrstSvc/Svctype/RemoteQSigCDManagement/Q",
			  /// <summary>
			  /// topic-5, URI defining Remote QSeal CD Management Service service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeRemoteQSealCDManagementQ = "http://uri.etsi.org/TrstSvc/Svctype/RemoteQSealCDManagement/Q",
			  /// <summary>
			  /// topic-5, URI defining Remote QSCD Management Service service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeRemoteQSCDManagementQ = "http://uri.etsi.org/TrstSvc/Svctype/RemoteQSCDManagement/Q",
			  /// <summary>
			  /// topic-39, URI defining issuing and validation service of Qualified Electronic Attestations of Attributes service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeEAAQ = "http://uri.etsi.org/TrstSvc/Svctype/EAA/Q",
			  /// <summary>
			  /// topic-68, URI defining Qualified Electronic Archiving service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeElectronicArchivingQ = "http://uri.etsi.org/TrstSvc/Svctype/ElectronicArchiving/Q",
			  /// <summary>
			  /// topic-68, URI defining Qualified Ledger service (5.5.1.1)
			  /// </summary>
			  xmlTSLServiceTypeLedgersQ = "http://uri.etsi.org/TrstSvc/Svctype/Ledgers/Q",

			  // old Predefined service Types
			  /// <summary>
			  /// topic-5, URI defining Remote Sig CD Management service (5.5.1.1)
			  ///  deprecated as per eIDAS 2.0
			  /// </summary>
			  xmlTSLServiceTypeRemoteSigCDManagement = "http://uri.etsi.org/TrstSvc/Svctype/RemoteSigCDManagement",
			  /// <summary>
			  /// topic-5, URI defining Remote Seal CD Management service (5.5.1.1)
			  ///  deprecated as per eIDAS 2.0
			  /// </summary>
			  xmlTSLServiceTypeRemoteSealCDManagement = "http://uri.etsi.org/TrstSvc/Svctype/RemoteSealCDManagement",
			  /// <summary>
			  /// topic-39, URI defining issuing and validation service of Electronic Attestations of Attributes service (5.5.1.1)
			  ///  deprecated as per eIDAS 2.0
			  /// </summary>
			  xmlTSLServiceTypeEAA = "http://uri.etsi.org/TrstSvc/Svctype/EAA",
			  /// <summary>
			  /// URI defining Electronic Archiving service (5.5.1.1)
			  ///  deprecated as per eIDAS 2.0
			  /// </summary>
			  xmlTSLServiceTypeElectronicArchiving = "http://uri.etsi.org/TrstSvc/Svctype/ElectronicArchiving",
			  /// <summary>
			  /// URI defining Ledger service (5.5.1.1)
			  ///  deprecated as per eIDAS 2.0
			  /// </summary>
			  xmlTSLServiceTypeLedgers = "http://uri.etsi.org/TrstSvc/Svctype/Ledgers",

			  xmlTSLServiceTypePKCValidation = "http://uri.etsi.org/TrstSvc/Svctype/PKCValidation",
			  xmlTSLServiceTypePKCPreservation = "http://uri.etsi.org/TrstSvc/Svctype/PKCPreservation",
			  xmlTSLServiceTypeEAAValidation = "http://uri.etsi.org/TrstSvc/Svctype/EAAValidation",
			  xmlTSLServiceTypeTSTValidation = "http://uri.etsi.org/TrstSvc/Svctype/TSTValidation",
			  xmlTSLServiceTypeEDSValidation = "http://uri.etsi.org/TrstSvc/Svctype/EDSValidation",
			  xmlTSLServiceTypeEAAPubEAA = "http://uri.etsi.org/TrstSvc/Svctype/EAA/Pub-EAA",
			  xmlTSLServiceTypeCAPKCCertsForOtherTypesOfTS = "http://uri.etsi.org/TrstSvc/Svctype/CA/PKC/CertsforOtherTypesOfTS",
			  xmlTSLServiceTypePKCValidationCertsForOtherTypesOfTS = "http://uri.etsi.org/TrstSvc/Svctype/PKCValidation/CertsforOtherTypesOfTS",
			  xmlTSLServiceTypeRA = "http://uri.etsi.org/TrstSvc/Svctype/RA",
			  xmlTSLServiceTypeIdVerification = "http://uri.etsi.org/TrstSvc/Svctype/IdV",
			  xmlTSLServiceTypeCertGeneration = "http://uri.etsi.org/TrstSvc/Svctype/CGen",
			  xmlTSLServiceTypeAttrCA = "http://uri.etsi.org/TrstSvc/Svctype/ACA",
			  xmlTSLServiceTypeArchival = "http://uri.etsi.org/TrstSvc/Svctype/Archiv",
			  xmlTSLServiceTypeRegisteredEmail = "http://uri.etsi.org/TrstSvc/Svctype/REM",
			  xmlTSLServiceTypeKeyEscrow = "http://uri.etsi.org/TrstSvc/Svctype/KEscrow",
			  xmlTSLServiceTypePINPassword = "http://uri.etsi.org/TrstSvc/Svctype/PPwd",
			  xmlTSLServiceTypeSignaturePolicyAuthority = "http://uri.etsi.org/02231/Svctype/SignaturePolicyAuthority",
			  xmlTSLServiceTypeSupervision = "http://uri.etsi.org/TrstSvc/Svctype/supervision",
			  xmlTSLServiceTypeVoluntary = "http://uri.etsi.org/TrstSvc/Svctype/voluntary",

			  // 5.5.5 The Service type identifiers specified for scheme operators that are not related to the TL issuing Member State, i.e. outside the scope of the Commission Implementing Decision, but that can nevertheless be referenced by the TL when publishing the TSLSigningCertificates extension, shall start with the URI, http://uri.etsi.org/TrstSvc/TSLType/TSLIssuer (deprecated as per Trust Service Status List defined in v2.1.1) 
			  xmlTSLServiceTypeTSLIssuer = "http://uri.etsi.org/TrstSvd/Svctype/TSLIssuer",
			  // 5.5.5 When an unknown service type is encountered within the context of a TSL type or Scheme operator name, applications shall ignore the service.
			  xmlTSLServiceTypeUnspecified = "http://uri.etsi.org/TrstSvc/Svctype/unspecified",

			  // Predefined Service Status Types (5.6.8)

			  xmlTSLServiceStatusInAccordance = "http://uri.etsi.org/TrstSvc/Svcstatus/inaccord",
			  xmlTSLServiceStatusExpired = "http://uri.etsi.org/TrstSvc/Svcstatus/expired",
			  xmlTSLServiceStatusSuspended = "http://uri.etsi.org/TrstSvc/Svcstatus/suspended",
			  xmlTSLServiceStatusRevoked = "http://uri.etsi.org/TrstSvc/Svcstatus/revoked",
			  xmlTSLServiceStatusNotInAccordance = "http://uri.etsi.org/TrstSvc/Svcstatus/notinaccord",

			  // Predefined Additional Service Information Extension URIs (5.5.9.2)
			  xmlTSLNotQualifiedQualifier = "http://uri.etsi.org/TrstSvc/TrustedList/SvcInfoExt/NotQualified",
			  xmlTSLQCStatementQualifier = "http://uri.etsi.org/TrstSvc/TrustedList/SvcInfoExt/QCStatement",
			  xmlTSLForeSignaturesAdditionalServiceInformation = "http://uri.etsi.org/TrstSvc/TrustedList/SvcInfoExt/ForeSignatures",
			  xmlTSLForeSealsAdditionalServiceInformation = "http://uri.etsi.org/TrstSvc/TrustedList/SvcInfoExt/ForeSeals",
			  xmlTSLForWebSiteAuthenticationAdditionalServiceInformation = "http://uri.etsi.org/TrstSvc/TrustedList/SvcInfoExt/ForWebSiteAuthentication",

			  // Predefined types for clarifications of Service status
			  xmlTSLServiceStatusUnderSupervision = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/undersupervision",
			  xmlTSLServiceStatusSupervisionInCessation = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionincessation",
			  xmlTSLServiceStatusSupervisionCeased = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionceased",
			  xmlTSLServiceStatusSupervisionRevoked = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionrevoked",

			  xmlTSLServiceStatusAccredited = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accredited",
			  xmlTSLServiceStatusAccreditationCeased = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accreditationceased",
			  xmlTSLServiceStatusAccreditationRevoked = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accreditationrevoked",

			  xmlTSLServiceStatusGranted = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/granted",
			  xmlTSLServiceStatusWithdrawn = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/withdrawn",

			  // Pan-European extensions
			  xmlTSLServiceStatusSetByNationalLaw = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/setbynationallaw",
			  xmlTSLServiceStatusRecognizedAtNationalLevel = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/recognisedatnationallevel",
			  xmlTSLServiceStatusDeprecatedByNationalLaw = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/deprecatedbynationallaw",
			  xmlTSLServiceStatusDeprecatedAtNationalLevel = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/deprecatedatnationallevel",

			  // TSL Scheme rules and policy identifiers (5.5.7, 6.4.1), from v2.3.1
			  // SCHEME_RULES_IDENTIFER. Identifier for the rules applied for the TSL's issuance. When the present TL conforms to the technical specifications there are two cases depending on whether the TL is managed at EU level or Member State level:
			  xmlTSLSchemeRulesSupervision = "http://uri.etsi.org/TrstSvc/schemerules/Dir-1999-93-EC/supervision",
			  xmlTSLSchemeRulesVoluntaryApproval = "http://uri.etsi.org/TrstSvc/schemerules/Dir-1999-93-EC/volapproval",
			  xmlTSLSchemeRulesEUCommon = "http://uri.etsi.org/TrstSvc/TrustedList/schemerules/EUcommon",
			  xmlTSLSchemeRulesEUTerritoryPrefix = "http://uri.etsi.org/TrstSvc/TrustedList/schemerules/",

			  xmlTSLMediaTypePDF = "application/pdf",

			  xmlTSLTypeEUListOfTheLists = "http://uri.etsi.org/TrstSvc/TrustedList/TSLType/EUlistofthelists",
			  xmlTSLTypeEUGeneric = "http://uri.etsi.org/TrstSvc/TrustedList/TSLType/EUgeneric",
			  xmlTSLTypeAdESListOfTheLists = "http://ec.europa.eu/tools/lotl/mra/ades-lotl-tsl-type";

		/// <summary>
		/// These message texts are shared so that the same failure always reports the same wording.
		/// </summary>
		public const string
			STSLInvalidTypeCast = "Invalid type cast",
			STSLNoTagAvailable = "No ASN.1 tag available.",
			STSLASN1UnsupportedVersion = "TSL version is not supported",
			STSLInvalidTag = "Invalid ASN.1 tag";
		// Versions
		public const short TSL_LAST_VERSION = TSL_v6;

    }
}
