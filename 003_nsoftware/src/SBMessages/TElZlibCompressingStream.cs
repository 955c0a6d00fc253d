/*
 * Wraps a source stream or an ASN1 data source as a read-only stream that yields the source bytes
 * compressed with the zlib routines, compressing only as Read asks for data. Each Read first
 * drains leftover output from a byte spool. It then pulls up to 32768 input bytes per step,
 * compresses them, appends the result to the spool and copies from the spool until the request is
 * met. When input runs out, FinalizeCompression spools the compressor's tail once, and reading
 * ends when the spool is empty after that. Length and Position are counters kept up to date by
 * Read, and Seek only reports them.
 */
using System;
using System.IO;

using SBASN1Tree;
using SBBufferUtils;
using SBStreams;
using SBZlib;

using SBUtils;
using SBTypes;

using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBStreams.__Global;
using static SBZlib.__Global;

namespace SBMessages
{

    internal class TElZlibCompressingStream : Stream, IDisposable
    {
        System.IO.Stream FSourceStream;
        ASN1DataSource FDataSource;
        SBZlib.TZlibContext FZLibCtx;
        /// <summary>
        /// Counts input bytes consumed from the source. It caps each request at FTotalIn - FRead
        /// and is also the offset passed to the data source.
        /// </summary>
        Int64 FRead;
        /// <summary>
        /// Counts compressed bytes handed to callers, and is what Position reports.
        /// </summary>
        Int64 FWritten;
        /// <summary>
        /// Holds compressed output that has been produced but not yet returned. Read appends to its
        /// end and consumes from its front.
        /// </summary>
        byte[] FSpool;
        Int64 FTotalIn;
        Int64 FTotalOut;
        /// <summary>
        /// Set once the compressor's tail has been spooled. After that no more input is read and
        /// FinalizeCompression does nothing.
        /// </summary>
        bool FFinalized;
        protected internal TSBProgressEvent FOnProgress;
        /// <summary>
        /// Copies at most Size bytes from the front of the spool into Buffer, then shifts the rest
        /// down and shrinks the spool. For example, a 10-byte spool read with Size 4 returns 4 and
        /// leaves 6 bytes. An empty spool returns 0.
        /// </summary>
        internal Int32 ReadFromSpool(byte[] Buffer, Int32 StartIndex, Int32 Size)
        {
            Int32 result  = (Int32)Min((long)Size, (long)GetLength(FSpool));
            SBMove(FSpool, 0, Buffer, StartIndex, result);
            SBMove(FSpool, result, FSpool, 0, GetLength(FSpool) - result);
            SBUtils.__Global.SetLength(ref FSpool, GetLength(FSpool) - result);
            return result;
        }

        /// <summary>
        /// Grows the spool by Size and appends the bytes at its end, so earlier unread output stays
        /// in front.
        /// </summary>
        internal void WriteToSpool(byte[] Buffer, Int32 StartIndex, Int32 Size)
        {
            Int32 L = GetLength(FSpool);
            SBUtils.__Global.SetLength(ref FSpool, L + Size);
            SBMove(Buffer, StartIndex, FSpool, L, Size);
        }

        /// <summary>
        /// L goes in as the 65536-byte capacity and comes back as the bytes actually produced,
        /// which are the only ones spooled. If finalizing throws, ZBuf is still released and
        /// FFinalized stays false. Otherwise the flag makes the later calls from Read or Destroy do
        /// nothing.
        /// </summary>
        internal void FinalizeCompression()
        {
            TElZlibCompressingStream THIS = this;
            byte[] ZBuf = null;
            if (!FFinalized)
            {
            	SBUtils.__Global.SetLength(ref ZBuf, 65536);
            	UInt32 L = (UInt32)GetLength(ZBuf);
            	try
            	{
            		FinalizeCompressionEx(ref FZLibCtx, ref ZBuf, ref L);
            		THIS.WriteToSpool(ZBuf, 0, (Int32)L);
            		FFinalized = true;
            	}
            	finally
            	{
            		ReleaseArray(ref ZBuf);
            	}
            }
        }

        public TElZlibCompressingStream(System.IO.Stream SourceStream, Int32 CompressionLevel = 6, Int32 Count = 0)
            : base()
        {
            FDataSource = null;
            FSourceStream  = SourceStream;
            FRead = 0;
            FWritten = 0;
            SBUtils.__Global.SetLength(ref FSpool, 0);
            // Count 0 takes everything left in the source. Otherwise Count is capped by what is
            // left, so Count 500 with 300 bytes remaining gives FTotalIn 300.
            if (Count == 0)
            	FTotalIn = StreamBytesRemaining(SourceStream);
            else
            	FTotalIn = Min((long)Count, StreamBytesRemaining(SourceStream));
            // Length reports 1 until Read first updates it, so it is nonzero before the compressed
            // size is known.
            FTotalOut = 1;
            FFinalized = false;
            FOnProgress = null;
            InitializeCompressionEx(ref FZLibCtx, CompressionLevel, -13);
        }

        public TElZlibCompressingStream(ASN1DataSource Source, Int32 CompressionLevel = 6)
            : base()
        {
            FDataSource = Source;
            FSourceStream = null;
            FRead = 0;
            FWritten = 0;
            SBUtils.__Global.SetLength(ref FSpool, 0);
            // The data source is read by absolute offset, so its whole Size is the input total.
            FTotalIn = Source.Size;
            FTotalOut = 1;
            FFinalized = false;
            FOnProgress = null;
            InitializeCompressionEx(ref FZLibCtx, CompressionLevel, -13);
        }

