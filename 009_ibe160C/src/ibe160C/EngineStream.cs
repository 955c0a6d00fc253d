namespace ibe160C {
    // Byte stream of the engines (available, read a byte, read a block, write, close) over a .NET
    // stream; a .NET stream handed to an engine is taken as one.
    internal class EngineStream {
        /// <summary>The .NET stream underneath; null for streams that only pass data on.</summary>
        protected internal System.IO.Stream b;

        protected EngineStream() {
        }

        public EngineStream(System.IO.Stream inner) {
            this.b = inner;
        }

        public static implicit operator EngineStream(System.IO.Stream stream) {
            return stream == null ? null : new EngineStream(stream);
        }

        /// <summary>The .NET stream underneath, or a .NET view of this stream.</summary>
        public static implicit operator System.IO.Stream(EngineStream stream) {
            return stream == null ? null : stream.b ?? new View(stream);
        }

        // Read/write .NET view of a stream that has no .NET stream underneath.
        private sealed class View : System.IO.Stream {
            private EngineStream inner;
            public View(EngineStream inner) { this.inner = inner; }
            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            public override long Length { get { throw new System.NotSupportedException(); } }
            public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) { int read = inner.k(buffer, offset, count); return read < 0 ? 0 : read; }
            public override long Seek(long offset, System.IO.SeekOrigin origin) { throw new System.NotSupportedException(); }
            public override void SetLength(long value) { throw new System.NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { inner.Q(buffer, offset, count); }
        }

        /// <summary>Bytes that can be read without blocking.</summary>
        public virtual int EQ() {
            return b != null && b.CanSeek ? (int)System.Math.Min(int.MaxValue, b.Length - b.Position) : 0;
        }

        /// <summary>Reads one byte; -1 at the end.</summary>
        public virtual int Ep() {
            return b.ReadByte();
        }

        /// <summary>Reads up to l bytes into d at a; returns the count, -1 at the end.</summary>
        public virtual int k(byte[] d, int a, int l) {
            int count = b.Read(d, a, l);
            return count == 0 && l > 0 ? -1 : count;
        }

        /// <summary>Reads up to d.Length bytes; returns the count, -1 at the end.</summary>
        public virtual int ca(byte[] d) {
            return k(d, 0, d.Length);
        }

        /// <summary>Skips count bytes.</summary>
        public virtual void cW(long count) {
            byte[] skip = new byte[4096];
            while (count > 0) {
                int read = k(skip, 0, (int)System.Math.Min(skip.Length, count));
                if (read <= 0) break;
                count -= read;
            }
        }

        /// <summary>Writes one byte.</summary>
        public virtual void cz(int d) {
            Q(new byte[] { (byte)d }, 0, 1);
        }

        /// <summary>Writes all of d.</summary>
        public virtual void cz(byte[] d) {
            Q(d, 0, d.Length);
        }

        /// <summary>Writes len bytes of d from s.</summary>
        public virtual void Q(byte[] d, int s, int len) {
            b.Write(d, s, len);
        }

        /// <summary>Flushes and closes the output.</summary>
        public virtual void EX() {
            if (b != null) {
                b.Flush();
                b.Close();
            }
        }

        /// <summary>Closes the stream.</summary>
        public virtual void EV() {
            if (b != null) b.Close();
        }
    }
}
