/*
 * Opens an encrypted PDF, gets the password or certificate needed to read it, and writes a
 * decrypted copy. Decrypt drives the sequence: OpenDocument loads the input into WorkingStream and
 * the document. EnsureDecrypted refreshes EncryptionInfo, runs ValidateCredentials and decrypts.
 * NotifyDocumentLoaded then lets the owner cancel, and CloseDocument saves only if all of that
 * succeeded. Credentials come from PasswordText and DecryptionCert, which the owner may change
 * while handling the Encrypted event raised from the retry loops. Events reach the owner only when
 * it implements IDecryptionEvents3; otherwise the Raise methods defined here do nothing.
 */
namespace Core {
    using System;
    
    [TypeInfoAttribute("PDFDecryptor", 2054, "")]
    public class PdfDecryptorCore : PdfProcessorBase {
        /// <summary>
        /// Set in the constructor only when the owner implements IDecryptionEvents3; while it is
        /// null, the Encrypted, Notification and DocumentLoaded events are skipped.
        /// </summary>
        protected internal IDecryptionEvents3 EventSink;
        protected internal ExternalCryptoSettings Library;
        /// <summary>
        /// Tried first as the owner password and then as the user password in ValidateCredentials;
        /// ResetState sets it to the empty string.
        /// </summary>
        protected internal string PasswordText;
        /// <summary>
        /// Component-owned copy made by SetDecryptionCertificate. It satisfies a public-key
        /// document only when its native certificate has a private key and matches the first
        /// recipient of the first recipient group.
        /// </summary>
        protected internal CertificateEntry DecryptionCert;
        /// <summary>
        /// Rebuilt by each ValidateCredentials run on a public-key document to hold just
        /// DecryptionCert, then handed to the handler as CertStorage. It is released in ResetState,
        /// on OpenDocument failures, in CloseDocument and in DisposeManaged.
        /// </summary>
        protected internal SBCustomCertStorage.TElCustomCertStorage FDecryptionCertStorage;
        
