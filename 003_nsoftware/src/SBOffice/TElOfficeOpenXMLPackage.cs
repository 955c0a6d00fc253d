/*
 * Wraps an Open XML package and keeps the list of digital signature handlers for it. The package
 * is either supplied by the caller or opened as a zip from a stream. Opening forwards the
 * package's temporary-stream events through this object's own events, then finds the signature
 * origin part and builds one handler per signature part it links to. AddSignature creates the
 * origin part and its package relationship on first use and registers handlers; RemoveSignature
 * deletes a handler's signature part and the origin relationships that point to it. Open must come
 * before AddSignature, CoreProperties and Flush, since they all use FPackage.
 */
namespace SBOffice
{
    using SBLists;
    using SBDC;
    using SBOfficeCommon;
    using SBOfficePackage;
    using SBOfficeXMLCore;
    using SBStrUtils;
    using SBBaseClasses;
    using SBTypes;
    using SBUtils;
    
	[PopulateAsyncMethods(true)]
    public class TElOfficeOpenXMLPackage : TSBDisposableBase
    {
		/// <summary>
		/// The wrapped package; null until Open and again after Close frees it, including a package
		/// passed in through Open(TElOfficePackage).
		/// </summary>
		protected internal TElOfficePackage FPackage;
        
        /// <summary>
        /// Signature origin part shared by the handlers; found by LoadSignatureHandlers or created
        /// by the first AddSignature, and reset to null by Close.
        /// </summary>
        protected internal TElOfficePackagePart FOriginPart;
        
        /// <summary>
        /// Where AddSignature creates the origin part when none exists; if empty, a free
        /// "/_xmlsignatures" folder name is generated. After loading it holds the URI of the origin
        /// part found in the package.
        /// </summary>
        protected internal string FSignatureOriginPartURI;
        
        /// <summary>
        /// Every handler of the document, in the order used by this[] and by the index AddSignature
        /// returns.
        /// </summary>
        protected internal ArrayList FSignatureHandlers;
        
        /// <summary>
        /// Handlers this object frees itself: every handler built by LoadSignatureHandlers plus
        /// those added with OwnHandler set; the rest are only dropped from the list.
        /// </summary>
        protected internal ArrayList FOwnSignatureHandlers;
        
        protected internal TSBOfficeCloseTemporaryStreamEvent FOnCloseTemporaryStream;
        
        protected internal TSBOfficeCreateTemporaryStreamEvent FOnCreateTemporaryStream;
        
        protected internal TSBOfficeDocumentFormat FDocumentFormat;
        
        /// <summary>
        /// Set by Open and cleared by Close; Close and Destroy check it to decide whether there is
        /// anything to release.
        /// </summary>
        protected internal bool FOpened;
        
        /// <summary>
        /// Runs at the end of each Open after FOpened is set; the base version only loads signature
        /// handlers, so an override that skips the base call leaves the handler list empty.
        /// </summary>
        protected internal virtual void ExtractDocumentInfo()
        {
            LoadSignatureHandlers();
        }
        
        /// <summary>
        /// Relays the package's request for a temporary stream to OnCreateTemporaryStream
        /// subscribers; with no subscriber, Stream and FreeOnClose keep the values the package
        /// passed in.
        /// </summary>
        protected internal void HandleCreateTemporaryStream(object Sender, long ExpectedSize, ref System.IO.Stream Stream, ref bool FreeOnClose)
        {
            if ((FOnCreateTemporaryStream != null))
            {
                FOnCreateTemporaryStream(Sender, ExpectedSize, ref Stream, ref FreeOnClose);
            }
        }
        
        /// <summary>
        /// Passes the package's notice that a temporary stream is closing on to
        /// OnCloseTemporaryStream subscribers, if there are any.
        /// </summary>
        protected internal void HandleCloseTemporaryStream(object Sender, System.IO.Stream Stream)
        {
            if ((FOnCloseTemporaryStream != null))
            {
                FOnCloseTemporaryStream(Sender, Stream);
            }
        }
        
