// Absent from every file, written from their callers (the first-commit TElSimpleWebDAVServer and
// Core.WebDavHost, and the WebDAV core TElWebDAVServer.Protocol.cs): the server's error, its connection thread (the core as
// its transport, with the owner's settings, events and Basic or Digest authentication), the lock lists and the resource storage that keeps
// the dead properties (file tags) of the documents. The storage keeps them in memory and Flush writes them under the
// metadata root: one file per resource, "<resource path>.props" (UTF-8 lines "name=value", both %-escaped), read back on
// first use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SBBaseClasses;
using SBCustomFSAdapter;
using SBSSLServer;
using SBWebDAVCommon;

namespace SBWebDAVCommon
{
	/// <summary>The server's error (the protocol core names it in SBWebDAVCommon).</summary>
	public class EElWebDAVServerError : ESecureBlackboxError
	{
		public EElWebDAVServerError(string AMessage) : base(AMessage) { }
		public EElWebDAVServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}
}

namespace SBWebDAVServer
{

	/// <summary>Lock storage: the locks the WebDAV core grants, by token; Enter/Done hold the list across a check and its
	/// change (the first-commit core's calls).</summary>
	public abstract class TElWebDAVCustomLockList : TSBDisposableBase
	{
		public abstract void Enter(bool ReadOnly);
		public abstract void Done();
		public abstract void Add(TElWebDAVLock Lock);
		public abstract void Remove(TElWebDAVLock Lock);
		/// <summary>The lock of that token, or null.</summary>
		public abstract TElWebDAVLock Find(string Token);
		/// <summary>The locks that cover URL: rooted at it, or at a collection above it with depth infinity.</summary>
		public abstract System.Collections.ArrayList FindAll(string URL);
		/// <summary>Restarts a lock's timeout (seconds, 0: infinite).</summary>
		public abstract void Refresh(TElWebDAVLock Lock, int Timeout);
		/// <summary>Drops the locks rooted at URL or below it (the resource was removed or moved away).</summary>
		public abstract void RemoveAll(string URL);
	}

	/// <summary>The locks kept in memory; an expired lock is dropped when next looked up.</summary>
	public class TElWebDAVMemoryLockList : TElWebDAVCustomLockList
	{
		protected internal readonly Dictionary<TElWebDAVLock, DateTime> FLocks = new Dictionary<TElWebDAVLock, DateTime>();

		public override void Enter(bool ReadOnly) { System.Threading.Monitor.Enter(FLocks); }

		public override void Done() { System.Threading.Monitor.Exit(FLocks); }

		static DateTime Expiry(int Timeout)
		{
			return Timeout <= 0 ? DateTime.MaxValue : DateTime.UtcNow.AddSeconds(Timeout);
		}

		public override void Add(TElWebDAVLock Lock) { lock (FLocks) FLocks[Lock] = Expiry(Lock.Timeout); }

		public override void Remove(TElWebDAVLock Lock) { lock (FLocks) FLocks.Remove(Lock); }

		public override void Refresh(TElWebDAVLock Lock, int Timeout)
		{
			lock (FLocks)
			{
				Lock.Timeout = Timeout;
				FLocks[Lock] = Expiry(Timeout);
			}
		}

		protected internal List<TElWebDAVLock> Live()
		{
			foreach (KeyValuePair<TElWebDAVLock, DateTime> L in new List<KeyValuePair<TElWebDAVLock, DateTime>>(FLocks))
				if (L.Value < DateTime.UtcNow)
					FLocks.Remove(L.Key);
			return new List<TElWebDAVLock>(FLocks.Keys);
		}

		public override TElWebDAVLock Find(string Token)
		{
			lock (FLocks)
				return Live().Find(L => L.Token == Token);
		}

		public override System.Collections.ArrayList FindAll(string URL)
		{
			System.Collections.ArrayList Result = new System.Collections.ArrayList();
			lock (FLocks)
				foreach (TElWebDAVLock L in Live())
					if (L.LocksURL(URL))
						Result.Add(L);
			return Result;
		}

