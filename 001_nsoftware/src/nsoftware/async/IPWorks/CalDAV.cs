using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using TlsHandshake;
using HTTPCookieList = nsoftware.IPWorks.HTTPCookieList;
using Proxy = nsoftware.IPWorks.Proxy;
using ProxySettings = CertificateTools.ProxyConfiguration;
using CalCalendarInfoList = nsoftware.BribeNex.CalCalendarInfoList;
using CalCustomPropList = nsoftware.BribeNex.CalCustomPropList;
using CalFreeBusyList = nsoftware.BribeNex.CalFreeBusyList;
using CalLock = nsoftware.BribeNex.CalLock;
using ComponentBinding = CertificateTools.ComponentBinding;
using CalRecurrence = nsoftware.BribeNex.CalRecurrence;
using PostalAddress = CertificateTools.ContactRecord;
using CalReportFilter = nsoftware.BribeNex.CalReportFilter;
using ContentLine = CertificateTools.CalendarEventItem;
using CalTimezone = nsoftware.IPWorks.CalTimezone;
using TimeZoneComponent = CertificateTools.TimeZoneComponent;
namespace nsoftware.@async.IPWorks {
	/// <summary>
	///   The CalDAV component provides a simple API for synchronizing calendar events with a CalDAV (RFC 4791) server.
	/// </summary>
	/// <remarks>
	///   The CalDAV component provides APIs to implement a client-side interface to a CalDAV server. Its main function is to allow a client access to 
	///   calendars and to the event objects inside of them. Calendars may exist in anywhere on the CalDAV server but most commonly exist under the principal 
	///   calendar home set (ie: a typical URL for listing calendars might be "http://localhost/calendars/principal/"). Events and calendars can then be created, 
	///   fetched, updated and deleted using the CreateCalendar and CreateEvent methods. Events are handled as RFC 2445 iCalendar objects throughout this component. 
	///   Most event details are properties of the component  with the rest of the event stored in the text (ASCII), or base64-encoded string form if the data 
	///   is binary, of the CalendarData property. Updates and creations of events accomplish this via the UpdateEvent and CreateEvent methods. 
	///   Queries to a CalDAV server to retrieve multiple events at one time (known as reports) can be done via the GetCalendarReport method. 
	///   Other request types may return other data such as free/busy information. This data is then returned via the relevant event.
	///   
	///   <para>
	///   This component also provides iCalendar import and export functions and support for free/busy and lock operations.
	///   </para>
	///   
	///   <para>
	///   See Also:<br></br>
	///   <see href="https://tools.ietf.org/html/rfc3253">RFC3253: Versioning Extensions to WebDAV</see><br></br>
	///   <see href="https://tools.ietf.org/html/rfc3744">RFC3744: WebDAV Access Control Protocol</see><br></br>
	///   <see href="https://tools.ietf.org/html/rfc4791">RFC4791: Calendaring Extensions to WebDAV</see><br></br>
	///   <see href="https://tools.ietf.org/html/rfc5397">RFC5397: WebDAV Current Principal Extension</see><br></br>
	///   <see href="https://tools.ietf.org/html/rfc6578">RFC6578: Collection Synchronization for Web Distributed Authoring and Versioning (WebDAV)</see><br></br>
	///   <see href="https://tools.ietf.org/html/rfc4918">RFC4918: HTTP Extensions for Web Distributed Authoring and Versioning (WebDAV)</see><br></br>
	///   <see href="https://tools.ietf.org/html/rfc5689">RFC5689: Extended MKCOL for Web Distributed Authoring and Versioning (WebDAV)</see><br></br>
	///   </para>
	/// </remarks>
  // DesignTime Attributes
  [LicenseProvider(typeof(CalDAVExtraValues))]
  [DefaultEvent("OnTransfer")]
  // End DesignTime Attributes
	public class CalDAV : Component, ICalendarEvents, ISslEvents {

		/// <summary>
		/// Returns the cached context if there is one, otherwise the base lookup. Any exception
		/// during the lookup yields null, so the constructor takes its plain Validate branch.
		/// </summary>
		private static object GetHttpContext()
		{
			try {
			  return httpCtx ?? GetHttpContextBase();
			}
			catch {}

			return null;
		}

		private static object httpCtx = null;
		private static object GetHttpContextBase() { 
		  return null;
		}

		/// <summary>
		/// Walks the InnerException chain and rethrows the first TaskCanceledException it finds. A
		/// cancelled call therefore surfaces as cancellation rather than being wrapped in
		/// IPWorksException. Other OperationCanceledException types are not matched, and because it
		/// uses throw e, the rethrown exception's stack trace restarts here.
		/// </summary>
		void CheckCancelException(Exception e) {
			for ( ; e != null; e = e.InnerException) {
				if (e is System.Threading.Tasks.TaskCanceledException) throw e;
			}
		}

		#region Constructors
		public CalDAV() : this(null, null) {
		}

		public CalDAV(string rtk) : this(null, rtk) {
		}

		public CalDAV(IContainer container) : this(container, null) {
		}

