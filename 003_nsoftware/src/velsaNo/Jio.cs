/*
 * Signs XML documents or raw data with an SBXMLSig signer, producing one of three layouts chosen
 * by SignatureType: detached, enveloping or enveloped. Settings come from the Jic object in eqd
 * and from inherited fields. Sign, SignExternal and SignAsyncBegin all run a(bool, bool): it
 * validates the inputs, loads the documents, builds a new signer with kZ, adds references and key
 * info, generates the signature and saves it. SignAsyncEnd builds a signer again and finishes an
 * async signature on the loaded document. The signer's formatting callbacks pass through emq and
 * then to the IXMLSignerEvents sink captured from the owner.
 */
namespace velsaNo {
    using System;

    /// <summary>
    /// HT, nested at the end of the class, is the factory that creates instances of this class and
    /// reports its type.
    /// </summary>
    [aU("XMLSigner", 1794, "")]
    public class Jio : Jil {
        /// <summary>
        /// Set by kx only when the owner implements IXMLSignerEvents. Every Fire call on it checks
        /// for null first, so without such an owner the event is simply not raised.
        /// </summary>
        protected IXMLSignerEvents fsx;
        /// <summary>
        /// Signer for the current operation. kZ builds it, and uk releases it in each finally path.
        /// L(element), a() and the formatting handlers read it, so they are only meaningful after
        /// kZ has run.
        /// </summary>
        protected SBXMLSig.TElXMLSigner f;
        /// <summary>
        /// Input type. It is stored with the caller's casing when it matches "xml", "data" or
        /// "base64", otherwise it falls back to "XML". X() checks it for xml, and CreateDataObject
        /// checks it for base64.
        /// </summary>
        protected string fsy;
        /// <summary>
        /// Enveloping object ID. kZ copies it into each new signer, and L(element) generates one on
        /// the signer when it is empty for a type 2 reference.
        /// </summary>
        protected string F;
        protected string g;
        protected string fsz;
        /// <summary>
        /// Indices into epv picked through KeyInfoX509Chain. Entries outside 0..epv.Count-1 are
        /// skipped when the certificate store is built. When there are no entries, ftb decides
        /// instead.
        /// </summary>
        protected int[] fta;
        /// <summary>
        /// Only consulted when fta is empty: true adds the whole epv list through JfM.f, false adds
        /// nothing. These are the "all" and "none" values of KeyInfoX509Chain.
        /// </summary>
        protected bool ftb;
        /// <summary>
        /// UseMultipleX509DataNodes. When true, each certificate in the store gets its own X509Data
        /// node in KeyInfo instead of one node holding the whole store.
        /// </summary>
        protected bool ftc;
        /// <summary>
        /// Passes the reference to aT.j by ref and returns whatever aT.j leaves in it. Callers
        /// write x = FreeObject(x) so the variable picks up that result.
        /// </summary>
        private static T FreeObject<T>(T obj) where T : class {
            object reference = obj;
            aT.j(ref reference);
            return (T)reference;
        }
        /// <summary>
        /// Restores the defaults. It runs from the constructor and from xN. A signer left from an
        /// earlier operation is released before the chain selection is reset.
        /// </summary>
        private void InitializeSettings() {
            ((Gi)(Jic)(this.eqd)).S = 1;
            fsy = "XML";
            F = "";
            g = "";
            fsz = "";
            if (f != null) uk();
            // Same pair of steps that S uses before parsing KeyInfoX509Chain, so the chain setting
            // starts in the state EQ reports as "all".
            fta = aT.EF(fta, 0);
            ftb = true;
            ftc = false;
        }
        /// <summary>
        /// Adds one default reference to the signer; callers use it when no explicit references
        /// exist. The digest comes from the hash algorithm name in eqd.lw(). The URI and the
        /// transforms depend on the signature type that is current when this runs.
        /// </summary>
        protected void L(SBXMLCore.TElXMLDOMElement element) {
            // Type 4 needs an element to reference. When zq.ka rejects the element, nothing is
            // added, and a() later adds a reference once its target element is known.
            if (f.SignatureType == 4 && !zq.ka(element)) return;
            SBXMLSec.TElXMLReference reference = new SBXMLSec.TElXMLReference();
            f.References.Add(reference);
            reference.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(JfV.kj(eqd.lw()));
            if (f.SignatureType == 4) {
                string uri;
                // When the element is the document root, an empty URI references the whole
                // document.
                if (element.ParentNode is SBXMLCore.TElXMLDOMDocument)
                    uri = "";
                else {
                    // An ID already read from the element by JiH.a is reused. Otherwise a new one
                    // of the form "id-" plus a random number is generated and written back with
                    // JiH.c, so the "#" URI can be resolved.
                    uri = JiH.a(element, fsq, fsr);
                    if (string.IsNullOrEmpty(uri)) {
                        uri = "id-" + aT.qj(SBRandom.__Global.SBRndGenerate(2147483647U));
                        JiH.c(element, uri, fsq, fsr);
                    }
                    uri = "#" + uri;
                }
                reference.URI = uri;
                reference.URINode = element;
                // Enveloped transform, so that the digest does not cover the signature element
                // that will be placed inside this element.
                reference.TransformChain.AddEnvelopedSignatureTransform();
            } else if (f.SignatureType == 2) {
                // A generated ID stays on the signer, so CreateDataObject and
                // CreateObjectFromNodes, which read f.EnvelopingObjectID afterwards, give the
                // Object the same ID that this URI points at.
                if (string.IsNullOrEmpty(f.EnvelopingObjectID)) f.EnvelopingObjectID = "id-" + aT.qj(
                    SBRandom.__Global.SBRndGenerate(2147483647U));
                reference.URI = "#" + f.EnvelopingObjectID;
                reference.RefType = "http://www.w3.org/2000/09/xmldsig#Object";
            } else {
                // Detached layout: the reference uses the URI in fsw.
                reference.URI = fsw;
                // When a() holds, the content comes from the separate data source. v() chooses
                // between the parsed document p, canonicalized, and a copy of the raw bytes in
                // fsv. Otherwise XML input uses eme's root and other input uses a copy of emv.
                if (a())
                    if (((Jil)this).v()) {
                        reference.URINode = p.DocumentElement;
                        reference.TransformChain.AddCanonicalizationTransform(1);
                    } else
                        reference.URIData = SBBufferUtils.__Global.CloneArray(fsv);
                else if (X()) {
                    reference.URINode = eme.DocumentElement;
                    reference.TransformChain.AddCanonicalizationTransform(1);
                } else
                    reference.URIData = SBBufferUtils.__Global.CloneArray(emv);
            }
        }
        /// <summary>
        /// Core signing pass. It returns the async state only when isAsync is set, and null
        /// otherwise. isExternal sends the signing step out through RemoteSigningParams. Both flags
        /// skip the check for a private key on the certificate.
        /// </summary>
        protected SBDC.TElDCAsyncState a(bool isExternal, bool isAsync) {
            SBDC.TElDCAsyncState asyncState = null;
            // Earlier results are reset before any check can fail.
            emy = aT.P();
            Jic settings = (Jic)(this.eqd);
            settings.lC();
            settings.eqt = aT.P();
            // emf is incremented once signing starts. Input validation and document loading
            // therefore run only when no earlier pass has been counted.
            if (emf == 0) {
                // When settings.f, the type kZ copies into the signer, is 4, the signature is
                // saved into an element of the XML document. A non-XML input type is therefore
                // refused in that case.
                if (!X() && settings.f == 4)
                    aT.Ed(1048578, "Neither input filename nor an input stream have been provided");
                // XML input with any type other than 1 needs a file name in emt, a stream in emu
                // or bytes in emv.
                if (X() && settings.f != 1 && aT.a(emt) && emu == null && (emv == null || emv.Length == 0))
                    aT.Ed(1048578, "Neither input filename nor an input stream have been provided");
                // emw and emx are the two output targets, and only one of them may be given.
                if (!aT.a(emw) && emx != null)
                    aT.Ed(1048578, "Either output filename or output stream should be specified, but not both");
            }

            // There is no default canonicalization: settings.K must be non-zero.
            if (settings.K == 0)
                aT.Ed(1048578, "Requires an explicit canonicalization method");
            // The certificate is skipped when settings.c is set, because the HMAC branch further
            // down signs with the key in eld instead.
            if (!isExternal && !isAsync && !settings.c) {
                if (epu == null || epu.sT() == null)
                    aT.Ed(1048578, "No signing certificate is provided");
                if (!epu.sT().PrivateKeyExists)
                    aT.Ed(1048581, "The certificate does not have an associated private key");
            }

            // Both documents are released and created again, so a repeated call never keeps nodes
            // from the previous input.
            if (emf == 0) {
                eme = FreeObject(eme);
                eme = new SBXMLCore.TElXMLDOMDocument();
                p = FreeObject(p);
                p = new SBXMLCore.TElXMLDOMDocument();
                // XML input is parsed through Jil.X. Other input types go through LoadInputData,
                // which only reads the raw bytes into emv.
                if (X()) {
                    if (!aT.a(emt) || emu != null || (emv != null && emv.Length > 0))
                        ((Jil)this).X();
                }
                else if (!aT.a(emt) || emu != null)
                    LoadInputData();
                // An aY exception passes through unchanged, and any other exception is reported
                // through zq.Ep with the load message.
                try {
                    ((Jil)this).P();
                    ((Jil)this).a();
                    if (ept && fss.Count > 0) Y(false);
                }
                catch (aY) {
                    throw;
                }
                catch (Exception loadError) {
                    zq.Ep(loadError, "Failed to load the file");
                }
            }
            // Passed to L(bool) in the finally block below, which runs whether signing succeeded
            // or threw.
            bool succeeded = false;
            emf++;
            try {
                SBXMLCore.TElXMLDOMElement targetElement = null;
                SBXMLCore.TElXMLDOMNode targetNode = null;
                SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
                SBXMLSec.TElXMLKeyInfoHMACData hmacData = null;
                SBXMLCore.TElXMLDOMDocument oldDocument = null;
                SBXMLSig.TElXMLObject dataObject = null;
                // Each pass gets a new signer built from the current settings.
                f = kZ();
                // A detached signature with a separate data file, stream or byte array loads that
                // data before any reference is built.
                if (f.SignatureType == 1
                    && (!string.IsNullOrEmpty(fst) || fsu != null || (fsv != null && fsv.Length > 0))) {
                    if (string.IsNullOrEmpty(fst) && fsu == null && (fsv == null || fsv.Length == 0))
                        aT.Ed(1048578, "Neither data filename nor a data stream have been provided");
                    if (!string.IsNullOrEmpty(fst) && fsu != null)
                        aT.Ed(1048578, "Either data filename or data stream should be specified, but not both");
                    // A file name that does not exist is rejected here, before anything tries to
                    // load it.
                    if (!string.IsNullOrEmpty(fst) && !System.IO.File.Exists(fst))
                        aT.Ed(39845890, "Data file does not exist");
                    if (((Jil)this).v()) ((Jil)this).j();
                    else if (!string.IsNullOrEmpty(fst) || fsu != null) ((Jil)this).U();
                }

                // External signing supports only epy.PI() == 0, which maps to PKCS#1. The signer's
                // OnRemoteSign is handed to base.f.
                if (isExternal) {
                    if (epy.PI() == 0) f.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                    else aT.Ed(1048578, "Unsupported async sign method");
                    f.RemoteSigningParams.ExternalHashCalculation = epy.Pq();
                    f.OnRemoteSign += base.f;
                }

                // Store for KeyInfo: the signing certificate is added with true, and chain
                // certificates with false. It is released in the finally block.
                SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
                try {
                    string referenceUri = "";
                    SBXMLCore.TElXMLNodeSet nodes;
                    if (f.SignatureType == 4) {
                        // Type 4: the element found by S using the XPath in settings.fsn becomes
                        // the parent of the signature.
                        targetElement = S(eme, settings.fsn, emk);
                        if (targetElement == null) aT.Ed(39845896, "XML element not found: " + settings.fsn);
                    }
                    else if (f.SignatureType == 2)
                        if (X()) {
                            // Enveloping with XML input. One matched node is wrapped as it is.
                            // With several matches the signature switches to type 4 on the first
                            // node's parent, and the nodes are moved into an Object. Example: an
                            // XPath matching three <item> children of <list> leaves <list> holding
                            // the signature and an Object with the three copies.
                            nodes = JiH.I(eme, settings.fsn, emk);
                            try {
                                if (nodes == null || nodes.Count == 0)
                                    aT.Ed(39845896, "XML element not found: " + settings.fsn);
                                if (nodes.Count == 1) targetNode = nodes[0];
                                else {
                                    // L(null) runs while the type is still 2, so it generates the
                                    // Object ID and a "#"-reference to it before the type changes.
                                    if (elf.Count == 0) L(null);
                                    f.SignatureType = 4;
                                    targetElement = (SBXMLCore.TElXMLDOMElement)nodes[0].ParentNode;
                                    dataObject = CreateObjectFromNodes(nodes);
                                }
                            }
                            finally {
                                // Released in finally, even when no node matched.
                                nodes = FreeObject(nodes);
                            }
                        }
                        else {
                            // Non-XML input cannot be enveloped. The reference to the Object is
                            // added while the type is 2, and the type then becomes 1 with the
                            // payload wrapped by CreateDataObject.
                            if (elf.Count == 0) L(null);
                            f.SignatureType = 1;
                            dataObject = CreateDataObject();
                        }
                    else
                        referenceUri = fsw;
                    // References added through AddReference or AddDataReference replace the
                    // default one. JiH.y resolves them against p and fsv when a() holds, otherwise
                    // against eme and emv. The default is added only if the branches above did not
                    // already add one.
                    if (elf.Count > 0) if (a()) JiH.y(elf, f.References, p, fsv, emk, fsq, fsr, SBXMLUtils.__Global.StringToXMLString(referenceUri));
                    else JiH.y(elf, f.References, eme, emv, emk, fsq, fsr, SBXMLUtils.__Global.StringToXMLString(referenceUri));
                    else
                    if (f.References.Count == 0) L(targetElement);
                    // The signing certificate is stored first, so certStorage[0] is the one the
                    // single-certificate X509Data node below uses.
                    if (epu != null && epu.sT() != null) certStorage.Add(epu.sT(), true);
                    if (fta == null || fta.Length == 0) {
                        if (ftb) JfM.f(epv, certStorage, false);
                    }
                    else if (epv != null) {
                        var last = (fta.Length) - 1;
                        for (int i = 0; i <= last; i++) {
                            if (fta[i] >= 0 && fta[i] < epv.Count) {
                                JJP certInfo = epv.Y(fta[i]);
                                if (certInfo.sT() != null) certStorage.Add(certInfo.sT(), false);
                            }
                        }
                    }

                    // With ftc set, only certStorage[0] goes into KeyData, and the rest are added
                    // after generation. Otherwise one X509Data node carries the whole store.
                    if (certStorage.Count > 0)
                        if (ftc) {
                            x509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false);
                            x509Data.IncludeKeyValue = l;
                            x509Data.IncludeDataParams = emn;
                            x509Data.Certificate = certStorage[0];
                            f.KeyData = x509Data;
                        }
                        else {
                            x509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false);
                            x509Data.IncludeKeyValue = l;
                            x509Data.IncludeDataParams = emn;
                            x509Data.CertStorage = certStorage;
                            f.KeyData = x509Data;
                        }

                    // HMAC replaces any X509 key data set above. The MAC method comes from the
                    // digest method of the hash named in settings.F, for example a SHA-256 name
                    // leading to the matching HMAC method.
                    if (settings.c) {
                        hmacData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
                        hmacData.Key.Key = SBBufferUtils.__Global.CloneArray(eld);
                        f.KeyData = hmacData;
                        f.SignatureMethodType = 1;
                        f.MACMethod = SBXMLSec.__Global.GetMACMethodFromDigestMethod(
                            SBXMLSec.__Global.HashAlgorithmToDigestMethod(JfV.kj(settings.F)));
                    }
                    else {
                        f.SignatureMethodType = 0;
                        // JiH.D chooses the public-key signature method from the store, the hash
                        // algorithm and settings.r.
                        f.SignatureMethod = JiH.D(certStorage, JfV.kj(settings.F), settings.r, true);
                    }

                    // uJ, uE and ux are empty hooks for subclasses. The U(0, ...) calls notify
                    // listeners around each stage and pass the signer along.
                    uJ();
                    U(0, ems + ".PrepareSignature.XMLSigner", f);
                    if (isAsync) f.GenerateSignatureAsync();
                    else f.GenerateSignature();
                    U(f);
                    // The Object is attached after generation. Setting dataObject to null keeps
                    // the finally block from releasing the instance now held in Signature.Objects.
                    if (zq.ka(dataObject)) {
                        f.Signature.Objects.Add(dataObject);
                        dataObject = null;
                    }

                    settings.fso.q(f.Signature.Objects, eme);
                    // Extra nodes for indices 1..Count-1. With three certificates, cert 0 is
                    // already in KeyData, and nodes for certs 1 and 2 are added here, each after
                    // Update.
                    if (certStorage.Count > 1 && ftc) {
                        var lastIndex = (certStorage.Count - 1);
                        for (int index = 1; index <= lastIndex; index++) {
                            var extraX509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false);
                            extraX509Data.IncludeKeyValue = l;
                            extraX509Data.IncludeDataParams = emn;
                            extraX509Data.Certificate = certStorage[index];
                            extraX509Data.Update();
                            f.Signature.KeyInfo.Add(extraX509Data);
                        }
                    }

