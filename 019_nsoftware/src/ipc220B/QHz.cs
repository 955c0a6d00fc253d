/*
 * Drives signing and verification of XML signatures, keeping settings in one QHR instance that
 * both operations share. Settings arrive through the accessor methods and through wX by attribute
 * name. Signing (W) computes reference digests with QHY, fills in key info and SignedInfo, then
 * inserts the Signature with QHW at the configured XPath and relationship. Verifying (Y) collects
 * every Signature with QHf and, for each one, re-parses it and checks the reference digests with
 * QHY. It then checks the signature value with RSA, DSA or HMAC. Events are forwarded to the
 * owning Qbi when one was given.
 */
namespace ipc220B
{        
    /// <summary>
    /// Signs XML documents and verifies XML signatures.
    /// </summary>
    internal sealed class QHz : QHU
    {
        /// <summary>
        /// Shared by both operations; reset in nA and reloaded for each signature in
        /// VerifySignature, so its content reflects the most recent operation.
        /// </summary>
        private QHR signature = new QHR();
        /// <summary>
        /// Besides the values noted, W and Y set it back to 0 in their finally blocks, and nA sets
        /// it to 1.
        /// </summary>
        private int operation;                      // current operation. 2 -> sign, 1 -> validate.

        /// <summary>
        /// Signature XML strings found by FindSignatures, in the order QHf collected them.
        /// </summary>
        private jEz signatures = new jEz();
        private QkY references = new QkY();
        /// <summary>
        /// Handed to QHW as its position: 0 puts the Signature before the matched node and 1 after
        /// it; nA resets it to 0.
        /// </summary>
        private int relationship;
        private jEW signatureXPath = new jEW();
        /// <summary>
        /// Replaced only when signature.u.E is true after parsing a signature, so a later signature
        /// lacking that is checked with the value kept from before.
        /// </summary>
        private jGH signerKeyInfo = null;    // KeyInfo element found in the document, used in verification.
        private jGH keyInfo = null;          // KeyInfo element specified by user, used in signing.
        private jEY rawSignatureKey = new jEY();
        private bool stateFlag = false;
        private Qbi owner = null;

        #region Constructors

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public QHz(object component, object state) : base(component, state)
        {
            if (component is Qbi)
            {
                owner = (Qbi)component;
            }

            // Any jAv from the initial reset is swallowed, so construction always succeeds.
            try
            {
                nA();
            }
            catch (jAv)
            {
            }

            stateFlag = false;
        }

        #endregion
        #region Properties

        public QkY d()
        {
            return signature.myw;
        }

        public jGH L()
        {
            return signerKeyInfo;
        }

        public void r(jGH value)
        {
            signerKeyInfo = value;
        }

        public jGH x()
        {
            return keyInfo;
        }

        public void p(jGH value)
        {
            keyInfo = value;
        }

        /// <summary>
        /// Raw key bytes used for HMAC, both when checking a signature value and when signing
        /// through QHW; nA empties them.
        /// </summary>
        public byte[] c()
        {
            return rawSignatureKey.p();
        }

        public void x(byte[] value)
        {
            rawSignatureKey.H(value);
        }

        #endregion

        #region Exposed native methods

        /// <summary>
        /// Gets or sets a setting by attribute name. When H() is true the current value is
        /// returned. Otherwise the value from N(), e() or Y() is stored and "" is returned. Names
        /// not matched here go to base.wX.
        /// </summary>
        protected internal override string wX(jAT attr)
        {
            if (attr.B("SignatureID"))
            {
                if (attr.H())
                {
                    return r();
                }
                else
                {
                    U(attr.N());
                }
            }
            else if (attr.B("SignatureXML"))
            {
                if (attr.H())
                {
                    return N();
                }
                else
                {
                    d(attr.N());
                }
            }
            else if (attr.B("KeyInfoXML"))
            {
                if (attr.H())
                {
                    return signature.u.N.Q();
                }
                else
                {
                    signature.u.N.W(attr.N());
                }
            }
            else if (attr.B("KeyName"))
            {
                if (attr.H())
                {
                    return signature.u.I.Q();
                }
                else
                {
                    signature.u.I.W(attr.N());
                }
            }
            else if (attr.B("SignatureRelationship"))
            {
                if (attr.H())
                {
                    return relationship.ToString() ?? "";
                }
                else
                {
                    relationship = attr.e();
                }
            }
            else if (attr.B("SignerCertCount") && attr.H())
            {
                // SignerCertCount and SignerCertEncoded only answer reads; a write does not match
                // these branches and ends in base.wX.
                return signature.u.G.f().ToString() ?? "";
            }
            else if (attr.B("SignerCertEncoded") && attr.H())
            {
                int idx = attr.I();
                // Out-of-range indices, including negative ones, give "" rather than an exception;
                // with 2 certificates, index 2 returns "".
                if (idx < 0 || idx >= signature.u.G.f())
                {
                    return "";
                }
                else
                {
                    return signature.u.G.wh(idx);
                }
            }
            else if (attr.B("WSTrustXMLSig"))
            {
                if (attr.H())
                    return signature.A.ToString() ?? "";
                else
                    signature.A = attr.Y();
            }
            else
            {
                return base.wX(attr);
            }

            return "";
        }
        #endregion

