namespace ipz220c
{
    /// <summary>
    /// This class passes bytes from the input stream, and checksums the resulting bytes.
    /// </summary>

    internal sealed class Dby : DGm {
        internal DGm Q;
        internal ZS elx;
        internal int o;

        public Dby(DGm source,int crc,bool verify) {
            this.Q = source;
            // With verify off no checksum object exists, and reads and close only pass through.
            if (verify) {
                this.elx = new ZS();
                this.o = crc;
            }
        }

        /// <summary>
        /// Retrieves the length of the stream. (not supported).
        /// </summary>
        public override int Yp() {
            throw(new System.IO.IOException("Method not supported"));
        }

        /// <summary>
        /// Read one byte from the current stream. (not supported). Use Iv() instead.
        /// </summary>
        public override int YS() {
            throw(new System.IO.IOException("Method not supported"));
        }

        /// <summary>
        /// Skips bytes in the underlying stream.
        /// </summary>
        public override long YU(long count) {
            return this.Q.YU(count);
        }

        /// <summary>
        /// Reads a sequence of bytes, then checks them.
        /// </summary>
        public override int Iv(byte[] buffer, int offset, int count) {
            int read = this.Q.Iv(buffer,offset,count);
            if(this.elx != null) {
                // Checksums only the bytes actually read; a -1 result adds nothing.
                this.elx.IY(buffer,offset,read);
            }

            return read;
        }

        /// <summary>
        /// Close the current stream and verify the checksum.
        /// </summary>
        public override void Yb() {
            // The CRC is checked only on close, so a stream that is read but never closed is never
            // verified.
            this.Q.Yb();

            if(this.elx != null) {
                // Compared as unsigned so a CRC with the high bit set matches.
                if((uint)o != this.elx.Yg()) {
                    throw(new Zy(127, "The CRC checksum is incorrect."));
                }
            }
        }
    }
}
