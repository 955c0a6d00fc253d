// Absent from every file (issue 21), written from their callers (the first-commit TElSimpleWebDAVServer and
// Core.WebDavHost): the server's error, its connection thread, the lock lists (held) and the resource storage that keeps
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

	/// <summary>Lock storage base: held (the protocol core that takes locks is not built).</summary>
	public class TElWebDAVCustomLockList : TSBDisposableBase
	{
	}

	public class TElWebDAVMemoryLockList : TElWebDAVCustomLockList
	{
	}

	public abstract class TElWebDAVCustomResourceStorage : TSBDisposableBase
	{
		public abstract void Write(string Path, string Name, string Value);
		public abstract bool Read(string Path, string Name, ref string Value);
		public abstract void Delete(string Path, string Name);
		public abstract void Flush();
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
	/// The connection thread: the simple SSL server's thread with the WebDAV protocol core as its transport (the core is a
	/// declaration, so serving a connection raises "unsupported"). UserStatusCode is the status the host set for the request
	/// in progress.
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

		static EElWebDAVServerError NoRequest()
		{
			return new EElWebDAVServerError("No request is in progress on this connection");
		}

		public string GetRequestHeader(string Header) { throw NoRequest(); }
		public byte[] GetRequestBytes() { throw NoRequest(); }
		public string GetRequestString() { throw NoRequest(); }
		public Stream GetRequestStream() { throw NoRequest(); }
		public string GetResponseHeader(string Header) { throw NoRequest(); }
		public bool SetResponseHeader(string Header, string Value) { throw NoRequest(); }
		public void SetResponseBytes(byte[] Data, string ContentType, string ResponseFilter) { throw NoRequest(); }
		public void SetResponseFile(string FilePath, string ContentType, string ResponseFilter) { throw NoRequest(); }
		public void SetResponseString(string Data, string ContentType, string ResponseFilter) { throw NoRequest(); }
		public void SetResponseStream(Stream Data, bool CloseStream, string ContentType, string ResponseFilter) { throw NoRequest(); }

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