        #region Event firing (public methods)

        /// <summary>
        /// Reports errors in the signature build or verification process.
        /// </summary>
        /// <param name="code">Error code.</param>
        /// <param name="description">Error description.</param>
        public override void FireError(int code, string description)
        {
            // Without an owning Qbi the event is dropped; the other Fire methods behave the same.
            if (owner != null) owner.FireError(code, description);
        }

        /// <summary>
        /// Reports information relating to a signature.
        /// </summary>
        /// <param name="signatureId">ID of the signature.</param>
        /// <param name="verified">Indicates whether the signature has been successfully verified.</param>
        public void Q(string signatureId, bool verified)
        {
            if (owner != null) owner.FireSignatureInfo(signatureId, verified);
        }

        /// <summary>
        /// Reports status messages.
        /// </summary>
        public override void FireStatus(string statusmessage)
        {
            if (owner != null) owner.FireStatus(statusmessage);
        }

        /// <summary>
        /// Reports progress.
        /// </summary>
        public override void FireProgress(long bytesProcessed, int progressStart, int progressEnd, bool[] abort)
        {
            if (owner != null) owner.FireProgress(bytesProcessed, progressStart, progressEnd, abort);
        }

        #endregion
        #region Events exposed (non-native) properties wrapper

        public int M()
        {
            return ((QUz)this).G(signature.X.Q());
        }
        public void j(int value)
        {
            this.Y(value, mwj);
            signature.X.W(mwj.Q());
        }

        public string V()
        {
            return signature.l.Q();
        }
        public void a(string value)
        {
            signature.l.W(value);
        }

        public string r()
        {
            return signature.myu.Q();
        }
        public void U(string value)
        {
            signature.myu.W(value);
        }

        public string N()
        {
            return signature.H.Q();
        }
        public void d(string value)
        {
            signature.H.W(value);
        }

        public string a()
        {
            return signatureXPath.Q();
        }
        public void W(string value)
        {
            signatureXPath.W(value);
        }

        /// <summary>
        /// Restores defaults: verify mode, relationship 0, an emptied signature list and raw key,
        /// and a reset QHR re-bound to Q(). It also sets the XPath to "/", which QHW treats like an
        /// empty XPath.
        /// </summary>
        public override void nA()
        {
            base.nA();

            operation = 1;
            relationship = 0;
            if (signature == null)
                signature = new QHR();
            if (signatures == null)
                signatures = new jEz();
            if (rawSignatureKey == null)
                rawSignatureKey = new jEY();
            if (signatureXPath == null)
                signatureXPath = new jEW();

            signatures.L();
            rawSignatureKey.a();

            O(2);

            signature.nF();
            signature.Y(((QUz)this).Q());
            signatureXPath.W("/");
        }

        /// <summary>
        /// The order matters: digests come first, SignedInfo is built from them, and the final
        /// insertion computes the signature value. The finally block resets operation, runs OG and
        /// clears e whether or not a step threw.
        /// </summary>
        public void W()
        {
            operation = 2;
            ((QUz)this).I("Starting to sign XML.");
            bool addedDefaultReference = false;
            try
            {
                // With no references configured, one default QvC (element "/", SHA1, C14N per
                // QvC.d) is added and then cleared in finally, so an empty reference list stays
                // empty for the caller.
                addedDefaultReference = signature.myw.Count == 0;
                if (addedDefaultReference)
                {
                    QvC reference = new QvC();
                    signature.myw.Add(reference);
                }

                // Ancestor namespace text is collected into e only when mwv is set or n is true;
                // e("") in finally always clears it.
                if (mwv != null ||
                    n == true) // include whole ancestor namespaces
                {
                    jEW buf = new jEW();
                    base.x(buf);
                    e(buf.Q());
                }
                e(0, 100, 0, 0);
                CalculateDigests();
                BuildSignedInfo();
                AppendSignature();
                e(0, 100, 100, 0);
            }
            finally
            {
                ((QUz)this).I("Finished signing XML.");
                operation = 0;
                if (addedDefaultReference)
                    signature.myw.Clear();
                ((QUz)this).OG(base.Y());
                e("");
            }
        }

