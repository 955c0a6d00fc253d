// Minimal declarations (issue 21): the XAdES processor and signer the XML signature engines (Core.XAdESSignatureHandler,
// TElXMLSigner) name. The first-commit SBXMLAdESIntf classes stay out (they rest on the XAdES model, TSP clients and the
// validator, absent or not built): settings are held, every XAdES operation raises "unsupported".
using System;
using System.Collections;

namespace SBXMLAdESIntf
{
	public class TElXAdESProcessor : SBBaseClasses.TSBDisposableBase
	{
		public TElXAdESProcessor(SBBaseClasses.Component AOwner)
		{
		}

		public TElXAdESProcessor() : this(null)
		{
		}

		internal static void NotSupported()
		{
			throw new SBXMLDefs.EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NOT_IMPLEMENTED, "XAdES is not supported");
		}

		public short XAdESForm { get; set; }
		public short XAdESVersion { get; set; }
		public int Included { get; set; }
		public SBXMLAdES.TElXMLSignaturePolicyId PolicyId { get; set; }
		public SBXMLAdES.TElXMLSignatureProductionPlace ProductionPlace { get; set; }
		public SBXMLAdES.TElXMLSignatureProductionPlaceV2 ProductionPlaceV2 { get; set; }
		public SBXMLAdES.TElXMLSignerRole SignerRole { get; set; }
		public SBXMLAdES.TElXMLSignerRoleV2 SignerRoleV2 { get; set; }
		public SBXMLAdES.TElXMLQualifyingProperties QualifyingProperties { get; set; }
		public SBXMLAdES.TElXMLQualifyingPropertiesReferenceList QualifyingPropertiesReferences { get; set; }
		public SBCustomCertStorage.TElCustomCertStorage SigningCertificates { get; set; }
		public DateTime SigningTime { get; set; }
		public SBCertValidator.TElX509CertificateValidator CertificateValidator { get; set; }
		public bool ForceCompleteChainValidation { get; set; }
		public bool IgnoreChainValidationErrors { get; set; }
		public bool OfflineMode { get; set; }
		public int GracePeriod { get; set; }
		public short TimestampCanonicalizationMethod { get; set; }
		public DateTime ValidationMoment { get; set; }
		public SBX509.TSBCertificateValidity LastCertificateValidity { get; set; }
		public int LastCertificateValidityReason { get; set; }

		public event TSBXAdESBeforeCertificateValidateEvent OnBeforeCertificateValidate;
		public event TSBXAdESAfterCertificateValidateEvent OnAfterCertificateValidate;
		public event TSBXAdESStoreCertificateEvent OnStoreCertificate;
		public event TSBXAdESStoreCRLEvent OnStoreCRL;
		public event TSBXAdESStoreOCSPResponseEvent OnStoreOCSPResponse;

		public TSBXAdESValidity AddValidationDataRefs(SBX509.TElX509Certificate SigningCertificate, short DigestMethod, bool ResponderIdByKey, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return TSBXAdESValidity.xsvInvalid;
		}

		public TSBXAdESValidity AddValidationDataValues(SBX509.TElX509Certificate SigningCertificate, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return TSBXAdESValidity.xsvInvalid;
		}

		public TSBXAdESValidity AddAnyValidationData(SBX509.TElX509Certificate Certificate, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return TSBXAdESValidity.xsvInvalid;
		}

		protected internal TSBXAdESValidity AddTimestampValidationData(ArrayList TSPInfos, string URI, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return TSBXAdESValidity.xsvInvalid;
		}

