/*
 * Wraps a native CRL object held in CrlHandle and exposes its issuer, update dates, entry count,
 * signed bytes, signature algorithm, authority key identifier, source and delta flag as strings,
 * ints and byte arrays. Constructors fill the handle through CertificateLoader.LoadCRL from a path
 * (with optional socket, proxy and TLS settings), a stream or a byte range, or leave it empty. The
 * path constructor records the path as the location. A non-empty override string replaces the
 * algorithm name read from the handle.
 */
namespace Core {
    using nsoftware.SecureBlackbox;

    [ParamInfo("CRL", 263, "")]
    public class CrlHolder : CloneableItem {
        protected internal string location;
        protected internal SBCRLEx.TElCertificateRevocationListEx CrlHandle;
        /// <summary>
        /// The loading constructors never assign this field, so it stays null for them; the default
        /// constructor sets it to empty. GetSignatureAlgorithm treats null and empty alike.
        /// </summary>
        protected internal string signatureAlgorithmOverride;
        public override void CopyFrom(CloneableItem source) {
            // Any source that is not a CrlHolder goes to ThrowInvalidObjectType before the casts
            // below run. The override string is not copied, so the target keeps its own.
            if (!(source is CrlHolder)) {
                ValueUtilities.ThrowInvalidObjectType();
            }
            // Assign is called on this holder's own handle, so the CrlHandle reference itself
            // never changes here.
            CrlHandle.Assign((source as CrlHolder).CrlHandle);
            location = (source as CrlHolder).location;
        }
        /// <summary>
        /// Returns an empty holder from the default constructor; no data from this instance is
        /// carried over.
        /// </summary>
        public override CloneableItem NewInstance() {
            CloneableItem result = new CrlHolder();
            return result;
        }
        public string GetLocation() {
            string result = location;
            return result;
        }
        public byte[] SaveToBytes() {
            byte[] result = CrlHandle.SaveToBuffer();
            return result;
        }
        public string GetIssuerDn() {
            string result;
            if (StreamUtils.IsNotNull(CrlHandle.Issuer)) {
                result = CrlHandle.Issuer.SaveToDNString();
            } else {
                result = "";
            }
            return result;
        }
        public string GetIssuerName() {
            string result = CryptoHelpers.GetFriendlyNameFromRDN(CrlHandle.Issuer);
            return result;
        }
        public string GetThisUpdate() {
            string result = ValueUtilities.FormatDateTime(CrlHandle.ThisUpdate);
            return result;
        }
        public string GetNextUpdate() {
            string result = ValueUtilities.FormatDateTime(CrlHandle.NextUpdate);
            return result;
        }
        public int GetEntryCount() {
            int result = CrlHandle.Count;
            return result;
        }
        public byte[] GetTbsBytes() {
            byte[] result = CrlHandle.TBS;
            return result;
        }
        public string GetSignatureAlgorithm() {
            string overrideValue = signatureAlgorithmOverride;
            int length;
            if (overrideValue != null) {
                length = overrideValue.Length;
            } else {
                length = 0;
            }
            string result;
            // Null and empty overrides both give length 0 and fall through to the handle. For
            // example, an override of "X" returns "X", while "" returns the name
            // FindPublicKeyAlgorithmName finds for CrlHandle.SignatureAlgorithm.
            if (length > 0) {
                result = signatureAlgorithmOverride;
            } else {
                result = CryptoHelpers.FindPublicKeyAlgorithmName(CrlHandle.SignatureAlgorithm);
            }
            return result;
        }
        public byte[] GetAuthorityKeyId() {
            byte[] result;
            // The lowest bit of Extensions.Included gates the authority key identifier here and in
            // SetAuthorityKeyId. When that bit is clear, an empty byte array is returned even if a
            // KeyIdentifier is stored.
            if ((1 & CrlHandle.Extensions.Included) == 1) {
                result = CrlHandle.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
            } else {
                result = ValueUtilities.EmptyBytes();
            }
            return result;
        }
        public void SetAuthorityKeyId(byte[] keyId) {
            byte[] buffer = keyId;
            int length;
            if (keyId != null) {
                length = buffer.Length;
            } else {
                length = 0;
            }
            // A null or zero-length keyId only clears the flag bit, so any earlier KeyIdentifier
            // stays stored but is no longer included.
            if (length > 0) {
                CrlHandle.Extensions.Included = (CrlHandle.Extensions.Included | 1);
                CrlHandle.Extensions.AuthorityKeyIdentifier.KeyIdentifier = keyId;
            } else {
                // 65534 masks off the lowest bit and keeps bits 1 through 15. For example,
                // Included = 3 gives 3 & 65534 = 2.
                CrlHandle.Extensions.Included = (CrlHandle.Extensions.Included & 65534);
            }
        }
        public int GetSource() {
            int result;
            // A null handle gives 0; otherwise the handle's Source is passed through
            // CryptoHelpers.NormalizeCode.
            if (StreamUtils.IsNotNull(CrlHandle)) {
                result = CryptoHelpers.NormalizeCode(CrlHandle.Source);
            } else {
                result = 0;
            }
            return result;
        }
        public int GetIsDelta() {
            int result;
            // A null handle gives 0, a handle whose CRLType is crtDelta gives 1, and any other
            // type gives 0.
            if (!StreamUtils.IsNotNull(CrlHandle) ? false : CrlHandle.CRLType == SBCRL.TSBCRLType.crtDelta) {
                result = 1;
            } else {
                result = 0;
            }
            return result;
        }
        public void SetThisUpdate(string value) {
            CrlHandle.ThisUpdate = ValueUtilities.ParseDateTime(value);
        }
        public void SetNextUpdate(string value) {
            CrlHandle.NextUpdate = ValueUtilities.ParseDateTime(value);
        }
        public void SetCustomSignatureAlgorithm(string value) {
            signatureAlgorithmOverride = value;
        }
        public string GetCustomSignatureAlgorithm() {
            string result = signatureAlgorithmOverride;
            return result;
        }
        public CrlHolder() {
            CrlHandle = new SBCRLEx.TElCertificateRevocationListEx(null);
            signatureAlgorithmOverride = "";
        }
        public CrlHolder(string path) : this(path, null, null, null) {
        }
        [MethodInfo("", true)]
        public CrlHolder(string path, SocketSettingsStore socketSettings, ProxyOptions proxy, TlsSettingsData tlsSettings) {
            CrlHandle = new SBCRLEx.TElCertificateRevocationListEx(null);
            CertificateLoader.LoadCRL(CrlHandle, path, socketSettings, proxy, tlsSettings);
            // Only path-based loading records a location; the byte-range constructor leaves it
            // null.
            location = path;
        }
        [MethodInfo("", true)]
        public CrlHolder(System.IO.Stream stream) {
            CrlHolder self = this;
            CrlHandle = new SBCRLEx.TElCertificateRevocationListEx(null);
            CertificateLoader.LoadCRL(CrlHandle, stream);
            location = self.Location;
        }
        [MethodInfo("", true)]
        public CrlHolder(byte[] buffer, int startIndex, int count) {
            CrlHandle = new SBCRLEx.TElCertificateRevocationListEx(null);
            CertificateLoader.LoadCRL(CrlHandle, buffer, startIndex, count);
        }
        public override void DisposeManaged() {
            // The handle passes through an object variable so DisposeAndNull can take it by ref.
            // Whatever that helper leaves there is cast back into CrlHandle before the base class
            // cleans up.
            object handle = CrlHandle;
            ValueUtilities.DisposeAndNull(ref handle);
            CrlHandle = (SBCRLEx.TElCertificateRevocationListEx)handle;
            base.DisposeManaged();
        }
        public string Location {
            get {
                CrlHolder self = this;
                return self.GetLocation();
            }
        }
        [PropertyInfo(false)]
        public SBCRLEx.TElCertificateRevocationListEx NativeCRL {
            get {
                return CrlHandle;
            }
        }
        public int Source {
            get {
                CrlHolder self = this;
                return self.GetSource();
            }
        }
        [Label("CRLType")]
        public int IsDelta {
            get {
                CrlHolder self = this;
                return self.GetIsDelta();
            }
        }
    }
}
