/*
 * Verifies the signatures in an ASiC container and can extract its files to OutputFolder. Verify
 * and RemoveSignature each take one of two paths. If a document is already open (IsEditing), they
 * work on the loaded state. Otherwise they open the container, reload files and signatures, act on
 * them, and close the container again in a finally block. Both paths verify only when signatures
 * were loaded, then call ExtractDocuments, whose behaviour depends on ExtractionMode, which
 * ResetState7 clears at construction and on ClearState.
 */
namespace Core
{
    [TypeInfoAttribute("ASiCVerifier", 8194, "")]
    public class AsicVerifier : SignedDocument
    {
        /// <summary>
        /// Chooses what ExtractDocuments writes out: 0 nothing, 1 every file, 2 files named by any
        /// signature record, 3 files named by a record whose validity state is 0.
        /// </summary>
        protected internal int ExtractionMode;
        /// <summary>
        /// Read through GetStatus; ResetState7 sets it to an empty string.
        /// </summary>
        protected internal string Status;

        /// <summary>
        /// Puts this class's fields back to their defaults, so a fresh or cleared verifier extracts
        /// nothing until a mode is set.
        /// </summary>
        internal void ResetState7()
        {
            this.ExtractionMode = 0;
            this.Status = "";
        }

        /// <summary>
        /// Subscribes this verifier's extraction start and finish callbacks to each container the
        /// base prepares, so extraction from that container is reported through this instance.
        /// </summary>
        protected internal override SBASiCContainer.TElASiCContainer PrepareContainer()
        {
            SBASiCContainer.TElASiCContainer result = base.PrepareContainer();
            result.OnExtractionStart += this.tsbZipExtractionStartEventCallback;
            result.OnExtractionFinished += this.tsbZipExtractionFinishedEventCallback;
            return result;
        }

        protected internal override void OnContainerClosed()
        {
        }


        /// <summary>
        /// Gathers two duplicate-free name lists from the signature records, then walks the ZIP
        /// directory and extracts each file whose name passes the mode's test. Example: record A
        /// names x and y with state 0, record B names y and z with another state; signedFiles
        /// becomes {x, y, z} and signedSectionFiles {x, y}, so mode 2 extracts x, y and z, mode 3
        /// only x and y.
        /// </summary>
        protected internal void ExtractDocuments()
        {
            AsicVerifier obj = this;
            // Mode 0 returns before any list is created or SkipExtraction is changed.
            if (obj.ExtractionMode == 0)
            {
                return;
            }
            int i, ii;
            SBArcZip.TElZipArchiveDirectoryEntry zipEntry;
            SBStringList.TElStringList signedFiles = new SBStringList.TElStringList();
            SBStringList.TElStringList signedSectionFiles = new SBStringList.TElStringList();
            // SkipExtraction is lowered only while this method runs; the finally block raises it
            // again even if an extraction throws.
            SkipExtraction = false;
            try
            {
                i = 0;
                int stop = obj.GetSignatureRecords().Count - 1;
                // Keeps the do-while from running once when there are no records, since stop is
                // then -1.
                if (i <= stop)
                {
                    do
                    {
                        int stop1 = obj.GetSignatureRecords()[i].FSignedFiles.Count - 1;
                        ii = 0;
                        if (ii <= stop1)
                        {
                            do
                            {
                                // A file named by several signatures is recorded once in each
                                // list. It is in the valid set when any record naming it is valid.
                                if (signedFiles.IndexOf(obj.GetSignatureRecords()[i].FSignedFiles[ii]) < 0)
                                {
                                    signedFiles.Add(obj.GetSignatureRecords()[i].FSignedFiles[ii]);
                                }
                                if (obj.GetSignatureRecords()[i].SignatureValidityState == 0 && signedSectionFiles.IndexOf(obj.GetSignatureRecords()[i].FSignedFiles[ii]) < 0)
                                {
                                    signedSectionFiles.Add(obj.GetSignatureRecords()[i].FSignedFiles[ii]);
                                }
                                ii++;
                            }
                            while (ii != stop1 + 1);
                        }
                        i++;
                    }
                    while (i != stop + 1);
                }
                i = 0;
                int stop2 = FContainer.Directory.EntriesCount - 1;
                // Same guard for an empty directory, where stop2 is -1.
                if (i <= stop2)
                {
                    do
                    {
                        zipEntry = FContainer.Directory[i];
                        // Folders and the mimetype entry are skipped in every mode.
                        if ((!zipEntry.IsDirectory) && (!SBStrUtils.__Global.StringEquals(zipEntry.FileName, "mimetype")))
                        {
                            if (((ExtractionMode == 1) || ((ExtractionMode == 2) && (signedFiles.IndexOf(zipEntry.FileName) >= 0))) ||
                                ((ExtractionMode == 3) && (signedSectionFiles.IndexOf(zipEntry.FileName) >= 0)))
                            {
                                FContainer.Extract(zipEntry, OutputFolder);
                            }
                        }
                        i++;
                    }
                    while (i != stop2 + 1);
                }
            }
            finally
            {
                SkipExtraction = true;
                // DisposeAndNull takes an object by ref, so each list passes through a temporary
                // object variable and is cast back once disposed and nulled.
                object tmpVar = signedFiles;
                ValueUtilities.DisposeAndNull(ref tmpVar);
                signedFiles = (SBStringList.TElStringList)tmpVar;
                tmpVar = signedSectionFiles;
                ValueUtilities.DisposeAndNull(ref tmpVar);
                signedSectionFiles = (SBStringList.TElStringList)tmpVar;
            }
        }

