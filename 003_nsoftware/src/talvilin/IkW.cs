/*
 * Builds, signs, timestamps and upgrades ASiC containers whose signatures are CAdES (u 1), XAdES
 * (u 2) or plain timestamps (u 3), with IkW subclassing Ikf and reading its per-operation settings
 * through BP(). The "New" paths (SignNew, TimestampNew, UpgradeNew) run one full container pass:
 * py, pk, an optional pO, pz, the work itself, then P to write the result. The "Opened" paths act
 * on a container opened by A() and marked by ghi. Source data flows from sourceFiles, dataStream
 * or data through CollectSourceFiles and AddSourceFiles, then AddSignature attaches a signature
 * and, depending on manifestHandlingMode, a manifest. Asynchronous signing is split in two: V()
 * signs and serializes asyncState, and K() later completes the stored signature from the reply.
 */
using System;


namespace talvilin {
    /// <summary>
    /// Registered under the name "ASiCSigner". The nested tQ factory reports this type and creates
    /// instances from an owner and a parameter.
    /// </summary>
    [Oh("ASiCSigner", 8193, "")]
    public class IkW : Ikf {
        /// <summary>
        /// Paths or wildcard masks, one per line when set through q(string), which
        /// CollectSourceFiles expands into concrete files. The constructor creates the list before
        /// calling ResetState, because ResetState clears it.
        /// </summary>
        protected SBStringList.TElStringList sourceFiles;

        /// <summary>
        /// Stream added to the container under dataFileName, but only when dataFileName is
        /// non-empty. When data is also set, AddSourceFiles uses the stream and ignores data.
        /// </summary>
        protected System.IO.Stream dataStream;

        /// <summary>
        /// In-memory content added under dataFileName when no usable stream is set. A zero-length
        /// array counts as absent in both CollectSourceFiles and AddSourceFiles.
        /// </summary>
        protected byte[] data;

        /// <summary>
        /// Entry name used for dataStream or data. While it is empty, neither of them is added to
        /// the container, and CollectSourceFiles appends no placeholder for them.
        /// </summary>
        protected string dataFileName;

        /// <summary>
        /// SignOpened sets this after it adds a signature. A second SignOpened, and any
        /// TimestampOpened or UpgradeOpened, then report code 16777223. pe() and ResetState clear
        /// it again.
        /// </summary>
        protected bool signedInSession;

        protected bool processorActive;

        /// <summary>
        /// Content type OID as a string. HandleExternalCAdESSign converts it with StrToOID, and
        /// passes an empty array when the string is empty.
        /// </summary>
        protected string contentType;

        /// <summary>
        /// Hash algorithm name for manifest references. AddSignature falls back to the signature's
        /// own hash algorithm depending on the Ol.h test of this value.
        /// </summary>
        protected string refHashAlgorithm;

        /// <summary>
        /// MIME type put on every manifest reference and on XAdES data-object formats. Formats use
        /// "application/octet-stream" in its place, depending on the Ol.h test of this value.
        /// </summary>
        protected string refMimeType;

        /// <summary>
        /// When non-empty, HandlePrepareXAdESSignature assigns this value as the ID of each XML
        /// reference.
        /// </summary>
        protected string xmlRefId;

        /// <summary>
        /// Copied onto each container that pe() produces.
        /// </summary>
        protected bool generateMetaInfEntry;

        /// <summary>
        /// Bit set copied into the container's ASiCOptions. Through the "ASiCOptions" setting it is
        /// read and written as a string via Ikm.Le and Ikm.LR.
        /// </summary>
        protected int asicOptions;

        /// <summary>
        /// Passed to every CAdES processor in ConfigureProcessor. Unlike the other flags,
        /// ResetState defaults it to true.
        /// </summary>
        protected bool useArchivalTimestampV3;

        /// <summary>
        /// Filled during asynchronous SignNew by InitiateAsyncSign (XAdES) or by a Create*Async
        /// call (CAdES). V() serializes it, and both V() and ResetState hand it to Ol.f.
        /// </summary>
        protected SBDC.TElDCAsyncState asyncState;

        /// <summary>
        /// Set only by SignNew. When true, HandleBeforeXAdESSign calls GenerateSignatureAsync and
        /// HandleExternalCAdESSign takes its asynchronous branch.
        /// </summary>
        protected bool asyncSign;

        /// <summary>
        /// Set by SignNew and SignOpened. When true, the certificate checks are skipped and remote
        /// signing is switched on in ConfigureProcessor (through HandleExternalCAdESSign) and in
        /// HandlePrepareXAdESSignature.
        /// </summary>
        protected bool externalSign;

        /// <summary>
        /// Controls manifest creation in AddSignature: "always" and "auto" behave alike, "never"
        /// suppresses the manifest, and any other value creates one only for entries not yet
        /// covered by an existing manifest.
        /// </summary>
        protected string manifestHandlingMode;

        /// <summary>
        /// Restores every per-operation setting to its default. Runs from the constructor and from
        /// aO, after base.aO. asyncState is handed to Ol.f only when one exists.
        /// </summary>
        private void ResetState() {
            sourceFiles.Clear();
            if (asyncState != null) {
                object state = asyncState;
                Ol.f(ref state);
                asyncState = (SBDC.TElDCAsyncState)state;
            }
            this.dataStream = null;
            this.dataFileName = "";
            this.contentType = "";
            this.refHashAlgorithm = "";
            this.refMimeType = "";
            this.xmlRefId = "";
            this.manifestHandlingMode = "auto";
            this.data = Ol.V();
            this.asicOptions = 0;
            this.asyncSign = false;
            this.externalSign = false;
            this.generateMetaInfEntry = false;
            this.processorActive = false;
            this.signedInSession = false;
            this.useArchivalTimestampV3 = true;
        }

        /// <summary>
        /// Extends the base container with this class's options and subscribes the three container
        /// events that route XAdES preparation, pre-sign adjustment and CAdES signing back to the
        /// handlers below. Every container obtained here, including the one K() uses, therefore
        /// signs through this class. Clearing signedInSession lets the new container take one
        /// SignOpened.
        /// </summary>
        protected override SBASiCContainer.TElASiCContainer pe() {
            SBASiCContainer.TElASiCContainer container;
            container = base.pe();
            container.GenerateMetaInfEntry = this.generateMetaInfEntry;
            container.ASiCOptions = this.asicOptions;
            container.OnPrepareXAdESSignature += this.HandlePrepareXAdESSignature;
            container.OnBeforeXAdESSign += this.HandleBeforeXAdESSign;
            container.OnExternalCAdESSign += this.HandleExternalCAdESSign;
            this.epe.eR();
            ((gW)this).f();
            // eoy is the certificate list later passed to AddCAdESSignature's entry and to
            // AddXAdESSignature, so it starts empty for each new container.
            this.eoy.Clear();
            this.signedInSession = false;
            return container;
        }

        /// <summary>
        /// Delegates to the parameterless U().
        /// </summary>
        protected override void pQ() {
            this.U();
        }

        /// <summary>
        /// Copies validation settings onto a CAdES processor and marks processorActive, so the
        /// caller must pair this with ReleaseProcessor in a finally block, as both callers do.
        /// PerformRevocationCheck is on whenever o_ is nonzero.
        /// </summary>
        protected void ConfigureProcessor(SBCAdES.TElCAdESSignatureProcessor processor, bool remoteSigning) {
            processor.PerformRevocationCheck = !(this.o_ == 0);
            processor.ForceCompleteChainValidation = this.eng;
            processor.IgnoreChainValidationErrors = this.enh;
            processor.OfflineMode = this.enf;
            processor.GracePeriod = this.end;
            // Bit 128 in ghc forces SigningCertificateV2 on, and bit 128 in ghd forces it off. ghc
            // is tested first, so it wins when both are set, and the processor default stays when
            // neither is.
            if ((this.BP().ghc & 128) == 128)
                processor.ForceSigningCertificateV2 = true;
            else if ((this.BP().ghd & 128) == 128)
                processor.ForceSigningCertificateV2 = false;
            processor.UseArchivalTimestampV3 = this.useArchivalTimestampV3;
            // Bit 262144 in ghc is added onto the signature's SigningOptions here.
            // HandleBeforeCMSSign later applies the same bit again through ApplySigningOption.
            if ((this.BP().ghc & 262144) == 262144)
                processor.Signature.SigningOptions = processor.Signature.SigningOptions + 262144;
            this.epe.eR();
            ((gW)this).f();
            processor.TrustedCertificates = this.emo;
            // Validator-prepared and validator-finished events go to P and i, and the pre-sign
            // event goes to HandleBeforeCMSSign.
            processor.OnCertValidatorPrepared += this.P;
            processor.OnCertValidatorFinished += this.i;
            processor.OnBeforeSign += this.HandleBeforeCMSSign;
            // In remote mode, pp().BB() chooses the request form: 1 gives CMS, 0 gives raw PKCS#1,
            // and any other value reports "Unsupported async sign method". HandleRemoteSign then
            // supplies the signed value via SignExternally.
            if (remoteSigning) {
                if (this.pp().BB() == 1)
                    processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
                else if (this.pp().BB() == 0)
                    processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                else
                    Ol.C(1048578, "Unsupported async sign method");
                processor.RemoteSigningParams.ExternalHashCalculation = this.eoz.Bh();
                processor.OnRemoteSign += this.HandleRemoteSign;
                processor.RemoteSigningMode = true;
            }
            this.processorActive = true;
        }

        /// <summary>
        /// Only clears the routing flag; the caller hands the processor itself to Ol.f afterwards.
        /// </summary>
        protected void ReleaseProcessor(SBCAdES.TElCAdESSignatureProcessor processor) => this.processorActive = false;

