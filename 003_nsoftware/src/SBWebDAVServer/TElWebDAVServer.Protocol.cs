// Absent from every file: the WebDAV protocol core's main partial. The first-commit TElWebDAVServer partials
// (TElWebDAVServer.cs, .2-.8, _internal) name about 220 further absent members (property registry, lock list, If header,
// ACL/CalDAV/CardDAV models) and stay out. Written from the callers (TElSimpleWebDAVServer and its connection thread,
// Core.WebDavHost's events) on the built HTTP layer TElHTTPSServer and the file-system adapter: OPTIONS, PROPFIND (Depth
// 0, 1 or infinity; allprop, propname and named live properties: displayname, resourcetype, getcontentlength,
// getcontenttype, getlastmodified, creationdate, getetag), GET/HEAD, PUT, MKCOL, DELETE, MOVE and COPY (Destination,
// Overwrite), PROPPATCH (dead properties kept in the resource storage as "{namespace}name", text values; all or none;
// live properties protected), and other methods through the custom-request events (501 unless a host takes them).
// Request URLs map under the adapter's BasePath; ".." segments are refused (403). The status codes follow the
// first-commit handlers (404 missing, 405 MKCOL on an existing resource, 409 missing parent, 412 Overwrite: F, 503 when a
// Before* handler answers action 3; action 2 hands the operation to the On* handlers). LOCK (new, refresh; a missing file
// is created empty), UNLOCK, lockdiscovery/supportedlock, and 423 for a change to a locked resource whose token the If
// header does not submit (locks on members of a collection being deleted or moved are not checked). REPORT, ACL and the
// CalDAV method are answered 501. MOVE/COPY/DELETE carry the dead properties of the resource named, not of its members.
// PROPFIND Depth: infinity is refused (403) on the root and, unless AllowInfinity, on other collections.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using SBBaseClasses;
using SBCustomFSAdapter;
using SBHTTPSCommon;
using SBHTTPSServer;
using SBStringList;
using SBWebDAVCommon;

namespace SBWebDAVServer
{
	/// <summary>The ACL principal and the CalDAV expand range the unit's event delegates name (absent everywhere).</summary>
	public class TElWebDAVPrincipal : TSBDisposableBase
	{
	}

	public class TElWebDAVExpand : TSBDisposableBase
	{
	}

	public partial class TElWebDAVServer : TElTransportControlBase
	{
		protected internal TElHTTPSServer FHTTPSServer = new TElHTTPSServer();
		protected internal TElCustomFileSystemAdapter FFSAdapter;
		protected internal TElHTTPServerRequestParams FCurrentRequest;
		protected internal TElHTTPServerResponseParams FCurrentResponse;
		protected internal MemoryStream FData = new MemoryStream();
		protected internal Stream FResponseBody;
		protected internal bool FCloseResponseBody = true;
		protected internal TElWebDAVCustomResourceStorage FResourceStorage;
		protected internal int FPropAction = 1;
		/// <summary>DELETE also removes the resource's dead properties.</summary>
		public bool DeleteWithProperties;
		protected internal TElWebDAVCustomLockList FLockList;
		/// <summary>Seconds; above the range of a lock's timeout it means infinite.</summary>
		public long DefaultLockTimeout = 4100000000L;
		/// <summary>PROPFIND with Depth: infinity on a collection (never on the root).</summary>
		public bool AllowInfinity;

		public TSBWebDAVBeforeRequestEvent OnBeforeRequest;
		public TSBWebDAVBeforeCreateCollectionEvent OnBeforeCreateCollection;
		public TSBWebDAVCreateCollectionEvent OnCreateCollection;
		public TSBWebDAVAfterCreateCollectionEvent OnAfterCreateCollection;
		public TSBWebDAVBeforeRemoveResourceEvent OnBeforeRemoveResource;
		public TSBWebDAVRemoveResourceEvent OnRemoveResource;
		public TSBWebDAVAfterRemoveResourceEvent OnAfterRemoveResource;
		public TSBWebDAVBeforeDownloadResourceEvent OnBeforeDownloadResource;
		public TSBWebDAVAfterDownloadResourceEvent OnAfterDownloadResource;
		public TSBWebDAVDownloadResourceEvent OnDownloadResource;
		public TSBWebDAVReadResourceEvent OnReadResource;
		public TSBWebDAVDownloadResourceCompletedEvent OnDownloadResourceCompleted;
		public TSBWebDAVUploadResourceEvent OnUploadResource;
		public TSBWebDAVWriteResourceEvent OnWriteResource;
		public TSBWebDAVUploadResourceCompletedEvent OnUploadResourceCompleted;
		public TSBWebDAVBeforeUploadResourceEvent OnBeforeUploadResource;
		public TSBWebDAVAfterUploadResourceEvent OnAfterUploadResource;
		public TSBWebDAVBeforeRenameResourceEvent OnBeforeRenameResource;
		public TSBWebDAVRenameResourceEvent OnRenameResource;
		public TSBWebDAVAfterRenameResourceEvent OnAfterRenameResource;
		public TSBWebDAVBeforeCopyResourceEvent OnBeforeCopyResource;
		public TSBWebDAVCopyResourceEvent OnCopyResource;
		public TSBWebDAVAfterCopyResourceEvent OnAfterCopyResource;
		public TSBWebDAVBeforeReadPropertiesEvent OnBeforeReadProperties;
		public TSBWebDAVAfterReadPropertiesEvent OnAfterReadProperties;
		public TSBWebDAVStatusCodeEvent OnStatusCode;
		public TSBWebDAVBeforeWritePropertiesEvent OnBeforeWriteProperties;
		public TSBWebDAVWritePropertyEvent OnWriteProperty;
		public TSBWebDAVRemovePropertyEvent OnRemoveProperty;
		public TSBWebDAVAfterWritePropertiesEvent OnAfterWriteProperties;
		public TSBWebDAVReadPropertyEvent OnReadProperty;
		public TSBWebDAVBeforeCustomRequestEvent OnBeforeCustomRequest;
		public TSBWebDAVBeforeLockResourceEvent OnBeforeLockResource;
		public TSBWebDAVLockResourceEvent OnLockResource;
		public TSBWebDAVAfterLockResourceEvent OnAfterLockResource;
		public TSBWebDAVBeforeRefreshLockEvent OnBeforeRefreshLock;
		public TSBWebDAVRefreshLockEvent OnRefreshLock;
		public TSBWebDAVAfterRefreshLockEvent OnAfterRefreshLock;
		public TSBWebDAVBeforeUnlockResourceEvent OnBeforeUnlockResource;
		public TSBWebDAVUnlockResourceEvent OnUnlockResource;
		public TSBWebDAVAfterUnlockResourceEvent OnAfterUnlockResource;
		public TSBWebDAVCustomRequestEvent OnCustomRequest;
		public TSBWebDAVAfterCustomRequestEvent OnAfterCustomRequest;
		/// <summary>The response headers, just before they go out.</summary>
		public Action<TElStringList> OnPreparedHeaders;

