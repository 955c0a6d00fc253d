/*
 * Wraps a source stream, or the compressed content parts of a PKCS7 compressed-data object, as a
 * read-only stream that yields zlib-decompressed bytes on demand. Read pulls up to 32768 input
 * bytes per step and feeds them to DecompressEx, whose output callback ZLibOutput appends each
 * chunk to a byte spool. Read then copies from the spool into the caller's buffer. A part source
 * is walked one part at a time, keeping the offset within the current part. Once input is
 * exhausted the decompressor is finalized, and reading stops when the spool is empty after that.
 */
using System;
using System.IO;

using SBPKCS7;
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

    internal class TElZlibDecompressingStream : Stream, IDisposable
    {
        System.IO.Stream FSourceStream;
        TElPKCS7CompressedData FSourceData;
        /// <summary>
        /// Index of the content part now being read. FCurrentContentPartRead is the offset within
        /// it and resets to 0 whenever the index advances.
        /// </summary>
        Int32 FCurrentContentPart;
        Int64 FCurrentContentPartRead;
        SBZlib.TZlibContext FZLibCtx;
        /// <summary>
        /// Counts input bytes consumed across all parts, and caps each request at FTotalIn - FRead.
        /// </summary>
        Int64 FRead;
        Int64 FWritten;
        /// <summary>
        /// Holds decompressed bytes emitted by the callback but not yet returned to the caller.
        /// </summary>
        byte[] FSpool;
        Int64 FTotalIn;
        Int64 FTotalOut;
        /// <summary>
        /// Set when the decompressor is finalized. After that no input is read and Destroy skips
        /// finalizing.
        /// </summary>
        bool FFinalized;
        protected internal TSBProgressEvent FOnProgress;
        /// <summary>
        /// Moves up to Size bytes from the front of the spool into Buffer, compacts what remains
        /// and returns the count, which is 0 when the spool is empty.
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
        /// Grows the spool and appends Size bytes, keeping unread output ahead of new output.
        /// </summary>
        internal void WriteToSpool(byte[] Buffer, Int32 StartIndex, Int32 Size)
        {
            Int32 L = GetLength(FSpool);
            SBUtils.__Global.SetLength(ref FSpool, L + Size);
            SBMove(Buffer, StartIndex, FSpool, L, Size);
        }

        /// <summary>
        /// Every chunk DecompressEx emits lands here and is appended to the spool. The callback
        /// returns true each time and ignores Param.
        /// </summary>
        internal Boolean ZLibOutput(byte[] Buffer, int Size, object Param)
        {
            TElZlibDecompressingStream THIS = this;
            THIS.WriteToSpool(Buffer, 0, Size);
            bool result = true;
            return result;
        }

        public TElZlibDecompressingStream(System.IO.Stream SourceStream, Int32 Count = 0)
            : base()
        {
            FSourceData = null;
            FSourceStream  = SourceStream;
            FRead = 0;
            FWritten = 0;
            SBUtils.__Global.SetLength(ref FSpool, 0);
            // Count 0 means all remaining source bytes. A nonzero Count is capped by what remains,
            // so Count 500 with 300 remaining gives FTotalIn 300.
            if (Count == 0)
            	FTotalIn = StreamBytesRemaining(SourceStream);
            else
            	FTotalIn = Min((long)Count, StreamBytesRemaining(SourceStream));
            // Length starts at 1 so that it reads as nonzero until Read learns more.
            FTotalOut = 1;
            FFinalized = false;
            FOnProgress = null;
            InitializeDecompressionEx(ref FZLibCtx, true);
        }

        public TElZlibDecompressingStream(TElPKCS7CompressedData Source)
            : base()
        {
            FSourceData = Source;
            FCurrentContentPart = 0;
            FSourceStream = null;
            FRead = 0;
            FCurrentContentPartRead = 0;
            FWritten = 0;
            SBUtils.__Global.SetLength(ref FSpool, 0);
            FTotalIn = 0;
            // The input total is the sum of the part sizes. Parts of 50000 and 10000 bytes give
            // FTotalIn 60000.
            for (Int32 i = 0, stopCondition_B = Source.CompressedContentPartCount - 1; i <= stopCondition_B; i++)
                FTotalIn += Source[i].Size;
            FTotalOut = 1;
            FFinalized = false;
            FOnProgress = null;
            InitializeDecompressionEx(ref FZLibCtx, true);
        }

        /// <summary>
        /// Finalizes the decompressor only if Read has not done so, then releases the spool along
        /// with any output still in it.
        /// </summary>
        public virtual void Destroy()
        {
            if (!FFinalized)
            	FinalizeDecompressionEx(ref FZLibCtx);
            ReleaseArray(ref FSpool);
        }

        /// <summary>
        /// Because IDisposable is listed again on the class, a using block calls this method. A
        /// call through a Stream-typed reference reaches Stream.Dispose and does not run Destroy.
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
        /// Serves spooled output first, then decodes more input until Count bytes are copied or all
        /// input is decoded and the spool is empty. Only the second case returns fewer than Count.
        /// </summary>
        public override Int32 Read(byte[] Buffer, Int32 Offset, Int32 Count)
        {
            TElZlibDecompressingStream THIS = this;
            byte[] IBuf = null;
            SBUtils.__Global.SetLength(ref IBuf, 32768);
            try
            {
            	int R;
            	int A;
            	int D;
            	int RR;
            	Boolean C;
            	int result = 0;
            	A = Count;
            	RR = Offset;
            	D = THIS.ReadFromSpool(Buffer, RR, A);
            	RR = RR + D;
            	A = A - D;
            	FWritten = FWritten + D;
            	result = result + D;
            	while (A > 0)
            	{
            		if (!FFinalized)
            		{
            			if (FSourceStream != null)
            				D = FSourceStream.Read(IBuf, 0, (Int32)(Min((long)GetLength(IBuf), FTotalIn - FRead)));
            			else
            			{
            				// A part is left once its offset reaches its Size, and the next part
            				// starts at offset 0. With parts of 50000 and 10000 bytes, part 0 is
            				// asked for 32768 bytes at offset 0, then for up to 27232 at offset
            				// 32768. Part 1 starts once 50000 bytes of part 0 are counted.
            				if (FCurrentContentPartRead >= FSourceData[FCurrentContentPart].Size)
            				{
            					FCurrentContentPart++;
            					FCurrentContentPartRead = 0;
            				}
            				// Past the last part no input is left, so D is 0 and the decompressor
            				// is finalized below.
            				if (FCurrentContentPart < FSourceData.CompressedContentPartCount)
            				{
            					// The request is capped by the input left overall, not by what is
            					// left in this part, and is read at this part's own offset.
            					D = FSourceData[FCurrentContentPart].Read(IBuf, 0, (Int32)(Min((long)GetLength(IBuf), FTotalIn - FRead)), FCurrentContentPartRead);
            					FCurrentContentPartRead = FCurrentContentPartRead + D;
            				}
            				else
            					D = 0;
            			}
            			FRead = FRead + D;
            			C = false;
            			// Input is decoded straight into the spool through ZLibOutput. A zero-byte
            			// step finalizes instead.
            			if (D > 0)
            				DecompressEx(ref FZLibCtx, IBuf, (UInt32)D, new TSBZLibOutputFunc(THIS.ZLibOutput), null);
            			else
            			{
            				FinalizeDecompressionEx(ref FZLibCtx);
            				FFinalized = true;
            			}
            			// Progress is reported after this step is decoded, so a cancel throws only
            			// after the step's output is already spooled.
            			if (FOnProgress != null)
            				FOnProgress(this, FTotalIn, FRead, ref C);
            			if (C)
            				throw new EElMessageError(8213, "Cancelled by user");
            		}
            		// D is the smaller of the spool length and the bytes still wanted, which is
            		// what ReadFromSpool copies.
            		R = GetLength(FSpool);
            		D = (Int32)(Min((long)R, (long)A));
            		THIS.ReadFromSpool(Buffer, RR, A);
            		RR = RR + D;
            		FWritten = FWritten + D;
            		result = result + D;
            		A = A - D;
            		// Until finalizing, Length is delivered plus spooled bytes plus one, which
            		// keeps it ahead of Position. Afterwards it equals the total decompressed
            		// size.
            		if (!FFinalized)
            			FTotalOut = FWritten + GetLength(FSpool) + 1;
            		else
            			FTotalOut = FWritten + GetLength(FSpool);
            		// All input is decoded and every byte has been delivered, so the call returns
            		// what it has, which may be fewer than Count.
            		if (FFinalized && GetLength(FSpool) == 0)
            			break;
            	}
            	return result;
            }
            finally
            {
            	ReleaseArray(ref IBuf);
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