        /// <summary>
        /// Links a handler to a signature view, replacing the view's current handler; a null
        /// Handler just detaches the current one. The new handler must be in FSignatureHandlers,
        /// not yet calculated and not bound to another view. These checks, and the check on the old
        /// handler, run before anything is detached, so a rejected call leaves the view as it was.
        /// </summary>
        protected internal void AttachSignatureHandlerToSignatureView(TElOfficeOpenXMLCustomSignatureHandler Handler, TElOfficeOpenXMLSignatureView View)
        {
            // Re-attaching the view's own handler, or passing null to a view with no handler,
            // changes nothing.
            if ((View.SignatureHandler == Handler))
            {
                return;
            }
            if ((Handler != null))
            {
                if (Handler.IsCalculated)
                {
                    throw new EElOfficeDocumentError(733204, "Cannot attach (signature already calculated)");
                }
                if ((FSignatureHandlers.IndexOf(Handler) < 0))
                {
                    throw new EElOfficeDocumentError(733205, "The signature handler is not attached to a document");
                }
                if ((Handler.FSignatureView != null))
                {
                    throw new EElOfficeDocumentError(733206, "Cannot attach (signature already attached)");
                }
            }
            // The old handler is detached and the view's reference cleared before the new one is
            // linked, so the view never holds two handlers.
            if ((View.SignatureHandler != null))
            {
                if (View.SignatureHandler.IsCalculated)
                {
                    throw new EElOfficeDocumentError(733207, "Cannot detach (signature already calculated)");
                }
                View.SignatureHandler.DetachFromSignatureView(View);
                View.FSignatureHandler = null;
            }
            if ((Handler == null))
            {
                return;
            }
            Handler.AttachToSignatureView(View);
            View.FSignatureHandler = Handler;
        }
        
        /// <summary>
        /// A plain Open XML package reports no encryption support; subclasses may override this.
        /// </summary>
        protected internal virtual bool GetEncryptable()
        {
            bool Result = false;
            return Result;
        }
        
        /// <summary>
        /// Counts every listed handler, so invalid and unsupported signatures loaded from the
        /// package also make the document report as signed.
        /// </summary>
        protected internal bool GetIsSigned()
        {
            bool Result = (SignatureHandlerCount > 0);
            return Result;
        }
        
        protected internal bool GetSignable()
        {
            bool Result = true;
            return Result;
        }
        
        protected internal int GetSignatureHandlerCount()
        {
            int Result = FSignatureHandlers.Count;
            return Result;
        }
        
        /// <summary>
        /// An index outside 0..Count-1 raises EElOfficeDocumentError 733187 with the index in the
        /// message.
        /// </summary>
        protected internal TElOfficeOpenXMLCustomSignatureHandler GetSignatureHandler(int Index)
        {
            TElOfficeOpenXMLCustomSignatureHandler Result;
            if (((Index >= 0) 
                        && (Index < FSignatureHandlers.Count)))
            {
                Result = (FSignatureHandlers[Index] as TElOfficeOpenXMLCustomSignatureHandler);
            }
            else
            {
                throw new EElOfficeDocumentError(733187, "Index out of bounds ({0})", ((object)(Index)));
            }
            return Result;
        }
        
        /// <summary>
        /// This and GetPackageRelatedPartByType throw 733195 when no package is open.
        /// </summary>
        protected internal TElOfficeOpenXMLCoreProperties GetCoreProperties()
        {
            if ((FPackage == null))
            {
                throw new EElOfficeDocumentError(733195, "Document is not opened");
            }
            TElOfficeOpenXMLCoreProperties Result = FPackage.CoreProperties;
            return Result;
        }
        
        protected internal TElOfficePackagePart GetPackageRelatedPartByType(string RelType)
        {
            if ((FPackage == null))
            {
                throw new EElOfficeDocumentError(733195, "Document is not opened");
            }
            TElOfficePackagePart Result = FPackage.GetPackageRelatedPartByType(RelType);
            return Result;
        }
        
