using System;
using System.ComponentModel;

namespace nsoftware.async.GardeLia {
	

	using FtpClient;

	/// <summary>
	///   The Wsclient component operates as a web socket client to send and receive messages to WebSockets.
	/// </summary>
	/// <remarks>
	///   <para>The Wsclient component connects to a web socket at a URL and sends and receives data over it, optionally secured with SSL/TLS.</para>
	/// </remarks>
	[DefaultEvent("OnSSLStatus"), LicenseProvider(typeof(WsclientExtraValues))]
	public class Wsclient : System.ComponentModel.Component, FtpClient.IPingEvents, FtpClient.ISslEvents {
		
		/// <summary>
		/// The engine session that does all protocol work. It is created once in the constructor
		/// and released in MyDispose.
		/// </summary>
		private FtpClient.WebSocketSession obj;
		/// <summary>
		/// Lock object shared with the engine. InvokeEvent holds it while waiting for a marshalled
		/// handler to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key. It is null or empty until a key is passed to the constructor,
		/// assigned through RuntimeLicense, or read from the license helper.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate on the plain validation path. It is disposed
		/// and cleared in MyDispose.
		/// </summary>
		private System.ComponentModel.License lob;
		
		/// <summary>
		/// Key passed to LicenseManager.LockContext and UnlockContext. It must be the same instance
		/// in both calls for the unlock to succeed.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private bool disposed = false;
		/// <summary>
		/// Set once the runtime license check has passed. RTKCheck skips the helper call from then
		/// on.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Returns null whenever looking up the context throws, so the constructor falls through to
		/// the next licensing branch instead of failing.
		/// </summary>
		private static object GetHttpContext(){
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		private static object GetHttpContextBase(){ return null; }
		private static object httpCtx = null;

		/// <summary>
		/// Walks the whole InnerException chain. If a TaskCanceledException appears anywhere in it,
		/// that exception is rethrown as is, so cancellation reaches the caller as a cancellation
		/// rather than being wrapped in GardeLiaWsclientException.
		/// </summary>
		private void CheckCancelException(Exception e) {
			for (Exception p = e; p != null; p = p.InnerException) {
				if (p is System.Threading.Tasks.TaskCanceledException) 
					throw p;
			}    		
		}

		
		/// <summary>
		/// Each public async method has its own single-slot semaphore. Two overlapping calls to the
		/// same method run one after the other. Calls to different methods are not serialized
		/// against each other by these guards. After Dispose the guards are neither awaited nor
		/// released.
		/// </summary>
		private System.Threading.SemaphoreSlim AddCookieGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim ChangeLineModeGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim ConnectGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim ConnectToGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim DisconnectGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim DoEventsGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim InterruptGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim PingGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim ResetHeadersGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim SendGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim SendBytesGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim SendFileGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim SendTextGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim SetReceiveStreamGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim SetSendStreamGuard = new System.Threading.SemaphoreSlim(1,1);
		

		/// <summary>
		///   A new Wsclient object.
		/// </summary>
		/// <remarks>Constructor for the Wsclient class.</remarks>
		public Wsclient() : this(null, null) {}

		/// <summary>
		/// A new Wsclient object with runtime license set.
		/// </summary>
		/// <remarks>Constructor for the Wsclient class with a runtime license set.</remarks>
		/// <param name="rtk">A valid runtime key is required to use the component.</param>
		public Wsclient(string rtk) : this(null, rtk) {}

		/// <summary>
		/// A new Wsclient object.
		/// </summary>
		/// <remarks>Constructor for the Wsclient class, with an IContainer, usually a form, passed to it.</remarks>
		/// <param name="container">The IContainer (form) that "owns" this component.</param>
		public Wsclient(System.ComponentModel.IContainer container) : this(container, null) {}

