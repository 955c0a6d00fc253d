/*
 * Implements the client side of an SFTP session carried over an SSH tunnel connection. Bytes from
 * the tunnel are appended to FInBuffer and handed to AnalizeBuffer, and outgoing packets go
 * through DoSend. Pending replies are matched by id in FRequests, while open modes wait in the
 * FIFO FOpenRequests. Reads and writes are split into blocks by TElSftpTransferManager instances,
 * and batch deletes are handled by a TElSftpRemovalManager; the manager events route back into
 * SendRead, SendWrite and SendRemoveFile here. Results reach callers through the On* events, or in
 * synchronous mode by copying FSyncRequest into FSyncRequestComplete after filling FLastSyncError
 * and FLastSyncComment.
 */
using System;
using System.Collections.Generic;
using s = System.Collections;
using System.Text;
using SBTypes;
using SBConstants;
using SBBaseClasses;
using SBUtils;
using SBX509;
using SBSSHCommon;
using SBSSHConstants;
using SBSSHClient;
using SBChSConv;
using SBSftpCommon;
using SBBufferUtils;
using SBStrUtils;
using SBStringList;
using SBLists;
using SBSharedResource;

namespace SBSftp
{
	public partial class TElSftpClient : TSBControlBase
	{
		protected internal byte[] FOutBuffer;
		/// <summary>
		/// Received bytes not yet consumed; only the first FInBufferIndex bytes are valid, and the
		/// array may be longer than that.
		/// </summary>
		protected internal byte[] FInBuffer;
		protected internal int FInBufferIndex;
		protected internal TElCustomSSHTunnel FTunnel;
		protected internal TElSSHTunnelConnection FTunnelConnection;
		/// <summary>
		/// Outstanding requests, looked up and removed by their Id when a reply arrives.
		/// </summary>
		protected internal ArrayList FRequests;
		/// <summary>
		/// Open modes queued in order; PopOpenRequest always takes the oldest entry.
		/// </summary>
		protected internal ArrayList FOpenRequests;
		/// <summary>
		/// TSBSftpTextHandleInfo entries for handles opened in text mode, found by comparing handle
		/// bytes rather than by reference.
		/// </summary>
		protected internal ArrayList FTextHandles;
		/// <summary>
		/// Live transfer managers; each is removed and freed in HandleTransferManagerFinish or in
		/// ClearTransfers.
		/// </summary>
		protected internal ArrayList FTransfers;
		protected internal TElSharedResource FTransferCS;
		protected internal TNotifyEvent FOnOpenConnection;
		protected internal TSBSftpFileOpenEvent FOnOpenFile;
		protected internal TSBSftpErrorEvent FOnError;
		protected internal TSBSftpSuccessEvent FOnSuccess;
		protected internal TSBSftpDirectoryListingEvent FOnDirectoryListing;
		protected internal TSBSftpFileAttributesEvent FOnFileAttributes;
		protected internal TSBSftpDataEvent FOnData;
		protected internal TSBSftpAbsolutePathEvent FOnAbsolutePath;
		protected internal TNotifyEvent FOnCloseConnection;
		protected internal uint FCurrentID;
		protected internal short FSelectedVersion;
		/// <summary>
		/// In synchronous mode, completion is signalled by assigning FSyncRequest to
		/// FSyncRequestComplete.
		/// </summary>
		protected internal TElSftpOperation FSyncRequest;
		protected internal TElSftpOperation FSyncRequestComplete;
		protected internal TSBSftpMessageLoopEvent FMessageLoop;
		protected internal TSBSftpVersionSelectEvent FOnVersionSelect;
		protected internal TSBSftpAvailableSpaceEvent FOnAvailableSpace;
		protected internal TSBSftpNameEvent FOnName;
		protected internal TSBSftpTransferCompletedEvent FOnTransferCompleted;
		protected internal TSBProgressEvent FOnProgress;
		protected internal TSBSftpBlockTransferPreparedEvent FOnBlockTransferPrepared;
		protected internal TSBSftpStatvfsEvent FOnStatVFS;
		protected internal uint FSFTPVersion;
		protected internal ArrayList FSFTPExt;
		/// <summary>
		/// The remote and local newline sequences; ConvertNewLine treats an empty or null value as
		/// CRLF.
		/// </summary>
		protected internal byte[] FNewLineConvention;
		protected internal byte[] FLocalNewLineConvention;
		protected internal TSBSftpDataEvent FOnExtendedReply;
		protected internal TSBSftpFileHashEvent FOnFileHash;
		protected internal short FVersions;
		protected internal short FVersion;
		protected internal bool FActive;
		protected internal int FSftpBufferSize;
		protected internal bool FUseUTF8;
		protected internal bool FUseUTF8OnV3;
		protected internal Encoding FCustomEncoding;
		protected internal string FRemoteCharset;
		protected internal TPlConverter FRemoteEncodingToLocal;
		protected internal TPlConverter FRemoteEncodingFromLocal;
		protected internal TElSftpExtendedProperties FExtendedProperties;
		protected internal int FUploadBlockSize;
		protected internal int FDownloadBlockSize;
		protected internal long FReceivedSize;
		/// <summary>
		/// Pipeline depth used by PrepareRemoval only when FAutoAdjustTransferBlock is false.
		/// </summary>
		protected internal int FPipelineLength;
		protected internal bool FAutoAdjustTransferBlock;
		/// <summary>
		/// The server flags here feed PrepareRemoval's automatic pipeline choice.
		/// </summary>
		protected internal bool FOpenSSHServer;
		protected internal bool FFSecureServer;
		protected internal bool FWSFTPServer5OrHigher;
		protected internal bool FSSHDServer;
		protected internal bool FWinSSHDServer;
		protected internal bool FSshlibGlobalscapeServer;
		protected internal bool FPlainSshlibServer;
		protected internal bool FTitanMFTServer;
		protected internal bool FModSftpServer;
		protected internal bool FChaseHPServer;
		protected internal bool FMaverickServer;
		protected internal bool FCrushFTPSSHDServer;
		protected internal bool FGoAnywhere6or7Server;
		protected internal bool FOracleFileServerV1;
		/// <summary>
		/// When set, downloaded blocks are spooled into FDataSpool and delivered in a single OnData
		/// call when the transfer finishes.
		/// </summary>
		protected internal bool FSBB3Compatible;
		protected internal byte[] FDataSpool;
		protected internal TElSftpRemovalManager FRemovalManager;
		protected internal TSBOperationErrorHandling FOperationErrorHandling;
		protected internal bool FSynchronousMode;
		protected internal string FLastSyncComment;
		protected internal int FLastSyncError;
		protected internal byte[] FLastSyncHandle;
		protected internal string FLastSyncText;
		protected internal int FLastReadCount;
		/// <summary>
		/// Returns the number of entries in FSFTPExt.
		/// </summary>
		protected internal int GetSFTPExtCount()
		{
			int result = 0;
			result = FSFTPExt.Count;

			return result;
		}

