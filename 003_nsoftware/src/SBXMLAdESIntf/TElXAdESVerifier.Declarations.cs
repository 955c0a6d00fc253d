// Minimal declaration (issue 21): the XAdES processor a TElXMLVerifier may be given (XAdESProcessor). The first-commit
// SBXMLAdESIntf/SBXMLAdES units (qualifying properties, timestamps, validation data) are not built: loading the XAdES
// part of a signature raises "unsupported"; without a processor the verifier does plain XML-DSig.
using System;

namespace SBXMLAdESIntf
{
	public class TElXAdESVerifier : TElXAdESProcessor
	{
		public TElXAdESVerifier(SBBaseClasses.Component AOwner) : base(AOwner)
		{
		}

		public TElXAdESVerifier() : this(null)
		{
		}

		public bool IsEnabled { get { return false; } }
		public DateTime CertifiedSigningTime { get; set; }
		public DateTime LastArchivalTime { get; set; }
		public int IndividualDataObjectsTimestampCount { get { return 0; } }
		public int AllDataObjectsTimestampCount { get { return 0; } }
		public int SignatureTimestampCount { get { return 0; } }
		public int RefsOnlyTimestampCount { get { return 0; } }
		public int SigAndRefsTimestampCount { get { return 0; } }
		public int ArchiveTimestampCount { get { return 0; } }

		public event TSBXAdESTimestampValidationStartEvent OnTimestampValidationStart;
		public event TSBXAdESTimestampValidationResultEvent OnTimestampValidationResult;
		public event TSBXAdESRetrieveCertificateEvent OnRetrieveCertificate;
		public event TSBXAdESRetrieveCertificateV2Event OnRetrieveCertificateV2;
		public event TSBXAdESRetrieveCRLEvent OnRetrieveCRL;
		public event TSBXAdESRetrieveOCSPResponseEvent OnRetrieveOCSPResponse;
		public event TSBXAdESRetrieveQualifyingPropertiesEvent OnRetrieveQualifyingProperties;

		public SBTSPClient.TElClientTSPInfo get_IndividualDataObjectsTimestamps(int Index) { NotSupported(); return null; }
		public SBTSPClient.TElClientTSPInfo get_AllDataObjectsTimestamps(int Index) { NotSupported(); return null; }
		public SBTSPClient.TElClientTSPInfo get_SignatureTimestamps(int Index) { NotSupported(); return null; }
		public SBTSPClient.TElClientTSPInfo get_RefsOnlyTimestamps(int Index) { NotSupported(); return null; }
		public SBTSPClient.TElClientTSPInfo get_SigAndRefsTimestamps(int Index) { NotSupported(); return null; }
		public SBTSPClient.TElClientTSPInfo get_ArchiveTimestamps(int Index) { NotSupported(); return null; }

		public TSBXAdESValidity Validate(ref int Reasons)
		{
			NotSupported();
			return TSBXAdESValidity.xsvInvalid;
		}

		public TSBXAdESValidity Validate(SBX509.TElX509Certificate SigningCertificate, ref int Reasons)
		{
			NotSupported();
			return TSBXAdESValidity.xsvInvalid;
		}

		public TSBXAdESValidity Validate(SBX509.TElX509Certificate SigningCertificate, bool ValidateTimestamps, bool ValidateChain, bool IgnoreFailures, ref int Reasons)
		{
			NotSupported();
			return TSBXAdESValidity.xsvInvalid;
		}

		public int AddRefsOnlyTimestampV2(SBTSPClient.TElCustomTSPClient ATSPClient)
		{
			NotSupported();
			return 0;
		}

		public int AddSigAndRefsTimestampV2(SBTSPClient.TElCustomTSPClient ATSPClient)
		{
			NotSupported();
			return 0;
		}

		public int AddArchiveTimestampV141(SBTSPClient.TElCustomTSPClient ATSPClient)
		{
			NotSupported();
			return 0;
		}

		public void UpgradeToXAdESv141()
		{
			NotSupported();
		}

		public int AddRefsOnlyTimestampV2(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return 0;
		}

		public int AddSigAndRefsTimestampV2(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return 0;
		}

		public int AddArchiveTimestampV141(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			NotSupported();
			return 0;
		}

		public void Load(SBXMLSig.TElXMLVerifier Verifier)
		{
			throw new SBXMLDefs.EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NOT_IMPLEMENTED, "Not implemented");
		}
	}
}
