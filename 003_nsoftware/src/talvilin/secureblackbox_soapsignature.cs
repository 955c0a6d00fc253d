/*
 * Loads a SOAP message from a file, a stream or a byte buffer into the XML document fep and the
 * message object. It builds one Iuh record per signature handler in the message and, when eou is
 * set, verifies each signature. It can also read or rewrite parts of the document by XPath and
 * save the result. Iuh holds per-signature state, and Iua is the list that holds the Iuh records.
 * OpenMessage and CloseMessage share the nesting counter feq, so only the outermost open loads and
 * only the outermost close saves. During verification, HandleResolveReference is attached to each
 * verifier so that references are resolved against the loaded document or against supplied data.
 */
using System;

namespace talvilin
{
    [Ok("SOAPSignatureType")]
    public class IuI
    {
        public IuI() { }
    }
    [Ok("WSSEmbedCertificateMethod")]
    public class IuQ
    {
        public IuQ() { }
    }
    /// <summary>
    /// Per-signature record: the signature kind, the serialized XML element and two token ids, on
    /// top of whatever the base type IIm keeps.
    /// </summary>
    [Oa("SOAPSignature", 926, "")]
    public class Iuh : IIm
    {
        /// <summary>
        /// 0 while no kind is set; SetSignatureType stores 1 for a TElXMLWSSSignatureHandler and 2
        /// for any other handler.
        /// </summary>
        protected internal int signatureType = 0;
        protected internal string xmlElement = "";
        protected internal string binarySecurityTokenId = "";
        protected internal string securityTokenReferenceId = "";
        /// <summary>
        /// Adds the two token-id names to the names the base accepts, so DQ and v below can serve
        /// them by string key.
        /// </summary>
        protected internal override bool De(string name)
        {
            return base.De(name) || Ol.E(name, "BinarySecurityTokenID") || Ol.E(name, "SecurityTokenReferenceID");
        }
        protected internal override string DQ(string name)
        {
            // Token ids go out through Of.BM.P().aX; every other name falls through to the base
            // class.
            if (Ol.E(name, "BinarySecurityTokenID")) return Of.BM.P().aX(this.binarySecurityTokenId);
            else if (Ol.E(name, "SecurityTokenReferenceID")) return Of.BM.P().aX(this.securityTokenReferenceId);
            else return base.DQ(name);
        }

        /// <summary>
        /// Setter counterpart of DQ: the two token-id names are stored after passing through
        /// Of.BM.P().aJ, and every other name goes to the base.
        /// </summary>
        protected internal override void v(string name, string value)
        {
            if (Ol.E(name, "BinarySecurityTokenID")) this.binarySecurityTokenId = Of.BM.P().aJ(value);
            else if (Ol.E(name, "SecurityTokenReferenceID")) this.securityTokenReferenceId = Of.BM.P().aJ(value); else base.v(name, value);
        }
        /// <summary>
        /// Restores the same defaults the constructor sets, including u = 3, which matches a
        /// signatureType of 0.
        /// </summary>
        public override void ae()
        {
            base.ae();
            this.u = 3;
            this.signatureType = 0;
            this.xmlElement = "";
            this.binarySecurityTokenId = "";
            this.securityTokenReferenceId = "";
        }
        public override OT aQ()
        {
            return new talvilin.Iuh();
        }
        /// <summary>
        /// The source must be another Iuh (Ol.x is called otherwise); its four fields are copied
        /// before the base copies its own state.
        /// </summary>
        public override void Dv(OT source)
        {
            if (!(source is talvilin.Iuh)) talvilin.Ol.x();
            this.signatureType = (source as talvilin.Iuh).signatureType;
            this.xmlElement = (source as talvilin.Iuh).xmlElement;
            this.binarySecurityTokenId = (source as talvilin.Iuh).binarySecurityTokenId;
            this.securityTokenReferenceId = (source as talvilin.Iuh).securityTokenReferenceId;
            base.Dv(source);
        }
        public int K()
        {
            return this.signatureType;
        }
        /// <summary>
        /// Keeps u in step with the kind. For example, going from 0 to 2 sets u = 1, and going from
        /// 2 to 1 sets u = 3. Any other value, such as 0 or 5, stores 0 and leaves u as it was.
        /// Setting the current value returns at once.
        /// </summary>
        public void B([OE("SOAPSignatureType")] int value)
        {
            if (this.signatureType == value) return;
            if (value == 1)
            {
                this.u = 3;
                this.signatureType = value;
            }
            else if (value == 2)
            {
                this.u = 1;
                this.signatureType = value;
            }
            else this.signatureType = 0;
        }
        public string q()
        {
            return this.xmlElement;
        }

        public void i(string value)
        {
            this.xmlElement = value;
        }
        /// <summary>
        /// Same defaults as ae, so a new record and a reset record match.
        /// </summary>
        public Iuh()
        {
            this.u = 3;
            this.signatureType = 0;
            this.xmlElement = "";
            this.binarySecurityTokenId = "";
            this.securityTokenReferenceId = "";
        }
        public override void av()
        {
            base.av();
        }

