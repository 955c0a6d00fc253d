using System;
using System.ComponentModel;
using System.Threading.Tasks;

using Core;

namespace nsoftware.SecureBlackbox {
	public class TSPServer : System.IDisposable, Core.ITimestampServerEvents, Core.ISupercoreEvents {
		private static readonly object licenseManagerLock = new object();
		private TimestampServer obj;
		private object syncObj;
		private string rtk;
		private bool rtk_pass;

		private static object httpCtx = null;
		private static object GetHttpContextBase() {
			return null;
		}

		private static object GetHttpContext() {
			try
			{
				// httpCtx is never assigned in this class and GetHttpContextBase always returns
				// null, so this method returns null. The catch turns any failure into null as
				// well.
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}

		private System.ComponentModel.License lob;

		public TSPServer() : this((System.ComponentModel.IContainer)null, (string)null) {}

		public TSPServer(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}

		public TSPServer(System.ComponentModel.IContainer container) : this(container, (string)null) {}

		private string asyncMethodName = "";

		public TSPServer(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) {
				container.Add(new ContainerHandle(this));
			}
			// This call runs before the inner TimestampServer is created, so it happens even if
			// the setup below fails.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
			
			try {
			// syncObj is shared with the TimestampServer, which receives it in its constructor.
			syncObj = new object();
				obj = new TimestampServer(this, syncObj);
				// These defaults match the DefaultValue attributes on the matching properties:
				// Accuracy 0, AuthRealm "SecureBlackbox", Endpoint "/", Port 80, SessionTimeout
				// 360000 and WebsiteName "secureblackbox". If one changes, the other should change
				// with it so designer serialization stays consistent.
				obj.SetAccuracy(0L);
				obj.SetAuthRealm("SecureBlackbox");
				obj.SetAuthMethods(0);
				obj.SetDefaultPolicy("");
				obj.SetServiceUrl("/");
				obj.SetDirty(false);
				obj.SetHost("");
				obj.SetPort(80);
				obj.SetPortRangeFrom(0);
				obj.SetPortRangeTo(0);
				// 360000 ms is 6 minutes.
				obj.SetSessionTimeout(360000);
				obj.SetTsaName("");
				obj.SetCommonName("secureblackbox");
			} catch (SecureBlackboxErrorBase) {}


			// When the feature check passes, the supplied rtk is neither stored nor checked, and
			// rtk_pass is set so that every later method skips its licence check.
			if (FeatureFlags.IsSupported()) {
				rtk_pass = true;
				return;
			}

			// With no rtk and no supported feature, rtk_pass stays false. The first public method
			// call then runs CheckLicense with a null rtk.
			if (rtk != null) {
				this.rtk = rtk;
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
		}