        protected internal override void ClearState()
        {
            AsicVerifier obj = this;
            base.ClearState();
            obj.ResetState7();
        }

        /// <summary>
        /// Reports any stored value outside 1–3 as 0.
        /// </summary>
        public int GetExtractionMode()
        {
            int result;
            switch (this.ExtractionMode)
            {
                case 1:
                    {
                        result = 1;
                        break;
                    }

                case 2:
                    {
                        result = 2;
                        break;
                    }

                case 3:
                    {
                        result = 3;
                        break;
                    }

                default:
                    {
                        result = 0;
                        break;
                    }

            }

            return result;
        }

        /// <summary>
        /// Accepts only 0 to 3; any other value throws and leaves the current mode as it was.
        /// </summary>
        public void SetExtractionMode([LabelAttribute("ASiCExtractionMode")] int value)
        {
            switch (value)
            {
                case 1:
                    {
                        this.ExtractionMode = 1;
                        break;
                    }

                case 2:
                    {
                        this.ExtractionMode = 2;
                        break;
                    }

                case 3:
                    {
                        this.ExtractionMode = 3;
                        break;
                    }

                case 0:
                    {
                        this.ExtractionMode = 0;
                        break;
                    }

                default:
                    {
                        ValueUtilities.ThrowWithCode(16777220, "Unsupported extraction mode");
                        break;
                    }

            }

        }

        public string GetStatus()
        {
            string result = this.Status;
            return result;
        }

        /// <summary>
        /// Listener is set only for an ISecureComponent owner, and the 'as' cast leaves it null if
        /// that owner does not also implement ISignatureValidationEvents2.
        /// </summary>
        public AsicVerifier(object aOwner, object tag)
            : base(aOwner, tag)
        {
            AsicVerifier obj = this;
            if (aOwner is ISecureComponent)
            {
                Listener = aOwner as ISignatureValidationEvents2;
            }
            Label = "ASiCVerifier";
            Closing = true;
            UpdateMode = true;
            obj.ResetState7();
        }

        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }

        /// <summary>
        /// Builds AsicVerifier instances for an owner and tag; the static constructor creates the
        /// one shared instance that GetConverter returns.
        /// </summary>
        public class VerifierFactory : SignedDocumentFactory
        {
            public static readonly AsicVerifier.VerifierFactory Instance46;

            protected internal VerifierFactory()
            {
            }

            static VerifierFactory()
            {
                Instance46 = new AsicVerifier.VerifierFactory();
            }

            public override System.Type GetComponentType()
            {
                return typeof(AsicVerifier);
            }

            public override object CreateComponent(object aOwner, object tag)
            {
                return new AsicVerifier(aOwner, tag);
            }
        }

        [MethodInfoAttribute("Verify")]
        public void Verify()
        {
            if (this.IsEditing)
            {
                this.VerifyDocument();
            }
            else
            {
                this.OpenAndVerify();
            }
        }

        /// <summary>
        /// A null or empty tag removes every signature; any other tag removes the signature whose
        /// name matches it, in place when editing, otherwise by reopening and saving the container.
        /// </summary>
        public void RemoveSignature(string tag)
        {
            SignatureRemovalRequest param;
            param = new SignatureRemovalRequest();
            param.Verifier = this;
            param.Target = tag;
            if (this.IsEditing)
            {
                DeleteSignature(ref param);
            }
            else
            {
                DeleteSignatureAndSave(ref param);
            }
        }

        public override ComponentBase.ValueConverter GetConverter()
        {
            return AsicVerifier.VerifierFactory.Instance46;
        }

        /// <summary>
        /// When signatures are loaded, verifies them and makes the last entry of NewSignatures the
        /// active signature before extraction runs.
        /// </summary>
        internal void VerifyDocument()
        {
            AsicVerifier obj = this;
            if (!obj.IsEditing)
            {
                ValueUtilities.ThrowWithCode(1048579, "The document is not opened");
            }
            this.ClientAuthRequestedFlag = false;
            if (obj.NewSignatures.Count > 0)
            {
                obj.VerifySignatures();
                obj.ActiveNewSignature = obj.NewSignatures.GetEntry(obj.NewSignatures.Count - 1);
            }
            obj.ExtractDocuments();
        }

        /// <summary>
        /// Files and signatures are loaded before the container-loaded event is raised, and
        /// verification and extraction run while the container is still open. The finally block
        /// releases state and closes the container even on failure. The catch resets
        /// ClientAuthRequestedFlag before passing the exception to RethrowIfError.
        /// </summary>
        internal void OpenAndVerify()
        {
            AsicVerifier obj = this;
            try
            {
                this.SigningData = ValueUtilities.EmptyBytes();
                this.ClientAuthRequestedFlag = false;
                obj.OpenContainer();
                try
                {
                    obj.ReloadFiles();
                    obj.LoadSignatures();
                    obj.RaiseContainerLoadedEvent();
                    if (obj.NewSignatures.Count > 0)
                    {
                        obj.VerifySignatures();
                        obj.ActiveNewSignature = obj.NewSignatures.GetEntry(obj.NewSignatures.Count - 1);
                    }
                    obj.ExtractDocuments();
                }
                finally
                {
                    obj.ReleaseState();
                    obj.CloseContainer(false);
                }
            }
            catch (System.Exception x2E)
            {
                this.ClientAuthRequestedFlag = false;
                StreamUtils.RethrowIfError(x2E);
            }
        }

        /// <summary>
        /// Bundles the verifier and target tag so the static removal helpers take one value by
        /// reference.
        /// </summary>
        internal struct SignatureRemovalRequest
        {
            public AsicVerifier Verifier;
            public string Target;
        }

