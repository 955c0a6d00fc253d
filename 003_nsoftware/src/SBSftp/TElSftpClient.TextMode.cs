/*
 * Exposes the client's public events as add/remove accessors over private multicast delegate
 * fields, and keeps per-handle text-mode state in the FTextHandles list. AddTextHandle registers a
 * copy of a handle with an empty raw cache. AppendToCache and AppendToDecodedCache grow that
 * entry's raw or decoded buffer, GetDecodedData returns a copy of the decoded bytes, and
 * RemoveTextHandle drops the entry. Every lookup compares handle bytes by content and acts on the
 * first match only, so an unregistered handle is silently ignored. The remaining helpers pick the
 * newline bytes for older protocol versions and shut the session down when the server's version is
 * unsupported.
 */
using System;

using SBSftpCommon;

namespace SBSftp
{
	
	
	public partial class TElSftpClient : SBBaseClasses.TSBControlBase
	{
		
		/// <summary>
		/// Each event accessor merges or removes handlers with Delegate.Combine and
		/// Delegate.Remove. Removing a handler that was never added leaves the field unchanged, and
		/// removing the last handler sets the field back to null.
		/// </summary>
		public event SBTypes.TNotifyEvent OnCloseConnection
		{
			add { FOnCloseConnection = ((SBTypes.TNotifyEvent) System.Delegate.Combine(FOnCloseConnection, value)); }
			remove { FOnCloseConnection = ((SBTypes.TNotifyEvent) System.Delegate.Remove(FOnCloseConnection, value)); }
		}
		
		public event SBSftpCommon.TSBSftpFileOpenEvent OnOpenFile
		{
			add { FOnOpenFile = ((SBSftpCommon.TSBSftpFileOpenEvent) System.Delegate.Combine(FOnOpenFile, value)); }
			remove { FOnOpenFile = ((SBSftpCommon.TSBSftpFileOpenEvent) System.Delegate.Remove(FOnOpenFile, value)); }
		}
		
		public event SBSftpCommon.TSBSftpErrorEvent OnError
		{
			add { FOnError = ((SBSftpCommon.TSBSftpErrorEvent) System.Delegate.Combine(FOnError, value)); }
			remove { FOnError = ((SBSftpCommon.TSBSftpErrorEvent) System.Delegate.Remove(FOnError, value)); }
		}
		
		public event SBSftpCommon.TSBSftpSuccessEvent OnSuccess
		{
			add { FOnSuccess = ((SBSftpCommon.TSBSftpSuccessEvent) System.Delegate.Combine(FOnSuccess, value)); }
			remove { FOnSuccess = ((SBSftpCommon.TSBSftpSuccessEvent) System.Delegate.Remove(FOnSuccess, value)); }
		}
		
		public event SBSftpCommon.TSBSftpDirectoryListingEvent OnDirectoryListing
		{
			add { FOnDirectoryListing = ((SBSftpCommon.TSBSftpDirectoryListingEvent) System.Delegate.Combine(FOnDirectoryListing, value)); }
			remove { FOnDirectoryListing = ((SBSftpCommon.TSBSftpDirectoryListingEvent) System.Delegate.Remove(FOnDirectoryListing, value)); }
		}
		
		public event SBSftpCommon.TSBSftpFileAttributesEvent OnFileAttributes
		{
			add { FOnFileAttributes = ((SBSftpCommon.TSBSftpFileAttributesEvent) System.Delegate.Combine(FOnFileAttributes, value)); }
			remove { FOnFileAttributes = ((SBSftpCommon.TSBSftpFileAttributesEvent) System.Delegate.Remove(FOnFileAttributes, value)); }
		}
		
		public event SBSftpCommon.TSBSftpDataEvent OnData
		{
			add { FOnData = ((SBSftpCommon.TSBSftpDataEvent) System.Delegate.Combine(FOnData, value)); }
			remove { FOnData = ((SBSftpCommon.TSBSftpDataEvent) System.Delegate.Remove(FOnData, value)); }
		}
		
		public event SBSftpCommon.TSBSftpAbsolutePathEvent OnAbsolutePath
		{
			add { FOnAbsolutePath = ((SBSftpCommon.TSBSftpAbsolutePathEvent) System.Delegate.Combine(FOnAbsolutePath, value)); }
			remove { FOnAbsolutePath = ((SBSftpCommon.TSBSftpAbsolutePathEvent) System.Delegate.Remove(FOnAbsolutePath, value)); }
		}
		
		public event SBSftpCommon.TSBSftpBlockTransferPreparedEvent OnBlockTransferPrepared
		{
			add { FOnBlockTransferPrepared = ((SBSftpCommon.TSBSftpBlockTransferPreparedEvent) System.Delegate.Combine(FOnBlockTransferPrepared, value)); }
			remove { FOnBlockTransferPrepared = ((SBSftpCommon.TSBSftpBlockTransferPreparedEvent) System.Delegate.Remove(FOnBlockTransferPrepared, value)); }
		}
		