		public override void RemoveAll(string URL)
		{
			lock (FLocks)
				foreach (TElWebDAVLock L in Live())
					if (L.URL == URL || L.URL.StartsWith(URL.TrimEnd('/') + "/"))
						FLocks.Remove(L);
		}
	}

	public abstract class TElWebDAVCustomResourceStorage : TSBDisposableBase
	{
		public abstract void Write(string Path, string Name, string Value);
		public abstract bool Read(string Path, string Name, ref string Value);
		public abstract void Delete(string Path, string Name);
		public abstract void Flush();

		/// <summary>The names of the properties a resource has (the WebDAV core's allprop and MOVE/COPY read them).</summary>
		public virtual string[] ListNames(string Path)
		{
			return new string[0];
		}
	}

	public class TElWebDAVDiskResourceStorage : TElWebDAVCustomResourceStorage
	{
		protected internal TElCustomFileSystemAdapter FFSAdapter;
		protected internal TElCustomFileSystemAdapter FMetaFSAdapter;
		protected internal readonly Dictionary<string, Dictionary<string, string>> FProps = new Dictionary<string, Dictionary<string, string>>();
		protected internal readonly HashSet<string> FChanged = new HashSet<string>();

		public TElWebDAVDiskResourceStorage(TElCustomFileSystemAdapter FSAdapter, TElCustomFileSystemAdapter MetaFSAdapter)
		{
			FFSAdapter = FSAdapter;
			FMetaFSAdapter = MetaFSAdapter;
		}

		public TElCustomFileSystemAdapter FSAdapter { get { return FFSAdapter; } set { FFSAdapter = value; } }

		public TElCustomFileSystemAdapter MetaFSAdapter { get { return FMetaFSAdapter; } set { FMetaFSAdapter = value; } }

		protected internal string MetaFile(string Path)
		{
			return System.IO.Path.Combine(FMetaFSAdapter.BasePath, Path.TrimStart('/', '\\') + ".props");
		}

		/// <summary>The properties of one resource: from memory, else from its metadata file.</summary>
		protected internal Dictionary<string, string> Props(string Path)
		{
			Dictionary<string, string> Result;
			if (FProps.TryGetValue(Path, out Result))
				return Result;
			Result = new Dictionary<string, string>();
			Stream S = null;
			if (FMetaFSAdapter.FileExists(MetaFile(Path)) && FMetaFSAdapter.GetFileStream(MetaFile(Path), 1, TSBFileShareMode.ssmDenyWrite, ref S) == 0)
			{
				using (StreamReader R = new StreamReader(S, Encoding.UTF8))
				{
					string Line;
					while ((Line = R.ReadLine()) != null)
					{
						int P = Line.IndexOf('=');
						if (P > 0)
							Result[Uri.UnescapeDataString(Line.Substring(0, P))] = Uri.UnescapeDataString(Line.Substring(P + 1));
					}
				}
			}
			FProps[Path] = Result;
			return Result;
		}

		public override void Write(string Path, string Name, string Value)
		{
			lock (FProps)
			{
				Props(Path)[Name] = Value;
				FChanged.Add(Path);
			}
		}

		public override bool Read(string Path, string Name, ref string Value)
		{
			lock (FProps)
				return Props(Path).TryGetValue(Name, out Value);
		}

		public override void Delete(string Path, string Name)
		{
			lock (FProps)
			{
				if (Props(Path).Remove(Name))
					FChanged.Add(Path);
			}
		}

		public override string[] ListNames(string Path)
		{
			lock (FProps)
				return new List<string>(Props(Path).Keys).ToArray();
		}

		/// <summary>Writes the changed resources' metadata files (a resource left with no property loses its file).</summary>
		public override void Flush()
		{
			lock (FProps)
			{
				foreach (string Path in FChanged)
				{
					string FileName = MetaFile(Path);
					if (FProps[Path].Count == 0)
					{
						if (FMetaFSAdapter.FileExists(FileName))
							FMetaFSAdapter.FileDelete(FileName);
						continue;
					}
					FMetaFSAdapter.DirectoryMake(System.IO.Path.GetDirectoryName(FileName));
					StringBuilder Text = new StringBuilder();
					foreach (KeyValuePair<string, string> P in FProps[Path])
						Text.Append(Uri.EscapeDataString(P.Key)).Append('=').Append(Uri.EscapeDataString(P.Value ?? "")).Append('\n');
					Stream S = null;
					int Error = FMetaFSAdapter.GetFileStream(FileName, 2, TSBFileShareMode.ssmExclusive, ref S);
					if (Error != 0)
						throw new EElWebDAVServerError(Error, "Failed to write the metadata of " + Path);
					using (S)
					{
						byte[] Data = Encoding.UTF8.GetBytes(Text.ToString());
						S.Write(Data, 0, Data.Length);
					}
				}
				FChanged.Clear();
			}
		}
	}

