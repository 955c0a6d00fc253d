/*
 * Parses a protected object pushed to it in pieces through Write and streams its body to a
 * destination stream and to the OnObjectBodyBlock handler. Write hands each piece to ProcessChunk,
 * a state machine in FSyncState that spools a 38-byte header, then a prefix of FPrefixSize bytes,
 * copies FObjectSize body bytes out, skips the rest of the FMaxObjectSize area, spools a postfix
 * and drops anything after it. Partial header, prefix and postfix data survive between calls in
 * FSyncSpool, and FProcessed counts all input consumed so far. Input whose header leaves FHeader
 * empty is passed through unchanged. ReadBlock pulls data the other way, through the OnReadBlock
 * handler.
 */
using System;
using System.IO;

using SBBaseClasses;
using SBTypes;
using SBDataStorageUtils;
using SBUtils;
using SBBufferUtils;
using SBStrUtils;
using SBConstants;

namespace SBDataStorageUtils
{
	public partial class TElProtectedObjectReader
	{
		
		/// <summary>
		/// True only after the stream constructor; Write throws while it is false.
		/// </summary>
		protected internal bool FSyncMode;
		
		/// <summary>
		/// Stage of ProcessChunk: 1 header, 2 prefix, 3 body, 4 skipping to the end of the object
		/// area, 5 postfix, 6 discarding, 7 passing input through; at 0, as the parameterless
		/// constructor leaves it, ProcessChunk consumes nothing.
		/// </summary>
		protected internal int FSyncState;
		
		/// <summary>
		/// May stay null; WriteToOutput then only raises OnObjectBodyBlock, and RequestOutputStream
		/// asks OnOutputStreamNeeded to supply one.
		/// </summary>
		protected internal Stream FDestStream;
		
		protected internal TSBProtectedObjectMetadataLocation FMetadataLocation;
		
		protected internal byte[] FMetadata;
		
		protected internal byte[] FTrailer;
		
		/// <summary>
		/// -1 after Reset until AdjustProps sets them; states 2 and 5 spool exactly this many
		/// bytes.
		/// </summary>
		protected internal int FPrefixSize;
		
		protected internal int FPostfixSize;
		
		protected internal int FMaxMetadataSize;
		
		/// <summary>
		/// Size of the whole object area; state 4 skips from the end of the FObjectSize body up to
		/// this size.
		/// </summary>
		protected internal long FMaxObjectSize;
		
		protected internal long FObjectSize;
		
		protected internal int FMaxTrailerSize;
		
		protected internal string FExternalMetadataObjectName;
		
		protected internal bool FHeaderProcessed;
		
		protected internal bool FMetadataProcessed;
		
		protected internal byte[] FHeader;
		
		protected internal TSBProtectedObjectReadStrategy FReadStrategy;
		
		protected internal int FObjectInfoBlockSize;
		
		protected internal TSBProtectedObjectBlockReadEvent FOnReadBlock;
		
		protected internal TSBProtectedObjectStreamReadEvent FOnReadStream;
		
		protected internal TNotifyEvent FOnHeaderProcessed;
		
		protected internal TNotifyEvent FOnMetadataReceived;
		
		protected internal TNotifyEvent FOnMetadataObjectNameReceived;
		
		protected internal TNotifyEvent FOnTrailerReceived;
		
		protected internal TNotifyEvent FOnObjectBodyBegin;
		
		protected internal TNotifyEvent FOnObjectBodyEnd;
		
		protected internal TSBProtectedObjectBodyBlockEvent FOnObjectBodyBlock;
		
		protected internal TSBProtectedObjectOutputStreamNeededEvent FOnOutputStreamNeeded;
		
		protected internal byte[] FCachedObjectPart;
		
		/// <summary>
		/// Set to 2097152 by both constructors and kept across Reset, which does not touch it.
		/// </summary>
		protected internal int FMetadataLengthThreshold;
		
		/// <summary>
		/// Collects header, prefix or postfix bytes across Write calls until the stage's full
		/// length has arrived, then is emptied for the next stage.
		/// </summary>
		protected internal byte[] FSyncSpool;
		
