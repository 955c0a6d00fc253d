namespace nsoftware.SecureBlackbox
{
    // Written from its caller (MailAttachmentList in MailWriter.cs wraps the engine's Core.ProtectedItem records):
    // the public attachment, absent from the first commit, with only the members called. It adopts the record (no copy).
    public class MailAttachment : System.ICloneable
    {
        private Core.ProtectedItem obj;

        internal MailAttachment(Core.ProtectedItem obj)
        {
            this.obj = obj;
        }

        internal Core.ProtectedItem Unwrap() { return obj; }

        public object Clone()
        {
            return new MailAttachment((Core.ProtectedItem)obj.CloneItem());
        }
    }
}
