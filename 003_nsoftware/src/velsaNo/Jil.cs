/*
 * Loads an XML document from a file, a stream or a byte buffer, builds one XML-DSig verifier per
 * signature element, resolves each verifier's references, and checks signatures, references and,
 * optionally, XAdES data and certificate chains. Verifiers sit in fss and signature records in eqa
 * at the same index, because q appends to both in the same order; every index-based lookup depends
 * on that. Public operations open a session with M, which loads the document, reads the signatures
 * and may verify them all with Y, and close it with L(bool), which saves only when the outermost
 * session ends. Detached data is read into the p document or the fsv bytes by b, j and U. Results
 * are reported through the owner's events.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.CompilerServices;
using aN;
namespace velsaNo
{
    /// <summary>
    /// Signature-verifying component. It adds to the base class the detached-data settings, the
    /// verifier list and the data document. Most of the state it reads (eme, emf, eqa, enq, eps and
    /// others) is inherited, and the code here only reads and writes it.
    /// </summary>
    public class Jil: Gb
    {
        /// <summary>
        /// Descriptor whose shared instance f is what xT returns. xH reports Jil as the component
        /// type, p builds a new Jil for a given owner and context, and xd and xS only forward to
        /// the base.
        /// </summary>
        public new class Hc : eo
        {
            /// <summary>
            /// Single shared descriptor. EQ and S call its xA and L methods to read and write the
            /// named settings.
            /// </summary>
            internal static readonly Jil.Hc f = new Jil.Hc();
            public Hc()
            {
            }
            [SpecialName]
            public override Type xH()
            {
                return typeof(Jil);
            }
            public override object p(object owner, object context)
            {
                Jil component = new Jil(owner, context);
                return component;
            }
            public override void xd()
            {
                base.xd();
            }
            public override void xS()
            {
                base.xS();
            }
        }
        /// <summary>
        /// Name of the ID attribute. It is read and written through the "IDAttributeName" setting
        /// and is the first name tried when an element is looked up by ID.
        /// </summary>
        protected string fsq;
        /// <summary>
        /// Namespace URI for fsq. It is set through "IDAttributeNamespaceURI" and is passed with
        /// fsq to every ID lookup and to JiH.c.
        /// </summary>
        protected string fsr;
        /// <summary>
        /// One TElXMLVerifier per signature element, in the order q saw them. Position i matches
        /// signature i in eqa, and c empties the list before any reload.
        /// </summary>
        protected ArrayList fss;
        /// <summary>
        /// Detached data document. b either loads it from the data source (XML data type) or
        /// replaces it with a new empty document. References are then looked up by ID under its
        /// root element.
        /// </summary>
        protected SBXMLCore.TElXMLDOMDocument p;
        /// <summary>
        /// Detached data file name. b and j reject it when a data stream is also set.
        /// </summary>
        protected string fst;
        /// <summary>
        /// Caller-supplied data stream. j and U read from it but never pass it to aT.j, so the
        /// caller keeps ownership.
        /// </summary>
        protected Stream fsu;
        /// <summary>
        /// Detached data bytes. Setting a file or stream refills it through U, and b resets it
        /// after use when the data came from a file or stream.
        /// </summary>
        protected byte[] fsv;
        /// <summary>
        /// Data type string, "XML" by default. v, kI and U compare it case-insensitively against
        /// "xml", "data" and "base64".
        /// </summary>
        protected string k;
        /// <summary>
        /// Prefix that marks a reference URI as detached. b strips it before the ID lookup, and an
        /// empty value lets any unresolved URI count as detached.
        /// </summary>
        protected string fsw;
        /// <summary>
        /// Value of the "InsertBeforeXMLElement" setting. The code shown only stores it and returns
        /// it.
        /// </summary>
        protected string r;
        /// <summary>
        /// Returns the component to its defaults. The old data document goes through aT.j and is
        /// replaced by a new empty one, verifiers are dropped through c, and all string settings
        /// are emptied except the data type, which goes back to "XML". fss must already exist,
        /// because c iterates it.
        /// </summary>
        private void ResetState()
        {
            object document = this.p;
            aT.j(ref document);
            this.p = (SBXMLCore.TElXMLDOMDocument)document;
            this.p = new SBXMLCore.TElXMLDOMDocument();
            this.fsu = null;
            this.c();
            this.fsq = "";
            this.fsr = "";
            this.fsw = "";
            this.r = "";
            this.fst = "";
            this.fsv = aT.P();
            this.k = "XML";
        }
        /// <summary>
        /// Handler for a verifier's OnResolveReference event, attached in kE. It finds which
        /// signature and which reference the request is about, raises ResolveReference through El,
        /// and then copies the matching eml entry onto the reference. The kind code C picks the
        /// source: 0 takes bytes when sy() is empty and an XPath element otherwise, 1 takes only an
        /// XPath element, and 2 takes only bytes.
        /// </summary>
        protected void L(object sender, string uri, SBXMLSec.TElXMLReference reference)
        {
            SBXMLSec.TElXMLReferenceList references;
            string signatureId;
            // A signer sender leaves signatureId empty. Both the element-not-found report and the
            // ID-attribute step below depend on aT.a(signatureId), so they apply to the signer
            // case and not to a verifier whose signature ID was found.
            if (sender is SBXMLSig.TElXMLSigner)
            {
                references = (sender as SBXMLSig.TElXMLSigner).References;
                signatureId = "";
            }
            else
            {
                references = ((SBXMLSig.TElXMLVerifier)sender).References;
                signatureId = "";
                // Searches fss by reference identity for the sending verifier, and takes the ID of
                // the eqa signature at the same index. For example, if fss is [v0, v1] and the
                // sender is v1, index 1 gives eqa.a(1).lN(). An unknown sender keeps the empty ID.
                int lastVerifier = this.fss.Count - 1;
                int verifierIndex = 0;
                if (verifierIndex <= lastVerifier)
                {
                    lastVerifier++;
                    do
                    {
                        if (this.fss[verifierIndex] == sender)
                        {
                            signatureId = this.eqa.a(verifierIndex).lN();
                            break;
                        }
                        verifierIndex++;
                    }
                    while (verifierIndex != lastVerifier);
                }
            }
            // The same kO/EV pair, keyed by the current signature ID, comes before each event
            // raised in f as well.
            this.kO();
            this.EV(signatureId, 131072);
            // Finds the position of the requested reference in the sender's list by identity. It
            // stays -1 if the reference is not there, and the guard below then returns without
            // raising any event.
            int referenceIndex = -1;
            int lastReference = references.Count - 1;
            int currentIndex = 0;
            if (currentIndex <= lastReference)
            {
                lastReference++;
                do
                {
                    if ((object)references[currentIndex] == (object)reference)
                    {
                        referenceIndex = currentIndex;
                        break;
                    }
                    currentIndex++;
                }
                while (currentIndex != lastReference);
            }
            // eml entries are matched to references by position, so a reference past the end of
            // eml gets no ResolveReference event and is left alone.
            if (referenceIndex < 0 || referenceIndex >= this.eml.Count)
                return;
            this.El(referenceIndex, uri);
            // eml.Count is read again after El returns, so L(referenceIndex) is only called with
            // an index below the count as it is at that moment.
            if (referenceIndex >= this.eml.Count)
                return;
            JiU referenceInfo = this.eml.L(referenceIndex);
            SBXMLCore.TElXMLDOMElement element;
            if ((referenceInfo.C == 0))
            {
                // With an empty XPath, the bytes from sr() win when there is at least one byte.
                // Otherwise EmptyURIData is copied only when it is true, so a false flag never
                // overwrites the reference's value.
                if (aT.a(referenceInfo.sy()))
                {
                    byte[] data = referenceInfo.sr();
                    int dataLength;
                    if (data != null)
                        dataLength = data.Length;
                    else
                        dataLength = 0;
                    if ((dataLength > 0))
                        reference.URIData = SBBufferUtils.__Global.CloneArray(referenceInfo.sr());
                    else
                        if (((bool)referenceInfo.aa_.EmptyURIData))
                        reference.EmptyURIData = (bool)referenceInfo.aa_.EmptyURIData;
                }
                else
                {
                    // JiH.w looks up the element in eme by the entry's sy() text using emk. If the
                    // element has no ID attribute per fsq/fsr, JiH.c writes the entry's sW() value
                    // onto it.
                    element = JiH.w(this.eme, referenceInfo.sy(), this.emk);
                    if (((aT.a(signatureId)) && (!zq.ka(element))))
                        aT.Ed(39845896 /*0x2600008*/, "XML element not found: " + referenceInfo.sy());
                    reference.URINode = element;
                    if ((((aT.a(signatureId)) && (!aT.a(referenceInfo.sW()))) && (aT.a(JiH.a(element, this.fsq, this.fsr)))))
                        JiH.c(element, referenceInfo.sW(), this.fsq, this.fsr);
                }
            }
            else
                if ((referenceInfo.C == 1))
            {
                // Kind 1 resolves only through an element. An empty sy() leaves the reference
                // untouched instead of falling back to data bytes.
                if (!aT.a(referenceInfo.sy()))
                {
                    element = JiH.w(this.eme, referenceInfo.sy(), this.emk);
                    if (((aT.a(signatureId)) && (!zq.ka(element))))
                        aT.Ed(39845896 /*0x2600008*/, "XML element not found: " + referenceInfo.sy());
                    reference.URINode = element;
                    if ((((aT.a(signatureId)) && (!aT.a(referenceInfo.sW()))) && (aT.a(JiH.a(element, this.fsq, this.fsr)))))
                        JiH.c(element, referenceInfo.sW(), this.fsq, this.fsr);
                }
            }
            else
                    if (((referenceInfo.C == 2)))
            {
                // Kind 2 resolves only from bytes, with the same length test and EmptyURIData rule
                // as kind 0. A null sr() counts as length 0.
                byte[] data = referenceInfo.sr();
                int dataLength;
                if (data != null)
                    dataLength = data.Length;
                else
                    dataLength = 0;
                if ((dataLength > 0))
                    reference.URIData = SBBufferUtils.__Global.CloneArray(referenceInfo.sr());
                else
                    if (((bool)referenceInfo.aa_.EmptyURIData))
                    reference.EmptyURIData = (bool)referenceInfo.aa_.EmptyURIData;
            }
        }
        /// <summary>
        /// Raises DocumentLoaded through emr, which is cast to JiY, and does nothing when emr is
        /// null. The one-element array lets a handler set cancel[0].
        /// </summary>
        protected virtual void ku(bool[] cancel)
        {
            if (!((this.emr == null)))
                ((JiY)this.emr).FireDocumentLoaded(cancel);
        }
        /// <summary>
        /// Raises ResolveReference with the reference position and URI. It is skipped when emr is
        /// null, so L then goes straight to the eml lookup.
        /// </summary>
        protected virtual void El(int index, string uri)
        {
            if (!((this.emr == null)))
                ((JiY)this.emr).FireResolveReference(index, uri);
        }
        /// <summary>
        /// Raises ReferenceValidated for one reference. f passes -1 as the index when the reference
        /// has no matching ekz entry.
        /// </summary>
        protected virtual void g(int index, string id, string uri, string refType, bool digestValid)
        {
            if (!((this.emr == null)))
                ((JiY)this.emr).FireReferenceValidated(index, id, uri, refType, digestValid);
        }
        /// <summary>
        /// The flag travels to the handler in a one-element array made by aT.qg and is read back
        /// with aT.qm. If it comes back true, the call with code 0x100006 and "Cancelled by the
        /// user" runs, after the document is loaded but before any verification.
        /// </summary>
        protected void a()
        {
            this.Ey("DocumentLoaded", "");
            bool cancelled = false;
            bool[] cancelFlag = aT.qg(cancelled);
            this.ku(cancelFlag);
            cancelled = aT.qm(cancelFlag);
            if (cancelled)
                aT.Ed(1048582 /*0x100006*/, "Cancelled by the user");
        }
        /// <summary>
        /// Checks the input settings and loads eme. It is only valid at nesting depth 0. A file
        /// name, a stream emu or non-empty bytes emv must be given, and the file and the stream may
        /// not both be set. A file name takes priority over bytes, and emu takes priority over emv.
        /// The output settings are checked here too, so a conflict shows up before anything is
        /// loaded.
        /// </summary>
        protected void X()
        {
            if (((this.emf > 0)))
                aT.Ed(1048579 /*0x100003*/, "Invalid component state");
            if (aT.a(this.emt) && this.emu == null && (this.emv == null || this.emv.Length == 0))
                aT.Ed(1048578 /*0x100002*/, "Neither input filename nor an input stream have been provided");
            if (!aT.a(this.emt) && this.emu != null)
                aT.Ed(1048578 /*0x100002*/, "Either input filename or input stream should be specified, but not both");
            if ((((!(aT.a(this.emt))) && ((!(File.Exists(this.emt)))))))
                aT.Ed(39845889 /*0x2600001*/, "The input file does not exist");
            if (!aT.a(this.emw) && this.emx != null)
                aT.Ed(1048578 /*0x100002*/, "Either output filename or output stream should be specified, but not both");
            try
            {
                this.U(0, this.ems + ".BeforeOpenDocument.XMLDocument", (object)this.eme);
                if (!(aT.a(this.emt)))
                    this.eme.LoadFromFile(this.emt, this.emg, this.emi);
                else
                {
                    // A stream built from emv through zq.a goes to aT.j in the finally block. The
                    // caller's emu is compared by identity and left to the caller.
                    Stream input;
                    if ((this.emu == null))
                        input = zq.a(this.emv);
                    else
                        input = this.emu;
                    try
                    {
                        this.eme.LoadFromStream(input, this.emg, this.emi);
                    }
                    finally
                    {
                        if ((!((object)input == (object)this.emu)))
                        {
                            object stream = input;
                            aT.j(ref stream);
                            input = (Stream)stream;
                        }
                    }
                }
                // Hooks run through U with the component name prefix, named BeforeOpenDocument and
                // AfterLoadDocument, around the load. JiH.Ft runs on the loaded document only when
                // emj is true.
                this.U(0, this.ems + ".AfterLoadDocument.XMLDocument", (object)this.eme);
                if (((bool)this.emj))
                    JiH.Ft(this.eme);
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception error)
            {
                zq.Ep(error, "Failed to load the file");
            }
        }
        /// <summary>
        /// Writes eme to the output file or stream. With neither set, it writes to a new
        /// MemoryStream whose contents zq.j copies into emy. That temporary stream goes to aT.j
        /// afterwards, while the caller's emx is left open.
        /// </summary>
        protected void w()
        {
            if (((this.emf > 0)))
                aT.Ed(1048579 /*0x100003*/, "Invalid component state");
            if (!aT.a(this.emw) && this.emx != null)
                aT.Ed(1048578 /*0x100002*/, "Either output filename or output stream should be specified, but not both");
            try
            {
                // The BOM setting is copied onto the document before the BeforeSaveDocument hook
                // runs, so the hook sees the value that will be used.
                this.eme.WriteBOM = this.emh;
                this.U(0, this.ems + ".BeforeSaveDocument.XMLDocument", (object)this.eme);
                if (!(aT.a(this.emw)))
                    this.eme.SaveToFile(this.emw, 0 /*0x0*/, this.emg);
                else
                {
                    Stream output;
                    if ((this.emx == null))
                        output = new System.IO.MemoryStream();
                    else
                        output = this.emx;
                    try
                    {
                        this.eme.SaveToStream(output, 0 /*0x0*/, this.emg);
                        if ((this.emx == null))
                            this.emy = zq.j(output);
                    }
                    finally
                    {
                        if ((!((object)output == (object)this.emx)))
                        {
                            object stream = output;
                            aT.j(ref stream);
                            output = (Stream)stream;
                        }
                    }
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception error)
            {
                zq.Ep(error, "Failed to save the file");
            }
        }
        /// <summary>
        /// Opens a session. Only the outermost call (emf == 0) loads the document, reads its
        /// signatures, raises DocumentLoaded and, when ept is set and at least one signature
        /// exists, verifies them all. Any failure in these steps happens before emf is incremented,
        /// so the depth is not raised.
        /// </summary>
        protected void M()
        {
            if (this.emf == 0)
            {
                this.X();
                try
                {
                    this.P();
                    this.a();
                    if (this.ept && this.fss.Count > 0)
                        this.Y(false);
                }
                catch (aY)
                {
                    throw;
                }
                catch (Exception error)
                {
                    zq.Ep(error, "Failed to load the file");
                }
            }
            // Each successful M must be paired with one L(bool). For example, after M, M, L(true),
            // L(true), emf goes 1, 2, 1, 0, and only the last call saves.
            this.emf++;
        }
        /// <summary>
        /// Closes a session. Saving happens only when the depth returns to 0 and save is true. An
        /// unmatched call that would drive emf negative is clamped back to 0.
        /// </summary>
        protected void L(bool save)
        {
            this.emf--;
            if ((((this.emf == 0) && (save))))
                this.w();
            if ((this.emf < 0))
                this.emf = 0;
        }
        /// <summary>
        /// Attaches L as the resolve handler for every verifier that q creates. It is virtual, so a
        /// subclass can attach more handlers to the same verifier.
        /// </summary>
        protected virtual void kE(SBXMLSig.TElXMLVerifier verifier)
        {
            verifier.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(this.L);
        }
        /// <summary>
        /// Empties fss. For each verifier, its XAdESProcessor is detached first and both objects go
        /// separately to aT.j. Each slot is nulled before Clear.
        /// </summary>
        protected void c()
        {
            int lastVerifier = this.fss.Count - 1;
            int verifierIndex = 0;
            if (verifierIndex <= lastVerifier)
            {
                lastVerifier++;
                do
                {
                    // The as-cast assumes every element is a TElXMLVerifier. Only q adds to fss,
                    // and it adds only verifiers.
                    SBXMLSig.TElXMLVerifier verifier = this.fss[verifierIndex] as SBXMLSig.TElXMLVerifier;
                    SBXMLAdESIntf.TElXAdESProcessor processor = verifier.XAdESProcessor;
                    verifier.XAdESProcessor = null;
                    this.fss[verifierIndex] = null;
                    object item = processor;
                    aT.j(ref item);
                    processor = (SBXMLAdESIntf.TElXAdESProcessor)item;
                    item = verifier;
                    aT.j(ref item);
                    verifier = (SBXMLSig.TElXMLVerifier)item;
                    verifierIndex++;
                }
                while (verifierIndex != lastVerifier);
            }
            this.fss.Clear();
        }
        /// <summary>
        /// Registers one signature element. The verifier is appended to fss before its signature
        /// record goes to eqa, so both get the same index. A load failure goes to zq.Ep instead of
        /// leaving a half-built entry that the caller is unaware of.
        /// </summary>
        protected void q(SBXMLCore.TElXMLDOMElement signatureElement)
        {
            SBXMLSig.TElXMLVerifier verifier = new SBXMLSig.TElXMLVerifier((System.ComponentModel.Component)null);
            int verifierIndex = this.fss.Add(verifier);
            try
            {
                this.kE(verifier);
                verifier.Load(signatureElement);
            }
            catch (Exception error)
            {
                zq.Ep(error, "Failed to load signature data");
            }
            // The parent ID is computed before the record is added to eqa, so
            // FindParentSignatureId searches only verifiers whose signatures were registered
            // earlier.
            Jic signature = new Jiq();
            signature.P(this.FindParentSignatureId(signatureElement));
            ((oJ)signature).K = this;
            this.eqa.h(signature);
            signature.j(JiH.e(signatureElement, this.emk));
            if ((zq.ka(verifier)))
            {
                this.a(verifier, (Gi)signature);
                this.U(signature, verifier.References);
                signature.fsp = verifier.Signature.Objects;
                signature.k = verifier.SignatureCompliance;
                signature.U = 0;
                // Bit 2 of SignatureType is tested first. For example, SignatureType 3 gives U =
                // 2, 1 gives 1, and 0 gives 4.
                if (((2 & verifier.SignatureType) > 0))
                    signature.U = 2;
                else
                    if (((1 & verifier.SignatureType) > 0))
                    signature.U = 1;
                else
                    signature.U = 4;
            }
            // XAdES data is processed only when the verifier loaded a XAdES processor. The calls
            // then take the xades verifier, the signature record and this verifier's index, in
            // this order.
            SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
            if ((zq.ka(xadesVerifier)))
            {
                this.h(xadesVerifier);
                this.U(xadesVerifier, (Gi)signature);
                this.M(xadesVerifier, signature);
                this.c(verifierIndex, xadesVerifier);
                this.j(xadesVerifier, signature);
            }
        }
        /// <summary>
        /// Rebuilds all signature state from eme. It clears the collections, resets eqe to eqd and
        /// drops the old verifiers, then calls q for each element node that JiH.P returns, in
        /// node-set order. Nodes that are not elements are skipped. eps ends false, so a later Y
        /// must run again.
        /// </summary>
        protected void P()
        {
            this.kO();
            this.enq.Clear();
            this.ent.Clear();
            this.enw.Clear();
            this.eqa.Clear();
            this.eqe = this.eqd;
            this.eqf.Clear();
            this.c();
            SBXMLCore.TElXMLNodeSet signatureNodes = JiH.P(this.eme);
            try
            {
                if ((zq.ka(signatureNodes)))
                {
                    int lastNode = signatureNodes.Count - 1;
                    int nodeIndex = 0;
                    if (nodeIndex <= lastNode)
                    {
                        lastNode++;
                        do
                        {
                            SBXMLCore.TElXMLDOMNode node = signatureNodes[nodeIndex];
                            if (node is SBXMLCore.TElXMLDOMElement)
                                this.q(node as SBXMLCore.TElXMLDOMElement);
                            nodeIndex++;
                        }
                        while (nodeIndex != lastNode);
                    }
                }
            }
            finally
            {
                // The node set goes to aT.j in the finally block, even when q fails partway.
                object nodeSet = signatureNodes;
                aT.j(ref nodeSet);
                signatureNodes = (SBXMLCore.TElXMLNodeSet)nodeSet;
            }
            this.eps = false;
            this.Ey("SignaturesLoaded", "");
        }
        /// <summary>
        /// Refreshes the XAdES information of one already-loaded signature. It reapplies the XAdES
        /// data to the record and removes every eqf entry whose Jk() equals the signature's ID,
        /// then reruns the index-based XAdES steps. An index outside fss reaches the "Index out of
        /// bounds" call.
        /// </summary>
        protected void I(int index)
        {
            if ((((index < 0) || (index >= this.fss.Count))))
                aT.R("Index out of bounds");
            SBXMLSig.TElXMLVerifier verifier = this.fss[index] as SBXMLSig.TElXMLVerifier;
            SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
            if ((zq.ka(xadesVerifier)))
            {
                Jic signature = (this.kw()).kr(index);
                this.U(xadesVerifier, (Gi)signature);
                this.M(xadesVerifier, signature);
                string signatureId = signature.lN();
                // Walks eqf from the end down to 0 so RemoveAt never shifts an entry that is still
                // to be checked. For example, with Count 3 the loop visits 2, 1, 0 and stops when
                // the index reaches -1.
                int lowerBound = 0;
                int itemIndex = this.eqf.Count - 1;
                if (itemIndex >= lowerBound)
                {
                    lowerBound--;
                    do
                    {
                        if (SBStrUtils.__Global.StringEquals(this.eqf.U(itemIndex).Jk(), signatureId))
                            this.eqf.RemoveAt(itemIndex);
                        itemIndex--;
                    }
                    while (itemIndex != lowerBound);
                }
                this.c(index, xadesVerifier);
                this.j(xadesVerifier, signature);
            }
        }
        /// <summary>
        /// Resolves every reference of one verifier before validation. The first pass fills
        /// detached references from the data source. The second resolves any reference that is
        /// still unresolved against eme, by empty URI or by ID. Detached mode starts when
        /// useDetachedData is true or when any of the data file, data stream or data bytes is set.
        /// </summary>
        protected void b(SBXMLSig.TElXMLVerifier verifier, bool useDetachedData)
        {
            bool loadDetachedData;
            if (useDetachedData || !aT.a(this.fst) || this.fsu != null)
                loadDetachedData = true;
            else
            {
                byte[] data = this.fsv;
                int dataLength;
                if (data != null)
                    dataLength = data.Length;
                else
                    dataLength = 0;
                loadDetachedData = dataLength > 0;
            }
            if (loadDetachedData)
            {
                // Forcing the flag true here makes the second pass skip the detached-prefix URIs
                // and makes the final fsv reset apply.
                useDetachedData = true;
                if (aT.a(this.fst) && this.fsu == null && (this.fsv == null || this.fsv.Length == 0))
                    aT.Ed(1048578 /*0x100002*/, "Neither data filename nor a data stream have been provided");
                if (!aT.a(this.fst) && this.fsu != null)
                    aT.Ed(1048578 /*0x100002*/, "Either data filename or data stream should be specified, but not both");
                if ((((!(aT.a(this.fst))) && ((!(File.Exists(this.fst)))))))
                    aT.Ed(39845890 /*0x2600002*/, "Data file does not exist");
                // With the XML data type, j parses the source into p. For the "Data" and "Base64"
                // types, p becomes an empty document and U reads raw bytes, but only when a file
                // or stream is set, so caller-set bytes are kept.
                if ((this.v()))
                    this.j();
                else
                {
                    object document = this.p;
                    aT.j(ref document);
                    this.p = (SBXMLCore.TElXMLDOMDocument)document;
                    this.p = new SBXMLCore.TElXMLDOMDocument();
                    if (((aT.a(this.fst)) ? zq.ka(this.fsu) : true))
                        this.U();
                }
                int lastDataReference = verifier.References.Count - 1;
                int dataReferenceIndex = 0;
                if (dataReferenceIndex <= lastDataReference)
                {
                    lastDataReference++;
                    do
                    {
                        SBXMLSec.TElXMLReference dataReference = verifier.References[dataReferenceIndex];
                        // A reference the verifier already resolved is still treated as detached
                        // when the signature element sits directly under the document node, fsw is
                        // empty and the URI is empty. The empty URI then means the detached data
                        // rather than the enclosing document.
                        bool resolvedInDocument = dataReference.IsURIResolved() && !(verifier.Signature.XMLElement.ParentNode is SBXMLCore.TElXMLDOMDocument && aT.a(this.fsw) && aT.a(dataReference.URI));
                        if (!resolvedInDocument)
                        {
                            // With an empty fsw, every unresolved reference is offered to the
                            // detached source. Otherwise only URIs that start with fsw are
                            // offered.
                            if (aT.a(this.fsw) || SBStrUtils.__Global.StringStartsWith(dataReference.URI, this.fsw))
                            {
                                string localURI;
                                if (!aT.a(this.fsw))
                                {
                                    // Strips the prefix by length. For example, URI "file:#obj1"
                                    // (10 characters) with prefix "file:" (5) gives a substring
                                    // starting at 5 of length 5, which is "#obj1".
                                    int uriLength = dataReference.URI == null ? 0 : dataReference.URI.Length;
                                    int prefixLength = this.fsw == null ? 0 : this.fsw.Length;
                                    localURI = SBStrUtils.__Global.StringSubstring(dataReference.URI, prefixLength, uriLength - prefixLength);
                                }
                                else
                                    localURI = dataReference.URI;
                                // An empty local URI points at the whole detached data: p's root
                                // element when p has one, otherwise a copy of the fsv bytes.
                                if ((SBStrUtils.__Global.StringIsEmpty(localURI)))
                                {
                                    if ((zq.ka(this.p.DocumentElement)))
                                        dataReference.URINode = this.p.DocumentElement;
                                    else
                                        dataReference.URIData = SBBufferUtils.__Global.CloneArray(this.fsv);
                                }
                                else
                                {
                                    string dataId;
                                    if ((SBXMLUtils.__Global.ExtractIdFromLocalURI(localURI, out dataId)))
                                    {
                                        // ID lookup order is the configured fsq/fsr name first,
                                        // then the default ID names, then any namespace ("*").
                                        // Each later attempt runs only when zq.ka rejects the
                                        // previous result.
                                        dataReference.URINode = SBXMLUtils.__Global.FindElementById(this.p.DocumentElement, dataId, this.fsq, this.fsr);
                                        if ((!(zq.ka(dataReference.URINode))))
                                        {
                                            dataReference.URINode = SBXMLUtils.__Global.FindElementById(this.p.DocumentElement, dataId);
                                            if ((!(zq.ka(dataReference.URINode))))
                                                dataReference.URINode = SBXMLUtils.__Global.FindElementById(this.p.DocumentElement, dataId, "*");
                                        }
                                    }
                                }
                            }
                        }
                        dataReferenceIndex++;
                    }
                    while (dataReferenceIndex != lastDataReference);
                }
            }
            // Second pass over the same list, against the signed document eme, for references that
            // are still unresolved. In detached mode, a URI that starts with a non-empty fsw is
            // left alone, so it is not wrongly looked up in eme.
            int lastReference = verifier.References.Count - 1;
            int referenceIndex = 0;
            if (referenceIndex <= lastReference)
            {
                lastReference++;
                do
                {
                    SBXMLSec.TElXMLReference reference = verifier.References[referenceIndex];
                    if ((!(reference.IsURIResolved())))
                    {
                        if (!(useDetachedData && !aT.a(this.fsw) && SBStrUtils.__Global.StringStartsWith(reference.URI, this.fsw)))
                        {
                            string uri = reference.URI;
                            // An empty URI refers to the signed document itself, so its root
                            // element is used.
                            if ((SBStrUtils.__Global.StringIsEmpty(uri)))
                                reference.URINode = this.eme.DocumentElement;
                            else
                            {
                                string id;
                                if ((SBXMLUtils.__Global.ExtractIdFromLocalURI(uri, out id)))
                                {
                                    reference.URINode = SBXMLUtils.__Global.FindElementById(this.eme.DocumentElement, id, this.fsq, this.fsr);
                                    if ((!(zq.ka(reference.URINode))))
                                    {
                                        reference.URINode = SBXMLUtils.__Global.FindElementById(this.eme.DocumentElement, id);
                                        if ((!(zq.ka(reference.URINode))))
                                            reference.URINode = SBXMLUtils.__Global.FindElementById(this.eme.DocumentElement, id, "*");
                                    }
                                }
                            }
                        }
                    }
                    referenceIndex++;
                }
                while (referenceIndex != lastReference);
            }
            // After detached processing, fsv is reset whenever the data came from a file or a
            // stream. Bytes that U read do not persist between verifications, while bytes the
            // caller supplied directly are kept.
            if (useDetachedData && (aT.a(this.fst) ? zq.ka(this.fsu) : true))
                this.fsv = aT.P();
        }
        /// <summary>
        /// Verifies the signature at index. It finds a certificate, lets the owner skip or adjust
        /// the run through J, resolves references with b, and checks the signature value. The
        /// outcome goes to eqo: 0 valid, 2 invalid, 4 exception, 5 a reference failed, and 1 or 3
        /// skipped. References, XAdES data and the chain are checked only after an eqo of 0. Any
        /// non-zero result clears eps.
        /// </summary>
        protected void f(int index, bool useDetachedData)
        {
            SBXMLSec.TElXMLKeyInfoHMACData hmacKeyData = null;
            SBXMLSig.TElXMLVerifier verifier = this.fss[index] as SBXMLSig.TElXMLVerifier;
            SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
            Jic signature = ((JiT)(object)this.eqa).L(index);
            // eqe points at this signature while it is checked. Y and n put eqd back in their
            // finally blocks.
            this.eqe = signature;
            signature.lC();
            this.kO();
            this.EV(signature.lN(), 131072);
            JJP certificateInfo = null;
            SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
            SBX509.TElX509Certificate certificate = null;
            // The XAdES signer certificate is tried first. If it yields certificate info, the
            // KeyInfo X509Data below is not used, because the next block requires certificateInfo
            // to be missing.
            if (zq.ka(verifier.XAdESProcessor) && (object)verifier.XAdESProcessor is SBXMLAdESIntf.TElXAdESVerifier && verifier.XAdESProcessor.IsEnabled)
            {
                certificate = verifier.XAdESProcessor.GetSignerCertificate();
                if ((zq.ka(certificate)))
                {
                    signature.eqk = this.qg(certificate);
                    certificateInfo = this.enq.Y(signature.eqk);
                }
            }
            // Takes only the first X509Data entry in KeyInfo and ignores any later ones.
            int lastKeyInfo = verifier.Signature.KeyInfo.Count - 1;
            int keyInfoIndex = 0;
            if (keyInfoIndex <= lastKeyInfo)
            {
                lastKeyInfo++;
                do
                {
                    if ((object)verifier.Signature.KeyInfo[keyInfoIndex] is SBXMLSec.TElXMLKeyInfoX509Data)
                    {
                        x509Data = (object)verifier.Signature.KeyInfo[keyInfoIndex] as SBXMLSec.TElXMLKeyInfoX509Data;
                        break;
                    }
                    keyInfoIndex++;
                }
                while (keyInfoIndex != lastKeyInfo);
            }
            if (zq.ka(x509Data) && !zq.ka(certificateInfo))
            {
                // Picks the embedded certificate first, else the first chain in CertStorage when
                // there are chains, else the first stored certificate.
                if ((zq.ka(x509Data.Certificate)))
                    certificate = x509Data.Certificate;
                else
                    if ((((zq.ka(x509Data.CertStorage)) && (x509Data.CertStorage.Count > 0))))
                    if ((x509Data.CertStorage.ChainCount > 0))
                        certificate = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)];
                    else
                        certificate = x509Data.CertStorage[0];
                // A certificate is used directly only when PublicKeyAlgorithm is one of the nine
                // listed codes. Any other certificate, or none, falls to a lookup in enn by the
                // first issuer/serial pair, or by the first SKI when there is no issuer/serial
                // pair.
                if (zq.ka(certificate) && (certificate.PublicKeyAlgorithm == 0 || certificate.PublicKeyAlgorithm == 12 || certificate.PublicKeyAlgorithm == 11 || certificate.PublicKeyAlgorithm == 4 || certificate.PublicKeyAlgorithm == 23 || certificate.PublicKeyAlgorithm == 25 || certificate.PublicKeyAlgorithm == 24 || certificate.PublicKeyAlgorithm == 26 || certificate.PublicKeyAlgorithm == 21))
                {
                    signature.eqk = this.qg(certificate);
                    certificateInfo = this.enq.Y(signature.eqk);
                }
                else
                {
                    SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
                    try
                    {
                        if ((x509Data.IssuerSerialCount > 0))
                        {
                            lookup.Criteria = 1025;
                            lookup.IssuerRDN.Assign(x509Data[0]);
                            lookup.SerialNumber = SBBufferUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
                            lookup.Options = 3;
                            // s() runs before each FindFirst on enn. enf.Y then turns the found
                            // position into certificate info.
                            this.s();
                            int foundIndex = this.enn.FindFirst(lookup);
                            certificateInfo = this.enf.Y(foundIndex);
                        }
                        else
                            if ((x509Data.SKICount > 0))
                        {
                            lookup.Criteria = 128;
                            lookup.SubjectKeyIdentifier = SBBufferUtils.__Global.CloneArray(x509Data.get_SKIs(0));
                            lookup.Options = 3;
                            this.s();
                            int foundIndex = this.enn.FindFirst(lookup);
                            certificateInfo = this.enf.Y(foundIndex);
                        }
                    }
                    finally
                    {
                        object lookupObject = lookup;
                        aT.j(ref lookupObject);
                        lookup = (SBCustomCertStorage.TElCertificateLookup)lookupObject;
                    }
                }
            }
            if ((zq.ka(certificateInfo)))
            {
                signature.g = certificateInfo.sX();
                signature.y = certificateInfo.sL();
                signature.eql = certificateInfo.sj();
                signature.eqm = certificateInfo.sB();
            }
            // Both flags go to J in one-element arrays so the owner's handler can turn them off.
            // Chain validation starts enabled only when a XAdES processor is present.
            bool validateSignature = true;
            bool validateChain = zq.ka(verifier.XAdESProcessor);
            bool[] validateSignatureFlag = aT.qg(validateSignature);
            bool[] validateChainFlag = aT.qg(validateChain);
            // J receives the known certificate details when certificate info was found. Otherwise
            // it gets the issuer DN and serial, or the SKI, from X509Data, with empty arrays where
            // a value is missing.
            if ((zq.ka(certificateInfo)))
                this.J(index, signature.lN(), signature.lV(), signature.lM(), signature.lu(), zq.ka(certificateInfo), validateSignatureFlag, validateChainFlag);
            else
                if ((zq.ka(x509Data)))
            {
                if ((x509Data.IssuerSerialCount > 0))
                    this.J(index, signature.lN(), x509Data[0].SaveToDNString(), x509Data.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), false, validateSignatureFlag, validateChainFlag);
                else
                    if ((x509Data.SKICount > 0))
                    this.J(index, signature.lN(), "", SBUtils.__Global.EmptyArray(), x509Data.get_SKIs(0), false, validateSignatureFlag, validateChainFlag);
                else
                    this.J(index, signature.lN(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, validateSignatureFlag, validateChainFlag);
            }
            else
                this.J(index, signature.lN(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, validateSignatureFlag, validateChainFlag);
            validateSignature = aT.qm(validateSignatureFlag);
            validateChain = aT.qm(validateChainFlag);
            // Skipping validation leaves eqo at 3 when no certificate was identified and at 1 when
            // one was. eps is cleared and nothing else runs, so references are never resolved.
            if ((!(validateSignature)))
            {
                if ((!(zq.ka(certificateInfo))))
                    signature.eqo = 3;
                else
                    signature.eqo = 1;
                this.eps = false;
                return;
            }
            this.b(verifier, useDetachedData);
            // For HMAC signatures (SignatureMethodType 1), a key-data object is built from a copy
            // of eld and attached. It is detached again and goes to aT.j after validation,
            // whatever the result.
            if ((verifier.SignatureMethodType == 1))
            {
                hmacKeyData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
                hmacKeyData.Key.Key = SBBufferUtils.__Global.CloneArray(this.eld);
                verifier.KeyData = hmacKeyData;
            }
            try
            {
                this.U(0, this.ems + ".BeforeValidateSignature.XMLVerifier", (object)verifier);
                bool isValid = false;
                // The signature is first checked against a storage that holds only the chosen
                // certificate. Only if that fails, or no certificate was chosen, is it checked
                // against enn after s().
                if ((zq.ka(certificate)))
                {
                    SBCustomCertStorage.TElMemoryCertStorage signerStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
                    try
                    {
                        signerStorage.Add(certificate, false);
                        isValid = verifier.ValidateSignature(signerStorage);
                    }
                    finally
                    {
                        object storageObject = signerStorage;
                        aT.j(ref storageObject);
                        signerStorage = (SBCustomCertStorage.TElMemoryCertStorage)storageObject;
                    }
                }
                if ((!(isValid)))
                {
                    this.s();
                    isValid = verifier.ValidateSignature(this.enn);
                }
                if ((isValid))
                    signature.eqo = 0;
                else
                    signature.eqo = 2;
            }
            catch (Exception)
            {
                signature.eqo = 4;
            }
            if ((verifier.SignatureMethodType == 1))
            {
                verifier.KeyData = null;
                object keyDataObject = hmacKeyData;
                aT.j(ref keyDataObject);
                hmacKeyData = (SBXMLSec.TElXMLKeyInfoHMACData)keyDataObject;
            }
            // Signer details are refreshed from the certificate the verifier actually used. If
            // there is none, eqk is set to -1 and the names and byte fields are emptied, so stale
            // values from the lookup above do not remain.
            if ((zq.ka(verifier.SignerCertificate)))
            {
                signature.eqk = this.qg(verifier.SignerCertificate);
                certificateInfo = this.enq.Y(signature.eqk);
                signature.g = certificateInfo.sX();
                signature.y = certificateInfo.sL();
                signature.eql = certificateInfo.sj();
                signature.eqm = certificateInfo.sB();
            }
            else
            {
                signature.eqk = -1;
                signature.g = "";
                signature.y = "";
                signature.eql = aT.P();
                signature.eqm = aT.P();
            }
            // References are checked one at a time only when the signature value is valid. A
            // failure sets eqo to 5 but does not stop the loop, so every reference still gets its
            // ReferenceValidated event and its ekz flag.
            if ((signature.eqo == 0))
            {
                this.U(0, this.ems + ".BeforeValidateReference.XMLVerifier", (object)verifier);
                int lastReference = verifier.References.Count - 1;
                int referenceIndex = 0;
                if (referenceIndex <= lastReference)
                {
                    lastReference++;
                    do
                    {
                        if ((zq.ka(verifier.References[referenceIndex])))
                        {
                            // ekz entries match references by position. A reference beyond
                            // ekz.Count gets index -1 and only the event.
                            int infoIndex = referenceIndex;
                            if ((infoIndex >= signature.ekz.Count))
                                infoIndex = -1;
                            this.kO();
                            this.EV(signature.lN(), 131072);
                            bool referenceValid = verifier.ValidateReference(verifier.References[referenceIndex]);
                            if ((!(referenceValid)))
                                signature.eqo = 5;
                            if ((infoIndex >= 0))
                                signature.ekz.L(infoIndex).qz(referenceValid);
                            this.g(infoIndex, verifier.References[referenceIndex].ID, verifier.References[referenceIndex].URI, verifier.References[referenceIndex].RefType, referenceValid);
                        }
                        referenceIndex++;
                    }
                    while (referenceIndex != lastReference);
                }
            }
            // When the signature is valid and oe.h accepts signature.S, a false result from the
            // XAdES check K(..., false, false) sets bit 16 in eqp without changing eqo.
            if ((zq.ka(xadesVerifier)))
            {
                this.U(0, this.ems + ".AfterPrepareVerifier.XAdESVerifier", (object)xadesVerifier);
                if ((signature.eqo == 0))
                {
                    this.U(xadesVerifier, (Gi)signature);
                    if (((oe.h(signature.S)) && (!(this.K(xadesVerifier, index, signature, false, false)))))
                        signature.eqp = signature.eqp | 16;
                }
            }
            else
                this.U(xadesVerifier, (Gi)signature);
            this.kO();
            this.EV(signature.lN(), 131072);
            // The owner's handler can set the flag passed to x. oe.b() then runs before the chain
            // and XAdES steps.
            bool[] cancelFlag = aT.qg(false);
            this.x(index, signature.lN(), signature.lV(), signature.lM(), signature.lu(), signature.eqo, cancelFlag);
            if (((bool)aT.qm(cancelFlag)))
                oe.b();
            this.kO();
            this.EV(signature.lN(), 131072);
            // Chain checks run only for a valid signature. On the plain XMLVerifier component, a
            // requested chain check reaches the "not supported" call. XAdES signatures are checked
            // through K. Other signatures are checked through L against the certificates extracted
            // from KeyInfo, between e() and f().
            if (signature.eqo == 0)
            {
                if (validateChain && this.ems == "XMLVerifier")
                    aT.Ed(1048578 /*0x100002*/, "Certificate chain validation is not supported");
                if (oe.h(signature.S))
                {
                    this.U(0, this.ems + ".BeforeVerifyXAdES.XMLVerifier", (object)verifier);
                    this.U(0, this.ems + ".BeforeVerifyXAdES.XAdESVerifier", (object)xadesVerifier);
                    ((oU)this).e();
                    try
                    {
                        this.K(xadesVerifier, index, signature, validateChain, true);
                    }
                    finally
                    {
                        ((oU)this).f();
                    }
                }
                else if (validateChain)
                {
                    ((oU)this).e();
                    SBCustomCertStorage.TElMemoryCertStorage embeddedCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
                    try
                    {
                        verifier.Signature.KeyInfo.ExtractAllCertificates(embeddedCertificates);
                        this.L(index, (Gi)signature, verifier.SignerCertificate, (SBCustomCertStorage.TElCustomCertStorage)embeddedCertificates);
                    }
                    finally
                    {
                        object embeddedObject = embeddedCertificates;
                        aT.j(ref embeddedObject);
                        embeddedCertificates = (SBCustomCertStorage.TElMemoryCertStorage)embeddedObject;
                        ((oU)this).f();
                    }
                }
            }
            // A failed signature or a non-zero eqn clears the verification-done flag.
            if (signature.eqo != 0 || signature.eqn != 0)
                this.eps = false;
        }
        /// <summary>
        /// Verifies all signatures in fss order. eps starts true and f clears it on any skipped or
        /// failed signature, so it stays true only when every one passes. An empty fss leaves it
        /// true.
        /// </summary>
        protected void Y(bool useDetachedData)
        {
            this.eps = true;
            // A new certificate validator is created for the run, registered through epd.kJ and
            // configured through K before any signature is checked. The finally block unregisters
            // it and passes it to aT.j even if f throws.
            this.elh = new SBCertValidator.TElX509CertificateValidator();
            try
            {
                this.epd.kJ(this.elh);
                this.K(this.elh);
                this.elh.LookupCRLByNameIfDPNotPresent = true;
                int lastVerifier = this.fss.Count - 1;
                int verifierIndex = 0;
                if (verifierIndex <= lastVerifier)
                {
                    lastVerifier++;
                    do
                    {
                        this.f(verifierIndex, useDetachedData);
                        verifierIndex++;
                    }
                    while (verifierIndex != lastVerifier);
                }
            }
            finally
            {
                this.eqe = this.eqd;
                this.epd.kE(this.elh);
                object validator = this.elh;
                aT.j(ref validator);
                this.elh = (SBCertValidator.TElX509CertificateValidator)validator;
                this.kO();
            }
        }
        /// <summary>
        /// Loads the detached data source into p, following the same precedence as X: file name,
        /// then the fsu stream, then a stream built from fsv. Only the stream built here goes to
        /// aT.j. Hooks run before and after, and JiH.Ft runs when emj is set.
        /// </summary>
        protected void j()
        {
            try
            {
                this.U(0, this.ems + ".BeforeLoadDocument.DataDocument", (object)this.p);
                if (!(aT.a(this.fst)))
                    this.p.LoadFromFile(this.fst, this.emg, this.emi);
                else
                {
                    Stream input;
                    if ((this.fsu == null))
                        input = zq.a(this.fsv);
                    else
                        input = this.fsu;
                    try
                    {
                        this.p.LoadFromStream(input, this.emg, this.emi);
                    }
                    finally
                    {
                        if ((!((object)input == (object)this.fsu)))
                        {
                            object stream = input;
                            aT.j(ref stream);
                            input = (Stream)stream;
                        }
                    }
                }
                this.U(0, this.ems + ".AfterLoadDocument.DataDocument", (object)this.p);
                if (((bool)this.emj))
                    JiH.Ft(this.p);
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception error)
            {
                zq.Ep(error, "Failed to load data");
            }
        }
        /// <summary>
        /// Reads raw detached data into fsv, from the file through a stream opened by zq.f that
        /// then goes to aT.j, or else from fsu, which is left open. When the data type is "base64"
        /// in any case, the result is decoded. With neither a file nor a stream set, fsv keeps its
        /// previous bytes.
        /// </summary>
        protected void U()
        {
            try
            {
                Stream dataStream;
                if (!(aT.a(this.fst)))
                {
                    dataStream = zq.f(this.fst);
                    try
                    {
                        this.fsv = zq.j(dataStream);
                    }
                    finally
                    {
                        object stream = dataStream;
                        aT.j(ref stream);
                        dataStream = (Stream)stream;
                    }
                }
                else
                    if ((zq.ka(this.fsu)))
                {
                    dataStream = this.fsu;
                    this.fsv = zq.j(dataStream);
                }
                if (((bool)SBStrUtils.__Global.StringEquals(this.k, "base64", true)))
                    this.fsv = SBEncoding.__Global.Base64DecodeBinary(this.fsv);
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception error)
            {
                zq.Ep(error, "Failed to load the file");
            }
        }
        /// <summary>
        /// True for "XML" in any letter case. b uses it to choose between parsing the data into p
        /// and reading raw bytes.
        /// </summary>
        protected bool v()
        {
            return SBStrUtils.__Global.StringEquals(this.k, "xml", true);
        }
        /// <summary>
        /// Accepts "xml" or "data" in any case and keeps the caller's spelling. Every other string,
        /// including an empty one, stores "XML".
        /// </summary>
        protected void b(string dataType)
        {
            if ((SBStrUtils.__Global.StringEquals(dataType, "xml", true)))
                this.k = dataType;
            else
                if ((SBStrUtils.__Global.StringEquals(dataType, "data", true)))
                this.k = dataType;
            else
                this.k = "XML";
        }
        /// <summary>
        /// Maps the compliance code of the current signature eqe, taken in q from
        /// verifier.SignatureCompliance, to a name. Codes 1 to 4 give the EBICS variants, and any
        /// other value gives "XML-DSig".
        /// </summary>
        protected string Y()
        {
            switch (((Jic)(object)this.eqe).k)
            {
                case 1:
                    return "EBICS";
                case 2:
                    return "EBICS_H3";
                case 3:
                    return "EBICS_H4";
                case 4:
                    return "EBICS_H5";
                default:
                    return "XML-DSig";
            }
        }
        /// <summary>
        /// Creates the collection type used for signatures. kX and kw cast eqc to the same Jib
        /// type.
        /// </summary>
        protected override of xm()
        {
            Jib signatures = new Jib();
            return signatures;
        }
        public string D()
        {
            return this.fst;
        }
        public void K(string value)
        {
            this.fst = value;
        }
        public Stream L()
        {
            return this.fsu;
        }
        public void a(Stream value)
        {
            this.fsu = value;
        }
        public byte[] z()
        {
            return this.fsv;
        }
        /// <summary>
        /// The bytes are stored through aT.qd instead of directly.
        /// </summary>
        public void w(byte[] value)
        {
            this.fsv = aT.qd(value);
        }
        /// <summary>
        /// Reads the data type as a number: "data" gives 1, "base64" gives 2, and anything else,
        /// including "XML", gives 0. G is the inverse and turns any unknown number into "XML".
        /// </summary>
        public int kI()
        {
            if (((bool)SBStrUtils.__Global.StringEquals(this.k, "data", true)))
                return 1;
            else
                if (((bool)SBStrUtils.__Global.StringEquals(this.k, "base64", true)))
                return 2;
            else
                return 0;
        }
        public void G(int value)
        {
            if ((value == 1))
                this.k = "Data";
            else
                if ((value == 2))
                this.k = "Base64";
            else
                this.k = "XML";
        }
        public string ka()
        {
            return this.fsw;
        }
        public void n(string value)
        {
            this.fsw = value;
        }
        public Jib kX()
        {
            return (Jib)(object)this.eqc;
        }
        /// <summary>
        /// Named-setting getter. The five names handled here read the matching fields through
        /// xT().xA, and every other name goes to the base class.
        /// </summary>
        protected override string EQ(string name)
        {
            if ((aT.EW(name, "IDAttributeName")))
                return this.xT().xA(this.fsq);
            else
                if ((aT.EW(name, "IDAttributeNamespaceURI")))
                return this.xT().xA(this.fsr);
            else
                if ((aT.EW(name, "DetachedResourceURI")))
                return this.xT().xA(this.fsw);
            else
                if ((aT.EW(name, "DataType")))
                return this.xT().xA(this.k);
            else
                if ((aT.EW(name, "InsertBeforeXMLElement")))
                return this.xT().xA(this.r);
            else
                return base.EQ(name);
        }
        /// <summary>
        /// Named-setting setter that mirrors EQ. DataType goes through b, so only "xml" and "data"
        /// are kept and other values become "XML". Unknown names go to the base class.
        /// </summary>
        protected override void S(string name, string value)
        {
            if ((aT.EW(name, "IDAttributeName")))
                this.fsq = this.xT().L(value);
            else
                if ((aT.EW(name, "IDAttributeNamespaceURI")))
                this.fsr = this.xT().L(value);
            else
                if ((aT.EW(name, "DetachedResourceURI")))
                this.fsw = this.xT().L(value);
            else
                if ((aT.EW(name, "DataType")))
                this.b(this.xT().L(value));
            else
                if ((aT.EW(name, "InsertBeforeXMLElement")))
                this.r = this.xT().L(value);
            else
                base.S(name, value);
        }
        /// <summary>
        /// The base reset runs first, then this component's own defaults, so the data settings and
        /// verifiers are cleared as well.
        /// </summary>
        protected override void xN()
        {
            base.xN();
            this.ResetState();
        }
        public Jil(object owner, object context)
        : base(owner, context)
        {
            // fss must exist and p must be null before ResetState, because ResetState calls c,
            // which iterates fss, and passes p to aT.j.
            this.fss = new ArrayList();
            this.p = null;
            this.ResetState();
        }
        /// <summary>
        /// Releases the verifiers through c while fss still exists, then passes fss and p to aT.j
        /// and nulls them, and finally releases the base state.
        /// </summary>
        public override void xC()
        {
            this.c();
            object item = this.fss;
            aT.j(ref item);
            this.fss = (System.Collections.ArrayList)item;
            this.fss = null;
            item = this.p;
            aT.j(ref item);
            this.p = (SBXMLCore.TElXMLDOMDocument)item;
            this.p = null;
            base.xC();
        }
        /// <summary>
        /// Re-verifies one signature by ID inside a session opened with M, and closes it with
        /// L(false), so the document is never saved. An unknown ID gives a negative index, which
        /// leads to oe.n().
        /// </summary>
        [ae("Revalidate")]
        public void n(string signatureId, bool useDetachedData)
        {
            this.emy = aT.P();
            try
            {
                this.M();
                try
                {
                    int signatureIndex = this.eqa.q(oe.I(signatureId));
                    if ((signatureIndex < 0))
                        oe.n();
                    this.f(signatureIndex, useDetachedData);
                }
                finally
                {
                    this.eqe = this.eqd;
                    this.L(false);
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception error)
            {
                zq.Ep(error, "Operation failed");
            }
        }
        /// <summary>
        /// Returns the canonical outer XML of the element that JiH.w finds for xpath, using the emo
        /// and emp canonicalization settings. A missing element reaches the "Invalid value" call,
        /// and the session closes without saving.
        /// </summary>
        [ae("GetOuterXML")]
        public string R(string xpath)
        {
            this.emy = aT.P();
            try
            {
                this.M();
                try
                {
                    SBXMLCore.TElXMLDOMElement element = JiH.w(this.eme, xpath, this.emk);
                    if ((!(zq.ka(element))))
                        aT.Ed(1048580 /*0x100004*/, "Invalid value");
                    return SBXMLUtils.__Global.XMLStringToString(element.GetOuterXMLCanonical(this.emo, JiH.M(this.emp)));
                }
                finally
                {
                    this.L(false);
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception error)
            {
                zq.Ep(error, "Operation failed");
                return default(string);
            }
        }
        /// <summary>
        /// Same as R, but returns the element's canonical inner XML instead of its outer XML.
        /// </summary>
        [ae("GetInnerXML")]
        public string v(string xpath)
        {
            this.emy = aT.P();
            try
            {
                this.M();
                try
                {
                    SBXMLCore.TElXMLDOMElement element = JiH.w(this.eme, xpath, this.emk);
                    if ((!(zq.ka(element))))
                        aT.Ed(1048580 /*0x100004*/, "Invalid value");
                    return SBXMLUtils.__Global.XMLStringToString(element.GetInnerXMLCanonical(this.emo, JiH.M(this.emp)));
                }
                finally
                {
                    this.L(false);
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception error)
            {
                zq.Ep(error, "Operation failed");
                return default(string);
            }
        }
        /// <summary>
        /// Replaces an element's inner XML. modified becomes true only after the edit succeeds, so
        /// L saves only then. When an outer session is open (emf &gt; 1), P reloads the signatures,
        /// because that session keeps using the changed document.
        /// </summary>
        [ae("SetInnerXML")]
        public void s(string xpath, string value)
        {
            this.emy = aT.P();
            try
            {
                bool modified = false;
                this.M();
                try
                {
                    SBXMLCore.TElXMLDOMElement element = JiH.w(this.eme, xpath, this.emk);
                    if ((!(zq.ka(element))))
                        aT.Ed(1048580 /*0x100004*/, "Invalid value");
                    element.InnerXML = SBXMLUtils.__Global.StringToXMLString(value);
                    if ((this.emf > 1))
                        this.P();
                    modified = true;
                }
                finally
                {
                    this.L(modified);
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception error)
            {
                zq.Ep(error, "Operation failed");
            }
        }
        /// <summary>
        /// Returns the text content of the element selected by xpath, converted from the XML string
        /// form. The session closes without saving.
        /// </summary>
        [ae("GetTextContent")]
        public string f(string xpath)
        {
            this.emy = aT.P();
            try
            {
                this.M();
                try
                {
                    SBXMLCore.TElXMLDOMElement element = JiH.w(this.eme, xpath, this.emk);
                    if ((!(zq.ka(element))))
                        aT.Ed(1048580 /*0x100004*/, "Invalid value");
                    return SBXMLUtils.__Global.XMLStringToString(element.TextContent);
                }
                finally
                {
                    this.L(false);
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception error)
            {
                zq.Ep(error, "Operation failed");
                return default(string);
            }
        }
        /// <summary>
        /// Sets an element's text content with the same save and reload rules as s: the save
        /// happens only on success, and signatures are reloaded only inside an outer session.
        /// </summary>
        [ae("SetTextContent")]
        public void e(string xpath, string value)
        {
            this.emy = aT.P();
            try
            {
                bool modified = false;
                this.M();
                try
                {
                    SBXMLCore.TElXMLDOMElement element = JiH.w(this.eme, xpath, this.emk);
                    if ((!(zq.ka(element))))
                        aT.Ed(1048580 /*0x100004*/, "Invalid value");
                    element.TextContent = SBXMLUtils.__Global.StringToXMLString(value);
                    if ((this.emf > 1))
                        this.P();
                    modified = true;
                }
                finally
                {
                    this.L(modified);
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception error)
            {
                zq.Ep(error, "Operation failed");
            }
        }
        /// <summary>
        /// Exports the data referenced by one reference of one signature. GetReferencedData(1) is
        /// passed with the output file, stream and emz to zq.q, and the result goes to emy. An
        /// out-of-range referenceIndex reaches the "Index out of bounds" call.
        /// </summary>
        [ae("GetSignedData")]
        public void X(string signatureId, int referenceIndex)
        {
            this.emy = aT.P();
            try
            {
                this.M();
                try
                {
                    int signatureIndex = this.eqa.q(oe.I(signatureId));
                    if ((signatureIndex < 0))
                        oe.n();
                    SBXMLSig.TElXMLVerifier verifier = this.fss[signatureIndex] as SBXMLSig.TElXMLVerifier;
                    if ((((referenceIndex < 0) || (referenceIndex >= verifier.References.Count))))
                        aT.R("Index out of bounds");
                    SBXMLSec.TElXMLReference reference = verifier.References[referenceIndex];
                    this.emy = zq.q(reference.GetReferencedData(1), this.emw, this.emx, this.emz);
                }
                finally
                {
                    this.eqe = this.eqd;
                    this.L(false);
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception error)
            {
                zq.Ep(error, "Operation failed");
            }
        }
        /// <summary>
        /// Gives EQ and S their descriptor, the shared Hc.f instance.
        /// </summary>
        public override aN.sd xT()
        {
            return Jil.Hc.f;
        }
        [SpecialName]
        public Jib kw()
        {
            return this.kX();
        }
        /// <summary>
        /// Returns the ID of the registered signature whose XAdES unsigned properties hold a
        /// counter-signature for this element, or "" if there is none. A match is either the same
        /// element object or, when the counter-signature's Signature is rejected by zq.ka, a
        /// counter-signature XMLElement that is this element's parent node.
        /// </summary>
        private string FindParentSignatureId(SBXMLCore.TElXMLDOMElement signatureElement)
        {
            string parentId = "";
            int lastVerifier = this.fss.Count - 1;
            int verifierIndex = 0;
            if (verifierIndex <= lastVerifier)
            {
                lastVerifier++;
                do
                {
                    SBXMLSig.TElXMLVerifier verifier = this.fss[verifierIndex] as SBXMLSig.TElXMLVerifier;
                    if ((zq.ka(verifier.XAdESProcessor)))
                    {
                        bool found = false;
                        SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
                        SBXMLAdES.TElXMLCounterSignatureList counterSignatures = xadesVerifier.QualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CounterSignatures;
                        int lastCounterSignature = counterSignatures.Count - 1;
                        int counterSignatureIndex = 0;
                        if (counterSignatureIndex <= lastCounterSignature)
                        {
                            lastCounterSignature++;
                            do
                            {
                                SBXMLAdES.TElXMLCounterSignature counterSignature = counterSignatures[counterSignatureIndex];
                                if ((object)counterSignature.Signature == (object)signatureElement || (!zq.ka(counterSignature.Signature) && (object)counterSignature.XMLElement == (object)signatureElement.ParentNode))
                                {
                                    found = true;
                                    break;
                                }
                                counterSignatureIndex++;
                            }
                            while (counterSignatureIndex != lastCounterSignature);
                        }
                        // The first matching verifier wins. Its position in fss is used as the
                        // index into kw(), which relies on the shared fss/eqa ordering.
                        if ((found))
                        {
                            parentId = (this.kw()).kr(verifierIndex).lN();
                            break;
                        }
                    }
                    verifierIndex++;
                }
                while (verifierIndex != lastVerifier);
            }
            return parentId;
        }
    }
}
