/*
 * A memory-backed ByteStream whose ToString decodes every written byte with the encoding from
 * StringUtil._dmC.
 */
namespace Asn1Support {
    internal class TextStream : ByteStream {
        internal TextStream() {
        }

        public override string ToString() {
            byte[] data = ToArray3();
            return CertificateTools.StringUtil._dmC().GetString(data, 0, data.Length);
        }
    }
}