	/// <summary>
	/// The connection thread: the simple SSL server's thread with the WebDAV protocol core as its transport. UserStatusCode
	/// is the status the host set for the request in progress.
	/// </summary>
	public class TElSimpleWebDAVServerThread : TElSimpleSSLServerThread
	{
		protected internal TElWebDAVServer FDAVServer;

		public int UserStatusCode;

		public TElSimpleWebDAVServer Owner
		{
			get { return FOwner as TElSimpleWebDAVServer; }
			set { FOwner = value; }
		}

		public TElWebDAVServer DAVServer { get { return FDAVServer; } }

		protected internal string FUsername = "";

		/// <summary>The user the request in progress authenticated as ("" when none).</summary>
		public string Username { get { return FUsername; } }

		protected internal override TElTransportControlBase CreateTransport()
		{
			FDAVServer = new TElWebDAVServer();
			FServer = FDAVServer.FHTTPSServer.SSLServer;
			return FDAVServer;
		}

		/// <summary>The owner's documents, its events (this thread as their sender, so the host finds the connection) and
		/// the Basic or Digest authentication check go to the core.</summary>
		protected internal override void Setup()
		{
			base.Setup();
			TElSimpleWebDAVServer S = Owner;
			FDAVServer.FileSystemAdapter = S.CurrentFSAdapter();
			FDAVServer.ResourceStorage = S.FResourceStorage;
			FDAVServer.DeleteWithProperties = S.FDeleteWithProperties;
			FDAVServer.LockList = S.CurrentLockList();
			FDAVServer.DefaultLockTimeout = S.FDefaultLockTimeout;
			FDAVServer.AllowInfinity = S.FAllowInfinity;
			FDAVServer.OnBeforeLockResource = (object Sender, string Path, ref int A) => { if (S.FOnBeforeLockResource != null) S.FOnBeforeLockResource(this, Path, ref A); };
			FDAVServer.OnLockResource = (object Sender, string Path, string O, SBWebDAVCommon.TSBWebDAVLockScope Sc, SBWebDAVCommon.TSBWebDAVDepth D, long T, ref string Token) => { if (S.FOnLockResource != null) S.FOnLockResource(this, Path, O, Sc, D, T, ref Token); };
			FDAVServer.OnAfterLockResource = (object Sender, string Path, ref int C) => { if (S.FOnAfterLockResource != null) S.FOnAfterLockResource(this, Path, ref C); };
			FDAVServer.OnBeforeRefreshLock = (object Sender, string Path, ref int A) => { if (S.FOnBeforeRefreshLock != null) S.FOnBeforeRefreshLock(this, Path, ref A); };
			FDAVServer.OnRefreshLock = (object Sender, string Path, string Token, long T, ref bool F) => { if (S.FOnRefreshLock != null) S.FOnRefreshLock(this, Path, Token, T, ref F); };
			FDAVServer.OnAfterRefreshLock = (object Sender, string Path, ref int C) => { if (S.FOnAfterRefreshLock != null) S.FOnAfterRefreshLock(this, Path, ref C); };
			FDAVServer.OnBeforeUnlockResource = (object Sender, string Path, ref int A) => { if (S.FOnBeforeUnlockResource != null) S.FOnBeforeUnlockResource(this, Path, ref A); };
			FDAVServer.OnUnlockResource = (object Sender, string Path, string Token, ref bool F) => { if (S.FOnUnlockResource != null) S.FOnUnlockResource(this, Path, Token, ref F); };
			FDAVServer.OnAfterUnlockResource = (object Sender, string Path, ref int C) => { if (S.FOnAfterUnlockResource != null) S.FOnAfterUnlockResource(this, Path, ref C); };
			FDAVServer.OnBeforeWriteProperties = (object Sender, string Path, ref int A) => { if (S.FOnBeforeWriteProperties != null) S.FOnBeforeWriteProperties(this, Path, ref A); };
			FDAVServer.OnWriteProperty = S.FOnWriteProperty == null ? null : (TSBWebDAVWritePropertyEvent)((object Sender, string Path, string NS, string Name, string Value, ref int E) => S.FOnWriteProperty(this, Path, NS, Name, Value, ref E));
			FDAVServer.OnRemoveProperty = S.FOnRemoveProperty == null ? null : (TSBWebDAVRemovePropertyEvent)((object Sender, string Path, string NS, string Name, ref int E) => S.FOnRemoveProperty(this, Path, NS, Name, ref E));
			FDAVServer.OnAfterWriteProperties = (object Sender, string Path, ref int C) => { if (S.FOnAfterWriteProperties != null) S.FOnAfterWriteProperties(this, Path, ref C); };
			FDAVServer.OnBeforeCustomRequest = (object Sender, string M, string Path, ref int A) => { if (S.FOnBeforeCustomRequest != null) S.FOnBeforeCustomRequest(this, M, Path, ref A); };
			FDAVServer.OnCustomRequest = S.FOnCustomRequest == null ? null : (TSBWebDAVCustomRequestEvent)((object Sender, string M, string Path, ref int E) => S.FOnCustomRequest(this, M, Path, ref E));
			FDAVServer.OnAfterCustomRequest = (object Sender, string M, string Path, ref int C) => { if (S.FOnAfterCustomRequest != null) S.FOnAfterCustomRequest(this, M, Path, ref C); };
			FDAVServer.OnReadProperty = S.FOnReadProperty == null ? null : (TSBWebDAVReadPropertyEvent)((object Sender, string Path, string NS, string Name, ref string Value, ref int E) => S.FOnReadProperty(this, Path, NS, Name, ref Value, ref E));
			FDAVServer.OnBeforeRequest = DoBeforeRequest;
			FDAVServer.OnPreparedHeaders = Headers => { if (S.FOnPreparedHeaders != null) S.FOnPreparedHeaders(S, ConnectionId, Headers); };
			FDAVServer.OnStatusCode = (object Sender, ref int Code, SBHTTPSServer.TElHTTPServerRequestParams Rq, SBHTTPSServer.TElHTTPServerResponseParams Rs) => { if (S.FOnStatusCode != null) S.FOnStatusCode(this, ref Code, Rq, Rs); };
			FDAVServer.OnBeforeCreateCollection = (object Sender, string Path, ref int A) => { if (S.FOnBeforeCreateCollection != null) S.FOnBeforeCreateCollection(this, Path, ref A); };
			FDAVServer.OnCreateCollection = S.FOnCreateCollection == null ? null : (TSBWebDAVCreateCollectionEvent)((object Sender, string Path, ref int E) => S.FOnCreateCollection(this, Path, ref E));
			FDAVServer.OnAfterCreateCollection = (object Sender, string Path, ref int C) => { if (S.FOnAfterCreateCollection != null) S.FOnAfterCreateCollection(this, Path, ref C); };
			FDAVServer.OnBeforeRemoveResource = (object Sender, string Path, ref int A) => { if (S.FOnBeforeRemoveResource != null) S.FOnBeforeRemoveResource(this, Path, ref A); };
			FDAVServer.OnRemoveResource = S.FOnRemoveResource == null ? null : (TSBWebDAVRemoveResourceEvent)((object Sender, string Path, ref int E) => S.FOnRemoveResource(this, Path, ref E));
			FDAVServer.OnAfterRemoveResource = (object Sender, string Path, ref int C) => { if (S.FOnAfterRemoveResource != null) S.FOnAfterRemoveResource(this, Path, ref C); };
			FDAVServer.OnBeforeDownloadResource = (object Sender, ref string Path, ref int A) => { if (S.FOnBeforeDownloadResource != null) S.FOnBeforeDownloadResource(this, ref Path, ref A); };
			FDAVServer.OnDownloadResource = S.FOnDownloadResource == null ? null : (TSBWebDAVDownloadResourceEvent)((object Sender, string Path, long At, ref int E) => S.FOnDownloadResource(this, Path, At, ref E));
			FDAVServer.OnReadResource = S.FOnReadResource == null ? null : (TSBWebDAVReadResourceEvent)((object Sender, ref byte[] B, int Max, out int W, ref int E) => S.FOnReadResource(this, ref B, Max, out W, ref E));
			FDAVServer.OnDownloadResourceCompleted = (object Sender, string Path, ref int E) => { if (S.FOnDownloadResourceCompleted != null) S.FOnDownloadResourceCompleted(this, Path, ref E); };
			FDAVServer.OnUploadResource = S.FOnUploadResource == null ? null : (TSBWebDAVUploadResourceEvent)((object Sender, string Path, long At, uint Mode, ref int E) => S.FOnUploadResource(this, Path, At, Mode, ref E));
			FDAVServer.OnWriteResource = S.FOnWriteResource == null ? null : (TSBWebDAVWriteResourceEvent)((object Sender, byte[] B, ref int E) => S.FOnWriteResource(this, B, ref E));
			FDAVServer.OnUploadResourceCompleted = (object Sender, string Path, ref int E) => { if (S.FOnUploadResourceCompleted != null) S.FOnUploadResourceCompleted(this, Path, ref E); };
			FDAVServer.OnAfterDownloadResource = (object Sender, string Path, ref int C) => { if (S.FOnAfterDownloadResource != null) S.FOnAfterDownloadResource(this, Path, ref C); };
			FDAVServer.OnBeforeUploadResource = (object Sender, ref string Path, ref int A) => { if (S.FOnBeforeUploadResource != null) S.FOnBeforeUploadResource(this, ref Path, ref A); };
			FDAVServer.OnAfterUploadResource = (object Sender, string Path, ref int C) => { if (S.FOnAfterUploadResource != null) S.FOnAfterUploadResource(this, Path, ref C); };
			FDAVServer.OnBeforeRenameResource = (object Sender, string Old, string New, ref int A) => { if (S.FOnBeforeRenameResource != null) S.FOnBeforeRenameResource(this, Old, New, ref A); };
			FDAVServer.OnRenameResource = S.FOnRenameResource == null ? null : (TSBWebDAVRenameResourceEvent)((object Sender, string Old, string New, bool O, ref int E) => S.FOnRenameResource(this, Old, New, O, ref E));
			FDAVServer.OnAfterRenameResource = (object Sender, string Old, string New, ref int C) => { if (S.FOnAfterRenameResource != null) S.FOnAfterRenameResource(this, Old, New, ref C); };
			FDAVServer.OnBeforeCopyResource = (object Sender, string Old, string New, ref int A) => { if (S.FOnBeforeCopyResource != null) S.FOnBeforeCopyResource(this, Old, New, ref A); };
			FDAVServer.OnCopyResource = S.FOnCopyResource == null ? null : (TSBWebDAVCopyResourceEvent)((object Sender, string Old, string New, bool O, SBWebDAVCommon.TSBWebDAVDepth D, ref int E) => S.FOnCopyResource(this, Old, New, O, D, ref E));
			FDAVServer.OnAfterCopyResource = (object Sender, string Old, string New, ref int C) => { if (S.FOnAfterCopyResource != null) S.FOnAfterCopyResource(this, Old, New, ref C); };
			FDAVServer.OnBeforeReadProperties = (object Sender, string Path, ref int A) => { if (S.FOnBeforeReadProperties != null) S.FOnBeforeReadProperties(this, Path, ref A); };
			FDAVServer.OnAfterReadProperties = (object Sender, string Path, ref int C) => { if (S.FOnAfterReadProperties != null) S.FOnAfterReadProperties(this, Path, ref C); };
		}