		/// <summary>
		/// A new Wsclient object with IContainer and runtime license set.
		/// </summary>
		/// <remarks>Constructor for the Wsclient class with an IContainer, usually a form, passed to it.</remarks>
		/// <param name="container">The IContainer (form) that "owns" this component.</param>
		/// <param name="rtk">A valid runtime key is required to use the component.</param>
		public Wsclient(System.ComponentModel.IContainer container, String rtk) {
			// The component joins the container before the engine is built, so the container owns
			// it even if engine setup fails.
			if (container != null) container.Add(this);
			
			// Default property values are pushed into the engine here. The defaults are a
			// 60-second timeout and zero or empty for everything else, matching the DefaultValue
			// attributes on the properties.
			try {
				syncObj = new object();
				obj = new FtpClient.WebSocketSession(this, syncObj);
				// An EngineException during setup is swallowed, so construction still completes
				// and later calls report any problem themselves.
				obj.n("GardeLia");
			((FtpClient.ILicenseGate)obj).T("8648");
				obj.tH("");
				obj.ts(0);
				obj.SetDeflateMode(0);
				obj.SetOpcode(0);
				obj.tO(0);
				obj.xI(0);
				obj.bW("");
				obj.js(0);
				obj.U(60);
				obj.KO("");
				obj.bv("");
				
			} catch(FtpClient.EngineException) {}

			// The license is checked in order. First comes a check the engine already passes. Then
			// an explicit runtime key. Then a runtime check with a swapped LicenseContext when a
			// context object is present. Last is the standard LicenseManager validation, which may
			// throw.
			if(FtpClient.ILicenseGate.T()){
				rtk_pass = true;
			} else if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// The global CurrentContext is swapped while the type lock is held, and restored
				// in finally. This keeps other threads from validating under the temporary
				// context, and keeps it from leaking out if Validate throws. Exceptions from
				// Validate on this path are ignored.
				lock(typeof(System.ComponentModel.LicenseManager)){
					System.ComponentModel.LicenseContext current_lc = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new FtpClient.RuntimeLicenseContext2();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(Wsclient), this);
					} catch (Exception) { }
					finally {
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = current_lc;
					}
				}
			} else {
				// Only this path keeps the returned license so that it can be disposed later.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Wsclient), this);
			}
		}
		
		///<summary>Information about the component.</summary>
		[Editor("nsoftware.async.GardeLia.AboutWsclientTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue("GardeLia 2022 - www.nsoftware.com")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		public string About {
			// The build number reported here matches the BuildInfo value returned by Config.
			get { return "GardeLia 2022 [Build 8648]"; }
			// Assignments are ignored. The empty setter exists only so the designer can show and
			// serialize the property.
			set {}
		}

		///<summary>
		///  Runtime license key (derived automatically from the development license).
		///</summary>
		///<remarks>
		///  Use this setting to assign the runtime key that has been distributed with your runtime application.
		///</remarks>
		[Category("WSClient")]		
		[DefaultValue("")]		
		[Description("Runtime license key (derived automatically from the development license).")]		
		[Browsable(false)]				
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public String RuntimeLicense {
			get {
				// A key that is already set is returned unchanged. Otherwise the key is fetched
				// from the license helper and cached in rtk. A failed fetch yields an empty
				// string, never null.
				if(rtk != null && rtk.Length > 0) return rtk; else {
				try {
					int sflags = 0;
					rtk = FtpClient.LicenseHelper.t(20, typeof(Wsclient), ref sflags);
				} catch(Exception) {}
				return rtk != null ? rtk : "";
				}
			} set {
				// Null or empty assignments leave the current key in place. Assigning "-" clears
				// the key: it is first stored and then reset to null on the next line.
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// The helper call runs at most once per instance. Public methods call this before taking
		/// their guard, so a license failure throws before any engine work starts.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				FtpClient.LicenseHelper.j(20, typeof(Wsclient), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// This runs on every Dispose call. Clearing lob prevents the license from being disposed
		/// twice.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// The guards are disposed only on the first call. After that, disposed is true, and every
		/// async method skips WaitAsync and Release, so no call can touch a disposed semaphore.
		/// base.Dispose always runs, even if engine disposal throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try{
				MyDispose();
				if(!disposed){
					disposed = true;
					AddCookieGuard.Dispose();
					ChangeLineModeGuard.Dispose();
					ConfigGuard.Dispose();
					ConnectGuard.Dispose();
					ConnectToGuard.Dispose();
					DisconnectGuard.Dispose();
					DoEventsGuard.Dispose();
					InterruptGuard.Dispose();
					PingGuard.Dispose();
					ResetGuard.Dispose();
					ResetHeadersGuard.Dispose();
					SendGuard.Dispose();
					SendBytesGuard.Dispose();
					SendFileGuard.Dispose();
					SendTextGuard.Dispose();
					SetReceiveStreamGuard.Dispose();
					SetSendStreamGuard.Dispose();
				}
			}finally{ base.Dispose(disposing); }
		}

		/// <summary>
		/// Fired immediately after the WebSocket handshake completes (or fails).
		/// </summary>
		[Description("Fired immediately after the WebSocket handshake completes (or fails).")]
		public event System.EventHandler<WsclientConnectedEventArgs> OnConnected;

		/// <summary>
		/// Provides a way for the application to raise the OnConnected event from .NET 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description)
		{
			// All Fire* methods follow the same pattern. When no handler is attached, no arguments
			// are built. The engine's charset is copied into the arguments so their string views
			// can decode byte fields.
			if (OnConnected != null) {
				WsclientConnectedEventArgs e = new WsclientConnectedEventArgs();
				e.Charset = obj.p();
				

				e._StatusCode = statusCode;
				e._Description = description;
				try {
					// The handler is marshalled only when a context is set and the current thread
					// is not already on it. Posting from the context's own thread and then
					// spinning would deadlock, because the posted callback could never run.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnConnected, e);
					} else {
						OnConnected(this, e);
					}
				}catch(Exception ex1) {
					FtpClient.EngineException err = new FtpClient.EngineException(ex1, -1, "An unhandled error occurred in the Connected event handler: " + ex1.Message);
					ReportEventError(err);
					obj.s(err);
				}
			}
		}
		/// <summary>
		/// Fired to indicate changes in connection state.
		/// </summary>
		[Description("Fired to indicate changes in connection state.")]
		public event System.EventHandler<WsclientConnectionStatusEventArgs> OnConnectionStatus;

		/// <summary>
		/// Provides a way for the application to raise the OnConnectionStatus event from .NET 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (OnConnectionStatus != null) {
				WsclientConnectionStatusEventArgs e = new WsclientConnectionStatusEventArgs();
				e.Charset = obj.p();
				

				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnConnectionStatus, e);
					} else {
						OnConnectionStatus(this, e);
					}
				}catch(Exception ex1) {
					FtpClient.EngineException err = new FtpClient.EngineException(ex1, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex1.Message);
					ReportEventError(err);
					obj.s(err);
				}
			}
		}
		/// <summary>
		/// Fired when data is received.
		/// </summary>
		[Description("Fired when data is received.")]
		public event System.EventHandler<WsclientDataInEventArgs> OnDataIn;

		/// <summary>
		/// Provides a way for the application to raise the OnDataIn event from .NET 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDataIn(int dataFormat, byte[] text, bool EOM, bool EOL)
		{
			if (OnDataIn != null) {
				WsclientDataInEventArgs e = new WsclientDataInEventArgs();
				e.Charset = obj.p();
				

				e._DataFormat = dataFormat;
				e._TextB = text;
				e._EOM = EOM;
				e._EOL = EOL;
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnDataIn, e);
					} else {
						OnDataIn(this, e);
					}
				}catch(Exception ex1) {
					FtpClient.EngineException err = new FtpClient.EngineException(ex1, -1, "An unhandled error occurred in the DataIn event handler: " + ex1.Message);
					ReportEventError(err);
					obj.s(err);
				}
			}
		}
		/// <summary>
		/// This event is fired when a connection is closed.
		/// </summary>
		[Description("This event is fired when a connection is closed.")]
		public event System.EventHandler<WsclientDisconnectedEventArgs> OnDisconnected;

		/// <summary>
		/// Provides a way for the application to raise the OnDisconnected event from .NET 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description)
		{
			if (OnDisconnected != null) {
				WsclientDisconnectedEventArgs e = new WsclientDisconnectedEventArgs();
				e.Charset = obj.p();
				

				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnDisconnected, e);
					} else {
						OnDisconnected(this, e);
					}
				}catch(Exception ex1) {
					FtpClient.EngineException err = new FtpClient.EngineException(ex1, -1, "An unhandled error occurred in the Disconnected event handler: " + ex1.Message);
					ReportEventError(err);
					obj.s(err);
				}
			}
		}
		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event System.EventHandler<WsclientErrorEventArgs> OnError;

		/// <summary>
		/// Provides a way for the application to raise the OnError event from .NET 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			// Errors thrown by an OnError handler are handed to the engine only. They are not sent
			// back through ReportEventError, which would call OnError again and could recurse.
			if (OnError != null) {
				WsclientErrorEventArgs e = new WsclientErrorEventArgs();
				e.Charset = obj.p();
				

				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					} else {
						OnError(this, e);
					}
				}catch(Exception ex1) {
					FtpClient.EngineException err = new FtpClient.EngineException(ex1, -1, "An unhandled error occurred in the Error event handler: " + ex1.Message);
					obj.s(err);
				}
			}
		}
		/// <summary>
		/// This event is fired every time a header line comes in.
		/// </summary>
		[Description("This event is fired every time a header line comes in.")]
		public event System.EventHandler<WsclientHeaderEventArgs> OnHeader;

		/// <summary>
		/// Provides a way for the application to raise the OnHeader event from .NET 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value)
		{
			if (OnHeader != null) {
				WsclientHeaderEventArgs e = new WsclientHeaderEventArgs();
				e.Charset = obj.p();
				

				e._Field = field;
				e._Value = value;
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnHeader, e);
					} else {
						OnHeader(this, e);
					}
				}catch(Exception ex1) {
					FtpClient.EngineException err = new FtpClient.EngineException(ex1, -1, "An unhandled error occurred in the Header event handler: " + ex1.Message);
					ReportEventError(err);
					obj.s(err);
				}
			}
		}
		/// <summary>
		///   Fires once for each log message.
		/// </summary>
		[Description("Fires once for each log message.")]
		public event System.EventHandler<WsclientLogEventArgs> OnLog;

		/// <summary>
		/// Provides a way for the application to raise the OnLog event from .NET 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType)
		{
			if (OnLog != null) {
				WsclientLogEventArgs e = new WsclientLogEventArgs();
				e.Charset = obj.p();
				

				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnLog, e);
					} else {
						OnLog(this, e);
					}
				}catch(Exception ex1) {
					FtpClient.EngineException err = new FtpClient.EngineException(ex1, -1, "An unhandled error occurred in the Log event handler: " + ex1.Message);
					ReportEventError(err);
					obj.s(err);
				}
			}
		}
		/// <summary>
		/// Fired when a ping request or response is received.
		/// </summary>
		[Description("Fired when a ping request or response is received.")]
		public event System.EventHandler<WsclientPingEventArgs> OnPing;

		/// <summary>
		/// Provides a way for the application to raise the OnPing event from .NET 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePing(byte[] payload, bool response)
		{
			if (OnPing != null) {
				WsclientPingEventArgs e = new WsclientPingEventArgs();
				e.Charset = obj.p();
				

				e._PayloadB = payload;
				e._Response = response;
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnPing, e);
					} else {
						OnPing(this, e);
					}
				}catch(Exception ex1) {
					FtpClient.EngineException err = new FtpClient.EngineException(ex1, -1, "An unhandled error occurred in the Ping event handler: " + ex1.Message);
					ReportEventError(err);
					obj.s(err);
				}
			}
		}
		/// <summary>
		/// This event is fired when the component is ready to send data.
		/// </summary>
		[Description("This event is fired when the component is ready to send data.")]
		public event System.EventHandler<WsclientReadyToSendEventArgs> OnReadyToSend;

		/// <summary>
		/// Provides a way for the application to raise the OnReadyToSend event from .NET 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadyToSend()
		{
			if (OnReadyToSend != null) {
				WsclientReadyToSendEventArgs e = new WsclientReadyToSendEventArgs();
				e.Charset = obj.p();
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnReadyToSend, e);
					} else {
						OnReadyToSend(this, e);
					}
				}catch(Exception ex1) {
					FtpClient.EngineException err = new FtpClient.EngineException(ex1, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex1.Message);
					ReportEventError(err);
					obj.s(err);
				}
			}
		}
		/// <summary>
		/// This event is fired when a redirection is received from the server.
		/// </summary>
		[Description("This event is fired when a redirection is received from the server.")]
		public event System.EventHandler<WsclientRedirectEventArgs> OnRedirect;

		/// <summary>
		/// Provides a way for the application to raise the OnRedirect event from .NET 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirect(string location, bool[] accept)
		{
			// The accept flag is passed in a one-element array so the handler's decision can flow
			// back to the engine. The array must have at least one element.
			if (OnRedirect != null) {
				WsclientRedirectEventArgs e = new WsclientRedirectEventArgs();
				e.Charset = obj.p();
				

				e._Location = location;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnRedirect, e);
					} else {
						OnRedirect(this, e);
					}
				}catch(Exception ex1) {
					FtpClient.EngineException err = new FtpClient.EngineException(ex1, -1, "An unhandled error occurred in the Redirect event handler: " + ex1.Message);
					ReportEventError(err);
					obj.s(err);
				}
				// The value is copied back even when the handler threw, so any change made before
				// the exception still takes effect.
				accept[0] = e._Accept;
			}
		}
		/// <summary>
		/// This event is fired for every cookie set by the server.
		/// </summary>
		[Description("This event is fired for every cookie set by the server.")]
		public event System.EventHandler<WsclientSetCookieEventArgs> OnSetCookie;

		/// <summary>
		/// Provides a way for the application to raise the OnSetCookie event from .NET 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure)
		{
			if (OnSetCookie != null) {
				WsclientSetCookieEventArgs e = new WsclientSetCookieEventArgs();
				e.Charset = obj.p();
				

				e._Name = name;
				e._Value = value;
				e._Expires = expires;
				e._Domain = domain;
				e._Path = path;
				e._Secure = secure;
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnSetCookie, e);
					} else {
						OnSetCookie(this, e);
					}
				}catch(Exception ex1) {
					FtpClient.EngineException err = new FtpClient.EngineException(ex1, -1, "An unhandled error occurred in the SetCookie event handler: " + ex1.Message);
					ReportEventError(err);
					obj.s(err);
				}
			}
		}
		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event System.EventHandler<WsclientSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

		/// <summary>
		/// Provides a way for the application to raise the OnSSLServerAuthentication event from .NET 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			// Same in/out array convention as FireRedirect: element 0 carries the current accept
			// decision into the handler and the handler's final decision back to the engine.
			if (OnSSLServerAuthentication != null) {
				WsclientSSLServerAuthenticationEventArgs e = new WsclientSSLServerAuthenticationEventArgs();
				e.Charset = obj.p();
				

				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnSSLServerAuthentication, e);
					} else {
						OnSSLServerAuthentication(this, e);
					}
				}catch(Exception ex1) {
					FtpClient.EngineException err = new FtpClient.EngineException(ex1, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex1.Message);
					ReportEventError(err);
					obj.s(err);
				}
				// The decision is written back after the handler runs, including when it threw.
				accept[0] = e._Accept;
			}
		}
		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
		public event System.EventHandler<WsclientSSLStatusEventArgs> OnSSLStatus;

		/// <summary>
		/// Provides a way for the application to raise the OnSSLStatus event from .NET 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
		{
			if (OnSSLStatus != null) {
				WsclientSSLStatusEventArgs e = new WsclientSSLStatusEventArgs();
				e.Charset = obj.p();
				

				e._Message = message;
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnSSLStatus, e);
					} else {
						OnSSLStatus(this, e);
					}
				}catch(Exception ex1) {
					FtpClient.EngineException err = new FtpClient.EngineException(ex1, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex1.Message);
					ReportEventError(err);
					obj.s(err);
				}
			}
		}


		/// <summary>
		/// Calls OnError directly on the current thread, not through InvokeThrough, so the error
		/// handler may run on a different thread than the one for the failed event.
		/// </summary>
		private void ReportEventError(FtpClient.EngineException ce) {
			if (OnError != null){
				WsclientErrorEventArgs e = new WsclientErrorEventArgs();
				e._ErrorCode = ce.P();
				e._Description = ce.X();
				OnError(this, e);
			}
		}

		private System.Threading.SynchronizationContext invoker;
		///<summary> If set to a valid Control, all event calls are synchronized through it. </summary>
		/// <remarks> Provides a way to synchronize events with a specific thread.  After the context has been set, all events will thereafter be posted through it.</remarks>
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return invoker; }
			set {invoker = value; }
		}

		/// <summary>
		/// Blocks the calling engine thread until the posted handler finishes, polling every 10 ms
		/// while holding syncObj. finished is set in finally so the wait ends even when the handler
		/// throws. That exception is kept and rethrown here.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock(syncObj){
				bool finished = false;
				System.Exception handlerError = null;
				invoker.Post(delegate(object obj) {
					try { 
						onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						finished = true;
					}
				}, null);
				while(!finished) { FtpClient.ThreadWaiter.a(syncObj, 10); }
				if (handlerError != null) throw handlerError;
			}
		}

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		/// <remarks>For internal use only.</remarks>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			// The value is stored in the engine, not in this wrapper.
			get { return obj.X(); }
			set { obj.m(value); }
		}

		/// <summary>
		///   This property enables or disables data reception (the DataIn event).
		/// </summary>
		[Description("This property enables or disables data reception (the DataIn event).")]
		[Category("WSClient")]
		[DefaultValue(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]		
		public bool AcceptData {
			get {
				try{
					return obj.mo();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			
			
		}

		/// <summary>
		/// This property includes the Authorization string to be sent to the server.
		/// </summary>
		[Description("This property includes the Authorization string to be sent to the server.")]
		[Category("WSClient")]
		[DefaultValue("")]
		[Browsable(true)]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public string Authorization {
			get {
				try{
					return obj.HK();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					obj.tH(value);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   The authentication scheme to use when server authentication is required.
		/// </summary>
		[Description("The authentication scheme to use when server authentication is required.")]
		[Category("WSClient")]
		[DefaultValue(WsclientAuthSchemes.authBasic)]
		[Browsable(true)]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public WsclientAuthSchemes AuthScheme {
			get {
				try{
					// The read goes through a cast of the session to HttpClientConnection, while
					// the write goes directly to the session.
					return (WsclientAuthSchemes)((FtpClient.HttpClientConnection) obj).HW();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					obj.ts((int) value);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   This property includes the number of bytes actually sent after an assignment to DataToSend .
		/// </summary>
		[Description("This property includes the number of bytes actually sent after an assignment to DataToSend .")]
		[Category("WSClient")]
		[DefaultValue(0)]
		[Browsable(false)]				
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]		
		[ReadOnly(true)]
		public int BytesSent {
			get {
				try{
					return obj.GetBytesSent();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   Determines whether the component will request that data in the connection be compressed.
		/// </summary>
		[Description("Determines whether the component will request that data in the connection be compressed.")]
		[Category("WSClient")]
		[DefaultValue(WsclientCompressionMethods.cmNone)]
		[Browsable(true)]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public WsclientCompressionMethods CompressionMethod {
			get {
				try{
					return (WsclientCompressionMethods) obj.GetDeflateMode();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					obj.SetDeflateMode((int) value);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   This shows whether the component is connected.
		/// </summary>
		[Description("This shows whether the component is connected.")]
		[Category("WSClient")]
		[DefaultValue(false)]
		[Browsable(false)]				
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]		
		public bool Connected {
			get {
				try{
					return obj.IsOpen();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			
		}

		/// <summary>
		///   This property includes a collection of cookies.
		/// </summary>
		[Description("This property includes a collection of cookies.")]
		[Category("WSClient")]
		[Browsable(false)]				
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]		
		public HTTPCookieList Cookies {
			get {
				try{
					// A new wrapper is built on every read. Keep a reference instead of reading
					// the property in a loop.
					return new HTTPCookieList(obj.iy(), false);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   The format of the data being sent.
		/// </summary>
		[Description("The format of the data being sent.")]
		[Category("WSClient")]
		[DefaultValue(WsclientDataFormats.dfAutomatic)]
		[Browsable(true)]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public WsclientDataFormats DataFormat {
			get {
				try{
					return (WsclientDataFormats) obj.GetOpcode();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					obj.SetOpcode((int) value);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   A set of properties related to firewall access.
		/// </summary>
		[Description("A set of properties related to firewall access.")]
		[Category("WSClient")]
		[Browsable(true)]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]		
		public Firewall Firewall {
			get {
				try{
					FtpClient.FirewallSettings2 val = obj.mA();
					// A null engine value maps to null, and a null assignment is passed to the
					// engine as null.
					return val == null ? null : new Firewall(val);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					// Only an instance of this namespace's Firewall type can be assigned. The cast
					// throws InvalidCastException for anything else, and that exception is not
					// wrapped.
					obj.jK(value == null ? null : ((nsoftware.async.GardeLia.Firewall)value).Unwrap());
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		/// This method tells as to whether the member should be serialized along with the control.
		/// </summary>
		/// <remarks>
		///   This method is used by the visual designer at design time to determine if a property should be serialized at design-time to the Windows Forms designer file (Form1.Designer.cs).
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			// The getter is called here, so it must not throw at design time.
			return (this.Firewall != null);
		}

		/// <summary>
		///   This property determines what happens when the server issues a redirect.
		/// </summary>
		[Description("This property determines what happens when the server issues a redirect.")]
		[Category("WSClient")]
		[DefaultValue(WsclientFollowRedirects.frNever)]
		[Browsable(true)]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public WsclientFollowRedirects FollowRedirects {
			get {
				try{
					return (WsclientFollowRedirects) obj.ix();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					obj.tO((int) value);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   Indicates whether the component will fire DataIn for each line received.
		/// </summary>
		[Description("Indicates whether the component will fire DataIn for each line received.")]
		[Category("WSClient")]
		[DefaultValue(false)]
		[Browsable(false)]				
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]		
		[ReadOnly(true)]
		public bool LineMode {
			get {
				try{
					// The value comes from the engine's pending-message state. Change it only
					// through ChangeLineMode.
					return obj.HasPendingMessage();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			
		}

		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Category("WSClient")]
		[DefaultValue("")]
		[Browsable(true)]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]				
		public string LocalHost {
			get {
				try{
					return obj.xZ();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					obj.xm(value);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   The TCP port in the local host where the component binds.
		/// </summary>
		[Description("The TCP port in the local host where the component binds.")]
		[Category("WSClient")]
		[DefaultValue(0)]
		[Browsable(true)]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public int LocalPort {
			get {
				try{
					return obj.aD();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					obj.xI(value);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   The Origin header field value.
		/// </summary>
		[Description("The Origin header field value.")]
		[Category("WSClient")]
		[DefaultValue("")]
		[Browsable(false)]				
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]		
		public string Origin {
			get {
				try{
					return obj.GetOrigin();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					obj.SetOrigin(value);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   This property includes other headers as determined by the user (optional).
		/// </summary>
		[Description("This property includes other headers as determined by the user (optional).")]
		[Category("WSClient")]
		[DefaultValue("")]
		[Browsable(false)]				
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]		
		public string OtherHeaders {
			get {
				try{
					return obj.bJ();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					obj.bG(value);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   This property includes a collection of headers returned from the last request.
		/// </summary>
		[Description("This property includes a collection of headers returned from the last request.")]
		[Category("WSClient")]
		[Browsable(false)]				
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public HeaderList ParsedHeaders {
			get {
				try{
					// Like Cookies, each read returns a new wrapper over the engine's current
					// header list.
					return new HeaderList(obj.iF(), true);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   This property includes a password if authentication is to be used.
		/// </summary>
		[Description("This property includes a password if authentication is to be used.")]
		[Category("WSClient")]
		[DefaultValue("")]
		[Browsable(true)]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public string Password {
			get {
				try{
					return obj.bQ();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					obj.bW(value);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   This property includes a set of properties related to proxy access.
		/// </summary>
		[Description("This property includes a set of properties related to proxy access.")]
		[Category("WSClient")]
		[Browsable(true)]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]		
		public Proxy Proxy {
			get {
				try{
					FtpClient.ProxySettings val = obj.HA();
					return val == null ? null : new Proxy(val);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					// Same rule as Firewall: the value must be this namespace's Proxy type or
					// null.
					obj.Kq(value == null ? null : ((nsoftware.async.GardeLia.Proxy)value).Unwrap());
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		/// This method tells as to whether the member should be serialized along with the control.
		/// </summary>
		/// <remarks>
		///   This method is used by the visual designer at design time to determine if a property should be serialized at design-time to the Windows Forms designer file (Form1.Designer.cs).
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return (this.Proxy != null);
		}

		/// <summary>
		///   This property indicates whether the component is ready to send data.
		/// </summary>
		[Description("This property indicates whether the component is ready to send data.")]
		[Category("WSClient")]
		[DefaultValue(false)]
		[Browsable(false)]				
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]		
		[ReadOnly(true)]
		public bool ReadyToSend {
			get {
				try{
					return obj.mQ();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			
		}

		/// <summary>
		///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WSClient")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					FtpClient.CertificateHandle2 val = obj.xj();
					return val == null ? null : new Certificate(val);
				} catch (FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try {
					// Same rule as Firewall: the value must be this namespace's Certificate type
					// or null.
					obj.jx(value == null ? null : ((nsoftware.async.GardeLia.Certificate) value).Unwrap());
				} catch (FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		/// This method tells as to whether the member should be serialized along with the control.
		/// </summary>
		/// <remarks>
		///   This method is used by the visual designer at design time to determine if a property should be serialized at design-time to the Windows Forms designer file (Form1.Designer.cs).
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return (SSLAcceptServerCert != null);
		}

		/// <summary>
		///   The certificate to be used during SSL negotiation.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WSClient")]
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
				try {
					FtpClient.CertificateHandle2 val = obj.xg();
					return val == null ? null : new Certificate(val);
				} catch (FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try {
					obj.jj(value == null ? null : ((nsoftware.async.GardeLia.Certificate) value).Unwrap());
				} catch (FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		/// This method tells as to whether the member should be serialized along with the control.
		/// </summary>
		/// <remarks>
		///   This method is used by the visual designer at design time to determine if a property should be serialized at design-time to the Windows Forms designer file (Form1.Designer.cs).
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return (SSLCert != null);
		}

		/// <summary>
		///   This specifies the SSL/TLS implementation to use.
		/// </summary>
		[Description("This specifies the SSL/TLS implementation to use.")]
		[Category("WSClient")]
		[DefaultValue(WsclientSSLProviders.sslpAutomatic)]
		[Browsable(true)]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public WsclientSSLProviders SSLProvider {
			get {
				try{
					return (WsclientSSLProviders) obj.xo();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					obj.js((int) value);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   The server certificate for the last established connection.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WSClient")]
		[ReadOnly(true)]
		[Description("The server certificate for the last established connection.")]
		public Certificate SSLServerCert {
			get {
				try {
					FtpClient.CertificateHandle2 val = obj.mD();
					return val == null ? null : new Certificate(val);
				} catch (FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			
		}

		/// <summary>
		/// This method tells as to whether the member should be serialized along with the control.
		/// </summary>
		/// <remarks>
		///   This method is used by the visual designer at design time to determine if a property should be serialized at design-time to the Windows Forms designer file (Form1.Designer.cs).
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			// The server certificate is read-only and comes from the live connection, so the
			// designer never serializes it.
			return false;
		}

		/// <summary>
		///   Optional subprotocols supported by the client.
		/// </summary>
		[Description("Optional subprotocols supported by the client.")]
		[Category("WSClient")]
		[DefaultValue("")]
		[Browsable(false)]				
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]		
		public string SubProtocols {
			get {
				try{
					return obj.GetSubprotocol();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					obj.SetSubprotocol(value);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   A timeout for the component.
		/// </summary>
		[Description("A timeout for the component.")]
		[Category("WSClient")]
		[DefaultValue(60)]
		[Browsable(true)]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public int Timeout {
			get {
				try{
					// The getter reads through the timeout interface, while the setter calls the
					// session directly. The default is 60.
					return ((FtpClient.ITimeoutProvider) obj).o();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					obj.U(value);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   This property includes the full set of headers as received from the server.
		/// </summary>
		[Description("This property includes the full set of headers as received from the server.")]
		[Category("WSClient")]
		[DefaultValue("")]
		[Browsable(false)]				
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]		
		[ReadOnly(true)]
		public string TransferredHeaders {
			get {
				try{
					return obj.iA();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			
		}

		/// <summary>
		///   Specifies the URL that the Connect method will connect to.
		/// </summary>
		[Description("Specifies the URL that the Connect method will connect to.")]
		[Category("WSClient")]
		[DefaultValue("")]
		[Browsable(true)]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]				
		public string URL {
			get {
				try{
					// The getter reads through HttpClientConnection, while the setter calls the
					// session directly.
					return ((FtpClient.HttpClientConnection) obj).HE();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					obj.KO(value);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   This property includes a user name if authentication is to be used.
		/// </summary>
		[Description("This property includes a user name if authentication is to be used.")]
		[Category("WSClient")]
		[DefaultValue("")]
		[Browsable(true)]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public string User {
			get {
				try{
					return obj.ba();
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
			set {
				try{
					obj.bv(value);
				}catch(FtpClient.EngineException e) {
					throw new GardeLiaWsclientException(e);
				}
			}
		}

		/// <summary>
		///   Adds a cookie to the Request.
		/// </summary>
		public System.Threading.Tasks.Task AddCookie(string cookieName, string cookieValue) {
			return AddCookie(cookieName, cookieValue, System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// Pattern shared by the async methods below. The license is checked, the method's guard is
		/// awaited with the token, and the token is handed to the engine for the duration of the
		/// call. In finally the engine token is reset to None so a stale token cannot cancel later
		/// calls, and the guard is released if it was acquired.
		/// </summary>
		public async System.Threading.Tasks.Task AddCookie(string cookieName, string cookieValue, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try{
				if (!disposed) { await AddCookieGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				await obj.V(cookieName, cookieValue);
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) AddCookieGuard.Release();
			}
		}

		/// <summary>
		///   Changes the component between lines and chunks mode.
		/// </summary>
		public System.Threading.Tasks.Task ChangeLineMode(bool lineMode) {
			return ChangeLineMode(lineMode, System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task ChangeLineMode(bool lineMode, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try{
				if (!disposed) { await ChangeLineModeGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				await obj.StartListening(lineMode);
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) ChangeLineModeGuard.Release();
			}
		}

		/// <summary>
		///   Sets or retrieves a configuration setting.
		/// </summary>
		public System.Threading.Tasks.Task<string> Config(string configurationString) {
			return Config(configurationString, System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
			
			// These four keys are answered locally before the license check and without the guard.
			// They never reach the engine. The key comparison is exact and case-sensitive.
			if(configurationString == "NodeID") {
				return FtpClient.NodeIdentity2.g();
			} else if(configurationString == "BuildInfo") {
				return ("22.0.8648");
			} else if(configurationString == "MajorVersion") {
				return ("22");
			} else if(configurationString == "LicenseInfo") {
				return (FtpClient.LicenseHelper.j(20, typeof(Wsclient), rtk, ""));
			}
			// A setting that starts with UseFIPSCompliantAPI, ignoring case and leading spaces,
			// and has '=' after its first character also goes through the license helper before
			// being passed to the engine. A bare query with no '=' skips that step.
			if( configurationString != null && 
				configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) 
				&& configurationString.IndexOf('=') > 0 ) {
				FtpClient.LicenseHelper.t(rtk);
}
			RTKCheck();
			string ret;
			bool acquired = false;
			try{
				if (!disposed) { await ConfigGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				ret = await obj.k(configurationString);
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) ConfigGuard.Release();
			}
			// Returned only if the engine call completed. Any failure has already thrown in the
			// catch.
			return ret;}

		/// <summary>
		///   Connects to a web socket at the URL specified in URL.
		/// </summary>
		public System.Threading.Tasks.Task Connect() {
			return Connect(System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task Connect(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try{
				if (!disposed) { await ConnectGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				// Connect and ConnectTo use separate guards, so one of each can be in flight at
				// the same time.
				await obj.ProcessIncoming();
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) ConnectGuard.Release();
			}
		}

		/// <summary>
		///   Connects to a web socket at the URL specified.
		/// </summary>
		public System.Threading.Tasks.Task ConnectTo(string URL) {
			return ConnectTo(URL, System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task ConnectTo(string URL, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try{
				if (!disposed) { await ConnectToGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				await obj.ConnectToUrl(URL);
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) ConnectToGuard.Release();
			}
		}

		/// <summary>
		///   Disconnects a the current web socket.
		/// </summary>
		public System.Threading.Tasks.Task Disconnect() {
			return Disconnect(System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task Disconnect(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try{
				if (!disposed) { await DisconnectGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				await obj.Reconnect();
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) DisconnectGuard.Release();
			}
		}

		/// <summary>
		///   Processes events from the internal event queue.
		/// </summary>
		public System.Threading.Tasks.Task DoEvents() {
			return DoEvents(System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task DoEvents(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try{
				if (!disposed) { await DoEventsGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				await obj.t();
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) DoEventsGuard.Release();
			}
		}

		/// <summary>
		///   This method interrupts the current method.
		/// </summary>
		public System.Threading.Tasks.Task Interrupt() {
			return Interrupt(System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task Interrupt(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try{
				// Interrupt has its own guard, so it can run while another method holds its guard.
				if (!disposed) { await InterruptGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				await obj.xk();
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) InterruptGuard.Release();
			}
		}

		/// <summary>
		///   Sends a ping to the other side of the connection.
		/// </summary>
		public System.Threading.Tasks.Task Ping() {
			return Ping(System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task Ping(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try{
				if (!disposed) { await PingGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				await obj.SendPing();
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) PingGuard.Release();
			}
		}

		/// <summary>
		///   Resets the component.
		/// </summary>
		public System.Threading.Tasks.Task Reset() {
			return Reset(System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try{
				if (!disposed) { await ResetGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				await obj.ResetAsync();
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) ResetGuard.Release();
			}
		}

		/// <summary>
		///   Reset Headers set in the Request.
		/// </summary>
		public System.Threading.Tasks.Task ResetHeaders() {
			return ResetHeaders(System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task ResetHeaders(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try{
				if (!disposed) { await ResetHeadersGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				await obj.A();
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) ResetHeadersGuard.Release();
			}
		}

		/// <summary>
		///   Sends the given data over the web socket.
		/// </summary>
		public System.Threading.Tasks.Task Send(byte[] data) {
			return Send(data, System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// Send and SendBytes use different guards and different engine calls, so a Send and a
		/// SendBytes can overlap.
		/// </summary>
		public async System.Threading.Tasks.Task Send(byte[] data, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try{
				if (!disposed) { await SendGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				await obj.ja(data);
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) SendGuard.Release();
			}
		}

		/// <summary>
		///   Sends the given data over the web socket.
		/// </summary>
		public System.Threading.Tasks.Task SendBytes(byte[] data) {
			return SendBytes(data, System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task SendBytes(byte[] data, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try{
				if (!disposed) { await SendBytesGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				await obj.SendBinary(data);
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) SendBytesGuard.Release();
			}
		}

		/// <summary>
		///   Variation of SendBytes. Parameters are given separately for data, offset, data length (lenData).
		/// </summary>
		public async System.Threading.Tasks.Task SendBytes(byte[] data, int offset, int lenData) {
			RTKCheck();
			try{
				if (!disposed) await SendBytesGuard.WaitAsync();
				await obj.s(data, offset, lenData);
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); }
			
			finally {
				if (!disposed) SendBytesGuard.Release();
			}
		}

		/// <summary>
		///   Sends a file over the web socket.
		/// </summary>
		public System.Threading.Tasks.Task SendFile(string fileName) {
			return SendFile(fileName, System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task SendFile(string fileName, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try{
				if (!disposed) { await SendFileGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				await obj.jm(fileName);
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) SendFileGuard.Release();
			}
		}

		/// <summary>
		///   Sends the contents of "Text" over the web socket.
		/// </summary>
		public System.Threading.Tasks.Task SendText(string text) {
			return SendText(text, System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task SendText(string text, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try{
				if (!disposed) { await SendTextGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				await obj.SendText(text);
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) SendTextGuard.Release();
			}
		}

		/// <summary>
		///   Sets the system.IO.Stream instance that the component will write received data to.
		/// </summary>
		public System.Threading.Tasks.Task SetReceiveStream(System.IO.Stream receiveStream) {
			return SetReceiveStream(receiveStream, System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task SetReceiveStream(System.IO.Stream receiveStream, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try{
				if (!disposed) { await SetReceiveStreamGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				// The stream is cast to the engine's adapter type. Any other Stream throws
				// InvalidCastException, which is not wrapped. Null passes the cast.
				await obj.SetHeaders((FtpClient.StreamAdapter) receiveStream);
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) SetReceiveStreamGuard.Release();
			}
		}

		/// <summary>
		///   Sets the system.IO.Stream instance that the component will read data from for send.
		/// </summary>
		public System.Threading.Tasks.Task SetSendStream(System.IO.Stream sendStream) {
			return SetSendStream(sendStream, System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task SetSendStream(System.IO.Stream sendStream, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try{
				if (!disposed) { await SetSendStreamGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.c(cancellationToken);
				// Same cast rule as SetReceiveStream: the stream must be the engine's adapter type
				// or null.
				await obj.ju((FtpClient.StreamAdapter) sendStream);
			} catch (FtpClient.EngineException e) { CheckCancelException(e); throw new GardeLiaWsclientException(e); } finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!disposed && acquired) SetSendStreamGuard.Release();
			}
		}

		
	}
}