		public TElWebDAVServer()
		{
			FHTTPSServer.OnRequestBodyReceived += ProcessRequest;
		}

		public TElCustomFileSystemAdapter FileSystemAdapter
		{
			get { return FFSAdapter; }
			set { FFSAdapter = value; }
		}

		public TElHTTPServerRequestParams CurrentRequest { get { return FCurrentRequest; } }

		public TElHTTPServerResponseParams CurrentResponse { get { return FCurrentResponse; } }

		public MemoryStream RequestData { get { return FData; } }

		public TElWebDAVCustomLockList LockList
		{
			get { return FLockList; }
			set { FLockList = value; }
		}

		/// <summary>The dead properties' store (kept as "{namespace}name").</summary>
		public TElWebDAVCustomResourceStorage ResourceStorage
		{
			get { return FResourceStorage; }
			set { FResourceStorage = value; }
		}

		/// <summary>The response body a handler sets (custom requests); with CloseStream it is disposed once sent.</summary>
		public void SetResponseBody(Stream Data, bool CloseStream, string ContentType)
		{
			if (FResponseBody != null && FCloseResponseBody && FResponseBody != Data)
				FResponseBody.Dispose();
			FResponseBody = Data;
			FCloseResponseBody = CloseStream;
			if (!string.IsNullOrEmpty(ContentType))
				FCurrentResponse.ContentType = ContentType;
		}

		public override void Open() { FHTTPSServer.Open(); }

		public override void DataAvailable() { FHTTPSServer.DataAvailable(); }

		public override void Close(bool Silent) { FHTTPSServer.Close(Silent); }

		public override bool GetActive() { return FHTTPSServer.GetActive(); }

		/// <summary>The decrypted bytes of the connection.</summary>
		public void DataReceived(object Sender, byte[] Buffer)
		{
			FHTTPSServer.IntDoData(Sender, Buffer);
		}

		/// <summary>A request handled without a socket: the bytes in, the response bytes out.</summary>
		public byte[] ProcessGenericRequest(byte[] RequestData)
		{
			FHTTPSServer.FGenericOutput = new MemoryStream();
			FHTTPSServer.IntDoData(this, RequestData);
			return FHTTPSServer.FGenericOutput.ToArray();
		}

		public void ProcessGenericRequest(string Headers, Stream RequestData, Stream ResponseData)
		{
			MemoryStream Request = new MemoryStream();
			byte[] Head = Encoding.UTF8.GetBytes(Headers.TrimEnd('\r', '\n') + "\r\n\r\n");
			Request.Write(Head, 0, Head.Length);
			if (RequestData != null)
				RequestData.CopyTo(Request);
			byte[] Response = ProcessGenericRequest(Request.ToArray());
			ResponseData.Write(Response, 0, Response.Length);
		}