		protected internal byte[] FPrefix;
		
		protected internal byte[] FPostfix;
		
		/// <summary>
		/// Total input bytes consumed by Write, header and prefix included; state 4 measures the
		/// end of the object area against it.
		/// </summary>
		protected internal long FProcessed;
		
		/// <summary>
		/// Bytes passed to WriteToOutput; state 3 stops once it reaches FObjectSize.
		/// </summary>
		protected internal long FWritten;
		
		protected internal object FTag;

		/// <summary>
		/// Returns the parsing fields to their empty state: sizes to -1, metadata, header, trailer
		/// and spool to empty, counters to zero, read strategy and info block size to their
		/// defaults. FSyncMode, FSyncState, the destination stream and the handlers are untouched,
		/// so the constructors set mode and state themselves.
		/// </summary>
		protected internal void Reset()
		{
			FMetadataLocation = TSBProtectedObjectMetadataLocation.omlUnprotectedObject;
			FMetadata = SBUtils.__Global.EmptyArray();
			FMaxMetadataSize = -1;
			FMaxObjectSize = -1;
			FMaxTrailerSize = -1;
			FObjectSize = -1;
			FPrefixSize = -1;
			FPostfixSize = -1;
			FExternalMetadataObjectName = "";
			FHeaderProcessed = false;
			SBUtils.__Global.SetLength(ref FHeader, 0);
			FReadStrategy = TSBProtectedObjectReadStrategy.orsMinimizeBlockReads;
			FObjectInfoBlockSize = 2048;
			FMetadataProcessed = false;
			SBUtils.__Global.SetLength(ref FSyncSpool, 0);
			FWritten = 0;
			FProcessed = 0;
			SBUtils.__Global.SetLength(ref FMetadata, 0);
			SBUtils.__Global.SetLength(ref FTrailer, 0);
		}
		
		/// <summary>
		/// Fills Buffer from StartIndex with up to MaxSize bytes starting at Offset by calling
		/// ReadBlockSegment repeatedly, advancing offset and index by each amount read, and returns
		/// the total. Example: MaxSize 100 with segments of 60 and 40 returns 100 after two calls.
		/// </summary>
		protected internal int ReadBlock(long Offset, ref byte[] Buffer, int StartIndex, int MaxSize, bool ReadAll)
		{
			long CurrentOffset;
			int CurrentStart;
			bool Last;
			int Result = 0;
			CurrentOffset = Offset;
			CurrentStart = StartIndex;
			while (Result < MaxSize)
			{
				Last = false;
                int amountRead = this.ReadBlockSegment(CurrentOffset, ref Buffer, CurrentStart, MaxSize - Result, ref Last);
                if (amountRead > 0)
			    {
				    CurrentStart = CurrentStart + amountRead;
				    Result = Result + amountRead;
				    CurrentOffset = CurrentOffset + amountRead;
			    }
				// Without ReadAll this breaks after the first segment; with ReadAll only a segment
				// flagged Last ends the loop before MaxSize is reached.
				if (ReadAll ? Last : true)
					break;
			}

            return Result;
		}
		
		/// <summary>
		/// Records the layout found for the object. With metadata at the beginning or in an
		/// external object, the prefix size bounds the metadata and the postfix size bounds the
		/// trailer; with metadata at the end, the postfix size bounds the metadata and the trailer
		/// limit keeps its earlier value; any other location changes neither limit.
		/// </summary>
		protected internal void AdjustProps(TSBProtectedObjectMetadataLocation MetadataLocation, byte[] Metadata, int PrefixSize, long MaxObjectSize, long ObjectSize, int PostfixSize, string ExternalMetadataObjectName)
		{
			FMetadataLocation = MetadataLocation;
			FPrefixSize = PrefixSize;
			FPostfixSize = PostfixSize;
			FMetadata = SBBufferUtils.__Global.CloneArray(Metadata);
			if ( (FMetadataLocation == TSBProtectedObjectMetadataLocation.omlBeginning) || (FMetadataLocation == TSBProtectedObjectMetadataLocation.omlExternalObject) )
			{
				FMaxMetadataSize = PrefixSize;
				FMaxTrailerSize = PostfixSize;
			}
			else if (FMetadataLocation == TSBProtectedObjectMetadataLocation.omlEnd)
			{
			    FMaxMetadataSize = PostfixSize;
			}

			FMaxObjectSize = MaxObjectSize;
			FObjectSize = ObjectSize;
			FExternalMetadataObjectName = ExternalMetadataObjectName;
		}

