using nsoftware.BribeNex;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;

using CertificateTools;
using Asn1Support;

 namespace nsoftware.IPWorks {
/// <summary>gRPC client for making calls to gRPC servers.</summary>
///<remarks>
///The gRPC component is designed to handle gRPC communication with a gRPC server.
///The client component can be configured via the Authorization and OtherHeaders properties.
///
///The gRPC component can add Protobuf messages to the request using the MessageData/MessageDataB properties. These properties accept raw data that
///the component will not format. This means that the data supplied is expected to already be in Protobuf format.
///
///<i>Example:
///
///grpc1.MessageData = data;<br>
///grpc1.Post("http://localhost:50051/keywords");</i>
///
///The component also provides several methods for reading and writing Protobufs:
///
///<ul><li>BeginReadMessage
///</li><li>ReadFieldNumber
///</li><li>ReadDouble
///</li><li>ReadFloat
///</li><li>ReadInt32
///</li><li>ReadInt64
///</li><li>ReadString
///</li><li>ReadSint32
///</li><li>ReadSint64
///</li><li>ReadBytes
///</li><li>ReadBool
///</li><li>ReadFixed32
///</li><li>ReadFixed64
///</li><li>ReadSkip
///</li></ul>
///and
///
///<ul><li>BeginWriteMessage
///</li><li>WriteDouble
///</li><li>WriteFloat
///</li><li>WriteInt32
///</li><li>WriteInt64
///</li><li>WriteString
///</li><li>WriteSint32
///</li><li>WriteSint64
///</li><li>WriteBytes
///</li><li>WriteBool
///</li><li>WriteFixed32
///</li><li>WriteFixed64
///</li></ul>
///
///<i>Example (parsing a received gRPC message from the gRPC component itself):
///
///Console.Write("Result(s): ");<br>
///string data;<br>
///while(grpc1.ReadFieldNumber() > 0){<br>
///    if(grpc1.ReadFieldNumber() == 1){<br>
///        data = grpc1.ReadString();<br>
///        Console.Write(data);<br>
///    }<br>
///}<br>
///Console.WriteLine();</i>
///<br/><br/>
///</remarks>
[DefaultEvent("OnTransfer")]
[LicenseProvider(typeof(IPWorks.GRPCExtraValues))]
public class GRPC : System.ComponentModel.Component, IMessageEventListener, ISslEventListener {
	private GrpcConnection obj;
	/// <summary>
	/// Shared with the connection, which receives it in the constructor, and used as the lock in
	/// InvokeEvent.
	/// </summary>
	private object syncObj;
	
	private static object httpCtx = null;
	private static object GetHttpContext() {
		try {
			// Any failure while looking up the context counts as no context. That selects the
			// plain Validate path in the constructor.
			return httpCtx ?? GetHttpContextBase();
		} catch {
			return null;
		}
	}
	private static object GetHttpContextBase() { return null; }
	
	private string rtk;
	private bool rtk_pass;

	// License validation.
	private static readonly object licenseManagerLock = new Object();
	private System.ComponentModel.License lob;

	/// <summary>
	/// While this is null, every event handler runs on the thread that raises the event.
	/// </summary>
	private System.Threading.SynchronizationContext invoker;

	// The class constructors.
	public GRPC()
			: this(null, null) {}
	public GRPC(string rtk)
			: this(null, rtk) {}
	public GRPC(System.ComponentModel.IContainer container)
			: this(container, null) {}
	public GRPC(System.ComponentModel.IContainer container, string rtk) {
		// The component joins the container before anything else, so the container owns it and
		// will dispose it even if the setup or licence check below throws.
		if (container != null) container.Add(this);
		// These defaults mirror the DefaultValue attributes on the matching properties, for
		// example Timeout 60, GRPCTimeout 0 and FollowRedirects frNever. The designer compares
		// against those attributes when deciding what to persist, so both must change together. A
		// NativeException in this block is discarded, and any setters after the failing one are
		// skipped.
		try {
			syncObj = new object();
			obj = new GrpcConnection(this, syncObj);
			obj.SetProductName("IPWorks");
			// The same build number appears in About and in the BuildInfo answer of Config. All
			// three change together.
			obj.SetBuildNumber("9785");
			obj.SetAuthorization("");
			obj.SetFollowRedirects((int) IPWorks.GRPCFollowRedirects.frNever);
			obj.SetTimeout(0);
			// The message starts as an empty array rather than null.
			obj.SetMessageBytes(new byte[0]);
			obj.SetSslProvider((int) IPWorks.GRPCSSLProviders.sslpAutomatic);
			obj.SetComponentTimeout(60);
			obj.SetTransferredDataLimit(0L);
			obj.SetUrl("");
			obj.SetXPath("");
		} catch(NativeException) {}
		
		// A key passed to the constructor is checked now, before any method runs. Once it passes,
		// the RTKCheck in each method does no further work.
		if (rtk != null) {
			this.rtk = rtk;
			RTKCheck();
		} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
			// The licence context is process-wide, so the swap is serialised on the LicenseManager
			// type. The previous context is put back in finally, whether or not Validate throws.
			lock (typeof (System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext savedLicenseContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
							System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
							// LockContext stops other code from replacing the context while
							// Validate runs. The UnlockContext in finally must be given the same
							// lock object.
							System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.Validate(typeof(GRPC), this);
					}
					catch (System.Exception) {
							return;
					}
					finally {
							System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.CurrentContext = savedLicenseContext;
					}
			}
		}
		else lob = System.ComponentModel.LicenseManager.Validate(typeof(GRPC), this);
	}

	[
	ParenthesizePropertyName(true),
	Editor("nsoftware.IPWorks.AboutGRPCTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"),
	Description("Information about the component. Click to visit the product web page."),
	DefaultValue("IPWorks 2026 - www.nsoftware.com")
	]
	public string About {
		// The setter discards the value so the designer can assign the persisted value without
		// error. The getter always returns the fixed string.
		get { return "IPWorks 2026 [Build 9785]"; }
		set { }
	}

	/// <summary>Runtime license key (derived automatically from the development license).</summary>
	[
    Category("GRPC"), 
    Description("Runtime license key (derived automatically from the development license)."), 
    DefaultValue(""),
    Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
	]
	public string RuntimeLicense {
		get {
      // A non-empty cached key is returned as is. Otherwise a key is looked up and any failure is
      // ignored, so the result is an empty string rather than null.
      if (rtk != null && rtk.Length > 0) return rtk;
      try { int cfgError = 0; rtk = LicenseHelper.GetRuntimeLicense(35,typeof(GRPC),ref cfgError); } catch (Exception) {}
      return (rtk != null ? rtk : "");
    }
		set {
      // null and "" leave the stored key unchanged.
      if (value != null && value.Length > 0) rtk = value;
      // "-" clears the key. It is first stored by the line above, then replaced with null here, so
      // the next read looks a key up again.
      if (value == "-") rtk = null;
    }
	}

  /// <summary>
  /// Validates the runtime key at most once per instance. rtk_pass is set only after validation
  /// returns, so a validation that throws is tried again on the next call.
  /// </summary>
  private void RTKCheck()
	{
		if (!rtk_pass)
		{
			LicenseHelper.ValidateRuntimeLicense(35,typeof(GRPC),this.rtk);
			rtk_pass = true;
		}
	}
	/// <summary>
	/// lob is set to null after disposal so a repeated Dispose does not release the licence twice.
	/// </summary>
	private void MyDispose()
	{
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
        if (obj != null) {
          obj.Dispose();
        }
	}


	protected override void Dispose(bool disposing) {
		try {
			// base.Dispose runs in finally, so removal from the container still happens if
			// releasing the licence or the connection throws.
			MyDispose();
		} finally {
			base.Dispose(disposing);
		}
	}

	/// <summary>Fired immediately after a connection completes (or fails).</summary>
	[Description("Fired immediately after a connection completes (or fails).")]
	public event OnConnectedHandler OnConnected;
	public delegate void OnConnectedHandler(object sender, GRPCConnectedEventArgs e);
	/// <summary>This event is fired to signal immediate progress.</summary>
	/// <param name="statusCode">An integer specifying the status code from the connection.</param>
	/// <param name="description">(optional) A text description that may accompany <i>StatusCode</i>.</param>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public void FireConnected(int statusCode, string description) {
		// With no subscriber the method returns before building arguments or asking the connection
		// for its charset.
		if (OnConnected == null) return;
		GRPCConnectedEventArgs e = new GRPCConnectedEventArgs();
		e.Charset = obj.GetCharset();
		e._StatusCode = statusCode;
		e._Description = description;
		try {
		// Handlers are marshalled only when an invoker is set and the caller is on a different
		// synchronization context. Otherwise they run inline on the raising thread.
		if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
			InvokeEvent(OnConnected, e);
		}
		else
			OnConnected(this, e);
		} catch (Exception __ex) {
			// A handler exception does not escape into the connection's call. It is wrapped with
			// code -1, reported through OnError, and left with the connection as a pending
			// exception.
			NativeException ex = new NativeException(__ex, -1, "An unhandled error occurred in the Connected event handler: " + __ex.Message);
			ReportEventError(ex);
			obj.SetPendingException(ex);
		}
	}

	/// <summary>Fired to indicate changes in the connection state.</summary>
	[Description("Fired to indicate changes in the connection state.")]
	public event OnConnectionStatusHandler OnConnectionStatus;
	public delegate void OnConnectionStatusHandler(object sender, GRPCConnectionStatusEventArgs e);
	/// <summary>Shows the progress of the secure connection.</summary>
	/// <param name="connectionEvent">The current connection event.</param>
	/// <param name="statusCode">A code indicating the connection status.</param>
	/// <param name="description">Text description of the current connection event.</param>
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
		if (OnConnectionStatus == null) return;
		GRPCConnectionStatusEventArgs e = new GRPCConnectionStatusEventArgs();
		e.Charset = obj.GetCharset();
		e._ConnectionEvent = connectionEvent;
		e._StatusCode = statusCode;
		e._Description = description;
		try {
		if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
			InvokeEvent(OnConnectionStatus, e);
		}
		else
			OnConnectionStatus(this, e);
		} catch (Exception __ex) {
			NativeException ex = new NativeException(__ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + __ex.Message);
			ReportEventError(ex);
			obj.SetPendingException(ex);
		}
	}

	/// <summary>Fired when a connection is closed.</summary>
	[Description("Fired when a connection is closed.")]
	public event OnDisconnectedHandler OnDisconnected;
	public delegate void OnDisconnectedHandler(object sender, GRPCDisconnectedEventArgs e);
	/// <summary>This event is fired when a connection is closed.</summary>
	/// <param name="statusCode">An integer value indicating the cause of the event.</param>
	/// <param name="description">Text describing the meaning of the integer in the <i>StatusCode</i> argument.</param>
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public void FireDisconnected(int statusCode, string description) {
		if (OnDisconnected == null) return;
		GRPCDisconnectedEventArgs e = new GRPCDisconnectedEventArgs();
		e.Charset = obj.GetCharset();
		e._StatusCode = statusCode;
		e._Description = description;
		try {
		if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
			InvokeEvent(OnDisconnected, e);
		}
		else
			OnDisconnected(this, e);
		} catch (Exception __ex) {
			NativeException ex = new NativeException(__ex, -1, "An unhandled error occurred in the Disconnected event handler: " + __ex.Message);
			ReportEventError(ex);
			obj.SetPendingException(ex);
		}
	}

	/// <summary>Fired when a document finishes transferring.</summary>
	[Description("Fired when a document finishes transferring.")]
	public event OnEndTransferHandler OnEndTransfer;
	public delegate void OnEndTransferHandler(object sender, GRPCEndTransferEventArgs e);
	/// <summary>This event is fired when a document completes transfer (i.e. when it is fully posted or read).</summary>
	/// <param name="direction">If 0 (Get) the document was fully read. If 1 (Post) the document was fully posted.</param>
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public void FireEndTransfer(int direction) {
		if (OnEndTransfer == null) return;
		GRPCEndTransferEventArgs e = new GRPCEndTransferEventArgs();
		e.Charset = obj.GetCharset();
		e._Direction = direction;
		try {
		if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
			InvokeEvent(OnEndTransfer, e);
		}
		else
			OnEndTransfer(this, e);
		} catch (Exception __ex) {
			NativeException ex = new NativeException(__ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + __ex.Message);
			ReportEventError(ex);
			obj.SetPendingException(ex);
		}
	}

	/// <summary>Fired when information is available about errors during data delivery.</summary>
	[Description("Fired when information is available about errors during data delivery.")]
	public event OnErrorHandler OnError;
	public delegate void OnErrorHandler(object sender, GRPCErrorEventArgs e);
	/// <summary>Fired when information is available about errors during data delivery.</summary>
	/// <param name="errorCode">An error code sent by the server.</param>
	/// <param name="description">A text description of the error.</param>
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public void FireError(int errorCode, string description) {
		if (OnError == null) return;
		GRPCErrorEventArgs e = new GRPCErrorEventArgs();
		e.Charset = obj.GetCharset();
		e._ErrorCode = errorCode;
		e._Description = description;
		try {
		if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
			InvokeEvent(OnError, e);
		}
		else
			OnError(this, e);
		} catch (Exception __ex) {
			NativeException ex = new NativeException(__ex, -1, "An unhandled error occurred in the Error event handler: " + __ex.Message);
			// ReportEventError is not called here because it would raise OnError again, and
			// OnError is the handler that has just thrown.
			obj.SetPendingException(ex);
		}
	}

	/// <summary>Fired once for each log message.</summary>
	[Description("Fired once for each log message.")]
	public event OnLogHandler OnLog;
	public delegate void OnLogHandler(object sender, GRPCLogEventArgs e);
	/// <summary>This event fires once for each log message.</summary>
	/// <param name="logLevel">The level of the log message.</param>
	/// <param name="message">One line of a log message.</param>
	/// <param name="logType">The type of message being logged.</param>
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public void FireLog(int logLevel, string message, string logType) {
		if (OnLog == null) return;
		GRPCLogEventArgs e = new GRPCLogEventArgs();
		e.Charset = obj.GetCharset();
		e._LogLevel = logLevel;
		e._Message = message;
		e._LogType = logType;
		try {
		if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
			InvokeEvent(OnLog, e);
		}
		else
			OnLog(this, e);
		} catch (Exception __ex) {
			NativeException ex = new NativeException(__ex, -1, "An unhandled error occurred in the Log event handler: " + __ex.Message);
			ReportEventError(ex);
			obj.SetPendingException(ex);
		}
	}

	/// <summary>This event fires when a message response is sent by the server.</summary>
	[Description("This event fires when a message response is sent by the server.")]
	public event OnMessageInHandler OnMessageIn;
	public delegate void OnMessageInHandler(object sender, GRPCMessageInEventArgs e);
	/// <summary>This event fires when a message response is sent by the server.</summary>
	/// <param name="compressed">Whether the message is compressed.</param>
	/// <param name="messageLength">The length of the next message in the payload</param>
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public void FireMessageIn(bool compressed, int messageLength) {
		if (OnMessageIn == null) return;
		GRPCMessageInEventArgs e = new GRPCMessageInEventArgs();
		e.Charset = obj.GetCharset();
		e._Compressed = compressed;
		e._MessageLength = messageLength;
		try {
		if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
			InvokeEvent(OnMessageIn, e);
		}
		else
			OnMessageIn(this, e);
		} catch (Exception __ex) {
			NativeException ex = new NativeException(__ex, -1, "An unhandled error occurred in the MessageIn event handler: " + __ex.Message);
			ReportEventError(ex);
			obj.SetPendingException(ex);
		}
	}

	/// <summary>Fired when a redirection is received from the server.</summary>
	[Description("Fired when a redirection is received from the server.")]
	public event OnRedirectHandler OnRedirect;
	public delegate void OnRedirectHandler(object sender, GRPCRedirectEventArgs e);
	/// <summary>Fires when an HTTP redirection is received from the server.</summary>
	/// <param name="location">The URL requested by the server.</param>
	/// <param name="accept">Whether to follow the redirection.</param>
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public void FireRedirect(string location, bool[] accept) {
		// accept is a one-element array used as an in/out flag. With no subscriber the method
		// returns here and accept[0] keeps the value the caller put in.
		if (OnRedirect == null) return;
		GRPCRedirectEventArgs e = new GRPCRedirectEventArgs();
		e.Charset = obj.GetCharset();
		e._Location = location;
		// The handler sees the caller's current choice and may change it through e.Accept.
		e._Accept = accept[0];
		try {
		if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
			InvokeEvent(OnRedirect, e);
		}
		else
			OnRedirect(this, e);
		} catch (Exception __ex) {
			NativeException ex = new NativeException(__ex, -1, "An unhandled error occurred in the Redirect event handler: " + __ex.Message);
			ReportEventError(ex);
			obj.SetPendingException(ex);
		}
		// This copy-back sits after the catch, so it also runs when the handler threw. In that
		// case it writes back whatever e.Accept held at the moment of failure.
		accept[0] = e._Accept;
	}

	/// <summary>Fired after the server presents its certificate to the client.</summary>
	[Description("Fired after the server presents its certificate to the client.")]
	public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
	public delegate void OnSSLServerAuthenticationHandler(object sender, GRPCSSLServerAuthenticationEventArgs e);
	/// <summary>Information about the server's certificate and an option to accept or terminate the connection.</summary>
	/// <param name="certEncoded">The text of the certificate in PEM format.</param>
	/// <param name="certSubject">The subject of the certificate used for authentication.</param>
	/// <param name="certIssuer">The issuer of the certificate.</param>
	/// <param name="status">The status of the certificate.</param>
	/// <param name="accept">Whether the server should continue handshaking or not.</param>
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
		// accept works as in FireRedirect: unchanged when nobody subscribes, otherwise taken from
		// e.Accept after the handler.
		if (OnSSLServerAuthentication == null) return;
		GRPCSSLServerAuthenticationEventArgs e = new GRPCSSLServerAuthenticationEventArgs();
		e.Charset = obj.GetCharset();
		e._CertEncodedB = certEncoded;
		e._CertSubject = certSubject;
		e._CertIssuer = certIssuer;
		e._Status = status;
		e._Accept = accept[0];
		try {
		if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
			InvokeEvent(OnSSLServerAuthentication, e);
		}
		else
			OnSSLServerAuthentication(this, e);
		} catch (Exception __ex) {
			NativeException ex = new NativeException(__ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + __ex.Message);
			ReportEventError(ex);
			obj.SetPendingException(ex);
		}
		// Runs even when the handler threw, as in FireRedirect.
		accept[0] = e._Accept;
	}

	/// <summary>Fired when secure connection progress messages are available.</summary>
	[Description("Fired when secure connection progress messages are available.")]
	public event OnSSLStatusHandler OnSSLStatus;
	public delegate void OnSSLStatusHandler(object sender, GRPCSSLStatusEventArgs e);
	/// <summary>Shows the progress of the secure connection.</summary>
	/// <param name="message">The secure connection message.</param>
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public void FireSSLStatus(string message) {
		if (OnSSLStatus == null) return;
		GRPCSSLStatusEventArgs e = new GRPCSSLStatusEventArgs();
		e.Charset = obj.GetCharset();
		e._Message = message;
		try {
		if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
			InvokeEvent(OnSSLStatus, e);
		}
		else
			OnSSLStatus(this, e);
		} catch (Exception __ex) {
			NativeException ex = new NativeException(__ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + __ex.Message);
			ReportEventError(ex);
			obj.SetPendingException(ex);
		}
	}

	/// <summary>Fired when a document starts transferring (after the headers).</summary>
	[Description("Fired when a document starts transferring (after the headers).")]
	public event OnStartTransferHandler OnStartTransfer;
	public delegate void OnStartTransferHandler(object sender, GRPCStartTransferEventArgs e);
	/// <summary>This event is fired when a document starts transferring (after the headers).</summary>
	/// <param name="direction">If 0 (Get) the document will be read. If 1 (Post) the document will be posted.</param>
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public void FireStartTransfer(int direction) {
		if (OnStartTransfer == null) return;
		GRPCStartTransferEventArgs e = new GRPCStartTransferEventArgs();
		e.Charset = obj.GetCharset();
		e._Direction = direction;
		try {
		if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
			InvokeEvent(OnStartTransfer, e);
		}
		else
			OnStartTransfer(this, e);
		} catch (Exception __ex) {
			NativeException ex = new NativeException(__ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + __ex.Message);
			ReportEventError(ex);
			obj.SetPendingException(ex);
		}
	}

	/// <summary>Fired when the HTTP status line is received from the server.</summary>
	[Description("Fired when the HTTP status line is received from the server.")]
	public event OnStatusHandler OnStatus;
	public delegate void OnStatusHandler(object sender, GRPCStatusEventArgs e);
	/// <summary>This event is fired when the HTTP status is received from the server.</summary>
	/// <param name="HTTPVersion">The version of HTTP being used by the server.</param>
	/// <param name="statusCode">A numeric code from the server signifying the HTTP status of the request.</param>
	/// <param name="description">A text description accompanying the status code.</param>
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public void FireStatus(string HTTPVersion, int statusCode, string description) {
		if (OnStatus == null) return;
		GRPCStatusEventArgs e = new GRPCStatusEventArgs();
		e.Charset = obj.GetCharset();
		e._HTTPVersion = HTTPVersion;
		e._StatusCode = statusCode;
		e._Description = description;
		try {
		if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
			InvokeEvent(OnStatus, e);
		}
		else
			OnStatus(this, e);
		} catch (Exception __ex) {
			NativeException ex = new NativeException(__ex, -1, "An unhandled error occurred in the Status event handler: " + __ex.Message);
			ReportEventError(ex);
			obj.SetPendingException(ex);
		}
	}

	/// <summary>Fired while a document transfers (delivers document).</summary>
	[Description("Fired while a document transfers (delivers document).")]
	public event OnTransferHandler OnTransfer;
	public delegate void OnTransferHandler(object sender, GRPCTransferEventArgs e);
	/// <summary>This event is fired while the component is reading or posting and can be used to track the progress of the transfer.</summary>
	/// <param name="direction">If 0 (Get) data is read. If 1 (Post) the data is being sent.</param>
	/// <param name="bytesTransferred">The number of bytes transferred thus far in the operation.</param>
	/// <param name="percentDone">Indicates what percent of the transfer has been completed.</param>
	/// <param name="text">A portion of the data sent or received.</param>
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
		if (OnTransfer == null) return;
		GRPCTransferEventArgs e = new GRPCTransferEventArgs();
		e.Charset = obj.GetCharset();
		e._Direction = direction;
		e._BytesTransferred = bytesTransferred;
		e._PercentDone = percentDone;
		e._TextB = text;
		try {
		if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
			InvokeEvent(OnTransfer, e);
		}
		else
			OnTransfer(this, e);
		} catch (Exception __ex) {
			NativeException ex = new NativeException(__ex, -1, "An unhandled error occurred in the Transfer event handler: " + __ex.Message);
			ReportEventError(ex);
			obj.SetPendingException(ex);
		}
	}

	/// <summary>
	/// Raises OnError directly on the current thread, without InvokeEvent and without a try. If
	/// that handler throws, the exception leaves the caller's catch block before
	/// SetPendingException runs.
	/// </summary>
	private void ReportEventError(NativeException ce) {
		if (OnError != null) {
				GRPCErrorEventArgs e = new GRPCErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetDescription();
				OnError(this, e);
		}
	}

	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	[DefaultValue(null)]
	[Browsable(true)]
    public System.Threading.SynchronizationContext InvokeThrough {
        // Both accessors throw on this target, so reading the property fails just as writing it
        // does.
        get {
        	throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "GRPC");
        }

        set {
        	throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "GRPC");
        }
    }
