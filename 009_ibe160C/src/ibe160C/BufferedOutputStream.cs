namespace ibe160C {
    // Buffered output over another engine stream.
    internal sealed class BufferedOutputStream : EngineStream {
        private EngineStream inner;

        public BufferedOutputStream(EngineStream inner) : base(new System.IO.BufferedStream(new StreamOver(inner))) {
            this.inner = inner;
        }

        // .NET view of an engine stream, for the buffer to write into.
        private sealed class StreamOver : System.IO.Stream {
            private EngineStream target;
            public StreamOver(EngineStream target) { this.target = target; }
            public override bool CanRead { get { return false; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            public override long Length { get { throw new System.NotSupportedException(); } }
            public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }
            public override long Seek(long offset, System.IO.SeekOrigin origin) { throw new System.NotSupportedException(); }
            public override void SetLength(long value) { throw new System.NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { target.Q(buffer, offset, count); }
            public override void Close() { target.EX(); base.Close(); }
        }
    }
}
