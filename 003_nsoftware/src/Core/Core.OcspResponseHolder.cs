/*
 * Wraps a native OCSP response held in FResponse and exposes its serialized bytes, response count,
 * responder identity, production time, signature algorithm, location and source. Constructors load
 * the response through CertificateLoader.LoadOCSP from a byte range, a path or a stream, or create
 * an empty one. The path constructor records the path as the location, and SetLocation can assign
 * one later. A non-empty signature algorithm override replaces the name read from the response.
 */
namespace Core {
    using nsoftware.SecureBlackbox;
    using SBOCSPClient;

    [ParamInfo("OCSPResponse", 264, "")]
    public class
    OcspResponseHolder : CloneableItem {
        protected internal TElOCSPResponse FResponse;
        protected internal string location;
        /// <summary>
        /// This is empty after the default constructor and null after the loading ones;
        /// GetSigAlgorithm treats both as no override.
        /// </summary>
        protected internal string signatureAlgorithmOverride;
        public override CloneableItem NewInstance() {
            CloneableItem result = new OcspResponseHolder();
            return result;
        }
        public override void CopyFrom(CloneableItem source) {
            // Sources that are not an OcspResponseHolder go to ThrowInvalidObjectType first. The
            // response and location are copied, but the override string is not.
            if (!(source is OcspResponseHolder)) {
                ValueUtilities.ThrowInvalidObjectType();
            }
            FResponse.Assign((source as OcspResponseHolder).FResponse);
            location = (source as OcspResponseHolder).location;
        }
        public byte[] GetBytes() {
            // Saving takes two passes. SaveBasic first runs with a null buffer and size 0, and the
            // buffer is resized to the size that call leaves. The second call writes into the
            // buffer, and a final resize trims the array to the size the second call reports.
            int size = 0;
            byte[] buffer = default;
            FResponse.SaveBasic(ref buffer, 0, ref size);
            buffer = ValueUtilities.ResizeBytes(buffer, size);
            FResponse.SaveBasic(ref buffer, 0, ref size);
            buffer = ValueUtilities.ResizeBytes(buffer, size);
            return buffer;
        }
        public int GetResponseCount() {
            int result = FResponse.ResponseCount;
            return result;
        }
        public string GetIssuer() {
            byte[] keyHash;
            string result;
            // A responder identified by name wins. Otherwise a non-empty SHA-1 key hash becomes
            // "SHA1KeyHash:" followed by BinaryToString of the whole hash (offset 0, full length);
            // with neither, the result is empty.
            if (FResponse.ResponderID.Name.Count > 0) {
                result = CryptoHelpers.GetFriendlyNameFromRDN(FResponse.ResponderID.Name);
            } else {
                byte[] hash = FResponse.ResponderID.SHA1KeyHash;
                int hashLength;
                if (hash != null) {
                    hashLength = hash.Length;
                } else {
                    hashLength = 0;
                }
                if (hashLength > 0) {
                    keyHash = FResponse.ResponderID.SHA1KeyHash;
                    string prefix = "SHA1KeyHash:";
                    byte[] data = keyHash;
                    int offset = 0;
                    byte[] lengthSource = keyHash;
                    int length;
                    if (keyHash != null) {
                        length = lengthSource.Length;
                    } else {
                        length = 0;
                    }
                    result = (prefix + SBBufferUtils.__Global.BinaryToString(data, offset, length));
                } else {
                    result = "";
                }
            }
            return result;
        }
        public string GetIssuerRdn() {
            string result;
            // Every link of FResponse.ResponderID.Name must be non-null before SaveToDNString is
            // called; any null link yields an empty string.
            if (StreamUtils.IsNotNull(FResponse) && StreamUtils.IsNotNull(FResponse.ResponderID) ? StreamUtils.IsNotNull(FResponse.ResponderID.Name) : false) {
                result = FResponse.ResponderID.Name.SaveToDNString();
            } else {
                result = "";
            }
            return result;
        }
        public string GetProducedAt() {
            string result = ValueUtilities.FormatDateTime(FResponse.ProducedAt);
            return result;
        }
        public void SetProducedAt(string value) {
            FResponse.ProducedAt = ValueUtilities.ParseDateTime(value);
        }
        public string GetSigAlgorithm() {
            string overrideValue = signatureAlgorithmOverride;
            int length;
            if (overrideValue != null) {
                length = overrideValue.Length;
            } else {
                length = 0;
            }
            string result;
            // For example, an override of "X" returns "X", while null or "" falls through to the
            // name FindPublicKeyAlgorithmName gives for FResponse.SignatureAlgorithm.
            if (length > 0) {
                result = signatureAlgorithmOverride;
            } else {
                result = CryptoHelpers.FindPublicKeyAlgorithmName(FResponse.SignatureAlgorithm);
            }
            return result;
        }
        public void SetSigAlgorithm(string value) {
            signatureAlgorithmOverride = value;
        }
        public string GetLocation() {
            string result = location;
            return result;
        }
        public void SetLocation(string value) {
            location = value;
        }
        public int GetSource() {
            int result;
            // A null response gives 0 instead of reading Source.
            if (StreamUtils.IsNotNull(FResponse)) {
                result = CryptoHelpers.NormalizeCode(FResponse.Source);
            } else {
                result = 0;
            }
            return result;
        }
        public string GetSignatureAlgorithmOverride() {
            string result = signatureAlgorithmOverride;
            return result;
        }
        public OcspResponseHolder() {
            // Starts with an empty response and an empty override string.
            FResponse = new TElOCSPResponse();
            signatureAlgorithmOverride = "";
        }
        [MethodInfo("", true)]
        public OcspResponseHolder(byte[] buffer, int startIndex, int count) {
            FResponse = new TElOCSPResponse();
            // The byte-range constructor records no location.
            CertificateLoader.LoadOCSP(FResponse, buffer, startIndex, count);
        }
        [MethodInfo("", true)]
        public OcspResponseHolder(string path) {
            FResponse = new TElOCSPResponse();
            CertificateLoader.LoadOCSP(FResponse, path);
            location = path;
        }
        [MethodInfo("", true)]
        public OcspResponseHolder(System.IO.Stream stream) {
            OcspResponseHolder self = this;
            FResponse = new TElOCSPResponse();
            CertificateLoader.LoadOCSP(FResponse, stream);
            location = self.Location;
        }
        public override void DisposeManaged() {
            // The response passes through an object variable so DisposeAndNull can take it by ref;
            // the result is cast back into FResponse before base cleanup runs.
            object handle = FResponse;
            ValueUtilities.DisposeAndNull(ref handle);
            FResponse = (TElOCSPResponse)handle;
            base.DisposeManaged();
        }
        public byte[] Bytes {
            get {
                OcspResponseHolder self = this;
                return self.GetBytes();
            }
        }
        [PropertyInfo(false)]
        public TElOCSPResponse NativeResponse {
            get {
                return FResponse;
            }
        }
        public string Location {
            get {
                OcspResponseHolder self = this;
                return self.GetLocation();
            }
        }
        public int Source {
            get {
                OcspResponseHolder self = this;
                return self.GetSource();
            }
        }
    }
}
