// Written from their callers: the parts of the XAdES model the XML signature engines name (Core.XAdESSignatureHandler,
// XmlSignatureHelper, XadesSignatureConfig, TElXMLSigner) that neither the first-commit SBXMLAdES files nor the written model
// (SBXMLAdES.Model.cs, SBXMLAdES.Properties.cs) hold: commitment type indications and policy notices (read and written), counter
// signatures (read; the processor writes them), CRL/OCSP references (read, written and matched by digest) and qualifying-properties
// references (held). The form numbering and comparisons
// (written from the processor's and verifier's use of them) are real.
// (Replaces SBXMLAdES.Declarations.cs, whose other classes are now the first-commit or written ones.)
using System;
using System.Collections;

namespace SBXMLAdES
{
	public partial class __Global
	{
		internal static void NotSupported()
		{
			throw new SBXMLDefs.EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NOT_IMPLEMENTED, "XAdES is not supported");
		}

		// The forms (the XAdESForm numbering the processor uses): 1 basic, 2 BES, 3 EPES, 4 T, 5 C, 6 X, 7 X-L, 8 A;
		// 9..16 their extended counterparts (V2 signed properties), 14 and 15 both extended X-L.
		public static bool IsExtendedXAdESForm(short Form)
		{
			return Form >= 9 && Form <= 16;
		}

		public static bool XAdESFormGreaterThan(short Form1, short Form2)
		{
			return XAdESFormToStandardForm(Form1) > XAdESFormToStandardForm(Form2);
		}

		public static bool XAdESFormGreaterOrEqual(short Form1, short Form2)
		{
			return XAdESFormToStandardForm(Form1) >= XAdESFormToStandardForm(Form2);
		}

		public static short XAdESFormToStandardForm(short Form)
		{
			if (!IsExtendedXAdESForm(Form))
				return Form;
			return Form >= 14 ? (short)(Form - 8 + (Form == 14 ? 1 : 0)) : (short)(Form - 7);
		}

		public static short XAdESFormToExtendedForm(short Form)
		{
			if (Form < 2 || Form > 8)
				return Form;
			return Form >= 7 ? (short)(Form + 8) : (short)(Form + 7);
		}

		// The non-empty lines of a text list (ObjectReference, DocumentationReferences).
		internal static string[] Lines(string Text)
		{
			return (Text ?? "").Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}

		// The texts of an element's children of the given name.
		internal static string[] ChildTexts(SBXMLCore.TElXMLDOMElement Element, string NamespaceURI, string Name)
		{
			ArrayList Result = new ArrayList();
			for (SBXMLCore.TElXMLDOMNode Node = Element.FirstChild; Node != null; Node = Node.NextSibling)
				if (Node.NodeType == SBXMLCore.TXMLNodeType.ELEMENT_NODE && Node.LocalName == Name && Node.NamespaceURI == NamespaceURI)
					Result.Add(SBXMLUtils.__Global.GetTextFromXMLElement((SBXMLCore.TElXMLDOMElement)Node).Trim());
			return (string[])Result.ToArray(typeof(string));
		}

