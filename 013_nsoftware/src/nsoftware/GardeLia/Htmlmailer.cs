/*
 * Wraps one engine object as a designer-aware component that composes and sends HTML mail. The
 * constructor builds the engine, handing it this wrapper and a shared monitor, applies defaults,
 * and then checks a license by one of three routes. Properties and methods forward to the engine,
 * and engine errors of type EngineException2 come back out as GardeLiaHtmlmailerException. The
 * public Fire methods turn calls into events: each one builds event args, calls handlers either
 * inline or through the InvokeThrough context, and sends any handler exception on to OnError and
 * to the engine. The methods check the runtime key before their first engine call; the properties
 * do not.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Threading;
using FtpClient;

namespace nsoftware.GardeLia {
	/// <summary>
	/// Every member forwards to the obj field and keeps no state of its own apart from license data
	/// and the invoker. LicenseProvider names the type that LicenseManager.Validate consults for
	/// this class in the constructor's fallback branch.
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(HtmlmailerExtraValues))]
	public class Htmlmailer : Component, FtpClient.IHtmlmailerBase, FtpClient.IComponentControl {
		/// <summary>
		/// Static, so all instances share it. It is the key given to LockContext and then
		/// UnlockContext. LicenseManager only unlocks with the same object that locked it, so both
		/// calls must use this one instance.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		#region Initialization

		/// <summary>
		/// The engine holds all message, connection and SSL state. Some accessors cast it to
		/// SmtpMailer, ConnectionBase, ITimeoutControl or ISyncRootProvider, so the engine instance
		/// must be all of these types.
		/// </summary>
		private FtpClient.MimeMessage obj;
		/// <summary>
		/// Created before obj and passed into the engine's constructor, so the engine and
		/// InvokeEvent use the same monitor. The SyncRoot setter does not replace this field.
		/// </summary>
		private object syncObj;
			
		/// <summary>
		/// Static and not assigned anywhere in this class, so GetHttpContext falls through to
		/// GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Returns httpCtx if it is set, and otherwise the base lookup. An exception from the
		/// lookup turns into null, so the constructor's HTTP-context branch runs only when a
		/// non-null object comes back.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// As written this returns null, so GetHttpContext gives null unless httpCtx holds a value.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// With no arguments there is no container and no runtime key. A null key sends the
		/// constructor down one of the LicenseManager branches instead of RTKCheck.
		/// </summary>
		public Htmlmailer()
			: this(null, null) {}
		
		/// <summary>
		/// A non-null key, even an empty one, makes the constructor verify it at once through
		/// RTKCheck.
		/// </summary>
		public Htmlmailer(string rtk)
			: this(null, rtk) {}

		/// <summary>
		/// The component is added to the container and licensed through LicenseManager, as with the
		/// parameterless form.
		/// </summary>
		public Htmlmailer(IContainer container)
			: this(container, null) {}


		/// <summary>
		/// The runtime key. It is set by the constructor or the RuntimeLicense setter, filled in on
		/// demand by the RuntimeLicense getter, and read by RTKCheck, Config("LicenseInfo") and the
		/// FIPS check in Config.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Becomes true after the first VerifyRuntimeLicense call that does not throw, and nothing
		/// here resets it. A key assigned later through RuntimeLicense is therefore not verified
		/// again.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Holds the License returned by LicenseManager.Validate in the last constructor branch
		/// only; the other two branches leave it null. MyDispose disposes it and sets it to null.
		/// </summary>
		private System.ComponentModel.License lob;

		/// <summary>
		/// Steps run in this order: register with the container, build the engine, set defaults,
		/// then license. Every later accessor needs obj, so the engine must exist before any
		/// property is touched.
		/// </summary>
		public Htmlmailer(System.ComponentModel.IContainer container, string rtk) {
			// Registered first. Disposing the container then calls Dispose on this component,
			// which reaches MyDispose.
			if (container != null) 
				container.Add((System.ComponentModel.IComponent) this);

			// A single try covers engine creation and all the defaults. An EngineException2 thrown
			// at any step is swallowed, and the defaults after that step are not applied.
			try {
				// Must be assigned before the next line, because the engine constructor receives
				// it.
				syncObj = new object();
				// The engine receives this wrapper, which implements the engine's component
				// interfaces, together with the shared monitor.
				obj = new FtpClient.MimeMessage(this, syncObj);
				obj.SetProductName("GardeLia");
				obj.SetBuildVersion("8648");
				//default values
				obj.OnStateChanged(0);
				// Each default written here matches the DefaultValue attribute of the property
				// that wraps the same engine setter. For example, BCc is "", ParseHTML is true and
				// Timeout is 60, so the designer leaves those properties unserialized when they
				// are unchanged. The OnStateChanged(0) call just above is the same call the
				// AuthMechanism setter makes.
				obj.SetBccHeader("");
				((FtpClient.SmtpMailer)obj).SetCcHeader("");
				// SetReturnReceiptTo is the setter that DeliveryNotificationTo writes through.
				obj.SetReturnReceiptTo("");
				obj.SetSender("");
				obj.SetImportance(0);
				((FtpClient.SmtpMailer)obj).SetServer("");
				// SetBodyFromText backs MessageHTML, and the SetBodyText call on the next line
				// backs MessageText.
				obj.SetBodyFromText("");
				obj.SetBodyText("");
				// HTML parsing starts on, which matches ParseHTML's DefaultValue(true).
				obj.SetUseHtmlMode(true);
				obj.SetPriority(0);
				// ReadReceiptTo writes through this setter.
				obj.SetDispositionNotificationTo("");
				obj.SetReplyTo("");
				obj.SetToHeader("");
				obj.SetSensitivity(0);
				// SSLProvider and SSLStartMode both start from the engine value 0.
				obj.SetSSLProvider(0);
				obj.SetSSLStartMode(0);
				obj.SetSubject("");
				// Matches Timeout's DefaultValue(60).
				obj.SetTimeout(60);
				//end default values
			} catch (FtpClient.EngineException2) {
			}

			if ((object) rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
				// CurrentContext is process-wide. Locking on the LicenseManager type stops two
				// instances built at the same time from swapping it over each other in this
				// branch.
				lock (typeof(LicenseManager)) {
					// The context is saved here so the finally block can put it back after
					// validation.
					LicenseContext licenseContext = LicenseManager.CurrentContext;
					try {
						// For the duration of Validate, a RuntimeLicenseContext replaces the
						// caller's context.
						LicenseManager.CurrentContext = new FtpClient.RuntimeLicenseContext();
						// While locked, any attempt to set CurrentContext throws, so no other code
						// can change the context while Validate runs.
						LicenseManager.LockContext(licenseManagerLock);
						// The returned License is discarded and the empty catch swallows any
						// failure. This branch never stops construction, and lob stays null.
						LicenseManager.Validate(typeof(Htmlmailer), this);
					} catch (Exception) {
					} finally {
						// Unlock must come before the restore on the next line. Setting
						// CurrentContext while it is still locked throws
						// InvalidOperationException, and the caller's context would stay replaced.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = licenseContext;
					}
				}
			} else
				this.lob = LicenseManager.Validate(typeof (Htmlmailer), this);
		}

		#endregion


		#region GardeLia Version (Read-only Property)

		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[DefaultValue("GardeLia 2022 - www.nsoftware.com")]
		[Editor("nsoftware.GardeLia.AboutHtmlmailerTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About
		{
			// A fixed string. The setter ignores its value, so the designer can show and assign
			// the property without effect.
			get { return "GardeLia 2022 [Build 8648]"; }
			set { }
		}

		#endregion

		#region RuntimeLicense

		/// <summary>
		/// Hidden from the property grid but serialized as content, so a key that has been entered
		/// is written into designer code.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		public string RuntimeLicense {
			get {
				// A non-empty stored key is returned directly. Otherwise the key is fetched once
				// from LicenseHelper2 and cached in rtk.
				if (this.rtk != null &&  this.rtk.Length > 0)
					return this.rtk;
				else {
					try {
						// The status that GetRuntimeLicense writes back through ref is not used.
						int _rtkStat = 0;
						this.rtk = LicenseHelper2.GetRuntimeLicense(42, typeof(Htmlmailer), ref _rtkStat);
					} catch (Exception) { }
					// If the lookup threw or returned null, callers get "" instead of null.
					return this.rtk != null ? this.rtk : "";
				}
			}
			set
			{
				// Null and "" are ignored. Any other value replaces the key. For example, "-" is
				// first stored here and then cleared to null on the next line, so the next read
				// looks the key up again.
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Verifies the key once for each instance. If VerifyRuntimeLicense throws, rtk_pass stays
		/// false, the next call tries again, and the exception reaches the caller as it was thrown.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				LicenseHelper2.VerifyRuntimeLicense(42, typeof(Htmlmailer), rtk);
				rtk_pass = true;
			}
		}
		#endregion

		
		
		#region Dispose

		/// <summary>
		/// lob is set to null after disposal so that a later Dispose call skips it.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (this.obj != null)
				this.obj.Dispose();
		}

		/// <summary>
		/// The finally block makes sure Component.Dispose runs even if engine disposal throws. That
		/// call removes the component from its site's container and raises Disposed.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			try
			{
				MyDispose();
			}
			finally
			{
				base.Dispose( disposing );
			}
		}

		#endregion

		#region Events

		// Events
		public delegate void OnConnectionStatusHandler(object sender, HtmlmailerConnectionStatusEventArgs e);
		/// <summary>
		/// Every Fire method follows the same pattern. With no subscribers it returns at once.
		/// Otherwise it builds args carrying the engine's charset and calls handlers inline or
		/// through InvokeEvent. A handler exception is wrapped with code -1 and passed to
		/// ReportEventError and then to obj.ReportError.
		/// </summary>
		[Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;

		/// <summary>
		/// Passes the connection event name, status code and description through unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				HtmlmailerConnectionStatusEventArgs e = new HtmlmailerConnectionStatusEventArgs();
				e.Charset = this.obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					// The two contexts are compared by reference. A caller already running on the
					// invoker's context calls the handler directly, instead of posting work to its
					// own context and then waiting for it.
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
						InvokeEvent(OnConnectionStatus, e);
					} else
						OnConnectionStatus(this, e);
				}
				catch (Exception ex) {
					// The original exception becomes the inner exception, and its message is added
					// to the text.
					FtpClient.EngineException2 ipwex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					// OnError is raised first, then the engine is told about the error.
					ReportEventError(ipwex);
					obj.ReportError(ipwex);
				}

			}
		}

		public delegate void OnEndTransferHandler(object sender, HtmlmailerEndTransferEventArgs e);
		[Description("Fired when the message text completes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;

		/// <summary>
		/// Raised with the transfer direction, once the message text has finished transferring.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null) {
				HtmlmailerEndTransferEventArgs e = new HtmlmailerEndTransferEventArgs();
				e.Charset = this.obj.GetCharset();
				e._Direction = direction;
				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
						InvokeEvent(OnEndTransfer, e);
					} else
						OnEndTransfer(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 ipwex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(ipwex);
					obj.ReportError(ipwex);
				}

			}
		}

		public delegate void OnErrorHandler(object sender, HtmlmailerErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		/// <summary>
		/// Unlike the other Fire methods, the catch here skips ReportEventError. A throwing OnError
		/// handler therefore does not raise OnError again; the engine alone is told.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				HtmlmailerErrorEventArgs e = new HtmlmailerErrorEventArgs();
				e.Charset = this.obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
						InvokeEvent(OnError, e);
					} else
						OnError(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 ipwex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.ReportError(ipwex);
				}
			}
		}

		public delegate void OnPITrailHandler(object sender, HtmlmailerPITrailEventArgs e);
		[Description("Traces the commands sent to the mail server, and the respective replies.")]
		public event OnPITrailHandler OnPITrail;

		/// <summary>
		/// Each command sent and each reply received arrives with its direction, so handlers can
		/// log the exchange with the server.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message) {
			if (OnPITrail != null) {
				HtmlmailerPITrailEventArgs e = new HtmlmailerPITrailEventArgs();
				e.Charset = this.obj.GetCharset();
				e._Direction = direction;
				e._Message = message;
				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
						InvokeEvent(OnPITrail, e);
					} else
						OnPITrail(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 ipwex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
					ReportEventError(ipwex);
					obj.ReportError(ipwex);
				}

			}
		}

		public delegate void OnSSLServerAuthenticationHandler(object sender, HtmlmailerSSLServerAuthenticationEventArgs e);
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				HtmlmailerSSLServerAuthenticationEventArgs e = new HtmlmailerSSLServerAuthenticationEventArgs();
				e.Charset = this.obj.GetCharset();
				// The raw encoded certificate bytes, stored as the same array instance that was
				// passed in.
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// This is read only when there are subscribers. An empty array throws
				// IndexOutOfRangeException here, before any handler runs.
				e._Accept = accept[0];
				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
						InvokeEvent(OnSSLServerAuthentication, e);
					} else
						OnSSLServerAuthentication(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 ipwex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(ipwex);
					obj.ReportError(ipwex);
				}
				// The write-back comes after the catch. When a handler throws, the value that was
				// in the args at that point is still returned.
				accept[0] = e._Accept;
			}
		}

		public delegate void OnSSLStatusHandler(object sender, HtmlmailerSSLStatusEventArgs e);
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;

		/// <summary>
		/// Passes each progress message of the secure connection through unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				HtmlmailerSSLStatusEventArgs e = new HtmlmailerSSLStatusEventArgs();
				e.Charset = this.obj.GetCharset();
				e._Message = message;
				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
						InvokeEvent(OnSSLStatus, e);
					} else
						OnSSLStatus(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 ipwex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(ipwex);
					obj.ReportError(ipwex);
				}

			}
		}

		public delegate void OnStartTransferHandler(object sender, HtmlmailerStartTransferEventArgs e);
		[Description("Fired when the message text starts transferring.")]
		public event OnStartTransferHandler OnStartTransfer;

		/// <summary>
		/// Raised with the transfer direction, as transfer of the message text begins.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null) {
				HtmlmailerStartTransferEventArgs e = new HtmlmailerStartTransferEventArgs();
				e.Charset = this.obj.GetCharset();
				e._Direction = direction;
				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
						InvokeEvent(OnStartTransfer, e);
					} else
						OnStartTransfer(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 ipwex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(ipwex);
					obj.ReportError(ipwex);
				}

			}
		}

		public delegate void OnTransferHandler(object sender, HtmlmailerTransferEventArgs e);
		[Description("Fired while the message text gets transferred to MailServer .")]
		public event OnTransferHandler OnTransfer;

		/// <summary>
		/// Progress event. bytesTransferred is a long, so counts past int range pass through;
		/// percentDone and the text chunk are passed as given.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null) {
				HtmlmailerTransferEventArgs e = new HtmlmailerTransferEventArgs();
				e.Charset = this.obj.GetCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				// The args keep a reference to the caller's byte array and do not copy it.
				e._TextB = text;
				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
						InvokeEvent(OnTransfer, e);
					} else
						OnTransfer(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 ipwex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(ipwex);
					obj.ReportError(ipwex);
				}

			}
		}
		
		/// <summary>
		/// Raises OnError on the current thread, with no InvokeThrough marshalling and no try
		/// block, and leaves Charset unset. If the OnError handler itself throws, that exception
		/// leaves the Fire method's catch block and obj.ReportError is skipped.
		/// </summary>
		private void ReportEventError(FtpClient.EngineException2 ce) {
			if (OnError != null) {
				HtmlmailerErrorEventArgs e = new HtmlmailerErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetDescription();
				OnError(this, e);
			}
		}

		#endregion

		#region SyncRoot
		/// <summary>
		/// Both accessors go through the engine. Assigning a value does not change syncObj, so
		/// InvokeEvent keeps locking the monitor created in the constructor.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			get {
				return ((FtpClient.ISyncRootProvider) this.obj).GetSyncRoot();
			}
			set {
				this.obj.SetSyncRoot(value);
			}
		}
		#endregion
		
		#region InvokeThrough
		
		/// <summary>
		/// Null, the default, runs handlers on whichever thread raises the event. A non-null
		/// context makes Fire methods called from any other context marshal through InvokeEvent.
		/// </summary>
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Read by every Fire method and by InvokeEvent.
		/// </summary>
		private SynchronizationContext invoker = null;

		/// <summary>
		/// syncObj is held for the whole round trip, so only one marshalled event per component is
		/// in flight at a time. The handler is posted, and the calling thread waits on syncObj and
		/// checks the finished flag after each wait. Inside the lambda, the obj parameter is the
		/// Post state, null here, and hides the engine field.
		/// </summary>
		void InvokeEvent(Delegate onEventDelegate, Object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				invoker.Post(delegate(Object obj) {
					try {
						// DynamicInvoke wraps a handler's exception in TargetInvocationException.
						// The catch unwraps it with InnerException, so the caller sees the
						// handler's own exception.
						onEventDelegate.DynamicInvoke(new Object[] { this, onEventArgs });
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						// Set in finally so the waiting loop ends even when the handler throws.
						// The exception itself is kept and rethrown below, so it reaches the
						// catch blocks in the Fire methods.
						finished = true;
					}
				}, null);
				while (!finished) FtpClient.ThreadWaiter2.Wait(syncObj, 10);
				// Rethrown on the raising thread so that the Fire method's catch wraps it and
				// reports it as it would for an inline call.
				if (handlerError != null) throw handlerError;
			}
		}
		
		#endregion


		#region Properties

		/// <summary>
		/// Every property accessor converts EngineException2 into GardeLiaHtmlmailerException and
		/// lets other exceptions through. None of them calls RTKCheck. This getter casts the
		/// engine's int to the enum, and the setter passes the int to OnStateChanged.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Description("This property is used when connecting to the mail server.")]
		[Category("HTMLMailer")]
		[DefaultValue(HtmlmailerAuthMechanisms.amUserPassword)]
		public HtmlmailerAuthMechanisms AuthMechanism {
			get {
				try { return (HtmlmailerAuthMechanisms) obj.GetAuthMechanism();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.OnStateChanged((int) value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		#region Attachments

		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		[Description("This property contains paths of the files to attach to the message.")]
		[Category("HTMLMailer")]
		[Browsable(false)]
		public FileAttachmentList Attachments {
			get {
				// Each read wraps the engine's data in a new FileAttachmentList, so two reads
				// return different instances. The property has no setter.
				try { return new FileAttachmentList( obj.GetHeadersString() , false);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}
		#endregion

		[Description("A comma separated list of addresses for blind carbon copies (optional).")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string BCc {
			get {
				try { return obj.GetBccHeader();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetBccHeader(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}


		[Description("A comma separated list of addresses for carbon copies (optional).")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string Cc {
			get {
				try { return obj.GetCcHeader();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { ((FtpClient.SmtpMailer)obj).SetCcHeader(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}


		[Browsable(false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Category("HTMLMailer")]
		[Description("Used to send additional commands directly to the server.")]
		[DefaultValue("")]
		[Obsolete("Please use the SendCommand method instead.")]
		public string Command {
			// The getter always returns "". Assigning sends the value at once through
			// SendCustomCommand, while SendCommand uses SendRawCommand.
			get {
				try { return ""; }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SendCustomCommand(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		[Description("This shows whether the component is connected.")]
		[Browsable(false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Category("HTMLMailer")]
		[DefaultValue(false)]
		public bool Connected {
			get {
				try { return obj.GetConnected();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			// Assigning goes straight to the engine's SetConnected. Unlike the Connect and
			// Disconnect methods, it does not run RTKCheck first.
			set {
				try { obj.SetConnected(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		[Description("Email address to which to send a delivery notification.")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string DeliveryNotificationTo {
			get {
				try { return obj.GetReturnReceiptTo();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetReturnReceiptTo(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		#region Firewall
		
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		[Description("A set of properties related to firewall access.")]
		[Category("HTMLMailer")]
		[Browsable(true)]
		public Firewall Firewall {
			get {
				// Each read wraps the engine's settings in a new Firewall, or returns null when
				// the engine has none. The setter unwraps the value and passes null through as
				// null.
				try { FtpClient.FirewallSettings ret = obj.GetFirewall(); return ret != null ? new Firewall(ret) : null;  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try {   obj.SetFirewall(value != null ? value.Unwrap() : null);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			// The designer writes Firewall only when this read returns non-null, and each check
			// reads it from the engine again.
			return this.Firewall != null;
		}
		#endregion

		[Description("The email address of the sender (required).")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string From {
			get {
				try { return obj.GetSender();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetSender(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		[Description("This property includes the path to a local HTML file.")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string HTMLFile {
			get {
				try { return obj.GetBodyFilePath();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetAuthUser(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		/// <summary>
		/// Read-only. It reports the engine's IsIdle result at the moment of the call.
		/// </summary>
		[Description("The current status of the component.")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Category("HTMLMailer")]
		[DefaultValue(true)]
		[ReadOnly(true)]
		public bool Idle {
			get {
				try { return obj.IsIdle();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		#region Images

		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		[Description("This property includes the embedded images in the HTML message.")]
		[Category("HTMLMailer")]
		[Browsable(true)]
		public HTMLImageList Images {
			get {
				// A new HTMLImageList wrapper over the engine's image data is built on every read.
				try { return new HTMLImageList( obj.GetImages() , false);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}
		#endregion

		[Description("Importance of the mail message (optional).")]
		[Category("HTMLMailer")]
		[DefaultValue(HtmlmailerImportances.miUnspecified)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public HtmlmailerImportances Importance {
			get {
				try { return (HtmlmailerImportances) obj.GetImportance();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetImportance((int) value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}


		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Description("The last reply from the server.")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LastReply {
			get {
				// The engine is cast to ConnectionBase to get the last server reply.
				try { return ((FtpClient.ConnectionBase) obj).GetLastReply();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		public string LocalHost {
			get {
				try { return obj.GetLocalAddress();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetLocalAddress(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Description("The server port for SMTP (default 25).")]
		[Category("HTMLMailer")]
		[DefaultValue(25)]
		public int MailPort {
			// The getter reads GetServerPort, and the setter writes through the SmtpMailer cast.
			get {
				try { return obj.GetServerPort();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { ((FtpClient.SmtpMailer)obj).SetPort(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		[Description("The name or address of a mail server (mail relay).")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string MailServer {
			get {
				try { return obj.GetLocalHost();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { ((FtpClient.SmtpMailer)obj).SetServer(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Description("Date of the mail message (optional).")]
		[Category("HTMLMailer")]
		[DefaultValue("*")]
		public string MessageDate {
			get {
				try { return obj.GetDateHeader();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetDateHeader(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		[Description("This property includes the HTML version of the message.")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string MessageHTML {
			get {
				try { return obj.GetPlainTextBody();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetBodyFromText(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}


		[Browsable(false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Description("The Message Identifier for the message.")]
		[Category("HTMLMailer")]
		[DefaultValue("*")]
		public string MessageId {
			get {
				try { return obj.GetMessageId();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetMessageId(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}
		[Description("The collection of recipients of the message.")]
		[Category("HTMLMailer")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public MessageRecipientList MessageRecipients {
			get {
				// A new wrapper is built on every read, like Attachments and Images.
				try { return new MessageRecipientList( obj.GetRecipients() , false);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		[Description("This property includes the plaintext version of the message.")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string MessageText {
			get {
				try { return obj.GetBodyText();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetBodyText(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}


		[Browsable(false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Description("An RFC 822 compliant string consisting of extra headers.")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		public string OtherHeaders {
			get {
				try { return obj.GetOtherHeaders();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetOtherHeaders(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		/// <summary>
		/// DefaultValue(true) matches the SetUseHtmlMode(true) call in the constructor.
		/// </summary>
		[Description("This property controls the behavior of the MessageHTML property.")]
		[Category("HTMLMailer")]
		[DefaultValue(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public bool ParseHTML {
			get {
				try { return obj.GetUseHtmlMode();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetUseHtmlMode(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		/// <summary>
		/// Serialization is Hidden, so the designer does not write this value into generated code.
		/// User is handled the same way.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Description("A password for logon to the MailServer .")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		public string Password {
			get {
				try { return obj.GetAuthPassword();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { ((FtpClient.SmtpMailer)obj).SetAuthPassword(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}


		[Description("Priority of the mail message (optional).")]
		[Category("HTMLMailer")]
		[DefaultValue(HtmlmailerPriorities.epUnspecified)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public HtmlmailerPriorities Priority {
			get {
				try { return (HtmlmailerPriorities) obj.GetPriority();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetPriority((int) value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		[Description("Email address to send a read receipt to.")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string ReadReceiptTo {
			get {
				try { return obj.GetDispositionNotificationTo();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetDispositionNotificationTo(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}


		[Description("A mail address to which to reply (optional).")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string ReplyTo {
			get {
				try { return obj.GetReplyTo();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetReplyTo(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}


		[Description("A comma separated list of addresses for destinations (required).")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string SendTo {
			get {
				try { return obj.GetToHeader();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetToHeader(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		[Description("Sensitivity of the mail message (optional).")]
		[Category("HTMLMailer")]
		[DefaultValue(HtmlmailerSensitivities.esUnspecified)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public HtmlmailerSensitivities Sensitivity {
			get {
				try { return (HtmlmailerSensitivities) obj.GetSensitivity();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetSensitivity((int) value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		#region SSLAcceptServerCert

		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Category("HTMLMailer")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Certificate SSLAcceptServerCert {
			get {
				// Each read wraps the engine's handle in a new Certificate, or returns null when
				// the engine has none. SSLCert and SSLServerCert behave the same way.
				try { FtpClient.CertificateHandle ret = obj.GetSSLAcceptServerCert(); return ret != null ? new Certificate(ret) : null;  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetSSLAcceptServerCert(value != null ? value.Unwrap() : null);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			// The accepted certificate is serialized only when the engine has one.
			return SSLAcceptServerCert != null;
		}
		#endregion

		#region SSLCert

		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("The certificate to be used during SSL negotiation.")]
		[Category("HTMLMailer")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Certificate SSLCert {
			get {
				try { FtpClient.CertificateHandle ret = obj.GetSSLCert(); return ret != null ? new Certificate(ret) : null;  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetSSLCert(value != null ? value.Unwrap() : null);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			// The same rule as SSLAcceptServerCert: serialized only when non-null.
			return SSLCert != null;
		}
		#endregion

		[Description("This specifies the SSL/TLS implementation to use.")]
		[Category("HTMLMailer")]
		[DefaultValue(HtmlmailerSSLProviders.sslpAutomatic)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public HtmlmailerSSLProviders SSLProvider {
			get {
				try { return (HtmlmailerSSLProviders) obj.GetSSLProvider();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetSSLProvider((int) value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		#region SSLServerCert

		[Description("The server certificate for the last established connection.")]
		[Category("HTMLMailer")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			get {
				try { FtpClient.CertificateHandle ret = obj.GetSSLServerCert(); return ret != null ? new Certificate(ret) : null;  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			// Always false. The certificate comes from the last connection, so it is not written
			// into designer code.
			return false;
		}
		#endregion

		[Description("Determines how the component starts the SSL negotiation.")]
		[Category("HTMLMailer")]
		[DefaultValue(HtmlmailerSSLStartModes.sslAutomatic)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public HtmlmailerSSLStartModes SSLStartMode {
			get {
				try { return (HtmlmailerSSLStartModes) obj.GetSSLStartMode();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetSSLStartMode((int) value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		[Description("The subject of the mail message (optional).")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string Subject {
			get {
				try { return obj.GetSubject();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetSubject(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		[Description("A timeout for the component.")]
		[Category("HTMLMailer")]
		[DefaultValue(60)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public int Timeout {
			get {
				// The getter reads through ITimeoutControl, and the setter calls the engine
				// directly. 60 is applied by the constructor.
				try { return ((FtpClient.ITimeoutControl) obj).GetTimeout();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { obj.SetTimeout(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Description("A user identifier to login as in the MailServer .")]
		[Category("HTMLMailer")]
		[DefaultValue("")]
		public string User {
			get {
				try { return obj.GetAuthUser();  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
			set {
				try { ((FtpClient.SmtpMailer)obj).SetAuthUser(value);  }
				catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
			}
		}



		#endregion
	
		#region Methods
		/// <summary>
		/// Each public method checks the licence first, then converts engine errors into
		/// GardeLiaHtmlmailerException, so callers only see that exception type from the engine.
		/// </summary>
		public void AddAttachment(string fileName) {
			// RTKCheck runs outside the try, so a license failure reaches the caller without being
			// converted into GardeLiaHtmlmailerException.
			RTKCheck();
			try {
				obj.AddAttachment(fileName);
			} catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
		}


		/// <summary>
		/// Calls the engine's LoadBody.
		/// </summary>
		public void CalcMessageText() {
			RTKCheck();
			try {
				obj.LoadBody();
			} catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
		}


		/// <summary>
		/// The four fixed names match exactly and with case: "NodeID" returns at once, but "nodeid"
		/// goes on to the engine. None of the four runs RTKCheck. A null argument skips every test
		/// and reaches RTKCheck and then ProcessSetting.
		/// </summary>
		public string Config(string configurationString) {
			if (configurationString == "NodeID") return FtpClient.NodeIdentity.GetNodeId();
			else if (configurationString == "BuildInfo") return "22.0.8648";
			else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return LicenseHelper2.GetLicenseInfo(42, typeof(Htmlmailer), rtk, "");
			else if ((configurationString != null) && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				// Triggered only for assignments. " usefipscompliantapi=true" matches, since
				// leading space and case are ignored and '=' follows position 0, while
				// "UseFIPSCompliantAPI" with no '=' does not. Any exception from this check is not
				// converted.
				LicenseHelper2.CheckFipsLicense(rtk);
			}
			RTKCheck();
			try {
				// After the license checks, the engine interprets the string and returns its
				// result.
				return obj.ProcessSetting(configurationString);
			} catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
		}


		/// <summary>
		/// Connects through the engine.
		/// </summary>
		public void Connect() {
			RTKCheck();
			try {
				obj.Connect();
			} catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
		}


		/// <summary>
		/// Disconnects through the engine.
		/// </summary>
		public void Disconnect() {
			RTKCheck();
			try {
				obj.Disconnect();
			} catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
		}

		/// <summary>
		/// Calls ProcessEvents through the ITimeoutControl cast.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				((FtpClient.ITimeoutControl)obj).ProcessEvents();
			} catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
		}

		/// <summary>
		/// Calls the engine's Stop.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
			try {
				obj.Stop();
			} catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
		}

		/// <summary>
		/// Passes queueDir to SendQueuedFiles through the SmtpMailer cast.
		/// </summary>
		public void ProcessQueue(string queueDir) {
			RTKCheck();
			try {
				((FtpClient.SmtpMailer)obj).SendQueuedFiles(queueDir);
			} catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
		}


		/// <summary>
		/// Passes queueDir to the engine and returns the string that QueueMessage produces.
		/// </summary>
		public string Queue(string queueDir) {
			RTKCheck();
			try {
				return obj.QueueMessage(queueDir);
			} catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
		}


		/// <summary>
		/// Calls ResetSession.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.ResetSession();
			} catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
		}

		/// <summary>
		/// Calls ResetMessage.
		/// </summary>
		public void ResetHeaders() {
			RTKCheck();
			try {
				obj.ResetMessage();
			} catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
		}


		/// <summary>
		/// Sends the message through SendMessage.
		/// </summary>
		public void Send() {
			RTKCheck();
			try {
				obj.SendMessage();
			} catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
		}


		/// <summary>
		/// Sends the text through SendRawCommand on the SmtpMailer cast, unlike the obsolete
		/// Command setter.
		/// </summary>
		public void SendCommand(string command) {
			RTKCheck();
			try {
				((FtpClient.SmtpMailer)obj).SendRawCommand(command);
			} catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
		}


		public void SetMessageHTMLStream(Stream messageStream) {
			RTKCheck();
			try {
				// Only a FtpClient.MessageStream, or null, passes this cast. Any other Stream
				// throws InvalidCastException, which is not EngineException2 and so reaches the
				// caller unconverted.
				obj.QueueMessageStream((FtpClient.MessageStream)messageStream);
			} catch (FtpClient.EngineException2 e) { throw new GardeLiaHtmlmailerException(e); }
		}
 
	
		#endregion
	}
}
