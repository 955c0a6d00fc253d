/*
 * Wraps a native FTPS server object and relays its connection, command, file-system and transfer
 * events to a host that implements ISftpServerEvents. Each by-reference output is passed through a
 * one-element array so the host can change it. The host answers file requests by calling back into
 * the component during an event: SetConnBuffer and SetClientFileEntry stage per-connection data
 * that the handlers read and then discard. Configuration is kept in component-side stores (users,
 * certificates, network and lower-level settings) that Start copies into the native server. User
 * edits made while it runs are pushed across through SyncUsers.
 */
namespace App.Items
{
	[Component("FTPServer", 1029, "")]
	public class FtpServerComponent : ComponentBase
	{
		
		/// <summary>
		/// Receives every relayed event. It is set only when the owner passed to the constructor
		/// implements ISftpServerEvents; while it is null, every handler leaves the native server's
		/// own values unchanged.
		/// </summary>
		protected internal ISftpServerEvents EventSink;
		
		/// <summary>
		/// The native server. CreateServer replaces it and wires all handlers, and every Get/Set
		/// pair below reads or writes it directly, so those accessors assume CreateServer has
		/// already run.
		/// </summary>
		protected internal SBSimpleFTPSServer.TElSimpleFTPSServer FServer;
		
		/// <summary>
		/// Session pool created once in the constructor and handed to each server instance that
		/// CreateServer builds.
		/// </summary>
		protected internal SBSessionPool.TElSessionPool FSessionPool;
		
		/// <summary>
		/// Certificate store owned by the component. SetCertificateStore copies into it, and Start
		/// copies it again into FNativeServerCertificates.
		/// </summary>
		protected internal CertStore ServerCertStore;
		
		/// <summary>
		/// What GetCertificateStore returns: either ServerCertStore itself or null after
		/// SetCertificateStore(null). It never holds the caller's object.
		/// </summary>
		protected internal CertStore CertStoreReference;
		
		/// <summary>
		/// Native copy of ServerCertStore, built anew by each Start and released when Start fails
		/// or Stop succeeds.
		/// </summary>
		protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeServerCertificates;
		
		/// <summary>
		/// User list owned by the component. Its UserChanged event is wired to SyncUsers in the
		/// constructor, and Start copies every item into the native user list.
		/// </summary>
		protected internal UserList UserList;
		
		/// <summary>
		/// Same pattern as CertStoreReference: it is either UserList or null.
		/// </summary>
		protected internal UserList UserListReference;
		
		/// <summary>
		/// Per-connection byte buffers keyed by session id with an empty name. The read and write
		/// handlers use them to exchange file data with the host, and GetConnBuffer and
		/// SetConnBuffer expose them.
		/// </summary>
		protected internal BufferStorage ConnectionBuffers;
		
		/// <summary>
		/// Per-connection file entries staged by SetClientFileEntry while the host handles a
		/// listing or attribute request. The handler then consumes and removes them.
		/// </summary>
		protected internal ClientFileEntryStore ClientFileEntries;
		/// <summary>
		/// Connection details captured by PinClient. Each new pin and each CreateServer releases
		/// it.
		/// </summary>
		protected internal PinnedClientInfo PinnedClient;
		/// <summary>
		/// Encoded certificates of the most recently pinned client, rebuilt by each PinClient call.
		/// </summary>
		protected internal CertStore ClientCertList;
		/// <summary>
		/// Bit set limited to the six bits 1 through 32 by SetSecurityOptions. CreateServer sets
		/// 63, which is all six bits, and each new session copies it.
		/// </summary>
		protected internal int SecurityOptions;
		protected internal NetworkSettings NetworkSettings;
		
		protected internal LowerLevelSettings LowerLevelSettings;
		
		protected internal FileEntry FileEntry;
		