		/// <summary>
		/// Consumes bytes for the current stage only and returns how many it took, which may be
		/// fewer than Size when a stage ends inside the chunk; Write then calls again with the
		/// rest. Written reports how many bytes went to the output during this call.
		/// </summary>
		protected internal int ProcessChunk(byte[] Buffer, int StartIndex, int Size, ref int Written)
		{
			TElProtectedObjectReader ar = this;
			long toSpool;
			long toTransfer;
			long curSpoolSize;
		    int	 result = 0;

		    Written = 0;
			// Example: a first chunk of 10 bytes spools 10 and returns 10; a second chunk of 50
			// takes 28 more, completing the 38-byte header, and returns 28, leaving 22 for the
			// prefix stage.
			if (FSyncState == 1)
			{
				toSpool = (long)38;
				if (FSyncSpool != null)
				{
					curSpoolSize = FSyncSpool.Length;
				}
				else
				{
					curSpoolSize = 0;
				}
				toTransfer = SBUtils.__Global.Min(toSpool - curSpoolSize, (long)Size);
				SBUtils.__Global.SetLength(ref FSyncSpool, (int)(curSpoolSize + toTransfer));
				SBBufferUtils.__Global.SBMove(Buffer, StartIndex, FSyncSpool, (int)curSpoolSize, (int)toTransfer);
				result = (int)toTransfer;
				if (curSpoolSize + toTransfer == toSpool)
				{
                    int size;

				    ar.ProcessHeader(FSyncSpool, 0, 38);
					if (FHeader != null)
					{
						size = FHeader.Length;
					}
					else
			        {
						size = 0;
                    }
                    // An empty FHeader after ProcessHeader means the input is not handled as a
                    // protected object: the spooled bytes and the rest of this chunk are written
                    // out as they are, and later chunks pass through in state 7.
                    if (size == 0)
                    {
                        ar.RequestOutputStream();
                        ar.WriteToOutput(FSyncSpool, 0, 38);
                        ar.WriteToOutput(Buffer, (int)(StartIndex + toTransfer), (int)(Size - toTransfer));
                        // Includes the spooled header bytes, so it can exceed Size: with Size 50
                        // and 28 taken, Written is 38 + 22 = 60.
                        Written = (int)(38 + Size - toTransfer);
                        result = Size;
                        FSyncState = 7;
                    }
                    else
                    {
                        FSyncState = 2;
                    }

					// Emptied so the next stage starts spooling from zero.
					SBUtils.__Global.SetLength(ref FSyncSpool, 0);
				}
			}
			else if (FSyncState == 2)
			{
				// A prefix size of 0 completes at once with nothing consumed, and Write's loop
				// simply calls again in state 3.
				toSpool = (long)FPrefixSize;
				if (FSyncSpool != null)
				{
					curSpoolSize = FSyncSpool.Length;
				}
				else
				{
					curSpoolSize = 0;
				}
				toTransfer = SBUtils.__Global.Min(toSpool - curSpoolSize, (long)Size);
				SBUtils.__Global.SetLength(ref FSyncSpool, (int)(curSpoolSize + toTransfer));
				SBBufferUtils.__Global.SBMove(Buffer, StartIndex, FSyncSpool, (int)curSpoolSize, (int)toTransfer);
				result = (int)toTransfer;
				if (curSpoolSize + toTransfer == toSpool)
				{
					if ((FSyncSpool != null ? FSyncSpool.Length : 0) > 0)
					{
						ar.ProcessPrefix(FSyncSpool, 0, FSyncSpool != null ? FSyncSpool.Length : 0);
					}
					FPrefix = SBBufferUtils.__Global.CloneArray(FSyncSpool);
					SBUtils.__Global.SetLength(ref FSyncSpool, 0);
					FSyncState = 3;
					// The stream is requested before OnObjectBodyBegin fires and before any body
					// byte is written.
					ar.RequestOutputStream();
					if (FOnObjectBodyBegin != null)
					{
						FOnObjectBodyBegin(this);
					}
				}
			}
			else if (FSyncState == 3)
			{
				// Remaining body is FObjectSize minus what is already written; any bytes past it
				// in this chunk go to the next stage.
				toSpool = FObjectSize - FWritten;
				Written = (int)SBUtils.__Global.Min(toSpool, (long)Size);
				result = Written;
				ar.WriteToOutput(Buffer, StartIndex, Written);
				if (toSpool == Written)
				{
					if (FOnObjectBodyEnd != null)
					{
						FOnObjectBodyEnd(this);
					}
					FSyncState = 4;
				}
			}
			else if (FSyncState == 4)
			{
				// The object area ends at 38 + FPrefixSize + FMaxObjectSize input bytes. Example:
				// prefix 16, maximum 1000, body 900: the body ends at FProcessed 954, so 100 more
				// bytes are consumed without output.
				toSpool = 38 + FPrefixSize + FMaxObjectSize - FProcessed;
				result = (int)SBUtils.__Global.Min(toSpool, (long)Size);
				if (toSpool == result)
				{
					FSyncState = 5;
				}
			}
			else if (FSyncState == 5)
			{
				// Once the postfix is read, any further input is consumed and dropped in state 6.
				toSpool = (long)FPostfixSize;
				if (FSyncSpool != null)
				{
					curSpoolSize = FSyncSpool.Length;
				}
				else
				{
					curSpoolSize = 0;
				}
				toTransfer = SBUtils.__Global.Min(toSpool - curSpoolSize, (long)Size);
				SBUtils.__Global.SetLength(ref FSyncSpool, (int)(curSpoolSize + toTransfer));
				SBBufferUtils.__Global.SBMove(Buffer, StartIndex, FSyncSpool, (int)curSpoolSize, (int)toTransfer);
				result = (int)toTransfer;
				if (curSpoolSize + toTransfer == toSpool)
				{
					if ((FSyncSpool != null ? FSyncSpool.Length : 0) > 0)
					{
						ar.ProcessPostfix(FSyncSpool, 0, FSyncSpool != null ? FSyncSpool.Length : 0);
					}
					FPostfix = SBBufferUtils.__Global.CloneArray(FSyncSpool);
					SBUtils.__Global.SetLength(ref FSyncSpool, 0);
					FSyncState = 6;
				}
			}
			else if (FSyncState == 6)
			{
				result = Size;
			}
			else if (FSyncState == 7)
			{
				// Input that had no header is copied out untouched.
				ar.WriteToOutput(Buffer, StartIndex, Size);
				Written = Size;
				result = Size;
			}

            return result;
		}
		
