// Written from its callers: one client session of TElSimpleFTPSServer (see TElSimpleFTPSServer.cs): the control
// socket, the first-commit protocol engine TElFTPSServer it drives, the data connection (passive listener or active connect)
// and the file requests over the user's base directory.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SBFTPSServer;

namespace SBSimpleFTPSServer
{
	public class TElSimpleFTPSServerSessionThread
	{
		const int ENotFound = 103426, EAccess = 103429;
		readonly TElSimpleFTPSServer FOwner;
		readonly TcpClient FClient;
		Thread FThread;
		volatile bool FTerminated;
		TcpListener FPassive;
		IPEndPoint FActiveTarget;
		Socket FData;
		Stream FFile;
		bool FCustomFile;
		string[] FListing;
		int FListPos;
		bool FCustomList;
		string FBase;

		public readonly long SessionId;
		public readonly SBSocket.TElSocket Socket = new SBSocket.TElSocket();
		public readonly TElFTPSServer FTPSServer = new TElFTPSServer(null);
		public string CurrentDirectory = "/";
		public int CurrOpType;
		public string CurrOpFilename = "";

		public TElSimpleFTPSServerSessionThread(TElSimpleFTPSServer Owner, TcpClient Client, long Id)
		{
			FOwner = Owner;
			FClient = Client;
			SessionId = Id;
			IPEndPoint ep = (IPEndPoint)Client.Client.RemoteEndPoint;
			Socket.FSocket = Client.Client;
			Socket.FRemoteIPAddress = ep.Address.ToString();
			Socket.Port = ep.Port;
			FBase = Owner.RootDirectory;
			TElFTPSServer S = FTPSServer;
			S.MessageTable = Owner.MessageTable;
			S.SecurityOptions = Owner.SecurityOptions;
			S.ImplicitSSL = Owner.ImplicitSSL;
			S.UseUTF8 = Owner.UseUTF8;
			S.CertStorage = Owner.CertStorage;
			S.SessionPool = Owner.SessionPool;
			S.ClientAuthentication = Owner.ClientAuthentication;
			S.AuthenticationLevel = Owner.AuthenticationLevel;
			S.AssignTLSParamsFromTemplate(Owner.TplServer);
			S.OnCmdReceive += (object o, ref byte[] b, int max, out int n) => n = Read(FClient.Client, b, max);
			S.OnCmdSend += (o, b) => FClient.Client.Send(b);
			S.OnDataReceive += DataReceive;
			S.OnDataSend += (o, b) => FData.Send(b);
			S.OnCommandReceived += (object o, string c, string p, ref bool h) => FOwner.RaiseCommandReceived(this, c, p, ref h);
			S.OnCommandProcessed += (o, c, r) => FOwner.RaiseCommandProcessed(this, c, r);
			S.OnBeforeSendReply += (object o, ref int c, ref string r, string cmd) => FOwner.RaiseBeforeSendReply(this, ref c, ref r, cmd);
			S.OnTransferProgress += (object o, long p, long t, ref bool c) => FOwner.RaiseTransferProgress(this, p, t, ref c);
			S.OnCertificateValidate += (object o, SBX509.TElX509Certificate c, bool d, ref SBX509.TSBCertificateValidity v, ref int r) => FOwner.RaiseCertificateValidate(this, c, d, ref v, ref r);
			S.OnUsernameReceived += (object o, string u, ref bool allow, ref bool needsPassword) => { allow = true; needsPassword = true; };
			S.OnPasswordAuth += PasswordAuth;
			S.OnWorkingDirectoryRequest += (object o, ref string d, ref int ec) => { d = CurrentDirectory; ec = 0; };
			S.OnChangeDirectoryRequest += (object o, ref string d, ref int ec) => DirOp(0, ref d, ref ec);
			S.OnMakeDirectoryRequest += (object o, ref string d, ref int ec) => DirOp(1, ref d, ref ec);
			S.OnRemoveDirectoryRequest += (object o, ref string d, ref int ec) => DirOp(2, ref d, ref ec);
			S.OnFileListRequest += (object o, ref string d, ref int ec) => DirOp(3, ref d, ref ec);
			S.OnFileListItemRequest += ListItem;
			S.OnFileListCompleted += o => { int ec = 0; if (FCustomList) FOwner.CustomListClose(this, ref ec); FListing = null; };
			S.OnFileInfoNeeded += FileInfo;
			S.OnFileRetrieveRequest += (object o, string p, ref int ec) => Retrieve(p, ref ec);
			S.OnFileStoreRequest += (object o, string p, ref int ec) => Store(p, false, ref ec);
			S.OnFileAppendRequest += (object o, string p, ref int ec) => Store(p, true, ref ec);
			S.OnTransferDataNeeded += TransferDataNeeded;
			S.OnTransferDataAvailable += TransferDataAvailable;
			S.OnTransferCompleted += o => TransferDone();
			S.OnAbortTransfer += o => CloseFile();
			S.OnFileRemoveRequest += (object o, string p, ref int ec) => { string q = p; DirOp(5, ref q, ref ec); };
			S.OnFileRenameRequest += Rename;
			S.OnPassiveModeRequest += (object o, ref string a, ref int p, ref bool ok) => { p = OpenPassive(); a = Owner.PassiveModeHost.Length > 0 ? Owner.PassiveModeHost : ((IPEndPoint)FClient.Client.LocalEndPoint).Address.ToString(); ok = true; };
			S.OnExtPassiveModeRequest += (object o, string proto, ref int p, ref bool ok) => { p = OpenPassive(); ok = true; };
			S.OnDataPortChange += (object o, string a, int p, ref bool ok) => { FActiveTarget = new IPEndPoint(IPAddress.Parse(a), p); ok = true; };
			S.OnDataConnectionNeeded += DataConnectionNeeded;
			S.OnDataConnectionClose += o => CloseData();
		}

