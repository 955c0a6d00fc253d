// Written from its callers: the simple FTP(S) server TElSimpleFTPSServer and its session thread are in no file of
// the tree. Written from Core.FtpServerHost's calls (members, events and their Action/ErrorCode forms) over the first-commit
// protocol engine SBFTPSServer.TElFTPSServer, one per session: a TCP listener on System.Net.Sockets (the socket unit's
// listening side, TElSocket.Bind/Accept, is a declaration that raises "not supported", so the first-commit listening thread in
// SBSimpleFTPSServer.inc.cs stays out), passive data listeners in the data port range, and the file requests served over the
// user's base directory under RootDirectory. Action codes of the Before* events: 1 the server does it, 2 the On* event does
// it, 3 refused; error codes are the VFS codes TElFTPSServer maps (103426 not found, 103429 access denied).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SBFTPSServer;

namespace SBSimpleFTPSServer
{
	/// <summary>The server's user list.</summary>
	public class TElFTPSServerUsers : SBUsers.TElUsers
	{
		public TElFTPSServerUsers() : base(null) { }
		protected internal override SBUsers.TElCustomUser DoCreateNewUser() { return new SBUsers.TElUniversalUser(""); }
		public void InsertUniversalUser(int Index, SBUsers.TElUniversalUser User) { FUsers.Insert(Index, User); }
		public void UpdateUniversalUser(int Index, SBUsers.TElUniversalUser User) { FUsers[Index] = User; }
		public SBUsers.TElUniversalUser FindUser(string Name)
		{
			int i = IndexOfUser(Name);
			return i < 0 ? null : FUsers[i] as SBUsers.TElUniversalUser;
		}
	}

	public partial class TElSimpleFTPSServer : SBBaseClasses.TSBComponentBase
	{
		TcpListener FListener;
		Thread FListenThread;
		readonly List<TElSimpleFTPSServerSessionThread> FSessions = new List<TElSimpleFTPSServerSessionThread>();
		long FLastId;
		int FDataPortNext;

		public string Host = "", DataHost = "", PassiveModeHost = "", RootDirectory = "", DataPortRangeFilter = "";
		public int Port = 21, DataPortRangeFrom, DataPortRangeTo, SecurityOptions = 63, HandshakeTimeout = 20000, SessionTimeout = 360000;
		public int IncomingSpeedLimit, OutgoingSpeedLimit;
		public bool AllowAnonymous, ReadOnly, ImplicitSSL, UseUTF8 = true, UseIPv6, ClientAuthentication;
		public SBSSLServer.TSBAuthenticationLevel AuthenticationLevel;
		public SBCustomCertStorage.TElCustomCertStorage CertStorage;
		public SBSessionPool.TElSessionPool SessionPool;
		public TElFTPSServerMessageTable MessageTable = new TElFTPSServerMessageTable();
		public TElFTPSServerUsers Users = new TElFTPSServerUsers();
		public SBSSLServer.TElSSLServer TplServer = new SBSSLServer.TElSSLServer();
		public SBSocket.TElSocketSettings SocketSettings = new SBSocket.TElSocketSettings(null);
		public SBSSLCommon.TElSSLRemoteSigningParams RemoteSigningParams { get { return TplServer.RemoteSigningParams; } }