		/// <summary>One complete request: the before-request check, the method's handler, then the response.</summary>
		protected internal void ProcessRequest(object Sender, TElHTTPServerRequestParams RequestInfo)
		{
			FCurrentRequest = RequestInfo;
			FData.SetLength(0);
			FHTTPSServer.Body.WriteTo(FData);
			FData.Position = 0;
			FCurrentResponse = new TElHTTPServerResponseParams();
			FResponseBody = null;
			FCloseResponseBody = true;
			try
			{
				bool Accept = true;
				int Status = 0;
				string Reason = "";
				if (OnBeforeRequest != null)
					OnBeforeRequest(this, RequestInfo, ref Accept, ref Status, ref Reason);
				if (!Accept)
					DoStatusCode(Status == 0 ? 405 : Status);
				else if (MapPath(RequestInfo.URL) == null)
					DoStatusCode(403);
				else
				{
					switch (RequestInfo.MethodStr.ToUpperInvariant())
					{
						case "OPTIONS": ProcessOptionsReq(); break;
						case "GET": ProcessGetReq(false); break;
						case "HEAD": ProcessGetReq(true); break;
						case "PUT": ProcessPutReq(); break;
						case "MKCOL": ProcessMkColReq(); break;
						case "DELETE": ProcessDeleteReq(); break;
						case "PROPFIND": ProcessPropfindReq(); break;
						case "MOVE": ProcessCopyOrMoveReq(true); break;
						case "COPY": ProcessCopyOrMoveReq(false); break;
						case "PROPPATCH": ProcessProppatchReq(); break;
						case "LOCK": ProcessLockReq(); break;
						case "UNLOCK": ProcessUnlockReq(); break;
						case "REPORT":
						case "ACL":
						case "MKCALENDAR":
						case "POST":
						case "TRACE":
						case "CONNECT": DoStatusCode(501); break;
						default: ProcessUnknownReq(); break;
					}
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				DoStatusCode(500);
			}
			SendResponse(RequestInfo.Method == TSBHTTPMethod.hmHead, RequestInfo.KeepAlive);
		}

		/// <summary>Sets the status; OnStatusCode may change it.</summary>
		protected internal void DoStatusCode(int StatusCode)
		{
			if (OnStatusCode != null)
				OnStatusCode(this, ref StatusCode, FCurrentRequest, FCurrentResponse);
			FCurrentResponse.StatusCode = StatusCode;
		}

		protected internal void SendResponse(bool HeadOnly, bool KeepAlive)
		{
			TElStringList Headers = new TElStringList();
			if (FCurrentResponse.ContentType.Length > 0)
				Headers.Add("Content-Type: " + FCurrentResponse.ContentType);
			for (int i = 0; i < FCurrentResponse.Headers.Count; i++)
				Headers.Add(FCurrentResponse.Headers[i]);
			if (OnPreparedHeaders != null)
				OnPreparedHeaders(Headers);
			try
			{
				FHTTPSServer.SendResponse(FCurrentResponse.StatusCode, Headers, FResponseBody, HeadOnly, KeepAlive);
			}
			finally
			{
				if (FResponseBody != null && FCloseResponseBody)
					FResponseBody.Dispose();
				FResponseBody = null;
			}
		}

		/// <summary>The request path of a URL (absolute or not): decoded, query removed, "/"-rooted, no trailing slash.</summary>
		protected internal static string NormalizeURLPath(string URL)
		{
			string Path = SBHTTPSServer.__Global.RemoveURLParams(SBHTTPSServer.__Global.URLExtractPath(URL));
			Path = SBEncoding.__Global.URLDecode(Path, false);
			if (!Path.StartsWith("/"))
				Path = "/" + Path;
			return Path.Length > 1 ? Path.TrimEnd('/') : Path;
		}

		/// <summary>The file-system path of a URL under the adapter's base; null for a path with a ".." segment.</summary>
		protected internal string MapPath(string URL)
		{
			string Path = NormalizeURLPath(URL);
			foreach (string Segment in Path.Split('/'))
				if (Segment == "..")
					return null;
			string Base = FFSAdapter.BasePath ?? "";
			return System.IO.Path.Combine(Base, Path.TrimStart('/').Replace('/', System.IO.Path.DirectorySeparatorChar));
		}

		protected internal bool ResourceExists(string URL)
		{
			string Path = MapPath(URL);
			return FFSAdapter.FileExists(Path) || FFSAdapter.DirectoryExists(Path);
		}

		protected internal bool ParentExists(string URL)
		{
			string Path = NormalizeURLPath(URL);
			return FFSAdapter.DirectoryExists(MapPath(Path.Substring(0, Path.LastIndexOf('/') + 1)));
		}

		protected internal void ProcessOptionsReq()
		{
			FCurrentResponse.SetHeader("DAV", "1, 2");
			FCurrentResponse.SetHeader("MS-Author-Via", "DAV");
			FCurrentResponse.SetHeader("Allow", "OPTIONS, GET, HEAD, PUT, DELETE, MKCOL, PROPFIND, PROPPATCH, COPY, MOVE, LOCK, UNLOCK");
			DoStatusCode(200);
		}

		protected internal void ProcessGetReq(bool HeadOnly)
		{
			string URL = FCurrentRequest.URL;
			int Action = 1;
			if (OnBeforeDownloadResource != null)
			{
				OnBeforeDownloadResource(this, ref URL, ref Action);
				if (Action == 3)
				{
					DoStatusCode(503);
					return;
				}
			}
			string Path = MapPath(URL);
			int Status = 200;
			if (Action == 2)
				Status = DownloadFromHandlers(URL);
			else if (Path == null)
				Status = 403;
			else if (FFSAdapter.DirectoryExists(Path))
				Status = 204;  // a collection is answered with no body
			else if (!FFSAdapter.FileExists(Path))
				Status = 404;
			else
			{
				Stream S = null;
				int Error = FFSAdapter.GetFileStream(Path, 1, TSBFileShareMode.ssmDenyWrite, ref S);
				if (Error != 0)
					Status = 500;
				else
				{
					FResponseBody = S;
					FCurrentResponse.ContentType = ContentTypeOf(Path);
					FCurrentResponse.SetHeader("Last-Modified", File.GetLastWriteTimeUtc(Path).ToString("r"));
					FCurrentResponse.SetHeader("ETag", "\"" + ETagOf(Path) + "\"");
				}
			}
			if (OnAfterDownloadResource != null)
				OnAfterDownloadResource(this, URL, ref Status);
			DoStatusCode(Status);
		}

		/// <summary>GET/HEAD served by the host (action 2): OnDownloadResource opens, OnReadResource gives the data until it
		/// gives none, OnDownloadResourceCompleted closes. A handler's error, or none to call, gives 500.</summary>
		protected internal int DownloadFromHandlers(string URL)
		{
			int Error = 103474;
			MemoryStream Out = new MemoryStream();
			if (OnDownloadResource != null && OnReadResource != null)
			{
				Error = 0;
				OnDownloadResource(this, URL, 0, ref Error);
				byte[] Buffer = new byte[65536];
				while (Error == 0)
				{
					int Written;
					OnReadResource(this, ref Buffer, Buffer.Length, out Written, ref Error);
					if (Error != 0 || Written <= 0)
						break;
					Out.Write(Buffer, 0, Written);
				}
				if (OnDownloadResourceCompleted != null)
					OnDownloadResourceCompleted(this, URL, ref Error);
			}
			if (Error != 0)
				return 500;
			Out.Position = 0;
			FResponseBody = Out;
			FCurrentResponse.ContentType = ContentTypeOf(NormalizeURLPath(URL));
			return 200;
		}

		/// <summary>PUT taken by the host (action 2): OnUploadResource opens (mode 4: create or truncate), OnWriteResource
		/// takes the body, OnUploadResourceCompleted closes.</summary>
		protected internal int UploadToHandlers(string URL)
		{
			int Error = 103474;
			if (OnUploadResource != null && OnWriteResource != null)
			{
				Error = 0;
				OnUploadResource(this, URL, 0, 4, ref Error);
				if (Error == 0 && FData.Length > 0)
					OnWriteResource(this, FData.ToArray(), ref Error);
				if (OnUploadResourceCompleted != null)
					OnUploadResourceCompleted(this, URL, ref Error);
			}
			return Error == 0 ? 201 : 500;
		}

		protected internal void ProcessPutReq()
		{
			string URL = FCurrentRequest.URL;
			int Action = 1;
			if (OnBeforeUploadResource != null)
			{
				OnBeforeUploadResource(this, ref URL, ref Action);
				if (Action == 3)
				{
					DoStatusCode(503);
					return;
				}
			}
			string Path = MapPath(URL);
			int Status;
			if (!Unlocked(URL))
				Status = 423;
			else if (Action == 2)
				Status = UploadToHandlers(URL);
			else if (Path == null)
				Status = 403;
			else if (FFSAdapter.DirectoryExists(Path))
				Status = 405;
			else if (!ParentExists(URL))
				Status = 409;
			else
			{
				bool Existed = FFSAdapter.FileExists(Path);
				Stream S = null;
				int Error = FFSAdapter.GetFileStream(Path, 4, TSBFileShareMode.ssmExclusive, ref S);
				if (Error != 0)
					Status = 500;
				else
				{
					using (S)
						FData.WriteTo(S);
					Status = Existed ? 204 : 201;
				}
			}
			if (OnAfterUploadResource != null)
				OnAfterUploadResource(this, URL, ref Status);
			DoStatusCode(Status);
		}

		protected internal void ProcessMkColReq()
		{
			string URL = FCurrentRequest.URL;
			int Action = 1;
			if (OnBeforeCreateCollection != null)
			{
				OnBeforeCreateCollection(this, URL, ref Action);
				if (Action == 3)
				{
					DoStatusCode(503);
					return;
				}
			}
			int Status;
			if (!Unlocked(URL))
				Status = 423;
			else if (FData.Length > 0)
				Status = 415;  // the extended-MKCOL body is not taken
			else if (Action == 2)
			{
				int Result = 103474;
				if (OnCreateCollection != null)
				{
					Result = 0;
					OnCreateCollection(this, URL, ref Result);
				}
				Status = Result == 0 ? 201 : 500;
			}
			else if (ResourceExists(URL))
				Status = 405;
			else if (!ParentExists(URL))
				Status = 409;
			else
				Status = FFSAdapter.DirectoryMake(MapPath(URL)) == 0 ? 201 : 500;
			if (OnAfterCreateCollection != null)
				OnAfterCreateCollection(this, URL, ref Status);
			DoStatusCode(Status);
		}

		protected internal void ProcessDeleteReq()
		{
			string URL = FCurrentRequest.URL;
			int Action = 1;
			if (OnBeforeRemoveResource != null)
			{
				OnBeforeRemoveResource(this, URL, ref Action);
				if (Action == 3)
				{
					DoStatusCode(503);
					return;
				}
			}
			int Status;
			if (!Unlocked(URL))
				Status = 423;
			else if (Action == 2)
			{
				int Result = 103474;
				if (OnRemoveResource != null)
				{
					Result = 0;
					OnRemoveResource(this, URL, ref Result);
				}
				Status = Result == 0 ? 204 : 500;
			}
			else if (NormalizeURLPath(URL) == "/")
				Status = 403;
			else if (!ResourceExists(URL))
				Status = 404;
			else
			{
				Status = ResourceDelete(MapPath(URL)) == 0 ? 204 : 500;
				if (Status == 204 && DeleteWithProperties)
					CopyDeadProperties(NormalizeURLPath(URL), null);
				if (Status == 204 && FLockList != null)
					FLockList.RemoveAll(NormalizeURLPath(URL));
			}
			if (OnAfterRemoveResource != null)
				OnAfterRemoveResource(this, URL, ref Status);
			DoStatusCode(Status);
		}

		protected internal int ResourceDelete(string Path)
		{
			if (FFSAdapter.DirectoryExists(Path))
				return FFSAdapter.DirectoryRemove(Path);
			return FFSAdapter.FileDelete(Path);
		}

		/// <summary>MOVE/COPY to the Destination header's URL; Overwrite: F refuses an existing target (412).</summary>
		protected internal void ProcessCopyOrMoveReq(bool MoveOp)
		{
			string URL = FCurrentRequest.URL;
			string Dest = FCurrentRequest.GetHeader("Destination");
			bool Overwrite = !string.Equals(FCurrentRequest.GetHeader("Overwrite"), "F", StringComparison.OrdinalIgnoreCase);
			if (Dest.Length == 0 || MapPath(Dest) == null)
			{
				DoStatusCode(400);
				return;
			}
			int Action = 1;
			if (MoveOp && OnBeforeRenameResource != null)
				OnBeforeRenameResource(this, URL, Dest, ref Action);
			else if (!MoveOp && OnBeforeCopyResource != null)
				OnBeforeCopyResource(this, URL, Dest, ref Action);
			if (Action == 3)
			{
				DoStatusCode(503);
				return;
			}
			int Status;
			if ((MoveOp && !Unlocked(URL)) || !Unlocked(Dest))
				Status = 423;
			else if (Action == 2)
			{
				int Result = 103474;
				if (MoveOp && OnRenameResource != null)
				{
					Result = 0;
					OnRenameResource(this, URL, Dest, Overwrite, ref Result);
				}
				else if (!MoveOp && OnCopyResource != null)
				{
					Result = 0;
					OnCopyResource(this, URL, Dest, Overwrite, SBWebDAVCommon.__Global.StrToDepth(FCurrentRequest.GetHeader("Depth")), ref Result);
				}
				Status = Result == 0 ? 201 : 500;
			}
			else
			{
				string Src = MapPath(URL), Target = MapPath(Dest);
				bool TargetExists = ResourceExists(Dest);
				if (!ResourceExists(URL))
					Status = 404;
				else if (string.Equals(NormalizeURLPath(URL), NormalizeURLPath(Dest)))
					Status = 403;
				else if (TargetExists && !Overwrite)
					Status = 412;
				else if (!ParentExists(Dest))
					Status = 409;
				else
				{
					if (TargetExists)
						ResourceDelete(Target);
					int Result = MoveOp ? FFSAdapter.FileMove(Src, Target) : FFSAdapter.FileCopy(Src, Target);
					Status = Result != 0 ? 500 : TargetExists ? 204 : 201;
					if (Result == 0)
						CopyDeadProperties(NormalizeURLPath(URL), NormalizeURLPath(Dest), !MoveOp);
					if (Result == 0 && MoveOp && FLockList != null)
						FLockList.RemoveAll(NormalizeURLPath(URL));
				}
			}
			if (MoveOp && OnAfterRenameResource != null)
				OnAfterRenameResource(this, URL, Dest, ref Status);
			else if (!MoveOp && OnAfterCopyResource != null)
				OnAfterCopyResource(this, URL, Dest, ref Status);
			DoStatusCode(Status);
		}

		static readonly string[] LiveProperties = { "displayname", "resourcetype", "getcontentlength", "getcontenttype", "getlastmodified", "creationdate", "getetag", "lockdiscovery", "supportedlock" };

		/// <summary>PROPFIND: the resource and, by Depth, its members, as a 207 multistatus.</summary>
		protected internal void ProcessPropfindReq()
		{
			string URL = FCurrentRequest.URL;
			int Action = 1;
			if (OnBeforeReadProperties != null)
			{
				OnBeforeReadProperties(this, URL, ref Action);
				if (Action == 3)
				{
					DoStatusCode(503);
					return;
				}
			}
			FPropAction = Action;
			// The request body: empty or allprop gives every live property, propname their names, prop the ones named.
			bool NamesOnly = false;
			List<XmlQualifiedName> Wanted = null;
			if (FData.Length > 0)
			{
				XmlDocument Req = new XmlDocument();
				try
				{
					Req.Load(FData);
				}
				catch (XmlException)
				{
					DoStatusCode(400);
					return;
				}
				XmlElement Root = Req.DocumentElement;
				if (Root == null || Root.LocalName != "propfind" || Root.NamespaceURI != "DAV:")
				{
					DoStatusCode(400);
					return;
				}
				foreach (XmlNode N in Root.ChildNodes)
				{
					if (N.NamespaceURI != "DAV:")
						continue;
					if (N.LocalName == "propname")
						NamesOnly = true;
					else if (N.LocalName == "prop")
					{
						Wanted = new List<XmlQualifiedName>();
						foreach (XmlNode P in N.ChildNodes)
							if (P is XmlElement)
								Wanted.Add(new XmlQualifiedName(P.LocalName, P.NamespaceURI));
					}
				}
			}
			int Status = 207;
			string Path = NormalizeURLPath(URL);
			if (!ResourceExists(URL))
				Status = 404;
			else
			{
				TSBWebDAVDepth Depth = SBWebDAVCommon.__Global.StrToDepth(FCurrentRequest.GetHeader("Depth"));
				if (Depth == TSBWebDAVDepth.wddInfinity && FFSAdapter.DirectoryExists(MapPath(URL)) && (!AllowInfinity || Path == "/"))
				{
					// RFC 4918 9.1: infinite depth refused on the root always, on other collections unless allowed.
					FCurrentResponse.ContentType = "application/xml; charset=utf-8";
					FResponseBody = new MemoryStream(Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\"><D:propfind-finite-depth/></D:error>"));
					DoStatusCode(403);
					return;
				}
				MemoryStream Out = new MemoryStream();
				XmlWriterSettings Settings = new XmlWriterSettings();
				Settings.Encoding = new UTF8Encoding(false);
				using (XmlWriter W = XmlWriter.Create(Out, Settings))
				{
					W.WriteStartDocument();
					W.WriteStartElement("D", "multistatus", "DAV:");
					WritePropResponse(W, Path, MapPath(Path), Wanted, NamesOnly);
					string Dir = MapPath(Path);
					if (Depth != TSBWebDAVDepth.wddZero && FFSAdapter.DirectoryExists(Dir))
					{
						TElVFSEntryInformationList Entries;
						if (FFSAdapter.EnumDirectoryEntries(Dir, "*", Depth == TSBWebDAVDepth.wddInfinity, out Entries) == 0)
						{
							string DirFull = new DirectoryInfo(Dir).FullName.TrimEnd(System.IO.Path.DirectorySeparatorChar);
							for (int i = 0; i < Entries.Count; i++)
							{
								string Rel = Entries[i].FullName.Substring(DirFull.Length).Replace(System.IO.Path.DirectorySeparatorChar, '/');
								WritePropResponse(W, (Path == "/" ? "" : Path) + Rel, Entries[i].FullName, Wanted, NamesOnly);
							}
						}
					}
					W.WriteEndElement();
					W.WriteEndDocument();
				}
				Out.Position = 0;
				FResponseBody = Out;
				FCurrentResponse.ContentType = "application/xml; charset=utf-8";
			}
			if (OnAfterReadProperties != null)
				OnAfterReadProperties(this, URL, ref Status);
			DoStatusCode(Status);
		}

