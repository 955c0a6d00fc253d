/*
 * Tracks batches of outstanding SFTP requests for two kinds of bulk work. TElSftpRemovalManager
 * removes a list of files, TElSftpTransferManager reads or writes a byte range split into chunks,
 * and TSBSftpExtendedAttribute serializes an extension type/data pair. Each manager keeps a list
 * of pending items that start out postponed; Run issues requests through the request events until
 * the active limit is reached. The caller must feed each reply back through ProcessData or
 * ProcessStatus, using the request Id that the event handler assigned. A reply frees its item and
 * reports progress; once no request is active, the next batch is issued, or OnFinish fires if the
 * list is empty.
 */
using System;
using System.Text;
using SBUtils;
using SBTypes;
using SBStringList;
using SBBaseClasses;
using SBLists;
using SBChSConv;
using SBBufferUtils;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBBaseClasses.__Global;

namespace SBSftpCommon
{
	/// <summary>
	/// Every pending file is a TElSftpRemovalTarget whose Id starts at uint.MaxValue and is filled
	/// in by the OnRemovalRequest handler; replies are matched to targets by that Id.
	/// </summary>
	public class TElSftpRemovalManager : TSBDisposableBase
	{
		// Pending removal requests
		internal ArrayList FFiles;
		internal TNotifyEvent FOnFinish;
		internal TSBProgressEvent FOnProgress;
		internal TSBSftpRemovalRequestEvent FOnRemovalRequest;
		/// <summary>
		/// Count of requests issued and not yet answered; FlushNextRequestSet never raises it above
		/// FMaxActiveCount.
		/// </summary>
		internal int FActiveCount;
		internal int FMaxActiveCount;
		/// <summary>
		/// FProcessed counts answered targets and FTotal is fixed at the initial file count, so
		/// progress is reported as answered out of total, failed removals included.
		/// </summary>
		internal int FProcessed;
		internal int FTotal;
		/// <summary>
		/// FErrorList and FErrorFilenames grow together, one entry each per non-zero status, so
		/// index N in both refers to the same failure.
		/// </summary>
		internal TElStringList FErrorList;

		internal TElStringList FErrorFilenames;

		internal void FlushNextRequestSet()
		{
			int I;
			TElSftpRemovalTarget OutQuery;
			// An empty list means every target was answered or dropped, so the finish event is
			// raised instead of issuing requests; the same happens when Run is called with no
			// filenames.
			if (FFiles.Count == 0)
			{
				if (FOnFinish != null)
					FOnFinish(this);
				return;
			}

			I = 0;
			// Scans from the front and requests postponed targets until FMaxActiveCount are in
			// flight. With a limit of 3 and 5 files, the first call requests files 1 to 3, and the
			// other two wait until all three are answered.
			while (I < FFiles.Count && FActiveCount < FMaxActiveCount)
			{
				// Flush
				OutQuery = FFiles[I] as TElSftpRemovalTarget;
				if (OutQuery.FState == TSBSftpTransferBlockState.bsPostponed)
				{
					if (FOnRemovalRequest != null)
						FOnRemovalRequest(this, OutQuery.FName,
							ref OutQuery.FId);
					// Marking the target requested keeps later scans from issuing it a second
					// time.
					OutQuery.FState = TSBSftpTransferBlockState.bsRequested;
					FActiveCount++;
				}

				I++;
			}
		}

		/// <summary>
		/// Frees and removes only postponed targets; requested ones stay so their replies can still
		/// be matched and lower FActiveCount. The index advances only when nothing was removed,
		/// since RemoveAt shifts the next item into slot I.
		/// </summary>
		internal void CancelAllRequests()
		{
			int I;

			I = 0;
			while (I < FFiles.Count)
			{
				if ((FFiles[I] as TElSftpRemovalTarget).FState == TSBSftpTransferBlockState.bsPostponed)
				{
					(FFiles[I] as TElSftpRemovalTarget).Free();
					FFiles.RemoveAt(I);
				}
				else
					I++;
			}
		}

