namespace ibe160C {
    // InSitu steps of a receipt: its status (X), its data (a) and further data steps (dqs, of ICt).
    internal sealed class ICr {
        public ICK X;
        public ICt a;
        public System.Collections.ArrayList dqs = new System.Collections.ArrayList();
    }
}