        /// <summary>
        /// Turns sourceFiles plus the in-memory inputs into the list AddSourceFiles consumes.
        /// Wildcard masks are expanded through ghf, plain paths must exist on disk, and entries for
        /// which Ol.h(path) is true are passed over. The caller owns the returned list and passes
        /// it to Ol.f when done.
        /// </summary>
        protected SBStringList.TElStringList CollectSourceFiles(bool containerSupplied) {
            // First check: with no container input, at least one of sourceFiles, data or
            // dataStream must be present.
            if (!containerSupplied && this.sourceFiles.Count == 0 && (this.data == null || this.data.Length == 0) && this.dataStream == null)
                Ol.C(1048578, "No source data files");
            var files = new SBStringList.TElStringList();
            int last = this.sourceFiles.Count - 1;
            int index = 0;
            string path;
            int separatorPos;
            object item;
            // Loop idiom used throughout the file: last becomes Count and index runs 0 to Count-1.
            // For Count 3, last goes 2 then 3, giving indices 0, 1 and 2; for Count 0 the guard
            // skips the loop.
            if (index <= last) {
                last++;
                do {
                    path = this.sourceFiles[index];
                    if (!Ol.h(path)) {
                        if (SBStrUtils.__Global.StringIndexOf(path, '*') >= 0 || SBStrUtils.__Global.StringIndexOf(path, '?') >= 0) {
                            separatorPos = SBStrUtils.__Global.StringLastIndexOf(path, this.ghf.PathSeparator);
                            string directory;
                            string mask;
                            if (separatorPos >= 0) {
                                directory = SBStrUtils.__Global.StringSubstring(path, 0, separatorPos + 1);
                                mask = SBStrUtils.__Global.StringSubstring(path, separatorPos + 1);
                            } else {
                                directory = "";
                                mask = path;
                            }
                            SBCustomFSAdapter.TElVFSEntryInformationList entries = null;
                            try {
                                int result = this.ghf.EnumDirectoryEntries(directory, mask, false, out entries);
                                // On a nonzero enumeration result, the partial list is handed to
                                // Ol.f before the result code is reported.
                                if (result != 0) {
                                    item = files;
                                    Ol.f(ref item);
                                    files = (SBStringList.TElStringList)item;
                                    Ol.C(result, "Failed to enumerate directory");
                                }
                                int lastEntry = entries.Count - 1;
                                int entryIndex = 0;
                                if (entryIndex <= lastEntry) {
                                    lastEntry++;
                                    do {
                                        // Only entries whose FileType is 1 are added, and each is
                                        // added by its FullName.
                                        if ((int)entries[entryIndex].FileType == 1)
                                            files.Add(entries[entryIndex].FullName);
                                        entryIndex++;
                                    } while (lastEntry != entryIndex);
                                }
                            }
                            finally {
                                // The entry list goes to Ol.f whether or not enumeration
                                // succeeded.
                                item = entries;
                                Ol.f(ref item);
                                entries = (SBCustomFSAdapter.TElVFSEntryInformationList)item;
                            }
                        } else if (System.IO.File.Exists(path))
                            files.Add(path);
                        else {
                            // A plain path that does not exist releases the list before reporting
                            // code 16777221.
                            item = files;
                            Ol.f(ref item);
                            files = (SBStringList.TElStringList)item;
                            Ol.C(16777221, "The input file does not exist");
                        }
                    }
                    index++;
                } while (index != last);
            }

            // An empty string acts as a placeholder that AddSourceFiles turns into the stream or
            // data entry. Data needs a nonzero length here, while the stream only has to be
            // non-null.
            if (((this.data != null && this.data.Length > 0) || this.dataStream != null) && this.dataFileName != null && this.dataFileName.Length > 0)
                files.Add("");
            // Second check, on the expanded result. For example, sourceFiles "*.tmp" matching
            // nothing, with no data or stream, passes the first check but ends here with an empty
            // list.
            if (!containerSupplied && files.Count == 0) {
                item = files;
                Ol.f(ref item);
                files = (SBStringList.TElStringList)item;
                Ol.C(1048578, "No source data files");
            }
            return files;
        }

        /// <summary>
        /// Signs a new container built from the configured input (or from nothing) and writes it
        /// through P. externalSign and asyncSign are stored first, because the handlers that fire
        /// inside AddSignature and P read them.
        /// </summary>
        protected void SignNew(bool external, bool asyncMode) {
            this.externalSign = external;
            this.asyncSign = asyncMode;
            var succeeded = false;
            // The type must be set (u not 0). A level must be set unless the type is 3, which
            // needs none, and for types 1 and 2 the level must pass gs.E or gs.f respectively.
            if (this.BP().u == 0)
                Ol.C(1048578, "The signature type is not set");
            if (this.BP().fdj == 0 && this.BP().u != 3)
                Ol.C(1048578, "The level is not set");
            if (this.BP().u == 1 && !gs.E(this.BP().fdj) || this.BP().u == 2 && !gs.f(this.BP().fdj))
                Ol.C(1048578, "The selected level cannot be used with the signature type");
            // External and asynchronous signing are refused for type 3.
            if ((external || asyncMode) && this.BP().u == 3)
                Ol.C(1048578, "The operation is not supported for this signature type");
            // Input may come from elx or ely but not both; the same rule applies to output via ema
            // and emb.
            if (!SBStrUtils.__Global.StringIsEmpty(this.elx) && this.ely != null)
                Ol.C(1048578, "Either input filename or input stream should be specified, but not both");
            if (!SBStrUtils.__Global.StringIsEmpty(this.elx) && !System.IO.File.Exists(this.elx))
                Ol.C(16777221, "The input file does not exist");
            if (!SBStrUtils.__Global.StringIsEmpty(this.ema) && this.emb != null)
                Ol.C(1048578, "Either output filename or output stream should be specified, but not both");
            // Only local signing of types 1 and 2 needs the certificate from eov.mI(), and that
            // certificate must report a private key.
            if (!this.externalSign && !asyncMode && this.BP().u != 3) {
                if (this.eov == null || this.eov.mI() == null)
                    Ol.C(1048578, "Certificate is required");
                if (!this.eov.mI().PrivateKeyExists)
                    Ol.C(1048581, "The certificate does not have an associated private key");
            }

            // An existing output file is refused unless gho is set. When gho is set, Ol.Ik(ema) is
            // called, except when output and input name the same file.
            if (!SBStrUtils.__Global.StringIsEmpty(this.ema) && System.IO.File.Exists(this.ema)) {
                if (!this.gho)
                    Ol.C(16777222, "The output file with this name already exists");
                else if (!SBStrUtils.__Global.StringEquals(this.elx, this.ema))
                    Ol.Ik(this.ema);
            }
            bool containerSupplied;
            // Any container input (elx, ely or a non-empty elz) makes source files optional in
            // CollectSourceFiles.
            if (!SBStrUtils.__Global.StringIsEmpty(this.elx) || this.ely != null || (this.elz != null && this.elz.Length > 0))
                containerSupplied = true;
            else
                containerSupplied = false;
            SBStringList.TElStringList files = this.CollectSourceFiles(containerSupplied);
            try {
                try {
                    ((Ikf)this).T(files.Count > 1);
                    try {
                        // Fixed order: py, pk, then pO only when eou is set and epb holds entries,
                        // then pz, before files and signature are added.
                        this.py();
                        this.pk();
                        if (this.eou && this.epb.Count > 0)
                            this.pO();
                        this.pz();
                        this.AddSourceFiles(files);
                        // Only the XAdES asynchronous handler is subscribed here; the CAdES
                        // handler was subscribed in pe() and checks asyncSign itself.
                        if (asyncMode)
                            this.ghe.OnExternalXAdESSign += this.HandleExternalXAdESSign;
                        this.AddSignature();
                        // The event name is prefixed with elw, so it reads
                        // "ASiCSigner.BeforeSign.ASiCContainer" after the constructor runs.
                        this.M(0, this.elw + ".BeforeSign.ASiCContainer", this.ghe);
                        this.P(this.ghe, false);
                        succeeded = true;
                    }
                    catch (Os) {
                        // Os exceptions pass through unchanged, while any other exception goes to
                        // yW.Ot.
                        throw;
                    }
                    catch (System.Exception ex) {
                        yW.Ot(ex);
                    }
                }
                finally {
                    // Both U() calls run even on failure; succeeded is true only after P has
                    // returned.
                    this.U();
                    this.U(succeeded);
                }
            }
            finally {
                object item = files;
                Ol.f(ref item);
                files = (SBStringList.TElStringList)item;
            }
        }

        /// <summary>
        /// Adds sources and a signature to the container opened by A() without writing it. Output
        /// checks, the py/pz steps and P are left to other calls. signedInSession is set only after
        /// AddSignature returns, so a failed attempt can be retried while a successful one cannot
        /// be repeated.
        /// </summary>
        protected void SignOpened(bool external) {
            this.externalSign = external;
            this.asyncSign = false;
            // ghi is set only by A().
            if (!this.ghi)
                Ol.C(1048579, "The document is not opened");
            if (this.signedInSession)
                Ol.C(16777223, "The document has already been signed once during this session");
            if (this.BP().u == 0)
                Ol.C(1048578, "The signature type is not set");
            if (this.BP().fdj == 0 && this.BP().u != 3)
                Ol.C(1048578, "The level is not set");
            if (this.BP().u == 1 && !gs.E(this.BP().fdj) || this.BP().u == 2 && !gs.f(this.BP().fdj))
                Ol.C(1048578, "The selected level cannot be used with the signature type");
            if (external && this.BP().u == 3)
                Ol.C(1048578, "The operation is not supported for this signature type");
            // Type 3 and external mode need no certificate, matching SignNew minus the
            // asynchronous case, which this path never takes.
            if (!this.externalSign && this.BP().u != 3) {
                if (this.eov == null || this.eov.mI() == null)
                    Ol.C(1048578, "Certificate is required");
                if (!this.eov.mI().PrivateKeyExists)
                    Ol.C(1048581, "The certificate does not have an associated private key");
            }

            bool containerSupplied;
            if (!SBStrUtils.__Global.StringIsEmpty(this.elx) || this.ely != null || (this.elz != null && this.elz.Length > 0))
                containerSupplied = true;
            else
                containerSupplied = false;
            SBStringList.TElStringList files = this.CollectSourceFiles(containerSupplied);
            try {
                try {
                    this.AddSourceFiles(files);
                    this.AddSignature();
                    this.signedInSession = true;
                }
                catch (Os) {
                    throw;
                }
                catch (System.Exception ex) {
                    yW.Ot(ex);
                }
            }
            finally {
                object item = files;
                Ol.f(ref item);
                files = (SBStringList.TElStringList)item;
            }
        }

