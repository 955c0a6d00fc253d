/*
 * Helpers that copy byte arrays and turn strings into bytes. CopyArray and Slice treat a null or
 * empty source as empty and return a new zero-length array. Otherwise they hand off to CopyRange,
 * which allocates the result and fills it through SystemHelper.BlockCopy.
 */
using System;
namespace Core {
    public class ByteArrayHelper {
        /// <summary>
        /// Does no bounds checking: callers must keep offset and count inside source, or Array.Copy
        /// throws.
        /// </summary>
        internal static byte[] CopyRange(byte[] source, int offset, int count) {
            byte[] result = new byte[count];
            SystemHelper.BlockCopy(source, offset, result, 0, count);
            return result;
        }

        public static byte[] CopyArray(byte[] source) {
            int length = source != null ? source.Length : 0;
            if (length == 0) {
                return EmptyBytes();
            }
            return CopyRange(source, 0, length);
        }

        public static byte[] Slice(byte[] source, int offset, int count) {
            int length = source != null ? source.Length : 0;
            if (length == 0) {
                return EmptyBytes();
            }
            // Clamps offset and count so CopyRange always stays in range. For example, with length
            // 10, offset 8 and count 5, count becomes 2 and bytes 8–9 are returned. An offset of
            // 12 becomes 10, which gives an empty array.
            if (offset < 0) {
                offset = 0;
            } else if (offset > length) {
                offset = length;
            }
            if (count < 0) {
                count = 0;
            }
            if (count > length - offset) {
                count = length - offset;
            }
            return CopyRange(source, offset, count);
        }

        public static byte[] EncodeString(string text, string encodingName) {
            try {
                int nameLength = encodingName != null ? encodingName.Length : 0;
                // A null or empty encoding name means UTF-8. An unknown name or null text throws,
                // and the error is wrapped in SecureBlackboxErrorBase.
                if (nameLength == 0) {
                    return System.Text.Encoding.UTF8.GetBytes(text);
                } else {
                    return System.Text.Encoding.GetEncoding(encodingName).GetBytes(text);
                }
            } catch (Exception ex) {
                throw new SecureBlackboxErrorBase(ex);
            }
        }

        public static byte[] EmptyBytes() {
            byte[] result = new byte[0];
            return result;
        }

        public ByteArrayHelper() {
        }
    }
}
