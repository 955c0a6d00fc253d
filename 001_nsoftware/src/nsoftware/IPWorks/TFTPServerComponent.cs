/*
 * Wraps an inner TftpServer object in a designer-friendly component. The constructor builds that
 * object with port 69, three retries and a five-second timeout, then validates a runtime key or
 * goes through LicenseManager. Properties and the StartListening, StopListening, DoEvents and
 * Config methods forward to the inner object and turn its NativeException into IPWorksException.
 * The inner object calls back through the Fire methods, which fill the event-args classes declared
 * here and raise the public events. A handler exception is reported to Error and handed back to
 * the inner object. Each forwarding method calls RTKCheck first, and syncObj is shared with the
 * inner object.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Security;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Threading;

using System.Runtime.CompilerServices;


namespace nsoftware.IPWorks {
	using CertificateTools;

	#region Supporting Classes

		#region TFTPServer Event Args classes

		/// <summary>
		/// Arguments for Connected. Only FireConnected fills the internal fields, so handlers can
		/// read them but not change them.
		/// </summary>
		public class TFTPServerConnectedEventArgs : System.EventArgs {
			/// <summary>
			/// Copied from obj.GetCharset() when the event fires. Of the classes in this group,
			/// only TFTPServerTransferEventArgs reads it, to decode Text.
			/// </summary>
			internal string Charset;

			internal string _ConnectionId;
			public string ConnectionId {
				get {
					return _ConnectionId;
				}
			}

			internal int _StatusCode;
			public int StatusCode {
				get {
					return _StatusCode;
				}
			}

			internal string _Description;
			public string Description {
				get {
					return _Description;
				}
			}

		}

		/// <summary>
		/// Arguments for ConnectionRequest. Accept is the only member a handler can write, and its
		/// value is carried back to the inner object by FireConnectionRequest.
		/// </summary>
		public class TFTPServerConnectionRequestEventArgs : System.EventArgs {
			internal string Charset;

			internal string _RemoteHost;
			public string RemoteHost {
				get {
					return _RemoteHost;
				}
			}

			internal int _RemotePort;
			public int RemotePort {
				get {
					return _RemotePort;
				}
			}

			internal string _FileName;
			public string FileName {
				get {
					return _FileName;
				}
			}

			internal string _TransferMode;
			public string TransferMode {
				get {
					return _TransferMode;
				}
			}

			internal int _Operation;
			public int Operation {
				get {
					return _Operation;
				}
			}

			/// <summary>
			/// Seeded from accept[0] before handlers run, so a handler that never sets Accept
			/// leaves the inner object's default in place.
			/// </summary>
			internal bool _Accept;
			public bool Accept {
				set { _Accept = value;}
			}

		}

		/// <summary>
		/// Same shape as the Connected arguments, filled by FireDisconnected.
		/// </summary>
		public class TFTPServerDisconnectedEventArgs : System.EventArgs {
			internal string Charset;

			internal string _ConnectionId;
			public string ConnectionId {
				get {
					return _ConnectionId;
				}
			}

			internal int _StatusCode;
			public int StatusCode {
				get {
					return _StatusCode;
				}
			}

			internal string _Description;
			public string Description {
				get {
					return _Description;
				}
			}

		}

		/// <summary>
		/// Filled by FireEndTransfer with the connection and the direction reported by the inner
		/// object.
		/// </summary>
		public class TFTPServerEndTransferEventArgs : System.EventArgs {
			internal string Charset;

			internal string _ConnectionId;
			public string ConnectionId {
				get {
					return _ConnectionId;
				}
			}

			internal int _Direction;
			public int Direction {
				get {
					return _Direction;
				}
			}

		}

		/// <summary>
		/// Built by FireError and also by ReportEventError; the latter leaves Charset null.
		/// </summary>
		public class TFTPServerErrorEventArgs : System.EventArgs {
			internal string Charset;

			internal int _ErrorCode;
			public int ErrorCode {
				get {
					return _ErrorCode;
				}
			}

			internal string _Description;
			public string Description {
				get {
					return _Description;
				}
			}

		}

		/// <summary>
		/// Filled by FireLog; all four values come straight from the inner object.
		/// </summary>
		public class TFTPServerLogEventArgs : System.EventArgs {
			internal string Charset;

			internal string _ConnectionId;
			public string ConnectionId {
				get {
					return _ConnectionId;
				}
			}

			internal int _LogLevel;
			public int LogLevel {
				get {
					return _LogLevel;
				}
			}

			internal string _Message;
			public string Message {
				get {
					return _Message;
				}
			}

			internal string _LogType;
			public string LogType {
				get {
					return _LogType;
				}
			}

		}

		public class TFTPServerStartTransferEventArgs : System.EventArgs {
			internal string Charset;

			internal string _ConnectionId;
			public string ConnectionId {
				get {
					return _ConnectionId;
				}
			}

			internal int _Direction;
			public int Direction {
				get {
					return _Direction;
				}
			}

		}

		/// <summary>
		/// Arguments for Transfer, carrying progress counters and the raw data of the current
		/// piece.
		/// </summary>
		public class TFTPServerTransferEventArgs : System.EventArgs {
			internal string Charset;

			internal string _ConnectionId;
			public string ConnectionId {
				get {
					return _ConnectionId;
				}
			}

			internal int _Direction;
			public int Direction {
				get {
					return _Direction;
				}
			}

			internal long _BytesTransferred;
			public long BytesTransferred {
				get {
					return _BytesTransferred;
				}
			}

			internal int _PercentDone;
			public int PercentDone {
				get {
					return _PercentDone;
				}
			}

			
			/// <summary>
			/// Holds the array reference passed to FireTransfer. The getter returns that same
			/// array, so handlers see and share the caller's bytes.
			/// </summary>
			internal byte[] _TextB;
			public byte[] TextB {
				get {
					return this._TextB;
				}
			}

			/// <summary>
			/// Decodes TextB with Charset on every read; TextB is passed to ToText unchanged, null
			/// included.
			/// </summary>
			public string Text {
				get {
					return Asn1Support.EncodingHelper.ToText(this._TextB, Charset);
				}
			}
		}

		#endregion

		#region TraceRoute Event Args classes

		/// <summary>
		/// Error arguments for trace-route events, shaped like TFTPServerErrorEventArgs.
		/// </summary>
		public class TraceRouteErrorEventArgs : System.EventArgs {
			internal string Charset;

			internal int _ErrorCode;
			public int ErrorCode {
				get {
					return _ErrorCode;
				}
			}

			internal string _Description;
			public string Description {
				get {
					return _Description;
				}
			}

		}

		/// <summary>
		/// Per-hop arguments: the hop's position, its address and the measured Duration.
		/// </summary>
		public class TraceRouteHopEventArgs : System.EventArgs {
			internal string Charset;

			internal int _HopNumber;
			public int HopNumber {
				get {
					return _HopNumber;
				}
			}

			internal string _HostAddress;
			public string HostAddress {
				get {
					return _HostAddress;
				}
			}

			internal int _Duration;
			public int Duration {
				get {
					return _Duration;
				}
			}

		}

		/// <summary>
		/// Arguments for a hop whose name lookup has finished; StatusCode and HopHostName come
		/// together.
		/// </summary>
		public class TraceRouteHopResolvedEventArgs : System.EventArgs {
			internal string Charset;

			internal int _HopNumber;
			public int HopNumber {
				get {
					return _HopNumber;
				}
			}

			internal int _StatusCode;
			public int StatusCode {
				get {
					return _StatusCode;
				}
			}

			internal string _HopHostName;
			public string HopHostName {
				get {
					return _HopHostName;
				}
			}

		}

		#endregion

	#endregion

	#region TFTPServer

	/// <summary>
	/// DefaultEvent makes OnTransfer the event a designer opens by default. The LicenseProvider
	/// attribute makes LicenseManager.Validate use TFTPServerExtraValues, declared below.
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(TFTPServerExtraValues))]
	public class TFTPServer : System.ComponentModel.Component, IServerEventListener  {
		/// <summary>
		/// Created in the constructor and disposed in MyDispose. Every property, method and Fire
		/// method goes through it.
		/// </summary>
		private TftpServer obj;
		/// <summary>
		/// Passed to the inner object at creation. InvokeEvent also locks it while waiting for a
		/// posted handler.
		/// </summary>
		private object syncObj = new object();
		/// <summary>
		/// Static token for LicenseManager.LockContext and UnlockContext, shared by every instance.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		static object httpCtx = null;
		/// <summary>
		/// Returns httpCtx when set, else GetHttpContextBase, which returns null; any exception
		/// also yields null. The result only chooses the constructor's licensing branch.
		/// </summary>
		static object GetHttpContext() {
			try { return httpCtx ?? GetHttpContextBase(); }
			catch { return null; }
		}

		static object GetHttpContextBase() {
			return null;
		}


		// constructors
		public TFTPServer() : this(null, null) {
		}

		public TFTPServer(string rtk) : this(null, rtk) {
		}

		public TFTPServer(System.ComponentModel.IContainer container)
			: this(container, null) {
		}

		/// <summary>
		/// Order matters. The component registers with the container, then builds the inner object
		/// with defaults that match the DefaultValue attributes below (port 69, 3 retries, 5
		/// seconds), and only then licenses.
		/// </summary>
		public TFTPServer(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) container.Add(this);
			try {
				obj = new TftpServer(this, syncObj);
				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				obj.SetLocalPort(69);
				obj.SetRetryCount(3);
				obj.SetTimeoutSeconds(5);
			}
			catch (NativeException e) {
				
			}

			// An explicit key is stored and checked at once, so later RTKCheck calls skip the
			// check. In the last branch, the License returned by Validate is kept in lob for
			// MyDispose.
			if (rtk != null) {
				this.rtk = rtk;
				this.RTKCheck();
			}
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locks on the LicenseManager type so concurrent constructors do not interleave
				// the swap. The global context is replaced with a RuntimeLicenseContext and locked
				// for validation. The finally block unlocks it and restores the saved context even
				// if Validate throws; that exception is swallowed, and lob stays null on this
				// path.
				lock (typeof(LicenseManager)) {
					LicenseContext ctx = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(TFTPServer), this);
					} catch (System.Exception) {
					} finally {				
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = ctx; 
					}
				}
			} else lob = LicenseManager.Validate(typeof(TFTPServer), this);
		}

		// properties		
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorks.AboutTFTPServerTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2026 - www.componentvendor.example")]
		public string About {
			// Constant text; the setter discards its value, so assigning About has no effect.
			get { return "IPWorks 2026 [Build 9785]"; }
			set { ; }
		}

		[Category("TFTPServer")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// Returns the cached key if it is non-empty. Otherwise it asks LicenseHelper for one,
			// caches the result, ignores any failure, and returns "" rather than null.
			get {
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				else {
					try {
						int _rtcode = 0;
						rtk = LicenseHelper.GetRuntimeKey(50, typeof(TFTPServer), ref _rtcode);
					} catch (System.Exception) {}
					return rtk ?? "";
				}
			}
			// A null or empty value leaves rtk unchanged. "-" first passes the length test and is
			// then cleared to null. Setting a key does not reset rtk_pass, so a new key is not
			// rechecked after a successful check.
			set {
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") {
					rtk = null;
				}
			}
		}

		/// <summary>
		/// rtk_pass is set only after CheckRuntimeKey returns. If the check throws, the flag stays
		/// false and the next call checks again.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				LicenseHelper.CheckRuntimeKey(50, typeof(TFTPServer), rtk);
				rtk_pass = true;
			}
		}

		string rtk;
		bool rtk_pass;
		License lob;

		/// <summary>
		/// lob is nulled after disposal so a repeated call skips it; obj is disposed but keeps its
		/// reference.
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
		/// The finally block ensures the base Component disposal runs even if releasing lob or obj
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		// TFTPServer Events

		#region OnConnected

		public delegate void OnConnectedHandler(object sender, TFTPServerConnectedEventArgs e);
		[Description("This event fires immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;
 
	    /// <summary>
	    /// Called by the inner object, and does nothing, not even the Charset lookup, without
	    /// subscribers. Handlers run on the calling thread unless invoker is a different
	    /// SynchronizationContext, in which case they go through InvokeEvent. A handler exception
	    /// is wrapped with code -1, raised on Error, then passed to obj.HandleEventError. The same
	    /// pattern repeats in each Fire method below.
	    /// </summary>
	    [EditorBrowsable(EditorBrowsableState.Never)]
	    public void FireConnected(string connectionId, int statusCode, string description) {
			if (OnConnected != null) {
				TFTPServerConnectedEventArgs e = new TFTPServerConnectedEventArgs();
				e.Charset = obj.GetCharset();
				
				e._ConnectionId= 
					connectionId;
				e._StatusCode= 
					statusCode;
				e._Description= 
					description;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(OnConnected, e);
					} else {
						OnConnected(this, e);
					}
				}
				catch (System.Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}

		}

		#endregion

		#region OnConnectionRequest

		public delegate void OnConnectionRequestHandler(object sender, TFTPServerConnectionRequestEventArgs e);
		[Description("This event fires anytime a connected client attempts a connection to the server.")]
		public event OnConnectionRequestHandler OnConnectionRequest;
 
	    /// <summary>
	    /// accept is a one-element array used as an in/out slot. accept[0] seeds the args and is
	    /// written back after the try block, even when a handler threw. Example: the inner object
	    /// passes {true}, the handler sets Accept = false, and accept[0] becomes false. With no
	    /// subscribers the array is left untouched.
	    /// </summary>
	    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
	    public void FireConnectionRequest(string remoteHost, int remotePort, string fileName, string transferMode, int operation, bool[] accept) {
			if (OnConnectionRequest != null) {
				TFTPServerConnectionRequestEventArgs e = new TFTPServerConnectionRequestEventArgs();
				e.Charset = obj.GetCharset();
				
				e._RemoteHost= 
					remoteHost;
				e._RemotePort= 
					remotePort;
				e._FileName= 
					fileName;
				e._TransferMode = 
					transferMode;
				e._Operation= 
					operation;
				e._Accept= 
					accept[0];

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(OnConnectionRequest, e);
					} else {
						OnConnectionRequest(this, e);
					}
				}
				catch (System.Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the ConnectionRequest event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
				accept[0] = e._Accept;
			}

		}

		#endregion

		#region OnDisconnected

		public delegate void OnDisconnectedHandler(object sender, TFTPServerDisconnectedEventArgs e);
		[Description("This event fires after a transfer is completed.")]
		public event OnDisconnectedHandler OnDisconnected;
 
	    /// <summary>
	    /// Same flow as FireConnected, for the end of a connection.
	    /// </summary>
	    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
	    public void FireDisconnected(string connectionId, int statusCode, string description) {
			if (OnDisconnected != null) {
				TFTPServerDisconnectedEventArgs e = new TFTPServerDisconnectedEventArgs();
				e.Charset = obj.GetCharset();
				
				e._ConnectionId= 
					connectionId;
				e._StatusCode= 
					statusCode;
				e._Description= 
					description;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(OnDisconnected, e);
					} else {
						OnDisconnected(this, e);
					}
				}
				catch (System.Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}

		}

		#endregion

		#region OnEndTransfer

		public delegate void OnEndTransferHandler(object sender, TFTPServerEndTransferEventArgs e);
		[Description("This event fires once a transfer is completed.")]
		public event OnEndTransferHandler OnEndTransfer;
 
	    /// <summary>
	    /// Raised once per completed transfer; direction is passed through unchanged.
	    /// </summary>
	    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
	    public void FireEndTransfer(string connectionId, int direction) {
			if (OnEndTransfer != null) {
				TFTPServerEndTransferEventArgs e = new TFTPServerEndTransferEventArgs();
				e.Charset = obj.GetCharset();
				
				e._ConnectionId= 
					connectionId;
				e._Direction= 
					direction;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(OnEndTransfer, e);
					} else {
						OnEndTransfer(this, e);
					}
				}
				catch (System.Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}

		}

		#endregion

		#region OnError

		public delegate void OnErrorHandler(object sender, TFTPServerErrorEventArgs e);
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;
 
	    /// <summary>
	    /// Unlike the other Fire methods, a failing Error handler is not sent to ReportEventError.
	    /// Doing so would raise OnError again from within the Error failure, so the exception goes
	    /// straight to HandleEventError.
	    /// </summary>
	    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
	    public void FireError(int errorCode, string description) {
			if (OnError != null) {
				TFTPServerErrorEventArgs e = new TFTPServerErrorEventArgs();
				e.Charset = obj.GetCharset();
				
				e._ErrorCode= 
					errorCode;
				e._Description= 
					description;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(OnError, e);
					} else {
						OnError(this, e);
					}
				}
				catch (System.Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.HandleEventError(ce);
				}
			}

		}

		#endregion

		#region OnLog

		public delegate void OnLogHandler(object sender, TFTPServerLogEventArgs e);
		[Description("This event fires once for each log message.")]
		public event OnLogHandler OnLog;
 
	    /// <summary>
	    /// Raised per log message; connectionId, logLevel, message and logType pass through
	    /// unchanged.
	    /// </summary>
	    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
	    public void FireLog(string connectionId, int logLevel, string message, string logType) {
			if (OnLog != null) {
				TFTPServerLogEventArgs e = new TFTPServerLogEventArgs();
				e.Charset = obj.GetCharset();
				
				e._ConnectionId= 
					connectionId;
				e._LogLevel= 
					logLevel;
				e._Message= 
					message;
				e._LogType= 
					logType;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(OnLog, e);
					} else {
						OnLog(this, e);
					}
				}
				catch (System.Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}

		}

		#endregion

		#region OnStartTransfer

		public delegate void OnStartTransferHandler(object sender, TFTPServerStartTransferEventArgs e);
		[Description("This event fires immediately after a client initiates a file transfer.")]
		public event OnStartTransferHandler OnStartTransfer;
 
	    /// <summary>
	    /// Raised when a client begins a transfer, before the Transfer events for that connection.
	    /// </summary>
	    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
	    public void FireStartTransfer(string connectionId, int direction) {
			if (OnStartTransfer != null) {
				TFTPServerStartTransferEventArgs e = new TFTPServerStartTransferEventArgs();
				e.Charset = obj.GetCharset();
				
				e._ConnectionId= 
					connectionId;
				e._Direction= 
					direction;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(OnStartTransfer, e);
					} else {
						OnStartTransfer(this, e);
					}
				}
				catch (System.Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}

		}

		#endregion

		#region OnTransfer

		public delegate void OnTransferHandler(object sender, TFTPServerTransferEventArgs e);
		[Description("This event fires repeatedly while data are being transferred. A transfer is marked as complete once a packet that is less than 512 bytes is received.")]
		public event OnTransferHandler OnTransfer;
 
	    /// <summary>
	    /// bytesTransferred and percentDone are passed through as supplied by the inner object.
	    /// text becomes TextB by reference, so the args expose the caller's buffer.
	    /// </summary>
	    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
	    public void FireTransfer(string connectionId, int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null) {
				TFTPServerTransferEventArgs e = new TFTPServerTransferEventArgs();
				e.Charset = obj.GetCharset();
				
				e._ConnectionId= 
					connectionId;
				e._Direction= 
					direction;
				e._BytesTransferred= 
					bytesTransferred;
				e._PercentDone= 
					percentDone;
				e._TextB= 
					text;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(OnTransfer, e);
					} else {
						OnTransfer(this, e);
					}
				}
				catch (System.Exception ex) {
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}

		}

		#endregion

		/// <summary>
		/// Raises OnError directly on the current thread, bypassing invoker and leaving Charset
		/// unset. It runs inside the calling Fire method's catch block, so an exception from an
		/// Error handler leaves before obj.HandleEventError is reached.
		/// </summary>
		private void ReportEventError(NativeException ce) {
			if (OnError != null) {
				TFTPServerErrorEventArgs ee = new TFTPServerErrorEventArgs();
				ee._ErrorCode = ce.ErrorCode();
				ee._Description = ce.Description();
				OnError(this, ee);
			}
		}
		#region Properties

		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		public SynchronizationContext InvokeThrough {
			// Both accessors throw on this target, so reading or assigning InvokeThrough always
			// fails.
			get { throw new IPWorksException("InvokeThrough is not supported in net6.0",null,"TFTPServer"); }
			set { throw new IPWorksException("InvokeThrough is not supported in net6.0",null,"TFTPServer"); }
		}

		/// <summary>
		/// Posts the handler to invoker and, while holding syncObj, keeps waiting briefly on
		/// syncObj until the posted delegate sets finished. DynamicInvoke wraps handler exceptions
		/// in TargetInvocationException; InnerException unwraps that, so the caller's catch sees
		/// the handler's own exception.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				invoker.Post(delegate (object obj) {
					try {
						onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						// Set in finally so the wait loop ends even when the handler throws. That
						// exception is kept and rethrown here.
						finished = true;
					}
				}, null);
				while (!finished) {
					ThreadWaiter.Wait(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}
		/// <summary>
		/// Target context for handlers. When it is null or equals the current context, handlers run
		/// inline.
		/// </summary>
		private SynchronizationContext invoker;


		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot { 
			// Both accessors forward to the inner object; this class keeps no copy.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		[Category("TFTPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("This property is a collection of currently connected clients.")]
		public TFTPConnectionMap Connections {
			// Builds a new TFTPConnectionMap around obj.Connections() on every read. As in every
			// forwarding member below, a NativeException becomes an IPWorksException tagged
			// "TFTPServer".
			get {
				try {
					return new TFTPConnectionMap(obj.Connections());
				}
				catch (NativeException ex) {
					throw new IPWorksException(ex, "TFTPServer");
				}
			}
		}

		[Category("TFTPServer")]
		[Description("This property indicates whether the component is listening for incoming connections on LocalPort.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Listening {
			// Reports obj.IsRunning(), which StartListening and StopListening change.
			get {
				try {
					return obj.IsRunning();
				}
				catch (NativeException ex) {
					throw new IPWorksException(ex, "TFTPServer");
				}
			}
		}

		[Category("TFTPServer")]
		[Description("This property defines the local file directory for the server.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalDir {
			// Maps onto the inner object's RootDirectory, the directory files are served from and
			// written to.
			get {
				try {
					return obj.RootDirectory();
				}
				catch (NativeException ex) {
					throw new IPWorksException(ex, "TFTPServer");
				}
			}
			set {
				try {
					obj.SetRootDirectory(value);
				}
				catch (NativeException ex) {
					throw new IPWorksException(ex, "TFTPServer");
				}
			}
		}

		[Category("TFTPServer")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				}
				catch (NativeException ex) {
					throw new IPWorksException(ex, "TFTPServer");
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				}
				catch (NativeException ex) {
					throw new IPWorksException(ex, "TFTPServer");
				}
			}
		}

		[Category("TFTPServer")]
		[Description("This property includes the port that the server will listen on.")]
		[DefaultValue(69)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int LocalPort {
			// Defaults to 69, set in the constructor before any user code runs.
			get {
				try {
					return obj.GetLocalPort();
				}
				catch (NativeException ex) {
					throw new IPWorksException(ex, "TFTPServer");
				}
			}
			set {
				try {
					obj.SetLocalPort(value);
				}
				catch (NativeException ex) {
					throw new IPWorksException(ex, "TFTPServer");
				}
			}
		}

		[Category("TFTPServer")]
		[Description("This property specifies the number of times to retry sending a failed packet before disconnecting.")]
		[DefaultValue(3)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int MaxRetransmits {
			// Forwards to RetryCount, which the constructor sets to 3.
			get {
				try {
					return obj.RetryCount();
				}
				catch (NativeException ex) {
					throw new IPWorksException(ex, "TFTPServer");
				}
			}
			set {
				try {
					obj.SetRetryCount(value);
				}
				catch (NativeException ex) {
					throw new IPWorksException(ex, "TFTPServer");
				}
			}
		}

		[Category("TFTPServer")]
		[Description("This property includes the maximum time in seconds to wait for a reply packet from the server before retransmitting the last packet.")]
		[DefaultValue(5)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int RetransmitTimeout {
			// Value in seconds, forwarded to TimeoutSeconds, which the constructor sets to 5.
			get {
				try {
					return obj.TimeoutSeconds();
				}
				catch (NativeException ex) {
					throw new IPWorksException(ex, "TFTPServer");
				}
			}
			set {
				try {
					obj.SetTimeoutSeconds(value);
				}
				catch (NativeException ex) {
					throw new IPWorksException(ex, "TFTPServer");
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// NodeID, BuildInfo, MajorVersion, LicenseInfo and SetEditionAndPlat= are answered here,
		/// before RTKCheck, so they work without a passing key. These comparisons are exact and
		/// case-sensitive; every other string reaches RTKCheck and then obj.Config.
		/// </summary>
		public string Config(string configurationString) {
			if (configurationString == "NodeID") {
				return NodeIdProvider.GetNodeId();				
			}
			if (configurationString == "BuildInfo") {
				return "26.0.9785";				
			}
			if (configurationString == "MajorVersion") {
				return "26";				
			}
			if (configurationString == "LicenseInfo") {
				return LicenseHelper.GetLicenseInfo(50, typeof(TFTPServer), rtk, "");				
			}
			if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// Trimmed and matched case-insensitively, and only when an '=' follows position 0.
			// FIPS is enabled whatever value follows the '=', and the string still goes on to
			// obj.Config. Example: "usefipscompliantapi=true" calls EnableFips and is then
			// forwarded.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				LicenseHelper.EnableFips(rtk);	
			}
			RTKCheck();
			try {
				return obj.Config(configurationString);
			}
			catch (NativeException ex) {
				throw new IPWorksException(ex, "TFTPServer");
			}
		}
		/// <summary>
		/// Runs the inner object's pending work through obj.DoEvents after the key check.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				obj.DoEvents();
			}
			catch (NativeException ex) {
				throw new IPWorksException(ex, "TFTPServer");
			}
		}
		/// <summary>
		/// Listening reflects the result through obj.IsRunning().
		/// </summary>
		public void StartListening() {
			RTKCheck();
			try {
				obj.Start();
			}
			catch (NativeException ex) {
				throw new IPWorksException(ex, "TFTPServer");
			}
		}
		/// <summary>
		/// Also needs the key check before the inner object is stopped.
		/// </summary>
		public void StopListening() {
			RTKCheck();
			try {
				obj.Stop();
			}
			catch (NativeException ex) {
				throw new IPWorksException(ex, "TFTPServer");
			}
		}
		#endregion

	}
	#endregion

	/// <summary>
	/// Provider used by LicenseManager.Validate through the attribute on TFTPServer. A null context
	/// returns null; a saved runtime key returns a license built from it. Otherwise the key from
	/// LicenseHelper is saved into the context, and an empty ComponentLicense is returned.
	/// </summary>
	internal class TFTPServerExtraValues : LicenseProvider {

		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
			ComponentLicense l = null;
			if (context == null) {
				return null;
			}
			// In runtime mode, a saved key is turned into NUL-terminated bytes using
			// Encoding.Default. The key is also pushed into the instance's RuntimeLicense, which
			// assumes instance is a TFTPServer.
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				try {
					key = context.GetSavedLicenseKey(type, null);
				} catch (System.Exception) {
				}
				if (key != null) {
					l = new ComponentLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
					((TFTPServer) instance).RuntimeLicense = key;
				}
				if (l != null) return l;
			}
			if (l == null) {
				string key = null;
				int err = 0;
				// Reached in design mode or when no key was saved. A key found here is stored with
				// SetSavedLicenseKey so the context can supply it later.
				try {
					key = LicenseHelper.GetRuntimeKey(50, type, ref err);
				} catch (System.Exception) {
				}
				if (key != null) {
					context.SetSavedLicenseKey(type, key);
				}
			}
			return new ComponentLicense(null);
		}
	}
}