        /// <summary>
        /// Fails when nothing is open or no signatures are loaded. With an empty target,
        /// NewSignatures and Timestamps are cleared after DeleteAllSignatures so the in-memory
        /// lists match the container. Otherwise the tag goes through ToSequenceName and is looked
        /// up by name. A miss goes to RaiseInvalidEntityLabel, and an index at or past Count throws
        /// before RemoveSignatureAt.
        /// </summary>
        internal static void DeleteSignature(ref SignatureRemovalRequest param)
        {
            if (!param.Verifier.IsEditing)
            {
                ValueUtilities.ThrowWithCode(1048579, "The document is not opened");
            }
            if (param.Verifier.NewSignatures.Count == 0)
            {
                ValueUtilities.ThrowWithCode(16777224, "The document is not signed");
            }
            try
            {
                if (ValueUtilities.IsNullOrEmptyString(param.Target))
                {
                    param.Verifier.FContainer.DeleteAllSignatures();
                    param.Verifier.NewSignatures.Clear();
                    param.Verifier.Timestamps.Clear();
                }
                else
                {
                    int i = param.Verifier.NewSignatures.IndexOfName(TspHelpers.ToSequenceName(param.Target));
                    if (i < 0)
                    {
                        TspHelpers.RaiseInvalidEntityLabel();
                    }
                    if ((i >= 0) && (param.Verifier.NewSignatures.Count <= i))
                    {
                        ValueUtilities.ThrowWithCode(1048577, "Index out of bounds");
                    }
                    param.Verifier.RemoveSignatureAt(i);
                }
            }
            catch (SecureBlackboxErrorBase)
            {
                // Library errors propagate unchanged; only other exceptions go through
                // RethrowIfError.
                throw;
            }
            catch (System.Exception x2E)
            {
                StreamUtils.RethrowIfError(x2E);
            }
        }

        /// <summary>
        /// Unlike OpenAndVerify, verification here also needs Closing to be true, and it runs
        /// before the container-loaded event. The not-signed check follows extraction, so files may
        /// already be extracted when an unsigned container makes the call fail. Target handling
        /// matches DeleteSignature.
        /// </summary>
        internal static void DeleteSignatureAndSave(ref SignatureRemovalRequest param)
        {
            try
            {
                param.Verifier.SigningData = ValueUtilities.EmptyBytes();
                param.Verifier.ClientAuthRequestedFlag = false;
                param.Verifier.OpenContainer();
                try
                {
                    param.Verifier.ReloadFiles();
                    param.Verifier.LoadSignatures();
                    if ((param.Verifier.Closing) && (param.Verifier.NewSignatures.Count > 0))
                    {
                        param.Verifier.VerifySignatures();
                    }
                    param.Verifier.RaiseContainerLoadedEvent();
                    param.Verifier.ExtractDocuments();
                    if (param.Verifier.NewSignatures.Count == 0)
                    {
                        ValueUtilities.ThrowWithCode(16777224, "The document is not signed");
                    }
                    if (ValueUtilities.IsNullOrEmptyString(param.Target))
                    {
                        param.Verifier.FContainer.DeleteAllSignatures();
                        param.Verifier.NewSignatures.Clear();
                        param.Verifier.Timestamps.Clear();
                    }
                    else
                    {
                        int i = param.Verifier.NewSignatures.IndexOfName(TspHelpers.ToSequenceName(param.Target));
                        if (i < 0)
                        {
                            TspHelpers.RaiseInvalidEntityLabel();
                        }
                        if ((i >= 0) && (param.Verifier.NewSignatures.Count <= i))
                        {
                            ValueUtilities.ThrowWithCode(1048577, "Index out of bounds");
                        }
                        param.Verifier.RemoveSignatureAt(i);
                    }
                    // Writes the changed container back before the finally block closes it with
                    // CloseContainer(true).
                    param.Verifier.InternalCompressContainer(param.Verifier.FContainer, true);
                }
                finally
                {
                    param.Verifier.ReleaseState();
                    param.Verifier.CloseContainer(true);
                }
            }
            catch (System.Exception x2E)
            {
                param.Verifier.ClientAuthRequestedFlag = false;
                StreamUtils.RethrowIfError(x2E);
            }
        }
    }
}
