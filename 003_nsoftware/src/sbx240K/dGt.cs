/*
 * Produces XML signatures with a TElXMLSigner created anew for each operation. Settings live
 * partly in the settings object epp (cast to dGC) and partly in fields of this class, which Yi and
 * q read and write by name. Sign, SignExternal and SignAsyncBegin all run the core method d, which
 * checks inputs, loads documents, builds the signer with gz, adds references and key info,
 * generates the signature and saves it in detached, enveloping or enveloped form. SignAsyncEnd and
 * ExtractAsyncData parse a serialized async reply and either complete a signature on the loaded
 * document elw or return data carried in the reply. Signer events for formatting, reference
 * resolution, notifications and errors are forwarded to the handler emh or the owner fpm.
 */
namespace sbx240K {
    using System;

    /// <summary>
    /// The signer for an operation is held in t only during d or SignAsyncEnd. pg passes it to Qe.G
    /// in their finally blocks and again when settings are reinitialised.
    /// </summary>
    [an("XMLSigner", 1794, "")]
    public class dGt : dGu {
        /// <summary>
        /// Owner object, stored by gp only when the constructor's owner is a dGX. Every Fire*
        /// forwarder in this class checks it for null before calling it.
        /// </summary>
        protected dGX fpm;
        /// <summary>
        /// Signer for the current operation. gz creates it at the start of d and SignAsyncEnd, and
        /// pg hands it to Qe.G in their finally blocks.
        /// </summary>
        protected SBXMLSig.TElXMLSigner t;
        /// <summary>
        /// Input type: 'xml', 'data' or 'base64', stored with the caller's casing by J(string),
        /// with any other value falling back to 'XML'. J() compares it case-insensitively with
        /// 'xml' to choose the XML-document path.
        /// </summary>
        protected string X;
        /// <summary>
        /// Enveloping object ID, copied into the signer by gz. If it is empty when an enveloping
        /// reference is built, E puts a random 'id-' value into the signer's copy and leaves this
        /// field unchanged.
        /// </summary>
        protected string fpn;
        /// <summary>
        /// Enveloping object encoding, which gz passes unchanged to the signer; it is exposed as
        /// the EnvelopingObjectEncoding setting.
        /// </summary>
        protected string fpo;
        /// <summary>
        /// Enveloping object MIME type, handled the same way under the EnvelopingObjectMimeType
        /// setting.
        /// </summary>
        protected string U;
        /// <summary>
        /// Indices into eph of the chain certificates to put in KeyInfo; an index outside 0 to
        /// count-1 is skipped. When D has no entries, fpp alone decides between adding all chain
        /// certificates and adding none.
        /// </summary>
        protected int[] D;
        /// <summary>
        /// When D is empty, true adds every certificate from eph (the 'all' mode) and false adds
        /// none (set by the 'none' value).
        /// </summary>
        protected bool fpp;
        /// <summary>
        /// When true, each certificate gets its own X509Data node instead of one node backed by the
        /// whole storage. It is set through the UseMultipleX509DataNodes setting.
        /// </summary>
        protected bool fpq;

        /// <summary>
        /// Signature type as an integer, kept in the settings field Y through M and A.
        /// </summary>
        [az("XMLSignatureType")]
        public int C { get { return M(); } set { A(value); } }
        /// <summary>
        /// Canonicalization method kept in the settings field q through h and O. AddReference
        /// copies it into each reference it queues.
        /// </summary>
        [az("XMLCanonicalizationMethod")]
        public int s_ { get { return h(); } set { O(value); } }

        /// <summary>
        /// Restores this class's defaults. The constructor sets t to null before calling it, so pg
        /// is skipped there; when called from ve, a signer still held in t is released first.
        /// </summary>
        private void InitializeSettings() {
            ((dGC)(epp)).x = 1;
            X = "XML";
            fpn = "";
            fpo = "";
            U = "";
            if (t != null) {
                pg();
            }
            // Together with setting fpp to true, this is the same reset the KeyInfoX509Chain
            // setter performs before it reads its value.
            D = Qe.b(D, 0);
            fpp = true;
            // By default all certificates share one X509Data node.
            fpq = false;
        }

        /// <summary>
        /// Adds one reference to t for the default signing target, taking its URI from the
        /// signature type. d calls it when no user references exist, and calls it with null just
        /// before an enveloping signature is switched to another type.
        /// </summary>
        protected void E(SBXMLCore.TElXMLDOMElement element) {
            dGt self = this;
            // For an enveloped signature (type 4), an element that fails zs.dB produces no
            // reference at all.
            if ((t.SignatureType == 4) && (!zs.dB(element))) {
                return;
            }
            SBXMLSec.TElXMLReference reference = new SBXMLSec.TElXMLReference();
            t.References.Add(reference);
            // The digest method follows the hash algorithm name held by the settings object
            // (epp.pr()), the same name AddReference stores.
            reference.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(dda.LB(epp.pr()));
            if (t.SignatureType == 4) {
                string uri;
                // A root element gets the empty URI, which in XML-DSig denotes the whole document.
                // Any other element is referenced by '#' plus the identifier read through dsK.y.
                if (element.ParentNode is SBXMLCore.TElXMLDOMDocument) {
                    uri = "";
                }
                else {
                    uri = dsK.y(element, Y, fpg);
                    // If no identifier comes back, an 'id-' value with a random number is built
                    // and passed to dsK.B together with the element, Y and fpg, and then used for
                    // the URI.
                    if ((uri == null ? 0 : uri.Length) <= 0) {
                        uri = "id-" + Qe.WW(SBRandom.__Global.SBRndGenerate(2147483647)).ToString();
                        dsK.B(element, uri, Y, fpg);
                    }
                    uri = "#" + uri;
                }
                reference.URI = uri;
                reference.URINode = element;
                // The enveloped-signature transform keeps the signature, once placed inside this
                // element, out of its own digest.
                reference.TransformChain.AddEnvelopedSignatureTransform();
            }
            else if (t.SignatureType == 2) {
                // Enveloping (type 2): the reference points at the Object. If no Object ID is
                // configured, a random 'id-' value is generated on the signer.
                string objectId = t.EnvelopingObjectID;
                if ((objectId == null ? 0 : objectId.Length) == 0) {
                    t.EnvelopingObjectID = "id-" + Qe.WW(SBRandom.__Global.SBRndGenerate(2147483647)).ToString();
                }
                reference.URI = "#" + t.EnvelopingObjectID;
            }
            else {
                // Detached: the URI comes from m. When c() holds, the separate data is used: the
                // data document fpi if N() holds, otherwise the bytes fpk. When it does not hold,
                // the input document elw is used for XML input, otherwise the bytes eml.
                reference.URI = m;
                if (self.c()) {
                    if (((dGu)self).N()) {
                        reference.URINode = fpi.DocumentElement;
                        // A canonicalization transform is added only when a DOM node, not raw
                        // bytes, is the source of the reference.
                        reference.TransformChain.AddCanonicalizationTransform(1);
                    }
                    else {
                        reference.URIData = SBBufferUtils.__Global.CloneArray(fpk);
                    }
                }
                else if (self.J()) {
                    reference.URINode = elw.DocumentElement;
                    reference.TransformChain.AddCanonicalizationTransform(1);
                }
                else {
                    reference.URIData = SBBufferUtils.__Global.CloneArray(eml);
                }
            }
        }

