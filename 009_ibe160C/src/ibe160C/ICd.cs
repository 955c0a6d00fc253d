namespace ibe160C {
    // One InSitu test request: the parties (m from, o to), the protocol (F), what is expected
    // (N signed, b encrypted, S compressed, l MDN, i signed MDN, dqv synchronous MDN, p MDN over
    // HTTPS), certificate files (n signer, v receipt signer), payload file names (W) and the steps
    // to report (dqx sending, dqy receipt, dqz receiving, dra received receipt, drb summary).
    internal sealed class ICd {
        public string m = "";
        public string o = "";
        public string F = "AS2";
        public bool N, b, S, l, i, dqv, p;
        public string n = "";
        public string v = "";
        /// <summary>AS1: the recipient's mail address (I), the recipient's certificate file (B), payload EDI types (dqw).</summary>
        public string I = "";
        public string B = "";
        public System.Collections.ArrayList dqw = new System.Collections.ArrayList();
        public System.Collections.ArrayList W = new System.Collections.ArrayList();
        public ICr dqx = new ICr();
        public ICr dqy = new ICr();
        public ICS dqz = new ICS();
        public ICS dra = new ICS();
        public ICK drb;
        /// <summary>The file the request was read from.</summary>
        public string Path = "";
    }
}
