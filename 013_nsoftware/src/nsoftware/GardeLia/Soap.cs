/*
 * Wraps a SoapClient instance (obj) as a designer-aware Component for building, sending and
 * reading SOAP requests. The constructor seeds the client with defaults and then runs license
 * validation along one of three paths. Properties and public methods forward to the client and
 * rethrow its EngineException2 as GardeLiaSoapException; the methods first call RTKCheck. In the
 * other direction, the client reaches the public Fire* methods, which copy the callback arguments
 * into event-args objects and raise the matching event, either directly or posted through the
 * InvokeThrough SynchronizationContext under the syncObj lock. Dispose releases the validated
 * License and the client.
 */
using System;
using System.Text;
using System.Threading;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;
using FtpClient;

namespace nsoftware.GardeLia{
	/// <summary>
	/// DefaultEvent makes the designer wire OnTransfer when the component is double-clicked.
	/// LicenseProvider tells LicenseManager.Validate to use SoapExtraValues when the constructor
	/// validates this type. The class passes itself to SoapClient as the first constructor
	/// argument, and the Fire* methods are public so they can be called from outside this class.
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(SoapExtraValues))]
	public class Soap : System.ComponentModel.Component, FtpClient.ISoapHost, FtpClient.IComponentControl {
		/// <summary>
		/// The client that every property and method forwards to. It is created once in the
		/// constructor and disposed in MyDispose.
		/// </summary>
		private SoapClient obj;
		/// <summary>
		/// The lock object handed to SoapClient at construction. InvokeEvent also locks on it, so
		/// event marshalling and any client code that uses the same object are serialized.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license string. The string constructor or the RuntimeLicense setter can set it,
		/// and the getter can fill it lazily. It is passed to LicenseHelper2 by RTKCheck and by
		/// Config.
		/// </summary>
		private string rtk;
		/// <summary>
		/// A static key for LicenseManager.LockContext and UnlockContext. While it is held, other
		/// code cannot replace LicenseManager.CurrentContext during the temporary swap in the
		/// constructor.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Holds the License returned by the design-time or default validation path, so MyDispose
		/// can release it. The other two license paths leave it null.
		/// </summary>
		private License lob;
		private static object httpCtx = null;
		/// <summary>
		/// Returns httpCtx if it is set and otherwise the result of GetHttpContextBase, turning any
		/// exception into null. As shown, both sources yield null, so the result is null.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch { return null; }
		}
		private static object GetHttpContextBase() { return null; }
		/// <summary>
		/// The three short constructors all delegate to the (container, rtk) constructor, passing
		/// null for whichever argument they lack.
		/// </summary>
		public Soap() : this(null, null) { }
		public Soap(string rtk) : this(null, rtk) { }
		public Soap(IContainer container) : this(container, null) { }
		/// <summary>
		/// Set after the first LicenseHelper2.F call returns, so that check runs at most once per
		/// instance. If F throws, the flag stays false and the next RTKCheck tries again.
		/// </summary>
		private bool rtk_pass = false;
		public Soap(IContainer container, string rtk) {
			// Adding to the container lets the container dispose the component with its other
			// members. This happens before the client exists, so the component is sited even if
			// client setup fails.
			if (container != null) container.Add(this);
			try {
				// syncObj must exist before SoapClient is built, because the client receives it as
				// its second argument.
				syncObj = new object();
				obj = new SoapClient(this, syncObj);
				// The setters called below are the same ones the public properties use: Sp for
				// Accept, SetSoapAction for ActionURI, So for Authorization, SJ for AuthScheme, SW
				// for FollowRedirects, pH for LocalFile, mt for Password, XV for SSLProvider, nU
				// for Timeout, mH for User and SetResponseNamespace for XPath. They reset each of
				// these to an empty string or a number before first use.
				obj.EU("GardeLia");
				obj.vv("8648");
				obj.Sp("");
				obj.SetSoapAction("");
				obj.So("");
				obj.SJ(0);
				obj.SW(0);
				obj.pH("");
				obj.SetMethodName("");
				obj.SetMethodNamespace("");
				obj.mt("");
				obj.SetEncodingNamespace("http://schemas.xmlsoap.org/soap/encoding/");
				obj.XV(0);
				// Timeout starts at 60, which matches the DefaultValue(60) attribute on Timeout.
				// The designer therefore treats a fresh component as unchanged and does not
				// serialize the value.
				obj.nU(60);
				obj.SetTransferredDataLimit(0);
				obj.SetRequestUrl("");
				obj.mH("");
				obj.SetResponseNamespace("");
			}
			catch (EngineException2) { }
			// A caller-supplied runtime license takes priority. It is stored, then checked through
			// RTKCheck, which also sets rtk_pass so later method calls skip the check.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type serializes concurrent constructors in this
				// process, so two of them cannot interleave the swap and restore of the global
				// CurrentContext.
				lock (typeof(LicenseManager)) {
					LicenseContext licenseManagerContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						// Setting CurrentContext must come before LockContext, because
						// LicenseManager rejects changes to CurrentContext while the context is
						// locked.
						LicenseManager.LockContext(licenseManagerLock);
						// In this path, validation failures are swallowed and the returned License
						// is not kept, so lob stays null.
						LicenseManager.Validate(typeof(Soap), this);
					}
					catch (Exception) { }
					finally {
						// UnlockContext has to run before the next line; restoring CurrentContext
						// while the context is still locked would throw from LicenseManager.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = licenseManagerContext;
					}
				}
			}
			else lob = LicenseManager.Validate(typeof(Soap), this);
		}
		/// <summary>
		/// A designer-facing property. The getter returns a fixed build string, and the custom
		/// Editor attribute supplies the dialog shown in the property grid.
		/// ParenthesizePropertyName places it at the top of the grid.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("GardeLia 2022 - www.component-vendor.example")]
		[Editor("nsoftware.GardeLia.AboutSoapTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor,System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		public string About {
			get {
return "GardeLia 2022 [Build 8648]";
			}
			// The empty setter lets the designer and serializers assign About without error; the
			// value is discarded.
			set {  }
		}



		/// <summary>
		/// Exposes the runtime license string. It is hidden from the property grid, and its
		/// DesignerSerializationVisibility is Content.
		/// </summary>
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("SOAP")]
		public string RuntimeLicense
		{
			get {
				// A non-empty cached rtk is returned without calling the helper.
				if (rtk != null && rtk.Length > 0) return rtk;
				else {
					try {
						int c = 0;
						// Asks LicenseHelper2.d for a value and caches it in rtk, so a non-empty
						// result is returned directly on later reads. The counter c is passed by
						// reference and then ignored.
						rtk = FtpClient.LicenseHelper2.d(55, typeof(Soap), ref c);
					}
					catch(Exception) {}
					// If the helper threw or returned null, callers get an empty string rather
					// than null.
					return rtk ?? "";
				}
			}
			set {
				// Null and empty assignments are ignored, so assigning "" does not clear an
				// existing key.
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				// "-" is the only value that clears the key: the check above stores "-" first, and
				// this line then resets it to null. After that, the next read of RuntimeLicense
				// asks the helper again.
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Runs the LicenseHelper2.F check with the current rtk once per instance. Because rtk_pass
		/// is never reset, changing RuntimeLicense after the first check does not trigger another
		/// one.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				FtpClient.LicenseHelper2.F(55, typeof(Soap), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// The License is disposed and nulled first, so a repeated call skips it. The client is
		/// disposed on every call in which obj is non-null.
		/// </summary>
		private void MyDispose() {
			if (lob != null) { lob.Dispose(); lob = null; }
			if(obj != null)
				obj.Dispose();
		}
		/// <summary>
		/// The try/finally makes base.Dispose, which detaches the component from its site and
		/// container, run even if releasing the license or client throws. The cleanup runs for both
		/// disposing values.
		/// </summary>
		protected override void 	Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}
		/// <summary>
		/// Fired with a status code and description once a connection attempt ends, successful or
		/// not.
		/// </summary>
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;
		public delegate void OnConnectedHandler(object sender, SoapConnectedEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (OnConnected != null) {
				SoapConnectedEventArgs e = new SoapConnectedEventArgs();
				e.Charset = obj.pH();
				e._StatusCode = statusCode;
				e._Description = description;

				try {
					// Posting is used only when a context is set and differs from the calling
					// thread's context. When the Fire* method already runs on the target context,
					// posting and then waiting would block the very thread that must run the
					// callback, so the handler is called directly instead.
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnConnected, e);
					} else
						OnConnected(this, e);
				}catch (Exception eEE) {
					EngineException2 _ex = new EngineException2(eEE, -1, "An unhandled error occurred in the Connected event handler: " + eEE.Message);
					ReportEventError(_ex);
					obj.StoreEventError(_ex);
				}
			}
		}

		/// <summary>
		/// Reports connection state changes; the args add a ConnectionEvent string to the status
		/// code and description.
		/// </summary>
		[Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		public delegate void OnConnectionStatusHandler(object sender, SoapConnectionStatusEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				SoapConnectionStatusEventArgs e = new SoapConnectionStatusEventArgs();
				e.Charset = obj.pH();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnConnectionStatus, e);
					} else
						OnConnectionStatus(this, e);
				}catch (Exception eEE) {
					EngineException2 _ex = new EngineException2(eEE, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + eEE.Message);
					ReportEventError(_ex);
					obj.StoreEventError(_ex);
				}
			}
		}

		/// <summary>
		/// Raised when a connection closes; it uses the same status-code and description pair as
		/// OnConnected.
		/// </summary>
		[Description("This event is fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;
		public delegate void OnDisconnectedHandler(object sender, SoapDisconnectedEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected != null) {
				SoapDisconnectedEventArgs e = new SoapDisconnectedEventArgs();
				e.Charset = obj.pH();
				e._StatusCode = statusCode;
				e._Description = description;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnDisconnected, e);
					} else
						OnDisconnected(this, e);
				}catch (Exception eEE) {
					EngineException2 _ex = new EngineException2(eEE, -1, "An unhandled error occurred in the Disconnected event handler: " + eEE.Message);
					ReportEventError(_ex);
					obj.StoreEventError(_ex);
				}
			}
		}

		/// <summary>
		/// Raised at the end of a document transfer. The direction value comes from the caller
		/// unchanged and is not interpreted here.
		/// </summary>
		[Description("Fired when a document finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		public delegate void OnEndTransferHandler(object sender, SoapEndTransferEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null) {
				SoapEndTransferEventArgs e = new SoapEndTransferEventArgs();
				e.Charset = obj.pH();
				e._Direction = direction;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnEndTransfer, e);
					} else
						OnEndTransfer(this, e);
				}catch (Exception eEE) {
					EngineException2 _ex = new EngineException2(eEE, -1, "An unhandled error occurred in the EndTransfer event handler: " + eEE.Message);
					ReportEventError(_ex);
					obj.StoreEventError(_ex);
				}
			}
		}

		/// <summary>
		/// Carries error codes reported by the client. ReportEventError also uses it to surface
		/// exceptions thrown by other event handlers.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, SoapErrorEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				SoapErrorEventArgs e = new SoapErrorEventArgs();
				e.Charset = obj.pH();
				e._ErrorCode = errorCode;
				e._Description = description;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					} else
						OnError(this, e);
				}catch (Exception eEE) {
					// This catch does not call ReportEventError. Doing so would hand the error
					// back to the OnError handler that just threw, so the exception is only stored
					// on the client.
					EngineException2 _ex = new EngineException2(eEE, -1, "An unhandled error occurred in the Error event handler: " + eEE.Message);
					obj.StoreEventError(_ex);
				}
			}
		}

		/// <summary>
		/// Raised once per received header line, with the field name and its value.
		/// </summary>
		[Description("This event is fired every time a header line comes in.")]
		public event OnHeaderHandler OnHeader;
		public delegate void OnHeaderHandler(object sender, SoapHeaderEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string val) {
			if (OnHeader != null) {
				SoapHeaderEventArgs e = new SoapHeaderEventArgs();
				e.Charset = obj.pH();
				e._Field = field;
				e._Value = val;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnHeader, e);
					} else
						OnHeader(this, e);
				}catch (Exception eEE) {
					EngineException2 _ex = new EngineException2(eEE, -1, "An unhandled error occurred in the Header event handler: " + eEE.Message);
					ReportEventError(_ex);
					obj.StoreEventError(_ex);
				}
			}
		}

		/// <summary>
		/// Log messages arrive with a numeric level and a type string, which are passed through
		/// unchanged.
		/// </summary>
		[Description("This event fires once for each log message.")]
		public event OnLogHandler OnLog;
		public delegate void OnLogHandler(object sender, SoapLogEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType) {
			if (OnLog != null) {
				SoapLogEventArgs e = new SoapLogEventArgs();
				e.Charset = obj.pH();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnLog, e);
					} else
						OnLog(this, e);
				}catch (Exception eEE) {
					EngineException2 _ex = new EngineException2(eEE, -1, "An unhandled error occurred in the Log event handler: " + eEE.Message);
					ReportEventError(_ex);
					obj.StoreEventError(_ex);
				}
			}
		}

		[Description("This event is fired when a redirection is received from the server.")]
		public event OnRedirectHandler OnRedirect;
		public delegate void OnRedirectHandler(object sender, SoapRedirectEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirect(string location, bool[] accept) {
			if (OnRedirect != null) {
				SoapRedirectEventArgs e = new SoapRedirectEventArgs();
				e.Charset = obj.pH();
				e._Location = location;
				e._Accept = accept[0];

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnRedirect, e);
					} else
						OnRedirect(this, e);
				}catch (Exception eEE) {
					EngineException2 _ex = new EngineException2(eEE, -1, "An unhandled error occurred in the Redirect event handler: " + eEE.Message);
					ReportEventError(_ex);
					obj.StoreEventError(_ex);
				}
				// The copy-back runs after the catch, so the handler's Accept choice is returned
				// even when the handler threw. The posted route also works here, because
				// InvokeEvent waits until the handler has finished with the same args object.
				Array.Copy(new bool[]{e._Accept}, 0, accept, 0, 1);
			}
		}

		[Description("This event is fired for every cookie set by the server.")]
		public event OnSetCookieHandler OnSetCookie;
		public delegate void OnSetCookieHandler(object sender, SoapSetCookieEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string val, string expires, string domain, string path, bool secure) {
			if (OnSetCookie != null) {
				SoapSetCookieEventArgs e = new SoapSetCookieEventArgs();
				e.Charset = obj.pH();
				e._Name = name;
				e._Value = val;
				e._Expires = expires;
				e._Domain = domain;
				e._Path = path;
				e._Secure = secure;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSetCookie, e);
					} else
						OnSetCookie(this, e);
				}catch (Exception eEE) {
					EngineException2 _ex = new EngineException2(eEE, -1, "An unhandled error occurred in the SetCookie event handler: " + eEE.Message);
					ReportEventError(_ex);
					obj.StoreEventError(_ex);
				}
			}
		}

		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		public delegate void OnSSLServerAuthenticationHandler(object sender, SoapSSLServerAuthenticationEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				SoapSSLServerAuthenticationEventArgs e = new SoapSSLServerAuthenticationEventArgs();
				e.Charset = obj.pH();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLServerAuthentication, e);
					} else
						OnSSLServerAuthentication(this, e);
				}catch (Exception eEE) {
					EngineException2 _ex = new EngineException2(eEE, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + eEE.Message);
					ReportEventError(_ex);
					obj.StoreEventError(_ex);
				}
				Array.Copy(new bool[]{e._Accept}, 0, accept, 0, 1);
			}
		}

		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		public delegate void OnSSLStatusHandler(object sender, SoapSSLStatusEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				SoapSSLStatusEventArgs e = new SoapSSLStatusEventArgs();
				e.Charset = obj.pH();
				e._Message = message;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLStatus, e);
					} else
						OnSSLStatus(this, e);
				}catch (Exception eEE) {
					EngineException2 _ex = new EngineException2(eEE, -1, "An unhandled error occurred in the SSLStatus event handler: " + eEE.Message);
					ReportEventError(_ex);
					obj.StoreEventError(_ex);
				}
			}
		}

		/// <summary>
		/// Raised when body transfer starts, after the headers; the pairing OnEndTransfer reports
		/// the same direction value.
		/// </summary>
		[Description("Fired when a document starts transferring (after the headers).")]
		public event OnStartTransferHandler OnStartTransfer;
		public delegate void OnStartTransferHandler(object sender, SoapStartTransferEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null) {
				SoapStartTransferEventArgs e = new SoapStartTransferEventArgs();
				e.Charset = obj.pH();
				e._Direction = direction;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStartTransfer, e);
					} else
						OnStartTransfer(this, e);
				}catch (Exception eEE) {
					EngineException2 _ex = new EngineException2(eEE, -1, "An unhandled error occurred in the StartTransfer event handler: " + eEE.Message);
					ReportEventError(_ex);
					obj.StoreEventError(_ex);
				}
			}
		}

		[Description("This event is fired when the HTTP status line is received from the server.")]
		public event OnStatusHandler OnStatus;
		public delegate void OnStatusHandler(object sender, SoapStatusEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string HTTPVersion, int statusCode, string description) {
			if (OnStatus != null) {
				SoapStatusEventArgs e = new SoapStatusEventArgs();
				e.Charset = obj.pH();
				e._HTTPVersion = HTTPVersion;
				e._StatusCode = statusCode;
				e._Description = description;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStatus, e);
					} else
						OnStatus(this, e);
				}catch (Exception eEE) {
					EngineException2 _ex = new EngineException2(eEE, -1, "An unhandled error occurred in the Status event handler: " + eEE.Message);
					ReportEventError(_ex);
					obj.StoreEventError(_ex);
				}
			}
		}

		/// <summary>
		/// OnTransfer is the DefaultEvent. Its args carry the direction, a long byte count and an
		/// int percentage taken straight from the caller.
		/// </summary>
		[Description("Fired while the response transfers.")]
		public event OnTransferHandler OnTransfer;
		public delegate void OnTransferHandler(object sender, SoapTransferEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone) {
			if (OnTransfer != null) {
				SoapTransferEventArgs e = new SoapTransferEventArgs();
				e.Charset = obj.pH();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnTransfer, e);
					} else
						OnTransfer(this, e);
				}catch (Exception eEE) {
					EngineException2 _ex = new EngineException2(eEE, -1, "An unhandled error occurred in the Transfer event handler: " + eEE.Message);
					ReportEventError(_ex);
					obj.StoreEventError(_ex);
				}
			}
		}

		/// <summary>
		/// Calls OnError synchronously on the current thread, without the InvokeThrough context,
		/// and leaves Charset unset. An exception thrown by that handler escapes the calling Fire*
		/// method's catch block, so StoreEventError is then skipped for the original error.
		/// </summary>
		private void ReportEventError(EngineException2 ce) {
			if (OnError != null) {
				SoapErrorEventArgs ceea = new SoapErrorEventArgs();
				ceea._ErrorCode = ce.S();
				ceea._Description = ce.e();
				OnError(this, ceea);
			}
		}

		/// <summary>
		/// When this is null, every handler runs directly on whatever thread calls the Fire*
		/// method.
		/// </summary>
		private SynchronizationContext invoker;
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}
		/// <summary>
		/// Posts the handler call to the context and blocks the caller until the callback has run.
		/// syncObj stays held for the whole wait, so posted events are delivered one at a time. The
		/// loop has no exit other than finished becoming true.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				// The posted callback sets finished in a finally block, so the wait below ends
				// even when the handler throws. The exception itself is kept and
				// rethrown here.
				System.Exception handlerError = null;
				// DynamicInvoke wraps a handler's exception in TargetInvocationException, so
				// InnerException is unwrapped to rethrow the handler's own exception to the Fire*
				// method's catch.
				invoker.Post(obj => { try { onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs }); } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally { finished = true; } }, null);
				while (!finished) {
					ThreadWaiter2.by(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}
		/// <summary>
		/// The getter reads the sync object through the client's ISyncRootProvider interface, and
		/// the setter passes the new object to the client's mU.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public Object SyncRoot {
			get { return ((ISyncRootProvider)obj).u(); }
			set { obj.mU(value); }
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SOAP")]
		[Description("This property includes a list of acceptable MIME types for the request.")]
		[DefaultValue("")]
		public string Accept
		{
			get {
				try {
					return obj.GetAccept();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.Sp(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SOAP")]
		[Description("The value of the SOAP-Action header.")]
		[DefaultValue("")]
		public string ActionURI
		{
			get {
				try {
					return obj.GetSoapAction();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.SetSoapAction(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SOAP")]
		[Description("This property includes the Authorization string to be sent to the server.")]
		[DefaultValue("")]
		public string Authorization
		{
			get {
				try {
					return obj.iF();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.So(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SOAP")]
		[Description("The authentication scheme to use when server authentication is required.")]
		[DefaultValue(SoapAuthSchemes.authBasic)]
		public SoapAuthSchemes AuthScheme
		{
			get {
				try {
					return (SoapAuthSchemes) obj.iy();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.SJ((int)value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAP")]
		[Description("This shows whether the component is connected.")]
		[DefaultValue(false)]
		public bool Connected
		{
			get {
				try {
					return obj.nm();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.pn(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAP")]
		[Description("Content type for SOAP request data.")]
		[DefaultValue("text/xml")]
		public string ContentType
		{
			get {
				try {
					return obj.te();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.lZ(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SOAP")]
		[Description("This property includes a collection of cookies.")]
		public HTTPCookieList Cookies
		{
			get {
				try {
					return new HTTPCookieList(obj.iv(), false);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("SOAP")]
		[Description("Actor of any faults returned by the SOAP server.")]
		[DefaultValue("")]
		public string FaultActor
		{
			get {
				try {
					return obj.GetFaultActor();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("SOAP")]
		[Description("Code of any faults returned by the SOAP server.")]
		[DefaultValue("")]
		public string FaultCode
		{
			get {
				try {
					return obj.GetFaultCode();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("SOAP")]
		[Description("Textual description of any faults returned by the SOAP server.")]
		[DefaultValue("")]
		public string FaultString
		{
			get {
				try {
					return obj.GetFaultString();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SOAP")]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall
		{
			get {
				try {
					FirewallSettings _o = obj.qr();
					return (_o != null) ? new Firewall(_o) : null;
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.bV((value != null)? value.Unwrap() : null);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return this.Firewall != null; }
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SOAP")]
		[Description("This property determines what happens when the server issues a redirect.")]
		[DefaultValue(SoapFollowRedirects.frNever)]
		public SoapFollowRedirects FollowRedirects
		{
			get {
				try {
					return (SoapFollowRedirects) obj.iD();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.SW((int)value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("SOAP")]
		[Description("The current status of the component.")]
		[DefaultValue(true)]
		public bool Idle
		{
			get {
				try {
					return obj.IsIdle();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAP")]
		[Description("This property includes a date determining the maximum age of the desired document.")]
		[DefaultValue("")]
		public string IfModifiedSince
		{
			get {
				try {
					return obj.GetIfModifiedSince();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.SetIfModifiedSince(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SOAP")]
		[Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
		[DefaultValue("")]
		public string LocalFile
		{
			get {
				try {
					return obj.pD();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.pH(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAP")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		public string LocalHost
		{
			get {
				try {
					return obj.pa();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.mf(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SOAP")]
		[Description("The remote Method .")]
		[DefaultValue("")]
					public string Method
		{
			get {
				try {
					return obj.GetMethodName();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.SetMethodName(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SOAP")]
		[Description("The URI corresponding to the SOAP Method .")]
		[DefaultValue("")]
		public string MethodURI
		{
			get {
				try {
					return obj.GetMethodNamespace();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.SetMethodNamespace(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SOAP")]
		[Description("A collection of namespaces in the current stack.")]
		public XMLNamespaceList Namespaces
		{
			get {
				try {
					return new XMLNamespaceList(obj.GetNamespaceDeclarations(), false);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAP")]
		[Description("This property includes other headers as determined by the user (optional).")]
		[DefaultValue("")]
		public string OtherHeaders
		{
			get {
				try {
					return obj.nW();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.ms(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SOAP")]
		[Description("A collection of parameters for the SOAP Method .")]
		public SOAPParamList Params
		{
			get {
				try {
					return new SOAPParamList(obj.GetParameters(), false);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("SOAP")]
		[Description("This property includes a collection of headers returned from the last request.")]
		public HeaderList ParsedHeaders
		{
			get {
				try {
					return new HeaderList(obj.iG(), true);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SOAP")]
		[Description("This property includes a password if authentication is to be used.")]
		[DefaultValue("")]
		public string Password
		{
			get {
				try {
					return obj.nv();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.mt(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAP")]
		[Description("This property includes a browser- or server-specific header line (optional).")]
		[DefaultValue("")]
		public string Pragma
		{
			get {
				try {
					return obj.GetPragma();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.SetPragma(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SOAP")]
		[Description("This property includes a set of properties related to proxy access.")]
		public Proxy Proxy
		{
			get {
				try {
					AuthenticationInfo _o = obj.tB();
					return (_o != null) ? new Proxy(_o) : null;
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.lR((value != null)? value.Unwrap() : null);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return this.Proxy != null; }
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAP")]
		[Description("This property includes the referer URL/document (optional).")]
		[DefaultValue("")]
		public string Referer
		{
			get {
				try {
					return obj.GetReferer();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.SetReferer(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("SOAP")]
		[Description("Value returned by the SOAP Method .")]
		[DefaultValue("")]
		public string ReturnValue
		{
			get {
				try {
					return obj.GetFirstParameterValue();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SOAP")]
		[Description("The type of SOAP Encoding used for SOAP requests.")]
		[DefaultValue("http://schemas.xmlsoap.org/soap/encoding/")]
		public string SOAPEncoding
		{
			get {
				try {
					return obj.GetEncodingNamespace();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.SetEncodingNamespace(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAP")]
		[Description("Contents of the optional SOAP header sent to the server.")]
		[DefaultValue("")]
		public string SOAPHeader
		{
			get {
				try {
					return obj.GetHeaderXml();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.SetHeaderXml(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAP")]
		[Description("Full contents of the SOAP packet.")]
		[DefaultValue("")]
		public string SOAPPacket
		{
			get {
				try {
					return obj.GetEnvelopeText();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.SetRequestText(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SOAP")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor,System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert
		{
			get {
				try {
					CertificateHandle _o = obj.qc();
					return (_o != null) ? new Certificate(_o) : null;
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.Xr((value != null)? value.Unwrap() : null);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SOAP")]
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor,System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert
		{
			get {
				try {
					CertificateHandle _o = obj.qN();
					return (_o != null) ? new Certificate(_o) : null;
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.XS((value != null)? value.Unwrap() : null);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert != null; }
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SOAP")]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[DefaultValue(SoapSSLProviders.sslpAutomatic)]
		public SoapSSLProviders SSLProvider
		{
			get {
				try {
					return (SoapSSLProviders) obj.qV();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.XV((int)value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("SOAP")]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		public Certificate SSLServerCert
		{
			get {
				try {
					CertificateHandle _o = obj.qP();
					return (_o != null) ? new Certificate(_o) : null;
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false; }
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAP")]
		[Description("This property is the first line of the last server response.")]
		[Browsable(false)]
		[ReadOnly(true)]
		public string StatusLine
		{
			get {
				try {
					return obj.im();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[DefaultValue(60)]
		[Description("A timeout for the component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("SOAP")]
		public int Timeout
		{
			get {
				try {
					// The getter reads through the client's ITimeoutControl interface, but the
					// setter uses nU, the same call that sets 60 in the constructor.
					return ((ITimeoutControl)obj).V();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.nU(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("SOAP")]
		[Description("This property includes the contents of the last response from the server.")]
		public byte[] TransferredDataB
		{
			get {
				try {
					return obj.iW();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[DefaultValue("")]
		[Category("SOAP")]
		[Description("This property includes the contents of the last response from the server.")]
						[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string TransferredData
		{
			get {
				try {
					// Decodes the response bytes with the charset the client reports from pH(), so
					// both values come from the client at the moment of the read.
					return FtpClient.StringConverter.F(obj.iW(), obj.pH());
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SOAP")]
		[Description("This property specifies the the maximum amount of data to be transferred.")]
		[DefaultValue(0L)]
		public long TransferredDataLimit
		{
			get {
				try {
					return obj.GetTransferredDataLimit();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.SetTransferredDataLimit(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAP")]
		[Description("This property includes the full set of headers as received from the server.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string TransferredHeaders
		{
			get {
				try {
					return obj.iX();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SOAP")]
		[Description("This property specifies the URL to fetch.")]
		[DefaultValue("")]
		public string URL
		{
			get {
				try {
					return obj.GetRequestUrl();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.SetRequestUrl(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SOAP")]
		[Description("This property includes a user name if authentication is to be used.")]
		[DefaultValue("")]
		public string User
		{
			get {
				try {
					return obj.nk();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.mH(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAP")]
		[Description("Format of data returned or set.")]
		[DefaultValue(SoapValueFormats.vfXML)]
		public SoapValueFormats ValueFormat
		{
			get {
				try {
					return (SoapValueFormats) obj.GetParameterFormat();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.SetParameterFormat((int)value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SOAP")]
		[Description("A collection of attributes of the current element.")]
		[Browsable(false)]
		public XMLAttributeList XAttributes
		{
			get {
				try {
					return new XMLAttributeList(obj.GetResponseHeaders(), true);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Collection of child elements of the current element.")]
		[Browsable(false)]
		[Category("SOAP")]
		public XMLElementList XChildren
		{
			get {
				try {
					return new XMLElementList(obj.GetResponseNodes(), true);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("XPath")]
		[Description("The name of the element pointed to by XPath .")]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string XElement
		{
			get {
				try {
					return obj.GetResponseElementName();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[Category("XPath")]
		[Description("The namespace of the element pointed to by XPath .")]
		[ReadOnly(true)]
		public string XNamespace
		{
			get {
				try {
					return obj.GetResponseValue();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("XPath")]
		[Description("The parent of the element pointed to by XPath .")]
		public string XParent
		{
			get {
				try {
					return obj.GetResponsePrefix();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A path into the SOAPPacket received by the server.")]
		[Category("XPath")]
		[DefaultValue("")]
		public string XPath
		{
			get {
				try {
					return obj.GetResponseNamespace();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
			set {
				try { 
					obj.SetResponseNamespace(value);
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[ReadOnly(true)]
		[Description("The prefix of the element pointed to by XPath .")]
		[Category("XPath")]
		public string XPrefix
		{
			get {
				try {
					return obj.GetResponseName();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		[Browsable(true)]
		[ReadOnly(true)]
		[Description("The text of the element pointed to by XPath .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("XPath")]
		public string XText
		{
			get {
				try {
					return obj.GetResultText();
				}catch(EngineException2 _ex) {
					throw new GardeLiaSoapException(_ex);
				}
			}
		}
		/// <summary>
		/// The method pattern used from here on: RTKCheck runs first and outside the try, so its
		/// exception is not wrapped. Only then is the client called, and EngineException2 is
		/// rethrown as GardeLiaSoapException.
		/// </summary>
		public void AddCookie(string cookieName, string cookieValue) {
			RTKCheck();
			try {
				obj.Jf(cookieName, cookieValue);
			}catch(EngineException2 _ex) {
				throw new GardeLiaSoapException(_ex);
			}
		}
		/// <summary>
		/// Adds a prefix and namespace pair through AddNamespaceDeclaration; the Namespaces
		/// property returns the client's collection of declarations.
		/// </summary>
		public void AddNamespace(string prefix, string namespaceURI) {
			RTKCheck();
			try {
				obj.AddNamespaceDeclaration(prefix, namespaceURI);
			}catch(EngineException2 _ex) {
				throw new GardeLiaSoapException(_ex);
			}
		}
		/// <summary>
		/// Adds a parameter through the client's AddParameter; Params and Value read the client's
		/// parameter data.
		/// </summary>
		public void AddParam(string paramName, string paramValue) {
			RTKCheck();
			try {
				obj.AddParameter(paramName, paramValue);
			}catch(EngineException2 _ex) {
				throw new GardeLiaSoapException(_ex);
			}
		}
		/// <summary>
		/// Returns the string from the client's SelectString for the given attribute name.
		/// </summary>
		public string Attr(string attrName) {
			RTKCheck();
			try {
				return obj.SelectString(attrName);
			}catch(EngineException2 _ex) {
				throw new GardeLiaSoapException(_ex);
			}
		}
		/// <summary>
		/// Calls SendEnvelope on the client; this method returns nothing.
		/// </summary>
		public void BuildPacket() {
			RTKCheck();
			try {
				obj.SendEnvelope();
			}catch(EngineException2 _ex) {
				throw new GardeLiaSoapException(_ex);
			}
		}
		/// <summary>
		/// Four exact, case-sensitive keys are answered locally, with no RTKCheck and no client
		/// call. A key that starts with UseFIPSCompliantAPI, ignoring case and leading spaces, and
		/// has '=' after the first character also goes to LicenseHelper2.V and then to the client.
		/// For example, " usefipscompliantapi=true" matches but "UseFIPSCompliantAPI" does not. A
		/// null string skips every local test and goes to DoConfig.
		/// </summary>
		public string Config(string configurationString) {
			if (configurationString == "NodeID") return FtpClient.NodeIdentity.q();
			else if (configurationString == "BuildInfo") return "22.0.8648";
			else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return FtpClient.LicenseHelper2.xE(55, typeof(Soap), rtk, "");
			else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				FtpClient.LicenseHelper2.V(rtk);
			// Every other string, including the UseFIPSCompliantAPI case, goes through the license
			// check before the client's DoConfig.
			RTKCheck();
			try {
				return obj.DoConfig(configurationString);
			}
			catch (EngineException2 _ex) {
				throw new GardeLiaSoapException(_ex);
			}
		}
		/// <summary>
		/// Reaches the client through its ITimeoutControl interface rather than a direct SoapClient
		/// method.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				((ITimeoutControl)obj).qT();
			}catch(EngineException2 _ex) {
				throw new GardeLiaSoapException(_ex);
			}
		}
		/// <summary>
		/// Calls ReceiveResponse; after it returns, the response-side properties read from the
		/// client.
		/// </summary>
		public void EvalPacket() {
			RTKCheck();
			try {
				obj.ReceiveResponse();
			}catch(EngineException2 _ex) {
				throw new GardeLiaSoapException(_ex);
			}
		}
		/// <summary>
		/// Answers through HasNode. TryXPath below returns a bool from a different client call,
		/// NodeExists.
		/// </summary>
		public bool HasXPath(string XPath) {
			RTKCheck();
			try {
				return obj.HasNode(XPath);
			}catch(EngineException2 _ex) {
				throw new GardeLiaSoapException(_ex);
			}
		}
		/// <summary>
		/// Cancel is called through the same RTKCheck and exception-wrapping path as every other
		/// method.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
			try {
				obj.Cancel();
			}catch(EngineException2 _ex) {
				throw new GardeLiaSoapException(_ex);
			}
		}
		/// <summary>
		/// Resets through the client's Reset. The component's own fields, such as rtk, invoker and
		/// rtk_pass, are not touched.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.Reset();
			}catch(EngineException2 _ex) {
				throw new GardeLiaSoapException(_ex);
			}
		}
		/// <summary>
		/// SendPacket calls SendAndReceive, while SendRequest below calls Execute. BuildPacket and
		/// EvalPacket each cover one direction on its own.
		/// </summary>
		public void SendPacket() {
			RTKCheck();
			try {
				obj.SendAndReceive();
			}catch(EngineException2 _ex) {
				throw new GardeLiaSoapException(_ex);
			}
		}
		public void SendRequest() {
			RTKCheck();
			try {
				obj.Execute();
			}catch(EngineException2 _ex) {
				throw new GardeLiaSoapException(_ex);
			}
		}
		/// <summary>
		/// Returns the client's NodeExists result for the given expression.
		/// </summary>
		public bool TryXPath(string xpath) {
			RTKCheck();
			try {
				return obj.NodeExists(xpath);
			}catch(EngineException2 _ex) {
				throw new GardeLiaSoapException(_ex);
			}
		}
		/// <summary>
		/// Looks up the parameter by name through GetParameter and returns the client's string.
		/// </summary>
		public string Value(string paramName) {
			RTKCheck();
			try {
				return obj.GetParameter(paramName);
			}catch(EngineException2 _ex) {
				throw new GardeLiaSoapException(_ex);
			}
		}
	}





}
