namespace nsoftware.InEDI {
    /// <summary>An HTTP cookie (name and value); wraps the engine's header field object.</summary>
    public sealed class HTTPCookie {
        private ibe160C.HeaderField obj;

        internal HTTPCookie(ibe160C.HeaderField obj) {
            this.obj = obj;
        }

        internal ibe160C.HeaderField Unwrap() {
            return obj;
        }
    }

    /// <summary>The cookies of the HTTP connection (a view over the component's list).</summary>
    public sealed class HTTPCookieList : System.Collections.ObjectModel.Collection<HTTPCookie> {
        internal HTTPCookieList(ibe160C.EngineArrayList list, bool readOnly)
            : base(new EngineList<HTTPCookie>(list, readOnly, item => new HTTPCookie((ibe160C.HeaderField)item), cookie => cookie.Unwrap())) {
        }
    }
}
