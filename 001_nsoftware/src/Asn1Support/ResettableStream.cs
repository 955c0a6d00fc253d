/*
 * Relies on the base default constructor for a MemoryStream, and adds length, a byte copy and a
 * Reset that rewinds and empties it.
 */
namespace Asn1Support {
    internal class ResettableStream : ByteStream {
        public long GetLength() {
            return baseStream.Length;
        }

        public byte[] CopyBytes() {
            return ToArray3();
        }

        public void Reset() {
            baseStream.Position = 0L;
            baseStream.SetLength(0L);
        }
    }
}