        /// <summary>
        /// Finalizes before releasing the spool, so the compressor is closed even if the stream was
        /// never read to the end. The tail spooled here is discarded together with the spool.
        /// </summary>
        public virtual void Destroy()
        {
            TElZlibCompressingStream THIS = this;
            THIS.FinalizeCompression();
            ReleaseArray(ref FSpool);
        }

        /// <summary>
        /// Because IDisposable is listed again on the class, a using block calls this method. A
        /// call through a Stream-typed reference reaches Stream.Dispose instead and does not run
        /// Destroy.
        /// </summary>
        public new void Dispose()
        {
            this.Destroy();
            base.Dispose();
        }

        public override bool CanRead
        {
            get
            {
                bool result = true;
                return result;
            }
        }

        public override bool CanSeek
        {
            get
            {
                bool result = true;
                return result;
            }
        }

        public override bool CanWrite
        {
            get
            {
                bool result = false;
                return result;
            }
        }

        public override Int64 Length
        {
            get
            {
                Int64 result = FTotalOut;
                return result;
            }
        }

        public override Int64 Position
        {
            get
            {
                Int64 result = FWritten;
                return result;
            }

            set
            {
            }
        }

        public override void Flush()
        {
        }

        /// <summary>
        /// Moves nothing. A zero offset from End returns the current Length, a zero offset from
        /// Current returns Position, and any other request returns 0.
        /// </summary>
        public override long Seek(long Offset, System.IO.SeekOrigin Origin)
        {
            Int64 result;
            if (Origin == System.IO.SeekOrigin.End && Offset == 0)
            	result = FTotalOut;
            else if (Origin == System.IO.SeekOrigin.Current && Offset == 0)
            	result = FWritten;
            else
            	result = 0;
            return result;
        }

        public override void SetLength(long Value)
        {
        }

        /// <summary>
        /// Returns fewer than Count bytes only after finalizing has emptied the spool. For example,
        /// if 100 bytes are asked, the spool is empty and finalizing spools 12 bytes, the loop
        /// copies 12, finds the stream finalized with an empty spool and returns 12.
        /// </summary>
        public override Int32 Read(byte[] Buffer, Int32 Offset, Int32 Count)
        {
            TElZlibCompressingStream THIS = this;
            byte[] IBuf = null;
            byte[] ZBuf = null;
            SBUtils.__Global.SetLength(ref IBuf, 32768);
            SBUtils.__Global.SetLength(ref ZBuf, 40000);
            try
            {
            	uint L;
            	int A;
            	int D;
            	int RR;
            	Boolean C;
            	int result  = 0;
            	A = Count;
            	RR = Offset;
            	// Output left over from earlier calls is served before any new input is read.
            	D = THIS.ReadFromSpool(Buffer, RR, A);
            	RR = RR + D;
            	A = A - D;
            	FWritten = FWritten + D;
            	result = result + D;
            	while (A > 0)
            	{
            		if (!FFinalized)
            		{
            			// Each request is capped by the bytes still owed under FTotalIn, so a
            			// Count limit stops reading exactly at that boundary. The data source is
            			// read at offset FRead.
            			if (FSourceStream != null)
            				D = FSourceStream.Read(IBuf, 0, (Int32)(Min((long)GetLength(IBuf), FTotalIn - FRead)));
            			else
            				D = FDataSource.Read(IBuf, 0, (Int32)(Min((long)GetLength(IBuf), FTotalIn - FRead)), FRead);
            			FRead = FRead + D;
            			C = false;
            			// The handler receives the total and consumed input and can set C to
            			// abort. Cancelling throws before this step's input is compressed.
            			if (FOnProgress != null)
            				FOnProgress(this, FTotalIn, FRead, ref C);
            			if (C)
            				throw new EElMessageError(8213, "Cancelled by user");
            			// A zero-byte read means input is done or the FTotalIn cap was reached, so
            			// the tail is spooled instead.
            			if (D > 0)
            			{
            				// L is reset to ZBuf's full size before each call and comes back as
            				// the number of compressed bytes produced, which may be 0.
            				L = (uint)GetLength(ZBuf);
            				CompressEx(ref FZLibCtx, IBuf, (UInt32)D, ref ZBuf, ref L, false);
            				THIS.WriteToSpool(ZBuf, 0, (Int32)L);
            			}
            			else
            				THIS.FinalizeCompression();
            		}
            		// D is taken separately as the smaller of the spool length and the bytes still
            		// wanted, which matches what ReadFromSpool copies.
            		L = (uint)GetLength(FSpool);
            		D = (Int32)(Min((long)L, (long)A));
            		THIS.ReadFromSpool(Buffer, RR, A);
            		RR = RR + D;
            		FWritten = FWritten + D;
            		result = result + D;
            		A = A - D;
            		// Before finalizing, Length is spooled output plus one. Afterwards it is
            		// exactly the bytes delivered plus those still spooled.
            		if (!FFinalized)
            			FTotalOut = FWritten + GetLength(FSpool) + 1;
            		else
            			FTotalOut = FWritten + GetLength(FSpool);
            		// This is the only exit while bytes are still wanted: all input is compressed
            		// and every output byte has been delivered.
            		if (FFinalized && GetLength(FSpool) == 0)
            			break;
            	}
            	return result;
            }
            finally
            {
            	ReleaseArrays(ref ZBuf, ref IBuf);
            }
        }

        public override void Write(byte[] Buffer, Int32 Offset, Int32 Count)
        {
        }

        public event TSBProgressEvent OnProgress
        {
            add
            {
                FOnProgress = (TSBProgressEvent)Delegate.Combine(FOnProgress, value);
            }

            remove
            {
                FOnProgress = (TSBProgressEvent)Delegate.Remove(FOnProgress, value);
            }
        }
    }

}