		/// <summary>The decrypted bytes are HTTP for the core, not the simple SSL server's data events.</summary>
		protected internal override void DoData(object Sender, byte[] Buffer)
		{
			FDAVServer.DataReceived(Sender, Buffer);
		}

		/// <summary>Basic or Digest credentials checked against the owner's users (OnAuthAttempt has the last word; 401 with the realm
		/// when refused; without AuthBasic and AuthDigest every request passes), then the owner's OnBeforeRequest.</summary>
		protected internal void DoBeforeRequest(object Sender, SBHTTPSServer.TElHTTPServerRequestParams Params, ref bool Accept, ref int StatusCode, ref string ReasonPhrase)
		{
			TElSimpleWebDAVServer S = Owner;
			FUsername = "";
			UserStatusCode = 0;
			if ((S.AuthBasic || S.AuthDigest) && !Authorize(S, Params))
			{
				Accept = false;
				StatusCode = 401;
				if (S.AuthBasic)
					FDAVServer.CurrentResponse.SetHeader("WWW-Authenticate", "Basic realm=\"" + S.AuthRealm + "\"");
				if (S.AuthDigest)
					FDAVServer.CurrentResponse.Headers.Add("WWW-Authenticate: " + SBHTTPSServer.TElDigestAuth.Challenge(S.AuthRealm));
				return;
			}
			if (S.FOnBeforeRequest != null)
				S.FOnBeforeRequest(this, ConnectionId, Params, ref Accept, ref StatusCode, ref ReasonPhrase);
		}

