/*
 * Creates new signatures on office documents in three modes: direct signing with a local
 * certificate, external signing where the signature value comes through a remote-sign hook, and a
 * two-step asynchronous flow. In the async flow a pending state is saved and later completed from
 * a reply. SignDocument does the shared work. It validates inputs and opens the document for
 * update. It then builds a handler for the first of the binary, OpenXML, OpenXPS or OpenDocument
 * objects that zq.ka accepts and configures it from the Jkc settings in eqd. Finally it raises the
 * BeforeSign and AfterSign hooks through U and hands the outcome to e. Events go to emr when it is
 * set, otherwise to eventSink.
 */
using System;
using System.IO;

namespace velsaNo
{
		/// <summary>
		/// Signs binary, OpenXML, OpenXPS and OpenDocument office documents, either directly, externally or asynchronously.
		/// </summary>
    [aU("OfficeQuickSigner", 4359, "")]
    public class Jkl : Jkb
    {
        /// <summary>
        /// Receives ExternalSign, Notification and Error events only when emr is null;
        /// AssignEventSink fills it for a JkY owner, and the Jko override clears it.
        /// </summary>
        protected JkY eventSink;
        /// <summary>
        /// Copied from SignDocument's external argument and read again by PrepareSignature, which
        /// runs during the handler's signing call, so it has to be set before any handler signs.
        /// </summary>
        protected bool externalSigning;

        /// <summary>
        /// Called from the Jkl constructor, and virtual, so an override such as Jko's runs before
        /// the subclass constructor body.
        /// </summary>
        protected virtual void AssignEventSink(object owner)
        {
            if (owner is JkY)
                eventSink = (JkY)owner;
        }

