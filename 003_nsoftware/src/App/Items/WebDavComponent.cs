/*
 * Wraps a TElWebDAVClient that sends its requests over a TElHTTPSWebDAVClient transport, and
 * exposes it as a registrable component with operations for connecting, transferring files,
 * working with directories, reading and changing properties, and handling locks. The constructor
 * and ResetComponent both run InitializeClients, which rebuilds the two clients and hooks their
 * error and progress callbacks. Connect then sets the base URL. Most operations start with
 * CheckConnected and ResetState, then call DoBeforeOperation, then call the client. Per-URL
 * failures come back in error lists that ReportOperationErrors turns into events, while exceptions
 * go to ErrorHandler2.HandleException. Locks kept in FCurrentLocks, which SetLocks fills, are sent
 * with uploads, deletes, MakeDir, Rename, Copy, Move and PROPPATCH requests.
 */
using System;
using System.IO;


namespace App.Items
{
	/// <summary>
	/// Component type whose state lives in the fields below; InitializeClients rebuilds the clients
	/// and sets those fields to their defaults.
	/// </summary>
	[Component("WebDAVClient", 2049, "")]
	public class WebDavComponent : ComponentBase
	{
		/// <summary>
		/// Error code passed to ApiHelper.RaiseError for bad arguments: an empty URL or filename,
		/// an unknown enum value, a malformed property line, or an unsupported custom method.
		/// </summary>
		private const int ErrorInvalidInput = 1048577;
		/// <summary>
		/// Error code for calls made in the wrong connection state: an operation before the
		/// transport is active, or Connect while it already is.
		/// </summary>
		private const int ErrorInvalidState = 1048579;

		/// <summary>
		/// Delegate chains kept by the add and remove accessors of the Progress,
		/// CertificateValidate and ListEntry events.
		/// </summary>
		protected internal TotalProgressHandler progressHandlers;
		protected internal CertificateValidateEventHandler certificateValidateHandlers;
		protected internal FileNameNotifyHandler listEntryHandlers;
		/// <summary>
		/// Set only in the constructor, and only when the owner implements WebDavEvents. Every On*
		/// and Handle* method checks it for null, so without it no event is fired.
		/// </summary>
		protected internal WebDavEvents eventSink;
		/// <summary>
		/// FClient issues the WebDAV requests through FHTTPSClient, which InitializeClients
		/// attaches as its HTTPSWebDAVClient. The Active flag of FHTTPSClient is what
		/// CheckConnected and IsConnected read.
		/// </summary>
		protected internal SBWebDAVClient.TElWebDAVClient FClient;
		protected internal SBHTTPSWebDAVClient.TElHTTPSWebDAVClient FHTTPSClient;
		/// <summary>
		/// ListDirectory builds one entry for each reported item and frees it right after that
		/// item's ListEntry event; LastEntry returns this field.
		/// </summary>
		protected internal ListEntryInfo currentEntry;
		/// <summary>
		/// Filled by HandleError: origin is 1 when the error came with a disconnect and 0
		/// otherwise, and severity is 2 for fatal errors and 1 otherwise. Both can also be read and
		/// written through the ErrorOrigin and ErrorSeverity settings.
		/// </summary>
		protected internal int errorOrigin;
		protected internal int errorSeverity;
		protected internal bool isBusy;
		protected internal string defaultOwner;
		protected internal string defaultHeader;
		protected internal string tempPath;
		/// <summary>
		/// Parameters for Lock. IntToLockScope maps the scope (0 or 1) and IntToDepth maps the
		/// depth (0, 1 or 2); the timeout is passed on unchanged.
		/// </summary>
		protected internal int lockScope;
		protected internal int lockDepth;
		protected internal int lockTimeout;
		/// <summary>
		/// Locks sent along with modifying requests. SetLocks replaces this list and
		/// PrepareForSerialization frees it.
		/// </summary>
		protected internal SBWebDAVClient.TElWebDAVLockList FCurrentLocks;
		/// <summary>
		/// Flags passed to MoveObject, CopyObject and Rename respectively.
		/// </summary>
		protected internal bool overwriteOnMove;
		protected internal bool overwriteOnCopy;
		protected internal bool moveToRename;


