// Written from the callers (absent from the first commit): the XAdES model elements the first-commit SBXMLAdES
// files and the XML signature engines name: any-type content, certificate IDs (SigningCertificate/V2), the signature
// policy id, the production place, data object formats, and the qualifying/signed/unsigned properties that hold the
// first-commit TElXMLSignedSignatureProperties. Each reads and writes its XAdES element. Not written: commitment type
// indications, counter signatures and unsigned signature properties' contents (loading or saving them raises
// "unsupported"), policy qualifiers (held).
using System;
using System.Collections;
using SBXMLCore;
using SBXMLDefs;
using SBX509;

namespace SBXMLAdES
{
	/// <summary>Content of any type: the loaded element is kept as Value; saving copies Value's children.</summary>
	public class TElXMLAnyType : TElXMLAdESElement
	{
		protected internal TElXMLDOMNode FValue;

		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			return new TElXMLAnyType(AVersion, FName);
		}

		public TElXMLAnyType(short AVersion) : this(AVersion, "", false)
		{
		}

		public TElXMLAnyType(short AVersion, string AName) : this(AVersion, AName, false)
		{
		}

		public TElXMLAnyType(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
		{
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			if (!(Source is TElXMLAnyType))
				throw new EElXMLAdESError(726275, "Invalid type cast");
			base.Assign(Source);
			FValue = ((TElXMLAnyType)Source).FValue;
		}

		public override void Clear()
		{
			base.Clear();
			FValue = null;
		}

		public override bool IsEmpty()
		{
			return FValue == null;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if (FName.Length == 0 && Element != null)
				FName = Element.LocalName;
			base.LoadFromXML(Element);
			FValue = Element;
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			if (FValue != null)
				for (TElXMLDOMNode Node = FValue.FirstChild; Node != null; Node = Node.NextSibling)
					Result.AppendChild(Node.CloneNode(true, Document));
			return Result;
		}

		public TElXMLDOMNode Value
		{
			get { return FValue; }
			set { FValue = value; }
		}
	}

	public class TElXMLAnyTypeList : TElXMLAdESElementList<TElXMLAnyType>
	{
		/// <summary>Copies of the source's items, made in the given version.</summary>
		public void Assign(TElXMLAnyTypeList Source, short AVersion)
		{
			Clear();
			for (int i = 0; i < Source.Count; i++)
				Add((TElXMLAnyType)Source[i].Clone(AVersion));
		}
	}

	public class TElXMLClaimedRole : TElXMLAnyType
	{
		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			return new TElXMLClaimedRole(AVersion);
		}