		/// <summary>
		/// Returns false only when a progress handler sets Canceled; with no handler attached the
		/// work always continues.
		/// </summary>
		internal bool DoProgress(long Total, long Current)
		{
			bool Canceled;
			if (FOnProgress != null)
			{
				Canceled = false;
				FOnProgress(this, Total, Current, ref Canceled);
				return !Canceled;
			}

			return true;
		}

		/// <summary>
		/// Copies each filename into a postponed target; nothing is sent until Run is called.
		/// </summary>
		public TElSftpRemovalManager(TElStringList Filenames, int MaxActiveCount) : base()
		{
			int I;
			TElSftpRemovalTarget Target;
			FFiles = new ArrayList();
			for (I = 0; I <= Filenames.Count - 1; I++)
			{
				Target = new TElSftpRemovalTarget();
				Target.FId = uint.MaxValue;
				Target.FName = Filenames[I];
				Target.FState = TSBSftpTransferBlockState.bsPostponed;
				FFiles.Add(Target);
			}

			FProcessed = 0;
			FMaxActiveCount = MaxActiveCount;
			FTotal = Filenames.Count;
			FErrorList = new TElStringList();
			FErrorFilenames = new TElStringList();
		}

		/// <summary>
		/// The error lists returned by ErrorList and ErrorFilenames are owned here and freed
		/// together with the target list.
		/// </summary>
		public override void Destroy()
		{
			object _ = FFiles;
			FreeAndNil(ref _);
			FFiles = (ArrayList)_;
			_ = FErrorList;
			FreeAndNil(ref _);
			FErrorList = (TElStringList)_;
			_ = FErrorFilenames;
			FreeAndNil(ref _);
			FErrorFilenames = (TElStringList)_;
			base.Destroy();
		}

		public TElStringList ErrorList
		{
			get
			{
				return FErrorList;
			}
		}

		public TElStringList ErrorFilenames
		{
			get
			{
				return FErrorFilenames;
			}
		}

		public event TNotifyEvent OnFinish
		{
			add {
				FOnFinish = (TNotifyEvent)Delegate.Combine(FOnFinish, value);
			}
			remove {
				FOnFinish = (TNotifyEvent)Delegate.Remove(FOnFinish, value);
			}
		}

		public event TSBProgressEvent OnProgress
		{
			add {
				FOnProgress = (TSBProgressEvent)Delegate.Combine(FOnProgress, value);
			}
			remove {
				FOnProgress = (TSBProgressEvent)Delegate.Remove(FOnProgress, value);
			}
		}

		public event TSBSftpRemovalRequestEvent OnRemovalRequest
		{
			add {
				FOnRemovalRequest = (TSBSftpRemovalRequestEvent)Delegate.Combine(FOnRemovalRequest, value);
			}
			remove {
				FOnRemovalRequest = (TSBSftpRemovalRequestEvent)Delegate.Remove(FOnRemovalRequest, value);
			}
		}

		/// <summary>
		/// Run issues only the first batch; later batches are issued from ProcessStatus, so every
		/// status reply for these Ids must be routed back into it.
		/// </summary>
		public void Run()
		{
			FlushNextRequestSet();
		}