                    uE();
                    U(0, ems + ".BeforeSign.XMLSigner", f);
                    try {
                        // Prepares emq, which the OnFormatText and OnFormatElement handlers
                        // delegate to. It receives the enveloping node and its parent, or the
                        // enveloped element, or nothing.
                        if (f.SignatureType == 2 && zq.ka(targetNode)) emq.L(targetNode.ParentNode, targetNode);
                        else
                        if (f.SignatureType == 4) emq.L(targetElement, null);
                        else emq.L(null, null);
                        // this.r is an XPath naming the node to insert the signature before. It
                        // applies to type 4 only, and a missing match is reported.
                        if (f.SignatureType == 4 && !aT.a(this.r)) {
                            f.InsertBeforeNode = JiH.X(eme, this.r, emk);
                            if (f.InsertBeforeNode == null) aT.Ed(39845896, "XML element not found: " + this.r);
                        }
                        else
                            f.InsertBeforeNode = null;

                        // Synchronous save. SaveDetached returns a new document that replaces eme,
                        // and the old one is released. Enveloping saves around targetNode, and the
                        // enveloped layout saves into targetElement.
                        if (!isAsync) if (f.SignatureType == 1) {
                            oldDocument = eme;
                            eme = f.SaveDetached();
                            oldDocument = FreeObject(oldDocument);
                        }
                        else if (f.SignatureType == 2) f.SaveEnveloping(targetNode);
                        else f.SaveEnveloped(targetElement);
                        else {
                            // For an async detached signature, an empty document becomes the
                            // target that InitiateAsyncSign fills. The old document is released in
                            // finally.
                            if (f.SignatureType == 1) {
                                oldDocument = eme;
                                eme = new SBXMLCore.TElXMLDOMDocument();
                                targetNode = eme;
                            }
                            else if (zq.ka(targetElement)) targetNode = targetElement;
                            SBDC.TSBDCAsyncSignMethod signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                            if (epy.PI() == 0) signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                            else aT.Ed(1048578, "Unsupported async sign method");
                            // PSK-authenticated DC request: key ID and secret from epy, the whole
                            // certificate chain requested, and document ID from epy.PO(). The
                            // "neocps" parameter is sent only when epy.fac is non-empty.
                            // InitiateAsyncSign may replace targetNode through ref.
                            SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
                            SBDCSec.TElDCParameters dcParams = new SBDCSec.TElDCParameters();
                            try {
                                if (!string.IsNullOrEmpty(epy.fac)) dcParams.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"),
                                    SBStrUtils.__Global.StrToUTF8(epy.fac), 0);
                                signatureHandler.KeyID = epy.h();
                                signatureHandler.KeySecret = epy.G();
                                dcParams.AsyncSignMethod = signMethod;
                                dcParams.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                                dcParams.SecurityParameters.SignatureHandler = signatureHandler;
                                dcParams.SecurityParameters.UseAuthenticatedRequests = true;
                                dcParams.SecurityParameters.HashAlgorithm = epy.faa;
                                dcParams.PublicKeyAlgorithm = epy.fab;
                                dcParams.DocumentID = epy.PO();
                                asyncState = f.InitiateAsyncSign(dcParams, ref targetNode, SBStrUtils.__Global.StrToUTF8(epy.PP()));
                            }
                            finally {
                                dcParams = FreeObject(dcParams);
                                signatureHandler = FreeObject(signatureHandler);
                            }
                        }
                    }
                    catch (Exception signError) {
                        zq.Ep(signError, "Failed to sign data");
                    }