		/// <summary>
		/// FWritten grows whether or not a stream or handler is present, so state 3's count stays
		/// in step with the input either way.
		/// </summary>
		protected internal void WriteToOutput(byte[] Buffer, int StartIndex, int Size)
		{
			if (FDestStream != null)
			{
				FDestStream.Write(Buffer, StartIndex, Size);
			}
			if (FOnObjectBodyBlock != null)
			{
				FOnObjectBodyBlock(this, Buffer, StartIndex, Size);
			}
			FWritten = FWritten + Size;
		}
		
		/// <summary>
		/// Asks OnOutputStreamNeeded for a stream only while none is set; the handler may still
		/// leave it null.
		/// </summary>
		protected internal void RequestOutputStream()
		{
			if (FDestStream == null)
			{
				if (FOnOutputStreamNeeded != null)
				{
					FOnOutputStreamNeeded(this, ref FDestStream);
				}
			}
		}
		
		/// <summary>
		/// Leaves FSyncMode false and FSyncState at 0, so Write throws on this instance.
		/// </summary>
		public TElProtectedObjectReader()
		{
			TElProtectedObjectReader ar = this;
			FMetadataLengthThreshold = 2097152;
			ar.Reset();
			FSyncMode = false;
			FDestStream = null;
			FTag = null;
		}
		
