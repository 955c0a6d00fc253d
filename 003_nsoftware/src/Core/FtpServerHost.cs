/*
 * Wraps a library FTPS server object (FServer) as a configurable component. Public getters and
 * setters pass straight through to FServer, while users, certificates and TLS options are kept in
 * local collections and copied onto FServer when StartServer runs. InitializeServer builds a fresh
 * FServer and wires each server event to a handler here. Each handler puts its ref values into
 * one-element arrays, fires the matching call on EventSink, then copies whatever the application
 * left in those arrays back into the library's parameters. Per-connection data passes through the
 * ConnectionBuffers and ClientFiles caches, keyed by session ID: the application fills them
 * through SetConnBuffer or SaveClientFileEntry while an event runs, and the handler reads the
 * entry and then removes it. The constructor must create every collection before it calls
 * InitializeServer, which clears them all.
 */
namespace Core {
    /// <summary>
    /// Events reach the application only through EventSink. When it is null, almost every handler
    /// below returns without touching the library's parameters. The exceptions are OnReadFile,
    /// which still reports zero bytes read, and the certificate callback, which still marks an
    /// end-entity certificate invalid.
    /// </summary>
    [TypeInfo("FTPServer", 1029, "")]
    public class FtpServerHost : ProviderSettings {
        /// <summary>
        /// Receiver of every outgoing event. The constructor sets it only when the owner implements
        /// IFtpServerEvents, so it may stay null for the component's whole life.
        /// </summary>
        protected internal IFtpServerEvents EventSink;
        /// <summary>
        /// Live server instance. InitializeServer disposes it and builds a new one, so any
        /// reference held across ClearState points at a disposed object.
        /// </summary>
        protected internal SBSimpleFTPSServer.TElSimpleFTPSServer FServer;
        /// <summary>
        /// Created once in the constructor and handed to each FServer that InitializeServer builds,
        /// so the pool outlives server rebuilds.
        /// </summary>
        protected internal SBSessionPool.TElSessionPool FSessionPool;
        /// <summary>
        /// Internal certificate list that the application fills. StartServer copies it into
        /// FNativeServerCertificates; changes made after start are not seen by the running server.
        /// </summary>
        protected internal CertificateList2 ServerCertificates;
        /// <summary>
        /// Returned by GetCertificateSource. It either refers to ServerCertificates or is null, and
        /// never to the list passed into SetCertificateSource.
        /// </summary>
        protected internal CertificateList2 CertificateSource;
        /// <summary>
        /// Library-side certificate storage. StartServer creates it, and it is disposed again by
        /// StopServer, by a failed start, or by DisposeManaged.
        /// </summary>
        protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeServerCertificates;
        /// <summary>
        /// Local user list with unique names. Its Changed event runs OnUserListChanged, which
        /// mirrors each edit onto FServer.Users, but only while the server is active.
        /// </summary>
        protected internal UserCollection Users;
        /// <summary>
        /// Like CertificateSource: either Users or null after SetUserSource, never the caller's
        /// collection.
        /// </summary>
        protected internal UserCollection UserSource;
        /// <summary>
        /// Byte buffers keyed by session ID with an empty name. OnWriteFile fills an entry for the
        /// application to read; the application fills one for OnReadFile. Each handler removes the
        /// entry afterwards.
        /// </summary>
        protected internal ArrayCache ConnectionBuffers;
        /// <summary>
        /// File entries keyed by session ID. SaveClientFileEntry stores them, and the list-item and
        /// file-info callbacks read them and free them.
        /// </summary>
        protected internal ListingCache ClientFiles;
        /// <summary>
        /// Snapshot of one connection taken by PinClient. It is disposed before each replacement
        /// and by InitializeServer.
        /// </summary>
        protected internal ConnectionInfoCore PinnedClient;
        /// <summary>
        /// Peer certificates copied out by PinClient, one entry for each certificate the library
        /// returned.
        /// </summary>
        protected internal CertificateList2 PinnedCertificates;
        /// <summary>
        /// Only bits 1 through 32 are kept (SetSecurityOptions). The value is copied onto each new
        /// session's FTPS server when the connection opens.
        /// </summary>
        protected internal int SecurityOptions;
        protected internal SocketSettingsStore Settings;
        protected internal ServerConfigurator LowLevelOptions;
        /// <summary>
        /// Entry the application stages through AssignClientFileEntry. SaveClientFileEntry files it
        /// under a connection ID so that a list or file-info callback can pick it up.
        /// </summary>
        protected internal FtpListEntryData ClientFileEntry;
        protected internal ExternalCryptoSettings RemoteSigning;
        /// <summary>
        /// Applied to FServer.SocketSettings.DualStack in StartServer. Changing it while the server
        /// runs has no effect until the next start.
        /// </summary>
        protected internal bool DualStack;
        /// <summary>
        /// Read in StartServer: 0 turns client certificate authentication off, 1 requests a
        /// certificate, and any other value requires one.
        /// </summary>
        protected internal int ClientAuth;
        /// <summary>
        /// Selects the channel PinClient inspects: 1 means the data channel, anything else the
        /// control channel. SetActiveChannel stores only 0 or 1, and the certificate callback
        /// changes it for the length of its event.
        /// </summary>
        protected internal int ActiveChannel;

