namespace nsoftware.InEDI {
    /// <summary>Compression of the incoming message (engine value 0: none).</summary>
    public enum As2receiverCompressionFormats {
        cfNone = 0
    }

    /// <summary>Error raised by As2receiver.</summary>
    public class InEDIAs2receiverException : InEDIException {
        internal InEDIAs2receiverException(ibe160C.EdiEngineException e) : base(e) {
        }
    }

    /// <summary>An HTTP header (field and value); wraps the engine's header field object.</summary>
    public sealed class Header {
        private ibe160C.HeaderField obj;

        internal Header(ibe160C.HeaderField obj) {
            this.obj = obj;
        }

        internal ibe160C.HeaderField Unwrap() {
            return obj;
        }
    }

    /// <summary>HTTP headers (a view over the engine's list).</summary>
    public sealed class HeaderList : System.Collections.ObjectModel.Collection<Header> {
        internal HeaderList(ibe160C.EngineArrayList list, bool readOnly)
            : base(new EngineList<Header>(list, readOnly, item => new Header((ibe160C.HeaderField)item), header => header.Unwrap())) {
        }
    }
}
