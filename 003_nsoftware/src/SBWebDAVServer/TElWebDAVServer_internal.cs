/*
 * Serves WebDAV requests by keeping the server's shared state (file-system adapter, HTTPS server,
 * global lock list, namespace map, per-request data and many event handlers) alongside the
 * internal helpers that request handling builds on. UnlockURL parses a submitted lock token into
 * an If header and checks it with EvaluateIfHeader. It then collects the locks on the URL from
 * FGlobalLockList and picks the one the token names through UnlockTokenProvided. The other helpers
 * classify a URL as file, directory, principal, address book or calendar, delete resources, find
 * locks and prefix element names. Each helper writes debug traces only when a dumper exists and
 * its level is not ddlNone.
 */
using System;
using System.IO;
namespace SBWebDAVServer
{
	#pragma warning disable 1591, 1570
	public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase
	{
		protected internal bool FSendHeaders;
		/// <summary>
		/// Backs every existence check and the plain delete path below; ResourceExists,
		/// ResourceType and ResourceDelete call it without a null check.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FFSAdapter;
		protected internal SBHTTPSServer.TElHTTPSServer FHTTPSServer;
		/// <summary>
		/// Lock store shared by all requests; URLLocked brackets each search with Enter and Done,
		/// and UnlockURL reads it through FindAll.
		/// </summary>
		protected internal TElWebDAVCustomLockList FGlobalLockList;
		/// <summary>
		/// Maps namespace URIs to the prefixes that AppendPrefix puts in front of element names.
		/// </summary>
		protected internal SBWebDAVCommon.TElWebDAVNamespacePrefixMap FNSMap;
		protected internal SBStringList.TElStringList FMIMETypesMap;
		protected internal string FResponseContentType;
		protected internal bool FMSCompatible;
		protected internal string FServerName;
		protected internal SBHTTPSServer.TElHTTPServerRequestParams FCurrentRequest;
		protected internal SBHTTPSServer.TElHTTPServerResponseParams FCurrentResponse;
		protected internal SBWebDAVCommon.TElWebDAVLock FCurrentLock;
		protected internal object FCurrentFile;
		protected internal SBHashFunction.TElHashFunction FCurrentHash;
		protected internal long FUploaded;
		protected internal long FUploadLimit;
		protected internal bool FSkipData;
		protected internal bool FPutStarted;
		protected internal string FPutURL;
		protected internal int FPutAction;
		protected internal bool FPutVCard;
		protected internal bool FPutCal;
		protected internal MemoryStream FData;
		protected internal MemoryStream FResponse;
		protected internal string FRespXML;
		protected internal string FResponseFile;
		protected internal Stream FResponseStream;
		protected internal bool FCloseResponseStream;
		protected internal int FSendBufferSize;
		protected internal long FDefaultLockTimeout;
		protected internal bool FAllowInfinity;
		protected internal SBLists.ArrayList FPropList;
		protected internal bool FPublishExclusiveLocks;
		protected internal bool FPublishSharedLocks;
		protected internal bool FDeleteWithProperties;
		protected internal object FTag;
		protected internal TSBWebDAVBeforeRequestEvent FOnBeforeRequest;
		protected internal TSBWebDAVRequestEvent FOnRequest;
		protected internal TSBWebDAVResponseEvent FOnResponse;
		protected internal TSBWebDAVStatusCodeEvent FOnStatusCode;
		protected internal SBHTTPSServer.TSBGetUserDigestAuthInfoEvent FOnGetUserDigestAuthInfo;
		protected internal SBHTTPSServer.TSBVerifyUserAuthInfoEvent FOnVerifyUserAuthInfo;
		protected internal TSBWebDAVQueryQuotaEvent FOnQueryQuota;
		protected internal TSBWebDAVBeforeCustomRequestEvent FOnBeforeCustomRequest;
		protected internal TSBWebDAVCustomRequestEvent FOnCustomRequest;
		protected internal TSBWebDAVAfterCustomRequestEvent FOnAfterCustomRequest;
		protected internal TSBWebDAVBeforeLockResourceEvent FOnBeforeLockResource;
		protected internal TSBWebDAVLockResourceEvent FOnLockResource;
		protected internal TSBWebDAVAfterLockResourceEvent FOnAfterLockResource;
		protected internal TSBWebDAVBeforeRefreshLockEvent FOnBeforeRefreshLock;
		protected internal TSBWebDAVRefreshLockEvent FOnRefreshLock;
		protected internal TSBWebDAVAfterRefreshLockEvent FOnAfterRefreshLock;
		protected internal TSBWebDAVBeforeUnlockResourceEvent FOnBeforeUnlockResource;
		protected internal TSBWebDAVUnlockResourceEvent FOnUnlockResource;
		protected internal TSBWebDAVAfterUnlockResourceEvent FOnAfterUnlockResource;
		protected internal TSBWebDAVBeforeCreateCollectionEvent FOnBeforeCreateCollection;
		protected internal TSBWebDAVCreateCollectionEvent FOnCreateCollection;
		protected internal TSBWebDAVAfterCreateCollectionEvent FOnAfterCreateCollection;
		protected internal TSBWebDAVBeforeCreateCalendarEvent FOnBeforeCreateCalendar;
		protected internal TSBWebDAVCreateCalendarEvent FOnCreateCalendar;
		protected internal TSBWebDAVAfterCreateCalendarEvent FOnAfterCreateCalendar;
		protected internal TSBWebDAVBeforeRenameResourceEvent FOnBeforeRenameResource;
		protected internal TSBWebDAVRenameResourceEvent FOnRenameResource;
		protected internal TSBWebDAVAfterRenameResourceEvent FOnAfterRenameResource;
		protected internal TSBWebDAVBeforeCopyResourceEvent FOnBeforeCopyResource;
		protected internal TSBWebDAVCopyResourceEvent FOnCopyResource;
		protected internal TSBWebDAVAfterCopyResourceEvent FOnAfterCopyResource;
		protected internal TSBWebDAVBeforeRemoveResourceEvent FOnBeforeRemoveResource;
		protected internal TSBWebDAVRemoveResourceEvent FOnRemoveResource;
		protected internal TSBWebDAVAfterRemoveResourceEvent FOnAfterRemoveResource;
		protected internal TSBWebDAVBeforeDownloadResourceEvent FOnBeforeDownloadResource;
		protected internal TSBWebDAVDownloadResourceEvent FOnDownloadResource;
		protected internal TSBWebDAVReadResourceEvent FOnReadResource;
		protected internal TSBWebDAVDownloadResourceCompletedEvent FOnDownloadResourceCompleted;
		protected internal TSBWebDAVAfterDownloadResourceEvent FOnAfterDownloadResource;
		protected internal TSBWebDAVBeforeUploadResourceEvent FOnBeforeUploadResource;
		protected internal TSBWebDAVUploadResourceEvent FOnUploadResource;
		protected internal TSBWebDAVWriteResourceEvent FOnWriteResource;
		protected internal TSBWebDAVUploadResourceCompletedEvent FOnUploadResourceCompleted;
		protected internal TSBWebDAVAfterUploadResourceEvent FOnAfterUploadResource;
		protected internal TSBWebDAVListSubresourcesEvent FOnListSubresources;
		protected internal TSBWebDAVListPropertiesEvent FOnListProperties;
		protected internal TSBWebDAVBeforeWritePropertiesEvent FOnBeforeWriteProperties;
		protected internal TSBWebDAVWritePropertyEvent FOnWriteProperty;
		protected internal TSBWebDAVAfterWritePropertiesEvent FOnAfterWriteProperties;
		protected internal TSBWebDAVBeforeReadPropertiesEvent FOnBeforeReadProperties;
		protected internal TSBWebDAVReadPropertyEvent FOnReadProperty;
		protected internal TSBWebDAVAfterReadPropertiesEvent FOnAfterReadProperties;
		protected internal TSBWebDAVRemovePropertyEvent FOnRemoveProperty;
		protected internal SBSSLServer.TSBServerSrpDbNeededEvent FSRPDbNeeded;
		protected internal SBUtils.TSBSendEvent FOnSend;
		protected internal SBUtils.TSBReceiveEvent FOnReceive;
		protected internal SBUtils.TSBOpenConnectionEvent FOnOpenConnection;
		protected internal SBSSLCommon.TSBCiphersNegotiatedEvent FOnCiphersNegotiated;
		protected internal SBUtils.TSBErrorEvent FOnSSLError;
		protected internal SBX509.TSBCertificateValidateEvent FOnCertificateValidate;
		protected internal SBSSLCommon.TSBExtensionsReceivedEvent FOnExtensionsReceived;
		protected internal SBSSLCommon.TSBExtensionsPreparedEvent FOnExtensionsPrepared;
		protected internal SBSSLServer.TSBServerKeyNeededEvent FOnKeyNeeded;
		protected internal SBSSLCommon.TSBRenegotiationStartEvent FOnRenegotiationStart;
		protected internal SBSSLServer.TSBCertificateURLsEvent FOnCertificateURLs;
		protected internal SBUtils.TSBCloseConnectionEvent FOnCloseConnection;
		protected internal string FUsername;
		protected internal TElWebDAVPrincipal FPrincipal;
		protected internal TElWebDAVACLOptions FACLOptions;
		protected internal TElCardDAVOptions FCardDAVOptions;
		protected internal TElCalDAVOptions FCalDAVOptions;
		protected internal bool FUseWellKnownURIs;
		protected internal bool FRedirectToCalendar;
		protected internal bool FRedirectToAddressBook;
		protected internal SBLists.ArrayList FExpandedList;
		/// <summary>
		/// Treats the If header's entries as alternatives: it returns true on the first entry for
		/// which CheckIfConditions holds, so with three entries where the second matches, the third
		/// is never checked. A header with no entries yields false.
		/// </summary>
		protected internal bool EvaluateIfHeader(TElWebDAVIfHeader Header)
		{
			RequestContext a;
			// The context carries the server and header into CheckIfConditions; it is passed by
			// ref, so state that one check sets on it stays visible to later entries.
			a = new RequestContext();
			a.Server = this;
			a.Header = Header;
			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && a.Header != null)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateIfHeader", "Header URL: "+a.Header.URL);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateIfHeader", "Header Count: "+SBStrUtils.__Global.IntToStr(a.Header.Count));
			}
			bool result = false;
			
			int lastIndex = a.Header.Count - 1;
			for (var i = 0; i <= lastIndex; i++)
			{
				result = CheckIfConditions(ref a, a.Header[i]);
				if (result)
				{
					// The early return skips the result trace below, so only false results are
					// logged.
					return result;
				}
			}

			if (((SBDumper.__Global.Dumper() != null)) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateIfHeader", "Result: "+SBUtils.__Global.SBBoolToStr(result));
			}
			return result;
		}

		/// <summary>
		/// Returns the first lock in LockList named by a lock-token state of an If-header entry
		/// whose URI matches URL by path, or null when none does. For example, with entries for /a
		/// and /b and URL /b, only /b's states are looked at, and only those of type stLockToken,
		/// whose Value is searched for in LockList.
		/// </summary>
		protected internal SBWebDAVCommon.TElWebDAVLock UnlockTokenProvided(string URL, TElWebDAVIfHeader IfHeader, SBLists.ArrayList LockList)
		{
			if (((SBDumper.__Global.Dumper() != null)) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockTokenProvided", "URL: "+URL);
				if (IfHeader != null)
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockTokenProvided", "IfHeader URL: "+IfHeader.URL);
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockTokenProvided", "IfHeader Count: "+SBStrUtils.__Global.IntToStr(IfHeader.Count));
				}
				if (LockList != null)
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockTokenProvided", "LockList Count: "+SBStrUtils.__Global.IntToStr(LockList.Count));
				}

			}
			SBWebDAVCommon.TElWebDAVLock l;
			l = null;
			
			int lastResource = IfHeader.Count - 1;
			for (var i = 0; i <= lastResource; i++)
			{
				// Comparison goes through URLComparePaths rather than plain string equality, so
				// entries match whenever that routine treats the two paths as the same.
				if (SBWebDAVCommon.__Global.URLComparePaths(IfHeader[i].URI, URL))
				{
					
					int lastState = IfHeader[i].Count - 1;
					for (var j = 0; j <= lastState; j++)
					{
						if (IfHeader[i][j].AType == TSBWebDAVIfStateType.stLockToken)
						{
							// Non-token states such as entity tags are passed over; only
							// lock-token values are looked up in the list.
							l = __Global.FindLockInList(LockList, IfHeader[i][j].Value);
							if (l != null)
							{
								return l;
							}
						}
						
					}
				}
				
			}

			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && l != null)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockTokenProvided", "Result URL: "+l.URL);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockTokenProvided", "Result Token: "+l.Token);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockTokenProvided", "Result Scope: "+SBStrUtils.__Global.IntToStr((int)(l.Scope)));
			}
			return l;
		}

		/// <summary>
		/// Returns the first lock the global list finds for URL, or null when there is none or no
		/// global list exists.
		/// </summary>
		protected internal SBWebDAVCommon.TElWebDAVLock URLLocked(string URL)
		{
			object tmp = null;

			if (((SBDumper.__Global.Dumper() != null)) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "URLLocked", "URL: "+URL);
			}
			SBWebDAVCommon.TElWebDAVLock result;
			if (FGlobalLockList != null)
			{
				// The list is held between Enter and Done; the finally block closes the search
				// handle and releases the list even if FindFirst throws.
				FGlobalLockList.Enter(true);
				try
				{
					// tmp receives the search handle from FindFirst and must reach FindClose.
					tmp = null;
					result = FGlobalLockList.FindFirst(ref tmp, URL);
					
				}
				finally
				{
					FGlobalLockList.FindClose(tmp);
					FGlobalLockList.Done();

					
				}

			}
			else
			{
				result = null;
			}
			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "URLLocked", "Result URL: "+result.URL);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "URLLocked", "Result Token: "+result.Token);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "URLLocked", "Result Scope: "+SBStrUtils.__Global.IntToStr((int)(result.Scope)));
			}
			return result;
		}

		/// <summary>
		/// Decides existence in three steps: a file or directory in the adapter; failing that, and
		/// only with ACL on, a principal collection; failing that, a principal. IsPrincipal is set
		/// only when the last step succeeds, so a URL that is a principal collection returns true
		/// with IsPrincipal false.
		/// </summary>
		protected internal bool ResourceExists(string URL, ref bool IsPrincipal)
		{
			if (((SBDumper.__Global.Dumper() != null)) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceExists", "URL: "+URL);
			}
			IsPrincipal = false;
			// Filesystem hits short-circuit to true; the backend is asked about collections only
			// when neither a file nor a directory exists there and UseACL is set.
			bool result = !((FFSAdapter.FileExists(URL) || FFSAdapter.DirectoryExists(URL))) ? ACLOptions.UseACL && ACLOptions.PrincipalBackend.CollectionExists(URL) : true;
			if ((!result) && ACLOptions.UseACL)
			{
				result = ACLOptions.PrincipalBackend.PrincipalExists(URL);
				if (result)
				{
					IsPrincipal = true;
				}

			}
			if ((((SBDumper.__Global.Dumper() != null)) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceExists", "IsPrincipal: "+SBUtils.__Global.SBBoolToStr(IsPrincipal));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceExists", "Result: "+SBUtils.__Global.SBBoolToStr(result));
			}
			return result;
		}

		/// <summary>
		/// Classifies URL by the adapter alone, with files taking precedence over directories;
		/// anything else, including principals, is sftUnknown.
		/// </summary>
		protected internal SBCustomFSAdapter.TSBFileType ResourceType(string URL)
		{
			if (((SBDumper.__Global.Dumper() != null)) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceType", "URL: "+URL);
			}
			SBCustomFSAdapter.TSBFileType result;
			if (FFSAdapter.FileExists(URL))
			{
				result = SBCustomFSAdapter.TSBFileType.sftFile;
			}
			else
			{
				if (FFSAdapter.DirectoryExists(URL))
				{
					result = SBCustomFSAdapter.TSBFileType.sftDirectory;
				}
				else
				{
					result = SBCustomFSAdapter.TSBFileType.sftUnknown;
				}

			}
			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceType", "Result: "+SBStrUtils.__Global.IntToStr((int)(result)));
			}
			return result;
		}

		/// <summary>
		/// Convenience overload that discards the address-book and calendar flags.
		/// </summary>
		protected internal SBCustomFSAdapter.TSBFileType ResourceType(string URL, ref bool IsPrincipal)
		{
			
			bool _IsAddressBook = false;
			var result = ResourceType(URL, ref IsPrincipal, ref _IsAddressBook);
			return result;
		}

		/// <summary>
		/// Convenience overload that discards the calendar flag.
		/// </summary>
		protected internal SBCustomFSAdapter.TSBFileType ResourceType(string URL, ref bool IsPrincipal, ref bool IsAddressBook)
		{
			
			bool _IsCalendar = false;
			var result = ResourceType(URL, ref IsPrincipal, ref IsAddressBook, ref _IsCalendar);
			return result;
		}

		/// <summary>
		/// Returns the filesystem type and resets all three flags before setting them. A principal
		/// is looked for only when the type is sftUnknown and ACL is on. Address-book and calendar
		/// flags are set only for directories, so a file is never reported as either.
		/// </summary>
		protected internal SBCustomFSAdapter.TSBFileType ResourceType(string URL, ref bool IsPrincipal, ref bool IsAddressBook, ref bool IsCalendar)
		{
			if (((SBDumper.__Global.Dumper() != null)) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceType", "URL: "+URL);
			}
			SBCustomFSAdapter.TSBFileType result = ResourceType(URL);
			IsPrincipal = false;
			IsAddressBook = false;
			IsCalendar = false;
			if ((result == SBCustomFSAdapter.TSBFileType.sftUnknown) && ACLOptions.UseACL)
			{
				IsPrincipal = ACLOptions.PrincipalBackend.PrincipalExists(URL);
			}

			if (result == SBCustomFSAdapter.TSBFileType.sftDirectory && (CardDAVOptions.UseCardDAV || CalDAVOptions.UseCalDAV))
			{
				if (CardDAVOptions.UseCardDAV)
				{
					// An exact match in AddressBookURLs wins; the CheckIfAddressBook handler is
					// asked only when the URL is not listed, and it may set the flag through its
					// ref argument.
					IsAddressBook = CardDAVOptions.AddressBookURLs.IndexOf(URL) >= 0;
					if ((!IsAddressBook) && CardDAVOptions.FOnCheckIfAddressBook != null)
					{
						CardDAVOptions.FOnCheckIfAddressBook.Invoke(this, URL, ref IsAddressBook);
					}

				}

				// Address books take priority: a directory found to be an address book is never
				// checked for being a calendar. Calendars are recognised only through the
				// CheckIfCalendar handler, as no URL list is consulted.
				if ((!IsAddressBook) && CalDAVOptions.UseCalDAV)
				{
					if (CalDAVOptions.FOnCheckIfCalendar != null)
					{
						CalDAVOptions.FOnCheckIfCalendar.Invoke(this, URL, ref IsCalendar);
					}

				}

			}
			if ((((SBDumper.__Global.Dumper() != null)) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceType", "IsPrincipal: "+SBUtils.__Global.SBBoolToStr(IsPrincipal));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceType", "IsAddressBook: "+SBUtils.__Global.SBBoolToStr(IsAddressBook));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceType", "IsCalendar: "+SBUtils.__Global.SBBoolToStr(IsCalendar));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceType", "Result: "+SBStrUtils.__Global.IntToStr((int)(result)));
			}
			return result;
		}

		/// <summary>
		/// Returns an error code where 0 is what the handler path starts from. With Action 2 the
		/// delete is left entirely to the RemoveResource handler, whose error value is returned as
		/// given; other actions delete through the file-system adapter and then, if enabled, strip
		/// the resource's properties.
		/// </summary>
		protected internal int ResourceDelete(string URL, int Action)
		{
			if (((SBDumper.__Global.Dumper() != null)) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceDelete", "URL: "+URL);
			}
			int result;
			TElWebDAVProperty o;
			int error;
			if (Action == 2)
			{
				if (FOnRemoveResource != null)
				{
					// The handler starts from 0 and reports failure by changing error through its
					// ref argument.
					error = 0;
					FOnRemoveResource.Invoke(this, URL, ref error);
					result = error;
				}
				else
				{
					// Without a RemoveResource handler this fixed error code is returned and
					// nothing is deleted.
					result = 103474;
				}

			}
			else
			{
				// A file is checked first, so a URL that is both a file and a directory is removed
				// as a file.
				if (FFSAdapter.FileExists(URL))
				{
					result = FFSAdapter.FileDelete(URL);
				}
				else
				{
					if (FFSAdapter.DirectoryExists(URL))
					{
						result = FFSAdapter.DirectoryRemove(URL);
					}
					else
					{
						// Neither a file nor a directory exists, so this fixed error code is
						// returned.
						result = 104448;
					}

				}

				// Properties are removed for every registered property even when the delete above
				// returned an error; the Action 2 path never reaches this removal.
				if (DeleteWithProperties)
				{
					
					int lastProperty = PropertiesCount - 1;
					for (var i = 0; i <= lastProperty; i++)
					{
						o = GetPropertyByIndex(i);
						o.Remove(URL, Action);
					}
				}

			}

			if (((SBDumper.__Global.Dumper() != null)) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceDelete", "Result: "+SBStrUtils.__Global.IntToStr(result));
			}
			return result;
		}

		/// <summary>
		/// Returns true when the URL may be treated as unlocked, and fills its ref results
		/// otherwise. A token that will not parse sets 400, and an If header that evaluates false
		/// sets 412. When locks remain, StatusCode becomes 207 and XMLStr holds a multistatus body
		/// with one 423 response per lock. StatusCode stays 0 whenever the result is true.
		/// </summary>
		protected internal bool UnlockURL(string URL, string Token, ref SBLists.ArrayList LockList, ref SBWebDAVCommon.TElWebDAVLock Lock, ref int StatusCode, ref string XMLStr)
		{
			if (((SBDumper.__Global.Dumper() != null)) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockURL", "URL: "+URL);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockURL", "Token: "+Token);
			}
			TElWebDAVIfHeader ifHdr;
			int i;
			bool Unlocked = false;
			// Lock, StatusCode and XMLStr are reset up front; LockList is not, so on the 400 and
			// 412 returns it keeps whatever the caller passed in.
			Lock = null;
			StatusCode = 0;
			XMLStr = "";
			ifHdr = new TElWebDAVIfHeader(URL);
			try
			{
				// An empty token skips parsing and evaluation entirely; the request is then judged
				// only by which locks exist on the URL.
				if (!(__Global.EmptyLockToken(Token)))
				{
					if (!ifHdr.Process(Token))
					{
						StatusCode = 400;
						return Unlocked;
					}

					if (!EvaluateIfHeader(ifHdr))
					{
						StatusCode = 412;
						return Unlocked;
					}

				}

				// FindAll replaces the caller's LockList, and the caller gets it back through the
				// ref parameter.
				LockList = FGlobalLockList.FindAll(URL);
				if (LockList.Count == 0)
				{
					// No lock covers the URL, so there is nothing to release and the result is
					// true, even for a token that names no lock.
					Unlocked = true;
					return Unlocked;
				}

				if (!(__Global.EmptyLockToken(Token)))
				{
					// A matching token alone is not enough: any listed lock that is InUse and not
					// yet Unlocked turns the result back to false. For example, with two locks
					// where the token names the first and the second is InUse but not Unlocked,
					// the result is false and both URLs appear in the 207 body.
					Lock = UnlockTokenProvided(URL, ifHdr, LockList);
					Unlocked = Lock != null;
					if (Unlocked)
					{
						
						int lastLock = LockList.Count - 1;
						for (i = 0; i <= lastLock; i++)
						{
							if (((SBWebDAVCommon.TElWebDAVLock)(LockList[i])).InUse && (!(((SBWebDAVCommon.TElWebDAVLock)(LockList[i])).Unlocked)))
							{
								Unlocked = false;
								break;
							}

						}
					}

				}

				// Reached with no token at all, or with a token that matches nothing or is blocked
				// by an in-use lock; every lock on the URL is reported, not only the blocking
				// ones.
				if (!(Unlocked))
				{
					
					int lastLock = LockList.Count - 1;
					for (i = 0; i <= lastLock; i++)
					{
						XMLStr = XMLStr+"<d:response><d:href>"+((SBWebDAVCommon.TElWebDAVLock)(LockList[i])).URL+"</d:href><d:status>HTTP/1.1 423 Locked</d:status><d:error><d:lock-token-submitted/></d:error></d:response>";
					}
					// The per-lock responses are built first and then wrapped in a multistatus
					// root that declares the DAV: namespace under the d prefix they use.
					XMLStr = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><d:multistatus xmlns:d=\"DAV:\">"+XMLStr+"</d:multistatus>";
					StatusCode = 207;
				}

			}
			finally
			{
				// The If header is freed in finally, so the early 400, 412 and true returns
				// release it too.
				object tmp = ifHdr;
				SBUtils.__Global.FreeAndNil(ref tmp);
				ifHdr = (TElWebDAVIfHeader)(tmp);
				if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					if (LockList != null)
					{
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockURL", "LockList: "+SBStrUtils.__Global.IntToStr(LockList.Count));
						
						int lastLock = LockList.Count - 1;
						for (i = 0; i <= lastLock; i++)
						{
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockURL", "Item URL: "+((SBWebDAVCommon.TElWebDAVLock)(LockList[i])).URL);
						}
					}

					if (Lock != null)
					{
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockURL", "Lock URL: "+Lock.URL);
					}

					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockURL", "StatusCode: "+SBStrUtils.__Global.IntToStr(StatusCode));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockURL", "XMLStr: "+XMLStr);
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockURL", "Result: "+SBUtils.__Global.SBBoolToStr(Unlocked));
				}

			}
			return Unlocked;
		}

		/// <summary>
		/// Qualifies Name with the prefix that FNSMap holds for NS. With prefix d it returns
		/// d:getetag for getetag; when the map gives null or an empty prefix, Name is returned
		/// bare.
		/// </summary>
		protected internal string AppendPrefix(string NS, string Name)
		{
			if (((SBDumper.__Global.Dumper() != null)) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "AppendPrefix", "NS: "+NS);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "AppendPrefix", "Name: "+Name);
			}
			string tmpStr = FNSMap.GetPrefix(NS);
			string result;
			if (((tmpStr) != null ? (tmpStr).Length : 0) > 0)
			{
				result = tmpStr+":"+Name;
			}
			else
			{
				result = Name;
			}

			SBUtils.__Global.ReleaseString(ref tmpStr);
			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "AppendPrefix", "Result: "+result);
			}
			return result;
		}

	}
	#pragma warning restore 1591

}
