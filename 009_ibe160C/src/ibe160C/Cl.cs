namespace ibe160C {
    // Byte stream of the engines (available, read a byte, read a block, write, close) over a .NET
    // stream; a .NET stream handed to an engine is taken as one.
    internal class Cl {
        private System.IO.Stream inner;

        protected Cl() {
        }

        public Cl(System.IO.Stream inner) {
            this.inner = inner;
        }

        public static implicit operator Cl(System.IO.Stream stream) {
            return stream == null ? null : new Cl(stream);
        }

        /// <summary>Bytes that can be read without blocking.</summary>
        public virtual int EQ() {
            return inner != null && inner.CanSeek ? (int)System.Math.Min(int.MaxValue, inner.Length - inner.Position) : 0;
        }

        /// <summary>Reads one byte; -1 at the end.</summary>
        public virtual int Ep() {
            return inner.ReadByte();
        }

        /// <summary>Reads up to l bytes into b at a; returns the count, -1 at the end.</summary>
        public virtual int k(byte[] b, int a, int l) {
            int count = inner.Read(b, a, l);
            return count == 0 && l > 0 ? -1 : count;
        }

        /// <summary>Writes all of b.</summary>
        public virtual void cz(byte[] b) {
            inner.Write(b, 0, b.Length);
        }

        /// <summary>Closes the stream.</summary>
        public virtual void EV() {
            if (inner != null) inner.Close();
        }
    }
}
