// Written from its caller: the SFTPServer component's engine, absent from every file; only the members
// nsoftware.SecureBlackbox.SFTPServer calls. It runs SBSimpleSSHServer.TElSimpleSSHServer (one TElSSHServer per accepted
// connection) and a SBSftpServer.TElSFTPServer for each "sftp" subsystem channel, rooted at BaseDir (or the user's base
// path), and raises the component's events: Accept/Connect/Disconnect, the Auth* events (users from the Users list,
// checked by password or public key, then offered to AuthPassword/AuthPublicKey), SessionEstablished/SessionClosed, and for
// each file-system request the Before* event (Action fraAuto: the server does it; fraCustom: the OpenFile/ReadFile/
// WriteFile/CloseFile/FindFirst/FindNext/FindClose/CreateDirectory/Remove/RenameFile/RequestAttributes/SetAttributes
// event does it through the connection buffers and ClientFileEntry; fraAbort: refused), then the After* event; an "exec"
// channel raises BeforeOpenCommand (Action 0-2 go on, 3 ignore and 4 reject refuse it), then OpenCommand, whose handler
// answers through the connection buffer kept under the command, then CloseCommand.
using System;
using System.Collections.Generic;
using SBSftpServer;
using SBSimpleSSHServer;
using SBSSHServer;

namespace Core
{
	public class SftpServerComponent : ProviderSettings
	{
		protected internal ISftpServerEvents EventSink;
		protected internal TElSimpleSSHServer FServer;
		protected internal SSHKeyList2 ServerKeys = new SSHKeyList2();
		protected internal UserCollection Users = new UserCollection();
		protected internal SocketSettingsStore Settings = new SocketSettingsStore();
		protected internal SshSettings Algorithms = new SshSettings();
		protected internal ExternalCryptoSettings RemoteSigning = new ExternalCryptoSettings();
		protected internal ArrayCache ConnectionBuffers = new ArrayCache();
		protected internal ListingCache ClientFiles = new ListingCache();
		protected internal FtpListEntryData ClientFileEntry;
		protected internal SshKey PendingKey;
		protected internal ConnectionInfoData PinnedClient;
		int FAuthTypes, FAllowedModes, FCompressionLevel, FMaxVersion, FMinVersion, FPort;
		string FBaseDir = "", FHost = "";
		bool FForceCompression, FReadOnly, FUseUtf8;

		public SftpServerComponent(object owner, object events) : base(owner, events)
		{
			EventSink = owner as ISftpServerEvents;
			// The defaults the component's constructor sets (its properties' DefaultValue attributes).
			FAuthTypes = 30;
			FAllowedModes = 1;
			FCompressionLevel = 9;
			FMaxVersion = 6;
			FPort = 22;
		}

		public override void DisposeManaged()
		{
			Stop();
			base.DisposeManaged();
		}

		public FtpListEntryData GetCurrentEntry() { return ClientFileEntry; }
		public void SetCurrentEntry(FtpListEntryData value)
		{
			ClientFileEntry = null;
			if (value != null)
			{
				ClientFileEntry = new FtpListEntryData();
				ClientFileEntry.CopyFrom(value);
			}
		}
		public ExternalCryptoSettings GetState() { return RemoteSigning; }
		public SshKey GetPendingKeyAuth() { return PendingKey; }
		public ConnectionInfoData GetPinnedClient() { return PinnedClient; }
		public SSHKeyList2 GetOptions() { return ServerKeys; }
		public void SetOptions(SSHKeyList2 value) { ServerKeys = value ?? new SSHKeyList2(); }
		public SocketSettingsStore GetSettings() { return Settings; }
		public SshSettings GetAlgorithms() { return Algorithms; }
		public UserCollection GetCurrentUsers() { return Users; }
		public void SetCurrentUsers(UserCollection value) { Users = value ?? new UserCollection(); }
		public bool IsServerActive() { return FServer != null && FServer.Active; }
		public int GetAuthenticationTypes() { return FAuthTypes; }
		public void SetAuthenticationTypes(int value) { FAuthTypes = value; }
		public string GetSftpBaseDir() { return FBaseDir; }
		public void SetSftpBaseDir(string value) { FBaseDir = value ?? ""; }
		public int GetAllowedModes() { return FAllowedModes; }
		public void SetAllowedModes(int value) { FAllowedModes = value; }
		public int GetCompressionLevel() { return FCompressionLevel; }
		public void SetCompressionLevel(int value) { FCompressionLevel = value; }
		public bool GetDirty() { return Dirty; }
		public void SetDirty(bool value) { Dirty = value; }
		public bool GetForceCompression() { return FForceCompression; }
		public void SetForceCompression(bool value) { FForceCompression = value; }
		public string GetHost() { return FHost; }
		public void SetHost(string value) { FHost = value ?? ""; }
		public int GetMaxVersion() { return FMaxVersion; }
		public void SetMaxVersion(int value) { FMaxVersion = value; }
		public int GetMinVersion() { return FMinVersion; }
		public void SetMinVersion(int value) { FMinVersion = value; }
		public int GetPort() { return FPort; }
		public void SetPort(int value) { FPort = value; }
		public bool GetReadOnly() { return FReadOnly; }
		public void SetReadOnly(bool value) { FReadOnly = value; }
		public bool GetUseUtf8() { return FUseUtf8; }
		public void SetUseUtf8(bool value) { FUseUtf8 = value; }

