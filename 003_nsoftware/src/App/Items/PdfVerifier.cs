/*
 * Verifies the signatures in a PDF document, and can extract the revision a signature covers or
 * remove signatures, using an SBPDF TElPDFDocument. Every operation opens the document through
 * OpenDocument, read-only from the input or for modification with an output and temporary files,
 * and closes it through CloseDocument. In between it runs the same pipeline: PrepareVerification,
 * CollectSignatures, CollectCertificates, CollectRevocationInfo, ValidateSignatures when
 * AutoValidate is on and signatures exist, and finally FinishVerification. EnterViewMode keeps the
 * document open across calls, with InViewMode and InEditMode recording how it is held, until
 * ExitViewMode saves or discards changes. Signature removal is described by a SignatureOperation
 * value.
 */
#pragma warning disable 1591

namespace App.Items {
	[ComponentAttribute("PDFVerifier", 2051, "")]
	public class PdfVerifier : SignatureComponentBase
    {
        // Determines whether the document is opened for modification.
        protected internal bool InEditMode;
        // Invoked by the constructor, tunes the instance up to opening the file.
        internal void ResetState()
        {
            // Restored on construction and on Reset, so each new session validates signatures
            // automatically unless a caller turns it off again.
            AutoValidate = true;
            InEditMode = false;
        }

        // Creates a TElPDFDocument object and loads the specified file.
        protected internal void OpenDocument(bool forModifying)
        {
            // A modifying open obtains one stream linked to both input and output, registering
            // temporary files in FTempFiles, and the component takes ownership of that stream; a
            // read-only open just opens the input.
            if (forModifying) {
                DocumentStream = PdfStreamHelper.OpenPDFStreamForModifying(InputStream, InputFile, OutputStream, OutputFile, FTempFiles);
                OwnsDocumentStream = true;
            } else {
                OpenInput();
            }
            // Recorded before the document is parsed, so CloseDocument later picks CloseOutput or
            // CloseInput to match the way the stream was opened.
            InEditMode = forModifying;
            FPDFDocument = new SBPDF.TElPDFDocument();
            try {
                FPDFDocument.DecryptionMode = 2;
                FPDFDocument.OwnActivatedSecurityHandlers = true;
                // Handlers are attached before Open so that an encrypted file can ask for
                // decryption information while it is being parsed, and temporary streams requested
                // by the document or its underlying file go through this component.
                FPDFDocument.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(HandleDecryptionInfoNeeded);
                FPDFDocument.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(HandleCreateTemporaryStream);
                FPDFDocument.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(HandleCreateTemporaryStream);
                // TuneObject is given the document both before and after Open, under names built
                // from ComponentName, so settings can be applied at either stage.
                TuneObject(0, ComponentName + ".BeforeOpenDocument.PDFDocument", FPDFDocument);
                FPDFDocument.Open(DocumentStream);
                TuneObject(0, ComponentName + ".AfterOpenDocument.PDFDocument", FPDFDocument);
            } catch (System.Exception ex) {
                // FreeAndNil takes an object by reference, so each field is copied into obj,
                // released, and then cast back to write the result into the field.
                object obj = FPDFDocument;
                ApiHelper.FreeAndNil(ref obj);
                FPDFDocument = (SBPDF.TElPDFDocument)obj;
                obj = FDecryptionCertStorage;
                ApiHelper.FreeAndNil(ref obj);
                FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage)obj;
                // On a failed open, the output is closed with false so nothing is written; a
                // read-only open closes only the input. HandleError then reports the original
                // exception.
                if (forModifying) {
                    CloseOutput(false);
                } else {
                    CloseInput();
                }
                ErrorHandler2.HandleError(ex, "Failed to load the file");
            }
        }

