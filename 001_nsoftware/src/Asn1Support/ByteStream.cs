using System;
using System.IO;


namespace Asn1Support {
    /// <summary>
    /// This wraps a System.IO.Stream. ReadRange and ReadInto report end of data as -1 instead of 0.
    /// </summary>
    internal class ByteStream {
        /// <summary>
        /// The stream.
        /// </summary>
        protected internal Stream baseStream = null;
        internal ByteStream(Stream stream) {
            // The stream is used as given, not copied, and Close closes it.
            this.baseStream = stream;
        }

        /// <summary>
        /// Initializes a new instance of the ByteStream class backed by memory.
        /// </summary>
        internal ByteStream() : this(new MemoryStream()) {
        }

        internal ByteStream(string str) : this(new MemoryStream()) {
            // After writing, the position sits at the end, so reads return nothing until
            // SetPosition(0). The same holds for the byte array constructor.
            WriteString(str);
        }
        internal ByteStream(byte[] b) : this(new MemoryStream()) {
            WriteBytes(b);
        }

        public static Stream ToStream(ByteStream cs_stream) {
            // Null maps to null in both directions.
            return cs_stream == null ? null : cs_stream.baseStream;
        }

        public static ByteStream FromStream(Stream cs_stream) {
            return cs_stream == null ? null : new ByteStream(cs_stream);
        }

        /// <summary>
        /// Returns a boolean value indicating whether the stream supports seeking.
        /// </summary>
        /// <returns>True if the stream supports seeking, false otherwise.</returns>
        public virtual bool IsSeekable() {
            return baseStream.CanSeek;
        }

        /// <summary>
        /// Returns the number of available bytes remaining to be read.
        /// </summary>
        /// <returns>The number of bytes remaining to be read (0 - 0x7FFF FFFF bytes).</returns>
        public virtual int AvailableBytes() {
            // Length and Position need a seekable stream. The mask keeps the result non-negative
            // but drops bit 31: 0x80000005 remaining reports 5.
            return (int)((baseStream.Length - baseStream.Position) & 0x7FFFFFFF);
        }

        /// <summary>
        /// Returns the number of available bytes remaining to be read.
        /// </summary>
        /// <returns>The number of bytes remaining to be read.</returns>
        public virtual long RemainingLength() {
            return baseStream.Length - baseStream.Position;
        }

        /// <summary>
        /// Skips the specified number of bytes forward.
        /// </summary>
        public virtual long SkipBytes(long n) {
            long oldPosition = baseStream.Position;
            // Seek returns the new position, so this gives the distance actually moved.
            return baseStream.Seek(n, SeekOrigin.Current) - oldPosition;
        }

        /// <summary>
        /// Reads a byte from the stream.
        /// </summary>
        /// <returns>An integer between 0 and 255 or -1 on eof.</returns>
        public virtual int ReadByte() {
            return baseStream.ReadByte();
        }

        /// <summary>
        /// Reads the specified number of bytes from the stream.
        /// </summary>
        /// <param name="b">The buffer to read into.</param>
        /// <returns>The number of bytes actually read or -1 on eof.</returns>
        public virtual int ReadInto(byte[] b) {
            return ReadRange(b, 0, b.Length);
        }

        /// <summary>
        /// Reads the specified number of bytes from the stream and puts them into the specified offset of the buffer.
        /// </summary>
        /// <param name="b">The buffer.</param>
        /// <param name="off">The offset.</param>
        /// <param name="len">Maximum number of bytes to read.</param>
        /// <returns>The number of bytes actually read or -1 on eof.</returns>
        public virtual int ReadRange(byte[] b, int off, int len) {
            int bytesRead = baseStream.Read(b, off, len);
            // Stream.Read's 0 at end of data becomes -1. A request for 0 bytes also returns -1.
            return (bytesRead == 0) ? -1 : bytesRead;
        }

        /// <summary>
        /// Gets the stream position.
        /// </summary>
        public virtual long GetPosition() {
            return baseStream.Position;
        }

        /// <summary>
        /// Sets the stream position.
        /// </summary>
        /// <param name="offset">The position offset.</param>
        public virtual void SetPosition(long offset) {
            baseStream.Position = offset;
        }

        /// <summary>
        /// Returns the length of the stream.
        /// </summary>
        public virtual long TotalLength() {
            return baseStream.Length;
        }

        /// <summary>
        /// Writes a string to the stream.
        /// </summary>
        /// <param name="s">The string to write to the stream.</param>
        public virtual void WriteString(string s) {
            WriteBytes(CertificateTools.StringUtil._txA(s));
        }

        /// <summary>
        /// Writes a single byte to the stream.
        /// </summary>
        /// <param name="b">The byte to write.</param>
        public virtual void WriteByte(int b) {
            // Only the low 8 bits are written, so 0x141 writes 0x41.
            baseStream.WriteByte((byte)b);
        }

        /// <summary>
        /// Writes a single byte to the stream.
        /// </summary>
        /// <param name="b">The byte to write.</param>
        public virtual void WriteLongByte(long b) {
            // Only the low 8 bits are written, so 0x141 writes 0x41.
            baseStream.WriteByte((byte)b);
        }

        /// <summary>
        /// Writes a single character to the stream.
        /// </summary>
        /// <param name="b">The character to write.</param>
        public virtual void WriteChar(char b) {
            baseStream.WriteByte((byte)b);
        }

        /// <summary>
        /// Writes a subrange of the specified byte array to the stream from the specified offset.
        /// </summary>
        /// <param name="b">The buffer of bytes to write from.</param>
        /// <param name="off">The offset to begin writing from.</param>
        /// <param name="len">The length to write.</param>
        public virtual void WriteRange(byte[] b, int off, int len) {
            baseStream.Write(b, off, len);
        }

        /// <summary>
        /// Writes the specified buffer to the stream.
        /// </summary>
        /// <param name="b">The buffer of bytes to write from.</param>
        public virtual void WriteBytes(byte[] b) {
            WriteRange(b, 0, b.Length);
        }

        /// <summary>
        /// Returns the buffer (if it exists) used to store the bytes.
        /// </summary>
        /// <returns>Buffer/array of bytes within the ByteStream.</returns>
        public virtual byte [] ToArray3() {
            // Only memory-backed streams give an array. It is a copy, independent of later writes.
            if ( ! (baseStream is MemoryStream)) {
                return null;
            }
            return ((MemoryStream)baseStream).ToArray();
        }

        /// <summary>
        /// Closes the ByteStream.
        /// </summary>
        public virtual void Close() {
            // The stream reference is kept, so later calls reach the closed stream.
            if (baseStream != null) {
                baseStream.Close();
            }
        }

        /// <summary>
        /// Flushes the stream of all bytes.
        /// </summary>
        public virtual void Flush() {
            baseStream.Flush();
        }

        /// <summary>
        /// Returns a byte array based on the information in the current stream
        /// </summary>
        /// <returns>Returns a byte array of the underlying stream</returns>
        public virtual byte[] ReadAllBytes() {
            if (baseStream is MemoryStream) {
                // A memory stream returns its whole contents whatever the position.
                return ((MemoryStream)baseStream).ToArray();
            }
            else {
                // Other streams are read from the current position to the end in 16 KiB chunks,
                // which leaves them at the end.
                using (MemoryStream base_stream = new MemoryStream()) {

                    byte[] buffer = new byte[16384];
                    int bytesRead = 0;

                    while ((bytesRead = baseStream.Read(buffer, 0, buffer.Length)) > 0) {
                        base_stream.Write(buffer, 0, bytesRead);
                    }

                    return base_stream.ToArray();
                }
            }
        }
    }
}