        /// <summary>
        /// Routes through K and B, so assigning N also updates u.
        /// </summary>
        [OE("SOAPSignatureType")] public int N { get { return this.K(); } set { this.B(value); } }
        /// <summary>
        /// Stores the serialized signature element; LoadSignature calls it.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName] public void d(string value) { this.i(value); }
    }
    /// <summary>
    /// List of Iuh records, indexed in the same order as the message's signature handlers.
    /// </summary>
    [Ob("SOAPSignatureList", "SOAPSignature")] public class Iua : IIs, System.Collections.IList
    {
        /// <summary>
        /// aI gives a fresh empty list and ay gives a fresh element, so the base list can create
        /// both kinds of object.
        /// </summary>
        public override OW aI()
        {
            return new talvilin.Iua();
        }
        public override OT ay()
        {
            return new talvilin.Iuh();
        }
        /// <summary>
        /// Casts the base entry at index to Iuh; entries come from ay or LoadSignature, so the cast
        /// holds for lists filled by this code.
        /// </summary>
        public Iuh Lc(int index)
        {
            return (talvilin.Iuh)this.j(index);
        }
        public Iua()
        {
        }

        public override void av()
        {
            base.av();
        }

        /// <summary>
        /// Copying is allowed only from another Iua; Ol.x is called otherwise.
        /// </summary>
        public override void DI(OW source)
        {
            if (!(source is talvilin.Iua)) talvilin.Ol.x();
            base.DI(source);
        }
    }

    /// <summary>
    /// Operates on one SOAP message. The loaded message and the handler being verified are kept
    /// between calls.
    /// </summary>
    public class Iub : IIZ
    {
        /// <summary>
        /// Parsed SOAP message built from fep by LoadMessage; it is released in av.
        /// </summary>
        protected SBXMLSOAP.TElXMLSOAPMessage message = default;
        /// <summary>
        /// Handler whose signature is currently being validated; set in VerifySignature and cleared
        /// by ResetMessage.
        /// </summary>
        protected SBXMLSOAP.TElXMLSOAPBaseSignatureHandler currentHandler = default;
        /// <summary>
        /// Empties the message and forgets the current handler; called from the constructor and
        /// from aO.
        /// </summary>
        void ResetMessage()
        {
            this.message.Clear();
            this.currentHandler = null;
        }

        /// <summary>
        /// Resolves one reference for a signer or verifier that raises OnResolveReference. For a
        /// verifier, it finds the handler whose Verifier is the sender and takes that signature's
        /// id from epb at the same index. This works because LoadSignatures fills epb in handler
        /// order. It then finds the reference's position by identity, lets the event handler act,
        /// and fills the reference from the matching few entry.
        /// </summary>
        protected void HandleResolveReference(object sender, string uri, SBXMLSec.TElXMLReference reference)
        {
            SBXMLSec.TElXMLReferenceList references;
            string signatureId;
            int count;
            int index;
            SBXMLSOAP.TElXMLSOAPCustomSignatureHandler customHandler;
            SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler;
            // A signer has no loaded signature record yet, so signatureId stays empty.
            if (sender is SBXMLSig.TElXMLSigner)
            {
                references = (sender as SBXMLSig.TElXMLSigner).References;
                signatureId = "";
            }
            else
            {
                references = ((SBXMLSig.TElXMLVerifier)sender).References;
                signatureId = "";
                // Loop idiom used throughout: count starts as Count - 1 and is raised back to
                // Count before the do-while, so index runs from 0 to Count - 1, and an empty list
                // skips the body.
                count = this.message.SignatureHandlerCount - 1;
                index = 0;
                if (index <= count)
                {
                    count++;
                    do
                    {
                        customHandler = this.message[index];
                        // Only base signature handlers can be matched against the sender; any
                        // other handler type calls Ol.C.
                        if (!(customHandler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)) talvilin.Ol.C(33554436, "Unsupported signature type");
                        handler = (customHandler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler);
                        if ((System.Object)(handler.Verifier) == sender)
                        {
                            signatureId = this.epb.M(index).eI();
                            break;
                        }

                        index = index + 1;
                    }
                    while (index != count);
                }
            }

            this.LF();
            // Scopes the reference entries in few to the signature found above before they are
            // looked up by position.
            this.Dw(signatureId, 131072);
            int referenceIndex = -1;
            count = references.Count - 1;
            index = 0;
            if (index <= count)
            {
                count++;
                do
                {
                    // References are compared by object identity, so the position matches the one
                    // the verifier itself holds.
                    if (references[index] == reference)
                    {
                        referenceIndex = index;
                        break;
                    }

                    index = index + 1;
                }
                while (index != count);
            }

            // Returns quietly when the reference is not in the list or has no entry in few. For
            // example, with a position of 4 and 3 entries in few, nothing is resolved.
            if (referenceIndex < 0 ? true : referenceIndex >= this.few.Count) return;
            this.DoResolveReference(referenceIndex, uri);
            // Checked again because the event handler in DoResolveReference may change few.
            if (referenceIndex >= this.few.Count) return;
            talvilin.ICy referenceInfo = this.few.W(referenceIndex);
            if (!talvilin.Ol.h(referenceInfo.Bu()))
            {
                // The Bu() value is handed to Ibh.s as a path into fep, and the result becomes the
                // reference's target node.
                SBXMLCore.TElXMLDOMElement element = talvilin.Ibh.s(this.fep, referenceInfo.Bu(), this.feu);
                // Ol.C reports a missing element only when Ol.h holds for signatureId and no
                // element was returned.
                if (!talvilin.Ol.h(signatureId) ? false : !talvilin.yW.Oi(element)) talvilin.Ol.C(39845896, "XML element not found: " + referenceInfo.Bu());
                if (talvilin.yW.Oi(element))
                {
                    reference.URINode = element;
                    // Gives the element the Bt() id only when it has no id of its own, and only
                    // under the Ol.h conditions on signatureId and Bt().
                    if (!(talvilin.Ol.h(signatureId) && !talvilin.Ol.h(referenceInfo.Bt())) ? false : talvilin.Ol.h(SBXMLUtils.__Global.GetElementId(element)))
                        SBXMLUtils.__Global.SetElementId(element, referenceInfo.Bt());
                }
            }
            else
            {
                // Otherwise BX() supplies raw bytes; a null or zero-length array leaves URIData
                // untouched, and any other array is cloned into it.
                byte[] data = referenceInfo.BX();
                int dataLength;
                if (data != null) dataLength = data.Length; else
                {
                    dataLength = 0;
                }

                if (dataLength > 0) reference.URIData = SBBufferUtils.__Global.CloneArray(referenceInfo.BX());
            }
        }
        /// <summary>
        /// This method and the next two forward to the IuC event source in elv and do nothing while
        /// elv is null.
        /// </summary>
        protected virtual void DoMessageLoaded(bool[] cancel)
        {
            if ((System.Object)(this.elv) != null) (this.elv as talvilin.IuC).FireMessageLoaded(cancel);
        }

