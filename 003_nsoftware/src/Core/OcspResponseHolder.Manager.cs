namespace Core {
    // Written from its caller: the holder members Core.OCSPManager2 (the OCSPManager engine) names beyond
    // OcspResponseHolder.Der.cs: where a fetched response came from, and the signature algorithm set for a response to build.
    public partial class OcspResponseHolder {
        public void SetLocation(string value) {
            location = value;
        }

        public string GetSignatureAlgorithmOverride() {
            return signatureAlgorithmOverride;
        }
    }
}
