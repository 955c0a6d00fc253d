/*
 * Holds a name, an attribute string and a value, storing the value as UTF-8 bytes in a HoU buffer.
 * Callers can read it back as text, as a length, or as byte ranges. Clone gives the copy its own
 * buffer, so the original and the copy never share data.
 */
using Hop = AeadCipher.CloneableBase;
using HoU = TlsHandshake.ByteBuffer;
using pellelor;

namespace pellelor {
    internal sealed class NamedTextBuffer : Hop {
        //public properties
        private string name;
        private string attributes;
        public NamedTextBuffer():this("","","") {}

        public NamedTextBuffer(string name, string value):this(name, value, "") {}
        /// <summary>
        /// Initialized before the three-argument constructor body runs, so the buffer already
        /// exists when that constructor sets its encoding and text.
        /// </summary>
        private HoU data = new HoU();
        public NamedTextBuffer(string name, string value, string attributes) {
            this.name = name;
            data.WithEncoding("UTF-8");
            data.SetText(value);
            this.attributes = attributes;
        }
        public string lm() {
            return name;
        }
        public string lg() {
            return data.ToStringWithEncoding();
        }
        /// <summary>
        /// Passes offset + length as the end position, so Ve(10, 5) asks GetRange for 10 to 15.
        /// </summary>
        public byte[] Ve(int offset, int length) {
            return data.GetRange(offset, offset + length);
        }
        public int lF() {
            return data.GetLength();
        }
        public string ll() {
            return attributes;
        }
        public void J(string name) {
            this.name = name;
        }
        public void M(string value) {
            data.SetText(value);
        }
        public void E(string attributes) {
            this.attributes = attributes;
        }
        public override object Clone() {
            NamedTextBuffer copy = (NamedTextBuffer)MemberwiseClone();
            copy.data = new HoU();
            copy.data.WithEncoding("UTF-8");
            copy.data.SetText(data.ToStringWithEncoding());
            return copy;
        }
    }
}
