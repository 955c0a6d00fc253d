// Written from its callers: the WebDAV resource client Core.WebDavClientComponent drives, absent from the
// first commit. Each operation sends its request through the first-commit TElHTTPSWebDAVClient (which builds the
// method, headers and XML body) and reads the answer: the RFC 4918 multistatus (207) body into storage objects,
// properties, per-resource errors and locks. The members are the ones the engine calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using SBBaseClasses;
using SBHTTPSWebDAVClient;
using SBTypes;
using SBWebDAVCommon;
using SBXMLCore;

namespace SBWebDAVClient
{
	public class TElWebDAVStorageObject : TSBDisposableBase
	{
		public string URL = "";
		public string FullURL = "";
		public string ParentURL = "";
		public string DisplayName = "";
		public string ETag = "";
		public string ContentType = "";
		public long ContentLength = 0;
		public DateTime LastModified = DateTime.MinValue;
		public bool Collection = false;
		public bool SupportsExclusiveLock = false;
		public bool SupportsSharedLock = false;
	}

	public class TElWebDAVObjectList : TSBDisposableBase
	{
		protected internal List<TElWebDAVStorageObject> FList = new List<TElWebDAVStorageObject>();

		public int Count { get { return FList.Count; } }

		public TElWebDAVStorageObject this[int Index] { get { return FList[Index]; } }

		public void Add(TElWebDAVStorageObject Obj) { FList.Add(Obj); }

		public override void Destroy()
		{
			foreach (TElWebDAVStorageObject o in FList)
				o.Dispose();
			FList.Clear();
			base.Destroy();
		}
	}

	public class TElWebDAVLockList : TSBDisposableBase
	{
		protected internal List<TElWebDAVLock> FList = new List<TElWebDAVLock>();

		public int Count { get { return FList.Count; } }

		public TElWebDAVLock this[int Index] { get { return FList[Index]; } }

		public void Add(TElWebDAVLock Lock) { FList.Add(Lock); }

		public override void Destroy()
		{
			foreach (TElWebDAVLock l in FList)
				l.Dispose();
			FList.Clear();
			base.Destroy();
		}
	}

	// One failed resource of a multi-resource operation: its href, status line, the RFC 4918 precondition element's
	// name (if any) and the server's responsedescription.
	public class TElWebDAVError
	{
		public string URL = "";
		public string Status = "";
		public string Error = "";
		public string Description = "";
	}

	public class TElWebDAVErrorList : TSBDisposableBase
	{
		protected internal List<TElWebDAVError> FList = new List<TElWebDAVError>();

		public int Count { get { return FList.Count; } }

		public TElWebDAVError this[int Index] { get { return FList[Index]; } }

		public void Add(TElWebDAVError Error) { FList.Add(Error); }
	}

	public class TElWebDAVClient : TSBDisposableBase
	{
		protected internal TElHTTPSWebDAVClient FHTTPSWebDAVClient;
		protected internal string FBaseURL = "";
		protected internal string FLastListedURL = "";
		public string Owner = "";
		public bool EncodeURL = true;
		public bool UseOptionsForExistenceCheck = false;
		public bool AllowHashSignInURL = false;

		const string DAV = "DAV:";

		public TElHTTPSWebDAVClient HTTPSWebDAVClient
		{
			get { return FHTTPSWebDAVClient; }
			set { FHTTPSWebDAVClient = value; }
		}

		public string LastListedURL
		{
			get { return FLastListedURL; }
		}

		// Setting the base URL opens the session: an OPTIONS request to it, whose connection stays open.
		public string BaseURL
		{
			get { return FBaseURL; }
			set
			{
				FBaseURL = value;
				FLastListedURL = value;
				CheckStatus(value, Send(() => FHTTPSWebDAVClient.Options(RequestURL(value))));
			}
		}

		public void CancelRequest()
		{
			FHTTPSWebDAVClient.CancelRequest();
		}

		// Sends one request with the answer body collected, and returns the status.
		protected internal int Send(Func<int> Request)
		{
			return Send(Request, new MemoryStream());
		}