		public int AddSignatureTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return 0;
		}

		public int AddRefsOnlyTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return 0;
		}

		public int AddSigAndRefsTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return 0;
		}

		public int AddArchiveTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return 0;
		}

		public void AddCompleteCertificateRefs(SBCustomCertStorage.TElCustomCertStorage Certs, short DigestMethod, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
		}

		public void AddCompleteRevocationRefs(SBCRLStorage.TElCustomCRLStorage CRLs, ArrayList OCSPResponses, short DigestMethod, bool ResponderIdByKey, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
		}

		public void AddCertificateValues(SBCustomCertStorage.TElCustomCertStorage Certs, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
		}

		public void AddRevocationValues(SBCRLStorage.TElCustomCRLStorage CRLs, ArrayList OCSPResponses, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
		}

		public virtual void ExtractAllCertificates(SBCustomCertStorage.TElCustomCertStorage Certs)
		{
			NotSupported();
		}

		public virtual void ExtractAllCRLs(SBCRLStorage.TElCustomCRLStorage CRLs)
		{
			NotSupported();
		}

		public virtual void ExtractAllOCSPResponses(ArrayList OCSPResponses)
		{
			NotSupported();
		}

		public int AddSignatureTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient)
		{
			NotSupported();
			return 0;
		}

		public int AddRefsOnlyTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient)
		{
			NotSupported();
			return 0;
		}

		public int AddSigAndRefsTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient)
		{
			NotSupported();
			return 0;
		}

		public int AddArchiveTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient)
		{
			NotSupported();
			return 0;
		}

		public void AddCompleteRevocationRefs(SBCRLStorage.TElCustomCRLStorage CRLs, SBOCSPStorage.TElOCSPResponseStorage OCSPResponses, short DigestMethod, bool ResponderIdByKey, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
		}

		public void AddRevocationValues(SBCRLStorage.TElCustomCRLStorage CRLs, SBOCSPStorage.TElOCSPResponseStorage OCSPResponses, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
		}

		public TSBXAdESValidity AddValidationDataRefs(SBX509.TElX509Certificate SigningCertificate, short Details, short DigestMethod, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return TSBXAdESValidity.xsvInvalid;
		}

		public TSBXAdESValidity AddValidationDataValues(SBX509.TElX509Certificate SigningCertificate, short Details, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return TSBXAdESValidity.xsvInvalid;
		}

		public void AddTimestampValidationData(SBCustomCertStorage.TElCustomCertStorage Certs, SBCRLStorage.TElCustomCRLStorage CRLs, SBOCSPStorage.TElOCSPResponseStorage OCSPResponses, string URI, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
		}

		public TSBXAdESValidity AddTimestampValidationData(short Details, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return TSBXAdESValidity.xsvInvalid;
		}

		public void AddAnyValidationData(SBCustomCertStorage.TElCustomCertStorage Certs, SBCRLStorage.TElCustomCRLStorage CRLs, SBOCSPStorage.TElOCSPResponseStorage OCSPResponses, string URI, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
		}

		public TSBXAdESValidity AddAnyValidationData(SBX509.TElX509Certificate Certificate, string URI, short Details, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return TSBXAdESValidity.xsvInvalid;
		}

		public virtual void ExtractAllOCSPResponses(SBOCSPStorage.TElOCSPResponseStorage OCSPResponses)
		{
			NotSupported();
		}

		public SBX509.TElX509Certificate GetSignerCertificate()
		{
			NotSupported();
			return null;
		}
	}

	public class TElXAdESSigner : TElXAdESProcessor
	{
		public TElXAdESSigner()
		{
		}

		public TElXAdESSigner(SBBaseClasses.Component AOwner) : base(AOwner)
		{
		}

		public bool OwnSigningCertificates { get; set; }
		public bool IgnoreTimestampFailure { get; set; }
		public SBTSPClient.TElCustomTSPClient TSPClient { get; set; }
		public short ReferenceTimestampType { get; set; }
		public short SignedPropertiesReferenceDigestMethod { get; set; }
		public int SignedPropertiesReferenceIndex { get; set; }
		public short SigningCertificatesDigestMethod { get; set; }
		public short ValidationDataRefsDetails { get; set; }
		public short ValidationDataRefsDigestMethod { get; set; }
		public short ValidationDataValuesDetails { get; set; }
		public short TimestampValidationDataDetails { get; set; }

		public void Generate()
		{
			NotSupported();
		}

		public void Generate(short AXAdESForm)
		{
			NotSupported();
		}

		public void AddAllDataObjectsTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient)
		{
			NotSupported();
		}

		protected internal int TimestampDataObjects(SBXMLSec.TElXMLReferenceList AReferences, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return 0;
		}

		protected internal int AddUnsignedObjects(SBXMLCore.TElXMLDOMElement SignedInfo, SBXMLCore.TElXMLDOMElement SignatureValue, SBXMLSec.TElXMLKeyInfo KeyInfo, SBXMLSec.TElXMLReferenceList AReferences, object AObjects, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return 0;
		}
	}
}
