/*
 * Wraps a MimeMailer engine in a designer-visible component that sets up, queues and sends mail
 * messages, with settings for TLS, firewall, certificates and OAuth. The constructor creates the
 * engine with this component as its first argument and a shared lock object, gives it starting
 * header values, and then validates a license by one of three routes. Property accessors forward
 * directly to the engine. Public methods first run RTKCheck and then forward. Engine callbacks
 * arrive through the Fire methods, which build event argument objects and run handlers either
 * inline or by marshalling them through InvokeEvent. Dispose releases the license object and the
 * engine.
 */
using nsoftware.IPWorks;
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Asn1Support;
using CertificateTools;

namespace nsoftware.BribeNex {
	/// <summary>
	/// Component wrapper over the MimeMailer held in obj. Every public property and method forwards
	/// to obj and rethrows NativeException as BribeNexException tagged "FileMailer", so callers see
	/// only BribeNexException for engine errors.
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(FileMailerExtraValues))]
	public class FileMailer : System.ComponentModel.Component, ISslEventListener, ITransferEventListener {
		/// <summary>
		/// Engine that holds the message and connection state. Every property and method reads or
		/// writes through it, so anything reached after a failed engine construction meets a null
		/// reference. The class implements the SSL and transfer listener interfaces and passes
		/// itself to the engine's constructor.
		/// </summary>
		private MimeMailer obj;
		/// <summary>
		/// Lock object created before the engine and handed to its constructor. InvokeEvent locks
		/// and waits on this same instance while a marshalled handler runs.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Target context for event handlers. When it is non-null and differs from the firing
		/// thread's current context, the Fire methods post the handler through InvokeEvent instead
		/// of calling it inline. InvokeThrough throws on both accessors, so that property does not
		/// set it.
		/// </summary>
		private System.Threading.SynchronizationContext invoker;
		/// <summary>
		/// Key passed to LicenseManager.LockContext and UnlockContext. The runtime context that the
		/// constructor installs then cannot be replaced by other code until validation ends. Both
		/// calls must use this same instance, or the unlock fails.
		/// </summary>
		private static readonly Object licenseManagerLock = new Object();
		private static Object httpCtx = null;
		/// <summary>
		/// Returns httpCtx when it is non-null, otherwise the result of GetHttpContextBase, which
		/// as written returns null. Any exception yields null. The constructor uses a non-null
		/// result, together with runtime usage mode, to choose the validation path that runs under
		/// a temporary runtime license context.
		/// </summary>
		private static Object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		private static Object GetHttpContextBase() {
			return null;
		}

		// Constructors & Destructors
		public FileMailer() : this(container : null) {
		}
		public FileMailer(string rtk) : this(container : null, rtk) {
		}
		public FileMailer(System.ComponentModel.IContainer container) : this(container, null) {
		}
		/// <summary>
		/// All three other constructors chain to this one. The component joins the container first,
		/// so the container later disposes it along with its other components. The engine is
		/// created next and given its starting values. Licensing runs last: an explicit rtk is
		/// stored and checked through RTKCheck; with an HTTP context in runtime mode, validation
		/// runs with errors ignored; otherwise LicenseManager.Validate runs and its result is kept
		/// in lob.
		/// </summary>
		public FileMailer(System.ComponentModel.IContainer container, string rtk) {
			if(container != null) {
				container.Add(this);
			}

			obj = null;
			try {
				// syncObj must exist before the engine, because the engine constructor receives it
				// and InvokeEvent later locks the same object.
				syncObj = new object();
				obj = new MimeMailer(this, syncObj);
				obj.SetProductName("BribeNex");
				obj.SetBuildNumber("9785" );
				obj.OnStateChanged(0);
				// The string fields start empty and the timeout starts at 60. These values match
				// the DefaultValue attributes on BCc, Cc, From, ReplyTo, SendTo, Subject,
				// MessageText and Timeout, so the designer treats untouched values as defaults and
				// writes nothing for them.
				obj.SetBcc("");
				obj.SetCc("");
				obj.SetReturnReceipt("");
				obj.SetFrom("");
				obj.SetImportance(0);
				obj.LoadFromFile("");
				obj.SetMessageText("");
				obj.SetPriority(0);
				obj.SetDispositionNotification("");
				obj.SetReplyTo("");
				obj.SetTo("");
				obj.SetSensitivity(0);
				obj.SetSslProviderIndex(0);
				obj.SetSslStartMode(3);
				obj.SetSubject("");
				obj.SetTimeout(60);
			}
			catch (NativeException oe) {
			}

			// An explicit key takes priority over the LicenseManager routes. It is stored in rtk
			// and checked at once. After a check that succeeds, rtk_pass keeps later method calls
			// from checking again.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
				// Locking on typeof(LicenseManager) serialises the swap of the process-wide
				// CurrentContext among callers that take the same lock. The original context is
				// saved first so the finally block can restore it.
				lock(typeof(LicenseManager)) {
					LicenseContext original = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						// LockContext comes after the assignment above because, once the context
						// is locked, CurrentContext cannot be set again until UnlockContext is
						// called with the same key.
						LicenseManager.LockContext(licenseManagerLock);
						// A failure on this path is swallowed, so construction goes on and lob
						// stays null.
						System.ComponentModel.LicenseManager.Validate(typeof(FileMailer), this);
					} catch (Exception) {
					} finally {
						// Unlocking happens before the original context is restored, because
						// assigning CurrentContext while it is locked throws.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = original;
					}
				}
			} else {
							// LicenseManager.Validate throws LicenseException when no valid
							// license is found, and construction then fails here. The license it
							// returns is kept in lob until MyDispose disposes it.
							lob = LicenseManager.Validate(typeof(FileMailer), this);
			}
		}

		#region Events

		#region ConnectionStatus

		/// <summary>
		/// Fired to indicate changes in the connection state.
		/// </summary>
		[Browsable(true)]
		[Description("Fired to indicate changes in the connection state.")]
		public event FileMailer.OnConnectionStatusHandler OnConnectionStatus;
		public delegate void OnConnectionStatusHandler(object sender, FileMailerConnectionStatusEventArgs e);
		/// <summary>
		/// The engine calls this when the connection state changes. Every Fire method follows the
		/// same pattern. Arguments are built only when a handler is attached, and carry the
		/// engine's current charset. The handler runs inline unless invoker is set and differs from
		/// the current context; in that case InvokeEvent posts it and waits for it. A handler
		/// exception is wrapped as a NativeException with code -1 and the handler's message, raised
		/// on OnError through ReportEventError, and then reported to the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				FileMailerConnectionStatusEventArgs e = new FileMailerConnectionStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					// The non-short-circuit & evaluates both comparisons, but the result equals
					// that of &&. With invoker null, the first operand is false and the handler
					// runs inline.
					if((invoker != null)&(invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnConnectionStatus, e);
					} else {
						this.OnConnectionStatus(this, e);
					}
				} catch(Exception ex) {
					// The code -1 and the handler's message are what an OnError handler sees as
					// ErrorCode and Description when ReportEventError forwards this exception.
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(ce);
					obj.ReportError(ce);
				}
			}
		}

		#endregion

		#region EndTransfer

		/// <summary>
		/// This event is fired when the message text completes transferring.
		/// </summary>
		[Browsable(true)]
		[Description("This event is fired when the message text completes transferring.")]
		public event FileMailer.OnEndTransferHandler OnEndTransfer;
		public delegate void OnEndTransferHandler(object sender, FileMailerEndTransferEventArgs e);
		/// <summary>
		/// Fired at the end of message text transfer. direction is copied unchanged into the
		/// arguments. Dispatch and error handling follow FireConnectionStatus.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null) {
				FileMailerEndTransferEventArgs e = new FileMailerEndTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				try {
					if((invoker != null)&(invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnEndTransfer, e);
					} else {
						this.OnEndTransfer(this, e);
					}
				} catch(Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.ReportError(ce);
				}
			}
		}

		#endregion

		#region Error

		/// <summary>
		/// Fired when information is available about errors during data delivery.
		/// </summary>
		[Browsable(true)]
		[Description("Fired when information is available about errors during data delivery.")]
		public event FileMailer.OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, FileMailerErrorEventArgs e);
		/// <summary>
		/// Unlike the other Fire methods, a failure inside an OnError handler goes only to the
		/// engine through ReportError. It does not pass through ReportEventError, which would raise
		/// OnError again for the handler that just failed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				FileMailerErrorEventArgs e = new FileMailerErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if((invoker != null)&(invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnError, e);
					} else {
						this.OnError(this, e);
					}
				} catch(Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.ReportError(ce);				}
			}
		}

		#endregion

		#region LaunchBrowser

		/// <summary>
		/// Fires before launching a browser with the authorization URL.
		/// </summary>
		[Browsable(true)]
		[Description("Fires before launching a browser with the authorization URL.")]
		public event FileMailer.OnLaunchBrowserHandler OnLaunchBrowser;
		public delegate void OnLaunchBrowserHandler(object sender, FileMailerLaunchBrowserEventArgs e);
		/// <summary>
		/// URL and command are one-element arrays used as in/out slots. Index 0 of each is copied
		/// into the arguments. After the handler runs, or after it throws and the error has been
		/// reported, the values left in the arguments are written back. For example, a handler that
		/// sets Command to an empty string leaves command[0] empty for the caller. Both arrays need
		/// at least one element whenever a handler is attached.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLaunchBrowser(string[] URL, string[] command) {
			if (OnLaunchBrowser != null) {
				FileMailerLaunchBrowserEventArgs e = new FileMailerLaunchBrowserEventArgs();
				e.Charset = obj.GetCharset();
				e._URL = URL[0];
				e._Command = command[0];
				try {
					if((invoker != null)&(invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnLaunchBrowser, e);
					} else {
						this.OnLaunchBrowser(this, e);
					}
				} catch(Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the LaunchBrowser event handler: " + ex.Message);
					ReportEventError(ce);
					obj.ReportError(ce);
				}
				// The write-back sits after the try/catch, so it happens even when the handler
				// threw. It is inside the handler check, so with no handler both arrays keep the
				// values the caller passed.
				URL[0] = e._URL;
				command[0] = e._Command;
			}
		}

		#endregion

		#region Log

		/// <summary>
		/// Fired once for each log message.
		/// </summary>
		[Browsable(true)]
		[Description("Fired once for each log message.")]
		public event FileMailer.OnLogHandler OnLog;
		public delegate void OnLogHandler(object sender, FileMailerLogEventArgs e);
		/// <summary>
		/// Fired once per log message. logLevel, message and logType are copied unchanged. Dispatch
		/// and error handling follow FireConnectionStatus.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType) {
			if (OnLog != null) {
				FileMailerLogEventArgs e = new FileMailerLogEventArgs();
				e.Charset = obj.GetCharset();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				try {
					if((invoker != null)&(invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnLog, e);
					} else {
						this.OnLog(this, e);
					}
				} catch(Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(ce);
					obj.ReportError(ce);
				}
			}
		}

		#endregion

		#region PITrail

		/// <summary>
		/// This event traces the commands sent to the mail server, and the respective replies.
		/// </summary>
		[Browsable(true)]
		[Description("This event traces the commands sent to the mail server, and the respective replies.")]
		public event FileMailer.OnPITrailHandler OnPITrail;
		public delegate void OnPITrailHandler(object sender, FileMailerPITrailEventArgs e);
		/// <summary>
		/// Traces protocol commands and replies. direction tells which way the message went and is
		/// copied unchanged along with the text.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message) {
			if (OnPITrail != null) {
				FileMailerPITrailEventArgs e = new FileMailerPITrailEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._Message = message;
				try {
					if((invoker != null)&(invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnPITrail, e);
					} else {
						this.OnPITrail(this, e);
					}
				} catch(Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
					ReportEventError(ce);
					obj.ReportError(ce);
				}
			}
		}

		#endregion

		#region SSLServerAuthentication

		/// <summary>
		/// Fired after the server presents its certificate to the client.
		/// </summary>
		[Browsable(true)]
		[Description("Fired after the server presents its certificate to the client.")]
		public event FileMailer.OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		public delegate void OnSSLServerAuthenticationHandler(object sender, FileMailerSSLServerAuthenticationEventArgs e);
		/// <summary>
		/// accept is a one-element in/out slot. The caller's current decision seeds Accept. The
		/// handler's final value is copied back to accept[0], also after a handler exception. With
		/// no handler attached, accept[0] keeps the value the caller passed. The encoded
		/// certificate bytes go into _CertEncodedB as the same array reference the caller passed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				FileMailerSSLServerAuthenticationEventArgs e = new FileMailerSSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if((invoker != null)&(invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnSSLServerAuthentication, e);
					} else {
						this.OnSSLServerAuthentication(this, e);
					}
				} catch(Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(ce);
					obj.ReportError(ce);
				}
				// The copy-back is outside the try/catch, so a handler that set Accept to true
				// before throwing still leaves accept[0] true.
				accept[0] = e._Accept;
			}
		}

		#endregion

		#region SSLStatus

		/// <summary>
		/// Fired when secure connection progress messages are available.
		/// </summary>
		[Browsable(true)]
		[Description("Fired when secure connection progress messages are available.")]
		public event FileMailer.OnSSLStatusHandler OnSSLStatus;
		public delegate void OnSSLStatusHandler(object sender, FileMailerSSLStatusEventArgs e);
		/// <summary>
		/// Carries secure-connection progress text unchanged. Dispatch and error handling follow
		/// FireConnectionStatus.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				FileMailerSSLStatusEventArgs e = new FileMailerSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
				try {
					if((invoker != null)&(invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnSSLStatus, e);
					} else {
						this.OnSSLStatus(this, e);
					}
				} catch(Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(ce);
					obj.ReportError(ce);
				}
			}
		}

		#endregion

		#region StartTransfer

		/// <summary>
		/// This event is fired when the message text starts transferring.
		/// </summary>
		[Browsable(true)]
		[Description("This event is fired when the message text starts transferring.")]
		public event FileMailer.OnStartTransferHandler OnStartTransfer;
		public delegate void OnStartTransferHandler(object sender, FileMailerStartTransferEventArgs e);
		/// <summary>
		/// Fired when message text transfer begins. direction is copied unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null) {
				FileMailerStartTransferEventArgs e = new FileMailerStartTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				try {
					if((invoker != null)&(invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnStartTransfer, e);
					} else {
						this.OnStartTransfer(this, e);
					}
				} catch(Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.ReportError(ce);
				}
			}
		}

		#endregion

		#region Transfer

		/// <summary>
		/// This event is fired when the message text is transferred to MailServer .
		/// </summary>
		[Browsable(true)]
		[Description("This event is fired when the message text is transferred to MailServer .")]
		public event FileMailer.OnTransferHandler OnTransfer;
		public delegate void OnTransferHandler(object sender, FileMailerTransferEventArgs e);
		/// <summary>
		/// bytesTransferred is a long, so counts beyond the int range pass through intact.
		/// percentDone and the raw text bytes are copied as given, and the byte array goes into
		/// _TextB by reference.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null) {
				FileMailerTransferEventArgs e = new FileMailerTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				try {
					if((invoker != null)&(invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnTransfer, e);
					} else {
						this.OnTransfer(this, e);
					}
				} catch(Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.ReportError(ce);
				}
			}
		}

		#endregion

		#region Helper methods

		/// <summary>
		/// Raises OnError directly on the current thread, without checking invoker. Charset is not
		/// set on these arguments. ErrorCode and Description come from the wrapped exception, so a
		/// failure built by a Fire method arrives with ErrorCode -1 and the handler's message.
		/// </summary>
		private void ReportEventError(NativeException ce) {
			if (OnError != null) {
				FileMailerErrorEventArgs e = new FileMailerErrorEventArgs();
				e._ErrorCode = ce.GetErrorCode();
				e._Description = ce.GetDescription();
				OnError(this, e);
			}
		}

		#endregion

		#region SynchronizeInvoke members
		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough {
			// Both accessors throw a BribeNexException, so reading or assigning this property
			// always fails.
			get {
				throw new BribeNexException("InvokeThrough is not supported in net6.0", null, "FileMailer");
			}
			set {
				throw new BribeNexException("InvokeThrough is not supported in net6.0", null, "FileMailer");
			}
		}
		/// <summary>
		/// Posts the handler to invoker and blocks the firing thread until it has run, polling the
		/// captured flag every 10 ms while syncObj is held. The flag is set in finally so the wait
		/// also ends when the handler throws. That exception is kept and rethrown here, so
		/// it reaches the catch in the Fire method.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			bool finished;
			System.Exception handlerError = null;
			lock (syncObj) {
				finished = false;

				// Post is asynchronous. The loop below keeps the firing thread here until the
				// posted delegate sets finished, which makes the handler run synchronously from
				// the engine's point of view.
				this.invoker.Post(delegate {
						try{
							// DynamicInvoke wraps a handler exception in a
							// TargetInvocationException. The catch keeps InnerException when
							// present, so the rethrown error carries the handler's own type and
							// message.
							onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
						} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
							finished = true;
						}
					}, null);

				// Each pass waits up to 10 ms on syncObj and then checks the flag again. The loop
				// ends only after the posted delegate's finally block has run.
				while(!finished) {
					ThreadWaiter.Wait(syncObj, 10);
				}
				// The rethrow is still inside the lock. The calling Fire method's catch then wraps
				// the exception and reports it.
				if (handlerError != null) throw handlerError;
			}
		}

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			get {
				// Get and set forward to the engine without the NativeException translation that
				// the other properties apply.
				return obj.GetSyncRoot();
			}
			set {
				obj.SetSyncRoot(value);
			}
		}
		#endregion

		#endregion

		#region Properties

		#region About
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.BribeNex.AboutFileMailerTypeEditor, nsoftware.BribeNex.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("BribeNex 2026 - www.nsoftware.com")]
		public string About {
			get {
				// Returns a fixed string. The empty setter accepts and discards any value.
				return "BribeNex 2026 [Build 9785]";
			}
			set {}
		}
		#endregion
		#region RuntimeLicense
		/// <summary>
		/// Runtime license key. The constructor's rtk argument, the RuntimeLicense setter or the
		/// lazy derivation in the RuntimeLicense getter fills it. RTKCheck and the LicenseInfo and
		/// FIPS branches of Config read it.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Becomes true only after CheckRuntimeLicense returns, so a check that throws is attempted
		/// again on the next method call.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Holds the license returned by LicenseManager.Validate in the constructor's last branch
		/// and stays null on the other two paths. MyDispose disposes and clears it.
		/// </summary>
		private System.ComponentModel.License lob;

		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("FileMailer")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		public string RuntimeLicense {
			get {
				// A non-empty cached key is returned without contacting LicenseHelper. Otherwise
				// the key is derived through LicenseHelper.GetRuntimeLicense and cached in rtk.
				// Any exception is ignored, and a null result is returned as an empty string, so
				// this getter never returns null.
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				try {
					int dc = 0;
					rtk = LicenseHelper.GetRuntimeLicense(41, typeof(FileMailer), ref dc);
				} catch (Exception) {}
				return (rtk == null) ? "" : rtk;
			}
			set {
				// Null or empty values leave the key unchanged. Setting "-" clears it: the first
				// line stores "-" because its length is 1, and the second line then replaces it
				// with null, so the next read of the getter derives a key again.
				if (value != null && value.Length > 0) 	rtk = value;
				if (value == "-") rtk = null;
			}
		}
		#endregion
		private void RTKCheck() { 
			// The check runs at most once successfully per instance. Each public method calls this
			// before touching the engine. Property accessors do not call it.
			if (!rtk_pass) {
				LicenseHelper.CheckRuntimeLicense(41, typeof(FileMailer), rtk);
				rtk_pass = true;
			}
		}

		private void MyDispose() {
			// lob is cleared after disposal, so a second call skips it.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) {
				// The engine is disposed after the license object; obj itself is left set.
				obj.Dispose();
			}
		}

		protected override void Dispose(bool disposing) {
			// The finally block makes base.Dispose run even if MyDispose throws. That call removes
			// the component from its container and raises Disposed.
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		#region Attachments

		/// <summary>
		/// This property contains paths of the files to attach to the message.
		/// </summary>
		[Category("FileMailer")]
		[Description("This property contains paths of the files to attach to the message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public FileAttachmentList Attachments {
			get {
				try {
					// Each read wraps the engine's attachment collection in a new
					// FileAttachmentList, passing false as the second argument. The property has
					// no setter, and AddAttachment is the method that adds files.
					return new FileAttachmentList(obj.GetAttachments(), false);
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
		}
		#endregion
		#region AuthMechanism

		/// <summary>
		/// This property is used when connecting to the mail server.
		/// </summary>
		[Category("FileMailer")]
		[Description("This property is used when connecting to the mail server.")]
		[DefaultValue(FileMailerAuthMechanisms.amUserPassword)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public FileMailerAuthMechanisms AuthMechanism {
			get {
				try {
					// The engine's integer is cast to the enum with no range check. A value
					// outside the named members comes back as an unnamed enum value instead of
					// failing.
					return (FileMailerAuthMechanisms) obj.GetAuthMechanism();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.OnStateChanged((int)value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region BCc

		/// <summary>
		/// This property includes a comma-separated list of addresses for blind carbon copies (optional).
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes a comma-separated list of addresses for blind carbon copies (optional).")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string BCc {
			get {
				try {
					// Like the properties that follow, both accessors forward to the engine and
					// convert NativeException into a BribeNexException tagged "FileMailer". Any
					// check on the comma-separated list happens inside the engine.
					return obj.GetBcc();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetBcc(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region Cc

		/// <summary>
		/// This property includes a comma-separated list of addresses for carbon copies (optional).
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes a comma-separated list of addresses for carbon copies (optional).")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Cc {
			get {
				try {
					return obj.GetCc();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetCc(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region Connected

		/// <summary>
		/// Whether the component is connected.
		/// </summary>
		[Category("FileMailer")]
		[Description("Whether the component is connected.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Connected {
			get {
				try {
					// Reads the engine's live connection state on each call. There is no setter;
					// Connect and Disconnect change this value.
					return obj.IsConnected();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
		}
		#endregion
		#region DeliveryNotificationTo

		/// <summary>
		/// This property includes the email address to which to send a delivery notification.
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes the email address to which to send a delivery notification.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string DeliveryNotificationTo {
			get {
				try {
					// DeliveryNotificationTo maps onto the engine's return-receipt field in both
					// directions, and the constructor starts it empty.
					return obj.GetReturnReceipt();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetReturnReceipt(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region Firewall

		/// <summary>
		/// A set of properties related to firewall access.
		/// </summary>
		[Category("FileMailer")]
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Firewall Firewall {
			get {
				try {
					// Each read returns a new Firewall wrapper around the engine's settings, or
					// null when the engine has none. The setter unwraps a wrapper before passing
					// it on and passes null through as null.
					FirewallSettings retVal = obj.GetFirewall();
					return retVal != null ? new Firewall(retVal) : null;
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetFirewall((value != null)? value.Unwrap() : null);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		/// <summary>
		/// The designer calls ShouldSerializeX to decide whether to write property X. This reads
		/// the getter, so a BribeNexException from obj surfaces during serialization.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null;
		}
		#endregion
		#region From

		/// <summary>
		/// This property includes the  email address of the sender (required).
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes the  email address of the sender (required).")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string From {
			get {
				try {
					return obj.GetFrom();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetFrom(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region Idle

		/// <summary>
		/// The current status of the component.
		/// </summary>
		[Category("FileMailer")]
		[Description("The current status of the component.")]
		[DefaultValue(true)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Idle {
			get {
				try {
					// Reads the engine's idle state on each call. It is read-only and hidden from
					// designer serialization, because it reflects runtime activity.
					return obj.IsIdle();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
		}
		#endregion
		#region Importance

		/// <summary>
		/// This property indicates the importance of the mail message (optional).
		/// </summary>
		[Category("FileMailer")]
		[Description("This property indicates the importance of the mail message (optional).")]
		[DefaultValue(FileMailerImportances.miUnspecified)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public FileMailerImportances Importance {
			get {
				try {
					return (FileMailerImportances) obj.GetImportance();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetImportance((int)value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region LastReply

		/// <summary>
		/// This property indicates the last reply received from the server.
		/// </summary>
		[Category("FileMailer")]
		[Description("This property indicates the last reply received from the server.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LastReply {
			get {
				try {
					// Read-only. It returns the engine's last server reply as a string and is not
					// serialized.
					return obj.GetLastReply();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
		}
		#endregion
		#region LocalHost

		/// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Category("FileMailer")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region MailPort

		/// <summary>
		/// This property includes the server port for SMTP (default 25).
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes the server port for SMTP (default 25).")]
		[DefaultValue(25)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MailPort {
			get {
				try {
					// Forwards to the engine's server port. This layer does no range checking, so
					// any int, including zero or a negative number, reaches the engine.
					return obj.GetServerPort();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetServerPort(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region MailServer

		/// <summary>
		/// This property includes the name or address of a mail server (mail relay).
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes the name or address of a mail server (mail relay).")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string MailServer {
			get {
				try {
					return obj.GetLocalName();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.LoadFromFile(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region MessageDate

		/// <summary>
		/// This property includes the date of the mail message (optional).
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes the date of the mail message (optional).")]
		[DefaultValue("*")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageDate {
			get {
				try {
					// The date string is passed to and from the engine's date header unchanged.
					// Its DefaultValue differs from the empty strings the constructor assigns
					// elsewhere.
					return obj.GetDateHeader();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetDateHeader(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region MessageId

		/// <summary>
		/// This property includes the message identifier for the message.
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes the message identifier for the message.")]
		[DefaultValue("*")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageId {
			get {
				try {
					// The message identifier string is forwarded unchanged to the engine's
					// Message-ID header field.
					return obj.GetMessageIdHeader();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetMessageIdHeader(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region MessageRecipients

		/// <summary>
		/// This property includes the collection of recipients of the message.
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes the collection of recipients of the message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public MessageRecipientList MessageRecipients {
			get {
				try {
					// Each read wraps the engine's recipient collection in a new
					// MessageRecipientList, passing false as the second argument. There is no
					// setter.
					return new MessageRecipientList(obj.GetRecipients(), false);
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
		}
		#endregion
		#region MessageText

		/// <summary>
		/// This is the full text of the message to send (without headers).
		/// </summary>
		[Category("FileMailer")]
		[Description("This is the full text of the message to send (without headers).")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string MessageText {
			get {
				try {
					// Holds the message body without headers. The constructor starts it empty,
					// matching its DefaultValue.
					return obj.GetMessageText();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetMessageText(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region OAuth

		/// <summary>
		/// The OAuth settings.
		/// </summary>
		[Category("FileMailer")]
		[Description("The OAuth settings.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public MailOAuthSettings OAuth {
			get {
				try {
					// Read-only. Each read returns a new MailOAuthSettings wrapper around the
					// engine's token object, or null when there is none.
					OAuthTokens retVal = obj.GetSecurityInfo();
					return retVal != null ? new MailOAuthSettings(retVal) : null;
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeOAuth() {
			// Always false, so the designer never writes OAuth. This matches its Hidden visibility
			// and its missing setter.
			return false;
		}

		#endregion
		#region OtherHeaders

		/// <summary>
		/// This property includes an RFC 822-compliant string consisting of extra headers.
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes an RFC 822-compliant string consisting of extra headers.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OtherHeaders {
			get {
				try {
					// The header text is forwarded unchanged. Any check of its format happens
					// inside the engine.
					return obj.GetOtherHeaders();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetOtherHeaders(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region Password

		/// <summary>
		/// This property includes a password for logon to the MailServer .
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes a password for logon to the MailServer .")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Password {
			get {
				try {
					// Browsable(false) and Hidden visibility keep the password out of the property
					// grid and out of designer-generated code.
					return obj.GetPassword();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetPassword(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region Priority

		/// <summary>
		/// This property includes the priority of the mail message (optional).
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes the priority of the mail message (optional).")]
		[DefaultValue(FileMailerPriorities.epUnspecified)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public FileMailerPriorities Priority {
			get {
				try {
					// Cast from the engine's integer like Importance. The constructor seeds 0.
					return (FileMailerPriorities) obj.GetPriority();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetPriority((int)value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region ReadReceiptTo

		/// <summary>
		/// This property includes the email address to send a read-receipt to.
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes the email address to send a read-receipt to.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ReadReceiptTo {
			get {
				try {
					// ReadReceiptTo maps onto the engine's disposition-notification field in both
					// directions.
					return obj.GetDispositionNotification();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetDispositionNotification(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region ReplyTo

		/// <summary>
		/// This property includes a mail address to which to reply (optional).
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes a mail address to which to reply (optional).")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ReplyTo {
			get {
				try {
					// The reply address is forwarded unchanged, and the constructor starts it
					// empty.
					return obj.GetReplyTo();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetReplyTo(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region SendTo

		/// <summary>
		/// This property includes a comma-separated list of addresses for destinations (required).
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes a comma-separated list of addresses for destinations (required).")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string SendTo {
			get {
				try {
					// SendTo maps onto the engine's To field. Like BCc and Cc it is a
					// comma-separated string, and splitting it is left to the engine.
					return obj.GetTo();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetTo(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region Sensitivity

		/// <summary>
		/// This property indicates the sensitivity of the mail message (optional).
		/// </summary>
		[Category("FileMailer")]
		[Description("This property indicates the sensitivity of the mail message (optional).")]
		[DefaultValue(FileMailerSensitivities.esUnspecified)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public FileMailerSensitivities Sensitivity {
			get {
				try {
					// Cast from the engine's integer like Importance. The constructor seeds 0.
					return (FileMailerSensitivities) obj.GetSensitivity();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetSensitivity((int)value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region SSLAcceptServerCert

		/// <summary>
		/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		[Category("FileMailer")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.BribeNex.CertificateUITypeEditor, nsoftware.BribeNex.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					// Each read builds a new Certificate wrapper, or returns null when the engine
					// holds none. The setter unwraps a wrapper and passes null through as null.
					Certificate2 retVal = obj.GetAcceptServerCert();
					return retVal != null ? new Certificate(retVal) : null;
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetAcceptServerCert((value != null)? value.Unwrap() : null);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			// The certificate is serialized only when one is set. This reads the getter, so an
			// engine error surfaces during serialization.
			return this.SSLAcceptServerCert != null;
		}
		#endregion
		#region SSLCert

		/// <summary>
		/// The certificate to be used during Secure Sockets Layer (SSL) negotiation.
		/// </summary>
		[Category("FileMailer")]
		[Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.BribeNex.CertificateUITypeEditor, nsoftware.BribeNex.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
				try {
					// Same wrapping as SSLAcceptServerCert: a new wrapper on each read, with null
					// passed through in both directions.
					Certificate2 retVal = obj.GetSslCert();
					return retVal != null ? new Certificate(retVal) : null;
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetSslCert((value != null)? value.Unwrap() : null);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			// The certificate is written by the designer only when non-null, through the getter
			// above.
			return this.SSLCert != null;
		}
		#endregion
		#region SSLEnabled

		/// <summary>
		/// This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.
		/// </summary>
		[Category("FileMailer")]
		[Description("This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.")]
		[DefaultValue(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SSLEnabled {
			get {
				try {
					// Hidden and not browsable, so this flag is set only in code and is never
					// written by the designer.
					return obj.IsSslEnabled();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetSslEnabled(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region SSLProvider

		/// <summary>
		/// The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
		/// </summary>
		[Category("FileMailer")]
		[Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
		[DefaultValue(FileMailerSSLProviders.sslpAutomatic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public FileMailerSSLProviders SSLProvider {
			get {
				try {
					// The provider is stored as an index in the engine and cast to the enum
					// without a range check. The constructor seeds index 0.
					return (FileMailerSSLProviders) obj.GetSslProviderIndex();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetSslProviderIndex((int)value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region SSLServerCert

		/// <summary>
		/// The server certificate for the last established connection.
		/// </summary>
		[Category("FileMailer")]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Certificate SSLServerCert {
			get {
				try {
					// Read-only. Returns a new wrapper around the certificate of the last
					// connection, or null when there is none.
					Certificate2 retVal = obj.GetServerCert();
					return retVal != null ? new Certificate(retVal) : null;
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			// Always false, because this value comes from a connection and cannot be restored from
			// designer code.
			return false;
		}

		#endregion
		#region SSLStartMode

		/// <summary>
		/// This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.
		/// </summary>
		[Category("FileMailer")]
		[Description("This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.")]
		[DefaultValue(FileMailerSSLStartModes.sslNone)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public FileMailerSSLStartModes SSLStartMode {
			get {
				try {
					// The start mode is stored as an integer in the engine and cast to the enum
					// without a range check.
					return (FileMailerSSLStartModes) obj.GetSslStartMode();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetSslStartMode((int)value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region Subject

		/// <summary>
		/// This property includes the subject of the mail message (optional).
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes the subject of the mail message (optional).")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Subject {
			get {
				try {
					// The subject is forwarded unchanged, and the constructor starts it empty.
					return obj.GetSubject();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetSubject(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region Timeout

		/// <summary>
		/// The timeout for the component.
		/// </summary>
		[Category("FileMailer")]
		[Description("The timeout for the component.")]
		[DefaultValue(60)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout {
			get {
				try {
					// The constructor seeds 60, matching DefaultValue. Any int, including zero or
					// a negative value, reaches the engine without checking here.
					return obj.GetTimeout();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetTimeout(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion
		#region User

		/// <summary>
		/// This property includes the user identifier needed to log in as in the MailServer .
		/// </summary>
		[Category("FileMailer")]
		[Description("This property includes the user identifier needed to log in as in the MailServer .")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string User {
			get {
				try {
					// User maps onto the engine's user-name field and, like Password, is kept out
					// of the property grid and designer code.
					return obj.GetUserName();
				}
				catch(NativeException oe) {
					throw new BribeNexException(oe, "FileMailer");
				}
			}
			set {
				try {
					obj.SetUserName(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e, "FileMailer");
				}
			}
		}
		#endregion

		#endregion

		#region Methods

		#region AddAttachment

		/// <summary>
		/// This method adds the specified file to the list of files to be attached.
		/// </summary>
		public void AddAttachment(string fileName) {
			// RTKCheck runs before the engine is touched, so a failed license check stops the call
			// before the file is queued. The file name is passed as given.
			RTKCheck();
			try {
				obj.AttachFile(fileName);
			}
			catch (NativeException e) {
				throw new BribeNexException(e, "FileMailer");
			}
		}
		#endregion

		#region Config

		/// <summary>
		///  Sets or retrieves a configuration setting.
		/// </summary>
		public string Config(string configurationString) {
			// Five keys are answered here without RTKCheck or the engine: NodeID, BuildInfo,
			// MajorVersion, LicenseInfo and any key starting with "SetEditionAndPlat=". The last
			// passes the text after the prefix to LicenseHelper and returns an empty string. Each
			// comparison is exact and case-sensitive.
			if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
			if (configurationString == "BuildInfo") return "26.0.9785" ;
			if (configurationString == "MajorVersion") return "26" ;
			if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(41, typeof(FileMailer), rtk, "");
			if (configurationString.StartsWith("SetEditionAndPlat=",StringComparison.Ordinal)) { LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length)); return ""; }
			// A FIPS setting enables FIPS mode and then still goes on to the engine. For example,
			// " usefipscompliantapi=true" is trimmed, matches the prefix ignoring case, and has
			// '=' at an index above zero, so EnableFipsMode runs with rtk and the string is then
			// passed to RTKCheck and obj.Config.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase) && configurationString.IndexOf('=') > 0)  {LicenseHelper.EnableFipsMode(rtk);}
			// Every key not returned above, including FIPS settings, passes the license check and
			// then goes to the engine, whose string result is returned.
			RTKCheck();
			try {
				return obj.Config(configurationString);
			}
			catch (NativeException e) {
				throw new BribeNexException(e, "FileMailer");
			}
		}
		#endregion

		#region Connect

		/// <summary>
		/// Connects to the MailServer .
		/// </summary>
		public void Connect() {
			RTKCheck();
			try {
				// Opens the connection through the engine. OnConnectionStatus and, for secure
				// connections, the SSL events are raised through the Fire methods during the call.
				obj.Connect();
			}
			catch (NativeException e) {
				throw new BribeNexException(e, "FileMailer");
			}
		}
		#endregion

		#region Disconnect

		/// <summary>
		/// Disconnects from the MailServer .
		/// </summary>
		public void Disconnect() {
			RTKCheck();
			try {
				// Closes the engine's connection after the license check.
				obj.Disconnect();
			}
			catch (NativeException e) {
				throw new BribeNexException(e, "FileMailer");
			}
		}
		#endregion

		#region DoEvents
		/// <summary>
		/// Processes events from the event queue.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				// Lets the engine process its pending events, which reach handlers through the
				// Fire methods on the calling thread unless invoker routes them elsewhere.
				obj.DoEvents();
			}
			catch (NativeException e) {
				throw new BribeNexException(e, "FileMailer");
			}
		}
		#endregion
		#region Interrupt

		/// <summary>
		/// Interrupts the current action.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
			try {
				obj.Send();
			}
			catch (NativeException e) {
				throw new BribeNexException(e, "FileMailer");
			}
		}
		#endregion

		#region ProcessQueue

		/// <summary>
		/// Processes the messages in a queue.
		/// </summary>
		public void ProcessQueue(string queueDir) {
			RTKCheck();
			try {
				// queueDir is passed unchanged to the engine, which sends the queued messages from
				// that directory.
				obj.SendQueueDirectory(queueDir);
			}
			catch (NativeException e) {
				throw new BribeNexException(e, "FileMailer");
			}
		}
		#endregion

		#region Queue

		/// <summary>
		/// Queues a mail message for future delivery.
		/// </summary>
		public string Queue(string queueDir) {
			RTKCheck();
			try {
				// Returns the engine's string result for the queued message unchanged. queueDir is
				// passed as given.
				return obj.QueueMessage(queueDir);
			}
			catch (NativeException e) {
				throw new BribeNexException(e, "FileMailer");
			}
		}
		#endregion
		#region Reset

		/// <summary>
		/// This method resets all of the message properties.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				// Forwards to the engine's ResetState after the license check.
				obj.ResetState();
			}
			catch (NativeException e) {
				throw new BribeNexException(e, "FileMailer");
			}
		}
		#endregion

		#region ResetHeaders

		/// <summary>
		/// Use the ResetHeaders method to reset all headers.
		/// </summary>
		public void ResetHeaders() {
			RTKCheck();
			try {
				// Forwards to the engine's ResetSession after the license check.
				obj.ResetSession();
			}
			catch (NativeException e) {
				throw new BribeNexException(e, "FileMailer");
			}
		}
		#endregion

		#region Send
		/// <summary>
		/// Runs the license check and then the engine's SendMessage. The transfer events fire
		/// through the Fire methods while the call runs.
		/// </summary>
		public void Send() {
			RTKCheck();
			try {
				obj.SendMessage();
			}
			catch (NativeException e) {
				throw new BribeNexException(e, "FileMailer");
			}
		}
		#endregion
		#region SendCommand

		/// <summary>
		/// Sends an arbitrary command to the MailServer .
		/// </summary>
		public void SendCommand(string command) {
			RTKCheck();
			try {
				// The command text reaches the engine unchanged, and LastReply can be read
				// afterwards.
				obj.SendCommand(command);
			}
			catch (NativeException e) {
				throw new BribeNexException(e, "FileMailer");
			}
		}
		#endregion

		#region SetMessageStream
		/// <summary>
		/// Wraps the caller's stream with ByteStream.FromStream and hands it to the engine's
		/// AttachConnection after the license check.
		/// </summary>
		public void SetMessageStream(System.IO.Stream messageStream) {
			RTKCheck();
			try {
				obj.AttachConnection(ByteStream.FromStream(messageStream));
			}
			catch (NativeException e) {
				throw new BribeNexException(e, "FileMailer");
			}
		}
		#endregion
		#endregion


	}

}
