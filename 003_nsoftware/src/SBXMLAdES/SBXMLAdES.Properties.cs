// Written from the callers (issue 21; absent from the first commit): the signature policy id, the production place,
// data object formats and the property containers (QualifyingProperties > SignedProperties > SignedSignatureProperties
// (first commit) / SignedDataObjectProperties, UnsignedProperties > UnsignedSignatureProperties), each reading and
// writing its XAdES element. The engines' members (Target, prefixes, lists) are those the declarations held.
using System;
using SBXMLCore;
using SBXMLDefs;

namespace SBXMLAdES
{
	/// <summary>Reads and writes the text children the written elements hold.</summary>
	internal static class XAdESText
	{
		internal static string Read(TElXMLDOMElement Element, string Name, string NamespaceURI)
		{
			TElXMLDOMElement C = SBXMLSec.__Global.FindChildElementXAdES(Element, Name, NamespaceURI);
			return C == null ? "" : SBXMLUtils.__Global.GetTextFromXMLElement(C);
		}

		internal static void Write(TElXMLCustomFormatter Formatter, TElXMLDOMDocument Document, TElXMLDOMElement Parent, string NamespaceURI, string Name, string Value)
		{
			if (string.IsNullOrEmpty(Value))
				return;
			TElXMLDOMElement C = Document.CreateElementNS(NamespaceURI, Name);
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Parent, C, Value, 0);
		}
	}

	/// <summary>SignaturePolicyId: SigPolicyId (Identifier, Description) and SigPolicyHash; qualifiers are held.</summary>
	public class TElXMLSignaturePolicyId : TElXMLAdESElement
	{
		protected internal TElXMLObjectIdentifier FSigPolicyId = new TElXMLObjectIdentifier();
		protected internal TElXMLDigestAlgAndValue FSigPolicyHash;
		protected internal TElXMLAnyTypeList FSigPolicyQualifiers = new TElXMLAnyTypeList();

		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			return new TElXMLSignaturePolicyId(AVersion);
		}

		public TElXMLSignaturePolicyId(short AVersion) : base(AVersion, "SignaturePolicyId")
		{
			FSigPolicyHash = new TElXMLDigestAlgAndValue(AVersion, "SigPolicyHash");
			FSigPolicyId.Clear();
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			base.Assign(Source);
			TElXMLSignaturePolicyId Src = (TElXMLSignaturePolicyId)Source;
			FSigPolicyId.Identifier = Src.FSigPolicyId.Identifier;
			FSigPolicyId.IdentifierQualifier = Src.FSigPolicyId.IdentifierQualifier;
			FSigPolicyId.Description = Src.FSigPolicyId.Description;
			FSigPolicyHash.Assign(Src.FSigPolicyHash);
			FSigPolicyQualifiers.Assign(Src.FSigPolicyQualifiers, FVersion);
		}

		public override void Clear()
		{
			base.Clear();
			FSigPolicyId.Clear();
			FSigPolicyHash.Clear();
			FSigPolicyQualifiers.Clear();
		}

		public override bool IsEmpty()
		{
			return FSigPolicyId.IsEmpty() && FSigPolicyHash.IsEmpty();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			TElXMLDOMElement C = SBXMLSec.__Global.FindChildElementXAdES(Element, "SigPolicyId", FNamespaceURI);
			if (C != null)
			{
				FSigPolicyId.Identifier = XAdESText.Read(C, "Identifier", FNamespaceURI);
				FSigPolicyId.Description = XAdESText.Read(C, "Description", FNamespaceURI);
			}
			C = SBXMLSec.__Global.FindChildElementXAdES(Element, "SigPolicyHash", FNamespaceURI);
			if (C != null)
				FSigPolicyHash.LoadFromXML(C);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			TElXMLCustomFormatter.Push(Formatter, Result);
			TElXMLDOMElement C = Document.CreateElementNS(FNamespaceURI, "SigPolicyId");
			TElXMLCustomFormatter.Push(Formatter, C);
			XAdESText.Write(Formatter, Document, C, FNamespaceURI, "Identifier", FSigPolicyId.Identifier);
			XAdESText.Write(Formatter, Document, C, FNamespaceURI, "Description", FSigPolicyId.Description);
			TElXMLCustomFormatter.Pop(Formatter);
			TElXMLCustomFormatter.AppendElement(Formatter, Result, C);
			TElXMLCustomFormatter.AppendElement(Formatter, Result, FSigPolicyHash, Document);
			TElXMLCustomFormatter.Pop(Formatter);
			return Result;
		}

		public TElXMLObjectIdentifier SigPolicyId { get { return FSigPolicyId; } }
		public TElXMLDigestAlgAndValue SigPolicyHash { get { return FSigPolicyHash; } }
		public TElXMLAnyTypeList SigPolicyQualifiers { get { return FSigPolicyQualifiers; } }
	}

	/// <summary>SignatureProductionPlace: City, StateOrProvince, PostalCode, CountryName (V2 adds StreetAddress).</summary>
	public class TElXMLSignatureProductionPlace : TElXMLAdESElement
	{
		protected internal bool FV2;

		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			return new TElXMLSignatureProductionPlace(AVersion);
		}

		public TElXMLSignatureProductionPlace(short AVersion) : this(AVersion, "SignatureProductionPlace")
		{
		}

		protected TElXMLSignatureProductionPlace(short AVersion, string AName) : base(AVersion, AName)
		{
			City = StreetAddress = StateOrProvince = PostalCode = CountryName = "";
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			base.Assign(Source);
			TElXMLSignatureProductionPlace Src = (TElXMLSignatureProductionPlace)Source;
			City = Src.City; StreetAddress = Src.StreetAddress; StateOrProvince = Src.StateOrProvince;
			PostalCode = Src.PostalCode; CountryName = Src.CountryName;
		}

		public override void Clear()
		{
			base.Clear();
			City = StreetAddress = StateOrProvince = PostalCode = CountryName = "";
		}

		public override bool IsEmpty()
		{
			return (City + StreetAddress + StateOrProvince + PostalCode + CountryName).Length == 0;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			City = XAdESText.Read(Element, "City", FNamespaceURI);
			if (FV2)
				StreetAddress = XAdESText.Read(Element, "StreetAddress", FNamespaceURI);
			StateOrProvince = XAdESText.Read(Element, "StateOrProvince", FNamespaceURI);
			PostalCode = XAdESText.Read(Element, "PostalCode", FNamespaceURI);
			CountryName = XAdESText.Read(Element, "CountryName", FNamespaceURI);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			TElXMLCustomFormatter.Push(Formatter, Result);
			XAdESText.Write(Formatter, Document, Result, FNamespaceURI, "City", City);
			if (FV2)
				XAdESText.Write(Formatter, Document, Result, FNamespaceURI, "StreetAddress", StreetAddress);
			XAdESText.Write(Formatter, Document, Result, FNamespaceURI, "StateOrProvince", StateOrProvince);
			XAdESText.Write(Formatter, Document, Result, FNamespaceURI, "PostalCode", PostalCode);
			XAdESText.Write(Formatter, Document, Result, FNamespaceURI, "CountryName", CountryName);
			TElXMLCustomFormatter.Pop(Formatter);
			return Result;
		}

		public void LoadFromDNString(string S)
		{
			__Global.NotSupported();
		}

		public string SaveToDNString()
		{
			__Global.NotSupported();
			return "";
		}

		public string City { get; set; }
		public string StreetAddress { get; set; }
		public string StateOrProvince { get; set; }
		public string PostalCode { get; set; }
		public string CountryName { get; set; }
	}

	public class TElXMLSignatureProductionPlaceV2 : TElXMLSignatureProductionPlace
	{
		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			return new TElXMLSignatureProductionPlaceV2(AVersion);
		}

		public TElXMLSignatureProductionPlaceV2(short AVersion) : base(AVersion, "SignatureProductionPlaceV2")
		{
			FV2 = true;
		}
	}

	/// <summary>DataObjectFormat: ObjectReference attribute, Description, MimeType, Encoding (ObjectIdentifier held).</summary>
	public class TElXMLDataObjectFormat : TElXMLAdESElement
	{
		public TElXMLDataObjectFormat(short AVersion) : base(AVersion, "DataObjectFormat")
		{
			ObjectReference = Description = MimeType = Encoding = "";
		}

		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			return new TElXMLDataObjectFormat(AVersion);
		}

		public override bool IsEmpty()
		{
			return (ObjectReference + Description + MimeType + Encoding).Length == 0 && ObjectIdentifier.IsEmpty();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			ObjectReference = Element["ObjectReference"];
			Description = XAdESText.Read(Element, "Description", FNamespaceURI);
			MimeType = XAdESText.Read(Element, "MimeType", FNamespaceURI);
			Encoding = XAdESText.Read(Element, "Encoding", FNamespaceURI);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			Result.SetAttribute("ObjectReference", ObjectReference);
			TElXMLCustomFormatter.Push(Formatter, Result);
			XAdESText.Write(Formatter, Document, Result, FNamespaceURI, "Description", Description);
			XAdESText.Write(Formatter, Document, Result, FNamespaceURI, "MimeType", MimeType);
			XAdESText.Write(Formatter, Document, Result, FNamespaceURI, "Encoding", Encoding);
			TElXMLCustomFormatter.Pop(Formatter);
			return Result;
		}

		public string ObjectReference { get; set; }
		public string Description { get; set; }
		public string MimeType { get; set; }
		public string Encoding { get; set; }
		public TElXMLObjectIdentifier ObjectIdentifier { get; } = new TElXMLObjectIdentifier();
	}

	/// <summary>SignedDataObjectProperties: data object formats (commitment type indications are not read or written).</summary>
	public class TElXMLSignedDataObjectProperties : TElXMLAdESElement
	{
		public TElXMLSignedDataObjectProperties(short AVersion) : base(AVersion, "SignedDataObjectProperties")
		{
			ID = "";
		}

		public override bool IsEmpty()
		{
			return DataObjectFormats.Count == 0 && CommitmentTypeIndications.Count == 0;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			DataObjectFormats.Clear();
			ID = Element["Id"];
			for (TElXMLDOMNode Node = Element.FirstChild; Node != null; Node = Node.NextSibling)
			{
				if (Node.NodeType != SBXMLCore.TXMLNodeType.ELEMENT_NODE || Node.NamespaceURI != FNamespaceURI)
					continue;
				if (Node.LocalName == "DataObjectFormat")
				{
					TElXMLDataObjectFormat F = new TElXMLDataObjectFormat(FVersion);
					F.LoadFromXML((TElXMLDOMElement)Node);
					DataObjectFormats.Add(F);
				}
				else
					__Global.NotSupported();
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (CommitmentTypeIndications.Count > 0)
				__Global.NotSupported();
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			if (ID.Length > 0)
				Result.SetAttribute("Id", ID);
			TElXMLCustomFormatter.Push(Formatter, Result);
			for (int i = 0; i < DataObjectFormats.Count; i++)
				TElXMLCustomFormatter.AppendElement(Formatter, Result, DataObjectFormats[i], Document);
			TElXMLCustomFormatter.Pop(Formatter);
			return Result;
		}

		public string ID { get; set; }
		public TElXMLDataObjectFormatList DataObjectFormats { get; } = new TElXMLDataObjectFormatList();
		public TElXMLCommitmentTypeIndicationList CommitmentTypeIndications { get; } = new TElXMLCommitmentTypeIndicationList();
		// Data object timestamps are held only (written or read, they raise "unsupported" above).
		TElXMLCustomTimestampList FIndividualDataObjectsTimestamps, FAllDataObjectsTimestamps;
		public TElXMLCustomTimestampList IndividualDataObjectsTimestamps { get { return FIndividualDataObjectsTimestamps ?? (FIndividualDataObjectsTimestamps = __Global.NewTimestampList(FVersion)); } }
		public TElXMLCustomTimestampList AllDataObjectsTimestamps { get { return FAllDataObjectsTimestamps ?? (FAllDataObjectsTimestamps = __Global.NewTimestampList(FVersion)); } }
	}

	/// <summary>SignedProperties (Id): SignedSignatureProperties and, when not empty, SignedDataObjectProperties.</summary>
	public class TElXMLSignedProperties : TElXMLAdESElement
	{
		public TElXMLSignedProperties(short AVersion) : base(AVersion, "SignedProperties")
		{
			ID = "";
			SignedSignatureProperties = new TElXMLSignedSignatureProperties(AVersion);
			SignedDataObjectProperties = new TElXMLSignedDataObjectProperties(AVersion);
		}

		public override bool IsEmpty()
		{
			return SignedSignatureProperties.IsEmpty() && SignedDataObjectProperties.IsEmpty();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			ID = Element["Id"];
			TElXMLDOMElement C = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignedSignatureProperties", FNamespaceURI);
			if (C != null)
				SignedSignatureProperties.LoadFromXML(C);
			C = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignedDataObjectProperties", FNamespaceURI);
			if (C != null)
				SignedDataObjectProperties.LoadFromXML(C);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			if (ID.Length > 0)
				Result.SetAttribute("Id", ID);
			TElXMLCustomFormatter.Push(Formatter, Result);
			TElXMLCustomFormatter.AppendElement(Formatter, Result, SignedSignatureProperties, Document);
			if (!SignedDataObjectProperties.IsEmpty())
				TElXMLCustomFormatter.AppendElement(Formatter, Result, SignedDataObjectProperties, Document);
			TElXMLCustomFormatter.Pop(Formatter);
			return Result;
		}

		public string ID { get; set; }
		public TElXMLSignedSignatureProperties SignedSignatureProperties { get; }
		public TElXMLSignedDataObjectProperties SignedDataObjectProperties { get; }
	}

	/// <summary>UnsignedSignatureProperties: counter signatures are held; their content is not read or written.</summary>
	public class TElXMLUnsignedSignatureProperties : TElXMLAdESElement
	{
		public TElXMLUnsignedSignatureProperties(short AVersion) : base(AVersion, "UnsignedSignatureProperties")
		{
		}

		public override bool IsEmpty()
		{
			return CounterSignatures.Count == 0 && SignatureTimestamps.Count == 0 && RefsOnlyTimestamps.Count == 0 && SigAndRefsTimestamps.Count == 0 &&
				ArchiveTimestamps.Count == 0 && RefsOnlyTimestampsV2.Count == 0 && SigAndRefsTimestampsV2.Count == 0 && ArchiveTimestampsV141.Count == 0 &&
				CompleteCertificateRefs.IsEmpty() && CompleteCertificateRefsV2.IsEmpty() && AttributeCertificateRefs.IsEmpty() && AttributeCertificateRefsV2.IsEmpty() &&
				CompleteRevocationRefs.IsEmpty() && AttributeRevocationRefs.IsEmpty() && CertificateValues.IsEmpty() && AttrAuthoritiesCertValues.IsEmpty() &&
				RevocationValues.IsEmpty() && AttributeRevocationValues.IsEmpty() && TimeStampValidationDataList.Count == 0 && AnyValidationDataList.Count == 0;
		}

		// The properties of the -T/-C/-X/-XL/-A forms are not read: an element holding any raises "unsupported".
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			for (TElXMLDOMNode Node = Element.FirstChild; Node != null; Node = Node.NextSibling)
				if (Node.NodeType == SBXMLCore.TXMLNodeType.ELEMENT_NODE)
					__Global.NotSupported();
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (!IsEmpty())
				__Global.NotSupported();
			return base.SaveToXML(Document, Formatter);
		}

		public TElXMLCounterSignatureList CounterSignatures { get; } = new TElXMLCounterSignatureList();
		TElXMLCustomTimestampList FSignatureTimestamps, FRefsOnlyTimestamps, FSigAndRefsTimestamps, FArchiveTimestamps;
		public TElXMLCustomTimestampList SignatureTimestamps { get { return FSignatureTimestamps ?? (FSignatureTimestamps = __Global.NewTimestampList(FVersion)); } }
		public TElXMLCustomTimestampList RefsOnlyTimestamps { get { return FRefsOnlyTimestamps ?? (FRefsOnlyTimestamps = __Global.NewTimestampList(FVersion)); } }
		public TElXMLCustomTimestampList SigAndRefsTimestamps { get { return FSigAndRefsTimestamps ?? (FSigAndRefsTimestamps = __Global.NewTimestampList(FVersion)); } }
		public TElXMLCustomTimestampList ArchiveTimestamps { get { return FArchiveTimestamps ?? (FArchiveTimestamps = __Global.NewTimestampList(FVersion)); } }
		public TElXMLGenericTimestampList RefsOnlyTimestampsV2 { get; } = new TElXMLGenericTimestampList();
		public TElXMLGenericTimestampList SigAndRefsTimestampsV2 { get; } = new TElXMLGenericTimestampList();
		public TElXMLGenericTimestampList ArchiveTimestampsV141 { get; } = new TElXMLGenericTimestampList();
		TElXMLCompleteCertificateRefs FCompleteCertificateRefs, FAttributeCertificateRefs;
		TElXMLCompleteCertificateRefsV2 FCompleteCertificateRefsV2, FAttributeCertificateRefsV2;
		TElXMLCompleteRevocationRefs FCompleteRevocationRefs, FAttributeRevocationRefs;
		TElXMLCertificateValues FCertificateValues, FAttrAuthoritiesCertValues;
		TElXMLRevocationValues FRevocationValues, FAttributeRevocationValues;
		public TElXMLCompleteCertificateRefs CompleteCertificateRefs { get { return FCompleteCertificateRefs ?? (FCompleteCertificateRefs = new TElXMLCompleteCertificateRefs(FVersion)); } }
		public TElXMLCompleteCertificateRefs AttributeCertificateRefs { get { return FAttributeCertificateRefs ?? (FAttributeCertificateRefs = new TElXMLCompleteCertificateRefs(FVersion, "AttributeCertificateRefs")); } }
		public TElXMLCompleteCertificateRefsV2 CompleteCertificateRefsV2 { get { return FCompleteCertificateRefsV2 ?? (FCompleteCertificateRefsV2 = new TElXMLCompleteCertificateRefsV2(FVersion)); } }
		public TElXMLCompleteCertificateRefsV2 AttributeCertificateRefsV2 { get { return FAttributeCertificateRefsV2 ?? (FAttributeCertificateRefsV2 = new TElXMLCompleteCertificateRefsV2(FVersion, "AttributeCertificateRefsV2")); } }
		public TElXMLCompleteRevocationRefs CompleteRevocationRefs { get { return FCompleteRevocationRefs ?? (FCompleteRevocationRefs = new TElXMLCompleteRevocationRefs(FVersion)); } }
		public TElXMLCompleteRevocationRefs AttributeRevocationRefs { get { return FAttributeRevocationRefs ?? (FAttributeRevocationRefs = new TElXMLCompleteRevocationRefs(FVersion, "AttributeRevocationRefs")); } }
		public TElXMLCertificateValues CertificateValues { get { return FCertificateValues ?? (FCertificateValues = new TElXMLCertificateValues(FVersion)); } }
		public TElXMLCertificateValues AttrAuthoritiesCertValues { get { return FAttrAuthoritiesCertValues ?? (FAttrAuthoritiesCertValues = new TElXMLCertificateValues(FVersion, "AttrAuthoritiesCertValues")); } }
		public TElXMLRevocationValues RevocationValues { get { return FRevocationValues ?? (FRevocationValues = new TElXMLRevocationValues(FVersion)); } }
		public TElXMLRevocationValues AttributeRevocationValues { get { return FAttributeRevocationValues ?? (FAttributeRevocationValues = new TElXMLRevocationValues(FVersion, "AttributeRevocationValues")); } }
		public TElXMLTimeStampValidationDataList TimeStampValidationDataList { get; } = new TElXMLTimeStampValidationDataList();
		public TElXMLAnyValidationDataList AnyValidationDataList { get; } = new TElXMLAnyValidationDataList();
		/// <summary>The form the processor records (BES/EPES here: the later forms' elements are not read).</summary>
		public short XAdESForm { get; set; } = 1;
	}

	public class TElXMLUnsignedProperties : TElXMLAdESElement
	{
		public TElXMLUnsignedProperties(short AVersion) : base(AVersion, "UnsignedProperties")
		{
			ID = "";
			UnsignedSignatureProperties = new TElXMLUnsignedSignatureProperties(AVersion);
		}

		public override bool IsEmpty()
		{
			return UnsignedSignatureProperties.IsEmpty();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			ID = Element["Id"];
			TElXMLDOMElement C = SBXMLSec.__Global.FindChildElementXAdES(Element, "UnsignedSignatureProperties", FNamespaceURI);
			if (C != null)
				UnsignedSignatureProperties.LoadFromXML(C);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			if (ID.Length > 0)
				Result.SetAttribute("Id", ID);
			TElXMLCustomFormatter.AppendElement(Formatter, Result, UnsignedSignatureProperties, Document);
			return Result;
		}

		public string ID { get; set; }
		public TElXMLUnsignedSignatureProperties UnsignedSignatureProperties { get; }
	}

	/// <summary>QualifyingProperties (Target, Id): SignedProperties and, when not empty, UnsignedProperties.</summary>
	public class TElXMLQualifyingProperties : TElXMLAdESElement
	{
		public TElXMLQualifyingProperties(short AVersion) : base(AVersion, "QualifyingProperties")
		{
			ID = Target = "";
			XAdESPrefix = "xades";
			XAdESv141Prefix = "xadesv141";
			SignedProperties = new TElXMLSignedProperties(AVersion);
			UnsignedProperties = new TElXMLUnsignedProperties(AVersion);
		}

		public override bool IsEmpty()
		{
			return SignedProperties.IsEmpty() && UnsignedProperties.IsEmpty();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			ID = Element["Id"];
			Target = Element["Target"];
			if (!string.IsNullOrEmpty(Element.Prefix))
				XAdESPrefix = Element.Prefix;
			TElXMLDOMElement C = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignedProperties", FNamespaceURI);
			if (C != null)
				SignedProperties.LoadFromXML(C);
			C = SBXMLSec.__Global.FindChildElementXAdES(Element, "UnsignedProperties", FNamespaceURI);
			if (C != null)
				UnsignedProperties.LoadFromXML(C);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			Result.SetAttribute("Target", Target);
			if (ID.Length > 0)
				Result.SetAttribute("Id", ID);
			TElXMLCustomFormatter.Push(Formatter, Result);
			TElXMLCustomFormatter.AppendElement(Formatter, Result, SignedProperties, Document);
			if (!UnsignedProperties.IsEmpty())
				TElXMLCustomFormatter.AppendElement(Formatter, Result, UnsignedProperties, Document);
			TElXMLCustomFormatter.Pop(Formatter);
			return Result;
		}

		public string ID { get; set; }
		public string Target { get; set; }
		public string XAdESPrefix { get; set; }
		public string XAdESv141Prefix { get; set; }
		public TElXMLSignedProperties SignedProperties { get; }
		public TElXMLUnsignedProperties UnsignedProperties { get; }
	}
}
