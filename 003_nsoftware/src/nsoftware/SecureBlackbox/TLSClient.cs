/*
 * Wraps a core TLS client object (obj) in a public component with events, properties, and
 * synchronous and asynchronous methods. Each public method first runs a one-time runtime license
 * check, then forwards to obj and rethrows core SecureBlackboxException2 failures as public
 * exception types. Callbacks run the other way: obj calls the Fire methods through the two core
 * event interfaces, and each builds an args object and runs the user's handler. Handler exceptions
 * are turned into error reports on obj, and handler decisions are copied back through one-element
 * arrays. The Async methods run the same core calls on a worker task, allow one at a time through
 * asyncMethodName, and report through the matching Completed events.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Runtime.Versioning;
using System.ComponentModel.Design.Serialization;
using System.IO;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// Implements both core event interfaces so the core object can call back into this instance; the
/// class owns obj and disposes it in MyDispose.
/// </summary>
public class TLSClient : Core.ITlsEvents2, Core.ISupercoreEvents, IDisposable {
	/// <summary>
	/// Allows to work with underlying SBB component.
	/// </summary>
	[Description("Allows to work with underlying SBB component.")]
	public event OnSupercoreInterceptHandler OnSupercoreIntercept;
	/// <summary>
	/// Information about errors during data delivery.
	/// </summary>
	[Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError;
	/// <summary>
	/// Handles remote or external signing initiated by the SignExternal method or other source.
	/// </summary>
	[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
	public event OnExternalSignHandler OnExternalSign;
	/// <summary>
	/// This event notifies the application about an underlying control flow event.
	/// </summary>
	[Description("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification;
	/// <summary>
	/// Fires when a remote TLS party requests a client certificate.
	/// </summary>
	[Description("Fires when a remote TLS party requests a client certificate.")]
	public event OnTLSCertNeededHandler OnTLSCertNeeded;
	/// <summary>
	/// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
	/// </summary>
	[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
	public event OnTLSCertValidateHandler OnTLSCertValidate;
	/// <summary>
	/// Fires when a TLS handshake with Host successfully completes.
	/// </summary>
	[Description("Fires when a TLS handshake with Host successfully completes.")]
	public event OnTLSEstablishedHandler OnTLSEstablished;
	/// <summary>
	/// Fires when a new TLS handshake is initiated, before the handshake commences.
	/// </summary>
	[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
	public event OnTLSHandshakeHandler OnTLSHandshake;
	/// <summary>
	/// Notifies the application about the PSK key exchange.
	/// </summary>
	[Description("Notifies the application about the PSK key exchange.")]
	public event OnTLSPSKHandler OnTLSPSK;
	/// <summary>
	/// Reports the graceful closure of a TLS connection.
	/// </summary>
	[Description("Reports the graceful closure of a TLS connection.")]
	public event OnTLSShutdownHandler OnTLSShutdown;

	/// <summary>
	/// One delegate per event; every Fire method in this class passes this instance as sender and a
	/// newly built args object for each firing.
	/// </summary>
	public delegate void OnSupercoreInterceptHandler(Object sender, TLSClientSupercoreInterceptEventArgs e);
	public delegate void OnErrorHandler(Object sender, TLSClientErrorEventArgs e);
	public delegate void OnExternalSignHandler(Object sender, TLSClientExternalSignEventArgs e);
	public delegate void OnNotificationHandler(Object sender, TLSClientNotificationEventArgs e);
	public delegate void OnTLSCertNeededHandler(Object sender, TLSClientTLSCertNeededEventArgs e);
	public delegate void OnTLSCertValidateHandler(Object sender, TLSClientTLSCertValidateEventArgs e);
	public delegate void OnTLSEstablishedHandler(Object sender, TLSClientTLSEstablishedEventArgs e);
	public delegate void OnTLSHandshakeHandler(Object sender, TLSClientTLSHandshakeEventArgs e);
	public delegate void OnTLSPSKHandler(Object sender, TLSClientTLSPSKEventArgs e);
	public delegate void OnTLSShutdownHandler(Object sender, TLSClientTLSShutdownEventArgs e);
	/// <summary>
	/// All nine completion delegates share TLSClientAsyncCompletedEventArgs; on success the Async
	/// methods leave its error code and description unassigned.
	/// </summary>
	public delegate void OnConnectCompletedHandler(Object sender, TLSClientAsyncCompletedEventArgs e);
	public delegate void OnDisconnectCompletedHandler(Object sender, TLSClientAsyncCompletedEventArgs e);
	public delegate void OnExportKeyMaterialCompletedHandler(Object sender, TLSClientAsyncCompletedEventArgs e);
	public delegate void OnReceiveAllDataCompletedHandler(Object sender, TLSClientAsyncCompletedEventArgs e);
	public delegate void OnSendDataCompletedHandler(Object sender, TLSClientAsyncCompletedEventArgs e);
	public delegate void OnSendStreamCompletedHandler(Object sender, TLSClientAsyncCompletedEventArgs e);
	public delegate void OnSendTextCompletedHandler(Object sender, TLSClientAsyncCompletedEventArgs e);
	public delegate void OnStartTLSCompletedHandler(Object sender, TLSClientAsyncCompletedEventArgs e);
	public delegate void OnStopTLSCompletedHandler(Object sender, TLSClientAsyncCompletedEventArgs e);

	/// <summary>
	/// Raised on the worker task at the end of ConnectAsync, after the busy flag is cleared.
	/// Attaching a handler also changes error handling: core failures are reported here instead of
	/// faulting the returned Task.
	/// </summary>
	public event OnConnectCompletedHandler ConnectCompleted;

	public event OnDisconnectCompletedHandler DisconnectCompleted;

	public event OnExportKeyMaterialCompletedHandler ExportKeyMaterialCompleted;

	public event OnReceiveAllDataCompletedHandler ReceiveAllDataCompleted;

	public event OnSendDataCompletedHandler SendDataCompleted;

	public event OnSendStreamCompletedHandler SendStreamCompleted;

	public event OnSendTextCompletedHandler SendTextCompleted;

	public event OnStartTLSCompletedHandler StartTLSCompleted;

	public event OnStopTLSCompletedHandler StopTLSCompleted;


	/// <summary>
	/// Always returns null; GetHttpContext falls back to it when httpCtx is null.
	/// </summary>
	private static object GetHttpContextBase() {
		return null;
	}

	/// <summary>
	/// Returns the static httpCtx when it is set, otherwise the base fallback; any exception thrown
	/// on the way is swallowed and turned into null.
	/// </summary>
	private static object GetHttpContext() {
		try {
			return httpCtx ?? GetHttpContextBase();
		} catch {
			return null;
		}
	}

	/// <summary>
	/// Name of the running Async method, or empty when none is running. Every Async method checks
	/// it to refuse an overlapping call, sets it before starting its task, and clears it in its
	/// finally block.
	/// </summary>
	private string asyncMethodName = "";

	/// <summary>
	/// Core engine that every property and method forwards to; the constructor creates it with this
	/// instance as its event sink, so the Fire methods below are its callbacks.
	/// </summary>
	private Core.TlsClient obj;
	/// <summary>
	/// Lock object handed to the core at construction; SyncRoot does not read this field and goes
	/// through obj's context accessors instead.
	/// </summary>
	private object syncObj;
	/// <summary>
	/// Runtime license key, taken from the constructor argument or from RuntimeLicense, and passed
	/// to every deferred license validation.
	/// </summary>
	private string rtk;
	/// <summary>
	/// Becomes true once a license check has passed or been skipped. While it is false, the first
	/// public method call validates and then sets it, so later calls skip the check.
	/// </summary>
	private bool rtk_pass = false;
	private static readonly object licenseManagerLock = new object();
	/// <summary>
	/// Released and nulled in MyDispose before the core object is disposed.
	/// </summary>
	private License lob;

	/// <summary>
	/// Static, so one value is shared by every instance; GetHttpContext reads it.
	/// </summary>
	private static object httpCtx = null;

	/// <summary>
	/// Chains to the full constructor with no container and no key. Validation is then deferred to
	/// the first method call, unless the license checker reports support.
	/// </summary>
	public TLSClient() : this(null, null) {
	}

	/// <summary>
	/// Supplying a key here makes the full constructor validate it immediately instead of on first
	/// use.
	/// </summary>
	public TLSClient(string rtk) : this(null, rtk) {
	}

	/// <summary>
	/// Registers with a designer or component container, with no key.
	/// </summary>
	public TLSClient(System.ComponentModel.IContainer container) : this(container, null) {
	}

	/// <summary>
	/// Registration with the container and the endpoint connection both happen before the core
	/// object is built. Licensing runs last, so with a supplied key a failed validation throws out
	/// of the constructor after obj already exists. With neither license support nor a key, rtk
	/// stays null and rtk_pass stays false.
	/// </summary>
	public TLSClient(System.ComponentModel.IContainer container, string rtk)  {
		if (container != null) {
			container.Add(new ContainerHandle(this));
		}
		Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

		try {
			syncObj = new object();

			obj = new Core.TlsClient(this, syncObj);
			// Starts the core with its dirty flag cleared; FIPSMode reads and writes that flag, so
			// FIPSMode starts as false, matching its DefaultValue.
			obj.SetDirty(false);


		} catch (Core.SecureBlackboxException2) {
		}

		// When the license checker reports support, validation is skipped entirely and any key
		// argument is ignored and not stored.
		if (Core.LicenseChecker.IsSupported()) {
			rtk_pass = true;
			return;
		}
		// The key is stored before validation and rtk_pass is set only after it, so a throwing
		// validation leaves the flag false. On success the same key is pushed to the endpoint.
		if (rtk != null) {
			this.rtk = rtk;
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
			Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			return;
		}
	}

	/// <summary>
	/// Disposes the license object first, then the core object; lob is set to null so a repeated
	/// call skips it.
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
	/// Called by the core; with no handler attached nothing happens. A handler exception is wrapped
	/// with error code -1, reported through OnError when that is attached, and recorded on obj
	/// through SetError. It is not rethrown to the core's call.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
		if (this.OnSupercoreIntercept != null) {
			TLSClientSupercoreInterceptEventArgs e = new TLSClientSupercoreInterceptEventArgs();
			// Every args object built in this class takes its Charset from obj.GetName().
			e.Charset = obj.GetName();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;

			try {
				this.OnSupercoreIntercept(this, e);
			} catch (Exception ex2) {
				Core.SecureBlackboxException2 e2 = new Core.SecureBlackboxException2(ex2, (int)(-1), "An unhandled error occurred in the SupercoreIntercept event handler: " + ex2.Message);
				if (this.OnError != null) {
					TLSClientErrorEventArgs errorArgs2  = new TLSClientErrorEventArgs();
					errorArgs2._ErrorCode = e2.GetErrorCode();
					errorArgs2._Description = e2.GetDescription();
					this.OnError(this, errorArgs2);
				}
				obj.SetError(e2);
			}
		}

	}


	/// <summary>
	/// Unlike the other Fire methods, a handler exception here is sent only to obj.SetError and not
	/// back into OnError, so a throwing Error handler is not invoked again for its own failure.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, bool fatal, bool remote, string description) {
		if (this.OnError != null) {
			TLSClientErrorEventArgs e = new TLSClientErrorEventArgs();
			e.Charset = obj.GetName();
			e._ErrorCode = errorCode;
			e._Fatal = fatal;
			e._Remote = remote;
			e._Description = description;


			try {
				this.OnError(this, e);
			} catch (Exception ex2) {
				Core.SecureBlackboxException2 e2 = new Core.SecureBlackboxException2(ex2, (int)(-1), "An unhandled error occurred in the Error event handler: " + ex2.Message);
				obj.SetError(e2);
			}
		}

	}


	/// <summary>
	/// signedData is a one-element in/out slot: element 0 seeds e._SignedData, and the handler's
	/// final value is written back afterwards. With a handler attached, an empty array throws
	/// IndexOutOfRangeException at the read; with none, the array is untouched.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
		if (this.OnExternalSign != null) {
			TLSClientExternalSignEventArgs e = new TLSClientExternalSignEventArgs();
			e.Charset = obj.GetName();
			e._OperationId = operationId;
			e._HashAlgorithm = hashAlgorithm;
			e._Pars = pars;
			e._Data = data;
			e._SignedData = signedData[0];

			try {
				this.OnExternalSign(this, e);
			} catch (Exception ex2) {
				Core.SecureBlackboxException2 e2 = new Core.SecureBlackboxException2(ex2, (int)(-1), "An unhandled error occurred in the ExternalSign event handler: " + ex2.Message);
				if (this.OnError != null) {
					TLSClientErrorEventArgs errorArgs2  = new TLSClientErrorEventArgs();
					errorArgs2._ErrorCode = e2.GetErrorCode();
					errorArgs2._Description = e2.GetDescription();
					this.OnError(this, errorArgs2);
				}
				obj.SetError(e2);
			}
			// Written back after the try/catch, so a value the handler set before throwing still
			// reaches the core.
			signedData[0] = e._SignedData;

		}

	}


	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(string eventID, string eventParam) {
		if (this.OnNotification != null) {
			TLSClientNotificationEventArgs e = new TLSClientNotificationEventArgs();
			e.Charset = obj.GetName();
			e._EventID = eventID;
			e._EventParam = eventParam;


			try {
				this.OnNotification(this, e);
			} catch (Exception ex2) {
				Core.SecureBlackboxException2 e2 = new Core.SecureBlackboxException2(ex2, (int)(-1), "An unhandled error occurred in the Notification event handler: " + ex2.Message);
				if (this.OnError != null) {
					TLSClientErrorEventArgs errorArgs2  = new TLSClientErrorEventArgs();
					errorArgs2._ErrorCode = e2.GetErrorCode();
					errorArgs2._Description = e2.GetDescription();
					this.OnError(this, errorArgs2);
				}
				obj.SetError(e2);
			}
		}

	}

	/// <summary>
	/// Fires when a remote TLS party requests a client certificate.
	/// </summary>

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSCertNeeded(string host, string CANames) {
		// Host and CA names reach the handler as given; this method reads nothing back from the
		// args object afterwards.
		if (this.OnTLSCertNeeded != null) {
			TLSClientTLSCertNeededEventArgs e = new TLSClientTLSCertNeededEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;
			e._CANames = CANames;


			try {
				this.OnTLSCertNeeded(this, e);
			} catch (Exception ex2) {
				Core.SecureBlackboxException2 e2 = new Core.SecureBlackboxException2(ex2, (int)(-1), "An unhandled error occurred in the TLSCertNeeded event handler: " + ex2.Message);
				if (this.OnError != null) {
					TLSClientErrorEventArgs errorArgs2  = new TLSClientErrorEventArgs();
					errorArgs2._ErrorCode = e2.GetErrorCode();
					errorArgs2._Description = e2.GetDescription();
					this.OnError(this, errorArgs2);
				}
				obj.SetError(e2);
			}
		}

	}


	/// <summary>
	/// accept[0] carries the core's preliminary verdict into e._Accept, and the handler's value
	/// replaces it afterwards. For example, if the core passes false and the handler sets Accept to
	/// true, the core sees true on return. With no handler attached, the core's own value stands.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
		if (this.OnTLSCertValidate != null) {
			TLSClientTLSCertValidateEventArgs e = new TLSClientTLSCertValidateEventArgs();
			e.Charset = obj.GetName();
			e._ServerHost = serverHost;
			e._ServerIP = serverIP;
			e._Accept = accept[0];

			try {
				this.OnTLSCertValidate(this, e);
			} catch (Exception ex2) {
				Core.SecureBlackboxException2 e2 = new Core.SecureBlackboxException2(ex2, (int)(-1), "An unhandled error occurred in the TLSCertValidate event handler: " + ex2.Message);
				if (this.OnError != null) {
					TLSClientErrorEventArgs errorArgs2  = new TLSClientErrorEventArgs();
					errorArgs2._ErrorCode = e2.GetErrorCode();
					errorArgs2._Description = e2.GetDescription();
					this.OnError(this, errorArgs2);
				}
				obj.SetError(e2);
			}
			// Copied back after the catch, so a handler that set Accept and then threw still has
			// its choice applied.
			accept[0] = e._Accept;

		}

	}


	/// <summary>
	/// abort[0] works like accept in FireTLSCertValidate: it is seeded from the core and
	/// overwritten with the handler's e._Abort. The args store the same connectionId array
	/// reference, not a copy.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
		if (this.OnTLSEstablished != null) {
			TLSClientTLSEstablishedEventArgs e = new TLSClientTLSEstablishedEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;
			e._Version = version;
			e._Ciphersuite = ciphersuite;
			e._ConnectionId = connectionId;
			e._Abort = abort[0];

			try {
				this.OnTLSEstablished(this, e);
			} catch (Exception ex2) {
				Core.SecureBlackboxException2 e2 = new Core.SecureBlackboxException2(ex2, (int)(-1), "An unhandled error occurred in the TLSEstablished event handler: " + ex2.Message);
				if (this.OnError != null) {
					TLSClientErrorEventArgs errorArgs2  = new TLSClientErrorEventArgs();
					errorArgs2._ErrorCode = e2.GetErrorCode();
					errorArgs2._Description = e2.GetDescription();
					this.OnError(this, errorArgs2);
				}
				obj.SetError(e2);
			}
			// Runs whether or not the handler threw, so the core always gets the latest Abort
			// value when a handler is attached.
			abort[0] = e._Abort;

		}

	}

	/// <summary>
	/// Fires when a new TLS handshake is initiated, before the handshake commences.
	/// </summary>

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSHandshake(string host, bool[] abort) {
		// Uses the same one-element abort slot as FireTLSEstablished: the core's value goes in,
		// and the handler's value comes back out even after a handler exception.
		if (this.OnTLSHandshake != null) {
			TLSClientTLSHandshakeEventArgs e = new TLSClientTLSHandshakeEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;
			e._Abort = abort[0];

			try {
				this.OnTLSHandshake(this, e);
			} catch (Exception ex2) {
				Core.SecureBlackboxException2 e2 = new Core.SecureBlackboxException2(ex2, (int)(-1), "An unhandled error occurred in the TLSHandshake event handler: " + ex2.Message);
				if (this.OnError != null) {
					TLSClientErrorEventArgs errorArgs2  = new TLSClientErrorEventArgs();
					errorArgs2._ErrorCode = e2.GetErrorCode();
					errorArgs2._Description = e2.GetDescription();
					this.OnError(this, errorArgs2);
				}
				obj.SetError(e2);
			}
			abort[0] = e._Abort;

		}

	}


	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSPSK(string host, string hint) {
		if (this.OnTLSPSK != null) {
			TLSClientTLSPSKEventArgs e = new TLSClientTLSPSKEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;
			e._Hint = hint;


			try {
				this.OnTLSPSK(this, e);
			} catch (Exception ex2) {
				Core.SecureBlackboxException2 e2 = new Core.SecureBlackboxException2(ex2, (int)(-1), "An unhandled error occurred in the TLSPSK event handler: " + ex2.Message);
				if (this.OnError != null) {
					TLSClientErrorEventArgs errorArgs2  = new TLSClientErrorEventArgs();
					errorArgs2._ErrorCode = e2.GetErrorCode();
					errorArgs2._Description = e2.GetDescription();
					this.OnError(this, errorArgs2);
				}
				obj.SetError(e2);
			}
		}

	}


	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSShutdown(string host) {
		if (this.OnTLSShutdown != null) {
			TLSClientTLSShutdownEventArgs e = new TLSClientTLSShutdownEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;


			try {
				this.OnTLSShutdown(this, e);
			} catch (Exception ex2) {
				Core.SecureBlackboxException2 e2 = new Core.SecureBlackboxException2(ex2, (int)(-1), "An unhandled error occurred in the TLSShutdown event handler: " + ex2.Message);
				if (this.OnError != null) {
					TLSClientErrorEventArgs errorArgs2  = new TLSClientErrorEventArgs();
					errorArgs2._ErrorCode = e2.GetErrorCode();
					errorArgs2._Description = e2.GetDescription();
					this.OnError(this, errorArgs2);
				}
				obj.SetError(e2);
			}
		}

	}




	/// <summary>
	/// Each read wraps the core list in a new CertificateList, so two reads return separate
	/// wrappers, and a null core list gives null. Assigning null passes null to the core. Otherwise
	/// the wrapper's underlying object is cast to CertificateList2 and handed over, and that cast
	/// throws InvalidCastException if the object is of another type.
	/// </summary>
	[Description("The certificates that must be rejected as trust anchors.")]
	[Category("TLSClient")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public CertificateList BlockedCertificates {
		get {
			try {
				Core.CertificateList2 certificates = obj.GetBlockedCertificates();
				return (certificates != null) ? new CertificateList(certificates, false, 0) : null;
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxException(e);
			}

		}

		set {
			try {
				obj.SetBlockedCertificates((value != null) ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxException(e);
			}
		}
	}




	/// <summary>
	/// Built afresh from the core's handshake info on each read; it has no setter, and designer
	/// serialization hides it.
	/// </summary>
	[Description("Returns the details of the underlying network connection.")]
	[Category("TLSClient")]
	[Browsable(false)]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public TLSConnectionInfo ConnectionInfo {
		get {
			try {
				Core.ConnectionInfoCore info = obj.GetHandshakeInfo();
				return (info != null) ? new TLSConnectionInfo(info) : null;
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxTLSClientException(e);
			}

		}
	}
	/// <summary>
	/// Designer hook found through the ShouldSerialize-plus-property-name convention; returning
	/// false keeps this property out of generated designer code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeConnectionInfo() {
		return false;
	}




	/// <summary>
	/// There is no setter; each read builds a new ExternalCrypto around obj.GetSigningPolicy(), or
	/// returns null when the core returns null.
	/// </summary>
	[Description("Provides access to external signing and DC parameters.")]
	[Category("TLSClient")]
	[Browsable(true)]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public ExternalCrypto ExternalCrypto {
		get {
			try {
				Core.ExternalCryptoSettings crypto = obj.GetSigningPolicy();
				return (crypto != null) ? new ExternalCrypto(crypto) : null;
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxTLSClientException(e);
			}

		}
	}
	/// <summary>
	/// Same false-returning designer hook as ConnectionInfo, so ExternalCrypto is never written
	/// into designer code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeExternalCrypto() {
		return false;
	}




	/// <summary>
	/// Same wrap-on-read, unwrap-on-write pattern as BlockedCertificates. Errors are rethrown as
	/// SecureBlackboxException, not the TLS-specific exception that the scalar properties use.
	/// </summary>
	[Category("TLSClient")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Additional certificates for chain validation.")]
	public CertificateList KnownCertificates {
		get {
			try {
				Core.CertificateList2 certificates = obj.GetKnownCertificates();
				return (certificates != null) ? new CertificateList(certificates, false, 0) : null;
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxException(e);
			}

		}
		set {
			try {
				obj.SetKnownCertificates((value != null) ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxException(e);
			}
		}
	}




	/// <summary>
	/// CRLs are wrapped in a CRLList over Core.CrlList; the setter casts the wrapper's underlying
	/// object to CrlList, and null clears the core's list.
	/// </summary>
	[Description("Additional CRLs for chain validation.")]
	[Category("TLSClient")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public CRLList KnownCRLs {
		get {
			try {
				Core.CrlList crls = obj.GetKnownCrls();
				return (crls != null) ? new CRLList(crls, false, 0) : null;
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxException(e);
			}

		}
		set {
			try {
				obj.SetKnownCrls((value != null) ? (Core.CrlList)value.GetUnderlyingObject() : null);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxException(e);
			}
		}
	}




	/// <summary>
	/// OCSP responses follow the list pattern: a new OCSPResponseList per read, and the underlying
	/// OcspResponseList is handed back on write.
	/// </summary>
	[Description("Additional OCSP responses for chain validation.")]
	[Category("TLSClient")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public OCSPResponseList KnownOCSPs {
		get {
			try {
				Core.OcspResponseList responses = obj.GetKnownOcsps();
				return (responses != null) ? new OCSPResponseList(responses, false, 0) : null;
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxException(e);
			}

		}
		set {
			try {
				obj.SetKnownOcsps((value != null) ? (Core.OcspResponseList)value.GetUnderlyingObject() : null);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxException(e);
			}
		}
	}




	/// <summary>
	/// Built from obj.GetProtocolSettings() on every read; it has no setter.
	/// </summary>
	[Category("TLSClient")]
	[Browsable(true)]
	[ReadOnly(true)]
	[Description("The proxy server settings.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public ProxySettings Proxy {
		get {
			try {
				Core.ProxyOptions ps = obj.GetProtocolSettings();
				return (ps != null) ? new ProxySettings(ps) : null;
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxTLSClientException(e);
			}

		}
	}
	/// <summary>
	/// Keeps Proxy out of designer-generated code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() {
		return false;
	}




	/// <summary>
	/// Each read wraps obj.GetSocketSettings() in a new SocketSettings; a null core object gives
	/// null.
	/// </summary>
	[Description("Manages network connection settings.")]
	[Category("TLSClient")]
	[ReadOnly(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public SocketSettings SocketSettings {
		get {
			try {
				Core.SocketSettingsStore ss = obj.GetSocketSettings();
				return (ss != null) ? new SocketSettings(ss) : null;
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxTLSClientException(e);
			}

		}
	}
	/// <summary>
	/// Keeps SocketSettings out of designer-generated code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSocketSettings() {
		return false;
	}


	/// <summary>
	/// Reads and writes the core's client chain, using the same list wrapping and null handling as
	/// the other certificate lists.
	/// </summary>
	[Description("The TLS client certificate chain.")]
	[Category("TLSClient")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public CertificateList TLSClientChain {
		get {
			try {
				Core.CertificateList2 chain = obj.GetClientChain();
				return (chain != null) ? new CertificateList(chain, false, 0) : null;
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxException(e);
			}

		}
		set {
			try {
				obj.SetClientChain((value != null) ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxException(e);
			}
		}
	}




	/// <summary>
	/// Read-only view of the certificates received from the server. Unlike the other lists, it
	/// passes true as the wrapper's second argument, and its designer visibility is Visible rather
	/// than Content.
	/// </summary>
	[Description("The TLS server's certificate chain.")]
	[Category("TLSClient")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public CertificateList TLSServerChain {
		get {
			try {
				Core.CertificateList2 chain = obj.GetReceivedCertificates();
				return (chain != null) ? new CertificateList(chain, true, 0) : null;
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxException(e);
			}

		}
	}




	/// <summary>
	/// Each read builds a new TLSSettings around obj.GetSessionSettings(); it has no setter.
	/// </summary>
	[Description("Manages TLS layer settings.")]
	[Category("TLSClient")]
	[Browsable(true)]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public TLSSettings TLSSettings {
		get {
			try {
				Core.TlsSettingsData ts = obj.GetSessionSettings();
				return (ts != null) ? new TLSSettings(ts) : null;
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxTLSClientException(e);
			}

		}
	}
	/// <summary>
	/// Keeps TLSSettings out of designer-generated code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeTLSSettings() {
		return false;
	}




	/// <summary>
	/// Trust anchors for chain validation, read and written with the same list pattern as
	/// KnownCertificates.
	/// </summary>
	[Description("A list of trusted certificates for chain validation.")]
	[Category("TLSClient")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public CertificateList TrustedCertificates {
		get {
			try {
				Core.CertificateList2 certificates = obj.GetTrustedCertificates();
				return (certificates != null) ? new CertificateList(certificates, false, 0) : null;
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxException(e);
			}

		}

		set {
			try {
				obj.SetTrustedCertificates((value != null) ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxException(e);
			}
		}
	}




	/// <summary>
	/// Calls obj.GetActive() on every access, so the value reflects the core's current state rather
	/// than a cached one.
	/// </summary>
	[Description("Indicates whether the connection is active.")]
	[Category("TLSClient")]
	[Browsable(false)]
	[DefaultValue(false)]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool Connected {
		get {
			try {
				return (bool)(obj.GetActive());
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxTLSClientException(e);
			}
		}
	}




	/// <summary>
	/// Backed by the core's dirty flag through GetDirty and SetDirty; the constructor clears that
	/// flag, so the value starts as false.
	/// </summary>
	[Description("Reserved.")]
	[Category("TLSClient")]
	[Browsable(true)]
	[DefaultValue(false)]
	public bool FIPSMode {
		get {
			try {
				return (bool)(obj.GetDirty());
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxTLSClientException(e);
			}
		}

		set {
			try {
				obj.SetDirty(value);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxTLSClientException(e);
			}
		}
	}




	/// <summary>
	/// Returns the core's received-bytes value on each read; it has no setter.
	/// </summary>
	[Description("A memory buffer where the incoming data is collected.")]
	[Category("TLSClient")]
	[Browsable(false)]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public byte[] OutputBytes {
		get {
			try {
				return (byte[])(obj.GetReceivedBytes());
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxTLSClientException(e);
			}
		}
	}




	/// <summary>
	/// Returns the core's received text on each read; it has no setter.
	/// </summary>
	[Description("A string where the incoming data is collected.")]
	[Browsable(false)]
	[DefaultValue("")]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("TLSClient")]
	public string OutputString {
		get {
			try {
				return (string)(obj.GetReceivedText());
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxTLSClientException(e);
			}
		}
	}

	/// <summary>
	/// Gets or sets an object that can be used to synchronize access to this component.
	/// </summary>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[Browsable(false)]
	public object SyncRoot {
		// Get and set go straight to the core's context, with no license check and no exception
		// translation.
		get {
			return obj.GetContext();
		}
		set {
			obj.SetContext(value);
		}
	}

	/// <summary>
	/// Returns or alters internal configuration data.
	/// </summary>
	public string Config(string configurationString) {
		// The license is validated even for the NodeID query below.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		// The exact string NodeID, compared case-sensitively, is answered from the node identity
		// provider and never reaches obj.HandleConfig. Any other string, including nodeid, goes to
		// the core.
		if (configurationString == "NodeID") {
			return (NodeInfo.NodeIdentityProvider.GetNodeId());
		}
		try {
			return (string)(obj.HandleConfig(configurationString));
		} catch (Core.SecureBlackboxException2 e) {
			throw new SecureBlackboxTLSClientException(e);
		}
	}

	/// <summary>
	/// Establishes a network connection.
	/// </summary>
	public void Connect(string address, int port) {
		// This lazy license check is shared by every public method. A failing validation throws
		// before any core call and leaves rtk_pass false, so the next call tries again.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		// Core errors come out as SecureBlackboxTLSClientException; other exception types pass
		// through unchanged.
		try {
			obj.Connect(address, port);
		} catch (Core.SecureBlackboxException2 e) {
			throw new SecureBlackboxTLSClientException(e);
		}
	}

	/// <summary>
	/// Establishes a network connection in the background and raises ConnectCompleted when done.
	/// </summary>
	public Task ConnectAsync(string address, int port) {
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		// Only one Async operation may run at a time, across all Async methods. For example,
		// calling SendDataAsync while ConnectAsync is running throws InvalidOperationException
		// naming ConnectAsync.
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
		// Set on the calling thread before the task starts, so a call made straight afterwards
		// already sees the busy flag.
		asyncMethodName = "ConnectAsync";
		// Only SecureBlackboxException2 is caught and reported through the completion event, or
		// rethrown when no ConnectCompleted handler is attached. Any other exception faults the
		// returned Task instead, though the finally block still clears the busy flag and raises
		// ConnectCompleted with no error code.
		return Task.Factory.StartNew(() => {
			Core.SecureBlackboxException2 e = null;
			try {
				obj.Connect(address, port);
			} catch (Core.SecureBlackboxException2 ex) {
				e = ex;
				if (ConnectCompleted == null) throw new SecureBlackboxTLSClientException(ex);
			} finally {
				// Cleared before ConnectCompleted runs, so a handler may start another Async
				// operation from inside the event.
				asyncMethodName = "";
				if (ConnectCompleted != null) {
					TLSClientAsyncCompletedEventArgs e2 = new TLSClientAsyncCompletedEventArgs();
					// e stays null on success, so the args then carry no error details.
					if (e != null) {
						e2._ErrorCode = e.GetErrorCode();
						e2._Description = e.GetDescription();
					}
					ConnectCompleted(this, e2);
				}
			}
		}
		);
	}

	/// <summary>
	/// Closes the network connection.
	/// </summary>
	public void Disconnect() {
		// Synchronous close; DisconnectAsync below runs the same core call on a worker task.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		try {
			obj.Disconnect();
		} catch (Core.SecureBlackboxException2 e) {
			throw new SecureBlackboxTLSClientException(e);
		}
	}

	/// <summary>
	/// Closes the underlying TCP connection. If the connection is TLS-enabled, TLS is shut down first gracefully.
	/// </summary>
	public Task DisconnectAsync() {
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		// Uses the same busy-flag rule and error routing as ConnectAsync. A core failure goes to
		// DisconnectCompleted when a handler is attached; otherwise it faults the returned Task.
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
		asyncMethodName = "DisconnectAsync";
		return Task.Factory.StartNew(() => {
			Core.SecureBlackboxException2 e = null;
			try {
				obj.Disconnect();
			} catch (Core.SecureBlackboxException2 ex) {
				e = ex;
				if (DisconnectCompleted == null) throw new SecureBlackboxTLSClientException(ex);
			} finally {
				// Cleared before DisconnectCompleted fires, so the handler may start another Async
				// call.
				asyncMethodName = "";
				if (DisconnectCompleted != null) {
					TLSClientAsyncCompletedEventArgs e2 = new TLSClientAsyncCompletedEventArgs();
					if (e != null) {
						e2._ErrorCode = e.GetErrorCode();
						e2._Description = e.GetDescription();
					}
					DisconnectCompleted(this, e2);
				}
			}
		}
		);
	}

	/// <summary>
	/// This method resolves the specified ActionID  in accordance with the parameters provided in the ActionParams  parameter, performs the action as neccessary, and optionally returns the results.
	/// </summary>
	public string DoAction(string actionID, string actionParams) {
		// Returns the core's result string unchanged; this wrapper does not check actionID or
		// actionParams.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		try {
			return (string)(obj.DoAction(actionID, actionParams));
		} catch (Core.SecureBlackboxException2 e) {
			throw new SecureBlackboxTLSClientException(e);
		}
	}

	/// <summary>
	/// Generates a key export for provided label (Label ) and context (Context ). Returns the key material of requested length (Length ).
	/// </summary>
	public void ExportKeyMaterial(string lbl, byte[] context, int len) {
		// lbl, context and len go straight to the core; this wrapper does not validate them.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		try {
			obj.ExportKeyMaterial(lbl, context, len);
		} catch (Core.SecureBlackboxException2 e) {
			throw new SecureBlackboxTLSClientException(e);
		}
	}

	/// <summary>
	/// Call this method to generate an exported key, with Label  selecting the purpose, Context  providing additional context and Length  specifying the amount of data to return.
	/// </summary>
	public Task ExportKeyMaterialAsync(string lbl, byte[] context, int len) {
		// The task captures the context array by reference, so changes made to its contents before
		// the core reads it change the input.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
		asyncMethodName = "ExportKeyMaterialAsync";
		return Task.Factory.StartNew(() => {
			Core.SecureBlackboxException2 e = null;
			try {
				obj.ExportKeyMaterial(lbl, context, len);
			} catch (Core.SecureBlackboxException2 ex) {
				e = ex;
				if (ExportKeyMaterialCompleted == null) throw new SecureBlackboxTLSClientException(ex);
			} finally {
				// Cleared before ExportKeyMaterialCompleted fires, matching the other Async
				// methods.
				asyncMethodName = "";
				if (ExportKeyMaterialCompleted != null) {
					TLSClientAsyncCompletedEventArgs e2 = new TLSClientAsyncCompletedEventArgs();
					if (e != null) {
						e2._ErrorCode = e.GetErrorCode();
						e2._Description = e.GetDescription();
					}
					ExportKeyMaterialCompleted(this, e2);
				}
			}
		}
		);
	}

	/// <summary>
	/// This method reads all available data from the connection. If the Size  parameter has been specified with a value greater than zero,  the method will block until the indicated number of bytes has been received. Otherwise the method will issue one read request and output all of the data it was able to read in one pass.
	/// </summary>
	public void ReceiveAllData(int size) {
		// Maps to obj.Receive, while ReceiveData maps to obj.TryReceive; both pass size unchanged.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		try {
			obj.Receive(size);
		} catch (Core.SecureBlackboxException2 e) {
			throw new SecureBlackboxTLSClientException(e);
		}
	}

	/// <summary>
	/// Reads the incoming data that has been buffered by the component.
	/// </summary>
	public Task ReceiveAllDataAsync(int size) {
		// Runs the same obj.Receive(size) as ReceiveAllData on a worker task, under the shared
		// busy flag.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
		asyncMethodName = "ReceiveAllDataAsync";
		return Task.Factory.StartNew(() => {
			Core.SecureBlackboxException2 e = null;
			try {
				obj.Receive(size);
			} catch (Core.SecureBlackboxException2 ex) {
				e = ex;
				if (ReceiveAllDataCompleted == null) throw new SecureBlackboxTLSClientException(ex);
			} finally {
				// Cleared in finally, so a failed receive does not leave later Async calls
				// blocked.
				asyncMethodName = "";
				if (ReceiveAllDataCompleted != null) {
					TLSClientAsyncCompletedEventArgs e2 = new TLSClientAsyncCompletedEventArgs();
					if (e != null) {
						e2._ErrorCode = e.GetErrorCode();
						e2._Description = e.GetDescription();
					}
					ReceiveAllDataCompleted(this, e2);
				}
			}
		}
		);
	}

	/// <summary>
	/// This method reads available data from the connection. The Size  parameter controls the intended size for the read operation.
	/// </summary>
	public void ReceiveData(int size) {
		// Uses the core's TryReceive instead of Receive; it has no Async counterpart.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		try {
			obj.TryReceive(size);
		} catch (Core.SecureBlackboxException2 e) {
			throw new SecureBlackboxTLSClientException(e);
		}
	}

	/// <summary>
	/// Resets the class to its initial state.
	/// </summary>
	public void Reset() {
		// Resets only the core. The attached handlers, rtk and this wrapper's busy flag are left
		// as they are.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		try {
			obj.Reset();
		} catch (Core.SecureBlackboxException2 e) {
			throw new SecureBlackboxTLSClientException(e);
		}
	}

	/// <summary>
	/// This method writes data buffer BufferBytes  to the TCP connection.
	/// </summary>
	public void SendData(byte[] buffer) {
		// The array is passed to the core without a copy being made here.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		try {
			obj.SendBytes(buffer);
		} catch (Core.SecureBlackboxException2 e) {
			throw new SecureBlackboxTLSClientException(e);
		}
	}

	/// <summary>
	/// This method outputs all data from BufferBytes  into the outgoing network connection.
	/// </summary>
	public Task SendDataAsync(byte[] buffer) {
		// The task captures buffer, so changes made to it before the core reads it on the worker
		// thread are sent.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
		asyncMethodName = "SendDataAsync";
		return Task.Factory.StartNew(() => {
			Core.SecureBlackboxException2 e = null;
			try {
				obj.SendBytes(buffer);
			} catch (Core.SecureBlackboxException2 ex) {
				e = ex;
				if (SendDataCompleted == null) throw new SecureBlackboxTLSClientException(ex);
			} finally {
				// The finally block runs even when the send fails, so the busy flag never stays
				// set.
				asyncMethodName = "";
				if (SendDataCompleted != null) {
					TLSClientAsyncCompletedEventArgs e2 = new TLSClientAsyncCompletedEventArgs();
					if (e != null) {
						e2._ErrorCode = e.GetErrorCode();
						e2._Description = e.GetDescription();
					}
					SendDataCompleted(this, e2);
				}
			}
		}
		);
	}

	/// <summary>
	/// This method sends a keepalive heartbeat to the peer.
	/// </summary>
	public void SendKeepAlive() {
		// Forwards straight to the core; it has no Async variant.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		try {
			obj.SendKeepAlive();
		} catch (Core.SecureBlackboxException2 e) {
			throw new SecureBlackboxTLSClientException(e);
		}
	}

	/// <summary>
	/// This method sends the stream given in the InputStream  parameter into the outgoing connection.
	/// </summary>
	public void SendStream(Stream stream) {
		// The stream goes to the core as is; this wrapper neither rewinds nor disposes it.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		try {
			obj.SendStream(stream);
		} catch (Core.SecureBlackboxException2 e) {
			throw new SecureBlackboxTLSClientException(e);
		}
	}

	/// <summary>
	/// Call this method to read all data from the specified stream (Stream ) and output it into the network connection.
	/// </summary>
	public Task SendStreamAsync(Stream stream) {
		// The stream is used on the worker task, so the caller must leave it alone until
		// SendStreamCompleted fires or the Task finishes.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
		asyncMethodName = "SendStreamAsync";
		return Task.Factory.StartNew(() => {
			Core.SecureBlackboxException2 e = null;
			try {
				obj.SendStream(stream);
			} catch (Core.SecureBlackboxException2 ex) {
				e = ex;
				if (SendStreamCompleted == null) throw new SecureBlackboxTLSClientException(ex);
			} finally {
				asyncMethodName = "";
				if (SendStreamCompleted != null) {
					TLSClientAsyncCompletedEventArgs e2 = new TLSClientAsyncCompletedEventArgs();
					if (e != null) {
						e2._ErrorCode = e.GetErrorCode();
						e2._Description = e.GetDescription();
					}
					SendStreamCompleted(this, e2);
				}
			}
		}
		);
	}

	/// <summary>
	/// This method is provided for convenience; it is similar to SendData, except that it takes its input in the form of Unicode text.
	/// </summary>
	public void SendText(string text) {
		// Text goes to obj.SendText; converting it to bytes is left to the core.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		try {
			obj.SendText(text);
		} catch (Core.SecureBlackboxException2 e) {
			throw new SecureBlackboxTLSClientException(e);
		}
	}

	/// <summary>
	/// This method is provided for convenience; it is similar to SendDataAsync, except that it takes its input in the form of Unicode text.
	/// </summary>
	public Task SendTextAsync(string text) {
		// The text is captured by the task and sent on the worker thread under the shared busy
		// flag.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
		asyncMethodName = "SendTextAsync";
		return Task.Factory.StartNew(() => {
			Core.SecureBlackboxException2 e = null;
			try {
				obj.SendText(text);
			} catch (Core.SecureBlackboxException2 ex) {
				e = ex;
				if (SendTextCompleted == null) throw new SecureBlackboxTLSClientException(ex);
			} finally {
				asyncMethodName = "";
				if (SendTextCompleted != null) {
					TLSClientAsyncCompletedEventArgs e2 = new TLSClientAsyncCompletedEventArgs();
					if (e != null) {
						e2._ErrorCode = e.GetErrorCode();
						e2._Description = e.GetDescription();
					}
					SendTextCompleted(this, e2);
				}
			}
		}
		);
	}


	/// <summary> <para>This method starts TLS connection.</para>
	/// <para>Call this method right after establishing the underlying TCP link. This method will initiate TLS handshake which will establish the TLS session parameters and (optionally) authenticate both first and second party.</para></summary>
	public void StartTLS() {
		// Runs the handshake synchronously; the core raises handshake events through the Fire
		// methods during this call.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		try {
			obj.StartTls();
		} catch (Core.SecureBlackboxException2 e) {
			throw new SecureBlackboxTLSClientException(e);
		}
	}

	/// <summary>
	/// Call this method right after establishing the underlying TCP link. This method will initiate TLS handshake which will establish the TLS session parameters and authenticate both first and second party.
	/// </summary>
	public Task StartTLSAsync() {
		// StartTLSCompleted fires once the core call has returned or thrown, with error details
		// only in the failing case.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
		asyncMethodName = "StartTLSAsync";
		return Task.Factory.StartNew(() => {
			Core.SecureBlackboxException2 e = null;
			try {
				obj.StartTls();
			} catch (Core.SecureBlackboxException2 ex) {
				e = ex;
				if (StartTLSCompleted == null) throw new SecureBlackboxTLSClientException(ex);
			} finally {
				asyncMethodName = "";
				if (StartTLSCompleted != null) {
					TLSClientAsyncCompletedEventArgs e2 = new TLSClientAsyncCompletedEventArgs();
					if (e != null) {
						e2._ErrorCode = e.GetErrorCode();
						e2._Description = e.GetDescription();
					}
					StartTLSCompleted(this, e2);
				}
			}
		}
		);
	}

	/// <summary>
	/// Call StopTLS to gracefully shut down TLS layer and return to plaintext communication.
	/// </summary>
	public void StopTLS(bool quiet) {
		// quiet is passed unchanged to the core's StopTls.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		try {
			obj.StopTls(quiet);
		} catch (Core.SecureBlackboxException2 e) {
			throw new SecureBlackboxTLSClientException(e);
		}
	}

	/// <summary>
	/// Call StopTLS to disable TLS layer and return to plaintext communication. This is helpful while implementing protocols that offer STARTTLS method such as SMTP, IMAP, POP3 and FTP.
	/// </summary>
	public Task StopTLSAsync(bool quiet) {
		// Same busy-flag and completion-event pattern as StartTLSAsync, with quiet passed through.
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateRuntimeLicense(859, typeof(TLSClient), rtk);
			rtk_pass = true;
		}
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
		asyncMethodName = "StopTLSAsync";
		return Task.Factory.StartNew(() => {
			Core.SecureBlackboxException2 e = null;
			try {
				obj.StopTls(quiet);
			} catch (Core.SecureBlackboxException2 ex) {
				e = ex;
				if (StopTLSCompleted == null) throw new SecureBlackboxTLSClientException(ex);
			} finally {
				asyncMethodName = "";
				if (StopTLSCompleted != null) {
					TLSClientAsyncCompletedEventArgs e2 = new TLSClientAsyncCompletedEventArgs();
					if (e != null) {
						e2._ErrorCode = e.GetErrorCode();
						e2._Description = e.GetDescription();
					}
					StopTLSCompleted(this, e2);
				}
			}
		}
		);
	}


	[Browsable(false)]
	[Description("Runtime license key (derived automatically from the development license).")]
	[Category("TLSClient")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[DefaultValue("")]
	public string RuntimeLicense {
		// Returns the cached key when it is non-empty. Otherwise it tries to load one, ignoring
		// any load error, pushes a non-empty result to the endpoint, and returns an empty string
		// rather than null.
		get {
			if ((rtk != null) && (rtk.Length > 0)) {
				return (rtk);
			}
			try {
				int status = 0;
				rtk = Core.RuntimeLicenseStore.LoadRuntimeLicense(859, typeof(TLSClient), ref status);
			} 
			catch (Exception) {
			}
			if (!string.IsNullOrEmpty(rtk)) {
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			}
			if (rtk != null) {
				return (rtk);
			}
			return "";
		}
		set {
			// The value "-" clears the stored key and sends an empty key to the endpoint. Null or
			// empty assignments are ignored, so they cannot clear it.
			if (value == "-") {
				rtk = null;
				Neo.NeoOuterLayerEndpoint.SetRtk("");
				return;
			}
			if ((value != null) && (value.Length > 0)) {
				rtk = value;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			}
		}
	}


	// Free any resources associated with this control.
	protected virtual void Dispose(bool disposing) {
		// Cleanup runs only when disposing is true; a call with false does nothing.
		if (disposing)
			MyDispose();
	}

	/// <summary>
	/// Runs managed cleanup, then tells the garbage collector not to finalize this instance.
	/// </summary>
	public void Dispose() {
	  Dispose(true);
	  System.GC.SuppressFinalize(this);
	}
} //TLSClient
} //nsoftware.SecureBlackbox
