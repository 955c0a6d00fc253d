using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Common;
using WebSocketConnection = TlsHandshake.AsyncWebSocketClient;
using ProxySettings = CertificateTools.ProxyConfiguration;
using Proxy = nsoftware.IPWorks.Proxy;
using HTTPCookieList = nsoftware.IPWorks.HTTPCookieList;

namespace nsoftware.async.IPWorks {
#pragma warning disable CA1052
	[DefaultEvent("OnSSLStatus")]
	[LicenseProvider(typeof(WSClientExtraValues))]
	public class WSClient: System.ComponentModel.Component, ConnectionEventSink, ISslEvents {
		/// <summary>
		/// This key is passed to both LicenseManager.LockContext and UnlockContext, and
		/// UnlockContext must receive the same object that LockContext got. Making it static lets
		/// every instance share one key.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		/// <summary>
		/// Gets the current HTTP context in use.
		/// </summary>
		/// <returns>
		/// An System.Object containing the current HttpContext or null.
		/// </returns>
		static private object GetHttpContext() {
			// Any exception during the lookup counts as having no HTTP context, which sends the
			// constructor down the plain LicenseManager.Validate path.
			try {
				return (httpCtx ?? GetHttpContextBase());
			} catch {
				return null;
			}
		}
		static private object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Walks the InnerException chain and rethrows the first TaskCanceledException it finds. A
		/// cancelled call then surfaces as cancellation instead of being wrapped in
		/// IPWorksException by the caller. Only TaskCanceledException is matched; a plain
		/// OperationCanceledException in the chain does not count. When nothing matches, the method
		/// returns and the caller wraps the original exception.
		/// </summary>
		private void CheckCancelException(System.Exception e) {
			var ce = e;
			while (ce != null) {
				if (ce is TaskCanceledException) {
					throw ce;
				} else {
					ce = ce.InnerException;
				}
			}
		}

		/// <summary>
		/// Handlers return Task so each one can be awaited. The Fire methods walk GetInvocationList
		/// because invoking a multicast delegate of this type directly would only return the Task
		/// of the last handler.
		/// </summary>
		public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

		private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();
public WSClient() : this(null, null) {}
		public WSClient(string rtk) : this(null, rtk) {}

		public WSClient(IContainer container) : this(container, null) {}

		/// <summary>
		/// Adding the component to a container makes the container dispose it. A non-null rtk is
		/// validated immediately. With a null rtk, validation goes through LicenseManager unless
		/// LicenseChecker.RTKAllSet() already reports success.
		/// </summary>
		public WSClient(IContainer container, string rtk) {
			if (container != null) {
				container.Add(this);
			}
			try {
				// syncObj and obj refer to each other. The connection is built with syncObj, and
				// syncObj.Context can only be set once obj exists, so these three lines must stay
				// in this order.
				syncObj = new EventCallRunner(objLock);
				obj = new WebSocketConnection(this, syncObj);
				syncObj.Context = obj;
				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				// These defaults must match the DefaultValue attributes on the matching
				// properties: authBasic, cmtdNone, dfAutomatic, frNever, port 0, sslpAutomatic, a
				// timeout of 60 and empty strings. The designer skips writing any property equal
				// to its DefaultValue, so a mismatch would give designer-created instances a
				// different setting from the one shown.
				obj.SetAuthorization("");
				obj.SetAuthScheme((int)WSClientAuthSchemes.authBasic);
				obj.SetExtensionFlags((int)WSClientCompressionMethods.cmtdNone);
				obj.SetDataMessageType((int)WSClientDataFormats.dfAutomatic);
				obj.SetRedirectMode((int)WSClientFollowRedirects.frNever);
				obj.SetLocalPort((int)0);
				obj.SetPassword("");
				obj.SetSSLProvider((int)WSClientSSLProviders.sslpAutomatic);
				obj.SetTimeout((int)60);
				obj.NavigateTo("");
				obj.SetUsername("");
			} catch(MailException) {
			}
			// A MailException raised while the defaults above were applied is swallowed, so
			// construction continues to the license check with whatever defaults were set.
			if (! LicenseChecker.IsLicensed()) {
				this.rtk = rtk;
				if (this.rtk != null) {
					RTKCheck();
				}
				else {
					// This is the HTTP-hosted path, used outside design time. Validation runs
					// under a temporary RuntimeLicenseContext and any failure is swallowed. The
					// constructor then returns early, so lob stays null on this path.
					if (GetHttpContext() != null) {
						if (LicenseManager.CurrentContext.UsageMode != LicenseUsageMode.Designtime) {
							// The lock on typeof(LicenseManager) serializes the swap of the
							// process-wide CurrentContext between instances constructed at the
							// same time.
							lock (typeof(LicenseManager)) {
								LicenseContext licenseContext = LicenseManager.CurrentContext;
								try {
									LicenseManager.CurrentContext = new RuntimeLicenseContext();
									LicenseManager.LockContext(licenseManagerLock);
									LicenseManager.Validate(typeof(WSClient), this);
								} catch(Exception) {
								} finally {
									// The unlock must come before CurrentContext is restored,
									// because LicenseManager refuses to change CurrentContext
									// while the context is locked.
									LicenseManager.UnlockContext(licenseManagerLock);
									LicenseManager.CurrentContext = licenseContext;
								}
							}
							return;
						}
					}
					// Throws LicenseException when no valid license is found, so construction
					// fails. The returned License is kept so MyDispose can dispose it.
					lob = LicenseManager.Validate(typeof(WSClient), this);
				}
			}
			else {
				// From here on, RTKCheck returns at once for this instance and no per-call license
				// check runs.
				rtk_pass = true;
			}
		}

		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.async.IPWorks.AboutWSClientTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2026 - www.nsoftware.com")]
		public string About {
			get { 
				return "IPWorks 2026 [Build 9785]";
			}
			// Assignments are discarded; the getter always returns the fixed text.
			set {
			}
		}

		/// <summary>This is the runtime license key for the component.</summary>
		[Category("WSClient")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A non-empty key already held takes precedence. Otherwise a key is derived from
				// the development license. Any failure leaves rtk as it was, and the getter
				// returns an empty string rather than null.
				if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
				try {
					int ec = 0;
					this.rtk = LicenseHelper.GetRuntimeLicense(20, typeof(WSClient), ref ec);
				} catch(Exception) {
				}
				return this.rtk != null ? this.rtk : "";
			}
			set {
				// Null or empty assignments are ignored, so they cannot clear the key. Assigning
				// "-" is the only way to reset it to null. rtk_pass is left as it is.
				if (value != null && value.Length > 0) this.rtk = value;
				if (value == "-") this.rtk = null;
			}
		}
		/// <summary>
		/// Called at the start of every public method. rtk_pass is set only after
		/// CheckRuntimeLicense returns, so a check that throws is tried again on the next call.
		/// </summary>
		private void RTKCheck() {
			if (rtk_pass) return;
			LicenseHelper.CheckRuntimeLicense(20, typeof(WSClient), this.rtk);
			rtk_pass = true;
		}

