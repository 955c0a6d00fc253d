using System;
namespace sbx220k
{

    using SBASiCContainer = @SBASiCContainer;

    using SBCAdES = @SBCAdES    ;

    using SBCMS = @SBCMS;

    using SBCertValidator = @SBCertValidator    ;

    using SBCustomCertStorage = @SBCustomCertStorage;

    using SBCustomFSAdapter = @SBCustomFSAdapter    ;

    using SBDC = @SBDC        ;

    using SBDCSec = @SBDCSec;

    using SBMessages = @SBMessages;

    using SBStringList = @SBStringList        ;

    using SBTSPClient = @SBTSPClient    ;

    using SBX509 = @SBX509      ;

    using SBXMLAdESIntf = @SBXMLAdESIntf        ;

    using SBXMLCore = @SBXMLCore  ;

    using SBXMLSec = @SBXMLSec  ;

    using SBXMLSig = @SBXMLSig  ;

    using SBDiskFSAdapter = @SBDiskFSAdapter;

    /// <summary>
    /// The ASiCSigner component allows you to create digital signatures for ASiC containers.
    /// </summary>
    /// <remarks>
    /// <para>CAdES, XAdES and timestamp signatures can be created, existing signatures can be upgraded or timestamped,
    /// and the signing can be delegated to an external or asynchronous signer.</para>
    /// </remarks>
    [II("ASiCSigner", 8193, "")]
    public class bVR : bVq
    {
        /// <summary>
        /// Assigned only in the constructor. Every forwarding override below tests it for null
        /// first. SignXMLExternally and SignCAdESExternally return jV.A() at once when it is null,
        /// so they never raise FireExternalSign without an IASiCSignerEvents owner.
        /// </summary>
        protected IASiCSignerEvents owner;

        /// <summary>
        /// CollectInputFiles splits a wildcard pattern into directory and mask with its
        /// PathSeparator, and calls its EnumDirectoryEntries to list the matches. Plain paths are
        /// checked with System.IO.File.Exists instead of through it.
        /// </summary>
        protected SBDiskFSAdapter.TElDiskFileSystemAdapter fileSystemAdapter;

        /// <summary>Stores the paths to the files to be signed, or wildcards.</summary>
        protected SBStringList.TElStringList inputFiles;

        /// <summary>Stream for the data to be signed, or NULL if the data is not streamed.</summary>
        protected System.IO.Stream inputStream;

        /// <summary>Stores the data that should be included into the container.</summary>
        protected byte[] inputData;

        /// <summary>The name under which the data or the stream is stored in the container.</summary>
        protected string dataFileName;

        /// <summary>The certificate and the private key for the signer.</summary>
        protected ZR signingCertificate;

        /// <summary>The chain of the certificates.</summary>
        protected ZL certificateChain;

        /// <summary>
        /// The value M() returns. It starts equal to certificateChain. ow either copies a new chain
        /// into certificateChain and points this field back at it, or clears certificateChain and
        /// sets this field to null. AddSignature and PrepareXAdESSignature read certificateChain
        /// directly, not this field.
        /// </summary>
        protected ZL assignedChain;

        /// <summary>The certificates that are included into the resulting message.</summary>
        protected SBCustomCertStorage.TElMemoryCertStorage certStorage;

        /// <summary>
        /// One-shot guard for the opened-container mode. SignOpened, UpgradeOpened and
        /// TimestampOpened test it first and set it once their work returns. TT() sets it back to
        /// false each time a container is built, which starts a new session.
        /// </summary>
        protected bool signedInSession;

        /// <summary>
        /// True between SetupProcessor and FinishProcessor. While it is set, the validator
        /// callbacks Dx and m hand each validator to signingHelper instead of the base class. Chain
        /// checks made by a CAdES processor are therefore prepared by signingHelper and leave their
        /// log and result on it.
        /// </summary>
        protected bool processingCAdES;

        /// <summary>
        /// Dotted OID string for the CMS content type, set and read under the name ContentType.
        /// ExternalCAdESSign turns it into OID bytes with StrToOID, or passes an empty array when
        /// the string is empty, as it is after the constructor.
        /// </summary>
        protected string contentType;

        /// <summary>
        /// Hash used for manifest references, set under RefHashAlgorithm. AddSignature converts it
        /// with Zm.oX when the jV.V test on it is false. In the other branch the manifest reuses
        /// the hash chosen for the signature from ji().fli.
        /// </summary>
        protected string refHashAlgorithm;

        /// <summary>
        /// MIME type passed with every entry to manifest.AddReference in AddSignature, for all
        /// three signature kinds; set under RefMimeType.
        /// </summary>
        protected string refMimeType;

        /// <summary>
        /// Set under XmlRefID. When non-empty, PrepareXAdESSignature writes it as the ID of every
        /// reference of the XML signer, not only the first: with three references and XmlRefID set
        /// to r1, all three get ID r1.
        /// </summary>
        protected string xmlRefId;

        /// <summary>
        /// Copied onto each container in TT() before any entry is added; true after the constructor
        /// and exposed as GenerateMetaInfEntry.
        /// </summary>
        protected bool generateMetaInfEntry;

        /// <summary>
        /// Copied to the container's ASiCOptions in TT(). aF and m convert it to and from its
        /// string form with bVS.V and bVS.h; the constructor sets it to 0.
        /// </summary>
        protected int asicOptions;

        protected bool spareFlag;

        /// <summary>
        /// Helper owned by this object. It supplies the TSP client and address, the policy fields,
        /// the chain validation flags and the XAdES configuration. The constructor routes its
        /// events, and those of its p() object, back into this class. Every operation ends with
        /// signingHelper.oo(), either in a finally block or in TR().
        /// </summary>
        protected bLI signingHelper;

        /// <summary>
        /// Settings for external and async signing, returned by t() and jo(). The code tests its
        /// I() result to pick the signing method, and 0 and 1 are the only values accepted
        /// anywhere. It compares r() with 3 and 4 to choose how requests and replies are wrapped
        /// and whether async states are JSON. It reads k(), q(), X(), g() and eei when building
        /// remote or DC parameters.
        /// </summary>
        protected ZG externalSigner;

        /// <summary>
        /// The settings object that f() and ji() return. The code treats ji().fkz as the signature
        /// kind: AddSignature adds CAdES for 1, XAdES for 2 and a timestamp for 3. ji().fln is the
        /// level, ji().fli the hash algorithm name, and ji().flq and ji().flr are the bit masks of
        /// CMS options to force on and force off.
        /// </summary>
        protected bkm signingSettings;

        /// <summary>Holds the asynchronous state in case when this component is used for async signing.</summary>
        protected SBDC.TElDCAsyncState asyncState;

        /// <summary>
        /// Set by SignNew from its async argument and cleared by SignOpened. ExternalCAdESSign
        /// checks it to choose the Create*Async calls, whose results are kept in asyncState for
        /// jK().
        /// </summary>
        protected bool asyncSigning;

        /// <summary>True if the signature is produced by an external signer.</summary>
        protected bool externalSigning;

        /// <summary>
        /// Builds the container through the base class and prepares it for signing. It copies the
        /// META-INF and option settings and hooks the two signing events, so XAdES preparation and
        /// CAdES creation run in this class. Emptying certStorage keeps certificates from an
        /// earlier signature out of the next one. Clearing signedInSession lets the opened mode
        /// accept a new operation. oB() also builds its container here, so completing an async
        /// signature gets the same wiring.
        /// </summary>
        protected override SBASiCContainer.TElASiCContainer TT()
        {
            SBASiCContainer.TElASiCContainer container = base.TT();
            container.GenerateMetaInfEntry = generateMetaInfEntry;
            container.ASiCOptions = asicOptions;
            // The handlers are attached to this new container object only, so a container that did
            // not come from TT() would not reach PrepareXAdESSignature or ExternalCAdESSign.
            container.OnPrepareXAdESSignature += new SBASiCContainer.TSBASiCXAdESPrepareSignatureEvent(PrepareXAdESSignature);
            container.OnExternalCAdESSign += new SBASiCContainer.TSBASiCCAdESExternalSignEvent(ExternalCAdESSign);
            ((Zu)signingHelper).d();
            ((Zu)signingHelper).n();
            certStorage.Clear();
            signedInSession = false;
            return container;
        }

        /// <summary>
        /// Same cleanup as the finally blocks of SignNew, UpgradeNew and TimestampNew: it empties
        /// certStorage, which AddSignature refills from certificateChain, and calls
        /// signingHelper.oo().
        /// </summary>
        protected override void TR()
        {
            certStorage.Clear();
            signingHelper.oo();
        }

        /// <summary>
        /// Gives a CAdES processor the validation settings, the trusted certificates and this
        /// class's event handlers, and marks processingCAdES. Callers must pair it with
        /// FinishProcessor in a finally block, as UpgradeSignature and ExternalCAdESSign do.
        /// Otherwise processingCAdES stays true and later validator callbacks keep going to
        /// signingHelper. With remote set to true, the signature value request is also routed to
        /// CAdESRemoteSign.
        /// </summary>
        protected void SetupProcessor(SBCAdES.TElCAdESSignatureProcessor processor, bool remote)
        {
            processor.PerformRevocationCheck = Rw() != 0;
            processor.ForceCompleteChainValidation = signingHelper.dO();
            processor.IgnoreChainValidationErrors = signingHelper.dn();
            processor.OfflineMode = signingHelper.dK();
            processor.GracePeriod = signingHelper.dY();
            // Bit 128 of the option masks decides ForceSigningCertificateV2; aF and m expose the
            // same bit as CmsOptForceSigningCertificateV2Usage. flq is checked first, so it wins
            // when both masks have the bit. When neither has it, the processor keeps its own
            // default. Example: flq = 0 and flr = 128 give false.
            if ((ji().flq & 128) == 128)
                processor.ForceSigningCertificateV2 = true;
            else if ((ji().flr & 128) == 128)
                processor.ForceSigningCertificateV2 = false;
            ((Zu)signingHelper).d();
            ((Zu)signingHelper).n();
            processor.TrustedCertificates = ((Zu)signingHelper).O();
            processor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(f);
            processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(d);
            // OnBeforeSign runs ApplySigningOptions on the CMS signature, so every bit in flq and
            // flr reaches each signature the processor makes, not only the one set above.
            processor.OnBeforeSign += new SBCAdES.TSBCAdESBeforeSignEvent(ApplySigningOptions);
            if (remote)
            {
                // jo() returns externalSigner. An I() value of 1 selects a CMS remote signature
                // and 0 a PKCS#1 one; any other value reaches the 'Unsupported async sign method'
                // call. PrepareXAdESSignature accepts only 0 for XAdES.
                if (jo().I() == 1)
                    processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
                else if (jo().I() == 0)
                    processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                else
                    sbx220k.jV.n(1048578, "Unsupported async sign method");
                // SignCAdESExternally reads this flag back from the processor to build its
                // InputIsHash parameter: true gives InputIsHash=0 and false gives InputIsHash=1.
                processor.RemoteSigningParams.ExternalHashCalculation = externalSigner.k();
                processor.OnRemoteSign += new SBCAdES.TSBCAdESRemoteSignEvent(CAdESRemoteSign);
                processor.RemoteSigningMode = true;
            }

            // Set last, after all handlers are attached; FinishProcessor is the only place that
            // clears it.
            processingCAdES = true;
        }

        /// <summary>
        /// Ignores its argument and only clears processingCAdES, which sends Dx and m back to the
        /// base-class behaviour.
        /// </summary>
        protected void FinishProcessor(SBCAdES.TElCAdESSignatureProcessor processor) => processingCAdES = false;

