namespace ibe160C {
    // One reporting step of an InSitu test: its file id (X) and kind (G).
    internal class ICK {
        public string X = "";
        public ICO G = ICO.w;
    }
}
