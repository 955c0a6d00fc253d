namespace Core {
    // Written from its callers: the written OCSP response holder (OcspResponseHolder.Der.cs) joins the first-commit
    // collections that keep responses as CloneableItems (Core/OcspResponseList.cs: CertificateStorage's OCSP cache and pinned
    // list). A copy reloads the same DER. NativeResponse is the SB OCSP unit's response object, loaded from the DER when first
    // asked for (the OCSPManager engine reads its single responses through it).
    public partial class OcspResponseHolder : CloneableItem {
        public override CloneableItem NewInstance() {
            return new OcspResponseHolder();
        }

        public override void CopyFrom(CloneableItem source) {
            OcspResponseHolder other = (OcspResponseHolder)source;
            if (other.bytes != null) {
                Load(other.bytes);
            }
            location = other.location;
            this.source = other.source;
            signatureAlgorithmOverride = other.signatureAlgorithmOverride;
        }

        private SBOCSPClient.TElOCSPResponse native;

        public SBOCSPClient.TElOCSPResponse NativeResponse {
            get {
                if (native == null) {
                    native = new SBOCSPClient.TElOCSPResponse();
                    if (bytes != null && bytes.Length > 0) {
                        native.Load(bytes, 0, bytes.Length);
                    }
                }
                return native;
            }
        }
    }
}
