/*
 * Wraps XML signature verification and XML decryption as components built on IbD and yZ. ICb runs
 * verification over the loaded verifiers, removes one or all signatures, and forwards its events
 * to elv or to an ICC owner. ICu loads a document from a file, a stream or a byte array, finds the
 * xenc:EncryptedData elements, and decrypts each one. The key material comes from values set in
 * advance or supplied during a DecryptionInfoNeeded event, and the results are spliced back into
 * the document before it is saved. ICm and ICs hold the namespace prefix/URI pairs that ICu uses
 * to resolve XPath expressions, and each component has a nested descriptor singleton that am()
 * returns and that creates new instances.
 */
using System;
using System.Collections;
using System.IO;


namespace talvilin
{
    internal sealed class ICa : IComparer
    {
        
        /// <summary>
        /// Compares two IaZ objects by their BY() strings using an ordinal comparison. Because the
        /// arguments are passed in swapped order, a sort with this comparer is descending: "b" is
        /// placed before "a". Both arguments are expected to be IaZ instances.
        /// </summary>
        public int Compare(object x, object y)
        {
            IaZ first = x as IaZ;
            IaZ second = y as IaZ;

            return String.CompareOrdinal(second.BY(), first.BY());
        }
    }

    [Oh("XMLVerifier", 1796, "")]
    public class ICb : IbD
    { 
        /// <summary>
        /// Holds the owner when it is an ICC. It is the fallback target for every forwarded event,
        /// used only when elv is null.
        /// </summary>
        protected ICC fqd;

        private void ResetState()
        {

        }

        /// <summary>
        /// Called from the constructor. Owners of any other type leave fqd unset, so events then
        /// reach only elv.
        /// </summary>
        protected virtual void La(Object owner)
        {
            if (owner is ICC) fqd = (ICC)owner;
        }

        /// <summary>
        /// Shared body of Verify and VerifyDetached. It loads the document if no other pass is
        /// running, then calls Dz once for each verifier in frt with the detached flag. Afterwards
        /// it reports the last epb entry through LF and Dw. The finally block always undoes the feq
        /// increment and calls U, even when verification throws.
        /// </summary>
        protected void W(bool detached)
        {
            eot = false;
            // feq counts nested passes. Only the outermost pass (feq == 0) runs base.h, l and
            // base.B to load, so a nested call reuses the data that is already loaded.
            if (feq == 0)
            {
                base.h();
                try
                {
                    l();
                    base.B();
                }
                catch (Os)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    yW.i(ex, "Failed to load the file");
                }
            }
            feq++;
            try
            {
                // eot records whether at least one verifier was loaded. With an empty frt the loop
                // below is skipped and eot stays false.
                eot = (frt.Count > 0);
                int last = frt.Count - 1;
                int index = 0;
                // Equivalent to iterating index from 0 to frt.Count - 1. When last is -1 the guard
                // skips the do/while entirely; otherwise last is bumped to Count so the exit test
                // can use !=.
                if (index <= last)
                {
                    last ++;
                    do
                    {
                        Dz(index, detached);
                        index ++;
                    }
                    while (index != last);
                }
                if (epb.get_Count() > 0)
                {
                    // Only the last epb entry is kept in epf and reported. For example, with three
                    // entries, M(2) is used.
                    epf = epb.M(epb.get_Count() - 1);
                    LF();
                    Dw(epf.eI(), 131072);
                }
            }
            finally
            {
                feq--;
                U();
                // frx is reset to Ol.V() whenever Ol.h(frv) is false. When Ol.h(frv) is true, frx
                // is reset only if yW.Oi(frw) also holds.
                if (Ol.h(frv) ? yW.Oi(frw) : true) frx = Ol.V();
            }
        }
        protected override void Lu(bool [] cancel)
        {
            // Every event override below follows the same priority. elv gets the event when set;
            // otherwise fqd does; with neither set the event is dropped.
            if (elv != null) ((IbE)((object)elv as IbE)).FireDocumentLoaded(cancel);
            else if (fqd != null) fqd.FireDocumentLoaded(cancel);
        }

        protected override void S(int referenceIndex, String id, String uri, String refType, bool digestValid)
        {
            if (elv != null) ((IbE)((object)elv as IbE)).FireReferenceValidated(referenceIndex, id, uri, refType, digestValid);
            else if (fqd != null) fqd.FireReferenceValidated(referenceIndex, id, uri, refType, digestValid);
        }

        protected override void N(int index, String entityLabel, String issuerRDN, byte [] serialNumber, byte [] subjectKeyID, bool certFound, bool [] validateSignature, bool [] validateChain)
        {
            if (elv != null) ((IbE)((object)elv as IbE)).FireSignatureFound(index, entityLabel, issuerRDN, serialNumber, subjectKeyID, certFound, validateSignature, validateChain);
            else if (fqd != null) fqd.FireSignatureFound(index, entityLabel, issuerRDN, serialNumber, subjectKeyID, certFound, validateSignature, validateChain);
        }

