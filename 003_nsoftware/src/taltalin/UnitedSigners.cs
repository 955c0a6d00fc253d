/*
 * Signs, re-timestamps, upgrades, checks and removes signatures on an office document held in gbw.
 * OfficeQuickSigner picks one of four handler kinds by document format and signs in one of three
 * modes: at once with a certificate, through the remote-sign event, or in two async steps whose
 * state travels as a JSON or XML string. OfficeSigner adds XAdES signer creation plus timestamping
 * and level upgrades of existing signatures, and OfficeVerifier walks every signature handler and
 * can remove one or all signatures. Each public operation calls e(...) before it touches gbw and
 * passes a success or change flag to R(...) or H(...) in a finally block. Events go to ejw when it
 * is set and to quickHost otherwise. SignAsyncEnd completes the last handler in gbw with the reply
 * to the string that SignAsyncBegin returned.
 */
using System;

namespace taltalin {

    /// <summary>
    /// Signer for office documents whose events go to a DkH owner. SignDocument is the single
    /// signing path behind Sign, SignExternal and SignAsyncBegin.
    /// </summary>
    [pJ("OfficeQuickSigner", 4359, "")]
    public class OfficeQuickSigner : DkE {
        /// <summary>
        /// Set by AttachOwner only when the owner is a DkH. The three event overrides use it only
        /// when ejw is null.
        /// </summary>
        protected DkH quickHost;
        /// <summary>
        /// Mode of the current SignDocument call. HandlePrepareSignature reads it later to decide
        /// whether to hook the remote-sign event, so it must be assigned before any handler signs.
        /// </summary>
        protected bool externalSigning;

        /// <summary>
        /// Virtual and called from the base constructor, so in OfficeSigner the override runs
        /// instead of this body before the OfficeSigner constructor body runs.
        /// </summary>
        protected virtual void AttachOwner(object owner) {
            if (owner is DkH) quickHost = (DkH)owner;
        }

