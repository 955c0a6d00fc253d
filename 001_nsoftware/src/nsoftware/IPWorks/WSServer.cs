/*
 * Wraps a native WebSocket server object in a designer-friendly Component. Properties and methods
 * forward to the WebSocketClient2 held in obj and turn its NativeException into IPWorksException.
 * That object is built with this instance, and the public Fire methods are where its .NET events
 * are raised. Construction creates obj around a shared lock object, applies defaults, then
 * validates licensing either from a supplied runtime key or through LicenseManager. Each public
 * method runs the runtime-key check before delegating. Event handlers may change out-values, which
 * are copied back into one-element arrays, and handler exceptions are routed to OnError and to
 * obj.
 */
using nsoftware.BribeNex;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using CertificateTools;
using Asn1Support;
#pragma warning disable 1591

namespace nsoftware.IPWorks {
/// <summary>This is a HTTP server class for receiving multiple WebSocket connections.</summary>
[DefaultEvent("OnWebSocketOpenRequest")]
[LicenseProvider(typeof(WSServerExtraValues))]
public class WSServer: Component, IWebSocketEvents, ISslEvents {

	/// <summary>
	/// Holds all protocol state and I/O; every property and method of this class delegates to it.
	/// </summary>
	private WebSocketClient2 obj;
	/// <summary>
	/// Lock object handed to obj at construction; InvokeEvent also holds it while waiting for a
	/// posted handler to finish.
	/// </summary>
	private object syncObj;
	/// <summary>
	/// Runtime license key; null means none has been supplied or derived yet, and the
	/// RuntimeLicense getter may fill it lazily.
	/// </summary>
	private string rtk;
	/// <summary>
	/// Set only after a successful RTKCheck, so the license check runs at most once per instance.
	/// </summary>
	private bool rtk_pass;
	/// <summary>
	/// Set only when no runtime key is passed to the constructor; released and nulled in MyDispose.
	/// </summary>
	private License lob;
	/// <summary>
	/// When non-null and not the current thread's context, the Fire methods marshal handler calls
	/// through InvokeEvent instead of calling them directly.
	/// </summary>
	private SynchronizationContext invoker;

	public WSServer() : this((IContainer)null, (string)null) {
	}

	public WSServer(string rtk) : this((IContainer)null, rtk) {
	}

	public WSServer(IContainer container) : this(container, (string)null) {
	}

	/// <summary>
	/// The shorter constructors all chain here, passing null for the container or key they lack.
	/// Adding to a non-null container first lets that container dispose this component along with
	/// its others.
	/// </summary>
	public WSServer(IContainer container, string rtk) {
		if (container != null) {
			container.Add(this);
		}
		// A NativeException from any setup call is swallowed, so construction still goes on to the
		// license check below.
		try {
			// syncObj must be created before obj, because obj is constructed with it.
			syncObj = new object();
			obj = new WebSocketClient2(this, syncObj);
			obj.Initialize("IPWorks");
			obj.SetBuildNumber("9785");
			// These defaults match the DefaultValue attributes on DefaultTimeout, LocalPort and
			// SSLAuthenticateClients; SSLProvider is set through its int form, 0.
			obj.SetDefaultTimeout(0);
			obj.SetLocalPort(0);
			obj.SetSSLAuthenticateClients(false);
			obj.SetSSLProvider(0);
		} catch (NativeException) {
		}
		// With an explicit key the check runs immediately and the constructor returns, so
		// LicenseManager.Validate is skipped and lob stays null.
		if (rtk != null) {
			this.rtk = rtk;
			RTKCheck();
			return;
		}
		// Without a key, validation goes through the LicenseProvider named on the class; the
		// returned License is kept so MyDispose can release it.
		lob = LicenseManager.Validate(typeof(WSServer), this);
	}