		/// <summary>
		/// Runs during creation of object of WebDavComponent.
		/// </summary>
		internal void InitializeClients()
		{
			object temp;
			// Any existing client is freed first, so ResetComponent can call this again on a live
			// component. The constructor nulls both fields beforehand, so on the first run these
			// branches are skipped.
			if (FHTTPSClient != null)
			{
				temp = FHTTPSClient;
				ApiHelper.FreeObject(ref temp);
				FHTTPSClient = (SBHTTPSWebDAVClient.TElHTTPSWebDAVClient)temp;
			}
			
			// The HTTPS client has to exist before FClient is created, because it is then assigned
			// as FClient's transport.
			FHTTPSClient = new SBHTTPSWebDAVClient.TElHTTPSWebDAVClient();
			if (FClient != null)
			{
				temp = FClient;
				ApiHelper.FreeObject(ref temp);
				FClient = (SBWebDAVClient.TElWebDAVClient)temp;
			}
			
			FClient = new SBWebDAVClient.TElWebDAVClient();
			FClient.HTTPSWebDAVClient = FHTTPSClient;
			// Applies the shared HTTP event wiring from the base class first, then adds this
			// component's own error and progress handlers.
			SetupHTTPClientEvents(FHTTPSClient);
			FHTTPSClient.OnError += new SBUtils.TSBErrorEvent(HandleError);
			FHTTPSClient.OnProgress += new SBTypes.TSBProgressEvent(HandleProgress);
			
			// Defaults: no locks, exclusive scope (0), depth zero (0), timeout 1000000, rename
			// done as a move, no overwrite on copy or move, and empty owner, header and temp path.
			isBusy = false;
			FCurrentLocks = null;
			lockScope = 0;
			lockDepth = 0;
			lockTimeout = 1000000;
			moveToRename = true;
			overwriteOnCopy = false;
			overwriteOnMove = false;
			defaultOwner = "";
			defaultHeader = "";
			tempPath = "";
		}
		
		
		/// <summary>
		/// Raises ErrorInvalidState unless the HTTPS transport reports Active. Most operations call
		/// it first, so they fail before any request is sent.
		/// </summary>
		protected internal void CheckConnected()
		{
			if (!FHTTPSClient.Active)
			{
				ApiHelper.RaiseError(ErrorInvalidState, "The client is not connected");
			}
			
		}
		
		
		/// <summary>
		/// Clears per-operation state (operationState, certsToUse and the signer certificates) so
		/// nothing from the previous operation carries over. Operations call it after their
		/// argument checks.
		/// </summary>
		protected internal void ResetState()
		{
			operationState = 0;
			certsToUse.Clear();
			ClearSignerCertificates();
		}
		
		
		/// <summary>
		/// This and the TLS overrides below forward the base-class callback to eventSink when one
		/// exists. Array parameters such as Signature, Accept, Reuse and Resumed are passed on as
		/// they are, so values a handler stores in them reach the caller.
		/// </summary>
		protected internal override void OnExternalSign(string Identity, string Algorithm, string PublicAlgorithm, string Hash, string[] Signature)
		{
			if (eventSink != null)
			{
				eventSink.FireExternalSign(Identity, Algorithm, PublicAlgorithm, Hash, Signature);
			}
			
		}
		
		
		protected internal override void OnTlsCertValidate(string ServerAddress, string ServerName, bool[] Accept)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSCertValidate(ServerAddress, ServerName, Accept);
			}
			
		}
		
		
		protected internal override void OnTlsCertNeeded(string SNI, string CAKeyID)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSCertNeeded(SNI, CAKeyID);
			}
			
		}
		
		
		protected internal override void OnTlsPsk(string Identity, string Key)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSPSK(Identity, Key);
			}
			
		}
		
		
		protected internal override void OnTlsHandshake(string SessionId, bool[] Reuse)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSHandshake(SessionId, Reuse);
			}
			
		}
		
		
		protected internal override void OnTlsEstablished(string SessionId, string Version, string Cipher, byte[] Secret, bool[] Resumed)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSEstablished(SessionId, Version, Cipher, Secret, Resumed);
			}
			
		}
		
		
		protected internal override void OnTlsShutdown(string SessionId)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSShutdown(SessionId);
			}
			
		}
		
		
		/// <summary>
		/// Reported as a generic notification rather than as its own event. Host and status are
		/// joined with a semicolon, so Host "h" and Status "s" give "h;s".
		/// </summary>
		protected internal override void OnCertificateStatus(string Host, string Status)
		{
			if (eventSink != null)
			{
				eventSink.FireNotification("TLSExtensions.CertificateStatus", Host + ";" + Status);
			}
			
		}
		
		
		/// <summary>
		/// Callback hooked onto FHTTPSClient.OnError. It records severity and origin before firing
		/// Error, so a handler that reads the ErrorOrigin or ErrorSeverity settings sees the values
		/// for this error. Only the code is passed; the event text is empty.
		/// </summary>
		protected internal void HandleError(object Sender, int ErrorCode, bool Fatal, bool Disconnect)
		{
			if (Fatal)
			{
				errorSeverity = 2;
			}
			else
			{
				errorSeverity = 1;
			}
			
			if (Disconnect)
			{
				errorOrigin = 1;
			}
			else
			{
				errorOrigin = 0;
			}
			
			if (eventSink != null)
			{
				eventSink.FireError(ErrorCode, "");
			}
			
		}
		
		
		/// <summary>
		/// Callback hooked onto FHTTPSClient.OnProgress. The ref Cancel flag is wrapped in an array
		/// for the event handler and copied back afterwards, so a handler's cancel request reaches
		/// the client. With no sink, Cancel is left as received.
		/// </summary>
		protected internal void HandleProgress(object Sender, long Total, long Current, ref bool Cancel)
		{
			if (eventSink != null)
			{
				var cancelFlag = ApiHelper.BoolToArray(Cancel);
				eventSink.FireProgress(Total, Current, cancelFlag);
				Cancel = ApiHelper.ArrayToBool(cancelFlag);
			}
			
		}
		
		
		/// <summary>
		/// Turns each entry of a per-URL error list into an OperationError event with its URL,
		/// status, error and description. A null list is ignored.
		/// </summary>
		protected internal void ReportOperationErrors(SBWebDAVClient.TElWebDAVErrorList Errors)
		{
			int i;
			
			if (Errors != null)
			{
				// Loop form used throughout the file: last becomes Count and i runs from 0 to
				// Count-1, while the guard skips an empty list. For example, with Count 3, last is
				// 2, is bumped to 3, and i takes 0, 1 and 2.
				var last = Errors.Count - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						if (eventSink != null)
						{
							eventSink.FireOperationError(Errors[i].URL, Errors[i].Status, Errors[i].Error, Errors[i].Description);
						}
						i++;
					}
					while(i != last);
				}
			}
			
		}
		
		
		/// <summary>
		/// Parses one lock XML string, in the format that Lock and LocksToString produce with
		/// ToXML, into a lock object. It uses a temporary DOM document that is freed on every path;
		/// parse errors reach the caller.
		/// </summary>
		protected internal SBWebDAVCommon.TElWebDAVLock StrToLock(string S)
		{
			SBXMLCore.TElXMLDOMDocument Doc = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				SBXMLCore.TElXMLDOMElement El = SBXMLUtils.__Global.ParseElementFromXMLString(S, Doc);
				return SBWebDAVCommon.TElWebDAVLock.LoadFromXML(El);
			}
			finally
			{
				object temp = Doc;
				ApiHelper.FreeObject(ref temp);
				Doc = (SBXMLCore.TElXMLDOMDocument)temp;
			}
			
		}
		
		
		/// <summary>
		/// Shared body of ListDir and ListDirRecursive. It returns the FullURL of each item that
		/// passes the filter, joined by CRLF, and fires ListEntry for each included item when there
		/// is an event sink. Exceptions go to ErrorHandler2.HandleException, and items is freed
		/// either way.
		/// </summary>
		protected internal string ListDirectory(string aFileName, bool Recursive, bool OutputUrls, bool OutputDirAsFile)
		{
			int i;
			SBWebDAVClient.TElWebDAVStorageObject item;
			SBWebDAVCommon.TSBWebDAVDepth Depth;
			string lastModified;
			object temp;
			
			string result = "";
			
			CheckConnected();
			ResetState();
			var items = new SBWebDAVClient.TElWebDAVObjectList();
			try
			{
				try
				{
					DoBeforeOperation(0, "WebDAVClient.BeforeListDirectory.WebDAVClient", FClient);
					// A recursive listing asks for infinite depth. Otherwise depth one is used:
					// the collection plus its direct children.
					if (Recursive)
					{
						Depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
					}
					else
					{
						Depth = SBWebDAVCommon.TSBWebDAVDepth.wddOne;
					}
					
					FClient.List(aFileName, items, Depth);
					var last = items.Count - 1;
					i = 0;
					if (i <= last)
					{
						last++;
						do
						{
							item = items[i];
							// Collections are kept only when OutputDirAsFile is true, and other
							// items only when OutputUrls is true. With both false, the result is
							// an empty string and no events are fired.
							bool skip = item.Collection ? !OutputDirAsFile : !OutputUrls;
							if (!skip)
							{
								// The separator goes before every item except the first, so there
								// is no trailing CRLF.
								if (result.Length > 0)
								{
									result = result + "\r\n";
								}
								result = result + item.FullURL;
								
								if (eventSink != null)
								{
									// The single LastModified value, converted by
									// DateTimeToUTCTime, fills all three time fields of the entry.
									lastModified = SBDateUtils.__Global.DateTimeToUTCTime(item.LastModified, false);
									currentEntry = new ListEntryInfo(item.DisplayName, lastModified, lastModified, lastModified, item.ContentType, item.Collection, item.ETag, item.FullURL, item.ParentURL, item.ContentLength, item.SupportsExclusiveLock, item.SupportsSharedLock, item.URL);
									try
									{
										// currentEntry is freed as soon as the event returns, so
										// LastEntry refers to this item only while the handler
										// runs.
										eventSink.FireListEntry(currentEntry.ToEventData());
									}
									finally
									{
										temp = currentEntry;
										ApiHelper.FreeObject(ref temp);
										currentEntry = (ListEntryInfo)temp;
									}
									
								}
							}
							i++;
						}
						while(i != last);
					}
				}
				catch (Exception E)
				{
					ErrorHandler2.HandleException(E, "Failed to enumerate directory");
				}
			}
			finally
			{
				temp = items;
				ApiHelper.FreeObject(ref temp);
				items = (SBWebDAVClient.TElWebDAVObjectList)temp;
			}
			
			
			return result;
		}
		
		
		/// <summary>
		/// Maps 0, 1 and 2 to depth zero, one and infinity; any other value raises
		/// ErrorInvalidInput. To the compiler RaiseError is an ordinary call, so result still has
		/// to be assigned on that path.
		/// </summary>
		protected internal SBWebDAVCommon.TSBWebDAVDepth IntToDepth(int Value)
		{
			SBWebDAVCommon.TSBWebDAVDepth result;
			
			switch (Value)
			{
				case 0:
					result = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
					break;
				case 1:
					result = SBWebDAVCommon.TSBWebDAVDepth.wddOne;
					break;
				case 2:
					result = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
					break;
				default:
					result = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
					ApiHelper.RaiseError(ErrorInvalidInput, "Invalid value");
					break;
			}
			
			return result;
		}
		
		
		/// <summary>
		/// Maps 0 to exclusive and 1 to shared; other values raise ErrorInvalidInput, with the same
		/// default assigned for definite assignment.
		/// </summary>
		protected internal SBWebDAVCommon.TSBWebDAVLockScope IntToLockScope(int Value)
		{
			SBWebDAVCommon.TSBWebDAVLockScope result;
			
			switch (Value)
			{
				case 0:
					result = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
					break;
				case 1:
					result = SBWebDAVCommon.TSBWebDAVLockScope.wlsShared;
					break;
				default:
					result = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
					ApiHelper.RaiseError(ErrorInvalidInput, "Invalid value");
					break;
			}
			
			return result;
		}
		
		
		/// <summary>
		/// Writes each property as one line of ns, name, value and status tags. Every line ends in
		/// CRLF, the last one included, and an empty list gives "".
		/// </summary>
		protected internal string PropertiesToStr(SBWebDAVCommon.TElWebDAVPropertyInfoList List)
		{
			int i;
			
			string result = "";
			
			var last = List.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					result = result + ApiHelper.Format("<ns>{0}</ns><name>{1}</name><value>{2}</value><status>{3}</status>", new object[] {List[i].NS, List[i].Name, List[i].Value, List[i].Status}) + "\r\n";
					i++;
				}
				while(i != last);
			}
			
			
			return result;
		}
		
		
		/// <summary>
		/// Returns a new list holding every parsed line. Because Remove is passed as null, lines
		/// marked for removal are included too. The caller owns the list and must free it.
		/// </summary>
		protected internal SBWebDAVCommon.TElWebDAVPropertyInfoList StrToProperties(string Props)
		{
			SBWebDAVCommon.TElWebDAVPropertyInfoList result = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			StrToPropertyLists(Props, result, null);
			return result;
		}
		
		
		/// <summary>
		/// Parses Props one property per line. A line is a tag sequence such as
		/// &lt;ns&gt;DAV:&lt;/ns&gt;&lt;name&gt;x&lt;/name&gt;&lt;value&gt;1&lt;/value&gt;, and a
		/// leading '-' marks it for removal. Any missing tag becomes an empty string.
		/// </summary>
		protected internal void StrToPropertyLists(string Props, SBWebDAVCommon.TElWebDAVPropertyInfoList Change, SBWebDAVCommon.TElWebDAVPropertyInfoList Remove)
		{
			int i;
			
			SBWebDAVCommon.TElWebDAVPropertyInfo Info;
			SBXMLCore.TElXMLDOMDocument Doc;
			string Line;
			string NS;
			string Name;
			string Value;
			bool isRemove;
			
			SBXMLCore.TElXMLDOMElement El;
			SBXMLCore.TElXMLDOMElement Child;
			
			var lines = new SBStringList.TElStringList();
			Doc = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				lines.Text = Props;
				var last = lines.Count - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						Line = lines[i];
						// True only when the first '-' sits at the start of the line, and that
						// character is then dropped. For example, "-<ns>a</ns><name>b</name>"
						// becomes a removal of b in namespace a.
						isRemove = ApiHelper.IndexOf(Line, new string('-', 1)) == ApiHelper.StringStartIndex();
						if (isRemove)
						{
							Line = ApiHelper.SubstringFrom(Line, ApiHelper.StringStartIndex() + 1);
						}
						
						// Wrapping the line in <prop> turns the tag sequence into a single
						// element, so its children can be looked up by local name.
						El = SBXMLUtils.__Global.ParseElementFromXMLString("<prop>" + Line + "</prop>", Doc);
						Child = SBXMLUtils.__Global.FindChildElementByLocalName(El, "ns");
						if (Child != null)
						{
							NS = Child.TextContent;
						}
						else
						{
							NS = ApiHelper.EmptyString();
						}
						
						Child = SBXMLUtils.__Global.FindChildElementByLocalName(El, "name");
						if (Child != null)
						{
							Name = Child.TextContent;
						}
						else
						{
							Name = ApiHelper.EmptyString();
						}
						
						Child = SBXMLUtils.__Global.FindChildElementByLocalName(El, "value");
						if (Child != null)
						{
							Value = Child.TextContent;
						}
						else
						{
							Value = ApiHelper.EmptyString();
						}
						
						// A property with a name must also carry a namespace. A line with neither
						// a name nor a namespace is still accepted and added.
						if (!SBStrUtils.__Global.StringIsEmpty(Name) && SBStrUtils.__Global.StringIsEmpty(NS))
						{
							ApiHelper.RaiseError(ErrorInvalidInput, "Wrong input data format");
						}
						
						Info = new SBWebDAVCommon.TElWebDAVPropertyInfo(NS, Name, Value);
						// When Remove is null, as when called from StrToProperties, removal lines
						// go into Change.
						if (isRemove && Remove != null)
						{
							Remove.Add(Info);
						}
						else
						{
							Change.Add(Info);
						}
						
						i++;
					}
					while(i != last);
				}
			}
			finally
			{
				object temp = Doc;
				ApiHelper.FreeObject(ref temp);
				Doc = (SBXMLCore.TElXMLDOMDocument)temp;
				temp = lines;
				ApiHelper.FreeObject(ref temp);
				lines = (SBStringList.TElStringList)temp;
			}
			
		}
		
		
		/// <summary>
		/// PROPFIND helper. With empty Props it reads every property of the resource. Otherwise
		/// Props names the wanted properties in StrToPropertyLists format, and ReadProperties fills
		/// that list. In both cases the list is rendered by PropertiesToStr and then freed.
		/// </summary>
		protected internal string FindProperties(string aFileName, string Props)
		{
			SBWebDAVCommon.TElWebDAVPropertyInfoList List = null;
			
			string result = "";
			
			try
			{
				if (SBStrUtils.__Global.StringIsEmpty(Props))
				{
					List = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
					FClient.ReadAllProperties(aFileName, List);
				}
				else
				{
					List = StrToProperties(Props);
					FClient.ReadProperties(aFileName, List);
				}
				
				result = PropertiesToStr(List);
			}
			finally
			{
				object temp = List;
				ApiHelper.FreeObject(ref temp);
				List = (SBWebDAVCommon.TElWebDAVPropertyInfoList)temp;
			}
			
			return result;
		}
		
		
		/// <summary>
		/// PROPPATCH helper. It splits Props into properties to set and properties to remove, and
		/// sends both with the held locks. The returned string is always empty.
		/// </summary>
		protected internal string ChangeProperties(string aFileName, string Props)
		{
			SBWebDAVCommon.TElWebDAVPropertyInfoList Change;
			SBWebDAVCommon.TElWebDAVPropertyInfoList Remove;
			
			string result = "";
			
			// Each list has its own try/finally, so Change is still freed if creating or filling
			// Remove fails.
			Change = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			try
			{
				Remove = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
				try
				{
					StrToPropertyLists(Props, Change, Remove);
					FClient.ChangeProperties(aFileName, Change, Remove, FCurrentLocks);
				}
				finally
				{
					object temp = Remove;
					ApiHelper.FreeObject(ref temp);
					Remove = (SBWebDAVCommon.TElWebDAVPropertyInfoList)temp;
				}
				
			}
			finally
			{
				object temp = Change;
				ApiHelper.FreeObject(ref temp);
				Change = (SBWebDAVCommon.TElWebDAVPropertyInfoList)temp;
			}
			
			
			return result;
		}
		
		
		/// <summary>
		/// When TunnelDiagnostics.ProxyType is 3, copies the tunnel response headers and body from
		/// the HTTPS client. In every case it then loads ConnectionInfoStore from the client's
		/// connection info.
		/// </summary>
		protected internal void LoadConnectionInfo()
		{
			if (TunnelDiagnostics.ProxyType == 3)
			{
				TunnelDiagnostics.ResponseHeaders = FHTTPSClient.WebTunnelResponseHeaders.Text;
				TunnelDiagnostics.ResponseBody = FHTTPSClient.WebTunnelResponseBody;
			}
			
			ConnectionInfoStore.Load(FHTTPSClient.ConnectionInfo);
		}
		
		
		/// <summary>
		/// This accessor and the ones below read or write FClient, its transport's request
		/// parameters, or plain fields directly, with no validation or connection check.
		/// </summary>
		public string GetUsername()
		{
			string result;
			result = FClient.HTTPSWebDAVClient.RequestParameters.Username;
			return result;
		}
		public void SetUsername(string value)
		{
			FClient.HTTPSWebDAVClient.RequestParameters.Username = value;
		}
		
		
		public string GetPassword()
		{
			string result;
			result = FClient.HTTPSWebDAVClient.RequestParameters.Password;
			return result;
		}
		public void SetPassword(string value)
		{
			FClient.HTTPSWebDAVClient.RequestParameters.Password = value;
		}
		
		
		public string GetOwner()
		{
			string result;
			result = FClient.Owner;
			return result;
		}
		public void SetOwner(string value)
		{
			FClient.Owner = value;
		}
		
		
		/// <summary>
		/// Only a getter is provided; BaseURL is set by Connect.
		/// </summary>
		public string GetBaseUrl()
		{
			string result;
			result = FClient.BaseURL;
			return result;
		}
		
		
		/// <summary>
		/// The lock values are only stored here; Lock checks scope and depth when it converts them.
		/// </summary>
		public int GetLockScope()
		{
			int result;
			result = lockScope;
			return result;
		}
		public void SetLockScope(int value)
		{
			lockScope = value;
		}
		
		
		public int GetLockDepth()
		{
			int result;
			result = lockDepth;
			return result;
		}
		public void SetLockDepth(int value)
		{
			lockDepth = value;
		}
		
		
		public int GetLockTimeout()
		{
			int result;
			result = lockTimeout;
			return result;
		}
		public void SetLockTimeout(int value)
		{
			lockTimeout = value;
		}
		
		
		/// <summary>
		/// Renders every held lock as XML with the same ToXML arguments that Lock uses, joined by
		/// CRLF with no trailing separator. With no locks it returns "".
		/// </summary>
		public string LocksToString()
		{
			string result;
			int i;
			
			result = "";
			if (FCurrentLocks == null) {
				return result;
			}
			
			var last = FCurrentLocks.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					var lockXml = FCurrentLocks[i].ToXML(true, "", true, FClient.AllowHashSignInURL);
					result += lockXml;
					if (i < FCurrentLocks.Count - 1)
					{
						result += "\r\n";
					}
					
					i++;
				}
				while(i != last);
			}
			
			
			return result;
		}
		/// <summary>
		/// Replaces the held locks. The old list is freed first; then, for non-empty input, a new
		/// list is built with one StrToLock result per token. Empty input or zero tokens create no
		/// new list. If a token fails to parse, the exception propagates after Tokens is freed, and
		/// the locks parsed so far stay in FCurrentLocks.
		/// </summary>
		public void SetLocks(string value)
		{
			SBStringList.TElStringList Tokens;
			SBWebDAVCommon.TElWebDAVLock lockItem;
			int i;
			
			object temp = FCurrentLocks;
			ApiHelper.FreeObject(ref temp);
			FCurrentLocks = (SBWebDAVClient.TElWebDAVLockList)temp;
			if (ApiHelper.IsEmpty(value)) {
				return;
			}
			
			Tokens = new SBStringList.TElStringList(value);
			try
			{
				if (Tokens.Count == 0) {
					return;
				}
				
				FCurrentLocks = new SBWebDAVClient.TElWebDAVLockList();
				var last = Tokens.Count - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						lockItem = StrToLock(Tokens[i]);
						FCurrentLocks.Add(lockItem);
						i++;
					}
					while(i != last);
				}
			}
			finally
			{
				temp = Tokens;
				ApiHelper.FreeObject(ref temp);
				Tokens = (SBStringList.TElStringList)temp;
			}
			
		}
		
		
		/// <summary>
		/// Returns currentEntry as it stands; see ListDirectory for when it is freed.
		/// </summary>
		public ListEntryInfo GetCurrentEntry()
		{
			ListEntryInfo result;
			result = currentEntry;
			return result;
		}
		
		
		/// <summary>
		/// Reads the same Active flag that CheckConnected tests, reached through FClient's
		/// transport.
		/// </summary>
		public bool IsTunnelActive()
		{
			bool result;
			result = FClient.HTTPSWebDAVClient.Active;
			return result;
		}
		
		
		public bool GetEncodeUrl()
		{
			bool result;
			result = FClient.EncodeURL;
			return result;
		}
		public void SetEncodeUrl(bool value)
		{
			FClient.EncodeURL = value;
		}
		
		
		public bool GetMoveToRename()
		{
			bool result;
			result = moveToRename;
			return result;
		}
		public void SetMoveToRename(bool value)
		{
			moveToRename = value;
		}
		
		
		public bool GetOverwriteOnCopy()
		{
			bool result;
			result = overwriteOnCopy;
			return result;
		}
		public void SetOverwriteOnCopy(bool value)
		{
			overwriteOnCopy = value;
		}
		
		
		public bool GetOverwriteOnMove()
		{
			bool result;
			result = overwriteOnMove;
			return result;
		}
		public void SetOverwriteOnMove(bool value)
		{
			overwriteOnMove = value;
		}
		
		
		/// <summary>
		/// Bit 1 is always set; digest adds 2, NTLM 4, Kerberos 8 and OAuth2 16. For example,
		/// digest plus Kerberos gives 1|2|8 = 11.
		/// </summary>
		public int GetAuthMethods()
		{
			int result;
			result = 1;
			if (FClient.HTTPSWebDAVClient.UseDigestAuth)
			{
				result |= 2;
			}
			
			if (FClient.HTTPSWebDAVClient.UseNTLMAuth)
			{
				result |= 4;
			}
			
			if (FClient.HTTPSWebDAVClient.UseKerberosAuth)
			{
				result |= 8;
			}
			
			if (FClient.HTTPSWebDAVClient.UseOAuth2)
			{
				result |= 16;
			}
			
			return result;
		}
		
		/// <summary>
		/// Each flag is set from its own bit, and bit 1 and any higher bits are ignored. So 11
		/// turns digest and Kerberos on and turns NTLM and OAuth2 off.
		/// </summary>
		public void SetAuthMethods(int value)
		{
			FClient.HTTPSWebDAVClient.UseDigestAuth = ((value & 2) == 2);
			FClient.HTTPSWebDAVClient.UseNTLMAuth = ((value & 4) == 4);
			FClient.HTTPSWebDAVClient.UseKerberosAuth = ((value & 8) == 8);
			FClient.HTTPSWebDAVClient.UseOAuth2 = ((value & 16) == 16);
		}
		
	
		/// <summary>
		/// Handles the named settings here, matching PropID with ApiHelper.SameText and converting
		/// values through the descriptor; any other PropID goes to the base class.
		/// </summary>
		protected internal override string GetSetting(string PropID)
		{
			string result;
			if (ApiHelper.SameText(PropID, "ErrorOrigin"))
			{
				result = GetDescriptor().EnumToString(errorOrigin);
			}
			else if (ApiHelper.SameText(PropID, "ErrorSeverity"))
			{
				result = GetDescriptor().EnumToString(errorSeverity);
			}
			else if (ApiHelper.SameText(PropID, "TempPath"))
			{
				result = GetDescriptor().PathToString(tempPath);
			}
			else if (ApiHelper.SameText(PropID, "MoveToRename"))
			{
				result = GetDescriptor().BoolToString(moveToRename);
			}
			else if (ApiHelper.SameText(PropID, "OverwriteOnCopy"))
			{
				result = GetDescriptor().BoolToString(overwriteOnCopy);
			}
			else if (ApiHelper.SameText(PropID, "OverwriteOnMove"))
			{
				result = GetDescriptor().BoolToString(overwriteOnMove);
			}
			else if (ApiHelper.SameText(PropID, "UseOptionsForExistenceCheck"))
			{
				result = GetDescriptor().BoolToString(FClient.UseOptionsForExistenceCheck);
			}
			else
			{
				result = base.GetSetting(PropID);
			}
			
			return result;
		}
		
		
	
		/// <summary>
		/// Write side of GetSetting for the same setting names; unknown names go to the base class.
		/// </summary>
		protected internal override void SetSetting(string PropID, string Value)
		{
			if (ApiHelper.SameText(PropID, "ErrorOrigin"))
			{
				errorOrigin = GetDescriptor().StringToEnum(Value);
			}
			else if (ApiHelper.SameText(PropID, "ErrorSeverity"))
			{
				errorSeverity = GetDescriptor().StringToEnum(Value);
			}
			else if (ApiHelper.SameText(PropID, "TempPath"))
			{
				tempPath = GetDescriptor().StringToPath(Value);
			}
			else if (ApiHelper.SameText(PropID, "MoveToRename"))
			{
				moveToRename = GetDescriptor().StringToBool(Value);
			}
			else if (ApiHelper.SameText(PropID, "OverwriteOnCopy"))
			{
				overwriteOnCopy = GetDescriptor().StringToBool(Value, false);
			}
			else if (ApiHelper.SameText(PropID, "OverwriteOnMove"))
			{
				overwriteOnMove = GetDescriptor().StringToBool(Value, false);
			}
			else if (ApiHelper.SameText(PropID, "UseOptionsForExistenceCheck"))
			{
				FClient.UseOptionsForExistenceCheck = GetDescriptor().StringToBool(Value, false);
			}
			else
			{
				base.SetSetting(PropID, Value);
			}
			
		}
		
		
		/// <summary>
		/// Runs the base reset first, then rebuilds both clients and sets the fields back to the
		/// defaults from InitializeClients.
		/// </summary>
		protected internal override void ResetComponent()
		{
			base.ResetComponent();
			InitializeClients();
		}
		
		
		/// <summary>
		/// eventSink is taken from the owner only when the owner implements WebDavEvents. The
		/// client fields are nulled before InitializeClients so its free branches are skipped.
		/// </summary>
		public WebDavComponent(object AOwner, object ObjectCfg) : base(AOwner, ObjectCfg)
		{
			if (AOwner is WebDavEvents)
			{
				eventSink = (WebDavEvents)AOwner;
			}
			
			FHTTPSClient = null;
			FClient = null;
			InitializeClients();
		}
		
		
		/// <summary>
		/// Frees both clients and the held lock list before the base class prepares for
		/// serialization.
		/// </summary>
		public override void PrepareForSerialization()
		{
			object temp;
			temp = FClient;
			ApiHelper.FreeObject(ref temp);
			FClient = (SBWebDAVClient.TElWebDAVClient)temp;
			temp = FHTTPSClient;
			ApiHelper.FreeObject(ref temp);
			FHTTPSClient = (SBHTTPSWebDAVClient.TElHTTPSWebDAVClient)temp;
			temp = FCurrentLocks;
			ApiHelper.FreeObject(ref temp);
			FCurrentLocks = (SBWebDAVClient.TElWebDAVLockList)temp;
			base.PrepareForSerialization();
		}
		
		/// <summary>
		/// Registration goes through the descriptor singleton.
		/// </summary>
		public static void RegisterComponent() { RegisterInstance(WebDavDescriptor.Instance); }
		public static void UnregisterComponent() { UnregisterInstance(WebDavDescriptor.Instance); }
	
		/// <summary>
		/// Rejects an empty URL and an already active transport, applies the HTTP settings, then
		/// sets BaseURL and loads connection info. Exceptions go to ErrorHandler2.HandleException,
		/// and the tunnel diagnostics are copied in the finally block even when the call fails.
		/// </summary>
		[Operation("Connect")]
		public void Connect(string aUrl)
		{
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The URL is empty");
			}
			
			if (FHTTPSClient.Active)
			{
				ApiHelper.RaiseError(ErrorInvalidState, "The component is already connected");
			}
			
			ApplyHTTPClientSettings(FHTTPSClient);
			ClearSignerCertificates();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeOpenConnection.WebDAVClient", FClient);
				
				FClient.BaseURL = aUrl;
				LoadConnectionInfo();
				certsToUse.Clear();
			}
			catch (Exception E)
			{
				ErrorHandler2.HandleException(E, "Connection failed");
			}
			finally
			{
				if (TunnelDiagnostics.ProxyType == 3)
				{
					TunnelDiagnostics.ResponseHeaders = FHTTPSClient.WebTunnelResponseHeaders.Text;
					TunnelDiagnostics.ResponseBody = FHTTPSClient.WebTunnelResponseBody;
				}
				
			}
			
		}
		
		
		/// <summary>
		/// If the transport is not active, only ClearListSettings runs. Otherwise it cancels any
		/// pending request and closes the transport. ClearListSettings runs on every path through
		/// the finally block.
		/// </summary>
		[Operation("Disconnect")]
		public void Disconnect()
		{
			try
			{
				if (!FHTTPSClient.Active)
				{
					return;
				}
				
				try
				{
					FClient.CancelRequest();
					FHTTPSClient.Close(true);
				}
				catch (Exception E)
				{
					ErrorHandler2.HandleException(E, "Disconnect failed");
				}
				
			}
			finally
			{
				ClearListSettings();
			}
			
		}
		
		
		/// <summary>
		/// Uploads a local file, sending the held locks. Per-URL errors returned in Errors become
		/// OperationError events before the list is freed.
		/// </summary>
		[Operation("UploadFile")]
		public void UploadFile(string aFileName, string aUrl)
		{
			if (ApiHelper.IsEmpty(aFileName))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "Local filename is empty");
			}
			
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The URL is empty");
			}
			
			CheckConnected();
			ResetState();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeUploadFile.WebDAVClient", FClient);
				SBWebDAVClient.TElWebDAVErrorList Errors = new SBWebDAVClient.TElWebDAVErrorList();
				try
				{
					FClient.UploadFile(aFileName, aUrl, FCurrentLocks, Errors);
					ReportOperationErrors(Errors);
				}
				finally
				{
					object temp = Errors;
					ApiHelper.FreeObject(ref temp);
					Errors = (SBWebDAVClient.TElWebDAVErrorList)temp;
				}
				
			}
			catch (Exception E)
			{
				ErrorHandler2.HandleException(E, "Failed to upload the file");
			}
			
		}
		
		
		/// <summary>
		/// Uploads from the caller's stream in overwrite mode. The stream is neither closed nor
		/// freed here.
		/// </summary>
		[Operation("UploadStream")]
		public void UploadStream(Stream aStream, string aUrl)
		{
			if (aStream == null)
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "No local stream has been provided");
			}
			
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The URL is empty");
			}
			
			CheckConnected();
			ResetState();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeUploadStream.WebDAVClient", FClient);
				SBWebDAVClient.TElWebDAVErrorList Errors = new SBWebDAVClient.TElWebDAVErrorList();
				try
				{
					FClient.UploadStream(aStream, aUrl, SBTypes.TSBFileTransferMode.ftmOverwrite, -1, FCurrentLocks, Errors);
					ReportOperationErrors(Errors);
				}
				finally
				{
					object temp = Errors;
					ApiHelper.FreeObject(ref temp);
					Errors = (SBWebDAVClient.TElWebDAVErrorList)temp;
				}
				
			}
			catch (Exception E)
			{
				ErrorHandler2.HandleException(E, "Failed to upload the file");
			}
			
		}
		
		
		/// <summary>
		/// Downloads to a local file. No error list is used, so failures only arrive as exceptions.
		/// </summary>
		[Operation("DownloadFile")]
		public void DownloadFile(string aUrl, string aFileName)
		{
			if (ApiHelper.IsEmpty(aFileName))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "Local filename is empty");
			}
			
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The URL is empty");
			}
			
			CheckConnected();
			ResetState();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeDownloadFile.WebDAVClient", FClient);
				FClient.DownloadFile(aUrl, aFileName);
			}
			catch (Exception E)
			{
				ErrorHandler2.HandleException(E, "Failed to download the file");
			}
			
		}
		
		
		/// <summary>
		/// Writes the resource into the caller's stream in overwrite mode; the stream stays owned
		/// by the caller.
		/// </summary>
		[Operation("DownloadStream")]
		public void DownloadStream(string aUrl, Stream aStream)
		{
			if (aStream == null)
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "No local stream has been provided");
			}
			
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The URL is empty");
			}
			
			CheckConnected();
			ResetState();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeDownloadFile.WebDAVClient", FClient);
				FClient.DownloadStream(aUrl, aStream, SBTypes.TSBFileTransferMode.ftmOverwrite, -1);
			}
			catch (Exception E)
			{
				ErrorHandler2.HandleException(E, "Failed to download the file");
			}
			
		}
		
		
		/// <summary>
		/// DeleteFile and DeleteDir make the same DeleteObject call with the held locks; only the
		/// hook name passed to DoBeforeOperation differs.
		/// </summary>
		[Operation("DeleteFile")]
		public void DeleteFile(string aUrl)
		{
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The URL is empty");
			}
			
			CheckConnected();
			ResetState();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeDeleteFile.WebDAVClient", FClient);
				SBWebDAVClient.TElWebDAVErrorList Errors = new SBWebDAVClient.TElWebDAVErrorList();
				try
				{
					FClient.DeleteObject(aUrl, FCurrentLocks, Errors);
					ReportOperationErrors(Errors);
				}
				finally
				{
					object temp = Errors;
					ApiHelper.FreeObject(ref temp);
					Errors = (SBWebDAVClient.TElWebDAVErrorList)temp;
				}
				
			}
			catch (Exception E)
			{
				ErrorHandler2.HandleException(E, "Operation failed");
			}
			
			
		}
		
		
		/// <summary>
		/// Per-URL failures while deleting a collection come back in Errors and are fired as
		/// OperationError events.
		/// </summary>
		[Operation("DeleteDir")]
		public void DeleteDir(string aUrl)
		{
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The URL is empty");
			}
			
			CheckConnected();
			ResetState();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeDeleteDir.WebDAVClient", FClient);
				SBWebDAVClient.TElWebDAVErrorList Errors = new SBWebDAVClient.TElWebDAVErrorList();
				try
				{
					FClient.DeleteObject(aUrl, FCurrentLocks, Errors);
					ReportOperationErrors(Errors);
				}
				finally
				{
					object temp = Errors;
					ApiHelper.FreeObject(ref temp);
					Errors = (SBWebDAVClient.TElWebDAVErrorList)temp;
				}
				
			}
			catch (Exception E)
			{
				ErrorHandler2.HandleException(E, "Operation failed");
			}
			
			
		}
		
		
		/// <summary>
		/// If ErrorHandler2.HandleException returns instead of raising, the result is false.
		/// </summary>
		[Operation("DirExists")]
		public bool DirExists(string aUrl)
		{
			bool result;
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The URL is empty");
			}
			
			CheckConnected();
			ResetState();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeDirExists.WebDAVClient", FClient);
				result = FClient.DirectoryExists(aUrl);
			}
			catch (Exception E)
			{
				result = false;
				ErrorHandler2.HandleException(E, "Operation failed");
			}
			
			return result;
		}
		
		
		/// <summary>
		/// The same fallback applies: when the handler returns after an exception, false is
		/// returned.
		/// </summary>
		[Operation("FileExists")]
		public bool FileExists(string aUrl)
		{
			bool result;
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The URL is empty");
			}
			
			CheckConnected();
			ResetState();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeFileExists.WebDAVClient", FClient);
				result = FClient.FileExists(aUrl);
			}
			catch (Exception E)
			{
				result = false;
				ErrorHandler2.HandleException(E, "Operation failed");
			}
			
			return result;
		}
		
		
		/// <summary>
		/// If the handler returns after an exception, the result is -1.
		/// </summary>
		[Operation("GetFileSize")]
		public long GetFileSize(string aUrl)
		{
			long result;
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The URL is empty");
			}
			
			CheckConnected();
			ResetState();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeGetFileSize.WebDAVClient", FClient);
				result = FClient.GetFileSize(aUrl);
			}
			catch (Exception E)
			{
				result = -1;
				ErrorHandler2.HandleException(E, "Operation failed");
			}
			
			return result;
		}
		
		
		/// <summary>
		/// Depth-one listing; see ListDirectory for the meaning of the filter flags.
		/// </summary>
		[Operation("ListDir")]
		public string ListDir(string aUrl, bool OutputUrls, bool OutputDirAsFile)
		{
			string result;
			result = ListDirectory(aUrl, false, OutputUrls, OutputDirAsFile);
			return result;
		}
		
		
		/// <summary>
		/// Infinite-depth listing covering every descendant of aUrl.
		/// </summary>
		[Operation("ListDirRecursive")]
		public string ListDirRecursive(string aUrl, bool OutputUrls, bool OutputDirAsFile)
		{
			string result;
			result = ListDirectory(aUrl, true, OutputUrls, OutputDirAsFile);
			return result;
		}
		
		
		/// <summary>
		/// Creates a collection at aUrl and sends the held locks with the request.
		/// </summary>
		[Operation("MakeDir")]
		public void MakeDir(string aUrl)
		{
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The URL is empty");
			}
			
			CheckConnected();
			ResetState();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeMakeDir.WebDAVClient", FClient);
				FClient.CreateCollection(aUrl, FCurrentLocks);
			}
			catch (Exception E)
			{
				ErrorHandler2.HandleException(E, "Operation failed");
			}
			
		}
		
		
		/// <summary>
		/// Passes moveToRename and the held locks to the client's Rename.
		/// </summary>
		[Operation("Rename")]
		public void Rename(string aUrl, string DestUrl)
		{
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The source URL is empty");
			}
			
			if (ApiHelper.IsEmpty(DestUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The destination URL is not set");
			}
			
			ResetState();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", FClient);
				FClient.Rename(aUrl, DestUrl, moveToRename, FCurrentLocks);
			}
			catch (Exception E)
			{
				ErrorHandler2.HandleException(E, "Operation failed");
			}
			
		}
		
		
		/// <summary>
		/// Copies the resource with overwriteOnCopy and reports per-URL errors as events.
		/// </summary>
		[Operation("Copy")]
		public void Copy(string aUrl, string DestUrl)
		{
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The source URL is empty");
			}
			
			if (ApiHelper.IsEmpty(DestUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The destination URL is not set");
			}
			
			ResetState();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", FClient);
				SBWebDAVClient.TElWebDAVErrorList Errors = new SBWebDAVClient.TElWebDAVErrorList();
				try
				{
					FClient.CopyObject(aUrl, DestUrl, overwriteOnCopy, FCurrentLocks, Errors);
					ReportOperationErrors(Errors);
				}
				finally
				{
					object temp = Errors;
					ApiHelper.FreeObject(ref temp);
					Errors = (SBWebDAVClient.TElWebDAVErrorList)temp;
				}
				
			}
			catch (Exception E)
			{
				ErrorHandler2.HandleException(E, "Operation failed");
			}
			
		}
		
		
		/// <summary>
		/// Moves the resource with overwriteOnMove and reports per-URL errors as events.
		/// </summary>
		[Operation("Move")]
		public void Move(string aUrl, string DestUrl)
		{
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The source URL is empty");
			}
			
			if (ApiHelper.IsEmpty(DestUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The destination URL is not set");
			}
			
			CheckConnected();
			ResetState();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", FClient);
				SBWebDAVClient.TElWebDAVErrorList Errors = new SBWebDAVClient.TElWebDAVErrorList();
				try
				{
					FClient.MoveObject(aUrl, DestUrl, overwriteOnMove, FCurrentLocks, Errors);
					ReportOperationErrors(Errors);
				}
				finally
				{
					object temp = Errors;
					ApiHelper.FreeObject(ref temp);
					Errors = (SBWebDAVClient.TElWebDAVErrorList)temp;
				}
				
			}
			catch (Exception E)
			{
				ErrorHandler2.HandleException(E, "Operation failed");
			}
			
		}
		
		
		/// <summary>
		/// Requests a new lock using the Owner, scope, depth and timeout values, returns it as XML,
		/// and frees the lock object. The lock is not added to FCurrentLocks; pass the string to
		/// SetLocks or Unlock to use it. On failure the result stays "".
		/// </summary>
		[Operation("Lock")]
		public string Lock(string aUrl)
		{
			string result;
			SBWebDAVCommon.TElWebDAVLock newLock;
			result = "";
			
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The URL is empty");
			}
			
			CheckConnected();
			ResetState();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeDownloadFile.Lock", FClient);
				// IntToLockScope and IntToDepth raise for values outside their ranges; that error
				// is caught below like any client failure.
				newLock = FClient.Lock(aUrl, FClient.Owner, IntToLockScope(lockScope), IntToDepth(lockDepth), lockTimeout);
				try
				{
					result = newLock.ToXML(true, "", true, FClient.AllowHashSignInURL);
				}
				finally
				{
					object temp = newLock;
					ApiHelper.FreeObject(ref temp);
					newLock = (SBWebDAVCommon.TElWebDAVLock)temp;
				}
				
			}
			catch (Exception E)
			{
				ErrorHandler2.HandleException(E, "Operation failed");
			}
			
			return result;
		}
		
		
		/// <summary>
		/// Parses Lock with StrToLock and releases it on aUrl. The lock and the error list are
		/// freed in nested finally blocks, the error list first.
		/// </summary>
		[Operation("Unlock")]
		public void Unlock(string aUrl, string Lock)
		{
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The URL is empty");
			}
			
			if (ApiHelper.IsEmpty(Lock))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "No lock string specified");
			}
			
			CheckConnected();
			ResetState();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeDownloadFile.Unlock", FClient);
				SBWebDAVCommon.TElWebDAVLock newLock = StrToLock(Lock);
				try
				{
					SBWebDAVClient.TElWebDAVErrorList Errors = new SBWebDAVClient.TElWebDAVErrorList();
					try
					{
						FClient.Unlock(aUrl, newLock, Errors);
						ReportOperationErrors(Errors);
					}
					finally
					{
						object temp = Errors;
						ApiHelper.FreeObject(ref temp);
						Errors = (SBWebDAVClient.TElWebDAVErrorList)temp;
					}
					
				}
				finally
				{
					object temp = newLock;
					ApiHelper.FreeObject(ref temp);
					newLock = (SBWebDAVCommon.TElWebDAVLock)temp;
				}
				
			}
			catch (Exception E)
			{
				ErrorHandler2.HandleException(E, "Operation failed");
			}
			
		}
		
		
		/// <summary>
		/// Parses Lock and refreshes it on the server; no error list is involved.
		/// </summary>
		[Operation("RefreshLock")]
		public void RefreshLock(string aUrl, string Lock)
		{
			if (ApiHelper.IsEmpty(aUrl))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "The URL is empty");
			}
			
			if (ApiHelper.IsEmpty(Lock))
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "No lock string specified");
			}
			
			CheckConnected();
			ResetState();
			
			try
			{
				DoBeforeOperation(0, "WebDAVClient.BeforeDownloadFile.RefreshLock", FClient);
				SBWebDAVCommon.TElWebDAVLock newLock = StrToLock(Lock);
				try
				{
					FClient.RefreshLock(aUrl, newLock);
				}
				finally
				{
					object temp = newLock;
					ApiHelper.FreeObject(ref temp);
					newLock = (SBWebDAVCommon.TElWebDAVLock)temp;
				}
				
			}
			catch (Exception E)
			{
				ErrorHandler2.HandleException(E, "Operation failed");
			}
			
		}
		
		
		/// <summary>
		/// Sends PROPFIND to FindProperties and PROPPATCH to ChangeProperties; any other method
		/// raises ErrorInvalidInput.
		/// </summary>
		[Operation("CustomRequest")]
		public string CustomRequest(string aUrl, string Method, string Properties)
		{
			string result = "";
			
			if (SBStrUtils.__Global.StringEquals("PROPFIND", Method, true))
			{
				result = FindProperties(aUrl, Properties);
			}
			else if (SBStrUtils.__Global.StringEquals("PROPPATCH", Method, true))
			{
				result = ChangeProperties(aUrl, Properties);
			}
			else
			{
				ApiHelper.RaiseError(ErrorInvalidInput, "No input data");
			}
			
			
			return result;
		}
		
		
		
		/// <summary>
		/// Forwarded to the transport's RequestParameters; see GetUsername and SetUsername.
		/// </summary>
		public string Username
		{
			get {return GetUsername();}
			set {SetUsername(value);}
		}
		
		
		public string Password
		{
			get {return GetPassword();}
			set {SetPassword(value);}
		}
		
		
		/// <summary>
		/// The current list entry; see ListDirectory for when it is valid.
		/// </summary>
		public ListEntryInfo LastEntry
		{
			get {return GetCurrentEntry();}
		}
		
		
		/// <summary>
		/// True while the HTTPS transport reports Active.
		/// </summary>
		public bool IsConnected
		{
			get {return IsTunnelActive();}
		}
		
		
		/// <summary>
		/// Custom accessors keep subscribers in progressHandlers. Delegate.Combine with a null
		/// field returns the added handler, and Delegate.Remove of the last handler returns null.
		/// </summary>
		[EventAlias("Progress")]
		public event TotalProgressHandler Progress
		{
			add
			{
				progressHandlers = (TotalProgressHandler)Delegate.Combine(progressHandlers, value);
			}
			remove
			{
				progressHandlers = (TotalProgressHandler)Delegate.Remove(progressHandlers, value);
			}
		}
		
		
		[EventAlias("CertificateValidate")]
		public event CertificateValidateEventHandler CertificateValidate
		{
			add
			{
				certificateValidateHandlers = (CertificateValidateEventHandler)Delegate.Combine(certificateValidateHandlers, value);
			}
			remove
			{
				certificateValidateHandlers = (CertificateValidateEventHandler)Delegate.Remove(certificateValidateHandlers, value);
			}
		}
		
		
		[EventAlias("ListEntry")]
		public event FileNameNotifyHandler ListEntry
		{
			add
			{
				listEntryHandlers = (FileNameNotifyHandler)Delegate.Combine(listEntryHandlers, value);
			}
			remove
			{
				listEntryHandlers = (FileNameNotifyHandler)Delegate.Remove(listEntryHandlers, value);
			}
		}
		
		
		/// <summary>
		/// Returns the singleton used for the value conversions in GetSetting and SetSetting.
		/// </summary>
		public override Components.ComponentDescriptor GetDescriptor()
		{
			return WebDavDescriptor.Instance;
		}
		
		
		public static void RegisterInstance(Components.ComponentDescriptor descriptor)
		{
			ComponentBase.DescriptorBase.Default.RegisterSelf();
		}
		
		
		public static void UnregisterInstance(Components.ComponentDescriptor descriptor)
		{
			ComponentBase.DescriptorBase.Default.UnregisterSelf();
		}
		
		
		/// <summary>
		/// Descriptor singleton, created once in the static constructor. CreateComponent is the
		/// factory path that builds a component for a given owner and config.
		/// </summary>
		public class WebDavDescriptor : ComponentBase.DescriptorBase
		{
			public static readonly WebDavDescriptor Instance;
			
			protected internal WebDavDescriptor()
			{
			}
			
			static WebDavDescriptor()
			{
				Instance = new WebDavDescriptor();
			}
			
			public override Type GetComponentType()
			{
				return typeof(WebDavComponent);
			}
			
			public override object CreateComponent(object owner, object config)
			{
				return new WebDavComponent(owner, config);
			}
			
			public override void RegisterSelf()
			{
				WebDavComponent.RegisterInstance(this);
			}
			
			public override void UnregisterSelf()
			{
				WebDavComponent.UnregisterInstance(this);
			}
		}
		
	}
}
