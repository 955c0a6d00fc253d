// Written from the callers (absent from the first commit): the signature policy id, the production place,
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

		// A timestamp element of a signature's version (1: hash-data infos, 2: includes, 3/4: generic; the v1.4.1 kinds generic in that namespace).
		internal static void LoadTimestamp(short Version, TElXMLCustomTimestampList List, TElXMLDOMElement E)
		{
			TElXMLCustomTimestamp T;
			if (E.NamespaceURI == __Global.XAdES141NamespaceURI)
				T = new TElXMLGenericTimestamp(4, E.LocalName, true);
			else if (Version == 1)
				T = new TElXMLTimestamp(Version, E.LocalName);
			else if (Version == 2)
				T = new TElXMLTimestamp_v1_2_2(Version, E.LocalName);
			else
				T = new TElXMLGenericTimestamp(Version, E.LocalName);
			T.LoadFromXML(E);
			List.FTimestamps.Add(T);
		}

		internal static void Write(TElXMLCustomFormatter Formatter, TElXMLDOMDocument Document, TElXMLDOMElement Parent, string NamespaceURI, string Name, string Value)
		{
			if (string.IsNullOrEmpty(Value))
				return;
			TElXMLDOMElement C = Document.CreateElementNS(NamespaceURI, Name);
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Parent, C, Value, 0);
		}
	}

	/// <summary>SignaturePolicyId: SigPolicyId (Identifier, Description), SigPolicyHash and SigPolicyQualifiers (SPURI, SPUserNotice).</summary>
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
			C = SBXMLSec.__Global.FindChildElementXAdES(Element, "SigPolicyQualifiers", FNamespaceURI);
			for (TElXMLDOMNode Node = C == null ? null : C.FirstChild; Node != null; Node = Node.NextSibling)
				if (Node.NodeType == SBXMLCore.TXMLNodeType.ELEMENT_NODE && Node.LocalName == "SigPolicyQualifier")
				{
					TElXMLSigPolicyQualifier Q = new TElXMLSigPolicyQualifier(FVersion);
					Q.LoadFromXML((TElXMLDOMElement)Node);
					TElXMLDOMElement URI = SBXMLSec.__Global.FindChildElementXAdES((TElXMLDOMElement)Node, "SPURI", FNamespaceURI);
					TElXMLDOMElement Notice = SBXMLSec.__Global.FindChildElementXAdES((TElXMLDOMElement)Node, "SPUserNotice", FNamespaceURI);
					if (URI != null)
					{
						Q.QualifierType = 1;
						Q.SigPolicyURI.URI = SBXMLUtils.__Global.GetTextFromXMLElement(URI).Trim();
					}
					else if (Notice != null)
					{
						Q.QualifierType = 2;
						Q.SigPolicyUserNotice.ExplicitText = XAdESText.Read(Notice, "ExplicitText", FNamespaceURI);
						TElXMLDOMElement Ref = SBXMLSec.__Global.FindChildElementXAdES(Notice, "NoticeRef", FNamespaceURI);
						if (Ref != null)
						{
							Q.SigPolicyUserNotice.NoticeRef.Organization = XAdESText.Read(Ref, "Organization", FNamespaceURI);
							TElXMLDOMElement Numbers = SBXMLSec.__Global.FindChildElementXAdES(Ref, "NoticeNumbers", FNamespaceURI);
							Q.SigPolicyUserNotice.NoticeRef.NoticeNumbers = Numbers == null ? new int[0] : Array.ConvertAll(__Global.ChildTexts(Numbers, FNamespaceURI, "int"), int.Parse);
						}
					}
					FSigPolicyQualifiers.Add(Q);
				}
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
			if (FSigPolicyQualifiers.Count > 0)
				TElXMLCustomFormatter.AppendElement(Formatter, Result, SaveQualifiers(Document, Formatter));
			TElXMLCustomFormatter.Pop(Formatter);
			return Result;
		}

		// SigPolicyQualifiers: SPURI (type 1), SPUserNotice (type 2: NoticeRef with Organization and NoticeNumbers, ExplicitText),
		// any other qualifier as loaded.
		TElXMLDOMElement SaveQualifiers(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = Document.CreateElementNS(FNamespaceURI, "SigPolicyQualifiers");
			for (int i = 0; i < FSigPolicyQualifiers.Count; i++)
			{
				TElXMLSigPolicyQualifier Q = FSigPolicyQualifiers[i] as TElXMLSigPolicyQualifier;
				if (Q == null || (Q.QualifierType != 1 && Q.QualifierType != 2))
				{
					TElXMLCustomFormatter.AppendElement(Formatter, Result, FSigPolicyQualifiers[i], Document);
					continue;
				}
				TElXMLDOMElement E = Document.CreateElementNS(FNamespaceURI, "SigPolicyQualifier");
				if (Q.QualifierType == 1)
					XAdESText.Write(Formatter, Document, E, FNamespaceURI, "SPURI", Q.SigPolicyURI.URI);
				else
				{
					TElXMLDOMElement Notice = Document.CreateElementNS(FNamespaceURI, "SPUserNotice");
					TElXMLSigPolicyUserNotice N = Q.SigPolicyUserNotice;
					if (!string.IsNullOrEmpty(N.NoticeRef.Organization) || (N.NoticeRef.NoticeNumbers != null && N.NoticeRef.NoticeNumbers.Length > 0))
					{
						TElXMLDOMElement Ref = Document.CreateElementNS(FNamespaceURI, "NoticeRef");
						TElXMLCustomFormatter.AppendElementWithText(Formatter, Ref, Document.CreateElementNS(FNamespaceURI, "Organization"), N.NoticeRef.Organization ?? "", 0);
						TElXMLDOMElement Numbers = Document.CreateElementNS(FNamespaceURI, "NoticeNumbers");
						foreach (int Number in N.NoticeRef.NoticeNumbers ?? new int[0])
							XAdESText.Write(Formatter, Document, Numbers, FNamespaceURI, "int", Number.ToString());
						TElXMLCustomFormatter.AppendElement(Formatter, Ref, Numbers);
						TElXMLCustomFormatter.AppendElement(Formatter, Notice, Ref);
					}
					XAdESText.Write(Formatter, Document, Notice, FNamespaceURI, "ExplicitText", N.ExplicitText);
					TElXMLCustomFormatter.AppendElement(Formatter, E, Notice);
				}
				TElXMLCustomFormatter.AppendElement(Formatter, Result, E);
			}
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

	/// <summary>SignedDataObjectProperties: data object formats, commitment type indications and data object timestamps.</summary>
	public class TElXMLSignedDataObjectProperties : TElXMLAdESElement
	{
		public TElXMLSignedDataObjectProperties(short AVersion) : base(AVersion, "SignedDataObjectProperties")
		{
			ID = "";
		}

		public override bool IsEmpty()
		{
			return DataObjectFormats.Count == 0 && CommitmentTypeIndications.Count == 0 && AllDataObjectsTimestamps.Count == 0 && IndividualDataObjectsTimestamps.Count == 0;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			DataObjectFormats.Clear();
			CommitmentTypeIndications.Clear();
			IndividualDataObjectsTimestamps.Clear();
			AllDataObjectsTimestamps.Clear();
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
				else if (Node.LocalName == "CommitmentTypeIndication")
				{
					TElXMLCommitmentTypeIndication C = new TElXMLCommitmentTypeIndication(FVersion);
					C.LoadFromXML((TElXMLDOMElement)Node);
					CommitmentTypeIndications.Add(C);
				}
				else if (Node.LocalName == "AllDataObjectsTimeStamp")
					XAdESText.LoadTimestamp(FVersion, AllDataObjectsTimestamps, (TElXMLDOMElement)Node);
				else if (Node.LocalName == "IndividualDataObjectsTimeStamp")
					XAdESText.LoadTimestamp(FVersion, IndividualDataObjectsTimestamps, (TElXMLDOMElement)Node);
				else
					__Global.NotSupported();
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			if (ID.Length > 0)
				Result.SetAttribute("Id", ID);
			TElXMLCustomFormatter.Push(Formatter, Result);
			for (int i = 0; i < DataObjectFormats.Count; i++)
				TElXMLCustomFormatter.AppendElement(Formatter, Result, DataObjectFormats[i], Document);
			for (int i = 0; i < CommitmentTypeIndications.Count; i++)
				TElXMLCustomFormatter.AppendElement(Formatter, Result, CommitmentTypeIndications[i], Document);
			foreach (TElXMLCustomTimestampList L in new TElXMLCustomTimestampList[] { AllDataObjectsTimestamps, IndividualDataObjectsTimestamps })
				for (int i = 0; i < L.Count; i++)
					TElXMLCustomFormatter.AppendElement(Formatter, Result, L[i], Document);
			TElXMLCustomFormatter.Pop(Formatter);
			return Result;
		}

		public string ID { get; set; }
		public TElXMLDataObjectFormatList DataObjectFormats { get; } = new TElXMLDataObjectFormatList();
		public TElXMLCommitmentTypeIndicationList CommitmentTypeIndications { get; } = new TElXMLCommitmentTypeIndicationList();
		// Data object timestamps (the signer's processor writes them into the element; read back here).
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

	/// <summary>UnsignedSignatureProperties: the timestamps (signature, refs-only, sig-and-refs, archive, their V2/v1.4.1
	/// kinds), the -C/-X-L references and values and the v1.4.1 validation data, each read and written by its element class;
	/// the form is the highest one the elements present reach. Counter signatures are read (their ds:Signature element); a
	/// whole element holding them is not written (the processor writes them into the document).</summary>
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

		public override void Clear()
		{
			base.Clear();
			foreach (TElXMLCustomTimestampList L in new TElXMLCustomTimestampList[] { FSignatureTimestamps, FRefsOnlyTimestamps, FSigAndRefsTimestamps, FArchiveTimestamps, RefsOnlyTimestampsV2, SigAndRefsTimestampsV2, ArchiveTimestampsV141 })
				if (L != null)
					L.Clear();
			foreach (TElXMLAdESElement E in new TElXMLAdESElement[] { FCompleteCertificateRefs, FAttributeCertificateRefs, FCompleteCertificateRefsV2, FAttributeCertificateRefsV2, FCompleteRevocationRefs, FAttributeRevocationRefs, FCertificateValues, FAttrAuthoritiesCertValues, FRevocationValues, FAttributeRevocationValues })
				if (E != null)
					E.Clear();
			TimeStampValidationDataList.Clear();
			AnyValidationDataList.Clear();
			CounterSignatures.Clear();
			XAdESForm = 1;
		}

		void LoadTimestamp(TElXMLCustomTimestampList List, TElXMLDOMElement E)
		{
			XAdESText.LoadTimestamp(FVersion, List, E);
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			short Form = FVersion == 1 ? (short)1 : (short)3;
			for (TElXMLDOMNode Node = Element.FirstChild; Node != null; Node = Node.NextSibling)
			{
				if (Node.NodeType != SBXMLCore.TXMLNodeType.ELEMENT_NODE)
					continue;
				TElXMLDOMElement E = (TElXMLDOMElement)Node;
				bool V141 = E.NamespaceURI == __Global.XAdES141NamespaceURI;
				short F = 0;
				switch (E.LocalName)
				{
					case "CounterSignature":
						TElXMLCounterSignature S = new TElXMLCounterSignature(FVersion);
						S.LoadFromXML(E);
						CounterSignatures.Add(S);
						break;
					case "SignatureTimeStamp": LoadTimestamp(SignatureTimestamps, E); F = 4; break;
					case "CompleteCertificateRefs": CompleteCertificateRefs.LoadFromXML(E); F = 5; break;
					case "CompleteCertificateRefsV2": CompleteCertificateRefsV2.LoadFromXML(E); F = 5; break;
					case "CompleteRevocationRefs": CompleteRevocationRefs.LoadFromXML(E); F = 5; break;
					case "AttributeCertificateRefs": AttributeCertificateRefs.LoadFromXML(E); F = 5; break;
					case "AttributeCertificateRefsV2": AttributeCertificateRefsV2.LoadFromXML(E); F = 5; break;
					case "AttributeRevocationRefs": AttributeRevocationRefs.LoadFromXML(E); F = 5; break;
					case "RefsOnlyTimeStamp": LoadTimestamp(RefsOnlyTimestamps, E); F = 6; break;
					case "SigAndRefsTimeStamp": LoadTimestamp(SigAndRefsTimestamps, E); F = 6; break;
					case "RefsOnlyTimeStampV2": LoadTimestamp(RefsOnlyTimestampsV2, E); F = 6; break;
					case "SigAndRefsTimeStampV2": LoadTimestamp(SigAndRefsTimestampsV2, E); F = 6; break;
					case "CertificateValues": CertificateValues.LoadFromXML(E); F = 7; break;
					case "RevocationValues": RevocationValues.LoadFromXML(E); F = 7; break;
					case "AttrAuthoritiesCertValues": AttrAuthoritiesCertValues.LoadFromXML(E); F = 7; break;
					case "AttributeRevocationValues": AttributeRevocationValues.LoadFromXML(E); F = 7; break;
					case "ArchiveTimeStamp": LoadTimestamp(V141 ? ArchiveTimestampsV141 : ArchiveTimestamps, E); F = 8; break;
					case "TimeStampValidationData":
						TElXMLTimeStampValidationData V = new TElXMLTimeStampValidationData(4);
						V.LoadFromXML(E);
						TimeStampValidationDataList.Add(V);
						break;
					case "AnyValidationData":
						TElXMLAnyValidationData A = new TElXMLAnyValidationData(4);
						A.LoadFromXML(E);
						AnyValidationDataList.Add(A);
						break;
					default: __Global.NotSupported(); break;
				}
				if (F > Form)
					Form = F;
			}
			XAdESForm = Form;
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (CounterSignatures.Count > 0)
				__Global.NotSupported();
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			TElXMLCustomFormatter.Push(Formatter, Result);
			foreach (object P in new object[] { FSignatureTimestamps, FCompleteCertificateRefs, FCompleteCertificateRefsV2, FCompleteRevocationRefs, FAttributeCertificateRefs,
				FAttributeCertificateRefsV2, FAttributeRevocationRefs, FSigAndRefsTimestamps, SigAndRefsTimestampsV2, FRefsOnlyTimestamps, RefsOnlyTimestampsV2,
				FCertificateValues, FRevocationValues, FAttrAuthoritiesCertValues, FAttributeRevocationValues, FArchiveTimestamps, ArchiveTimestampsV141 })
			{
				if (P is TElXMLCustomTimestampList)
				{
					for (int i = 0; i < ((TElXMLCustomTimestampList)P).Count; i++)
						TElXMLCustomFormatter.AppendElement(Formatter, Result, ((TElXMLCustomTimestampList)P)[i], Document);
				}
				else if (P != null && !((TElXMLAdESElement)P).IsEmpty())
					TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLAdESElement)P, Document);
			}
			for (int i = 0; i < TimeStampValidationDataList.Count; i++)
				TElXMLCustomFormatter.AppendElement(Formatter, Result, TimeStampValidationDataList[i], Document);
			for (int i = 0; i < AnyValidationDataList.Count; i++)
				TElXMLCustomFormatter.AppendElement(Formatter, Result, AnyValidationDataList[i], Document);
			TElXMLCustomFormatter.Pop(Formatter);
			return Result;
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
		/// <summary>The form the loaded elements reach (1 basic, 3 EPES, 4 T, 5 C, 6 X, 7 X-L, 8 A), which the processor and verifier read.</summary>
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
