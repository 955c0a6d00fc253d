/*
 * Signs PDF documents with PAdES-style signatures, either locally with a stored certificate,
 * through an external signing callback, or as a two-step asynchronous operation, and can also
 * update or timestamp an existing signature. Sign, SignExternal and SignAsyncBegin all run
 * SignDocument. SignDocument opens the input through OpenDocument, builds a
 * TElPDFAdvancedPublicKeySecurityHandler from the fields below via SetupHandler,
 * ApplySignatureLevel, SetupTspClient and ApplyProfile, and passes the result to FinishDocument,
 * which either closes the document or starts an asynchronous operation. The handler and document
 * call back into this class for certificate validation, widget preparation, the CMS message before
 * signing, remote signing and virtual timestamps, and several of those callbacks forward to owner.
 * Options without their own methods are read and written by name through td and s, which fall back
 * to the base class for unknown names.
 */
using sbx200N;
using System;

namespace sbx200N
{
    using Dr;
    using sbb200N;
    using sbx505N;

    /// <summary>
    /// The class that provides PDF signing functionality.
    /// </summary>
    [fW("PDFSigner", 2050, "")]
    public class vXH : vXc
    {

        /// <summary>
        /// Set by the constructor only when the parent object is a vXv, and null otherwise. Every
        /// notification, event forward and SignExternally call checks it first, so with no owner
        /// those steps do nothing, or return Di.w() in SignExternally.
        /// </summary>
        protected vXv owner;

        /// <summary>
        /// PDF-related one-off settings.
        /// </summary>
        protected ls settings;

        /// <summary>
        /// HTTP client for timestamping.
        /// </summary>
        protected SBHTTPTSPClient.TElHTTPTSPClient httpTspClient;

        /// <summary>
        /// HTTP client for timestamping.
        /// </summary>
        protected SBHTTPSClient.TElHTTPSClient httpClient;

        /// <summary>
        /// Virtual timestamp client.
        /// </summary>
        protected SBTSPClient.TElFileTSPClient fileTspClient;

        /// <summary>
        /// TSP request hash algorithm.
        /// </summary>
        protected string tspHashAlgorithm;

        /// <summary>
        /// TSP request policy.
        /// </summary>
        protected string tspReqPolicy;

        /// <summary>
        /// Signing certificate.
        /// </summary>
        protected mA signingCertificate;

        /// <summary>
        /// The collection of certificates to include into the signature.
        /// </summary>
        protected lX signingChain;

        /// <summary>
        /// The collection of certificates which will be included into the signature.
        /// </summary>
        protected lX signingChainRef;

        /// <summary>
        /// Certificate storage for certificates used in validation.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage validationCertStorage;

        /// <summary>
        /// Contains the result of the latest certificate chain validation.
        /// </summary>
        protected vBW signatureInfo;

        /// <summary>
        /// Timestamp server URL.
        /// </summary>
        protected string timestampServer;

        /// <summary>
        /// Indicates whether to embed a custom revocation collection.
        /// </summary>
        protected bool includeRevocationInfo;

        /// <summary>
        /// Indicates whether PDF DeepValidation flag is on.
        /// </summary>
        protected bool deepValidation;

        /// <summary>
        /// Indicates whether to collect revocation info automatically.
        /// </summary>
        protected bool autoCollectRevocationInfo;

        /// <summary>
        /// True if the revocation info should be included into the Adobe attribute.
        /// </summary>
        protected bool includeRevocationInfoToAdbeAttribute;

        /// <summary>
        /// Estimation strategy for signature size.
        /// </summary>
        protected SBPAdES.TSBPAdESSignatureSizeEstimationStrategy sizeEstimationStrategy;

        /// <summary>
        /// Pre-defined signature size, in bytes.
        /// </summary>
        protected int predefinedSignatureSize;

        /// <summary>
        /// Extra space for /Contents field, in bytes.
        /// </summary>
        protected int extraSpace;

        /// <summary>
        /// True if it is safe to fail timestamping.
        /// </summary>
        protected bool ignoreTimestampFailure;

        /// <summary>
        /// UsePSS.
        /// </summary>
        protected bool usePSS;

        /// <summary>
        /// Scheme params.
        /// </summary>
        protected string schemeParams;

        /// <summary>
        /// PDF PAdES level to create.
        /// </summary>
        protected string signatureProfile;

        /// <summary>
        /// The index of the signature to update etc.
        /// </summary>
        protected int signatureIndex;

        /// <summary>
        /// Set to true to force the signing to go offline.
        /// </summary>
        protected bool offlineMode;

        /// <summary>
        /// Index of an empty signature form field to use when adding a signature.
        /// </summary>
        protected int emptyFieldIndex;

        /// <summary>
        /// Name of empty signature form field to use when adding a signature.
        /// </summary>
        protected string emptyFieldName;

        /// <summary>
        /// Signature policy URI.
        /// </summary>
        protected string policyUri;

        /// <summary>
        /// The name of the organization providing a user notice.
        /// </summary>
        protected string policyNoticeOrganization;

        /// <summary>
        /// User notice numbers.
        /// </summary>
        protected int[] policyNoticeNumbers;

        /// <summary>
        /// Explicit text for a user notice.
        /// </summary>
        protected string policyExplicitText;

        /// <summary>
        /// Signature commitments.
        /// </summary>
        protected string commitments;

        /// <summary>
        /// Document assembly options.
        /// </summary>
        protected int assemblyOptions;

        /// <summary>
        /// Signature options.
        /// </summary>
        protected int signatureOptions;

        /// <summary>
        /// Specifies the PAdES options for the component.
        /// </summary>
        protected int padesOptions;

        /// <summary>
        /// Specifies the strategy of validation extension identifier emission.
        /// </summary>
        protected SBPAdES.TSBPAdESExtensionIdentifierMode extensionIdentifierMode;

        /// <summary>
        /// Use legacy visual style for signature widget.
        /// </summary>
        protected bool useLegacyVisualStyle;

        /// <summary>
        /// AutoRotate signature widget.
        /// </summary>
        protected bool autoRotateSignature;

        /// <summary>
        /// Signature widget position anchor.
        /// </summary>
        protected SBPDF.TSBPDFWidgetPositionAnchor positionAnchor;

        /// <summary>
        /// Background position.
        /// </summary>
        protected SBPDF.TSBPDFWidgetBackgroundPosition backgroundPosition;

        /// <summary>
        /// Background offset X.
        /// </summary>
        protected double backgroundOffsetX;

        /// <summary>
        /// Background offset Y.
        /// </summary>
        protected double backgroundOffsetY;

        /// <summary>
        /// External and asynchronous signing settings.
        /// </summary>
        protected Zc externalCrypto;

        /// <summary>
        /// Transparent color, RGB.
        /// </summary>
        protected int transparentColor;

        /// <summary>
        /// Transparent color X-component.
        /// </summary>
        protected int transparentColorX;

        /// <summary>
        /// Transparent color Y-component.
        /// </summary>
        protected int transparentColorY;

        /// <summary>
        /// Transparent color delta.
        /// </summary>
        protected int transparentColorDelta;

        /// <summary>
        /// Encoding of PDF objects with text strings during signature creation.
        /// </summary>
        protected int textObjEncoding;

        /// <summary>
        /// The directory where the fonts are located.
        /// </summary>
        protected string fontDir;

        /// <summary>
        /// The full name of the PDF font to use for signature appearance. Must have the associated UFM and TTF files.
        /// </summary>
        protected string fontName;

        /// <summary>
        /// Causes revocation info to be collected for timestamps.
        /// </summary>
        protected bool collectRevInfoForTimestamps;

        /// <summary>
        /// Document ID to use in server-signing UI, if any.
        /// </summary>
        protected string asyncDocumentId;

        /// <summary>
        /// Timestamp response to attach to PDF, if any.
        /// </summary>
        protected string timestampResponse;

        /// <summary>
        /// True if the last signature's widget was prepared automatically (UI).
        /// </summary>
        protected bool lastSignatureWidget;

        /// <summary>
        /// Update kind.
        /// </summary>
        protected string updateKind;

