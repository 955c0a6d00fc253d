/*
 * Implements two key derivation methods for XML Encryption key info. Each one reads its parameters
 * from an XML element, writes them back, and derives key bytes from a shared secret. The PBKDF2
 * method owns a salt object and a PRF identifier object and lets them handle their own XML. In
 * Derive it passes their values to a PKCS#5 PBE object. The ConcatKDF method stores its parameters
 * as byte arrays, serialized as hex attributes, and computes the derivation itself by hashing a
 * counter, the secret and those arrays. Both need their fields filled by LoadFromXML or the
 * property setters before SaveToXML or Derive is called.
 */
using SBCryptoProv;
using SBHashFunction;
using SBPKCS5;
using SBXMLCore;
using SBXMLDefs;
using System;
namespace SBXMLSec {
    public class TElXMLKeyInfoPBKDF2DerivationMethod : TElXMLKeyInfoKeyDerivationMethod {
        /// <summary>
        /// These identifiers are passed as opaque values: the first two to the TElPKCS5PBE
        /// constructor, the HMAC ones to PseudoRandomFunction in Derive.
        /// </summary>
        private const int PBEAlgorithm = 28677;
        private const int DefaultDigestAlgorithm = 28932;
        private const int PRFHMACSHA1 = 29441;
        private const int PRFHMACSHA256 = 29443;
        private const int PRFHMACSHA384 = 29444;
        private const int PRFHMACSHA512 = 29445;
        /// <summary>
        /// The salt object is owned by this instance. It is created in the constructor and freed in
        /// Destroy, so an object assigned through the Salt setter is also freed there.
        /// </summary>
        protected internal TElXMLPBKDF2Salt FSalt;
        /// <summary>
        /// Zero means unset for both the iteration count and the key length. A zero in either makes
        /// LoadFromXML and SaveToXML throw.
        /// </summary>
        protected internal uint FIterationCount;
        protected internal uint FKeyLength;
        protected internal TElXMLPRFAlgorithmIdentifierType FPRFAlgorithm;
        /// <summary>
        /// A new object has an empty salt, the PRF object's default algorithm and zero count and
        /// length, so it must be loaded or filled through the properties before it can be saved.
        /// </summary>
        public TElXMLKeyInfoPBKDF2DerivationMethod() {
            FSalt = new TElXMLPBKDF2Salt();
            FPRFAlgorithm = new TElXMLPRFAlgorithmIdentifierType();
            FIterationCount = 0;
            FKeyLength = 0;
            FAlgorithm = "http://www.w3.org/2009/xmlenc11#pbkdf2";
        }
        public override void Destroy() {
            // FreeAndNil clears only the local obj, so each field is set to null explicitly
            // afterwards. The base Destroy runs last.
            object obj = FSalt;
            SBUtils.__Global.FreeAndNil(ref obj);
            FSalt = null;
            obj = FPRFAlgorithm;
            SBUtils.__Global.FreeAndNil(ref obj);
            FPRFAlgorithm = null;
            base.Destroy();
        }
        public override void LoadFromXML(TElXMLDOMElement Element) {
            TElXMLDOMElement el;
            TElXMLDOMElement sub;
            // The base loader must run first, because the algorithm check below reads FAlgorithm
            // after it.
            base.LoadFromXML(Element);
            if (!SBStrUtils.__Global.StringEquals(FAlgorithm, "http://www.w3.org/2009/xmlenc11#pbkdf2")) {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            // All four parameters are looked up by name inside PBKDF2-params, so their order in
            // the document doesn't matter. A missing one throws.
            sub = SBXMLUtils.__Global.FindElementByName(Element, "PBKDF2-params", "http://www.w3.org/2009/xmlenc11#");
            if (sub == null) {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            el = SBXMLUtils.__Global.FindElementByName(sub, "IterationCount", "http://www.w3.org/2009/xmlenc11#");
            if (el == null) {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            FIterationCount = (uint)(SBStrUtils.__Global.StrToInt(el.TextContent));
            el = SBXMLUtils.__Global.FindElementByName(sub, "KeyLength", "http://www.w3.org/2009/xmlenc11#");
            if (el == null) {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            FKeyLength = (uint)(SBStrUtils.__Global.StrToInt(el.TextContent));
            // A zero iteration count or zero key length is rejected here, so any object that loads
            // successfully also passes the same check in SaveToXML.
            if ((FIterationCount <= 0) || (FKeyLength == 0)) {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            el = SBXMLUtils.__Global.FindElementByName(sub, "Salt", "http://www.w3.org/2009/xmlenc11#");
            if (el == null) {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            // The salt object checks its own element name and requires a Specified child.
            FSalt.LoadFromXML(el);
            el = SBXMLUtils.__Global.FindElementByName(sub, "PRF", "http://www.w3.org/2009/xmlenc11#");
            if (el == null) {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            FPRFAlgorithm.LoadFromXML(el);
        }
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) {
            TElXMLDOMElement EncryptionMethod, PBKDF2Params, param;
            // This check runs before the base element is built, so an invalid object throws
            // without creating any nodes in Document.
            if ((FIterationCount <= 0) || (FKeyLength == 0)) {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            EncryptionMethod = base.SaveToXML(Document, Formatter);
            PBKDF2Params = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "PBKDF2-params");
            EncryptionMethod.AppendChild(PBKDF2Params);
            // Children are appended in the order Salt, IterationCount, KeyLength, PRF. The loader
            // finds them by name, so it reads this order back just as it reads any other.
            param = FSalt.SaveToXML(Document, Formatter);
            PBKDF2Params.AppendChild(param);
            param = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "IterationCount");
            param.TextContent = SBStrUtils.__Global.IntToStr((long)FIterationCount);
            PBKDF2Params.AppendChild(param);
            param = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "KeyLength");
            param.TextContent = SBStrUtils.__Global.IntToStr((long)FKeyLength);
            PBKDF2Params.AppendChild(param);
            param = FPRFAlgorithm.SaveToXML(Document, Formatter);
            PBKDF2Params.AppendChild(param);
            return EncryptionMethod;
        }
        public override byte[] Derive(byte[] SharedSecret, int KeyDataLen) {
            TElPKCS5PBE pbe;
            string PRFAlgStr = "";
            // A fresh PBE object is created for each call and freed in finally, including when the
            // PRF turns out to be unsupported.
            pbe = new TElPKCS5PBE(PBEAlgorithm, DefaultDigestAlgorithm, true);
            try {
                // The PRF URI is mapped to an HMAC identifier for SHA-1, SHA-256, SHA-384 or
                // SHA-512. Any other URI throws before the salt or count is set. The PRF object's
                // default URI selects HMAC-SHA256.
                PRFAlgStr = FPRFAlgorithm.Algorithm;
                if (SBStrUtils.__Global.StringEquals(PRFAlgStr, "http://www.w3.org/2000/09/xmldsig#hmac-sha1")) {
                    pbe.PseudoRandomFunction = PRFHMACSHA1;
                } else {
                    if (SBStrUtils.__Global.StringEquals(PRFAlgStr, "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256")) {
                        pbe.PseudoRandomFunction = PRFHMACSHA256;
                    } else {
                        if (SBStrUtils.__Global.StringEquals(PRFAlgStr, "http://www.w3.org/2001/04/xmldsig-more#hmac-sha384")) {
                            pbe.PseudoRandomFunction = PRFHMACSHA384;
                        } else {
                            if (SBStrUtils.__Global.StringEquals(PRFAlgStr, "http://www.w3.org/2001/04/xmldsig-more#hmac-sha512")) {
                                pbe.PseudoRandomFunction = PRFHMACSHA512;
                            } else {
                                throw new EElXMLError(725763, "Hash algorithm not supported");
                            }
                        }
                    }
                }
                pbe.Salt = FSalt.Specified;
                pbe.IterationCount = (int)(FIterationCount);
                // The requested output length comes from FKeyLength multiplied by 8; for example,
                // KeyLength 32 passes 256.
                return pbe.DeriveKey(SharedSecret, (int)(FKeyLength * 8));
            }finally {
                object obj = pbe;
                SBUtils.__Global.FreeAndNil(ref obj);
                pbe = null;
            }
        }

        /// <summary>
        /// The setter replaces the owned salt without freeing the previous one. Whatever object is
        /// current when Destroy runs is the one that gets freed.
        /// </summary>
        public TElXMLPBKDF2Salt Salt {
            get {
                return FSalt;
            }
            set {
                FSalt = value;
            }
        }

        public uint IterationCount {
            get {
                return FIterationCount;
            }
            set {
                FIterationCount = value;
            }
        }

        public uint KeyLength {
            get {
                return FKeyLength;
            }
            set {
                FKeyLength = value;
            }
        }

        public TElXMLPRFAlgorithmIdentifierType PRFAlgorithm {
            get {
                return FPRFAlgorithm;
            }
            set {
                FPRFAlgorithm = value;
            }
        }
    }

    /// <summary>
    /// Holds the PBKDF2 salt bytes and converts them to and from a Salt element whose Specified
    /// child carries them as Base64 text.
    /// </summary>
    public class TElXMLPBKDF2Salt : TElXMLCustomElement {
        protected internal byte[] FSpecified;
        public TElXMLPBKDF2Salt() {
            // The salt starts empty, so SaveToXML throws until a salt is loaded or assigned.
            FSpecified = SBUtils.__Global.EmptyArray();
        }

        public override void Destroy() {
            SBUtils.__Global.ReleaseArray(ref FSpecified);
            base.Destroy();
        }

        public override void LoadFromXML(TElXMLDOMElement Element) {
            TElXMLDOMElement subElement;
            string s = "";
            if (Element == null) {
                throw new EElXMLError(725003, "No XML element available.");
            }
            // The element is accepted when its local name is Salt and either its namespace URI
            // matches or its prefix is xenc11. A wrong local name always fails.
            if ((Element.LocalName != "Salt") || ((Element.NamespaceURI != "http://www.w3.org/2009/xmlenc11#") && (Element.Prefix != "xenc11"))) {
                throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "xenc11", "Salt");
            }
            subElement = SBXMLUtils.__Global.FindElementByName(Element, "Specified", "http://www.w3.org/2009/xmlenc11#");
            if (subElement != null) {
                s = subElement.TextContent;
                // The decoded Base64 bytes replace the current salt array.
                FSpecified = SBEncoding.__Global.Base64DecodeArray(s);
            } else {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) {
            TElXMLDOMElement Salt, subElement;
            if (Document == null) {
                throw new EElXMLError(725002, "No XML document available.");
            }
            Salt = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "Salt");
            // A null or zero-length salt cannot be written; SaveToXML throws instead of emitting
            // an empty Salt element.
            if ((FSpecified != null ? FSpecified.Length : 0) > 0) {
                subElement = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "Specified");
                subElement.TextContent = SBEncoding.__Global.Base64EncodeArray(FSpecified, false);
                Salt.AppendChild(subElement);
            } else {
                throw new EElXMLError(725003, "No XML element available.");
            }
            return Salt;
        }

        /// <summary>
        /// The setter stores the caller's array reference. A null value is handled by the length
        /// check in SaveToXML.
        /// </summary>
        public byte[] Specified {
            get {
                return FSpecified;
            }
            set {
                FSpecified = value;
            }
        }
    }

    /// <summary>
    /// Holds the PRF algorithm URI and converts it to and from a PRF element that carries the URI
    /// in its Algorithm attribute.
    /// </summary>
    public class TElXMLPRFAlgorithmIdentifierType : TElXMLCustomElement {
        protected internal string FAlgorithm;
        public TElXMLPRFAlgorithmIdentifierType() {
            // The default is HMAC-SHA256, one of the four URIs that the PBKDF2 Derive accepts.
            FAlgorithm = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256";
        }

        public override void Destroy() {
            SBUtils.__Global.ReleaseString(ref FAlgorithm);
            base.Destroy();
        }

        public override void LoadFromXML(TElXMLDOMElement Element) {
            if (Element == null) {
                throw new EElXMLError(725003, "No XML element available.");
            }
            // The same name and namespace-or-prefix rule applies as for the Salt element.
            if ((Element.LocalName != "PRF") || ((Element.NamespaceURI != "http://www.w3.org/2009/xmlenc11#") && (Element.Prefix != "xenc11"))) {
                throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "xenc11", "PRF");
            }
            // The attribute value is stored without being checked. An unsupported URI only fails
            // later, when the PBKDF2 Derive maps it.
            FAlgorithm = Element["Algorithm"];
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) {
            TElXMLDOMElement el;
            if (Document == null) {
                throw new EElXMLError(725002, "No XML document available.");
            }
            el = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "PRF");
            el.SetAttribute("Algorithm", FAlgorithm);
            return el;
        }