		/// <summary>
		/// An out-of-range index yields null rather than an exception.
		/// </summary>
		public TSBSftpExtendedAttribute GetSFTPExt(int Index)
		{
			TSBSftpExtendedAttribute result;
			if (Index >= 0 && Index < FSFTPExt.Count)
				result = (TSBSftpExtendedAttribute)(FSFTPExt[Index]);
			else
				result = null;

			return result;
		}

		/// <summary>
		/// FRemoteEncodingFromLocal is null unless SetRemoteCharset has been given a non-empty
		/// name.
		/// </summary>
		internal byte[] EncodeString(string S)
		{
			byte[] result;
			result = SBSSHCommon.__Global.SSHEncodeString(S, FUseUTF8, FCustomEncoding, FRemoteEncodingFromLocal);

			return result;
		}

		internal string DecodeString(byte[] Buf)
		{
			string result;
			result = SBSSHCommon.__Global.SSHDecodeString(Buf, FUseUTF8, FCustomEncoding, FRemoteEncodingToLocal);

			return result;
		}

		internal void PushRequest(TSBSftpRequestInfo Request)
		{
			FRequests.Add(Request);
		}

		/// <summary>
		/// Linear search by Id. Request stays null when no entry matches, and a matched entry is
		/// taken out of FRequests.
		/// </summary>
		internal void PopRequest(uint Id, out TSBSftpRequestInfo Request)
		{
			Request = null;
			for (int I = 0; I < FRequests.Count; I++)
			{
				TSBSftpRequestInfo TempReq = (TSBSftpRequestInfo)(FRequests[I]);
				if (TempReq.Id == Id)
				{
					Request = TempReq;
					FRequests.Remove(TempReq);
				}
			}
		}

		internal void PushOpenRequest(int Modes)
		{
			TSBSftpOpenRequestInfo TempReq = new TSBSftpOpenRequestInfo();
			TempReq.Modes = Modes;
			IntPushOpenRequest(TempReq);
		}

		/// <summary>
		/// Takes the oldest queued open request, copies its modes and frees it. Modes is 0 when the
		/// queue is empty.
		/// </summary>
		internal void PopOpenRequest(ref int Modes)
		{
			TSBSftpOpenRequestInfo Request;
			IntPopOpenRequest(out Request);
			if (Request != null)
			{
				Modes = Request.Modes;
				object TempObject = Request;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				Request = (TSBSftpOpenRequestInfo)(TempObject);
			}
			else
				Modes = 0;
		}