		/// <summary>One response element: the href (collections end in "/"), the found properties (200) and the unknown ones
		/// asked for (404).</summary>
		protected internal void WritePropResponse(XmlWriter W, string URLPath, string Path, List<XmlQualifiedName> Wanted, bool NamesOnly)
		{
			bool IsDir = FFSAdapter.DirectoryExists(Path);
			string Href = "";
			foreach (string Segment in URLPath.Split('/'))
				if (Segment.Length > 0)
					Href += "/" + Uri.EscapeDataString(Segment);
			W.WriteStartElement("response", "DAV:");
			W.WriteElementString("href", "DAV:", (Href.Length == 0 ? "/" : Href + (IsDir ? "/" : "")));
			List<XmlQualifiedName> Missing = new List<XmlQualifiedName>();
			W.WriteStartElement("propstat", "DAV:");
			W.WriteStartElement("prop", "DAV:");
			IEnumerable<XmlQualifiedName> Names = Wanted;
			if (Names == null)
			{
				List<XmlQualifiedName> All = new List<XmlQualifiedName>();
				foreach (string Name in LiveProperties)
					if (!(IsDir && (Name == "getcontentlength" || Name == "getetag")))
						All.Add(new XmlQualifiedName(Name, "DAV:"));
				if (FResourceStorage != null)
					foreach (string Key in FResourceStorage.ListNames(URLPath))
						All.Add(KeyToName(Key));
				Names = All;
			}
			foreach (XmlQualifiedName Q in Names)
			{
				string Value;
				if (!(Q.Namespace == "DAV:" && ReadLiveProperty(Q.Name, Path, IsDir, out Value)) && !ReadDeadProperty(URLPath, Q, out Value))
				{
					Missing.Add(Q);
					continue;
				}
				W.WriteStartElement(Q.Name, Q.Namespace);
				if (!NamesOnly)
				{
					if (Q.Namespace == "DAV:" && (Q.Name == "lockdiscovery" || Q.Name == "supportedlock"))
						W.WriteRaw(Q.Name == "supportedlock" ? Value : LockDiscovery(URLPath));
					else if (Q.Name == "resourcetype")
					{
						if (IsDir)
							W.WriteElementString("collection", "DAV:", null);
					}
					else
						W.WriteString(Value);
				}
				W.WriteEndElement();
			}
			W.WriteEndElement();
			W.WriteElementString("status", "DAV:", "HTTP/1.1 200 OK");
			W.WriteEndElement();
			if (Missing.Count > 0)
			{
				W.WriteStartElement("propstat", "DAV:");
				W.WriteStartElement("prop", "DAV:");
				foreach (XmlQualifiedName Q in Missing)
					W.WriteElementString(Q.Name, Q.Namespace, null);
				W.WriteEndElement();
				W.WriteElementString("status", "DAV:", "HTTP/1.1 404 Not Found");
				W.WriteEndElement();
			}
			W.WriteEndElement();
		}