		/// <summary>The port listened on once started (Port 0 takes a free one).</summary>
		public int GetBoundPort() { return FServer != null ? FServer.BoundPort : FPort; }

		public void NoOp() { }

		public byte[] GetConnBuffer(long connectionId, string handle) { return ConnectionBuffers.GetArray(connectionId, handle ?? ""); }
		public void SetConnBuffer(long connectionId, string handle, byte[] value) { ConnectionBuffers.StoreArray(connectionId, handle ?? "", value); }

		/// <summary>Loads the entry kept for the connection and handle into ClientFileEntry.</summary>
		public void GetClientFileEntry(long connectionId, string handle) { SetCurrentEntry(ClientFiles.GetListeners(connectionId, handle ?? "")); }

		/// <summary>Keeps a copy of ClientFileEntry for the connection and handle.</summary>
		public void SetClientFileEntry(long connectionId, string handle) { ClientFiles.SetEntry(connectionId, handle ?? "", ClientFileEntry); }

		/// <summary>One connection per line: its ID, remote address and port, and user.</summary>
		public string ListClients()
		{
			if (FServer == null)
				return "";
			var SB = new System.Text.StringBuilder();
			foreach (TElSimpleSSHServerSessionThread S in FServer.GetSessions())
				SB.Append(S.ID).Append(' ').Append(S.RemoteAddress).Append(':').Append(S.RemotePort).Append(' ').Append(S.Server.Username ?? "").Append("\r\n");
			return SB.ToString();
		}

		public void DropClient(long connectionId, bool forced)
		{
			TElSimpleSSHServerSessionThread S = FServer != null ? FServer.FindSession(connectionId) : null;
			if (S != null)
				S.Terminate(forced);
		}

		public void PinClient(long connectionId)
		{
			TElSimpleSSHServerSessionThread S = FServer != null ? FServer.FindSession(connectionId) : null;
			if (S == null)
				return;
			PinnedClient = new ConnectionInfoData();
			PinnedClient.ImportFromInternalInfo(S.GetConnectionInfo());
			PinnedClient.RawConnectionId = connectionId;
		}

		public void Start()
		{
			if (IsServerActive())
				return;
			var Keys = new SBSSHKeyStorage.TElSSHCustomKeyStorage();
			for (int i = 0; i < ServerKeys.Count; i++)
				Keys.Add(ServerKeys.GetKeyAt(i).NativeKey);
			if (Keys.Count == 0)
				throw new SecureBlackboxErrorBase(-1, "No server keys");
			FServer = new TElSimpleSSHServer { ListenAddress = FHost, Port = FPort, KeyStorage = Keys };
			FServer.OnBeforeNewConnection = BeforeNewConnection;
			FServer.OnNewConnection = NewConnection;
			FServer.OnSessionClosed = SessionClosed;
			try
			{
				FServer.Start();
			}
			catch (Exception E)
			{
				FServer = null;
				throw new SecureBlackboxErrorBase(E, "Failed to start the server: " + E.Message);
			}
			if (EventSink != null)
				EventSink.FireListeningStarted(FHost, FServer.BoundPort);
		}

		public void Stop()
		{
			if (FServer == null)
				return;
			int Port = FServer.BoundPort;
			FServer.Stop();
			FServer = null;
			if (EventSink != null)
				EventSink.FireListeningStopped(FHost, Port);
		}

