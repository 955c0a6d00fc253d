// Written from the callers in SBXMLAdESIntf (issue 21; absent from the first commit): the XAdES -C/-X/-XL/-A elements of
// UnsignedSignatureProperties (complete certificate/revocation references, certificate/revocation values, timestamp
// validation data) and the property lists that hold them. Values are held as the processor adds them; reading or writing
// such elements (the forms beyond BES/EPES) raises "unsupported", as for counter signatures.
using System;
using System.Collections;
using SBXMLCore;

namespace SBXMLAdES
{
	/// <summary>CompleteCertificateRefs / AttributeCertificateRefs: CertRefs of CertID (XAdES 1.x).</summary>
	public class TElXMLCompleteCertificateRefs : TElXMLAdESElement
	{
		public TElXMLCompleteCertificateRefs(short AVersion) : this(AVersion, "CompleteCertificateRefs") { }

		public TElXMLCompleteCertificateRefs(short AVersion, string AName) : base(AVersion, AName)
		{
			CertRefs = new TElXMLCertIDList();
		}

		public TElXMLCertIDList CertRefs { get; }

		public override bool IsEmpty()
		{
			return CertRefs.Count == 0;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			__Global.NotSupported();
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			__Global.NotSupported();
			return null;
		}
	}

	/// <summary>The CRL references of CompleteRevocationRefs (adding raises "unsupported").</summary>
	public class TElXMLCRLRefList : TElXMLAdESElementList<TElXMLCRLRef>
	{
		public int AddCRL(SBCRL.TElAbstractCRL CRL, short DigestMethod, short AXAdESVersion)
		{
			__Global.NotSupported();
			return -1;
		}
	}

	/// <summary>The OCSP references of CompleteRevocationRefs (adding raises "unsupported").</summary>
	public class TElXMLOCSPRefList : TElXMLAdESElementList<TElXMLOCSPRef>
	{
		public int AddOCSP(SBOCSPClient.TElOCSPResponse Response, bool ResponderIdByKey, short DigestMethod, short AXAdESVersion)
		{
			__Global.NotSupported();
			return -1;
		}
	}

	/// <summary>CompleteRevocationRefs / AttributeRevocationRefs: CRLRefs and OCSPRefs.</summary>
	public class TElXMLCompleteRevocationRefs : TElXMLAdESElement
	{
		public TElXMLCompleteRevocationRefs(short AVersion) : this(AVersion, "CompleteRevocationRefs") { }

		public TElXMLCompleteRevocationRefs(short AVersion, string AName) : base(AVersion, AName) { }

		public TElXMLCRLRefList CRLRefs { get; } = new TElXMLCRLRefList();

		public TElXMLOCSPRefList OCSPRefs { get; } = new TElXMLOCSPRefList();

		public override bool IsEmpty()
		{
			return CRLRefs.Count == 0 && OCSPRefs.Count == 0;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			__Global.NotSupported();
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			__Global.NotSupported();
			return null;
		}
	}

	/// <summary>CertificateValues / AttrAuthoritiesCertValues: the encapsulated certificates.</summary>
	public class TElXMLCertificateValues : TElXMLAdESElement
	{
		public TElXMLCertificateValues(short AVersion) : this(AVersion, "CertificateValues") { }

		public TElXMLCertificateValues(short AVersion, string AName) : base(AVersion, AName) { }

		public TElXMLEncapsulatedX509Certificates EncapsulatedX509Certificates { get; } = new TElXMLEncapsulatedX509Certificates();

		public override bool IsEmpty()
		{
			return EncapsulatedX509Certificates.Count == 0;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			__Global.NotSupported();
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			__Global.NotSupported();
			return null;
		}
	}

	/// <summary>The encapsulated CRLs of RevocationValues.</summary>
	public class TElXMLCRLValueList : TElXMLAdESElementList<SBCRL.TElAbstractCRL>
	{
		public int AddCRL(SBCRL.TElAbstractCRL CRL, short AXAdESVersion)
		{
			return Add(CRL);
		}
	}

	/// <summary>The encapsulated OCSP responses of RevocationValues.</summary>
	public class TElXMLOCSPValueList : TElXMLAdESElementList<SBOCSPClient.TElOCSPResponse>
	{
		public int AddOCSPResponse(SBOCSPClient.TElOCSPResponse Response, short AXAdESVersion)
		{
			return Add(Response);
		}
	}

	/// <summary>RevocationValues / AttributeRevocationValues: CRLValues and OCSPValues.</summary>
	public class TElXMLRevocationValues : TElXMLAdESElement
	{
		public TElXMLRevocationValues(short AVersion) : this(AVersion, "RevocationValues") { }

		public TElXMLRevocationValues(short AVersion, string AName) : base(AVersion, AName) { }

		public TElXMLCRLValueList CRLValues { get; } = new TElXMLCRLValueList();

		public TElXMLOCSPValueList OCSPValues { get; } = new TElXMLOCSPValueList();

		public override bool IsEmpty()
		{
			return CRLValues.Count == 0 && OCSPValues.Count == 0;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			__Global.NotSupported();
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			__Global.NotSupported();
			return null;
		}
	}

	/// <summary>TimeStampValidationData (XAdES 1.4.1): validation data for a timestamp.</summary>
	public class TElXMLTimeStampValidationData : TElXMLValidationData
	{
		public TElXMLTimeStampValidationData(short AVersion) : base(AVersion, "TimeStampValidationData", true) { }
	}
}
