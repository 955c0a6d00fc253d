using System;
using System.IO;

namespace Asn1Support {
    /// <summary>
    /// A read-only stream that pulls its bytes one at a time from ReadSourceByte.
    /// </summary>
    internal class ByteSourceStream : Stream {

        public override bool CanRead {
            get { return true; }
        }

        public override bool CanSeek {
            get { return false; }
        }

        public override bool CanWrite {
            get { return false; }
        }

        public override void Flush() {
            
        }

        public override long Length {
            get { return ComputeLength(); }
        }

        public override long Position {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count) {
            if (buffer==null) throw new NullReferenceException();
            // Arguments are checked before any byte is pulled, so invalid input consumes nothing
            // from the source.
            if (offset < 0 || count < 0 || (count > (buffer.Length - offset))) throw new IndexOutOfRangeException();
            if (count==0) return 0;

            // We need to return at least one
            int i = ReadSourceByte();
			// End of data on the first byte returns 0, as Stream callers expect.
			if (i==-1) return 0;
            buffer[offset] = (byte)(i);
            int res=1;

            // Try to read more, unfortunately we have to handle when the stream doesn't have any more bytes
            try {
                for (; res < count; res++) {
					i = ReadSourceByte();
					if (i==-1) break;
					buffer[offset + res] = (byte)(i);
                }
            }
            catch (IOException) {}
            return res;
        }

        public override long Seek(long offset, SeekOrigin origin) {
            throw new NotSupportedException();
        }

        public override void SetLength(long value) {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The base length is 0. Subclasses override it to report a real size.
        /// </summary>
        public virtual int ComputeLength() {
            return 0;
        }

		/// <summary>
		/// The base version never returns -1, so without an override Read fills every requested
		/// byte with zero.
		/// </summary>
		public virtual int ReadSourceByte() {
			return 0;
		}

        public override int ReadByte() {
            return ReadSourceByte();
        }
    }
}
