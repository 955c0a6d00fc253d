/*
 * Routes each parsed WebDAV request to a method handler, implements the REPORT and MKCALENDAR
 * handlers, and sends the finished response. ProcessRequest first checks for well-known URLs and
 * may set a redirect flag. Otherwise it dispatches on the HTTP method, or on the upper-cased
 * custom method name. Handlers leave a body in FResponse, FResponseStream, FResponseFile or
 * FRespXML and report a status through DoStatusCode. SendResponse then picks one body source, sets
 * the content length, applies SetResponseHeaders and writes headers and body through FHTTPSServer.
 * Before-events can hand a request to the host (value 2) or stop it (value 3), and after-events
 * can change the final status.
 */
using System;
using System.Collections;

using System.IO;
using System.Net.Sockets;

#pragma warning disable 219, 1717

namespace SBWebDAVServer
{
	public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase
	{
		/// <summary>
		/// Handles REPORT by checking existence and read privilege, parsing the XML body and
		/// dispatching on the root element to a specific report handler. The host can take over the
		/// whole request through the custom-request events.
		/// </summary>
		protected internal void ProcessReportReq()
		{
			int CustomResult;
			SBWebDAVCommon.TSBWebDAVDepth Depth;
			SBXMLCore.TElXMLDOMDocument ReqDoc;
			SBXMLCore.TElXMLDOMElement DocRoot;
			bool Exists = false;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessReportReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			// An empty body is rejected with 400 before any event fires.
			if (SBStreams.__Global.StreamSize(FData) == 0)
			{
				DoStatusCode(400);
				return;
			}
			
			// The outer finally passes StatusCode to FOnAfterCustomRequest and then DoStatusCode,
			// so every early return inside the try must set it first.
			int StatusCode = 0;
			int MustCreateResponse = 1;
			if (FOnBeforeCustomRequest != null)
			{
				FOnBeforeCustomRequest(this, "REPORT", FCurrentRequest.URL, ref MustCreateResponse);
				// Value 3 returns before the try block, so neither the after-event nor
				// DoStatusCode runs for this request.
				if (MustCreateResponse == 3)
					return;
			}
			
			try
			{
				// Value 2 lets the host handle the report. A nonzero CustomResult, or having no
				// handler at all, ends with 400; a zero result falls through to 200.
				if (MustCreateResponse == 2)
				{
					if (FOnCustomRequest != null)
					{
						CustomResult = 0; 
						FOnCustomRequest(this, "REPORT", FCurrentRequest.URL, ref CustomResult);
						if (CustomResult != 0)
						{
							StatusCode = 400;
							return;
						}
					}
					else 
					{
						StatusCode = 400;
						return;
					}
				}
				else
				{
					if (!ResourceExists(FCurrentRequest.URL, ref Exists))
					{
						StatusCode = 404;
						return;
					}
					// Stays -1, with every bit set, when DoGetUserPrivileges returns false. That
					// value is what reaches the principal-match and principal-property-search
					// handlers.
					int Privileges = -1;
					if (DoGetUserPrivileges(FCurrentRequest.URL, ref Privileges))
					{
						if ((Privileges & __Global.wdpRead) != __Global.wdpRead)
						{
							ReportNeedPrivileges(FCurrentRequest.URL, __Global.wdpRead);
							return;
						}
					}
					
					try
					{
						// A Depth header that fails to parse falls back to depth zero, unless
						// DefaultExceptionHandler asks for the exception to be rethrown.
						Depth = SBWebDAVCommon.__Global.StrToDepth(SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Depth"));
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
						Depth = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
					}
					
					ReqDoc = new SBXMLCore.TElXMLDOMDocument();
					
					try
					{
						try
						{
							// Rewinds so the XML is read from the start, wherever the stream
							// position was left.
							FData.Position = 0;
							ReqDoc.LoadFromStream(FData);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
								throw;
							StatusCode = 400;
							return;
						}
						
						
						DocRoot = ReqDoc.DocumentElement;
						// The first two reports must be in the DAV: namespace, while
						// principal-property-search and principal-search-property-set match on
						// local name only. The CardDAV and CalDAV reports need their option
						// enabled and their own namespace. Any other root gives 400.
						if ((DocRoot.LocalName == "acl-principal-prop-set") && (DocRoot.NamespaceURI == "DAV:"))
							ProcessACLPrincipalPropSetReport(Depth, DocRoot);
						else if ((DocRoot.LocalName == "principal-match") && (DocRoot.NamespaceURI == "DAV:"))
							ProcessPrincipalMatchReport(Depth, DocRoot, Privileges);
						else if (DocRoot.LocalName == "principal-property-search")
							ProcessPrincipalPropertySearchReport(Depth, DocRoot, Privileges);
						else if (DocRoot.LocalName == "principal-search-property-set")
							ProcessPrincipalSearchPropertySetReport(Depth, DocRoot);
						else if ((FCardDAVOptions.UseCardDAV &&
							((DocRoot.LocalName == "addressbook-query") || (DocRoot.LocalName == "addressbook-multiget"))) &&
							(DocRoot.NamespaceURI == "urn:ietf:params:xml:ns:carddav"))
							ProcessAddressBookQueryReport(Depth, DocRoot);
						else if ((FCalDAVOptions.UseCalDAV &&
							((DocRoot.LocalName == "calendar-query") || (DocRoot.LocalName == "calendar-multiget") ||
							(DocRoot.LocalName == "free-busy-query"))) &&
							(DocRoot.NamespaceURI == "urn:ietf:params:xml:ns:caldav"))
							ProcessCalendarQueryReport(Depth, DocRoot);
						else
						{
							StatusCode = 400;
							return;
						}
					}
					finally
					{
						// Frees the request document on every path, including the 400 returns
						// above.
						object DocObj = ReqDoc;
						SBUtils.__Global.FreeAndNil(ref DocObj);
						ReqDoc = null;
					}
				}
				// Reached only after a report handler or the custom handler returns normally; the
				// after-event may still change this 200.
				StatusCode = 200;
			}
			finally
			{
				if (FOnAfterCustomRequest != null)
					FOnAfterCustomRequest(this, "REPORT", FCurrentRequest.URL, ref StatusCode);
				DoStatusCode(StatusCode);
			}
		}

		/// <summary>
		/// Handles MKCALENDAR by creating a collection, writing default properties, applying the
		/// requested properties and optionally marking the collection as a calendar. Any failure
		/// after creation removes the collection again.
		/// </summary>
		protected internal void ProcessMkCalendarReq()
		{
			TElWebDAVProperty Prop;
			bool Exists = false;
			string ParentPath;
			int Privileges = 0;
			bool CalendarSet = false;

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessMkCalendarReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			// Rejected with 400 when CalDAV is disabled or the body is empty, before any event
			// fires.
			if ((!CalDAVOptions.UseCalDAV) || (SBStreams.__Global.StreamSize(FData) == 0))
			{
				DoStatusCode(400);
				return;
			}

			SBXMLCore.TElXMLDOMDocument ReqDoc = null;
			SBXMLCore.TElXMLDOMDocument RespDoc = null;
			SBLists.ArrayList ReqPropList = null;
			SBStringList.TElStringList ReqValList = null;
			bool OperationSuccess;
			int ResultCode;
			int MustCreateResponse = 1;
			if (FOnBeforeCreateCalendar != null)
			{
				FOnBeforeCreateCalendar(this, FCurrentRequest.URL, ref MustCreateResponse);
				// A cancel from the before-event answers 503 directly, skipping
				// FOnAfterCreateCalendar.
				if (MustCreateResponse == 3)
				{
					DoStatusCode(503);
					return;
				}
			}

			int StatusCode = 0;
			try
			{
				// In host mode, a missing FOnCreateCalendar yields ResultCode 103474. Because that
				// is nonzero and not 103427, it ends as 500 below.
				if (MustCreateResponse == 2)
				{
					if (FOnCreateCalendar != null)
					{
						ResultCode = 0;
						FOnCreateCalendar(this, FCurrentRequest.URL, ref ResultCode);
					}
					else
						ResultCode = 103474;
				}
				else
				{
					// An existing target gets 423 with a resource-must-be-null error body, which
					// SendResponse writes from FRespXML.
					if (ResourceExists(FCurrentRequest.URL, ref Exists))
					{
						FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\"><D:resource-must-be-null/></D:error>";
						StatusCode = 423;
						return;
					}
					ParentPath = SBWebDAVCommon.__Global.URLExtractParent(FCurrentRequest.URL);
					try
					{
						if (DoGetUserPrivileges(ParentPath, ref Privileges))
						{
							// Creating the calendar requires privilege bit 8 on the parent
							// collection, not on the target URL.
							if ((Privileges & 8) != 8)
							{
								ReportNeedPrivileges(ParentPath, 8);
								return;
							}
						}
					}
					finally
					{
						SBUtils.__Global.ReleaseString(ref ParentPath);
					}
					ResultCode = FFSAdapter.DirectoryMake(FCurrentRequest.URL);
				}
				OperationSuccess = false;
				try
				{
					// Maps the creation result: 103427 becomes 409 and any other nonzero code
					// becomes 500, for example 103474 from the branch above.
					if (ResultCode != 0)
					{
						if (ResultCode == 103427)
							StatusCode = 409;
						else
							StatusCode = 500;
						return;
					}
					// From here until the flag is cleared near the end, any return (bad XML, a
					// missing set or prop element, or a refused FOnSetAsCalendar) makes the
					// finally remove the new directory unless the host created it.
					OperationSuccess = true;
					// Default properties are written before the body is parsed. The etag is a
					// fresh 20-character random string and the display name is the last URL
					// segment.
					Prop = GetProperty("DAV:", "getcontenttype");
					Prop.Write(FCurrentRequest.URL, MustCreateResponse, "httpd/unix-directory");
					Prop = GetProperty("DAV:", "getcontentlanguage");
					Prop.Write(FCurrentRequest.URL, MustCreateResponse, SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Content-Language"));
					Prop = GetProperty("DAV:", "getetag");
					Prop.Write(FCurrentRequest.URL, MustCreateResponse, SBWebDAVCommon.__Global.GenerateRandomStr(20));
					Prop = GetProperty("DAV:", "displayname");
					Prop.Write(FCurrentRequest.URL, MustCreateResponse, SBWebDAVCommon.__Global.URLExtractResourceName(FCurrentRequest.URL));

					// 201 stands unless property errors turn the reply into 207 below.
					StatusCode = 201;

					ReqDoc = new SBXMLCore.TElXMLDOMDocument();
					RespDoc = new SBXMLCore.TElXMLDOMDocument();
					ReqPropList = new SBLists.ArrayList();
					ReqValList = new SBStringList.TElStringList();

					try
					{
						FData.Position = 0;
						ReqDoc.LoadFromStream(FData);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
						StatusCode = 400;
						return;
					}
					SBXMLCore.TElXMLDOMNode ReqDocRoot = ReqDoc.DocumentElement,
						ReqNode, ReqChildNode, RespDocRoot, RespNode;
					// The root must be mkcalendar in the CalDAV namespace; otherwise the reply is
					// 400 and the collection is rolled back.
					if (ReqDocRoot == null || ReqDocRoot.LocalName != "mkcalendar" ||
						ReqDocRoot.NamespaceURI != "urn:ietf:params:xml:ns:caldav")
					{
						StatusCode = 400;
						return;
					}
					RespDocRoot = RespDoc.CreateElementNS("urn:ietf:params:xml:ns:caldav",
						AppendPrefix("urn:ietf:params:xml:ns:caldav", "mkcalendar-response"));
					RespDoc.AppendChild(RespDocRoot);

					ReqNode = SBXMLUtils.__Global.FindChildElementByLocalName(ReqDocRoot as SBXMLCore.TElXMLDOMElement, "set");
					if (ReqNode == null)
					{
						StatusCode = 400;
						return;
					}
					if (ReqNode != null)
					{
						ReqNode = SBXMLUtils.__Global.FindChildElementByLocalName(ReqNode as SBXMLCore.TElXMLDOMElement, "prop");
						if (ReqNode == null)
						{
							StatusCode = 400;
							return;
						}
						ReqChildNode = ReqNode.FirstChild;
						// Only getcontentlanguage, getetag, displayname and resourcetype in DAV:
						// are collected, each paired with its element's inner XML. Other requested
						// properties are silently ignored.
						while (ReqChildNode != null)
						{
							Prop = GetProperty(ReqChildNode.NamespaceURI, ReqChildNode.LocalName);
							if ((Prop != null) && (Prop.NS == "DAV:") &&
									((Prop.Name == "getcontentlanguage") || (Prop.Name == "getetag") ||
									(Prop.Name == "displayname") || (Prop.Name == "resourcetype")))
							{
								ReqPropList.Add(Prop);
								ReqValList.Add(((SBXMLCore.TElXMLDOMElement)ReqChildNode).InnerXML);
							}
							ReqChildNode = ReqChildNode.NextSibling;
						}
					}

					// When this handler exists it must set CalendarSet to true; otherwise the
					// reply is 500 and the directory is removed.
					if (CalDAVOptions.FOnSetAsCalendar != null)
					{
						CalDAVOptions.FOnSetAsCalendar(this, FCurrentRequest.URL, FPrincipal, ref CalendarSet);
						if (!CalendarSet)
						{
							StatusCode = 500;
							return;
						}
					}

					// A non-null node is appended under mkcalendar-response and serialized as
					// UTF-8 without a BOM into FResponse, making the status 207.
					RespNode = BuildPropertyErrorResponse(RespDoc, FCurrentRequest.URL, MustCreateResponse, ReqPropList, ReqValList);
					if (RespNode != null)
					{
						SBXMLCharsets.TElXMLCodec Codec = new SBXMLCharsets.TElXMLUTF8Codec();
						Codec.WriteBOM = false;
						try
						{
							RespDocRoot.AppendChild(RespNode);
							RespDoc.SaveToStream(FResponse, 0, Codec);
						}
						finally
						{
							object CodecObj = Codec;
							SBUtils.__Global.FreeAndNil(ref CodecObj);
							Codec = null;
						}
						StatusCode = 207;
					}
					// Clearing the flag on the success path keeps the collection when the finally
					// runs.
					OperationSuccess = false;
				}
				finally
				{
					// Rolls back only collections that this server created through FFSAdapter; in
					// host mode (value 2) nothing is removed.
					if ((OperationSuccess == true) && (MustCreateResponse != 2))
						FFSAdapter.DirectoryRemove(FCurrentRequest.URL);
					object Obj = ReqDoc;
					SBUtils.__Global.FreeAndNil(ref Obj);
					ReqDoc = null;
					Obj = RespDoc;
					SBUtils.__Global.FreeAndNil(ref Obj);
					RespDoc = null;
					Obj = ReqPropList;
					SBUtils.__Global.FreeAndNil(ref Obj);
					ReqPropList = null;
					Obj = ReqValList;
					SBUtils.__Global.FreeAndNil(ref Obj);
					ReqValList = null;
				}
		 	}
			finally
			{
				if (FOnAfterCreateCalendar != null)
					FOnAfterCreateCalendar(this, FCurrentRequest.URL, ref StatusCode);
				DoStatusCode(StatusCode);
			}
		}

		/// <summary>
		/// Any method without a handler is answered with 501 Not Implemented.
		/// </summary>
		protected internal void ProcessUnknownReq()
		{
			DoStatusCode(501);
		}

		/// <summary>
		/// Fills response headers just before sending. DoClose tells the caller whether to close
		/// the connection afterwards.
		/// </summary>
		protected internal void SetResponseHeaders(ref bool DoClose)
		{
			if (FServerName != null && (FServerName).Length > 0)
				FCurrentResponse.Server = FServerName;
			if (FCurrentResponse.ContentType == null || (FCurrentResponse.ContentType).Length == 0)
				FCurrentResponse.ContentType = FResponseContentType;
			// FOnResponse runs after Server and Content-Type are set but before keep-alive is
			// decided.
			if (FOnResponse != null)
				FOnResponse(this, FCurrentResponse, FResponse);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "SetResponseHeaders", "FCurrentRequest Connection: " + FCurrentRequest.Connection);
			// The comparison is exact and case-sensitive: "CLOSE" closes the connection, while
			// "close" gives DoClose false and keep-alive true. An empty Connection header turns
			// keep-alive off but does not close.
			DoClose = (FCurrentRequest.Connection == ("CLOSE"));
			if (DoClose || (FCurrentRequest.Connection == null || (FCurrentRequest.Connection).Length == 0))
				FCurrentResponse.UseKeepAlive = false;
			else
				FCurrentResponse.UseKeepAlive = true;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "SetResponseHeaders", "DoClose: " + SBUtils.__Global.SBBoolToStr(DoClose));
		}

		/// <summary>
		/// Builds the status line, headers and body of the current response and sends them, then
		/// closes the connection if the request asked for it.
		/// </summary>
		protected internal void SendResponse()
		{
			bool DoClose = false;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "SendResponse", "FCurrentRequest Method: " + SBStrUtils.__Global.IntToStr((int)FCurrentRequest.Method));
			// GET requests return here without this method sending anything.
			if (FCurrentRequest.Method == SBHTTPSCommon.TSBHTTPMethod.hmGet)
				return;
			
			if (!FRedirectToAddressBook && !FRedirectToCalendar)
			{
				byte[] RespXMLBytes;
				// Body sources are tried in order: an existing FResponseStream, then
				// FResponseFile, then FRespXML, then whatever is already in FResponse.
				if (FResponseStream != null)
				{
					SBStreams.__Global.StreamRewind(FResponseStream);
					FCurrentResponse.ContentLength = SBStreams.__Global.StreamSize(FResponseStream);
				}
				else if (!SBStrUtils.__Global.StringIsEmpty(FResponseFile) == true)
				{
					// A stream opened from FResponseFile is owned here, so FCloseResponseStream
					// makes sure it is freed after sending.
					FResponseStream = new FileStream(FResponseFile, FileMode.Open, FileAccess.Read, FileShare.Read);
					FCloseResponseStream = true;
					FCurrentResponse.ContentLength = SBStreams.__Global.StreamSize(FResponseStream);
					SBUtils.__Global.ReleaseString(ref FResponseFile);
				}
				else
				{
					if (!SBStrUtils.__Global.StringIsEmpty(FRespXML) == true)
					{
						// FRespXML replaces any earlier FResponse contents and is then cleared, so
						// it is not sent again.
						RespXMLBytes = SBUtils.__Global.BytesOfString(FRespXML);
						SBStreams.__Global.StreamClear(FResponse);
						FResponse.Write(RespXMLBytes, 0, (RespXMLBytes != null) ? RespXMLBytes.Length : 0);
						SBUtils.__Global.ReleaseArray(ref RespXMLBytes);
						FRespXML = "";
					}
					FResponse.Position = 0;
					FCurrentResponse.ContentLength = SBStreams.__Global.StreamSize(FResponse);
				}
			}
			else 
			{
				// For well-known URL redirects, the first href of the principal's address book or
				// calendar home set becomes a 303 Location. With no hrefs the reply is 404, and
				// either way there is no body.
				SBStringList.TElStringList Hrefs = new SBStringList.TElStringList();
				try
				{
					if (FRedirectToAddressBook)
						ACLOptions.PrincipalBackend.GetPrincipalAddressBookHomeSet(FPrincipal.URL, Hrefs);
					else if (FRedirectToCalendar)
						ACLOptions.PrincipalBackend.GetPrincipalCalendarHomeSet(FPrincipal.URL, Hrefs);
					if (Hrefs.Count > 0)
					{
						FCurrentResponse.StatusCode = 303;
						FCurrentResponse.ReasonPhrase = SBHTTPSServer.__Global.GetDefaultReasonPhrase(303);
						FCurrentResponse.Location = Hrefs[0];
					}
					else
					{
						FCurrentResponse.StatusCode = 404;
						FCurrentResponse.ReasonPhrase = SBHTTPSServer.__Global.GetDefaultReasonPhrase(404);
					}
					FCurrentResponse.ContentLength = 0;
				}
				finally
				{
					object HrefsObj = Hrefs;
					SBUtils.__Global.FreeAndNil(ref HrefsObj);
					Hrefs = null;
				}
			}

			SetResponseHeaders(ref DoClose);
			
			SendResponseHeaders(FCurrentRequest, FCurrentResponse);
			// A body is sent only when ContentLength is positive, so a zero-length response sends
			// headers alone.
			if (FCurrentResponse.ContentLength > 0)
			{
				if (FResponseStream == null)
				{
					if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					{
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "SendResponse", "FResponse:");
						SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "SendResponse", FResponse);
					}
					FHTTPSServer.SendResponseData(FResponse);
				}
				else
				{
					if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "SendResponse", "FResponseStream size: " + SBStrUtils.__Global.IntToStr(SBStreams.__Global.StreamSize(FResponseStream)));
					FHTTPSServer.SendResponseData(FResponseStream);
					// Frees only a stream this code owns. A stream supplied by a handler is just
					// detached, and its owner stays responsible for it.
					if (FCloseResponseStream == true)
					{
						object StreamObj = FResponseStream;
						SBUtils.__Global.FreeAndNil(ref StreamObj);
						FResponseStream = null;
					}
					else
						FResponseStream = null;
				}
			}
			// Completes the response first; the connection is closed afterwards only when
			// SetResponseHeaders set DoClose.
			FHTTPSServer.ResponseComplete();
			if (DoClose == true)
				FHTTPSServer.Close(false);
		}

		/// <summary>
		/// Dispatches the current request. A well-known URL hit with well-known URIs and ACL
		/// enabled sets a redirect flag and skips every method handler.
		/// </summary>
		protected internal void ProcessRequest()
		{
			string CustomMethod;
			bool ForAddressBook = false;
			bool ForCalendar = false;

			if (CheckWellKnownURLs(ref ForAddressBook, ref ForCalendar) && FUseWellKnownURIs && ACLOptions.UseACL)
			{
				if (CardDAVOptions.UseCardDAV && ForAddressBook)
					FRedirectToAddressBook = true;
				else if (CalDAVOptions.UseCalDAV && ForCalendar)
					FRedirectToCalendar = true;
				return;
			}
			
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessRequest", "FCurrentRequest Method: " + SBStrUtils.__Global.IntToStr((int)FCurrentRequest.Method));
			switch (FCurrentRequest.Method)
			{
				case SBHTTPSCommon.TSBHTTPMethod.hmGet:
					ProcessGetReq();
					break;
				case SBHTTPSCommon.TSBHTTPMethod.hmHead:
					ProcessHeadReq();
					break;
				case SBHTTPSCommon.TSBHTTPMethod.hmOptions:
					ProcessOptionsReq();
					break;
				case SBHTTPSCommon.TSBHTTPMethod.hmDelete:
					ProcessDeleteReq();
					break;
				// POST and PUT share one handler.
				case SBHTTPSCommon.TSBHTTPMethod.hmPost: case SBHTTPSCommon.TSBHTTPMethod.hmPut:
					ProcessPutReq();
					break;
				case SBHTTPSCommon.TSBHTTPMethod.hmCustom:
					// Upper-casing makes custom method names case-insensitive, so "propfind" is
					// handled like PROPFIND.
					CustomMethod = SBStrUtils.__Global.StringToUpperInvariant(FCurrentRequest.CustomMethod);
					if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessRequest", "FCurrentRequest CustomMethod: " + CustomMethod);
					if (CustomMethod == ("LOCK"))
					{
						// A LOCK with a body creates a lock; an empty LOCK is treated as a
						// refresh.
						if (SBStreams.__Global.StreamSize(FData) > 0)
							ProcessLockReq();
						else
							ProcessRefreshLockReq();
					}
					else if (CustomMethod == ("MKCOL"))
						ProcessMkColReq();
					else if (CustomMethod == ("MOVE"))
						ProcessCopyReq(true);
					else if (CustomMethod == ("COPY"))
						ProcessCopyReq(false);
					else if (CustomMethod == ("UNLOCK"))
						ProcessUnlockReq();
					else if (CustomMethod == ("PROPFIND"))
						ProcessPropfindReq();
					else if (CustomMethod == ("PROPPATCH"))
						ProcessProppatchReq();
					else if (CustomMethod == ("ACL"))
						ProcessACLReq();
					else if (CustomMethod == ("REPORT"))
						ProcessReportReq();
					else if (CustomMethod == ("MKCALENDAR"))
						ProcessMkCalendarReq();
					else
						ProcessUnknownReq();
					break;
				default: ProcessUnknownReq();
					// Operation not supported
					break;
			}
		}
	}
}