		/// <summary>
		/// Finds the target whose Id matches, frees it and counts it as processed; returns false
		/// when no target carries that Id.
		/// </summary>
		public bool ProcessStatus(uint Id, int StatusCode, string ErrorMsg)
		{
			int I;
			TElSftpRemovalTarget Target;
			string Filename = null;
			bool Result = false;
			for (I = 0; I < FFiles.Count; I++)
			{
				if ((FFiles[I] as TElSftpRemovalTarget).FId == Id)
				{
					Target = FFiles[I] as TElSftpRemovalTarget;
					Filename = Target.FName;
					FProcessed++;
					object _ = Target;
					FreeAndNil(ref _);
					Target = (TElSftpRemovalTarget)_;
					FFiles.RemoveAt(I);
					FActiveCount--;
					// If the progress handler cancels, the unsent targets are dropped, so the run
					// ends once the requests already in flight are answered.
					if (!DoProgress(FTotal, FProcessed))
						CancelAllRequests();
					Result = true;
					break;
				}
			}

			// Check for error
			if (StatusCode != 0)
			{
				// The status code is stored as the list object, offset by 119808, so a status of 2
				// is stored as 119810. Filename comes from the lookup above and is null when the
				// Id matched no target.
				FErrorList.AddObject(ErrorMsg, (object)(119808 + StatusCode));
				FErrorFilenames.Add(Filename);
			}

			// A new batch starts only after every request of the current batch is answered, not as
			// each one completes.
			if (FActiveCount == 0)
				FlushNextRequestSet();
			return Result;
		}

		/// <summary>
		/// True once every target has been answered, dropped or terminated.
		/// </summary>
		public bool OperationFinished()
		{
			bool Result = (FFiles.Count == 0);
			return Result;
		}

		/// <summary>
		/// Frees every target, requested or not, without raising OnFinish or touching the counters;
		/// later replies then find no matching Id.
		/// </summary>
		public void Terminate()
		{
			while (FFiles.Count > 0)
			{
				(FFiles[0] as TElSftpRemovalTarget).Free();
				FFiles.RemoveAt(0);
			}
		}
	}

	/// <summary>
	/// Holds one extension as raw type and data bytes plus text-encoding settings; Write serializes
	/// the pair after SaveToBuffer has refreshed them.
	/// </summary>
	public class TSBSftpExtendedAttribute : TSBDisposableBase
	{
		internal byte[] FExtType;
		internal byte[] FExtData;
		internal bool FUseUTF8;
		internal System.Text.Encoding FCustomEncoding;
		internal string FRemoteCharset;
		/// <summary>
		/// FRemoteEncodingToLocal and FRemoteEncodingFromLocal are always created and freed
		/// together, so checking only the first one for null is enough.
		/// </summary>
		internal TPlConverter FRemoteEncodingToLocal;

		internal TPlConverter FRemoteEncodingFromLocal;

		/// <summary>
		/// An empty or null value frees both converters and clears the charset; any other value
		/// creates the pair on first use and retargets it. For a remote charset X, the to-local
		/// converter goes from X to "unicode" and the from-local converter from "unicode" to X.
		/// </summary>
		internal void SetRemoteCharset(string Value)
		{
			int tmpStrLen;
			string tmpStr;
			tmpStr = Value ?? "";
			tmpStrLen = tmpStr.Length;
			if (tmpStrLen == 0)
			{
				// Clear
				if (FRemoteEncodingToLocal != null)
				{
					object _ = FRemoteEncodingToLocal;
					FreeAndNil(ref _);
					FRemoteEncodingToLocal = (TPlConverter)_;
					_ = FRemoteEncodingFromLocal;
					FreeAndNil(ref _);
					FRemoteEncodingFromLocal = (TPlConverter)_;
				}

				FRemoteCharset = "";
			}
			else
			{
				// Set
				if (FRemoteEncodingToLocal == null)
				{
					FRemoteEncodingToLocal = new TPlConverter();
					FRemoteEncodingFromLocal = new TPlConverter();
					FRemoteEncodingToLocal.DstCharsetName = "unicode";
					FRemoteEncodingFromLocal.SrcCharsetName = "unicode";
				}

				FRemoteCharset = Value;
				FRemoteEncodingToLocal.SrcCharsetName = Value;
				FRemoteEncodingFromLocal.DstCharsetName = Value;
			}
		}

		public TSBSftpExtendedAttribute() : base()
		{
			FUseUTF8 = true;
			FCustomEncoding = null;
			FRemoteCharset = "";
			FRemoteEncodingToLocal = null;
			FRemoteEncodingFromLocal = null;
		}

