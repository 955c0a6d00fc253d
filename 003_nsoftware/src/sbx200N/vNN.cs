/*
 * Verifies the XML signatures found in a signed document, with optional detached data given as a
 * second XML document or as raw bytes. The public Lx and Lk both run U, which checks the input
 * settings, loads the signed document with pX, loads the data with L or P, collects signature
 * elements and passes each one to w. For each signature, w rebuilds the verifier ect through pC
 * and looks for a signer certificate. It lets the r handler decide whether to validate, resolves
 * reference URIs, validates, and stores a status code in edj. Any reference still unresolved
 * during validation calls back into A, which reads entries from J. The td and s methods expose
 * settings by string name.
 */
using System;
namespace sbx200N {
    [fW("XMLVerifier", 1796, "")]
    public class vNN : fl {
        /// <summary>
        /// Event sink; oC sets it only when the constructor's first argument is a vNX, so every
        /// event call is guarded by a null check.
        /// </summary>
        protected vNX r;
        /// <summary>
        /// ecr holds the signed document and ecs the detached data document; U replaces ecs with an
        /// empty document when the data type is not XML.
        /// </summary>
        protected SBXMLCore.TElXMLDOMDocument ecr, ecs;
        /// <summary>
        /// Replaced by a fresh verifier for each signature in pC, so any value read from it
        /// describes the last signature processed.
        /// </summary>
        protected SBXMLSig.TElXMLVerifier ect;
        protected string B, ecu;
        protected System.IO.Stream ecv, ecw;
        /// <summary>
        /// ecx holds the caller's input bytes, used when neither B nor ecv is set; X holds data
        /// bytes, refilled by P when a data file or stream is given.
        /// </summary>
        protected byte[] ecx, X;
        protected string ecy, ecz;
        /// <summary>
        /// eda is the third argument of every document load and is exposed as NormalizeNewLine;
        /// edb, exposed as StripWhitespace, makes each loaded document pass through sP.Aq.
        /// </summary>
        protected bool eda, edb;
        /// <summary>
        /// edc is owned by this object and edd either points to it or is null; ok copies the
        /// assigned value into edc instead of keeping the caller's object.
        /// </summary>
        protected lX edc, edd;
        /// <summary>
        /// Filled from edc by pQ each time it is used and cleared at the end of every U run.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage ede;
        protected mA p;
        /// <summary>
        /// HMAC key; exposed as "HMACKey" in Base64 by td and copied into the verifier only for
        /// signatures whose method type is 1.
        /// </summary>
        protected byte[] edf;
        /// <summary>
        /// Cleared for each signature in pC; A reads it by reference position, so an index past its
        /// count leaves that reference unresolved by A.
        /// </summary>
        protected sg J;
        protected string edg;
        /// <summary>
        /// Same ownership pattern as edc/edd: edh is owned, and edi points to it or is null.
        /// </summary>
        protected si edh, edi;
        /// <summary>
        /// Status of the last processed signature: 0 valid, 1 not validated, 2 signature invalid or
        /// vetoed by pa, 4 validation threw, 5 a reference failed.
        /// </summary>
        protected int edj;
        /// <summary>
        /// l is the overall result for a U run and is cleared by any signature whose status is not
        /// 0; edn is the chain-validation flag that the SignatureFound handler can set.
        /// </summary>
        protected bool l, edn;
        /// <summary>
        /// edk is a URI prefix that marks references pointing into the detached data; edl and edm
        /// are the ID attribute name and namespace tried first in element lookup.
        /// </summary>
        protected string edk, edl, edm, Y;
        /// <summary>
        /// edo is true only while U runs; edp makes U remove each verified signature element
        /// afterwards.
        /// </summary>
        protected bool edo, edp;
        protected virtual void oC(object d) {
            if (d is vNX) this.r = (vNX)d;
        }
        /// <summary>
        /// Called once per signature before loading it. It releases the old verifier and signer
        /// copy, starts a new verifier and clears J. The resolve hook to A must be attached again,
        /// because a new verifier has no handlers.
        /// </summary>
        protected virtual void pC() {
            edn = false;
            object obj = ect;
            Di.L(ref obj);
            ect = (SBXMLSig.TElXMLVerifier)obj;
            ect = new SBXMLSig.TElXMLVerifier();
            if (p != null) {
                obj = p;
                Di.L(ref obj);
                p = (mA)obj;
            }
            J.Clear();
            ect.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(this.A);
        }
        protected virtual bool pa() => true;
        /// <summary>
        /// Runs only after a signature got status 0, and passes the error to Di.w if the
        /// SignatureFound handler turned on chain validation.
        /// </summary>
        protected virtual void pk() {
            if (edn) Di.w(1048578, "Certificate chain validation is not supported");
        }
        /// <summary>
        /// Copies edc into ede before returning it, so certificate lookups and ValidateSignature
        /// see the current certificate list.
        /// </summary>
        protected virtual SBCustomCertStorage.TElCustomCertStorage pQ() {
            lm.m(edc, ede, true);
            return ede;
        }
        /// <summary>
        /// Loads the signed document from file name B when set, else from ecv, else from a stream
        /// that fQ.r builds over ecx. Only a stream this method created is released; the caller's
        /// ecv is left open. Any failure is rethrown through fQ.S with a load message.
        /// </summary>
        protected virtual void pX() {
            vNN self = this;
            try {
                self.O(0, "XMLVerifier.BeforeOpenDocument.XMLDocument", ecr);
                // The Before/After O calls expose the document object to hooks around the load.
                if (!Di.N(this.B)) ecr.LoadFromFile(this.B, ecz, eda); else {
                    System.IO.Stream stream;
                    if (ecv == null) stream = fQ.r(ecx); else stream = ecv;
                    try {
                        ecr.LoadFromStream(stream, ecz, eda);
                    } finally {
                        if (stream != ecv) {
                            object obj = stream;
                            Di.L(ref obj);
                            stream = (System.IO.Stream)obj;
                        }
                    }
                }
                self.O(0, "XMLVerifier.AfterLoadDocument.XMLDocument", ecr);
                if (edb) sP.Aq(ecr);
            } catch (System.Exception ex) {
                fQ.S(ex, "Failed to load the file");
            }
        }
        /// <summary>
        /// Same sequence as pX, but for the data document ecs, using ecu, ecw and X in place of B,
        /// ecv and ecx.
        /// </summary>
        protected void L() {
            vNN self = this;
            try {
                self.O(0, "XMLVerifier.BeforeLoadDocument.DataDocument", ecs);
                if (!Di.N(ecu)) ecs.LoadFromFile(ecu, ecz, eda); else {
                    System.IO.Stream stream;
                    if (ecw == null) stream = fQ.r(X); else stream = ecw;
                    try {
                        ecs.LoadFromStream(stream, ecz, eda);
                    } finally {
                        if (stream != ecw) {
                            object obj = stream;
                            Di.L(ref obj);
                            stream = (System.IO.Stream)obj;
                        }
                    }
                }
                self.O(0, "XMLVerifier.AfterLoadDocument.DataDocument", ecs);
                if (edb) sP.Aq(ecs);
            } catch (System.Exception ex) {
                fQ.S(ex, "Failed to load data");
            }
        }
        /// <summary>
        /// Used for non-XML detached data. It reads the whole data file or stream into X. The file
        /// stream it opens is released, but a caller-supplied ecw is not.
        /// </summary>
        protected void P() {
            try {
                System.IO.Stream stream;
                if (!Di.N(ecu)) {
                    stream = fQ.P(ecu);
                    try {
                        X = fQ.K(stream);
                    } finally {
                        object obj = stream;
                        Di.L(ref obj);
                        stream = (System.IO.Stream)obj;
                    }
                } else if (ecw != null) {
                    stream = ecw;
                    X = fQ.K(stream);
                }
            } catch (System.Exception ex) {
                fQ.S(ex, "Failed to load the file");
            }
        }
        protected virtual void pm() {
        }
        /// <summary>
        /// First loop, run backwards so Delete(i) cannot shift entries still to be visited, drops
        /// any node that has an ancestor in the set. Example: with an outer signature A and a
        /// signature B inside it, only A stays, because removing A also removes B.
        /// </summary>
        protected virtual void oa(SBXMLCore.TElXMLNodeSet d) {
            for (int i = d.Count - 1; i >= 0; i--) {
                SBXMLCore.TElXMLDOMNode node = d[i], parent = node.ParentNode;
                while (parent != null) {
                    if (d.HasNode(parent)) {
                        d.Delete(i);
                        break;
                    }
                    parent = parent.ParentNode;
                }
            }
            // Each remaining signature element is loaded into a temporary verifier and removed
            // from its document; load and remove failures are reported separately through fQ.S.
            for (int i = 0; i < d.Count; i++) {
                SBXMLSig.TElXMLVerifier remover = new SBXMLSig.TElXMLVerifier();
                try {
                    try {
                        remover.Load((SBXMLCore.TElXMLDOMElement)d[i]);
                    } catch (System.Exception ex) {
                        fQ.S(ex, "Failed to load signature data");
                    }
                    try {
                        remover.RemoveSignature();
                    } catch (System.Exception ex) {
                        fQ.S(ex, "Operation failed");
                    }
                } finally {
                    object obj = remover;
                    Di.L(ref obj);
                    remover = (SBXMLSig.TElXMLVerifier)obj;
                }
            }
        }
        protected bool I() => SBStrUtils.__Global.StringEquals(ecy, "xml", true);
        /// <summary>
        /// Verifies one signature element d; h is true for detached verification. Status starts at
        /// 1 so that an early return leaves "not validated".
        /// </summary>
        protected void w(SBXMLCore.TElXMLDOMElement d, bool h) {
            vNN self = this;
            SBXMLSec.TElXMLKeyInfoHMACData hmacData = null;
            edj = 1;
            pC();
            try {
                ect.Load(d);
            } catch (System.Exception ex) {
                fQ.S(ex, "Failed to load signature data");
            }
            SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
            SBX509.TElX509Certificate certificate = null;
            // Only the first X509 entry of KeyInfo is considered.
            for (int i = 0; i < ect.Signature.KeyInfo.Count; i++) if (ect.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data) {
                x509Data = ect.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoX509Data;
                break;
            }
            bool certFound = false;
            object obj;
            if (x509Data != null) {
                // Certificate preference: the embedded certificate, then the first certificate of
                // the first chain in the attached storage, then storage entry 0.
                if (x509Data.Certificate != null) certificate = x509Data.Certificate;
                else if (x509Data.CertStorage != null && x509Data.CertStorage.Count > 0) if (x509Data.CertStorage.ChainCount > 0) certificate = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)];
                    else certificate = x509Data.CertStorage[0];
                // An embedded certificate counts as found only when its PublicKeyAlgorithm is none
                // of the listed codes. Otherwise the known certificates from pQ are searched by
                // issuer and serial (criteria 1025), or failing that by subject key identifier
                // (criteria 128).
                if (certificate != null && certificate.PublicKeyAlgorithm != 0 && certificate.PublicKeyAlgorithm != 12 && certificate.PublicKeyAlgorithm != 11 && certificate.PublicKeyAlgorithm != 4 && certificate.PublicKeyAlgorithm != 23 && certificate.PublicKeyAlgorithm != 25 && certificate.PublicKeyAlgorithm != 24 && certificate.PublicKeyAlgorithm != 26 && certificate.PublicKeyAlgorithm != 21) certFound = true;
                else {
                    var lookup = new SBCustomCertStorage.TElCertificateLookup();
                    try {
                        if (x509Data.IssuerSerialCount > 0) {
                            lookup.Criteria = 1025;
                            lookup.IssuerRDN.Assign(x509Data[0]);
                            lookup.SerialNumber = SBUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
                            lookup.Options = 3;
                            certFound = pQ().FindFirst(lookup) >= 0;
                        } else if (x509Data.SKICount > 0) {
                            lookup.Criteria = 128;
                            lookup.SubjectKeyIdentifier = SBUtils.__Global.CloneArray(x509Data.get_SKIs(0));
                            lookup.Options = 3;
                            certFound = pQ().FindFirst(lookup) >= 0;
                        }
                    } finally {
                        obj = lookup;
                        Di.L(ref obj);
                        lookup = (SBCustomCertStorage.TElCertificateLookup)obj;
                    }
                }
            }
            bool validateSignature = true;
            // Reports the identifiers of the signer to the handler, together with certFound. The
            // two flags go through Di.xx and are read back with Di.xp after the call, so the
            // handler can turn off signature validation or turn on chain validation.
            if (this.r != null) {
                var validateSignatureRef = Di.xx(validateSignature);
                var validateChainRef = Di.xx(edn);
                if (x509Data == null) this.r.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), certFound, validateSignatureRef, validateChainRef);
                else if (x509Data.IssuerSerialCount > 0) this.r.FireSignatureFound(x509Data[0].SaveToDNString(), x509Data.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), certFound, validateSignatureRef, validateChainRef);
                else if (x509Data.SKICount > 0) this.r.FireSignatureFound("", SBUtils.__Global.EmptyArray(), x509Data.get_SKIs(0), certFound, validateSignatureRef, validateChainRef);
                else if (certificate != null) {
                    byte[] keyId;
                    // The key identifier is taken from the certificate only when bit 2 of
                    // Extensions.Included is set.
                    if ((2 & certificate.Extensions.Included) == 2) keyId = certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier;
                    else keyId = Di.w();
                    this.r.FireSignatureFound(certificate.IssuerRDN.SaveToDNString(), certificate.SerialNumber, keyId, certFound, validateSignatureRef, validateChainRef);
                } else this.r.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), certFound, validateSignatureRef, validateChainRef);
                validateSignature = Di.xp(validateSignatureRef);
                edn = Di.xp(validateChainRef);
                if (validateSignature == false && certFound == false) edj = 3;
            }
            SBXMLSec.TElXMLReference reference;
            string uri, id;
            // Detached pass. A reference is handled here if it is unresolved, or if it has an
            // empty URI on a signature placed directly under the document while edk is empty. If
            // edk is set, only URIs starting with edk are handled, and the prefix is removed
            // first. Example: edk "res:" and URI "res:#a1" gives "#a1".
            if (h) {
                for (int i = 0; i < ect.References.Count; i++) {
                    reference = ect.References[i];
                    if (reference.IsURIResolved() && !(ect.Signature.XMLElement.ParentNode is SBXMLCore.TElXMLDOMDocument && Di.N(edk) && Di.N(reference.URI))) { }
                    else {
                        if (Di.N(edk) == false && SBStrUtils.__Global.StringStartsWith(reference.URI, edk) == false) continue;
                        if (!Di.N(edk)) uri = SBStrUtils.__Global.StringSubstring(reference.URI, 0 + (edk != null ? edk.Length : 0), (reference.URI != null ? reference.URI.Length : 0) - (edk != null ? edk.Length : 0)); else uri = reference.URI;
                        // An empty remaining URI points to the data document root; if the data
                        // document has no root (binary data), the bytes of X are copied in
                        // instead.
                        if (SBStrUtils.__Global.StringIsEmpty(uri)) if (ecs.DocumentElement != null) reference.URINode = ecs.DocumentElement;
                            else reference.URIData = SBUtils.__Global.CloneArray(X); else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(uri, out id)) {
                            // ID lookup is tried three times: with edl/edm, then with the default
                            // ID attribute, then with "*".
                            reference.URINode = SBXMLUtils.__Global.FindElementById(ecs.DocumentElement, id, edl, edm);
                            if (reference.URINode == null) {
                                reference.URINode = SBXMLUtils.__Global.FindElementById(ecs.DocumentElement, id);
                                if (reference.URINode == null) reference.URINode = SBXMLUtils.__Global.FindElementById(ecs.DocumentElement, id, "*");
                            }
                        }
                    }
                }
            }
            // Remaining unresolved references are resolved against the signed document ecr with
            // the same three-step ID lookup. In detached mode, references carrying the edk prefix
            // are skipped here.
            for (int i = 0; i < ect.References.Count; i++) {
                reference = ect.References[i];
                if (reference.IsURIResolved()) continue;
                if (h && !Di.N(edk) && SBStrUtils.__Global.StringStartsWith(reference.URI, edk)) continue;
                uri = reference.URI;
                if (SBStrUtils.__Global.StringIsEmpty(uri)) reference.URINode = ecr.DocumentElement;
                else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(uri, out id)) {
                    reference.URINode = SBXMLUtils.__Global.FindElementById(ecr.DocumentElement, id, edl, edm);
                    if (reference.URINode == null) {
                        reference.URINode = SBXMLUtils.__Global.FindElementById(ecr.DocumentElement, id);
                        if (reference.URINode == null) reference.URINode = SBXMLUtils.__Global.FindElementById(ecr.DocumentElement, id, "*");
                    }
                }
            }
            // sP.x gets the references and J; A later looks up J by reference index.
            sP.x(ect.References, J, true);
            // When the handler declined validation, the status stays 1 and no signer copy or
            // SignatureValidated event is produced.
            if (validateSignature == false) {
                edj = 1;
                return;
            }
            // For HMAC signatures the key is a copy of edf, which is detached from the verifier
            // and released right after validation.
            if (ect.SignatureMethodType == 1) {
                hmacData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
                hmacData.Key.Key = SBUtils.__Global.CloneArray(edf);
                ect.KeyData = hmacData;
            }
            bool valid;
            try {
                self.O(0, "XMLVerifier.BeforeValidateSignature.XMLVerifier", ect);
                valid = ect.ValidateSignature(pQ());
                if (valid) edj = 0;
                else edj = 2;
            } catch (System.Exception) {
                edj = 4;
            }
            if (ect.SignatureMethodType == 1) {
                ect.KeyData = null;
                obj = hmacData;
                Di.L(ref obj);
                hmacData = (SBXMLSec.TElXMLKeyInfoHMACData)obj;
            }
            // The signer certificate is cloned into a new mA so it stays available after pC
            // replaces the verifier for the next signature.
            if (ect.SignerCertificate != null) {
                p = new mA();
                ect.SignerCertificate.Clone(p.at_, true);
            }
            // References are checked only after the signature itself is valid. Every reference is
            // checked and reported even after one fails, and any failure leaves status 5.
            if (edj == 0) {
                self.O(0, "XMLVerifier.BeforeValidateReference.XMLVerifier", ect);
                for (int i = 0; i < ect.References.Count; i++) {
                    if ((ect.References[i] != null)) {
                        valid = ect.ValidateReference(ect.References[i]);
                        if (this.r != null) this.r.FireReferenceValidated(ect.References[i].ID, ect.References[i].URI, ect.References[i].RefType, i, valid);
                        if (!valid) edj = 5;
                    }
                }
            }
            // pa is an overridable veto; the base class always accepts.
            if (edj == 0 && !pa()) edj = 2;
            // The signer identity for the event comes from the cloned certificate, else from X509
            // key data (issuer/serial, then SKI). X509 key data holding neither produces no event.
            if (this.r != null) if (p != null) this.r.FireSignatureValidated(p.vZ(), p.vk(), p.Hv(), edj);
                else if (ect.SignerKeyData == null || !(ect.SignerKeyData is SBXMLSec.TElXMLKeyInfoX509Data)) this.r.FireSignatureValidated("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), edj);
                else if ((ect.SignerKeyData as SBXMLSec.TElXMLKeyInfoX509Data).IssuerSerialCount > 0) this.r.FireSignatureValidated((ect.SignerKeyData as SBXMLSec.TElXMLKeyInfoX509Data)[0].SaveToDNString(), (ect.SignerKeyData as SBXMLSec.TElXMLKeyInfoX509Data).get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), edj);
                else if ((ect.SignerKeyData as SBXMLSec.TElXMLKeyInfoX509Data).SKICount > 0) this.r.FireSignatureValidated("", SBUtils.__Global.EmptyArray(), (ect.SignerKeyData as SBXMLSec.TElXMLKeyInfoX509Data).get_SKIs(0), edj);
            if (edj == 0) pk();
        }
        /// <summary>
        /// Shared body of Lx (d false) and Lk (d true). l starts true and status starts at 1, so a
        /// document with no signature elements ends with l true and status 1.
        /// </summary>
        protected void U(bool d) {
            vNN self = this;
            this.l = true;
            edj = 1;
            // Input must come from exactly one of file name or stream, or from non-empty ecx
            // bytes; a named file must exist. The same rules apply to the data source only in
            // detached mode.
            if (Di.N(this.B) && ecv == null && (ecx == null || ((System.Array)ecx).Length == 0)) Di.w(1048578, "Neither input filename nor an input stream have been provided");
            if (!Di.N(this.B) && ecv != null) Di.w(1048578, "Either input filename or input stream should be specified, but not both");
            if (!Di.N(this.B) && System.IO.File.Exists(this.B) == false) Di.w(39845889, "The input file does not exist");
            if (d) {
                if (Di.N(ecu) && ecw == null && (X == null || ((System.Array)X).Length == 0)) Di.w(1048578, "Neither data filename nor a data stream have been provided");
                if (!Di.N(ecu) && ecw != null) Di.w(1048578, "Either data filename or data stream should be specified, but not both");
                if (!Di.N(ecu) && System.IO.File.Exists(ecu) == false) Di.w(39845890, "Data file does not exist");
            }
            pX();
            try {
                edo = true;
                object obj;
                // XML data is parsed into ecs by L. Other data leaves ecs as an empty document and
                // fills X through P, but only when a data file or stream is set, so bytes set
                // directly are used as they are.
                if (d) if (self.I()) self.L();
                    else {
                        obj = ecs;
                        Di.L(ref obj);
                        ecs = (SBXMLCore.TElXMLDOMDocument)obj;
                        ecs = new SBXMLCore.TElXMLDOMDocument();
                        if (!Di.N(ecu) || ecw != null) self.P();
                    }
                SBXMLCore.TElXMLNodeSet signatures = null, processed = null;
                try {
                    // With edg empty the signatures are found by sP.At; otherwise edg and edh
                    // select them through sP.Q.
                    if (Di.N(edg)) signatures = sP.At(ecr);
                    else signatures = sP.Q(ecr, edg, edh);
                    if (signatures != null) {
                        for (int i = 0; i < signatures.Count; i++) {
                            SBXMLCore.TElXMLDOMNode node = signatures[i];
                            if (!(node is SBXMLCore.TElXMLDOMElement)) continue;
                            self.w(node as SBXMLCore.TElXMLDOMElement, d);
                            if (edj != 0) this.l = false;
                            // Verified signatures are collected and removed only after the loop,
                            // so removing one cannot affect how later signatures are verified.
                            if (edp) {
                                if (processed == null) processed = new SBXMLCore.TElXMLNodeSet(false);
                                processed.Add(node);
                            }
                        }
                        if (processed != null && processed.Count > 0) oa(processed);
                    }
                } finally {
                    obj = signatures;
                    Di.L(ref obj);
                    signatures = (SBXMLCore.TElXMLNodeSet)obj;
                    obj = processed;
                    Di.L(ref obj);
                    processed = (SBXMLCore.TElXMLNodeSet)obj;
                }
                pm();
            } finally {
                edo = false;
                ede.Clear();
                // X is reset only when it was loaded from a file or stream, so bytes supplied
                // directly survive repeated calls.
                if (!Di.N(ecu) || ecw != null) X = Di.w();
            }
        }
        /// <summary>
        /// Resolve hook on ect for references that the verifier cannot resolve itself. It finds k
        /// by identity among the references and exits if k is absent or J has no entry at that
        /// index.
        /// </summary>
        protected void A(object d, string h, SBXMLSec.TElXMLReference k) {
            if (ect == null) return;
            int index = -1;
            for (int i = 0; i < ect.References.Count; i++) if (ect.References[i] == k) {
                index = i;
                break;
            }
            if (index < 0 || index >= J.get_Count()) return;
            // The handler can fill J for this index; the count is checked again afterwards before
            // J is read.
            if (this.r != null) this.r.FireResolveReference(h, index);
            if (index >= J.get_Count()) return;
            sE entry = J.b(index);
            // A non-empty Fj is looked up in the signed document with edh, and the node is
            // assigned only if found; otherwise non-empty FC bytes are copied as the reference
            // data.
            if (!Di.N(entry.Fj())) {
                var element = sP.H(ecr, entry.Fj(), edh);
                if (element != null) k.URINode = element;
            } else if (entry.FC() != null && entry.FC().Length > 0) k.URIData = SBUtils.__Global.CloneArray(entry.FC());
        }
        public string g() => this.B;
        public void A(string d) {
            this.B = d;
        }
        public string V() => ecu;
        public void O(string d) {
            ecu = d;
        }
        public System.IO.Stream b() => ecv;
        public void q(System.IO.Stream d) {
            ecv = d;
        }
        public System.IO.Stream H() => ecw;
        public void M(System.IO.Stream d) {
            ecw = d;
        }
        public byte[] U() => ecx;
        public void P(byte[] d) {
            ecx = Di.xE(d);
        }
        public string x() => ecz;
        public void g(string d) {
            ecz = d;
        }
        public virtual lX pz() => edd;
        /// <summary>
        /// Assigning the current value does nothing; a non-null value is copied into the owned edc,
        /// and null clears edc and makes the getter return null.
        /// </summary>
        public virtual void ok(lX d) {
            if (d != edd) if (d != null) {
                    edc.tW(d);
                    edd = edc;
                } else {
                    edc.Clear();
                    edd = null;
                }
        }
        public mA A() => p;
        public string F() => edg;
        public void K(string d) {
            edg = d;
        }
        public si O() => edi;
        /// <summary>
        /// Same ownership rule as ok, applied to edh and edi.
        /// </summary>
        public void H(si d) {
            if (d != edi) if (d != null) {
                    edh.tW(d);
                    edi = edh;
                } else {
                    edh.Clear();
                    edi = null;
                }
        }
        public int T() => sP.F(ect.CanonicalizationMethod);
        public string LC() => ect.InclusiveNamespacesPrefixList;
        /// <summary>
        /// For HMAC signatures the hash comes from the digest of the MAC method; otherwise sP.M
        /// derives it from the signature method and signer certificate.
        /// </summary>
        public string LL() {
            if (ect.SignatureMethodType == 1) return ZX.xj(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.GetDigestMethodFromMACMethod(ect.MACMethod)));
            else return ZX.xj(sP.M(ect.SignatureMethod, ect.SignerCertificate));
        }
        public bool LP() => SBXMLSec.__Global.IsRSAPSSSignatureMethod(ect.SignatureMethod);
        public bool LI() => ect.SignatureMethodType == 1;
        public sg Ls() => J;
        public int Ld() => edj;
        public bool Lg() => this.l;
        public string LJ() => ect.KeyName;
        /// <summary>
        /// Compliance codes map to names; 0 and any unknown code both give "XML-DSig".
        /// </summary>
        public string Le() {
            switch (ect.SignatureCompliance) {
                case 1: return "EBICS";
                case 2: return "EBICS_H3";
                case 3: return "EBICS_H4";
                case 4: return "EBICS_H5";
                case 0: return "XML-DSig";
                default: return "XML-DSig";
            }
        }
        /// <summary>
        /// Returns an empty string when no signature is loaded.
        /// </summary>
        public string LY() {
            if (ect.Signature != null) return ect.Signature.ID;
            else return "";
        }
        public string LV() => edk;
        public void T(string d) {
            edk = d;
        }
        public string Ln() => edl;
        public void iB(string d) {
            edl = d;
        }
        public string Lb() => edm;
        public void ii(string d) {
            edm = d;
        }
        public string LH() => ecy;
        public void iU(string d) {
            // "xml" or "data" is kept as written in any case (e.g. "Data"); any other value, such
            // as "binary", becomes "XML".
            if (SBStrUtils.__Global.StringEquals(d, "xml", true)) ecy = d;
            else if (SBStrUtils.__Global.StringEquals(d, "data", true)) ecy = d;
            else ecy = "XML";
        }
        public string LU() => Y;
        public void id(string d) {
            Y = d;
        }
        /// <summary>
        /// Reads a setting by name, ignoring case, and formats the value through oB().oi. Names
        /// accepted by sP.Ac are read from the signature's Objects, and unknown names go to the
        /// base class.
        /// </summary>
        protected override string td(string d) {
            vNN self = this;
            if (SBStrUtils.__Global.StringEquals(d, "KeyName", true)) return oB().oi(self.fr_);
            else if (SBStrUtils.__Global.StringEquals(d, "SignatureID", true)) return oB().oi(self.C);
            else if (SBStrUtils.__Global.StringEquals(d, "SignatureCompliance", true)) return oB().oi(self.fs_);
            else if (SBStrUtils.__Global.StringEquals(d, "InclusiveNamespacesPrefixList", true)) return oB().oi(self.ft_);
            else if (SBStrUtils.__Global.StringEquals(d, "IDAttributeName", true)) return oB().oi(self.fu_);
            else if (SBStrUtils.__Global.StringEquals(d, "IDAttributeNamespaceURI", true)) return oB().oi(self.j);
            else if (SBStrUtils.__Global.StringEquals(d, "DetachedResourceURI", true)) return oB().oi(self.e);
            else if (SBStrUtils.__Global.StringEquals(d, "TempPath", true)) return oB().oi(self.n);
            else if (SBStrUtils.__Global.StringEquals(d, "DataType", true)) return oB().oi(self.v);
            else if (SBStrUtils.__Global.StringEquals(d, "PSSUsed", true)) return oB().oi(self.PL());
            else if (SBStrUtils.__Global.StringEquals(d, "HMACSigningUsed", true)) return oB().oi(self.LI());
            else if (SBStrUtils.__Global.StringEquals(d, "HMACKey", true)) return oB().oi(SBXMLUtils.__Global.ConvertToBase64String(edf));
            else if (SBStrUtils.__Global.StringEquals(d, "NormalizeNewLine", true)) return oB().oi(eda);
            else if (SBStrUtils.__Global.StringEquals(d, "StripWhitespace", true)) return oB().oi(edb);
            else if (sP.Ac(d)) return sP.I(ect.Signature.Objects, d);
            else return base.td(d);
        }
        /// <summary>
        /// Writes a setting by name, ignoring case; read-only names such as KeyName or SignatureID
        /// fall through to the base class. Boolean settings keep their current value as the second
        /// argument to oB().b.
        /// </summary>
        protected override void s(string d, string h) {
            vNN self = this;
            if (SBStrUtils.__Global.StringEquals(d, "TempPath", true)) self.n = oB().A(h);
            else if (SBStrUtils.__Global.StringEquals(d, "IDAttributeName", true)) self.fu_ = oB().A(h);
            else if (SBStrUtils.__Global.StringEquals(d, "IDAttributeNamespaceURI", true)) self.j = oB().A(h);
            else if (SBStrUtils.__Global.StringEquals(d, "DetachedResourceURI", true)) self.e = oB().A(h);
            else if (SBStrUtils.__Global.StringEquals(d, "DataType", true)) self.v = oB().A(h);
            else if (SBStrUtils.__Global.StringEquals(d, "HMACKey", true)) edf = oB().A(h, Di.w());
            else if (SBStrUtils.__Global.StringEquals(d, "NormalizeNewLine", true)) eda = oB().b(h, eda);
            else if (SBStrUtils.__Global.StringEquals(d, "StripWhitespace", true)) edb = oB().b(h, edb);
            else base.s(d, h);
        }
        /// <summary>
        /// Defaults: empty sources, data type "XML", eda on, status 1. edd and edi start by
        /// aliasing the owned edc and edh, which ok and H rely on.
        /// </summary>
        public vNN(object d, object h) : base(d, h) {
            oC(d);
            ect = new SBXMLSig.TElXMLVerifier();
            this.B = "";
            ecu = "";
            ecv = null;
            ecw = null;
            ecx = Di.w();
            X = Di.w();
            ecy = "XML";
            ecz = "";
            eda = true;
            edb = false;
            Y = "";
            edc = new lX();
            edd = edc;
            ede = new SBCustomCertStorage.TElMemoryCertStorage();
            p = null;
            J = new sg();
            edf = Di.w();
            edg = "";
            edh = new si();
            edi = edh;
            edj = 1;
            this.l = false;
            edn = false;
            ecr = new SBXMLCore.TElXMLDOMDocument();
            ecs = new SBXMLCore.TElXMLDOMDocument();
            edl = "";
            edm = "";
            edk = "";
            edo = false;
            edp = false;
            AZ.D().x();
        }
        /// <summary>
        /// Releases every owned object before the base cleanup; p is released only if a signer copy
        /// exists.
        /// </summary>
        public override void oh() {
            object obj = ecr;
            Di.L(ref obj);
            ecr = (SBXMLCore.TElXMLDOMDocument)obj;
            obj = ecs;
            Di.L(ref obj);
            ecs = (SBXMLCore.TElXMLDOMDocument)obj;
            obj = edc;
            Di.L(ref obj);
            edc = (lX)obj;
            if (p != null) {
                obj = p;
                Di.L(ref obj);
                p = (mA)obj;
            }
            obj = ede;
            Di.L(ref obj);
            ede = (SBCustomCertStorage.TElMemoryCertStorage)obj;
            obj = edh;
            Di.L(ref obj);
            edh = (si)obj;
            obj = ect;
            Di.L(ref obj);
            ect = (SBXMLSig.TElXMLVerifier)obj;
            obj = J;
            Di.L(ref obj);
            J = (sg)obj;
            base.oh();
        }
        /// <summary>
        /// Verifies with all referenced data inside the signed document.
        /// </summary>
        [fZ("Verify")]
        public void Lx() {
            vNN self = this;
            self.U(false);
        }
        /// <summary>
        /// Detached verification: the data source settings must be valid, and prefixed or
        /// unresolved references are looked up in the data.
        /// </summary>
        [fZ("VerifyDetached")]
        public void Lk() {
            vNN self = this;
            self.U(true);
        }
        public override Dr.Az oB() => US.b;
        /// <summary>
        /// The protected properties below map the names used by td and s onto the getter and setter
        /// methods.
        /// </summary>
        [Dv]
        protected string fr_ {
            get {
                vNN self = this;
                return self.LJ();
            }
        }
        [Dv]
        protected string fs_ {
            get {
                vNN self = this;
                return self.Le();
            }
        }
        [Dv]
        protected string ft_ {
            get {
                vNN self = this;
                return self.LC();
            }
        }
        [Dv]
        protected string e {
            get {
                vNN self = this;
                return self.LV();
            }
            set {
                vNN self = this;
                self.T(value);
            }
        }
        [Dv]
        protected string C {
            get {
                vNN self = this;
                return self.LY();
            }
        }
        [Dv]
        protected string fu_ {
            get {
                vNN self = this;
                return self.Ln();
            }
            set {
                vNN self = this;
                self.iB(value);
            }
        }
        [Dv]
        protected string j {
            get {
                vNN self = this;
                return self.Lb();
            }
            set {
                vNN self = this;
                self.ii(value);
            }
        }
        [Dv]
        protected string v {
            get {
                vNN self = this;
                return self.LH();
            }
            set {
                vNN self = this;
                self.iU(value);
            }
        }
        [Dv]
        protected string n {
            get {
                vNN self = this;
                return self.LU();
            }
            set {
                vNN self = this;
                self.id(value);
            }
        }
        [DX("XMLCanonicalizationMethod")]
        public int D {
            get {
                vNN self = this;
                return self.T();
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool PL() {
            vNN self = this;
            return self.LP();
        }
        /// <summary>
        /// Exposes the status code of the last processed signature.
        /// </summary>
        [DX("XMLSignatureValidity")]
        public int fv_ {
            get {
                vNN self = this;
                return self.Ld();
            }
        }
        /// <summary>
        /// Factory for vNN: C builds an instance from the same two arguments as the constructor.
        /// The single instance b is created in the static constructor and returned by oB.
        /// </summary>
        public class US : fl.Ay {
            internal static readonly US b;
            public US() { }
            [System.Runtime.CompilerServices.SpecialName]
            public override Type oR() => typeof(vNN);
            static US() => US.b = new US();
            public override object C(object d, object h) => new vNN(d, h);
            public override void on() {
                base.on();
            }
            public override void ov() {
                base.ov();
            }
        }
    }
}
