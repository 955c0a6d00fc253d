using System;
using System.IO;
using System.Security.Cryptography;

namespace ibe160C
{
    internal sealed class OftpPacket
    {
        protected internal byte[] buffer = um.X;
        protected internal int size = 0;
        protected internal int position = 0;

        // A random number generator.
        protected internal static RandomNumberGenerator rng;

        /// <summary>
        /// Converts two bytes to a 16-bit integer.
        /// </summary>
        /// <param name="a">First byte is the highest order.</param>
        /// <param name="b">Second byte is the lowest order.</param>
        /// <returns>The resultant 16-bit integer.</returns>
        public static int ToInt16(byte a, byte b)
        {
            // Mask out any sign bits.
            return ((a & 255) << 8) | (b & 255);
        }

        static OftpPacket()
        {
            rng = null;
            try
            {
                rng = RandomNumberGenerator.Create();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Create a new packet, initializes the buffer with one with a packet header.
        /// </summary>
        /// <param name="setlen">If <paramref name="setlen"/> is <c>true</c> the packet length
        /// header is set to zero-length automatically.</param>
        internal OftpPacket(bool setlen)
        {
            if (setlen)
            {
                Write(new byte[4]);
            }
            else
            {
                buffer = um.X;
            }
        }

        /// <summary>
        /// The length of the packet payload (packet body).
        /// </summary>
        /// <returns>Length of the packet payload.</returns>
        public int PayloadLength() { return size - 4; }

        /// <summary>
        /// Returns a new byte array that contains the packet.
        /// </summary>
        /// <returns>The packet as a byte array.</returns>
        public byte[] GetBytes()
        {
            if (size == buffer.Length)
                return buffer;
            else
                return Pb.o(buffer, 0, size);
        }

        /// <summary>
        /// Updates the length of the packet.
        /// </summary>
        public void UpdateLength()
        {
            byte[] lh = { 16, (byte)((buffer.Length & 0xff0000) >> 16), (byte)((buffer.Length & 0xff00) >> 8), (byte)(buffer.Length & 0xff) };
            // In-place array copy
            int i = 0;
            while (i < lh.Length)
            {
                buffer[i] = lh[i];
                i++;
            }
        }

        /// <summary>
        /// Makes sures the buffer is large enough to hold the additional bytes.
        /// </summary>
        /// <param name="bytesNeeded">The length into the buffer that is required.</param>
        protected internal void EnsureCapacity(int bytesNeeded)
        {
            int i = size + bytesNeeded - buffer.Length;
            if (i > 0)
            {
                byte[] temp = new byte[size + i];
                EngineClock.t(buffer, 0, temp, 0, size);
                buffer = temp;
            }
        }

        public void Write(byte[] bytes) { Write(bytes, 0, bytes.Length); }

        public void Write(byte[] bytes, int offset, int n)
        {
            EnsureCapacity(n);
            EngineClock.t(bytes, offset, buffer, position, n);
            position += n;
            size += n;
        }

        public void WriteString(string s)
        {
            // Convert string into byte[].
            byte[] bytes = Pb.Dy(s);
            EnsureCapacity(bytes.Length);
            Write(bytes);
        }

        /// <summary>
        /// Writes a string field, padded with spaces to the field size.
        /// </summary>
        /// <param name="Value">The string to write.</param>
        /// <param name="Size">The size of the field.</param>
        /// <param name="FieldName">The field name used in the error message.</param>
        public void WriteField(string Value, int Size, string FieldName)
        {
            //If the string is bigger than max field then error.
            if (Value.Length > Size)
            {
                throw new EdiEngineException(202, FieldName + " is too long.  Must be no larger than " + Size + " characters.");
            }

            //Right pad with spaces.
            while (Value.Length < Size)
                Value = Value + " ";

            WriteString(Value);
        }

        /// <summary>
        /// Writes a number field, padded with leading zeros to the field size.
        /// </summary>
        /// <param name="Value">The number to write.</param>
        /// <param name="Size">The size of the field.</param>
        /// <param name="FieldName">The field name used in the error message.</param>
        public void WriteNumber(long Value, int Size, string FieldName)
        {
            string sNumber = "" + Value;

            //If the number is bigger than max field then error.
            if (sNumber.Length > Size)
            {
                throw new EdiEngineException(202, FieldName + " value is too large.");
            }

            //Left pad with 0s.
            while (sNumber.Length < Size)
                sNumber = "0" + sNumber;

            WriteString(sNumber);
        }

        /// <summary>
        /// Writes an unsigned 8-bit int.
        /// </summary>
        /// <param name="value">The byte value to write.</param>
        public void Write(int value)
        {
            Write((byte)value);
        }

        public void Write(byte value)
        {
            EnsureCapacity(1);
            buffer[position++] = value;
            size++;
        }

        public void WriteInt(int value) { WriteLong(value, 4); }

        /// <summary>
        /// Writes an integer of <paramref name="size"/> bytes to the packet.
        /// </summary>
        /// <param name="value">The value to write to the packet.</param>
        private void WriteLong(long value, int size)
        {
            EnsureCapacity(size);
            PutLong(value, buffer, position, size);
            position += size;
            this.size += size;
        }

        /// <summary>
        /// Writes a big-endian integer of <paramref name="size"/> bytes to the byte buffer.
        /// </summary>
        /// <param name="value">The value to write to the <paramref name="buf"/>.</param>
        /// <param name="buf">The buffer to write into</param>
        /// <param name="offset">Offset into the buffer</param>
        public static void PutLong(long value, byte[] buf, int offset, int size)
        {
            for (int i = (offset + size) - 1; i >= offset; i--)
            {
                buf[i] = (byte)(value & 0xFF);
                value >>= 8;
            }
        }

        public void WriteWithLength(byte[] bytes)
        {
            WriteWithLength(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes an array of bytes to the packet. A length header is automatically inserted.
        /// </summary>
        /// <param name="bytes">The value to write to the packet.</param>
        public void WriteWithLength(byte[] bytes, int offset, int n)
        {
            EnsureCapacity(n + 4);
            WriteInt(n);
            Write(bytes, offset, n);
        }

        /// <summary>
        /// Makes sure that the packet holds at least <paramref name="n"/> more bytes to read.
        /// </summary>
        /// <param name="n">The number of bytes that must be available.</param>
        protected internal void CheckAvailable(int n)
        {
            if (this.position + n > this.size)
            {
                throw new EdiEngineException(0, "Packet too short.");
            }
        }

        /// <summary>
        /// Reads the next amount of bytes from the packet.
        /// </summary>
        /// <param name="n">The number of bytes to read from the packet.</param>
        /// <returns>The next amount of bytes from the packet.</returns>
        public byte[] ReadBytes(int n)
        {
            CheckAvailable(n);

            byte[] bytes = new byte[n];
            Read(bytes, 0, n);
            return bytes;
        }

        /// <summary>
        /// Returns the packed elements from the packet into <paramref name="bytes"/>.
        /// </summary>
        /// <param name="bytes">Byte array to receive the data.</param>
        /// <returns>Number of bytes actually written to <paramref name="bytes"/>.</returns>
        public int Read(byte[] bytes, int pos, int n)
        {
            // Check size
            n = Math.Min(this.size - this.position, n);
            // Copy and move the pointer
            EngineClock.t(buffer, position, bytes, pos, n);
            position += n;

            return n;
        }

        private long ReadLong(int offset)
        {
            CheckAvailable(offset);
            long value = Pb.m(this.buffer, position, offset);
            position += offset;
            return value;
        }

        public int ReadInt() { return (int)ReadLong(4); }

        /// <summary>
        /// Reads the array of bytes from the packet.
        /// </summary>
        /// <returns>The array of bytes read from the packet.</returns>
        public byte[] ReadBlock() { return ReadBytes(ReadInt()); }
    }
}
