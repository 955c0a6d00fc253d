using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using FtpClient;
using nsoftware.GardeLia;
namespace nsoftware.GardeLia
{
	/// <summary>
	///   The Sslserver component allows your server application to handle
	///   encrypted connections with various clients.
	/// </summary>
	[LicenseProvider(typeof(SslserverExtraValues))]
	[DefaultEvent("OnSSLStatus")]
	public class Sslserver : System.ComponentModel.Component, IServerComponent, IConfigurable, IComponentHost3
	{
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		private static object GetHttpContext()
		{
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch { return null; }
		}
		private static object GetHttpContextBase()
		{
			return null;
		}

		FtpClient.ServerEngine obj;
		private object syncObj;
		private string rtk;
		private System.ComponentModel.License lob;
		/// <summary>	
		/// Creates a new Sslserver instance using the default license key.
		/// </summary>
		public Sslserver() : this(null, null)
		{
		}
		
		/// <summary>
		///   Creates a new Sslserver instance with a runtime key. 
		/// </summary>
		public Sslserver(string rtk) : this(null, rtk) 
		{
		}
		
		/// <summary>
		///   Creates a new Sslserver instance using a container and the default license key.
		/// </summary>
		public Sslserver(IContainer container) : this(container, null)
		{
		}
		bool rtk_pass = false;
		/// <summary>
		///   Creates a new Sslserver instance using a container and a runtime key.
		/// </summary>
		public Sslserver(IContainer container, string rtk)
		{
			// Registering with the container first means the container disposes this component
			// along with its other members.
			if (container != null) container.Add(this);
			try
			{
				// The same lock object is shared with the engine and used by InvokeEvent, so event
				// marshalling and engine work synchronize on one monitor.
				syncObj = new object();
				
				obj = new FtpClient.ServerEngine(this, syncObj);
				obj.SetProductName("GardeLia");
				obj.SetBuildNumber("8648");

				
				// These engine defaults match the DefaultValue attributes on the matching
				// properties, so designer serialization omits values left unchanged.
				obj.SetDefaultEOL(new byte[0]);
				obj.SetDefaultIdleTimeout(0);
				obj.SetDefaultMaxLineLength(2048);
				obj.SetDefaultSingleLineMode(false);
				obj.SetDefaultTimeout(0);
				obj.SetKeepAlive(false);
				obj.SetLinger(true);
				obj.SetLocalPort(0);
				obj.SetSSLAuthenticateClients(false);
				obj.SetSSLProvider(0);
			}
			catch (EngineException2)
			{
			}
			// An explicit runtime key is validated right away and the check is then cached in
			// rtk_pass. Without a key, validation goes through LicenseManager.
			if(rtk != null)
			{
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// LicenseManager.CurrentContext is process-wide, so it is swapped under a lock on
				// the LicenseManager type. It is restored in finally even when validation throws,
				// and validation errors on this path are ignored.
				lock (typeof(LicenseManager)) {
					LicenseContext currentContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new FtpClient.RuntimeLicenseContext();
						// LockContext keeps other code from replacing the context while validation
						// runs. UnlockContext must be given the same key object.
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Sslserver), this);
					} catch (Exception) {
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = currentContext;
					}
				}
			} else
				lob = LicenseManager.Validate(typeof(Sslserver), this);
		}
		
		/// <summary>
		///   Information about the component. Click to visit the product web page.
		/// </summary>
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("GardeLia 2022 - www.nsoftware.com")]
		[Editor("nsoftware.GardeLia.AboutSslserverTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About
		{
			get { return "GardeLia 2022 [Build 8648]"; }
			set {}
		}

		/// <summary>
		///   Runtime license key (derived automatically from the development license).
		/// </summary>
		[Category("SSLServer")]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// An empty key counts as unset. The getter then asks the license helper for a key
				// and caches the result in rtk. If that lookup throws, it returns an empty string
				// instead of null.
				if(rtk != null && rtk.Length > 0)
					return rtk;
				else
				{
					try {
						int _cnt = 0;
						rtk = FtpClient.LicenseHelper2.GetLicenseKey(12, typeof(Sslserver), ref _cnt);
					}
					catch (Exception) { }
					return rtk ?? "";
				}
			}
			set { 
				// Null or empty input leaves the stored key unchanged. Only the literal "-" clears
				// it, which makes the getter look the key up again on its next read.
				if(value != null && value.Length > 0) {
					rtk = value;
				} 
				if(value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Validates the runtime key once per instance. rtk_pass is set only after ValidateLicense
		/// returns, so a failed check throws and is tried again on the next guarded call.
		/// </summary>
		private void RTKCheck() { 
			if(!rtk_pass) {
				FtpClient.LicenseHelper2.ValidateLicense(12, typeof(Sslserver), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// The license is released before the engine is disposed. The engine field stays non-null
		/// after disposal.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null) {lob.Dispose(); lob = null;}
			if(obj != null) obj.Dispose();
		}
		/// <summary>
		/// base.Dispose runs in finally, so Component cleanup, including removal from the
		/// container, still happens if engine disposal throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}
		
		#region Events

		/// <summary>
		///   This event is fired immediately after a connection completes (or fails).
		/// </summary>
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(string connectionId, int statusCode, string description)
		{
			if (OnConnected != null) {
				SslserverConnectedEventArgs e = new SslserverConnectedEventArgs();
				// The charset is copied onto the args so their string properties decode the raw
				// bytes the same way the engine does.
				e.Charset = obj.GetCharset();
				
				e._ConnectionId = connectionId;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
				  // Events are marshalled only when a context is set and the current thread is not
				  // already running under it. Otherwise the handler runs inline on the firing
				  // thread.
				  if (invoker != null && invoker != SynchronizationContext.Current) {
				    InvokeEvent(OnConnected, e);
				  } else OnConnected(this, e);
				}
				catch(Exception ex) {
					// A handler exception is not rethrown into the engine. It is wrapped with code
					// -1, reported via OnError, and stored as the engine's extended error.
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(iex);
					obj.SetExtErr(iex);
				}

			}
		}
		
		/// <summary>
		///   This event is fired when a request for connection comes from a remote host.
		/// </summary>
		[Description("This event is fired when a request for connection comes from a remote host.")]
		public event OnConnectionRequestHandler OnConnectionRequest;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionRequest(string address, int port, bool[] accept)
		{
			if (OnConnectionRequest != null) {
				SslserverConnectionRequestEventArgs e = new SslserverConnectionRequestEventArgs();
				e.Charset = obj.GetCharset();
				
				e._Address = address;
				e._Port = port;
				// The engine passes accept as a one-element array so the handler's choice can flow
				// back to it. Element 0 is read before the handler runs and written back after it.
				e._Accept = accept[0];
				try {
				  if (invoker != null && invoker != SynchronizationContext.Current) {
				    InvokeEvent(OnConnectionRequest, e);
				  } else OnConnectionRequest(this, e);
				}
				catch(Exception ex) {
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the ConnectionRequest event handler: " + ex.Message);
					ReportEventError(iex);
					obj.SetExtErr(iex);
				}
				// This write-back also runs when the handler threw, so whatever the handler set
				// before failing still reaches the engine.
				accept[0] = e._Accept;

			}
		}
		
		/// <summary>
		///   This event is fired when data come in.
		/// </summary>
		[Description("This event is fired when data come in.")]
		public event OnDataInHandler OnDataIn;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDataIn(string connectionId, byte[] text, bool EOL)
		{
			if (OnDataIn != null) {
				SslserverDataInEventArgs e = new SslserverDataInEventArgs();
				e.Charset = obj.GetCharset();
				
				e._ConnectionId = connectionId;
				// Data is passed as raw bytes, and the text form is derived from them using
				// Charset. EOL reports whether the chunk ended at a line terminator.
				e._TextB = text;
				e._EOL = EOL;
				try {
				  if (invoker != null && invoker != SynchronizationContext.Current) {
				    InvokeEvent(OnDataIn, e);
				  } else OnDataIn(this, e);
				}
				catch(Exception ex) {
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
					ReportEventError(iex);
					obj.SetExtErr(iex);
				}

			}
		}
		
		/// <summary>
		///   This event is fired when a connection is closed.
		/// </summary>
		[Description("This event is fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(string connectionId, int statusCode, string description)
		{
			if (OnDisconnected != null) {
				SslserverDisconnectedEventArgs e = new SslserverDisconnectedEventArgs();
				e.Charset = obj.GetCharset();
				
				e._ConnectionId = connectionId;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
				  if (invoker != null && invoker != SynchronizationContext.Current) {
				    InvokeEvent(OnDisconnected, e);
				  } else OnDisconnected(this, e);
				}
				catch(Exception ex) {
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(iex);
					obj.SetExtErr(iex);
				}

			}
		}
		
		/// <summary>
		///   This event fires information about errors during data delivery.
		/// </summary>
		[Description("This event fires information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(string connectionId, int errorCode, string description)
		{
			if (OnError != null) {
				SslserverErrorEventArgs e = new SslserverErrorEventArgs();
				e.Charset = obj.GetCharset();
				
				e._ConnectionId = connectionId;
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
				  if (invoker != null && invoker != SynchronizationContext.Current) {
				    InvokeEvent(OnError, e);
				  } else OnError(this, e);
				}
				catch(Exception ex) {
					// No ReportEventError here: a failure inside the Error handler would otherwise
					// raise Error again.
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetExtErr(iex);
				}

			}
		}
		
		/// <summary>
		///   This event is fired when the component is ready to send data.
		/// </summary>
		[Description("This event is fired when the component is ready to send data.")]
		public event OnReadyToSendHandler OnReadyToSend;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadyToSend(string connectionId)
		{
			if (OnReadyToSend != null) {
				SslserverReadyToSendEventArgs e = new SslserverReadyToSendEventArgs();
				e.Charset = obj.GetCharset();
				
				e._ConnectionId = connectionId;
				try {
				  if (invoker != null && invoker != SynchronizationContext.Current) {
				    InvokeEvent(OnReadyToSend, e);
				  } else OnReadyToSend(this, e);
				}
				catch(Exception ex) {
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
					ReportEventError(iex);
					obj.SetExtErr(iex);
				}

			}
		}
		
		/// <summary>
		///   This event is fired when the client presents its credentials to the server.
		/// </summary>
		[Description("This event is fired when the client presents its credentials to the server.")]
		public event OnSSLClientAuthenticationHandler OnSSLClientAuthentication;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (OnSSLClientAuthentication != null) {
				SslserverSSLClientAuthenticationEventArgs e = new SslserverSSLClientAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				
				e._ConnectionId = connectionId;
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// Same one-element in/out convention as ConnectionRequest: the handler may flip
				// Accept, and the result is returned through accept[0].
				e._Accept = accept[0];
				try {
				  if (invoker != null && invoker != SynchronizationContext.Current) {
				    InvokeEvent(OnSSLClientAuthentication, e);
				  } else OnSSLClientAuthentication(this, e);
				}
				catch(Exception ex) {
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the SSLClientAuthentication event handler: " + ex.Message);
					ReportEventError(iex);
					obj.SetExtErr(iex);
				}
				accept[0] = e._Accept;

			}
		}
		
		/// <summary>
		///   This event fires when a Secure Sockets Layer (SSL) connection is requested.
		/// </summary>
		[Description("This event fires when a Secure Sockets Layer (SSL) connection is requested.")]
		public event OnSSLConnectionRequestHandler OnSSLConnectionRequest;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject)
		{
			if (OnSSLConnectionRequest != null) {
				SslserverSSLConnectionRequestEventArgs e = new SslserverSSLConnectionRequestEventArgs();
				e.Charset = obj.GetCharset();
				
				e._ConnectionId = connectionId;
				e._SupportedCipherSuites = supportedCipherSuites;
				e._SupportedSignatureAlgs = supportedSignatureAlgs;
				// Each of these arrays is a one-element in/out slot. The engine's current value is
				// offered to the handler, and the possibly changed value is copied back after it
				// returns or throws.
				e._CertStoreType = certStoreType[0];
				e._CertStore = certStore[0];
				e._CertPassword = certPassword[0];
				e._CertSubject = certSubject[0];
				try {
				  if (invoker != null && invoker != SynchronizationContext.Current) {
				    InvokeEvent(OnSSLConnectionRequest, e);
				  } else OnSSLConnectionRequest(this, e);
				}
				catch(Exception ex) {
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the SSLConnectionRequest event handler: " + ex.Message);
					ReportEventError(iex);
					obj.SetExtErr(iex);
				}
				certStoreType[0] = e._CertStoreType;
				certStore[0] = e._CertStore;
				certPassword[0] = e._CertPassword;
				certSubject[0] = e._CertSubject;

			}
		}
		
		/// <summary>
		///   This event is fired to show the progress of the secure connection.
		/// </summary>
		[Description("This event is fired to show the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string connectionId, string message)
		{
			if (OnSSLStatus != null) {
				SslserverSSLStatusEventArgs e = new SslserverSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				
				e._ConnectionId = connectionId;
				e._Message = message;
				try {
				  if (invoker != null && invoker != SynchronizationContext.Current) {
				    InvokeEvent(OnSSLStatus, e);
				  } else OnSSLStatus(this, e);
				}
				catch(Exception ex) {
					EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(iex);
					obj.SetExtErr(iex);
				}

			}
		}
		

		/// <summary>
		/// Reports a handler failure through OnError, always invoked directly on the current thread
		/// and never marshalled through InvokeThrough. FireError does not call this, so a throwing
		/// Error handler cannot loop back into itself.
		/// </summary>
		private void ReportEventError(EngineException2 ce) { 
		  if (OnError != null) {
		    SslserverErrorEventArgs eeArgs = new SslserverErrorEventArgs();
		    eeArgs._ErrorCode = ce.GetCode();
		    eeArgs._Description = ce.GetMessage();
		    OnError(this, eeArgs);
		  }
		}

		
		#endregion

		#region Properties

		/// <summary>
		/// Null means events fire on whatever thread the engine raises them from.
		/// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough
		{
		  get { return invoker; }
		  set { invoker = value; }
		}
		private SynchronizationContext invoker;

	    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
		{
		  // Runs a handler on the InvokeThrough context and blocks the firing thread until it
		  // returns, so values the handler writes into the event args are ready when the Fire
		  // method copies them back. The wait loop checks the flag every 10 ms while holding
		  // syncObj.
		  lock (syncObj) {
		    bool finished = false;
		    // The flag is set in a finally block, so the waiting thread is released even when the
		    // handler throws. DynamicInvoke wraps that exception in a TargetInvocationException,
		    // which is kept and rethrown here.
		    System.Exception handlerError = null;
		    invoker.Post(delegate(object obj) {
		      try {
		        onEventDelegate.DynamicInvoke(this, onEventArgs);
		      }
		      catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
		      finally { 
		        finished = true;
		      }
		    }, null);
		    while (!finished) { FtpClient.ThreadWaiter2.Wait(syncObj, 10); }
		    if (handlerError != null) throw handlerError;
		  }
		}

		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// The getter reads the sync root through the engine's ISyncRootProvider interface. The
			// setter replaces the object the engine locks on.
			get { return ((FtpClient.ISyncRootProvider)obj).GetSyncRoot(); }
			set { obj.SetSyncObject(value); }
		}		
		
		/// <summary>
		///   This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.
		/// </summary>
		[Category("SSLServer")]
		[Description("This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.")]
		[Browsable(false)]
		[DefaultValue(5)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ConnectionBacklog
		{
			get {
				try
				{
					return obj.GetBacklog();
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
			set {
				try
				{
					obj.SetBacklog(value);
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
		}

		/// <summary>
		///   This property includes a collection of currently connected clients.
		/// </summary>
		[Category("SSLServer")]
		[Description("This property includes a collection of currently connected clients.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public ConnectionMap Connections
		{
			get { 
				try
				{
					// Each read wraps the engine's current connection set in a new ConnectionMap
					// instance.
					return new ConnectionMap(obj.GetConnections());
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
		}
		
		/// <summary>
		///   This property includes a default end-of-line (EOL) value to be used by incoming connections.
		/// </summary>
		[Category("SSLServer")]
		[Description("This property includes a default end-of-line (EOL) value to be used by incoming connections.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] DefaultEOLB
		{
			get {
				try
				{
					return obj.GetDefaultEOL();
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
			set {
				try
				{
					// The array is cloned, so later changes the caller makes to its own array do
					// not alter the stored terminator. A null value is passed through as null.
					obj.SetDefaultEOL((byte[])(value==null ? null : (byte[])value.Clone()));
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
		}
		/// <summary>
		///   This property includes a default end-of-line (EOL) value to be used by incoming connections.
		/// </summary>
		[Category("SSLServer")]
		[Description("This property includes a default end-of-line (EOL) value to be used by incoming connections.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string DefaultEOL
		{
			get {
				try
				{
					// The string form round-trips through the engine charset, so a terminator that
					// charset cannot encode is better set via DefaultEOLB.
					return FtpClient.StringConverter.BytesToString(obj.GetDefaultEOL(), obj.GetCharset());
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
			set {
				try
				{
					obj.SetDefaultEOL(FtpClient.StringConverter.StringToBytes(value, obj.GetCharset()));
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
		}

		/// <summary>
		/// Stores only value[offset .. offset+length) as the default terminator. For example,
		/// offset 2 and length 2 on a 6-byte array keep bytes 2 and 3.
		/// </summary>
		public void SetDefaultEOL(byte[] value, int offset, int length)
		{
			try
			{
				obj.SetDefaultEOL(FtpClient.ByteArrayHelper.CopyRange(value, offset, length));
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
			
		}

		/// <summary>
		///   This property includes the default idle timeout for inactive clients.
		/// </summary>
		[Category("SSLServer")]
		[Description("This property includes the default idle timeout for inactive clients.")]
		[Browsable(true)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int DefaultIdleTimeout
		{
			get {
				try
				{
					return obj.GetDefaultIdleTimeout();
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
			set {
				try
				{
					obj.SetDefaultIdleTimeout(value);
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
		}

		/// <summary>
		///   The property includes the default maximum line length value for inbound connections.
		/// </summary>
		[Category("SSLServer")]
		[Description("The property includes the default maximum line length value for inbound connections.")]
		[Browsable(true)]
		[DefaultValue(2048)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int DefaultMaxLineLength
		{
			get {
				try
				{
					return obj.GetDefaultMaxLineLength();
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
			set {
				try
				{
					obj.SetDefaultMaxLineLength(value);
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
		}

		/// <summary>
		///   This property tells the component whether or not to treat new connections as line oriented.
		/// </summary>
		[Category("SSLServer")]
		[Description("This property tells the component whether or not to treat new connections as line oriented.")]
		[Browsable(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool DefaultSingleLineMode
		{
			get {
				try
				{
					return obj.GetDefaultSingleLineMode();
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
			set {
				try
				{
					obj.SetDefaultSingleLineMode(value);
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
		}

		/// <summary>
		///   This property includes an initial timeout value to be used by incoming connections.
		/// </summary>
		[Category("SSLServer")]
		[Description("This property includes an initial timeout value to be used by incoming connections.")]
		[Browsable(true)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int DefaultTimeout
		{
			get {
				try
				{
					return obj.GetDefaultTimeout();
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
			set {
				try
				{
					obj.SetDefaultTimeout(value);
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
		}

		/// <summary>
		///   When True, KEEPALIVE packets are enabled (for long connections).
		/// </summary>
		[Category("SSLServer")]
		[Description("When True, KEEPALIVE packets are enabled (for long connections).")]
		[Browsable(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool KeepAlive
		{
			get {
				try
				{
					return obj.GetKeepAlive();
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
			set {
				try
				{
					obj.SetKeepAlive(value);
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
		}

		/// <summary>
		///   When set to True, connections are terminated gracefully.
		/// </summary>
		[Category("SSLServer")]
		[Description("When set to True, connections are terminated gracefully.")]
		[Browsable(true)]
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Linger
		{
			get {
				try
				{
					return obj.GetLinger();
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
			set {
				try
				{
					obj.SetLinger(value);
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
		}

		/// <summary>
		///   If set to True, the component accepts incoming connections on LocalPort.
		/// </summary>
		[Category("SSLServer")]
		[Description("If set to True, the component accepts incoming connections on LocalPort.")]
		[Browsable(false)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Listening
		{
			get {
				try
				{
					// Reads listening state through the SocketServer view of the engine. Unlike
					// the setter, it does not check the license.
					return ((FtpClient.SocketServer)obj).IsListening();
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
			set {
			    // Turning listening on or off requires a valid runtime key. StartListening and
			    // StopListening perform the same check.
			    RTKCheck();
				try
				{
					obj.SetActive(value);
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
		}

		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Category("SSLServer")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost
		{
			get {
				try
				{
					return obj.GetLocalHost();
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
			set {
				try
				{
					obj.SetLocalHost(value);
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
		}

		/// <summary>
		///   This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.
		/// </summary>
		[Category("SSLServer")]
		[Description("This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.")]
		[Browsable(true)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int LocalPort
		{
			get {
				try
				{
					return obj.GetLocalPort();
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
			set {
				try
				{
					obj.SetLocalPort(value);
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
		}

		/// <summary>
		///   If set to True, the server asks the client(s) for a certificate.
		/// </summary>
		[Category("SSLServer")]
		[Description("If set to True, the server asks the client(s) for a certificate.")]
		[Browsable(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool SSLAuthenticateClients
		{
			get {
				try
				{
					return obj.GetSSLAuthenticateClients();
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
			set {
				try
				{
					obj.SetSSLAuthenticateClients(value);
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
		}

		/// <summary>
		///   The certificate to be used during SSL negotiation.
		/// </summary>
		[Category("SSLServer")]
		[Description("The certificate to be used during SSL negotiation.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert
		{
			get {
				try
				{
					FtpClient.CertificateHandle val = obj.GetSSLCert();
					// A null engine handle maps to a null Certificate rather than an empty
					// wrapper.
					return (val == null ? null : new Certificate(val));
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
			set {
				try
				{
					// Only the unwrapped handle is stored, so later reads return a new Certificate
					// object built from it.
					obj.SetSSLCert(value == null ? null : value.Unwrap());
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
		}

		/// <summary>
		/// Designer serialization hook: the certificate is written out only when one is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert != null; }

		/// <summary>
		///   This specifies the SSL/TLS implementation to use.
		/// </summary>
		[Category("SSLServer")]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[Browsable(true)]
		[DefaultValue(SslserverSSLProviders.sslpAutomatic)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public SslserverSSLProviders SSLProvider
		{
			get {
				try
				{
					// The enum is a plain cast of the engine's integer, so the enum values must
					// match the engine's provider codes. The constructor's 0 corresponds to the
					// sslpAutomatic default.
					return (SslserverSSLProviders)obj.GetSSLProvider();
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
			set {
				try
				{
					obj.SetSSLProvider((int)value);
				}
				catch(EngineException2 ex) {
					throw new GardeLiaSslserverException(ex);
				}
				
			}
		}

		#endregion
		#region Methods
		
		/// <summary>
		/// Changes the length of received data records for a connection.
		/// </summary>
		public void ChangeRecordLength(string connectionId, int recordLength)
		{
			RTKCheck();
			try
			{
				// recordLength applies only to the named connection and changes how incoming data
				// is split into DataIn chunks.
				obj.ChangeRecordLength(connectionId, recordLength);
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}
		
		
		/// <summary>
		/// Sets or retrieves a configuration setting.
		/// </summary>
		public string Config(string configurationString)
		{
			// These informational keys are answered before the license check, so they work even
			// without a valid runtime key.
			if (configurationString == "NodeID")
				return FtpClient.NodeIdentity.GetNodeId();
			
			else if (configurationString == "BuildInfo")
				return "22.0.8648";
			
			else if (configurationString == "MajorVersion")
				return "22";
			
			else if (configurationString == "LicenseInfo")
				return FtpClient.LicenseHelper2.GetLicenseInfo(12, typeof(Sslserver), rtk, "");
			
			// Only assignments trigger a FIPS license check, meaning an '=' that is not the first
			// character. A plain query of this setting skips it.
			if (configurationString != null && configurationString.TrimStart(new char[] {}).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				FtpClient.LicenseHelper2.CheckFIPS(rtk);
			
			// Every other setting, read or write, requires a valid runtime key and is handed to
			// the engine.
			RTKCheck();
			try
			{
				return obj.GetConfig(configurationString);
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}


		/// <summary>
		///   Disconnects a specific client.
		/// </summary>
		public void Disconnect(string connectionId)
		{
			RTKCheck();
			try
			{
				obj.Disconnect(connectionId);
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}
		

		/// <summary>
		///   This method processes events from the internal message queue.
		/// </summary>
		public void DoEvents()
		{
			// Events queued by the engine are delivered on the calling thread during this call.
			RTKCheck();
			try
			{
				((FtpClient.ITimeoutControl)obj).DoEvents();
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}
		

		/// <summary>
		///   Interrupt the current action.
		/// </summary>
		public void Interrupt(string connectionId)
		{
			RTKCheck();
			try
			{
				obj.Interrupt(connectionId);
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}
		

		/// <summary>
		///   This method pauses data reception.
		/// </summary>
		public void PauseData(string connectionId)
		{
			RTKCheck();
			try
			{
				obj.PauseData(connectionId);
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}
		

		/// <summary>
		///   This method processes the data in the receive buffer.
		/// </summary>
		public void ProcessData(string connectionId)
		{
			RTKCheck();
			try
			{
				obj.ProcessData(connectionId);
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}
		

		/// <summary>
		///   Resets the component to its initial state.
		/// </summary>
		public void Reset()
		{
			RTKCheck();
			try
			{
				// Returns the engine to its initial state. Properties set since construction
				// should be assumed lost.
				obj.Reset();
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}
		

		/// <summary>
		///   Sends data over the specified client connection.
		/// </summary>
		public void Send(string connectionId, byte[] text)
		{
			RTKCheck();
			try
			{
				obj.Send(connectionId, text);
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}
		

		/// <summary>
		///   Sends a block of data over a specified client connection.
		/// </summary>
		public void SendBytes(string connectionId, byte[] data)
		{
			RTKCheck();
			try
			{
				obj.SendBytes(connectionId, data);
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}

		/// <summary>
		/// Sends only data[offset .. offset+lenData). For example, offset 4 and lenData 10 send
		/// bytes 4 through 13 as one block.
		/// </summary>
		public void SendBytes(string connectionId, byte[] data, int offset, int lenData)
		{
			RTKCheck();
			try
			{
				obj.SendBytes(connectionId, FtpClient.ByteArrayHelper.CopyRange(data, offset, lenData));
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}

		/// <summary>
		///   Sends a file over a specified client connection.
		/// </summary>
		public void SendFile(string connectionId, string fileName)
		{
			RTKCheck();
			try
			{
				obj.SendFile(connectionId, fileName);
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}
		

		/// <summary>
		///   Sends a line over a specified client connection .
		/// </summary>
		public void SendLine(string connectionId, string text)
		{
			RTKCheck();
			try
			{
				obj.SendLine(connectionId, text);
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}
		

		/// <summary>
		///   Sends text over a specified client connection.
		/// </summary>
		public void SendText(string connectionId, string text)
		{
			RTKCheck();
			try
			{
				obj.SendText(connectionId, text);
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}
		

		/// <summary>
		/// Sets a Stream from which data is sent over the specified client connection.
		/// </summary>
		public void SetUploadStream(string connectionId, Stream stream)
		{
			RTKCheck();
			try
			{
				// The stream must be a FtpClient.MessageStream. Any other Stream fails this cast
				// with an InvalidCastException, which the catch below does not wrap.
				obj.SetUploadStream(connectionId, (FtpClient.MessageStream)stream);
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}
		
		

		/// <summary>
		///   Shuts down all active connections gracefully.
		/// </summary>
		public void Shutdown()
		{
			RTKCheck();
			try
			{
				obj.Shutdown();
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}
		

		/// <summary>
		///   Starts listening for incoming client connections.
		/// </summary>
		/// <remarks>
		///   Causes the component to start listening for new connections on the given LocalPort.
		/// </remarks>
		public void StartListening()
		{
			RTKCheck();
			try
			{
				obj.StartListening();
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}
		

		/// <summary>
		///   Stops listening for client connections.
		/// </summary>
		public void StopListening()
		{
			RTKCheck();
			try
			{
				obj.StopListening();
			}
			catch(EngineException2 ex) {
				throw new GardeLiaSslserverException(ex);
			}
		}
		
		#endregion

		#region Event Handler Delegates

		/// <summary>
		/// The handler delegates are nested in Sslserver, so outside code refers to them as
		/// Sslserver.OnDataInHandler and so on.
		/// </summary>
		public delegate void OnConnectedHandler(object sender, SslserverConnectedEventArgs e);
		public delegate void OnConnectionRequestHandler(object sender, SslserverConnectionRequestEventArgs e);
		public delegate void OnDataInHandler(object sender, SslserverDataInEventArgs e);
		public delegate void OnDisconnectedHandler(object sender, SslserverDisconnectedEventArgs e);
		public delegate void OnErrorHandler(object sender, SslserverErrorEventArgs e);
		public delegate void OnReadyToSendHandler(object sender, SslserverReadyToSendEventArgs e);
		public delegate void OnSSLClientAuthenticationHandler(object sender, SslserverSSLClientAuthenticationEventArgs e);
		public delegate void OnSSLConnectionRequestHandler(object sender, SslserverSSLConnectionRequestEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, SslserverSSLStatusEventArgs e);

		#endregion
	}
}