		/// <summary>
		/// The licence object is released before the inner server. obj is disposed but not set to
		/// null, so members used after Dispose still reach the disposed instance.
		/// </summary>
		private void MyDispose() {
			if (this.lob != null) {
				this.lob.Dispose();
				this.lob = null;
			}
			if (obj != null) {
              obj.Dispose();
            }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
    [Category("TSPServer")]
    [Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			get { 
				// A non-empty rtk is returned as it is. Otherwise the key is looked up once and
				// cached in rtk.
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				try {
					int length = 0;
					rtk = RuntimeKeyStore.GetRuntimeKey(913, typeof(TSPServer), ref length);
				} catch (Exception) {}
				if (!string.IsNullOrEmpty(rtk))
				{
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
				if (rtk != null) {
					return rtk;
				}
				return ""; }
			set
			{
				// The value "-" clears the stored key and resets the endpoint key to "". Null and
				// empty values are ignored and leave the current key in place.
				if (value == "-")
				{
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
					return;
				}
				if (value != null && value.Length > 0)
				{
					rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}
		
		/// <summary>
		/// Managed cleanup runs only on the explicit Dispose path. This class defines no finalizer.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>Allows to work with the underlying SBB component.</summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		/// <summary>Reports an incoming connection.</summary>
		[Description("Reports an incoming connection.")]
		public event OnAcceptHandler OnAccept;

		/// <summary>Fires when a connected client makes an authentication attempt.</summary>
		[Description("Fires when a connected client makes an authentication attempt.")]
		public event OnAuthAttemptHandler OnAuthAttempt;

		/// <summary>Reports an accepted connection.</summary>
		[Description("Reports an accepted connection.")]
		public event OnConnectHandler OnConnect;

		/// <summary>Fires to report a disconnected client.</summary>
		[Description("Fires to report a disconnected client.")]
		public event OnDisconnectHandler OnDisconnect;

		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		/// <summary>Handles remote or external signing initiated by the server protocol.</summary>
		[Description("Handles remote or external signing initiated by the server protocol.")]
		public event OnExternalSignHandler OnExternalSign;

		/// <summary>This event notifies the application about an underlying control flow event.</summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		/// <summary>Reports an incoming timestamp request.</summary>
		[Description("Reports an incoming timestamp request.")]
		public event OnTimestampRequestHandler OnTimestampRequest;

		/// <summary>Fires when a client certificate needs to be validated.</summary>
		[Description("Fires when a client certificate needs to be validated.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;

		/// <summary>Reports the setup of a TLS session.</summary>
		[Description("Reports the setup of a TLS session.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;

		/// <summary>Fires when a newly established client connection initiates a TLS handshake.</summary>
		[Description("Fires when a newly established client connection initiates a TLS handshake.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;

		/// <summary>Requests a pre-shared key for TLS-PSK.</summary>
		[Description("Requests a pre-shared key for TLS-PSK.")]
		public event OnTLSPSKHandler OnTLSPSK;

		/// <summary>Reports closure of a TLS session.</summary>
		[Description("Reports closure of a TLS session.")]
		public event OnTLSShutdownHandler OnTLSShutdown;

		public event OnCleanupCompletedHandler CleanupCompleted;
		public event OnStartCompletedHandler StartCompleted;
		public event OnStopCompletedHandler StopCompleted;

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			// SyncRoot is kept by the inner server as its context and is not stored in this
			// wrapper.
			get { return obj.GetContext(); }
			set { obj.SetContext(value); }
		}

		/// <summary>This event gives the application access to the associated SBB Supercore component and allows an interception of received messages.</summary>
		/// <param name="opId">Specifies the operation id that can be used to discern intercepted messages.</param>
		/// <param name="id">Specifies the unique id of an intercepted message that can be used to discern intercepted messages.</param>
		/// <param name="sbbObj">Specifies the associated SBB Supercore object.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				TSPServerSupercoreInterceptEventArgs e = new TSPServerSupercoreInterceptEventArgs();
				e.Charset = obj.GetName();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try
				{
					OnSupercoreIntercept(this, e);
				}
				catch (Exception ex)
				{
					// An exception thrown by a handler never propagates into the caller. It is
					// wrapped with code -1, raised as an OnError event if anyone listens, and then
					// stored on obj through SetError.
					SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null)
					{
						TSPServerErrorEventArgs e2 = new TSPServerErrorEventArgs();
						e2._ErrorCode = ex2.GetErrorCode();
						e2._Description = ex2.GetDescription();
						// The OnError args built here carry only the code and description.
						// ConnectionID, Fatal and Remote keep their default values.
						OnError(this, e2);
					}
					obj.SetError(ex2);
				}
			}
		}

		/// <summary>Reports an incoming connection.</summary>
		/// <param name="remoteAddress">Remote address of a client whose authority is being checked.</param>
		/// <param name="remotePort">Remote port of a client whose authority is being checked.</param>
		/// <param name="accept">If this parameter is true, then the client is accepted. Otherwise, the client is rejected.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
			if (OnAccept != null) {
				TSPServerAcceptEventArgs e = new TSPServerAcceptEventArgs();
				e.Charset = obj.GetName();
				e._RemoteAddress = remoteAddress;
				e._RemotePort = remotePort;
				// Handlers get the value the caller put in slot 0 of the array as the starting
				// answer. Whatever the handler leaves in e._Accept is copied back afterwards, so
				// the one-element array works as an in/out parameter.
				e._Accept = accept[0];
				try
				{
					OnAccept(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
					if (OnError != null)
					{
						TSPServerErrorEventArgs e2 = new TSPServerErrorEventArgs();
						e2._ErrorCode = ex2.GetErrorCode();
						e2._Description = ex2.GetDescription();
						OnError(this, e2);
					}
					obj.SetError(ex2);
				}
				// The copy-back runs even when the handler threw, so accept keeps whatever
				// e._Accept held at the moment of the throw.
				accept[0] = e._Accept;
			}
		}

		/// <summary>Fires when a connected client makes an authentication attempt.</summary>
		/// <param name="connectionID">The ID of the incoming connection.</param>
		/// <param name="HTTPMethod">Specifies the HTTP method used in this request.</param>
		/// <param name="URI">Specifies the resource URI specified in the original request.</param>
		/// <param name="authMethod">Specifies the authentication method used in this request.</param>
		/// <param name="username">Contains the value of Username sent by the client.</param>
		/// <param name="password">Contains the value of Password sent by the client.</param>
		/// <param name="allow">Set to True to allow the request, or False to disallow.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthAttempt(long connectionID, string HTTPMethod, string URI, string authMethod, string username, string password, bool[] allow) {
			if (OnAuthAttempt != null) {
				TSPServerAuthAttemptEventArgs e = new TSPServerAuthAttemptEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._HTTPMethod = HTTPMethod;
				e._URI = URI;
				e._AuthMethod = authMethod;
				e._Username = username;
				e._Password = password;
				e._Allow = allow[0];
				try
				{
					OnAuthAttempt(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
					if (OnError != null)
					{
						TSPServerErrorEventArgs e2 = new TSPServerErrorEventArgs();
						e2._ErrorCode = ex2.GetErrorCode();
						e2._Description = ex2.GetDescription();
						OnError(this, e2);
					}
					obj.SetError(ex2);
				}
				// The same in/out array pattern applies here: allow[0] carries the handler's
				// decision back to the caller, or the incoming value if no handler changed it.
				allow[0] = e._Allow;
			}
		}

		/// <summary>Reports an accepted connection.</summary>
		/// <param name="connectionID">The ID of the accepted connection.</param>
		/// <param name="remoteAddress">The IP address of the incoming connection.</param>
		/// <param name="remotePort">The port on the remote machine.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnect(long connectionID, string remoteAddress, int remotePort) {
			if (OnConnect != null) {
				TSPServerConnectEventArgs e = new TSPServerConnectEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._RemoteAddress = remoteAddress;
				e._RemotePort = remotePort;
				try
				{
					OnConnect(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
					if (OnError != null)
					{
						TSPServerErrorEventArgs e2 = new TSPServerErrorEventArgs();
						e2._ErrorCode = ex2.GetErrorCode();
						e2._Description = ex2.GetDescription();
						OnError(this, e2);
					}
					obj.SetError(ex2);
				}
			}
		}

		/// <summary>Fires to report a disconnected client.</summary>
		/// <param name="connectionID">The ID of the closed connection.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnect(long connectionID) {
			if (OnDisconnect != null) {
				TSPServerDisconnectEventArgs e = new TSPServerDisconnectEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				try
				{
					OnDisconnect(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
					if (OnError != null)
					{
						TSPServerErrorEventArgs e2 = new TSPServerErrorEventArgs();
						e2._ErrorCode = ex2.GetErrorCode();
						e2._Description = ex2.GetDescription();
						OnError(this, e2);
					}
					obj.SetError(ex2);
				}
			}
		}

		/// <summary>Information about errors during data delivery.</summary>
		/// <param name="connectionID">The ID of the erroneous connection.</param>
		/// <param name="errorCode">Error code; see the description section for details.</param>
		/// <param name="fatal">Indicates if the error is fatal for this connection.</param>
		/// <param name="remote">Indicates if the error is raised by the remote side.</param>
		/// <param name="description">The textual description of the error alert.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(long connectionID, int errorCode, bool fatal, bool remote, string description) {
			if (OnError != null) {
				TSPServerErrorEventArgs e = new TSPServerErrorEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._ErrorCode = errorCode;
				e._Fatal = fatal;
				e._Remote = remote;
				e._Description = description;
				try
				{
					OnError(this, e);
				}
				catch (Exception ex)
				{
					// An exception thrown by an OnError handler is not re-raised through OnError,
					// which prevents recursion. It is only stored through SetError.
					SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetError(ex2);
				}
			}
		}

		/// <summary>Handles remote or external signing initiated by the server protocol.</summary>
		/// <param name="connectionID">The id of the connection associated with the call.</param>
		/// <param name="operationId">Specifies signing or signature verification init or completion.</param>
		/// <param name="hashAlgorithm">Specifies the hash algorithm to use during external signing and hashing operations.</param>
		/// <param name="pars">The key algorithm and additional signing parameters.</param>
		/// <param name="data">The data being sent for signing.</param>
		/// <param name="signedData">Holds the data that was signed externally.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				TSPServerExternalSignEventArgs e = new TSPServerExternalSignEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try
				{
					OnExternalSign(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null)
					{
						TSPServerErrorEventArgs e2 = new TSPServerErrorEventArgs();
						e2._ErrorCode = ex2.GetErrorCode();
						e2._Description = ex2.GetDescription();
						OnError(this, e2);
					}
					obj.SetError(ex2);
				}
				// signedData[0] receives the handler's result. If no handler is attached, the
				// method returns at the top and the array is left untouched.
				signedData[0] = e._SignedData;
			}
		}

		/// <summary>This event notifies the application about an underlying control flow event.</summary>
		/// <param name="eventID">Specifies the event class.</param>
		/// <param name="eventParam">Specifies the event details.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				TSPServerNotificationEventArgs e = new TSPServerNotificationEventArgs();
				e.Charset = obj.GetName();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try
				{
					OnNotification(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null)
					{
						TSPServerErrorEventArgs e2 = new TSPServerErrorEventArgs();
						e2._ErrorCode = ex2.GetErrorCode();
						e2._Description = ex2.GetDescription();
						OnError(this, e2);
					}
					obj.SetError(ex2);
				}
			}
		}

		/// <summary>Reports an incoming timestamp request.</summary>
		/// <param name="connectionId">ID of the client connection requesting timestamping.</param>
		/// <param name="hashAlgorithm">Specifies the requested hash algorithm.</param>
		/// <param name="messageImprint">Specifies the hashed message imprint.</param>
		/// <param name="time">Specifies the effective time. Set it to change the time to include in the timestamp.</param>
		/// <param name="accept">Set to false to reject the timestamping request.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampRequest(long connectionId, string hashAlgorithm, byte[] messageImprint, string[] time, bool[] accept) {
			if (OnTimestampRequest != null) {
				TSPServerTimestampRequestEventArgs e = new TSPServerTimestampRequestEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionId = connectionId;
				e._HashAlgorithm = hashAlgorithm;
				e._MessageImprint = messageImprint;
				e._Time = time[0];
				e._Accept = accept[0];
				try
				{
					OnTimestampRequest(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TimestampRequest event handler: " + ex.Message);
					if (OnError != null)
					{
						TSPServerErrorEventArgs e2 = new TSPServerErrorEventArgs();
						e2._ErrorCode = ex2.GetErrorCode();
						e2._Description = ex2.GetDescription();
						OnError(this, e2);
					}
					obj.SetError(ex2);
				}
				// Both time and accept are written back, so a handler can override the timestamp
				// time, reject the request, or do both at once.
				time[0] = e._Time;
				accept[0] = e._Accept;
			}
		}

		/// <summary>Fires when a client certificate needs to be validated.</summary>
		/// <param name="connectionID">The ID of the incoming connection.</param>
		/// <param name="accept">Set to False to abort the handshake.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(long connectionID, bool[] accept) {
			if (OnTLSCertValidate != null) {
				TSPServerTLSCertValidateEventArgs e = new TSPServerTLSCertValidateEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._Accept = accept[0];
				try
				{
					OnTLSCertValidate(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if (OnError != null)
					{
						TSPServerErrorEventArgs e2 = new TSPServerErrorEventArgs();
						e2._ErrorCode = ex2.GetErrorCode();
						e2._Description = ex2.GetDescription();
						OnError(this, e2);
					}
					obj.SetError(ex2);
				}
				accept[0] = e._Accept;
			}
		}

		/// <summary>Reports the setup of a TLS session.</summary>
		/// <param name="connectionID">The ID of the incoming connection.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(long connectionID) {
			if (OnTLSEstablished != null) {
				TSPServerTLSEstablishedEventArgs e = new TSPServerTLSEstablishedEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				try
				{
					OnTLSEstablished(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
					if (OnError != null)
					{
						TSPServerErrorEventArgs e2 = new TSPServerErrorEventArgs();
						e2._ErrorCode = ex2.GetErrorCode();
						e2._Description = ex2.GetDescription();
						OnError(this, e2);
					}
					obj.SetError(ex2);
				}
			}
		}

		/// <summary>Fires when a newly established client connection initiates a TLS handshake.</summary>
		/// <param name="connectionID">The ID of the incoming connection.</param>
		/// <param name="serverName">The Server Name Indication (SNI) provided by the client.</param>
		/// <param name="abort">Set to True to interrupt the handshake.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(long connectionID, string serverName, bool[] abort) {
			if (OnTLSHandshake != null) {
				TSPServerTLSHandshakeEventArgs e = new TSPServerTLSHandshakeEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._ServerName = serverName;
				e._Abort = abort[0];
				try
				{
					OnTLSHandshake(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
					if (OnError != null)
					{
						TSPServerErrorEventArgs e2 = new TSPServerErrorEventArgs();
						e2._ErrorCode = ex2.GetErrorCode();
						e2._Description = ex2.GetDescription();
						OnError(this, e2);
					}
					obj.SetError(ex2);
				}
				// abort[0] carries the handler's choice back to the caller. It is left as passed
				// in when no OnTLSHandshake handler is attached.
				abort[0] = e._Abort;
			}
		}

		/// <summary>Requests a pre-shared key for TLS-PSK.</summary>
		/// <param name="connectionID">The ID of the incoming connection.</param>
		/// <param name="identity">The PSK identity provided by the client.</param>
		/// <param name="PSK">The PSK corresponding to the id.</param>
		/// <param name="ciphersuite">The negotiated ciphersuite.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
			if (OnTLSPSK != null) {
				TSPServerTLSPSKEventArgs e = new TSPServerTLSPSKEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._Identity = identity;
				e._PSK = PSK[0];
				e._Ciphersuite = ciphersuite[0];
				try
				{
					OnTLSPSK(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
					if (OnError != null)
					{
						TSPServerErrorEventArgs e2 = new TSPServerErrorEventArgs();
						e2._ErrorCode = ex2.GetErrorCode();
						e2._Description = ex2.GetDescription();
						OnError(this, e2);
					}
					obj.SetError(ex2);
				}
				// PSK and ciphersuite are copied back together. A handler that sets only one of
				// them still returns the other unchanged.
				PSK[0] = e._PSK;
				ciphersuite[0] = e._Ciphersuite;
			}
		}

		/// <summary>Reports closure of a TLS session.</summary>
		/// <param name="connectionID">The ID of the incoming connection.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(long connectionID) {
			if (OnTLSShutdown != null) {
				TSPServerTLSShutdownEventArgs e = new TSPServerTLSShutdownEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				try
				{
					OnTLSShutdown(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
					if (OnError != null)
					{
						TSPServerErrorEventArgs e2 = new TSPServerErrorEventArgs();
						e2._ErrorCode = ex2.GetErrorCode();
						e2._Description = ex2.GetDescription();
						OnError(this, e2);
					}
					obj.SetError(ex2);
				}
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("TSPServer")]
    [Description("Provides access to external signing and DC parameters.")]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto
		{
			get
			{
				try
				{
					ExternalCryptoSettings element = obj.GetCryptoSettings();
					// Each get wraps the current inner settings in a new ExternalCrypto. A null
					// inner object yields null.
					return (element == null) ? null : new ExternalCrypto(element);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxTSPServerException(ex);
				}
			}
		}
		/// <summary>
		/// ShouldSerialize returning false keeps the designer from writing this read-only,
		/// content-typed property.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() { return false; }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("TSPServer")]
    [Description("Populates the pinned client details.")]
		public TLSConnectionInfo PinnedClient
		{
			get
			{
				try
				{
					ConnectionInfoCore element = obj.GetPinnedClient();
					return (element == null) ? null : new TLSConnectionInfo(element);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxTSPServerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePinnedClient() { return false; }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("TSPServer")]
    [Description("Contains the certificate chain of the pinned client.")]
		public CertificateList PinnedClientChain
		{
			get
			{
				try
				{
					CertificateList2 element = obj.GetPinnedClientCertificates();
					// The second argument is true here and false for SigningChain and
					// TLSServerChain. This list is built differently from the writable chains.
					return (element == null) ? null : new CertificateList(element, true, 0);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					// Unlike most properties, this one rethrows as SecureBlackboxException, not
					// SecureBlackboxTSPServerException.
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("TSPServer")]
		[Description("The certificate to be used for signing.")]
		public Certificate SigningCertificate
		{
			get
			{
				try
				{
					CertificateEntry element = obj.GetSigningCertificate();
					return (element == null) ? null : new Certificate(element);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxTSPServerException(ex);
				}
			}
			set
			{
				try
				{
					// Null clears the signing certificate. Otherwise the wrapped inner entry is
					// passed through Unwrap.
					obj.SetSigningCertificate((value != null) ? value.Unwrap() : null);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxTSPServerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() { return (SigningCertificate != null); }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("TSPServer")]
    [Description("The signing certificate chain.")]
		public CertificateList SigningChain
		{
			get
			{
				try
				{
					CertificateList2 element = obj.GetCertificates();
					return (element == null) ? null : new CertificateList(element, false, 0);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					// Null clears the chain. Any other value must wrap a CertificateList2, or the
					// cast throws InvalidCastException, which is not caught here.
					obj.SetCertificates((value != null) ? ((CertificateList2)value.GetUnderlyingObject()) : null);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("TSPServer")]
    [Description("Manages network connection settings.")]
		[ReadOnly(true)]
		public SocketSettings SocketSettings
		{
			get
			{
				try
				{
					SocketSettingsStore element = obj.GetSettings();
					return (element == null) ? null : new SocketSettings(element);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxTSPServerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() { return false; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("TSPServer")]
    [Description("The server's TLS certificates.")]
		public CertificateList TLSServerChain
		{
			get
			{
				try
				{
					CertificateList2 element = obj.GetClientCertificates();
					return (element == null) ? null : new CertificateList(element, false, 0);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					// Null clears the TLS chain. A non-null value must wrap a CertificateList2.
					obj.SetClientCertificates((value != null) ? ((CertificateList2)value.GetUnderlyingObject()) : null);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("TSPServer")]
    [Description("Manages TLS layer settings.")]
		[ReadOnly(true)]
		public TLSSettings TLSSettings
		{
			get
			{
				try
				{
					TlsSettingsData element = obj.GetOptions();
					return (element == null) ? null : new TLSSettings(element);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxTSPServerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() { return false; }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("TSPServer")]
    [Description("Provides a list of registered users.")]
		public UserAccountList Users
		{
			get
			{
				try
				{
					UserCollection element = obj.GetActiveList();
					return (element == null) ? null : new UserAccountList(element, false, 0);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					// Null clears the user list. A non-null value must wrap a UserCollection.
					obj.SetActiveList((value != null) ? ((UserCollection)value.GetUnderlyingObject()) : null);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[DefaultValue(0L)]
		[Browsable(true)]
		[Category("TSPServer")]
		[Description("The accuracy of the server time, in microseconds.")]
		public long Accuracy {
			get {
				try {
					return obj.GetAccuracy();
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
			set {
				try {
					obj.SetAccuracy(value);
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("TSPServer")]
		[Description("Indicates whether the server is active and is listening to new connections.")]
		public bool Active {
			get {
				try {
					// Active has no setter. It changes only through Start, Stop and their
					// asynchronous forms.
					return obj.IsActive();
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
		}

		[DefaultValue("SecureBlackbox")]
		[Browsable(true)]
		[Category("TSPServer")]
		[Description("Specifies authentication realm for digest and NTLM authentication.")]
		public string AuthRealm {
			get {
				try {
					return obj.GetAuthRealm();
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
			set {
				try {
					obj.SetAuthRealm(value);
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
		}

		[DefaultValue(0)]
		[Browsable(true)]
		[Category("TSPServer")]
		[Description("Defines allowed HTTP authentication types.")]
		public int AuthTypes {
			get {
				try {
					return obj.GetAuthMethods();
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
			set {
				try {
					obj.SetAuthMethods(value);
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
		}

		[DefaultValue(0)]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("TSPServer")]
		[Description("Indicates the bound listening port.")]
		public int BoundPort {
			get {
				try {
					return obj.GetBoundPort();
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Category("TSPServer")]
		[Description("Specifies the default TSA policy.")]
		public string DefaultPolicy {
			get {
				try {
					return obj.GetDefaultPolicy();
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
			set {
				try {
					obj.SetDefaultPolicy(value);
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
		}

		[DefaultValue("/")]
		[Browsable(true)]
		[Category("TSPServer")]
		[Description("Specifies the resource address of the TSA endpoint.")]
		public string Endpoint {
			get {
				try {
					return obj.GetServiceUrl();
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
			set {
				try {
					obj.SetServiceUrl(value);
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
		}

		[DefaultValue(false)]
		[Browsable(true)]
		[Category("TSPServer")]
		[Description("Reserved.")]
		public bool FIPSMode {
			get {
				try {
					// FIPSMode is backed by the inner Dirty flag, and the constructor initializes
					// it to false.
					return obj.GetDirty();
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
			set {
				try {
					obj.SetDirty(value);
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Category("TSPServer")]
		[Description("The host to bind the listening port to.")]
		public string Host {
			get {
				try {
					return obj.GetHost();
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
			set {
				try {
					obj.SetHost(value);
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
		}

		[DefaultValue(80)]
		[Browsable(true)]
		[Category("TSPServer")]
		[Description("Specifies the port number to listen for connections on.")]
		public int Port {
			get {
				try {
					return obj.GetPort();
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
			set {
				try {
					obj.SetPort(value);
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
		}

		[DefaultValue(0)]
		[Browsable(true)]
		[Category("TSPServer")]
		[Description("Specifies the lower limit of the listening port range for incoming connections.")]
		public int PortRangeFrom {
			get {
				try {
					return obj.GetPortRangeFrom();
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
			set {
				try {
					obj.SetPortRangeFrom(value);
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
		}

		[DefaultValue(0)]
		[Browsable(true)]
		[Category("TSPServer")]
		[Description("Specifies the upper limit of the listening port range for incoming connections.")]
		public int PortRangeTo {
			get {
				try {
					return obj.GetPortRangeTo();
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
			set {
				try {
					obj.SetPortRangeTo(value);
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
		}

		[DefaultValue(360000)]
		[Browsable(true)]
		[Category("TSPServer")]
		[Description("Specifies the default session timeout value in milliseconds.")]
		public int SessionTimeout {
			get {
				try {
					return obj.GetSessionTimeout();
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
			set {
				try {
					obj.SetSessionTimeout(value);
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Category("TSPServer")]
		[Description("Specifies the name of TSA.")]
		public string TSAName {
			get {
				try {
					return obj.GetTsaName();
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
			set {
				try {
					obj.SetTsaName(value);
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
		}

		[DefaultValue("secureblackbox")]
		[Browsable(true)]
		[Category("TSPServer")]
		[Description("Specifies the web site name to use in the certificate.")]
		public string WebsiteName {
			get {
				try {
					return obj.GetCommonName();
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
			set {
				try {
					obj.SetCommonName(value);
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxTSPServerException(ex);
        }
			}
		}

		public void Cleanup() {
			// Every public operation runs this same guard. The licence is checked once, and after
			// that rtk_pass skips the check for the object's lifetime.
			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}

			try
			{
				obj.OnStarted();
			}
			catch (SecureBlackboxErrorBase ex)
			{
				// Inner errors are rethrown as SecureBlackboxTSPServerException. Other exception
				// types pass through unwrapped.
				throw new nsoftware.SecureBlackbox.SecureBlackboxTSPServerException(ex);
			}
		}
		/// <summary>Permanently removes the server from memory.</summary>
		public Task CleanupAsync() {

			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "CleanupAsync";
			// Task.Factory.StartNew uses the default scheduler, so the Completed events are raised
			// on a thread-pool thread, not on the caller's thread.
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				SecureBlackboxErrorBase exception = null;

				try {
					obj.OnStarted();
				}
				catch (SecureBlackboxErrorBase ex) {
					exception = ex;
					if (CleanupCompleted == null) throw new SecureBlackboxTSPServerException(ex);
				}
				finally {
					// asyncMethodName is cleared before CleanupCompleted runs, so the handler can
					// begin another asynchronous operation.
					asyncMethodName = "";
					if (CleanupCompleted != null) {
						TSPServerAsyncCompletedEventArgs args = new TSPServerAsyncCompletedEventArgs();
						if (exception != null) {
							args._ErrorCode = exception.GetErrorCode();
							args._Description = exception.GetDescription();
						}
						this.CleanupCompleted(this, args);
					}
				}
			});
		}
		/// <summary>Sets a component configuration setting.</summary>
		/// <param name="configurationString">A string containing a configuration command.</param>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}

				// "NodeID" is answered locally and never passed to the inner server. The licence
				// check above still runs first.
				if (configurationString == "NodeID")
				{
					return NodeInfo.NodeIdentity.GetNodeId();
				}
			try
			{
				return obj.HandleConfig(configurationString);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new nsoftware.SecureBlackbox.SecureBlackboxTSPServerException(ex);
			}
		}
		/// <summary>Performs an action using a special config command.</summary>
		/// <param name="actionID">Action parameter, as documented.</param>
		/// <param name="actionParams">Action parameter, as documented.</param>
		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}

			try
			{
				return obj.DoAction(actionID, actionParams);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new nsoftware.SecureBlackbox.SecureBlackboxTSPServerException(ex);
			}
		}
		/// <summary>Disconnects an active client.</summary>
		/// <param name="connectionId">The id of the connection, as specified in the OnConnect event.</param>
		/// <param name="forced">Set to true to immediately and unconditionally terminate the connection; set to false to gracefully close it.</param>
		public void DropClient(long connectionId, bool forced) {
			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}

			try
			{
				// forced chooses between an immediate close and a graceful one, as the parameter
				// docs describe.
				obj.Disconnect(connectionId, forced);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new nsoftware.SecureBlackbox.SecureBlackboxTSPServerException(ex);
			}
		}
		/// <summary>Returns the raw request bytes.</summary>
		/// <param name="connectionId">The id of the connection, as specified in the OnConnect event.</param>
		public byte[] GetRequestBytes(long connectionId) {
			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}

			try
			{
				return obj.GetTimestampBytes(connectionId);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new nsoftware.SecureBlackbox.SecureBlackboxTSPServerException(ex);
			}
		}
		/// <summary>Returns a value of a request header.</summary>
		/// <param name="connectionId">The id of the connection, as specified in the OnConnect event.</param>
		/// <param name="headerName">The name of the header.</param>
		public string GetRequestHeader(long connectionId, string headerName) {
			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}

			try
			{
				return obj.ReadRequestHeader(connectionId, headerName);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new nsoftware.SecureBlackbox.SecureBlackboxTSPServerException(ex);
			}
		}
		/// <summary>Returns the raw request string.</summary>
		/// <param name="connectionId">The id of the connection, as specified in the OnConnect event.</param>
		public string GetRequestString(long connectionId) {
			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}

			try
			{
				return obj.GetTimestampText(connectionId);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new nsoftware.SecureBlackbox.SecureBlackboxTSPServerException(ex);
			}
		}
		/// <summary>Returns the name of the request's owner user.</summary>
		/// <param name="connectionId">The id of the connection, as specified in the OnConnect event.</param>
		public string GetRequestUsername(long connectionId) {
			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}

			try
			{
				return obj.ReadRequestUsername(connectionId);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new nsoftware.SecureBlackbox.SecureBlackboxTSPServerException(ex);
			}
		}
		/// <summary>Lists the connections that currently exist.</summary>
		public string ListClients() {
			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}

			try
			{
				return obj.ListClientsText();
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new nsoftware.SecureBlackbox.SecureBlackboxTSPServerException(ex);
			}
		}
		/// <summary>Renews the client's pinning.</summary>
		/// <param name="connectionId">The ID of the connection to pin.</param>
		public void PinClient(long connectionId) {
			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}

			try
			{
				obj.PinClient(connectionId);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new nsoftware.SecureBlackbox.SecureBlackboxTSPServerException(ex);
			}
		}
		/// <summary>Processes an encoded generic request.</summary>
		/// <param name="requestBytes">Processes a raw request given as an opaque input data stream.</param>
		/// <param name="timeTokenOnly">If true, this only returns the inner time token; if false, the full response is returned.</param>
		public byte[] ProcessGenericRequest(byte[] requestBytes, bool timeTokenOnly) {
			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}

			try
			{
				// When timeTokenOnly is true, only the inner time token comes back; when it is
				// false, the full response does.
				return obj.ProcessRequest(requestBytes, timeTokenOnly);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new nsoftware.SecureBlackbox.SecureBlackboxTSPServerException(ex);
			}
		}
		/// <summary>Resets the server, cleaning up all currently stored internal data.</summary>
		public void Reset() {
			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}

			try
			{
				obj.Reset();
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new nsoftware.SecureBlackbox.SecureBlackboxTSPServerException(ex);
			}
		}
		/// <summary>Starts the server.</summary>
		public void Start() {
			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}

			try
			{
				obj.Start();
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new nsoftware.SecureBlackbox.SecureBlackboxTSPServerException(ex);
			}
		}
		/// <summary>Asynchronously starts the server for accepting connections.</summary>
		public Task StartAsync() {

			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}
			// Only one asynchronous operation runs at a time. A non-empty asyncMethodName means a
			// StartAsync, StopAsync or CleanupAsync task has not yet reached its finally block, so
			// a second call throws InvalidOperationException naming the pending method.
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			// The name is set before the task is queued, so a call made straight after this one
			// already sees the operation as pending.
			asyncMethodName = "StartAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				SecureBlackboxErrorBase exception = null;

				try {
					obj.Start();
				}
				catch (SecureBlackboxErrorBase ex) {
					exception = ex;
					if (StartCompleted == null) throw new SecureBlackboxTSPServerException(ex);
				}
				finally {
					// asyncMethodName is cleared in finally before StartCompleted is raised. A
					// StartCompleted handler can therefore begin another asynchronous call, and
					// the guard resets even when Start fails.
					asyncMethodName = "";
					if (StartCompleted != null) {
						TSPServerAsyncCompletedEventArgs args = new TSPServerAsyncCompletedEventArgs();
						// The error fields are filled only on failure, so a handler can tell
						// success from failure by whether ErrorCode is still unset.
						if (exception != null) {
							args._ErrorCode = exception.GetErrorCode();
							args._Description = exception.GetDescription();
						}
						this.StartCompleted(this, args);
					}
				}
			});
		}
		/// <summary>Stops the server.</summary>
		public void Stop() {
			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}

			try
			{
				obj.Stop();
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new nsoftware.SecureBlackbox.SecureBlackboxTSPServerException(ex);
			}
		}
		/// <summary>Stops the server and terminates all connections.</summary>
		public Task StopAsync() {

			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "StopAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				SecureBlackboxErrorBase exception = null;

				try {
					obj.Stop();
				}
				catch (SecureBlackboxErrorBase ex) {
					exception = ex;
					if (StopCompleted == null) throw new SecureBlackboxTSPServerException(ex);
				}
				finally {
					// asyncMethodName is cleared before StopCompleted runs, so the handler can
					// begin another asynchronous operation.
					asyncMethodName = "";
					if (StopCompleted != null) {
						TSPServerAsyncCompletedEventArgs args = new TSPServerAsyncCompletedEventArgs();
						if (exception != null) {
							args._ErrorCode = exception.GetErrorCode();
							args._Description = exception.GetDescription();
						}
						this.StopCompleted(this, args);
					}
				}
			});
		}
		/// <summary>Timestamps a hashed message.</summary>
		/// <param name="hashAlgorithm">The algorithm that was used for hashing messageImprint.</param>
		/// <param name="messageImprint">The hash of a message that will be timestamped.</param>
		/// <param name="time">The time to include, in round trip format (yyyy-MM-ddTHH:mm:ss.fffffffK).</param>
		/// <param name="timeTokenOnly">If true, this only returns the inner time token; if false, the full response is returned.</param>
		public byte[] Timestamp(string hashAlgorithm, byte[] messageImprint, string time, bool timeTokenOnly) {
			if (!rtk_pass) {
				RuntimeKeyStore.CheckLicense(913, typeof(TSPServer), rtk);
				rtk_pass = true;
			}

			try
			{
				// time is passed as a string, in the round-trip format described in the doc
				// comment.
				return obj.RequestTimestamp(hashAlgorithm, messageImprint, time, timeTokenOnly);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new nsoftware.SecureBlackbox.SecureBlackboxTSPServerException(ex);
			}
		}

		public delegate void OnAcceptHandler(object sender, TSPServerAcceptEventArgs e);
		public delegate void OnAuthAttemptHandler(object sender, TSPServerAuthAttemptEventArgs e);
		public delegate void OnCleanupCompletedHandler(object sender, TSPServerAsyncCompletedEventArgs e);
		public delegate void OnConnectHandler(object sender, TSPServerConnectEventArgs e);
		public delegate void OnDisconnectHandler(object sender, TSPServerDisconnectEventArgs e);
		public delegate void OnErrorHandler(object sender, TSPServerErrorEventArgs e);
		public delegate void OnExternalSignHandler(object sender, TSPServerExternalSignEventArgs e);
		public delegate void OnNotificationHandler(object sender, TSPServerNotificationEventArgs e);
		public delegate void OnStartCompletedHandler(object sender, TSPServerAsyncCompletedEventArgs e);
		public delegate void OnStopCompletedHandler(object sender, TSPServerAsyncCompletedEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, TSPServerSupercoreInterceptEventArgs e);
		public delegate void OnTLSCertValidateHandler(object sender, TSPServerTLSCertValidateEventArgs e);
		public delegate void OnTLSEstablishedHandler(object sender, TSPServerTLSEstablishedEventArgs e);
		public delegate void OnTLSHandshakeHandler(object sender, TSPServerTLSHandshakeEventArgs e);
		public delegate void OnTLSPSKHandler(object sender, TSPServerTLSPSKEventArgs e);
		public delegate void OnTLSShutdownHandler(object sender, TSPServerTLSShutdownEventArgs e);
		public delegate void OnTimestampRequestHandler(object sender, TSPServerTimestampRequestEventArgs e);
	}
}
