namespace ibe160C {
    // application/pkcs7-mime signed-data: the entity of the source inside a PKCS#7 signature.
    internal sealed class tm : ClPull {
        private tA source;
        private int hash;
        private EngineArrayList signers;
        private bool signingTime;
        private bool includeCerts;

        public tm(tA source, bool signingTime, bool option2, bool option3, int hash, EngineArrayList signers, bool option4, bool includeCerts, bool option5) {
            this.source = source;
            this.hash = hash;
            this.signers = signers;
            this.signingTime = signingTime;
            this.includeCerts = includeCerts;
        }

        protected override byte[] Make() {
            return KS.Sign(ReadAll(source), true, signers, hash, signingTime, includeCerts);
        }
    }
}