		void BeforeNewConnection(object Sender, string RemoteIP, int RemotePort, ref bool Reject)
		{
			bool[] Accept = { true };
			if (EventSink != null)
				EventSink.FireAccept(RemoteIP, RemotePort, Accept);
			Reject = !Accept[0];
		}

		void SessionClosed(object Sender, TElSimpleSSHServerSessionThread S)
		{
			var Sftp = S.Data as List<TElSFTPServer>;
			if (Sftp != null)
				foreach (TElSFTPServer F in Sftp)
					F.CloseAll();
			if (EventSink != null)
			{
				if (S.Server.FActiveService == TSSHServerProtService.spsConn)
					EventSink.FireSessionClosed(S.ID);
				EventSink.FireDisconnect(S.ID);
			}
		}

		SBUsers.TElUniversalUser FindUser(string Name)
		{
			int i = Users.IndexOfName(Name);
			return i >= 0 ? Users.GetUser(i).NativeUser : null;
		}

		bool Attempt(long Id, string User, int AuthType)
		{
			bool[] Accept = { (FAuthTypes & AuthType) != 0 };
			if (EventSink != null)
				EventSink.FireAuthAttempt(Id, User, AuthType, Accept);
			return Accept[0];
		}

		static bool SameKey(byte[] Stored, SBSSHKeyStorage.TElSSHKey Key)
		{
			if (Stored == null || Stored.Length == 0)
				return false;
			byte[] Blob = Key.GetPublicKeyBlob();
			var K = new SBSSHKeyStorage.TElSSHKey();
			if (K.LoadPublicKey(Stored, Stored.Length) == 0)
				Stored = K.GetPublicKeyBlob();
			return SBBufferUtils.__Global.CompareContent(Stored, Blob);
		}

		void NewConnection(object Sender, TElSimpleSSHServerSessionThread S)
		{
			long Id = S.ID;
			if (EventSink != null)
				EventSink.FireConnect(Id, S.RemoteAddress, S.RemotePort);
			TElSSHServer Srv = S.Server;
			Srv.OnAuthPassword = (object o, string User, string Password, ref bool Accept, ref bool ForceChange) =>
			{
				Accept = false;
				if (!Attempt(Id, User, SBSSHConstants.__Global.SSH_AUTH_TYPE_PASSWORD))
					return;
				SBUsers.TElUniversalUser U = FindUser(User);
				bool[] AcceptBox = { U != null && U.IsValidPassword(Password) }, ChangeBox = { false };
				if (EventSink != null)
					EventSink.FireAuthPassword(Id, User, Password, AcceptBox, ChangeBox);
				Accept = AcceptBox[0];
				ForceChange = ChangeBox[0];
			};
			Srv.OnAuthPublicKey = (object o, string User, SBSSHKeyStorage.TElSSHKey Key, ref bool Accept) =>
			{
				Accept = false;
				if (!Attempt(Id, User, SBSSHConstants.__Global.SSH_AUTH_TYPE_PUBLICKEY))
					return;
				SBUsers.TElUniversalUser U = FindUser(User);
				bool[] AcceptBox = { U != null && SameKey(U.SSHKey, Key) };
				PendingKey = new SshKey();
				PendingKey.AssignKey(Key);
				try
				{
					if (EventSink != null)
						EventSink.FireAuthPublicKey(Id, User, AcceptBox);
				}
				finally
				{
					PendingKey = null;
				}
				Accept = AcceptBox[0];
				if (Accept)
					S.ClientKey = Key;
			};
			Srv.OnAuthFailed = (o, AuthType) =>
			{
				if (EventSink != null)
					EventSink.FireAuthFailed(Id, Srv.Username, AuthType);
			};
			Srv.OnAuthSucceeded = (o, AuthType) =>
			{
				if (EventSink != null)
				{
					EventSink.FireAuthSucceeded(Id, Srv.Username, AuthType);
					EventSink.FireSessionEstablished(Id);
				}
			};
			Srv.OnError = (o, Code) =>
			{
				if (EventSink != null)
					EventSink.FireError(Id, Code, true, false, "SSH error " + Code);
			};
			Srv.OnBeforeOpenSubsystem = (object o, ref string Subsystem, SBSSHCommon.TElSSHTunnelConnection Conn, ref bool Accept) =>
			{
				Accept = Subsystem == "sftp";
			};
			Srv.OnOpenSubsystem = (o, Conn, Subsystem) => OpenSftp(S, Conn);
			Srv.OnBeforeOpenCommand = (object o, SBSSHCommon.TElSSHTunnelConnection Conn, ref string Command, ref bool Accept) =>
			{
				string[] CommandBox = { Command };
				int[] Action = { 0 };
				if (EventSink != null)
					EventSink.FireBeforeOpenCommand(Id, CommandBox, Action);
				Command = CommandBox[0];
				Accept = Action[0] < 3;
			};
			Srv.OnOpenCommand = (o, Conn, Command) => RunCommand(Id, Conn, Command);
		}

