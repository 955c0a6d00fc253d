/*
 * Wraps a native IMAP client object, obj, in a designer-friendly Component. The constructor
 * creates the client with this instance as its callback target, seeds the client's defaults and
 * settles licensing; after that, properties and operations forward to the client. Most
 * client-backed accessors and operations catch CertificateTools.NativeException and rethrow it as
 * IPWorksException tagged "IMAP", and most operations run RTKCheck before reaching the client.
 * Events travel the other way: a Fire method builds an args object, runs the handlers inline or
 * through InvokeEvent, and copies handler-editable values back into the one-element arrays it
 * received. syncObj is created once and shared by the client and InvokeEvent.
 */
using nsoftware.BribeNex;
using System;
using System.ComponentModel;
using nsoftware.IPWorks;
using System.Runtime.CompilerServices;

namespace nsoftware.IPWorks {
	/// <summary>The IMAP component is used for processing incoming messages.</summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(IMAPExtraValues))]
	public class IMAP : Component, CertificateTools.IMailEvents, CertificateTools.ISslEventListener{
		/// <summary>
		/// Native client that holds the connection, mailbox and message state. It is assigned only
		/// in the constructor, so every accessor and operation below reads and writes through this
		/// one instance, and MyDispose releases it.
		/// </summary>
		private CertificateTools.ImapClient obj;
		/// <summary>
		/// Lock object created before the client and passed to it. InvokeEvent locks it and hands
		/// it to ThreadWaiter.Wait while a posted handler runs, so the same object ties the client
		/// and event marshalling together.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Holds the string given to the constructor or to the RuntimeLicense setter, or the value
		/// fetched lazily by the RuntimeLicense getter; null means nothing has been supplied or
		/// fetched yet. RTKCheck, the LicenseInfo key of Config and the UseFIPSCompliantAPI
		/// handling all read it.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Set by RTKCheck once a check returns without throwing, after which later operations skip
		/// CheckRuntimeLicense. Nothing resets it, so assigning RuntimeLicense after a passed check
		/// does not cause a second check.
		/// </summary>
		private bool rtk_pass;
		/// <summary>
		/// License granted by LicenseManager.Validate on the plain constructor path. It stays null
		/// when a string was passed to the constructor or when the context-swapping path ran, and
		/// MyDispose releases and clears it.
		/// </summary>
		private License lob;
		/// <summary>
		/// When this holds a SynchronizationContext that differs from the one current on the firing
		/// thread, the Fire methods send handler calls through InvokeEvent instead of calling them
		/// inline.
		/// </summary>
		private global::System.Threading.SynchronizationContext invoker;

		/// <summary>
		/// Static token for LicenseManager.LockContext and UnlockContext. UnlockContext must
		/// receive the same object that locked the context, so one shared instance serves every
		/// IMAP object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Checked first by GetHttpContext; when it is null the lookup falls back to
		/// GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// Any exception from the lookup is swallowed and reported as null, and a null result sends
		/// the constructor to the direct LicenseManager.Validate call at its end.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Returns null, so GetHttpContext yields an object only when httpCtx has been set.
		/// </summary>
		private static object GetHttpContextBase()
		{

			return null;
		}
		/// <summary>Creates a new instance of the component, using all default values.</summary>
		public IMAP() : this(null, null) {}
		/// <summary>Creates a new instance of the component with a specific runtime license.</summary>
		public IMAP(string rtk) : this(null, rtk) {}

		/// <summary>Creates a new instance of the component that lives in a particular container.</summary>
		public IMAP(System.ComponentModel.IContainer container) : this(container, null) {}

