/*
 * Wraps a SigningWebServer as a .NET component and hands it this instance at construction as its
 * event sink. Property accessors forward to the server object's getters and setters, and turn
 * SecureBlackboxErrorBase failures into component exceptions. The Fire methods turn each server
 * callback into a .NET event, passing in/out values through one-element arrays. Public methods
 * check the runtime key once per instance and then call the server. The Async variants share one
 * in-flight marker, so only one of CleanupAsync, StartAsync and StopAsync can be pending at a
 * time.
 */
using System;
using System.ComponentModel;
using Core;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Implements IDisposable for the wrapped server object, and the two event interfaces so the
	/// server object, which receives this instance in the constructor, can call the Fire methods
	/// below.
	/// </summary>
	public class DCAuthWebServer : IDisposable, ISecureServerEvents, ISupercoreEvents
	{
		#region Private Members

		/// <summary>
		/// The single server object that every property, Fire method and public method goes
		/// through. It is assigned only in the constructor and never replaced afterwards.
		/// </summary>
		private SigningWebServer obj;
		/// <summary>
		/// Created in the constructor and passed to SigningWebServer. SyncRoot does not read this
		/// field; it asks obj for its context instead.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime key as last stored by the constructor, the RuntimeLicense getter or its setter.
		/// It stays null until one of them assigns it, and setting RuntimeLicense to "-" puts it
		/// back to null.
		/// </summary>
		private string rtk;
		/// <summary>
		/// True once the key check has passed or been waived. Each public method reads it first and
		/// validates only while it is false, so after one success the check never runs again for
		/// this instance.
		/// </summary>
		private bool rtk_pass;
		private static readonly object licenseManagerLock = new object();
		private System.ComponentModel.License lob;

		private static object GetHttpContextBase()
		{
			return null;
		}

		private static object GetHttpContext()
		{
			try
			{
				object httpContext = httpCtx != null ? httpCtx : GetHttpContextBase();
			    return httpContext;
			}
			catch
			{
				return null;
			}
		}

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// The three shorter constructors forward to the full one, passing null for whatever
		/// argument they omit.
		/// </summary>
		public DCAuthWebServer() : this(null, null) {}
		public DCAuthWebServer(string rtk) : this(null, rtk) { }
		public DCAuthWebServer(IContainer container) : this(container, null) { }

		/// <summary>
		/// Name of the Async method currently pending, or empty when none is. All three Async
		/// methods refuse to start while it is non-empty and reset it in their finally block.
		/// </summary>
		string asyncMethodName = "";
		/// <summary>
		/// Order matters here: container registration first, then the endpoint connection, then the
		/// server object and its defaults, and only after that the key handling, which can return
		/// early or throw.
		/// </summary>
		public DCAuthWebServer(System.ComponentModel.IContainer container, string rtk)
		{
			// Only when a designer container is supplied is a ContainerHandle wrapping this
			// instance added to it; with null nothing is registered.
			if (container != null)
			{
				container.Add(new ContainerHandle(this));
			}

			// Runs before obj exists and before any key handling, so it happens on every
			// construction path, including ones that later throw from ValidateRuntimeKey.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

			try
			{
				// The same lock object is stored in syncObj and handed to the server object, which
				// also receives this instance as its callback target.
				this.syncObj = new object();
				this.obj = new SigningWebServer(this, this.syncObj);


				// These defaults mirror the DefaultValue attributes on AllowOrigin, AuthRealm,
				// AuthTypes, FIPSMode, HandshakeTimeout, Host, KeyId, KeySecret, Port,
				// PortRangeFrom, PortRangeTo, SessionTimeout, SignEndpoint, StorageId,
				// TimestampServer and WebsiteName. The designer compares against those attributes
				// to decide what to write out, so a change to one side needs the same change on
				// the other.
				this.obj.SetAllowedOrigin("");
				this.obj.SetServerName("SecureBlackbox");
				this.obj.SetIdleTimeout(0);
				this.obj.SetDirty(false);
				this.obj.SetHandshakeTimeout(20000);
				this.obj.SetHost("");
				this.obj.SetPskKeyId("");
				this.obj.SetPskKeySecret("");
				this.obj.SetPort(80);
				this.obj.SetPortRangeFrom(0);
				this.obj.SetPortRangeTo(0);
				this.obj.SetSessionTimeout(360000);
				this.obj.SetSignEndpoint("/sign");
				this.obj.SetStorageUrl("");
				this.obj.SetTspUrl("");
				this.obj.SetWebsiteName("secureblackbox");

			}
			catch (SecureBlackboxErrorBase)
			{
			}
			// A SecureBlackboxErrorBase from any setter above is caught and dropped, so
			// construction continues with whatever defaults were applied before the failure; other
			// exception types still escape. When FeatureFlags.IsSupported() is true, the key
			// counts as passed and the rtk argument is ignored: it is neither stored nor
			// forwarded.
			if (FeatureFlags.IsSupported())
			{
				this.rtk_pass = true;
				return;
			}
			// A non-null key, even an empty string, is stored and validated right away. If
			// ValidateRuntimeKey throws, the exception leaves the constructor and rtk_pass stays
			// false. With null, checking waits for the first public method call.
			if (rtk != null)
			{
                this.rtk = rtk;
				RuntimeKeyStore.ValidateRuntimeKey(998, typeof(DCAuthWebServer), rtk);
				rtk_pass = true;
				// Forwarded only after validation has returned, so a key that ValidateRuntimeKey
				// rejects never reaches the endpoint.
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}

		}
		/// <summary>
		/// Disposes lob first when that field is set, then the server object. It is reached only
		/// through Dispose(true).
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				this.lob.Dispose();
				this.lob = null;
			}
			
			if (null != this.obj)
			{
				this.obj.Dispose();
			}
		}
		/// <summary>
		/// The getter returns the cached key when it is non-empty. Otherwise it asks
		/// RuntimeKeyStore, ignores any exception from it, forwards a non-empty result to the
		/// endpoint, and returns the result or "". Example: rtk is null and the store yields "K1",
		/// so rtk becomes "K1", SetRtk("K1") runs and "K1" is returned; later reads return "K1"
		/// without asking the store again.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[Category("DCAuthWebServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense
		{
			get
			{
				if (this.rtk != null && this.rtk.Length > 0)
				{
						return this.rtk;
				}
								
				try
				{
				int _res = 0;
                    // The status the store writes into _res is never read; only the returned key
                    // is used.
                    this.rtk = RuntimeKeyStore.GetRuntimeKey(998, typeof(DCAuthWebServer), ref _res);
				}
				catch (Exception)
				{
				}
							
				// An empty or null result is not forwarded, so the endpoint keeps whatever key it
				// already had.
				if  (!(String.IsNullOrEmpty(this.rtk)))
				{
					Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
				}

				// Maps null to "", so this getter never returns null, even after the store failed.
				if (this.rtk != null)
				{
					return this.rtk;
				}
				return "";
			}
			set
			{
				// "-" works as a reset command. It clears the cached key and sends an empty key to
				// the endpoint, so the next read goes back to RuntimeKeyStore.
				if (value == "-")
				{
					this.rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
					return;
				}
				// Null or empty values are ignored and leave the current key in place. The setter
				// does not validate, and it does not touch rtk_pass.
				if	(value != null && value.Length > 0)
				{
					this.rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
				}
			}
		}

		/// <summary>
		/// Only managed cleanup happens here. A call with disposing false does nothing at all.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.MyDispose();
			}
		}

		/// <summary>
		/// Public entry of the dispose pattern; it calls the virtual overload with true so
		/// subclasses can extend cleanup.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			// Take yourself off the Finalization queue 
			// to prevent finalization code from executing a second time.
			GC.SuppressFinalize(this);
		}


		#endregion
	
		#region Events
		

		/// <summary>
		/// Each event below is raised by the Fire method of the same name. When no handler is
		/// attached, that Fire method returns at once and leaves its output arrays untouched, so
		/// the server object's starting values stand.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		[Description("Reports an incoming connection.")]
		public event OnAcceptHandler OnAccept;

		[Description("Fires when a connected client makes an authentication attempt.")]
		public event OnAuthAttemptHandler OnAuthAttempt;

		[Description("Reports an accepted connection.")]
		public event OnConnectHandler OnConnect;

		[Description("Passes custom request parameters to the application.")]
		public event OnCustomParametersReceivedHandler OnCustomParametersReceived;

		[Description("Fires to report a disconnected client.")]
		public event OnDisconnectHandler OnDisconnect;

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		[Description("Handles remote or external signing initiated by the server protocol.")]
		public event OnExternalSignHandler OnExternalSign;

		[Description("Requests the key secret from the application.")]
		public event OnKeySecretNeededHandler OnKeySecretNeeded;

		[Description("Reports a single log line.")]
		public event OnLogHandler OnLog;

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		[Description("Passes a standard request parameter to the user code.")]
		public event OnParameterReceivedHandler OnParameterReceived;

		[Description("Requests a password from the application.")]
		public event OnPasswordNeededHandler OnPasswordNeeded;

		[Description("Fires when the client sends in a read option request.")]
		public event OnReadOptionHandler OnReadOption;

		[Description("Requests certificate selection criteria from the application.")]
		public event OnSelectCertHandler OnSelectCert;

		[Description("This event signifies the processing of an atomic signing request.")]
		public event OnSignRequestHandler OnSignRequest;

		[Description("This event signifies completion of the processing of an atomic signing request.")]
		public event OnSignRequestCompletedHandler OnSignRequestCompleted;

		[Description("Fires when the component is ready to request a timestamp from an external TSA.")]
		public event OnTimestampRequestHandler OnTimestampRequest;

		[Description("Fires when a client certificate needs to be validated.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;

		[Description("Reports the setup of a TLS session.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;

		[Description("Fires when a newly established client connection initiates a TLS handshake.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;

		[Description("Requests a pre-shared key for TLS-PSK.")]
		public event OnTLSPSKHandler OnTLSPSK;

		[Description("Reports closure of a TLS session.")]
		public event OnTLSShutdownHandler OnTLSShutdown;

		[Description("Fires when the client sends in a write option request.")]
		public event OnWriteOptionHandler OnWriteOption;

		/// <summary>
		/// These three completion events are raised by the Async methods on their task's thread,
		/// not by any Fire method.
		/// </summary>
		public event OnCleanupCompletedHandler CleanupCompleted;

		public event OnStartCompletedHandler StartCompleted;

		public event OnStopCompletedHandler StopCompleted;

		#endregion

		#region Public Properties

		/// <summary>
		/// Both accessors go straight to the server object's context. Unlike the other properties,
		/// no exception conversion happens here, so errors surface in their original type.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			get
			{
				return obj.GetContext();
			}
			set { obj.SetContext(value); }
		}

		/// <summary>
		/// All Fire methods follow one pattern: return when no handler is attached, build args with
		/// Charset from obj.GetName(), copy in the inputs, invoke the handler, and on any handler
		/// exception report it through Error and the server object instead of rethrowing.
		/// EditorBrowsable(Never) hides them from IntelliSense.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
			if (OnSupercoreIntercept == null) return;
			DCAuthWebServerSupercoreInterceptEventArgs e = new DCAuthWebServerSupercoreInterceptEventArgs();
			e.Charset = this.obj.GetName();

			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			try
			{
				OnSupercoreIntercept(this, e);
			}
			catch (Exception _ex)
			{
				// Any handler exception is wrapped with code -1 and a message naming the event.
				// Example: a handler that throws "boom" produces "An unhandled error occurred in
				// the SupercoreIntercept event handler: boom".
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + _ex.Message);

				// Error receives only the wrapper's code and description, and is raised before the
				// server object is told. If the Error handler itself throws, that exception
				// escapes this method and SetError is skipped.
				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		// This is how the failure reaches the server object, because nothing is thrown
        		// back to it.
        		obj.SetError(_sbe);
			}
		}

		/// <summary>
		/// accept is a one-element in/out array: accept[0] seeds the args, and whatever the handler
		/// leaves in Accept is copied back. Example: the server passes {true}, the handler sets
		/// Accept to false, and accept[0] ends as false.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAccept(string remoteAddress, int remotePort, bool[] accept)
		{
			if (OnAccept == null) return;
			DCAuthWebServerAcceptEventArgs e = new DCAuthWebServerAcceptEventArgs();
			e.Charset = this.obj.GetName();

			e._RemoteAddress = remoteAddress;
			e._RemotePort = remotePort;
			e._Accept = accept[0];
			try
			{
				OnAccept(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the Accept event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
			// Copied back even after a handler exception, so a value the handler set before
			// throwing is kept.
			accept[0] = e._Accept;
		}

		/// <summary>
		/// The credentials are handed to the handler as received. Only allow[0] flows back, in the
		/// same in/out way as accept in FireAccept.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthAttempt(long connectionID, string HTTPMethod, string URI, string authMethod, string username, string password, bool[] allow)
		{
			if (OnAuthAttempt == null) return;
			DCAuthWebServerAuthAttemptEventArgs e = new DCAuthWebServerAuthAttemptEventArgs();
			e.Charset = this.obj.GetName();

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
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
			allow[0] = e._Allow;
		}

		/// <summary>
		/// Notification only: there are no array parameters, so nothing flows back to the server
		/// object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnect(long connectionID, string remoteAddress, int remotePort)
		{
			if (OnConnect == null) return;
			DCAuthWebServerConnectEventArgs e = new DCAuthWebServerConnectEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionID = connectionID;
			e._RemoteAddress = remoteAddress;
			e._RemotePort = remotePort;
			try
			{
				OnConnect(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the Connect event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
		}

		/// <summary>
		/// Notification only. value is passed to the handler as one unparsed string.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCustomParametersReceived(long connectionId, string value)
		{
			if (OnCustomParametersReceived == null) return;
			DCAuthWebServerCustomParametersReceivedEventArgs e = new DCAuthWebServerCustomParametersReceivedEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionId = connectionId;
			e._Value = value;
			try
			{
				OnCustomParametersReceived(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the CustomParametersReceived event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
		}

		/// <summary>
		/// Notification only, carrying just the connection id.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnect(long connectionID)
		{
			if (OnDisconnect == null) return;
			DCAuthWebServerDisconnectEventArgs e = new DCAuthWebServerDisconnectEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionID = connectionID;
			try
			{
				OnDisconnect(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the Disconnect event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
		}

		/// <summary>
		/// Unlike the other Fire methods, a throwing Error handler is not fed back into Error; it
		/// goes only to SetError, so an error handler can never re-enter itself.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(long connectionID, int errorCode, bool fatal, bool remote, string description)
		{
			if (OnError == null) return;
			DCAuthWebServerErrorEventArgs e = new DCAuthWebServerErrorEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionID = connectionID;
			e._ErrorCode = errorCode;
			e._Fatal = fatal;
			e._Remote = remote;
			e._Description = description;
			try
			{
				OnError(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);

        		obj.SetError(_sbe);
			}
		}

		/// <summary>
		/// signedData[0] is in/out. The handler sees its starting value, puts the signing result
		/// into SignedData, and that is copied back after the call, including after a handler
		/// exception.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (OnExternalSign == null) return;
			DCAuthWebServerExternalSignEventArgs e = new DCAuthWebServerExternalSignEventArgs();
			e.Charset = this.obj.GetName();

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
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
			signedData[0] = e._SignedData;
		}

		/// <summary>
		/// keySecret[0] is in/out. Without a handler the array is left untouched, so the server
		/// object keeps its own value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireKeySecretNeeded(long connectionId, string keyId, string[] keySecret)
		{
			if (OnKeySecretNeeded == null) return;
			DCAuthWebServerKeySecretNeededEventArgs e = new DCAuthWebServerKeySecretNeededEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionId = connectionId;
			e._KeyId = keyId;
			e._KeySecret = keySecret[0];
			try
			{
				OnKeySecretNeeded(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the KeySecretNeeded event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
			keySecret[0] = e._KeySecret;
		}

		/// <summary>
		/// Notification only. A throwing Log handler still triggers Error, which then runs while
		/// this log line is being reported.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(long connectionId, int logType, string details)
		{
			if (OnLog == null) return;
			DCAuthWebServerLogEventArgs e = new DCAuthWebServerLogEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionId = connectionId;
			e._LogType = logType;
			e._Details = details;
			try
			{
				OnLog(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the Log event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
		}

		/// <summary>
		/// Unlike most events, this one carries no connection id. eventID and eventParam are passed
		/// through as given.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
			if (OnNotification == null) return;
			DCAuthWebServerNotificationEventArgs e = new DCAuthWebServerNotificationEventArgs();
			e.Charset = this.obj.GetName();

			e._EventID = eventID;
			e._EventParam = eventParam;
			try
			{
				OnNotification(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the Notification event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
		}

		/// <summary>
		/// Notification only, with one name/value pair per call.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireParameterReceived(long connectionId, string name, string value)
		{
			if (OnParameterReceived == null) return;
			DCAuthWebServerParameterReceivedEventArgs e = new DCAuthWebServerParameterReceivedEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionId = connectionId;
			e._Name = name;
			e._Value = value;
			try
			{
				OnParameterReceived(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the ParameterReceived event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
		}

		/// <summary>
		/// Two in/out arrays, password and cancel, are both copied back after the handler. A
		/// handler that sets neither returns the server object's starting values unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePasswordNeeded(string neededFor, string id, string[] password, bool[] cancel)
		{
			if (OnPasswordNeeded == null) return;
			DCAuthWebServerPasswordNeededEventArgs e = new DCAuthWebServerPasswordNeededEventArgs();
			e.Charset = this.obj.GetName();

			e._NeededFor = neededFor;
			e._Id = id;
			e._Password = password[0];
			e._Cancel = cancel[0];
			try
			{
				OnPasswordNeeded(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the PasswordNeeded event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
			password[0] = e._Password;
			cancel[0] = e._Cancel;
		}

		/// <summary>
		/// value and success are in/out. The handler answers a read request by setting Value and
		/// Success, which are copied back in that order.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadOption(long connectionId, string name, string[] value, bool[] success)
		{
			if (OnReadOption == null) return;
			DCAuthWebServerReadOptionEventArgs e = new DCAuthWebServerReadOptionEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionId = connectionId;
			e._Name = name;
			e._Value = value[0];
			e._Success = success[0];
			try
			{
				OnReadOption(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the ReadOption event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
			value[0] = e._Value;
			success[0] = e._Success;
		}

		/// <summary>
		/// Five in/out arrays, each seeded from index 0 and copied back in the same order, so a
		/// handler may change any subset of the selection criteria and leave the rest as passed in.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSelectCert(long connectionId, string[] commonName, string[] keyID, string[] keyUsage, string[] fingerprint, string[] storeType)
		{
			if (OnSelectCert == null) return;
			DCAuthWebServerSelectCertEventArgs e = new DCAuthWebServerSelectCertEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionId = connectionId;
			e._CommonName = commonName[0];
			e._KeyID = keyID[0];
			e._KeyUsage = keyUsage[0];
			e._Fingerprint = fingerprint[0];
			e._StoreType = storeType[0];
			try
			{
				OnSelectCert(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the SelectCert event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
			commonName[0] = e._CommonName;
			keyID[0] = e._KeyID;
			keyUsage[0] = e._KeyUsage;
			fingerprint[0] = e._Fingerprint;
			storeType[0] = e._StoreType;
		}

		/// <summary>
		/// Only allow[0] flows back. The hash, key id and both parameter strings are inputs for the
		/// handler to inspect.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignRequest(long connectionId, int method, string hashAlgorithm, byte[] hash, string keyID, string pars, string methodPars, bool[] allow)
		{
			if (OnSignRequest == null) return;
			DCAuthWebServerSignRequestEventArgs e = new DCAuthWebServerSignRequestEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionId = connectionId;
			e._Method = method;
			e._HashAlgorithm = hashAlgorithm;
			e._Hash = hash;
			e._KeyID = keyID;
			e._Pars = pars;
			e._MethodPars = methodPars;
			e._Allow = allow[0];
			try
			{
				OnSignRequest(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the SignRequest event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
			allow[0] = e._Allow;
		}

		/// <summary>
		/// Notification-only counterpart of SignRequest that adds the produced signature; nothing
		/// is copied back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignRequestCompleted(long connectionId, int method, string hashAlgorithm, byte[] hash, string keyID, string pars, string methodPars, byte[] signature)
		{
			if (OnSignRequestCompleted == null) return;
			DCAuthWebServerSignRequestCompletedEventArgs e = new DCAuthWebServerSignRequestCompletedEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionId = connectionId;
			e._Method = method;
			e._HashAlgorithm = hashAlgorithm;
			e._Hash = hash;
			e._KeyID = keyID;
			e._Pars = pars;
			e._MethodPars = methodPars;
			e._Signature = signature;
			try
			{
				OnSignRequestCompleted(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the SignRequestCompleted event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
		}

		/// <summary>
		/// timestampResponse and suppressDefault are in/out, and both are copied back after the
		/// handler, even one that threw.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault)
		{
			if (OnTimestampRequest == null) return;
			DCAuthWebServerTimestampRequestEventArgs e = new DCAuthWebServerTimestampRequestEventArgs();
			e.Charset = this.obj.GetName();

			e._TSA = TSA;
			e._TimestampRequest = timestampRequest;
			e._TimestampResponse = timestampResponse[0];
			e._SuppressDefault = suppressDefault[0];
			try
			{
				OnTimestampRequest(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TimestampRequest event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
			timestampResponse[0] = e._TimestampResponse;
			suppressDefault[0] = e._SuppressDefault;
		}

		/// <summary>
		/// Same accept pattern as FireAccept, keyed by connection id.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(long connectionID, bool[] accept)
		{
			if (OnTLSCertValidate == null) return;
			DCAuthWebServerTLSCertValidateEventArgs e = new DCAuthWebServerTLSCertValidateEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionID = connectionID;
			e._Accept = accept[0];
			try
			{
				OnTLSCertValidate(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
			accept[0] = e._Accept;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(long connectionID)
		{
			if (OnTLSEstablished == null) return;
			DCAuthWebServerTLSEstablishedEventArgs e = new DCAuthWebServerTLSEstablishedEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionID = connectionID;
			try
			{
				OnTLSEstablished(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
		}

		/// <summary>
		/// abort[0] is in/out. The handler sees the starting value and can change Abort before it
		/// is copied back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(long connectionID, string serverName, bool[] abort)
		{
			if (OnTLSHandshake == null) return;
			DCAuthWebServerTLSHandshakeEventArgs e = new DCAuthWebServerTLSHandshakeEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionID = connectionID;
			e._ServerName = serverName;
			e._Abort = abort[0];
			try
			{
				OnTLSHandshake(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
			abort[0] = e._Abort;
		}

		/// <summary>
		/// PSK and ciphersuite are in/out. The handler receives the identity and can fill both, and
		/// both are copied back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite)
		{
			if (OnTLSPSK == null) return;
			DCAuthWebServerTLSPSKEventArgs e = new DCAuthWebServerTLSPSKEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionID = connectionID;
			e._Identity = identity;
			e._PSK = PSK[0];
			e._Ciphersuite = ciphersuite[0];
			try
			{
				OnTLSPSK(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
			PSK[0] = e._PSK;
			ciphersuite[0] = e._Ciphersuite;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(long connectionID)
		{
			if (OnTLSShutdown == null) return;
			DCAuthWebServerTLSShutdownEventArgs e = new DCAuthWebServerTLSShutdownEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionID = connectionID;
			try
			{
				OnTLSShutdown(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
		}

		/// <summary>
		/// Notification only. Unlike ReadOption there is no success flag to return.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWriteOption(long connectionId, string name, string value)
		{
			if (OnWriteOption == null) return;
			DCAuthWebServerWriteOptionEventArgs e = new DCAuthWebServerWriteOptionEventArgs();
			e.Charset = this.obj.GetName();

			e._ConnectionId = connectionId;
			e._Name = name;
			e._Value = value;
			try
			{
				OnWriteOption(this, e);
			}
			catch (Exception _ex)
			{
				SecureBlackboxErrorBase _sbe = new SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the WriteOption event handler: " + _ex.Message);

				if (OnError != null)
				{
					DCAuthWebServerErrorEventArgs e1 = new DCAuthWebServerErrorEventArgs();
					e1._ErrorCode = _sbe.GetErrorCode();
					e1._Description = _sbe.GetDescription();

					OnError(this, e1);
				}

        		obj.SetError(_sbe);
			}
		}

		/// <summary>
		/// Read-only. Each read wraps the server object's current settings in a new ExternalCrypto,
		/// so two reads never return the same instance. Failures come out as
		/// SecureBlackboxDCAuthWebServerException.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("DCAuthWebServer")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Description("Provides access to external signing and DC parameters.")]
		public ExternalCrypto ExternalCrypto
		{
			get
			{
				try
				{
					ExternalCryptoSettings _sbe = obj.GetSettings();
					// A null settings object gives null rather than an empty wrapper, so callers
					// must check for it.
					return _sbe != null ? new ExternalCrypto(_sbe) : null;
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		/// <summary>
		/// The designer finds this serialization hook by its name. Returning false keeps the
		/// read-only wrapper out of generated designer code, and the same holds for the other hooks
		/// that return false.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto()
		{
			return false;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("DCAuthWebServer")]
		[Description("Populates the pinned client details.")]
		[ReadOnly(true)]
		public TLSConnectionInfo PinnedClient
		{
			get
			{
				try
				{
					// Each read builds a new TLSConnectionInfo around the server object's endpoint
					// info, or returns null when there is none.
					ConnectionInfoCore _sbe = obj.GetEndpointInfo();
					return _sbe != null ? new TLSConnectionInfo(_sbe) : null;
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePinnedClient()
		{
			return false;
		}

		/// <summary>
		/// Has no setter. Unlike SigningChain and TLSServerChain, it passes true as the second
		/// CertificateList argument. Errors come out as SecureBlackboxException rather than the
		/// component-specific type.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("Contains the certificate chain of the pinned client.")]
		[Category("DCAuthWebServer")]
		public CertificateList PinnedClientChain
		{
			get
			{
				try
				{
					CertificateList2 _sbe = obj.GetHandlerSet();
					return _sbe != null ? new CertificateList(_sbe, true, 0) : null;
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxException(_sbe);
				}
			}
		}

		/// <summary>
		/// Setting null passes null down to the server object. A non-null value is passed down as
		/// the entry returned by its Unwrap.
		/// </summary>
		[Browsable(false)]
		[Description("The certificate to be used for signing.")]
		[Category("DCAuthWebServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Certificate SigningCertificate
		{
			get
			{
				try
				{
					CertificateEntry _sbe = obj.GetSigningCertificate();
					return _sbe != null ? new Certificate(_sbe) : null;
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetSigningCertificate(value != null ? value.Unwrap() : null);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		/// <summary>
		/// The designer persists this property only while a certificate is set. The check reads
		/// through the getter, so it calls the server object and can throw.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate()
		{
			return this.SigningCertificate != null;
		}

		/// <summary>
		/// The setter hands over the list's underlying object cast to CertificateList2. If that
		/// object has another type, the cast throws InvalidCastException, which the catch does not
		/// convert.
		/// </summary>
		[Browsable(false)]
		[Description("The signing certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("DCAuthWebServer")]
		public CertificateList SigningChain
		{
			get
			{
				try
				{
					CertificateList2 _sbe = obj.GetCertificates();
					return _sbe != null ? new CertificateList(_sbe, false, 0) : null;
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetCertificates(value != null ? (CertificateList2)value.GetUnderlyingObject() : null);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxException(_sbe);
				}
			}
		}

		/// <summary>
		/// Read-only. Each read wraps the server object's transport settings in a new
		/// SocketSettings.
		/// </summary>
		[Category("DCAuthWebServer")]
		[Description("Manages network connection settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Browsable(true)]
		public SocketSettings SocketSettings
		{
			get
			{
				try
				{
					SocketSettingsStore _sbe = obj.GetTransport();
					return _sbe != null ? new SocketSettings(_sbe) : null;
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings()
		{
			return false;
		}

		/// <summary>
		/// Follows the same get and set rules as SigningChain, but is backed by the server object's
		/// default handler list.
		/// </summary>
		[Browsable(false)]
		[Category("DCAuthWebServer")]
		[Description("The server's TLS certificates.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TLSServerChain
		{
			get
			{
				try
				{
					CertificateList2 _sbe = obj.GetDefaultHandlers();
					return _sbe != null ? new CertificateList(_sbe, false, 0) : null;
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetDefaultHandlers(value != null ? (CertificateList2)value.GetUnderlyingObject() : null);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxException(_sbe);
				}
			}
		}

		/// <summary>
		/// Read-only. Each read wraps the server object's TLS settings in a new TLSSettings, or
		/// returns null when there are none.
		/// </summary>
		[Category("DCAuthWebServer")]
		[Description("Manages TLS layer settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		public TLSSettings TLSSettings
		{
			get
			{
				try
				{
					TlsSettingsData _sbe = obj.GetTlsSettings();
					return _sbe != null ? new TLSSettings(_sbe) : null;
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings()
		{
			return false;
		}

		/// <summary>
		/// The setter passes the list's underlying UserCollection to the server object, and null is
		/// passed through as null. A wrong underlying type fails the cast with an exception the
		/// catch does not convert.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("DCAuthWebServer")]
		[Description("Provides a list of registered users.")]
		[Browsable(false)]
		public UserAccountList Users
		{
			get
			{
				try
				{
					UserCollection _sbe = obj.GetRequestHandler();
					return _sbe != null ? new UserAccountList(_sbe, false, 0) : null;
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetRequestHandler(value != null ? (UserCollection)value.GetUnderlyingObject() : null);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxException(_sbe);
				}
			}
		}

		/// <summary>
		/// Read-only view of obj.IsRunning(); the designer never serializes it.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[Category("DCAuthWebServer")]
		[ReadOnly(true)]
		[Description("Indicates whether the server is active and is listening to new connections.")]
		public bool Active
		{
			get
			{
				try
				{
					return obj.IsRunning();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		/// <summary>
		/// Empty by default. The value is stored on the server object exactly as given.
		/// </summary>
		[DefaultValue("")]
		[Description("Specifies the content of AllowOrigin header of the service reply.")]
		[Category("DCAuthWebServer")]
		[Browsable(true)]
		public string AllowOrigin
		{
			get
			{
				try
				{
					return obj.GetAllowedOrigin();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetAllowedOrigin(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		/// <summary>
		/// Stored on the server object as its server name. The default "SecureBlackbox" matches
		/// what the constructor sets.
		/// </summary>
		[Browsable(true)]
		[Category("DCAuthWebServer")]
		[Description("Specifies authentication realm for digest and NTLM authentication.")]
		[DefaultValue("SecureBlackbox")]
		public string AuthRealm
		{
			get
			{
				try
				{
					return obj.GetServerName();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetServerName(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		[Description("Defines allowed HTTP authentication types.")]
		[Browsable(true)]
		[Category("DCAuthWebServer")]
		[DefaultValue(0)]
		public int AuthTypes
		{
			get
			{
				try
				{
					return obj.GetKeepAliveTimeout();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetIdleTimeout(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		/// <summary>
		/// Read from GetListenPort, separately from Port, which reads GetConfiguredPort. Read-only
		/// and hidden from the designer.
		/// </summary>
		[Category("DCAuthWebServer")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0)]
		[Description("Indicates the bound listening port.")]
		[ReadOnly(true)]
		public int BoundPort
		{
			get
			{
				try
				{
					return obj.GetListenPort();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		/// <summary>
		/// Backed by the server object's dirty flag. The constructor sets it to false, which
		/// matches its DefaultValue.
		/// </summary>
		[DefaultValue(false)]
		[Description("Reserved.")]
		[Browsable(true)]
		[Category("DCAuthWebServer")]
		public bool FIPSMode
		{
			get
			{
				try
				{
					return obj.GetDirty();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetDirty(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		/// <summary>
		/// The 20000 default, in milliseconds, is 20 seconds.
		/// </summary>
		[Category("DCAuthWebServer")]
		[Browsable(true)]
		[DefaultValue(20000)]
		[Description("Specifies the handshake timeout in milliseconds.")]
		public int HandshakeTimeout
		{
			get
			{
				try
				{
					return obj.GetHandshakeTimeout();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetHandshakeTimeout(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		[Description("The host to bind the listening port to.")]
		[DefaultValue("")]
		[Category("DCAuthWebServer")]
		[Browsable(true)]
		public string Host
		{
			get
			{
				try
				{
					return obj.GetHost();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetHost(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		/// <summary>
		/// Stored on the server object as the PSK key id, alongside KeySecret. Both default to
		/// empty in the constructor.
		/// </summary>
		[Browsable(true)]
		[Description("Specifies the KeyID of the pre-shared authentication key.")]
		[Category("DCAuthWebServer")]
		[DefaultValue("")]
		public string KeyId
		{
			get
			{
				try
				{
					return obj.GetPskKeyId();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetPskKeyId(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		[Category("DCAuthWebServer")]
		[Browsable(true)]
		[Description("The pre-shared authentication key.")]
		[DefaultValue("")]
		public string KeySecret
		{
			get
			{
				try
				{
					return obj.GetPskKeySecret();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetPskKeySecret(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		/// <summary>
		/// Hidden from the designer and not set by the constructor, so its starting value is
		/// whatever the server object begins with.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0)]
		[Browsable(false)]
		[Category("DCAuthWebServer")]
		[Description("Specifies the policies to use when processing requests.")]
		public int Policies
		{
			get
			{
				try
				{
					return obj.GetSigningFlags();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetSigningFlags(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		[Browsable(true)]
		[Description("Specifies the port number to listen for connections on.")]
		[Category("DCAuthWebServer")]
		[DefaultValue(80)]
		public int Port
		{
			get
			{
				try
				{
					return obj.GetConfiguredPort();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetPort(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		/// <summary>
		/// The constructor sets both ends of the range, this one and PortRangeTo, to 0.
		/// </summary>
		[Description("Specifies the lower limit of the listening port range for incoming connections.")]
		[DefaultValue(0)]
		[Category("DCAuthWebServer")]
		[Browsable(true)]
		public int PortRangeFrom
		{
			get
			{
				try
				{
					return obj.GetPortRangeFrom();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetPortRangeFrom(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		[DefaultValue(0)]
		[Category("DCAuthWebServer")]
		[Browsable(true)]
		[Description("Specifies the upper limit of the listening port range for incoming connections.")]
		public int PortRangeTo
		{
			get
			{
				try
				{
					return obj.GetPortRangeTo();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetPortRangeTo(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		/// <summary>
		/// The 360000 default, in milliseconds, is 360 seconds, which is 6 minutes.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(360000)]
		[Description("Specifies the default session timeout value in milliseconds.")]
		[Category("DCAuthWebServer")]
		public int SessionTimeout
		{
			get
			{
				try
				{
					return obj.GetSessionTimeout();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetSessionTimeout(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		/// <summary>
		/// The default "/sign" matches the value the constructor sets.
		/// </summary>
		[Description("The signing service endpoint.")]
		[DefaultValue("/sign")]
		[Browsable(true)]
		[Category("DCAuthWebServer")]
		public string SignEndpoint
		{
			get
			{
				try
				{
					return obj.GetSignEndpoint();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetSignEndpoint(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		/// <summary>
		/// Stored on the server object as its storage URL. Empty by default.
		/// </summary>
		[Browsable(true)]
		[Category("DCAuthWebServer")]
		[DefaultValue("")]
		[Description("Specifies the signing certificate residing in an alternative location.")]
		public string StorageId
		{
			get
			{
				try
				{
					return obj.GetStorageUrl();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetStorageUrl(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		[Category("DCAuthWebServer")]
		[Browsable(true)]
		[Description("The address of the timestamping server.")]
		[DefaultValue("")]
		public string TimestampServer
		{
			get
			{
				try
				{
					return obj.GetTspUrl();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetTspUrl(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}

		[DefaultValue("secureblackbox")]
		[Browsable(true)]
		[Description("Specifies the web site name to use in the certificate.")]
		[Category("DCAuthWebServer")]
		public string WebsiteName
		{
			get
			{
				try
				{
					return obj.GetWebsiteName();
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
			set
			{
				try
				{
					obj.SetWebsiteName(value);
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					throw new SecureBlackboxDCAuthWebServerException(_sbe);
				}
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Like every public method below, it validates the runtime key on first use. A failing
		/// check throws and leaves rtk_pass false, so the next call tries again; after a success no
		/// further checks run. rtk can still be null here when no key was ever given.
		/// </summary>
		public void Cleanup()
		{
			if (!(rtk_pass))
			{
				RuntimeKeyStore.ValidateRuntimeKey(998, typeof(DCAuthWebServer), rtk);
				rtk_pass = true;
			}
				
			try
			{
				this.obj.ResetState4();
			}
			catch (SecureBlackboxErrorBase _sbe)
			{
				throw new SecureBlackboxDCAuthWebServerException(_sbe);
			}
		}

        static object httpCtx = null;

        /// <summary>
        /// The key check and the busy check run on the caller's thread, so their exceptions are
        /// thrown directly rather than through the returned Task.
        /// </summary>
        public System.Threading.Tasks.Task CleanupAsync()
		{
			if (!(rtk_pass))
			{
				RuntimeKeyStore.ValidateRuntimeKey(998, typeof(DCAuthWebServer), rtk);
				rtk_pass = true;
			}
		
			// Single-flight guard shared with StartAsync and StopAsync. Example: calling StopAsync
			// while StartAsync is pending throws InvalidOperationException naming 'StartAsync'.
			// Synchronous methods such as Cleanup ignore this marker.
			if (!(string.IsNullOrEmpty(asyncMethodName)))
            {
                throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            // Set before the task is created, so the marker is already in place when this method
            // returns.
            asyncMethodName = "CleanupAsync";

            // Runs on a task. Server errors are thrown into the Task only when no CleanupCompleted
            // handler is attached. Otherwise they are reported through CleanupCompleted, with an error
            // code and description, and an awaited task completes normally even on failure.
            return System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
				SecureBlackboxErrorBase e = null;

            	try
				{
					this.obj.ResetState4();
				    return;
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					e = _sbe;
					if (CleanupCompleted == null) throw new SecureBlackboxDCAuthWebServerException(_sbe);
				    return;
				}
				finally
                {
                    // Cleared before the completion event fires, on success and failure alike, so
                    // a CleanupCompleted handler may start another Async call.
                    asyncMethodName = "";
					if (this.CleanupCompleted != null)
					{
						DCAuthWebServerAsyncCompletedEventArgs args = new DCAuthWebServerAsyncCompletedEventArgs();
						if (e != null)
						{
							args._ErrorCode = e.GetErrorCode();
							args._Description = e.GetDescription();
						}
						// Runs on the task's thread. On success the args carry no error code or
						// description. If this handler throws, the returned task faults.
						this.CleanupCompleted(this, args);
					}
				}
            });
		}

		/// <summary>
		/// Passes configurationString to the server object and returns its answer, except for the
		/// one key handled locally below.
		/// </summary>
		public string Config(string configurationString)
		{
			if (!(rtk_pass))
			{
				RuntimeKeyStore.ValidateRuntimeKey(998, typeof(DCAuthWebServer), rtk);
				rtk_pass = true;
			}
			

			// The match is exact and case-sensitive. "NodeID" is answered from NodeInfo without
			// reaching the server object, while "nodeid" goes to HandleConfig. The key check has
			// already run by this point.
			if (configurationString == "NodeID")
			{
				return NodeInfo.NodeIdentity.GetNodeId();
			}
			
			try
			{
				return this.obj.HandleConfig(configurationString);
			}
			catch (SecureBlackboxErrorBase _sbe)
			{
				throw new SecureBlackboxDCAuthWebServerException(_sbe);
			}
		}

		/// <summary>
		/// Forwards the action id and its parameters unchanged and returns the server object's
		/// reply.
		/// </summary>
		public string DoAction(string actionID, string actionParams)
		{
			if (!(rtk_pass))
			{
				RuntimeKeyStore.ValidateRuntimeKey(998, typeof(DCAuthWebServer), rtk);
				rtk_pass = true;
			}
				
			try
			{
				return this.obj.DoAction(actionID, actionParams);
			}
			catch (SecureBlackboxErrorBase _sbe)
			{
				throw new SecureBlackboxDCAuthWebServerException(_sbe);
			}
		}

		/// <summary>
		/// Forwards connectionId and forced unchanged to UpdateConnection.
		/// </summary>
		public void DropClient(long connectionId, bool forced)
		{
			if (!(rtk_pass))
			{
				RuntimeKeyStore.ValidateRuntimeKey(998, typeof(DCAuthWebServer), rtk);
				rtk_pass = true;
			}
				
			try
			{
				this.obj.UpdateConnection(connectionId, forced);
			}
			catch (SecureBlackboxErrorBase _sbe)
			{
				throw new SecureBlackboxDCAuthWebServerException(_sbe);
			}
		}

		/// <summary>
		/// Returns the string produced by the server object's GetServerBanner.
		/// </summary>
		public string ListClients()
		{
			if (!(rtk_pass))
			{
				RuntimeKeyStore.ValidateRuntimeKey(998, typeof(DCAuthWebServer), rtk);
				rtk_pass = true;
			}
				
			try
			{
				return this.obj.GetServerBanner();
			}
			catch (SecureBlackboxErrorBase _sbe)
			{
				throw new SecureBlackboxDCAuthWebServerException(_sbe);
			}
		}

		/// <summary>
		/// Forwards connectionId to the server object's ResetConnection.
		/// </summary>
		public void PinClient(long connectionId)
		{
			if (!(rtk_pass))
			{
				RuntimeKeyStore.ValidateRuntimeKey(998, typeof(DCAuthWebServer), rtk);
				rtk_pass = true;
			}
				
			try
			{
				this.obj.ResetConnection(connectionId);
			}
			catch (SecureBlackboxErrorBase _sbe)
			{
				throw new SecureBlackboxDCAuthWebServerException(_sbe);
			}
		}

		/// <summary>
		/// Calls the server object's Reset on the calling thread. Failures come out as
		/// SecureBlackboxDCAuthWebServerException.
		/// </summary>
		public void Reset()
		{
			if (!(rtk_pass))
			{
				RuntimeKeyStore.ValidateRuntimeKey(998, typeof(DCAuthWebServer), rtk);
				rtk_pass = true;
			}
				
			try
			{
				this.obj.Reset();
			}
			catch (SecureBlackboxErrorBase _sbe)
			{
				throw new SecureBlackboxDCAuthWebServerException(_sbe);
			}
		}

		/// <summary>
		/// Calls StartServer2 on the calling thread. It does not look at the async marker, so it
		/// can run while an Async call is pending.
		/// </summary>
		public void Start()
		{
			if (!(rtk_pass))
			{
				RuntimeKeyStore.ValidateRuntimeKey(998, typeof(DCAuthWebServer), rtk);
				rtk_pass = true;
			}
				
			try
			{
				this.obj.StartServer2();
			}
			catch (SecureBlackboxErrorBase _sbe)
			{
				throw new SecureBlackboxDCAuthWebServerException(_sbe);
			}
		}

		/// <summary>
		/// Same single-flight rule and error reporting as CleanupAsync. The outcome arrives through
		/// StartCompleted, not through the returned Task, when that handler is attached.
		/// </summary>
		public System.Threading.Tasks.Task StartAsync()
		{
			if (!(rtk_pass))
			{
				RuntimeKeyStore.ValidateRuntimeKey(998, typeof(DCAuthWebServer), rtk);
				rtk_pass = true;
			}
		
			if (!(string.IsNullOrEmpty(asyncMethodName)))
            {
                throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "StartAsync";

            // Runs StartServer2 on a task. This method returns once the task is queued, not when
            // the server has started.
            return System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
				SecureBlackboxErrorBase e = null;

            	try
				{
					this.obj.StartServer2();
				    return;
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					e = _sbe;
					if (StartCompleted == null) throw new SecureBlackboxDCAuthWebServerException(_sbe);
				    return;
				}
				finally
                {
                    // Cleared before StartCompleted fires, so that handler may call StopAsync
                    // without hitting the busy check.
                    asyncMethodName = "";
					if (this.StartCompleted != null)
					{
						DCAuthWebServerAsyncCompletedEventArgs args = new DCAuthWebServerAsyncCompletedEventArgs();
						if (e != null)
						{
							args._ErrorCode = e.GetErrorCode();
							args._Description = e.GetDescription();
						}
						this.StartCompleted(this, args);
					}
				}
            });
		}

		/// <summary>
		/// Synchronous counterpart of StopAsync around StopServer2. It does not look at the async
		/// marker.
		/// </summary>
		public void Stop()
		{
			if (!(rtk_pass))
			{
				RuntimeKeyStore.ValidateRuntimeKey(998, typeof(DCAuthWebServer), rtk);
				rtk_pass = true;
			}
				
			try
			{
				this.obj.StopServer2();
			}
			catch (SecureBlackboxErrorBase _sbe)
			{
				throw new SecureBlackboxDCAuthWebServerException(_sbe);
			}
		}

		/// <summary>
		/// Mirrors StartAsync around StopServer2. Without a StopCompleted handler, a server error
		/// faults the task with SecureBlackboxDCAuthWebServerException. With one, the task
		/// completes normally and the handler receives the error's code and description.
		/// </summary>
		public System.Threading.Tasks.Task StopAsync()
		{
			if (!(rtk_pass))
			{
				RuntimeKeyStore.ValidateRuntimeKey(998, typeof(DCAuthWebServer), rtk);
				rtk_pass = true;
			}
		
			// Rejects the call when any of the three Async methods is still pending, whichever one
			// it was.
			if (!(string.IsNullOrEmpty(asyncMethodName)))
            {
                throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "StopAsync";

            return System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
				SecureBlackboxErrorBase e = null;

            	try
				{
					this.obj.StopServer2();
				    return;
				}
				catch (SecureBlackboxErrorBase _sbe)
				{
					e = _sbe;
					if (StopCompleted == null) throw new SecureBlackboxDCAuthWebServerException(_sbe);
				    return;
				}
				finally
                {
                    // Reset in finally, so a failed stop does not leave the component locked
                    // against later Async calls.
                    asyncMethodName = "";
					if (this.StopCompleted != null)
					{
						DCAuthWebServerAsyncCompletedEventArgs args = new DCAuthWebServerAsyncCompletedEventArgs();
						if (e != null)
						{
							args._ErrorCode = e.GetErrorCode();
							args._Description = e.GetDescription();
						}
						this.StopCompleted(this, args);
					}
				}
            });
		}


		#endregion
		#region Event Args/Handler Types
	
		/// <summary>
		/// One delegate per event. Each takes this component as sender and its own args type, which
		/// the matching Fire method fills.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, DCAuthWebServerSupercoreInterceptEventArgs e);
	
		public delegate void OnAcceptHandler(object sender, DCAuthWebServerAcceptEventArgs e);

		public delegate void OnAuthAttemptHandler(object sender, DCAuthWebServerAuthAttemptEventArgs e);

		public delegate void OnConnectHandler(object sender, DCAuthWebServerConnectEventArgs e);

		public delegate void OnCustomParametersReceivedHandler(object sender, DCAuthWebServerCustomParametersReceivedEventArgs e);

		public delegate void OnDisconnectHandler(object sender, DCAuthWebServerDisconnectEventArgs e);

		public delegate void OnErrorHandler(object sender, DCAuthWebServerErrorEventArgs e);

		public delegate void OnExternalSignHandler(object sender, DCAuthWebServerExternalSignEventArgs e);

		public delegate void OnKeySecretNeededHandler(object sender, DCAuthWebServerKeySecretNeededEventArgs e);

		public delegate void OnLogHandler(object sender, DCAuthWebServerLogEventArgs e);

		public delegate void OnNotificationHandler(object sender, DCAuthWebServerNotificationEventArgs e);

		public delegate void OnParameterReceivedHandler(object sender, DCAuthWebServerParameterReceivedEventArgs e);

		public delegate void OnPasswordNeededHandler(object sender, DCAuthWebServerPasswordNeededEventArgs e);

		public delegate void OnReadOptionHandler(object sender, DCAuthWebServerReadOptionEventArgs e);

		public delegate void OnSelectCertHandler(object sender, DCAuthWebServerSelectCertEventArgs e);

		public delegate void OnSignRequestHandler(object sender, DCAuthWebServerSignRequestEventArgs e);

		public delegate void OnSignRequestCompletedHandler(object sender, DCAuthWebServerSignRequestCompletedEventArgs e);

		public delegate void OnTimestampRequestHandler(object sender, DCAuthWebServerTimestampRequestEventArgs e);

		public delegate void OnTLSCertValidateHandler(object sender, DCAuthWebServerTLSCertValidateEventArgs e);

		public delegate void OnTLSEstablishedHandler(object sender, DCAuthWebServerTLSEstablishedEventArgs e);

		public delegate void OnTLSHandshakeHandler(object sender, DCAuthWebServerTLSHandshakeEventArgs e);

		public delegate void OnTLSPSKHandler(object sender, DCAuthWebServerTLSPSKEventArgs e);

		public delegate void OnTLSShutdownHandler(object sender, DCAuthWebServerTLSShutdownEventArgs e);

		public delegate void OnWriteOptionHandler(object sender, DCAuthWebServerWriteOptionEventArgs e);

		/// <summary>
		/// The three completion delegates share DCAuthWebServerAsyncCompletedEventArgs, whose error
		/// fields stay unset when the call succeeded.
		/// </summary>
		public delegate void OnCleanupCompletedHandler(object sender, DCAuthWebServerAsyncCompletedEventArgs e);

		public delegate void OnStartCompletedHandler(object sender, DCAuthWebServerAsyncCompletedEventArgs e);

		public delegate void OnStopCompletedHandler(object sender, DCAuthWebServerAsyncCompletedEventArgs e);
		
		#endregion
	}
}