        /// <summary>
        /// Runs one signing operation. It returns the DC async state when isAsync is true and null
        /// otherwise. isExternal hooks OnRemoteSign for an external signature computation; isAsync
        /// generates the signature asynchronously and starts a DC request instead of saving. The
        /// outcome is passed to W in the outer finally block.
        /// </summary>
        protected SBDC.TElDCAsyncState d(bool isExternal, bool isAsync) {
            dGt self = this;
            SBDC.TElDCAsyncState asyncState = null;
            // emo and settings.eqa are reset with Qe.u() before any check. eqa receives a copy of
            // the new signature value after saving.
            emo = Qe.u();
            dGC settings = (dGC)(epp);
            settings.pD();
            settings.eqa = Qe.u();
            // Input and output checks run only while elx is 0, the same condition that guards
            // document loading further on.
            if (elx == 0) {
                // Two input cases are flagged: non-XML input while settings.C is 4, and XML input
                // while settings.C is not 1 with emj empty, emk null and no bytes in eml.
                if ((!(self.J()) && (settings.C == 4))) {
                    Qe.y(1048578, "Neither input filename nor an input stream have been provided");
                }
                if ((((self.J() && !(settings.C == 1)) && (Qe.W(emj))) && (emk == null)) && ((eml == null ? 0 : eml.Length) == 0)) {
                    Qe.y(1048578, "Neither input filename nor an input stream have been provided");
                }
                // Setting both an output filename (emm) and an output stream (emn) is flagged.
                if ((!(Qe.W(emm))) && (!(emn == null))) {
                    Qe.y(1048578, "Either output filename or output stream should be specified, but not both");
                }
            }
            // A canonicalization method of 0 in the settings is flagged before anything is loaded.
            if (((vr)settings).l == 0) {
                Qe.y(1048578, "Requires an explicit canonicalization method");
            }
            // The certificate and private-key checks are skipped for external signing, async
            // signing and HMAC mode (settings Y, used in the HMAC branch below).
            if ((!isExternal && !isAsync) && !(((vr)settings).Y)) {
                if (!zs.dB(epg) || !zs.dB(epg.fL())) {
                    Qe.y(1048578, "No signing certificate is provided");
                }
                if (!epg.fL().PrivateKeyExists) {
                    Qe.y(1048581, "The certificate does not have an associated private key");
                }
            }

            object released;
            // The previous documents elw and fpi are handed to Qe.G and replaced by new empty
            // TElXMLDOMDocument instances before loading.
            if (elx == 0) {
                released = elw;
                Qe.G(ref released);
                elw = (SBXMLCore.TElXMLDOMDocument)released;
                elw = new SBXMLCore.TElXMLDOMDocument();
                released = fpi;
                Qe.G(ref released);
                fpi = (SBXMLCore.TElXMLDOMDocument)released;
                fpi = new SBXMLCore.TElXMLDOMDocument();
                // XML input is parsed by u() when a filename, a stream or bytes are present. Other
                // input types are read into eml by LoadInputData when a filename or stream is set;
                // otherwise bytes already in eml are used as they are.
                if (self.J()) {
                    if ((!Qe.W(emj)) || (zs.dB(emk)) || ((eml == null ? 0 : eml.Length) > 0)) {
                        self.u();
                    }
                }
                else {
                    if ((!Qe.W(emj)) || (zs.dB(emk))) {
                        self.LoadInputData();
                    }
                }

                // After loading, P and E run, followed by M(false) when epf is set and fph has
                // entries. A Qr exception is rethrown unchanged; any other exception goes to zs.u
                // with a load-failure message.
                try {
                    self.P();
                    self.E();
                    if ((epf) && (fph.Count > 0)) {
                        self.M(false);
                    }
                }
                catch (Qr) {
                    throw;
                }
                catch (System.Exception ex) {
                    Exception error = ex;
                    zs.u(error, "Failed to load the file");
                }
            }

            bool succeeded = false;
            // elx is raised before signing. Later in the method, a value above 1 causes the
            // signature element to be passed to F.
            elx ++;
            try {
                SBXMLCore.TElXMLDOMElement targetElement = null;
                SBXMLCore.TElXMLDOMNode signatureNode = null;
                SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
                SBXMLSec.TElXMLKeyInfoHMACData hmacData = null;
                SBXMLCore.TElXMLDOMDocument oldDocument = null;
                SBXMLSig.TElXMLObject envelopingObject = null;

                // A new signer is built from the current settings on every call, so changes made
                // between calls take effect.
                t = gz();
                // Detached type with separate data (filename f, stream fpj or bytes fpk): file and
                // stream may not both be set, and a named file must exist. The data is then loaded
                // through A() when N() holds, or through W() when a file or stream is given.
                if ((t.SignatureType == 1) && ((!(Qe.W(f))) || (fpj != null) || ((fpk == null ? 0 : fpk.Length) > 0))) {
                    if ((Qe.W(f)) && (fpj == null) && ((fpk == null ? 0 : fpk.Length) == 0)) {
                        Qe.y(1048578, "Neither data filename nor a data stream have been provided");
                    }
                    if ((!(Qe.W(f))) && (!(fpj == null))) {
                        Qe.y(1048578, "Either data filename or data stream should be specified, but not both");
                    }
                    if (!(Qe.W(f)) && !(System.IO.File.Exists(f))) {
                        Qe.y(39845890, "Data file does not exist");
                    }

                    if (((dGu)self).N()) {
                        ((dGu)self).A();
                    }
                    else if ((!(Qe.W(f))) || (zs.dB(fpj))) {
                        self.W();
                    }
                }
                // External signing accepts only the method where epk.Ja() is 0, mapped to a PKCS#1
                // remote signature. The hash-calculation mode comes from epk.JY(), and the signer
                // calls the d overload that takes the remote-sign event arguments.
                if (isExternal) {
                    if (epk.Ja() == 0) {
                        t.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                    }
                    else {
                        Qe.y(1048578, "Unsupported async sign method");
                    }
                    t.RemoteSigningParams.ExternalHashCalculation = epk.JY();
                    t.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(this.d);
                }

                // Certificates for KeyInfo are collected in a memory storage that the finally
                // block below hands to Qe.G. The signing certificate goes in first.
                SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
                try {
                    string baseUri = "";
                    SBXMLCore.TElXMLNodeSet nodes;
                    // Type 4: the target element is found by the XPath in settings.fpe with the
                    // namespaces in emb. If nothing matches, an error is raised whose message
                    // includes the expression.
                    if (t.SignatureType == 4) {
                        targetElement = q(elw, settings.fpe, emb);
                        if (!zs.dB(targetElement)) {
                            Qe.y(39845896, string.Concat("XML element not found: ", settings.fpe));
                        }
                    }
                    else if (t.SignatureType == 2) {
                        // Type 2 with XML input: the XPath may select several nodes. A single node
                        // is kept as signatureNode for SaveEnveloping. Several nodes are moved
                        // into an Object, and the signature becomes enveloped in the parent of the
                        // first node.
                        if (self.J()) {
                            nodes = dsK.N(elw, settings.fpe, emb);
                            try {
                                if ((!zs.dB(nodes)) || (nodes.Count == 0)) {
                                    Qe.y(39845896, string.Concat("XML element not found: ", settings.fpe));
                                }
                                if (nodes.Count == 1) {
                                    signatureNode = nodes[0];
                                }
                                else {
                                    // The default reference is created while the type is still 2,
                                    // so it points at '#' plus the enveloping object ID; only
                                    // afterwards is the type changed to 4.
                                    if (ekv.get_Count() == 0) {
                                        self.E((SBXMLCore.TElXMLDOMElement)null);
                                    }
                                    t.SignatureType = 4;
                                    // MoveNodesToEnvelopingObject clones every selected node into
                                    // the Object and removes the originals from the document.
                                    targetElement = (SBXMLCore.TElXMLDOMElement)(nodes[0].ParentNode);
                                    envelopingObject = self.MoveNodesToEnvelopingObject(nodes);
                                }
                            }
                            finally {
                                released = nodes;
                                Qe.G(ref released);
                                nodes = (SBXMLCore.TElXMLNodeSet)released;
                            }
                        }
                        else {
                            // Non-XML input: the reference is built as type 2, then the signature
                            // is saved as detached, with the input bytes wrapped in an Object by
                            // CreateEnvelopingObject.
                            if (ekv.get_Count() == 0) {
                                self.E((SBXMLCore.TElXMLDOMElement)null);
                            }
                            t.SignatureType = 1;
                            envelopingObject = self.CreateEnvelopingObject();
                        }
                    }
                    else {
                        // Detached: m becomes the base URI that dsK.v receives for user
                        // references.
                        baseUri = m;
                    }
                    // User references queued in ekv are resolved by dsK.v, against the separate
                    // data (fpi, fpk) when c() holds and against the input (elw, eml) otherwise.
                    // The References.Count check stops a second default reference when the
                    // enveloping branch has already added one.
                    if (ekv.get_Count() > 0) {
                        if (self.c()) {
                            dsK.v(ekv, t.References, fpi, fpk, emb, Y, fpg, SBXMLUtils.__Global.StringToXMLString(baseUri));
                        }
                        else {
                            dsK.v(ekv, t.References, elw, eml, emb, Y, fpg, SBXMLUtils.__Global.StringToXMLString(baseUri));
                        }
                    }
                    else if (t.References.Count == 0) {
                        self.E(targetElement);
                    }
                    // The signing certificate is added with true as its second argument and the
                    // chain certificates from eph with false. If D is empty and fpp is set, all of
                    // eph is added through dfY.q; if D has entries, only the listed indices are
                    // added.
                    if ((zs.dB(epg)) && (zs.dB(epg.fL()))) {
                        certStorage.Add((SBX509.TElX509Certificate)epg.fL(), true);
                    }
                    if ((D == null ? 0 : D.Length) == 0) {
                        if (fpp) {
                            dfY.q(eph, certStorage, false);
                        }
                    }
                    else if (zs.dB(eph)) {
                        // lastIndex is raised by one so the do-while stops after the last entry of
                        // D. Example: D = {2, 7} with three certificates in eph adds index 2 and
                        // skips 7.
                        int lastIndex = D.Length - 1;
                        int index = 0;
                        if (index <= lastIndex) {
                            lastIndex += 1;
                            do {
                                if ((D[index] >= 0) && (D[index] < eph.get_Count())) {
                                    ddf certHolder = eph.E(D[index]);
                                    if (zs.dB(certHolder.fL())) {
                                        certStorage.Add((SBX509.TElX509Certificate)certHolder.fL(), false);
                                    }
                                }
                                index += 1;
                            } while (index != lastIndex);
                        }
                    }

                    // With fpq, KeyData holds only certStorage[0], and the other certificates get
                    // their own X509Data nodes after the signature is generated. Without it, a
                    // single X509Data node refers to the whole storage.
                    if (certStorage.Count > 0) {
                        if (fpq) {
                            x509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false);
                            x509Data.IncludeKeyValue = g;
                            x509Data.IncludeDataParams = eme;
                            x509Data.Certificate = certStorage[0];
                            t.KeyData = x509Data;
                        }
                        else {
                            x509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false);
                            x509Data.IncludeKeyValue = g;
                            x509Data.IncludeDataParams = eme;
                            x509Data.CertStorage = certStorage;
                            t.KeyData = x509Data;
                        }
                    }

                    // HMAC mode replaces any certificate KeyData set above. The MAC key is ekt,
                    // and the MAC method is derived from the settings hash eqb through its digest
                    // method.
                    if (((vr)settings).Y) {
                        hmacData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
                        hmacData.Key.Key = SBBufferUtils.__Global.CloneArray(ekt);
                        t.KeyData = hmacData;
                        t.SignatureMethodType = 1;
                        t.MACMethod = SBXMLSec.__Global.GetMACMethodFromDigestMethod(SBXMLSec.__Global.HashAlgorithmToDigestMethod(dda.LB(settings.eqb)));
                    }
                    else {
                        t.SignatureMethodType = 0;
                        // Public-key mode: dsK.w chooses the signature method from the collected
                        // certificates, the hash eqb and eqc.
                        t.SignatureMethod = dsK.w(certStorage, dda.LB(settings.eqb), settings.eqc, true);
                    }
                    // pC, pY and pv are empty virtual hooks. J(0, ...) is called with the signer
                    // and with names ending in PrepareSignature, BeforeSign and AfterSign at the
                    // matching points.
                    pC();
                    self.J(0, emi + ".PrepareSignature.XMLSigner", t);
                    if (isAsync) {
                        t.GenerateSignatureAsync();
                    }
                    else {
                        t.GenerateSignature();
                    }
                    self.J(t);
                    // The Object is added to the signature after generation. The local is then set
                    // to null, so the finally block does not release an object the signature now
                    // holds.
                    if (zs.dB(envelopingObject)) {
                        t.Signature.Objects.Add(envelopingObject);
                        envelopingObject = null;
                    }
                    settings.l.s(t.Signature.Objects, elw);
                    // The extra nodes start at index 1 because certificate 0 is already in
                    // KeyData. Example: three certificates give KeyData for 0 and two added nodes
                    // for 1 and 2. Update is called on each node before it is added to KeyInfo.
                    if ((certStorage.Count > 1) && (fpq)) {
                        int lastIndex = certStorage.Count - 1;
                        int index = 1;
                        if (index <= lastIndex) {
                            lastIndex += 1;
                            do {
                                SBXMLSec.TElXMLKeyInfoX509Data extraX509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false);
                                extraX509Data.IncludeKeyValue = g;
                                extraX509Data.IncludeDataParams = eme;
                                extraX509Data.Certificate = certStorage[index];
                                extraX509Data.Update();
                                t.Signature.KeyInfo.Add(extraX509Data);
                                index += 1;
                            } while (index != lastIndex);
                        }
                    }

