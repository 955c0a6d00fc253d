/*
 * Verifies the XML signatures in a signed document that comes from a file path, a stream or a byte
 * array. Detached data can also be supplied, and it is either parsed as XML or read as raw bytes.
 * CC and Cb both run DoVerify, which checks the source settings, loads the documents, selects the
 * signature elements and passes each one to VerifySignature. Each signature's status is recorded
 * in signatureValidity and folded into allSignaturesValid. VerifySignature rebuilds the shared
 * verifier field for every signature, so accessors such as rm, rS, rt and rO describe the last
 * signature processed. When the owner is an nWO, events report found signatures, resolved
 * references and results, and the owner can change whether verification and chain validation
 * happen.
 */
using System;
using System.IO;

namespace sbx200N
{
    [sj("XMLVerifier", 1796, "")]
    public class nWH : sT
    {
        /// <summary>
        /// Set only when the constructor's owner is an nWO; every event call checks it for null, so
        /// without such an owner verification runs with no callbacks and no chance to veto.
        /// </summary>
        protected nWO ownerComponent;
        protected SBXMLCore.TElXMLDOMDocument signedDocument;
        protected SBXMLCore.TElXMLDOMDocument dataDocument;
        /// <summary>
        /// Replaced by ResetVerifier before each signature, so after a run it holds the state of
        /// the last signature element processed.
        /// </summary>
        protected SBXMLSig.TElXMLVerifier verifier;
        /// <summary>
        /// Three alternative sources for the signed document, taken in this order: inputFile unless
        /// fc.t holds for it, then inputStream, then inputBytes; DoVerify rejects a file name and a
        /// stream set together.
        /// </summary>
        protected string inputFile;
        /// <summary>
        /// Detached data sources, chosen in the same order as the input sources; dataBytes also
        /// receives raw content read by LoadDetachedData, and that content is reset at the end of a
        /// run that used a file or stream.
        /// </summary>
        protected string dataFile;
        protected Stream inputStream;
        protected Stream dataStream;
        protected byte[] inputBytes;
        protected byte[] dataBytes;
        /// <summary>
        /// Holds "XML" or "data" in whatever case w received; IsXMLDataType decides from it whether
        /// detached data is parsed as a document or read as bytes.
        /// </summary>
        protected string dataType;
        protected string encoding;
        /// <summary>
        /// Passed to both document load calls; default true and changeable only through the
        /// NormalizeNewLine string setting in T.
        /// </summary>
        protected bool normalizeNewLine;
        protected bool stripWhitespace;
        /// <summary>
        /// knownCertificates is the owned list handed to ml.g with certStorage;
        /// knownCertificatesProperty is what rZ returns, and it becomes null when MW receives null
        /// while the owned list stays allocated and is only cleared.
        /// </summary>
        protected mO knownCertificates;
        protected mO knownCertificatesProperty;
        /// <summary>
        /// Filled again from knownCertificates on every GetCertStorage call and cleared in
        /// DoVerify's finally block.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage certStorage;
        protected mn signingCertificate;
        /// <summary>
        /// Set here only by the constructor and the HMACKey setting in T; a copy is placed in a
        /// temporary key object for each MAC-signed signature.
        /// </summary>
        protected byte[] hmacKey;
        /// <summary>
        /// Passed to lV.O with verifier.References after reference resolution, cleared in
        /// ResetVerifier, and read by HandleResolveReference at the index a reference has in
        /// verifier.References.
        /// </summary>
        protected lQ references;
        /// <summary>
        /// When fc.t does not hold for this value, DoVerify passes it with namespaces to lV.X to
        /// select signature nodes instead of calling lV.Ac.
        /// </summary>
        protected string xmlElement;
        protected lc namespaces;
        protected lc namespacesProperty;
        /// <summary>
        /// Status of the last signature: 0 after the signature and every reference pass, 2 when
        /// ValidateSignature returns false or CheckSignature fails, 4 when validation throws, 5
        /// when a reference fails, and 1 before checking or when verification is not allowed.
        /// </summary>
        protected int signatureValidity;
        /// <summary>
        /// Set true at the start of DoVerify and cleared by any signature whose status is not 0;
        /// with no signature nodes it stays true.
        /// </summary>
        protected bool allSignaturesValid;
        /// <summary>
        /// Prefix that marks reference URIs as pointing into the detached data; in external mode,
        /// URIs under it are resolved only against the data document and are stripped of the prefix
        /// first.
        /// </summary>
        protected string detachedResourceURI;
        /// <summary>
        /// Attribute name and namespace tried first when looking up an element by the ID taken from
        /// a reference URI.
        /// </summary>
        protected string idAttributeName;
        protected string idAttributeNamespaceURI;
        protected string tempPath;
        /// <summary>
        /// Reset to false per signature by ResetVerifier; the owner can set it from the
        /// signature-found event, and ValidateChain then calls fc.y with a not-supported message.
        /// </summary>
        protected bool validateChain;
        /// <summary>
        /// True only while DoVerify is past loading the signed document; the finally block clears
        /// it even when verification throws.
        /// </summary>
        protected bool verifying;
        /// <summary>
        /// When true, DoVerify collects every verified signature element and passes the set to
        /// RemoveSignatures after the loop.
        /// </summary>
        protected bool removeSignatures;