        /// <summary>
        /// Returns the pending async state when asyncMode is true and null otherwise;
        /// SignAsyncBegin takes that state and releases it through aT.j.
        /// </summary>
        protected SBDC.TElDCAsyncState SignDocument(bool external, bool asyncMode)
        {
            Jkl signer = this;
            SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler openXmlHandler = null;
            SBDC.TElDCAsyncState asyncState = null;

            signer.emy = aT.P();
            Jkc settings = (Jkc)eqd;
            settings.lC();
            settings.eqt = aT.P();

            signer.kO();
            externalSigning = external;

            // Only direct, synchronous signing needs the local certificate and its private key;
            // external and async modes obtain the signature value through the remote-sign hook or
            // the async reply, so they skip these checks.
            if (!externalSigning && !asyncMode)
            {
                if (!zq.ka(signer.epu) || !zq.ka(signer.epu.sT()))
                    aT.Ed(0x00100002, "No signing certificate is provided");

                if (!signer.epu.sT().PrivateKeyExists)
                    aT.Ed(0x00100005, "The certificate does not have an associated private key");
            }
            SBDCSec.TElDCClientPSKRequestSignatureHandler pskHandler = null;
            SBDCSec.TElDCParameters dcParams = null;
            bool succeeded = false;
            // The Signable check sits after opening but before the try, so its failure path calls
            // P(false) itself, the call Close makes with saveChanges false, because the finally
            // below is not reached from here.
            signer.L(true);
            if (!signer.gct.Signable)
            {
                signer.P(false);
                aT.Ed(0x01700003, "The document cannot be signed");
            }
            try
            {
                if (!signer.IsFormatSupported())
                    aT.Ed(0x00100002, "Selected signature type cannot be used with the document format");
                if (asyncMode)
                {
                    SBDC.TSBDCAsyncSignMethod signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                    // Only method value 0 is accepted; any other value raises an error, and
                    // signMethod holds asmPKCS1 on every path.
                    if (signer.epy.PI() == 0)
                        signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                    else
                        aT.Ed(0x00100002, "Unsupported async sign method");
                    pskHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
                    dcParams = new SBDCSec.TElDCParameters();
                    // A null policy counts as length 0, so null and empty strings both leave the
                    // parameter out; any non-empty policy is added as a UTF-8 pair.
                    string policy = signer.epy.fac;
                    int policyLength = 0;
                    if (policy != null)
                        policyLength = policy.Length;
                    if (policyLength > 0)
                        dcParams.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(signer.epy.fac), 0);

                    pskHandler.KeyID = signer.epy.h();
                    pskHandler.KeySecret = signer.epy.G();

                    dcParams.AsyncSignMethod = signMethod;
                    dcParams.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                    dcParams.SecurityParameters.SignatureHandler = pskHandler;
                    dcParams.SecurityParameters.UseAuthenticatedRequests = true;
                    dcParams.SecurityParameters.HashAlgorithm = signer.epy.faa;
                    dcParams.PublicKeyAlgorithm = signer.epy.fab;
                    // DocumentID uses epy.PO(), the same value SignAsyncEnd and ExtractAsyncData
                    // pass to Jfi.L when they read a reply.
                    dcParams.DocumentID = signer.epy.PO();
                }
                try
                {
                    signer.qq(true);
                    // The order of checks decides the handler: binary, then OpenXML, then OpenXPS,
                    // then OpenDocument. If zq.ka accepts none of them, the document gets the
                    // unsupported-format error.
                    if (zq.ka(signer.gct.BinaryDocument))
                        if (settings.ad_ == 1)
                        {
                            // An ad_ value of 1, the OfficeSignatureType property, selects the
                            // CryptoAPI handler. This handler gets no PrepareSignature hook, so
                            // external signing is rejected here. Any other ad_ value uses the
                            // binary XML handler instead.
                            if (signer.externalSigning)
                                aT.Ed(0x00100002, "The operation is not supported for this signature type");

                            SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler cryptoApiHandler = new SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler(null);
                            signer.gct.AddSignature(cryptoApiHandler, true);
                            cryptoApiHandler.SignTime = settings.eqq;
                            cryptoApiHandler.ExpireTime = settings.gcn;
                            cryptoApiHandler.Certificate = signer.epu.sT();
                            JfM.f(signer.epv, cryptoApiHandler.IntermediateCertificatesStorage, false);

                            // Hook names are ems plus a fixed suffix, so with ems "OfficeSigner"
                            // the first name is "OfficeSigner.BeforeSign.OfficeDocument"; both
                            // hooks run after configuration and just before signing starts.
                            signer.U(0, signer.ems + ".BeforeSign.OfficeDocument", signer.gct);
                            signer.U(0, signer.ems + ".BeforeSign.OfficeBinaryCryptoAPISignatureHandler", cryptoApiHandler);

                            if (asyncMode)
                                asyncState = cryptoApiHandler.InitiateAsyncSign(dcParams, SBStrUtils.__Global.StrToUTF8(signer.epy.PP()));
                            else
                                cryptoApiHandler.Sign();
                        }
                        else
                        {
                            SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = new SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler(null);
                            signer.gct.AddSignature(binaryXmlHandler, true);
                            // PrepareSignature is attached to every XML-based handler but only
                            // acts when externalSigning is set.
                            binaryXmlHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(signer.PrepareSignature);
                            binaryXmlHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(JfV.kj(settings.F));
                            signer.AssignSignatureInfo(binaryXmlHandler.SignatureInfoV1);
                            binaryXmlHandler.OwnXAdESProcessor = true;
                            binaryXmlHandler.XAdESProcessor = signer.CreateXAdESSigner();

                            signer.U(0, signer.ems + ".BeforeSign.OfficeDocument", signer.gct);
                            signer.U(0, signer.ems + ".BeforeSign.OfficeBinaryXMLSignatureHandler", binaryXmlHandler);

                            // With exactly one entry in epx the single-certificate overloads are
                            // used, taking epx[0] for async and epu.sT() for direct signing; any
                            // other count passes the whole epx collection, so a count of 3 signs
                            // with epx.
                            if (asyncMode)
                                if (signer.epx.Count == 1)
                                    asyncState = binaryXmlHandler.InitiateAsyncSign(dcParams, signer.epx[0], true, SBStrUtils.__Global.StrToUTF8(signer.epy.PP()));
                                else
                                    asyncState = binaryXmlHandler.InitiateAsyncSign(dcParams, signer.epx, SBStrUtils.__Global.StrToUTF8(signer.epy.PP()));
                            else if (signer.epx.Count == 1)
                                binaryXmlHandler.Sign(signer.epu.sT());
                            else
                                binaryXmlHandler.Sign(signer.epx);
                        }
                    else if (zq.ka(signer.gct.OpenXMLDocument))
                    {
                        // A negative q means no signature line. Otherwise q must be below
                        // SignatureLineCount, and zq.ka must not accept that line's
                        // SignatureHandler. For example, with 2 lines q = 2 raises this error,
                        // while q = 1 passes only if that line's handler fails zq.ka.
                        if ((settings.q >= 0) && ((settings.q >= signer.gct.OpenXMLDocument.SignatureLineCount) || zq.ka(signer.gct.OpenXMLDocument[settings.q].SignatureHandler)))
                            aT.Ed(0x00100002, "Signature line index is out of bounds");
                        // For an unsigned document whose DocumentType value is 3 and whose
                        // calculation mode value isn't 1, the mode is set to Manual before the
                        // signature is added; once IsSigned is true the mode is left alone.
                        if ((!signer.gct.IsSigned && ((int)signer.gct.OpenXMLDocument.DocumentType == 3)) && ((int)signer.gct.OpenXMLDocument.WorkbookCalculationMode != 1))
                            signer.gct.OpenXMLDocument.WorkbookCalculationMode = SBOffice.TSBOfficeWorkbookCalculationMode.Manual;
                        openXmlHandler = new SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler(null);
                        signer.gct.AddSignature(openXmlHandler, true);
                        openXmlHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(signer.PrepareSignature);
                        openXmlHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(JfV.kj(settings.F));
                        // With C set the whole package is signed, otherwise only the main document
                        // part is signed; core properties are added only when W is set.
                        if (settings.C)
                            openXmlHandler.AddDocument();
                        else
                            openXmlHandler.AddPart(signer.gct.OpenXMLDocument.OfficeDocumentPart);
                        if (settings.W)
                            openXmlHandler.AddCoreProperties();
                        signer.AssignSignatureInfo(openXmlHandler.SignatureInfoV1);
                        // The literal "#auto" leaves SignatureId to the handler, and an empty V,
                        // as judged by aT.a, keeps the handler's own part name.
                        if (settings.S != "#auto")
                            openXmlHandler.SignatureId = settings.S;
                        if (!aT.a(settings.V))
                            openXmlHandler.SignaturePartName = settings.V;

                        // The handler is bound to the signature line only after it is configured,
                        // and only for a q that passed the bounds check above.
                        if (settings.q >= 0)
                            signer.gct.OpenXMLDocument[settings.q].SignatureHandler = openXmlHandler;

                        openXmlHandler.OwnXAdESProcessor = true;
                        openXmlHandler.XAdESProcessor = signer.CreateXAdESSigner();

                        signer.U(0, signer.ems + ".BeforeSign.OfficeDocument", signer.gct);
                        signer.U(0, signer.ems + ".BeforeSign.OfficeOpenXMLSignatureHandler", openXmlHandler);

                        // OpenXML embeds the certificate InSignature, while the OpenXPS branch
                        // below uses InCertificatePart.
                        if (asyncMode)
                            if (signer.epx.Count == 1)
                                asyncState = openXmlHandler.InitiateAsyncSign(dcParams, signer.epx[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature, SBStrUtils.__Global.StrToUTF8(signer.epy.PP()));
                            else
                                asyncState = openXmlHandler.InitiateAsyncSign(dcParams, signer.epx, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature, SBStrUtils.__Global.StrToUTF8(signer.epy.PP()));
                        else if (signer.epx.Count == 1)
                            openXmlHandler.Sign(signer.epu.sT());
                        else
                            openXmlHandler.Sign(signer.epx);
                    }
                    else if (zq.ka(signer.gct.OpenXPSDocument))
                    {
                        SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler xpsHandler = new SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler(null);
                        signer.gct.AddSignature(xpsHandler, true);
                        xpsHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(signer.PrepareSignature);
                        xpsHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(JfV.kj(settings.F));
                        xpsHandler.AddDocument();
                        // settings.Y() and settings.v() are the values returned by the c() and M()
                        // accessors, so those accessors decide whether core properties and the
                        // signature origin are added.
                        if (settings.Y())
                            xpsHandler.AddCoreProperties();
                        if (settings.v())
                            xpsHandler.AddSignatureOrigin();

                        if (settings.S != "#auto")
                            xpsHandler.SignatureId = settings.S;
                        if (!aT.a(settings.V))
                            xpsHandler.SignaturePartName = settings.V;
                        xpsHandler.OwnXAdESProcessor = true;
                        xpsHandler.XAdESProcessor = signer.CreateXAdESSigner();

                        signer.U(0, signer.ems + ".BeforeSign.OfficeDocument", signer.gct);
                        signer.U(0, signer.ems + ".BeforeSign.OfficeOpenXPSSignatureHandler", xpsHandler);

                        if (asyncMode)
                            if (signer.epx.Count == 1)
                                asyncState = xpsHandler.InitiateAsyncSign(dcParams, signer.epx[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, SBStrUtils.__Global.StrToUTF8(signer.epy.PP()));
                            else
                                asyncState = xpsHandler.InitiateAsyncSign(dcParams, signer.epx, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, SBStrUtils.__Global.StrToUTF8(signer.epy.PP()));
                        else if (signer.epx.Count == 1)
                            xpsHandler.Sign(signer.epu.sT());
                        else
                            xpsHandler.Sign(signer.epx);
                    }
                    else if (zq.ka(signer.gct.OpenDocument))
                    {
                        // The OpenDocument handler takes no signature part name; SignatureId is
                        // its only optional setting.
                        SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = new SBOfficeSecurity.TElOpenOfficeSignatureHandler(null);
                        signer.gct.AddSignature(openOfficeHandler, true);
                        openOfficeHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(signer.PrepareSignature);
                        openOfficeHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(JfV.kj(settings.F));
                        openOfficeHandler.AddDocument();

                        if (settings.S != "#auto")
                            openOfficeHandler.SignatureId = settings.S;
                        openOfficeHandler.OwnXAdESProcessor = true;
                        openOfficeHandler.XAdESProcessor = signer.CreateXAdESSigner();

                        signer.U(0, signer.ems + ".BeforeSign.OfficeDocument", signer.gct);
                        signer.U(0, signer.ems + ".BeforeSign.OpenOfficeSignatureHandler", openOfficeHandler);

                        if (asyncMode)
                            if (signer.epx.Count == 1)
                                asyncState = openOfficeHandler.InitiateAsyncSign(dcParams, signer.epx[0], SBStrUtils.__Global.StrToUTF8(signer.epy.PP()));
                            else
                                asyncState = openOfficeHandler.InitiateAsyncSign(dcParams, signer.epx, SBStrUtils.__Global.StrToUTF8(signer.epy.PP()));
                        else if (signer.epx.Count == 1)
                            openOfficeHandler.Sign(signer.epu.sT());
                        else
                            openOfficeHandler.Sign(signer.epx);
                    }
                    else
                        aT.Ed(0x01700002, "Unsupported document format");

                    // Runs once for whichever branch signed, after that handler's Sign or
                    // InitiateAsyncSign call has returned.
                    signer.U(0, signer.ems + ".AfterSign.OfficeDocument", signer.gct);
                }
                catch (Exception ex)
                {
                    // Any exception from the branch, including an aY, goes to zq.Ep with this
                    // message; succeeded becomes true only when control leaves this block
                    // normally.
                    zq.Ep(ex, "Failed to sign data");
                }
                succeeded = true;
            }
            finally
            {
                // Runs on every exit after the Signable check. dcParams and pskHandler are each
                // passed by reference to aT.j as object and cast back; outside async mode both are
                // still null.
                object disposable = dcParams;
                aT.j(ref disposable);
                dcParams = (SBDCSec.TElDCParameters)disposable;
                disposable = pskHandler;
                aT.j(ref disposable);
                pskHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)disposable;
                // e gets succeeded, which is false when validation or signing threw.
                signer.e(succeeded);
                ((oU)signer).f();
            }
            // asyncState is non-null only when one of the InitiateAsyncSign calls ran.
            return asyncState;
        }

