/*
 * Wraps one FtpClient.SmtpMailer engine, held in obj, as a designer-ready SMTP component: message,
 * address, security and connection properties read and write engine state, and the action methods
 * forward to engine calls. A license is validated in the constructor, and RTKCheck runs before
 * each action method and before Config passes a setting to the engine. The engine receives this
 * component and syncObj when it is built. The public but hidden Fire methods turn raw values into
 * event-args objects and call the attached handlers, either directly or through the InvokeThrough
 * context via InvokeEvent. A handler exception is reported through OnError and passed to the
 * engine's HandleEventError. Disposing releases the license object and then the engine.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;


namespace nsoftware.GardeLia
{
	/// <summary>
	/// LicenseProviderAttribute tells System.ComponentModel.LicenseManager to use SmtpExtraValues
	/// when Validate is called for Smtp, as the constructor does. DefaultEvent names OnTransfer as
	/// the event a designer opens first.
	/// </summary>
	[LicenseProvider(typeof(SmtpExtraValues))]
	[DefaultEvent("OnTransfer")]
	public class Smtp : System.ComponentModel.Component, FtpClient.IEngineComponent, FtpClient.IComponentControl
	{
		#region CheckLicenseMethod
		/// <summary>
		/// Lock key passed to LicenseManager.LockContext and UnlockContext. The context can only be
		/// unlocked with the same object that locked it, so it must be a single shared instance.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Nothing in this class assigns httpCtx, so it stays null unless assigned elsewhere, and
		/// GetHttpContext then depends on GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;
		
		//---- These methods can be changed to better fit license
		//		checking requirements for the particular application.
		private static object GetHttpContext() {
		  // Any exception is turned into null, so callers see "no context" rather than an error
		  // and the constructor falls to its last licensing branch.
		  try 
      		{
      			// With httpCtx null and GetHttpContextBase returning null, this returns null and
      			// the constructor's runtime-context branch is skipped.
      			return httpCtx ?? GetHttpContextBase();
      		} 
      		catch 
      		{ 
      			// Must be runnning on the client; no http context.
      			return null; 
      		}
		}

		/// <summary>
		/// Returns null, which makes GetHttpContext return null whenever httpCtx is also null.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}
		//---- End optionally modifiable methods ----

		public Smtp() : this(null, null) {}

		/// <summary>
		/// Passing a non-null rtk makes the main constructor check that key directly, so
		/// LicenseManager.Validate is skipped.
		/// </summary>
		public Smtp(string rtk) : this(null, rtk) {}

		public Smtp(System.ComponentModel.IContainer container) : this(container, null) {}

		/// <summary>
		/// Set only after LicenseHelper2.CheckRuntimeKey returns without throwing. After that,
		/// RTKCheck does nothing for the rest of this instance's life.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Builds and seeds the engine first, then picks one of three license paths. An explicit
		/// rtk is checked through RTKCheck. A non-null HTTP context at runtime gets validation
		/// under a temporary RuntimeLicenseContext. Otherwise plain LicenseManager.Validate is
		/// used, and the License it returns is kept in lob.
		/// </summary>
		public Smtp(System.ComponentModel.IContainer container, string rtk) {
		// Adding to the container ties this component to the container's lifetime, so disposing
		// the container calls Dispose(true) here.
		if (container != null)
			container.Add(this);
		// An EngineException2 thrown while building or seeding the engine is caught and dropped.
		// Construction still goes on to the license step.
		try {
			// syncObj is given to the engine and also locked by InvokeEvent, so the engine and the
			// event marshalling share one monitor.
			syncObj = new object();
			obj = new FtpClient.SmtpMailer(this, syncObj);
			obj.SetProductName("GardeLia");
			obj.SetBuildNumber("8648");
			// This is the same engine call the AuthMechanism setter makes, so it seeds that
			// setting with 0.
			obj.OnStateChanged(0);
			obj.SetBccHeader("");
			obj.SetCcHeader("");
			obj.SetReturnReceiptTo("");
			obj.SetSender("");
			obj.SetImportance(0);
			obj.SetServer("");
			obj.SetBodyText("");
			obj.SetPriority(0);
			obj.SetDispositionNotificationTo("");
			obj.SetReplyTo("");
			obj.SetReturnPath("");
			obj.SetToHeader("");
			obj.SetSensitivity(0);
			obj.SetSslProvider(0);
			obj.SetSslStartMode(0);
			obj.SetSubject("");
			// 60 matches the DefaultValue(60) declared on the Timeout property, so a designer sees
			// the initial timeout as unchanged.
			obj.SetTimeout(60);
		} catch (FtpClient.EngineException2 e) {
		}
		// An explicit key passed to the constructor is stored before checking, so RuntimeLicense
		// and Config("LicenseInfo") later report the same key.
		if (rtk != null) {
			this.rtk = rtk;
RTKCheck();		}
		else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
		{
			// Locking on the LicenseManager type makes two threads of this code take turns while
			// they swap the process-wide CurrentContext.
			lock(typeof(System.ComponentModel.LicenseManager))
			{
				// Saved so the finally block can put back whatever license context the host had
				// before.
				System.ComponentModel.LicenseContext savedLicenseContext = System.ComponentModel.LicenseManager.CurrentContext;
				try{
					// LicenseManager.Validate consults CurrentContext, so the swap has to happen
					// before the Validate call below.
					System.ComponentModel.LicenseManager.CurrentContext = new FtpClient.RuntimeLicenseContext();
					// While the context is locked, other code cannot change
					// LicenseManager.CurrentContext until UnlockContext is called with
					// licenseManagerLock.
					System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
					// The returned License is not kept in lob on this path, and any exception from
					// validation is dropped by the catch below.
					System.ComponentModel.LicenseManager.Validate(typeof(Smtp), this);
				}
				catch(System.Exception ex1){
				}
				finally
				{
					// Unlocking has to come before the restore on the next line. LicenseManager
					// refuses to set CurrentContext while a context lock is held, so restoring
					// first would throw.
					System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
					System.ComponentModel.LicenseManager.CurrentContext = savedLicenseContext;
				}
			}
		}
		else {
			// LicenseManager.Validate throws LicenseException when no valid license is found, so
			// this path can make construction fail. On success, the License is kept so MyDispose
			// can dispose it.
			lob = System.ComponentModel.LicenseManager.Validate(typeof(Smtp), this);
		}
		}

		/// <summary>
		/// License returned by the last constructor branch, or null on the other branches. It is
		/// disposed and cleared in MyDispose.
		/// </summary>
		private System.ComponentModel.License lob;
		#endregion
		#region RuntimeLicenseProperty
		[System.ComponentModel.Category("SMTP")]
		[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A non-empty stored key is returned as is. Otherwise a key is fetched from
			// LicenseHelper2 and cached in rtk.
			get {
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				else {
					// Any failure to obtain a key is dropped, leaving rtk as it was, so the getter
					// never throws.
					try {
    int rtk_c = 0;
						// rtk_c is passed by reference but not read afterwards in this getter.
						rtk = FtpClient.LicenseHelper2.GetRuntimeKey(23, typeof(Smtp), ref rtk_c);
					} catch (System.Exception e) {
					}
				// Null becomes "", so the getter returns a string even when no key could be
				// obtained.
				return rtk ?? "";
				}
			}
			// Null and "" are ignored and keep the current key. "-" is first stored by the test
			// above and then cleared to null by the test below. For example, setting "-" leaves
			// rtk null, and the next get tries LicenseHelper2 again.
			set {
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				// rtk set to null makes the getter's next call fetch a fresh key instead of
				// returning a cached one.
				if (value == "-") rtk = null;
			}
		}
		/// <summary>
		/// Called at the start of each action method and before Config passes a setting to the
		/// engine, so the key is checked lazily on first use as well as in the constructor when one
		/// was supplied.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				// If this throws, rtk_pass stays false and the same check runs again on the next
				// call.
				FtpClient.LicenseHelper2.CheckRuntimeKey(23, typeof(Smtp), rtk);
				// Set after a passing check, so later calls skip LicenseHelper2 entirely.
				rtk_pass = true;
			}
		}
		#endregion
	#region IDisposable Support
	/// <summary>
	/// Releases the license first, then the engine. lob is cleared so a second Dispose does not
	/// dispose it again.
	/// </summary>
	private void MyDispose() {
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		// obj is not set to null afterwards, so a second MyDispose calls obj.Dispose again.
		if (obj != null)
			obj.Dispose();
	}
	
	/// <summary>
	/// Called by Component.Dispose() and by an owning container, with disposing true in both cases.
	/// The finalizer path calls it with false.
	/// </summary>
	protected override void Dispose(bool disposing) {
		try {
			MyDispose();
		} finally {
			// In a finally, so base cleanup (container removal, Disposed event) still runs if
			// MyDispose throws.
			base.Dispose(disposing);
		}
	}
	#endregion

		#region Member Fields and Types

		/// <summary>
		/// The engine that holds all SMTP state. Every property and action method in this class
		/// reads or writes through it.
		/// </summary>
		private FtpClient.SmtpMailer obj;
		/// <summary>
		/// Shared monitor created in the constructor. It is handed to the engine and locked in
		/// InvokeEvent.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key. It is set by the constructor, the RuntimeLicense setter or getter,
		/// and is read by RTKCheck and Config.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Target context for event handlers, set through InvokeThrough. Null means handlers always
		/// run on the calling thread.
		/// </summary>
		private System.Threading.SynchronizationContext invoker;


		#endregion

		#region Constructors

		#endregion

		#region Properties

		[System.ComponentModel.DefaultValue("GardeLia 2022 - www.nsoftware.example")]
		[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
		[System.ComponentModel.ParenthesizePropertyName(true)]
		[System.ComponentModel.Editor("nsoftware.GardeLia.AboutSmtpTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			get { 
				// Returns a constant string. The About setter below discards any value, so nothing
				// here depends on state.
				return "GardeLia 2022 [Build 8648]";
			}
			// Accepts and ignores a value, so a designer can write the property without effect.
			set { }
		}
		

		/// <summary>
		///   Fires when the connection either succeeds or fails.
		/// </summary>
		[Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		public delegate void OnConnectionStatusHandler(object sender, SmtpConnectionStatusEventArgs e);
		/// <summary>
		/// Does nothing when no handler is attached. Otherwise it builds the args with the engine's
		/// current charset and calls the handlers, going through InvokeEvent only when
		/// InvokeThrough is set and differs from the current SynchronizationContext. This shape
		/// repeats in each Fire method below.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (OnConnectionStatus != null) {
				SmtpConnectionStatusEventArgs e = new SmtpConnectionStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					// The reference check avoids posting to the same context the caller already
					// runs on. InvokeEvent waits for the posted callback to finish, so posting to
					// the caller's own context could wait on itself.
					if (invoker != null && !Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnConnectionStatus, e);
					}else OnConnectionStatus(this, e);
				}
				catch (System.Exception ex) {
					// A handler exception is wrapped with code -1 and the handler's message. The
					// original exception is kept as the inner cause.
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					// Reports the failure to OnError handlers before the engine sees it. It is
					// called on the current thread, not through InvokeThrough.
					ReportEventError(cex);
					// The engine is told about the handler failure after OnError has been raised.
					obj.HandleEventError(cex);
				}
			}
		}
		

		/// <summary>
		///   Fired when the message text completes transferring.
		/// </summary>
		[Description("Fired when the message text completes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		public delegate void OnEndTransferHandler(object sender, SmtpEndTransferEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction)
		{
			if (OnEndTransfer != null) {
				SmtpEndTransferEventArgs e = new SmtpEndTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				try {
					if (invoker != null && !Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnEndTransfer, e);
					}else OnEndTransfer(this, e);
				}
				catch (System.Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(cex);
					obj.HandleEventError(cex);
				}
			}
		}
		

		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, SmtpErrorEventArgs e);
		/// <summary>
		/// Unlike the other Fire methods, a handler exception here is not passed to
		/// ReportEventError. That call would invoke the same OnError handlers that just threw.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (OnError != null) {
				SmtpErrorEventArgs e = new SmtpErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && !Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnError, e);
					}else OnError(this, e);
				}
				catch (System.Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					// The engine is still told, so an OnError handler failure is handled like
					// other handler failures apart from the OnError report.
					obj.HandleEventError(cex);
				}
			}
		}
		

		/// <summary>
		///   Fired for every email address returned by the server when the Expand method is called.
		/// </summary>
		/// <remarks>
		///   This event is fired for every email address returned by the server when the 'expansion' operation
		///   (Expand).
		/// </remarks>
		[Description("Fired for every email address returned by the server when the Expand method is called.")]
		public event OnExpandHandler OnExpand;
		public delegate void OnExpandHandler(object sender, SmtpExpandEventArgs e);
		/// <summary>
		/// Raised once per call, with one address in each args object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExpand(string address)
		{
			if (OnExpand != null) {
				SmtpExpandEventArgs e = new SmtpExpandEventArgs();
				e.Charset = obj.GetCharset();
				e._Address = address;
				try {
					if (invoker != null && !Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnExpand, e);
					}else OnExpand(this, e);
				}
				catch (System.Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Expand event handler: " + ex.Message);
					ReportEventError(cex);
					obj.HandleEventError(cex);
				}
			}
		}
		

		/// <summary>
		///   Traces the commands sent to the mail server, and the respective replies.
		/// </summary>
		/// <remarks>
		///   The PITrail event traces the communication between the component and the mail server.  It is useful for debugging
		///   purposes, but may also be used to leave an audit trail of the actual commands sent to the server and the server
		///   replies.
		/// </remarks>
		[Description("Traces the commands sent to the mail server, and the respective replies.")]
		public event OnPITrailHandler OnPITrail;
		public delegate void OnPITrailHandler(object sender, SmtpPITrailEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message)
		{
			if (OnPITrail != null) {
				SmtpPITrailEventArgs e = new SmtpPITrailEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._Message = message;
				try {
					if (invoker != null && !Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnPITrail, e);
					}else OnPITrail(this, e);
				}
				catch (System.Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
					ReportEventError(cex);
					obj.HandleEventError(cex);
				}
			}
		}
		

		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		/// <remarks>
		///   This event is fired by the component during the SSL negotiation, after the server presents the client
		///   with its certificate.  The CertEncoded, CertSubject, CertIssuer, and Status parameters show the details
		///   of the server certificate.  The Accept parameter may be set to true to accept the server certificate,
		///   or to false if the server certificate should be rejected.
		/// </remarks>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		public delegate void OnSSLServerAuthenticationHandler(object sender, SmtpSSLServerAuthenticationEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (OnSSLServerAuthentication != null) {
				SmtpSSLServerAuthenticationEventArgs e = new SmtpSSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// The caller's current decision is visible to handlers, so a handler that does not
				// touch Accept leaves it unchanged.
				e._Accept = accept[0];
				try {
					if (invoker != null && !Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnSSLServerAuthentication, e);
					}else OnSSLServerAuthentication(this, e);
				}
				catch (System.Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(cex);
					obj.HandleEventError(cex);
				}
			// This runs after the catch, so whatever Accept held when a handler threw is still
			// written back to the caller's array.
			accept[0] = e._Accept;
			}
		}
		

		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		/// <remarks>
		///   The event is fired for informational and logging purposes only.  It traces the flow of the
		///   SSL handshake.
		/// </remarks>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		public delegate void OnSSLStatusHandler(object sender, SmtpSSLStatusEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
		{
			if (OnSSLStatus != null) {
				SmtpSSLStatusEventArgs e = new SmtpSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
				try {
					if (invoker != null && !Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnSSLStatus, e);
					}else OnSSLStatus(this, e);
				}
				catch (System.Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(cex);
					obj.HandleEventError(cex);
				}
			}
		}
		

		/// <summary>
		///   Fired when the message text starts transferring.
		/// </summary>
		[Description("Fired when the message text starts transferring.")]
		public event OnStartTransferHandler OnStartTransfer;
		public delegate void OnStartTransferHandler(object sender, SmtpStartTransferEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction)
		{
			if (OnStartTransfer != null) {
				SmtpStartTransferEventArgs e = new SmtpStartTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				try {
					if (invoker != null && !Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnStartTransfer, e);
					}else OnStartTransfer(this, e);
				}
				catch (System.Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(cex);
					obj.HandleEventError(cex);
				}
			}
		}
		

		/// <summary>
		///   Fired while the message text gets transferred to MailServer .
		/// </summary>
		[Description("Fired while the message text gets transferred to MailServer .")]
		public event OnTransferHandler OnTransfer;
		public delegate void OnTransferHandler(object sender, SmtpTransferEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (OnTransfer != null) {
				SmtpTransferEventArgs e = new SmtpTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				try {
					if (invoker != null && !Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnTransfer, e);
					}else OnTransfer(this, e);
				}
				catch (System.Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(cex);
					obj.HandleEventError(cex);
				}
			}
		}
		/// <summary>
		/// Setting a context routes every Fire method's handler calls through InvokeEvent whenever
		/// they are raised on a different context. Setting null makes them always run directly.
		/// </summary>
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value;}
		}
		/// <summary>
		/// Raises OnError with the wrapped exception's code and description. The args here get no
		/// Charset, unlike those built in FireError.
		/// </summary>
		private void ReportEventError(FtpClient.EngineException2 ce)
		{
			if (OnError != null) {
				SmtpErrorEventArgs e = new SmtpErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetDescription();

				// Called directly, not through InvokeEvent, so it runs on whatever thread reported
				// the failure.
				OnError(this, e);
			}
		}

		/// <summary>
		/// Posts the handler call to the InvokeThrough context and blocks until it has run, so the
		/// calling thread sees handlers as synchronous. An exception thrown inside the posted
		/// callback is rethrown here.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
		{
			// Holding syncObj means only one marshalled event at a time is in flight from this
			// component. The engine shares this monitor.
			lock (syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				// Post queues the callback asynchronously. The loop below turns this into a wait,
				// because Post itself returns before the handler runs.
				invoker.Post(delegate(object state) {
					try {
						// DynamicInvoke wraps a handler's exception in TargetInvocationException,
						// which is why the catch unwraps InnerException when present.
						onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
					}
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally {	
						// Set in finally, so the wait loop ends whether the handler returns or
						// throws.
						finished = true;
					}
				}, null);
				// Polls in 10 ms steps until the posted callback sets finished. A context that
				// never runs posted work would keep this thread here.
				while(!finished) {
					FtpClient.ThreadWaiter2.Wait(syncObj, 10);
				}
				// Rethrown on the calling thread, where the Fire method's catch wraps and reports
				// it.
				if (handlerError != null) throw handlerError;
			}	
		}


		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// The getter and setter both delegate to the engine, so the sync root lives in the
			// engine and not in this component.
			get{ return ((FtpClient.ISyncRootProvider) obj).GetSyncRoot();}
			set{ obj.SetSyncRoot(value);} 
		}

		/// <summary>
		///   A switch allowing the component to use ESMTP features (Extended SMTP).
		/// </summary>
		[DefaultValue(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SMTP")]
		[Description("This property is a switch allowing the component to use ESMTP features (Extended SMTP).")]
		public bool AllowExtensions {
			// Only EngineException2 is converted to GardeLiaSmtpException. Every other exception
			// from the engine reaches the caller unchanged, and all property accessors below
			// follow this pattern.
			get {
				try {
					return obj.GetUseEhlo();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetUseEhlo(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   This property is used when connecting to the mail server.
		/// </summary>
		[DefaultValue(SmtpAuthMechanisms.amUserPassword)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("This property is used when connecting to the mail server.")]
		public SmtpAuthMechanisms AuthMechanism {
			get {
				try {
					// The getter reads GetAuthMechanism, while the setter writes through
					// OnStateChanged.
					return (SmtpAuthMechanisms) obj.GetAuthMechanism();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.OnStateChanged((int) value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   A comma separated list of addresses for blind carbon copies (optional).
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("A comma separated list of addresses for blind carbon copies (optional).")]
		public string BCc {
			get {
				try {
					return obj.GetBccHeader();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetBccHeader(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   A comma separated list of addresses for carbon copies (optional).
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("A comma separated list of addresses for carbon copies (optional).")]
		public string Cc {
			get {
				try {
					return obj.GetCcHeader();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetCcHeader(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   Used to send additional commands directly to the server.
		/// </summary>
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SMTP")]
		[Description("Used to send additional commands directly to the server.")]
		[Obsolete("Please use the SendCommand method instead.")]
		public string Command {
			get {
				try {
					// The getter always returns "" without contacting the engine. Only the setter
					// has an effect.
					return "";
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					// Each assignment sends the value to the server at once through the engine, so
					// setting the same string twice sends it twice.
					obj.SendCustomCommand(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   This shows whether the component is connected.
		/// </summary>
		[DefaultValue(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SMTP")]
		[Description("This shows whether the component is connected.")]
		public bool Connected {
			get {
				try {
					return obj.IsConnected();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetConnected(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   Email address to which to send a delivery notification.
		/// </summary>
		[DefaultValue("")]
		[Description("Email address to which to send a delivery notification.")]
		[Category("SMTP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string DeliveryNotificationTo {
			get {
				try {
					return obj.GetReturnReceiptTo();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetReturnReceiptTo(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   A set of properties related to firewall access.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("SMTP")]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			get {
				try {
					FtpClient.FirewallSettings ret = obj.GetFirewall();
					// Each read wraps the engine's current settings in a new Firewall object, so
					// two reads return different wrapper instances.
					return ret == null ? null : new Firewall(ret);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				// value.Unwrap() hands the underlying engine settings to the engine. Null is
				// passed through as null.
				try {obj.SetFirewall(value == null ? null : value.Unwrap());}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		}
		#pragma warning disable 0219
		/// <summary>
		/// Designers call ShouldSerializeFirewall to decide whether to persist Firewall. The
		/// property is persisted only when the engine returns settings. This ShouldSerialize
		/// pattern repeats for the certificate properties.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall()
		{
			return Firewall != null;
		}
		#pragma warning restore 0219

		/// <summary>
		///   The email address of the sender (required).
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("The email address of the sender (required).")]
		public string From {
			get {
				try {
					return obj.GetSender();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetSender(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   The current status of the component.
		/// </summary>
		/// <remarks>
		///   Use this property to determine if the component is busy (false) or idle (true).
		/// </remarks>
		[DefaultValue(true)]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SMTP")]
		[Description("The current status of the component.")]
		public bool Idle {
			get {
				try {
					return obj.IsIdle();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		}

		/// <summary>
		///   Importance of the mail message (optional).
		/// </summary>
		[DefaultValue(SmtpImportances.miUnspecified)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("Importance of the mail message (optional).")]
		public SmtpImportances Importance {
			get {
				try {
					return (SmtpImportances) obj.GetImportance();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetImportance((int) value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   The last reply from the server.
		/// </summary>
		/// <remarks>
		///   Use this property to return the most recent server reply.
		/// </remarks>
		[DefaultValue("")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SMTP")]
		[Description("The last reply from the server.")]
		public string LastReply {
			get {
				try {
					return obj.GetLastReply();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		}

		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[DefaultValue("")]
		[Category("SMTP")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalAddress();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   The server port for SMTP (default 25).
		/// </summary>
		[DefaultValue(25)]
		[Category("SMTP")]
		[Description("The server port for SMTP (default 25).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int MailPort {
			get {
				try {
					return obj.GetServerPort();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetPort(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   The name or address of a mail server (mail relay).
		/// </summary>
		[DefaultValue("")]
		[Category("SMTP")]
		[Description("The name or address of a mail server (mail relay).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string MailServer {
			get {
				try {
					return obj.GetLocalHost();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetServer(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   Provides a way to set the raw message content.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SMTP")]
		[Description("Provides a way to set the raw message content.")]
		public byte[] MessageB {
			get {
				try {
					return obj.GetBodyBytes();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					// The setter clones the array, so later changes to the caller's array do not
					// reach the engine. Null is passed on as null.
					obj.SetBodyBytes((value != null) ? (byte[]) value.Clone() : null);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		}

		/// <summary>
		///   Provides a way to set the raw message content.
		/// </summary>
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SMTP")]
		[Description("Provides a way to set the raw message content.")]
		public string Message {
			get {
				try {
					// Decodes the body bytes with the engine's current charset. Changing the
					// charset between set and get can therefore return different text from the
					// same bytes.
					return FtpClient.StringConverter.Decode(obj.GetBodyBytes(), obj.GetCharset());
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					// Encodes with the charset in effect at the time of the set. The text and
					// MessageB then refer to the same stored bytes.
					obj.SetBodyBytes(FtpClient.StringConverter.Encode(value, obj.GetCharset()));
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		}
		
		public void SetMessage(byte[] value, int offset, int length) {
			// Only the range from offset for length bytes is passed to the engine. For example,
			// offset 2 and length 3 on a 10-byte array take bytes 2 to 4.
			try {obj.SetBodyBytes(FtpClient.ByteArrayHelper.Copy(value, offset, length));
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}


		/// <summary>
		///   Date of the mail message (optional).
		/// </summary>
		[DefaultValue("*")]
		[Category("SMTP")]
		[Description("Date of the mail message (optional).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string MessageDate {
			get {
				try {
					return obj.GetDateHeader();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetDateHeader(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   Collection of RFC822-encoded headers of the message.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("Collection of RFC822-encoded headers of the message.")]
		public HeaderList MessageHeaders {
			get {
				try {
					// Builds a new HeaderList around the engine's list on each read. The second
					// argument is true here and false for MessageRecipients.
					return new HeaderList(obj.GetHeaderList(), true);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		}




		/// <summary>
		///   String representation of RFC822-encoded headers of the message.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Category("SMTP")]
		[Description("String representation of RFC822-encoded headers of the message.")]
		public string MessageHeadersString {
			get {
				try {
					return obj.GetHeadersString();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		}

		/// <summary>
		///   The Message Identifier for the message.
		/// </summary>
		[DefaultValue("*")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SMTP")]
		[Description("The Message Identifier for the message.")]
		public string MessageId {
			get {
				try {
					return obj.GetMessageId();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetMessageId(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   The collection of recipients of the message.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SMTP")]
		[Description("The collection of recipients of the message.")]
		public MessageRecipientList MessageRecipients {
			get {
				try {
					// Builds a new wrapper on each read over the engine's recipient list.
					return new MessageRecipientList(obj.GetRecipients(), false);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   The full text of the message to send (without headers).
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("The full text of the message to send (without headers).")]
		[DefaultValue("")]
		public string MessageText {
			get {
				try {
					return obj.GetBodyText();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetBodyText(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   An RFC 822 compliant string consisting of extra headers.
		/// </summary>
		/// <remarks>
		///   An RFC 822 compliant string consisting of extra headers.
		/// </remarks>
		[DefaultValue("")]
		[Category("SMTP")]
		[Description("An RFC 822 compliant string consisting of extra headers.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OtherHeaders {
			get {
				try {
					return obj.GetOtherHeaders();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetOtherHeaders(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   A password for logon to the MailServer .
		/// </summary>
		/// <remarks>
		///   A password for logon to the MailServer.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SMTP")]
		[Description("A password for logon to the MailServer .")]
		[DefaultValue("")]
		public string Password {
			get {
				try {
					return obj.GetAuthPassword();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetAuthPassword(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   Priority of the mail message (optional).
		/// </summary>
		[DefaultValue(SmtpPriorities.epUnspecified)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("Priority of the mail message (optional).")]
		public SmtpPriorities Priority {
			get {
				try {
					return (SmtpPriorities) obj.GetPriority();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetPriority((int) value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   Email address to send a read receipt to.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("Email address to send a read receipt to.")]
		[DefaultValue("")]
		public string ReadReceiptTo {
			get {
				try {
					return obj.GetDispositionNotificationTo();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetDispositionNotificationTo(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   A mail address to which to reply (optional).
		/// </summary>
		/// <remarks>
		///   A mail address to which to reply (optional).
		/// </remarks>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("A mail address to which to reply (optional).")]
		public string ReplyTo {
			get {
				try {
					return obj.GetReplyTo();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetReplyTo(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}




		/// <summary>
		///   Sets the Return-Path to be used for sending email.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("Sets the Return-Path to be used for sending email.")]
		public string ReturnPath {
			get {
				try {
					return obj.GetReturnPath();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetReturnPath(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   A comma separated list of addresses for destinations (required).
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("A comma separated list of addresses for destinations (required).")]
		public string SendTo {
			get {
				try {
					return obj.GetToHeader();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetToHeader(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   Sensitivity of the mail message (optional).
		/// </summary>
		[DefaultValue(SmtpSensitivities.esUnspecified)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("Sensitivity of the mail message (optional).")]
		public SmtpSensitivities Sensitivity {
			get {
				try {
					return (SmtpSensitivities) obj.GetSensitivity();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetSensitivity((int) value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("SMTP")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					FtpClient.CertificateHandle ret = obj.GetAcceptServerCert();
					// A null engine handle gives null, and anything else is wrapped in a new
					// Certificate on each read.
					return ret == null ? null : new Certificate(ret);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {obj.SetAcceptServerCert(value == null ? null : value.Unwrap());}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		}
		#pragma warning disable 0219
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert()
		{
			return SSLAcceptServerCert != null;
		}
		#pragma warning restore 0219

		/// <summary>
		///   The certificate to be used during SSL negotiation.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("SMTP")]
		[Description("The certificate to be used during SSL negotiation.")]
		public Certificate SSLCert {
			get {
				try {
					FtpClient.CertificateHandle ret = obj.GetSslCert();
					return ret == null ? null : new Certificate(ret);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {obj.SetSslCert(value == null ? null : value.Unwrap());}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		}
		#pragma warning disable 0219
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert()
		{
			return SSLCert != null;
		}
		#pragma warning restore 0219

		/// <summary>
		///   This specifies the SSL/TLS implementation to use.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[DefaultValue(SmtpSSLProviders.sslpAutomatic)]
		public SmtpSSLProviders SSLProvider {
			get {
				try {
					return (SmtpSSLProviders) obj.GetSslProvider();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetSslProvider((int) value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		}

		/// <summary>
		///   The server certificate for the last established connection.
		/// </summary>
		/// <remarks>
		///   After an SSL connection has been successfully established, this property can be used to retrieve
		///   the certificate of the remote host.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("SMTP")]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			get {
				try {
					FtpClient.CertificateHandle ret = obj.GetServerCert();
					return ret == null ? null : new Certificate(ret);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		}
		#pragma warning disable 0219
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert()
		{
			// Always false, so the read-only server certificate from the last connection is never
			// written out by a designer.
			return false;
		}
		#pragma warning restore 0219


		/// <summary>
		///   Determines how the component starts the SSL negotiation.
		/// </summary>
		[DefaultValue(SmtpSSLStartModes.sslAutomatic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("Determines how the component starts the SSL negotiation.")]
		public SmtpSSLStartModes SSLStartMode {
			get {
				try {
					return (SmtpSSLStartModes) obj.GetSslStartMode();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetSslStartMode((int) value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   The subject of the mail message (optional).
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("The subject of the mail message (optional).")]
		public string Subject {
			get {
				try {
					return obj.GetSubject();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetSubject(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   A timeout for the component.
		/// </summary>
		[DefaultValue(60)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("A timeout for the component.")]
		public int Timeout {
			get {
				try {
					// The getter reads through the ITimeoutControl interface while the setter
					// calls SetTimeout on the engine type. Both act on the same engine object.
					return ((FtpClient.ITimeoutControl) obj).GetTimeout();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetTimeout(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		/// <summary>
		///   A user identifier to login as in the MailServer .
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SMTP")]
		[Description("A user identifier to login as in the MailServer .")]
		[DefaultValue("")]
		public string User {
			get {
				try {
					return obj.GetAuthUser();
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
			set {
				try {
					obj.SetAuthUser(value);
				}
				catch(FtpClient.EngineException2 e) {
					throw new GardeLiaSmtpException(e);
				}
			}
		
		}

		#endregion

		#region Methods
		/// <summary>
		/// Some keys are answered here without a license check or engine call. "NodeID",
		/// "BuildInfo", "MajorVersion" and "LicenseInfo" use exact, case-sensitive matches and
		/// return at once. Other strings go through RTKCheck to obj.Config.
		/// </summary>
		public string Config(string configurationString) {
			if (configurationString == "NodeID")
				return FtpClient.NodeIdentity.GetNodeId();
			else if (configurationString == "BuildInfo")
				return "22.0.8648";
			else if (configurationString == "MajorVersion")
				return "22";
			else if (configurationString == "LicenseInfo")
				return FtpClient.LicenseHelper2.GetLicenseInfo(23, typeof(Smtp), rtk, "");
			else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				FtpClient.LicenseHelper2.ApplyFipsSetting(rtk);
			// A null string skips all the special cases and is passed on to the engine after this
			// check.
			RTKCheck();
			try {
				return obj.Config(configurationString);
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		/// <summary>
		///   Connects to the server.
		/// </summary>
		public void Connect() {
// Each action method checks the license before touching the engine. A failing check throws before
// any engine call, and its exception is not converted to GardeLiaSmtpException.
RTKCheck();
			try {
				obj.Connect();
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		/// <summary>
		///   Closes the active connection to the mail server.
		/// </summary>
		public void Disconnect() {
RTKCheck();
			try {
				obj.Disconnect();
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		/// <summary>
		///   This method processes events.
		/// </summary>
		public void DoEvents() {
// DoEvents is reached through the ITimeoutControl interface, like the Timeout getter.
RTKCheck();
			try {
				((FtpClient.ITimeoutControl) obj).DoEvents();
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		/// <summary>
		///   Expands the input mail address to a list of all recipients.
		/// </summary>
		public void Expand(string emailAddress) {
RTKCheck();
			try {
				// Addresses returned by the server are raised through OnExpand.
				obj.ExpandAddress(emailAddress);
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		/// <summary>
		///   Interrupt the current method.
		/// </summary>
		public void Interrupt() {
RTKCheck();
			try {
				obj.Interrupt();
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		/// <summary>
		///   Sends the messages queued in the given directory.
		/// </summary>
		public void ProcessQueue(string queueDir) {
RTKCheck();
			try {
				obj.SendQueuedFiles(queueDir);
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		/// <summary>
		///   Queues a message for sending at a later time.
		/// </summary>
		public string Queue(string queueDir) {
RTKCheck();
			try {
				// Returns the engine's result string for the queued message unchanged.
				return obj.QueueMessage(queueDir);
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		/// <summary>
		///   This method resets the component to its initial state.
		/// </summary>
		/// <remarks>
		///   This method resets the component to its initial state.
		/// </remarks>
		public void Reset() {
RTKCheck();
			try {
				obj.ResetSession();
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		/// <summary>
		///   Resets the message header.
		/// </summary>
		public void ResetHeaders() {
RTKCheck();
			try {
				obj.ResetMessage();
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		/// <summary>
		///   Sends the message.
		/// </summary>
		public void Send() {
RTKCheck();
			try {
				obj.SendMessage();
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		/// <summary>
		///   Used to send additional commands directly to the server.
		/// </summary>
		public void SendCommand(string command) {
RTKCheck();
			try {
				obj.SendRawCommand(command);
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		/// <summary>
		/// Calls engine method SendViaSaml. SendToTerminalOnly and SendToTerminalOrEmail below
		/// follow the same shape with SendViaSend and SendViaSoml.
		/// </summary>
		public void SendToTerminalAndEmail() {
RTKCheck();
			try {
				obj.SendViaSaml();
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		public void SendToTerminalOnly() {
RTKCheck();
			try {
				obj.SendViaSend();
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		public void SendToTerminalOrEmail() {
RTKCheck();
			try {
				obj.SendViaSoml();
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		/// <summary>
		///   This method is used to set a custom message stream containing the message to send.
		/// </summary>
		public void SetMessageStream(System.IO.Stream messageStream) {
// The stream must actually be a FtpClient.MessageStream. Any other Stream fails the cast with
// InvalidCastException, which reaches the caller unwrapped because only EngineException2 is
// converted.
RTKCheck();
			try {
				obj.QueueMessageStream((FtpClient.MessageStream) messageStream);
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		/// <summary>
		///   Verifies an email address.
		/// </summary>
		public void Verify(string emailAddress) {
RTKCheck();
			try {
				// Passes the address to the engine's VerifyAddress.
				obj.VerifyAddress(emailAddress);
			}
			catch(FtpClient.EngineException2 e) {
				throw new GardeLiaSmtpException(e);
			}
		}

		#endregion
	}
}