	[ParenthesizePropertyName(true)]
	[Editor("nsoftware.IPWorks.AboutWSServerTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Description("Information about the component. Click to visit the product web page.")]
	[DefaultValue("IPWorks 2026 - www.vendor.example")]
	public string About {
		// Returns a fixed build string regardless of any assignment.
		get {
			return "IPWorks 2026 [Build 9785]";
		}
		// Assigned values are discarded.
		set {
		}
	}

	[DefaultValue("")]
	[Category("WSServer")]
	[Description("Runtime license key (derived automatically from the development license).")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense {
		// A non-empty cached or explicitly set key is returned first. Otherwise LicenseHelper
		// derives one, which is cached in rtk. Any exception during derivation is swallowed, and a
		// null result is returned as "" so callers never get null.
		get {
			if (rtk != null && rtk.Length > 0) {
				return rtk;
			}
			try {
				int e = 0;
				rtk = LicenseHelper.GetRuntimeLicense(10, typeof(WSServer), ref e);
			} catch (Exception) {
			}
			return rtk ?? "";
		}
		// Null or empty values leave the current key unchanged. "-" is first stored and then
		// cleared to null, so assigning "-" resets the key, and the next get derives a fresh one.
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
	/// If CheckRuntimeLicense throws, rtk_pass stays false and the next call repeats the check.
	/// Methods call this outside their try blocks, so a license failure propagates as LicenseHelper
	/// throws it, not wrapped in IPWorksException.
	/// </summary>
	private void RTKCheck() {
		if (!rtk_pass) {
			LicenseHelper.CheckRuntimeLicense(10, typeof(WSServer), rtk);
			rtk_pass = true;
		}
	}

	/// <summary>
	/// lob is nulled after disposal, so a second call skips it.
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
	/// The finally block ensures base Component disposal runs even if releasing lob or obj throws.
	/// </summary>
	protected override void Dispose(bool disposing) {
		try {
			MyDispose();
		} finally {
			base.Dispose(disposing);
		}
	}

	#region Event Handling
	
	#region Connected

	[Description("This event is fired when a WebSocket is successfully opened.")]
	public event OnConnectedHandler OnConnected;

	public delegate void OnConnectedHandler(object sender, WSServerConnectedEventArgs e);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireConnected(string connectionId) {
		// Every Fire method follows this shape. Event args are built only when a handler is
		// attached. Charset is copied from obj so that decoded string properties such as Text,
		// Payload and CertEncoded use that charset, with UTF-8 used when it is empty or unknown.
		if (OnConnected != null) {
			WSServerConnectedEventArgs e = new WSServerConnectedEventArgs(connectionId);
			
			e.Charset = obj.GetCharset();

			try {
				// The handler runs on invoker's context through InvokeEvent when one is set and
				// the current thread is not already on it; otherwise it runs directly on the
				// calling thread.
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnConnected, e);
				} else {
					OnConnected(this, e);
				}
			} catch (Exception ex) {
				// A handler exception is wrapped with code -1 and a prefixed message, raised as
				// OnError through ReportEventError, then passed to obj.ReportError; it is not
				// rethrown to the caller.
				NativeException nex = new NativeException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
				ReportEventError(nex);
				obj.ReportError(nex);
			}
		}
	}
	#endregion

	#region ConnectionRequest

	[Description("This event is fired when a request for connection comes from a remote host.")]
	public event OnConnectionRequestHandler OnConnectionRequest;

	public delegate void OnConnectionRequestHandler(object sender, WSServerConnectionRequestEventArgs e);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireConnectionRequest(string address, int port, bool[] accept) {
		if (OnConnectionRequest != null) {
			// accept is a one-element in/out array: element 0 seeds e.Accept, and the handler's
			// final choice is written back below.
			WSServerConnectionRequestEventArgs e = new WSServerConnectionRequestEventArgs(address, port, accept[0]);
			e.Charset = obj.GetCharset();

			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnConnectionRequest, e);
				} else {
					OnConnectionRequest(this, e);
				}
			} catch (Exception ex) {
				NativeException nex = new NativeException(ex, -1, "An unhandled error occurred in the ConnectionRequest event handler: " + ex.Message);
				ReportEventError(nex);
				obj.ReportError(nex);
			}
			// The write-back runs after the catch, so a value the handler set before throwing is
			// still returned. Example: accept[0] is true, the handler sets e.Accept to false, and
			// accept[0] becomes false. With no handler attached, accept is left untouched.
			accept[0] = e.Accept;
		}
	}
	#endregion

