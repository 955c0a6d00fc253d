namespace ibe160C {
    // Input stream over bytes in memory.
    internal sealed class MemoryInputStream : EngineStream {
        public MemoryInputStream(byte[] data) : this(data, 0, data.Length) {
        }

        public MemoryInputStream(byte[] data, int offset, int length) : base(new System.IO.MemoryStream(data, offset, length, false)) {
        }
    }
}