        /// <summary>Collects the input files set in the Data and InputFiles properties.</summary>
        protected SBStringList.TElStringList CollectInputFiles(bool allowEmpty)
        {
            // Produces the list AddInputFiles consumes. Wildcard patterns are expanded to matching
            // entries, other paths must exist, and a trailing empty string marks that the stream
            // or byte data goes in under dataFileName. allowEmpty lets the result be empty. The
            // caller owns the returned list and passes it to jV.p in a finally block. On each
            // error branch here, the partial list goes to jV.p before the error call.
            bool noInput;
            
            // noInput is true only when empties are not allowed, inputFiles is empty, and
            // inputData is null or empty. With no inputStream either, the 'No source data files'
            // call follows. Example: allowEmpty false, no files, inputData null and inputStream
            // null lead there. With allowEmpty true, neither this check nor the final one applies.
            if ((allowEmpty ? false : inputFiles.Count == 0) && ((inputData == null) || (inputData.Length == 0)))
                noInput = true;
            else
                noInput = false;
            if ((noInput) && (inputStream == null))
                sbx220k.jV.n(1048578, "No source data files");
            SBStringList.TElStringList files = new SBStringList.TElStringList();
            int lastFile = inputFiles.Count - 1;
            for (int i = 0; i <= lastFile; i++)
            {
                string path = inputFiles[i];
                if (((SBStrUtils.__Global.StringIndexOf(path, '*') >= 0) || (SBStrUtils.__Global.StringIndexOf(path, '?') >= 0)))
                {
                    int separatorPos = SBStrUtils.__Global.StringLastIndexOf(path, fileSystemAdapter.PathSeparator);
                    string directory;
                    string mask;
                    if (separatorPos >= 0)
                    {
                        directory = SBStrUtils.__Global.StringSubstring(path, 0, separatorPos + 1);
                        mask = SBStrUtils.__Global.StringSubstring(path, separatorPos + 1);
                    }
                    else
                    {
                        directory = "";
                        mask = path;
                    }

                    SBCustomFSAdapter.TElVFSEntryInformationList entries = default;
                    try
                    {
                        // A non-zero code from the adapter is passed, together with the directory
                        // message, to jV.n after the partial list has gone to jV.p.
                        int errorCode = fileSystemAdapter.EnumDirectoryEntries(directory, mask, false, out entries);
                        if (errorCode != 0)
                        {
                            object obj = files;
                            sbx220k.jV.p(ref obj);
                            files = (SBStringList.TElStringList)obj;
                            sbx220k.jV.n(errorCode, "Failed to enumerate directory");
                        }
                        int lastEntry = entries.Count - 1;
                        for (int j = 0; j <= lastEntry; j++)
                        {
                            // Only entries whose FileType is 1 are listed, by their FullName;
                            // other kinds of entries in the listing are skipped.
                            if ((int)entries[j].FileType == 1)
                                files.Add(entries[j].FullName);
                        }
                    }
                    finally
                    {
                        // entries goes to jV.p whether or not enumeration succeeded; it keeps its
                        // default value if EnumDirectoryEntries never set it.
                        object obj = entries;
                        sbx220k.jV.p(ref obj);
                        entries = (SBCustomFSAdapter.TElVFSEntryInformationList)obj;
                    }
                }
                else if (System.IO.File.Exists(path))
                    files.Add(path);
                else
                {
                    // A path without wildcards is tested with System.IO.File.Exists, not through
                    // the adapter, and is kept as given when the file exists. Otherwise this
                    // branch hands the partial list to jV.p and makes the 'does not exist' call.
                    object obj = files;
                    sbx220k.jV.p(ref obj);
                    files = (SBStringList.TElStringList)obj;
                    sbx220k.jV.n(16777221, "The input file does not exist");
                }
            }


            // The empty-string marker is added once, only when there is non-empty inputData or an
            // inputStream and dataFileName is non-empty. A stream or data without a name adds
            // nothing, so AddInputFiles never sees it. Example: inputStream set, dataFileName
            // empty, no files and allowEmpty false end at the final 'No source data files' check.
            if (((((inputData != null) ? inputData.Length : 0) > 0 || inputStream != null) && ((dataFileName != null) ? dataFileName.Length : 0) > 0))
                files.Add("");
            // Checked after expansion, so a pattern that matches nothing counts as no input.
            // Example: inputFiles holding *.pdf in a folder without a match, and no data, ends
            // here when allowEmpty is false.
            if (allowEmpty ? false : files.Count == 0)
            {
                object obj = files;
                sbx220k.jV.p(ref obj);
                files = (SBStringList.TElStringList)obj;
                sbx220k.jV.n(1048578, "No source data files");
            }

            return files;
        }

        /// <summary>
        /// Creates a new signature without an opened container. It validates the settings and
        /// paths, collects the inputs, runs the base-class container steps, adds the files and the
        /// signature, and passes the container to t(fls, false). The external and async flags are
        /// stored in fields first because the event handlers reached from AddSignature read them. W
        /// receives true only when every step through t(fls, false) has returned.
        /// </summary>
        protected void SignNew(bool external, bool async)
        {
            externalSigning = external;
            asyncSigning = async;
            bool succeeded = false;
            if (ji().fkz == 0)
                sbx220k.jV.n(1048578, "The signature type is not set");
            // A level is required for every kind except 3, the timestamp kind, whose AddSignature
            // branch uses no level.
            if ((ji().fln == 0) && (ji().fkz != 3))
                sbx220k.jV.n(1048578, "The level is not set");
            int invalidLevel;
            // Two kind and level pairings are refused. Kind 1 may not use level 22. Kind 2 may not
            // use levels 9 to 12, which ExternalCAdESSign maps to the Baseline B, T, LT and LTA
            // creators. Example: kind 2 with level 10 sets invalidLevel to 1.
            if ((ji().fkz == 1) && (ji().fln == 22))
                invalidLevel = 1;
            else if (ji().fkz == 2)
            {
                switch (ji().fln)
                {
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                        invalidLevel = 1;
                        break;
                    default:
                        invalidLevel = 0;
                        break;
                }
            }

            else
                invalidLevel = 0;
            if (invalidLevel != 0)
                sbx220k.jV.n(1048578, "The selected level cannot be used with the signature type");
            // External and async signing work through the CAdES and XAdES signing events, which
            // the timestamp kind 3 never uses, so that combination goes to the jV.n call.
            if ((external || async) && (ji().fkz == 3))
                sbx220k.jV.n(1048578, "The operation is not supported for this signature type");
            // flv and w may not both be set: the ternary is true only when flv is non-empty and w
            // is not null.
            if (SBStrUtils.__Global.StringIsEmpty(flv) ? false : w != null)
                sbx220k.jV.n(1048578, "Either input filename or input stream should be specified, but not both");
            if (SBStrUtils.__Global.StringIsEmpty(flv) ? false : !System.IO.File.Exists(flv))
                sbx220k.jV.n(16777221, "The input file does not exist");
            if (SBStrUtils.__Global.StringIsEmpty(this.C) ? false : flw != null)
                sbx220k.jV.n(1048578, "Either output filename or output stream should be specified, but not both");
            // An existing output file is rejected instead of overwritten, unless it is the input
            // file, which is then updated in place.
            if (SBStrUtils.__Global.StringIsEmpty(this.C) ? false : System.IO.File.Exists(this.C) && !SBStrUtils.__Global.StringEquals(flv, this.C))
                sbx220k.jV.n(16777222, "The output file with this name already exists");
            // A certificate with a private key is demanded only for local CAdES or XAdES signing;
            // external, async and timestamp-only runs skip both checks.
            if ((!externalSigning && !async) && (ji().fkz != 3))
            {
                if (!((signingCertificate != null) ? (signingCertificate.H != null) : false))
                    sbx220k.jV.n(1048578, "Certificate is required");
                if (!signingCertificate.H.PrivateKeyExists)
                    sbx220k.jV.n(1048581, "The certificate does not have an associated private key");
            }

            bool allowEmpty;
            // allowEmpty is true when flv is non-empty, when w is set, or when fly has elements.
            // In those cases the new signature may cover no new input. Example: flv empty, w null
            // and fly empty give false, so CollectInputFiles demands at least one input.
            if (SBStrUtils.__Global.StringIsEmpty(flv) ? w != null : true)
                allowEmpty = true;
            else
                allowEmpty = ((fly != null) ? fly.Length : 0) > 0;
            // Inputs are collected before any container work, so a file that does not exist, or an
            // empty input, is reported before the base-class steps run.
            SBStringList.TElStringList files = CollectInputFiles(allowEmpty);
            try
            {
                try
                {
                    s(files.Count > 1);
                    try
                    {
                        TQ();
                        TU();
                        if (fmk && K.get_Count() > 0)
                            TG();
                        Tx();
                        // Files are added before AddSignature so that its manifest loops find them
                        // in fls.Directory and reference them.
                        AddInputFiles(files);
                        // Only async XAdES needs this extra handler. Async CAdES goes through
                        // ExternalCAdESSign, which checks asyncSigning itself.
                        if (async)
                        {
                            fls.OnExternalXAdESSign += new SBASiCContainer.TSBASiCXAdESExternalSignEvent(ExternalXAdESSign);
                        }

                        AddSignature();
                        d(0, "ASiCSigner.BeforeSign.ASiCContainer", fls);
                        t(fls, false);
                        succeeded = true;
                    }
                    catch (jP)
                    {
                        // Exceptions of type jP propagate unchanged; any other exception goes to
                        // Hf.dK, and succeeded stays false either way.
                        throw ;
                    }
                    catch (System.Exception ex)
                    {
                        Hf.dK(ex);
                    }
                    
                }
                finally
                {
                    // Runs on success and on failure alike, so certStorage does not carry
                    // certificates from a failed attempt into the next call.
                    certStorage.Clear();
                    signingHelper.oo();
                    W(succeeded);
                }
            }
            finally
            {
                // The list from CollectInputFiles goes to jV.p last, after the container work and
                // the cleanup above.
                object obj = files;
                sbx220k.jV.p(ref obj);
                files = (SBStringList.TElStringList)obj;
            }

        }

        /// <param name="external">Set this parameter to True if the signature is produced by an external signer.</param>
        protected void SignOpened(bool external)
        {
            // Adds a signature to the container opened by Z(). It makes the same kind, level and
            // certificate checks as SignNew, but it has no path checks, no base-class load or save
            // step, and no async mode. After AddSignature returns, signedInSession blocks a second
            // signature, upgrade or timestamp until TT() builds a new container.
            externalSigning = external;
            asyncSigning = false;
            if (!fmd)
                sbx220k.jV.n(1048579, "The document is not opened");
            if (signedInSession)
                sbx220k.jV.n(16777223, "The document has already been signed once during this session");
            if (ji().fkz == 0)
                sbx220k.jV.n(1048578, "The signature type is not set");
            if ((ji().fln == 0) && (ji().fkz != 3))
                sbx220k.jV.n(1048578, "The level is not set");
            int invalidLevel;
            if ((ji().fkz == 1) && (ji().fln == 22))
                invalidLevel = 1;
            else if (ji().fkz == 2)
            {
                switch (ji().fln)
                {
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                        invalidLevel = 1;
                        break;
                    default:
                        invalidLevel = 0;
                        break;
                }
            }

            else
                invalidLevel = 0;
            if (invalidLevel != 0)
                sbx220k.jV.n(1048578, "The selected level cannot be used with the signature type");
            if (external && (ji().fkz == 3))
                sbx220k.jV.n(1048578, "The operation is not supported for this signature type");
            // Same as !external && kind != 3; asyncSigning was cleared above, so only local or
            // external signing can reach here.
            if (externalSigning ? false : ji().fkz != 3)
            {
                if (!((signingCertificate != null) ? (signingCertificate.H != null) : false))
                    sbx220k.jV.n(1048578, "Certificate is required");
                if (!signingCertificate.H.PrivateKeyExists)
                    sbx220k.jV.n(1048581, "The certificate does not have an associated private key");
            }

            bool allowEmpty;
            if (SBStrUtils.__Global.StringIsEmpty(flv) ? w != null : true)
                allowEmpty = true;
            else
                allowEmpty = ((fly != null) ? fly.Length : 0) > 0;
            SBStringList.TElStringList files = CollectInputFiles(allowEmpty);
            try
            {
                try
                {
                    // Inputs join the already opened fls first, so the manifest that AddSignature
                    // builds covers them along with the entries already in the container.
                    AddInputFiles(files);
                    AddSignature();
                    signedInSession = true;
                }
                catch (jP)
                {
                    throw ;
                }
                catch (System.Exception ex)
                {
                    Hf.dK(ex);
                }
                
            }
            finally
            {
                object obj = files;
                sbx220k.jV.p(ref obj);
                files = (SBStringList.TElStringList)obj;
            }

        }

        /// <summary>Upgrades the signature with the given index in a container that is not opened.</summary>
        /// <param name="index">The index of the signature to upgrade.</param>
        /// <param name="level">The level to upgrade to.</param>
        protected void UpgradeNew(int index, int level)
        {
            // Upgrades an existing signature without an opened container. A negative index goes to
            // the jV.V call before anything is loaded; an index past the end is caught later by
            // UpgradeSignature. The order is Tj(), the base-class steps as in SignNew,
            // UpgradeSignature, then t(fls, false). The same finally cleanup follows, and W learns
            // whether all of it returned.
            if (index < 0)
                sbx220k.jV.V(index, "Invalid signature index");
            bool succeeded = false;
            try
            {
                Tj();
                try
                {
                    TQ();
                    TU();
                    if (fmk && K.get_Count() > 0)
                        TG();
                    Tx();
                    UpgradeSignature(index, level);
                    t(fls, false);
                    succeeded = true;
                }
                catch (jP)
                {
                    throw ;
                }
                catch (System.Exception ex)
                {
                    Hf.dK(ex);
                }
                
            }
            finally
            {
                certStorage.Clear();
                signingHelper.oo();
                W(succeeded);
            }

        }

        /// <summary>Upgrades the signature with the given index in the opened container.</summary>
        /// <param name="index">The index of the signature to upgrade.</param>
        /// <param name="level">The level to upgrade to.</param>
        protected void UpgradeOpened(int index, int level)
        {
            // Upgrades inside the container opened by Z(), under the one-operation-per-session
            // guard. Nothing here loads or saves, and only the lookup in UpgradeSignature checks
            // the index.
            if (!fmd)
                sbx220k.jV.n(1048579, "The document is not opened");
            if (signedInSession)
                sbx220k.jV.n(16777223, "The document has already been signed once during this session");
            try
            {
                UpgradeSignature(index, level);
                signedInSession = true;
            }
            catch (jP)
            {
                throw ;
            }
            catch (System.Exception ex)
            {
                Hf.dK(ex);
            }
            
        }