		public event SBSftpCommon.TSBSftpDataEvent OnExtendedReply
		{
			add { FOnExtendedReply = ((SBSftpCommon.TSBSftpDataEvent) System.Delegate.Combine(FOnExtendedReply, value)); }
			remove { FOnExtendedReply = ((SBSftpCommon.TSBSftpDataEvent) System.Delegate.Remove(FOnExtendedReply, value)); }
		}
		
		public event SBSftpCommon.TSBSftpVersionSelectEvent OnVersionSelect
		{
			add { FOnVersionSelect = ((SBSftpCommon.TSBSftpVersionSelectEvent) System.Delegate.Combine(FOnVersionSelect, value)); }
			remove { FOnVersionSelect = ((SBSftpCommon.TSBSftpVersionSelectEvent) System.Delegate.Remove(FOnVersionSelect, value)); }
		}
		
		public event SBSftpCommon.TSBSftpFileHashEvent OnFileHash
		{
			add { FOnFileHash = ((SBSftpCommon.TSBSftpFileHashEvent) System.Delegate.Combine(FOnFileHash, value)); }
			remove { FOnFileHash = ((SBSftpCommon.TSBSftpFileHashEvent) System.Delegate.Remove(FOnFileHash, value)); }
		}
		
		public event SBSftpCommon.TSBSftpAvailableSpaceEvent OnAvailableSpace
		{
			add { FOnAvailableSpace = ((SBSftpCommon.TSBSftpAvailableSpaceEvent) System.Delegate.Combine(FOnAvailableSpace, value)); }
			remove { FOnAvailableSpace = ((SBSftpCommon.TSBSftpAvailableSpaceEvent) System.Delegate.Remove(FOnAvailableSpace, value)); }
		}
		
		public event SBSftpCommon.TSBSftpNameEvent OnName
		{
			add { FOnName = ((SBSftpCommon.TSBSftpNameEvent) System.Delegate.Combine(FOnName, value)); }
			remove { FOnName = ((SBSftpCommon.TSBSftpNameEvent) System.Delegate.Remove(FOnName, value)); }
		}
		
		public event SBSftpCommon.TSBSftpTransferCompletedEvent OnTransferCompleted
		{
			add { FOnTransferCompleted = ((SBSftpCommon.TSBSftpTransferCompletedEvent) System.Delegate.Combine(FOnTransferCompleted, value)); }
			remove { FOnTransferCompleted = ((SBSftpCommon.TSBSftpTransferCompletedEvent) System.Delegate.Remove(FOnTransferCompleted, value)); }
		}
		
		public event SBTypes.TSBProgressEvent OnProgress
		{
			add { FOnProgress = ((SBTypes.TSBProgressEvent) System.Delegate.Combine(FOnProgress, value)); }
			remove { FOnProgress = ((SBTypes.TSBProgressEvent) System.Delegate.Remove(FOnProgress, value)); }
		}
		
		public event SBSftpCommon.TSBSftpStatvfsEvent OnStatVFS
		{
			add { FOnStatVFS = ((SBSftpCommon.TSBSftpStatvfsEvent) System.Delegate.Combine(FOnStatVFS, value)); }
			remove { FOnStatVFS = ((SBSftpCommon.TSBSftpStatvfsEvent) System.Delegate.Remove(FOnStatVFS, value)); }
		}
		