        /// <summary>
        /// Adds each collected path with ghe.Add. An empty placeholder resolves to the stream when
        /// dataStream and dataFileName are set, otherwise to data when data is non-empty and named,
        /// otherwise to nothing. For example, with both a stream and a byte array and name "a.bin",
        /// only the stream is added as "a.bin".
        /// </summary>
        protected void AddSourceFiles(SBStringList.TElStringList files) {
            int last = files.Count - 1;
            int index = 0;
            if (index <= last) {
                last++;
                do {
                    if (!SBStrUtils.__Global.StringIsEmpty(files[index]))
                        this.ghe.Add(files[index]);
                    else {
                        bool addStream;
                        if (this.dataStream != null && this.dataFileName != null && this.dataFileName.Length > 0)
                            addStream = true;
                        else
                            addStream = false;
                        if (addStream)
                            this.ghe.Add(this.dataStream, this.dataFileName);
                        else {
                            bool addData;
                            if (this.data != null && this.data.Length > 0 && this.dataFileName != null && this.dataFileName.Length > 0)
                                addData = true;
                            else
                                addData = false;
                            if (addData)
                                this.ghe.Add(this.data, 0, this.data.Length, this.dataFileName);
                        }
                    }
                    index++;
                } while (index != last);
            }
        }

        /// <summary>
        /// Adds one signature of type BP().u to ghe, together with an optional manifest. s(false)
        /// runs first, and the signature hash comes from BP().D via IIh.Bj. Manifests are made only
        /// when ghk is set, and manifest entries never include "mimetype" or anything named or
        /// placed under "META-INF".
        /// </summary>
        protected void AddSignature() {
            SBASiCContainer.TElASiCManifest manifest = null;
            this.s(false);
            int hashAlgorithm = IIh.Bj(((gl)this.BP()).D);
            int manifestHashAlgorithm;
            if (!Ol.h(this.refHashAlgorithm))
                manifestHashAlgorithm = IIh.Bj(this.refHashAlgorithm);
            else
                manifestHashAlgorithm = hashAlgorithm;
            // Paths already covered by existing manifests; the mode test and the reference filter
            // below use it.
            var referencedPaths = new SBStringList.TElStringList();
            try {
                int last = this.ghe.ManifestCount - 1;
                int index = 0;
                int lastRef;
                int refIndex;
                if (index <= last) {
                    last++;
                    do {
                        // Collects every reference of every manifest, so a path is skipped only
                        // when some existing manifest already covers it.
                        lastRef = this.ghe.get_Manifests(index).ReferenceCount - 1;
                        refIndex = 0;
                        if (refIndex <= lastRef) {
                            lastRef++;
                            do {
                                referencedPaths.Add(this.ghe.get_Manifests(index)[refIndex].Entry.Path);
                                refIndex++;
                            } while (refIndex != lastRef);
                        }
                        index++;
                    } while (index != last);
                }
                bool createManifest;
                SBArcZip.TElZipArchiveDirectoryEntry entry;
                // "always" and "auto" always create a manifest and "never" never does. Any other
                // value creates one only if some data entry is unreferenced: with a.txt in an old
                // manifest and a new b.txt, a manifest is created and, below, only b.txt is
                // referenced.
                if (Ol.E(this.manifestHandlingMode, "always") || Ol.E(this.manifestHandlingMode, "auto"))
                    createManifest = true;
                else if (Ol.E(this.manifestHandlingMode, "never"))
                    createManifest = false;
                else {
                    createManifest = false;
                    last = this.ghe.Directory.EntriesCount - 1;
                    refIndex = 0;
                    if (refIndex <= last) {
                        last++;
                        do {
                            entry = this.ghe.Directory[refIndex];
                            // Skips the "mimetype" entry, the "META-INF" entry and everything
                            // whose unparsed path starts with "META-INF".
                            if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath, "META-INF") && referencedPaths.IndexOf(entry.Path) < 0) {
                                createManifest = true;
                                break;
                            }
                            refIndex++;
                        } while (refIndex != last);
                    }
                }
                // Type 1: a CAdES signature with one entry for the signing certificate and eoy.
                // Its digest is set on that entry through the returned index.
                if (this.BP().u == 1) {
                    SBASiCContainer.TElASiCCAdESSignature cadesSignature = this.ghe.AddCAdESSignature();
                    int entryIndex = cadesSignature.AddSignatureEntry(this.eov.mI(), this.eoy);
                    cadesSignature.CMSMessage[entryIndex].DigestAlgorithm = hashAlgorithm;
                    if (this.ghk && createManifest) {
                        manifest = this.ghe.AddManifest(SBASiCContainer.TSBASiCSignatureType.astCAdES);
                        manifest.HashAlgorithm = manifestHashAlgorithm;
                        last = this.ghe.Directory.EntriesCount - 1;
                        refIndex = 0;
                        if (refIndex <= last) {
                            last++;
                            do {
                                entry = this.ghe.Directory[refIndex];
                                if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath, "META-INF"))
                                    if (Ol.E(this.manifestHandlingMode, "always") || Ol.E(this.manifestHandlingMode, "auto") || referencedPaths.IndexOf(entry.Path) < 0) {
                                        this.DS("AddReference", entry.Path);
                                        manifest.AddReference(entry, this.refMimeType);
                                    }
                                refIndex++;
                            } while (refIndex != last);
                        }
                        // Linking the manifest to the signature ties the two together in the
                        // container.
                        manifest.Signature = cadesSignature;
                    }
                } else if (this.BP().u == 2) {
                    // Type 2: the XAdES signature receives the certificate, eoy, a value from
                    // Ibh.M built from the certificate and hash, and the manifest hash. The entry
                    // just created is the last one.
                    SBASiCContainer.TElASiCXAdESSignature xadesSignature = this.ghe.AddXAdESSignature(this.eov.mI(), this.eoy, Ibh.M(this.eov.mI(), hashAlgorithm, false), manifestHashAlgorithm);
                    SBASiCContainer.TElASiCXAdESSignatureEntry signatureEntry = xadesSignature[xadesSignature.SignatureEntryCount - 1];
                    // With ghk set, every data entry becomes a reference of the XAdES entry
                    // itself, whether or not a manifest is created; the manifest only gets
                    // references when it exists.
                    if (this.ghk) {
                        if (createManifest) {
                            manifest = this.ghe.AddManifest(SBASiCContainer.TSBASiCSignatureType.astXAdES);
                            manifest.HashAlgorithm = manifestHashAlgorithm;
                        }
                        last = this.ghe.Directory.EntriesCount - 1;
                        refIndex = 0;
                        if (refIndex <= last) {
                            last++;
                            do {
                                entry = this.ghe.Directory[refIndex];
                                if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath, "META-INF")) {
                                    if (manifest != null && (Ol.E(this.manifestHandlingMode, "always") || Ol.E(this.manifestHandlingMode, "auto") || referencedPaths.IndexOf(entry.Path) < 0)) {
                                        this.DS("AddReference", entry.Path);
                                        manifest.AddReference(entry, this.refMimeType);
                                    }
                                    signatureEntry.AddReference(entry);
                                }
                                refIndex++;
                            } while (refIndex != last);
                        }
                        if (manifest != null)
                            manifest.Signature = xadesSignature;
                    }
                } else if (this.BP().u == 3 && !SBStrUtils.__Global.StringIsEmpty(this.eon)) {
                    SBASiCContainer.TElASiCTimestamp timestamp = this.ghe.AddTimestamp(((IIO)this).h());
                    if (this.ghk && createManifest) {
                        // A manifest created without a signature type, for the timestamp.
                        manifest = this.ghe.AddManifest();
                        manifest.HashAlgorithm = manifestHashAlgorithm;
                        last = this.ghe.Directory.EntriesCount - 1;
                        refIndex = 0;
                        if (refIndex <= last) {
                            last++;
                            do {
                                entry = this.ghe.Directory[refIndex];
                                if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath, "META-INF"))
                                    if (Ol.E(this.manifestHandlingMode, "always") || Ol.E(this.manifestHandlingMode, "auto") || referencedPaths.IndexOf(entry.Path) < 0) {
                                        this.DS("AddReference", entry.Path);
                                        manifest.AddReference(entry, this.refMimeType);
                                    }
                                refIndex++;
                            } while (refIndex != last);
                        }
                        manifest.Signature = timestamp;
                    }
                }

            }
            finally {
                // The temporary path list is handed to Ol.f even when signing fails.
                object item = referencedPaths;
                Ol.f(ref item);
                referencedPaths = (SBStringList.TElStringList)item;
            }
        }

        /// <summary>
        /// Forwards a timestamp request to the owner when the owner is an IkT; without an owner
        /// nothing is raised and the arrays stay as they were.
        /// </summary>
        protected override void w(string z, string ae, string[] ar, bool[] aw) {
            if (this.elv != null)
                ((object)this.elv as IkT).FireTimestampRequest(z, ae, ar, aw);
        }

        /// <summary>
        /// Forwards an external-sign request to the owner. SignExternally reads the answer back
        /// from the last array argument.
        /// </summary>
        protected override void H(string z, string ae, string ar, string aw, string[] az) {
            if (this.elv != null)
                ((object)this.elv as IkT).FireExternalSign(z, ae, ar, aw, az);
        }

        /// <summary>
        /// While a CAdES processor is active, validator preparation goes to T and eoe.j; otherwise
        /// the base class handles it.
        /// </summary>
        protected override void aN(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate) {
            if (this.processorActive) {
                this.T(validator);
                this.eoe.j(validator);
            }
            else
                base.aN(validator, certificate);
        }

        /// <summary>
        /// While a processor is active, the outcome (validity and reason) is recorded in epf and
        /// passed to eoe.P; otherwise the base class handles it.
        /// </summary>
        protected override void I(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason) {
            if (this.processorActive) {
                this.epf.P(validator, validity, reason);
                this.eoe.P(validator);
            }
            else
                base.I(validator, certificate, validity, reason);
        }

        /// <summary>
        /// Produces a signature value through the owner's external-sign event. The request and
        /// reply are wrapped through IIh when eoz.BN() is 3 or 4, and passed more directly
        /// otherwise. Returns the value converted by gs.C.
        /// </summary>
        protected byte[] SignExternally(SBCAdES.TElCAdESSignatureProcessor processor, byte[] hash) {
            try {
                string signParams = "";
                string keyId = "";
                // Key ID and parameters are filled only when the caller is a known processor; with
                // a null processor both stay empty.
                if (processor != null) {
                    keyId = this.epe.ev();
                    // ExternalHashCalculation true gives "InputIsHash=0" and false gives
                    // "InputIsHash=1". For example, a PKCS#1 signature with external hash off
                    // gives "InputIsHash=1;Scheme=PKCS1". PSS appends IIh.mB of the signing
                    // certificate after ";Scheme=PSS".
                    if (processor.RemoteSigningParams.ExternalHashCalculation)
                        signParams = "InputIsHash=0";
                    else
                        signParams = "InputIsHash=1";
                    if (processor.Signature.UsePSS) {
                        signParams = signParams + ";Scheme=PSS";
                        signParams = signParams + IIh.mB(this.eov.mI());
                    }
                    else
                        signParams = signParams + ";Scheme=PKCS1";
                }
                string request;
                // A null hash is treated as length 0 in both branches.
                if (this.eoz.BN() == 3 || this.eoz.BN() == 4)
                    request = IIh.P(this.eoz, "", keyId, signParams, Ol.V(hash, 0, hash == null ? 0 : hash.Length));
                else
                    request = Ol.V(hash, 0, hash == null ? 0 : hash.Length);
                // A one-element array that the event handler fills; its content is read back
                // through Ol.Iv.
                string[] signedData = Ol.Ib("");
                this.H("", keyId, signParams, request, signedData);
                if (this.eoz.BN() == 3 || this.eoz.BN() == 4)
                    return gs.C(IIh.l(this.eoz, Ol.Iv(signedData)));
                else
                    return gs.C(Ol.Iv(signedData));
            }
            catch (System.Exception ex) {
                // DefaultExceptionHandler decides whether the exception propagates; when it does
                // not, Ol.V() is returned.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                    throw;
                return Ol.V();
            }
        }

        /// <summary>
        /// Runs when the container prepares a XAdES signature. In external mode only pp().BB() 0
        /// (PKCS#1) is accepted, and remote signing goes to I. Each reference is logged through DS
        /// and, when xmlRefId is non-empty, given that ID. The XAdES settings are then applied via
        /// h with BP().D, between two M events.
        /// </summary>
        protected void HandlePrepareXAdESSignature(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner) {
            if (this.externalSign) {
                if (this.pp().BB() == 0)
                    signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                else
                    Ol.C(1048578, "Unsupported async sign method");
                signer.RemoteSigningParams.ExternalHashCalculation = this.eoz.Bh();
                signer.OnRemoteSign += this.I;
            }
            int last = signer.References.Count - 1;
            int index = 0;
            if (index <= last) {
                last++;
                do {
                    this.DS("AddXMLReference", signer.References.get_ReferenceDefault(index).URI);
                    int idLength;
                    // Null-safe length, so a null xmlRefId leaves reference IDs alone.
                    if ((object)this.xmlRefId != null)
                        idLength = this.xmlRefId.Length;
                    else
                        idLength = 0;
                    if (idLength > 0)
                        signer.References.get_ReferenceDefault(index).ID = this.xmlRefId;
                    index++;
                } while (index != last);
            }
            this.M(0, this.elw + ".BeforeSign.XMLSigner", signer);
            this.epe.eR();
            ((IIm)this.BP()).B = 3;
            this.s(true);
            ((gW)this).f();
            this.h(xadesSigner, ((gl)this.BP()).D);
            this.M(0, this.elw + ".BeforeSign.XAdESSigner", xadesSigner);
        }

        /// <summary>
        /// Runs just before XAdES signing. Asynchronous mode switches the signer first, then Y and
        /// U adjust it. Data-object formats are added only when xadesSigner exists, epf's fdm list
        /// is empty and gs.T accepts the level.
        /// </summary>
        protected void HandleBeforeXAdESSign(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner) {
            if (this.asyncSign)
                signer.GenerateSignatureAsync();
            this.Y(signer);
            this.U(signer);
            IkD parameters = (IkD)(object)this.epf;
            if (xadesSigner != null && parameters.fdm.Count == 0 && gs.T(parameters.fdj)) {
                int last = signer.References.Count - 1;
                int index = 0;
                if (index <= last) {
                    last++;
                    do {
                        SBXMLSec.TElXMLReference reference = signer.References[index];
                        // References without an ID get "Reference-" plus a random number below
                        // 2147483647. The ID must exist before the format's ObjectReference "#ID"
                        // can point at it.
                        if (SBStrUtils.__Global.StringIsEmpty(reference.ID))
                            reference.ID = "Reference-" + Ol.IR((long)SBRandom.__Global.SBRndGenerate(2147483647u));
                        var format = new SBXMLAdES.TElXMLDataObjectFormat(xadesSigner.XAdESVersion);
                        xadesSigner.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add(format);
                        format.ObjectReference = "#" + reference.ID;
                        this.DS("AddDataObjectFormat", reference.URI);
                        // Depending on the Ol.h test, refMimeType is XML-escaped through
                        // StringToXMLString, or "application/octet-stream" is used instead.
                        if (!Ol.h(this.refMimeType))
                            format.MimeType = SBXMLUtils.__Global.StringToXMLString(this.refMimeType);
                        else
                            format.MimeType = "application/octet-stream";
                        index++;
                    } while (index != last);
                }
            }
        }

        /// <summary>
        /// Subscribed only during asynchronous SignNew. It builds a request for the remote signing
        /// service from eoz (PSK key ID and secret, authenticated requests, chain requested, hash
        /// eoz.H, key algorithm eoz.L, document ID eoz.BD()) and stores the state that
        /// InitiateAsyncSign returns, for V() to serialize.
        /// </summary>
        protected void HandleExternalXAdESSign(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner, SBXMLCore.TElXMLDOMElement element) {
            var handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
            var dcParameters = new SBDCSec.TElDCParameters();
            try {
                SBDC.TSBDCAsyncSignMethod signMethod;
                if (this.eoz.BB() == 0)
                    signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                else {
                    // Only eoz.BB() 0 is accepted. signMethod is still assigned after the message
                    // so that the variable is definitely assigned.
                    Ol.C(1048578, "Unsupported async sign method");
                    signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                }

                // The "neocps" parameter is sent, UTF-8 encoded, only when eoz.fam is non-empty.
                if (this.eoz.fam != null && this.eoz.fam.Length > 0)
                    dcParameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(this.eoz.fam), 0);
                handler.KeyID = this.eoz.f();
                handler.KeySecret = this.eoz.BP();
                dcParameters.AsyncSignMethod = signMethod;
                dcParameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                dcParameters.SecurityParameters.SignatureHandler = handler;
                dcParameters.SecurityParameters.UseAuthenticatedRequests = true;
                dcParameters.SecurityParameters.HashAlgorithm = this.eoz.H;
                dcParameters.PublicKeyAlgorithm = this.eoz.L;
                dcParameters.DocumentID = this.eoz.BD();
                // The signature type is set before InitiateAsyncSign, which receives the element
                // node and the UTF-8 form of eoz.Bm().
                signer.SignatureType = 4;
                SBXMLCore.TElXMLDOMNode node = element;
                this.asyncState = signer.InitiateAsyncSign(dcParameters, ref node, SBStrUtils.__Global.StrToUTF8(this.eoz.Bm()));
            }

            finally
            {
                // Parameters and handler are released here; asyncState keeps the result.
                object item = dcParameters;
                Ol.f(ref item);
                dcParameters = (SBDCSec.TElDCParameters)item;
                item = handler;
                Ol.f(ref item);
                handler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)item;
            }
        }

        /// <summary>
        /// Performs the CAdES signing for a container signature. The CMS signature is wrapped in a
        /// processor configured with remote signing when externalSign is set, SigningTime comes
        /// from BP().epp, and the level in BP().fdj picks the Create call. Parameters come from
        /// epe, not epf.
        /// </summary>
        protected void HandleExternalCAdESSign(object sender, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage certStorage) {
            var parameters = (IkD)(object)this.epe;
            SBDCSec.TElDCClientPSKRequestSignatureHandler handler = null;
            SBDCSec.TElDCParameters dcParameters = null;
            var processor = new SBCAdES.TElCAdESSignatureProcessor(signature);
            try {
                this.ConfigureProcessor(processor, this.externalSign);
                signature.SigningTime = this.BP().epp;
                SBTSPClient.TElCustomTSPClient tspClient;
                // A blank eon leaves tspClient null, and the timestamp-bearing levels below then
                // receive null.
                if (!Ol.h(this.eon))
                    tspClient = ((IIO)this).h();
                else
                    tspClient = null;
                this.M(0, this.elw + ".BeforeSign.SignatureProcessor", processor);
                this.M(0, this.elw + ".BeforeSign.CMSSignature", signature);

                byte[] contentTypeOid;
                // An empty contentType or policy ID becomes an empty OID array rather than a
                // parsed value.
                if (SBStrUtils.__Global.StringIsEmpty(this.contentType))
                    contentTypeOid = SBUtils.__Global.EmptyArray();
                else
                    contentTypeOid = SBStrUtils.__Global.StrToOID(this.contentType);
                byte[] policyId;
                if (SBStrUtils.__Global.StringIsEmpty(parameters.pp()))
                    policyId = SBUtils.__Global.EmptyArray();
                else
                    policyId = SBStrUtils.__Global.StrToOID(parameters.pp());
                // The asynchronous branch builds the same remote-service request as
                // HandleExternalXAdESSign, but also accepts eoz.BB() 1 (PKCS#7). It supports only
                // levels 6, 7, 2, 17 and 18, the same set K() accepts when completing.
                if (this.asyncSign) {
                    SBDC.TSBDCAsyncSignMethod signMethod;
                    if (this.eoz.BB() == 1)
                        signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
                    else if (this.eoz.BB() == 0)
                        signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                    else {
                        Ol.C(1048578, "Unsupported async sign method");
                        signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                    }
                    handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
                    dcParameters = new SBDCSec.TElDCParameters();
                    if (this.eoz.fam != null && this.eoz.fam.Length > 0)
                        dcParameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(this.eoz.fam), 0);
                    handler.KeyID = this.eoz.f();
                    handler.KeySecret = this.eoz.BP();
                    dcParameters.AsyncSignMethod = signMethod;
                    dcParameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                    dcParameters.SecurityParameters.SignatureHandler = handler;
                    dcParameters.SecurityParameters.UseAuthenticatedRequests = true;
                    dcParameters.SecurityParameters.HashAlgorithm = this.eoz.H;
                    dcParameters.PublicKeyAlgorithm = this.eoz.L;
                    dcParameters.DocumentID = this.eoz.BD();
                    switch (this.BP().fdj) {
                        case 6:
                            this.asyncState = processor.CreateBESAsync(certificate, certStorage, contentTypeOid, dcParameters, SBStrUtils.__Global.StrToUTF8(this.eoz.Bm()));
                            break;

                        case 7:
                            this.asyncState = processor.CreateEPESAsync(certificate, certStorage, policyId, IIh.Bj(parameters.epy), parameters.epx, parameters.R, ((gl)parameters).s, parameters.epz, ((gl)parameters).c, contentTypeOid, dcParameters, SBStrUtils.__Global.StrToUTF8(this.eoz.Bm()));
                            break;

                        case 2:
                            this.asyncState = processor.CreateBaselineBAsync(certificate, certStorage, contentTypeOid, dcParameters, SBStrUtils.__Global.StrToUTF8(this.eoz.Bm()));
                            break;

                        case 17:
                            this.asyncState = processor.CreateExtendedBESAsync(certificate, certStorage, contentTypeOid, dcParameters, SBStrUtils.__Global.StrToUTF8(this.eoz.Bm()));
                            break;

                        case 18:
                            this.asyncState = processor.CreateExtendedEPESAsync(certificate, certStorage, policyId, IIh.Bj(parameters.epy), parameters.epx, parameters.R, ((gl)parameters).s, parameters.epz, ((gl)parameters).c, contentTypeOid, dcParameters, SBStrUtils.__Global.StrToUTF8(this.eoz.Bm()));
                            break;

                        // Other levels report code 28311567 in the asynchronous branch, while the
                        // synchronous branch below reports 16777217.
                        default:
                            Ol.C(28311567, "Unsupported signature level");
                            break;
                    }
                }
                else
                    switch (this.BP().fdj) {
                        case 2:
                            processor.CreateBaselineB(certificate, certStorage, contentTypeOid);
                            break;

                        case 3:
                            processor.CreateBaselineT(certificate, certStorage, contentTypeOid, tspClient);
                            break;

                        case 4:
                            processor.CreateBaselineLT(certificate, certStorage, contentTypeOid, tspClient);
                            break;

                        // Level 5 passes no certificate store or content type and uses tspClient
                        // for both timestamp roles; level 28 likewise omits the content type.
                        case 5:
                            processor.CreateBaselineLTA(certificate, tspClient, tspClient);
                            break;

                        case 6:
                            processor.CreateBES(certificate, certStorage, contentTypeOid);
                            break;

                        case 7:
                            processor.CreateEPES(certificate, certStorage, contentTypeOid, policyId, IIh.Bj(parameters.epy), parameters.epx, parameters.R, ((gl)parameters).s, parameters.epz, ((gl)parameters).c);
                            break;

                        case 8:
                            processor.CreateT(certificate, certStorage, contentTypeOid, tspClient);
                            break;

                        case 9:
                            processor.CreateC(certificate, certStorage, contentTypeOid, tspClient, true);
                            break;

                        case 11:
                            processor.CreateXType1(certificate, certStorage, contentTypeOid, tspClient, tspClient);
                            break;

                        case 12:
                            processor.CreateXType2(certificate, certStorage, contentTypeOid, tspClient, tspClient);
                            break;

                        case 14:
                            processor.CreateXLType1(certificate, certStorage, contentTypeOid, tspClient, tspClient);
                            break;

                        case 15:
                            processor.CreateXLType2(certificate, certStorage, contentTypeOid, tspClient, tspClient);
                            break;

                        case 17:
                            processor.CreateExtendedBES(certificate, certStorage, contentTypeOid);
                            break;

                        case 18:
                            processor.CreateExtendedEPES(certificate, certStorage, contentTypeOid, policyId, IIh.Bj(parameters.epy), parameters.epx, parameters.R, ((gl)parameters).s, parameters.epz, ((gl)parameters).c);
                            break;

                        case 19:
                            processor.CreateExtendedT(certificate, certStorage, contentTypeOid, tspClient);
                            break;

                        case 20:
                            processor.CreateExtendedC(certificate, certStorage, contentTypeOid, tspClient, true);
                            break;

                        case 22:
                            processor.CreateExtendedXType1(certificate, certStorage, contentTypeOid, tspClient, tspClient);
                            break;

                        case 23:
                            processor.CreateExtendedXType2(certificate, certStorage, contentTypeOid, tspClient, tspClient);
                            break;

                        case 26:
                            processor.CreateExtendedXLType1(certificate, certStorage, contentTypeOid, tspClient, tspClient);
                            break;

                        case 27:
                            processor.CreateExtendedXLType2(certificate, certStorage, contentTypeOid, tspClient, tspClient);
                            break;

                        case 28:
                            processor.CreateExtendedA(certificate, certStorage, tspClient, tspClient);
                            break;

                        default:
                            Ol.C(16777217, "Unsupported level");
                            break;
                    }
            }
            finally {
                // The processor flag is cleared before release. dcParameters and handler are still
                // null on the synchronous path.
                this.ReleaseProcessor(processor);
                object item = processor;
                Ol.f(ref item);
                processor = (SBCAdES.TElCAdESSignatureProcessor)item;
                item = dcParameters;
                Ol.f(ref item);
                dcParameters = (SBDCSec.TElDCParameters)item;
                item = handler;
                Ol.f(ref item);
                handler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)item;
            }
        }

        /// <summary>
        /// Applies each of the 19 single-bit options 1 through 262144 independently through
        /// ApplySigningOption. A null signature leaves everything unchanged.
        /// </summary>
        protected void HandleBeforeCMSSign(object sender, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage certStorage) {
            if (signature == null)
                return;
            this.ApplySigningOption(1, signature);
            this.ApplySigningOption(2, signature);
            this.ApplySigningOption(4, signature);
            this.ApplySigningOption(8, signature);
            this.ApplySigningOption(16, signature);
            this.ApplySigningOption(32, signature);
            this.ApplySigningOption(64, signature);
            this.ApplySigningOption(128, signature);
            this.ApplySigningOption(256, signature);
            this.ApplySigningOption(512, signature);
            this.ApplySigningOption(1024, signature);
            this.ApplySigningOption(2048, signature);
            this.ApplySigningOption(4096, signature);
            this.ApplySigningOption(8192, signature);
            this.ApplySigningOption(16384, signature);
            this.ApplySigningOption(32768, signature);
            this.ApplySigningOption(65536, signature);
            this.ApplySigningOption(131072, signature);
            this.ApplySigningOption(262144, signature);
        }

        /// <summary>
        /// When the sender is not a CAdES processor, SignExternally gets null and sends an empty
        /// key ID and empty parameters.
        /// </summary>
        protected void HandleRemoteSign(object sender, byte[] hash, ref byte[] signedHash) {
            SBCAdES.TElCAdESSignatureProcessor processor;
            if (sender is SBCAdES.TElCAdESSignatureProcessor)
                processor = sender as SBCAdES.TElCAdESSignatureProcessor;
            else
                processor = null;
            signedHash = this.SignExternally(processor, hash);
        }

        /// <summary>
        /// The list as text, one entry per line; setting it through q replaces every entry.
        /// </summary>
        public string h() => this.sourceFiles.Text;

        public void q(string value) => this.sourceFiles.Text = value;

        public System.IO.Stream Y() => this.dataStream;

        public void C(System.IO.Stream value) => this.dataStream = value;

        public byte[] l() => this.data;

        /// <summary>
        /// Stored through Ol.Iy instead of keeping the caller's array reference directly.
        /// </summary>
        public void A(byte[] value) => this.data = Ol.Iy(value);

        public string q() => this.dataFileName;

        public void U(string value) => this.dataFileName = value;

        /// <summary>
        /// Named settings read through the am() converter (tQ.Instance). Names not matched here go
        /// to the base class.
        /// </summary>
        protected override string Dk(string name) {
            if (Ol.E(name, "ContentType"))
                return this.am().aX(this.contentType);
            else if (Ol.E(name, "GenerateMetaInfEntry"))
                return this.am().aX(this.generateMetaInfEntry);
            else if (Ol.E(name, "ASiCOptions"))
                return this.am().aX(Ikm.Le(this.asicOptions));
            else if (Ol.E(name, "RefMimeType"))
                return this.am().aX(this.refMimeType);
            else if (Ol.E(name, "RefHashAlgorithm"))
                return this.am().aX(this.refHashAlgorithm);
            else if (Ol.E(name, "XmlRefID"))
                return this.am().aX(this.xmlRefId);
            else if (Ol.E(name, "ManifestHandlingMode"))
                return this.am().aX(this.manifestHandlingMode);
            else if (Ol.E(name, "UseArchivalTimestampV3"))
                return this.am().aX(this.useArchivalTimestampV3);
            else
                return base.Dk(name);
        }

        /// <summary>
        /// Named settings written through am(): aw for the boolean ones, aJ for the rest, and
        /// Ikm.LR for ASiCOptions. They take effect on the next pe() or signing call.
        /// </summary>
        protected override void I(string name, string value) {
            if (Ol.E(name, "ContentType"))
                this.contentType = this.am().aJ(value);
            else if (Ol.E(name, "GenerateMetaInfEntry"))
                this.generateMetaInfEntry = this.am().aw(value);
            else if (Ol.E(name, "ASiCOptions"))
                this.asicOptions = Ikm.LR(this.am().aJ(value));
            else if (Ol.E(name, "RefMimeType"))
                this.refMimeType = this.am().aJ(value);
            else if (Ol.E(name, "RefHashAlgorithm"))
                this.refHashAlgorithm = this.am().aJ(value);
            else if (Ol.E(name, "XmlRefID"))
                this.xmlRefId = this.am().aJ(value);
            else if (Ol.E(name, "ManifestHandlingMode"))
                this.manifestHandlingMode = this.am().aJ(value);
            else if (Ol.E(name, "UseArchivalTimestampV3"))
                this.useArchivalTimestampV3 = this.am().aw(value);
            else
                base.I(name, value);
        }

        /// <summary>
        /// ResetState runs after base.aO, so this class's defaults are applied last.
        /// </summary>
        protected override void aO() {
            base.aO();
            this.ResetState();
        }

        /// <summary>
        /// The signature parameters held in epe, viewed as IkD; BP() returns the same object.
        /// </summary>
        public IkD s() => (IkD)(object)this.epe;

        /// <summary>
        /// elv is set only for IkT owners, which makes w and H forward to it. elw supplies the
        /// event-name prefix, and eou false keeps the pO step out of the New paths. asyncState is
        /// nulled before ResetState inspects it.
        /// </summary>
        public IkW(object owner, object parameter) : base(owner, parameter) {
            if (owner is IkT)
                this.elv = (IkT)owner;
            this.elw = "ASiCSigner";
            this.eou = false;
            this.sourceFiles = new SBStringList.TElStringList();
            this.asyncState = null;
            this.ResetState();
        }

        /// <summary>
        /// sourceFiles is passed through Ol.f before base.av() runs.
        /// </summary>
        public override void av() {
            object item = this.sourceFiles;
            Ol.f(ref item);
            this.sourceFiles = (SBStringList.TElStringList)item;
            base.av();
        }

        /// <summary>
        /// Enters edit mode without container input: any of elx, ely or a non-empty elz makes it
        /// report. Once ghi is true, j, E, A(string,int), M(string,int) and f take their Opened
        /// branches, and K and M(string) refuse to run.
        /// </summary>
        public void A() {
            bool inputSupplied;
            if (!SBStrUtils.__Global.StringIsEmpty(this.elx) || this.ely != null || (this.elz != null && this.elz.Length > 0))
                inputSupplied = true;
            else
                inputSupplied = false;
            if (inputSupplied)
                Ol.C(1048578, "Either input filename or input stream should be specified, but not both");
            ((Ikf)this).T(this.ghk);
            this.ghi = true;
        }

        /// <summary>
        /// A timestamp server from pU() is required before either path is taken.
        /// </summary>
        public void A(string signatureId, int timestampType) {
            if (Ol.h(this.pU()))
                Ol.C(1048578, "No timestamp server specified");
            if (this.ghi)
                this.TimestampOpened(signatureId, timestampType);
            else
                this.TimestampNew(signatureId, timestampType);
        }

        /// <summary>
        /// Local signing. E() is the external variant; asynchronous signing only starts through
        /// V().
        /// </summary>
        public void j() {
            if (this.ghi)
                this.SignOpened(false);
            else
                this.SignNew(false, false);
        }

        public void E() {
            if (this.ghi)
                this.SignOpened(true);
            else
                this.SignNew(true, false);
        }

        /// <summary>
        /// First half of asynchronous signing. SignNew(false, true) makes the handlers fill
        /// asyncState, which is then saved as JSON when eoz.BN() is 4 and as XML otherwise, and
        /// returned as UTF-8 text. asyncState is released in the outer finally even on failure, so
        /// every V() call starts a fresh request.
        /// </summary>
        public string V() {
            string result = null;
            System.IO.MemoryStream stream;
            try {
                try {
                    this.SignNew(false, true);
                    stream = new System.IO.MemoryStream();
                    try {
                        if (this.eoz.BN() == 4)
                            this.asyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                        else
                            this.asyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                        result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
                    }
                    finally {
                        object item;
                        item = stream;
                        Ol.f(ref item);
                        stream = (System.IO.MemoryStream)item;
                    }
                }
                finally {
                    object item;
                    item = this.asyncState;
                    Ol.f(ref item);
                    this.asyncState = (SBDC.TElDCAsyncState)item;
                }
            }
            catch (Os) {
                throw;
            }
            catch (System.Exception ex) {
                // Non-Os exceptions go to yW.i with "Failed to sign data"; result stays null
                // unless the stream read completed.
                yW.i(ex, "Failed to sign data");
            }
            return result;
        }

        /// <summary>
        /// Completes an asynchronous signature from the service reply, working on the last ASiC
        /// signature of the container that pe() and B produce. The reply is parsed with the same
        /// document ID and JSON/XML choice as V(). parameters.p is reset first and, for XAdES, ends
        /// up holding a copy of the final signature value.
        /// </summary>
        public void K(string asyncReply) {
            var parameters = (IkD)(object)this.epe;
            ((gl)parameters).p = Ol.V();
            parameters.eR();
            if (this.ghi)
                Ol.j("Method not supported in edit mode");
            try {
                SBDC.TElDCAsyncState state = IIa.O(asyncReply, this.eoz.BD(), this.eoz.BN() == 4);
                SBASiCContainer.TElASiCContainer container = this.pe();
                try {
                    this.B(container);
                    if (container.ASiCSignatureCount <= 0)
                        Ol.j("No signature found to complete the asynchronous signing");
                    SBASiCContainer.TElASiCSignature signature = container.get_ASiCSignatures(container.ASiCSignatureCount - 1);
                    if (signature is SBASiCContainer.TElASiCCAdESSignature) {
                        // Accepted CAdES levels match the asynchronous Create calls in
                        // HandleExternalCAdESSign: 2, 6, 7, 17 and 18.
                        if (parameters.fdj != 6 && parameters.fdj != 7 && parameters.fdj != 17 && parameters.fdj != 18 && parameters.fdj != 2)
                            Ol.C(28311567, "Unsupported signature level");
                        SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
                        // The last entry is the one the asynchronous request produced.
                        SBCMS.TElCMSSignature cmsSignature = cadesSignature[cadesSignature.SignatureEntryCount - 1].Signature;
                        this.M(0, this.elw + ".BeforeCompleteSign.CMSSignature", cmsSignature);
                        cmsSignature.CompleteAsyncSign(state);
                        this.M(0, this.elw + ".AfterCompleteSign.CMSSignature", cmsSignature);
                        cadesSignature.UpdateSignature();
                    }
                    else if (signature is SBASiCContainer.TElASiCXAdESSignature) {
                        // XAdES completion refuses levels 5, 16 and 28.
                        if (parameters.fdj == 5 || parameters.fdj == 16 || parameters.fdj == 28)
                            Ol.C(28311567, "Unsupported signature level");
                        SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
                        SBX509.TElX509Certificate signingCertificate = null;
                        SBXMLSec.TElXMLKeyInfoX509Data keyData = null;
                        // A fresh signer pair is configured the same way as in
                        // HandlePrepareXAdESSignature (s(true), f, h with BP().D) so the completed
                        // signature matches the prepared one.
                        var signer = new SBXMLSig.TElXMLSigner((System.ComponentModel.Component)null);
                        var xadesSigner = new SBXMLAdESIntf.TElXAdESSigner((System.ComponentModel.Component)null);
                        try {
                            signer.XAdESProcessor = xadesSigner;
                            this.s(true);
                            ((gW)this).f();
                            this.h(xadesSigner, ((gl)this.BP()).D);
                            // When the reply carries the signing certificate, KeyInfo holds only
                            // that certificate, without a key value.
                            signingCertificate = SBXMLUtils.__Global.ExtractSigningCertificateFromAsyncState(state);
                            if (signingCertificate != null) {
                                keyData = new SBXMLSec.TElXMLKeyInfoX509Data(false);
                                keyData.IncludeKeyValue = false;
                                keyData.Certificate = signingCertificate;
                                signer.KeyData = keyData;
                            }

                            this.M(0, this.elw + ".BeforeCompleteAsyncSign.XMLSigner", signer);
                            signer.CompleteAsyncSign(xadesSignature.XMLDocument, state);
                            ((gl)parameters).p = SBBufferUtils.__Global.CloneArray(signer.Signature.SignatureValue.Value);
                        }
                        finally
                        {
                            object item;
                            item = xadesSigner;
                            Ol.f(ref item);
                            xadesSigner = (SBXMLAdESIntf.TElXAdESSigner)item;
                            item = signer;
                            Ol.f(ref item);
                            signer = (SBXMLSig.TElXMLSigner)item;
                            item = keyData;
                            Ol.f(ref item);
                            keyData = (SBXMLSec.TElXMLKeyInfoX509Data)item;
                            item = signingCertificate;
                            Ol.f(ref item);
                            signingCertificate = (SBX509.TElX509Certificate)item;
                        }

                        // UpdateSignature writes the completed XML back into the container's
                        // signature before P saves it.
                        xadesSignature.UpdateSignature();
                    }
                    else
                        Ol.j("No signature found to complete the asynchronous signing");
                    this.P(container, false);
                    container.Close();
                }
                finally
                {
                    // U() runs and both state and container are released whether completion
                    // succeeded or not.
                    this.U();
                    object item;
                    item = state;
                    Ol.f(ref item);
                    state = (SBDC.TElDCAsyncState)item;
                    item = container;
                    Ol.f(ref item);
                    container = (SBASiCContainer.TElASiCContainer)item;
                }
            }
            catch (Os) {
                throw;
            }
            catch (System.Exception ex) {
                yW.i(ex, "Failed to sign data");
            }
        }

        /// <summary>
        /// Returns the additional data carried in an asynchronous reply as UTF-8 text without
        /// touching any container; it is refused in edit mode.
        /// </summary>
        public string M(string asyncReply) {
            if (this.ghi)
                Ol.j("Method not supported in edit mode");
            SBDC.TElDCAsyncState state = IIa.O(asyncReply, this.eoz.BD(), this.eoz.BN() == 4);
            try {
                this.M(0, this.elw + ".BeforeExtractAsyncData.AsyncState", state);
                byte[] additionalData = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
                return SBStrUtils.__Global.UTF8ToStr(additionalData);
            }
            finally {
                object item = state;
                Ol.f(ref item);
                state = (SBDC.TElDCAsyncState)item;
            }
        }

        /// <summary>
        /// Upgrade entry point, routed by ghi like signing.
        /// </summary>
        public void M(string signatureId, int level) {
            if (this.ghi)
                this.UpgradeOpened(signatureId, level);
            else
                this.UpgradeNew(signatureId, level);
        }

        /// <summary>
        /// Adds the current sources to the opened container, then clears sourceFiles, dataStream,
        /// data and dataFileName so a later call or SignOpened does not add the same files twice.
        /// </summary>
        public void f() {
            if (!this.ghi)
                Ol.C(1048579, "The document is not opened");
            bool containerSupplied;
            if (!SBStrUtils.__Global.StringIsEmpty(this.elx) || this.ely != null || (this.elz != null && this.elz.Length > 0))
                containerSupplied = true;
            else
                containerSupplied = false;
            SBStringList.TElStringList files = this.CollectSourceFiles(containerSupplied);
            try {
                try {
                    this.AddSourceFiles(files);
                }
                catch (Os) {
                    throw;
                }
                catch (System.Exception ex) {
                    yW.Ot(ex);
                }

                this.sourceFiles.Clear();
                this.dataStream = null;
                this.data = Ol.V();
                this.dataFileName = "";
            }
            finally
            {
                object item = files;
                Ol.f(ref item);
                files = (SBStringList.TElStringList)item;
            }
        }

        public IkD BP() {
            return this.s();
        }

        /// <summary>
        /// Returns the shared converter used by Dk and I.
        /// </summary>
        public override Of.BM am() => IkW.tQ.Instance;

        /// <summary>
        /// Sets the bit when ghc has it and clears it when ghd has it; ghc wins when both do. For
        /// example, option 4 with ghc 6 and ghd 4 ORs in 4, and with neither set the signature's
        /// bit is left untouched.
        /// </summary>
        private void ApplySigningOption(int option, SBCMS.TElCMSSignature signature) {
            if ((this.BP().ghc & option) == option)
                signature.SigningOptions = signature.SigningOptions | option;
            else if ((this.BP().ghd & option) == option)
                signature.SigningOptions = signature.SigningOptions & ~option;
        }

        /// <summary>
        /// Timestamps the signature that epb maps signatureId to. Every entry of every container
        /// signature takes one position, and each timestamp object counts as one position. For
        /// example, index 2 in [CAdES with 2 entries, XAdES with 1] counts 2 to 1 to 0 across the
        /// CAdES entries and reaches -1 on the XAdES entry.
        /// </summary>
        private void TimestampSignature(string signatureId, int timestampType) {
            int signatureIndex = this.epb.q(gs.j(signatureId));
            if (signatureIndex < 0)
                gs.A();
            // The index must also fall inside epb's count.
            if (signatureIndex < 0 || signatureIndex >= this.epb.Count)
                Ol.j("Index out of bounds");
            var done = false;
            try {
                int remaining = signatureIndex;
                int last = this.ghe.ASiCSignatureCount - 1;
                int index = 0;
                if (index <= last) {
                    last++;
                    do {
                        SBASiCContainer.TElASiCSignature signature = this.ghe.get_ASiCSignatures(index);
                        if (signature is SBASiCContainer.TElASiCCAdESSignature) {
                            SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
                            int lastEntry = cadesSignature.SignatureEntryCount - 1;
                            int entryIndex = 0;
                            if (entryIndex <= lastEntry) {
                                lastEntry++;
                                do {
                                    remaining--;
                                    if (remaining < 0) {
                                        // The per-signature parameters replace epf for the
                                        // duration of the work, and the finally block restores epe
                                        // so later calls see the defaults.
                                        IkD parameters = this.uu().P(signatureIndex);
                                        this.epf = parameters;
                                        try {
                                            SBCMS.TElCMSSignature cmsSignature = cadesSignature[entryIndex].Signature;
                                            SBTSPClient.TElCustomTSPClient tspClient = ((IIO)this).h();
                                            int result = 0;
                                            // Types 3 and 5 add signature and content timestamps;
                                            // 4, 6, 7, 8 and 9 add ESC, certificates-and-CRLs, and
                                            // archive versions 1 to 3 respectively.
                                            switch (timestampType) {
                                                case 3:
                                                    result = cmsSignature.AddTimestamp(tspClient);
                                                    break;

                                                case 5:
                                                    result = cmsSignature.AddContentTimestamp(tspClient);
                                                    break;

                                                case 4:
                                                    result = cmsSignature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtESC);
                                                    break;

                                                case 6:
                                                    result = cmsSignature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtCertsAndCRLs);
                                                    break;

                                                case 7:
                                                    result = cmsSignature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive);
                                                    break;

                                                case 8:
                                                    result = cmsSignature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive2);
                                                    break;

                                                case 9:
                                                    result = cmsSignature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive3);
                                                    break;

                                                default:
                                                    Ol.C(1048578, "Invalid timestamp type");
                                                    break;
                                            }
                                            // A nonzero result reports code 28311555 with the
                                            // result formatted through Ol.IN(result, 5).
                                            if (result != 0)
                                                Ol.O(28311555, "Timestamping failed: 0x{0}", new object[]{Ol.IN(result, 5)});
                                            cadesSignature.UpdateSignature();
                                        }
                                        finally {
                                            this.epf = this.epe;
                                        }

                                        done = true;
                                        break;
                                    }
                                    entryIndex++;
                                } while (entryIndex != lastEntry);
                            }
                        }
                        else if (signature is SBASiCContainer.TElASiCXAdESSignature) {
                            SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
                            int lastEntry = xadesSignature.SignatureEntryCount - 1;
                            int entryIndex = 0;
                            if (entryIndex <= lastEntry) {
                                lastEntry++;
                                do {
                                    remaining--;
                                    if (remaining < 0) {
                                        IkD parameters = this.uu().P(signatureIndex);
                                        // The per-signature parameters must pass gs.f on m before
                                        // a XAdES entry is timestamped.
                                        if (!gs.f(parameters.m))
                                            Ol.C(1048579, "The signature is not a XAdES signature");
                                        this.epf = parameters;
                                        try {
                                            this.f((SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor);
                                            this.k((SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor, (IIm)parameters, timestampType);
                                            xadesSignature.UpdateSignature();
                                        }
                                        finally {
                                            this.epf = this.epe;
                                        }

                                        done = true;
                                        break;
                                    }
                                    entryIndex++;
                                } while (entryIndex != lastEntry);
                            }
                        }
                        else if (signature is SBASiCContainer.TElASiCTimestamp) {
                            // A timestamp occupies a position but cannot itself be timestamped.
                            remaining--;
                            if (remaining < 0)
                                Ol.j("Timestamping failed");
                        }

                        // The inner break leaves only the entry loop; this leaves the signature
                        // loop.
                        if (done)
                            break;
                        index++;
                    } while (index != last);
                }
            }
            catch (Os) {
                throw;
            }
            catch (System.Exception ex) {
                yW.i(ex, "Timestamping failed");
            }
            // An index past all entries, or a loop with no signatures, ends here.
            if (!done)
                Ol.j("Index out of bounds");
        }

        /// <summary>
        /// Same container pass as SignNew, with pI in place of T and a timestamp in place of source
        /// files and signing.
        /// </summary>
        private void TimestampNew(string signatureId, int timestampType) {
            var succeeded = false;
            try {
                ((Ikf)this).pI();
                try {
                    this.py();
                    this.pk();
                    if (this.eou && this.epb.Count > 0)
                        this.pO();
                    this.pz();
                    this.TimestampSignature(signatureId, timestampType);
                    this.P(this.ghe, false);
                    succeeded = true;
                }
                catch (Os) {
                    throw;
                }
                catch (System.Exception ex) {
                    yW.Ot(ex);
                }
            }
            finally {
                this.U();
                ((Ikf)this).U(succeeded);
            }
        }

        /// <summary>
        /// Works on the opened container without writing it, and is refused after SignOpened in the
        /// same session.
        /// </summary>
        private void TimestampOpened(string signatureId, int timestampType) {
            if (!this.ghi)
                Ol.C(1048579, "The document is not opened");
            if (this.signedInSession)
                Ol.C(16777223, "The document has already been signed once during this session");
            try {
                this.TimestampSignature(signatureId, timestampType);
            }
            catch (Os) {
                throw;
            }
            catch (System.Exception ex) {
                yW.Ot(ex);
            }
        }

        /// <summary>
        /// Raises one signature to a higher level, located the same way as in TimestampSignature.
        /// The low byte is the target level. XAdES also receives bits 256, 512 and 1024: for
        /// example 773 gives level 5, and 5 | (773 &amp; 1792) = 5 | 768 = 773 is passed on.
        /// </summary>
        private void UpgradeSignature(string signatureId, int upgradeLevel) {
            int signatureIndex = this.epb.q(gs.j(signatureId));
            if (signatureIndex < 0)
                gs.A();
            if (signatureIndex < 0 || signatureIndex >= this.epb.Count)
                Ol.j("Index out of bounds");
            int level = upgradeLevel & 255;
            var done = false;
            try {
                int remaining = signatureIndex;
                int last = this.ghe.ASiCSignatureCount - 1;
                int index = 0;
                if (index <= last) {
                    last++;
                    do {
                        SBASiCContainer.TElASiCSignature signature = this.ghe.get_ASiCSignatures(index);
                        if (signature is SBASiCContainer.TElASiCCAdESSignature) {
                            SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
                            int lastEntry = cadesSignature.SignatureEntryCount - 1;
                            int entryIndex = 0;
                            if (entryIndex <= lastEntry) {
                                lastEntry++;
                                do {
                                    remaining--;
                                    if (remaining < 0) {
                                        IkD parameters = this.uu().P(signatureIndex);
                                        this.epf = parameters;
                                        try {
                                            SBCMS.TElCMSSignature cmsSignature = cadesSignature[entryIndex].Signature;
                                            // For levels that carry validation data, and only when
                                            // q_ is nonzero, the container validates the signature
                                            // first; any exception is ignored so the upgrade still
                                            // runs.
                                            if (parameters.q_ != 0 && (level == 9 || level == 20 || level == 11 || level == 12 || level == 14 || level == 15 || level == 22 || level == 23 || level == 26 || level == 27 || level == 4 || level == 5 || level == 28)) {

                                                try
                                                {
                                                    this.ghe.Validate((SBASiCContainer.TElASiCSignature)(cadesSignature));
                                                }
                                                catch (System.Exception)
                                                {
                                                }
                                            }
                                            // Depending on the Ol.h test of pU(), a timestamp
                                            // client is built or left null.
                                            SBTSPClient.TElCustomTSPClient tspClient;
                                            if (!Ol.h(this.pU()))
                                                tspClient = ((IIO)this).h();
                                            else
                                                tspClient = null;
                                            var processor = new SBCAdES.TElCAdESSignatureProcessor(cmsSignature);
                                            try {
                                                this.ConfigureProcessor(processor, false);
                                                SBTSPClient.TElCustomTSPClient signatureTspClient;
                                                // A signature for which IsT() is true gets no second
                                                // signature timestamp; tspClient is still used for
                                                // the later archival or X-type stamps.
                                                if (processor.IsT())
                                                    signatureTspClient = null;
                                                else
                                                    signatureTspClient = tspClient;
                                                switch (level) {
                                                    case 3:
                                                    case 8:
                                                    case 19:
                                                        processor.UpgradeToT(tspClient);
                                                        break;

                                                    case 4:
                                                        processor.UpgradeToBaselineLT(signatureTspClient);
                                                        break;

                                                    case 5:
                                                        processor.UpgradeToBaselineLTA(signatureTspClient, tspClient);
                                                        break;

                                                    case 9:
                                                    case 20:
                                                        processor.UpgradeToC(signatureTspClient, true);
                                                        break;

                                                    case 11:
                                                    case 22:
                                                        processor.UpgradeToXType1(signatureTspClient, tspClient);
                                                        break;

                                                    case 12:
                                                    case 23:
                                                        processor.UpgradeToXType2(signatureTspClient, tspClient);
                                                        break;

                                                    case 14:
                                                    case 26:
                                                        processor.UpgradeToXLType1(signatureTspClient, tspClient);
                                                        break;

                                                    case 15:
                                                    case 27:
                                                        processor.UpgradeToXLType2(signatureTspClient, tspClient);
                                                        break;

                                                    case 28:
                                                        processor.UpgradeToExtendedA(signatureTspClient, tspClient);
                                                        break;

                                                    default:
                                                        Ol.C(1048577, "Unsupported signature level");
                                                        break;
                                                }

                                                // Results from the processor's last validation are
                                                // copied into the signature's parameters.
                                                parameters.epo = cmsSignature.LastValidatorLog;
                                                parameters.I = IIh.h(cmsSignature.LastValidatorValidity);
                                                parameters.Q = IIh.l(cmsSignature.LastValidatorReason);
                                            }
                                            finally
                                            {
                                                this.ReleaseProcessor(processor);
                                                object item;
                                                item = processor;
                                                Ol.f(ref item);
                                                processor = (SBCAdES.TElCAdESSignatureProcessor)item;
                                            }
                                            cadesSignature.UpdateSignature();
                                        }
                                        finally {
                                            this.epf = this.epe;
                                        }

                                        done = true;
                                        break;
                                    }
                                    entryIndex++;
                                } while (entryIndex != lastEntry);
                            }
                        }
                        else if (signature is SBASiCContainer.TElASiCXAdESSignature) {
                            SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
                            int lastEntry = xadesSignature.SignatureEntryCount - 1;
                            int entryIndex = 0;
                            if (entryIndex <= lastEntry) {
                                lastEntry++;
                                do {
                                    remaining--;
                                    if (remaining < 0) {
                                        IkD parameters = this.uu().P(signatureIndex);
                                        if (!gs.f(parameters.m))
                                            Ol.C(1048579, "The signature is not a XAdES signature");
                                        this.epf = parameters;
                                        try {
                                            this.f((SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor);
                                            ((gW)this).f();
                                            try {
                                                // U() in the finally undoes whatever the preceding
                                                // f() call on gW set up.
                                                this.E((SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor, (IIm)parameters, level | upgradeLevel & 1792);
                                            }
                                            finally {
                                                this.U();
                                            }
                                            xadesSignature.UpdateSignature();
                                        }
                                        finally {
                                            this.epf = this.epe;
                                        }

                                        done = true;
                                        break;
                                    }
                                    entryIndex++;
                                } while (entryIndex != lastEntry);
                            }
                        }
                        else if (signature is SBASiCContainer.TElASiCTimestamp) {
                            remaining--;
                            if (remaining < 0)
                                Ol.j("Operation failed");
                        }

                        if (done)
                            break;
                        index++;
                    } while (index != last);
                }
            }
            catch (Os) {
                throw;
            }
            catch (System.Exception ex) {
                yW.i(ex, "Operation failed");
            }
            if (!done)
                Ol.j("Index out of bounds");
        }

        /// <summary>
        /// Same container pass as TimestampNew, running an upgrade instead.
        /// </summary>
        private void UpgradeNew(string signatureId, int level) {
            var succeeded = false;
            try {
                ((Ikf)this).pI();
                try {
                    this.py();
                    this.pk();
                    if (this.eou && this.epb.Count > 0)
                        this.pO();
                    this.pz();
                    this.UpgradeSignature(signatureId, level);
                    this.P(this.ghe, false);
                    succeeded = true;
                }
                catch (Os) {
                    throw;
                }
                catch (System.Exception ex) {
                    yW.Ot(ex);
                }
            }
            finally {
                this.U();
                ((Ikf)this).U(succeeded);
            }
        }

        /// <summary>
        /// Upgrades inside the opened container, and is refused after SignOpened in the same
        /// session.
        /// </summary>
        private void UpgradeOpened(string signatureId, int level) {
            if (!this.ghi)
                Ol.C(1048579, "The document is not opened");
            if (this.signedInSession)
                Ol.C(16777223, "The document has already been signed once during this session");
            try {
                this.UpgradeSignature(signatureId, level);
            }
            catch (Os) {
                throw;
            }
            catch (System.Exception ex) {
                yW.Ot(ex);
            }
        }

        /// <summary>
        /// Factory for IkW. The static constructor creates Instance, which am() returns, and y
        /// builds a new IkW from an owner and a parameter.
        /// </summary>
        public class tQ : Ikf.tK {
            internal static readonly IkW.tQ Instance;

            public tQ() {
            }

            public override Type az() => typeof(IkW);

            static tQ() => Instance = new IkW.tQ();

            public override object y(object owner, object parameter) => new IkW(owner, parameter);
        }
    }
}