        protected override void L(int index, String entityLabel, String issuerRDN, byte [] serialNumber, byte [] subjectKeyID, int validationResult, bool [] cancel)
        {
            if (elv != null) ((IbE)((object)elv as IbE)).FireSignatureValidated(index, entityLabel, issuerRDN, serialNumber, subjectKeyID, validationResult, cancel);
            else if (fqd != null) fqd.FireSignatureValidated(index, entityLabel, issuerRDN, serialNumber, subjectKeyID, validationResult, cancel);
        }

        protected override void DO(int referenceIndex, String uri)
        {
            if (elv != null) ((IbE)((object)elv as IbE)).FireResolveReference(referenceIndex, uri);
            else if (fqd != null) fqd.FireResolveReference(referenceIndex, uri);
        }

        protected override void DS(String eventId, String eventParam)
        {
            if (elv != null) elv.FireNotification(eventId, eventParam);
            else if (fqd != null) fqd.FireNotification(eventId, eventParam);
        }

        protected override void Db(int errorCode, String description)
        {
            if (elv != null) elv.FireError(errorCode, description);
            else if (fqd != null) fqd.FireError(errorCode, description);
        }

        protected override String Dk(String name)
        {
            // Read-only setting: "SignatureCompliance" is formatted from M() through the
            // descriptor's aX. Any other name falls through to the base lookup.
            if (Ol.E(name, "SignatureCompliance")) return am().aX(M());
            else return base.Dk(name);
        }

        protected override void aO()
        {
            // The base reset runs first, then this class's own ResetState.
            base.aO();
            ResetState();
        }

        /// <summary>
        /// The owner is captured before the component name and the eou flag are set.
        /// </summary>
        public ICb(Object owner, object context)
            : base(owner, context)
        {
            La(owner);
            
            elw = ("XMLVerifier");
            eou = (true);

            ResetState();
        }

        [Ov("Open")]
        public void B()
        {
            // Open only delegates to i(). Verification itself happens in Verify or VerifyDetached.
            i();
        }

        [Ov("Close")]
        public void x(bool saveChanges)
        {
            // Close passes saveChanges straight to the base W, which is a different method from
            // this class's own W(bool).
            base.W(saveChanges);
        }

        [Ov("Verify")]
        public void h()
        {
            try
            {
                // Non-detached verification. Os exceptions propagate as they are, and others are
                // wrapped with "Failed to verify data".
                W(false);
            }
            catch (Os)
            {
                throw;
            }
            catch (Exception ex)
            {
                yW.i(ex, "Failed to verify data");
            }
        }

        [Ov("VerifyDetached")]
        public void V()
        {
            try
            {
                // Same as Verify but passes detached = true to every Dz call.
                W(true);
            }
            catch (Os)
            {
                throw;
            }
            catch (Exception ex)
            {
                yW.i(ex, "Failed to verify data");
            }
        }

        [Ov("Unsign")]
        public void g(String signatureId)
        {
            emc = Ol.V();
            try
            {
                bool saveChanges = false;
                i();
                try
                {
                    // Looks up the signature's index in epb from the identifier after gs.j
                    // conversion. A negative index leads to gs.A() and then to the remove-all
                    // branch.
                    int index = epb.q(gs.j(signatureId));
                    if (index < 0) gs.A();
                    // Rejects an index below -1 or at or past frt.Count. With frt.Count = 3: index
                    // 3 fails, -1 removes all signatures, and 0, 1 or 2 removes that single one.
                    if ((index >= -1) ? index >= frt.Count : true) Ol.j("Failed to load signature data");
                    SBXMLSig.TElXMLVerifier verifier;
                    if (!(index < 0))
                    {
                        verifier = frt[index] as SBXMLSig.TElXMLVerifier;
                        verifier.RemoveSignature();
                    }
                    else
                    {
                        // Removes signatures from the last verifier down to the first. For Count =
                        // 3 the order is 2, 1, 0, and with Count = 0 nothing happens.
                        int first = 0;
                        int current = frt.Count - 1;
                        if (current >= first)
                        {
                            first --;
                            do
                            {
                                verifier = frt[current] as SBXMLSig.TElXMLVerifier;
                                verifier.RemoveSignature();
                                current --;
                            }
                            while (current != first);
                        }
                    }
                    // When another W pass is active (feq above 1), l() runs again so the loaded
                    // data matches the document after removal.
                    if (feq > 1) l();
                    saveChanges = true;
                }
                finally
                {
                    // Closes in every case. saveChanges is true only when the code above
                    // completed, so a failed removal is closed without saving.
                    base.W(saveChanges);
                }
            }
            catch (Os)
            {
                throw;
            }
            catch (Exception ex)
            {
                yW.i(ex, "Operation failed");
            }
        }

        public override Of.BM am()
        {
            return ICb.pW.B;
        }

