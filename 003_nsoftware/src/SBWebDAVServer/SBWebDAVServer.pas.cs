/*
 * Builds the WebDAV multistatus XML pieces a server sends back and streams request bodies into
 * storage. WritePropfindResponse first calls LoadPropertyList, which may rebuild the shared
 * property list via ClearPropertyList and FOnListProperties. It then calls BuildResourceResponse,
 * which reads each property, sorts it into 200, 403 or 404 propstat groups, and for CalDAV/CardDAV
 * requests uses ReadCalendarData or FOnExpandCalendar to filter or expand calendar data. Property
 * writes go through BuildPropertyWriteResponse, and PUT bodies go through WriteRequestBody, which
 * writes to FFSAdapter or FOnWriteResource and feeds FCurrentHash with every chunk it writes.
 */
using System;
using System.IO;
using SBUtils;
using SBStrUtils;
using SBStreams;
using SBLists;
using SBStringList;
using SBXMLCore;
using SBXMLUtils;
using SBCustomFSAdapter;
using SBWebDAVCommon;
using SBVCard;
using SBBaseClasses;

namespace SBWebDAVServer
{
	public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase
	{
		/// <summary>
		/// Builds one DAV:response for URL: one propstat with status 200 for readable properties,
		/// an optional 403 propstat for denied or unreadable ones, and an optional 404 propstat
		/// naming the entries of NotFound. The 200 propstat is always emitted, even when List is
		/// empty. Properties are always read with action 1 and a null request parameter.
		/// </summary>
		internal SBXMLCore.TElXMLDOMElement BuildPropstatResponse(SBXMLCore.TElXMLDOMDocument Doc, string URL, int Privileges, SBLists.ArrayList List, SBLists.ArrayList NotFound)
		{
			SBXMLCore.TElXMLDOMElement result = default;
			TElWebDAVServer __self = this;
			SBLists.ArrayList DenyNoRead = default;
			int i;
			TElWebDAVProperty prop = default;
			SBXMLCore.TElXMLDOMElement nd, PropN, e;
			string V = null;
			// Holds properties that are moved from the 200 group to the 403 group; it is freed in
			// the finally block.
			DenyNoRead = new SBLists.ArrayList();
			try
			{
				result = Doc.CreateElementNS("DAV:", __self.AppendPrefix("DAV:", "response"));
				nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "href"));
				nd.TextContent = SBWebDAVCommon.__Global.URLEncodeEx(URL);
				result.AppendChild(nd);
				nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "propstat"));
				result.AppendChild(nd);
				PropN = Doc.CreateElement(__self.AppendPrefix("DAV:", "prop"));
				nd.AppendChild(PropN);
				for (i = 0; i <= List.Count - 1; i++)
				{
					prop = List[i] as TElWebDAVProperty;
					// The element is appended first so Read can fill it; on denial it is detached
					// again with RemoveChild.
					e = Doc.CreateElementNS(prop.NS, __self.AppendPrefix(prop.NS, prop.Name));
					PropN.AppendChild(e);
					// A negative Privileges value turns the privilege checks off. Otherwise bit 64
					// is needed to see current-user-privilege-set and bit 32 to see acl. For
					// example, Privileges 64 passes the first check but sends acl to the 403
					// group.
					if (Privileges >= 0)
					{
						if (SBStrUtils.__Global.StringEquals(prop.NS, "DAV:") && SBStrUtils.__Global.StringEquals(prop.Name, "current-user-privilege-set") && ((Privileges & 64) != 64))
						{
							DenyNoRead.Add(prop);
							PropN.RemoveChild(e);
							continue;
						}
						else if (SBStrUtils.__Global.StringEquals(prop.NS, "DAV:") && SBStrUtils.__Global.StringEquals(prop.Name, "acl") && ((Privileges & 32) != 32))
						{
							DenyNoRead.Add(prop);
							PropN.RemoveChild(e);
							continue;
						}
					}
					// Read returns false when the value cannot be obtained; the property is then
					// listed by name only under 403.
					if (!prop.Read(URL, 1, ref V, e, null))
					{
						DenyNoRead.Add(prop);
						PropN.RemoveChild(e);
					}
					else if (!prop.AsXML)
					{
						if (SBStrUtils.__Global.StringEquals(prop.NS, "DAV:") && SBStrUtils.__Global.StringEquals(prop.Name, "displayname"))
						{
							SBXMLUtils.__Global.AddTextToXMLElement(V, e);
						}
						else
						{
							e.InnerXML = V;
						}
					}
				}
				PropN = Doc.CreateElement(__self.AppendPrefix("DAV:", "status"));
				PropN.InnerXML = "HTTP/1.1 200 OK";
				nd.AppendChild(PropN);
				if (DenyNoRead.Count > 0)
				{
					nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "propstat"));
					result.AppendChild(nd);
					PropN = Doc.CreateElement(__self.AppendPrefix("DAV:", "prop"));
					nd.AppendChild(PropN);
					for (i = 0; i <= DenyNoRead.Count - 1; i++)
					{
						prop = DenyNoRead[i] as TElWebDAVProperty;
						e = Doc.CreateElementNS(prop.NS, __self.AppendPrefix(prop.NS, prop.Name));
						PropN.AppendChild(e);
					}
					PropN = Doc.CreateElement(__self.AppendPrefix("DAV:", "status"));
					PropN.InnerXML = "HTTP/1.1 403 Forbidden";
					nd.AppendChild(PropN);
				}
				// NotFound holds property-info records, not properties, so only their namespace
				// and name are written.
				if (NotFound != null && NotFound.Count > 0)
				{
					nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "propstat"));
					result.AppendChild(nd);
					PropN = Doc.CreateElement(__self.AppendPrefix("DAV:", "prop"));
					nd.AppendChild(PropN);
					for (i = 0; i <= NotFound.Count - 1; i++)
					{
						SBWebDAVCommon.TElWebDAVPropertyInfo fi = NotFound[i] as SBWebDAVCommon.TElWebDAVPropertyInfo;
						e = Doc.CreateElementNS(fi.NS, __self.AppendPrefix(fi.NS, fi.Name));
						PropN.AppendChild(e);
					}
					PropN = Doc.CreateElement(__self.AppendPrefix("DAV:", "status"));
					PropN.InnerXML = "HTTP/1.1 404 Not Found";
					nd.AppendChild(PropN);
				}
			}
			finally
			{
				object tmpVar = DenyNoRead;
				SBUtils.__Global.FreeAndNil(ref tmpVar);
				DenyNoRead = (SBLists.ArrayList)tmpVar;
			}
			return result;
		}

		/// <summary>
		/// Returns a response with href, a 507 status, a DAV:error holding
		/// number-of-matches-within-limits, and an English responsedescription marked with
		/// xml:lang. This is the same element layout that BuildMatchLimitResponse produces.
		/// </summary>
		internal SBXMLCore.TElXMLDOMElement BuildInsufficientStorageResponse(SBXMLCore.TElXMLDOMDocument Doc, string URL)
		{
			TElWebDAVServer __self = this;
			SBXMLCore.TElXMLDOMElement nd = default, e;
			SBXMLCore.TElXMLDOMElement result = Doc.CreateElementNS("DAV:", __self.AppendPrefix("DAV:", "response"));
			nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "href"));
			nd.TextContent = SBWebDAVCommon.__Global.URLEncodeEx(URL);
			result.AppendChild(nd);
			nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "status"));
			nd.TextContent = "HTTP/1.1 507 Insufficient Storage";
			result.AppendChild(nd);
			nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "error"));
			result.AppendChild(nd);
			e = Doc.CreateElement(__self.AppendPrefix("DAV:", "number-of-matches-within-limits"));
			nd.AppendChild(e);
			nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "responsedescription"));
			nd.TextContent = "Only limited number of matching records were returned";
			nd.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "lang", "en");
			result.AppendChild(nd);
			return result;
		}

		/// <summary>
		/// Applies the new values in List order and stops at the first property that is protected
		/// or whose Write fails. Values pair with properties by index, so NewValues must have at
		/// least List.Count entries.
		/// </summary>
		internal SBXMLCore.TElXMLDOMElement BuildPropertyWriteResponse(SBXMLCore.TElXMLDOMDocument Doc, string URL, int Action, SBLists.ArrayList List, SBStringList.TElStringList NewValues)
		{
			SBXMLCore.TElXMLDOMElement result = default;
			TElWebDAVServer __self = this;
			TElWebDAVProperty prop = default;
			SBXMLCore.TElXMLDOMElement PropN, e;
			int FailedPropIndex = -1;
			int i;
			try
			{
				for (i = 0; i <= List.Count - 1; i++)
				{
					prop = List[i] as TElWebDAVProperty;
					// Protect is tested before Write, so a protected property is never written.
					if (prop.Protect || !prop.Write(URL, Action, NewValues[i]))
					{
						FailedPropIndex = i;
						break;
					}
				}
			}
			finally
			{
				// The response is assembled in the finally block so that it reflects however far
				// the write loop got.
				result = Doc.CreateElementNS("DAV:", __self.AppendPrefix("DAV:", "propstat"));
				// On full success every property shares one prop element and a single 200 status.
				if (FailedPropIndex == -1)
				{
					PropN = Doc.CreateElement(__self.AppendPrefix("DAV:", "prop"));
					result.AppendChild(PropN);
					for (i = 0; i <= List.Count - 1; i++)
					{
						prop = List[i] as TElWebDAVProperty;
						e = Doc.CreateElementNS(prop.NS, __self.AppendPrefix(prop.NS, prop.Name));
						PropN.AppendChild(e);
					}
					PropN = Doc.CreateElement(__self.AppendPrefix("DAV:", "status"));
					PropN.InnerXML = "HTTP/1.1 200 OK";
					result.AppendChild(PropN);
				}
				else
				{
					// On failure each property gets its own prop element with a status inside it.
					// For example, with three properties and a failed Write on the second, the
					// statuses are 424, 409 and 424. A protected second property would give 403
					// instead of 409. Properties written before the failure are still reported as
					// 424.
					for (i = 0; i <= List.Count - 1; i++)
					{
						PropN = Doc.CreateElement(__self.AppendPrefix("DAV:", "prop"));
						result.AppendChild(PropN);
						prop = List[i] as TElWebDAVProperty;
						e = Doc.CreateElementNS(prop.NS, __self.AppendPrefix(prop.NS, prop.Name));
						PropN.AppendChild(e);
						e = Doc.CreateElement(__self.AppendPrefix("DAV:", "status"));
						PropN.AppendChild(e);
						if (i == FailedPropIndex)
						{
							if ((List[FailedPropIndex] as TElWebDAVProperty).Protect)
							{
								e.InnerXML = "HTTP/1.1 403 Forbidden";
							}
							else
							{
								e.InnerXML = "HTTP/1.1 409 Conflict";
							}
						}
						else
						{
							e.InnerXML = "HTTP/1.1 424 Failed Dependency";
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Copies Strm to the current upload in 10 KB chunks and returns StatusCode unchanged when
		/// every chunk is accepted. It returns 507 or 500 on the first chunk that fails. FPutAction
		/// selects the target: 1 overwrites FCurrentFile from the start, 2 passes chunks to
		/// FOnWriteResource, and any other value writes at the file's current position.
		/// </summary>
		internal int WriteRequestBody(System.IO.Stream Strm, int StatusCode)
		{
			TElWebDAVServer __self = this;
			byte[] Buf = null;
			int BytesRead, FileBefore, BytesWritten;
			int result = 0;
			// BytesRead first holds the stream size, and only the truncation check below uses it.
			BytesRead = (int) SBStreams.__Global.StreamSize(Strm);
			if (__self.FPutAction == 1)
			{
				FileBefore = (int) __self.FFSAdapter.FileGetSize(__self.FCurrentFile);
				// A longer existing file is cut down so no old tail survives. For example, a
				// 5000-byte file receiving a 3000-byte body is truncated to 3000 and then
				// overwritten from offset 0.
				if (FileBefore > BytesRead)
				{
					__self.FFSAdapter.FileSetSize(__self.FCurrentFile, BytesRead);
				}
				__self.FFSAdapter.FileSeek(__self.FCurrentFile, 0L, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoBegin);
			}
			SBUtils.__Global.SetLength(ref Buf, 10240);
			do
			{
				BytesRead = Strm.Read(Buf, 0, (Buf as Array) != null ? (Buf as Array).Length : 0);
				if (BytesRead > 0)
				{
					if (__self.FPutAction == 2)
					{
						BytesWritten = BytesRead;
						result = 0;
						if (__self.FOnWriteResource != null)
						{
							// The handler receives the shared buffer when it is full. A short
							// final read is copied into an exact-length array so the handler never
							// sees stale bytes past BytesRead.
							byte[] Chunk = Buf;
							if (BytesRead < Buf.Length)
							{
								Chunk = new byte[BytesRead];
								Array.Copy(Buf, Chunk, BytesRead);
							}
							__self.FOnWriteResource(this, Chunk, ref result);
						}
						else
						{
							// When no handler is assigned, result is set to a nonzero code, so the
							// first chunk takes the 500 path below.
							result = 103474;
						}
					}
					else
					{
						BytesWritten = __self.FFSAdapter.FileWrite(__self.FCurrentFile, Buf, 0, BytesRead, ref result);
					}
					// Result code 103456 maps to 507 and stores a DAV:error body in FRespXML. Any
					// other nonzero code, or a partial write, gives 500.
					if (result == 103456)
					{
						StatusCode = 507;
						__self.FRespXML = "<?xml version=\"1.0\"?><error xmlns=\"DAV:\"><quota-not-exceeded/></error>";
						return StatusCode;
					}
					else if (result != 0 || BytesWritten != BytesRead)
					{
						StatusCode = 500;
						return StatusCode;
					}
					// The hash is updated only after a chunk is accepted, so it covers exactly the
					// bytes written, in order.
					__self.FCurrentHash.Update(Buf, 0, BytesRead);
				}
			} while (BytesRead > 0);
			SBUtils.__Global.ReleaseArray(ref Buf);
			return StatusCode;
		}

		/// <summary>
		/// Returns the same href, 507 status, number-of-matches-within-limits error and English
		/// description as BuildInsufficientStorageResponse.
		/// </summary>
		internal SBXMLCore.TElXMLDOMElement BuildMatchLimitResponse(SBXMLCore.TElXMLDOMDocument Doc, string URL)
		{
			TElWebDAVServer __self = this;
			SBXMLCore.TElXMLDOMElement nd = default, e;
			SBXMLCore.TElXMLDOMElement result = Doc.CreateElementNS("DAV:", __self.AppendPrefix("DAV:", "response"));
			nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "href"));
			nd.TextContent = SBWebDAVCommon.__Global.URLEncodeEx(URL);
			result.AppendChild(nd);
			nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "status"));
			nd.TextContent = "HTTP/1.1 507 Insufficient Storage";
			result.AppendChild(nd);
			nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "error"));
			result.AppendChild(nd);
			e = Doc.CreateElement(__self.AppendPrefix("DAV:", "number-of-matches-within-limits"));
			nd.AppendChild(e);
			nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "responsedescription"));
			nd.TextContent = "Only limited number of matching records were returned";
			nd.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "lang", "en");
			result.AppendChild(nd);
			return result;
		}

		/// <summary>
		/// Reads the address-data or calendar-data property for URL into a temporary element to
		/// evaluate the request's filter. It parses the text into a TElVCalendar only when
		/// NeedResult is true. Skip mirrors the request's EvaluationResult after the read, and a
		/// skipped result is freed, so the method returns null.
		/// </summary>
		internal SBVCard.TElVCalendar ReadCalendarData(SBXMLCore.TElXMLDOMDocument Doc, string URL, int Action, object Param, bool NeedResult, ref bool Skip)
		{
			TElWebDAVServer __self = this;
			string NS, fieldname;
			TElWebDAVProperty cdprop = default;
			SBXMLCore.TElXMLDOMElement fld;
			string V = null;
			SBVCard.TElVCalendar result = null;
			// An address-book request uses the CardDAV namespace and a calendar request uses
			// CalDAV. Any other parameter type, including null, raises an error.
			if (Param is TElWebDAVAddressBookRequest)
			{
				NS = "urn:ietf:params:xml:ns:carddav";
				fieldname = "address-data";
			}
			else if (Param is TElWebDAVCalendarRequest)
			{
				NS = "urn:ietf:params:xml:ns:caldav";
				fieldname = "calendar-data";
			}
			else
			{
				throw new SBWebDAVCommon.EElWebDAVError("Internal error");
			}
			// The matching data property must be registered on the server; otherwise the same
			// internal error is raised.
			cdprop = __self.GetProperty(NS, fieldname);
			if (cdprop == null)
			{
				throw new SBWebDAVCommon.EElWebDAVError("Internal error");
			}
			fld = Doc.CreateElementNS(cdprop.NS, __self.AppendPrefix(cdprop.NS, cdprop.Name));
			try
			{
				// The calendar is parsed only when Read succeeds. A failed read with NeedResult
				// true therefore returns null without raising.
				if (cdprop.Read(URL, Action, ref V, fld, Param) && NeedResult)
				{
					result = new SBVCard.TElVCalendar();
					(result as SBVCard.TElVCalendar).LoadFromString(fld.TextContent);
				}
			}
			finally
			{
				object tmpVar = fld;
				SBUtils.__Global.FreeAndNil(ref tmpVar);
				fld = (SBXMLCore.TElXMLDOMElement)tmpVar;
			}
			Skip = !(Param as TElWebDAVExtendedRequest).EvaluationResult;
			if (Skip && NeedResult)
			{
				object tmpVar = result;
				SBUtils.__Global.FreeAndNil(ref tmpVar);
				result = (SBVCard.TElVCalendar)tmpVar;
			}
			return result;
		}

		/// <summary>
		/// Builds the DAV:response for one resource in a PROPFIND or REPORT. It returns null when
		/// the request's filter rejects the resource. When the calendar request has an Expand value
		/// and FOnExpandCalendar is set, the calendar is read once and the loop runs
		/// MaxRecurrenceInstances times. For example, a limit of 5 runs passes with RecurrenceIndex
		/// 0 to 4. Each pass builds a fresh response element into result, and the element left
		/// after the loop is returned.
		/// </summary>
		internal SBXMLCore.TElXMLDOMElement BuildResourceResponse(SBXMLCore.TElXMLDOMDocument Doc, string URL, int Action, int Privileges, SBLists.ArrayList List, SBLists.ArrayList NotFound, bool WithValues, bool CheckExistence, object Param)
		{
			SBXMLCore.TElXMLDOMElement result = default;
			TElWebDAVServer __self = this;
			SBLists.ArrayList DenyNoRead = default;
			int i, RecurrenceIndex, LimitForTransformations;
			TElWebDAVProperty prop = default;
			SBWebDAVCommon.TElWebDAVPropertyInfo fi = default;
			SBXMLCore.TElXMLDOMElement nd, PropN, e;
			string V = null;
			bool resExists = false;
			bool Skip = false;
			bool DoTransformations = Param != null && Param is TElWebDAVCalendarRequest && 
									(Param as TElWebDAVCalendarRequest).Expand != null && __self.CalDAVOptions.FOnExpandCalendar != null;
			SBVCard.TElVCalendar VCal;
			if (DoTransformations)
			{
				LimitForTransformations = __self.CalDAVOptions.MaxRecurrenceInstances;
				// The calendar is loaded once before the loop and reused for every pass; a
				// rejected resource returns null at once.
				VCal = __self.ReadCalendarData(Doc, URL, Action, Param, true, ref Skip);
				if (Skip)
				{
					return result;
				}
			}
			else
			{
				LimitForTransformations = 1;
				VCal = null;
			}
			SBVCard.TElVCalendar feVCal;
			for (RecurrenceIndex = 0; RecurrenceIndex <= LimitForTransformations - 1; RecurrenceIndex++)
			{
				DenyNoRead = new SBLists.ArrayList();
				try
				{
					result = Doc.CreateElementNS("DAV:", __self.AppendPrefix("DAV:", "response"));
					Skip = false;
					nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "href"));
					nd.TextContent = SBWebDAVCommon.__Global.URLEncodeEx(URL);
					result.AppendChild(nd);
					// The existence check applies only when Action is not 2, CheckExistence is set
					// and no expansion runs. When this branch is taken, the response holds just
					// href and a 404 status and the loop ends.
					if ((Action != 2 && CheckExistence && !DoTransformations) && (__self.ResourceExists(URL, ref resExists) ? resExists : true))
					{
						nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "status"));
						nd.TextContent = "HTTP/1.1 404 Resource Not Found";
						result.AppendChild(nd);
						break;
					}
					nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "propstat"));
					result.AppendChild(nd);
					PropN = Doc.CreateElement(__self.AppendPrefix("DAV:", "prop"));
					nd.AppendChild(PropN);
					int FailedPropIndex = -1;
					// The first scan handles only the address-data or calendar-data property.
					// FailedPropIndex records its index so the second scan skips it, and a
					// negative value means none was requested.
					for (i = 0; i <= List.Count - 1; i++)
					{
						prop = List[i] as TElWebDAVProperty;
						if ((SBStrUtils.__Global.StringEquals(prop.NS, "urn:ietf:params:xml:ns:carddav") && SBStrUtils.__Global.StringEquals(prop.Name, "address-data")) || (SBStrUtils.__Global.StringEquals(prop.NS, "urn:ietf:params:xml:ns:caldav") && SBStrUtils.__Global.StringEquals(prop.Name, "calendar-data")))
						{
							FailedPropIndex = i;
							e = Doc.CreateElementNS(prop.NS, __self.AppendPrefix(prop.NS, prop.Name));
							PropN.AppendChild(e);
							if (WithValues)
							{
								if (DoTransformations)
								{
									// The handler receives the shared calendar, the Expand value
									// and the pass index, and returns a calendar that is
									// serialized as text and freed here.
									feVCal = __self.CalDAVOptions.FOnExpandCalendar(this, URL, VCal, (Param as TElWebDAVCalendarRequest).Expand, RecurrenceIndex, LimitForTransformations);
									try
									{
										e.TextContent = feVCal.SaveToString();
									}
									finally
									{
										object tmpVar = feVCal;
										SBUtils.__Global.FreeAndNil(ref tmpVar);
										feVCal = (SBVCard.TElVCalendar)tmpVar;
									}
								}
								else
								{
									prop.Read(URL, Action, ref V, e, Param);
									// A false EvaluationResult after the read means the filter
									// rejected the resource. Skip makes the finally block free
									// result, so null is returned.
									if (Param != null && !(Param as TElWebDAVExtendedRequest).EvaluationResult)
									{
										Skip = true;
										break;
									}
								}
							}
						}
					}
					if (Skip)
					{
						break;
					}
					// When no data property was requested but a request is present, the filter is
					// still evaluated by reading the calendar data without keeping it.
					if (FailedPropIndex < 0 && Param != null)
					{
						__self.ReadCalendarData(Doc, URL, Action, Param, false, ref Skip);
						if (Skip)
						{
							break;
						}
					}
					for (i = 0; i <= List.Count - 1; i++)
					{
						if (FailedPropIndex >= 0 && FailedPropIndex == i)
						{
							continue;
						}
						prop = List[i] as TElWebDAVProperty;
						e = Doc.CreateElementNS(prop.NS, __self.AppendPrefix(prop.NS, prop.Name));
						PropN.AppendChild(e);
						// Without values, as in propname mode, only empty property elements are
						// listed. Privilege and read checks then do not apply, so the 403 group
						// stays empty.
						if (WithValues)
						{
							if (Privileges >= 0)
							{
								if (SBStrUtils.__Global.StringEquals(prop.NS, "DAV:") && SBStrUtils.__Global.StringEquals(prop.Name, "current-user-privilege-set") && ((Privileges & 64) != 64))
								{
									DenyNoRead.Add(prop);
									PropN.RemoveChild(e);
									continue;
								}
								else if (SBStrUtils.__Global.StringEquals(prop.NS, "DAV:") && SBStrUtils.__Global.StringEquals(prop.Name, "acl") && ((Privileges & 32) != 32))
								{
									DenyNoRead.Add(prop);
									PropN.RemoveChild(e);
									continue;
								}
							}
							// Unlike BuildPropstatResponse, reads here pass the caller's Action
							// and request parameter.
							if (!prop.Read(URL, Action, ref V, e, Param))
							{
								DenyNoRead.Add(prop);
								PropN.RemoveChild(e);
							}
							else if (!prop.AsXML)
							{
								if (SBStrUtils.__Global.StringEquals(prop.NS, "DAV:") && SBStrUtils.__Global.StringEquals(prop.Name, "displayname"))
								{
									SBXMLUtils.__Global.AddTextToXMLElement(V, e);
								}
								else
								{
									e.InnerXML = V;
								}
							}
						}
					}
					PropN = Doc.CreateElement(__self.AppendPrefix("DAV:", "status"));
					PropN.InnerXML = "HTTP/1.1 200 OK";
					nd.AppendChild(PropN);
					if (DenyNoRead.Count > 0)
					{
						nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "propstat"));
						result.AppendChild(nd);
						PropN = Doc.CreateElement(__self.AppendPrefix("DAV:", "prop"));
						nd.AppendChild(PropN);
						for (i = 0; i <= DenyNoRead.Count - 1; i++)
						{
							prop = DenyNoRead[i] as TElWebDAVProperty;
							e = Doc.CreateElementNS(prop.NS, __self.AppendPrefix(prop.NS, prop.Name));
							PropN.AppendChild(e);
						}
						PropN = Doc.CreateElement(__self.AppendPrefix("DAV:", "status"));
						PropN.InnerXML = "HTTP/1.1 403 Forbidden";
						nd.AppendChild(PropN);
					}
					if (NotFound != null && NotFound.Count > 0)
					{
						nd = Doc.CreateElement(__self.AppendPrefix("DAV:", "propstat"));
						result.AppendChild(nd);
						PropN = Doc.CreateElement(__self.AppendPrefix("DAV:", "prop"));
						nd.AppendChild(PropN);
						for (i = 0; i <= NotFound.Count - 1; i++)
						{
							fi = NotFound[i] as SBWebDAVCommon.TElWebDAVPropertyInfo;
							e = Doc.CreateElementNS(fi.NS, __self.AppendPrefix(fi.NS, fi.Name));
							PropN.AppendChild(e);
						}
						PropN = Doc.CreateElement(__self.AppendPrefix("DAV:", "status"));
						PropN.InnerXML = "HTTP/1.1 404 Not Found";
						nd.AppendChild(PropN);
					}
				}
				finally
				{
					object tmpVar = DenyNoRead;
					SBUtils.__Global.FreeAndNil(ref tmpVar);
					DenyNoRead = (SBLists.ArrayList)tmpVar;
					// Skip is still true only when a break left the pass early because of filter
					// rejection; the partly built response is then discarded.
					if (Skip)
					{
						object tmpVar2 = result;
						SBUtils.__Global.FreeAndNil(ref tmpVar2);
						result = (SBXMLCore.TElXMLDOMElement)tmpVar2;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// When Action is 2 and Mode is not pfmProp, the list holds property objects created by
		/// LoadPropertyList, so each is freed before the list is emptied. In every other case only
		/// the references are removed.
		/// </summary>
		internal void ClearPropertyList(int Action, TSBWebDAVPropfindMode Mode, SBLists.ArrayList PropList)
		{
			if (Action == 2 && Mode != TSBWebDAVPropfindMode.pfmProp)
			{
				int i;
				TElWebDAVProperty OP = default;
				for (i = 0; i <= PropList.Count - 1; i++)
				{
					OP = PropList[i] as TElWebDAVProperty;
					// The slot is nulled before the object is freed so the list never holds a
					// freed reference.
					PropList[i] = null;
					object tmpVar = OP;
					SBUtils.__Global.FreeAndNil(ref tmpVar);
					OP = (TElWebDAVProperty)tmpVar;
				}
			}
			PropList.Clear();
		}

		/// <summary>
		/// Prepares PropList for WritePropfindResponse and returns false only when Action 2 needs
		/// FOnListProperties and none is assigned. When Action is 2 and Mode is not pfmProp, the
		/// list is rebuilt from the handler's names. Any other Action with pfmPropname rebuilds it
		/// from BuildPropnameList. In every other case the caller's list is kept unchanged.
		/// </summary>
		internal bool LoadPropertyList(string URL, int Action, TSBWebDAVPropfindMode Mode, SBLists.ArrayList PropList)
		{
			TElWebDAVServer __self = this;
			int i;
			TElWebDAVProperty PropI = default;
			SBStringList.TElStringList l_PropList = default;
			string NS, Name;

			bool result = true;
			if (Action == 2)
			{
				if (Mode != TSBWebDAVPropfindMode.pfmProp)
				{
					__self.ClearPropertyList(Action, Mode, PropList);
					if (__self.FOnListProperties != null)
					{
						l_PropList = new SBStringList.TElStringList();
						try
						{
							__self.FOnListProperties(this, URL, l_PropList);
							for (i = 0; i <= l_PropList.Count - 1; i++)
							{
								// Each name is split at a colon into namespace and local name. An
								// empty namespace becomes DAV:, and if the local name is also
								// empty the whole entry becomes the name. A nonempty namespace
								// gets its trailing colon back.
								SBStrUtils.__Global.StringSplitPV(l_PropList[i], out NS, out Name, ':');
								if (SBStrUtils.__Global.StringIsEmpty(NS))
								{
									NS = "DAV:";
									if (SBStrUtils.__Global.StringIsEmpty(Name))
									{
										Name = l_PropList[i];
									}
								}
								else
								{
									NS += ":";
								}
								// These properties are created here and later freed by
								// ClearPropertyList under the same Action and Mode conditions.
								PropI = new TElWebDAVProperty(this, NS, Name, false, false, false, false, false, false, false, false);
								PropList.Add(PropI);
							}
						}
						finally
						{
							object tmpVar = l_PropList;
							SBUtils.__Global.FreeAndNil(ref tmpVar);
							l_PropList = (SBStringList.TElStringList)tmpVar;
						}
					}
					else
					{
						result = false;
					}
				}
			}
			else if (Mode == TSBWebDAVPropfindMode.pfmPropname)
			{
				__self.ClearPropertyList(Action, Mode, PropList);
				__self.BuildPropnameList(URL, PropList);
			}
			return result;
		}

		/// <summary>
		/// Loads the property list, builds one resource response in the form set by Mode, and
		/// appends it to RespBase when one is produced. It returns 207 even when the filter drops
		/// the resource, and 500 only when LoadPropertyList fails.
		/// </summary>
		internal int WritePropfindResponse(string URL, int Action, TSBWebDAVPropfindMode Mode, SBLists.ArrayList PropList, SBLists.TSBDisposableObjectList NotFound, SBXMLCore.TElXMLDOMDocument OutDoc, SBXMLCore.TElXMLDOMNode RespBase, TElWebDAVExtendedRequest Request, int Privileges)
		{
			int result = 0;
			TElWebDAVServer __self = this;
			SBXMLCore.TElXMLDOMNode E;
			int P = -1;
			if (__self.LoadPropertyList(URL, Action, Mode, PropList))
			{
				// With Action 2, Privileges is replaced by 0. Privilege checks stay enabled but
				// grant no bits, so in pfmAllprop current-user-privilege-set and acl fall into the
				// 403 group.
				if (Action == 2)
				{
					P = 0;
				}
				else
				{
					P = Privileges;
				}
				switch (Mode)
				{
					case TSBWebDAVPropfindMode.pfmProp:
						E = __self.BuildResourceResponse(OutDoc, URL, Action, P, PropList, null, true, false, Request);
						if (E != null)
						{
							RespBase.AppendChild(E);
						}
						break;
					case TSBWebDAVPropfindMode.pfmPropname:
						// The existence check is requested only for REPORT names ending in
						// -multiget. The NotFound list is passed only in pfmAllprop mode.
						E = __self.BuildResourceResponse(OutDoc, URL, Action, P, PropList, null, false, Request != null && SBStrUtils.__Global.StringEndsWith(Request.ReportName, "-multiget"), Request);
						if (E != null)
						{
							RespBase.AppendChild(E);
						}
						break;
					case TSBWebDAVPropfindMode.pfmAllprop:
						E = __self.BuildResourceResponse(OutDoc, URL, Action, P, PropList, NotFound, true, Request != null && SBStrUtils.__Global.StringEndsWith(Request.ReportName, "-multiget"), Request);
						if (E != null)
						{
							RespBase.AppendChild(E);
						}
						break;
				}
				result = 207;
			}
			else
			{
				result = 500;
			}
			return result;
		}
	}
}
