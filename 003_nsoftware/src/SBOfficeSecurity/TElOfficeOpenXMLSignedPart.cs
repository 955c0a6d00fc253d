using System;
using System.Collections.Generic;
using System.IO;
using SBOfficeCommon;
using SBOfficePackage;
using SBXMLCore;
using SBXMLSec;
using SBXMLTransform;

namespace SBOfficeSecurity
{
	/// <summary>
	/// A package part listed in the Manifest of an Open XML package signature (absent from the first commit), written
	/// from its callers (the first-commit base and XPS signature handlers and the engines): the part's URI and content
	/// type, its digest method and value, the Manifest reference it makes ("URI?ContentType=..."), the digest over the
	/// part's data as the package holds it now, and its validation status.
	/// </summary>
	public class TElOfficeOpenXMLSignedPart : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElOfficeOpenXMLBaseSignatureHandler FHandler;
		protected internal string FURI = "";
		protected internal string FContentType = "";
		protected internal short FDigestMethod = 1;
		protected internal short FCanonicalizationMethod = SBXMLDefs.__Global.xcmNone;
		protected internal byte[] FDigestValue = new byte[0];
		protected internal TSBOfficeOpenXMLPartValidationStatus FValidationStatus = TSBOfficeOpenXMLPartValidationStatus.Unknown;

		public TElOfficeOpenXMLSignedPart(TElOfficeOpenXMLBaseSignatureHandler Handler) : base()
		{
			FHandler = Handler;
		}

		public TElOfficeOpenXMLSignedPart(TElOfficeOpenXMLBaseSignatureHandler Handler, string URI, string ContentType) : this(Handler)
		{
			FURI = URI;
			FContentType = ContentType;
		}

		public string URI { get { return FURI; } }
		public string ContentType { get { return FContentType; } }
		public short DigestMethod { get { return FDigestMethod; } }
		public short CanonicalizationMethod { get { return FCanonicalizationMethod; } }
		public virtual bool IsRelationshipPart { get { return false; } }
		public TSBOfficeOpenXMLPartValidationStatus ValidationStatus { get { return FValidationStatus; } }

		/// <summary>The Manifest reference for this part: its URI with the content type as query, its transforms.</summary>
		protected internal virtual TElXMLReference CreateReference()
		{
			TElXMLReference Ref = new TElXMLReference();
			Ref.URI = SBOfficeXMLCore.__Global.ConvertPartURIToIRI(FURI) + "?ContentType=" + FContentType;
			Ref.DigestMethod = FDigestMethod;
			if (FCanonicalizationMethod != SBXMLDefs.__Global.xcmNone)
				Ref.TransformChain.Add(new TElXMLC14NTransform(FCanonicalizationMethod));
			Ref.DigestValue = SBBufferUtils.__Global.CloneArray(FDigestValue);
			return Ref;
		}

		/// <summary>The part's data as the package holds it; null when the part is absent.</summary>
		protected internal virtual byte[] GetPartData()
		{
			TElOfficePackagePart Part = FHandler.FPackage.GetPart(FURI);
			if (Part == null)
				return null;
			try
			{
				Stream S = Part.GetStream();
				S.Position = 0;
				MemoryStream Data = new MemoryStream();
				S.CopyTo(Data);
				return Data.ToArray();
			}
			finally
			{
				Part.CloseStream();
			}
		}

		/// <summary>The digest of the part's data through the reference's transforms, stored in the reference and here.</summary>
		protected internal void CalculateDigest(TElXMLReference Ref)
		{
			byte[] Data = GetPartData();
			if (Data == null)
				throw new EElOfficeSecurityError(733483, "No package part available");
			Ref.DigestValue = SBXMLSec.__Global.CalculateDigest(Ref.TransformChain.TransformData(Data, SBXMLDefs.__Global.xcmCanon), Ref.DigestMethod);
			FDigestValue = SBBufferUtils.__Global.CloneArray(Ref.DigestValue);
		}

		protected internal virtual void LoadFromReference(TElXMLReference Ref, string URI, string ContentType)
		{
			FURI = URI;
			FContentType = ContentType;
			FDigestMethod = Ref.DigestMethod;
			FDigestValue = SBBufferUtils.__Global.CloneArray(Ref.DigestValue);
			for (int i = 0; i < Ref.TransformChain.Count; i++)
				if (Ref.TransformChain[i] is TElXMLC14NTransform)
					FCanonicalizationMethod = (Ref.TransformChain[i] as TElXMLC14NTransform).CanonicalizationMethod;
		}

