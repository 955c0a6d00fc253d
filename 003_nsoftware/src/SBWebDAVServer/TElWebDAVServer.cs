/*
 * Checks and answers several WebDAV REPORT requests (address book query, principal search property
 * set, principal property search, calendar query and free-busy), and prepares the target of a PUT
 * upload. The report handlers write an XML or iCalendar body to FResponse and only then set the
 * status through DoStatusCode, so nothing after a successful save may change the body. Several
 * handlers accept only Depth 0 and answer 400 before allocating anything. InitProcessPutReq runs
 * its checks in a fixed order: existence, quota, privileges, locks, content type, range or ETag.
 * It then opens the target through FFSAdapter or the FOnUploadResource handler, leaving
 * FCurrentFile, FCurrentLock, FPutURL and related fields set for the code that writes the body.
 * Objects created here are released with FreeAndNil in finally blocks, so every early return still
 * frees them.
 */
using System;

namespace SBWebDAVServer
{
	public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase
	{
		#region Lightning API Function Definitions

		/// <summary>
		/// Answers an address book query by delegating to ProcessPropfindReq, passing null where
		/// ProcessCalendarQueryReport passes its report element.
		/// </summary>
		protected internal void ProcessAddressBookQueryReport(SBWebDAVCommon.TSBWebDAVDepth Depth, SBXMLCore.TElXMLDOMElement Base)
		{
			this.ProcessPropfindReq(null, false, 1);
		}
		/// <summary>
		/// Lists the registered properties that are flagged as searchable, as a
		/// principal-search-property-set document; any Depth other than 0 gets 400.
		/// </summary>
		protected internal void ProcessPrincipalSearchPropertySetReport(SBWebDAVCommon.TSBWebDAVDepth Depth, SBXMLCore.TElXMLDOMElement Base)
		{
			SBXMLCore.TElXMLDOMDocument Doc;
			SBXMLCore.TElXMLDOMElement Root;
			SBXMLCore.TElXMLDOMElement Params;
			SBXMLCore.TElXMLDOMElement Param;
			SBXMLCore.TElXMLDOMElement InnerParam;
			SBXMLCharsets.TElXMLUTF8Codec Codec;
			int i;
			TElWebDAVProperty P;
			object Obj;
			// The depth check comes before the document and codec exist, so this early return has
			// nothing to free.
			if (Depth != SBWebDAVCommon.TSBWebDAVDepth.wddZero)
			{
				this.DoStatusCode(400);
				return;
			}
			Doc = new SBXMLCore.TElXMLDOMDocument();
			Codec = new SBXMLCharsets.TElXMLUTF8Codec();
			// With WriteBOM off, the UTF-8 output starts directly with the XML markup and no byte
			// order mark.
			Codec.WriteBOM = false;
			try
			{
				Root = Doc.CreateElementNS("DAV:", this.AppendPrefix("DAV:", "principal-search-property-set"));
				Doc.AppendChild(Root);
				// Each property with Search set adds one principal-search-property element,
				// holding a description (xml:lang taken from DescLang) and a prop wrapping an
				// empty element named by the property's namespace and name; with four registered
				// properties, two searchable, the root gets two children.
				for (i = 0; i <= (this.FPropList.Count - 1); i++)
				{
					P = this.GetPropertyByIndex(i);
					if (P.Search)
					{
						Param = Doc.CreateElementNS("DAV:", this.AppendPrefix("DAV:", "principal-search-property"));
						Root.AppendChild(Param);
						Params = Doc.CreateElementNS("DAV:", this.AppendPrefix("DAV:", "description"));
						Params.TextContent = P.Description;
						Params.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "lang", P.DescLang);
						Param.AppendChild(Params);
						Params = Doc.CreateElementNS("DAV:", this.AppendPrefix("DAV:", "prop"));
						Param.AppendChild(Params);
						InnerParam = Doc.CreateElementNS(P.NS, this.AppendPrefix(P.NS, P.Name));
						Params.AppendChild(InnerParam);
					}
				}
				// The body is saved before the status is set; with no searchable property, an
				// empty root is still sent with 200.
				Doc.SaveToStream(this.FResponse, 0, Codec);
				this.DoStatusCode(200);
			}
			finally
			{
				// Freed in finally so the codec and document are released even if building or
				// saving throws.
				Obj = Codec;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Obj = Doc;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}
		/// <summary>
		/// Finds principals whose properties match every property-search condition of the request,
		/// and returns them as a multistatus document; Privileges is passed through to
		/// BuildPropstatResponse for each principal.
		/// </summary>
		protected internal void ProcessPrincipalPropertySearchReport(SBWebDAVCommon.TSBWebDAVDepth Depth, SBXMLCore.TElXMLDOMElement Base, int Privileges)
		{
			TElWebDAVProperty Prop;
			SBWebDAVCommon.TElWebDAVPropertyInfo PropInfo;
			bool match;
			object Obj;
			// Logging runs only when a dumper exists and its level is not none; the full request
			// XML goes out at trace level only.
			if (SBDumper.__Global.Dumper() is object && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPrincipalPropertySearchReport", $"Depth: {SBStrUtils.__Global.IntToStr(Convert.ToInt32(Depth))}");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPrincipalPropertySearchReport", $"Base LocalName: {Base.LocalName}");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPrincipalPropertySearchReport", $"Base: {Base.InnerXML}");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPrincipalPropertySearchReport", $"Privileges: {SBStrUtils.__Global.IntToStr(Privileges)}");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPrincipalPropertySearchReport", $"FCurrentRequest URL: {FCurrentRequest.URL}");
			}