        /// <summary>
        /// The base version returns null, so handlers get a null XAdESProcessor; Jko overrides it
        /// to build one from the settings.
        /// </summary>
        protected virtual SBXMLAdESIntf.TElXAdESSigner CreateXAdESSigner() { return null; }

        /// <summary>
        /// Maps the gcm setting to the one document format it allows: 1 or 2 allow binary, 3
        /// OpenXML, 4 OpenXPS and 5 OpenDocument. Any other value, such as 0, accepts every format.
        /// </summary>
        protected bool IsFormatSupported()
        {
            switch (((Jkc)eqd).gcm)
            {
                case 1:
                case 2:
                    return gct.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfBinary;
                case 3:
                    return gct.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenXML;
                case 4:
                    return gct.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenXPS;
                case 5:
                    return gct.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenDocument;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Copies the gco settings object into the handler's SignatureInfoV1 through Assign.
        /// </summary>
        protected void AssignSignatureInfo(SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 info)
        {
            info.Assign(((Jkc)eqd).gco);
        }

        /// <summary>
        /// Handler for OnPrepareSignature that does nothing for direct or async signing. For
        /// external signing it requires method value 0 from Jo(), chooses PKCS#1, sets
        /// ExternalHashCalculation from epy.Pq() and connects the XML signer's OnRemoteSign to f.
        /// </summary>
        protected void PrepareSignature(Object sender, SBXMLSig.TElXMLSigner xmlSigner)
        {
            Jkl signer = this;
            if (signer.externalSigning)
            {
                if (signer.Jo().PI() == 0)
                    xmlSigner.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                else
                    aT.Ed(0x00100002, "Unsupported async sign method");

                xmlSigner.RemoteSigningParams.ExternalHashCalculation = signer.epy.Pq();

                xmlSigner.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(signer.f);
            }
        }

        /// <summary>
        /// emr takes priority and is used as a JkG, eventSink is used only when emr is null, and
        /// with neither set the event is dropped.
        /// </summary>
        protected override void u(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
        {
            if (emr != null)
                (emr as JkG).FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
            else if (eventSink != null)
                eventSink.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
        }

        /// <summary>
        /// Same routing as ExternalSign: emr first, then eventSink.
        /// </summary>
        protected override void Ey(string eventId, string eventParam)
        {
            if (emr != null)
                emr.FireNotification(eventId, eventParam);
            else if (eventSink != null)
                eventSink.FireNotification(eventId, eventParam);
        }

        protected override void Eg(int errorCode, string description)
        {
            if (emr != null)
                emr.FireError(errorCode, description);
            else if (eventSink != null)
                eventSink.FireError(errorCode, description);
        }

        /// <summary>
        /// Accessors over the Jkc settings. a and o read and write ad_, the OfficeSignatureType
        /// value. The other pairs wrap Jkc methods, and the OpenXPS branch reads c() as Y() and M()
        /// as v().
        /// </summary>
        public int a() { return ((Jkc)eqd).ad_; }

        public void o(int value) { ((Jkc)eqd).ad_ = value; }

        public string X() { return ((Jkc)eqd).lw(); }

        public void I(string value) { ((Jkc)eqd).M(value); }

        public bool w() { return ((Jkc)eqd).U(); }

        public void j(bool value) { ((Jkc)eqd).b(value); }

        public bool M() { return ((Jkc)eqd).v(); }

        public void q(bool value) { ((Jkc)eqd).G(value); }

        public bool c() { return ((Jkc)eqd).Y(); }

        public void h(bool value) { ((Jkc)eqd).R(value); }

        /// <summary>
        /// AssignEventSink runs first and, being virtual, uses the Jko override on a Jko object; k
        /// is set to 1 here, and a Jko constructor later replaces it with 6.
        /// </summary>
        public Jkl(object owner, object context) : base(owner, context)
        {
            AssignEventSink(owner);
            ems = "OfficeSigner";

            ((Jkc)eqd).k = 1;
        }

        public override void xC() { base.xC(); }

        /// <summary>
        /// Direct signing: the certificate checks in SignDocument apply, and the returned state,
        /// null without asyncMode, is discarded.
        /// </summary>
        [ae("Sign")]
        public void P()
        {
            Jkl signer = this;
            try
            {
                signer.SignDocument(false, false);
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Failed to sign data");
            }
        }

        /// <summary>
        /// External signing skips the certificate checks; the signature value is requested through
        /// the remote-sign hook that PrepareSignature installs.
        /// </summary>
        [ae("SignExternal")]
        public void j()
        {
            Jkl signer = this;
            try
            {
                signer.SignDocument(true, false);
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Failed to sign data");
            }
        }

        /// <summary>
        /// Returns the pending state as UTF-8 text, encoded as JSON when epy.Pd() is 4 and as XML
        /// otherwise; SignAsyncEnd and ExtractAsyncData read replies with the same Pd() test.
        /// </summary>
        [ae("SignAsyncBegin")]
        public string U()
        {
            Jkl signer = this;
            SBDC.TElDCAsyncState state;
            MemoryStream stream;
            string result = default(string);
            try
            {
                state = null;
                object disposable;
                try
                {
                    state = signer.SignDocument(false, true);
                    stream = new MemoryStream();
                    try
                    {
                        if (signer.epy.Pd() == 4)
                            state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                        else
                            state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                        result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
                    }
                    finally
                    {
                        // The stream and then the state are handed to aT.j in nested finally
                        // blocks, so both calls happen even when serialization throws.
                        disposable = stream;
                        aT.j(ref disposable);
                        stream = (MemoryStream)disposable;
                    }
                }
                finally
                {
                    disposable = state;
                    aT.j(ref disposable);
                    state = (SBDC.TElDCAsyncState)disposable;
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Failed to sign data");
            }
            return result;
        }

        /// <summary>
        /// Reopens the document for update and completes its last signature handler with the state
        /// parsed from asyncReply, so at least one handler must exist. P, the Close call, receives
        /// succeeded, which stays false if opening, parsing or the state cleanup throws.
        /// </summary>
        [ae("SignAsyncEnd")]
        public void M(string asyncReply)
        {
            Jkl signer = this;
            bool succeeded;
            SBDC.TElDCAsyncState state;
            object disposable;
            SBOffice.TElOfficeCustomSignatureHandler handler;
            SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler;
            SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler;
            SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler;
            Exception error;

            try
            {
                succeeded = false;
                signer.L(true);
                try
                {
                    state = Jfi.L(asyncReply, signer.epy.PO(), signer.epy.Pd() == 4);
                    try
                    {
                        if (signer.gct.SignatureHandlerCount <= 0)
                            aT.Ed(0x0170000A, "No signature found to complete the asynchronous signing");

                        try
                        {
                            handler = signer.gct[signer.gct.SignatureHandlerCount - 1];
                            signer.U(0, signer.ems + ".BeforeCompleteAsyncSign.SignatureHandler", handler);
                            // Each of the three XML-based handler types is given a new XAdES
                            // processor from CreateXAdESSigner and owns it, as in SignDocument;
                            // other handler types are completed unchanged.
                            if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
                            {
                                openXmlHandler = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
                                openXmlHandler.OwnXAdESProcessor = true;
                                openXmlHandler.XAdESProcessor = signer.CreateXAdESSigner();
                            }
                            else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
                            {
                                binaryXmlHandler = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
                                binaryXmlHandler.OwnXAdESProcessor = true;
                                binaryXmlHandler.XAdESProcessor = signer.CreateXAdESSigner();
                            }
                            else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
                            {
                                openOfficeHandler = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
                                openOfficeHandler.OwnXAdESProcessor = true;
                                openOfficeHandler.XAdESProcessor = signer.CreateXAdESSigner();
                            }
                            signer.gct.CompleteAsyncSign(handler, state);
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                            zq.Ep(error, "Failed to sign data");
                        }
                    }
                    finally
                    {
                        disposable = state;
                        aT.j(ref disposable);
                        state = (SBDC.TElDCAsyncState)disposable;
                        ((oU)signer).f();
                    }
                    succeeded = true;
                }
                finally
                {
                    signer.P(succeeded);
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                error = ex;
                zq.Ep(error, "Operation failed");
            }
        }

        /// <summary>
        /// Reads only the reply and never opens the document. It parses the reply as SignAsyncEnd
        /// does, runs the BeforeExtractAsyncData hook and returns the embedded additional data as
        /// UTF-8 text.
        /// </summary>
        [ae("ExtractAsyncData")]
        public string G(string asyncReply)
        {
            Jkl signer = this;
            SBDC.TElDCAsyncState state;
            object disposable;
            byte[] data;
            string result = default(string);
            try
            {
                state = Jfi.L(asyncReply, signer.epy.PO(), signer.epy.Pd() == 4);
                try
                {
                    signer.U(0, signer.ems + ".BeforeExtractAsyncData.AsyncState", state);
                    data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
                    result = SBStrUtils.__Global.UTF8ToStr(data);
                }
                finally
                {
                    disposable = state;
                    aT.j(ref disposable);
                    state = (SBDC.TElDCAsyncState)disposable;
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Operation failed");
            }
            return result;
        }

        /// <summary>
        /// Backed by ad_; the value 1 selects the CryptoAPI handler for binary documents.
        /// </summary>
        [ar("OfficeSignatureType")]
        public int C
        {
            get {
                Jkl signer = this;
                return signer.a();
            }
            set {
                Jkl signer = this;
                signer.o(value);
            }
        }

        public override aN.sd xT()
        {
            return Jkl.Vs.Instance;
        }

        /// <summary>
        /// Factory with one static Instance created in the static constructor; p builds a new Jkl,
        /// and Jko.VH derives from this class and hides Instance with its own.
        /// </summary>
        public class Vs : Ve
        {
            internal static readonly Jkl.Vs Instance;

            public Vs()
            {
            }

            public override Type xH()
            {
                return typeof(Jkl);
            }

            static Vs()
            {
                Instance = new Vs();
            }
            public override object p(object owner, object context)
            {
                return new Jkl(owner, context);
            }
        }

    }
}