		public override void Destroy()
		{
			if (FRemoteEncodingToLocal != null)
			{
				object _ = FRemoteEncodingToLocal;
				FreeAndNil(ref _);
				FRemoteEncodingToLocal = (TPlConverter)_;
				_ = FRemoteEncodingFromLocal;
				FreeAndNil(ref _);
				FRemoteEncodingFromLocal = (TPlConverter)_;
			}

			ReleaseArray(ref FExtData);
			ReleaseString(ref FRemoteCharset);
			base.Destroy();
		}

		/// <summary>
		/// A null Source fails the type check and throws EElSFTPError. The byte arrays are cloned
		/// but the encoding object is shared, and RemoteCharset goes through its setter so this
		/// instance builds its own converters.
		/// </summary>
		public virtual void Assign(TSBSftpExtendedAttribute Source)
		{
			if (!(Source is TSBSftpExtendedAttribute))
				throw new EElSFTPError("Invalid parameter");
			FExtType = CloneArray(Source.FExtType);
			FExtData = CloneArray(Source.FExtData);
			FUseUTF8 = Source.FUseUTF8;
			FCustomEncoding = Source.FCustomEncoding;
			RemoteCharset = Source.RemoteCharset;
		}

		/// <summary>
		/// Delegates to Dest.Assign, so the same null check and copy rules apply.
		/// </summary>
		public virtual void AssignTo(TSBSftpExtendedAttribute Dest)
		{
			if (!(Dest is TSBSftpExtendedAttribute))
				throw new EElSFTPError("Invalid parameter");
			Dest.Assign(this);
		}

		/// <summary>
		/// This version parses nothing and always returns false.
		/// </summary>
		public virtual bool LoadFromBuffer()
		{
			bool Result = false;
			return Result;
		}

		/// <summary>
		/// This version empties both arrays, so Write on a plain instance yields two empty encoded
		/// strings.
		/// </summary>
		public virtual void SaveToBuffer()
		{
			SetLength(ref FExtType, 0);
			SetLength(ref FExtData, 0);
		}

		/// <summary>
		/// Calls SaveToBuffer first, then encodes ExtType and ExtData with WriteString and
		/// concatenates them, type first. If DefaultExceptionHandler returns false for a failure,
		/// the exception is swallowed and an empty array is returned.
		/// </summary>
		public byte[] Write()
		{
			byte[] TempBuf, Res = default;
			try
			{
				SaveToBuffer();
				byte[] StrBuf1 = SBSSHUtils.__Global.WriteString(this.FExtType, false);
				byte[] StrBuf2 = SBSSHUtils.__Global.WriteString(this.FExtData, false);
				TempBuf = SBConcatArrays(StrBuf1, StrBuf2);
				ReleaseArray(ref StrBuf1);
				ReleaseArray(ref StrBuf2);
				Res = TempBuf;
			}
			catch (Exception __exception)
			{
				if (DefaultExceptionHandler(__exception, ""))
				{
					throw;
				}
				else
				{
					SetLength(ref Res, 0);
				}
			}

			return Res;
		}

		public byte[] ExtType
		{
			get
			{
				return FExtType;
			}

			set
			{
				FExtType = value;
			}
		}

		public byte[] ExtData
		{
			get
			{
				return FExtData;
			}

			set
			{
				FExtData = value;
			}
		}

		public bool UseUTF8
		{
			get
			{
				return FUseUTF8;
			}

			set
			{
				FUseUTF8 = value;
			}
		}

		public System.Text.Encoding CustomEncoding
		{
			get
			{
				return FCustomEncoding;
			}

			set
			{
				FCustomEncoding = value;
			}
		}

		public string RemoteCharset
		{
			get
			{
				return FRemoteCharset;
			}

			set
			{
				SetRemoteCharset(value);
			}
		}

	}
	public class TSBSftpRequestInfo
	{
		public uint Id;
		public uint Request;
		public string ExtType;
	}

