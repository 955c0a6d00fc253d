/*
 * Handles MKCOL, GET, HEAD, OPTIONS and DELETE for the WebDAV server, each reading FCurrentRequest
 * and reporting its outcome through DoStatusCode. Each handler first lets a "before" event set
 * Action: 3 refuses with 503 at once, 2 hands the work to user event handlers, and 1 uses
 * FFSAdapter with existence and privilege checks. Past that point the work runs inside
 * try/finally, so the matching "after" event sees, and may change, the final status before it is
 * sent. GET streams its own body in buffered chunks. DELETE can build a multistatus body in the
 * shared FRespXML field.
 */
using SBBaseClasses;
using System;

namespace SBWebDAVServer {
	public partial class TElWebDAVServer: TElTransportControlBase {

		/// <summary>
		/// Creates a collection for MKCOL. A request body is accepted only as a CardDAV extended
		/// MKCOL that asks for an address book. The directory is made first and its default
		/// properties are written. The body is parsed only after that, and the directory is removed
		/// again if parsing or the address book handler fails.
		/// </summary>
		protected void ProcessMkColReq() {
			TElWebDAVServer FTLSSelf = this;
			TElWebDAVProperty Prop;
			bool ResExists = false;
			bool IsAddressBook = false;
			string ParentURL;
			string Path;
			int AccessActions = 0;
			bool DataPresent;
			bool AddrBookCreated = false;

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTLSSelf.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessMkColReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			// Whether a body is present decides between a plain and an extended MKCOL. Without
			// CardDAV, a body gets 400; with CardDAV but AllowExtendedMkCol off, it gets 403.
			DataPresent = SBStreams.__Global.StreamSize(FData) > 0;
			if ((!FTLSSelf.CardDAVOptions.UseCardDAV) && DataPresent) {
				FTLSSelf.DoStatusCode(400);
				return;
			}
			if ((FTLSSelf.CardDAVOptions.UseCardDAV && DataPresent) && (!FTLSSelf.CardDAVOptions.AllowExtendedMkCol)) {
				FTLSSelf.DoStatusCode(403);
				return;
			}
			SBXMLCore.TElXMLDOMDocument Req = null;
			SBXMLCore.TElXMLDOMDocument Response = null;
			SBXMLCharsets.TElXMLCodec Codec = null;
			SBLists.ArrayList PropsToSet = null;
			SBStringList.TElStringList PropValues = null;
			object Obj;
			int Result;
			// Action starts at 1. The before-event may set it to 2 so that FOnCreateCollection
			// does the work, or to 3 to refuse with 503 before the try is entered.
			int Action = 1;
			if (FOnBeforeCreateCollection != null) {
				FOnBeforeCreateCollection(this, FCurrentRequest.URL, ref Action);
				if (Action == 3) {
					FTLSSelf.DoStatusCode(503);
					return;
				}
			}
			int Err = 0;
			try {
				if (Action == 2) {
					if (FOnCreateCollection != null) {
						Result = 0;
						FOnCreateCollection(this, FCurrentRequest.URL, ref Result);
					}
					else {
						// With Action 2 and no FOnCreateCollection handler, Result becomes 103474,
						// which is nonzero and so ends in 500 below.
						Result = 103474;
					}
				}
				else {
					// An existing target yields 405, and the outer finally still passes it through
					// FOnAfterCreateCollection.
					if (FTLSSelf.ResourceExists(FCurrentRequest.URL, ref ResExists)) {
						Err = 405;
						return;
					}
					ParentURL = SBWebDAVCommon.__Global.URLExtractParent(FCurrentRequest.URL);
					try {
						// Creating needs bit 8 in the parent's access mask. ReportNeedPrivileges
						// answers only when DoGetUserPrivileges returns true and the bit is
						// missing; when it returns false, the check is skipped.
						if (FTLSSelf.DoGetUserPrivileges(ParentURL, ref AccessActions) && ((AccessActions & 8) != 8)) {
							FTLSSelf.ReportNeedPrivileges(ParentURL, 8);
							return;
						}
					}
					finally {
						SBUtils.__Global.ReleaseString(ref ParentURL);
					}
					// For an extended MKCOL, every path CurrentPath builds from the URL's leading
					// elements is checked; for /a/b/c, the paths from one, two and three elements
					// are tested. Any of them that ResourceType flags as an address book directory
					// gives 403.
					if (DataPresent) {
						string[] PathElements = SBStrUtils.__Global.StringSplit(FCurrentRequest.URL, '/', true);
						if (PathElements != null) {
							for (int i = 0; i < PathElements.Length; i++) {
								Path = FTLSSelf.CurrentPath(PathElements, i + 1);
								if (FTLSSelf.ResourceType(Path, ref ResExists, ref IsAddressBook) == SBCustomFSAdapter.TSBFileType.sftDirectory && IsAddressBook) {
									Err = 403;
									return;
								}
								SBUtils.__Global.ReleaseString(ref Path);
							}
						}
					}
					Result = FFSAdapter.DirectoryMake(FCurrentRequest.URL);
				}
				bool Failed = false;
				try {
					// DirectoryMake returning 103427 maps to 409, and any other nonzero result
					// maps to 500.
					if (Result != 0) {
						if (Result == 103427) {
							Err = 409;
							return;
						}
						Err = 500;
						return;
					}
					// These defaults are written for every new collection on either Action: type
					// httpd/unix-directory, the request's Content-Language header, a 20-character
					// random ETag, and the last URL segment as display name.
					Prop = FTLSSelf.GetProperty("DAV:", "getcontenttype");
					Prop.Write(FCurrentRequest.URL, Action, "httpd/unix-directory");
					Prop = FTLSSelf.GetProperty("DAV:", "getcontentlanguage");
					Prop.Write(FCurrentRequest.URL, Action, SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Content-Language"));
					Prop = FTLSSelf.GetProperty("DAV:", "getetag");
					Prop.Write(FCurrentRequest.URL, Action, SBWebDAVCommon.__Global.GenerateRandomStr(20));
					Prop = FTLSSelf.GetProperty("DAV:", "displayname");
					Prop.Write(FCurrentRequest.URL, Action, SBWebDAVCommon.__Global.URLExtractResourceName(FCurrentRequest.URL));
					// 201 is set before the body check, so a plain MKCOL returns here with
					// success.
					Err = 201;
					if (!DataPresent) {
						return;
					}
					// From here on, any early return leaves Failed true, so the inner finally
					// removes the directory just made, unless Action is 2.
					Failed = true;
					Req = new SBXMLCore.TElXMLDOMDocument();
					Response = new SBXMLCore.TElXMLDOMDocument();
					Codec = new SBXMLCharsets.TElXMLUTF8Codec();
					// The reply is written as UTF-8 without a byte-order mark.
					Codec.WriteBOM = false;
					PropsToSet = new SBLists.ArrayList();
					PropValues = new SBStringList.TElStringList();
					try {
						// Rewinding makes the parser start at the first byte, whatever position
						// FData was left at.
						FData.Position = 0;
						Req.LoadFromStream(FData);
					}
					catch (Exception E) {
						// DefaultExceptionHandler decides whether the exception propagates; when
						// it returns false, a malformed body is answered with 400.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, FTLSSelf.InternalObjectID)) {
							throw;
						}
						Err = 400;
						return;
					}
					SBXMLCore.TElXMLDOMNode Root = Req.DocumentElement;
					// The root element must be mkcol in the DAV: namespace.
					if ((Root == null || Root.LocalName != "mkcol") || Root.NamespaceURI != "DAV:") {
						Err = 400;
						return;
					}
					// The reply root is DAV:mkcol-response, prefixed through AppendPrefix; the
					// result for the requested properties is appended under it.
					SBXMLCore.TElXMLDOMNode MkColResponse = Response.CreateElementNS("DAV:", FTLSSelf.AppendPrefix("DAV:", "mkcol-response"));
					Response.AppendChild(MkColResponse);
					SBXMLCore.TElXMLDOMNode Set = SBXMLUtils.__Global.FindChildElementByLocalName(Root as SBXMLCore.TElXMLDOMElement, "set");
					if (Set == null) {
						Err = 400;
						return;
					}
					if (Set != null) {
						SBXMLCore.TElXMLDOMNode PropsNode = SBXMLUtils.__Global.FindChildElementByLocalName(Set as SBXMLCore.TElXMLDOMElement, "prop");
						SBXMLCore.TElXMLDOMNode ResType = SBXMLUtils.__Global.FindChildElementByLocalName(PropsNode as SBXMLCore.TElXMLDOMElement, "resourcetype");
						if (ResType == null) {
							Err = 400;
							return;
						}
						// Both DAV:collection and the CardDAV addressbook element must appear in
						// resourcetype, or the body is rejected with 400. An extended MKCOL here
						// can therefore only create an address book.
						if (SBXMLUtils.__Global.FindChildElement(ResType as SBXMLCore.TElXMLDOMElement, "collection", "DAV:", new string('D', 1)) == null || SBXMLUtils.__Global.FindChildElement(ResType as SBXMLCore.TElXMLDOMElement, "addressbook", "urn:ietf:params:xml:ns:carddav", new string('C', 1)) == null) {
							Err = 400;
							return;
						}
						// Each element child of prop is queued with its inner XML as the value.
						// DAV: properties that are protected, or are getcontentlanguage, getetag
						// or displayname, are left out, since those were written above.
						// Non-element nodes such as whitespace text are skipped.
						PropsNode = PropsNode.FirstChild;
						while (PropsNode != null) {
							if (!(PropsNode is SBXMLCore.TElXMLDOMElement)) {
								PropsNode = PropsNode.NextSibling;
								continue;
							}
							Prop = FTLSSelf.GetProperty(PropsNode.NamespaceURI, PropsNode.LocalName);
							if (!(((Prop != null) && SBStrUtils.__Global.StringEquals(Prop.NS, "DAV:")) && (Prop.Protect || SBStrUtils.__Global.StringEquals(Prop.Name, "getcontentlanguage") || SBStrUtils.__Global.StringEquals(Prop.Name, "getetag") || SBStrUtils.__Global.StringEquals(Prop.Name, "displayname")))) {
								PropsToSet.Add(Prop);
								PropValues.Add((PropsNode as SBXMLCore.TElXMLDOMElement).InnerXML);
							}
							PropsNode = PropsNode.NextSibling;
						}
					}
					// FOnSetAsAddressBook receives the URL with a trailing slash and the current
					// principal. If it leaves AddrBookCreated false, the request fails with 500
					// and the directory is removed.
					if (FTLSSelf.CardDAVOptions.FOnSetAsAddressBook != null) {
						FTLSSelf.CardDAVOptions.FOnSetAsAddressBook(this, SBWebDAVCommon.__Global.URLAddPostfixSlash(FCurrentRequest.URL), FPrincipal, ref AddrBookCreated);
						if (!AddrBookCreated) {
							Err = 500;
							return;
						}
					}
					// PropsToSet and PropValues are paired by index when passed to
					// BuildPropertyWriteResponse. Its returned node becomes the child of
					// mkcol-response.
					SBXMLCore.TElXMLDOMNode ResponseNode = BuildPropertyWriteResponse(Response, FCurrentRequest.URL, Action, PropsToSet, PropValues);
					MkColResponse.AppendChild(ResponseNode);
					Response.SaveToStream(FResponse, 0, Codec);
					Err = 201;
					Failed = false;
				}
				finally {
					if (Failed && (Action != 2)) {
						FFSAdapter.DirectoryRemove(FCurrentRequest.URL);
					}
					Obj = Req;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Obj = Response;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Obj = Codec;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Obj = PropsToSet;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Obj = PropValues;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			finally {
				// FOnAfterCreateCollection may replace Err, so the client gets whatever status the
				// handler leaves.
				if (FOnAfterCreateCollection != null) {
					FOnAfterCreateCollection(this, FCurrentRequest.URL, ref Err);
				}
				FTLSSelf.DoStatusCode(Err);
			}

		}

		/// <summary>
		/// Serves GET. The URL may be rewritten by the before-event. On Action 1, the resource must
		/// exist, be readable, be a file and pass If-Modified-Since. Headers are then sent once,
		/// followed by the whole body or one byte range in buffered chunks.
		/// </summary>
		protected void ProcessGetReq() {
			TElWebDAVServer FTLSSelf = this;
			object FileHandle;
			TElWebDAVProperty Prop;
			byte[] Data = null;
			long DataSize = 0;
			string Value = null;
			int BytesRead = 0;
			string URL = null;
			bool ResExists = false;
			int AccessActions = 0;
			System.DateTime LastModified;
			long RequestedStart;
			long RequestedEnd;
			bool ConnClose;
			bool NeedResponse;
			int Action;
			int OpResult = 0;

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTLSSelf.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessGetReq", "FCurrentRequest Connection: " + FCurrentRequest.Connection);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTLSSelf.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessGetReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			RequestedStart = 0;
			// ConnClose is set when the Connection header matches "CLOSE" under StringEquals. The
			// outer finally then closes the HTTPS connection once the response completes.
			ConnClose = SBStrUtils.__Global.StringEquals(FCurrentRequest.Connection, "CLOSE");
			NeedResponse = true;
			int Err = 0;
			try {
				URL = FCurrentRequest.URL;
				Action = 1;
				if (FOnBeforeDownloadResource != null) {
					// URL is passed by ref, so the before-event can point the download at another
					// resource; the existence, type and property reads below use that URL.
					FOnBeforeDownloadResource(this, ref URL, ref Action);
					if (Action == 3) {
						Err = 503;
						return;
					}
				}
				if (Action == 1) {
					if (!FTLSSelf.ResourceExists(URL, ref ResExists)) {
						Err = 404;
						return;
					}
					if (FTLSSelf.DoGetUserPrivileges(FCurrentRequest.URL, ref AccessActions) && ((AccessActions & __Global.wdpRead) != __Global.wdpRead)) {
						FTLSSelf.ReportNeedPrivileges(FCurrentRequest.URL, __Global.wdpRead);
						return;
					}
					// Anything other than a plain file, such as a collection, is answered with 204
					// and no body.
					if (FTLSSelf.ResourceType(URL) != SBCustomFSAdapter.TSBFileType.sftFile) {
						Err = 204;
						return;
					}
					// If-Modified-Since is applied only when set. The stored getlastmodified value
					// is parsed from HTTP date form, and 304 is sent when it compares earlier than
					// the header date. A missing or unreadable property gives 500.
					if (!SBDateUtils.__Global.IsEmptyDateTime(FCurrentRequest.IfModifiedSince)) {
						Prop = FTLSSelf.GetProperty("DAV:", "getlastmodified");
						if (Prop == null || !Prop.Read(URL, Action, ref Value)) {
							Err = 500;
							return;
						}
						LastModified = SBHTTPSCommon.TElHTTPUtils.HTTPTimeToDateTime(Value);
						if (SBDateUtils.__Global.DateTimeCompare(LastModified, FCurrentRequest.IfModifiedSince) < 0) {
							Err = 304;
							return;
						}
					}
				}
				// The content type falls back to text/plain when the property can't be read. The
				// content length is required, and its absence gives 500.
				Prop = FTLSSelf.GetProperty("DAV:", "getcontenttype");
				if (Prop != null && Prop.Read(URL, Action, ref Value)) {
					FCurrentResponse.ContentType = Value;
				}
				else {
					FCurrentResponse.ContentType = "text/plain";
				}
				Prop = FTLSSelf.GetProperty("DAV:", "getcontentlength");
				if (Prop == null || !Prop.Read(URL, Action, ref Value)) {
					Err = 500;
					return;
				}
				DataSize = SBStrUtils.__Global.StrToInt64(Value);
				SBUtils.__Global.ReleaseString(ref Value);
				// Only the first entry of AcceptRanges is used. A start of -2 makes the end value
				// a count from the end: with DataSize 1000 and end 100, the range becomes
				// 900..999. An end of -2 runs to the last byte, so start 200 gives 200..999.
				if (__Global.RangePresent(FCurrentRequest)) {
					RequestedStart = FCurrentRequest.AcceptRanges.get_RangeStart(0);
					RequestedEnd = FCurrentRequest.AcceptRanges[0];
					if (RequestedStart == -2) {
						RequestedStart = DataSize - RequestedEnd;
						RequestedEnd = DataSize - 1;
					}
					else if (RequestedEnd == -2) {
						RequestedEnd = DataSize - 1;
					}
					FCurrentResponse.ContentRangeStart = RequestedStart;
					FCurrentResponse.ContentRangeEnd = RequestedEnd;
					// ContentRangeFullSize stays -1 if CheckRange rejects the range with 416, and
					// gets the real size only once the range passes. DataSize then becomes the
					// range length; 900..999 gives 100.
					FCurrentResponse.ContentRangeFullSize = -1;
					if (!__Global.CheckRange(FCurrentRequest, DataSize)) {
						Err = 416;
						return;
					}
					FCurrentResponse.ContentRangeFullSize = DataSize;
					DataSize = RequestedEnd - RequestedStart + 1;
					Err = 206;
				}
				else {
					Err = 200;
				}
				// FileHandle stays null on the handler path, and the finally relies on that to
				// decide whether to close a file.
				FileHandle = null;
				if (Action == 2) {
					if (FOnDownloadResource != null) {
						OpResult = 0;
						// On Action 2, the handler receives the start offset instead of a seek
						// being done. A nonzero OpResult, including the 103474 used when no
						// handler is set, gives 404.
						FOnDownloadResource(this, URL, RequestedStart, ref OpResult);
					}
					else {
						OpResult = 103474;
					}
					if (OpResult != 0) {
						Err = 404;
						return;
					}
				}
				else {
					// The file is opened with ssmDenyWrite. A failed seek to the range start also
					// reports 416 and resets the full size to -1.
					if (FFSAdapter.FileOpen(URL, 1, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref FileHandle) != 0) {
						Err = 404;
						return;
					}
					if (__Global.RangePresent(FCurrentRequest) && FFSAdapter.FileSeek(FileHandle, RequestedStart, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoBegin) < 0) {
						FCurrentResponse.ContentRangeFullSize = -1;
						Err = 416;
						return;
					}
				}
				try {
					// Headers go out before the body. NeedResponse is then cleared so the outer
					// finally doesn't send them again, though it still calls DoStatusCode and
					// ResponseComplete.
					FTLSSelf.DoStatusCode(Err);
					FTLSSelf.SetResponseHeaders(ref ConnClose);
					FCurrentResponse.ContentLength = DataSize;
					FTLSSelf.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
					NeedResponse = false;
					// The buffer is sized to the smaller of the remaining bytes and
					// FSendBufferSize, and resized after each send. With 10000 bytes and a 4096
					// buffer, chunks of 4096, 4096 and 1808 go out. The loop stops on a zero-byte
					// read or once DataSize reaches zero.
					SBUtils.__Global.SetLength(ref Data, (int)SBUtils.__Global.Min(DataSize, FSendBufferSize));
					do {
						if (Action == 2) {
							if (FOnReadResource != null) {
								FOnReadResource(this, ref Data, (Data != null) ? Data.Length : 0, out BytesRead, ref OpResult);
							}
							else {
								OpResult = 103474;
							}
						}
						else {
							BytesRead = FFSAdapter.FileRead(FileHandle, Data, 0, (Data != null) ? Data.Length : 0, ref OpResult);
						}
						// A read error sets Err to 500 and leaves the loop; by then the headers
						// have already been sent.
						if (OpResult != 0) {
							Err = 500;
							return;
						}
						if (BytesRead > 0) {
							FHTTPSServer.SendResponseData(Data, 0, BytesRead);
							DataSize -= BytesRead;
							SBUtils.__Global.SetLength(ref Data, (int)SBUtils.__Global.Min(DataSize, FSendBufferSize));
						}
					}
					while (!((BytesRead == 0) || (DataSize <= 0)));
				}
				finally {
					SBUtils.__Global.ReleaseArray(ref Data);
					// On Action 2, the completion handler gets Err translated by
					// WebDAVStatusCodeToFileError. If the handler returns a different value, Err
					// is rebuilt from it with WebDAVFileErrorToStatusCode. Without that handler,
					// Err becomes 400.
					if (Action == 2) {
						if (FOnDownloadResourceCompleted != null) {
							OpResult = __Global.WebDAVStatusCodeToFileError(Err);
							FOnDownloadResourceCompleted(this, URL, ref OpResult);
							if (__Global.WebDAVStatusCodeToFileError(Err) != OpResult) {
								Err = __Global.WebDAVFileErrorToStatusCode(OpResult);
							}
						}
						else {
							Err = 400;
						}
					}
					else if (FileHandle != null) {
						FFSAdapter.FileClose(FileHandle);
					}
				}
			}
			finally {
				// FOnAfterDownloadResource sees the possibly rewritten URL and may change Err.
				// Headers are sent here only when the body path never sent them, for example after
				// 404 or 304. ResponseComplete runs on every exit through this finally.
				if (FOnAfterDownloadResource != null) {
					FOnAfterDownloadResource(this, URL, ref Err);
				}
				FTLSSelf.DoStatusCode(Err);
				if (NeedResponse) {
					FTLSSelf.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
				}
				FHTTPSServer.ResponseComplete();
				if (ConnClose) {
					FHTTPSServer.Close(false);
				}
			}
		}

		/// <summary>
		/// Answers HEAD with the status, content type and, for files, the content length, but no
		/// body. Action 2 reads length and type from the property objects directly, giving 404 when
		/// the length can't be read. Action 1 first checks existence and read privilege.
		/// </summary>
		protected void ProcessHeadReq() {
			TElWebDAVServer FTLSSelf = this;
			TElWebDAVProperty Prop;
			string Value = null;
			bool ResExists = false;
			int AccessActions = 0;

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTLSSelf.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessHeadReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			int Action = 1;
			if (FOnBeforeReadProperties != null) {
				FOnBeforeReadProperties(this, FCurrentRequest.URL, ref Action);
				if (Action == 3) {
					FTLSSelf.DoStatusCode(503);
					return;
				}
			}
			int Err = 0;
			try {
				if (Action == 2) {
					Prop = FTLSSelf.GetProperty("DAV:", "getcontentlength");
					if (Prop.Read(FCurrentRequest.URL, Action, ref Value)) {
						FCurrentResponse.ContentLength = SBStrUtils.__Global.StrToInt64(Value);
					}
					else {
						Err = 404;
						return;
					}
					Prop = FTLSSelf.GetProperty("DAV:", "getcontenttype");
					if (Prop.Read(FCurrentRequest.URL, Action, ref Value)) {
						FCurrentResponse.ContentType = Value;
					}
					else {
						FCurrentResponse.ContentType = "text/plain";
					}
				}
				else {
					if (!FTLSSelf.ResourceExists(FCurrentRequest.URL, ref ResExists)) {
						Err = 404;
						return;
					}
					if (FTLSSelf.DoGetUserPrivileges(FCurrentRequest.URL, ref AccessActions) && ((AccessActions & __Global.wdpRead) != __Global.wdpRead)) {
						FTLSSelf.ReportNeedPrivileges(FCurrentRequest.URL, __Global.wdpRead);
						return;
					}
					// Collections get the httpd/unix-directory type and no length. For a file
					// whose length property can't be read, ContentLength keeps whatever it already
					// held.
					if (FTLSSelf.ResourceType(FCurrentRequest.URL) == SBCustomFSAdapter.TSBFileType.sftDirectory) {
						FCurrentResponse.ContentType = "httpd/unix-directory";
					}
					else {
						Prop = FTLSSelf.GetProperty("DAV:", "getcontentlength");
						if (Prop.Read(FCurrentRequest.URL, Action, ref Value)) {
							FCurrentResponse.ContentLength = SBStrUtils.__Global.StrToInt64(Value);
						}
						Prop = FTLSSelf.GetProperty("DAV:", "getcontenttype");
						if (Prop.Read(FCurrentRequest.URL, Action, ref Value)) {
							FCurrentResponse.ContentType = Value;
						}
						else {
							FCurrentResponse.ContentType = "text/plain";
						}
						SBUtils.__Global.ReleaseString(ref Value);
					}
				}
				// Only a path that reaches this line reports 200.
				Err = 200;
			}
			finally {
				if (FOnAfterReadProperties != null) {
					FOnAfterReadProperties(this, FCurrentRequest.URL, ref Err);
				}
				FTLSSelf.DoStatusCode(Err);
			}

		}

		/// <summary>
		/// Answers OPTIONS with the allowed methods and DAV compliance classes. Both header lists
		/// grow with the ACL, CalDAV and CardDAV options.
		/// </summary>
		protected void ProcessOptionsReq() {
			TElWebDAVServer FTLSSelf = this;
			bool ResExists = false;
			int AccessActions = 0;
			string Header;
			int Result;

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTLSSelf.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessOptionsReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			int Action = 1;
			int Err = 0;
			if (FOnBeforeCustomRequest != null) {
				FOnBeforeCustomRequest(this, "OPTIONS", FCurrentRequest.URL, ref Action);
				if (Action == 3) {
					Err = 503;
					FTLSSelf.DoStatusCode(Err);
					return;
				}
			}
			try {
				Err = 200;
				// With Action 2, the request succeeds only when FOnCustomRequest exists and leaves
				// Result at zero; otherwise the answer is 400.
				if (Action == 2) {
					if (FOnCustomRequest != null) {
						Result = 0;
						FOnCustomRequest(this, "OPTIONS", FCurrentRequest.URL, ref Result);
						if (Result != 0) {
							Err = 400;
							return;
						}
					}
					else {
						Err = 400;
						return;
					}
				}
				else {
					if (!FTLSSelf.ResourceExists(FCurrentRequest.URL, ref ResExists)) {
						Err = 404;
						return;
					}
					if (FTLSSelf.DoGetUserPrivileges(FCurrentRequest.URL, ref AccessActions) && ((AccessActions & __Global.wdpRead) != __Global.wdpRead)) {
						FTLSSelf.ReportNeedPrivileges(FCurrentRequest.URL, __Global.wdpRead);
						return;
					}
					if (FMSCompatible) {
						FCurrentResponse.CustomHeaders.Add("MS-Author-Via: DAV");
					}
					// REPORT and ACL are added only when ACL is on and a principal backend is set;
					// MKCALENDAR is added only with CalDAV.
					Header = "Allow: OPTIONS,PUT,POST,GET,HEAD,DELETE,PROPFIND,PROPPATCH,COPY,MOVE,LOCK,UNLOCK";
					if ((FTLSSelf.ACLOptions.UseACL) && (FTLSSelf.ACLOptions.PrincipalBackend != null)) {
						Header += ",REPORT,ACL";
					}
					if (FTLSSelf.CalDAVOptions.UseCalDAV) {
						Header += ",MKCALENDAR";
					}
					FCurrentResponse.CustomHeaders.Add(Header);
					SBUtils.__Global.ReleaseString(ref Header);
					// Class 2 is advertised only when FGlobalLockList exists. With locking, ACL
					// and CalDAV all on, the header reads "DAV:
					// 1,2,3,access-control,calendar-access". CardDAV adds a separate "DAV:
					// extended-mkcol" header and appends ",addressbook".
					if (FGlobalLockList != null) {
						Header = "DAV: 1,2,3";
					}
					else {
						Header = "DAV: 1,3";
					}
					if ((FTLSSelf.ACLOptions.UseACL) && (FTLSSelf.ACLOptions.PrincipalBackend != null)) {
						Header += ",access-control";
					}
					if (FTLSSelf.CalDAVOptions.UseCalDAV) {
						Header += ",calendar-access";
					}
					if (FTLSSelf.CardDAVOptions.UseCardDAV) {
						FCurrentResponse.CustomHeaders.Add("DAV: extended-mkcol");
						Header += ",addressbook";
					}
					FCurrentResponse.CustomHeaders.Add(Header);
					SBUtils.__Global.ReleaseString(ref Header);
				}
			}
			finally {
				if (FOnAfterCustomRequest != null) {
					FOnAfterCustomRequest(this, "OPTIONS", FCurrentRequest.URL, ref Err);
				}
				FTLSSelf.DoStatusCode(Err);
			}

		}

		/// <summary>
		/// Handles DELETE. For a collection, it gathers the directory and every entry below it. It
		/// then releases locks on the request URL that the If header covers, and deletes each entry
		/// in comparer order. Per-entry failures are collected into a 207 multistatus body in
		/// FRespXML.
		/// </summary>
		protected void ProcessDeleteReq() {
			TElWebDAVServer FTLSSelf = this;
			SBWebDAVCommon.TElWebDAVLock Lock = null;
			SBWebDAVCommon.TSBWebDAVDepth Depth;
			SBLists.ArrayList Locks = null;
			SBStringList.TElStringList URLs;
			SBCustomFSAdapter.TElVFSEntryInformationList Entries = null;
			string ParentURL = null;
			string LockToken = null;
			bool ResExists = false;
			int AccessActions = 0;
			int Action;
			int Err = 0;
			object Obj;

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTLSSelf.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessDeleteReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			Action = 1;
			if (FOnBeforeRemoveResource != null) {
				FOnBeforeRemoveResource(this, FCurrentRequest.URL, ref Action);
				if (Action == 3) {
					FTLSSelf.DoStatusCode(503);
					return;
				}
			}
			try {
				if (Action == 2) {
					// With Action 2, ResourceDelete is called once with that Action; zero gives
					// 204 and anything else 400.
					if (FTLSSelf.ResourceDelete(FCurrentRequest.URL, Action) == 0) {
						Err = 204;
					}
					else {
						Err = 400;
					}
				}
				else {
					if (!FTLSSelf.ResourceExists(FCurrentRequest.URL, ref ResExists)) {
						Err = 404;
						return;
					}
					// When ResourceExists sets its flag, the request is refused with 403 before
					// any privilege check.
					if (ResExists) {
						Err = 403;
						return;
					}
					ParentURL = SBWebDAVCommon.__Global.URLExtractParent(FCurrentRequest.URL);
					// Deletion needs bit 16 in the parent's access mask.
					if (FTLSSelf.DoGetUserPrivileges(ParentURL, ref AccessActions) && ((AccessActions & 16) != 16)) {
						FTLSSelf.ReportNeedPrivileges(ParentURL, 16);
						return;
					}
					URLs = new SBStringList.TElStringList();
					try {
						if (FTLSSelf.ResourceType(FCurrentRequest.URL) == SBCustomFSAdapter.TSBFileType.sftDirectory) {
							try {
								// A collection accepts only an infinite Depth. An unparsable Depth
								// header counts as infinity when DefaultExceptionHandler doesn't
								// rethrow; any other value gives 400.
								Depth = SBWebDAVCommon.__Global.StrToDepth(SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Depth"));
							}
							catch (Exception E) {
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, FTLSSelf.InternalObjectID)) {
									throw;
								}
								Depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
							}
							if (Depth != SBWebDAVCommon.TSBWebDAVDepth.wddInfinity) {
								Err = 400;
								return;
							}
							URLs.Add(SBWebDAVCommon.__Global.URLAddPostfixSlash(FCurrentRequest.URL));
							try {
								// Entries are enumerated recursively with the "*" mask. Each
								// FullName is joined to the slash-terminated request URL, and
								// directories get a trailing slash to tell them apart from files.
								if (FFSAdapter.EnumDirectoryEntries(FCurrentRequest.URL, new string('*', 1), true, out Entries) != 0) {
									Err = 500;
									return;
								}
								if (Entries != null) {
									for (int i = 0; i < Entries.Count; i++) {
										if (Entries[i].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory) {
											URLs.Add(SBWebDAVCommon.__Global.URLAddPostfixSlash(FCurrentRequest.URL) + SBWebDAVCommon.__Global.URLFixSlashes(Entries[i].FullName) + "/");
										}
										else {
											URLs.Add(SBWebDAVCommon.__Global.URLAddPostfixSlash(FCurrentRequest.URL) + SBWebDAVCommon.__Global.URLFixSlashes(Entries[i].FullName));
										}
									}
								}
							}
							finally {
								Obj = Entries;
								SBUtils.__Global.FreeAndNil(ref Obj);
							}
							// TURLDeleteCompare sets the order in which the entries are deleted
							// below.
							URLs.Sort(new TURLDeleteCompare());
						}
						else {
							URLs.Add(FCurrentRequest.URL);
						}
						if (FGlobalLockList != null) {
							// The If header carries the lock token. The global lock list is
							// entered for the unlock step and left in the finally. UnlockURL can
							// fill Err and FRespXML, and when it returns false the request ends
							// with what it set. On success, only locks whose URL equals the
							// request URL exactly are removed.
							LockToken = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "If");
							FGlobalLockList.Enter(false);
							try {
								if (FTLSSelf.UnlockURL(FCurrentRequest.URL, LockToken, ref Locks, ref Lock, ref Err, ref FRespXML)) {
									for (int i = 0; i < Locks.Count; i++) {
										if ((Locks[i] as SBWebDAVCommon.TElWebDAVLock).URL == FCurrentRequest.URL) {
											FGlobalLockList.Remove(Locks[i] as SBWebDAVCommon.TElWebDAVLock);
										}
									}
								}
								else {
									return;
								}
							}
							finally {
								FGlobalLockList.Done();
								Obj = Locks;
								SBUtils.__Global.FreeAndNil(ref Obj);
							}
						}
						for (int i = 0; i < URLs.Count; i++) {
							// An entry still locked, where URLChild(lock URL, request URL) is
							// false, is reported as 423 with lock-token-submitted. A failed
							// ResourceDelete is reported as 500. Both URLs are XML-escaped with
							// SecurityElement.Escape.
							Lock = FTLSSelf.URLLocked(URLs[i]);
							if ((Lock != null) && !SBWebDAVCommon.__Global.URLChild(Lock.URL, FCurrentRequest.URL)) {
								FRespXML = FRespXML + "<d:response><d:href>" + System.Security.SecurityElement.Escape(Lock.URL) + "</d:href><d:status>HTTP/1.1 423 Locked</d:status><d:error><d:lock-token-submitted/></d:error></d:response>";
							}
							else if (FTLSSelf.ResourceDelete(URLs[i], Action) != 0) {
								FRespXML = FRespXML + "<d:response><d:href>" + System.Security.SecurityElement.Escape(URLs[i]) + "</d:href><d:status>HTTP/1.1 500 Internal Server Error</d:status></d:response>";
							}
						}
						// Any accumulated text, including what UnlockURL may have added, is
						// wrapped in a DAV: multistatus document and answered with 207. An empty
						// FRespXML means no entry was reported, and 204 is returned.
						if (!string.IsNullOrEmpty(FRespXML)) {
							FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><d:multistatus xmlns:d=\"DAV:\">" + FRespXML + "</d:multistatus>";
							Err = 207;
							return;
						}
						Err = 204;
					}
					finally {
						Obj = URLs;
						SBUtils.__Global.FreeAndNil(ref Obj);
						SBUtils.__Global.ReleaseString(ref LockToken);
						SBUtils.__Global.ReleaseString(ref ParentURL);
					}
				}
			}
			finally {
				// FOnAfterRemoveResource may change Err before it is sent, on every exit after the
				// before-event.
				if (FOnAfterRemoveResource != null) {
					FOnAfterRemoveResource(this, FCurrentRequest.URL, ref Err);
				}
				FTLSSelf.DoStatusCode(Err);
			}

		}
	}
}
