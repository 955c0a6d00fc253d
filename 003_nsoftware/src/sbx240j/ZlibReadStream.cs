/*
 * Exposes the decompressed content of a PKCS#7 compressed-data item as a read-only stream. Read
 * takes compressed bytes from sourceStream or, when that is null, from the item's parts in order.
 * It feeds them to a zlib decompression context whose output callback appends to a stash buffer,
 * then drains the stash into the caller's buffer. The stash holds surplus decompressed bytes
 * between Read calls. Length stays one byte ahead of the known output until the input runs out.
 * Release finalizes the context if reading stopped before the end.
 */
namespace sbx240J {
    using System;
    using System.IO;

    using SBTypes;
    using SBUtils;
    using SBBufferUtils;
    using SBZlib;
    using SBPKCS7;


    ///<summary>
    /// This type implements a stream reader to read a single zlib stream from a PKCS#7
    /// compressed data item content.
    ///</summary>
    internal sealed class ZlibReadStream: System.IO.Stream, IDisposable
    {
        ///<summary>The source handling array stream</summary>
        private System.IO.Stream sourceStream;
        ///<summary>The source item</summary>
        private TElPKCS7CompressedData compressedData;
        ///<summary>Current chunk index</summary>
        private int chunkIndex;

        ///<summary>Current chunk stream read position</summary>
        private long chunkPosition;
        ///<summary>Current compression context</summary>
        private TZlibContext context;
        ///<summary>Archive read position</summary>
        private long archivePosition;
        ///<summary>Stream read position</summary>
        private long position;
        ///<summary>A buffer for stashed decompressed bytes</summary>
        private byte[] stash;
        ///<summary>Total input size</summary>
        private long totalInputSize;
        ///<summary>Total output size</summary>
        private long totalOutputSize;
        ///<summary>Is the end of stream reached?</summary>
        private bool finished;

        ///<summary>Occurs periodically during stream processing</summary>
        protected internal TSBProgressEvent onProgress;
        /// <summary>
        /// Copies up to count bytes from the front of the stash into buffer, then shifts the rest
        /// down and shrinks the stash. For example, with 10 stashed bytes and count 4, it copies 4
        /// bytes, moves bytes 4..9 to 0..5 and leaves 6.
        /// </summary>
        private int TakeFromStash(byte[] buffer, int offset, int count)
        {
            // An empty stash gives taken 0, so nothing is copied and the stash stays empty.
            int taken = (int) SBUtils.__Global.Min((long) count, (long) SBUtils.__Global.GetLength(this.stash));

            SBBufferUtils.__Global.SBMove(this.stash, 0, buffer, offset, taken);
            SBBufferUtils.__Global.SBMove(this.stash, taken, this.stash, 0, SBUtils.__Global.GetLength(this.stash) - taken);

            SBUtils.__Global.SetLength(ref this.stash, SBUtils.__Global.GetLength(this.stash) - taken);

            return taken;
        }

        /// <summary>
        /// Grows the stash and appends count bytes from buffer after the existing content, keeping
        /// earlier output ahead of newer output.
        /// </summary>
        private void AddToStash(byte[] buffer, int offset, int count)
        {
            int oldLength = SBUtils.__Global.GetLength(this.stash);
            SBUtils.__Global.SetLength(ref this.stash, oldLength + count);
            SBBufferUtils.__Global.SBMove(buffer, offset, this.stash, oldLength, count);
        }

        /// <summary>
        /// Output callback passed to DecompressEx; each block of decompressed bytes goes straight
        /// into the stash, where Read picks it up.
        /// </summary>
        private bool HandleOutput(byte[] buffer, int size, Object param)
        {
            ZlibReadStream self = this;
            self.AddToStash(buffer, 0, size);
            return true;
        }

        ///<summary>
        ///<para>Instantiates the class.</para></summary>
        ///<param name="data">The source PKCS#7 compressed content item</param>
       public ZlibReadStream(TElPKCS7CompressedData data)
        {
            compressedData = data;
            chunkIndex = 0;
            sourceStream = null;

            this.archivePosition = 0;
            this.chunkPosition = 0;
            this.position = 0;

            SBUtils.__Global.SetLength(ref this.stash, 0);
            totalInputSize = 0;
            // Sums the sizes of all content parts into totalInputSize; with zero parts the loop is
            // skipped and the total stays 0.
            int last = data.CompressedContentPartCount - 1;
            int index = ((int) (0));
            if (index <= last) {
                last++;
                do {
                    totalInputSize = totalInputSize + data[index].Size;
                    index++;
                }
               while (index != last);
            }
            // Starts at 1 so Length is above the current position before any data has been
            // decompressed.
            totalOutputSize = 1;
            this.finished = false;

            onProgress = null;

            // The context is created here and is finalized either by Read at end of input or by
            // Release, never both.
            SBZlib.__Global.InitializeDecompressionEx(ref this.context, true);
        }
        ///<summary>Finalizes the class.</summary>
        public void Release()
        {
            // Read already finalizes the context when it sets finished, so this only runs if
            // reading stopped early.
            if (!this.finished)
                SBZlib.__Global.FinalizeDecompressionEx(ref this.context);

            SBUtils.__Global.ReleaseArray(ref this.stash);
        }

        /*dispose*/ public new void Dispose()
        {
            this.Release();
            base.Dispose();
        }

        /*property CanRead*/ 
        public override bool CanRead
        {
            get { return true; }
        }

