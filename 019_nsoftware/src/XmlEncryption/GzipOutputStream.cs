/*
 * Produces gzip output on top of CompressionOutputStream, which calls WriteHeader before the first
 * data and WriteTrailer at Finish. The header holds the magic bytes, method and flag bytes, a
 * timestamp, two more bytes, and any file name and comment as zero-terminated strings. Each Write
 * also feeds the uncompressed data into a CRC-32 and counts its length. The trailer appends the
 * CRC and the length, each cut to 32 bits.
 */
using System;
using System.ComponentModel.Design;

namespace XmlEncryption
{
    internal sealed class GzipOutputStream : CompressionOutputStream
    {
        internal long totalBytes;
        internal void SetTimestamp(long milliseconds)
        {
            // Stored in seconds: 1500 ms becomes 1 s.
            this.timestamp = milliseconds / 1000L;
        }
        internal long timestamp = 0L;
        private static byte[] Magic = new byte[]
		{
			31,
			139
		};
        private string comment = "";
        private string fileName = "";
        private string encodingName = "";
        private Crc32Checksum crc = new Crc32Checksum();
        internal GzipOutputStream(StreamAdapter target, string encoding, IAppendable listener)
        {
            this.outputSink = new OutputSink(target, listener);
            this.blockWriter = new BlockWriter(this.outputSink);
            this.headerWritten = false;
            this.totalBytes = 0L;
            this.encodingName = encoding;
        }
        public GzipOutputStream(StreamAdapter target) : this(target, "", null)
        {
        }
        protected internal override void WriteHeader()
        {
            this.outputSink.Write(GzipOutputStream.Magic, 0, 2);
            // After the magic bytes comes 8 as the method byte, which gzip defines as deflate.
            this.outputSink.SetIndex(8);
            int flags = 0;
            // Flag bit 16 announces a comment and bit 8 a file name; with both strings empty, the
            // flag byte is 0.
            if (this.comment.Length > 0)
            {
                flags |= 16;
            }
            if (this.fileName.Length > 0)
            {
                flags |= 8;
            }
            this.outputSink.SetIndex(flags);
            // An unset timestamp is taken from the clock, through TimeConverter.S, when the header
            // is written.
            if (this.timestamp == 0L)
            {
                this.SetTimestamp(TimeConverter.S(DateTime.Now.Ticks));
            }
            this.WriteRawByte((int)(this.timestamp & 0xFFFFFFFFL));
            // Extra-flags byte 0, then OS byte 255, which gzip uses for an unknown OS.
            this.outputSink.SetIndex(0);
            this.outputSink.SetIndex(255);
            if (this.fileName.Length > 0)
            {
                // The encoding name selects the ByteArrayHelper conversion; a 0 byte then ends the
                // string, as gzip requires.
                byte[] nameBytes = ByteArrayHelper.kk(this.encodingName) ? ByteArrayHelper.nL(this.fileName) : ByteArrayHelper.AO(this.fileName, this.encodingName);
                this.outputSink.Write(nameBytes, 0, nameBytes.Length);
                this.outputSink.SetIndex(0);
            }
            if (this.comment.Length > 0)
            {
                byte[] commentBytes = ByteArrayHelper.kk(this.encodingName) ? ByteArrayHelper.nL(this.comment) : ByteArrayHelper.AO(this.comment, this.encodingName);
                this.outputSink.Write(commentBytes, 0, commentBytes.Length);
                this.outputSink.SetIndex(0);
            }
        }
        public override void Write(byte[] data, int offset, int count)
        {
            // Counts bytes before compression, so the trailer's size field is the uncompressed
            // length, kept modulo 2^32 when written.
            base.Write(data, offset, count);
            crc.VB(data, offset, count);
            this.totalBytes += (long)count;
        }
        protected internal override void WriteTrailer()
        {
            // CRC first, then size, in the gzip trailer order.
            this.WriteRawByte((int)(this.crc.hA() & 0xFFFFFFFFL));
            this.WriteRawByte((int)(this.totalBytes & 0xFFFFFFFFL));
        }
    }
}