	#region DataIn

	[Description("This event is fired when data are received.")]
	public event OnDataInHandler OnDataIn;

	public delegate void OnDataInHandler(object sender, WSServerDataInEventArgs e);

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FireDataIn(string connectionId, int dataFormat, byte[] text, bool EOM, bool EOL) {
		if (OnDataIn != null) {
			// The received bytes are stored as they are in TextB; the Text property decodes them
			// again with Charset on each read.
			WSServerDataInEventArgs e = new WSServerDataInEventArgs(connectionId, dataFormat, text, EOM, EOL);
			e.Charset = obj.GetCharset();

			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnDataIn, e);
				} else {
					OnDataIn(this, e);
				}
			} catch (Exception ex) {
				NativeException nex = new NativeException(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
				ReportEventError(nex);
				obj.ReportError(nex);
			}
		}
	}
	#endregion

	#region Disconnected

	[Description("This event is fired when a WebSocket connection is disconnected.")]
	public event OnDisconnectedHandler OnDisconnected;

	public delegate void OnDisconnectedHandler(object sender, WSServerDisconnectedEventArgs e);

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FireDisconnected(string connectionId, int statusCode, string description) {
		if (OnDisconnected != null) {
			WSServerDisconnectedEventArgs e = new WSServerDisconnectedEventArgs(connectionId, statusCode, description);
			e.Charset = obj.GetCharset();

			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnDisconnected, e);
				} else {
					OnDisconnected(this, e);
				}
			} catch (Exception ex) {
				NativeException nex = new NativeException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
				ReportEventError(nex);
				obj.ReportError(nex);
			}
		}
	}
	#endregion

	#region Error

	[Description("This event is fired for information about errors during data delivery.")]
	public event OnErrorHandler OnError;

	public delegate void OnErrorHandler(object sender, WSServerErrorEventArgs e);

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FireError(string connectionId, int errorCode, string description) {
		if (OnError != null) {
			WSServerErrorEventArgs e = new WSServerErrorEventArgs(connectionId, errorCode, description);
			e.Charset = obj.GetCharset();

			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnError, e);
				} else {
					OnError(this, e);
				}
			} catch (Exception ex) {
				// Unlike the other Fire methods, this one skips ReportEventError, so a failing
				// Error handler is not called again for its own exception; the wrapped exception
				// goes only to obj.ReportError.
				NativeException nex = new NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.ReportError(nex);
			}
		}
	}
	#endregion

	#region Log

	[Description("This event fires once for each log message.")]
	public event OnLogHandler OnLog;

	public delegate void OnLogHandler(object sender, WSServerLogEventArgs e);

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FireLog(string connectionId, int logLevel, string message, string logType) {
		if (OnLog != null) {
			WSServerLogEventArgs e = new WSServerLogEventArgs(connectionId, logLevel, message, logType);
			e.Charset = obj.GetCharset();

			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnLog, e);
				} else {
					OnLog(this, e);
				}
			} catch (Exception ex) {
				NativeException nex = new NativeException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
				ReportEventError(nex);
				obj.ReportError(nex);
			}
		}
	}
	#endregion

	#region Ping

	[Description("This event is fired when a ping request or response is received.")]
	public event OnPingHandler OnPing;

	public delegate void OnPingHandler(object sender, WSServerPingEventArgs e);

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FirePing(string connectionId, byte[] payload, bool response) {
		if (OnPing != null) {
			WSServerPingEventArgs e = new WSServerPingEventArgs(connectionId, payload, response);
			e.Charset = obj.GetCharset();

			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnPing, e);
				} else {
					OnPing(this, e);
				}
			} catch (Exception ex) {
				NativeException nex = new NativeException(ex, -1, "An unhandled error occurred in the Ping event handler: " + ex.Message);
				ReportEventError(nex);
				obj.ReportError(nex);
			}
		}
	}
	#endregion

	#region ReadyToSend

	[Description("This event is fired when the component is ready to send data.")]
	public event OnReadyToSendHandler OnReadyToSend;

	public delegate void OnReadyToSendHandler(object sender, WSServerReadyToSendEventArgs e);

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FireReadyToSend(string connectionId) {
		if (OnReadyToSend != null) {
			WSServerReadyToSendEventArgs e = new WSServerReadyToSendEventArgs(connectionId);
			e.Charset = obj.GetCharset();

			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnReadyToSend, e);
				} else {
					OnReadyToSend(this, e);
				}
			} catch (Exception ex) {
				NativeException nex = new NativeException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
				ReportEventError(nex);
				obj.ReportError(nex);
			}
		}
	}
	#endregion

	#region SSLClientAuthentication

	[Description("This event is fired when the client presents its credentials to the server.")]
	public event OnSSLClientAuthenticationHandler OnSSLClientAuthentication;

	public delegate void OnSSLClientAuthenticationHandler(object sender, WSServerSSLClientAuthenticationEventArgs e);

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
		if (OnSSLClientAuthentication != null) {
			// Same in/out pattern as ConnectionRequest: accept[0] seeds e.Accept and receives the
			// handler's decision afterwards.
			WSServerSSLClientAuthenticationEventArgs e = new WSServerSSLClientAuthenticationEventArgs(connectionId, certEncoded, certSubject, certIssuer, status, accept[0]);
			e.Charset = obj.GetCharset();

			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSSLClientAuthentication, e);
				} else {
					OnSSLClientAuthentication(this, e);
				}
			} catch (Exception ex) {
				NativeException nex = new NativeException(ex, -1, "An unhandled error occurred in the SSLClientAuthentication event handler: " + ex.Message);
				ReportEventError(nex);
				obj.ReportError(nex);
			}
			accept[0] = e.Accept;
		}
	}
	#endregion

	#region SSLConnectionRequest

	[Description("This event fires when a Secure Sockets Layer (SSL) connection is requested.")]
	public event OnSSLConnectionRequestHandler OnSSLConnectionRequest;

	public delegate void OnSSLConnectionRequestHandler(object sender, WSServerSSLConnectionRequestEventArgs e);

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject) {
		if (OnSSLConnectionRequest != null) {
			// The four certificate-selection values arrive as element 0 of one-element arrays, so
			// the handler can replace any of them through the settable properties.
			WSServerSSLConnectionRequestEventArgs e = new WSServerSSLConnectionRequestEventArgs(connectionId, supportedCipherSuites, supportedSignatureAlgs, certStoreType[0], certStore[0], certPassword[0], certSubject[0]);
			e.Charset = obj.GetCharset();

			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSSLConnectionRequest, e);
				} else {
					OnSSLConnectionRequest(this, e);
				}
			} catch (Exception ex) {
				NativeException nex = new NativeException(ex, -1, "An unhandled error occurred in the SSLConnectionRequest event handler: " + ex.Message);
				ReportEventError(nex);
				obj.ReportError(nex);
			}
			// Copied back after the catch. Values the handler left alone return exactly what was
			// passed in. With no handler attached, the arrays are not modified.
			certStoreType[0] = e.CertStoreType;
			certStore[0] = e.CertStore;
			certPassword[0] = e.CertPassword;
			certSubject[0] = e.CertSubject;
		}
	}
	#endregion

	#region SSLStatus

	[Description("This event is fired to show the progress of the secure connection.")]
	public event OnSSLStatusHandler OnSSLStatus;

	public delegate void OnSSLStatusHandler(object sender, WSServerSSLStatusEventArgs e);

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FireSSLStatus(string connectionId, string message) {
		if (OnSSLStatus != null) {
			WSServerSSLStatusEventArgs e = new WSServerSSLStatusEventArgs(connectionId, message);
			e.Charset = obj.GetCharset();

			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSSLStatus, e);
				} else {
					OnSSLStatus(this, e);
				}
			} catch (Exception ex) {
				NativeException nex = new NativeException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
				ReportEventError(nex);
				obj.ReportError(nex);
			}
		}
	}
	#endregion

	#region WebSocketOpenRequest

	[Description("This event is fired when a client attempts to open a WebSocket.")]
	public event OnWebSocketOpenRequestHandler OnWebSocketOpenRequest;

	public delegate void OnWebSocketOpenRequestHandler(object sender, WSServerWebSocketOpenRequestEventArgs e);

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FireWebSocketOpenRequest(string connectionId, string requestURI, string hostHeader, string originHeader, string[] subProtocols, string extensions, string requestHeaders, int[] statusCode, string[] responseHeaders) {
		if (OnWebSocketOpenRequest != null) {
			// Only subProtocols, statusCode and responseHeaders are in/out; the other request
			// values reach the handler as read-only properties.
			WSServerWebSocketOpenRequestEventArgs e = new WSServerWebSocketOpenRequestEventArgs(connectionId, requestURI, hostHeader, originHeader, subProtocols[0], extensions, requestHeaders, statusCode[0], responseHeaders[0]);
			e.Charset = obj.GetCharset();

			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnWebSocketOpenRequest, e);
				} else {
					OnWebSocketOpenRequest(this, e);
				}
			} catch (Exception ex) {
				NativeException nex = new NativeException(ex, -1, "An unhandled error occurred in the WebSocketOpenRequest event handler: " + ex.Message);
				ReportEventError(nex);
				obj.ReportError(nex);
			}
			// The handler's final SubProtocols, StatusCode and ResponseHeaders are returned
			// through element 0 even if it threw part-way.
			subProtocols[0] = e.SubProtocols;
			statusCode[0] = e.StatusCode;
			responseHeaders[0] = e.ResponseHeaders;
		}
	}
	#endregion


	/// <summary>
	/// Does nothing when no OnError handler is attached. It uses the parameterless constructor, so
	/// ConnectionId and Charset stay null and only the code and message come from the exception.
	/// The handler is called directly on the current thread, even when invoker is set.
	/// </summary>
	private void ReportEventError(NativeException ex) {
		if (OnError != null) {
			WSServerErrorEventArgs eventArgs = new WSServerErrorEventArgs();
			eventArgs._ErrorCode = ex.GetCode();
			eventArgs._Description = ex.GetMessage();
			OnError(this, eventArgs);
		}
	}
	#endregion
	#region InvokeThrough
	
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	[DefaultValue(null)]
	[Browsable(true)]
	public SynchronizationContext InvokeThrough {
		// Both accessors throw unconditionally, so invoker cannot be assigned through this
		// property.
		get {
			throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "WSServer");
		}
		set {
			throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "WSServer");
		}
	}

	/// <summary>
	/// Posts the handler to invoker and, while holding syncObj, polls every 10 ms through
	/// ThreadWaiter.Pause until the posted delegate's finally block sets finished, so the caller
	/// sees a synchronous call.
	/// </summary>
	private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs) {
		bool finished;
		System.Exception handlerError = null;
		lock(syncObj) {
			finished = false;
			// Post is asynchronous. An exception raised inside this delegate is kept and
			// rethrown after the wait, in the Fire method's try block.
			invoker.Post((obj) => { // (o) is equivalent to delegate(Object o)
				try {
					// DynamicInvoke wraps a handler's exception in TargetInvocationException;
					// taking InnerException recovers the handler's own exception for the rethrow.
					onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
				} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
					finished = true;
				}
			}, null);
			while (!finished) {
				ThreadWaiter.Pause(syncObj, 10);
			}
			if (handlerError != null) throw handlerError;
		}
	}
	#endregion

	#region Properties

	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot {
		get {
			// Unlike the other properties, SyncRoot forwards to obj without converting a
			// NativeException.
			return obj.GetSyncRoot();
		}
		set {
			obj.SetSyncRoot(value);
		}
	}

	[Category("WSServer")]
	[Description("This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.")]
	[DefaultValue(5)]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public int ConnectionBacklog {
		// Each accessor in this region forwards to obj and rewraps a NativeException as
		// IPWorksException tagged "WSServer"; no range checks are done here, so any validation is
		// obj's.
		get {
			try {
				return obj.GetConnectionBacklog();
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
		set {
			try {
				obj.SetConnectionBacklog(value);
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
	}

	[Category("WSServer")]
	[Description("This property includes a collection of currently connected WebSocket clients.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Browsable(true)]
	public WSConnectionMap Connections {
		get {
			try {
				// Each read builds a new WSConnectionMap around what obj returns.
				return new WSConnectionMap(obj.GetConnections());
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
	}

	[Category("WSServer")]
	[Description("This property includes initial timeout value to be used by incoming connections.")]
	[DefaultValue(0)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public int DefaultTimeout {
		get {
			try {
				return obj.GetDefaultTimeout();
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
		set {
			try {
				obj.SetDefaultTimeout(value);
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
	}

	[Category("WSServer")]
	[Description("This property indicates whether the component is listening for incoming connections on LocalPort.")]
	[DefaultValue(false)]
	[ReadOnly(true)]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool Listening {
		get {
			try {
				return obj.IsListening();
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
	}

	[Category("WSServer")]
	[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string LocalHost {
		get {
			try {
				return obj.GetLocalHost();
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
		set {
			try {
				obj.SetLocalHost(value);
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
	}

	[Category("WSServer")]
	[Description("This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.")]
	[DefaultValue(0)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public int LocalPort {
		get {
			try {
				return obj.GetLocalPort();
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
		set {
			try {
				obj.SetLocalPort(value);
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
	}

	[Category("WSServer")]
	[Description("If set to True, the server asks the client(s) for a certificate.")]
	[DefaultValue(false)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public bool SSLAuthenticateClients {
		get {
			try {
				return obj.GetSSLAuthenticateClients();
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
		set {
			try {
				obj.SetSSLAuthenticateClients(value);
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
	}

	[Category("WSServer")]
	[Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(true)]
	[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public Certificate SSLCert {
		get {
			try {
				// Null maps to null in both directions; a non-null native certificate is wrapped
				// in a new Certificate on every read, and the setter passes Unwrap() of the given
				// one.
				Certificate2 cert = obj.GetSSLCert();
				return cert != null ? new Certificate(cert) : null;
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
		set {
			try {
				obj.SetSSLCert(value != null ? value.Unwrap() : null);
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLCert() {
		return SSLCert != null;
	}

	[Category("WSServer")]
	[Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
	[DefaultValue(WSServerSSLProviders.sslpAutomatic)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public WSServerSSLProviders SSLProvider {
		get {
			try {
				// Plain casts convert in both directions, so any int from obj becomes a
				// WSServerSSLProviders value even if it has no named member.
				return (WSServerSSLProviders)obj.GetSSLProvider();
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
		set {
			try {
				obj.SetSSLProvider((int)value);
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
	}

	[Category("WSServer")]
	[Description("This property determines if the Secure Sockets Layer (SSL) is negotiated with incoming connections.")]
	[DefaultValue(false)]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool UseSSL {
		get {
			try {
				return obj.IsNotClosed();
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
		set {
			try {
				obj.SetSslEnabled(value);
			} catch (NativeException ex) {
				throw new IPWorksException(ex, "WSServer");
			}
		}
	}
	#endregion

	#region Methods

	/// <summary>
	/// Each method in this region runs RTKCheck first, then forwards to obj and rewraps a
	/// NativeException as IPWorksException.
	/// </summary>
	public void ChangeLineMode(string connectionId, bool lineMode) {
		RTKCheck();
		try {
			obj.SetConnectionFlag(connectionId, lineMode);
		} catch (NativeException ex) {
			throw new IPWorksException(ex, "WSServer");
		}
	}

	public string Config(string configurationString) {
		// These keys are answered locally, before RTKCheck, with exact case-sensitive comparisons;
		// for example "buildinfo" does not match and goes on to obj.Config.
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
			return LicenseHelper.GetLicenseInfo(10, typeof(WSServer), rtk, "");
		}
		// Example: "SetEditionAndPlat=abc" passes "abc" to LicenseHelper and returns "" without
		// reaching obj.
		if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
			LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
			return "";
		}
		// The match is trimmed, case-insensitive and needs an '='. For example "
		// usefipscompliantapi=true" applies the FIPS setting, while a bare "UseFIPSCompliantAPI"
		// does not. It does not return, so the same string is still forwarded to obj.Config below.
		if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
			LicenseHelper.ApplyFipsSetting(rtk);
		}
		RTKCheck();
		try {
			return obj.Config(configurationString);
		} catch (NativeException ex) {
			throw new IPWorksException(ex, "WSServer");
		}
	}

	public void Disconnect(string connectionId) {
		RTKCheck();
		try {
			obj.CloseConnection(connectionId);
		} catch (NativeException ex) {
			throw new IPWorksException(ex, "WSServer");
		}
	}

	public void DoEvents() {
		RTKCheck();
		try {
			obj.DoEvents();
		} catch (NativeException ex) {
			throw new IPWorksException(ex, "WSServer");
		}
	}

	public void Interrupt(string connectionId) {
		RTKCheck();
		try {
			obj.Interrupt(connectionId);
		} catch (NativeException ex) {
			throw new IPWorksException(ex, "WSServer");
		}
	}

	public void Ping(string connectionId) {
		RTKCheck();
		try {
			obj.ReleaseConnection(connectionId);
		} catch (NativeException ex) {
			throw new IPWorksException(ex, "WSServer");
		}
	}

	public void Send(string connectionId, byte[] data) {
		RTKCheck();
		try {
			obj.Send(connectionId, data);
		} catch (NativeException ex) {
			throw new IPWorksException(ex, "WSServer");
		}
	}

	public void SendBytes(string connectionId, byte[] data) {
		RTKCheck();
		try {
			obj.SendBytes(connectionId, data);
		} catch (NativeException ex) {
			throw new IPWorksException(ex, "WSServer");
		}
	}

	/// <summary>
	/// Forwards StringUtil.SubArray(data, offset, lenData) instead of data itself; offset and
	/// lenData are not checked here.
	/// </summary>
	public void SendBytes(string connectionId, byte[] data, int offset, int lenData) {
		RTKCheck();
		try {
			obj.SendBytes(connectionId, StringUtil.SubArray(data, offset, lenData));
		} catch (NativeException ex) {
			throw new IPWorksException(ex, "WSServer");
		}
	}

	public void SendFile(string connectionId, string fileName) {
		RTKCheck();
		try {
			obj.SetConnectionString(connectionId, fileName);
		} catch (NativeException ex) {
			throw new IPWorksException(ex, "WSServer");
		}
	}

	public void SendText(string connectionId, string text) {
		RTKCheck();
		try {
			obj.SetConnectionOption(connectionId, text);
		} catch (NativeException ex) {
			throw new IPWorksException(ex, "WSServer");
		}
	}

	public void SetUploadStream(string connectionId, Stream stream) {
		RTKCheck();
		try {
			// The caller's Stream is adapted by ByteStream.FromStream before obj sees it.
			obj.SetUploadStream(connectionId, ByteStream.FromStream(stream));
		} catch (NativeException ex) {
			throw new IPWorksException(ex, "WSServer");
		}
	}

	public void Shutdown() {
		RTKCheck();
		try {
			obj.Shutdown();
		} catch (NativeException ex) {
			throw new IPWorksException(ex, "WSServer");
		}
	}

	public void StartListening() {
		RTKCheck();
		try {
			obj.StartListening();
		} catch (NativeException ex) {
			throw new IPWorksException(ex, "WSServer");
		}
	}

	public void StopListening() {
		RTKCheck();
		try {
			obj.StopListening();
		} catch (NativeException ex) {
			throw new IPWorksException(ex, "WSServer");
		}
	}
	#endregion
}

}