                    settings.eqt = SBBufferUtils.__Global.CloneArray(f.Signature.SignatureValue.Value);
                    ux();
                    U(0, ems + ".AfterSign.XMLSigner", f);
                    if (emf > 1) q(f.Signature.XMLElement);
                }
                finally {
                    // KeyData is detached from the signer before the key-info objects it points at
                    // are released.
                    f.KeyData = null;
                    x509Data = FreeObject(x509Data);
                    hmacData = FreeObject(hmacData);
                    certStorage = FreeObject(certStorage);
                    oldDocument = FreeObject(oldDocument);
                    uk();
                    // Bytes read from a file or stream are dropped after signing. Bytes that were
                    // supplied directly in emv are kept.
                    if (!aT.a(emt) || emu != null) emv = aT.P();
                    dataObject = FreeObject(dataObject);
                }


                succeeded = true;
            }
            finally {
                L(succeeded);
            }

            return asyncState;
        }
        /// <summary>
        /// True for a detached signature that either has its own data source or has no main input
        /// at all; in both cases p and fsv provide the signed content.
        /// </summary>
        protected bool a() => f.SignatureType == 1 &&
                              ((!string.IsNullOrEmpty(fst) || fsu != null || (fsv != null && fsv.Length > 0)) ||
                               (aT.a(emt) && emu == null && (emv == null || emv.Length == 0)));
        protected bool X() => SBStrUtils.__Global.StringEquals(fsy, "xml", true);
        /// <summary>
        /// OnFormatText handler. emq formats the text first, then the text is converted to the line
        /// array S hands to FireFormatText, and the edited lines are joined back into text.
        /// </summary>
        protected void L(object sender, ref string text, short textType, int level, string indent) {
            emq.L(ref text, textType, level, indent);
            string[] lines = aT.qF(text);
            S(lines, textType, level, indent);
            text = aT.qR(lines);
        }
        /// <summary>
        /// OnFormatElement handler. At state 1 with V set, JiH.P applies V to the element before
        /// formatting. The pre-text and post-text go through emq, then through y, which also gets
        /// JiH.FX of the element.
        /// </summary>
        protected void L(object sender, SBXMLCore.TElXMLDOMElement element, int state, string path, ref string preText, ref string postText) {
            if (state == 1 && !aT.a(V)) JiH.P(element, V);
            emq.L(element, state, path, ref preText, ref postText);
            string[] preLines = aT.qF(preText);
            string[] postLines = aT.qF(postText);
            y(preLines, postLines, state, path, JiH.FX(element));
            preText = aT.qR(preLines);
            postText = aT.qR(postLines);
            // At state 1 the formatted pre-text is also written as a text node. It goes to the
            // document for detached output or when the container is not an element. For enveloped
            // output it goes before a trailing text node (type 3) that passes aT.a(aT.b(...)), or
            // it is appended followed by a newline and emq.q(0). Otherwise it goes before emq.Y()
            // or at the end.
            if (state == 1 && !string.IsNullOrEmpty(preText) && emq.I(f.SignatureType != 2 && eqa.Count == 0)) if (f.SignatureType == 1 || !(emq.I() is SBXMLCore.TElXMLDOMElement))
                element.OwnerDocument.AppendChild(
                    element.OwnerDocument.CreateTextNode(preText));
            else if (f.SignatureType == 4)
                if (emq.I().LastChild != null && emq.I().LastChild.NodeType == 3 &&
                    aT.a(aT.b(emq.I().LastChild.NodeValue))) SBXMLUtils.__Global.InsertTextBeforeXMLElement(preText,
                    emq.I() as SBXMLCore.TElXMLDOMElement, emq.I().LastChild);
                else {
                    SBXMLUtils.__Global.AddTextToXMLElement(preText, emq.I() as SBXMLCore.TElXMLDOMElement);
                    SBXMLUtils.__Global.AddTextToXMLElement("\n" + emq.q(0), emq.I() as SBXMLCore.TElXMLDOMElement);
                }
            else if (emq.Y() != null)
                SBXMLUtils.__Global.InsertTextBeforeXMLElement(preText, emq.I() as SBXMLCore.TElXMLDOMElement,
                    emq.Y());
            else SBXMLUtils.__Global.AddTextToXMLElement(preText, emq.I() as SBXMLCore.TElXMLDOMElement);
        }
        /// <summary>
        /// Virtual so subclasses can replace the event. By default the lines are passed to fsx,
        /// which may edit the array in place.
        /// </summary>
        protected virtual void S(string[] lines, int textType, int level, string indent) {
            if (fsx != null) fsx.FireFormatText(lines, textType, level, indent);
        }
        protected virtual void y(string[] preLines, string[] postLines, int state, string path, bool hasChildElements) {
            if (fsx != null) fsx.FireFormatElement(preLines, postLines, state, path, hasChildElements);
        }
        /// <summary>
        /// emr takes priority over fsx. It is cast to JiY for this event.
        /// </summary>
        protected override void El(int referenceIndex, string uri) {
            if (emr != null) (emr as JiY).FireResolveReference(referenceIndex, uri);
            else if (fsx != null) fsx.FireResolveReference(referenceIndex, uri);
        }
        protected override void u(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
            if (fsx != null) fsx.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
        }
        protected override void Ey(string eventId, string eventParam) {
            if (emr != null) emr.FireNotification(eventId, eventParam);
            else if (fsx != null) fsx.FireNotification(eventId, eventParam);
        }
        protected override void Eg(int errorCode, string description) {
            if (emr != null) emr.FireError(errorCode, description);
            else if (fsx != null) fsx.FireError(errorCode, description);
        }
        /// <summary>
        /// Called from the constructor before InitializeSettings. Owners that do not implement the
        /// interface leave fsx unset.
        /// </summary>
        protected virtual void kx(object owner) {
            if (owner is IXMLSignerEvents) fsx = (IXMLSignerEvents)owner;
        }
        /// <summary>
        /// Builds a new signer from the settings. The inclusive namespace prefix list is applied
        /// only for canonicalization methods 3 and 4. The handlers are attached once per signer,
        /// and each signing pass builds its own signer.
        /// </summary>
        protected virtual SBXMLSig.TElXMLSigner kZ() {
            Jic settings = (Jic)(this.eqd);
            SBXMLSig.TElXMLSigner signer = new SBXMLSig.TElXMLSigner(null);
            signer.SignatureType = settings.f;
            signer.CanonicalizationMethod = settings.K;
            if (settings.K == 3 || settings.K == 4) signer.InclusiveNamespacesPrefixList = settings.ekq;
            signer.IncludeKey = emm;
            signer.KeyName = settings.V;
            signer.EnvelopingObjectID = F;
            signer.EnvelopingObjectEncoding = g;
            signer.EnvelopingObjectMimeType = fsz;
            signer.SignatureCompliance = settings.k;
            signer.OnFormatText += L;
            signer.OnFormatElement += L;
            signer.OnResolveReference += L;
            return signer;
        }
        /// <summary>
        /// Virtual lookup of the type 4 target element, so subclasses can change how the XPath is
        /// resolved.
        /// </summary>
        protected virtual SBXMLCore.TElXMLDOMElement S(SBXMLCore.TElXMLDOMDocument document, string xpath, JVz namespaces) => JiH.w(document, xpath, namespaces);
        protected virtual void uJ() {}
        protected virtual void uE() {}
        protected virtual void ux() {}
        protected virtual void uk() => f = FreeObject(f);
        public string w() => ((Jic)(this.eqd)).fsn;
        public void q(string value) => ((Jic)(this.eqd)).fsn = value;
        public int M() => ((Jic)(this.eqd)).U;
        public void I([ar("XMLSignatureType")] int value) => ((Jic)(this.eqd)).U = value;
        public int c() => ((Jic)(this.eqd)).n_;
        public void Y([ar("XMLCanonicalizationMethod")] int value) => ((Jic)(this.eqd)).n_ = value;
        public string P() => this.eqd.lw();
        public void b(string value) => this.eqd.M(value);
        /// <summary>
        /// Maps the compliance name, ignoring case: empty or XML-DSig gives 0, EBICS 1, EBICS_H3 2,
        /// EBICS_H4 3, EBICS_H5 4; any other name is reported through aT.Ed. ela is switched from
        /// "#auto" to "ds" for XML-DSig and from "ds" to "#auto" for the EBICS variants; other
        /// values are left alone. Example: ela "ds" with "EBICS_H4" gives k = 3 and ela "#auto".
        /// </summary>
        public void K(string compliance) {
            Jic settings = (Jic)(this.eqd);
            if (string.IsNullOrEmpty(compliance) || SBStrUtils.__Global.StringEquals(compliance, "XML-DSig", true)) {
                settings.k = 0;
                if (SBStrUtils.__Global.StringEquals(ela, "#auto")) ela = "ds";
            }
            else if (SBStrUtils.__Global.StringEquals(compliance, "EBICS", true)) {
                settings.k = 1;
                if (SBStrUtils.__Global.StringEquals(ela, "ds")) ela = "#auto";
            }
            else if (SBStrUtils.__Global.StringEquals(compliance, "EBICS_H3", true)) {
                settings.k = 2;
                if (SBStrUtils.__Global.StringEquals(ela, "ds")) ela = "#auto";
            }
            else if (SBStrUtils.__Global.StringEquals(compliance, "EBICS_H4", true)) {
                settings.k = 3;
                if (SBStrUtils.__Global.StringEquals(ela, "ds")) ela = "#auto";
            }
            else if (SBStrUtils.__Global.StringEquals(compliance, "EBICS_H5", true)) {
                settings.k = 4;
                if (SBStrUtils.__Global.StringEquals(ela, "ds")) ela = "#auto";
            }
            else
                aT.Ed(1048580, "Unsupported signature compliance");
        }
        /// <summary>
        /// A match keeps the caller's casing, so "Base64" is stored as written. An unknown value
        /// such as "json" falls back to "XML" without an error.
        /// </summary>
        public void a(string inputType) {
            if (SBStrUtils.__Global.StringEquals(inputType, "xml", true)) fsy = inputType;
            else if (SBStrUtils.__Global.StringEquals(inputType, "data", true)) fsy = inputType;
            else if (SBStrUtils.__Global.StringEquals(inputType, "base64", true)) fsy = inputType;
            else fsy = "XML";
        }
        /// <summary>
        /// Config getter. KeyInfoX509Chain reads "all" or "none" when no indices are set, and the
        /// index list otherwise. Unknown names go to the base class.
        /// </summary>
        protected override string EQ(string name) {
            if (aT.EW(name, "EnvelopingObjectID")) return xT().xA(F);
            else if (aT.EW(name, "EnvelopingObjectEncoding")) return xT().xA(g);
            else if (aT.EW(name, "EnvelopingObjectMimeType")) return xT().xA(fsz);
            else if (aT.EW(name, "SignatureCompliance")) return xT().xA(Y());
            else if (aT.EW(name, "InputType")) return xT().xA(fsy);
            else if (aT.EW(name, "UseMultipleX509DataNodes")) return xT().xA(ftc);
            else if (aT.EW(name, "KeyInfoX509Chain")) {
                if (fta == null || fta.Length == 0) {
                    if (ftb) return xT().xA("all");
                    else return xT().xA("none");
                }
                else return xT().xA(fta);
            }
            else return base.EQ(name);
        }
        /// <summary>
        /// Config setter. KeyInfoX509Chain is reset to the default first, then "none" clears ftb,
        /// "all" keeps the default, and anything else is parsed into fta through xT().b.
        /// </summary>
        protected override void S(string name, string value) {
            if (aT.EW(name, "EnvelopingObjectID")) F = xT().L(value);
            else if (aT.EW(name, "EnvelopingObjectEncoding")) g = xT().L(value);
            else if (aT.EW(name, "EnvelopingObjectMimeType")) fsz = xT().L(value);
            else if (aT.EW(name, "SignatureCompliance")) K(xT().L(value));
            else if (aT.EW(name, "InputType")) a(xT().L(value));
            else if (aT.EW(name, "UseMultipleX509DataNodes")) ftc = xT().q(value);
            else if (aT.EW(name, "KeyInfoX509Chain")) {
                fta = aT.EF(fta, 0);
                ftb = true;
                string chainValue = aT.b(xT().L(value));
                if (aT.EW(chainValue, "none")) ftb = false;
                else if (!aT.EW(chainValue, "all")) fta = xT().b(value);
            }
            else base.S(name, value);
        }
        /// <summary>
        /// Runs the base reset and then restores this class's defaults.
        /// </summary>
        protected override void xN() {
            base.xN();
            InitializeSettings();
        }
        /// <summary>
        /// f is null before InitializeSettings runs, so it has no earlier signer to release.
        /// </summary>
        public Jio(object owner, object parameter) : base(owner, parameter) {
            kx(owner);
            ems = "XMLSigner";
            f = null;
            InitializeSettings();
        }
        public override void xC() => base.xC();
        /// <summary>
        /// Stores a reference to an element with the current hash algorithm, elb, elc and
        /// canonicalization E. It returns the index elf.h gives. Any entry in elf replaces the
        /// default reference during signing.
        /// </summary>
        [ae("AddReference")]
        public int L(string targetXmlElement, string customId, bool autoGenerateElementId) {
            JiU reference = new JiU();
            reference.qy(this.eqd.lw());
            reference.aq(elb);
            reference.aa(elc);
            reference.J = this.E;
            reference.ag(targetXmlElement);
            reference.au(customId);
            reference.aE(autoGenerateElementId);
            return elf.h(reference);
        }
        /// <summary>
        /// Adds a reference to raw bytes under the given ID, with the same hash algorithm, elb and
        /// elc as AddReference.
        /// </summary>
        [ae("AddDataReference")]
        public int q(string id, byte[] data) {
            JiU reference = new JiU();
            reference.qy(this.eqd.lw());
            reference.aq(elb);
            reference.aa(elc);
            reference.qH(id);
            reference.qS(data);
            return elf.h(reference);
        }
        /// <summary>
        /// Synchronous signing with the local certificate. aY passes through, and other exceptions
        /// are wrapped with the signing message.
        /// </summary>
        [ae("Sign")]
        public void j() {
            try {
                a(false, false);
            }
            catch (aY) {
                throw;
            }
            catch (Exception ex) {
                zq.Ep(ex, "Failed to sign data");
            }
        }
        /// <summary>
        /// Signing goes through the remote-sign path, so no private key is required on the
        /// certificate.
        /// </summary>
        [ae("SignExternal")]
        public void U() {
            try {
                a(true, false);
            }
            catch (aY) {
                throw;
            }
            catch (Exception ex) {
                zq.Ep(ex, "Failed to sign data");
            }
        }
        /// <summary>
        /// Starts an async signature and returns the state as UTF-8 text. It is JSON when epy.Pd()
        /// is 4, otherwise XML, and the same choice of encoding must be used when SignAsyncEnd
        /// parses it. The state and the stream are released in finally.
        /// </summary>
        [ae("SignAsyncBegin")]
        public string v() {
            SBDC.TElDCAsyncState asyncState;
            System.IO.MemoryStream stream;
            string result = default;
            try {
                asyncState = null;
                try {
                    asyncState = a(false, true);
                    stream = new System.IO.MemoryStream();
                    try {
                        if (epy.Pd() == 4) asyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                        else asyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                        result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
                    }
                    finally {
                        stream = FreeObject(stream);
                    }
                }
                finally {
                    asyncState = FreeObject(asyncState);
                }
            }
            catch (aY) {
                throw;
            }
            catch (Exception ex) {
                zq.Ep(ex, "Failed to sign data");
            }

            return result;
        }
        /// <summary>
        /// Finishes an async signature on eme, which must already hold the document. Only XML input
        /// is accepted. KeyInfo always uses one X509Data node for the whole store, whatever ftc
        /// says. The signature value is copied into settings.eqt.
        /// </summary>
        [ae("SignAsyncEnd")]
        public void w(string asyncStateText) {
            emy = aT.P();
            Jic settings = (Jic)(this.eqd);
            if (!SBStrUtils.__Global.StringEquals(fsy, "xml", true)) aT.Ed(1048578,
                "Either input filename or input stream should be specified, but not both");
            settings.eqt = aT.P();
            try {
                bool succeeded = false;
                ((Jil)this).M();
                try {
                    f = kZ();
                    SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
                    SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
                    // Parsed with epy.PO() and the same JSON-or-XML choice SignAsyncBegin used.
                    SBDC.TElDCAsyncState asyncState = Jfi.L(asyncStateText, epy.PO(), epy.Pd() == 4);
                    try {
                        if (epu != null && epu.sT() != null) certStorage.Add(epu.sT(), true);
                        if (fta == null || fta.Length == 0) {
                            if (ftb) JfM.f(epv, certStorage, false);
                        }
                        else if (epv != null) {
                            var last = (fta.Length) - 1;
                            for (int i = 0; i <= last; i++) {
                                if (fta[i] >= 0 && fta[i] < epv.Count) {
                                    JJP certInfo = epv.Y(fta[i]);
                                    if (certInfo.sT() != null) certStorage.Add(certInfo.sT(), false);
                                }
                            }
                        }

                        // Same certificate selection as in a(), so the completed signature lists
                        // the same certificates as the first half.
                        if (certStorage.Count > 0) {
                            x509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false);
                            x509Data.IncludeKeyValue = l;
                            x509Data.IncludeDataParams = emn;
                            x509Data.CertStorage = certStorage;
                            f.KeyData = x509Data;
                        }

                        U(0, ems + ".BeforeCompleteAsyncSign.XMLSigner", f);
                        f.CompleteAsyncSign(eme, asyncState);
                        settings.eqt = SBBufferUtils.__Global.CloneArray(f.Signature.SignatureValue.Value);
                    }
                    finally {
                        asyncState = FreeObject(asyncState);
                        certStorage = FreeObject(certStorage);
                        x509Data = FreeObject(x509Data);
                        uk();
                    }

                    succeeded = true;
                }
                finally {
                    L(succeeded);
                }
            }
            catch (aY) {
                throw;
            }
            catch (Exception ex) {
                zq.Ep(ex, "Operation failed");
            }
        }
        /// <summary>
        /// Returns the extra data carried in an async state as UTF-8 text, without changing the
        /// signer or the documents.
        /// </summary>
        [ae("ExtractAsyncData")]
        public string G(string asyncStateText) {
            SBDC.TElDCAsyncState asyncState;
            byte[] data;
            string result = default;
            try {
                asyncState = Jfi.L(asyncStateText, epy.PO(), epy.Pd() == 4);
                try {
                    U(0, ems + ".BeforeExtractAsyncData.AsyncState", asyncState);
                    data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(asyncState);
                    result = SBStrUtils.__Global.UTF8ToStr(data);
                }
                finally {
                    asyncState = FreeObject(asyncState);
                }
            }
            catch (aY) {
                throw;
            }
            catch (Exception ex) {
                zq.Ep(ex, "Operation failed");
            }

            return result;
        }
        /// <summary>
        /// All instances share the single HT.a.
        /// </summary>
        public override aN.sd xT() => Jio.HT.a;
        [ar("XMLSignatureType")]
        public int J { get => M(); set => I(value); }
        [ar("XMLCanonicalizationMethod")]
        public int E { get => c(); set => Y(value); }
        /// <summary>
        /// Wraps the emv bytes in an Object carrying the signer's enveloping ID, MIME type and
        /// encoding. The payload is Base64 text when the input type is base64, and UTF-8 decoded
        /// text otherwise.
        /// </summary>
        private SBXMLSig.TElXMLObject CreateDataObject() {
            SBXMLSig.TElXMLObject dataObject = new SBXMLSig.TElXMLObject();
            dataObject.ID = f.EnvelopingObjectID;
            dataObject.MimeType = f.EnvelopingObjectMimeType;
            dataObject.Encoding = f.EnvelopingObjectEncoding;
            byte[] data = emv;
            if (SBStrUtils.__Global.StringEquals(fsy, "base64", true)) dataObject.DataList.Add(
                eme.CreateTextNode(SBXMLUtils.__Global.ConvertToBase64String(data)));
            else dataObject.DataList.Add(eme.CreateTextNode(SBStrUtils.__Global.UTF8ToStr(data), true));
            SBUtils.__Global.ReleaseArray(ref data);
            return dataObject;
        }
        /// <summary>
        /// Each node is deep-cloned into the Object and then removed from its parent, so the
        /// content exists only inside the Object. The parent stays in the document to receive the
        /// signature.
        /// </summary>
        private SBXMLSig.TElXMLObject CreateObjectFromNodes(SBXMLCore.TElXMLNodeSet nodes) {
            SBXMLSig.TElXMLObject dataObject = new SBXMLSig.TElXMLObject();
            dataObject.ID = f.EnvelopingObjectID;
            dataObject.MimeType = f.EnvelopingObjectMimeType;
            dataObject.Encoding = f.EnvelopingObjectEncoding;
            var last = nodes.Count - 1;
            for (int i = 0; i <= last; i++) {
                SBXMLCore.TElXMLDOMNode node = nodes[i];
                dataObject.DataList.Add(node.CloneNode(true));
                node.ParentNode.RemoveChild(node);
            }

            return dataObject;
        }
        /// <summary>
        /// A file named in emt is opened through zq.f and released after reading. A stream supplied
        /// in emu is read into emv but left open. Errors are wrapped with the load message.
        /// </summary>
        private void LoadInputData() {
            try {
                if (!aT.a(emt)) {
                    System.IO.Stream stream = zq.f(emt);
                    try {
                        emv = zq.j(stream);
                    }
                    finally {
                        stream = FreeObject(stream);
                    }
                }
                else if (emu != null) {
                    System.IO.Stream stream = emu;
                    emv = zq.j(stream);
                }
            }
            catch (Exception ex) {
                zq.Ep(ex, "Failed to load the file");
            }
        }
        /// <summary>
        /// Factory for the class: xH reports the type, and p creates an instance for an owner and
        /// parameter.
        /// </summary>
        public class HT : Jil.Hc {
            internal static readonly HT a = new HT();
            public HT() {}
            public override Type xH() => typeof(Jio);
            public override object p(object owner, object parameter) => new Jio(owner, parameter);
        }
    }
}
