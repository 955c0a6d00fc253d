namespace nsoftware.InEDI {
    /// <summary>One Certificate Exchange Messaging detail; wraps the engine's object Ivb.</summary>
    public sealed class CEMDetail {
        private ibe160C.Ivb obj;

        internal CEMDetail(ibe160C.Ivb obj) {
            this.obj = obj;
        }

        internal ibe160C.Ivb Unwrap() {
            return obj;
        }
    }

    /// <summary>The CEM details of a message (a view over the component's list).</summary>
    public sealed class CEMDetailList : System.Collections.ObjectModel.Collection<CEMDetail> {
        internal CEMDetailList(ibe160C.EngineArrayList list, bool readOnly)
            : base(new EngineList<CEMDetail>(list, readOnly, item => new CEMDetail((ibe160C.Ivb)item), detail => detail.Unwrap())) {
        }
    }
}