	public class TSBSftpOpenRequestInfo
	{
		public int Modes;
	}

	public class TSBSftpTextHandleInfo : TSBDisposableBase
	{
		public byte[] Handle;
		public byte[] Cache;
		public byte[] DecodedCache;
		public long RealOffset;

		public override void Destroy()
		{
			ReleaseArray(ref Cache);
			ReleaseArray(ref DecodedCache);
			base.Destroy();
		}
	}

	/// <summary>
	/// Splits one contiguous range of a remote file into chunk-sized TElSftpTransferBlock entries
	/// and drives them as read or write requests, matching replies by Id.
	/// </summary>
	public class TElSftpTransferManager : TSBDisposableBase
	{
		// Pending transfer blocks
		internal ArrayList FBlocks;
		internal byte[] FHandle;
		internal long FOffset;
		internal byte[] FBuffer;
		internal int FSize;
		internal int FChunkSize;
		internal TSBSftpDataEvent FOnData;
		internal TSBSftpDataEvent FOnASCIIData;
		internal TSBSftpReadRequestEvent FOnReadRequest;
		internal TSBSftpWriteRequestEvent FOnWriteRequest;
		internal TNotifyEvent FOnFinish;
		internal TSBProgressEvent FOnProgress;
		internal int FActiveCount;
		internal int FMaxActiveCount;
		/// <summary>
		/// FReceived counts only bytes delivered through ProcessData, while FProcessed also adds
		/// whole block sizes from ProcessStatus and is what progress reports against FTotal.
		/// </summary>
		internal long FReceived;
		internal long FProcessed;
		internal long FTotal;
		internal TSBSftpTransferDirection FDirection;
		internal bool FTextMode;
		internal int FLastError;
		internal string FLastComment;

		/// <summary>
		/// Position in FBuffer that corresponds to FOffset in the remote file; block start indexes
		/// count on from here.
		/// </summary>
		internal int FStartIndex;

		/// <summary>
		/// Cuts FSize bytes into blocks of FChunkSize, the last one shorter. With FSize 10000 and
		/// FChunkSize 4096, the blocks are 4096, 4096 and 1808 bytes at FOffset, FOffset+4096 and
		/// FOffset+8192. A size of 0 creates no blocks, so Run raises OnFinish at once.
		/// </summary>
		internal void SplitIntoBlocks()
		{
			TElSftpTransferBlock Block;
			int Index = FStartIndex;
			for (long I = 0; I <= FSize - 1; I += Block.FSize)
			{
				Block = new TElSftpTransferBlock();
				Block.FId = uint.MaxValue;
				Block.FSize = Math.Min(FChunkSize, FSize - I);
				Block.FOffset = FOffset + I;
				if (FBuffer != null)
				{
					// With a buffer, each block gets its own slice laid end to end from
					// FStartIndex; without one, the index is -1 and data goes through events
					// instead.
					Block.FStartIndex = Index;
					Index += (int)Block.FSize;
				}
				else
					Block.FStartIndex = -1;
				Block.FState = TSBSftpTransferBlockState.bsPostponed;
				FBlocks.Add(Block);
			}
		}

