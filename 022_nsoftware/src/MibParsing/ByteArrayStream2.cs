/*
 * A read-only, forward-only stream that serves the bytes of one array over and over, end to end,
 * until exactly 1048576 bytes in total have been read, after which Read returns 0.
 * CipherBase.HashPassword hands it to HashAlgorithm.ComputeHash, so a fixed amount of input is
 * hashed without being built in memory.
 */
using System;
using System.IO;
using System.Security.Cryptography;
namespace MibParsing {
    internal sealed class ByteArrayStream2 : System.IO.Stream {
        private byte[] source;
        private int sourceRemaining;
        /// <summary>
        /// Bytes still allowed before the stream ends; Position is derived from it.
        /// </summary>
        private int totalRemaining = 1048576;
        internal ByteArrayStream2(byte[] data) {
            this.source = data;
            sourceRemaining = data.Length;
        }
        public override bool CanRead {
            get {
                return true;
            }
        }
        public override bool CanWrite {
            get {
                return false;
            }
        }
        public override bool CanSeek {
            get {
                return false;
            }
        }
        public override void Flush() {
        }
        public override long Seek(long offset, System.IO.SeekOrigin origin) {
            return 0;
        }
        public override long Length {
            get {
                return 1048576;
            }
        }
        public override void SetLength(long value) {
        }
        public override long Position {
            get {
                return 1048576 - totalRemaining;
            }
            set {
            }
        }
        public override void Write(byte[] buffer, int offset, int count) {
        }
        public override int Read(byte[] buffer, int offset, int count) {
            int toCopy = count;
            // A call never crosses the end of source, so it can return fewer than count: with a
            // 5-byte source and count 8 it returns 5, and the next call starts again at byte 0.
            if (toCopy > sourceRemaining) {
                toCopy = sourceRemaining;
            }
            if (toCopy > totalRemaining) {
                toCopy = totalRemaining;
            }
            System.Array.Copy(this.source, this.source.Length - sourceRemaining, buffer, offset, toCopy);
            sourceRemaining -= toCopy;
            totalRemaining -= toCopy;
            // An empty source keeps this at 0, so every Read returns 0 at once.
            if (sourceRemaining == 0) {
                sourceRemaining = this.source.Length;
            }
            return toCopy;
        }
    }
}
