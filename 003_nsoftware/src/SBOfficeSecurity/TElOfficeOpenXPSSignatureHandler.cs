/*
 * Builds and checks XML digital signatures over an Open XPS package. CollectXPSDocumentParts
 * follows the package's relationships to the fixed document sequence, then to each fixed document
 * (CollectFixedDocumentParts) and each fixed page (CollectFixedPageParts). Along the way it
 * gathers the part URIs to sign, plus descriptors for the relationship parts and the relationship
 * types they must cover. AddDocument moves what is collected into FSignedParts, while
 * IsDocumentSigned collects it again and compares it with what is already signed. The handler must
 * be attached to a package (FPackage) first, and the Add methods must run before the signature is
 * calculated.
 */
namespace SBOfficeSecurity
{
using SBOfficeCommon;
using System;
using SBOffice;
using SBOfficePackage;
using System.IO;
using SBXMLSec;
using SBXMLSig;
using SBXMLCore;
using SBCustomCertStorage;
using SBOfficeXMLCore;
using SBUtils;
using SBBaseClasses;
using SBRDN;
using SBX509;
using SBPDFCore;
using SBTSPCommon;
using SBLists;
using SBPKCS7;
using SBStrUtils;
using SBBufferUtils;
using SBStringList;

/*
Open XPS part signature handler
*/
public class TElOfficeOpenXPSSignatureHandler : TElOfficeOpenXMLBaseSignatureHandler
{
    
    /// <summary>
    /// Metaclass declaration for TElOfficeOpenXPSSignatureHandler.
    /// </summary>
    new public class MetaClass: TElOfficeOpenXMLBaseSignatureHandler.MetaClass
    {
        
        /// <summary>
        /// The metaclass instance for the class.
        /// </summary>
        public static readonly TElOfficeOpenXPSSignatureHandler.MetaClass Instance;
        
        protected internal MetaClass() : base()
        {
        }
        
        /// <summary>
        /// Creates the shared Instance once, before any static use of the metaclass.
        /// </summary>
        static MetaClass()
        {
            Instance = new TElOfficeOpenXPSSignatureHandler.MetaClass();
        }
        
        /// <summary>
        /// Returns the actual type of the class for this metaclass.
        /// </summary>
        public override System.Type ActualType()
        {
            System.Type result;
            result = typeof(TElOfficeOpenXPSSignatureHandler);
            return result;
        }
        
        /// <summary>
        /// Constructs a new instance of the class for this metaclass.
        /// </summary>
        /// <param name="Owner">TSBComponentBase instance containing the class instance.</param>
         public override Object @new(TSBComponentBase Owner)
        {
            Object result;
            // The Owner is passed on to the handler's owner-taking constructor.
            result = new TElOfficeOpenXPSSignatureHandler(Owner);
            return result;
        }
        
        /// <summary>
        /// Constructs a new instance of the class for this metaclass.
        /// </summary>
         public override Object @new()
        {
            Object result;
            // Goes through the parameterless constructor, which passes a null owner.
            result = new TElOfficeOpenXPSSignatureHandler();
            return result;
        }
    }
    
	// ========================================