        public string Algorithm {
            get {
                return FAlgorithm;
            }
            set {
                FAlgorithm = value;
            }
        }
    }

    /// <summary>
    /// ConcatKDF derivation. The parameters are saved as hex attributes of ConcatKDFParams plus a
    /// DigestMethod child, and Derive hashes them together with the shared secret, one digest block
    /// at a time.
    /// </summary>
    public class TElXMLKeyInfoConcatKDFDerivationMethod : TElXMLKeyInfoKeyDerivationMethod {
        /// <summary>
        /// These are hash identifiers for TElHashFunction. DigestSHA256 has the same value as
        /// DefaultDigestAlgorithm in the PBKDF2 class.
        /// </summary>
        private const int DigestSHA1 = 28929;
        private const int DigestSHA256 = 28932;
        private const int DigestSHA384 = 28933;
        private const int DigestSHA512 = 28934;
        protected internal byte[] FAlgorithmID;
        protected internal byte[] FPartyUInfo;
        protected internal byte[] FPartyVInfo;
        protected internal byte[] FSuppPubInfo;
        protected internal byte[] FSuppPrivInfo;
        protected internal string FDigestMethod;
        /// <summary>
        /// All arrays start empty and the digest defaults to SHA-256. On a fresh object, Derive
        /// therefore hashes only the counter and the secret.
        /// </summary>
        public TElXMLKeyInfoConcatKDFDerivationMethod() {
            FAlgorithmID = SBUtils.__Global.EmptyArray();
            FPartyUInfo = SBUtils.__Global.EmptyArray();
            FPartyVInfo = SBUtils.__Global.EmptyArray();
            FSuppPubInfo = SBUtils.__Global.EmptyArray();
            FSuppPrivInfo = SBUtils.__Global.EmptyArray();
            FDigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
            FAlgorithm = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
        }