		/// <summary>
		/// Appends Size bytes from Buffer, starting at StartIndex, to the raw cache of the entry
		/// whose handle matches by content. For example, with a 4-byte cache and Size 3, the cache
		/// grows to 7 bytes and the new bytes land at offsets 4 to 6.
		/// </summary>
		internal void AppendToCache(byte[] Handle, byte[] Buffer, int StartIndex, int Size)
		{
			int h;
			int i;
			SBSftpCommon.TSBSftpTextHandleInfo Info;
			h = FTextHandles.Count - 1;
			i = 0;
			// An empty list skips the loop. Otherwise h is raised to Count so that the do-while
			// visits indices 0 through Count-1.
			if (i <= h)
			{
				h++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(Handle, ((SBSftpCommon.TSBSftpTextHandleInfo) FTextHandles[i]).Handle))
					{
						Info = ((SBSftpCommon.TSBSftpTextHandleInfo) FTextHandles[i]);
						// The loop counter i is reused here as the write offset. This is only
						// sound because the break right after ends the loop before i is compared
						// again. A null cache counts as length 0.
						i = ((Info.Cache != null) ? ((System.Array) Info.Cache).Length : 0);
						SBUtils.__Global.SetLength(ref Info.Cache, i + Size);
						SBBufferUtils.__Global.SBMove(Buffer, StartIndex, Info.Cache, i, Size);
						break;
					}
					i++;
				} while (!(i == h));
			}
		}
		
		/// <summary>
		/// Mirrors AppendToCache but grows DecodedCache instead. AddTextHandle never initialises
		/// DecodedCache, so the first append starts from the null, zero-length case.
		/// </summary>
		internal void AppendToDecodedCache(byte[] Handle, byte[] Buffer, int StartIndex, int Size)
		{
			int h;
			int i;
			SBSftpCommon.TSBSftpTextHandleInfo Info;
			h = FTextHandles.Count - 1;
			i = 0;
			if (i <= h)
			{
				h++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(Handle, ((SBSftpCommon.TSBSftpTextHandleInfo) FTextHandles[i]).Handle))
					{
						Info = ((SBSftpCommon.TSBSftpTextHandleInfo) FTextHandles[i]);
						i = ((Info.DecodedCache != null) ? ((System.Array) Info.DecodedCache).Length : 0);
						SBUtils.__Global.SetLength(ref Info.DecodedCache, i + Size);
						SBBufferUtils.__Global.SBMove(Buffer, StartIndex, Info.DecodedCache, i, Size);
						break;
					}
					i++;
				} while (!(i == h));
			}
		}
		
		/// <summary>
		/// For protocol version 3 or below, the newline sequence becomes the single LF byte (10).
		/// Higher versions leave FNewLineConvention as it was.
		/// </summary>
		internal void SetLineFeedConvention()
		{
			if (FSFTPVersion <= 3)
			{
				FNewLineConvention = SBBufferUtils.__Global.GetByteArrayFromByte(10);
			}
		}
		
		/// <summary>
		/// The error is reported first, then the close-connection notification is raised, and only
		/// then is the tunnel closed. Handlers therefore run while the tunnel is still open.
		/// </summary>
		internal void HandleUnsupportedVersion()
		{
			TElSftpClient Self = this;
			Self.DoError(120841, "Unsupported Protocol Version");
			Self.DoCloseConnection();
			FTunnelConnection.Close(false);
		}
		
		/// <summary>
		/// The handle is cloned so that later changes to the caller's array cannot break content
		/// comparisons. Adding the same handle twice creates two entries, and every lookup then
		/// reaches only the first.
		/// </summary>
		internal void AddTextHandle(byte[] Handle)
		{
			SBSftpCommon.TSBSftpTextHandleInfo Info;
			Info = new SBSftpCommon.TSBSftpTextHandleInfo();
			// Besides the handle copy, the entry starts with an empty raw cache and RealOffset 0,
			// while DecodedCache stays unset.
			Info.Handle = SBBufferUtils.__Global.CloneArray(Handle);
			Info.Cache = SBUtils.__Global.EmptyArray();
			Info.RealOffset = 0;
			FTextHandles.Add(Info);
		}
		
		/// <summary>
		/// Returns a copy of the decoded cache for the first matching handle, so callers cannot
		/// alter the stored bytes. If no entry matches, it returns an empty array.
		/// </summary>
		internal byte[] GetDecodedData(byte[] Handle)
		{
			byte[] Result = SBUtils.__Global.EmptyArray();
			int h;
			int i;
			h = FTextHandles.Count - 1;
			i = 0;
			if (i <= h)
			{
				h++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(Handle, ((SBSftpCommon.TSBSftpTextHandleInfo) FTextHandles[i]).Handle))
					{
						Result = SBBufferUtils.__Global.CloneArray(((SBSftpCommon.TSBSftpTextHandleInfo) FTextHandles[i]).DecodedCache);
						break;
					}
					i++;
				} while (!(i == h));
			}
			return Result;
		}
		
		/// <summary>
		/// Searches first and removes afterwards, so the list is not changed while it is being
		/// scanned. An Index of -1 means no match, and then nothing happens.
		/// </summary>
		internal void RemoveTextHandle(byte[] Handle)
		{
			int h;
			int i;
			int Index;
			SBSftpCommon.TSBSftpTextHandleInfo Info = default(SBSftpCommon.TSBSftpTextHandleInfo);
			Index = -1;
			h = FTextHandles.Count - 1;
			i = 0;
			if (i <= h)
			{
				h++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(Handle, ((SBSftpCommon.TSBSftpTextHandleInfo) FTextHandles[i]).Handle))
					{
						Index = i;
						Info = ((SBSftpCommon.TSBSftpTextHandleInfo) FTextHandles[i]);
						break;
					}
					i++;
				} while (!(i == h));
			}
			if (Index >= 0)
			{
				// The entry is freed and then taken out of the list at the same index, and only
				// the first matching entry is affected.
				object InfoObject = (object) Info; SBUtils.__Global.FreeAndNil(ref InfoObject); Info = (SBSftpCommon.TSBSftpTextHandleInfo) InfoObject;
				FTextHandles.RemoveAt(Index);
			}
		}
	}
}
