/*
 * Loads and saves SAML metadata documents. LoadFromStream parses the stream into an XML DOM, uses
 * the document element to choose between an entity-descriptor and an entities-descriptor root
 * object, and loads that object from it. SaveToStream builds a new temporary DOM from RootElement
 * and writes it, handing the current Handler to the root element first. The DOM and root element
 * belong to the instance; the handler is freed in Destroy only when the instance was created with
 * OwnHandler true. Clear drops the root element and the DOM and starts a new empty DOM, but keeps
 * the handler.
 */
using System;
using System.IO;

using SBBaseClasses;
using SBUtils;
using SBXMLCore;
using SBXMLSAMLCore;

namespace SBXMLSAMLMetadata {
  public class TElSAMLMetadata : TSBDisposableBase {

    internal TElXMLDOMDocument FDoc;
    internal TElSAMLMetadataRootElement FRootElement;
    internal bool FLoaded;
    /// <summary>
    /// When true, Destroy frees the handler assigned through Handler; the parameterless constructor
    /// leaves it false, so a handler the caller supplies stays alive.
    /// </summary>
    internal bool FOwnHandler;
    internal TElSAMLSecurityHandler FHandler;

    public TElSAMLMetadata() : base() {
      FDoc = new TElXMLDOMDocument();
      FRootElement = null;
      FOwnHandler = false;
    }

    public TElSAMLMetadata(bool OwnHandler) : base() {
      FDoc = new TElXMLDOMDocument();
      FRootElement = null;
      FOwnHandler = OwnHandler;      
    }

    public override void Destroy() {
      object Obj;
      if (FRootElement != null) {
        Obj = FRootElement;
        SBUtils.__Global.FreeAndNil(ref Obj);
        FRootElement = null;
      }
      if ((FOwnHandler) && (FHandler != null)) {
        Obj = FHandler;
        SBUtils.__Global.FreeAndNil(ref Obj);
        FHandler = null;
      }
      Obj = FDoc;
      SBUtils.__Global.FreeAndNil(ref Obj);
      FDoc = null;
      base.Destroy();
    }

    /// <summary>
    /// Handler and FOwnHandler are left alone, and a new empty DOM is created so that
    /// LoadFromStream can be called straight after.
    /// </summary>
    public void Clear() {
      object Obj;
      if (FRootElement != null) {
        Obj = FRootElement;
        SBUtils.__Global.FreeAndNil(ref Obj);
        FRootElement = null;
      }
      Obj = FDoc;
      SBUtils.__Global.FreeAndNil(ref Obj);
      FDoc = null;

      FDoc = new TElXMLDOMDocument();
      FLoaded = false;
    }

    /// <summary>
    /// Any failure, including a root type that is neither single nor multiple entities, leaves
    /// Loaded false and rethrows the exception to the caller.
    /// </summary>
    public void LoadFromStream(Stream Strm) {
      try {
        FDoc.LoadFromStream(Strm);

        TSBSAMLMetaRootElementType type = TElSAMLMetadataRootElement.DetectType(FDoc.DocumentElement);

        if (type == TSBSAMLMetaRootElementType.mretSingleEntity) {
          FRootElement = new TElSAMLEntityDescriptorElement();
        } else if (type == TSBSAMLMetaRootElementType.mretMultipleEntities) {
          FRootElement = new TElSAMLEntitiesDescriptorElement();
        } else {
          throw new EElSAMLError(725009, "Invalid XML element.");
        }

        FRootElement.LoadFromXML(FDoc.DocumentElement);

        FLoaded = true;
      } catch (Exception) {
        FLoaded = false;
        throw;
      }
    }

    /// <summary>
    /// Output is built from the RootElement object, not from FDoc, so changes made to RootElement
    /// after loading are what gets written; RootElement must be non-null. The temporary document is
    /// freed even if writing throws.
    /// </summary>
    public void SaveToStream(Stream Strm) {
      TElXMLDOMDocument Doc = new TElXMLDOMDocument();
      try {
        // The handler is copied onto the root element on every save, so a handler assigned after
        // loading is still used.
        FRootElement.Handler = FHandler;
        Doc.AppendChild(FRootElement.SaveToXML(Doc));
        Doc.SaveToStream(Strm);
      } finally {
        object Obj = Doc;
        SBUtils.__Global.FreeAndNil(ref Obj);
        Doc = null;
      }
    }

    public TElSAMLSecurityHandler Handler {
      get {
        return FHandler;
      }
      set {
        FHandler = value;
      }
    }

    public bool Loaded {
      get {
        return FLoaded;
      }
    }

    public TElSAMLMetadataRootElement RootElement {
      get {
        return FRootElement;
      }
      set {
        FRootElement = value;
      }
    }
  }
} // namespace SBXMLSAMLMetadata
