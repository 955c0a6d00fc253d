namespace nsoftware.InEDI {
    /// <summary>Proxy settings of the HTTP connection; wraps the engine's object ProxySettings.</summary>
    public sealed class Proxy {
        private ibe160C.ProxySettings obj;

        internal Proxy(ibe160C.ProxySettings obj) {
            this.obj = obj;
        }

        internal ibe160C.ProxySettings Unwrap() {
            return obj;
        }
    }
}