		/// <summary>
		/// Returns true when the block is complete and may be removed. In binary mode a reply
		/// shorter than the block shrinks it from the front and puts it back to postponed so the
		/// rest is requested again: a 4096-byte block at offset 0 answered with 1000 bytes becomes
		/// a 3096-byte block at offset 1000.
		/// </summary>
		internal bool BlockDataReceived(TElSftpTransferBlock Block, byte[] Buffer, int StartIndex, int Size)
		{
			int BytesReceived;
			int OldStartIndex;
			bool Result;
			if (!FTextMode)
			{
				if (Block.FSize > (long)Size)
				{
					BytesReceived = Size;
					OldStartIndex = Block.FStartIndex;
					Block.FOffset = Block.FOffset + BytesReceived;
					Block.FSize = Block.FSize - BytesReceived;
					Block.FId = uint.MaxValue;
					if (FBuffer != null)
						Block.FStartIndex = OldStartIndex + BytesReceived;
					Block.FState = TSBSftpTransferBlockState.bsPostponed;
					Result = false;
				}
				else
				{
					BytesReceived = (int)Block.FSize;
					OldStartIndex = Block.FStartIndex;
					Result = true;
				}

				// Only downloads copy data, either into FBuffer at the block's old start index or
				// as a copy through OnData when there is no buffer.
				if (FDirection == TSBSftpTransferDirection.tdDownload)
				{
					if (FBuffer != null)
						SBMove(Buffer, StartIndex, FBuffer, OldStartIndex, BytesReceived);
					else
					{
						if (FOnData != null)
							FOnData(this, CloneArray(Buffer, StartIndex, BytesReceived));
					}
				}
			}
			else
			{
				// In text mode the whole reply goes to OnASCIIData and the block counts as done,
				// whatever its length compared with the block size.
				if (FOnASCIIData != null)
					FOnASCIIData(this, CloneArray(Buffer, StartIndex, Size));

				Result = true;
			}

			return Result;
		}

		internal void FlushNextRequestSet()
		{
			int I;
			TElSftpTransferBlock Block;
			if (FBlocks.Count == 0)
			{
				if (FOnFinish != null)
					FOnFinish(this);
				return;
			}

			I = 0;
			// Scanning from the front issues postponed blocks in offset order until
			// FMaxActiveCount requests are in flight.
			while (I < FBlocks.Count && FActiveCount < FMaxActiveCount)
			{
				Block = FBlocks[I] as TElSftpTransferBlock;
				if (Block.FState == TSBSftpTransferBlockState.bsPostponed)
				{
					// Downloads raise OnReadRequest with the block's offset and size, and uploads
					// raise OnWriteRequest with its buffer slice; either handler stores the
					// request Id in the block so replies can find it.
					if (FDirection == TSBSftpTransferDirection.tdDownload)
					{
						// Read file
						if (FOnReadRequest != null)
							FOnReadRequest(this, FHandle, Block.FOffset,
								(int)Block.FSize, ref Block.FId);
					}
					else
					{
						// Write file
						if (FDirection == TSBSftpTransferDirection.tdUpload)
						{
							// The last argument is true when the block is currently the final
							// entry of the list.
							if (FOnWriteRequest != null)
								FOnWriteRequest(this, FHandle, FBuffer, Block.FStartIndex,
									Block.FOffset, (int)Block.FSize, ref Block.FId,
									I == FBlocks.Count - 1);
						}
					}

					Block.FState = TSBSftpTransferBlockState.bsRequested;
					FActiveCount++;
				}

				I++;
			}
		}

		/// <summary>
		/// Only postponed blocks are dropped; requested ones stay until their reply arrives and
		/// lowers FActiveCount.
		/// </summary>
		internal void CancelAllRequests()
		{
			int I;

			I = 0;
			while (I < FBlocks.Count)
			{
				if ((FBlocks[I] as TElSftpTransferBlock).FState == TSBSftpTransferBlockState.bsPostponed)
				{
					(FBlocks[I] as TElSftpTransferBlock).Free();
					FBlocks.RemoveAt(I);
				}
				else
					I++;
			}
		}

		internal bool DoProgress(long Total, long Current)
		{
			bool Canceled;
			if (FOnProgress != null)
			{
				Canceled = false;
				FOnProgress(this, Total, Current, ref Canceled);
				return !Canceled;
			}

			return true;
		}

