namespace ibe160C {
    // Input stream over bytes in memory.
    internal sealed class Kf : EngineStream {
        public Kf(byte[] data) : this(data, 0, data.Length) {
        }

        public Kf(byte[] data, int offset, int length) : base(new System.IO.MemoryStream(data, offset, length, false)) {
        }
    }
}