		public void Start()
		{
			FThread = new Thread(Run) { IsBackground = true };
			FThread.Start();
		}

		public void Terminate()
		{
			FTerminated = true;
			try { FClient.Client.Shutdown(SocketShutdown.Both); } catch (Exception) { }
		}

		static int Read(Socket s, byte[] b, int max)
		{
			if (s == null || s.Available == 0)
				return 0;
			return s.Receive(b, 0, Math.Min(max, s.Available), SocketFlags.None);
		}

		void Run()
		{
			try
			{
				FOwner.RaiseNewConnection(this);
				FTPSServer.Open();
				DateTime last = DateTime.UtcNow;
				while (!FTerminated && FTPSServer.Active)
				{
					bool closed = FClient.Client.Poll(0, SelectMode.SelectRead) && FClient.Client.Available == 0;
					if (closed)
						break;
					if (FClient.Client.Available > 0 || FTPSServer.TransferInProgress)
					{
						FTPSServer.DataAvailable();
						last = DateTime.UtcNow;
					}
					else if (FOwner.SessionTimeout > 0 && (DateTime.UtcNow - last).TotalMilliseconds > FOwner.SessionTimeout)
						break;
					else
						Thread.Sleep(5);
				}
			}
			catch (Exception e)
			{
				FOwner.RaiseException(this, e);
			}
			finally
			{
				CloseFile();
				CloseData();
				try { FClient.Close(); } catch (Exception) { }
				FOwner.Remove(this);
			}
		}

		void PasswordAuth(object o, string user, string password, ref bool allow)
		{
			SBUsers.TElUniversalUser u = FOwner.Users.FindUser(user);
			string dir = u != null ? u.BasePath ?? "" : "";
			allow = u != null ? u.IsValidPassword(password) : FOwner.AllowAnonymous && SBStrUtils.__Global.StringEquals(user, "anonymous", true);
			FOwner.RaiseAuth(this, user, password, ref allow, ref dir);
			if (allow && !string.IsNullOrEmpty(dir))
				FBase = Path.IsPathRooted(dir) ? dir : Path.Combine(FOwner.RootDirectory, dir.TrimStart('/', '\\'));
		}