        /// <summary>
        /// Shared signing path for Sign, SignExternal and SignAsyncBegin. It picks a handler by
        /// whichever document kind gbw holds: binary, Open XML, XPS or OpenDocument. The returned
        /// state is the one produced by InitiateAsyncSign, and is null when async is false.
        /// </summary>
        protected SBDC.TElDCAsyncState SignDocument(bool external, bool async) {
            SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler openXmlHandler = null;
            SBDC.TElDCAsyncState asyncState = null;
            // ekd and options.enx take the same kind of value from pW.ar() before any validation,
            // so they are set even if the checks below throw.
            ekd = pW.ar();
            Dko options = (Dko)ene;
            options.Gi();
            options.enx = pW.ar();
            dI();
            externalSigning = external;
            // Certificate checks are skipped for external and async signing. Those modes sign
            // through the remote-sign event or an async request, not with a local private key from
            // emu.
            if (!externalSigning && !async) {
                if (emu == null || emu.ms() == null) pW.R(1048578, "No signing certificate is provided");
                if (!emu.ms().PrivateKeyExists) pW.R(1048581, "The certificate does not have an associated private key");
            }
            SBDCSec.TElDCClientPSKRequestSignatureHandler requestHandler = null;
            SBDCSec.TElDCParameters requestParams = null;
            bool success = false;
            // Every path after this call goes through the finally block at the end, which passes
            // success to H.
            e(true);
            if (!gbw.Signable) {
                R(false);
                pW.R(24117251, "The document cannot be signed");
            }
            try {
                // Compares option c against the loaded format. For example, c = 3 on a binary
                // document makes IsSignatureTypeSupported return false, and this raises 1048578.
                if (!IsSignatureTypeSupported()) pW.R(1048578, "Selected signature type cannot be used with the document format");
                // Request objects are built only in async mode. Otherwise requestParams and
                // requestHandler stay null, and the finally block still passes them to pW.e.
                if (async) {
                    // The method is fixed to PKCS#1. The next line only checks that emy.DJ()
                    // agrees, by requiring it to be 0.
                    SBDC.TSBDCAsyncSignMethod signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                    if (emy.DJ() != 0) pW.R(1048578, "Unsupported async sign method");
                    requestHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
                    requestParams = new SBDCSec.TElDCParameters();
                    // The extra parameter is added only when emy.q is non-empty, as UTF-8 key and
                    // value bytes.
                    if (!string.IsNullOrEmpty(emy.q)) requestParams.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(emy.q), 0);
                    requestHandler.KeyID = emy.H();
                    requestHandler.KeySecret = emy.z();
                    requestParams.AsyncSignMethod = signMethod;
                    // Asks for the certificate chain. Every handler below receives these same
                    // requestParams when it starts the async sign.
                    requestParams.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                    requestParams.SecurityParameters.SignatureHandler = requestHandler;
                    requestParams.SecurityParameters.UseAuthenticatedRequests = true;
                    requestParams.SecurityParameters.HashAlgorithm = emy.eyc;
                    requestParams.PublicKeyAlgorithm = emy.eyd;
                    requestParams.DocumentID = emy.Df();
                }
                try {
                    u(true);
                    // Branch order sets priority: binary, then Open XML, then XPS, then
                    // OpenDocument. If none is set, the call fails with 24117250.
                    if (gbw.BinaryDocument != null) {
                        // A signature type of 1 (OfficeSignatureType, field ag_) selects the
                        // CryptoAPI handler. Any other value falls to the XML-based binary
                        // handler.
                        if (options.ag_ == 1) {
                            // The CryptoAPI handler has no prepare-signature hook, so
                            // HandlePrepareSignature could never attach the remote-sign event;
                            // external mode is rejected here instead.
                            if (externalSigning) pW.R(1048578, "The operation is not supported for this signature type");
                            SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler cryptoApiHandler = new SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler((SBBaseClasses.TSBComponentBase)null);
                            gbw.AddSignature(cryptoApiHandler, true);
                            cryptoApiHandler.SignTime = ((cW)options).l;
                            cryptoApiHandler.ExpireTime = options.gbp;
                            cryptoApiHandler.Certificate = emu.ms();
                            // Copies the certificates from emv into the handler's intermediate
                            // store before signing.
                            DDa.G(emv, cryptoApiHandler.IntermediateCertificatesStorage, false);
                            // The event name is built from ejx. With ejx set to "OfficeSigner" by
                            // the constructor, this gives
                            // "OfficeSigner.BeforeSign.OfficeDocument".
                            k(0, ejx + ".BeforeSign.OfficeDocument", gbw);
                            k(0, ejx + ".BeforeSign.OfficeBinaryCryptoAPISignatureHandler", cryptoApiHandler);
                            if (async) asyncState = cryptoApiHandler.InitiateAsyncSign(requestParams, SBStrUtils.__Global.StrToUTF8(emy.DD()));
                            else cryptoApiHandler.Sign();
                        } else {
                            SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = new SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler((SBBaseClasses.TSBComponentBase)null);
                            gbw.AddSignature(binaryXmlHandler, true);
                            // Every XML-based handler gets this hook, so external mode can attach
                            // the remote-sign event just before the signature is computed.
                            binaryXmlHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(this.HandlePrepareSignature);
                            // Options.eny is converted through DJz.dO and then to an XML digest
                            // method URI. The same conversion is repeated for each XML-based
                            // handler below.
                            binaryXmlHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(DJz.dO(options.eny));
                            ApplySignatureInfo(binaryXmlHandler.SignatureInfoV1);
                            binaryXmlHandler.OwnXAdESProcessor = true;
                            binaryXmlHandler.XAdESProcessor = CreateXAdESSigner();
                            k(0, ejx + ".BeforeSign.OfficeDocument", gbw);
                            k(0, ejx + ".BeforeSign.OfficeBinaryXMLSignatureHandler", binaryXmlHandler);
                            if (async) {
                                // With exactly one certificate in emx, that certificate is passed
                                // on its own. With zero or several, the whole emx storage is
                                // passed instead.
                                if (emx.Count == 1) asyncState = binaryXmlHandler.InitiateAsyncSign(requestParams, emx[0], true, SBStrUtils.__Global.StrToUTF8(emy.DD()));
                                else asyncState = binaryXmlHandler.InitiateAsyncSign(requestParams, (SBCustomCertStorage.TElCustomCertStorage)emx, SBStrUtils.__Global.StrToUTF8(emy.DD()));
                            } else {
                                // The single-certificate sync path signs with emu.ms(), while the
                                // async path above uses emx[0].
                                if (emx.Count == 1) binaryXmlHandler.Sign((SBX509.TElX509Certificate)emu.ms());
                                else binaryXmlHandler.Sign((SBCustomCertStorage.TElCustomCertStorage)emx);
                            }
                        }
                    } else if (gbw.OpenXMLDocument != null) {
                        if (options.j >= 0 && (options.j >= gbw.OpenXMLDocument.SignatureLineCount || gbw.OpenXMLDocument[options.j].SignatureHandler != null)) pW.R(1048578, "Signature line index is out of bounds");
                        // Only for a spreadsheet with no existing signatures: the workbook
                        // calculation mode is forced to Manual unless it is already Manual.
                        if (!gbw.IsSigned && gbw.OpenXMLDocument.DocumentType == SBOffice.TSBOfficeOpenXMLDocumentType.Spreadsheet && gbw.OpenXMLDocument.WorkbookCalculationMode != SBOffice.TSBOfficeWorkbookCalculationMode.Manual) gbw.OpenXMLDocument.WorkbookCalculationMode = SBOffice.TSBOfficeWorkbookCalculationMode.Manual;
                        openXmlHandler = new SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler((SBBaseClasses.TSBComponentBase)null);
                        gbw.AddSignature(openXmlHandler, true);
                        openXmlHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(this.HandlePrepareSignature);
                        openXmlHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(DJz.dO(options.eny));
                        // Flag gbn signs the whole document; otherwise only the main office
                        // document part is added.
                        if (options.gbn) openXmlHandler.AddDocument();
                        else openXmlHandler.AddPart(gbw.OpenXMLDocument.OfficeDocumentPart);
                        if (options.gbo) openXmlHandler.AddCoreProperties();
                        ApplySignatureInfo(openXmlHandler.SignatureInfoV1);
                        // The literal "#auto" leaves SignatureId at the handler's own value. Any
                        // other string, including an empty one, replaces it.
                        if (options.h != "#auto") openXmlHandler.SignatureId = options.h;
                        if (!pW.J(options.gbr)) openXmlHandler.SignaturePartName = options.gbr;
                        // This binding is what makes the check at the start of this branch reject
                        // the same line on a later call, since the line's SignatureHandler is then
                        // non-null.
                        if (options.j >= 0) gbw.OpenXMLDocument[options.j].SignatureHandler = openXmlHandler;
                        openXmlHandler.OwnXAdESProcessor = true;
                        openXmlHandler.XAdESProcessor = CreateXAdESSigner();
                        k(0, ejx + ".BeforeSign.OfficeDocument", gbw);
                        k(0, ejx + ".BeforeSign.OfficeOpenXMLSignatureHandler", openXmlHandler);
                        if (async) {
                            // Open XML embeds the certificate in the signature itself, while the
                            // XPS branch below uses a separate certificate part.
                            if (emx.Count == 1) asyncState = openXmlHandler.InitiateAsyncSign(requestParams, emx[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature, SBStrUtils.__Global.StrToUTF8(emy.DD()));
                            else asyncState = openXmlHandler.InitiateAsyncSign(requestParams, (SBCustomCertStorage.TElCustomCertStorage)emx, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature, SBStrUtils.__Global.StrToUTF8(emy.DD()));
                        } else {
                            if (emx.Count == 1) openXmlHandler.Sign((SBX509.TElX509Certificate)emu.ms());
                            else openXmlHandler.Sign((SBCustomCertStorage.TElCustomCertStorage)emx);
                        }
                    } else if (gbw.OpenXPSDocument != null) {
                        SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler xpsHandler = new SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler((SBBaseClasses.TSBComponentBase)null);
                        gbw.AddSignature(xpsHandler, true);
                        xpsHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(this.HandlePrepareSignature);
                        xpsHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(DJz.dO(options.eny));
                        xpsHandler.AddDocument();
                        // XPS reads its core-properties and signature-origin flags through
                        // options.P() and options.w(), the same accessors as
                        // GetIncludeCoreProperties and GetIncludeSignatureOrigin.
                        if (options.P()) xpsHandler.AddCoreProperties();
                        if (options.w()) xpsHandler.AddSignatureOrigin();
                        if (options.h != "#auto") xpsHandler.SignatureId = options.h;
                        if (!pW.J(options.gbr)) xpsHandler.SignaturePartName = options.gbr;
                        xpsHandler.OwnXAdESProcessor = true;
                        xpsHandler.XAdESProcessor = CreateXAdESSigner();
                        k(0, ejx + ".BeforeSign.OfficeDocument", gbw);
                        k(0, ejx + ".BeforeSign.OfficeOpenXPSSignatureHandler", xpsHandler);
                        if (async) {
                            if (emx.Count == 1) asyncState = xpsHandler.InitiateAsyncSign(requestParams, emx[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, SBStrUtils.__Global.StrToUTF8(emy.DD()));
                            else asyncState = xpsHandler.InitiateAsyncSign(requestParams, (SBCustomCertStorage.TElCustomCertStorage)emx, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, SBStrUtils.__Global.StrToUTF8(emy.DD()));
                        } else {
                            if (emx.Count == 1) xpsHandler.Sign((SBX509.TElX509Certificate)emu.ms());
                            else xpsHandler.Sign((SBCustomCertStorage.TElCustomCertStorage)emx);
                        }
                    } else if (gbw.OpenDocument != null) {
                        // OpenDocument signs the whole document and takes no part name, core
                        // properties or signature line.
                        SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = new SBOfficeSecurity.TElOpenOfficeSignatureHandler((SBBaseClasses.TSBComponentBase)null);
                        gbw.AddSignature(openOfficeHandler, true);
                        openOfficeHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(this.HandlePrepareSignature);
                        openOfficeHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(DJz.dO(options.eny));
                        openOfficeHandler.AddDocument();
                        if (options.h != "#auto") openOfficeHandler.SignatureId = options.h;
                        openOfficeHandler.OwnXAdESProcessor = true;
                        openOfficeHandler.XAdESProcessor = CreateXAdESSigner();
                        k(0, ejx + ".BeforeSign.OfficeDocument", gbw);
                        k(0, ejx + ".BeforeSign.OpenOfficeSignatureHandler", openOfficeHandler);
                        if (async) {
                            if (emx.Count == 1) asyncState = openOfficeHandler.InitiateAsyncSign(requestParams, emx[0], SBStrUtils.__Global.StrToUTF8(emy.DD()));
                            else asyncState = openOfficeHandler.InitiateAsyncSign(requestParams, (SBCustomCertStorage.TElCustomCertStorage)emx, SBStrUtils.__Global.StrToUTF8(emy.DD()));
                        } else {
                            if (emx.Count == 1) openOfficeHandler.Sign((SBX509.TElX509Certificate)emu.ms());
                            else openOfficeHandler.Sign((SBCustomCertStorage.TElCustomCertStorage)emx);
                        }
                    } else {
                        pW.R(24117250, "Unsupported document format");
                    }
                    // Reached only when the format branch finished without an exception.
                    k(0, ejx + ".AfterSign.OfficeDocument", gbw);
                } catch (System.Exception ex) {
                    // Any exception from the format branches or the handlers ends up here.
                    lm.b(ex, "Failed to sign data");
                }
                // Set after the inner catch, so it is true whenever no exception escaped the inner
                // try.
                success = true;
            } finally {
                // A ref argument must have exactly the parameter's type, so each object goes
                // through an object variable and is cast back after pW.e returns.
                object temp = requestParams;
                pW.e(ref temp);
                requestParams = (SBDCSec.TElDCParameters)temp;
                temp = requestHandler;
                pW.e(ref temp);
                requestHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)temp;
                // Runs even when validation threw, with success false in that case.
                H(success);
                m();
            }
            // Null unless async was true and a handler started an async sign.
            return asyncState;
        }

