/*
 * Signs, re-signs and timestamps PDF documents through the SBPDF and SBPAdES classes, and provides
 * the widget text, font, image and attachment helpers those signatures use. A signing call opens
 * the input into fnw via OpenDocument and configures a TElPDFAdvancedPublicKeySecurityHandler on a
 * new or empty-field signature. It ends in CloseDocument, which saves the document or, in async
 * mode, returns a serialised DC state for SignAsyncEnd. Edit mode splits this across Open, Sign
 * and Close, keeping fnw and editSecurityHandler alive between calls. Protected fields hold
 * settings that Lj and u read and write by name, and InitializeDefaults resets them.
 */
using System;
using System.IO;

namespace sbx240J
{
    [aY("PDFSigner", 2050, "")]
    public class dUT : dUF
    {
        /// <summary>
        /// Timestamp client shared by every signing path. InitializeDefaults creates it, registers
        /// PrepareTspClient through l and wires its timestamp events. Each path passes the server
        /// URL to tspClient.u before assigning the client to a handler's TSPClient.
        /// </summary>
        protected ow tspClient;
        /// <summary>
        /// Handler for the signature added in edit mode. SignInEditMode refuses to run while it is
        /// non-null, which limits a session to one signature. AA, InitializeDefaults and fy release
        /// it through FreeObject.
        /// </summary>
        protected SBPAdES.TElPDFAdvancedPublicKeySecurityHandler editSecurityHandler;
        /// <summary>
        /// Widget appearance settings. Its fnn is bound to elf's a member, and the AddWidget*
        /// methods, SetupSignatureWidget and the named settings in Lj and u all read or change it.
        /// </summary>
        protected dUB widgetSettings;
        /// <summary>
        /// When true, FillRevocationInfo copies the known certificates, CRLs and OCSP responses
        /// into the handler before signing or updating. Several AutoCollectRevocationInfo decisions
        /// also test this flag.
        /// </summary>
        protected bool includeRevocationInfo;
        protected bool deepValidation;
        protected bool autoCollectRevocationInfo;
        /// <summary>
        /// Copied to IncludeRevocationInfoToAdbeAttribute. In SignDocument and SignInEditMode it
        /// also decides whether levels 4 and 5 of dw() 2 collect revocation data automatically.
        /// </summary>
        protected bool includeRevInfoToAdbeAttribute;
        /// <summary>
        /// Stored as the library enum but exposed as the numbers 0 to 3 through the two D methods;
        /// D(int) sends any other number to ap.LS.
        /// </summary>
        protected SBPAdES.TSBPAdESSignatureSizeEstimationStrategy sizeEstimationStrategy;
        /// <summary>
        /// Passed unchanged to each handler's PredefinedSignatureSize; zero by default.
        /// </summary>
        protected int predefinedSignatureSize;
        protected int extraSpace;
        protected bool ignoreTimestampFailure;
        /// <summary>
        /// Index of the empty signature field to sign into; -1 means AddSignature appends a new
        /// field. A non-empty emptyFieldName overwrites this index when a match is found, and the
        /// found value then stays for later calls.
        /// </summary>
        protected int emptyFieldIndex;
        /// <summary>
        /// Full name of the empty field to sign. The lookup keeps the first exact match; when
        /// nothing matches, emptyFieldIndex keeps whatever value it already had.
        /// </summary>
        protected string emptyFieldName;
        /// <summary>
        /// Comma-separated commitment types that HandleBeforeSign turns into
        /// CommitmentTypeIndication flags or custom OIDs.
        /// </summary>
        protected string commitments;
        /// <summary>
        /// Option masks copied as integers onto the document, the signature and the handler. Lj and
        /// u convert them to and from text through dUL.
        /// </summary>
        protected int assemblyOptions;
        protected int signatureOptions;
        protected int padesOptions;
        protected SBPAdES.TSBPAdESExtensionIdentifierMode extensionIdentifierMode;
        protected bool useLegacyVisualStyle;
        protected bool autoRotateSignature;
        /// <summary>
        /// The value -1 means no transparent color. The setter u keeps a color value and the X/Y
        /// pixel pair apart: setting a color resets both coordinates to -1.
        /// </summary>
        protected int transparentColor;
        protected int transparentColorX;
        protected int transparentColorY;
        protected int transparentColorDelta;
        /// <summary>
        /// Only the value 2 is tested; it turns on UseHexEncoding for each signature this class
        /// creates.
        /// </summary>
        protected int textObjEncoding;
        /// <summary>
        /// Cache of loaded font files, keyed by resolved path with the font object stored
        /// alongside. FreeLoadedFonts releases each entry.
        /// </summary>
        protected SBStringList.TElStringList loadedFonts;
        /// <summary>
        /// Directories searched by LoadFont. The list is filled lazily with dUL.c defaults unless u
        /// sets FontPaths first.
        /// </summary>
        protected SBStringList.TElStringList fontPaths;
        /// <summary>
        /// Font-name-to-file table built lazily by dUL.Ar. LoadFont uses it for extensionless names
        /// and GetSystemFontNames lists it.
        /// </summary>
        protected SBStringList.TElStringList systemFonts;
        protected bool collectRevInfoForTimestamps;
        /// <summary>
        /// Visibility of the widget being prepared. HandlePrepareSignatureWidget copies its visible
        /// flag here so that the SignatureWidgetPrepare notification can read or change it through
        /// the named setting.
        /// </summary>
        protected bool lastSignatureWidget;
        /// <summary>
        /// The value "TimestampOnly", compared case-insensitively, makes p add only a signature
        /// timestamp; any other value runs a full update.
        /// </summary>
        protected string updateKind;
        /// <summary>
        /// Bit mask read by ApplyDocumentOptions: bit 1 adds a GTS_PDFA1 output intent and bit 2
        /// adds a GTS_PDFX one.
        /// </summary>
        protected int outputIntents;

        /// <summary>
        /// Passes the object to ap.fQ by reference and returns what that call leaves in the
        /// reference. Callers therefore assign the result back to the same field or variable.
        /// </summary>
        private static T FreeObject<T>(T value) where T : class
        {
            object obj = value;
            ap.fQ(ref obj);
            return (T)obj;
        }

        /// <summary>
        /// Resets every setting to its default and rebuilds the owned helper objects; called from
        /// the constructor and again from fj. Existing widget settings, timestamp client, font
        /// lists and edit handler are released first, so a second call replaces them rather than
        /// abandoning them.
        /// </summary>
        private void InitializeDefaults()
        {
            dUT self = this;
            if (widgetSettings != null) widgetSettings = FreeObject(widgetSettings);
            widgetSettings = new dUB();
            // The new settings object is bound to elf's a member, so widget properties written
            // through widgetSettings.fnn are the ones SetupSignatureWidget later applies.
            widgetSettings.fnn = ((dUm)(object)elf).a;
            widgetSettings.dy(new Ei(this.HandleWidgetSettingsChanged));
            if (tspClient != null) tspClient = FreeObject(tspClient);
            tspClient = new ow();
            // The timestamp client gets PrepareTspClient as its preparation callback, plus the x
            // and u handlers for the timestamp-needed and error events. These stay attached for
            // the client's whole lifetime.
            tspClient.l(new oT(PrepareTspClient));
            tspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(this.x);
            tspClient.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(u);
            // System fonts and font paths are only released here. LoadFont, GetSystemFontNames and
            // Lj rebuild them lazily the next time they are needed.
            if (systemFonts != null) systemFonts = FreeObject(systemFonts);
            if (fontPaths != null) fontPaths = FreeObject(fontPaths);
            if (editSecurityHandler != null) editSecurityHandler = FreeObject(editSecurityHandler);
            self.FreeLoadedFonts();
            includeRevocationInfo = false;
            // Deep validation starts on, because ApplySignatureLevel sends levels 4, 5 and 8 to
            // ap.LS when it is off.
            deepValidation = true;
            autoCollectRevocationInfo = true;
            includeRevInfoToAdbeAttribute = false;
            sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
            predefinedSignatureSize = 0;
            extraSpace = 0;
            ignoreTimestampFailure = false;
            // The value -1 is the sentinel for appending a new signature field instead of using an
            // empty one.
            emptyFieldIndex = -1;
            emptyFieldName = "";
            commitments = "";
            // The value -1 marks transparency and its pixel coordinates as unset. A delta of zero
            // is the lowest value u allows.
            transparentColor = -1;
            transparentColorX = -1;
            transparentColorY = -1;
            transparentColorDelta = 0;
            textObjEncoding = 0;
            collectRevInfoForTimestamps = false;
            assemblyOptions = 1;
            signatureOptions = 0;
            // Default option masks, copied unchanged onto each document, signature and handler.
            padesOptions = 35;
            extensionIdentifierMode = SBPAdES.TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
            useLegacyVisualStyle = false;
            autoRotateSignature = true;
            lastSignatureWidget = true;
            // A full update is the default; only "TimestampOnly" changes how p behaves.
            updateKind = "default";
            outputIntents = 0;
        }