        /*property CanSeek*/ 
        public override bool CanSeek
        {
            get { return true; }
        }

        /*property CanWrite*/ 
        public override bool CanWrite
        {
            get { return false; }
        }

        /*property Length*/ 
        public override long Length
        {
            get { return totalOutputSize; }
        }

        /*property Position*/ 
        public override long Position
        {
            get { return this.position; }
            set { }
        }

        /*method Flush*/ 
        public override void Flush()
        {
        }

        /*method Seek*/ 
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            // Only two queries are answered: end with offset 0 gives the current length estimate,
            // current with offset 0 gives the read position.
            if (((int) (origin)) == ((int) (SeekOrigin.End)) && offset == ((long) (0)))
                return totalOutputSize;
            else if (((int) (origin)) == ((int) (SeekOrigin.Current)) && offset == ((long) (0)))
                return this.position;
            else
                return 0;
        }

        /*method SetLength*/ 
        public override void SetLength(long value)
        {
        }

        /*method Read*/ 
        public override int Read(byte[] buffer, int offset, int count)
        {
            ZlibReadStream self = this;
            byte[] chunk = null;

            // Compressed input is read in blocks of at most 32768 bytes per loop pass.
            SBUtils.__Global.SetLength(ref chunk, 32768);
            int total = 0;
            int remaining = count;
            int outOffset = offset;
            // Bytes left over from an earlier call are served first, before any new input is
            // decompressed.
            int read = self.TakeFromStash(buffer, outOffset, remaining);
            outOffset += read;
            remaining = remaining - read;
            this.position = this.position + ((long) (read));
            total += read;
            try {
                // Each pass decompresses one input block, then drains as much of the stash as the
                // caller still needs.
                while (true) {
                    if (remaining <= 0)
                        break;

                    if (!this.finished) {
                        if (sourceStream != null)
                            read = sourceStream.Read(chunk, 0, ((int) (SBUtils.__Global.Min((long) (SBUtils.__Global.GetLength(chunk)), totalInputSize - this.archivePosition))));
                        else {
                            // When the current part is used up, moves to the next part and
                            // restarts the in-part offset at 0.
                            if (this.chunkPosition >= compressedData[chunkIndex].Size) {
                                chunkIndex++;
                                this.chunkPosition = 0;
                            }
                            if (chunkIndex < compressedData.CompressedContentPartCount) {
                                // The block size is capped by the bytes left in the whole input.
                                // For example, with totalInputSize 40000 and archivePosition
                                // 32768, at most 7232 bytes are requested.
                                read = compressedData[chunkIndex].Read(chunk, 0, ((int) (SBUtils.__Global.Min((long) (SBUtils.__Global.GetLength(chunk)), totalInputSize - this.archivePosition))), this.chunkPosition);
                                this.chunkPosition = this.chunkPosition + ((long) (read));
                            }
                            else
                                read = 0;
                        }

                        // archivePosition drives both the read cap and the progress report.
                        this.archivePosition = this.archivePosition + ((long) (read));
                        bool cancel = false;
                        // A zero-byte read means the input is exhausted, so the context is
                        // finalized and finished is set, which stops further input reads.
                        if (read > 0)
                            SBZlib.__Global.DecompressEx(ref this.context, chunk, ((uint) (read)), new TSBZLibOutputFunc(HandleOutput), null);
                        else {
                            SBZlib.__Global.FinalizeDecompressionEx(ref this.context);

                            this.finished = true;
                        }

                        // Progress is reported as compressed bytes consumed against total
                        // compressed size; a handler that sets cancel aborts the read with an
                        // exception.
                        if (onProgress != null)
                            onProgress(this, totalInputSize, this.archivePosition, ref cancel);

                        if (cancel)
                            throw new diV(8213, "Cancelled by user");
                    }

                    int stashed = SBUtils.__Global.GetLength(this.stash);
                    // The stash may hold less than remaining, so read is the number actually
                    // copied. TakeFromStash limits itself the same way.
                    read = ((int) (SBUtils.__Global.Min((long) (stashed), (long) (remaining))));
                    self.TakeFromStash(buffer, outOffset, remaining);
                    outOffset += read;
                    this.position = this.position + ((long) (read));
                    total += read;
                    remaining = remaining - read;
                    // Before the end, the length is one past the bytes produced so far. For
                    // example, position 100 with 20 stashed bytes gives 121, and 120 once
                    // finished.
                    if (!this.finished)
                        totalOutputSize = this.position + ((long) (SBUtils.__Global.GetLength(this.stash))) + 1;
                    else
                        totalOutputSize = this.position + ((long) (SBUtils.__Global.GetLength(this.stash)));
                    // The call ends early only when input is exhausted and nothing is stashed;
                    // otherwise it loops until count bytes are delivered.
                    if (this.finished && SBUtils.__Global.GetLength(this.stash) == 0)
                        break;
                }
            }
            finally {
                // Runs even when the cancel exception is thrown.
                SBUtils.__Global.ReleaseArray(ref chunk);
            }

            return ((int) (total));
        }

        /*method Write*/ 
        public override void Write(byte[] buffer, int offset, int count)
        {
        }

        /// <summary>
        /// Delegate.Combine chains the new handler onto any existing ones, so every added handler
        /// is invoked on each progress report.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName] public void AddProgressHandler(TSBProgressEvent handler) { onProgress = (Delegate.Combine(onProgress, handler) as TSBProgressEvent); }
    }
}
