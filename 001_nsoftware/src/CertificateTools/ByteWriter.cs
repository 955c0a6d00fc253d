using System;
using System.IO;

namespace CertificateTools
{
    /// <summary>
    /// Builds a native (little-endian) structure byte by byte, as the platform TLS channel does for
    /// the SEC_APPLICATION_PROTOCOLS buffer.
    /// </summary>
    internal class ByteWriter
    {
        private readonly MemoryStream buffer = new MemoryStream();

        public void WriteByte(byte value)
        {
            buffer.WriteByte(value);
        }

        public void WriteBytes(byte[] data)
        {
            buffer.Write(data, 0, data.Length);
        }

        public void WriteInt32(int value)
        {
            WriteBytes(BitConverter.GetBytes(value));
        }

        public void WriteUInt16(int value)
        {
            WriteBytes(BitConverter.GetBytes((ushort)value));
        }

        public byte[] ToArray()
        {
            return buffer.ToArray();
        }
    }
}