        /// <summary>
        /// Returns no XAdES processor in this class. The handlers above still get OwnXAdESProcessor
        /// = true with a null processor. OfficeSigner overrides this to build one by level.
        /// </summary>
        protected virtual SBXMLAdESIntf.TElXAdESSigner CreateXAdESSigner() => null;

        /// <summary>
        /// Codes 1 and 2 both mean binary, and 3, 4 and 5 map to Open XML, XPS and OpenDocument.
        /// Any other code, including 0, accepts every format.
        /// </summary>
        protected bool IsSignatureTypeSupported() {
            switch (((Dko)ene).c) {
            case 1:
            case 2:
                return gbw.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.Binary;
            case 3:
                return gbw.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.OpenXML;
            case 4:
                return gbw.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.OpenXPS;
            case 5:
                return gbw.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.OpenDocument;
            default:
                return true;
            }
        }

        /// <summary>
        /// Copies options.gbq into the handler's signature info by Assign, so the handler gets its
        /// own copy of the values.
        /// </summary>
        protected void ApplySignatureInfo(SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 info) => info.Assign(((Dko)ene).gbq);

        /// <summary>
        /// Hooked to each XML-based handler's OnPrepareSignature. It does nothing outside external
        /// mode, so Sign and SignAsyncBegin pass through it unchanged.
        /// </summary>
        protected void HandlePrepareSignature(object sender, SBXMLSig.TElXMLSigner signer) {
            if (externalSigning) {
                // Only method 0 from Il().DJ() is accepted and maps to PKCS#1. Any other value
                // raises 1048578.
                if (Il().DJ() == 0) signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                else pW.R(1048578, "Unsupported async sign method");
                signer.RemoteSigningParams.ExternalHashCalculation = emy.Da();
                // Adds a handler on this signer object for each call. Each signing call creates
                // new handlers, so hooks do not pile up on one signer.
                signer.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(G);
            }
        }