/// <summary>
/// Invokes the event handler but respects the blocking flag that is set by the component
/// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    // The whole post-and-wait runs under syncObj, the same object handed to the connection in the
    // constructor.
    lock(syncObj) {
	    bool finished = false;
	    System.Exception handlerError = null;
	    // The handler runs on the invoker's context. finished is set in finally so the wait below
	    // ends even when the handler throws. That exception is kept and rethrown on this
	    // thread after the wait.
	    invoker.Post(delegate(object obj) { 
	    	try {
		    	onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
		    }
		    catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
		    finally {
		    	finished = true;
		    }
	    }, 
	    null);
	    
	    while (!finished) ThreadWaiter.Wait(syncObj, 10);
	    if (handlerError != null) throw handlerError;
	}
    }
    
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
    // Both directions go straight to the connection; this class keeps no copy.
    get { return obj.GetSyncRoot();}
    set {obj.SetSyncRoot(value);}
    }

	/// <summary>This is the authorization string to be sent to the server.</summary>
	[
    Category("GRPC"), 
    Description("This is the authorization string to be sent to the server."), 
    DefaultValue(""),
	Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
    ]
	public string Authorization {
		// Each property wraps a NativeException from the connection in IPWorksException tagged
		// "GRPC". Callers therefore see one exception type for connection errors.
		get {
				try {
					return obj.GetAuthorization();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
		set {
				try {
					obj.SetAuthorization(value);
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>This property shows whether the component is connected.</summary>
	[
    Category("GRPC"), 
    Description("This property shows whether the component is connected."), 
    DefaultValue(false),
    ReadOnly(true),
    Browsable(false),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
	public bool Connected {
		get {
			try {
				return obj.IsOpen();
			} catch(NativeException e) {
				throw new IPWorksException(e, "GRPC");
			}
		}
	}

	/// <summary>A set of properties related to firewall access.</summary>
	[
	Category("GRPC"), 
	Description("A set of properties related to firewall access."), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
	, Browsable(true)]
	public Firewall Firewall {
		get {
				try {
					FirewallSettings retVal = obj.GetFirewall();
					// A new wrapper is made on every read. The result is null when the connection
					// has no settings.
					return (retVal != null) ? new Firewall(retVal) : null;
				} catch(NativeException e) {
				throw new IPWorksException(e, "GRPC");
			}
		}
		set {
				try {
					// A null value is passed to the connection as null.
					obj.SetFirewall(value != null ? value.Unwrap() : null);
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	private bool ShouldSerializeFirewall() {
		// The designer persists Firewall only when a value is present.
		return this.Firewall != null;
	}

	/// <summary>This property determines what happens when the server issues a redirect.</summary>
	[
    Category("GRPC"), 
    Description("This property determines what happens when the server issues a redirect."), 
    DefaultValue(IPWorks.GRPCFollowRedirects.frNever),
	Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
    ]
	public GRPCFollowRedirects FollowRedirects {
		get {
				try {
					return (GRPCFollowRedirects) obj.GetFollowRedirects();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
		set {
				try {
					obj.SetFollowRedirects((Int32) value);
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>The gRPC timeout.</summary>
	[
    Category("GRPC"), 
    Description("The gRPC timeout."), 
    DefaultValue(0),
	Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
    ]
	public int GRPCTimeout {
		// Separate from Timeout. This maps to the connection's SetTimeout and defaults to 0, while
		// Timeout maps to SetComponentTimeout and defaults to 60.
		get {
				try {
					return obj.GetTimeout();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
		set {
				try {
					obj.SetTimeout((Int32) value);
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>The current status of the component.</summary>
	[
    Category("GRPC"), 
    Description("The current status of the component."), 
    DefaultValue(true),
	ReadOnly(true),
	Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
	public bool Idle {
		get {
				try {
					return obj.IsIdle();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>This property contains the message in a raw format.</summary>
	[
    Category("GRPC"), 
    Description("This property contains the message in a raw format."), 
	Browsable(false),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
	public byte[] MessageDataB {
		get {
				try {
					return obj.GetMessageBytes();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
		set {
				try {
					// The array is cloned so that editing the caller's array after assignment does
					// not change the stored message. null is passed through as null.
					obj.SetMessageBytes(value != null ? (byte[]) value.Clone() : null);
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>This property contains the message in a raw format.</summary>
	[
    Category("GRPC"), 
    Description("This property contains the message in a raw format."), 
    DefaultValue(""),
	Browsable(true)
    ]
	public string MessageData {
		get {
				try {
					// Text is converted with the connection's current charset on every access.
					// MessageData and MessageDataB are two views of the same bytes.
					return EncodingHelper.ToText(obj.GetMessageBytes(), obj.GetCharset());
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
		set {
				try {
					// The same charset is used on write, so a string set here is stored as its
					// bytes in that charset.
					obj.SetMessageBytes(EncodingHelper.ToBytes(value, obj.GetCharset()));
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>
	/// Only the range given by offset and length is stored, not the whole array.
	/// </summary>
	public void SetMessageData(byte[] value, int offset, int length) {
		try {
			obj.SetMessageBytes(StringUtil.CopyRange(value, offset, length));
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>This property includes other headers as determined by the user (optional).</summary>
	[
    Category("GRPC"), 
    Description("This property includes other headers as determined by the user (optional)."), 
    DefaultValue(""),
	Browsable(false),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
	public string OtherHeaders {
		get {
				try {
					return obj.GetOtherHeaders();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
		set {
				try {
					obj.SetOtherHeaders(value);
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>This property includes a collection of headers returned from the last request.</summary>
	[
    Category("GRPC"), 
    Description("This property includes a collection of headers returned from the last request."), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
	, Browsable(false)]
	public HeaderList ParsedHeaders {
		get {
				try {
					// A new HeaderList is built from GetRequestHeaders on every read.
					return new HeaderList(obj.GetRequestHeaders(), true);
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>A set of properties related to proxy access.</summary>
	[
	Category("GRPC"), 
	Description("A set of properties related to proxy access."), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
	, Browsable(true)]
	public Proxy Proxy {
		get {
				try {
					ProxyConfiguration retVal = obj.GetProxySettings();
					// A new wrapper is made on every read, and null when the connection has no
					// proxy settings.
					return (retVal != null) ? new Proxy(retVal) : null;
				} catch(NativeException e) {
				throw new IPWorksException(e, "GRPC");
			}
		}
		set {
				try {
					obj.SetProxySettings(value != null ? value.Unwrap() : null);
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	private bool ShouldSerializeProxy() {
		// The designer persists Proxy only when a value is present.
		return this.Proxy != null;
	}

	/// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
	[
	Category("GRPC"), 
	Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate."), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content)

	, Browsable(true), Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
	]
	public Certificate SSLAcceptServerCert {
		get {
				try {
					Certificate2 retVal = obj.GetSslAcceptServerCert();
					return (retVal != null) ? new Certificate(retVal) : null;
				} catch(NativeException e) {
				throw new IPWorksException(e, "GRPC");
			}
		}
		set {
				try {
					obj.SetSslAcceptServerCert(value != null ? value.Unwrap() : null);
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
		}
	}

	/// <summary>
	/// The designer persists SSLAcceptServerCert only when one is set.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }

	/// <summary>The certificate to be used during Secure Sockets Layer (SSL) negotiation.</summary>
	[
	Category("GRPC"), 
	Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation."), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content)

	, Browsable(true), Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
	]
	public Certificate SSLCert {
		get {
				try {
					Certificate2 retVal = obj.GetSslCert();
					return (retVal != null) ? new Certificate(retVal) : null;
				} catch(NativeException e) {
				throw new IPWorksException(e, "GRPC");
			}
		}
		set {
				try {
					obj.SetSslCert(value != null ? value.Unwrap() : null);
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
		}
	}

	/// <summary>
	/// The designer persists SSLCert only when one is set.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	private bool ShouldSerializeSSLCert() { return SSLCert != null; }

	/// <summary>The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.</summary>
	[
    Category("GRPC"), 
    Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use."), 
    DefaultValue(IPWorks.GRPCSSLProviders.sslpAutomatic),
	Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
    ]
	public GRPCSSLProviders SSLProvider {
		get {
				try {
					return (GRPCSSLProviders) obj.GetSslProvider();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
		set {
				try {
					obj.SetSslProvider((Int32) value);
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>The server certificate for the last established connection.</summary>
	[
	Category("GRPC"), 
	Description("The server certificate for the last established connection."), 
	ReadOnly(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
	, Browsable(true)]
	public Certificate SSLServerCert {
		get {
				try {
					Certificate2 retVal = obj.GetSslServerCert();
					return (retVal != null) ? new Certificate(retVal) : null;
				} catch(NativeException e) {
				throw new IPWorksException(e, "GRPC");
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	private bool ShouldSerializeSSLServerCert() {
		// Always false: this certificate comes from the last connection and is never written by
		// the designer.
		return false;
	}

	/// <summary>This property includes the gRPC status code.</summary>
	[
    Category("GRPC"), 
    Description("This property includes the gRPC status code."), 
    DefaultValue(""),
	ReadOnly(true),
	Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
	public string Status {
		get {
				try {
					return obj.GetGrpcStatus();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>This property includes a unicode string description of an error, which is physically encoded as UTF-8 followed by percent-encoding.</summary>
	[
    Category("GRPC"), 
    Description("This property includes a unicode string description of an error, which is physically encoded as UTF-8 followed by percent-encoding."), 
    DefaultValue(""),
	ReadOnly(true),
	Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
	public string StatusDescription {
		get {
				try {
					return obj.GetGrpcMessage();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>This property is the first line of the last server response.</summary>
	[
    Category("GRPC"), 
    Description("This property is the first line of the last server response."), 
    DefaultValue(""),
	ReadOnly(true),
	Browsable(false),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
	public string StatusLine {
		get {
				try {
					return obj.GetStatusLine();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>The timeout for the component.</summary>
	[
    Category("GRPC"), 
    Description("The timeout for the component."), 
    DefaultValue(60),
	Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
    ]
	public int Timeout {
		// The component-wide timeout, defaulting to 60. It is independent of GRPCTimeout.
		get {
				try {
					return obj.GetComponentTimeout();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
		set {
				try {
					obj.SetComponentTimeout((Int32) value);
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>This property includes the contents of the last response from the server.</summary>
	[
    Category("GRPC"), 
    Description("This property includes the contents of the last response from the server."), 
	ReadOnly(true),
	Browsable(false),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
	public byte[] TransferredDataB {
		get {
				try {
					return obj.GetResponseBody();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>This property includes the contents of the last response from the server.</summary>
	[
    Category("GRPC"), 
    Description("This property includes the contents of the last response from the server."), 
    DefaultValue(""),
	Browsable(false),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
	public string TransferredData {
		get {
				try {
					// Decodes the same bytes as TransferredDataB using the connection's current
					// charset.
					return EncodingHelper.ToText(obj.GetResponseBody(), obj.GetCharset());
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>This property specifies the maximum amount of data to be transferred.</summary>
	[
    Category("GRPC"), 
    Description("This property specifies the maximum amount of data to be transferred."), 
    DefaultValue(0L),
	Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
    ]
	public long TransferredDataLimit {
		get {
				try {
					return obj.GetTransferredDataLimit();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
		set {
				try {
					obj.SetTransferredDataLimit((Int64) value);
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>This property includes the complete set of headers as received from the server.</summary>
	[
    Category("GRPC"), 
    Description("This property includes the complete set of headers as received from the server."), 
    DefaultValue(""),
	ReadOnly(true),
	Browsable(false),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
	public string TransferredHeaders {
		get {
				try {
					return obj.GetTransferredHeaders();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>This property includes the URL to post.</summary>
	[
    Category("GRPC"), 
    Description("This property includes the URL to post."), 
    DefaultValue(""),
	Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
    ]
	public string URL {
		get {
				try {
					return obj.GetUrl();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
		set {
				try {
					obj.SetUrl(value);
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>This property includes the number of packed fields or instances of the field specified by XPath .</summary>
	[
    Category("GRPC"), 
    Description("This property includes the number of packed fields or instances of the field specified by XPath ."), 
    DefaultValue(0),
	ReadOnly(true),
	Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
	public int XCount {
		get {
				try {
					return obj.GetElementCount();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>This property provides a way to point to a specific field in the message.</summary>
	[
    Category("GRPC"),
    Description("This property provides a way to point to a specific field in the message."),
    DefaultValue(""),
    Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
    ]
	public string XPath {
		get {
				try {
					return obj.GetXPath();
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
		set {
				try {
					obj.SetXPath(value);
				} catch(NativeException e) {
					throw new IPWorksException(e, "GRPC");
				}
			}
	}

	/// <summary>This method starts reading a message.</summary>
	///<remarks>This method should be paired with the EndReadMessage method.</remarks>
	public void BeginReadMessage() {
		// RTKCheck sits outside the try in every public method. A licence failure therefore
		// propagates as thrown and is not converted to IPWorksException like connection errors
		// are.
		RTKCheck();
		try {
			obj.BeginReadMessage();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Returns the length of the next packed field or number of instances of the field specified by XPath.</summary>
	///<remarks>This method will return an integer representing the length of the next packed field. This method should be paired with the EndReadPacked method.</remarks>
	public int BeginReadPacked(int wireType) {
		RTKCheck();
		try {
			// wireType is passed to the connection unchanged.
			return obj.BeginReadPacked(wireType);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Signals the start of message writing.</summary>
	///<remarks>There is a set of methods available for encoding Protobuf messages within the MessageData and MessageDataB properties.

///This function will start a new message in Protobuf format. The message can then be populated with the Write methods:

///grpc1.BeginWriteMessage();<br/>
///grpc1.WriteString(...);<br/>
///grpc1.EndWriteMessage();<br/>

///The data will be set in the MessageData/MessageDataB properties.
///</remarks>
	public void BeginWriteMessage() {
		RTKCheck();
		try {
			obj.BeginWriteMessage();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Used to signal the start of a new repeated/packed message field write</summary>
	///<remarks>This method should be paired with the EndWritePacked method.</remarks>
	public void BeginWritePacked() {
		RTKCheck();
		try {
			obj.BeginPackedMessage();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>This method generates the signature for the request.</summary>
	public void CalcAuthorization() {
		RTKCheck();
		try {
			obj.ResetAuthorization();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Sets or retrieves a configuration setting.</summary>
	///<remarks>
	///Config is a generic method available in every IPWorks component that
	///offers an alternative method of setting component properties.
	///
	///NodeID retrieves a redacted node ID string that is associated with the current application. 
	///
	///BuildInfo returns the build information for this edition of the component.
	///
	///MajorVersion returns the major version of this installation.
	///
	///LicenseInfo returns usage and expiration information for your license. 
	///
	///</remarks>
	public string Config(string configurationString) {
		// These keys are answered here, before RTKCheck, so NodeID, BuildInfo, MajorVersion,
		// LicenseInfo and SetEditionAndPlat= work before the runtime licence is validated.
		// Matching is exact and case-sensitive. "buildinfo", for example, is not caught here and
		// goes on to the connection after the licence check.
		if (configurationString == "NodeID")
			return NodeIdProvider.GetNodeId();
		else if (configurationString == "BuildInfo")
			return "26.0.9785";
		else if (configurationString == "MajorVersion")
			return "26";
		else if (configurationString == "LicenseInfo")
			return  LicenseHelper.GetLicenseInfo(35,typeof(GRPC),rtk,"");
		else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
			// Everything after the '=' is passed on, so "SetEditionAndPlat=abc" hands over "abc".
			// This key returns an empty string and never reaches the connection.
			LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
			return "";
		}
		else if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
			LicenseHelper.EnableFips(rtk);
		// Execution reaches this point for the FIPS key as well. The key is matched after trimming
		// and ignoring case, and only when an '=' appears past the first character. "
		// usefipscompliantapi=true" enables FIPS mode, but a bare "UseFIPSCompliantAPI" does not.
		// In both cases the same string is then passed to the connection after the licence check.
		RTKCheck();
		try {
			return obj.Config(configurationString);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>This method processes events from the internal message queue.</summary>
	///<remarks>When called, DoEvents will flush the internal message queue and fire any events that are pending.</remarks>
	public void DoEvents() {
		RTKCheck();
		try {
			obj.DoEvents();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Ends the read message.</summary>
	///<remarks>This method should be used in conjunction with the BeginReadMessage to signal the end of parsing the response.</remarks>
	public void EndReadMessage() {
		RTKCheck();
		try {
			obj.EndReadMessage();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Ends the reading of the packed field.</summary>
	///<remarks>This method should be used in conjunction with the BeginReadPacked to signal the end of reading one packed field.</remarks>
	public void EndReadPacked() {
		RTKCheck();
		try {
			obj.EndReadPacked();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Ends the writing of the message.</summary>
	///<remarks>This method should be used in conjunction with the BeginWriteMessage to signal the end of constructing the Protobuf</remarks>
	public void EndWriteMessage() {
		RTKCheck();
		try {
			obj.EndWriteMessage();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Ends the writing of the packed field.</summary>
	///<remarks>This method should be used in conjunction with the BeginWritePacked to signal the end of writing one packed field.</remarks>
	public void EndWritePacked() {
		RTKCheck();
		try {
			obj.EndPackedMessage();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Determines if the specified XPath exists.</summary>
	///<remarks>A boolean will be returned specifying whether or not the XPath provided exists within the loaded message in MessageDataB.

///This method is target agnostic, meaning it will not validate or care about the WireType of a field - only the field number itself.

///NOTE: Invalid Protobufs will return false, as well.</remarks>
	public bool HasXPath(string XPath) {
		RTKCheck();
		try {
			// Calls TryProbePath on the connection, while TryXPath calls TrySelectPath.
			return obj.TryProbePath(XPath);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Interrupt the current method.</summary>
	///<remarks>
	///If there is another method in progress, Interrupt will cause such method to return immediately.
	///</remarks>
	public void Interrupt() {
		// Interrupt goes through RTKCheck like every other method.
		RTKCheck();
		try {
			obj.CancelRequest();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Posts a message to the specified address.</summary>
	///<remarks>This method connects to the server specified in URL and posts the data in the MessageData or MessageDataB properties. The received response, if any, may be checked in TransferredData or TransferredDataB</remarks>
	public void Post(string URL) {
		RTKCheck();
		try {
			// The argument is what gets sent; the URL property is not read here.
			obj.Post(URL);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Reads a bool from the field specified by the XPath</summary>
	///<remarks>Call this method to retrieve the bool specified by the current XPath.</remarks>
	public bool ReadBool() {
		RTKCheck();
		try {
			return obj.ReadBool();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Reads bytes from the field specified by the XPath</summary>
	///<remarks>Call this method to retrieve a string of bytes specified by the current XPath.</remarks>
	public byte[] ReadBytes() {
		RTKCheck();
		try {
			return obj.ReadBytes();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Reads a double from the field specified by the XPath</summary>
	///<remarks>Call this method to retrieve the double specified by the current XPath.</remarks>
	public string ReadDouble() {
		// Double and float values cross this API as strings in both directions, so callers format
		// and parse the text themselves.
		RTKCheck();
		try {
			return obj.ReadDouble();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Reads the next field number in the stream.</summary>
	///<remarks>Call this method to read the next field number in the sequence.</remarks>
	public int ReadFieldNumber() {
		RTKCheck();
		try {
			return obj.ReadFieldNumber();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Reads a fixed 32 bit number from the field specified by the XPath</summary>
	///<remarks>Call this method to retrieve the fixed32 specified by the current XPath.</remarks>
	public int ReadFixed32() {
		RTKCheck();
		try {
			return obj.ReadFixed32();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Reads a fixed 64 bit number from the field specified by the XPath</summary>
	///<remarks>Call this method to retrieve the fixed64 specified by the current XPath.</remarks>
	public long ReadFixed64() {
		RTKCheck();
		try {
			return obj.ReadFixed64();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Reads a float from the field specified by the XPath</summary>
	///<remarks>Call this method to retrieve the float specified by the current XPath.</remarks>
	public string ReadFloat() {
		RTKCheck();
		try {
			return obj.ReadFloat();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Reads a 32 bit number from the field specified by the XPath</summary>
	///<remarks>Call this method to retrieve an int32.</remarks>
	public int ReadInt32() {
		RTKCheck();
		try {
			return obj.ReadInt32();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Reads a 64 bit number from the field specified by the XPath</summary>
	///<remarks>Call this method to retrieve an int64.</remarks>
	public long ReadInt64() {
		RTKCheck();
		try {
			return obj.ReadInt64();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Reads an 32 bit number from the field specified by the XPath</summary>
	///<remarks>Call this method to retrieve the sint32 specified by the current XPath.</remarks>
	public int ReadSint32() {
		RTKCheck();
		try {
			return obj.ReadSint32();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Reads an 64 bit number from the field specified by the XPath</summary>
	///<remarks>Call this method to retrieve the sint64 specified by the current XPath.</remarks>
	public long ReadSint64() {
		RTKCheck();
		try {
			return obj.ReadSint64();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Skips past the current field in the send or receive buffer.</summary>
	///<remarks>Call this method to advance past the current field in the stream so it will not be read by other methods.</remarks>
	public void ReadSkip() {
		RTKCheck();
		try {
			obj.SkipField();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Reads a string from the field specified by the XPath</summary>
	///<remarks>Call this method to retrieve the string specified by the current XPath.</remarks>
	public string ReadString() {
		RTKCheck();
		try {
			return obj.ReadString();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Resets the stream position to the start.</summary>
	///<remarks>This method will reset the location of the send and receive streams to the start. This is usually only used after the message has been constructed or reset.</remarks>
	public void Reset() {
		RTKCheck();
		try {
			obj.Reset();
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Attempts to find the Xpath and return whether it exists or not</summary>
	///<remarks>A boolean will be returned specifying whether or not the field exists in the property MessageDataB.  This is useful for checking for a field before even trying to read it.
	///
	///This method is target agnostic, meaning it will not validate or care about the WireType of a field - only the field number itself.
	///
	///NOTE: Invalid Protobufs will return false, as well.</remarks>
	public bool TryXPath(string xpath) {
		RTKCheck();
		try {
			return obj.TrySelectPath(xpath);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Writes a bool to the send buffer.</summary>
	///<remarks>Call this method to add a field to the message.
	///
	///If the instance does not currently collect packed fields, this method will add the field immediately to MessageDataB property.
	///
	///If the instance is currently collecting packed fields, this method will write the field to a separate stream for later serialization, when all packed fields have completed.</remarks>
	public void WriteBool(bool value) {
		RTKCheck();
		try {
			obj.WriteBool(value);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Writes bytes to the send buffer.</summary>
	///<remarks>Call this method to add a field to the message.
	///
	///If the instance does not currently collect packed fields, this method will add the field immediately to MessageDataB property.
	///
	///If the instance is currently collecting packed fields, this method will write the field to a separate stream for later serialization, when all packed fields have completed.</remarks>
	public void WriteBytes(byte[] value) {
		RTKCheck();
		try {
			obj.WriteBytes(value);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Writes an double to the send buffer.</summary>
	///<remarks>Call this method to add a field to the message.
	///
	///If the instance does not currently collect packed fields, this method will add the field immediately to MessageDataB property.
	///
	///If the instance is currently collecting packed fields, this method will write the field to a separate stream for later serialization, when all packed fields have completed.</remarks>
	public void WriteDouble(string value) {
		RTKCheck();
		try {
			obj.WriteDouble(value);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Writes the field number to the instance.</summary>
	///<remarks>Call this method to write the field number to the data stream. You are required to call the appropriate Write method for the field type afterwards as well.</remarks>
	public void WriteFieldNumber(int value) {
		RTKCheck();
		try {
			obj.WriteFieldNumber(value);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Writes an 32 bit number to the send buffer.</summary>
	///<remarks>Call this method to add a field to the message.
	///
	///If the instance does not currently collect packed fields, this method will add the field immediately to MessageDataB property.
	///
	///If the instance is currently collecting packed fields, this method will write the field to a separate stream for later serialization, when all packed fields have completed.</remarks>
	public void WriteFixed32(int value) {
		RTKCheck();
		try {
			obj.WriteFixed32(value);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Writes a 64 bit number to the send buffer.</summary>
	///<remarks>Call this method to add a field to the message.
	///
	///If the instance does not currently collect packed fields, this method will add the field immediately to MessageDataB property.
	///
	///If the instance is currently collecting packed fields, this method will write the field to a separate stream for later serialization, when all packed fields have completed.</remarks>
	public void WriteFixed64(long value) {
		RTKCheck();
		try {
			obj.WriteFixed64(value);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Writes an float to the send buffer.</summary>
	///<remarks>Call this method to add a field to the message.
	///
	///If the instance does not currently collect packed fields, this method will add the field immediately to MessageDataB property.
	///
	///If the instance is currently collecting packed fields, this method will write the field to a separate stream for later serialization, when all packed fields have completed.</remarks>
	public void WriteFloat(string value) {
		RTKCheck();
		try {
			obj.WriteFloat(value);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Writes an 32 bit number to the send buffer.</summary>
	///<remarks>Call this method to add a field to the message.
	///
	///If the instance does not currently collect packed fields, this method will add the field immediately to MessageDataB property.
	///
	///If the instance is currently collecting packed fields, this method will write the field to a separate stream for later serialization, when all packed fields have completed.</remarks>
	public void WriteInt32(int value) {
		RTKCheck();
		try {
			obj.WriteInt32(value);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Writes an 64 bit number to the send buffer.</summary>
	///<remarks>Call this method to add a field to the message.
	///
	///If the instance does not currently collect packed fields, this method will add the field immediately to MessageDataB property.
	///
	///If the instance is currently collecting packed fields, this method will write the field to a separate stream for later serialization, when all packed fields have completed.</remarks>
	public void WriteInt64(long value) {
		RTKCheck();
		try {
			obj.WriteInt64(value);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Writes an 32 bit number to the send buffer.</summary>
	///<remarks>Call this method to add a field to the message.
	///
	///If the instance does not currently collect packed fields, this method will add the field immediately to MessageDataB property.
	///
	///If the instance is currently collecting packed fields, this method will write the field to a separate stream for later serialization, when all packed fields have completed.</remarks>
	public void WriteSint32(int value) {
		RTKCheck();
		try {
			obj.WriteSint32(value);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Writes an 64 bit number to the send buffer.</summary>
	///<remarks>Call this method to add a field to the message.
	///
	///If the instance does not currently collect packed fields, this method will add the field immediately to MessageDataB property.
	///
	///If the instance is currently collecting packed fields, this method will write the field to a separate stream for later serialization, when all packed fields have completed.</remarks>
	public void WriteSint64(long value) {
		RTKCheck();
		try {
			obj.WriteSint64(value);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}

	/// <summary>Writes a string to the send buffer.</summary>
	///<remarks>Call this method to add a field to the message.
	///
	///If the instance does not currently collect packed fields, this method will add the field immediately to MessageDataB property.
	///
	///If the instance is currently collecting packed fields, this method will write the field to a separate stream for later serialization, when all packed fields have completed.</remarks>
	public void WriteString(string value) {
		RTKCheck();
		try {
			obj.WriteString(value);
		} catch(NativeException e) {
			throw new IPWorksException(e, "GRPC");
		}
	}


}

}
