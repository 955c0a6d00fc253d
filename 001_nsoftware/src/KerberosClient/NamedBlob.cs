/*
 * Carries a named byte array with a hidden flag as a MailEntity, set either through the
 * three-argument constructor or through the setters.
 */
namespace KerberosClient {
    internal class NamedBlob : MailEntity {
        private bool hidden;
        private string name = "";
        private byte[] data = new byte[0];
        // Constructors
        public NamedBlob() : base() {}
        public NamedBlob(string e, byte[] o, bool @as) {
            name = e;
            // The constructor stores the given array reference directly, whereas SetData first
            // passes its input through TextUtil._mif.
            data = o;
            hidden = @as;
        }
        // Methods
        public string GetName() {
            return name;
        }
        public byte[] GetData() {
            return data;
        }
        public bool GetHidden() {
            return hidden;
        }
        public void SetData(byte[] e) {
            data = TextUtil._mif(e);
        }
        public void SetHidden(bool e) {
            this.hidden = e;
        }
        public void SetName(string e) {
            name = e;
        }
        public override object Clone() {
            // MemberwiseClone copies the data reference, so the clone and the original share one
            // byte array.
            return MemberwiseClone();
        }
    }
}