		/// <summary>
		/// Only its SigningMode is read here: in Start, a value of 2 hooks the remote sign and
		/// decrypt callbacks.
		/// </summary>
		protected internal CrlProcessor RemoteSigningOptions;
		/// <summary>
		/// Copied to the native socket settings at Start, so a change takes effect on the next
		/// start.
		/// </summary>
		protected internal bool DualStack;
		/// <summary>
		/// Read at Start: 0 turns client authentication off, 1 requests a certificate, and any
		/// other value requires one.
		/// </summary>
		protected internal int ClientAuthMode;
		/// <summary>
		/// 1 selects the data channel and anything else the control channel. PinClient reads it,
		/// and certificate validation switches it temporarily.
		/// </summary>
		protected internal int ActiveChannelMode;
		/// <summary>
		/// Builds a fresh native server and resets the component state. All the stores and settings
		/// objects must already exist, because they are cleared or reset here; the constructor
		/// therefore calls this last. An existing server is released first, but the session pool is
		/// kept and reattached.
		/// </summary>
		internal void CreateServer()
		{
			object obj;
			if ((object)FServer != null)
			{
				obj = FServer;
				ApiHelper.ReleaseObject(ref obj);
				FServer = (SBSimpleFTPSServer.TElSimpleFTPSServer)obj;
			}
			FServer = new SBSimpleFTPSServer.TElSimpleFTPSServer();
			// The handlers are attached to the new instance only; the released server keeps none
			// of them.
			FServer.SessionPool = FSessionPool;
			FServer.OnBeforeNewConnection += HandleBeforeNewConnection;
			FServer.OnNewConnection += tsbSimpleFTPSServerNewConnectionEventCallback;
			FServer.OnAuthAttempt += HandleAuthAttempt;
			FServer.OnCommandReceived += HandleCommandReceived;
			FServer.OnCommandProcessed += HandleCommandProcessed;
			FServer.OnBeforeSendReply += HandleBeforeSendReply;
			FServer.OnCloseConnection += tsbSimpleFTPSServerCloseConnectionEventCallback;
			FServer.OnSessionException += HandleSessionException;
			FServer.OnBeforeMakeDirectory += HandleBeforeMakeDirectory;
			FServer.OnBeforeRemoveDirectory += HandleBeforeRemoveDirectory;
			FServer.OnBeforeChangeDirectory += HandleBeforeChangeDirectory;
			FServer.OnBeforeFileList += HandleBeforeFileList;
			FServer.OnBeforeRequestFileInfo += HandleBeforeRequestFileInfo;
			FServer.OnBeforeFileRetrieve += HandleBeforeFileRetrieve;
			FServer.OnBeforeFileStore += HandleBeforeFileStore;
			FServer.OnBeforeRemoveFile += HandleBeforeRemoveFile;
			FServer.OnBeforeFileRename += HandleBeforeFileRename;
			FServer.OnMakeDirectory += HandleMakeDirectory;
			FServer.OnRemoveDirectory += HandleRemoveDirectory;
			FServer.OnChangeDirectory += HandleChangeDirectory;
			FServer.OnFileList += HandleFileList;
			FServer.OnFileListItem += tsbFTPSServerFileListItemEventCallback;
			FServer.OnFileListClose += HandleFileListClose;
			FServer.OnRequestFileInfo += tsbFTPSServerRequestFileInfoEventCallback;
			FServer.OnFileRetrieve += HandleFileRetrieve;
			FServer.OnFileStore += HandleFileStore;
			FServer.OnReadFile += HandleReadFile;
			FServer.OnWriteFile += HandleWriteFile;
			FServer.OnTransferProgress += HandleTransferProgress;
			FServer.OnTransferCompleted += HandleTransferCompleted;
			FServer.OnRemoveFile += HandleRemoveFile;
			FServer.OnFileRename += HandleFileRename;
			FServer.OnMakeDirectoryResult += HandleMakeDirectoryResult;
			FServer.OnRemoveDirectoryResult += HandleRemoveDirectoryResult;
			FServer.OnChangeDirectoryResult += HandleChangeDirectoryResult;
			FServer.OnRequestFileInfoResult += tsbFTPSServerRequestFileInfoResultEventCallback;
			FServer.OnFileRetrieveResult += HandleFileRetrieveResult;
			FServer.OnFileStoreResult += HandleFileStoreResult;
			FServer.OnTransferCompletedResult += HandleTransferCompletedResult;
			FServer.OnRemoveFileResult += HandleRemoveFileResult;
			FServer.OnFileRenameResult += HandleFileRenameResult;
			FServer.OnCertificateValidate += tsbFTPSServerCertificateValidateEventCallback;
			FServer.OnListeningStarted += HandleListeningStarted;
			FServer.OnListeningStopped += HandleListeningStopped;
			// Clearing the stores here means a re-initialisation discards users, certificates and
			// settings entered earlier, not just the native server.
			ServerCertStore.Clear();
			UserList.Clear();
			ClientCertList.Clear();
			ConnectionBuffers.Reset();
			ClientFileEntries.Reset();
			RemoteSigningOptions.Reset();
			NetworkSettings.Reset();
			LowerLevelSettings.Reset();
			if ((object)PinnedClient != null)
			{
				obj = PinnedClient;
				ApiHelper.ReleaseObject(ref obj);
				PinnedClient = (PinnedClientInfo)obj;
			}
			DualStack = false;
			ClientAuthMode = 0;
			ActiveChannelMode = 0;
			// 63 = 1|2|4|8|16|32, the largest value SetSecurityOptions would keep.
			SecurityOptions = 63;
		}
		/// <summary>
		/// Mirrors a change in UserList into the running native server. It does nothing while the
		/// server is stopped, because Start copies the whole list anyway. Operation 0 rebuilds the
		/// list, 1 inserts the item at index or appends it when index is past the end, 2 deletes by
		/// name, and 3 looks the user up by name and replaces the native entry at that index.
		/// </summary>
		protected internal void SyncUsers(object sender, int index, string userName, int operation)
		{
			if (((object)FServer != null) ? FServer.Active : false)
			{
				int userIndex;
				switch (operation)
				{
					case 0:
						FServer.Users.Clear();
						for (int i = 0; i < UserList.Count; i++)
						{
							FServer.Users.AddUniversalUser(UserList.GetItem(i).NativeUser);
						}
						break;
					case 1:
						// For example, with 3 native users, index 3 appends and index 1 inserts
						// before the current second user.
						if (index < FServer.Users.Count)
						{
							FServer.Users.InsertUniversalUser(index, UserList.GetItem(index).NativeUser);
						}
						else
						{
							FServer.Users.AddUniversalUser(UserList.GetItem(index).NativeUser);
						}
						break;
					case 2:
						FServer.Users.DeleteUser(userName);
						break;
					case 3:
						userIndex = UserList.IndexOfUser(userName);
						FServer.Users.UpdateUniversalUser(userIndex, UserList.GetItem(userIndex).NativeUser);
						break;
				}
			}
		}
		/// <summary>
		/// Fills a native listing record from a host FileEntry. EntryType 1 or 6 maps to a
		/// directory, 5 to the current directory and everything else to a plain file. A zero
		/// creation date is replaced by the current UTC time, so a creation date is always
		/// reported.
		/// </summary>
		protected internal void CopyFileInfo(FileEntry Entry, SBFTPSServer.TElFTPSServerFileInfo Info)
		{
			Info.Name = Entry.Name;
			Info.Size = Entry.Size;
			int entryType = Entry.EntryType;
			switch (entryType)
			{
				case 1:
				case 6:
					Info.FileType = SBFTPSServer.TSBFTPSServerFileType.fstDirectory;
					break;
				default:
					if (entryType != 5)
					{
						Info.FileType = SBFTPSServer.TSBFTPSServerFileType.fstFile;
						break;
					}
					Info.FileType = SBFTPSServer.TSBFTPSServerFileType.fstCurrentDirectory;
					break;
			}
			if (!ApiHelper.IsZeroDate(Entry.CreationDate))
			{
				Info.CreationDate = Entry.CreationDate;
			}
			else
			{
				Info.CreationDate = SBDateUtils.__Global.DateTimeUtcNow();
			}
			Info.ModificationDate = Entry.ModificationDate;
			// The modification date is always copied, but bit 8 is added to the included
			// attributes only when that date is non-zero. For example, 23 becomes 23|8 = 31.
			Info.IncludedAttributes = 23;
			if (!ApiHelper.IsZeroDate(Entry.ModificationDate))
			{
				Info.IncludedAttributes = Info.IncludedAttributes | 8;
			}
		}
		/// <summary>
		/// Lets the host veto an incoming connection. The box starts at the negation of refuse, so
		/// the native default passes through when the host leaves it untouched.
		/// </summary>
		protected internal void HandleBeforeNewConnection(object sender, string address, int port, ref bool refuse)
		{
			if (EventSink != null)
			{
				bool[] accept = ApiHelper.WrapBool(!refuse);
				EventSink.FireAccept(address, port, accept);
				refuse = !ApiHelper.UnwrapBool(accept);
			}
		}
		/// <summary>
		/// Pushes the component's security options into the new session before the host hears of
		/// it, so a later SetSecurityOptions applies only to sessions that open afterwards.
		/// </summary>
		protected internal void tsbSimpleFTPSServerNewConnectionEventCallback(object Sender, SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread Session)
		{
			Session.FTPSServer.SecurityOptions = SecurityOptions;
			if (EventSink != null)
			{
				EventSink.FireConnect(Session.SessionId, Session.Socket.RemoteIPAddress, Session.Socket.Port);
			}
		}
		/// <summary>
		/// The host can set accept and replace the details text. Both start from the native values,
		/// so doing nothing keeps the native decision.
		/// </summary>
		protected internal void HandleAuthAttempt(object sender, string userName, string password, ref bool accept, ref string details)
		{
			if (EventSink != null)
			{
				bool[] acceptBox = ApiHelper.WrapBool(accept);
				string[] detailsBox = ApiHelper.WrapString(details);
				EventSink.FireAuthAttempt(ResolveSessionId(sender), userName, password, acceptBox, detailsBox);
				accept = ApiHelper.UnwrapBool(acceptBox);
				details = ApiHelper.UnwrapString(detailsBox);
			}
		}
		/// <summary>
		/// Setting the boxed flag lets the host make the native server skip the command.
		/// </summary>
		protected internal void HandleCommandReceived(object sender, string command, string parameters, ref bool ignore)
		{
			if (EventSink != null)
			{
				bool[] ignoreBox = ApiHelper.WrapBool(ignore);
				EventSink.FireCommandReceived(ResolveSessionId(sender), command, parameters, ignoreBox);
				ignore = ApiHelper.UnwrapBool(ignoreBox);
			}
		}
		/// <summary>
		/// When the sender is not a session thread, the directory is reported as an empty string
		/// and the id as -1 by ResolveSessionId.
		/// </summary>
		protected internal void HandleCommandProcessed(object sender, string command, int replyCode)
		{
			if (EventSink != null)
			{
				string currentDirectory;
				if (sender is SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread)
				{
					currentDirectory = (sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrentDirectory;
				}
				else
				{
					currentDirectory = "";
				}
				EventSink.FireCommandProcessed(ResolveSessionId(sender), currentDirectory, command, replyCode);
			}
		}
		/// <summary>
		/// The host may rewrite both the numeric code and the text of the reply before it goes out.
		/// </summary>
		protected internal void HandleBeforeSendReply(object sender, ref int code, ref string reply, string command)
		{
			if (EventSink != null)
			{
				int[] codeBox = ApiHelper.WrapInt(code);
				string[] replyBox = ApiHelper.WrapString(reply);
				EventSink.FireBeforeSendReply(ResolveSessionId(sender), codeBox, replyBox, command);
				code = ApiHelper.UnwrapInt(codeBox);
				reply = ApiHelper.UnwrapString(replyBox);
			}
		}
		protected internal void tsbSimpleFTPSServerCloseConnectionEventCallback(object Sender, SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread Session)
		{
			if (EventSink != null)
			{
				EventSink.FireDisconnect(Session.SessionId);
			}
		}
		/// <summary>
		/// Errors from the native library keep their own code; any other exception is reported with
		/// one fixed code. The message always comes from the exception.
		/// </summary>
		protected internal void HandleSessionException(object sender, System.Exception error)
		{
			if (EventSink != null)
			{
				int errorCode;
				if (error is SBBaseClasses.ESecureBlackboxError)
				{
					errorCode = ((SBBaseClasses.ESecureBlackboxError) error).ErrorCode;
				}
				else
				{
					errorCode = 1048585;
				}
				EventSink.FireError(ResolveSessionId(sender), errorCode, true, false, error.Message);
			}
		}
		/// <summary>
		/// Each Before handler follows one pattern: the native action is encoded into the host's
		/// form, boxed, offered to the host, then decoded back. Leaving the box alone returns the
		/// original action.
		/// </summary>
		protected internal void HandleBeforeMakeDirectory(object sender, string path, ref int action)
		{
			if (EventSink != null)
			{
				int[] actionBox = ApiHelper.WrapInt(ErrorHandler2.EncodeBeforeResult(action));
				EventSink.FireBeforeCreateDirectory(ResolveSessionId(sender), path, actionBox);
				action = ErrorHandler2.DecodeBeforeResult(ApiHelper.UnwrapInt(actionBox));
			}
		}
		protected internal void HandleBeforeRemoveDirectory(object sender, string path, ref int action)
		{
			if (EventSink != null)
			{
				int[] actionBox = ApiHelper.WrapInt(ErrorHandler2.EncodeBeforeResult(action));
				EventSink.FireBeforeRemoveDirectory(ResolveSessionId(sender), path, actionBox);
				action = ErrorHandler2.DecodeBeforeResult(ApiHelper.UnwrapInt(actionBox));
			}
		}
		protected internal void HandleBeforeChangeDirectory(object sender, string path, ref int action)
		{
			if (EventSink != null)
			{
				int[] actionBox = ApiHelper.WrapInt(ErrorHandler2.EncodeBeforeResult(action));
				EventSink.FireBeforeChangeDirectory(ResolveSessionId(sender), path, actionBox);
				action = ErrorHandler2.DecodeBeforeResult(ApiHelper.UnwrapInt(actionBox));
			}
		}
		protected internal void HandleBeforeFileList(object sender, string path, ref int action)
		{
			if (EventSink != null)
			{
				int[] actionBox = ApiHelper.WrapInt(ErrorHandler2.EncodeBeforeResult(action));
				EventSink.FireBeforeFind(ResolveSessionId(sender), path, actionBox);
				action = ErrorHandler2.DecodeBeforeResult(ApiHelper.UnwrapInt(actionBox));
			}
		}
		protected internal void HandleBeforeRequestFileInfo(object sender, string path, ref int action)
		{
			if (EventSink != null)
			{
				int[] actionBox = ApiHelper.WrapInt(ErrorHandler2.EncodeBeforeResult(action));
				EventSink.FireBeforeRequestAttributes(ResolveSessionId(sender), path, actionBox);
				action = ErrorHandler2.DecodeBeforeResult(ApiHelper.UnwrapInt(actionBox));
			}
		}
		/// <summary>
		/// restartAt carries the resume offset the client asked for, unchanged, so the host can
		/// decide whether to allow a partial download.
		/// </summary>
		protected internal void HandleBeforeFileRetrieve(object sender, string path, long restartAt, ref int action)
		{
			if (EventSink != null)
			{
				int[] actionBox = ApiHelper.WrapInt(ErrorHandler2.EncodeBeforeResult(action));
				EventSink.FireBeforeDownloadFile(ResolveSessionId(sender), path, restartAt, actionBox);
				action = ErrorHandler2.DecodeBeforeResult(ApiHelper.UnwrapInt(actionBox));
			}
		}
		/// <summary>
		/// append tells the host whether the client asked to add to an existing file rather than
		/// replace it.
		/// </summary>
		protected internal void HandleBeforeFileStore(object sender, string path, long restartAt, bool append, ref int action)
		{
			if (EventSink != null)
			{
				int[] actionBox = ApiHelper.WrapInt(ErrorHandler2.EncodeBeforeResult(action));
				EventSink.FireBeforeUploadFile(ResolveSessionId(sender), path, restartAt, append, actionBox);
				action = ErrorHandler2.DecodeBeforeResult(ApiHelper.UnwrapInt(actionBox));
			}
		}
		protected internal void HandleBeforeRemoveFile(object sender, string path, ref int action)
		{
			if (EventSink != null)
			{
				int[] actionBox = ApiHelper.WrapInt(ErrorHandler2.EncodeBeforeResult(action));
				EventSink.FireBeforeRemoveFile(ResolveSessionId(sender), path, actionBox);
				action = ErrorHandler2.DecodeBeforeResult(ApiHelper.UnwrapInt(actionBox));
			}
		}
		protected internal void HandleBeforeFileRename(object sender, string oldPath, string newPath, ref int action)
		{
			if (EventSink != null)
			{
				int[] actionBox = ApiHelper.WrapInt(ErrorHandler2.EncodeBeforeResult(action));
				EventSink.FireBeforeRenameFile(ResolveSessionId(sender), oldPath, newPath, actionBox);
				action = ErrorHandler2.DecodeBeforeResult(ApiHelper.UnwrapInt(actionBox));
			}
		}
		/// <summary>
		/// The operation handlers box both the path and the result, so the host may redirect the
		/// path as well as report an error code; both are written back only when a sink exists.
		/// </summary>
		protected internal void HandleMakeDirectory(object sender, ref string path, ref int errorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				string[] pathBox = ApiHelper.WrapString(path);
				EventSink.FireCreateDirectory(ResolveSessionId(sender), pathBox, resultBox);
				errorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
				path = ApiHelper.UnwrapString(pathBox);
			}
		}
		protected internal void HandleRemoveDirectory(object sender, ref string path, ref int errorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				string[] pathBox = ApiHelper.WrapString(path);
				EventSink.FireRemoveDirectory(ResolveSessionId(sender), pathBox, resultBox);
				errorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
				path = ApiHelper.UnwrapString(pathBox);
			}
		}
		protected internal void HandleChangeDirectory(object sender, ref string path, ref int errorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				string[] pathBox = ApiHelper.WrapString(path);
				EventSink.FireChangeDirectory(ResolveSessionId(sender), pathBox, resultBox);
				errorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
				path = ApiHelper.UnwrapString(pathBox);
			}
		}
		/// <summary>
		/// Opens a listing. The items themselves arrive one at a time through the list item
		/// callback below, and the listing ends with HandleFileListClose.
		/// </summary>
		protected internal void HandleFileList(object sender, ref string path, ref int errorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				string[] pathBox = ApiHelper.WrapString(path);
				EventSink.FireFindInit(ResolveSessionId(sender), pathBox, resultBox);
				errorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
				path = ApiHelper.UnwrapString(pathBox);
			}
		}
		/// <summary>
		/// Asks the host for the next listing item. During FireFindNext the host is expected to
		/// call SetClientFileEntry; on success the staged entry is copied into FileInfo, and if
		/// none was staged a fixed error code is returned instead.
		/// </summary>
		protected internal void tsbFTPSServerFileListItemEventCallback(object Sender, SBFTPSServer.TElFTPSServerFileInfo FileInfo, ref int ErrorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(ErrorCode));
				try
				{
					EventSink.FireFindNext(ResolveSessionId(Sender), resultBox);
					ErrorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
					if (ErrorCode == 0)
					{
						FileEntry entry = ClientFileEntries.GetEntry(ResolveSessionId(Sender), "");
						if (entry != null)
						{
							CopyFileInfo(entry, FileInfo);
						}
						else
						{
							ErrorCode = 103511;
						}
					}
				}
				finally
				{
					ClientFileEntries.RemoveEntry(ResolveSessionId(Sender), "");
				}
			}
		}
		protected internal void HandleFileListClose(object sender, ref int errorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				EventSink.FireFindClose(ResolveSessionId(sender), resultBox);
				errorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
			}
		}
		/// <summary>
		/// Same staging pattern as a listing item: the host reports success and stages the entry
		/// with SetClientFileEntry, and the entry is always removed afterwards.
		/// </summary>
		protected internal void tsbFTPSServerRequestFileInfoEventCallback(object Sender, string Path, SBFTPSServer.TElFTPSServerFileInfo FileInfo, ref int ErrorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(ErrorCode));
				try
				{
					EventSink.FireRequestAttributes(ResolveSessionId(Sender), Path, resultBox);
					ErrorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
					if (ErrorCode == 0)
					{
						FileEntry entry = ClientFileEntries.GetEntry(ResolveSessionId(Sender), "");
						if (entry != null)
						{
							CopyFileInfo(entry, FileInfo);
						}
						else
						{
							ErrorCode = 103511;
						}
					}
				}
				finally
				{
					ClientFileEntries.RemoveEntry(ResolveSessionId(Sender), "");
				}
			}
		}
		protected internal void HandleFileRetrieve(object sender, string path, long restartAt, ref int errorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				EventSink.FireDownloadFile(ResolveSessionId(sender), path, restartAt, resultBox);
				errorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
			}
		}
		protected internal void HandleFileStore(object sender, string path, long restartAt, bool append, ref int errorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				EventSink.FireUploadFile(ResolveSessionId(sender), path, restartAt, append, resultBox);
				errorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
			}
		}
		/// <summary>
		/// Pulls up to count bytes from the host. During FireReadFile the host stores data with
		/// SetConnBuffer; a raw result of 7 means no bytes and no error. Otherwise the staged
		/// buffer is copied into buffer and the result decoded. For example, a 10-byte buffer with
		/// count 4 copies 4 bytes and the rest is dropped.
		/// </summary>
		protected internal void HandleReadFile(object sender, ref byte[] buffer, int count, out int read, ref int errorCode)
		{
			// Set before the sink check so the out parameter is 0 when there is no host.
			read = 0;
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				try
				{
					EventSink.FireReadFile(ResolveSessionId(sender), count, resultBox);
					int result = ApiHelper.UnwrapInt(resultBox);
					if (result == 7)
					{
						read = 0;
						errorCode = 0;
					}
					else
					{
						byte[] data = ConnectionBuffers.GetBuffer(ResolveSessionId(sender), "");
						int length;
						if ((object)data != null)
						{
							length = data.Length;
						}
						else
						{
							length = 0;
						}
						// The byte count is the length of the buffer the host supplied, capped at
						// count, and a null buffer gives 0.
						read = System.Math.Min(length, count);
						SBBufferUtils.__Global.SBMove(data, 0, buffer, 0, read);
						errorCode = ErrorHandler2.DecodeResult(result);
					}
				}
				finally
				{
					ConnectionBuffers.RemoveBuffer(ResolveSessionId(sender), "");
				}
			}
		}
		/// <summary>
		/// Stages the incoming bytes for the connection so the host can fetch them with
		/// GetConnBuffer during FireWriteFile. They are removed straight after, so they are only
		/// readable inside that event.
		/// </summary>
		protected internal void HandleWriteFile(object sender, byte[] buffer, ref int errorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				int length;
				if ((object)buffer != null)
				{
					length = buffer.Length;
				}
				else
				{
					length = 0;
				}
				ConnectionBuffers.StoreBuffer(ResolveSessionId(sender), "", buffer, 0, length);
				try
				{
					EventSink.FireWriteFile(ResolveSessionId(sender), resultBox);
				}
				finally
				{
					ConnectionBuffers.RemoveBuffer(ResolveSessionId(sender), "");
				}
				// Decoded after the finally block, so if the host throws the exception propagates
				// and errorCode is left as it was.
				errorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
			}
		}
		/// <summary>
		/// Reports progress twice: as a generic notification with a details string and as a typed
		/// event. CurrOpType 1 gives a download event and 2 an upload event; other types and
		/// senders that are not session threads report nothing.
		/// </summary>
		protected internal void HandleTransferProgress(object sender, long transferred, long total, ref bool cancel)
		{
			if ((EventSink != null) && (sender is SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread))
			{
				// For example, session 3 at 100 of 500 bytes of /a.txt gives
				// "ConnectionID=3;Path=/a.txt;Progress=100;Total=500".
				string details = "ConnectionID=" + ApiHelper.LongToStr(ResolveSessionId(sender)) + ";Path=" + (sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpFilename + ";Progress=" + ApiHelper.LongToStr(transferred) + ";Total=" + ApiHelper.LongToStr(total);
				switch ((sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpType)
				{
					case 1:
						EventSink.FireNotification("DownloadProgress", details);
						EventSink.FireDownloadProgress(ResolveSessionId(sender), (sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpFilename, transferred, total);
						break;
					case 2:
						EventSink.FireNotification("UploadProgress", details);
						EventSink.FireUploadProgress(ResolveSessionId(sender), (sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpFilename, transferred, total);
						break;
				}
			}
		}
		protected internal void HandleTransferCompleted(object sender, ref int errorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				EventSink.FireTransferCompleted(ResolveSessionId(sender), resultBox);
				errorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
			}
		}
		protected internal void HandleRemoveFile(object sender, string path, ref int errorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				EventSink.FireRemoveFile(ResolveSessionId(sender), path, resultBox);
				errorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
			}
		}
		protected internal void HandleFileRename(object sender, string oldPath, string newPath, ref int errorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				EventSink.FireRenameFile(ResolveSessionId(sender), oldPath, newPath, resultBox);
				errorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
			}
		}
		protected internal void HandleMakeDirectoryResult(object sender, string path, ref int errorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				EventSink.FireAfterCreateDirectory(ResolveSessionId(sender), path, resultBox);
				errorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
			}
		}
		protected internal void HandleRemoveDirectoryResult(object sender, string path, ref int errorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				EventSink.FireAfterRemoveDirectory(ResolveSessionId(sender), path, resultBox);
				errorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
			}
		}
		protected internal void HandleChangeDirectoryResult(object sender, string path, ref int errorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				EventSink.FireAfterChangeDirectory(ResolveSessionId(sender), path, resultBox);
				errorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
			}
		}
		protected internal void tsbFTPSServerRequestFileInfoResultEventCallback(object Sender, string Path, SBFTPSServer.TElFTPSServerFileInfo FileInfo, ref int ErrorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(ErrorCode));
				EventSink.FireAfterRequestAttributes(ResolveSessionId(Sender), Path, resultBox);
				ErrorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
			}
		}
		/// <summary>
		/// Only announces the start of the download; errorCode is neither offered to the host nor
		/// changed.
		/// </summary>
		protected internal void HandleFileRetrieveResult(object sender, string path, ref int errorCode)
		{
			if (EventSink != null)
			{
				string details = "ConnectionID=" + ApiHelper.LongToStr(ResolveSessionId(sender)) + ";Path=" + path;
				EventSink.FireNotification("DownloadBegin", details);
				EventSink.FireDownloadBegin(ResolveSessionId(sender), path);
			}
		}
		/// <summary>
		/// Upload counterpart of HandleFileRetrieveResult, with the same untouched errorCode.
		/// </summary>
		protected internal void HandleFileStoreResult(object sender, string path, ref int errorCode)
		{
			if (EventSink != null)
			{
				string details = "ConnectionID=" + ApiHelper.LongToStr(ResolveSessionId(sender)) + ";Path=" + path;
				EventSink.FireNotification("UploadBegin", details);
				EventSink.FireUploadBegin(ResolveSessionId(sender), path);
			}
		}
		/// <summary>
		/// Reports the end of a transfer, using the same CurrOpType mapping as
		/// HandleTransferProgress: 1 for download and 2 for upload.
		/// </summary>
		protected internal void HandleTransferCompletedResult(object sender)
		{
			if ((EventSink != null) && (sender is SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread))
			{
				string details = "ConnectionID=" + ApiHelper.LongToStr(ResolveSessionId(sender)) + ";Path=" + (sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpFilename;
				switch ((sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpType)
				{
					case 1:
						EventSink.FireNotification("DownloadEnd", details);
						EventSink.FireDownloadEnd(ResolveSessionId(sender), (sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpFilename);
						break;
					case 2:
						EventSink.FireNotification("UploadEnd", details);
						EventSink.FireUploadEnd(ResolveSessionId(sender), (sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpFilename);
						break;
				}
			}
		}
		protected internal void HandleRemoveFileResult(object sender, string path, ref int errorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				EventSink.FireAfterRemoveFile(ResolveSessionId(sender), path, resultBox);
				errorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
			}
		}
		protected internal void HandleFileRenameResult(object sender, string oldPath, string newPath, ref int errorCode)
		{
			if (EventSink != null)
			{
				int[] resultBox = ApiHelper.WrapInt(ErrorHandler2.EncodeResult(errorCode));
				EventSink.FireAfterRenameFile(ResolveSessionId(sender), oldPath, newPath, resultBox);
				errorCode = ErrorHandler2.DecodeResult(ApiHelper.UnwrapInt(resultBox));
			}
		}
		/// <summary>
		/// Only the end certificate of a client chain goes to the host: a certificate with no
		/// chain, or the first certificate in its chain, is checked by the host, and any other
		/// chain member is marked valid here. Without a sink the accept box stays false, so end
		/// certificates are then rejected.
		/// </summary>
		protected internal void tsbFTPSServerCertificateValidateEventCallback(object Sender, SBX509.TElX509Certificate X509Certificate, bool IsDataChanel, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			if ((X509Certificate.Chain != null) ? X509Certificate.Chain[0].Equals(X509Certificate) : true)
			{
				bool[] acceptBox = ApiHelper.WrapBool(false);
				if (EventSink != null)
				{
					// The channel mode is switched for the duration of the event, so a host that
					// calls PinClient from inside it reads the channel being validated; the
					// previous mode is restored afterwards.
					int savedChannelMode = ActiveChannelMode;
					if (IsDataChanel)
					{
						ActiveChannelMode = 1;
					}
					else
					{
						ActiveChannelMode = 0;
					}
					EventSink.FireTLSCertValidate(ResolveSessionId(Sender), acceptBox);
					ActiveChannelMode = savedChannelMode;
				}
				if (ApiHelper.UnwrapBool(acceptBox))
				{
					Validity = SBX509.TSBCertificateValidity.cvOk;
				}
				else
				{
					Validity = SBX509.TSBCertificateValidity.cvInvalid;
				}
			}
			else
			{
				Validity = SBX509.TSBCertificateValidity.cvOk;
			}
		}
		/// <summary>
		/// Forwards a signing request to the host as text. The hash is converted to a string, and
		/// the hash algorithm and a semicolon-separated parameter list are described. The host's
		/// reply string is converted back into bytes as the signature. Any exception gives an empty
		/// signature.
		/// </summary>
		protected internal virtual void tsbsimpleSslServerRemoteSignEventCallback(object Sender, long ConnectionID, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Hash, ref byte[] SignedHash)
		{
			if (EventSink != null)
			{
				try
				{
					int hashLength;
					if ((object)Hash != null)
					{
						hashLength = Hash.Length;
					}
					else
					{
						hashLength = 0;
					}
					string data = ApiHelper.BinaryToString(Hash, 0, hashLength);
					string hashAlgorithm;
					string parameters = "";
					if (Crypto != null)
					{
						hashAlgorithm = CrlReasonConverter.HashAlgorithmToString(Crypto.HashAlgorithm);
						// The parameter list always starts with InputIsHash, and an RSA scheme is
						// appended. For example, PKCS#1 input that is already a hash gives
						// "InputIsHash=1;Scheme=PKCS1".
						if (Crypto.InputIsHash)
						{
							parameters = "InputIsHash=1";
						}
						else
						{
							parameters = "InputIsHash=0";
						}
						if (Crypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
						{
							if (((SBPublicKeyCrypto.TElRSAPublicKeyCrypto) Crypto).CryptoType == SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktSSL3)
							{
								parameters += ";Scheme=SSL3";
							}
							else if (((SBPublicKeyCrypto.TElRSAPublicKeyCrypto) Crypto).CryptoType == SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS)
							{
								parameters = parameters + ";Scheme=PSS;SaltSize=" + ApiHelper.IntToStr(((SBPublicKeyCrypto.TElRSAPublicKeyCrypto) Crypto).SaltSize) + ";TrailerField=" + ApiHelper.IntToStr(((SBPublicKeyCrypto.TElRSAPublicKeyCrypto) Crypto).TrailerField) + ";MGFAlgorithm=" + ApiHelper.IntToStr(((SBPublicKeyCrypto.TElRSAPublicKeyCrypto) Crypto).MGFAlgorithm) + ";StrLabel=" + ((SBPublicKeyCrypto.TElRSAPublicKeyCrypto) Crypto).StrLabel;
							}
							else
							{
								parameters += ";Scheme=PKCS1";
							}
						}
					}
					else
					{
						hashAlgorithm = "";
					}
					string[] signatureBox = ApiHelper.WrapString("");
					EventSink.FireExternalSign(ConnectionID, "", hashAlgorithm, parameters, data, signatureBox);
					SignedHash = ApiHelper.StringToBinary(ApiHelper.UnwrapString(signatureBox));
				}
				catch (System.Exception)
				{
					SignedHash = SBUtils.__Global.EmptyArray();
				}
			}
		}
		/// <summary>
		/// Decryption reuses the external sign event with the operation name "decrypt" and no hash
		/// algorithm. For RSA the parameters are "Scheme=PKCS1", otherwise empty. The returned
		/// string becomes the decrypted bytes, and an exception gives an empty array.
		/// </summary>
		protected internal virtual void tsbsimpleSslServerRemoteDecryptEventCallback(object Sender, long ConnectionID, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Data, ref byte[] DecryptedData)
		{
			if (EventSink != null)
			{
				try
				{
					int dataLength;
					if ((object)Data != null)
					{
						dataLength = Data.Length;
					}
					else
					{
						dataLength = 0;
					}
					string data = ApiHelper.BinaryToString(Data, 0, dataLength);
					string parameters;
					if (Crypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
					{
						parameters = "Scheme=PKCS1";
					}
					else
					{
						parameters = "";
					}
					string[] resultBox = ApiHelper.WrapString("");
					EventSink.FireExternalSign(ConnectionID, "decrypt", "", parameters, data, resultBox);
					DecryptedData = ApiHelper.StringToBinary(ApiHelper.UnwrapString(resultBox));
				}
				catch (System.Exception)
				{
					DecryptedData = SBUtils.__Global.EmptyArray();
				}
			}
		}
		protected internal void HandleListeningStarted(object sender, string host, int port)
		{
			if (EventSink != null)
			{
				EventSink.FireNotification("ListeningStarted", host + ":" + ApiHelper.IntToStr(port));
			}
		}
		protected internal void HandleListeningStopped(object sender, string host, int port)
		{
			if (EventSink != null)
			{
				EventSink.FireNotification("ListeningStopped", host + ":" + ApiHelper.IntToStr(port));
			}
		}
		/// <summary>
		/// Maps an event sender to the session id the host sees. Senders that are not session
		/// threads give -1.
		/// </summary>
		protected internal long ResolveSessionId(object sender)
		{
			long sessionId;
			if (sender is SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread)
			{
				sessionId = (sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).SessionId;
			}
			else
			{
				sessionId = -1L;
			}
			return sessionId;
		}
		public bool IsActive()
		{
			return FServer.Active;
		}
		public CertStore GetCertificateStore()
		{
			return CertStoreReference;
		}
		/// <summary>
		/// Copies the given store into the component's own store instead of keeping the caller's
		/// object, then points the reference at that copy. Passing null clears the store and makes
		/// GetCertificateStore return null. Changes to the caller's store after this call are not
		/// seen.
		/// </summary>
		public void SetCertificateStore(CertStore value)
		{
			if ((object)value != (object)CertStoreReference)
			{
				if ((object)value != null)
				{
					ServerCertStore.Assign((ElementList)value);
					CertStoreReference = ServerCertStore;
				}
				else
				{
					ServerCertStore.Clear();
					CertStoreReference = null;
				}
			}
		}
		public string GetHost()
		{
			return FServer.Host;
		}
		public void SetHost(string value)
		{
			FServer.Host = value;
		}
		public string GetPassiveModeHost()
		{
			return FServer.PassiveModeHost;
		}
		public void SetPassiveModeHost(string value)
		{
			FServer.PassiveModeHost = value;
		}
		public string GetDataHost()
		{
			return FServer.DataHost;
		}
		public void SetDataHost(string value)
		{
			FServer.DataHost = value;
		}
		public int GetPort()
		{
			return FServer.Port;
		}
		public void SetPort(int value)
		{
			FServer.Port = value;
		}
		public int GetDataPortRangeFrom()
		{
			return FServer.DataPortRangeFrom;
		}
		public void SetDataPortRangeFrom(int value)
		{
			FServer.DataPortRangeFrom = value;
		}
		public int GetDataPortRangeTo()
		{
			return FServer.DataPortRangeTo;
		}
		public void SetDataPortRangeTo(int value)
		{
			FServer.DataPortRangeTo = value;
		}
		public int GetSessionTimeout()
		{
			return FServer.SessionTimeout;
		}
		public void SetSessionTimeout(int value)
		{
			FServer.SessionTimeout = value;
		}
		public int GetHandshakeTimeout()
		{
			return FServer.HandshakeTimeout;
		}
		public void SetHandshakeTimeout(int value)
		{
			FServer.HandshakeTimeout = value;
		}
		public string GetRootDirectory()
		{
			return FServer.RootDirectory;
		}
		public void SetRootDirectory(string value)
		{
			FServer.RootDirectory = value;
		}
		public bool GetReadOnly()
		{
			return FServer.ReadOnly;
		}
		public void SetReadOnly(bool value)
		{
			FServer.ReadOnly = value;
		}
		public bool GetAllowAnonymous()
		{
			return FServer.AllowAnonymous;
		}
		public void SetAllowAnonymous(bool value)
		{
			FServer.AllowAnonymous = value;
		}
		public bool GetImplicitSsl()
		{
			return FServer.ImplicitSSL;
		}
		public void SetImplicitSsl(bool value)
		{
			FServer.ImplicitSSL = value;
		}
		public bool GetUseUtf8()
		{
			return FServer.UseUTF8;
		}
		public void SetUseUtf8(bool value)
		{
			FServer.UseUTF8 = value;
		}
		public UserList GetUserList()
		{
			return UserListReference;
		}
		/// <summary>
		/// Same copy-in rule as SetCertificateStore. Assigning into UserList may raise UserChanged,
		/// which SyncUsers forwards to a running server.
		/// </summary>
		public void SetUserList(UserList value)
		{
			if ((object)value != (object)UserListReference)
			{
				if ((object)value != null)
				{
					UserList.Assign((ElementList)value);
					UserListReference = UserList;
				}
				else
				{
					UserList.Clear();
					UserListReference = null;
				}
			}
		}
		public NetworkSettings GetNetworkSettings()
		{
			return NetworkSettings;
		}
		public ChainOptions GetLowerLevelSettings()
		{
			return LowerLevelSettings;
		}
		public FileEntry GetClientEntry()
		{
			return FileEntry;
		}
		/// <summary>
		/// Releases the current entry and, for a non-null value, stores a fresh copy. The host
		/// fills this entry and then calls SetClientFileEntry to stage it for a connection.
		/// </summary>
		public void SetClientEntry(FileEntry value)
		{
			object obj = FileEntry;
			ApiHelper.ReleaseObject(ref obj);
			FileEntry = (FileEntry)obj;
			if ((object)value != null)
			{
				FileEntry = new FileEntry();
				FileEntry.Assign((CryptoKeyBase)value);
			}
		}
		public int GetSecurityOptions()
		{
			return SecurityOptions;
		}
		/// <summary>
		/// Keeps only the bits 1 through 32 and drops everything else. For example, 71 (64+7) is
		/// stored as 7.
		/// </summary>
		public void SetSecurityOptions(int value)
		{
			int options = 0;
			if ((value & 1) != 0)
			{
				options |= 1;
			}
			if ((value & 2) != 0)
			{
				options |= 2;
			}
			if ((value & 4) != 0)
			{
				options |= 4;
			}
			if ((value & 8) != 0)
			{
				options |= 8;
			}
			if ((value & 16) != 0)
			{
				options |= 16;
			}
			if ((value & 32) != 0)
			{
				options |= 32;
			}
			SecurityOptions = options;
		}
		/// <summary>
		/// Any value other than 1 selects mode 0.
		/// </summary>
		public void SetActiveChannelMode(int value)
		{
			if (value == 1)
			{
				ActiveChannelMode = 1;
			}
			else
			{
				ActiveChannelMode = 0;
			}
		}
		public CrlProcessor GetRemoteSigningOptions()
		{
			return RemoteSigningOptions;
		}
		public PinnedClientInfo GetPinnedClient()
		{
			return PinnedClient;
		}
		public CertStore GetClientCertList()
		{
			return ClientCertList;
		}
		/// <summary>
		/// Turning refresh on pushes the whole user list into a running server at once through
		/// SyncUsers operation 0.
		/// </summary>
		public void SetRefreshUsers(bool value)
		{
			UserList.RefreshUsers = value;
			if (value)
			{
				SyncUsers(UserList, -1, "", 0);
			}
		}
		/// <summary>
		/// Reads a message table entry from a name of the form MessageTable[command,language]. For
		/// example, "MessageTable[220,en]" strips 13 characters to "220,en]", drops the bracket,
		/// and splits into command "220" and language "en". The command "greeting" reads the
		/// greeting, and a command that is not numeric raises an error.
		/// </summary>
		public string GetMessageTableEntry(string name)
		{
			string key, command, language;
			int commaPos;
			long code;
			string result = "";
			if (FServer == null)
			{
				return result;
			}
			if (!SBStrUtils.__Global.StringStartsWith(name, "MessageTable["))
			{
				return result;
			}
			// 13 is the length of the "MessageTable[" prefix checked just above.
			key = SBStrUtils.__Global.StringSubstring(name, 13);
			if (SBStrUtils.__Global.StringEndsWith(key, new string(']', 1)))
			{
				int keyLength;
				if (key != null)
				{
					keyLength = key.Length;
				}
				else
				{
					keyLength = 0;
				}
				key = SBStrUtils.__Global.StringSubstring(key, 0, keyLength - 1);
			}
			commaPos = SBStrUtils.__Global.StringIndexOf(key, ',');
			if (commaPos >= 0)
			{
				command = SBStrUtils.__Global.StringSubstring(key, 0, commaPos);
				language = SBStrUtils.__Global.StringSubstring(key, commaPos + 1);
			}
			else
			{
				command = key;
				language = "";
			}
			if (SBStrUtils.__Global.StringEquals(command, "greeting"))
			{
				result = FServer.MessageTable.Greeting;
			}
			else
			{
				code = ApiHelper.StrToInt64Def(command, -1L);
				if (code == -1L)
				{
					ApiHelper.RaiseError(1048577, "Invalid command code");
				}
				result = FServer.MessageTable.GetMessage((int)code, language);
			}
			return result;
		}
		/// <summary>
		/// Write counterpart of GetMessageTableEntry, with the same parsing and the same error for
		/// a non-numeric command.
		/// </summary>
		public void SetMessageTableEntry(string name, string value)
		{
			if (FServer == null)
			{
				return;
			}
			if (!SBStrUtils.__Global.StringStartsWith(name, "MessageTable["))
			{
				return;
			}
			string key = SBStrUtils.__Global.StringSubstring(name, 13);
			if (SBStrUtils.__Global.StringEndsWith(key, new string(']', 1)))
			{
				int keyLength;
				if (key != null)
				{
					keyLength = key.Length;
				}
				else
				{
					keyLength = 0;
				}
				key = SBStrUtils.__Global.StringSubstring(key, 0, keyLength - 1);
			}
			int commaPos = SBStrUtils.__Global.StringIndexOf(key, ',');
			string command, language;
			if (commaPos >= 0)
			{
				command = SBStrUtils.__Global.StringSubstring(key, 0, commaPos);
				language = SBStrUtils.__Global.StringSubstring(key, commaPos + 1);
			}
			else
			{
				command = key;
				language = "";
			}
			if (SBStrUtils.__Global.StringEquals(command, "greeting"))
			{
				FServer.MessageTable.Greeting = value;
			}
			else
			{
				int code = (int)ApiHelper.StrToInt64Def(command, -1L);
				if (code == -1)
				{
					ApiHelper.RaiseError(1048577, "Invalid command code");
				}
				FServer.MessageTable.SetMessage(code, value, language);
			}
		}
		/// <summary>
		/// Handles the component-specific setting names, compared case-insensitively, and passes
		/// any other name to the base class. MessageTable[...] and ControlChannelLog[...] are
		/// parsed from the bracketed suffix.
		/// </summary>
		protected internal override string GetSetting(string name)
		{
			int bracketPos;
			long index;
			string result;
			if (ApiHelper.SameText(name, "SecurityOptions"))
			{
				result = GetFactory().IntToSetting(GetSecurityOptions());
			}
			else if (ApiHelper.SameText(name, "DualStack"))
			{
				result = GetFactory().BoolToSetting(DualStack);
			}
			else if (ApiHelper.SameText(name, "ClientAuth"))
			{
				result = GetFactory().IntToSetting(ClientAuthMode);
			}
			else if (ApiHelper.SameText(name, "ActiveChannel"))
			{
				result = GetFactory().IntToSetting(ActiveChannelMode);
			}
			else if (ApiHelper.SameText(name, "RefreshUsers"))
			{
				result = GetFactory().BoolToSetting(UserList.RefreshUsers);
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "MessageTable[", true))
			{
				result = GetFactory().StringToSetting(GetMessageTableEntry(name));
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "ControlChannelLog[", true))
			{
				bracketPos = SBStrUtils.__Global.StringIndexOf(name, '[');
				int nameLength;
				if (name != null)
				{
					nameLength = name.Length;
				}
				else
				{
					nameLength = 0;
				}
				// For example, "ControlChannelLog[5]" has its bracket at 17 and takes 20-1-17-1 =
				// 1 character from 18, which is "5". Text that is not a number gives index -1.
				index = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(name, bracketPos + 1, nameLength - 1 - bracketPos - 1)), -1);
				result = GetFactory().StringToSetting(FServer.GetControlChannelLog(index));
			}
			else
			{
				result = base.GetSetting(name);
			}
			return result;
		}
		/// <summary>
		/// Mirrors GetSetting. SecurityOptions, ActiveChannel and RefreshUsers go through their
		/// setters, so masking and user resync still apply.
		/// </summary>
		protected internal override void SetSetting(string name, string value)
		{
			if (ApiHelper.SameText(name, "SecurityOptions"))
			{
				SetSecurityOptions(GetFactory().SettingToInt(value));
			}
			else if (ApiHelper.SameText(name, "DualStack"))
			{
				DualStack = GetFactory().SettingToBool(value);
			}
			else if (ApiHelper.SameText(name, "ClientAuth"))
			{
				ClientAuthMode = GetFactory().SettingToInt(value);
			}
			else if (ApiHelper.SameText(name, "ActiveChannel"))
			{
				SetActiveChannelMode(GetFactory().SettingToInt(value));
			}
			else if (ApiHelper.SameText(name, "RefreshUsers"))
			{
				SetRefreshUsers(GetFactory().SettingToBool(value));
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "MessageTable[", true))
			{
				SetMessageTableEntry(name, GetFactory().SettingToString(value));
			}
			else
			{
				base.SetSetting(name, value);
			}
		}
		/// <summary>
		/// Calling CreateServer again discards the running server and resets all stores to empty.
		/// </summary>
		protected internal override void Initialize()
		{
			base.Initialize();
			CreateServer();
		}
		/// <summary>
		/// Creates every store before CreateServer, which clears or resets them, then builds the
		/// first server. The user list is set to unique names with refresh on, and its change event
		/// is tied to SyncUsers.
		/// </summary>
		public FtpServerComponent(object owner, object options)
			: base(owner, options)
		{
			if (owner is ISftpServerEvents)
			{
				EventSink = (ISftpServerEvents)owner;
			}
			FServer = null;
			FSessionPool = new SBSessionPool.TElSessionPool();
			ServerCertStore = new CertStore();
			CertStoreReference = ServerCertStore;
			UserList = new UserList();
			UserList.UniqueUsernames = true;
			UserList.RefreshUsers = true;
			UserList.UserChanged += new UserChangeHandler(SyncUsers);
			UserListReference = UserList;
			NetworkSettings = new NetworkSettings();
			LowerLevelSettings = new LowerLevelSettings();
			ConnectionBuffers = new BufferStorage();
			ClientFileEntries = new ClientFileEntryStore();
			RemoteSigningOptions = new CrlProcessor();
			ClientCertList = new CertStore();
			PinnedClient = null;
			CreateServer();
			ServiceRegistry.GetInstance().EnsureInitialized();
		}
		/// <summary>
		/// Releases every owned store and native object before the base class detaches its own
		/// fields. The component cannot be used after this.
		/// </summary>
		public override void DetachNativeFields()
		{
			object obj = ConnectionBuffers;
			ApiHelper.ReleaseObject(ref obj);
			ConnectionBuffers = (BufferStorage)obj;
			obj = ClientFileEntries;
			ApiHelper.ReleaseObject(ref obj);
			ClientFileEntries = (ClientFileEntryStore)obj;
			obj = UserList;
			ApiHelper.ReleaseObject(ref obj);
			UserList = (UserList)obj;
			obj = FNativeServerCertificates;
			ApiHelper.ReleaseObject(ref obj);
			FNativeServerCertificates = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = ServerCertStore;
			ApiHelper.ReleaseObject(ref obj);
			ServerCertStore = (CertStore)obj;
			obj = FServer;
			ApiHelper.ReleaseObject(ref obj);
			FServer = (SBSimpleFTPSServer.TElSimpleFTPSServer)obj;
			obj = FSessionPool;
			ApiHelper.ReleaseObject(ref obj);
			FSessionPool = (SBSessionPool.TElSessionPool)obj;
			obj = NetworkSettings;
			ApiHelper.ReleaseObject(ref obj);
			NetworkSettings = (NetworkSettings)obj;
			obj = LowerLevelSettings;
			ApiHelper.ReleaseObject(ref obj);
			LowerLevelSettings = (LowerLevelSettings)obj;
			obj = RemoteSigningOptions;
			ApiHelper.ReleaseObject(ref obj);
			RemoteSigningOptions = (CrlProcessor)obj;
			obj = PinnedClient;
			ApiHelper.ReleaseObject(ref obj);
			PinnedClient = (PinnedClientInfo)obj;
			obj = ClientCertList;
			ApiHelper.ReleaseObject(ref obj);
			ClientCertList = (CertStore)obj;
			base.DetachNativeFields();
		}
		public static void RegisterFactory()
		{
			FtpServerComponent.RegisterInstance(FtpServerComponent.ServerFactory.Instance);
		}
		public static void UnregisterFactory()
		{
			FtpServerComponent.UnregisterInstance(FtpServerComponent.ServerFactory.Instance);
		}
		/// <summary>
		/// Raises an error if already running. It builds a native certificate copy, reloads all
		/// users, applies network, TLS and client-auth settings, and then starts the server. If the
		/// hook or the start fails, the certificate copy is released and the error is raised again
		/// as a component error.
		/// </summary>
		[Operation("Start")]
		public void Start()
		{
			if (FServer.Active)
			{
				ApiHelper.RaiseError(1048579, "The server is already in active state");
			}
			FNativeServerCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			CertificateCopier.CopyCertificates(ServerCertStore, (SBCustomCertStorage.TElCustomCertStorage)FNativeServerCertificates, true);
			FServer.CertStorage = FNativeServerCertificates;
			FServer.Users.UniqueUsernames = UserList.UniqueUsernames;
			FServer.Users.Clear();
			for (int i = 0; i < UserList.Count; i++)
			{
				FServer.Users.AddUniversalUser(UserList.GetItem(i).NativeUser);
			}
			// A speed limit is applied only when it is positive, so 0 leaves the native server's
			// current limit as it is.
			if (NetworkSettings.IncomingSpeedLimit > 0)
			{
				FServer.IncomingSpeedLimit = NetworkSettings.IncomingSpeedLimit;
			}
			if (NetworkSettings.OutgoingSpeedLimit > 0)
			{
				FServer.OutgoingSpeedLimit = NetworkSettings.OutgoingSpeedLimit;
			}
			FServer.UseIPv6 = NetworkSettings.UseIPv6;
			FServer.SocketSettings.DualStack = DualStack;
			LowerLevelSettings.ApplyForLowerLevelServer(FServer.TplServer);
			// TLS mode 1 clears bit 2 (-3 is every bit but 2). Modes 2 and 3 set it, choosing
			// explicit or implicit TLS. Other modes leave both settings unchanged.
			if (LowerLevelSettings.TlsMode == 1)
			{
				FServer.SecurityOptions = FServer.SecurityOptions & -3;
			}
			else if (LowerLevelSettings.TlsMode == 2)
			{
				FServer.SecurityOptions = FServer.SecurityOptions | 2;
				FServer.ImplicitSSL = false;
			}
			else if (LowerLevelSettings.TlsMode == 3)
			{
				FServer.SecurityOptions = FServer.SecurityOptions | 2;
				FServer.ImplicitSSL = true;
			}
			if (ClientAuthMode == 0)
			{
				FServer.ClientAuthentication = false;
			}
			else
			{
				FServer.ClientAuthentication = true;
				if (ClientAuthMode == 1)
				{
					FServer.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
				}
				else
				{
					FServer.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
				}
			}
			if (GetRemoteSigningOptions().SigningMode == 2)
			{
				FServer.RemoteSigningParams.CertificateIndex = 0;
				// Removing each handler before adding it keeps repeated starts from attaching it
				// twice.
				FServer.OnRemoteSign -= tsbsimpleSslServerRemoteSignEventCallback;
				FServer.OnRemoteSign += tsbsimpleSslServerRemoteSignEventCallback;
				FServer.OnRemoteDecrypt -= tsbsimpleSslServerRemoteDecryptEventCallback;
				FServer.OnRemoteDecrypt += tsbsimpleSslServerRemoteDecryptEventCallback;
			}
			try
			{
				// Gives any registered hook a chance to adjust the native server just before it
				// starts listening.
				InvokeHook(0, "FTPServer.BeforeStartServer.FTPServer", FServer);
				FServer.Start();
			}
			catch (System.Exception error)
			{
				object obj = FNativeServerCertificates;
				ApiHelper.ReleaseObject(ref obj);
				FNativeServerCertificates = (SBCustomCertStorage.TElMemoryCertStorage)obj;
				ErrorHandler2.RaiseFromException(error, "Operation failed");
			}
		}
		/// <summary>
		/// Does nothing when stopped. The certificate copy is released only after a successful
		/// stop.
		/// </summary>
		[Operation("Stop")]
		public void Stop()
		{
			if (!FServer.Active)
			{
				return;
			}
			try
			{
				FServer.Stop();
				object obj = FNativeServerCertificates;
				ApiHelper.ReleaseObject(ref obj);
				FNativeServerCertificates = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			}
			catch (System.Exception error)
			{
				ErrorHandler2.RaiseFromException(error, "Operation failed");
			}
		}
		/// <summary>
		/// The host uses this inside a write event to read the bytes the client uploaded.
		/// </summary>
		[Operation("GetConnBuffer")]
		public byte[] GetConnBuffer(long connectionId)
		{
			return ConnectionBuffers.GetBuffer(connectionId, "");
		}
		/// <summary>
		/// The host uses this inside a read event to supply the bytes to send. A read handler takes
		/// at most count of them.
		/// </summary>
		[Operation("SetConnBuffer")]
		public void SetConnBuffer(long connectionId, byte[] value)
		{
			ConnectionBuffers.SetBuffer(connectionId, "", value);
		}
		/// <summary>
		/// Stages a copy of the current client entry for the connection. A listing or attribute
		/// handler reads it and then removes it.
		/// </summary>
		[Operation("SetClientFileEntry")]
		public void SetClientFileEntry(long connectionId)
		{
			ClientFileEntries.SetEntry(connectionId, "", FileEntry);
		}
		/// <summary>
		/// Does nothing when stopped. It fetches the connection's details and certificates from the
		/// channel chosen by ActiveChannelMode, replaces the pinned client, and rebuilds
		/// ClientCertList from the encoded certificates. The temporary objects are always released.
		/// </summary>
		[Operation("PinClient")]
		public void PinClient(long connectionId)
		{
			if (!FServer.Active)
			{
				return;
			}
			SBSSLServer.TElSimpleSSLServerConnectionInfo info = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
			SBCustomCertStorage.TElMemoryCertStorage certificates = new SBCustomCertStorage.TElMemoryCertStorage();
			object obj;
			try
			{
				FServer.GetConnectionInfo(connectionId, ActiveChannelMode == 1, info, certificates);
				if ((object)PinnedClient != null)
				{
					obj = PinnedClient;
					ApiHelper.ReleaseObject(ref obj);
					PinnedClient = (PinnedClientInfo)obj;
				}
				PinnedClient = new PinnedClientInfo(connectionId, info.Address, info.Port);
				PinnedClient.Load(info.ConnectionInfo);
				ClientCertList.Clear();
				for (int i = 0; i < certificates.Count; i++)
				{
					SBX509.TElX509Certificate certificate = certificates[i];
					byte[] encoded = certificate.SaveToBuffer("", 1);
					int encodedLength;
					if ((object)encoded != null)
					{
						encodedLength = encoded.Length;
					}
					else
					{
						encodedLength = 0;
					}
					CachedItem entry = new CachedItem(encoded, 0, encodedLength);
					ClientCertList.Add(entry);
				}
			}
			finally
			{
				obj = certificates;
				ApiHelper.ReleaseObject(ref obj);
				certificates = (SBCustomCertStorage.TElMemoryCertStorage)obj;
				obj = info;
				ApiHelper.ReleaseObject(ref obj);
				info = (SBSSLServer.TElSimpleSSLServerConnectionInfo)obj;
			}
		}
		/// <summary>
		/// Does nothing when stopped. Native failures are raised again as a component error.
		/// </summary>
		[Operation("DropClient")]
		public void DropClient(long connectionId, bool forced)
		{
			if (!FServer.Active)
			{
				return;
			}
			try
			{
				FServer.DropClient(connectionId, forced);
			}
			catch (System.Exception error)
			{
				ErrorHandler2.RaiseFromException(error, "Disconnect failed");
			}
		}
		/// <summary>
		/// Returns one client per line, each ending with CRLF. No clients gives an empty string.
		/// </summary>
		[Operation("ListClients")]
		public string ListClients()
		{
			SBStringList.TElStringList clients;
			string result = "";
			clients = new SBStringList.TElStringList();
			try
			{
				FServer.ListClients(clients);
				for (int i = 0; i < clients.Count; i++)
				{
					result = result + clients[i] + "\r\n";
				}
			}
			finally
			{
				object obj = clients;
				ApiHelper.ReleaseObject(ref obj);
				clients = (SBStringList.TElStringList)obj;
			}
			return result;
		}
		public void EmptyHook()
		{
		}
		public override Components.ComponentDescriptor GetFactory()
		{
			return FtpServerComponent.ServerFactory.Instance;
		}
		/// <summary>
		/// Registration goes through the default factory's Register call.
		/// </summary>
		public static void RegisterInstance(Components.ComponentDescriptor descriptor)
		{
			ComponentBase.ComponentFactoryBase.Default.Register();
		}
		public static void UnregisterInstance(Components.ComponentDescriptor descriptor)
		{
			ComponentBase.ComponentFactoryBase.Default.Unregister();
		}
		/// <summary>
		/// Singleton factory created in the static constructor. It builds components and ties them
		/// to the registration calls above.
		/// </summary>
		public class ServerFactory : ComponentBase.ComponentFactoryBase
		{
			public static readonly FtpServerComponent.ServerFactory Instance;
			protected internal ServerFactory()
			{
			}
			static ServerFactory()
			{
				Instance = new FtpServerComponent.ServerFactory();
			}
			public override System.Type GetComponentType()
			{
				return typeof(FtpServerComponent);
			}
			public override object CreateInstance(object owner, object options)
			{
				return new FtpServerComponent(owner, options);
			}
			public override void Register()
			{
				FtpServerComponent.RegisterInstance(this);
			}
			public override void Unregister()
			{
				FtpServerComponent.UnregisterInstance(this);
			}
		}
	}
}