		/// <summary>
		/// Starts in state 1 with sync mode on; DestStream may be null and supplied later through
		/// OnOutputStreamNeeded.
		/// </summary>
		public TElProtectedObjectReader(Stream DestStream)
		{
			TElProtectedObjectReader ar = this;
			FMetadataLengthThreshold = 2097152;
			ar.Reset();
			FSyncMode = true;
			FSyncState = 1;
			FDestStream = DestStream;
		}
		
		public void Destroy()
		{
		}
		
		/// <summary>
		/// Feeds the chunk to ProcessChunk until all Size bytes are consumed, adding each consumed
		/// count to FProcessed, and returns the total, which equals the Size passed in.
		/// </summary>
		public int Write(byte[] Buffer, int StartIndex, int Size)
		{
			TElProtectedObjectReader ar = this;
			int PS;
			int Offset;
		    int Written;
            int result = 0;
            if (!FSyncMode)
            {
                throw new EElProtectedObjectReaderError("Bad mode of operation");
            }
            Offset = StartIndex;
			while (Size > 0)
			{
				Written = 0;
				PS = ar.ProcessChunk(Buffer, Offset, Size, ref Written);
				Offset = Offset + PS;
				Size = Size - PS;
				FProcessed = FProcessed + PS;
				result = result + PS;
			}
            return result;
		}
		
		/// <summary>
		/// Input shorter than the 38-byte header never leaves state 1; this writes those spooled
		/// bytes out unchanged, requesting a stream first if none is set. Example: 20 bytes of
		/// input then a flush yields those 20 bytes. In other states it does nothing.
		/// </summary>
		public void FlushCachedData()
		{
			TElProtectedObjectReader ar = this;
			if ((FSyncState == 1) && ((FSyncSpool != null ? FSyncSpool.Length : 0) > 0))
			{
				if (FDestStream == null)
				{
					ar.RequestOutputStream();
				}
				ar.WriteToOutput(FSyncSpool, 0, FSyncSpool != null ? FSyncSpool.Length : 0);
				SBUtils.__Global.SetLength(ref FSyncSpool, 0);
			}
		}
		
		public TSBProtectedObjectMetadataLocation MetadataLocation
		{
			get
			{
				return FMetadataLocation;
			}
		}
		
		public byte[] Metadata
		{
			get
			{
				return FMetadata;
			}
		}
		
		public byte[] Trailer
		{
			get
			{
				return FTrailer;
			}
		}
		
		public int MaxMetadataSize
		{
			get
			{
				return FMaxMetadataSize;
			}
		}
		
		public long MaxObjectSize
		{
			get
			{
				return FMaxObjectSize;
			}
		}

		public long ObjectSize
		{
			get
			{
				return FObjectSize;
			}
		}
		
		public int MaxTrailerSize
		{
			get
			{
				return FMaxTrailerSize;
			}
		}
		
		public string ExternalMetadataObjectName
		{
			get
			{
				return FExternalMetadataObjectName;
			}
		}
		
		public int MetadataLengthThreshold
		{
			get
			{
				return FMetadataLengthThreshold;
			}
			set
			{
				FMetadataLengthThreshold = value;
			}
		}

		public object Tag
		{
			get
			{
				return this.FTag;
			}
			set
			{
				this.FTag = value;
			}
		}
		
		public Stream DestStream
		{
			get
			{
				return this.FDestStream;
			}
		}
		
		/// <summary>
		/// Reset sets it back to 2048.
		/// </summary>
		public int ObjectInfoBlockSize
		{
			get
			{
				return this.FObjectInfoBlockSize;
			}
			set
			{
				this.FObjectInfoBlockSize = value;
			}
		}

