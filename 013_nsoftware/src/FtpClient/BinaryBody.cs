/*
 * Holds an attachment reference whose path and content type live in the base class, plus an
 * optional raw byte array. The string accessors only forward to the base getters and setters, and
 * the byte accessors read or replace content.
 */
namespace FtpClient {
    internal sealed class BinaryBody : AttachmentReference {
        protected internal byte[] content = null;
        public  BinaryBody() : this("", "", "") {
        }
        public  BinaryBody(string a) : this(a, "", "") {
        }
        public  BinaryBody(string a, string f, string k) : base(a, f, k) {
        }
        public BinaryBody(byte[] a, string f, string k) : base(f, f, k) {
            this.content = a;
        }
        public  string GetValue() {
            return this.GetFilePath();
        }
        public void SetText(string a) {
            this.SetFilePath(a);
        }
        public  string GetContent() {
            return GetContentType();
        }
        public  void SetContentText(string a) {
            SetContentType(a);
        }
        public byte[] GetBytes() {
            return content;
        }
        public void SetBytes(byte[] a) {
            if (ByteArrayHelper.PS(a)) a = ByteArrayHelper.K(8, a);
            content = ByteArrayHelper.g(a);
        }
        public void SetBytesRange(byte[] a, int f, int k) {
            content = ByteArrayHelper.u(a, f, k);
        }
        /// <summary>
        /// MemberwiseClone is shallow, so a clone shares the same content array as the original
        /// until either one replaces it through SetBytes or SetBytesRange.
        /// </summary>
        public override object Clone() {
            return this.MemberwiseClone();
        }
    }
}	// end namespace