		/// <summary>The virtual path (absolute, or relative to the current directory) normalised; ".." stops at the base.</summary>
		string Virtual(string p)
		{
			string full = (p ?? "").StartsWith("/") ? p : CurrentDirectory.TrimEnd('/') + "/" + p;
			var parts = new System.Collections.Generic.List<string>();
			foreach (string s in full.Replace('\\', '/').Split('/'))
			{
				if (s.Length == 0 || s == ".") continue;
				if (s == "..") { if (parts.Count > 0) parts.RemoveAt(parts.Count - 1); continue; }
				parts.Add(s);
			}
			return "/" + string.Join("/", parts.ToArray());
		}

		string Physical(string v)
		{
			return Path.Combine(FBase, v.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
		}

		// kinds: 0 CWD, 1 MKD, 2 RMD, 3 LIST, 5 DELE
		void DirOp(int kind, ref string path, ref int ec)
		{
			string v = Virtual(path);
			int action = FOwner.BeforeDir(this, kind, v);
			if (action == 3) { ec = EAccess; return; }
			if (kind == 5 && action == 2) { FOwner.CustomRemoveFile(this, v, ref ec); return; }
			if (action == 2)
			{
				ec = 0;
				FOwner.CustomDir(this, kind, ref v, ref ec);
				if (kind == 0 && ec == 0) CurrentDirectory = v;
				if (kind == 3) { FCustomList = true; FListing = null; }
				return;
			}
			string p = Physical(v);
			ec = 0;
			if ((kind == 1 || kind == 2 || kind == 5) && FOwner.ReadOnly)
				ec = EAccess;
			else
				switch (kind)
				{
					case 0: if (Directory.Exists(p)) CurrentDirectory = v; else ec = ENotFound; break;
					case 1: Directory.CreateDirectory(p); path = v; break;
					case 2: if (Directory.Exists(p)) Directory.Delete(p); else ec = ENotFound; break;
					case 3:
						FCustomList = false; FListPos = 0;
						if (Directory.Exists(p)) FListing = Directory.GetFileSystemEntries(p);
						else if (File.Exists(p)) FListing = new[] { p };
						else ec = ENotFound;
						break;
					case 5: if (File.Exists(p)) File.Delete(p); else ec = ENotFound; break;
				}
			FOwner.ResultDir(this, kind, v, ref ec);
		}

		static void Describe(string p, TElFTPSServerFileInfo fi)
		{
			bool dir = Directory.Exists(p);
			fi.Name = Path.GetFileName(p);
			fi.FileType = dir ? TSBFTPSServerFileType.fstDirectory : TSBFTPSServerFileType.fstFile;
			fi.Size = dir ? 0 : new FileInfo(p).Length;
			fi.ModificationDate = dir ? Directory.GetLastWriteTimeUtc(p) : File.GetLastWriteTimeUtc(p);
			fi.CreationDate = dir ? Directory.GetCreationTimeUtc(p) : File.GetCreationTimeUtc(p);
			fi.IncludedAttributes |= 1 | 2 | 4 | 8;
		}

		void ListItem(object o, TElFTPSServerFileInfo fi, ref int ec)
		{
			if (FCustomList) { ec = 0; FOwner.CustomListItem(this, fi, ref ec); return; }
			if (FListing == null || FListPos >= FListing.Length) { ec = 1; return; }
			Describe(FListing[FListPos++], fi);
			ec = 0;
		}

		void FileInfo(object o, string path, TElFTPSServerFileInfo fi, ref int ec)
		{
			string v = Virtual(path);
			int action = FOwner.BeforeDir(this, 4, v);
			if (action == 3) { ec = EAccess; return; }
			ec = 0;
			if (action == 2)
				FOwner.CustomFileInfo(this, v, fi, ref ec);
			else
			{
				string p = Physical(v);
				if (File.Exists(p) || Directory.Exists(p)) Describe(p, fi); else ec = ENotFound;
			}
			FOwner.ResultFileInfo(this, v, fi, ref ec);
		}

		void Retrieve(string path, ref int ec)
		{
			string v = Virtual(path);
			int action = FOwner.BeforeRetrieve(this, v, 0);
			if (action == 3) { ec = EAccess; return; }
			ec = 0;
			CurrOpType = 1; CurrOpFilename = v;
			FCustomFile = action == 2;
			if (FCustomFile)
				FOwner.CustomRetrieve(this, v, 0, ref ec);
			else
			{
				string p = Physical(v);
				if (File.Exists(p)) FFile = File.OpenRead(p); else ec = ENotFound;
			}
			FOwner.ResultRetrieve(this, v, ref ec);
		}

		void Store(string path, bool append, ref int ec)
		{
			string v = Virtual(path);
			int action = FOwner.BeforeStore(this, v, 0, append);
			if (action == 3 || (action == 1 && FOwner.ReadOnly)) { ec = EAccess; return; }
			ec = 0;
			CurrOpType = 2; CurrOpFilename = v;
			FCustomFile = action == 2;
			if (FCustomFile)
				FOwner.CustomStore(this, v, 0, append, ref ec);
			else
				FFile = new FileStream(Physical(v), append ? FileMode.Append : FileMode.Create, FileAccess.Write);
			FOwner.ResultStore(this, v, ref ec);
		}

		void TransferDataNeeded(object o, ref byte[] b, int max, out int n)
		{
			int ec = 0;
			if (FCustomFile) FOwner.CustomRead(this, ref b, max, out n, ref ec);
			else n = FFile == null ? 0 : FFile.Read(b, 0, max);
		}

		void TransferDataAvailable(object o, byte[] b)
		{
			int ec = 0;
			if (FCustomFile) FOwner.CustomWrite(this, b, ref ec);
			else if (FFile != null) FFile.Write(b, 0, b.Length);
		}

		void TransferDone()
		{
			int ec = 0;
			CloseFile();
			if (FCustomFile) FOwner.CustomCompleted(this, ref ec);
			FOwner.ResultCompleted(this);
			CurrOpType = 0;
		}

		void CloseFile()
		{
			if (FFile != null) { FFile.Dispose(); FFile = null; }
		}

		void Rename(object o, string from, string to, ref int ec)
		{
			string vf = Virtual(from), vt = Virtual(to);
			int action = FOwner.BeforeRename(this, vf, vt);
			if (action == 3 || (action == 1 && FOwner.ReadOnly)) { ec = EAccess; return; }
			ec = 0;
			if (action == 2)
				FOwner.CustomRename(this, vf, vt, ref ec);
			else if (File.Exists(Physical(vf))) File.Move(Physical(vf), Physical(vt));
			else if (Directory.Exists(Physical(vf))) Directory.Move(Physical(vf), Physical(vt));
			else ec = ENotFound;
			FOwner.ResultRename(this, vf, vt, ref ec);
		}

		int OpenPassive()
		{
			CloseData();
			IPAddress addr = FOwner.DataHost.Length > 0 ? IPAddress.Parse(FOwner.DataHost) : ((IPEndPoint)FClient.Client.LocalEndPoint).Address;
			FPassive = new TcpListener(addr, FOwner.NextDataPort());
			FPassive.Start();
			FActiveTarget = null;
			return ((IPEndPoint)FPassive.LocalEndpoint).Port;
		}

		void DataConnectionNeeded(object o, ref TSBFTPSConnectionStatus status)
		{
			if (FData != null) { status = TSBFTPSConnectionStatus.fcsConnected; return; }
			if (FPassive != null)
			{
				if (!FPassive.Pending()) { status = TSBFTPSConnectionStatus.fcsPending; return; }
				FData = FPassive.AcceptSocket();
				FPassive.Stop(); FPassive = null;
			}
			else if (FActiveTarget != null)
			{
				FData = new Socket(FActiveTarget.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				FData.Connect(FActiveTarget);
			}
			status = FData != null ? TSBFTPSConnectionStatus.fcsConnected : TSBFTPSConnectionStatus.fcsDisconnected;
		}

		void DataReceive(object o, ref byte[] b, int max, out int n)
		{
			n = 0;
			if (FData == null)
				return;
			if (FData.Available > 0)
				n = FData.Receive(b, 0, Math.Min(max, FData.Available), SocketFlags.None);
			else if (FData.Poll(0, SelectMode.SelectRead))
				FTPSServer.CloseDataConnection();
		}

		void CloseData()
		{
			if (FData != null) { try { FData.Shutdown(SocketShutdown.Both); } catch (Exception) { } FData.Close(); FData = null; }
			if (FPassive != null) { FPassive.Stop(); FPassive = null; }
		}
	}
}