		/// <summary>
		/// Each event below adds or removes a handler on its backing field through Delegate.Combine
		/// and Delegate.Remove; a null field means no handler and is checked before each
		/// invocation.
		/// </summary>
		public event TSBProtectedObjectBlockReadEvent OnReadBlock
		{
			add
			{
				TSBProtectedObjectBlockReadEvent unsafeReferenceCopy = FOnReadBlock;
				unsafeReferenceCopy = (TSBProtectedObjectBlockReadEvent)Delegate.Combine(unsafeReferenceCopy, value);
				FOnReadBlock = unsafeReferenceCopy;
			}
			remove
			{
				TSBProtectedObjectBlockReadEvent unsafeReferenceCopy = FOnReadBlock;
				unsafeReferenceCopy = (TSBProtectedObjectBlockReadEvent)Delegate.Remove(unsafeReferenceCopy, value);
				FOnReadBlock = unsafeReferenceCopy;
			}
		}
		
		public event TSBProtectedObjectStreamReadEvent OnReadStream
		{
			add
			{
				TSBProtectedObjectStreamReadEvent unsafeReferenceCopy = FOnReadStream;
				unsafeReferenceCopy = (TSBProtectedObjectStreamReadEvent)Delegate.Combine(unsafeReferenceCopy, value);
				FOnReadStream = unsafeReferenceCopy;
			}
			remove
			{
				TSBProtectedObjectStreamReadEvent unsafeReferenceCopy = FOnReadStream;
				unsafeReferenceCopy = (TSBProtectedObjectStreamReadEvent)Delegate.Remove(unsafeReferenceCopy, value);
				FOnReadStream = unsafeReferenceCopy;
			}
		}
		
		public event TNotifyEvent OnHeaderProcessed
		{
			add
			{
				TNotifyEvent unsafeReferenceCopy = FOnHeaderProcessed;
				unsafeReferenceCopy = (TNotifyEvent)Delegate.Combine(unsafeReferenceCopy, value);
				FOnHeaderProcessed = unsafeReferenceCopy;
			}
			remove
			{
				TNotifyEvent unsafeReferenceCopy = FOnHeaderProcessed;
				unsafeReferenceCopy = (TNotifyEvent)Delegate.Remove(unsafeReferenceCopy, value);
				FOnHeaderProcessed = unsafeReferenceCopy;
			}
		}
		
		public event TNotifyEvent OnMetadataReceived
		{
			add
			{
				TNotifyEvent unsafeReferenceCopy = FOnMetadataReceived;
				unsafeReferenceCopy = (TNotifyEvent)Delegate.Combine(unsafeReferenceCopy, value);
				FOnMetadataReceived = unsafeReferenceCopy;
			}
			remove
			{
				TNotifyEvent unsafeReferenceCopy = FOnMetadataReceived;
				unsafeReferenceCopy = (TNotifyEvent)Delegate.Remove(unsafeReferenceCopy, value);
				FOnMetadataReceived = unsafeReferenceCopy;
			}
		}
		
		public event TNotifyEvent OnMetadataObjectNameReceived
		{
			add
			{
				TNotifyEvent unsafeReferenceCopy = FOnMetadataObjectNameReceived;
				unsafeReferenceCopy = (TNotifyEvent)Delegate.Combine(unsafeReferenceCopy, value);
				FOnMetadataObjectNameReceived = unsafeReferenceCopy;
			}
			remove
			{
				TNotifyEvent unsafeReferenceCopy = FOnMetadataObjectNameReceived;
				unsafeReferenceCopy = (TNotifyEvent)Delegate.Remove(unsafeReferenceCopy, value);
				FOnMetadataObjectNameReceived = unsafeReferenceCopy;
			}
		}
		