        /// <summary>
        /// Verifies every Signature in the document. The first failure throws and skips the
        /// remaining signatures, and SignatureInfo fires for each signature reached before its
        /// digests are checked.
        /// </summary>
        public void Y()
        {
            operation = 1;
            ((QUz)this).I("Starting to verify signature(s).");
            gb();
            try
            {
                if (mwv != null ||
                    n == true) // include whole ancestor namespaces
                {
                    jEW buf = new jEW();
                    base.x(buf);
                    e(buf.Q());
                }
                e(0, 100, 0, 0);
                FindSignatures();
                e(50, 95, 0, 0);
                
                for (int i = 0; i < signatures.f(); i++)
                {
                    // Splits 50 to 95 evenly with integer division: with 3 signatures, signature 0
                    // gets 50 to 65, signature 1 gets 65 to 80, and signature 2 gets 80 to 95.
                    int nStart = 50 + 45 * i / signatures.f();
                    int nEnd = 50 + 45 * (i + 1) / signatures.f();

                    ((QUz)this).I(QN("Verifying signature {0}:", i));
                    qh(nStart);
                    qy(nEnd);

                    VerifySignature(signatures.wh(i));
                }
                e(50, 95, 100, 0);

                e(0, 100, 100, 0);
            }
            finally
            {
                ((QUz)this).I("Finished verify signature(s).");
                operation = 0;
                ((QUz)this).OG(base.Y());
                e("");
            }
        }

        #endregion
        #region Internal methods
        /// <summary>
        /// Runs QHf over the 5 to 45 range after passing this instance to OO; QHf.B empties
        /// signatures before refilling it.
        /// </summary>
        private void FindSignatures()
        {
            QHf finder = new QHf();
            ((QUz)this).r(5);
            ((QUz)this).U(45);
            ((QUz)finder).Y(((QUz)this).Q());
            finder.OO(this);
            finder.B(signatures);

            // An empty result throws 606, so Y cannot succeed on a document without a Signature.
            if (signatures.f() == 0)
                throw new jAv(606, "Cannot find a valid signature in the XML document.");
        }

        private void VerifySignature(string signatureXml)
        {
            int nOldStart = ((QUz)this).s();
            int nOldEnd = ((QUz)this).L();

            // signerKeyInfo is created on demand. It is replaced only when signature.u.E is true,
            // so otherwise the value set through r or kept from an earlier signature feeds the
            // value check.
            if (signerKeyInfo == null)
            {
                signerKeyInfo = new jGH();
            }

            jGH signKeyInfo = new jGH();
            signature.qk(true);

            base.G(""); // re-parse signature, with this instance as event sink
            signature.H.W(signatureXml);

            this.QL(10, 0);
            signature.L(this, signKeyInfo);
            this.QL(30, 0);

            if (signature.u.E)
            {
                signerKeyInfo = signKeyInfo;
            }

            ((QUz)this).W("Firing SignatureInfo event.");
            // The event fires before any digest or value check and reports signature.u.E, not the
            // outcome of those checks.
            Q(r(), signature.u.E);
            ((QUz)this).W("SignatureInfo event has returned. The current references are:");

            signature.Q();

            ((QUz)this).r(nOldStart + (nOldEnd - nOldStart) * 35 / 100);
            ((QUz)this).U(nOldStart + (nOldEnd - nOldStart) * 65 / 100);

            // The digest check runs inside 35 to 65 percent of the saved range, which is restored
            // before the value check. For a saved range of 50 to 65 this gives 55 (50 + 15*35/100)
            // to 59 (50 + 15*65/100).
            VerifyDigests();
            ((QUz)this).r(nOldStart);
            ((QUz)this).U(nOldEnd);

            VerifySignatureValue();
        }

        private void VerifyDigests()
        {
            ((QUz)this).I("Verifying digest value for all references.");
 
            QHY digester = new QHY();
            ((QUz)digester).Y(((QUz)this).Q());
            digester.OO(this);
            digester.G(signature, go(), gv());

            ((QUz)this).I("Finished verifying digest value for all references.");
        }

