/*
 * Opens an Office document from a file path, a stream or a byte array, turns each signature
 * handler the document contains into a signature record, validates those records, and writes the
 * changed document out when an editing session ends. BeginComponentSession and EndSession or
 * EndNestedSession bracket every use: the outermost call opens a working copy and loads
 * signatures, nested calls only raise OpenDepth, and the call that brings OpenDepth back to 0
 * commits or closes. FDocument, WorkingStream, StreamOwned and TempFileName are shared state that
 * ResetComponentState, FinalizeWorkingFiles and the failure paths release together.
 * LoadSignatureAt and ExtractHandlerInfo copy handler data into NewSignatures by index, and
 * ValidateSignatureAt later writes validity results back into the record with the same index.
 * BindActiveStores and ApplyInfoTypes switch CurrentSignatureSet between the document-level
 * signed-part list and one signature's ExtensionList.
 */
namespace Core {
    /// <summary>
    /// Instances come from the public constructor or DefaultComponentFactory.CreateComponent; the
    /// constructor has to run first because it allocates RootSignatureSet, which
    /// ResetComponentState clears.
    /// </summary>
    public class OfficeSignatureComponent : XAdESSignatureHandler {
        /// <summary>
        /// The opened document; every release path passes it through DisposeAndNull and writes the
        /// returned reference back into this field.
        /// </summary>
        protected internal SBOffice.TElOfficeDocument FDocument;
        /// <summary>
        /// Stream the document is opened on: an in-memory copy, a temporary-file stream, a stream
        /// over RawCertificate, or, in read sessions from a stream, the caller's CertificateStream
        /// itself.
        /// </summary>
        protected internal System.IO.Stream WorkingStream;
        /// <summary>
        /// True when this class created WorkingStream and must dispose it; false when WorkingStream
        /// is the caller's CertificateStream, so every release path drops that stream without
        /// disposing it.
        /// </summary>
        protected internal bool StreamOwned;
        /// <summary>
        /// Path of the temporary working copy, or empty when there is none; FinalizeWorkingFiles
        /// deletes the file whenever this is non-empty.
        /// </summary>
        protected internal string TempFileName;
        /// <summary>
        /// Nesting count of BeginComponentSession calls; 0 means no document is open, and
        /// OpenForEditing, OpenForReading, CommitChanges and CloseWithoutSaving all throw unless it
        /// is 0.
        /// </summary>
        protected internal int OpenDepth;
        /// <summary>
        /// Set only by the outermost BeginComponentSession; nested sessions may not ask for editing
        /// when it is false, and it decides whether ending the last session commits or just closes.
        /// </summary>
        protected internal bool EditMode;
        /// <summary>
        /// Document-level signed-part list owned by this instance: created in the constructor,
        /// cleared on reset and on every reload, disposed in DisposeManaged.
        /// </summary>
        protected internal RawSignedPartList RootSignatureSet;
        /// <summary>
        /// Points either at RootSignatureSet or at one signature's ExtensionList, as chosen by
        /// BindActiveStores and ApplyInfoTypes; it never owns its list, so DisposeManaged only
        /// drops the reference.
        /// </summary>
        protected internal RawSignedPartList CurrentSignatureSet;
        // Frees references which must be released before removing file,
        // freeing unmanaged resources, etc.
        internal void ResetComponentState() {
            // Fields go through an object local because DisposeAndNull takes a ref object, and C#
            // cannot pass a typed field as ref object directly.
            object obj;
            if (FDocument != null) {
                obj = FDocument;
                ValueUtilities.DisposeAndNull(ref obj);
                FDocument = (SBOffice.TElOfficeDocument)obj;
            }
            // The stream is disposed only when owned, so a caller-supplied CertificateStream
            // survives a reset.
            if (StreamOwned) {
                obj = WorkingStream;
                ValueUtilities.DisposeAndNull(ref obj);
                WorkingStream = (System.IO.Stream)obj;
            }
            // Cleared unconditionally so a borrowed stream is forgotten as well.
            WorkingStream = null;
            StreamOwned = false;
            // Only the name is forgotten; unlike FinalizeWorkingFiles, this does not delete the
            // file.
            TempFileName = "";
            OpenDepth = 0;
            EditMode = false;
            // RootSignatureSet must already exist here; the constructor allocates it before its
            // own call to this method.
            RootSignatureSet.Clear();
        }
        // DocumentLoaded event's invocation routine.
        protected internal virtual void OnDocumentLoaded(bool[] cancel) {
        }
        // Raises the DocumentLoaded event.
        protected internal void RaiseDocumentLoaded() {
            // Listeners are notified before the overridable OnDocumentLoaded hook runs.
            NotifyNotification("DocumentLoaded", "");
            bool cancel = false;
            // The flag is packed into a one-element array so OnDocumentLoaded, or an override of
            // it, can set it; the value is unpacked again afterwards.
            bool[] cancelRef = ValueUtilities.PackBool(cancel);
            OnDocumentLoaded(cancelRef);
            cancel = ValueUtilities.UnpackBool(cancelRef);
            // A set flag becomes a thrown error; inside BeginComponentSession that error makes
            // ReleaseFailedOpen discard the just-opened document before it propagates.
            if (cancel) {
                ValueUtilities.ThrowWithCode(0x100006, "Cancelled by the user");
            }
        }
        // Generates a temporary filename
        protected internal void CreateTempFile() {
            string fileName;
            // The temp name is derived from the input file name when ServerUrl is set, and from
            // temp.tmp otherwise.
            if (!ValueUtilities.IsNullOrEmptyString(ServerUrl)) {
                fileName = SBStrUtils.__Global.SBExtractFileName(ServerUrl);
            } else {
                fileName = "temp.tmp";
            }
            // The extension is replaced with tmp and the name placed in TempDirectory, so an input
            // named report.docx gives report.tmp there.
            TempFileName = SBStrUtils.__Global.PathConcatenate(TempDirectory, SBStrUtils.__Global.ReplaceExt(fileName, "tmp"));
            int counter = 0;
            // Existing files are never reused: each retry appends the counter to the extension, so
            // report.tmp, report.tmp1, report.tmp2 are tried in turn until one does not exist.
            while (System.IO.File.Exists(TempFileName)) {
                counter++;
                TempFileName = SBStrUtils.__Global.PathConcatenate(TempDirectory, SBStrUtils.__Global.ReplaceExt(fileName, "tmp" + ValueUtilities.IntToString(counter)));
            }
        }
        // Frees structures allocated/opened in StartDocument method.
        protected internal void FinalizeWorkingFiles(bool save) {
            // Saving has to happen before the stream is disposed below, because SaveStreamData
            // reads WorkingStream; its result lands in SigningData.
            if (save) {
                SigningData = StreamUtils.SaveStreamData(WorkingStream, ProxyHost, InputStream2, TempDirectory);
            }
            // Only an owned stream is disposed; a borrowed caller stream is just dropped.
            if (StreamOwned) {
                object obj = WorkingStream;
                ValueUtilities.DisposeAndNull(ref obj);
                WorkingStream = (System.IO.Stream)obj;
            }
            WorkingStream = null;
            StreamOwned = false;
            // The temp file is deleted only after its stream has been disposed above, so this
            // class no longer holds it open.
            if (!ValueUtilities.IsNullOrEmptyString(TempFileName)) {
                System.IO.File.Delete(TempFileName);
            }
        }
        // Prepares a document for viewing/signing
        protected internal void OpenForEditing() {
            OfficeSignatureComponent self = this;
            // Only the outermost session may open a document; a nonzero depth means one is already
            // open.
            if (OpenDepth > 0) {
                ValueUtilities.ThrowWithCode(0x100003, "Invalid component state");
            }
            // At least one input is required: ServerUrl, CertificateStream or a non-empty
            // RawCertificate, where a null RawCertificate counts as length 0.
            if (ValueUtilities.IsNullOrEmptyString(ServerUrl) && CertificateStream == null && (RawCertificate == null ? 0 : RawCertificate.Length) == 0) {
                ValueUtilities.ThrowWithCode(0x100002, "Neither input filename nor an input stream have been provided");
            }
            // ServerUrl and CertificateStream exclude each other, but RawCertificate may be set
            // with either; the branches below then prefer ServerUrl, then CertificateStream, and
            // use RawCertificate only when both are absent.
            if (!(ValueUtilities.IsNullOrEmptyString(ServerUrl)) && CertificateStream != null) {
                ValueUtilities.ThrowWithCode(0x100002, "Either input filename or input stream should be specified, but not both");
            }
            // A missing input file is reported with its own error code before any copy or open is
            // attempted.
            if (!(ValueUtilities.IsNullOrEmptyString(ServerUrl)) && !(System.IO.File.Exists(ServerUrl))) {
                ValueUtilities.ThrowWithCode(0x1700001, "The input file does not exist");
            }
            // Edit sessions also reject having both ProxyHost and InputStream2 set, before any
            // working copy is made; CommitChanges repeats this check when saving.
            if (!(ValueUtilities.IsNullOrEmptyString(ProxyHost)) && InputStream2 != null) {
                ValueUtilities.ThrowWithCode(0x100002, "Either output filename or output stream should be specified, but not both");
            }
            // Cleared before choosing a branch, so a name left from an earlier session cannot be
            // deleted by this session's FinalizeWorkingFiles.
            TempFileName = "";
            // Four ways of building the working copy follow; in each, the document is opened on a
            // copy this class owns rather than on the caller's file or stream.
            if (!ValueUtilities.IsNullOrEmptyString(ServerUrl)) {
                // Without TempDirectory the whole input file is read into memory.
                if (ValueUtilities.IsNullOrEmptyString(TempDirectory)) {
                    System.IO.Stream source = StreamUtils.OpenReadStream(ServerUrl);
                    try {
                        WorkingStream = new System.IO.MemoryStream();
                        StreamOwned = true;
                        SBStreams.__Global.CopyStream(source, WorkingStream, 0, SBStreams.__Global.StreamSize(source), false);
                        // Rewound so FDocument.Open reads the copy from the start.
                        SBStreams.__Global.SetStreamPosition(WorkingStream, 0);
                    } finally {
                        // The source file stream is disposed whether or not the copy succeeds.
                        object obj = source;
                        ValueUtilities.DisposeAndNull(ref obj);
                        source = (System.IO.Stream)obj;
                    }
                } else {
                    // With TempDirectory set, the input file is copied to a fresh temp name and
                    // that copy is opened read-write, so edits go to the copy and not to
                    // ServerUrl.
                    try {
                        self.CreateTempFile();
                        // Overwriting is allowed here; CreateTempFile has already chosen a name
                        // that did not exist.
                        System.IO.File.Copy(ServerUrl, TempFileName, true);
                    } catch (System.Exception ex) {
                        // Naming and copying failures are both reported with one message.
                        StreamUtils.ThrowWithMessage(ex, "Failed to create a temporary file");
                    }
                    WorkingStream = StreamUtils.OpenExistingReadWriteStream(TempFileName);
                    StreamOwned = true;
                }
            } else {
                // With neither a file nor a stream, the checks above guarantee RawCertificate is
                // non-empty, and it becomes the source.
                if (CertificateStream == null) {
                    WorkingStream = StreamUtils.CreateMemoryStream(RawCertificate);
                    StreamOwned = true;
                } else {
                    // A caller stream is copied, into memory without TempDirectory or into a new
                    // temp file with it, so editing never works on the caller's stream.
                    if (ValueUtilities.IsNullOrEmptyString(TempDirectory)) {
                        WorkingStream = new System.IO.MemoryStream();
                        StreamOwned = true;
                        SBStreams.__Global.CopyStream(CertificateStream, WorkingStream, 0, SBStreams.__Global.StreamSize(CertificateStream), true);
                        SBStreams.__Global.SetStreamPosition(WorkingStream, 0);
                    } else {
                        try {
                            self.CreateTempFile();
                        } catch (System.Exception ex) {
                            StreamUtils.ThrowWithMessage(ex, "Failed to create a temporary file");
                        }
                        // Here the temp file is created by CreateReadWriteStream and then filled
                        // from CertificateStream, whereas the file branch fills it with File.Copy
                        // before opening.
                        WorkingStream = StreamUtils.CreateReadWriteStream(TempFileName);
                        StreamOwned = true;
                        SBStreams.__Global.CopyStream(CertificateStream, WorkingStream, 0, SBStreams.__Global.StreamSize(CertificateStream), true);
                        // Rewound after the copy so the document is read from the start.
                        SBStreams.__Global.SetStreamPosition(WorkingStream, 0);
                    }
                }
            }
            // The document is created only after the working copy exists, and it is opened on that
            // copy.
            FDocument = new SBOffice.TElOfficeDocument();
            try {
                FDocument.Open(WorkingStream);
                // The intercept hook sees the freshly opened document under the label suffix
                // .AfterOpenDocument.OfficeDocument.
                self.RaiseIntercept(0, Label + ".AfterOpenDocument.OfficeDocument", FDocument);
            } catch (System.Exception ex) {
                object obj = FDocument;
                ValueUtilities.DisposeAndNull(ref obj);
                FDocument = (SBOffice.TElOfficeDocument)obj;
                self.FinalizeWorkingFiles(false);
                StreamUtils.ThrowWithMessage(ex, "Failed to load the Office file");
            }
        }
        // Prepares a document for viewing
        protected internal void OpenForReading() {
            // Same depth guard as OpenForEditing: only a closed component may open a document.
            if (OpenDepth > 0) {
                ValueUtilities.ThrowWithCode(0x100003, "Invalid component state");
            }
            // Same input checks as OpenForEditing, but no output-settings check, since a read
            // session is closed without saving.
            if (ValueUtilities.IsNullOrEmptyString(ServerUrl) && CertificateStream == null && (RawCertificate == null ? 0 : RawCertificate.Length) == 0) {
                ValueUtilities.ThrowWithCode(0x100002, "Neither input filename nor an input stream have been provided");
            }
            if (!(ValueUtilities.IsNullOrEmptyString(ServerUrl)) && CertificateStream != null) {
                ValueUtilities.ThrowWithCode(0x100002, "Either input filename or input stream should be specified, but not both");
            }
            if (!(ValueUtilities.IsNullOrEmptyString(ServerUrl)) && !(System.IO.File.Exists(ServerUrl))) {
                ValueUtilities.ThrowWithCode(0x1700001, "The input file does not exist");
            }
            // No copy is made for reading: a file is opened by its path and a caller stream is
            // used in place.
            FDocument = new SBOffice.TElOfficeDocument();
            try {
                if (!ValueUtilities.IsNullOrEmptyString(ServerUrl)) {
                    FDocument.Open(ServerUrl, true);
                } else {
                    if (CertificateStream == null) {
                        // Only bytes from RawCertificate need a stream created here, and that
                        // stream is owned.
                        WorkingStream = StreamUtils.CreateMemoryStream(RawCertificate);
                        StreamOwned = true;
                    } else {
                        // The caller's stream is borrowed: StreamOwned false keeps every release
                        // path from disposing it.
                        WorkingStream = CertificateStream;
                        StreamOwned = false;
                    }
                    FDocument.Open(WorkingStream, false, true);
                }
            } catch (System.Exception ex) {
                object obj = FDocument;
                ValueUtilities.DisposeAndNull(ref obj);
                FDocument = (SBOffice.TElOfficeDocument)obj;
                if (StreamOwned) {
                    obj = WorkingStream;
                    ValueUtilities.DisposeAndNull(ref obj);
                    WorkingStream = (System.IO.Stream)obj;
                }
                WorkingStream = null;
                StreamOwned = false;
                StreamUtils.ThrowWithMessage(ex, "Failed to load the Office file");
            }
        }
        // Finalizes opened/created structures.
        protected internal void CommitChanges(bool save) {
            OfficeSignatureComponent self = this;
            // Runs only once every session is ended; EndSession and EndNestedSession bring
            // OpenDepth to 0 before calling this.
            if (OpenDepth > 0) {
                ValueUtilities.ThrowWithCode(0x100003, "Invalid component state");
            }
            try {
                try {
                    // The document is closed before FinalizeWorkingFiles reads WorkingStream in
                    // the finally block.
                    FDocument.Close();
                } catch (System.Exception ex) {
                    // A close failure turns save off, so the finally block discards the working
                    // copy instead of saving it.
                    save = false;
                    StreamUtils.ThrowWithMessage(ex, "Failed to save the file");
                }
                // The output-settings check from OpenForEditing is repeated at commit time when
                // saving.
                if (save && !ValueUtilities.IsNullOrEmptyString(ProxyHost) && InputStream2 != null) {
                    ValueUtilities.ThrowWithCode(0x100002, "Either output filename or output stream should be specified, but not both");
                }
                if (save && !(EditMode)) {
                    ValueUtilities.ThrowWithCode(0x100003, "The component is not in edit mode");
                }
            } finally {
                object obj = FDocument;
                ValueUtilities.DisposeAndNull(ref obj);
                FDocument = (SBOffice.TElOfficeDocument)obj;
                self.FinalizeWorkingFiles(save);
            }
        }
        // Prepares the component for termination.
        protected internal void CloseWithoutSaving() {
            // Same depth guard as CommitChanges: only the call that ends the last session may
            // close.
            if (OpenDepth > 0) {
                ValueUtilities.ThrowWithCode(0x100003, "Invalid component state");
            }
            try {
                // The document is closed without saving; the finally block disposes it and any
                // owned stream even if Close throws, and leaves a borrowed caller stream open.
                FDocument.Close();
            } finally {
                object obj = FDocument;
                ValueUtilities.DisposeAndNull(ref obj);
                FDocument = (SBOffice.TElOfficeDocument)obj;
                if (StreamOwned) {
                    obj = WorkingStream;
                    ValueUtilities.DisposeAndNull(ref obj);
                    WorkingStream = (System.IO.Stream)obj;
                }
                WorkingStream = null;
                StreamOwned = false;
            }
        }
        // Prepares the object or document for work.
        protected internal void BeginComponentSession(bool editMode) {
            OfficeSignatureComponent self = this;
            // Only the outermost call opens the document; nested calls just check the requested
            // mode and raise the depth.
            if (OpenDepth == 0) {
                // Set before opening because ReleaseFailedOpen reads it if loading fails.
                EditMode = editMode;
                if (editMode) {
                    self.OpenForEditing();
                } else {
                    self.OpenForReading();
                }
                // Signatures are loaded and the DocumentLoaded event raised only after the
                // document is open.
                try {
                    self.LoadAllSignatures();
                    self.RaiseDocumentLoaded();
                    // When Closing is set and signatures were found, every signature is validated
                    // right after loading.
                    if (Closing && NewSignatures.Count > 0) {
                        self.ValidateAllSignatures();
                    }
                } catch (SecureBlackboxErrorBase) {
                    self.ReleaseFailedOpen();
                    throw;
                } catch (System.Exception ex) {
                    self.ReleaseFailedOpen();
                    StreamUtils.ThrowWithMessage(ex, "Failed to load the file");
                }
            } else {
                // A nested call may ask for reading inside an edit session, but not for editing
                // inside a read session.
                if (!EditMode && editMode) {
                    ValueUtilities.ThrowWithCode(0x100003, "The component is not in edit mode");
                }
            }
            // Reached only after a successful open and load, or for a nested call; two Begin calls
            // give depth 2, and the first End then only lowers it to 1.
            OpenDepth++;
        }
        // Releases the document and working copy opened by a session start that did not complete.
        private void ReleaseFailedOpen() {
            // The document is disposed before the working files it was opened on are released.
            object obj = FDocument;
            ValueUtilities.DisposeAndNull(ref obj);
            FDocument = (SBOffice.TElOfficeDocument)obj;
            // OpenForReading never creates a temporary file, so in a read session any name left
            // here is not this session's and must not be deleted.
            if (!EditMode) {
                TempFileName = "";
            }
            // Never saves; releases an owned stream and, in an edit session, deletes the temp
            // copy.
            FinalizeWorkingFiles(false);
        }
        // Finalizes the object or document if necessary
        protected internal void EndSession(bool save) {
            OfficeSignatureComponent self = this;
            // Decremented first, so only the call that returns the depth to 0 commits or closes.
            OpenDepth--;
            if (OpenDepth == 0) {
                // Edit sessions commit, honouring save; read sessions close and ignore save.
                if (EditMode) {
                    self.CommitChanges(save);
                } else {
                    self.CloseWithoutSaving();
                }
            }
            // Clamps an unmatched call: from depth 0 the decrement gives -1, which skips the close
            // branch and is reset to 0 here.
            if (OpenDepth < 0) {
                OpenDepth = 0;
            }
        }
        // Saves changes made to the document, if necessary
        protected internal void EndNestedSession(bool save) {
            OfficeSignatureComponent self = this;
            // Decremented first, as in EndSession, so only the call reaching 0 commits or closes.
            OpenDepth--;
            if (OpenDepth == 0) {
                if (EditMode) {
                    self.CommitChanges(save);
                } else {
                    // In a read session the document is closed first and only then is a save
                    // request rejected, so the error is raised after cleanup.
                    self.CloseWithoutSaving();
                    if (save && !(EditMode)) {
                        ValueUtilities.ThrowWithCode(0x100003, "The component is not in edit mode");
                    }
                }
            } else {
                // With sessions still open, an edit session, or any save request, closes the
                // document and reopens it on WorkingStream; in an edit session this happens even
                // when save is false.
                if (OpenDepth > 0 && (EditMode || save)) {
                    // A save request inside a read session is rejected before anything is closed.
                    if (save && !(EditMode)) {
                        ValueUtilities.ThrowWithCode(0x100003, "The component is not in edit mode");
                    }
                    try {
                        FDocument.Close();
                    } catch (System.Exception ex) {
                        OpenDepth = 0;
                        object obj = FDocument;
                        ValueUtilities.DisposeAndNull(ref obj);
                        FDocument = (SBOffice.TElOfficeDocument)obj;
                        self.FinalizeWorkingFiles(false);
                        StreamUtils.ThrowWithMessage(ex, "Failed to save the file");
                    }
                    try {
                        // Rewound so the reopened document is read from the start of the working
                        // stream.
                        WorkingStream.Position = 0;
                        FDocument.Open(WorkingStream);
                        self.RaiseIntercept(0, Label + ".AfterOpenDocument.OfficeDocument", FDocument);
                    } catch (System.Exception ex) {
                        OpenDepth = 0;
                        object obj = FDocument;
                        ValueUtilities.DisposeAndNull(ref obj);
                        FDocument = (SBOffice.TElOfficeDocument)obj;
                        self.FinalizeWorkingFiles(false);
                        StreamUtils.ThrowWithMessage(ex, "Failed to load the Office file");
                    }
                    // Signatures are reloaded because the old records describe the closed
                    // document; unlike BeginComponentSession, a load failure here leaves the
                    // reopened document and the depth in place.
                    try {
                        self.LoadAllSignatures();
                        self.RaiseDocumentLoaded();
                    } catch (SecureBlackboxErrorBase) {
                        throw;
                    } catch (System.Exception ex) {
                        StreamUtils.ThrowWithMessage(ex, "Failed to load the file");
                    }
                }
            }
            // Clamps the depth at 0 after an unmatched call, as in EndSession.
            if (OpenDepth < 0) {
                OpenDepth = 0;
            }
        }
        // Calls the low-level SignatureHandler signing procedure
        protected internal void UpdateSignature(SBOffice.TElOfficeCustomSignatureHandler ASignatureHandler) {
            // Dispatches on the concrete handler type, testing the OpenXML base type first; a
            // handler of any other type is left untouched.
            if (ASignatureHandler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
                SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = ASignatureHandler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
                openXmlHandler.UpdateSignature();
            } else if (ASignatureHandler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
                SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = ASignatureHandler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
                binaryXmlHandler.UpdateSignature();
            } else if (ASignatureHandler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
                SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = ASignatureHandler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
                openOfficeHandler.UpdateSignature();
            }
        }
        // Returns XML verifier instance used by the particular signature handler
        // object.
        protected internal SBXMLSig.TElXMLVerifier GetXMLVerifier(SBOffice.TElOfficeCustomSignatureHandler Handler) {
            SBXMLSig.TElXMLVerifier verifier;
            // Returns the handler's Verifier for the three XML-based handler types and null for
            // any handler that is none of them; callers test the result with IsNotNull.
            if (Handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
                SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
                verifier = openXmlHandler.Verifier;
            } else if (Handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
                SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = Handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
                verifier = binaryXmlHandler.Verifier;
            } else if (Handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
                SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = Handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
                verifier = openOfficeHandler.Verifier;
            } else {
                verifier = null;
            }
            return verifier;
        }
        // Returns XAdES verifier instance used by the particular signature handler
        // object.
        protected internal SBXMLAdESIntf.TElXAdESVerifier GetXAdESVerifier(SBOffice.TElOfficeCustomSignatureHandler Handler) {
            SBXMLAdESIntf.TElXAdESVerifier verifier;
            // XAdESProcessor is cast through object to TElXAdESVerifier; a null processor comes
            // back as null, while a processor of an unrelated type makes the cast throw.
            if (Handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
                SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
                verifier = (SBXMLAdESIntf.TElXAdESVerifier)((object)openXmlHandler.XAdESProcessor);
            } else if (Handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
                SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = Handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
                verifier = (SBXMLAdESIntf.TElXAdESVerifier)((object)binaryXmlHandler.XAdESProcessor);
            } else if (Handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
                SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = Handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
                verifier = (SBXMLAdESIntf.TElXAdESVerifier)((object)openOfficeHandler.XAdESProcessor);
            } else {
                verifier = null;
            }
            return verifier;
        }
        // Extracts information about the particular signature from the signature
        // handler object, converts it to local format, and adds to the list.
        protected internal void LoadSignatureAt(int Index) {
            OfficeSignatureComponent self = this;
            // Index must address one of the document's signature handlers, from 0 to
            // SignatureHandlerCount - 1.
            if (Index < 0 || Index >= FDocument.SignatureHandlerCount) {
                ValueUtilities.ThrowError("Index out of bounds");
            }
            SBOffice.TElOfficeCustomSignatureHandler handler = FDocument[Index];
            OfficeSignatureCore signature = new OfficeSignatureCore();
            // The record is appended before it is filled, so with LoadAllSignatures clearing the
            // list and loading in order, record i matches handler i; an exception below leaves a
            // partly filled record in the list.
            NewSignatures.AppendReference(signature);
            // Each record keeps a reference back to this component.
            signature.Validator = this;
            SBXMLSig.TElXMLVerifier xmlVerifier = self.GetXMLVerifier(handler);
            // XML signature details are copied only from handlers that expose an XML verifier.
            if (StreamUtils.IsNotNull(xmlVerifier)) {
                self.ExtractXMLInfo(xmlVerifier, signature);
            }
            SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = self.GetXAdESVerifier(handler);
            // XAdES details, revocation data and timestamps are extracted only for handlers
            // exposing a XAdES verifier, with its events attached before any extraction.
            if (StreamUtils.IsNotNull(xadesVerifier)) {
                self.SetupXAdESVerifierEvents(xadesVerifier);
                self.ExtractXAdESInfo(xadesVerifier, signature);
                self.ExtractRevInfo(xadesVerifier, signature);
                self.ExtractTimestamps(Index, xadesVerifier);
            }
            // Kind, dates and other handler-specific fields are filled for every handler,
            // including invalid-signature handlers.
            self.ExtractHandlerInfo(handler, signature);
            // Each signed part or entry becomes an OfficeSignedPart2 in the signature's
            // ExtensionList in handler order; ValidateSignatureAt later indexes that list with the
            // same i.
            if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
                SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
                for (int i = 0, last = openXmlHandler.SignedPartCount - 1; i <= last; i++) {
                    OfficeSignedPart2 part = new OfficeSignedPart2();
                    try {
                        part.AssignSignedPart(openXmlHandler[i]);
                    } catch {
                        object obj = part;
                        ValueUtilities.DisposeAndNull(ref obj);
                        part = (OfficeSignedPart2)obj;
                        throw;
                    }
                    signature.ExtensionList.AppendReference(part);
                }
            } else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
                SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
                for (int i = 0, last = binaryXmlHandler.SignedEntryCount - 1; i <= last; i++) {
                    OfficeSignedPart2 part = new OfficeSignedPart2();
                    try {
                        part.AssignSignedPart(binaryXmlHandler[i]);
                    } catch {
                        object obj = part;
                        ValueUtilities.DisposeAndNull(ref obj);
                        part = (OfficeSignedPart2)obj;
                        throw;
                    }
                    signature.ExtensionList.AppendReference(part);
                }
            } else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
                SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
                for (int i = 0, last = openOfficeHandler.SignedEntryCount - 1; i <= last; i++) {
                    OfficeSignedPart2 part = new OfficeSignedPart2();
                    try {
                        part.AssignSignedPart(openOfficeHandler[i]);
                    } catch {
                        object obj = part;
                        ValueUtilities.DisposeAndNull(ref obj);
                        part = (OfficeSignedPart2)obj;
                        throw;
                    }
                    signature.ExtensionList.AppendReference(part);
                }
            }
        }
        // Reloads all signatures from the document.
        protected internal void LoadAllSignatures() {
            OfficeSignatureComponent self = this;
            // Runs first so CurrentSignatureSet points at RootSignatureSet rather than at the
            // ExtensionList of a signature about to be cleared.
            BindActiveStores();
            // Every per-document collection is emptied, so a reload from EndNestedSession does not
            // mix old and new entries.
            EmbeddedCertificates.Clear();
            EmbeddedCrls.Clear();
            EmbeddedOcsps.Clear();
            NewSignatures.Clear();
            // The active record is reset to NewSignature before the list is rebuilt.
            ActiveNewSignature = NewSignature;
            Timestamps.Clear();
            RootSignatureSet.Clear();
            // Loads indexes 0 to count - 1 in order, which keeps record i in NewSignatures aligned
            // with handler i; a document with no handlers leaves the list empty.
            for (int i = 0, last = FDocument.SignatureHandlerCount - 1; i <= last; i++) {
                self.LoadSignatureAt(i);
            }
            ClientAuthRequestedFlag = false;
            // Listeners are told once after all signatures are loaded.
            NotifyNotification("SignaturesLoaded", "");
        }
        // Reloads verification state of the particlar signature in the document.
        protected internal void RefreshXAdESSignature(int index) {
            OfficeSignatureComponent self = this;
            // Same bounds rule as LoadSignatureAt: index must address an existing handler.
            if (index < 0 || index >= FDocument.SignatureHandlerCount) {
                ValueUtilities.ThrowError("Index out of bounds");
            }
            SBOffice.TElOfficeCustomSignatureHandler handler = FDocument[index];
            // Handlers without a XAdES verifier are left unchanged.
            SBXMLAdESIntf.TElXAdESVerifier verifier = self.GetXAdESVerifier(handler);
            if (StreamUtils.IsNotNull(verifier)) {
                // The record is fetched by the same index as the handler.
                OfficeSignatureCore signature = self.SignatureList.GetSignature(index);
                self.ExtractXAdESInfo(verifier, signature);
                self.ExtractRevInfo(verifier, signature);
                string signatureUri = signature.FullUri;
                // This signature's timestamps are removed before re-extraction so they are not
                // duplicated; the loop runs backwards so RemoveAt does not shift entries not yet
                // checked. With 3 timestamps where 0 and 2 match, i = 2 removes one, i = 1 keeps
                // one, i = 0 removes one.
                for (int i = Timestamps.Count - 1, first = 0; i >= first; i--) {
                    if (SBStrUtils.__Global.StringEquals(Timestamps.GetItemAt(i).ParentEntity, signatureUri)) {
                        Timestamps.RemoveAt(i);
                    }
                }
                self.ExtractTimestamps(index, verifier);
                // Runtime XAdES details are taken last, after revocation data and timestamps are
                // refreshed.
                self.ExtractRuntimeXAdESInfo(verifier, signature);
            }
        }
        // Extracts the information contained in a signature handler about a
        // signature, and fills the ASignature structure.
        protected internal void ExtractHandlerInfo(SBOffice.TElOfficeCustomSignatureHandler Handler, OfficeSignatureCore ASignature) {
            // Invalid-signature handlers are tested first and record only a kind, a fixed validity
            // state and the handler's error message.
            if (Handler is SBOffice.TElOfficeOpenXMLInvalidSignatureHandler) {
                ASignature.SignatureKind = 3;
                ASignature.SignatureValidityState = 4;
                ASignature.LogText = (Handler as SBOffice.TElOfficeOpenXMLInvalidSignatureHandler).ErrorMessage;
            } else if (Handler is SBOffice.TElOfficeBinaryInvalidSignatureHandler) {
                ASignature.SignatureKind = 1;
                ASignature.SignatureValidityState = 4;
                ASignature.LogText = (Handler as SBOffice.TElOfficeBinaryInvalidSignatureHandler).ErrorMessage;
            } else if (Handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
                ASignature.CreationDate = (Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).SignatureTime.ValueUTC;
                if (Handler is SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler) {
                    ASignature.SignatureKind = 3;
                    ASignature.FSignatureInfoV1.Assign((Handler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).SignatureInfoV1);
                } else if (Handler is SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler) {
                    ASignature.SignatureKind = 4;
                    ASignature.IsSignatureOriginSigned = (Handler as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler).IsSignatureOriginSigned();
                }
                // The digest method is mapped to a hash algorithm, then to that algorithm's name.
                ASignature.DigestAlgorithmName = CryptoHelpers.GetHashAlgorithmName(SBXMLSec.__Global.DigestMethodToHashAlgorithm((Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).DigestMethod));
                ASignature.IsCorePropertiesSigned = (Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).IsCorePropertiesSigned();
                ASignature.IsDocumentSigned = (Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).IsDocumentSigned();
                ASignature.SignatureId2 = (Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).SignatureId;
                ASignature.SignaturePartName = (Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).SignaturePartName;
            } else if (Handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler) {
                ASignature.SignatureKind = 1;
                ASignature.CreationDate = (Handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler).SignTime;
                ASignature.ExpireDate = (Handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler).ExpireTime;
            } else if (Handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
                ASignature.SignatureKind = 2;
                ASignature.FSignatureInfoV1.Assign((Handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureInfoV1);
                ASignature.CreationDate = (Handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureTime.ValueUTC;
                ASignature.DigestAlgorithmName = CryptoHelpers.GetHashAlgorithmName(SBXMLSec.__Global.DigestMethodToHashAlgorithm((Handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).DigestMethod));
            } else if (Handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
                ASignature.SignatureKind = 5;
                ASignature.CreationDate = (Handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).SignatureTime.ValueUTC;
                ASignature.DigestAlgorithmName = CryptoHelpers.GetHashAlgorithmName(SBXMLSec.__Global.DigestMethodToHashAlgorithm((Handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).DigestMethod));
                ASignature.IsDocumentSigned = (Handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).IsDocumentSigned();
                ASignature.SignatureId2 = (Handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).SignatureId;
            }
        }
        // Verifies a single signature.
        protected internal void ValidateSignatureAt(int Index) {
            OfficeSignatureComponent self = this;
            // No bounds check here: Index must be valid for both FDocument and NewSignatures,
            // which ValidateAllSignatures and RevalidateSignature keep through their loop range
            // and checks.
            SBOffice.TElOfficeCustomSignatureHandler handler = FDocument[Index];
            OfficeSignatureCore signature = ((RawSignatureList)NewSignatures).GetSignature(Index);
            // ActiveNewSignature points at this record while it is validated;
            // ValidateAllSignatures and RevalidateSignature reset it afterwards.
            ActiveNewSignature = signature;
            signature.ResetChainState();
            BindActiveStores();
            // Stores are rebound, then narrowed to this signature's signed-part list by passing
            // its FullUri with flag 262144, the flag ApplyInfoTypes tests.
            ApplyInfoTypes(signature.FullUri, 262144);
            SBCustomCertStorage.TElCustomCertStorage certStorage = null;
            SBX509.TElX509Certificate signerCert = null;
            // The first pass only collects the signer certificate, the first embedded one if there
            // is any, and the certificate storage; a handler of an unknown type returns without
            // validation.
            if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
                SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
                if (openXmlHandler.Certificates.Count > 0) {
                    signerCert = openXmlHandler.Certificates[0];
                }
                certStorage = openXmlHandler.Certificates;
            } else if (handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler) {
                SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler cryptoApiHandler = handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;
                if (StreamUtils.IsNotNull(cryptoApiHandler.Certificate)) {
                    signerCert = cryptoApiHandler.Certificate;
                }
                certStorage = cryptoApiHandler.IntermediateCertificatesStorage;
            } else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
                SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
                if (binaryXmlHandler.Certificates.Count > 0) {
                    signerCert = binaryXmlHandler.Certificates[0];
                }
                certStorage = binaryXmlHandler.Certificates;
            } else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
                SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
                if (openOfficeHandler.Certificates.Count > 0) {
                    signerCert = openOfficeHandler.Certificates[0];
                }
                certStorage = openOfficeHandler.Certificates;
            } else {
                return;
            }
            if (StreamUtils.IsNotNull(certStorage)) {
                // Embedded certificates are registered and their ids merged into the record's
                // ChainCertificateIds.
                signature.ChainCertificateIds = TspHelpers.MergeIntArrays(signature.ChainCertificateIds, self.RegisterEmbeddedCertificates(certStorage), true);
            }
            self.SetSignatureSignerCertificate(signature, signerCert);
            bool validate = true;
            bool validateChain = true;
            // Listeners may switch off validation or chain validation through the packed flags.
            bool[] validateRef = ValueUtilities.PackBool(validate);
            bool[] validateChainRef = ValueUtilities.PackBool(validateChain);
            NotifySignatureFound(Index, signature.FullUri, signature.Reference2, signature.Data, signature.Payload2, (signature.ResultCode >= 0), validateRef, validateChainRef);
            validate = ValueUtilities.UnpackBool(validateRef);
            validateChain = ValueUtilities.UnpackBool(validateChainRef);
            // When validation is switched off, the state depends only on the sign of ResultCode:
            // negative gives 3, otherwise 1.
            if (!validate) {
                if (signature.ResultCode < 0) {
                    signature.SignatureValidityState = 3;
                } else {
                    signature.SignatureValidityState = 1;
                }
                ClientAuthRequestedFlag = false;
                return;
            }
            // Cleared so that from here on only the certificate reported by the handler after
            // Validate is used; if validation throws, it stays null.
            signerCert = null;
            self.RaiseIntercept(0, Label + ".BeforeValidateSignature.Signature", handler);
            try {
                // The component's stores are copied into native form, and each handler is given
                // FNativeKnownCertificates as its CertStorage before Validate.
                self.CopyStoragesToNative();
                if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
                    SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
                    self.SetupXAdESVerifier((SBXMLAdESIntf.TElXAdESVerifier)(openXmlHandler.XAdESProcessor));
                    openXmlHandler.CertStorage = FNativeKnownCertificates;
                    SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus openXmlStatus = openXmlHandler.Validate();
                    signature.SignatureValidityState = OfficeSignatureHelper.ConvertSignatureValidity(openXmlStatus);
                    signerCert = openXmlHandler.SignerCertificate;
                    // Per-part results go into each part's FormatVersion, index for index with the
                    // ExtensionList built by LoadSignatureAt.
                    for (int i = 0, last = openXmlHandler.SignedPartCount - 1; i <= last; i++) {
                        signature.ExtensionList.GetSignedPart(i).FormatVersion = OfficeSignatureHelper.ConvertSignatureValidity(openXmlHandler[i].ValidationStatus);
                    }
                } else if (handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler) {
                    SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler cryptoApiHandler = handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;
                    cryptoApiHandler.CertStorage = FNativeKnownCertificates;
                    SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus binaryStatus = cryptoApiHandler.Validate();
                    signature.SignatureValidityState = OfficeSignatureHelper.ConvertSignatureValidity(binaryStatus);
                    signerCert = cryptoApiHandler.SignerCertificate;
                } else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
                    SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
                    self.SetupXAdESVerifier((SBXMLAdESIntf.TElXAdESVerifier)(binaryXmlHandler.XAdESProcessor));
                    binaryXmlHandler.CertStorage = FNativeKnownCertificates;
                    SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus binaryStatus = binaryXmlHandler.Validate();
                    signature.SignatureValidityState = OfficeSignatureHelper.ConvertSignatureValidity(binaryStatus);
                    signerCert = binaryXmlHandler.SignerCertificate;
                    for (int i = 0, last = binaryXmlHandler.SignedEntryCount - 1; i <= last; i++) {
                        signature.ExtensionList.GetSignedPart(i).FormatVersion = OfficeSignatureHelper.ConvertSignatureValidity(binaryXmlHandler[i].ValidationStatus);
                    }
                } else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
                    SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
                    self.SetupXAdESVerifier((SBXMLAdESIntf.TElXAdESVerifier)(openOfficeHandler.XAdESProcessor));
                    openOfficeHandler.CertStorage = FNativeKnownCertificates;
                    SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus openOfficeStatus = openOfficeHandler.Validate();
                    signature.SignatureValidityState = OfficeSignatureHelper.ConvertSignatureValidity(openOfficeStatus);
                    signerCert = openOfficeHandler.SignerCertificate;
                    for (int i = 0, last = openOfficeHandler.SignedEntryCount - 1; i <= last; i++) {
                        signature.ExtensionList.GetSignedPart(i).FormatVersion = OfficeSignatureHelper.ConvertSignatureValidity(openOfficeHandler[i].ValidationStatus);
                    }
                }
            } catch {
                signature.SignatureValidityState = 4;
            }
            self.SetSignatureSignerCertificate(signature, signerCert);
            SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = self.GetXAdESVerifier(handler);
            if (StreamUtils.IsNotNull(xadesVerifier)) {
                self.RaiseIntercept(0, Label + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
                // Only a signature whose state is 0 has its XAdES details extracted and, when its
                // levels pass IsAllowedChar, a first VerifyXAdES pass without chain checks; a
                // false result lowers the state to 2.
                if (signature.SignatureValidityState == 0) {
                    self.ExtractXAdESInfo(xadesVerifier, signature);
                    if (TspHelpers.IsAllowedChar(signature.AdesSignatureLevels)) {
                        if (!self.VerifyXAdES(xadesVerifier, Index, signature, false, false)) {
                            signature.SignatureValidityState = 2;
                        }
                    }
                }
            } else {
                self.ExtractXAdESInfo(xadesVerifier, signature);
            }
            BindActiveStores();
            ApplyInfoTypes(signature.FullUri, 262144);
            // Listeners see the resulting state and may cancel, which aborts this and any later
            // validations through ThrowCancelled.
            bool[] cancelRef = ValueUtilities.PackBool(false);
            NotifySignatureValidated(Index, signature.FullUri, signature.Reference2, signature.Data, signature.Payload2, signature.SignatureValidityState, cancelRef);
            if (ValueUtilities.UnpackBool(cancelRef)) {
                TspHelpers.ThrowCancelled();
            }
            // Second phase, again only for state 0: XAdES signatures get a full VerifyXAdES using
            // the listener's validateChain choice, other signatures a plain chain check when
            // validateChain is true; native stores are cleared afterwards even if verification
            // throws.
            if (signature.SignatureValidityState == 0) {
                BindActiveStores();
                ApplyInfoTypes(signature.FullUri, 262144);
                if (TspHelpers.IsAllowedChar(signature.AdesSignatureLevels)) {
                    self.RaiseIntercept(0, Label + ".BeforeVerifyXAdES.Signature", handler);
                    self.RaiseIntercept(0, Label + ".BeforeVerifyXAdES.XAdESVerifier", xadesVerifier);
                    self.CopyStoragesToNative();
                    try {
                        self.VerifyXAdES(xadesVerifier, Index, signature, validateChain, true);
                    } finally {
                        self.ClearNativeStorages();
                    }
                } else if (validateChain) {
                    self.CopyStoragesToNative();
                    try {
                        self.VerifyChain(Index, signature, signerCert, certStorage);
                    } finally {
                        self.ClearNativeStorages();
                    }
                }
            }
            // Clearing this on any failure means that after ValidateAllSignatures it stays true
            // only if no signature failed or was skipped by a listener.
            if (signature.SignatureValidityState != 0 || signature.ChainValidityResult != 0) {
                ClientAuthRequestedFlag = false;
            }
        }
        // Performs verification of all signatures.
        protected internal void ValidateAllSignatures() {
            OfficeSignatureComponent self = this;
            // Starts true; ValidateSignatureAt clears it when a signature fails or is skipped.
            ClientAuthRequestedFlag = true;
            // A fresh certificate validator serves this run only: it is attached to ChainValidator
            // here and detached and disposed in the finally block, even if a signature throws.
            FCertificateValidator = new SBCertValidator.TElX509CertificateValidator();
            try {
                ChainValidator.Attach(FCertificateValidator);
                // Validates by handler index, matching the record order built by
                // LoadAllSignatures.
                for (int i = 0, last = FDocument.SignatureHandlerCount - 1; i <= last; i++) {
                    self.ValidateSignatureAt(i);
                }
            } finally {
                // Restores the active record and store binding changed during validation.
                ActiveNewSignature = NewSignature;
                ChainValidator.Detach(FCertificateValidator);
                object validator = FCertificateValidator;
                ValueUtilities.DisposeAndNull(ref validator);
                FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)validator;
                BindActiveStores();
            }
        }
        // Creates OuterList object.
        protected internal override ConfigEntryList CreateSignatureList() {
            ConfigEntryList list = new RawSignatureList();
            return list;
        }
        // Property Handlers
        public int ReadDocumentFormat() {
            // Format and type are read from FDocument as it currently stands, so they reflect the
            // open session's document.
            int format = OfficeSignatureHelper.GetDocumentFormat(FDocument);
            return format;
        }
        public string ReadDocumentType() {
            string documentType = OfficeSignatureHelper.GetDocumentType(FDocument);
            return documentType;
        }
        public RawSignatureList GetSignatureList() {
            return (RawSignatureList)ActiveSignatures;
        }
        public RawSignedPartList GetCurrentSignatureSet() {
            return CurrentSignatureSet;
        }
        protected internal override string GetConfig(string name) {
            string result;
            // Any name beginning with SignatureLine is answered by OfficeSignatureHelper from the
            // open document.
            if (SBStrUtils.__Global.StringStartsWith(name, "SignatureLine", true)) {
                result = OfficeSignatureHelper.GetSignatureLineConfigProp(FDocument, name);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureOriginPartURI")) {
                if (StreamUtils.IsNotNull(FDocument) && StreamUtils.IsNotNull(FDocument.OpenXMLDocument)) {
                    result = GetConverter().FormatString(FDocument.OpenXMLDocument.SignatureOriginPartURI);
                } else {
                    result = GetConverter().FormatString("");
                }
            } else if (ValueUtilities.EqualsIgnoreCase(name, "CompressionLevel")) {
                // CompressionLevel comes from whichever package is present, tested in the order
                // OpenXML, OpenXPS, OpenDocument; with no document or package it reads as 0.
                if (StreamUtils.IsNotNull(FDocument) && StreamUtils.IsNotNull(FDocument.OpenXMLDocument) && FDocument.OpenXMLDocument.Package is SBOfficePackage.TElOfficeZipPackage) {
                    result = GetConverter().FormatLong((FDocument.OpenXMLDocument.Package as SBOfficePackage.TElOfficeZipPackage).CompressionLevel);
                } else if (StreamUtils.IsNotNull(FDocument) && StreamUtils.IsNotNull(FDocument.OpenXPSDocument) && FDocument.OpenXPSDocument.Package is SBOfficePackage.TElOfficeZipPackage) {
                    result = GetConverter().FormatLong((FDocument.OpenXPSDocument.Package as SBOfficePackage.TElOfficeZipPackage).CompressionLevel);
                } else if (StreamUtils.IsNotNull(FDocument) && StreamUtils.IsNotNull(FDocument.OpenDocument) && StreamUtils.IsNotNull(FDocument.OpenDocument.Package)) {
                    result = GetConverter().FormatLong(FDocument.OpenDocument.Package.CompressionLevel);
                } else {
                    result = GetConverter().FormatLong(0);
                }
            } else {
                // Any other name falls through to the base class.
                result = base.GetConfig(name);
            }
            return result;
        }
        protected internal override void SetConfig(string name, string value) {
            // Writes need an open document of the matching kind; otherwise they are ignored, while
            // reads return defaults.
            if (ValueUtilities.EqualsIgnoreCase(name, "SignatureOriginPartURI")) {
                if (StreamUtils.IsNotNull(FDocument) && StreamUtils.IsNotNull(FDocument.OpenXMLDocument)) {
                    FDocument.OpenXMLDocument.SignatureOriginPartURI = GetConverter().FormatRaw(value);
                }
            } else if (ValueUtilities.EqualsIgnoreCase(name, "CompressionLevel")) {
                // Same package order as GetConfig, so a value is written to the first package
                // found.
                if (StreamUtils.IsNotNull(FDocument) && StreamUtils.IsNotNull(FDocument.OpenXMLDocument) && FDocument.OpenXMLDocument.Package is SBOfficePackage.TElOfficeZipPackage) {
                    (FDocument.OpenXMLDocument.Package as SBOfficePackage.TElOfficeZipPackage).CompressionLevel = GetConverter().ParseIntValue(value);
                } else if (StreamUtils.IsNotNull(FDocument) && StreamUtils.IsNotNull(FDocument.OpenXPSDocument) && FDocument.OpenXPSDocument.Package is SBOfficePackage.TElOfficeZipPackage) {
                    (FDocument.OpenXPSDocument.Package as SBOfficePackage.TElOfficeZipPackage).CompressionLevel = GetConverter().ParseIntValue(value);
                } else if (StreamUtils.IsNotNull(FDocument) && StreamUtils.IsNotNull(FDocument.OpenDocument) && StreamUtils.IsNotNull(FDocument.OpenDocument.Package)) {
                    FDocument.OpenDocument.Package.CompressionLevel = GetConverter().ParseIntValue(value);
                }
            } else {
                // Any other name falls through to the base class.
                base.SetConfig(name, value);
            }
        }
        // Cleans up the object.
        protected internal override void ClearState() {
            OfficeSignatureComponent self = this;
            // Base state is cleared first, then the document, stream, temp-file and depth fields.
            base.ClearState();
            self.ResetComponentState();
        }
        // Rebinds the current signed part set to the document's root set.
        protected internal override void BindActiveStores() {
            base.BindActiveStores();
            // Always returns to the document-level list, undoing any narrowing by ApplyInfoTypes.
            CurrentSignatureSet = RootSignatureSet;
        }
        // Resets bitmask of known structures and reinitializes certain objects
        // with respect to the current flags.
        protected internal override void ApplyInfoTypes(string signatureName, int infoTypes) {
            base.ApplyInfoTypes(signatureName, infoTypes);
            // Only the 262144 flag changes CurrentSignatureSet; 262145 includes it, 1 does not.
            if ((infoTypes & 262144) > 0) {
                // An empty name selects the document-level list.
                if (ValueUtilities.IsNullOrEmptyString(signatureName)) {
                    CurrentSignatureSet = RootSignatureSet;
                } else {
                    // The name is converted to sequence form; a loaded signature with that name
                    // selects its ExtensionList, the NewSignature base URI selects the root list,
                    // and any other name raises an invalid-label error.
                    string sequenceName = TspHelpers.ToSequenceName(signatureName);
                    int index = NewSignatures.IndexOfName(sequenceName);
                    if (index >= 0) {
                        OfficeSignatureCore signature = ((RawSignatureList)NewSignatures).GetSignature(index);
                        CurrentSignatureSet = signature.ExtensionList;
                    } else if (SBStrUtils.__Global.StringEquals(sequenceName, NewSignature.BaseUri)) {
                        CurrentSignatureSet = RootSignatureSet;
                    } else {
                        TspHelpers.RaiseInvalidEntityLabel();
                    }
                }
            }
        }
        // Constructors and destructors.
        public OfficeSignatureComponent(object owner, object context) : base(owner, context) {
            OfficeSignatureComponent self = this;
            FDocument = null;
            // RootSignatureSet must exist before ResetComponentState, which clears it.
            RootSignatureSet = new RawSignedPartList();
            CurrentSignatureSet = RootSignatureSet;
            WorkingStream = null;
            StreamOwned = false;
            self.ResetComponentState();
            // Office security initialization runs for each constructed instance.
            SBOfficeSecurity.__Global.Initialize();
        }
        // Destroys the instance and all owned objects.
        public override void DisposeManaged() {
            // The document is disposed first, then the owned root list; CurrentSignatureSet only
            // refers to a list, so it is dropped rather than disposed.
            object obj = FDocument;
            ValueUtilities.DisposeAndNull(ref obj);
            FDocument = (SBOffice.TElOfficeDocument)obj;
            CurrentSignatureSet = null;
            obj = RootSignatureSet;
            ValueUtilities.DisposeAndNull(ref obj);
            RootSignatureSet = (RawSignedPartList)obj;
            base.DisposeManaged();
        }
        public static void StartDefaultFactory() {
            // Start and stop pass the shared Instance58 factory.
            StartFactory(DefaultComponentFactory.Instance58);
        }
        public static void StopDefaultFactory() {
            StopFactory(DefaultComponentFactory.Instance58);
        }
        // Revalidates an existing signature.  This is to be provided as an
        // additional tool to be used in custom event handlers. The signature
        // to be revalidated must be in the Signatures collection.
        [MethodInfoAttribute("Revalidate")]
        public void RevalidateSignature(string signatureName) {
            OfficeSignatureComponent self = this;
            try {
                // SigningData is emptied before the read-only session starts.
                SigningData = ValueUtilities.EmptyBytes();
                BindActiveStores();
                // Opens in read mode, or joins a session already open without reloading;
                // EndSession in the finally block balances it even when lookup or validation
                // fails.
                self.BeginComponentSession(false);
                try {
                    // The name is converted to sequence form and looked up among loaded
                    // signatures; an unknown name raises an invalid-label error.
                    int index = NewSignatures.IndexOfName(TspHelpers.ToSequenceName(signatureName));
                    if (index < 0) {
                        TspHelpers.RaiseInvalidEntityLabel();
                    }
                    // The index must also address one of the document's handlers before
                    // ValidateSignatureAt uses it unchecked.
                    if (index < 0 || index >= FDocument.SignatureHandlerCount) {
                        ValueUtilities.ThrowError("Failed to load signature data");
                    }
                    self.ValidateSignatureAt(index);
                } finally {
                    // The active record is restored before the session ends.
                    ActiveNewSignature = NewSignature;
                    self.EndSession(false);
                }
            } catch (SecureBlackboxErrorBase) {
                throw;
            } catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Operation failed");
            }
        }
        // Returns the detected document format.
        [LabelAttribute("OfficeDocumentFormat")]
        public int OfficeDocumentFormat {
            get {
                OfficeSignatureComponent self = this;
                return self.ReadDocumentFormat();
            }
        }
        // Returns the detected document type.
        public string DocumentType {
            get {
                OfficeSignatureComponent self = this;
                return self.ReadDocumentType();
            }
        }
        // List of signatures in the document.
        public RawSignatureList SignatureList {
            get {
                OfficeSignatureComponent self = this;
                return self.GetSignatureList();
            }
        }
        // Signed parts of the currently selected signature.
        public RawSignedPartList CurrentSignatures {
            get {
                OfficeSignatureComponent self = this;
                return self.GetCurrentSignatureSet();
            }
        }
        // Returns services implementation for this instance
        public override ComponentBase.ValueConverter GetConverter() {
            // Every instance reports the one static factory instance.
            return DefaultComponentFactory.Instance58;
        }
        // Shared part of the StaticLicenseStart method.
        public static void StartFactory(ComponentBase.ValueConverter converter) {
            // The converter argument is not used; both StartFactory and StopFactory act on
            // XAdESSignatureHandler.HandlerFactory.Instance4.
            XAdESSignatureHandler.HandlerFactory.Instance4.Open2();
        }
        // Shared part of the StaticLicenseStop method.
        public static void StopFactory(ComponentBase.ValueConverter converter) {
            XAdESSignatureHandler.HandlerFactory.Instance4.Close2();
        }
        public class DefaultComponentFactory : XAdESSignatureHandler.HandlerFactory {
            /// <summary>
            /// Single shared factory, created once by the static constructor.
            /// </summary>
            public static readonly OfficeSignatureComponent.DefaultComponentFactory Instance58;
            static DefaultComponentFactory() {
                Instance58 = new OfficeSignatureComponent.DefaultComponentFactory();
            }
            protected internal DefaultComponentFactory() {
            }
            public override System.Type GetComponentType() {
                return typeof(OfficeSignatureComponent);
            }
            public override object CreateComponent(object owner, object context) {
                // Builds components through the public constructor.
                return new OfficeSignatureComponent(owner, context);
            }
            public override void Open2() {
                // Open2 and Close2 route to StartFactory and StopFactory, which act on
                // XAdESSignatureHandler.HandlerFactory.Instance4 rather than on this factory.
                StartFactory(this);
            }
            public override void Close2() {
                StopFactory(this);
            }
        }
    }
}