        /// <summary>
        /// Rebuilds a handler's custom revocation data from the lists held in settings. The
        /// certificates from settings.cc() go through lm.D into the certificate storage. Then one
        /// CRL entry is added for each item of settings.cO() and one OCSP response for each item of
        /// settings.cJ(), in list order. SignDocument and Update call it only when
        /// includeRevocationInfo is set.
        /// </summary>
        protected void FillCustomRevocationInfo(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo)
        {
            byte[] buffer = null;
            // Clearing first makes the result depend on settings alone. The loops below only add
            // entries, so a second call without this step would repeat every CRL and OCSP
            // response.
            revocationInfo.Clear();
            lm.D(settings.cc(), (SBCustomCertStorage.TElCustomCertStorage)revocationInfo.Certificates, false, true);
            int count = settings.cO().get_Count();
            int index;
            for (int i = 0; i < count; i++)
            {
                // AddCRL returns the slot index of the new entry, and Assign then fills that slot
                // from the B member of item i.
                index = revocationInfo.AddCRL();
                revocationInfo[index].Assign(settings.cO().N(i).B);
            }
            count = settings.cJ().get_Count();
            for (int i = 0; i < count; i++)
            {
                index = revocationInfo.AddOCSPResponse();
                // OCSP responses are serialized in two steps. SaveBasic is first called on an
                // empty buffer with size 0, so that size comes back as the length needed. The
                // buffer is resized to that length for the second call, and the final SetLength
                // trims it to the size the second call reports before the bytes are stored in the
                // new slot.
                int size = 0;
                SBUtils.__Global.SetLength(ref buffer, size);
                settings.cJ().D(i).C.SaveBasic(ref buffer, 0, ref size);
                SBUtils.__Global.SetLength(ref buffer, size);
                settings.cJ().D(i).C.SaveBasic(ref buffer, 0, ref size);
                SBUtils.__Global.SetLength(ref buffer, size);
                revocationInfo.set_OCSPResponses(index, buffer);
            }
        }
        /// <summary>
        /// Prepares dtu for a new operation. It clears the validation result kept in signatureInfo,
        /// creates a fresh TElPDFDocument, configures decryption, wires the document's callbacks
        /// and then opens the source held in dtv. SignDocument and Update pair each call here with
        /// one FinishDocument call, which releases dtu and dur. On failure this method performs
        /// that release itself before passing the exception to fQ.S.
        /// </summary>
        protected void OpenDocument()
        {
            // The three validation results are reset because HandleCertValidatorFinished appends
            // to dtn instead of replacing it. Without this reset the log would carry text from an
            // earlier operation on the same object.
            signatureInfo.dtn = "";
            signatureInfo.dtm = SBX509.TSBCertificateValidity.cvChainUnvalidated;
            signatureInfo.F = 0;
            ((vBZ)this).V();
            dtu = new SBPDF.TElPDFDocument();
            try
            {
                dtu.DecryptionMode = 2;
                dtu.OwnActivatedSecurityHandlers = true;
                dtu.Adobe8Compatibility = false;
                // The handlers are attached before Open so that decryption prompts,
                // temporary-stream requests and widget preparation raised while the file is parsed
                // already reach this class. The temporary-stream handler T is attached both to the
                // document and to its PDFFile.
                dtu.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(w);
                dtu.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.T);
                dtu.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.T);
                dtu.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(HandlePrepareSignatureWidget);
                // The two O calls bracket Open with stage tags and pass the same dtu before and
                // after parsing.
                O(0, "PDFSigner.BeforeOpenDocument.PDFDocument", dtu);
                dtu.Open(dtv);
                O(0, "PDFSigner.AfterOpenDocument.PDFDocument", dtu);
            }
            catch (Exception ex)
            {
                // This failure cleanup mirrors the finally block of FinishDocument. dtu and dur
                // each go through Di.L by reference and are written back, and b receives false
                // because nothing was signed.
                object temp = dtu;
                Di.L(ref temp);
                dtu = (SBPDF.TElPDFDocument)temp;
                b(false);
                temp = dur;
                Di.L(ref temp);
                dur = (SBCustomCertStorage.TElCustomCertStorage)temp;
                fQ.S(ex, "Failed to load the file");
            }
        }
        /// <summary>
        /// Ends a run started by OpenDocument and returns the asynchronous state, if one was
        /// created. When both async and success are true, it builds DC request parameters from
        /// externalCrypto and asyncDocumentId and asks dtu to start an asynchronous operation.
        /// Otherwise it calls dtu.Close(success). The finally block releases dtu and dur, calls b
        /// with the final success value and calls q through vBZ on every path.
        /// </summary>
        protected SBDC.TElDCAsyncState FinishDocument(bool success, bool async)
        {
            SBDC.TElDCAsyncState state = null;
            SBDC.TSBDCAsyncSignMethod signMethod;
            SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler;
            SBDCSec.TElDCParameters parameters;
            object temp;
            try
            {
                try
                {
                    // An async run whose preparation failed, with success false, takes the
                    // Close(false) branch instead of starting a DC operation, so state stays null.
                    if (async && success)
                    {
                        // The method is picked from externalCrypto.E(): 1 gives PKCS7, 0 gives
                        // PKCS1, and any other value goes to Di.w. SetupHandler makes the same
                        // choice for remote signing, mapping 1 to CMS and 0 to PKCS1.
                        signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                        if (externalCrypto.E() == 1)
                        {
                            signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
                        }
                        else if (externalCrypto.E() == 0)
                        {
                            signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                        }
                        else
                        {
                            Di.w(1048578, "Unsupported async sign method");
                        }
                        signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
                        parameters = new SBDCSec.TElDCParameters();
                        try
                        {
                            signatureHandler.KeyID = externalCrypto.q();
                            signatureHandler.KeySecret = externalCrypto.S();
                            // The extra parameter is added only when externalCrypto.dej has text.
                            // Its fixed name and its value are both converted to UTF-8 bytes
                            // before being stored.
                            if (!string.IsNullOrEmpty(externalCrypto.dej))
                            {
                                parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(externalCrypto.dej), 0);
                            }
                            parameters.AsyncSignMethod = signMethod;
                            // The request asks for the full certificate chain and uses
                            // authenticated requests. It is signed by the PSK signature handler
                            // created above, which holds the key ID and secret from
                            // externalCrypto.
                            parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                            parameters.SecurityParameters.SignatureHandler = signatureHandler;
                            parameters.SecurityParameters.UseAuthenticatedRequests = true;
                            parameters.SecurityParameters.HashAlgorithm = externalCrypto.H;
                            parameters.PublicKeyAlgorithm = externalCrypto.B;
                            parameters.DocumentID = asyncDocumentId;
                            // InitiateAsyncOperation receives the parameters and the UTF-8 bytes
                            // of externalCrypto.j(). The state it returns is the only non-null
                            // value this method can return.
                            state = dtu.InitiateAsyncOperation(parameters, SBStrUtils.__Global.StrToUTF8(externalCrypto.j()));
                        }
                        finally
                        {
                            // Both request objects are local to this branch. They go through Di.L
                            // here whether or not InitiateAsyncOperation succeeded.
                            temp = parameters;
                            Di.L(ref temp);
                            parameters = (SBDCSec.TElDCParameters)temp;
                            temp = signatureHandler;
                            Di.L(ref temp);
                            signatureHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)temp;
                        }
                    }
                    else
                    {
                        dtu.Close(success);
                    }
                }
                catch (Exception ex)
                {
                    // Clearing success here means the finally block passes false to b when closing
                    // or starting the operation failed, even if preparation had succeeded.
                    success = false;
                    fQ.S(ex, "Failed to sign the file");
                }
            }
            finally
            {
                // This cleanup runs on both branches and also after failures.
                temp = dtu;
                Di.L(ref temp);
                dtu = (SBPDF.TElPDFDocument)temp;
                b(success);
                temp = dur;
                Di.L(ref temp);
                dur = (SBCustomCertStorage.TElCustomCertStorage)temp;
                ((vBZ)this).q();
            }
            // state is null after a synchronous close, after any failure, and whenever async was
            // false.
            return state;
        }
        /// <summary>
        /// Shared body of Sign, SignExternal and SignAsyncBegin. external selects the
        /// remote-signing callback path and async the DC path; with both false, the signing
        /// certificate's private key is used. The method checks the certificate requirements, opens
        /// the document, and builds and configures a new security handler and signature.
        /// FinishDocument then either saves or starts the asynchronous operation. The return value
        /// is the serialized asynchronous state for an async run and an empty string otherwise.
        /// Once OpenDocument has returned, ClearValidationData runs in a finally block.
        /// </summary>
        protected string SignDocument(bool external, bool async)
        {
            SBPDF.TElPDFSignature signature;
            bool prepared;
            SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler;
            int newIndex;
            SBDC.TElDCAsyncState asyncState;
            object temp;
            System.IO.MemoryStream stream;
            string result = default;
            try
            {
                // A local certificate with a private key is demanded only for a plain synchronous
                // signature. The check is skipped when the level from signatureInfo.Mh() is 4,
                // which ApplySignatureLevel turns into a document timestamp, and when
                // signatureInfo.Md() is true.
                if (!external && !async && signatureInfo.Mh() != 4 && !signatureInfo.Md())
                {
                    if (signingCertificate == null)
                    {
                        Di.w(1048578, "No signing certificate is provided");
                    }
                    if (!signingCertificate.at_.PrivateKeyExists)
                    {
                        Di.w(1048581, "The certificate does not have an associated private key");
                    }
                }
                // Level 4, the document timestamp, is refused for both the external path and the
                // DC path.
                if ((external || async) && signatureInfo.Mh() == 4)
                {
                    Di.w(26214410, "The signature type is not supported with DC");
                }
                // dub, which q() returns, is reset from Di.w() at the start of each run, as in
                // Update and SignAsyncEnd.
                dub = Di.w();
                signature = null;

                // prepared records whether every configuration step below finished. It decides
                // both whether the O calls happen and the success value passed to FinishDocument.
                prepared = false;
                OpenDocument();
                try
                {
                    handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
                    try
                    {
                        try
                        {
                            T();
                            if (owner != null)
                            {
                                // The DocumentLoaded notification is sent after T() and before any
                                // handler or signature setting is applied. Values the owner
                                // changes in response are therefore still read by the steps that
                                // follow.
                                owner.FireNotification("DocumentLoaded", "");
                            }
                            SetupHandler(handler, external);
                            // A non-empty emptyFieldName is resolved to an index by comparing it
                            // with the FullFieldName of each empty signature field using ==. The
                            // first match is stored in emptyFieldIndex and kept for later calls.
                            // For example, with empty fields named A and Sig1 and emptyFieldName
                            // Sig1, emptyFieldIndex becomes 1. With no match, the index keeps its
                            // previous value, which is -1 by default.
                            if (!Di.N(emptyFieldName))
                            {
                                int fieldCount = dtu.EmptySignatureFieldCount;
                                for (int i = 0; i < fieldCount; i++)
                                {
                                    if (dtu.get_EmptySignatureFields(i).FullFieldName == emptyFieldName)
                                    {
                                        emptyFieldIndex = i;
                                        break;
                                    }
                                }
                            }
                            // A negative index adds a new signature field, while an index of 0 or
                            // more fills the existing empty field at that position.
                            if (emptyFieldIndex < 0)
                            {
                                newIndex = dtu.AddSignature();
                            }
                            else
                            {
                                newIndex = dtu.AddSignature(emptyFieldIndex);
                            }
                            signature = dtu.get_Signatures(newIndex);
                            signature.Handler = handler;
                            SetupWidget(signature);
                            dtu.AssemblyOptions = assemblyOptions;
                            handler.PAdESOptions = padesOptions;
                            handler.ExtensionIdentifierMode = extensionIdentifierMode;
                            signature.Options = signatureOptions;
                            // Hex encoding of text objects is switched on only when
                            // textObjEncoding is 2. The default 0 and every other value leave it
                            // off.
                            signature.UseHexEncoding = textObjEncoding == 2;
                            // A custom handler name from signatureInfo.Mc() is used when present;
                            // otherwise the fixed default filter name is written.
                            if (!string.IsNullOrEmpty(signatureInfo.Mc()))
                            {
                                handler.CustomName = signatureInfo.Mc();
                            }
                            else
                            {
                                handler.CustomName = "Adobe.PPKLite";
                            }
                            handler.OfflineMode = offlineMode;
                            handler.HashAlgorithm = ZX.xu(signatureInfo.rT());
                            handler.UsePSS = usePSS;
                            // The validation storage is rebuilt for every signature: it is
                            // cleared, the signing certificate is added first, and the signing
                            // chain follows. Keeping the signing certificate at index 0 matters.
                            // The PSS setup just below reads validationCertStorage[0], and
                            // SignExternally falls back to index 0 of the handler's CertStorage.
                            validationCertStorage.Clear();
                            if (signingCertificate != null)
                            {
                                validationCertStorage.Add((SBX509.TElX509Certificate)signingCertificate.at_, true);
                            }
                            if (signingChain != null)
                            {
                                lm.m(signingChain, validationCertStorage, false);
                            }
                            handler.CertStorage = validationCertStorage;
                            // With PSS on, ZX.U receives the first stored certificate together
                            // with schemeParams and the hash name from signatureInfo.rT(). With an
                            // empty storage this step is skipped.
                            if (usePSS && validationCertStorage.Count > 0)
                            {
                                ZX.U(validationCertStorage[0], schemeParams, signatureInfo.rT());
                            }
                            // The level is applied before the timestamp client and before
                            // ApplyProfile. ApplyProfile can therefore see the PAdES type chosen
                            // here, and it only upgrades a basic one.
                            ApplySignatureLevel(signatureInfo.Mh(), ref handler);
                            if (!Di.N(timestampServer))
                            {
                                if (SBStrUtils.__Global.StringStartsWith(timestampServer, "http://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true))
                                {
                                    httpTspClient.URL = timestampServer;
                                    SetupTspClient(httpTspClient);
                                    handler.TSPClient = httpTspClient;
                                    // In the HTTP case, jW() is called on settings.U(), settings.U
                                    // then receives httpClient, and tz is applied to the same
                                    // client. None of these steps are taken for the virtual
                                    // client.
                                    settings.U().jW();
                                    settings.U(httpClient);
                                    tz(httpClient);
                                }
                                else if (SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
                                {
                                    SetupTspClient(fileTspClient);
                                    // cu() returns signatureInfo, so the hash name passed to ZX.e
                                    // is the same one used for the signature hash.
                                    ZX.e(fileTspClient, timestampServer, cu().rT());
                                    handler.TSPClient = fileTspClient;
                                }
                                else
                                {
                                    Di.w(1048584, "Unsupported timestamp type");
                                }
                            }
                            else
                            {
                                handler.TSPClient = null;
                            }
                            // Custom revocation data is filled only on request. The handler's
                            // AutoCollectRevocationInfo flag set below is independent of it.
                            if (includeRevocationInfo)
                            {
                                FillCustomRevocationInfo(handler.CustomRevocationInfo);
                            }
                            handler.IncludeRevocationInfoToAdbeAttribute = includeRevocationInfoToAdbeAttribute;
                            handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
                            handler.IgnoreChainValidationErrors = settings.cl();
                            handler.DeepValidation = deepValidation;
                            // Level 3 forces complete chain validation whatever the setting holds.
                            // Other levels copy settings.cH(), the value behind Bw and XI, which
                            // the constructor sets to false.
                            if (signatureInfo.Mh() == 3)
                            {
                                handler.ForceCompleteChainValidation = true;
                            }
                            else
                            {
                                handler.ForceCompleteChainValidation = settings.cH();
                            }
                            handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
                            handler.PredefinedSignatureSize = predefinedSignatureSize;
                            signature.ExtraSpace = extraSpace;
                            handler.IgnoreTimestampFailure = ignoreTimestampFailure;
                            handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
                            // ApplyProfile runs after every other setting because it may overwrite
                            // AutoCollectRevocationInfo, the PAdES type, the TSP client and
                            // ForceCompleteChainValidation. Moving it earlier would let the
                            // assignments above undo the profile.
                            ApplyProfile(handler, signature);
                            prepared = true;
                        }
                        catch (Exception ex)
                        {
                            // A failure during configuration leaves prepared false. The finally
                            // block below still runs and ends the run through FinishDocument.
                            fQ.tH(ex);
                        }
                    }
                    finally
                    {
                        // The stage hooks fire only when the handler and signature were fully
                        // configured.
                        if (prepared)
                        {
                            O(0, "PDFSigner.BeforeSign.PdfSignature", signature);
                            O(0, "PDFSigner.BeforeSign.SecurityHandler", handler);
                            O(0, "PDFSigner.BeforeSign.PDFDocument", dtu);
                        }
                        // FinishDocument is called even when preparation failed, with prepared as
                        // the success flag. An async run therefore starts a DC operation only if
                        // every step above succeeded.
                        asyncState = FinishDocument(prepared, async);
                        temp = handler;
                        Di.L(ref temp);
                        handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)temp;

                        // A non-null state means the DC operation was started. The state is
                        // written to a memory stream, as JSON when externalCrypto.O() is 4 and as
                        // XML for any other value, and the stream's bytes decoded as UTF-8 become
                        // the return value.
                        if (asyncState != null)
                        {
                            stream = new System.IO.MemoryStream();
                            try
                            {
                                if (externalCrypto.O() == 4)
                                {
                                    asyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                                }
                                else
                                {
                                    asyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                                }
                                result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
                            }
                            finally
                            {
                                temp = stream;
                                Di.L(ref temp);
                                stream = (System.IO.MemoryStream)temp;
                            }
                            temp = asyncState;
                            Di.L(ref temp);
                            asyncState = (SBDC.TElDCAsyncState)temp;
                        }
                        else
                        {
                            // Synchronous runs, external runs and failed async runs return an
                            // empty string.
                            result = "";
                        }
                    }

                }
                finally
                {
                    // This removes the signing certificate and chain added for this signature from
                    // validationCertStorage, and calls settings.oz(), before the method returns.
                    ClearValidationData();
                }
            }
            catch (DT)
            {
                // Exceptions of type DT are rethrown unchanged. Any other exception escaping the
                // run goes to fQ.S with a generic message.
                throw;
            }
            catch (Exception ex)
            {
                fQ.S(ex, "Operation failed");
            }

            return result;
        }
        /// <summary>
        /// Adds the pieces every handler needs. settings.O() is called first, the certificate
        /// validator events are routed to this class, and collected revocation data is marked for
        /// reuse. For external signing, it also switches the handler into remote-signing mode with
        /// HandleRemoteSign as the callback. The remote signature type comes from
        /// externalCrypto.E() through cR(): 1 gives CMS, 0 gives PKCS1, and other values go to
        /// Di.w. externalCrypto.A() is copied into ExternalHashCalculation, which SignExternally
        /// later turns into the InputIsHash parameter.
        /// </summary>
        protected void SetupHandler(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, bool external)
        {
            settings.O();
            handler.OnCertValidatorPrepared += new SBPAdES.TSBPDFCertValidatorPreparedEvent(HandleCertValidatorPrepared);
            handler.OnCertValidatorFinished += new SBPAdES.TSBPDFCertValidatorFinishedEvent(HandleCertValidatorFinished);
            handler.ReuseCollectedRevocationInfo = true;
            if (external)
            {
                handler.OnRemoteSign += new SBPAdES.TSBPDFRemoteSignEvent(HandleRemoteSign);
                handler.RemoteSigningMode = true;
                if (cR().E() == 1)
                {
                    handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
                }
                else if (cR().E() == 0)
                {
                    handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                }
                else
                {
                    Di.w(1048578, "Unsupported async sign method");
                }
                handler.RemoteSigningParams.ExternalHashCalculation = externalCrypto.A();
            }
        }
        /// <summary>
        /// Called after each SignDocument run that opened the document. It empties
        /// validationCertStorage, which SignDocument refills for every signature, and calls
        /// settings.oz().
        /// </summary>
        protected void ClearValidationData()
        {
            validationCertStorage.Clear();
            settings.oz();
        }
        /// <summary>
        /// Maps the level from signatureInfo.Mh() onto the handler. Levels 1, 2 and 3 produce an
        /// enhanced signature and subscribe HandleBeforeSign. Level 4 produces a document timestamp
        /// without that callback, and 0 or any unknown value stays basic. Level 2 first checks that
        /// the policy ID, policy hash algorithm and policy hash are present in signatureInfo. Level
        /// 3 checks that deepValidation is on and timestampServer is set, and level 4 checks that
        /// timestampServer is set. Each failed check passes its message to Di.w.
        /// </summary>
        protected void ApplySignatureLevel(int level, ref SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler)
        {
            switch (level)
            {
                case 1:
                    handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
                    handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
                    break;
                case 2:
                    // These three values are the ones HandleBeforeSign writes into the signature
                    // policy attribute when Mn() is non-empty.
                    if (string.IsNullOrEmpty(signatureInfo.Mn()))
                    {
                        Di.w(1048578, "PolicyID is required to create an EPES signature");
                    }
                    if (string.IsNullOrEmpty(signatureInfo.MO()))
                    {
                        Di.w(1048578, "PolicyHashAlgorithm is required to create an EPES signature");
                    }
                    if (string.IsNullOrEmpty(signatureInfo.Mf()))
                    {
                        Di.w(1048578, "PolicyHash is required to create an EPES signature");
                    }
                    handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
                    handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
                    break;
                case 3:
                    if (!deepValidation)
                    {
                        Di.w(1048578, "DeepValidation must be switched on when creating LTV signatures");
                    }
                    if (Di.N(timestampServer))
                    {
                        Di.w(1048578, "No timestamp server specified");
                    }
                    handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
                    handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
                    break;
                case 4:
                    if (Di.N(timestampServer))
                    {
                        Di.w(1048578, "No timestamp server specified");
                    }
                    handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
                    break;
                default:
                    // Unknown levels are treated like level 0, which ApplyProfile can still turn
                    // into an enhanced signature.
                    handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastBasic;
                    break;
            }
        }
        /// <summary>
        /// Applies the widget settings to a signature. signatureInfo.x first receives the
        /// signature, the document and whether positionAnchor's numeric value is 0. The stored
        /// style, rotation, anchor and background values are then copied onto WidgetProps.
        /// SignDocument, HandlePrepareSignatureWidget and the timestamp signature appended by
        /// Update all go through here.
        /// </summary>
        protected void SetupWidget(SBPDF.TElPDFSignature signature)
        {
            signatureInfo.x(signature, dtu, (int)positionAnchor == 0);
            signature.WidgetProps.UseExistingSize = true;
            signature.WidgetProps.UseLegacyVisualStyle = useLegacyVisualStyle;
            signature.WidgetProps.AutoRotate = autoRotateSignature;
            signature.WidgetProps.PositionAnchor = positionAnchor;
            signature.WidgetProps.BackgroundPosition = backgroundPosition;
            signature.WidgetProps.BackgroundOffsetX = backgroundOffsetX;
            signature.WidgetProps.BackgroundOffsetY = backgroundOffsetY;
            // A custom font is loaded only when fontName is set. The document version is first
            // raised to 160 when it is 120 or lower, and LoadFont then adds the font objects to
            // the widget.
            if (!string.IsNullOrEmpty(fontName))
            {
                if (dtu.DocumentVersion <= 120)
                {
                    dtu.DocumentVersion = 160;
                }
                LoadFont(fontDir, fontName, signature.WidgetProps);
            }
        }
        /// <summary>
        /// Adjusts the handler for the profile named in signatureProfile; an empty name changes
        /// nothing. The B and T baseline names and the BR RB and RT names turn off automatic
        /// revocation collection. The remaining rules apply only while the handler is still basic
        /// after ApplySignatureLevel. The listed profiles become enhanced with HandleBeforeSign,
        /// and the T, RT, RC and RA profiles get a fixed HTTPS timestamp server when
        /// timestampServer is empty. The RA profiles also force complete chain validation.
        /// </summary>
        protected void ApplyProfile(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBPDF.TElPDFSignature signature)
        {
            if (Di.N(signatureProfile))
            {
                return;
            }
            if (SBStrUtils.__Global.StringEquals(signatureProfile, "PAdES.BASELINE-B", true) ||
                SBStrUtils.__Global.StringEquals(signatureProfile, "PAdES.BASELINE-T", true) ||
                SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RB_v1_0", true) ||
                SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RB_v1_1", true) ||
                SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RT_v1_0", true) ||
                SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RT_v1_1", true))
            {
                handler.AutoCollectRevocationInfo = false;
            }
            // Example: with profile PAdES.BASELINE-T, level 0 and no timestamp server, revocation
            // collection is turned off, the type becomes enhanced and the fixed server is
            // attached. With the same profile at level 1, only the first step happens because the
            // type is already enhanced. No fallback server is added, and HandleBeforeSign is not
            // subscribed a second time.
            if (handler.PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastBasic)
            {
                if (SBStrUtils.__Global.StringEquals(signatureProfile, "PAdES.BASELINE-B", true) ||
                    SBStrUtils.__Global.StringEquals(signatureProfile, "PAdES.BASELINE-T", true) ||
                    SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RB_v1_0", true) ||
                    SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RB_v1_1", true) ||
                    SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RT_v1_0", true) ||
                    SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RT_v1_1", true) ||
                    SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RC_v1_1", true) ||
                    SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RC_v1_2", true) ||
                    SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RA_v1_1", true) ||
                    SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RA_v1_2", true))
                {
                    handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
                    handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
                }
                if (Di.N(timestampServer) &&
                    (SBStrUtils.__Global.StringEquals(signatureProfile, "PAdES.BASELINE-T", true) ||
                     SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RT_v1_0", true) ||
                     SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RT_v1_1", true) ||
                     SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RC_v1_1", true) ||
                     SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RC_v1_2", true) ||
                     SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RA_v1_1", true) ||
                     SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RA_v1_2", true)))
                {
                    // The fallback sets the hash algorithm directly from signatureInfo instead of
                    // calling SetupTspClient, so tspHashAlgorithm and tspReqPolicy are not applied
                    // to it. The settings and tz steps match the HTTP branch in SignDocument.
                    httpTspClient.URL = "https://freetsa.org/tsr";
                    httpTspClient.HashAlgorithm = ZX.xu(cu().rT());
                    handler.TSPClient = httpTspClient;
                    settings.U().jW();
                    settings.U(httpClient);
                    tz(httpClient);
                }
                if (SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RA_v1_1", true) || SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RA_v1_2", true))
                {
                    handler.ForceCompleteChainValidation = true;
                }
            }
        }
        /// <summary>
        /// Writes a fixed signature policy into the CMS message for the BR.AD_R profiles.
        /// HandleBeforeSign calls it only when signatureInfo has no explicit policy ID. Each
        /// recognized profile name selects its own policy OID, policy URI and policy hash, which
        /// SetPolicy stores. Names outside the list, including other BR.AD_R names, add no policy.
        /// </summary>
        protected void ApplyProfilePolicy(SBCMS.TElSignedCMSMessage message)
        {
            if (Di.N(signatureProfile))
            {
                return;
            }
            // The prefix test only narrows the search; the exact name comparisons below pick the
            // values.
            if (SBStrUtils.__Global.StringStartsWith(signatureProfile, "BR.AD_R", true))
            {
                if (SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RB_v1_0", true))
                {
                    SetPolicy("2.16.76.1.7.1.11.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_0.der", "501D69B4B71FC6E57323C2C74131A9C8C62409BE378BA788DC288555611B9E58", message);
                }
                else if (SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RB_v1_1", true))
                {
                    SetPolicy("2.16.76.1.7.1.11.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_1.der", "44FC5816EB2D705D8C8F022A7F93B3FB49EDFAE1A7B9149EF6FAB833E9BB63F8", message);
                }
                else if (SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RT_v1_0", true))
                {
                    SetPolicy("2.16.76.1.7.1.12.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_0.der", "CEFBBA0147077BD216EB04D2B25C56C3D4AC60DBBE08CDD697D2DCD0029B56E8", message);
                }
                else if (SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RT_v1_1", true))
                {
                    SetPolicy("2.16.76.1.7.1.12.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_1.der", "FA1D44E76AD91E2F6CD471B6987E9C0F1C70D4B70DA0956E7BECF4DC792C0C1F", message);
                }
                else if (SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RC_v1_1", true))
                {
                    SetPolicy("2.16.76.1.7.1.13.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_1.der", "3FE5E1EEEA9F6723568DC9E2C313C0E19C817FAA923AB29B52EA76D1FB53027C", message);
                }
                else if (SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RC_v1_2", true))
                {
                    SetPolicy("2.16.76.1.7.1.13.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_2.der", "9F743696B821E535252C17DF754CD9379FD2D3B6870179248C64A5C80604399D", message);
                }
                else if (SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RA_v1_1", true))
                {
                    SetPolicy("2.16.76.1.7.1.14.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_1.der", "2AC50C5BE4CCDDE5C240A4A304F7021642841642AA0ED8B403E6C518DD9D81B6", message);
                }
                else if (SBStrUtils.__Global.StringEquals(signatureProfile, "BR.AD_RA_v1_2", true))
                {
                    SetPolicy("2.16.76.1.7.1.14.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_2.der", "1F1B8E74BE9626BC1702D40CE1C126EB1C9CAF7BADE6B1FD779C8F60E733DD7C", message);
                }
            }
        }
        /// <summary>
        /// Registered with signatureInfo in the constructor. Its body is empty, so changes reported
        /// through it cause no action here.
        /// </summary>
        protected void OnSignatureInfoChanged(object sender)
        {
        }
        /// <summary>
        /// Called by the handler when a certificate validator is ready. settings configures the
        /// validator through y and then through settings.D().M, and the validator and certificate
        /// are passed to O under stage tags.
        /// </summary>
        protected void HandleCertValidatorPrepared(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
        {
            settings.y(validator);
            settings.D().M(validator);
            O(0, "PDFSigner.AfterCertValidatorPrepared.CertValidator", validator);
            O(0, "PDFSigner.AfterCertValidatorPrepared.Certificate", certificate);
        }
        /// <summary>
        /// Called when a validator finishes. The validator's log text is appended to dtn, so
        /// several validations in one run build up one combined log. The validity in dtm and the
        /// reason in F are overwritten, leaving the values from the last validator. settings.D().F
        /// then receives the validator.
        /// </summary>
        protected void HandleCertValidatorFinished(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
        {
            O(0, "PDFSigner.BeforCertValidatorFinished.CertValidator", validator);
            O(0, "PDFSigner.BeforCertValidatorFinished.Certificate", certificate);
            signatureInfo.dtn = signatureInfo.dtn + validator.InternalLogger.Log.Text;
            signatureInfo.dtm = validity;
            signatureInfo.F = reason;
            settings.D().F(validator);
        }
        /// <summary>
        /// Called by the handler before the CMS message of an enhanced signature is signed; it
        /// edits the first signer, message[0]. When Mn() is non-empty, an explicit policy from
        /// signatureInfo is used: ID, hash algorithm and hash value, with an optional URI qualifier
        /// and an optional user-notice qualifier. Otherwise ApplyProfilePolicy may add a profile
        /// policy. The commitments list is applied afterwards, independently of the policy choice.
        /// </summary>
        protected void HandleBeforeSign(object sender, SBCMS.TElSignedCMSMessage message)
        {
            int qualifier;
            if (!string.IsNullOrEmpty(signatureInfo.Mn()))
            {
                message[0].SignaturePolicy.Included = true;
                message[0].SignaturePolicy.Signed = true;
                message[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(signatureInfo.Mn());
                message[0].SignaturePolicy.PolicyHash.HashAlgorithm = ZX.xu(signatureInfo.MO());
                message[0].SignaturePolicy.PolicyHash.HashValue = Di.xS(signatureInfo.Mf());
                if (!string.IsNullOrEmpty(policyUri))
                {
                    qualifier = message[0].SignaturePolicy.AddQualifier();
                    message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
                    message[0].SignaturePolicy[qualifier].URI = policyUri;
                }
                // A user notice is added when either its organization or its text is set. The
                // notice numbers from policyNoticeNumbers are appended in array order, and a null
                // array counts as empty.
                if (!string.IsNullOrEmpty(policyNoticeOrganization) || !string.IsNullOrEmpty(policyExplicitText))
                {
                    qualifier = message[0].SignaturePolicy.AddQualifier();
                    message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
                    message[0].SignaturePolicy[qualifier].ExplicitText = policyExplicitText;
                    message[0].SignaturePolicy[qualifier].Organization = policyNoticeOrganization;
                    int numberCount = policyNoticeNumbers == null ? 0 : policyNoticeNumbers.Length;
                    for (int i = 0; i < numberCount; i++)
                    {
                        int number = message[0].SignaturePolicy[qualifier].AddNoticeNumber();
                        message[0].SignaturePolicy[qualifier][number] = policyNoticeNumbers[i];
                    }
                }
            }
            else
            {
                ApplyProfilePolicy(message);
            }
            if (!string.IsNullOrEmpty(commitments))
            {
                message[0].CommitmentTypeIndication.Included = true;
                message[0].CommitmentTypeIndication.Signed = true;
                string[] items = SBStrUtils.__Global.StringSplit(commitments, ',', true);
                int itemCount = items == null ? 0 : items.Length;
                for (int i = 0; i < itemCount; i++)
                {
                    if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfOrigin"))
                    {
                        message[0].CommitmentTypeIndication.ProofOfOrigin = true;
                    }
                    else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfReceipt"))
                    {
                        message[0].CommitmentTypeIndication.ProofOfReceipt = true;
                    }
                    else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfDelivery"))
                    {
                        message[0].CommitmentTypeIndication.ProofOfDelivery = true;
                    }
                    else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfSender"))
                    {
                        message[0].CommitmentTypeIndication.ProofOfSender = true;
                    }
                    else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfApproval"))
                    {
                        message[0].CommitmentTypeIndication.ProofOfApproval = true;
                    }
                    else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfCreation"))
                    {
                        message[0].CommitmentTypeIndication.ProofOfCreation = true;
                    }
                    else
                    {
                        message[0].CommitmentTypeIndication.CustomIdentifiers.Add(SBStrUtils.__Global.StrToOID(items[i]));
                    }
                }
            }
        }
        /// <summary>
        /// Connects the handler's remote-sign event to SignExternally. If the sender is not a
        /// TElPDFAdvancedPublicKeySecurityHandler, the cast gives null, and SignExternally then
        /// sends an empty hash algorithm and empty parameters.
        /// </summary>
        protected void HandleRemoteSign(object sender, byte[] data, ref byte[] signedData)
        {
            SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = sender as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
            signedData = SignExternally(handler, data);
        }
        /// <summary>
        /// Answers a timestamp request from the virtual file TSP client through the owner. The
        /// whole request stream is read from position 0 and converted to text with Di.Q.
        /// timestampResponse is cleared, and the owner receives a TimestampRequest notification.
        /// The response is used only if timestampResponse became non-empty while that notification
        /// ran, for example through the TimestampResponse name in s. It is then converted with
        /// Di.xS and written to responseStream.
        /// </summary>
        protected void HandleTimestampNeeded(object sender, System.IO.Stream requestStream, System.IO.Stream responseStream, ref bool success)
        {
            byte[] request = null;
            success = false;
            SBUtils.__Global.SetLength(ref request, (int)requestStream.Length);
            requestStream.Position = 0L;
            requestStream.Read(request, 0, request == null ? 0 : request.Length);
            string requestText = Di.Q(request, 0, request == null ? 0 : request.Length);
            timestampResponse = "";
            if (owner != null)
            {
                owner.FireNotification("TimestampRequest", requestText);
            }
            // success stays false when there is no owner, when no response was supplied, or when
            // converting or writing the response throws.
            if (!string.IsNullOrEmpty(timestampResponse))
            {
                try
                {
                    byte[] response = Di.xS(timestampResponse);
                    responseStream.Write(response, 0, response == null ? 0 : response.Length);
                    success = true;
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Called by the document when it prepares a signature widget. The signature name goes to
        /// signatureInfo.fN. autoWidget is held in lastSignatureWidget during the
        /// SignatureWidgetPrepare notification, so the owner can change it through the
        /// LastSignatureWidget name in s. The possibly changed value is written back before
        /// SetupWidget applies the widget settings.
        /// </summary>
        protected void HandlePrepareSignatureWidget(object sender, SBPDF.TElPDFSignature signature, ref bool autoWidget)
        {
            signatureInfo.fN(signature.SignatureName);
            lastSignatureWidget = autoWidget;
            if (owner != null)
            {
                owner.FireNotification("SignatureWidgetPrepare", "");
            }
            autoWidget = lastSignatureWidget;
            SetupWidget(signature);
            O(0, "PDFSigner.SignatureWidgetPrepare.PdfSignature", signature);
        }
        /// <summary>
        /// Registered with settings in the constructor. It forwards a TLS server certificate check
        /// to the owner; with no owner, the accept array is left as received.
        /// </summary>
        protected void HandleTLSCertValidate(string serverHost, string serverIP, bool[] accept)
        {
            if (owner != null)
            {
                owner.FireTLSCertValidate(serverHost, serverIP, accept);
            }
        }
        /// <summary>
        /// Forwards the decryption-info request to the owner with its cancel array; without an
        /// owner, the array is left as it came.
        /// </summary>
        protected override void os(bool[] cancel)
        {
            if (owner != null)
            {
                owner.FireDecryptionInfoNeeded(cancel);
            }
        }
        /// <summary>
        /// Passes the recipient's issuer name, serial number, subject key identifier and the
        /// certFound flag to the owner.
        /// </summary>
        protected override void e(string issuerRDN, byte[] serialNumber, byte[] subjectKeyIdentifier, bool certFound)
        {
            if (owner != null)
            {
                owner.FireRecipientFound(issuerRDN, serialNumber, subjectKeyIdentifier, certFound);
            }
        }
        /// <summary>
        /// Produces a signature value for remote signing by asking the owner through
        /// FireExternalSign. It derives a hash algorithm name and a semicolon-separated parameter
        /// string from the handler, and converts the data to text. When externalCrypto.O() is 3 or
        /// 4, the data is wrapped through ZX.w and the owner's reply is unwrapped through ZX.E
        /// before being converted back to bytes. With no owner, or when any step throws, the result
        /// is Di.w().
        /// </summary>
        protected byte[] SignExternally(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, byte[] data)
        {
            byte[] result;
            if (owner == null)
            {
                result = Di.w();
                return result;
            }
            try
            {
                string parameters = "";
                string hashAlgorithm = "";
                int certificateIndex;
                SBX509.TElX509Certificate certificate;
                if (handler != null)
                {
                    hashAlgorithm = ZX.xj(handler.HashAlgorithm);
                    // InputIsHash is the inverse of ExternalHashCalculation: when that flag is on,
                    // the string says 0. Example: with ExternalHashCalculation false, the PKCS1
                    // type and no PSS, the parameters are InputIsHash=1;Scheme=PKCS1.
                    if (handler.RemoteSigningParams.ExternalHashCalculation)
                    {
                        parameters = "InputIsHash=0";
                    }
                    else
                    {
                        parameters = "InputIsHash=1";
                    }
                    // A scheme is added only for PKCS1 remote signatures; the CMS type leaves just
                    // the InputIsHash part.
                    if (handler.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1)
                    {
                        if (handler.UsePSS)
                        {
                            parameters += ";Scheme=PSS";
                            // The certificate for the PSS parameters comes from the handler's
                            // CertStorage at RemoteSigningParams.CertificateIndex when that index
                            // is above 0, and from index 0 otherwise. With three stored
                            // certificates, an index of 2 picks the third one. An index of 5 is
                            // out of range, so ZX.xF receives null.
                            if (handler.RemoteSigningParams.CertificateIndex > 0)
                            {
                                certificateIndex = handler.RemoteSigningParams.CertificateIndex;
                            }
                            else
                            {
                                certificateIndex = 0;
                            }
                            if (certificateIndex >= 0 && handler.CertStorage != null && handler.CertStorage.Count > certificateIndex)
                            {
                                certificate = handler.CertStorage[certificateIndex];
                            }
                            else
                            {
                                certificate = null;
                            }
                            parameters += ZX.xF(certificate);
                        }
                        else
                        {
                            parameters += ";Scheme=PKCS1";
                        }
                    }
                }
                string dataText;
                // In modes 3 and 4 of externalCrypto.O(), the data text is wrapped with ZX.w
                // together with the empty key ID, the hash name and the parameters. Other modes
                // pass the Di.Q text directly.
                if (externalCrypto.O() == 3 || externalCrypto.O() == 4)
                {
                    dataText = ZX.w(externalCrypto, "", hashAlgorithm, parameters, Di.Q(data, 0, data == null ? 0 : data.Length));
                }
                else
                {
                    dataText = Di.Q(data, 0, data == null ? 0 : data.Length);
                }
                string[] signedData = Di.xf("");
                owner.FireExternalSign("", hashAlgorithm, parameters, dataText, signedData);

                if (externalCrypto.O() == 3 || externalCrypto.O() == 4)
                {
                    result = Di.xS(ZX.E(externalCrypto, Di.xR(signedData)));
                }
                else
                {
                    result = Di.xS(Di.xR(signedData));
                }
            }
            catch (Exception)
            {
                result = Di.w();
            }
            return result;
        }
        /// <summary>
        /// Builds a composite font for the signature widget from files in directory. The .ttf bytes
        /// become FontFile2 of a CID font descriptor. Metrics and the glyph map come from a .ufm
        /// file when Di.xu accepts its path. A font named FreeSerif without that file uses fixed
        /// metrics plus .w and .ctg files. The result is a composite font with Identity-H encoding
        /// and an identity ToUnicode map over a CIDFontType2 descendant, and all four objects are
        /// handed to widgetProps.
        /// </summary>
        protected void LoadFont(string directory, string name, SBPDF.TElPDFSignatureWidgetProps widgetProps)
        {
            byte[] cidToGidMap = null;
            SBPDF.TElPDFCompositeFont compositeFont = new SBPDF.TElPDFCompositeFont();
            SBPDF.TElPDFCIDFont cidFont = new SBPDF.TElPDFCIDFont();
            SBPDF.TElPDFCIDSystemInfo systemInfo = new SBPDF.TElPDFCIDSystemInfo();
            SBPDF.TElPDFCIDFontDescriptor descriptor = new SBPDF.TElPDFCIDFontDescriptor();
            string path;
            // A separator is appended when directory lacks a trailing one. For directory fonts and
            // name MyFont, the files read are fonts/MyFont.ttf and fonts/MyFont.ufm on a system
            // whose separator is /. An empty directory means bare file names are used.
            if (!string.IsNullOrEmpty(directory))
            {
                path = directory;
                if (!SBStrUtils.__Global.StringEndsWith(path, new string(SBStrUtils.__Global.GetPathSeparator(), 1)))
                {
                    path += new string(SBStrUtils.__Global.GetPathSeparator(), 1);
                }
            }
            else
            {
                path = "";
            }
            byte[] fontData = fQ.x(path + name + ".ttf");
            descriptor.FontFile2 = fontData;
            System.Globalization.NumberFormatInfo numberFormat;
            System.IO.StreamReader reader;
            string line;
            string[] parts;
            int code, width;
            if (Di.xu(path + name + ".ufm"))
            {
                // The map holds two bytes for each code from 0 to 65535, which is 131072 bytes,
                // and each glyph number is stored high byte first at code * 2. For example, a U
                // line with code 65 and glyph 36 writes 0 at index 130 and 36 at index 131, and
                // adds width entry 65.
                SBUtils.__Global.SetLength(ref cidToGidMap, 131072);
                // Flags start at 32 for .ufm-based fonts. 64 is added below when the truncated
                // italic angle is non-zero, and 1 when IsFixedPitch is true.
                descriptor.Flags = 32;
                // A fixed decimal point keeps ItalicAngle parsing independent of the current
                // culture; the other fields are parsed as integers with int.Parse.
                numberFormat = new System.Globalization.NumberFormatInfo();
                numberFormat.NumberDecimalSeparator = ".";
                reader = new System.IO.StreamReader(path + name + ".ufm");
                try
                {
                    for (; ; )
                    {
                        line = reader.ReadLine();
                        if (line == null)
                        {
                            break;
                        }
                        line = line.Trim();
                        if (line == "")
                        {
                            continue;
                        }
                        // Fields are split on single spaces, so the positional indexes below
                        // assume exactly one space between fields. A run of spaces produces empty
                        // parts and shifts the positions.
                        parts = line.Split(new char[] { ' ' });
                        if (parts.Length < 2)
                        {
                            continue;
                        }
                        if (parts[0] == "U")
                        {
                            // U lines need at least 11 parts. parts[1] is the code, parts[4] the
                            // width, parts[7] the glyph name and parts[10] the glyph number.
                            // parts[13], when present, is read as XHeight for code 88.
                            if (parts.Length < 11)
                            {
                                continue;
                            }
                            code = int.Parse(parts[1]);
                            width = int.Parse(parts[4]);
                            if (code >= 0)
                            {
                                int glyph = int.Parse(parts[10]);
                                // Only codes 0 to 65534 with a glyph number above 0 enter the map
                                // and the width table. Other U lines still take part in the
                                // missing-width check below.
                                if (code >= 0 && code < 65535 && glyph > 0)
                                {
                                    cidToGidMap[code * 2] = (byte)(glyph >> 8);
                                    cidToGidMap[code * 2 + 1] = (byte)(glyph & 255);
                                    cidFont.W.Add(code, width);
                                }
                                if (parts.Length > 13 && code == 88)
                                {
                                    descriptor.XHeight = int.Parse(parts[13]);
                                }
                            }
                            // The width of the first .notdef line becomes MissingWidth, and later
                            // .notdef lines do not change a non-zero value. 600 is used after the
                            // loop if none was found.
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
                            // Weight sets StemV to 120 for bold or black and to 70 otherwise, but
                            // only while StemV is still 0. An StdVW line always assigns StemV, so
                            // StdVW wins in either order unless its own value is 0.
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
                            // The angle is cast to int, which truncates toward zero, so -12.5 is
                            // stored as -12. An angle strictly between -1 and 1 becomes 0 and does
                            // not set the 64 flag.
                            descriptor.ItalicAngle = (int)double.Parse(parts[1], numberFormat);
                            if (descriptor.ItalicAngle != 0.0)
                            {
                                descriptor.Flags = descriptor.Flags | 64;
                            }
                        }
                        else if (parts[0] == "Ascender")
                        {
                            descriptor.Ascent = int.Parse(parts[1]);
                            // CapHeight defaults to the ascent when no CapHeight line has been
                            // read yet; a CapHeight line that appears later overwrites it.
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
                                descriptor.Flags = descriptor.Flags | 1;
                            }
                        }
                        else if (parts[0] == "FontBBox")
                        {
                            // FontBBox needs four numbers after the keyword. A shorter line is
                            // skipped and the box stays unchanged.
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
                }
                finally
                {
                    reader.Close();
                }
                if (descriptor.MissingWidth == 0)
                {
                    descriptor.MissingWidth = 600;
                }
                cidFont.CIDToGIDMapData = cidToGidMap;
            }
            else if (name == "FreeSerif")
            {
                descriptor.FontName = name;
                descriptor.Ascent = 1166;
                descriptor.Descent = -446;
                descriptor.CapHeight = 1166;
                descriptor.Flags = 32;
                descriptor.FontBBoxX1 = -672;
                descriptor.FontBBoxY1 = -446;
                descriptor.FontBBoxX2 = 1588;
                descriptor.FontBBoxY2 = 1166;
                descriptor.ItalicAngle = 0.0;
                descriptor.StemV = 70;
                descriptor.MissingWidth = 700;
                cidFont.DW = 700;
                reader = new System.IO.StreamReader(path + name + ".w");
                try
                {
                    for (; ; )
                    {
                        line = reader.ReadLine();
                        if (line == null)
                        {
                            break;
                        }
                        line = line.Trim();
                        if (line == "")
                        {
                            continue;
                        }
                        int space = line.IndexOf(' ');
                        if (space >= 0)
                        {
                            int first = int.Parse(line.Substring(0, space));
                            line = line.Substring(space + 1).Trim();
                            space = line.IndexOf(' ');
                            if (space >= 0)
                            {
                                int last = int.Parse(line.Substring(0, space));
                                width = int.Parse(line.Substring(space + 1));
                                cidFont.W.AddRange(first, last, width);
                            }
                            else
                            {
                                width = int.Parse(line);
                                cidFont.W.Add(first, width);
                            }
                        }
                    }
                }
                finally
                {
                    reader.Close();
                }
                // The .ctg file's bytes are used directly as the CID-to-GID map, in place of the
                // map the .ufm path builds.
                fontData = fQ.x(path + name + ".ctg");
                cidFont.CIDToGIDMapData = fontData;
            }
            compositeFont.BaseFont = descriptor.FontName;
            compositeFont.Encoding = "Identity-H";
            compositeFont.ResourceName = "T1_0";
            // The ToUnicode CMap maps each two-byte code from 0000 to FFFF to the same value, so
            // text drawn with Identity-H reads back as those code values. This matches the .ufm
            // path, where the glyph map is keyed by the code from each U line.
            compositeFont.ToUnicode = SBUtils.__Global.BytesOfString("%!PS-Adobe-3.0 Resource-CMap\r\n%%BeginResource: CMap " + name + "-Map-Name\r\n%%Title: (" + name + "-Map-Name Adobe UCS 0)\r\n" + "%%Version: 1\r\n" + "/CIDInit /ProcSet findresource begin\r\n" + "12 dict begin\r\n" + "begincmap\r\n" + "/CIDSystemInfo 3 dict dup begin\r\n" + "/Registry (Adobe) def\r\n" + "/Ordering (UCS) def\r\n" + "/Supplement 0 def\r\n" + "end def\r\n" + "/CMapName /" + name + "-Map-Name def\r\n" + "/CMapVersion 1 def\r\n" + "/CMapType 0 def\r\n" + "/WMode 0 def\r\n" + "1 begincodespacerange\r\n" + "<0000> <FFFF>\r\n" + "endcodespacerange\r\n" + "1 beginbfrange\r\n" + "<0000> <FFFF> <0000>\r\n" + "endbfrange\r\n" + "endcmap\r\n" + "CMapName currentdict /CMap defineresource pop\r\n" + "end\r\n" + "end\r\n" + "%%EndResource\r\n" + "%%EOF");
            compositeFont.DescendantFonts = cidFont;
            systemInfo.Registry = "Adobe";
            systemInfo.Ordering = "UCS";
            cidFont.Subtype = "CIDFontType2";
            cidFont.BaseFont = descriptor.FontName;
            cidFont.CIDSystemInfo = systemInfo;
            cidFont.FontDescriptor = descriptor;
            // The composite and CID fonts go through AddFont, and the system info and descriptor
            // go through AddFontObject.
            widgetProps.AddFont(compositeFont);
            widgetProps.AddFont(cidFont);
            widgetProps.AddFontObject(systemInfo);
            widgetProps.AddFontObject(descriptor);
        }
        /// <summary>
        /// Returns center when backgroundPosition has numeric value 0. Otherwise it returns the two
        /// offsets formatted by oB().oi and joined by a space, the form SetBackgroundPosition
        /// accepts.
        /// </summary>
        protected string GetBackgroundPosition()
        {
            if (backgroundPosition == 0)
            {
                return "center";
            }
            return oB().oi(backgroundOffsetX) + " " + oB().oi(backgroundOffsetY);
        }
        /// <summary>
        /// Parses the BackgroundPosition value. An empty value, center or centre selects centered
        /// placement. Anything else must split on spaces into exactly two parts; these are read as
        /// the X and Y offsets with 0.0 as the fallback, and placement switches to custom. For
        /// example, 15 30 sets X to 15 and Y to 30. A count other than two goes to Di.w.
        /// </summary>
        protected void SetBackgroundPosition(string value)
        {
            string position = Di.xq(Di.w(value));
            if (Di.N(position) || SBStrUtils.__Global.StringEquals(position, "center", true) || SBStrUtils.__Global.StringEquals(position, "centre", true))
            {
                backgroundPosition = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter;
                return;
            }
            string[] offsets = SBStrUtils.__Global.StringSplit(position, ' ', true);
            int count = offsets == null ? 0 : offsets.Length;
            if (count != 2)
            {
                Di.w(1048580, "Invalid value");
            }
            backgroundOffsetX = oB().O(offsets[0], 0.0);
            backgroundOffsetY = oB().O(offsets[1], 0.0);
            backgroundPosition = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCustom;
        }
        /// <summary>
        /// Reverse of SetPositionAnchor. centre is read back as center, and any anchor not named
        /// here, including ppaDefault, is reported as default.
        /// </summary>
        protected string GetPositionAnchor()
        {
            if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomLeft)
            {
                return "bottom-left";
            }
            if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomRight)
            {
                return "bottom-right";
            }
            if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaTopLeft)
            {
                return "top-left";
            }
            if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaTopRight)
            {
                return "top-right";
            }
            if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaCenter)
            {
                return "center";
            }
            return "default";
        }
        /// <summary>
        /// Accepts default or an empty value, center or centre, and the four corner names. Any
        /// other text goes to Di.w without assigning the anchor.
        /// </summary>
        protected void SetPositionAnchor(string value)
        {
            string anchor = Di.xq(Di.w(value));
            if (Di.N(anchor) || SBStrUtils.__Global.StringEquals(anchor, "default", true))
            {
                positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaDefault;
            }
            else if (SBStrUtils.__Global.StringEquals(anchor, "center", true) || SBStrUtils.__Global.StringEquals(anchor, "centre", true))
            {
                positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaCenter;
            }
            else if (SBStrUtils.__Global.StringEquals(anchor, "bottom-left", true))
            {
                positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomLeft;
            }
            else if (SBStrUtils.__Global.StringEquals(anchor, "bottom-right", true))
            {
                positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomRight;
            }
            else if (SBStrUtils.__Global.StringEquals(anchor, "top-left", true))
            {
                positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaTopLeft;
            }
            else if (SBStrUtils.__Global.StringEquals(anchor, "top-right", true))
            {
                positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaTopRight;
            }
            else
            {
                Di.w(1048580, "Invalid value");
            }
        }
        /// <summary>
        /// Configures either TSP client before use. The hash algorithm comes from tspHashAlgorithm
        /// when set, and from signatureInfo's hash name otherwise. The request policy OID is set
        /// only when tspReqPolicy is non-empty. Both clients live as long as this object, and
        /// nothing in this class resets a policy already set on a client.
        /// </summary>
        protected void SetupTspClient(SBTSPClient.TElCustomTSPClient client)
        {
            if (string.IsNullOrEmpty(tspHashAlgorithm))
            {
                client.HashAlgorithm = ZX.xu(cu().rT());
            }
            else
            {
                client.HashAlgorithm = ZX.xu(tspHashAlgorithm);
            }
            if (!string.IsNullOrEmpty(tspReqPolicy))
            {
                client.ReqPolicy = SBStrUtils.__Global.StrToOID(tspReqPolicy);
            }
        }
        public string V()
        {
            return dtx;
        }
        public void I(string value)
        {
            dtx = value;
        }
        public System.IO.Stream D()
        {
            return dtz;
        }
        public void N(System.IO.Stream value)
        {
            dtz = value;
        }
        /// <summary>
        /// Returns dub, which each signing run, update and async completion resets at its start.
        /// </summary>
        public byte[] q()
        {
            return dub;
        }
        public mA N()
        {
            return signingCertificate;
        }
        /// <summary>
        /// Replaces the signing certificate. The previous mA goes through Di.L. A non-null value is
        /// not stored itself: a fresh mA is created and the value's at_ is cloned into it. Passing
        /// null leaves the field as Di.L returned it.
        /// </summary>
        public void K(mA value)
        {
            object temp = signingCertificate;
            Di.L(ref temp);
            signingCertificate = (mA)temp;
            if (value != null)
            {
                signingCertificate = new mA();
                value.at_.Clone((SBX509.TElX509Certificate)signingCertificate.at_, true);
            }
        }
        public lX w()
        {
            return signingChainRef;
        }
        /// <summary>
        /// Sets the signing chain. The internal signingChain object is kept and refilled through
        /// tW, and a non-null value makes signingChainRef point at it. Null empties it and sets
        /// signingChainRef to null, so w() then returns null while SignDocument finds an empty
        /// chain. Passing back the object that w() returned is ignored.
        /// </summary>
        public void Z(lX value)
        {
            if ((object)value != (object)signingChainRef && (object)value != (object)signingChain)
            {
                if (value != null)
                {
                    signingChain.tW((DQ)value);
                    signingChainRef = signingChain;
                }
                else
                {
                    signingChain.Clear();
                    signingChainRef = null;
                }
            }
        }
        public string g()
        {
            return timestampServer;
        }
        public void XO(string value)
        {
            timestampServer = value;
        }
        public vBW BH()
        {
            return signatureInfo;
        }
        /// <summary>
        /// The incoming value is passed to tG on the existing signatureInfo. The field keeps the
        /// instance created in the constructor.
        /// </summary>
        public void XX(vBW value)
        {
            signatureInfo.tG((Dy)value);
        }
        public int BB()
        {
            return signatureIndex;
        }
        public void XV(int value)
        {
            signatureIndex = value;
        }
        public bool Bc()
        {
            return offlineMode;
        }
        public void XM(bool value)
        {
            offlineMode = value;
        }
        public int BF()
        {
            return emptyFieldIndex;
        }
        public void XG(int value)
        {
            emptyFieldIndex = value;
        }
        public string BP()
        {
            return emptyFieldName;
        }
        public void XQ(string value)
        {
            emptyFieldName = value;
        }
        public string Bt()
        {
            return asyncDocumentId;
        }
        public void XW(string value)
        {
            asyncDocumentId = value;
        }
        /// <summary>
        /// The accessors from here to Xc read and write values held in settings rather than fields
        /// of this class.
        /// </summary>
        public int BY()
        {
            return settings.cq();
        }
        public void Xa(int value)
        {
            settings.dh(value);
        }
        public bool Be()
        {
            return settings.cl();
        }
        public void Xl(bool value)
        {
            settings.dt(value);
        }
        public string BV()
        {
            return signatureInfo.Mz();
        }
        public void XF(string value)
        {
            signatureInfo.fx(value);
        }
        public lX BD()
        {
            return settings.S();
        }
        public void XR(lX value)
        {
            settings.O(value);
        }
        public lX Bq()
        {
            return settings.cc();
        }
        public void Xp(lX value)
        {
            settings.j(value);
        }
        public lX Ba()
        {
            return settings.ct();
        }
        public void XB(lX value)
        {
            settings.x(value);
        }
        public lN BX()
        {
            return settings.cO();
        }
        public void XD(lN value)
        {
            settings.I(value);
        }
        public lU Bl()
        {
            return settings.cJ();
        }
        public void Xc(lU value)
        {
            settings.Z(value);
        }
        /// <summary>
        /// Bk/Xh and BN/Xu all use includeRevocationInfo, so the EmbedRevocationInfo and
        /// IncludeRevocationInfo properties always agree.
        /// </summary>
        public bool Bk()
        {
            return includeRevocationInfo;
        }
        public void Xh(bool value)
        {
            includeRevocationInfo = value;
        }
        public bool BN()
        {
            return includeRevocationInfo;
        }
        public void Xu(bool value)
        {
            includeRevocationInfo = value;
        }
        public bool Bm()
        {
            return deepValidation;
        }
        public void XY(bool value)
        {
            deepValidation = value;
        }
        public bool BJ()
        {
            return autoCollectRevocationInfo;
        }
        public void XS(bool value)
        {
            autoCollectRevocationInfo = value;
        }
        public bool Bw()
        {
            return settings.cH();
        }
        public void XI(bool value)
        {
            settings.dm(value);
        }
        public bool Bi()
        {
            return includeRevocationInfoToAdbeAttribute;
        }
        public void XJ(bool value)
        {
            includeRevocationInfoToAdbeAttribute = value;
        }
        /// <summary>
        /// Returns the strategy as a number from 0 to 3, in the same order XN accepts them. An enum
        /// value outside those four reads as 0.
        /// </summary>
        public int Bg()
        {
            switch ((int)sizeEstimationStrategy)
            {
                case 0:
                    return 0;
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 3:
                    return 3;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Accepts 0 for basic, 1 for smart, 2 for smart with a trial timestamp and 3 for
        /// predefined size. Other numbers go to Di.w without assigning the stored strategy.
        /// </summary>
        public void XN([DX("PDFSignatureSizeEstimationStrategy")] int value)
        {
            switch (value)
            {
                case 0:
                    sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesBasic;
                    break;
                case 1:
                    sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
                    break;
                case 2:
                    sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp;
                    break;
                case 3:
                    sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize;
                    break;
                default:
                    Di.w(1048580, "Unsupported signature size estimation strategy");
                    break;
            }
        }
        public int Bs()
        {
            return predefinedSignatureSize;
        }
        public void Xe(int value)
        {
            predefinedSignatureSize = value;
        }
        public int Bu()
        {
            return extraSpace;
        }
        public void Xt(int value)
        {
            extraSpace = value;
        }
        public bool BR()
        {
            return ignoreTimestampFailure;
        }
        public void XK(bool value)
        {
            ignoreTimestampFailure = value;
        }
        public Zc Bo()
        {
            return externalCrypto;
        }
        public Wm Bz()
        {
            return settings.cv();
        }
        public WE cH()
        {
            return settings.cR();
        }
        public Wf cB()
        {
            return settings.cp();
        }
        public lX cc()
        {
            return settings.N();
        }
        public void XZ(lX value)
        {
            settings.g(value);
        }
        public lX cF()
        {
            return settings.x();
        }
        public string cP()
        {
            return signatureInfo.Pz();
        }
        public string ct()
        {
            return signatureProfile;
        }
        public void VO(string value)
        {
            signatureProfile = value;
        }
        /// <summary>
        /// Reads an option by name as a string. settings.tQ is asked first, so a name that settings
        /// handles never reaches the list below. The rest is a chain of name comparisons whose
        /// values are converted through oB().oi, and unknown names go to base.td. Some entries have
        /// aliases, such as three names for IncludeRevocationInfo and FontX for FontSizeX.
        /// </summary>
        protected override string td(string name)
        {
            int index = 0;
            string propertyName = null;
            string result = default;
            if (settings.tQ(name))
            {
                result = settings.tX(name);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true))
            {
                result = oB().oi(settings.cl());
            }
            else if (SBStrUtils.__Global.StringEquals(name, "IncludeKnownRevocationInfoToSignature", true) || SBStrUtils.__Global.StringEquals(name, "IncludeKnownRevInfoToSignature", true) || SBStrUtils.__Global.StringEquals(name, "IncludeRevocationInfo", true))
            {
                result = oB().oi(IncludeRevocationInfo);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "DeepValidation", true))
            {
                result = oB().oi(DeepValidation);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "AutoCollectRevocationInfo", true))
            {
                result = oB().oi(AutoCollectRevocationInfo);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "IncludeRevocationInfoToAdbeAttribute", true))
            {
                result = oB().oi(IncludeRevocationInfoToAdbeAttribute);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SignatureSizeEstimationStrategy", true))
            {
                result = oB().oi((long)SignatureSizeEstimationStrategy);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PredefinedSignatureSize", true))
            {
                result = oB().oi((long)PredefinedSignatureSize);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "ExtraSpace", true))
            {
                result = oB().oi((long)ExtraSpace);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "IgnoreTimestampFailure", true))
            {
                result = oB().oi(IgnoreTimestampFailure);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "UsePSS", true))
            {
                result = oB().oi(usePSS);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "EmptyFullFieldName", true))
            {
                result = oB().oi(EmptyFieldName);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PolicyURI", true))
            {
                result = oB().oi(policyUri);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PolicyUNOrganization", true))
            {
                result = oB().oi(policyNoticeOrganization);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PolicyUNNumbers", true))
            {
                result = oB().oi(policyNoticeNumbers);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PolicyExplicitText", true))
            {
                result = oB().oi(policyExplicitText);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "Commitments", true))
            {
                result = oB().oi(commitments);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CustomTextCount", true))
            {
                // CustomTextCount is tested before the CustomText prefix branch because it also
                // starts with CustomText. Otherwise it would be parsed as an indexed entry.
                result = oB().oi((long)signatureInfo.el_.WidgetProps.CustomText.Count);
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "CustomText", true))
            {
                // The first 10 characters, which spell CustomText, are removed. viv.V then splits
                // the rest into an index and a property name using the current entry count. An
                // empty property name means Text.
                string suffix = SBStrUtils.__Global.StringRemove(name, 0, 10);
                viv.V(suffix, signatureInfo.el_.WidgetProps.CustomText.Count, ref index, ref propertyName);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "Text") || SBStrUtils.__Global.StringIsEmpty(propertyName))
                {
                    result = oB().oi(signatureInfo.el_.WidgetProps.CustomText[index].Text);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "FontSizeX") || SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "FontX"))
                {
                    result = oB().oi(signatureInfo.el_.WidgetProps.CustomText[index].FontSizeX);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "FontSizeY") || SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "FontY"))
                {
                    result = oB().oi(signatureInfo.el_.WidgetProps.CustomText[index].FontSizeY);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "X"))
                {
                    result = oB().oi(signatureInfo.el_.WidgetProps.CustomText[index].X);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "Y"))
                {
                    result = oB().oi(signatureInfo.el_.WidgetProps.CustomText[index].Y);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "FontResourceName") || SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "ResourceName"))
                {
                    result = oB().oi(signatureInfo.el_.WidgetProps.CustomText[index].FontResourceName);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "CustomData") || SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "Data"))
                {
                    result = oB().oi(signatureInfo.el_.WidgetProps.CustomText[index].CustomData);
                }
                else
                {
                    Di.w(1048580, "Invalid property name");
                }
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TransparentColor", true))
            {
                result = oB().oi((long)transparentColor);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TransparentColorX", true))
            {
                result = oB().oi((long)transparentColorX);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TransparentColorY", true))
            {
                result = oB().oi((long)transparentColorY);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TransparentColorDelta", true))
            {
                result = oB().oi((long)transparentColorDelta);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TextObjEncoding", true))
            {
                result = oB().oi((long)textObjEncoding);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "FontDir", true))
            {
                result = oB().oi(fontDir);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "FontName", true))
            {
                result = oB().oi(fontName);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CollectRevInfoForTimestamps", true))
            {
                result = oB().oi(collectRevInfoForTimestamps);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "AssemblyOptions", true))
            {
                result = oB().oi(vXy.N(assemblyOptions));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SignatureOptions", true))
            {
                result = oB().oi(vXy.M(signatureOptions));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PAdESOptions", true))
            {
                result = oB().oi(vXy.j(padesOptions));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "ExtensionIdentifierMode", true))
            {
                result = oB().oi(vXy.D(extensionIdentifierMode));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "UseLegacyVisualStyle", true))
            {
                result = oB().oi(useLegacyVisualStyle);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "AutoRotateSignature", true))
            {
                result = oB().oi(autoRotateSignature);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PositionAnchor", true))
            {
                result = oB().oi(GetPositionAnchor());
            }
            else if (SBStrUtils.__Global.StringEquals(name, "BackgroundPosition", true))
            {
                result = oB().oi(GetBackgroundPosition());
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SchemeParams", true))
            {
                result = oB().oi(schemeParams);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "AsyncDocumentID", true))
            {
                result = oB().oi(asyncDocumentId);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true))
            {
                result = oB().oi(timestampResponse);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "LastSignatureWidget", true))
            {
                result = oB().oi(lastSignatureWidget);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "UpdateKind", true))
            {
                result = oB().oi(updateKind);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true))
            {
                result = oB().oi(tspHashAlgorithm);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true))
            {
                result = oB().oi(tspReqPolicy);
            }
            else
            {
                result = base.td(name);
            }
            return result;
        }
        /// <summary>
        /// Writes an option by name from a string, mirroring td. settings.tQ is checked first, most
        /// entries convert the value through oB() with the current value as the fallback, and
        /// unknown names go to base.s. Several entries apply extra rules to the stored values,
        /// described below.
        /// </summary>
        protected override void s(string name, string value)
        {
            int index = 0;
            string propertyName = null;
            if (settings.tQ(name))
            {
                settings.to(name, value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true))
            {
                settings.dt(oB().b(value, settings.cl()));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "IncludeKnownRevocationInfoToSignature", true) || SBStrUtils.__Global.StringEquals(name, "IncludeKnownRevInfoToSignature", true) || SBStrUtils.__Global.StringEquals(name, "IncludeRevocationInfo", true))
            {
                IncludeRevocationInfo = oB().b(value, IncludeRevocationInfo);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "DeepValidation", true))
            {
                DeepValidation = oB().b(value, DeepValidation);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "AutoCollectRevocationInfo", true))
            {
                AutoCollectRevocationInfo = oB().b(value, AutoCollectRevocationInfo);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "IncludeRevocationInfoToAdbeAttribute", true))
            {
                IncludeRevocationInfoToAdbeAttribute = oB().b(value, IncludeRevocationInfoToAdbeAttribute);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SignatureSizeEstimationStrategy", true))
            {
                SignatureSizeEstimationStrategy = oB().tY(value, SignatureSizeEstimationStrategy);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PredefinedSignatureSize", true))
            {
                PredefinedSignatureSize = oB().tY(value, PredefinedSignatureSize);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "ExtraSpace", true))
            {
                ExtraSpace = oB().tY(value, ExtraSpace);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "IgnoreTimestampFailure", true))
            {
                IgnoreTimestampFailure = oB().b(value, IgnoreTimestampFailure);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "UsePSS", true))
            {
                // Unlike most boolean entries here, UsePSS uses false as its fallback instead of
                // its current value.
                usePSS = oB().b(value, false);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "EmptyFullFieldName", true))
            {
                EmptyFieldName = oB().A(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PolicyURI", true))
            {
                policyUri = oB().A(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PolicyUNOrganization", true))
            {
                policyNoticeOrganization = oB().A(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PolicyUNNumbers", true))
            {
                policyNoticeNumbers = oB().U(value, new int[0]);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PolicyExplicitText", true))
            {
                policyExplicitText = oB().A(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "Commitments", true))
            {
                commitments = oB().A(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CustomTextCount", true))
            {
                // CustomTextCount resizes the list to the requested count. Missing entries are
                // added with empty text and the values 1.0, 1.0 and 7.0, and surplus entries are
                // deleted from the end. Setting 3 on a list of one entry adds two; setting 0
                // removes all entries.
                int count = oB().tY(value, 0);
                while (count > signatureInfo.el_.WidgetProps.CustomText.Count)
                {
                    signatureInfo.el_.WidgetProps.CustomText.Add("", 1.0, 1.0, 7.0);
                }
                while (count < signatureInfo.el_.WidgetProps.CustomText.Count)
                {
                    signatureInfo.el_.WidgetProps.CustomText.Delete(signatureInfo.el_.WidgetProps.CustomText.Count - 1);
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "CustomText", true))
            {
                string suffix = SBStrUtils.__Global.StringRemove(name, 0, 10);
                viv.V(suffix, signatureInfo.el_.WidgetProps.CustomText.Count, ref index, ref propertyName);
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "Text") || SBStrUtils.__Global.StringIsEmpty(propertyName))
                {
                    signatureInfo.el_.WidgetProps.CustomText[index].Text = oB().A(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "FontSizeX") || SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "FontX"))
                {
                    signatureInfo.el_.WidgetProps.CustomText[index].FontSizeX = oB().O(value, 0.0);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "FontSizeY") || SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "FontY"))
                {
                    signatureInfo.el_.WidgetProps.CustomText[index].FontSizeY = oB().O(value, 0.0);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "X"))
                {
                    signatureInfo.el_.WidgetProps.CustomText[index].X = oB().O(value, 0.0);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "Y"))
                {
                    signatureInfo.el_.WidgetProps.CustomText[index].Y = oB().O(value, 0.0);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "FontResourceName") || SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "ResourceName"))
                {
                    signatureInfo.el_.WidgetProps.CustomText[index].FontResourceName = oB().A(value);
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "CustomData") || SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "Data"))
                {
                    signatureInfo.el_.WidgetProps.CustomText[index].CustomData = oB().A(value);
                }
                else
                {
                    Di.w(1048580, "Invalid property name");
                }
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TransparentColor", true))
            {
                // Setting a transparent color other than -1 clears both pixel coordinates to -1.
                // -1 is also the fallback when the value cannot be converted.
                transparentColor = oB().tY(value, -1);
                if (transparentColor != -1)
                {
                    transparentColorX = -1;
                    transparentColorY = -1;
                }
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TransparentColorX", true))
            {
                // A coordinate of 0 or more sets the other coordinate to 0 if it was still -1, and
                // a negative value resets both to -1. Example: with both at -1, setting
                // TransparentColorX to 5 gives X 5 and Y 0.
                transparentColorX = oB().tY(value, -1);
                if (transparentColorX > -1)
                {
                    if (transparentColorY == -1)
                    {
                        transparentColorY = 0;
                    }
                }
                else
                {
                    transparentColorX = -1;
                    transparentColorY = -1;
                }
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TransparentColorY", true))
            {
                transparentColorY = oB().tY(value, -1);
                if (transparentColorY > -1)
                {
                    if (transparentColorX == -1)
                    {
                        transparentColorX = 0;
                    }
                }
                else
                {
                    transparentColorX = -1;
                    transparentColorY = -1;
                }
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TransparentColorDelta", true))
            {
                // Negative deltas are clamped to 0.
                transparentColorDelta = oB().tY(value, 0);
                if (transparentColorDelta < 0)
                {
                    transparentColorDelta = 0;
                }
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TextObjEncoding", true))
            {
                textObjEncoding = oB().tY(value, textObjEncoding);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "FontDir", true))
            {
                fontDir = oB().A(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "FontName", true))
            {
                fontName = oB().A(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CollectRevInfoForTimestamps", true))
            {
                collectRevInfoForTimestamps = oB().b(value, collectRevInfoForTimestamps);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "AssemblyOptions", true))
            {
                assemblyOptions = vXy.T(oB().A(value));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SignatureOptions", true))
            {
                signatureOptions = vXy.q(oB().A(value));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PAdESOptions", true))
            {
                padesOptions = vXy.b(oB().A(value));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "ExtensionIdentifierMode", true))
            {
                extensionIdentifierMode = vXy.x(oB().A(value));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "UseLegacyVisualStyle", true))
            {
                useLegacyVisualStyle = oB().b(value, useLegacyVisualStyle);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "AutoRotateSignature", true))
            {
                autoRotateSignature = oB().b(value, autoRotateSignature);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PositionAnchor", true))
            {
                // Anchor and background texts are checked by SetPositionAnchor and
                // SetBackgroundPosition, which pass text they cannot use to Di.w.
                SetPositionAnchor(oB().A(value));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "BackgroundPosition", true))
            {
                SetBackgroundPosition(oB().A(value));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SchemeParams", true))
            {
                schemeParams = oB().A(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "AsyncDocumentID", true))
            {
                asyncDocumentId = oB().A(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true))
            {
                // A value set here while the TimestampRequest notification runs is what
                // HandleTimestampNeeded reads back as the response.
                timestampResponse = oB().A(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "LastSignatureWidget", true))
            {
                // A value set here while the SignatureWidgetPrepare notification runs is written
                // back into autoWidget by HandlePrepareSignatureWidget.
                lastSignatureWidget = oB().b(value, lastSignatureWidget);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "UpdateKind", true))
            {
                updateKind = oB().A(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true))
            {
                tspHashAlgorithm = oB().A(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true))
            {
                tspReqPolicy = oB().A(value);
            }
            else
            {
                base.s(name, value);
            }
        }
        /// <summary>
        /// Creates the signer with its defaults. owner is set only when parent is a vXv.
        /// signatureInfo and settings are created with their callbacks, and one HTTPS client is
        /// passed both to settings and to the HTTP TSP client. The file TSP client copies the HTTP
        /// client's initial hash algorithm and sends its requests to HandleTimestampNeeded.
        /// emptyFieldIndex starts at -1, which adds a new field, and the three transparent color
        /// values also start at -1.
        /// </summary>
        public vXH(object parent, object context) : base(parent, context)
        {
            if (parent is vXv)
            {
                owner = (vXv)parent;
            }
            viv.I();
            signatureInfo = new vBW();
            signatureInfo.fp(new fy(OnSignatureInfoChanged));
            settings = new ls();
            settings.H(new lP(HandleTLSCertValidate));
            // dm(false) sets the value read back through Bw, so ForceCompleteChainValidation
            // starts off.
            settings.dm(false);
            httpTspClient = new SBHTTPTSPClient.TElHTTPTSPClient();
            httpClient = new SBHTTPSClient.TElHTTPSClient();
            httpClient.AutoValidateCertificates = true;
            settings.c(httpClient);
            httpTspClient.HTTPClient = httpClient;
            httpTspClient.HashAlgorithm = 28932;
            fileTspClient = new SBTSPClient.TElFileTSPClient((SBBaseClasses.TSBComponentBase)null);
            // SetupTspClient overwrites this hash algorithm on both clients before each use in
            // SignDocument, SignAsyncEnd and Update.
            fileTspClient.HashAlgorithm = httpTspClient.HashAlgorithm;
            fileTspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(HandleTimestampNeeded);
            signingCertificate = null;
            signingChain = new lX();
            signingChainRef = signingChain;
            validationCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
            timestampServer = "";
            includeRevocationInfo = false;
            // deepValidation starts true, which level 3 in ApplySignatureLevel requires.
            deepValidation = true;
            autoCollectRevocationInfo = true;
            includeRevocationInfoToAdbeAttribute = true;
            signatureProfile = "";
            schemeParams = "";
            sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
            predefinedSignatureSize = 0;
            extraSpace = 0;
            ignoreTimestampFailure = false;
            usePSS = false;
            signatureIndex = 0;
            offlineMode = false;
            emptyFieldIndex = -1;
            emptyFieldName = "";
            policyUri = "";
            policyNoticeOrganization = "";
            policyNoticeNumbers = new int[0];
            policyExplicitText = "";
            commitments = "";
            externalCrypto = new Zc();
            transparentColor = -1;
            transparentColorX = -1;
            transparentColorY = -1;
            transparentColorDelta = 0;
            textObjEncoding = 0;
            fontDir = "";
            fontName = "";
            collectRevInfoForTimestamps = false;
            assemblyOptions = 1;
            signatureOptions = 0;
            padesOptions = 33;
            extensionIdentifierMode = SBPAdES.TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
            useLegacyVisualStyle = true;
            autoRotateSignature = false;
            positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaDefault;
            backgroundPosition = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter;
            backgroundOffsetX = 0.0;
            backgroundOffsetY = 0.0;
            asyncDocumentId = "";
            timestampResponse = "";
            lastSignatureWidget = true;
            // Any updateKind other than TimestampOnly selects the Update branch in cD.
            updateKind = "default";
            tspHashAlgorithm = "";
            tspReqPolicy = "";
            AZ.D().x();
        }
        /// <summary>
        /// Tears down the objects this class created: the external crypto settings, the HTTP TSP
        /// client, the shared HTTP client, the file TSP client, signatureInfo, the signing
        /// certificate and chain, the validation storage and settings. Each goes through Di.L by
        /// reference before base.oh() runs.
        /// </summary>
        public override void oh()
        {
            object temp = externalCrypto;
            Di.L(ref temp);
            externalCrypto = (Zc)temp;
            temp = httpTspClient;
            Di.L(ref temp);
            httpTspClient = (SBHTTPTSPClient.TElHTTPTSPClient)temp;
            temp = httpClient;
            Di.L(ref temp);
            httpClient = (SBHTTPSClient.TElHTTPSClient)temp;
            temp = fileTspClient;
            Di.L(ref temp);
            fileTspClient = (SBTSPClient.TElFileTSPClient)temp;
            temp = signatureInfo;
            Di.L(ref temp);
            signatureInfo = (vBW)temp;
            temp = signingCertificate;
            Di.L(ref temp);
            signingCertificate = (mA)temp;
            temp = signingChain;
            Di.L(ref temp);
            signingChain = (lX)temp;
            temp = validationCertStorage;
            Di.L(ref temp);
            validationCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)temp;
            temp = settings;
            Di.L(ref temp);
            settings = (ls)temp;
            base.oh();
        }
        /// <summary>
        /// Synchronous signing with the local signing certificate; the empty string SignDocument
        /// returns is discarded.
        /// </summary>
        [fZ("Sign")]
        public void cY()
        {
            SignDocument(false, false);
        }
        /// <summary>
        /// Synchronous signing in which the signature value is produced by the owner through
        /// HandleRemoteSign and SignExternally.
        /// </summary>
        [fZ("SignExternal")]
        public void ce()
        {
            SignDocument(true, false);
        }
        /// <summary>
        /// Starts a DC asynchronous signature and returns its state serialized as JSON or XML text.
        /// SignAsyncEnd completes it from the reply.
        /// </summary>
        [fZ("SignAsyncBegin")]
        public string cV()
        {
            return SignDocument(false, true);
        }
        /// <summary>
        /// Completes an asynchronous signature from asyncReply. ZO.m turns the reply into a state,
        /// using asyncDocumentId and JSON mode when externalCrypto.O() is 4. A new document and
        /// handler are created, and the timestamp client is chosen by the same prefix rules as in
        /// SignDocument. CompleteAsyncOperation then receives dtv, the state and the handler.
        /// OpenDocument and FinishDocument are not used here. The handler, state and dtu go through
        /// Di.L in the finally block, and b receives success.
        /// </summary>
        [fZ("SignAsyncEnd")]
        public void VX(string asyncReply)
        {
            dub = Di.w();
            ((vBZ)this).V();
            SBDC.TElDCAsyncState state = ZO.m(asyncReply, asyncDocumentId, externalCrypto.O() == 4);
            dtu = new SBPDF.TElPDFDocument();
            SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
            bool success = false;
            try
            {
                try
                {
                    if (!Di.N(timestampServer))
                    {
                        if (SBStrUtils.__Global.StringStartsWith(timestampServer, "http://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true))
                        {
                            httpTspClient.URL = timestampServer;
                            SetupTspClient(httpTspClient);
                            handler.TSPClient = httpTspClient;
                            // Unlike SignDocument, only tz is applied to the HTTP client here;
                            // settings.U() is not reset.
                            tz(httpClient);
                        }
                        else if (SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
                        {
                            SetupTspClient(fileTspClient);
                            ZX.e(fileTspClient, timestampServer, signatureInfo.rT());
                            handler.TSPClient = fileTspClient;
                        }
                        else
                        {
                            Di.w(1048584, "Unsupported timestamp type");
                        }
                    }
                    else
                    {
                        handler.TSPClient = null;
                    }
                    O(0, "PDFSigner.BeforeCompleteAsync.SecurityHandler", handler);
                    O(0, "PDFSigner.BeforeCompleteAsync.PDFDocument", dtu);
                    dtu.CompleteAsyncOperation(dtv, state, handler);
                    success = true;
                }
                catch (Exception ex)
                {
                    fQ.S(ex, "Failed to sign the file");
                }
            }
            finally
            {
                object temp = handler;
                Di.L(ref temp);
                handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)temp;
                temp = state;
                Di.L(ref temp);
                state = (SBDC.TElDCAsyncState)temp;
                temp = dtu;
                Di.L(ref temp);
                dtu = (SBPDF.TElPDFDocument)temp;
                b(success);
            }
        }
        /// <summary>
        /// Updates an existing signature at signatureIndex instead of adding one. After opening the
        /// document and sending the DocumentLoaded notification, it checks that the index is below
        /// SignatureCount and that the signature uses a TElPDFAdvancedPublicKeySecurityHandler. It
        /// prepares that handler with SetupHandler. It then either timestamps the signature when
        /// updateKind is TimestampOnly, or calls Update and may append a document timestamp.
        /// FinishDocument runs in a finally block with the success flag, closing the document
        /// synchronously.
        /// </summary>
        [fZ("Update")]
        public void cD()
        {
            bool success = false;
            dub = Di.w();
            OpenDocument();
            try
            {
                T();
                if (owner != null)
                {
                    owner.FireNotification("DocumentLoaded", "");
                }
                if (dtu.SignatureCount <= signatureIndex)
                {
                    Di.w(26214408, "The file is not signed");
                }
                SBPDF.TElPDFSignature signature = dtu.get_Signatures(signatureIndex);
                if (!(signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler))
                {
                    Di.w(26214409, "Cannot update this type of signature");
                }
                SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
                SetupHandler(handler, false);
                handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
                handler.IgnoreChainValidationErrors = settings.cl();
                handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
                // The two .Update profile names force automatic revocation collection on,
                // overriding the value copied just above.
                if (SBStrUtils.__Global.StringEquals(signatureProfile, "PAdES.BASELINE-LT.Update", true) || SBStrUtils.__Global.StringEquals(signatureProfile, "PAdES.BASELINE-LTA.Update", true))
                {
                    handler.AutoCollectRevocationInfo = true;
                }
                if (includeRevocationInfo)
                {
                    FillCustomRevocationInfo(handler.CustomRevocationInfo);
                }
                string tsaUrl;

                // Example: with updateKind TimestampOnly, profile PAdES.BASELINE-LTA.Update and no
                // timestampServer, the fixed HTTPS server is used and the existing signature gets
                // a timestamp, provided it has none yet. With any other updateKind, the same
                // settings call Update and then append a new document timestamp signature using
                // that server.
                if (SBStrUtils.__Global.StringEquals(updateKind, "TimestampOnly", true))
                {
                    tsaUrl = timestampServer;
                    if (Di.N(tsaUrl) && SBStrUtils.__Global.StringEquals(signatureProfile, "PAdES.BASELINE-LTA.Update", true))
                    {
                        tsaUrl = "https://freetsa.org/tsr";
                    }
                    if (Di.N(tsaUrl))
                    {
                        Di.w(26214411, "No timestamp server specified");
                    }
                    // In this mode, a signature that already carries a timestamp is refused.
                    if (handler.TimestampCount > 0)
                    {
                        Di.w(26214409, "Cannot update this type of signature");
                    }

                    if (!SBStrUtils.__Global.StringStartsWith(tsaUrl, "http://", true) && !SBStrUtils.__Global.StringStartsWith(tsaUrl, "https://", true))
                    {
                        if (SBStrUtils.__Global.StringStartsWith(tsaUrl, "virtual://", true))
                        {
                            SetupTspClient(fileTspClient);

                            ZX.e(fileTspClient, tsaUrl, cu().rT());
                            handler.TSPClient = fileTspClient;
                        }
                        else
                        {
                            Di.w(1048584, "Unsupported timestamp type");
                        }
                    }
                    else
                    {
                        httpTspClient.URL = tsaUrl;
                        SetupTspClient(httpTspClient);
                        handler.TSPClient = httpTspClient;
                        // HashAlgorithm is set after SetupTspClient, so in Update the HTTP client
                        // uses signatureInfo's hash name even when tspHashAlgorithm is set; the
                        // appended timestamp below does the same.
                        httpTspClient.HashAlgorithm = ZX.xu(cu().rT());
                        settings.U().jW();
                        settings.U(httpClient);

                    }
                    dtu.AssemblyOptions = assemblyOptions;
                    handler.PAdESOptions = padesOptions;
                    handler.ExtensionIdentifierMode = extensionIdentifierMode;
                    signature.Options = signatureOptions;
                    signature.UseHexEncoding = textObjEncoding == 2;
                    if (!string.IsNullOrEmpty(signatureInfo.Mc()))
                    {
                        handler.CustomName = signatureInfo.Mc();
                    }
                    else
                    {
                        handler.CustomName = "Adobe.PPKLite";
                    }
                    handler.OfflineMode = offlineMode;
                    handler.HashAlgorithm = ZX.xu(signatureInfo.rT());
                    handler.IncludeRevocationInfoToAdbeAttribute = includeRevocationInfoToAdbeAttribute;
                    handler.DeepValidation = deepValidation;
                    handler.ForceCompleteChainValidation = settings.cH();
                    handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
                    handler.PredefinedSignatureSize = predefinedSignatureSize;
                    handler.IgnoreTimestampFailure = ignoreTimestampFailure;
                    try
                    {
                        O(0, "PDFSigner.BeforeUpdate.PdfSignature", signature);
                        O(0, "PDFSigner.BeforeUpdate.SecurityHandler", handler);
                        signature.Timestamp();
                    }
                    catch (Exception ex)
                    {
                        fQ.tH(ex);
                    }
                }
                else
                {
                    try
                    {
                        O(0, "PDFSigner.BeforeUpdate.PdfSignature", signature);
                        O(0, "PDFSigner.BeforeUpdate.SecurityHandler", handler);
                        signature.Update();
                    }
                    catch (Exception ex)
                    {
                        fQ.tH(ex);
                    }
                    tsaUrl = timestampServer;
                    if (Di.N(tsaUrl) && SBStrUtils.__Global.StringEquals(signatureProfile, "PAdES.BASELINE-LTA.Update", true))
                    {
                        tsaUrl = "https://freetsa.org/tsr";
                    }
                    if (!Di.N(tsaUrl))
                    {
                        // The appended document timestamp reuses the same handler object,
                        // switching its type to document timestamp, and it gets its own widget and
                        // options.
                        int newIndex = dtu.AddSignature();
                        signature = dtu.get_Signatures(newIndex);
                        handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
                        signature.Handler = handler;

                        if (!SBStrUtils.__Global.StringStartsWith(tsaUrl, "http://", true) && !SBStrUtils.__Global.StringStartsWith(tsaUrl, "https://", true))
                        {
                            if (SBStrUtils.__Global.StringStartsWith(tsaUrl, "virtual://", true))
                            {
                                SetupTspClient(fileTspClient);

                                ZX.e(fileTspClient, tsaUrl, cu().rT());
                                handler.TSPClient = fileTspClient;
                            }
                            else
                            {
                                Di.w(1048584, "Unsupported timestamp type");
                            }
                        }
                        else
                        {
                            httpTspClient.URL = tsaUrl;
                            SetupTspClient(httpTspClient);
                            handler.TSPClient = httpTspClient;
                            httpTspClient.HashAlgorithm = ZX.xu(cu().rT());
                            settings.U().jW();
                            settings.U(httpClient);

                        }
                        SetupWidget(signature);
                        dtu.AssemblyOptions = assemblyOptions;
                        handler.PAdESOptions = padesOptions;
                        handler.ExtensionIdentifierMode = extensionIdentifierMode;
                        signature.Options = signatureOptions;
                        signature.UseHexEncoding = textObjEncoding == 2;
                        if (!string.IsNullOrEmpty(signatureInfo.Mc()))
                        {
                            handler.CustomName = signatureInfo.Mc();
                        }
                        else
                        {
                            handler.CustomName = "Adobe.PPKLite";
                        }
                        handler.OfflineMode = offlineMode;
                        handler.HashAlgorithm = ZX.xu(signatureInfo.rT());
                        handler.IncludeRevocationInfoToAdbeAttribute = includeRevocationInfoToAdbeAttribute;
                        handler.DeepValidation = deepValidation;
                        handler.ForceCompleteChainValidation = settings.cH();
                        handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
                        handler.PredefinedSignatureSize = predefinedSignatureSize;
                        signature.ExtraSpace = extraSpace;
                        handler.IgnoreTimestampFailure = ignoreTimestampFailure;
                    }
                    // SigningTime is set to the current UTC time on whichever signature the
                    // variable now refers to: the appended timestamp signature when one was added,
                    // otherwise the updated signature.
                    signature.SigningTime = SBUtils.__Global.DateTimeUtcNow();
                }
                O(0, "PDFSigner.BeforeSaveDocument.PdfSignature", signature);
                O(0, "PDFSigner.BeforeSaveDocument.SecurityHandler", handler);
                O(0, "PDFSigner.BeforeSaveDocument.PDFDocument", dtu);
                success = true;
            }
            finally
            {
                FinishDocument(success, false);
            }
        }
        /// <summary>
        /// Extracts the extra data carried in an asynchronous reply without opening a document. The
        /// reply is parsed as in SignAsyncEnd, a temporary handler is passed with the state to
        /// ExtractAdditionalDataFromAsyncState, and the bytes are returned as UTF-8 text. The
        /// handler and state are released in nested finally blocks.
        /// </summary>
        [fZ("ExtractAsyncData")]
        public string VV(string asyncReply)
        {
            SBDC.TElDCAsyncState state = ZO.m(asyncReply, asyncDocumentId, externalCrypto.O() == 4);
            SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler;
            byte[] data;
            object temp;
            try
            {
                O(0, "PDFSigner.BeforeExtractAsyncData.AsyncState", state);
                handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
                try
                {
                    O(0, "PDFSigner.BeforeExtractAsyncData.Handler", handler);
                    data = SBPDF.TElPDFDocument.ExtractAdditionalDataFromAsyncState(handler, state);
                }
                finally
                {
                    temp = handler;
                    Di.L(ref temp);
                    handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)temp;
                }
                return SBStrUtils.__Global.UTF8ToStr(data);
            }
            finally
            {
                temp = state;
                Di.L(ref temp);
                state = (SBDC.TElDCAsyncState)temp;
            }
        }
        /// <summary>
        /// These protected properties wrap the accessor pairs so that td and s can read and write
        /// them by name. EmbedRevocationInfo and IncludeRevocationInfo share one field.
        /// </summary>
        [Dv]
        protected bool EmbedRevocationInfo
        {
            get
            {
                return Bk();
            }
            set
            {
                Xh(value);
            }
        }
        [Dv]
        protected bool IncludeRevocationInfo
        {
            get
            {
                return BN();
            }
            set
            {
                Xu(value);
            }
        }
        [Dv]
        protected bool DeepValidation
        {
            get
            {
                return Bm();
            }
            set
            {
                XY(value);
            }
        }
        [Dv]
        protected bool AutoCollectRevocationInfo
        {
            get
            {
                return BJ();
            }
            set
            {
                XS(value);
            }
        }
        [Dv]
        protected bool IncludeRevocationInfoToAdbeAttribute
        {
            get
            {
                return Bi();
            }
            set
            {
                XJ(value);
            }
        }
        [Dv]
        protected bool ForceCompleteChainValidation
        {
            get
            {
                return Bw();
            }
            set
            {
                XI(value);
            }
        }
        [Dv]
        protected int SignatureSizeEstimationStrategy
        {
            get
            {
                return Bg();
            }
            set
            {
                XN(value);
            }
        }
        [Dv]
        protected int PredefinedSignatureSize
        {
            get
            {
                return Bs();
            }
            set
            {
                Xe(value);
            }
        }
        [Dv]
        protected int ExtraSpace
        {
            get
            {
                return Bu();
            }
            set
            {
                Xt(value);
            }
        }
        [Dv]
        protected bool IgnoreTimestampFailure
        {
            get
            {
                return BR();
            }
            set
            {
                XK(value);
            }
        }
        [Dv]
        protected string EmptyFieldName
        {
            get
            {
                return BP();
            }
            set
            {
                XQ(value);
            }
        }
        [Dv]
        protected string AsyncDocumentID
        {
            get
            {
                return Bt();
            }
            set
            {
                XW(value);
            }
        }
        /// <summary>
        /// cu and cR are shorthand for BH and Bo, returning signatureInfo and externalCrypto.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public vBW cu()
        {
            return BH();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Zc cR()
        {
            return Bo();
        }
        /// <summary>
        /// Every conversion in td and s goes through this shared UX instance.
        /// </summary>
        public override Dr.Az oB()
        {
            return vXH.UX.Instance;
        }
        /// <summary>
        /// Writes a fixed policy from ApplyProfilePolicy into the first signer. The identifier
        /// comes from policyId, the hash algorithm is SHA256 through ZX.xu, the hash value is Di.xS
        /// of hash, and a URI qualifier holds uri. A user-notice qualifier is added under the same
        /// rule as in HandleBeforeSign, so PolicyUNOrganization, PolicyExplicitText and
        /// PolicyUNNumbers also apply to profile policies.
        /// </summary>
        private void SetPolicy(string policyId, string uri, string hash, SBCMS.TElSignedCMSMessage message)
        {
            message[0].SignaturePolicy.Included = true;
            message[0].SignaturePolicy.Signed = true;
            message[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(policyId);
            message[0].SignaturePolicy.PolicyHash.HashAlgorithm = ZX.xu("SHA256");
            message[0].SignaturePolicy.PolicyHash.HashValue = Di.xS(hash);
            int qualifier = message[0].SignaturePolicy.AddQualifier();
            message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
            message[0].SignaturePolicy[qualifier].URI = uri;
            if (!string.IsNullOrEmpty(policyNoticeOrganization) || !string.IsNullOrEmpty(policyExplicitText))
            {
                qualifier = message[0].SignaturePolicy.AddQualifier();
                message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
                message[0].SignaturePolicy[qualifier].ExplicitText = policyExplicitText;
                message[0].SignaturePolicy[qualifier].Organization = policyNoticeOrganization;
                int numberCount = policyNoticeNumbers == null ? 0 : policyNoticeNumbers.Length;
                for (int i = 0; i < numberCount; i++)
                {
                    int number = message[0].SignaturePolicy[qualifier].AddNoticeNumber();
                    message[0].SignaturePolicy[qualifier][number] = policyNoticeNumbers[i];
                }
            }
        }
        /// <summary>
        /// Factory for vXH. oR reports the type, C builds a new instance from parent and context,
        /// and the static constructor creates the shared Instance that oB returns.
        /// </summary>
        public class UX : vXc.UU
        {
            internal static readonly vXH.UX Instance;

            public UX()
            {
            }
            public override Type oR()
            {
                return typeof(vXH);
            }
            static UX()
            {
                Instance = new vXH.UX();
            }
            public override object C(Object parent, Object context)
            {
                return new vXH(parent, context);
            }
        }
    }

}