        protected virtual void DoResolveReference(int referenceIndex, string uri)
        {
            if ((System.Object)(this.elv) != null) (this.elv as talvilin.IuC).FireResolveReference(referenceIndex, uri);
        }

        protected virtual void DoReferenceValidated(int referenceIndex, string id, string uri, string refType, bool digestValid)
        {
            if ((System.Object)(this.elv) != null) (this.elv as talvilin.IuC).FireReferenceValidated(referenceIndex, id, uri, refType, digestValid);
        }

        /// <summary>
        /// The cancel flag travels to the handler as a bool array built by Ol.Ia and is read back
        /// with Ol.IC. If a handler set it, Ol.C is called with the cancellation message.
        /// </summary>
        protected void NotifyMessageLoaded()
        {
            this.DS("MessageLoaded", "");
            bool cancel = false;
            bool[] cancelRef = talvilin.Ol.Ia(cancel);
            this.DoMessageLoaded(cancelRef);
            cancel = talvilin.Ol.IC(cancelRef);
            if (cancel) talvilin.Ol.C(1048582, "Cancelled by the user");
        }

        /// <summary>
        /// Must run only while feq is 0. When Ol.h holds for elx and no stream ely is set, the byte
        /// buffer elz is the only source, and a null or zero-length buffer counts as no input. A
        /// name in elx together with a stream in ely is rejected, as is an output name in ema
        /// together with an output stream in emb.
        /// </summary>
        protected void LoadMessage()
        {
            if (this.feq > 0) talvilin.Ol.C(1048579, "Invalid component state");
            bool noInput;
            if (!talvilin.Ol.h(this.elx) ? false : this.ely == null)
            {
                byte[] inputBytes = this.elz;
                int inputLength;
                if (inputBytes != null) inputLength = inputBytes.Length; else
                {
                    inputLength = 0;
                }

                noInput = inputLength == 0;
            }
            else noInput = false;
            if (noInput) talvilin.Ol.C(1048578, "Neither input filename nor an input stream have been provided");
            if (talvilin.Ol.h(this.elx) ? false : !(this.ely == null)) talvilin.Ol.C(1048578,
                        "Either input filename or input stream should be specified, but not both")
                    ;
            if (talvilin.Ol.h(this.elx) ? false : !System.IO.File.Exists(this.elx)) talvilin.Ol.C(33554433, "The input file does not exist");
            if (talvilin.Ol.h(this.ema) ? false : !(this.emb == null)) talvilin.Ol.C(1048578, "Either output filename or output stream should be specified, but not both");
            try
            {
                if (!talvilin.Ol.h(this.elx))
                {
                    // The M hooks run before Ibh.vA (when fet is set) and before the message is
                    // parsed, so they see the document as loaded.
                    this.fep.LoadFromFile(this.elx, this.fer, this.fes);
                    this.M(0, this.elw + ".AfterLoadDocument.XMLDocument", this.fep);
                    if (this.fet) talvilin.Ibh.vA(this.fep);
                    this.message.LoadFromXML(this.fep);
                }
                else
                {
                    System.IO.Stream stream;
                    // Uses the caller's stream when given; otherwise yW.i builds one from elz.
                    if (this.ely == null) stream = talvilin.yW.i(this.elz); else stream = this.ely;
                    try
                    {
                        this.fep.LoadFromStream(stream, this.fer, this.fes);
                        this.M(0, this.elw + ".AfterLoadDocument.XMLDocument", this.fep);
                        if (this.fet) talvilin.Ibh.vA(this.fep);
                        this.message.LoadFromXML(this.fep);
                    }
                    finally
                    {
                        // Only a stream created here is released; the caller's ely is left open
                        // for the caller.
                        if (stream != null ? !(stream == this.ely) : false)
                        {
                            object disposable = stream;
                            talvilin.Ol.f(ref disposable);
                            stream = (System.IO.Stream)disposable;
                        }
                    }
                }

                this.M(0, this.elw + ".AfterLoadMessage.SOAPMessage", this.message);
            }
            catch (Os)

            {
                throw;
            }
            catch (System.Exception error)

            {
                talvilin.yW.i(error, "Failed to load the message");
            }
        }