		/// <summary>
		/// The caller's array is kept by reference, so downloads write straight into it and uploads
		/// read from it; passing null makes downloads deliver data through OnData.
		/// </summary>
		public TElSftpTransferManager(byte[] Handle, long Offset, ref byte[] Buffer, int StartIndex,
			int Size, int ChunkSize, int MaxActiveCount, TSBSftpTransferDirection Direction,
			bool TextMode) : base()
		{
			FBlocks = new ArrayList();
			FHandle = Handle;
			FOffset = Offset;
			FBuffer = Buffer;
			FStartIndex = StartIndex;
			FSize = Size;
			FChunkSize = ChunkSize;
			FActiveCount = 0;
			FMaxActiveCount = MaxActiveCount;
			FReceived = 0;
			FProcessed = 0;
			FTotal = Size;
			FDirection = Direction;
			FTextMode = TextMode;
			FLastError = 0;
			FLastComment = "";
			SplitIntoBlocks();
		}

		public override void Destroy()
		{
			object _ = FBlocks;
			FreeAndNil(ref _);
			FBlocks = (ArrayList)_;
			ReleaseArray(ref FBuffer);
			base.Destroy();
		}

		public TSBSftpTransferDirection Direction
		{
			get
			{
				return FDirection;
			}
		}

		public long Received
		{
			get
			{
				return FReceived;
			}
		}

		public byte[] Handle
		{
			get
			{
				return FHandle;
			}
		}

		public bool TextMode
		{
			get
			{
				return FTextMode;
			}
		}

		public int LastError
		{
			get
			{
				return FLastError;
			}
		}

		public string LastComment
		{
			get
			{
				return FLastComment;
			}
		}

		public event TSBSftpDataEvent OnData
		{
			add {
				FOnData = (TSBSftpDataEvent)Delegate.Combine(FOnData, value);
			}
			remove {
				FOnData = (TSBSftpDataEvent)Delegate.Remove(FOnData, value);
			}
		}

		public event TSBSftpDataEvent OnASCIIData
		{
			add {
				FOnASCIIData = (TSBSftpDataEvent)Delegate.Combine(FOnASCIIData, value);
			}
			remove {
				FOnASCIIData = (TSBSftpDataEvent)Delegate.Remove(FOnASCIIData, value);
			}
		}

		public event TSBSftpReadRequestEvent OnReadRequest
		{
			add {
				FOnReadRequest = (TSBSftpReadRequestEvent)Delegate.Combine(FOnReadRequest, value);
			}
			remove {
				FOnReadRequest = (TSBSftpReadRequestEvent)Delegate.Remove(FOnReadRequest, value);
			}
		}

		public event TSBSftpWriteRequestEvent OnWriteRequest
		{
			add {
				FOnWriteRequest = (TSBSftpWriteRequestEvent)Delegate.Combine(FOnWriteRequest, value);
			}
			remove {
				FOnWriteRequest = (TSBSftpWriteRequestEvent)Delegate.Remove(FOnWriteRequest, value);
			}
		}

		public event TNotifyEvent OnFinish
		{
			add {
				FOnFinish = (TNotifyEvent)Delegate.Combine(FOnFinish, value);
			}
			remove {
				FOnFinish = (TNotifyEvent)Delegate.Remove(FOnFinish, value);
			}
		}

		public event TSBProgressEvent OnProgress
		{
			add {
				FOnProgress = (TSBProgressEvent)Delegate.Combine(FOnProgress, value);
			}
			remove {
				FOnProgress = (TSBProgressEvent)Delegate.Remove(FOnProgress, value);
			}
		}

		public void Run()
		{
			FlushNextRequestSet();
		}

