namespace Core {
	/// <summary>The WebDAV server host's sink (written from Core/WebDavHost.cs's calls): the connection id first; one-element
	/// arrays carry the values the handler gives back.</summary>
	public interface IWebDavEvents : IConnectionEvents {
		void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
		void FireQueryQuota(long ConnectionId, string Username, long[] Available, long[] Used);
		void FireBeforeRequest(long ConnectionId, string HTTPMethod, string URL, bool[] Accept);
		void FireBeforeCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] Action);
		void FireCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] OperationStatus);
		void FireAfterCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] OperationStatus);
		void FireBeforeLockObject(long ConnectionID, string Path, int[] Action);
		void FireLockObject(long ConnectionID, string Path, string Owner, bool Exclusive, int Depth, long Timeout, string[] Token);
		void FireAfterLockObject(long ConnectionID, string Path, int[] OperationStatus);
		void FireBeforeRefreshLock(long ConnectionID, string Path, int[] Action);
		void FireRefreshLock(long ConnectionID, string Path, string Token, long Timeout, bool[] LockFound);
		void FireAfterRefreshLock(long ConnectionID, string Path, int[] OperationStatus);
		void FireBeforeUnlockObject(long ConnectionID, string Path, int[] Action);
		void FireUnlockObject(long ConnectionID, string Path, string Token, bool[] LockFound);
		void FireAfterUnlockObject(long ConnectionID, string Path, int[] OperationStatus);
		void FireBeforeCreateCollection(long ConnectionID, string Path, int[] Action);
		void FireCreateCollection(long ConnectionID, string Path, int[] OperationStatus);
		void FireAfterCreateCollection(long ConnectionID, string Path, int[] OperationStatus);
		void FireBeforeCreateCalendar(long ConnectionID, string Path, int[] Action);
		void FireCreateCalendar(long ConnectionID, string Path, int[] OperationStatus);
		void FireAfterCreateCalendar(long ConnectionID, string Path, int[] OperationStatus);
		void FireBeforeUploadObject(long ConnectionID, string Path, int[] Action);
		void FireUploadObject(long ConnectionId, string Path, long RestartAt, bool Append, int[] OperationStatus);
		void FireWriteObject(long ConnectionId, int[] OperationStatus);
		void FireUploadObjectCompleted(long ConnectionId, string Path, int[] OperationStatus);
		void FireBeforeDownloadObject(long ConnectionID, string Path, int[] Action);
		void FireDownloadObject(long ConnectionId, string Path, long RestartAt, int[] OperationStatus);
		void FireReadObject(long ConnectionId, int Size, int[] OperationStatus);
		void FireDownloadObjectCompleted(long ConnectionId, string Path, int[] OperationStatus);
		void FireBeforeRemoveObject(long ConnectionID, string Path, int[] Action);
		void FireRemoveObject(long ConnectionID, string Path, int[] OperationStatus);
		void FireAfterRemoveObject(long ConnectionID, string Path, int[] OperationStatus);
		void FireBeforeRenameObject(long ConnectionID, string OldPath, string NewPath, int[] Action);
		void FireRenameObject(long ConnectionID, string OldPath, string NewPath, bool Overwrite, int[] OperationStatus);
		void FireAfterRenameObject(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
		void FireBeforeCopyObject(long ConnectionID, string OldPath, string NewPath, int[] Action);
		void FireCopyObject(long ConnectionID, string OldPath, string NewPath, bool Overwrite, int Depth, int[] OperationStatus);
		void FireAfterCopyObject(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
		void FireBeforeSetAttributes(long ConnectionID, string Path, int[] Action);
		void FireSetAttribute(long ConnectionId, string Path, string NS, string Name, string Value, int[] OperationStatus);
		void FireClearAttribute(long ConnectionId, string Path, string NS, string Name, int[] OperationStatus);
		void FireAfterSetAttributes(long ConnectionID, string Path, int[] OperationStatus);
		void FireBeforeBrowse(long ConnectionID, string Path, int[] Action);
		void FireListSubObjects(long ConnectionId, string Path, bool Recursive, string[] Objects, int[] OperationStatus);
		void FireListAttributes(long ConnectionId, string Path, string[] Attributes);
		void FireReadAttribute(long ConnectionId, string Path, string NS, string Name, string[] Value, int[] OperationStatus);
		void FireAfterBrowse(long ConnectionID, string Path, int[] OperationStatus);
		void FireHeadersPrepared(long ConnectionId);
	}
}