        /// <summary>
        /// Discards any existing FServer and builds a new one, so every setting that lives only on
        /// FServer (host, port, root directory and the like) returns to a new instance's defaults.
        /// The pool, collections and option objects must already exist, because this method
        /// attaches the pool and clears or resets each of them.
        /// </summary>
        internal void InitializeServer() {
            object obj;

            // DisposeAndNull takes a ref object, so the field is copied into a local, disposed,
            // and the nulled local is written back. The same three-step pattern appears throughout
            // the class.
            if (FServer != null) {
                obj = FServer;
                ValueUtilities.DisposeAndNull(ref obj);
                FServer = ((SBSimpleFTPSServer.TElSimpleFTPSServer)obj);
            }
            FServer = new SBSimpleFTPSServer.TElSimpleFTPSServer();
            // The shared pool is attached before any handler is wired, so every rebuilt server
            // uses the same pool instance.
            FServer.SessionPool = FSessionPool;
            // Every library event is routed to a method of this class. Handlers are added only to
            // the new instance, so the disposed server keeps no links back to this object except
            // through its own lifetime.
            FServer.OnBeforeNewConnection += new SBSimpleFTPSServer.TSBSimpleFTPSServerBeforeNewConnectionEvent(OnBeforeNewConnection);
            FServer.OnNewConnection += new SBSimpleFTPSServer.TSBSimpleFTPSServerNewConnectionEvent(tsbSimpleFTPSServerNewConnectionEventCallback);
            FServer.OnAuthAttempt += new SBSimpleFTPSServer.TSBSimpleFTPSServerAuthAttemptEvent(OnAuthAttempt);
            FServer.OnCommandReceived += new SBFTPSServer.TSBFTPSServerCommandReceivedEvent(OnCommandReceived);
            FServer.OnCommandProcessed += new SBFTPSServer.TSBFTPSServerCommandProcessedEvent(OnCommandProcessed);
            FServer.OnBeforeSendReply += new SBFTPSServer.TSBFTPSServerBeforeSendReplyEvent(OnBeforeSendReply);
            FServer.OnCloseConnection += new SBSimpleFTPSServer.TSBSimpleFTPSServerCloseConnectionEvent(tsbSimpleFTPSServerCloseConnectionEventCallback);
            FServer.OnSessionException += new SBSimpleFTPSServer.TSBFTPSServerExceptionEvent(OnSessionException);
            FServer.OnBeforeMakeDirectory += new SBSimpleFTPSServer.TSBFTPSServerBeforeMakeDirectoryEvent(OnBeforeMakeDirectory);
            FServer.OnBeforeRemoveDirectory += new SBSimpleFTPSServer.TSBFTPSServerBeforeRemoveDirectoryEvent(OnBeforeRemoveDirectory);
            FServer.OnBeforeChangeDirectory += new SBSimpleFTPSServer.TSBFTPSServerBeforeChangeDirectoryEvent(OnBeforeChangeDirectory);
            FServer.OnBeforeFileList += new SBSimpleFTPSServer.TSBFTPSServerBeforeFileListEvent(OnBeforeFileList);
            FServer.OnBeforeRequestFileInfo += new SBSimpleFTPSServer.TSBFTPSServerBeforeRequestFileInfoEvent(OnBeforeRequestFileInfo);
            FServer.OnBeforeFileRetrieve += new SBSimpleFTPSServer.TSBFTPSServerBeforeFileRetrieveEvent(OnBeforeFileRetrieve);
            FServer.OnBeforeFileStore += new SBSimpleFTPSServer.TSBFTPSServerBeforeFileStoreEvent(OnBeforeFileStore);
            FServer.OnBeforeRemoveFile += new SBSimpleFTPSServer.TSBFTPSServerBeforeRemoveFileEvent(OnBeforeRemoveFile);
            FServer.OnBeforeFileRename += new SBSimpleFTPSServer.TSBFTPSServerBeforeFileRenameEvent(OnBeforeFileRename);
            FServer.OnMakeDirectory += new SBSimpleFTPSServer.TSBFTPSServerMakeDirectoryEvent(OnMakeDirectory);
            FServer.OnRemoveDirectory += new SBSimpleFTPSServer.TSBFTPSServerRemoveDirectoryEvent(OnRemoveDirectory);
            FServer.OnChangeDirectory += new SBSimpleFTPSServer.TSBFTPSServerChangeDirectoryEvent(OnChangeDirectory);
            FServer.OnFileList += new SBSimpleFTPSServer.TSBFTPSServerFileListEvent(OnFileList);
            FServer.OnFileListItem += new SBSimpleFTPSServer.TSBFTPSServerFileListItemEvent(tsbFTPSServerFileListItemEventCallback);
            FServer.OnFileListClose += new SBSimpleFTPSServer.TSBFTPSServerFileListCloseEvent(OnFileListClose);
            FServer.OnRequestFileInfo += new SBSimpleFTPSServer.TSBFTPSServerRequestFileInfoEvent(tsbFTPSServerRequestFileInfoEventCallback);
            FServer.OnFileRetrieve += new SBSimpleFTPSServer.TSBFTPSServerFileRetrieveEvent(OnFileRetrieve);
            FServer.OnFileStore += new SBSimpleFTPSServer.TSBFTPSServerFileStoreEvent(OnFileStore);
            FServer.OnReadFile += new SBSimpleFTPSServer.TSBFTPSServerReadFileEvent(OnReadFile);
            FServer.OnWriteFile += new SBSimpleFTPSServer.TSBFTPSServerWriteFileEvent(OnWriteFile);
            FServer.OnTransferProgress += new SBFTPSServer.TSBFTPSServerTransferProgressEvent(OnTransferProgress);
            FServer.OnTransferCompleted += new SBSimpleFTPSServer.TSBFTPSServerTransferCompletedEvent(OnTransferCompleted);
            FServer.OnRemoveFile += new SBSimpleFTPSServer.TSBFTPSServerRemoveFileEvent(OnRemoveFile);
            FServer.OnFileRename += new SBSimpleFTPSServer.TSBFTPSServerFileRenameEvent(OnFileRename);
            FServer.OnMakeDirectoryResult += new SBSimpleFTPSServer.TSBFTPSServerMakeDirectoryResultEvent(OnMakeDirectoryResult);
            FServer.OnRemoveDirectoryResult += new SBSimpleFTPSServer.TSBFTPSServerRemoveDirectoryResultEvent(OnRemoveDirectoryResult);
            FServer.OnChangeDirectoryResult += new SBSimpleFTPSServer.TSBFTPSServerChangeDirectoryResultEvent(OnChangeDirectoryResult);
            FServer.OnRequestFileInfoResult += new SBSimpleFTPSServer.TSBFTPSServerRequestFileInfoResultEvent(tsbFTPSServerRequestFileInfoResultEventCallback);
            FServer.OnFileRetrieveResult += new SBSimpleFTPSServer.TSBFTPSServerFileRetrieveResultEvent(OnFileRetrieveResult);
            FServer.OnFileStoreResult += new SBSimpleFTPSServer.TSBFTPSServerFileStoreResultEvent(OnFileStoreResult);
            FServer.OnTransferCompletedResult += new SBSimpleFTPSServer.TSBFTPSServerTransferCompletedResultEvent(OnTransferCompletedResult);
            FServer.OnRemoveFileResult += new SBSimpleFTPSServer.TSBFTPSServerRemoveFileResultEvent(OnRemoveFileResult);
            FServer.OnFileRenameResult += new SBSimpleFTPSServer.TSBFTPSServerFileRenameResultEvent(OnFileRenameResult);
            FServer.OnCertificateValidate += new SBFTPSServer.TSBFTPSServerCertificateValidateEvent(tsbFTPSServerCertificateValidateEventCallback);
            FServer.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(OnListeningStarted);
            FServer.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(OnListeningStopped);
            // Local state is cleared after the new server is wired. Clearing Users can raise
            // Changed, but OnUserListChanged ignores it because the new FServer is not active.
            ServerCertificates.Clear();
            Users.Clear();
            PinnedCertificates.Clear();
            ConnectionBuffers.ClearEntries();
            ClientFiles.ClearEntries();
            RemoteSigning.ResetDefaults();
            Settings.ResetDefaults();
            LowLevelOptions.ResetToDefaults();

            // Any pinned connection belongs to the old server's sessions, so it is disposed here
            // and left null until the next PinClient.
            if (PinnedClient != null) {
                obj = PinnedClient;
                ValueUtilities.DisposeAndNull(ref obj);
                PinnedClient = ((ConnectionInfoCore)obj);
            }
            DualStack = false;
            ClientAuth = 0;
            ActiveChannel = 0;
            // 63 is 1+2+4+8+16+32, every bit that SetSecurityOptions keeps. The default therefore
            // turns all of those options on.
            SecurityOptions = 63;
        }

        /// <summary>
        /// The data port range filter is not stored here; it lives only on FServer and is reached
        /// through the DataPortRangeFilter config name.
        /// </summary>
        internal string GetDataPortRangeFilter() {
            string filter;

            filter = FServer.DataPortRangeFilter;
            return filter;
        }
        internal void SetDataPortRangeFilter(string value) {
            FServer.DataPortRangeFilter = value;
        }

        /// <summary>
        /// Keeps FServer.Users in step with the local Users list while the server runs; when
        /// inactive, StartServer copies the whole list later instead. changeType 0 rebuilds
        /// everything, 1 inserts the user at index, 2 deletes by name, and 3 replaces the entry
        /// found by name. For example, inserting at index 5 into a server list of 3 appends instead
        /// of inserting.
        /// </summary>
        protected internal void OnUserListChanged(object sender, int index, string userName, int changeType) {
            if (((FServer == null) ? false : FServer.Active)) {
                int i;
                int userIndex;
                int op = changeType;

                switch (op) {
                    case 0:
                        FServer.Users.Clear();
                        // op becomes Count-1 and is then reused as the loop's exclusive end
                        // (Count). With an empty list the guard is false and nothing is added;
                        // with 3 users, i runs 0, 1, 2 and the loop stops when i reaches 3.
                        op = Users.Count - 1;
                        i = 0;
                        if (i <= op) {
                            op++;
                            do {
                                FServer.Users.AddUniversalUser(Users.GetUser(i).NativeUser);
                                i++;
                            } while (i != op);
                        }
                        break;
                    case 1:
                        if (index < FServer.Users.Count) {
                            FServer.Users.InsertUniversalUser(index, Users.GetUser(index).NativeUser);
                        }
                        else {
                            FServer.Users.AddUniversalUser(Users.GetUser(index).NativeUser);
                        }
                        break;
                    case 2:
                        FServer.Users.DeleteUser(userName);
                        break;
                    case 3:
                        // The position is looked up by name in the local list and used as the
                        // server-side index, so both lists must have the same order for the update
                        // to hit the right user.
                        userIndex = Users.IndexOfName(userName);
                        FServer.Users.UpdateUniversalUser(userIndex, Users.GetUser(userIndex).NativeUser);
                        break;
                }
            }
        }

        /// <summary>
        /// Fills the library's file info from an application-supplied entry. FileType 1 or 6 maps
        /// to a directory, 5 to the current-directory marker, and every other value to a plain
        /// file.
        /// </summary>
        protected internal void CopyFileInfo(FtpListEntryData Entry, SBFTPSServer.TElFTPSServerFileInfo Info) {
            Info.Name = Entry.Name;
            Info.Size = Entry.Size;

            int fileType = Entry.FileType;

            switch (fileType) {
                case 1:
                case 6:
                    Info.FileType = SBFTPSServer.TSBFTPSServerFileType.fstDirectory;
                    break;
                default:
                    // The empty branch falls through to the plain-file assignment below; only 5
                    // reaches the current-directory case.
                    if (fileType != 5) {
                    }
                    else {
                        Info.FileType = SBFTPSServer.TSBFTPSServerFileType.fstCurrentDirectory;
                        break;
                    }
                    Info.FileType = SBFTPSServer.TSBFTPSServerFileType.fstFile;
                    break;
            }

            // A zero creation time is replaced by the current UTC time, so a listing never shows
            // an unset creation date.
            if (!ValueUtilities.IsZeroDate(Entry.RawCreationTime)) {
                Info.CreationDate = Entry.RawCreationTime;
            }
            else {
                Info.CreationDate = SBDateUtils.__Global.DateTimeUtcNow();
            }
            Info.ModificationDate = Entry.RawModificationTime;
            // The attribute mask starts at 23 and gains 8 only when a modification time is set,
            // giving 31. A zero modification time is still copied into ModificationDate, but its
            // bit stays clear.
            Info.IncludedAttributes = 23;
            if (!ValueUtilities.IsZeroDate(Entry.RawModificationTime)) {
                Info.IncludedAttributes = Info.IncludedAttributes | 8;
            }
        }

        /// <summary>
        /// The library passes deny; the event works in terms of accept, so the value is negated on
        /// the way out and again on the way back. If deny arrives false and the handler clears
        /// accept, deny becomes true and the connection is refused.
        /// </summary>
        protected internal void OnBeforeNewConnection(object sender, string remoteAddress, int remotePort, ref bool deny) {
            if (EventSink != null) {
                bool[] accept = ValueUtilities.PackBool(!deny);
                EventSink.FireAccept(remoteAddress, remotePort, accept);
                deny = !ValueUtilities.UnpackBool(accept);
            }
        }

