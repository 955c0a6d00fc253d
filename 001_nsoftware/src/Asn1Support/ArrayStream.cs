/*
 * Wraps a whole byte array, or a slice given by offset and count, in a MemoryStream that serves as
 * the ByteStream base.
 */
using System.IO;

namespace Asn1Support {
    internal class ArrayStream : ByteStream {
        internal ArrayStream(byte[] data) : base(new MemoryStream(data)) {
        }

        internal ArrayStream(byte[] data, int offset, int count) : base(new MemoryStream(data, offset, count)) {
        }
    }
}