		protected internal bool ReadLiveProperty(string Name, string Path, bool IsDir, out string Value)
		{
			Value = "";
			DateTime Created = DateTime.MinValue, Modified = DateTime.MinValue, Accessed = DateTime.MinValue;
			switch (Name)
			{
				case "displayname":
					Value = System.IO.Path.GetFileName(Path.TrimEnd(System.IO.Path.DirectorySeparatorChar));
					return true;
				case "resourcetype":
					return true;
				case "getcontentlength":
					if (IsDir)
						return false;
					Value = new FileInfo(Path).Length.ToString();
					return true;
				case "getcontenttype":
					Value = IsDir ? "httpd/unix-directory" : ContentTypeOf(Path);
					return true;
				case "getlastmodified":
					Value = (IsDir ? Directory.GetLastWriteTimeUtc(Path) : File.GetLastWriteTimeUtc(Path)).ToString("r");
					return true;
				case "creationdate":
					Value = (IsDir ? Directory.GetCreationTimeUtc(Path) : File.GetCreationTimeUtc(Path)).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
					return true;
				case "getetag":
					if (IsDir)
						return false;
					Value = "\"" + ETagOf(Path) + "\"";
					return true;
				case "lockdiscovery":
					return FLockList != null;
				case "supportedlock":
					if (FLockList == null)
						return false;
					Value = "<D:lockentry><D:lockscope><D:exclusive/></D:lockscope><D:locktype><D:write/></D:locktype></D:lockentry>" +
						"<D:lockentry><D:lockscope><D:shared/></D:lockscope><D:locktype><D:write/></D:locktype></D:lockentry>";
					return true;
			}
			return false;
		}