        /// <summary>
        /// External-sign requests go to ejw when it is set, cast to Dkp, and otherwise to
        /// quickHost. If both are null the request is dropped.
        /// </summary>
        protected override void h(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
            if (ejw != null) (ejw as Dkp).FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
            else if (quickHost != null) quickHost.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
        }

        /// <summary>
        /// Same routing as the external-sign override: ejw first, then quickHost.
        /// </summary>
        protected override void rl(string eventId, string eventParam) {
            if (ejw != null) ejw.FireNotification(eventId, eventParam);
            else if (quickHost != null) quickHost.FireNotification(eventId, eventParam);
        }

        protected override void rg(int errorCode, string description) {
            if (ejw != null) ejw.FireError(errorCode, description);
            else if (quickHost != null) quickHost.FireError(errorCode, description);
        }

        /// <summary>
        /// These accessors read and write fields of ene cast to Dko. Dko is the same options object
        /// that SignDocument reads.
        /// </summary>
        public int GetSignatureType() => ((Dko)ene).ag_;
        public void SetSignatureType(int value) => ((Dko)ene).ag_ = value;
        public string GetOptionText() => ((Dko)ene).Gx();
        public void SetOptionText(string value) => ((Dko)ene).x(value);
        public bool GetOptionFlag() => ((Dko)ene).m();
        public void SetOptionFlag(bool value) => ((Dko)ene).m(value);
        public bool GetIncludeSignatureOrigin() => ((Dko)ene).w();
        public void SetIncludeSignatureOrigin(bool value) => ((Dko)ene).Y(value);
        public bool GetIncludeCoreProperties() => ((Dko)ene).P();
        public void SetIncludeCoreProperties(bool value) => ((Dko)ene).o(value);