        /// <summary>
        /// Writes fep, not the message object, so edits made through the XPath setters are what get
        /// saved. Output goes to ema when named, otherwise to emb, otherwise to a MemoryStream
        /// whose bytes yW.l turns into emc.
        /// </summary>
        protected void SaveMessage()
        {
            if (this.feq > 0) talvilin.Ol.C(1048579, "Invalid component state");
            if (talvilin.Ol.h(this.ema) ? false : !(this.emb == null)) talvilin.Ol.C(1048578, "Either output filename or output stream should be specified, but not both");
            try
            {
                // The byte-order-mark setting comes from u on this class, not from the u of any
                // Iuh record.
                this.fep.WriteBOM = this.u;
                this.M(0, this.elw + ".BeforeSaveMessage.SOAPMessage", this.message);
                this.M(0, this.elw + ".BeforeSaveDocument.XMLDocument", this.fep);
                if (!talvilin.Ol.h(this.ema)) this.fep.SaveToFile(this.ema, (short)(0), this.fer); else
                {
                    System.IO.Stream stream;
                    if (this.emb == null) stream = new System.IO.MemoryStream(); else stream = this.emb;
                    try
                    {
                        this.fep.SaveToStream(stream, (short)(0), this.fer);
                        if (this.emb == null) this.emc = talvilin.yW.l(stream);
                    }
                    finally
                    {
                        // Releases only the MemoryStream created above; a caller-provided emb
                        // stays open.
                        if ((System.Object)(stream) != (System.Object)(this.emb))
                        {
                            object disposable = stream;
                            talvilin.Ol.f(ref disposable);
                            stream = (System.IO.Stream)disposable;
                        }
                    }
                }
            }
            catch (System.Exception error)
            {
                talvilin.yW.i(error, "Failed to save the message");
            }
        }

        /// <summary>
        /// Reentrant open. At depth 0 it loads the message, builds the signature records, raises
        /// MessageLoaded and, if eou is set and signatures exist, verifies them all. feq is raised
        /// only after that work, so if an exception leaves the method, the depth stays at 0.
        /// </summary>
        protected void OpenMessage()
        {
            if (this.feq == 0)
            {
                this.LoadMessage();
                try
                {
                    this.LoadSignatures();
                    this.NotifyMessageLoaded();
                    if (this.eou ? this.epb.Count > 0 : false) this.VerifySignatures();
                }
                catch (Os)

                {
                    throw;
                }
                catch (System.Exception error)

                {
                    talvilin.yW.i(error, "Failed to load the file");
                }
            }

            this.feq = this.feq + 1;
        }

        /// <summary>
        /// Pairs with OpenMessage. For example, after two opens, the first CloseMessage(true) only
        /// lowers feq to 1 and the second saves. An extra close is clamped back to 0.
        /// </summary>
        protected void CloseMessage(bool save)
        {
            this.feq = this.feq - 1;
            if (this.feq == 0 ? save : false) this.SaveMessage();
            if (this.feq < 0) this.feq = 0;
        }

        /// <summary>
        /// Builds the record for handler index. It is added to epb before it is filled, so epb
        /// positions keep matching handler positions. Data from the verifier and the XAdES
        /// processor is added only when Oi accepts each of them, and the signature kind is set
        /// last.
        /// </summary>
        protected void LoadSignature(int index)
        {
            if (index < 0 ? true : index >= this.message.SignatureHandlerCount) talvilin.Ol.j("Index out of bounds");
            SBXMLSOAP.TElXMLSOAPCustomSignatureHandler customHandler = this.message[index];
            if (!(customHandler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)) talvilin.Ol.C(33554436, "Unsupported signature type");
            SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler = (customHandler as
                    SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)
                ;
            talvilin.Iuh signature = new talvilin.Iuh();
            this.epb.f(signature);
            signature.epj = this;
            signature.d(talvilin.Ibh.g(handler.XMLElement, this.feu));
            if (talvilin.yW.Oi(handler.Verifier))
            {
                this.i(handler.Verifier, signature);
                this.B(signature, handler.References);
            }

            SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)(handler.XAdESProcessor);
            if (talvilin.yW.Oi(xadesVerifier))
            {
                this.A(xadesVerifier);
                this.d(xadesVerifier, signature);
                this.B(xadesVerifier, signature);
                this.l(index, xadesVerifier);
                this.j(xadesVerifier, signature);
            }

            this.SetSignatureType(handler, signature);
        }

        /// <summary>
        /// Clears every collection derived from the previous load, then creates exactly one record
        /// per handler in order. It leaves eot false until a verification pass runs.
        /// </summary>
        protected void LoadSignatures()
        {
            this.LF();
            this.emt.Clear();
            this.emw.Clear();
            this.emz.Clear();
            this.epb.Clear();
            this.epf = this.epe;
            this.epg.Clear();
            int count = this.message.SignatureHandlerCount - 1;
            int index = 0;
            if (index <= count)
            {
                count++;
                do
                {
                    this.LoadSignature(index);
                    index++;
                }
                while (index != count);
            }

            this.eot = false;
            this.DS("SignaturesLoaded", "");
        }

