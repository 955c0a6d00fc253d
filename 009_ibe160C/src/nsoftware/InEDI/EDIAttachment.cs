namespace nsoftware.InEDI {
    /// <summary>A file attached to a message; wraps the engine's attachment object IvY.</summary>
    public sealed class EDIAttachment {
        private ibe160C.IvY obj;

        internal EDIAttachment(ibe160C.IvY obj) {
            this.obj = obj;
        }

        internal ibe160C.IvY Unwrap() {
            return obj;
        }
    }

    /// <summary>The files attached to a message (a view over the component's list).</summary>
    public sealed class EDIAttachmentList : System.Collections.ObjectModel.Collection<EDIAttachment> {
        internal EDIAttachmentList(ibe160C.EngineArrayList list, bool readOnly)
            : base(new EngineList<EDIAttachment>(list, readOnly, item => new EDIAttachment((ibe160C.IvY)item), attachment => attachment.Unwrap())) {
        }
    }
}
