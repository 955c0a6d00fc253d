namespace nsoftware.InEDI {
    /// <summary>Proxy settings of the HTTP connection; wraps the engine's object wO.</summary>
    public sealed class Proxy {
        private ibe160C.wO obj;

        internal Proxy(ibe160C.wO obj) {
            this.obj = obj;
        }

        internal ibe160C.wO Unwrap() {
            return obj;
        }
    }
}