        /// <summary>
        /// Looks up the part the package-level thumbnail relationship points to, so it also
        /// requires an open package.
        /// </summary>
        protected internal TElOfficePackagePart GetThumbnailPart()
        {
            TElOfficePackagePart Result = GetPackageRelatedPartByType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
            return Result;
        }
        
        /// <summary>
        /// Both handler lists are created here and last until Destroy; Close only empties them.
        /// </summary>
        public TElOfficeOpenXMLPackage():base()
        {
            FSignatureHandlers = new ArrayList();
            FOwnSignatureHandlers = new ArrayList();
            this.FDocumentFormat = TSBOfficeDocumentFormat.OpenXML;
            this.FOriginPart = null;
            this.FSignatureOriginPartURI = "";
            this.FOpened = false;
        }
        
        /// <summary>
        /// Closes first so owned handlers and the package are freed while the lists still exist,
        /// then frees the lists themselves.
        /// </summary>
        public override void Destroy()
        {
            if (FOpened)
            {
                Close();
            }
            object List = FSignatureHandlers;
            SBUtils.__Global.FreeAndNil(ref List);
            FSignatureHandlers = (ArrayList)List;
            List = FOwnSignatureHandlers;
            SBUtils.__Global.FreeAndNil(ref List);
            FOwnSignatureHandlers = (ArrayList)List;
            base.Destroy();
        }
        
        /// <summary>
        /// Close frees any previous package, and from here on this object frees APackage on Close.
        /// The events are hooked before ExtractDocumentInfo so temporary streams used while loading
        /// signatures reach this object's events.
        /// </summary>
        public void Open(TElOfficePackage APackage)
        {
            Close();
            FPackage = APackage;
            FPackage.OnCreateTemporaryStream += new SBOfficeCommon.TSBOfficeCreateTemporaryStreamEvent(this.HandleCreateTemporaryStream);
            FPackage.OnCloseTemporaryStream += new SBOfficeCommon.TSBOfficeCloseTemporaryStreamEvent(this.HandleCloseTemporaryStream);
            FOpened = true;
            ExtractDocumentInfo();
        }
        
        public void Open(System.IO.Stream Stream)
        {
            Open(Stream, false, false);
        }
        
        public void Open(System.IO.Stream Stream, bool OwnStream)
        {
            Open(Stream, OwnStream, false);
        }
        
        /// <summary>
        /// Builds a new zip package over Stream; OwnStream and ReadOnly go straight to
        /// TElOfficeZipPackage.Open. Events are hooked before the zip is opened so temporary
        /// streams needed while reading are routed through this object too.
        /// </summary>
        public void Open(System.IO.Stream Stream, bool OwnStream, bool ReadOnly)
        {
            Close();
            FPackage = new TElOfficeZipPackage();
            FPackage.OnCreateTemporaryStream += new SBOfficeCommon.TSBOfficeCreateTemporaryStreamEvent(this.HandleCreateTemporaryStream);
            FPackage.OnCloseTemporaryStream += new SBOfficeCommon.TSBOfficeCloseTemporaryStreamEvent(this.HandleCloseTemporaryStream);
            ((TElOfficeZipPackage)(FPackage)).Open(Stream, OwnStream, ReadOnly);
            FOpened = true;
            ExtractDocumentInfo();
        }
        
        /// <summary>
        /// Does nothing when not opened. Frees owned handlers, empties both lists, clears the
        /// origin part and its URI and frees the package; handlers that are not owned must be freed
        /// by their caller.
        /// </summary>
        public virtual void Close()
        {
            if ((!(FOpened)))
            {
                return;
            }
            int I;
            for (I = 0; (I <= (FOwnSignatureHandlers.Count - 1)); I++)
            {
                (FOwnSignatureHandlers[I] as TElOfficeOpenXMLCustomSignatureHandler).Free();
                // The slot is nulled right after Free so the list never holds a freed reference
                // before Clear runs.
                FOwnSignatureHandlers[I] = null;
            }
            FOwnSignatureHandlers.Clear();
            FSignatureHandlers.Clear();
            FOriginPart = null;
            SBUtils.__Global.ReleaseString(ref FSignatureOriginPartURI);
            object Pkg = FPackage;
            SBUtils.__Global.FreeAndNil(ref Pkg);
            FPackage = (TElOfficePackage)Pkg;
            FOpened = false;
        }
        
