/*
 * Wraps a Core.OAuthClient2 object as a designer-friendly component. The constructor creates the
 * core object, passing itself as the event sink and a new sync object, and seeds the default
 * property values. It then decides whether the runtime key has already been checked. Each property
 * forwards to a core getter or setter and rethrows core errors as SecureBlackboxException or
 * SecureBlackboxOAuthClientException. The core calls back through the Fire methods, which copy
 * arguments into event-args objects, run the user handler and write any out values back through
 * one-element arrays. Public methods check the runtime key once before delegating, and the async
 * variants use a shared marker to refuse overlapping async calls.
 */
using System;
using System.ComponentModel;
using System.Xml.Schema;
using nsoftware.SecureBlackbox;
using System.Threading.Tasks;
using Neo;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The class implements Core.ITlsClientEvents2 and Core.ISupercoreEvents, and the constructor
	/// passes this instance to the core object. The core therefore raises its events by calling the
	/// public Fire methods below, which in turn raise the matching .NET events of this class.
	/// </summary>
	public class OAuthClient : Core.ITlsClientEvents2, Core.ISupercoreEvents, IDisposable {
		/// <summary>
		/// The core object that every property, method and Fire helper uses. It is created in the
		/// constructor and released by MyDispose. If creating it throws a core error, the
		/// constructor swallows the error and later member access finds it unset.
		/// </summary>
		private Core.OAuthClient2 obj;
		/// <summary>
		/// The constructor creates this object and hands it to the core object only. SyncRoot does
		/// not return this field; it reads and writes the core object's context instead.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime key text. The two-argument constructor or the RuntimeLicense setter can assign
		/// it, and the RuntimeLicense getter can fill it lazily from RuntimeKeyStore. The methods
		/// pass this field, as it stands, to ValidateRuntimeKey.
		/// </summary>
		private String rtk;
		/// <summary>
		/// Once true, no method calls ValidateRuntimeKey again. The constructor sets it when
		/// feature flags are supported or when a key was supplied. Otherwise the first public
		/// method sets it after its validation call returns. Assigning a new RuntimeLicense later
		/// does not reset it.
		/// </summary>
		private bool rtk_pass;
		/// <summary>
		/// An empty string means no async call is running. Otherwise the field holds the name of
		/// the running async method, which the refusal message quotes. All three async methods
		/// share this one field.
		/// </summary>
		private string asyncMethodName = "";
		#pragma warning disable CS0414
		private License lob = null;
		#pragma warning restore CS0414

		/// <summary>
		/// Always returns null; GetHttpContext falls back to this result when httpCtx is null.
		/// </summary>
		static object GetHttpContextBase() {
			return null;
		}

		private static object httpCtx = null;
		/// <summary>
		/// Returns httpCtx when it is non-null, otherwise the result of GetHttpContextBase. Any
		/// exception on that path turns into a null result instead of reaching the caller.
		/// </summary>
		static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// The parameterless, key-only and container-only constructors all chain to the
		/// two-argument constructor, with null for whatever they omit.
		/// </summary>
		public OAuthClient() : this(null, null) {}

		public OAuthClient(string rtk) : this(null, rtk) {}

		public OAuthClient(IContainer container) : this(container, null) {}

		public OAuthClient(IContainer container, string rtk) {
			// When a container is given, a handle that disposes this component is added to it.
			if (container != null) {
				container.Add(new ContainerHandle(this));
			}

			// The call runs on every construction, before the core object exists and before any
			// key handling.
			NeoOuterLayerEndpoint.ConnectToSupercore();

			// The setter calls below give the core object the same defaults the DefaultValue
			// attributes advertise, for example AutoRefresh true and Timeout 120000. A core error
			// from any setter is swallowed by the empty catch. The setters after the failing one
			// are skipped, and construction still goes on to the key checks.
			try {
				syncObj = new object();
				// Passing this makes the wrapper the core's event sink, so the Fire methods can
				// run during later calls such as Authorize.
				obj = new Core.OAuthClient2(this,syncObj);
				obj.SetAuthUrl("");
				obj.SetAutoRefresh(true);
				obj.SetClientId("");
				obj.SetClientSecret("");
				obj.SetFailureResponse("");
				// FIPSMode reads and writes this same Dirty value, so this call sets FIPSMode's
				// initial value to false.
				obj.SetDirty(false);
				// GrantType and KeepAlivePolicy are stored as integers in the core. The matching
				// properties cast them to and from their enum types.
				obj.SetGrantType(0);
				obj.SetGrantTypeString("");
				obj.SetKeepAlivePolicy(0);
				obj.SetPassword("");
				obj.SetRedirectUrl("");
				obj.SetRefreshToken("");
				obj.SetScope("");
				obj.SetState("");
				obj.SetSuccessResponse("");
				// 120000 milliseconds is two minutes, matching the DefaultValue on the Timeout
				// property.
				obj.SetTimeout(120000);
				obj.SetTokenUrl("");
				obj.SetUsername("");
			} catch(Core.SecureBlackboxErrorBase) {
			}

			// When feature flags are supported, the check is marked as passed and the method
			// returns before the rtk argument is stored. A key passed to this constructor is then
			// neither kept nor sent to NeoOuterLayerEndpoint.
			if (Core.FeatureFlags.IsSupported()) {
				rtk_pass = true;
				return;
			}

			// A supplied key is stored, validated against the constant 607 and this type, then
			// pushed to NeoOuterLayerEndpoint. If neither branch runs, rtk_pass stays false and
			// the first public method performs the validation with whatever rtk holds at that
			// time.
			if (rtk != null) {
				this.rtk = rtk;
				Core.RuntimeKeyStore.ValidateRuntimeKey(607, typeof(OAuthClient), rtk);
				rtk_pass = true;
				NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
		}

		/// <summary>
		/// Releases lob first and clears it, then disposes the core object. obj is not set to null,
		/// so each later Dispose call reaches obj.Dispose again.
		/// </summary>
		private void MyDispose() {
			if (this.lob != null) {
				this.lob.Dispose();
				this.lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
			[
			DefaultValue(""), 
			Description("Runtime license key (derived automatically from the development license)."),
			Category("OAuthClient"),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
			Browsable(false)
			]
		public string RuntimeLicense {
			// A cached non-empty key is returned at once, without asking the key store.
			get {
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}

				// The lookup starts with a cookie of 0, and any exception from the store is
				// swallowed. rtk then keeps the value it had, which may be null or empty.
				try {
					int cookie = 0;
					rtk = Core.RuntimeKeyStore.GetRuntimeKey(607, typeof(OAuthClient), ref cookie);
				} catch (Exception) {
				}

				// Only a non-empty key is pushed to NeoOuterLayerEndpoint. An empty key returned
				// by the store is cached in rtk but not sent.
				if (!String.IsNullOrEmpty(rtk)) {
					NeoOuterLayerEndpoint.SetRtk(rtk);
				}

				// A null key is reported as an empty string, so the getter never returns null. For
				// example, if the store throws and rtk was null, the result is "".
				if (rtk != null) {
					return rtk;
				}
				return "";
			}
			set {
				// Assigning "-" clears the stored key and sends an empty key to
				// NeoOuterLayerEndpoint. Any cached key is dropped, and the next getter read asks
				// the store again.
				if (value == "-") {
					rtk = null;
					NeoOuterLayerEndpoint.SetRtk("");
					return;
				}

				// A null or empty assignment is ignored and the previous key stays. Any other
				// value replaces rtk and is pushed to NeoOuterLayerEndpoint. It is not validated
				// here; validation happens only while rtk_pass is still false.
				if (value != null && value.Length > 0) {
					rtk = value;
					NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
			}

		/// <summary>
		/// Only the disposing == true path releases anything. With false, the method does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		}

		/// <summary>
		/// Runs the managed cleanup, then tells the garbage collector to skip finalization for this
		/// instance.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		/// <summary>
		/// Each event in this block has its own delegate type taking the sender and a
		/// class-specific event-args object. The Fire method with the matching name fills that
		/// object.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, OAuthClientSupercoreInterceptEventArgs e);
		/// <summary>
		/// Provides information about errors during authorization operations.
		/// </summary>
		[Description("Provides information about errors during authorization operations.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, OAuthClientErrorEventArgs e);
		/// <summary>
		/// Handles remote or external signing initiated by the SignExternal method or other source.
		/// </summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		public delegate void OnExternalSignHandler(object sender, OAuthClientExternalSignEventArgs e);
		/// <summary>
		/// Fires to show the login page to the end-user.
		/// </summary>
		[Description("Fires to show the login page to the end-user.")]
		public event OnLaunchBrowserHandler OnLaunchBrowser;
		public delegate void OnLaunchBrowserHandler(object sender, OAuthClientLaunchBrowserEventArgs e);
		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnNotificationHandler(object sender, OAuthClientNotificationEventArgs e);
		/// <summary>
		/// Fires when a remote TLS party requests a client certificate.
		/// </summary>
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;
		public delegate void OnTLSCertNeededHandler(object sender, OAuthClientTLSCertNeededEventArgs e);
		/// <summary>
		/// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
		/// </summary>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		public delegate void OnTLSCertValidateHandler(object sender, OAuthClientTLSCertValidateEventArgs e);
		/// <summary>
		/// Fires when a TLS handshake with Host successfully completes.
		/// </summary>
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		public delegate void OnTLSEstablishedHandler(object sender, OAuthClientTLSEstablishedEventArgs e);
		/// <summary>
		/// Fires when a new TLS handshake is initiated, before the handshake commences.
		/// </summary>
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
		public delegate void OnTLSHandshakeHandler(object sender, OAuthClientTLSHandshakeEventArgs e);
		/// <summary>
		/// Notifies the application about the PSK key exchange.
		/// </summary>
		[Description("Notifies the application about the PSK key exchange.")]
		public event OnTLSPSKHandler OnTLSPSK;
		public delegate void OnTLSPSKHandler(object sender, OAuthClientTLSPSKEventArgs e);
		/// <summary>
		/// Reports the graceful closure of a TLS connection.
		/// </summary>
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;
		public delegate void OnTLSShutdownHandler(object sender, OAuthClientTLSShutdownEventArgs e);
		/// <summary>
		/// Fired periodically to show how much waiting time is left.
		/// </summary>
		[Description("Fired periodically to show how much waiting time is left.")]
		public event OnWaitHandler OnWait;
		public delegate void OnWaitHandler(object sender, OAuthClientWaitEventArgs e);

		/// <summary>
		/// The three Completed events are raised only from the finally blocks of the async methods.
		/// Whether a handler is attached also decides whether a core error faults the returned task
		/// or only reaches the event.
		/// </summary>
		public event OnAuthorizeCompletedHandler AuthorizeCompleted;
		public delegate void OnAuthorizeCompletedHandler(object sender, OAuthClientAsyncCompletedEventArgs e);

		public event OnCompleteAuthorizationCompletedHandler CompleteAuthorizationCompleted;
		public delegate void OnCompleteAuthorizationCompletedHandler(object sender, OAuthClientAsyncCompletedEventArgs e);

		public event OnStartAuthorizationCompletedHandler StartAuthorizationCompleted;
		public delegate void OnStartAuthorizationCompletedHandler(object sender, OAuthClientAsyncCompletedEventArgs e);


	/// <summary>
	/// Gets or sets an object that can be used to synchronize access to this component.
	/// </summary>
		[
		Browsable(false),
		Description("Gets or sets an object that can be used to synchronize access to this component."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Reads and writes the core object's context rather than the syncObj field created in
			// the constructor.
			get {
				return obj.GetContext();
			}
			set {
				obj.SetContext(value);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept == null) return;
			OAuthClientSupercoreInterceptEventArgs e = new OAuthClientSupercoreInterceptEventArgs();
			e.Charset = obj.GetName();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			// A handler exception is wrapped in a core error with code -1 and the prefixed
			// message. It is reported to OnError when that event has a handler, then stored with
			// obj.SetError. It is not rethrown, so control returns normally to the core.
			try {
				OnSupercoreIntercept(this, e);
			} catch(Exception ex) {
				Core.SecureBlackboxErrorBase err = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
				// OnError is invoked directly here, not through FireError. An exception thrown by
				// that OnError handler is not caught inside this catch block.
				if (OnError != null) {
					OAuthClientErrorEventArgs e1 = new OAuthClientErrorEventArgs();
					e1._ErrorCode = err.GetErrorCode();
					e1._Description = err.GetDescription();
					OnError(this, e1);
				}
				obj.SetError(err);
				return;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Unlike the other Fire methods, a failing OnError handler is not reported to OnError
			// again. The wrapped error with code -1 only goes to obj.SetError, so the handler
			// cannot recurse into itself.
			if (OnError == null) return;
			OAuthClientErrorEventArgs e = new OAuthClientErrorEventArgs();
			e.Charset = obj.GetName();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				OnError(this, e);
			} catch(Exception ex) {
				Core.SecureBlackboxErrorBase err = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.SetError(err);
				return;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign == null) return;
			OAuthClientExternalSignEventArgs e = new OAuthClientExternalSignEventArgs();
			e.Charset = obj.GetName();
			e._OperationId = operationId;
			e._HashAlgorithm = hashAlgorithm;
			e._Pars = pars;
			e._Data = data;
			// Only element 0 is read and written. The core must pass an array of at least one
			// element, or this line throws before any handler runs.
			e._SignedData = signedData[0];
			try {
				OnExternalSign(this, e);
			} catch(Exception ex) {
				Core.SecureBlackboxErrorBase err = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
				if (OnError != null) {
					OAuthClientErrorEventArgs e1 = new OAuthClientErrorEventArgs();
					e1._ErrorCode = err.GetErrorCode();
					e1._Description = err.GetDescription();
					OnError(this, e1);
				}
				obj.SetError(err);
			}
			// The write-back sits after the try/catch, so it also runs when the handler threw. The
			// slot then receives whatever value the handler had set before failing. For example,
			// with an incoming value of "" and a handler that assigns "abc" and then throws,
			// signedData[0] becomes "abc".
			signedData[0] = e._SignedData;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLaunchBrowser(string URL, bool[] handled) {
			if (OnLaunchBrowser == null) return;
			OAuthClientLaunchBrowserEventArgs e = new OAuthClientLaunchBrowserEventArgs();
			e.Charset = obj.GetName();
			e._URL = URL;
			e._Handled = handled[0];
			try {
				OnLaunchBrowser(this, e);
			} catch(Exception ex) {
				Core.SecureBlackboxErrorBase err = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the LaunchBrowser event handler: " + ex.Message);
				if (OnError != null) {
					OAuthClientErrorEventArgs e1 = new OAuthClientErrorEventArgs();
					e1._ErrorCode = err.GetErrorCode();
					e1._Description = err.GetDescription();
					OnError(this, e1);
				}
				obj.SetError(err);
			}
			handled[0] = e._Handled;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification == null) return;
			OAuthClientNotificationEventArgs e = new OAuthClientNotificationEventArgs();
			e.Charset = obj.GetName();
			e._EventID = eventID;
			e._EventParam = eventParam;
			try {
				OnNotification(this, e);
			} catch(Exception ex) {
				Core.SecureBlackboxErrorBase err = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if (OnError != null) {
					OAuthClientErrorEventArgs e1 = new OAuthClientErrorEventArgs();
					e1._ErrorCode = err.GetErrorCode();
					e1._Description = err.GetDescription();
					OnError(this, e1);
				}
				obj.SetError(err);
				return;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames) {
			if (OnTLSCertNeeded == null) return;
			OAuthClientTLSCertNeededEventArgs e = new OAuthClientTLSCertNeededEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;
			e._CANames = CANames;
			try {
				OnTLSCertNeeded(this, e);
			} catch(Exception ex) {
				Core.SecureBlackboxErrorBase err = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
				if (OnError != null) {
					OAuthClientErrorEventArgs e1 = new OAuthClientErrorEventArgs();
					e1._ErrorCode = err.GetErrorCode();
					e1._Description = err.GetDescription();
					OnError(this, e1);
				}
				obj.SetError(err);
				return;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
			if (OnTLSCertValidate == null) return;
			OAuthClientTLSCertValidateEventArgs e = new OAuthClientTLSCertValidateEventArgs();
			e.Charset = obj.GetName();
			e._ServerHost = serverHost;
			e._ServerIP = serverIP;
			e._Accept = accept[0];
			try {
				OnTLSCertValidate(this, e);
			} catch(Exception ex) {
				Core.SecureBlackboxErrorBase err = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
				if (OnError != null) {
					OAuthClientErrorEventArgs e1 = new OAuthClientErrorEventArgs();
					e1._ErrorCode = err.GetErrorCode();
					e1._Description = err.GetDescription();
					OnError(this, e1);
				}
				obj.SetError(err);
			}
			accept[0] = e._Accept;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
			if (OnTLSEstablished == null) return;
			OAuthClientTLSEstablishedEventArgs e = new OAuthClientTLSEstablishedEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;
			e._Version = version;
			e._Ciphersuite = ciphersuite;
			e._ConnectionId = connectionId;
			e._Abort = abort[0];
			try {
				OnTLSEstablished(this, e);
			} catch(Exception ex) {
				Core.SecureBlackboxErrorBase err = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
				if (OnError != null) {
					OAuthClientErrorEventArgs e1 = new OAuthClientErrorEventArgs();
					e1._ErrorCode = err.GetErrorCode();
					e1._Description = err.GetDescription();
					OnError(this, e1);
				}
				obj.SetError(err);
			}
			abort[0] = e._Abort;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort) {
			if (OnTLSHandshake == null) return;
			OAuthClientTLSHandshakeEventArgs e = new OAuthClientTLSHandshakeEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;
			e._Abort = abort[0];
			try {
				OnTLSHandshake(this, e);
			} catch(Exception ex) {
				Core.SecureBlackboxErrorBase err = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
				if (OnError != null) {
					OAuthClientErrorEventArgs e1 = new OAuthClientErrorEventArgs();
					e1._ErrorCode = err.GetErrorCode();
					e1._Description = err.GetDescription();
					OnError(this, e1);
				}
				obj.SetError(err);
			}
			abort[0] = e._Abort;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(string host, string hint) {
			if (OnTLSPSK == null) return;
			OAuthClientTLSPSKEventArgs e = new OAuthClientTLSPSKEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;
			e._Hint = hint;
			try {
				OnTLSPSK(this, e);
			} catch(Exception ex) {
				Core.SecureBlackboxErrorBase err = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
				if (OnError != null) {
					OAuthClientErrorEventArgs e1 = new OAuthClientErrorEventArgs();
					e1._ErrorCode = err.GetErrorCode();
					e1._Description = err.GetDescription();
					OnError(this, e1);
				}
				obj.SetError(err);
				return;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host) {
			if (OnTLSShutdown == null) return;
			OAuthClientTLSShutdownEventArgs e = new OAuthClientTLSShutdownEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;
			try {
				OnTLSShutdown(this, e);
			} catch(Exception ex) {
				Core.SecureBlackboxErrorBase err = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
				if (OnError != null) {
					OAuthClientErrorEventArgs e1 = new OAuthClientErrorEventArgs();
					e1._ErrorCode = err.GetErrorCode();
					e1._Description = err.GetDescription();
					OnError(this, e1);
				}
				obj.SetError(err);
				return;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWait(int timeLeft, bool[] stop) {
			if (OnWait == null) return;
			OAuthClientWaitEventArgs e = new OAuthClientWaitEventArgs();
			e.Charset = obj.GetName();
			e._TimeLeft = timeLeft;
			e._Stop = stop[0];
			try {
				OnWait(this, e);
			} catch(Exception ex) {
				Core.SecureBlackboxErrorBase err = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Wait event handler: " + ex.Message);
				if (OnError != null) {
					OAuthClientErrorEventArgs e1 = new OAuthClientErrorEventArgs();
					e1._ErrorCode = err.GetErrorCode();
					e1._Description = err.GetDescription();
					OnError(this, e1);
				}
				obj.SetError(err);
			}
			stop[0] = e._Stop;
		}

		/// <summary>
		/// The certificates that must be rejected as trust anchors.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(false), 
		Description("The certificates that must be rejected as trust anchors."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public CertificateList BlockedCertificates {
			// Each read builds a new CertificateList wrapper around the core's list with arguments
			// false and 0, or returns null when the core returns null. List-type properties like
			// this one rethrow core errors as SecureBlackboxException, not the
			// OAuthClient-specific exception.
			get {
				try {
					Core.CertificateList2 retVal;
					retVal = obj.GetBlockedCertificates();
					return (retVal!=null)? new CertificateList(retVal, false, 0) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			// The setter passes the wrapped core list, not a copy made here; a null value is
			// passed to the core as null.
			set {
				try {
					obj.SetBlockedCertificates((value!=null)? (Core.CertificateList2)value.GetUnderlyingObject() : null);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// Returns the details of the underlying network connection.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(false), 
		Description("Returns the details of the underlying network connection."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		ReadOnly(true)
		]
		public TLSConnectionInfo ConnectionInfo {
			// Built from the core's GetHandshakeInfo result; a new TLSConnectionInfo wrapper is
			// created on every read.
			get {
				try {
					Core.ConnectionInfoCore retVal;
					retVal = obj.GetHandshakeInfo();
					return (retVal!=null)? new TLSConnectionInfo(retVal) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo() {
			return false;
		}

		/// <summary>
		/// Contains custom parameters of the authorization request.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(false), 
		Description("Contains custom parameters of the authorization request."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public StringNameValuePairList CustomParameters {
			// There is no setter. Callers edit the returned wrapper, which is built over the
			// core's GetCustomParams collection on every read.
			get {
				try {
					Core.StringNameValuePairCollection retVal;
					retVal = obj.GetCustomParams();
					return (retVal!=null)? new StringNameValuePairList(retVal, false, 0) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Provides access to external signing and DC parameters.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		Description("Provides access to external signing and DC parameters."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		ReadOnly(true)
		]
		public ExternalCrypto ExternalCrypto {
			// Backed by the core's GetSigningPolicy. Settings-object properties like this one
			// rethrow core errors as SecureBlackboxOAuthClientException.
			get {
				try {
					Core.ExternalCryptoSettings retVal;
					retVal = obj.GetSigningPolicy();
					return (retVal!=null)? new ExternalCrypto(retVal) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}

		/// <summary>
		/// Additional certificates for chain validation.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(false), 
		Description("Additional certificates for chain validation."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public CertificateList KnownCertificates {
			get {
				try {
					Core.CertificateList2 retVal;
					retVal = obj.GetKnownCertificates();
					return (retVal!=null)? new CertificateList(retVal, false, 0) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetKnownCertificates((value!=null)? (Core.CertificateList2)value.GetUnderlyingObject() : null);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// Additional CRLs for chain validation.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(false), 
		Description("Additional CRLs for chain validation."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public CRLList KnownCRLs {
			get {
				try {
					Core.CrlList retVal;
					retVal = obj.GetKnownCrls();
					return (retVal!=null)? new CRLList(retVal, false, 0) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetKnownCrls((value!=null)? (Core.CrlList)value.GetUnderlyingObject() : null);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// Additional OCSP responses for chain validation.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(false), 
		Description("Additional OCSP responses for chain validation."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public OCSPResponseList KnownOCSPs {
			get {
				try {
					Core.OcspResponseList retVal;
					retVal = obj.GetKnownOcsps();
					return (retVal!=null)? new OCSPResponseList(retVal, false, 0) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetKnownOcsps((value!=null)? (Core.OcspResponseList)value.GetUnderlyingObject() : null);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// The proxy server settings.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		Description("The proxy server settings."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		ReadOnly(true)
		]
		public ProxySettings Proxy {
			// The proxy settings object wraps the core's GetProtocolSettings result.
			get {
				try {
					Core.ProxyOptions retVal;
					retVal = obj.GetProtocolSettings();
					return (retVal!=null)? new ProxySettings(retVal) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}

		/// <summary>
		/// Specifies the redirect URL TLS chain.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(false), 
		Description("Specifies the redirect URL TLS chain."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public CertificateList RedirectURLChain {
			// Backed by the core's GetCertificates and SetCertificates pair rather than a method
			// named after the redirect chain.
			get {
				try {
					Core.CertificateList2 retVal;
					retVal = obj.GetCertificates();
					return (retVal!=null)? new CertificateList(retVal, false, 0) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetCertificates((value!=null)? (Core.CertificateList2)value.GetUnderlyingObject() : null);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// Manages network connection settings.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		Description("Manages network connection settings."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		ReadOnly(true)
		]
		public SocketSettings SocketSettings {
			// Wraps the core's GetSocketSettings store; a new SocketSettings wrapper is made on
			// every read.
			get {
				try {
					Core.SocketSettingsStore retVal;
					retVal = obj.GetSocketSettings();
					return (retVal!=null)? new SocketSettings(retVal) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}

		/// <summary>
		/// The TLS client certificate chain.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(false), 
		Description("The TLS client certificate chain."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public CertificateList TLSClientChain {
			// Backed by the core's GetClientChain and SetClientChain pair.
			get {
				try {
					Core.CertificateList2 retVal;
					retVal = obj.GetClientChain();
					return (retVal!=null)? new CertificateList(retVal, false, 0) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetClientChain((value!=null)? (Core.CertificateList2)value.GetUnderlyingObject() : null);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// The TLS server's certificate chain.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(false), 
		Description("The TLS server's certificate chain."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public CertificateList TLSServerChain {
			// Read-only view of the core's GetReceivedCertificates list. It is the only list
			// wrapper in this class constructed with true as its second argument; the others pass
			// false.
			get {
				try {
					Core.CertificateList2 retVal;
					retVal = obj.GetReceivedCertificates();
					return (retVal!=null)? new CertificateList(retVal, true, 0) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// Manages TLS layer settings.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		Description("Manages TLS layer settings."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		ReadOnly(true)
		]
		public TLSSettings TLSSettings {
			// Wraps the core's GetSessionSettings data in a new TLSSettings object on each read.
			get {
				try {
					Core.TlsSettingsData retVal;
					retVal = obj.GetSessionSettings();
					return (retVal!=null)? new TLSSettings(retVal) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}

		/// <summary>
		/// A list of trusted certificates for chain validation.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(false), 
		Description("A list of trusted certificates for chain validation."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public CertificateList TrustedCertificates {
			// Uses the same null-to-null mapping as the other certificate lists: a null assignment
			// clears the core's list reference.
			get {
				try {
					Core.CertificateList2 retVal;
					retVal = obj.GetTrustedCertificates();
					return (retVal!=null)? new CertificateList(retVal, false, 0) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetTrustedCertificates((value!=null)? (Core.CertificateList2)value.GetUnderlyingObject() : null);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// Contains the access token.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(false), 
		DefaultValue(""), 
		Description("Contains the access token."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string AccessToken {
			// The access token is read from and written to the core unchanged, and core errors
			// surface as SecureBlackboxOAuthClientException. The same pattern holds for the scalar
			// properties that follow.
			get {
				try {
					return obj.GetAccessToken();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetAccessToken(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// Specifies the URL of the authorization server.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(""), 
		Description("Specifies the URL of the authorization server.")
		]
		public string AuthURL {
			get {
				try {
					return obj.GetAuthUrl();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetAuthUrl(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// Specifies whether access token should be automatically refreshed.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(true), 
		Description("Specifies whether access token should be automatically refreshed.")
		]
		public bool AutoRefresh {
			// The default is true, both from the constructor's seeding and from the DefaultValue
			// attribute.
			get {
				try {
					return obj.GetAutoRefresh();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetAutoRefresh(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// Client ID of the application which needs access to the protected resource.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(""), 
		Description("Client ID of the application which needs access to the protected resource.")
		]
		public string ClientID {
			get {
				try {
					return obj.GetClientId();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetClientId(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// Client secret of the application which needs access to the protected resource.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(""), 
		Description("Client secret of the application which needs access to the protected resource.")
		]
		public string ClientSecret {
			get {
				try {
					return obj.GetClientSecret();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetClientSecret(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// The expiration time of access token.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(false), 
		DefaultValue(""), 
		Description("The expiration time of access token."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string ExpiresAt {
			get {
				try {
					return obj.GetExpiresAt();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetExpiresAt(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// Returns access token lifetime in seconds.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(false), 
		DefaultValue(0), 
		Description("Returns access token lifetime in seconds."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		ReadOnly(true)
		]
		public int ExpiresIn {
			// Read-only. The value comes straight from the core's GetExpiresIn, which the summary
			// describes as seconds.
			get {
				try {
					return obj.GetExpiresIn();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// The web page showed to the user by the component on authorization failure.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(""), 
		Description("The web page showed to the user by the component on authorization failure.")
		]
		public string FailureResponse {
			get {
				try {
					return obj.GetFailureResponse();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetFailureResponse(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// Reserved.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(false), 
		Description("Reserved.")
		]
		public bool FIPSMode {
			// Maps to the core's Dirty value, which the constructor seeds with false.
			get {
				try {
					return obj.GetDirty();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetDirty(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// Specifies which protocol flow should be used to authorize the user.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(OAuthClientGrantTypes.ogtAuthorizationCode), 
		Description("Specifies which protocol flow should be used to authorize the user.")
		]
		public OAuthClientGrantTypes GrantType {
			get {
				try {
					// The core integer is cast to the enum without a range check. A value with no
					// named member still comes back as an enum value, just without a name.
					return (OAuthClientGrantTypes) (obj.GetGrantType());
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					// The enum is cast to int and handed to the core unchecked, so any integer
					// stored in the enum type reaches SetGrantType.
					obj.SetGrantType((int) value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// Used to set a custom grant type string.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(""), 
		Description("Used to set a custom grant type string.")
		]
		public string GrantTypeString {
			get {
				try {
					return obj.GetGrantTypeString();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetGrantTypeString(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// Contains the ID Token parameter for JWT.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(false), 
		DefaultValue(""), 
		Description("Contains the ID Token parameter for JWT."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		ReadOnly(true)
		]
		public string IDToken {
			// Read-only copy of the core's ID token string.
			get {
				try {
					return obj.GetIdToken();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// Defines the keep-alive handling policy.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(OAuthClientKeepAlivePolicies.ckapStandardDefined), 
		Description("Defines the keep-alive handling policy.")
		]
		public OAuthClientKeepAlivePolicies KeepAlivePolicy {
			get {
				try {
					// Uses the same unchecked integer-to-enum cast as GrantType.
					return (OAuthClientKeepAlivePolicies) (obj.GetKeepAlivePolicy());
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetKeepAlivePolicy((int) value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// The connecting user's authentication password.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(""), 
		Description("The connecting user's authentication password.")
		]
		public string Password {
			get {
				try {
					return obj.GetPassword();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetPassword(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// The URL where the user is redirected after authorization.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(""), 
		Description("The URL where the user is redirected after authorization.")
		]
		public string RedirectURL {
			get {
				try {
					return obj.GetRedirectUrl();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetRedirectUrl(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// The refresh token, to be used to automatically obtain new access token.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(""), 
		Description("The refresh token, to be used to automatically obtain new access token.")
		]
		public string RefreshToken {
			get {
				try {
					return obj.GetRefreshToken();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetRefreshToken(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// The scope of the request to be authorized.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(""), 
		Description("The scope of the request to be authorized.")
		]
		public string Scope {
			get {
				try {
					return obj.GetScope();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetScope(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// Specifies the state parameter of the authorization request or response.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(""), 
		Description("Specifies the state parameter of the authorization request or response.")
		]
		public string State {
			get {
				try {
					return obj.GetState();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetState(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// The web page showed to the user by the component on authorization success.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(""), 
		Description("The web page showed to the user by the component on authorization success.")
		]
		public string SuccessResponse {
			get {
				try {
					return obj.GetSuccessResponse();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetSuccessResponse(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// Specifies waiting timeout (in milliseconds).
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(120000), 
		Description("Specifies waiting timeout (in milliseconds).")
		]
		public int Timeout {
			// Timeout is in milliseconds according to the summary; the constructor default of
			// 120000 equals two minutes.
			get {
				try {
					return obj.GetTimeout();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetTimeout(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// Returns the access token type.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(false), 
		DefaultValue(""), 
		Description("Returns the access token type."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		ReadOnly(true)
		]
		public string TokenType {
			// Read-only; the core supplies the token type string.
			get {
				try {
					return obj.GetTokenType();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// Specifies the URL of the token endpoint.
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(""), 
		Description("Specifies the URL of the token endpoint.")
		]
		public string TokenURL {
			get {
				try {
					return obj.GetTokenUrl();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetTokenUrl(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// The connecting user's username (login name).
		/// </summary>
		[
		Category("OAuthClient"), 
		Browsable(true), 
		DefaultValue(""), 
		Description("The connecting user's username (login name).")
		]
		public string Username {
			get {
				try {
					return obj.GetUsername();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
			set {
				try {
					obj.SetUsername(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxOAuthClientException(ex);
				}
			}
		}
		/// <summary>
		/// Launches authorization process. 
		/// </summary>
		public bool Authorize() {
			// The first call validates rtk as it stands in the field, which may still be null. It
			// does not go through the RuntimeLicense getter, so that getter's key-store lookup is
			// not triggered here. After the validation call returns, later calls skip it.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateRuntimeKey(607, typeof(OAuthClient), rtk);
				rtk_pass = true;
			}
			try {
				// Runs synchronously on the caller's thread, so the Fire methods, and therefore
				// the user's event handlers, run during this call.
				return obj.Authorize();
			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOAuthClientException(ex);
			}
		}

		/// <summary>
		/// Launches authorization process. 
		/// </summary>
		public Task<bool> AuthorizeAsync() {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateRuntimeKey(607, typeof(OAuthClient), rtk);
				rtk_pass = true;
			}
			// A second call to any of the three async methods while one is running throws here.
			// For example, while StartAuthorizationAsync is running, AuthorizeAsync throws
			// InvalidOperationException quoting 'StartAuthorizationAsync'. Synchronous methods are
			// not checked against this marker.
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			
			// The marker is set on the caller's thread before the task starts, so an immediate
			// second call already sees it.
			asyncMethodName = "AuthorizeAsync";
			// The busy marker is cleared in finally, before AuthorizeCompleted is raised, so a
			// handler of that event may start the next async call. A core error is rethrown only when
			// no AuthorizeCompleted handler is attached; otherwise the task returns false, and the
			// error code and description reach the AuthorizeCompleted event.
			return Task<bool>.Factory.StartNew(delegate {
				// The caught error is kept so the finally block can copy its code and description
				// into the completion event. On success those fields are left unset.
				Core.SecureBlackboxErrorBase ex = null;
				bool retVal = false;
				try {
					// The core call runs on a thread-pool task, so event handlers fired during it
					// run on that thread, not on the caller's.
					retVal = obj.Authorize();
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					ex = e;
					if (AuthorizeCompleted == null) throw new SecureBlackboxOAuthClientException(e);
				}
				finally
				{
					asyncMethodName = "";
					if (AuthorizeCompleted != null)
					{
						OAuthClientAsyncCompletedEventArgs evt = new OAuthClientAsyncCompletedEventArgs();
						if (ex != null) {
							evt._ErrorCode = ex.GetErrorCode();
							evt._Description = ex.GetDescription();
						}
						AuthorizeCompleted(this, evt);
					}
				}
				// Reached only when the core returned or its error was absorbed because a handler
				// exists. In the second case the task result is the initial false.
				return retVal;
			});
		}

		/// <summary>
		/// Completes authorization process. 
		/// </summary>
		/// <param name="redirectedData">Contains user-agent identity pieces that came in request to the "redirect_uri".</param>
		public void CompleteAuthorization(string redirectedData) {
			// Uses the same one-time key check as Authorize.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateRuntimeKey(607, typeof(OAuthClient), rtk);
				rtk_pass = true;
			}
			try {
				// redirectedData goes to the core unchanged; this wrapper does not parse it.
				obj.CompleteAuthorization(redirectedData);
			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOAuthClientException(ex);
			}
		}

		/// <summary>
		/// Completes authorization process. 
		/// </summary>
		/// <param name="redirectedData">Contains user-agent identity pieces that came in request to the "redirect_uri".</param>
		public Task CompleteAuthorizationAsync(string redirectedData) {
			// The key check and the busy check both run before any task is created, so their
			// exceptions reach the caller directly rather than through the task.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateRuntimeKey(607, typeof(OAuthClient), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			
			asyncMethodName = "CompleteAuthorizationAsync";
			// If the core throws, the task faults when no CompleteAuthorizationCompleted handler is
			// attached; otherwise it completes normally and the error reaches that event. The marker
			// is cleared before that event, so its handler may start another async call.
			return Task.Factory.StartNew(delegate {
				Core.SecureBlackboxErrorBase ex = null;
				try {
					obj.CompleteAuthorization(redirectedData);
					// Returning from inside the try still runs the finally block. A successful
					// call therefore also clears the marker and raises
					// CompleteAuthorizationCompleted, with no error fields set.
					return;
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					ex = e;
					if (CompleteAuthorizationCompleted == null) throw new SecureBlackboxOAuthClientException(e);
				}
				finally
				{
					asyncMethodName = "";
					if (CompleteAuthorizationCompleted != null)
					{
						OAuthClientAsyncCompletedEventArgs evt = new OAuthClientAsyncCompletedEventArgs();
						if (ex != null) {
							evt._ErrorCode = ex.GetErrorCode();
							evt._Description = ex.GetDescription();
						}
						CompleteAuthorizationCompleted(this, evt);
					}
				}
			});
		}

		/// <summary>
		/// Provides access to object configuration. 
		/// </summary>
		/// <param name="configurationString">Contains configuration query or assignment statement.</param>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateRuntimeKey(607, typeof(OAuthClient), rtk);
				rtk_pass = true;
			}
		// The exact, case-sensitive string "NodeID" is answered by
		// NodeInfo.NodeIdentity.GetNodeId() without reaching the core. It is only answered after
		// the key check. Any other string, including "nodeid", goes to the core's HandleConfig.
		if (configurationString == "NodeID") {
			return NodeInfo.NodeIdentity.GetNodeId();
		}
			try {
				return obj.HandleConfig(configurationString);
			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOAuthClientException(ex);
			}
		}
		/// <summary>
		/// Invokes an action (method) of the component.
		/// </summary>
		/// <param name="actionID">Action name.</param>
		/// <param name="actionParams">Action parameters.</param>
		public string DoAction(string actionID, string actionParams) {
			// The action name and parameters are passed through unchanged, and the core's string
			// result is returned as is.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateRuntimeKey(607, typeof(OAuthClient), rtk);
				rtk_pass = true;
			}
			try {
				return obj.DoAction(actionID, actionParams);
			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOAuthClientException(ex);
			}
		}
		/// <summary>
		/// Resets the component to its initial state.
		/// </summary>
		public void Reset() {
			// Only the core's state is reset. The wrapper's own fields, such as rtk, rtk_pass and
			// the async marker, are left untouched.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateRuntimeKey(607, typeof(OAuthClient), rtk);
				rtk_pass = true;
			}
			try {
				obj.Reset();
			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOAuthClientException(ex);
			}
		}

		/// <summary>
		/// Prepares authorization. 
		/// </summary>
		public string StartAuthorization() {
			// Returns whatever string the core's StartAuthorization produces, after the same
			// one-time key check as the other methods.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateRuntimeKey(607, typeof(OAuthClient), rtk);
				rtk_pass = true;
			}
			try {
				return obj.StartAuthorization();
			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOAuthClientException(ex);
			}
		}

		/// <summary>
		/// Prepares authorization. 
		/// </summary>
		public Task<string> StartAuthorizationAsync() {
			// Shares the busy marker with AuthorizeAsync and CompleteAuthorizationAsync, so none
			// of them can overlap this call.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateRuntimeKey(607, typeof(OAuthClient), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			
			asyncMethodName = "StartAuthorizationAsync";
			// A failed call yields a null result, and the error is carried by
			// StartAuthorizationCompleted; with no handler attached it faults the task. The marker is
			// cleared first, so that handler may chain the next async call.
			return Task<string>.Factory.StartNew(delegate {
				Core.SecureBlackboxErrorBase ex = null;
				// Starts as null, so a core error absorbed by an attached
				// StartAuthorizationCompleted handler leaves the task's result null.
				string retVal = null;
				try {
					retVal = obj.StartAuthorization();
				}
				catch(Core.SecureBlackboxErrorBase e)
				{
					ex = e;
					if (StartAuthorizationCompleted == null) throw new SecureBlackboxOAuthClientException(e);
				}
				finally
				{
					asyncMethodName = "";
					if (StartAuthorizationCompleted != null)
					{
						OAuthClientAsyncCompletedEventArgs evt = new OAuthClientAsyncCompletedEventArgs();
						if (ex != null) {
							evt._ErrorCode = ex.GetErrorCode();
							evt._Description = ex.GetDescription();
						}
						StartAuthorizationCompleted(this, evt);
					}
				}
				// Reached on success or when the error was handed to the completion event. If no
				// handler was attached, the rethrown exception faults the task instead.
				return retVal;
			});
		}
	}
}
