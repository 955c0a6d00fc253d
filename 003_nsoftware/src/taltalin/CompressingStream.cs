/*
 * Provides a read-only stream that returns the zlib-compressed form of bytes pulled from a source
 * stream, compressing only as the caller reads. Read first drains already-compressed output. It
 * then loops: it reads up to 32 KB of source and compresses it into output, or finalizes the
 * compressor once the source yields nothing, and copies buffered output to the caller.
 * FinishCompression sets finished, so the final data is written once even though both Read and
 * ReleaseResources call it. Length is only an estimate until compression finishes, and Progress
 * handlers can abort a read.
 */
namespace taltalin
{
    using System;
    using System.IO;

    internal sealed class CompressingStream : Stream, IDisposable
    {
        private Stream source;
        private SBZlib.TZlibContext context;
        private SBASN1Tree.TElASN1DataSource dataSource;
        /// <summary>
        /// Source bytes consumed so far; Read caps each source read at totalSize - bytesRead.
        /// </summary>
        private long bytesRead;
        private long position;
        /// <summary>
        /// Compressed bytes produced but not yet returned; TakeOutput removes from the front and
        /// AppendOutput adds at the end.
        /// </summary>
        private byte[] output;
        /// <summary>
        /// Source bytes to compress: all bytes left in the input when maxSize is 0, otherwise at
        /// most maxSize.
        /// </summary>
        private long totalSize;
        /// <summary>
        /// Reported Length, kept one byte beyond the known size while compression is still running
        /// and exact once it has finished.
        /// </summary>
        private long length;
        private bool finished;
        protected internal SBTypes.TSBProgressEvent Progress;

        /// <summary>
        /// Copies min(count, buffered) bytes to the caller and shifts the rest to the front. With
        /// 10 bytes buffered and count 4, 4 bytes are copied, the other 6 move to offset 0, and
        /// output is left 6 bytes long.
        /// </summary>
        private int TakeOutput(byte[] buffer, int offset, int count)
        {
            int taken = (int) SBUtils.__Global.Min(count, SBUtils.__Global.GetLength(output));
            SBBufferUtils.__Global.SBMove(output, 0, buffer, offset, taken);
            SBBufferUtils.__Global.SBMove(output, taken, output, 0, SBUtils.__Global.GetLength(output) - taken);
            SBUtils.__Global.SetLength(ref output, SBUtils.__Global.GetLength(output) - taken);
            return taken;
        }

        private void AppendOutput(byte[] buffer, int offset, int count)
        {
            int oldLength = SBUtils.__Global.GetLength(output);
            SBUtils.__Global.SetLength(ref output, oldLength + count);
            SBBufferUtils.__Global.SBMove(buffer, offset, output, oldLength, count);
        }

        /// <summary>
        /// Flushes the compressor's final data through a temporary 64 KB buffer; tailSize goes in
        /// as the buffer size and comes back as the number of bytes written, and only those bytes
        /// are appended.
        /// </summary>
        private void FinishCompression()
        {
            byte[] tail = null;
            if (!finished)
            {
                SBUtils.__Global.SetLength(ref tail, 0x10000);
                uint tailSize = (uint) SBUtils.__Global.GetLength(tail);
                try
                {
                    SBZlib.__Global.FinalizeCompressionEx(ref context, ref tail, ref tailSize);
                    AppendOutput(tail, 0, (int) tailSize);
                    finished = true;
                }
                finally
                {
                    SBUtils.__Global.ReleaseArray(ref tail);
                }
            }
        }

        /// <summary>
        /// level defaults to 6 and is handed to zlib together with the fixed setting shown. length
        /// starts at 1 so that callers see data to come before anything has been read.
        /// </summary>
        public CompressingStream(Stream input, int level = 6, int maxSize = 0)
        {
            dataSource = null;
            source = input;
            bytesRead = 0L;
            position = 0L;
            SBUtils.__Global.SetLength(ref output, 0);
            if (maxSize == 0)
            {
                totalSize = SBStreams.__Global.StreamBytesRemaining(input);
            }
            else
            {
                totalSize = SBUtils.__Global.Min((long) maxSize, SBStreams.__Global.StreamBytesRemaining(input));
            }
            length = 1L;
            finished = false;
            Progress = null;
            SBZlib.__Global.InitializeCompressionEx(ref context, level, -13);
        }

