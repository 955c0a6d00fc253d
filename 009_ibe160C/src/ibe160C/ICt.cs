namespace ibe160C {
    // A data step of an InSitu test: the data kind (U) and the payload number it refers to (o, from 1).
    internal sealed class ICt : ICK {
        public ICO U = ICO.w;
        public int o = 1;
    }
}