        // Closes and releases the TElPDFDocument object.
        protected internal void CloseDocument(bool saveChanges)
        {
            try {
                try {
                    // UpdateDocument must run before Close(true) so the changes reach the document
                    // before it is written.
                    if (saveChanges) {
                        UpdateDocument();
                    }
                    FPDFDocument.Close(saveChanges);
                } catch (System.Exception ex) {
                    // Discard any changes.
                    saveChanges = false;
                    ErrorHandler2.HandleError(ex, "Operation failed");
                }
            } finally {
                // Runs even when HandleError rethrows: the document and the decryption storage are
                // released, the stream is closed the way it was opened, and temporary files are
                // deleted.
                object obj = FPDFDocument;
                ApiHelper.FreeAndNil(ref obj);
                FPDFDocument = (SBPDF.TElPDFDocument)obj;
                obj = FDecryptionCertStorage;
                ApiHelper.FreeAndNil(ref obj);
                FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage)obj;
                if (InEditMode) {
                    CloseOutput(saveChanges);
                } else {
                    CloseInput();
                }
                PdfStreamHelper.DeleteTemporaryFiles(FTempFiles);
            }
        }

        /// <summary>
        /// Writes the signed revision of the signature at the given position in Signatures to the
        /// configured output, then stores the result of CompleteOutput in OutputBytes.
        /// </summary>
        protected internal void ExtractSignedVersion(int index)
        {
            System.IO.Stream stream;
            string tempFile = null;

            // True for a negative index or one past the end; with three signatures, both -1 and 3
            // raise the error and 0 to 2 pass.
            if (index >= 0 ? index >= Signatures.Count : true) {
                ApiHelper.RaiseError(1048577, "Index out of bounds");
            }

            // Without an output file the revision is collected in memory; otherwise it is written
            // to a temporary file named from OutputFile.
            if (ApiHelper.IsEmpty(OutputFile)) {
                stream = new System.IO.MemoryStream();
            } else {
                tempFile = PdfStreamHelper.GetTempFileName(OutputFile);
                stream = ErrorHandler2.CreateFile(tempFile);
            }
            try {
                FPDFDocument.get_Signatures(index).GetSignedVersion(stream);
                OutputBytes = ErrorHandler2.CompleteOutput(stream, TargetStream, TargetStreamOwned, OutputFile);
            } finally {
                // The stream is released and the temporary file is deleted whether or not
                // extraction succeeded.
                object obj = stream;
                ApiHelper.FreeAndNil(ref obj);
                stream = (System.IO.Stream)obj;
                if (!ApiHelper.IsEmpty(tempFile)) {
                    System.IO.File.Delete(tempFile);
                }
            }
        }

        protected internal override string ReadSetting(string name)
        {
            string result = base.ReadSetting(name);
            return result;
        }

        protected internal override void WriteSetting(string name, string value)
        {
            base.WriteSetting(name, value);
        }

        protected internal override void Reset()
        {
            base.Reset();
            // Base reset first, then AutoValidate and InEditMode are restored to their starting
            // values.
            ResetState();
        }

        public PdfVerifier(object owner, object context)
            : base(owner, context)
        {
            // HostSite is set only when the owner implements IComponentHost, and it then holds the
            // owner cast to ComponentSite.
            if (owner is IComponentHost) {
                HostSite = owner as ComponentSite;
            }

            ComponentName = "PDFVerifier";
            ResetState();
        }

        public override void ReleaseResources()
        {
            base.ReleaseResources();
        }

        // Verifies the signatures in the current file.
        [OperationAttribute("Verify")]
        public void Verify()
        {
            // Output and the abort flag are cleared first, so results from an earlier call do not
            // survive this one.
            OutputBytes = ApiHelper.EmptyArray();
            Aborted = false;
            OpenDocument(false);
            try {
                PrepareVerification();
                CollectSignatures();
                CollectCertificates();
                CollectRevocationInfo();
                // Same as AutoValidate && Signatures.Count > 0; with AutoValidate on and no
                // signatures, validation is skipped.
                if (!AutoValidate ? false : Signatures.Count > 0) {
                    ValidateSignatures();
                }
            } finally {
                // Verification is finished and the document is closed without saving, even when a
                // step above throws.
                FinishVerification();
                CloseDocument(false);
            }
        }

        [OperationAttribute("GetSignedVersion")]
        public void GetSignedVersion2(string signatureName)
        {
            // Needs a document that is already open, as it is between EnterViewMode and
            // ExitViewMode.
            if (FPDFDocument == null) {
                ApiHelper.RaiseError(1048579, "The document is not opened");
            }

            // signatureName is hex text that is converted to bytes and looked up in Signatures; an
            // unknown name leads to RaiseNotFound.
            int index = Signatures.IndexOf(CertificateHelper.HexToBytes(signatureName));
            if (index < 0) {
                CertificateHelper.RaiseNotFound();
            }

            if (index >= 0 ? index >= Signatures.Count : true) {
                ApiHelper.RaiseError(1048577, "Index out of bounds");
            }

            ExtractSignedVersion(index);
        }

        public void EnterViewMode(bool forModifying)
        {
            // Opening twice is refused, so the document held from the first call is not replaced.
            if (InViewMode) {
                ApiHelper.RaiseError(1048579, "The component is already in view mode");
            }

            try {
                OutputBytes = ApiHelper.EmptyArray();
                OpenDocument(forModifying);
                PrepareVerification();
                CollectSignatures();
                CollectCertificates();
                CollectRevocationInfo();
                if (!AutoValidate ? false : Signatures.Count > 0) {
                    ValidateSignatures();
                }
                // Set only after every step succeeded, so a failed entry leaves the component out
                // of view mode.
                InViewMode = true;
            } catch (AbortException) {
                // The null check is needed because a failed OpenDocument has already freed the
                // document; an AbortException is rethrown unchanged, while other errors go through
                // HandleError.
                if (FPDFDocument != null) { FinishVerification(); CloseDocument(false); }
                throw;
            } catch (System.Exception ex) {
                if (FPDFDocument != null) { FinishVerification(); CloseDocument(false); }
                ErrorHandler2.HandleError(ex, "Operation failed");
            }
        }

        public void ExitViewMode(bool saveChanges)
        {
            if (FPDFDocument == null) {
                ApiHelper.RaiseError(1048579, "The document is not opened");
            }
            if (!InViewMode) {
                ApiHelper.RaiseError(1048579, "The component is not in view mode");
            }
            // Same as saveChanges && !InEditMode: saving is refused for a document opened
            // read-only.
            if (!saveChanges ? false : !InEditMode) {
                ApiHelper.RaiseError(26214412, "The component is not in edit mode");
            }
            try {
                OutputBytes = ApiHelper.EmptyArray();

                try {
                    CloseDocument(saveChanges);
                } finally {
                    // View mode ends and verification is finished even if closing the document
                    // fails.
                    InViewMode = false;
                    FinishVerification();
                }
            } catch (AbortException) {
                throw;
            } catch (System.Exception ex) {
                ErrorHandler2.HandleError(ex, "Operation failed");
            }
        }

        // Removes a specific signature, or any signatures in the document.
        public void ApplySignatureAction(string signatureName, int mode)
        {
            PdfVerifier.SignatureOperation operation = default(PdfVerifier.SignatureOperation);
            operation.Verifier = this;
            operation.Mode = mode;
            operation.SignatureName = signatureName;
            // In view mode the removal works on the document already open; otherwise a full open,
            // verify, remove and close cycle runs on its own.
            if (InViewMode) {
                RemoveSignatureInEditMode(ref operation);
            } else {
                RemoveSignatureInViewMode(ref operation);
            }
        }

        public override Components.ComponentDescriptor GetTypeInfo()
        {
            // Every instance returns the same shared descriptor.
            return PdfVerifier.ComponentFactory.Instance;
        }

        /// <summary>
        /// Removes signatures from the document held open in view mode, and updates the Signatures
        /// and Certificates lists in place so they match what remains.
        /// </summary>
        internal static void RemoveSignatureInEditMode(ref PdfVerifier.SignatureOperation operation)
        {
            // Check that the file is opened for modification.
            if (!operation.Verifier.InEditMode)
            {
                ApiHelper.RaiseError(26214412, "The component is not in edit mode");
            }

            // The document should contain signatures.
            if (operation.Verifier.FPDFDocument.SignatureCount == 0)
            {
                ApiHelper.RaiseError(26214408, "The document is not signed");
            }

            // Make sure the counters are consistent.
            if (operation.Verifier.FPDFDocument.SignatureCount != operation.Verifier.Signatures.Count)
            {
                // Indices taken from Signatures are passed to the document directly, so both
                // counts must agree before anything is removed.
                ApiHelper.RaiseError(1048579, "Inconsistent state");
            }

            // Resolve the signature removal mode.
            int removalMode;

            // Mode 2 becomes removal mode 1, mode 3 becomes 2, and any other value becomes 0; for
            // example, Mode 3 is passed to RemoveSignature as (short)2.
            if (operation.Mode == 2)
            {
                removalMode = 1;
            }
            else if (operation.Mode == 3)
            {
                removalMode = 2;
            }
            else
            {
                removalMode = 0;
            }

            // Removing a single signature if the hash is specified.
            if (!ApiHelper.IsEmpty(operation.SignatureName))
            {
                // Resolve the index from the hash.
                int certIndex;
                // An empty SignatureName selects the branch that removes every signature;
                // otherwise the hex name picks one entry.
                int index = operation.Verifier.Signatures.IndexOf(CertificateHelper.HexToBytes(operation.SignatureName));

                if (index < 0)
                {
                    CertificateHelper.RaiseNotFound();
                }

                if (index < 0 ? false : operation.Verifier.FPDFDocument.SignatureCount <= index)
                {
                    ApiHelper.RaiseError(1048577, "Index out of bounds");
                }

                // Remove the specified signature from the list of signatures.
                string signingTime = operation.Verifier.Signatures.GetItem(index).SigningTime;

                // The signing time is read before this removal because the list entry is deleted
                // next, and it is used to find that signature's certificates.
                operation.Verifier.FPDFDocument.RemoveSignature(index, (short)removalMode);

                // Remove the corresponding signature from the list.
                operation.Verifier.Signatures.RemoveAt(index);

                // Remove all certificates of this signature.
                for (certIndex = 0; certIndex < operation.Verifier.Certificates.Count; certIndex ++)
                {
                    // Certificates are matched to the removed signature by comparing
                    // PDFSigningTime with its signing time.
                    if (SBStrUtils.__Global.StringEquals(signingTime, operation.Verifier.Certificates.GetItem(certIndex).PDFSigningTime))
                    {
                        operation.Verifier.Certificates.RemoveAt(certIndex);
                        // Stepping back compensates for RemoveAt shifting later items down; if
                        // items 0 and 1 both match, removing 0 brings the old item 1 to index 0,
                        // and the loop checks that index again.
                        certIndex--;
                    }
                }
            }
            // Removing all signatures.
            else
            {
                // Always removing index 0 until the count reaches zero avoids skipping items as
                // the indices shift.
                while (operation.Verifier.FPDFDocument.SignatureCount > 0)
                {
                    operation.Verifier.FPDFDocument.RemoveSignature(0, (short)removalMode);
                }

                operation.Verifier.Signatures.Clear();
                operation.Verifier.Certificates.Clear();
            }
        }

        internal static void RemoveSignatureInViewMode(ref PdfVerifier.SignatureOperation operation)
        {
            operation.Verifier.OutputBytes = ApiHelper.EmptyArray();
            operation.Verifier.Aborted = false;
            // Opens the input for modification so the result can be written to the output, then
            // runs the full verification pipeline so Signatures is filled before any name is
            // looked up.
            operation.Verifier.OpenDocument(true);
            bool removed = false;
            try {
                operation.Verifier.PrepareVerification();
                operation.Verifier.CollectSignatures();
                operation.Verifier.CollectCertificates();
                operation.Verifier.CollectRevocationInfo();
                if (!operation.Verifier.AutoValidate ? false : operation.Verifier.Signatures.Count > 0) {
                    operation.Verifier.ValidateSignatures();
                }
                // The document should contain signatures.
                if (operation.Verifier.FPDFDocument.SignatureCount == 0) {
                    ApiHelper.RaiseError(26214408, "The document is not signed");
                }
                // Resolve the signature removal mode.
                int removalMode;
                if (operation.Mode == 2) {
                    removalMode = 1;
                } else if (operation.Mode == 3) {
                    removalMode = 2;
                } else {
                    removalMode = 0;
                }

                // Removing a single signature if the hash is specified.
                if (!ApiHelper.IsEmpty(operation.SignatureName)) {
                    int index = operation.Verifier.Signatures.IndexOf(CertificateHelper.HexToBytes(operation.SignatureName));
                    if (index < 0) {
                        CertificateHelper.RaiseNotFound();
                    }
                    // Equivalent to index >= 0 && index >= SignatureCount; the document index is
                    // checked against the document's own count.
                    if (index < 0 ? false : operation.Verifier.FPDFDocument.SignatureCount <= index) {
                        ApiHelper.RaiseError(1048577, "Index out of bounds");
                    }
                    // The Signatures list is not updated here because the document is closed at
                    // the end of this call.
                    operation.Verifier.FPDFDocument.RemoveSignature(index, (short)removalMode);
                } else {
                    while (operation.Verifier.FPDFDocument.SignatureCount > 0) {
                        operation.Verifier.FPDFDocument.RemoveSignature(0, (short)removalMode);
                    }
                }
                removed = true;
            } finally {
                // The finally block runs after any error as well as after success.
                operation.Verifier.FinishVerification();
                // Changes are saved only when every step above completed; CloseDocument itself
                // falls back to discarding them if saving fails.
                operation.Verifier.CloseDocument(removed);
            }
        }

        public class ComponentFactory : SignatureComponentBase.FactoryBase
		{
            /// <summary>
            /// Created once by the static constructor and shared by every GetTypeInfo call.
            /// </summary>
            public static readonly PdfVerifier.ComponentFactory Instance;

            static ComponentFactory()
            {
                Instance = new PdfVerifier.ComponentFactory();
            }

            public override System.Type GetObjectType()
            {
                return typeof(PdfVerifier);
            }

            public override object CreateInstance(object owner, object context)
            {
                return new PdfVerifier(owner, context);
            }

            protected internal ComponentFactory()
            {
            }
        }

        // Parameters of a signature removal operation.
        internal struct SignatureOperation
		{
            // underlying instance
            public PdfVerifier Verifier;
            /// <summary>
            /// Caller's mode: 2 and 3 select removal modes 1 and 2, and every other value selects
            /// removal mode 0.
            /// </summary>
            public int Mode;
            /// <summary>
            /// Hex form of the signature identifier; an empty value means all signatures.
            /// </summary>
            public string SignatureName;
        }
    }
}