        public void Flush()
        {
            if ((FPackage == null))
            {
                throw new EElOfficeDocumentError(733195, "Document is not opened");
            }
            FPackage.Flush();
        }
        
        public int AddSignature(TElOfficeOpenXMLCustomSignatureHandler Handler)
        {
            int Result = AddSignature(Handler, false);
            return Result;
        }
        
        /// <summary>
        /// When no origin part exists, it is created at FSignatureOriginPartURI or, if that is
        /// empty, at a generated path. Starting from "/_xmlsignatures", the folder name is checked
        /// and then "/_xmlsignatures1", "/_xmlsignatures2" and so on. A name is taken only when
        /// neither the folder name nor its "/origin.sigs" is a part; with
        /// "/_xmlsignatures/origin.sigs" taken, the result is "/_xmlsignatures1/origin.sigs". The
        /// handler is then reset, bound to this package and the origin part, and appended. FPackage
        /// is used without a check, so the document must be open.
        /// </summary>
        public int AddSignature(TElOfficeOpenXMLCustomSignatureHandler Handler, bool OwnHandler)
        {
            string Id;
            int RI;
            Id = null;
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
            {
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }
            if (1 != SBUtils.__Global.GetTimeLen())
            {
                __Global.TickCounter();
            }
            if (FOriginPart == null)
            {
                if (string.IsNullOrEmpty(FSignatureOriginPartURI))
                {
                    RI = 0;
                    Id = "/_xmlsignatures";
                    while ((FPackage.GetPart(Id) != null) || (FPackage.GetPart(Id + "/origin.sigs") != null))
                    {
                        RI = (RI + 1);
                        Id = "/_xmlsignatures" + SBStrUtils.__Global.IntToStr(RI);
                    }
                    this.FSignatureOriginPartURI = Id + "/origin.sigs";
                }
                FOriginPart = FPackage.CreatePart(FSignatureOriginPartURI, "application/vnd.openxmlformats-package.digital-signature-origin");
                // The relationship gets an Id unique among the package relationships, and its
                // target is written relative to the package root "/".
                FPackage.Relationships.Add(SBOfficeXMLCore.__Global.GenerateUniqueIdForRelationship(FPackage.Relationships), SBOfficeXMLCore.__Global.GetRelativePartURI(FOriginPart.URI, "/"), "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin");
                SBUtils.__Global.ReleaseString(ref Id);
            }
            Handler.Reset();
            Handler.FPackage = this.Package;
            Handler.FOriginPart = FOriginPart;
            // ArrayList.Add returns the new element's index, which becomes the result.
            RI = FSignatureHandlers.Add(Handler);
            if ((OwnHandler))
            {
                FOwnSignatureHandlers.Add(Handler);
            }
            return RI;
        }
        