	internal void CollectXPSDocumentParts(TElStringList Parts, ArrayList RelParts)
    {
	    TElOfficePackagePart documentPart;
	    TElOfficePackagePart part;
	    TElOfficeOpenXMLSignedRelationshipPart relpart;
	    System.IO.Stream stream;
		TElXMLDOMDocument xdoc;
		TElOfficeXMLFixedDocumentSequence fds;
		String targetPartURI;
		targetPartURI = null;
	    // Every lookup below reads FPackage, so an unattached handler fails here before anything
	    // is collected.
	    if (FPackage == null)
            throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
	    // A thumbnail hung off the package root is signed as an ordinary part when present.
	    part = FPackage.GetPackageRelatedPartByType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
	    if (part != null)
			Parts.Add(part.URI);
	    // Describes the root relationship part "/_rels/.rels" with source "/". Only relationships
	    // of the listed source types are covered, so other root relationships stay outside the
	    // signature.
	    relpart = new TElOfficeOpenXMLSignedRelationshipPart(null, "/_rels/.rels", "application/vnd.openxmlformats-package.relationships+xml", "/");
		// Relationship descriptors digest with the handler's own method, so every reference in the
		// signature uses the same algorithm.
		relpart.FDigestMethod = FDigestMethod;
	    relpart.AddSourceType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
	    relpart.AddSourceType("http://schemas.microsoft.com/xps/2005/06/fixedrepresentation");
		RelParts.Add(relpart);
	    documentPart = FPackage.GetPackageRelatedPartByType("http://schemas.microsoft.com/xps/2005/06/fixedrepresentation");
		// A package with no fixed representation relationship yields only the root thumbnail and
		// the root relationship descriptor already added.
		if (documentPart == null)
			return;
		Parts.Add(documentPart.URI);
	    part = FPackage.GetRelatedPartByType(documentPart, "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
	    // IndexOf keeps the URI list free of duplicates, because a part can be reached by more
	    // than one route.
	    if (part != null && Parts.IndexOf(part.URI) < 0)
			Parts.Add(part.URI);
	    // The sequence's own relationship part is covered only for thumbnail relationships.
	    relpart = new TElOfficeOpenXMLSignedRelationshipPart(null, SBOfficeXMLCore.__Global.GetRelationshipURI(documentPart.URI), "application/vnd.openxmlformats-package.relationships+xml", documentPart.URI);
	    relpart.FDigestMethod = FDigestMethod;
	    relpart.AddSourceType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
		RelParts.Add(relpart);
	    stream = documentPart.GetStream();
		try
		{
			// The stream is rewound because the part's stream may have been read before.
			stream.Position = 0;
			xdoc = new TElXMLDOMDocument();
			try
			{
				fds = new TElOfficeXMLFixedDocumentSequence();
				try
				{
					// Collect all fixed documents relatively to the fixed document sequence part
					xdoc.LoadFromStream(stream);
					// The DOM's root element is parsed into a list of fixed document references,
					// which fds[idx] returns one by one.
					fds.LoadFromXML(xdoc.DocumentElement);
					for (var idx = 0; idx < fds.Count; idx++)
					{
						// Each reference is converted from IRI to URI form, then resolved against
						// the folder of the sequence part, which turns relative references into
						// package part URIs.
						targetPartURI = SBOfficeXMLCore.__Global.ResolveRelativePartURI(
							SBOfficeXMLCore.__Global.GetPartURIPath(documentPart.URI),
							SBOfficeXMLCore.__Global.ConvertPartIRIToURI(fds[idx])
						);
						CollectFixedDocumentParts(targetPartURI, Parts, RelParts);
					}
				}
				finally
				{
					// Objects are freed in reverse order of creation, and each finally runs even
					// if parsing throws.
					object fdsObj = fds;
					SBUtils.__Global.FreeAndNil(ref fdsObj);
					fds = fdsObj as TElOfficeXMLFixedDocumentSequence;
				}
			}
			finally
			{
				object xdocObj = xdoc;
				SBUtils.__Global.FreeAndNil(ref xdocObj);
				xdoc = xdocObj as TElXMLDOMDocument;
			}
		}
		finally
		{
			// The part's stream is closed whether or not parsing succeeded, and the last resolved
			// URI string is released.
			documentPart.CloseStream();
		    SBUtils.__Global.ReleaseString(ref targetPartURI);
        }
    }
	
	// ========================================

	internal TElOfficeOpenXPSSignatureDefinition GetSignatureDefinition()
	{
		// Returns null when no view is attached or the attached view is not an XPS signature
		// definition.
		return FSignatureView as TElOfficeOpenXPSSignatureDefinition;
	}

	// ========================================

    protected internal override bool CheckCustomReferences(TElXMLReferenceList Refs)
    {
		// The XPS handler adds no references of its own, so it accepts any reference list
		// unchanged.
		bool result;
        result = true;
		return result;
    }
	
    /// <summary>
    /// No custom objects, references or loaded objects exist for XPS signatures, so these overrides
    /// do nothing.
    /// </summary>
    protected internal override void CreateCustomObjects(TElXMLObjectList Objects, String Target, TElXMLDOMDocument Document,
		TElXMLCustomFormatter Formatter)
	{
	}
	
    protected internal override void CreateCustomReferences(TElXMLReferenceList Refs)
    {
    }

    protected internal override void LoadCustomObjects(TElXMLObjectList Objects)
	{
	}

    protected internal override void AttachToSignatureView(TElOfficeOpenXMLSignatureView ASignatureView)
    {
		// Only XPS signature definitions are handled here; any other view goes to the base class.
		if (ASignatureView is TElOfficeOpenXPSSignatureDefinition)
		{
			// The spot ID becomes the signature's Id after encoding to a valid XML name.
			// IsAttachedToSignatureView decodes it again for comparison.
			FSignatureId = SBOfficeXMLCore.__Global.EncodeXMLNameSimple((ASignatureView as TElOfficeOpenXPSSignatureDefinition).SpotID);
			try
			{
				Guid signatureID = (ASignatureView as TElOfficeOpenXPSSignatureDefinition).SpotIDGUID;
				// The signature part name comes from the spot's GUID bytes turned to a string,
				// lowercased, with ".sig" added.
				FSignaturePartName = SBStrUtils.__Global.StringToLowerInvariant(SBBufferUtils.__Global.BinaryToString(signatureID.ToByteArray())) + ".sig";
			}
			catch (Exception E)
			{
				// DefaultExceptionHandler decides whether the failure propagates. If it does not,
				// the part name is left empty and attaching still goes ahead.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;
				FSignaturePartName = "";
			}
			FSignatureView = ASignatureView;
		}
		else
			base.AttachToSignatureView(ASignatureView);
    }
    
    protected internal override void DetachFromSignatureView(TElOfficeOpenXMLSignatureView ASignatureView)
    {
		if (ASignatureView is TElOfficeOpenXPSSignatureDefinition)
		{
			// Detaching restores the default signature Id and drops the view. FSignaturePartName
			// is left as it was.
			FSignatureId = "idSignature1";
			FSignatureView = null;
		}
		else
			base.DetachFromSignatureView(ASignatureView);
    }
    
    protected internal override bool IsAttachedToSignatureView(TElOfficeOpenXMLSignatureView ASignatureView)
    {
		// Attachment is judged by matching the decoded FSignatureId against the definition's
		// SpotID, not by comparing object identity with FSignatureView.
		return (ASignatureView is TElOfficeOpenXPSSignatureDefinition) &&
		       SBOfficeXMLCore.__Global.DecodeXMLName(FSignatureId) == (ASignatureView as TElOfficeOpenXPSSignatureDefinition).SpotID;
    }
    
    protected internal override bool IsSignatureTypeSupported(String RelType, TSBOfficeDocumentFormat DocumentFormat)
    {
		// Both the relationship type and the document format must match; a signature relationship
		// in any non-XPS format is rejected.
		return DocumentFormat == TSBOfficeDocumentFormat.OpenXPS && RelType == "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature";
    }
    
    protected internal override TElOfficeCustomSecurityHandler NewInstance()
    {
        TElOfficeCustomSecurityHandler result;
        // The new handler has no owner and none of this instance's state.
        result = new TElOfficeOpenXPSSignatureHandler();
        return result;
    }

    public TElOfficeOpenXPSSignatureHandler(TSBComponentBase Owner) : base(Owner)
    {
        // Certificates are embedded in a separate certificate part by default for XPS signatures.
        FEmbedCertificateDefault = TSBOfficeOpenXMLEmbedCertificate.InCertificatePart;
    }
	
	public TElOfficeOpenXPSSignatureHandler() : this(null)
	{
	}

    // ========================================

    public override string GetName()
    {
        string result;
        result = "Open XPS Digital Signature";
        return result;
    }

    public override void AddCoreProperties()
    {
        // Once the signature is calculated, the signed part set is frozen.
        if (IsCalculated)
            throw new EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
        if (FPackage == null)
            throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
        // Standard part : add part
        TElOfficePackagePart part = FPackage.GetPackageRelatedPartByType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties");
        // A missing core properties part is not an error; only the relationship coverage below is
        // still added.
        if (part != null)
			AddPart(part);
        // Package relationship : add relationship source type
        AddPartRelationshipSourceType("/", "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties");
    }

    public override void AddDocument()
    {
		if (IsCalculated)
            throw new EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
        if (FPackage == null)
            throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
		var targetParts = new TElStringList();
		var targetRelParts = new ArrayList();
        try
        {
			// Collection runs on local lists first, so the handler's state is untouched when it
			// throws.
			CollectXPSDocumentParts(targetParts, targetRelParts);
			int i;
			// AddPart is called with each collected URI in the order collected: root thumbnail,
			// sequence, then documents and pages.
			for (i = 0; i < targetParts.Count; i++)
				AddPart(targetParts[i]);
			for (i = 0; i < targetRelParts.Count; i++)
			{
				(targetRelParts[i] as TElOfficeOpenXMLSignedRelationshipPart).FHandler = this;
				FSignedParts.Add(targetRelParts[i]);
			}
			// Clearing the list after transfer keeps the finally block from freeing descriptors
			// that FSignedParts now holds. When collection throws, the finally frees the
			// descriptors built so far.
			targetRelParts.Clear();
		}
		finally
		{
			for (int i = 0; i < targetRelParts.Count; i++)
			{
				(targetRelParts[i] as TElOfficeOpenXMLSignedRelationshipPart).Free();
				targetRelParts[i] = null;
			}
			object relPartsObj = targetRelParts;
			SBUtils.__Global.FreeAndNil(ref relPartsObj);
			targetRelParts = relPartsObj as ArrayList;
			object partsObj = targetParts;
			SBUtils.__Global.FreeAndNil(ref partsObj);
			targetParts = partsObj as TElStringList;
		}
    }
    
    public void AddSignatureOrigin()
    {
		if (IsCalculated)
			throw new EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
	    if (FPackage == null)
			throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
	    // The origin part is needed because its relationship part is what gets covered.
	    if (FOriginPart == null)
		    throw new EElOfficeSecurityError(733231, "Digital Signature Origin part not found");
		// The origin part's relationship part is marked to cover signature relationships, which
		// ties each signature part into the signed set.
		AddPartRelationshipSourceType(FOriginPart.URI, "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature");
	}
	
	// ========================================

	public override bool IsCorePropertiesSigned()
	{
		bool result;
	    TElOfficeOpenXMLSignedRelationshipPart pkg_rels;
	    TElOfficePackagePart core_props;
	    if (FPackage == null)
		    throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
	    // Check that the package relationships are signed
	    pkg_rels = GetSignedRelationshipPartByPartURI("/");
	    if (pkg_rels != null)
	    {
		    result = pkg_rels.HasSourceType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties");
		    if (!result)
			    return result;
		    core_props = FPackage.GetPackageRelatedPartByType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties");
		    // If no core properties part exists, the result stays true from the source type check
		    // alone.
		    if (core_props != null)
			    result = IsPartSigned(core_props);
	    }
		else
			result = false;
		return result;
	}

	public override bool IsDocumentSigned()
	{
		bool result;
	    if (FPackage == null)
		    throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
		var toplevel_rel_parts = new TElStringList();
		var rel_parts = new ArrayList();
		try
		{
			// Collect all XPS document parts and create the relationship parts
			CollectXPSDocumentParts(toplevel_rel_parts, rel_parts);
			// Compare the collected toplevel relationship parts with the signed ones
			for (var i = 0; i < toplevel_rel_parts.Count; i++)
			{
				// A collected part missing from the signed list fails only when it is absent from
				// the package or its content type is outside IsContentTypeSignable's list.
				if (GetSignedPartByURI(toplevel_rel_parts[i]) != null)
					continue;
				var pp = FPackage.GetPart(toplevel_rel_parts[i]);
				if (pp == null || !IsContentTypeSignable(pp.ContentType))
				{
					result = false;
					return result;
				}
			}
			for (var i = 0; i < FSignedParts.Count; i++)
			{
				// Every signed part that is not a relationship part and was not collected must
				// exist in the package and have one of the listed content types.
				var sp = FSignedParts[i] as TElOfficeOpenXMLSignedPart;
				if (!sp.IsRelationshipPart && toplevel_rel_parts.IndexOf(sp.URI) < 0)
				{
					var pp = FPackage.GetPart(sp.URI);
					if (pp == null || !IsContentTypeSignable(pp.ContentType))
					{
						result = false;
						return result;
					}
				}
			}
			// Compare the collected relationship parts with the signed ones
			for (var i = 0; i < rel_parts.Count; i++)
			{
				var sp = GetSignedPartByURI((rel_parts[i] as TElOfficeOpenXMLSignedRelationshipPart).URI);
				// Each collected relationship descriptor needs a signed relationship part at the
				// same URI.
				if (sp == null || !sp.IsRelationshipPart)
				{
					result = false;
					return result;
				}
				var crp = rel_parts[i] as TElOfficeOpenXMLSignedRelationshipPart;
				var rp = sp as TElOfficeOpenXMLSignedRelationshipPart;
				// That signed part must cover every source type collected. For example, a page
				// relationship descriptor collects thumbnail, storyfragments and
				// required-resource; a signed one holding only the first two makes the result
				// false.
				for (var j = 0; j < crp.SourceTypeCount; j++)
				{
					if (rp.FSourceTypes.IndexOf(crp.get_SourceTypes(j)) < 0)
					{
                        result = false;
                        return result;
                    }
				}
			}
			result = true;
		}
		finally
		{
			// Descriptors here were never handed to FSignedParts, so every one of them is freed,
			// including after an early return.
			for (var i = 0; i < rel_parts.Count; i++)
			{
				(rel_parts[i] as TElOfficeOpenXMLSignedRelationshipPart).Free();
				rel_parts[i] = null;
			}
			object relPartsObj = rel_parts;
			SBUtils.__Global.FreeAndNil(ref relPartsObj);
			rel_parts = relPartsObj as ArrayList;
			object partsObj = toplevel_rel_parts;
			SBUtils.__Global.FreeAndNil(ref partsObj);
			toplevel_rel_parts = partsObj as TElStringList;
		}
		return result;
    }

	public bool IsSignatureOriginSigned()
	{
		bool result;
	    TElOfficeOpenXMLSignedRelationshipPart sorigin_part;
	    if (FPackage == null)
		    throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
	    if (FOriginPart == null)
		    throw new EElOfficeSecurityError(733231, "Digital Signature Origin part not found");
	    // The check looks at the origin part's relationship part and requires it to cover
	    // signature relationships, mirroring AddSignatureOrigin.
	    sorigin_part = GetSignedRelationshipPartByPartURI(FOriginPart.URI);
	    if (sorigin_part != null)
		    result = sorigin_part.HasSourceType("http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature");
	    else
		    result = false;
		return result;
	}

    public TElOfficeOpenXPSSignatureDefinition SignatureDefinition
    {
        get
        {
			// Null unless an XPS signature definition is attached.
			return GetSignatureDefinition();
        }
    }
    
    public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
    {
		return TElOfficeOpenXPSSignatureHandler.MetaClass.Instance;
	}

	// ========================================

	internal void CollectFixedPageParts(String URI, TElStringList Parts, ArrayList RelParts)
	{
		// A page reference with no part in the package is skipped silently.
		TElOfficePackagePart part = FPackage.GetPart(URI);
		if (part == null)
			return;
		if (Parts.IndexOf(URI) < 0)
			Parts.Add(URI);
	    TElOfficeOpenXMLSignedRelationshipPart relpart = null;
		for (int i = 0; i < RelParts.Count; i++)
		{
			// Reuses an entry in RelParts whose URI compares equal to URI. Otherwise a descriptor
			// for the page's relationship part is created and added below.
			if (SBOfficeXMLCore.__Global.ComparePartURI((RelParts[i] as TElOfficeOpenXMLSignedRelationshipPart).URI, URI) == 0) {
				relpart = RelParts[i] as TElOfficeOpenXMLSignedRelationshipPart;
				break;
			}
	    }
	    if (relpart == null) 
		{
			relpart = new TElOfficeOpenXMLSignedRelationshipPart(null,
				SBOfficeXMLCore.__Global.GetRelationshipURI(part.URI), "application/vnd.openxmlformats-package.relationships+xml", part.URI);
		    relpart.FDigestMethod = FDigestMethod;
		    RelParts.Add(relpart);
	    }
	    // Page relationships are covered for thumbnails, story fragments and required resources;
	    // AddSourceType is called on reused and new descriptors alike.
	    relpart.AddSourceType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
	    relpart.AddSourceType("http://schemas.microsoft.com/xps/2005/06/storyfragments");
	    relpart.AddSourceType("http://schemas.microsoft.com/xps/2005/06/required-resource");
	    TElOfficePackagePart thumb_part = FPackage.GetRelatedPartByType(part, "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
	    if (thumb_part != null && Parts.IndexOf(thumb_part.URI) < 0)
			Parts.Add(thumb_part.URI);
	    String target_URI = null;
	    for (int i = 0; i < part.Relationships.Count; i++)
	    {
		    // Only required-resource and storyfragments targets are added as parts. Resources
		    // shared by several pages, such as fonts or images, are listed once through the
		    // IndexOf check.
		    if (part.Relationships[i].RelationshipType == "http://schemas.microsoft.com/xps/2005/06/required-resource" ||
				part.Relationships[i].RelationshipType == "http://schemas.microsoft.com/xps/2005/06/storyfragments")
		    {
				target_URI = SBOfficeXMLCore.__Global.ResolveRelativePartURI(
					SBOfficeXMLCore.__Global.GetPartURIPath(part.URI),
					SBOfficeXMLCore.__Global.ConvertPartIRIToURI(part.Relationships[i].Target)
				);
				// Relationship targets that do not exist in the package are ignored.
				if (FPackage.GetPart(target_URI) != null && Parts.IndexOf(target_URI) < 0)
					Parts.Add(target_URI);
		    }
	    }
	    SBUtils.__Global.ReleaseString(ref target_URI);
    }

	// ========================================

	internal void CollectFixedDocumentParts(String URI, TElStringList Parts, ArrayList RelParts)
	{
		// A fixed document reference with no matching part is skipped, and so are its pages.
		TElOfficePackagePart part = FPackage.GetPart(URI);
		if (part == null)
			return;
		if (Parts.IndexOf(URI) < 0)
			Parts.Add(URI);
	    TElOfficeOpenXMLSignedRelationshipPart relpart = null;
		for (int i = 0; i < RelParts.Count; i++)
		{
			if (SBOfficeXMLCore.__Global.ComparePartURI((RelParts[i] as TElOfficeOpenXMLSignedRelationshipPart).URI, URI) == 0) {
				relpart = RelParts[i] as TElOfficeOpenXMLSignedRelationshipPart;
				break;
			}
	    }
	    if (relpart == null)
        {
			relpart = new TElOfficeOpenXMLSignedRelationshipPart(null,
				SBOfficeXMLCore.__Global.GetRelationshipURI(part.URI), "application/vnd.openxmlformats-package.relationships+xml", part.URI);
		    relpart.FDigestMethod = FDigestMethod;
		    RelParts.Add(relpart);
	    }
	    // Document relationships are covered for thumbnails, signature definitions, restricted
	    // fonts and document structure.
	    relpart.AddSourceType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
	    relpart.AddSourceType("http://schemas.microsoft.com/xps/2005/06/signature-definitions");
	    relpart.AddSourceType("http://schemas.microsoft.com/xps/2005/06/restricted-font");
	    relpart.AddSourceType("http://schemas.microsoft.com/xps/2005/06/documentstructure");
	    // Collect paths
	    TElOfficePackagePart thumb_part = FPackage.GetRelatedPartByType(part, "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
	    if (thumb_part != null && Parts.IndexOf(thumb_part.URI) < 0)
			Parts.Add(thumb_part.URI);
	    thumb_part = FPackage.GetRelatedPartByType(part, "http://schemas.microsoft.com/xps/2005/06/signature-definitions");
	    if (thumb_part != null && Parts.IndexOf(thumb_part.URI) < 0)
			Parts.Add(thumb_part.URI);
	    thumb_part = FPackage.GetRelatedPartByType(part, "http://schemas.microsoft.com/xps/2005/06/documentstructure");
	    if (thumb_part != null && Parts.IndexOf(thumb_part.URI) < 0)
			Parts.Add(thumb_part.URI);
		String target_URI = null;
		System.IO.Stream stream = part.GetStream();
		try
		{
			stream.Position = 0;
			var xdoc = new TElXMLDOMDocument();
			try
			{
				var fd = new TElOfficeXMLFixedDocument();
				try
				{
					xdoc.LoadFromStream(stream);
					// The fixed document's root element is parsed into a list of page references,
					// and each one exposes its Source.
					fd.LoadFromXML(xdoc.DocumentElement);
					for (int i = 0; i < fd.Count; i++)
					{
						// Each page Source is resolved against the fixed document's folder, then
						// that page's parts are collected into the same shared lists.
						target_URI = SBOfficeXMLCore.__Global.ResolveRelativePartURI(
							SBOfficeXMLCore.__Global.GetPartURIPath(part.URI),
							SBOfficeXMLCore.__Global.ConvertPartIRIToURI(fd[i].Source)
						);
						CollectFixedPageParts(target_URI, Parts, RelParts);
					}
				}
				finally
				{
					object fdObj = fd;
					SBUtils.__Global.FreeAndNil(ref fdObj);
					fd = fdObj as TElOfficeXMLFixedDocument;
				}
			}
			finally
			{
				object xdocObj = xdoc;
				SBUtils.__Global.FreeAndNil(ref xdocObj);
				xdoc = xdocObj as TElXMLDOMDocument;
			}
		}
		finally
		{
			// The document stream is closed even if parsing or page collection throws.
			part.CloseStream();
			SBUtils.__Global.ReleaseString(ref target_URI);
        }
    }

    // ========================================

    internal static bool IsContentTypeSignable(String ContentType)
    {
	    bool result;
	    // The content type must exactly equal one of five strings, comparing case-sensitively; any
	    // other value, including null, gives false.
	    result =
		    ContentType == "application/vnd.ms-printing.printticket+xml" ||
		    ContentType == "application/vnd.ms-package.xps-discard-control+xml" ||
		    ContentType == "application/vnd.openxmlformats-package.core-properties+xml" ||
		    ContentType == "application/vnd.openxmlformats-package.digital-signature-origin" ||
		    ContentType == "application/vnd.openxmlformats-package.digital-signature-certificate";
	    return result;
    }

}


}
