namespace ipz220c
{
    /// <summary>
    /// This class wraps a seeker instance, allowing for a more stream-like-mode of operation.
    /// </summary>
    internal sealed class Dbr : DGm {
        internal DkS Y;
        internal long Q;
        internal long H;

        /// <summary>
        /// Initializes a new instance of the Dbr class.
        /// </summary>
        /// <param name="seeker">The seeker instance to wrap.
        /// </param>
        /// <param name="start">The starting position of the stream.
        /// </param>
        /// <param name="length">The length of the stream.
        /// </param>
        public Dbr(DkS seeker,long start,long length) {
            Y = seeker;
            Q = start;
            this.H = start + length;
        }

        /// <summary>
        /// Retrieves the length of the stream.
        /// </summary>
        public override int Yp() {
            // Gives the bytes left, not the original length, since Q advances on each read.
            return (int)(this.H - this.Q);
        }
        /// <summary>
        /// Read one byte from the current stream.
        /// </summary>
        public override int YS()
        {
            if (this.Q == this.H) 
            {
                return -1;
            }
            // Seeks on every byte, so other readers of the shared seeker cannot shift this
            // stream's position.
            this.Y.H(this.Q++);
            return (this.Y.u() & 0xff);
        }

        /// <summary>
        /// Reads a sequence of bytes from the current stream and advances the read position in the stream 
        /// by the number of bytes read.
        /// </summary>
        public override int Iv(byte[] buffer, int offset, int count) 
        { 
            // Don't try to read off the end.
            if(count > (this.H - this.Q)) {
                // Clamps the read to the window end; -1 is returned only when the clamp leaves
                // nothing.
                count = (int) (this.H - this.Q);

                // If there is nothing left, indicate that to the user.
                if(0 == count) {
                    return -1;
                }
            }

            this.Y.H(this.Q);
            int read = this.Y.x(buffer,offset,count);

            if (read > 0)
                this.Q += read;
            return read;
        }

        /// <summary>
        /// Moves the read cursor of the stream forward by the specified number of bytes.
        /// </summary>
        public override long YU(long count) 
        {
            if (count < 0L) 
            {
                return 0L;
            }

            // Skips never go past the window end; negative skips do nothing.
            if (count > (this.H - this.Q)) {
                count = (this.H - this.Q);
            }
            this.Q += count;
            return count;
        }
    }
}
