using System;

namespace CertificateTools
{
    /// <summary>
    /// The little-endian FrameBuffer: builds a native structure (the platform TLS channel's
    /// SEC_APPLICATION_PROTOCOLS buffer) and reads little-endian capture files (pcap records, pcapng blocks).
    /// </summary>
    internal class ByteWriter : FrameBuffer
    {
        public ByteWriter() { }
        public ByteWriter(byte[] bytes) : base(bytes) { }

        private static byte[] LittleEndian(long value, int size)
        {
            byte[] b = new byte[size];
            for (int i = 0; i < size; i++) { b[i] = (byte)value; value >>= 8; }
            return b;
        }

        protected override void WriteNumber(long value, int size)
        {
            Write(LittleEndian(value, size));
        }

        protected override void SetNumber(int offset, long value, int size)
        {
            int saved = GetPosition();
            _Wnj(offset);
            Write(LittleEndian(value, size));
            _Wnj(saved);
        }

        public override long ReadNumber(int size)
        {
            byte[] b = ReadBytes(size);
            long v = 0;
            for (int i = size - 1; i >= 0; i--) v = (v << 8) | b[i];
            return v;
        }
    }
}