        /// <summary>
        /// Per-session security options are copied before Connect fires, so a session picks up
        /// whatever SecurityOptions held when it opened; later changes affect only new connections.
        /// </summary>
        protected internal void tsbSimpleFTPSServerNewConnectionEventCallback(object Sender, SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread Session) {
            Session.FTPSServer.SecurityOptions = SecurityOptions;

            if (EventSink != null) {
                EventSink.FireConnect(Session.SessionId, Session.Socket.RemoteIPAddress, Session.Socket.Port);
            }
        }

        /// <summary>
        /// The allow and details values are boxed so the application can change both. The library
        /// sees the changed values only after FireAuthAttempt returns.
        /// </summary>
        protected internal void OnAuthAttempt(object sender, string userName, string password, ref bool allow, ref string details) {
            FtpServerHost self = this;

            if (EventSink != null) {
                bool[] allowBox = ValueUtilities.PackBool(allow);
                string[] detailsBox = ValueUtilities.PackString(details);

                EventSink.FireAuthAttempt(self.GetSessionId(sender), userName, password, allowBox, detailsBox);
                allow = ValueUtilities.UnpackBool(allowBox);
                details = ValueUtilities.UnpackString(detailsBox);
            }
        }

        /// <summary>
        /// Setting ignore in the handler tells the library to skip its own processing of this
        /// command.
        /// </summary>
        protected internal void OnCommandReceived(object sender, string command, string parameters, ref bool ignore) {
            FtpServerHost self = this;

            if (EventSink != null) {
                bool[] ignoreBox = ValueUtilities.PackBool(ignore);

                EventSink.FireCommandReceived(self.GetSessionId(sender), command, parameters, ignoreBox);
                ignore = ValueUtilities.UnpackBool(ignoreBox);
            }
        }

        /// <summary>
        /// Only session-thread senders have a current directory; for any other sender an empty
        /// string is reported, and GetSessionId yields -1.
        /// </summary>
        protected internal void OnCommandProcessed(object sender, string command, int replyCode) {
            FtpServerHost self = this;
            string currentDirectory;

            if (EventSink != null) {
                if (sender is SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread) {
                    currentDirectory = (sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrentDirectory;
                }
                else {
                    currentDirectory = "";
                }
                EventSink.FireCommandProcessed(self.GetSessionId(sender), currentDirectory, command, replyCode);
            }
        }

        /// <summary>
        /// Both the numeric code and the reply text may be rewritten by the handler before the
        /// library sends them.
        /// </summary>
        protected internal void OnBeforeSendReply(object sender, ref int code, ref string reply, string command) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(code);
                string[] replyBox = ValueUtilities.PackString(reply);

                EventSink.FireBeforeSendReply(self.GetSessionId(sender), codeBox, replyBox, command);
                code = ValueUtilities.UnpackInt(codeBox);
                reply = ValueUtilities.UnpackString(replyBox);
            }
        }

        protected internal void tsbSimpleFTPSServerCloseConnectionEventCallback(object Sender, SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread Session) {
            if (EventSink != null) {
                EventSink.FireDisconnect(Session.SessionId);
            }
        }

        /// <summary>
        /// Errors that are not of the library's own exception type are reported under one fixed
        /// code, so a handler cannot tell those causes apart by code alone. The two flag arguments
        /// are always passed as true and false.
        /// </summary>
        protected internal void OnSessionException(object sender, System.Exception error) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int errorCode;