			if (Depth != SBWebDAVCommon.TSBWebDAVDepth.wddZero)
			{
				this.DoStatusCode(400);
				return;
			}

			// An apply-to-principal-collection-set child widens the search to the backend's
			// principal collections; without it the request URL itself must be a collection known
			// to PrincipalBackend, otherwise 400.
			bool ApplyPrincipalCollectionSet = (SBXMLUtils.__Global.FindChildElement(Base, "apply-to-principal-collection-set", "DAV:", "") is object);
			if (!ApplyPrincipalCollectionSet && !ACLOptions.PrincipalBackend.CollectionExists(FCurrentRequest.URL))
			{
				this.DoStatusCode(400);
				return;
			}

			// Props and MatchValues are parallel: entry j of each comes from the same
			// property-search element, and the filter loop below pairs them by index.
			var Props = new SBLists.ArrayList();
			var MatchValues = new SBStringList.TElStringList();
			SBXMLCore.TElXMLNodeSet PropertySearches = default;
			SBXMLCore.TElXMLDOMNode Search;
			SBXMLCore.TElXMLDOMNode VarMatch;
			SBXMLCore.TElXMLDOMNode PropRequest;
			SBXMLCore.TElXMLDOMElement ElPropResp;
			SBXMLCore.TElXMLDOMElement ElProp;
			SBXMLCore.TElXMLNamespaceMap ns;
			try
			{
				ns = new SBXMLCore.TElXMLNamespaceMap();
				try
				{
					// Binding prefix D to DAV: lets the query below match DAV elements whatever
					// prefix the client used.
					ns.AddNamespace('D'.ToString(), "DAV:");
					// Collect properties matching from request
					PropertySearches = Base.SelectNodes("D:property-search", ns);
					// RFC 3744 says that at least one property-search element must be present
					if (PropertySearches.Count == 0L)
					{
						// Returning inside the try still runs every enclosing finally, freeing
						// PropertySearches, ns, MatchValues and Props.
						this.DoStatusCode(400);
						return;
					}
					var loopTo = (PropertySearches.Count - 1);
					for (int i = 0; i <= loopTo; i++)
					{
						Search = SBXMLUtils.__Global.FindChildElement(PropertySearches.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement, "prop", "DAV:", "");
						// RFC 3744 says that prop elements are REQUIRED inside every property-search element
						if (Search == null)
						{
							this.DoStatusCode(400);
							return;
						}
						// The single element inside prop names the property; it must be one
						// registered with the server, or the request fails with 400.
						PropRequest = SBWebDAVCommon.__Global.SingleChildElement(Search);
						Prop = GetProperty(PropRequest.NamespaceURI, PropRequest.LocalName);
						// RFC 3744 suggests to return "not-found" for properties that don't exist
						// Use own approach: bad request
						if (Prop == null)
						{
							this.DoStatusCode(400);
							return;
						}
						VarMatch = SBXMLUtils.__Global.FindChildElement(PropertySearches.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement, "match", "DAV:", "");
						// RFC 3744 says that match elements are REQUIRED inside every property-search element
						if (VarMatch == null)
						{
							this.DoStatusCode(400);
							return;
						}
						Props.Add(Prop);
						// Only the text content of match is kept as the value to search for.
						MatchValues.Add(((SBXMLCore.TElXMLDOMElement)VarMatch).TextContent);
					}
				}
				finally
				{
					// The node set and namespace map are released as soon as the conditions are
					// copied into Props and MatchValues, before principals are enumerated.
					Obj = PropertySearches;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Obj = ns;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}

				var Principals = new SBStringList.TElStringList();
				var MatchingPrincipals = new SBStringList.TElStringList();
				try
				{
					// Go collecting principals matching request
					// Use principal-collection-set to get list of collections where principals may reside
					if (ApplyPrincipalCollectionSet)
					{
						var Coll = new SBStringList.TElStringList();
						try
						{
							// Principals from each collection are appended to one list, so a
							// principal found in two collections appears twice.
							ACLOptions.PrincipalBackend.GetPrincipalCollectionSet(FCurrentRequest.URL, Coll);
							var loopTo1 = (Coll.Count - 1);
							for (int i = 0; i <= loopTo1; i++)
								ACLOptions.PrincipalBackend.EnumPrincipals(Coll[i], Principals);
						}
						finally
						{
							Obj = Coll;
							SBUtils.__Global.FreeAndNil(ref Obj);
						}
					}
					else
						ACLOptions.PrincipalBackend.EnumPrincipals(FCurrentRequest.URL, Principals);
					// This loop keeps the principals that match every property search
					var loopTo2 = (Principals.Count - 1);
					// Conditions are ANDed: a principal is kept only if PropertyContains holds for
					// every property and value pair, and the first failure stops its checks; with
					// two searches, a principal matching only the first is dropped.
					for (int i = 0; i <= loopTo2; i++)
					{
						match = true;
						var loopTo3 = (Props.Count - 1);
						for (int j = 0; j <= loopTo3; j++)
						{
							if (!this.PropertyContains(Principals[i], (TElWebDAVProperty)Props[j], MatchValues[j]))
							{
								match = false;
								break;
							}
						}

						if (match)
							MatchingPrincipals.Add(Principals[i]);
					}

					var Doc = new SBXMLCore.TElXMLDOMDocument();
					var Codec = new SBXMLCharsets.TElXMLUTF8Codec();
					Codec.WriteBOM = false;
					try
					{
						var PropRequested = new SBLists.ArrayList();
						var Info = new SBLists.TSBDisposableObjectList();
						try
						{
							// The report's optional prop element selects what to return:
							// registered properties go into PropRequested, and unknown ones become
							// empty-valued TElWebDAVPropertyInfo entries in Info. NodeType 1
							// limits this to element nodes, skipping text and comments.
							PropRequest = SBXMLUtils.__Global.FindChildElement(Base, "prop", "DAV:", "");
							if (PropRequest is object)
							{
								PropRequest = PropRequest.FirstChild;
								while (PropRequest is object)
								{
									if (PropRequest.NodeType == 1)
									{
										Prop = GetProperty(PropRequest.NamespaceURI, PropRequest.LocalName);
										if (Prop is object)
											PropRequested.Add(Prop);
										else
										{
											PropInfo = new SBWebDAVCommon.TElWebDAVPropertyInfo(PropRequest.NamespaceURI, PropRequest.LocalName, "");
											Info.Add(PropInfo);
										}
									}

									PropRequest = PropRequest.NextSibling;
								}
							}

							var xmlnsMultistatus = this.AppendPrefix("DAV:", "multistatus");

							ElPropResp = Doc.CreateElementNS("DAV:", xmlnsMultistatus);
							Doc.AppendChild(ElPropResp);

							// Arrange the properties we need into a document
							var loopTo4 = (MatchingPrincipals.Count - 1);
							// Output is capped. When k reaches MatchingPrincipalsLimit, an
							// insufficient-storage response for the request URL is appended and
							// the loop stops. With a limit of 2 and 5 matches, the body holds two
							// principal responses and one insufficient-storage entry. With a limit
							// of 0, only that entry is sent.
							for (int k = 0; k <= loopTo4; k++)
							{
								if (k == ACLOptions.MatchingPrincipalsLimit)
								{
									ElProp = this.BuildInsufficientStorageResponse(Doc, FCurrentRequest.URL);
									ElPropResp.AppendChild(ElProp);
									break;
								}

								ElProp = this.BuildPropstatResponse(Doc, MatchingPrincipals[k], Privileges, PropRequested, Info);
								ElPropResp.AppendChild(ElProp);
							}
						}
						finally
						{
							Obj = PropRequested;
							SBUtils.__Global.FreeAndNil(ref Obj);
							Obj = Info;
							SBUtils.__Global.FreeAndNil(ref Obj);
						}

						Doc.SaveToStream(this.FResponse, 0, Codec);
						// 207 is set after the body is written; with no matching principal, an
						// empty multistatus still goes out with 207.
						this.DoStatusCode(207);
					}
					finally
					{
						Obj = Codec;
						SBUtils.__Global.FreeAndNil(ref Obj);
						Obj = Doc;
						SBUtils.__Global.FreeAndNil(ref Obj);
					}
				}
				finally
				{
					Obj = MatchingPrincipals;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Obj = Principals;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			finally
			{
				Obj = MatchValues;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Obj = Props;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}
		/// <summary>
		/// Sends a free-busy-query body to ProcessFreeBusyReport and any other calendar report to
		/// ProcessPropfindReq with the report element; Depth is only logged here.
		/// </summary>
		protected internal void ProcessCalendarQueryReport(SBWebDAVCommon.TSBWebDAVDepth Depth, SBXMLCore.TElXMLDOMElement Base)
		{
			if (SBDumper.__Global.Dumper() is object && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessCalendarQueryReport", "Depth: " + SBStrUtils.__Global.IntToStr(Convert.ToInt32(Depth)));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessCalendarQueryReport", "Base LocalName: " + Base.LocalName);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessCalendarQueryReport", "Base: " + Base.InnerXML);
			}

			if (SBStrUtils.__Global.StringEquals(Base.LocalName, "free-busy-query"))
				this.ProcessFreeBusyReport(Base);
			else
				this.ProcessPropfindReq(Base, true, 1);
		}
		/// <summary>
		/// Returns the iCalendar data that FOnCalculateFreeBusy computes for the request URL over
		/// the time range given in the request.
		/// </summary>
		protected internal void ProcessFreeBusyReport(SBXMLCore.TElXMLDOMElement Base)
		{
			object Obj;
			if (SBDumper.__Global.Dumper() is object && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessFreeBusyReport", "Base LocalName: " + Base.LocalName);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessFreeBusyReport", "Base: " + Base.InnerXML);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessFreeBusyReport", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}

			// Without a free-busy handler the report is refused with 403; a target that is not a
			// directory is refused the same way.
			if (this.CalDAVOptions.FOnCalculateFreeBusy is null)
			{
				this.DoStatusCode(403);
				return;
			}

			SBCustomFSAdapter.TSBFileType T = this.ResourceType(FCurrentRequest.URL);
			if (T != SBCustomFSAdapter.TSBFileType.sftDirectory)
			{
				this.DoStatusCode(403);
				return;
			}

			// Privileges starts at -1 with every bit set. The check applies only when
			// DoGetUserPrivileges returns true, and then bit 256 must be set or
			// ReportNeedPrivileges answers for it.
			int Privileges = -1;
			if (this.DoGetUserPrivileges(FCurrentRequest.URL, ref Privileges) && ((Privileges & 256) != 256))
			{
				this.ReportNeedPrivileges(FCurrentRequest.URL, 256);
				return;
			}

			var FBR = new TElWebDAVFreeBusyRequest();
			try
			{
				// A body LoadFromXML rejects gets 400; the return still frees FBR through the
				// finally.
				if (!FBR.LoadFromXML(Base))
				{
					this.DoStatusCode(400);
					return;
				}

				// The calendar returned by the handler is freed here after saving; a null result
				// gets 500.
				SBVCard.TElVCalendar Cal = this.CalDAVOptions.FOnCalculateFreeBusy(this, FCurrentRequest.URL, FBR.TimeRange.Start, FBR.TimeRange.End_);
				if (Cal is null)
				{
					this.DoStatusCode(500);
					return;
				}

				try
				{
					// The body is written first, then the content type and a 200 status are set.
					Cal.SaveToStream(FResponse);
					FCurrentResponse.ContentType = "text/calendar";
					this.DoStatusCode(200);
				}
				finally
				{
					Obj = Cal;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			finally
			{
				Obj = FBR;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}
		/// <summary>
		/// Prepares a PUT and returns true once the target is open for writing. On false the error
		/// status, and for some failures FRespXML, have already been set, so the caller should only
		/// send the response.
		/// </summary>
		protected internal bool InitProcessPutReq()
		{
			SBLists.ArrayList LockReport = null;
			TElWebDAVProperty Prop;
			string Val;
			string Ifs = null;
			string ResName;
			int Privileges = 0;
			uint u32OpenMode;
			bool Present;
			bool Exists = false;
			int Status;
			int UploadResult;
			string ExistETag = null;
			long QuotaAvail = 0L;
			long QuotaUsed = 0L;
			object Obj;
			if (SBDumper.__Global.Dumper() is object && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "InitProcessPutReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "InitProcessPutReq", "FCurrentRequest IfNoneMatch: " + FCurrentRequest.IfNoneMatch);
			}

			// FPutStarted is set before any check, so it stays true after a rejected PUT.
			// FOnBeforeUploadResource may rewrite both the URL and the action.
			FPutStarted = true;
			FPutURL = FCurrentRequest.URL;
			FPutAction = 1;
			Present = false;
			if (this.FOnBeforeUploadResource is object)
			{
				this.FOnBeforeUploadResource(this, ref FPutURL, ref FPutAction);
				// Action 3 gets 503. Action 1 runs the existence, quota, privilege and lock checks
				// below. Action 2 skips them and later hands the write to FOnUploadResource.
				if (FPutAction == 3)
				{
					this.DoStatusCode(503);
					return false;
				}
			}

			if (FPutAction == 1)
			{
				// container Put forbidden
				Present = this.ResourceExists(FPutURL, ref Exists);
				if ((Present && Exists))
				{
					this.DoStatusCode(403);
					return false;
				}

				if ((Present && this.ResourceType(FPutURL) == SBCustomFSAdapter.TSBFileType.sftDirectory))
				{
					this.DoStatusCode(405);
					return false;
				}

				// If-None-Match of * against a resource that is present gets 412.
				if ((Present && SBStrUtils.__Global.StringEquals(FCurrentRequest.IfNoneMatch, '*'.ToString())))
				{
					this.DoStatusCode(412);
					return false;
				}

				// Quota is checked only when a handler is set and Content-Length is positive; with
				// 1000 available, 900 used and a 200-byte body, 1100 > 1000 gives 507 and a DAV
				// error body.
				if (this.FOnQueryQuota is object && FCurrentRequest.ContentLength > 0L)
				{
					this.FOnQueryQuota(this, ref QuotaAvail, ref QuotaUsed);
					if (SBDumper.__Global.Dumper() is object && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "InitProcessPutReq", "OnQueryQuota Available: " + SBStrUtils.__Global.IntToStr(QuotaAvail));
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "InitProcessPutReq", "OnQueryQuota Used: " + SBStrUtils.__Global.IntToStr(QuotaUsed));
					}

					if ((QuotaUsed + FCurrentRequest.ContentLength) > QuotaAvail)
					{
						this.DoStatusCode(507);
						FRespXML = "<?xml version=\"1.0\"><error xmlns=\"DAV:\"><quota-not-exceeded/></error>";
						return false;
					}
				}

				// The privilege bit required depends on existence: 2 for a present resource, 8 for
				// a new one; neither is enforced when DoGetUserPrivileges returns false.
				if (this.DoGetUserPrivileges(FCurrentRequest.URL, ref Privileges))
				{
					if (Present && !((Privileges & 2) == 2))
					{
						this.ReportNeedPrivileges(FCurrentRequest.URL, 2);
						return false;
					}
					else if (!Present && !((Privileges & 8) == 8))
					{
						this.ReportNeedPrivileges(FCurrentRequest.URL, 8);
						return false;
					}
				}

				// The lock list is held from Enter to Done around the check. UnlockURL receives
				// the If header and, on false, fills Status and FRespXML, which are sent as they
				// are. A lock it returns in FCurrentLock must accept BeginUse, or the request gets
				// 423.
				if (FGlobalLockList is object)
				{
					Ifs = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "If");
					FGlobalLockList.Enter(false);
					try
					{
						Status = 0;
						if (!this.UnlockURL(FPutURL, Ifs, ref LockReport, ref FCurrentLock, ref Status, ref FRespXML))
						{
							this.DoStatusCode(Status);
							return false;
						}

						if ((FCurrentLock is object) && !FCurrentLock.BeginUse())
						{
							this.DoStatusCode(423);
							return false;
						}
					}
					finally
					{
						FGlobalLockList.Done();
						Obj = LockReport;
						SBUtils.__Global.FreeAndNil(ref Obj);
					}
				}
			}

			if (this.CardDAVOptions.UseCardDAV)
			{
				// The parent collection decides vCard handling: it must be listed in
				// AddressBookURLs or confirmed by FOnCheckIfAddressBook.
				ResName = SBWebDAVCommon.__Global.URLExtractParent(FPutURL);
				FPutVCard = (this.CardDAVOptions.AddressBookURLs.IndexOf(ResName) >= 0);
				if ((!FPutVCard && this.CardDAVOptions.FOnCheckIfAddressBook is object))
					this.CardDAVOptions.FOnCheckIfAddressBook(this, ResName, ref FPutVCard);
				SBUtils.__Global.ReleaseString(ref ResName);
			}

			if (this.CalDAVOptions.UseCalDAV)
			{
				// Calendar handling is off unless FOnCheckIfCalendar sets FPutCal for the parent
				// collection.
				ResName = SBWebDAVCommon.__Global.URLExtractParent(FPutURL);
				FPutCal = false;
				if (this.CalDAVOptions.FOnCheckIfCalendar is object)
					this.CalDAVOptions.FOnCheckIfCalendar(this, ResName, ref FPutCal);
				SBUtils.__Global.ReleaseString(ref ResName);
			}

			// Partial uploads with Content-Range are refused with 400 for address book or calendar
			// targets.
			if ((FPutVCard || FPutCal) && __Global.ContentRangePresent(FCurrentRequest))
			{
				this.DoStatusCode(400);
				return false;
			}

			// First try to recognize the content type by the URL.
			Val = this.FMIMETypesMap.Value(SBWebDAVCommon.__Global.URLExtractExtension(FPutURL));
			if (Val == null || Val.Length == 0)
				// No luck - go ahead with ordinary Content-Type header.
				Val = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Content-Type");
			// A vCard target accepts only text/vcard and a calendar target only text/calendar,
			// else 415; an empty or missing type passes.
			if (Val is object && Val.Length > 0 && ((FPutVCard && !SBStrUtils.__Global.StringEquals(Val, "text/vcard")) || (FPutCal && !SBStrUtils.__Global.StringEquals(Val, "text/calendar"))))
			{
				this.DoStatusCode(415);
				return false;
			}

			// Three open modes follow: a ranged upload opens with mode 2, a matching If-Match also
			// with mode 2, and otherwise mode 4 after the existing file is deleted for action 1.
			if (__Global.ContentRangePresent(FCurrentRequest))
			{
				u32OpenMode = 2u;
				FCurrentResponse.ContentRangeStart = FCurrentRequest.ContentRangeStart;
				FCurrentResponse.ContentRangeEnd = FCurrentRequest.ContentRangeEnd;
				FCurrentResponse.ContentRangeFullSize = -1L;
				// The response range fields are copied before validation, so they are already set
				// when 416 is returned.
				if (!__Global.CheckContentRange(FCurrentRequest))
				{
					this.DoStatusCode(416);
					return false;
				}

				// Limit amount read
				FUploadLimit = (long)(FCurrentResponse.ContentRangeEnd - FCurrentResponse.ContentRangeStart + 1L);
			}
			else if (!string.IsNullOrEmpty(FCurrentRequest.IfMatch))
			{
				// the resource is absent, but an If-Match was given
				if (!Present)
				{
					this.DoStatusCode(412);
					return false;
				}

				// The current ETag is read through the getetag property; without it, or when
				// reading fails, the request gets 412.
				Prop = this.GetProperty("DAV:", "getetag");
				if (Prop is null || !Prop.Read(FPutURL, FPutAction, ref ExistETag))
				{
					this.DoStatusCode(412);
					return false;
				}

				// A leading quote drops the first and last characters, so "abc" in quotes becomes
				// abc before comparison with the stored ETag.
				if (FCurrentRequest.IfMatch[0] == '\u0022')
					FCurrentRequest.IfMatch = SBStrUtils.__Global.StringSubstring(FCurrentRequest.IfMatch, 1, FCurrentRequest.IfMatch.Length - 2);
				if (!SBStrUtils.__Global.StringEquals(FCurrentRequest.IfMatch, ExistETag))
				{
					this.DoStatusCode(412);
					return false;
				}

				u32OpenMode = 2;
			}
			else
			{
				// truncate the file and reopen
				if ((FPutAction == 1) && FFSAdapter.FileExists(FPutURL))
				{
					if (FFSAdapter.FileDelete(FPutURL) != 0)
					{
						this.DoStatusCode(500);
						return false;
					}
				}

				u32OpenMode = 4;
				// create file always!
			}

			if (FPutAction == 2)
			{
				// FOnUploadResource gets the URL, range start and open mode and must leave
				// UploadResult at 0; with no handler the nonzero code leads to 500.
				if (FOnUploadResource is object)
				{
					UploadResult = 0;
					FOnUploadResource(this, FPutURL, FCurrentRequest.ContentRangeStart, u32OpenMode, ref UploadResult);
				}
				else
					UploadResult = 103474;
				if (UploadResult != 0)
				{
					this.DoStatusCode(500);
					return false;
				}

				// FCurrentFile gets a fresh object so later steps see a non-null handle even
				// though no adapter file was opened.
				FCurrentFile = new object();
			}
			else
			{
				// The adapter opens the file with deny-write sharing; a nonzero result gets 500,
				// and for a ranged upload a failed seek to the range start gets 416.
				if (FFSAdapter.FileOpen(FPutURL, u32OpenMode, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref FCurrentFile) != 0)
				{
					this.DoStatusCode(500);
					return false;
				}

				if (__Global.ContentRangePresent(FCurrentRequest) && FFSAdapter.FileSeek(FCurrentFile, FCurrentRequest.ContentRangeStart, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoBegin) < 0L)
				{
					this.DoStatusCode(416);
					return false;
				}
			}

			// Set Content-Type property
			Prop = this.GetProperty("DAV:", "getcontenttype");
			Prop.Write(FPutURL, FPutAction, Val);

			// Set Content-Language property
			Prop = this.GetProperty("DAV:", "getcontentlanguage");
			Prop.Write(FPutURL, FPutAction, SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Content-Language"));

			// Set Display Name
			Prop = this.GetProperty("DAV:", "displayname");
			Prop.Write(FPutURL, FPutAction, SBWebDAVCommon.__Global.URLExtractResourceName(FPutURL));

			// These strings are released only on the success path, just before returning true.
			SBUtils.__Global.ReleaseString(ref Ifs);
			SBUtils.__Global.ReleaseString(ref Val);

			return true;
		}
		#endregion
	}
}
