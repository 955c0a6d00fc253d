/*
 * Helpers for a WebDAV server. They build the XML multistatus entries for property updates, with
 * rollback of set writes when one fails, and normalize request paths by deleting ".." sequences.
 * They also copy or move resources through the FFSAdapter file-system adapter, and create an empty
 * file for the current request while seeding its DAV properties. Smaller helpers map ACL error
 * codes to element names and detect the well-known CardDAV and CalDAV URLs. Several methods read
 * FCurrentRequest and the shared lock list, so they depend on the server's per-request state being
 * set first.
 */
using System;
using System.Reflection;

#pragma warning disable 1591

namespace SBWebDAVServer
{
	public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase
	{
		/// <summary>
		/// Writes the first NewValues.Count entries of List with the matching NewValues items, then
		/// removes the remaining entries. It returns one DAV response element for URL. Example:
		/// with 3 properties and 2 values, indices 0 and 1 are written and index 2 is removed.
		/// Processing stops at the first failure, whose index becomes errorIdx.
		/// </summary>
		internal SBXMLCore.TElXMLDOMElement BuildPropertyMultiStatus(SBXMLCore.TElXMLDOMDocument Doc, string URL, int Action, SBLists.ArrayList List, SBStringList.TElStringList NewValues, SBLists.TSBDisposableObjectList NotFound)
		{
			SBXMLCore.TElXMLDOMElement result = default(SBXMLCore.TElXMLDOMElement);
			var __context = this;
			TElWebDAVProperty property;
			SBXMLCore.TElXMLDOMElement lElement, lSubElement, lStatusElement;
			string[] originalValues = null;
			string value = default(string);
			int errorIdx = -1;
			int readCount = 0;
			int i;
			int cnt = NewValues.Count;

			// Sized to List.Count so that originalValues[i] holds the pre-change value of List[i]
			// for rollback.
			SBUtils.__Global.SetLength(ref originalValues, List.Count);

			try
			{
				// Only a set action records the original values. For any other action readCount
				// stays 0, so the rollback in the finally block never runs.
				if (Action == (int)(TSBWebDAVPropFindAction.pfaSet))
				{
					for (i = 0; i <= List.Count-1; i++)
					{
						if (!((List[i] as TElWebDAVProperty)).Read(URL, Action, ref value))
						{
							errorIdx = i;
							break;
						}

						originalValues[i] = value;
						// readCount counts consecutive successful reads. Rollback needs it to
						// equal List.Count, so every property has a saved value.
						readCount = i + 1;
					}
				}

				// This indexes List by NewValues positions, so NewValues must not hold more items
				// than List.
				if (errorIdx == -1)
				{
					for (i = 0; i <= cnt-1; i++)
					{
						property = (List[i] as TElWebDAVProperty);

						// A protected property fails without Write being called. Because Protect
						// is true, its status later becomes 403 rather than 409.
						if (property.Protect || !property.Write(URL, Action, NewValues[i]))
						{
							errorIdx = i;
							break;
						}
					}
				}

				if (errorIdx == -1)
				{
					// Entries past the last new value are removals, with the same Protect check as
					// writes.
					for (i = cnt; i <= List.Count-1; i++)
					{
						property = (List[i] as TElWebDAVProperty);

						if (property.Protect || !((List[i] as TElWebDAVProperty)).Remove(URL, Action))
						{
							errorIdx = i;
							break;
						}
					}
				}
			}
			finally
			{
				// The response is built in finally, so it is also assembled when a Read, Write or
				// Remove throws, although that exception still propagates.
				result = Doc.CreateElementNS(@"DAV:", __context.AppendPrefix(@"DAV:", "response"));

				lElement = Doc.CreateElement(__context.AppendPrefix(@"DAV:", "href"));

				lElement.InnerXML = SBWebDAVCommon.__Global.URLEncodeEx(URL);
				result.AppendChild(lElement);

				// On success, each property gets its own propstat carrying a 200 status.
				if (errorIdx == -1)
				{
					for (i = 0; i <= List.Count-1; i++)
					{
						lElement = Doc.CreateElement(__context.AppendPrefix(@"DAV:", "propstat"));
						result.AppendChild(lElement);

						lSubElement = Doc.CreateElement(__context.AppendPrefix(@"DAV:", "prop"));
						lElement.AppendChild(lSubElement);

						property = (List[i] as TElWebDAVProperty);

						lStatusElement = Doc.CreateElementNS(property.NS, __context.AppendPrefix(property.NS, property.Name));

						lSubElement.AppendChild(lStatusElement);
						lStatusElement = Doc.CreateElement(__context.AppendPrefix(@"DAV:", "status"));

						lStatusElement.InnerXML = @"HTTP/1.1 200 OK";
						lSubElement.AppendChild(lStatusElement);
					}
				}
				else
				{
					// Rollback writes the saved values back over every property. It is skipped
					// when a read failed, since nothing was changed then. A rollback failure
					// moves errorIdx, so the 403/409 status goes to that property instead of the
					// first failure.
					if (Action == (int)(TSBWebDAVPropFindAction.pfaSet) && readCount == List.Count)
					{
						for (i = 0; i <= List.Count-1; i++)
						{
							if (!(List[i] as TElWebDAVProperty).Write(URL, Action, originalValues[i]))
							{
								errorIdx = i;
								break;
							}
						}
					}
					// Example: a write failing at index 1 of 3 gives 424, then 409 (or 403 if
					// protected), then 424. Only the failing index gets a specific code.
					for (i = 0; i <= List.Count-1; i++)
					{
						lElement = Doc.CreateElement(__context.AppendPrefix(@"DAV:", "propstat"));
						result.AppendChild(lElement);

						lSubElement = Doc.CreateElement(__context.AppendPrefix(@"DAV:", "prop"));
						lElement.AppendChild(lSubElement);

						property = (List[i] as TElWebDAVProperty);

						lStatusElement = Doc.CreateElementNS(property.NS, __context.AppendPrefix(property.NS, property.Name));

						lSubElement.AppendChild(lStatusElement);
						lStatusElement = Doc.CreateElement(__context.AppendPrefix(@"DAV:", "status"));

						lSubElement.AppendChild(lStatusElement);
						if (i == errorIdx)
						{
							if ((List[errorIdx] as TElWebDAVProperty).Protect)
							{
								lStatusElement.InnerXML = @"HTTP/1.1 403 Forbidden";
							}
							else
							{
								lStatusElement.InnerXML = @"HTTP/1.1 409 Conflict";
							}
						}
						else
						{
							lStatusElement.InnerXML = @"HTTP/1.1 424 Failed Dependency";
						}
					}
				}

				// NotFound properties share a single propstat with one 404 status. It is added
				// whether or not the updates succeeded.
				if (NotFound != null && NotFound.Count > 0)
				{
					lElement = Doc.CreateElement(__context.AppendPrefix(@"DAV:", "propstat"));
					result.AppendChild(lElement);

					lSubElement = Doc.CreateElement(__context.AppendPrefix(@"DAV:", "prop"));
					lElement.AppendChild(lSubElement);

					for (i = 0; i <= NotFound.Count-1; i++)
					{
						property = (NotFound[i] as TElWebDAVProperty);

						lStatusElement = Doc.CreateElementNS(property.NS, __context.AppendPrefix(property.NS, property.Name));

						lSubElement.AppendChild(lStatusElement);
					}
					lSubElement = Doc.CreateElement(__context.AppendPrefix(@"DAV:", "status"));

					lSubElement.InnerXML = @"HTTP/1.1 404 Not Found";
					lElement.AppendChild(lSubElement);
				}

				SBUtils.__Global.SetLength(ref originalValues, 0);
				originalValues = null;

				SBUtils.__Global.ReleaseString(ref value);
			}

			return result;
		}

		/// <summary>
		/// Builds a standalone property for the given namespace and name, with a null first
		/// argument and all eight boolean flags false.
		/// </summary>
		internal TElWebDAVProperty CreateProperty(string NS, string Name)
		{
			TElWebDAVProperty result = new TElWebDAVProperty(null, NS, Name, false, false, false, false, false, false, false, false);

			return result;
		}

		/// <summary>
		/// Ends use of Lock while holding the global lock list. Done sits in finally, so the list
		/// is released even if EndUse throws.
		/// </summary>
		internal void ReleaseLock(SBWebDAVCommon.TElWebDAVLock Lock)
		{
			FGlobalLockList.Enter(false);
			try
			{
				Lock.EndUse();
			}
			finally
			{
				FGlobalLockList.Done();
			}
		}

		/// <summary>
		/// Fixes slashes and extracts the path, then deletes every "..", together with one
		/// following slash if present. The surrounding segments stay. Example: "/a/../b" finds ".."
		/// at 3, result[5] is '/', so 3 chars go and "/a/b" remains.
		/// </summary>
		internal string NormalizeURLPath(string URL)
		{
			int i;
			int l;

			string result = SBWebDAVCommon.__Global.URLExtractPath(SBWebDAVCommon.__Global.URLFixSlashes(URL));

			// The search restarts from the beginning after each removal, so ".." sequences formed
			// by a previous deletion are also removed.
			i = SBStrUtils.__Global.StringIndexOf(result, "..");
			while (i >= 0)
			{
				// Bounds check before reading result[i+2]. For "/x/.." the index 5 is past the
				// end, so only 2 chars are removed, giving "/x/".
				if (i + 2 <= result.Length-1 && result[i + 2] == '/')
				{
					l = 3;
				}
				else
				{
					l = 2;
				}

				result = SBStrUtils.__Global.StringRemove(result, i, l);
				i = SBStrUtils.__Global.StringIndexOf(result, "..");
			}

			return result;
		}

		/// <summary>
		/// Copies or moves a single resource and returns 0 or an adapter error code. A file is
		/// copied or moved directly. For a directory, only the destination directory is created,
		/// and on a move the source URL is queued in ToDelete for later removal.
		/// </summary>
		internal int CopyOrMoveResource(string SrcURL, string DestURL, bool MoveOp, SBStringList.TElStringList ToDelete, bool Overwrite)
		{
			int result;
			var __context = this;

			// Debug output is written only when a dumper exists and its level is not ddlNone. The
			// same guard wraps every dump call.
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) 
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __context.InternalObjectID, @"DAVServer", @"SBWebDAVServer", @"TElWebDAVServer", @"ResourceCopy", "SrcURL: " + SrcURL);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __context.InternalObjectID, @"DAVServer", @"SBWebDAVServer", @"TElWebDAVServer", @"ResourceCopy", "DestURL: " + DestURL);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __context.InternalObjectID, @"DAVServer", @"SBWebDAVServer", @"TElWebDAVServer", @"ResourceCopy", "MoveOp: " + SBUtils.__Global.SBBoolToStr(MoveOp));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __context.InternalObjectID, @"DAVServer", @"SBWebDAVServer", @"TElWebDAVServer", @"ResourceCopy", "Overwrite: " + SBUtils.__Global.SBBoolToStr(Overwrite));
			}

			switch (__context.ResourceType(SrcURL))
			{
				case SBCustomFSAdapter.TSBFileType.sftFile:
				{
					// With Overwrite, an existing destination file is deleted first. A nonzero
					// delete result is returned at once, and the copy or move is skipped.
					if (Overwrite && FFSAdapter.FileExists(DestURL))
					{
						result = FFSAdapter.FileDelete(DestURL);
						if (result != 0)
							return result;
					}
					if (!MoveOp)
					{
						result = (int)(FFSAdapter.FileCopy(SrcURL, DestURL));
					}
					else
					{
						result = (int)(FFSAdapter.FileMove(SrcURL, DestURL));
					}
				}
				break;

				case SBCustomFSAdapter.TSBFileType.sftDirectory:
				{
					// An existing destination directory counts as success (result 0), so merging
					// into it is allowed.
					if (!FFSAdapter.DirectoryExists(DestURL))
					{
						result = (int)(FFSAdapter.DirectoryMake(DestURL));
					}
					else
						result = 0;

					if (MoveOp)
					{
						ToDelete.Add(SrcURL);
					}
				}
				break;

				default:
				{
					// Any resource type other than file or directory returns this fixed error
					// code.
					result = 104448;
				}
				break;
			}

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) 
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __context.InternalObjectID, @"DAVServer", @"SBWebDAVServer", @"TElWebDAVServer", @"ResourceCopy", "Result: " + SBStrUtils.__Global.IntToStr(result));
			}

			return result;
		}

		/// <summary>
		/// Creates an empty file at the current request URL and returns 201, or 500 if the file
		/// cannot be opened. It then writes the content type, etag, display name and content
		/// language as DAV properties. The Write results are not checked, so the result is 201 even
		/// if a property fails to save.
		/// </summary>
		internal int CreateEmptyFile()
		{
			int result;
			var __context = this;
			TElWebDAVProperty lProperty;
			object handle = null;
			string value = default(string);

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) 
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __context.InternalObjectID, @"DAVServer", @"SBWebDAVServer", @"TElWebDAVServer", @"CreateEmptyFile", "Creating empty file");
			}

			try
			{
				// The early return sits inside try, so the finally block still calls FileClose.
				// FileClose is called even when the open failed and handle may still be null.
				if (FFSAdapter.FileOpen(FCurrentRequest.URL, 4u, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref handle) != 0)
				{
					if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) 
					{
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __context.InternalObjectID, @"DAVServer", @"SBWebDAVServer", @"TElWebDAVServer", @"CreateEmptyFile", "Result: 500");
					}

					result = 500;
					return result;
				}
			}
			finally
			{
				FFSAdapter.FileClose(handle);
			}

			// The content type comes from the MIME map keyed by the URL's extension. The request's
			// Content-Type header is used only when the map gives null or an empty string.
			value = FMIMETypesMap.Value(SBWebDAVCommon.__Global.URLExtractExtension(FCurrentRequest.URL));

			if ((value == null) || (value.Length == 0))
			{
				value = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, @"Content-Type");
			}

			lProperty = __context.GetProperty(@"DAV:", "getcontenttype");

			lProperty.Write(FCurrentRequest.URL, (int)(TSBWebDAVPropFindAction.pfaSet), value);

			lProperty = __context.GetProperty(@"DAV:", "getetag");

			// A fresh 20-character random string becomes the new resource's etag.
			lProperty.Write(FCurrentRequest.URL, (int)(TSBWebDAVPropFindAction.pfaSet), SBWebDAVCommon.__Global.GenerateRandomStr(20));

			lProperty = __context.GetProperty(@"DAV:", "displayname");

			lProperty.Write(FCurrentRequest.URL, (int)(TSBWebDAVPropFindAction.pfaSet), SBWebDAVCommon.__Global.URLExtractResourceName(FCurrentRequest.URL));

			lProperty = __context.GetProperty(@"DAV:", "getcontentlanguage");

			lProperty.Write(FCurrentRequest.URL, (int)(TSBWebDAVPropFindAction.pfaSet), SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, @"Content-Language"));

			result = 201;

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) 
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __context.InternalObjectID, @"DAVServer", @"SBWebDAVServer", @"TElWebDAVServer", @"CreateEmptyFile", "Result: " + SBStrUtils.__Global.IntToStr(result));
			}

			value = "";

			return result;
		}

		/// <summary>
		/// Maps each listed ACL error to its element name. Any value not listed leaves result at
		/// its default, null.
		/// </summary>
		internal static string GetACLErrorName(SBWebDAVCommon.TSBWebDAVACLError ErrorCode)
		{
			string result = default(string);

			switch (ErrorCode)
			{
				case SBWebDAVCommon.TSBWebDAVACLError.wacleNoACEConflict:
				{
					result = @"no-ace-conflict";
				}
				break;

				case SBWebDAVCommon.TSBWebDAVACLError.wacleNoProtectedACEConflict:
				{
					result = @"no-protected-ace-conflict";
				}
				break;

				case SBWebDAVCommon.TSBWebDAVACLError.wacleNoInheritedACEConflict:
				{
					result = @"no-inherited-ace-conflict";
				}
				break;

				case SBWebDAVCommon.TSBWebDAVACLError.wacleLimitedAcesCount:
				{
					result = @"limited-number-of-aces";
				}
				break;

				case SBWebDAVCommon.TSBWebDAVACLError.wacleDenyBeforeGrant:
				{
					result = @"deny-before-grant";
				}
				break;

				case SBWebDAVCommon.TSBWebDAVACLError.wacleGrantOnly:
				{
					result = @"grant-only";
				}
				break;

				case SBWebDAVCommon.TSBWebDAVACLError.wacleNoInvert:
				{
					result = @"no-invert";
				}
				break;

				case SBWebDAVCommon.TSBWebDAVACLError.wacleNoAbstract:
				{
					result = @"no-abstract";
				}
				break;

				case SBWebDAVCommon.TSBWebDAVACLError.wacleNotSupportedPrivilege:
				{
					result = @"not-supported-privilege";
				}
				break;

				case SBWebDAVCommon.TSBWebDAVACLError.wacleMissingRequiredPrincipal:
				{
					result = @"missing-required-principal";
				}
				break;

				case SBWebDAVCommon.TSBWebDAVACLError.wacleRecognizedPrincipal:
				{
					result = @"recognized-principal";
				}
				break;

				case SBWebDAVCommon.TSBWebDAVACLError.wacleAllowedPrincipal:
				{
					result = @"allowed-principal";
				}
				break;
			}


			return result;
		}

		/// <summary>
		/// Writes each property in List with NewValues[i] and stops at the first protected property
		/// or failed write. With no failure it returns null. Otherwise it returns one propstat
		/// holding a prop per property, with the same 403/409 and 424 status rules as the
		/// multistatus builder. Earlier writes are not rolled back here.
		/// </summary>
		internal SBXMLCore.TElXMLDOMElement BuildPropertyErrorResponse(SBXMLCore.TElXMLDOMDocument Doc, string URL, int Action, SBLists.ArrayList List, SBStringList.TElStringList NewValues)
		{
			var __context = this;
			TElWebDAVProperty property;
			SBXMLCore.TElXMLDOMElement lSubElement, lStatusElement;
			int errorIdx, i;
			SBXMLCore.TElXMLDOMElement result = null;
        
			errorIdx = -1;

			try
			{
				for (i = 0; i <= List.Count-1; i++)
				{
					property = (List[i] as TElWebDAVProperty);

					if (property.Protect || !property.Write(URL, Action, NewValues[i]))
					{
						errorIdx = i;
						break;
					}
				}
			}
			finally
			{
				// Built in finally, so a throwing Write still leaves errorIdx as set before the
				// throw. In that case the exception propagates instead of this value being
				// returned.
				if (errorIdx >= 0)
				{
					result = Doc.CreateElementNS(@"DAV:", __context.AppendPrefix(@"DAV:", "propstat"));
                    
					for (i = 0; i <= List.Count-1; i++)
					{
						lSubElement = Doc.CreateElement(__context.AppendPrefix(@"DAV:", "prop"));
						result.AppendChild(lSubElement);

						property = (List[i] as TElWebDAVProperty);

						lStatusElement = Doc.CreateElementNS(property.NS, __context.AppendPrefix(property.NS, property.Name));

						lSubElement.AppendChild(lStatusElement);
						lStatusElement = Doc.CreateElement(__context.AppendPrefix(@"DAV:", "status"));

						lSubElement.AppendChild(lStatusElement);
						if (i == errorIdx)
						{
							if ((List[errorIdx] as TElWebDAVProperty).Protect)
							{
								lStatusElement.InnerXML = @"HTTP/1.1 403 Forbidden";
							}
							else
							{
								lStatusElement.InnerXML = @"HTTP/1.1 409 Conflict";
							}
						}
						else
						{
							lStatusElement.InnerXML = @"HTTP/1.1 424 Failed Dependency";
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Sets each flag by comparing the whole request URL with its well-known path, and returns
		/// true when either matches.
		/// </summary>
		internal bool CheckWellKnownURLs(ref bool CardDAVURL, ref bool CalDAVURL)
		{
			bool result;

			CardDAVURL = SBStrUtils.__Global.StringEquals(FCurrentRequest.URL, "/.well-known/carddav");
			CalDAVURL = SBStrUtils.__Global.StringEquals(FCurrentRequest.URL, "/.well-known/caldav");

			result = CardDAVURL || CalDAVURL;

			return result;
		}

		/// <summary>
		/// Pairs a server instance with a parsed If header, so both can be passed together as one
		/// value.
		/// </summary>
		internal struct RequestContext
		{
			public TElWebDAVServer Server;
			public TElWebDAVIfHeader Header;
		}

	}

}