        /// <summary>
        /// Canonicalizes SignedInfo with QHT using the method held in signature.X, picks the
        /// algorithm from signature.l, and checks signature.myv against those bytes. RSA and DSA
        /// use the signer key info, while HMAC recomputes the value and compares it as text.
        /// </summary>
        private void VerifySignatureValue()
        {
            ((QUz)this).I("Starting to verify signature value.");
            QUE rsa = new QUE(null, new object());
            QiA dsa = new QiA(null, new object());
            QiY hmac = new QiY(null, new object());
            jEW validateSigned = new jEW();
            QHT t = new QHT();
            int nType = -1;     // rsa, dsa or hmac
            
            this.QL(70, 0);

            t.Y(((QUz)this).Q());
            t.W(signature.X.Q(), "SignedInfo", go(), gv(), signature.a.Q());
            t.Q(signature.H.Q(), true);
            validateSigned.W(t.L());
            
            // Only the four names below are accepted; any other name throws 602 before any key is
            // consulted.
            if (QUz.V(signature.l.Q(), "RSA-SHA256"))
            {
                rsa.p(2);
                nType = 0;
            }
            else if (QUz.V(signature.l.Q(), "RSA-SHA1"))
            {
                rsa.p(0);
                nType = 0;
            }
            else if (QUz.V(signature.l.Q(), "DSA-SHA1"))
            {
                dsa.p(0);
                nType = 1;
            }
            else if (QUz.V(signature.l.Q(), "HMAC-SHA1"))
            {
                nType = 2;
            }
            else
            {
                throw new jAv(602, QQ("Signature algorithm '{0}' is not supported.", signature.l.Q()));
            }

            byte[] data = jAU.vA(validateSigned.Q());
            byte[] sig_vl = jAU.oA(signature.myv.Q());
            
            // RSA and DSA need key material in signerKeyInfo; when d returns false, 611 is thrown
            // before any verification.
            if (nType == 0 || nType == 1)
            {
                if (!d(signerKeyInfo))
                {
                    throw new jAv(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
                }
            }

            if (nType == 0) // rsa
            {
                rsa.OO(signerKeyInfo);
                rsa.O(sig_vl);
                rsa.I(data);

                if (!rsa.QA())
                {
                    throw new jAv(604, "Failed to verify signature using SignerCert.");
                }
            }
            else if (nType == 1) // DSA
            {
                dsa.U(signerKeyInfo);
                dsa.O(sig_vl);
                dsa.M(data);

                if (!dsa.V())
                {
                    throw new jAv(604, "Failed to verify signature using SignerCert.");
                }
            }
            else // HMAC
            {
                jEW computedValue = new jEW();

                hmac.L(false);
                hmac.N(11);
                hmac.Q(data);
                // HMAC needs raw key bytes set through x(byte[]); without them 604 is thrown
                // instead of comparing.
                if (rawSignatureKey.U() > 0)
                    hmac.B(rawSignatureKey.p());
                else
                    throw new jAv(604, "Failed to verify signature: no HMAC key specified.");

                hmac.e();

                computedValue.W(jAU.ou(jAU.Q(
                                                           hmac.p(),
                                                           false)));
                // The recomputed value, turned into text, is compared with the stored signature
                // value text; any difference throws 604.
                if (!computedValue.U(signature.myv.Q()))
                {
                    throw new jAv(604, "Failed to verify signature.");
                }
            }

            ((QUz)this).I("Finished verifying signature value.");
            this.QL(90, 0);
        }

        /// <summary>
        /// Runs QHY in signing mode over the 5 to 45 range, so each reference holds its digest
        /// before SignedInfo is built.
        /// </summary>
        private void CalculateDigests()
        {
            QHY c = new QHY();
            ((QUz)this).r(5);
            ((QUz)this).U(45);
            ((QUz)c).Y(((QUz)this).Q());
            c.OO(this);
            c.O(signature, go(), gv());
        }

        /// <summary>
        /// ApplyKeyInfo runs before signature.I(), so the key info text is already in place when
        /// I() runs.
        /// </summary>
        private void BuildSignedInfo()
        {
            e(50, 70, 0, 0);
            ApplyKeyInfo();
            signature.I();
            e(50, 70, 100, 0);
        }

        /// <summary>
        /// Puts the user's KeyInfo text, with CRLF pairs removed, into signature.u.l when QY
        /// matches "&lt;X509Data&gt;", otherwise into signature.u.X. A null keyInfo leaves both
        /// unchanged.
        /// </summary>
        private void ApplyKeyInfo()
        {
            if (keyInfo != null)
            {
                jEW buf = new jEW();
                buf.p(keyInfo.N(false));
                buf.B("\r\n", "");
                if (buf.QY("<X509Data>"))
                {
                    signature.u.l.W(buf.Q());
                }
                else
                {
                    signature.u.X.W(buf.Q());
                }
            }
        }

        /// <summary>
        /// Inserts the Signature over the 75 to 95 range. relationship becomes QHW's position, and
        /// this instance is the QHC that receives QHW's output through Eb.
        /// </summary>
        private void AppendSignature()
        {
            QHW appender = new QHW();
            ((QUz)this).r(75);
            ((QUz)this).U(95);
            qg(true);
            ((QUz)appender).Y(((QUz)this).Q());
            appender.OO(this);
            appender.E(this, signatureXPath.Q(), relationship, go(), gv(), signature, keyInfo, rawSignatureKey);
        }
        #endregion
    }
}