        /// <summary>
        /// Returns the credential state to its defaults: password empty, storage and certificate
        /// released, and Library's settings reset. Each field is passed to DisposeAndNull through
        /// an object temporary by reference, and whatever the helper leaves there is cast back into
        /// the field.
        /// </summary>
        internal void ResetState() {
            PasswordText = "";
            object tmpVar;
            if (FDecryptionCertStorage != null)
                {
                tmpVar = FDecryptionCertStorage;
                ValueUtilities.DisposeAndNull(ref tmpVar);
                FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage) tmpVar;
            }
            if (DecryptionCert != null)
                {
                tmpVar = DecryptionCert;
                ValueUtilities.DisposeAndNull(ref tmpVar);
                DecryptionCert = (CertificateEntry) tmpVar;
            }
            Library.ResetDefaults();
        }
        protected internal override void RaiseDocumentLoaded(bool[] cancel) {
            if (EventSink != null) {
                EventSink.FireDocumentLoaded(cancel);
            }
        }
        protected internal override void RaiseNotification(string eventId, string eventParam) {
            if (EventSink != null) {
                EventSink.FireNotification(eventId, eventParam);
            }
        }
        protected internal void RaiseEncrypted(bool certUsed, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool needCredential, bool[] skipThis) {
            if (EventSink != null) {
                EventSink.FireEncrypted(certUsed, issuerRdn, serialNumber, subjectKeyId, needCredential, skipThis);
            }
        }
        /// <summary>
        /// Hooked to the document's OnDecryptionInfoNeeded in OpenDocument, so credentials are
        /// refreshed and checked whenever the document asks for them; sender is ignored.
        /// </summary>
        protected internal void HandleDecryptionInfoNeeded(object sender) {
            this.UpdateEncryptionInfo();
            this.ValidateCredentials();
        }
        /// <summary>
        /// Does nothing without an open document. A document already marked Decrypted needs only
        /// its info and permissions refreshed. An Encrypted one first has its credentials checked,
        /// which throws if the owner gives up, and is then decrypted.
        /// </summary>
        protected internal void EnsureDecrypted() {
            if (!StreamUtils.IsNotNull(this.FPDFDocument)) {
                return;
            }
            if (this.FPDFDocument.Decrypted) {
                this.UpdateEncryptionInfo();
                this.ApplyPermissions();
            }
            else if (this.FPDFDocument.Encrypted) {
                this.UpdateEncryptionInfo();
                this.ValidateCredentials();
                this.FPDFDocument.Decrypt();
                this.ApplyPermissions();
            }
        }
        /// <summary>
        /// Loads credentials into the document's security handler, looping through the Encrypted
        /// event until they work or the owner gives up. Only password and public-key handlers are
        /// checked; any other handler passes through with just its info recorded.
        /// </summary>
        protected internal void ValidateCredentials() {
            EncryptionInfo.SetEncryptionInfo(this.FPDFDocument.EncryptionHandler);
            // The same text is tried as the owner password first and, failing that, as the user
            // password; one valid match is enough.
            if (this.FPDFDocument.EncryptionHandler is SBPDFSecurity.TElPDFPasswordSecurityHandler) {
                SBPDFSecurity.TElPDFPasswordSecurityHandler passwordHandler = this.FPDFDocument.EncryptionHandler as SBPDFSecurity.TElPDFPasswordSecurityHandler;
                passwordHandler.OwnerPassword = this.PasswordText;
                bool passwordValid;
                if (passwordHandler.IsOwnerPasswordValid()) {
                    passwordValid = true;
                }
                else {
                    passwordHandler.UserPassword = this.PasswordText;
                    passwordValid = passwordHandler.IsUserPasswordValid();
                }
                bool[] cancelFlag;
                // With a working password the event is only informational: needCredential is false
                // and the flag that comes back is ignored.
                if (passwordValid) {
                    cancelFlag = ValueUtilities.PackBool(false);
                    this.RaiseEncrypted(false, "", ValueUtilities.EmptyBytes(), ValueUtilities.EmptyBytes(), false, cancelFlag);
                }
                else {
                    // Each pass packs cancel as true, so an owner that neither sets a new Password
                    // nor clears the flag ends the loop. Example: with no event sink and a wrong
                    // password, the event does nothing, the retry with the same text fails, cancel
                    // is still true and error 26214405 is thrown. An owner that clears the flag
                    // without fixing the password keeps the loop going.
                    while (!passwordValid) {
                        cancelFlag = ValueUtilities.PackBool(true);
                        this.RaiseEncrypted(false, "", ValueUtilities.EmptyBytes(), ValueUtilities.EmptyBytes(), true, cancelFlag);
                        bool cancel = ValueUtilities.UnpackBool(cancelFlag);
                        // PasswordText is read again here because the owner may have set Password
                        // from inside the event.
                        passwordHandler.OwnerPassword = this.PasswordText;
                        if (passwordHandler.IsOwnerPasswordValid()) {
                            passwordValid = true;
                        }
                        else {
                            passwordHandler.UserPassword = this.PasswordText;
                            passwordValid = passwordHandler.IsUserPasswordValid();
                        }
                        if ((!(passwordValid)) && (cancel)) {
                            ValueUtilities.ThrowWithCode(26214405, "Invalid password");
                        }
                    }
                }
            }
            else if (this.FPDFDocument.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler) {
                SBPDFSecurity.TElPDFPublicKeySecurityHandler keyHandler = this.FPDFDocument.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
                // Only recipient 0 of recipient group 0 is offered to the owner and matched
                // against the certificate. A document with no groups, or no recipients in the
                // first group, fails at once with 26214406.
                if (keyHandler.RecipientGroupCount > 0 && keyHandler[0].RecipientInfoCount > 0) {
                    SBPKCS7Utils.TElPKCS7Issuer recipient = keyHandler[0].get_RecipientInfos(0);
                    bool certificateFound = false;
                    while(true) {
                        // A usable certificate must exist, carry a private key and match the
                        // recipient; once found, certificateFound stays true for the rest of the
                        // loop.
                        if (StreamUtils.IsNotNull(this.DecryptionCert) && StreamUtils.IsNotNull(this.DecryptionCert.NativeCertificate) && this.DecryptionCert.NativeCertificate.PrivateKeyExists && keyHandler[0].RecipientInfoMatch(0, this.DecryptionCert.NativeCertificate)) {
                            certificateFound = true;
                        }
                        bool[] cancelFlag = ValueUtilities.PackBool(true);
                        // The event carries the recipient's issuer DN, serial number and subject
                        // key identifier so the owner can pick a certificate; needCredential is
                        // true while none matches yet.
                        this.RaiseEncrypted(true, recipient.Issuer.SaveToDNString(), recipient.SerialNumber, recipient.SubjectKeyIdentifier, !certificateFound, cancelFlag);
                        bool cancel = ValueUtilities.UnpackBool(cancelFlag);
                        // Checked again after the event because the owner may have assigned
                        // DecryptionCertificate inside it.
                        if (StreamUtils.IsNotNull(this.DecryptionCert) && StreamUtils.IsNotNull(this.DecryptionCert.NativeCertificate) && this.DecryptionCert.NativeCertificate.PrivateKeyExists && keyHandler[0].RecipientInfoMatch(0, this.DecryptionCert.NativeCertificate)) {
                            certificateFound = true;
                        }
                        // A match ends the loop even if the owner left cancel set. Without a
                        // match, cancel true throws 26214406 and cancel false raises the event
                        // again.
                        if (certificateFound) {
                            break;
                        }if (cancel) {
                            ValueUtilities.ThrowWithCode(26214406, "Failed to decrypt the file");
                        }
                    }
                    // The previous storage is released before a fresh in-memory one is built, so
                    // repeated calls do not pile up storages. The new storage holds only
                    // DecryptionCert and becomes the handler's CertStorage.
                    object storage = FDecryptionCertStorage;
                    ValueUtilities.DisposeAndNull(ref storage);
                    FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage) storage;
                    FDecryptionCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
                    if (StreamUtils.IsNotNull(this.DecryptionCert)) {
                        FDecryptionCertStorage.Add(this.DecryptionCert.NativeCertificate, true);
                    }
                    keyHandler.CertStorage = FDecryptionCertStorage;
                }
                else {
                    ValueUtilities.ThrowWithCode(26214406, "Failed to decrypt the file");
                }
            }
        }
        protected internal void UpdateEncryptionInfo() {
            EncryptionInfo.SetEncryptionInfo(this.FPDFDocument.EncryptionHandler);
        }
        /// <summary>
        /// Skipped for a document that is neither encrypted nor decrypted. For public-key documents
        /// the permissions come from the first recipient group, because SetEncryptionInfo loads
        /// them only for password handlers. With no groups, Permissions keeps its previous value.
        /// </summary>
        protected internal void ApplyPermissions() {
            if ((!(this.FPDFDocument.Encrypted)) && (!(this.FPDFDocument.Decrypted))) {
                return;
            }
            if (this.FPDFDocument.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler) {
                SBPDFSecurity.TElPDFPublicKeySecurityHandler tmp = this.FPDFDocument.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
                if (tmp.RecipientGroupCount > 0) {
                    EncryptionInfo.Permissions = PdfOptionHelper.LoadPermissions(tmp[0].Permissions);
                }
            }
        }
        /// <summary>
        /// Must run before EnsureDecrypted, since it creates FPDFDocument and WorkingStream.
        /// Decrypt calls it outside its try block, so it cleans up after its own failures instead
        /// of relying on CloseDocument.
        /// </summary>
        protected internal void OpenDocument() {
            // Example: OutputFileName "out.pdf" together with a non-null OutputStream throws
            // 1048578 before any input is opened.
            if (!ValueUtilities.IsNullOrEmptyString(this.OutputFileName) && this.OutputStream != null) {
                ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
            }
            //--- JDOC: Open PDF stream for modifying
            WorkingStream = PdfOptionHelper.OpenPDFStreamForModifying(InputPath, InputStreamData, PasswordData, TempDirectory, FTempFiles);
            FPDFDocument = new Pdf.TElPDFDocument();
            object tmpVar;
            try {
                // Both temporary-stream hooks are wired, so the document and its PDFFile get
                // scratch streams from HandleCreateTemporaryStream, which honours TempDirectory
                // and records temp files.
                FPDFDocument.OwnActivatedSecurityHandlers = true;
                FPDFDocument.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(this.HandleDecryptionInfoNeeded);
                FPDFDocument.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.HandleCreateTemporaryStream);
                FPDFDocument.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.HandleCreateTemporaryStream);
                // Intercept hooks run just before and just after Open and receive the document
                // object, so the owner can inspect or adjust it around loading.
                this.RaiseIntercept(0, "PDFDecryptor.BeforeOpenDocument.PDFDocument", FPDFDocument);
                FPDFDocument.Open(WorkingStream);
                this.RaiseIntercept(0, "PDFDecryptor.AfterOpenDocument.PDFDocument", FPDFDocument);
            }
            catch (System.Exception tmpException) {
                // Cleanup on a failed open: release the document, and release WorkingStream
                // through FinalizeDocument(false) without writing output. Then release the
                // certificate storage, delete the temp files and rethrow the error wrapped with
                // the load message.
                Exception error = tmpException;
                tmpVar = FPDFDocument;
                ValueUtilities.DisposeAndNull(ref tmpVar);
                FPDFDocument = (Pdf.TElPDFDocument) tmpVar;
                this.FinalizeDocument(false);
                tmpVar = FDecryptionCertStorage;
                ValueUtilities.DisposeAndNull(ref tmpVar);
                FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage) tmpVar;
                PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);
                StreamUtils.ThrowWithMessage(error, "Failed to load the file");
            }
            // An input with no encryption is rejected with 26214403 after the same cleanup, since
            // there is nothing to decrypt.
            if ((!(FPDFDocument.Encrypted)) && (!(FPDFDocument.Decrypted))) {
                tmpVar = FPDFDocument;
                ValueUtilities.DisposeAndNull(ref tmpVar);
                FPDFDocument = (Pdf.TElPDFDocument) tmpVar;
                tmpVar = FDecryptionCertStorage;
                ValueUtilities.DisposeAndNull(ref tmpVar);
                FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage) tmpVar;
                this.FinalizeDocument(false);
                PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);
                ValueUtilities.ThrowWithCode(26214403, "The file is not encrypted");
            }
        }
        /// <summary>
        /// Always releases the document, certificate storage and working stream and deletes temp
        /// files, whether or not Close succeeds. FinalizeDocument writes output only when save is
        /// still true.
        /// </summary>
        protected internal void CloseDocument(bool save) {
            try {
                FPDFDocument.Close(save);
            }
            catch (System.Exception tmpException) {
                Exception error = tmpException;
                // Clearing save here makes the finally block skip writing output after a failed
                // Close; the wrapped save error then propagates.
                save = false;
                StreamUtils.ThrowWithMessage(error,"Failed to save the file");
            }
            finally {
                object tmpVar;
                tmpVar = FPDFDocument;
                ValueUtilities.DisposeAndNull(ref tmpVar);
                FPDFDocument = (Pdf.TElPDFDocument) tmpVar;
                tmpVar = FDecryptionCertStorage;
                ValueUtilities.DisposeAndNull(ref tmpVar);
                FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage) tmpVar;
                this.FinalizeDocument(save);
                PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);
            }
        }
        public string GetPassword() {
            string result = PasswordText;
            return result;
        }
        public void SetPassword(string value) {
            PasswordText = value;
        }
        public CertificateEntry GetDecryptionCertificate() {
            CertificateEntry result = DecryptionCert;
            return result;
        }
        /// <summary>
        /// The caller's object is never stored. The old copy is released and, for a non-null value,
        /// its native certificate is cloned into a new CertificateEntry; with null, only the old
        /// copy is released.
        /// </summary>
        public void SetDecryptionCertificate(CertificateEntry value) {
            object tmpVar;
            tmpVar = DecryptionCert;
            ValueUtilities.DisposeAndNull(ref tmpVar);
            DecryptionCert = (CertificateEntry) tmpVar;
            if (StreamUtils.IsNotNull(value)) {
                DecryptionCert = new CertificateEntry();
                value.NativeCertificate.Clone((SBX509.TElX509Certificate)DecryptionCert.NativeCertificate, true);
            }
        }
        public ExternalCryptoSettings GetLibrary() {
            ExternalCryptoSettings result = Library;
            return result;
        }
        public byte[] GetEmptyBytes() {
            byte[] result = ValueUtilities.EmptyBytes();
            return result;
        }
        public void SetEmptyBytes(byte[] value) {
        }
        
        /// <summary>
        /// Adds three encryption read-outs, matched ignoring case, to the base names.
        /// HardenedKeyGeneration reports IsRevision6, and RC4KeyBits reports StreamKeyBits, which
        /// is 0 unless the stream algorithm was 28673. EncryptionHandlerName reports CustomName.
        /// </summary>
        protected internal override string GetConfig(string name) {
            string result;
            if (ValueUtilities.EqualsIgnoreCase(name, "HardenedKeyGeneration")) {
                result = GetConverter().FormatBool(EncryptionInfo.IsRevision6);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "RC4KeyBits")) {
                result = GetConverter().FormatLong(EncryptionInfo.StreamKeyBits);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "EncryptionHandlerName")) {
                result = GetConverter().FormatString(EncryptionInfo.CustomName);
            }
            else {
                result = base.GetConfig(name);
            }
            return result;
        }
        /// <summary>
        /// Base state goes first, replacing the document state and EncryptionInfo; then the
        /// password, certificate, storage and Library are reset.
        /// </summary>
        protected internal override void ClearState() {
            base.ClearState();
            this.ResetState();
        }
        
        /// <summary>
        /// The base constructor has already run ResetDocumentState at this point. An owner that
        /// does not implement IDecryptionEvents3 still works but receives no events.
        /// </summary>
        public PdfDecryptorCore(object owner, object options) : base(owner, options) {
            if (owner is IDecryptionEvents3) {
                EventSink = ((IDecryptionEvents3) owner);
            }
            Library = new ExternalCryptoSettings();
            FDecryptionCertStorage = null;
            DecryptionCert = null;
            CommonHelpers.InitSecurityHandlers();
            RetrieverRegistrar.GetInstance().EnsureInitialized();
        }
        
        /// <summary>
        /// Releases the component-owned certificate, storage and Library before the base releases
        /// the document, EncryptionInfo and temp files.
        /// </summary>
        public override void DisposeManaged() {
            object tmpVar;
            tmpVar = DecryptionCert;
            ValueUtilities.DisposeAndNull(ref tmpVar);
            DecryptionCert = (CertificateEntry) tmpVar;
            tmpVar = FDecryptionCertStorage;
            ValueUtilities.DisposeAndNull(ref tmpVar);
            FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage) tmpVar;
            tmpVar = Library;
            ValueUtilities.DisposeAndNull(ref tmpVar);
            Library = (ExternalCryptoSettings) tmpVar;
            base.DisposeManaged();
        }
        
        /// <summary>
        /// DerivedKeyData is cleared first and filled again only when FinalizeDocument saves, so a
        /// failed run leaves it empty. committed turns true only after decryption and the
        /// DocumentLoaded event both succeed. Any exception or owner cancel therefore makes
        /// CloseDocument close without writing output.
        /// </summary>
        [MethodInfoAttribute("Decrypt")]
        public void Decrypt() {
            var tmp = this;
            var committed = false;
            this.DerivedKeyData = ValueUtilities.EmptyBytes();
            this.OpenDocument();
            try {
                this.EnsureDecrypted();
                this.NotifyDocumentLoaded();
                committed = true;
            }
            finally {
                tmp.CloseDocument(committed);
            }
        }
        public ExternalCryptoSettings LibraryHandle {
            get {
                return this.GetLibrary();
            }
        }
        public string Password {
            get {
                return this.GetPassword();
            }
            set {
                this.SetPassword(value);
            }
        }
        public CertificateEntry DecryptionCertificate {
            get {
                return this.GetDecryptionCertificate();
            }
            set {
                this.SetDecryptionCertificate(value);
            }
        }
        
        
        /// <summary>
        /// One shared instance, built by the static constructor, creates PdfDecryptorCore objects
        /// and is also the converter GetConverter returns for formatting config values.
        /// </summary>
        public class PdfDecryptorFactory : PdfProcessorBase.PdfProcessorFactory {
            public static readonly PdfDecryptorCore.PdfDecryptorFactory Instance89;
            
            protected internal PdfDecryptorFactory() {
            }
            
            static PdfDecryptorFactory() {
                PdfDecryptorFactory.Instance89 = new PdfDecryptorCore.PdfDecryptorFactory();
            }
            
            public override Type GetComponentType() {
                return typeof(PdfDecryptorCore);
            }
            
            public override object CreateComponent(object owner, object options) {
                return new PdfDecryptorCore(owner, options);
            }
        }
        
        public override ComponentBase.ValueConverter GetConverter() {
            return PdfDecryptorCore.PdfDecryptorFactory.Instance89;
        }
    }
}