		public event TNotifyEvent OnTrailerReceived
		{
			add
			{
				TNotifyEvent unsafeReferenceCopy = FOnTrailerReceived;
				unsafeReferenceCopy = (TNotifyEvent)Delegate.Combine(unsafeReferenceCopy, value);
				FOnTrailerReceived = unsafeReferenceCopy;
			}
			remove
			{
				TNotifyEvent unsafeReferenceCopy = FOnTrailerReceived;
				unsafeReferenceCopy = (TNotifyEvent)Delegate.Remove(unsafeReferenceCopy, value);
				FOnTrailerReceived = unsafeReferenceCopy;
			}
		}
		
		public event TNotifyEvent OnObjectBodyBegin
		{
			add
			{
				TNotifyEvent unsafeReferenceCopy = FOnObjectBodyBegin;
				unsafeReferenceCopy = (TNotifyEvent)Delegate.Combine(unsafeReferenceCopy, value);
				FOnObjectBodyBegin = unsafeReferenceCopy;
			}
			remove
			{
				TNotifyEvent unsafeReferenceCopy = FOnObjectBodyBegin;
				unsafeReferenceCopy = (TNotifyEvent)Delegate.Remove(unsafeReferenceCopy, value);
				FOnObjectBodyBegin = unsafeReferenceCopy;
			}
		}
		
		public event TNotifyEvent OnObjectBodyEnd
		{
			add
			{
				TNotifyEvent unsafeReferenceCopy = FOnObjectBodyEnd;
				unsafeReferenceCopy = (TNotifyEvent)Delegate.Combine(unsafeReferenceCopy, value);
				FOnObjectBodyEnd = unsafeReferenceCopy;
			}
			remove
			{
				TNotifyEvent unsafeReferenceCopy = FOnObjectBodyEnd;
				unsafeReferenceCopy = (TNotifyEvent)Delegate.Remove(unsafeReferenceCopy, value);
				FOnObjectBodyEnd = unsafeReferenceCopy;
			}
		}
		
		public event TSBProtectedObjectBodyBlockEvent OnObjectBodyBlock
		{
			add
			{
				TSBProtectedObjectBodyBlockEvent unsafeReferenceCopy = FOnObjectBodyBlock;
				unsafeReferenceCopy = (TSBProtectedObjectBodyBlockEvent)Delegate.Combine(unsafeReferenceCopy, value);
				FOnObjectBodyBlock = unsafeReferenceCopy;
			}
			remove
			{
				TSBProtectedObjectBodyBlockEvent unsafeReferenceCopy = FOnObjectBodyBlock;
				unsafeReferenceCopy = (TSBProtectedObjectBodyBlockEvent)Delegate.Remove(unsafeReferenceCopy, value);
				FOnObjectBodyBlock = unsafeReferenceCopy;
			}
		}
		
		public event TSBProtectedObjectOutputStreamNeededEvent OnOutputStreamNeeded
		{
			add
			{
				TSBProtectedObjectOutputStreamNeededEvent unsafeReferenceCopy = FOnOutputStreamNeeded;
				unsafeReferenceCopy = (TSBProtectedObjectOutputStreamNeededEvent)Delegate.Combine(unsafeReferenceCopy, value);
				FOnOutputStreamNeeded = unsafeReferenceCopy;
			}
			remove
			{
				TSBProtectedObjectOutputStreamNeededEvent unsafeReferenceCopy = FOnOutputStreamNeeded;
				unsafeReferenceCopy = (TSBProtectedObjectOutputStreamNeededEvent)Delegate.Remove(unsafeReferenceCopy, value);
				FOnOutputStreamNeeded = unsafeReferenceCopy;
			}
		}

        /// <summary>
        /// Asks OnReadBlock for up to MaxSize bytes at Offset into Buffer; the handler reports the
        /// count and whether this was the last segment. With no handler it returns 0 and Last stays
        /// false.
        /// </summary>
        internal int ReadBlockSegment(long Offset, ref byte[] Buffer, int StartIndex, int MaxSize, ref bool Last)
        {
            int bSize = 0;
            Last = false;
            if (FOnReadBlock != null)
            {
                FOnReadBlock(this, Offset, Buffer, StartIndex, MaxSize, ref bSize, ref Last);
            }
            return bSize;
        }
    }
	
}
