/*
 * Signs, timestamps and updates PDF documents with PAdES signatures, and exposes the signing
 * options both as typed properties and as named string settings. A one-shot action opens the input
 * through OpenPDFDocument and loads its signatures, then configures an advanced public-key
 * security handler and a new or empty-field signature from this object's fields, and
 * ClosePDFDocument either saves or starts an asynchronous operation before freeing the document
 * and writing output. Edit mode splits these steps: Open keeps the document loaded, Sign or
 * SignExternal builds one handler held in FHandler, and Close saves and releases it. Library
 * callbacks for certificate validation, remote signing, timestamping and widget preparation are
 * passed back to the owner through FEvents. ValidationContextStore holds the validation, network
 * and revocation settings that these paths share.
 */
using System;
using System.Globalization;
using System.IO;

namespace CadesSigning
{
    [Component("PDFSigner", 2050, "")]
    public class PdfSigner : PdfSignatureProcessorBase
    {
        /// <summary>
        /// Owner's event sink, set in the constructor only when the owner implements
        /// IDocumentEvents2; every Raise and Fire method below checks it for null and does nothing
        /// without it.
        /// </summary>
        protected internal IDocumentEvents2 FEvents;
        /// <summary>
        /// Timestamp client created once in the constructor with its before-request,
        /// timestamp-needed and error events wired to this class; each signing or update path
        /// reconfigures it before assigning it to a handler.
        /// </summary>
        protected internal TspClient FTspClient;
        /// <summary>
        /// Handler of the edit-mode signing session. A non-null value means Sign or SignExternal
        /// has already run since Open, which SignInEditMode refuses to repeat; Close and Dispose
        /// release it.
        /// </summary>
        protected internal SBPAdES.TElPDFAdvancedPublicKeySecurityHandler FHandler;
        /// <summary>
        /// Hash algorithm name handed to the timestamp client's Configure call; empty by default.
        /// </summary>
        protected internal string FTspHashAlgorithm;
        /// <summary>
        /// Request policy OID in text form; HandleBeforeTimestamp converts it to OID bytes, or
        /// sends an empty policy when this is empty.
        /// </summary>
        protected internal string FTspReqPolicy;
        /// <summary>
        /// Attempt count pushed into the timestamp client before each request and again after each
        /// reported error, so a failed attempt cannot leave a changed count behind.
        /// </summary>
        protected internal int FTspAttemptCount;
        /// <summary>
        /// Owned clone of the certificate passed to SetSigningCertificate, or null when none is
        /// set; its private key must exist for local signing.
        /// </summary>
        protected internal CertificateInfo FSigningCertificate;
        /// <summary>
        /// Collection owned by this object; SetSigningChain copies into it rather than keeping the
        /// caller's collection.
        /// </summary>
        protected internal CertificateCollection FOwnSigningChain;
        /// <summary>
        /// Either points at FOwnSigningChain or is null after the chain was cleared; signing copies
        /// it into FNativeCertificates after the signing certificate.
        /// </summary>
        protected internal CertificateCollection FSigningChain;
        /// <summary>
        /// Scratch certificate store handed to the handler. Each signing run clears it and fills it
        /// with the signing certificate first and then the chain, so index 0 is the signing
        /// certificate whenever one is set; CleanupAfterSigning empties it again.
        /// </summary>
        protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeCertificates;
        /// <summary>
        /// Wraps the library signature object whose widget and build properties many settings read
        /// and write; FWidget points to the same native signature.
        /// </summary>
        protected internal SignatureWrapper FSignature;
        /// <summary>
        /// Widget appearance settings; the constructor binds its FSignature to
        /// FSignature.NativeSignature, so both wrappers edit one native object.
        /// </summary>
        protected internal WidgetAnnotation FWidget;
        /// <summary>
        /// Timestamp server address; empty means no timestamp unless a profile or update path
        /// supplies its own address.
        /// </summary>
        protected internal string FTimestampServer;
        /// <summary>
        /// Encoded timestamp reply supplied by the owner, either through the TimestampResponse
        /// setting while the TimestampRequest notification runs or through the TimestampRequest
        /// event; it is cleared before every request.
        /// </summary>
        protected internal string FTimestampResponse;
        /// <summary>
        /// When set, known certificates, CRLs and OCSP responses from ValidationContextStore are
        /// copied into the handler's custom revocation info.
        /// </summary>
        protected internal bool FIncludeRevocationInfo;
        protected internal bool FDeepValidation;
        protected internal bool FAutoCollectRevocationInfo;
        protected internal bool FIncludeRevocationInfoToAdbeAttribute;
        /// <summary>
        /// Library strategy for reserving signature space; the public setter maps the integers 0 to
        /// 3 onto it.
        /// </summary>
        protected internal SBPAdES.TSBPAdESSignatureSizeEstimationStrategy FSignatureSizeEstimationStrategy;
        /// <summary>
        /// Byte size the handler uses with the predefined-size strategy.
        /// </summary>
        protected internal int FPredefinedSignatureSize;
        /// <summary>
        /// Additional space reserved in the signature object, copied to each new signature.
        /// </summary>
        protected internal int FExtraSpace;
        protected internal bool FIgnoreTimestampFailure;
        protected internal bool FUsePSS;
        protected internal string FSchemeParams;
        protected internal string FProfile;
        /// <summary>
        /// When set, Open and SignDocument validate all existing signatures right after loading,
        /// provided there are any.
        /// </summary>
        protected internal bool FValidateOnOpen;
        protected internal bool FOfflineMode;
        /// <summary>
        /// Index of an empty signature field to sign, or -1 to add a new field; a match on
        /// FEmptyFullFieldName overwrites it during signing.
        /// </summary>
        protected internal int FEmptyFieldIndex;
        /// <summary>
        /// Full field name looked up among the empty signature fields; when it matches, the found
        /// index replaces FEmptyFieldIndex and stays there for later runs.
        /// </summary>
        protected internal string FEmptyFullFieldName;
        protected internal string FPolicyURI;
        protected internal string FPolicyUNOrganization;
        /// <summary>
        /// Notice numbers written into the user-notice policy qualifier; never null after
        /// construction, though the writers still guard against null.
        /// </summary>
        protected internal int[] FPolicyUNNumbers;
        protected internal string FPolicyExplicitText;
        /// <summary>
        /// Comma-separated commitment types or OIDs added as a commitment-type-indication attribute
        /// before signing.
        /// </summary>
        protected internal string FCommitments;
        /// <summary>
        /// Bit set copied to the document's AssemblyOptions; defaults to 1 in the constructor.
        /// </summary>
        protected internal int FAssemblyOptions;
        /// <summary>
        /// Bit set copied to each new signature's Options.
        /// </summary>
        protected internal int FSignatureOptions;
        /// <summary>
        /// Bit set copied to the handler's PAdESOptions; its default value comes from the
        /// constructor.
        /// </summary>
        protected internal int FPAdESOptions;
        protected internal SBPAdES.TSBPAdESExtensionIdentifierMode FExtensionIdentifierMode;
        protected internal bool FUseLegacyVisualStyle;
        protected internal bool FAutoRotateSignature;
        /// <summary>
        /// External and asynchronous signing options: key ID and secret, async sign method, async
        /// mode, document ID and hash settings used by the DC and remote paths.
        /// </summary>
        protected internal CrlManagerOptions FExternalCrypto;
        /// <summary>
        /// Transparent color value, -1 meaning unset; setting it resets the X and Y coordinate pair
        /// to -1.
        /// </summary>
        protected internal int FTransparentColor;
        /// <summary>
        /// X coordinate of a pixel whose color is treated as transparent; -1 together with Y means
        /// unset.
        /// </summary>
        protected internal int FTransparentColorX;
        protected internal int FTransparentColorY;
        /// <summary>
        /// Tolerance for the transparent color, clamped to zero or more by the setter.
        /// </summary>
        protected internal int FTransparentColorDelta;
        /// <summary>
        /// Text object encoding switch; the value 2 makes signatures use hex encoding for strings.
        /// </summary>
        protected internal int FTextObjEncoding;
        /// <summary>
        /// Directory holding font files; when set, SetupSignature embeds the named font from it
        /// with AddTrueTypeFont.
        /// </summary>
        protected internal string FFontDir;
        /// <summary>
        /// Lazily created cache of loaded font files keyed by resolved file name, each entry owning
        /// a TElOTFFileInfo that Dispose frees.
        /// </summary>
        protected internal SBStringList.TElStringList FCachedFonts;
        /// <summary>
        /// Lazily built list of system font directories searched by GetTrueTypeFont; the FontPaths
        /// setting can replace it.
        /// </summary>
        protected internal SBStringList.TElStringList FFontPaths;
        /// <summary>
        /// Lazily built name-to-path list of system fonts used to resolve bare font names.
        /// </summary>
        protected internal SBStringList.TElStringList FFontNamesWithPaths;
        protected internal bool FCollectRevInfoForTimestamps;
        /// <summary>
        /// Whether the widget being prepared is the last one; exposed as a setting so the owner can
        /// change it while the SignatureWidgetPrepare notification runs.
        /// </summary>
        protected internal bool FLastSignatureWidget;
        /// <summary>
        /// Update mode; the text TimestampOnly, compared case-insensitively, makes Update only
        /// timestamp the chosen signature.
        /// </summary>
        protected internal string FUpdateKind;
        /// <summary>
        /// Bit 1 adds a PDF/A-1 output intent and bit 2 a PDF/X output intent when SetupDocument
        /// runs.
        /// </summary>
        protected internal int FAddOutputIntents;
        /// <summary>
        /// CRLF-separated OID=hex lines turned into custom signed CMS attributes before signing.
        /// </summary>
        protected internal string FNewCustomSignedAttributes;
        /// <summary>
        /// Same format as the signed list, written into the unsigned attributes instead.
        /// </summary>
        protected internal string FNewCustomUnsignedAttributes;

        /// <summary>
        /// Frees any owned object through ErrorUtils.FreeAndNil and writes the cleared reference
        /// back into the typed variable, so fields and locals can be passed without manual casts.
        /// </summary>
        private static void Release<T>(ref T obj) where T : class
        {
            // FreeAndNil takes an object reference, so the value goes through an untyped local and
            // is cast back after the call.
            object o = obj;
            ErrorUtils.FreeAndNil(ref o);
            obj = (T)o;
        }

        private static bool IsHttpOrVirtual(string url)
        {
            return SBStrUtils.__Global.StringStartsWith(url, "http://", true)
                || SBStrUtils.__Global.StringStartsWith(url, "https://", true)
                || SBStrUtils.__Global.StringStartsWith(url, "virtual://", true);
        }

        /// <summary>
        /// Compares the configured profile with the given name, ignoring case, so pades.baseline-b
        /// matches PAdES.BASELINE-B.
        /// </summary>
        private bool IsProfile(string name)
        {
            return SBStrUtils.__Global.StringEquals(FProfile, name, true);
        }

        /// <summary>
        /// Rebuilds the handler's custom revocation info from the known certificates, CRLs and OCSP
        /// responses kept in ValidationContextStore; the target is cleared first, so repeated calls
        /// do not duplicate entries.
        /// </summary>
        protected internal void CopyToLocalRevInfo(SBPDF.TElPDFPublicKeyRevocationInfo RevocationInfo)
        {
            byte[] data = null;
            RevocationInfo.Clear();
            CertificateCopier.CopyCertificates(ValidationContextStore.KnownCertificates, (SBCustomCertStorage.TElCustomCertStorage)RevocationInfo.Certificates, false, true);
            // Each known CRL gets a new slot and its native CRL is assigned into it.
            for (int i = 0; i < ValidationContextStore.KnownCRLs.Count; i++)
            {
                int index = RevocationInfo.AddCRL();
                RevocationInfo[index].Assign(ValidationContextStore.KnownCRLs[i].NativeCRL);
            }
            // Each OCSP response is serialized in its basic form into the shared data buffer and
            // stored as raw bytes in a new response slot.
            for (int i = 0; i < ValidationContextStore.KnownOCSPs.Count; i++)
            {
                int index = RevocationInfo.AddOCSPResponse();
                int size = 0;
                // The buffer is sized from the length SaveBasic reports back through its ref size
                // argument, filled by the next call, and trimmed to the final length before being
                // stored.
                SBUtils.__Global.SetLength(ref data, size);
                ValidationContextStore.KnownOCSPs[i].NativeResponse.SaveBasic(ref data, 0, ref size);
                SBUtils.__Global.SetLength(ref data, size);
                ValidationContextStore.KnownOCSPs[i].NativeResponse.SaveBasic(ref data, 0, ref size);
                SBUtils.__Global.SetLength(ref data, size);
                RevocationInfo.set_OCSPResponses(index, data);
            }
        }