        /// <summary>
        /// The index is checked through the indexer (error 733187). If the handler has written a
        /// signature part, the part and its origin relationships are removed and the handler is
        /// reset. The handler then leaves the list and is freed only if this object owns it.
        /// </summary>
        public void RemoveSignature(int Index)
        {
            TElOfficeOpenXMLCustomSignatureHandler H;
            int I;
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
            {
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }
            if (1 != SBUtils.__Global.GetTimeLen())
            {
                __Global.TickCounter();
            }
            H = this[Index];
            if ((H.SignaturePart != null))
            {
                if ((FOriginPart != null))
                {
                    // Walks backwards so Delete(I) does not shift relationships that have not been
                    // checked yet. A relationship matches if its target is the signature part's
                    // absolute URI or that URI made relative to the origin part's folder.
                    for (I = (FOriginPart.Relationships.Count - 1); (I >= 0); I--)
                    {
                        if ((FOriginPart.Relationships[I].TargetMode == TSBOfficeOpenXMLTargetMode.Internal) 
                                    && (((FOriginPart.Relationships[I].RelationshipType == "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature") 
                                    && ((FOriginPart.Relationships[I].Target == H.SignaturePart.URI) 
                                    || (FOriginPart.Relationships[I].Target == SBOfficeXMLCore.__Global.GetRelativePartURI(H.SignaturePart.URI, SBOfficeXMLCore.__Global.GetPartURIPath(FOriginPart.URI)))))))
                        {
                            FOriginPart.Relationships.Delete(I);
                        }
                    }
                }
                FPackage.DeletePart(H.SignaturePart.URI);
                H.Reset();
            }
            // Later handlers move down by one, so indices returned earlier by AddSignature no
            // longer point to the same handlers.
            FSignatureHandlers.RemoveAt(Index);
            // A handler not in the owned list stays alive for the caller.
            I = FOwnSignatureHandlers.IndexOf(H);
            if ((I >= 0))
            {
                FOwnSignatureHandlers.RemoveAt(I);
                object Obj = H;
                SBUtils.__Global.FreeAndNil(ref Obj);
                H = (TElOfficeOpenXMLCustomSignatureHandler)Obj;
            }
        }
        
        /// <summary>
        /// Hands the state straight to the handler; the handler is not looked up in this document's
        /// list.
        /// </summary>
        public void CompleteAsyncSign(TElOfficeOpenXMLCustomSignatureHandler Handler, TElDCAsyncState State)
        {
            Handler.CompleteAsyncSign(State);
        }
        
        public int SignatureHandlerCount
        {
            get
            {
                int Result = GetSignatureHandlerCount();
                return Result;
            }
        }
        
        /// <summary>
        /// IndexerName makes this indexer appear as SignatureHandlers to languages that do not use
        /// C# indexers.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("SignatureHandlers")]
        public TElOfficeOpenXMLCustomSignatureHandler this[int Index]
        {
            get
            {
                TElOfficeOpenXMLCustomSignatureHandler Result = GetSignatureHandler(Index);
                return Result;
            }
        }
        
        public bool Encryptable
        {
            get
            {
                bool Result = GetEncryptable();
                return Result;
            }
        }
        
        public bool Signable
        {
            get
            {
                bool Result = GetSignable();
                return Result;
            }
        }
        
        public bool IsSigned
        {
            get
            {
                bool Result = GetIsSigned();
                return Result;
            }
        }
        
        public TElOfficePackage Package
        {
            get
            {
                return FPackage;
            }
        }
        
        public TElOfficeOpenXMLCoreProperties CoreProperties
        {
            get
            {
                TElOfficeOpenXMLCoreProperties Result = GetCoreProperties();
                return Result;
            }
        }
        
        public TElOfficePackagePart ThumbnailPart
        {
            get
            {
                TElOfficePackagePart Result = GetThumbnailPart();
                return Result;
            }
        }
        
        /// <summary>
        /// Takes effect only while no origin part exists. Open calls Close, and for an opened
        /// document Close clears this value, so set it after Open and before the first
        /// AddSignature.
        /// </summary>
        public string SignatureOriginPartURI
        {
            get
            {
                return FSignatureOriginPartURI;
            }
            set
            {
                FSignatureOriginPartURI = value;
            }
        }
        
        /// <summary>
        /// The custom accessors keep subscribers in FOnCreateTemporaryStream, which
        /// HandleCreateTemporaryStream invokes for the package.
        /// </summary>
        public event TSBOfficeCreateTemporaryStreamEvent OnCreateTemporaryStream
        {
            add
            {
                FOnCreateTemporaryStream = ((TSBOfficeCreateTemporaryStreamEvent)(System.Delegate.Combine(FOnCreateTemporaryStream, value)));
            }
            remove
            {
                FOnCreateTemporaryStream = ((TSBOfficeCreateTemporaryStreamEvent)(System.Delegate.Remove(FOnCreateTemporaryStream, value)));
            }
        }
        
