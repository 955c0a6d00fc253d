/*
 * Reads gzip data through FilterStream. The source is wrapped in a 4096-byte ReadAheadStream
 * unless it already is one, and a TrailerChecksum is passed to the base. VerifyTrailer reads the
 * 8-byte trailer and checks its first four bytes against len.hA(). Finish runs its own comparison
 * once, finishes leo when P is set, then marks the stream finished.
 */
using System.ComponentModel.Design;

namespace XmlEncryption
{
    internal sealed class GzipInputStream : FilterStream
    {
        private static ReadAheadStream WrapStream(StreamAdapter source, int bufferSize)
        {
            // An existing ReadAheadStream is reused rather than wrapped again.
            if (source is ReadAheadStream)
            {
                return (ReadAheadStream)source;
            }
            return new ReadAheadStream(source, bufferSize);
        }
        private StreamAdapter baseStream = null;
        public GzipInputStream(StreamAdapter source) : base(WrapStream(source, 4096), new TrailerChecksum(), 4096) 
        {
            baseStream = source;
            p(true);
        }

        protected internal override void VerifyTrailer()
        {
            byte[] trailer = o(TrailerLength);
            // The value from the first four trailer bytes, masked to unsigned 32 bits, must equal
            // len.hA(); a mismatch throws EngineException 127.
            long crc = (long)this.X(trailer, 0, 4) & 0xFFFFFFFFL;
            if (crc != this.len.hA())
            {
                throw new EngineException(127, "The CRC-32 checksum is incorrect.");
            }
        }
        public override void Finish()
        {
            // Repeat calls return at once, since lek is set at the end.
            if (this.lek)
            {
                return;
            }
            if (this.n != 0)
            {
                if (this.len != null)
                    if ((long)(uint)this.n != this.len.hA())
                    {
                        throw new EngineException(127, "The CRC checksum is incorrect.");
                    }
            }
            if (this.P)
            {
                this.leo.Finish();
            }
            this.lek = true;
        }
        /// <summary>
        /// In gzip the trailer is the CRC-32 followed by the input size modulo 2^32, four bytes
        /// each.
        /// </summary>
        private static int TrailerLength = 8;
    }
}
