/*
 * Wraps a core HTTPS REST server object, forwarding each property read, property write and action
 * method to it. Core errors of type SecureBlackboxErrorBase are rethrown as this library's
 * exception types. The core reports activity back through the Fire methods, which fill an
 * event-args object, raise the matching public event and copy any values the handler changed into
 * the one-element arrays the core passed in. Handler exceptions are reported through OnError and
 * stored on the core with SetError. The action methods share a license gate that runs at most once
 * per instance, and the three async methods share one in-flight marker.
 */
namespace nsoftware.SecureBlackbox {
	using  System;
	using  System.ComponentModel;
	using  System.Security.Permissions;
	using System.Threading.Tasks;
	using System.IO;


	/// <summary>
	/// Implements the four core event interfaces so the core object created in the constructor can
	/// call back into this instance. Each callback funnels into a public Fire method that raises
	/// the matching .NET event.
	/// </summary>
	public class RESTServer : IDisposable, Core.IHttpExternalSignEvents, Core.IHttpServerEvents2, Core.IConnectionEvents, Core.ISupercoreEvents {
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Returns httpCtx when it has been set, and otherwise falls back to GetHttpContextBase,
		/// which returns null here. Any exception thrown while evaluating either source is
		/// swallowed, so callers get null instead of an exception.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return (httpCtx ?? GetHttpContextBase());
			} catch {
				return null;
			}
		}
		
		/// <summary>
		/// Core server that does all the real work. Every property and action method below
		/// delegates to it, and the Fire methods call its SetError when an event handler throws.
		/// </summary>
		private Core.RestHttpsServer obj;
		/// <summary>
		/// Created once per instance and handed to the core constructor together with this
		/// instance, so the core has its own object to lock on.
		/// </summary>
		private object syncObj;
		private System.ComponentModel.License lob;
		/// <summary>
		/// Runtime license key, or null. The constructor stores its argument here only when the
		/// feature flags are unsupported, and the RuntimeLicense getter and setter can also fill or
		/// clear it.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Becomes true once the license gate has passed and is never reset. Each action method
		/// calls RuntimeKeyStore.CheckKey only while this is still false, so the check runs at most
		/// once per instance unless it throws.
		/// </summary>
		private bool rtk_pass;
		/// <summary>
		/// Chains to the full constructor with no container and no license key. On a system where
		/// the feature flags are unsupported, this leaves the license check to the first action
		/// method.
		/// </summary>
		public RESTServer() : this((System.ComponentModel.IContainer)null, (string) null) {
		}

		public RESTServer(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {
		}

		public RESTServer(System.ComponentModel.IContainer container) : this(container, (string) null) {
		}

		/// <summary>
		/// Name of the async method now running, or "" when none is. CleanupAsync, StartAsync and
		/// StopAsync all use this one field, so starting any of them while another is pending
		/// throws InvalidOperationException.
		/// </summary>
		private string asyncMethodName = "";

		/// <summary>
		/// Registers with the designer container, connects the outer endpoint, builds the core
		/// server, applies default settings, and then settles the license state in that order.
		/// </summary>
		public RESTServer(System.ComponentModel.IContainer container, string rtk) {
			// When a container is supplied, a ContainerHandle wrapping this instance is added to
			// it. A null container skips this step entirely.
			if (container != null) {
				container.Add(new ContainerHandle(this));
			}
			// Runs before the core server is constructed, so the endpoint connection already
			// exists when the core object is created.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
			try {
				syncObj = new object();
				// Passing this makes the current instance the core's event sink, which is how the
				// Fire methods below get called.
				obj = new Core.RestHttpsServer(this, syncObj);
				// These values must match the DefaultValue attributes on the wrapping properties.
				// Designer serialization writes only values that differ from DefaultValue, so a
				// mismatch would make a fresh component look changed or drop a real setting.
				obj.SetAllowCustomRequests(true);
				obj.SetAllowKeepAlive(true);
				obj.SetAuthRealm("SecureBlackbox");
				obj.SetAuthMethods(0);
				obj.SetCompressionLevel(6);
				obj.SetDocumentRoot("");
				// Dirty is the backing setting of the FIPSMode property, which defaults to false.
				obj.SetDirty(false);
				// 20000 milliseconds gives clients 20 seconds to complete the handshake, matching
				// HandshakeTimeout's DefaultValue.
				obj.SetHandshakeTimeout(20000);
				obj.SetHost("");
				// Port 80 with a port range of 0 to 0 matches the DefaultValue attributes on Port,
				// PortRangeFrom and PortRangeTo.
				obj.SetPort(80);
				obj.SetPortRangeFrom(0);
				obj.SetPortRangeTo(0);
				// 360000 milliseconds is 6 minutes (360000 / 1000 / 60), matching SessionTimeout's
				// DefaultValue.
				obj.SetSessionTimeout(360000);
				obj.SetUseChunkedTransfer(false);
				obj.SetUseCompression(false);
				obj.SetCommonName("secureblackbox");
			} catch (Core.SecureBlackboxErrorBase ex) {
			}
			// When the feature flags report support, the gate is opened immediately and the rtk
			// argument is neither stored nor checked.
			if (Core.FeatureFlags.IsSupported()) {
				rtk_pass = true;
			} else {
				// A supplied key is stored and checked at once, so an invalid key fails the
				// constructor itself. rtk_pass is set only if CheckKey returns without throwing.
				if (rtk != null) {
					this.rtk = rtk;
					Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
					rtk_pass = true;
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				} else {
				// With no key, rtk_pass stays false and the check is deferred to the first action
				// method, which will pass the rtk field as it stands at that moment.
				return;
				}
			}
		}

		/// <summary>
		/// Releases lob if present and clears it, then disposes the core server. This runs only
		/// through Dispose(true).
		/// </summary>
		private void MyDispose() {
			if (this.lob != null) {
				this.lob.Dispose();
				this.lob = null;
			}
			if (this.obj != null) {
				this.obj.Dispose();
			}
		}

		///<summary>The component's runtime license key.</summary>
		[Category("RESTServer"), Description("Runtime license key (derived automatically from the development license)."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), DefaultValue("")]
		public string RuntimeLicense {
			// Resolves the key in three steps: an explicit key already held, then a key read from
			// the runtime key store, then "".
			get {
				// A non-empty cached key is returned immediately without touching the store or the
				// endpoint.
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				try {
					// The ref value filled by ReadKey is not used after the call.
					int _LeadingSignature = 0;
					// Any exception from ReadKey is swallowed, leaving rtk as null or empty, so
					// the getter falls through to return "".
					rtk = Core.RuntimeKeyStore.ReadKey(679, typeof(RESTServer), ref _LeadingSignature);
				} catch (System.Exception ex) {
				}
				// A newly read non-empty key is also pushed to the outer endpoint, so reading this
				// property can change endpoint state.
				if (!string.IsNullOrEmpty(rtk)) {
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
				// Null becomes "", so callers never receive null from this getter.
				if (rtk != null) {
					return rtk;
				}
				return "";
			}
			// Changing the key here does not touch rtk_pass. If the gate has already passed, later
			// calls skip CheckKey. If it has not, the next gated call checks whatever rtk holds
			// then.
			set {
				// The literal "-" is the only way to clear a stored key: it nulls the field and
				// sends "" to the endpoint.
				if (value == "-") {
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
				} else {
					// Null or empty values are ignored, so the previous key stays in effect. For
					// example, setting "" after "ABC" leaves rtk as "ABC".
					if (value != null && value.Length > 0) {
						rtk = value;
						Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
					}
				}
			}
		}



		/// <summary>
		/// Only the disposing path releases anything. No finalizer appears in this class, so the
		/// false branch does nothing here.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose ();
			}
		}

		/// <summary>
		/// Finalization is suppressed after releasing resources, following the standard IDisposable
		/// pattern.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		///<summary>Allows to work with underlying SBB component.</summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		/// <summary>
		/// Handler for the core's intercept callback. Its args carry an operation id, an id string
		/// and the underlying core object.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, RESTServerSupercoreInterceptEventArgs e);

		///<summary>Reports an incoming connection.</summary>
		[Description("Reports an incoming connection.")]
		public event OnAcceptHandler OnAccept;
		public delegate void OnAcceptHandler(object sender, RESTServerAcceptEventArgs e);

		///<summary>Fires when a connected client makes an authentication attempt.</summary>
		[Description("Fires when a connected client makes an authentication attempt.")]
		public event OnAuthAttemptHandler OnAuthAttempt;
		public delegate void OnAuthAttemptHandler(object sender, RESTServerAuthAttemptEventArgs e);

		///<summary>Reports an accepted connection.</summary>
		[Description("Reports an accepted connection.")]
		public event OnConnectHandler OnConnect;
		public delegate void OnConnectHandler(object sender, RESTServerConnectEventArgs e);

		///<summary>Reports a request of a non-standard type (method).</summary>
		[Description("Reports a request of a non-standard type (method).")]
		public event OnCustomRequestHandler OnCustomRequest;
		public delegate void OnCustomRequestHandler(object sender, RESTServerCustomRequestEventArgs e);

		///<summary>Supplies a data chunk received within a POST or PUT upload.</summary>
		[Description("Supplies a data chunk received within a POST or PUT upload.")]
		public event OnDataHandler OnData;
		public delegate void OnDataHandler(object sender, RESTServerDataEventArgs e);

		///<summary>Reports a DELETE request.</summary>
		[Description("Reports a DELETE request.")]
		public event OnDeleteRequestHandler OnDeleteRequest;
		public delegate void OnDeleteRequestHandler(object sender, RESTServerDeleteRequestEventArgs e);

		///<summary>Fires to report a disconnected client.</summary>
		[Description("Fires to report a disconnected client.")]
		public event OnDisconnectHandler OnDisconnect;
		public delegate void OnDisconnectHandler(object sender, RESTServerDisconnectEventArgs e);

		///<summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		/// <summary>
		/// Besides reporting core errors, OnError also receives the wrapped exception whenever
		/// another event's handler throws.
		/// </summary>
		public delegate void OnErrorHandler(object sender, RESTServerErrorEventArgs e);

		///<summary>Handles remote or external signing initiated by the server protocol.</summary>
		[Description("Handles remote or external signing initiated by the server protocol.")]
		public event OnExternalSignHandler OnExternalSign;
		/// <summary>
		/// The handler is expected to supply the signed result through the event args, which
		/// FireExternalSign copies back to the core.
		/// </summary>
		public delegate void OnExternalSignHandler(object sender, RESTServerExternalSignEventArgs e);

		///<summary>Reports a file access error to the application.</summary>
		[Description("Reports a file access error to the application.")]
		public event OnFileErrorHandler OnFileError;
		public delegate void OnFileErrorHandler(object sender, RESTServerFileErrorEventArgs e);

		///<summary>Reports a GET request.</summary>
		[Description("Reports a GET request.")]
		public event OnGetRequestHandler OnGetRequest;
		public delegate void OnGetRequestHandler(object sender, RESTServerGetRequestEventArgs e);

		///<summary>Fires when the response headers have been formed and are ready to be sent to the server.</summary>
		[Description("Fires when the response headers have been formed and are ready to be sent to the server.")]
		public event OnHeadersPreparedHandler OnHeadersPrepared;
		public delegate void OnHeadersPreparedHandler(object sender, RESTServerHeadersPreparedEventArgs e);

		///<summary>Reports a HEAD request.</summary>
		[Description("Reports a HEAD request.")]
		public event OnHeadRequestHandler OnHeadRequest;
		public delegate void OnHeadRequestHandler(object sender, RESTServerHeadRequestEventArgs e);

		///<summary>This event notifies the application about an underlying control flow event.</summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnNotificationHandler(object sender, RESTServerNotificationEventArgs e);

		///<summary>Reports an OPTIONS request.</summary>
		[Description("Reports an OPTIONS request.")]
		public event OnOptionsRequestHandler OnOptionsRequest;
		public delegate void OnOptionsRequestHandler(object sender, RESTServerOptionsRequestEventArgs e);

		///<summary>Reports a PATCH request.</summary>
		[Description("Reports a PATCH request.")]
		public event OnPatchRequestHandler OnPatchRequest;
		public delegate void OnPatchRequestHandler(object sender, RESTServerPatchRequestEventArgs e);

		///<summary>Reports a POST request.</summary>
		[Description("Reports a POST request.")]
		public event OnPostRequestHandler OnPostRequest;
		public delegate void OnPostRequestHandler(object sender, RESTServerPostRequestEventArgs e);

		///<summary>Reports a PUT request.</summary>
		[Description("Reports a PUT request.")]
		public event OnPutRequestHandler OnPutRequest;
		public delegate void OnPutRequestHandler(object sender, RESTServerPutRequestEventArgs e);

		///<summary>Reports an attempt to access a resource.</summary>
		[Description("Reports an attempt to access a resource.")]
		public event OnResourceAccessHandler OnResourceAccess;
		public delegate void OnResourceAccessHandler(object sender, RESTServerResourceAccessEventArgs e);

		///<summary>Fires when a client certificate needs to be validated.</summary>
		[Description("Fires when a client certificate needs to be validated.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		public delegate void OnTLSCertValidateHandler(object sender, RESTServerTLSCertValidateEventArgs e);

		///<summary>Reports the setup of a TLS session.</summary>
		[Description("Reports the setup of a TLS session.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		public delegate void OnTLSEstablishedHandler(object sender, RESTServerTLSEstablishedEventArgs e);

		///<summary>Fires when a newly established client connection initiates a TLS handshake.</summary>
		[Description("Fires when a newly established client connection initiates a TLS handshake.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
		public delegate void OnTLSHandshakeHandler(object sender, RESTServerTLSHandshakeEventArgs e);

		///<summary>Requests a pre-shared key for TLS-PSK.</summary>
		[Description("Requests a pre-shared key for TLS-PSK.")]
		public event OnTLSPSKHandler OnTLSPSK;
		public delegate void OnTLSPSKHandler(object sender, RESTServerTLSPSKEventArgs e);

		///<summary>Reports closure of a TLS session.</summary>
		[Description("Reports closure of a TLS session.")]
		public event OnTLSShutdownHandler OnTLSShutdown;
		public delegate void OnTLSShutdownHandler(object sender, RESTServerTLSShutdownEventArgs e);

		///<summary>Reports a TRACE request.</summary>
		[Description("Reports a TRACE request.")]
		public event OnTraceRequestHandler OnTraceRequest;
		public delegate void OnTraceRequestHandler(object sender, RESTServerTraceRequestEventArgs e);

		/// <summary>
		/// The three completion events below are raised from the thread-pool task started by the
		/// matching async method. An error is reported through ErrorCode and Description rather
		/// than by faulting the task, as long as a handler is attached.
		/// </summary>
		public event OnCleanupCompletedHandler CleanupCompleted;
		public delegate void OnCleanupCompletedHandler(object sender, RESTServerAsyncCompletedEventArgs e);

		public event OnStartCompletedHandler StartCompleted;
		public delegate void OnStartCompletedHandler(object sender, RESTServerAsyncCompletedEventArgs e);

		public event OnStopCompletedHandler StopCompleted;
		public delegate void OnStopCompletedHandler(object sender, RESTServerAsyncCompletedEventArgs e);


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets or sets an object that can be used to synchronize access to this component."), Browsable(false)]
		public object SyncRoot {
			// Reads and writes the core's context object directly. Unlike the other properties,
			// exceptions here are not translated.
			get { return obj.GetContext(); }
			set { obj.SetContext(value); }
		}

		/// <summary>
		/// Each Fire method follows the same pattern. It returns immediately when no handler is
		/// attached, fills a fresh args object, invokes the handler, and converts any handler
		/// exception into a SecureBlackboxErrorBase with code -1. That error goes to OnError and
		/// then to obj.SetError.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				RESTServerSupercoreInterceptEventArgs e = new RESTServerSupercoreInterceptEventArgs();
				// Every args object gets its Charset from obj.GetName() before the handler runs.
				e.Charset = obj.GetName();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;


				// Catching System.Exception keeps a throwing handler from unwinding into the
				// core's call stack. The core learns of the failure only through SetError.
				try {
					OnSupercoreIntercept(this, e);
				} catch (System.Exception gee) {
					// Code -1 and a prefix naming the event let OnError handlers tell handler
					// failures apart from core-reported errors.
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + gee.Message);
					// OnError is raised outside any try block here, so an exception thrown by the
					// OnError handler itself propagates to the caller of this Fire method.
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					// SetError runs after OnError, so the core records the failure even when no
					// OnError handler is attached.
					obj.SetError(gee_);
				}
			}
		}

		/// <summary>
		/// The core passes the accept decision as a one-element array. Element 0 is both the
		/// initial value the handler sees and the slot that receives the handler's decision.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
			if (OnAccept != null) {
				RESTServerAcceptEventArgs e = new RESTServerAcceptEventArgs();
				e.Charset = obj.GetName();
				e._RemoteAddress = remoteAddress;
				e._RemotePort = remotePort;
				// Seeding from accept[0] means a handler that does not touch Accept leaves the
				// core's default decision unchanged.
				e._Accept = accept[0];


				try {
					OnAccept(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the Accept event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
				// The copy-back runs even when the handler threw. For example, if accept[0] was
				// true and the handler set Accept to false before throwing, the core still
				// receives false. With no handler attached, the array is never touched.
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		/// Forwards the credentials the core extracted from the request, and returns the allow
		/// decision through allow[0], seeded from its incoming value.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireAuthAttempt(long connectionID, string HTTPMethod, string URI, string authMethod, string username, string password, bool[] allow) {
			if (OnAuthAttempt != null) {
				RESTServerAuthAttemptEventArgs e = new RESTServerAuthAttemptEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._HTTPMethod = HTTPMethod;
				e._URI = URI;
				e._AuthMethod = authMethod;
				e._Username = username;
				e._Password = password;
				e._Allow = allow[0];


				try {
					OnAuthAttempt(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the AuthAttempt event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
				// Whatever Allow holds after the handler, including a value set before the handler
				// threw, becomes the core's decision.
				allow[0] = e._Allow;
			}
		}

		/// <summary>
		/// Notification-only event: nothing flows back to the core except a SetError when the
		/// handler throws.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireConnect(long connectionID, string remoteAddress, int remotePort) {
			if (OnConnect != null) {
				RESTServerConnectEventArgs e = new RESTServerConnectEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._RemoteAddress = remoteAddress;
				e._RemotePort = remotePort;


				try {
					OnConnect(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the Connect event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
			}
		}

		/// <summary>
		/// Raised for request methods outside the dedicated Get, Head, Post and similar events.
		/// handled[0] carries the handler's answer back to the core.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireCustomRequest(long connectionID, string URI, string HTTPMethod, bool[] handled) {
			if (OnCustomRequest != null) {
				RESTServerCustomRequestEventArgs e = new RESTServerCustomRequestEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._URI = URI;
				e._HTTPMethod = HTTPMethod;
				e._Handled = handled[0];


				try {
					OnCustomRequest(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the CustomRequest event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
				// If no handler sets Handled, the value the core passed in goes back unchanged.
				handled[0] = e._Handled;
			}
		}

		/// <summary>
		/// Passes the core's buffer array by reference without copying, so the handler sees the
		/// same array instance the core supplied.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireData(long connectionID, byte[] buffer) {
			if (OnData != null) {
				RESTServerDataEventArgs e = new RESTServerDataEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._Buffer = buffer;


				try {
					OnData(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the Data event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
			}
		}

		/// <summary>
		/// Same handled round trip as the other request events: handled[0] is seeded into the args
		/// and then overwritten with the args' final value.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireDeleteRequest(long connectionID, string URI, bool[] handled) {
			if (OnDeleteRequest != null) {
				RESTServerDeleteRequestEventArgs e = new RESTServerDeleteRequestEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._URI = URI;
				e._Handled = handled[0];


				try {
					OnDeleteRequest(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the DeleteRequest event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
				handled[0] = e._Handled;
			}
		}

		/// <summary>
		/// Only the connection id is reported. There are no out-values to copy back.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireDisconnect(long connectionID) {
			if (OnDisconnect != null) {
				RESTServerDisconnectEventArgs e = new RESTServerDisconnectEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;


				try {
					OnDisconnect(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the Disconnect event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
			}
		}

		/// <summary>
		/// Unlike the other Fire methods, a failing OnError handler is not reported back through
		/// OnError. It goes only to obj.SetError, which avoids re-entering the same handler.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireError(long connectionId, int errorCode, bool fatal, bool remote, string description) {
			if (OnError != null) {
				RESTServerErrorEventArgs e = new RESTServerErrorEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionId = connectionId;
				e._ErrorCode = errorCode;
				e._Fatal = fatal;
				e._Remote = remote;
				e._Description = description;


				try {
					OnError(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the Error event handler: " + gee.Message);
					// The description carries the prefix naming the Error event, so it can be told
					// apart from other handler failures recorded by the core.
					obj.SetError(gee_);
				}
			}
		}

		/// <summary>
		/// Hands the core's signing request to the application. signedData[0] is seeded into the
		/// args and then receives whatever signed data the handler leaves there.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				RESTServerExternalSignEventArgs e = new RESTServerExternalSignEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];


				try {
					OnExternalSign(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the ExternalSign event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
				// The value is copied back whether or not the handler set it, so the core receives
				// signedData[0]'s original value when the handler leaves it alone.
				signedData[0] = e._SignedData;
			}
		}

		/// <summary>
		/// The same callback signature is declared by three core interfaces. Each explicit
		/// implementation forwards to the public FireExternalSign, so one OnExternalSign handler
		/// serves all three.
		/// </summary>
		void Core.IHttpExternalSignEvents.FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			FireExternalSign(connectionID, operationId, hashAlgorithm, pars, data, signedData);
		}

		void Core.IHttpServerEvents2.FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			FireExternalSign(connectionID, operationId, hashAlgorithm, pars, data, signedData);
		}

		void Core.IConnectionEvents.FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			FireExternalSign(connectionID, operationId, hashAlgorithm, pars, data, signedData);
		}

		/// <summary>
		/// Reports the file name and error code from the core. There are no out-values.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireFileError(long connectionID, string fileName, int errorCode) {
			if (OnFileError != null) {
				RESTServerFileErrorEventArgs e = new RESTServerFileErrorEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._FileName = fileName;
				e._ErrorCode = errorCode;


				try {
					OnFileError(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the FileError event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
			}
		}

		/// <summary>
		/// handled[0] is seeded into the args and then receives the handler's final Handled value,
		/// telling the core whether the application produced the response.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireGetRequest(long connectionID, string URI, bool[] handled) {
			if (OnGetRequest != null) {
				RESTServerGetRequestEventArgs e = new RESTServerGetRequestEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._URI = URI;
				e._Handled = handled[0];


				try {
					OnGetRequest(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the GetRequest event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
				handled[0] = e._Handled;
			}
		}

		/// <summary>
		/// Fires once the core has built the response headers for the connection. It is
		/// notification-only, so nothing flows back.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireHeadersPrepared(long connectionID) {
			if (OnHeadersPrepared != null) {
				RESTServerHeadersPreparedEventArgs e = new RESTServerHeadersPreparedEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;


				try {
					OnHeadersPrepared(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the HeadersPrepared event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
			}
		}

		/// <summary>
		/// Same handled round trip as FireGetRequest.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireHeadRequest(long connectionID, string URI, bool[] handled) {
			if (OnHeadRequest != null) {
				RESTServerHeadRequestEventArgs e = new RESTServerHeadRequestEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._URI = URI;
				e._Handled = handled[0];


				try {
					OnHeadRequest(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the HeadRequest event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
				handled[0] = e._Handled;
			}
		}

		/// <summary>
		/// Carries an event id and parameter string from the core. It has no connection id and no
		/// out-values.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				RESTServerNotificationEventArgs e = new RESTServerNotificationEventArgs();
				e.Charset = obj.GetName();
				e._EventID = eventID;
				e._EventParam = eventParam;


				try {
					OnNotification(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the Notification event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
			}
		}

		/// <summary>
		/// Same handled round trip as the other request events.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireOptionsRequest(long connectionID, string URI, bool[] handled) {
			if (OnOptionsRequest != null) {
				RESTServerOptionsRequestEventArgs e = new RESTServerOptionsRequestEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._URI = URI;
				e._Handled = handled[0];


				try {
					OnOptionsRequest(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the OptionsRequest event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
				handled[0] = e._Handled;
			}
		}

		/// <summary>
		/// Same handled round trip as the other request events.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FirePatchRequest(long connectionID, string URI, bool[] handled) {
			if (OnPatchRequest != null) {
				RESTServerPatchRequestEventArgs e = new RESTServerPatchRequestEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._URI = URI;
				e._Handled = handled[0];


				try {
					OnPatchRequest(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the PatchRequest event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
				handled[0] = e._Handled;
			}
		}

		/// <summary>
		/// Same handled round trip. The request body itself arrives separately through OnData.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FirePostRequest(long connectionID, string URI, bool[] handled) {
			if (OnPostRequest != null) {
				RESTServerPostRequestEventArgs e = new RESTServerPostRequestEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._URI = URI;
				e._Handled = handled[0];


				try {
					OnPostRequest(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the PostRequest event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
				handled[0] = e._Handled;
			}
		}

		/// <summary>
		/// Same handled round trip as FirePostRequest.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FirePutRequest(long connectionID, string URI, bool[] handled) {
			if (OnPutRequest != null) {
				RESTServerPutRequestEventArgs e = new RESTServerPutRequestEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._URI = URI;
				e._Handled = handled[0];


				try {
					OnPutRequest(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the PutRequest event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
				handled[0] = e._Handled;
			}
		}

		/// <summary>
		/// Two values flow back: allow[0] and redirectURI[0], each seeded from the core's incoming
		/// element.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireResourceAccess(long connectionID, string HTTPMethod, string URI, bool[] allow, string[] redirectURI) {
			if (OnResourceAccess != null) {
				RESTServerResourceAccessEventArgs e = new RESTServerResourceAccessEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._HTTPMethod = HTTPMethod;
				e._URI = URI;
				e._Allow = allow[0];
				e._RedirectURI = redirectURI[0];


				try {
					OnResourceAccess(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the ResourceAccess event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
				allow[0] = e._Allow;
				// Both copy-backs happen even if the handler threw, so a partially changed args
				// object still reaches the core.
				redirectURI[0] = e._RedirectURI;
			}
		}

		/// <summary>
		/// The handler's Accept value replaces accept[0], which is seeded from the core's default
		/// before the handler runs.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(long connectionID, bool[] accept) {
			if (OnTLSCertValidate != null) {
				RESTServerTLSCertValidateEventArgs e = new RESTServerTLSCertValidateEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._Accept = accept[0];


				try {
					OnTLSCertValidate(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		/// Notification-only event for a completed TLS setup on the connection.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireTLSEstablished(long connectionID) {
			if (OnTLSEstablished != null) {
				RESTServerTLSEstablishedEventArgs e = new RESTServerTLSEstablishedEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;


				try {
					OnTLSEstablished(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the TLSEstablished event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
			}
		}

		/// <summary>
		/// A true Abort left in the args goes back to the core through abort[0]. The initial value
		/// comes from the core.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireTLSHandshake(long connectionID, string serverName, bool[] abort) {
			if (OnTLSHandshake != null) {
				RESTServerTLSHandshakeEventArgs e = new RESTServerTLSHandshakeEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._ServerName = serverName;
				e._Abort = abort[0];


				try {
					OnTLSHandshake(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the TLSHandshake event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
				abort[0] = e._Abort;
			}
		}

		/// <summary>
		/// The handler supplies the key and ciphersuite for the given identity. Both arrays are
		/// seeded from their incoming element 0 and then overwritten with the args' values.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
			if (OnTLSPSK != null) {
				RESTServerTLSPSKEventArgs e = new RESTServerTLSPSKEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._Identity = identity;
				e._PSK = PSK[0];
				e._Ciphersuite = ciphersuite[0];


				try {
					OnTLSPSK(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the TLSPSK event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
				// Assignment order matches the parameter order. Both run regardless of handler
				// success.
				PSK[0] = e._PSK;
				ciphersuite[0] = e._Ciphersuite;
			}
		}

		/// <summary>
		/// Notification-only event for the end of a TLS session.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireTLSShutdown(long connectionID) {
			if (OnTLSShutdown != null) {
				RESTServerTLSShutdownEventArgs e = new RESTServerTLSShutdownEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;


				try {
					OnTLSShutdown(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the TLSShutdown event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
			}
		}

		/// <summary>
		/// Same handled round trip as the other request events.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireTraceRequest(long connectionID, string URI, bool[] handled) {
			if (OnTraceRequest != null) {
				RESTServerTraceRequestEventArgs e = new RESTServerTraceRequestEventArgs();
				e.Charset = obj.GetName();
				e._ConnectionID = connectionID;
				e._URI = URI;
				e._Handled = handled[0];


				try {
					OnTraceRequest(this, e);
				} catch (System.Exception gee) {
					Core.SecureBlackboxErrorBase gee_ = new Core.SecureBlackboxErrorBase(gee, -1, "An unhandled error occurred in the TraceRequest event handler: " + gee.Message);
					if (OnError != null) {
						RESTServerErrorEventArgs e_ = new RESTServerErrorEventArgs();
						e_._ErrorCode = gee_.GetErrorCode();
						e_._Description = gee_.GetDescription();
						OnError(this, e_);
					}
					obj.SetError(gee_);
				}
				handled[0] = e._Handled;
			}
		}

		///<summary>Provides access to external signing and DC parameters.</summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category ("RESTServer"), Description("Provides access to external signing and DC parameters."), ReadOnly(true)]
		public ExternalCrypto ExternalCrypto {
			// Each read builds a new wrapper around the core's settings object, so two reads give
			// different wrapper instances over the same core data. A null core object yields null.
			get {
				try {
					Core.ExternalCryptoSettings val = obj.GetCryptoSettings();
					return ((val != null) ? new ExternalCrypto(val) : null);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}

		/// <summary>
		/// Returning false keeps the designer from serializing this read-only object property.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]private bool ShouldSerializeExternalCrypto()
		{
			return false;
		}
		///<summary>Populates the pinned client details.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category ("RESTServer"), Description("Populates the pinned client details."), ReadOnly(true)]
		public TLSConnectionInfo PinnedClient {
			// A new wrapper is created on each read, and it is null when the core reports no
			// pinned client.
			get {
				try {
					Core.ConnectionInfoCore val = obj.GetPinnedClient();
					return ((val != null) ? new TLSConnectionInfo(val) : null);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]private bool ShouldSerializePinnedClient()
		{
			return false;
		}
		///<summary>Contains the certificate chain of the pinned client.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category ("RESTServer"), Description("Contains the certificate chain of the pinned client.")] 
		public CertificateList PinnedClientChain
			 {
			// Unlike most properties here, core errors surface as SecureBlackboxException rather
			// than SecureBlackboxRESTServerException. The list wrapper is built with a second
			// argument of true, whereas TLSServerChain uses false.
			get {
				try {
					Core.CertificateList2 val = obj.GetPinnedClientCertificates();
					return ((val != null) ? new CertificateList(val, true, 0) : null);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}


		///<summary>Manages network connection settings.</summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category ("RESTServer"), Description("Manages network connection settings."), ReadOnly(true)]
		public SocketSettings SocketSettings {
			// A new wrapper is created on each read. The property is read-only, so settings are
			// changed through the returned object.
			get {
				try {
					Core.SocketSettingsStore val = obj.GetSettings();
					return ((val != null) ? new SocketSettings(val) : null);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]private bool ShouldSerializeSocketSettings()
		{
			return false;
		}

		///<summary>The server's TLS certificates.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category ("RESTServer"), Description("The server's TLS certificates.")] 
		public CertificateList TLSServerChain
			 {
			// Reads the core's GetClientCertificates list, despite this property's name. A null
			// core list gives a null result.
			get {
				try {
					Core.CertificateList2 val = obj.GetClientCertificates();
					return ((val != null) ? new CertificateList(val, false, 0) : null);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			// Passes the wrapper's underlying core list, or null for a null value. Errors surface
			// as SecureBlackboxException.
			set {
				try {
					obj.SetClientCertificates((Core.CertificateList2) ((value != null) ? value.GetUnderlyingObject() : null));
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}


		///<summary>Manages TLS layer settings.</summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category ("RESTServer"), Description("Manages TLS layer settings."), ReadOnly(true)]
		public TLSSettings TLSSettings {
			// A new wrapper over the core's TLS options is created on each read. A null core
			// object yields null.
			get {
				try {
					Core.TlsSettingsData val = obj.GetOptions();
					return ((val != null) ? new TLSSettings(val) : null);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]private bool ShouldSerializeTLSSettings()
		{
			return false;
		}
		///<summary>Provides a list of registered users.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category ("RESTServer"), Description("Provides a list of registered users.")] 
		public UserAccountList Users
			 {
			// Backed by the core's ActiveList. A null core collection gives null, and errors
			// surface as SecureBlackboxException.
			get {
				try {
					Core.UserCollection val = obj.GetActiveList();
					return ((val != null) ? new UserAccountList(val, false, 0) : null);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			// Replaces the core's active list with the wrapper's underlying collection, or with
			// null when value is null.
			set {
				try {
					obj.SetActiveList((Core.UserCollection) ((value != null) ? value.GetUnderlyingObject() : null));
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}



		///<summary>Indicates whether the server is active and is listening to new connections.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(false), Category ("RESTServer"), Description("Indicates whether the server is active and is listening to new connections."), ReadOnly(true)]
		public bool Active {
			// Read-only view of the core's IsActive state. It is not serialized and reflects Start
			// and Stop.
			get {
				try {
					return obj.IsActive();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}


		///<summary>Allows custom requests.</summary>
		[Browsable(true), DefaultValue(true), Category ("RESTServer"), Description("Allows custom requests.")] 
		public bool AllowCustomRequests
			 {
			// The constructor sets this to true, matching the DefaultValue attribute, so custom
			// request methods are allowed unless turned off.
			get {
				try {
					return obj.GetAllowCustomRequests();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
			set {
				try {
					obj.SetAllowCustomRequests(value);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}

		///<summary>Enables or disables keep-alive mode.</summary>
		[Browsable(true), DefaultValue(true), Category ("RESTServer"), Description("Enables or disables keep-alive mode.")] 
		public bool AllowKeepAlive
			 {
			get {
				try {
					return obj.GetAllowKeepAlive();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
			set {
				try {
					obj.SetAllowKeepAlive(value);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}

		///<summary>Specifies authentication realm for digest and NTLM authentication.</summary>
		[Browsable(true), DefaultValue("SecureBlackbox"), Category ("RESTServer"), Description("Specifies authentication realm for digest and NTLM authentication.")] 
		public string AuthRealm
			 {
			// Default "SecureBlackbox" is applied in the constructor and must stay in step with
			// the DefaultValue attribute.
			get {
				try {
					return obj.GetAuthRealm();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
			set {
				try {
					obj.SetAuthRealm(value);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}

		///<summary>Defines allowed HTTP authentication types.</summary>
		[Browsable(true), DefaultValue(0), Category ("RESTServer"), Description("Defines allowed HTTP authentication types.")] 
		public int AuthTypes
			 {
			// Maps to the core's AuthMethods value. The constructor starts it at 0, matching
			// DefaultValue(0).
			get {
				try {
					return obj.GetAuthMethods();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
			set {
				try {
					obj.SetAuthMethods(value);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}


		///<summary>Indicates the bound listening port.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(0), Category ("RESTServer"), Description("Indicates the bound listening port."), ReadOnly(true)]
		public int BoundPort {
			// Read-only value from the core, hidden from the designer.
			get {
				try {
					return obj.GetBoundPort();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}


		///<summary>The default compression level to use.</summary>
		[Browsable(true), DefaultValue(6), Category ("RESTServer"), Description("The default compression level to use.")] 
		public int CompressionLevel
			 {
			// The constructor starts this at 6, matching DefaultValue(6). It only matters when
			// UseCompression is true, which it is not by default.
			get {
				try {
					return obj.GetCompressionLevel();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
			set {
				try {
					obj.SetCompressionLevel(value);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}

		///<summary>The document root of the server.</summary>
		[Browsable(true), DefaultValue(""), Category ("RESTServer"), Description("The document root of the server.")] 
		public string DocumentRoot
			 {
			get {
				try {
					return obj.GetDocumentRoot();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
			set {
				try {
					obj.SetDocumentRoot(value);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}


		///<summary>Reserved.</summary>
		[Browsable(true), DefaultValue(false), Category ("RESTServer"), Description("Reserved.")] 
		public bool FIPSMode
			 {
			// Backed by the core's Dirty flag, which the constructor sets to false to match
			// DefaultValue(false).
			get {
				try {
					return obj.GetDirty();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
			set {
				try {
					obj.SetDirty(value);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}


		///<summary>Specifies the handshake timeout in milliseconds.</summary>
		[Browsable(true), DefaultValue(20000), Category ("RESTServer"), Description("Specifies the handshake timeout in milliseconds.")] 
		public int HandshakeTimeout
			 {
			// The value is in milliseconds. The default of 20000 equals 20 seconds.
			get {
				try {
					return obj.GetHandshakeTimeout();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
			set {
				try {
					obj.SetHandshakeTimeout(value);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}

		///<summary>The host to bind the listening port to.</summary>
		[Browsable(true), DefaultValue(""), Category ("RESTServer"), Description("The host to bind the listening port to.")] 
		public string Host
			 {
			get {
				try {
					return obj.GetHost();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
			set {
				try {
					obj.SetHost(value);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}

		///<summary>Specifies the port number to listen for connections on.</summary>
		[Browsable(true), DefaultValue(80), Category ("RESTServer"), Description("Specifies the port number to listen for connections on.")] 
		public int Port
			 {
			// The constructor starts this at 80, matching DefaultValue(80).
			get {
				try {
					return obj.GetPort();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
			set {
				try {
					obj.SetPort(value);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}

		///<summary>Specifies the lower limit of the listening port range for incoming connections.</summary>
		[Browsable(true), DefaultValue(0), Category ("RESTServer"), Description("Specifies the lower limit of the listening port range for incoming connections.")] 
		public int PortRangeFrom
			 {
			// Both range limits start at 0 in the constructor, matching their DefaultValue
			// attributes.
			get {
				try {
					return obj.GetPortRangeFrom();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
			set {
				try {
					obj.SetPortRangeFrom(value);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}

		///<summary>Specifies the upper limit of the listening port range for incoming connections.</summary>
		[Browsable(true), DefaultValue(0), Category ("RESTServer"), Description("Specifies the upper limit of the listening port range for incoming connections.")] 
		public int PortRangeTo
			 {
			get {
				try {
					return obj.GetPortRangeTo();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
			set {
				try {
					obj.SetPortRangeTo(value);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}

		///<summary>Specifies the default session timeout value in milliseconds.</summary>
		[Browsable(true), DefaultValue(360000), Category ("RESTServer"), Description("Specifies the default session timeout value in milliseconds.")] 
		public int SessionTimeout
			 {
			// The value is in milliseconds. The default of 360000 equals 6 minutes.
			get {
				try {
					return obj.GetSessionTimeout();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
			set {
				try {
					obj.SetSessionTimeout(value);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}

		///<summary>Enables chunked transfer.</summary>
		[Browsable(true), DefaultValue(false), Category ("RESTServer"), Description("Enables chunked transfer.")] 
		public bool UseChunkedTransfer
			 {
			// The constructor starts this at false, matching DefaultValue(false).
			get {
				try {
					return obj.GetUseChunkedTransfer();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
			set {
				try {
					obj.SetUseChunkedTransfer(value);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}

		///<summary>Enables or disables server-side compression.</summary>
		[Browsable(true), DefaultValue(false), Category ("RESTServer"), Description("Enables or disables server-side compression.")] 
		public bool UseCompression
			 {
			get {
				try {
					return obj.GetUseCompression();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
			set {
				try {
					obj.SetUseCompression(value);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}

		///<summary>Specifies the web site name to use in the certificate.</summary>
		[Browsable(true), DefaultValue("secureblackbox"), Category ("RESTServer"), Description("Specifies the web site name to use in the certificate.")] 
		public string WebsiteName
			 {
			// Backed by the core's CommonName. Default "secureblackbox" is set in the constructor,
			// matching DefaultValue.
			get {
				try {
					return obj.GetCommonName();
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
			set {
				try {
					obj.SetCommonName(value);
				} catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxRESTServerException(ex);
				}
			}
		}


		///<summary>Frees allocated server resources and terminates all incoming connections.</summary>
		public void Cleanup() {
			// Every action method opens with this gate. On the first call with rtk_pass false,
			// CheckKey runs against the current rtk field, and the gate is marked passed only if
			// CheckKey returns without throwing. For example, new RESTServer() on a system without
			// feature-flag support checks a null rtk on the first Start call.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				// Delegates to the core's OnStarted.
				obj.OnStarted();
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		/// <summary>
		/// The license gate runs synchronously on the calling thread before any task is created, so
		/// a failed check throws directly instead of faulting the task.
		/// </summary>
		public System.Threading.Tasks.Task CleanupAsync() {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			// This check-then-set on the shared marker is what makes the three async methods
			// mutually exclusive. The synchronous methods never consult it.
			if (asyncMethodName != "") {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			// The marker is set before the task starts, so a second async call made immediately
			// afterwards is already rejected.
			asyncMethodName = "CleanupAsync";
			// The whole body runs on a thread-pool thread. Any exception from obj.OnStarted other
			// than SecureBlackboxErrorBase faults the returned Task, and so does a
			// SecureBlackboxErrorBase when no CleanupCompleted handler is attached, but the
			// finally block still clears the busy marker and raises CleanupCompleted first.
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase saved_ex = null;
				try {
					obj.OnStarted();
				} catch (Core.SecureBlackboxErrorBase ex) {
					saved_ex = ex;
					// When no handler is attached, the exception is wrapped in the library type so
					// the faulted task carries a SecureBlackboxRESTServerException.
					if (CleanupCompleted == null) throw new SecureBlackboxRESTServerException(ex);
				} finally {
					asyncMethodName = "";
					if (CleanupCompleted != null) {
						// On success the args are left with no error fields set, so handlers tell
						// success from failure by whether ErrorCode was filled.
						RESTServerAsyncCompletedEventArgs e = new RESTServerAsyncCompletedEventArgs();
						if (saved_ex != null) {
							e._ErrorCode = saved_ex.GetErrorCode();
							e._Description = saved_ex.GetDescription();
						}
						CleanupCompleted(this, e);
					}
				}
			});
		}



		///<summary>Performs an action or changes a setting.</summary>
		public string Config(string configurationString) {
			// Passes the license gate before anything else, including the locally handled NodeID
			// request.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			// The exact, case-sensitive string "NodeID" is answered locally and never reaches the
			// core. Any other string, including "nodeid", is forwarded to HandleConfig.
			if (configurationString == "NodeID") {
				return NodeInfo.NodeIdentity.GetNodeId();
			}
			try {
				// The core parses and applies the configuration string. Its
				// SecureBlackboxErrorBase errors are rethrown as
				// SecureBlackboxRESTServerException.
				return obj.HandleConfig(configurationString);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Executes an advanced configuration method.</summary>
		public string DoAction(string actionID, string actionParams) {
			// The action id and parameters pass to the core unchanged, and the core's string
			// result is returned as is.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				return obj.DoAction(actionID, actionParams);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Drops a client connection.</summary>
		public void DropClient(long connectionId, bool forced) {
			// The forced flag is passed straight to the core's Disconnect for the given connection
			// id.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.Disconnect(connectionId, forced);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Retrieves the raw data submitted by the client.</summary>
		public byte[] GetRequestBytes(long connectionId, string requestFilter) {
			// Returns the request data the core holds for the connection, with requestFilter
			// passed through untouched.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				return obj.ReadRequestBytes(connectionId, requestFilter);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Returns the value of a request header.</summary>
		public string GetRequestHeader(long connectionId, string headerName) {
			// Looks up one request header by name for the connection through the core.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				return obj.ReadRequestHeader(connectionId, headerName);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Retrieves received data into a stream.</summary>
		public void GetRequestStream(long connectionId, string requestFilter, System.IO.Stream outputStream) {
			// The core writes the request data into the caller's stream. The caller keeps
			// ownership of outputStream.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.CopyRequestData(connectionId, requestFilter, outputStream);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Retrieves the body of a received request as a string.</summary>
		public string GetRequestString(long connectionId, string requestFilter) {
			// The string counterpart of GetRequestBytes, with the same connection id and filter
			// arguments.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				return obj.ReadRequestString(connectionId, requestFilter);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Returns the username as it was submitted by the client.</summary>
		public string GetRequestUsername(long connectionId) {
			// Returns the username the core recorded for the connection's request.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				return obj.ReadRequestUsername(connectionId);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Returns the value of a response header.</summary>
		public string GetResponseHeader(long connectionId, string headerName) {
			// Reads back a response header for the connection, for example one set earlier through
			// SetResponseHeader.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				return obj.ReadResponseHeader(connectionId, headerName);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Lists active REST connections.</summary>
		public string ListClients() {
			// The core formats the list of active clients as a single string.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				return obj.ListClientsText();
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Pins the client connection to the instance of RESTServer.</summary>
		public void PinClient(long connectionId) {
			// Pins the given connection in the core. PinnedClient and PinnedClientChain are the
			// properties that read the core's pinned-client data.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.PinClient(connectionId);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Processes a generic REST request.</summary>
		public byte[] ProcessGenericRequest(long connectionId, byte[] requestBytes) {
			// Hands raw request bytes for the connection to the core and returns the core's
			// response bytes.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				return obj.ProcessGenericRequestBytes(connectionId, requestBytes);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Processes a generic REST request from a stream.</summary>
		public void ProcessGenericRequestStream(long connectionId, string requestHeaders, System.IO.Stream requestData, System.IO.Stream responseData) {
			// Stream form of ProcessGenericRequest. Headers are passed as one string, and the core
			// reads requestData and writes responseData.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.ProcessGenericRequestStreams(connectionId, requestHeaders, requestData, responseData);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Resets the component to default settings.</summary>
		public void Reset() {
			// Forwards to the core's Reset. This wrapper does not itself reapply the values set in
			// the constructor.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.Reset();
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Sets the response body to the specified large byte array.</summary>
		public void SetResponseBytes(long connectionId, byte[] bytes, string contentType, string responseFilter) {
			// Passes the byte array, content type and response filter to the core for the given
			// connection.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.WriteResponseBytes(connectionId, bytes, contentType, responseFilter);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Sets the response body to a specified file's contents.</summary>
		public void SetResponseFile(long connectionId, string fileName, string contentType, string responseFilter) {
			// The core receives only the file name. File access failures can be reported through
			// OnFileError.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.WriteResponseFile(connectionId, fileName, contentType, responseFilter);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Sets the value of a response header or  headers.</summary>
		public void SetResponseHeader(long connectionId, string headerName, string value) {
			// Passes a header name and value through to the core for the connection's response.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.WriteResponseHeader(connectionId, headerName, value);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Sets the response body to a specified string using the content type provided.</summary>
		public void SetResponseJSON(long connectionId, string data, string responseFilter) {
			// The core's RespondJson sets the body. Unlike SetResponseString, no content type
			// argument is given here.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.RespondJson(connectionId, data, responseFilter);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Sets the HTTP status code to be returned to the client.</summary>
		public void SetResponseStatus(long connectionId, int statusCode) {
			// The status code is forwarded without any range check in this wrapper.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.WriteResponseStatus(connectionId, statusCode);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Sets the response body to a stream contents.</summary>
		public void SetResponseStream(long connectionId, System.IO.Stream dataStream, bool closeStream, string contentType, string responseFilter) {
			// closeStream tells the core whether it should close dataStream when it is done with
			// it. The stream is otherwise passed as is.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.WriteResponseStream(connectionId, dataStream, closeStream, contentType, responseFilter);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Sets the response body to the specified string using the content type provided.</summary>
		public void SetResponseString(long connectionId, string dataStr, string contentType, string responseFilter) {
			// The general string form, where the caller chooses the content type. SetResponseJSON
			// and SetResponseXML are the fixed-type variants.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.WriteResponseString(connectionId, dataStr, contentType, responseFilter);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Sets the response body to a specified string with the XML content type.</summary>
		public void SetResponseXML(long connectionId, string data, string responseFilter) {
			// The core's RespondXml sets the body. Like SetResponseJSON, it takes no content type
			// argument.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.RespondXml(connectionId, data, responseFilter);
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		///<summary>Starts the server instance.</summary>
		public void Start() {
			// Blocks the caller until the core's Start returns. Active reflects the result.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.Start();
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		/// <summary>
		/// Same license gate and marker handling as CleanupAsync, so a StartAsync issued while
		/// StopAsync is pending throws InvalidOperationException immediately.
		/// </summary>
		public System.Threading.Tasks.Task StartAsync() {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			if (asyncMethodName != "") {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "StartAsync";
			// The body runs on a thread-pool thread. A SecureBlackboxErrorBase from obj.Start
			// reaches the host through StartCompleted's error fields, or faults the returned Task
			// when no handler is attached. Any other exception type faults the returned Task.
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase saved_ex = null;
				try {
					obj.Start();
				} catch (Core.SecureBlackboxErrorBase ex) {
					saved_ex = ex;
					if (StartCompleted == null) throw new SecureBlackboxRESTServerException(ex);
				} finally {
					// Clearing the marker in finally means a handler running in StartCompleted can
					// already begin another async call.
					asyncMethodName = "";
					if (StartCompleted != null) {
						RESTServerAsyncCompletedEventArgs e = new RESTServerAsyncCompletedEventArgs();
						if (saved_ex != null) {
							e._ErrorCode = saved_ex.GetErrorCode();
							e._Description = saved_ex.GetDescription();
						}
						StartCompleted(this, e);
					}
				}
			});
		}



		///<summary>Stops the server.</summary>
		public void Stop() {
			// Synchronous counterpart of StopAsync. It does not check or set the async marker.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.Stop();
			} catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxRESTServerException(ex);
			}
		}

		/// <summary>
		/// Gate and marker checks run on the caller's thread before the task is queued, as in
		/// StartAsync.
		/// </summary>
		public System.Threading.Tasks.Task StopAsync() {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckKey(679, typeof(RESTServer), rtk);
				rtk_pass = true;
			}
			if (asyncMethodName != "") {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "StopAsync";
			// This mirrors StartAsync. A SecureBlackboxErrorBase from obj.Stop is reported
			// through StopCompleted, or faults the Task when no handler is attached, and the busy
			// marker is cleared before the event fires.
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase saved_ex = null;
				try {
					obj.Stop();
				} catch (Core.SecureBlackboxErrorBase ex) {
					saved_ex = ex;
					if (StopCompleted == null) throw new SecureBlackboxRESTServerException(ex);
				} finally {
					// The marker is cleared before StopCompleted fires, so that handler can start
					// another async operation.
					asyncMethodName = "";
					if (StopCompleted != null) {
						RESTServerAsyncCompletedEventArgs e = new RESTServerAsyncCompletedEventArgs();
						if (saved_ex != null) {
							e._ErrorCode = saved_ex.GetErrorCode();
							e._Description = saved_ex.GetDescription();
						}
						StopCompleted(this, e);
					}
				}
			});
		}

	}

}
