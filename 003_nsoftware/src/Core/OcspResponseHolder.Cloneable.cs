namespace Core {
    // Written from its callers (issue 21): the written OCSP response holder (OcspResponseHolder.Der.cs) joins the first-commit
    // collections that keep responses as CloneableItems (Core/OcspResponseList.cs: CertificateStorage's OCSP cache and pinned
    // list). A copy reloads the same DER. The native response object of the SB OCSP unit is not built (TElOCSPResponse is a
    // declaration), so NativeResponse raises "unsupported".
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

        public SBOCSPClient.TElOCSPResponse NativeResponse {
            get { throw new SecureBlackboxErrorBase(1048577, "Unsupported operation: OCSP response objects are not built"); }
        }
    }
}