		protected internal static string NameToKey(XmlQualifiedName Q)
		{
			return "{" + Q.Namespace + "}" + Q.Name;
		}

		protected internal static XmlQualifiedName KeyToName(string Key)
		{
			int P = Key.LastIndexOf('}');
			return Key.StartsWith("{") && P > 0 ? new XmlQualifiedName(Key.Substring(P + 1), Key.Substring(1, P - 1)) : new XmlQualifiedName(Key, "");
		}

		/// <summary>A dead property: from the storage, or from OnReadProperty when the host serves properties (action 2).</summary>
		protected internal bool ReadDeadProperty(string URLPath, XmlQualifiedName Q, out string Value)
		{
			Value = null;
			if (FPropAction == 2)
			{
				int Error = 103454;
				if (OnReadProperty != null)
				{
					Error = 0;
					Value = "";
					OnReadProperty(this, URLPath, Q.Namespace, Q.Name, ref Value, ref Error);
				}
				return Error == 0;
			}
			return FResourceStorage != null && FResourceStorage.Read(URLPath, NameToKey(Q), ref Value);
		}

		/// <summary>Carries a resource's dead properties over to Dest (kept at the source when Keep), or drops them (Dest null).</summary>
		protected internal void CopyDeadProperties(string Source, string Dest, bool Keep = false)
		{
			if (FResourceStorage == null)
				return;
			foreach (string Key in FResourceStorage.ListNames(Source))
			{
				string Value = null;
				if (Dest != null && FResourceStorage.Read(Source, Key, ref Value))
					FResourceStorage.Write(Dest, Key, Value);
				if (!Keep)
					FResourceStorage.Delete(Source, Key);
			}
		}

		/// <summary>PROPPATCH: the set and remove instructions in document order, all or none (RFC 4918 9.2); the live
		/// properties are protected (403, the others then 424).</summary>
		protected internal void ProcessProppatchReq()
		{
			string URL = FCurrentRequest.URL;
			string URLPath = NormalizeURLPath(URL);
			int Action = 1;
			if (OnBeforeWriteProperties != null)
			{
				OnBeforeWriteProperties(this, URL, ref Action);
				if (Action == 3)
				{
					DoStatusCode(503);
					return;
				}
			}
			if (!ResourceExists(URL))
			{
				DoStatusCode(404);
				return;
			}
			if (!Unlocked(URL))
			{
				DoStatusCode(423);
				return;
			}
			XmlDocument Req = new XmlDocument();
			try
			{
				Req.Load(FData);
			}
			catch (XmlException)
			{
				DoStatusCode(400);
				return;
			}
			XmlElement Root = Req.DocumentElement;
			if (Root == null || Root.LocalName != "propertyupdate" || Root.NamespaceURI != "DAV:")
			{
				DoStatusCode(400);
				return;
			}
			List<XmlElement> Props = new List<XmlElement>();
			List<bool> IsSet = new List<bool>();
			foreach (XmlNode Op in Root.ChildNodes)
				if (Op is XmlElement && Op.NamespaceURI == "DAV:" && (Op.LocalName == "set" || Op.LocalName == "remove"))
					foreach (XmlNode Prop in Op.ChildNodes)
						if (Prop is XmlElement && Prop.LocalName == "prop" && Prop.NamespaceURI == "DAV:")
							foreach (XmlNode P in Prop.ChildNodes)
								if (P is XmlElement)
								{
									Props.Add((XmlElement)P);
									IsSet.Add(Op.LocalName == "set");
								}
			int[] Codes = new int[Props.Count];
			bool Failed = false;
			for (int i = 0; i < Props.Count; i++)
			{
				bool Protected = Props[i].NamespaceURI == "DAV:" && Array.IndexOf(LiveProperties, Props[i].LocalName) >= 0;
				Codes[i] = Protected || (FResourceStorage == null && Action != 2) ? 403 : 200;
				Failed |= Codes[i] != 200;
			}
			for (int i = 0; i < Props.Count; i++)
			{
				if (Failed)
				{
					if (Codes[i] == 200)
						Codes[i] = 424;
					continue;
				}
				XmlQualifiedName Q = new XmlQualifiedName(Props[i].LocalName, Props[i].NamespaceURI);
				int Error = 0;
				if (Action == 2)
				{
					Error = 103474;
					if (IsSet[i] && OnWriteProperty != null)
					{
						Error = 0;
						OnWriteProperty(this, URLPath, Q.Namespace, Q.Name, Props[i].InnerText, ref Error);
					}
					else if (!IsSet[i] && OnRemoveProperty != null)
					{
						Error = 0;
						OnRemoveProperty(this, URLPath, Q.Namespace, Q.Name, ref Error);
					}
				}
				else if (IsSet[i])
					FResourceStorage.Write(URLPath, NameToKey(Q), Props[i].InnerText);
				else
					FResourceStorage.Delete(URLPath, NameToKey(Q));
				Codes[i] = Error == 0 ? 200 : 500;
			}
			MemoryStream Out = new MemoryStream();
			XmlWriterSettings Settings = new XmlWriterSettings();
			Settings.Encoding = new UTF8Encoding(false);
			using (XmlWriter W = XmlWriter.Create(Out, Settings))
			{
				W.WriteStartDocument();
				W.WriteStartElement("D", "multistatus", "DAV:");
				W.WriteStartElement("response", "DAV:");
				W.WriteElementString("href", "DAV:", FCurrentRequest.URL);
				foreach (int Code in new SortedSet<int>(Codes))
				{
					W.WriteStartElement("propstat", "DAV:");
					W.WriteStartElement("prop", "DAV:");
					for (int i = 0; i < Props.Count; i++)
						if (Codes[i] == Code)
							W.WriteElementString(Props[i].LocalName, Props[i].NamespaceURI, null);
					W.WriteEndElement();
					W.WriteElementString("status", "DAV:", "HTTP/1.1 " + Code + " " + SBHTTPSServer.__Global.GetDefaultReasonPhrase(Code));
					W.WriteEndElement();
				}
				W.WriteEndElement();
				W.WriteEndElement();
				W.WriteEndDocument();
			}
			Out.Position = 0;
			FResponseBody = Out;
			FCurrentResponse.ContentType = "application/xml; charset=utf-8";
			int Status = 207;
			if (OnAfterWriteProperties != null)
				OnAfterWriteProperties(this, URL, ref Status);
			DoStatusCode(Status);
		}

