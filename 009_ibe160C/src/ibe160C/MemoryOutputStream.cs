namespace ibe160C {
    // Output stream into memory; x() hands out what was written.
    internal sealed class MemoryOutputStream : EngineStream {
        public MemoryOutputStream() : base(new System.IO.MemoryStream()) {
        }

        /// <summary>The bytes written so far.</summary>
        public byte[] x() {
            return ((System.IO.MemoryStream)b).ToArray();
        }

        public override void EX() {
        }
    }
}