		/// <summary>
		/// lob is nulled after disposal, so repeated calls dispose it only once. obj is not nulled,
		/// so obj.Dispose runs on every call. Later method calls are stopped by the disposed flag,
		/// not by the null check on obj.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) {
				obj.Dispose();
			}
		}

		/// <summary>
		/// base.Dispose runs in the finally block, so the component still leaves its container and
		/// raises Disposed when MyDispose throws. disposed is set only after MyDispose returns.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				if (!disposed) {
					disposed = true;
				}
			} finally {
				base.Dispose(disposing);
			}
		}

		// Event Dispatch Methods
		private async Task ReportEventError(MailException ce, CancellationToken cancellationToken) {
			// Delivers a handler failure to the OnError subscribers. The first OnError handler
			// that throws ends the loop, and its exception is dropped so it cannot escape from
			// inside the dispatcher's catch block. There is no cancellation check between handlers
			// here.
			if (OnError != null) {
				var args = new WSClientErrorEventArgs(cancellationToken);
				args._ErrorCode = ce.GetErrorCode();
				args._Description = ce.GetErrorMessage();
				try {
					foreach (AsyncEventHandler<WSClientErrorEventArgs> handler in OnError.GetInvocationList()) {
						await InvokeHandler(() => handler(this, args));
					}
				} catch (Exception) {
					return;
				}
			}
		}	

		string rtk;
		/// <summary>
		/// True once a runtime license check has passed, or when LicenseChecker.RTKAllSet()
		/// reported success during construction.
		/// </summary>
		bool rtk_pass;
		/// <summary>
		/// Set only by the plain LicenseManager.Validate path in the constructor. MyDispose
		/// disposes it.
		/// </summary>
		private System.ComponentModel.License lob;
		private WebSocketConnection obj;
		private EventCallRunner syncObj;

		/// <summary>
		/// Checked first by every public method and set in Dispose.
		/// </summary>
		private bool disposed;
		/// <summary>
		/// Null means handlers run on whichever thread raises the event.
		/// </summary>
		private System.Threading.SynchronizationContext invoker;

		/// <summary>This event is fired immediately after the WebSocket handshake completes (or fails).</summary>
		[Description("This event is fired immediately after the WebSocket handshake completes (or fails).")]
		public event AsyncEventHandler<WSClientConnectedEventArgs> OnConnected;

		/// <summary>
		/// Called by the connection object. It returns at once when there are no subscribers, so no
		/// args are built. Handlers run in subscription order, each awaited before the next starts.
		/// IncrementActive and DecrementActive are paired through the finally block, so the count
		/// stays balanced when a handler throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual async Task FireConnected(int statusCode, string description, CancellationToken cancellationToken) {
			if (OnConnected == null) return;
			var e = new WSClientConnectedEventArgs(cancellationToken);
			e.Charset = obj.GetCharset();
			e._StatusCode = statusCode;
			e._Description = description;
			objLock.IncrementActive();
			try {
				// When the token is cancelled, ThrowIfCancellationRequested throws before the next
				// handler. That OperationCanceledException is caught below and reported as a
				// handler error like any other.
				Delegate[] dels = OnConnected.GetInvocationList();
				foreach(AsyncEventHandler<WSClientConnectedEventArgs> h in dels) {
					e.CancellationToken.ThrowIfCancellationRequested(); // cancel further info events if this one is canceled
					await InvokeHandler(() => h(this, e));
				}
			}
			catch(Exception ex) {
				// A handler exception stops the remaining handlers. It is wrapped with code -1,
				// shown to OnError first and then handed to the connection object. It is never
				// rethrown to whoever fired the event.
				MailException eex = new MailException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
				await ReportEventError(eex, cancellationToken);
				obj.ReportError(eex);
			} finally {
				objLock.DecrementActive();
			}
		}
		/// <summary>This event is fired to indicate changes in connection state.</summary>
		[Description("This event is fired to indicate changes in connection state.")]
		public event AsyncEventHandler<WSClientConnectionStatusEventArgs> OnConnectionStatus;

		/// <summary>
		/// Follows the same dispatch, cancellation and error-reporting pattern as FireConnected.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual async Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken) {
			if (OnConnectionStatus == null) return;
			var e = new WSClientConnectionStatusEventArgs(cancellationToken);
			e.Charset = obj.GetCharset();
			e._ConnectionEvent = connectionEvent;
			e._StatusCode = statusCode;
			e._Description = description;
			objLock.IncrementActive();
			try {
				Delegate[] dels = OnConnectionStatus.GetInvocationList();
				foreach(AsyncEventHandler<WSClientConnectionStatusEventArgs> h in dels) {
					e.CancellationToken.ThrowIfCancellationRequested(); // cancel further info events if this one is canceled
					await InvokeHandler(() => h(this, e));
				}
			}
			catch(Exception ex) {
				MailException eex = new MailException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
				await ReportEventError(eex, cancellationToken);
				obj.ReportError(eex);
			} finally {
				objLock.DecrementActive();
			}
		}
		/// <summary>This event is fired when data are received.</summary>
		[Description("This event is fired when data are received.")]
		public event AsyncEventHandler<WSClientDataInEventArgs> OnDataIn;

		/// <summary>
		/// Follows the FireConnected pattern. The received bytes are stored in the args as given
		/// and are not copied here. EOM and EOL are passed through unchanged.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual async Task FireDataIn(int dataFormat, byte[] text, bool EOM, bool EOL, CancellationToken cancellationToken) {
			if (OnDataIn != null) {
				var e = new WSClientDataInEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._DataFormat = dataFormat;
				e._TextB = text;
				e._EOM = EOM;
				e._EOL = EOL;
				objLock.IncrementActive();
				try {
					Delegate[] dels = OnDataIn.GetInvocationList();
					foreach (AsyncEventHandler<WSClientDataInEventArgs> h in dels) {
						e.CancellationToken.ThrowIfCancellationRequested(); // cancel further info events if this one is canceled
						await InvokeHandler(() => h(this, e));
					}
				}
				catch (Exception ex) {
					MailException eex = new MailException(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
					await ReportEventError(eex, cancellationToken);
					obj.ReportError(eex);
				} finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>Fired when a connection is closed.</summary>
		[Description("Fired when a connection is closed.")]
		public event AsyncEventHandler<WSClientDisconnectedEventArgs> OnDisconnected;

		/// <summary>
		/// Follows the FireConnected pattern for the close notification.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual async Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken) {
			if (OnDisconnected != null) {
				var e = new WSClientDisconnectedEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
				objLock.IncrementActive();
				try {
					Delegate[] dels = OnDisconnected.GetInvocationList();
					foreach (AsyncEventHandler<WSClientDisconnectedEventArgs> h in dels) {
						e.CancellationToken.ThrowIfCancellationRequested(); // cancel further info events if this one is canceled
						await InvokeHandler(() => h(this, e));
					}
				}
				catch (Exception ex) {
					MailException eex = new MailException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					await ReportEventError(eex, cancellationToken);
					obj.ReportError(eex);
				} finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>Fired when information is available about errors during data delivery.</summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event AsyncEventHandler<WSClientErrorEventArgs> OnError;

		/// <summary>
		/// Unlike the other dispatchers, this one does not pass a failing handler's exception to
		/// ReportEventError, which would invoke OnError again. The failure goes to the connection
		/// object only.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual async Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
			if (OnError != null) {
				var e = new WSClientErrorEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				objLock.IncrementActive();
				try {
					Delegate[] dels = OnError.GetInvocationList();
					foreach (AsyncEventHandler<WSClientErrorEventArgs> h in dels) {
						e.CancellationToken.ThrowIfCancellationRequested(); // cancel further info events if this one is canceled
						await InvokeHandler(() => h(this, e));
					}
				}
				catch (Exception ex) {
					MailException eex = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.ReportError(eex);
				} finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>Fired every time a header line comes in.</summary>
		[Description("Fired every time a header line comes in.")]
		public event AsyncEventHandler<WSClientHeaderEventArgs> OnHeader;

		/// <summary>
		/// Fired once per header line, with the same dispatch and error handling as FireConnected.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual async Task FireHeader(string field, string value, CancellationToken cancellationToken) {
			if (OnHeader != null) {
				var e = new WSClientHeaderEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Field = field;
				e._Value = value;
				objLock.IncrementActive();
				try {
					Delegate[] dels = OnHeader.GetInvocationList();
					foreach (AsyncEventHandler<WSClientHeaderEventArgs> h in dels) {
						e.CancellationToken.ThrowIfCancellationRequested(); // cancel further info events if this one is canceled
						await InvokeHandler(() => h(this, e));
					}
				}
				catch (Exception ex) {
					MailException eex = new MailException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					await ReportEventError(eex, cancellationToken);
					obj.ReportError(eex);
				} finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>This event fires once for each log message.</summary>
		[Description("This event fires once for each log message.")]
		public event AsyncEventHandler<WSClientLogEventArgs> OnLog;

		/// <summary>
		/// Follows the FireConnected pattern. A failing Log handler is reported through OnError,
		/// which can in turn produce further events.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual async Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken) {
			if (OnLog != null) {
				var e = new WSClientLogEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				objLock.IncrementActive();
				try {
					Delegate[] dels = OnLog.GetInvocationList();
					foreach (AsyncEventHandler<WSClientLogEventArgs> h in dels) {
						e.CancellationToken.ThrowIfCancellationRequested(); // cancel further info events if this one is canceled
						await InvokeHandler(() => h(this, e));
					}
				}
				catch (Exception ex) {
					MailException eex = new MailException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					await ReportEventError(eex, cancellationToken);
					obj.ReportError(eex);
				} finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>This event is fired when a ping request or response is received.</summary>
		[Description("This event is fired when a ping request or response is received.")]
		public event AsyncEventHandler<WSClientPingEventArgs> OnPing;

		/// <summary>
		/// Follows the FireConnected pattern. The payload array is stored in the args as given and
		/// is not copied here.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual async Task FirePing(byte[] payload, bool response, CancellationToken cancellationToken) {
			if (OnPing != null) {
				var e = new WSClientPingEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._PayloadB = payload;
				e._Response = response;
				objLock.IncrementActive();
				try {
					Delegate[] dels = OnPing.GetInvocationList();
					foreach (AsyncEventHandler<WSClientPingEventArgs> h in dels) {
						e.CancellationToken.ThrowIfCancellationRequested(); // cancel further info events if this one is canceled
						await InvokeHandler(() => h(this, e));
					}
				}
				catch (Exception ex) {
					MailException eex = new MailException(ex, -1, "An unhandled error occurred in the Ping event handler: " + ex.Message);
					await ReportEventError(eex, cancellationToken);
					obj.ReportError(eex);
				} finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>This event is fired when the component is ready to send data.</summary>
		[Description("This event is fired when the component is ready to send data.")]
		public event AsyncEventHandler<WSClientReadyToSendEventArgs> OnReadyToSend;

		/// <summary>
		/// Follows the FireConnected pattern. The args carry no data beyond Charset and the token.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual async Task FireReadyToSend(CancellationToken cancellationToken) {
			if (OnReadyToSend != null) {
				var e = new WSClientReadyToSendEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				objLock.IncrementActive();
				try {
					Delegate[] dels = OnReadyToSend.GetInvocationList();
					foreach (AsyncEventHandler<WSClientReadyToSendEventArgs> h in dels) {
						e.CancellationToken.ThrowIfCancellationRequested(); // cancel further info events if this one is canceled
						await InvokeHandler(() => h(this, e));
					}
				}
				catch (Exception ex) {
					MailException eex = new MailException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
					await ReportEventError(eex, cancellationToken);
					obj.ReportError(eex);
				} finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>Fired when a redirection is received from the server.</summary>
		[Description("Fired when a redirection is received from the server.")]
		public event AsyncEventHandler<WSClientRedirectEventArgs> OnRedirect;

		/// <summary>
		/// accept is a one-element in/out slot. accept[0] seeds e.Accept, and the value is copied
		/// back after the handlers run, so the caller reads the last value any handler set. accept
		/// is only touched when there is a subscriber. With none, a null or empty array passes
		/// unnoticed and the caller's value stays as it was.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual async Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken) {
			if (OnRedirect != null) {
				var e = new WSClientRedirectEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Location = location;
				e._Accept = accept[0];
				objLock.IncrementActive();
				try {
					Delegate[] dels = OnRedirect.GetInvocationList();
					foreach (AsyncEventHandler<WSClientRedirectEventArgs> h in dels) {
						e.CancellationToken.ThrowIfCancellationRequested(); // cancel further info events if this one is canceled
						await InvokeHandler(() => h(this, e));
					}
				}
				catch (Exception ex) {
					MailException eex = new MailException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
					await ReportEventError(eex, cancellationToken);
					obj.ReportError(eex);
				} finally {
					objLock.DecrementActive();
				}
				// This runs after the finally block, so the write-back happens even when a handler
				// threw. Handlers after the failing one never ran and had no say.
				accept[0] = e._Accept;
			}
		}

		/// <summary>Fired for every cookie set by the server.</summary>
		[Description("Fired for every cookie set by the server.")]
		public event AsyncEventHandler<WSClientSetCookieEventArgs> OnSetCookie;

		/// <summary>
		/// Follows the FireConnected pattern. All cookie attributes are passed as the strings
		/// received, and expires is not parsed here.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual async Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken) {
			if (OnSetCookie != null) {
				var e = new WSClientSetCookieEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Name = name;
				e._Value = value;
				e._Expires = expires;
				e._Domain = domain;
				e._Path = path;
				e._Secure = secure;
				objLock.IncrementActive();
				try {
					Delegate[] dels = OnSetCookie.GetInvocationList();
					foreach (AsyncEventHandler<WSClientSetCookieEventArgs> h in dels) {
						e.CancellationToken.ThrowIfCancellationRequested(); // cancel further info events if this one is canceled
						await InvokeHandler(() => h(this, e));
					}
				}
				catch (Exception ex) {
					MailException eex = new MailException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
					await ReportEventError(eex, cancellationToken);
					obj.ReportError(eex);
				} finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>Fired after the server presents its certificate to the client.</summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event AsyncEventHandler<WSClientSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

		/// <summary>
		/// This uses the same one-element accept slot as FireRedirect. With no
		/// OnSSLServerAuthentication subscriber, accept[0] is left exactly as the caller set it.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual async Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken) {
			if (OnSSLServerAuthentication != null) {
				var e = new WSClientSSLServerAuthenticationEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				objLock.IncrementActive();
				try {
					Delegate[] dels = OnSSLServerAuthentication.GetInvocationList();
					foreach (AsyncEventHandler<WSClientSSLServerAuthenticationEventArgs> h in dels) {
						e.CancellationToken.ThrowIfCancellationRequested(); // cancel further info events if this one is canceled
						await InvokeHandler(() => h(this, e));
					}
				}
				catch (Exception ex) {
					MailException eex = new MailException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					await ReportEventError(eex, cancellationToken);
					obj.ReportError(eex);
				} finally {
					objLock.DecrementActive();
				}
				// The write-back runs even after a handler failure and carries the value held at
				// the moment of the failure.
				accept[0] = e._Accept;
			}
		}

		/// <summary>Fired when secure connection progress messages are available.</summary>
		[Description("Fired when secure connection progress messages are available.")]
		public event AsyncEventHandler<WSClientSSLStatusEventArgs> OnSSLStatus;

		/// <summary>
		/// Follows the FireConnected pattern for progress messages during secure connection setup.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual async Task FireSSLStatus(string message, CancellationToken cancellationToken) {
			if (OnSSLStatus != null) {
				var e = new WSClientSSLStatusEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Message = message;
				objLock.IncrementActive();
				try {
					Delegate[] dels = OnSSLStatus.GetInvocationList();
					foreach (AsyncEventHandler<WSClientSSLStatusEventArgs> h in dels) {
						e.CancellationToken.ThrowIfCancellationRequested(); // cancel further info events if this one is canceled
						await InvokeHandler(() => h(this, e));
					}
				}
				catch (Exception ex) {
					MailException eex = new MailException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					await ReportEventError(eex, cancellationToken);
					obj.ReportError(eex);
				} finally {
					objLock.DecrementActive();
				}
			}
		}
		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public System.Threading.SynchronizationContext InvokeThrough {
			// InvokeHandler reads this field again for every handler, so a change takes effect
			// from the next handler on.
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Runs one event handler, either inline or on the InvokeThrough context. The context is
		/// read once into a local, so changing InvokeThrough while a handler runs cannot move that
		/// handler to another context. When the caller is already on the target context, the
		/// handler runs inline instead of being queued behind other posted work.
		/// </summary>
		async Task InvokeHandler(Func<Task> invoke) {
			SynchronizationContext invoker = this.invoker;
			if (invoker != null && invoker != SynchronizationContext.Current) {
				// The TaskCompletionSource carries the handler's Task out of the posted callback.
				// RunContinuationsAsynchronously keeps the awaiting dispatcher from resuming
				// inline inside TrySetResult on the target context's thread.
				TaskCompletionSource<Task> posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
				invoker.Post(delegate(object state) {
					try {
						// A handler that throws before it returns its Task is caught here and
						// turned into a faulted task. The exception then reaches the dispatcher's
						// catch block rather than the context's own error handling.
						posted.TrySetResult(invoke());
					} catch (Exception e) {
						posted.TrySetException(e);
					}
				}, null);

				// The outer await waits until the post has run and yields the handler's Task. The
				// inner await waits for that Task, so each handler has finished before the next
				// one starts.
				await await posted.Task;
			} else {
				await invoke();
			}
		}

		/// <summary>A thread-safe object that minimizes contention when setting or getting the values of properties in multi-threaded applications.</summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		/// <summary>This property indicates whether data reception is currently enabled.</summary>
		/// <remarks>
		/// Set this property to false to disable data reception. (If you do, data that arrives will be buffered in the operating system's networking layer.)
		/// </remarks>
		[Category("WSClient")]
		[Description("This property indicates whether data reception is currently enabled.")]
		[DefaultValue(true)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AcceptData {
			// Property accessors take no lock and forward straight to obj. Only MailException is
			// converted to IPWorksException; anything else propagates unchanged. The same holds
			// for every property below.
			get {
				try {
					return obj.GetAcceptData();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}

		/// <summary>This property includes the Authorization string to be sent to the server.</summary>
		/// <remarks>
		/// This property is used to set the value of the "Authorization" header that is sent to the server for the initial HTTP request. 
		/// <para/><para/>
		/// For backward compatibility, common schemes (Basic, Bearer, Digest) need not include the scheme name prefix when this property is set for clients.
		/// </remarks>
		[Category("WSClient")]
		[Description("This property includes the Authorization string to be sent to the server.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Authorization {
			get {
				try {
					return obj.GetAuthorizationHeader();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetAuthorization(value);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}

		/// <summary>This property specifies the authentication scheme to use when server authentication is required.</summary>
		/// <remarks>
		/// This property specifies the authentication scheme to use when server authentication is required.
		/// <para/><para/>
		/// If <see cref="AuthScheme"/> is set to authBasic (Basic, the default value), authentication is attempted using the <see cref="User"/> and  <see cref="Password"/> property values.<br />
		/// If <see cref="AuthScheme"/> is set to authDigest (Digest), digest authentication is attempted using the credentials specified in the properties <see cref="User"/> and <see cref="Password"/>.
		/// </remarks>
		[Category("WSClient")]
		[Description("This property specifies the authentication scheme to use when server authentication is required.")]
		[DefaultValue(WSClientAuthSchemes.authBasic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public WSClientAuthSchemes AuthScheme {
			get {
				try {
					return (WSClientAuthSchemes) obj.GetAuthScheme();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetAuthScheme((int)value);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>This property includes the number of bytes actually sent after a call to the SendBytes method.</summary>
		/// <remarks>
		/// After <see cref="SendBytes"/> returns, the number of bytes actually sent is returned in this property.
		/// </remarks>
		[Category("WSClient")]
		[Description("This property includes the number of bytes actually sent after a call to the SendBytes method.")]
		[DefaultValue(0)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int BytesSent {
			get {
				try {
					return obj.GetBytesSent();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}

		/// <summary>This property determines whether the component will request that data in the connection be compressed.</summary>
		/// <remarks>
		/// This property determines whether the component will request that data in the connection be compressed.
		///
		/// The following are the possible values:
		///
		/// <list type="table">
		/// <listheader><term>Value</term><description>Description</description></listheader>
		/// <item><term>cmtdNone (0) - default</term><description>No compression is requested.</description></item>
		/// <item><term>cmtdPerMessage (1)</term><description>Per-message compression is requested.</description></item>
		/// </list>
		/// Note that compression cannot be guaranteed, as it requires the remote party to agree.  Per-message compression
		/// requires both client and server to support it.
		/// </remarks>
		[Category("WSClient")]
		[Description("This property determines whether the component will request that data in the connection be compressed.")]
		[DefaultValue(WSClientCompressionMethods.cmtdNone)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public WSClientCompressionMethods CompressionMethod {
			get {
				try {
					return (WSClientCompressionMethods) obj.GetExtensionFlags();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetExtensionFlags((int)value);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>Whether the component is connected.</summary>
		/// <remarks>
		/// This property indicates whether the component is connected.
		/// </remarks>
		[Category("WSClient")]
		[Description("Whether the component is connected.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Connected {
			get {
				try {
					return obj.IsHttp2Available();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}

		/// <summary>A collection of cookies.</summary>
		/// <remarks>
		/// SetCookie events are used to maintain cookies for Cookies property.
		/// Cookies added via <see cref="AddCookie" /> before the component is connected will be kept internally and sent to the server in the Cookie request header.
		/// </remarks>
		[Category("WSClient")]
		[Description("A collection of cookies.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public HTTPCookieList Cookies {
			get {
				try {
					// Each read builds a new HTTPCookieList around obj.GetCookies().
					return new HTTPCookieList(obj.GetCookies(), false);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}

		/// <summary>This property includes the format of the data being sent.</summary>
		/// <remarks>
		///
		/// The following are the possible values:
		///
		/// <list type="table">
		/// <listheader><term>Value</term><description>Description</description></listheader>
		/// <item><term>0 (dfAutomatic) - default</term><description>When sending, the component will determine the appropriate format automatically based on the type of data to be sent.</description></item>
		/// <item><term>1 (dfTextSingle)</term><description>The component will construct each individual message to be sent as a single WebSocket frame. This format is appropriate for sending text messages.</description></item>
		/// <item><term>2 (dfTextMultiple)</term><description>The component will construct each individual message to be sent as a sequence of WebSocket frames. This format is appropriate for sending large text messages.</description></item>
		/// <item><term>3 (dfBinarySingle)</term><description>The component will construct each individual message to be sent as a single WebSocket frame. This format is appropriate for sending binary messages.</description></item>
		/// <item><term>4 (dfBinaryMultiple)</term><description>The component will construct each individual message to be sent as a sequence of WebSocket frames. This format is appropriate for sending large binary messages.</description></item>
		/// </list>
		/// Note that data must be sent with the DataFormat corresponding to whether the server is expecting text or binary data.
		/// </remarks>
		[Category("WSClient")]
		[Description("This property includes the format of the data being sent.")]
		[DefaultValue(WSClientDataFormats.dfAutomatic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public WSClientDataFormats DataFormat {
			get {
				try {
					return (WSClientDataFormats) obj.GetDataMessageType();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetDataMessageType((int)value);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>A set of properties related to firewall access.</summary>
		/// <remarks>
		/// This property includes the properties needed to access the firewall.
		/// </remarks>
		[Category("WSClient")]
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Firewall Firewall {
			get {
				try {
					FirewallSettings tmpval = obj.GetFirewall();
					// A null value from the connection maps to a null property value, and
					// assigning null passes null down.
					return tmpval != null ? new Firewall(tmpval) : null;
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetFirewall(value != null ? value.Unwrap() : null);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>
		/// Designer hook: Firewall is written to designer code only when the getter returns
		/// non-null. Each call builds a fresh wrapper through the getter.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null;
		}

		/// <summary>Determines what happens when the server issues a redirect.</summary>
		/// <remarks>
		/// This property determines what happens when a 3xx HTTP Redirection is received.
		///
		/// The possible values are as follows:
		///
		/// <list type="table">
		/// <listheader><term>Value</term><description>Description</description></listheader>
		/// <item><term>0 (frNever) - default</term><description>The Redirect event will fire, and the application has the option to either follow the redirect manually using a further Connect() call (and possibly update the FollowRedirects property after connecting to the new URL), or to cancel. </description></item>
		/// <item><term>1 (frAll)</term><description>The redirect is followed automatically, but crossing protocols (i.e. HTTP to HTTPS) is not allowed.<br /><br />The URL property will be updated to the url of the final redirect.</description></item>
		/// <item><term>2 (frSameScheme)</term><description>The redirect is followed automatically only if both the URLs use the same protocol (e.g. from HTTP to HTTP).<br /><br />The URL property will be updated to the url of the final redirect.</description></item>
		/// <item><term>3 (frHTTPSToHTTP)</term><description>The redirect is followed automatically only if switching protocols from HTTPS to HTTP.<br /><br />The URL property will be updated to the url of the final redirect.</description></item>
		/// </list>
		/// </remarks>
		[Category("WSClient")]
		[Description("Determines what happens when the server issues a redirect.")]
		[DefaultValue(WSClientFollowRedirects.frNever)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public WSClientFollowRedirects FollowRedirects {
			get {
				try {
					return (WSClientFollowRedirects) obj.GetRedirectMode();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetRedirectMode((int)value);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>This property indicates whether the component will fire DataIn for each line received.</summary>
		/// <remarks>
		/// When LineMode is set to true, the component will fire DataIn for each complete line received. EOL will
		/// be set to true for the last segment making up the line.
		/// </remarks>
		[Category("WSClient")]
		[Description("This property indicates whether the component will fire DataIn for each line received.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool LineMode {
			get {
				try {
					return obj.IsHeaderReading();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}

		/// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
		/// <remarks>
		/// A machine may have more than one IP address, and each one can be used to establish a new connection. The component uses this default IP address when
		/// establishing the new connection. However, <b>LocalHost</b> can be used to specify a different IP address.
		/// <para/><para/>
		/// <b>LocalHost</b> uses a string to specify a user-assigned IP interface. This string is a comma-separated list of property settings in the format PROPERTY=VALUE.
		/// <para/>
		/// <list type="table">
		///   <listheader>
		///      <term>Property</term>
		///      <description>Description</description>
		///   </listheader>
		///   <item>
		///      <term>ADDR</term>
		///      <description>Required. Specifies the IP address of the interface you would like to use.</description>
		///   </item>
		///   <item>
		///      <term>MASK</term>
		///      <description>Optional. Specifies the subnet mask of the interface.</description>
		///   </item>
		///   <item>
		///      <term>IFACE</term>
		///      <description>Optional. Specifies a network interface to bind to. This property is required when using IPv6 AND MULTICAST.</description>
		///   </item>
		/// </list>
		/// To specify both IPv4 and IPv6 interfaces, separate the values for each with a semicolon.
		/// For example, ADDR=10.0.0.1,MASK=255.255.0.0;ADDR=FE80::1EBB,IFACE=3.
		/// </remarks>
		[Category("WSClient")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>The TCP port in the local host where the component binds.</summary>
		/// <remarks>
		/// By default, the component binds to any port available. However, <b>LocalPort</b> can be used to specify a port that is to be used to create new connections.<br />
		/// Setting <b>LocalPort</b> to  port zero (0) will cause component to explicitly request a port to be used from the system.
		/// </remarks>
		[Category("WSClient")]
		[Description("The TCP port in the local host where the component binds.")]
		[DefaultValue(0)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int LocalPort {
			get {
				try {
					return obj.GetLocalPort();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetLocalPort(value);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>This property includes the Origin header field value.</summary>
		/// <remarks>
		/// This property is required by browsers and should be set to the name of the originating host (for example, "www.mydomain.com").
		/// </remarks>
		[Category("WSClient")]
		[Description("This property includes the Origin header field value.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Origin {
			get {
				try {
					return obj.GetOrigin();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetOrigin(value);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>Other headers as determined by the user (optional).</summary>
		/// <remarks>
		/// This property allows the user to specify additional header information.
		/// </remarks>
		[Category("WSClient")]
		[Description("Other headers as determined by the user (optional).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OtherHeaders {
			get {
				try {
					return obj.GetCookieValue();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetCookieValue(value);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}

		/// <summary>This property includes a collection of headers returned from the last request.</summary>
		[Category("WSClient")]
		[Description("This property includes a collection of headers returned from the last request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public HeaderList ParsedHeaders {
			get {
				try {
					// Each read builds a new HeaderList around obj.GetHeaders().
					return new HeaderList(obj.GetHeaders(), true);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>This property includes a password if authentication is to be used.</summary>
		/// <remarks>
		/// This property is used to supply a password if authentication is required.
		/// When <see cref="AuthScheme"/> is set to authBasic, HTTP Basic Authentication is used. 
		/// When <see cref="AuthScheme"/> is set to authDigest, HTTP Digest-Authentication is used.
		/// </remarks>
		[Category("WSClient")]
		[Description("This property includes a password if authentication is to be used.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Password {
			get {
				try {
					return obj.GetPassword();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetPassword(value);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>A set of properties related to proxy access.</summary>
		/// <remarks>
		/// This property includes the properties needed to access the proxy.
		/// </remarks>
		[Category("WSClient")]
		[Description("A set of properties related to proxy access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Proxy Proxy {
			get {
				try {
					ProxySettings tmpval = obj.GetProxyState();
					// A null value maps to null in both directions, as with Firewall.
					return tmpval != null ? new Proxy(tmpval) : null;
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetProxyState(value != null ? value.Unwrap() : null);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>
		/// Designer hook: Proxy is written to designer code only when it is non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return this.Proxy != null;
		}
		/// <summary>This property indicates whether the component is ready to send data.</summary>
		/// <remarks>
		/// This property indicates whether the component is ready to send data. To get notified when the component is ready to send data, 
		/// use the OnReadyToSend event. 
		/// <para/><para/>
		/// If the connection fails or is closed, this property will be reset to false.
		/// </remarks>
		[Category("WSClient")]
		[Description("This property indicates whether the component is ready to send data.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ReadyToSend {
			get {
				try {
					return obj.GetReadyToSend();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary> Instructs the component to unconditionally accept the server certificate that matches the supplied certificate. </summary>
		/// <remarks>
		/// Set this property to match and unconditionally accept and trust the server certificate that matches the supplied certificate.
		/// </remarks>
		[Category("WSClient")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					Certificate2 tmpval = obj.GetSSLAcceptServerCert();
					// A null certificate from the connection reads back as null rather than as an
					// empty Certificate.
					return tmpval != null ? new Certificate(tmpval) : null;
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetSSLAcceptServerCert(value != null ? value.Unwrap() : null);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>
		/// Designer hook: the accepted server certificate is written to designer code only when one
		/// is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return SSLAcceptServerCert != null;
		}

		/// <summary>The certificate to be used during Secure Sockets Layer (SSL) negotiation.</summary>
		[Category("WSClient")]
		[Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
				try {
					Certificate2 tmpval = obj.GetSSLCert();
					return tmpval != null ? new Certificate(tmpval) : null;
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetSSLCert(value != null ? value.Unwrap() : null);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>
		/// Designer hook: the client certificate is written to designer code only when one is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}

		/// <summary>The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.</summary>
		/// <remarks>
		/// This property must be set before an SSL/TLS connection is attempted. The default value is <b>sslpAutomatic</b>.
		/// </remarks>
		[Category("WSClient")]
		[Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
		[DefaultValue(WSClientSSLProviders.sslpAutomatic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public WSClientSSLProviders SSLProvider {
			get {
				try {
					return (WSClientSSLProviders) obj.GetSSLProvider();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetSSLProvider((int)value);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>The server certificate for the last established connection.</summary>
		/// <remarks>
		/// After a secure connection has been established, this property will contain the server certificate. It may
		/// be used to determine information about the server to decide whether or not to proceed with exchanging sensitive data.
		///
		/// A more thorough discussion of certificates is available in the SSLCert property, which can be used to specify the client certificate in
		/// the connection. The Certificate type also includes a complete explanation of the properties available, and other ways of loading certificates.
		/// </remarks>
		[Category("WSClient")]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Certificate SSLServerCert {
			get {
				try {
					Certificate2 tmpval = obj.GetSSLServerCert();
					return tmpval != null ? new Certificate(tmpval) : null;
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>
		/// SSLServerCert has no setter and is only filled after a connection, so it is never
		/// written to designer code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}

		/// <summary>This property includes optional subprotocols supported by the client.</summary>
		/// <remarks>
		/// This property may be used to specify subprotocols in the Sec-WebSocket-Protocol header request field.
		/// Multiple subprotocols may be separated by comma.
		/// </remarks>
		[Category("WSClient")]
		[Description("This property includes optional subprotocols supported by the client.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string SubProtocols {
			get {
				try {
					return obj.GetSubProtocol();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetSubProtocol(value);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>This property includes the timeout for the component.</summary>
		/// <remarks>
		/// This property is used to set the timeout for the component. If this value is
		/// set to 0 all calls on the component are blocking. If a  timeout is specified, however, then
		/// when a method call on the component initially blocks, the component will spin until either
		/// the operation has completed successfully or the timeout period expires.
		///
		/// <br /><br />When regaining control after blocking, and while spinning during a non-zero timeout,
		/// most methods and events can still be fired.
		/// </remarks>
		[Category("WSClient")]
		[Description("This property includes the timeout for the component.")]
		[DefaultValue(60)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout {
			get {
				try {
					return obj.GetTimeout();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetTimeout(value);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}

		/// <summary>The full set of headers as received from the server.</summary>
		[Category("WSClient")]
		[Description("The full set of headers as received from the server.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TransferredHeaders {
			get {
				try {
					return obj.GetRawData();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>This property specifies the URL that the Connect method will connect to.</summary>
		/// <remarks>
		/// This property specifies the URL that the <see cref="Connect"/> method will connect to.
		/// The scheme must be either ws or wss (or http or https).
		/// <para/><para/>
		/// If the URL contains an embedded username and password in form (http|ws|https|wss)://username:password\@hostname/, it is copied into the <see cref="User"/> and <see cref="Password"/> properties.
		/// </remarks>
		[Category("WSClient")]
		[Description("This property specifies the URL that the Connect method will connect to.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string URL {
			get {
				try {
					return obj.GetCurrentUrl();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.NavigateTo(value);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}
		/// <summary>This property includes a user name if authentication is to be used.</summary>
		/// <remarks>
		/// This property is used to supply a user name if authentication is required.
		/// When <see cref="AuthScheme"/> is set to authBasic, HTTP Basic Authentication is used. 
		/// When <see cref="AuthScheme"/> is set to authDigest, HTTP Digest-Authentication is used.
		/// </remarks>
		[Category("WSClient")]
		[Description("This property includes a user name if authentication is to be used.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string User {
			get {
				try {
					return obj.GetUsername();
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
			set {
				try {
					obj.SetUsername(value);
				}
				catch(MailException e) {
					throw new IPWorksException(e, "WSClient");
				}
			}
		}

		/// <summary>Adds a cookie to the request.</summary>
		/// <remarks>
		/// The AddCookie method can be used to add a cookie to the HTTP request. This method should be called before calling <see cref="Connect"/>,
		/// as the cookies will be sent automatically with the next request.
		/// </remarks>
		public Task AddCookie(string cookieName, string cookieValue) {
			return AddCookie(cookieName, cookieValue, CancellationToken.None);
		}

		/// <summary>
		/// This pattern is shared by every async method below. It rejects use after Dispose and
		/// reads obj once into a local. It checks the runtime license before waiting on the lock,
		/// so a license failure never holds the lock. It then runs the operation with the caller's
		/// token installed on the connection object.
		/// </summary>
		public async Task AddCookie(string cookieName, string cookieValue, CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			// entered reports whether the lock was taken. When it is false the operation still
			// runs, but no key is acquired and no token is installed. ReleaseCurrentKey is given
			// the same flag.
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SetCookieAsync(cookieName, cookieValue);
			}
			catch(MailException e) {
				// A TaskCanceledException anywhere in the chain is rethrown unchanged, and any
				// other MailException becomes IPWorksException. Exceptions of other types are not
				// caught here and propagate as they are.
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				// The token is reset so this caller's token cannot cancel later calls that pass
				// none. The reset is skipped once the component is disposed, because obj has been
				// disposed by then.
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Switches between LineMode and BlockMode.</summary>
		/// <remarks>
		/// This method provides the ability to change from LineMode to BlockMode and vice-versa while in
		/// the OnDataIn event. This is useful when the component is receiving line oriented data, but then
		/// receives a block of binary data that must be processed in BlockMode.
		/// </remarks>
		public Task ChangeLineMode(bool lineMode) {
			return ChangeLineMode(lineMode, CancellationToken.None);
		}

		public async Task ChangeLineMode(bool lineMode, CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SetBufferMessageAsync(lineMode);
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Returns the value of a property in the component's configuration settings.</summary>
		/// <remarks>
		/// Configuration settings are not normally needed by end users. The Config method provides
		/// direct access to the underlying configuration system, allowing the setting of any
		/// hidden properties available.
		/// <para/>
		/// Configuration strings should be formatted as propertyname=value.
		/// </remarks>
		public Task<string> Config(string configurationString) {
			return Config(configurationString, CancellationToken.None);
		}

		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new ObjectDisposedException("WSClient");
			// These queries are answered before the license check and before the lock, so they
			// work without a valid runtime key and never reach the connection. Matching is exact
			// and case-sensitive, so a lowercase "nodeid" goes on to ConfigAsync.
			if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
			if (configurationString == "BuildInfo") return ("26.0.9785");
			if (configurationString == "MajorVersion") return ("26");
			if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(20, typeof(WSClient), this.rtk, "");
			// Only assignments trigger the FIPS license check. The trimmed string must start with
			// UseFIPSCompliantAPI in any case and contain '=' after its first character. For
			// example, "UseFIPSCompliantAPI=true" is checked, while a bare "UseFIPSCompliantAPI"
			// query is not. A null string skips every test above and is passed to ConfigAsync as
			// it is.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
			{
				LicenseHelper.CheckFipsLicense(this.rtk);
			}
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				// ConfigAsync's result is returned inside the try block, so the finally block
				// resets the token and releases the key after the value has been produced.
				return await localObj.ConfigAsync(configurationString);
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Establishes a connection to the URL specified in URL.</summary>
		/// <remarks>
		/// If <see cref="AuthScheme"/> is set to <b>authBasic</b>, the method will automatically use the User and Password properties for authentication.
		/// <para/><para/>
		/// If the URL contains an embedded username and password in form (http|ws|https|wss)://username:password\@hostname/, it is copied into the <see cref="User"/> and <see cref="Password"/> properties.
		/// </remarks>
		public Task Connect() {
			return Connect(CancellationToken.None);
		}

		public async Task Connect(CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.ConnectAsync3();
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Connects to a WebSocket server. If already connected, disconnects and then reconnects to the given URL.</summary>
		/// <remarks>
		/// This method connects to a WebSocket server specified by URL (as applicable). If there is already an existing connection, that connection is closed
		/// first, and then a new connection is made.
		/// <para/><para/>
		/// If AuthScheme is set to authBasic, the method will automatically use the User and Password properties for authentication.
		/// <para/><para/>
		/// If the URL contains an embedded username and password in form (http|ws|https|wss)://username:password\@hostname/, it is copied into the User and Password properties.
		/// </remarks>
		public Task ConnectTo(string URL) {
			return ConnectTo(URL, CancellationToken.None);
		}

		public async Task ConnectTo(string URL, CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.ConnectToAsync(URL);
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Terminates the connection.</summary>
		/// <remarks>
		/// This method terminates the WebSocket connection.
		/// </remarks>
		public Task Disconnect() {
			return Disconnect(CancellationToken.None);
		}

		public async Task Disconnect(CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.CloseAsync();
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Processes events from the internal stack.</summary>
		/// <remarks>
		/// This method processes events from the internal event queue until the queue is empty.<br />
		/// This method is useful when creating message loops, as it processes events and then returns control to the caller.
		/// </remarks>
		public Task DoEvents() {
			return DoEvents(CancellationToken.None);
		}

		public async Task DoEvents(CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.DoEventsAsync();
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Interrupts the current method.</summary>
		/// <remarks>
		/// This method interrupts a synchronous method such as <see cref="Connect"/>.
		/// </remarks>
		public Task Interrupt() {
			return Interrupt(CancellationToken.None);
		}

		public async Task Interrupt(CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.CloseAsync2();
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Delays the processing of data.</summary>
		/// <remarks>
		/// This method delays the processing of socket data until <see cref="ProcessData"/> is called.
		/// </remarks>
		public Task PauseData() {
			return PauseData(CancellationToken.None);
		}

		public async Task PauseData(CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.PauseDataAsync();
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Sends a Ping message.</summary>
		/// <remarks>
		/// This method sends a Ping message, following the WebSocket protocol specification. The remote host should respond by sending a PingResponse message.
		/// Once the PingResponse message is received, the <see cref="OnPing"/> event will fire.
		/// </remarks>
		public Task Ping() {
			return this.Ping(CancellationToken.None);
		}

		public async Task Ping(CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SendPingAsync();
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Resumes processing of data.</summary>
		/// <remarks>
		/// This method resumes the processing of socket data after a call to <see cref="PauseData"/>.
		/// </remarks>
		public Task ProcessData() {
			return ProcessData(CancellationToken.None);
		}

		public async Task ProcessData(CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.ProcessDataAsync();
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Resets the component to its initial state.</summary>
		/// <remarks>
		/// This method may be called at any time to reset the component to its initial state.
		/// </remarks>
		public Task Reset() {
			return Reset(CancellationToken.None);
		}

		public async Task Reset(CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.InterruptAsync();
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Resets the values of the headers to the defaults.</summary>
		/// <remarks>
		/// This method can be used to clear all the current header values.
		/// </remarks>
		public Task ResetHeaders() {
			return ResetHeaders(CancellationToken.None);
		}

		public async Task ResetHeaders(CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.ReceiveAsync();
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>Sends a byte array.</summary>
		/// <remarks>
		/// When sending data, the <see cref="DataFormat"/> property may need to be set to indicate the format of the data if something other than automatic detection is desired.
		/// </remarks>
		public Task Send(byte[] data) {
			return Send(data, CancellationToken.None);
		}

		public async Task Send(byte[] data, CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SendAsync(data);
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Sends a byte array. The data is sent exactly as it appears.</summary>
		/// <remarks>
		/// When sending data, the <see cref="DataFormat"/> property may need to be set to indicate the format of the data
		/// if something other than automatic detection is desired.
		/// </remarks>
		public Task SendBytes(byte[] data) {
			return SendBytes(data, CancellationToken.None);
		}

		public async Task SendBytes(byte[] data, CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SendBinaryAsync(data);
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Sends a byte array.</summary>
		/// <remarks>
		/// When sending data, the <see cref="DataFormat"/> property may need to be set to indicate the format of the data
		/// if something other than automatic detection is desired.
		/// </remarks>
		public Task SendBytes(byte[] data, int offset, int lenData) {
			return SendBytes(data, offset, lenData, CancellationToken.None);
		}

		/// <summary>
		/// offset and lenData are forwarded to the connection object as given.
		/// </summary>
		public async Task SendBytes(byte[] data, int offset, int lenData, CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SendBytesAsync(data, offset, lenData);
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Sends the specified file. The data is sent exactly as it appears.</summary>
		/// <remarks>
		/// When sending data, the <see cref="DataFormat"/> property may need to be set to indicate the format of the data
		/// if something other than automatic detection is desired.
		/// </remarks>
		public Task SendFile(string fileName) {
			return SendFile(fileName, CancellationToken.None);
		}

		public async Task SendFile(string fileName, CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SendFileAsync(fileName);
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Sends a text message.</summary>
		/// <remarks>
		/// When sending data, the <see cref="DataFormat"/> property may need to be set to indicate the format of the data if something other than automatic detection is desired.
		/// </remarks>
		public Task SendText(string text) {
			return SendText(text, CancellationToken.None);
		}

		public async Task SendText(string text, CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SendTextAsync(text);
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Directs inbound data to the given stream.</summary>
		/// <remarks>
		/// This method directs all inbound data to the specified stream. The data will not be sent to the OnDataIn event handler.
		/// <para/>
		/// Issue SetReceiveStream() again with a null value to "reset" the stream to the normal default behavior of firing OnDataIn.
		/// </remarks>
		public Task SetReceiveStream(Stream receiveStream) {
			return SetReceiveStream(receiveStream, CancellationToken.None);
		}

		/// <summary>
		/// StreamAdapter.Wrap is called even when receiveStream is null, and its result is what the
		/// connection object receives.
		/// </summary>
		public async Task SetReceiveStream(Stream receiveStream, CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SetTransportAsync(StreamAdapter.Wrap(receiveStream));
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>Directs outbound data to the given stream.</summary>
		/// <remarks>
		/// This method directs all outbound data to the specified stream. This stream must contain the
		/// raw data to be sent, such as HTML, plain text, or XML.<br />
		/// <para/>
		/// Issue SetSendStream() again with a null value to "reset" the stream to the normal default behavior of using the data supplied to SendText()/SendBytes()/SendFile().
		/// </remarks>
		public Task SetSendStream(Stream sendStream) {
			return SetSendStream(sendStream, CancellationToken.None);
		}

		/// <summary>
		/// As with SetReceiveStream, the stream always goes through StreamAdapter.Wrap, including
		/// when it is null.
		/// </summary>
		public async Task SetSendStream(Stream sendStream, CancellationToken cancellationToken) {
			if (disposed) throw new System.ObjectDisposedException("WSClient");
			var localObj = obj;
			if (localObj == null) throw new System.ObjectDisposedException("WSClient");
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SetSendStreamAsync(StreamAdapter.Wrap(sendStream));
			}
			catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "WSClient");
			} finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}
	}
#pragma warning restore CA1052
}