		public TElXMLClaimedRole(short AVersion) : base(AVersion, "ClaimedRole")
		{
		}
	}

	public class TElXMLSignedAssertion : TElXMLAnyType
	{
		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			return new TElXMLSignedAssertion(AVersion);
		}

		public TElXMLSignedAssertion(short AVersion) : base(AVersion, "SignedAssertion", true)
		{
		}
	}

	public class TElXMLCommitmentTypeQualifier : TElXMLAnyType
	{
		public TElXMLCommitmentTypeQualifier(short AVersion) : base(AVersion, "CommitmentTypeQualifier")
		{
		}
	}

	/// <summary>A DigestMethod (ds) with its DigestValue (ds, base64) under a XAdES element (CertDigest, SigPolicyHash).</summary>
	public class TElXMLDigestAlgAndValue : TElXMLAdESElement
	{
		protected internal string FDigestMethod = "";
		protected internal byte[] FDigestValue = new byte[0];

		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			return new TElXMLDigestAlgAndValue(AVersion, FName);
		}

		public TElXMLDigestAlgAndValue(short AVersion, string AName) : base(AVersion, AName)
		{
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			base.Assign(Source);
			FDigestMethod = ((TElXMLDigestAlgAndValue)Source).FDigestMethod;
			FDigestValue = SBBufferUtils.__Global.CloneArray(((TElXMLDigestAlgAndValue)Source).FDigestValue);
		}

		public override void Clear()
		{
			base.Clear();
			FDigestMethod = "";
			FDigestValue = new byte[0];
		}

		public override bool IsEmpty()
		{
			return FDigestMethod.Length == 0 && FDigestValue.Length == 0;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			TElXMLDOMElement C = SBXMLSec.__Global.FindChildElementSig(Element, "DigestMethod");
			if (C == null)
				throw new EElXMLAdESError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "DigestMethod");
			FDigestMethod = C["Algorithm"];
			C = SBXMLSec.__Global.FindChildElementSig(Element, "DigestValue");
			if (C == null)
				throw new EElXMLAdESError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "DigestValue");
			FDigestValue = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetTextFromXMLElement(C));
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			TElXMLDOMElement C = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestMethod");
			C.SetAttribute("Algorithm", FDigestMethod);
			TElXMLCustomFormatter.AppendElement(Formatter, Result, C);
			C = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestValue");
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, C, SBXMLUtils.__Global.ConvertToBase64String(FDigestValue), 1);
			return Result;
		}

		public string DigestMethod
		{
			get { return FDigestMethod; }
			set { FDigestMethod = value ?? ""; }
		}

		public byte[] DigestValue
		{
			get { return FDigestValue; }
			set { FDigestValue = SBBufferUtils.__Global.CloneArray(value) ?? new byte[0]; }
		}
	}

	/// <summary>A certificate ID (Cert): CertDigest and IssuerSerial.</summary>
	public class TElXMLCertID : TElXMLAdESElement
	{
		protected internal TElXMLDigestAlgAndValue FCertDigest;
		protected internal SBXMLSec.TElXMLIssuerSerial FIssuerSerial;
		protected internal string FURI = "";

		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			return new TElXMLCertID(AVersion);
		}

		public TElXMLCertID(short AVersion) : this(AVersion, "Cert")
		{
		}

		public TElXMLCertID(short AVersion, string AName) : base(AVersion, AName)
		{
			FCertDigest = new TElXMLDigestAlgAndValue(AVersion, "CertDigest");
			FIssuerSerial = new SBXMLSec.TElXMLIssuerSerial("IssuerSerial", FNamespaceURI, "xades");
		}

		public override void Destroy()
		{
			FCertDigest.Free();
			FIssuerSerial.Free();
			base.Destroy();
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			if (!(Source is TElXMLCertID))
				throw new EElXMLAdESError(726275, "Invalid type cast");
			base.Assign(Source);
			TElXMLCertID Src = (TElXMLCertID)Source;
			FCertDigest.Assign(Src.FCertDigest);
			FIssuerSerial.SerialNumber = Src.FIssuerSerial.SerialNumber;
			FIssuerSerial.HexSerialNumber = Src.FIssuerSerial.HexSerialNumber;
			FIssuerSerial.IssuerRDN.Assign(Src.FIssuerSerial.IssuerRDN);
			FURI = Src.FURI;
		}

		public override void Clear()
		{
			base.Clear();
			FCertDigest.Clear();
			FIssuerSerial.Clear();
			FURI = "";
		}

		public override bool IsEmpty()
		{
			return FCertDigest.IsEmpty() && FIssuerSerial.IsEmpty();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			FURI = Element["URI"];
			TElXMLDOMElement C = SBXMLSec.__Global.FindChildElementXAdES(Element, "CertDigest", FNamespaceURI);
			if (C == null)
				throw new EElXMLAdESError(725009, "Invalid XML element: expected {0}:{1} element", __Global.GetXAdESVersionedPrefix(FNamespaceURI), "CertDigest");
			FCertDigest.LoadFromXML(C);
			LoadIssuerSerial(Element);
		}

		protected internal virtual void LoadIssuerSerial(TElXMLDOMElement Element)
		{
			TElXMLDOMElement C = SBXMLSec.__Global.FindChildElementXAdES(Element, "IssuerSerial", FNamespaceURI);
			if (C == null)
				throw new EElXMLAdESError(725009, "Invalid XML element: expected {0}:{1} element", __Global.GetXAdESVersionedPrefix(FNamespaceURI), "IssuerSerial");
			FIssuerSerial.LoadFromXML(C);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			if (FURI.Length > 0)
				Result.SetAttribute("URI", FURI);
			TElXMLCustomFormatter.Push(Formatter, Result);
			TElXMLCustomFormatter.AppendElement(Formatter, Result, FCertDigest, Document);
			SaveIssuerSerial(Result, Document, Formatter);
			TElXMLCustomFormatter.Pop(Formatter);
			return Result;
		}

		protected internal virtual void SaveIssuerSerial(TElXMLDOMElement Result, TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLCustomFormatter.AppendElement(Formatter, Result, FIssuerSerial, Document);
		}

		/// <summary>The certificate's digest under CertDigest's method matches; unless LiberalMode, so do issuer and serial.</summary>
		public bool IsMatch(TElX509Certificate Certificate)
		{
			return IsMatch(Certificate, false);
		}

		public virtual bool IsMatch(TElX509Certificate Certificate, bool LiberalMode)
		{
			if (Certificate == null || !DigestMatches(Certificate))
				return false;
			if (LiberalMode)
				return true;
			return SBBufferUtils.__Global.CompareMem(Certificate.SerialNumber, FIssuerSerial.SerialNumber)
				&& SBRDN.__Global.CompareRDN(Certificate.IssuerRDN, FIssuerSerial.IssuerRDN);
		}

		protected internal bool DigestMatches(TElX509Certificate Certificate)
		{
			short Method = SBXMLSec.__Global.URIToDigestMethod(FCertDigest.DigestMethod);
			SBHashFunction.TElHashFunction HashFunc = new SBHashFunction.TElHashFunction(SBXMLSec.__Global.DigestMethodToHashAlgorithm(Method), (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				HashFunc.Update(Certificate.CertificateBinary, 0, Certificate.CertificateSize);
				return SBBufferUtils.__Global.CompareMem(HashFunc.Finish(), FCertDigest.DigestValue);
			}
			finally
			{
				HashFunc.Free();
			}
		}

		public TElXMLDigestAlgAndValue CertDigest
		{
			get { return FCertDigest; }
		}

		public SBXMLSec.TElXMLIssuerSerial IssuerSerial
		{
			get { return FIssuerSerial; }
		}

		public string URI
		{
			get { return FURI; }
			set { FURI = value ?? ""; }
		}
	}

	/// <summary>A certificate ID of SigningCertificateV2: CertDigest and an optional IssuerSerialV2 (base64 DER).</summary>
	public class TElXMLCertIDV2 : TElXMLCertID
	{
		protected internal byte[] FIssuerSerialV2 = new byte[0];

		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			return new TElXMLCertIDV2(AVersion);
		}

		public TElXMLCertIDV2(short AVersion) : base(AVersion, "Cert")
		{
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			base.Assign(Source);
			if (Source is TElXMLCertIDV2)
				FIssuerSerialV2 = SBBufferUtils.__Global.CloneArray(((TElXMLCertIDV2)Source).FIssuerSerialV2);
		}

		public override bool IsEmpty()
		{
			return FCertDigest.IsEmpty() && FIssuerSerialV2.Length == 0;
		}

		protected internal override void LoadIssuerSerial(TElXMLDOMElement Element)
		{
			TElXMLDOMElement C = SBXMLSec.__Global.FindChildElementXAdES(Element, "IssuerSerialV2", FNamespaceURI);
			FIssuerSerialV2 = C == null ? new byte[0] : SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetTextFromXMLElement(C));
		}

		protected internal override void SaveIssuerSerial(TElXMLDOMElement Result, TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (FIssuerSerialV2.Length == 0)
				return;
			TElXMLDOMElement C = Document.CreateElementNS(FNamespaceURI, "IssuerSerialV2");
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, C, SBXMLUtils.__Global.ConvertToBase64String(FIssuerSerialV2), 1);
		}

		/// <summary>IssuerSerialV2 is not decoded here: the digest decides.</summary>
		public override bool IsMatch(TElX509Certificate Certificate, bool LiberalMode)
		{
			return Certificate != null && DigestMatches(Certificate);
		}

		public byte[] IssuerSerialV2
		{
			get { return FIssuerSerialV2; }
			set { FIssuerSerialV2 = SBBufferUtils.__Global.CloneArray(value) ?? new byte[0]; }
		}
	}
}