                if (((error as object) is SBBaseClasses.ESecureBlackboxError)) {
                    errorCode = (error as SBBaseClasses.ESecureBlackboxError).ErrorCode;
                }
                else {
                    errorCode = 1048585;
                }
                EventSink.FireError(self.GetSessionId(sender), errorCode, true, false, error.Message);
            }
        }

        /// <summary>
        /// The library's action value goes through StreamUtils.NormalizeMode before the event and
        /// through NormalizeFlag after it. The application therefore sees and returns values in the
        /// component's own scale, not the library's. The same conversion pair is used by each of
        /// the Before handlers that follow.
        /// </summary>
        protected internal void OnBeforeMakeDirectory(object sender, string path, ref int action) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] actionBox = ValueUtilities.PackInt(StreamUtils.NormalizeMode(action));
                self.EventSink.FireBeforeCreateDirectory(self.GetSessionId(sender), path, actionBox);
                action = StreamUtils.NormalizeFlag(ValueUtilities.UnpackInt(actionBox));
            }
        }

        protected internal void OnBeforeRemoveDirectory(object sender, string path, ref int action) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] actionBox = ValueUtilities.PackInt(StreamUtils.NormalizeMode(action));
                self.EventSink.FireBeforeRemoveDirectory(self.GetSessionId(sender), path, actionBox);
                action = StreamUtils.NormalizeFlag(ValueUtilities.UnpackInt(actionBox));
            }
        }

        protected internal void OnBeforeChangeDirectory(object sender, string path, ref int action) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] actionBox = ValueUtilities.PackInt(StreamUtils.NormalizeMode(action));
                self.EventSink.FireBeforeChangeDirectory(self.GetSessionId(sender), path, actionBox);
                action = StreamUtils.NormalizeFlag(ValueUtilities.UnpackInt(actionBox));
            }
        }

        /// <summary>
        /// Fired before a directory listing; the event name used toward the application is
        /// BeforeFind.
        /// </summary>
        protected internal void OnBeforeFileList(object sender, string path, ref int action) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] actionBox = ValueUtilities.PackInt(StreamUtils.NormalizeMode(action));
                self.EventSink.FireBeforeFind(self.GetSessionId(sender), path, actionBox);
                action = StreamUtils.NormalizeFlag(ValueUtilities.UnpackInt(actionBox));
            }
        }

        /// <summary>
        /// The application-side event name is BeforeRequestAttributes; path is forwarded as
        /// received.
        /// </summary>
        protected internal void OnBeforeRequestFileInfo(object sender, string path, ref int action) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] actionBox = ValueUtilities.PackInt(StreamUtils.NormalizeMode(action));
                self.EventSink.FireBeforeRequestAttributes(self.GetSessionId(sender), path, actionBox);
                action = StreamUtils.NormalizeFlag(ValueUtilities.UnpackInt(actionBox));
            }
        }

        /// <summary>
        /// restartAt is forwarded as received, so the handler can see a resumed download's starting
        /// offset before deciding the action.
        /// </summary>
        protected internal void OnBeforeFileRetrieve(object sender, string path, long restartAt, ref int action) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] actionBox = ValueUtilities.PackInt(StreamUtils.NormalizeMode(action));
                self.EventSink.FireBeforeDownloadFile(self.GetSessionId(sender), path, restartAt, actionBox);
                action = StreamUtils.NormalizeFlag(ValueUtilities.UnpackInt(actionBox));
            }
        }

        /// <summary>
        /// The append flag and restart offset both reach the handler, so it can treat a resumed
        /// upload differently from an append.
        /// </summary>
        protected internal void OnBeforeFileStore(object sender, string path, long restartAt, bool append, ref int action) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] actionBox = ValueUtilities.PackInt(StreamUtils.NormalizeMode(action));
                self.EventSink.FireBeforeUploadFile(self.GetSessionId(sender), path, restartAt, append, actionBox);
                action = StreamUtils.NormalizeFlag(ValueUtilities.UnpackInt(actionBox));
            }
        }

        protected internal void OnBeforeRemoveFile(object sender, string path, ref int action) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] actionBox = ValueUtilities.PackInt(StreamUtils.NormalizeMode(action));
                self.EventSink.FireBeforeRemoveFile(self.GetSessionId(sender), path, actionBox);
                action = StreamUtils.NormalizeFlag(ValueUtilities.UnpackInt(actionBox));
            }
        }

        /// <summary>
        /// Both old and new paths are forwarded; the handler's action covers the whole rename.
        /// </summary>
        protected internal void OnBeforeFileRename(object sender, string oldPath, string newPath, ref int action) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] actionBox = ValueUtilities.PackInt(StreamUtils.NormalizeMode(action));
                self.EventSink.FireBeforeRenameFile(self.GetSessionId(sender), oldPath, newPath, actionBox);
                action = StreamUtils.NormalizeFlag(ValueUtilities.UnpackInt(actionBox));
            }
        }

        /// <summary>
        /// The library's error code goes through StreamUtils.ToStatusCode before the event and
        /// through ToWin32ErrorCode after it. The path is boxed as well, so the handler can
        /// redirect the operation to another path. The same pattern is used by the handlers that
        /// follow.
        /// </summary>
        protected internal void OnMakeDirectory(object sender, ref string path, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));
                string[] pathBox = ValueUtilities.PackString(path);

                self.EventSink.FireCreateDirectory(self.GetSessionId(sender), pathBox, codeBox);
                errorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
                path = ValueUtilities.UnpackString(pathBox);
            }
        }

        protected internal void OnRemoveDirectory(object sender, ref string path, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));
                string[] pathBox = ValueUtilities.PackString(path);

                self.EventSink.FireRemoveDirectory(self.GetSessionId(sender), pathBox, codeBox);
                errorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
                path = ValueUtilities.UnpackString(pathBox);
            }
        }

        protected internal void OnChangeDirectory(object sender, ref string path, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));
                string[] pathBox = ValueUtilities.PackString(path);

                self.EventSink.FireChangeDirectory(self.GetSessionId(sender), pathBox, codeBox);
                errorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
                path = ValueUtilities.UnpackString(pathBox);
            }
        }

        /// <summary>
        /// Starts a listing: the application sees FindInit and may rewrite the path. Each item is
        /// then pulled through the file-list-item callback, and the listing ends with FindClose.
        /// </summary>
        protected internal void OnFileList(object sender, ref string path, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));
                string[] pathBox = ValueUtilities.PackString(path);

                self.EventSink.FireFindInit(self.GetSessionId(sender), pathBox, codeBox);
                errorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
                path = ValueUtilities.UnpackString(pathBox);
            }
        }

        /// <summary>
        /// Pulls one listing entry. FindNext fires, and the handler is expected to stage an entry
        /// and call SaveClientFileEntry for this connection before returning. If the returned code
        /// is 0 but nothing was filed, the item fails with a fixed error code.
        /// </summary>
        protected internal void tsbFTPSServerFileListItemEventCallback(object Sender, SBFTPSServer.TElFTPSServerFileInfo FileInfo, ref int ErrorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] Dummy = ValueUtilities.PackInt(StreamUtils.ToStatusCode(ErrorCode));

                try {
                    EventSink.FireFindNext(self.GetSessionId(Sender), Dummy);
                    ErrorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(Dummy));
                    if (ErrorCode == 0) {

                        // The entry is keyed by the same session ID and empty name that
                        // SaveClientFileEntry uses, so only the entry saved during this event is
                        // found.
                        FtpListEntryData Entry = ClientFiles.GetListeners(self.GetSessionId(Sender), "");

                        if (Entry != null) {
                            self.CopyFileInfo(Entry, FileInfo);
                        }
                        else {
                            ErrorCode = 103511;
                        }
                    }
                }
                finally {
                    // The cached entry is freed on every path, even when FindNext throws, so a
                    // stale entry never leaks into the next item.
                    ClientFiles.FreeEntry(self.GetSessionId(Sender), "");
                }
            }
        }

        /// <summary>
        /// Ends a listing; the handler may replace the closing error code.
        /// </summary>
        protected internal void OnFileListClose(object sender, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));

                self.EventSink.FireFindClose(self.GetSessionId(sender), codeBox);
                errorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
            }
        }

        /// <summary>
        /// Same staging contract as the list-item callback: RequestAttributes fires, then the entry
        /// saved for this connection is copied into FileInfo. When none was saved, the request
        /// fails with the fixed code, and the cache entry is freed in any case.
        /// </summary>
        protected internal void tsbFTPSServerRequestFileInfoEventCallback(object Sender, string Path, SBFTPSServer.TElFTPSServerFileInfo FileInfo, ref int ErrorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] Dummy = ValueUtilities.PackInt(StreamUtils.ToStatusCode(ErrorCode));
                try {
                    EventSink.FireRequestAttributes(self.GetSessionId(Sender), Path, Dummy);
                    ErrorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(Dummy));
                    if (ErrorCode == 0) {

                        FtpListEntryData Entry = ClientFiles.GetListeners(self.GetSessionId(Sender), "");

                        if (Entry != null) {
                            self.CopyFileInfo(Entry, FileInfo);
                        }
                        else {
                            ErrorCode = 103511;
                        }
                    }
                }
                finally {
                    ClientFiles.FreeEntry(self.GetSessionId(Sender), "");
                }
            }
        }

        /// <summary>
        /// Fired when a download is about to be served from the application; the handler's returned
        /// code decides whether it proceeds.
        /// </summary>
        protected internal void OnFileRetrieve(object sender, string path, long restartAt, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));

                self.EventSink.FireDownloadFile(self.GetSessionId(sender), path, restartAt, codeBox);
                errorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
            }
        }

        protected internal void OnFileStore(object sender, string path, long restartAt, bool append, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));

                self.EventSink.FireUploadFile(self.GetSessionId(sender), path, restartAt, append, codeBox);
                errorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
            }
        }

        /// <summary>
        /// Supplies file data to the library. The handler is given the requested count and should
        /// call SetConnBuffer. Status 7 is treated as end of data: zero bytes with code 0.
        /// Otherwise the whole stored buffer is copied into buffer, and a missing buffer gives 0
        /// bytes.
        /// </summary>
        protected internal void OnReadFile(object sender, ref byte[] buffer, int count, out int bytesRead, ref int errorCode) {
            FtpServerHost self = this;

            // bytesRead is set first because it is an out parameter, and the no-sink path must
            // return 0 as well.
            bytesRead = 0;
            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));

                try {
                    self.EventSink.FireReadFile(self.GetSessionId(sender), count, codeBox);

                    int status = ValueUtilities.UnpackInt(codeBox);

                    if (status == 7) {
                        bytesRead = 0;
                        errorCode = 0;
                    }
                    else {

                        byte[] Data = self.ConnectionBuffers.GetArray(self.GetSessionId(sender), "");
                        int dataLength;

                        if (Data != null) {
                            // bytesRead is the stored buffer's full length, not count, so the
                            // handler should store no more than count bytes. For example, with
                            // count 4096 and 1000 bytes stored, 1000 are copied.
                            dataLength = Data.Length;
                        }
                        else {
                            dataLength = 0;
                        }
                        bytesRead = dataLength;
                        SBBufferUtils.__Global.SBMove(Data, 0, buffer, 0, bytesRead);
                        errorCode = StreamUtils.ToWin32ErrorCode(status);
                    }
                }
                finally {
                    // The buffer is removed even when the handler throws, so the next read never
                    // sees old data.
                    self.ConnectionBuffers.RemoveEntries(self.GetSessionId(sender), "");
                }
            }
        }

        /// <summary>
        /// Hands uploaded data to the application. The bytes are stored for this connection before
        /// WriteFile fires, so the handler can fetch them with GetConnBuffer. They are removed
        /// afterwards whether or not the handler throws.
        /// </summary>
        protected internal void OnWriteFile(object sender, byte[] data, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));
                int Len;

                if (data != null) {
                    Len = data.Length;
                }
                else {
                    Len = 0;
                }
                self.ConnectionBuffers.StoreArraySegment(self.GetSessionId(sender), "", data, 0, Len);
                try {
                    self.EventSink.FireWriteFile(self.GetSessionId(sender), codeBox);
                }
                finally {
                    self.ConnectionBuffers.RemoveEntries(self.GetSessionId(sender), "");
                }
                // The code is read back only after cleanup; if FireWriteFile throws, errorCode is
                // left unchanged and the exception propagates.
                errorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
            }
        }

        /// <summary>
        /// Progress goes out twice: as a Notification with a
        /// "ConnectionID=..;Path=..;Progress=..;Total=.." string, and as a typed event. CurrOpType
        /// 1 means download and 2 upload; any other type sends nothing.
        /// </summary>
        protected internal void OnTransferProgress(object sender, long progress, long total, ref bool cancel) {
            FtpServerHost self = this;

            if (((EventSink != null) && (sender is SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread))) {
                string notification;

                notification = ((("ConnectionID=" + ValueUtilities.LongToString(self.GetSessionId(sender))) + ";Path=") + (sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpFilename) + ";Progress=" + ValueUtilities.LongToString(progress) + ";Total=" + ValueUtilities.LongToString(total);

                switch ((sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpType) {
                    case 1:
                        self.EventSink.FireNotification("DownloadProgress", notification);
                        self.EventSink.FireDownloadProgress(self.GetSessionId(sender), (sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpFilename, progress, total);
                        break;
                    case 2:
                        self.EventSink.FireNotification("UploadProgress", notification);
                        self.EventSink.FireUploadProgress(self.GetSessionId(sender), (sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpFilename, progress, total);
                        break;
                }
            }
        }

        /// <summary>
        /// Lets the handler replace the code the library reports for a finished transfer.
        /// </summary>
        protected internal void OnTransferCompleted(object sender, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));

                self.EventSink.FireTransferCompleted(self.GetSessionId(sender), codeBox);
                errorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
            }
        }

        /// <summary>
        /// Fired to remove a file; the application's returned code is passed back to the library.
        /// </summary>
        protected internal void OnRemoveFile(object sender, string path, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));

                self.EventSink.FireRemoveFile(self.GetSessionId(sender), path, codeBox);
                errorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
            }
        }

        /// <summary>
        /// Both paths go to the application; the rename outcome is whatever code the handler
        /// leaves.
        /// </summary>
        protected internal void OnFileRename(object sender, string oldPath, string newPath, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));

                self.EventSink.FireRenameFile(self.GetSessionId(sender), oldPath, newPath, codeBox);
                errorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
            }
        }

        /// <summary>
        /// Result handlers like this one report the outcome after the operation; the handler may
        /// still replace the code the library continues with.
        /// </summary>
        protected internal void OnMakeDirectoryResult(object sender, string path, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));

                self.EventSink.FireAfterCreateDirectory(self.GetSessionId(sender), path, codeBox);
                errorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
            }
        }

        protected internal void OnRemoveDirectoryResult(object sender, string path, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));

                self.EventSink.FireAfterRemoveDirectory(self.GetSessionId(sender), path, codeBox);
                errorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
            }
        }

        protected internal void OnChangeDirectoryResult(object sender, string path, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));

                self.EventSink.FireAfterChangeDirectory(self.GetSessionId(sender), path, codeBox);
                errorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
            }
        }

        protected internal void tsbFTPSServerRequestFileInfoResultEventCallback(object Sender, string Path, SBFTPSServer.TElFTPSServerFileInfo FileInfo, ref int ErrorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(ErrorCode));

                self.EventSink.FireAfterRequestAttributes(self.GetSessionId(Sender), Path, codeBox);
                ErrorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
            }
        }

        /// <summary>
        /// Marks the start of a download. It sends a "ConnectionID=..;Path=.." notification
        /// followed by DownloadBegin; errorCode is neither shown to the handler nor changed.
        /// </summary>
        protected internal void OnFileRetrieveResult(object sender, string path, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                string notification;

                notification = ("ConnectionID=" + ValueUtilities.LongToString(self.GetSessionId(sender))) + ";Path=" + path;
                self.EventSink.FireNotification("DownloadBegin", notification);
                self.EventSink.FireDownloadBegin(self.GetSessionId(sender), path);
            }
        }

        /// <summary>
        /// Upload counterpart of OnFileRetrieveResult: an UploadBegin notification and event, with
        /// errorCode left as the library set it.
        /// </summary>
        protected internal void OnFileStoreResult(object sender, string path, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                string notification;

                notification = ("ConnectionID=" + ValueUtilities.LongToString(self.GetSessionId(sender))) + ";Path=" + path;
                self.EventSink.FireNotification("UploadBegin", notification);
                self.EventSink.FireUploadBegin(self.GetSessionId(sender), path);
            }
        }

        /// <summary>
        /// Sends the End notification and typed event for the session's current operation, chosen
        /// by CurrOpType the same way as in OnTransferProgress.
        /// </summary>
        protected internal void OnTransferCompletedResult(object sender) {
            FtpServerHost self = this;

            if (((EventSink != null) && (sender is SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread))) {
                string notification;

                notification = ("ConnectionID=" + ValueUtilities.LongToString(self.GetSessionId(sender))) + ";Path=" + (sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpFilename;

                switch ((sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpType) {
                    case 1:
                        self.EventSink.FireNotification("DownloadEnd", notification);
                        self.EventSink.FireDownloadEnd(self.GetSessionId(sender), (sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpFilename);
                        break;
                    case 2:
                        self.EventSink.FireNotification("UploadEnd", notification);
                        self.EventSink.FireUploadEnd(self.GetSessionId(sender), (sender as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpFilename);
                        break;
                }
            }
        }

        protected internal void OnRemoveFileResult(object sender, string path, ref int errorCode) {
            FtpServerHost self = this;

            if (EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));

                self.EventSink.FireAfterRemoveFile(self.GetSessionId(sender), path, codeBox);
                errorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
            }
        }

        protected internal void OnFileRenameResult(object sender, string oldPath, string newPath, ref int errorCode) {
            FtpServerHost self = this;

            if (self.EventSink != null) {
                int[] codeBox = ValueUtilities.PackInt(StreamUtils.ToStatusCode(errorCode));

                self.EventSink.FireAfterRenameFile(self.GetSessionId(sender), oldPath, newPath, codeBox);
                errorCode = StreamUtils.ToWin32ErrorCode(ValueUtilities.UnpackInt(codeBox));
            }
        }

        /// <summary>
        /// Only the end-entity certificate is sent to the application. That covers a certificate
        /// with no chain, or one that is the chain's first element; every other chain member is
        /// marked valid here. Acceptance defaults to false, so without a sink, or if the handler
        /// leaves it alone, the certificate is invalid.
        /// </summary>
        protected internal void tsbFTPSServerCertificateValidateEventCallback(object Sender, SBX509.TElX509Certificate X509Certificate, bool IsDataChanel, ref SBX509.TSBCertificateValidity Validity, ref int Reason) {
            FtpServerHost self = this;

            if ((X509Certificate.Chain != null) ? X509Certificate.Chain[0].Equals(X509Certificate) : true) {
                bool[] acceptBox = ValueUtilities.PackBool(false);

                if (EventSink != null) {
                    // ActiveChannel is switched to match the channel being validated, so a
                    // PinClient call from inside the handler reads that channel. It is restored
                    // afterwards, though not if the handler throws.
                    int savedChannel = ActiveChannel;

                    if (IsDataChanel) {
                        ActiveChannel = 1;
                    }
                    else {
                        ActiveChannel = 0;
                    }
                    EventSink.FireTLSCertValidate(self.GetSessionId(Sender), acceptBox);
                    ActiveChannel = savedChannel;
                }
                if (ValueUtilities.UnpackBool(acceptBox)) {
                    Validity = SBX509.TSBCertificateValidity.cvOk;
                }
                else {
                    Validity = SBX509.TSBCertificateValidity.cvInvalid;
                }
            }
            else {
                Validity = SBX509.TSBCertificateValidity.cvOk;
            }
        }


        /// <summary>
        /// Hooked only when RemoteSigning.Build is 2 (StartServer). The hash bytes go out as a
        /// string, together with the hash algorithm name and a semicolon-separated parameter
        /// string. The signature comes back as a string and is converted to bytes. Any exception
        /// gives an empty signature instead of propagating.
        /// </summary>
        protected internal virtual void tsbsimpleSslServerRemoteSignEventCallback(object Sender, long ConnectionID, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Hash, ref byte[] SignedHash) {
            if (EventSink != null) {
                try {

                    string RawHash = ValueUtilities.BytesToString(Hash, 0, (Hash == null) ? 0 : Hash.Length);
                    string HashAlgorithmStr;
                    string CryptoParams = "";

                    if (Crypto != null) {
                        HashAlgorithmStr = CryptoHelpers.GetHashAlgorithmName(Crypto.HashAlgorithm);

                        // Parameters begin with InputIsHash, and RSA keys add Scheme. For example,
                        // a PSS key with InputIsHash set yields
                        // "InputIsHash=1;Scheme=PSS;SaltSize=..;TrailerField=..;MGFAlgorithm=..;StrLabel=..".
                        // An RSA key whose type is neither SSL3 nor PSS is reported as PKCS1.
                        if (Crypto.InputIsHash) {
                            CryptoParams = "InputIsHash=1";
                        }
                        else {
                            CryptoParams = "InputIsHash=0";
                        }
                        if ((Crypto as object) is SBPublicKeyCrypto.TElRSAPublicKeyCrypto) {
                            if ((Crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType == SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktSSL3) {
                                CryptoParams = CryptoParams + ";Scheme=SSL3";
                            }
                            else if ((Crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType == SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS) {
                                CryptoParams = CryptoParams + ";Scheme=PSS;SaltSize=" + ValueUtilities.IntToString((Crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).SaltSize) + ";TrailerField=" + ValueUtilities.IntToString((Crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).TrailerField) + ";MGFAlgorithm=" + ValueUtilities.IntToString((Crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).MGFAlgorithm) + ";StrLabel=" + (Crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).StrLabel;
                            }
                            else {
                                CryptoParams = CryptoParams + ";Scheme=PKCS1";
                            }
                        }
                    }
                    else {
                        // With no crypto object, both the algorithm name and the parameters stay
                        // empty.
                        HashAlgorithmStr = "";
                    }

                    string[] Dummy = ValueUtilities.PackString("");

                    EventSink.FireExternalSign(ConnectionID, "", HashAlgorithmStr, CryptoParams, RawHash, Dummy);
                    SignedHash = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(Dummy));
                }
                catch (System.Exception) {
                    SignedHash = SBUtils.__Global.EmptyArray();
                }
            }
        }

        /// <summary>
        /// Decryption reuses the ExternalSign event, told apart by the "decrypt" operation name and
        /// an empty hash algorithm. RSA keys are described as PKCS1 and all others get empty
        /// parameters. On any exception, DecryptedData becomes an empty array.
        /// </summary>
        protected internal virtual void tsbsimpleSslServerRemoteDecryptEventCallback(object Sender, long ConnectionID, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Data, ref byte[] DecryptedData) {
            if (EventSink != null) {
                try {

                    string RawHash = ValueUtilities.BytesToString(Data, 0, (Data == null) ? 0 : Data.Length);
                    string CryptoParams;

                    if ((Crypto as object) is SBPublicKeyCrypto.TElRSAPublicKeyCrypto) {
                        CryptoParams = "Scheme=PKCS1";
                    }
                    else {
                        CryptoParams = "";
                    }
                    string[] Dummy = ValueUtilities.PackString("");

                    EventSink.FireExternalSign(ConnectionID, "decrypt", "", CryptoParams, RawHash, Dummy);
                    DecryptedData = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(Dummy));
                }
                catch (System.Exception) {
                    DecryptedData = SBUtils.__Global.EmptyArray();
                }
            }
        }

        /// <summary>
        /// Reported only as a Notification whose value is "host:port".
        /// </summary>
        protected internal void OnListeningStarted(object sender, string host, int port) {
            if (EventSink != null) {
                EventSink.FireNotification("ListeningStarted", (host + ":") + ValueUtilities.IntToString(port));
            }
        }

        protected internal void OnListeningStopped(object sender, string host, int port) {
            if (EventSink != null) {
                EventSink.FireNotification("ListeningStopped", (host + ":") + ValueUtilities.IntToString(port));
            }
        }

        /// <summary>
        /// Maps any event sender to its session ID. Senders that are not session threads, such as
        /// server-level events, map to -1.
        /// </summary>
        protected internal long GetSessionId(object session) {
            long sessionId;

            if ((session is SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread)) {
                sessionId = (session as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).SessionId;
            }
            else {
                sessionId = -1L;
            }
            return sessionId;
        }

        /// <summary>
        /// Reads FServer directly; assumes InitializeServer has already run, as it does in the
        /// constructor.
        /// </summary>
        public bool IsActive() {
            bool result;

            result = FServer.Active;
            return result;
        }

        public CertificateList2 GetCertificateSource() {
            CertificateList2 result = CertificateSource;
            return result;
        }
        /// <summary>
        /// Copies the given list's certificates into the internal ServerCertificates, so later
        /// edits to the caller's list are not seen. Passing the current CertificateSource again
        /// does nothing; passing null empties the internal list.
        /// </summary>
        public void SetCertificateSource(CertificateList2 value) {
            if ((object)value != (object)CertificateSource) {
                if (StreamUtils.IsNotNull(value)) {
                    ServerCertificates.CopyFrom((ObjectCollection)value);
                    CertificateSource = ServerCertificates;
                }
                else {
                    ServerCertificates.Clear();
                    CertificateSource = null;
                }
            }
        }

        /// <summary>
        /// This and the following pass-through accessors store nothing locally. Values set here are
        /// lost when InitializeServer replaces FServer.
        /// </summary>
        public string GetHost() {
            string result;

            result = FServer.Host;
            return result;
        }
        public void SetHost(string value) {
            FServer.Host = value;
        }

        public string GetPassiveModeHost() {
            string result;

            result = FServer.PassiveModeHost;
            return result;
        }
        public void SetPassiveModeHost(string value) {
            FServer.PassiveModeHost = value;
        }

        public string GetDataHost() {
            string result;

            result = FServer.DataHost;
            return result;
        }
        public void SetDataHost(string value) {
            FServer.DataHost = value;
        }

        public int GetPort() {
            int result;

            result = FServer.Port;
            return result;
        }
        public void SetPort(int value) {
            FServer.Port = value;
        }

        public int GetDataPortRangeFrom() {
            int result;

            result = FServer.DataPortRangeFrom;
            return result;
        }
        public void SetDataPortRangeFrom(int value) {
            FServer.DataPortRangeFrom = value;
        }

        public int GetDataPortRangeTo() {
            int result;

            result = FServer.DataPortRangeTo;
            return result;
        }
        public void SetDataPortRangeTo(int value) {
            FServer.DataPortRangeTo = value;
        }

        public int GetSessionTimeout() {
            int result;

            result = FServer.SessionTimeout;
            return result;
        }
        public void SetSessionTimeout(int value) {
            FServer.SessionTimeout = value;
        }

        public int GetHandshakeTimeout() {
            int result;

            result = FServer.HandshakeTimeout;
            return result;
        }
        public void SetHandshakeTimeout(int value) {
            FServer.HandshakeTimeout = value;
        }

        public string GetRootDirectory() {
            string result;

            result = FServer.RootDirectory;
            return result;
        }
        public void SetRootDirectory(string value) {
            FServer.RootDirectory = value;
        }

        public bool GetReadOnly() {
            bool result;

            result = FServer.ReadOnly;
            return result;
        }
        public void SetReadOnly(bool value) {
            FServer.ReadOnly = value;
        }

        public bool GetAllowAnonymous() {
            bool result;

            result = FServer.AllowAnonymous;
            return result;
        }
        public void SetAllowAnonymous(bool value) {
            FServer.AllowAnonymous = value;
        }

        public bool GetImplicitSsl() {
            bool result;

            result = FServer.ImplicitSSL;
            return result;
        }
        public void SetImplicitSsl(bool value) {
            FServer.ImplicitSSL = value;
        }

        public bool GetUseUtf8() {
            bool result;

            result = FServer.UseUTF8;
            return result;
        }
        public void SetUseUtf8(bool value) {
            FServer.UseUTF8 = value;
        }

        public UserCollection GetUserSource() {
            UserCollection result = UserSource;

            return result;
        }
        /// <summary>
        /// Same contract as SetCertificateSource: users are copied into Users. Because Users is the
        /// list that notifies FServer, the copy may be mirrored to a running server through
        /// OnUserListChanged.
        /// </summary>
        public void SetUserSource(UserCollection value) {
            if ((object)value != (object)UserSource) {
                if (StreamUtils.IsNotNull(value)) {
                    Users.CopyFrom((ObjectCollection)value);
                    UserSource = Users;
                }
                else {
                    Users.Clear();
                    UserSource = null;
                }
            }
        }

        /// <summary>
        /// Returns the live settings object; StartServer reads its speed limits and IPv6 flag, so
        /// edits made after start are not applied.
        /// </summary>
        public SocketSettingsStore GetSettings() {
            SocketSettingsStore result = Settings;

            return result;
        }

        /// <summary>
        /// Returns the ServerConfigurator as its TlsSettingsData type; StartServer applies it to
        /// the lower-level server and reads its TLSMode.
        /// </summary>
        public TlsSettingsData GetLowLevelOptions() {
            TlsSettingsData result = LowLevelOptions;

            return result;
        }

        public FtpListEntryData GetClientFileEntry() {
            FtpListEntryData result = ClientFileEntry;

            return result;
        }
        /// <summary>
        /// Replaces the staging entry with a new copy of value, so the caller keeps ownership of
        /// its own object. Passing null leaves ClientFileEntry null after disposing the old one.
        /// </summary>
        public void AssignClientFileEntry(FtpListEntryData value) {
            object obj;

            obj = ClientFileEntry;
            ValueUtilities.DisposeAndNull(ref obj);
            ClientFileEntry = ((FtpListEntryData)obj);

            if (StreamUtils.IsNotNull(value)) {
                ClientFileEntry = new FtpListEntryData();
                ClientFileEntry.CopyFrom((CloneableItem)value);
            }
        }

        public int GetSecurityOptions() {
            int result;

            result = SecurityOptions;
            return result;
        }
        /// <summary>
        /// Keeps bits 1, 2, 4, 8, 16 and 32 and drops everything else. For example, 70 (64+4+2) is
        /// stored as 6, and a negative value keeps only its low six bits.
        /// </summary>
        public void SetSecurityOptions(int value) {
            int options;

            options = 0;
            if ((value & 1) != 0) {
                options |= 1;
            }
            if ((value & 2) != 0) {
                options |= 2;
            }
            if ((value & 4) != 0) {
                options |= 4;
            }
            if ((value & 8) != 0) {
                options |= 8;
            }
            if ((value & 16) != 0) {
                options |= 16;
            }
            if ((value & 32) != 0) {
                options |= 32;
            }
            SecurityOptions = options;
        }
        /// <summary>
        /// Any value other than 1 selects the control channel (0).
        /// </summary>
        public void SetActiveChannel(int value) {
            if (value == 1) {
                ActiveChannel = 1;
            }
            else {
                ActiveChannel = 0;
            }
        }

        public ExternalCryptoSettings GetRemoteSigning() {
            ExternalCryptoSettings result = RemoteSigning;
            return result;
        }
        public ConnectionInfoCore GetPinnedClient() {
            ConnectionInfoCore result = PinnedClient;
            return result;
        }
        public CertificateList2 GetPinnedCertificates() {
            CertificateList2 result = PinnedCertificates;
            return result;
        }
        /// <summary>
        /// Turns user-list change notifications on or off. Turning them on also triggers a full
        /// rebuild of the server's user list, which takes effect only if the server is active.
        /// </summary>
        public void SetRefreshUsers(bool value) {
            FtpServerHost self = this;

            Users.NotificationsEnabled = value;
            if (value) {
                self.OnUserListChanged(Users, -1, "", 0);
            }
        }

        /// <summary>
        /// Reads a server message for a name like "MessageTable[550,x]". The 13-character prefix is
        /// removed, giving "550,x]", then the trailing bracket, giving "550,x". The comma splits
        /// this into command "550" and parameter "x". "greeting" selects the greeting text. Any
        /// other command that does not parse as a number throws, and so does a literal -1, which
        /// the parser's default cannot be told apart from.
        /// </summary>
        public string GetMessage(string name) {
            string result;
            string Command;
            string Param;
            int commaPos;
            long code;

            result = "";
            if (FServer == null) {
                return result;
            }
            if (!SBStrUtils.__Global.StringStartsWith(name, "MessageTable[")) {
                return result;
            }
            // 13 is the length of "MessageTable[", the prefix checked just above.
            Command = SBStrUtils.__Global.StringSubstring(name, 13);
            if (SBStrUtils.__Global.StringEndsWith(Command, new string(']', 1))) {
                int length;

                if (Command != null) {
                    length = Command.Length;
                }
                else {
                    length = 0;
                }
                Command = SBStrUtils.__Global.StringSubstring(Command, 0, length - 1);
            }
            commaPos = SBStrUtils.__Global.StringIndexOf(Command, ',');
            if (commaPos >= 0) {
                Param = SBStrUtils.__Global.StringSubstring(Command, commaPos + 1);
                // commaPos - 0 is simply commaPos, so the command is everything before the first
                // comma and the parameter everything after it.
                Command = SBStrUtils.__Global.StringSubstring(Command, 0, commaPos - 0);
            }
            else {
                Param = "";
            }
            if (SBStrUtils.__Global.StringEquals(Command, "greeting")) {
                result = FServer.MessageTable.Greeting;
            }
            else {
                code = ValueUtilities.ParseLongOrDefault(Command, -1L);
                if (code == -1L) {
                    ValueUtilities.ThrowWithCode(1048577, "Invalid command code");
                }
                result = FServer.MessageTable.GetMessage((int)code, Param);
            }
            return result;
        }
        /// <summary>
        /// Parses the name exactly as GetMessage does, then stores value as the greeting or as the
        /// numbered message with its parameter. It does nothing when FServer is null or the prefix
        /// is missing.
        /// </summary>
        public void SetMessage(string name, string value) {
            string Command;
            string Param;
            int commaPos;
            int code;

            if (FServer == null) {
                return;
            }
            if (!SBStrUtils.__Global.StringStartsWith(name, "MessageTable[")) {
                return;
            }
            Command = SBStrUtils.__Global.StringSubstring(name, 13);
            if (SBStrUtils.__Global.StringEndsWith(Command, new string(']', 1))) {
                int length;

                if (Command != null) {
                    length = Command.Length;
                }
                else {
                    length = 0;
                }
                Command = SBStrUtils.__Global.StringSubstring(Command, 0, length - 1);
            }
            commaPos = SBStrUtils.__Global.StringIndexOf(Command, ',');
            if (commaPos >= 0) {
                Param = SBStrUtils.__Global.StringSubstring(Command, commaPos + 1);
                Command = SBStrUtils.__Global.StringSubstring(Command, 0, commaPos - 0);
            }
            else {
                Param = "";
            }
            if (SBStrUtils.__Global.StringEquals(Command, "greeting")) {
                FServer.MessageTable.Greeting = value;
            }
            else {
                // The parsed long is cast to int before the -1 check, so very large numbers are
                // truncated rather than rejected.
                code = (int)ValueUtilities.ParseLongOrDefault(Command, -1L);
                if (code == -1) {
                    ValueUtilities.ThrowWithCode(1048577, "Invalid command code");
                }
                FServer.MessageTable.SetMessage(code, value, Param);
            }
        }
        /// <summary>
        /// Config names are compared case-insensitively and checked in order. Names this class does
        /// not handle fall through to base.GetConfig. Numbers and booleans go out through the
        /// factory converter.
        /// </summary>
        protected internal override string GetConfig(string name) {
            FtpServerHost self = this;

            int bracketPos;
            long logIndex;
            string result;

            if (ValueUtilities.EqualsIgnoreCase(name, "SecurityOptions")) {
                result = self.GetConverter().FormatLong(this.GetSecurityOptions());
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "DualStack")) {
                result = self.GetConverter().FormatBool(DualStack);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "ClientAuth")) {
                result = self.GetConverter().FormatLong(ClientAuth);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "ActiveChannel")) {
                result = self.GetConverter().FormatLong(ActiveChannel);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "RefreshUsers")) {
                result = self.GetConverter().FormatBool(Users.NotificationsEnabled);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "DataPortRangeFilter")) {
                result = self.GetConverter().FormatString(this.GetDataPortRangeFilter());
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "MessageTable[", true)) {
                result = self.GetConverter().FormatString(self.GetMessage(name));
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "ControlChannelLog[", true)) {
                // For "ControlChannelLog[3]" the bracket is at 17, so the substring starts at 18
                // with length 20-1-17-1 = 1, giving "3". Text that is not a number becomes -1
                // before it is passed to GetControlChannelLog.
                bracketPos = SBStrUtils.__Global.StringIndexOf(name, '[');
                logIndex = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(name, bracketPos + 1, ((name == null) ? 0 : name.Length) - 1 - bracketPos - 1)), -1);
                result = self.GetConverter().FormatString(FServer.GetControlChannelLog(logIndex));
            }
            else {
                result = base.GetConfig(name);
            }
            return result;
        }

        /// <summary>
        /// Mirrors GetConfig. SecurityOptions and ActiveChannel go through their setters, so they
        /// are masked or limited to 0 or 1. RefreshUsers can trigger a full user sync, and
        /// ControlChannelLog has no setter here and falls to the base class.
        /// </summary>
        protected internal override void SetConfig(string name, string value) {
            FtpServerHost self = this;

            if (ValueUtilities.EqualsIgnoreCase(name, "SecurityOptions")) {
                self.SetSecurityOptions(self.GetConverter().ParseIntValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "DualStack")) {
                DualStack = self.GetConverter().ParseBoolValue(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "ClientAuth")) {
                ClientAuth = self.GetConverter().ParseIntValue(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "ActiveChannel")) {
                self.SetActiveChannel(self.GetConverter().ParseIntValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "RefreshUsers")) {
                self.SetRefreshUsers(self.GetConverter().ParseBoolValue(value));
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "MessageTable[", true)) {
                self.SetMessage(name, self.GetConverter().FormatRaw(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "DataPortRangeFilter")) {
                self.SetDataPortRangeFilter(self.GetConverter().FormatRaw(value));
            }
            else {
                base.SetConfig(name, value);
            }
        }
        /// <summary>
        /// The base state is cleared first, then the server is rebuilt and every local collection
        /// is emptied.
        /// </summary>
        protected internal override void ClearState() {
            FtpServerHost self = this;

            base.ClearState();
            self.InitializeServer();
        }

        /// <summary>
        /// Creation order matters: the pool, lists and option objects are all built before
        /// InitializeServer, which attaches or clears them. Users' Changed handler is attached
        /// before that first clear.
        /// </summary>
        public FtpServerHost(object owner, object events) : base(owner, events) {
            FtpServerHost self = this;
            if (owner is IFtpServerEvents) {
                EventSink = (IFtpServerEvents)owner;
            }
            FServer = null;
            FSessionPool = new SBSessionPool.TElSessionPool();
            ServerCertificates = new CertificateList2();
            CertificateSource = ServerCertificates;
            Users = new UserCollection();
            // Unique names let DeleteUser and IndexOfName in OnUserListChanged identify one user
            // by name; StartServer copies this flag to FServer.Users.
            Users.UniqueUsernames = true;
            Users.NotificationsEnabled = true;
            Users.Changed += new UserChangeEvent(OnUserListChanged);
            UserSource = Users;
            Settings = new SocketSettingsStore();
            LowLevelOptions = new ServerConfigurator();
            ConnectionBuffers = new ArrayCache();
            ClientFiles = new ListingCache();
            RemoteSigning = new ExternalCryptoSettings();
            PinnedCertificates = new CertificateList2();
            PinnedClient = null;
            self.InitializeServer();
            // Called last, so the registrar is ensured only once a component has been fully built.
            RetrieverRegistrar.GetInstance().EnsureInitialized();
        }


        /// <summary>
        /// Disposes every owned object and nulls each field. FServer, which holds FSessionPool, is
        /// disposed before the pool; the base class is disposed last.
        /// </summary>
        public override void DisposeManaged() {
            object obj;

            obj = ConnectionBuffers;
            ValueUtilities.DisposeAndNull(ref obj);
            ConnectionBuffers = (ArrayCache)obj;
            obj = ClientFiles;
            ValueUtilities.DisposeAndNull(ref obj);
            ClientFiles = (ListingCache)obj;
            obj = Users;
            ValueUtilities.DisposeAndNull(ref obj);
            Users = (UserCollection)obj;
            obj = FNativeServerCertificates;
            ValueUtilities.DisposeAndNull(ref obj);
            FNativeServerCertificates = (SBCustomCertStorage.TElMemoryCertStorage)obj;
            obj = ServerCertificates;
            ValueUtilities.DisposeAndNull(ref obj);
            ServerCertificates = (CertificateList2)obj;
            obj = FServer;
            ValueUtilities.DisposeAndNull(ref obj);
            FServer = (SBSimpleFTPSServer.TElSimpleFTPSServer)obj;
            obj = FSessionPool;
            ValueUtilities.DisposeAndNull(ref obj);
            FSessionPool = (SBSessionPool.TElSessionPool)obj;
            obj = Settings;
            ValueUtilities.DisposeAndNull(ref obj);
            Settings = (SocketSettingsStore)obj;
            obj = LowLevelOptions;
            ValueUtilities.DisposeAndNull(ref obj);
            LowLevelOptions = (ServerConfigurator)obj;
            obj = RemoteSigning;
            ValueUtilities.DisposeAndNull(ref obj);
            RemoteSigning = (ExternalCryptoSettings)obj;
            obj = PinnedClient;
            ValueUtilities.DisposeAndNull(ref obj);
            PinnedClient = (ConnectionInfoCore)obj;
            obj = PinnedCertificates;
            ValueUtilities.DisposeAndNull(ref obj);
            PinnedCertificates = (CertificateList2)obj;
            base.DisposeManaged();
        }

        /// <summary>
        /// Both registration methods pass the shared factory instance; RegisterDescriptor itself
        /// only calls Open2 on the base ProviderFactory instance.
        /// </summary>
        public static void RegisterFactory() {
            RegisterDescriptor(FtpServerHost.FtpServerFactory.Instance85);
        }

        public static void UnregisterFactory() {
            UnregisterDescriptor(FtpServerHost.FtpServerFactory.Instance85);
        }


        [MethodInfo("Start")]
        public void StartServer() {
            FtpServerHost self = this;

            if (FServer.Active) {
                ValueUtilities.ThrowWithCode(1048579, "The server is already in active state");
            }
            FNativeServerCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            StorageCopier.CopyCertificates(ServerCertificates, FNativeServerCertificates, true);
            FServer.CertStorage = FNativeServerCertificates;
            FServer.Users.UniqueUsernames = Users.UniqueUsernames;
            FServer.Users.Clear();
            int i;

            int last = Users.Count - 1;
            i = 0;
            // Same exclusive-end loop as in OnUserListChanged: with zero users nothing is added.
            if (i <= last) {
                last++;
                do {
                    FServer.Users.AddUniversalUser(Users.GetUser(i).NativeUser);
                    i++;
                } while (i != last);
            }

            if (Settings.IncomingSpeedLimit > 0) {
                FServer.IncomingSpeedLimit = Settings.IncomingSpeedLimit;
            }

            if (Settings.OutgoingSpeedLimit > 0) {
                FServer.OutgoingSpeedLimit = Settings.OutgoingSpeedLimit;
            }
            FServer.UseIPv6 = Settings.UseIPv6;
            FServer.SocketSettings.DualStack = DualStack;
            // The low-level options are applied before the TLSMode checks below, so those checks
            // can still change SecurityOptions and ImplicitSSL.
            LowLevelOptions.ApplyForLowerLevelServer(FServer.TplServer);

            // TLSMode 1 clears bit 2 (AND with -3, which is all bits except 2). Mode 2 sets it
            // with explicit TLS, mode 3 sets it with implicit TLS, and any other mode leaves
            // FServer as configured.
            if (LowLevelOptions.TLSMode == 1) {
                FServer.SecurityOptions = FServer.SecurityOptions & -3;
            }
            else if (LowLevelOptions.TLSMode == 2) {
                FServer.SecurityOptions = FServer.SecurityOptions | 2;
                FServer.ImplicitSSL = false;
            }
            else if (LowLevelOptions.TLSMode == 3) {
                FServer.SecurityOptions = FServer.SecurityOptions | 2;
                FServer.ImplicitSSL = true;
            }

            if (ClientAuth == 0) {
                FServer.ClientAuthentication = false;
            }
            else {
                FServer.ClientAuthentication = true;

                if (ClientAuth == 1) {
                    FServer.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
                }
                else {
                    FServer.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
                }
            }

            // Remote signing handlers are attached on each start where Build is 2; certificate
            // index 0 is the one used for remote operations.
            if (self.GetRemoteSigning().Build == 2) {
                FServer.RemoteSigningParams.CertificateIndex = 0;
                FServer.OnRemoteSign += new SBSSLServer.TSBSimpleSSLServerRemoteSignEvent(tsbsimpleSslServerRemoteSignEventCallback);
                FServer.OnRemoteDecrypt += new SBSSLServer.TSBSimpleSSLServerRemoteDecryptEvent(tsbsimpleSslServerRemoteDecryptEventCallback);
            }

            try {
                // The intercept runs with the fully configured FServer just before Start, so it
                // can adjust anything set above.
                self.RaiseIntercept(0, "FTPServer.BeforeStartServer.FTPServer", FServer);
                FServer.Start();
            }
            catch (System.Exception ex) {
                // On failure the native certificate storage is released before the exception is
                // rethrown with "Operation failed", leaving FServer inactive so a later start can
                // build new storage.
                object obj = FNativeServerCertificates;
                ValueUtilities.DisposeAndNull(ref obj);
                FNativeServerCertificates = (SBCustomCertStorage.TElMemoryCertStorage)obj;
                StreamUtils.ThrowWithMessage(ex, "Operation failed");
            }
        }


        [MethodInfo("Stop")]
        public void StopServer() {
            if (!FServer.Active) {
                return;
            }
            try {
                FServer.Stop();
                object obj = FNativeServerCertificates;
                ValueUtilities.DisposeAndNull(ref obj);
                FNativeServerCertificates = (SBCustomCertStorage.TElMemoryCertStorage)obj;
            }
            catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Operation failed");
            }
        }


        [MethodInfo("GetConnBuffer")]
        public byte[] GetConnBuffer(long connectionId) {
            byte[] result = ConnectionBuffers.GetArray(connectionId, "");
            return result;
        }


        [MethodInfo("SetConnBuffer")]
        public void SetConnBuffer(long connectionId, byte[] value) {
            ConnectionBuffers.StoreArray(connectionId, "", value);
        }


        [MethodInfo("SetClientFileEntry")]
        public void SaveClientFileEntry(long connectionId) {
            ClientFiles.SetEntry(connectionId, "", ClientFileEntry);
        }


        [MethodInfo("PinClient")]
        public void PinClient(long connectionId) {
            if (!FServer.Active) {
                return;
            }

            SBSSLServer.TElSimpleSSLServerConnectionInfo ConnInfo = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
            SBCustomCertStorage.TElMemoryCertStorage CertList = new SBCustomCertStorage.TElMemoryCertStorage();
            SBX509.TElX509Certificate Cert;
            CertificateEntry objCert;
            byte[] certData;
            int i;
            int last;
            object obj;

            try {
                FServer.GetConnectionInfo(connectionId, (ActiveChannel == 1) ? true : false, ConnInfo, CertList);
                // The previous pinned client is disposed only after GetConnectionInfo succeeds; if
                // that call throws, the old pin stays in place.
                if (PinnedClient != null) {
                    obj = PinnedClient;
                    ValueUtilities.DisposeAndNull(ref obj);
                    PinnedClient = (ConnectionInfoCore)obj;
                }
                PinnedClient = new ConnectionInfoCore(connectionId, ConnInfo.Address, ConnInfo.Port);
                PinnedClient.Load(ConnInfo.ConnectionInfo);
                PinnedCertificates.Clear();
                last = CertList.Count - 1;
                i = 0;
                if (i <= last) {
                    last++;
                    do {
                        Cert = CertList[i];
                        // Each certificate is saved with format 1 and an empty password and
                        // wrapped as a new entry. A null buffer becomes a zero-length entry rather
                        // than being skipped.
                        certData = Cert.SaveToBuffer("", 1);
                        int certLength;

                        if (certData != null) {
                            certLength = certData.Length;
                        }
                        else {
                            certLength = 0;
                        }
                        objCert = new CertificateEntry(certData, 0, certLength);
                        PinnedCertificates.AppendReference(objCert);
                        i++;
                    } while (i != last);
                }
            }
            finally {
                obj = CertList;
                ValueUtilities.DisposeAndNull(ref obj);
                CertList = (SBCustomCertStorage.TElMemoryCertStorage)obj;
                obj = ConnInfo;
                ValueUtilities.DisposeAndNull(ref obj);
                ConnInfo = (SBSSLServer.TElSimpleSSLServerConnectionInfo)obj;
            }
        }


        [MethodInfo("DropClient")]
        public void DropClient(long connectionId, bool forced) {
            if (!FServer.Active) {
                return;
            }

            try {
                FServer.DropClient(connectionId, (forced) ? true : false);
            }
            catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Disconnect failed");
            }
        }


        [MethodInfo("ListClients")]
        public string ListClients() {
            SBStringList.TElStringList Clients;
            string result;

            result = "";

            Clients = new SBStringList.TElStringList();
            try {
                int i;

                FServer.ListClients(Clients);
                int last = Clients.Count - 1;
                i = 0;
                if (i <= last) {
                    last++;
                    do {
                        result = result + Clients[i] + "\r\n";
                        i++;
                    } while (i != last);
                }
            }
            finally {
                object obj = Clients;
                ValueUtilities.DisposeAndNull(ref obj);
                Clients = (SBStringList.TElStringList)obj;
            }
            return result;
        }


        public void ReservedHook() {

        }

        /// <summary>
        /// The shared factory instance also serves as this component's value converter for
        /// GetConfig and SetConfig.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter() {
            return FtpServerHost.FtpServerFactory.Instance85;
        }


        /// <summary>
        /// The descriptor argument is not used; only the base ProviderFactory instance's Open2 is
        /// called.
        /// </summary>
        public static void RegisterDescriptor(ComponentBase.ValueConverter descriptor) {
            ProviderSettings.ProviderFactory.Instance.Open2();
        }

        public static void UnregisterDescriptor(ComponentBase.ValueConverter descriptor) {
            ProviderSettings.ProviderFactory.Instance.Close2();
        }


        /// <summary>
        /// Factory that creates FtpServerHost components; the single Instance85 is built in the
        /// static constructor and also acts as the value converter.
        /// </summary>
        public class FtpServerFactory : ProviderSettings.ProviderFactory {
            public static readonly FtpServerHost.FtpServerFactory Instance85;

            protected internal FtpServerFactory() {
            }


            static FtpServerFactory() {
                Instance85 = new FtpServerHost.FtpServerFactory();
            }

            public override System.Type GetComponentType() {
                return typeof(FtpServerHost);
            }


            public override object CreateComponent(object owner, object events) {
                return new FtpServerHost(owner, events);
            }

            /// <summary>
            /// Open2 and Close2 go through the host's static methods, which in turn call the base
            /// ProviderFactory instance rather than this object.
            /// </summary>
            public override void Open2() {
                FtpServerHost.RegisterDescriptor(this);
            }

            public override void Close2() {
                FtpServerHost.UnregisterDescriptor(this);
            }

        }

    }

}