		/// <summary>Any other method: the host may take it (OnBeforeCustomRequest action 2, then OnCustomRequest, which sets
		/// the response through the connection); else 501.</summary>
		protected internal void ProcessUnknownReq()
		{
			string Method = FCurrentRequest.MethodStr;
			string URL = FCurrentRequest.URL;
			int Action = 1;
			if (OnBeforeCustomRequest != null)
				OnBeforeCustomRequest(this, Method, URL, ref Action);
			int Status;
			if (Action == 3)
				Status = 503;
			else if (Action != 2)
				Status = 501;
			else
			{
				int Error = 103474;
				if (OnCustomRequest != null)
				{
					Error = 0;
					OnCustomRequest(this, Method, URL, ref Error);
				}
				Status = Error == 0 ? FCurrentResponse.StatusCode : 500;
			}
			if (OnAfterCustomRequest != null)
				OnAfterCustomRequest(this, Method, URL, ref Status);
			DoStatusCode(Status);
		}

		/// <summary>The activelock elements of the locks covering a resource (the "D" prefix is bound to DAV:).</summary>
		protected internal string LockDiscovery(string URLPath)
		{
			StringBuilder Result = new StringBuilder();
			if (FLockList != null)
				foreach (TElWebDAVLock L in FLockList.FindAll(URLPath))
					Result.Append(L.ToXML(false, "D", true, true));
			return Result.ToString();
		}

		/// <summary>The lock tokens the If header submits (RFC 4918 10.4: the Coded-URLs in its lists).</summary>
		protected internal List<string> SubmittedTokens()
		{
			List<string> Result = new List<string>();
			foreach (System.Text.RegularExpressions.Match M in System.Text.RegularExpressions.Regex.Matches(FCurrentRequest.GetHeader("If"), @"\(([^)]*)\)"))
				foreach (System.Text.RegularExpressions.Match T in System.Text.RegularExpressions.Regex.Matches(M.Groups[1].Value, "<([^>]*)>"))
					Result.Add(T.Groups[1].Value);
			return Result;
		}

		/// <summary>A resource may be changed: no lock covers it, or the request submits the token of one that does.</summary>
		protected internal bool Unlocked(string URL)
		{
			if (FLockList == null)
				return true;
			System.Collections.ArrayList Locks = FLockList.FindAll(NormalizeURLPath(URL));
			if (Locks.Count == 0)
				return true;
			List<string> Tokens = SubmittedTokens();
			foreach (TElWebDAVLock L in Locks)
				if (Tokens.Contains(L.Token))
					return true;
			return false;
		}

		/// <summary>RFC 4918 10.7: "Second-n" or "Infinite" (0), the first value understood; else the default.</summary>
		protected internal int RequestedTimeout()
		{
			foreach (string Item in FCurrentRequest.GetHeader("Timeout").Split(','))
			{
				string T = Item.Trim();
				long Seconds;
				if (string.Equals(T, "Infinite", StringComparison.OrdinalIgnoreCase))
					return 0;
				if (T.StartsWith("Second-", StringComparison.OrdinalIgnoreCase) && long.TryParse(T.Substring(7), out Seconds) && Seconds > 0)
					return Seconds > int.MaxValue ? 0 : (int)Seconds;
			}
			return DefaultLockTimeout <= 0 || DefaultLockTimeout > int.MaxValue ? 0 : (int)DefaultLockTimeout;
		}