        /// <summary>
        /// Refreshes the XAdES-derived data of one existing record without rebuilding the others;
        /// handlers whose XAdES processor Oi rejects are left as they are.
        /// </summary>
        protected void ReloadXAdESInfo(int index)
        {
            if (index < 0 ? true : index >= this.message.SignatureHandlerCount) talvilin.Ol.j("Index out of bounds");
            SBXMLSOAP.TElXMLSOAPCustomSignatureHandler customHandler = this.message[index];
            if (!(customHandler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)) talvilin.Ol.C(33554436, "Unsupported signature type");
            SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler = (customHandler as
                    SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)
                ;
            SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)(handler.XAdESProcessor);
            if (talvilin.yW.Oi(xadesVerifier))
            {
                talvilin.Iuh signature = this.K().Lc(index);
                this.d(xadesVerifier, signature);
                this.B(xadesVerifier, signature);
                string signatureId = signature.eI();
                // Walks epg from the end down to 0 (stop becomes -1), so RemoveAt never shifts an
                // entry that has not yet been visited. For example, with 3 entries, current takes
                // the values 2, 1 and 0.
                int stop = 0;
                int current = this.epg.Count - 1;
                if (current >= stop)
                {
                    stop--;
                    do
                    {
                        if (SBStrUtils.__Global.StringEquals(this.epg.P(current).Iv(),
                                signatureId)) this.epg.RemoveAt(current);
                        current -= 1;
                    }
                    while (current != stop);
                }

                this.l(index, xadesVerifier);
                this.j(xadesVerifier, signature);
            }
        }

        /// <summary>
        /// Stores 1 for a TElXMLWSSSignatureHandler and 2 for any other handler; through N this
        /// also sets the record's u to 3 or 1.
        /// </summary>
        protected void SetSignatureType(SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler, talvilin.Iuh signature)
        {
            if (handler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler) signature.N = 1; else signature.N = 2;
        }

        /// <summary>
        /// Verifies the signature at index. It picks a signer certificate, lets the N handler
        /// decide whether to go on, validates with the handler (and HMAC key data if needed), maps
        /// the result into epn, reports each reference, and then runs XAdES or certificate
        /// validation.
        /// </summary>
        protected void VerifySignature(int index)
        {
            SBXMLSec.TElXMLKeyInfoHMACData hmacKeyData = null;
            SBXMLSOAP.TElXMLSOAPCustomSignatureHandler customHandler = this.message[index];
            if (!(customHandler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)) talvilin.Ol.C(33554436,
                "Unsupported" + " " + "signature" + " " + "type")
                ;
            SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler = (customHandler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler);
            // epf points at the record being verified during this call; the callers reset it to
            // epe afterwards.
            this.epf = this.epb.M(index);
            talvilin.Iuh signature =
                ((talvilin.Iua)(object)(this.epb)).Lc(index);
            signature.eR();
            // References met during Validate below are resolved by HandleResolveReference.
            handler.Verifier.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(this.HandleResolveReference);
            talvilin.INu certificate = null;
            SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
            int count;
            int current;
            SBCustomCertStorage.TElCertificateLookup lookup;
            int found;
            object disposable;
            if (handler.Certificates.Count > 0)
            {
                ((talvilin.gl)signature).N = this.IN(handler.Certificates[0]);
                certificate = this.emt.Y(((talvilin.gl)signature).N);
            }
            else
            {
                // Otherwise the first X509Data entry in KeyInfo, if any, is used to search the
                // store emq.
                count = handler.Verifier.Signature.KeyInfo.Count - 1;
                current = 0;
                if (current <= count)
                {
                    count++;
                    do
                    {
                        if (handler.Verifier.Signature.KeyInfo[current] is SBXMLSec.TElXMLKeyInfoX509Data)
                        {
                            x509Data = handler.Verifier.Signature.KeyInfo[current] as SBXMLSec.TElXMLKeyInfoX509Data;
                            break;
                        }

                        current = current + 1;
                    }
                    while (current != count);
                }

                if (talvilin.yW.Oi(x509Data))
                {
                    lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
                    try
                    {
                        // The issuer name and serial number are used when present; the subject key
                        // identifier is used only when no issuer/serial pair exists.
                        if (x509Data.IssuerSerialCount > 0)
                        {
                            lookup.Criteria = 1025;
                            lookup.IssuerRDN.Assign(x509Data[0]);
                            lookup.SerialNumber = SBBufferUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
                            lookup.Options = 3;
                            this.A();
                            found = this.emq.FindFirst(lookup);
                            certificate = this.emi.Y(found);
                        }
                        else if (x509Data.SKICount > 0)
                        {
                            lookup.Criteria = 128;
                            lookup.SubjectKeyIdentifier = SBBufferUtils.__Global.CloneArray(x509Data.get_SKIs(0));
                            lookup.Options = 3;
                            this.A();
                            found = this.emq.FindFirst(lookup);
                            certificate = this.emi.Y(found);
                        }
                    }
                    finally
                    {
                        // The lookup object is released even if the search fails.
                        disposable = lookup;
                        talvilin.Ol.f(ref disposable);
                        lookup = (SBCustomCertStorage.TElCertificateLookup)disposable;
                    }
                }
            }

            if (talvilin.yW.Oi(certificate))
            {
                signature.epm = certificate.mk();
                ((talvilin.gl)signature).m = certificate.mR();
                ((talvilin.gl)signature).O = certificate.mY();
                signature.e = certificate.mc();
            }

            bool proceed = true;
            bool validateCertificates = true;
            bool[] proceedRef = talvilin.Ol.Ia(proceed);
            bool[] validateCertificatesRef = talvilin.Ol.Ia(validateCertificates);
            // Four cases for the N call: a certificate was found; no X509Data exists; X509Data has
            // an issuer/serial pair; or it has only a key identifier. X509Data with neither calls
            // Ol.C with the invalid-key-type message.
            if (talvilin.yW.Oi(certificate)) this.N(index, signature.eI(), signature.eW(), signature.eD(), signature.et(), talvilin.yW.Oi(certificate), proceedRef, validateCertificatesRef);
            else if
                (!talvilin.yW.Oi(x509Data)) this.N(index, signature.eI(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(),
                    false, proceedRef, validateCertificatesRef)
                ;
            else if
                (x509Data.IssuerSerialCount > 0) this.N(index, signature.eI(), x509Data[0].SaveToDNString(), x509Data.get_SerialNumbers(0),
                    SBUtils.__Global.EmptyArray(), false, proceedRef, validateCertificatesRef)
                ;
            else if (x509Data.SKICount > 0) this.N(index, signature.eI(), "", SBUtils.__Global.EmptyArray(), x509Data.get_SKIs(0), false, proceedRef, validateCertificatesRef);
            else talvilin.Ol.C(33554434, "Invalid key type");
            proceed = talvilin.Ol.IC(proceedRef);
            validateCertificates = talvilin.Ol.IC(validateCertificatesRef);
            // When the handler declines, epn becomes 1 if a certificate was found and 3 if not.
            // eot is cleared and validation is skipped.
            if (!proceed)
            {
                if (!talvilin.yW.Oi(certificate)) signature.epn = 3; else signature.epn = 1;
                this.eot = false;
                return;
            }

            this.currentHandler = handler;
            SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)(this.currentHandler.XAdESProcessor);
            this.f(xadesVerifier);
            this.M(0, this.elw + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
            // When SignatureMethodType is 1, a copy of fdr is set as HMAC key data, only for the
            // duration of Validate.
            if (handler.Verifier.SignatureMethodType == 1)
            {
                hmacKeyData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
                hmacKeyData.Key.Key = SBBufferUtils.__Global.CloneArray(this.fdr);
                handler.Verifier.KeyData = hmacKeyData;
            }

            SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus status;
            try
            {
                this.M(0, this.elw + ".BeforeValidateSignature.SOAPSignatureHandler", handler);
                status = handler.Validate();
            }
            finally
            {
                // Detaches and releases the HMAC key data even when Validate fails, so the key
                // does not stay on the verifier.
                if (handler.Verifier.SignatureMethodType == 1)
                {
                    handler.Verifier.KeyData = null;
                    disposable = hmacKeyData;
                    talvilin.Ol.f(ref disposable);
                    hmacKeyData = (SBXMLSec.TElXMLKeyInfoHMACData)disposable;
                }
            }

            // A status of 4 gets one retry with the store emq. If it is 4 again, epn is set to 3
            // and the method returns before any reference reports or the L call.
            if ((int)(status) == 4)
            {
                this.A();
                status = handler.Validate((SBCustomCertStorage.TElCustomCertStorage)(this.emq));
                if ((int)(status) == 4)
                {
                    signature.epn = 3;
                    return;
                }
            }

            this.W(signature, handler.SignerCertificate);
            // Status mapping into epn: 1 to 0, 2 to 2, 3 to 5, 4 to 3, and any other value to 4.
            // Only epn 0 leads to the XAdES or certificate step further down.
            if ((int)(status) == 1) signature.epn = 0;
            else if ((int)(status) == 2) signature.epn = 2;
            else if ((int)(status) == 3) signature.epn = 5;
            else if ((int)(status) == 4) signature.epn = 3;
            else signature.epn = 4;
            if (talvilin.yW.Oi(xadesVerifier))
            {
                this.M(0, this.elw + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
                if (signature.epn == 0)
                {
                    this.d(xadesVerifier, signature);
                    // A record that passed the core check is set to epn 2 when gs.f accepts m and
                    // the XAdES check T fails.
                    if (talvilin.gs.f(signature.m) ? !this.T(xadesVerifier, index, signature, false, false) : false)
                        signature.epn = 2;
                }
            }
            else this.d(xadesVerifier, signature);
            int referenceIndex;
            SBXMLSec.TElXMLReference reference;
            bool referenceValid;
            // With status 1, every reference is reported valid without being checked again. A
            // position beyond signature.O.Count is reported as -1, and its few entry is not
            // updated.
            if ((int)(status) == 1)
            {
                count = handler.References.Count - 1;
                current = 0;
                if (current <= count)
                {
                    count++;
                    do
                    {
                        referenceIndex = current;
                        if (referenceIndex >= signature.O.Count) referenceIndex = -1;
                        this.LF();
                        this.Dw(signature.eI(), 131072);
                        reference = handler.References[current];
                        if (referenceIndex >= 0) this.few.W(referenceIndex).Oy(true);
                        this.DoReferenceValidated(referenceIndex, reference.ID, reference.URI, reference.RefType, true);
                        current++;
                    }
                    while (current != count);
                }
            }
            else if ((int)(status) == 3)
            {
                count = handler.References.Count - 1;
                current = 0;
                if (current <= count)
                {
                    count++;
                    do
                    {
                        referenceIndex = current;
                        if (referenceIndex >= signature.O.Count) referenceIndex = -1;
                        this.LF();
                        this.Dw(signature.eI(), 131072);
                        reference = handler.References[current];
                        referenceValid = handler.Verifier.ValidateReference(reference);
                        if (referenceIndex >= 0) this.few.W(referenceIndex).Oy(referenceValid);
                        this.DoReferenceValidated(current, reference.ID, reference.URI, reference.RefType, referenceValid);
                        current++;
                    }
                    while (current != count);
                }
            }

            bool[] abortRef = talvilin.Ol.Ia(false);
            // The abort flag is read back after L; when it is set, gs.d is called.
            this.L(index, signature.eI(), signature.eW(), signature.eD(), signature.et(), signature.epn, abortRef);
            if (talvilin.Ol.IC(abortRef)) talvilin.gs.d();
            // Runs only for signatures with epn 0. XAdES validation is used when gs.f accepts m;
            // otherwise certificate-chain validation is used if the N handler left
            // validateCertificates set. Each is wrapped in f and U.
            if (signature.epn == 0) if (talvilin.gs.f(signature.m))
                {
                    this.M(0, this.elw + ".BeforeVerifyXAdES.SOAPSignatureHandler", this.currentHandler);
                    this.M(0, this.elw + ".BeforeVerifyXAdES.XAdESVerifier", xadesVerifier);
                    this.f();
                    try
                    {
                        this.T(xadesVerifier, index, signature, validateCertificates, true);
                    }
                    finally
                    {
                        ((talvilin.gW)this).U();
                    }
                }
                else if (validateCertificates)
                {
                    this.f();
                    try
                    {
                        this.y(index, signature, handler.SignerCertificate, handler.Certificates);
                    }
                    finally
                    {
                        ((talvilin.gW)this).U();
                    }
                }

            if (signature.epn != 0 || signature.I != 0) this.eot = false;
        }

        /// <summary>
        /// Sets eot first so it ends true only if no VerifySignature call clears it. A single
        /// validator fdu is shared by all signatures and registered with eoe. It is unregistered
        /// and released in the finally block, even if a verification fails.
        /// </summary>
        protected void VerifySignatures()
        {
            this.eot = true;
            this.fdu = new SBCertValidator.TElX509CertificateValidator();
            try
            {
                this.eoe.j(this.fdu);
                int count = this.message.SignatureHandlerCount - 1;
                int index = 0;
                if (index <= count)
                {
                    count++;
                    do
                    {
                        this.VerifySignature(index);
                        index++;
                    }
                    while (index != count);
                }
            }
            finally
            {
                this.epf = this.epe;
                this.eoe.P(this.fdu);
                object validator = this.fdu;
                talvilin.Ol.f(ref validator);
                this.fdu = (SBCertValidator.TElX509CertificateValidator)validator;
                this.LF();
            }
        }

        /// <summary>
        /// Makes the signature list of this class an Iua.
        /// </summary>
        protected override talvilin.gg ak()
        {
            return new talvilin.Iua();
        }
        public talvilin.Iua V()
        {
            return (talvilin.Iua)(object)this.epd;
        }
        protected override string Dk(string name)
        {
            return base.Dk(name);
        }
        protected override void I(string name, string value)
        {
            base.I(name, value);
        }
        /// <summary>
        /// After the base work, also empties the message and forgets the current handler.
        /// </summary>
        protected override void aO()
        {
            base.aO();
            this.ResetMessage();
        }
        /// <summary>
        /// The message is created without an owner component, so av must release it.
        /// </summary>
        public Iub(object owner, object parent) : base(owner, parent)
        {
            this.message = new SBXMLSOAP.TElXMLSOAPMessage((SBBaseClasses.TSBComponentBase)null);
            this.ResetMessage();
            SBXMLSOAPSecurity.__Global.Initialize();
        }

        /// <summary>
        /// Releases the message before the base cleanup, and clears currentHandler so nothing
        /// refers to the released handlers.
        /// </summary>
        public override void av()
        {
            object disposable = this.message;
            talvilin.Ol.f(ref disposable);
            this.message = (SBXMLSOAP.TElXMLSOAPMessage)disposable;
            this.currentHandler = null;
            base.av();
        }

        /// <summary>
        /// Verifies one signature again by id. OpenMessage may already verify all of them at depth
        /// 0 when eou is set. An unknown id calls gs.A instead of verifying. The message is closed
        /// without saving.
        /// </summary>
        [Ov("Revalidate")]
        public void C(string signatureId)
        {
            this.emc = talvilin.Ol.V();
            try
            {
                this.OpenMessage();
                try
                {
                    int index = this.epb.q(talvilin.gs.j(signatureId));
                    if (index < 0) talvilin.gs.A();
                    this.VerifySignature(index);
                }
                finally
                {
                    this.epf = this.epe;
                    this.CloseMessage(false);
                }
            }
            catch (Os)

            {
                throw;
            }
            catch (System.Exception error)

            {
                talvilin.yW.i(error, "Operation failed");
            }
        }

        /// <summary>
        /// Opens the message, returns the outer XML of the element Ibh.s finds for xpath, and
        /// closes without saving. A path that finds nothing calls Ol.C with the invalid-value
        /// message.
        /// </summary>
        [Ov("GetOuterXML")]
        public string A(string xpath)
        {
            this.emc = talvilin.Ol.V();
            SBXMLCore.TElXMLDOMElement element;
            string result = default;
            try
            {
                this.OpenMessage();
                try
                {
                    element = talvilin.Ibh.s(this.fep, xpath, this.feu);
                    if (!talvilin.yW.Oi(element)) talvilin.Ol.C(1048580, "Invalid value");
                    result = SBXMLUtils.__Global.XMLStringToString(element.OuterXML);
                }
                finally
                {
                    this.CloseMessage(false);
                }
            }
            catch (Os)

            {
                throw;
            }
            catch (System.Exception error)

            {
                talvilin.yW.i(error, "Operation failed");
            }

            return result;
        }

        /// <summary>
        /// Same flow as GetOuterXML, but returns the element's inner XML.
        /// </summary>
        [Ov("GetInnerXML")]
        public string U(string xpath)
        {
            this.emc = talvilin.Ol.V();
            SBXMLCore.TElXMLDOMElement element;
            string result = default;
            try
            {
                this.OpenMessage();
                try
                {
                    element = talvilin.Ibh.s(this.fep, xpath, this.feu);
                    if (!talvilin.yW.Oi(element)) talvilin.Ol.C(1048580, "Invalid value");
                    result = SBXMLUtils.__Global.XMLStringToString(element.InnerXML);
                }
                finally
                {
                    this.CloseMessage(false);
                }
            }
            catch (Os)

            {
                throw;
            }
            catch (System.Exception error)

            {
                talvilin.yW.i(error, "Operation failed");
            }

            return result;
        }

        /// <summary>
        /// Replaces an element's inner XML and saves on the closing call, since modified is set
        /// only after the change succeeds. Inside an outer open (feq above 1), the signature
        /// records are rebuilt at once; at depth 1 the next open reloads them anyway.
        /// </summary>
        [Ov("SetInnerXML")]
        public void g(string xpath, string value)
        {
            this.emc = talvilin.Ol.V();
            try
            {
                bool modified = false;
                this.OpenMessage();
                try
                {
                    SBXMLCore.TElXMLDOMElement element = talvilin.Ibh.s(this.fep, xpath, this.feu);
                    if (!talvilin.yW.Oi(element)) talvilin.Ol.C(1048580, "Invalid value");
                    element.InnerXML = SBXMLUtils.__Global.StringToXMLString(value);
                    if (this.feq > 1) this.LoadSignatures();
                    modified = true;
                }
                finally
                {
                    this.CloseMessage(modified);
                }
            }
            catch (Os)

            {
                throw;
            }
            catch (System.Exception error)

            {
                talvilin.yW.i(error, "Operation failed");
            }
        }

        /// <summary>
        /// Same flow as GetOuterXML, but returns the element's text content.
        /// </summary>
        [Ov("GetTextContent")]
        public string K(string xpath)
        {
            this.emc = talvilin.Ol.V();
            SBXMLCore.TElXMLDOMElement element;
            string result = default;
            try
            {
                this.OpenMessage();
                try
                {
                    element = talvilin.Ibh.s(this.fep, xpath, this.feu);
                    if (!talvilin.yW.Oi(element)) talvilin.Ol.C(1048580, "Invalid value");
                    result = SBXMLUtils.__Global.XMLStringToString(element.TextContent);
                }
                finally
                {
                    this.CloseMessage(false);
                }
            }
            catch (Os)

            {
                throw;
            }
            catch (System.Exception error)

            {
                talvilin.yW.i(error, "Operation failed");
            }

            return result;
        }

        /// <summary>
        /// Text-content counterpart of SetInnerXML, with the same rule for rebuilding signature
        /// records and for saving.
        /// </summary>
        [Ov("SetTextContent")]
        public void C(string xpath, string value)
        {
            this.emc = talvilin.Ol.V();
            try
            {
                bool modified = false;
                this.OpenMessage();
                try
                {
                    SBXMLCore.TElXMLDOMElement element = talvilin.Ibh.s(this.fep, xpath, this.feu);
                    if (!talvilin.yW.Oi(element)) talvilin.Ol.C(1048580, "Invalid value");
                    element.TextContent = SBXMLUtils.__Global.StringToXMLString(value);
                    if (this.feq > 1) this.LoadSignatures();
                    modified = true;
                }
                finally
                {
                    this.CloseMessage(modified);
                }
            }
            catch (Os)

            {
                throw;
            }
            catch (System.Exception error)

            {
                talvilin.yW.i(error, "Operation failed");
            }
        }

        [System.Runtime.CompilerServices.SpecialName] public talvilin.Iua K() { return this.V(); }

        /// <summary>
        /// Hands out the single shared hi instance created in its static constructor.
        /// </summary>
        public override talvilin.Of.BM am()
        {
            return talvilin.Iub.hi.f;
        }

        /// <summary>
        /// Describes Iub to the base type IIZ: az reports the type, and y builds a new Iub for the
        /// given owner and parent.
        /// </summary>
        public class hi : talvilin.IIZ.pu
        {
            internal static readonly talvilin.Iub.hi f = default;
            public hi() { }
            public override System.Type az()
            {
                return typeof(talvilin.Iub);
            }
            static hi()
            {
                talvilin.Iub.hi.f = new talvilin.Iub.hi();
            }

            public override object y(object owner, object parent)
            {
                return new talvilin.Iub(owner, parent);
            }

            public override void LN()
            {
                base.LN();
            }

            public override void LD()
            {
                base.LD();
            }
        }
    }
}