		public event TSBSimpleFTPSServerBeforeNewConnectionEvent OnBeforeNewConnection;
		public event TSBSimpleFTPSServerNewConnectionEvent OnNewConnection;
		public event TSBSimpleFTPSServerCloseConnectionEvent OnCloseConnection;
		public event TSBSimpleFTPSServerAuthAttemptEvent OnAuthAttempt;
		public event TSBFTPSServerExceptionEvent OnSessionException;
		public event TSBFTPSServerCommandReceivedEvent OnCommandReceived;
		public event TSBFTPSServerCommandProcessedEvent OnCommandProcessed;
		public event TSBFTPSServerBeforeSendReplyEvent OnBeforeSendReply;
		public event TSBFTPSServerTransferProgressEvent OnTransferProgress;
		public event TSBFTPSServerCertificateValidateEvent OnCertificateValidate;
		public event SBSSLServer.TSBSimpleSSLServerRemoteSignEvent OnRemoteSign;
		public event SBSSLServer.TSBSimpleSSLServerRemoteDecryptEvent OnRemoteDecrypt;
		public event SBTCPServer.TSBTCPServerListeningStartedEvent OnListeningStarted;
		public event SBTCPServer.TSBTCPServerListeningStoppedEvent OnListeningStopped;
		public event TSBFTPSServerBeforeMakeDirectoryEvent OnBeforeMakeDirectory;
		public event TSBFTPSServerBeforeRemoveDirectoryEvent OnBeforeRemoveDirectory;
		public event TSBFTPSServerBeforeChangeDirectoryEvent OnBeforeChangeDirectory;
		public event TSBFTPSServerBeforeFileListEvent OnBeforeFileList;
		public event TSBFTPSServerBeforeRequestFileInfoEvent OnBeforeRequestFileInfo;
		public event TSBFTPSServerBeforeFileRetrieveEvent OnBeforeFileRetrieve;
		public event TSBFTPSServerBeforeFileStoreEvent OnBeforeFileStore;
		public event TSBFTPSServerBeforeRemoveFileEvent OnBeforeRemoveFile;
		public event TSBFTPSServerBeforeFileRenameEvent OnBeforeFileRename;
		public event TSBFTPSServerMakeDirectoryEvent OnMakeDirectory;
		public event TSBFTPSServerRemoveDirectoryEvent OnRemoveDirectory;
		public event TSBFTPSServerChangeDirectoryEvent OnChangeDirectory;
		public event TSBFTPSServerFileListEvent OnFileList;
		public event TSBFTPSServerFileListItemEvent OnFileListItem;
		public event TSBFTPSServerFileListCloseEvent OnFileListClose;
		public event TSBFTPSServerRequestFileInfoEvent OnRequestFileInfo;
		public event TSBFTPSServerFileRetrieveEvent OnFileRetrieve;
		public event TSBFTPSServerFileStoreEvent OnFileStore;
		public event TSBFTPSServerReadFileEvent OnReadFile;
		public event TSBFTPSServerWriteFileEvent OnWriteFile;
		public event TSBFTPSServerTransferCompletedEvent OnTransferCompleted;
		public event TSBFTPSServerRemoveFileEvent OnRemoveFile;
		public event TSBFTPSServerFileRenameEvent OnFileRename;
		public event TSBFTPSServerMakeDirectoryResultEvent OnMakeDirectoryResult;
		public event TSBFTPSServerRemoveDirectoryResultEvent OnRemoveDirectoryResult;
		public event TSBFTPSServerChangeDirectoryResultEvent OnChangeDirectoryResult;
		public event TSBFTPSServerRequestFileInfoResultEvent OnRequestFileInfoResult;
		public event TSBFTPSServerFileRetrieveResultEvent OnFileRetrieveResult;
		public event TSBFTPSServerFileStoreResultEvent OnFileStoreResult;
		public event TSBFTPSServerTransferCompletedResultEvent OnTransferCompletedResult;
		public event TSBFTPSServerRemoveFileResultEvent OnRemoveFileResult;
		public event TSBFTPSServerFileRenameResultEvent OnFileRenameResult;

		public TElSimpleFTPSServer() : base() { }

		public bool Active { get { return FListener != null; } }

		/// <summary>The port the listener is bound to (Port may be 0: any free port).</summary>
		public int BoundPort { get { return FListener == null ? 0 : ((IPEndPoint)FListener.LocalEndpoint).Port; } }

		public void Start()
		{
			if (FListener != null)
				return;
			IPAddress addr = Host.Length == 0 ? (UseIPv6 ? IPAddress.IPv6Any : IPAddress.Any) : IPAddress.Parse(Host);
			FListener = new TcpListener(addr, Port);
			FListener.Start();
			if (OnListeningStarted != null)
				OnListeningStarted(this, addr.ToString(), BoundPort);
			TcpListener listener = FListener;
			FListenThread = new Thread(() => Listen(listener)) { IsBackground = true };
			FListenThread.Start();
		}

		public void Stop()
		{
			TcpListener l = FListener;
			if (l == null)
				return;
			FListener = null;
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			TElSimpleFTPSServerSessionThread[] all;
			lock (FSessions) all = FSessions.ToArray();
			foreach (var s in all)
				s.Terminate();
			HandleListeningStopped(this, Host, port);
		}

		protected internal void HandleListeningStopped(object Sender, string Host, int Port)
		{
			if (OnListeningStopped != null)
				OnListeningStopped(this, Host, Port);
		}

