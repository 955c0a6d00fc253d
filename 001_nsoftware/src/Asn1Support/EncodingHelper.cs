/*
 * Converts text to bytes and back in a named charset through StringUtil; null byte input returns
 * an empty string and skips the conversion.
 */
namespace Asn1Support {
    internal class EncodingHelper {
        public static byte[] ToBytes(string text, string charset) {
            return CertificateTools.StringUtil._2dF(text, charset);
        }

        public static string ToText(byte[] data, string charset) {
            if (data == null) {
                return "";
            }
            return CertificateTools.StringUtil._C7d(data, charset);
        }
    }
}