        /// <summary>
        /// Both ejx and ene.a are assigned after the base constructor has already run AttachOwner.
        /// </summary>
        public OfficeQuickSigner(object owner, object parent) : base(owner, parent) {
            AttachOwner(owner);
            ejx = "OfficeSigner";
            ((Dko)ene).a = 1;
        }

        /// <summary>
        /// Only forwards to the base class.
        /// </summary>
        public override void ys() => base.ys();

        [pf("Sign")]
        public void Sign() {
            try {
                SignDocument(false, false);
            } catch (pT) {
                throw;
            } catch (System.Exception ex) {
                lm.b(ex, "Failed to sign data");
            }
        }

        [pf("SignExternal")]
        public void SignExternal() {
            try {
                SignDocument(true, false);
            } catch (pT) {
                throw;
            } catch (System.Exception ex) {
                lm.b(ex, "Failed to sign data");
            }
        }

        [pf("SignAsyncBegin")]
        public string SignAsyncBegin() {
            string result = null;
            try {
                // The state returned by SignDocument is saved and released in the block below.
                SBDC.TElDCAsyncState state = null;
                object temp;
                try {
                    state = SignDocument(false, true);
                    System.IO.MemoryStream stream = new System.IO.MemoryStream();
                    try {
                        // The encoding chosen here must match the emy.DI() == 4 flag that
                        // SignAsyncEnd and ExtractAsyncData pass when they parse the reply.
                        if (emy.DI() == 4) state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                        else state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                        // Reads the whole stream and decodes it as UTF-8, so result stays null if
                        // saving fails.
                        result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
                    } finally {
                        temp = stream;
                        pW.e(ref temp);
                        stream = (System.IO.MemoryStream)temp;
                    }
                } finally {
                    // Runs even when SignDocument threw, so pW.e may receive a null state here.
                    temp = state;
                    pW.e(ref temp);
                    state = (SBDC.TElDCAsyncState)temp;
                }
            } catch (pT) {
                throw;
            } catch (System.Exception ex) {
                lm.b(ex, "Failed to sign data");
            }
            return result;
        }