        public override void Destroy() {
            SBUtils.__Global.ReleaseArray(ref FAlgorithmID);
            SBUtils.__Global.ReleaseArray(ref FPartyUInfo);
            SBUtils.__Global.ReleaseArray(ref FPartyVInfo);
            SBUtils.__Global.ReleaseArray(ref FSuppPubInfo);
            SBUtils.__Global.ReleaseArray(ref FSuppPrivInfo);
            SBUtils.__Global.ReleaseString(ref FDigestMethod);
            base.Destroy();
        }

        public override void LoadFromXML(TElXMLDOMElement Element) {
            TElXMLDOMElement sub;
            string temp = "";
            // As in the PBKDF2 loader, FAlgorithm is checked after the base load has run.
            base.LoadFromXML(Element);
            if (!SBStrUtils.__Global.StringEquals(FAlgorithm, "http://www.w3.org/2009/xmlenc11#ConcatKDF")) {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            sub = SBXMLUtils.__Global.FindElementByName(Element, "ConcatKDFParams", "http://www.w3.org/2009/xmlenc11#");
            if (sub == null) {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            // AlgorithmID, PartyUInfo and PartyVInfo are required non-empty hex attributes. A
            // missing or empty one throws.
            temp = sub["AlgorithmID"];
            if (SBStrUtils.__Global.StringIsEmpty(temp)) {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            FAlgorithmID = SBXMLSec.__Global.HexToArray(temp);
            temp = sub["PartyUInfo"];
            if (SBStrUtils.__Global.StringIsEmpty(temp)) {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            FPartyUInfo = SBXMLSec.__Global.HexToArray(temp);
            temp = sub["PartyVInfo"];
            if (SBStrUtils.__Global.StringIsEmpty(temp)) {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            FPartyVInfo = SBXMLSec.__Global.HexToArray(temp);
            // The two supplementary fields are optional. When an attribute is absent, the field is
            // reset to an empty array rather than keeping an earlier value.
            temp = sub["SuppPubInfo"];
            if (!SBStrUtils.__Global.StringIsEmpty(temp)) {
                FSuppPubInfo = SBXMLSec.__Global.HexToArray(temp);
            } else {
                FSuppPubInfo = SBUtils.__Global.EmptyArray();
            }
            temp = sub["SuppPrivInfo"];
            if (!SBStrUtils.__Global.StringIsEmpty(temp)) {
                FSuppPrivInfo = SBXMLSec.__Global.HexToArray(temp);
            } else {
                FSuppPrivInfo = SBUtils.__Global.EmptyArray();
            }
            // DigestMethod is searched for under ConcatKDFParams in the XML Signature namespace.
            // Its Algorithm attribute replaces the default digest URI.
            sub = SBXMLUtils.__Global.FindElementByName(sub, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#");
            if (sub == null) {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            FDigestMethod = sub["Algorithm"];
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) {
            TElXMLDOMElement EncryptionMethod, ConcatKDFParams;
            TElXMLDOMElement DigestMethod;
            EncryptionMethod = base.SaveToXML(Document, Formatter);
            ConcatKDFParams = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "ConcatKDFParams");
            EncryptionMethod.AppendChild(ConcatKDFParams);
            // These three attributes are always written, even when empty, because the loader
            // requires all three.
            ConcatKDFParams.SetAttribute("AlgorithmID", SBXMLSec.__Global.ArrayToHex(FAlgorithmID));
            ConcatKDFParams.SetAttribute("PartyUInfo", SBXMLSec.__Global.ArrayToHex(FPartyUInfo));
            ConcatKDFParams.SetAttribute("PartyVInfo", SBXMLSec.__Global.ArrayToHex(FPartyVInfo));
            // The optional fields are written only when non-empty. This mirrors the loader, which
            // treats an absent attribute as an empty array.
            if ((FSuppPubInfo != null ? FSuppPubInfo.Length : 0) > 0) {
                ConcatKDFParams.SetAttribute("SuppPubInfo", SBXMLSec.__Global.ArrayToHex(FSuppPubInfo));
            }
            if ((FSuppPrivInfo != null ? FSuppPrivInfo.Length : 0) > 0) {
                ConcatKDFParams.SetAttribute("SuppPrivInfo", SBXMLSec.__Global.ArrayToHex(FSuppPrivInfo));
            }
            DigestMethod = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestMethod");
            ConcatKDFParams.AppendChild(DigestMethod);
            DigestMethod.SetAttribute("Algorithm", FDigestMethod);
            return EncryptionMethod;
        }

        /// <summary>
        /// KeyDataLen is in bits. It is divided by the digest size in bits to count hash blocks,
        /// and by 8 to get the number of bytes returned.
        /// </summary>
        public override byte[] Derive(byte[] SharedSecret, int KeyDataLen) {
            TElHashFunction hash;
            int HashID = 0;
            int OutputLen = 0;
            int i = 0;
            int repCount = 0;
            byte[] IterationBuffer = null, tempBuffer = null, result = null;
            byte[] prepHash;
            double t;
            result = new byte[0];
            // An exact string comparison picks the digest and its output size in bits. Any other
            // URI throws before hashing starts.
            if (FDigestMethod == "http://www.w3.org/2000/09/xmldsig#sha1") {
                HashID = DigestSHA1;
                OutputLen = 160;
            } else {
                if (FDigestMethod == "http://www.w3.org/2001/04/xmlenc#sha256") {
                    HashID = DigestSHA256;
                    OutputLen = 256;
                } else {
                    if (FDigestMethod == "http://www.w3.org/2001/04/xmldsig-more#sha384") {
                        HashID = DigestSHA384;
                        OutputLen = 384;
                    } else {
                        if (FDigestMethod == "http://www.w3.org/2001/04/xmlenc#sha512") {
                            HashID = DigestSHA512;
                            OutputLen = 512;
                        } else {
                            throw new EElXMLError(725763, "Hash algorithm not supported");
                        }
                    }
                }
            }
            // The block count is rounded up. With SHA-256 and KeyDataLen 384, 384/256 = 1.5 gives
            // 2 blocks, or 64 bytes. KeyDataLen 0 gives no blocks and an empty result.
            t = (double)KeyDataLen / OutputLen;
            repCount = (int)(Math.Ceiling(t));
            // This fixed input is hashed after the counter and secret in every block: AlgorithmID,
            // PartyUInfo, PartyVInfo, then whichever supplementary fields are non-empty.
            prepHash = SBBufferUtils.__Global.SBConcatArrays(FAlgorithmID, FPartyUInfo, FPartyVInfo);
            if ((FSuppPubInfo != null ? FSuppPubInfo.Length : 0) > 0) {
                prepHash = SBBufferUtils.__Global.SBConcatArrays(prepHash, FSuppPubInfo);
            }
            if ((FSuppPrivInfo != null ? FSuppPrivInfo.Length : 0) > 0) {
                prepHash = SBBufferUtils.__Global.SBConcatArrays(prepHash, FSuppPrivInfo);
            }
            // A single hash object is reset at the start of each block and freed in finally.
            hash = new TElHashFunction(HashID, (TElCustomCryptoProvider)null);
            try {
                for (i = 1; i <= repCount; i++) {
                    // Block i hashes the counter i, starting at 1, then SharedSecret, then the
                    // fixed input. The resulting digests are appended to result in order.
                    IterationBuffer = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(i));
                    hash.Reset();
                    hash.Update(IterationBuffer);
                    hash.Update(SharedSecret);
                    hash.Update(prepHash);
                    tempBuffer = hash.Finish();
                    result = SBBufferUtils.__Global.SBConcatArrays(result, tempBuffer);
                    // The per-block buffers are released once their bytes have been appended to
                    // result.
                    SBUtils.__Global.ReleaseArrays(ref IterationBuffer, ref tempBuffer);
                }
            }finally {
                object obj = hash;
                SBUtils.__Global.FreeAndNil(ref obj);
                hash = null;
            }
            // The result is truncated to whole bytes: KeyDataLen 384 keeps 48 of the 64 bytes. A
            // bit count that isn't a multiple of 8 is rounded down, so 100 gives 12 bytes.
            KeyDataLen /= 8;
            if ((result != null ? result.Length : 0) > KeyDataLen) {
                result = SBStrUtils.__Global.SBCopy(result, 0, KeyDataLen);
            }
            return result;
        }

        /// <summary>
        /// The setters for these byte arrays store the caller's reference. Destroy releases
        /// whatever array is current at that time.
        /// </summary>
        public byte[] AlgorithmID {
            get {
                return FAlgorithmID;
            }
            set {
                FAlgorithmID = value;
            }
        }

        public byte[] PartyUInfo {
            get {
                return FPartyUInfo;
            }
            set {
                FPartyUInfo = value;
            }
        }

        public byte[] PartyVInfo {
            get {
                return FPartyVInfo;
            }
            set {
                FPartyVInfo = value;
            }
        }

        public byte[] SuppPubInfo {
            get {
                return FSuppPubInfo;
            }
            set {
                FSuppPubInfo = value;
            }
        }

        public byte[] SuppPrivInfo {
            get {
                return FSuppPrivInfo;
            }
            set {
                FSuppPrivInfo = value;
            }
        }

        /// <summary>
        /// The value must be one of the four digest URIs that Derive accepts, or Derive throws.
        /// </summary>
        public string DigestMethod {
            get {
                return FDigestMethod;
            }
            set {
                FDigestMethod = value;
            }
        }
    }
}