		protected internal MemoryStream FResponse;

		protected internal int Send(Func<int> Request, Stream Output)
		{
			FResponse = Output as MemoryStream;
			FHTTPSWebDAVClient.OutputStream = Output;
			try
			{
				return Request();
			}
			finally
			{
				FHTTPSWebDAVClient.OutputStream = null;
			}
		}

		protected internal static bool IsSuccess(int Status)
		{
			return Status >= 200 && Status < 300;
		}

		protected internal void CheckStatus(string URL, int Status)
		{
			if (!IsSuccess(Status))
				throw new EElWebDAVClientError(Status, "Request for " + URL + " failed with status " + Status.ToString() + " " + FHTTPSWebDAVClient.ServerReasonPhrase);
		}

		// With EncodeURL, characters not allowed in a URL path are percent-encoded (UTF-8); '#' is taken as part of the
		// name unless AllowHashSignInURL.
		protected internal string RequestURL(string URL)
		{
			if (!EncodeURL || URL == null)
				return URL;
			int start = URL.IndexOf("://");
			start = start < 0 ? 0 : URL.IndexOf('/', start + 3);
			if (start < 0)
				return URL;
			StringBuilder sb = new StringBuilder(URL.Substring(0, start));
			foreach (byte b in Encoding.UTF8.GetBytes(URL.Substring(start)))
			{
				char c = (char)b;
				if (b < 0x80 && (char.IsLetterOrDigit(c) || "/-._~!$&'()*+,;=:@%?".IndexOf(c) >= 0 || (c == '#' && AllowHashSignInURL)))
					sb.Append(c);
				else
					sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}

		// The If header of RFC 4918 10.4 for the held locks: one untagged list per lock token.
		protected internal static string IfHeader(TElWebDAVLockList Locks)
		{
			StringBuilder sb = new StringBuilder();
			if (Locks != null)
				for (int i = 0; i < Locks.Count; i++)
				{
					if (sb.Length > 0)
						sb.Append(' ');
					sb.Append("(<").Append(Locks[i].Token).Append(">)");
				}
			return sb.ToString();
		}

		// ---- multistatus reading ----

		protected internal static IEnumerable<TElXMLDOMElement> Children(TElXMLDOMNode Node, string LocalName)
		{
			for (TElXMLDOMNode n = Node == null ? null : Node.FirstChild; n != null; n = n.NextSibling)
				if (n is TElXMLDOMElement && (LocalName == null || (n.LocalName == LocalName && n.NamespaceURI == DAV)))
					yield return (TElXMLDOMElement)n;
		}

		protected internal static TElXMLDOMElement Child(TElXMLDOMNode Node, string LocalName)
		{
			foreach (TElXMLDOMElement e in Children(Node, LocalName))
				return e;
			return null;
		}

		protected internal static string ChildText(TElXMLDOMNode Node, string LocalName)
		{
			TElXMLDOMElement e = Child(Node, LocalName);
			return e == null ? "" : e.TextContent.Trim();
		}

		// "HTTP/1.1 404 Not Found" -> 404 (0 when absent).
		protected internal static int StatusCode(string StatusLine)
		{
			string[] parts = StatusLine.Split(' ');
			int code;
			return parts.Length > 1 && int.TryParse(parts[1], out code) ? code : 0;
		}

		protected internal static TElXMLDOMDocument LoadMultistatus(byte[] Data)
		{
			TElXMLDOMDocument doc = new TElXMLDOMDocument();
			doc.LoadFromStream(new MemoryStream(Data));
			if (doc.DocumentElement == null || doc.DocumentElement.LocalName != "multistatus" || doc.DocumentElement.NamespaceURI != DAV)
			{
				doc.Dispose();
				throw new EElWebDAVClientError("The server's answer is not a multistatus document");
			}
			return doc;
		}

		// A multistatus answer of a multi-resource operation: each response not 2xx goes to Errors.
		protected internal void LoadErrors(int Status, byte[] Data, TElWebDAVErrorList Errors)
		{
			if (Status != 207)
				return;
			TElXMLDOMDocument doc = LoadMultistatus(Data);
			try
			{
				foreach (TElXMLDOMElement resp in Children(doc.DocumentElement, "response"))
				{
					string status = ChildText(resp, "status");
					if (status.Length == 0 || IsSuccess(StatusCode(status)))
						continue;
					TElWebDAVError err = new TElWebDAVError();
					err.URL = ChildText(resp, "href");
					err.Status = status;
					foreach (TElXMLDOMElement cond in Children(Child(resp, "error"), null))
					{
						err.Error = cond.LocalName;
						break;
					}
					err.Description = ChildText(resp, "responsedescription");
					if (Errors != null)
						Errors.Add(err);
				}
			}
			finally
			{
				doc.Dispose();
			}
		}

		protected internal static string Origin(string URL)
		{
			int p = URL.IndexOf("://");
			int q = p < 0 ? -1 : URL.IndexOf('/', p + 3);
			return q < 0 ? URL : URL.Substring(0, q);
		}

		protected internal static string FullURLOf(string RequestURL, string Href)
		{
			if (Href.IndexOf("://") > 0)
				return Href;
			if (Href.StartsWith("/"))
				return Origin(RequestURL) + Href;
			return RequestURL.Substring(0, RequestURL.LastIndexOf('/') + 1) + Href;
		}

		protected internal static string PathOf(string URL)
		{
			string path = URL.Substring(Origin(URL).Length);
			return Uri.UnescapeDataString(path).TrimEnd('/');
		}

		// The answer of a PROPFIND for the resource properties: one storage object per resource; with SkipSelf (a listing)
		// the listed collection itself is left out.
		protected internal void LoadObjects(string URL, int Status, byte[] Data, TElWebDAVObjectList List, bool SkipSelf)
		{
			if (Status != 207)
				throw new EElWebDAVClientError(Status, "Listing " + URL + " failed with status " + Status.ToString() + " " + FHTTPSWebDAVClient.ServerReasonPhrase);
			TElXMLDOMDocument doc = LoadMultistatus(Data);
			try
			{
				foreach (TElXMLDOMElement resp in Children(doc.DocumentElement, "response"))
				{
					string href = ChildText(resp, "href");
					string full = FullURLOf(URL, href);
					if (SkipSelf && PathOf(full) == PathOf(URL))
						continue;
					TElWebDAVStorageObject obj = new TElWebDAVStorageObject();
					obj.URL = href;
					obj.FullURL = full;
					string trimmed = full.TrimEnd('/');
					obj.ParentURL = trimmed.Substring(0, trimmed.LastIndexOf('/') + 1);
					obj.DisplayName = Uri.UnescapeDataString(trimmed.Substring(trimmed.LastIndexOf('/') + 1));
					foreach (TElXMLDOMElement propstat in Children(resp, "propstat"))
					{
						if (!IsSuccess(StatusCode(ChildText(propstat, "status"))))
							continue;
						TElXMLDOMElement prop = Child(propstat, "prop");
						foreach (TElXMLDOMElement p in Children(prop, null))
						{
							if (p.NamespaceURI != DAV)
								continue;
							string text = p.TextContent.Trim();
							switch (p.LocalName)
							{
								case "displayname": if (text.Length > 0) obj.DisplayName = text; break;
								case "getcontentlength": long.TryParse(text, out obj.ContentLength); break;
								case "getcontenttype": obj.ContentType = text; break;
								case "getetag": obj.ETag = text; break;
								case "getlastmodified":
									DateTime t;
									if (DateTime.TryParseExact(text, "r", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out t))
										obj.LastModified = t;
									break;
								case "resourcetype": obj.Collection = Child(p, "collection") != null; break;
								case "supportedlock":
									foreach (TElXMLDOMElement entry in Children(p, "lockentry"))
									{
										TElXMLDOMElement scope = Child(entry, "lockscope");
										obj.SupportsExclusiveLock |= Child(scope, "exclusive") != null;
										obj.SupportsSharedLock |= Child(scope, "shared") != null;
									}
									break;
							}
						}
					}
					List.Add(obj);
				}
			}
			finally
			{
				doc.Dispose();
			}
		}

		// The properties of the first response of a PROPFIND answer: with Add, every property found is added to List;
		// otherwise the items of List get their value (inner XML) and status.
		protected internal void LoadProperties(string URL, int Status, byte[] Data, TElWebDAVPropertyInfoList List, bool Add)
		{
			if (Status != 207)
				throw new EElWebDAVClientError(Status, "Reading the properties of " + URL + " failed with status " + Status.ToString());
			TElXMLDOMDocument doc = LoadMultistatus(Data);
			try
			{
				TElXMLDOMElement resp = Child(doc.DocumentElement, "response");
				foreach (TElXMLDOMElement propstat in Children(resp, "propstat"))
				{
					string status = ChildText(propstat, "status");
					foreach (TElXMLDOMElement p in Children(Child(propstat, "prop"), null))
					{
						TElWebDAVPropertyInfo info = null;
						for (int i = 0; !Add && i < List.Count; i++)
							if (List[i].Name == p.LocalName && List[i].NS == p.NamespaceURI)
								info = List[i];
						if (info == null)
						{
							if (!Add)
								continue;
							info = new TElWebDAVPropertyInfo(p.NamespaceURI, p.LocalName, "");
							List.Add(info);
						}
						info.Value = p.InnerXML;
						info.Status = status;
					}
				}
			}
			finally
			{
				doc.Dispose();
			}
		}

		protected internal static TElWebDAVPropertyInfoList ListProperties()
		{
			TElWebDAVPropertyInfoList props = new TElWebDAVPropertyInfoList();
			foreach (string name in new string[] { "displayname", "getcontentlength", "getcontenttype", "getetag", "getlastmodified", "resourcetype", "supportedlock" })
				props.Add(DAV, name);
			return props;
		}

		// ---- operations ----

		public void List(string URL, TElWebDAVObjectList List, TSBWebDAVDepth Depth)
		{
			TElWebDAVPropertyInfoList props = ListProperties();
			int status = Send(() => FHTTPSWebDAVClient.PropFind(RequestURL(URL), props, false, Depth));
			LoadObjects(URL, status, FResponse.ToArray(), List, true);
			FLastListedURL = URL;
		}

		// One resource's own entry (PROPFIND depth 0); null when the server answers 404.
		protected internal TElWebDAVStorageObject Stat(string URL)
		{
			TElWebDAVPropertyInfoList props = ListProperties();
			int status = Send(() => FHTTPSWebDAVClient.PropFind(RequestURL(URL), props, false, TSBWebDAVDepth.wddZero));
			if (status == 404)
				return null;
			return StatFrom(URL, status, FResponse.ToArray());
		}

		protected internal TElWebDAVStorageObject StatFrom(string URL, int Status, byte[] Data)
		{
			TElWebDAVObjectList list = new TElWebDAVObjectList();
			LoadObjects(URL, Status, Data, list, false);
			if (list.Count == 0)
				throw new EElWebDAVClientError("The server returned no entry for " + URL);
			return list[0];
		}

		protected internal bool Exists(string URL, bool Directory)
		{
			if (UseOptionsForExistenceCheck)
			{
				int status = Send(() => FHTTPSWebDAVClient.Options(RequestURL(URL)));
				if (status == 404)
					return false;
				CheckStatus(URL, status);
				return true;
			}
			TElWebDAVStorageObject obj = Stat(URL);
			return obj != null && obj.Collection == Directory;
		}

		public bool FileExists(string URL)
		{
			return Exists(URL, false);
		}

		public bool DirectoryExists(string URL)
		{
			return Exists(URL, true);
		}

		public long GetFileSize(string URL)
		{
			TElWebDAVStorageObject obj = Stat(URL);
			if (obj == null)
				throw new EElWebDAVClientError(404, "Resource " + URL + " not found");
			return obj.ContentLength;
		}

		public void ReadAllProperties(string URL, TElWebDAVPropertyInfoList Properties)
		{
			TElWebDAVPropertyInfoList none = new TElWebDAVPropertyInfoList();
			int status = Send(() => FHTTPSWebDAVClient.PropFind(RequestURL(URL), none, true, TSBWebDAVDepth.wddZero));
			LoadProperties(URL, status, FResponse.ToArray(), Properties, true);
		}

		public void ReadProperties(string URL, TElWebDAVPropertyInfoList Properties)
		{
			int status = Send(() => FHTTPSWebDAVClient.PropFind(RequestURL(URL), Properties, false, TSBWebDAVDepth.wddZero));
			LoadProperties(URL, status, FResponse.ToArray(), Properties, false);
		}

		public void ChangeProperties(string URL, TElWebDAVPropertyInfoList Change, TElWebDAVPropertyInfoList Remove, TElWebDAVLockList Locks)
		{
			int status = Send(() => FHTTPSWebDAVClient.PropPatch(RequestURL(URL), Change, Remove, IfHeader(Locks)));
			if (status != 207)
			{
				CheckStatus(URL, status);
				return;
			}
			// PROPPATCH is atomic: any property not set fails the whole request.
			TElWebDAVPropertyInfoList result = new TElWebDAVPropertyInfoList();
			LoadProperties(URL, status, FResponse.ToArray(), result, true);
			for (int i = 0; i < result.Count; i++)
				if (!IsSuccess(StatusCode(result[i].Status)))
					throw new EElWebDAVClientError(StatusCode(result[i].Status), "Property " + result[i].Name + " was not changed: " + result[i].Status);
		}

		public void CreateCollection(string URL, TElWebDAVLockList Locks)
		{
			CheckStatus(URL, Send(() => FHTTPSWebDAVClient.MkCol(RequestURL(URL), IfHeader(Locks))));
		}

		protected internal void Finish(string URL, int Status, TElWebDAVErrorList Errors)
		{
			CheckStatus(URL, Status);
			LoadErrors(Status, FResponse.ToArray(), Errors);
		}

		public void DeleteObject(string URL, TElWebDAVLockList Locks, TElWebDAVErrorList Errors)
		{
			Finish(URL, Send(() => FHTTPSWebDAVClient.Delete(RequestURL(URL), IfHeader(Locks))), Errors);
		}

		public void CopyObject(string SrcURL, string DestURL, bool Overwrite, TElWebDAVLockList Locks, TElWebDAVErrorList Errors)
		{
			Finish(SrcURL, Send(() => FHTTPSWebDAVClient.Copy(RequestURL(SrcURL), RequestURL(DestURL), TSBWebDAVDepth.wddInfinity, Overwrite, true, IfHeader(Locks))), Errors);
		}

		public void MoveObject(string SrcURL, string DestURL, bool Overwrite, TElWebDAVLockList Locks, TElWebDAVErrorList Errors)
		{
			Finish(SrcURL, Send(() => FHTTPSWebDAVClient.Move(RequestURL(SrcURL), RequestURL(DestURL), TSBWebDAVDepth.wddInfinity, Overwrite, IfHeader(Locks))), Errors);
		}

		// The new name is taken relative to the source's collection unless it is a full URL or an absolute path; without
		// MoveToRename the resource is copied and the source deleted.
		public void Rename(string SrcURL, string NewName, bool MoveToRename, TElWebDAVLockList Locks)
		{
			string dest = FullURLOf(SrcURL.TrimEnd('/'), NewName);
			TElWebDAVErrorList errors = new TElWebDAVErrorList();
			if (MoveToRename)
				MoveObject(SrcURL, dest, false, Locks, errors);
			else
			{
				CopyObject(SrcURL, dest, false, Locks, errors);
				if (errors.Count == 0)
					DeleteObject(SrcURL, Locks, errors);
			}
			if (errors.Count > 0)
				throw new EElWebDAVClientError(StatusCode(errors[0].Status), "Renaming " + errors[0].URL + " failed: " + errors[0].Status);
		}

		public void UploadStream(Stream Stream, string URL, TSBFileTransferMode Mode, long Size, TElWebDAVLockList Locks, TElWebDAVErrorList Errors)
		{
			if (Mode != TSBFileTransferMode.ftmOverwrite || Size >= 0)
				throw new EElWebDAVClientError("Only whole-stream uploads in overwrite mode are supported");
			Finish(URL, Send(() => FHTTPSWebDAVClient.Put(RequestURL(URL), Stream, false, IfHeader(Locks))), Errors);
		}

		public void UploadFile(string LocalFile, string URL, TElWebDAVLockList Locks, TElWebDAVErrorList Errors)
		{
			using (FileStream f = new FileStream(LocalFile, FileMode.Open, FileAccess.Read))
				UploadStream(f, URL, TSBFileTransferMode.ftmOverwrite, -1, Locks, Errors);
		}

		public void DownloadStream(string URL, Stream Stream, TSBFileTransferMode Mode, long Size)
		{
			if (Mode != TSBFileTransferMode.ftmOverwrite || Size >= 0)
				throw new EElWebDAVClientError("Only whole-resource downloads in overwrite mode are supported");
			CheckStatus(URL, Send(() => FHTTPSWebDAVClient.Get(RequestURL(URL)), Stream));
		}

		public void DownloadFile(string URL, string LocalFile)
		{
			using (FileStream f = new FileStream(LocalFile, FileMode.Create, FileAccess.Write))
				DownloadStream(URL, f, TSBFileTransferMode.ftmOverwrite, -1);
		}

		// The lock from a LOCK answer (RFC 4918 9.10.1: prop/lockdiscovery/activelock); the Lock-Token header names the
		// new lock's token when the body lists several.
		protected internal TElWebDAVLock LoadLock(string URL, int Status, byte[] Data)
		{
			CheckStatus(URL, Status);
			string token = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FHTTPSWebDAVClient.ResponseHeaders, "Lock-Token").Trim().Trim('<', '>');
			TElXMLDOMDocument doc = new TElXMLDOMDocument();
			try
			{
				doc.LoadFromStream(new MemoryStream(Data));
				TElWebDAVLock result = null;
				foreach (TElXMLDOMElement active in Children(Child(doc.DocumentElement, "lockdiscovery"), "activelock"))
				{
					TElWebDAVLock l = TElWebDAVLock.LoadFromXML(active);
					if (result == null || l.Token == token)
						result = l;
				}
				if (result == null)
					throw new EElWebDAVClientError("The LOCK answer holds no active lock");
				if (result.URL.Length == 0)
					result.URL = URL;
				return result;
			}
			finally
			{
				doc.Dispose();
			}
		}

		public TElWebDAVLock Lock(string URL, string Owner, TSBWebDAVLockScope Scope, TSBWebDAVDepth Depth, int Timeout)
		{
			int status = Send(() => FHTTPSWebDAVClient.Lock(RequestURL(URL), "", Owner, Scope, Depth, Timeout));
			return LoadLock(URL, status, FResponse.ToArray());
		}

		public void RefreshLock(string URL, TElWebDAVLock Lock)
		{
			int status = Send(() => FHTTPSWebDAVClient.Lock(RequestURL(URL), "(<" + Lock.Token + ">)", "", Lock.Scope, Lock.Depth, Lock.Timeout));
			TElWebDAVLock refreshed = LoadLock(URL, status, FResponse.ToArray());
			Lock.Timeout = refreshed.Timeout;
			refreshed.Dispose();
		}

		public void Unlock(string URL, TElWebDAVLock Lock, TElWebDAVErrorList Errors)
		{
			Finish(URL, Send(() => FHTTPSWebDAVClient.Unlock(RequestURL(URL), "<" + Lock.Token + ">")), Errors);
		}
	}
}