        #region Constructor/Destructor
        /// <summary>
        /// Defaults: XML data type, newline normalization on, whitespace stripping off, no known
        /// certificates, and signatureValidity 1 until a signature is checked.
        /// </summary>
        public nWH(object owner, object container) : base(owner, container)
        {
            SetOwner(owner);
            verifier = new SBXMLSig.TElXMLVerifier(null);
            inputFile = "";
            dataFile = "";
            inputStream = null;
            dataStream = null;
            inputBytes = new byte[] { };
            dataBytes = new byte[] { };
            dataType = "XML";
            encoding = "";
            normalizeNewLine = true;
            stripWhitespace = false;
            tempPath = "";
            knownCertificates = new mO();
            // The property field starts as the same object as the owned list, so rZ returns the
            // owned list until MW is given null.
            knownCertificatesProperty = knownCertificates;
            certStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
            signingCertificate = null;
            references = new lQ();
            hmacKey = new byte[] { };
            xmlElement = "";
            namespaces = new lc();
            namespacesProperty = namespaces;
            signatureValidity = 1;
            allSignaturesValid = false;
            validateChain = false;
            signedDocument = new SBXMLCore.TElXMLDOMDocument();
            dataDocument = new SBXMLCore.TElXMLDOMDocument();
            idAttributeName = "";
            idAttributeNamespaceURI = "";
            detachedResourceURI = "";
            verifying = false;
            removeSignatures = false;
            zE.p().f();
        }

        #endregion
        #region Private/Protected stuff
        /// <summary>
        /// fc.Q takes an object by ref, so the typed value is routed through a local object and the
        /// result is cast back into the caller's variable.
        /// </summary>
        private static void Release<T>(ref T value) where T : class
        {
            object temp = value;
            fc.Q(ref temp);
            value = (T) temp;
        }

        protected virtual void SetOwner(object owner)
        {
            if (owner is nWO)
                ownerComponent = (nWO) owner;
        }

        // ++ Component-specific routines
        protected virtual void ResetVerifier()
        {
            validateChain = false;
            Release(ref verifier);
            verifier = new SBXMLSig.TElXMLVerifier(null);
            if (signingCertificate != null)
            {
                Release(ref signingCertificate);
            }

            // Cleared so that indexes in references line up with the new verifier's references,
            // which HandleResolveReference relies on.
            references.Clear();
            // The handler is attached to the new instance; without it, references the verifier
            // cannot resolve never reach HandleResolveReference and the owner's resolve event.
            verifier.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(HandleResolveReference);
        }

        // Verifies the signature as a whole.
        protected virtual bool CheckSignature()
        {
            // no actions by default
            return true;
        }

        // Verifies the certificate chain, if supported.
        protected virtual void ValidateChain()
        {
            // Reached only for a signature whose status is 0, and only acts when the owner turned
            // validateChain on in the signature-found event.
            if (validateChain)
                fc.y(1048578, "Certificate chain validation is not supported");
        }

        protected virtual SBCustomCertStorage.TElCustomCertStorage GetCertStorage()
        {
            // VerifySignature can call this twice per signature, once for the trust lookup and
            // once for ValidateSignature; DoVerify clears the storage once the run ends.
            ml.g(knownCertificates, certStorage, true);
            return certStorage;
        }

        /// <summary>
        /// Loads the signed document from the first available source, runs the hooks through b
        /// before and after loading, and optionally strips whitespace; any exception is passed to
        /// sr.B with a fixed message.
        /// </summary>
        protected virtual void LoadSignedDocument()
        {
            nWH componentCopy = this;
            try
            {
                // Before loading document
                componentCopy.b(0, "XMLVerifier.BeforeOpenDocument.XMLDocument", signedDocument);
                // Loading document
                if (!fc.t(inputFile))
                {
                    signedDocument.LoadFromFile(inputFile, encoding, this.normalizeNewLine);
                }
                else
                {
                    Stream docStream;
                    // A stream is built from inputBytes only when no input stream was given; a
                    // caller's stream is read as it is.
                    if (inputStream == null)
                        docStream = sr.B(inputBytes);
                    else
                        docStream = inputStream;
                    try
                    {
                        signedDocument.LoadFromStream(docStream, encoding, this.normalizeNewLine);
                    }
                    finally
                    {
                        // Only the stream built here from inputBytes is released; a
                        // caller-supplied inputStream is left for its owner.
                        if (docStream != inputStream)
                        {
                            Release(ref docStream);
                        }
                    }
                }

                // After loading document
                componentCopy.b(0, "XMLVerifier.AfterLoadDocument.XMLDocument", signedDocument);
                // Whitespace is stripped after the after-load hook, so a hook handler sees the
                // document as it was loaded.
                if (this.stripWhitespace)
                    lV.Av(signedDocument);
            }
            catch (System.Exception ex)
            {
                sr.B(ex, "Failed to load the file");
            }
        }

        // data source
        protected void LoadDataDocument()
        {
            // Same source order, hooks and whitespace handling as LoadSignedDocument, but for the
            // detached data document, used when the data type is XML.
            nWH componentCopy = this;
            try
            {
                // Before loading document
                componentCopy.b(0, "XMLVerifier.BeforeLoadDocument.DataDocument", dataDocument);
                // Loading document
                if (!fc.t(dataFile))
                {
                    dataDocument.LoadFromFile(dataFile, encoding, this.normalizeNewLine);
                }
                else
                {
                    Stream docStream;
                    if (dataStream == null)
                        docStream = sr.B(dataBytes);
                    else
                        docStream = dataStream;
                    try
                    {
                        dataDocument.LoadFromStream(docStream, encoding, this.normalizeNewLine);
                    }
                    finally
                    {
                        if (docStream != dataStream)
                        {
                            Release(ref docStream);
                        }
                    }
                }

                // After loading document
                componentCopy.b(0, "XMLVerifier.AfterLoadDocument.DataDocument", dataDocument);
                if (this.stripWhitespace)
                    lV.Av(dataDocument);
            }
            catch (System.Exception ex)
            {
                sr.B(ex, "Failed to load data");
            }
        }

