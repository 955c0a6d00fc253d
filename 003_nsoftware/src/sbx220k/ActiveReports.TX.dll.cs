/*
 * Loads an XML document, finds its signature elements and checks each signature and its
 * references, keeping the parsed results in a typed signature collection. b parses the main
 * document drs: for each element node it adds one TElXMLVerifier to eyr and one signature to dvm,
 * and hooks V to resolve references from drz entries. f then runs d for each index, so eyr and dvm
 * must stay in step. d resolves the signer certificate, finds the data for each reference in the
 * separate data document eys or in drs, validates, and writes a numeric status into the signature.
 * The data document comes from eyt, eyu or B and is loaded by n, or read as raw bytes by t.
 */
using System;
using System.ComponentModel;
namespace sbx220k
{
    /// <summary>
    ///   <para>A collection of <see cref="T:SBXAdES.TElXAdESSignature" /> objects, representing the parsed XAdES signatures.</para>
    /// </summary>
    [Im("XAdESSignatureList", "XAdESSignature")]
    public class bYI : bYG
    {
        /// <summary>
        ///   <para>Creates a new instance of the current .NET type.</para>
        /// </summary>
        /// <returns>
        ///   <para>A new instance of the current class.</para>
        /// </returns>
        public override jk DF() => new bYI();
        /// <summary>
        ///   <para>Creates a single instance of <see cref="T:SBXAdES.TElXAdESSignature" />.</para>
        /// </summary>
        /// <returns>
        ///   <para>A new <see cref="T:SBXAdES.TElXAdESSignature" /> object.</para>
        /// </returns>
        public override jf DK() => new bYN();
        /// <summary>
        ///  <para>Copies the data from the passed collection into this collection.</para>
        /// </summary>
        /// <param name="source">
        ///  <para>The collection that is assigned to the current collection.</para>
        /// </param>
        public override void aC(jk source)
        {
            // A source that is not a bYI, including null (the `is` test is false for null), goes
            // to jV.M() before the base copy runs.
            if (!(source is bYI))
                jV.M();
            base.aC(source);
        }
        public bYI()
        {
        }
    }
    /// <summary>
    ///     <para>Processes an input document for the purpose of XML signature verification.</para>
    /// </summary>
    public class bYj : GI
    {
        /// <summary>
        ///   <para>Determines which name should be used for the attribute that stores XML element identifiers.</para>
        /// </summary>
        protected string eyp;
        /// <summary>
        ///   <para>Determines the namespace URI of resolvable XML attributes containing element identifiers.</para>
        /// </summary>
        protected string eyq;
        /// <summary>
        ///   <para>Used internally to operate the signature verifier collection.</para>
        /// </summary>
        protected System.Collections.ArrayList eyr;
        /// <summary>
        ///   <para>Holds the XML data document.</para>
        /// </summary>
        protected SBXMLCore.TElXMLDOMDocument eys;
        /// <summary>
        ///   <para>Stores the data filename applied to the current component.</para>
        /// </summary>
        protected string eyt;
        /// <summary>
        ///   <para>This property contains the data stream.</para>
        /// </summary>
        protected System.IO.Stream eyu;
        /// <summary>
        ///   <para>Stores the data buffer.</para>
        /// </summary>
        protected byte[] B;
        /// <summary>
        ///   <para>Describes the type of the data being signed.</para>
        /// </summary>
        protected string eyv;
        /// <summary>
        ///   <para>Determines the URI of the external resource being signed.</para>
        /// </summary>
        protected string eyw;
        /// <summary>
        ///   <para>Fires when the component encounters a &lt;c&gt;Reference&lt;/c&gt; that refers to other elements of the document.</para>
        /// </summary>
        /// <param name="sender">
        ///   <para>The current event sender.</para>
        /// </param>
        /// <param name="reference">
        ///   <para>The &lt;c&gt;Reference&lt;/c&gt; being resolved.</para>
        /// </param>
        protected void V(object sender, string uri, SBXMLSec.TElXMLReference reference)
        {
            // Binds the reference being resolved to a drz entry in three steps: find the sender's
            // index in eyr, find the reference's position in the sender's own list, then pick the
            // drz entry at that position among the entries tagged with that sender's index.
            SBXMLSec.TElXMLReferenceList references;
            int verifierIndex, last, i;
            // A TElXMLSigner sender is not looked up in eyr, so its index stays -1 and only drz
            // entries whose Lu() is -1 can match it.
            if (sender is SBXMLSig.TElXMLSigner)
            {
                references = ((SBXMLSig.TElXMLSigner) sender).References;
                verifierIndex = -1;
            }
            else
            {
                references = ((SBXMLSig.TElXMLVerifier) sender).References;
                verifierIndex = -1;
                // The do-while with last raised by one visits i from 0 to Count-1 and is skipped
                // for an empty list; a verifier missing from eyr keeps index -1, as a signer does.
                last = eyr.Count - 1;
                i = 0;
                if (i <= last)
                {
                    last++;
                    do
                    {
                        // Matching is by reference identity, so the exact verifier object that
                        // raised the event must still be in eyr.
                        if (eyr[i] == sender)
                        {
                            verifierIndex = i;
                            break;
                        }
                        i++;
                    }
                    while (i != last);
                }
            }
            int referenceIndex = -1;
            last = references.Count - 1;
            i = 0;
            if (i <= last)
            {
                last++;
                do
                {
                    // A reference not found in the sender's list leaves referenceIndex at -1.
                    // Decrementing then never reaches 0, so no entry matches and the method
                    // returns below.
                    if (references[i] == reference)
                    {
                        referenceIndex = i;
                        break;
                    }
                    i++;
                }
                while (i != last);
            }
            // referenceIndex counts down once for each entry tagged with the sender's index, so
            // reference k binds to the k-th such entry. Example: tags [0, 1, 0, 0] and reference 1
            // of verifier 0: at i=0 it drops to 0, i=1 is skipped, and at i=2 it matches, so
            // entryIndex is 2.
            int entryIndex = -1;
            last = drz.get_Count() - 1;
            i = 0;
            if (i <= last)
            {
                last++;
                do
                {
                    if (drz.q(i).Lu() == verifierIndex)
                    {
                        if (referenceIndex == 0)
                        {
                            entryIndex = i;
                            break;
                        }
                        referenceIndex--;
                    }
                    i++;
                }
                while (i != last);
            }
            // Returns with nothing resolved when no entry matched, or when the index is not below
            // drz's count.
            if (entryIndex >= 0 ? entryIndex >= drz.get_Count() : true)
                return;
            // DN is given the entry index and the URI before the entry is read, and drz's count is
            // checked again after that call.
            DN(entryIndex, uri);
            if (entryIndex >= drz.get_Count())
                return;
            // A reference is resolved in one of two ways: when jV.V(entry.LM()) is false, LM()
            // names an element of drs that bYf.V finds using drx; otherwise the entry's raw bytes
            // from LD() are supplied.
            bYL entry = drz.q(entryIndex);
            if (!jV.V(entry.LM()))
            {
                SBXMLCore.TElXMLDOMElement element = bYf.V(drs, entry.LM(), drx);
                // Only the signer path (verifierIndex below 0) sends a missing element to jV.n
                // with the not-found message. For a verifier, a missing element just leaves
                // URINode null.
                if (verifierIndex >= 0 ? false : !(element != null))
                    jV.n(39845896, "XML element not found: " + entry.LM());
                reference.URINode = element;
                // Only on the signer path, and only when jV.V(entry.Lf()) is false, is bYf.L
                // applied to write Lf() with the eyp/eyq attribute name and namespace. It is
                // applied only when jV.V of bYf.n(element, eyp, eyq) is true.
                if (!(verifierIndex < 0 && !jV.V(entry.Lf())) ? false : jV.V(bYf.n(element, eyp, eyq)))
                    bYf.L(element, entry.Lf(), eyp, eyq);
            }
            else
            {
                // A null LD() counts as length 0. Non-empty data is cloned into URIData so the
                // reference does not share the entry's array; otherwise EmptyURIData is copied,
                // but only when the entry's G has it set.
                byte[] data = entry.LD();
                int dataLength;
                if (data != null)
                    dataLength = data.Length;
                else
                {
                    dataLength = 0;
                }
                if (dataLength > 0)
                    reference.URIData = SBBufferUtils.__Global.CloneArray(entry.LD());
                else if (entry.G.EmptyURIData)
                    reference.EmptyURIData = entry.G.EmptyURIData;
            }
        }
        /// <summary>
        /// Hook called from V with the chosen drz index and URI; the base body only calls jV.u(),
        /// so any real handling comes from an override.
        /// </summary>
        protected virtual void DN(int index, string uri) => jV.u();
        /// <summary>
        ///   <para>This method receives the results of reference validation.</para>
        /// </summary>
        /// <param name="signatureIndex">
        ///   <para>The index of the signature.</para>
        /// </param>
        /// <param name="referenceID">
        ///   <para>The &lt;c&gt;ID&lt;/c&gt; property of the &lt;c&gt;Reference&lt;/c&gt; element being verified.</para>
        /// </param>
        /// <param name="referenceURI">
        ///   <para>The &lt;c&gt;URI&lt;/c&gt; property of the &lt;c&gt;Reference&lt;/c&gt; element being verified.</para>
        /// </param>
        /// <param name="referenceType">
        ///   <para>The &lt;c&gt;Type&lt;/c&gt; property of the &lt;c&gt;Reference&lt;/c&gt; element being verified.</para>
        /// </param>
        /// <param name="valid">
        ///   <para>Determines whether the reference has been checked as correct.</para>
        /// </param>
        protected virtual void F(int signatureIndex, string referenceID, string referenceURI, string referenceType, bool valid) => jV.u();
        /// <summary>
        ///   <para>Loads the input XML document.</para>
        /// </summary>
        protected void J()
        {
            // The main document drs comes from dsx when jV.V(dsx) is false. Otherwise it comes
            // from the dsy stream, or from a stream that Hf.Y builds over dsz when dsy is null.
            bYj self = this;
            try
            {
                // The hooks around the load both receive drs, so the before-hook can set up the
                // document before it is filled.
                self.d(0, dsw + ".BeforeOpenDocument.XMLDocument", drs);
                if (!jV.V(dsx))
                    drs.LoadFromFile(dsx, drt, drv);
                else
                {
                    System.IO.Stream stream;
                    if (dsy == null)
                        stream = Hf.Y(dsz);
                    else
                        stream = dsy;
                    try
                    {
                        drs.LoadFromStream(stream, drt, drv);
                    }
                    finally
                    {
                        // Only a stream created here is passed to jV.p; a caller-supplied dsy is
                        // left as it is, and this also holds when the load throws.
                        if (stream != dsy)
                        {
                            object obj = stream;
                            jV.p(ref obj);
                            stream = (System.IO.Stream) obj;
                        }
                    }
                }
                self.d(0, dsw + ".AfterLoadDocument.XMLDocument", drs);
                // When drw is set, bYf.dI is applied to the loaded document before the method
                // returns.
                if (drw)
                    bYf.dI(drs);
            }
            catch (System.Exception ex)
            {
                // Any exception from the hooks, the load or bYf.dI is passed to Hf.b together with
                // the message.
                Hf.b(ex, "Failed to load the file");
            }
        }
        /// <summary>
        ///   <para>This method saves the document to the document's filename or stream.</para>
        /// </summary>
        protected void h()
        {
            // Saves drs to dta when jV.V(dta) is false, otherwise to dtb. With no dtb, it saves to
            // a temporary MemoryStream whose bytes end up in dtc.
            bYj self = this;
            try
            {
                // WriteBOM is set from dru before the before-save hook, so the hook sees the final
                // setting.
                drs.WriteBOM = dru;
                self.d(0, dsw + ".BeforeSaveDocument.XMLDocument", drs);
                if (!jV.V(dta))
                {
                    drs.SaveToFile(dta, 0, drt);
                }
                else
                {
                    System.IO.Stream stream;
                    if (dtb == null)
                        stream = new System.IO.MemoryStream();
                    else
                        stream = dtb;
                    try
                    {
                        drs.SaveToStream(stream, 0, drt);
                        // dtc is filled only when no caller stream was given. Hf.M reads the bytes
                        // while the temporary stream is still open, because the finally block
                        // hands it to jV.p afterwards.
                        if (dtb == null)
                            dtc = Hf.M(stream);
                    }
                    finally
                    {
                        if (stream != dtb)
                        {
                            object obj = stream;
                            jV.p(ref obj);
                            stream = (System.IO.Stream) obj;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures from the hook or the save are passed to Hf.b with the message.
                Hf.b(ex, "Failed to save the file");
            }
        }
        /// <summary>
        ///   <para>Called by the component to prepare the signature verifier.</para>
        /// </summary>
        /// <param name="verifier">
        ///   <para>The signature verifier component.</para>
        /// </param>
        protected virtual void Di(SBXMLSig.TElXMLVerifier verifier) => verifier.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(V);
        /// <summary>
        ///   <para>Releases the internal verifier list.</para>
        /// </summary>
        protected void A()
        {
            // Tears down every verifier in eyr and then empties the list, which also makes any
            // index taken from b meaningless until b runs again.
            int last = eyr.Count - 1;
            int i = 0;
            if (i <= last)
            {
                last++;
                do
                {
                    SBXMLSig.TElXMLVerifier verifier = eyr[i] as SBXMLSig.TElXMLVerifier;
                    SBXMLAdESIntf.TElXAdESProcessor processor = verifier.XAdESProcessor;
                    // The processor is detached from its verifier, and the list slot is nulled,
                    // before either object goes to jV.p.
                    verifier.XAdESProcessor = null;
                    eyr[i] = null;
                    object obj = processor;
                    jV.p(ref obj);
                    processor = (SBXMLAdESIntf.TElXAdESProcessor) obj;
                    obj = verifier;
                    jV.p(ref obj);
                    verifier = (SBXMLSig.TElXMLVerifier) obj;
                    i++;
                }
                while (i != last);
            }
            // Clearing is needed because the slots were only nulled, not removed; without it eyr
            // would still count the old entries.
            eyr.Clear();
        }
        /// <summary>
        ///   <para>Parses the input document for signatures.</para>
        /// </summary>
        protected void b()
        {
            // All per-document lists and the verifiers from a previous parse are reset first, so
            // results from an earlier document are not mixed with the new ones.
            bYj self = this;
            dtt.Clear();
            dtu.Clear();
            dtv.Clear();
            dvm.Clear();
            dvp.Clear();
            ((GI) self).A();
            self.A();
            // bYf.dd supplies the signature nodes of drs; the node set goes to jV.p in the finally
            // block even when parsing throws.
            SBXMLCore.TElXMLNodeSet signatureNodes = bYf.dd(drs);
            int last, i;
            SBXMLCore.TElXMLDOMNode node;
            SBXMLSig.TElXMLVerifier verifier;
            bYd signature;
            SBXMLAdESIntf.TElXAdESVerifier xadesVerifier;
            object obj;
            try
            {
                if (signatureNodes != null)
                {
                    last = signatureNodes.Count - 1;
                    i = 0;
                    if (i <= last)
                    {
                        last++;
                        do
                        {
                            node = signatureNodes[i];
                            // Nodes that are not elements add neither a verifier nor a signature.
                            // The node index i passed to q and p then equals the eyr index only
                            // while every earlier node was an element.
                            if (!(node is SBXMLCore.TElXMLDOMElement))
                            {
                            }
                            else
                            {
                                // The verifier joins eyr before Di and Load run, so it is listed
                                // even when they throw; those exceptions go to Hf.b with the
                                // message.
                                verifier = new SBXMLSig.TElXMLVerifier((System.ComponentModel.Component) null);
                                eyr.Add(verifier);
                                try
                                {
                                    Di(verifier);
                                    verifier.Load(node as SBXMLCore.TElXMLDOMElement);
                                }
                                catch (System.Exception ex)
                                {
                                    Hf.b(ex, "Failed to load signature data");
                                }
                                signature = new bYN();
                                try
                                {
                                    signature.V(node.NodeName);
                                    if (verifier != null)
                                    {
                                        self.E(verifier, signature);
                                        self.q(i, verifier.References);
                                        signature.q = verifier.Signature.Objects;
                                        signature.C = verifier.SignatureCompliance;
                                        // G is rebuilt from the low three bits of SignatureType
                                        // only. For example, 5 gives 1 + 4 = 5, while 13 also
                                        // gives 5 because bit 8 is not copied.
                                        signature.G = 0;
                                        if ((1 & verifier.SignatureType) > 0)
                                            signature.G = signature.G + 1;
                                        if ((2 & verifier.SignatureType) > 0)
                                            signature.G = signature.G + 2;
                                        if ((4 & verifier.SignatureType) > 0)
                                            signature.G = signature.G + 4;
                                    }
                                    xadesVerifier = verifier.XAdESProcessor;
                                    if (xadesVerifier != null)
                                    {
                                        self.W(xadesVerifier, signature);
                                        self.V(xadesVerifier);
                                        self.p(i, xadesVerifier);
                                    }
                                }
                                catch (System.Exception)
                                {
                                    obj = signature;
                                    jV.p(ref obj);
                                    signature = (bYd) obj;
                                    throw;
                                }
                                // Each element node thus adds exactly one verifier to eyr and one
                                // signature to dvm, the pairing that d relies on when it reads
                                // both at the same index.
                                dvm.J(signature);
                            }
                            i++;
                        }
                        while (i != last);
                    }
                }
            }
            finally
            {
                obj = signatureNodes;
                jV.p(ref obj);
                signatureNodes = (SBXMLCore.TElXMLNodeSet) obj;
            }
            // dve is false right after parsing; f sets it back to true before validating.
            dve = false;
            av("SignaturesLoaded", "");
        }
        /// <summary>
        ///   <para>Validates the signature and all references.</para>
        /// </summary>
        /// <param name="index">
        ///   <para>The zero-based index of the signature being validated.</para>
        /// </param>
        /// <param name="autoRef">
        ///   <para>Specifies whether to enable the auto-resolving of references.</para>
        /// </param>
        protected void d(int index, bool autoRef)
        {
            // Validates the pair at index: find the signer certificate, let D decide whether to go
            // on, resolve reference data, check the signature value and then each reference, and
            // finally run XAdES or chain checks. The outcome is stored in the signature's A field.
            bYj self = this;
            SBXMLSec.TElXMLKeyInfoHMACData hmacData = null;
            // eyr and dvm are read at the same index. dvo is set here too, and W reads its C field
            // to name the signature kind.
            SBXMLSig.TElXMLVerifier verifier = eyr[index] as SBXMLSig.TElXMLVerifier;
            SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
            dvo = dvm.DR(index);
            bYd signature = ((bYG) (object) dvm).J(index);
            // oi() is called on the signature before any new result is written to it.
            signature.oi();
            ZR certEntry = null;
            SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
            SBX509.TElX509Certificate certificate = null;
            // The XAdES signer certificate is used only when the processor is a TElXAdESVerifier
            // that IsEnabled; a found certificate sets dsh through O and looks up certEntry in
            // dtt.
            if (!(verifier.XAdESProcessor != null && verifier.XAdESProcessor is SBXMLAdESIntf.TElXAdESVerifier) ? false : verifier.XAdESProcessor.IsEnabled)
            {
                certificate = verifier.XAdESProcessor.GetSignerCertificate();
                if (certificate != null)
                {
                    signature.dsh = self.O(certificate);
                    certEntry = dtt.b(signature.dsh);
                }
            }
            // Only the first X509Data item in KeyInfo is kept; later items are ignored.
            int last = verifier.Signature.KeyInfo.Count - 1;
            int i = 0;
            if (i <= last)
            {
                last++;
                do
                {
                    if (verifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data)
                    {
                        x509Data = verifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoX509Data;
                        break;
                    }
                    i++;
                }
                while (i != last);
            }
            SBCustomCertStorage.TElCertificateLookup lookup;
            int certIndex;
            object obj;
            // KeyInfo is consulted only when X509Data exists and the XAdES step produced no
            // certificate entry.
            if (x509Data == null ? false : !(certEntry != null))
            {
                // An embedded certificate is preferred. Otherwise the storage is used: the
                // certificate at the index get_Chains(0) returns when chains exist, else the
                // storage's first certificate.
                if (x509Data.Certificate != null)
                    certificate = x509Data.Certificate;
                else if (x509Data.CertStorage == null ? false : x509Data.CertStorage.Count > 0)
                    if (x509Data.CertStorage.ChainCount > 0)
                        certificate = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)];
                    else
                        certificate = x509Data.CertStorage[0];
                // True only for a non-null certificate whose PublicKeyAlgorithm is one of 0, 12,
                // 11, 4, 23, 25, 24, 26 or 21; such a certificate is mapped directly. A null
                // certificate or any other value leads to the storage lookup.
                if (certificate == null ? false : !(!(!(!(!(!(!(certificate.PublicKeyAlgorithm != 0 ? certificate.PublicKeyAlgorithm == 12 : true) ? certificate.PublicKeyAlgorithm == 11 : true) ? certificate.PublicKeyAlgorithm == 4 : true) ? certificate.PublicKeyAlgorithm == 23 : true) ? certificate.PublicKeyAlgorithm == 25 : true) ? certificate.PublicKeyAlgorithm == 24 : true) ? certificate.PublicKeyAlgorithm == 26 : true) ? certificate.PublicKeyAlgorithm == 21 : true)
                {
                    signature.dsh = self.O(certificate);
                    certEntry = dtt.b(signature.dsh);
                }
                else
                {
                    // Issuer and serial number take precedence over SKI. The first index FindFirst
                    // returns from dtq, after oU, is mapped to an entry by dti.b. With neither
                    // identifier, certEntry stays null.
                    lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase) null);
                    try
                    {
                        if (x509Data.IssuerSerialCount > 0)
                        {
                            lookup.Criteria = 1025;
                            lookup.IssuerRDN.Assign(x509Data[0]);
                            lookup.SerialNumber = SBBufferUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
                            lookup.Options = 3;
                            self.oU();
                            certIndex = dtq.FindFirst(lookup);
                            certEntry = dti.b(certIndex);
                        }
                        else if (x509Data.SKICount > 0)
                        {
                            lookup.Criteria = 128;
                            lookup.SubjectKeyIdentifier = SBBufferUtils.__Global.CloneArray(x509Data.get_SKIs(0));
                            lookup.Options = 3;
                            self.oU();
                            certIndex = dtq.FindFirst(lookup);
                            certEntry = dti.b(certIndex);
                        }
                    }
                    finally
                    {
                        obj = lookup;
                        jV.p(ref obj);
                        lookup = (SBCustomCertStorage.TElCertificateLookup) obj;
                    }
                }
            }
            // The entry's details are copied onto the signature before D runs, so D sees them
            // through TN, Ta and TD.
            if (certEntry != null)
            {
                signature.dsj = certEntry.RR();
                signature.dsi = certEntry.Rb();
                signature.N = certEntry.bj();
                ((Gj) signature).a = certEntry.RL();
            }
            // validateChain starts true only when a XAdES processor is attached. Both flags go to
            // D through jV.js and are read back with jV.jo after the call.
            bool validate = true;
            bool validateChain = verifier.XAdESProcessor != null;
            bool[] validateRef = jV.js(validate);
            bool[] validateChainRef = jV.js(validateChain);
            // D receives the best identity known, in this order: the entry's details, the first
            // issuer DN and serial, the first SKI, or empty values. The fifth argument tells
            // whether a certificate entry was found.
            if (certEntry != null)
                D(index, signature.TN(), signature.Ta(), signature.TD(), certEntry != null, validateRef, validateChainRef);
            else if (x509Data == null)
                D(index, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, validateRef, validateChainRef);
            else if (x509Data.IssuerSerialCount > 0)
                D(index, x509Data[0].SaveToDNString(), x509Data.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), false, validateRef, validateChainRef);
            else if (x509Data.SKICount > 0)
                D(index, "", SBUtils.__Global.EmptyArray(), x509Data.get_SKIs(0), false, validateRef, validateChainRef);
            else
                D(index, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, validateRef, validateChainRef);
            validate = jV.jo(validateRef);
            validateChain = jV.jo(validateChainRef);
            // When validate comes back false, A is set to 3 without a certificate entry or 1 with
            // one. dve is cleared and the remaining steps are skipped.
            if (!validate)
            {
                if (certEntry == null)
                    ((Gj) signature).A = 3;
                else
                    ((Gj) signature).A = 1;
                dve = false;
                return;
            }
            SBXMLSec.TElXMLReference reference;
            string uri, elementId;
            if (autoRef)
            {
                bool noData;
                // noData holds only when jV.V(eyt) is true, eyu is null and B is null or empty;
                // jV.n then gets the message.
                if (!jV.V(eyt) ? false : eyu == null)
                {
                    byte[] data = B;
                    int dataLength;
                    if (data != null)
                        dataLength = data.Length;
                    else
                    {
                        dataLength = 0;
                    }
                    noData = dataLength == 0;
                }
                else
                    noData = false;
                if (noData)
                    jV.n(1048578, "Neither data filename nor a data stream have been provided");
                // A file name for which jV.V is false together with a non-null eyu is also sent to
                // jV.n.
                if (jV.V(eyt) ? false : !(eyu == null))
                    jV.n(1048578, "Either data filename or data stream should be specified, but not both");
                if (jV.V(eyt) ? false : !System.IO.File.Exists(eyt))
                    jV.n(39845890, "Data file does not exist");
                // For the xml data type, n parses eyt, eyu or B into eys. For other types eys is
                // replaced by an empty document, and t reads bytes into B only when eyt or eyu
                // supplies them; otherwise B is used as given.
                if (self.X())
                    self.n();
                else
                {
                    obj = eys;
                    jV.p(ref obj);
                    eys = (SBXMLCore.TElXMLDOMDocument) obj;
                    eys = new SBXMLCore.TElXMLDOMDocument();
                    if (jV.V(eyt) ? eyu != null : true)
                        self.t();
                }
                last = verifier.References.Count - 1;
                i = 0;
                if (i <= last)
                {
                    last++;
                    do
                    {
                        reference = verifier.References[i];
                        // Resolved references are skipped, with one exception. When the Signature
                        // element's parent is the document itself, and jV.V holds for both eyw and
                        // the URI, the reference is re-pointed at the data document below.
                        if (!reference.IsURIResolved() ? false : !(verifier.Signature.XMLElement.ParentNode is SBXMLCore.TElXMLDOMDocument && jV.V(eyw) && jV.V(reference.URI)))
                        {
                        }
                        else if (jV.V(eyw) || SBStrUtils.__Global.StringStartsWith(reference.URI, eyw))
                        {
                            if (!jV.V(eyw))
                            {
                                string referenceUri = reference.URI;
                                int start = 0;
                                string prefix = eyw;
                                int prefixLength;
                                if (prefix != null)
                                    prefixLength = prefix.Length;
                                else
                                {
                                    prefixLength = 0;
                                }
                                int offset = start + prefixLength;
                                string fullUri = reference.URI;
                                int fullUriLength;
                                if (fullUri != null)
                                    fullUriLength = fullUri.Length;
                                else
                                {
                                    fullUriLength = 0;
                                }
                                string resourceUri = eyw;
                                int resourceUriLength;
                                if (resourceUri != null)
                                    resourceUriLength = resourceUri.Length;
                                else
                                {
                                    resourceUriLength = 0;
                                }
                                // The substring starts at the prefix length and runs for the URI
                                // length minus the prefix length. For example, a prefix of length
                                // 5 on a URI of length 9 leaves the last 4 characters.
                                uri = SBStrUtils.__Global.StringSubstring(referenceUri, offset, fullUriLength - resourceUriLength);
                            }
                            else
                                uri = reference.URI;
                            // An empty local URI means the whole data: eys's root element when one
                            // was loaded, otherwise a copy of B, which is the case for raw or
                            // base64 data.
                            if (SBStrUtils.__Global.StringIsEmpty(uri))
                            {
                                if (eys.DocumentElement != null)
                                    reference.URINode = eys.DocumentElement;
                                else
                                    reference.URIData = SBBufferUtils.__Global.CloneArray(B);
                            }
                            else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(uri, out elementId))
                            {
                                reference.URINode = SBXMLUtils.__Global.FindElementById(eys.DocumentElement, elementId, eyp, eyq);
                                if (reference.URINode == null)
                                {
                                    reference.URINode = SBXMLUtils.__Global.FindElementById(eys.DocumentElement, elementId);
                                    if (reference.URINode == null)
                                        reference.URINode = SBXMLUtils.__Global.FindElementById(eys.DocumentElement, elementId, "*");
                                }
                            }
                        }
                        i++;
                    }
                    while (i != last);
                }
            }
            // Second pass over references that are still unresolved: unless they belong to the
            // detached eyw prefix under autoRef, they are resolved against drs with the same
            // empty-URI and three-step id rules.
            last = verifier.References.Count - 1;
            i = 0;
            if (i <= last)
            {
                last++;
                do
                {
                    reference = verifier.References[i];
                    if (reference.IsURIResolved())
                    {
                    }
                    else if (!(autoRef && !jV.V(eyw) && SBStrUtils.__Global.StringStartsWith(reference.URI, eyw)))
                    {
                        uri = reference.URI;
                        if (SBStrUtils.__Global.StringIsEmpty(uri))
                            reference.URINode = drs.DocumentElement;
                        else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(uri, out elementId))
                        {
                            reference.URINode = SBXMLUtils.__Global.FindElementById(drs.DocumentElement, elementId, eyp, eyq);
                            if (reference.URINode == null)
                            {
                                reference.URINode = SBXMLUtils.__Global.FindElementById(drs.DocumentElement, elementId);
                                if (reference.URINode == null)
                                    reference.URINode = SBXMLUtils.__Global.FindElementById(drs.DocumentElement, elementId, "*");
                            }
                        }
                    }
                    i++;
                }
                while (i != last);
            }
            // B is replaced with jV.A() only under autoRef and only when eyt or eyu supplied the
            // data; bytes set directly through n(byte[]) remain for the next signature.
            if (!autoRef ? false : jV.V(eyt) ? eyu != null : true)
                B = jV.A();
            bYf.d(verifier.References, drz, true);
            if (!validate)
            {
                ((Gj) signature).A = 1;
                dve = false;
                return;
            }
            // For SignatureMethodType 1, an HMAC key-data object holding a copy of Q is attached
            // as KeyData, and it is detached and released after validation.
            if (verifier.SignatureMethodType == 1)
            {
                hmacData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
                hmacData.Key.Key = SBBufferUtils.__Global.CloneArray(Q);
                verifier.KeyData = hmacData;
            }
            bool valid;
            SBCustomCertStorage.TElMemoryCertStorage storage;
            try
            {
                // Validation first uses a temporary storage holding only the resolved certificate.
                // It falls back to dtq, after oU, when that fails or no certificate was found. A
                // becomes 0 on success, 2 on failure, and 4 if any step throws, including the
                // before-hook.
                self.d(0, dsw + ".BeforeValidateSignature.XMLVerifier", verifier);
                valid = false;
                if (certificate != null)
                {
                    storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
                    try
                    {
                        storage.Add(certificate, false);
                        valid = verifier.ValidateSignature(storage);
                    }
                    finally
                    {
                        obj = storage;
                        jV.p(ref obj);
                        storage = (SBCustomCertStorage.TElMemoryCertStorage) obj;
                    }
                }
                if (!valid)
                {
                    self.oU();
                    valid = verifier.ValidateSignature(dtq);
                }
                if (valid)
                    ((Gj) signature).A = 0;
                else
                    ((Gj) signature).A = 2;
            }
            catch (System.Exception)
            {
                ((Gj) signature).A = 4;
            }
            if (verifier.SignatureMethodType == 1)
            {
                verifier.KeyData = null;
                obj = hmacData;
                jV.p(ref obj);
                hmacData = (SBXMLSec.TElXMLKeyInfoHMACData) obj;
            }
            // Signer details are refreshed from the verifier's SignerCertificate after validation;
            // without one they are reset to -1 and empty values.
            if (verifier.SignerCertificate != null)
            {
                signature.dsh = self.O(verifier.SignerCertificate);
                certEntry = dtt.b(signature.dsh);
                signature.dsj = certEntry.RR();
                signature.dsi = certEntry.Rb();
                signature.N = certEntry.bj();
                ((Gj) signature).a = certEntry.RL();
            }
            else
            {
                signature.dsh = -1;
                signature.dsj = "";
                signature.dsi = "";
                signature.N = jV.A();
                ((Gj) signature).a = jV.A();
            }
            // References are checked only after the signature value passed. Each result goes to F
            // with its loop index; any failure sets A to 5, but the loop still reports the
            // remaining references.
            if (((Gj) signature).A == 0)
            {
                self.d(0, dsw + ".BeforeValidateReference.XMLVerifier", verifier);
                last = verifier.References.Count - 1;
                i = 0;
                if (i <= last)
                {
                    last++;
                    do
                    {
                        if (verifier.References[i] != null)
                        {
                            valid = verifier.ValidateReference(verifier.References[i]);
                            F(i, verifier.References[i].ID, verifier.References[i].URI, verifier.References[i].RefType, valid);
                            if (!valid)
                                ((Gj) signature).A = 5;
                        }
                        i++;
                    }
                    while (i != last);
                }
            }
            // With a XAdES processor and a passing status, the four-argument W is first run with
            // both flags false when signature.M() holds, and a false result sets A to 2. Without a
            // processor, the two-argument W still runs with the null processor.
            if (xadesVerifier != null)
            {
                self.d(0, dsw + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
                if (((Gj) signature).A == 0)
                {
                    self.W(xadesVerifier, signature);
                    if (!signature.M() ? false : !self.W(xadesVerifier, index, signature, false, false))
                        ((Gj) signature).A = 2;
                }
            }
            else
                self.W(xadesVerifier, signature);
            // S receives the status before any chain or XAdES validation below, so a later change
            // to A is not reported through S.
            S(index, signature.TN(), signature.Ta(), signature.TD(), ((Gj) signature).A);
            if (((Gj) signature).A == 0)
            {
                // Chain validation is refused for the plain XMLVerifier component; jV.n is called
                // when validateChain is still set after D.
                if (!validateChain ? false : dsw == "XMLVerifier")
                    jV.n(1048578, "Certificate chain validation is not supported");
                // XAdES validation runs with validateChain passed on. Otherwise, chain checking
                // alone goes to C with the KeyInfo certificates collected in a temporary storage.
                // oj runs in finally, so it follows oQ even when the check throws.
                if (signature.M())
                {
                    self.d(0, dsw + ".BeforeVerifyXAdES.XMLVerifier", verifier);
                    self.d(0, dsw + ".BeforeVerifyXAdES.XAdESVerifier", xadesVerifier);
                    self.oQ();
                    try
                    {
                        self.W(xadesVerifier, index, signature, validateChain, true);
                    }
                    finally
                    {
                        self.oj();
                    }
                }
                else if (validateChain)
                {
                    self.oQ();
                    storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
                    try
                    {
                        verifier.Signature.KeyInfo.ExtractAllCertificates(storage);
                        self.C(index, signature, verifier.SignerCertificate, storage);
                    }
                    finally
                    {
                        obj = storage;
                        jV.p(ref obj);
                        storage = (SBCustomCertStorage.TElMemoryCertStorage) obj;
                        self.oj();
                    }
                }
            }
            // One failed signature or a non-zero dsk clears dve for the whole run.
            if (((Gj) signature).A != 0 || signature.dsk != 0)
                dve = false;
        }
        /// <summary>
        ///   <para>Validates the signature and references for all the signatures contained in the document.</para>
        /// </summary>
        /// <param name="autoRef">
        ///   <para>Specifies whether the component should perform automatic reference resolution.</para>
        /// </param>
        protected void f(bool autoRef)
        {
            // dve starts true and is cleared by any d call that records a failure. An exception
            // from d ends the loop, so the signatures after it are not validated in that run.
            bYj self = this;
            dve = true;
            // The validator is created for this run only: it goes to duq.E before the loop, and in
            // finally to duq.p and then jV.p.
            drb = new SBCertValidator.TElX509CertificateValidator();
            try
            {
                duq.E(drb);
                int last = eyr.Count - 1;
                int i = 0;
                if (i <= last)
                {
                    last++;
                    do
                    {
                        self.d(i, autoRef);
                        i++;
                    }
                    while (i != last);
                }
            }
            finally
            {
                duq.p(drb);
                object obj = drb;
                jV.p(ref obj);
                drb = (SBCertValidator.TElX509CertificateValidator) obj;
            }
        }
        /// <summary>
        ///   <para>Loads the data document.</para>
        /// </summary>
        protected void n()
        {
            // Loads the data document eys as J loads drs: from eyt when jV.V(eyt) is false, else
            // from eyu, or from a stream that Hf.Y builds over B when eyu is null.
            bYj self = this;
            try
            {
                self.d(0, dsw + ".BeforeLoadDocument.DataDocument", eys);
                if (!jV.V(eyt))
                    eys.LoadFromFile(eyt, drt, drv);
                else
                {
                    System.IO.Stream stream;
                    if (eyu == null)
                        stream = Hf.Y(B);
                    else
                        stream = eyu;
                    try
                    {
                        eys.LoadFromStream(stream, drt, drv);
                    }
                    finally
                    {
                        // Only the stream built over B goes to jV.p; eyu belongs to the caller and
                        // stays open.
                        if (stream != eyu)
                        {
                            object obj = stream;
                            jV.p(ref obj);
                            stream = (System.IO.Stream) obj;
                        }
                    }
                }
                self.d(0, dsw + ".AfterLoadDocument.DataDocument", eys);
                // drw applies the same bYf.dI pass to the data document as J applies to drs.
                if (drw)
                    bYf.dI(eys);
            }
            catch (System.Exception ex)
            {
                Hf.b(ex, "Failed to load data");
            }
        }
        /// <summary>
        ///   <para>Loads data for signing or validation.</para>
        /// </summary>
        protected void t()
        {
            // Reads raw data bytes into B: from a stream that Hf.d opens on eyt, which is released
            // in finally, or from eyu, which is left open. With neither, B keeps its current
            // value.
            try
            {
                System.IO.Stream stream;
                if (!jV.V(eyt))
                {
                    stream = Hf.d(eyt);
                    try
                    {
                        B = Hf.M(stream);
                    }
                    finally
                    {
                        object obj = stream;
                        jV.p(ref obj);
                        stream = (System.IO.Stream) obj;
                    }
                }
                else if (eyu != null)
                {
                    stream = eyu;
                    B = Hf.M(stream);
                }
                // For the base64 data type, whatever B holds, read here or set earlier, is decoded
                // in place. The comparison ignores case, so "Base64" from b(2) matches.
                if (SBStrUtils.__Global.StringEquals(eyv, "base64", true))
                    B = SBEncoding.__Global.Base64DecodeBinary(B);
            }
            catch (System.Exception ex)
            {
                // Any read or decode failure is passed to Hf.b with the message.
                Hf.b(ex, "Failed to load the file");
            }
        }
        /// <summary>
        /// Chooses in d whether the data is parsed into eys by n or read as bytes by t.
        /// </summary>
        protected bool X() => SBStrUtils.__Global.StringEquals(eyv, "xml", true);
        /// <summary>
        /// Keeps "xml" or "data" in the caller's spelling and turns anything else into "XML". This
        /// includes "base64", which can therefore be set only through b(2).
        /// </summary>
        protected void r(string value)
        {
            if (SBStrUtils.__Global.StringEquals(value, "xml", true))
                eyv = value;
            else if (SBStrUtils.__Global.StringEquals(value, "data", true))
                eyv = value;
            else
                eyv = "XML";
        }
        /// <summary>
        /// Names the signature kind from the C field of dvo, the signature d selected last. Values
        /// 1 to 4 map to the EBICS names; 0 and any other value give "XML-DSig".
        /// </summary>
        protected string W()
        {
            switch (((bYd) dvo).C)
            {
            case 1:
                return "EBICS";
            case 2:
                return "EBICS_H3";
            case 3:
                return "EBICS_H4";
            case 4:
                return "EBICS_H5";
            case 0:
                return "XML-DSig";
            default:
                return "XML-DSig";
            }
        }
        /// <summary>
        /// The signature list created here is a bYI, which the cast in I() relies on.
        /// </summary>
        protected override GH oR() => new bYI();
        /// <summary>
        ///   <para>Used to store a name of a separately stored document.</para>
        /// </summary>
        public string Y() => eyt;
        /// <summary>
        /// Data file name; when jV.V(eyt) is false it wins over eyu in n and t, and d refuses to
        /// have both set.
        /// </summary>
        public void L(string value) => eyt = value;
        /// <summary>
        ///   <para>Used to store a data stream tied to the current input file.</para>
        /// </summary>
        public System.IO.Stream g() => eyu;
        /// <summary>
        /// The stream is read but never passed to jV.p here, so the caller keeps ownership of it.
        /// </summary>
        public void A(System.IO.Stream value) => eyu = value;
        /// <summary>
        ///   <para>Used to store the actual data stored in the input file.</para>
        /// </summary>
        public byte[] M() => B;
        /// <summary>
        /// The array goes through jV.jB before it is stored; d uses it only when neither eyt nor
        /// eyu is set.
        /// </summary>
        public void n(byte[] value) => B = jV.jB(value);
        /// <summary>
        ///   <para>Used to store a type of the data being stored in the input file.</para>
        /// </summary>
        public int d()
        {
            // Maps eyv to 1 for data, 2 for base64 and 0 for anything else; the comparisons ignore
            // case, so values written by b(int) read back the same.
            if (SBStrUtils.__Global.StringEquals(eyv, "data", true))
                return 1;
            else if (SBStrUtils.__Global.StringEquals(eyv, "base64", true))
                return 2;
            else
                return 0;
        }

        /// <summary>
        /// Any value other than 1 or 2 stores "XML", so d() then returns 0.
        /// </summary>
        public void b(int value)
        {
            if (value == 1)
                eyv = "Data";
            else if (value == 2)
                eyv = "Base64";
            else
                eyv = "XML";
        }
        /// <summary>
        ///   <para>Used to store a URI of a separately stored document being signed.</para>
        /// </summary>
        public string k() => eyw;
        /// <summary>
        /// Prefix that marks references belonging to the detached data; d removes it before
        /// resolving the local part.
        /// </summary>
        public void E(string value) => eyw = value;
        public bYI I() => (bYI) dvm;
        /// <summary>
        /// Reads the four settings this class adds, converted through DS().Dx; any other name goes
        /// to the base class.
        /// </summary>
        protected override string aF(string name)
        {
            if (jV.Y(name, "IDAttributeName"))
                return DS().Dx(eyp);
            else if (jV.Y(name, "IDAttributeNamespaceURI"))
                return DS().Dx(eyq);
            else if (jV.Y(name, "DetachedResourceURI"))
                return DS().Dx(eyw);
            else if (jV.Y(name, "DataType"))
                return DS().Dx(eyv);
            else
                return base.aF(name);
        }
        /// <summary>
        /// Settings are converted through DS().Dj. DataType goes through r, so only xml or data
        /// survive this path.
        /// </summary>
        protected override void m(string name, string value)
        {
            bYj self = this;
            if (jV.Y(name, "IDAttributeName"))
                eyp = DS().Dj(value);
            else if (jV.Y(name, "IDAttributeNamespaceURI"))
                eyq = DS().Dj(value);
            else if (jV.Y(name, "DetachedResourceURI"))
                eyw = DS().Dj(value);
            else if (jV.Y(name, "DataType"))
                self.r(DS().Dj(value));
            else
                base.m(name, value);
        }
        /// <summary>
        /// Defaults: empty id attribute name and namespace, no file, stream or data, data type XML,
        /// and an empty data document, so d works before any setting is made.
        /// </summary>
        public bYj(object arg1, object arg2) : base(arg1, arg2)
        {
            eyp = "";
            eyq = "";
            eyr = new System.Collections.ArrayList();
            eyt = "";
            eyu = null;
            B = jV.A();
            eyv = "XML";
            eys = new SBXMLCore.TElXMLDOMDocument();
            eyw = "";
        }
        /// <summary>
        /// A must run while eyr is still assigned, since it reads eyr.Count; then the list and the
        /// data document go to jV.p and are nulled before the base teardown.
        /// </summary>
        public override void DG()
        {
            bYj self = this;
            self.A();
            object obj = eyr;
            jV.p(ref obj);
            eyr = (System.Collections.ArrayList) obj;
            eyr = null;
            obj = eys;
            jV.p(ref obj);
            eys = (SBXMLCore.TElXMLDOMDocument) obj;
            eys = null;
            base.DG();
        }
        /// <summary>
        ///   <para>Used to revalidate the XML digital signatures contained in the input document.</para>
        /// </summary>
        [IZ("Revalidate")]
        public void p(int index, bool autoRef) => jV.p();
        /// <summary>
        ///   <para>Retrieves the type information.</para>
        /// </summary>
        /// <returns>
        ///   <para>The type information.</para>
        /// </returns>
        public override jW.CJ DS() => bYj.nC.K;
        /// <summary>
        /// Type descriptor returned by DS(): its single instance K reports typeof(bYj) and creates
        /// new instances through the two-argument constructor.
        /// </summary>
        public class nC : GI.Cq
        {
            internal static readonly bYj.nC K;
            public nC() : base()
            {
            }
            public override System.Type Dv() => typeof(bYj);
            /// <summary>
            /// The static constructor creates K once, before the first DS() call reads it.
            /// </summary>
            static nC() => K = new bYj.nC();
            public override object i(object arg1, object arg2) => new bYj(arg1, arg2);
            public override void DC() => base.DC();
            public override void Dy() => base.Dy();
        }
    }
}