		/// <summary>
		/// Matches a data reply to its block by Id. With a buffer, or when the block is first in
		/// the list, data is applied at once; otherwise it is cached and the block marked finished
		/// so that, without a buffer, OnData still sees bytes in file order.
		/// </summary>
		public bool ProcessData(uint Id, byte[] Buffer, int StartIndex, int Size)
		{
			int I;
			TElSftpTransferBlock Block;
			bool Result = false;
			for (I = 0; I < FBlocks.Count; I++)
			{
				if ((FBlocks[I] as TElSftpTransferBlock).FId == Id)
				{
					Block = FBlocks[I] as TElSftpTransferBlock;
					// Something was received for one of the requests
					if (I == 0 || FBuffer != null)
					{
						if (BlockDataReceived(Block, Buffer, StartIndex, Size))
						{
							(FBlocks[I] as TElSftpTransferBlock).Free();
							FBlocks.RemoveAt(I);
						}

						// After the head block is handled, finished blocks now at the front are
						// replayed from their caches in order; replay stops at the first one whose
						// cached reply was short, since that block was re-queued for its remaining
						// bytes.
						if (FBuffer == null)
						{
							while (FBlocks.Count > 0 && (FBlocks[0] as TElSftpTransferBlock).FState == TSBSftpTransferBlockState.bsFinished)
							{
								Block = FBlocks[0] as TElSftpTransferBlock;
								if (BlockDataReceived(Block, Block.FCache, 0, Block.FCache != null ? Block.FCache.Length : 0))
								{
									(FBlocks[0] as TElSftpTransferBlock).Free();
									FBlocks.RemoveAt(0);
								}
								else
									break;
							}
						}
					}
					else
					{
						Block.FCache = CloneArray(Buffer, StartIndex, Size);
						Block.FState = TSBSftpTransferBlockState.bsFinished;
					}
					// Every reply lowers FActiveCount and adds its size to both counters, even
					// when it completed only part of a block.
					FReceived += Size;
					FProcessed += Size;
					FActiveCount--;
					// A progress cancel drops unsent blocks, but ProcessData records no error code
					// for it.
					if (!DoProgress(FTotal, FProcessed))
						CancelAllRequests();
					Result = true;
					break;
				}
			}

			if (FActiveCount == 0)
				FlushNextRequestSet();
			return Result;
		}

		/// <summary>
		/// Removes the block whose Id matches. A status other than 1 adds the whole block size to
		/// FProcessed; any non-zero status drops unsent blocks and sets LastError to 119808 plus
		/// the code, for example 119812 for status 4.
		/// </summary>
		public bool ProcessStatus(uint Id, int StatusCode, string Comment)
		{
			int I;
			TElSftpTransferBlock Block;
			bool Result = false;
			for (I = 0; I < FBlocks.Count; I++)
			{
				if ((FBlocks[I] as TElSftpTransferBlock).FId == Id)
				{
					Block = FBlocks[I] as TElSftpTransferBlock;
					if (StatusCode != 1)
						FProcessed += Block.FSize;
					object _ = Block;
					FreeAndNil(ref _);
					Block = (TElSftpTransferBlock)_;
					FBlocks.RemoveAt(I);
					FActiveCount--;
					if (StatusCode != 0)
					{
						CancelAllRequests();
						FLastError = 119808 + StatusCode;
						FLastComment = Comment;
					}

					// A cancel from the progress handler overwrites any error just recorded with
					// 120847 and its fixed comment.
					if (!DoProgress(FTotal, FProcessed))
					{
						CancelAllRequests();
						FLastError = 120847;
						FLastComment = "Synchronous operation has been cancelled";
					}

					Result = true;
					break;
				}
			}

			if (FActiveCount == 0)
				FlushNextRequestSet();
			return Result;
		}

		/// <summary>
		/// True once no block remains, whether completed, cancelled or terminated.
		/// </summary>
		public bool OperationFinished()
		{
			bool Result = (FBlocks.Count == 0);
			return Result;
		}

		/// <summary>
		/// Frees every block, including ones still awaiting a reply, without raising OnFinish.
		/// </summary>
		public void Terminate()
		{
			while (FBlocks.Count > 0)
			{
				(FBlocks[0] as TElSftpTransferBlock).Free();
				FBlocks.RemoveAt(0);
			}
		}
	}

}