        /// <summary>Timestamps the signature with the given index in a container that is not opened.</summary>
        /// <param name="index">The index of the signature to timestamp.</param>
        /// <param name="timestampType">The timestamp type to add.</param>
        protected void TimestampNew(int index, int timestampType)
        {
            // Timestamp counterpart of UpgradeNew, with the same negative-index check, base-class
            // steps, save and finally cleanup. Y() has already required a TSP address before
            // calling it.
            if (index < 0)
                sbx220k.jV.V(index, "Invalid signature index");
            bool succeeded = false;
            try
            {
                Tj();
                try
                {
                    TQ();
                    TU();
                    if (fmk && K.get_Count() > 0)
                        TG();
                    Tx();
                    TimestampSignature(index, timestampType);
                    t(fls, false);
                    succeeded = true;
                }
                catch (jP)
                {
                    throw ;
                }
                catch (System.Exception ex)
                {
                    Hf.dK(ex);
                }
                
            }
            finally
            {
                certStorage.Clear();
                signingHelper.oo();
                W(succeeded);
            }

        }

        /// <summary>Timestamps the signature with the given index in the opened container.</summary>
        /// <param name="index">The index of the signature to timestamp.</param>
        /// <param name="timestampType">The type of timestamp to add.</param>
        protected void TimestampOpened(int index, int timestampType)
        {
            // Timestamp counterpart of UpgradeOpened. Because of the session guard, an opened
            // container takes one timestamp, upgrade or signature before TT() starts a new
            // session.
            if (!fmd)
                sbx220k.jV.n(1048579, "The document is not opened");
            if (signedInSession)
                sbx220k.jV.n(16777223, "The document has already been signed once during this session");
            try
            {
                TimestampSignature(index, timestampType);
                signedInSession = true;
            }
            catch (jP)
            {
                throw ;
            }
            catch (System.Exception ex)
            {
                Hf.dK(ex);
            }
            
        }

        /// <summary>
        /// Adds each listed path to fls and turns the empty-string marker into an in-memory entry
        /// named dataFileName. The stream wins over the byte array: with both set and dataFileName
        /// a.txt, only the stream is added under a.txt. An input without a name adds nothing here.
        /// </summary>
        protected void AddInputFiles(SBStringList.TElStringList files)
        {
            int lastFile = files.Count - 1;
            for (int i = 0; i <= lastFile; i++)
            {
                if (!SBStrUtils.__Global.StringIsEmpty(files[i]))
                    fls.Add(files[i]);
                else
                {
                    bool addStream;
                    if ((inputStream != null && ((dataFileName != null) ? dataFileName.Length : 0) > 0))
                        addStream = true;
                    else
                        addStream = false;
                    if (addStream)
                        fls.Add(inputStream, dataFileName);
                    else
                    {
                        bool addData;
                        if ((((inputData != null) ? inputData.Length : 0) > 0) && ((dataFileName != null) ? dataFileName.Length : 0) > 0)
                            addData = true;
                        else
                            addData = false;
                        if (addData)
                        {
                            // The whole array is added, from offset 0 to its full length.
                            fls.Add(inputData, 0, (inputData != null) ? inputData.Length : 0, dataFileName);
                        }

                    }

                }

            }

        }

        /// <summary>
        /// Builds the new signature in fls once the inputs are in place. certStorage is filled from
        /// certificateChain, the signature hash comes from ji().fli, and the manifest hash comes
        /// from refHashAlgorithm or the same value; then the TSP client is prepared. When fmf is
        /// set, a manifest references every directory entry except mimetype and META-INF and is
        /// bound to the new signature or timestamp. Any other kind adds nothing.
        /// </summary>
        protected void AddSignature()
        {
            bqR.y(certificateChain, (SBCustomCertStorage.TElCustomCertStorage)certStorage, true);
            int hashAlgorithm = Zm.oX(ji().fli);
            int manifestHashAlgorithm;
            if (!sbx220k.jV.V(refHashAlgorithm))
                manifestHashAlgorithm = Zm.oX(refHashAlgorithm);
            else
                manifestHashAlgorithm = hashAlgorithm;
            PrepareTimestamping();
            if (ji().fkz == 1)
            {
                SBASiCContainer.TElASiCCAdESSignature signature = fls.AddCAdESSignature();
                // AddSignatureEntry returns the index of the new entry in CMSMessage; that entry's
                // digest algorithm is then set to the converted ji().fli.
                int entryIndex = signature.AddSignatureEntry((SBX509.TElX509Certificate)signingCertificate.H, (SBCustomCertStorage.TElCustomCertStorage)certStorage);
                signature.CMSMessage[entryIndex].DigestAlgorithm = hashAlgorithm;
                if (fmf)
                {
                    SBASiCContainer.TElASiCManifest manifest = fls.AddManifest(SBASiCContainer.TSBASiCSignatureType.astCAdES);
                    manifest.HashAlgorithm = manifestHashAlgorithm;
                    int lastEntry = fls.Directory.EntriesCount - 1;
                    for (int i = 0; i <= lastEntry; i++)
                    {
                        SBArcZip.TElZipArchiveDirectoryEntry entry = fls.Directory[i];
                        // The ternary reads as: FileName is neither mimetype nor META-INF.
                        // Example: with entries mimetype, META-INF and report.pdf, only report.pdf
                        // is referenced. owner gets an AddReference notification with the entry's
                        // Path before each reference is added.
                        if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") ? !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF") : false)
                        {
                            if (this.owner != null)
                                this.owner.FireNotification("AddReference", entry.Path);
                            manifest.AddReference(entry, refMimeType);
                        }

                    }

                    // The manifest is bound to the signature only after all its references have
                    // been added.
                    manifest.Signature = signature;
                }

            }
            else if (ji().fkz == 2)
            {
                SBASiCContainer.TElASiCXAdESSignature signature = fls.AddXAdESSignature((SBX509.TElX509Certificate)signingCertificate.H, (SBCustomCertStorage.TElCustomCertStorage)certStorage, bYf.H(signingCertificate.H, hashAlgorithm, false), manifestHashAlgorithm);
                // The entry just created is taken as the last one. In this XAdES branch, each
                // manifest reference is also added to that entry, which the CAdES branch does not
                // do.
                SBASiCContainer.TElASiCXAdESSignatureEntry signatureEntry = signature[signature.SignatureEntryCount - 1];
                if (fmf)
                {
                    SBASiCContainer.TElASiCManifest manifest = fls.AddManifest(SBASiCContainer.TSBASiCSignatureType.astXAdES);
                    manifest.HashAlgorithm = manifestHashAlgorithm;
                    int lastEntry = fls.Directory.EntriesCount - 1;
                    for (int i = 0; i <= lastEntry; i++)
                    {
                        SBArcZip.TElZipArchiveDirectoryEntry entry = fls.Directory[i];
                        if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") ? !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF") : false)
                        {
                            if (this.owner != null)
                                this.owner.FireNotification("AddReference", entry.Path);
                            manifest.AddReference(entry, refMimeType);
                            signatureEntry.AddReference(entry);
                        }

                    }

