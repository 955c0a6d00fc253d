/*
 * Wraps a Core.TlsServerHost in a component-style TLS server. The constructor creates the host and
 * sets its default timeouts, port and common name, and most properties and methods forward
 * straight to the host, rethrowing Core.SecureBlackboxErrorBase as a wrapper exception. Events go
 * the other way: the public Fire* methods build an args object, call the matching event, turn a
 * handler exception into an Error event plus obj.SetError, and copy answers back through
 * one-element arrays. Each action method first checks in the runtime key once, guarded by
 * rtk_pass. The *Async methods share the asyncMethodName field, so a second Async call made while
 * one is pending throws InvalidOperationException.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The instance is passed to the Core.TlsServerHost constructor with syncObj, and the public
	/// Fire* methods raise this class's events with the values they are given.
	/// </summary>
	public class TLSServer : IDisposable, Core.IConnectionEvents, Core.ISupercoreEvents {
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// The host holds all server state. Properties read and write it on every access, so this
		/// wrapper caches nothing except the runtime key and the async-busy name.
		/// </summary>
		private Core.TlsServerHost obj;
		/// <summary>
		/// Created once in the constructor and handed to the host. This class never locks on it
		/// itself.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Cached runtime key. While it is null or empty, the RuntimeLicense getter queries
		/// RuntimeKeyStore again on each read.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Once true, the action methods skip RuntimeKeyStore.CheckIn. It is set by the constructor
		/// when FeatureFlags reports support or a key is given, or by the first action method
		/// otherwise.
		/// </summary>
		private bool rtk_pass;
		/// <summary>
		/// Reading may look up and cache a key; writing "-" clears it. Neither the getter nor the
		/// setter touches rtk_pass, so a key set here after the first action method has run is not
		/// checked in again.
		/// </summary>
		[Category("TLSServer")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		public string RuntimeLicense {
			get {
				// A cached non-empty key returns at once, so the store lookup and SetRtk below run
				// only while no key is held.
				if (this.rtk != null && this.rtk.Length > 0)
				    return this.rtk;
				
				// Any exception from the lookup is swallowed. rtk then keeps its previous null or
				// empty value and the getter falls through to return "".
				try	{
					int Index = 0;
					// Index starts at 0 and is passed by reference; the value it comes back with
					// is not used here.
					this.rtk = Core.RuntimeKeyStore.GetLicensedRuntimeKey(851, typeof(TLSServer), ref Index);
				} catch(Exception) {
				}
				
				// Only a non-empty key is pushed to the endpoint, so an empty lookup result leaves
				// the endpoint's key unchanged.
				if (!String.IsNullOrEmpty(this.rtk)) {
					Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
				}
				// The getter never returns null: a null key becomes "" and an empty one is
				// returned as is.
				if (this.rtk != null)
				    return this.rtk;
				return "";
			}
			set {
				// "-" clears the cached key and sets the endpoint's key to "". A later read then
				// repeats the store lookup.
				if (value == "-") {
					this.rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
				}
				else if (value != null && value.Length > 0) {
					this.rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
				}
			}
		}

		static object GetHttpContextBase() {
			return null;
		}
		static object httpCtx = null;
		/// <summary>
		/// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase, which
		/// returns null. Any exception also yields null.
		/// </summary>
		static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}
		/// <summary>
		/// Name of the pending *Async call, or empty when none is pending. Each Async method checks
		/// and sets it on the caller's thread before starting its task, and the task clears it in
		/// its finally block.
		/// </summary>
		private string asyncMethodName = "";

		/// <summary>
		/// Every delegate here takes this wrapper as sender and a dedicated args type. The
		/// *Completed delegates all share TLSServerAsyncCompletedEventArgs.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, TLSServerSupercoreInterceptEventArgs e);

		public delegate void OnAcceptHandler(object sender, TLSServerAcceptEventArgs e);

		/// <summary>
		/// Raised only from the task started by BroadcastDataAsync, after the host call ends; the
		/// synchronous BroadcastData never raises it.
		/// </summary>
		public event OnBroadcastDataCompletedHandler BroadcastDataCompleted;
		public delegate void OnBroadcastDataCompletedHandler(object sender, TLSServerAsyncCompletedEventArgs e);

		public event OnBroadcastTextCompletedHandler BroadcastTextCompleted;
		public delegate void OnBroadcastTextCompletedHandler(object sender, TLSServerAsyncCompletedEventArgs e);

		public event OnCleanupCompletedHandler CleanupCompleted;
		public delegate void OnCleanupCompletedHandler(object sender, TLSServerAsyncCompletedEventArgs e);

		public delegate void OnConnectHandler(object sender, TLSServerConnectEventArgs e);

		public delegate void OnDataHandler(object sender, TLSServerDataEventArgs e);

		public delegate void OnDisconnectHandler(object sender, TLSServerDisconnectEventArgs e);

		public delegate void OnErrorHandler(object sender, TLSServerErrorEventArgs e);

		public event OnExportKeyMaterialCompletedHandler ExportKeyMaterialCompleted;
		public delegate void OnExportKeyMaterialCompletedHandler(object sender, TLSServerAsyncCompletedEventArgs e);

		public delegate void OnExternalSignHandler(object sender, TLSServerExternalSignEventArgs e);

		public delegate void OnNotificationHandler(object sender, TLSServerNotificationEventArgs e);

		public event OnSendDataCompletedHandler SendDataCompleted;
		public delegate void OnSendDataCompletedHandler(object sender, TLSServerAsyncCompletedEventArgs e);

		public event OnSendTextCompletedHandler SendTextCompleted;
		public delegate void OnSendTextCompletedHandler(object sender, TLSServerAsyncCompletedEventArgs e);

		public event OnStartCompletedHandler StartCompleted;
		public delegate void OnStartCompletedHandler(object sender, TLSServerAsyncCompletedEventArgs e);

		public event OnStopCompletedHandler StopCompleted;
		public delegate void OnStopCompletedHandler(object sender, TLSServerAsyncCompletedEventArgs e);

		public delegate void OnTLSCertValidateHandler(object sender, TLSServerTLSCertValidateEventArgs e);

		public delegate void OnTLSEstablishedHandler(object sender, TLSServerTLSEstablishedEventArgs e);

		public delegate void OnTLSHandshakeHandler(object sender, TLSServerTLSHandshakeEventArgs e);

		public delegate void OnTLSPSKHandler(object sender, TLSServerTLSPSKEventArgs e);

		public delegate void OnTLSShutdownHandler(object sender, TLSServerTLSShutdownEventArgs e);

		/// <summary>
		/// The three shorter constructors chain to the four-argument one, with null for the missing
		/// container or key.
		/// </summary>
		public TLSServer() : this(null, null) {}
		public TLSServer(string rtk) : this(null, rtk) {}
		public TLSServer(System.ComponentModel.IContainer container) : this(container, null) {}
		/// <summary>
		/// Order matters: the endpoint is connected before the host is built, and the host's
		/// defaults are set before the key handling that may return early.
		/// </summary>
		public TLSServer(System.ComponentModel.IContainer container, string rtk) {
			// Registering a ContainerHandle lets the container reach this component; with a null
			// container nothing is registered.
			if (container != null)
				container.Add(new ContainerHandle(this));
			// Runs before the try block, so an exception here propagates out of the constructor.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
			// A Core error from the host constructor leaves obj null. A Core error from one of the
			// setters leaves the remaining defaults unset. In both cases construction continues
			// silently.
			try {
				syncObj = new object();
				obj = new Core.TlsServerHost(this, syncObj);
				obj.SetDirty(false);
				// 20000 ms is a 20-second handshake timeout, matching the DefaultValue on
				// HandshakeTimeout.
				obj.SetHandshakeTimeout(20000);
				obj.SetHost("");
				// Port 80 with both range bounds at 0 matches the DefaultValue attributes on Port,
				// PortRangeFrom and PortRangeTo.
				obj.SetPort(80);
				obj.SetPortRangeFrom(0);
				obj.SetPortRangeTo(0);
				// 360000 ms is 6 minutes, matching the DefaultValue on SessionTimeout.
				obj.SetSessionTimeout(360000);
				// Matches the DefaultValue on WebsiteName, which reads this value back through
				// GetCommonName.
				obj.SetCommonName("secureblackbox");
			}
			catch (Core.SecureBlackboxErrorBase) {}

			// When the feature flag is supported, the rtk argument is ignored entirely: it is
			// neither cached, checked in, nor sent to the endpoint.
			if (Core.FeatureFlags.IsSupported()) {
				this.rtk_pass = true;
				return;
			}
			// Any non-null key, including "", is cached, checked in and sent to the endpoint here.
			// With a null key rtk_pass stays false, and the first action method checks in whatever
			// rtk holds by then, possibly null.
			if (rtk != null) {
				this.rtk = rtk;
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), rtk);
				this.rtk_pass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
				return;
			}

		}
		#region IDisposable share

		/// <summary>
		/// This method disposes the object.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			// Only the disposing path does work. The class declares no finalizer, so a false call
			// has nothing to release.
			if (disposing)
			{
				MyDispose();
			}
		}

		/// <summary>
		/// This method disposes the object.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			// Suppressing finalization after MyDispose keeps any finalizer in a derived type from
			// running on an already disposed object.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Released and cleared by MyDispose when it holds a License.
		/// </summary>
		System.ComponentModel.License lob = null;
		/// <summary>
		/// obj is disposed but keeps its reference, so each later Dispose call reaches the host's
		/// Dispose again, and properties still call into the disposed host.
		/// </summary>
		private void MyDispose() {
			if (this.lob != null)
			{
				this.lob.Dispose();
				this.lob = null;
			}
			if (obj != null)
				this.obj.Dispose();
		}
		#endregion
		#region Properties

        /// <summary>
        /// Each of the events below is raised only from its matching Fire* method. With no
        /// subscriber, that method returns at once and leaves any out-array values exactly as the
        /// host passed them.
        /// </summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		
		[Description("Reports an incoming connection.")]
		public event OnAcceptHandler OnAccept;
		
		[Description("Reports an accepted connection.")]
		public event OnConnectHandler OnConnect;
		
		[Description("Supplies a data chunk received from a client.")]
		public event OnDataHandler OnData;
		
		[Description("Fires to report a disconnected client.")]
		public event OnDisconnectHandler OnDisconnect;
		
		/// <summary>
		/// Besides errors reported by the host, this event also receives exceptions thrown by
		/// handlers of the other events. In that case only ErrorCode and Description are filled in.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		
		[Description("Handles remote or external signing initiated by the server protocol.")]
		public event OnExternalSignHandler OnExternalSign;
		
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		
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

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// SyncRoot is stored in the host as its Context, so reads and writes go straight
			// through to the host.
			get { return obj.GetContext(); }
			set { obj.SetContext(value); }
		}
		#endregion

		#region Events

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				TLSServerSupercoreInterceptEventArgs e = new TLSServerSupercoreInterceptEventArgs();
				// Every Fire* method sets the args Charset from the host's GetName.
				e.Charset = this.obj.GetName();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
				}
				catch (Exception ex) {
					// The handler's exception is wrapped with error code -1, and its message is
					// appended to a fixed prefix that names the event.
					Core.SecureBlackboxErrorBase ipwe = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					// OnError is raised synchronously, before SetError. The ConnectionID, Fatal
					// and Remote fields of these args keep their defaults.
					if (OnError != null) {
						TLSServerErrorEventArgs errArgs = new TLSServerErrorEventArgs();
						errArgs._ErrorCode = ipwe.GetErrorCode();
						errArgs._Description = ipwe.GetDescription();
						OnError(this, errArgs);
					}
					// The error is recorded on the host whether or not an OnError handler exists,
					// and the exception is not rethrown.
					this.obj.SetError(ipwe);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
			if (OnAccept != null) {
				TLSServerAcceptEventArgs e = new TLSServerAcceptEventArgs();
				e.Charset = this.obj.GetName();
				e._RemoteAddress = remoteAddress;
				e._RemotePort = remotePort;
				// For example, if the host passes {true} and the handler sets Accept to false,
				// accept[0] becomes false, and the host sees the rejection through the same array.
				e._Accept = accept[0];
				try {
					OnAccept(this, e);
				}
				catch (Exception ex) {
					Core.SecureBlackboxErrorBase ipwe = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
					if (OnError != null) {
						TLSServerErrorEventArgs errArgs = new TLSServerErrorEventArgs();
						errArgs._ErrorCode = ipwe.GetErrorCode();
						errArgs._Description = ipwe.GetDescription();
						OnError(this, errArgs);
					}
					this.obj.SetError(ipwe);
				}
				// The copy-back runs even when the handler threw, so it returns whatever Accept
				// held at that moment.
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnect(long connectionID, string remoteAddress, int remotePort) {
			if (OnConnect != null) {
				TLSServerConnectEventArgs e = new TLSServerConnectEventArgs();
				e.Charset = this.obj.GetName();
				e._ConnectionID = connectionID;
				e._RemoteAddress = remoteAddress;
				e._RemotePort = remotePort;
				try {
					OnConnect(this, e);
				}
				catch (Exception ex) {
					Core.SecureBlackboxErrorBase ipwe = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
					if (OnError != null) {
						TLSServerErrorEventArgs errArgs = new TLSServerErrorEventArgs();
						errArgs._ErrorCode = ipwe.GetErrorCode();
						errArgs._Description = ipwe.GetDescription();
						OnError(this, errArgs);
					}
					this.obj.SetError(ipwe);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireData(long connectionID, byte[] buffer) {
			if (OnData != null) {
				TLSServerDataEventArgs e = new TLSServerDataEventArgs();
				e.Charset = this.obj.GetName();
				e._ConnectionID = connectionID;
				e._Buffer = buffer;
				try {
					OnData(this, e);
				}
				catch (Exception ex) {
					Core.SecureBlackboxErrorBase ipwe = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Data event handler: " + ex.Message);
					if (OnError != null) {
						TLSServerErrorEventArgs errArgs = new TLSServerErrorEventArgs();
						errArgs._ErrorCode = ipwe.GetErrorCode();
						errArgs._Description = ipwe.GetDescription();
						OnError(this, errArgs);
					}
					this.obj.SetError(ipwe);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnect(long connectionID) {
			if (OnDisconnect != null) {
				TLSServerDisconnectEventArgs e = new TLSServerDisconnectEventArgs();
				e.Charset = this.obj.GetName();
				e._ConnectionID = connectionID;
				try {
					OnDisconnect(this, e);
				}
				catch (Exception ex) {
					Core.SecureBlackboxErrorBase ipwe = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
					if (OnError != null) {
						TLSServerErrorEventArgs errArgs = new TLSServerErrorEventArgs();
						errArgs._ErrorCode = ipwe.GetErrorCode();
						errArgs._Description = ipwe.GetDescription();
						OnError(this, errArgs);
					}
					this.obj.SetError(ipwe);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(long connectionID, int errorCode, bool fatal, bool remote, string description) {
			if (OnError != null) {
				TLSServerErrorEventArgs e = new TLSServerErrorEventArgs();
				e.Charset = this.obj.GetName();
				e._ConnectionID = connectionID;
				e._ErrorCode = errorCode;
				e._Fatal = fatal;
				e._Remote = remote;
				e._Description = description;
				try {
					OnError(this, e);
				}
				catch (Exception ex) {
					// OnError is not raised again here, because that would call the handler that
					// just failed. The failure is only recorded on the host.
					Core.SecureBlackboxErrorBase ipwe = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					this.obj.SetError(ipwe);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				TLSServerExternalSignEventArgs e = new TLSServerExternalSignEventArgs();
				e.Charset = this.obj.GetName();
				e._ConnectionID = connectionID;
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try {
					OnExternalSign(this, e);
				}
				catch (Exception ex) {
					Core.SecureBlackboxErrorBase ipwe = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null) {
						TLSServerErrorEventArgs errArgs = new TLSServerErrorEventArgs();
						errArgs._ErrorCode = ipwe.GetErrorCode();
						errArgs._Description = ipwe.GetDescription();
						OnError(this, errArgs);
					}
					this.obj.SetError(ipwe);
				}
				// Written back even after a handler exception, so a partly set SignedData is still
				// returned to the host.
				signedData[0] = e._SignedData;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				TLSServerNotificationEventArgs e = new TLSServerNotificationEventArgs();
				e.Charset = this.obj.GetName();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				}
				catch (Exception ex) {
					Core.SecureBlackboxErrorBase ipwe = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						TLSServerErrorEventArgs errArgs = new TLSServerErrorEventArgs();
						errArgs._ErrorCode = ipwe.GetErrorCode();
						errArgs._Description = ipwe.GetDescription();
						OnError(this, errArgs);
					}
					this.obj.SetError(ipwe);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(long connectionID, bool[] accept) {
			if (OnTLSCertValidate != null) {
				TLSServerTLSCertValidateEventArgs e = new TLSServerTLSCertValidateEventArgs();
				e.Charset = this.obj.GetName();
				e._ConnectionID = connectionID;
				e._Accept = accept[0];
				try {
					OnTLSCertValidate(this, e);
				}
				catch (Exception ex) {
					Core.SecureBlackboxErrorBase ipwe = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if (OnError != null) {
						TLSServerErrorEventArgs errArgs = new TLSServerErrorEventArgs();
						errArgs._ErrorCode = ipwe.GetErrorCode();
						errArgs._Description = ipwe.GetDescription();
						OnError(this, errArgs);
					}
					this.obj.SetError(ipwe);
				}
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(long connectionID) {
			if (OnTLSEstablished != null) {
				TLSServerTLSEstablishedEventArgs e = new TLSServerTLSEstablishedEventArgs();
				e.Charset = this.obj.GetName();
				e._ConnectionID = connectionID;
				try {
					OnTLSEstablished(this, e);
				}
				catch (Exception ex) {
					Core.SecureBlackboxErrorBase ipwe = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
					if (OnError != null) {
						TLSServerErrorEventArgs errArgs = new TLSServerErrorEventArgs();
						errArgs._ErrorCode = ipwe.GetErrorCode();
						errArgs._Description = ipwe.GetDescription();
						OnError(this, errArgs);
					}
					this.obj.SetError(ipwe);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(long connectionID, string serverName, bool[] abort) {
			if (OnTLSHandshake != null) {
				TLSServerTLSHandshakeEventArgs e = new TLSServerTLSHandshakeEventArgs();
				e.Charset = this.obj.GetName();
				e._ConnectionID = connectionID;
				e._ServerName = serverName;
				e._Abort = abort[0];
				try {
					OnTLSHandshake(this, e);
				}
				catch (Exception ex) {
					Core.SecureBlackboxErrorBase ipwe = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
					if (OnError != null) {
						TLSServerErrorEventArgs errArgs = new TLSServerErrorEventArgs();
						errArgs._ErrorCode = ipwe.GetErrorCode();
						errArgs._Description = ipwe.GetDescription();
						OnError(this, errArgs);
					}
					this.obj.SetError(ipwe);
				}
				abort[0] = e._Abort;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
			if (OnTLSPSK != null) {
				TLSServerTLSPSKEventArgs e = new TLSServerTLSPSKEventArgs();
				e.Charset = this.obj.GetName();
				e._ConnectionID = connectionID;
				e._Identity = identity;
				e._PSK = PSK[0];
				e._Ciphersuite = ciphersuite[0];
				try {
					OnTLSPSK(this, e);
				}
				catch (Exception ex) {
					Core.SecureBlackboxErrorBase ipwe = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
					if (OnError != null) {
						TLSServerErrorEventArgs errArgs = new TLSServerErrorEventArgs();
						errArgs._ErrorCode = ipwe.GetErrorCode();
						errArgs._Description = ipwe.GetDescription();
						OnError(this, errArgs);
					}
					this.obj.SetError(ipwe);
				}
				PSK[0] = e._PSK;
				ciphersuite[0] = e._Ciphersuite;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(long connectionID) {
			if (OnTLSShutdown != null) {
				TLSServerTLSShutdownEventArgs e = new TLSServerTLSShutdownEventArgs();
				e.Charset = this.obj.GetName();
				e._ConnectionID = connectionID;
				try {
					OnTLSShutdown(this, e);
				}
				catch (Exception ex) {
					Core.SecureBlackboxErrorBase ipwe = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
					if (OnError != null) {
						TLSServerErrorEventArgs errArgs = new TLSServerErrorEventArgs();
						errArgs._ErrorCode = ipwe.GetErrorCode();
						errArgs._Description = ipwe.GetDescription();
						OnError(this, errArgs);
					}
					this.obj.SetError(ipwe);
				}
			}
		}
		#endregion

		#region Configuration Properties

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Provides access to external signing and DC parameters.")]
		[ReadOnly(true)]
		[Category("TLSServer")]
		public ExternalCrypto ExternalCrypto {
			// Each read builds a new ExternalCrypto around the host's settings object, so two
			// reads give distinct wrappers over the same host data, or null if the host has none.
			get {
				try {
					Core.ExternalCryptoSettings objExtCrypto = this.obj.GetCryptoSettings();
			        if (objExtCrypto != null)
					   return new ExternalCrypto(objExtCrypto);
				}
				catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxTLSServerException(ex);
				}
				return null;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() { return false; }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Populates the pinned client details.")]
		[ReadOnly(true)]
		[Category("TLSServer")]
		public TLSConnectionInfo PinnedClient {
			// A new TLSConnectionInfo is built on every read and reflects the client last chosen
			// through PinClient. It returns null when the host has no pinned client.
			get {
				try {
					Core.ConnectionInfoCore objPinnedClient = this.obj.GetPinnedClient();
			        if (objPinnedClient != null)
					   return new TLSConnectionInfo(objPinnedClient);
				}
				catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxTLSServerException(ex);
				}
				return null;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePinnedClient() { return false; }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Contains the certificate chain of the pinned client.")]
		[Category("TLSServer")]
		public CertificateList PinnedClientChain {
			// Core errors here become SecureBlackboxException rather than
			// SecureBlackboxTLSServerException. The list is built with arguments true and 0,
			// unlike TLSServerChain.
			get {
				try {
					Core.CertificateList2 objPinnedClientChain = this.obj.GetPinnedClientCertificates();
		            if (objPinnedClientChain != null)
			            return new CertificateList(objPinnedClientChain, true, 0);
				}
				catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
				return null;
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Manages network connection settings.")]
		[ReadOnly(true)]
		[Category("TLSServer")]
		public SocketSettings SocketSettings {
			get {
				try {
					Core.SocketSettingsStore objSocketSettings = this.obj.GetSettings();
			        if (objSocketSettings != null)
					   return new SocketSettings(objSocketSettings);
				}
				catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxTLSServerException(ex);
				}
				return null;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() { return false; }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The server's TLS certificates.")]
		[Category("TLSServer")]
		public CertificateList TLSServerChain {
			// The server chain is stored in the host as its ClientCertificates. Each read wraps
			// that list in a new CertificateList.
			get {
				try {
					Core.CertificateList2 objTLSServerChain = this.obj.GetClientCertificates();
		            if (objTLSServerChain != null)
			            return new CertificateList(objTLSServerChain, false, 0);
				}
				catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
				return null;
			}
			set {
				try {
					// Assigning null passes null to the host. Any other value is unwrapped with
					// GetUnderlyingObject and cast to Core.CertificateList2.
					this.obj.SetClientCertificates(value == null ? null : (Core.CertificateList2)value.GetUnderlyingObject());
				}
				catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Manages TLS layer settings.")]
		[ReadOnly(true)]
		[Category("TLSServer")]
		public TLSSettings TLSSettings {
			// Each read wraps the host's current options in a new TLSSettings, or returns null
			// when the host has none.
			get {
				try {
					Core.TlsSettingsData objTLSSettings = this.obj.GetOptions();
			        if (objTLSSettings != null)
					   return new TLSSettings(objTLSSettings);
				}
				catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxTLSServerException(ex);
				}
				return null;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() { return false; }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Indicates whether the server is active and is listening to new connections.")]
		[ReadOnly(true)]
		[Category("TLSServer")]
		[DefaultValue(false)]
		public bool Active {
		// Read straight from the host each time. There is no setter, so Start and Stop are the
		// only ways to change it.
		get {
			try {
				return this.obj.IsActive();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Indicates the bound listening port.")]
		[ReadOnly(true)]
		[Category("TLSServer")]
		[DefaultValue(0)]
		public int BoundPort {
		// Read from the host each time. Unlike Port, it reports the port actually bound, which
		// matters when listening across PortRangeFrom to PortRangeTo.
		get {
			try {
				return this.obj.GetBoundPort();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		}

		/// <summary>
		/// Reserved.
		/// </summary>
		[Browsable(true)]
		[Description("Reserved.")]
		[Category("TLSServer")]
		[DefaultValue(false)]
		public bool FIPSMode {
		// Reads and writes the host's Dirty flag, which the constructor sets to false.
		get {
			try {
				return this.obj.GetDirty();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		set {
			try {
				this.obj.SetDirty(value);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		}

		/// <summary>
		/// Specifies the handshake timeout in milliseconds.
		/// </summary>
		[Browsable(true)]
		[Category("TLSServer")]
		[Description("Specifies the handshake timeout in milliseconds.")]
		[DefaultValue(20000)]
		public int HandshakeTimeout {
		// In milliseconds; the value goes to the host without range checks here.
		get {
			try {
				return this.obj.GetHandshakeTimeout();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		set {
			try {
				this.obj.SetHandshakeTimeout(value);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		}

		[Browsable(true)]
		[Category("TLSServer")]
		[Description("The host to bind the listening port to.")]
		[DefaultValue("")]
		public string Host {
		// The constructor sets this to "", which matches its DefaultValue.
		get {
			try {
				return this.obj.GetHost();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		set {
			try {
				this.obj.SetHost(value);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		}

		/// <summary>
		/// Specifies the port number to listen to.
		/// </summary>
		[Browsable(true)]
		[Category("TLSServer")]
		[Description("Specifies the port number to listen for connections on.")]
		[DefaultValue(80)]
		public int Port {
		// Passed to the host unchanged; no range check is done in this wrapper.
		get {
			try {
				return this.obj.GetPort();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		set {
			try {
				this.obj.SetPort(value);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		}

		/// <summary>
		/// Specifies the lower limit of the listening port range for incoming connections.
		/// </summary>
		[Browsable(true)]
		[Category("TLSServer")]
		[Description("Specifies the lower limit of the listening port range for incoming connections.")]
		[DefaultValue(0)]
		public int PortRangeFrom {
		// Together with PortRangeTo this bounds the listening port. Both default to 0.
		get {
			try {
				return this.obj.GetPortRangeFrom();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		set {
			try {
				this.obj.SetPortRangeFrom(value);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		}

		/// <summary>
		/// Specifies the upper limit of the listening port range for incoming connections.
		/// </summary>
		[Browsable(true)]
		[Category("TLSServer")]
		[Description("Specifies the upper limit of the listening port range for incoming connections.")]
		[DefaultValue(0)]
		public int PortRangeTo {
		get {
			try {
				return this.obj.GetPortRangeTo();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		set {
			try {
				this.obj.SetPortRangeTo(value);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		}

		/// <summary>
		/// Specifies the session timeout value in milliseconds.
		/// </summary>
		[Browsable(true)]
		[Category("TLSServer")]
		[Description("Specifies the default session timeout value in milliseconds.")]
		[DefaultValue(360000)]
		public int SessionTimeout {
		// In milliseconds; the constructor's 360000 is six minutes.
		get {
			try {
				return this.obj.GetSessionTimeout();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		set {
			try {
				this.obj.SetSessionTimeout(value);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		}

		/// <summary>
		/// Specifies the web site name to use in the certificate.
		/// </summary>
		[Browsable(true)]
		[Category("TLSServer")]
		[Description("Specifies the web site name to use in the certificate.")]
		[DefaultValue("secureblackbox")]
		public string WebsiteName {
		// Stored in the host as its CommonName.
		get {
			try {
				return this.obj.GetCommonName();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		set {
			try {
				this.obj.SetCommonName(value);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}
		}

	#endregion
	#region Methods

		/// <summary>
		/// Sends data to all connected clients.
		/// </summary>
		public void BroadcastData(long connectionID, byte[] data) {
			// rtk may still be null here, and that null is passed to CheckIn. rtk_pass is set
			// afterwards, so a CheckIn exception leaves it false for the next call.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			try {
				// The connection ID is forwarded to the host with the data.
				this.obj.BroadcastData(connectionID, data);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}

		/// <summary>
		/// Sends data to all connected clients.
		/// </summary>
		public System.Threading.Tasks.Task BroadcastDataAsync(long connectionID, byte[] data) {
			// The key check and busy check both run on the caller's thread, so their exceptions
			// are thrown from this call instead of faulting the task.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			// The busy name is shared by every Async method. For example, calling SendTextAsync
			// while this call is pending throws, naming BroadcastDataAsync.
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			// Set before the task starts, so a second call made right after this one returns
			// already sees the method as busy.
			asyncMethodName = "BroadcastDataAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				// Only Core errors are captured and reported through the completed event, or
				// rethrown when no BroadcastDataCompleted handler is attached. Any other exception
				// faults the returned Task, and the finally block still clears the busy flag and
				// raises the event with no error code.
				Core.SecureBlackboxErrorBase asyncException = null;
				try {
					this.obj.BroadcastData(connectionID, data);
				}
				catch (Core.SecureBlackboxErrorBase __ex) {
					asyncException = __ex;
					if (BroadcastDataCompleted == null) throw new SecureBlackboxTLSServerException(__ex);
				}
				finally {
					asyncMethodName = "";
					// The completed event runs on the task's thread, not the caller's. With a
					// handler attached the returned Task does not fault for Core errors, so the
					// handler must read the error code from the event args; without one the
					// Task faults.
					if (BroadcastDataCompleted != null) {
						var evt = new TLSServerAsyncCompletedEventArgs();
						if (asyncException != null) {
							evt._ErrorCode = asyncException.GetErrorCode();
							evt._Description = asyncException.GetDescription();
						}
						BroadcastDataCompleted(this, evt);
					}
				}
			});
		}

		/// <summary>
		/// Sends text to all connected clients.
		/// </summary>
		public void BroadcastText(long connectionId, string text) {
			// Same flow as BroadcastData, but it passes a string to the host's BroadcastText.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.BroadcastText(connectionId, text);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}

		/// <summary>
		/// Sends text to all connected clients.
		/// </summary>
		public System.Threading.Tasks.Task BroadcastTextAsync(long connectionId, string text) {
			// Follows the same pattern as BroadcastDataAsync. Core errors reach
			// BroadcastTextCompleted as an error code when a handler is attached, and otherwise
			// fault the returned Task as SecureBlackboxTLSServerException.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "BroadcastTextAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase asyncException = null;
				try {
					this.obj.BroadcastText(connectionId, text);
				}
				catch (Core.SecureBlackboxErrorBase __ex) {
					asyncException = __ex;
					if (BroadcastTextCompleted == null) throw new SecureBlackboxTLSServerException(__ex);
				}
				finally {
					// Cleared before the completed event runs, so a handler may start another
					// Async call.
					asyncMethodName = "";
					if (BroadcastTextCompleted != null) {
						var evt = new TLSServerAsyncCompletedEventArgs();
						if (asyncException != null) {
							evt._ErrorCode = asyncException.GetErrorCode();
							evt._Description = asyncException.GetDescription();
						}
						BroadcastTextCompleted(this, evt);
					}
				}
			});
		}

		/// <summary>
		/// Cleans up the component.
		/// </summary>
		public void Cleanup() {
			// Forwards to the host's OnStarted method.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.OnStarted();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}

		/// <summary>
		/// Cleans up the component.
		/// </summary>
		public System.Threading.Tasks.Task CleanupAsync() {
			// Runs the same host OnStarted call as Cleanup on a task, and reports through
			// CleanupCompleted.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "CleanupAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase asyncException = null;
				try {
					this.obj.OnStarted();
				}
				catch (Core.SecureBlackboxErrorBase __ex) {
					asyncException = __ex;
					if (CleanupCompleted == null) throw new SecureBlackboxTLSServerException(__ex);
				}
				finally {
					asyncMethodName = "";
					if (CleanupCompleted != null) {
						var evt = new TLSServerAsyncCompletedEventArgs();
						if (asyncException != null) {
							evt._ErrorCode = asyncException.GetErrorCode();
							evt._Description = asyncException.GetDescription();
						}
						CleanupCompleted(this, evt);
					}
				}
			});
		}

		/// <summary>
		/// Sends a configuration command to the component.
		/// </summary>
		public string Config(string configurationString) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
		    // "NodeID" is answered locally from NodeIdentity and never reaches the host. Any other
		    // string goes to HandleConfig.
		    if (configurationString == "NodeID")
				return NodeInfo.NodeIdentity.GetNodeId();
			try {
				return this.obj.HandleConfig(configurationString);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}

		/// <summary>
		/// Invokes an advanced method.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			// The action ID and parameters go to the host unchanged, and the host's string result
			// is returned.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			try {
				return this.obj.DoAction(actionID, actionParams);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}

		/// <summary>
		/// Disconnects a client.
		/// </summary>
		public void DropClient(long connectionId, bool forced) {
			// Maps to the host's Disconnect, passing the forced flag through.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.Disconnect(connectionId, forced);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}

		/// <summary>
		/// Exports keying material from the current TLS session.
		/// </summary>
		public void ExportKeyMaterial(long connectionID, string lbl, byte[] context, int len) {
			// The host call's result is not returned; this method only reports failure, by
			// throwing.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.ExportKeyingMaterial(connectionID, lbl, context, len);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}

		/// <summary>
		/// Exports keying material from the current TLS session.
		/// </summary>
		public System.Threading.Tasks.Task ExportKeyMaterialAsync(long connectionID, string lbl, byte[] context, int len) {
			// Same pattern as the other Async methods. ExportKeyMaterialCompleted carries only an
			// error code and description, with no exported bytes.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "ExportKeyMaterialAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase asyncException = null;
				try {
					this.obj.ExportKeyingMaterial(connectionID, lbl, context, len);
				}
				catch (Core.SecureBlackboxErrorBase __ex) {
					asyncException = __ex;
					if (ExportKeyMaterialCompleted == null) throw new SecureBlackboxTLSServerException(__ex);
				}
				finally {
					asyncMethodName = "";
					if (ExportKeyMaterialCompleted != null) {
						var evt = new TLSServerAsyncCompletedEventArgs();
						if (asyncException != null) {
							evt._ErrorCode = asyncException.GetErrorCode();
							evt._Description = asyncException.GetDescription();
						}
						ExportKeyMaterialCompleted(this, evt);
					}
				}
			});
		}

		/// <summary>
		/// Returns the list of connected clients.
		/// </summary>
		public string ListClients() {
			// Returns the host's text listing as is.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			try {
				return this.obj.ListClientsText();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}

		/// <summary>
		/// Pins the specified connection.
		/// </summary>
		public void PinClient(long connectionId) {
			// Selects the connection that PinnedClient and PinnedClientChain then report.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.PinClient(connectionId);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}

		/// <summary>
		/// Resets the internal state of the component.
		/// </summary>
		public void Reset() {
			// Resets the host's internal state; nothing in this wrapper, such as the cached key or
			// async busy name, is cleared.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.Reset();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}

		/// <summary>
		/// Sends data to a connected client.
		/// </summary>
		public void SendData(long connectionID, byte[] buffer) {
			// Sends to the single connection given, through the host's SendDataTo.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.SendDataTo(connectionID, buffer);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}

		/// <summary>
		/// Sends data to a connected client.
		/// </summary>
		public System.Threading.Tasks.Task SendDataAsync(long connectionID, byte[] buffer) {
			// Same pattern as the other Async methods. The buffer is captured by the task and read
			// only when the task runs.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "SendDataAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase asyncException = null;
				try {
					this.obj.SendDataTo(connectionID, buffer);
				}
				catch (Core.SecureBlackboxErrorBase __ex) {
					asyncException = __ex;
					if (SendDataCompleted == null) throw new SecureBlackboxTLSServerException(__ex);
				}
				finally {
					asyncMethodName = "";
					if (SendDataCompleted != null) {
						var evt = new TLSServerAsyncCompletedEventArgs();
						if (asyncException != null) {
							evt._ErrorCode = asyncException.GetErrorCode();
							evt._Description = asyncException.GetDescription();
						}
						SendDataCompleted(this, evt);
					}
				}
			});
		}

		/// <summary>
		/// Sends a keep-alive heartbeat to the client.
		/// </summary>
		public void SendKeepAlive(long connectionId) {
			// Forwards the connection ID to the host's SendKeepAlive.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.SendKeepAlive(connectionId);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}

		/// <summary>
		/// Sends text to a connected client.
		/// </summary>
		public void SendText(long connectionId, string text) {
			// Sends through the host's SendTextTo.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.SendTextTo(connectionId, text);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}

		/// <summary>
		/// Sends text to a connected client.
		/// </summary>
		public System.Threading.Tasks.Task SendTextAsync(long connectionId, string text) {
			// Same pattern as the other Async methods. The text is captured and sent when the task
			// runs.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "SendTextAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase asyncException = null;
				try {
					this.obj.SendTextTo(connectionId, text);
				}
				catch (Core.SecureBlackboxErrorBase __ex) {
					asyncException = __ex;
					if (SendTextCompleted == null) throw new SecureBlackboxTLSServerException(__ex);
				}
				finally {
					asyncMethodName = "";
					if (SendTextCompleted != null) {
						var evt = new TLSServerAsyncCompletedEventArgs();
						if (asyncException != null) {
							evt._ErrorCode = asyncException.GetErrorCode();
							evt._Description = asyncException.GetDescription();
						}
						SendTextCompleted(this, evt);
					}
				}
			});
		}

		/// <summary>
		/// Start listening to incoming connections on a specific port.
		/// </summary>
		public void Start() {
			// The host listens using the Host, Port and port range set beforehand. Active and
			// BoundPort then report the result.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.Start();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}

		/// <summary>
		/// Start listening to incoming connections on a specific port.
		/// </summary>
		public System.Threading.Tasks.Task StartAsync() {
			// StartCompleted, when attached, runs on the task thread after the host's Start
			// returns or fails.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "StartAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase asyncException = null;
				try {
					this.obj.Start();
				}
				catch (Core.SecureBlackboxErrorBase __ex) {
					asyncException = __ex;
					if (StartCompleted == null) throw new SecureBlackboxTLSServerException(__ex);
				}
				finally {
					asyncMethodName = "";
					if (StartCompleted != null) {
						var evt = new TLSServerAsyncCompletedEventArgs();
						if (asyncException != null) {
							evt._ErrorCode = asyncException.GetErrorCode();
							evt._Description = asyncException.GetDescription();
						}
						StartCompleted(this, evt);
					}
				}
			});
		}

		/// <summary>
		/// Stops the server.
		/// </summary>
		public void Stop() {
			// Forwards to the host's Stop, rethrowing Core errors as
			// SecureBlackboxTLSServerException.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.Stop();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxTLSServerException(ex);
			}
		}

		/// <summary>
		/// Stops the server.
		/// </summary>
		public System.Threading.Tasks.Task StopAsync() {
			// Like StartAsync, it is rejected while any other Async call is pending, including
			// StartAsync itself.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.CheckIn(851, typeof(TLSServer), this.rtk);
				this.rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "StopAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase asyncException = null;
				try {
					this.obj.Stop();
				}
				catch (Core.SecureBlackboxErrorBase __ex) {
					asyncException = __ex;
					if (StopCompleted == null) throw new SecureBlackboxTLSServerException(__ex);
				}
				finally {
					asyncMethodName = "";
					if (StopCompleted != null) {
						var evt = new TLSServerAsyncCompletedEventArgs();
						if (asyncException != null) {
							evt._ErrorCode = asyncException.GetErrorCode();
							evt._Description = asyncException.GetDescription();
						}
						StopCompleted(this, evt);
					}
				}
			});
		}
		#endregion
	}
}