                    pY();

                    self.J(0, emi + ".BeforeSign.XMLSigner", t);
                    try {
                        // emg.E receives the parent and the node for a single-node enveloping
                        // signature, the target element for an enveloped one, and nulls otherwise.
                        if ((t.SignatureType == 2) && (zs.dB(signatureNode))) {
                            emg.E(signatureNode.ParentNode, signatureNode);
                        }
                        else if (t.SignatureType == 4) {
                            emg.E(targetElement, null);
                        }
                        else {
                            emg.E(null, null);
                        }
                        // InsertBeforeNode is used only for enveloped signatures with an XPath in
                        // fpl, and a missing match is flagged. In every other case it is cleared.
                        if ((t.SignatureType == 4) && (!(Qe.W(fpl)))) {
                            t.InsertBeforeNode = dsK.i(elw, fpl, emb);
                            if (!zs.dB(t.InsertBeforeNode)) {
                                Qe.y(39845896, string.Concat("XML element not found: ", fpl));
                            }
                        }
                        else {
                            t.InsertBeforeNode = null;
                        }
                        // Synchronous save by type: detached replaces elw with the document
                        // returned by SaveDetached and releases the old one, enveloping saves
                        // around signatureNode, and enveloped saves into targetElement.
                        if (!isAsync) {
                            if (t.SignatureType == 1) {
                                oldDocument = elw;
                                elw = t.SaveDetached();
                                released = oldDocument;
                                Qe.G(ref released);
                                oldDocument = (SBXMLCore.TElXMLDOMDocument)released;
                            }
                            else if (t.SignatureType == 2) {
                                t.SaveEnveloping(signatureNode);
                            }
                            else {
                                t.SaveEnveloped(targetElement);
                            }
                        }
                        else {
                            // Async: a detached signature starts from a new empty document that
                            // becomes elw, while the previous document stays in oldDocument until
                            // the finally block. An enveloped signature starts from targetElement.
                            if (t.SignatureType == 1) {
                                oldDocument = elw;
                                elw = new SBXMLCore.TElXMLDOMDocument();
                                signatureNode = elw;
                            }
                            else if (zs.dB(targetElement)) {
                                signatureNode = targetElement;
                            }
                            SBDC.TSBDCAsyncSignMethod asyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                            // As in the external path, only the method where epk.Ja() is 0 is
                            // supported, and it is mapped to PKCS#1.
                            if (epk.Ja() == 0) {
                                asyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                            }
                            else {
                                Qe.y(1048578, "Unsupported async sign method");
                            }
                            var signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
                            SBDCSec.TElDCParameters dcParameters = new SBDCSec.TElDCParameters();
                            try {
                                // The extra DC parameter is added only when epk.S has text. The
                                // key ID and secret from epk feed the PSK request handler, and the
                                // request asks for the certificate chain and uses authenticated
                                // requests.
                                if ((epk.S == null ? 0 : epk.S.Length) > 0) {
                                    dcParameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(epk.S), 0);
                                }
                                signatureHandler.KeyID = epk.Jb();
                                signatureHandler.KeySecret = epk.Jg();
                                dcParameters.AsyncSignMethod = asyncSignMethod;
                                dcParameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                                dcParameters.SecurityParameters.SignatureHandler = signatureHandler;
                                dcParameters.SecurityParameters.UseAuthenticatedRequests = true;
                                dcParameters.SecurityParameters.HashAlgorithm = epk.v;
                                dcParameters.PublicKeyAlgorithm = epk.eym;
                                dcParameters.DocumentID = epk.JO();
                                // signatureNode is passed by reference, so InitiateAsyncSign can
                                // replace it. The returned state is what d gives back to
                                // SignAsyncBegin.
                                asyncState = t.InitiateAsyncSign(dcParameters, ref signatureNode, SBStrUtils.__Global.StrToUTF8(epk.JM()));
                            }
                            finally
                            {
                                // The parameters and the handler are handed to Qe.G whether or not
                                // InitiateAsyncSign succeeds.
                                released = dcParameters;
                                Qe.G(ref released);
                                dcParameters = (SBDCSec.TElDCParameters)released;
                                released = signatureHandler;
                                Qe.G(ref released);
                                signatureHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)released;
                            }
                        }
                    }
                    catch (System.Exception ex) {
                        // Any exception from positioning, saving or starting the async request
                        // goes to zs.u with a signing-failure message.
                        Exception error = ex;
                        zs.u(error, "Failed to sign data");
                    }
                    // settings.eqa receives a copy of the signature value, read after the save
                    // step.
                    settings.eqa = SBBufferUtils.__Global.CloneArray(t.Signature.SignatureValue.Value);
                    pv();
                    self.J(0, emi + ".AfterSign.XMLSigner", t);
                    // When elx is above 1, the signature element is also passed to F.
                    if (elx > 1) {
                        self.F(t.Signature.XMLElement);
                    }
                }
                finally
                {
                    // KeyData is cleared on the signer before the key-info objects and the
                    // certificate storage are handed to Qe.G, so the signer no longer refers to
                    // them.
                    t.KeyData = null;
                    released = x509Data;
                    Qe.G(ref released);
                    x509Data = (SBXMLSec.TElXMLKeyInfoX509Data)released;
                    released = hmacData;
                    Qe.G(ref released);
                    hmacData = (SBXMLSec.TElXMLKeyInfoHMACData)released;
                    released = certStorage;
                    Qe.G(ref released);
                    certStorage = (SBCustomCertStorage.TElMemoryCertStorage)released;
                    released = oldDocument;
                    Qe.G(ref released);
                    oldDocument = (SBXMLCore.TElXMLDOMDocument)released;
                    // pg releases the signer. eml is reset when it was filled from a filename or
                    // stream, so bytes supplied directly by the caller stay for the next call.
                    pg();
                    if ((!Qe.W(emj)) || (zs.dB(emk))) {
                        eml = Qe.u();
                    }
                    released = envelopingObject;
                    Qe.G(ref released);
                    envelopingObject = (SBXMLSig.TElXMLObject)released;
                }

                // succeeded becomes true only after the whole signing block completes, and W
                // receives it either way.
                succeeded = true;
            }
            finally
            {
                self.W(succeeded);
            }

            return asyncState;
        }

        /// <summary>
        /// True for a detached signature that has a separate data source (f, fpj or fpk), or that
        /// has no input at all (emj empty, emk null, eml empty); false for every other type.
        /// Example: type 1 with only eml set returns false, so references use elw and eml.
        /// </summary>
        protected bool c() {
            bool result;
            if (t.SignatureType == 1) {
                if ((!(Qe.W(f))) || (fpj != null) || ((fpk == null ? 0 : fpk.Length) > 0)) {
                    result = true;
                }
                else {
                    if ((Qe.W(emj)) && (emk == null)) {
                        result = (eml == null ? 0 : eml.Length) == 0;
                    }
                    else {
                        result = false;
                    }
                }
            }
            else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Case-insensitive test of the input type against 'xml'; the default value 'XML' passes.
        /// </summary>
        protected bool J() {
            return SBStrUtils.__Global.StringEquals(X, "xml", true);
        }

        /// <summary>
        /// OnFormatText handler. emg.B adjusts the text first, then the text is split into lines so
        /// q(string[], ...) can let fpm change them, and the lines are joined back into text.
        /// </summary>
        protected void q(object sender, ref string text, short textType, int level, string path) {
            emg.B(ref text, textType, level, path);
            string[] lines = Qe.vN(text);
            q(lines, textType, level, path);
            text = Qe.va(lines);
        }

        /// <summary>
        /// OnFormatElement handler. At level 1, a non-empty emf is applied to the element through
        /// dsK.L. emg.U then fills the start and end whitespace, which are split into lines for n
        /// and joined back afterwards.
        /// </summary>
        protected void P(object sender, SBXMLCore.TElXMLDOMElement element, int level, string path, ref string startWhitespace, ref string endWhitespace) {
            if ((level == 1) && (!(Qe.W(emf)))) {
                dsK.L(element, emf);
            }
            emg.U(element, level, path, ref startWhitespace, ref endWhitespace);
            string[] startLines = Qe.vN(startWhitespace);
            string[] endLines = Qe.vN(endWhitespace);
            n(startLines, endLines, level, path, dsK.pD(element));
            startWhitespace = Qe.va(startLines);
            endWhitespace = Qe.va(endLines);
            // For the top-level element with leading whitespace, and when emg.F accepts (its
            // argument is true only for non-enveloping types with no epm entries), the whitespace
            // is also written as a text node. It goes at document level for type 1 or when emg.P()
            // is not an element. For type 4 it goes before a trailing text node whose value passes
            // Qe.W(Qe.b(...)), or otherwise at the end of emg.P() followed by a newline and
            // emg.W(0). For other types it goes before emg.M(), or at the end of emg.P() when that
            // check fails.
            if ((level == 1) && (((startWhitespace == null ? 0 : startWhitespace.Length) > 0) && emg.F((t.SignatureType != 2) && (epm.get_Count() == 0)))) {
                if ((t.SignatureType == 1) || (!(emg.P() is SBXMLCore.TElXMLDOMElement))) {
                    element.OwnerDocument.AppendChild(element.OwnerDocument.CreateTextNode(startWhitespace));
                }
                else if (t.SignatureType == 4) {
                    if ((zs.dB(emg.P().LastChild)) && (emg.P().LastChild.NodeType == 3) && (Qe.W(Qe.b(emg.P().LastChild.NodeValue)))) {
                        SBXMLUtils.__Global.InsertTextBeforeXMLElement(startWhitespace, emg.P() as SBXMLCore.TElXMLDOMElement, emg.P().LastChild);
                    }
                    else {
                        SBXMLUtils.__Global.AddTextToXMLElement(startWhitespace, emg.P() as SBXMLCore.TElXMLDOMElement);
                        SBXMLUtils.__Global.AddTextToXMLElement("\n" + emg.W(0), emg.P() as SBXMLCore.TElXMLDOMElement);
                    }
                }
                else {
                    if (zs.dB(emg.M())) {
                        SBXMLUtils.__Global.InsertTextBeforeXMLElement(startWhitespace, emg.P() as SBXMLCore.TElXMLDOMElement, emg.M());
                    }
                    else {
                        SBXMLUtils.__Global.AddTextToXMLElement(startWhitespace, emg.P() as SBXMLCore.TElXMLDOMElement);
                    }
                }
            }
        }

        /// <summary>
        /// Passes text lines to the owner's FormatText event; with no owner, the lines are left
        /// unchanged.
        /// </summary>
        protected virtual void q(string[] lines, int textType, int level, string path) {
            if (!(fpm == null)) {
                fpm.FireFormatText(lines, textType, level, path);
            }
        }

        /// <summary>
        /// Passes the start and end whitespace lines to the owner's FormatElement event, together
        /// with the dsK.pD result for the element.
        /// </summary>
        protected virtual void n(string[] startLines, string[] endLines, int level, string path, bool hasChildElements) {
            if (!(fpm == null)) {
                fpm.FireFormatElement(startLines, endLines, level, path, hasChildElements);
            }
        }

        /// <summary>
        /// Reference resolution goes to emh (cast to dGr) when emh is set, otherwise to fpm; with
        /// neither set, the call does nothing.
        /// </summary>
        protected override void Yj(int index, string uri) {
            if (!(emh == null)) {
                (emh as dGr).FireResolveReference(index, uri);
            }
            else if (!(fpm == null)) {
                fpm.FireResolveReference(index, uri);
            }
        }

        /// <summary>
        /// External sign requests go only to fpm and never to emh.
        /// </summary>
        protected override void p(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData) {
            if (!(fpm == null)) {
                fpm.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
            }
        }

        /// <summary>
        /// Notifications prefer emh over fpm, in the same way as reference resolution.
        /// </summary>
        protected override void Yn(string eventId, string eventParam) {
            if (!(emh == null)) {
                emh.FireNotification(eventId, eventParam);
            }
            else if (!(fpm == null)) {
                fpm.FireNotification(eventId, eventParam);
            }
        }

        /// <summary>
        /// Errors are routed the same way: emh first, then fpm.
        /// </summary>
        protected override void YU(int errorCode, string description) {
            if (!(emh == null)) {
                emh.FireError(errorCode, description);
            }
            else if (!(fpm == null)) {
                fpm.FireError(errorCode, description);
            }
        }

        /// <summary>
        /// Stores the owner as fpm only when it is a dGX; any other owner leaves fpm as it was.
        /// </summary>
        protected virtual void gp(object owner) {
            if (owner is dGX) {
                fpm = (dGX)(owner);
            }
        }

        /// <summary>
        /// Builds a new signer from the settings: signature type from settings.C, canonicalization
        /// from the l field of the settings, the inclusive prefix list only for canonicalization 3
        /// or 4, key options, the enveloping object fields and the compliance J. The formatting and
        /// reference-resolution events are wired to this instance.
        /// </summary>
        protected virtual SBXMLSig.TElXMLSigner gz() {
            dGC settings = (dGC)(epp);
            SBXMLSig.TElXMLSigner signer = new SBXMLSig.TElXMLSigner((System.ComponentModel.Component)null);
            signer.SignatureType = settings.C;
            signer.CanonicalizationMethod = ((vr)(settings)).l;
            if ((((vr)(settings)).l == 3) || (((vr)(settings)).l == 4)) {
                signer.InclusiveNamespacesPrefixList = settings.ekh;
            }
            signer.IncludeKey = emd;
            signer.KeyName = settings.eki;
            signer.EnvelopingObjectID = fpn;
            signer.EnvelopingObjectEncoding = fpo;
            signer.EnvelopingObjectMimeType = U;
            signer.SignatureCompliance = settings.J;
            signer.OnFormatText += new SBXMLSec.TSBXMLFormatTextEvent(q);
            signer.OnFormatElement += new SBXMLSec.TSBXMLFormatElementEvent(P);
            signer.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(B);
            return signer;
        }

        /// <summary>
        /// Finds one element by XPath through dsK.X. It is virtual, and d uses it to locate the
        /// enveloped target.
        /// </summary>
        protected virtual SBXMLCore.TElXMLDOMElement q(SBXMLCore.TElXMLDOMDocument document, string xpath, dsB namespaces) {
            return dsK.X(document, xpath, namespaces);
        }

        /// <summary>
        /// Empty hook, called after the signature method is chosen and before generation.
        /// </summary>
        protected virtual void pC() {
        }

        /// <summary>
        /// Empty hook, called after KeyInfo is complete and before the BeforeSign step.
        /// </summary>
        protected virtual void pY() {
        }

        /// <summary>
        /// Empty hook, called after the signature value has been stored in settings.eqa.
        /// </summary>
        protected virtual void pv() {
        }

        /// <summary>
        /// Hands the signer to Qe.G and stores back the reference Qe.G leaves in its ref argument.
        /// </summary>
        protected virtual void pg() {
            object signer = t;
            Qe.G(ref signer);
            t = (SBXMLSig.TElXMLSigner)signer;
        }

        /// <summary>
        /// XPath of the signing target (settings fpe), which d uses for the enveloped and
        /// enveloping lookups.
        /// </summary>
        public string s() {
            return ((dGC)(epp)).fpe;
        }

        public void V(string value) {
            ((dGC)(epp)).fpe = value;
        }

        /// <summary>
        /// Backs property C through settings.Y.
        /// </summary>
        public int M() {
            return ((dGC)(epp)).Y;
        }

        public void A([az("XMLSignatureType")] int value) {
            ((dGC)(epp)).Y = value;
        }

        /// <summary>
        /// Backs s_ through settings.q, the value AddReference copies into each reference.
        /// </summary>
        public int h() {
            return ((dGC)(epp)).q;
        }

        public void O([az("XMLCanonicalizationMethod")] int value) {
            ((dGC)(epp)).q = value;
        }

        /// <summary>
        /// Hash algorithm name from the settings; E and the queued references use the same value
        /// for their digests.
        /// </summary>
        public string y() {
            return epp.pr();
        }

        public void y(string value) {
            epp.E(value);
        }

        /// <summary>
        /// Maps a compliance name, compared case-insensitively, to settings.J: empty or XML-DSig
        /// gives 0, EBICS 1, EBICS_H3 2, EBICS_H4 3 and EBICS_H5 4. XML-DSig turns an ekq value of
        /// '#auto' into 'ds', and the EBICS names turn 'ds' into '#auto'; any other ekq value stays
        /// as it is. Unknown names are flagged.
        /// </summary>
        public void W(string compliance) {
            dGC settings = (dGC)(epp);
            if ((SBStrUtils.__Global.StringIsEmpty(compliance)) || (SBStrUtils.__Global.StringEquals(compliance, "XML-DSig", true))) {
                settings.J = 0;
                if (SBStrUtils.__Global.StringEquals(ekq, "#auto")) {
                    ekq = "ds";
                }
            }
            else if (SBStrUtils.__Global.StringEquals(compliance, "EBICS", true)) {
                settings.J = 1;
                if (SBStrUtils.__Global.StringEquals(ekq, "ds")) {
                    ekq = "#auto";
                }
            }
            else if (SBStrUtils.__Global.StringEquals(compliance, "EBICS_H3", true)) {
                settings.J = 2;
                if (SBStrUtils.__Global.StringEquals(ekq, "ds")) {
                    ekq = "#auto";
                }
            }
            else if (SBStrUtils.__Global.StringEquals(compliance, "EBICS_H4", true)) {
                settings.J = 3;
                if (SBStrUtils.__Global.StringEquals(ekq, "ds")) {
                    ekq = "#auto";
                }
            }
            else if (SBStrUtils.__Global.StringEquals(compliance, "EBICS_H5", true)) {
                settings.J = 4;
                if (SBStrUtils.__Global.StringEquals(ekq, "ds")) {
                    ekq = "#auto";
                }
            }
            else {
                Qe.y(1048580, "Unsupported signature compliance");
            }
        }

        /// <summary>
        /// Stores the input type with the caller's casing; any value that is not 'xml', 'data' or
        /// 'base64' falls back to 'XML'.
        /// </summary>
        public void J(string inputType) {
            if (SBStrUtils.__Global.StringEquals(inputType, "xml", true)) {
                X = inputType;
            }
            else if (SBStrUtils.__Global.StringEquals(inputType, "data", true)) {
                X = inputType;
            }
            else if (SBStrUtils.__Global.StringEquals(inputType, "base64", true)) {
                X = inputType;
            }
            else {
                X = "XML";
            }
        }

        /// <summary>
        /// Reads this class's settings by name and serializes them through vl().vo.
        /// KeyInfoX509Chain is reported as 'all' or 'none', depending on fpp, when D is empty, and
        /// as the index list otherwise. Unknown names go to the base class.
        /// </summary>
        protected override string Yi(string name) {
            dGt self = this;
            if (Qe.d(name, "EnvelopingObjectID")) {
                return vl().vo(fpn);
            }
            else if (Qe.d(name, "EnvelopingObjectEncoding")) {
                return vl().vo(fpo);
            }
            else if (Qe.d(name, "EnvelopingObjectMimeType")) {
                return vl().vo(U);
            }
            else if (Qe.d(name, "SignatureCompliance")) {
                // SignatureCompliance is read from the base class through k(), not from the
                // settings object.
                return vl().vo(((dGu)self).k());
            }
            else if (Qe.d(name, "InputType")) {
                return vl().vo(X);
            }
            else if (Qe.d(name, "UseMultipleX509DataNodes")) {
                return vl().vo(fpq);
            }
            else if (Qe.d(name, "KeyInfoX509Chain")) {
                if ((D == null ? 0 : D.Length) == 0) {
                    if (fpp) {
                        return vl().vo("all");
                    }
                    else {
                        return vl().vo("none");
                    }
                }
                else {
                    return vl().vo(D);
                }
            }
            else {
                return base.Yi(name);
            }
        }

        /// <summary>
        /// Writes settings by name, with values parsed through vl(). SignatureCompliance and
        /// InputType go through W and J, so their mappings and fallbacks apply.
        /// </summary>
        protected override void q(string name, string value) {
            dGt self = this;
            if (Qe.d(name, "EnvelopingObjectID")) {
                fpn = vl().E(value);
            }
            else if (Qe.d(name, "EnvelopingObjectEncoding")) {
                fpo = vl().E(value);
            }
            else if (Qe.d(name, "EnvelopingObjectMimeType")) {
                U = vl().E(value);
            }
            else if (Qe.d(name, "SignatureCompliance")) {
                self.W(vl().E(value));
            }
            else if (Qe.d(name, "InputType")) {
                self.J(vl().E(value));
            }
            else if (Qe.d(name, "UseMultipleX509DataNodes")) {
                fpq = vl().V(value);
            }
            else if (Qe.d(name, "KeyInfoX509Chain")) {
                // KeyInfoX509Chain is first reset to the same state InitializeSettings sets. Then
                // 'none' clears fpp, 'all' keeps the reset state, and any other value is parsed by
                // vl().y into D.
                D = Qe.b(D, 0);
                fpp = true;
                string mode = Qe.b(vl().E(value));
                if (Qe.d(mode, "none")) {
                    fpp = false;
                }
                else if (!(Qe.d(mode, "all"))) {
                    D = vl().y(value);
                }
            }
            else {
                base.q(name, value);
            }
        }

        /// <summary>
        /// Factory for this component: vf reports the type, and w creates an instance with the
        /// given owner and options. The single instance D is what vl returns.
        /// </summary>
        public class NC : dGu.iz {
            internal static readonly dGt.NC D;
            static NC() {
                D = new dGt.NC();
            }
            public NC() {
            }
            public override Type vf() {
                return typeof(dGt);
            }
            public override object w(object owner, object options) {
                return new dGt(owner, options);
            }
        }

        /// <summary>
        /// The base reset runs first, then this class's defaults, which release any signer still
        /// held in t.
        /// </summary>
        protected override void ve() {
            dGt self = this;
            base.ve();
            self.InitializeSettings();
        }

        /// <summary>
        /// gp stores the owner as fpm. t is set to null before InitializeSettings, so its pg call
        /// is skipped.
        /// </summary>
        public dGt(object owner, object options) : base(owner, options) {
            dGt self = this;
            this.gp(owner);
            emi = "XMLSigner";
            t = null;
            self.InitializeSettings();
        }

        public override void vo() {
            base.vo();
        }

        /// <summary>
        /// Queues a reference in ekv with the current hash algorithm, ekr, eks and the
        /// canonicalization s_; d later turns it into a signer reference through dsK.v. Returns
        /// whatever ekv.df returns.
        /// </summary>
        [aJ("AddReference")]
        public int E(string uri, string targetElement, bool autoGenerateId) {
            dGt self = this;
            dsn reference = new dsn();
            reference.Be(epp.pr());
            reference.Bp(ekr);
            reference.Bg(eks);
            reference.v = self.s_;
            reference.BZ(uri);
            reference.lD(targetElement);
            reference.lB(autoGenerateId);
            return ekv.df(reference);
        }
        /// <summary>
        /// Queues a reference that carries raw bytes. Unlike AddReference, it sets no
        /// canonicalization method.
        /// </summary>
        [aJ("AddDataReference")]
        public int s(string uri, byte[] data) {
            dsn reference = new dsn();
            reference.Be(epp.pr());
            reference.Bp(ekr);
            reference.Bg(eks);
            reference.BA(uri);
            reference.Bw(data);
            return ekv.df(reference);
        }
        /// <summary>
        /// Local synchronous signing through d. Qr is rethrown unchanged, and any other exception
        /// goes to zs.u.
        /// </summary>
        [aJ("Sign")]
        public void k() {
            dGt self = this;
            try {
                self.d(false, false);
            }
            catch (Qr) {
                throw;
            }
            catch (System.Exception ex) {
                zs.u(ex, "Failed to sign data");
            }
        }

        /// <summary>
        /// Runs d with isExternal true, which hooks OnRemoteSign and sets the remote signing
        /// parameters on the signer.
        /// </summary>
        [aJ("SignExternal")]
        public void A() {
            dGt self = this;
            try {
                self.d(true, false);
            }
            catch (Qr) {
                throw;
            }
            catch (System.Exception ex) {
                zs.u(ex, "Failed to sign data");
            }
        }

        /// <summary>
        /// Starts async signing through d and serializes the returned state into a memory stream,
        /// as JSON when epk.Ju() is 4 and as XML otherwise, then reads it back as a UTF-8 string.
        /// The stream and the state are handed to Qe.G in finally blocks.
        /// </summary>
        [aJ("SignAsyncBegin")]
        public string I() {
            dGt self = this;
            SBDC.TElDCAsyncState asyncState;
            System.IO.MemoryStream stream;
            string result = default;
            try {
                asyncState = null;
                object released;
                try {
                    asyncState = self.d(false, true);
                    stream = new System.IO.MemoryStream();
                    try {
                        if (epk.Ju() == 4) {
                            asyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                        }
                        else {
                            asyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                        }
                        result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
                    }
                    finally
                    {
                        released = stream;
                        Qe.G(ref released);
                        stream = (System.IO.MemoryStream)released;
                    }
                }
                finally
                {
                    released = asyncState;
                    Qe.G(ref released);
                    asyncState = (SBDC.TElDCAsyncState)released;
                }
            }
            catch (Qr) {
                throw;
            }
            catch (System.Exception ex) {
                Exception error = ex;
                zs.u(error, "Failed to sign data");
            }

            return result;
        }
        /// <summary>
        /// Completes a signature from an async reply and is limited to the 'xml' input type. The
        /// state is parsed with the document ID from epk.JO() and the JSON flag. KeyInfo is rebuilt
        /// from the signing certificate and the chain as in d, but always as one X509Data node, and
        /// CompleteAsyncSign finishes the signature on elw.
        /// </summary>
        [aJ("SignAsyncEnd")]
        public void T(string asyncReply) {
            dGt self = this;
            emo = Qe.u();
            dGC settings = (dGC)(epp);
            if (!(SBStrUtils.__Global.StringEquals(X, "xml", true))) {
                Qe.y(1048578, "Either input filename or input stream should be specified, but not both");
            }
            settings.eqa = Qe.u();
            try {
                bool succeeded = false;
                ((dGu)self).s();
                try {
                    this.t = gz();
                    SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
                    SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
                    SBDC.TElDCAsyncState asyncState = ddQ.h(asyncReply, epk.JO(), epk.Ju() == 4);
                    try
                    {
                        if ((zs.dB(epg)) && (zs.dB(epg.fL()))) {
                            certStorage.Add((SBX509.TElX509Certificate)epg.fL(), true);
                        }
                        if ((D == null ? 0 : D.Length) == 0) {
                            if (fpp) {
                                dfY.q(eph, certStorage, false);
                            }
                        }
                        else if (zs.dB(eph)) {
                            int lastIndex = D.Length - 1;
                            int index = 0;
                            if (index <= lastIndex) {
                                lastIndex += 1;
                                do
                                {
                                    if ((D[index] >= 0) && (D[index] < eph.get_Count())) {
                                        ddf certHolder = eph.E(D[index]);
                                        if (zs.dB(certHolder.fL())) {
                                            certStorage.Add((SBX509.TElX509Certificate)certHolder.fL(), false);
                                        }
                                    }
                                    index += 1;
                                } while (index != lastIndex);
                            }
                        }
                        if (certStorage.Count > 0) {
                            x509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false);
                            x509Data.IncludeKeyValue = g;
                            x509Data.IncludeDataParams = eme;
                            x509Data.CertStorage = certStorage;
                            t.KeyData = x509Data;
                        }
                        self.J(0, emi + ".BeforeCompleteAsyncSign.XMLSigner", t);
                        t.CompleteAsyncSign(elw, asyncState);
                        // The completed signature value is copied into settings.eqa, as in d.
                        settings.eqa = SBBufferUtils.__Global.CloneArray(t.Signature.SignatureValue.Value);
                    }
                    finally {
                        object released = asyncState;
                        Qe.G(ref released);
                        asyncState = (SBDC.TElDCAsyncState)released;
                        released = certStorage;
                        Qe.G(ref released);
                        certStorage = (SBCustomCertStorage.TElMemoryCertStorage)released;
                        released = x509Data;
                        Qe.G(ref released);
                        x509Data = (SBXMLSec.TElXMLKeyInfoX509Data)released;
                        pg();
                    }
                    succeeded = true;
                }
                finally {
                    self.W(succeeded);
                }
            }
            catch (Qr) {
                throw;
            }
            catch (System.Exception ex) {
                Exception error = ex;
                zs.u(error, "Operation failed");
            }
        }
        /// <summary>
        /// Parses an async reply the same way as SignAsyncEnd and returns the additional data
        /// carried in the state as a UTF-8 string. First, J is called with BeforeExtractAsyncData
        /// and the state.
        /// </summary>
        [aJ("ExtractAsyncData")]
        public string b(string asyncReply) {
            dGt self = this;
            SBDC.TElDCAsyncState asyncState;
            byte[] data;
            string result = default;
            try {
                asyncState = ddQ.h(asyncReply, epk.JO(), epk.Ju() == 4);
                try {
                    self.J(0, emi + ".BeforeExtractAsyncData.AsyncState", asyncState);
                    data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(asyncState);
                    result = SBStrUtils.__Global.UTF8ToStr(data);
                }
                finally {
                    object released = asyncState;
                    Qe.G(ref released);
                    asyncState = (SBDC.TElDCAsyncState)released;
                }
            }
            catch (Qr) {
                throw;
            }
            catch (System.Exception ex) {
                Exception error = ex;
                zs.u(error, "Operation failed");
            }

            return result;
        }

        /// <summary>
        /// Returns the shared NC instance, which Yi and q use to convert setting values.
        /// </summary>
        public override QH.Xe vl() {
            return dGt.NC.D;
        }

        /// <summary>
        /// Wraps the input bytes eml in a new Object carrying the signer's ID, MIME type and
        /// encoding. The content is base64 text when the input type is 'base64' and UTF-8 text
        /// otherwise, and the text node is created in elw.
        /// </summary>
        private SBXMLSig.TElXMLObject CreateEnvelopingObject() {
            SBXMLSig.TElXMLObject envelopingObject = new SBXMLSig.TElXMLObject();
            envelopingObject.ID = t.EnvelopingObjectID;
            envelopingObject.MimeType = t.EnvelopingObjectMimeType;
            envelopingObject.Encoding = t.EnvelopingObjectEncoding;
            byte[] data = eml;
            if (SBStrUtils.__Global.StringEquals(X, "base64", true)) {
                envelopingObject.DataList.Add(elw.CreateTextNode(SBXMLUtils.__Global.ConvertToBase64String(data)));
            }
            else {
                envelopingObject.DataList.Add(elw.CreateTextNode(SBStrUtils.__Global.UTF8ToStr(data), true));
            }
            SBUtils.__Global.ReleaseArray(ref data);
            return envelopingObject;
        }

        /// <summary>
        /// Builds an Object with the signer's ID, MIME type and encoding, and fills it with deep
        /// clones of the selected nodes. Each original is removed from its parent after it has been
        /// cloned.
        /// </summary>
        private SBXMLSig.TElXMLObject MoveNodesToEnvelopingObject(SBXMLCore.TElXMLNodeSet nodes) {
            SBXMLSig.TElXMLObject envelopingObject = new SBXMLSig.TElXMLObject();
            envelopingObject.ID = t.EnvelopingObjectID;
            envelopingObject.MimeType = t.EnvelopingObjectMimeType;
            envelopingObject.Encoding = t.EnvelopingObjectEncoding;
            // The loop covers indices 0 to nodes.Count - 1; an empty set gives an Object with no
            // data.
            int lastIndex = nodes.Count - 1;
            int index = 0;
            if (index <= lastIndex) {
                lastIndex += 1;
                do {
                    SBXMLCore.TElXMLDOMNode node = nodes[index];
                    envelopingObject.DataList.Add(node.CloneNode(true));
                    node.ParentNode.RemoveChild(node);
                    index += 1;
                } while (index != lastIndex);
            }
            return envelopingObject;
        }

        /// <summary>
        /// Reads raw input into eml, with a filename in emj taking precedence over the stream emk.
        /// The stream opened from the filename is handed to Qe.G here, while the caller's stream is
        /// only read. Failures go to zs.u with a load-failure message.
        /// </summary>
        private void LoadInputData() {
            try {
                if (!(Qe.W(emj))) {
                    System.IO.Stream stream = zs.d(emj);
                    try {
                        eml = zs.O(stream);
                    }
                    finally {
                        object released = stream;
                        Qe.G(ref released);
                        stream = (System.IO.Stream)released;
                    }
                }
                else if (zs.dB(emk)) {
                    System.IO.Stream stream = emk;
                    eml = zs.O(stream);
                }
            }
            catch (System.Exception ex) {
                Exception error = ex;
                zs.u(error, "Failed to load the file");
            }
        }
    }
}
