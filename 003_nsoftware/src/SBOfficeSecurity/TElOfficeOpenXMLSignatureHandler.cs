using System;
using System.Collections.Generic;
using SBBaseClasses;
using SBOffice;
using SBOfficeCommon;
using SBOfficePackage;
using SBOfficeXMLCore;
using SBXMLCore;
using SBXMLSec;
using SBXMLSig;

namespace SBOfficeSecurity
{
	/// <summary>
	/// The Office Open XML package signature handler (absent from the first commit), written from its callers (the
	/// signer/verifier engines, TElOfficeOpenXMLPackage's handler registry) on the first-commit base handler: it takes
	/// the digital-signature relationships of Open XML documents; AddDocument signs the main document part and every
	/// part reached through its relationships (with the relationships parts, by relationship type), AddCoreProperties
	/// the core properties part; the Office object (idOfficeObject) comes from the SignatureInfoV1 settings, as the
	/// binary XML handler has it.
	/// </summary>
	public class TElOfficeOpenXMLSignatureHandler : TElOfficeOpenXMLBaseSignatureHandler
	{
		const string SignatureRelType = "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature";
		const string OfficeDocumentRelType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
		const string CorePropertiesRelType = "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties";

		protected internal TElOfficeXMLSignatureInfoV1 FSignatureInfoV1 = new TElOfficeXMLSignatureInfoV1();

		public new class MetaClass : TElOfficeOpenXMLBaseSignatureHandler.MetaClass
		{
			public static new readonly TElOfficeOpenXMLSignatureHandler.MetaClass Instance = new TElOfficeOpenXMLSignatureHandler.MetaClass();

			protected internal MetaClass() : base() { }

			public override Type ActualType() { return typeof(TElOfficeOpenXMLSignatureHandler); }

			public override object @new(TSBComponentBase Owner) { return new TElOfficeOpenXMLSignatureHandler(Owner); }

			public override object @new() { return new TElOfficeOpenXMLSignatureHandler(null); }
		}

		public TElOfficeOpenXMLSignatureHandler(TSBComponentBase Owner) : base(Owner) { }

		public TElOfficeOpenXMLSignatureHandler() : this(null) { }

		public TElOfficeXMLSignatureInfoV1 SignatureInfoV1 { get { return FSignatureInfoV1; } }

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() { return TElOfficeOpenXMLSignatureHandler.MetaClass.Instance; }

		protected internal override TElOfficeCustomSecurityHandler NewInstance() { return new TElOfficeOpenXMLSignatureHandler(null); }

		public override string GetName() { return "Office Open XML Digital Signature"; }

		public override void Reset()
		{
			base.Reset();
			FSignatureInfoV1.Clear();
		}

		protected internal override bool IsSignatureTypeSupported(string RelType, TSBOfficeDocumentFormat DocumentFormat)
		{
			return DocumentFormat == TSBOfficeDocumentFormat.OpenXML && RelType == SignatureRelType;
		}

		protected internal override bool CheckCustomReferences(TElXMLReferenceList Refs)
		{
			return FSignatureInfoV1.CheckReferences(Refs);
		}

		protected internal override void CreateCustomReferences(TElXMLReferenceList Refs)
		{
			FSignatureInfoV1.CreateReferences(Refs, FDigestMethod);
		}

		protected internal override void CreateCustomObjects(TElXMLObjectList Objects, string Target, TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			FSignatureInfoV1.CreateObjects(Objects, Target, Document, Formatter);
		}

		protected internal override void LoadCustomObjects(TElXMLObjectList Objects)
		{
			FSignatureInfoV1.LoadFromObjectList(Objects);
		}

		void CheckModifiable()
		{
			if (IsCalculated)
				throw new EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
		}

		/// <summary>The main document part, the parts its relationships reach (transitively) and the relationships
		/// parts of these (by relationship type); the package relationships by the officeDocument type.</summary>
		public override void AddDocument()
		{
			CheckModifiable();
			TElOfficePackagePart Part = FPackage.GetPackageRelatedPartByType(OfficeDocumentRelType);
			if (Part == null)
				throw new EElOfficeSecurityError(733483, "No package part available");
			AddPartRelationshipSourceType("/", OfficeDocumentRelType);
			AddPartTree(Part, new List<string>());
		}

		void AddPartTree(TElOfficePackagePart Part, List<string> Visited)
		{
			if (Visited.Contains(Part.URI))
				return;
			Visited.Add(Part.URI);
			if (GetSignedPartByURI(Part.URI) == null)
				AddPart(Part);
			for (int i = 0; i < Part.Relationships.Count; i++)
			{
				TElOfficeOpenXMLRelationship R = Part.Relationships[i];
				if (R.RelationshipType.StartsWith("http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/"))
					continue;
				AddPartRelationshipSourceType(Part.URI, R.RelationshipType);
				if (R.TargetMode != TSBOfficeOpenXMLTargetMode.Internal)
					continue;
				TElOfficePackagePart Target = FPackage.GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(Part.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(R.Target)));
				if (Target != null)
					AddPartTree(Target, Visited);
			}
		}

		public override void AddCoreProperties()
		{
			CheckModifiable();
			TElOfficePackagePart Part = FPackage.GetPackageRelatedPartByType(CorePropertiesRelType);
			if (Part != null)
				AddPart(Part);
			AddPartRelationshipSourceType("/", CorePropertiesRelType);
		}

		public override bool IsDocumentSigned()
		{
			TElOfficePackagePart Part = FPackage == null ? null : FPackage.GetPackageRelatedPartByType(OfficeDocumentRelType);
			return Part != null && GetSignedPartByURI(Part.URI) != null;
		}

		public override bool IsCorePropertiesSigned()
		{
			TElOfficePackagePart Part = FPackage == null ? null : FPackage.GetPackageRelatedPartByType(CorePropertiesRelType);
			return Part != null && GetSignedPartByURI(Part.URI) != null;
		}
	}
}