        /// <summary>
        /// Descriptor for ICb. The static singleton B is what am() returns, az reports the
        /// component type, and y builds a new ICb for a given owner and context.
        /// </summary>
        public class pW : IbD.pz
        {
            internal static readonly ICb.pW B;
            
            public pW()
            {
            }

            [System.Runtime.CompilerServices.SpecialName]
            public override Type az()
            {
                return typeof(ICb);
            }

            static pW()
            {
                B = new ICb.pW();
            }

            public override object y(object owner, object context)
            {
                return new ICb(owner, context);
            }
        }
    }

    [Oh("XMLDecryptor", 1801, "")]
    public class ICu : yZ
    {
        /// <summary>
        /// Event sink, set only when the owner implements IXMLDecryptorEvents. It is used for
        /// DecryptionInfoNeeded and SaveExternalData.
        /// </summary>
        protected IXMLDecryptorEvents a;
        /// <summary>
        /// Document being decrypted. Decrypt creates it fresh each call, and it is released again
        /// in Decrypt's outer finally, so it does not outlive the call.
        /// </summary>
        protected SBXMLCore.TElXMLDOMDocument H;
        protected string u;
        protected string O;
        /// <summary>
        /// Caller-owned input stream. Load reads from it but never releases it.
        /// </summary>
        protected System.IO.Stream fqe;
        protected System.IO.Stream G;
        /// <summary>
        /// Input bytes, used only when neither an input file nor an input stream is set.
        /// </summary>
        protected byte [] fqf;
        /// <summary>
        /// Output bytes, filled by SaveDocument only when neither an output file nor an output
        /// stream is given.
        /// </summary>
        protected byte [] v;
        protected string fqg;
        protected string Q;
        protected bool N;
        protected string fqh;
        protected string p;
        protected byte [] J;
        /// <summary>
        /// XPath used to select the elements to decrypt. When it is empty, every xenc:EncryptedData
        /// element is selected.
        /// </summary>
        protected string fqi;
        protected ICs fqj;
        /// <summary>
        /// D refers to the same ICs list instance as fqj, which the constructor assigns.
        /// </summary>
        protected ICs D;
        /// <summary>
        /// Cipher code derived from the algorithm URI of the element being decrypted. The GCM and
        /// CBC variants of AES share a code and differ only through fqm.
        /// </summary>
        protected int fqk;
        protected short fql;
        protected bool fqm;
        /// <summary>
        /// True when the current element's key is itself encrypted. In that case the key-encryption
        /// settings (fqo, fqr or w) apply instead of fqq.
        /// </summary>
        protected bool fqn;
        protected short fqo;
        protected short fqp;
        protected short e;
        protected byte [] fqq;
        protected byte [] w;
        /// <summary>
        /// Key-decryption certificate. The component keeps its own INu, populated through Clone in
        /// M.
        /// </summary>
        protected INu fqr;
        protected IbI fqs;
        /// <summary>
        /// Certificates gathered by K from the current element's key info. It is rebuilt for every
        /// element, so an event handler sees only that element's certificates.
        /// </summary>
        protected INj fqt;
        protected IIN fqu;
        /// <summary>
        /// XPath of an external EncryptedKey element. When it is set, every EncryptedData element
        /// is loaded together with this element.
        /// </summary>
        protected String t;

        /// <summary>
        /// Returns every setting to its default. The certificate and document are released, the
        /// collections are cleared rather than replaced, WriteBOM is turned on, and fqk is set to
        /// the code that the aes256-cbc branch also assigns.
        /// </summary>
        private void Reset()
        {
            M(null);
            Object document = H;
            // Ol.f takes its argument by reference as object, so the field is copied to an object
            // variable and whatever Ol.f leaves is cast back. The same pattern is used wherever
            // objects are released below.
            Ol.f(ref document);
            H = (SBXMLCore.TElXMLDOMDocument)document;
            H = null;
            fqj.Clear();
            fqs.Clear();
            fqt.Clear();
            fqu.P();
            u = ("");
            O = ("");
            fqe = null;
            G = null;
            J = Ol.V();
            fqi = ("");
            p = ("");
            fqg = ("");
            Q = ("");
            N = true;
            fqh = ("");
            fqk = 28679;
            fqm = false;
            fql = 0;
            fqn = false;
            fqo = 0;
            fqp = 0;
            e = 6;
            fqq = Ol.V();
            w = Ol.V();
            t = ("");
        }

        /// <summary>
        /// Publishes the key info to fqs. It then rebuilds fqt from the certificates found in its
        /// X509Data items, from both the single Certificate and the CertStorage. Items of other
        /// kinds are ignored.
        /// </summary>
        protected void K(SBXMLSec.TElXMLKeyInfo keyInfo)
        {
            fqs.M(keyInfo);
            fqt.Clear();
            int last = keyInfo.Count - 1;
            int index = 0;
            if (index <= last)
            {
                last ++;
                do
                {
                    SBXMLSec.TElXMLKeyInfoItem item = keyInfo[index];
                    if (item is SBXMLSec.TElXMLKeyInfoX509Data)
                    {
                        SBXMLSec.TElXMLKeyInfoX509Data x509Data = (item as SBXMLSec.TElXMLKeyInfoX509Data);
                        if (yW.Oi(x509Data.Certificate)) IIb.G(x509Data.Certificate, fqt, false, true, false);
                        if (yW.Oi(x509Data.CertStorage)) IIb.b(x509Data.CertStorage, fqt, false, true, false);
                    }
                    index ++;
                }
                while (index != last);
            }
        }

        public string B()
        {
            return u;
        }

        public void B(string inputFile)
        {
            u = inputFile;
        }

        public string h()
        {
            return O;
        }

        public void h(string outputFile)
        {
            O = outputFile;
        }

        public System.IO.Stream Y()
        {
            return fqe;
        }

        public void V(System.IO.Stream stream)
        {
            fqe = stream;
        }

        public System.IO.Stream l()
        {
            return G;
        }

        public void i(System.IO.Stream stream)
        {
            G = stream;
        }

        public byte [] q()
        {
            return fqf;
        }

        public void g(byte[] data)
        {
            // Input bytes are stored through Ol.Iy, not assigned directly.
            fqf = Ol.Iy(data);
        }

        public byte [] s()
        {
            return v;
        }

        public byte [] A()
        {
            return J;
        }

        public void l(byte[] data)
        {
            J = OO.W(data);
        }

        public String j()
        {
            return p;
        }

        public void E(String encoding)
        {
            p = encoding;
        }

        public String E()
        {
            return fqi;
        }

        public void x(String path)
        {
            fqi = path;
        }

        /// <summary>
        /// Exposes the encrypted-data type read from the last decrypted element. Only 0, 1 and 2
        /// pass through; any other stored value reports 0.
        /// </summary>
        public int V()
        {
            switch (fql)
            {
                case 0:
                    return 0;
                case 1:
                    return 1;
                case 2:
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Translates the internal cipher code back through IIh.BA. Before any Decrypt call this
        /// reflects the default set in Reset.
        /// </summary>
        public String f()
        {
            return IIh.BA(fqk);
        }

        public bool BP()
        {
            return fqm;
        }

        public bool BB()
        {
            return fqn;
        }

        /// <summary>
        /// Only 0 and 1 are reported; any other key-encryption type reads as 0. Bh below applies
        /// the same mapping to the key transport method.
        /// </summary>
        public int Bm()
        {
            switch (fqo)
            {
                case 0:
                    return 0;
                case 1:
                    return 1;
                default:
                    return 0;
            }
        }

        public int Bh()
        {
            switch (fqp)
            {
                case 0:
                    return 0;
                case 1:
                    return 1;
                default:
                    return 0;
            }
        }

        public String BN()
        {
            return Ibh.f(e);
        }

        public IbI BD()
        {
            return fqs;
        }

        public INj BY()
        {
            return fqt;
        }

        public byte [] Bl()
        {
            return fqq;
        }

        public void r(byte[] key)
        {
            fqq = OO.W(key);
        }

        public INu Bq()
        {
            return fqr;
        }

        /// <summary>
        /// Assigning the instance already held returns early, so the current certificate is never
        /// released and then cloned from. Otherwise the old one goes through Ol.f. A new INu is
        /// created only when yW.Oi accepts the argument, so M(null) just releases the current one.
        /// </summary>
        public void M(INu certificate)
        {
            if (certificate == fqr) return;
            Object previous = fqr;
            Ol.f(ref previous);
            fqr = (INu)previous;
            if (yW.Oi(certificate))
            {
                fqr = new INu();
                certificate.mI().Clone(fqr.mI(), true);
            }
        }

        public byte [] BR()
        {
            return w;
        }

        public void C(byte[] key)
        {
            w = OO.W(key);
        }

        public IIN Bk()
        {
            return fqu;
        }

        protected override string Dk(string name)
        {
            // Readable settings. KeyName and MimeType are filled by Decrypt from the last element,
            // while the other three are also writable through I.
            if (Ol.E(name, "KeyName")) return am().aX(fqg);
            else if (Ol.E(name, "MimeType")) return am().aX(Q);
            else if (Ol.E(name, "WriteBOM")) return am().aX(N);
            else if (Ol.E(name, "EncryptedKeyXMLElement")) return am().aX(t);
            else if (Ol.E(name, "TempPath")) return am().aX(fqh);
            else return base.Dk(name);
        }

        protected override void I(String name, String value)
        {
            // Writable settings: WriteBOM, EncryptedKeyXMLElement and TempPath. Values are parsed
            // with the descriptor's aw or aJ, and other names go to the base class.
            if (Ol.E(name, "WriteBOM")) N = am().aw(value);
            else if (Ol.E(name, "EncryptedKeyXMLElement")) t = am().aJ(value);
            else if (Ol.E(name, "TempPath")) fqh = am().aJ(value);
            else base.I(name, value);
        }


        protected override void aO()
        {
            base.aO();
            Reset();
        }


        public ICu(Object owner, object context)
            : base(owner, context)
        {
            // Only an IXMLDecryptorEvents owner receives events. With any other owner, RequestDecryptionInfo
            // returns true and no events are fired.
            if (owner is IXMLDecryptorEvents) a = (IXMLDecryptorEvents)owner;
            // The collections must exist before Reset, because Reset clears them instead of
            // creating them.
            fqr = null;
            fqj = new ICs();
            D = fqj;
            H = null;
            fqs = new IbI();
            fqt = new INj();
            fqu = new IIN();
            Reset();
            INZ.pN().Lz();
        }

        /// <summary>
        /// Releases every owned object through Ol.f before the base class tears down. The
        /// caller-owned streams are not released.
        /// </summary>
        public override void av()
        {
            Object obj = fqt;
            Ol.f(ref obj);
            fqt = (INj)obj;
            obj = fqs;
            Ol.f(ref obj);
            fqs = (IbI)obj;
            obj = H;
            Ol.f(ref obj);
            H = (SBXMLCore.TElXMLDOMDocument)obj;
            obj = fqj;
            Ol.f(ref obj);
            fqj = (ICs)obj;
            obj = fqr;
            Ol.f(ref obj);
            fqr = (INu)obj;
            obj = fqu;
            Ol.f(ref obj);
            fqu = (IIN)obj;
            base.av();
        }

        [Ov("AddKnownNamespace")]
        public void P(String prefix, String uri)
        {
            // Registers a prefix/URI pair. Both the element XPath (fqi) and the encrypted-key
            // XPath (t) are resolved against this list.
            ICm ns = new ICm(prefix, uri);
            fqj.f(ns);
        }

        [Ov("Decrypt")]
        public void Bc()
        {
            Object obj;
            obj = H;
            Ol.f(ref obj);
            H = (SBXMLCore.TElXMLDOMDocument)obj;
            // Fails when there is no input file, no input stream, and the byte array is null or
            // empty.
            if ((Ol.h(u) ? (fqe == null) : false) ? (((fqf == null) ? 0 : fqf.Length) == 0) : false) Ol.C(1048578, "Neither input filename nor an input stream have been provided");
            // A file name and a stream are mutually exclusive for input; the same check for output
            // follows two lines below.
            if ((Ol.h(u) ? false : !(fqe == null))) Ol.C(1048578, "Either input filename or input stream should be specified, but not both");
            if ((Ol.h(u) ? false : !File.Exists(u))) Ol.C(39845889, "The input file does not exist");
            if ((Ol.h(O) ? false : !(G == null))) Ol.C(1048578, "Either output filename or output stream should be specified, but not both");
            v = Ol.V();
            SBXMLCore.TElXMLNodeSet nodes = null;
            H = new SBXMLCore.TElXMLDOMDocument();
            try
            {
                LoadDocument();
                try
                {
                    SBXMLCore.TElXMLNamespaceMap nsMap;
                    // Without a custom XPath, the xenc prefix is bound here to the XML Encryption
                    // namespace so that the default query resolves.
                    if (Ol.h(fqi))
                    {
                        nsMap = new SBXMLCore.TElXMLNamespaceMap();
                        try
                        {
                            nsMap.AddNamespace("xenc", "http://www.w3.org/2001/04/xmlenc#");
                            nodes = H.SelectNodes("//xenc:EncryptedData", nsMap);
                        }
                        finally
                        {
                            obj = nsMap;
                            Ol.f(ref obj);
                            nsMap = (SBXMLCore.TElXMLNamespaceMap)obj;
                        }
                    }
                    else nodes = Ibh.y(H, fqi, fqj);
                    // A missing or empty node set is an error, so the loop below always has at
                    // least one node.
                    if ((nodes == null ? true : nodes.Count == 0)) Ol.C(39845896, "XML document contains no xenc:EncryptedData element");
                    int last = nodes.Count - 1;
                    int index = 0;
                    if (index <= last)
                    {
                        last ++;
                        do
                        {
                            SBXMLCore.TElXMLDOMNode node = nodes[index];
                            // Nodes that are not elements, for example from a custom XPath, are
                            // skipped without error.
                            if (!(node is SBXMLCore.TElXMLDOMElement))
                            {
                            }
                            else
                            {
                                SBXMLCore.TElXMLDOMElement element = (node as SBXMLCore.TElXMLDOMElement);
                                SBXMLSec.TElXMLKeyInfoSymmetricData keyData = null;
                                SBXMLSec.TElXMLKeyInfoSymmetricData kekData = null;
                                SBXMLSec.TElXMLKeyInfoX509Data certData = null;
                                SBXMLEnc.TElXMLDecryptor decryptor = new SBXMLEnc.TElXMLDecryptor(null);
                                try
                                {
                                    SBXMLCore.TElXMLDOMElement keyElement;
                                    // With an EncryptedKey XPath set, the key element must exist
                                    // in the same document, or the error names the XPath.
                                    if (!Ol.h(t))
                                    {
                                        keyElement = Ibh.s(H, t, fqj);
                                        if (!yW.Oi(keyElement)) Ol.C(39845896, "XML element not found: " + t);
                                        decryptor.Load(element, keyElement);
                                    }
                                    else decryptor.Load(element);
                                    // These fields are copied before the event fires, so a
                                    // DecryptionInfoNeeded handler can inspect this element's
                                    // properties and supply the matching key.
                                    J = Ol.V();
                                    fql = decryptor.EncryptedDataType;
                                    fqg = decryptor.KeyName;
                                    Q = decryptor.MimeType;
                                    fqn = decryptor.EncryptKey;
                                    fqo = decryptor.KeyEncryptionType;
                                    fqp = decryptor.KeyTransportMethod;
                                    e = decryptor.KeyWrapMethod;
                                    String algorithm = decryptor.EncryptedData.EncryptionMethod.Algorithm;
                                    fqm = false;
                                    // Maps the algorithm URI to a cipher code, with fqm marking
                                    // GCM. For example, aes192-gcm gives the same code as
                                    // aes192-cbc with fqm set to true. Any URI not listed raises
                                    // an unsupported-algorithm error.
                                    if (algorithm == "http://www.w3.org/2001/04/xmlenc#tripledes-cbc") fqk = 28675;
                                    else if (algorithm == "http://www.w3.org/2001/04/xmlenc#aes128-cbc") fqk = 28677;
                                    else if (algorithm == "http://www.w3.org/2001/04/xmlenc#aes192-cbc") fqk = 28678;
                                    else if (algorithm == "http://www.w3.org/2001/04/xmlenc#aes256-cbc") fqk = 28679;
                                    else if (algorithm == "http://www.w3.org/2009/xmlenc11#aes128-gcm")
                                    {
                                        fqk = 28677;
                                        fqm = true;
                                    }
                                    else if (algorithm == "http://www.w3.org/2009/xmlenc11#aes192-gcm")
                                    {
                                        fqk = 28678;
                                        fqm = true;
                                    }
                                    else if (algorithm == "http://www.w3.org/2009/xmlenc11#aes256-gcm")
                                    {
                                        fqk = 28679;
                                        fqm = true;
                                    }
                                    else if (algorithm == "http://www.w3.org/2001/04/xmlenc#des-cbc") fqk = 28674;
                                    else if (algorithm == "http://www.w3.org/2001/04/xmldsig-more#camellia128-cbc") fqk = 28697;
                                    else if (algorithm == "http://www.w3.org/2001/04/xmldsig-more#camellia192-cbc") fqk = 28698;
                                    else if (algorithm == "http://www.w3.org/2001/04/xmldsig-more#camellia256-cbc") fqk = 28699;
                                    else if (algorithm == "http://www.w3.org/2001/04/xmldsig-more#arcfour") fqk = 28673;
                                    else if (algorithm == "http://www.w3.org/2007/05/xmldsig-more#seed128-cbc") fqk = 28704;
                                    else Ol.C(39845895, "Unsupported encryption algorithm");
                                    // Certificates come from the EncryptedKey's key info when the
                                    // key is encrypted, and otherwise from the EncryptedData's own
                                    // key info.
                                    if (fqn) K(decryptor.EncryptedData.EncryptedKey.KeyInfo);
                                    else K(decryptor.EncryptedData.KeyInfo);
                                    // Each attempt fires the event first, so a handler can set a
                                    // key or certificate before it is used. The key data objects
                                    // are built from the fields on every pass.
                                    while (true)
                                    {
                                        bool cancel = RequestDecryptionInfo();
                                        if (fqn)
                                            if (fqo == 0)
                                            {
                                                if (!yW.Oi(fqr)) Ol.C(1048578, "No key decryption certificate has been provided");
                                                certData = new SBXMLSec.TElXMLKeyInfoX509Data(true);
                                                certData.Certificate = new SBX509.TElX509Certificate(null);
                                                fqr.mI().Clone(certData.Certificate, true);
                                                decryptor.KeyEncryptionKeyData = certData;
                                            }
                                            else
                                            {
                                                if (((w == null) ? 0 : w.Length) == 0) Ol.C(1048578, "Key decryption key is empty");
                                                kekData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
                                                kekData.Key.Key = w;
                                                decryptor.KeyEncryptionKeyData = kekData;
                                            }
                                        else
                                        {
                                            if (((fqq == null) ? 0 : fqq.Length) == 0) Ol.C(1048578, "No decryption key provided");
                                            keyData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
                                            keyData.Key.Key = fqq;
                                            decryptor.KeyData = keyData;
                                        }
                                        int result = decryptor.Decrypt(H);
                                        if (result == 0)
                                        {
                                            break;
                                        }
                                        // Retry only when the handler did not cancel, and only on
                                        // one specific result code for the current mode (one code
                                        // when the key is encrypted, another when it is not). Any
                                        // other non-zero result, or a cancel, raises that result
                                        // as an error. Without an event handler cancel is true, so
                                        // there is no retry.
                                        if ((cancel ? false : !(decryptor.EncryptKey ? false : result == 34096) ? (decryptor.EncryptKey && result == 34128) : true))
                                        {
                                            continue;
                                        }
                                        Ol.C(result, "Failed to decrypt data");
                                    }
                                    // Type 2 results are not put back into the document: they are
                                    // handed to SaveExternalData, and the element is simply
                                    // removed.
                                    if (decryptor.EncryptedDataType == 2)
                                    {
                                        if (a != null) a.FireSaveExternalData(decryptor.DecryptedData);
                                        element.ParentNode.RemoveChild(element);
                                    }
                                    else if (yW.Oi(decryptor.DecryptedNode))
                                    {
                                        element.ParentNode.ReplaceChild(decryptor.DecryptedNode, element);
                                        // Clears the decryptor's reference because the node now
                                        // belongs to the document and must not be released with
                                        // the decryptor.
                                        decryptor.DecryptedNode = null;
                                    }
                                    else if ((decryptor.EncryptedDataType == 1 ? yW.Oi(decryptor.DecryptedNodeList) : false))
                                    {
                                        // Each decrypted node is cloned and inserted before the
                                        // EncryptedData element, which keeps the original order.
                                        // The element itself is removed afterwards.
                                        node = element.ParentNode;
                                        int lastChild = decryptor.DecryptedNodeList.Length - 1;
                                        int childIndex = 0;
                                        if (childIndex <= lastChild)
                                        {
                                            lastChild ++;
                                            do
                                            {
                                                node.InsertBefore(decryptor.DecryptedNodeList[childIndex].CloneNode(true), element);
                                                childIndex ++;
                                            }
                                            while (childIndex != lastChild);
                                        }
                                        node.RemoveChild(element);
                                    }
                                }
                                finally
                                {
                                    // Runs for every element, success or error, releasing the key
                                    // data objects and the decryptor created for that element.
                                    obj = keyData;
                                    Ol.f(ref obj);
                                    keyData = (SBXMLSec.TElXMLKeyInfoSymmetricData)obj;
                                    obj = kekData;
                                    Ol.f(ref obj);
                                    kekData = (SBXMLSec.TElXMLKeyInfoSymmetricData)obj;
                                    obj = certData;
                                    Ol.f(ref obj);
                                    certData = (SBXMLSec.TElXMLKeyInfoX509Data)obj;
                                    obj = decryptor;
                                    Ol.f(ref obj);
                                    decryptor = (SBXMLEnc.TElXMLDecryptor)obj;
                                }
                            }
                            index ++;
                        }
                        while (index != last);
                    }
                }
                catch (Os)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    yW.i(ex, "Failed to decrypt data");
                }
                // The document is saved only when it still has a root element after decryption.
                if (yW.Oi(H.DocumentElement)) SaveDocument();
            }
            finally
            {
                obj = nodes;
                Ol.f(ref obj);
                nodes = (SBXMLCore.TElXMLNodeSet)obj;
                obj = H;
                Ol.f(ref obj);
                H = (SBXMLCore.TElXMLDOMDocument)obj;
            }
        }

        /// <summary>
        /// These three properties expose V(), Bm() and Bh() under their enum-typed names.
        /// </summary>
        [OE("XMLEncryptedDataType")]
        public int ad_
        {
            get
            {
                return V();
            }
        }

        [OE("XMLKeyEncryptionType")]
        public int ae_
        {
            get
            {
                return Bm();
            }
        }

        [OE("XMLKeyTransportMethod")]
        public int m
        {
            get
            {
                return Bh();
            }
        }

        public override Of.BM am()
        {
            return ICu.pn.m;
        }

        /// <summary>
        /// Loads H from the input file, or else from the input stream, or else from a stream made
        /// from the input bytes. The BeforeOpenDocument and AfterLoadDocument hooks run around the
        /// load, and p is the encoding.
        /// </summary>
        private void LoadDocument()
        {
            try
            {
                M(0, "XMLDecryptor.BeforeOpenDocument.XMLDocument", H);
                if (!Ol.h(u)) H.LoadFromFile(u, p, true);
                else
                {
                    System.IO.Stream stream;
                    if (fqe == null) stream = (System.IO.Stream)yW.i(fqf); else stream = fqe;
                    try
                    {
                        H.LoadFromStream(stream, p, true);
                    }
                    finally
                    {
                        // Only a stream created here from the byte array is released; the caller's
                        // stream stays open.
                        if (stream != fqe)
                        {
                            Object obj = stream;
                            Ol.f(ref obj);
                            stream = (System.IO.Stream)obj;
                        }
                    }
                }
                M(0, "XMLDecryptor.AfterLoadDocument.XMLDocument", H);
            }
            catch (Exception ex)
            {
                yW.i(ex, "Failed to load the file");
            }
        }

        /// <summary>
        /// Writes H to the output file, or the output stream, or else to a memory stream whose
        /// contents become v. WriteBOM is applied first.
        /// </summary>
        private void SaveDocument()
        {
            try
            {
                M(0, "XMLDecryptor.BeforeSaveDocument.XMLDocument", H);
                H.WriteBOM = N;
                if (!Ol.h(O)) H.SaveToFile(O, 0, p);
                else
                {
                    System.IO.Stream stream;
                    if (G == null) stream = new System.IO.MemoryStream();
                    else stream = G;
                    try
                    {
                        H.SaveToStream(stream, 0, p);
                        if (G == null) v = yW.l(stream);
                    }
                    finally
                    {
                        // As in LoadDocument, only the memory stream created here is released.
                        if (stream != G)
                        {
                            Object obj = stream;
                            Ol.f(ref obj);
                            stream = (System.IO.Stream)obj;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                yW.i(ex, "Failed to save the file");
            }
        }

        /// <summary>
        /// Fires DecryptionInfoNeeded with a cancel flag that starts as true. The handler may
        /// change it, and the final value is returned.
        /// </summary>
        private bool RequestDecryptionInfo()
        {
            if (a == null) return true;
            bool [] cancel = Ol.Ia(true);
            a.FireDecryptionInfoNeeded(cancel);
            return Ol.IC(cancel);
        }


        /// <summary>
        /// Descriptor for ICu. The static singleton m is returned by am(), and y constructs new
        /// instances.
        /// </summary>
        public class pn : yZ.By
        {
            internal static readonly ICu.pn m;
            
            public pn()
            {
            }

            public override Type az()
            {
                return typeof(ICu);
            }

            static pn()
            {
                m = new ICu.pn();
            }

            public override object y(object owner, object context)
            {
                return new ICu(owner, context);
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

    /// <summary>
    /// Marker types with no members. Each one only carries an Ok attribute that gives a type name.
    /// </summary>
    [Ok("XMLSignatureType")]
    public class ICj
    {
    }

    [Ok("XMLCanonicalizationMethod")]
    public class ICx
    {
    }

    [Ok("XMLSignatureMethodType")]
    public class ICk
    {
    }


    [Ok("XMLTextType")]
    public class ICE
    {
    }

    [Ok("XAdESVersionEnum")]
    public class ICD
    {
    }

    [Ok("XAdESUpgradeKinds")]
    public class ICR
    {
    }

    [Ok("XAdESCompatibilityErrors")]
    public class ICp
    {
    }

    [Ok("XMLEncryptedDataType")]
    public class ICf
    {
    }

    [Ok("XMLKeyEncryptionType")]
    public class ICT
    {
    }

    [Ok("XMLKeyTransportMethod")]
    public class ICW
    {
    }

    [Ok("XMLReferenceTargetType")]
    public class ICl
    {
    }

    [Ok("XMLDataType")]
    public class ICg
    {
    }

    /// <summary>
    /// Namespace prefix (m) and URI (W) pair. Both default to empty strings.
    /// </summary>
    [Oa("XMLNamespace", 1799, "")]
    public class ICm : OT
    {
        public string m;
        public string W;

        public override OT aQ()
        {
            return new ICm();
        }

        public override void Dv(OT source)
        {
            // Copying from anything other than an ICm calls Ol.x before any field is read.
            if (!(source is ICm)) Ol.x();
            LH((source as ICm).U());
            Lc((source as ICm).d());
        }

        public String B()
        {
            return m;
        }

        public void LH(string prefix)
        {
            m = prefix;
        }

        public String i()
        {
            return W;
        }

        public void Lc(string uri)
        {
            W = uri;
        }

        
        public ICm()
        {
            m = "";
            W = "";
        }


        
        public ICm(String prefix, String uri)
        {
            m = prefix;
            W = uri;
        }

        [System.Runtime.CompilerServices.SpecialName]

        public string U()
        {
            return B();
        }

        [System.Runtime.CompilerServices.SpecialName]

        public string d()
        {
            return i();
        }

    }

    [Ob("XMLNamespaceList", "XMLNamespace")]
    public class ICs : OW, IList
    {
        
        public override OW aI()
        {
            return new ICs();
        }

        public override OT ay()
        {
            return new ICm();
        }

        public ICm P(int index)
        {
            return (ICm)(j(index));
        }
               
        public ICs()
        {
        }
       
        public override void av()
        {
            base.av();
        }
        
        public override void DI(OW source)
        {
            // Only another ICs may be copied in; other sources go to Ol.x before the base copy.
            if (!(source is ICs)) Ol.x();
            base.DI(source);
        }
    }


}