		/// <summary>Creates a new instance of the component that lives in a particular container with a specific runtime license.</summary>
		public IMAP(System.ComponentModel.IContainer container, string rtk) {
			// The component joins the container before anything else, so the container can dispose
			// it together with its other members.
			if (container != null) container.Add(this);
			try {
				// syncObj must exist before the client is created because the client's constructor
				// receives it.
				syncObj = new object();
				// The client receives this instance, which implements IMailEvents and
				// ISslEventListener, so the client can call back into this object.
				obj = new CertificateTools.ImapClient(this, syncObj);
				obj.SetProductName("IPWorks");
				// The build number passed here is the same one that About and the BuildInfo key of
				// Config return.
				obj.SetBuildNumber("9785");
				// Several of these values match the DefaultValue attributes on the wrapping
				// properties: AutoDecodeParts false, Mailbox "Inbox", Overwrite false, Timeout 60,
				// and empty strings for LocalFile, MailServer, MessageSet, Password, SortCriteria
				// and User. Matching values let the designer treat a fresh component as unchanged
				// and write none of them into generated code.
				obj.SetAuthMechanism(0);
				obj.SetDecodeMessage(false);
				obj.SetLocalFile("");
				obj.SetMailbox("Inbox");
				obj.SetHostName("");
				obj.SetMessageSet("");
				obj.SetOverwriteFiles(false);
				obj.SetPassword("");
				obj.SetSortCriteria("");
				obj.SetSslProviderIndex(0);
				obj.SetSslStartMode(3);
				obj.SetTimeout(60);
				obj.SetUserName("");
			}
			catch (CertificateTools.NativeException e) { }
			// A string supplied by the caller takes precedence. It is stored and checked at once
			// through RTKCheck, and the method returns without consulting LicenseManager, so lob
			// stays null.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
				return;
			}
			// The context-swapping path runs only when GetHttpContext returns an object and
			// LicenseManager reports runtime usage; in every other case construction falls through
			// to the direct Validate call below.
			if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// CurrentContext is process-wide, so the swap is done while holding a lock on the
				// LicenseManager type, which serializes it with any other caller that takes the
				// same lock.
				lock(typeof(LicenseManager))
				{
					LicenseContext oldContext = LicenseManager.CurrentContext;
					try
					{
						// A RuntimeLicenseContext temporarily replaces the current context, and
						// LockContext prevents other code from assigning CurrentContext until the
						// finally block unlocks it.
						LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						// The License returned here is not stored, so lob stays null on this path
						// and MyDispose has nothing of it to release.
						LicenseManager.Validate(typeof(IMAP), this);
						return;
					}
					catch (Exception ex)
					{
						return;
					}
					finally
					{
						// Unlocking has to come before restoring CurrentContext, because assigning
						// CurrentContext while the context is locked by another object throws.
						// Both steps run whether validation succeeded or failed.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldContext;
					}
				}
			}
			// LicenseManager.Validate throws LicenseException when no license can be granted, so
			// construction fails here rather than at the first operation. The granted License is
			// kept so that MyDispose can release it.
			lob = LicenseManager.Validate(typeof(IMAP), this);
		}

		/// <summary>Information about the component. Click to visit the product web page.</summary>
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorks.AboutIMAPTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2026 - www.nsoftware.com")]
		public string About {
			// The getter returns a fixed string and does not touch the client, so reading About
			// never throws.
			get { return "IPWorks 2026 [Build 9785]"; }
			// Assignments are accepted and discarded, so designer-generated code that sets About
			// runs without error and changes nothing.
			set { }
		}

		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A non-empty cached string is returned as is. Otherwise LicenseHelper is asked again
			// on this read and its result is cached in rtk. If that call throws, rtk keeps its old
			// value, and the null-coalescing return turns a null rtk into an empty string, so the
			// getter never returns null.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try { int len = 0; rtk = CertificateTools.LicenseHelper.GetRuntimeLicense(31, typeof(IMAP), ref len); } catch (System.Exception) { }
				return rtk ?? "";
			}
			// Null or empty input leaves rtk unchanged. Assigning "-" clears it: the first test
			// stores "-" because its length is 1, then the second test replaces it with null, so
			// the next read of the getter fetches a value from LicenseHelper.
			set {
				if (value != null && value.Length > 0)
					rtk = value;
				if (value == "-")
					rtk = null;
			}
		}

		/// <summary>
		/// Runs CheckRuntimeLicense with the current rtk at most once per successful check. If the
		/// check throws, rtk_pass stays false and the next operation tries again. Operations call
		/// this outside their try blocks, so an exception from the check reaches the caller without
		/// being converted to IPWorksException.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				CertificateTools.LicenseHelper.CheckRuntimeLicense(31, typeof(IMAP), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// lob is released and then set to null, so a later call does not release it a second time.
		/// The client is disposed afterwards.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// MyDispose runs whether or not disposing is true. The finally block makes sure that
		/// Component's own cleanup in base.Dispose still runs if releasing the license or the
		/// client throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>Fired to indicate changes in the connection state.</summary>
		[Description("Fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		/// <summary>
		/// Every handler delegate below follows this pattern: the sender is this component and the
		/// args are a fresh object built for a single firing.
		/// </summary>
		public delegate void OnConnectionStatusHandler(object sender, IMAPConnectionStatusEventArgs e);
		/// <summary>
		/// Raises OnConnectionStatus with the event name, status code and description exactly as
		/// received. The args are built only when at least one handler is subscribed, so firing
		/// with no subscribers costs a single null check.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				IMAPConnectionStatusEventArgs e = new IMAPConnectionStatusEventArgs();
				// Charset is read from the client on each firing, so the args carry the charset in
				// effect at that moment rather than one captured earlier.
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					// If invoker is set and differs from the current context, the handlers are
					// posted through InvokeEvent, which blocks until they have run; otherwise they
					// run inline on the firing thread. Either way this method returns only after
					// the handlers finish.
					if (invoker != null & invoker != global::System.Threading.SynchronizationContext.Current) InvokeEvent((System.Delegate) OnConnectionStatus, e); 
					else OnConnectionStatus(this, e);
				}
				catch(Exception ex) {
					// A throwing handler does not propagate to the client. Its exception becomes a
					// NativeException with code -1 and a message that names the event,
					// ReportEventError raises it to OnError, and SetEventError hands it to the
					// client.
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}

		/// <summary>This event is fired when the message or the part data finishes transferring.</summary>
		[Description("This event is fired when the message or the part data finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		public delegate void OnEndTransferHandler(object sender, IMAPEndTransferEventArgs e);
		/// <summary>
		/// Raises OnEndTransfer with the direction value received from the caller. Dispatch and
		/// handler-error capture work the same way as in FireConnectionStatus.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null) {
				IMAPEndTransferEventArgs e = new IMAPEndTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				try {
					if (invoker != null & invoker != global::System.Threading.SynchronizationContext.Current) InvokeEvent((System.Delegate) OnEndTransfer, e); 
					else OnEndTransfer(this, e);
				}
				catch(Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}

		/// <summary>Fired when information is available about errors during data delivery.</summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, IMAPErrorEventArgs e);
		/// <summary>
		/// Raises OnError with the code and description received from the caller, using the same
		/// inline-or-posted dispatch as the other events.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				IMAPErrorEventArgs e = new IMAPErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null & invoker != global::System.Threading.SynchronizationContext.Current) InvokeEvent((System.Delegate) OnError, e); 
					else OnError(this, e);
				}
				catch(Exception ex) {
					// Unlike the other Fire methods, a failing Error handler is not passed to
					// ReportEventError, which would call the same OnError handlers again; the
					// failure reaches the client only through SetEventError.
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetEventError(ce);
				}
			}
		}

		/// <summary>This event is fired every time a header line comes in.</summary>
		[Description("This event is fired every time a header line comes in.")]
		public event OnHeaderHandler OnHeader;
		public delegate void OnHeaderHandler(object sender, IMAPHeaderEventArgs e);
		/// <summary>
		/// Raises OnHeader once per call with the field and value strings received from the caller;
		/// nothing is copied back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value) {
			if (OnHeader != null) {
				IMAPHeaderEventArgs e = new IMAPHeaderEventArgs();
				e.Charset = obj.GetCharset();
				e._Field = field;
				e._Value = value;
				try {
					if (invoker != null & invoker != global::System.Threading.SynchronizationContext.Current) InvokeEvent((System.Delegate) OnHeader, e); 
					else OnHeader(this, e);
				}
				catch(Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}

		/// <summary>This event fires whenever responses from the server are received while idling.</summary>
		[Description("This event fires whenever responses from the server are received while idling.")]
		public event OnIdleInfoHandler OnIdleInfo;
		public delegate void OnIdleInfoHandler(object sender, IMAPIdleInfoEventArgs e);
		/// <summary>
		/// Raises OnIdleInfo with the server message. cancel is a one-element array used as an
		/// in/out flag: its first element seeds the args and receives the final value after
		/// dispatch, so the caller can see a handler's decision.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireIdleInfo(string message, bool[] cancel) {
			if (OnIdleInfo != null) {
				IMAPIdleInfoEventArgs e = new IMAPIdleInfoEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
				// Only element 0 is read and later written, so the caller must pass an array of at
				// least one element.
				e._Cancel = cancel[0];
				try {
					if (invoker != null & invoker != global::System.Threading.SynchronizationContext.Current) InvokeEvent((System.Delegate) OnIdleInfo, e); 
					else OnIdleInfo(this, e);
				}
				catch(Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the IdleInfo event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
				// Copied back even when a handler threw. A handler that set cancel to true and
				// then failed still leaves true in cancel[0].
				cancel[0] = e._Cancel;
			}
		}

		/// <summary>Fires before launching a browser with the authorization URL.</summary>
		[Description("Fires before launching a browser with the authorization URL.")]
		public event OnLaunchBrowserHandler OnLaunchBrowser;
		public delegate void OnLaunchBrowserHandler(object sender, IMAPLaunchBrowserEventArgs e);
		/// <summary>
		/// Raises OnLaunchBrowser with the URL and command, each passed as a one-element array.
		/// Handlers may change either value, and whatever the args hold after dispatch is written
		/// back into element 0 of each array.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLaunchBrowser(string[] URL, string[] command) {
			if (OnLaunchBrowser != null) {
				IMAPLaunchBrowserEventArgs e = new IMAPLaunchBrowserEventArgs();
				e.Charset = obj.GetCharset();
				e._URL = URL[0];
				e._Command = command[0];
				try {
					if (invoker != null & invoker != global::System.Threading.SynchronizationContext.Current) InvokeEvent((System.Delegate) OnLaunchBrowser, e); 
					else OnLaunchBrowser(this, e);
				}
				catch(Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the LaunchBrowser event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
				// Both values are written back after the handlers run, including after a handler
				// failure, so a change made before an exception is kept.
				URL[0] = e._URL;
				command[0] = e._Command;
			}
		}

		/// <summary>Fired once for each log message.</summary>
		[Description("Fired once for each log message.")]
		public event OnLogHandler OnLog;
		public delegate void OnLogHandler(object sender, IMAPLogEventArgs e);
		/// <summary>
		/// Raises OnLog with the level, message and log type passed through unchanged; there is no
		/// filtering by level in this method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType) {
			if (OnLog != null) {
				IMAPLogEventArgs e = new IMAPLogEventArgs();
				e.Charset = obj.GetCharset();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				try {
					if (invoker != null & invoker != global::System.Threading.SynchronizationContext.Current) InvokeEvent((System.Delegate) OnLog, e); 
					else OnLog(this, e);
				}
				catch(Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}

		/// <summary>This event fires for each set of access control rights returned by the server.</summary>
		[Description("This event fires for each set of access control rights returned by the server.")]
		public event OnMailboxACLHandler OnMailboxACL;
		public delegate void OnMailboxACLHandler(object sender, IMAPMailboxACLEventArgs e);
		/// <summary>
		/// Raises OnMailboxACL once per call with the mailbox, user and rights strings; no values
		/// are copied back to the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMailboxACL(string mailbox, string user, string rights) {
			if (OnMailboxACL != null) {
				IMAPMailboxACLEventArgs e = new IMAPMailboxACLEventArgs();
				e.Charset = obj.GetCharset();
				e._Mailbox = mailbox;
				e._User = user;
				e._Rights = rights;
				try {
					if (invoker != null & invoker != global::System.Threading.SynchronizationContext.Current) InvokeEvent((System.Delegate) OnMailboxACL, e); 
					else OnMailboxACL(this, e);
				}
				catch(Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the MailboxACL event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}

		/// <summary>This event fires for each mailbox received through the ListMailboxes and ListSubscribedMailboxes methods.</summary>
		[Description("This event fires for each mailbox received through the ListMailboxes and ListSubscribedMailboxes methods.")]
		public event OnMailboxListHandler OnMailboxList;
		public delegate void OnMailboxListHandler(object sender, IMAPMailboxListEventArgs e);
		/// <summary>
		/// Raises OnMailboxList with the mailbox name, separator and flags strings as received;
		/// nothing is parsed or split here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMailboxList(string mailbox, string separator, string flags) {
			if (OnMailboxList != null) {
				IMAPMailboxListEventArgs e = new IMAPMailboxListEventArgs();
				e.Charset = obj.GetCharset();
				e._Mailbox = mailbox;
				e._Separator = separator;
				e._Flags = flags;
				try {
					if (invoker != null & invoker != global::System.Threading.SynchronizationContext.Current) InvokeEvent((System.Delegate) OnMailboxList, e); 
					else OnMailboxList(this, e);
				}
				catch(Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the MailboxList event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}

		/// <summary>This event is fired with information for the messages retrieved by the server.</summary>
		[Description("This event is fired with information for the messages retrieved by the server.")]
		public event OnMessageInfoHandler OnMessageInfo;
		public delegate void OnMessageInfoHandler(object sender, IMAPMessageInfoEventArgs e);
		/// <summary>
		/// Raises OnMessageInfo after copying six values, including the 64-bit size, into the args;
		/// no values are copied back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size) {
			if (OnMessageInfo != null) {
				IMAPMessageInfoEventArgs e = new IMAPMessageInfoEventArgs();
				e.Charset = obj.GetCharset();
				e._MessageId = messageId;
				e._Subject = subject;
				e._MessageDate = messageDate;
				e._From = from;
				e._Flags = flags;
				e._Size = size;
				try {
					if (invoker != null & invoker != global::System.Threading.SynchronizationContext.Current) InvokeEvent((System.Delegate) OnMessageInfo, e); 
					else OnMessageInfo(this, e);
				}
				catch(Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the MessageInfo event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}

		/// <summary>This event is fired for each message part when RetrieveMessageInfo is called.</summary>
		[Description("This event is fired for each message part when RetrieveMessageInfo is called.")]
		public event OnMessagePartHandler OnMessagePart;
		public delegate void OnMessagePartHandler(object sender, IMAPMessagePartEventArgs e);
		/// <summary>
		/// Raises OnMessagePart after copying nine part attributes into the args. No array is
		/// written back, so handlers cannot change what the caller holds.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMessagePart(string partId, long size, string contentType, string fileName, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition) {
			if (OnMessagePart != null) {
				IMAPMessagePartEventArgs e = new IMAPMessagePartEventArgs();
				e.Charset = obj.GetCharset();
				e._PartId = partId;
				e._Size = size;
				e._ContentType = contentType;
				e._FileName = fileName;
				e._ContentEncoding = contentEncoding;
				e._Parameters = parameters;
				e._MultipartMode = multipartMode;
				e._ContentId = contentId;
				e._ContentDisposition = contentDisposition;
				try {
					if (invoker != null & invoker != global::System.Threading.SynchronizationContext.Current) InvokeEvent((System.Delegate) OnMessagePart, e); 
					else OnMessagePart(this, e);
				}
				catch(Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the MessagePart event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}

		/// <summary>This event traces the commands sent to the mail server, and the respective replies.</summary>
		[Description("This event traces the commands sent to the mail server, and the respective replies.")]
		public event OnPITrailHandler OnPITrail;
		public delegate void OnPITrailHandler(object sender, IMAPPITrailEventArgs e);
		/// <summary>
		/// Raises OnPITrail with the direction and the text of each traced line, unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message) {
			if (OnPITrail != null) {
				IMAPPITrailEventArgs e = new IMAPPITrailEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._Message = message;
				try {
					if (invoker != null & invoker != global::System.Threading.SynchronizationContext.Current) InvokeEvent((System.Delegate) OnPITrail, e); 
					else OnPITrail(this, e);
				}
				catch(Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}

		/// <summary>Fired after the server presents its certificate to the client.</summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		public delegate void OnSSLServerAuthenticationHandler(object sender, IMAPSSLServerAuthenticationEventArgs e);
		/// <summary>
		/// Raises OnSSLServerAuthentication. accept works like cancel in FireIdleInfo: accept[0]
		/// seeds the args and receives the decision after dispatch. certEncoded is stored by
		/// reference, not copied, so a handler that changes the array changes the caller's bytes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				IMAPSSLServerAuthenticationEventArgs e = new IMAPSSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null & invoker != global::System.Threading.SynchronizationContext.Current) InvokeEvent((System.Delegate) OnSSLServerAuthentication, e); 
					else OnSSLServerAuthentication(this, e);
				}
				catch(Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
				// Written back even if a handler threw, so an accept value set before the failure
				// is still returned to the caller.
				accept[0] = e._Accept;
			}
		}

		/// <summary>Fired when secure connection progress messages are available.</summary>
		[Description("Fired when secure connection progress messages are available.")]
		public event OnSSLStatusHandler OnSSLStatus;
		public delegate void OnSSLStatusHandler(object sender, IMAPSSLStatusEventArgs e);
		/// <summary>
		/// Raises OnSSLStatus with each progress message as received.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				IMAPSSLStatusEventArgs e = new IMAPSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
				try {
					if (invoker != null & invoker != global::System.Threading.SynchronizationContext.Current) InvokeEvent((System.Delegate) OnSSLStatus, e); 
					else OnSSLStatus(this, e);
				}
				catch(Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}

		/// <summary>This event is fired when the message body or the part data start transferring.</summary>
		[Description("This event is fired when the message body or the part data start transferring.")]
		public event OnStartTransferHandler OnStartTransfer;
		public delegate void OnStartTransferHandler(object sender, IMAPStartTransferEventArgs e);
		/// <summary>
		/// Raises OnStartTransfer with the direction value received from the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null) {
				IMAPStartTransferEventArgs e = new IMAPStartTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				try {
					if (invoker != null & invoker != global::System.Threading.SynchronizationContext.Current) InvokeEvent((System.Delegate) OnStartTransfer, e); 
					else OnStartTransfer(this, e);
				}
				catch(Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}

		/// <summary>This event is fired while the message is transferred from the MailServer .</summary>
		[Description("This event is fired while the message is transferred from the MailServer .")]
		public event OnTransferHandler OnTransfer;
		public delegate void OnTransferHandler(object sender, IMAPTransferEventArgs e);
		/// <summary>
		/// Raises OnTransfer. The byte count, percentage and text come from the caller unchanged;
		/// nothing is computed or clamped in this method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, string text) {
			if (OnTransfer != null) {
				IMAPTransferEventArgs e = new IMAPTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._Text = text;
				try {
					if (invoker != null & invoker != global::System.Threading.SynchronizationContext.Current) InvokeEvent((System.Delegate) OnTransfer, e); 
					else OnTransfer(this, e);
				}
				catch(Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}

		/// <summary>
		/// Raises OnError directly on the current thread, without going through invoker. The code
		/// and description come from the NativeException, which for handler failures carries -1.
		/// This method has no try block, so an exception thrown by an Error handler here escapes
		/// from the catch block of the Fire method that called it.
		/// </summary>
		private void ReportEventError(CertificateTools.NativeException ce) {
			if (OnError != null) {
				IMAPErrorEventArgs e = new IMAPErrorEventArgs();
				e._ErrorCode = ce.GetErrorCode();
				e._Description = ce.GetDescription();
				OnError(this, e);
			}
		}

		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public global::System.Threading.SynchronizationContext InvokeThrough {
			// Both accessors throw IPWorksException on this target, so reading or assigning this
			// property always fails.
			get {
				throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "IMAP");
			}
			set {
				throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "IMAP");
			}
		}

		/// <summary>
		/// Posts the handler call to invoker and holds syncObj while blocking the firing thread
		/// until the posted callback signals completion. A handler exception is raised again on the
		/// firing thread, so the calling Fire method handles it the same way as an inline failure.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			bool finished;
			System.Exception handlerError = null;
			lock (syncObj) {
				finished = false;
				// The flag is set in a finally block so the waiting thread is released even when
				// the handler throws. An exception raised inside the posted callback is kept
				// and rethrown here, in the caller's catch.
				invoker.Post((object obj) => {
					// DynamicInvoke wraps an exception thrown by a handler in a
					// TargetInvocationException, so the catch keeps the inner exception when there
					// is one.
					try { onEventDelegate.DynamicInvoke(new[] { this, onEventArgs }); }
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally { finished = true; }
				}, null);
				// Waiting instead of returning at once matters because the Fire methods read the
				// Cancel, Accept, URL and Command fields right after dispatch. Each round passes
				// syncObj and 10 to ThreadWaiter.Wait until finished becomes true.
				while (!finished) { CertificateTools.ThreadWaiter.Wait(syncObj, 10); }
				if (handlerError != null) throw handlerError;
				}
			}

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// The value lives on the client, not in this wrapper. Unlike most properties here,
			// neither accessor converts NativeException.
			get {
				return obj.GetSyncRoot();
			}
			set {
				obj.SetSyncRoot(value);
			}
		}

		/// <summary>This property includes the authentication mechanism to be used when connecting to the mail server.</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue(IMAPAuthMechanisms.amUserPassword)]
		[Description("This property includes the authentication mechanism to be used when connecting to the mail server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public IMAPAuthMechanisms AuthMechanism {
			// The client stores the mechanism as an int. A C# cast to an enum does no range check,
			// so a number with no named member yields an unnamed IMAPAuthMechanisms value instead
			// of an error.
			get {
				try {
					return (IMAPAuthMechanisms) obj.GetAuthMechanism();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			// The enum is passed to the client as its underlying int; any validation happens in
			// the client.
			set {
				try {
					obj.SetAuthMechanism((int) value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property determines whether or not to automatically decode message parts.</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue(false)]
		[Description("This property determines whether or not to automatically decode message parts.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool AutoDecodeParts {
			// Maps to the client's DecodeMessage setting, and the value passes through unchanged
			// in both directions.
			get {
				try {
					return obj.GetDecodeMessage();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetDecodeMessage(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>Whether the component is connected.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue(false)]
		[Description("Whether the component is connected.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Connected {
			// Read-only view of the client's connection state, fetched from the client on every
			// read.
			get {
				try {
					return obj.IsConnected();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the byte index of the position where the transfer should end.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue(0L)]
		[Description("This property includes the byte index of the position where the transfer should end.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public long EndByte {
			// Backed by the client's PartEnd value; StartByte reads and writes the matching
			// PartStart. Neither accessor checks that the start is below the end.
			get {
				try {
					return obj.GetPartEnd();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetPartEnd(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>A set of properties related to firewall access.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("IMAP")]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			// Each read wraps the client's settings in a new Firewall object, or returns null when
			// the client has none. Two reads therefore give two different wrapper objects.
			get {
				try {
					CertificateTools.FirewallSettings info = obj.GetFirewall();
					return (info == null) ? null : new Firewall(info);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			// Unwrap passes the inner settings object to the client, and assigning null passes
			// null.
			set {
				try {
					obj.SetFirewall(value == null ? null : value.Unwrap());
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}
		/// <summary>
		/// Designer hook following the ShouldSerialize naming rule: Firewall is written to
		/// generated code only when the getter returns an object, and the check calls into the
		/// client each time.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return (this.Firewall != null);
		}

		/// <summary>The current status of the component.</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue(true)]
		[Description("The current status of the component.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Idle {
			// Read from the client's IsIdle on every read; nothing is cached in this wrapper.
			get {
				try {
					return obj.IsIdle();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property indicates the last reply received from the server.</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property indicates the last reply received from the server.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LastReply {
			// Read-only text of the last server reply as held by the client.
			get {
				try {
					return obj.GetLastReply();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the path to a local file for downloading the message body.</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the path to a local file for downloading the message body.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string LocalFile {
			// The path string is passed to the client as is. This wrapper does not check whether
			// the file exists or can be written.
			get {
				try {
					return obj.GetLocalFile();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetLocalFile(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			// Passed to the client unchanged. It is hidden from designer serialization, unlike the
			// other connection settings here.
			get {
				try {
					return obj.GetLocalHost();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the name of the mailbox selected on the server.</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue("Inbox")]
		[Description("This property includes the name of the mailbox selected on the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Mailbox {
			// Starts as "Inbox" because the constructor sets it; the name is passed to the client
			// as given.
			get {
				try {
					return obj.GetMailbox();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetMailbox(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property defines flags in the selected mailbox.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property defines flags in the selected mailbox.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MailboxFlags {
			// Read-only, fetched from the client on each read.
			get {
				try {
					return obj.GetMailboxFlags();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>The property includes the collection of mailboxes listed by the server.</summary>
		[Description("The property includes the collection of mailboxes listed by the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("IMAP")]
		public MailboxList MailboxList {
			// A new MailboxList is built around the client's mailbox collection on every read.
			get {
				try {
					return new MailboxList(obj.GetMailboxes(), true);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the port of the IMAP server (default is 143).</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue(143)]
		[Description("This property includes the port of the IMAP server (default is 143).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MailPort {
			// The constructor sets no port, so the first read returns whatever the client starts
			// with.
			get {
				try {
					return obj.GetPort();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetPort(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the name or address of the mail server (IMAP server).</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the name or address of the mail server (IMAP server).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string MailServer {
			// Maps to the client's host name, which the constructor seeds with an empty string.
			get {
				try {
					return obj.GetHostName();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetHostName(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property provides the raw message content.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[Description("This property provides the raw message content.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] MessageB {
			// Returns whatever GetMessageBytes gives back.
			get {
				try {
					return obj.GetMessageBytes();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			// The input is cloned before it is stored, so later changes to the caller's array do
			// not reach the client; null is passed through as null.
			set {
				try {
					obj.SetMessageBytes((value == null) ? null : (byte[]) value.Clone());
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property provides the raw message content.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property provides the raw message content.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Message {
			// Decodes the same bytes that MessageB exposes, using the client's charset. After
			// MessageB has been set, this getter shows those bytes as text.
			get {
				try {
					return Asn1Support.EncodingHelper.ToText(obj.GetMessageBytes(), obj.GetCharset());
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			// Encodes the text with the charset in effect at the time of assignment and replaces
			// the bytes that MessageB returns.
			set {
				try {
					obj.SetMessageBytes(Asn1Support.EncodingHelper.ToBytes(value, obj.GetCharset()));
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>
		/// Passes the array, offset and length to CopyRange and stores the result. Unlike the other
		/// operations, this method does not call RTKCheck.
		/// </summary>
		public void SetMessage(byte[] value, int offset, int length) {
			try {
				obj.SetMessageBytes(CertificateTools.StringUtil.CopyRange(value, offset, length));
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}
		}

		/// <summary>This property includes the ContentEncoding of the selected message.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the ContentEncoding of the selected message.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageContentEncoding {
			get {
				try {
					return obj.GetContentName();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the ContentType of the message.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the ContentType of the message.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageContentType {
			// Read-only, taken from the client's content type.
			get {
				try {
					return obj.GetContentType();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the total number of messages on the Mailbox .</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue(0)]
		[Description("This property includes the total number of messages on the Mailbox .")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MessageCount {
			// Read-only count kept by the client; it is not computed in this wrapper.
			get {
				try {
					return obj.GetMessageCount();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>The property includes the time the message was created.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("The property includes the time the message was created.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageDate {
			// Returns the client's message date string without any parsing or conversion.
			get {
				try {
					return obj.GetMessageDate();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the time the message was delivered to the mail server.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the time the message was delivered to the mail server.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageDeliveryTime {
			// Backed by the client's InternalDate, which is separate from the value MessageDate
			// reads through GetMessageDate.
			get {
				try {
					return obj.GetInternalDate();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property contains the flags of the current message.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property contains the flags of the current message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageFlags {
			// Returns the client's flags string; the setter stores a new string through SetFlags.
			get {
				try {
					return obj.GetFlags();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetFlags(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the address of the author of the message.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the address of the author of the message.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageFrom {
			get {
				try {
					return obj.GetFrom();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the collection of RFC 822-encoded headers of the message.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[Description("This property includes the collection of RFC 822-encoded headers of the message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public HeaderList MessageHeaders {
			// A new HeaderList is built on every read. Its second argument is false, while the
			// other list wrappers in this class receive true.
			get {
				try {
					return new HeaderList(obj.GetHeaders(), false);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the string version of the RFC 822-encoded headers in the message.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the string version of the RFC 822-encoded headers in the message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageHeadersString {
			// Returns the client's GetHeaderText result.
			get {
				try {
					return obj.GetHeaderText();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			// The assigned text goes to ParseHeaders instead of being stored verbatim, so a later
			// read returns what GetHeaderText produces, and this code does not guarantee that
			// equals the assigned string.
			set {
				try {
					obj.ParseHeaders(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the message identifier of the current message.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the message identifier of the current message.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageId {
			// MessageId reads the client's GetUid, while MessageNetId reads the client's
			// GetMessageId; keep this pairing when editing either property.
			get {
				try {
					return obj.GetUid();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the collection of messages retrieved by RetrieveMessageInfo .</summary>
		[Description("This property includes the collection of messages retrieved by RetrieveMessageInfo .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("IMAP")]
		public MessageInfoList MessageInfo {
			// A new MessageInfoList is built around the client's collection on every read.
			get {
				try {
					return new MessageInfoList(obj.GetMessageInfos(), true);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the unique message identifier of the message being replied to.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the unique message identifier of the message being replied to.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageInReplyTo {
			// Read-only, taken from the client's InReplyTo value.
			get {
				try {
					return obj.GetInReplyTo();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the globally unique identifier of the message.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the globally unique identifier of the message.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageNetId {
			// Read-only; see the note on MessageId for how the two identifiers map onto the
			// client.
			get {
				try {
					return obj.GetMessageId();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes a collection of message parts collected by RetrieveMessageInfo .</summary>
		[Description("This property includes a collection of message parts collected by RetrieveMessageInfo .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("IMAP")]
		public MessagePartList MessageParts {
			// A new MessagePartList is built around the client's part collection on every read.
			get {
				try {
					return new MessagePartList(obj.GetParts(), true);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes a collection of recipients for the current message.</summary>
		[Description("This property includes a collection of recipients for the current message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("IMAP")]
		public MessageRecipientList MessageRecipients {
			// A new MessageRecipientList is built around the client's recipients on every read.
			get {
				try {
					return new MessageRecipientList(obj.GetRecipients(), true);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the email addresses to which replies to the message should be sent.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the email addresses to which replies to the message should be sent.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageReplyTo {
			// Read-only, taken from the client's ReplyTo value.
			get {
				try {
					return obj.GetReplyTo();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the address of the sender of the message.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the address of the sender of the message.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageSender {
			// Read-only, taken from the client's Sender value, which is separate from MessageFrom.
			get {
				try {
					return obj.GetSender();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the set of messages to operate on.</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the set of messages to operate on.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string MessageSet {
			// The set string is stored on the client without any parsing in this wrapper; the
			// constructor seeds it as empty.
			get {
				try {
					return obj.GetMessageSet();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetMessageSet(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the size of the selected message.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue(0L)]
		[Description("This property includes the size of the selected message.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public long MessageSize {
			// A 64-bit value read from the client, so sizes above the int range are kept.
			get {
				try {
					return obj.GetMessageSize();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the subject of the message.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the subject of the message.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageSubject {
			get {
				try {
					return obj.GetSubject();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the body of the retrieved message.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the body of the retrieved message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageText {
			// Reads and writes the client's message text as a string. This is separate from the
			// byte-based MessageB and Message accessors.
			get {
				try {
					return obj.GetMessageText();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetMessageText(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>The OAuth settings.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("IMAP")]
		[Description("The OAuth settings.")]
		[ReadOnly(true)]
		public MailOAuthSettings OAuth {
			// There is no setter. Each read wraps the client's extension data in a new
			// MailOAuthSettings, or returns null when the client has none, so settings can only be
			// reached through the returned wrapper.
			get {
				try {
					CertificateTools.OAuthTokens info = obj.GetExtensionData();
					return (info == null) ? null : new MailOAuthSettings(info);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}
		/// <summary>
		/// Returns false, so the designer never writes OAuth into generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeOAuth() {
			return false;
		}

		/// <summary>This property indicates whether or not the component should overwrite files during transfer.</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue(false)]
		[Description("This property indicates whether or not the component should overwrite files during transfer.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Overwrite {
			// Maps to the client's OverwriteFiles flag, which the constructor sets to false.
			get {
				try {
					return obj.GetOverwriteFiles();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetOverwriteFiles(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the password to be used to authenticate to the MailServer .</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the password to be used to authenticate to the MailServer .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Password {
			// The value is stored on the client as given; the constructor seeds it with an empty
			// string.
			get {
				try {
					return obj.GetPassword();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetPassword(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>When set to True, the message Seen flag is not changed during reading.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue(false)]
		[Description("When set to True, the message Seen flag is not changed during reading.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool PeekMode {
			// Maps to the client's UsePeek flag.
			get {
				try {
					return obj.GetUsePeek();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetUsePeek(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the number of new messages in the Mailbox .</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue(0)]
		[Description("This property includes the number of new messages in the Mailbox .")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int RecentMessageCount {
			// Read-only count kept by the client.
			get {
				try {
					return obj.GetRecentCount();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property sorts criteria to use for message retrieval operations.</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property sorts criteria to use for message retrieval operations.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string SortCriteria {
			// The criteria string is passed to the client unchanged; the constructor seeds it as
			// empty.
			get {
				try {
					return obj.GetSortCriteria();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetSortCriteria(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
		[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("IMAP")]
		public Certificate SSLAcceptServerCert {
			// Each read wraps the client's stored certificate in a new Certificate object, or
			// returns null when none is set.
			get {
				try {
					CertificateTools.Certificate2 info = obj.GetAcceptServerCert();
					return (info == null) ? null : new Certificate(info);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			// Unwrap passes the inner certificate to the client, and assigning null passes null.
			set {
				try {
					obj.SetAcceptServerCert(value == null ? null : value.Unwrap());
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}
		/// <summary>
		/// SSLAcceptServerCert is written to generated code only when one is set; the check reads
		/// it from the client.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return (this.SSLAcceptServerCert != null);
		}

		/// <summary>The certificate to be used during Secure Sockets Layer (SSL) negotiation.</summary>
		[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("IMAP")]
		public Certificate SSLCert {
			// Each read wraps the client's SSL certificate in a new Certificate object, or returns
			// null.
			get {
				try {
					CertificateTools.Certificate2 info = obj.GetSslCert();
					return (info == null) ? null : new Certificate(info);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetSslCert(value == null ? null : value.Unwrap());
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}
		/// <summary>
		/// SSLCert is written to generated code only when the getter returns a certificate.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return (this.SSLCert != null);
		}

		/// <summary>This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue(false)]
		[Description("This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SSLEnabled {
			// Reads and writes the client's SslEnabled flag directly.
			get {
				try {
					return obj.GetSslEnabled();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetSslEnabled(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue(IMAPSSLProviders.sslpAutomatic)]
		[Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public IMAPSSLProviders SSLProvider {
			// The client stores the provider as an index, which the constructor sets to 0; the
			// cast to the enum does no range check.
			get {
				try {
					return (IMAPSSLProviders) obj.GetSslProviderIndex();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			// The enum is passed to the client as its underlying int.
			set {
				try {
					obj.SetSslProviderIndex((int) value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>The server certificate for the last established connection.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("IMAP")]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			// Each read wraps the certificate the client holds from its last connection, or
			// returns null.
			get {
				try {
					CertificateTools.Certificate2 info = obj.GetServerCert();
					return (info == null) ? null : new Certificate(info);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}
		/// <summary>
		/// Returns false, so this read-only value, which the client sets per connection, never
		/// appears in generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}

		/// <summary>This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue(IMAPSSLStartModes.sslNone)]
		[Description("This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public IMAPSSLStartModes SSLStartMode {
			// The client stores the mode as an int; the cast to the enum does no range check, and
			// the setter passes the underlying int back.
			get {
				try {
					return (IMAPSSLStartModes) obj.GetSslStartMode();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetSslStartMode((int) value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the byte index of the position where the transfer should start.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue(0L)]
		[Description("This property includes the byte index of the position where the transfer should start.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public long StartByte {
			// Backed by the client's PartStart value; see EndByte for the other end of the range.
			get {
				try {
					return obj.GetPartStart();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetPartStart(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>The timeout for the component.</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue(60)]
		[Description("The timeout for the component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout {
			// The constructor sets this to 60. No range check happens in this wrapper.
			get {
				try {
					return obj.GetTimeout();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetTimeout(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>If True, this property indicates whether permanent message identifiers are used instead of the default temporary identifiers.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue(false)]
		[Description("If True, this property indicates whether permanent message identifiers are used instead of the default temporary identifiers.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool UIDMode {
			// Maps to the client's UseUid flag.
			get {
				try {
					return obj.GetUseUid();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetUseUid(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the UIDValidity parameter sent from the server in response to SelectMailbox command.</summary>
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the UIDValidity parameter sent from the server in response to SelectMailbox command.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string UIDValidity {
			// Read-only string taken from the client.
			get {
				try {
					return obj.GetUidValidity();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>This property includes the username used to authenticate to the MailServer .</summary>
		[Browsable(true)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the username used to authenticate to the MailServer .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string User {
			// Maps to the client's user name, which the constructor seeds with an empty string.
			get {
				try {
					return obj.GetUserName();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
			set {
				try {
					obj.SetUserName(value);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "IMAP");
				}
			}
		}

		/// <summary>
		/// The flags are passed as an argument here, unlike UnsetMessageFlags and
		/// ResetMessageFlags, which take none and rely on state the client already holds.
		/// </summary>
		public void AddMessageFlags(string flags) {
			RTKCheck();
			try {
				obj.AddFlags(flags);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's Append with no arguments, so everything it uses must already be held
		/// by the client.
		/// </summary>
		public void AppendToMailbox() {
			RTKCheck();
			try {
				obj.Append();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's Check after RTKCheck.
		/// </summary>
		public void CheckMailbox() {
			RTKCheck();
			try {
				obj.Check();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's Close after RTKCheck.
		/// </summary>
		public void CloseMailbox() {
			RTKCheck();
			try {
				obj.Close();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Four exact, case-sensitive keys and one case-insensitive prefix are handled locally.
		/// They return before RTKCheck and never reach the client. Every other string runs through
		/// RTKCheck and then the client's Config.
		/// </summary>
		public string Config(string configurationString) {
			if (configurationString == "NodeID") {
				return CertificateTools.NodeIdProvider.GetNodeId();
			}
			else if (configurationString == "BuildInfo") {
				// Returns a fixed string that matches the build number passed to the client in the
				// constructor.
				return "26.0.9785";
			}
			else if (configurationString == "MajorVersion") {
				return "26";
			}
			else if (configurationString == "LicenseInfo") {
				// Passes the current rtk, which may be null, to LicenseHelper together with this
				// type.
				return CertificateTools.LicenseHelper.GetLicenseInfo(31, typeof(IMAP), rtk, "");
			}
			else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.OrdinalIgnoreCase)) {
				// Everything after the prefix goes to SetEditionAndPlatform. For
				// "SetEditionAndPlat=abc" the argument is "abc", and the method returns an empty
				// string.
				CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// For " usefipscompliantapi=1" the trimmed, case-insensitive prefix matches, and '='
			// sits at index 20 of the untrimmed string, which is greater than 0, so
			// ApplyFipsSetting runs with rtk. The string is then still forwarded to the client
			// below.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase) && configurationString.IndexOf('=') > 0) CertificateTools.LicenseHelper.ApplyFipsSetting(rtk);
			RTKCheck();
			try {
				return obj.Config(configurationString);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's OnConnected with no arguments, so the client works from settings
		/// stored on it earlier.
		/// </summary>
		public void Connect() {
			RTKCheck();
			try {
				obj.OnConnected();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's CopyMessages with no arguments; the messages and destination come
		/// from client state.
		/// </summary>
		public void CopyToMailbox() {
			RTKCheck();
			try {
				obj.CopyMessages();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Takes no name argument; the client's CreateMailbox works from its own state.
		/// </summary>
		public void CreateMailbox() {
			RTKCheck();
			try {
				obj.CreateMailbox();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's DeleteMessages2 with no arguments.
		/// </summary>
		public void DeleteFromMailbox() {
			RTKCheck();
			try {
				obj.DeleteMessages2();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's DeleteMailbox with no arguments.
		/// </summary>
		public void DeleteMailbox() {
			RTKCheck();
			try {
				obj.DeleteMailbox();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Passes the user string to the client's DeleteAcl unchanged.
		/// </summary>
		public void DeleteMailboxACL(string user) {
			RTKCheck();
			try {
				obj.DeleteAcl(user);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's Logout2. Like every operation, it passes through RTKCheck first.
		/// </summary>
		public void Disconnect() {
			RTKCheck();
			try {
				obj.Logout2();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's DoEvents after RTKCheck.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				obj.DoEvents();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's Examine2 with no arguments.
		/// </summary>
		public void ExamineMailbox() {
			RTKCheck();
			try {
				obj.Examine2();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's Expunge with no arguments.
		/// </summary>
		public void ExpungeMailbox() {
			RTKCheck();
			try {
				obj.Expunge();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's GetAcl2. The method returns nothing itself.
		/// </summary>
		public void GetMailboxACL() {
			RTKCheck();
			try {
				obj.GetAcl2();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Goes through RTKCheck like every other operation, so on an instance whose check has not
		/// yet passed, the check runs before the client is reached.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
			try {
				obj.Interrupt();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's List with no arguments.
		/// </summary>
		public void ListMailboxes() {
			RTKCheck();
			try {
				obj.List();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's ListSubscribed with no arguments.
		/// </summary>
		public void ListSubscribedMailboxes() {
			RTKCheck();
			try {
				obj.ListSubscribed();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Returns the client's EncodeString result for the given string, with no further
		/// processing here.
		/// </summary>
		public string LocalizeDate(string dateTime) {
			RTKCheck();
			try {
				return obj.EncodeString(dateTime);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}
		}

		/// <summary>
		/// Calls the client's MoveMessages2 with no arguments.
		/// </summary>
		public void MoveToMailbox() {
			RTKCheck();
			try {
				obj.MoveMessages2();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's Noop2 after RTKCheck.
		/// </summary>
		public void Noop() {
			RTKCheck();
			try {
				obj.Noop2();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Passes the new name to the client's Rename; the current name comes from client state.
		/// </summary>
		public void RenameMailbox(string newName) {
			RTKCheck();
			try {
				obj.Rename(newName);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's ResetState. The licensing fields rtk, rtk_pass and lob are not
		/// touched.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.ResetState();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's SetMessageFlags with no arguments.
		/// </summary>
		public void ResetMessageFlags() {
			RTKCheck();
			try {
				obj.SetMessageFlags();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's FetchHeaders2 with no arguments.
		/// </summary>
		public void RetrieveMessageHeaders() {
			RTKCheck();
			try {
				obj.FetchHeaders2();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's FetchMessageInfo with no arguments.
		/// </summary>
		public void RetrieveMessageInfo() {
			RTKCheck();
			try {
				obj.FetchMessageInfo();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Passes the part id to the client's DownloadPart unchanged.
		/// </summary>
		public void RetrieveMessagePart(string partId) {
			RTKCheck();
			try {
				obj.DownloadPart(partId);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Passes the part id to the client's StoreMimeHeaders unchanged.
		/// </summary>
		public void RetrieveMessagePartHeaders(string partId) {
			RTKCheck();
			try {
				obj.StoreMimeHeaders(partId);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's DownloadMessage with no arguments.
		/// </summary>
		public void RetrieveMessageText() {
			RTKCheck();
			try {
				obj.DownloadMessage();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// The criteria string is forwarded to the client's Search without changes.
		/// </summary>
		public void SearchMailbox(string searchCriteria) {
			RTKCheck();
			try {
				obj.Search(searchCriteria);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's Select with no arguments.
		/// </summary>
		public void SelectMailbox() {
			RTKCheck();
			try {
				obj.Select();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// The command string is forwarded to SendRawCommand without changes in this wrapper.
		/// </summary>
		public void SendCommand(string command) {
			RTKCheck();
			try {
				obj.SendRawCommand(command);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Passes the user and rights strings to the client's SetAcl unchanged.
		/// </summary>
		public void SetMailboxACL(string user, string rights) {
			RTKCheck();
			try {
				obj.SetAcl(user, rights);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// The stream is adapted with ByteStream.FromStream and handed to the client. This wrapper
		/// does not read, seek or dispose it.
		/// </summary>
		public void SetMessageStream(System.IO.Stream messageStream) {
			RTKCheck();
			try {
				obj.SetStream(Asn1Support.ByteStream.FromStream(messageStream));
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's StartIdle after RTKCheck.
		/// </summary>
		public void StartIdle() {
			RTKCheck();
			try {
				obj.StartIdle();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's StopIdle after RTKCheck.
		/// </summary>
		public void StopIdle() {
			RTKCheck();
			try {
				obj.StopIdle();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's Subscribe2 with no arguments.
		/// </summary>
		public void SubscribeMailbox() {
			RTKCheck();
			try {
				obj.Subscribe2();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's RemoveFlags with no arguments, unlike AddMessageFlags.
		/// </summary>
		public void UnsetMessageFlags() {
			RTKCheck();
			try {
				obj.RemoveFlags();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}

		/// <summary>
		/// Calls the client's Unsubscribe with no arguments.
		/// </summary>
		public void UnsubscribeMailbox() {
			RTKCheck();
			try {
				obj.Unsubscribe();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "IMAP");
			}

		}


	}

}
