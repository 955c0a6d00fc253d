// Written from the callers in SBXMLAdESIntf (absent from the first commit): the XAdES -C/-X/-XL/-A elements of
// UnsignedSignatureProperties (complete certificate/revocation references, certificate/revocation values, timestamp
// validation data) and the property lists that hold them, each reading and writing its XAdES element (CertRefs of Cert;
// CRLRefs/OCSPRefs of CRLRef/OCSPRef; EncapsulatedX509Certificate; CRLValues/OCSPValues of EncapsulatedCRLValue/
// EncapsulatedOCSPValue, base64 DER).
using System;
using System.Collections;
using SBXMLCore;
using SBXMLDefs;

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

		public override void Clear()
		{
			base.Clear();
			CertRefs.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			TElXMLDOMElement C = SBXMLSec.__Global.FindChildElementXAdES(Element, "CertRefs", FNamespaceURI);
			if (C == null)
				throw new EElXMLAdESError(725009, "Invalid XML element: expected {0}:{1} element", __Global.GetXAdESVersionedPrefix(FNamespaceURI), "CertRefs");
			for (TElXMLDOMNode Node = C.FirstChild; Node != null; Node = Node.NextSibling)
				if (Node.NodeType == SBXMLCore.TXMLNodeType.ELEMENT_NODE && Node.LocalName == "Cert")
				{
					TElXMLCertID CertID = new TElXMLCertID(FVersion);
					CertID.LoadFromXML((TElXMLDOMElement)Node);
					CertRefs.Add(CertID);
				}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			TElXMLDOMElement C = Document.CreateElementNS(FNamespaceURI, "CertRefs");
			TElXMLCustomFormatter.Push(Formatter, Result);
			for (int i = 0; i < CertRefs.Count; i++)
				TElXMLCustomFormatter.AppendElement(Formatter, C, CertRefs[i], Document);
			TElXMLCustomFormatter.Pop(Formatter);
			TElXMLCustomFormatter.AppendElement(Formatter, Result, C);
			return Result;
		}
	}

	/// <summary>The CRL references of CompleteRevocationRefs: a CRL is named by the digest of its encoding, its issuer,
	/// issue time and number.</summary>
	public class TElXMLCRLRefList : TElXMLAdESElementList<TElXMLCRLRef>
	{
		public int AddCRL(SBCRL.TElAbstractCRL CRL, short DigestMethod, short AXAdESVersion)
		{
			TElXMLCRLRef Ref = new TElXMLCRLRef(AXAdESVersion);
			Ref.DigestAlgAndValue.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(DigestMethod);
			Ref.DigestAlgAndValue.DigestValue = __Global.DigestOf(CRL.CRLBinary, DigestMethod);
			Ref.CRLIdentifier.Issuer = SBXMLSec.__Global.FormatRDN(CRL.Issuer);
			Ref.CRLIdentifier.IssueTimeUTC = CRL.ThisUpdate;
			if ((CRL.Extensions.Included & 4) == 4)
				Ref.CRLIdentifier.Number = CRL.Extensions.CRLNumber.Number;
			return Add(Ref);
		}
	}

	/// <summary>The OCSP references of CompleteRevocationRefs: a response is named by its responder (name or key hash),
	/// production time and the digest of its encoding.</summary>
	public class TElXMLOCSPRefList : TElXMLAdESElementList<TElXMLOCSPRef>
	{
		public int AddOCSP(SBOCSPClient.TElOCSPResponse Response, bool ResponderIdByKey, short DigestMethod, short AXAdESVersion)
		{
			TElXMLOCSPRef Ref = new TElXMLOCSPRef(AXAdESVersion);
			if (ResponderIdByKey && Response.ResponderID.SHA1KeyHash != null && Response.ResponderID.SHA1KeyHash.Length > 0)
			{
				Ref.OCSPIdentifier.ResponderIDType = 2;
				Ref.OCSPIdentifier.ResponderID = SBXMLUtils.__Global.ConvertToBase64String(Response.ResponderID.SHA1KeyHash);
			}
			else
			{
				Ref.OCSPIdentifier.ResponderIDType = 1;
				Ref.OCSPIdentifier.ResponderID = SBXMLSec.__Global.FormatRDN(Response.ResponderID.Name);
			}
			Ref.OCSPIdentifier.ProducedAtUTC = Response.ProducedAt;
			Ref.DigestAlgAndValue.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(DigestMethod);
			Ref.DigestAlgAndValue.DigestValue = __Global.DigestOf(__Global.OCSPBinary(Response), DigestMethod);
			return Add(Ref);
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

		public override void Clear()
		{
			base.Clear();
			CRLRefs.Clear();
			OCSPRefs.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			TElXMLDOMElement C = SBXMLSec.__Global.FindChildElementXAdES(Element, "CRLRefs", FNamespaceURI);
			for (TElXMLDOMNode Node = C == null ? null : C.FirstChild; Node != null; Node = Node.NextSibling)
				if (Node.NodeType == SBXMLCore.TXMLNodeType.ELEMENT_NODE && Node.LocalName == "CRLRef")
				{
					TElXMLCRLRef Ref = new TElXMLCRLRef(FVersion);
					Ref.LoadFromXML((TElXMLDOMElement)Node);
					CRLRefs.Add(Ref);
				}
			C = SBXMLSec.__Global.FindChildElementXAdES(Element, "OCSPRefs", FNamespaceURI);
			for (TElXMLDOMNode Node = C == null ? null : C.FirstChild; Node != null; Node = Node.NextSibling)
				if (Node.NodeType == SBXMLCore.TXMLNodeType.ELEMENT_NODE && Node.LocalName == "OCSPRef")
				{
					TElXMLOCSPRef Ref = new TElXMLOCSPRef(FVersion);
					Ref.LoadFromXML((TElXMLDOMElement)Node);
					OCSPRefs.Add(Ref);
				}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			__Global.AppendList(Formatter, Document, Result, FNamespaceURI, "CRLRefs", CRLRefs.FList);
			__Global.AppendList(Formatter, Document, Result, FNamespaceURI, "OCSPRefs", OCSPRefs.FList);
			return Result;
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

		public override void Clear()
		{
			base.Clear();
			EncapsulatedX509Certificates.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			for (TElXMLDOMNode Node = Element.FirstChild; Node != null; Node = Node.NextSibling)
				if (Node.NodeType == SBXMLCore.TXMLNodeType.ELEMENT_NODE && Node.LocalName == "EncapsulatedX509Certificate")
				{
					TElXMLEncapsulatedPKIData Data = new TElXMLEncapsulatedPKIData(FVersion, "EncapsulatedX509Certificate");
					Data.LoadFromXML((TElXMLDOMElement)Node);
					EncapsulatedX509Certificates.Add(Data);
				}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			TElXMLCustomFormatter.Push(Formatter, Result);
			for (int i = 0; i < EncapsulatedX509Certificates.Count; i++)
			{
				TElXMLEncapsulatedPKIData Data = EncapsulatedX509Certificates.GetPKIData(i);
				Data.FName = "EncapsulatedX509Certificate";
				TElXMLCustomFormatter.AppendElement(Formatter, Result, Data, Document);
			}
			TElXMLCustomFormatter.Pop(Formatter);
			return Result;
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

		public override void Clear()
		{
			base.Clear();
			CRLValues.Clear();
			OCSPValues.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			foreach (byte[] Der in __Global.ReadValues(Element, FVersion, FNamespaceURI, "CRLValues", "EncapsulatedCRLValue"))
			{
				SBCRL.TElCertificateRevocationList CRL = new SBCRL.TElCertificateRevocationList();
				if (CRL.LoadFromBuffer(Der) != 0)
					throw new EElXMLAdESError(725009, "Invalid XML element: expected {0}:{1} element", __Global.GetXAdESVersionedPrefix(FNamespaceURI), "EncapsulatedCRLValue");
				CRLValues.Add(CRL);
			}
			foreach (byte[] Der in __Global.ReadValues(Element, FVersion, FNamespaceURI, "OCSPValues", "EncapsulatedOCSPValue"))
			{
				SBOCSPClient.TElOCSPResponse Response = new SBOCSPClient.TElOCSPResponse();
				Response.Load(Der, 0, Der.Length);
				OCSPValues.Add(Response);
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			ArrayList CRLs = new ArrayList(), OCSPs = new ArrayList();
			for (int i = 0; i < CRLValues.Count; i++)
				CRLs.Add(__Global.NewEncapsulated(FVersion, "EncapsulatedCRLValue", CRLValues[i].CRLBinary));
			for (int i = 0; i < OCSPValues.Count; i++)
				OCSPs.Add(__Global.NewEncapsulated(FVersion, "EncapsulatedOCSPValue", __Global.OCSPBinary(OCSPValues[i])));
			__Global.AppendList(Formatter, Document, Result, FNamespaceURI, "CRLValues", CRLs);
			__Global.AppendList(Formatter, Document, Result, FNamespaceURI, "OCSPValues", OCSPs);
			return Result;
		}
	}

	public partial class __Global
	{
		internal static byte[] DigestOf(byte[] Data, short DigestMethod)
		{
			SBHashFunction.TElHashFunction Hash = new SBHashFunction.TElHashFunction(SBXMLSec.__Global.DigestMethodToHashAlgorithm(DigestMethod), (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				Hash.Update(Data, 0, Data == null ? 0 : Data.Length);
				return Hash.Finish();
			}
			finally
			{
				Hash.Free();
			}
		}

		// The digest a reference names, in the algorithm its DigestMethod URI gives, compared with the data's.
		internal static bool DigestMatches(TElXMLDigestAlgAndValue Digest, byte[] Data)
		{
			return Digest.DigestValue.Length > 0 && SBBufferUtils.__Global.CompareContent(Digest.DigestValue, DigestOf(Data, SBXMLSec.__Global.URIToDigestMethod(Digest.DigestMethod)));
		}

		internal static byte[] OCSPBinary(SBOCSPClient.TElOCSPResponse Response)
		{
			byte[] Buffer = null;
			int Size = 0;
			Response.SaveFull(ref Buffer, 0, ref Size);
			Buffer = new byte[Size];
			Response.SaveFull(ref Buffer, 0, ref Size);
			return SBBufferUtils.__Global.CloneArray(Buffer, 0, Size);
		}

		internal static TElXMLEncapsulatedPKIData NewEncapsulated(short Version, string Name, byte[] Data)
		{
			TElXMLEncapsulatedPKIData Result = new TElXMLEncapsulatedPKIData(Version, Name);
			Result.Data = Data;
			if (Version != 1)
				Result.Encoding = 1;
			return Result;
		}

		// The DER values of a list element's encapsulated children (CRLValues > EncapsulatedCRLValue ...).
		internal static ArrayList ReadValues(TElXMLDOMElement Element, short Version, string NamespaceURI, string ListName, string ItemName)
		{
			ArrayList Result = new ArrayList();
			TElXMLDOMElement C = SBXMLSec.__Global.FindChildElementXAdES(Element, ListName, NamespaceURI);
			for (TElXMLDOMNode Node = C == null ? null : C.FirstChild; Node != null; Node = Node.NextSibling)
				if (Node.NodeType == SBXMLCore.TXMLNodeType.ELEMENT_NODE && Node.LocalName == ItemName)
				{
					TElXMLEncapsulatedPKIData Data = new TElXMLEncapsulatedPKIData(Version, ItemName);
					Data.LoadFromXML((TElXMLDOMElement)Node);
					Result.Add(Data.Data);
				}
			return Result;
		}

		// A list element (CRLRefs, OCSPValues ...) holding the given elements; nothing is written for an empty list.
		internal static void AppendList(TElXMLCustomFormatter Formatter, TElXMLDOMDocument Document, TElXMLDOMElement Parent, string NamespaceURI, string ListName, ArrayList Items)
		{
			if (Items.Count == 0)
				return;
			TElXMLDOMElement C = Document.CreateElementNS(NamespaceURI, ListName);
			TElXMLCustomFormatter.Push(Formatter, Parent);
			for (int i = 0; i < Items.Count; i++)
				TElXMLCustomFormatter.AppendElement(Formatter, C, (TElXMLCustomElement)Items[i], Document);
			TElXMLCustomFormatter.Pop(Formatter);
			TElXMLCustomFormatter.AppendElement(Formatter, Parent, C);
		}
	}

	/// <summary>TimeStampValidationData (XAdES 1.4.1): validation data for a timestamp.</summary>
	public class TElXMLTimeStampValidationData : TElXMLValidationData
	{
		public TElXMLTimeStampValidationData(short AVersion) : base(AVersion, "TimeStampValidationData", true) { }
	}
}