        // file source
        protected void LoadDetachedData()
        {
            // Reads raw detached content into dataBytes. A file opened through sr.V is released
            // afterwards, while a caller's dataStream is read but not released. With neither
            // source, dataBytes is left as it was.
            try
            {
                Stream detachedContent;
                if (!fc.t(dataFile))
                {
                    detachedContent = sr.V(dataFile);
                    try
                    {
                        dataBytes = sr.p(detachedContent);
                    }
                    finally
                    {
                        Release(ref detachedContent);
                    }
                }
                else if (dataStream != null)
                {
                    detachedContent = dataStream;
                    dataBytes = sr.p(detachedContent);
                }
            }
            catch (System.Exception ex)
            {
                sr.B(ex, "Failed to load the file");
            }
        }

        protected virtual void AfterVerify()
        {
            // no actions by default
        }

        /// <summary>
        /// The first pass walks backwards so that Delete(I) cannot shift entries still to be
        /// visited, and drops every node that has an ancestor in the set. For example, in [A, B]
        /// with B nested in A, at I=1 B's parent chain reaches A and B is deleted; at I=0, A stays.
        /// </summary>
        protected virtual void RemoveSignatures(SBXMLCore.TElXMLNodeSet NSources)
        {
            for (int I = NSources.Count - 1; I >= 0; I--) // for each source, backwards
            {
                SBXMLCore.TElXMLDOMNode sourceNode = NSources[I];
                SBXMLCore.TElXMLDOMNode parentNode = sourceNode.ParentNode;
                while (parentNode != null)
                {
                    if (NSources.HasNode(parentNode))
                    {
                        NSources.Delete(I);
                        break;
                    }
                    else
                    {
                        parentNode = parentNode.ParentNode;
                    }
                }
            }

            // Each remaining signature element gets its own verifier; load and removal failures go
            // to sr.B, and the finally block releases the verifier even when removal fails.
            for (int I = 0; I <= NSources.Count - 1; I++) // for each source, forward
            {
                SBXMLCore.TElXMLDOMNode sourceNode = NSources[I];
                // remove signatures
                SBXMLSig.TElXMLVerifier signatureVerifier = new SBXMLSig.TElXMLVerifier(null);
                try
                {
                    try
                    {
                        // The cast holds because DoVerify adds only TElXMLDOMElement nodes to the
                        // set.
                        signatureVerifier.Load((SBXMLCore.TElXMLDOMElement) sourceNode);
                    }
                    catch (System.Exception ex)
                    {
                        sr.B(ex, "Failed to load signature data");
                    }

                    try
                    {
                        signatureVerifier.RemoveSignature();
                    }
                    catch (System.Exception ex)
                    {
                        sr.B(ex, "Operation failed");
                    }
                }
                finally
                {
                    Release(ref signatureVerifier);
                }
            }
        }

        protected bool IsXMLDataType()
        {
            // Comparison ignores case, so "xml" and "XML" both select parsing, and "data" in any
            // case selects raw bytes.
            return SBStrUtils.__Global.StringEquals(dataType, "xml", true);
        }