        public event TSBOfficeCloseTemporaryStreamEvent OnCloseTemporaryStream
        {
            add
            {
                FOnCloseTemporaryStream = ((TSBOfficeCloseTemporaryStreamEvent)(System.Delegate.Combine(FOnCloseTemporaryStream, value)));
            }
            remove
            {
                FOnCloseTemporaryStream = ((TSBOfficeCloseTemporaryStreamEvent)(System.Delegate.Remove(FOnCloseTemporaryStream, value)));
            }
        }
        
        /// <summary>
        /// The first pass looks through package relationships of the origin type. Empty targets are
        /// skipped and external targets throw 733230. A target that resolves from the root to no
        /// part throws 733231. The second pass turns each part linked from the origin part into a
        /// handler, and every handler built here is owned.
        /// </summary>
        internal void LoadSignatureHandlers()
        {
            int I;
            TElOfficeOpenXMLRelationship R;
            TElOfficePackagePart SP;
            TElOfficeOpenXMLCustomSignatureHandler H;
            for (I = 0; (I <= (FPackage.Relationships.Count - 1)); I++)
            {
                if ((FPackage.Relationships[I].RelationshipType == "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin"))
                {
                    R = FPackage.Relationships[I];
                    if (string.IsNullOrEmpty(R.Target))
                    {
                        continue;
                    }
                    if ((R.TargetMode != TSBOfficeOpenXMLTargetMode.Internal))
                    {
                        throw new EElOfficeSecurityError(733230, "Package signature corrupted");
                    }
                    FOriginPart = FPackage.GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI("/", SBOfficeXMLCore.__Global.ConvertPartIRIToURI(R.Target)));
                    if ((FOriginPart == null))
                    {
                        throw new EElOfficeSecurityError(733231, "Digital Signature Origin part not found");
                    }
                    if ((FOriginPart.ContentType != "application/vnd.openxmlformats-package.digital-signature-origin"))
                    {
                        // Clearing here lets a later origin relationship whose part has the wrong
                        // content type discard an earlier valid one, so the last such relationship
                        // decides.
                        FOriginPart = null;
                    }
                }
            }
            if ((FOriginPart == null))
            {
                return;
            }
            // Brings the property in line with the loaded part, so it reports where the existing
            // signatures live.
            FSignatureOriginPartURI = FOriginPart.URI;
            for (I = 0; (I <= (FOriginPart.Relationships.Count - 1)); I++)
            {
                // Targets are resolved against the origin part's folder; a target that names no
                // part is skipped without creating a handler.
                SP = FPackage.GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(FOriginPart.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(FOriginPart.Relationships[I].Target)));
                if ((SP == null))
                {
                    continue;
                }
                // The relationship type, together with FDocumentFormat, picks the handler class.
                H = __Global.GetOpenXMLSignatureHandler(SBOfficeXMLCore.__Global.ConvertPartIRIToURI(FOriginPart.Relationships[I].RelationshipType), FDocumentFormat);
                if ((H != null))
                {
                    try
                    {
                        H.LoadFromPart(SP);
                        // The origin part is assigned only after a successful load; the fallback
                        // handlers below do not get it.
                        H.FOriginPart = FOriginPart;
                    }
                    catch (System.Exception E)
                    {
                        // Unless DefaultExceptionHandler asks for a rethrow, a handler that fails
                        // to load is replaced by an invalid-signature handler that records the
                        // exception message.
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        {
                            throw;
                        }
                        H.Free();
                        H = null;
                        H = new TElOfficeOpenXMLInvalidSignatureHandler(null);
                        H.LoadFromPart(SP);
                        (H as TElOfficeOpenXMLInvalidSignatureHandler).FErrorMessage = E.Message;
                    }
                }
                else
                {
                    // A relationship type with no registered handler still produces an entry, so
                    // unknown signatures count in SignatureHandlerCount and IsSigned.
                    H = new TElOfficeOpenXMLUnsupportedSignatureHandler(null);
                    H.LoadFromPart(SP);
                }
                FSignatureHandlers.Add(H);
                FOwnSignatureHandlers.Add(H);
            }
        }
    }
}