		/// <summary>
		/// This is the single lock shared by the public methods, the Fire methods and the event
		/// runner built in the constructor.
		/// </summary>
		readonly AsyncReentrantLock objLock = new AsyncReentrantLock();
		public CalDAV(IContainer container, string rtk) {
			// The component is added to the container first, so the container holds it even if a
			// later step throws.
			if (container != null) container.Add(this);
			// A MailException from any setter ends the defaults silently. The setters after it are
			// skipped, and construction goes on to license validation.
			try {
				// The runner shares objLock with the Fire methods and the public calls. It is
				// built first because the engine takes it, and its Context can only be set after
				// the engine exists.
				syncObj = new EventCallRunner(objLock);
				obj = new CalDAVEngine(this, syncObj);
				syncObj.Context = obj;
				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				// These defaults must match the DefaultValue attributes on the properties, because
				// the designer skips serializing values equal to DefaultValue. For example,
				// SetTimeout(60) pairs with DefaultValue(60), and SetAuthScheme(0) pairs with
				// authBasic, which the docs list as 0.
				obj.SetAttendees("");
				obj.SetAuthorization("");
				obj.SetAuthScheme(0);
				obj.SetCategories("");
				obj.SetClassification("");
				obj.SetCompleted("");
				obj.SetDescription("");
				obj.SetDueDate("");
				obj.SetDuration("");
				obj.SetEndDate("");
				obj.SetETag("");
				obj.SetEventType(0);
				obj.SetFollowRedirects(0);
				obj.SetLastModified("");
				obj.SetLocation("");
				obj.SetOrganizer("");
				obj.SetPassword("");
				obj.SetPriority(0);
				obj.SetRelatedTo("");
				obj.SetSequence(0);
				obj.SetSSLProvider(0);
				obj.SetStartDate("");
				obj.SetStatus("");
				obj.SetSummary("");
				obj.SetTimeout(60);
				obj.SetTimestamp("");
				obj.SetTransparency("");
				obj.SetUID("");
				obj.SetUser("");
			}
			catch (MailException) {
			}
		
			// A valid installed license ends the check here, and rtk is left unset.
			if (LicenseChecker.HasValidLicense()) {
				rtk_pass = true;
				return;
			}
			// An explicit runtime key is verified now. rtk_pass is set only if the check returns,
			// and any exception from the check leaves the constructor.
			if (rtk != null) {
				this.rtk = rtk;
				this.RTKCheck();
				return;
			}
			#pragma warning disable CS0618
			if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// LicenseManager's context is process-wide. The swap is therefore done under a
				// lock on its type, and the old context is restored in the finally even when
				// Validate throws.
				lock (typeof(LicenseManager)) {
					LicenseContext oldContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						// Locking with the shared static key stops other code from changing
						// CurrentContext until UnlockContext is called with the same key below.
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(CalDAV), this);
					}				
					catch (Exception ) {}
					finally {
						// The unlock comes before restoring CurrentContext because a locked
						// context cannot be reassigned.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldContext;
					}
				}
			}
			else {
				// Validate throws LicenseException when no license is granted, so construction
				// fails. The license it returns is kept and disposed in MyDispose.
				lob = LicenseManager.Validate(typeof(CalDAV), this);
			}				
			#pragma warning restore CS0618
		}
		#endregion

		#region Properties

		//This will be ignored if a valid Runtime License is set.
		[Editor("nsoftware.async.IPWorks.AboutCalDAVTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2026 - www.nsoftware.com")]
		public string About {
			// The getter is constant and the setter ignores its value. Assigning About never
			// changes what it returns.
			get { return "IPWorks 2026 [Build 9785]"; }
			set { }
		}

		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[Category("CalDAV")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {	  
				// A cached non-empty key is returned as is. Otherwise a key is derived and cached.
				// Errors from deriving it are swallowed and "" is returned, never null.
				if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
				try {
					int ret_code = 0;
					this.rtk = LicenseHelper.GetRuntimeKey(98, typeof(CalDAV), ref ret_code);
				} catch (Exception) {}
				return this.rtk == null ? "" : this.rtk;
			}
			set {
				// Null and "" leave the key unchanged. "-" is first stored and then cleared to
				// null, so the next get derives a key again. Setting a key does not reset
				// rtk_pass, so a key set after a passing check is not checked again.
				if (value != null && value.Length > 0) {
					this.rtk = value;
				}
				if (value == "-") {
				  this.rtk = null;
				}
				return;
			}
		}

    /// <summary>
    /// The key is checked at most once per instance. rtk_pass is set only after CheckRuntimeKey
    /// returns, so a failing check is repeated on the next call.
    /// </summary>
    void RTKCheck() {
      if (!rtk_pass) {
        LicenseHelper.CheckRuntimeKey(98, typeof(CalDAV), this.rtk);
       rtk_pass = true;
      }
    }

		string rtk;
   bool rtk_pass = false;
		

		private void MyDispose() {
			// Nulling lob after disposing it keeps a second Dispose from disposing the license
			// again.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) 
				obj.Dispose();
		}

		/// <summary>
		/// MyDispose runs on every Dispose call. lob is nulled so it is disposed once, while obj
		/// stays referenced and its Dispose runs on each call. base.Dispose is in the finally, so
		/// container removal and the Disposed event still happen if MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				// disposed is set after the engine is released. Public methods test it at entry,
				// and their finally blocks test it before touching the engine again.
				if (!this.disposed) {
					this.disposed = true;
				}
			} finally {
				base.Dispose(disposing);
			}
		}

		bool disposed;
		System.ComponentModel.License lob;
		/// <summary>
		/// Static, so every instance uses the same key when locking the process-wide LicenseManager
		/// context.
		/// </summary>
		static readonly object licenseManagerLock = new object();
		#pragma warning disable CS0169
		CalDAVEngine obj;
		EventCallRunner syncObj;
		#pragma warning restore CS0169
		#endregion

    #region Events

    /// <summary>
    ///   Fired immediately after a connection completes (or fails).
    /// </summary>
    /// <remarks>
    ///   If the Connected event is invoked with an error code, call the Disconnect method to disconnect.
    /// </remarks>
    [Description("Fired immediately after a connection completes (or fails).")]
		public event AsyncEventHandler<CalDAVConnectedEventArgs> OnConnected;

		/// <summary>
		/// EditorBrowsable(Never) hides this method from IntelliSense, but it stays public.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireConnected(int statusCode, string description, System.Threading.CancellationToken cancellationToken) { 
			// With no subscribers, no args are built and the active count is not touched.
			if (OnConnected != null) { 
				CalDAVConnectedEventArgs e = new CalDAVConnectedEventArgs(cancellationToken);
				// Charset is read from the engine when the event fires, so all handlers of one
				// firing see the same value.
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
				// The active count stays raised while handlers run. The finally lowers it on every
				// exit path, including the return in the catch, so the count cannot drift after a
				// failing handler.
				objLock.IncrementActive();
				try {
					// The subscriber list is snapshotted here, so handlers added or removed during
					// firing take effect on the next fire. Handlers run one at a time, each
					// awaited before the next.
					var invocationList = OnConnected.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVConnectedEventArgs>)invocationList[i];
						// Cancellation is checked before each handler, so once the token is
						// cancelled the remaining handlers are skipped. The
						// OperationCanceledException this throws is caught below like any handler
						// error. It is reported and stored as the last error, not rethrown to the
						// caller.
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}		
				catch (Exception ex) { 
					// A handler failure is wrapped with error code -1 and never leaves the Fire
					// method. The operation that raised the event continues, and the engine keeps
					// the failure as its last error.
					MailException M = new MailException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					await ReportEventError(M, cancellationToken);
					obj.SetLastError(M);
					return;
				}
				finally {
					objLock.DecrementActive();
				}
			}
		} 

    /// <summary>
    ///   Fired to indicate changes in the connection state.
    /// </summary>
    /// <remarks>
    ///   The ConnectionStatus event is fired when the connection state between the client and server changes.
    ///   
    ///   <para>
    ///   The ConnectionEvent parameter may contain one of the following values:
    ///   </para>
    ///   <list type="table">
    ///     <listheader>
    ///       <term>Value</term>
    ///       <description>Description</description>
    ///     </listheader>
    ///     <item>
    ///       <term>Resolving Host</term>
    ///       <description>This means that the client is resolving the specified hostname. This is typically used to resolve the DNS.(OS)</description>
    ///     </item>
    ///     <item>
    ///       <term>Host Resolved</term>
    ///       <description>This means the client has successfully resolved the specified host.</description>
    ///     </item>
    ///     <item>
    ///       <term>Host Resolution Error</term>
    ///       <description>This means the client FAILED to resolve the specified host.</description>
    ///     </item>
    ///     <item>
    ///       <term>Connecting</term>
    ///       <description>This means the client is trying to connect to the specified host.</description>
    ///     </item>
    ///     <item>
    ///       <term>Connected</term>
    ///       <description>This means the client has successfully connected to the specified host.</description>
    ///     </item>
    ///     <item>
    ///       <term>Secure Connection Pending</term>
    ///       <description>This means the client is connected and is about to attempt a secure connection.</description>
    ///     </item>
    ///     <item>
    ///       <term>Secure Connection Started</term>
    ///       <description>This means the client has successfully started a secure connection.</description>
    ///     </item>
    ///   </list>
    /// </remarks>
    [Description("Fired to indicate changes in the connection state.")]
		public event AsyncEventHandler<CalDAVConnectionStatusEventArgs> OnConnectionStatus;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireConnectionStatus(string connectionEvent, int statusCode, string description, System.Threading.CancellationToken cancellationToken) { 
			if (OnConnectionStatus != null) { 
				CalDAVConnectionStatusEventArgs e = new CalDAVConnectionStatusEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				objLock.IncrementActive();
				try {
					var invocationList = OnConnectionStatus.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVConnectionStatusEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}		
				catch (Exception ex) { 
					MailException M = new MailException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					await ReportEventError(M, cancellationToken);
					obj.SetLastError(M);
					return;
				}
				finally {
					objLock.DecrementActive();
				}
			}
		} 

    /// <summary>
    ///   Fired when a connection is closed.
    /// </summary>
    /// <remarks>
    ///   This event is fired when a connection is closed.
    /// </remarks>
    [Description("Fired when a connection is closed.")]
		public event AsyncEventHandler<CalDAVDisconnectedEventArgs> OnDisconnected;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireDisconnected(int statusCode, string description, System.Threading.CancellationToken cancellationToken) { 
			if (OnDisconnected != null) { 
				CalDAVDisconnectedEventArgs e = new CalDAVDisconnectedEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
				objLock.IncrementActive();
				try {
					var invocationList = OnDisconnected.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVDisconnectedEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}		
				catch (Exception ex) { 
					MailException M = new MailException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					await ReportEventError(M, cancellationToken);
					obj.SetLastError(M);
					return;
				}
				finally {
					objLock.DecrementActive();
				}
			}
		} 

    /// <summary>
    ///   This event is fired when a document finishes transferring.
    /// </summary>
    /// <remarks>
    ///   When associated with an upload, this event indicates the component has finished posting data.
    ///   When associated with a download, the event indicates the document has been completely downloaded.
    ///   
    ///   <para>
    ///   The Direction parameter indicates whether this is an upload or a download. Possible values are 0 (download) and 1 (upload).
    ///   </para>
    /// </remarks>
    [Description("This event is fired when a document finishes transferring.")]
		public event AsyncEventHandler<CalDAVEndTransferEventArgs> OnEndTransfer;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireEndTransfer(int direction, System.Threading.CancellationToken cancellationToken) { 
			if (OnEndTransfer != null) { 
				CalDAVEndTransferEventArgs e = new CalDAVEndTransferEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				objLock.IncrementActive();
				try {
					var invocationList = OnEndTransfer.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVEndTransferEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}		
				catch (Exception ex) { 
					MailException M = new MailException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					await ReportEventError(M, cancellationToken);
					obj.SetLastError(M);
					return;
				}
				finally {
					objLock.DecrementActive();
				}
			}
		} 

    /// <summary>
    ///   Fired when information is available about errors during data delivery.
    /// </summary>
    /// <remarks>
    ///   The Error event is fired in case of exceptional conditions errors during message sending, delivery or
    ///   processing.
    ///   
    ///   <para>
    ///   The ErrorCode contains an error code and the Description contains a textual description of the error.
    ///   Applications should take action based on these values.
    ///   </para>
    /// </remarks>
    [Description("Fired when information is available about errors during data delivery.")]
		public event AsyncEventHandler<CalDAVErrorEventArgs> OnError;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireError(int errorCode, string description, System.Threading.CancellationToken cancellationToken) { 
			if (OnError != null) { 
				CalDAVErrorEventArgs e = new CalDAVErrorEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				objLock.IncrementActive();
				try {
					var invocationList = OnError.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVErrorEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}		
				catch	(Exception ex) {
					// Only this catch skips ReportEventError. Here the failing handler is itself
					// an Error handler, so reporting would deliver the failure to that same
					// handler list once more. The error is only stored as the engine's last error.
					MailException M = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetLastError(M);
					return;
				}
				finally {
					objLock.DecrementActive();
				}
			}
		} 

    /// <summary>
    ///   Fires for each calendar event received.
    /// </summary>
    /// <remarks>
    ///   The Location and Status in the <i>ResponseStatus</i> parameter of the EventDetails event will not be displayed unless Prefer is set to &quot;return=minimal&quot;.
    ///   
    ///   <para>
    ///   The EventDetails event will fire for the CalendarData field in addition to Status and Location if it is present.
    ///   </para>
    /// </remarks>
    [Description("Fires for each calendar event received.")]
		public event AsyncEventHandler<CalDAVEventDetailsEventArgs> OnEventDetails;

		/// <summary>
		/// All five values are copied onto the args before any handler runs, so each handler sees
		/// them unchanged unless an earlier handler modified the args.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireEventDetails(string resourceURI, string responseStatus, string ETag, string calendarData, string summary, System.Threading.CancellationToken cancellationToken) { 
			if (OnEventDetails != null) { 
				CalDAVEventDetailsEventArgs e = new CalDAVEventDetailsEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._ResourceURI = resourceURI;
				e._ResponseStatus = responseStatus;
				e._ETag = ETag;
				e._CalendarData = calendarData;
				e._Summary = summary;
				objLock.IncrementActive();
				try {
					var invocationList = OnEventDetails.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVEventDetailsEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}		
				catch (Exception ex) { 
					MailException M = new MailException(ex, -1, "An unhandled error occurred in the EventDetails event handler: " + ex.Message);
					await ReportEventError(M, cancellationToken);
					obj.SetLastError(M);
					return;
				}
				finally {
					objLock.DecrementActive();
				}
			}
		} 

    /// <summary>
    ///   Fires for each Free/Busy element received in the response.
    /// </summary>
    /// <remarks>
    ///   Note that Free/Busy elements are NOT written to the parsed FreeBusy collection when obtained via the GetFreeBusyReport method.
    /// </remarks>
    [Description("Fires for each Free/Busy element received in the response.")]
		public event AsyncEventHandler<CalDAVFreeBusyEventArgs> OnFreeBusy;

		/// <summary>
		/// busyType and busyRange come straight from the caller, and no parsing happens here.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireFreeBusy(string busyType, string busyRange, System.Threading.CancellationToken cancellationToken) { 
			if (OnFreeBusy != null) { 
				CalDAVFreeBusyEventArgs e = new CalDAVFreeBusyEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._BusyType = busyType;
				e._BusyRange = busyRange;
				objLock.IncrementActive();
				try {
					var invocationList = OnFreeBusy.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVFreeBusyEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}		
				catch (Exception ex) { 
					MailException M = new MailException(ex, -1, "An unhandled error occurred in the FreeBusy event handler: " + ex.Message);
					await ReportEventError(M, cancellationToken);
					obj.SetLastError(M);
					return;
				}
				finally {
					objLock.DecrementActive();
				}
			}
		} 

    /// <summary>
    ///   Fired every time a header line comes in.
    /// </summary>
    /// <remarks>
    ///   The Header event is fired for each individual header as the headers are received from the remote host.
    ///   The headers are received when the Status event is fired.
    ///   
    ///   <para>
    ///   The Field parameter contains the name of the header field (e.g., &quot;Content-Type&quot;), and Value contains
    ///   the value of the header field.
    ///   </para>
    /// </remarks>
    [Description("Fired every time a header line comes in.")]
		public event AsyncEventHandler<CalDAVHeaderEventArgs> OnHeader;

		/// <summary>
		/// Field and Value are passed through unchanged. Each header fires its own event.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireHeader(string field, string value, System.Threading.CancellationToken cancellationToken) { 
			if (OnHeader != null) { 
				CalDAVHeaderEventArgs e = new CalDAVHeaderEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Field = field;
				e._Value = value;
				objLock.IncrementActive();
				try {
					var invocationList = OnHeader.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVHeaderEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}		
				catch (Exception ex) { 
					MailException M = new MailException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					await ReportEventError(M, cancellationToken);
					obj.SetLastError(M);
					return;
				}
				finally {
					objLock.DecrementActive();
				}
			}
		} 

    /// <summary>
    ///   Fired once for each log message.
    /// </summary>
    /// <remarks>
    ///   This event delivers the log messages generated by the component. The verbosity of the log can be
    ///   set using the LogLevel configuration setting. The log messages are typically used for debugging connection
    ///   issues, such as idle connections being closed by the server.
    /// </remarks>
    [Description("Fired once for each log message.")]
		public event AsyncEventHandler<CalDAVLogEventArgs> OnLog;

		/// <summary>
		/// logLevel, message and logType are passed through unchanged. Filtering by level is left
		/// to the caller or the handlers.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireLog(int logLevel, string message, string logType, System.Threading.CancellationToken cancellationToken) { 
			if (OnLog != null) { 
				CalDAVLogEventArgs e = new CalDAVLogEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				objLock.IncrementActive();
				try {
					var invocationList = OnLog.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVLogEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}		
				catch (Exception ex) { 
					MailException M = new MailException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					await ReportEventError(M, cancellationToken);
					obj.SetLastError(M);
					return;
				}
				finally {
					objLock.DecrementActive();
				}
			}
		} 

    /// <summary>
    ///   Fired when a redirection is received from the server.
    /// </summary>
    /// <remarks>
    ///   The Redirect event is fired when the CalDAV server returns a 301, 302, 303, or 307 response to 
    ///   a request. The Redirect event is fired, whether or not the FollowRedirects property is set. If 
    ///   the new location requires authentication, the component will fire the Authorization event to 
    ///   get the authorization details.
    /// </remarks>
    [Description("Fired when a redirection is received from the server.")]
		public event AsyncEventHandler<CalDAVRedirectEventArgs> OnRedirect;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireRedirect(string location, bool[] accept, System.Threading.CancellationToken cancellationToken) { 
			if (OnRedirect != null) { 
				CalDAVRedirectEventArgs e = new CalDAVRedirectEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Location = location;
				// accept is a one-element in/out array. Its first element seeds the args, so an
				// empty array throws IndexOutOfRangeException before any handler runs.
				e._Accept = accept[0];
				objLock.IncrementActive();
				try {
					var invocationList = OnRedirect.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVRedirectEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}		
				catch (Exception ex) { 
					MailException M = new MailException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
					// This catch has no return, unlike most Fire methods, so the write-back of
					// Accept below still runs after a handler error.
					await ReportEventError(M, cancellationToken);
					obj.SetLastError(M);
				}
				finally {
					objLock.DecrementActive();
				}
				// The value is copied back after the finally. The catch above has no return, so
				// even when a handler throws, the caller gets whatever Accept value the handlers
				// had set before the failure.
				accept[0] = e._Accept;
			}
		} 

    /// <summary>
    ///   Fired for every cookie set by the server.
    /// </summary>
    /// <remarks>
    ///   The SetCookie event is fired when the CalDAV server returns a cookie. The application may access the cookie information
    ///   via the Cookies collection.
    ///   
    ///   <para>
    ///   The Name, Value, Expires, Domain, Path and Secure parameters contain information about the returned cookie.
    ///   </para>
    /// </remarks>
    [Description("Fired for every cookie set by the server.")]
		public event AsyncEventHandler<CalDAVSetCookieEventArgs> OnSetCookie;

		/// <summary>
		/// All cookie fields are copied to the args as given, including secure as a plain bool.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, System.Threading.CancellationToken cancellationToken) { 
			if (OnSetCookie != null) { 
				CalDAVSetCookieEventArgs e = new CalDAVSetCookieEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Name = name;
				e._Value = value;
				e._Expires = expires;
				e._Domain = domain;
				e._Path = path;
				e._Secure = secure;
				objLock.IncrementActive();
				try {
					var invocationList = OnSetCookie.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVSetCookieEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}		
				catch (Exception ex) { 
					MailException M = new MailException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
					await ReportEventError(M, cancellationToken);
					obj.SetLastError(M);
					return;
				}
				finally {
					objLock.DecrementActive();
				}
			}
		} 

    /// <summary>
    ///   Fired after the server presents its certificate to the client.
    /// </summary>
    /// <remarks>
    ///   This event is fired after the CalDAV server presents its {%SSLServerCert} to the client.
    /// </remarks>
    [Description("Fired after the server presents its certificate to the client.")]
		public event AsyncEventHandler<CalDAVSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, System.Threading.CancellationToken cancellationToken) { 
			if (OnSSLServerAuthentication != null) { 
				CalDAVSSLServerAuthenticationEventArgs e = new CalDAVSSLServerAuthenticationEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				// The certificate bytes are stored by reference, so a handler that changes the
				// array changes the caller's copy too.
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// The caller's accept[0] is the starting value that handlers see. If no handler
				// changes it, the same value is written back.
				e._Accept = accept[0];
				objLock.IncrementActive();
				try {
					var invocationList = OnSSLServerAuthentication.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVSSLServerAuthenticationEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}		
				catch (Exception ex) { 
					MailException M = new MailException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					await ReportEventError(M, cancellationToken);
					// No return here, so the accept write-back below runs whatever a handler
					// threw.
					obj.SetLastError(M);
				}
				finally {
					objLock.DecrementActive();
				}
				// Same write-back as in FireRedirect. The accept decision reaches the caller
				// through accept[0] even when a handler failed after changing it.
				accept[0] = e._Accept;
			}
		} 

    /// <summary>
    ///   Fired when secure connection progress messages are available.
    /// </summary>
    /// <remarks>
    ///   This event is fired to enable monitoring of the components's Secure Sockets Layer (SSL/TLS)
    ///   handshaking operations.
    ///   
    ///   <para>
    ///   This event may be useful when debugging connections or individual secure sockets.
    ///   </para>
    /// </remarks>
    [Description("Fired when secure connection progress messages are available.")]
		public event AsyncEventHandler<CalDAVSSLStatusEventArgs> OnSSLStatus;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireSSLStatus(string message, System.Threading.CancellationToken cancellationToken) { 
			if (OnSSLStatus != null) { 
				CalDAVSSLStatusEventArgs e = new CalDAVSSLStatusEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Message = message;
				objLock.IncrementActive();
				try {
					var invocationList = OnSSLStatus.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVSSLStatusEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}		
				catch (Exception ex) { 
					MailException M = new MailException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					await ReportEventError(M, cancellationToken);
					obj.SetLastError(M);
					return;
				}
				finally {
					objLock.DecrementActive();
				}
			}
		} 

    /// <summary>
    ///   This event is fired when a document starts transferring (after the headers).
    /// </summary>
    /// <remarks>
    ///   When associated with an upload, this event indicates the component is going to start posting data.
    ///   When associated with a download, this event indicates the document download is going to begin.
    ///   
    ///   <para>
    ///   The Direction parameter indicates whether this is an upload or a download. Possible values are 0 (download) and 1 (upload).
    ///   </para>
    /// </remarks>
    [Description("This event is fired when a document starts transferring (after the headers).")]
		public event AsyncEventHandler<CalDAVStartTransferEventArgs> OnStartTransfer;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireStartTransfer(int direction, System.Threading.CancellationToken cancellationToken) { 
			if (OnStartTransfer != null) { 
				CalDAVStartTransferEventArgs e = new CalDAVStartTransferEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				objLock.IncrementActive();
				try {
					var invocationList = OnStartTransfer.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVStartTransferEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}		
				catch (Exception ex) { 
					MailException M = new MailException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					await ReportEventError(M, cancellationToken);
					obj.SetLastError(M);
					return;
				}
				finally {
					objLock.DecrementActive();
				}
			}
		} 

    /// <summary>
    ///   Fired when the HTTP status line is received from the server.
    /// </summary>
    /// <remarks>
    ///   The Status event is fired when the HTTP status line and response header are received from the remote host.
    ///   This event indicates whether or not the request was successful.
    ///   
    ///   <para>
    ///   The headers themselves are shown through the Header events that will follow this event.
    ///   The HTTPVersion parameter shows the HTTP version of the response and StatusCode contains the three digit
    ///   HTTP status code returned by the server. A status code of 200 indicates the request was successful.
    ///   Anything else indicates failure. The Description parameter shows the full line from the response.
    ///   </para>
    /// </remarks>
    [Description("Fired when the HTTP status line is received from the server.")]
		public event AsyncEventHandler<CalDAVStatusEventArgs> OnStatus;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireStatus(string HTTPVersion, int statusCode, string description, System.Threading.CancellationToken cancellationToken) { 
			if (OnStatus != null) { 
				CalDAVStatusEventArgs e = new CalDAVStatusEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._HTTPVersion = HTTPVersion;
				e._StatusCode = statusCode;
				e._Description = description;
				objLock.IncrementActive();
				try {
					var invocationList = OnStatus.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVStatusEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}		
				catch (Exception ex) { 
					MailException M = new MailException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
					await ReportEventError(M, cancellationToken);
					obj.SetLastError(M);
					return;
				}
				finally {
					objLock.DecrementActive();
				}
			}
		} 

    /// <summary>
    ///   Fired while a document transfers (delivers document).
    /// </summary>
    /// <remarks>
    ///   This event is fired during a document transfer (delivery).
    ///   
    ///   <para>
    ///   The DeliveredBytes parameter shows the total number of bytes transferred.
    ///   PercentDone indicates what percent of the document transfer has been completed. If the value is unknown
    ///   (such as when the size of the resource being sent is unknown), this value will be given as -1.
    ///   </para>
    ///   
    ///   <para>
    ///   The Text parameter contains a piece of the document being transferred. When retrieving a resource,
    ///   its content is returned here.
    ///   </para>
    /// </remarks>
    [Description("Fired while a document transfers (delivers document).")]
		public event AsyncEventHandler<CalDAVTransferEventArgs> OnTransfer;

		/// <summary>
		/// The text bytes are stored by reference, not copied, so a handler that changes them
		/// changes the caller's buffer.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, System.Threading.CancellationToken cancellationToken) { 
			if (OnTransfer != null) { 
				CalDAVTransferEventArgs e = new CalDAVTransferEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				// The args hold the same array the caller passed in.
				e._TextB = text;
				objLock.IncrementActive();
				try {
					var invocationList = OnTransfer.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVTransferEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}		
				catch (Exception ex) { 
					MailException M = new MailException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					await ReportEventError(M, cancellationToken);
					obj.SetLastError(M);
					return;
				}
				finally {
					objLock.DecrementActive();
				}
			}
		} 

		/// <summary>
		/// Delivers a handler failure to the Error handlers. Their exceptions are swallowed, so
		/// reporting never replaces the failure being handled. A throwing Error handler does stop
		/// the ones after it. Unlike the Fire methods, this sets no Charset and does not check
		/// cancellation between handlers.
		/// </summary>
		async Task ReportEventError(MailException M, System.Threading.CancellationToken cancellationToken) {
			if (OnError != null) {
				var args = new CalDAVErrorEventArgs(cancellationToken);
				args._ErrorCode = M.GetErrorCode();
				args._Description = M.GetErrorMessage();
				try {
					var invocationList = OnError.GetInvocationList();
					
					// Every handler gets the same args object, so a change one handler makes is
					// seen by the next. No IncrementActive is needed here because the caller's
					// catch runs before the caller's finally lowers the count.
					for (int i = 0; i < invocationList.Length; i++)
					{	
						var handler = (AsyncEventHandler<CalDAVErrorEventArgs>)invocationList[i];
						await InvokeHandler(() => handler(this, args));
					}
				}		
				catch	(Exception) {}
			}
		}
    #endregion

		/// <summary>
		///   If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		/// <remarks>
    ///   If an <see cref="InvokeThrough">InvokeThrough</see> is specified, all events for this component will be 
    ///   fired on the invoker's thread. This allows calls to methods and properties of the control to be made directly
    ///   in the event handler.
    ///   <para>An invoker can be a form for which the component is defined.</para>.
		/// </remarks>
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
		public SynchronizationContext InvokeThrough {
			// No validation is done. Any SynchronizationContext is accepted, and null means
			// handlers run on whatever thread raises the event.
			get { return this.invoker; }
			set { invoker = value; }
		}
		SynchronizationContext invoker = null;

		/// <summary>
		/// Runs one event handler, on the InvokeThrough context when one is set. It completes when
		/// the handler's own Task completes, not when the handler is merely started.
		/// </summary>
		async Task InvokeHandler(Func<Task> invoke) {
			// The invoker is read once into a local. A concurrent change of InvokeThrough then
			// cannot make the null test and the Post use different contexts.
			var context = invoker;
			// When no invoker is set, or the caller is already on that context, the handler runs
			// inline and the context's queue is skipped. The test compares references with
			// SynchronizationContext.Current, so an equivalent but distinct context instance still
			// goes through Post.
			if (context == null || context == SynchronizationContext.Current) {
				await invoke();
			}
			else {
				// RunContinuationsAsynchronously stops the code after the await from running
				// inline inside the posted callback. Without it, this method would carry on on the
				// invoker's thread while that thread is still inside the Post delegate.
				var posted = new System.Threading.Tasks.TaskCompletionSource<Task>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
				context.Post(	
					delegate (object state) {
						try { 
							// invoke() only starts the handler. Its returned Task becomes the
							// result so the caller can await the handler's completion. A handler
							// that throws before it returns a Task ends up in the catch and faults
							// the completion source instead.
							posted.TrySetResult(invoke());
						} catch (Exception e) { 
							posted.TrySetException(e);
						}
					}, 
					null);
				// The first await yields the Task that the handler returned once the posted
				// callback has run on the invoker's context. The second await waits for that
				// handler to finish and rethrows its exception here. This is how the calling Fire
				// method's catch sees failures from handlers that run on another thread.
				await await posted.Task;
			}
		}

  
		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		/// <remarks>
		///   If this property is set to a non-null value, the component will lock the
		///   object whenever one of its methods is called. The SyncRoot object's Monitor class can further be used by the
		/// client application to synchronize its own access to the component.
		/// </remarks>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Object SyncRoot {
			// Both directions pass straight to the engine. The component keeps no copy of the sync
			// object.
			get { return obj.getSyncObject(); }
			set { obj.setSyncObject(value); }
		}

		/// <summary>
		/// An alarm related to the event.
		/// </summary>
		/// <remarks>
		/// <para>Events will typically be configured to have multiple alarms, which can be used to remind the user about an event, invoke an application, or send email, to name a few.  There are several possible properties relevant to the each alarm. The &lt;strong&gt;AlarmAction&lt;/strong&gt; follows RFC 2445 standards, so it is required to be one of AUDIO (play the file pointed to by the AudioReference property), DISPLAY (display the text from the Description property), EMAIL (send the email with the set properties; Description is the body of the email), or PROCEDURE (execute the program identified by AudioReference).
		/// </para></remarks>
		[Category("CalDAV")]
		[Description("An alarm related to the event.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CalAlarmList Alarms {
			get {
				try {
					// Each read builds a new wrapper around the engine's alarm collection, so
					// compare contents, not references, across reads.
					return new CalAlarmList(obj.GetAlarms(), false);
				}
				catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Defines one or more participants that have been invited to the event.
		/// </summary>
		/// <remarks>
		/// <para>This is a comma separated list of email addresses that participate in an event.  This is used to construct certain reports, which use filters to identify events, such as looking for a &quot;mailto:john@example.com&quot; email to show that John is the organizer of a specific event.</para></remarks>
		[Category("CalDAV")]
		[Description("Defines one or more participants that have been invited to the event.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string Attendees {
			get {
				try {
					return obj.GetAttendees();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetAttendees(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// This property includes the Authorization string to be sent to the server.
		/// </summary>
		/// <remarks>
		///   The <i>Authorization</i> value is set to the value of the WWW-Authenticate header returned by the server.
		///   The following <i>Authorization</i> values are recognized by the component: 
		///   <list type="bullet">
		///   <item>Basic: The BASIC authentication scheme is used to securely access the resource. The client sends the user name and password in an encoded form. Encryption is not supported for Basic authentication, though the entire message may be encrypted using SSL. This is the default scheme. Set the AuthScheme property to authBasic to use this scheme.</item>
		///   <item>Digest: The DIGEST authentication scheme is used to securely access the resource. The client encrypts the user name and password using a server specified algorithm (MD5 by default) and a nonce (a random number provided by the server). After authentication the response contains an authentication information header with the information needed for the next request. Set the AuthScheme property to authDigest to use this scheme.</item>
		///   <item>Negotiate: This scheme allows selection between Kerberos and NTLM authentication. Windows and .NET handle the authentication protocol transparently. Set the AuthScheme property to authNegotiate to use this scheme.</item>
		///   <item>NTLM: Authentication is done transparently between Windows clients and servers. This implements version 2 of NTLM. Set the AuthScheme property to authNTLM to use this scheme.</item>
		///   <item>Kerberos: Authentication is done transparently between Windows clients and servers. Set the AuthScheme property to authKerberos to use this scheme.</item>
		///   <item>Auto: Authentication is done automatically on the basis of the server's response (not the WWW-Authenticate header field). Set the AuthScheme property to authAutomatic to use this scheme.</item>
		///   </list>
		///   Not all custom schemes can be described completely by the fields above. In that case the Authorization 
		///   property can be used to format an authentication header specific to a server. You can also use this property to view the Authorization 
		///   header generated based on the rest of the properties during actions that perform an implicit authentication.
		/// </remarks>
		[Category("CalDAV")]
		[Description("This property includes the Authorization string to be sent to the server.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string Authorization {
			get {
				try {
					return obj.GetAuthorization();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetAuthorization(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// This property specifies the authentication scheme to use when server authentication is required.
		/// </summary>
		/// <remarks>
		///   The following authentication schemes are supported:
		///   <list type="table">
		///     <listheader>
		///       <term>Value</term>
		///       <description>Description</description>
		///     </listheader>
		///     <item>
		///       <term>0</term>
		///       <description>(Default) The BASIC authentication scheme is used to securely access the resource. The
		///             client sends the user name and password in an encoded form. Encryption is not supported for Basic
		///             authentication, though the entire message may be encrypted using SSL.</description>
		///     </item>
		///     <item>
		///       <term>1</term>
		///       <description>The DIGEST authentication scheme is used to securely access the resource. The client encrypts
		///             the user name and password using a server specified algorithm (MD5 by default) and a nonce (a
		///             random number provided by the server). After authentication the response contains an authentication
		///             information header with the information needed for the next request.</description>
		///     </item>
		///     <item>
		///       <term>2</term>
		///       <description>This scheme allows selection between Kerberos and NTLM authentication. Windows and .NET
		///         handle the authentication protocol transparently.</description>
		///     </item>
		///     <item>
		///       <term>3</term>
		///       <description>Authentication is done transparently between Windows clients and servers. This implements
		///         version 2 of NTLM.</description>
		///     </item>
		///     <item>
		///       <term>4</term>
		///       <description>Authentication is done transparently between Windows clients and servers.</description>
		///     </item>
		///     <item>
		///       <term>9</term>
		///       <description>Authentication is done automatically on the basis of the server's response (not the
		///             WWW-Authenticate header field).</description>
		///     </item>
		///   </list>
		/// </remarks>
		[Category("CalDAV")]
		[Description("This property specifies the authentication scheme to use when server authentication is required.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(CalDAVAuthSchemes.authBasic)]
		public CalDAVAuthSchemes AuthScheme {
			get {
				try {
					// The engine's int is cast without a range check, so an out-of-range value
					// comes back as an unnamed CalDAVAuthSchemes value. The setter passes the int
					// on unchecked in the same way.
					return (CalDAVAuthSchemes) obj.GetAuthScheme();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetAuthScheme((int) value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// A collection of calendars.
		/// </summary>
		/// <remarks>
		/// <para>This is a list of calendar objects as defined by RFC 2445 which are received from a server in response to certain Report requests.</para></remarks>
		[Category("CalDAV")]
		[Description("A collection of calendars.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CalCalendarInfoList Calendars {
			get {
				try {
					// A new wrapper is built on every read. The engine fills the collection from
					// report responses, so its contents change after calls such as ListCalendars.
					return new CalCalendarInfoList(obj.GetCalendars(), false);
				}
				catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Used to specify categories or subtypes of the calendar event.
		/// </summary>
		/// <remarks>
		/// <para>This is expected to be a comma separated text string which can be used as a filter when performing queries against events in the database.  You just need to be sure it does not have a space between the commas which separate event categories.  For example an appointment might be categorized as "FAMILY,PERSONAL".</para></remarks>
		[Category("CalDAV")]
		[Description("Used to specify categories or subtypes of the calendar event.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string Categories {
			get {
				try {
					return obj.GetCategories();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetCategories(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Defines the access classification for a calendar component.
		/// </summary>
		/// <remarks>
		/// <para>This string indicates the nature of the event, which may be used by the calendar manager to filter out displayed events.  You may also set it to types defined by additional documents, such as RFC 2426 (vCard) as "X-ABC-MMR", or VALARM as "X-WR-ALARMUID".</para>
		/// <para>Valid text strings include: <b>PUBLIC</b>, <b>PRIVATE</b>, or <b>CONFIDENTIAL</b></para></remarks>
		[Category("CalDAV")]
		[Description("Defines the access classification for a calendar component.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string Classification {
			get {
				try {
					return obj.GetClassification();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetClassification(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Date and time that a to-do was actually completed.
		/// </summary>
		/// <remarks>
		/// <para>This field corresponds to RFC 2445 instructions and must be set along with PercentComplete if you are using the component to store a to-do event.</para></remarks>
		[Category("CalDAV")]
		[Description("Date and time that a to-do was actually completed.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string Completed {
			get {
				try {
					return obj.GetCompleted();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetCompleted(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Whether the component is connected.
		/// </summary>
		/// <remarks>
		///   This property is read-only and reflects whether the client is connected to the remote host.
		/// </remarks>
		[Category("CalDAV")]
		[Description("Whether the component is connected.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[ReadOnly(true)]
		public bool Connected {
			get {
				try {
					return obj.GetConnected();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// A collection of cookies.
		/// </summary>
		/// <remarks>
		/// <para>Cookies created and transmitted by the server are represented by this type. In addition to containing the cookie name 
		/// and value, this type also represents the meta-information associated with the cookie such as its path, domain, and expiration.</para>
		/// <para>Cookies may be added to this collection manually, or will be added automatically by the component if AutoManageCookies is true.</para></remarks>
		[Category("CalDAV")]
		[Description("A collection of cookies.")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public HTTPCookieList Cookies {
			get {
				try {
					// A new wrapper is built on every read. Changes made through it go to the
					// engine's cookie collection that later requests use.
					return new HTTPCookieList(obj.GetCookies(), false);
				}
				catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// List of extra properties that may be used to extend the functionality of this component.
		/// </summary>
		/// <remarks>
		/// <para>The iCalendar RFC 2445 allows clients to add custom properties for each type of component, this collection allows clients to set these properties.  These properties will be processed by the caldav server but will only be recognized by servers which have been updated to identify the specific custom property</para></remarks>
		[Category("CalDAV")]
		[Description("List of extra properties that may be used to extend the functionality of this component.")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CalCustomPropList CustomProperties {
			get {
				try {
					return new CalCustomPropList(obj.GetCustomProperties(), false);
				}
				catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Provides a complete description of the calendar event.
		/// </summary>
		/// <remarks>
		/// <para>This should be a text string providing all details about the event.  You are encouraged to limit the length of the description to 255 characters.  HTML is NOT allowed, but you may use commas (as in "DESCRIPTION:We are scheduling a satellite call,to see if our staff is ready."), backslashes (as in "DESCRIPTION:We are scheduling a satellite call\,to see if our staff is ready."), and double qoutes (as in "DESCRIPTION:We are scheduling a satellite call \"to see if our staff is ready"."").&lt;/p&gt;&lt;p&gt;NOTE:  Apple's iCalendar does not allow/recognize the use of the double quote within the text field.</para></remarks>
		[Category("CalDAV")]
		[Description("Provides a complete description of the calendar event.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string Description {
			get {
				try {
					return obj.GetDescription();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetDescription(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Specifies the due date for a calendar event.
		/// </summary>
		/// <remarks>
		/// <para>This should be the date that a component is due to be completed. This field is only used for to-do events.</para>
		/// <para>Related to RFC 2445 due date field.</para></remarks>
		[Category("CalDAV")]
		[Description("Specifies the due date for a calendar event.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string DueDate {
			get {
				try {
					return obj.GetDueDate();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetDueDate(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Duration of the calendar event.
		/// </summary>
		/// <remarks>
		/// <para>Duration should be expressed following the prototype within RFC 2445. <para>For example a value of 51 days, 06 hours, 42 minutes, and 28 seconds would be formatted like this: &quot;P51DT6H42M28S&quot;.  In this example, Duration would then be parsed to show  pDuration.Days = 51, etc.</para></para></remarks>
		[Category("CalDAV")]
		[Description("Duration of the calendar event.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string Duration {
			get {
				try {
					return obj.GetDuration();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetDuration(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Specifies the date and time that a calendar event ends.
		/// </summary>
		/// <remarks>
		/// <para>Related to RFC 2445 endDate field. Do not ever set EndDate and DurationInDays at the same time, since they are related to the same field in RFC 2445 when multiple events are stored under a single event.</para></remarks>
		[Category("CalDAV")]
		[Description("Specifies the date and time that a calendar event ends.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string EndDate {
			get {
				try {
					return obj.GetEndDate();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetEndDate(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Identifier returned by the CalDAV server which is used to synchronize edits.
		/// </summary>
		/// <remarks>
		/// <para>This should be used to lock the client so another client doesn't update the event after the first reads it.</para></remarks>
		[Category("CalDAV")]
		[Description("Identifier returned by the CalDAV server which is used to synchronize edits.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string ETag {
			get {
				try {
					return obj.GetETag();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetETag(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Indicates the type of calendar object resource.
		/// </summary>
		/// <remarks>
		/// <para>The server uses this type to distinguish various displays that the client can handle.  For instance VEVENT type resources are typically shown in a list view in clients, while VJOURNAL will typically not be seen by the user in the client.  When using this method you are encouraged to be accurate in order to make the various views work correctly on a CalDAV client.</para></remarks>
		[Category("CalDAV")]
		[Description("Indicates the type of calendar object resource.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(CalDAVEventTypes.vEvent)]
		public CalDAVEventTypes EventType {
			get {
				try {
					// Same unchecked cast as AuthScheme. The constructor's SetEventType(0) must
					// stay equal to vEvent for DefaultValue to hold.
					return (CalDAVEventTypes) obj.GetEventType();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetEventType((int) value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// A set of properties related to firewall access.
		/// </summary>
		/// <remarks>
		/// The Firewall type is available for configuring firewall access.
		/// </remarks>
		[Category("CalDAV")]
		[Description("A set of properties related to firewall access.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Firewall Firewall {
			get {
				try {
					// A null engine value comes back as null rather than an empty Firewall. The
					// setter passes null through and otherwise hands the engine the unwrapped
					// settings.
					FirewallSettings mV = obj.get_Firewall();
					return (mV == null) ? null : new Firewall(mV);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					// Assigning null passes null to the engine. Whether that clears the firewall
					// settings is decided by the engine.
					obj.set_Firewall((value == null) ? null : value.Unwrap());
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}
		/// <summary>
		/// This method should not be called directly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeFirewall() { return this.Firewall != null; }

		/// <summary>
		/// Determines what happens when the server issues a redirect.
		/// </summary>
		/// <remarks>
		///   This property determines what happens when a redirection is received from the server.
		///   The following values are possible:
		///   
		///   <list type="table">
		///     <listheader>
		///       <term>Value</term>
		///       <description>Description</description>
		///     </listheader>
		///     <item>
		///       <term>0</term>
		///       <description>(Never) Always fail when the server redirects. This is the default value.</description>
		///     </item>
		///     <item>
		///       <term>1</term>
		///       <description>(Authorized) Only redirect if redirecting to the same server. Always fail
		///       if the server is different.</description>
		///     </item>
		///     <item>
		///       <term>2</term>
		///       <description>(Always) Always redirect always regardless of conditions.</description>
		///     </item>
		///     <item>
		///       <term>3</term>
		///       <description>(Prompt) The Redirect event is fired and redirection is specified by the user.</description>
		///     </item>
		///   </list>
		/// </remarks>
		[Category("CalDAV")]
		[Description("Determines what happens when the server issues a redirect.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(CalDAVFollowRedirects.frNever)]
		public CalDAVFollowRedirects FollowRedirects {
			get {
				try {
					// Unchecked cast in both directions. The constructor seeds 0, which has to
					// match frNever in DefaultValue.
					return (CalDAVFollowRedirects) obj.GetFollowRedirects();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetFollowRedirects((int) value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Specifies the times when the calendar owner is free or busy.
		/// </summary>
		/// <remarks>
		/// <para>To recursively select reported instances of this event, use the (read-only) CalFreeBusy object's GetSelectedInstances method.</para>
		/// <para>For more information about free/busy periods, please refer to section 4.5.1 of RFC 2445.</para>
		/// <para>When filtering via the CalReportFilter update this collection to only perfom reports of events that conform to the defined time ranges.</para>
		/// <para>Note that when using GetFreeBusyReport the parsed FreeBusy collection is not populated, therefore CalFreeBusy events can only be observed via the FreeBusy event.</para></remarks>
		[Category("CalDAV")]
		[Description("Specifies the times when the calendar owner is free or busy.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CalFreeBusyList FreeBusy {
			get {
				try {
					// Unlike Alarms and Calendars, this wrapper is built with true as its second
					// argument. A new wrapper is still returned on every read.
					return new CalFreeBusyList(obj.GetFreeBusy(), true);
				}
				catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// The current status of the component.
		/// </summary>
		/// <remarks>
		///   When True, indicates the component is in an idle state and not currently executing a method.
		/// </remarks>
		[Category("CalDAV")]
		[Description("The current status of the component.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[ReadOnly(true)]
		public bool Idle {
			get {
				try {
					return obj.GetIdle();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// The date and time that the information associated with the calendar event was last revised in the calendar store.
		/// </summary>
		/// <remarks>
		/// <para>Related to RFC 2445 lastModified field.</para></remarks>
		[Category("CalDAV")]
		[Description("The date and time that the information associated with the calendar event was last revised in the calendar store.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string LastModified {
			get {
				try {
					return obj.GetLastModified();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetLastModified(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		/// <remarks>
		/// The LocalHost is used to specify a user-assigned network interface through which connections are
		/// initiated or accepted.
		/// 
		/// By default, the component will use whichever network interface is controlled by the local host's routing
		/// table. However, this property allows the user to override the default behavior and specify a local interface
		/// that should be used for Internet communications. This can be a hostname or an IP address assigned to the local
		/// host.
		/// </remarks>
		[Category("CalDAV")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetLocalHost(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Defines the intended venue for the activity defined by a calendar component.
		/// </summary>
		/// <remarks>
		/// <para>This should be a string (TEXT definition in RFC 2445) that specified the intended venue for the event.</para></remarks>
		[Category("CalDAV")]
		[Description("Defines the intended venue for the activity defined by a calendar component.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string Location {
			get {
				try {
					return obj.GetLocation();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetLocation(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Fields used when locking and unlocking a calendar resource.
		/// </summary>
		/// <remarks>
		/// <para>For more information about locking please visit www.webdav.org/specs/rfc2518.html#lock-refreshes</para></remarks>
		[Category("CalDAV")]
		[Description("Fields used when locking and unlocking a calendar resource.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CalLock LockProperties {
			get {
				try {
					ComponentBinding mV = obj.get_LockProperties();
					// A null engine binding maps to null, so a caller must test for null before
					// reading lock fields.
					return (mV == null) ? null : new CalLock(mV);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.set_LockProperties((value == null) ? null : value.Unwrap());
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}
		/// <summary>
		/// This method should not be called directly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeLockProperties() { return LockProperties != null; }

		/// <summary>
		/// Defines the organizer of a calendar event.
		/// </summary>
		/// <remarks>
		/// <para>This is a text string email address that validates the name of the person or entity which created the calendar component that is being returned.</para></remarks>
		[Category("CalDAV")]
		[Description("Defines the organizer of a calendar event.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string Organizer {
			get {
				try {
					return obj.GetOrganizer();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetOrganizer(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Other headers as determined by the user (optional).
		/// </summary>
		/// <remarks>
		///   This property allows users to specify header fields in addition to those already a part of HTTP. These fields 
		///   are used in standard header=value format. Only raw headers are allowed (i.e. data expecting percent encoding,
		///   e.g. converting '%' to "%x", is not allowed). Multiple headers are delimited by carriage return and line feed
		///   (CRLF). For example, 
		///   
		///   <code>
		///   User-Agent: MyApplication CRLF
		///   Accept-Language: en-gb, en-us;q=0.8 CRLF
		///   X-Query-ID: 34D8BB91005D CRLF
		///   </code>
		///   
		///   Headers are NOT case-sensitive but for more information please visit http://www.w3.org/Protocols/rfc2616/rfc2616-sec2.html.
		/// </remarks>
		[Category("CalDAV")]
		[Description("Other headers as determined by the user (optional).")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string OtherHeaders {
			get {
				try {
					return obj.GetOtherHeaders();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetOtherHeaders(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// This property includes a collection of headers returned from the last request.
		/// </summary>
		/// <remarks>All headers returned from the server are available in this collection.</remarks>
		[Category("CalDAV")]
		[Description("This property includes a collection of headers returned from the last request.")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public HeaderList ParsedHeaders {
			get {
				try {
					// The wrapper is rebuilt on each read and reflects the engine's headers from
					// the last response at the moment of reading.
					return new HeaderList(obj.GetParsedHeaders(), true);
				}
				catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// This property includes a password if authentication is to be used.
		/// </summary>
		/// <remarks>
		///   When a basic protection realm is detected, the component will check whether a Password value has
		///   been set before firing the Authorization event.
		///   
		///   <para>
		///   If a password has been supplied, the component will encode it and use it in the next server request.
		///   If a password has not been supplied, the component will fire the Authorization event to allow the user to
		///   provide the password. If the Authorization event returns an empty string for Password, a 401 response
		///   will be returned to the browser.
		///   </para>
		/// </remarks>
		[Category("CalDAV")]
		[Description("This property includes a password if authentication is to be used.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string Password {
			get {
				try {
					return obj.GetPassword();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetPassword(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Defines the relative priority for a calendar event.
		/// </summary>
		/// <remarks>
		/// <para>This integer is to be defined by the calendar client, according to RFC 2445 guidelines. For example values, see RFC 2445 Section 4.8.1.9:
		/// <para>Setting 1 = Emergency, 5 = Medium, or 9 = Low</para></para></remarks>
		[Category("CalDAV")]
		[Description("Defines the relative priority for a calendar event.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(0)]
		public int Priority {
			get {
				try {
					return obj.GetPriority();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					// The value goes to the engine without a range check here. Any limit on
					// Priority is applied by the engine.
					obj.SetPriority(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// A set of properties related to proxy access.
		/// </summary>
		/// <remarks>
		/// The Proxy type is available for configuring the proxy authentication information via the properties of the type.
		/// </remarks>
		[Category("CalDAV")]
		[Description("A set of properties related to proxy access.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Proxy Proxy {
			get {
				try {
					ProxySettings mV = obj.get_Proxy();
					// A null engine value maps to null. The setter passes null or the unwrapped
					// proxy settings.
					return (mV == null) ? null : new Proxy(mV);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.set_Proxy((value == null) ? null : value.Unwrap());
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}
		/// <summary>
		/// This method should not be called directly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeProxy() { return this.Proxy != null; }

		/// <summary>
		/// Defines the recurrence set for the event.
		/// </summary>
		/// <remarks>
		/// <para>The ExDate and RDate specifications (instructions) are intended to be chained together to the initial event. For example: to add a comma separated date value which contains individual dates to all be applied to the initial event on the EXDATE line -- the only difference is the initial value, which would read as "EXDATE:19960402T010000Z" -- in other words, the property name line read "EXDATE" not "EXDATE" + the VALUE=DATE/TIME that accompanies EXDATE lines which contain more than one date value.</para>
		/// <para>Please note that when creating this property only a single set of object values is allowed (RFC 2445 limits them).</para></remarks>
		[Category("CalDAV")]
		[Description("Defines the recurrence set for the event.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CalRecurrence Recurrence {
			get {
				try {
					PostalAddress mV = obj.get_Recurrence();
					// Recurrence comes back null when the engine holds none, and assigning null
					// passes null to the engine.
					return (mV == null) ? null : new CalRecurrence(mV);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.set_Recurrence((value == null) ? null : value.Unwrap());
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}
		/// <summary>
		/// This method should not be called directly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeRecurrence() { return Recurrence != null; }

		/// <summary>
		/// Represents a relationship or reference between this calendar event and another.
		/// </summary>
		/// <remarks>
		/// <para>RelatedTo is a read-write string property that represents a relationship or reference between this calendar event and another.</para></remarks>
		[Category("CalDAV")]
		[Description("Represents a relationship or reference between this calendar event and another.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string RelatedTo {
			get {
				try {
					return obj.GetRelatedTo();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetRelatedTo(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Criteria used to filter reports.
		/// </summary>
		/// <remarks>
		/// <para>ReportFilter allows the settings of property-search, time-range, comparison-operator, and parameter-filter properties.  The <b>result</b> of what Include (shows events) or Exclude (does not show) those events which match the parameters set based on the Condition property or the calendar-component at hand when calling ReportFilter.addPropFilter or ReportFilter.addParamFilter.</para></remarks>
		[Category("CalDAV")]
		[Description("Criteria used to filter reports.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CalReportFilter ReportFilter {
			get {
				try {
					ContentLine mV = obj.get_ReportFilter();
					// A null filter from the engine maps to null. The setter passes null or the
					// unwrapped filter.
					return (mV == null) ? null : new CalReportFilter(mV);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.set_ReportFilter((value == null) ? null : value.Unwrap());
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}
		/// <summary>
		/// This method should not be called directly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeReportFilter() { return ReportFilter != null; }

		/// <summary>
		/// Defines the revision sequence number of the event within a sequence of revisions.
		/// </summary>
		/// <remarks>
		/// <para>For each revision (change to the event), the sequence property should be incremented.  For more information about using sequence please review RFC 2445 section 4.7.4.</para></remarks>
		[Category("CalDAV")]
		[Description("Defines the revision sequence number of the event within a sequence of revisions.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(0)]
		public int Sequence {
			get {
				try {
					return obj.GetSequence();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					// The value is passed as is. Incrementing Sequence between revisions is left
					// to the caller.
					obj.SetSequence(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		/// <remarks>
		///   <p>This configuration setting specifies a client certificate that will be unconditionally accepted when it is received from the CalDAV server. The certificate is specified using the Certificate property.</p> 
		///   <p>If an empty string is specified in the certificate stored in Certificate does not match the certificate received from the server, the Certificate is discarded and the library continues to validate the original certificate using the current validation mode.</p>
		///   <p>Note that this property is set automatically when a certificate is supplied to the SSLServerCert property, or when Certificate is set as a part of the SSLCert property.</p>
		/// </remarks>
		[Category("CalDAV")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					Certificate2 mV = obj.get_SSLAcceptServerCert();
					return (mV == null) ? null : new Certificate(mV);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					// A null value passes through as null. Otherwise the unwrapped certificate
					// goes to the engine.
					obj.set_SSLAcceptServerCert((value == null) ? null : value.Unwrap());
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}
		/// <summary>
		/// This method should not be called directly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }

		/// <summary>
		/// The certificate to be used during Secure Sockets Layer (SSL) negotiation.
		/// </summary>
		/// <remarks>
		/// <para>This configuration setting is used to supply the client certificate that will be passed to the server for SSL negotiation if the server asks for it. The value for this property is a byte array that contains the client certificate in binary format.</para>
		/// <para>Note that this information is saved in and retrieved from the SSLCert configuration setting (encoded as base64).</para></remarks>
		[Category("CalDAV")]
		[Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
				try {
					Certificate2 mV = obj.get_SSLCert();
					return (mV == null) ? null : new Certificate(mV);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					// Same null handling as SSLAcceptServerCert. The engine receives the unwrapped
					// certificate.
					obj.set_SSLCert((value == null) ? null : value.Unwrap());
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}
		/// <summary>
		/// This method should not be called directly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLCert() { return SSLCert != null; }

		/// <summary>
		/// The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
		/// </summary>
		/// <remarks>
		///   This property determines which implementation to use when security is enabled (see SSLEnabled above).
		///   The following are possible values for this property:
		///   
		///   <list type="table">
		///     <listheader>
		///       <term>Value</term>
		///       <description>Description</description>
		///     </listheader>
		///     <item>
		///       <term>0</term>
		///       <description>(Automatic) The SSL/TLS implementation is selected automatically depending on the
		///             platform. On Windows, the system implementation is used (system). On other platforms, the
		///             internal implementation is used (internal).</description>
		///     </item>
		///     <item>
		///       <term>1</term>
		///       <description>(Internal) The internal (native) SSL/TLS implementation is used on all platforms.</description>
		///     </item>
		///     <item>
		///       <term>2</term>
		///       <description>(System) The system SSI/TLS implementation is used on all platforms. Supported on Windows
		///             and macOS.</description>
		///     </item>
		///   </list>
		///   
		///   <para>
		///   The client may realize a performance increase when using the system implementation on Windows because
		///   system root certificates are automatically loaded from the certificate store. You should specify any
		///   additional certificates in the SSLServerCert property.
		///   </para>
		/// </remarks>
		[Category("CalDAV")]
		[Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(CalDAVSSLProviders.sslpAutomatic)]
		public CalDAVSSLProviders SSLProvider {
			get {
				try {
					// Unchecked cast in both directions. The constructor seeds 0, which has to
					// match sslpAutomatic in DefaultValue.
					return (CalDAVSSLProviders) obj.GetSSLProvider();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetSSLProvider((int) value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// The server certificate for the last established connection.
		/// </summary>
		/// <remarks>
		///   This read-only property contains the server certificate for the last established (or attempted) connection.
		///   If the server did not provide a certificate, this property value will be null.
		///   
		///   <para>
		///   If the connection has not yet been established, or if there has been a connection error, then this property
		///   value will be null.
		///   </para>
		///   
		///   <para>
		///   This certificate is accepted automatically if its public key matches the corresponding public key in
		///   SSLAcceptServerCert, or if it is sent to the OnSSLServerAuthentication event and the
		///   accept parameter is returned as true.
		///   </para>
		/// </remarks>
		[Category("CalDAV")]
		[Description("The server certificate for the last established connection.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			get {
				try {
					// This property is read-only and built fresh from the engine on each read. It
					// is null whenever the engine holds no server certificate.
					Certificate2 mV = obj.get_SSLServerCert();
					return (mV == null) ? null : new Certificate(mV);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}
		/// <summary>
		/// This method should not be called directly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLServerCert() { return false; }

		/// <summary>
		/// Specifies the date and time that an event begins.
		/// </summary>
		/// <remarks>
		/// <para>Related to RFC 2445 startDate field.</para></remarks>
		[Category("CalDAV")]
		[Description("Specifies the date and time that an event begins.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string StartDate {
			get {
				try {
					return obj.GetStartDate();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetStartDate(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Defines the overall status or confirmation for the calendar event.
		/// </summary>
		/// <remarks>
		/// <para>This is a text string that you set defining the status which should have one of the following values: TENTATIVE, CONFIRMED, or CANCELLED.</para></remarks>
		[Category("CalDAV")]
		[Description("Defines the overall status or confirmation for the calendar event.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string Status {
			get {
				try {
					return obj.GetStatus();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetStatus(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Defines a short summary or subject for the calendar event.
		/// </summary>
		/// <remarks>
		/// <para>String displayed by many calendaring clients which shows a short summary of an event.</para></remarks>
		[Category("CalDAV")]
		[Description("Defines a short summary or subject for the calendar event.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string Summary {
			get {
				try {
					return obj.GetSummary();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetSummary(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// The timeout for the component.
		/// </summary>
		/// <remarks>
		///   This property is used to set the timeout for the component. The timeout is used any time a connection is opened.
		///   
		///   <para>
		///   If the timeout expires and the operation is not yet complete, the component fails with an error.
		///   
		///   If Timeout is set to 0, all operations will run uninterrupted until they complete successfully or fail
		///   with an error.
		///   </para>
		/// </remarks>
		[Category("CalDAV")]
		[Description("The timeout for the component.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(60)]
		public int Timeout {
			get {
				try {
					return obj.GetTimeout();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					// Any int goes to the engine unchecked. The constructor's SetTimeout(60) must
					// stay in step with DefaultValue(60).
					obj.SetTimeout(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Specifies the date and time that the instance of the event was created.
		/// </summary>
		/// <remarks>
		/// <para>Specifies the date and time that the instance of the event was created.</para></remarks>
		[Category("CalDAV")]
		[Description("Specifies the date and time that the instance of the event was created.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string Timestamp {
			get {
				try {
					return obj.GetTimestamp();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetTimestamp(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Specifies a time zone on a calendar collection.
		/// </summary>
		/// <remarks>
		///   This is a field of RFC2445 defining when and how standard and daylight saving time are followed.
		///   Your client won't have to explicitly set this (just leave it as the default).
		/// </remarks>
		[Category("CalDAV")]
		[Description("Specifies a time zone on a calendar collection.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CalTimezone Timezone {
			get {
				try {
					TimeZoneComponent mV = obj.get_Timezone();
					// A null engine time zone maps to null. The setter passes null or the
					// unwrapped value.
					return (mV == null) ? null : new CalTimezone(mV);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.set_Timezone((value == null) ? null : value.Unwrap());
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}
		/// <summary>
		/// This method should not be called directly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeTimezone() { return Timezone != null; }

		/// <summary>
		/// Defines whether or not an event is transparent to busy time searches.
		/// </summary>
		/// <remarks>
		/// <para>This property has vague uses in the calendaring world and is not widely abided by the calendaring industry.  It is defined in the RFC 2445 specification as a mechnism to designate events which, even though busy, do not prevent other scheduling requests from being fulfilled for the same time.</para></remarks>
		[Category("CalDAV")]
		[Description("Defines whether or not an event is transparent to busy time searches.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string Transparency {
			get {
				try {
					return obj.GetTransparency();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetTransparency(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// A persistent, globally unique  identifier for the calendar event.
		/// </summary>
		/// <remarks>
		/// <para>This is a string that is set internally by the component to identify the event uniquely - typically based on the computers IP address and a secure hash.  However, if a consistent UID is to be used, it is recommended that an established standard in your company be adopted and used to generate these unique identifiers.  It is not recommended that this UID be the email address, that you would like to display it if you will be checking for this specific parameter and value later.</para></remarks>
		[Category("CalDAV")]
		[Description("A persistent, globally unique  identifier for the calendar event.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string UID {
			get {
				try {
					return obj.GetUID();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetUID(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// Location of the event resource on the CalDAV server.
		/// </summary>
		/// <remarks>
		/// <para>This is a read-only string property that is set internally after a component has been retrieved from or added to a database.  It is returned relative to the CalDAV directory on the server.</para></remarks>
		[Category("CalDAV")]
		[Description("Location of the event resource on the CalDAV server.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string URL {
			get {
				try {
					return obj.GetURL();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// This property includes a user name if authentication is to be used.
		/// </summary>
		/// <remarks>
		///   When a basic protection realm is detected, the component will check whether a Password value has
		///   been set before firing the Authorization event.
		///   
		///   <para>
		///   If a password has been supplied, the component will encode it and use it in the next server request.
		///   If a password has not been supplied, the component will fire the Authorization event to allow the user to
		///   provide the password. If the Authorization event returns an empty string for Password, a 401 response
		///   will be returned to the browser.
		///   </para>
		/// </remarks>
		[Category("CalDAV")]
		[Description("This property includes a user name if authentication is to be used.")]
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string User {
			get {
				try {
					return obj.GetUser();
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
			set {
				try {
					obj.SetUser(value);
				} catch(MailException ex) { throw new IPWorksException(ex, "CalDAV"); }
			}
		}

		/// <summary>
		/// This overload passes CancellationToken.None, so the call cannot be cancelled through a
		/// token.
		/// </summary>
		public Task AddCookie(string cookieName, string cookieValue) {
			return this.AddCookie(cookieName, cookieValue, System.Threading.CancellationToken.None);
		}
		/// <summary>
		///   Adds a cookie to the Cookies collection.
		/// </summary>
		/// <remarks>
		///   This method may be used to manually add a cookie to the Cookies collection. Cookie information is included in requests.
		///   Cookies may also be set automatically from a server response if AutoManageCookies is set to True.
		/// </remarks>
		public async Task AddCookie(string cookieName, string cookieValue, System.Threading.CancellationToken cancellationToken) {
			// Every public method checks disposed first. The engine reference is then captured
			// once, so the rest of the call works with a single reference.
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			// The runtime key is checked before waiting for the lock. Once rtk_pass is true, this
			// check does nothing.
			this.RTKCheck();
			// When entered is false, the call still reaches the engine below. It just skips
			// AcquireKey and leaves the engine's cancellation token alone.
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				// Only the caller that entered attaches its token. A call that did not enter
				// therefore cannot overwrite the token of the one that did.
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.AddCookieA(cookieName, cookieValue);
				return;
			}
			catch (MailException ex) {
				// Cancellation is rethrown as TaskCanceledException. Every other engine error
				// becomes an IPWorksException tagged "CalDAV". Exceptions of other types pass
				// through unchanged.
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				// Resetting to None stops a finished call's token from cancelling later work. The
				// reset is skipped once disposed is set, so a disposed engine is not touched.
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				// Runs on every path with the same entered flag that decided whether AcquireKey
				// ran above.
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		/// Forwards with CancellationToken.None, so this call cannot be cancelled through a token.
		/// </summary>
		public Task AddCustomProperty(string varName, string varValue) {
			return this.AddCustomProperty(varName, varValue, System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// Follows the same lock, token and exception pattern as AddCookie.
		/// </summary>
		public async Task AddCustomProperty(string varName, string varValue, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.AddCustomPropertyA(varName, varValue);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task<string> Config(string configurationString) {
			return this.Config(configurationString, System.Threading.CancellationToken.None);
		}
		public async Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			// These keys are answered without the runtime-key check and without waiting for the
			// lock, so they return even while another call holds it. Matching is exact and
			// case-sensitive, so "nodeid" falls through to the engine.
			if (configurationString == "NodeID")
				return NodeIdProvider.GetNodeId();
			if (configurationString == "BuildInfo")
				return "26.0.9785";
			if (configurationString == "MajorVersion")
				return "26";
			if (configurationString == "LicenseInfo")
				return LicenseHelper.GetLicenseInfo(98, typeof(CalDAV), rtk, "");
			// This test trims spaces and ignores case, and it needs an '=' after at least one
			// character. For example " usefipscompliantapi=true" matches, but
			// "=UseFIPSCompliantAPI" and a bare "UseFIPSCompliantAPI" do not. FIPS is enabled
			// before the setting also goes to the engine below. A null string skips this test.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase) && configurationString.IndexOf('=') > 0)
 				LicenseHelper.EnableFips(this.rtk);
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				// Every other string, including a matched FIPS setting, goes to the engine, and
				// the engine's reply is returned as is.
				return await localObj.ConfigA(configurationString);
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task CopyEvent(string sourceResourceURI, string destinationResourceURI) {
			return this.CopyEvent(sourceResourceURI, destinationResourceURI, System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// Both URIs go to the engine unchanged. Cancellation and errors follow the shared pattern.
		/// </summary>
		public async Task CopyEvent(string sourceResourceURI, string destinationResourceURI, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.CopyEventA(sourceResourceURI, destinationResourceURI);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task CreateCalendar(string resourceURI, string displayName, string description) {
			return this.CreateCalendar(resourceURI, displayName, description, System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// displayName and description go to the engine unchanged. A failure surfaces as
		/// IPWorksException unless it was a cancellation.
		/// </summary>
		public async Task CreateCalendar(string resourceURI, string displayName, string description, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.CreateCalendarA(resourceURI, displayName, description);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task CreateEvent(string resourceURI) {
			return this.CreateEvent(resourceURI, System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// The event is built from the component's current event properties. Set them before
		/// calling.
		/// </summary>
		public async Task CreateEvent(string resourceURI, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.CreateEventA(resourceURI);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task DeleteCalendar(string resourceURI) {
			return this.DeleteCalendar(resourceURI, System.Threading.CancellationToken.None);
		}
		public async Task DeleteCalendar(string resourceURI, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.DeleteCalendarA(resourceURI);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task DeleteEvent(string resourceURI) {
			return this.DeleteEvent(resourceURI, System.Threading.CancellationToken.None);
		}
		public async Task DeleteEvent(string resourceURI, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.DeleteEventA(resourceURI);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task DoEvents() {
			return this.DoEvents(System.Threading.CancellationToken.None);
		}
		/// <summary>
		///   This method processes events in the internal message queue. Call it to yield time to the component.
		/// </summary>
		/// <remarks>
		///   This method processes events in the internal message queue and returns after all messages in the queue have been processed.
		///   Use this method to yield time to the component during long operations.
		///   
		///   <para>
		///   EventFrequency is an alternative method for processing events; it indicates the amount of time that should elapse between
		///   each internal call to DoEvents.
		///   </para>
		/// </remarks>
		public async Task DoEvents(System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.DoEventsA();
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task<string> ExportICS() {
			return this.ExportICS(System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// The engine's text is returned unchanged. MailException becomes IPWorksException as in
		/// the other methods.
		/// </summary>
		public async Task<string> ExportICS(System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				return await localObj.ExportICSA();
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task GetCalendarOptions(string resourceURI) {
			return this.GetCalendarOptions(resourceURI, System.Threading.CancellationToken.None);
		}
		public async Task GetCalendarOptions(string resourceURI, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.GetCalendarOptionsA(resourceURI);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task GetCalendarReport(string resourceURI) {
			return this.GetCalendarReport(resourceURI, System.Threading.CancellationToken.None);
		}
		public async Task GetCalendarReport(string resourceURI, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.GetCalendarReportA(resourceURI);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task GetEvent(string resourceURI) {
			return this.GetEvent(resourceURI, System.Threading.CancellationToken.None);
		}
		public async Task GetEvent(string resourceURI, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.GetEventA(resourceURI);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task GetFreeBusyReport(string resourceURI) {
			return this.GetFreeBusyReport(resourceURI, System.Threading.CancellationToken.None);
		}
		public async Task GetFreeBusyReport(string resourceURI, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.GetFreeBusyReportA(resourceURI);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task ImportICS(string calendarData) {
			return this.ImportICS(calendarData, System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// calendarData goes to the engine unchanged. A parse failure reported as MailException
		/// becomes IPWorksException.
		/// </summary>
		public async Task ImportICS(string calendarData, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.ImportICSA(calendarData);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Interrupt the current method.
		/// </summary>
		/// <remarks>
		///   This method interrupts the component as soon as it is in an interruptible state.
		///   If the component is in a state where it can be interrupted, Interrupt will return true, otherwise it will return
		///   false. If non-blocking/asynchronous behavior is desired, then set the Timeout to 0 and the method will return
		///   immediately.
		///   
		///   <para>
		///   Interrupt can be called during any long-running method.
		///   After the method is interrupted it will fire an error event with a specific error code.
		///   </para>
		/// </remarks>
		public Task Interrupt() {
			return this.Interrupt(System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// Interrupt waits on the same lock as every other method before it reaches the engine.
		/// </summary>
		public async Task Interrupt(System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.InterruptA();
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task ListCalendars(string baseURL) {
			return this.ListCalendars(baseURL, System.Threading.CancellationToken.None);
		}
		public async Task ListCalendars(string baseURL, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.ListCalendarsA(baseURL);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task LockCalendar(string resourceURI) {
			return this.LockCalendar(resourceURI, System.Threading.CancellationToken.None);
		}
		public async Task LockCalendar(string resourceURI, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.LockCalendarA(resourceURI);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task MoveEvent(string sourceResourceURI, string destinationResourceURI) {
			return this.MoveEvent(sourceResourceURI, destinationResourceURI, System.Threading.CancellationToken.None);
		}
		public async Task MoveEvent(string sourceResourceURI, string destinationResourceURI, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.MoveEventA(sourceResourceURI, destinationResourceURI);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task Reset() {
			return this.Reset(System.Threading.CancellationToken.None);
		}
		/// <summary>
		///   This method resets all internal variables to their default values.
		/// </summary>
		/// <remarks>
		///   This method resets the properties to their default values.
		/// </remarks>
		public async Task Reset(System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.ResetA();
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task SendCustomRequest(string httpMethod, string url, string requestBody) {
			return this.SendCustomRequest(httpMethod, url, requestBody, System.Threading.CancellationToken.None);
		}
		/// <summary>
		///   Sends an arbitrary request to the configured server.
		/// </summary>
		/// <remarks>
		///   This method can be used to send arbitrary HTTP requests to a server. You do not need to set URL.
		///   Instead, you only have to pass the server address and any path information in the url parameter of this method.
		///   For example, "www.server.example/myapp.cgi?parameters". The general syntax for a URL is
		///   "[http://][user:password@]host[:port][/path][?query]".
		///   
		///   <para>
		///   The user field indicates a username. This can be used as an alternative to the Username in the Authorization header. For more information see the Authorization property.
		///   </para>
		/// </remarks>
		public async Task SendCustomRequest(string httpMethod, string url, string requestBody, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.SendCustomRequestA(httpMethod, url, requestBody);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task UnLockCalendar(string resourceURI) {
			return this.UnLockCalendar(resourceURI, System.Threading.CancellationToken.None);
		}
		public async Task UnLockCalendar(string resourceURI, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.UnLockCalendarA(resourceURI);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task UpdateCalendar(string resourceURI, int calIndex) {
			return this.UpdateCalendar(resourceURI, calIndex, System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// calIndex is passed unchecked. Its meaning and range are decided by the engine.
		/// </summary>
		public async Task UpdateCalendar(string resourceURI, int calIndex, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.UpdateCalendarA(resourceURI, calIndex);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task UpdateEvent(string resourceURI) {
			return this.UpdateEvent(resourceURI, System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// Uses the component's current event properties, like CreateEvent.
		/// </summary>
		public async Task UpdateEvent(string resourceURI, System.Threading.CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("CalDAV");
			CalDAVEngine localObj = this.obj;
			if (localObj == null)
				throw new ObjectDisposedException("CalDAV");
			this.RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered)
				objLock.AcquireKey();
			try {
				if (entered)
					localObj.SetCancellationToken(cancellationToken);
				await localObj.UpdateEventA(resourceURI);
				return;
			}
			catch (MailException ex) {
				CheckCancelException(ex);
				throw new IPWorksException(ex, "CalDAV");
			}
			finally {
				if (entered && !disposed)
					localObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Handlers return a Task, and the Fire methods await each one before starting the next.
		/// Handlers for a single firing therefore never overlap.
		/// </summary>
		public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

	}
}
