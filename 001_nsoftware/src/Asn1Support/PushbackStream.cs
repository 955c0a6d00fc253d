/*
 * Adds a fixed-size pushback buffer over another ByteStream's underlying stream. Bytes given to
 * Unread are kept in pushbackBuffer, and ReadByte and ReadRange serve them before reading anything
 * further from the stream.
 */
using System;

namespace Asn1Support {
    /// <summary>
    /// A stream that lets bytes be pushed back so they are read again first.
    /// </summary>
    internal class PushbackStream : ByteStream {
        /// <summary>
        /// pushbackPosition is the index of the next pending byte, and pushbackCount is how many
        /// pending bytes follow it.
        /// </summary>
        private byte[] pushbackBuffer;
        private int pushbackPosition;
        private int pushbackCount;

        internal PushbackStream(ByteStream source) : this(source, 1024) {
        }

        internal PushbackStream(ByteStream source, int size) : base(ByteStream.ToStream(source)) {
            pushbackBuffer = new byte[size];
            pushbackPosition = 0;
            pushbackCount = 0;
        }

        public override int ReadByte() {
            if (pushbackCount > 0) {
                return ReadPushedByte();
            }
            return base.ReadByte();
        }

        public override int ReadRange(byte[] b, int off, int len) {
            if (pushbackCount > 0) {
                // While pushed bytes exist, a range read returns only those, even when len asks
                // for more; with 3 pending and len 10, it returns 3.
                return ReadPushedBytes(b, off, len);
            }
            return base.ReadRange(b, off, len);
        }

        /// <summary>
        /// Adds the pending pushed bytes to what the base stream reports.
        /// </summary>
        public override int AvailableBytes() {
            return pushbackCount + base.AvailableBytes();
        }

        private int ReadPushedByte() {
            pushbackCount--;
            return pushbackBuffer[pushbackPosition++];
        }

        private int ReadPushedBytes(byte[] b, int off, int len) {
            len = Math.Min(pushbackCount, len);
            Array.Copy(pushbackBuffer, pushbackPosition, b, off, len);
            pushbackPosition += len;
            pushbackCount -= len;
            return len;
        }

        public int UnreadByte(int b) {
            Unread(new byte[] { (byte)b });
            return b;
        }

        public int Unread(byte[] b) {
            return UnreadRange(b, 0, b.Length);
        }

        public int UnreadRange(byte[] b, int off, int len) {
            // Moves the pending bytes to the front and appends the new ones after them, so the new
            // ones are read last: with A and B pending, unreading C gives A, B, C. If pending plus
            // len exceeds the buffer size (1024 by default), Array.Copy throws.
            Array.Copy(pushbackBuffer, pushbackPosition, pushbackBuffer, 0, pushbackCount);
            pushbackPosition = 0;
            Array.Copy(b, off, pushbackBuffer, pushbackCount, len);
            pushbackCount += len;
            return len;
        }
    }
}