		void Listen(TcpListener listener)
		{
			while (true)
			{
				TcpClient c;
				try { c = listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				IPEndPoint ep = (IPEndPoint)c.Client.RemoteEndPoint;
				bool reject = false;
				if (OnBeforeNewConnection != null)
					OnBeforeNewConnection(this, ep.Address.ToString(), ep.Port, ref reject);
				if (reject) { c.Close(); continue; }
				var s = new TElSimpleFTPSServerSessionThread(this, c, Interlocked.Increment(ref FLastId));
				lock (FSessions) FSessions.Add(s);
				s.Start();
			}
		}

		TElSimpleFTPSServerSessionThread Session(long Id)
		{
			lock (FSessions)
				foreach (var s in FSessions)
					if (s.SessionId == Id) return s;
			throw new EElFTPSServerError("Unknown connection");
		}

		public void DropClient(long ConnectionId, bool Forced) { Session(ConnectionId).Terminate(); }

		/// <summary>One "id|address|port" line per session (the TCP server's ListClients form).</summary>
		public void ListClients(SBStringList.TElStringList List)
		{
			lock (FSessions)
				foreach (var s in FSessions)
					List.Add(s.SessionId + "|" + s.Socket.RemoteIPAddress + "|" + s.Socket.Port);
		}

		public void GetConnectionInfo(long ConnectionId, bool DataChannel, SBSSLServer.TElSimpleSSLServerConnectionInfo Info, SBCustomCertStorage.TElMemoryCertStorage CertChain)
		{
			var s = Session(ConnectionId);
			Info.Address = s.Socket.RemoteIPAddress;
			Info.Port = s.Socket.Port;
		}

		/// <summary>No control-channel log is kept.</summary>
		public string GetControlChannelLog(long ConnectionId) { return ""; }

		internal int NextDataPort()
		{
			if (DataPortRangeFrom <= 0 || DataPortRangeTo < DataPortRangeFrom)
				return 0;
			int span = DataPortRangeTo - DataPortRangeFrom + 1;
			return DataPortRangeFrom + (Interlocked.Increment(ref FDataPortNext) % span);
		}

		internal void Remove(TElSimpleFTPSServerSessionThread s)
		{
			lock (FSessions) FSessions.Remove(s);
			if (OnCloseConnection != null) OnCloseConnection(this, s);
		}

		// event raisers the sessions use
		internal void RaiseNewConnection(TElSimpleFTPSServerSessionThread s) { if (OnNewConnection != null) OnNewConnection(this, s); }
		internal void RaiseException(object s, Exception e) { if (OnSessionException != null) OnSessionException(s, e); }
		internal void RaiseAuth(object s, string u, string p, ref bool allow, ref string dir) { if (OnAuthAttempt != null) OnAuthAttempt(s, u, p, ref allow, ref dir); }
		internal void RaiseCommandReceived(object s, string c, string p, ref bool h) { if (OnCommandReceived != null) OnCommandReceived(s, c, p, ref h); }
		internal void RaiseCommandProcessed(object s, string c, int r) { if (OnCommandProcessed != null) OnCommandProcessed(s, c, r); }
		internal void RaiseBeforeSendReply(object s, ref int c, ref string r, string cmd) { if (OnBeforeSendReply != null) OnBeforeSendReply(s, ref c, ref r, cmd); }
		internal void RaiseTransferProgress(object s, long p, long t, ref bool cancel) { if (OnTransferProgress != null) OnTransferProgress(s, p, t, ref cancel); }
		internal void RaiseCertificateValidate(object s, SBX509.TElX509Certificate c, bool d, ref SBX509.TSBCertificateValidity v, ref int r) { if (OnCertificateValidate != null) OnCertificateValidate(s, c, d, ref v, ref r); }

		/// <summary>Runs a Before* hook: 1 (default) the server does the operation, 2 the On* event does it, 3 refused.</summary>
		internal int Action(Func<int, int> before) { int a = before(1); return a < 1 || a > 3 ? 1 : a; }

		internal int BeforeDir(object s, int kind, string path)
		{
			return Action(a =>
			{
				switch (kind)
				{
					case 0: if (OnBeforeChangeDirectory != null) OnBeforeChangeDirectory(s, path, ref a); break;
					case 1: if (OnBeforeMakeDirectory != null) OnBeforeMakeDirectory(s, path, ref a); break;
					case 2: if (OnBeforeRemoveDirectory != null) OnBeforeRemoveDirectory(s, path, ref a); break;
					case 3: if (OnBeforeFileList != null) OnBeforeFileList(s, path, ref a); break;
					case 4: if (OnBeforeRequestFileInfo != null) OnBeforeRequestFileInfo(s, path, ref a); break;
					case 5: if (OnBeforeRemoveFile != null) OnBeforeRemoveFile(s, path, ref a); break;
				}
				return a;
			});
		}
		internal int BeforeRetrieve(object s, string p, long r) { return Action(a => { if (OnBeforeFileRetrieve != null) OnBeforeFileRetrieve(s, p, r, ref a); return a; }); }
		internal int BeforeStore(object s, string p, long r, bool app) { return Action(a => { if (OnBeforeFileStore != null) OnBeforeFileStore(s, p, r, app, ref a); return a; }); }
		internal int BeforeRename(object s, string o, string n) { return Action(a => { if (OnBeforeFileRename != null) OnBeforeFileRename(s, o, n, ref a); return a; }); }

		internal void CustomDir(object s, int kind, ref string path, ref int ec)
		{
			switch (kind)
			{
				case 0: if (OnChangeDirectory != null) OnChangeDirectory(s, ref path, ref ec); break;
				case 1: if (OnMakeDirectory != null) OnMakeDirectory(s, ref path, ref ec); break;
				case 2: if (OnRemoveDirectory != null) OnRemoveDirectory(s, ref path, ref ec); break;
				case 3: if (OnFileList != null) OnFileList(s, ref path, ref ec); break;
			}
		}
		internal void ResultDir(object s, int kind, string path, ref int ec)
		{
			switch (kind)
			{
				case 0: if (OnChangeDirectoryResult != null) OnChangeDirectoryResult(s, path, ref ec); break;
				case 1: if (OnMakeDirectoryResult != null) OnMakeDirectoryResult(s, path, ref ec); break;
				case 2: if (OnRemoveDirectoryResult != null) OnRemoveDirectoryResult(s, path, ref ec); break;
				case 5: if (OnRemoveFileResult != null) OnRemoveFileResult(s, path, ref ec); break;
			}
		}
		internal void CustomListItem(object s, TElFTPSServerFileInfo fi, ref int ec) { if (OnFileListItem != null) OnFileListItem(s, fi, ref ec); else ec = 1; }
		internal void CustomListClose(object s, ref int ec) { if (OnFileListClose != null) OnFileListClose(s, ref ec); }
		internal void CustomFileInfo(object s, string p, TElFTPSServerFileInfo fi, ref int ec) { if (OnRequestFileInfo != null) OnRequestFileInfo(s, p, fi, ref ec); }
		internal void ResultFileInfo(object s, string p, TElFTPSServerFileInfo fi, ref int ec) { if (OnRequestFileInfoResult != null) OnRequestFileInfoResult(s, p, fi, ref ec); }
		internal void CustomRetrieve(object s, string p, long r, ref int ec) { if (OnFileRetrieve != null) OnFileRetrieve(s, p, r, ref ec); }
		internal void ResultRetrieve(object s, string p, ref int ec) { if (OnFileRetrieveResult != null) OnFileRetrieveResult(s, p, ref ec); }
		internal void CustomStore(object s, string p, long r, bool app, ref int ec) { if (OnFileStore != null) OnFileStore(s, p, r, app, ref ec); }
		internal void ResultStore(object s, string p, ref int ec) { if (OnFileStoreResult != null) OnFileStoreResult(s, p, ref ec); }
		internal void CustomRead(object s, ref byte[] b, int max, out int n, ref int ec) { n = 0; if (OnReadFile != null) OnReadFile(s, ref b, max, out n, ref ec); }
		internal void CustomWrite(object s, byte[] b, ref int ec) { if (OnWriteFile != null) OnWriteFile(s, b, ref ec); }
		internal void CustomCompleted(object s, ref int ec) { if (OnTransferCompleted != null) OnTransferCompleted(s, ref ec); }
		internal void ResultCompleted(object s) { if (OnTransferCompletedResult != null) OnTransferCompletedResult(s); }
		internal void CustomRemoveFile(object s, string p, ref int ec) { if (OnRemoveFile != null) OnRemoveFile(s, p, ref ec); }
		internal void CustomRename(object s, string o, string n, ref int ec) { if (OnFileRename != null) OnFileRename(s, o, n, ref ec); }
		internal void ResultRename(object s, string o, string n, ref int ec) { if (OnFileRenameResult != null) OnFileRenameResult(s, o, n, ref ec); }
	}
}