        [pf("SignAsyncEnd")]
        public void SignAsyncEnd(string asyncReply) {
            try {
                bool success = false;
                e(true);
                try {
                    // The format flag uses the same emy.DI() == 4 test as SignAsyncBegin, and
                    // emy.Df() is the same value that was sent as the request's DocumentID.
                    SBDC.TElDCAsyncState state = DDJ.x(asyncReply, emy.Df(), emy.DI() == 4);
                    try {
                        // A document with no signature handlers cannot hold a pending async
                        // signature, so it fails with 24117258 before indexing.
                        if (gbw.SignatureHandlerCount <= 0) pW.R(24117258, "No signature found to complete the asynchronous signing");
                        try {
                            SBOffice.TElOfficeCustomSignatureHandler handler = gbw[gbw.SignatureHandlerCount - 1];
                            k(0, ejx + ".BeforeCompleteAsyncSign.SignatureHandler", handler);
                            // The XAdES processor is attached again on the handler found in gbw. A
                            // handler that matches none of the three types, such as the CryptoAPI
                            // one, completes without a processor.
                            if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
                                SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
                                openXmlHandler.OwnXAdESProcessor = true;
                                openXmlHandler.XAdESProcessor = CreateXAdESSigner();
                            } else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
                                SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
                                binaryXmlHandler.OwnXAdESProcessor = true;
                                binaryXmlHandler.XAdESProcessor = CreateXAdESSigner();
                            } else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
                                SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
                                openOfficeHandler.OwnXAdESProcessor = true;
                                openOfficeHandler.XAdESProcessor = CreateXAdESSigner();
                            }
                            // The handler is completed with the parsed state. Any failure goes to
                            // lm.b inside this block.
                            gbw.CompleteAsyncSign(handler, state);
                        } catch (System.Exception ex) {
                            lm.b(ex, "Failed to sign data");
                        }
                    } finally {
                        object temp = state;
                        pW.e(ref temp);
                        state = (SBDC.TElDCAsyncState)temp;
                        // Runs before success is set, and R then receives success.
                        m();
                    }
                    success = true;
                } finally {
                    R(success);
                }
            } catch (pT) {
                throw;
            } catch (System.Exception ex) {
                lm.b(ex, "Operation failed");
            }
        }

        [pf("ExtractAsyncData")]
        public string ExtractAsyncData(string asyncReply) {
            string result = null;
            try {
                SBDC.TElDCAsyncState state = DDJ.x(asyncReply, emy.Df(), emy.DI() == 4);
                try {
                    k(0, ejx + ".BeforeExtractAsyncData.AsyncState", state);
                    byte[] data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
                    result = SBStrUtils.__Global.UTF8ToStr(data);
                } finally {
                    object temp = state;
                    pW.e(ref temp);
                    state = (SBDC.TElDCAsyncState)temp;
                }
            } catch (pT) {
                throw;
            } catch (System.Exception ex) {
                lm.b(ex, "Operation failed");
            }
            return result;
        }

        /// <summary>
        /// The same value as GetSignatureType. 1 selects the CryptoAPI handler for binary
        /// documents.
        /// </summary>
        [pV("OfficeSignatureType")]
        public int OfficeSignatureType {
            get { return GetSignatureType(); }
            set { SetSignatureType(value); }
        }

        /// <summary>
        /// Each class returns its own static Descriptor instance, so OfficeSigner overriding this
        /// exposes its own descriptor.
        /// </summary>
        public override pu.wy yn() => OfficeQuickSigner.Descriptor.Instance;

        public class Descriptor : DkE.ay {
            internal static readonly OfficeQuickSigner.Descriptor Instance;

            public Descriptor() {
            }

            /// <summary>
            /// Instance is created once, when the type is first used.
            /// </summary>
            static Descriptor() {
                Instance = new OfficeQuickSigner.Descriptor();
            }

            public override System.Type yZ() => typeof(OfficeQuickSigner);

            /// <summary>
            /// Builds a new OfficeQuickSigner for the given owner and parent.
            /// </summary>
            public override object W(object owner, object parent) => new OfficeQuickSigner(owner, parent);
        }
    }

    /// <summary>
    /// Signer whose events go to a Dkp owner. It adds XAdES processing plus Timestamp and Upgrade
    /// for signatures already in the document.
    /// </summary>
    [pJ("OfficeSigner", 4355, "")]
    public class OfficeSigner : OfficeQuickSigner {
        /// <summary>
        /// Runs from the base constructor. It clears quickHost so the three event overrides route
        /// only through ejw.
        /// </summary>
        protected override void AttachOwner(object owner) {
            quickHost = null;
            if (owner is Dkp) ejw = (Dkp)owner;
        }

        /// <summary>
        /// Fails when the level in options.y passes neither cT.yq nor cT.yg. When cT.yq accepts it,
        /// no processor is built and null is returned. Only otherwise is a new signer built.
        /// </summary>
        protected override SBXMLAdESIntf.TElXAdESSigner CreateXAdESSigner() {
            Dko options = (Dko)ene;
            if (!cT.yq(((DDY)options).y) && !cT.yg(((DDY)options).y)) pW.R(1048578, "Invalid XAdES level");
            if (cT.yq(((DDY)options).y)) return null;
            u(true);
            V();
            SBXMLAdESIntf.TElXAdESSigner signer = new SBXMLAdESIntf.TElXAdESSigner((System.ComponentModel.Component)null);
            try {
                // If preparing the signer throws, the new signer is released through pW.e before
                // the exception is rethrown, so a failed call does not leak it.
                o(signer, options.eny);
            } catch (System.Exception) {
                object temp = signer;
                pW.e(ref temp);
                signer = (SBXMLAdESIntf.TElXAdESSigner)temp;
                throw;
            }
            k(0, ejx + ".AfterPrepareSigner.XAdESSigner", signer);
            return signer;
        }

        protected override void dq(bool[] cancel) {
            if (ejw != null) (ejw as Dkp).FireDocumentLoaded(cancel);
        }

        /// <summary>
        /// Forwards to ejw only. Unlike the base events, there is no fallback to quickHost.
        /// </summary>
        protected override void v(string serverUrl, string request, string[] response, bool[] success) {
            if (ejw != null) (ejw as Dkp).FireTimestampRequest(serverUrl, request, response, success);
        }

        public Dko GetOptions() => (Dko)ene;

        public OfficeSigner(object owner, object parent) : base(owner, parent) {
            ejx = "OfficeSigner";
            ((Dko)ene).a = 6;
        }

        public override void ys() => base.ys();

        [pf("Open")]
        public void Open() {
            e(true);
        }

        [pf("Close")]
        public void Close(bool saveChanges) {
            R(saveChanges);
        }

        [pf("Timestamp")]
        public void Timestamp(string signatureName, int timestampType) {
            if (pW.J(emm)) pW.R(1048578, "No timestamp server specified");
            try {
                ekd = pW.ar();
                dI();
                // Resets fbx so the test after the timestamp step sees only what this call set.
                fbx = false;
                bool changed = false;
                e(true);
                try {
                    // Finds the signature index by name in ena. Index must then lie within gbw's
                    // handler count, or the call fails.
                    int index = ena.A(cT.yv(signatureName));
                    if (index < 0) cT.m();
                    if (index < 0 || index >= gbw.SignatureHandlerCount) pW.i("Failed to load signature data");
                    // Switches enf to that signature's own options. The finally block restores enf
                    // to ene on every path.
                    enf = ena.i(index);
                    Dko signatureOptions = (Dko)enf;
                    SBOffice.TElOfficeCustomSignatureHandler handler = gbw[index];
                    SBXMLAdESIntf.TElXAdESVerifier verifier = D(handler);
                    if (verifier == null) pW.i("Unsupported signature type");
                    // Only a signature whose level passes cT.yg can be timestamped here; others
                    // raise 1048579.
                    if (!cT.yg(((DDY)signatureOptions).y)) pW.R(1048579, "The signature is not a XAdES signature");
                    L(verifier);
                    L(verifier, (DDY)signatureOptions, timestampType);
                    // Only when fbx was set is G(handler) called and changed set true. R(changed)
                    // then receives true only in that case.
                    if (fbx) {
                        G(handler);
                        changed = true;
                    }
                    if (gca > 1) P(index);
                } finally {
                    R(changed);
                    enf = ene;
                }
            } catch (pT) {
                throw;
            } catch (System.Exception ex) {
                lm.b(ex, "Operation failed");
            }
        }

        [pf("Upgrade")]
        public void Upgrade(string signatureName, int toLevel) {
            try {
                ekd = pW.ar();
                dI();
                fbx = false;
                bool changed = false;
                e(true);
                try {
                    int index = ena.A(cT.yv(signatureName));
                    if (index < 0) cT.m();
                    if (index < 0 || index >= gbw.SignatureHandlerCount) pW.i("Failed to load signature data");
                    enf = ena.i(index);
                    Dko signatureOptions = (Dko)enf;
                    SBOffice.TElOfficeCustomSignatureHandler handler = gbw[index];
                    SBXMLAdESIntf.TElXAdESVerifier verifier = D(handler);
                    if (verifier == null) pW.i("Unsupported signature type");
                    if (!cT.yg(((DDY)signatureOptions).y)) pW.R(1048579, "The signature is not a XAdES signature");
                    L(verifier);
                    V();
                    try {
                        Q(verifier, (DDY)signatureOptions, toLevel);
                    } finally {
                        // Runs even if Q throws, so V() is always matched by m().
                        m();
                    }
                    if (fbx) {
                        G(handler);
                        changed = true;
                    }
                    if (gca > 1) P(index);
                } finally {
                    R(changed);
                    enf = ene;
                }
            } catch (pT) {
                throw;
            } catch (System.Exception ex) {
                lm.b(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Returns OfficeSigner's own descriptor; the hiding Instance field below keeps it separate
        /// from the base one.
        /// </summary>
        public override pu.wy yn() => OfficeSigner.Descriptor.Instance;

        public new class Descriptor : OfficeQuickSigner.Descriptor {
            internal static new readonly OfficeSigner.Descriptor Instance;

            public Descriptor() {
            }

            static Descriptor() {
                Instance = new OfficeSigner.Descriptor();
            }

            public override System.Type yZ() => typeof(OfficeSigner);

            public override object W(object owner, object parent) => new OfficeSigner(owner, parent);
        }
    }

    [pJ("OfficeVerifier", 4356, "")]
    public class OfficeVerifier : DkE {
        protected override void dq(bool[] cancel) {
            if (ejw != null) (ejw as DSJ).FireDocumentLoaded(cancel);
        }

        /// <summary>
        /// Sets ejw only when the owner is a DSJ, and starts with emt true.
        /// </summary>
        public OfficeVerifier(object owner, object parent) : base(owner, parent) {
            if (owner is DSJ) ejw = (DSJ)owner;
            ejx = "OfficeVerifier";
            emt = true;
        }

        public override void ys() => base.ys();

        [pf("Open")]
        public void Open(bool forUpdate) {
            e(forUpdate);
        }

        [pf("Close")]
        public void Close(bool saveChanges) {
            R(saveChanges);
        }

        [pf("Verify")]
        public void Verify() {
            try {
                ems = false;
                dI();
                bool savedFlag = emt;
                emt = false;
                try {
                    e(false);
                } finally {
                    emt = savedFlag;
                }
                try {
                    // Ems becomes true only when the document has at least one signature handler.
                    ems = gbw.SignatureHandlerCount > 0;
                    // The count is read once and c is called for each index from 0 up to count -
                    // 1.
                    int count = gbw.SignatureHandlerCount;
                    for (int index = 0; index < count; index++) {
                        c(index);
                    }
                    // After the loop, enf is set to the last entry in ena, and rv is called with
                    // its Ga() value.
                    if (ena.Count > 0) {
                        enf = ena.i(ena.Count - 1);
                        dI();
                        rv(enf.Ga(), 262144);
                    }
                } finally {
                    // R always receives false here.
                    R(false);
                    m();
                }
            } catch (pT) {
                throw;
            } catch (System.Exception ex) {
                lm.b(ex, "Operation failed");
            }
        }

        [pf("Unsign")]
        public void Unsign(string signatureName) {
            try {
                ekd = pW.ar();
                dI();
                bool changed = false;
                e(true);
                try {
                    int index = ena.A(cT.yv(signatureName));
                    if (index < 0) cT.m();
                    // This bound still lets -1 through, which the else branch treats as "remove
                    // all".
                    if (index < -1 || index >= gbw.SignatureHandlerCount) pW.i("Failed to load signature data");
                    if (index >= 0) {
                        gbw.RemoveSignature(index);
                    } else {
                        // Removes from the end so the remaining indexes stay valid. With 3
                        // handlers it removes indexes 2, 1, then 0.
                        while (gbw.SignatureHandlerCount > 0) {
                            gbw.RemoveSignature(gbw.SignatureHandlerCount - 1);
                        }
                    }
                    changed = true;
                } finally {
                    // H receives true only if the removals finished without an exception.
                    H(changed);
                }
            } catch (pT) {
                throw;
            } catch (System.Exception ex) {
                lm.b(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Returns this class's own descriptor, created once in the static constructor below.
        /// </summary>
        public override pu.wy yn() => OfficeVerifier.Descriptor.Instance;

        public class Descriptor : DkE.ay {
            internal static readonly OfficeVerifier.Descriptor Instance;

            public Descriptor() {
            }

            static Descriptor() {
                Instance = new OfficeVerifier.Descriptor();
            }

            public override System.Type yZ() => typeof(OfficeVerifier);

            public override object W(object owner, object parent) => new OfficeVerifier(owner, parent);
        }
    }
}