        /// <summary>
        /// Resets the per-run state, creates a fresh library document with its event handlers, and
        /// opens the prepared input stream; on failure everything acquired so far is freed and the
        /// error is reported.
        /// </summary>
        protected internal void OpenPDFDocument()
        {
            // Cleared here so that only changes made while this document is open, such as
            // attachments, count as pending work.
            processingStarted = false;
            // Validation results start empty because the certificate validator callback appends
            // its log text to this message.
            FSignature.validationMessage = "";
            FSignature.FChainValidationResult = SBX509.TSBCertificateValidity.cvChainUnvalidated;
            FSignature.chainResultCode = 0;
            CustomSignedAttributesText = "";
            CustomUnsignedAttributesText = "";
            // Sets up the input stream that Open reads below.
            PrepareInputStream();
            FPDFDocument = new SBPDF.TElPDFDocument();
            try
            {
                FPDFDocument.DecryptionMode = 2;
                FPDFDocument.OwnActivatedSecurityHandlers = true;
                FPDFDocument.Adobe8Compatibility = false;
                // The handlers are attached before Open so they can fire while the file is read.
                FPDFDocument.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(HandleEncryptionChanged);
                FPDFDocument.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateTempStream);
                FPDFDocument.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateTempStream);
                FPDFDocument.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(tsbPDFPrepareSignatureWidgetEventCallback);
                // Object hooks let the owner inspect or adjust the library document before and
                // after it is opened.
                RaiseObjectHook(0, "PDFSigner.BeforeOpenDocument.PDFDocument", FPDFDocument);
                FPDFDocument.Open(workingStream);
                RaiseObjectHook(0, "PDFSigner.AfterOpenDocument.PDFDocument", FPDFDocument);
            }
            catch (Exception ex)
            {
                // On failure the half-opened document is freed and cleared, output is finished
                // without saving, and the decryption certificate storage is freed before the error
                // is reported.
                object obj = FPDFDocument;
                ErrorUtils.FreeAndNil(ref obj);
                FPDFDocument = (SBPDF.TElPDFDocument)obj;
                FinishOutput(false);
                obj = FDecryptionCertStorage;
                ErrorUtils.FreeAndNil(ref obj);
                FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage)obj;
                ErrorLogger.HandleException(ex, "Failed to load the file");
            }
        }

        /// <summary>
        /// Ends a document session. When both saving and async signing are asked for, it starts a
        /// DC asynchronous operation and returns its state; otherwise it closes the document,
        /// saving or not, and returns null. Whatever happens, the finally block frees the document
        /// and the decryption storage, finishes the output with the final save flag and deletes
        /// temporary files.
        /// </summary>
        protected internal SBDC.TElDCAsyncState ClosePDFDocument(bool SaveChanges, bool AsyncSign)
        {
            SBDC.TElDCAsyncState state = null;
            object obj;
            try
            {
                try
                {
                    // The async branch is taken only when saving, because an async state is only
                    // useful for a signature that will be completed later.
                    if (AsyncSign && SaveChanges)
                    {
                        SBDC.TSBDCAsyncSignMethod method = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                        // AsyncSignMethod 1 selects a PKCS#7 result and 0 a PKCS#1 result; any
                        // other value raises an error before any request object is built.
                        if (FExternalCrypto.AsyncSignMethod == 1)
                        {
                            method = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
                        }
                        else if (FExternalCrypto.AsyncSignMethod == 0)
                        {
                            method = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                        }
                        else
                        {
                            ErrorUtils.RaiseError(1048578, "Unsupported async sign method");
                        }
                        // The PSK request handler authenticates the async request with the key ID
                        // and secret from the external crypto options.
                        SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
                        SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
                        try
                        {
                            signatureHandler.KeyID = FExternalCrypto.KeyID;
                            signatureHandler.KeySecret = FExternalCrypto.KeySecret;
                            // The extra request parameter is added only when a value was
                            // configured; both its name and value are sent as UTF-8 bytes.
                            if (!string.IsNullOrEmpty(FExternalCrypto.CpsParameter))
                            {
                                parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(FExternalCrypto.CpsParameter), 0);
                            }
                            parameters.AsyncSignMethod = method;
                            // The request asks for the whole certificate chain back, not only the
                            // signing certificate.
                            parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                            parameters.SecurityParameters.SignatureHandler = signatureHandler;
                            parameters.SecurityParameters.UseAuthenticatedRequests = true;
                            parameters.SecurityParameters.HashAlgorithm = FExternalCrypto.HashAlgorithm;
                            parameters.PublicKeyAlgorithm = FExternalCrypto.PublicKeyAlgorithm;
                            parameters.DocumentID = FExternalCrypto.DocumentID;
                            // The additional data string travels inside the async state as UTF-8
                            // and can be read back later by ExtractAsyncData.
                            state = FPDFDocument.InitiateAsyncOperation(parameters, SBStrUtils.__Global.StrToUTF8(FExternalCrypto.AdditionalData));
                        }
                        finally
                        {
                            // Both request objects are freed whether or not the state was created.
                            Release(ref parameters);
                            Release(ref signatureHandler);
                        }
                    }
                    else
                    {
                        // Synchronous path: the library writes the signed document when
                        // SaveChanges is true.
                        FPDFDocument.Close(SaveChanges);
                    }
                }
                catch (Exception ex)
                {
                    // Clearing the flag makes the finally block finish output without the failed
                    // result.
                    SaveChanges = false;
                    ErrorLogger.HandleException(ex, "Failed to sign the file");
                }
            }
            finally
            {
                // Runs on success and failure alike, so the document is never left open between
                // actions.
                obj = FPDFDocument;
                ErrorUtils.FreeAndNil(ref obj);
                FPDFDocument = (SBPDF.TElPDFDocument)obj;
                // Output is produced from the working stream only when SaveChanges is still true
                // at this point.
                FinishOutput(SaveChanges);
                obj = FDecryptionCertStorage;
                ErrorUtils.FreeAndNil(ref obj);
                FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage)obj;
                DeleteTempFiles();
            }
            return state;
        }

        /// <summary>
        /// Performs a complete one-shot signing: open and load, configure a handler and signature,
        /// then close and save. Remote selects hash signing through the owner's external sign event
        /// and asyncSign starts a DC operation. Returns the serialized async state for async
        /// signing and an empty string otherwise.
        /// </summary>
        protected internal string SignDocument(bool remote, bool asyncSign)
        {
            string result = default(string);
            try
            {
                // Clears any output of a previous action before work begins.
                outputBytes = ErrorUtils.EmptyBytes();
                SBPDF.TElPDFSignature sig = null;
                bool save = false;
                OpenPDFDocument();
                try
                {
                    SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
                    try
                    {
                        try
                        {
                            DecryptDocumentIfNeeded();
                            LoadDocumentInfo();
                            LoadSignatures();
                            // Existing signatures are validated only when requested and present.
                            if (FValidateOnOpen && SignatureList.Count > 0)
                            {
                                ValidateAllSignatures();
                            }
                            // The DocumentLoaded event fires before signing begins, so the owner
                            // can still act on the open document.
                            FireDocumentLoaded();
                            bool noSigning = false;
                            // A certificate is checked only for local synchronous signing of a
                            // signature that is neither a document timestamp (level 4) nor an
                            // empty field.
                            if (!remote && !asyncSign && FSignature.SignatureLevel != 4 && !FSignature.EmptyField)
                            {
                                if (FSigningCertificate == null)
                                {
                                    // Without a signing certificate nothing is signed; the
                                    // document is still closed, and saved only if other changes
                                    // were started.
                                    noSigning = true;
                                }
                                // A certificate without a private key cannot sign locally, so this
                                // is reported before any document change.
                                if (FSigningCertificate != null && !FSigningCertificate.NativeCertificate.PrivateKeyExists)
                                {
                                    ErrorUtils.RaiseError(1048581, "The certificate does not have an associated private key");
                                }
                            }
                            // Level 4 document timestamps cannot be created through remote or
                            // async signing.
                            if ((remote || asyncSign) && FSignature.SignatureLevel == 4)
                            {
                                ErrorUtils.RaiseError(26214410, "The signature type is not supported with DC");
                            }
                            if (!noSigning)
                            {
                                // Also begins use of the validation context, which
                                // CleanupAfterSigning ends in the outer finally.
                                PrepareHandler(handler, remote);
                                // A field name takes priority over the stored index; the matched
                                // index is written back to FEmptyFieldIndex, and a name with no
                                // match leaves the old index in place.
                                if (!ErrorUtils.IsEmpty(FEmptyFullFieldName))
                                {
                                    for (int i = 0; i < FPDFDocument.EmptySignatureFieldCount; i++)
                                    {
                                        if (FPDFDocument.get_EmptySignatureFields(i).FullFieldName == FEmptyFullFieldName)
                                        {
                                            FEmptyFieldIndex = i;
                                            break;
                                        }
                                    }
                                }
                                int sigIndex;
                                // -1 adds a brand-new signature field; any other value signs the
                                // empty field at that position.
                                if (FEmptyFieldIndex < 0)
                                {
                                    sigIndex = FPDFDocument.AddSignature();
                                }
                                else
                                {
                                    sigIndex = FPDFDocument.AddSignature(FEmptyFieldIndex);
                                }
                                sig = FPDFDocument.get_Signatures(sigIndex);
                                sig.Handler = handler;
                                // The signature appearance is set up before the document-level
                                // options and output intents.
                                SetupSignature(sig);
                                SetupDocument(FPDFDocument);
                                handler.PAdESOptions = FPAdESOptions;
                                handler.ExtensionIdentifierMode = FExtensionIdentifierMode;
                                sig.Options = FSignatureOptions;
                                sig.UseHexEncoding = FTextObjEncoding == 2;
                                // The handler's custom name comes from the signature title, or a
                                // fixed default name when no title is set.
                                if (!string.IsNullOrEmpty(FSignature.SignatureTitle))
                                {
                                    handler.CustomName = FSignature.SignatureTitle;
                                }
                                else
                                {
                                    handler.CustomName = "Adobe.PPKLite";
                                }
                                handler.OfflineMode = FOfflineMode;
                                handler.HashAlgorithm = AlgorithmMapper.HashAlgorithmFromString(FSignature.HashAlgorithm);
                                handler.UsePSS = FUsePSS;
                                // The store is refilled for this run: signing certificate first,
                                // then the chain.
                                FNativeCertificates.Clear();
                                if (FSigningCertificate != null)
                                {
                                    FNativeCertificates.Add((SBX509.TElX509Certificate)FSigningCertificate.NativeCertificate, true);
                                }
                                if (FSigningChain != null)
                                {
                                    CertificateCopier.CopyCertificates(FSigningChain, (SBCustomCertStorage.TElCustomCertStorage)FNativeCertificates, false);
                                }
                                handler.CertStorage = FNativeCertificates;
                                // PSS scheme parameters go on the first stored certificate, which
                                // is the signing certificate when one is set.
                                if (FUsePSS && FNativeCertificates.Count > 0)
                                {
                                    AlgorithmMapper.ApplyPSSSchemeParamsToCert(FNativeCertificates[0], FSchemeParams, FSignature.HashAlgorithm);
                                }
                                // Sets the PAdES signature type and may hook the before-sign
                                // callback, so it must come after the certificates are in place.
                                CheckAndSetSignatureLevel(FSignature.SignatureLevel, ref handler);
                                // A non-empty timestamp server must use an accepted scheme; the
                                // client is configured and handed to the handler, otherwise the
                                // handler gets no timestamp client.
                                if (!ErrorUtils.IsEmpty(FTimestampServer))
                                {
                                    if (IsHttpOrVirtual(FTimestampServer))
                                    {
                                        FTspClient.Configure(FTimestampServer, FTspHashAlgorithm, Signature.HashAlgorithm, 0);
                                        handler.TSPClient = FTspClient;
                                    }
                                    else
                                    {
                                        ErrorUtils.RaiseError(1048584, "Unsupported timestamp type");
                                    }
                                }
                                else
                                {
                                    handler.TSPClient = null;
                                }
                                // Copies revocation data from the validation context only when the
                                // IncludeRevocationInfo setting is on.
                                if (FIncludeRevocationInfo)
                                {
                                    CopyToLocalRevInfo(handler.CustomRevocationInfo);
                                }
                                handler.IncludeRevocationInfoToAdbeAttribute = FIncludeRevocationInfoToAdbeAttribute;
                                handler.AutoCollectRevocationInfo = FAutoCollectRevocationInfo;
                                handler.IgnoreChainValidationErrors = ValidationContextStore.IgnoreChainValidationErrors;
                                handler.DeepValidation = FDeepValidation;
                                // Level 3 always forces complete chain validation; other levels
                                // follow the shared validation setting.
                                if (FSignature.SignatureLevel == 3)
                                {
                                    handler.ForceCompleteChainValidation = true;
                                }
                                else
                                {
                                    handler.ForceCompleteChainValidation = ValidationContextStore.ForceCompleteChainValidation;
                                }
                                handler.SignatureSizeEstimationStrategy = FSignatureSizeEstimationStrategy;
                                handler.PredefinedSignatureSize = FPredefinedSignatureSize;
                                sig.ExtraSpace = FExtraSpace;
                                handler.IgnoreTimestampFailure = FIgnoreTimestampFailure;
                                handler.CollectRevInfoForTimestamps = FCollectRevInfoForTimestamps;
                                // The profile is applied last so it can override the revocation,
                                // signature type, timestamp and chain options set above.
                                ApplyProfile(handler, sig);
                                save = true;
                            }
                            else
                            {
                                // When no signature is added, the document is saved only if
                                // something else, such as an attachment, already changed it.
                                save = processingStarted;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Rethrows through the logger so the finally block below still closes
                            // the document.
                            ErrorLogger.Reraise(ex);
                        }
                    }
                    finally
                    {
                        // The hooks before signing are raised only when the document will be
                        // saved.
                        if (save)
                        {
                            RaiseObjectHook(0, "PDFSigner.BeforeSign.PdfSignature", sig);
                            RaiseObjectHook(0, "PDFSigner.BeforeSign.SecurityHandler", handler);
                            RaiseObjectHook(0, "PDFSigner.BeforeSign.PDFDocument", FPDFDocument);
                        }
                        // The signature is produced inside this call when saving; the handler must
                        // stay alive until it returns.
                        SBDC.TElDCAsyncState state = ClosePDFDocument(save, asyncSign);
                        Release(ref handler);
                        // Only the async path returns a state, which is serialized as UTF-8 text
                        // for the caller to pass to the signing service.
                        if (state != null)
                        {
                            MemoryStream stream = new MemoryStream();
                            try
                            {
                                // AsyncMode 4 selects JSON encoding and any other mode XML; the
                                // same test decides decoding in SignAsyncEnd and ExtractAsyncData.
                                if (FExternalCrypto.AsyncMode == 4)
                                {
                                    state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                                }
                                else
                                {
                                    state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                                }
                                result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
                            }
                            finally
                            {
                                Release(ref stream);
                            }
                            // The serialized copy is all the caller receives; the state object
                            // itself is freed here.
                            Release(ref state);
                        }
                        else
                        {
                            result = "";
                        }
                    }
                }
                finally
                {
                    // Empties the certificate store and ends the validation-context use, whatever
                    // the outcome.
                    CleanupAfterSigning();
                }
            }
            catch (BlackboxException)
            {
                // Library exceptions pass through unchanged; anything else is reported as a failed
                // operation.
                throw;
            }
            catch (Exception ex)
            {
                ErrorLogger.HandleException(ex, "Operation failed");
            }
            return result;
        }

        /// <summary>
        /// Configures a signature on a document already loaded by Open; the actual signing and
        /// saving happen later in Close. Only one signature can be prepared per Open session.
        /// </summary>
        protected internal void SignInEditMode(bool remote)
        {
            // FHandler stays set until Close or Dispose, so a second call in the same session is
            // refused.
            if (FHandler != null)
            {
                ErrorUtils.RaiseError(26214407, "The document has already been signed once during this session");
            }
            try
            {
                if (!remote && FSignature.SignatureLevel != 4 && !FSignature.EmptyField)
                {
                    // Unlike SignDocument, a missing signing certificate is an error here instead
                    // of a silent skip.
                    if (FSigningCertificate == null)
                    {
                        ErrorUtils.RaiseError(1048578, "No signing certificate is provided");
                    }
                    if (!FSigningCertificate.NativeCertificate.PrivateKeyExists)
                    {
                        ErrorUtils.RaiseError(1048581, "The certificate does not have an associated private key");
                    }
                }
                if (remote && FSignature.SignatureLevel == 4)
                {
                    ErrorUtils.RaiseError(26214410, "The signature type is not supported with DC");
                }
                // The handler is kept in the field because the document uses it when Close saves.
                FHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
                PrepareHandler(FHandler, remote);
                int sigIndex;
                SBPDF.TElPDFSignature sig;
                // The field lookup and handler setup below match SignDocument step for step;
                // changes to one usually belong in the other as well.
                if (!ErrorUtils.IsEmpty(FEmptyFullFieldName))
                {
                    for (int i = 0; i < FPDFDocument.EmptySignatureFieldCount; i++)
                    {
                        if (FPDFDocument.get_EmptySignatureFields(i).FullFieldName == FEmptyFullFieldName)
                        {
                            FEmptyFieldIndex = i;
                            break;
                        }
                    }
                }
                if (FEmptyFieldIndex < 0)
                {
                    sigIndex = FPDFDocument.AddSignature();
                }
                else
                {
                    sigIndex = FPDFDocument.AddSignature(FEmptyFieldIndex);
                }
                sig = FPDFDocument.get_Signatures(sigIndex);
                sig.Handler = FHandler;
                SetupSignature(sig);
                SetupDocument(FPDFDocument);
                FHandler.PAdESOptions = FPAdESOptions;
                FHandler.ExtensionIdentifierMode = FExtensionIdentifierMode;
                sig.Options = FSignatureOptions;
                sig.UseHexEncoding = FTextObjEncoding == 2;
                if (!string.IsNullOrEmpty(FSignature.SignatureTitle))
                {
                    FHandler.CustomName = FSignature.SignatureTitle;
                }
                else
                {
                    FHandler.CustomName = "Adobe.PPKLite";
                }
                FHandler.OfflineMode = FOfflineMode;
                FHandler.HashAlgorithm = AlgorithmMapper.HashAlgorithmFromString(FSignature.HashAlgorithm);
                FHandler.UsePSS = FUsePSS;
                FNativeCertificates.Clear();
                if (FSigningCertificate != null)
                {
                    FNativeCertificates.Add((SBX509.TElX509Certificate)FSigningCertificate.NativeCertificate, true);
                }
                if (FSigningChain != null)
                {
                    CertificateCopier.CopyCertificates(FSigningChain, (SBCustomCertStorage.TElCustomCertStorage)FNativeCertificates, false);
                }
                FHandler.CertStorage = FNativeCertificates;
                if (FUsePSS && FNativeCertificates.Count > 0)
                {
                    AlgorithmMapper.ApplyPSSSchemeParamsToCert(FNativeCertificates[0], FSchemeParams, FSignature.HashAlgorithm);
                }
                // Receives the handler field by reference and adds the before-sign hook for
                // enhanced levels.
                CheckAndSetSignatureLevel(FSignature.SignatureLevel, ref FHandler);
                if (!ErrorUtils.IsEmpty(FTimestampServer))
                {
                    if (IsHttpOrVirtual(FTimestampServer))
                    {
                        FTspClient.Configure(FTimestampServer, FTspHashAlgorithm, Signature.HashAlgorithm, 0);
                        FHandler.TSPClient = FTspClient;
                    }
                    else
                    {
                        ErrorUtils.RaiseError(1048584, "Unsupported timestamp type");
                    }
                }
                else
                {
                    FHandler.TSPClient = null;
                }
                if (FIncludeRevocationInfo)
                {
                    CopyToLocalRevInfo(FHandler.CustomRevocationInfo);
                }
                FHandler.IncludeRevocationInfoToAdbeAttribute = FIncludeRevocationInfoToAdbeAttribute;
                FHandler.AutoCollectRevocationInfo = FAutoCollectRevocationInfo;
                FHandler.IgnoreChainValidationErrors = ValidationContextStore.IgnoreChainValidationErrors;
                FHandler.DeepValidation = FDeepValidation;
                if (FSignature.SignatureLevel == 3)
                {
                    FHandler.ForceCompleteChainValidation = true;
                }
                else
                {
                    FHandler.ForceCompleteChainValidation = ValidationContextStore.ForceCompleteChainValidation;
                }
                FHandler.SignatureSizeEstimationStrategy = FSignatureSizeEstimationStrategy;
                FHandler.PredefinedSignatureSize = FPredefinedSignatureSize;
                sig.ExtraSpace = FExtraSpace;
                FHandler.IgnoreTimestampFailure = FIgnoreTimestampFailure;
                FHandler.CollectRevInfoForTimestamps = FCollectRevInfoForTimestamps;
                ApplyProfile(FHandler, sig);
                // Marks the document as changed so that closing with saving writes the new
                // signature.
                processingStarted = true;
            }
            catch (BlackboxException)
            {
                // Library exceptions pass through unchanged; others are reported as a failed
                // operation.
                throw;
            }
            catch (Exception ex)
            {
                ErrorLogger.HandleException(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Prepares a handler for any signing or update: begins use of the validation context,
        /// routes certificate-validator events here, lets collected revocation data be reused, and
        /// in remote mode sends hashing through HandleRemoteSign.
        /// </summary>
        protected internal void PrepareHandler(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler Handler, bool Remote)
        {
            // Matched by the EndUse call in CleanupAfterSigning.
            ValidationContextStore.BeginUse();
            Handler.OnCertValidatorPrepared += new SBPAdES.TSBPDFCertValidatorPreparedEvent(tsbPDFCertValidatorPreparedEventCallback);
            Handler.OnCertValidatorFinished += new SBPAdES.TSBPDFCertValidatorFinishedEvent(tsbPDFCertValidatorFinishedEventCallback);
            Handler.ReuseCollectedRevocationInfo = true;
            // Remote signing uses the same method switch as the async path: 1 requests a CMS
            // signature and 0 a PKCS#1 signature, while any other value raises an error.
            if (Remote)
            {
                Handler.OnRemoteSign += new SBPAdES.TSBPDFRemoteSignEvent(HandleRemoteSign);
                Handler.RemoteSigningMode = true;
                if (ExternalCrypto.AsyncSignMethod == 1)
                {
                    Handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
                }
                else if (ExternalCrypto.AsyncSignMethod == 0)
                {
                    Handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                }
                else
                {
                    ErrorUtils.RaiseError(1048578, "Unsupported async sign method");
                }
                // When the hash is computed outside, FireExternalSign tells the owner that its
                // input is not a finished hash.
                Handler.RemoteSigningParams.ExternalHashCalculation = FExternalCrypto.ExternalHashCalculation;
            }
        }

        /// <summary>
        /// Undoes per-run signing state: clears the scratch certificate store and ends the
        /// validation-context use begun by PrepareHandler.
        /// </summary>
        protected internal void CleanupAfterSigning()
        {
            FNativeCertificates.Clear();
            ValidationContextStore.EndUse();
        }

        /// <summary>
        /// Maps the numeric signature level onto the handler's PAdES type and checks the level's
        /// prerequisites. Levels 1 to 3 create enhanced signatures and hook
        /// tsbPDFBeforeSignEventCallback so policy and commitment attributes can be added; 4
        /// creates a document timestamp; any other value gives a basic signature.
        /// </summary>
        protected internal void CheckAndSetSignatureLevel(int Level, ref SBPAdES.TElPDFAdvancedPublicKeySecurityHandler Handler)
        {
            switch (Level)
            {
                case 1:
                    Handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
                    Handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(tsbPDFBeforeSignEventCallback);
                    break;
                case 2:
                    // Level 2 needs all three policy values: the policy ID, the hash algorithm
                    // held in DisplayName, and the policy hash held in ContentId, matching how the
                    // before-sign callback reads them.
                    if (string.IsNullOrEmpty(FSignature.PolicyId))
                    {
                        ErrorUtils.RaiseError(1048578, "PolicyID is required to create an EPES signature");
                    }
                    if (string.IsNullOrEmpty(FSignature.DisplayName))
                    {
                        ErrorUtils.RaiseError(1048578, "PolicyHashAlgorithm is required to create an EPES signature");
                    }
                    if (string.IsNullOrEmpty(FSignature.ContentId))
                    {
                        ErrorUtils.RaiseError(1048578, "PolicyHash is required to create an EPES signature");
                    }
                    Handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
                    Handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(tsbPDFBeforeSignEventCallback);
                    break;
                case 3:
                    // Level 3 requires deep validation and a timestamp server; either one missing
                    // raises an error.
                    if (!FDeepValidation)
                    {
                        ErrorUtils.RaiseError(1048578, "DeepValidation must be switched on when creating LTV signatures");
                    }
                    if (ErrorUtils.IsEmpty(FTimestampServer))
                    {
                        ErrorUtils.RaiseError(1048578, "No timestamp server specified");
                    }
                    Handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
                    Handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(tsbPDFBeforeSignEventCallback);
                    break;
                case 4:
                    // A document timestamp makes no sense without a timestamp server, so its
                    // absence is an error.
                    if (ErrorUtils.IsEmpty(FTimestampServer))
                    {
                        ErrorUtils.RaiseError(1048578, "No timestamp server specified");
                    }
                    Handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
                    break;
                default:
                    Handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastBasic;
                    break;
            }
        }

        /// <summary>
        /// Copies the widget appearance into a library signature and picks its font. Fonts and
        /// images are cleared first so repeated calls, such as from the widget-prepare callback, do
        /// not pile up copies.
        /// </summary>
        protected internal void SetupSignature(SBPDF.TElPDFSignature Sig)
        {
            Sig.WidgetProps.ClearFonts();
            Sig.WidgetProps.ClearFontObjects();
            Sig.WidgetProps.ClearImages();
            // The boolean tells the wrapper whether the widget uses the default position anchor.
            FSignature.AssignToSignature(Sig, FPDFDocument, FWidget.FPositionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaDefault, FWidget);
            Sig.WidgetProps.UseExistingSize = true;
            Sig.WidgetProps.UseLegacyVisualStyle = FUseLegacyVisualStyle;
            Sig.WidgetProps.AutoRotate = FAutoRotateSignature;
            Sig.WidgetProps.PositionAnchor = FWidget.FPositionAnchor;
            Sig.WidgetProps.BackgroundPosition = FWidget.FBackgroundPosition;
            Sig.WidgetProps.BackgroundOffsetX = FWidget.BackgroundOffsetX;
            Sig.WidgetProps.BackgroundOffsetY = FWidget.BackgroundOffsetY;
            // Font choice: no font name or the default-font flag gives Helvetica; a font directory
            // embeds the named TrueType font from there; otherwise a standard Type 1 font is used
            // when the name is one, and a system TrueType font when it is not.
            if (ErrorUtils.IsEmpty(FWidget.FontName) || FWidget.UseDefaultFont)
            {
                Sig.WidgetProps.StandardFont = SBPDF.TSBPDFStandardType1Font.psfHelvetica;
            }
            else if (!ErrorUtils.IsEmpty(FFontDir))
            {
                // Embedded TrueType fonts raise the document version to 160 when it is 120 or
                // lower.
                if (FPDFDocument.DocumentVersion <= 120)
                {
                    FPDFDocument.DocumentVersion = 160;
                }
                AddTrueTypeFont(FFontDir, FWidget.FontName, Sig.WidgetProps);
            }
            else
            {
                Sig.WidgetProps.StandardFont = SBPDF.__Global.GetPDFStandardType1Font(FWidget.FontName);
                if (Sig.WidgetProps.StandardFont == SBPDF.TSBPDFStandardType1Font.psfUnknown)
                {
                    if (FPDFDocument.DocumentVersion <= 120)
                    {
                        FPDFDocument.DocumentVersion = 160;
                    }
                    Sig.WidgetProps.TrueTypeFont = GetTrueTypeFont(ErrorUtils.Trim(FWidget.FontName));
                }
            }
        }

        /// <summary>
        /// Applies document-level options before signing and adds the output intents selected by
        /// FAddOutputIntents. With both bits set the PDF/A-1 intent is added first and the PDF/X
        /// one can reuse its profile.
        /// </summary>
        protected internal void SetupDocument(SBPDF.TElPDFDocument Document)
        {
            Document.AssemblyOptions = FAssemblyOptions;
            if ((FAddOutputIntents & 1) > 0)
            {
                AddOutputIntent("GTS_PDFA1");
            }
            if ((FAddOutputIntents & 2) > 0)
            {
                AddOutputIntent("GTS_PDFX");
            }

            // Adds an output intent of the given type to the catalog unless one already exists.
            // The catalog's OutputIntents array is created when missing, and the new intent reuses
            // a color profile from an existing intent when it can.
            void AddOutputIntent(string intentType)
            {
                // Looks up the OutputIntents array without creating it; the creation below marks
                // it for rendering and stores it in the catalog.
                SBPDFCore.TElPDFArray intents = SBPDFCore.__Global.GetArrayObjectFromDictionary(Document.DocumentCatalog, "OutputIntents", false);
                if (intents == null)
                {
                    intents = new SBPDFCore.TElPDFArray(Document.PDFFile);
                    intents.Render = true;
                    Document.DocumentCatalog.SetItemByName("OutputIntents", (SBPDFCore.TElPDFObject)intents);
                }
                SBPDFCore.TElPDFDictionary intent;
                SBPDFCore.TElPDFStream profileStream;
                SBPDFCore.TElPDFObject profile = null;
                int objNumber, genNumber;
                bool found = false;
                // Scans every entry; only dictionaries whose Type is OutputIntent are considered.
                int last = (int)(intents.Count - 1L);
                for (int i = 0; i <= last; i++)
                {
                    if ((object)intents[i] is SBPDFCore.TElPDFDictionary)
                    {
                        intent = (object)intents[i] as SBPDFCore.TElPDFDictionary;
                        if (SBPDFCore.__Global.GetNameObjectFromDictionary(intent, "Type", "", false) == "OutputIntent")
                        {
                            // The profile variable keeps the DestOutputProfile of the last output
                            // intent scanned, so a new intent can point at the same profile
                            // object.
                            profile = intent.GetItemByName("DestOutputProfile");
                            // An intent whose subtype equals the requested type means nothing
                            // needs to be added.
                            if (SBPDFCore.__Global.GetNameObjectFromDictionary(intent, "S", "", false) == intentType)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                }
                if (!found)
                {
                    intent = new SBPDFCore.TElPDFDictionary(Document.PDFFile);
                    intent.Render = true;
                    intents.Add(intent);
                    // Reuse happens only when the remembered profile is an indirect reference that
                    // resolves to an object; its object and generation numbers go into the new
                    // intent.
                    if ((object)profile is SBPDFCore.TElPDFRef && ((object)profile as SBPDFCore.TElPDFRef).Obj != null)
                    {
                        objNumber = ((object)profile as SBPDFCore.TElPDFRef).ObjNumber;
                        genNumber = ((object)profile as SBPDFCore.TElPDFRef).GenNumber;
                    }
                    else
                    {
                        // Otherwise a new stream is embedded with N set to 3, the component count
                        // of an RGB profile, filled from the built-in profile data, compressed and
                        // registered as an indirect object.
                        profileStream = SBPDFCore.__Global.CreateStream(Document.PDFFile);
                        SBPDFCore.__Global.AddIntObjectToDictionary(profileStream.Dict, "N", 3);
                        profileStream.Stream = SBEncoding.__Global.Base64DecodeArray("AAAMSExpbm8CEAAAbW50clJHQiBYWVogB84AAgAJAAYAMQAAYWNzcE1TRlQAAAAASUVDIHNSR0IAAAAAAAAAAAAAAAAAAPbWAAEAAAAA0y1IUCAgAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAARY3BydAAAAVAAAAAzZGVzYwAAAYQAAABsd3RwdAAAAfAAAAAUYmtwdAAAAgQAAAAUclhZWgAAAhgAAAAUZ1hZWgAAAiwAAAAUYlhZWgAAAkAAAAAUZG1uZAAAAlQAAABwZG1kZAAAAsQAAACIdnVlZAAAA0wAAACGdmlldwAAA9QAAAAkbHVtaQAAA/gAAAAUbWVhcwAABAwAAAAkdGVjaAAABDAAAAAMclRSQwAABDwAAAgMZ1RSQwAABDwAAAgMYlRSQwAABDwAAAgMdGV4dAAAAABDb3B5cmlnaHQgKGMpIDE5OTggSGV3bGV0dC1QYWNrYXJkIENvbXBhbnkAAGRlc2MAAAAAAAAAEnNSR0IgSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAASc1JHQiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAFhZWiAAAAAAAADzUQABAAAAARbMWFlaIAAAAAAAAAAAAAAAAAAAAABYWVogAAAAAAAAb6IAADj1AAADkFhZWiAAAAAAAABimQAAt4UAABjaWFlaIAAAAAAAACSgAAAPhAAAts9kZXNjAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAZGVzYwAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAAAAAAAAAAAAAAAGRlc2MAAAAAAAAALFJlZmVyZW5jZSBWaWV3aW5nIENvbmRpdGlvbiBpbiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAACxSZWZlcmVuY2UgVmlld2luZyBDb25kaXRpb24gaW4gSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAB2aWV3AAAAAAATpP4AFF8uABDPFAAD7cwABBMLAANcngAAAAFYWVogAAAAAABMCVYAUAAAAFcf521lYXMAAAAAAAAAAQAAAAAAAAAAAAAAAAAAAAAAAAKPAAAAAnNpZyAAAAAAQ1JUIGN1cnYAAAAAAAAEAAAAAAUACgAPABQAGQAeACMAKAAtADIANwA7AEAARQBKAE8AVABZAF4AYwBoAG0AcgB3AHwAgQCGAIsAkACVAJoAnwCkAKkArgCyALcAvADBAMYAywDQANUA2wDgAOUA6wDwAPYA+wEBAQcBDQETARkBHwElASsBMgE4AT4BRQFMAVIBWQFgAWcBbgF1AXwBgwGLAZIBmgGhAakBsQG5AcEByQHRAdkB4QHpAfIB+gIDAgwCFAIdAiYCLwI4AkECSwJUAl0CZwJxAnoChAKOApgCogKsArYCwQLLAtUC4ALrAvUDAAMLAxYDIQMtAzgDQwNPA1oDZgNyA34DigOWA6IDrgO6A8cD0wPgA+wD+QQGBBMEIAQtBDsESARVBGMEcQR+BIwEmgSoBLYExATTBOEE8AT+BQ0FHAUrBToFSQVYBWcFdwWGBZYFpgW1BcUF1QXlBfYGBgYWBicGNwZIBlkGagZ7BowGnQavBsAG0QbjBvUHBwcZBysHPQdPB2EHdAeGB5kHrAe/B9IH5Qf4CAsIHwgyCEYIWghuCIIIlgiqCL4I0gjnCPsJEAklCToJTwlkCXkJjwmkCboJzwnlCfsKEQonCj0KVApqCoEKmAquCsUK3ArzCwsLIgs5C1ELaQuAC5gLsAvIC+EL+QwSDCoMQwxcDHUMjgynDMAM2QzzDQ0NJg1ADVoNdA2ODakNww3eDfgOEw4uDkkOZA5/DpsOtg7SDu4PCQ8lD0EPXg96D5YPsw/PD+wQCRAmEEMQYRB+EJsQuRDXEPURExExEU8RbRGMEaoRyRHoEgcSJhJFEmQShBKjEsMS4xMDEyMTQxNjE4MTpBPFE+UUBhQnFEkUahSLFK0UzhTwFRIVNBVWFXgVmxW9FeAWAxYmFkkWbBaPFrIW1hb6Fx0XQRdlF4kXrhfSF/cYGxhAGGUYihivGNUY+hkgGUUZaxmRGbcZ3RoEGioaURp3Gp4axRrsGxQbOxtjG4obshvaHAIcKhxSHHscoxzMHPUdHh1HHXAdmR3DHeweFh5AHmoelB6+HukfEx8+H2kflB+/H+ogFSBBIGwgmCDEIPAhHCFIIXUhoSHOIfsiJyJVIoIiryLdIwojOCNmI5QjwiPwJB8kTSR8JKsk2iUJJTglaCWXJccl9yYnJlcmhya3JugnGCdJJ3onqyfcKA0oPyhxKKIo1CkGKTgpaymdKdAqAio1KmgqmyrPKwIrNitpK50r0SwFLDksbiyiLNctDC1BLXYtqy3hLhYuTC6CLrcu7i8kL1ovkS/HL/4wNTBsMKQw2zESMUoxgjG6MfIyKjJjMpsy1DMNM0YzfzO4M/E0KzRlNJ402DUTNU01hzXCNf02NzZyNq426TckN2A3nDfXOBQ4UDiMOMg5BTlCOX85vDn5OjY6dDqyOu87LTtrO6o76DwnPGU8pDzjPSI9YT2hPeA+ID5gPqA+4D8hP2E/oj/iQCNAZECmQOdBKUFqQaxB7kIwQnJCtUL3QzpDfUPARANER0SKRM5FEkVVRZpF3kYiRmdGq0bwRzVHe0fASAVIS0iRSNdJHUljSalJ8Eo3Sn1KxEsMS1NLmkviTCpMcky6TQJNSk2TTdxOJU5uTrdPAE9JT5NP3VAnUHFQu1EGUVBRm1HmUjFSfFLHUxNTX1OqU/ZUQlSPVNtVKFV1VcJWD1ZcVqlW91dEV5JX4FgvWH1Yy1kaWWlZuFoHWlZaplr1W0VblVvlXDVchlzWXSddeF3JXhpebF69Xw9fYV+zYAVgV2CqYPxhT2GiYfViSWKcYvBjQ2OXY+tkQGSUZOllPWWSZedmPWaSZuhnPWeTZ+loP2iWaOxpQ2maafFqSGqfavdrT2una/9sV2yvbQhtYG25bhJua27Ebx5veG/RcCtwhnDgcTpxlXHwcktypnMBc11zuHQUdHB0zHUodYV14XY+dpt2+HdWd7N4EXhueMx5KnmJeed6RnqlewR7Y3vCfCF8gXzhfUF9oX4BfmJ+wn8jf4R/5YBHgKiBCoFrgc2CMIKSgvSDV4O6hB2EgITjhUeFq4YOhnKG14c7h5+IBIhpiM6JM4mZif6KZIrKizCLlov8jGOMyo0xjZiN/45mjs6PNo+ekAaQbpDWkT+RqJIRknqS45NNk7aUIJSKlPSVX5XJljSWn5cKl3WX4JhMmLiZJJmQmfyaaJrVm0Kbr5wcnImc951kndKeQJ6unx2fi5/6oGmg2KFHobaiJqKWowajdqPmpFakx6U4pammGqaLpv2nbqfgqFKoxKk3qamqHKqPqwKrdavprFys0K1ErbiuLa6hrxavi7AAsHWw6rFgsdayS7LCszizrrQltJy1E7WKtgG2ebbwt2i34LhZuNG5SrnCuju6tbsuu6e8IbybvRW9j74KvoS+/796v/XAcMDswWfB48JfwtvDWMPUxFHEzsVLxcjGRsbDx0HHv8g9yLzJOsm5yjjKt8s2y7bMNcy1zTXNtc42zrbPN8+40DnQutE80b7SP9LB00TTxtRJ1MvVTtXR1lXW2Ndc1+DYZNjo2WzZ8dp22vvbgNwF3IrdEN2W3hzeot8p36/gNuC94UThzOJT4tvjY+Pr5HPk/OWE5g3mlucf56noMui86Ubp0Opb6uXrcOv77IbtEe2c7ijutO9A78zwWPDl8XLx//KM8xnzp/Q09ML1UPXe9m32+/eK+Bn4qPk4+cf6V/rn+3f8B/yY/Sn9uv5L/tz/bf//");
                        SBPDFCore.__Global.CompressStream(profileStream, false);
                        objNumber = 0;
                        genNumber = 0;
                        Document.CreateIndirectObject(profileStream, ref objNumber, ref genNumber);
                    }
                    // The intent is completed with its profile reference, type, subtype and fixed
                    // sRGB condition entries.
                    SBPDFCore.__Global.AddReferenceToDictionary(intent, "DestOutputProfile", Document.CreateReference(objNumber, genNumber));
                    SBPDFCore.__Global.AddNameObjectToDictionary(intent, "Type", "OutputIntent");
                    SBPDFCore.__Global.AddNameObjectToDictionary(intent, "S", intentType);
                    SBPDFCore.__Global.AddStringObjectToDictionary(intent, "OutputCondition", SBPDFCore.__Global.EncodeTextString("sRGB"), SBPDFCore.TPDFStringEncoding.seBinary);
                    SBPDFCore.__Global.AddStringObjectToDictionary(intent, "RegistryName", SBPDFCore.__Global.EncodeTextString("http://www.color.org"), SBPDFCore.TPDFStringEncoding.seBinary);
                    SBPDFCore.__Global.AddStringObjectToDictionary(intent, "Info", SBPDFCore.__Global.EncodeTextString("sRGB IEC61966-2.1"), SBPDFCore.TPDFStringEncoding.seBinary);
                    SBPDFCore.__Global.AddStringObjectToDictionary(intent, "OutputConditionIdentifier", SBPDFCore.__Global.EncodeTextString("Custom"), SBPDFCore.TPDFStringEncoding.seBinary);
                }
            }
        }

        /// <summary>
        /// Asks the widget wrapper to rebuild its appearance; called from the widget-prepare
        /// callback only when the owner asked for a refresh.
        /// </summary>
        protected internal void RefreshWidget()
        {
            FWidget.Refresh();
        }

        /// <summary>
        /// Adjusts a configured handler to the chosen profile; an empty profile leaves it
        /// unchanged. Baseline B or T and the Brazilian RB and RT profiles turn off automatic
        /// revocation collection. When the handler is still basic (level 0), the listed profiles
        /// upgrade it to an enhanced signature with the before-sign hook.
        /// </summary>
        protected internal void ApplyProfile(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler Handler, SBPDF.TElPDFSignature Sig)
        {
            if (ErrorUtils.IsEmpty(FProfile))
            {
                return;
            }
            if (IsProfile("PAdES.BASELINE-B") || IsProfile("PAdES.BASELINE-T") || IsProfile("BR.AD_RB_v1_0")
                || IsProfile("BR.AD_RB_v1_1") || IsProfile("BR.AD_RT_v1_0") || IsProfile("BR.AD_RT_v1_1"))
            {
                Handler.AutoCollectRevocationInfo = false;
            }
            if (Handler.PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastBasic)
            {
                if (IsProfile("PAdES.BASELINE-B") || IsProfile("PAdES.BASELINE-T") || IsProfile("BR.AD_RB_v1_0")
                    || IsProfile("BR.AD_RB_v1_1") || IsProfile("BR.AD_RT_v1_0") || IsProfile("BR.AD_RT_v1_1")
                    || IsProfile("BR.AD_RC_v1_1") || IsProfile("BR.AD_RC_v1_2") || IsProfile("BR.AD_RA_v1_1")
                    || IsProfile("BR.AD_RA_v1_2"))
                {
                    Handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
                    Handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(tsbPDFBeforeSignEventCallback);
                }
                // Timestamp-bearing profiles with no configured server get the timestamp client
                // pointed at a fixed built-in server address.
                if (ErrorUtils.IsEmpty(FTimestampServer)
                    && (IsProfile("PAdES.BASELINE-T") || IsProfile("BR.AD_RT_v1_0") || IsProfile("BR.AD_RT_v1_1")
                    || IsProfile("BR.AD_RC_v1_1") || IsProfile("BR.AD_RC_v1_2") || IsProfile("BR.AD_RA_v1_1")
                    || IsProfile("BR.AD_RA_v1_2")))
                {
                    FTspClient.Configure("https://freetsa.org/tsr", FTspHashAlgorithm, "", 28932);
                    Handler.TSPClient = FTspClient;
                }
                // The RA profiles additionally force complete chain validation.
                if (IsProfile("BR.AD_RA_v1_1") || IsProfile("BR.AD_RA_v1_2"))
                {
                    Handler.ForceCompleteChainValidation = true;
                }
            }
        }

        /// <summary>
        /// Writes the fixed signature policy of a Brazilian AD_R profile into the CMS signer; used
        /// by the before-sign callback only when no explicit policy ID is set. Other profiles, or
        /// RB to RA names not listed, add no policy.
        /// </summary>
        protected internal void ApplyProfilePolicy(SBCMS.TElSignedCMSMessage CMS)
        {
            if (ErrorUtils.IsEmpty(FProfile))
            {
                return;
            }
            if (SBStrUtils.__Global.StringStartsWith(FProfile, "BR.AD_R", true))
            {
                if (IsProfile("BR.AD_RB_v1_0"))
                {
                    SetProfilePolicy("2.16.76.1.7.1.11.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_0.der", "501D69B4B71FC6E57323C2C74131A9C8C62409BE378BA788DC288555611B9E58");
                }
                else if (IsProfile("BR.AD_RB_v1_1"))
                {
                    SetProfilePolicy("2.16.76.1.7.1.11.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_1.der", "44FC5816EB2D705D8C8F022A7F93B3FB49EDFAE1A7B9149EF6FAB833E9BB63F8");
                }
                else if (IsProfile("BR.AD_RT_v1_0"))
                {
                    SetProfilePolicy("2.16.76.1.7.1.12.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_0.der", "CEFBBA0147077BD216EB04D2B25C56C3D4AC60DBBE08CDD697D2DCD0029B56E8");
                }
                else if (IsProfile("BR.AD_RT_v1_1"))
                {
                    SetProfilePolicy("2.16.76.1.7.1.12.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_1.der", "FA1D44E76AD91E2F6CD471B6987E9C0F1C70D4B70DA0956E7BECF4DC792C0C1F");
                }
                else if (IsProfile("BR.AD_RC_v1_1"))
                {
                    SetProfilePolicy("2.16.76.1.7.1.13.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_1.der", "3FE5E1EEEA9F6723568DC9E2C313C0E19C817FAA923AB29B52EA76D1FB53027C");
                }
                else if (IsProfile("BR.AD_RC_v1_2"))
                {
                    SetProfilePolicy("2.16.76.1.7.1.13.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_2.der", "9F743696B821E535252C17DF754CD9379FD2D3B6870179248C64A5C80604399D");
                }
                else if (IsProfile("BR.AD_RA_v1_1"))
                {
                    SetProfilePolicy("2.16.76.1.7.1.14.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_1.der", "2AC50C5BE4CCDDE5C240A4A304F7021642841642AA0ED8B403E6C518DD9D81B6");
                }
                else if (IsProfile("BR.AD_RA_v1_2"))
                {
                    SetProfilePolicy("2.16.76.1.7.1.14.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_2.der", "1F1B8E74BE9626BC1702D40CE1C126EB1C9CAF7BADE6B1FD779C8F60E733DD7C");
                }
            }

            // Fills the first signer's policy: included and signed, its OID, a SHA-256 hash
            // decoded from the hex constant, and a URI qualifier. A user-notice qualifier with the
            // configured text, organization and numbers is added only when text or organization is
            // set.
            void SetProfilePolicy(string policyOid, string policyUri, string policyHash)
            {
                CMS[0].SignaturePolicy.Included = true;
                CMS[0].SignaturePolicy.Signed = true;
                CMS[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(policyOid);
                CMS[0].SignaturePolicy.PolicyHash.HashAlgorithm = AlgorithmMapper.HashAlgorithmFromString("SHA256");
                CMS[0].SignaturePolicy.PolicyHash.HashValue = ErrorUtils.HexToBytes(policyHash);
                int qualifier = CMS[0].SignaturePolicy.AddQualifier();
                CMS[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
                CMS[0].SignaturePolicy[qualifier].URI = policyUri;
                if (!string.IsNullOrEmpty(FPolicyUNOrganization) || !string.IsNullOrEmpty(FPolicyExplicitText))
                {
                    qualifier = CMS[0].SignaturePolicy.AddQualifier();
                    CMS[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
                    CMS[0].SignaturePolicy[qualifier].ExplicitText = FPolicyExplicitText;
                    CMS[0].SignaturePolicy[qualifier].Organization = FPolicyUNOrganization;
                    int count = FPolicyUNNumbers != null ? FPolicyUNNumbers.Length : 0;
                    for (int i = 0; i < count; i++)
                    {
                        int number = CMS[0].SignaturePolicy[qualifier].AddNoticeNumber();
                        // Notice numbers are appended in configured order, each in a freshly added
                        // slot.
                        CMS[0].SignaturePolicy[qualifier][number] = FPolicyUNNumbers[i];
                    }
                }
            }
        }

        protected internal void WidgetChanged(object sender)
        {
        }

        /// <summary>
        /// Runs when the library has created a validator for a certificate: applies the shared
        /// validation settings, binds the validator to the shared context, and raises hooks for the
        /// validator and certificate.
        /// </summary>
        protected internal void tsbPDFCertValidatorPreparedEventCallback(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert)
        {
            ValidationContextStore.ApplyCertValidatorSettings(CertValidator);
            ValidationContextStore.ValidatorBinder.Attach(CertValidator);
            RaiseObjectHook(0, "PDFSigner.AfterCertValidatorPrepared.CertValidator", CertValidator);
            RaiseObjectHook(0, "PDFSigner.AfterCertValidatorPrepared.Certificate", Cert);
        }

        /// <summary>
        /// Runs when a validator finishes: raises hooks, appends the validator's log to the
        /// signature's validation message, records the validity and reason code, and detaches the
        /// validator bound in the prepared callback.
        /// </summary>
        protected internal void tsbPDFCertValidatorFinishedEventCallback(object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity, int Reason)
        {
            RaiseObjectHook(0, "PDFSigner.BeforCertValidatorFinished.CertValidator", CertValidator);
            RaiseObjectHook(0, "PDFSigner.BeforCertValidatorFinished.Certificate", Cert);
            // Appended rather than replaced, so several validators in one run add to one message
            // that OpenPDFDocument resets.
            FSignature.validationMessage = FSignature.validationMessage + CertValidator.InternalLogger.Log.Text;
            FSignature.FChainValidationResult = Validity;
            FSignature.chainResultCode = Reason;
            ValidationContextStore.ValidatorBinder.Detach(CertValidator);
        }

        /// <summary>
        /// Adds optional CMS attributes to the first signer just before signing: a signature
        /// policy, commitment types, and custom attributes from the New...Attributes settings.
        /// </summary>
        protected internal void tsbPDFBeforeSignEventCallback(object Sender, SBCMS.TElSignedCMSMessage CMS)
        {
            // An explicit policy ID wins; the hash algorithm comes from DisplayName and the hash
            // bytes from decoding ContentId. Without one, the profile's fixed policy is used.
            if (!string.IsNullOrEmpty(FSignature.PolicyId))
            {
                CMS[0].SignaturePolicy.Included = true;
                CMS[0].SignaturePolicy.Signed = true;
                CMS[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(FSignature.PolicyId);
                CMS[0].SignaturePolicy.PolicyHash.HashAlgorithm = AlgorithmMapper.HashAlgorithmFromString(FSignature.DisplayName);
                CMS[0].SignaturePolicy.PolicyHash.HashValue = AlgorithmCodec.DecodeBinary(FSignature.ContentId);
                int qualifier;
                // The URI qualifier is added only when a policy URI is configured.
                if (!string.IsNullOrEmpty(FPolicyURI))
                {
                    qualifier = CMS[0].SignaturePolicy.AddQualifier();
                    CMS[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
                    CMS[0].SignaturePolicy[qualifier].URI = FPolicyURI;
                }
                if (!string.IsNullOrEmpty(FPolicyUNOrganization) || !string.IsNullOrEmpty(FPolicyExplicitText))
                {
                    qualifier = CMS[0].SignaturePolicy.AddQualifier();
                    CMS[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
                    CMS[0].SignaturePolicy[qualifier].ExplicitText = FPolicyExplicitText;
                    CMS[0].SignaturePolicy[qualifier].Organization = FPolicyUNOrganization;
                    int count = FPolicyUNNumbers != null ? FPolicyUNNumbers.Length : 0;
                    for (int i = 0; i < count; i++)
                    {
                        int number = CMS[0].SignaturePolicy[qualifier].AddNoticeNumber();
                        CMS[0].SignaturePolicy[qualifier][number] = FPolicyUNNumbers[i];
                    }
                }
            }
            else
            {
                ApplyProfilePolicy(CMS);
            }
            // Commitments are comma separated; known names set flags and anything else is treated
            // as an OID. For example ProofOfOrigin,1.2.3 sets the proof-of-origin flag and adds
            // OID 1.2.3 as a custom identifier.
            if (!string.IsNullOrEmpty(FCommitments))
            {
                CMS[0].CommitmentTypeIndication.Included = true;
                CMS[0].CommitmentTypeIndication.Signed = true;
                string[] commitments = SBStrUtils.__Global.StringSplit(FCommitments, ',', true);
                // The split may return null, which adds no commitments but leaves the attribute
                // marked as included.
                if (commitments != null)
                {
                    for (int i = 0; i < commitments.Length; i++)
                    {
                        if (SBStrUtils.__Global.StringEquals(commitments[i], "ProofOfOrigin"))
                        {
                            CMS[0].CommitmentTypeIndication.ProofOfOrigin = true;
                        }
                        else if (SBStrUtils.__Global.StringEquals(commitments[i], "ProofOfReceipt"))
                        {
                            CMS[0].CommitmentTypeIndication.ProofOfReceipt = true;
                        }
                        else if (SBStrUtils.__Global.StringEquals(commitments[i], "ProofOfDelivery"))
                        {
                            CMS[0].CommitmentTypeIndication.ProofOfDelivery = true;
                        }
                        else if (SBStrUtils.__Global.StringEquals(commitments[i], "ProofOfSender"))
                        {
                            CMS[0].CommitmentTypeIndication.ProofOfSender = true;
                        }
                        else if (SBStrUtils.__Global.StringEquals(commitments[i], "ProofOfApproval"))
                        {
                            CMS[0].CommitmentTypeIndication.ProofOfApproval = true;
                        }
                        else if (SBStrUtils.__Global.StringEquals(commitments[i], "ProofOfCreation"))
                        {
                            CMS[0].CommitmentTypeIndication.ProofOfCreation = true;
                        }
                        else
                        {
                            CMS[0].CommitmentTypeIndication.CustomIdentifiers.Add(SBStrUtils.__Global.StrToOID(commitments[i]));
                        }
                    }
                }
            }
            // Custom attributes are loaded only when either list is set; any error is swallowed,
            // so a malformed list never stops the signature.
            if (!string.IsNullOrEmpty(FNewCustomSignedAttributes) || !string.IsNullOrEmpty(FNewCustomUnsignedAttributes))
            {
                try
                {
                    AttributeStringBuilder builder = new AttributeStringBuilder(null, null);
                    try
                    {
                        LoadAttributes(builder, FNewCustomSignedAttributes, CMS[0].CustomSignedAttributes);
                        LoadAttributes(builder, FNewCustomUnsignedAttributes, CMS[0].CustomUnsignedAttributes);
                    }
                    finally
                    {
                        Release(ref builder);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Remote signing callback: passes the hash to the owner through FireExternalSign and
        /// returns the owner's signed data. The sender is used as the handler only when it has the
        /// expected type; a null handler makes FireExternalSign skip the algorithm and scheme
        /// parameters.
        /// </summary>
        protected internal void HandleRemoteSign(object sender, byte[] hash, ref byte[] signedData)
        {
            SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler;
            if (sender is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
            {
                handler = sender as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
            }
            else
            {
                handler = null;
            }
            signedData = FireExternalSign(handler, hash);
        }

        /// <summary>
        /// Lets the owner produce a timestamp instead of the network client. The request bytes are
        /// sent to the owner as hex; a non-empty reply is decoded and written to the response
        /// stream, and success becomes true only after that write.
        /// </summary>
        protected internal void HandleTimestampNeeded(object sender, Stream requestStream, Stream responseStream, ref bool success)
        {
            byte[] request = null;
            // Starts as false so an owner that stays silent leaves the request failed.
            success = false;
            SBUtils.__Global.SetLength(ref request, (int)requestStream.Length);
            requestStream.Position = 0L;
            requestStream.Read(request, 0, request != null ? request.Length : 0);
            string requestText = ErrorUtils.BytesToHex(request, 0, request != null ? request.Length : 0);
            FTimestampResponse = "";
            if (FEvents != null)
            {
                // First chance: during this notification the owner may store a reply with the
                // TimestampResponse setting.
                FEvents.FireNotification("TimestampRequest", requestText);
                // Second chance: only when no reply was set, the TimestampRequest event is fired
                // with the server address and its reply is taken.
                if (string.IsNullOrEmpty(FTimestampResponse))
                {
                    string[] response = ErrorUtils.MakeStringRef("");
                    bool[] accept = ErrorUtils.MakeBoolRef(true);
                    FEvents.FireTimestampRequest(FTimestampServer, requestText, response, accept);
                    FTimestampResponse = ErrorUtils.GetStringRef(response);
                }
            }
            if (!string.IsNullOrEmpty(FTimestampResponse))
            {
                try
                {
                    byte[] responseBytes = AlgorithmCodec.DecodeBinary(FTimestampResponse);
                    responseStream.Write(responseBytes, 0, responseBytes != null ? responseBytes.Length : 0);
                    success = true;
                }
                catch (Exception ex)
                {
                    // Decode or write errors are rethrown only if the default handler asks for it;
                    // otherwise success stays false.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Reports timestamp errors to the owner as a TimestampError notification with the
        /// formatted error text, then restores the client's attempt count to the configured value.
        /// </summary>
        protected internal void HandleTSPError(object sender, int errorCode, int statusCode, int failureInfo, string message)
        {
            if (FEvents != null)
            {
                FEvents.FireNotification("TimestampError", TspClient.FormatError(errorCode, statusCode, failureInfo, message));
            }
            if (sender is TspClient)
            {
                (sender as TspClient).AttemptCount = FTspAttemptCount;
            }
        }

        /// <summary>
        /// Runs before each signature widget is drawn. It publishes the signature name and
        /// last-widget flag, lets the owner change them, re-applies the widget setup to the
        /// signature, and refreshes the widget when the owner asks.
        /// </summary>
        protected internal void tsbPDFPrepareSignatureWidgetEventCallback(object Sender, SBPDF.TElPDFSignature Sig, ref bool IsLastSignatureWidget)
        {
            FSignature.SignatureName = Sig.SignatureName;
            // Exposed through the LastSignatureWidget setting, so the owner can change it during
            // the notification; the flag is read back right after.
            FLastSignatureWidget = IsLastSignatureWidget;
            if (FEvents != null)
            {
                FEvents.FireNotification("SignatureWidgetPrepare", "");
            }
            IsLastSignatureWidget = FLastSignatureWidget;
            bool refresh = false;
            if (FEvents != null)
            {
                bool[] refreshRef = ErrorUtils.MakeBoolRef(refresh);
                // The pre-render event speaks in terms of more widgets to come, the inverse of the
                // last-widget flag: a last widget is passed as false and a returned true clears
                // the flag again.
                bool[] moreRef = ErrorUtils.MakeBoolRef(!IsLastSignatureWidget);
                FEvents.FirePreRenderWidget(moreRef, refreshRef);
                IsLastSignatureWidget = !ErrorUtils.GetBoolRef(moreRef);
                refresh = ErrorUtils.GetBoolRef(refreshRef);
            }
            // Reapplied here so owner changes made in the events above reach the signature being
            // drawn.
            SetupSignature(Sig);
            RaiseObjectHook(0, "PDFSigner.SignatureWidgetPrepare.PdfSignature", Sig);
            if (refresh)
            {
                RefreshWidget();
            }
        }

        /// <summary>
        /// Forwards to the owner's TLS certificate validation event; accept is a one-element array
        /// through which the owner's answer comes back.
        /// </summary>
        protected internal override void RaiseOwnerPasswordRequest(string serverHost, string serverIP, bool[] accept)
        {
            if (FEvents != null)
            {
                FEvents.FireTLSCertValidate(serverHost, serverIP, accept);
            }
        }

        /// <summary>
        /// Forwards to the owner's chain-element-needed event with the kind, certificate and
        /// source.
        /// </summary>
        protected internal override void RaiseAttributeChanged(int kind, string certificate, string source)
        {
            if (FEvents != null)
            {
                FEvents.FireChainElementNeeded(kind, certificate, source);
            }
        }

        /// <summary>
        /// Forwards to the owner's chain-element-download event; action is a one-element array the
        /// owner can change.
        /// </summary>
        protected internal override void RaiseTimestampUpdated(int kind, string certificate, string source, string location, int[] action)
        {
            if (FEvents != null)
            {
                FEvents.FireChainElementDownload(kind, certificate, source, location, action);
            }
        }

        /// <summary>
        /// Forwards to the owner's chain validation progress event; the owner's choice comes back
        /// through the action array.
        /// </summary>
        protected internal override void RaiseCertificateChanged(string eventKind, string certificate, string validatingCertificate, int[] action)
        {
            if (FEvents != null)
            {
                FEvents.FireChainValidationProgress(eventKind, certificate, validatingCertificate, action);
            }
        }

        /// <summary>
        /// Forwards to the owner's TLS handshake event; setting the abort array's element stops the
        /// connection.
        /// </summary>
        protected internal override void RaiseRevocationChanged(string serverHost, bool[] abort)
        {
            if (FEvents != null)
            {
                FEvents.FireTLSHandshake(serverHost, abort);
            }
        }

        /// <summary>
        /// Forwards established TLS connection details to the owner, who can abort through the
        /// array.
        /// </summary>
        protected internal override void RaiseSignatureValueChanged(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
        {
            if (FEvents != null)
            {
                FEvents.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
            }
        }

        /// <summary>
        /// Forwards the TLS shutdown notice for the host.
        /// </summary>
        protected internal override void RaiseSignatureRemoved(string host)
        {
            if (FEvents != null)
            {
                FEvents.FireTLSShutdown(host);
            }
        }

        /// <summary>
        /// Forwards the TLS client certificate request, then copies each certificate of
        /// TLSClientChain into the validator binder's client chain.
        /// </summary>
        protected internal override void RaiseCrlChanged(string distinguishedNames, string keyTypes)
        {
            if (FEvents != null)
            {
                FEvents.FireTLSCertNeeded(distinguishedNames, keyTypes);
            }
            // The copy runs after the event, so a chain set by the owner inside the handler is
            // picked up.
            for (int i = 0; i < ValidationContextStore.TLSClientChain.Count; i++)
            {
                ValidationContextStore.ValidatorBinder.ClientChain.Add((SBX509.TElX509Certificate)ValidationContextStore.TLSClientChain[i].NativeCertificate, true);
            }
        }

        /// <summary>
        /// Forwards an error code and description to the owner's error event.
        /// </summary>
        protected internal override void RaiseOcspChanged(int errorCode, string description)
        {
            if (FEvents != null)
            {
                FEvents.FireError(errorCode, description);
            }
        }

        /// <summary>
        /// Forwards a found signature; the owner can switch off signature or chain validation
        /// through the two arrays.
        /// </summary>
        protected internal override void RaiseSignatureValidationStarted(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, bool certFound, bool[] validateSignature, bool[] validateChain)
        {
            if (FEvents != null)
            {
                FEvents.FireSignatureFound(index, entityLabel, issuerRDN, serialNumber, certFound, validateSignature, validateChain);
            }
        }

        /// <summary>
        /// Forwards the result of one signature's validation.
        /// </summary>
        protected internal override void RaiseSignatureValidated(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, int validationResult)
        {
            if (FEvents != null)
            {
                FEvents.FireSignatureValidated(index, entityLabel, issuerRDN, serialNumber, validationResult);
            }
        }

        /// <summary>
        /// Forwards a found timestamp; the arrays let the owner skip timestamp or chain validation.
        /// </summary>
        protected internal override void RaiseTimestampValidationStarted(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, bool certFound, bool[] validateTimestamp, bool[] validateChain)
        {
            if (FEvents != null)
            {
                FEvents.FireTimestampFound(index, entityLabel, issuerRDN, serialNumber, certFound, validateTimestamp, validateChain);
            }
        }

        /// <summary>
        /// Forwards a timestamp's validation result with its time and chain details.
        /// </summary>
        protected internal override void RaiseTimestampValidated(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, string time, int validationResult, int chainValidationResult, int chainValidationDetails)
        {
            if (FEvents != null)
            {
                FEvents.FireTimestampValidated(index, entityLabel, issuerRDN, serialNumber, time, validationResult, chainValidationResult, chainValidationDetails);
            }
        }

        /// <summary>
        /// Forwards one chain validation result.
        /// </summary>
        protected internal override void RaiseChainValidated(int index, string entityLabel, int validationResult, int validationDetails)
        {
            if (FEvents != null)
            {
                FEvents.FireChainValidated(index, entityLabel, validationResult, validationDetails);
            }
        }

        /// <summary>
        /// Forwards to the owner's document-loaded event; the cancel array carries the owner's
        /// answer back.
        /// </summary>
        protected internal override void RaiseProgress(bool[] cancel)
        {
            if (FEvents != null)
            {
                FEvents.FireDocumentLoaded(cancel);
            }
        }

        /// <summary>
        /// Forwards a named notification with its parameter text.
        /// </summary>
        protected internal override void NotifyEvent(string eventId, string eventParam)
        {
            if (FEvents != null)
            {
                FEvents.FireNotification(eventId, eventParam);
            }
        }

        /// <summary>
        /// Forwards details of an encrypted document's recipient; the owner can skip this recipient
        /// through the array.
        /// </summary>
        protected internal override void RaisePasswordRequest(bool certUsed, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool needCredential, bool[] skipThis)
        {
            if (FEvents != null)
            {
                FEvents.FireEncrypted(certUsed, issuerRDN, serialNumber, subjectKeyID, needCredential, skipThis);
            }
        }

        /// <summary>
        /// Asks the owner to sign a hash through the ExternalSign event and returns the decoded
        /// signature, or empty bytes when there is no event sink. For a PKCS#1 handler without PSS
        /// that receives a finished hash, the parameter text is InputIsHash=1;Scheme=PKCS1.
        /// </summary>
        protected internal byte[] FireExternalSign(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler Handler, byte[] Hash)
        {
            byte[] result;
            if (FEvents == null)
            {
                result = ErrorUtils.EmptyBytes();
                return result;
            }
            try
            {
                string pars = "";
                string hashAlgorithm = "";
                string data;
                if (Handler != null)
                {
                    hashAlgorithm = AlgorithmMapper.HashAlgorithmToString(Handler.HashAlgorithm);
                    // InputIsHash is the inverse of ExternalHashCalculation: when the hash is
                    // computed outside, the input is not yet a hash and the value is 0.
                    if (Handler.RemoteSigningParams.ExternalHashCalculation)
                    {
                        pars = "InputIsHash=0";
                    }
                    else
                    {
                        pars = "InputIsHash=1";
                    }
                    // Scheme details are added only for PKCS#1 signatures; CMS requests carry no
                    // scheme text.
                    if (Handler.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1)
                    {
                        if (Handler.UsePSS)
                        {
                            pars += ";Scheme=PSS";
                            int certIndex;
                            // Only a positive certificate index is used; zero or negative values
                            // fall back to the first stored certificate.
                            if (Handler.RemoteSigningParams.CertificateIndex > 0)
                            {
                                certIndex = Handler.RemoteSigningParams.CertificateIndex;
                            }
                            else
                            {
                                certIndex = 0;
                            }
                            SBX509.TElX509Certificate cert;
                            // A missing or out-of-range store gives a null certificate, which is
                            // still passed to the PSS parameter helper.
                            if (certIndex >= 0 && Handler.CertStorage != null && Handler.CertStorage.Count > certIndex)
                            {
                                cert = Handler.CertStorage[certIndex];
                            }
                            else
                            {
                                cert = null;
                            }
                            pars += AlgorithmMapper.GetPSSSchemeParamsFromCert(cert);
                        }
                        else
                        {
                            pars += ";Scheme=PKCS1";
                        }
                    }
                }
                int hashLength = Hash != null ? Hash.Length : 0;
                // Async modes 3 and 4 wrap the hex hash in an encoded external-hash request and
                // unwrap the reply; other modes exchange plain hex and decoded bytes.
                if (FExternalCrypto.AsyncMode == 3 || FExternalCrypto.AsyncMode == 4)
                {
                    data = AlgorithmMapper.EncodeExternalHash(FExternalCrypto, "", hashAlgorithm, pars, ErrorUtils.BytesToHex(Hash, 0, hashLength));
                }
                else
                {
                    data = ErrorUtils.BytesToHex(Hash, 0, hashLength);
                }
                string[] signedData = ErrorUtils.MakeStringRef("");
                FEvents.FireExternalSign("", hashAlgorithm, pars, data, signedData);
                if (FExternalCrypto.AsyncMode == 3 || FExternalCrypto.AsyncMode == 4)
                {
                    result = AlgorithmCodec.DecodeBinary(AlgorithmMapper.DecodeExternalSignature(FExternalCrypto, ErrorUtils.GetStringRef(signedData)));
                }
                else
                {
                    result = AlgorithmCodec.DecodeBinary(ErrorUtils.GetStringRef(signedData));
                }
            }
            catch (Exception ex)
            {
                // Failures become empty bytes unless the default handler asks for a rethrow.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                {
                    throw;
                }
                result = ErrorUtils.EmptyBytes();
            }
            return result;
        }

        /// <summary>
        /// Runs before each timestamp request of the client: notifies the owner, resets the attempt
        /// count, applies the server address and request policy, and for HTTP connections applies
        /// the shared connection, TLS and cookie settings.
        /// </summary>
        protected internal void HandleBeforeTimestamp(object sender)
        {
            if (!(sender is TspClient))
            {
                return;
            }
            TspClient client = sender as TspClient;
            if (FEvents != null)
            {
                FEvents.FireNotification("BeforeTimestamp", "");
            }
            client.AttemptCount = FTspAttemptCount;
            // Set only when a server is configured, so an address chosen by Configure, such as a
            // profile's fixed one, is otherwise kept.
            if (!ErrorUtils.IsEmpty(FTimestampServer))
            {
                client.Url = FTimestampServer;
            }
            if (!ErrorUtils.IsEmpty(FTspReqPolicy))
            {
                client.ReqPolicy = SBStrUtils.__Global.StrToOID(FTspReqPolicy);
            }
            else
            {
                // An empty policy setting sends an empty policy.
                client.ReqPolicy = SBUtils.__Global.EmptyArray();
            }
            if (client.IsHttp())
            {
                // The HTTP client is prepared here, right before the request, so later changes to
                // the shared settings still apply.
                ValidationContextStore.ConnectionSettings.Prepare();
                SBHTTPSClient.TElHTTPSClient httpClient = client.HTTPClient;
                ValidationContextStore.SetupHTTPClientEvents(httpClient);
                ValidationContextStore.ApplyHTTPClientSettings(httpClient);
                SetupCookieCaching(httpClient);
            }
        }

        /// <summary>
        /// Embeds a TrueType font from a directory as a composite font: a Type 0 font with
        /// Identity-H encoding over a CIDFontType2 descendant. Metrics come from a .ufm file beside
        /// the .ttf when present, or from fixed values plus .w and .ctg files for FreeSerif; any
        /// other name without a .ufm gets only the font file and default descriptor values.
        /// </summary>
        protected internal void AddTrueTypeFont(string FontDir, string FontName, SBPDF.TElPDFSignatureWidgetProps Wid)
        {
            SBPDF.TElPDFCompositeFont font = new SBPDF.TElPDFCompositeFont();
            SBPDF.TElPDFCIDFont cidFont = new SBPDF.TElPDFCIDFont();
            SBPDF.TElPDFCIDSystemInfo systemInfo = new SBPDF.TElPDFCIDSystemInfo();
            SBPDF.TElPDFCIDFontDescriptor descriptor = new SBPDF.TElPDFCIDFontDescriptor();
            NumberFormatInfo format;
            StreamReader reader;
            string[] parts;
            int code, glyph;
            byte[] data;
            byte[] cidToGid = null;
            string dir;
            // A directory without a trailing separator gets one, so C:\fonts becomes C:\fonts\
            // before file names are appended.
            if (!string.IsNullOrEmpty(FontDir))
            {
                dir = FontDir;
                if (!SBStrUtils.__Global.StringEndsWith(dir, new string(SBStrUtils.__Global.GetPathSeparator(), 1)))
                {
                    dir += new string(SBStrUtils.__Global.GetPathSeparator(), 1);
                }
            }
            else
            {
                dir = "";
            }
            // The raw .ttf bytes are always embedded as the descriptor's FontFile2.
            data = ErrorLogger.ReadFileBytes(string.Concat(dir, FontName, ".ttf"));
            descriptor.FontFile2 = data;
            string line;
            int pos, first, last, width;
            if (ErrorUtils.FileExists(string.Concat(dir, FontName, ".ufm")))
            {
                // The CID-to-glyph map holds two bytes for each of 65536 codes, 131072 bytes in
                // all, and flag 32 marks the font as nonsymbolic in PDF terms.
                SBUtils.__Global.SetLength(ref cidToGid, 131072);
                descriptor.Flags = 32;
                format = new NumberFormatInfo();
                format.NumberDecimalSeparator = ".";
                reader = new StreamReader(string.Concat(dir, FontName, ".ufm"));
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line == "")
                    {
                        continue;
                    }
                    // Lines are split on single spaces into keyword and values; empty lines and
                    // lines with fewer than two parts are skipped.
                    parts = line.Split(new char[] { ' ' });
                    if (parts.Length < 2)
                    {
                        continue;
                    }
                    if (parts[0] == "U")
                    {
                        // Character lines need at least 11 parts: the code at position 1, width at
                        // 4, glyph name at 7 and glyph index at 10.
                        if (parts.Length < 11)
                        {
                            continue;
                        }
                        code = int.Parse(parts[1]);
                        width = int.Parse(parts[4]);
                        if (code >= 0)
                        {
                            glyph = int.Parse(parts[10]);
                            // Only codes below 65535 with a positive glyph index are mapped. For
                            // code 65 and glyph 36, bytes 130 and 131 become 0 and 36, and code 65
                            // gets its width in the W array.
                            if (code >= 0 && code < 65535 && glyph > 0)
                            {
                                cidToGid[code * 2] = (byte)(glyph >> 8);
                                cidToGid[code * 2 + 1] = (byte)(glyph & 255);
                                cidFont.W.Add(code, width);
                            }
                            if (parts.Length > 13 && code == 88)
                            {
                                descriptor.XHeight = int.Parse(parts[13]);
                            }
                        }
                        // The width of the .notdef glyph becomes the missing width unless one was
                        // already set.
                        if (parts[7] == ".notdef" && descriptor.MissingWidth == 0)
                        {
                            descriptor.MissingWidth = width;
                        }
                    }
                    else if (parts[0] == "FontName")
                    {
                        descriptor.FontName = parts[1];
                    }
                    else if (parts[0] == "Weight")
                    {
                        // A weight keyword sets StemV only when no StdVW line has set it yet: bold
                        // or black give 120 and anything else 70.
                        if (descriptor.StemV == 0)
                        {
                            string weight = parts[1].ToLower();
                            if (weight == "bold" || weight == "black")
                            {
                                descriptor.StemV = 120;
                            }
                            else
                            {
                                descriptor.StemV = 70;
                            }
                        }
                    }
                    else if (parts[0] == "ItalicAngle")
                    {
                        // The angle is parsed with a dot decimal separator regardless of locale,
                        // then truncated to an integer; any non-zero angle adds the PDF italic
                        // flag 64.
                        descriptor.ItalicAngle = (int)double.Parse(parts[1], format);
                        if (descriptor.ItalicAngle != 0d)
                        {
                            descriptor.Flags = descriptor.Flags | 64;
                        }
                    }
                    else if (parts[0] == "Ascender")
                    {
                        descriptor.Ascent = int.Parse(parts[1]);
                        // CapHeight defaults to the ascent unless a CapHeight line has already set
                        // it; a later CapHeight line overrides it.
                        if (descriptor.CapHeight == 0)
                        {
                            descriptor.CapHeight = descriptor.Ascent;
                        }
                    }
                    else if (parts[0] == "Descender")
                    {
                        descriptor.Descent = int.Parse(parts[1]);
                    }
                    else if (parts[0] == "IsFixedPitch")
                    {
                        if (parts[1] == "true")
                        {
                            // Fixed-pitch fonts get the PDF FixedPitch flag 1.
                            descriptor.Flags = descriptor.Flags | 1;
                        }
                    }
                    else if (parts[0] == "FontBBox")
                    {
                        if (parts.Length < 5)
                        {
                            continue;
                        }
                        descriptor.FontBBoxX1 = int.Parse(parts[1]);
                        descriptor.FontBBoxY1 = int.Parse(parts[2]);
                        descriptor.FontBBoxX2 = int.Parse(parts[3]);
                        descriptor.FontBBoxY2 = int.Parse(parts[4]);
                    }
                    else if (parts[0] == "CapHeight")
                    {
                        descriptor.CapHeight = int.Parse(parts[1]);
                    }
                    else if (parts[0] == "StdVW")
                    {
                        descriptor.StemV = int.Parse(parts[1]);
                    }
                }
                reader.Close();
                // A font file without a .notdef width falls back to a missing width of 600.
                if (descriptor.MissingWidth == 0)
                {
                    descriptor.MissingWidth = 600;
                }
                cidFont.CIDToGIDMapData = cidToGid;
            }
            else if (FontName == "FreeSerif")
            {
                descriptor.FontName = FontName;
                descriptor.Ascent = 1166;
                descriptor.Descent = -446;
                descriptor.CapHeight = 1166;
                descriptor.Flags = 32;
                descriptor.FontBBoxX1 = -672;
                descriptor.FontBBoxY1 = -446;
                descriptor.FontBBoxX2 = 1588;
                descriptor.FontBBoxY2 = 1166;
                descriptor.ItalicAngle = 0d;
                descriptor.StemV = 70;
                descriptor.MissingWidth = 700;
                cidFont.DW = 700;
                // Each .w line is either first last width, giving one width to a range, or code
                // width for one code; for example 32 126 500 sets codes 32 to 126 to 500.
                reader = new StreamReader(string.Concat(dir, FontName, ".w"));
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line == "")
                    {
                        continue;
                    }
                    pos = line.IndexOf(' ');
                    if (pos >= 0)
                    {
                        first = int.Parse(line.Substring(0, pos));
                        line = line.Substring(pos + 1).Trim();
                        pos = line.IndexOf(' ');
                        if (pos >= 0)
                        {
                            last = int.Parse(line.Substring(0, pos));
                            width = int.Parse(line.Substring(pos + 1));
                            cidFont.W.AddRange(first, last, width);
                        }
                        else
                        {
                            width = int.Parse(line);
                            cidFont.W.Add(first, width);
                        }
                    }
                }
                reader.Close();
                // The .ctg file supplies a prebuilt CID-to-glyph map in place of the one built
                // from .ufm data.
                data = ErrorLogger.ReadFileBytes(string.Concat(dir, FontName, ".ctg"));
                cidFont.CIDToGIDMapData = data;
            }
            font.BaseFont = descriptor.FontName;
            font.Encoding = "Identity-H";
            font.ResourceName = "T1_0";
            // The ToUnicode CMap maps every code from 0000 to FFFF onto the same Unicode value, an
            // identity mapping that matches the Identity-H encoding.
            font.ToUnicode = SBUtils.__Global.BytesOfString(string.Concat(new string[] { "%!PS-Adobe-3.0 Resource-CMap\r\n%%BeginResource: CMap ", FontName, "-Map-Name\r\n%%Title: (", FontName, "-Map-Name Adobe UCS 0)\r\n%%Version: 1\r\n/CIDInit /ProcSet findresource begin\r\n12 dict begin\r\nbegincmap\r\n/CIDSystemInfo 3 dict dup begin\r\n/Registry (Adobe) def\r\n/Ordering (UCS) def\r\n/Supplement 0 def\r\nend def\r\n/CMapName /", FontName, "-Map-Name def\r\n/CMapVersion 1 def\r\n/CMapType 0 def\r\n/WMode 0 def\r\n1 begincodespacerange\r\n<0000> <FFFF>\r\nendcodespacerange\r\n1 beginbfrange\r\n<0000> <FFFF> <0000>\r\nendbfrange\r\nendcmap\r\nCMapName currentdict /CMap defineresource pop\r\nend\r\nend\r\n%%EndResource\r\n%%EOF" }));
            font.DescendantFonts = cidFont;
            systemInfo.Registry = "Adobe";
            systemInfo.Ordering = "UCS";
            cidFont.Subtype = "CIDFontType2";
            cidFont.BaseFont = descriptor.FontName;
            cidFont.CIDSystemInfo = systemInfo;
            cidFont.FontDescriptor = descriptor;
            // All four objects are registered with the widget; the composite font and its
            // descendant as fonts, the system info and descriptor as font objects.
            Wid.AddFont(font);
            Wid.AddFont(cidFont);
            Wid.AddFontObject(systemInfo);
            Wid.AddFontObject(descriptor);
        }

        /// <summary>
        /// Resolves a font name to a loaded font file, caching each one by resolved file name. A
        /// leading ttf: is stripped, then a name that is not an existing file is looked up in the
        /// system font list when it has no extension, falls back to the name with .ttf, and is
        /// finally searched in each font directory. For example Arial not in the list becomes
        /// Arial.ttf and is looked for in every font path.
        /// </summary>
        protected internal SBOpenTypeFont.TElOTFFileInfo GetTrueTypeFont(string FontName)
        {
            string fileName, candidate;
            int index;
            bool found;
            SBOpenTypeFont.TElOTFFileInfo info = null;
            // An empty name raises a font-not-found error.
            if (ErrorUtils.IsEmpty(FontName))
            {
                ErrorUtils.RaiseError(1048578, string.Concat("Font not found: ", FontName));
            }
            if (FCachedFonts == null)
            {
                FCachedFonts = new SBStringList.TElStringList();
            }
            fileName = FontName;
            if (SBStrUtils.__Global.StringStartsWith(fileName, "ttf:", true))
            {
                fileName = ErrorUtils.Trim(ErrorUtils.SubstringFrom(fileName, ErrorUtils.StringStartIndex() + 4));
            }
            // The cache is checked after each name change, so different spellings that resolve to
            // the same file share one entry.
            index = FCachedFonts.IndexOf(fileName);
            if (index >= 0)
            {
                info = FCachedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
                return info;
            }
            if (!ErrorUtils.FileExists(fileName))
            {
                candidate = SBStrUtils.__Global.SBExtractFileExt(fileName);
                if (ErrorUtils.IsEmpty(candidate))
                {
                    if (FFontNamesWithPaths == null)
                    {
                        FFontNamesWithPaths = new SBStringList.TElStringList();
                        PdfSignerUtils.GetSystemFontNames(FFontNamesWithPaths);
                    }
                    // Note the lookup uses the original name passed in, while later steps use the
                    // stripped file name.
                    candidate = FFontNamesWithPaths.Value(FontName);
                    if (!ErrorUtils.IsEmpty(candidate))
                    {
                        fileName = candidate;
                    }
                    else
                    {
                        fileName = SBStrUtils.__Global.ReplaceExt(fileName, ".ttf");
                    }
                    index = FCachedFonts.IndexOf(fileName);
                    if (index >= 0)
                    {
                        info = FCachedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
                        return info;
                    }
                }
                if (!ErrorUtils.FileExists(fileName))
                {
                    found = false;
                    if (FFontPaths == null)
                    {
                        FFontPaths = new SBStringList.TElStringList();
                        PdfSignerUtils.GetSystemFontPaths(FFontPaths);
                    }
                    for (int i = 0; i < FFontPaths.Count; i++)
                    {
                        if (ErrorUtils.IsEmpty(FFontPaths[i]))
                        {
                            continue;
                        }
                        // The first font directory holding the file wins; empty entries in the
                        // path list are skipped.
                        candidate = Path.GetFullPath(string.Concat(FFontPaths[i], new string(ErrorLogger.PathDelimiter(), 1), fileName));
                        if (ErrorUtils.FileExists(candidate))
                        {
                            fileName = candidate;
                            found = true;
                            break;
                        }
                    }
                    // A name found neither as a file nor in any font directory raises
                    // font-not-found.
                    if (!found)
                    {
                        ErrorUtils.RaiseError(1048578, string.Concat("Font not found: ", FontName));
                    }
                    index = FCachedFonts.IndexOf(fileName);
                    if (index >= 0)
                    {
                        info = FCachedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
                        return info;
                    }
                }
            }
            info = new SBOpenTypeFont.TElOTFFileInfo();
            try
            {
                // A file that fails to load is freed and the error rethrown, so nothing
                // half-loaded enters the cache.
                info.LoadFromFile(fileName, false);
            }
            catch (Exception)
            {
                Release(ref info);
                throw;
            }
            // The cache owns the info object; Dispose frees each entry.
            FCachedFonts.AddObject(fileName, info);
            return info;
        }

        /// <summary>
        /// Copies attachment metadata into a library attachment; the file name fills both the plain
        /// and Unicode name, and both dates are parsed from text.
        /// </summary>
        protected internal void SetupAttachmentProps(SBPDF.TElPDFFileAttachment Attmt, string ObjName, string FileName, string Description, string SubType, string CDate, string MDate)
        {
            Attmt.ObjectName = ObjName;
            Attmt.Filename = FileName;
            Attmt.UnicodeFilename = FileName;
            Attmt.Description = Description;
            Attmt.SubType = SubType;
            Attmt.CreationDate = ErrorUtils.ParseDateTime(CDate);
            Attmt.ModificationDate = ErrorUtils.ParseDateTime(MDate);
        }

        public CertificateInfo GetSigningCertificate()
        {
            return FSigningCertificate;
        }

        /// <summary>
        /// Stores a private clone of the given certificate, freeing any previous one; null just
        /// clears it.
        /// </summary>
        public void SetSigningCertificate(CertificateInfo value)
        {
            Release(ref FSigningCertificate);
            if (value != null)
            {
                FSigningCertificate = new CertificateInfo();
                // Cloning lets the caller free or change its own certificate object afterwards.
                value.NativeCertificate.Clone((SBX509.TElX509Certificate)FSigningCertificate.NativeCertificate, true);
            }
        }

        public CertificateCollection GetSigningChain()
        {
            return FSigningChain;
        }

        /// <summary>
        /// Copies the given chain into the owned collection, or clears it on null so no chain is
        /// added when signing. Passing the current chain object itself is ignored, which also
        /// prevents assigning a collection onto itself.
        /// </summary>
        public void SetSigningChain(CertificateCollection value)
        {
            if (!ReferenceEquals(value, FSigningChain) && !ReferenceEquals(value, FOwnSigningChain))
            {
                if (value != null)
                {
                    FOwnSigningChain.Assign((KeyListBase)value);
                    FSigningChain = FOwnSigningChain;
                }
                else
                {
                    FOwnSigningChain.Clear();
                    FSigningChain = null;
                }
            }
        }

        public string GetTimestampServer()
        {
            return FTimestampServer;
        }

        public void SetTimestampServer(string value)
        {
            FTimestampServer = value;
        }

        public SignatureWrapper GetSignature()
        {
            return FSignature;
        }

        /// <summary>
        /// Copies the settings of the given wrapper into the existing one instead of replacing it,
        /// so FWidget stays bound to the same native signature.
        /// </summary>
        public void SetSignature(SignatureWrapper value)
        {
            FSignature.CopyFrom((SettingsItem)value);
        }

        public WidgetAnnotation GetWidget()
        {
            return FWidget;
        }

        /// <summary>
        /// Copies settings into the existing widget wrapper for the same reason.
        /// </summary>
        public void SetWidget(WidgetAnnotation value)
        {
            FWidget.CopyFrom((SettingsItem)value);
        }

        public bool GetOfflineMode()
        {
            return FOfflineMode;
        }

        public void SetOfflineMode(bool value)
        {
            FOfflineMode = value;
        }

        public int GetEmptyFieldIndex()
        {
            return FEmptyFieldIndex;
        }

        public void SetEmptyFieldIndex(int value)
        {
            FEmptyFieldIndex = value;
        }

        /// <summary>
        /// The revocation and certificate accessors below read and write ValidationContextStore
        /// directly, so they affect validation in every path.
        /// </summary>
        public int GetRevocationCheck()
        {
            return ValidationContextStore.RevocationCheck;
        }

        public void SetRevocationCheck(int value)
        {
            ValidationContextStore.RevocationCheck = value;
        }

        public bool GetIgnoreChainValidationErrors()
        {
            return ValidationContextStore.IgnoreChainValidationErrors;
        }

        public void SetIgnoreChainValidationErrors(bool value)
        {
            ValidationContextStore.IgnoreChainValidationErrors = value;
        }

        public CertificateCollection GetBlockedCertificates()
        {
            return ValidationContextStore.BlockedCertificates;
        }

        public void SetBlockedCertificates(CertificateCollection value)
        {
            ValidationContextStore.BlockedCertificates = value;
        }

        public CertificateCollection GetKnownCertificates()
        {
            return ValidationContextStore.KnownCertificates;
        }

        public void SetKnownCertificates(CertificateCollection value)
        {
            ValidationContextStore.KnownCertificates = value;
        }

        public CertificateCollection GetTrustedCertificates()
        {
            return ValidationContextStore.TrustedCertificates;
        }

        public void SetTrustedCertificates(CertificateCollection value)
        {
            ValidationContextStore.TrustedCertificates = value;
        }

        public ChainSettings GetKnownCRLs()
        {
            return ValidationContextStore.KnownCRLs;
        }

        public void SetKnownCRLs(ChainSettings value)
        {
            ValidationContextStore.KnownCRLs = value;
        }

        public CipherNode GetKnownOCSPs()
        {
            return ValidationContextStore.KnownOCSPs;
        }

        public void SetKnownOCSPs(CipherNode value)
        {
            ValidationContextStore.KnownOCSPs = value;
        }

        /// <summary>
        /// Maps the library strategy to its public integer: basic 0, smart 1, smart with trial
        /// timestamp 2, predefined size 3; any other value reads as 0.
        /// </summary>
        public int GetSignatureSizeEstimationStrategy()
        {
            int result;
            switch (FSignatureSizeEstimationStrategy)
            {
                case SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesBasic:
                    result = 0;
                    break;
                case SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart:
                    result = 1;
                    break;
                case SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp:
                    result = 2;
                    break;
                case SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize:
                    result = 3;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }

        /// <summary>
        /// The reverse mapping; values outside 0 to 3 raise an error and leave the strategy
        /// unchanged.
        /// </summary>
        public void SetSignatureSizeEstimationStrategy([ElementName("PDFSignatureSizeEstimationStrategy")] int value)
        {
            switch (value)
            {
                case 0:
                    FSignatureSizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesBasic;
                    break;
                case 1:
                    FSignatureSizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
                    break;
                case 2:
                    FSignatureSizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp;
                    break;
                case 3:
                    FSignatureSizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize;
                    break;
                default:
                    ErrorUtils.RaiseError(1048580, "Unsupported signature size estimation strategy");
                    break;
            }
        }

        /// <summary>
        /// Always returns empty bytes, and the setter ignores its value.
        /// </summary>
        public byte[] GetReservedData()
        {
            return ErrorUtils.EmptyBytes();
        }

        public void SetReservedData(byte[] value)
        {
        }

        public CrlManagerOptions GetExternalCrypto()
        {
            return FExternalCrypto;
        }

        public ChainValidityResult GetProxy()
        {
            return ValidationContextStore.ProxySettings;
        }

        public LoggerInfo GetSocketSettings()
        {
            return ValidationContextStore.SocketSettings;
        }

        public TlsOptions GetTLSSettings()
        {
            return ValidationContextStore.TlsSettings;
        }

        public CertificateCollection GetTLSClientChain()
        {
            return ValidationContextStore.TLSClientChain;
        }

        public void SetTLSClientChain(CertificateCollection value)
        {
            ValidationContextStore.TLSClientChain = value;
        }

        public CertificateCollection GetTLSServerChain()
        {
            return ValidationContextStore.TLSServerChain;
        }

        public string GetProfile()
        {
            return FProfile;
        }

        public void SetProfile(string value)
        {
            FProfile = value;
        }

        public bool GetValidateOnOpen()
        {
            return FValidateOnOpen;
        }

        public void SetValidateOnOpen(bool value)
        {
            FValidateOnOpen = value;
        }

        /// <summary>
        /// Returns a named setting as text. Names are matched ignoring case, settings owned by
        /// ValidationContextStore come first, and unknown names go to the base class. Each value is
        /// formatted through the shared value converter.
        /// </summary>
        protected internal override string GetSetting(string a)
        {
            int index = 0;
            string rest;
            string property = null;
            string value = default(string);
            if (ValidationContextStore.IsOwnSetting(a))
            {
                value = ValidationContextStore.GetOwnSetting(a);
            }
            else if (ErrorUtils.SameText(a, "IgnoreChainValidationErrors"))
            {
                value = GetFactory().FormatBool(ValidationContextStore.IgnoreChainValidationErrors);
            }
            else if (ErrorUtils.SameText(a, "IncludeKnownRevocationInfoToSignature") || ErrorUtils.SameText(a, "IncludeKnownRevInfoToSignature") || ErrorUtils.SameText(a, "IncludeRevocationInfo"))
            {
                value = GetFactory().FormatBool(FIncludeRevocationInfo);
            }
            else if (ErrorUtils.SameText(a, "DeepValidation"))
            {
                value = GetFactory().FormatBool(FDeepValidation);
            }
            else if (ErrorUtils.SameText(a, "AutoCollectRevocationInfo"))
            {
                value = GetFactory().FormatBool(FAutoCollectRevocationInfo);
            }
            else if (ErrorUtils.SameText(a, "IncludeRevocationInfoToAdbeAttribute"))
            {
                value = GetFactory().FormatBool(FIncludeRevocationInfoToAdbeAttribute);
            }
            else if (ErrorUtils.SameText(a, "SignatureSizeEstimationStrategy"))
            {
                value = GetFactory().FormatInt(GetSignatureSizeEstimationStrategy());
            }
            else if (ErrorUtils.SameText(a, "PredefinedSignatureSize"))
            {
                value = GetFactory().FormatInt(FPredefinedSignatureSize);
            }
            else if (ErrorUtils.SameText(a, "ExtraSpace"))
            {
                value = GetFactory().FormatInt(FExtraSpace);
            }
            else if (ErrorUtils.SameText(a, "IgnoreTimestampFailure"))
            {
                value = GetFactory().FormatBool(FIgnoreTimestampFailure);
            }
            else if (ErrorUtils.SameText(a, "UsePSS"))
            {
                value = GetFactory().FormatBool(FUsePSS);
            }
            else if (ErrorUtils.SameText(a, "EmptyFullFieldName"))
            {
                value = GetFactory().FormatString(FEmptyFullFieldName);
            }
            else if (ErrorUtils.SameText(a, "PolicyURI"))
            {
                value = GetFactory().FormatString(FPolicyURI);
            }
            else if (ErrorUtils.SameText(a, "PolicyUNOrganization"))
            {
                value = GetFactory().FormatString(FPolicyUNOrganization);
            }
            else if (ErrorUtils.SameText(a, "PolicyUNNumbers"))
            {
                value = GetFactory().FormatIntArray(FPolicyUNNumbers);
            }
            else if (ErrorUtils.SameText(a, "PolicyExplicitText"))
            {
                value = GetFactory().FormatString(FPolicyExplicitText);
            }
            else if (ErrorUtils.SameText(a, "Commitments"))
            {
                value = GetFactory().FormatString(FCommitments);
            }
            else if (ErrorUtils.SameText(a, "CustomTextCount"))
            {
                value = GetFactory().FormatInt(FSignature.NativeSignature.WidgetProps.CustomText.Count);
            }
            else if (SBStrUtils.__Global.StringStartsWith(a, "CustomText", true))
            {
                rest = SBStrUtils.__Global.StringRemove(a, 0, 10);
                ZalreNoConstants.ParsePropertyIndex(rest, FSignature.NativeSignature.WidgetProps.CustomText.Count, ref index, ref property);
                // No property or Text gives the text; each other property has a long and a short
                // name, and unknown names raise an error.
                if (ErrorUtils.IsEmpty(property) || ErrorUtils.SameText(property, "Text"))
                {
                    value = GetFactory().FormatString(FSignature.NativeSignature.WidgetProps.CustomText[index].Text);
                }
                else if (ErrorUtils.SameText(property, "FontSizeX") || ErrorUtils.SameText(property, "FontX"))
                {
                    value = GetFactory().FormatDouble(FSignature.NativeSignature.WidgetProps.CustomText[index].FontSizeX);
                }
                else if (ErrorUtils.SameText(property, "FontSizeY") || ErrorUtils.SameText(property, "FontY"))
                {
                    value = GetFactory().FormatDouble(FSignature.NativeSignature.WidgetProps.CustomText[index].FontSizeY);
                }
                else if (ErrorUtils.SameText(property, "X"))
                {
                    value = GetFactory().FormatDouble(FSignature.NativeSignature.WidgetProps.CustomText[index].X);
                }
                else if (ErrorUtils.SameText(property, "Y"))
                {
                    value = GetFactory().FormatDouble(FSignature.NativeSignature.WidgetProps.CustomText[index].Y);
                }
                else if (ErrorUtils.SameText(property, "FontResourceName") || ErrorUtils.SameText(property, "ResourceName"))
                {
                    value = GetFactory().FormatString(FSignature.NativeSignature.WidgetProps.CustomText[index].FontResourceName);
                }
                else if (ErrorUtils.SameText(property, "CustomData") || ErrorUtils.SameText(property, "Data"))
                {
                    value = GetFactory().FormatString(FSignature.NativeSignature.WidgetProps.CustomText[index].CustomData);
                }
                else
                {
                    ErrorUtils.RaiseError(1048580, "Invalid property name");
                }
            }
            else if (ErrorUtils.SameText(a, "TransparentColor"))
            {
                value = GetFactory().FormatInt(FTransparentColor);
            }
            else if (ErrorUtils.SameText(a, "TransparentColorX"))
            {
                value = GetFactory().FormatInt(FTransparentColorX);
            }
            else if (ErrorUtils.SameText(a, "TransparentColorY"))
            {
                value = GetFactory().FormatInt(FTransparentColorY);
            }
            else if (ErrorUtils.SameText(a, "TransparentColorDelta"))
            {
                value = GetFactory().FormatInt(FTransparentColorDelta);
            }
            else if (ErrorUtils.SameText(a, "TitleFontSize"))
            {
                value = GetFactory().FormatString(FWidget.GetTitleFontSize());
            }
            else if (ErrorUtils.SameText(a, "SectionTextFontSize"))
            {
                value = GetFactory().FormatString(FWidget.GetSectionTextFontSize());
            }
            else if (ErrorUtils.SameText(a, "SectionTitleFontSize"))
            {
                value = GetFactory().FormatString(FWidget.GetSectionTitleFontSize());
            }
            else if (ErrorUtils.SameText(a, "DateFontSize"))
            {
                value = GetFactory().FormatString(FWidget.GetDateFontSize());
            }
            else if (ErrorUtils.SameText(a, "BackgroundImageColorSpace"))
            {
                value = GetFactory().FormatString(PdfSignerUtils.ImageColorSpaceTypeToString(FWidget.FSignature.WidgetProps.Background.ColorSpaceType));
            }
            else if (ErrorUtils.SameText(a, "BackgroundImageBitsPerComponent"))
            {
                value = GetFactory().FormatInt(FWidget.FSignature.WidgetProps.Background.BitsPerComponent);
            }
            else if (ErrorUtils.SameText(a, "BackgroundImageInterpolate"))
            {
                value = GetFactory().FormatBool(FWidget.FSignature.WidgetProps.Background.Interpolate);
            }
            else if (ErrorUtils.SameText(a, "BackgroundMaskImageColorSpace"))
            {
                value = GetFactory().FormatString(PdfSignerUtils.ImageColorSpaceTypeToString(FWidget.FSignature.WidgetProps.Background.MaskImage.ColorSpaceType));
            }
            else if (ErrorUtils.SameText(a, "BackgroundMaskImageBitsPerComponent"))
            {
                value = GetFactory().FormatInt(FWidget.FSignature.WidgetProps.Background.MaskImage.BitsPerComponent);
            }
            else if (ErrorUtils.SameText(a, "BackgroundMaskImageInterpolate"))
            {
                value = GetFactory().FormatBool(FWidget.FSignature.WidgetProps.Background.MaskImage.Interpolate);
            }
            else if (ErrorUtils.SameText(a, "TextObjEncoding"))
            {
                value = GetFactory().FormatInt(FTextObjEncoding);
            }
            else if (ErrorUtils.SameText(a, "FontDir"))
            {
                value = GetFactory().FormatString(FFontDir);
            }
            else if (ErrorUtils.SameText(a, "FontName"))
            {
                value = GetFactory().FormatString(FWidget.FontName);
            }
            else if (ErrorUtils.SameText(a, "FontPaths"))
            {
                if (FFontPaths == null)
                {
                    FFontPaths = new SBStringList.TElStringList();
                    PdfSignerUtils.GetSystemFontPaths(FFontPaths);
                }
                value = GetFactory().FormatString(FFontPaths.Text);
            }
            else if (ErrorUtils.SameText(a, "CollectRevInfoForTimestamps"))
            {
                value = GetFactory().FormatBool(FCollectRevInfoForTimestamps);
            }
            else if (ErrorUtils.SameText(a, "AssemblyOptions"))
            {
                value = GetFactory().FormatString(PdfSignerUtils.AssemblyOptionsToString(FAssemblyOptions));
            }
            else if (ErrorUtils.SameText(a, "SignatureOptions"))
            {
                value = GetFactory().FormatString(PdfSignerUtils.SignatureOptionsToString(FSignatureOptions));
            }
            else if (ErrorUtils.SameText(a, "PAdESOptions"))
            {
                value = GetFactory().FormatString(PdfSignerUtils.PAdESOptionsToString(FPAdESOptions));
            }
            else if (ErrorUtils.SameText(a, "ExtensionIdentifierMode"))
            {
                value = GetFactory().FormatString(PdfSignerUtils.ExtensionIdentifierModeToString(FExtensionIdentifierMode));
            }
            else if (ErrorUtils.SameText(a, "UseLegacyVisualStyle"))
            {
                value = GetFactory().FormatBool(FUseLegacyVisualStyle);
            }
            else if (ErrorUtils.SameText(a, "AutoRotateSignature"))
            {
                value = GetFactory().FormatBool(FAutoRotateSignature);
            }
            else if (ErrorUtils.SameText(a, "BackgroundPosition"))
            {
                value = GetFactory().FormatString(FWidget.GetBackgroundPosition());
            }
            else if (ErrorUtils.SameText(a, "SchemeParams"))
            {
                value = GetFactory().FormatString(FSchemeParams);
            }
            else if (ErrorUtils.SameText(a, "AsyncDocumentID"))
            {
                value = GetFactory().FormatString(FExternalCrypto.DocumentID);
            }
            else if (ErrorUtils.SameText(a, "TimestampResponse"))
            {
                value = GetFactory().FormatString(FTimestampResponse);
            }
            else if (ErrorUtils.SameText(a, "LastSignatureWidget"))
            {
                value = GetFactory().FormatBool(FLastSignatureWidget);
            }
            else if (ErrorUtils.SameText(a, "UpdateKind"))
            {
                value = GetFactory().FormatString(FUpdateKind);
            }
            else if (ErrorUtils.SameText(a, "Locked"))
            {
                value = GetFactory().FormatBool(FWidget.Locked);
            }
            else if (ErrorUtils.SameText(a, "LockedContents"))
            {
                value = GetFactory().FormatBool(FWidget.LockedContents);
            }
            else if (ErrorUtils.SameText(a, "TspHashAlgorithm"))
            {
                value = GetFactory().FormatString(FTspHashAlgorithm);
            }
            else if (ErrorUtils.SameText(a, "TspReqPolicy"))
            {
                value = GetFactory().FormatString(FTspReqPolicy);
            }
            else if (ErrorUtils.SameText(a, "TspAttemptCount"))
            {
                value = GetFactory().FormatInt(FTspAttemptCount);
            }
            else if (ErrorUtils.SameText(a, "AddOutputIntents"))
            {
                value = GetFactory().FormatString(PdfSignerUtils.OutputIntentsToString(FAddOutputIntents));
            }
            else if (ErrorUtils.SameText(a, "WidgetHeight"))
            {
                value = GetFactory().FormatDouble(FSignature.NativeSignature.WidgetProps.HeightReal);
            }
            else if (ErrorUtils.SameText(a, "WidgetWidth"))
            {
                value = GetFactory().FormatDouble(FSignature.NativeSignature.WidgetProps.WidthReal);
            }
            else if (ErrorUtils.SameText(a, "WidgetOffsetX"))
            {
                value = GetFactory().FormatDouble(FSignature.NativeSignature.WidgetProps.OffsetXReal);
            }
            else if (ErrorUtils.SameText(a, "WidgetOffsetY"))
            {
                value = GetFactory().FormatDouble(FSignature.NativeSignature.WidgetProps.OffsetYReal);
            }
            else if (ErrorUtils.SameText(a, "BuildProperties"))
            {
                value = GetFactory().FormatString(PdfSignerUtils.BuildPropertiesToJson(FSignature.NativeSignature.BuildProperties));
            }
            else if (ErrorUtils.SameText(a, "BuildApplicationName"))
            {
                value = GetFactory().FormatString(FSignature.NativeSignature.BuildProperties.Application.ModuleName);
            }
            else if (ErrorUtils.SameText(a, "BuildApplicationVersion"))
            {
                // The version reads the text revision when set, else a non-zero numeric revision,
                // else an empty string.
                if (ErrorUtils.IsEmpty(FSignature.NativeSignature.BuildProperties.Application.RevisionNumberEx))
                {
                    if (FSignature.NativeSignature.BuildProperties.Application.RevisionNumber != 0)
                    {
                        value = GetFactory().FormatInt(FSignature.NativeSignature.BuildProperties.Application.RevisionNumber);
                    }
                    else
                    {
                        value = GetFactory().FormatString("");
                    }
                }
                else
                {
                    value = GetFactory().FormatString(FSignature.NativeSignature.BuildProperties.Application.RevisionNumberEx);
                }
            }
            else if (ErrorUtils.SameText(a, "NewCustomSignedAttributes"))
            {
                value = GetFactory().FormatString(FNewCustomSignedAttributes);
            }
            else if (ErrorUtils.SameText(a, "NewCustomUnsignedAttributes"))
            {
                value = GetFactory().FormatString(FNewCustomUnsignedAttributes);
            }
            else
            {
                value = base.GetSetting(a);
            }
            return value;
        }

        /// <summary>
        /// Stores a named setting from text, mirroring GetSetting's names and order;
        /// ValidationContextStore settings come first and unknown names go to the base class.
        /// </summary>
        protected internal override void SetSetting(string a, string b)
        {
            int index = 0;
            int count;
            string rest;
            string property = null;
            if (ValidationContextStore.IsOwnSetting(a))
            {
                ValidationContextStore.SetOwnSetting(a, b);
            }
            else if (ErrorUtils.SameText(a, "IgnoreChainValidationErrors"))
            {
                ValidationContextStore.IgnoreChainValidationErrors = GetFactory().ParseBool(b);
            }
            else if (ErrorUtils.SameText(a, "IncludeKnownRevocationInfoToSignature") || ErrorUtils.SameText(a, "IncludeKnownRevInfoToSignature") || ErrorUtils.SameText(a, "IncludeRevocationInfo"))
            {
                FIncludeRevocationInfo = GetFactory().ParseBool(b);
            }
            else if (ErrorUtils.SameText(a, "DeepValidation"))
            {
                FDeepValidation = GetFactory().ParseBool(b);
            }
            else if (ErrorUtils.SameText(a, "AutoCollectRevocationInfo"))
            {
                FAutoCollectRevocationInfo = GetFactory().ParseBool(b);
            }
            else if (ErrorUtils.SameText(a, "IncludeRevocationInfoToAdbeAttribute"))
            {
                FIncludeRevocationInfoToAdbeAttribute = GetFactory().ParseBool(b);
            }
            else if (ErrorUtils.SameText(a, "SignatureSizeEstimationStrategy"))
            {
                SetSignatureSizeEstimationStrategy(GetFactory().ParseInt(b));
            }
            else if (ErrorUtils.SameText(a, "PredefinedSignatureSize"))
            {
                FPredefinedSignatureSize = GetFactory().ParseInt(b);
            }
            else if (ErrorUtils.SameText(a, "ExtraSpace"))
            {
                FExtraSpace = GetFactory().ParseInt(b);
            }
            else if (ErrorUtils.SameText(a, "IgnoreTimestampFailure"))
            {
                FIgnoreTimestampFailure = GetFactory().ParseBool(b);
            }
            else if (ErrorUtils.SameText(a, "UsePSS"))
            {
                // Unlike most flags, an unparsable UsePSS value falls back to false.
                FUsePSS = GetFactory().ParseBoolDef(b, false);
            }
            else if (ErrorUtils.SameText(a, "EmptyFullFieldName"))
            {
                FEmptyFullFieldName = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "PolicyURI"))
            {
                FPolicyURI = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "PolicyUNOrganization"))
            {
                FPolicyUNOrganization = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "PolicyUNNumbers"))
            {
                FPolicyUNNumbers = GetFactory().ParseIntArray(b, new int[0]);
            }
            else if (ErrorUtils.SameText(a, "PolicyExplicitText"))
            {
                FPolicyExplicitText = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "Commitments"))
            {
                FCommitments = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "CustomTextCount"))
            {
                // Resizes the custom text list: missing entries are appended as empty placeholders
                // and extra ones removed from the end. Setting 3 on a list of 5 deletes entries 4
                // and 3 in that order.
                count = GetFactory().ParseIntDef(b, 0);
                while (count > FSignature.NativeSignature.WidgetProps.CustomText.Count)
                {
                    FSignature.NativeSignature.WidgetProps.CustomText.Add("", 1d, 1d, 7d);
                }
                while (count < FSignature.NativeSignature.WidgetProps.CustomText.Count)
                {
                    FSignature.NativeSignature.WidgetProps.CustomText.Delete(FSignature.NativeSignature.WidgetProps.CustomText.Count - 1);
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(a, "CustomText", true))
            {
                rest = SBStrUtils.__Global.StringRemove(a, 0, 10);
                ZalreNoConstants.ParsePropertyIndex(rest, FSignature.NativeSignature.WidgetProps.CustomText.Count, ref index, ref property);
                if (ErrorUtils.IsEmpty(property) || ErrorUtils.SameText(property, "Text"))
                {
                    FSignature.NativeSignature.WidgetProps.CustomText[index].Text = GetFactory().ParseString(b);
                }
                else if (ErrorUtils.SameText(property, "FontSizeX") || ErrorUtils.SameText(property, "FontX"))
                {
                    FSignature.NativeSignature.WidgetProps.CustomText[index].FontSizeX = GetFactory().ParseDouble(b, 0d);
                }
                else if (ErrorUtils.SameText(property, "FontSizeY") || ErrorUtils.SameText(property, "FontY"))
                {
                    FSignature.NativeSignature.WidgetProps.CustomText[index].FontSizeY = GetFactory().ParseDouble(b, 0d);
                }
                else if (ErrorUtils.SameText(property, "X"))
                {
                    FSignature.NativeSignature.WidgetProps.CustomText[index].X = GetFactory().ParseDouble(b, 0d);
                }
                else if (ErrorUtils.SameText(property, "Y"))
                {
                    FSignature.NativeSignature.WidgetProps.CustomText[index].Y = GetFactory().ParseDouble(b, 0d);
                }
                else if (ErrorUtils.SameText(property, "FontResourceName") || ErrorUtils.SameText(property, "ResourceName"))
                {
                    FSignature.NativeSignature.WidgetProps.CustomText[index].FontResourceName = GetFactory().ParseString(b);
                }
                else if (ErrorUtils.SameText(property, "CustomData") || ErrorUtils.SameText(property, "Data"))
                {
                    FSignature.NativeSignature.WidgetProps.CustomText[index].CustomData = GetFactory().ParseString(b);
                }
                else
                {
                    ErrorUtils.RaiseError(1048580, "Invalid property name");
                }
            }
            else if (ErrorUtils.SameText(a, "TransparentColor"))
            {
                // Setting a transparent color clears the pixel coordinates, because a color and a
                // sample pixel are alternatives; -1 leaves them unchanged.
                FTransparentColor = GetFactory().ParseIntDef(b, -1);
                if (FTransparentColor != -1)
                {
                    FTransparentColorX = -1;
                    FTransparentColorY = -1;
                }
            }
            else if (ErrorUtils.SameText(a, "TransparentColorX"))
            {
                // A non-negative X turns pixel mode on and defaults an unset Y to 0; a negative or
                // unparsable X clears both coordinates.
                FTransparentColorX = GetFactory().ParseIntDef(b, -1);
                if (FTransparentColorX > -1)
                {
                    if (FTransparentColorY == -1)
                    {
                        FTransparentColorY = 0;
                    }
                }
                else
                {
                    FTransparentColorX = -1;
                    FTransparentColorY = -1;
                }
            }
            else if (ErrorUtils.SameText(a, "TransparentColorY"))
            {
                // Same rule from the Y side: a valid Y defaults an unset X to 0, and an invalid
                // one clears both.
                FTransparentColorY = GetFactory().ParseIntDef(b, -1);
                if (FTransparentColorY > -1)
                {
                    if (FTransparentColorX == -1)
                    {
                        FTransparentColorX = 0;
                    }
                }
                else
                {
                    FTransparentColorX = -1;
                    FTransparentColorY = -1;
                }
            }
            else if (ErrorUtils.SameText(a, "TransparentColorDelta"))
            {
                FTransparentColorDelta = GetFactory().ParseIntDef(b, 0);
                // Negative deltas are stored as 0.
                if (FTransparentColorDelta < 0)
                {
                    FTransparentColorDelta = 0;
                }
            }
            else if (ErrorUtils.SameText(a, "TitleFontSize"))
            {
                FWidget.SetTitleFontSize(GetFactory().ParseString(b));
            }
            else if (ErrorUtils.SameText(a, "SectionTextFontSize"))
            {
                FWidget.SetSectionTextFontSize(GetFactory().ParseString(b));
            }
            else if (ErrorUtils.SameText(a, "SectionTitleFontSize"))
            {
                FWidget.SetSectionTitleFontSize(GetFactory().ParseString(b));
            }
            else if (ErrorUtils.SameText(a, "DateFontSize"))
            {
                FWidget.SetDateFontSize(GetFactory().ParseString(b));
            }
            else if (ErrorUtils.SameText(a, "BackgroundImageColorSpace"))
            {
                FWidget.FSignature.WidgetProps.Background.ColorSpaceType = PdfSignerUtils.ImageColorSpaceTypeFromString(GetFactory().ParseString(b));
            }
            else if (ErrorUtils.SameText(a, "BackgroundImageBitsPerComponent"))
            {
                FWidget.FSignature.WidgetProps.Background.BitsPerComponent = GetFactory().ParseInt(b);
            }
            else if (ErrorUtils.SameText(a, "BackgroundImageInterpolate"))
            {
                FWidget.FSignature.WidgetProps.Background.Interpolate = GetFactory().ParseBool(b);
            }
            else if (ErrorUtils.SameText(a, "BackgroundMaskImageColorSpace"))
            {
                FWidget.FSignature.WidgetProps.Background.MaskImage.ColorSpaceType = PdfSignerUtils.ImageColorSpaceTypeFromString(GetFactory().ParseString(b));
            }
            else if (ErrorUtils.SameText(a, "BackgroundMaskImageBitsPerComponent"))
            {
                FWidget.FSignature.WidgetProps.Background.MaskImage.BitsPerComponent = GetFactory().ParseInt(b);
            }
            else if (ErrorUtils.SameText(a, "BackgroundMaskImageInterpolate"))
            {
                FWidget.FSignature.WidgetProps.Background.MaskImage.Interpolate = GetFactory().ParseBool(b);
            }
            else if (ErrorUtils.SameText(a, "TextObjEncoding"))
            {
                FTextObjEncoding = GetFactory().ParseInt(b);
            }
            else if (ErrorUtils.SameText(a, "FontDir"))
            {
                FFontDir = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "FontName"))
            {
                FWidget.FontName = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "FontPaths"))
            {
                // A FontPaths value replaces the path list, creating it empty first so system
                // paths are not loaded before being overwritten.
                if (FFontPaths == null)
                {
                    FFontPaths = new SBStringList.TElStringList();
                }
                FFontPaths.Text = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "CollectRevInfoForTimestamps"))
            {
                FCollectRevInfoForTimestamps = GetFactory().ParseBool(b);
            }
            else if (ErrorUtils.SameText(a, "AssemblyOptions"))
            {
                FAssemblyOptions = PdfSignerUtils.AssemblyOptionsFromString(GetFactory().ParseString(b));
            }
            else if (ErrorUtils.SameText(a, "SignatureOptions"))
            {
                FSignatureOptions = PdfSignerUtils.SignatureOptionsFromString(GetFactory().ParseString(b));
            }
            else if (ErrorUtils.SameText(a, "PAdESOptions"))
            {
                FPAdESOptions = PdfSignerUtils.PAdESOptionsFromString(GetFactory().ParseString(b));
            }
            else if (ErrorUtils.SameText(a, "ExtensionIdentifierMode"))
            {
                FExtensionIdentifierMode = PdfSignerUtils.ExtensionIdentifierModeFromString(GetFactory().ParseString(b));
            }
            else if (ErrorUtils.SameText(a, "UseLegacyVisualStyle"))
            {
                FUseLegacyVisualStyle = GetFactory().ParseBool(b);
            }
            else if (ErrorUtils.SameText(a, "AutoRotateSignature"))
            {
                FAutoRotateSignature = GetFactory().ParseBool(b);
            }
            else if (ErrorUtils.SameText(a, "BackgroundPosition"))
            {
                FWidget.SetBackgroundPosition(GetFactory().ParseString(b));
            }
            else if (ErrorUtils.SameText(a, "SchemeParams"))
            {
                FSchemeParams = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "AsyncDocumentID"))
            {
                FExternalCrypto.DocumentID = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "TimestampResponse"))
            {
                FTimestampResponse = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "LastSignatureWidget"))
            {
                FLastSignatureWidget = GetFactory().ParseBool(b);
            }
            else if (ErrorUtils.SameText(a, "UpdateKind"))
            {
                FUpdateKind = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "TspHashAlgorithm"))
            {
                FTspHashAlgorithm = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "TspReqPolicy"))
            {
                FTspReqPolicy = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "TspAttemptCount"))
            {
                FTspAttemptCount = GetFactory().ParseInt(b);
            }
            else if (ErrorUtils.SameText(a, "Locked"))
            {
                FWidget.Locked = GetFactory().ParseBool(b);
            }
            else if (ErrorUtils.SameText(a, "LockedContents"))
            {
                FWidget.LockedContents = GetFactory().ParseBool(b);
            }
            else if (ErrorUtils.SameText(a, "AddOutputIntents"))
            {
                FAddOutputIntents = PdfSignerUtils.OutputIntentsFromString(GetFactory().ParseString(b));
            }
            else if (ErrorUtils.SameText(a, "WidgetHeight"))
            {
                FSignature.NativeSignature.WidgetProps.HeightReal = GetFactory().ParseDouble(b, 0d);
            }
            else if (ErrorUtils.SameText(a, "WidgetWidth"))
            {
                FSignature.NativeSignature.WidgetProps.WidthReal = GetFactory().ParseDouble(b, 0d);
            }
            else if (ErrorUtils.SameText(a, "WidgetOffsetX"))
            {
                FSignature.NativeSignature.WidgetProps.OffsetXReal = GetFactory().ParseDouble(b, 0d);
            }
            else if (ErrorUtils.SameText(a, "WidgetOffsetY"))
            {
                FSignature.NativeSignature.WidgetProps.OffsetYReal = GetFactory().ParseDouble(b, 0d);
            }
            else if (ErrorUtils.SameText(a, "BuildProperties"))
            {
                PdfSignerUtils.BuildPropertiesFromJson(GetFactory().ParseString(b), FSignature.NativeSignature.BuildProperties);
            }
            else if (ErrorUtils.SameText(a, "BuildApplicationName"))
            {
                FSignature.NativeSignature.BuildProperties.Application.ModuleName = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "BuildApplicationVersion"))
            {
                FSignature.NativeSignature.BuildProperties.Application.RevisionNumberEx = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "NewCustomSignedAttributes"))
            {
                FNewCustomSignedAttributes = GetFactory().ParseString(b);
            }
            else if (ErrorUtils.SameText(a, "NewCustomUnsignedAttributes"))
            {
                FNewCustomUnsignedAttributes = GetFactory().ParseString(b);
            }
            else
            {
                base.SetSetting(a, b);
            }
        }

        /// <summary>
        /// Runs the named extra actions with their parameter list, passing unknown names to the
        /// base class.
        /// </summary>
        protected internal override string ExecuteAction(string a, ActionParameterList b)
        {
            string result;
            if (ErrorUtils.SameText(a, "GetTextWidth"))
            {
                result = GetTextWidth();
            }
            else if (ErrorUtils.SameText(a, "IsAllGlyphsAvailable"))
            {
                result = GetFactory().FormatBool(AreAllGlyphsAvailable());
            }
            else if (ErrorUtils.SameText(a, "GetSystemFontNames"))
            {
                result = GetFactory().FormatString(GetSystemFontNamesText());
            }
            else if (ErrorUtils.SameText(a, "AddImage"))
            {
                result = GetFactory().FormatInt(AddImage());
            }
            else
            {
                result = base.ExecuteAction(a, b);
            }
            return result;

            // Measures text in a standard or TrueType font. A font size gives a scaled width as a
            // double; without one the unscaled integer width is returned. Empty text gives 0, and
            // a missing font name or bad size raises an invalid-value error.
            string GetTextWidth()
            {
                string fontName = ErrorUtils.Trim(b.GetValue("FontName"));
                string text = b.GetValue("Text");
                string fontSizeText = ErrorUtils.Trim(b.GetValue("FontSize"));
                double fontSize = 0d;
                if (!ErrorUtils.IsEmpty(fontSizeText))
                {
                    try
                    {
                        fontSize = ErrorUtils.StrToFloat(fontSizeText);
                    }
                    catch (Exception ex)
                    {
                        ErrorLogger.HandleExceptionWithCode(ex, 1048577, "Invalid value");
                    }
                }
                if (ErrorUtils.IsEmpty(fontName))
                {
                    ErrorUtils.RaiseError(1048577, "Invalid value");
                }
                string width;
                if (ErrorUtils.IsEmpty(text))
                {
                    width = "0";
                    return width;
                }
                SBPDF.TSBPDFStandardType1Font standardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
                if (standardFont != SBPDF.TSBPDFStandardType1Font.psfUnknown)
                {
                    if (!ErrorUtils.IsEmpty(fontSizeText))
                    {
                        width = GetFactory().FormatDouble(SBPDF.__Global.GetPDFTextWidth(text, fontSize, standardFont));
                    }
                    else
                    {
                        width = GetFactory().FormatInt(SBPDF.__Global.GetPDFTextWidth(text, standardFont));
                    }
                }
                else
                {
                    // Non-standard fonts are measured by building a glyph subset for the text from
                    // the cached font file.
                    SBOpenTypeFont.TElOTFFileInfo fontInfo = GetTrueTypeFont(fontName);
                    SBOpenTypeFont.TElOTFSubset subset = new SBOpenTypeFont.TElOTFSubset(fontInfo);
                    try
                    {
                        subset.AppendText(text);
                        subset.PrepareGlyphs();
                        if (!ErrorUtils.IsEmpty(fontSizeText))
                        {
                            width = GetFactory().FormatDouble(subset.GetTextWidth(text, fontSize));
                        }
                        else
                        {
                            width = GetFactory().FormatInt(subset.GetTextWidth(text));
                        }
                    }
                    finally
                    {
                        Release(ref subset);
                    }
                }
                return width;
            }

            // Standard fonts are assumed to cover any text; TrueType fonts are checked glyph by
            // glyph through a subset, and empty text counts as available.
            bool AreAllGlyphsAvailable()
            {
                string fontName = ErrorUtils.Trim(b.GetValue("FontName"));
                string text = b.GetValue("Text");
                if (ErrorUtils.IsEmpty(fontName))
                {
                    ErrorUtils.RaiseError(1048577, "Invalid value");
                }
                bool available;
                if (ErrorUtils.IsEmpty(text))
                {
                    available = true;
                    return available;
                }
                SBPDF.TSBPDFStandardType1Font standardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
                if (standardFont != SBPDF.TSBPDFStandardType1Font.psfUnknown)
                {
                    available = true;
                }
                else
                {
                    SBOpenTypeFont.TElOTFFileInfo fontInfo = GetTrueTypeFont(fontName);
                    SBOpenTypeFont.TElOTFSubset subset = new SBOpenTypeFont.TElOTFSubset(fontInfo);
                    try
                    {
                        subset.AppendText(text);
                        subset.PrepareGlyphs();
                        available = subset.IsAllGlyphsAvailable();
                    }
                    finally
                    {
                        Release(ref subset);
                    }
                }
                return available;
            }

            // Returns the system font names, one per CRLF-terminated line, building the name list
            // on first use.
            string GetSystemFontNamesText()
            {
                if (FFontNamesWithPaths == null)
                {
                    FFontNamesWithPaths = new SBStringList.TElStringList();
                    PdfSignerUtils.GetSystemFontNames(FFontNamesWithPaths);
                }
                string names = "";
                for (int i = 0; i < FFontNamesWithPaths.Count; i++)
                {
                    names = string.Concat(names, FFontNamesWithPaths.Name(i), "\r\n");
                }
                return names;
            }

            // Decodes an image and its placement from the parameters and adds it to the widget.
            // Any parse failure is reported as an invalid value and a failure after creation frees
            // the image; the image type must be jpeg, jpeg2000 or custom.
            int AddImage()
            {
                SBPDF.TElPDFImage image = new SBPDF.TElPDFImage();
                string text;
                double x, y, width, height;
                int index;
                try
                {
                    x = 0d;
                    y = 0d;
                    width = 0d;
                    height = 0d;
                    try
                    {
                        image.Data = AlgorithmCodec.DecodeBinary(b.GetValue("ImageData"));
                        image.Width = ErrorUtils.StrToInt(ErrorUtils.Trim(b.GetValue("ImageWidth")));
                        image.Height = ErrorUtils.StrToInt(ErrorUtils.Trim(b.GetValue("ImageHeight")));
                        text = ErrorUtils.Trim(b.GetValue("ImageType"));
                        if (ErrorUtils.SameText(text, "jpeg2000"))
                        {
                            image.ImageType = SBPDF.TSBPDFImageType.pitJPEG2000;
                        }
                        else if (ErrorUtils.SameText(text, "jpeg"))
                        {
                            image.ImageType = SBPDF.TSBPDFImageType.pitJPEG;
                        }
                        else if (ErrorUtils.SameText(text, "custom"))
                        {
                            image.ImageType = SBPDF.TSBPDFImageType.pitCustom;
                        }
                        else
                        {
                            ErrorUtils.RaiseError(1048577, "Invalid value");
                        }
                        text = ErrorUtils.Trim(b.GetValue("ImageBitsPerComponent"));
                        if (!ErrorUtils.IsEmpty(text))
                        {
                            image.BitsPerComponent = ErrorUtils.StrToInt(text);
                        }
                        text = ErrorUtils.Trim(b.GetValue("ImageColorSpace"));
                        if (!ErrorUtils.IsEmpty(text))
                        {
                            image.ColorSpaceType = PdfSignerUtils.ImageColorSpaceTypeFromString(text);
                        }
                        text = ErrorUtils.Trim(b.GetValue("ImageInterpolate"));
                        if (!ErrorUtils.IsEmpty(text))
                        {
                            // Interpolation is on for true in any case or for 1; any other
                            // non-empty text turns it off.
                            image.Interpolate = ErrorUtils.SameText(text, "true") || text == "1";
                        }
                        x = ErrorUtils.StrToFloat(ErrorUtils.Trim(b.GetValue("X")));
                        y = ErrorUtils.StrToFloat(ErrorUtils.Trim(b.GetValue("Y")));
                        width = ErrorUtils.StrToFloat(ErrorUtils.Trim(b.GetValue("Width")));
                        height = ErrorUtils.StrToFloat(ErrorUtils.Trim(b.GetValue("Height")));
                    }
                    catch (Exception ex)
                    {
                        ErrorLogger.HandleExceptionWithCode(ex, 1048577, "Invalid value");
                    }
                    index = FWidget.FSignature.WidgetProps.CustomText.Count;
                    FWidget.FSignature.WidgetProps.AddImage(image, x, y, width, height);
                }
                catch (Exception ex)
                {
                    Release(ref image);
                    ErrorLogger.HandleExceptionWithCode(ex, 1048577, "Invalid value");
                    index = 0;
                }
                return index;
            }
        }

        /// <summary>
        /// Builds the component with its defaults. The owner becomes the event sink when it
        /// implements IDocumentEvents2, the widget wrapper is bound to the signature's native
        /// object, and the timestamp client's events are routed here.
        /// </summary>
        public PdfSigner(object owner, object host) : base(owner, host)
        {
            if (owner is IDocumentEvents2)
            {
                FEvents = (IDocumentEvents2)owner;
            }
            // Makes sure the library's security handlers are registered before any document is
            // opened.
            ZalreNoConstants.EnsureSecurityHandlersRegistered();
            FSignature = new SignatureWrapper();
            FWidget = new WidgetAnnotation();
            FWidget.FSignature = FSignature.NativeSignature;
            FWidget.OnChanged += new ActionHandler(WidgetChanged);
            FTspClient = new TspClient();
            FTspClient.OnBeforeRequest += new SimpleNotifyHandler(HandleBeforeTimestamp);
            FTspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(HandleTimestampNeeded);
            FTspClient.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(HandleTSPError);
            FSigningCertificate = null;
            FOwnSigningChain = new CertificateCollection();
            // The signing chain starts as the owned, empty collection.
            FSigningChain = FOwnSigningChain;
            FNativeCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            FNewCustomSignedAttributes = "";
            FNewCustomUnsignedAttributes = "";
            FTimestampServer = "";
            FIncludeRevocationInfo = false;
            // Deep validation and automatic revocation collection start on, which level 3
            // signatures need.
            FDeepValidation = true;
            FAutoCollectRevocationInfo = true;
            FIncludeRevocationInfoToAdbeAttribute = true;
            FProfile = "";
            FSchemeParams = "";
            FValidateOnOpen = false;
            FSignatureSizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
            FPredefinedSignatureSize = 0;
            FExtraSpace = 0;
            FIgnoreTimestampFailure = false;
            FUsePSS = false;
            FOfflineMode = false;
            // -1 makes signing add a new signature field unless a field index or name is set.
            FEmptyFieldIndex = -1;
            FEmptyFullFieldName = "";
            FPolicyURI = "";
            FPolicyUNOrganization = "";
            FPolicyUNNumbers = new int[0];
            FPolicyExplicitText = "";
            FCommitments = "";
            FExternalCrypto = new CrlManagerOptions();
            FTransparentColor = -1;
            FTransparentColorX = -1;
            FTransparentColorY = -1;
            FTransparentColorDelta = 0;
            FTextObjEncoding = 0;
            FFontDir = "";
            FCachedFonts = null;
            FFontPaths = null;
            FFontNamesWithPaths = null;
            FCollectRevInfoForTimestamps = false;
            FAssemblyOptions = 1;
            FSignatureOptions = 0;
            FPAdESOptions = 33;
            FExtensionIdentifierMode = SBPAdES.TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
            FUseLegacyVisualStyle = false;
            FAutoRotateSignature = true;
            FTimestampResponse = "";
            FLastSignatureWidget = true;
            FUpdateKind = "default";
            FTspHashAlgorithm = "";
            FTspReqPolicy = "";
            // One timestamp attempt by default; HandleBeforeTimestamp and HandleTSPError reapply
            // this value.
            FTspAttemptCount = 1;
            FHandler = null;
            FAddOutputIntents = 0;
            ComponentRegistry.GetInstance().RegisterComponents();
        }

        /// <summary>
        /// Frees every owned object, then the base. Cached font infos are detached from the list
        /// before being freed, then the lists; the edit-mode handler is freed only when a session
        /// was left open.
        /// </summary>
        public override void Dispose()
        {
            Release(ref FExternalCrypto);
            Release(ref FTspClient);
            Release(ref FSignature);
            Release(ref FWidget);
            Release(ref FSigningCertificate);
            Release(ref FOwnSigningChain);
            Release(ref FNativeCertificates);
            if (FCachedFonts != null)
            {
                for (int i = 0; i < FCachedFonts.Count; i++)
                {
                    SBOpenTypeFont.TElOTFFileInfo info = FCachedFonts.get_Objects(i) as SBOpenTypeFont.TElOTFFileInfo;
                    FCachedFonts.set_Objects(i, null);
                    Release(ref info);
                }
                Release(ref FCachedFonts);
            }
            Release(ref FFontNamesWithPaths);
            Release(ref FFontPaths);
            if (FHandler != null)
            {
                Release(ref FHandler);
            }
            base.Dispose();
        }

        /// <summary>
        /// Signs the document: in edit mode it only prepares the signature for Close, otherwise it
        /// opens, signs and saves in one call.
        /// </summary>
        [Action("Sign")]
        public void Sign()
        {
            if (readCompleted)
            {
                SignInEditMode(false);
            }
            else
            {
                SignDocument(false, false);
            }
        }

        /// <summary>
        /// Same as Sign, but the hash is signed by the owner through the ExternalSign event.
        /// </summary>
        [Action("SignExternal")]
        public void SignExternal()
        {
            if (readCompleted)
            {
                SignInEditMode(true);
            }
            else
            {
                SignDocument(true, false);
            }
        }

        /// <summary>
        /// Starts a DC asynchronous signature and returns the serialized state, JSON or XML by
        /// AsyncMode, to send to the signing service.
        /// </summary>
        [Action("SignAsyncBegin")]
        public string SignAsyncBegin()
        {
            return SignDocument(false, true);
        }

        /// <summary>
        /// Finishes an asynchronous signature from the service's reply. The state matching the
        /// configured document ID is found in the reply, a new handler gets the timestamp client
        /// when a server is set, and the library completes the document from the input stream.
        /// Output is written only on success, and the handler, state and document are always freed.
        /// </summary>
        [Action("SignAsyncEnd")]
        public void SignAsyncEnd(string asyncReply)
        {
            outputBytes = ErrorUtils.EmptyBytes();
            PrepareInputStream();
            SBDC.TElDCAsyncState state = AsyncStateRegistry.FindStateByDocumentID(asyncReply, FExternalCrypto.DocumentID, FExternalCrypto.AsyncMode == 4);
            FPDFDocument = new SBPDF.TElPDFDocument();
            SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
            bool success = false;
            try
            {
                try
                {
                    if (!ErrorUtils.IsEmpty(FTimestampServer))
                    {
                        if (IsHttpOrVirtual(FTimestampServer))
                        {
                            FTspClient.Configure(FTimestampServer, FTspHashAlgorithm, Signature.HashAlgorithm, 0);
                            handler.TSPClient = FTspClient;
                        }
                        else
                        {
                            ErrorUtils.RaiseError(1048584, "Unsupported timestamp type");
                        }
                    }
                    else
                    {
                        handler.TSPClient = null;
                    }
                    RaiseObjectHook(0, "PDFSigner.BeforeCompleteAsync.SecurityHandler", handler);
                    RaiseObjectHook(0, "PDFSigner.BeforeCompleteAsync.PDFDocument", FPDFDocument);
                    FPDFDocument.CompleteAsyncOperation(workingStream, state, handler);
                    success = true;
                }
                catch (Exception ex)
                {
                    ErrorLogger.HandleException(ex, "Failed to sign the file");
                }
            }
            finally
            {
                Release(ref handler);
                Release(ref state);
                object obj = FPDFDocument;
                ErrorUtils.FreeAndNil(ref obj);
                FPDFDocument = (SBPDF.TElPDFDocument)obj;
                FinishOutput(success);
            }
        }

        /// <summary>
        /// Extends an existing signature, by default the last one when sigIndex is negative; with
        /// three signatures, -1 selects index 2. TimestampOnly adds a timestamp to the signature
        /// itself; otherwise the signature is updated with revocation data and, when a server is
        /// known, a document timestamp signature is appended using the same handler.
        /// </summary>
        [Action("Update")]
        public void Update(int sigIndex)
        {
            bool save = false;
            outputBytes = ErrorUtils.EmptyBytes();
            OpenPDFDocument();
            try
            {
                DecryptDocumentIfNeeded();
                LoadDocumentInfo();
                LoadSignatures();
                FireDocumentLoaded();
                if (sigIndex < 0)
                {
                    sigIndex = FPDFDocument.SignatureCount - 1;
                }
                // Indexes outside 0 to count-1 raise an error, which also covers a negative index
                // on a document without signatures.
                if (FPDFDocument.SignatureCount <= sigIndex || sigIndex < 0)
                {
                    ErrorUtils.RaiseError(1048577, "Index out of bounds");
                }
                SBPDF.TElPDFSignature sig = FPDFDocument.get_Signatures(sigIndex);
                // Only signatures made with the advanced public-key handler can be updated.
                if (!((object)sig.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler))
                {
                    ErrorUtils.RaiseError(26214409, "Cannot update this type of signature");
                }
                SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = (object)sig.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
                PrepareHandler(handler, false);
                handler.AutoCollectRevocationInfo = FAutoCollectRevocationInfo;
                handler.IgnoreChainValidationErrors = ValidationContextStore.IgnoreChainValidationErrors;
                handler.CollectRevInfoForTimestamps = FCollectRevInfoForTimestamps;
                // The LT and LTA update profiles always collect revocation info, overriding the
                // setting above.
                if (IsProfile("PAdES.BASELINE-LT.Update") || IsProfile("PAdES.BASELINE-LTA.Update"))
                {
                    handler.AutoCollectRevocationInfo = true;
                }
                if (FIncludeRevocationInfo)
                {
                    CopyToLocalRevInfo(handler.CustomRevocationInfo);
                }
                string server;
                if (SBStrUtils.__Global.StringEquals(FUpdateKind, "TimestampOnly", true))
                {
                    server = FTimestampServer;
                    // The LTA update profile falls back to a fixed built-in server address when
                    // none is set.
                    if (ErrorUtils.IsEmpty(server) && IsProfile("PAdES.BASELINE-LTA.Update"))
                    {
                        server = "https://freetsa.org/tsr";
                    }
                    if (ErrorUtils.IsEmpty(server))
                    {
                        ErrorUtils.RaiseError(26214411, "No timestamp server specified");
                    }
                    // A signature that already carries a timestamp cannot be timestamped again.
                    if (((object)sig.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).TimestampCount > 0)
                    {
                        ErrorUtils.RaiseError(26214409, "Cannot update this type of signature");
                    }
                    if (IsHttpOrVirtual(server))
                    {
                        FTspClient.Configure(server, FTspHashAlgorithm, "", 28932);
                        handler.TSPClient = FTspClient;
                    }
                    else
                    {
                        ErrorUtils.RaiseError(1048584, "Unsupported timestamp type");
                    }
                    FPDFDocument.AssemblyOptions = FAssemblyOptions;
                    handler.PAdESOptions = FPAdESOptions;
                    handler.ExtensionIdentifierMode = FExtensionIdentifierMode;
                    sig.Options = FSignatureOptions;
                    sig.UseHexEncoding = FTextObjEncoding == 2;
                    if (!string.IsNullOrEmpty(FSignature.SignatureTitle))
                    {
                        handler.CustomName = FSignature.SignatureTitle;
                    }
                    else
                    {
                        handler.CustomName = "Adobe.PPKLite";
                    }
                    handler.OfflineMode = FOfflineMode;
                    handler.HashAlgorithm = AlgorithmMapper.HashAlgorithmFromString(FSignature.HashAlgorithm);
                    handler.IncludeRevocationInfoToAdbeAttribute = FIncludeRevocationInfoToAdbeAttribute;
                    handler.DeepValidation = FDeepValidation;
                    handler.ForceCompleteChainValidation = ValidationContextStore.ForceCompleteChainValidation;
                    handler.SignatureSizeEstimationStrategy = FSignatureSizeEstimationStrategy;
                    handler.PredefinedSignatureSize = FPredefinedSignatureSize;
                    handler.IgnoreTimestampFailure = FIgnoreTimestampFailure;
                    try
                    {
                        RaiseObjectHook(0, "PDFSigner.BeforeUpdate.PdfSignature", sig);
                        RaiseObjectHook(0, "PDFSigner.BeforeUpdate.SecurityHandler", handler);
                        // Adds the signature timestamp through the library; errors are rethrown
                        // after logging so the finally block still closes the document.
                        sig.Timestamp();
                    }
                    catch (Exception ex)
                    {
                        ErrorLogger.Reraise(ex);
                    }
                }
                else
                {
                    try
                    {
                        RaiseObjectHook(0, "PDFSigner.BeforeUpdate.PdfSignature", sig);
                        RaiseObjectHook(0, "PDFSigner.BeforeUpdate.SecurityHandler", handler);
                        sig.Update();
                    }
                    catch (Exception ex)
                    {
                        ErrorLogger.Reraise(ex);
                    }
                    server = FTimestampServer;
                    if (ErrorUtils.IsEmpty(server) && IsProfile("PAdES.BASELINE-LTA.Update"))
                    {
                        server = "https://freetsa.org/tsr";
                    }
                    if (!ErrorUtils.IsEmpty(server))
                    {
                        // The document timestamp is a new signature sharing the updated
                        // signature's handler, switched to the document-timestamp type.
                        int newIndex = FPDFDocument.AddSignature();
                        sig = FPDFDocument.get_Signatures(newIndex);
                        handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
                        sig.Handler = handler;
                        if (IsHttpOrVirtual(server))
                        {
                            FTspClient.Configure(server, FTspHashAlgorithm, "", 28932);
                            handler.TSPClient = FTspClient;
                        }
                        else
                        {
                            ErrorUtils.RaiseError(1048584, "Unsupported timestamp type");
                        }
                        SetupSignature(sig);
                        SetupDocument(FPDFDocument);
                        handler.PAdESOptions = FPAdESOptions;
                        handler.ExtensionIdentifierMode = FExtensionIdentifierMode;
                        sig.Options = FSignatureOptions;
                        sig.UseHexEncoding = FTextObjEncoding == 2;
                        if (!string.IsNullOrEmpty(FSignature.SignatureTitle))
                        {
                            handler.CustomName = FSignature.SignatureTitle;
                        }
                        else
                        {
                            handler.CustomName = "Adobe.PPKLite";
                        }
                        handler.OfflineMode = FOfflineMode;
                        handler.HashAlgorithm = AlgorithmMapper.HashAlgorithmFromString(FSignature.HashAlgorithm);
                        handler.IncludeRevocationInfoToAdbeAttribute = FIncludeRevocationInfoToAdbeAttribute;
                        handler.DeepValidation = FDeepValidation;
                        handler.ForceCompleteChainValidation = ValidationContextStore.ForceCompleteChainValidation;
                        handler.SignatureSizeEstimationStrategy = FSignatureSizeEstimationStrategy;
                        handler.PredefinedSignatureSize = FPredefinedSignatureSize;
                        sig.ExtraSpace = FExtraSpace;
                        handler.IgnoreTimestampFailure = FIgnoreTimestampFailure;
                    }
                    // The signing time goes on whichever signature sig now refers to: the new
                    // timestamp signature if one was added, otherwise the updated signature.
                    sig.SigningTime = SBDateUtils.__Global.DateTimeUtcNow();
                }
                RaiseObjectHook(0, "PDFSigner.BeforeSaveDocument.PdfSignature", sig);
                RaiseObjectHook(0, "PDFSigner.BeforeSaveDocument.SecurityHandler", handler);
                RaiseObjectHook(0, "PDFSigner.BeforeSaveDocument.PDFDocument", FPDFDocument);
                save = true;
            }
            finally
            {
                // Closes with saving only if every step above finished; an error leaves save false
                // and discards output.
                ClosePDFDocument(save, false);
            }
        }

        /// <summary>
        /// Reads back the additional data stored in an async state when it was started, decoding it
        /// from UTF-8; the state is looked up in the reply the same way as in SignAsyncEnd and
        /// always freed.
        /// </summary>
        [Action("ExtractAsyncData")]
        public string ExtractAsyncData(string asyncReply)
        {
            SBDC.TElDCAsyncState state = AsyncStateRegistry.FindStateByDocumentID(asyncReply, FExternalCrypto.DocumentID, FExternalCrypto.AsyncMode == 4);
            byte[] data;
            try
            {
                RaiseObjectHook(0, "PDFSigner.BeforeExtractAsyncData.AsyncState", state);
                SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
                try
                {
                    RaiseObjectHook(0, "PDFSigner.BeforeExtractAsyncData.Handler", handler);
                    data = SBPDF.TElPDFDocument.ExtractAdditionalDataFromAsyncState(handler, state);
                }
                finally
                {
                    Release(ref handler);
                }
                return SBStrUtils.__Global.UTF8ToStr(data);
            }
            finally
            {
                Release(ref state);
            }
        }

        /// <summary>
        /// Adds a custom text entry holding raw widget content data, terminated with CRLF, and
        /// returns its index.
        /// </summary>
        [Action("AddWidgetCustomData")]
        public int AddWidgetCustomData(string data)
        {
            int index = FWidget.FSignature.WidgetProps.CustomText.Add();
            FWidget.FSignature.WidgetProps.CustomText[index].CustomData = data + "\r\n";
            return index;
        }

        /// <summary>
        /// Adds a text item to the widget. A font size with a space gives separate sizes, so 10 12
        /// means 10 horizontally and 12 vertically; a single number is passed as one size.
        /// </summary>
        [Action("AddWidgetText")]
        public int AddWidgetText(string text, int x, int y, string fontSize)
        {
            int space = ErrorUtils.IndexOfText(fontSize, " ");
            double fontSizeX, fontSizeY;
            int index;
            if (space >= ErrorUtils.StringStartIndex())
            {
                fontSizeX = ErrorUtils.StrToFloat(ErrorUtils.Trim(ErrorUtils.SubstringOf(fontSize, ErrorUtils.StringStartIndex(), space - ErrorUtils.StringStartIndex())));
                fontSizeY = ErrorUtils.StrToFloat(ErrorUtils.Trim(ErrorUtils.SubstringFrom(fontSize, space + 1)));
                index = FWidget.FSignature.WidgetProps.CustomText.Add(text, (double)x, (double)y, fontSizeX, fontSizeY);
            }
            else
            {
                index = FWidget.FSignature.WidgetProps.CustomText.Add(text, (double)x, (double)y, ErrorUtils.StrToFloat(fontSize));
            }
            return index;
        }

        /// <summary>
        /// Adds widget text with settings given either as a JSON object or as semicolon-separated
        /// name=value pairs. Sizes default to 10 and the position to 0,0; keys are applied in
        /// order, so fontsize=8;fontsizey=12 gives 8 by 12. Unknown keys, non-value JSON entries
        /// and pairs without = raise an invalid-value error.
        /// </summary>
        [Action("AddWidgetTextEx")]
        public int AddWidgetTextEx(string text, string parameters)
        {
            string value = ErrorUtils.Trim(parameters);
            if (ErrorUtils.IsEmpty(value))
            {
                ErrorUtils.RaiseError(1048577, "Invalid value");
            }
            double fontSizeX, fontSizeY, x, y;
            string fontName, name;
            int pos;
            int index = default(int);
            try
            {
                x = 0d;
                y = 0d;
                fontSizeX = 10d;
                fontSizeY = 10d;
                fontName = "";
                // A leading brace selects JSON parsing; every JSON value is read as a string and
                // trimmed.
                if (value[ErrorUtils.StringStartIndex()] == '{')
                {
                    SBJSON.TElJsonObject json = SBJWCrypto.__Global.GetJSONObject(SBJSON.TElJsonEntity.Read(value), true);
                    try
                    {
                        for (int i = 0; i < json.Count; i++)
                        {
                            name = json.NameAtIndex(i);
                            SBJSON.TElJsonEntity entity = json.ValueAtIndex(i);
                            if (!((object)entity is SBJSON.TElJsonValue))
                            {
                                ErrorUtils.RaiseError(1048577, "Invalid value");
                            }
                            value = ErrorUtils.Trim(((object)entity as SBJSON.TElJsonValue).AsString);
                            if (ErrorUtils.SameText(name, "fontsize"))
                            {
                                pos = ErrorUtils.IndexOfText(value, " ");
                                if (pos >= ErrorUtils.StringStartIndex())
                                {
                                    fontSizeX = ErrorUtils.StrToFloat(ErrorUtils.Trim(ErrorUtils.SubstringOf(value, ErrorUtils.StringStartIndex(), pos - ErrorUtils.StringStartIndex())));
                                    fontSizeY = ErrorUtils.StrToFloat(ErrorUtils.Trim(ErrorUtils.SubstringFrom(value, pos + 1)));
                                }
                                else
                                {
                                    fontSizeX = ErrorUtils.StrToFloat(value);
                                    fontSizeY = fontSizeX;
                                }
                            }
                            else if (ErrorUtils.SameText(name, "fontsizex"))
                            {
                                fontSizeX = ErrorUtils.StrToFloat(value);
                            }
                            else if (ErrorUtils.SameText(name, "fontsizey"))
                            {
                                fontSizeY = ErrorUtils.StrToFloat(value);
                            }
                            else if (ErrorUtils.SameText(name, "x"))
                            {
                                x = ErrorUtils.StrToFloat(value);
                            }
                            else if (ErrorUtils.SameText(name, "y"))
                            {
                                y = ErrorUtils.StrToFloat(value);
                            }
                            else if (ErrorUtils.SameText(name, "fontname") || ErrorUtils.SameText(name, "font"))
                            {
                                fontName = value;
                            }
                            else
                            {
                                ErrorUtils.RaiseError(1048577, "Invalid value");
                            }
                        }
                    }
                    finally
                    {
                        Release(ref json);
                    }
                }
                else
                {
                    string[] pairs = ErrorUtils.SplitString(value, ';', true);
                    if (pairs != null)
                    {
                        for (int i = 0; i < pairs.Length; i++)
                        {
                            pos = ErrorUtils.IndexOfText(pairs[i], "=");
                            if (pos < ErrorUtils.StringStartIndex())
                            {
                                ErrorUtils.RaiseError(1048577, "Invalid value");
                            }
                            name = ErrorUtils.Trim(ErrorUtils.SubstringOf(pairs[i], ErrorUtils.StringStartIndex(), pos - ErrorUtils.StringStartIndex()));
                            value = ErrorUtils.Trim(ErrorUtils.SubstringFrom(pairs[i], pos + 1));
                            if (ErrorUtils.SameText(name, "fontsize"))
                            {
                                pos = ErrorUtils.IndexOfText(value, " ");
                                if (pos >= ErrorUtils.StringStartIndex())
                                {
                                    fontSizeX = ErrorUtils.StrToFloat(ErrorUtils.Trim(ErrorUtils.SubstringOf(value, ErrorUtils.StringStartIndex(), pos - ErrorUtils.StringStartIndex())));
                                    fontSizeY = ErrorUtils.StrToFloat(ErrorUtils.Trim(ErrorUtils.SubstringFrom(value, pos + 1)));
                                }
                                else
                                {
                                    fontSizeX = ErrorUtils.StrToFloat(value);
                                    fontSizeY = fontSizeX;
                                }
                            }
                            else if (ErrorUtils.SameText(name, "fontsizex"))
                            {
                                fontSizeX = ErrorUtils.StrToFloat(value);
                            }
                            else if (ErrorUtils.SameText(name, "fontsizey"))
                            {
                                fontSizeY = ErrorUtils.StrToFloat(value);
                            }
                            else if (ErrorUtils.SameText(name, "x"))
                            {
                                x = ErrorUtils.StrToFloat(value);
                            }
                            else if (ErrorUtils.SameText(name, "y"))
                            {
                                y = ErrorUtils.StrToFloat(value);
                            }
                            else if (ErrorUtils.SameText(name, "fontname") || ErrorUtils.SameText(name, "font"))
                            {
                                fontName = value;
                            }
                            else
                            {
                                ErrorUtils.RaiseError(1048577, "Invalid value");
                            }
                        }
                    }
                }
                index = FWidget.FSignature.WidgetProps.CustomText.Add(text, x, y, fontSizeX, fontSizeY);
                // A named font is tried as a standard Type 1 font first and loaded as TrueType
                // only when that fails.
                if (!ErrorUtils.IsEmpty(fontName))
                {
                    SBPDF.TElPDFSignatureWidgetText widgetText = FWidget.FSignature.WidgetProps.CustomText[index];
                    widgetText.StandardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
                    if (widgetText.StandardFont == SBPDF.TSBPDFStandardType1Font.psfUnknown)
                    {
                        widgetText.TrueTypeFont = GetTrueTypeFont(fontName);
                    }
                }
            }
            catch (BlackboxException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorLogger.HandleExceptionWithCode(ex, 1048577, "Invalid value");
            }
            return index;
        }

        /// <summary>
        /// Attaches a byte array as a file in the open document; the document must be open, and the
        /// change is marked pending so it is saved on close.
        /// </summary>
        [Action("AttachBytes")]
        public void AttachBytes(byte[] data, string objName, string fileName, string description, string subType, string creationDate, string modificationDate)
        {
            if (FPDFDocument == null)
            {
                ErrorUtils.RaiseError(1048579, "The document is not opened");
            }
            int index = FPDFDocument.AddAttachedFile();
            SBPDF.TElPDFFileAttachment attachment = FPDFDocument.get_AttachedFiles(index);
            attachment.InitBytes(data, 0, data != null ? data.Length : 0);
            SetupAttachmentProps(FPDFDocument.get_AttachedFiles(index), objName, fileName, description, subType, creationDate, modificationDate);
            RegisterAttachment(FPDFDocument.get_AttachedFiles(index));
            processingStarted = true;
        }

        /// <summary>
        /// Attaches a file read from disk; the file stream is closed after the attachment has read
        /// it.
        /// </summary>
        [Action("AttachFile")]
        public void AttachFile(string path, string objName, string fileName, string description, string subType, string creationDate, string modificationDate)
        {
            if (FPDFDocument == null)
            {
                ErrorUtils.RaiseError(1048579, "The document is not opened");
            }
            Stream stream = ErrorLogger.OpenFileStream(path);
            try
            {
                int index = FPDFDocument.AddAttachedFile();
                FPDFDocument.get_AttachedFiles(index).Init(stream);
                SetupAttachmentProps(FPDFDocument.get_AttachedFiles(index), objName, fileName, description, subType, creationDate, modificationDate);
                RegisterAttachment(FPDFDocument.get_AttachedFiles(index));
            }
            finally
            {
                Release(ref stream);
            }
            processingStarted = true;
        }

        /// <summary>
        /// Attaches data from a caller-supplied stream, which the caller keeps and must free.
        /// </summary>
        [Action("AttachStream")]
        public void AttachStream(Stream stream, string objName, string fileName, string description, string subType, string creationDate, string modificationDate)
        {
            if (FPDFDocument == null)
            {
                ErrorUtils.RaiseError(1048579, "The document is not opened");
            }
            int index = FPDFDocument.AddAttachedFile();
            FPDFDocument.get_AttachedFiles(index).Init(stream);
            SetupAttachmentProps(FPDFDocument.get_AttachedFiles(index), objName, fileName, description, subType, creationDate, modificationDate);
            RegisterAttachment(FPDFDocument.get_AttachedFiles(index));
            processingStarted = true;
        }

        /// <summary>
        /// Enters edit mode by opening and loading the document, optionally validating its
        /// signatures; calling it while already in edit mode raises an error.
        /// </summary>
        [Action("Open")]
        public void Open()
        {
            if (readCompleted)
            {
                ErrorUtils.RaiseError(1048579, "The component is already in edit mode");
            }
            try
            {
                outputBytes = ErrorUtils.EmptyBytes();
                OpenPDFDocument();
                DecryptDocumentIfNeeded();
                LoadDocumentInfo();
                LoadSignatures();
                if (FValidateOnOpen && SignatureList.Count > 0)
                {
                    ValidateAllSignatures();
                }
                FireDocumentLoaded();
                readCompleted = true;
            }
            catch (BlackboxException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorLogger.HandleException(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Leaves edit mode, saving when asked, which also signs if Sign ran. The session handler
        /// is released after closing and edit mode ends even when closing fails.
        /// </summary>
        [Action("Close")]
        public void Close(bool saveChanges)
        {
            if (FPDFDocument == null)
            {
                ErrorUtils.RaiseError(1048579, "The document is not opened");
            }
            if (!readCompleted)
            {
                ErrorUtils.RaiseError(1048579, "The component is not in edit mode");
            }
            try
            {
                outputBytes = ErrorUtils.EmptyBytes();
                try
                {
                    try
                    {
                        ClosePDFDocument(saveChanges, false);
                    }
                    finally
                    {
                        if (FHandler != null)
                        {
                            Release(ref FHandler);
                        }
                    }
                }
                finally
                {
                    readCompleted = false;
                    CleanupAfterSigning();
                }
            }
            catch (BlackboxException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorLogger.HandleException(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Validates one loaded signature again with a fresh certificate validator bound to the
        /// shared context; the validator is always detached and freed. A non-zero validity clears
        /// the in-progress flag.
        /// </summary>
        [Action("Revalidate")]
        public void Revalidate(int sigIndex)
        {
            if (FPDFDocument == null)
            {
                ErrorUtils.RaiseError(1048579, "The document is not opened");
            }
            if (sigIndex < 0 || sigIndex >= SignatureList.Count)
            {
                ErrorUtils.RaiseError(1048577, "Index out of bounds");
            }
            FValidator = new SBCertValidator.TElX509CertificateValidator();
            try
            {
                ValidationContextStore.ValidatorBinder.Attach(FValidator);
                ValidateSignature(sigIndex, FValidator);
                if (SignatureList.GetItem(sigIndex).SignatureValidity != 0)
                {
                    ValidationInProgress = false;
                }
            }
            finally
            {
                ValidationContextStore.ValidatorBinder.Detach(FValidator);
                object obj = FValidator;
                ErrorUtils.FreeAndNil(ref obj);
                FValidator = (SBCertValidator.TElX509CertificateValidator)obj;
            }
        }

        public CertificateInfo SigningCertificate
        {
            get { return GetSigningCertificate(); }
            set { SetSigningCertificate(value); }
        }

        public CertificateCollection SigningChain
        {
            get { return GetSigningChain(); }
            set { SetSigningChain(value); }
        }

        public string TimestampServer
        {
            get { return GetTimestampServer(); }
            set { SetTimestampServer(value); }
        }

        public SignatureWrapper Signature
        {
            get { return GetSignature(); }
            set { SetSignature(value); }
        }

        public bool OfflineMode
        {
            get { return GetOfflineMode(); }
            set { SetOfflineMode(value); }
        }

        public int EmptyFieldIndex
        {
            get { return GetEmptyFieldIndex(); }
            set { SetEmptyFieldIndex(value); }
        }

        public int RevocationCheck
        {
            get { return GetRevocationCheck(); }
            set { SetRevocationCheck(value); }
        }

        public string Profile
        {
            get { return GetProfile(); }
            set { SetProfile(value); }
        }

        public CertificateCollection BlockedCertificates
        {
            get { return GetBlockedCertificates(); }
            set { SetBlockedCertificates(value); }
        }

        public CertificateCollection KnownCertificates
        {
            get { return GetKnownCertificates(); }
            set { SetKnownCertificates(value); }
        }

        public CertificateCollection TrustedCertificates
        {
            get { return GetTrustedCertificates(); }
            set { SetTrustedCertificates(value); }
        }

        public ChainSettings KnownCRLs
        {
            get { return GetKnownCRLs(); }
            set { SetKnownCRLs(value); }
        }

        public CipherNode KnownOCSPs
        {
            get { return GetKnownOCSPs(); }
            set { SetKnownOCSPs(value); }
        }

        public CrlManagerOptions ExternalCrypto
        {
            get { return GetExternalCrypto(); }
        }

        public ChainValidityResult Proxy
        {
            get { return GetProxy(); }
        }

        public LoggerInfo SocketSettings
        {
            get { return GetSocketSettings(); }
        }

        public TlsOptions TLSSettings
        {
            get { return GetTLSSettings(); }
        }

        public CertificateCollection TLSClientChain
        {
            get { return GetTLSClientChain(); }
            set { SetTLSClientChain(value); }
        }

        public CertificateCollection TLSServerChain
        {
            get { return GetTLSServerChain(); }
        }

        /// <summary>
        /// Settings are parsed and formatted through the shared singleton type info.
        /// </summary>
        public override ComponentHost.ValueConverter GetFactory()
        {
            return SignerTypeInfo.Instance;
        }

        /// <summary>
        /// Parses CRLF-separated name=value lines and appends each as a PKCS#7 attribute with one
        /// value. For example 1.2.3=0401FF adds OID 1.2.3 with the bytes 04 01 FF; a line whose OID
        /// or hex fails to convert is skipped.
        /// </summary>
        internal static void LoadAttributes(AttributeStringBuilder AUtils, string ASrc, SBPKCS7Utils.TElPKCS7Attributes ADest)
        {
            // The builder's item list is cleared first because one builder parses both the signed
            // and the unsigned list.
            AUtils.Items.Clear();
            AUtils.Parse(ASrc, "", "=", "\r\n", true);
            for (int i = 0; i < AUtils.Items.Count; i++)
            {
                try
                {
                    byte[] oid = SBStrUtils.__Global.StrToOID(AUtils.Items.GetItem(i).Name);
                    byte[] value = ErrorUtils.HexToBytes(AUtils.Items.GetItem(i).Value);
                    int index = ADest.Count;
                    // The count grows by one before the new slot is filled, so the attribute lands
                    // at the old count.
                    ADest.Count = index + 1;
                    ADest.SetAttribute(index, oid);
                    ADest.get_Values(index).Add(value);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Type descriptor used to create PdfSigner instances and to format and parse settings; a
        /// single shared instance serves every component.
        /// </summary>
        public class SignerTypeInfo : PdfSignatureProcessorBase.PdfSignatureProcessorTypeInfo
        {
            public static readonly SignerTypeInfo Instance = new SignerTypeInfo();

            protected internal SignerTypeInfo()
            {
            }

            public override Type GetManagedType()
            {
                return typeof(PdfSigner);
            }

            public override object CreateInstance(object a, object b)
            {
                return new PdfSigner(a, b);
            }
        }
    }
}
