/*
 * Stream front end for compressed output. Writes are range-checked, a header is emitted once
 * before the first data, and data goes to a BlockWriter that feeds an OutputSink over the target
 * stream. Subclasses supply the header and trailer by overriding WriteHeader and WriteTrailer,
 * which write nothing here. Finish writes the header if none went out, lets the block writer end
 * its output, appends the trailer and flushes the sink. After Finish, Write and Flush throw
 * IOException.
 */
using System;
using System.IO;
using System.ComponentModel.Design;

namespace XmlEncryption
{
    internal class CompressionOutputStream : StreamAdapter
    {
        protected internal BlockWriter blockWriter = null;
        protected internal IStreamWriter outputSink = null;
        protected internal bool headerWritten = false;
        /// <summary>
        /// Starts true, but both constructors set it false; Finish sets it back to true.
        /// </summary>
        internal bool isClosed = true;
        /// <summary>
        /// Leaves the sink and block writer null, so a subclass using this constructor must assign
        /// outputSink and blockWriter itself before any Write, Flush, Finish or
        /// SetCompressionLevel.
        /// </summary>
        public CompressionOutputStream()
        {
            this.outputSink = null;
            this.blockWriter = null;
            this.isClosed = false;
        }
        public CompressionOutputStream(StreamAdapter target)
        {
            this.outputSink = new OutputSink(target, null);
            this.blockWriter = new BlockWriter(this.outputSink);
            this.headerWritten = false;
            this.isClosed = false;
        }
        internal void SetFlushOnWrite(bool enabled)
        {
            if (this.outputSink != null)
            {
                this.outputSink.SetEnabled(enabled);
            }
        }
        internal void SetCompressionLevel(int level)
        {
            this.blockWriter.X(level);
        }
        protected internal virtual void WriteHeader()
        {
        }
        protected internal virtual void WriteTrailer()
        {
        }
        public override void Write(int value)
        {
            // Routes through the array overload, so a subclass override of that overload, such as
            // the gzip stream's byte counting, also sees single bytes.
            byte[] array = new byte[1];
            array[0] = (byte)value;
            this.Write(array, 0, 1);
        }
        public override void Write(byte[] data)
        {
            this.Write(data, 0, data.Length);
        }
        public override void Write(byte[] data, int offset, int count)
        {
            if (this.isClosed)
            {
                throw new IOException("Output stream was already closed.");
            }
            // A range that starts before the array or runs past its end is rejected before
            // anything is sent, so the header stays unsent.
            if (offset < 0 || offset + count > data.Length)
            {
                throw new Exception("Array index out of bounds.");
            }
            if (!this.headerWritten)
            {
                this.WriteHeader();
                this.headerWritten = true;
            }
            this.blockWriter.X(data, offset, count);
        }
        public override void Finish()
        {
            // A second Finish returns quietly, unlike Write and Flush on a closed stream.
            if (isClosed == true) return;
            if (!this.headerWritten)
            {
                this.WriteHeader();
            }
            this.blockWriter.S();
            this.WriteTrailer();
            // The sink is reset and flushed only after the trailer, so the trailer goes out with
            // the rest.
            this.outputSink.Reset();
            this.outputSink.Flush();
            this.isClosed = true;
        }
        public override void Flush()
        {
            if (this.isClosed)
            {
                throw new IOException("Output stream was already closed.");
            }
            this.blockWriter.a();
            this.outputSink.Reset();
        }
        protected internal void WriteRawByte(int value)
        {
            this.blockWriter.H(value);
        }
    }
}