        /// <summary>
        /// Completes compression if Read has not yet done so, then releases the output buffer.
        /// </summary>
        public void ReleaseResources()
        {
            FinishCompression();
            SBUtils.__Global.ReleaseArray(ref output);
        }

        public new void Dispose()
        {
            ReleaseResources();
            base.Dispose();
        }

        public override bool CanRead =>
            true;

        public override bool CanSeek =>
            true;

        public override bool CanWrite =>
            false;

        public override long Length =>
            length;

        public override long Position
        {
            get => 
                position;
            set
            {
            }
        }

        public override void Flush()
        {
        }

        /// <summary>
        /// Answers only position queries and never moves: offset 0 from End returns Length, offset
        /// 0 from Current returns Position, and every other request returns 0.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            if ((origin == SeekOrigin.End) && (offset == 0L))
            {
                return length;
            }
            if ((origin == SeekOrigin.Current) && (offset == 0L))
            {
                return position;
            }
            return 0L;
        }

        public override void SetLength(long value)
        {
        }

        /// <summary>
        /// Returns fewer than count bytes only after compression has finished and output is empty,
        /// so a return of 0 means the stream is exhausted. Uses a 32 KB buffer for source data and
        /// a 40,000-byte buffer for each compressed block.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            byte[] chunk = null;
            byte[] compressed = null;
            SBUtils.__Global.SetLength(ref chunk, 0x8000);
            SBUtils.__Global.SetLength(ref compressed, 0x9c40);
            int total;
            try
            {
                total = 0;
                int remaining = count;
                int outOffset = offset;
                int read = TakeOutput(buffer, outOffset, remaining);
                outOffset += read;
                remaining -= read;
                position += read;
                total += read;
                while (true)
                {
                    uint size;
                    bool cancel;
                    if (remaining <= 0L)
                    {
                        break;
                    }
                    if (!finished)
                    {
                        if (source != null)
                        {
                            // The cap makes the source read return 0 once totalSize bytes are
                            // consumed, which starts finalization even if the input holds more
                            // data.
                            read = source.Read(chunk, 0, (int) SBUtils.__Global.Min(SBUtils.__Global.GetLength(chunk), totalSize - bytesRead));
                        }
                        else
                        {
                            read = dataSource.Read(chunk, 0, (int) SBUtils.__Global.Min(SBUtils.__Global.GetLength(chunk), totalSize - bytesRead), bytesRead);
                        }
                        bytesRead += read;
                        cancel = false;
                        // Handlers receive source bytes consumed, not compressed bytes produced;
                        // setting cancel aborts the read with Dnn.
                        if (Progress != null)
                        {
                            Progress(this, totalSize, bytesRead, ref cancel);
                        }
                        if (cancel)
                        {
                            throw new Dnn(0x2115, "Cancelled by user");
                        }
                        if (read > 0)
                        {
                            size = (uint) SBUtils.__Global.GetLength(compressed);
                            SBZlib.__Global.CompressEx(ref context, chunk, (uint) read, ref compressed, ref size, false);
                            AppendOutput(compressed, 0, (int) size);
                        }
                        else
                        {
                            // A zero read ends compression: the final data joins output and
                            // finished is set, so later passes skip this block.
                            FinishCompression();
                        }
                    }
                    size = (uint) SBUtils.__Global.GetLength(output);
                    read = (int) SBUtils.__Global.Min(size, remaining);
                    // Copies exactly read bytes, because TakeOutput also takes min(count,
                    // buffered).
                    TakeOutput(buffer, outOffset, remaining);
                    outOffset += read;
                    position += read;
                    total += read;
                    remaining -= read;
                    if (!finished)
                    {
                        // With position 100 and 20 bytes buffered, Length is 121 while compression
                        // runs and 120 once it has finished.
                        length = (position + SBUtils.__Global.GetLength(output)) + 1L;
                    }
                    else
                    {
                        length = position + SBUtils.__Global.GetLength(output);
                    }
                    if (finished && (SBUtils.__Global.GetLength(output) == 0))
                    {
                        break;
                    }
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref compressed, ref chunk);
            }
            return total;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
        }

        /// <summary>
        /// Chains handler onto Progress, so every added handler is called after each source read
        /// and any of them can set cancel.
        /// </summary>
        public void AddProgressHandler(SBTypes.TSBProgressEvent handler)
        {
            Progress = Delegate.Combine(Progress, handler) as SBTypes.TSBProgressEvent;
        }
    }
}