		/// <summary>LOCK: a new write lock from a lockinfo body (an empty body refreshes the lock the If header names). A
		/// missing file is created empty (201); a conflicting lock gives 423; answers with the lockdiscovery and
		/// Lock-Token.</summary>
		protected internal void ProcessLockReq()
		{
			string URL = FCurrentRequest.URL;
			string URLPath = NormalizeURLPath(URL);
			if (FData.Length == 0)
			{
				ProcessRefreshLockReq();
				return;
			}
			XmlDocument Req = new XmlDocument();
			try
			{
				Req.Load(FData);
			}
			catch (XmlException)
			{
				DoStatusCode(400);
				return;
			}
			XmlElement Root = Req.DocumentElement;
			XmlNamespaceManager NS = new XmlNamespaceManager(Req.NameTable);
			NS.AddNamespace("D", "DAV:");
			if (Root == null || Root.LocalName != "lockinfo" || Root.NamespaceURI != "DAV:" || Root.SelectSingleNode("D:locktype/D:write", NS) == null)
			{
				DoStatusCode(400);
				return;
			}
			TElWebDAVLock NewLock = new TElWebDAVLock();
			if (Root.SelectSingleNode("D:lockscope/D:exclusive", NS) != null)
				NewLock.Scope = TSBWebDAVLockScope.wlsExclusive;
			else if (Root.SelectSingleNode("D:lockscope/D:shared", NS) != null)
				NewLock.Scope = TSBWebDAVLockScope.wlsShared;
			else
			{
				DoStatusCode(400);
				return;
			}
			XmlNode Owner = Root.SelectSingleNode("D:owner", NS);
			NewLock.Owner = Owner == null ? "" : Owner.InnerXml;
			NewLock.URL = URLPath;
			NewLock.Depth = SBWebDAVCommon.__Global.StrToDepth(FCurrentRequest.GetHeader("Depth")) == TSBWebDAVDepth.wddZero ? TSBWebDAVDepth.wddZero : TSBWebDAVDepth.wddInfinity;
			NewLock.Timeout = RequestedTimeout();
			NewLock.Token = "opaquelocktoken:" + Guid.NewGuid().ToString();
			int Action = 1;
			if (OnBeforeLockResource != null)
			{
				OnBeforeLockResource(this, URL, ref Action);
				if (Action == 3)
				{
					DoStatusCode(503);
					return;
				}
			}
			int Status = 200;
			if (Action == 2)
			{
				// The host takes the lock; an empty token means it refused.
				string Token = NewLock.Token;
				if (OnLockResource != null)
					OnLockResource(this, URL, NewLock.Owner, NewLock.Scope, NewLock.Depth, NewLock.Timeout, ref Token);
				NewLock.Token = Token ?? "";
				if (NewLock.Token.Length == 0)
					Status = 400;
			}
			else if (FLockList == null)
				Status = 400;
			else
			{
				FLockList.Enter(false);
				try
				{
					foreach (TElWebDAVLock L in FLockList.FindAll(URLPath))
						if (NewLock.ConflictsWith(L))
							Status = 423;
					if (Status == 200 && !ResourceExists(URL))
					{
						// A missing resource is created empty and locked (RFC 4918 9.10.4).
						Stream S = null;
						if (!ParentExists(URL))
							Status = 409;
						else if (FFSAdapter.GetFileStream(MapPath(URL), 4, TSBFileShareMode.ssmExclusive, ref S) != 0)
							Status = 500;
						else
						{
							S.Dispose();
							Status = 201;
						}
					}
					if (Status == 200 || Status == 201)
						FLockList.Add(NewLock);
				}
				finally
				{
					FLockList.Done();
				}
			}
			if (Status == 200 || Status == 201)
				WriteLockAnswer(NewLock);
			if (OnAfterLockResource != null)
				OnAfterLockResource(this, URL, ref Status);
			DoStatusCode(Status);
		}

		protected internal void WriteLockAnswer(TElWebDAVLock Lock)
		{
			FCurrentResponse.SetHeader("Lock-Token", "<" + Lock.Token + ">");
			FCurrentResponse.ContentType = "application/xml; charset=utf-8";
			FResponseBody = new MemoryStream(Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:prop xmlns:D=\"DAV:\"><D:lockdiscovery>" +
				Lock.ToXML(false, "D", true, true) + "</D:lockdiscovery></D:prop>"));
		}

		/// <summary>LOCK with no body: the lock whose token the If header submits gets a new timeout (412 when none
		/// matches).</summary>
		protected internal void ProcessRefreshLockReq()
		{
			string URL = FCurrentRequest.URL;
			int Action = 1;
			if (OnBeforeRefreshLock != null)
			{
				OnBeforeRefreshLock(this, URL, ref Action);
				if (Action == 3)
				{
					DoStatusCode(503);
					return;
				}
			}
			List<string> Tokens = SubmittedTokens();
			int Timeout = RequestedTimeout();
			TElWebDAVLock Found = null;
			int Status = 412;
			if (Action == 2)
			{
				bool LockFound = false;
				if (OnRefreshLock != null && Tokens.Count > 0)
					OnRefreshLock(this, URL, Tokens[0], Timeout, ref LockFound);
				if (LockFound)
				{
					Found = new TElWebDAVLock();
					Found.URL = NormalizeURLPath(URL);
					Found.Token = Tokens[0];
					Found.Timeout = Timeout;
				}
			}
			else if (FLockList != null)
			{
				foreach (TElWebDAVLock L in FLockList.FindAll(NormalizeURLPath(URL)))
					if (Tokens.Contains(L.Token))
						Found = L;
				if (Found != null)
					FLockList.Refresh(Found, Timeout);
			}
			if (Found != null)
			{
				Status = 200;
				WriteLockAnswer(Found);
			}
			if (OnAfterRefreshLock != null)
				OnAfterRefreshLock(this, URL, ref Status);
			DoStatusCode(Status);
		}

		/// <summary>UNLOCK: the lock of the Lock-Token header is released (204); 400 without a token, 409 when it does not
		/// cover the resource.</summary>
		protected internal void ProcessUnlockReq()
		{
			string URL = FCurrentRequest.URL;
			string Token = FCurrentRequest.GetHeader("Lock-Token").Trim().TrimStart('<').TrimEnd('>');
			int Action = 1;
			if (OnBeforeUnlockResource != null)
			{
				OnBeforeUnlockResource(this, URL, ref Action);
				if (Action == 3)
				{
					DoStatusCode(503);
					return;
				}
			}
			int Status;
			if (Token.Length == 0)
				Status = 400;
			else if (Action == 2)
			{
				bool LockFound = false;
				if (OnUnlockResource != null)
					OnUnlockResource(this, URL, Token, ref LockFound);
				Status = LockFound ? 204 : 409;
			}
			else
			{
				TElWebDAVLock Lock = FLockList == null ? null : FLockList.Find(Token);
				if (Lock == null || !Lock.LocksURL(NormalizeURLPath(URL)))
					Status = 409;
				else
				{
					FLockList.Remove(Lock);
					Status = 204;
				}
			}
			if (OnAfterUnlockResource != null)
				OnAfterUnlockResource(this, URL, ref Status);
			DoStatusCode(Status);
		}

		/// <summary>The entity tag: the file's size and modification time.</summary>
		protected internal static string ETagOf(string Path)
		{
			FileInfo F = new FileInfo(Path);
			return F.Length.ToString("x") + "-" + F.LastWriteTimeUtc.Ticks.ToString("x");
		}

		protected internal static string ContentTypeOf(string Path)
		{
			switch (System.IO.Path.GetExtension(Path).ToLowerInvariant())
			{
				case ".txt": return "text/plain";
				case ".htm":
				case ".html": return "text/html";
				case ".xml": return "application/xml";
				case ".json": return "application/json";
				case ".png": return "image/png";
				case ".jpg":
				case ".jpeg": return "image/jpeg";
				case ".pdf": return "application/pdf";
				default: return "application/octet-stream";
			}
		}
	}
}