                    manifest.Signature = signature;
                }

            }
            else if (ji().fkz == 3 && !SBStrUtils.__Global.StringIsEmpty(signingHelper.I()))
            {
                // Reached only when signingHelper.I(), the same value q() returns, is non-empty.
                // With an empty TSP address for kind 3, no timestamp and no manifest are added.
                signingHelper.g();
                SBASiCContainer.TElASiCTimestamp timestamp = fls.AddTimestamp(signingHelper.d());

                if (fmf)
                {
                    // The timestamp manifest uses AddManifest's no-argument form, and its
                    // Signature is the TElASiCTimestamp just added.
                    SBASiCContainer.TElASiCManifest manifest = fls.AddManifest();
                    manifest.HashAlgorithm = manifestHashAlgorithm;
                    int lastEntry = fls.Directory.EntriesCount - 1;
                    for (int i = 0; i <= lastEntry; i++)
                    {
                        SBArcZip.TElZipArchiveDirectoryEntry entry = fls.Directory[i];
                        if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") ? !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF") : false)
                        {
                            if (this.owner != null)
                                this.owner.FireNotification("AddReference", entry.Path);
                            manifest.AddReference(entry, refMimeType);
                        }

                    }

                    manifest.Signature = timestamp;
                }

            }

        }

        /// <summary>Upgrades the signature with the given index to the configured level.</summary>
        /// <param name="index">The index of the signature.</param>
        /// <param name="level">The level for XAdES signatures.</param>
        protected void UpgradeSignature(int index, int level)
        {
            // Finds the signature entry at a flat index over the whole container and upgrades it.
            // CAdES and XAdES signatures count one index per entry, and each timestamp counts one.
            // Example: a CAdES signature with two entries, then an XAdES one with one entry, then
            // a timestamp. Indexes 0 and 1 are the CAdES entries and 2 is the XAdES entry. Index 3
            // is the timestamp and reaches 'Operation failed'. Index 4 or more leaves done false.
            PrepareTimestamping();
            bool done = false;
            try
            {
                // remaining is decremented before each test, so it first drops below zero on the
                // entry whose zero-based position equals index. Example: index 1 gives 0 on the
                // first entry and -1 on the second, which is chosen.
                int remaining = index;
                int lastSignature = fls.ASiCSignatureCount - 1;
                for (int i = 0; i <= lastSignature; i++)
                {
                    SBASiCContainer.TElASiCSignature signature = fls.get_ASiCSignatures(i);
                    if (signature is SBASiCContainer.TElASiCCAdESSignature)
                    {
                        SBASiCContainer.TElASiCCAdESSignature cadesSignature = (signature as SBASiCContainer.TElASiCCAdESSignature);

                        int lastEntry = cadesSignature.SignatureEntryCount - 1;
                        for (int j = 0; j <= lastEntry; j++)
                        {
                            remaining--;
                            if (remaining < 0)
                            {
                                SBCMS.TElCMSSignature cms = cadesSignature[j].Signature;
                                SBTSPClient.TElCustomTSPClient tspClient;
                                // A TSP client is prepared only when the jV.V test on js() is
                                // false; otherwise null goes to the Upgrade* calls.
                                if (!sbx220k.jV.V(js()))
                                {
                                    signingHelper.g();
                                    tspClient = signingHelper.d();
                                }
                                else
                                {
                                    tspClient = null;
                                }

                                SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(cms);
                                try
                                {
                                    SetupProcessor(processor, false);
                                    // CAdES upgrades take their target from ji().fln, not from the
                                    // level parameter. Levels 3, 10 and 15 all lead to UpgradeToT,
                                    // and 11 and 12 lead to the Baseline LT and LTA upgrades.
                                    // Levels 1, 2, 9, 13 and 14, and any unlisted value, reach
                                    // 'Unsupported signature level'.
                                    switch (ji().fln)
                                    {
                                        case 3:
                                        case 10:
                                        case 15:
                                            processor.UpgradeToT(tspClient);
                                            break;
                                        case 4:
                                        case 16:
                                            processor.UpgradeToC(tspClient, true);
                                            break;
                                        case 5:
                                        case 17:
                                            processor.UpgradeToXType1(tspClient, tspClient);
                                            break;
                                        case 6:
                                        case 18:
                                            processor.UpgradeToXType2(tspClient, tspClient);
                                            break;
                                        case 7:
                                        case 19:
                                            processor.UpgradeToXLType1(tspClient, tspClient);
                                            break;
                                        case 8:
                                        case 20:
                                            processor.UpgradeToXLType2(tspClient, tspClient);
                                            break;
                                        case 11:
                                            processor.UpgradeToBaselineLT(tspClient);
                                            break;
                                        case 12:
                                            processor.UpgradeToBaselineLTA(tspClient, tspClient);
                                            break;
                                        case 21:
                                            processor.UpgradeToExtendedA(tspClient, tspClient);
                                            break;
                                        default:
                                            sbx220k.jV.n(1048577, "Unsupported signature level");
                                            break;
                                    }

                                    // After the upgrade, the validator log and the converted
                                    // validity and reason recorded on the CMS signature are copied
                                    // into fields of ji().
                                    ji().flf = cms.LastValidatorLog;
                                    ji().N = Zm.A(cms.LastValidatorValidity);
                                    ji().fle = Zm.n(cms.LastValidatorReason);
                                }
                                finally
                                {
                                    FinishProcessor(processor);
                                    object obj = processor;
                                    sbx220k.jV.p(ref obj);
                                    processor = (SBCAdES.TElCAdESSignatureProcessor)obj;
                                }
                                // UpdateSignature runs after the processor has been finished and
                                // handed to jV.p. Setting done then ends the outer loop too.
                                cadesSignature.UpdateSignature();
                                done = true;
                                break;
                            }

                        }

                    }
                    else if (signature is SBASiCContainer.TElASiCXAdESSignature)
                    {
                        SBASiCContainer.TElASiCXAdESSignature xadesSignature = (signature as SBASiCContainer.TElASiCXAdESSignature);

                        int lastEntry = xadesSignature.SignatureEntryCount - 1;
                        for (int j = 0; j <= lastEntry; j++)
                        {
                            remaining--;
                            if (remaining < 0)
                            {
                                // Each XAdES entry gets a fresh bLu helper. Its validator and
                                // timestamp-request events are wired to m and OnTimestampRequest,
                                // signingHelper.I configures it, and the entry's XAdESProcessor is
                                // attached to it as a verifier. A false Lw() leads to the 'not a
                                // XAdES signature' call. This path is the only one that uses the
                                // level parameter, converted by bVS.A.
                                bLu xadesHelper = new bLu();
                                try
                                {
                                    xadesHelper.M(new eZ(this.m));
                                    xadesHelper.rK(new bLN(this.OnTimestampRequest));
                                    signingHelper.I((Zu)xadesHelper);
                                    xadesHelper.p((SBXMLAdESIntf.TElXAdESVerifier)(xadesSignature[j].XAdESProcessor));
                                    if (!xadesHelper.Lw())
                                    {
                                        sbx220k.jV.n(1048579, "The signature is not a XAdES signature");
                                    }

                                    xadesHelper.X(bVS.A(level), js(), signingHelper.hF());
                                    signingHelper.bq(xadesHelper);
                                }
                                finally
                                {
                                    object obj = xadesHelper;
                                    sbx220k.jV.p(ref obj);
                                    xadesHelper = (bLu)obj;
                                }
                                xadesSignature.UpdateSignature();
                                done = true;
                                break;
                            }

                        }

                    }
                    else if (signature is SBASiCContainer.TElASiCTimestamp)
                    {
                        // A timestamp takes one index of its own but cannot be upgraded; choosing
                        // it leads to the jV.h call.
                        remaining--;
                        if (remaining < 0)
                        {
                            sbx220k.jV.h("Operation failed");
                        }

                    }

                    if (done)
                        break;
                }

            }
            catch (jP)
            {
                throw ;
            }
            catch (System.Exception ex)
            {
                Hf.b(ex, "Timestamping failed");
            }
            
            // done stays false when the index runs past the last entry, and also for an empty
            // container.
            if (!done)
            {
                sbx220k.jV.V(index, "Invalid signature index");
            }
        }

        /// <summary>Adds a timestamp of the specified type to the signature with the given index.</summary>
        /// <param name="index">The index of the signature to timestamp.</param>
        /// <param name="timestampType">The type of timestamp.</param>
        protected void TimestampSignature(int index, int timestampType)
        {
            // Walks the same flat index as UpgradeSignature but adds a timestamp of timestampType
            // instead. Unlike the upgrade, its CAdES branch asks signingHelper for a TSP client
            // unconditionally. Y() requires a TSP address before calling either variant.
            PrepareTimestamping();
            bool done = false;
            try
            {
                int remaining = index;
                int lastSignature = fls.ASiCSignatureCount - 1;
                for (int i = 0; i <= lastSignature; i++)
                {
                    SBASiCContainer.TElASiCSignature signature = fls.get_ASiCSignatures(i);
                    if (signature is SBASiCContainer.TElASiCCAdESSignature)
                    {
                        SBASiCContainer.TElASiCCAdESSignature cadesSignature = (signature as SBASiCContainer.TElASiCCAdESSignature);

                        int lastEntry = cadesSignature.SignatureEntryCount - 1;
                        for (int j = 0; j <= lastEntry; j++)
                        {
                            remaining--;
                            if (remaining < 0)
                            {
                                SBCMS.TElCMSSignature cms = cadesSignature[j].Signature;
                                signingHelper.g();
                                SBTSPClient.TElCustomTSPClient tspClient = signingHelper.d();
                                int result = 0;
                                // timestampType selects the CMS call. 3 calls AddTimestamp and 5
                                // calls AddContentTimestamp. 4 and 6 to 9 call
                                // AddValidationTimestamp with cvtESC, cvtCertsAndCRLs, cvtArchive,
                                // cvtArchive2 and cvtArchive3 in that order. Any other value
                                // reaches 'Invalid timestamp type', and result stays 0.
                                switch (timestampType)
                                {
                                    case 3:
                                        result = cms.AddTimestamp(tspClient);
                                        break;
                                    case 4:
                                        result = cms.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtESC);
                                        break;
                                    case 5:
                                        result = cms.AddContentTimestamp(tspClient);
                                        break;
                                    case 6:
                                        result = cms.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtCertsAndCRLs);
                                        break;
                                    case 7:
                                        result = cms.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive);
                                        break;
                                    case 8:
                                        result = cms.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive2);
                                        break;
                                    case 9:
                                        result = cms.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive3);
                                        break;
                                    default:
                                        sbx220k.jV.n(1048578, "Invalid timestamp type");
                                        break;
                                }

                                // A non-zero result from the CMS call goes to jV.q with code
                                // 28311555, inserted into the message after jV.dH(result, 5). With
                                // zero, this step is skipped.
                                if (result != 0)
                                {
                                    int errorCode = 28311555;
                                    string format = "Timestamping failed: 0x{0}";
                                    object[] args = new object[1];
                                    args[0] = sbx220k.jV.dH(result, 5);
                                    sbx220k.jV.q(errorCode, format, args);
                                }

                                cadesSignature.UpdateSignature();
                                done = true;
                                break;
                            }

                        }

                    }
                    else if (signature is SBASiCContainer.TElASiCXAdESSignature)
                    {
                        SBASiCContainer.TElASiCXAdESSignature xadesSignature = (signature as SBASiCContainer.TElASiCXAdESSignature);

                        int lastEntry = xadesSignature.SignatureEntryCount - 1;
                        for (int j = 0; j <= lastEntry; j++)
                        {
                            remaining--;
                            if (remaining < 0)
                            {
                                bLu xadesHelper = new bLu();
                                try
                                {
                                    xadesHelper.M(new eZ(this.m));
                                    xadesHelper.rK(new bLN(this.OnTimestampRequest));
                                    signingHelper.I((Zu)xadesHelper);
                                    xadesHelper.p((SBXMLAdESIntf.TElXAdESVerifier)(xadesSignature[j].XAdESProcessor));
                                    if (!xadesHelper.Lw())
                                    {
                                        sbx220k.jV.n(1048579, "The signature is not a XAdES signature");
                                    }

                                    // The XAdES path passes timestampType and the address from
                                    // js() to the helper unchanged. The CAdES switch above does
                                    // not apply to it.
                                    xadesHelper.u(timestampType, js());
                                    signingHelper.bq(xadesHelper);
                                }
                                finally
                                {
                                    object obj = xadesHelper;
                                    sbx220k.jV.p(ref obj);
                                    xadesHelper = (bLu)obj;
                                }
                                xadesSignature.UpdateSignature();
                                done = true;
                                break;
                            }

                        }

                    }
                    else if (signature is SBASiCContainer.TElASiCTimestamp)
                    {
                        remaining--;
                        if (remaining < 0)
                        {
                            sbx220k.jV.h("Timestamping failed");
                        }

                    }

                    if (done)
                        break;
                }

            }
            catch (jP)
            {
                throw ;
            }
            catch (System.Exception ex)
            {
                Hf.b(ex, "Timestamping failed");
            }
            
            if (!done)
            {
                sbx220k.jV.V(index, "Invalid signature index");
            }
        }

        /// <summary>Prepare for the timestamping by configuring the timestamp client.</summary>
        protected void PrepareTimestamping() => signingHelper.Z(flt);

        /// <summary>
        /// Empty override: calls with these arguments raise no owner event.
        /// </summary>
        protected override void z(string name, int index, int type)
        {
        }

        /// <summary>
        /// Forwards chain-validation results to owner. Like every forwarding override that follows,
        /// it does nothing when owner is null.
        /// </summary>
        protected override void H(int index, string entityLabel, int validationResult, int validationDetails)
        {
            if (this.owner != null)
            {
                this.owner.FireChainValidated(index, entityLabel, validationResult, validationDetails);
            }

        }

        /// <summary>
        /// validateSignature and validateChain are arrays, so values the handler writes into them
        /// are visible to whoever passed them in.
        /// </summary>
        protected override void x(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, bool certFound, bool[] validateSignature, bool[] validateChain)
        {
            if (this.owner != null)
            {
                this.owner.FireSignatureFound(index, entityLabel, issuerRDN, serialNumber, certFound, validateSignature, validateChain);
            }

        }

        /// <summary>
        /// Forwards one signature's validation result, identified by issuer RDN and serial number,
        /// unchanged.
        /// </summary>
        protected override void l(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, int validationResult)
        {
            if (this.owner != null)
            {
                this.owner.FireSignatureValidated(index, entityLabel, issuerRDN, serialNumber, validationResult);
            }

        }

        /// <summary>
        /// The same array convention holds here for validateTimestamp and validateChain.
        /// </summary>
        protected override void j(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, bool certFound, bool[] validateTimestamp, bool[] validateChain)
        {
            if (this.owner != null)
            {
                this.owner.FireTimestampFound(index, entityLabel, issuerRDN, serialNumber, certFound, validateTimestamp, validateChain);
            }

        }

        /// <summary>
        /// The timestamp time arrives as a string and is forwarded unchanged with the timestamp,
        /// chain and detail results.
        /// </summary>
        protected override void o(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, string time, int validationResult, int chainValidationResult, int chainValidationDetails)
        {
            if (this.owner != null)
            {
                this.owner.FireTimestampValidated(index, entityLabel, issuerRDN, serialNumber, time, validationResult, chainValidationResult, chainValidationDetails);
            }

        }

        /// <summary>
        /// Hands each chain element body, with its kind and uri array, to owner unchanged.
        /// </summary>
        protected override void H(int kind, byte[] body, string[] uri)
        {
            if (this.owner != null)
            {
                this.owner.FireChainElementStore(kind, body, uri);
            }

        }

        /// <summary>
        /// accept is an array, so the handler's answer about the server certificate comes back to
        /// the caller through it.
        /// </summary>
        protected override void m(string serverHost, string serverIP, bool[] accept)
        {
            if (this.owner != null)
            {
                this.owner.FireTLSCertValidate(serverHost, serverIP, accept);
            }

        }

        /// <summary>
        /// Raises a TimestampRequest notification, then reads flt.Da("TimestampResponse").
        /// FireTimestampRequest receives q(), the TSP address, and the request, and is raised only
        /// when that value is null or empty. A non-empty answer from the handler is written back
        /// with flt.aR under the same name. With owner null, this method does nothing at all.
        /// </summary>
        protected void OnTimestampRequest(jT sender, string request)
        {
            if (this.owner != null)
            {
                this.owner.FireNotification("TimestampRequest", request);
                string response = flt.Da("TimestampResponse");
                if (((response != null) ? response.Length : 0) <= 0)
                {
                    string[] responseHolder = sbx220k.jV.ji("");
                    bool[] successHolder = sbx220k.jV.js(true);
                    this.owner.FireTimestampRequest(q(), request, responseHolder, successHolder);
                    response = sbx220k.jV.jx(responseHolder);
                    if (((response != null) ? response.Length : 0) > 0)
                        flt.aR("TimestampResponse", response);
                }

                // A bLu sender, such as the helpers created in UpgradeSignature and
                // TimestampSignature, receives flt's TimestampResponse value whether or not the
                // handler answered.
                if (sender is bLu)
                    (sender as bLu).aR("TimestampResponse", flt.Da("TimestampResponse"));
            }

        }

        /// <summary>
        /// Forwards a request for a missing chain element, named by certificate and cache RDN, to
        /// owner.
        /// </summary>
        protected override void i(int kind, string certRDN, string cacheRDN)
        {
            if (this.owner != null)
            {
                this.owner.FireChainElementNeeded(kind, certRDN, cacheRDN);
            }

        }

        /// <summary>
        /// location and action reach owner as given; action is an array, so the handler can write
        /// its choice into it.
        /// </summary>
        protected override void e(int kind, string certRDN, string cacheRDN, string location, int[] action)
        {
            if (this.owner != null)
            {
                this.owner.FireChainElementDownload(kind, certRDN, cacheRDN, location, action);
            }

        }

        /// <summary>
        /// Progress reports from chain validation; as above, the handler can write into action.
        /// </summary>
        protected override void l(string eventKind, string certRDN, string cacheRDN, int[] action)
        {
            if (this.owner != null)
            {
                this.owner.FireChainValidationProgress(eventKind, certRDN, cacheRDN, action);
            }

        }

        /// <param name="errorCode">The error code.</param>
        /// <param name="description">The description of the error.</param>
        protected override void Do(int errorCode, string description)
        {
            // The constructor wires this to signingHelper.p(), so errors from that object reach
            // owner's FireError with code and text unchanged.
            if (this.owner != null)
            {
                this.owner.FireError(errorCode, description);
            }

        }

        /// <summary>
        /// The constructor wires this to both signingHelper and its p(). abort is an array, so the
        /// handler can set it.
        /// </summary>
        protected override void DT(string serverHost, bool[] abort)
        {
            if (this.owner != null)
            {
                this.owner.FireTLSHandshake(serverHost, abort);
            }

        }

        /// <summary>
        /// Also wired to signingHelper and its p(). It forwards the established connection's host,
        /// version, cipher suite and connection id unchanged.
        /// </summary>
        protected override void B(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort)
        {
            if (this.owner != null)
            {
                this.owner.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
            }

        }

        /// <summary>
        /// TLS shutdown notification; the constructor wires it to signingHelper and its p() as
        /// well.
        /// </summary>
        protected override void oQ(string host)
        {
            if (this.owner != null)
            {
                this.owner.FireTLSShutdown(host);
            }

        }

        /// <summary>
        /// Override counterpart of OnTLSCertNeeded that works on flt instead of signingHelper.
        /// After owner is notified, each certificate held by ((dX)flt).h() is added to flt.p().Ta()
        /// with true. The copy runs even when owner is null; only the event depends on it.
        /// </summary>
        protected override void DR(string host, string caNames)
        {
            if (this.owner != null)
            {
                this.owner.FireTLSCertNeeded(host, caNames);
            }

            // lastCertificate is the count minus one, so with no certificates the loop body never
            // runs.
            int lastCertificate = ((dX)flt).h().get_Count() - 1;
            for (int i = 0; i <= lastCertificate; i++)
            {
                flt.p().Ta().Add((SBX509.TElX509Certificate)(((dX)flt).h().b(i).H), true);
            }

        }

        /// <summary>
        /// The handler the constructor attaches to signingHelper and to signingHelper.p(). After
        /// notifying owner, it copies each certificate held by ((dX)signingHelper).h() into
        /// signingHelper.p().Ta().
        /// </summary>
        protected void OnTLSCertNeeded(string host, string caNames)
        {
            if (this.owner != null)
            {
                this.owner.FireTLSCertNeeded(host, caNames);
            }

            int lastCertificate = ((dX)signingHelper).h().get_Count() - 1;
            for (int i = 0; i <= lastCertificate; i++)
            {
                signingHelper.p().Ta().Add((SBX509.TElX509Certificate)(((dX)signingHelper).h().b(i).H), true);
            }

        }

        /// <summary>
        /// SignNew, UpgradeNew and TimestampNew call this after the container steps and before any
        /// input or signature is added. A cancel from owner therefore leads to the 'Cancelled by
        /// the user' call before fls changes. cancel starts false; without an owner, nothing is
        /// asked.
        /// </summary>
        protected override void Tx()
        {
            if (this.owner != null)
            {
                bool[] cancel = sbx220k.jV.js(false);
                this.owner.FireContainerLoaded(cancel);
                if (sbx220k.jV.jo(cancel))
                   sbx220k.jV.n(1048582, "Cancelled by the user");
            }

        }

        /// <summary>
        /// skip and destination are arrays the handler can write into before the entry at path is
        /// extracted.
        /// </summary>
        protected override void H(string path, long size, string modificationTime, bool[] skip, string[] destination)
        {
            if (this.owner != null)
            {
                this.owner.FireFileExtractionStart(path, size, modificationTime, skip, destination);
            }

        }

        /// <param name="validator">The certificate validator that has been prepared.</param>
        /// <param name="certificate">The certificate the validator is processing.</param>
        protected override void Dx(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
        {
            // While a CAdES processor is active, signingHelper prepares the new validator first
            // and then its p() object does; outside that window the base class prepares it.
            if (processingCAdES)
            {
                signingHelper.E(validator);
                signingHelper.p().E(validator);
            }

            else
                base.Dx(validator, certificate);
        }

        /// <param name="validator">The certificate validator that produced the results.</param>
        /// <param name="certificate">The certificate the validator has been processing.</param>
        /// <param name="validity">The validation result.</param>
        /// <param name="reason">The reason code.</param>
        protected override void m(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
        {
            // While a CAdES processor is active, the validator's log text is appended to what
            // signingHelper.dG() already holds, so several validators in one run leave one joined
            // log. Validity and reason are converted with Zm.A and Zm.n and stored, and p()
            // receives the validator. Outside that window the base class handles it. Example: logs
            // A then B give AB.
            if (processingCAdES)
            {
                signingHelper.rg(signingHelper.dG() + validator.InternalLogger.Log.Text);
                signingHelper.rr(Zm.A(validity));
                signingHelper.rN(Zm.n(reason));
                signingHelper.p().p(validator);
            }

            else
                base.m(validator, certificate, validity, reason);
        }

        /// <summary>
        /// Obtains an XML signature value from owner's FireExternalSign handler. It builds a
        /// parameter string, wraps the data as a request, raises the event, and decodes the reply
        /// from the response array. Any exception, including one while decoding, makes it return
        /// jV.A() instead. With no owner, jV.A() is returned before anything else.
        /// </summary>
        protected byte[] SignXMLExternally(SBXMLSig.TElXMLSigner signer, byte[] data)
        {
            byte[] result;
            if (this.owner == null)
            {
                result = sbx220k.jV.A();
                return result;
            }

            try
            {
                string parameters = "";
                string hashAlgorithm = "";
                // With a null signer, hashAlgorithm and parameters stay empty and only the data
                // goes out.
                if (signer != null)
                {
                    hashAlgorithm = ji().fli;
                    // Example: ExternalHashCalculation false, remote signature type 0 and a
                    // non-PSS method give InputIsHash=1;Scheme=PKCS1.
                    if (signer.RemoteSigningParams.ExternalHashCalculation)
                        parameters = "InputIsHash=0";
                    else
                        parameters = "InputIsHash=1";
                    // A scheme is appended only when the remote signature type is 0. The else
                    // binds to the inner if, so PKCS1 is named for a non-PSS method of that type,
                    // and nothing is added for other types.
                    if ((int)signer.RemoteSigningParams.SignatureType == 0)
                        if (SBXMLSec.__Global.IsRSAPSSSignatureMethod(signer.SignatureMethod))
                        {
                            parameters = (parameters + ";Scheme=PSS");
                            SBX509.TElX509Certificate certificate = null;
                            if (signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data)
                            {
                                SBXMLSec.TElXMLKeyInfoX509Data keyData = (signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data);

                                int certIndex;
                                // A CertificateIndex of 0 or below becomes 0. The certificate is
                                // used only if the key data is X.509 data whose storage holds that
                                // index; otherwise certificate stays null when passed to Zm.od.
                                // Example: CertificateIndex -1 with two stored certificates picks
                                // index 0.
                                if (signer.RemoteSigningParams.CertificateIndex > 0)
                                    certIndex = signer.RemoteSigningParams.CertificateIndex;
                                else
                                    certIndex = 0;
                                if (((certIndex >= 0) && (keyData.CertStorage != null)) && (keyData.CertStorage.Count > certIndex))
                                    certificate = keyData.CertStorage[certIndex];
                            }

                            parameters = (parameters + Zm.od(certificate));
                        }
                        else
                            parameters = (parameters + ";Scheme=PKCS1");
                }

                int dataLength = (data != null) ? data.Length : 0;
                string request;
                // When externalSigner.r() is 3 or 4, the data goes through Zm.J with the hash name
                // and parameters, and the reply is unwrapped with Zm.n before jV.jf. Otherwise the
                // jV.f form of the data goes out and the reply goes straight to jV.jf.
                if (externalSigner.r() == 3 || externalSigner.r() == 4)
                    request = Zm.J(externalSigner, "", hashAlgorithm, parameters, sbx220k.jV.f(data, 0, dataLength));
                else
                    request = sbx220k.jV.f(data, 0, dataLength);

                string[] response = sbx220k.jV.ji("");
                // The first argument is always empty. response is an array, so the handler's
                // answer comes back through it and is read with jV.jx.
                this.owner.FireExternalSign("", hashAlgorithm, parameters, request, response);
                if (externalSigner.r() == 3 || externalSigner.r() == 4)
                    result = sbx220k.jV.jf(Zm.n(externalSigner, sbx220k.jV.jx(response)));
                else
                    result = sbx220k.jV.jf(sbx220k.jV.jx(response));
            }

            catch (System.Exception)
            {
                result = sbx220k.jV.A();
            }

            return result;
        }

        /// <summary>
        /// CAdES counterpart of SignXMLExternally, reached through CAdESRemoteSign. Here PSS comes
        /// from processor.Signature.UsePSS, the certificate passed to Zm.od is
        /// signingCertificate.H, and a scheme is appended whatever the remote signature type.
        /// Example: UsePSS false and ExternalHashCalculation true give InputIsHash=0;Scheme=PKCS1.
        /// </summary>
        protected byte[] SignCAdESExternally(SBCAdES.TElCAdESSignatureProcessor processor, byte[] data)
        {
            byte[] result;
            if (this.owner == null)
            {
                result = sbx220k.jV.A();
                return result;
            }

            try
            {
                string parameters = "";
                string hashAlgorithm = "";
                if (processor != null)
                {
                    hashAlgorithm = ji().fli;
                    if (processor.RemoteSigningParams.ExternalHashCalculation)
                        parameters = "InputIsHash=0";
                    else
                        parameters = "InputIsHash=1";
                    if (processor.Signature.UsePSS)
                    {
                        parameters = (parameters + ";Scheme=PSS");
                        parameters = (parameters + Zm.od(signingCertificate.H));
                    }
                    else
                        parameters = (parameters + ";Scheme=PKCS1");
                }

                int dataLength = (data != null) ? data.Length : 0;
                string request;
                if (externalSigner.r() == 3 || externalSigner.r() == 4)
                    request = Zm.J(externalSigner, "", hashAlgorithm, parameters, sbx220k.jV.f(data, 0, dataLength));
                else
                    request = sbx220k.jV.f(data, 0, dataLength);

                string[] response = sbx220k.jV.ji("");
                this.owner.FireExternalSign("", hashAlgorithm, parameters, request, response);
                if (externalSigner.r() == 3 || externalSigner.r() == 4)
                    result = sbx220k.jV.jf(Zm.n(externalSigner, sbx220k.jV.jx(response)));
                else
                    result = sbx220k.jV.jf(sbx220k.jV.jx(response));
            }

            catch (System.Exception)
            {
                result = sbx220k.jV.A();
            }

            return result;
        }

        /// <summary>Called by the container to prepare the XAdES signature being created.</summary>
        /// <param name="sender">The object adding the signature.</param>
        /// <param name="signer">The <see cref="SBXMLSig.TElXMLSigner">XMLSigner</see> object used to create the signature.</param>
        /// <param name="xadesSigner">The <see cref="SBXMLAdESIntf.TElXAdESSigner">XAdESSigner</see> object used to create the signature.</param>
        protected void PrepareXAdESSignature(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner)
        {
            // When the container calls it, this configures the XAdES signature in two parts. For
            // external signing, it switches the XML signer to remote PKCS#1 signing through
            // XMLRemoteSign. Then it passes the level, options, signing certificate and
            // certificateChain from ji() and this object into xadesSigner through signingHelper.
            // owner receives one AddXMLReference notification per reference URI.
            if (externalSigning)
            {
                // Only an I() value of 0 is accepted for XAdES external signing; a value of 1,
                // which SetupProcessor allows for CAdES, reaches 'Unsupported async sign method'
                // here.
                if (jo().I() == 0)
                    signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                else
                    sbx220k.jV.n(1048578, "Unsupported async sign method");
                signer.RemoteSigningParams.ExternalHashCalculation = externalSigner.k();
                signer.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(XMLRemoteSign);
            }

            int lastReference = signer.References.Count - 1;
            for (int i = 0; i <= lastReference; i++)
            {
                if (this.owner != null)
                {
                    this.owner.FireNotification("AddXMLReference", signer.References.get_ReferenceDefault(i).URI);
                }

                string refId = xmlRefId;
                if (((refId != null) ? refId.Length : 0) > 0)
                    signer.References.get_ReferenceDefault(i).ID = xmlRefId;
            }

            d(0, "CASiCSigner.BeforeSign.XMLSigner", signer);
            ((Zu)signingHelper).d();
            // The setters below sit between ((Zu)signingHelper).d() and n(), the same pair TT()
            // calls. The level goes in converted by bVS.A, and the signing certificate and chain
            // are handed over last.
            signingHelper.bL(bVS.A(ji().fln));
            signingHelper.bR(3);
            signingHelper.bP(ji().flo);
            signingHelper.bX(ji().v);
            signingHelper.bA(ji().flj);
            signingHelper.be(ji().S);
            signingHelper.bd(ji().s);
            signingHelper.bG(ji().x);
            signingHelper.d(signingCertificate, certificateChain);
            ((Zu)signingHelper).n();
            signingHelper.n(xadesSigner, ji().fli);
            d(0, "CASiCSigner.BeforeSign.XAdESSigner", xadesSigner);
        }

        /// <summary>
        /// Hooked only by SignNew for async runs. Instead of a signature value, it starts a DC
        /// async signing on element. It builds PSK-authenticated DC parameters from externalSigner:
        /// key ID and secret, PKCS#1 method, requested chain, hash and public-key algorithms, and
        /// document ID. It stores the state InitiateAsyncSign returns in asyncState for jK().
        /// parameters and handler go to jV.p in finally.
        /// </summary>
        protected void ExternalXAdESSign(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner, SBXMLCore.TElXMLDOMElement element)
        {
            SBDCSec.TElDCClientPSKRequestSignatureHandler handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
            SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
            try
            {
                SBDC.TSBDCAsyncSignMethod method;
                if (externalSigner.I() == 0)
                    method = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                else
                {
                    sbx220k.jV.n(1048578, "Unsupported async sign method");
                    method = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                }

                // The extra neocps parameter is added, UTF-8 encoded, only when externalSigner.eei
                // is non-empty; ExternalCAdESSign repeats the same block.
                string serviceParam = externalSigner.eei;
                if (((serviceParam != null) ? serviceParam.Length : 0) > 0)
                    parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(externalSigner.eei), 0);
                handler.KeyID = externalSigner.q();
                handler.KeySecret = externalSigner.X();
                parameters.AsyncSignMethod = method;
                parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                parameters.SecurityParameters.SignatureHandler = handler;
                parameters.SecurityParameters.UseAuthenticatedRequests = true;
                parameters.SecurityParameters.HashAlgorithm = externalSigner.d;
                parameters.PublicKeyAlgorithm = externalSigner.p;
                parameters.DocumentID = externalSigner.g();
                signer.SignatureType = 4;
                SBXMLCore.TElXMLDOMNode node = element;
                // node is passed by ref because InitiateAsyncSign takes it that way, and
                // externalSigner.n() goes in as UTF-8 bytes.
                asyncState = signer.InitiateAsyncSign(parameters, ref node, SBStrUtils.__Global.StrToUTF8(externalSigner.n()));
            }
            finally
            {
                object obj = parameters;
                sbx220k.jV.p(ref obj);
                parameters = (SBDCSec.TElDCParameters)obj;
                obj = handler;
                sbx220k.jV.p(ref obj);
                handler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)obj;
            }

        }

        /// <summary>Called by the container to create the CAdES signature.</summary>
        /// <param name="sender">The object adding the signature.</param>
        /// <param name="signature">The <see cref="SBCMS.TElCMSSignature">CMSSignature</see> object to be filled.</param>
        /// <param name="certificate">The certificate to be used to create the signature.</param>
        /// <param name="chain">The certificate chain to be used to create the signature.</param>
        protected void ExternalCAdESSign(object sender, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage chain)
        {
            // Creates the CMS signature when the container asks for it. A processor wraps
            // signature and is set up in remote mode when externalSigning is set. The signing time
            // comes from ji().k(), a TSP client is prepared when an address exists, and the
            // content-type and policy OIDs are built. In async mode a Create*Async call leaves its
            // state in asyncState; otherwise the Create* call matching ji().fln signs directly.
            SBDCSec.TElDCClientPSKRequestSignatureHandler handler = null;
            SBDCSec.TElDCParameters parameters = null;
            SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(signature);
            try
            {
                SetupProcessor(processor, externalSigning);
                signature.SigningTime = sbx220k.jV.W(ji().k());
                SBTSPClient.TElCustomTSPClient tspClient;
                // signingHelper.I() is the TSP address; with it empty, the levels that take a
                // timestamp client receive null.
                if (!sbx220k.jV.V(signingHelper.I()))
                {
                    signingHelper.g();
                    tspClient = signingHelper.d();
                }
                else
                    tspClient = null;
                d(0, "CASiCSigner.BeforeSign.SignatureProcessor", processor);
                d(0, "CASiCSigner.BeforeSign.CMSSignature", signature);
                byte[] contentTypeOid;
                // An empty contentType or an empty policy gives an empty array rather than a
                // parsed OID.
                if (SBStrUtils.__Global.StringIsEmpty(contentType))
                    contentTypeOid = SBUtils.__Global.EmptyArray();
                else
                    contentTypeOid = SBStrUtils.__Global.StrToOID(contentType);
                byte[] policyOid;
                if (SBStrUtils.__Global.StringIsEmpty(signingHelper.oY()))
                    policyOid = SBUtils.__Global.EmptyArray();
                else
                    policyOid = SBStrUtils.__Global.StrToOID(signingHelper.oY());
                // jK() calls SignNew(false, true), so in this branch externalSigning is false and
                // the processor is not in remote mode; the DC parameters carry the key ID and
                // secret.
                if (asyncSigning)
                {
                    SBDC.TSBDCAsyncSignMethod method;
                    // For async CAdES, I() value 1 selects PKCS#7 and 0 selects PKCS#1, while
                    // async XAdES in ExternalXAdESSign accepts only 0.
                    if (externalSigner.I() == 1)
                        method = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
                    else if (externalSigner.I() == 0)
                        method = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                    else
                    {
                        sbx220k.jV.n(1048578, "Unsupported async sign method");
                        method = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                    }

                    handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
                    parameters = new SBDCSec.TElDCParameters();
                    string serviceParam = externalSigner.eei;
                    if (((serviceParam != null) ? serviceParam.Length : 0) > 0)
                        parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(externalSigner.eei), 0);
                    handler.KeyID = externalSigner.q();
                    handler.KeySecret = externalSigner.X();
                    parameters.AsyncSignMethod = method;
                    parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                    parameters.SecurityParameters.SignatureHandler = handler;
                    parameters.SecurityParameters.UseAuthenticatedRequests = true;
                    parameters.SecurityParameters.HashAlgorithm = externalSigner.d;
                    parameters.PublicKeyAlgorithm = externalSigner.p;
                    parameters.DocumentID = externalSigner.g();
                    // Async creation covers only levels 1, 2, 9, 13 and 14, the ones whose
                    // synchronous creators take no timestamp client. Any other level reaches
                    // 'Unsupported signature level' with code 28311567. Example: level 10 signs
                    // synchronously through CreateBaselineT but is refused here.
                    switch (ji().fln)
                    {
                        case 1:
                            asyncState = processor.CreateBESAsync(certificate, chain, contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(externalSigner.n()));
                            break;
                        case 2:
                            asyncState = processor.CreateEPESAsync(certificate, chain, policyOid, Zm.oX(signingHelper.od()), signingHelper.oM(), signingHelper.ok(), signingHelper.oz(), signingHelper.oV(), signingHelper.oI(), contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(externalSigner.n()));
                            break;
                        case 9:
                            asyncState = processor.CreateBaselineBAsync(certificate, chain, contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(externalSigner.n()));
                            break;
                        case 13:
                            asyncState = processor.CreateExtendedBESAsync(certificate, chain, contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(externalSigner.n()));
                            break;
                        case 14:
                            asyncState = processor.CreateExtendedEPESAsync(certificate, chain, policyOid, Zm.oX(signingHelper.od()), signingHelper.oM(), signingHelper.ok(), signingHelper.oz(), signingHelper.oV(), signingHelper.oI(), contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(externalSigner.n()));
                            break;
                        default:
                            sbx220k.jV.n(28311567, "Unsupported signature level");
                            break;
                    }

                }
                else
                {
                    // Synchronous creation maps each level from 1 to 21 to its own Create* call.
                    // Level 12 takes neither chain nor content type, and level 21 takes no content
                    // type. Levels 5 to 8, 12 and 17 to 21 pass the same TSP client twice.
                    // Anything else, such as 0 or 22, reaches 'Unsupported level'.
                    switch (ji().fln)
                    {
                        case 1:
                            processor.CreateBES(certificate, chain, contentTypeOid);
                            break;
                        case 2:
                            processor.CreateEPES(certificate, chain, contentTypeOid, policyOid, Zm.oX(signingHelper.od()), signingHelper.oM(), signingHelper.ok(), signingHelper.oz(), signingHelper.oV(), signingHelper.oI());
                            break;
                        case 3:
                            processor.CreateT(certificate, chain, contentTypeOid, tspClient);
                            break;
                        case 4:
                            processor.CreateC(certificate, chain, contentTypeOid, tspClient, true);
                            break;
                        case 5:
                            processor.CreateXType1(certificate, chain, contentTypeOid, tspClient, tspClient);
                            break;
                        case 6:
                            processor.CreateXType2(certificate, chain, contentTypeOid, tspClient, tspClient);
                            break;
                        case 7:
                            processor.CreateXLType1(certificate, chain, contentTypeOid, tspClient, tspClient);
                            break;
                        case 8:
                            processor.CreateXLType2(certificate, chain, contentTypeOid, tspClient, tspClient);
                            break;
                        case 9:
                            processor.CreateBaselineB(certificate, chain, contentTypeOid);
                            break;
                        case 10:
                            processor.CreateBaselineT(certificate, chain, contentTypeOid, tspClient);
                            break;
                        case 11:
                            processor.CreateBaselineLT(certificate, chain, contentTypeOid, tspClient);
                            break;
                        case 12:
                            processor.CreateBaselineLTA(certificate, tspClient, tspClient);
                            break;
                        case 13:
                            processor.CreateExtendedBES(certificate, chain, contentTypeOid);
                            break;
                        case 14:
                            processor.CreateExtendedEPES(certificate, chain, contentTypeOid, policyOid, Zm.oX(signingHelper.od()), signingHelper.oM(), signingHelper.ok(), signingHelper.oz(), signingHelper.oV(), signingHelper.oI());
                            break;
                        case 15:
                            processor.CreateExtendedT(certificate, chain, contentTypeOid, tspClient);
                            break;
                        case 16:
                            processor.CreateExtendedC(certificate, chain, contentTypeOid, tspClient, true);
                            break;
                        case 17:
                            processor.CreateExtendedXType1(certificate, chain, contentTypeOid, tspClient, tspClient);
                            break;
                        case 18:
                            processor.CreateExtendedXType2(certificate, chain, contentTypeOid, tspClient, tspClient);
                            break;
                        case 19:
                            processor.CreateExtendedXLType1(certificate, chain, contentTypeOid, tspClient, tspClient);
                            break;
                        case 20:
                            processor.CreateExtendedXLType2(certificate, chain, contentTypeOid, tspClient, tspClient);
                            break;
                        case 21:
                            processor.CreateExtendedA(certificate, chain, tspClient, tspClient);
                            break;
                        default:
                            sbx220k.jV.n(16777217, "Unsupported level");
                            break;
                    }

                }

            }
            finally
            {
                // handler and parameters are still null in synchronous mode and are passed to jV.p
                // anyway. processingCAdES is cleared first, so later validator callbacks reach the
                // base class.
                FinishProcessor(processor);
                object obj = processor;
                sbx220k.jV.p(ref obj);
                processor = (SBCAdES.TElCAdESSignatureProcessor)obj;
                obj = parameters;
                sbx220k.jV.p(ref obj);
                parameters = (SBDCSec.TElDCParameters)obj;
                obj = handler;
                sbx220k.jV.p(ref obj);
                handler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)obj;
            }

        }

        /// <summary>Applies the configured signing options to the CMS signature before it is signed.</summary>
        /// <param name="sender">The signature processor.</param>
        /// <param name="signature">The TElCMSSignature object.</param>
        /// <param name="certificate">The signing certificate.</param>
        /// <param name="chain">The certificate chain.</param>
        protected void ApplySigningOptions(object sender, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage chain)
        {
            // Applies each CMS option bit from ji() to signature before the processor signs. The
            // 18 calls cover every power of two from 1 to 131072, the same bits that aF and m name
            // CmsOpt*. Each bit is forced on, forced off, or left as the signature already has it.
            // A null signature changes nothing.
            if (signature == null)
                return;
            ApplySigningOption(1, signature);
            ApplySigningOption(2, signature);
            ApplySigningOption(4, signature);
            ApplySigningOption(8, signature);
            ApplySigningOption(16, signature);
            ApplySigningOption(32, signature);
            ApplySigningOption(64, signature);
            ApplySigningOption(128, signature);
            ApplySigningOption(256, signature);
            ApplySigningOption(512, signature);
            ApplySigningOption(1024, signature);
            ApplySigningOption(2048, signature);
            ApplySigningOption(4096, signature);
            ApplySigningOption(8192, signature);
            ApplySigningOption(16384, signature);
            ApplySigningOption(32768, signature);
            ApplySigningOption(65536, signature);
            ApplySigningOption(131072, signature);
        }

        /// <param name="sender">The TElXMLSigner object that called this method.</param>
        /// <param name="data">The data to be signed.</param>
        /// <param name="signature">The signature.</param>
        protected void XMLRemoteSign(object sender, byte[] data, ref byte[] signature)
        {
            // The remote-sign handler that PrepareXAdESSignature attaches for external signing. A
            // sender that is not a TElXMLSigner is passed on as null, which leaves the hash name
            // and parameters empty.
            SBXMLSig.TElXMLSigner signer;
            if (sender is SBXMLSig.TElXMLSigner)
                signer = (sender as SBXMLSig.TElXMLSigner);
            else
                signer = null;
            signature = SignXMLExternally(signer, data);
        }

        /// <summary>This event is fired by the signature processor when the data needs to be signed remotely.</summary>
        /// <param name="sender">The <see cref="SBCAdES.TElCAdESSignatureProcessor">TElCAdESSignatureProcessor</see> object that creates the signature.</param>
        /// <param name="data">The data to be signed.</param>
        /// <param name="signature">The digital signature of the data.</param>
        protected void CAdESRemoteSign(object sender, byte[] data, ref byte[] signature)
        {
            // The handler SetupProcessor attaches in remote mode, and its result replaces
            // signature. A sender that is not a processor becomes null, so SignCAdESExternally
            // sends no hash name or parameters.
            SBCAdES.TElCAdESSignatureProcessor processor;
            if (sender is SBCAdES.TElCAdESSignatureProcessor)
                processor = (sender as SBCAdES.TElCAdESSignatureProcessor);
            else
                processor = null;
            signature = SignCAdESExternally(processor, data);
        }

        /// <summary>Contains the names of the files and wildcards to be included into the container.</summary>
        public string h() => inputFiles.Text;

        /// <summary>
        /// Replaces the whole input list through its Text; h() reads it back the same way.
        /// </summary>
        public void oP(string value) => inputFiles.Text = value;

        /// <summary>Stream for the data to be signed, or NULL if the data is not streamed.</summary>
        public System.IO.Stream E() => inputStream;

        /// <summary>Stream for the data to be signed, or NULL if the data is not streamed.</summary>
        public void oF(System.IO.Stream value) => inputStream = value;

        /// <summary>Stores the data that should be included into the container.</summary>
        public byte[] W() => inputData;

        /// <summary>Stores the data that should be included into the container.</summary>
        public void oK(byte[] value) => inputData = sbx220k.jV.jB(value);

        /// <summary>The name under which the data or the stream is stored in the container.</summary>
        public string p() => dataFileName;

        /// <summary>The name under which the data or the stream is stored in the container.</summary>
        public void oC(string value) => dataFileName = value;

        /// <summary>The certificate and the private key for the signer.</summary>
        public ZR L() => signingCertificate;

        /// <summary>The certificate and the private key for the signer.</summary>
        public void oy(ZR value)
        {
            // The previous certificate goes to jV.p first. A non-null value is cloned into a new
            // ZR, so signingCertificate never holds the caller's object. With null, no new ZR
            // takes its place.
            object obj = signingCertificate;
            sbx220k.jV.p(ref obj);
            signingCertificate = (ZR)obj;
            if (value != null)
            {
                signingCertificate = new ZR();
                value.H.Clone((SBX509.TElX509Certificate)(signingCertificate.H), true);
            }

        }

        /// <summary>The chain of certificates used for signing.</summary>
        public ZL M() => assignedChain;

        /// <summary>The chain of certificates used for signing.</summary>
        public void ow(ZL value)
        {
            // Passing the object M() already returns changes nothing. Any other non-null chain is
            // copied into the internal certificateChain with aC, and M() then returns that
            // internal object, not the one passed in. Null clears the internal chain and makes M()
            // return null.
            if (value != assignedChain)
            {
                if (value != null)
                {
                    certificateChain.aC((jk)value);
                    assignedChain = certificateChain;
                }

                else
                {
                    certificateChain.Clear();
                    assignedChain = null;
                }

            }

        }

        /// <summary>The settings of the external signer used for the server-side signing.</summary>
        public ZG t() => externalSigner;

        /// <summary>Contains the address of the TSP server to be used for timestamping.</summary>
        public string q() => signingHelper.I();

        /// <summary>Contains the address of the TSP server to be used for timestamping.</summary>
        public void oe(string value) => signingHelper.bS(value);

        /// <summary>
        /// Returns the settings object itself, so values written through ji(), such as the
        /// validator results stored by UpgradeSignature, land on this same instance.
        /// </summary>
        public bkm f() => signingSettings;

        /// <summary>
        /// Reads a named setting. flt is asked first and signingHelper second, so a name either of
        /// them knows never reaches the local names. The local names are converted to text through
        /// DS(), and any other name goes to the base class. Each CmsOpt name is read through ji().V
        /// with the same bit ApplySigningOption uses.
        /// </summary>
        protected override string aF(string name)
        {
            if (flt.DN(name))
                return flt.Da(name);
            else if (signingHelper.DN(name))
                return signingHelper.Da(name);
            else if (sbx220k.jV.Y(name, "PolicyUNOrganization"))
                return DS().Dx(signingHelper.oz());
            else if (sbx220k.jV.Y(name, "PolicyUNNumbers"))
                return DS().Dx(signingHelper.oV());
            else if (sbx220k.jV.Y(name, "PolicyExplicitText"))
                return DS().Dx(signingHelper.oI());
            else if (sbx220k.jV.Y(name, "IgnoreChainValidationErrors"))
                return DS().Dx(Ry());
            else if (sbx220k.jV.Y(name, "ContentType"))
                return DS().Dx(contentType);
            else if (sbx220k.jV.Y(name, "UseUTF8Filenames"))
                return DS().Dx(fmj);
            else if (sbx220k.jV.Y(name, "GenerateMetaInfEntry"))
                return DS().Dx(generateMetaInfEntry);
            else if (sbx220k.jV.Y(name, "ASiCOptions"))
                return DS().Dx(bVS.V(asicOptions));
            else if (sbx220k.jV.Y(name, "TempPath"))
                return DS().Dx(fmb);
            else if (sbx220k.jV.Y(name, "AsyncDocumentID"))
                return DS().Dx(externalSigner.g());
            else if (sbx220k.jV.Y(name, "RefMimeType"))
                return DS().Dx(refMimeType);
            else if (sbx220k.jV.Y(name, "RefHashAlgorithm"))
                return DS().Dx(refHashAlgorithm);
            else if (sbx220k.jV.Y(name, "XmlRefID"))
                return DS().Dx(xmlRefId);
            else if (sbx220k.jV.Y(name, "CmsOptInsertMessageDigests"))
                return DS().Dx(ji().V(1));
            else if (sbx220k.jV.Y(name, "CmsOptInsertSigningTime"))
                return DS().Dx(ji().V(2));
            else if (sbx220k.jV.Y(name, "CmsOptInsertContentType"))
                return DS().Dx(ji().V(4));
            else if (sbx220k.jV.Y(name, "CmsOptUseGeneralizedTimeFormat"))
                return DS().Dx(ji().V(8));
            else if (sbx220k.jV.Y(name, "CmsOptIncludeCertToMessage"))
                return DS().Dx(ji().V(16));
            else if (sbx220k.jV.Y(name, "CmsOptIncludeCertToAttributes"))
                return DS().Dx(ji().V(32));
            else if (sbx220k.jV.Y(name, "CmsOptImzagerMIMCompatibility"))
                return DS().Dx(ji().V(64));
            else if (sbx220k.jV.Y(name, "CmsOptForceSigningCertificateV2Usage"))
                return DS().Dx(ji().V(128));
            else if (sbx220k.jV.Y(name, "CmsOptAnnexKArchiveTimestampV2Mode"))
                return DS().Dx(ji().V(256));
            else if (sbx220k.jV.Y(name, "CmsOptDigitPADSSCompatibility"))
                return DS().Dx(ji().V(512));
            else if (sbx220k.jV.Y(name, "CmsOptCompareRDNAsStrings"))
                return DS().Dx(ji().V(1024));
            else if (sbx220k.jV.Y(name, "CmsOptIgnoreDERReqInArchiveTimestamps"))
                return DS().Dx(ji().V(2048));
            else if (sbx220k.jV.Y(name, "CmsOptSkipEnvContentInfoOnSigArchival"))
                return DS().Dx(ji().V(4096));
            else if (sbx220k.jV.Y(name, "CmsOptUseGenericSigAlgorithmOIDs"))
                return DS().Dx(ji().V(8192));
            else if (sbx220k.jV.Y(name, "CmsOptUsePlainContentForTimestampHashes"))
                return DS().Dx(ji().V(16384));
            else if (sbx220k.jV.Y(name, "CmsOptUseATSHashIndexV1"))
                return DS().Dx(ji().V(32768));
            else if (sbx220k.jV.Y(name, "CmsOptCheckATSHashIndexElements"))
                return DS().Dx(ji().V(65536));
            else if (sbx220k.jV.Y(name, "CmsOptDEREncodeContentForATSv2"))
                return DS().Dx(ji().V(131072));
            else
                return base.aF(name);
        }

        /// <summary>
        /// Writes a named setting in the same lookup order as aF, so reading and writing a name
        /// reach the same place. Text is parsed through DS(). PolicyUNNumbers becomes an int array,
        /// the flags become booleans, and ASiCOptions goes through bVS.h. Each CmsOpt name passes
        /// its bit and the parsed flag to ji().u.
        /// </summary>
        protected override void m(string name, string value)
        {
            if (flt.DN(name))
                flt.aR(name, value);
            else if (signingHelper.DN(name))
                signingHelper.aR(name, value);
            else if (sbx220k.jV.Y(name, "PolicyUNOrganization"))
                signingHelper.bj(DS().Dj(value));
            else if (sbx220k.jV.Y(name, "PolicyUNNumbers"))
                signingHelper.bI(DS().q(value, new int[0]));
            else if (sbx220k.jV.Y(name, "PolicyExplicitText"))
                signingHelper.bN(DS().Dj(value));
            else if (sbx220k.jV.Y(name, "IgnoreChainValidationErrors"))
                jq(DS().DQ(value));
            else if (sbx220k.jV.Y(name, "ContentType"))
                contentType = DS().Dj(value);
            else if (sbx220k.jV.Y(name, "UseUTF8Filenames"))
                fmj = DS().DQ(value);
            else if (sbx220k.jV.Y(name, "GenerateMetaInfEntry"))
                generateMetaInfEntry = DS().DQ(value);
            else if (sbx220k.jV.Y(name, "ASiCOptions"))
                asicOptions = bVS.h(DS().Dj(value));
            else if (sbx220k.jV.Y(name, "TempPath"))
                fmb = DS().Dj(value);
            else if (sbx220k.jV.Y(name, "AsyncDocumentID"))
                externalSigner.ox(DS().Dj(value));
            else if (sbx220k.jV.Y(name, "RefMimeType"))
                refMimeType = DS().Dj(value);
            else if (sbx220k.jV.Y(name, "RefHashAlgorithm"))
                refHashAlgorithm = DS().Dj(value);
            else if (sbx220k.jV.Y(name, "XmlRefID"))
                xmlRefId = DS().Dj(value);
            else if (sbx220k.jV.Y(name, "CmsOptInsertMessageDigests"))
                ji().u(1, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptInsertSigningTime"))
                ji().u(2, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptInsertContentType"))
                ji().u(4, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptUseGeneralizedTimeFormat"))
                ji().u(8, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptIncludeCertToMessage"))
                ji().u(16, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptIncludeCertToAttributes"))
                ji().u(32, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptImzagerMIMCompatibility"))
                ji().u(64, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptForceSigningCertificateV2Usage"))
                ji().u(128, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptAnnexKArchiveTimestampV2Mode"))
                ji().u(256, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptDigitPADSSCompatibility"))
                ji().u(512, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptCompareRDNAsStrings"))
                ji().u(1024, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptIgnoreDERReqInArchiveTimestamps"))
                ji().u(2048, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptSkipEnvContentInfoOnSigArchival"))
                ji().u(4096, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptUseGenericSigAlgorithmOIDs"))
                ji().u(8192, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptUsePlainContentForTimestampHashes"))
                ji().u(16384, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptUseATSHashIndexV1"))
                ji().u(32768, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptCheckATSHashIndexElements"))
                ji().u(65536, DS().DQ(value));
            else if (sbx220k.jV.Y(name, "CmsOptDEREncodeContentForATSv2"))
                ji().u(131072, DS().DQ(value));
            else
                base.m(name, value);
        }

        /// <summary>Creates the class instance</summary>
        /// <param name="component">The owner of this object.</param>
        /// <param name="parameter">An additional object passed to the base class.</param>
        public bVR(object component, object parameter) : base(component, parameter)
        {
            // When component is not an IASiCSignerEvents, owner stays null and every Fire* forwarding below does
            // nothing.
            if (component is IASiCSignerEvents)
            {
                this.owner = (IASiCSignerEvents)component;
            }

            // inputData is not assigned here and starts as null, which CollectInputFiles and
            // AddInputFiles treat as no data.
            inputFiles = new SBStringList.TElStringList();
            inputStream = null;
            signingCertificate = null;
            certificateChain = new ZL();
            assignedChain = certificateChain;
            // This storage has no component owner; it is emptied and refilled for each signature.
            certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            contentType = "";
            spareFlag = false;
            signingHelper = new bLI();
            // signingHelper's events come back to this class. Its validation, timestamp-request
            // and TLS events go to H, m, OnTimestampRequest, DT, B, oQ and OnTLSCertNeeded. The
            // events of its p() object go to i, e, l, Do and the same TLS handlers. These routes
            // let owner see events raised during CAdES and XAdES work.
            signingHelper.Rk(new bLG(H));
            signingHelper.M(new eZ(this.m));
            signingHelper.RV(new bLN(this.OnTimestampRequest));
            signingHelper.V(new dq(DT));
            signingHelper.u(new db(B));
            signingHelper.f(new dR(oQ));
            signingHelper.Y(new dL(this.OnTLSCertNeeded));
            signingHelper.p().V(new ZW(i));
            signingHelper.p().u(new Zf(this.e));
            signingHelper.p().f(new Zk(l));
            signingHelper.p().Y(new ZV(Do));
            signingHelper.p().Z(new ZC(DT));
            signingHelper.p().rt(new ZO(B));
            signingHelper.p().rr(new ZP(oQ));
            signingHelper.p().rN(new ZA(this.OnTLSCertNeeded));
            externalSigner = new ZG();
            signingSettings = new bkm();
            asyncState = null;
            asyncSigning = false;
            externalSigning = false;
            refHashAlgorithm = "";
            refMimeType = "";
            xmlRefId = "";
            // GenerateMetaInfEntry starts true and asicOptions at 0; TT() copies both onto every
            // container.
            generateMetaInfEntry = true;
            asicOptions = 0;
            fmk = false;
            processingCAdES = false;
        }

        /// <summary>Releases the objects owned by this instance.</summary>
        public override void DG()
        {
            // Each owned object goes to jV.p and its field is reassigned from the result; the base
            // class runs last. inputStream and inputData are not among these objects.
            object obj = inputFiles;
            sbx220k.jV.p(ref obj);
            inputFiles = (SBStringList.TElStringList)obj;
            obj = signingCertificate;
            sbx220k.jV.p(ref obj);
            signingCertificate = (ZR)obj;
            obj = certificateChain;
            sbx220k.jV.p(ref obj);
            certificateChain = (ZL)obj;
            obj = certStorage;
            sbx220k.jV.p(ref obj);
            certStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
            obj = externalSigner;
            sbx220k.jV.p(ref obj);
            externalSigner = (ZG)obj;
            obj = signingHelper;
            sbx220k.jV.p(ref obj);
            signingHelper = (bLI)obj;
            obj = signingSettings;
            sbx220k.jV.p(ref obj);
            signingSettings = (bkm)obj;
            base.DG();
        }

        /// <summary>
        /// Switches to the opened-container mode used by SignOpened, UpgradeOpened and
        /// TimestampOpened. inputSet is computed as allowEmpty is in SignNew; when it is true, the
        /// jV.n call with the shown message follows. Otherwise s(fmf) runs and fmd is set. From
        /// then on jG, jj, Y and f take the opened paths, and oB and ol reach their 'not supported
        /// in edit mode' calls.
        /// </summary>
        public void Z()
        {
            bool inputSet;
            if (SBStrUtils.__Global.StringIsEmpty(flv) ? w != null : true)
                inputSet = true;
            else
                inputSet = ((fly != null) ? fly.Length : 0) > 0;
            if (inputSet)
                sbx220k.jV.n(1048578, "Either input filename or input stream should be specified, but not both");
            s(fmf);
            fmd = true;
        }

        /// <summary>Adds a timestamp of the given type to the signature with the given index.</summary>
        public void Y(int index, int timestampType)
        {
            // Every timestamp needs a TSP address, so js() is tested before either variant runs;
            // fmd then chooses the opened path or the TimestampNew path.
            if (sbx220k.jV.V(js()))
                sbx220k.jV.n(1048578, "No timestamp server specified");
            if (fmd)
                TimestampOpened(index, timestampType);
            else
                TimestampNew(index, timestampType);
        }

        /// <summary>This method adds a signature using the configured certificate.</summary>
        public void jG()
        {
            // Local signing with signingCertificate; fmd decides between SignOpened and the
            // SignNew path.
            if (fmd)
                SignOpened(false);
            else
                SignNew(false, false);
        }

        /// <summary>This method adds a signature whose value is produced by an external signer.</summary>
        public void jj()
        {
            // External signing in either mode: the remote-sign handlers get the signature value
            // from owner's FireExternalSign.
            if (fmd)
                SignOpened(true);
            else
                SignNew(true, false);
        }

        /// <summary>This method initiates the asynchronous signing process and returns the async request.</summary>
        public string jK()
        {
            // Starts async signing on a new container and returns the pending state as text.
            // SignNew runs in async mode, so the signing events leave a DC state in asyncState.
            // That state is written to a memory stream, as JSON when externalSigner.r() is 4 and
            // as XML otherwise, and returned as a UTF-8 string. asyncState goes to jV.p in finally
            // even when SignNew fails.
            System.IO.MemoryStream stream;
            object obj;
            try
            {
                SignNew(false, true);
                stream = new System.IO.MemoryStream();
                try
                {
                    if (externalSigner.r() == 4)
                        asyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                    else
                        asyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                    return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
                }
                finally
                {
                    obj = stream;
                    sbx220k.jV.p(ref obj);
                    stream = (System.IO.MemoryStream)obj;
                }

            }
            finally
            {
                obj = asyncState;
                sbx220k.jV.p(ref obj);
                asyncState = (SBDC.TElDCAsyncState)obj;
            }

        }

        /// <summary>This method completes the asynchronous signing operation.</summary>
        /// <param name="state">The async response obtained from the server.</param>
        public void oB(string state)
        {
            // Completes an async signature from the server's response. The state is parsed with
            // bqq.C using externalSigner's document ID and JSON flag, and a new container from
            // TT() is filled by V(container). Only the last signature is completed: for CAdES its
            // last CMS entry, for XAdES its XML document, with the signing certificate from the
            // response set as key data. The container then goes to t(container, false) and is
            // closed.
            if (fmd)
                sbx220k.jV.h("Method not supported in edit mode");
            SBDC.TElDCAsyncState asyncResponse = bqq.C(state, externalSigner.g(), externalSigner.r() == 4);
            SBASiCContainer.TElASiCContainer container = this.TT();
            try
            {
                V(container);
                // With no signatures, the jV.h call follows; a last signature of any other kind
                // reaches the same message in the final else.
                if (container.ASiCSignatureCount <= 0)
                    sbx220k.jV.h("No signature found to complete the asynchronous signing");
                try
                {
                    SBASiCContainer.TElASiCSignature signature = container.get_ASiCSignatures(container.ASiCSignatureCount - 1);
                    if (signature is SBASiCContainer.TElASiCCAdESSignature)
                    {
                        SBASiCContainer.TElASiCCAdESSignature cadesSignature = (signature as SBASiCContainer.TElASiCCAdESSignature);

                        SBCMS.TElCMSSignature cms = cadesSignature[cadesSignature.SignatureEntryCount - 1].Signature;
                        d(0, "ASiCSigner.BeforeCompleteSign.CMSSignature", cms);
                        cms.CompleteAsyncSign(asyncResponse);
                        d(0, "ASiCSigner.AfterCompleteSign.CMSSignature", cms);
                        cadesSignature.UpdateSignature();
                    }
                    else if (signature is SBASiCContainer.TElASiCXAdESSignature)
                    {
                        SBASiCContainer.TElASiCXAdESSignature xadesSignature = (signature as SBASiCContainer.TElASiCXAdESSignature);

                        SBX509.TElX509Certificate certificate = null;
                        SBXMLSec.TElXMLKeyInfoX509Data keyData = null;
                        SBXMLSig.TElXMLSigner signer = new SBXMLSig.TElXMLSigner((System.ComponentModel.Component)null);
                        try
                        {
                            certificate = SBXMLUtils.__Global.ExtractSigningCertificateFromAsyncState(asyncResponse);
                            // When the response yields no certificate, the signer completes
                            // without key data.
                            if (certificate != null)
                            {
                                keyData = new SBXMLSec.TElXMLKeyInfoX509Data(false);
                                keyData.IncludeKeyValue = false;
                                keyData.Certificate = certificate;
                                signer.KeyData = keyData;
                            }

                            d(0, "XMLSigner.BeforeCompleteAsyncSign.XMLSigner", signer);
                            signer.CompleteAsyncSign(xadesSignature.XMLDocument, asyncResponse);
                        }
                        finally
                        {
                            object obj = signer;
                            sbx220k.jV.p(ref obj);
                            signer = (SBXMLSig.TElXMLSigner)obj;
                            obj = keyData;
                            sbx220k.jV.p(ref obj);
                            keyData = (SBXMLSec.TElXMLKeyInfoX509Data)obj;
                            obj = certificate;
                            sbx220k.jV.p(ref obj);
                            certificate = (SBX509.TElX509Certificate)obj;
                        }
                        xadesSignature.UpdateSignature();
                    }
                    else
                        sbx220k.jV.h("No signature found to complete the asynchronous signing");
                }
                catch (jP)
                {
                    throw ;
                }
                catch (System.Exception ex)
                {
                    Hf.b(ex, "Failed to sign data");
                }
                t(container, false);
                container.Close();
            }
            finally
            {
                signingHelper.oo();
                object obj = asyncResponse;
                sbx220k.jV.p(ref obj);
                asyncResponse = (SBDC.TElDCAsyncState)obj;
                obj = container;
                sbx220k.jV.p(ref obj);
                container = (SBASiCContainer.TElASiCContainer)obj;
            }

        }

        /// <summary>This method extracts the additional data stored in an async state.</summary>
        /// <param name="state">The async request or response.</param>
        public string ol(string state)
        {
            // Parses the state as oB does, without touching any container, and returns the
            // additional data it carries as a UTF-8 string. It is also unavailable in the opened
            // mode.
            if (fmd)
                sbx220k.jV.h("Method not supported in edit mode");
            SBDC.TElDCAsyncState asyncResponse = bqq.C(state, externalSigner.g(), externalSigner.r() == 4);
            try
            {
                d(0, "ASiCSigner.BeforeExtractAsyncData.AsyncState", asyncResponse);
                byte[] data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(asyncResponse);
                return SBStrUtils.__Global.UTF8ToStr(data);
            }
            finally
            {
                object obj = asyncResponse;
                sbx220k.jV.p(ref obj);
                asyncResponse = (SBDC.TElDCAsyncState)obj;
            }

        }

        /// <summary>Upgrades the signature with the given index to a higher level.</summary>
        public void f(int index, int level)
        {
            // Upgrade entry point; fmd chooses between UpgradeOpened and UpgradeNew. level applies
            // to XAdES targets, while CAdES targets use ji().fln.
            if (fmd)
                UpgradeOpened(index, level);
            else
                UpgradeNew(index, level);
        }

        /// <summary>Adds the current input data to the container and clears the input files, stream, data and data file name.</summary>
        public void jV()
        {
            // Adds the currently set inputs to fls at once, without signing, then empties
            // inputFiles, inputStream, inputData and dataFileName. A later call therefore adds
            // only inputs set after this one. allowEmpty is computed as in SignNew.
            bool allowEmpty;
            if (SBStrUtils.__Global.StringIsEmpty(flv) ? w != null : true)
                allowEmpty = true;
            else
                allowEmpty = ((fly != null) ? fly.Length : 0) > 0;
            SBStringList.TElStringList files = CollectInputFiles(allowEmpty);
            try
            {
                try
                {
                    AddInputFiles(files);
                }
                catch (jP)
                {
                    throw ;
                }
                catch (System.Exception ex)
                {
                    Hf.dK(ex);
                }
                
                inputFiles.Clear();
                inputStream = null;
                inputData = sbx220k.jV.A();
                dataFileName = "";
            }
            finally
            {
                object obj = files;
                sbx220k.jV.p(ref obj);
                files = (SBStringList.TElStringList)obj;
            }

        }

        /// <summary>Contains the address of the TSP server to be used for timestamping.</summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string js()
        {
            // Same value as q(), the TSP address kept in signingHelper; Y and UpgradeSignature
            // test it.
            return q();
        }

        /// <summary>The settings of the external signer used for the server-side signing.</summary>
        [System.Runtime.CompilerServices.SpecialName]
        public ZG jo()
        {
            // Same object as t(); the remote and async paths reach externalSigner through it.
            return t();
        }

        /// <summary>The signing settings.</summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bkm ji()
        {
            // Same object as f(); all reads of the kind, level, hash and option masks in this
            // class go through it.
            return f();
        }

        /// <summary>
        /// Returns the shared wR instance; aF and m convert values to and from text through it.
        /// </summary>
        public override jW.CJ DS() => bVR.wR.Instance;

        /// <summary>
        /// Forces one option bit. If flq has it, the bit is ORed in; otherwise, if flr has it, the
        /// bit is cleared; otherwise it is left as it is. flq wins when both have the bit. Example:
        /// SigningOptions 5 with option 4 only in flr gives 1, and option 2 in flq then gives 3.
        /// </summary>
        private void ApplySigningOption(int option, SBCMS.TElCMSSignature signature)
        {
            if ((ji().flq & option) == option)
                signature.SigningOptions = signature.SigningOptions | option;
            else if ((ji().flr & option) == option)
                signature.SigningOptions = signature.SigningOptions & ~option;
        }

        /// <summary>
        /// Factory descriptor for bVR. Dv reports the type, i builds a bVR from a component and a
        /// parameter, and Instance is the single object the static constructor creates and DS()
        /// returns.
        /// </summary>
        public class wR : bVq.wd
        {
            public override Type Dv() => typeof(bVR);

            internal static readonly bVR.wR Instance;

            static wR() => Instance = new bVR.wR();
            public override object i(object component, object parameter) => new bVR(component, parameter);
            public override void DC() => base.DC();

            public override void Dy() => base.Dy();
        }
    }
}