		void OpenSftp(TElSimpleSSHServerSessionThread S, SBSSHCommon.TElSSHTunnelConnection Conn)
		{
			long Id = S.ID;
			SBUsers.TElUniversalUser U = FindUser(S.Server.Username);
			var F = new TElSFTPServer(Conn)
			{
				BaseDir = U != null && !string.IsNullOrEmpty(U.BasePath) ? U.BasePath : FBaseDir,
				ReadOnly = FReadOnly,
				MinVersion = FMinVersion,
				MaxVersion = FMaxVersion
			};
			F.OnTranslatePath = (object o, string Path, ref string LocalPath) =>
			{
				if (EventSink == null)
					return;
				string[] Absolute = { LocalPath };
				int[] Action = { 1 };
				EventSink.FireTranslatePath(Id, Path, Absolute, Action);
				if (Action[0] == 2)
					LocalPath = Absolute[0];
			};
			F.OnBefore = (object o, int Op, string Path, string NewPath, ref int Action) => Before(Id, Op, Path, NewPath, ref Action);
			F.OnCustom = (o, R) => Custom(Id, R);
			F.OnAfter = (o, Op, Path, NewPath, Status) => After(Id, Op, Path, NewPath, Status);
			var SSHServer = (TElSSHServer)Conn.Parent;
			Conn.OnData = (o, Data) =>
			{
				F.DataReceived(Data);
				SSHServer.SSH2SendChannelWindowAdjust(Conn, Data.Length);
			};
			var List = S.Data as List<TElSFTPServer>;
			if (List == null)
				S.Data = List = new List<TElSFTPServer>();
			List.Add(F);
		}

		/// <summary>
		/// An "exec" channel: OpenCommand's handler answers by storing the output with SetClientBuffer under the connection and
		/// the command; it is sent, and the channel closes with exit status 0 once it is out.
		/// </summary>
		void RunCommand(long Id, SBSSHCommon.TElSSHTunnelConnection Conn, string Command)
		{
			if (EventSink != null)
				EventSink.FireOpenCommand(Id, Command);
			Conn.SendData(GetConnBuffer(Id, Command));
			ConnectionBuffers.RemoveEntries(Id, Command ?? "");
			Conn.ExitStatus = 0;
			Conn.Close(true);
			if (EventSink != null)
				EventSink.FireCloseCommand(Id, Command);
		}

		void Before(long Id, int Op, string Path, string NewPath, ref int Action)
		{
			if (EventSink == null)
				return;
			int[] Box = { Action };
			switch (Op)
			{
				case TElSFTPServer.SSH_FXP_OPEN:
					if (NewPath == "w") EventSink.FireBeforeUploadFile(Id, Path, Box); else EventSink.FireBeforeDownloadFile(Id, Path, Box);
					break;
				case TElSFTPServer.SSH_FXP_OPENDIR: EventSink.FireBeforeFind(Id, Path, Box); break;
				case TElSFTPServer.SSH_FXP_STAT: EventSink.FireBeforeRequestAttributes(Id, Path, Box); break;
				case TElSFTPServer.SSH_FXP_SETSTAT: EventSink.FireBeforeSetAttributes(Id, Path, Box); break;
				case TElSFTPServer.SSH_FXP_MKDIR: EventSink.FireBeforeCreateDirectory(Id, Path, Box); break;
				case TElSFTPServer.SSH_FXP_REMOVE: case TElSFTPServer.SSH_FXP_RMDIR: EventSink.FireBeforeRemove(Id, Path, Box); break;
				case TElSFTPServer.SSH_FXP_RENAME: EventSink.FireBeforeRenameFile(Id, Path, NewPath, Box); break;
			}
			Action = Box[0];
		}