		// The timestamp list of a version's timestamp class (1: hash-data infos, 2: includes, 3/4: generic).
		public static TElXMLCustomTimestampList NewTimestampList(short Version)
		{
			if (Version == 1)
				return new TElXMLTimestampList();
			if (Version == 2)
				return new TElXMLTimestampList_v1_2_2();
			return new TElXMLGenericTimestampList();
		}
	}



	/// <summary>A list of model elements (held only).</summary>
	public class TElXMLAdESElementList<T> : SBBaseClasses.TSBDisposableBase where T : class
	{
		protected internal ArrayList FList = new ArrayList();

		public int Count
		{
			get { return FList.Count; }
		}

		public T this[int Index]
		{
			get { return (T)FList[Index]; }
		}

		public int Add(T Item)
		{
			return FList.Add(Item);
		}

		public void Delete(int Index)
		{
			FList.RemoveAt(Index);
		}

		public void Clear()
		{
			FList.Clear();
		}

		public void Assign(TElXMLAdESElementList<T> Source)
		{
			FList.Clear();
			FList.AddRange(Source.FList);
		}
	}











	public class TElXMLDocumentationReferences
	{
		public string Text { get; set; }
		public int Count { get { return string.IsNullOrEmpty(Text) ? 0 : 1; } }
	}

	public class TElXMLObjectIdentifier
	{
		public bool IsEmpty()
		{
			return string.IsNullOrEmpty(Identifier);
		}

		public void Clear()
		{
			Identifier = "";
			IdentifierQualifier = 0;
			Description = "";
			DocumentationReferences.Text = "";
		}

		public SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document)
		{
			__Global.NotSupported();
			return null;
		}

		// An ObjectIdentifierType element (CommitmentTypeId ...): Identifier (Qualifier OIDAsURN 2 / OIDAsURI 3), Description and
		// DocumentationReferences (one reference a line).
		internal void LoadFromXML(SBXMLCore.TElXMLDOMElement Element, string NamespaceURI)
		{
			Clear();
			if (Element == null)
				return;
			SBXMLCore.TElXMLDOMElement C = SBXMLSec.__Global.FindChildElementXAdES(Element, "Identifier", NamespaceURI);
			if (C != null)
			{
				Identifier = SBXMLUtils.__Global.GetTextFromXMLElement(C).Trim();
				IdentifierQualifier = C["Qualifier"] == "OIDAsURN" ? (short)2 : C["Qualifier"] == "OIDAsURI" ? (short)3 : (short)1;
			}
			Description = XAdESText.Read(Element, "Description", NamespaceURI);
			C = SBXMLSec.__Global.FindChildElementXAdES(Element, "DocumentationReferences", NamespaceURI);
			DocumentationReferences.Text = C == null ? "" : string.Join("\r\n", __Global.ChildTexts(C, NamespaceURI, "DocumentationReference"));
		}

		internal SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter, string NamespaceURI, string Name)
		{
			SBXMLCore.TElXMLDOMElement Result = Document.CreateElementNS(NamespaceURI, Name);
			SBXMLCore.TElXMLDOMElement C = Document.CreateElementNS(NamespaceURI, "Identifier");
			if (IdentifierQualifier == 2 || IdentifierQualifier == 3)
				C.SetAttribute("Qualifier", IdentifierQualifier == 2 ? "OIDAsURN" : "OIDAsURI");
			SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, C, Identifier, 0);
			XAdESText.Write(Formatter, Document, Result, NamespaceURI, "Description", Description);
			if (__Global.Lines(DocumentationReferences.Text).Length > 0)
			{
				C = Document.CreateElementNS(NamespaceURI, "DocumentationReferences");
				foreach (string Reference in __Global.Lines(DocumentationReferences.Text))
					XAdESText.Write(Formatter, Document, C, NamespaceURI, "DocumentationReference", Reference);
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, C);
			}
			return Result;
		}

		public string Identifier { get; set; }
		public short IdentifierQualifier { get; set; }
		public string Description { get; set; }
		public TElXMLDocumentationReferences DocumentationReferences { get; } = new TElXMLDocumentationReferences();
	}



	public class TElXMLDataObjectFormatList : TElXMLAdESElementList<TElXMLDataObjectFormat>
	{
	}

	public class TElXMLObjectReference
	{
		public string Text { get; set; }
	}

	/// <summary>CommitmentTypeIndication: CommitmentTypeId (Identifier with its qualifier, Description, DocumentationReferences),
	/// the ObjectReference URIs (one a line) or AllSignedDataObjects, and CommitmentTypeQualifiers.</summary>
	public class TElXMLCommitmentTypeIndication : TElXMLAdESElement
	{
		public override bool IsEmpty()
		{
			return CommitmentTypeId.IsEmpty();
		}

		public TElXMLCommitmentTypeIndication(short AVersion) : base(AVersion, "CommitmentTypeIndication")
		{
			CommitmentTypeId.Clear();
			ObjectReference.Text = "";
		}

		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			return new TElXMLCommitmentTypeIndication(AVersion);
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			base.Assign(Source);
			TElXMLCommitmentTypeIndication Src = (TElXMLCommitmentTypeIndication)Source;
			AllSignedDataObjects = Src.AllSignedDataObjects;
			ObjectReference.Text = Src.ObjectReference.Text;
			CommitmentTypeId.Identifier = Src.CommitmentTypeId.Identifier;
			CommitmentTypeId.IdentifierQualifier = Src.CommitmentTypeId.IdentifierQualifier;
			CommitmentTypeId.Description = Src.CommitmentTypeId.Description;
			CommitmentTypeId.DocumentationReferences.Text = Src.CommitmentTypeId.DocumentationReferences.Text;
			CommitmentTypeQualifiers.Assign(Src.CommitmentTypeQualifiers, FVersion);
		}

		public override void Clear()
		{
			base.Clear();
			AllSignedDataObjects = false;
			ObjectReference.Text = "";
			CommitmentTypeId.Clear();
			CommitmentTypeQualifiers.Clear();
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			CommitmentTypeId.LoadFromXML(SBXMLSec.__Global.FindChildElementXAdES(Element, "CommitmentTypeId", FNamespaceURI), FNamespaceURI);
			ObjectReference.Text = string.Join("\r\n", __Global.ChildTexts(Element, FNamespaceURI, "ObjectReference"));
			AllSignedDataObjects = SBXMLSec.__Global.FindChildElementXAdES(Element, "AllSignedDataObjects", FNamespaceURI) != null;
			SBXMLCore.TElXMLDOMElement C = SBXMLSec.__Global.FindChildElementXAdES(Element, "CommitmentTypeQualifiers", FNamespaceURI);
			for (SBXMLCore.TElXMLDOMNode Node = C == null ? null : C.FirstChild; Node != null; Node = Node.NextSibling)
				if (Node.NodeType == SBXMLCore.TXMLNodeType.ELEMENT_NODE && Node.LocalName == "CommitmentTypeQualifier")
				{
					TElXMLCommitmentTypeQualifier Q = new TElXMLCommitmentTypeQualifier(FVersion);
					Q.LoadFromXML((SBXMLCore.TElXMLDOMElement)Node);
					CommitmentTypeQualifiers.Add(Q);
				}
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			SBXMLCore.TElXMLCustomFormatter.Push(Formatter, Result);
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, CommitmentTypeId.SaveToXML(Document, Formatter, FNamespaceURI, "CommitmentTypeId"));
			if (AllSignedDataObjects)
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, Document.CreateElementNS(FNamespaceURI, "AllSignedDataObjects"));
			else
				foreach (string URI in __Global.Lines(ObjectReference.Text))
					XAdESText.Write(Formatter, Document, Result, FNamespaceURI, "ObjectReference", URI);
			if (CommitmentTypeQualifiers.Count > 0)
			{
				SBXMLCore.TElXMLDOMElement C = Document.CreateElementNS(FNamespaceURI, "CommitmentTypeQualifiers");
				for (int i = 0; i < CommitmentTypeQualifiers.Count; i++)
					SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, C, CommitmentTypeQualifiers[i], Document);
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, C);
			}
			SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
			return Result;
		}

		public bool AllSignedDataObjects { get; set; }
		public TElXMLObjectReference ObjectReference { get; } = new TElXMLObjectReference();
		public TElXMLObjectIdentifier CommitmentTypeId { get; } = new TElXMLObjectIdentifier();
		public TElXMLAnyTypeList CommitmentTypeQualifiers { get; } = new TElXMLAnyTypeList();
	}

	public class TElXMLCommitmentTypeIndicationList : TElXMLAdESElementList<TElXMLCommitmentTypeIndication>
	{
	}

	public class TElXMLQualifyingPropertiesReference : TElXMLAdESElement
	{
		public override bool IsEmpty()
		{
			return true;
		}

		public TElXMLQualifyingPropertiesReference(short AVersion) : base(AVersion)
		{
		}

		public string ID { get; set; }

		public string URI { get; set; }
		public string XAdESPrefix { get; set; }
	}

	public class TElXMLQualifyingPropertiesReferenceList : TElXMLAdESElementList<TElXMLQualifyingPropertiesReference>
	{
	}

	public class TElXMLNoticeRef
	{
		public string Organization { get; set; }
		public int[] NoticeNumbers { get; set; }
	}

	public class TElXMLSigPolicyUserNotice
	{
		public string ExplicitText { get; set; }
		public TElXMLNoticeRef NoticeRef { get; } = new TElXMLNoticeRef();
	}

	public class TElXMLSPURI
	{
		public string URI { get; set; }
	}

	public class TElXMLSigPolicyQualifier : TElXMLAnyType
	{
		public TElXMLSigPolicyQualifier(short AVersion) : base(AVersion)
		{
		}

		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			return new TElXMLSigPolicyQualifier(AVersion);
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			base.Assign(Source);
			TElXMLSigPolicyQualifier Src = Source as TElXMLSigPolicyQualifier;
			if (Src == null)
				return;
			QualifierType = Src.QualifierType;
			SigPolicyURI.URI = Src.SigPolicyURI.URI;
			SigPolicyUserNotice.ExplicitText = Src.SigPolicyUserNotice.ExplicitText;
			SigPolicyUserNotice.NoticeRef.Organization = Src.SigPolicyUserNotice.NoticeRef.Organization;
			SigPolicyUserNotice.NoticeRef.NoticeNumbers = Src.SigPolicyUserNotice.NoticeRef.NoticeNumbers;
		}

		public int QualifierType { get; set; }
		public TElXMLSPURI SigPolicyURI { get; } = new TElXMLSPURI();
		public TElXMLSigPolicyUserNotice SigPolicyUserNotice { get; } = new TElXMLSigPolicyUserNotice();
	}



















	/// <summary>CounterSignature: the container of a ds:Signature over this signature's value (Signature is that element once
	/// written; the processor's signer writes it into the container).</summary>
	public class TElXMLCounterSignature : TElXMLAdESElement
	{
		public override bool IsEmpty()
		{
			return Signature == null;
		}

		public TElXMLCounterSignature(short AVersion) : base(AVersion, "CounterSignature")
		{
		}

		public override void Clear()
		{
			base.Clear();
			Signature = null;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			Signature = SBXMLSec.__Global.FindChildElementSig(Element, "Signature");
		}

		public SBXMLCore.TElXMLDOMElement Signature { get; set; }
	}

	public class TElXMLCounterSignatureList : TElXMLAdESElementList<TElXMLCounterSignature>
	{
	}











	/// <summary>CRLRef: the digest of a CRL's encoding (DigestAlgAndValue) and its CRLIdentifier.</summary>
	public class TElXMLCRLRef : TElXMLAdESElement
	{
		public TElXMLCRLRef(short AVersion) : base(AVersion, "CRLRef")
		{
			DigestAlgAndValue = new TElXMLDigestAlgAndValue(AVersion, "DigestAlgAndValue");
			CRLIdentifier = new TElXMLCRLIdentifier(AVersion);
		}

		public TElXMLDigestAlgAndValue DigestAlgAndValue { get; }
		public TElXMLCRLIdentifier CRLIdentifier { get; }

		public override bool IsEmpty()
		{
			return DigestAlgAndValue.IsEmpty() && CRLIdentifier.IsEmpty();
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			DigestAlgAndValue.LoadFromXML(SBXMLSec.__Global.FindChildElementXAdES(Element, "DigestAlgAndValue", FNamespaceURI));
			SBXMLCore.TElXMLDOMElement C = SBXMLSec.__Global.FindChildElementXAdES(Element, "CRLIdentifier", FNamespaceURI);
			if (C != null)
				CRLIdentifier.LoadFromXML(C);
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			SBXMLCore.TElXMLCustomFormatter.Push(Formatter, Result);
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, DigestAlgAndValue, Document);
			if (!CRLIdentifier.IsEmpty())
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, CRLIdentifier, Document);
			SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
			return Result;
		}

		public bool IsMatch(SBCRL.TElAbstractCRL CRL)
		{
			return CRL != null && __Global.DigestMatches(DigestAlgAndValue, CRL.CRLBinary);
		}
	}

	/// <summary>OCSPRef: the OCSPIdentifier of a response and the digest of its encoding (DigestAlgAndValue).</summary>
	public class TElXMLOCSPRef : TElXMLAdESElement
	{
		public TElXMLOCSPRef(short AVersion) : base(AVersion, "OCSPRef")
		{
			OCSPIdentifier = new TElXMLOCSPIdentifier(AVersion);
			DigestAlgAndValue = new TElXMLDigestAlgAndValue(AVersion, "DigestAlgAndValue");
		}

		public TElXMLOCSPIdentifier OCSPIdentifier { get; }
		public TElXMLDigestAlgAndValue DigestAlgAndValue { get; }

		public override bool IsEmpty()
		{
			return DigestAlgAndValue.IsEmpty() && OCSPIdentifier.IsEmpty();
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			OCSPIdentifier.LoadFromXML(SBXMLSec.__Global.FindChildElementXAdES(Element, "OCSPIdentifier", FNamespaceURI));
			SBXMLCore.TElXMLDOMElement C = SBXMLSec.__Global.FindChildElementXAdES(Element, "DigestAlgAndValue", FNamespaceURI);
			if (C != null)
				DigestAlgAndValue.LoadFromXML(C);
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			SBXMLCore.TElXMLCustomFormatter.Push(Formatter, Result);
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, OCSPIdentifier, Document);
			if (!DigestAlgAndValue.IsEmpty())
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, DigestAlgAndValue, Document);
			SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
			return Result;
		}

		// Without a digest a reference names its response by the production time alone.
		public bool IsMatch(SBOCSPClient.TElOCSPResponse Response)
		{
			if (Response == null)
				return false;
			if (!DigestAlgAndValue.IsEmpty())
				return __Global.DigestMatches(DigestAlgAndValue, __Global.OCSPBinary(Response));
			return SBDateUtils.__Global.DateTimeEquals(OCSPIdentifier.ProducedAtUTC, Response.ProducedAt);
		}
	}
}