		protected internal bool Authorize(TElSimpleWebDAVServer S, SBHTTPSServer.TElHTTPServerRequestParams Params)
		{
			string User;
			bool Allow = SBHTTPSServer.TElSimpleHTTPSServerThread.CheckCredentials(S, ConnectionId, S.Users, S.AuthBasic, S.AuthDigest, S.AuthRealm, S.AuthDigestExpire, S.FOnAuthAttempt, Params, out User);
			if (Allow)
				FUsername = User;
			return Allow;
		}

		static EElWebDAVServerError NoRequest()
		{
			return new EElWebDAVServerError("No request is in progress on this connection");
		}

		/// <summary>The core's request in progress (its response when Response); "no request in progress" when none.</summary>
		protected internal TElWebDAVServer Current()
		{
			if (FDAVServer == null || FDAVServer.CurrentRequest == null || FDAVServer.CurrentResponse == null)
				throw NoRequest();
			return FDAVServer;
		}

		public string GetRequestHeader(string Header) { return Current().CurrentRequest.GetHeader(Header); }
		public byte[] GetRequestBytes() { return Current().RequestData.ToArray(); }
		public string GetRequestString() { return Encoding.UTF8.GetString(GetRequestBytes()); }
		public Stream GetRequestStream() { Current().RequestData.Position = 0; return FDAVServer.RequestData; }
		public string GetResponseHeader(string Header) { return Current().CurrentResponse.GetHeader(Header); }
		public bool SetResponseHeader(string Header, string Value) { Current().CurrentResponse.SetHeader(Header, Value); return true; }
		// ResponseFilter (the response's content filter) is held: the written HTTP layer applies none.
		public void SetResponseBytes(byte[] Data, string ContentType, string ResponseFilter) { Current().SetResponseBody(new MemoryStream(Data ?? new byte[0]), true, ContentType); }
		public void SetResponseFile(string FilePath, string ContentType, string ResponseFilter) { Current().SetResponseBody(new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read), true, ContentType); }
		public void SetResponseString(string Data, string ContentType, string ResponseFilter) { SetResponseBytes(Encoding.UTF8.GetBytes(Data ?? ""), ContentType, ResponseFilter); }
		public void SetResponseStream(Stream Data, bool CloseStream, string ContentType, string ResponseFilter) { Current().SetResponseBody(Data, CloseStream, ContentType); }

		public byte[] ProcessGenericRequest(long ConnectionId, byte[] RequestData)
		{
			FConnectionId = ConnectionId;
			return FDAVServer.ProcessGenericRequest(RequestData);
		}

		public void ProcessGenericRequest(long ConnectionId, string Headers, Stream RequestData, Stream ResponseData)
		{
			FConnectionId = ConnectionId;
			FDAVServer.ProcessGenericRequest(Headers, RequestData, ResponseData);
		}
	}
}
