namespace Archive.Coders {
    internal class CopyCoder : Coder {
        private const int BufferSize = 4096;
        public CopyCoder() : base(0) { }
        public override void Code() {
            IOutputStream source = GetOutStream(0);
            IInputStream sink = GetInStream(0);
            byte[] buffer = new byte[BufferSize];
            int count;
            // Copies until ReadPacket returns zero or less, writing only the count read each pass
            // so that a short final packet carries no stale buffer bytes.
            while ((count = source.ReadPacket(buffer, 0, BufferSize)) > 0) {
                sink.WriteStream(buffer, 0, count);
            }
        }
    }
}