        /// <summary>
        /// Checks one signature element in order: load it into a fresh verifier, find the signer
        /// hint in KeyInfo and decide trust, let the owner veto, resolve references (detached data
        /// first when external), validate the signature, then validate each reference. Reference
        /// resolution is completed before ValidateSignature runs, and references are checked only
        /// after the signature itself passed.
        /// </summary>
        protected void VerifySignature(SBXMLCore.TElXMLDOMElement node, bool external)
        {
            nWH componentCopy = this;
            SBXMLSec.TElXMLKeyInfoHMACData macKeyInfo = null;
            signatureValidity = 1; // no signatures
            this.ResetVerifier();
            try
            {
                verifier.Load(node);
            }
            catch (System.Exception ex)
            {
                sr.B(ex, "Failed to load signature data");
            }

            // parse signature data
            SBXMLSec.TElXMLKeyInfoX509Data x509data = null;
            SBX509.TElX509Certificate m_cert = null;
            // Only the first X509 entry in KeyInfo is used; later X509 entries are ignored.
            for (int i = 0; i <= verifier.Signature.KeyInfo.Count - 1; i++)
            {
                if (verifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data)
                {
                    x509data = verifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoX509Data;
                    break;
                }
            }

            bool trusted = false;
            if (x509data != null)
            {
                // Certificate source order: the embedded certificate, then the certificate at the
                // index get_Chains(0) returns when the storage has chains, otherwise the storage's
                // first entry.
                if (x509data.Certificate != null)
                    m_cert = x509data.Certificate;
                else if (x509data.CertStorage != null && x509data.CertStorage.Count > 0)
                {
                    if (x509data.CertStorage.ChainCount > 0)
                        m_cert = x509data.CertStorage[x509data.CertStorage.get_Chains(0)];
                    else
                        m_cert = x509data.CertStorage[0];
                }

                // Certificates with one of these public key algorithm codes are marked trusted
                // without a lookup; any other certificate, or none, goes through a lookup in the
                // known certificates.
                if (m_cert != null && (m_cert.PublicKeyAlgorithm == 0 ||
                                       m_cert.PublicKeyAlgorithm == 12 ||
                                       m_cert.PublicKeyAlgorithm == 11 ||
                                       m_cert.PublicKeyAlgorithm == 4 ||
                                       m_cert.PublicKeyAlgorithm == 23 ||
                                       m_cert.PublicKeyAlgorithm == 25 ||
                                       m_cert.PublicKeyAlgorithm == 24 ||
                                       m_cert.PublicKeyAlgorithm == 26 ||
                                       m_cert.PublicKeyAlgorithm == 21))
                    trusted = true;
                else
                {
                    SBCustomCertStorage.TElCertificateLookup seeker = new SBCustomCertStorage.TElCertificateLookup(null);
                    try
                    {
                        // Issuer and serial number take precedence over the subject key
                        // identifier, and only the first of each is used; trusted is set when
                        // FindFirst returns an index of 0 or more, so with neither identifier
                        // trusted stays false.
                        if (x509data.IssuerSerialCount > 0)
                        {
                            seeker.Criteria = 1025;
                            seeker.IssuerRDN.Assign(x509data[0]);
                            seeker.SerialNumber = SBUtils.__Global.CloneArray(x509data.get_SerialNumbers(0));
                            seeker.Options = 3;
                            trusted = GetCertStorage().FindFirst(seeker) >= 0;
                        }
                        else if (x509data.SKICount > 0)
                        {
                            seeker.Criteria = 128;
                            seeker.SubjectKeyIdentifier = SBUtils.__Global.CloneArray(x509data.get_SKIs(0));
                            seeker.Options = 3;
                            trusted = GetCertStorage().FindFirst(seeker) >= 0;
                        }
                    }
                    finally
                    {
                        Release(ref seeker);
                    }
                }
            }

            // ShowSignatureData
            bool allowVerify = true;
            if (ownerComponent != null)
            {
                // The two flags go to the owner as bool arrays; the values read back through fc.OL
                // decide whether verification proceeds and whether ValidateChain may act.
                bool[] allowVerifyRef = fc.OW(allowVerify);
                bool[] validateChainRef = fc.OW(validateChain);
                // The reported identifiers follow the lookup's precedence: issuer and serial
                // number, then SKI, then the certificate's own issuer, serial number and SKI, and
                // empty values when none of these is available.
                if (x509data == null)
                    ownerComponent.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), trusted, allowVerifyRef, validateChainRef);
                else if (x509data.IssuerSerialCount > 0)
                    ownerComponent.FireSignatureFound(x509data[0].SaveToDNString(), x509data.get_SerialNumbers(0),
                        SBUtils.__Global.EmptyArray(), trusted, allowVerifyRef, validateChainRef);
                else if (x509data.SKICount > 0)
                    ownerComponent.FireSignatureFound("", SBUtils.__Global.EmptyArray(), x509data.get_SKIs(0), trusted, allowVerifyRef,
                        validateChainRef);
                else if (m_cert != null)
                {
                    byte[] SKI;
                    // The certificate's SKI is reported only when bit value 2 is set in
                    // Extensions.Included; otherwise an empty array is sent.
                    if ((2 & m_cert.Extensions.Included) == 2)
                        SKI = m_cert.Extensions.SubjectKeyIdentifier.KeyIdentifier;
                    else
                        SKI = new byte[] { };
                    ownerComponent.FireSignatureFound(m_cert.IssuerRDN.SaveToDNString(), m_cert.SerialNumber, SKI, trusted,
                        allowVerifyRef, validateChainRef);
                }
                else
                    ownerComponent.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), trusted, allowVerifyRef,
                        validateChainRef);
                allowVerify = fc.OL(allowVerifyRef);
                validateChain = fc.OL(validateChainRef);
                if ((!allowVerify) && (!trusted))
                    signatureValidity = 3;
            }

            // extracting the specified node
            // resolve references
            if (external)
            {
                // External pass over the detached data. With a prefix set, only URIs starting with
                // it are handled and the prefix is cut off. For example, the prefix "file:" and
                // the URI "file:#item1" give loc "#item1".
                for (int i = 0; i <= verifier.References.Count - 1; i++)
                {
                    // An already resolved reference is skipped, except when the signature
                    // element's parent is the document node and fc.t holds for both
                    // detachedResourceURI and the reference URI; such a reference is pointed at
                    // the detached data instead.
                    SBXMLSec.TElXMLReference refer = verifier.References[i];
                    // skip resolved
                    if (refer.IsURIResolved() && !((verifier.Signature.XMLElement.ParentNode is SBXMLCore.TElXMLDOMDocument) &&
                        fc.t(this.detachedResourceURI) && fc.t(refer.URI)))
                        continue;
                    // With a prefix, URIs outside it are left for the second loop, which resolves
                    // them against the signed document.
                    if ((!fc.t(this.detachedResourceURI)) && (!SBStrUtils.__Global.StringStartsWith(refer.URI, this.detachedResourceURI)))
                        continue;
                    string loc;
                    string ls1;
                    if (!fc.t(this.detachedResourceURI))
                        loc = refer.URI.Substring(this.detachedResourceURI.Length, refer.URI.Length - this.detachedResourceURI.Length);
                    else
                        loc = refer.URI;
                    // empty URI - entire document
                    if (SBStrUtils.__Global.StringIsEmpty(loc))
                    {
                        // An empty location points at the data document's root when one was loaded
                        // as XML; for raw data, the reference gets a copy of dataBytes instead.
                        if (dataDocument.DocumentElement != null)
                            refer.URINode = dataDocument.DocumentElement;
                        else
                            refer.URIData = SBUtils.__Global.CloneArray(dataBytes);
                        continue;
                    }

                    // ... or with ID referenced in the URI
                    if (SBXMLUtils.__Global.ExtractIdFromLocalURI(loc, out ls1))
                    {
                        // The ID lookup falls back in three steps: the configured attribute name
                        // and namespace, then the two-argument overload, then "*" as the attribute
                        // name. A location matching neither an empty URI nor an ID stays
                        // unresolved here.
                        refer.URINode =
                            SBXMLUtils.__Global.FindElementById(dataDocument.DocumentElement, ls1, idAttributeName, idAttributeNamespaceURI);
                        if (refer.URINode == null)
                        {
                            refer.URINode =
                                SBXMLUtils.__Global.FindElementById(dataDocument.DocumentElement, ls1);
                            if (refer.URINode == null)
                                refer.URINode = SBXMLUtils.__Global.FindElementById(dataDocument.DocumentElement, ls1, "*");
                        }
                        
                        continue;
                    }
                }
            }

            // ... in the @signed document
            for (int i = 0; i <= verifier.References.Count - 1; i++)
            {
                // The second pass resolves whatever is still open against the signed document. In
                // external mode, URIs under detachedResourceURI are skipped even when unresolved,
                // so they never fall back to the signed document.
                SBXMLSec.TElXMLReference refer = verifier.References[i];
                // skip resolved
                if (refer.IsURIResolved())
                    continue;
                if (external && !fc.t(this.detachedResourceURI) && SBStrUtils.__Global.StringStartsWith(refer.URI, this.detachedResourceURI))
                    continue;
                string loc = refer.URI;
                // empty URI - entire document
                if (SBStrUtils.__Global.StringIsEmpty(loc))
                {
                    // In this pass an empty URI stands for the signed document's root element,
                    // whatever the data type.
                    refer.URINode = signedDocument.DocumentElement;
                    continue;
                }

                // ... or with ID referenced in the URI
                if (SBXMLUtils.__Global.ExtractIdFromLocalURI(loc, out string ls1))
                {
                    refer.URINode =
                        SBXMLUtils.__Global.FindElementById(signedDocument.DocumentElement, ls1, idAttributeName, idAttributeNamespaceURI);
                    if (refer.URINode == null)
                    {
                        refer.URINode =
                            SBXMLUtils.__Global.FindElementById(signedDocument.DocumentElement, ls1);
                        if (refer.URINode == null)
                            refer.URINode = SBXMLUtils.__Global.FindElementById(signedDocument.DocumentElement, ls1, "*");
                    }

                    continue;
                }
            }

            // lV.O runs before the allowVerify check, so references is updated for this signature
            // even when validation is skipped.
            lV.O(verifier.References, references, true);
            // With verification disallowed, the status ends at 1 and no validation, reference
            // check, result event or chain validation happens for this signature.
            if (!allowVerify)
            {
                signatureValidity = 1;
                // signature not verified
                return;
            }

            // MAC signatures take their key from hmacKey; a copy goes into a temporary key object
            // that is attached only for ValidateSignature and then detached and released.
            if (verifier.SignatureMethodType == SBXMLSec.constants.mstMAC) // HMAC
            {
                macKeyInfo = new SBXMLSec.TElXMLKeyInfoHMACData(true);
                macKeyInfo.Key.Key = SBUtils.__Global.CloneArray(hmacKey);
                verifier.KeyData = macKeyInfo;
            }

            bool verifyResult;
            try
            {
                // Before validate signature
                componentCopy.b(0, "XMLVerifier.BeforeValidateSignature.XMLVerifier", verifier);
                // The known-certificate storage is passed to ValidateSignature; an exception maps
                // to status 4 instead of leaving the method, so the remaining steps still run.
                verifyResult = verifier.ValidateSignature(GetCertStorage());
                if (verifyResult)
                    signatureValidity = 0;
                else
                    signatureValidity = 2;
            }
            catch (System.Exception)
            {
                signatureValidity = 4;
            }

            if (verifier.SignatureMethodType == SBXMLSec.constants.mstMAC)
            {
                verifier.KeyData = null;
                Release(ref macKeyInfo);
            }

            if (verifier.SignerCertificate != null)
            {
                // The signer certificate is cloned into the aq_ of a new mn, so signingCertificate
                // does not hold the verifier's own certificate object.
                signingCertificate = new mn();
                verifier.SignerCertificate.Clone((SBX509.TElX509Certificate) signingCertificate.aq_, true);
            }

            // reference check
            if (signatureValidity == 0)
            {
                // Before validate references
                componentCopy.b(0, "XMLVerifier.BeforeValidateReference.XMLVerifier", verifier);
                // Every non-null reference is checked and reported, even after one fails. For
                // example, with three references where the second fails, all three events fire and
                // the status ends at 5.
                for (int i = 0; i <= verifier.References.Count - 1; i++)
                {
                    if (verifier.References[i] == null)
                        continue;
                    verifyResult = verifier.ValidateReference(verifier.References[i]);
                    if (ownerComponent != null)
                        ownerComponent.FireReferenceValidated(verifier.References[i].ID, verifier.References[i].URI, verifier.References[i].RefType,
                            i, verifyResult);
                    if (!verifyResult)
                        signatureValidity = 5;
                }
            }

            // resulting check
            if (signatureValidity == 0)
            {
                // CheckSignature is a hook for subclasses; its default returns true, so a status
                // of 0 is kept.
                if (!this.CheckSignature())
                    signatureValidity = 2;
            }

            // event firing
            if (ownerComponent != null)
            {
                // Reports the cloned signer certificate's fields, or empty values when the signer
                // key data is not X509, or else the first issuer and serial or the first SKI; X509
                // key data with neither fires no event.
                if (signingCertificate != null)
                    ownerComponent.FireSignatureValidated(signingCertificate.eU(), signingCertificate.eA(), signingCertificate.hn(), signatureValidity);
                else if (!(verifier.SignerKeyData is SBXMLSec.TElXMLKeyInfoX509Data))
                    ownerComponent.FireSignatureValidated("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), signatureValidity);
                else if (((SBXMLSec.TElXMLKeyInfoX509Data) verifier.SignerKeyData).IssuerSerialCount > 0)
                    ownerComponent.FireSignatureValidated(((SBXMLSec.TElXMLKeyInfoX509Data) verifier.SignerKeyData)[0]
                            .SaveToDNString(), ((SBXMLSec.TElXMLKeyInfoX509Data) verifier.SignerKeyData).get_SerialNumbers(0),
                        SBUtils.__Global.EmptyArray(), signatureValidity);
                else if (((SBXMLSec.TElXMLKeyInfoX509Data) verifier.SignerKeyData).SKICount > 0)
                    ownerComponent.FireSignatureValidated("", SBUtils.__Global.EmptyArray(),
                        ((SBXMLSec.TElXMLKeyInfoX509Data) verifier.SignerKeyData).get_SKIs(0), signatureValidity);
            }

            // Chain validation is attempted only for a fully valid signature, after the owner has
            // seen the result.
            if (signatureValidity == 0)
                this.ValidateChain();
        }

        /// <summary>
        /// Before any loading, checks that a source is present, that a file name and a stream are
        /// not both set, and that a named file exists; the data source gets the same checks in
        /// detached mode. Bytes of length 0 or null do not count as a source.
        /// </summary>
        protected void DoVerify(bool detached)
        {
            nWH componentCopy = this;
            allSignaturesValid = true;
            signatureValidity = 1;
            if (fc.t(inputFile) && (inputStream == null) && ((inputBytes != null ? inputBytes.Length : 0) == 0))
                fc.y(1048578, "Neither input filename nor an input stream have been provided");
            if (!fc.t(inputFile) && !(inputStream == null))
                fc.y(1048578, "Either input filename or input stream should be specified, but not both");
            if (!fc.t(inputFile) && !File.Exists(inputFile))
                fc.y(39845889, "The input file does not exist");
            if (detached)
            {
                if (fc.t(dataFile) && (dataStream == null) && ((dataBytes != null ? dataBytes.Length : 0) == 0))
                    fc.y(1048578, "Neither data filename nor a data stream have been provided");
                if (!fc.t(dataFile) && !(dataStream == null))
                    fc.y(1048578, "Either data filename or data stream should be specified, but not both");
                if (!fc.t(dataFile) && !File.Exists(dataFile))
                    fc.y(39845890, "Data file does not exist");
            }

            // The signed document is loaded before the try, so if an exception leaves
            // LoadSignedDocument, verifying is never set and the finally block does not run.
            LoadSignedDocument();
            try
            {
                verifying = true;
                if (detached)
                {
                    // XML data is parsed into dataDocument. Otherwise the document is replaced
                    // with a new, unloaded one, so the external pass finds no root element and
                    // uses dataBytes for an empty location.
                    if (this.IsXMLDataType())
                        this.LoadDataDocument();
                    else
                    {
                        Release(ref dataDocument);
                        dataDocument = new SBXMLCore.TElXMLDOMDocument();
                        if (!fc.t(dataFile) || (dataStream != null))
                            this.LoadDetachedData();
                    }
                }

                SBXMLCore.TElXMLNodeSet signatureNodes = null;
                SBXMLCore.TElXMLNodeSet processedNodes = null;
                try
                {
                    if (fc.t(xmlElement))
                        signatureNodes = lV.Ac(signedDocument);
                    else
                        signatureNodes = lV.X(signedDocument, xmlElement, namespaces);
                    if (signatureNodes != null)
                    {
                        for (int i = 0; i <= signatureNodes.Count - 1; i++) // for each node
                        {
                            SBXMLCore.TElXMLDOMNode node = signatureNodes[i];
                            // Non-element nodes are skipped; RemoveSignatures depends on this
                            // because it casts every collected node to an element.
                            if (!(node is SBXMLCore.TElXMLDOMElement))
                                continue;
                            // Detached mode is passed as the external flag, which turns on the
                            // pass that resolves references against the data document.
                            componentCopy.VerifySignature((node as SBXMLCore.TElXMLDOMElement), detached);
                            if (signatureValidity != 0)
                                allSignaturesValid = false;
                            // Nodes are only collected during the loop, so no signature is removed
                            // before every selected signature has been verified.
                            if (removeSignatures)
                            {
                                if (processedNodes == null)
                                    processedNodes = new SBXMLCore.TElXMLNodeSet(false);
                                processedNodes.Add(node);
                            }
                        }

                        if ((processedNodes != null) && (processedNodes.Count > 0))
                            RemoveSignatures(processedNodes);
                    }
                }
                finally
                {
                    // Both node sets are released even when a verification throws.
                    Release(ref signatureNodes);
                    Release(ref processedNodes);
                }

                // The AfterVerify hook runs only when no exception escaped the loop.
                this.AfterVerify();
            }
            finally
            {
                verifying = false;
                // certStorage is emptied. When data came from a file or stream, dataBytes is reset
                // so that content read for this run does not carry into the next; bytes set
                // without a file or stream are kept.
                certStorage.Clear();
                if (!fc.t(dataFile) || (dataStream != null))
                    dataBytes = new byte[] { };
            }
        }

        /// <summary>
        /// Called by the verifier for a reference it could not resolve. Finds El's index in
        /// verifier.References and fires the owner's resolve event. Then it reads the entry at the
        /// same index in references: when fc.t does not hold for its YL string, that string goes
        /// with namespaces to lV.e on signedDocument, otherwise its YS bytes are used.
        /// </summary>
        protected void HandleResolveReference(object Sender, string URI, SBXMLSec.TElXMLReference El)
        {
            if (verifier == null)
                return;
            int Index = -1;
            for (int i = 0; i <= verifier.References.Count - 1; i++)
                if (verifier.References[i] == El)
                {
                    Index = i;
                    break;
                }

            // An index of -1 means El is not one of the current verifier's references; an index
            // outside references has no entry to read.
            if (Index < 0 || Index >= references.get_Count())
                return;
            if (ownerComponent != null)
                ownerComponent.FireResolveReference(URI, Index);
            // The count is read again after the event, so an entry removed while the owner's
            // handler ran is not read.
            if (Index >= references.get_Count())
                return;
            lu uri = references.x(Index);
            if (!fc.t(uri.YL()))
            {
                SBXMLCore.TElXMLDOMElement refer = lV.e(signedDocument, uri.YL(), namespaces);
                // If lV.e returns null, El stays unresolved.
                if (refer != null)
                    El.URINode = refer;
            }
            else
            {
                int dataLength;
                {
                    byte[] uriData = uri.YS();
                    if (uriData != null)
                        dataLength = uriData.Length;
                    else
                        dataLength = 0;
                }
                // Null or empty data leaves El unresolved; otherwise El receives a copy of the
                // bytes.
                if (dataLength > 0)
                    El.URIData = SBUtils.__Global.CloneArray(uri.YS());
            }
        }

        // ++ Property accessors
        public string p()
        {
            return inputFile;
        }

        public void f(string value)
        {
            inputFile = value;
        }

        public string J()
        {
            return dataFile;
        }

        public void G(string value)
        {
            dataFile = value;
        }

        public Stream Q()
        {
            return inputStream;
        }

        public void B(Stream value)
        {
            inputStream = value;
        }

        public Stream L()
        {
            return dataStream;
        }

        public void D(Stream value)
        {
            dataStream = value;
        }

        public byte[] S()
        {
            return inputBytes;
        }

        public void h(byte[] value)
        {
            inputBytes = fc.OA(value);
        }

        public string t()
        {
            return encoding;
        }

        public void x(string value)
        {
            encoding = value;
        }

        public virtual mO rZ()
        {
            return knownCertificatesProperty;
        }

        /// <summary>
        /// A different non-null list is passed to knownCertificates.Ho and the property field
        /// points back at the owned list, so the caller's object itself is not stored. Null clears
        /// the owned list and makes rZ return null. Passing the object rZ returned changes nothing.
        /// </summary>
        public virtual void MW(mO value)
        {
            if (value != knownCertificatesProperty)
                if (value != null)
                {
                    knownCertificates.Ho(value);
                    knownCertificatesProperty = knownCertificates;
                }
                else
                {
                    knownCertificates.Clear();
                    knownCertificatesProperty = null;
                }
        }

        public mn O()
        {
            return signingCertificate;
        }

        public string e()
        {
            return xmlElement;
        }

        public void m(string value)
        {
            xmlElement = value;
        }

        public lc y()
        {
            return namespacesProperty;
        }

        public void t(lc value)
        {
            // Same pattern as MW. The owned namespaces list stays in use for lV.X and lV.e even
            // when the property field is null, and in that case it is empty.
            if (value != namespacesProperty)
                if (value != null)
                {
                    namespaces.Ho(value);
                    namespacesProperty = namespaces;
                }
                else
                {
                    namespaces.Clear();
                    namespacesProperty = null;
                }
        }

        public int z()
        {
            // Read from the current verifier, so it describes the last signature processed.
            return lV.p(verifier.CanonicalizationMethod);
        }

        public string rU()
        {
            return verifier.InclusiveNamespacesPrefixList;
        }

        public string rm()
        {
            // For MAC signatures, the hash comes from the digest method matching the MAC method;
            // otherwise lV.h derives it from SignatureMethod and the signer certificate. Both
            // results go through zO.uH.
            if (verifier.SignatureMethodType == SBXMLSec.constants.mstMAC) // MAC
                return zO.uH(SBXMLSec.__Global.DigestMethodToHashAlgorithm
                    (SBXMLSec.__Global.GetDigestMethodFromMACMethod(verifier.MACMethod)));
            else
                return zO.uH(lV.h(verifier.SignatureMethod, verifier.SignerCertificate));
        }

        public bool rh()
        {
            return SBXMLSec.__Global.IsRSAPSSSignatureMethod(verifier.SignatureMethod);
        }

        public bool rp()
        {
            return verifier.SignatureMethodType == SBXMLSec.constants.mstMAC; // MAC
        }

        public lQ rJ()
        {
            return references;
        }

        public int rQ()
        {
            return signatureValidity;
        }

        public bool rL()
        {
            return allSignaturesValid;
        }

        public string rS()
        {
            return verifier.KeyName;
        }

        public string rt()
        {
            // Unrecognized compliance values report "XML-DSig", the same as scmNone.
            switch (verifier.SignatureCompliance)
            {
                case SBXMLSec.constants.scmEBICS:
                    return "EBICS";
                case SBXMLSec.constants.scmEBICS_H3:
                    return "EBICS_H3";
                case SBXMLSec.constants.scmEBICS_H4:
                    return "EBICS_H4";
                case SBXMLSec.constants.scmEBICS_H5:
                    return "EBICS_H5";
                case SBXMLSec.constants.scmNone:
                    return "XML-DSig";
                default:
                    return "XML-DSig";
            }
        }

        public string rO()
        {
            // Returns an empty string when the verifier has no loaded signature.
            if (verifier.Signature != null)
                return verifier.Signature.ID;
            return "";
        }

        public string re()
        {
            return this.detachedResourceURI;
        }

        public void R(string value)
        {
            this.detachedResourceURI = value;
        }

        public string ry()
        {
            return idAttributeName;
        }

        public void Q(string value)
        {
            idAttributeName = value;
        }

        public string rz()
        {
            return idAttributeNamespaceURI;
        }

        public void U(string value)
        {
            idAttributeNamespaceURI = value;
        }

        public string Ck()
        {
            return dataType;
        }

        public void w(string value)
        {
            // Keeps the caller's spelling for "xml" or "data" in any case, and falls back to "XML"
            // for anything else. For example, "DATA" stays "DATA" and "binary" becomes "XML".
            if (SBStrUtils.__Global.StringEquals(value, "xml", true))
                dataType = value;
            else if (SBStrUtils.__Global.StringEquals(value, "data", true))
                dataType = value;
            else
                dataType = "XML";
        }

        public string Cr()
        {
            return tempPath;
        }

        public void K(string value)
        {
            tempPath = value;
        }

        protected override void T(string PropName, string s)
        {
            // Applies string-configured settings by case-insensitive name, converting the text
            // through Ml() helpers. DataType goes through the property, and so through w's
            // normalization. Unknown names go to the base class.
            nWH componentCopy = this;
            // set fields
            if (SBStrUtils.__Global.StringEquals(PropName, "TempPath", true))
                componentCopy.TempPath = Ml().D(s);
            else if (SBStrUtils.__Global.StringEquals(PropName, "IDAttributeName", true))
                componentCopy.IDAttributeName = Ml().D(s);
            else if (SBStrUtils.__Global.StringEquals(PropName, "IDAttributeNamespaceURI", true))
                componentCopy.IDAttributeNamespaceURI = Ml().D(s);
            else if (SBStrUtils.__Global.StringEquals(PropName, "DetachedResourceURI", true))
                componentCopy.DetachedResourceURI = Ml().D(s);
            else if (SBStrUtils.__Global.StringEquals(PropName, "DataType", true))
                componentCopy.DataType = Ml().D(s);
            else if (SBStrUtils.__Global.StringEquals(PropName, "HMACKey", true))
                hmacKey = Ml().y(s, fc.B());
            else if (SBStrUtils.__Global.StringEquals(PropName, "NormalizeNewLine", true))
                normalizeNewLine = Ml().J(s, normalizeNewLine);
            else if (SBStrUtils.__Global.StringEquals(PropName, "StripWhitespace", true))
                stripWhitespace = Ml().J(s, stripWhitespace);
            else
                // call inherited ( to pass this property to ancestors )
                base.T(PropName, s);
        }
        #endregion
        #region Public Routines
        public override void MP()
        {
            // Releases every owned object before base.MP, so the base cleanup runs after this
            // class's resources are gone.
            Release(ref signedDocument);
            Release(ref dataDocument);
            Release(ref knownCertificates);
            // signingCertificate stays null when no verified signature carried a signer
            // certificate.
            if (signingCertificate != null)
                Release(ref signingCertificate);
            Release(ref certStorage);
            Release(ref namespaces);
            Release(ref verifier);
            Release(ref references);
            base.MP();
        }

        /// <summary>
        /// Exposed as Verify: references resolve only against the signed document, and no data
        /// source is checked or loaded.
        /// </summary>
        [fE("Verify")]
        public void CC()
        {
            nWH componentCopy = this;
            componentCopy.DoVerify(false);
        }

        /// <summary>
        /// Exposed as VerifyDetached: the data source is validated and loaded, and VerifySignature
        /// runs the external pass first.
        /// </summary>
        [fE("VerifyDetached")]
        public void Cb()
        {
            nWH componentCopy = this;
            componentCopy.DoVerify(true);
        }
        #endregion
        /// <summary>
        /// T and the other string-setting paths use this shared Wz instance for value conversion.
        /// </summary>
        public override fY.bp Ml()
        {
            return Wz.Instance;
        }

        #region Class elements
        [fK]
        protected string KeyName
        {
            get
            {
                nWH componentCopy = this;
                return componentCopy.rS();
            }
        }

        [fK]
        protected string SignatureCompliance
        {
            get
            {
                nWH componentCopy = this;
                return componentCopy.rt();
            }
        }

        [fK]
        protected string InclusiveNamespacesPrefixList
        {
            get
            {
                nWH componentCopy = this;
                return componentCopy.rU();
            }
        }

        [fK]
        protected string DetachedResourceURI
        {
            get
            {
                nWH componentCopy = this;
                return componentCopy.re();
            }
            set
            {
                nWH componentCopy = this;
                componentCopy.R(value);
            }
        }

        [fK]
        protected string SignatureID
        {
            get
            {
                nWH componentCopy = this;
                return componentCopy.rO();
            }
        }

        [fK]
        protected string IDAttributeName
        {
            get
            {
                nWH componentCopy = this;
                return componentCopy.ry();
            }
            set
            {
                nWH componentCopy = this;
                componentCopy.Q(value);
            }
        }

        [fK]
        protected string IDAttributeNamespaceURI
        {
            get
            {
                nWH componentCopy = this;
                return componentCopy.rz();
            }
            set
            {
                nWH componentCopy = this;
                componentCopy.U(value);
            }
        }

        /// <summary>
        /// T assigns DataType through this property, so configured values pass w's normalization.
        /// </summary>
        [fK]
        protected string DataType
        {
            get
            {
                nWH componentCopy = this;
                return componentCopy.Ck();
            }
            set
            {
                nWH componentCopy = this;
                componentCopy.w(value);
            }
        }

        [fK]
        protected string TempPath
        {
            get
            {
                nWH componentCopy = this;
                return componentCopy.Cr();
            }
            set
            {
                nWH componentCopy = this;
                componentCopy.K(value);
            }
        }

        /// <summary>
        /// Canonicalization method of the last processed signature, converted through lV.p.
        /// </summary>
        [fO("XMLCanonicalizationMethod")]
        public int k
        {
            get
            {
                nWH componentCopy = this;
                return componentCopy.z();
            }
        }

        public bool CN()
        {
            nWH componentCopy = this;
            return componentCopy.rh();
        }

        /// <summary>
        /// Exposes signatureValidity, so after a run with several signatures it holds the last
        /// one's status, while rL reports whether all of them passed.
        /// </summary>
        [fO("XMLSignatureValidity")]
        public int r
        {
            get
            {
                nWH componentCopy = this;
                return componentCopy.rQ();
            }
        }

        /// <summary>
        /// Factory registered through Ml: Ms reports nWH as the type and b creates an instance for
        /// a given owner and container.
        /// </summary>
        public class Wz : sT.bD
        {
            internal static readonly nWH.Wz Instance = new Wz();

            public Wz() : base()
            {
            }

            public override Type Ms()
            {
                return typeof(nWH);
            }

            public override object b(object owner, object container)
            {
                return new nWH(owner, container);
            }

            public override void Mu()
            {
                base.Mu();
            }

            public override void MF()
            {
                base.MF();
            }
        }
        #endregion
    }
}