		/// <summary>Checks the part against the digest the signature holds for it.</summary>
		public TSBOfficeOpenXMLPartValidationStatus Validate()
		{
			byte[] Signed = FDigestValue;
			byte[] Data = GetPartData();
			if (Data == null)
				FValidationStatus = TSBOfficeOpenXMLPartValidationStatus.PartIsMissing;
			else if (!IsRelationshipPart && SBOfficeXMLCore.__Global.ComparePartURI(FHandler.FPackage.GetPart(FURI).ContentType, FContentType) != 0)
				FValidationStatus = TSBOfficeOpenXMLPartValidationStatus.InvalidContentType;
			else
			{
				TElXMLReference Ref = CreateReference();
				try
				{
					Ref.DigestValue = SBXMLSec.__Global.CalculateDigest(Ref.TransformChain.TransformData(Data, SBXMLDefs.__Global.xcmCanon), Ref.DigestMethod);
					FValidationStatus = SBBufferUtils.__Global.CompareMem(Ref.DigestValue, Signed) ? TSBOfficeOpenXMLPartValidationStatus.Valid : TSBOfficeOpenXMLPartValidationStatus.InvalidDigest;
				}
				finally
				{
					Ref.Free();
				}
			}
			return FValidationStatus;
		}
	}

	/// <summary>
	/// A relationships part in the Manifest (absent from the first commit): signed through the relationship transform,
	/// which keeps the relationships of the source part named by Id (SourceId) or type (SourceType), then C14N.
	/// </summary>
	public class TElOfficeOpenXMLSignedRelationshipPart : TElOfficeOpenXMLSignedPart
	{
		protected internal string FPartURI = "";
		protected internal List<string> FSourceIds = new List<string>();
		protected internal List<string> FSourceTypes = new List<string>();

		public TElOfficeOpenXMLSignedRelationshipPart(TElOfficeOpenXMLBaseSignatureHandler Handler) : base(Handler) { }

		public TElOfficeOpenXMLSignedRelationshipPart(TElOfficeOpenXMLBaseSignatureHandler Handler, string URI, string ContentType, string PartURI) : base(Handler, URI, ContentType)
		{
			FPartURI = PartURI;
		}

		public string PartURI { get { return FPartURI; } }
		public override bool IsRelationshipPart { get { return true; } }
		public int SourceIdCount { get { return FSourceIds.Count; } }
		public int SourceTypeCount { get { return FSourceTypes.Count; } }

		public void AddSourceId(string SourceId)
		{
			if (!FSourceIds.Contains(SourceId))
				FSourceIds.Add(SourceId);
		}

		public void AddSourceType(string SourceType)
		{
			if (!FSourceTypes.Contains(SourceType))
				FSourceTypes.Add(SourceType);
		}

		public bool HasSourceType(string SourceType)
		{
			return FSourceTypes.Contains(SourceType);
		}

		public string get_SourceTypes(int Index)
		{
			return FSourceTypes[Index];
		}

		protected internal override TElXMLReference CreateReference()
		{
			TElXMLReference Ref = new TElXMLReference();
			Ref.URI = SBOfficeXMLCore.__Global.ConvertPartURIToIRI(FURI) + "?ContentType=" + FContentType;
			Ref.DigestMethod = FDigestMethod;
			TElOfficeOpenXMLRelationshipTransform T = new TElOfficeOpenXMLRelationshipTransform();
			T.SourceIds.AddRange(FSourceIds);
			T.SourceTypes.AddRange(FSourceTypes);
			Ref.TransformChain.Add(T);
			Ref.TransformChain.Add(new TElXMLC14NTransform(SBXMLDefs.__Global.xcmCanon));
			Ref.DigestValue = SBBufferUtils.__Global.CloneArray(FDigestValue);
			return Ref;
		}

		/// <summary>The relationships part's data, the package's pending relationship changes written first.</summary>
		protected internal override byte[] GetPartData()
		{
			TElOfficePackage Package = FHandler.FPackage;
			if (!Package.IsReadOnly)
			{
				Package.FlushRelationships();
				Package.FlushPackageRelationships();
			}
			Stream S = Package.GetStream(Package.GetPathFromURI(FURI));
			// A source part without relationships has no relationships part: the transform then selects from an
			// empty set.
			if (S == null)
				return System.Text.Encoding.UTF8.GetBytes("<Relationships xmlns=\"" + SBOfficeXMLCore.TElOfficeOpenXMLRelationships.RelationshipsNamespace + "\"/>");
			try
			{
				S.Position = 0;
				MemoryStream Data = new MemoryStream();
				S.CopyTo(Data);
				return Data.ToArray();
			}
			finally
			{
				Package.CloseStream(S);
			}
		}

		protected internal override void LoadFromReference(TElXMLReference Ref, string URI, string ContentType)
		{
			base.LoadFromReference(Ref, URI, ContentType);
			string Path = SBOfficeXMLCore.__Global.GetPartURIPath(URI);
			string Name = URI.Substring(URI.LastIndexOf('/') + 1);
			FPartURI = (Path.EndsWith("/_rels") ? Path.Substring(0, Path.Length - 6) : Path) + "/" + (Name.EndsWith(".rels") ? Name.Substring(0, Name.Length - 5) : Name);
			for (int i = 0; i < Ref.TransformChain.Count; i++)
				if (Ref.TransformChain[i] is TElOfficeOpenXMLRelationshipTransform)
				{
					FSourceIds.AddRange((Ref.TransformChain[i] as TElOfficeOpenXMLRelationshipTransform).SourceIds);
					FSourceTypes.AddRange((Ref.TransformChain[i] as TElOfficeOpenXMLRelationshipTransform).SourceTypes);
				}
		}
	}

	/// <summary>
	/// The OPC relationship transform (absent from the first commit; named by the signature handler's reference check):
	/// from a relationships part it keeps the Relationship elements named by Id (RelationshipReference SourceId) or
	/// type (RelationshipsGroupReference SourceType), ordered by Id, with TargetMode made explicit.
	/// </summary>
	public class TElOfficeOpenXMLRelationshipTransform : TElXMLTransform
	{
		public const string RelationshipTransformURI = "http://schemas.openxmlformats.org/package/2006/RelationshipTransform";

		public readonly List<string> SourceIds = new List<string>();
		public readonly List<string> SourceTypes = new List<string>();

		public override string GetDefaultTransformAlgorithmURI() { return RelationshipTransformURI; }

		public override TElXMLTransform CreateInstance() { return new TElOfficeOpenXMLRelationshipTransform(); }

		protected internal override TElXMLTransform Clone()
		{
			TElOfficeOpenXMLRelationshipTransform Result = (TElOfficeOpenXMLRelationshipTransform)base.Clone();
			Result.SourceIds.AddRange(SourceIds);
			Result.SourceTypes.AddRange(SourceTypes);
			return Result;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			SourceIds.Clear();
			SourceTypes.Clear();
			for (TElXMLDOMNode N = Element.FirstChild; N != null; N = N.NextSibling)
			{
				TElXMLDOMElement E = N as TElXMLDOMElement;
				if (E == null)
					continue;
				if (E.LocalName == "RelationshipReference")
					SourceIds.Add(E.GetAttribute("SourceId"));
				else if (E.LocalName == "RelationshipsGroupReference")
					SourceTypes.Add(E.GetAttribute("SourceType"));
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			foreach (string Id in SourceIds)
			{
				TElXMLDOMElement E = Document.CreateElementNS(SBOfficeXMLCore.TElOfficeXMLSignatureTime.DigitalSignatureNamespace, "mdssi:RelationshipReference");
				E.SetAttribute("SourceId", Id);
				Result.AppendChild(E);
			}
			foreach (string Type in SourceTypes)
			{
				TElXMLDOMElement E = Document.CreateElementNS(SBOfficeXMLCore.TElOfficeXMLSignatureTime.DigitalSignatureNamespace, "mdssi:RelationshipsGroupReference");
				E.SetAttribute("SourceType", Type);
				Result.AppendChild(E);
			}
			return Result;
		}

		public override short TransformData(byte[] Data)
		{
			TElXMLDOMDocument Doc = new TElXMLDOMDocument();
			Doc.LoadFromStream(new MemoryStream(Data ?? new byte[0]));
			return TransformData(Doc.DocumentElement, null);
		}

		public override short TransformData(TElXMLDOMNode Node, TElXMLDOMNode Reference)
		{
			ClearData();
			SBOfficeXMLCore.TElOfficeOpenXMLRelationships Rels = new SBOfficeXMLCore.TElOfficeOpenXMLRelationships();
			Rels.LoadFromXML(Node as TElXMLDOMElement);
			List<SBOfficeXMLCore.TElOfficeOpenXMLRelationship> Kept = new List<SBOfficeXMLCore.TElOfficeOpenXMLRelationship>();
			for (int i = 0; i < Rels.Count; i++)
				if (SourceIds.Contains(Rels[i].ID) || SourceTypes.Contains(Rels[i].RelationshipType))
					Kept.Add(Rels[i]);
			Kept.Sort((a, b) => string.CompareOrdinal(a.ID, b.ID));
			TElXMLDOMDocument Doc = new TElXMLDOMDocument();
			TElXMLDOMElement Root = Doc.CreateElementNS(SBOfficeXMLCore.TElOfficeOpenXMLRelationships.RelationshipsNamespace, "Relationships");
			Doc.AppendChild(Root);
			foreach (SBOfficeXMLCore.TElOfficeOpenXMLRelationship R in Kept)
			{
				TElXMLDOMElement E = Doc.CreateElementNS(SBOfficeXMLCore.TElOfficeOpenXMLRelationships.RelationshipsNamespace, "Relationship");
				E.SetAttribute("Id", R.ID);
				E.SetAttribute("Target", R.Target);
				E.SetAttribute("TargetMode", R.TargetMode == SBOfficeXMLCore.TSBOfficeOpenXMLTargetMode.External ? "External" : "Internal");
				E.SetAttribute("Type", R.RelationshipType);
				Root.AppendChild(E);
			}
			FTransformedNode = Root;
			FReferenceNode = null;
			return 2;
		}
	}
}
