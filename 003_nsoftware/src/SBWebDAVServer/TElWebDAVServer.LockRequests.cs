/*
 * Handles the WebDAV LOCK, lock refresh, UNLOCK and ACL requests for the current request URL. Each
 * handler logs the URL, then raises a Before event whose action code picks the path: 3 answers 503
 * at once, 2 hands the work to a user event, and any other value runs the built-in logic against
 * FGlobalLockList. The built-in paths enter that shared list before reading or changing it and
 * call Done in a finally. Inside the outer try, results go into a local status that an After event
 * may change before DoStatusCode sends it, and response bodies are placed in FRespXML.
 */
using System;

using SBUtils;
using SBLists;

using SBStrUtils;

using SBBaseClasses;

using SBDumper;

using SBHTTPSCommon;

using SBHTTPSServer;

using SBCustomFSAdapter;

using SBXMLCore;

using SBXMLUtils;

using SBStreams;

using SBWebDAVCommon;

namespace SBWebDAVServer
{
	public partial class TElWebDAVServer : TElTransportControlBase
	{
		/// <summary>
		/// Reads Timeout and Depth, parses the lockinfo body into owner and scope, then either lets
		/// FOnLockResource issue a token or checks privileges and conflicts and adds a new
		/// TElWebDAVLock to the global list.
		/// </summary>
		protected internal void ProcessLockReq()
		{
			TElXMLDOMDocument doc;
			long timeout;
			TSBWebDAVDepth depth;
			TSBWebDAVLockScope scope;
			TElWebDAVProperty prop;
			TElXMLDOMNode root, node, hrefNode;
			TElWebDAVLock newLock;
			ArrayList locks;
			string owner, parentURL;
			string lockDiscovery = default(string);
			bool exists;
			bool isCollection = default(bool);
			int privileges = default(int);
			if (((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessLockReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			int action;
			int status = default(int);
			string token;
			try
			{
				// If parsing throws and the default handler does not ask for a rethrow,
				// FDefaultLockTimeout is used instead of failing the request.
				timeout = TElWebDAVLock.StringToTimeout(SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Timeout"));
			}
			catch (Exception ex)
			{
				// A true result from DefaultExceptionHandler sends the exception on to the caller;
				// a false result lets the fallback value below take over.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
				{
					throw;
				}
				timeout = FDefaultLockTimeout;
			}
			try
			{
				// A Depth header that fails to parse falls back to infinity.
				depth = SBWebDAVCommon.__Global.StrToDepth(SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Depth"));
			}
			catch (Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
				{
					throw;
				}
				depth = TSBWebDAVDepth.wddInfinity;
			}
			doc = new TElXMLDOMDocument();
			try
			{
				try
				{
					// Rewinds the body stream so the XML is read from its first byte wherever
					// earlier reading left the position.
					FData.Position = 0;
					doc.LoadFromStream(FData);
				}
				catch (Exception ex)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
					{
						throw;
					}
					// This runs before the outer try is entered, so body errors are sent straight
					// away and the After event is not raised.
					DoStatusCode(400);
					return;
				}
				root = doc.DocumentElement;
				// Only the local name is compared here, so a lockinfo root in any namespace is
				// accepted.
				if ((root == null || root.LocalName != "lockinfo"))
				{
					DoStatusCode(400);
					return;
				}
				node = SBXMLUtils.__Global.FindChildElementByLocalName(root as TElXMLDOMElement, "locktype");
				if (node == null)
				{
					DoStatusCode(400);
					return;
				}
				// The locktype element must contain a write child; no other lock type reaches the
				// code below.
				node = SBXMLUtils.__Global.FindChildElementByLocalName(node as TElXMLDOMElement, "write");
				if (node == null)
				{
					DoStatusCode(400);
					return;
				}
				node = SBXMLUtils.__Global.FindChildElementByLocalName(root as TElXMLDOMElement, "lockscope");
				if (node == null)
				{
					DoStatusCode(400);
					return;
				}
				// Exclusive is tested first, so a lockscope holding both exclusive and shared
				// gives an exclusive lock.
				if ((SBXMLUtils.__Global.FindChildElementByLocalName(node as TElXMLDOMElement, "exclusive") != null))
				{
					scope = SBWebDAVCommon.__Global.StrToScope("exclusive");
				}
				else
				{
					if ((SBXMLUtils.__Global.FindChildElementByLocalName(node as TElXMLDOMElement, "shared") != null))
					{
						scope = SBWebDAVCommon.__Global.StrToScope("shared");
					}
					else
					{
						DoStatusCode(400);
						return;
					}
				}
				node = SBXMLUtils.__Global.FindChildElementByLocalName(root as TElXMLDOMElement, "owner");
				if (node == null)
				{
					DoStatusCode(400);
					return;
				}
				// The owner is the inner XML of an href child when there is one, otherwise the
				// inner XML of the whole owner element; for example <owner><href>x</href></owner>
				// gives "x".
				hrefNode = SBXMLUtils.__Global.FindChildElementByLocalName(node as TElXMLDOMElement, "href");
				if ((hrefNode == null))
				{
					owner = (node as TElXMLDOMElement).InnerXML;
				}
				else
				{
					owner = (hrefNode as TElXMLDOMElement).InnerXML;
				}
				// An empty owner takes the authenticated principal's URL when a principal is set.
				if ((string.IsNullOrEmpty(owner) && (FPrincipal != null)))
				{
					owner = FPrincipal.URL;
				}
			}
			finally
			{
				// FreeAndNil takes an object by ref, so the document goes through an object
				// variable and is cast back.
				object docObj = doc;
				SBUtils.__Global.FreeAndNil(ref docObj);
				doc = (TElXMLDOMDocument)docObj;
			}
			action = 1;
			if ((FOnBeforeLockResource != null))
			{
				FOnBeforeLockResource(this, FCurrentRequest.URL, ref action);
				// This is checked before the try, so a 503 refusal skips the After event as well.
				if ((action == 3))
				{
					DoStatusCode(503);
					return;
				}
			}
			try
			{
				if ((action == 2))
				{
					// A token is generated up front; the handler may replace it, and a null or
					// empty token after the call gives 400.
					token = "opaquelocktoken:" + GenerateLockToken();
					if ((FOnLockResource != null))
					{
						FOnLockResource(this, FCurrentRequest.URL, owner, scope, depth, timeout, ref token);
					}
					if ((!string.IsNullOrEmpty(token)))
					{
						status = 200;
						FCurrentResponse.CustomHeaders.Add("Lock-Token: " + token);
					}
					else
					{
						status = 400;
						// Returning here still passes through the outer finally, which raises the
						// After event and sends the status.
						return;
					}
				}
				else
				{
					if ((FGlobalLockList == null))
					{
						status = 400;
						return;
					}
					exists = ResourceExists(FCurrentRequest.URL, ref isCollection);
					// A URL that does not exist but is reported as a directory gives 404.
					if ((!exists && ResourceType(FCurrentRequest.URL) == TSBFileType.sftDirectory))
					{
						status = 404;
						return;
					}
					if ((exists))
					{
						// The check applies only when DoGetUserPrivileges returns true; an
						// existing resource then needs privilege bit 2.
						if ((DoGetUserPrivileges(FCurrentRequest.URL, ref privileges) && (privileges & 2) != 2))
						{
							ReportNeedPrivileges(FCurrentRequest.URL, (short)2);
							return;
						}
					}
					else
					{
						// A lock on a missing resource creates it, so the privilege check uses the
						// parent URL and bit 8.
						parentURL = SBWebDAVCommon.__Global.URLExtractParent(FCurrentRequest.URL);
						try
						{
							if ((DoGetUserPrivileges(parentURL, ref privileges) && (privileges & 8) != 8))
							{
								ReportNeedPrivileges(parentURL, (short)8);
								return;
							}
						}
						finally
						{
							SBUtils.__Global.ReleaseString(ref parentURL);
						}
					}
					try
					{
						// If building the lock throws, for example because of an invalid argument,
						// the request ends with 400.
						newLock = new TElWebDAVLock(FCurrentRequest.URL, owner, scope, depth, timeout, "opaquelocktoken:" + GenerateLockToken());
					}
					catch (Exception ex)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
						{
							throw;
						}
						status = 400;
						return;
					}
					FGlobalLockList.Enter(false);
					try
					{
						// Every existing lock on the URL that conflicts with the new one adds a
						// 423 entry, and the test below uses FRespXML being non-empty to decide
						// whether to answer 207.
						locks = FGlobalLockList.FindAll(FCurrentRequest.URL);
						if ((locks.Count > 0))
						{
							int count = locks.Count;
							for (int idx = 0; idx < count; idx++)
							{
								if ((newLock.ConflictsWith(locks[idx] as TElWebDAVLock)))
								{
									FRespXML = FRespXML + "<D:response><D:href>" + (locks[idx] as TElWebDAVLock).URL + "</D:href><D:status>HTTP/1.1 423 Locked</D:status></D:response>";
								}
							}
							if ((!string.IsNullOrEmpty(FRespXML)))
							{
								// The requested URL is listed as 424, and the entries are wrapped
								// in a DAV: multistatus element.
								FRespXML = FRespXML + "<D:response><D:href>" + FCurrentRequest.URL + "</D:href><D:status>HTTP/1.1 424 Failed Dependency</D:status></D:response>";
								FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:multistatus xmlns:D=\"DAV:\">" + FRespXML + "</D:multistatus>";
								status = 207;
								return;
							}
						}
						if ((!exists))
						{
							// A lock on a missing resource creates an empty file first; any result
							// other than 201 ends the request without adding the lock.
							status = CreateEmptyFile();
							if ((status != 201))
							{
								return;
							}
						}
						else
						{
							status = 200;
						}
						// The lock is added only after the conflict and creation steps pass, and
						// its ToString value is returned in the Lock-Token header.
						FGlobalLockList.Add(newLock);
						FCurrentResponse.CustomHeaders.Add("Lock-Token: " + newLock.ToString());
					}
					finally
					{
						FGlobalLockList.Done();
					}
				}
				// Both branches build the reply from the lockdiscovery property, read with the
				// current action and wrapped in a prop element using the namespace map's DAV:
				// prefix.
				prop = GetProperty("DAV:", "lockdiscovery");
				prop.Read(FCurrentRequest.URL, action, ref lockDiscovery);
				FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><" + FNSMap.GetPrefix("DAV:") + ":prop xmlns:" + FNSMap.GetPrefix("DAV:") + "=\"DAV:\"><" + FNSMap.GetPrefix("DAV:") + ":lockdiscovery>" + lockDiscovery + "</" + FNSMap.GetPrefix("DAV:") + ":lockdiscovery></" + FNSMap.GetPrefix("DAV:") + ":prop>";
			}
			finally
			{
				if ((FOnAfterLockResource != null))
				{
					// The After event receives status by ref and can replace it before
					// DoStatusCode sends it.
					FOnAfterLockResource(this, FCurrentRequest.URL, ref status);
				}
				DoStatusCode(status);
				SBUtils.__Global.ReleaseString(ref owner);
				SBUtils.__Global.ReleaseString(ref lockDiscovery);
			}
		}
		
		/// <summary>
		/// Refreshes an existing lock named by a single lock token in the If header, optionally
		/// with a new timeout, or hands the refresh to FOnRefreshLock.
		/// </summary>
		protected internal void ProcessRefreshLockReq()
		{
			TElWebDAVIfHeader ifHeader;
			TElWebDAVLock lockItem;
			TElWebDAVProperty prop;
			string ifValue = default(string);
			string lockDiscovery = default(string);
			long timeout;
			bool isCollection = default(bool);
			int privileges = default(int);
			if (((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessRefreshLockReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			ifValue = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "If");
			bool refreshed;
			int action, status = default(int);
			try
			{
				timeout = TElWebDAVLock.StringToTimeout(SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Timeout"));
			}
			catch (Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
				{
					throw;
				}
				// A missing or invalid Timeout gives 0, which later means the lock keeps its
				// current timeout.
				timeout = 0;
			}
			action = 1;
			if ((FOnBeforeRefreshLock != null))
			{
				FOnBeforeRefreshLock(this, FCurrentRequest.URL, ref action);
				if ((action == 3))
				{
					DoStatusCode(503);
					return;
				}
			}
			try
			{
				if ((action == 2))
				{
					refreshed = false;
					if ((FOnRefreshLock != null))
					{
						FOnRefreshLock(this, FCurrentRequest.URL, ifValue, timeout, ref refreshed);
					}
					// When the handler leaves refreshed false, the answer is 412.
					if ((refreshed))
					{
						status = 200;
					}
					else
					{
						status = 412;
						return;
					}
				}
				else
				{
					if ((FGlobalLockList == null))
					{
						status = 400;
						return;
					}
					if ((!ResourceExists(FCurrentRequest.URL, ref isCollection)))
					{
						status = 404;
						return;
					}
					// Privilege bit 2 is needed only when DoGetUserPrivileges returns true.
					if ((DoGetUserPrivileges(FCurrentRequest.URL, ref privileges) && (privileges & 2) != 2))
					{
						ReportNeedPrivileges(FCurrentRequest.URL, (short)2);
						return;
					}
					ifHeader = new TElWebDAVIfHeader(FCurrentRequest.URL);
					FGlobalLockList.Enter(false);
					try
					{
						// The If header is parsed and evaluated while the list is entered: a parse
						// failure gives 400 and a false evaluation gives 412.
						if ((!ifHeader.Process(ifValue)))
						{
							status = 400;
							return;
						}
						if ((!EvaluateIfHeader(ifHeader)))
						{
							status = 412;
							return;
						}
						// Exactly one list holding exactly one lock-token condition is accepted,
						// as in If: (<opaquelocktoken:abc>); any other shape gives 400.
						if ((ifHeader.Count == 1 && ifHeader[0].Count == 1 && ifHeader[0][0].AType == TSBWebDAVIfStateType.stLockToken))
						{
							lockItem = FGlobalLockList.Find(ifHeader[0][0].Value);
						}
						else
						{
							status = 400;
							return;
						}
						if ((lockItem != null))
						{
							// A zero timeout refreshes with the lock's own Timeout value.
							if ((timeout != 0))
							{
								lockItem.Refresh(timeout);
							}
							else
							{
								lockItem.Refresh(lockItem.Timeout);
							}
							status = 200;
						}
						else
						{
							// A token that names no lock in the global list gives 412.
							status = 412;
							return;
						}
					}
					finally
					{
						object headerObj = ifHeader;
						SBUtils.__Global.FreeAndNil(ref headerObj);
						ifHeader = (TElWebDAVIfHeader)headerObj;
						FGlobalLockList.Done();
						SBUtils.__Global.ReleaseString(ref ifValue);
						SBUtils.__Global.ReleaseString(ref lockDiscovery);
					}
				}
				prop = GetProperty("DAV:", "lockdiscovery");
				prop.Read(FCurrentRequest.URL, action, ref lockDiscovery);
				FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><" + FNSMap.GetPrefix("DAV:") + ":prop xmlns:" + FNSMap.GetPrefix("DAV:") + "=\"DAV:\"><" + FNSMap.GetPrefix("DAV:") + ":lockdiscovery>" + lockDiscovery + "</" + FNSMap.GetPrefix("DAV:") + ":lockdiscovery></" + FNSMap.GetPrefix("DAV:") + ":prop>";
			}
			finally
			{
				if ((FOnAfterRefreshLock != null))
				{
					FOnAfterRefreshLock(this, FCurrentRequest.URL, ref status);
				}
				DoStatusCode(status);
			}
		}
		
		/// <summary>
		/// Removes the lock named by the Lock-Token header from the global list, or lets
		/// FOnUnlockResource do it; success is answered with 204.
		/// </summary>
		protected internal void ProcessUnlockReq()
		{
			TElWebDAVLock lockItem;
			string token;
			bool isCollection = default(bool);
			int privileges = default(int);
			if (((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessUnlockReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			token = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Lock-Token");
			// The header must be non-empty and wrapped in angle brackets; otherwise 400 is sent
			// before any event is raised.
			if ((SBStrUtils.__Global.StringIsEmpty(token) || (token[0] != '<') || (token[token.Length - 1] != '>')))
			{
				DoStatusCode(400);
				return;
			}
			// Takes Length minus 2 characters, the text between the brackets.
			token = SBWebDAVCommon.__Global.Substring(token, 1, token.Length - 1 - 1);
			bool unlocked;
			int action = 1;
			if ((FOnBeforeUnlockResource != null))
			{
				FOnBeforeUnlockResource(this, FCurrentRequest.URL, ref action);
				if ((action == 3))
				{
					DoStatusCode(503);
					return;
				}
			}
			int status = default(int);
			try
			{
				if ((action == 2))
				{
					unlocked = false;
					if ((FOnUnlockResource != null))
					{
						FOnUnlockResource(this, FCurrentRequest.URL, token, ref unlocked);
					}
					if ((unlocked))
					{
						status = 204;
					}
					else
					{
						// When the handler does not report success, the answer is 409.
						status = 409;
					}
				}
				else
				{
					// Existence is checked before the lock list, so a missing resource gives 404
					// even when no list is set.
					if ((!ResourceExists(FCurrentRequest.URL, ref isCollection)))
					{
						status = 404;
						return;
					}
					if ((FGlobalLockList == null))
					{
						status = 400;
					}
					else
					{
						FGlobalLockList.Enter(false);
						try
						{
							// An unknown token gives 409; a lock that does not cover the request
							// URL gives 412.
							lockItem = FGlobalLockList.Find(token);
							if ((lockItem == null))
							{
								status = 409;
							}
							else if ((lockItem.LocksURL(FCurrentRequest.URL)))
							{
								// A principal who is not the lock owner needs privilege bit 128
								// when privileges can be obtained; the owner, or a request with no
								// principal, skips the check.
								if ((FPrincipal != null && !SBStrUtils.__Global.StringEquals(lockItem.Owner, FPrincipal.URL) && DoGetUserPrivileges(FCurrentRequest.URL, ref privileges) && (privileges & 128) != 128))
								{
									ReportNeedPrivileges(FCurrentRequest.URL, (short)128);
									return;
								}
								// The lock is removed and freed while the list is still entered.
								FGlobalLockList.Remove(lockItem);
								object lockObj = lockItem;
								SBUtils.__Global.FreeAndNil(ref lockObj);
								lockItem = (TElWebDAVLock)lockObj;
								status = 204;
							}
							else
							{
								status = 412;
							}
						}
						finally
						{
							FGlobalLockList.Done();
							SBUtils.__Global.ReleaseString(ref token);
						}
					}
				}
			}
			finally
			{
				if ((FOnAfterUnlockResource != null))
				{
					FOnAfterUnlockResource(this, FCurrentRequest.URL, ref status);
				}
				DoStatusCode(status);
			}
		}
		
		/// <summary>
		/// Applies an ACL body to a resource: after privilege and lock checks it loads each DAV:
		/// ace, tests the ACEs against restrictions from ACLOptions, then passes them to FOnSetACL.
		/// </summary>
		protected internal void ProcessACLReq()
		{
			string ifValue;
			int privileges = default(int);
			bool isCollection = default(bool);
			ArrayList unlockedLocks = default(ArrayList);
			int setStatus;
			TElWebDAVACLRestrictions restrictions;
			TElXMLDOMDocument doc;
			TElXMLDOMElement root;
			TElXMLNamespaceMap nsMap;
			TElXMLNodeSet nodes = default(TElXMLNodeSet);
			ArrayList aces;
			TElWebDAVACE ace;
			bool found;
			TSBWebDAVACLError aclError;
			int action, customResult;
			int status = default(int);
			object freed;
			if (((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessACLReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			// ACL support must be enabled and have both a principal backend and a lock list;
			// otherwise 403 is sent before any event is raised.
			if ((!ACLOptions.UseACL || ACLOptions.PrincipalBackend == null || FGlobalLockList == null))
			{
				DoStatusCode(403);
				return;
			}
			// An empty body gives 400 at once.
			if ((SBStreams.__Global.StreamSize(FData) == 0))
			{
				DoStatusCode(400);
				return;
			}
			action = 1;
			if ((FOnBeforeCustomRequest != null))
			{
				FOnBeforeCustomRequest(this, "ACL", FCurrentRequest.URL, ref action);
				if ((action == 3))
				{
					DoStatusCode(503);
					return;
				}
			}
			try
			{
				if ((action == 2))
				{
					if ((FOnCustomRequest != null))
					{
						customResult = 0;
						FOnCustomRequest(this, "ACL", FCurrentRequest.URL, ref customResult);
						// A custom handler result of 0 gives 200, any other value gives 400, and
						// no handler at all also gives 400.
						if ((customResult == 0))
						{
							status = 200;
						}
						else
						{
							status = 400;
							return;
						}
					}
					else
					{
						status = 400;
						return;
					}
				}
				else
				{
					if ((!ResourceExists(FCurrentRequest.URL, ref isCollection)))
					{
						status = 404;
						return;
					}
					// Changing the ACL needs privilege bit 4 when DoGetUserPrivileges returns
					// true.
					if ((DoGetUserPrivileges(FCurrentRequest.URL, ref privileges) && (privileges & 4) != 4))
					{
						ReportNeedPrivileges(FCurrentRequest.URL, (short)4);
						return;
					}
					ifValue = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "If");
					FGlobalLockList.Enter(false);
					try
					{
						// UnlockURL checks FPutURL against the If header; when it returns false it
						// has already set status and FRespXML.
						if ((!UnlockURL(FPutURL, ifValue, ref unlockedLocks, ref FCurrentLock, ref status, ref FRespXML)))
						{
							return;
						}
						// A current lock that cannot be taken into use gives 423 Locked.
						if ((FCurrentLock != null && !FCurrentLock.BeginUse()))
						{
							status = 423;
							return;
						}
					}
					finally
					{
						FGlobalLockList.Done();
						// The list of unlocked locks is freed after leaving the global list,
						// whichever way the block ends.
						freed = unlockedLocks;
						SBUtils.__Global.FreeAndNil(ref freed);
						unlockedLocks = (ArrayList)freed;
					}
					doc = new TElXMLDOMDocument();
					try
					{
						try
						{
							FData.Position = 0;
							doc.LoadFromStream(FData);
							root = doc.DocumentElement;
						}
						catch (Exception ex)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
							{
								throw;
							}
							status = 400;
							return;
						}
						// Unlike LOCK, the root here must be acl in the DAV: namespace.
						if ((root == null || !SBStrUtils.__Global.StringEquals(root.LocalName, "acl") || !SBStrUtils.__Global.StringEquals(root.NamespaceURI, "DAV:")))
						{
							status = 400;
							return;
						}
						aces = new ArrayList();
						try
						{
							nsMap = new TElXMLNamespaceMap();
							try
							{
								nsMap.AddNamespace("D", "DAV:");
								// The prefix D is bound to DAV: so that only ace children in that
								// namespace are selected.
								nodes = root.SelectNodes("D:ace", nsMap);
								int nodeCount = nodes.Count;
								for (int idx = 0; idx < nodeCount; idx++)
								{
									ace = new TElWebDAVACE();
									try
									{
										// The first ACE that fails to load gives 400; ACEs already
										// added are freed by the finally below.
										ace.LoadFromXML(nodes[idx] as TElXMLDOMElement);
										aces.Add(ace);
									}
									catch (Exception ex)
									{
										if (((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
										{
											SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessACLReq", ex);
										}
										status = 400;
										return;
									}
								}
							}
							finally
							{
								freed = nodes;
								SBUtils.__Global.FreeAndNil(ref freed);
								nodes = (TElXMLNodeSet)freed;
								freed = nsMap;
								SBUtils.__Global.FreeAndNil(ref freed);
								nsMap = (TElXMLNamespaceMap)freed;
							}
							restrictions = new TElWebDAVACLRestrictions();
							try
							{
								// Restrictions are checked only when the event is assigned, and
								// the first rule broken returns 403 with its error element.
								if ((ACLOptions.FOnGetACLRestrictions != null))
								{
									ACLOptions.FOnGetACLRestrictions(this, FCurrentRequest.URL, FPrincipal, restrictions);
									if ((restrictions.GrantOnly))
									{
										int aceCount = aces.Count;
										for (int idx = 0; idx < aceCount; idx++)
										{
											// Under GrantOnly, any ACE with a Deny value above
											// zero is refused.
											if (((aces[idx] as TElWebDAVACE).Deny > 0))
											{
												status = 403;
												FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\"><D:grant-only/></D:error>";
												return;
											}
										}
									}
									if ((restrictions.NoInvert))
									{
										int aceCount = aces.Count;
										for (int idx = 0; idx < aceCount; idx++)
										{
											if (((aces[idx] as TElWebDAVACE).Invert))
											{
												status = 403;
												FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\"><D:no-invert/></D:error>";
												return;
											}
										}
									}
									// Once an ACE with Grant above zero is seen, a later ACE with
									// only Deny set fails: [grant, deny] gives 403 and [deny,
									// grant] passes.
									if ((restrictions.DenyBeforeGrant))
									{
										found = false;
										int aceCount = aces.Count;
										for (int idx = 0; idx < aceCount; idx++)
										{
											if (((aces[idx] as TElWebDAVACE).Grant > 0))
											{
												found = true;
											}
											else if ((found && (aces[idx] as TElWebDAVACE).Deny > 0))
											{
												status = 403;
												FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\"><D:deny-before-grant/></D:error>";
												return;
											}
										}
									}
									// At least one ACE must match the required principal type; for
									// the href type its Value must also equal the first entry of
									// restrictions.Hrefs.
									if ((restrictions.RequiredPrincipal != TSBPrincipalType.wptNone))
									{
										found = false;
										int aceCount = aces.Count;
										for (int idx = 0; idx < aceCount; idx++)
										{
											if (((restrictions.RequiredPrincipal == TSBPrincipalType.wptAll && (aces[idx] as TElWebDAVACE).PrincipalType == TSBPrincipalType.wptAll) || (restrictions.RequiredPrincipal == TSBPrincipalType.wptAuthenticated && (aces[idx] as TElWebDAVACE).PrincipalType == TSBPrincipalType.wptAuthenticated) || (restrictions.RequiredPrincipal == TSBPrincipalType.wptUbribemexated && (aces[idx] as TElWebDAVACE).PrincipalType == TSBPrincipalType.wptUbribemexated) || (restrictions.RequiredPrincipal == TSBPrincipalType.wptSelf && (aces[idx] as TElWebDAVACE).PrincipalType == TSBPrincipalType.wptSelf) || (restrictions.RequiredPrincipal == TSBPrincipalType.wptPropertyOwner && (aces[idx] as TElWebDAVACE).PrincipalType == TSBPrincipalType.wptPropertyOwner) || (restrictions.RequiredPrincipal == TSBPrincipalType.wptPropertyGroup && (aces[idx] as TElWebDAVACE).PrincipalType == TSBPrincipalType.wptPropertyGroup)))
											{
												found = true;
												break;
											}
											else if (((restrictions.RequiredPrincipal == TSBPrincipalType.wptHref && (aces[idx] as TElWebDAVACE).PrincipalType == TSBPrincipalType.wptHref) && SBStrUtils.__Global.StringEquals((aces[idx] as TElWebDAVACE).Value, restrictions.Hrefs[0])))
											{
												found = true;
												break;
											}
										}
										if ((!found))
										{
											status = 403;
											FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\"><D:missing-required-principal/></D:error>";
											return;
										}
									}
								}
							}
							finally
							{
								freed = restrictions;
								SBUtils.__Global.FreeAndNil(ref freed);
								restrictions = (TElWebDAVACLRestrictions)freed;
							}
							if ((ACLOptions.FOnSetACL != null))
							{
								// setStatus starts at 200; any other value the handler sets
								// becomes the response status, with an error element named by
								// GetACLErrorName when aclError is set.
								setStatus = 200;
								aclError = TSBWebDAVACLError.waeNone;
								ACLOptions.FOnSetACL(this, FCurrentRequest.URL, FPrincipal, aces, ref aclError, ref setStatus);
								if ((setStatus != 200))
								{
									status = setStatus;
									if ((aclError != TSBWebDAVACLError.waeNone))
									{
										FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\"><D:" + GetACLErrorName(aclError) + "/></D:error>";
									}
									return;
								}
							}
							// Reached when there is no FOnSetACL handler or when it keeps 200.
							status = 200;
						}
						finally
						{
							// Each ACE object is freed one by one before the list itself is freed.
							int aceCount = aces.Count;
							for (int idx = 0; idx < aceCount; idx++)
							{
								(aces[idx] as TElWebDAVACE).Free();
							}
							freed = aces;
							SBUtils.__Global.FreeAndNil(ref freed);
							aces = (ArrayList)freed;
						}
					}
					finally
					{
						freed = doc;
						SBUtils.__Global.FreeAndNil(ref freed);
						doc = (TElXMLDOMDocument)freed;
					}
				}
			}
			finally
			{
				if ((FOnAfterCustomRequest != null))
				{
					// As with the other handlers, the After event may replace status before it is
					// sent.
					FOnAfterCustomRequest(this, "ACL", FCurrentRequest.URL, ref status);
				}
				DoStatusCode(status);
			}
		}
	}
	
}