		/// <summary>A request the application handles (fraCustom) through the operation events.</summary>
		void Custom(long Id, TElSFTPServerRequest R)
		{
			int[] Status = { TElSFTPServer.ostOk };
			string[] Handle = { "" };
			string Key = R.Handle ?? "";
			switch (R.Operation)
			{
				case TElSFTPServer.SSH_FXP_OPEN:
					EventSink.FireOpenFile(Id, R.Path, R.Modes, R.Access, Status, Handle);
					R.Handle = Handle[0];
					break;
				case TElSFTPServer.SSH_FXP_READ:
					EventSink.FireReadFile(Id, Key, R.Offset, R.Count, Status);
					R.Data = GetConnBuffer(Id, Key);
					break;
				case TElSFTPServer.SSH_FXP_WRITE:
					SetConnBuffer(Id, Key, R.Data);
					EventSink.FireWriteFile(Id, Key, R.Offset, Status);
					break;
				case TElSFTPServer.SSH_FXP_CLOSE:
					EventSink.FireCloseFile(Id, Key, Status);
					ConnectionBuffers.RemoveEntries(Id, Key);
					break;
				case TElSFTPServer.SSH_FXP_OPENDIR:
					EventSink.FireFindFirst(Id, R.Path, Status, Handle);
					R.Handle = Handle[0];
					R.Entry = Entry(Id, R.Handle);
					break;
				case TElSFTPServer.OpFindNext:
					EventSink.FireFindNext(Id, Key, Status);
					R.Entry = Entry(Id, Key);
					break;
				case TElSFTPServer.OpFindClose:
					EventSink.FireFindClose(Id, Key, Status);
					ClientFiles.FreeEntry(Id, Key);
					break;
				case TElSFTPServer.SSH_FXP_STAT:
					EventSink.FireRequestAttributes(Id, R.Path, Key, Status);
					R.Entry = Entry(Id, Key);
					break;
				case TElSFTPServer.SSH_FXP_SETSTAT: EventSink.FireSetAttributes(Id, R.Path, Key, Status); break;
				case TElSFTPServer.SSH_FXP_MKDIR: EventSink.FireCreateDirectory(Id, R.Path, Status); break;
				case TElSFTPServer.SSH_FXP_REMOVE: case TElSFTPServer.SSH_FXP_RMDIR: EventSink.FireRemove(Id, R.Path, Status); break;
				case TElSFTPServer.SSH_FXP_RENAME: EventSink.FireRenameFile(Id, R.Path, R.NewPath, Status); break;
				default: Status[0] = TElSFTPServer.ostUnsupported; break;
			}
			R.Status = Status[0];
		}

		/// <summary>
		/// The entry the handler stored with SetClientFileEntry, as an SFTP name entry; the stored entry is freed once read,
		/// so the next one can be stored under the same handle.
		/// </summary>
		SBSftpCommon.TElSftpFileInfo Entry(long Id, string Handle)
		{
			FtpListEntryData E = ClientFiles.GetListeners(Id, Handle ?? "");
			if (E == null)
				return null;
			var I = new SBSftpCommon.TElSftpFileInfo();
			I.Name = E.RawName ?? "";
			I.LongName = string.IsNullOrEmpty(E.RawUnparsedName) ? I.Name : E.RawUnparsedName;
			var A = I.Attributes;
			A.Size = E.RawSize;
			A.MTime = E.RawModificationTime;
			A.ATime = E.RawAccessTime;
			A.Permissions = (uint)(E.RawFileType == 1 ? 0x4000 : 0x8000) | (uint)(E.RawUnixPerms != 0 ? E.RawUnixPerms & 0xFFF : E.RawFileType == 1 ? 0x1ED : 0x1A4);
			A.IncludedAttributes = 1 | 32 | 64 | 128;
			ClientFiles.FreeEntry(Id, Handle ?? "");
			return I;
		}

		void After(long Id, int Op, string Path, string NewPath, int Status)
		{
			if (EventSink == null)
				return;
			int[] Box = { Status };
			switch (Op)
			{
				case TElSFTPServer.SSH_FXP_STAT: EventSink.FireAfterRequestAttributes(Id, Path, Box); break;
				case TElSFTPServer.SSH_FXP_SETSTAT: EventSink.FireAfterSetAttributes(Id, Path, Box); break;
				case TElSFTPServer.SSH_FXP_MKDIR: EventSink.FireAfterCreateDirectory(Id, Path, Box); break;
				case TElSFTPServer.SSH_FXP_REMOVE: case TElSFTPServer.SSH_FXP_RMDIR: EventSink.FireAfterRemove(Id, Path, Box); break;
				case TElSFTPServer.SSH_FXP_RENAME: EventSink.FireAfterRenameFile(Id, Path, NewPath, Box); break;
			}
		}
	}
}