		internal void IntPushOpenRequest(TSBSftpOpenRequestInfo Request)
		{
			FOpenRequests.Add(Request);
		}

		internal void IntPopOpenRequest(out TSBSftpOpenRequestInfo Request)
		{
			if (FOpenRequests.Count > 0)
			{
				Request = (TSBSftpOpenRequestInfo)(FOpenRequests[0]);
				FOpenRequests.RemoveAt(0);
			}
			else
				Request = null;
		}

		internal bool IsTextHandle(byte[] Handle)
		{
			bool result = false;
			int I = 0;
			int StopVar0 = FTextHandles.Count - 1;
			I = 0;
			if (I <= StopVar0)
			{
				StopVar0++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(Handle, ((TSBSftpTextHandleInfo)(FTextHandles[I])).Handle))
					{
						result = true;
						break;
					}

					I++;
				} while (!(I == StopVar0));
			}

			return result;
		}

		/// <summary>
		/// Returns a copy of the handle's pending cache, or an empty array when the handle is not a
		/// text handle.
		/// </summary>
		internal byte[] GetCacheForTextHandle(byte[] Handle)
		{
			byte[] result;
			result = SBUtils.__Global.EmptyArray();
			int I = 0;
			int StopVar1 = FTextHandles.Count - 1;
			I = 0;
			if (I <= StopVar1)
			{
				StopVar1++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(Handle, ((TSBSftpTextHandleInfo)(FTextHandles[I])).Handle))
					{
						result = SBBufferUtils.__Global.CloneArray(((TSBSftpTextHandleInfo)(FTextHandles[I])).Cache);
						break;
					}

					I++;
				} while (!(I == StopVar1));
			}

			return result;
		}

		/// <summary>
		/// Stores a copy so the caller may release its own array afterwards, as
		/// HandleTransferManagerFinish does with NewCache. An unknown handle is ignored.
		/// </summary>
		internal void SetCacheForTextHandle(byte[] Handle, byte[] Cache)
		{
			int I = 0;
			int StopVar2 = FTextHandles.Count - 1;
			I = 0;
			if (I <= StopVar2)
			{
				StopVar2++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(Handle, ((TSBSftpTextHandleInfo)(FTextHandles[I])).Handle))
					{
						TSBSftpTextHandleInfo TempHandle = ((TSBSftpTextHandleInfo)(FTextHandles[I]));
						TempHandle.Cache = SBBufferUtils.__Global.CloneArray(Cache);
						break;
					}

					I++;
				} while (!(I == StopVar2));
			}
		}

		internal void SetDecodedCacheForTextHandle(byte[] Handle, byte[] Decoded)
		{
			int I = 0;
			int StopVar3 = FTextHandles.Count - 1;
			I = 0;
			if (I <= StopVar3)
			{
				StopVar3++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(Handle, ((TSBSftpTextHandleInfo)(FTextHandles[I])).Handle))
					{
						TSBSftpTextHandleInfo TempHandle = ((TSBSftpTextHandleInfo)(FTextHandles[I]));
						TempHandle.DecodedCache = SBBufferUtils.__Global.CloneArray(Decoded);
						break;
					}

					I++;
				} while (!(I == StopVar3));
			}
		}

		/// <summary>
		/// The server-side offset can drift from the local one because newline conversion changes
		/// lengths. Returns 0 for an unknown handle.
		/// </summary>
		internal long GetRealOffsetForTextHandle(byte[] Handle)
		{
			long result = 0;
			int I = 0;
			int StopVar4 = FTextHandles.Count - 1;
			I = 0;
			if (I <= StopVar4)
			{
				StopVar4++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(Handle, ((TSBSftpTextHandleInfo)(FTextHandles[I])).Handle))
					{
						result = ((TSBSftpTextHandleInfo)(FTextHandles[I])).RealOffset;
						break;
					}

					I++;
				} while (!(I == StopVar4));
			}

			return result;
		}

		/// <summary>
		/// For example, writing 10 local bytes containing 2 LFs as CRLF sends 12 bytes, so the
		/// caller advances RealOffset by 12.
		/// </summary>
		internal void SetRealOffsetForTextHandle(byte[] Handle, long Value)
		{
			int I = 0;
			int StopVar5 = FTextHandles.Count - 1;
			I = 0;
			if (I <= StopVar5)
			{
				StopVar5++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(Handle, ((TSBSftpTextHandleInfo)(FTextHandles[I])).Handle))
					{
						((TSBSftpTextHandleInfo)(FTextHandles[I])).RealOffset = Value;
						break;
					}

					I++;
				} while (!(I == StopVar5));
			}
		}

		/// <summary>
		/// Builds and registers a manager for one read or write. The spool is cleared first, so
		/// SBB3-compatible downloads start from empty.
		/// </summary>
		internal TElSftpTransferManager PrepareTransfer(byte[] Handle, long Offset, ref byte[] Buffer, int StartIndex, int Size, TSBSftpTransferDirection Direction)
		{
			TElSftpTransferManager result;
			int BlockSize = 0;
			int Pipeline = 0;
			bool TextMode = IsTextHandle(Handle);
			SBUtils.__Global.SetLength(ref FDataSpool, 0);
			BlockSize = 0;
			Pipeline = 1;
			// Defaults come from GetEffectiveBlockSize. The event below may override them, and
			// only in that case is the pipeline forced to 1 for text handles or values below 1.
			this.GetEffectiveBlockSize(Direction, TextMode, ref BlockSize, ref Pipeline);
			if (FOnBlockTransferPrepared != null)
			{
				FOnBlockTransferPrepared(this, Offset, Size, Direction, TextMode, ref BlockSize, ref Pipeline);
				if (TextMode || (Pipeline < 1))
					Pipeline = 1;
			}

			TElSftpTransferManager Manager = new TElSftpTransferManager(Handle, Offset, ref Buffer, StartIndex, Size, BlockSize, Pipeline, Direction, TextMode);
			// setup the event handlers for the initiated transfer manager
			Manager.OnData += HandleTransferManagerData;
			Manager.OnReadRequest += HandleTransferManagerReadRequest;
			Manager.OnWriteRequest += HandleTransferManagerWriteRequest;
			Manager.OnFinish += HandleTransferManagerFinish;
			Manager.OnProgress += HandleTransferManagerProgress;
			// Only text transfers receive raw ASCII blocks, which go into the handle cache for
			// later newline conversion.
			if (TextMode)
				Manager.OnASCIIData += HandleTransferManagerASCIIData;

			FTransfers.Add(Manager);
			result = Manager;

			return result;
		}

		/// <summary>
		/// Chooses how many removals may be in flight. With auto-adjust on, an OpenSSH server that
		/// is not ChaseHP gets 8, while FSecure, ChaseHP, GoAnywhere 6/7 or Oracle servers get 1.
		/// Other servers get 8.
		/// </summary>
		internal TElSftpRemovalManager PrepareRemoval(TElStringList Filenames)
		{
			TElSftpRemovalManager result;
			int Pipeline = 0;
			if (FAutoAdjustTransferBlock)
			{
				if (FOpenSSHServer && !(FChaseHPServer))
					Pipeline = 8;
				else if ((FFSecureServer || FChaseHPServer) || FGoAnywhere6or7Server || FOracleFileServerV1)
					Pipeline = 1;
				else
					Pipeline = 8;
			}
			else
				Pipeline = FPipelineLength;

			// Under oehStopOnFailure removals are issued strictly one at a time, whatever was
			// chosen above.
			if (FOperationErrorHandling == TSBOperationErrorHandling.oehStopOnFailure)
				Pipeline = 1;

			TElSftpRemovalManager Manager = new TElSftpRemovalManager(Filenames, Pipeline);
			Manager.OnRemovalRequest += HandleRemovalManagerRemovalRequest;
			Manager.OnFinish += HandleRemovalManagerFinish;
			Manager.OnProgress += HandleRemovalManagerProgress;
			result = Manager;

			return result;
		}

		/// <summary>
		/// In SBB3-compatible mode each block is appended to FDataSpool, and a null buffer adds 0
		/// bytes. Otherwise each block goes straight to OnData.
		/// </summary>
		internal void HandleTransferManagerData(object Sender, byte[] Buffer)
		{
			if (FSBB3Compatible)
			{
				int OldSize = 0;
				if (FDataSpool != null)
					OldSize = FDataSpool.Length;
				else
					OldSize = 0;
				SBUtils.__Global.SetLength(ref FDataSpool, OldSize + ((Buffer != null) ? Buffer.Length : 0));
				SBBufferUtils.__Global.SBMove(Buffer, 0, FDataSpool, OldSize, (Buffer != null) ? Buffer.Length : 0);
			}
			else
			{
				if (FOnData != null)
					FOnData(this, Buffer);
			}
		}

		/// <summary>
		/// Appends the raw block to the handle's cache; conversion happens once, at finish.
		/// </summary>
		internal void HandleTransferManagerASCIIData(object Sender, byte[] Buffer)
		{
			AppendToCache(((TElSftpTransferManager)(Sender)).Handle, Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
		}

		/// <summary>
		/// Runs when the removal manager completes. In synchronous mode completion is marked up
		/// front, before the result is built.
		/// </summary>
		internal void HandleRemovalManagerFinish(object Sender)
		{
			if (FSynchronousMode == true)
				FSyncRequestComplete = FSyncRequest;

			TElStringList TempList = new TElStringList();
			TElStringList TempList2 = new TElStringList();

			String S;
			int O;
			int I;
			string ErrorText;
			try
			{
				// Сохраняем список ошибок, если они были
				TempList.AssignDeep(FRemovalManager.ErrorList);
				TempList2.Assign(FRemovalManager.ErrorFilenames);

				object TempObject = FRemovalManager;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				FRemovalManager = (TElSftpRemovalManager)(TempObject);
				// Errors are gathered only under oehTryAllItems, and every other case reports
				// through DoSuccess. Each line looks like "a.txt (error 2, no message)", and O
				// keeps the code of the last failure for FLastSyncError.
				if (((TempList.Count > 0) && (FOperationErrorHandling == TSBOperationErrorHandling.oehTryAllItems)))
				{
					S = "Failed to remove files:\r\n";
					O = 0;
					int StopVar6 = TempList.Count - 1;
					I = 0;
					if (I <= StopVar6)
					{
						StopVar6++;
						do
						{
							O = ((int)(TempList.get_Objects(I)));
							ErrorText = TempList[I];
							if (SBStrUtils.__Global.StringIsEmpty(ErrorText))
								ErrorText = "no message";
							S = S + TempList2[I] + " (error " + SBStrUtils.__Global.IntToStr(O) + ", " + ErrorText + ")";
							if (I != TempList.Count - 1)
							{
								S += "\r\n";
							}

							I++;
						} while (!(I == StopVar6));
					}

					FLastSyncError = O;
					FLastSyncComment = S;
					FSyncRequestComplete = FSyncRequest;
					// In synchronous mode the caller reads FLastSyncError and FLastSyncComment
					// instead of getting an event.
					if ((!(SynchronousMode) && (FOnError != null)))
						FOnError(this, O, S);
				}
				else
				{
					DoSuccess(FLastSyncComment);
				}
			}
			finally
			{
				object TempObject = TempList2;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				TempList2 = (TElStringList)(TempObject);
				TempObject = TempList;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				TempList = (TElStringList)(TempObject);
			}
		}

		/// <summary>
		/// Every value needed is read from the manager before it is removed from FTransfers and
		/// freed.
		/// </summary>
		internal void HandleTransferManagerFinish(object Sender)
		{
			TSBSftpTransferDirection Direction = 0;
			bool TextMode = false;
			byte[] Handle = null;
			byte[] ConvertedBytes = null;
			byte[] NewCache = null;
			int LError = 0;
			string LComment = null;
			try
			{
				FReceivedSize = ((TElSftpTransferManager)(Sender)).Received;
				Direction = ((TElSftpTransferManager)(Sender)).Direction;
				TextMode = ((TElSftpTransferManager)(Sender)).TextMode;
				Handle = ((TElSftpTransferManager)(Sender)).Handle;
				LError = ((TElSftpTransferManager)(Sender)).LastError;
				LComment = ((TElSftpTransferManager)(Sender)).LastComment;
				FTransfers.Remove(Sender);
				object TempObject = Sender;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				Sender = (object)(TempObject);
				// In SBB3-compatible mode the binary download is delivered as the whole spool in
				// one call. Uploads report success instead.
				if (FSBB3Compatible)
				{
					if (((Direction == TSBSftpTransferDirection.tdDownload) && (FOnData != null)))
					{
						if (!(TextMode))
						{
							FOnData(this, FDataSpool);
						}
						else
						{
							// A null buffer with size 0 converts only the accumulated cache, and
							// any trailing partial newline is kept as the new cache.
							ConvertNewLine(FNewLineConvention, FLocalNewLineConvention, GetCacheForTextHandle(Handle), null, 0, 0, ref ConvertedBytes, ref NewCache);
							SetCacheForTextHandle(Handle, NewCache);
							if (FOnData != null)
								FOnData(this, ConvertedBytes);
						}
					}
					else if (Direction == TSBSftpTransferDirection.tdUpload)
					{
						DoSuccess(FLastSyncComment);
					}

					if (FSynchronousMode == true)
						FSyncRequestComplete = FSyncRequest;
				}
				else
				{
					// Outside SBB3 mode binary data was already delivered block by block, so only
					// text downloads emit data here, and they also append the data to the decoded
					// cache.
					if ((TextMode && (Direction == TSBSftpTransferDirection.tdDownload)))
					{
						ConvertNewLine(FNewLineConvention, FLocalNewLineConvention, GetCacheForTextHandle(Handle), null, 0, 0, ref ConvertedBytes, ref NewCache);
						SetCacheForTextHandle(Handle, NewCache);
						AppendToDecodedCache(Handle, ConvertedBytes, 0, (ConvertedBytes != null) ? ConvertedBytes.Length : 0);
						if (FOnData != null)
							FOnData(this, ConvertedBytes);
					}

					// The sync error fields are overwritten only when the transfer recorded an
					// error.
					if (LError != 0)
					{
						FLastSyncError = LError;
						FLastSyncComment = LComment;
					}

					if (FSynchronousMode == true)
						FSyncRequestComplete = FSyncRequest;
					else if (FOnTransferCompleted != null)
						FOnTransferCompleted(this, ((int)(FReceivedSize)));
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref NewCache);
				SBUtils.__Global.ReleaseArray(ref ConvertedBytes);
				SBUtils.__Global.ReleaseString(ref LComment);
			}
		}

		/// <summary>
		/// Without a handler the transfer is never cancelled. The removal handler below leaves
		/// Cancel as it came.
		/// </summary>
		internal void HandleTransferManagerProgress(object Sender, long Total, long Current, ref bool Cancel)
		{
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref Cancel);
			else
				Cancel = false;
		}

		internal void HandleRemovalManagerProgress(object Sender, long Total, long Current, ref bool Cancel)
		{
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref Cancel);
		}

		/// <summary>
		/// The id recorded is FCurrentID as it stood before SendRead, so the manager can match the
		/// reply to this read.
		/// </summary>
		internal void HandleTransferManagerReadRequest(object Sender, byte[] Handle, long Offset, int Size, ref uint Id)
		{
			Id = FCurrentID;
			SendRead(Handle, Offset, 0, Size, 0);
		}

		internal void HandleTransferManagerWriteRequest(object Sender, byte[] Handle, byte[] Buffer, int StartIndex, long Offset, int Size, ref uint Id, bool Last)
		{
			byte[] ConvertedBytes = null;
			byte[] NewCache = null;
			try
			{
				// Conversion happens only for text handles whose local and remote newline
				// sequences differ. The data is then written at the handle's real offset, not at
				// the manager's Offset.
				if ((((TElSftpTransferManager)(Sender)).TextMode && !(SBBufferUtils.__Global.CompareContent(FNewLineConvention, FLocalNewLineConvention))))
				{
					ConvertNewLine(FLocalNewLineConvention, FNewLineConvention, GetCacheForTextHandle(Handle), Buffer, StartIndex, Size, ref ConvertedBytes, ref NewCache);
					SetCacheForTextHandle(Handle, NewCache);
					long RealOffs = GetRealOffsetForTextHandle(Handle);
					SendWrite(Handle, RealOffs, ConvertedBytes, 0, (ConvertedBytes != null) ? ConvertedBytes.Length : 0, ref Id);
					SetRealOffsetForTextHandle(Handle, RealOffs + ((ConvertedBytes != null) ? ConvertedBytes.Length : 0));
				}
				else
				{
					SendWrite(Handle, Offset, Buffer, StartIndex, Size, ref Id);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref ConvertedBytes);
				SBUtils.__Global.ReleaseArray(ref NewCache);
			}
		}

		internal void HandleRemovalManagerRemovalRequest(object Sender, string Name, ref uint Id)
		{
			SendRemoveFile(EncodeString(Name), ref Id);
		}

		/// <summary>
		/// Terminates and frees every manager and then empties the list, so no finish handler runs
		/// for them.
		/// </summary>
		internal void ClearTransfers()
		{
			int I = 0;
			int StopVar7 = FTransfers.Count - 1;
			I = 0;
			if (I <= StopVar7)
			{
				StopVar7++;
				do
				{
					((TElSftpTransferManager)(FTransfers[I])).Terminate();
					((TElSftpTransferManager)(FTransfers[I])).Free();
					I++;
				} while (!(I == StopVar7));
			}

			FTransfers.Clear();
		}

		/// <summary>
		/// Rewrites SrcNewLine as DestNewLine in Cache+Buffer. A trailing tail that could be the
		/// start of a separator is held back in NewCache for the next call.
		/// </summary>
		internal void ConvertNewLine(byte[] SrcNewLine, byte[] DestNewLine, byte[] Cache, byte[] Buffer, int StartIndex, int Size, ref byte[] Converted, ref byte[] NewCache)
		{
			byte[] Src = null;
			byte[] Dst = null;
			int SrcLength = 0;
			int DstLength = 0;
			byte[] Tmp = null;
			try
			{
				Src = SrcNewLine;
				Dst = DestNewLine;
				SrcLength = (Src != null) ? Src.Length : 0;
				DstLength = (Dst != null) ? Dst.Length : 0;
				if (SrcLength == 0)
				{
					Src = (byte[])(SBConstants.__Global.CRLFByteArray);
					SrcLength = 2;
				}

				if (DstLength == 0)
				{
					Dst = (byte[])(SBConstants.__Global.CRLFByteArray);
					DstLength = 2;
				}

				// The previous call's leftover bytes are prepended, so a separator split across
				// two blocks is still recognised.
				Tmp = SBBufferUtils.__Global.CloneArray(Cache);
				int OldCacheLen = Tmp != null ? Tmp.Length : 0;
				SBUtils.__Global.SetLength(ref Tmp, OldCacheLen + Size);
				SBBufferUtils.__Global.SBMove(Buffer, StartIndex, Tmp, OldCacheLen, Size);
				Size += OldCacheLen;
				// Worst-case output size is the larger of Size and Size*DstLength/SrcLength.
				// Converted is trimmed to Ptr at the end.
				SBUtils.__Global.SetLength(ref Converted, ((int)(SBUtils.__Global.Max((long)Size, (long)(Size * DstLength / SrcLength)))));
				int I = 0;
				int Ptr = 0;
				// The scan stops where a full separator no longer fits. Example with Src CRLF, Dst
				// LF and input "a\r\nb\r": the loop ends at I=4 with "a\nb".
				while (I < Size - SrcLength + 1)
				{
					// ѕроверим, не начинаетс¤ ли тут разделитель.
					if (SBBufferUtils.__Global.CompareMem(Tmp, I, Src, 0, SrcLength))
					{
						// Да, тут разделитель, заменим его
						SBBufferUtils.__Global.SBMove(Dst, 0, Converted, Ptr, DstLength);
						Ptr += DstLength;
						I += SrcLength;
					}
					else
					{
						// Нет, сим¤ оставл¤ем как есть
						Converted[Ptr] = (byte)(Tmp[I]);
						Ptr++;
						I++;
					}
				}

				int Rest = 0;
				Rest = Size - I;
				SBUtils.__Global.SetLength(ref NewCache, 0);
				// Tail handling: the first J whose remaining bytes form a prefix of Src starts
				// NewCache. In the example "\r" is kept, and earlier tail bytes are emitted as
				// they are.
				if (Rest > 0)
				{
					for (int J = 0; J < Rest; J++)
					{
						if (SBBufferUtils.__Global.CompareMem(Tmp, I + J, Src, 0, Rest - J))
						{
							SBUtils.__Global.SetLength(ref NewCache, Rest - J);
							SBBufferUtils.__Global.SBMove(Tmp, I + J, NewCache, 0, (NewCache != null) ? NewCache.Length : 0);
							break;
						}
						else
						{
							Converted[Ptr] = (byte)(Tmp[I + J]);
							Ptr++;
						}
					}
				}

				SBUtils.__Global.SetLength(ref Converted, Ptr);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Tmp);
			}
		}

		/// <summary>
		/// An empty name frees both converters, so EncodeString and DecodeString get null
		/// converters. Otherwise the pair is created once, converting between Value and "unicode".
		/// </summary>
		internal void SetRemoteCharset(string Value)
		{
			if ((Value == null ? 0 : Value.Length) == 0)
			{
				if (FRemoteEncodingToLocal != null)
				{
					object TempObject = FRemoteEncodingToLocal;
					SBUtils.__Global.FreeAndNil(ref TempObject);
					FRemoteEncodingToLocal = (TPlConverter)(TempObject);
					TempObject = FRemoteEncodingFromLocal;
					SBUtils.__Global.FreeAndNil(ref TempObject);
					FRemoteEncodingFromLocal = (TPlConverter)(TempObject);
				}

				FRemoteCharset = "";
				return;
			}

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

		/// <summary>
		/// Handlers are attached before OpenInternal so no reply is missed. In synchronous mode the
		/// connection is only marked active here.
		/// </summary>
		protected internal void HandleTunnelOpen(object Sender, TElSSHTunnelConnection TunnelConnection)
		{
			FTunnelConnection = (TElSSHTunnelConnection)(((TElSSHClientTunnelConnection)(TunnelConnection)));
			FTunnelConnection.OnData += HandleTunnelConnectionData;
			FTunnelConnection.OnExtendedData += HandleTunnelConnectionExtendedData;
			FTunnelConnection.OnError += HandleTunnelConnectionError;
			FTunnelConnection.OnClose += HandleTunnelConnectionClose;
			if (!(SynchronousMode))
				OpenInternal();
			else
			{
				FActive = true;
				if (FOnOpenConnection != null)
					FOnOpenConnection(this);
			}
		}

		protected internal void HandleTunnelClose(object Sender, TElSSHTunnelConnection TunnelConnection)
		{
			DoCloseConnection();
		}

		/// <summary>
		/// The error is reported before the close, so handlers see the cause first.
		/// </summary>
		protected internal void HandleTunnelError(object Sender, int Error, object Data)
		{
			DoError(120843, "Tunnel Error " + SBStrUtils.__Global.IntToStr(Error));
			DoCloseConnection();
		}

		/// <summary>
		/// FInBuffer grows only when the free space is too small. For example, with 100 bytes
		/// allocated, index 90 and 20 new bytes, it is resized to 110. It is parsed after every
		/// chunk.
		/// </summary>
		protected internal void HandleTunnelConnectionData(object Sender, byte[] Buffer)
		{
			int Len = Buffer != null ? Buffer.Length : 0;
			int BufLen = FInBuffer != null ? FInBuffer.Length : 0;
			if (BufLen - FInBufferIndex < Len)
				SBUtils.__Global.SetLength(ref FInBuffer, FInBufferIndex + Len);
			SBBufferUtils.__Global.SBMove(Buffer, 0, FInBuffer, FInBufferIndex, Len);
			FInBufferIndex += Len;
			AnalizeBuffer();
		}

		/// <summary>
		/// Extended data is not stored; it only triggers another parse of what is already buffered.
		/// </summary>
		protected internal void HandleTunnelConnectionExtendedData(object Sender, byte[] Buffer)
		{
			AnalizeBuffer();
		}

		/// <summary>
		/// A close from the tunnel is reported as error 120844 before the session closes.
		/// </summary>
		protected internal void HandleTunnelConnectionClose(object Sender, TSSHCloseType CloseType)
		{
			DoError(120844, "Connection closed by lower level protocol");
			DoCloseConnection();
		}

		protected internal void HandleTunnelConnectionError(object Sender, int Error)
		{
			DoError(120843, "Tunnel Error " + SBStrUtils.__Global.IntToStr(Error));
			DoCloseConnection();
		}

		protected internal void DoSend(byte[] Buffer, int StartIndex, int Size)
		{
			FTunnelConnection.SendData(Buffer, StartIndex, Size);
		}

		/// <summary>
		/// Sends two buffer ranges in a single call on the tunnel connection.
		/// </summary>
		protected internal void DoSend(byte[] Buffer1, int StartIndex1, int Size1, byte[] Buffer2, int StartIndex2, int Size2)
		{
			FTunnelConnection.SendData(Buffer1, StartIndex1, Size1, Buffer2, StartIndex2, Size2);
		}

		/// <summary>
		/// In synchronous mode the open event is suppressed and the sync result is reset to
		/// success.
		/// </summary>
		protected internal void DoOpenConnection()
		{
			FActive = true;
			if (FOnOpenConnection != null && !FSynchronousMode)
			{
				FOnOpenConnection(this);
			}

			if (SynchronousMode)
			{
				FLastSyncError = 0;
				FLastSyncComment = "";
				FSyncRequestComplete = FSyncRequest;
			}
		}

		/// <summary>
		/// The event fires in both modes. In synchronous mode the handle is also copied for the
		/// caller.
		/// </summary>
		protected internal void DoOpenFile(byte[] Handle)
		{
			if (FOnOpenFile != null)
				FOnOpenFile(this, Handle);
			if (SynchronousMode)
			{
				FLastSyncError = 0;
				FLastSyncComment = "";
				FSyncRequestComplete = FSyncRequest;
				FLastSyncHandle = SBStrUtils.__Global.SBCopy(Handle);
			}
		}

		protected internal void DoError(int ErrorCode, string Comment)
		{
			if (FOnError != null)
				FOnError(this, ErrorCode, Comment);
			// The sync result is not set for soRead, for soWrite, or for soRemoveFile while a
			// removal manager exists. Those complete through the manager finish handlers instead.
			if (((SynchronousMode && !(FSyncRequest == TElSftpOperation.soRead)) && !(FSyncRequest == TElSftpOperation.soWrite)) && ((FSyncRequest != TElSftpOperation.soRemoveFile) || (FRemovalManager == null)))
			{
				FLastSyncError = ErrorCode;
				FLastSyncComment = Comment;
				FSyncRequestComplete = FSyncRequest;
			}
		}
	}
}
