namespace ibe160C {
    // InSitu steps of a message: status (X), data (dqu), payload data steps (dqt, of ICt), per
    // payload checks (K, of ICK), and the decryption (Q), signature (p) and decompression (Y) checks.
    internal sealed class ICS {
        public ICK X;
        public ICt dqu;
        public System.Collections.ArrayList dqt = new System.Collections.ArrayList();
        public System.Collections.ArrayList K = new System.Collections.ArrayList();
        public ICK Q;
        public ICK p;
        public ICK Y;
    }
}