        /// <summary>
        /// Rebuilds a handler's custom revocation info from data this component already holds.
        /// ddx.Y copies the certificates in ein into its certificate storage, each CRL in eip is
        /// assigned to a new CRL slot, and each OCSP response in eir is serialised into a new
        /// response slot. Clearing first means repeated calls do not duplicate entries.
        /// </summary>
        protected void FillRevocationInfo(SBPDF.TElPDFPublicKeyRevocationInfo revInfo)
        {
            byte [] response = null;
            revInfo.Clear();
            ddx.Y(ein, (SBCustomCertStorage.TElCustomCertStorage)(revInfo.Certificates), false, true);
            // Loop idiom used throughout this class: last starts at count - 1, so an empty list
            // skips the block. Otherwise last becomes count and the do-while visits 0 to count -
            // 1. With three CRLs, index takes the values 0, 1 and 2.
            int last = eip.get_Count() - 1;
            int index = 0;

            if (index <= last)
            {
                last++;
                do
                {
                    int added = revInfo.AddCRL();
                    revInfo[added].Assign(eip.U(index).a);
                    index++;
                } while (index != last);
            }
            last = eir.get_Count() - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    int added = revInfo.AddOCSPResponse();
                    // Each response is saved in two passes. The first SaveBasic call gets an empty
                    // buffer and size 0, so it reports the needed length through size. The buffer
                    // is then grown and saved again, and the final SetLength trims it to the
                    // length written.
                    int size = 0;
                    SBUtils.__Global.SetLength(ref response, size);
                    eir.B(index).a.SaveBasic(ref response, 0, ref size);
                    SBUtils.__Global.SetLength(ref response, size);
                    eir.B(index).a.SaveBasic(ref response, 0, ref size);
                    SBUtils.__Global.SetLength(ref response, size);
                    revInfo.set_OCSPResponses(added, response);
                    index++;
                } while (index != last);
            }
        }

        /// <summary>
        /// Opens the input into a new TElPDFDocument held in fnw. foc is cleared first so nothing
        /// counts as changed, fnx gets its stream from dUL.D, and fny is set. Handlers are attached
        /// before Open because decryption info, temporary streams and widget preparation may be
        /// requested while Open runs. On failure the document, foo and fog are released, c(false)
        /// is called and the error goes to EV.l.
        /// </summary>
        protected void OpenDocument()
        {
            dUT self = this;
            foc = false;
            elf.kb();
            fnx = dUL.D(eic, eid, eie, eii, fog);
            fny = true;
            fnw = new SBPDF.TElPDFDocument();
            try
            {
                // The same property and event settings are repeated in ReopenDocument. Both places
                // must change together so that a reopened document behaves like the first one.
                fnw.DecryptionMode = SBPDFCore.TSBPDFProtectionMode.pmDefault;
                fnw.OwnActivatedSecurityHandlers = true;
                fnw.Adobe8Compatibility = false;
                fnw.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(A);
                fnw.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.Y);
                fnw.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.Y);
                fnw.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(HandlePrepareSignatureWidget);
                // Named hook points placed around Open, each passing the document. The eib prefix
                // is the "PDFSigner" value set in the constructor.
                self.Y(0, string.Concat(eib, ".BeforeOpenDocument.PDFDocument"), fnw);
                fnw.Open(fnx);
                self.Y(0, string.Concat(eib, ".AfterOpenDocument.PDFDocument"), fnw);
            }
            catch (System.Exception ex)
            {
                fnw = FreeObject(fnw);
                self.c(false);
                foo = FreeObject(foo);
                dUL.AM(fog);
                EV.l(ex, "Failed to load the file");
            }
        }

        /// <summary>
        /// Finishes a document. With save it calls i(), then saves through Close or, when async is
        /// also set, starts a DC async operation and returns its state. Without save the document
        /// is closed unsaved. Any exception switches save to false and goes to EV.l, so the finally
        /// block passes the real outcome to c. The document, foo and fog are always released. The
        /// return value is null except after a successful async start.
        /// </summary>
        protected SBDC.TElDCAsyncState CloseDocument(bool save, bool async)
        {
            dUT self = this;
            SBDC.TElDCAsyncState asyncState = null;
            try
            {
                // Runs before both saving paths, so whatever i() prepares is in place whether the
                // result is saved locally or handed to the DC service.
                if (save) ((dUF) self).i();
                if (async && save)
                {
                    SBDC.TSBDCAsyncSignMethod signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                    // ela.DD() chooses the DC sign method: 1 gives PKCS7, 0 gives PKCS1, and any
                    // other value goes to ap.LS. SetupSecurityHandler applies the same 0/1 mapping
                    // for external signing.
                    if (ela.DD() == 1) signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7; else if (ela.DD() == 0) signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1; else ap.LS(1048578, "Unsupported async sign method");
                    SBDCSec.TElDCClientPSKRequestSignatureHandler pskHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
                    SBDCSec.TElDCParameters dcParams = new SBDCSec.TElDCParameters();
                    try
                    {
                        pskHandler.KeyID = ela.B();
                        pskHandler.KeySecret = ela.DT();
                        // The extra parameter is added only when ela.M is non-empty; both key and
                        // value are passed as UTF-8 bytes.
                        if (!string.IsNullOrEmpty(ela.M)) dcParams.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(ela.M), 0);
                        dcParams.AsyncSignMethod = signMethod;
                        dcParams.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                        dcParams.SecurityParameters.SignatureHandler = pskHandler;
                        // Requests are authenticated by the PSK handler built from ela's key ID
                        // and secret. The chain certificates are requested, and the hash and
                        // public-key algorithms come from ela.
                        dcParams.SecurityParameters.UseAuthenticatedRequests = true;
                        dcParams.SecurityParameters.HashAlgorithm = ela.a;
                        dcParams.PublicKeyAlgorithm = ela.L;
                        dcParams.DocumentID = ela.Ds();
                        asyncState = fnw.InitiateAsyncOperation(dcParams, SBStrUtils.__Global.StrToUTF8(ela.DO()));
                    }
                    finally
                    {
                        // Both helpers are released in this inner finally, whether or not the
                        // async state was created. The state returned to SignDocument is the only
                        // object from this block that survives.
                        dcParams = FreeObject(dcParams);
                        pskHandler = FreeObject(pskHandler);
                    }
                }
                else fnw.Close(save);
            }
            catch (System.Exception ex)
            {
                save = false;
                EV.l(ex, "Failed to sign the file");
            }
            finally
            {
                fnw = FreeObject(fnw);
                self.c(save);
                foo = FreeObject(foo);
                dUL.AM(fog);
            }
            return asyncState;
        }

        /// <summary>
        /// Saves the current changes and loads them back into a fresh document, so later steps such
        /// as UpdateLastSignature and AddDocumentTimestamp work on the signature just written.
        /// After reopening it repeats the w, F, t and n calls made after OpenDocument. Errors
        /// during saving or reopening go to EV.l, and the four calls after the catch still run.
        /// </summary>
        protected void ReopenDocument()
        {
            dUT self = this;
            try
            {
                ((dUF) self).i();
                // Close(true) writes the pending signature into the stream before the old document
                // object is released.
                fnw.Close(true);
                fnw = FreeObject(fnw);
                fnw = new SBPDF.TElPDFDocument();
                fnw.DecryptionMode = SBPDFCore.TSBPDFProtectionMode.pmDefault;
                fnw.OwnActivatedSecurityHandlers = true;
                fnw.Adobe8Compatibility = false;
                fnw.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(A);
                fnw.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.Y);
                fnw.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.Y);
                fnw.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(HandlePrepareSignatureWidget);

                self.Y(0, string.Concat(eib, ".BeforeOpenDocument.PDFDocument"), fnw);
                // The stream is rewound before Open, so the reopened document is read from the
                // start of the data just saved.
                fnx.Position = 0L;
                fnw.Open(fnx);
                self.Y(0, string.Concat(eib, ".AfterOpenDocument.PDFDocument"), fnw);
            }
            catch (System.Exception ex)
            {
                EV.l(ex, "Failed to sign the file");
            }
            self.w();
            ((dUF) self).F();
            self.t();
            self.n();
        }

        /// <summary>
        /// Re-runs the last signature through its handler so it gains validation data. There must
        /// be at least one signature, and its handler must be the advanced PAdES handler; both
        /// conditions are checked through ap.LS. Complete chain validation is forced. Errors from
        /// Update go to EV.jS.
        /// </summary>
        protected void UpdateLastSignature()
        {
            dUT self = this;
            if (fnw.SignatureCount == 0) ap.LS(1048577, "Index out of bounds");
            SBPDF.TElPDFSignature signature = fnw.get_Signatures(fnw.SignatureCount - 1);
            if (!((object)signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)) ap.LS(26214409, "Cannot update this type of signature");
            SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = (object)signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
            self.SetupSecurityHandler(handler, false);
            // Without supplied revocation info, automatic collection is switched on regardless of
            // autoCollectRevocationInfo. With supplied info, that field decides, and the known
            // data is also filled in just below.
            if (!includeRevocationInfo) handler.AutoCollectRevocationInfo = true; else handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
            handler.ForceCompleteChainValidation = true;
            handler.IgnoreChainValidationErrors = ejl;
            handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
            handler.DeepValidation = deepValidation;
            if (includeRevocationInfo) self.FillRevocationInfo(handler.CustomRevocationInfo);
            try
            {
                self.Y(0, string.Concat(eib, ".BeforeUpdate.PdfSignature"), signature);
                self.Y(0, string.Concat(eib, ".BeforeUpdate.SecurityHandler"), handler);
                signature.Update();
            }
            catch (System.Exception ex)
            {
                EV.jS(ex);
            }
        }

        /// <summary>
        /// Adds a new document-timestamp signature using the given handler and the server in
        /// tsaUrl. With useTimestampHashAlgorithm, the hash algorithm comes from ekp and no widget
        /// is set up. Otherwise the hash algorithm comes from elf.kx() and SetupSignatureWidget
        /// runs. The remaining handler and signature settings mirror SignDocument, and SigningTime
        /// is the current UTC time.
        /// </summary>
        protected void AddDocumentTimestamp(string tsaUrl, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, bool useTimestampHashAlgorithm)
        {
            dUT self = this;
            if (ap.fb(tsaUrl)) ap.LS(26214411, "No timestamp server specified");
            dUm config = (dUm)(object)elf;
            int signatureIndex = fnw.AddSignature();
            SBPDF.TElPDFSignature signature = fnw.get_Signatures(signatureIndex);
            handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
            signature.Handler = handler;
            if (!(!SBStrUtils.__Global.StringStartsWith(tsaUrl, "http://", true) ? SBStrUtils.__Global.StringStartsWith(tsaUrl, "https://", true) : true) ? SBStrUtils.__Global.StringStartsWith(tsaUrl, "virtual://", true) : true)
            {
                tspClient.u(tsaUrl, ekp, "", 28932);
                handler.TSPClient = tspClient;
            }
            else ap.LS(1048584, "Unsupported timestamp type");
            if (!useTimestampHashAlgorithm)
            {
                handler.HashAlgorithm = dYz.kY(elf.kx());
                self.SetupSignatureWidget(signature);
            }
            else handler.HashAlgorithm = dYz.kY(ekp);
            self.ApplyDocumentOptions(fnw);
            handler.PAdESOptions = padesOptions;
            handler.ExtensionIdentifierMode = extensionIdentifierMode;
            signature.Options = signatureOptions;
            signature.UseHexEncoding = textObjEncoding == 2;
            // When config.dF() is empty, the handler gets the default filter name literal.
            if (!string.IsNullOrEmpty(config.dF())) handler.CustomName = config.dF(); else handler.CustomName = "Adobe.PPKLite";
            handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
            handler.IgnoreChainValidationErrors = ejl;
            handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
            handler.OfflineMode = ejj;
            handler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbeAttribute;
            handler.DeepValidation = deepValidation;
            handler.ForceCompleteChainValidation = ejk;
            handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
            handler.PredefinedSignatureSize = predefinedSignatureSize;
            signature.ExtraSpace = extraSpace;
            handler.IgnoreTimestampFailure = ignoreTimestampFailure;
            signature.SigningTime = SBDateUtils.__Global.DateTimeUtcNow();
        }

        /// <summary>
        /// Core of Sign, SignExternal and SignAsyncBegin. It opens the document, runs w, F, t, n
        /// (and z when ekv is set and elc is non-empty), checks the certificate and DC limits,
        /// configures the handler and adds the signature. For levels 4 and 5 it writes and updates
        /// the signature at once. The finally block always closes the document, saving only after
        /// success, and turns an async state into a string. ao exceptions pass through; others go
        /// to EV.l. It returns null on failure and "" after a synchronous success.
        /// </summary>
        protected string SignDocument(bool external, bool async)
        {
            dUT self = this;
            string result = null;
            try
            {
                // eih is reset at the start of each public operation, as it also is in H, p, i and
                // AA.
                eih = ap.CK();
                dUm config = (dUm)(object)elf;
                SBPDF.TElPDFSignature signature = null;
                bool signed = false;
                self.OpenDocument();
                try
                {
                    SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
                    try
                    {
                        try
                        {
                            self.w();
                            ((dUF) self).F();
                            self.t();
                            self.n();
                            if (ekv && elc.get_Count() > 0) self.z();
                            // The certificate is checked only for local synchronous signing, and
                            // only when config.dw() is not 3 and config.dp() is false. The
                            // external, async, dw() 3 and dp() cases skip this check.
                            bool noCertificate = false;
                            if (!external && !async && !(config.dw() == 3) && !config.dp())
                            {
                                // A missing certificate is not an error here. No signature is
                                // added, and the document is saved only if something between
                                // OpenDocument and this point set foc. SignInEditMode treats the
                                // same case as an error.
                                if (ekw == null) noCertificate = true;
                                if (ekw != null && !ekw.sA().PrivateKeyExists) ap.LS(1048581, "The certificate does not have an associated private key");
                            }
                            // DC signing (external or async) cannot produce the dw() 3 type. Async
                            // signing also cannot produce dw() 2 levels 4 or 5, which need the
                            // local reopen-and-update sequence below.
                            if ((external || async) && config.dw() == 3) ap.LS(26214410, "The signature type is not supported with DC");
                            if (async && config.dw() == 2 && (config.dk() == 4 || config.dk() == 5)) ap.LS(26214410, "The signature type is not supported with DC");
                            if (!noCertificate)
                            {
                                self.SetupSecurityHandler(handler, external);
                                // When a full field name is given, it is resolved again on every
                                // call. The linear search stops at the first exact match.
                                if (!ap.fb(emptyFieldName))
                                {
                                    int last = fnw.EmptySignatureFieldCount - 1;
                                    int index = 0;
                                    if (index <= last)
                                    {
                                        last++;
                                        do
                                        {
                                            if (fnw.get_EmptySignatureFields(index).FullFieldName == emptyFieldName)
                                            {
                                                emptyFieldIndex = index;
                                                break;
                                            }
                                            index++;
                                        } while (index != last);
                                    }
                                }
                                int signatureIndex;
                                // With emptyFieldIndex still at -1 a new field is appended;
                                // otherwise the existing empty field at that index is signed.
                                if (emptyFieldIndex < 0) signatureIndex = fnw.AddSignature(); else signatureIndex = fnw.AddSignature(emptyFieldIndex);
                                signature = fnw.get_Signatures(signatureIndex);
                                signature.Handler = handler;
                                self.SetupSignatureWidget(signature);
                                self.ApplyDocumentOptions(fnw);
                                handler.PAdESOptions = padesOptions;
                                handler.ExtensionIdentifierMode = extensionIdentifierMode;
                                signature.Options = signatureOptions;
                                signature.UseHexEncoding = textObjEncoding == 2;
                                if (!string.IsNullOrEmpty(config.dF())) handler.CustomName = config.dF(); else handler.CustomName = "Adobe.PPKLite";
                                handler.OfflineMode = ejj;
                                handler.HashAlgorithm = dYz.kY(elf.kx());
                                // UsePSS comes from config.emc. When it is set and the storage
                                // holds a certificate, dYz.w is applied to the first certificate
                                // with elb and the hash name before signing.
                                handler.UsePSS = config.emc;
                                self.e(true);
                                handler.CertStorage = ekz;
                                if (config.emc && ekz.Count > 0) dYz.w(ekz[0], elb, config.kx());
                                self.ApplySignatureLevel(config, ref handler);
                                // An empty eko means no timestamp client is used. Otherwise the
                                // URL must pass the scheme test. Here tspClient.u receives the
                                // hash name from Tg().kx() and 0, whereas AddDocumentTimestamp
                                // passes ekp, an empty string and 28932.
                                if (!ap.fb(eko))
                                    if (!(!SBStrUtils.__Global.StringStartsWith(eko, "http://", true) ? SBStrUtils.__Global.StringStartsWith(eko, "https://", true) : true) ? SBStrUtils.__Global.StringStartsWith(eko, "virtual://", true) : true)
                                    {
                                        tspClient.u(eko, ekp, self.Tg().kx(), 0);
                                        handler.TSPClient = tspClient;
                                    }
                                    else ap.LS(1048584, "Unsupported timestamp type");
                                else
                                    handler.TSPClient = null;
                                // Known revocation data is filled in before
                                // AutoCollectRevocationInfo is decided, and the decision that
                                // follows also depends on includeRevocationInfo.
                                if (includeRevocationInfo) self.FillRevocationInfo(handler.CustomRevocationInfo);
                                handler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbeAttribute;
                                // Decision table for dw() 2. Levels 2, 3, 6 and 7 turn collection
                                // off, and level 8 without supplied info turns it on. Levels 4 and
                                // 5 turn it off unless includeRevInfoToAdbeAttribute is set; then
                                // they use true without supplied info, or
                                // autoCollectRevocationInfo with it. Every other case uses
                                // autoCollectRevocationInfo. Example: dw() 2, dk() 4 and the Adbe
                                // flag false give false.
                                if (config.dw() == 2 && (!(!(config.dk() != 6 ? config.dk() == 7 : true) ? config.dk() == 2 : true) ? config.dk() == 3 : true)) handler.AutoCollectRevocationInfo = false; else if (config.dw() == 2 && !includeRevocationInfo && config.dk() == 8) handler.AutoCollectRevocationInfo = true; else if (config.dw() == 2 && (config.dk() == 4 || config.dk() == 5))
                                    if (includeRevInfoToAdbeAttribute)
                                        if (!includeRevocationInfo) handler.AutoCollectRevocationInfo = true; else handler.AutoCollectRevocationInfo = autoCollectRevocationInfo; else handler.AutoCollectRevocationInfo = false; else handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
                                handler.IgnoreChainValidationErrors = ejl;
                                handler.DeepValidation = deepValidation;
                                // Levels 8, 4 and 5 of dw() 2 always force complete chain
                                // validation; every other case takes the value from ejk.
                                if (config.dw() == 2 && (!(config.dk() != 8 ? config.dk() == 4 : true) ? config.dk() == 5 : true)) handler.ForceCompleteChainValidation = true; else handler.ForceCompleteChainValidation = ejk;
                                handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
                                handler.PredefinedSignatureSize = predefinedSignatureSize;
                                signature.ExtraSpace = extraSpace;
                                handler.IgnoreTimestampFailure = ignoreTimestampFailure;
                                handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
                                // Runs after all other handler settings, so the policy identifier
                                // in ekt can override AutoCollectRevocationInfo, the signature
                                // type, the timestamp client and chain validation.
                                self.ApplyBrazilianPolicyOptions(handler, signature);
                                // Levels 4 and 5 are not finished by the final save alone. The
                                // signature is written and reopened now, and UpdateLastSignature
                                // adds validation data. Level 5 then adds a document timestamp,
                                // writes it, and updates the last signature again.
                                if (config.dw() == 2 && (config.dk() == 4 || config.dk() == 5))
                                {
                                    self.Y(0, string.Concat(eib, ".BeforeSign.PdfSignature"), signature);
                                    self.Y(0, string.Concat(eib, ".BeforeSign.SecurityHandler"), handler);
                                    self.Y(0, string.Concat(eib, ".BeforeSign.PDFDocument"), fnw);
                                    self.ReopenDocument();
                                    self.UpdateLastSignature();
                                    if (config.dk() == 5)
                                    {
                                        SBPAdES.TElPDFAdvancedPublicKeySecurityHandler timestampHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
                                        try
                                        {
                                            self.Y(0, string.Concat(eib, ".BeforeTimestamp.SecurityHandler"), timestampHandler);
                                            self.AddDocumentTimestamp(eko, timestampHandler, true);
                                            self.ReopenDocument();
                                        }
                                        finally
                                        {
                                            // The timestamp handler is released only after
                                            // ReopenDocument has saved the timestamp signature
                                            // that uses it.
                                            timestampHandler = FreeObject(timestampHandler);
                                        }
                                        self.UpdateLastSignature();
                                    }
                                }
                                // This line is reached only when no exception occurred. The
                                // finally block uses signed to choose between saving and
                                // discarding.
                                signed = true;
                            }
                            else signed = foc;
                        }
                        catch (System.Exception ex)
                        {
                            // Errors go to EV.jS so that the finally block still closes the
                            // document. signed stays false in that case, so nothing is saved.
                            EV.jS(ex);
                        }
                    }
                    finally
                    {
                        if (signed)
                        {
                            // These hooks run just before the saving close, so a listener sees the
                            // signature, handler and document as they will be written.
                            self.Y(0, string.Concat(eib, ".BeforeSign.PdfSignature"), signature);
                            self.Y(0, string.Concat(eib, ".BeforeSign.SecurityHandler"), handler);
                            self.Y(0, string.Concat(eib, ".BeforeSign.PDFDocument"), fnw);
                        }
                        // The handler is released only after the document is closed, because
                        // saving the document or starting the async operation still uses it.
                        SBDC.TElDCAsyncState asyncState = self.CloseDocument(signed, async);
                        handler = FreeObject(handler);
                        if (asyncState != null)
                        {
                            System.IO.MemoryStream stream = new System.IO.MemoryStream();
                            try
                            {
                                // ela.DQ() 4 selects JSON encoding and any other value selects
                                // XML. The bytes are read back as UTF-8 text and become the
                                // result.
                                if (ela.DQ() == 4) asyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding()); else asyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                                result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
                            }
                            finally
                            {
                                stream = FreeObject(stream);
                            }
                            asyncState = FreeObject(asyncState);
                        }
                        else result = "";
                    }
                }
                finally
                {
                    ((qV) self).q();
                }
            }
            catch (ao)
            {
                // ao exceptions pass through unchanged; every other exception is passed to EV.l
                // with "Operation failed".
                throw;
            }
            catch (System.Exception ex)
            {
                EV.l(ex, "Operation failed");
            }
            return result;
        }

        /// <summary>
        /// Edit-mode counterpart of SignDocument. The document is already open in fnw, the handler
        /// is kept in editSecurityHandler, and nothing is saved until AA. The checks and handler
        /// settings repeat those in SignDocument, so the two must be changed together. On success
        /// foc is set so the later close saves. ao exceptions pass through; others go to EV.l.
        /// </summary>
        protected void SignInEditMode(bool external)
        {
            dUT self = this;
            if (editSecurityHandler != null) ap.LS(26214407, "The document has already been signed once during this session");
            try
            {
                dUm config = (dUm)(object)elf;
                // Unlike SignDocument, a missing certificate is sent to ap.LS here instead of
                // silently skipping the signature.
                if (!external && !(config.dw() == 3) && !config.dp())
                {
                    if (ekw == null) ap.LS(1048578, "No signing certificate is provided");
                    if (!ekw.sA().PrivateKeyExists) ap.LS(1048581, "The certificate does not have an associated private key");
                }
                // Only the external check applies, because edit mode has no async path.
                if (external && config.dw() == 3) ap.LS(26214410, "The signature type is not supported with DC");
                editSecurityHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
                self.SetupSecurityHandler(editSecurityHandler, external);
                int last, index;
                if (!ap.fb(emptyFieldName))
                {
                    last = fnw.EmptySignatureFieldCount - 1;
                    index = 0;
                    if (index <= last)
                    {
                        last++;
                        do
                        {
                            if (fnw.get_EmptySignatureFields(index).FullFieldName == emptyFieldName)
                            {
                                emptyFieldIndex = index;
                                break;
                            }
                            index++;
                        } while (index != last);
                    }
                }
                int signatureIndex;
                if (emptyFieldIndex < 0) signatureIndex = fnw.AddSignature(); else signatureIndex = fnw.AddSignature(emptyFieldIndex);
                SBPDF.TElPDFSignature signature = fnw.get_Signatures(signatureIndex);
                signature.Handler = editSecurityHandler;
                self.SetupSignatureWidget(signature);
                self.ApplyDocumentOptions(fnw);
                editSecurityHandler.PAdESOptions = padesOptions;
                editSecurityHandler.ExtensionIdentifierMode = extensionIdentifierMode;
                signature.Options = signatureOptions;
                signature.UseHexEncoding = textObjEncoding == 2;
                if (!string.IsNullOrEmpty(config.dF())) editSecurityHandler.CustomName = config.dF(); else editSecurityHandler.CustomName = "Adobe.PPKLite";
                editSecurityHandler.OfflineMode = ejj;
                editSecurityHandler.HashAlgorithm = dYz.kY(elf.kx());
                editSecurityHandler.UsePSS = config.emc;
                self.e(true);
                editSecurityHandler.CertStorage = ekz;
                if (config.emc && ekz.Count > 0) dYz.w(ekz[0], elb, config.kx());
                self.ApplySignatureLevel(config, ref editSecurityHandler);
                if (!ap.fb(eko))
                    if (!(!SBStrUtils.__Global.StringStartsWith(eko, "http://", true) ? SBStrUtils.__Global.StringStartsWith(eko, "https://", true) : true) ? SBStrUtils.__Global.StringStartsWith(eko, "virtual://", true) : true)
                    {
                        tspClient.u(eko, ekp, self.Tg().kx(), 0);
                        editSecurityHandler.TSPClient = tspClient;
                    }
                    else ap.LS(1048584, "Unsupported timestamp type");
                else editSecurityHandler.TSPClient = null;
                if (includeRevocationInfo) self.FillRevocationInfo(editSecurityHandler.CustomRevocationInfo);
                editSecurityHandler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbeAttribute;
                if (config.dw() == 2 && (!(!(config.dk() != 6 ? config.dk() == 7 : true) ? config.dk() == 2 : true) ? config.dk() == 3 : true)) editSecurityHandler.AutoCollectRevocationInfo = false; else if (config.dw() == 2 && !includeRevocationInfo && config.dk() == 8) editSecurityHandler.AutoCollectRevocationInfo = true; else if (config.dw() == 2 && (config.dk() == 4 || config.dk() == 5))
                    if (includeRevInfoToAdbeAttribute)
                        if (!includeRevocationInfo) editSecurityHandler.AutoCollectRevocationInfo = true; else editSecurityHandler.AutoCollectRevocationInfo = autoCollectRevocationInfo; else editSecurityHandler.AutoCollectRevocationInfo = false; else editSecurityHandler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
                editSecurityHandler.IgnoreChainValidationErrors = ejl;
                editSecurityHandler.DeepValidation = deepValidation;
                if (config.dw() == 2 && (!(config.dk() != 8 ? config.dk() == 4 : true) ? config.dk() == 5 : true)) editSecurityHandler.ForceCompleteChainValidation = true; else editSecurityHandler.ForceCompleteChainValidation = ejk;
                editSecurityHandler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
                editSecurityHandler.PredefinedSignatureSize = predefinedSignatureSize;
                signature.ExtraSpace = extraSpace;
                editSecurityHandler.IgnoreTimestampFailure = ignoreTimestampFailure;
                editSecurityHandler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
                self.ApplyBrazilianPolicyOptions(editSecurityHandler, signature);
                // For levels 4 and 5 the signature is saved and reopened at once.
                // editSecurityHandler is released in a finally block right after the reopen,
                // before UpdateLastSignature works on the reopened document. The level 5 timestamp
                // sequence matches SignDocument.
                if (config.dw() == 2 && (config.dk() == 4 || config.dk() == 5))
                {
                    try
                    {
                        self.Y(0, string.Concat(eib, ".BeforeSign.PdfSignature"), signature);
                        self.Y(0, string.Concat(eib, ".BeforeSign.SecurityHandler"), editSecurityHandler);
                        self.Y(0, string.Concat(eib, ".BeforeSign.PDFDocument"), fnw);
                        self.ReopenDocument();
                    }
                    finally
                    {
                        editSecurityHandler = FreeObject(editSecurityHandler);
                    }
                    self.UpdateLastSignature();
                    if (config.dk() == 5)
                    {
                        SBPAdES.TElPDFAdvancedPublicKeySecurityHandler timestampHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
                        try
                        {
                            self.Y(0, string.Concat(eib, ".BeforeTimestamp.SecurityHandler"), timestampHandler);
                            self.AddDocumentTimestamp(eko, timestampHandler, true);
                            self.ReopenDocument();
                        }
                        finally
                        {
                            timestampHandler = FreeObject(timestampHandler);
                        }
                        self.UpdateLastSignature();
                    }
                }
                // foc marks the document as changed, so the later AA(true) saves it.
                foc = true;
            }
            catch (ao)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                EV.l(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Common handler preparation. It calls H, subscribes the validator events and reuses
        /// revocation info collected earlier. For external signing it enables remote signing
        /// through HandleRemoteSign: ut().DD() 1 selects CMS output, 0 selects raw PKCS#1, and
        /// anything else goes to ap.LS. This runs for new handlers and also for existing ones in p
        /// and UpdateLastSignature, so the event subscriptions are added each time it runs.
        /// </summary>
        protected void SetupSecurityHandler(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, bool external)
        {
            dUT self = this;
            ((qV) self).H();
            handler.OnCertValidatorPrepared += new SBPAdES.TSBPDFCertValidatorPreparedEvent(HandleCertValidatorPrepared);
            handler.OnCertValidatorFinished += new SBPAdES.TSBPDFCertValidatorFinishedEvent(HandleCertValidatorFinished);
            handler.ReuseCollectedRevocationInfo = true;
            if (external)
            {
                handler.OnRemoteSign += new SBPAdES.TSBPDFRemoteSignEvent(HandleRemoteSign);
                handler.RemoteSigningMode = true;
                if (self.ut().DD() == 1) handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS; else if (self.ut().DD() == 0) handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1; else ap.LS(1048578, "Unsupported async sign method");
                handler.RemoteSigningParams.ExternalHashCalculation = ela.DJ();
            }
        }

        /// <summary>
        /// Maps config.dw() and config.dk() to a PAdES signature type and checks what each level
        /// needs. For dw() 2, levels 2 to 8 become Enhanced with HandleBeforeSign attached, and
        /// other levels become Basic. dw() 3 becomes a document timestamp, and any other dw() is
        /// Basic. Example: dw() 2, dk() 3 and an empty eko lead to ap.LS with "No timestamp server
        /// specified".
        /// </summary>
        protected void ApplySignatureLevel(dUm config, ref SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler)
        {
            if (config.dw() == 2) switch(config.dk())
            {
                case 2:
                case 6:
                handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
                handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
                break;
                case 7:
                // EPES level 7 needs all three policy values from elf: identifier, hash algorithm
                // and hash. A null string counts as length 0, the same as an empty one.
                string policyId = elf.kY();
                int policyIdLength;
                if ((object)policyId != null) policyIdLength = policyId.Length; else policyIdLength = 0;
                if (policyIdLength == 0) ap.LS(1048578, "PolicyID is required to create an EPES signature");
                string policyHashAlgorithm = elf.kI();
                int policyHashAlgorithmLength;
                if ((object)policyHashAlgorithm != null) policyHashAlgorithmLength = policyHashAlgorithm.Length; else policyHashAlgorithmLength = 0;
                if (policyHashAlgorithmLength == 0) ap.LS(1048578, "PolicyHashAlgorithm is required to create an EPES signature");
                string policyHash = elf.ka();
                int policyHashLength;
                if ((object)policyHash != null) policyHashLength = policyHash.Length; else policyHashLength = 0;
                if (policyHashLength == 0) ap.LS(1048578, "PolicyHash is required to create an EPES signature");
                handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
                handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
                break;
                case 3:
                if (ap.fb(eko)) ap.LS(1048578, "No timestamp server specified");
                handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
                handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
                break;
                case 4:
                case 5:
                case 8:
                // Levels 4, 5 and 8 need both deep validation and a timestamp server in eko.
                if (!deepValidation) ap.LS(1048578, "DeepValidation must be switched on when creating LTV signatures");
                if (ap.fb(eko)) ap.LS(1048578, "No timestamp server specified");
                handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
                handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
                break;
                default:
                handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastBasic;
                break;
            }
            else if (config.dw() == 3)
            {
                if (ap.fb(eko)) ap.LS(1048578, "No timestamp server specified");
                handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
            }
            else handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastBasic;
        }

        /// <summary>
        /// Applies the widget settings to a signature's appearance. Fonts, font objects and images
        /// are cleared first, so a repeated call from HandlePrepareSignatureWidget starts from
        /// empty lists. elf's u copies the settings, with a flag for PositionAnchor being 0. An
        /// empty font name or a true wa() gives Helvetica. A standard Type 1 name is used directly,
        /// and any other name loads a TrueType font through LoadFont.
        /// </summary>
        protected void SetupSignatureWidget(SBPDF.TElPDFSignature signature)
        {
            dUT self = this;
            signature.WidgetProps.ClearFonts();
            signature.WidgetProps.ClearFontObjects();
            signature.WidgetProps.ClearImages();
            ((dUm)(object)elf).u(signature, fnw, widgetSettings.T == 0, widgetSettings);
            signature.WidgetProps.UseExistingSize = true;
            signature.WidgetProps.UseLegacyVisualStyle = useLegacyVisualStyle;
            signature.WidgetProps.AutoRotate = autoRotateSignature;
            signature.WidgetProps.PositionAnchor = widgetSettings.T;
            signature.WidgetProps.BackgroundPosition = widgetSettings.I;
            signature.WidgetProps.BackgroundOffsetX = widgetSettings.fno;
            signature.WidgetProps.BackgroundOffsetY = widgetSettings.L;
            if (ap.fb(widgetSettings.iB()) || widgetSettings.wa())
                signature.WidgetProps.StandardFont = SBPDF.TSBPDFStandardType1Font.psfHelvetica;
            else
            {
                signature.WidgetProps.StandardFont = SBPDF.__Global.GetPDFStandardType1Font(widgetSettings.iB());
                if (signature.WidgetProps.StandardFont == SBPDF.TSBPDFStandardType1Font.psfUnknown)
                {
                    // Loading a TrueType font raises a document version of 120 or less to 160. For
                    // example, 120 becomes 160 while 150 is left unchanged.
                    if (fnw.DocumentVersion <= 120) fnw.DocumentVersion = 160;
                    signature.WidgetProps.TrueTypeFont = self.LoadFont(ap.fh(widgetSettings.iB()));
                }
            }
        }
        /// <summary>
        /// Sets the assembly options and adds one output intent per bit set in outputIntents.
        /// Example: the value 3 adds both GTS_PDFA1 and GTS_PDFX, and AddOutputIntent skips a type
        /// already present in the document.
        /// </summary>
        protected void ApplyDocumentOptions(SBPDF.TElPDFDocument document)
        {
            dUT self = this;
            document.AssemblyOptions = assemblyOptions;
            if ((outputIntents & 1) > 0) self.AddOutputIntent("GTS_PDFA1", document);
            if ((outputIntents & 2) > 0) self.AddOutputIntent("GTS_PDFX", document);
        }
        /// <summary>
        /// Calls widgetSettings.wH; HandlePrepareSignatureWidget invokes this when
        /// FirePreRenderWidget reports changed settings.
        /// </summary>
        protected void RefreshWidgetSettings()
        {
            widgetSettings.wH();
        }

        /// <summary>
        /// Adjusts a handler for the policy identifier in ekt; an empty ekt changes nothing. RB and
        /// RT v1_0/v1_1 turn off automatic revocation collection. The rest applies only while the
        /// handler is still Basic. All eight identifiers upgrade it to Enhanced with
        /// HandleBeforeSign. RT, RC and RA get a built-in timestamp server when eko is empty, and
        /// RA forces complete chain validation. All comparisons are case-insensitive.
        /// </summary>
        protected void ApplyBrazilianPolicyOptions(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBPDF.TElPDFSignature signature)
        {
            if (ap.fb(ekt)) return;
            if (!(!(!SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RB_v1_0", true) ? SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RB_v1_1", true) : true) ? SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RT_v1_0", true) : true) ? SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RT_v1_1", true) : true) handler.AutoCollectRevocationInfo = false;
            if (handler.PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastBasic)
            {
                if (!(!(!(!(!(!(!SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RB_v1_0", true) ? SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RB_v1_1", true) : true) ? SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RT_v1_0", true) : true) ? SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RT_v1_1", true) : true) ? SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RC_v1_1", true) : true) ? SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RC_v1_2", true) : true) ? SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RA_v1_1", true) : true) ? SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RA_v1_2", true) : true)
                {
                    handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
                    handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
                }
                // The built-in server is used only when eko is empty. When eko is set, the client
                // already assigned from eko stays in place.
                if (ap.fb(eko) && (!(!(!(!(!SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RT_v1_0", true) ? SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RT_v1_1", true) : true) ? SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RC_v1_1", true) : true) ? SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RC_v1_2", true) : true) ? SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RA_v1_1", true) : true) ? SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RA_v1_2", true) : true))
                {
                    tspClient.u("https://freetsa.org/tsr", ekp, "", 28932);
                    handler.TSPClient = tspClient;
                }
                if (!SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RA_v1_1", true) ? SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RA_v1_2", true) : true) handler.ForceCompleteChainValidation = true;
            }
        }
        /// <summary>
        /// Writes the signature policy for an ekt identifier that starts with "BR.AD_R". Each of
        /// the eight known identifiers selects a fixed policy OID, URI and hash string, which are
        /// passed to SetSignaturePolicy. A prefix match with no exact match adds nothing.
        /// HandleBeforeSign calls this only when no explicit policy ID is configured.
        /// </summary>
        protected void AddBrazilianSignaturePolicy(SBCMS.TElSignedCMSMessage message)
        {
            dUT self = this;
            if (ap.fb(ekt)) return;
            dUm config = (dUm)(object)elf;
            if (SBStrUtils.__Global.StringStartsWith(ekt, "BR.AD_R", true))
                if (SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RB_v1_0", true)) self.SetSignaturePolicy("2.16.76.1.7.1.11.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_0.der", "501D69B4B71FC6E57323C2C74131A9C8C62409BE378BA788DC288555611B9E58", message, config); else if (SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RB_v1_1", true)) self.SetSignaturePolicy("2.16.76.1.7.1.11.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_1.der", "44FC5816EB2D705D8C8F022A7F93B3FB49EDFAE1A7B9149EF6FAB833E9BB63F8", message, config); else if (SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RT_v1_0", true)) self.SetSignaturePolicy("2.16.76.1.7.1.12.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_0.der", "CEFBBA0147077BD216EB04D2B25C56C3D4AC60DBBE08CDD697D2DCD0029B56E8", message, config); else if (SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RT_v1_1", true)) self.SetSignaturePolicy("2.16.76.1.7.1.12.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_1.der", "FA1D44E76AD91E2F6CD471B6987E9C0F1C70D4B70DA0956E7BECF4DC792C0C1F", message, config); else if (SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RC_v1_1", true)) self.SetSignaturePolicy("2.16.76.1.7.1.13.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_1.der", "3FE5E1EEEA9F6723568DC9E2C313C0E19C817FAA923AB29B52EA76D1FB53027C", message, config); else if (SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RC_v1_2", true)) self.SetSignaturePolicy("2.16.76.1.7.1.13.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_2.der", "9F743696B821E535252C17DF754CD9379FD2D3B6870179248C64A5C80604399D", message, config); else if (SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RA_v1_1", true)) self.SetSignaturePolicy("2.16.76.1.7.1.14.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_1.der", "2AC50C5BE4CCDDE5C240A4A304F7021642841642AA0ED8B403E6C518DD9D81B6", message, config); else if (SBStrUtils.__Global.StringEquals(ekt, "BR.AD_RA_v1_2", true)) self.SetSignaturePolicy("2.16.76.1.7.1.14.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_2.der", "1F1B8E74BE9626BC1702D40CE1C126EB1C9CAF7BADE6B1FD779C8F60E733DD7C", message, config);
        }


        protected void HandleWidgetSettingsChanged(object sender)
        {
        }

        /// <summary>
        /// Called when a certificate validator is prepared. The validator is passed to x and ekf.J
        /// before the hooks run, so hook listeners see it after those changes.
        /// </summary>
        protected void HandleCertValidatorPrepared(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
        {
            dUT self = this;
            self.x(validator);
            ekf.J(validator);

            self.Y(0, eib + ".AfterCertValidatorPrepared.CertValidator", validator);
            self.Y(0, eib + ".AfterCertValidatorPrepared.Certificate", certificate);
        }

        /// <summary>
        /// The hooks run first; then elf.j receives the validity and reason, and ekf.l receives the
        /// validator.
        /// </summary>
        protected void HandleCertValidatorFinished(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
        {
            dUT self = this;

            self.Y(0, eib + ".BeforCertValidatorFinished.CertValidator", validator);
            self.Y(0, eib + ".BeforCertValidatorFinished.Certificate", certificate);
            elf.j(validator, validity, reason);
            ekf.l(validator);
        }

        /// <summary>
        /// Fills the first signer of the CMS message just before signing; it is attached only for
        /// Enhanced types. An explicit policy ID from elf.kY() wins, with its hash algorithm, hash,
        /// optional URI qualifier and optional user notice. Otherwise AddBrazilianSignaturePolicy
        /// may add a policy based on ekt. In either case the commitments and custom signed and
        /// unsigned attributes are added afterwards.
        /// </summary>
        protected void HandleBeforeSign(object sender, SBCMS.TElSignedCMSMessage message)
        {
            dUT self = this;
            dUm config = (dUm)(object)elf;
            string policyId = elf.kY();
            int policyIdLength;
            if ((object)policyId != null) policyIdLength = policyId.Length; else policyIdLength = 0;
            int qualifier, last, index;
            if (policyIdLength > 0)
            {
                message[0].SignaturePolicy.Included = true;
                message[0].SignaturePolicy.Signed = true;
                message[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(elf.kY());
                message[0].SignaturePolicy.PolicyHash.HashAlgorithm = dYz.kY(elf.kI());
                message[0].SignaturePolicy.PolicyHash.HashValue = qo.fT(elf.ka());
                string policyUri = config.b;
                int policyUriLength;
                if ((object)policyUri != null) policyUriLength = policyUri.Length; else policyUriLength = 0;
                // The URI qualifier is added only when config.b is non-empty.
                if (policyUriLength > 0)
                {
                    qualifier = message[0].SignaturePolicy.AddQualifier();
                    message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
                    message[0].SignaturePolicy[qualifier].URI = config.b;
                }
                string organization = config.V;
                int organizationLength;
                if ((object)organization != null) organizationLength = organization.Length; else organizationLength = 0;
                bool hasUserNotice;
                // A user-notice qualifier is added when either the organization (config.V) or the
                // explicit text (config.W) is non-empty. Both values are written even if one is
                // empty, followed by every number in config.emg.
                if (organizationLength > 0) hasUserNotice = true; else
                {
                    string explicitText = config.W;
                    int explicitTextLength;
                    if ((object)explicitText != null) explicitTextLength = explicitText.Length; else explicitTextLength = 0;
                    hasUserNotice = explicitTextLength > 0;
                }
                if (hasUserNotice)
                {
                    qualifier = message[0].SignaturePolicy.AddQualifier();
                    message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
                    message[0].SignaturePolicy[qualifier].ExplicitText = config.W;
                    message[0].SignaturePolicy[qualifier].Organization = config.V;
                    int[] noticeNumbers = config.emg;
                    int noticeCount;
                    if (noticeNumbers != null) noticeCount = noticeNumbers.Length; else noticeCount = 0;
                    last = noticeCount - 1;
                    index = 0;
                    if (index <= last)
                    {
                        last++;
                        do
                        {
                            int added = message[0].SignaturePolicy[qualifier].AddNoticeNumber();
                            message[0].SignaturePolicy[qualifier][added] = config.emg[index];
                            index++;
                        } while (index != last);
                    }
                }
            }
            else self.AddBrazilianSignaturePolicy(message);
            string commitmentList = commitments;
            int commitmentListLength;
            if ((object)commitmentList != null) commitmentListLength = commitmentList.Length; else commitmentListLength = 0;
            if (commitmentListLength > 0)
            {
                message[0].CommitmentTypeIndication.Included = true;
                message[0].CommitmentTypeIndication.Signed = true;
                // Known names set the matching flag, and any other item is converted from OID text
                // into CustomIdentifiers. Example: "ProofOfOrigin,1.2.3" sets ProofOfOrigin and
                // adds 1.2.3 as a custom identifier.
                string[] items = SBStrUtils.__Global.StringSplit(commitments, ',', true);
                int itemCount;
                if (items != null) itemCount = items.Length; else itemCount = 0;
                last = itemCount - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do
                    {
                        if (SBStrUtils.__Global.StringEquals(items[index], "ProofOfOrigin")) message[0].CommitmentTypeIndication.ProofOfOrigin = true; else if (SBStrUtils.__Global.StringEquals(items[index], "ProofOfReceipt")) message[0].CommitmentTypeIndication.ProofOfReceipt = true; else if (SBStrUtils.__Global.StringEquals(items[index], "ProofOfDelivery")) message[0].CommitmentTypeIndication.ProofOfDelivery = true; else if (SBStrUtils.__Global.StringEquals(items[index], "ProofOfSender")) message[0].CommitmentTypeIndication.ProofOfSender = true; else if (SBStrUtils.__Global.StringEquals(items[index], "ProofOfApproval")) message[0].CommitmentTypeIndication.ProofOfApproval = true; else if (SBStrUtils.__Global.StringEquals(items[index], "ProofOfCreation")) message[0].CommitmentTypeIndication.ProofOfCreation = true; else message[0].CommitmentTypeIndication.CustomIdentifiers.Add(SBStrUtils.__Global.StrToOID(items[index]));
                        index++;
                    } while (index != last);
                }
            }
            string signedAttributes = config.d;
            int signedAttributesLength;
            if ((object)signedAttributes != null) signedAttributesLength = signedAttributes.Length; else signedAttributesLength = 0;
            bool hasCustomAttributes;
            if (signedAttributesLength > 0) hasCustomAttributes = true; else
            {
                string unsignedAttributes = config.I;
                int unsignedAttributesLength;
                if ((object)unsignedAttributes != null) unsignedAttributesLength = unsignedAttributes.Length; else unsignedAttributesLength = 0;
                hasCustomAttributes = unsignedAttributesLength > 0;
            }
            // Custom attributes are parsed only when config.d or config.I holds text, and one Rc
            // parser is shared by both lists. Exceptions in this block are caught and dropped, so
            // signing continues without the attributes.
            if (hasCustomAttributes)
            {
                try
                {
                    Rc parser = new Rc(null, null);
                    try
                    {
                        self.AddCustomAttributes(parser, config.d, message[0].CustomSignedAttributes);
                        self.AddCustomAttributes(parser, config.I, message[0].CustomUnsignedAttributes);
                    }
                    finally
                    {
                        parser = FreeObject(parser);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Remote-sign callback. The sender is used as the handler only if it is the advanced
        /// handler, otherwise null is passed. The hash goes to RequestExternalSignature, whose
        /// bytes become signedData.
        /// </summary>
        protected void HandleRemoteSign(object sender, byte[] hash, ref byte[] signedData)
        {
            dUT self = this;
            SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler;
            if (sender is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) handler = sender as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler; else handler = null;
            signedData = self.RequestExternalSignature(handler, hash);
        }

        /// <summary>
        /// Called while a signature widget is being prepared. elf's CS receives the signature name,
        /// and lastSignatureWidget carries visible so the SignatureWidgetPrepare notification can
        /// change it. FirePreRenderWidget may then hide the widget or report changed settings.
        /// SetupSignatureWidget runs after those events so their changes are applied, and the
        /// settings are refreshed last.
        /// </summary>
        protected void HandlePrepareSignatureWidget(object sender, SBPDF.TElPDFSignature signature, ref bool visible)
        {
            dUT self = this;
            ((dUm)(object)elf).CS(signature.SignatureName);
            lastSignatureWidget = visible;
            if (eia != null) eia.FireNotification("SignatureWidgetPrepare", "");
            visible = lastSignatureWidget;
            bool settingsChanged = false;
            if (eia != null)
            {
                // The event receives the flags in bool arrays. visible becomes the inverse of the
                // returned hidden flag, and settingsChanged is read back the same way.
                bool[] settingsChangedRef = ap.Ca(settingsChanged);
                bool[] hiddenRef = ap.Ca(!visible);
                ((object)eia as dUH).FirePreRenderWidget(hiddenRef, settingsChangedRef);
                visible = !ap.CL(hiddenRef);
                settingsChanged = ap.CL(settingsChangedRef);
            }
            self.SetupSignatureWidget(signature);

            self.Y(0, eib + ".SignatureWidgetPrepare.PdfSignature", signature);
            if (settingsChanged) self.RefreshWidgetSettings();
        }
        /// <summary>
        /// Builds the external-signing request and returns the signed bytes. signParams is
        /// "InputIsHash=0" when the hash is computed externally and "InputIsHash=1" otherwise. For
        /// raw PKCS#1 it adds ";Scheme=PSS" with certificate data from dYz.kT, or ";Scheme=PKCS1".
        /// Example: no external hash, PKCS#1, no PSS gives "InputIsHash=1;Scheme=PKCS1". The reply
        /// arrives through T in a one-element array. Errors go to the default exception handler,
        /// which rethrows or lets ap.CK() be returned.
        /// </summary>
        protected byte [] RequestExternalSignature(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, byte [] hash)
        {
            try
            {
                string signParams = "";
                string hashAlgorithm = "";
                if (handler != null)
                {
                    hashAlgorithm = dYz.ka(handler.HashAlgorithm);
                    if (handler.RemoteSigningParams.ExternalHashCalculation) signParams = "InputIsHash=0"; else signParams = "InputIsHash=1";
                    if (handler.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1)
                        if (handler.UsePSS)
                        {
                            signParams += ";Scheme=PSS";
                            int certIndex;
                            // A CertificateIndex of zero or less selects the first certificate. An
                            // index beyond the storage size gives a null certificate.
                            if (handler.RemoteSigningParams.CertificateIndex > 0) certIndex = handler.RemoteSigningParams.CertificateIndex; else certIndex = 0;
                            SBX509.TElX509Certificate certificate;
                            if (certIndex >= 0 && handler.CertStorage != null && handler.CertStorage.Count > certIndex) certificate = handler.CertStorage[certIndex]; else certificate = null;
                            signParams += dYz.kT(certificate);
                        }
                        else signParams += ";Scheme=PKCS1";
                }
                string data;
                // For ela.DQ() values 3 and 4, dYz.j wraps the outgoing data and dYz.D unwraps the
                // reply. For other values the hash text from ap.u is sent as is, and qo.fT decodes
                // the reply directly.
                if (ela.DQ() != 3 && ela.DQ() != 4) data = ap.u(hash, 0, hash != null ? hash.Length : 0); else data = dYz.j(ela, "", hashAlgorithm, signParams, ap.u(hash, 0, hash != null ? hash.Length : 0));
                string[] signature = ap.Cf("");
                T("", hashAlgorithm, signParams, data, signature);
                if (ela.DQ() != 3 && ela.DQ() != 4) return qo.fT(ap.CC(signature)); else return qo.fT(dYz.D(ela, ap.CC(signature)));
            }
            catch (System.Exception ex)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) throw;
                return ap.CK();
            }
        }

        /// <summary>
        /// Runs before each timestamp request and ignores senders that are not ow. It fires
        /// BeforeTimestamp, then applies eks, the server in eko, and the request policy from ekq,
        /// which is empty when unset. When client.U() is true, ekk.HF() runs and the client's HTTP
        /// client is passed to k, l and fd.
        /// </summary>
        protected void PrepareTspClient(object sender)
        {
            dUT self = this;
            if (!(sender is ow)) return;
            ow client = sender as ow;
            if (eia != null) eia.FireNotification("BeforeTimestamp", "");
            client.k(eks);
            if (!ap.fb(eko)) client.e(eko);
            if (!ap.fb(ekq)) client.ReqPolicy = SBStrUtils.__Global.StrToOID(ekq); else client.ReqPolicy = SBUtils.__Global.EmptyArray();
            if (client.U())
            {
                ekk.HF();
                SBHTTPSClient.TElHTTPSClient httpClient = client.m();
                self.k(httpClient);
                self.l(httpClient);
                fd(httpClient);
            }
        }

        /// <summary>
        /// Resolves a font name to a loaded OpenType font and caches it by path. A "ttf:" prefix is
        /// removed first. If the path is not an existing file, an extensionless name is looked up
        /// in systemFonts, or else given a .ttf extension. A file still missing is then searched
        /// for in each fontPaths directory in order. The cache is checked after each step, and an
        /// empty or unresolved name goes to ap.LS with "Font not found".
        /// </summary>
        protected SBOpenTypeFont.TElOTFFileInfo LoadFont(string fontName)
        {
            SBOpenTypeFont.TElOTFFileInfo font = null;
            if (ap.fb(fontName)) ap.LS(1048578, string.Concat("Font not found: ", fontName));
            if (loadedFonts == null) loadedFonts = new SBStringList.TElStringList();
            string path = fontName;
            // Drops the four-character "ttf:" prefix and trims the remainder.
            if (SBStrUtils.__Global.StringStartsWith(path, "ttf:", true)) path = ap.fh(ap.fC(path, ap.CS() + 4));
            int index = loadedFonts.IndexOf(path);
            if (index >= 0)
            {
                font = loadedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
                return font;
            }
            if (!ap.CT(path))
            {
                string candidate = SBStrUtils.__Global.SBExtractFileExt(path);
                if (ap.fb(candidate))
                {
                    if (systemFonts == null)
                    {
                        systemFonts = new SBStringList.TElStringList();
                        dUL.Ar(systemFonts);
                    }
                    // Example: "Arial" with no entry in systemFonts becomes "Arial.ttf" for the
                    // directory search that follows.
                    candidate = systemFonts.Value(fontName);
                    if (!ap.fb(candidate)) path = candidate; else path = SBStrUtils.__Global.ReplaceExt(path, ".ttf");
                    index = loadedFonts.IndexOf(path);
                    if (index >= 0)
                    {
                        font = loadedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
                        return font;
                    }
                }
                if (!ap.CT(path))
                {
                    bool found = false;
                    if (fontPaths == null)
                    {
                        fontPaths = new SBStringList.TElStringList();
                        dUL.c(fontPaths);
                    }
                    int last = fontPaths.Count - 1;
                    int pathIndex = 0;
                    if (pathIndex <= last)
                    {
                        last++;
                        do
                        {
                            // Empty directory entries are skipped. The first directory that holds
                            // the file wins, and the joined path is made absolute.
                            if (ap.fb(fontPaths[pathIndex]))
                            {
                            }
                            else
                            {
                                candidate = System.IO.Path.GetFullPath(string.Concat(fontPaths[pathIndex], new string(EV.w(),1), path));
                                if (ap.CT(candidate))
                                {
                                    path = candidate;
                                    found = true;
                                    break;
                                }
                            }
                            pathIndex++;
                        } while (pathIndex != last);
                    }
                    if (!found) ap.LS(1048578, string.Concat("Font not found: ", fontName));
                    index = loadedFonts.IndexOf(path);
                    if (index >= 0)
                    {
                        font = loadedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
                        return font;
                    }
                }
            }
            font = new SBOpenTypeFont.TElOTFFileInfo();
            try
            {
                // If loading fails, the font object is released and the exception is rethrown, so
                // nothing is cached for that path.
                font.LoadFromFile(path, false);
            }
            catch (System.Exception)
            {
                font = FreeObject(font);
                throw;
            }
            loadedFonts.AddObject(path, font);
            return font;
        }

        /// <summary>
        /// The same fileName fills both Filename and UnicodeFilename, and ap.fy converts the two
        /// date strings.
        /// </summary>
        protected void SetAttachmentProperties(SBPDF.TElPDFFileAttachment attachment, string objectName, string fileName, string description, string subType, string creationDate, string modificationDate)
        {
            attachment.ObjectName = objectName;
            attachment.Filename = fileName;
            attachment.UnicodeFilename = fileName;
            attachment.Description = description;
            attachment.SubType = subType;
            attachment.CreationDate = ap.fy(creationDate);
            attachment.ModificationDate = ap.fy(modificationDate);
        }

        public dUB J()
        {
            return widgetSettings;
        }

        /// <summary>
        /// Reads emptyFieldIndex, and q sets it. SignDocument and SignInEditMode treat -1 as
        /// "append a new field".
        /// </summary>
        public int l()
        {
            return emptyFieldIndex;
        }

        public void q(int index)
        {
            emptyFieldIndex = index;
        }

        /// <summary>
        /// Maps the stored strategy to the public numbers 0 to 3; an unknown enum value reads as 0.
        /// </summary>
        public int D()
        {
            switch(sizeEstimationStrategy)
            {
                case SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesBasic:
                return 0;
                case SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart:
                return 1;
                case SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp:
                return 2;
                case SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize:
                return 3;
                default:
                return 0;
            }
        }

        /// <summary>
        /// Inverse of the getter. Numbers outside 0 to 3 go to ap.LS, and no assignment is made for
        /// them.
        /// </summary>
        public void D( [aH("PDFSignatureSizeEstimationStrategy")] int strategy)
        {
            switch(strategy)
            {
                case 0:
                sizeEstimationStrategy =
                SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesBasic; break;
                case 1:
                sizeEstimationStrategy =
                SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart; break;
                case 2:
                sizeEstimationStrategy =
                SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp;
                break;
                case 3:
                sizeEstimationStrategy =
                SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize; break;
                default:
                ap.LS(1048580, "Unsupported signature size estimation strategy");
                break;
            }
        }

        /// <summary>
        /// Reads a setting by name, with names compared through ap.LK. Several settings have
        /// aliases, such as three names for including revocation info, and FontX or FontSizeX for
        /// custom text. fS().fI formats the values as strings, and enum and mask settings go
        /// through dUL converters. Unknown names fall back to base.Lj.
        /// </summary>
        protected override string Lj(string name)
        {
            dUT self = this;

            int textIndex = 0;
            string textProperty = null;
            dUm config = (dUm)(object)elf;
            string result = default;
            if (!(!ap.LK(name, "IncludeKnownRevocationInfoToSignature") ? ap.LK(name, "IncludeKnownRevInfoToSignature") : true) ? ap.LK(name, "IncludeRevocationInfo") : true) result = fS().fI(includeRevocationInfo); else if (ap.LK(name, "DeepValidation")) result = fS().fI(deepValidation); else if (ap.LK(name, "AutoCollectRevocationInfo")) result = fS().fI(autoCollectRevocationInfo); else if (ap.LK(name, "IncludeRevocationInfoToAdbeAttribute")) result = fS().fI(includeRevInfoToAdbeAttribute); else if (ap.LK(name, "SignatureSizeEstimationStrategy")) result = fS().fI((long)self.D()); else if (ap.LK(name, "PredefinedSignatureSize")) result = fS().fI((long)predefinedSignatureSize); else if (ap.LK(name, "ExtraSpace")) result = fS().fI((long)extraSpace); else if (ap.LK(name, "IgnoreTimestampFailure")) result = fS().fI(ignoreTimestampFailure); else if (ap.LK(name, "EmptyFullFieldName")) result = fS().fI(emptyFieldName); else if (ap.LK(name, "Commitments")) result = fS().fI(commitments); else if (ap.LK(name, "CustomTextCount")) result = fS().fI((long)config.a.WidgetProps.CustomText.Count); else if (SBStrUtils.__Global.StringStartsWith(name, "CustomText", true))
            {
                // The ten-character "CustomText" prefix is removed. dVk.X then splits the rest
                // into an entry index and a property name, bounded by the current entry count. An
                // empty property name means Text.
                string suffix = SBStrUtils.__Global.StringRemove(name, 0, 10);
                dVk.X(suffix, config.a.WidgetProps.CustomText.Count, ref textIndex, ref textProperty);
                if (!ap.fb(textProperty) ? ap.LK(textProperty, "Text") : true) result = fS().fI(config.a.WidgetProps.CustomText[textIndex].Text); else if (!ap.LK(textProperty, "FontSizeX") ? ap.LK(textProperty, "FontX") : true) result = fS().fI(config.a.WidgetProps.CustomText[textIndex].FontSizeX); else if (!ap.LK(textProperty, "FontSizeY") ? ap.LK(textProperty, "FontY") : true) result = fS().fI(config.a.WidgetProps.CustomText[textIndex].FontSizeY); else if (ap.LK(textProperty, "X")) result = fS().fI(config.a.WidgetProps.CustomText[textIndex].X); else if (ap.LK(textProperty, "Y")) result = fS().fI(config.a.WidgetProps.CustomText[textIndex].Y); else if (!ap.LK(textProperty, "FontResourceName") ? ap.LK(textProperty, "ResourceName") : true) result = fS().fI(config.a.WidgetProps.CustomText[textIndex].FontResourceName); else if (!ap.LK(textProperty, "CustomData") ? ap.LK(textProperty, "Data") : true) result = fS().fI(config.a.WidgetProps.CustomText[textIndex].CustomData); else ap.LS(1048580, "Invalid property name");
            }
            else if (ap.LK(name, "TransparentColor")) result = fS().fI((long)transparentColor); else if (ap.LK(name, "TransparentColorX")) result = fS().fI((long)transparentColorX); else if (ap.LK(name, "TransparentColorY")) result = fS().fI((long)transparentColorY); else if (ap.LK(name, "TransparentColorDelta")) result = fS().fI((long)transparentColorDelta); else if (ap.LK(name, "TitleFontSize")) result = fS().fI(widgetSettings.J()); else if (ap.LK(name, "SectionTextFontSize")) result = fS().fI(widgetSettings.v()); else if (ap.LK(name, "SectionTitleFontSize")) result = fS().fI(widgetSettings.D()); else if (ap.LK(name, "DateFontSize")) result = fS().fI(widgetSettings.l()); else if (ap.LK(name, "BackgroundImageColorSpace")) result = fS().fI(dUL.D(widgetSettings.fnn.WidgetProps.Background.ColorSpaceType)); else if (ap.LK(name, "BackgroundImageBitsPerComponent")) result = fS().fI((long)widgetSettings.fnn.WidgetProps.Background.BitsPerComponent); else if (ap.LK(name, "BackgroundImageInterpolate")) result = fS().fI(widgetSettings.fnn.WidgetProps.Background.Interpolate); else if (ap.LK(name, "BackgroundMaskImageColorSpace")) result = fS().fI(dUL.D(widgetSettings.fnn.WidgetProps.Background.MaskImage.ColorSpaceType)); else if (ap.LK(name, "BackgroundMaskImageBitsPerComponent")) result = fS().fI((long)widgetSettings.fnn.WidgetProps.Background.MaskImage.BitsPerComponent); else if (ap.LK(name, "BackgroundMaskImageInterpolate")) result = fS().fI(widgetSettings.fnn.WidgetProps.Background.MaskImage.Interpolate); else if (ap.LK(name, "TextObjEncoding")) result = fS().fI((long)textObjEncoding); else if (ap.LK(name, "FontPaths"))
            {
                // Reading FontPaths fills in the default directories first, so the result shows
                // the list LoadFont would search.
                if (fontPaths == null)
                {
                    fontPaths = new SBStringList.TElStringList();
                    dUL.c(fontPaths);
                }
                result = fS().fI(fontPaths.Text);
            }
            else if (ap.LK(name, "CollectRevInfoForTimestamps")) result = fS().fI(collectRevInfoForTimestamps); else if (ap.LK(name, "AssemblyOptions")) result = fS().fI(dUL.A(assemblyOptions)); else if (ap.LK(name, "SignatureOptions")) result = fS().fI(dUL.l(signatureOptions)); else if (ap.LK(name, "PAdESOptions")) result = fS().fI(dUL.i(padesOptions)); else if (ap.LK(name, "ExtensionIdentifierMode")) result = fS().fI(dUL.o(extensionIdentifierMode)); else if (ap.LK(name, "UseLegacyVisualStyle")) result = fS().fI(useLegacyVisualStyle); else if (ap.LK(name, "AutoRotateSignature")) result = fS().fI(autoRotateSignature); else if (ap.LK(name, "BackgroundPosition")) result = fS().fI(widgetSettings.wM()); else if (ap.LK(name, "LastSignatureWidget")) result = fS().fI(lastSignatureWidget); else if (ap.LK(name, "UpdateKind")) result = fS().fI(updateKind); else if (ap.LK(name, "Locked")) result = fS().fI(widgetSettings.fw()); else if (ap.LK(name, "LockedContents")) result = fS().fI(widgetSettings.fi()); else if (ap.LK(name, "AddOutputIntents")) result = fS().fI(dUL.p(outputIntents)); else if (ap.LK(name, "NewCustomSignedAttributes")) result = fS().fI(config.d); else if (ap.LK(name, "NewCustomUnsignedAttributes")) result = fS().fI(config.I); else if (ap.LK(name, "AutoReverseRTLText")) result = fS().fI(config.a.WidgetProps.AutoReverseRTLText); else if (ap.LK(name, "AutoReshapeArabicSymbols")) result = fS().fI(config.a.WidgetProps.AutoReshapeArabicSymbols); else result = base.Lj(name);
            return result;
        }

        /// <summary>
        /// Writes a setting by name, using the same names and aliases as Lj; unknown names fall
        /// back to base.u. Some settings also adjust related fields so they stay consistent, as
        /// described below.
        /// </summary>
        protected override void u(string name, string value)
        {
            dUT self = this;

            int textIndex = 0;
            string textProperty = null;
            dUm config = (dUm)(object)elf;
            if (!(!ap.LK(name, "IncludeKnownRevocationInfoToSignature") ? ap.LK(name, "IncludeKnownRevInfoToSignature") : true) ? ap.LK(name, "IncludeRevocationInfo") : true) includeRevocationInfo = fS().c(value);
            else if (ap.LK(name, "DeepValidation")) deepValidation = fS().c(value); else if (ap.LK(name, "AutoCollectRevocationInfo")) autoCollectRevocationInfo = fS().c(value); else if (ap.LK(name, "IncludeRevocationInfoToAdbeAttribute")) includeRevInfoToAdbeAttribute = fS().c(value); else if (ap.LK(name, "SignatureSizeEstimationStrategy")) self.D(fS().H(value)); else if (ap.LK(name, "PredefinedSignatureSize")) predefinedSignatureSize = fS().H(value); else if (ap.LK(name, "ExtraSpace")) extraSpace = fS().H(value); else if (ap.LK(name, "IgnoreTimestampFailure")) ignoreTimestampFailure = fS().c(value); else if (ap.LK(name, "EmptyFullFieldName")) emptyFieldName = fS().w(value); else if (ap.LK(name, "Commitments")) commitments = fS().w(value); else if (ap.LK(name, "CustomTextCount"))
            {
                // Resizes the custom text list. A larger count appends blank entries at position
                // 1,1 with size 7; a smaller count deletes entries from the end. Example: going
                // from 2 to 5 adds three entries, and going from 5 to 2 deletes the last three.
                int count = fS().U(value, 0);
                while(true) { if (count <= config.a.WidgetProps.CustomText.Count) break;
                    config.a.WidgetProps.CustomText.Add("", 1d, 1d, 7d); }
                while(true) { if (count >= config.a.WidgetProps.CustomText.Count) break;
                    config.a.WidgetProps.CustomText.Delete(config.a.WidgetProps.CustomText.Count - 1); }
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "CustomText", true))
            {
                string suffix = SBStrUtils.__Global.StringRemove(name, 0, 10);
                dVk.X(suffix, config.a.WidgetProps.CustomText.Count, ref textIndex, ref textProperty);
                if (!ap.fb(textProperty) ? ap.LK(textProperty, "Text") : true) config.a.WidgetProps.CustomText[textIndex].Text = fS().w(value); else if (!ap.LK(textProperty, "FontSizeX") ? ap.LK(textProperty, "FontX") : true) config.a.WidgetProps.CustomText[textIndex].FontSizeX = fS().B(value, 0d); else if (!ap.LK(textProperty, "FontSizeY") ? ap.LK(textProperty, "FontY") : true) config.a.WidgetProps.CustomText[textIndex].FontSizeY = fS().B(value, 0d); else if (ap.LK(textProperty, "X")) config.a.WidgetProps.CustomText[textIndex].X = fS().B(value, 0d); else if (ap.LK(textProperty, "Y")) config.a.WidgetProps.CustomText[textIndex].Y = fS().B(value, 0d); else if (!ap.LK(textProperty, "FontResourceName") ? ap.LK(textProperty, "ResourceName") : true) config.a.WidgetProps.CustomText[textIndex].FontResourceName = fS().w(value); else if (!ap.LK(textProperty, "CustomData") ? ap.LK(textProperty, "Data") : true) config.a.WidgetProps.CustomText[textIndex].CustomData = fS().w(value); else ap.LS(1048580, "Invalid property name");
            }
            else if (ap.LK(name, "TransparentColor"))
            {
                // Setting any color other than -1 clears the pixel coordinates, so this path never
                // leaves a color and a pixel sample set together.
                transparentColor = fS().U(value, -1);
                if (transparentColor != -1)
                {
                    transparentColorX = -1;
                    transparentColorY = -1;
                }
            }
            else if (ap.LK(name, "TransparentColorX"))
            {
                // A non-negative X with no Y sets Y to 0, so the pair is complete; a negative X
                // clears both. Example: X=5 while Y is -1 gives (5, 0). TransparentColorY below
                // mirrors this logic.
                transparentColorX = fS().U(value, -1);
                if (transparentColorX > -1)
                {
                    if (transparentColorY == -1) transparentColorY = 0;
                }
                else
                {
                    transparentColorX = -1;
                    transparentColorY = -1;
                }
            }
            else if (ap.LK(name, "TransparentColorY"))
            {
                transparentColorY = fS().U(value, -1);
                if (transparentColorY > -1)
                {
                    if (transparentColorX == -1) transparentColorX = 0;
                }
                else
                {
                    transparentColorX = -1;
                    transparentColorY = -1;
                }
            }
            else if (ap.LK(name, "TransparentColorDelta"))
            {
                // Negative deltas are clamped to 0.
                transparentColorDelta = fS().U(value, 0);
                if (transparentColorDelta < 0) transparentColorDelta = 0;
            }
            else if (ap.LK(name, "TitleFontSize")) widgetSettings.CM(fS().w(value)); else if (ap.LK(name, "SectionTextFontSize")) widgetSettings.Cg(fS().w(value)); else if (ap.LK(name, "SectionTitleFontSize")) widgetSettings.Cb(fS().w(value)); else if (ap.LK(name, "DateFontSize")) widgetSettings.CV(fS().w(value)); else if (ap.LK(name, "BackgroundImageColorSpace")) widgetSettings.fnn.WidgetProps.Background.ColorSpaceType = dUL.q(fS().w(value)); else if (ap.LK(name, "BackgroundImageBitsPerComponent")) widgetSettings.fnn.WidgetProps.Background.BitsPerComponent = fS().H(value); else if (ap.LK(name, "BackgroundImageInterpolate")) widgetSettings.fnn.WidgetProps.Background.Interpolate = fS().c(value); else if (ap.LK(name, "BackgroundMaskImageColorSpace")) widgetSettings.fnn.WidgetProps.Background.MaskImage.ColorSpaceType = dUL.q(fS().w(value)); else if (ap.LK(name, "BackgroundMaskImageBitsPerComponent")) widgetSettings.fnn.WidgetProps.Background.MaskImage.BitsPerComponent = fS().H(value); else if (ap.LK(name, "BackgroundMaskImageInterpolate")) widgetSettings.fnn.WidgetProps.Background.MaskImage.Interpolate = fS().c(value); else if (ap.LK(name, "TextObjEncoding")) textObjEncoding = fS().H(value); else if (ap.LK(name, "FontPaths"))
            {
                // Unlike reading, writing does not load the defaults first, so the given text
                // replaces the directory list completely.
                if (fontPaths == null) fontPaths = new SBStringList.TElStringList();
                fontPaths.Text = fS().w(value);
            }
            else if (ap.LK(name, "CollectRevInfoForTimestamps")) collectRevInfoForTimestamps = fS().c(value); else if (ap.LK(name, "AssemblyOptions")) assemblyOptions = dUL.r(fS().w(value)); else if (ap.LK(name, "SignatureOptions")) signatureOptions = dUL.e(fS().w(value)); else if (ap.LK(name, "PAdESOptions")) padesOptions = dUL.F(fS().w(value)); else if (ap.LK(name, "ExtensionIdentifierMode")) extensionIdentifierMode = dUL.v(fS().w(value)); else if (ap.LK(name, "UseLegacyVisualStyle")) useLegacyVisualStyle = fS().c(value); else if (ap.LK(name, "AutoRotateSignature")) autoRotateSignature = fS().c(value); else if (ap.LK(name, "BackgroundPosition")) widgetSettings.CS(fS().w(value)); else if (ap.LK(name, "LastSignatureWidget")) lastSignatureWidget = fS().c(value); else if (ap.LK(name, "UpdateKind")) updateKind = fS().w(value); else if (ap.LK(name, "Locked")) widgetSettings.dP(fS().c(value)); else if (ap.LK(name, "LockedContents")) widgetSettings.dN(fS().c(value)); else if (ap.LK(name, "AddOutputIntents")) outputIntents = dUL.H(fS().w(value)); else if (ap.LK(name, "NewCustomSignedAttributes")) config.d = fS().w(value); else if (ap.LK(name, "NewCustomUnsignedAttributes")) config.I = fS().w(value); else if (ap.LK(name, "AutoReverseRTLText")) config.a.WidgetProps.AutoReverseRTLText = fS().c(value); else if (ap.LK(name, "AutoReshapeArabicSymbols")) config.a.WidgetProps.AutoReshapeArabicSymbols = fS().c(value); else base.u(name, value);
        }

        /// <summary>
        /// Runs named operations with parameters: text width, glyph availability, system font names
        /// and image addition. Any other name goes to base.Lf.
        /// </summary>
        protected override string Lf(string name, Eq parameters)
        {
            dUT self = this;
            if (ap.LK(name, "GetTextWidth")) return self.GetTextWidth(parameters); else if (ap.LK(name, "IsAllGlyphsAvailable")) return fS().fI(self.AreAllGlyphsAvailable(parameters)); else if (ap.LK(name, "GetSystemFontNames")) return fS().fI(self.GetSystemFontNames()); else if (ap.LK(name, "AddImage")) return fS().fI((long)self.AddImage(parameters)); else return base.Lf(name, parameters);
        }

        /// <summary>
        /// External-sign relay: fires FireExternalSign on the owner when eia is set. With no owner,
        /// signedData is left as given.
        /// </summary>
        protected override void T(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
        {
            if (eia != null) ((object)eia as dUH).FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
        }

        /// <summary>
        /// Timestamp relay following the same pattern; the owner may fill response and set handled.
        /// </summary>
        protected override void g(string hashAlgorithm, string hash, string[] response, bool[] handled)
        {
            if (eia != null) ((object)eia as dUH).FireTimestampRequest(hashAlgorithm, hash, response, handled);
        }

        /// <summary>
        /// Releases every cached font, detaching each one from the list before releasing it, and
        /// then releases the list itself.
        /// </summary>
        protected void FreeLoadedFonts()
        {
            if (loadedFonts != null)
            {
                int last = loadedFonts.Count - 1;
                int index = 0;
                if (index <= last)
                {
                    last++;
                    do
                    {
                        SBOpenTypeFont.TElOTFFileInfo font = loadedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
                        loadedFonts.set_Objects(index, null);
                        font = FreeObject(font);
                        index++;
                    } while (index != last);
                }
                loadedFonts = FreeObject(loadedFonts);
            }
        }

        /// <summary>
        /// After the base reset, re-applies this class's own defaults.
        /// </summary>
        protected override void fj()
        {
            dUT self = this;
            base.fj();
            self.InitializeDefaults();
        }

        /// <summary>
        /// Returns elf viewed as dUm; Tg returns the same object.
        /// </summary>
        public dUm o()
        {
            return (dUm)(object)elf;
        }

        /// <summary>
        /// Stores the owner in eia when it is a dUH, so notifications and events can reach it. eib
        /// "PDFSigner" becomes the prefix of every hook name. The helper fields start null, so
        /// InitializeDefaults has nothing to release on its first run.
        /// </summary>
        public dUT(object owner, object context)
            : base(owner, context)
        {
            dUT self = this;
            if (owner is dUH) eia = (dUH)owner;
            eib = "PDFSigner";
            widgetSettings = null;
            tspClient = null;
            loadedFonts = null;
            fontPaths = null;
            systemFonts = null;
            editSecurityHandler = null;
            self.InitializeDefaults();
        }

        /// <summary>
        /// Releases the owned helpers before the base teardown; the edit handler is released only
        /// if one exists.
        /// </summary>
        public override void fy()
        {
            dUT self = this;
            tspClient = FreeObject(tspClient);
            widgetSettings = FreeObject(widgetSettings);
            self.FreeLoadedFonts();
            systemFonts = FreeObject(systemFonts);
            fontPaths = FreeObject(fontPaths);
            if (editSecurityHandler != null) editSecurityHandler = FreeObject(editSecurityHandler);
            base.fy();
        }

        /// <summary>
        /// Sign: in edit mode (fod, set by i) the signature is added to the open document;
        /// otherwise a full open, sign and save cycle runs.
        /// </summary>
        [  ag("Sign")]
        public void q()
        {
            dUT self = this;
            if (fod) self.SignInEditMode(false); else self.SignDocument(false, false);
        }

        /// <summary>
        /// SignExternal: same split as Sign, with the key operation routed through
        /// HandleRemoteSign.
        /// </summary>
        [  ag("SignExternal")]
        public void r()
        {
            dUT self = this;
            if (fod) self.SignInEditMode(true); else self.SignDocument(true, false);
        }

        /// <summary>
        /// SignAsyncBegin: prepares the signature and returns the serialised async state. Edit mode
        /// is not consulted here.
        /// </summary>
        [   ag("SignAsyncBegin") ]
        public string v()
        {
            dUT self = this;
            return self.SignDocument(false, true);
        }

        /// <summary>
        /// SignAsyncEnd: completes an async signature from the service reply. The input stream is
        /// rebuilt as in OpenDocument. ddY.Q parses the reply using ela.Ds(), reading it as JSON
        /// when ela.DQ() is 4. A fresh document and handler complete the operation, with the same
        /// timestamp server rules as SignDocument. c receives true only if CompleteAsyncOperation
        /// returned, and the document, handler and state are always released.
        /// </summary>
        [  ag("SignAsyncEnd")]
        public void H(string asyncReply)
        {
            dUT self = this;
            eih = ap.CK();
            fnx = dUL.D(eic, eid, eie, eii, fog);
            fny = true;
            SBDC.TElDCAsyncState asyncState = ddY.Q(asyncReply, ela.Ds(), ela.DQ() == 4);
            fnw = new SBPDF.TElPDFDocument();
            SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
            bool completed = false;
            try
            {
                if (!ap.fb(eko))
                    if (!(!SBStrUtils.__Global.StringStartsWith(eko, "http://", true) ? SBStrUtils.__Global.StringStartsWith(eko, "https://", true) : true) ? SBStrUtils.__Global.StringStartsWith(eko, "virtual://", true) : true)
                    {
                        tspClient.u(eko, ekp, self.Tg().kx(), 0);
                        handler.TSPClient = tspClient;
                    }
                    else ap.LS(1048584, "Unsupported timestamp type");
                else handler.TSPClient = null;

                self.Y(0, eib + ".BeforeCompleteAsync.SecurityHandler", handler);
                self.Y(0, eib + ".BeforeCompleteAsync.PDFDocument", fnw);
                fnw.CompleteAsyncOperation(fnx, asyncState, handler);
                completed = true;
            }
            catch (System.Exception ex)
            {
                EV.l(ex, "Failed to sign the file");
            }
            finally
            {
                handler = FreeObject(handler);
                asyncState = FreeObject(asyncState);
                fnw = FreeObject(fnw);
                self.c(completed);
                dUL.AM(fog);
            }
        }

        /// <summary>
        /// Update: upgrades an existing signature, which must use the advanced handler. With
        /// updateKind "TimestampOnly", only a signature timestamp is added, and only if none exists
        /// yet. Otherwise Update adds validation data, followed by a document timestamp when eko is
        /// set. The document is saved only if every step up to the final hooks succeeded.
        /// </summary>
        [  ag("Update")]
        public void p(string signatureId)
        {
            dUT self = this;
            bool saved = false;
            eih = ap.CK();
            SBPAdES.TElPDFAdvancedPublicKeySecurityHandler timestampHandler = null;
            try
            {
                self.OpenDocument();

                try
                {
                    self.w();
                    ((dUF) self).F();
                    self.t();
                    self.n();
                    int signatureIndex;
                    // An empty signatureId selects the last signature; for example, with three
                    // signatures index 2 is updated. A given ID is looked up through elc.k, and
                    // qo.Cy is called when it is not found.
                    if (ap.fb(signatureId)) signatureIndex = fnw.SignatureCount - 1; else
                    {
                        signatureIndex = elc.k(qo.fO(signatureId));
                        if (signatureIndex < 0) qo.Cy();
                    }
                    if (fnw.SignatureCount <= signatureIndex || signatureIndex < 0) ap.LS(1048577, "Index out of bounds");
                    SBPDF.TElPDFSignature signature = fnw.get_Signatures(signatureIndex);
                    dUm config = (dUm)(object)elf;
                    if (!((object)signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)) ap.LS(26214409, "Cannot update this type of signature");
                    SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = (object)signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
                    self.SetupSecurityHandler(handler, false);
                    handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
                    handler.IgnoreChainValidationErrors = ejl;
                    handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
                    if (includeRevocationInfo) self.FillRevocationInfo(handler.CustomRevocationInfo);
                    if (SBStrUtils.__Global.StringEquals(updateKind, "TimestampOnly", true))
                    {
                        string tsaUrl = eko;
                        if (ap.fb(tsaUrl)) ap.LS(26214411, "No timestamp server specified");
                        if (((object)signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).TimestampCount > 0) ap.LS(26214409, "Cannot update this type of signature");
                        if (!(!SBStrUtils.__Global.StringStartsWith(tsaUrl, "http://", true) ? SBStrUtils.__Global.StringStartsWith(tsaUrl, "https://", true) : true) ? SBStrUtils.__Global.StringStartsWith(tsaUrl, "virtual://", true) : true)
                        {
                            tspClient.u(tsaUrl, ekp, "", 28932);
                            handler.TSPClient = tspClient;
                        }
                        else ap.LS(1048584, "Unsupported timestamp type");
                        fnw.AssemblyOptions = assemblyOptions;
                        handler.PAdESOptions = padesOptions;
                        handler.ExtensionIdentifierMode = extensionIdentifierMode;
                        signature.Options = signatureOptions;
                        signature.UseHexEncoding = textObjEncoding == 2;
                        if (!string.IsNullOrEmpty(config.dF())) handler.CustomName = config.dF(); else handler.CustomName = "Adobe.PPKLite";
                        handler.OfflineMode = ejj;
                        handler.HashAlgorithm = dYz.kY(elf.kx());
                        handler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbeAttribute;
                        handler.DeepValidation = deepValidation;
                        handler.ForceCompleteChainValidation = ejk;
                        handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
                        handler.PredefinedSignatureSize = predefinedSignatureSize;
                        handler.IgnoreTimestampFailure = ignoreTimestampFailure;
                        try
                        {

                            self.Y(0, string.Concat(eib, ".BeforeUpdate.PdfSignature"), signature);
                            self.Y(0, string.Concat(eib, ".BeforeUpdate.SecurityHandler"), handler);
                            signature.Timestamp();
                        }
                        catch (System.Exception ex)
                        {
                            EV.jS(ex);
                        }
                    }
                    else
                    {
                        // ValidationMoment is computed only when the legacy AdES validation flag
                        // is off; otherwise the handler keeps its own value.
                        if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
                        {
                        }
                        else
                        {
                            // The validation time starts from ekb. The first later signature with
                            // L 0, elq 0 and a non-empty elw supplies its elw if ekb is empty or
                            // later than that elw. Example: with ekb empty and the next such
                            // signature's elw equal to T, the result is T.
                            System.DateTime validationMoment = ekb;
                            int nextIndex = signatureIndex + 1;
                            while(true) { if (nextIndex >= fnw.SignatureCount) break;
                                dUm nextSignature = ((dUj)(object)elc).v(nextIndex);
                                if (((qp)nextSignature).L == 0 && nextSignature.elq == 0 && !SBDateUtils.__Global.IsEmptyDateTime(nextSignature.elw))
                                {
                                    if (SBDateUtils.__Global.IsEmptyDateTime(validationMoment) || SBDateUtils.__Global.DateTimeAfter(validationMoment, nextSignature.elw)) validationMoment = nextSignature.elw;
                                    break;
                                }
                                nextIndex++; }
                            handler.ValidationMoment = validationMoment;
                        }
                        try
                        {
                            self.Y(0, string.Concat(eib, ".BeforeUpdate.PdfSignature"), signature);
                            self.Y(0, string.Concat(eib, ".BeforeUpdate.SecurityHandler"), handler);
                            signature.Update();
                        }
                        catch (System.Exception ex)
                        {
                            EV.jS(ex);
                        }
                        // The document timestamp after the update is optional and needs eko. The
                        // new handler is kept in timestampHandler so it can be released after the
                        // document is saved.
                        string tsaUrl = eko;
                        if (!ap.fb(tsaUrl))
                        {
                            timestampHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
                            self.AddDocumentTimestamp(tsaUrl, timestampHandler, false);
                        }
                    }
                    self.Y(0, string.Concat(eib, ".BeforeSaveDocument.PdfSignature"), signature);
                    self.Y(0, string.Concat(eib, ".BeforeSaveDocument.SecurityHandler"), handler);
                    self.Y(0, string.Concat(eib, ".BeforeSaveDocument.PDFDocument"), fnw);
                    saved = true;
                }
                finally
                {
                    self.CloseDocument(saved, false);
                }
            }
            finally
            {
                // Released only after CloseDocument has saved the timestamp signature that uses
                // it.
                timestampHandler = FreeObject(timestampHandler);
            }
        }

        /// <summary>
        /// ExtractAsyncData: parses the reply the same way as H. It returns, as UTF-8 text, the
        /// additional data that a temporary handler extracts from the async state. No document is
        /// opened.
        /// </summary>
        [  ag("ExtractAsyncData")]
        public string c(string asyncReply)
        {
            dUT self = this;
            SBDC.TElDCAsyncState asyncState = ddY.Q(asyncReply, ela.Ds(), ela.DQ() == 4);
            try
            {
                self.Y(0, eib + ".BeforeExtractAsyncData.AsyncState", asyncState);
                SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
                byte [] data;
                try
                {
                    self.Y(0, eib + ".BeforeExtractAsyncData.Handler", handler);
                    data = SBPDF.TElPDFDocument.ExtractAdditionalDataFromAsyncState(handler, asyncState);
                }
                finally
                {
                    handler = FreeObject(handler);
                }
                return SBStrUtils.__Global.UTF8ToStr(data);
            }
            finally
            {
                asyncState = FreeObject(asyncState);
            }
        }

        /// <summary>
        /// AddWidgetCustomData: appends a custom text entry whose CustomData is the given text plus
        /// CRLF, and returns its index.
        /// </summary>
        [  ag("AddWidgetCustomData")]
        public int Ar(string customData)
        {
            int index = widgetSettings.fnn.WidgetProps.CustomText.Add();
            widgetSettings.fnn.WidgetProps.CustomText[index].CustomData = customData + "\r\n";
            return index;
        }
        /// <summary>
        /// AddWidgetText: a fontSize containing a space is split into horizontal and vertical
        /// sizes, so "10 12" gives X 10 and Y 12. Otherwise the single number is passed to the
        /// overload that takes one size.
        /// </summary>
        [   ag("AddWidgetText") ]
        public int Y(string text, int x, int y, string fontSize)
        {
            int spacePos = ap.ff(fontSize, " ");
            if (!(spacePos < ap.CS()))
            {
                double fontSizeX = ap.CN(ap.fh(ap.S(fontSize, ap.CS(), spacePos - ap.CS())));
                double fontSizeY = ap.CN(ap.fh(ap.fC(fontSize, spacePos + 1)));
                return widgetSettings.fnn.WidgetProps.CustomText.Add(text, (double)x, (double)y, fontSizeX, fontSizeY);
            }
            else return widgetSettings.fnn.WidgetProps.CustomText.Add(text, (double)x, (double)y, ap.CN(fontSize));
        }
        /// <summary>
        /// AddWidgetTextEx: settings starting with '{' are parsed as a JSON object; otherwise they
        /// are key=value pairs split by ';'. The keys are fontsize (one or two numbers), fontsizex,
        /// fontsizey, x, y, and fontname or font; any other key is invalid. Defaults are position
        /// 0,0 and size 10 by 10. Example: "x=20;y=40;fontsize=8 9". A non-standard font name goes
        /// through LoadFont. Errors other than ao are reported as "Invalid value".
        /// </summary>
        [   ag("AddWidgetTextEx") ]
        public int s(string text, string settings)
        {
            dUT self = this;
            string value = ap.fh(settings);
            if (ap.fb(value)) ap.LS(1048577, "Invalid value");
            double x, y, fontSizeX, fontSizeY;
            string fontName;
            int index = 0;
            try
            {
                x = 0d;
                y = 0d;
                fontSizeX = 10d;
                fontSizeY = 10d;
                fontName = "";
                if (value[ap.CS()] == '{')
                {
                    SBJSON.TElJsonObject json = SBJWCrypto.__Global.GetJSONObject(SBJSON.TElJsonEntity.Read(value), true);
                    try
                    {
                        int last = json.Count - 1;
                        int itemIndex = 0;
                        if (itemIndex <= last)
                        {
                            last++;
                            do
                            {
                                string key = json.NameAtIndex(itemIndex);
                                SBJSON.TElJsonEntity entity = json.ValueAtIndex(itemIndex);
                                // JSON values must be scalars; a nested object or array is
                                // rejected.
                                if (!((object)entity is SBJSON.TElJsonValue)) ap.LS(1048577, "Invalid value");
                                value = ap.fh(((object)entity as SBJSON.TElJsonValue).AsString);
                                if (ap.LK(key, "fontsize"))
                                {
                                    int spacePos = ap.ff(value, " ");
                                    if (!(spacePos < ap.CS()))
                                    {
                                        fontSizeX = ap.CN(ap.fh(ap.S(value, ap.CS(), spacePos - ap.CS())));
                                        fontSizeY = ap.CN(ap.fh(ap.fC(value, spacePos + 1)));
                                    }
                                    else
                                    {
                                        fontSizeX = ap.CN(value);
                                        fontSizeY = fontSizeX;
                                    }
                                }
                                else if (ap.LK(key, "fontsizex")) fontSizeX = ap.CN(value); else if (ap.LK(key, "fontsizey")) fontSizeY = ap.CN(value); else if (ap.LK(key, "x")) x = ap.CN(value); else if (ap.LK(key, "y")) y = ap.CN(value); else if (!ap.LK(key, "fontname") ? ap.LK(key, "font") : true) fontName = value; else ap.LS(1048577, "Invalid value");
                                itemIndex++;
                            } while (itemIndex != last);
                        }
                    }
                    finally
                    {
                        json = FreeObject(json);
                    }
                }
                else
                {
                    string[] pairs = ap.h(value, ';', true);
                    int pairCount;
                    if (pairs != null) pairCount = pairs.Length; else pairCount = 0;
                    int last = pairCount - 1;
                    int itemIndex = 0;
                    if (itemIndex <= last)
                    {
                        last++;
                        do
                        {
                            int separatorPos = ap.ff(pairs[itemIndex], "=");
                            // A pair without '=' is invalid; both key and value are trimmed.
                            if (separatorPos < ap.CS()) ap.LS(1048577, "Invalid value");
                            string key = ap.fh(ap.S(pairs[itemIndex], ap.CS(), separatorPos - ap.CS()));
                            value = ap.fh(ap.fC(pairs[itemIndex], separatorPos + 1));
                            if (ap.LK(key, "fontsize"))
                            {
                                separatorPos = ap.ff(value, " ");
                                if (!(separatorPos < ap.CS()))
                                {
                                    fontSizeX = ap.CN(ap.fh(ap.S(value, ap.CS(), separatorPos - ap.CS())));
                                    fontSizeY = ap.CN(ap.fh(ap.fC(value, separatorPos + 1)));
                                }
                                else
                                {
                                    fontSizeX = ap.CN(value);
                                    fontSizeY = fontSizeX;
                                }
                            }
                            else if (ap.LK(key, "fontsizex")) fontSizeX = ap.CN(value); else if (ap.LK(key, "fontsizey")) fontSizeY = ap.CN(value); else if (ap.LK(key, "x")) x = ap.CN(value); else if (ap.LK(key, "y")) y = ap.CN(value); else if (!ap.LK(key, "fontname") ? ap.LK(key, "font") : true) fontName = value; else ap.LS(1048577, "Invalid value");
                            itemIndex++;
                        } while (itemIndex != last);
                    }
                }
                index = widgetSettings.fnn.WidgetProps.CustomText.Add(text, x, y, fontSizeX, fontSizeY);
                if (!ap.fb(fontName))
                {
                    SBPDF.TElPDFSignatureWidgetText widgetText = widgetSettings.fnn.WidgetProps.CustomText[index];
                    widgetText.StandardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
                    if (widgetText.StandardFont == SBPDF.TSBPDFStandardType1Font.psfUnknown) widgetText.TrueTypeFont = self.LoadFont(fontName);
                }
            }
            catch (ao)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                EV.R(ex, 1048577, "Invalid value");
            }
            return index;
        }
        /// <summary>
        /// AttachBytes: needs an open document. The bytes become a new attachment, with null
        /// treated as zero length. After the properties are set and p runs, foc marks the document
        /// as changed so AA saves it.
        /// </summary>
        [  ag("AttachBytes")]

        public void y(byte [] data, string objectName, string fileName, string description, string subType, string creationDate, string modificationDate)
        {
            dUT self = this;
            if (fnw == null) ap.LS(1048579, "The document is not opened");
            int attachmentIndex = fnw.AddAttachedFile();
            SBPDF.TElPDFFileAttachment attachment = fnw.get_AttachedFiles(attachmentIndex);
            int dataLength;
            if (data != null) dataLength = data.Length; else dataLength = 0;
            attachment.InitBytes(data, 0, dataLength);
            self.SetAttachmentProperties(fnw.get_AttachedFiles(attachmentIndex), objectName, fileName, description, subType, creationDate, modificationDate);
            self.p(fnw.get_AttachedFiles(attachmentIndex));
            foc = true;
        }

        /// <summary>
        /// AttachFile: works like AttachBytes but reads from a stream that EV.D opens on path. That
        /// stream is released once the attachment is initialised.
        /// </summary>
        [  ag("AttachFile")]
        public void j(string path, string objectName, string fileName, string description, string subType, string creationDate, string modificationDate)
        {
            dUT self = this;
            if (fnw == null) ap.LS(1048579, "The document is not opened");
            System.IO.Stream stream = EV.D(path);
            try
            {
                int attachmentIndex = fnw.AddAttachedFile();
                fnw.get_AttachedFiles(attachmentIndex).Init(stream);
                self.SetAttachmentProperties(fnw.get_AttachedFiles(attachmentIndex), objectName, fileName, description, subType, creationDate, modificationDate);
                self.p(fnw.get_AttachedFiles(attachmentIndex));
            }
            finally
            {
                stream = FreeObject(stream);
            }
            foc = true;
        }

        /// <summary>
        /// AttachStream: uses the caller's stream as it is and does not release it here.
        /// </summary>
        [  ag("AttachStream")]
        public void o(System.IO.Stream stream, string objectName, string fileName, string description, string subType, string creationDate, string modificationDate)
        {
            dUT self = this;
            if (fnw == null) ap.LS(1048579, "The document is not opened");
            int attachmentIndex = fnw.AddAttachedFile();
            fnw.get_AttachedFiles(attachmentIndex).Init(stream);
            self.SetAttachmentProperties(fnw.get_AttachedFiles(attachmentIndex), objectName, fileName, description, subType, creationDate, modificationDate);
            self.p(fnw.get_AttachedFiles(attachmentIndex));
            foc = true;
        }

        /// <summary>
        /// Open: enters edit mode. fod is set only after the document opens and w, F, t, n (and z)
        /// succeed. If any step fails, the finally block closes the document unsaved and calls q.
        /// Calling Open while already in edit mode goes to ap.LS.
        /// </summary>
        [  ag("Open")]
        public void i()
        {
            dUT self = this;
            if (fod) ap.LS(1048579, "The component is already in edit mode");
            try
            {
                eih = ap.CK();
                self.OpenDocument();
                try
                {
                    self.w();
                    ((dUF) self).F();
                    self.t();
                    self.n();
                    if (ekv && elc.get_Count() > 0) self.z();
                    fod = true;
                }
                finally
                {
                    if (!fod && fnw != null)
                    {
                        try
                        {
                            self.CloseDocument(false, false);
                        }
                        finally
                        {
                            ((qV) self).q();
                        }
                    }
                }
            }
            catch (ao)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                EV.l(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Close: ends edit mode, saving when save is true. The edit handler is released after the
        /// document is closed. fod is cleared and q is called even if closing fails, so a new Open
        /// can follow.
        /// </summary>
        [  ag("Close")]
        public void AA(bool save)
        {
            dUT self = this;
            if (fnw == null) ap.LS(1048579, "The document is not opened");
            if (!fod) ap.LS(1048579, "The component is not in edit mode");
            try
            {
                eih = ap.CK();
                try
                {
                    try
                    {
                        self.CloseDocument(save, false);
                    }
                    finally
                    {
                        if (editSecurityHandler != null) editSecurityHandler = FreeObject(editSecurityHandler);
                    }
                }
                finally
                {
                    fod = false;
                    ((qV) self).q();
                }
            }
            catch (ao)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                EV.l(ex, "Operation failed");
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public dUm Tg()
        {
            dUT self = this;
            return self.o();
        }
        /// <summary>
        /// Returns the shared vX instance created in vX's static constructor.
        /// </summary>
        public override aS.XY fS() => dUT.vX.r;
        /// <summary>
        /// Makes sure the catalog's OutputIntents array holds an intent of the given subtype.
        /// Existing dictionaries of Type OutputIntent are scanned, and if one already has that S
        /// value nothing is added. Otherwise a new intent is created. It reuses the
        /// DestOutputProfile reference of the last output intent seen when that reference resolves
        /// to an object, and builds a new compressed profile stream otherwise. Example: adding
        /// GTS_PDFX after GTS_PDFA1 shares the profile already referenced.
        /// </summary>
        private void AddOutputIntent(string outputIntentType, SBPDF.TElPDFDocument document)
        {
            SBPDFCore.TElPDFArray intents = SBPDFCore.__Global.GetArrayObjectFromDictionary(document.DocumentCatalog, "OutputIntents", false);
            if (intents == null)
            {
                intents = new SBPDFCore.TElPDFArray(document.PDFFile);
                intents.Render = true;
                document.DocumentCatalog.SetItemByName("OutputIntents", intents);
            }
            SBPDFCore.TElPDFObject profile = null;
            bool found = false;
            // The array count is a long and is narrowed to int for the loop.
            int last = (int)(intents.Count - 1L);

            int index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    if (intents[index] is SBPDFCore.TElPDFDictionary)
                    {
                        SBPDFCore.TElPDFDictionary intent = intents[index] as SBPDFCore.TElPDFDictionary;
                        if (SBPDFCore.__Global.GetNameObjectFromDictionary(intent, "Type", "", false) == "OutputIntent")
                        {
                            // profile is updated for every OutputIntent dictionary visited, so the
                            // one reused is the last seen before the match or the end of the
                            // array.
                            profile = intent.GetItemByName("DestOutputProfile");
                            if (SBPDFCore.__Global.GetNameObjectFromDictionary(intent, "S", "", false) == outputIntentType)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    index++;
                } while (index != last);
            }
            if (!found)
            {
                SBPDFCore.TElPDFDictionary intent = new SBPDFCore.TElPDFDictionary(document.PDFFile);
                intent.Render = true;
                intents.Add(intent);
                int objNumber, genNumber;
                if (profile is SBPDFCore.TElPDFRef && ((SBPDFCore.TElPDFRef)profile).Obj != null)
                {
                    objNumber = ((SBPDFCore.TElPDFRef)profile).ObjNumber;
                    genNumber = ((SBPDFCore.TElPDFRef)profile).GenNumber;
                }
                else
                {
                    // The new stream gets N set to 3, its data from the fixed Base64 text, and
                    // compression. It becomes a fresh indirect object whose numbers are written
                    // into objNumber and genNumber.
                    SBPDFCore.TElPDFStream profileStream = SBPDFCore.__Global.CreateStream(document.PDFFile);
                    SBPDFCore.__Global.AddIntObjectToDictionary(profileStream.Dict, "N", 3);
                    profileStream.Stream = SBEncoding.__Global.Base64DecodeArray("AAAMSExpbm8CEAAAbW50clJHQiBYWVogB84AAgAJAAYAMQAAYWNzcE1TRlQAAAAASUVDIHNSR0IAAAAAAAAAAAAAAAAAAPbWAAEAAAAA0y1IUCAgAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAARY3BydAAAAVAAAAAzZGVzYwAAAYQAAABsd3RwdAAAAfAAAAAUYmtwdAAAAgQAAAAUclhZWgAAAhgAAAAUZ1hZWgAAAiwAAAAUYlhZWgAAAkAAAAAUZG1uZAAAAlQAAABwZG1kZAAAAsQAAACIdnVlZAAAA0wAAACGdmlldwAAA9QAAAAkbHVtaQAAA/gAAAAUbWVhcwAABAwAAAAkdGVjaAAABDAAAAAMclRSQwAABDwAAAgMZ1RSQwAABDwAAAgMYlRSQwAABDwAAAgMdGV4dAAAAABDb3B5cmlnaHQgKGMpIDE5OTggSGV3bGV0dC1QYWNrYXJkIENvbXBhbnkAAGRlc2MAAAAAAAAAEnNSR0IgSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAASc1JHQiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAFhZWiAAAAAAAADzUQABAAAAARbMWFlaIAAAAAAAAAAAAAAAAAAAAABYWVogAAAAAAAAb6IAADj1AAADkFhZWiAAAAAAAABimQAAt4UAABjaWFlaIAAAAAAAACSgAAAPhAAAts9kZXNjAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAZGVzYwAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAAAAAAAAAAAAAAAGRlc2MAAAAAAAAALFJlZmVyZW5jZSBWaWV3aW5nIENvbmRpdGlvbiBpbiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAACxSZWZlcmVuY2UgVmlld2luZyBDb25kaXRpb24gaW4gSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAB2aWV3AAAAAAATpP4AFF8uABDPFAAD7cwABBMLAANcngAAAAFYWVogAAAAAABMCVYAUAAAAFcf521lYXMAAAAAAAAAAQAAAAAAAAAAAAAAAAAAAAAAAAKPAAAAAnNpZyAAAAAAQ1JUIGN1cnYAAAAAAAAEAAAAAAUACgAPABQAGQAeACMAKAAtADIANwA7AEAARQBKAE8AVABZAF4AYwBoAG0AcgB3AHwAgQCGAIsAkACVAJoAnwCkAKkArgCyALcAvADBAMYAywDQANUA2wDgAOUA6wDwAPYA+wEBAQcBDQETARkBHwElASsBMgE4AT4BRQFMAVIBWQFgAWcBbgF1AXwBgwGLAZIBmgGhAakBsQG5AcEByQHRAdkB4QHpAfIB+gIDAgwCFAIdAiYCLwI4AkECSwJUAl0CZwJxAnoChAKOApgCogKsArYCwQLLAtUC4ALrAvUDAAMLAxYDIQMtAzgDQwNPA1oDZgNyA34DigOWA6IDrgO6A8cD0wPgA+wD+QQGBBMEIAQtBDsESARVBGMEcQR+BIwEmgSoBLYExATTBOEE8AT+BQ0FHAUrBToFSQVYBWcFdwWGBZYFpgW1BcUF1QXlBfYGBgYWBicGNwZIBlkGagZ7BowGnQavBsAG0QbjBvUHBwcZBysHPQdPB2EHdAeGB5kHrAe/B9IH5Qf4CAsIHwgyCEYIWghuCIIIlgiqCL4I0gjnCPsJEAklCToJTwlkCXkJjwmkCboJzwnlCfsKEQonCj0KVApqCoEKmAquCsUK3ArzCwsLIgs5C1ELaQuAC5gLsAvIC+EL+QwSDCoMQwxcDHUMjgynDMAM2QzzDQ0NJg1ADVoNdA2ODakNww3eDfgOEw4uDkkOZA5/DpsOtg7SDu4PCQ8lD0EPXg96D5YPsw/PD+wQCRAmEEMQYRB+EJsQuRDXEPURExExEU8RbRGMEaoRyRHoEgcSJhJFEmQShBKjEsMS4xMDEyMTQxNjE4MTpBPFE+UUBhQnFEkUahSLFK0UzhTwFRIVNBVWFXgVmxW9FeAWAxYmFkkWbBaPFrIW1hb6Fx0XQRdlF4kXrhfSF/cYGxhAGGUYihivGNUY+hkgGUUZaxmRGbcZ3RoEGioaURp3Gp4axRrsGxQbOxtjG4obshvaHAIcKhxSHHscoxzMHPUdHh1HHXAdmR3DHeweFh5AHmoelB6+HukfEx8+H2kflB+/H+ogFSBBIGwgmCDEIPAhHCFIIXUhoSHOIfsiJyJVIoIiryLdIwojOCNmI5QjwiPwJB8kTSR8JKsk2iUJJTglaCWXJccl9yYnJlcmhya3JugnGCdJJ3onqyfcKA0oPyhxKKIo1CkGKTgpaymdKdAqAio1KmgqmyrPKwIrNitpK50r0SwFLDksbiyiLNctDC1BLXYtqy3hLhYuTC6CLrcu7i8kL1ovkS/HL/4wNTBsMKQw2zESMUoxgjG6MfIyKjJjMpsy1DMNM0YzfzO4M/E0KzRlNJ402DUTNU01hzXCNf02NzZyNq426TckN2A3nDfXOBQ4UDiMOMg5BTlCOX85vDn5OjY6dDqyOu87LTtrO6o76DwnPGU8pDzjPSI9YT2hPeA+ID5gPqA+4D8hP2E/oj/iQCNAZECmQOdBKUFqQaxB7kIwQnJCtUL3QzpDfUPARANER0SKRM5FEkVVRZpF3kYiRmdGq0bwRzVHe0fASAVIS0iRSNdJHUljSalJ8Eo3Sn1KxEsMS1NLmkviTCpMcky6TQJNSk2TTdxOJU5uTrdPAE9JT5NP3VAnUHFQu1EGUVBRm1HmUjFSfFLHUxNTX1OqU/ZUQlSPVNtVKFV1VcJWD1ZcVqlW91dEV5JX4FgvWH1Yy1kaWWlZuFoHWlZaplr1W0VblVvlXDVchlzWXSddeF3JXhpebF69Xw9fYV+zYAVgV2CqYPxhT2GiYfViSWKcYvBjQ2OXY+tkQGSUZOllPWWSZedmPWaSZuhnPWeTZ+loP2iWaOxpQ2maafFqSGqfavdrT2una/9sV2yvbQhtYG25bhJua27Ebx5veG/RcCtwhnDgcTpxlXHwcktypnMBc11zuHQUdHB0zHUodYV14XY+dpt2+HdWd7N4EXhueMx5KnmJeed6RnqlewR7Y3vCfCF8gXzhfUF9oX4BfmJ+wn8jf4R/5YBHgKiBCoFrgc2CMIKSgvSDV4O6hB2EgITjhUeFq4YOhnKG14c7h5+IBIhpiM6JM4mZif6KZIrKizCLlov8jGOMyo0xjZiN/45mjs6PNo+ekAaQbpDWkT+RqJIRknqS45NNk7aUIJSKlPSVX5XJljSWn5cKl3WX4JhMmLiZJJmQmfyaaJrVm0Kbr5wcnImc951kndKeQJ6unx2fi5/6oGmg2KFHobaiJqKWowajdqPmpFakx6U4pammGqaLpv2nbqfgqFKoxKk3qamqHKqPqwKrdavprFys0K1ErbiuLa6hrxavi7AAsHWw6rFgsdayS7LCszizrrQltJy1E7WKtgG2ebbwt2i34LhZuNG5SrnCuju6tbsuu6e8IbybvRW9j74KvoS+/796v/XAcMDswWfB48JfwtvDWMPUxFHEzsVLxcjGRsbDx0HHv8g9yLzJOsm5yjjKt8s2y7bMNcy1zTXNtc42zrbPN8+40DnQutE80b7SP9LB00TTxtRJ1MvVTtXR1lXW2Ndc1+DYZNjo2WzZ8dp22vvbgNwF3IrdEN2W3hzeot8p36/gNuC94UThzOJT4tvjY+Pr5HPk/OWE5g3mlucf56noMui86Ubp0Opb6uXrcOv77IbtEe2c7ijutO9A78zwWPDl8XLx//KM8xnzp/Q09ML1UPXe9m32+/eK+Bn4qPk4+cf6V/rn+3f8B/yY/Sn9uv5L/tz/bf//");
                    SBPDFCore.__Global.CompressStream(profileStream, false);
                    objNumber = 0;
                    genNumber = 0;
                    document.CreateIndirectObject(profileStream, ref objNumber, ref genNumber);
                }
                SBPDFCore.__Global.AddReferenceToDictionary(intent, "DestOutputProfile", document.CreateReference(objNumber, genNumber));
                SBPDFCore.__Global.AddNameObjectToDictionary(intent, "Type", "OutputIntent");
                SBPDFCore.__Global.AddNameObjectToDictionary(intent, "S", outputIntentType);
                // The text entries are encoded as PDF text strings and stored in binary form.
                SBPDFCore.__Global.AddStringObjectToDictionary(intent, "OutputCondition", SBPDFCore.__Global.EncodeTextString("sRGB"), SBPDFCore.TPDFStringEncoding.seBinary);
                SBPDFCore.__Global.AddStringObjectToDictionary(intent, "RegistryName", SBPDFCore.__Global.EncodeTextString("http://www.color.org"), SBPDFCore.TPDFStringEncoding.seBinary);
                SBPDFCore.__Global.AddStringObjectToDictionary(intent, "Info", SBPDFCore.__Global.EncodeTextString("sRGB IEC61966-2.1"), SBPDFCore.TPDFStringEncoding.seBinary);
                SBPDFCore.__Global.AddStringObjectToDictionary(intent, "OutputConditionIdentifier", SBPDFCore.__Global.EncodeTextString("Custom"), SBPDFCore.TPDFStringEncoding.seBinary);
            }
        }

        /// <summary>
        /// Writes a fixed signature policy into the first signer. This covers the identifier, the
        /// SHA-256 hash algorithm, the hash converted from the given text by ap.Cj, and a URI
        /// qualifier. A user-notice qualifier follows under the same conditions as in
        /// HandleBeforeSign.
        /// </summary>
        private void SetSignaturePolicy(string policyId, string policyUri, string policyHash, SBCMS.TElSignedCMSMessage message, dUm config)
        {
            message[0].SignaturePolicy.Included = true;
            message[0].SignaturePolicy.Signed = true;
            message[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(policyId);
            message[0].SignaturePolicy.PolicyHash.HashAlgorithm = dYz.kY("SHA256");
            message[0].SignaturePolicy.PolicyHash.HashValue = ap.Cj(policyHash);
            int qualifier = message[0].SignaturePolicy.AddQualifier();
            message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
            message[0].SignaturePolicy[qualifier].URI = policyUri;
            string organization = config.V;
            int organizationLength;
            if ((object)organization != null) organizationLength = organization.Length; else organizationLength = 0;
            bool hasUserNotice;
            if (organizationLength > 0) hasUserNotice = true; else
            {
                string explicitText = config.W;
                int explicitTextLength;
                if ((object)explicitText != null) explicitTextLength = explicitText.Length; else explicitTextLength = 0;
                hasUserNotice = explicitTextLength > 0;
            }
            if (hasUserNotice)
            {
                qualifier = message[0].SignaturePolicy.AddQualifier();
                message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
                message[0].SignaturePolicy[qualifier].ExplicitText = config.W;
                message[0].SignaturePolicy[qualifier].Organization = config.V;
                int[] noticeNumbers = config.emg;
                int noticeCount;
                if (noticeNumbers != null) noticeCount = noticeNumbers.Length; else noticeCount = 0;
                int last = noticeCount - 1;
                int index = 0;
                if (index <= last)
                {
                    last++;
                    do
                    {
                        int added = message[0].SignaturePolicy[qualifier].AddNoticeNumber();
                        message[0].SignaturePolicy[qualifier][added] = config.emg[index];
                        index++;
                    } while (index != last);
                }
            }
        }

        /// <summary>
        /// Parses text as CRLF-separated lines of OID=value and appends one attribute per entry.
        /// The parser's list is cleared first because the same Rc is reused for the signed and
        /// unsigned attributes. ap.Cj converts each value, and an entry that fails conversion is
        /// skipped on its own. Example: two valid lines and one bad OID add two attributes.
        /// </summary>
        private void AddCustomAttributes(Rc parser, string text, SBPKCS7Utils.TElPKCS7Attributes attributes)
        {
            parser.CX().Clear();
            parser.w(text, "", "=", "\r\n", true);
            int last = parser.CX().get_Count() - 1;

            int index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    try
                    {
                        byte [] oid = SBStrUtils.__Global.StrToOID(parser.CX().l(index).n());
                        byte [] attributeValue = ap.Cj(parser.CX().l(index).v());
                        int attributeIndex = attributes.Count;
                        // The collection grows by one and the new slot is filled, so existing
                        // attributes keep their positions.
                        attributes.Count = attributeIndex + 1;
                        attributes.SetAttribute(attributeIndex, oid);
                        attributes.get_Values(attributeIndex).Add(attributeValue);
                    }
                    catch (System.Exception)
                    {
                    }
                    index++;
                } while (index != last);
            }
        }
        /// <summary>
        /// GetTextWidth: measures text in a named font. FontName is required, and empty text gives
        /// "0". RTL reversal and Arabic reshaping follow the widget settings, so the measurement
        /// matches what is drawn. With a FontSize, the width is computed for that size as a double.
        /// Without one, the size-less overload is used and the result is formatted as an integer.
        /// Standard Type 1 fonts use built-in metrics; other fonts are loaded and subset.
        /// </summary>
        private string GetTextWidth(Eq parameters)
        {
            dUT self = this;
            string fontName = ap.fh(parameters.n("FontName"));
            string text = parameters.n("Text");
            double fontSize = 0d;
            string fontSizeText = ap.fh(parameters.n("FontSize"));
            if (!ap.fb(fontSizeText))
            {
                try
                {
                    fontSize = ap.CN(fontSizeText);
                }
                catch (System.Exception ex)
                {
                    EV.R(ex, 1048577, "Invalid value");
                }
            }
            if (ap.fb(fontName)) ap.LS(1048577, "Invalid value");
            string result;
            if (ap.fb(text))
            {
                result = "0";
                return result;
            }
            if (((dUm)(object)elf).a.WidgetProps.AutoReverseRTLText && SBStrUtils.__Global.IsRTLText(text)) text = SBStrUtils.__Global.ReverseRTLText(text);
            if (((dUm)(object)elf).a.WidgetProps.AutoReshapeArabicSymbols) text = SBStrUtils.__Global.ReshapeArabicSymbols(text);
            SBPDF.TSBPDFStandardType1Font standardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
            if (standardFont != SBPDF.TSBPDFStandardType1Font.psfUnknown)
                if (!ap.fb(fontSizeText)) result = fS().fI(SBPDF.__Global.GetPDFTextWidth(text, fontSize, standardFont)); else result = fS().fI((long)SBPDF.__Global.GetPDFTextWidth(text, standardFont));
            else
            {
                SBOpenTypeFont.TElOTFFileInfo fontInfo = self.LoadFont(fontName);
                SBOpenTypeFont.TElOTFSubset subset = new SBOpenTypeFont.TElOTFSubset(fontInfo);
                try
                {
                    subset.AppendText(text);
                    subset.PrepareGlyphs();
                    if (!ap.fb(fontSizeText)) result = fS().fI(subset.GetTextWidth(text, fontSize)); else result = fS().fI((long)subset.GetTextWidth(text));
                }
                finally
                {
                    subset = FreeObject(subset);
                }
            }
            return result;
        }

        /// <summary>
        /// AreAllGlyphsAvailable: standard Type 1 fonts and empty text always report true. Any
        /// other font is loaded and checked against a subset built from the text.
        /// </summary>
        private bool AreAllGlyphsAvailable(Eq parameters)
        {
            dUT self = this;
            string fontName = ap.fh(parameters.n("FontName"));
            string text = parameters.n("Text");
            if (ap.fb(fontName)) ap.LS(1048577, "Invalid value");
            bool result;
            if (ap.fb(text))
            {
                result = true;
                return result;
            }
            SBPDF.TSBPDFStandardType1Font standardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
            if (standardFont != SBPDF.TSBPDFStandardType1Font.psfUnknown) result = true;
            else
            {
                SBOpenTypeFont.TElOTFFileInfo fontInfo = self.LoadFont(fontName);
                SBOpenTypeFont.TElOTFSubset subset = new SBOpenTypeFont.TElOTFSubset(fontInfo);
                try
                {
                    subset.AppendText(text);
                    subset.PrepareGlyphs();
                    result = subset.IsAllGlyphsAvailable();
                }
                finally
                {
                    subset = FreeObject(subset);
                }
            }
            return result;
        }

        /// <summary>
        /// Lists the names in systemFonts, each followed by CRLF. A non-empty result therefore ends
        /// with CRLF, and an empty table gives "".
        /// </summary>
        private string GetSystemFontNames()
        {
            if (systemFonts == null)
            {
                systemFonts = new SBStringList.TElStringList();
                dUL.Ar(systemFonts);
            }
            string names = "";
            int last = systemFonts.Count - 1;

            int index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    names = names + systemFonts.Name(index) + "\r\n";
                    index++;
                } while (index != last);
            }
            return names;
        }

        /// <summary>
        /// AddImage: builds an image from the parameters and adds it to the widget. ImageType must
        /// be jpeg2000, jpeg or custom. Bits per component, color space and interpolation are
        /// optional, and "true" or "1" enables interpolation. Parse errors are reported as "Invalid
        /// value". If adding fails, the image is released and the error is reported.
        /// </summary>
        private int AddImage(Eq parameters)
        {
            SBPDF.TElPDFImage image = new SBPDF.TElPDFImage();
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
                    image.Data = qo.fT(parameters.n("ImageData"));
                    image.Width = ap.Cg(ap.fh(parameters.n("ImageWidth")));
                    image.Height = ap.Cg(ap.fh(parameters.n("ImageHeight")));
                    string value = ap.fh(parameters.n("ImageType"));
                    if (ap.LK(value, "jpeg2000")) image.ImageType = SBPDF.TSBPDFImageType.pitJPEG2000; else if (ap.LK(value, "jpeg")) image.ImageType = SBPDF.TSBPDFImageType.pitJPEG; else if (ap.LK(value, "custom")) image.ImageType = SBPDF.TSBPDFImageType.pitCustom; else ap.LS(1048577, "Invalid value");
                    value = ap.fh(parameters.n("ImageBitsPerComponent"));
                    if (!ap.fb(value)) image.BitsPerComponent = ap.Cg(value);
                    value = ap.fh(parameters.n("ImageColorSpace"));
                    if (!ap.fb(value)) image.ColorSpaceType = dUL.q(value);
                    value = ap.fh(parameters.n("ImageInterpolate"));
                    if (!ap.fb(value)) image.Interpolate = ap.LK(value, "true") || value == "1";
                    x = ap.CN(ap.fh(parameters.n("X")));
                    y = ap.CN(ap.fh(parameters.n("Y")));
                    width = ap.CN(ap.fh(parameters.n("Width")));
                    height = ap.CN(ap.fh(parameters.n("Height")));
                }
                catch (System.Exception ex)
                {
                    EV.R(ex, 1048577, "Invalid value");
                }
                index = widgetSettings.fnn.WidgetProps.CustomText.Count;
                widgetSettings.fnn.WidgetProps.AddImage(image, x, y, width, height);
            }
            catch (System.Exception ex)
            {
                image = FreeObject(image);
                EV.R(ex, 1048577, "Invalid value");
                index = 0;
            }
            return index;
        }

        /// <summary>
        /// Factory for dUT: fu reports the type, X builds a new instance with the given owner and
        /// context, and r holds the single shared factory that fS returns.
        /// </summary>
        public class vX : dUF.vM
        {
            internal static readonly dUT.vX r;

            public vX()
            {
            }

            public override System.Type fu()
            {
                return typeof(dUT);
            }

            /// <summary>
            /// Creates the shared factory instance once, when the type is first used.
            /// </summary>
            static vX()
            {
                r = new dUT.vX();
            }

            public override object X(object owner, object context)
            {
                return new dUT(owner, context);
            }
        }
    }
}
