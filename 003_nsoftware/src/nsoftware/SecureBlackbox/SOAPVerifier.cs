/*
 * Exposes signed SOAP message verification as a designer-friendly component that hands nearly all
 * of its work to one SoapVerifier object held in obj. Most property getters and setters forward to
 * a single getter or setter on that object and turn a SecureBlackboxException2 into a public
 * exception type, and list-valued results are wrapped in new list objects on each read. Every
 * public operation in the methods region first runs a lazy, one-time runtime-license check gated
 * by rtk_pass, then forwards to obj. The public Fire* methods copy their arguments into event-args
 * objects, raise the matching event, and report handler exceptions to OnError and SetError. They
 * also copy one-element array slots back so a handler's choices reach the caller. The
 * Task-returning variants share the asyncMethodName field, so only one of them may be in flight
 * per instance.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Core;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	///   The SOAPVerifier class validates signed SOAP messages.
	/// </summary>
	public class SOAPVerifier : System.IDisposable, HostHandle, IMessageEvents2, IChainElementEvents, ISignatureValidationEvents2, ISupercoreEvents
	{
		private readonly static object licenseManagerLock = new object();
		/// <summary>
		/// Static, so one value is shared by every instance; GetHttpContext returns it when it is
		/// non-null and otherwise falls back to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// The object every property and method forwards to, created in the constructor with this
		/// instance and syncObj. If its creation throws SecureBlackboxException2, the constructor's
		/// catch leaves this field null and MyDispose then skips disposing it.
		/// </summary>
		private SoapVerifier obj;

		/// <summary>
		/// Per-instance object created before obj and handed to its constructor; SyncRoot does not
		/// return this field but reads and writes the context stored on obj.
		/// </summary>
		private object syncObj;
		#region Constructors and Destructors

		/// <summary>
		///   Instantiate a SOAPVerifier object.
		/// </summary>
		public SOAPVerifier():this((System.ComponentModel.IContainer) (null), (string) (null))
		{
		}
		
		
		/// <summary>
		///   Instantiate a SOAPVerifier object.
		/// </summary>
		public SOAPVerifier(string rtk):this((System.ComponentModel.IContainer) (null), rtk)
		{
		}
		
		
		/// <summary>
		///   Instantiate a SOAPVerifier object.
		/// </summary>
		public SOAPVerifier(System.ComponentModel.IContainer container):this(container, (string) (null))
		{
		}
		
		/// <summary>
		/// Becomes true once a license check has passed, either in the constructor or on the first
		/// public operation. While it is true, every method skips ValidateLicense. Nothing in this
		/// class sets it back to false, so a component passes through the check at most once when
		/// that check returns normally.
		/// </summary>
		private bool rtk_pass;
		/// <summary>
		/// Name of the async operation in flight, or empty when none runs. Each *Async method
		/// throws InvalidOperationException while it is non-empty, sets it before starting its
		/// task, and clears it in the task's finally block. Example: after OpenAsync starts, a
		/// VerifyAsync call made before that task finishes throws with a message naming
		/// 'OpenAsync'.
		/// </summary>
		private string asyncMethodName = "";
		
		/// <summary>
		///   Instantiate a SOAPVerifier object.
		/// </summary>
		public SOAPVerifier(System.ComponentModel.IContainer container, string rtk)
		{
			// A null container is allowed. When one is given, it receives a ContainerHandle built
			// around this instance rather than the instance itself.
			if (container != null)
			{
				container.Add(new ContainerHandle(this));
			}

			// Runs on every construction, before obj exists, regardless of which constructor
			// overload was used.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
			
			// Both creating obj and writing its defaults sit inside one try, so a
			// SecureBlackboxException2 thrown by any of these calls skips the remaining defaults
			// and is swallowed. Construction then continues to the license logic instead of
			// failing.
			try
			{
				syncObj = new object();
				
				obj = new SoapVerifier(this, syncObj);

				// These writes set the values that the properties' DefaultValue attributes
				// declare: AutoValidateSignatures true, CheckTrustedLists, FIPSMode,
				// IgnoreChainValidationErrors and OfflineMode false, and Encoding, InputFile,
				// OutputFile, Profile and ValidationMoment empty. Each property reads back from
				// the setter named here, not from a field of its own.
				obj.SetIsClosing(true);
				obj.SetTrustedListCheck(false);
				obj.SetElementPrefix("");
				obj.SetDirty(false);
				obj.SetIgnoreValidationErrors(false);
				obj.SetServerAddress("");
				obj.SetAllowIncompleteChain(false);
				obj.SetProxyHost("");
				obj.SetCertificateFilter("");
				// Stored as a plain integer; RevocationCheck exposes this same integer cast to
				// SOAPVerifierRevocationChecks.
				obj.SetRevocationCheckOption(1);
				obj.SetValidationTime("");
			}
			catch (SecureBlackboxException2)
			{
			}
			
			// When LicenseChecker reports support, the license counts as passed at once. The rtk
			// argument is then neither validated nor stored, so RuntimeLicense later falls back to
			// its own lookup.
			if (LicenseChecker.IsSupported())
			{
				rtk_pass = true;
				return;
			}

			// With an explicit key, validation runs during construction rather than on the first
			// operation. With a null key and no checker support, rtk_pass stays false and
			// ValidateLicense runs on the first public method call with whatever rtk holds then.
			if (rtk != null)
			{
				// Stored before validation so the RuntimeLicense getter returns this key from then
				// on and later lazy checks use it.
				this.rtk = rtk;
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
				// Handed to the endpoint only after ValidateLicense has returned.
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
		}
		/// <summary>
		/// Released and cleared by MyDispose when it is non-null.
		/// </summary>
		private System.ComponentModel.License lob;
		
		/// <summary>
		/// Runs only from Dispose(true). It releases lob first and clears that field, then disposes
		/// obj if the constructor managed to create it.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}

			if (obj != null)
			{
				obj.Dispose();
			}
		}

		#endregion
		
		
		/// <summary>
		/// Runtime key used by ValidateLicense and returned by RuntimeLicense. It is set from the
		/// constructor argument, from the RuntimeLicense setter, or lazily by the getter's lookup.
		/// </summary>
		private string rtk;

		/// <summary>
		///   Runtime license key (derived automatically from the development
		///   license).
		/// </summary>
		[DefaultValue("")]
		[Category("SOAPVerifier")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			// A cached non-empty key returns at once. Otherwise the getter asks
			// RuntimeLicenseStore for a key and caches whatever comes back, null included, and any
			// exception from that lookup is swallowed and leaves rtk as it was. Example: with rtk
			// null and a lookup that returns a key, the key is cached, passed to SetRtk and
			// returned. If the lookup throws instead, the getter returns an empty string.
			get
			{
				if ((rtk != null))
				{
					if (rtk.Length > 0)
					{
						return rtk;
					}
				}

				try
				{
					int flg = 0;
					rtk = RuntimeLicenseStore.GetRuntimeKey(924, typeof(SOAPVerifier), ref flg);
				}
				catch (System.Exception)
				{
				}
				// Only a non-empty key reaches the endpoint; a null or empty lookup result leaves
				// the endpoint's key untouched.
				if (!string.IsNullOrEmpty(rtk))
				{
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}

				// Null is mapped to an empty string so callers never see null. An empty cached key
				// also comes back as an empty string, through the first branch.
				if ((rtk != null))
					return rtk;
				
				return "";
			}
			// The single character '-' clears the key both here and in the endpoint. Null or empty
			// assignments are ignored and keep the previous key, so '-' is the only value that
			// clears it. Any other non-empty value replaces the key and is forwarded to SetRtk.
			set
			{
				if ((value == "-"))
				{
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
					return;
				}
				
				if ((value != null))
				{
					if (value.Length > 0)
					{
						rtk = value;
						Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
					}
				}
			}
		}
		
		
		/// <summary>
		/// Only the explicit path (disposing true) releases lob and obj. This class declares no
		/// finalizer, so a false argument does nothing here, and a subclass override can add its
		/// own cleanup.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				MyDispose();
			}

		}
		
		#region IDisposable Members
		
		/// <summary>
		/// Calls the virtual overload so a subclass override runs, then suppresses finalization for
		/// any subclass that adds a finalizer.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		
		#endregion
		
		#region Events

		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		/// <summary>
		/// Each event below has its own delegate and args type. The matching public Fire* method
		/// further down fills the args and raises the event only when a handler is attached.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, SOAPVerifierSupercoreInterceptEventArgs e);

		/// <summary>
		/// Fires when there is a need to download a chain element from an online source.
		/// </summary>
		[Description("Fires when there is a need to download a chain element from an online source.")]
		public event OnChainElementDownloadHandler OnChainElementDownload;
		/// <summary>
		/// Its Fire method passes the handler's Action choice back to the caller through element 0
		/// of an int array.
		/// </summary>
		public delegate void OnChainElementDownloadHandler(object sender, SOAPVerifierChainElementDownloadEventArgs e);

		/// <summary>
		/// Fires when an element required to validate the chain was not located.
		/// </summary>
		[Description("Fires when an element required to validate the chain was not located.")]
		public event OnChainElementNeededHandler OnChainElementNeeded;
		public delegate void OnChainElementNeededHandler(object sender, SOAPVerifierChainElementNeededEventArgs e);

		/// <summary>
		/// This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.
		/// </summary>
		[Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
		public event OnChainElementStoreHandler OnChainElementStore;
		public delegate void OnChainElementStoreHandler(object sender, SOAPVerifierChainElementStoreEventArgs e);

		/// <summary>
		/// Reports the completion of a certificate chain validation.
		/// </summary>
		[Description("Reports the completion of a certificate chain validation.")]
		public event OnChainValidatedHandler OnChainValidated;
		/// <summary>
		/// Its Fire method passes the handler's Cancel value back to the caller through element 0
		/// of a bool array.
		/// </summary>
		public delegate void OnChainValidatedHandler(object sender, SOAPVerifierChainValidatedEventArgs e);

		/// <summary>
		/// This event is fired multiple times during chain validation to report various stages of the validation procedure.
		/// </summary>
		[Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
		public event OnChainValidationProgressHandler OnChainValidationProgress;
		public delegate void OnChainValidationProgressHandler(object sender, SOAPVerifierChainValidationProgressEventArgs e);

		/// <summary>
		/// Information about errors during signature verification.
		/// </summary>
		[Description("Information about errors during signature verification.")]
		public event OnErrorHandler OnError;
		/// <summary>
		/// Besides direct errors raised through FireError, this event receives failures thrown by
		/// the handlers of the other events. Those arrive wrapped with error code -1 and a message
		/// naming the event whose handler threw.
		/// </summary>
		public delegate void OnErrorHandler(object sender, SOAPVerifierErrorEventArgs e);

		/// <summary>
		/// This event is fired when the message has been loaded into memory.
		/// </summary>
		[Description("This event is fired when the message has been loaded into memory.")]
		public event OnMessageLoadedHandler OnMessageLoaded;
		/// <summary>
		/// Carries a Cancel flag that FireMessageLoaded seeds from and writes back to its
		/// one-element array.
		/// </summary>
		public delegate void OnMessageLoadedHandler(object sender, SOAPVerifierMessageLoadedEventArgs e);

		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnNotificationHandler(object sender, SOAPVerifierNotificationEventArgs e);

		/// <summary>
		/// Marks the end of a reference validation.
		/// </summary>
		[Description("Marks the end of a reference validation.")]
		public event OnReferenceValidatedHandler OnReferenceValidated;
		public delegate void OnReferenceValidatedHandler(object sender, SOAPVerifierReferenceValidatedEventArgs e);

		/// <summary>
		/// Asks the application to resolve a reference.
		/// </summary>
		[Description("Asks the application to resolve a reference.")]
		public event OnResolveReferenceHandler OnResolveReference;
		public delegate void OnResolveReferenceHandler(object sender, SOAPVerifierResolveReferenceEventArgs e);

		/// <summary>
		/// Signifies the start of signature validation.
		/// </summary>
		[Description("Signifies the start of signature validation.")]
		public event OnSignatureFoundHandler OnSignatureFound;
		/// <summary>
		/// Its Fire method exposes two writable flags, ValidateSignature and ValidateChain, each
		/// returned to the caller through its own one-element array.
		/// </summary>
		public delegate void OnSignatureFoundHandler(object sender, SOAPVerifierSignatureFoundEventArgs e);

		/// <summary>
		/// Marks the completion of the signature validation routine.
		/// </summary>
		[Description("Marks the completion of the signature validation routine.")]
		public event OnSignatureValidatedHandler OnSignatureValidated;
		public delegate void OnSignatureValidatedHandler(object sender, SOAPVerifierSignatureValidatedEventArgs e);

		/// <summary>
		/// Signifies the start of a timestamp validation routine.
		/// </summary>
		[Description("Signifies the start of a timestamp validation routine.")]
		public event OnTimestampFoundHandler OnTimestampFound;
		/// <summary>
		/// Mirrors OnSignatureFound, with ValidateTimestamp in place of ValidateSignature.
		/// </summary>
		public delegate void OnTimestampFoundHandler(object sender, SOAPVerifierTimestampFoundEventArgs e);

		/// <summary>
		/// Reports the completion of the timestamp validation routine.
		/// </summary>
		[Description("Reports the completion of the timestamp validation routine.")]
		public event OnTimestampValidatedHandler OnTimestampValidated;
		public delegate void OnTimestampValidatedHandler(object sender, SOAPVerifierTimestampValidatedEventArgs e);

		/// <summary>
		/// Fires when a remote TLS party requests a client certificate.
		/// </summary>
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;
		public delegate void OnTLSCertNeededHandler(object sender, SOAPVerifierTLSCertNeededEventArgs e);

		/// <summary>
		/// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
		/// </summary>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		/// <summary>
		/// Carries an Accept flag that the handler can change; FireTLSCertValidate copies the
		/// result back to its caller.
		/// </summary>
		public delegate void OnTLSCertValidateHandler(object sender, SOAPVerifierTLSCertValidateEventArgs e);

		/// <summary>
		/// Fires when a TLS handshake with Host successfully completes.
		/// </summary>
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		public delegate void OnTLSEstablishedHandler(object sender, SOAPVerifierTLSEstablishedEventArgs e);

		/// <summary>
		/// Fires when a new TLS handshake is initiated, before the handshake commences.
		/// </summary>
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
		public delegate void OnTLSHandshakeHandler(object sender, SOAPVerifierTLSHandshakeEventArgs e);

		/// <summary>
		/// Reports the graceful closure of a TLS connection.
		/// </summary>
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;
		public delegate void OnTLSShutdownHandler(object sender, SOAPVerifierTLSShutdownEventArgs e);

		#endregion

		#region Properties
		
		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object SyncRoot { get { return obj.GetContext ( ); } set { obj.SetContext ( value ); } }

		/// <summary>
		/// The certificates that must be rejected as trust anchors.
		/// </summary>
		[Description("The certificates that must be rejected as trust anchors.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Category("SOAPVerifier")]
		public CertificateList BlockedCertificates
		{
			// A new CertificateList is built around obj's list on every read, so two reads give
			// two separate wrappers. The second constructor argument is false for the lists that
			// also have a setter (Blocked, Known, Trusted, TLS client chain) and for References,
			// and true for Certificates, CRLs, OCSPs, Signatures, Timestamps and TLSServerChain.
			get
			{
				try
				{
					CertificateList2 val = obj.GetBlockedCertificates();
					return (val == null) ? null : new CertificateList(val, false, 0);
				}
				catch (SecureBlackboxException2 ex)
				{
					// The list properties rethrow as SecureBlackboxException, while the settings
					// objects, scalar properties and methods rethrow as
					// SecureBlackboxSOAPVerifierException. Exceptions of any other type pass
					// through unchanged.
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					// Null is forwarded as null. Otherwise the object returned by
					// GetUnderlyingObject is cast to CertificateList2 and passed on as is. A
					// failed cast raises InvalidCastException, which the catch below does not
					// handle.
					obj.SetBlockedCertificates(value == null ? null : (CertificateList2) value.GetUnderlyingObject ( ));
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// A collection of certificates included in the electronic signature.
		/// </summary>
		[Description("A collection of certificates included in the electronic signature.")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("SOAPVerifier")]
		public CertificateList Certificates
		{
			get
			{
				try
				{
					CertificateList2 val = obj.GetCertificateSet();
					// The flag passed here is true, unlike BlockedCertificates; the list itself
					// comes from GetCertificateSet on obj.
					return (val == null) ? null : new CertificateList(val, true, 0);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// A collection of certificate revocation lists embedded into the signature by the signer.
		/// </summary>
		[Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("SOAPVerifier")]
		public CRLList CRLs
		{
			get
			{
				try
				{
					CrlList val = obj.GetCrlSet();
					// Built from GetCrlSet, with a flag value of true. There is no setter, so this
					// list changes only through obj.
					return (val == null) ? null : new CRLList(val, true, 0);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// Additional certificates for chain validation.
		/// </summary>
		[Description("Additional certificates for chain validation.")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("SOAPVerifier")]
		public CertificateList KnownCertificates
		{
			get
			{
				try
				{
					CertificateList2 val = obj.GetKnownCertificates();
					// Read and written through GetKnownCertificates and SetKnownCertificates on
					// obj, with false as the flag on each read.
					return (val == null) ? null : new CertificateList(val, false, 0);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					// Same null and cast rules as BlockedCertificates, applied to
					// KnownCertificates.
					obj.SetKnownCertificates(value == null ? null : (CertificateList2) value.GetUnderlyingObject ( ));
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// Additional CRLs for chain validation.
		/// </summary>
		[Description("Additional CRLs for chain validation.")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Category("SOAPVerifier")]
		[Browsable(false)]
		public CRLList KnownCRLs
		{
			get
			{
				try
				{
					CrlList val = obj.GetKnownCrls();
					// Each read wraps GetKnownCrls in a new CRLList with a flag value of false.
					return (val == null) ? null : new CRLList(val, false, 0);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					// The setter casts the underlying object to CrlList; null is forwarded
					// unchanged.
					obj.SetKnownCrls(value == null ? null : (CrlList) value.GetUnderlyingObject ( ));
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// Additional OCSP responses for chain validation.
		/// </summary>
		[Description("Additional OCSP responses for chain validation.")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("SOAPVerifier")]
		public OCSPResponseList KnownOCSPs
		{
			get
			{
				try
				{
					OcspResponseList val = obj.GetKnownOcsps();
					// Each read wraps GetKnownOcsps in a new OCSPResponseList with a flag value of
					// false.
					return (val == null) ? null : new OCSPResponseList(val, false, 0);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					// The setter casts the underlying object to OcspResponseList; null is
					// forwarded unchanged.
					obj.SetKnownOcsps(value == null ? null : (OcspResponseList) value.GetUnderlyingObject ( ));
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// A collection of OCSP responses embedded into the signature.
		/// </summary>
		[Description("A collection of OCSP responses embedded into the signature.")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("SOAPVerifier")]
		public OCSPResponseList OCSPs
		{
			get
			{
				try
				{
					OcspResponseList val = obj.GetOcspSet();
					// Built from GetOcspSet with a flag value of true; there is no setter.
					return (val == null) ? null : new OCSPResponseList(val, true, 0);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// The proxy server settings.
		/// </summary>
		[Description("The proxy server settings.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Category("SOAPVerifier")]
		public ProxySettings Proxy
		{
			get
			{
				try
				{
					// There is no setter; each read wraps whatever GetSessionSettings returns in a
					// new ProxySettings, or yields null when that call returns null.
					ProxyOptions val = obj.GetSessionSettings();
					return (val == null) ? null : new ProxySettings(val);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// The designer calls ShouldSerialize followed by the property name by convention.
		/// Returning false keeps Proxy out of generated designer code even though the property is
		/// marked Content.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy()
		{
			return false;
		}
		
		/// <summary>
		/// References covered by the signature.
		/// </summary>
		[Description("References covered by the signature.")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("SOAPVerifier")]
		public XMLReferenceList References
		{
			get
			{
				try
				{
					ReferenceCollection val = obj.GetReferences();
					// References is read-only, yet it passes false as the flag, unlike the other
					// read-only lists in this class.
					return (val == null) ? null : new XMLReferenceList(val, false, 0);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// All signatures found in the SOAP message.
		/// </summary>
		[Description("All signatures found in the SOAP message.")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("SOAPVerifier")]
		public SOAPSignatureList Signatures
		{
			get
			{
				try
				{
					SoapSignatureSettingsList val = obj.GetSignatureList();
					// Built from GetSignatureList with a flag value of true.
					return (val == null) ? null : new SOAPSignatureList(val, true, 0);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// Manages network connection settings.
		/// </summary>
		[Description("Manages network connection settings.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Category("SOAPVerifier")]
		public SocketSettings SocketSettings
		{
			get
			{
				try
				{
					// The settings object is built from GetTlsSettings on obj; there is no setter.
					SocketSettingsStore val = obj.GetTlsSettings();
					return (val == null) ? null : new SocketSettings(val);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// Keeps SocketSettings out of designer serialization, in the same way as
		/// ShouldSerializeProxy.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings()
		{
			return false;
		}
		
		/// <summary>
		/// Contains a collection of timestamps for the processed document.
		/// </summary>
		[Description("Contains a collection of timestamps for the processed document.")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("SOAPVerifier")]
		public TimestampInfoList Timestamps
		{
			get
			{
				try
				{
					TimestampInfoCollection val = obj.GetActiveTimestamps();
					// Built from GetActiveTimestamps with a flag value of true.
					return (val == null) ? null : new TimestampInfoList(val, true, 0);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// The TLS client certificate chain.
		/// </summary>
		[Description("The TLS client certificate chain.")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("SOAPVerifier")]
		public CertificateList TLSClientChain
		{
			get
			{
				try
				{
					CertificateList2 val = obj.GetTlsClientChain();
					return (val == null) ? null : new CertificateList(val, false, 0);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					// Same null and cast rules as BlockedCertificates, applied through
					// SetTlsClientChain.
					obj.SetTlsClientChain(value == null ? null : (CertificateList2) value.GetUnderlyingObject ( ));
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// The TLS server's certificate chain.
		/// </summary>
		[Description("The TLS server's certificate chain.")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("SOAPVerifier")]
		public CertificateList TLSServerChain
		{
			get
			{
				try
				{
					CertificateList2 val = obj.GetValidationCertificates();
					// TLSServerChain is read from GetValidationCertificates with a flag value of
					// true, and there is no setter.
					return (val == null) ? null : new CertificateList(val, true, 0);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// Manages TLS layer settings.
		/// </summary>
		[Description("Manages TLS layer settings.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Category("SOAPVerifier")]
		public TLSSettings TLSSettings
		{
			get
			{
				try
				{
					// Built from GetValidatorSettings; there is no setter.
					TlsSettingsData val = obj.GetValidatorSettings();
					return (val == null) ? null : new TLSSettings(val);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// Keeps TLSSettings out of designer serialization, in the same way as
		/// ShouldSerializeProxy.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings()
		{
			return false;
		}
		
		/// <summary>
		/// A list of trusted certificates for chain validation.
		/// </summary>
		[Description("A list of trusted certificates for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Category("SOAPVerifier")]
		public CertificateList TrustedCertificates
		{
			get
			{
				try
				{
					CertificateList2 val = obj.GetTrustedCertificates();
					return (val == null) ? null : new CertificateList(val, false, 0);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					// Same null and cast rules as BlockedCertificates, applied through
					// SetTrustedCertificates.
					obj.SetTrustedCertificates(value == null ? null : (CertificateList2) value.GetUnderlyingObject ( ));
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// The cumulative validity of all signatures.
		/// </summary>
		[Description("The cumulative validity of all signatures.")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[Category("SOAPVerifier")]
		public bool AllSignaturesValid
		{
			get
			{
				try
				{
					// Returns GetClientAuthRequested from obj as is. There is no setter, so the
					// value changes only inside obj.
					return obj.GetClientAuthRequested();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// Specifies whether component should validate any present signatures when the document is opened.
		/// </summary>
		[Description("Specifies whether component should validate any present signatures when the document is opened.")]
		[Browsable(true)]
		[DefaultValue(true)]
		[Category("SOAPVerifier")]
		public bool AutoValidateSignatures
		{
			get
			{
				try
				{
					// AutoValidateSignatures is stored in obj as its IsClosing flag, which the
					// constructor sets to true.
					return obj.GetIsClosing();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetIsClosing(value);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// Specifies whether the component should attempt to validate chain trust via a known Trusted List.
		/// </summary>
		[Description("Specifies whether the component should attempt to validate chain trust via a known Trusted List.")]
		[Browsable(true)]
		[DefaultValue(false)]
		[Category("SOAPVerifier")]
		public bool CheckTrustedLists
		{
			get
			{
				try
				{
					// Stored in obj as TrustedListCheck; the constructor sets it to false.
					return obj.GetTrustedListCheck();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetTrustedListCheck(value);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// Specifies XML encoding.
		/// </summary>
		[Description("Specifies XML encoding.")]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("SOAPVerifier")]
		public string Encoding
		{
			get
			{
				try
				{
					// Encoding is stored in obj through GetElementPrefix and SetElementPrefix; the
					// constructor sets it to an empty string.
					return obj.GetElementPrefix();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetElementPrefix(value);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// Reserved.
		/// </summary>
		[Description("Reserved.")]
		[Browsable(true)]
		[Category("SOAPVerifier")]
		[DefaultValue(false)]
		public bool FIPSMode
		{
			get
			{
				try
				{
					// FIPSMode is kept as obj's Dirty flag, which the constructor sets to false.
					return obj.GetDirty();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetDirty(value);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// Makes the component tolerant to chain validation errors.
		/// </summary>
		[Description("Makes the component tolerant to chain validation errors.")]
		[Browsable(true)]
		[Category("SOAPVerifier")]
		[DefaultValue(false)]
		public bool IgnoreChainValidationErrors
		{
			get
			{
				try
				{
					// Stored as IgnoreValidationErrors on obj; the constructor sets it to false.
					return obj.GetIgnoreValidationErrors();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetIgnoreValidationErrors(value);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// Use this property to pass the input to component in byte array form.
		/// </summary>
		[Category("SOAPVerifier")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Description("Use this property to pass the input to component in byte array form.")]
		[Browsable(false)]
		public byte[] InputBytes
		{
			get
			{
				try
				{
					// Returns whatever GetRawCertificate yields, with no copy made by this getter.
					return obj.GetRawCertificate();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
			set
			{
				try
				{
					// The setter clones a non-null array, so later changes to the caller's array
					// do not reach the stored input. Null is forwarded as null.
					obj.SetRawCertificate((value == null) ? null : ((byte[]) value.Clone()));
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// A path to the signed SOAP message.
		/// </summary>
		[Description("A path to the signed SOAP message.")]
		[Category("SOAPVerifier")]
		[Browsable(true)]
		[DefaultValue("")]
		public string InputFile
		{
			get
			{
				try
				{
					// InputFile is kept in obj as ServerAddress, which the constructor sets to an
					// empty string.
					return obj.GetServerAddress();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetServerAddress(value);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// Stream containing the signed SOAP message.
		/// </summary>
		[Description("Stream containing the signed SOAP message.")]
		[Category("SOAPVerifier")]
		[Browsable(false)]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public System.IO.Stream InputStream
		{
			get
			{
				try
				{
					// Kept in obj through GetCertificateStream and SetCertificateStream. The
					// setter passes the stream reference straight through, and this class neither
					// reads, rewinds nor disposes it.
					return obj.GetCertificateStream();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetCertificateStream(value);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// Switches the component to offline mode.
		/// </summary>
		[Category("SOAPVerifier")]
		[Browsable(true)]
		[Description("Switches the component to offline mode.")]
		[DefaultValue(false)]
		public bool OfflineMode
		{
			get
			{
				try
				{
					// OfflineMode is kept as obj's AllowIncompleteChain flag, which the
					// constructor sets to false.
					return obj.GetAllowIncompleteChain();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetAllowIncompleteChain(value);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// Use this property to read the output the component object has produced.
		/// </summary>
		[ReadOnly(true)]
		[Category("SOAPVerifier")]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Description("Use this property to read the output the component object has produced.")]
		public byte[] OutputBytes
		{
			get
			{
				try
				{
					// Read-only: returns GetSigningData from obj, with no copy made by this
					// getter.
					return obj.GetSigningData();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// A file where the extracted SOAP message is to be saved.
		/// </summary>
		[Description("A file where the extracted SOAP message is to be saved.")]
		[Category("SOAPVerifier")]
		[DefaultValue("")]
		[Browsable(true)]
		public string OutputFile
		{
			get
			{
				try
				{
					// OutputFile is kept in obj as ProxyHost, which the constructor sets to an
					// empty string.
					return obj.GetProxyHost();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetProxyHost(value);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// The stream where the modified SOAP message should be saved.
		/// </summary>
		[Description("The stream where the modified SOAP message should be saved.")]
		[Category("SOAPVerifier")]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		public System.IO.Stream OutputStream
		{
			get
			{
				try
				{
					// OutputStream is kept through GetInputStream and SetInputStream on obj, and
					// the reference is passed through without being read or disposed here.
					return obj.GetInputStream();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetInputStream(value);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// Specifies a pre-defined profile to apply when creating the signature.
		/// </summary>
		[Description("Specifies a pre-defined profile to apply when creating the signature.")]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("SOAPVerifier")]
		public string Profile
		{
			get
			{
				try
				{
					// Profile is kept in obj as CertificateFilter, which the constructor sets to
					// an empty string.
					return obj.GetCertificateFilter();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetCertificateFilter(value);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// Specifies the kind(s) of revocation check to perform for all chain certificates.
		/// </summary>
		[Description("Specifies the kind(s) of revocation check to perform for all chain certificates.")]
		[Browsable(true)]
		[DefaultValue(SOAPVerifierRevocationChecks.crcAuto)]
		[Category("SOAPVerifier")]
		public SOAPVerifierRevocationChecks RevocationCheck
		{
			get
			{
				try
				{
					// Plain casts are used in both directions, so an integer that matches no named
					// member of SOAPVerifierRevocationChecks still passes through this property
					// without an error.
					return (SOAPVerifierRevocationChecks) obj.GetRevocationCheckOption();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetRevocationCheckOption((int) value);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}
		
		/// <summary>
		/// The time point at which signature validity is to be established.
		/// </summary>
		[Description("The time point at which signature validity is to be established.")]
		[DefaultValue("")]
		[Category("SOAPVerifier")]
		[Browsable(true)]
		public string ValidationMoment
		{
			get
			{
				try
				{
					// A string, empty by default, stored in obj as ValidationTime. This class does
					// not parse or check its format.
					return obj.GetValidationTime();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetValidationTime(value);
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxSOAPVerifierException(ex);
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Like every public operation below, this starts with the lazy license check. If
		/// construction did not pass, ValidateLicense runs with the stored rtk, which may be null,
		/// and rtk_pass is then set so the check is skipped on later calls.
		/// </summary>
		public void AddKnownNamespace(string prefix, string URI)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			try
			{
				obj.AddKnownNamespace(prefix, URI);
			}
			catch (SecureBlackboxException2 ex)
			{
				throw new SecureBlackboxSOAPVerifierException(ex);
			}
		}

		/// <summary>
		/// saveChanges is forwarded unchanged. This synchronous form does not consult
		/// asyncMethodName, so it is not blocked by an async operation that is still running.
		/// </summary>
		public void Close(bool saveChanges)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			try
			{
				obj.Close(saveChanges);
			}
			catch (SecureBlackboxException2 ex)
			{
				throw new SecureBlackboxSOAPVerifierException(ex);
			}
		}

		#region Async facilities

		/// <summary>
		/// The completion args carry ErrorCode and Description only when the operation failed; on
		/// success both stay at their default values.
		/// </summary>
		public delegate void OnCloseCompletedHandler(object sender, SOAPVerifierAsyncCompletedEventArgs e);
		/// <summary>
		/// The license check and the busy guard run on the caller's thread, so a license failure or
		/// an operation already in flight throws from CloseAsync itself rather than faulting the
		/// returned task.
		/// </summary>
		public System.Threading.Tasks.Task CloseAsync(bool saveChanges)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			// Set before the task is started, so a second async call made right after this one is
			// rejected even if the task has not begun running.
			asyncMethodName = "CloseAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			// A SecureBlackboxException2 is caught and rethrown after the finally block only when
			// no CloseCompleted handler is attached. With one, the task itself completes normally
			// and the failure reaches the caller through the ErrorCode and Description of the
			// completion event. Exceptions of other types still fault the task.
			SecureBlackboxException2 exception = null;
			try 
			{
				obj.Close(saveChanges);
			}
			catch(SecureBlackboxException2 e)
			{
				exception = e;
			}
			finally
			{
				// Cleared before the completion event is raised, so a completion handler may
				// itself start another async operation on this component.
				asyncMethodName = "";
				if (CloseCompleted != null) 
				{
					SOAPVerifierAsyncCompletedEventArgs e = new SOAPVerifierAsyncCompletedEventArgs();
					if (exception != null) 
					{
						e._ErrorCode = exception.GetErrorCode();
						e._Description = exception.GetDescription();
					}
					// The completion handler runs on the task's worker thread, not on the thread
					// that called CloseAsync.
					CloseCompleted(this, e);
				}
			}
			// CloseCompleted is read again here, after the handler has run, so the choice between
			// throwing and completing follows the handler list as it stands at this point.
			if (exception != null && CloseCompleted == null) throw new SecureBlackboxSOAPVerifierException(exception);
	});
		}
		
		/// <summary>
		/// Raised from the task's finally block after every CloseAsync run, whether Close succeeded
		/// or threw SecureBlackboxException2.
		/// </summary>
		public event OnCloseCompletedHandler CloseCompleted;
		
		#endregion

		/// <summary>
		/// The exact, case-sensitive key 'NodeID' is answered locally by NodeIdentityProvider and
		/// never reaches obj. Any other string, 'nodeid' included, goes to HandleConfig, and its
		/// result is returned unchanged.
		/// </summary>
		public string Config(string configurationString)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			if (configurationString=="NodeID")
				return NodeInfo.NodeIdentityProvider.GetNodeId ( );
			
			try
			{
				return obj.HandleConfig(configurationString);
			}
			catch (SecureBlackboxException2 ex)
			{
				throw new SecureBlackboxSOAPVerifierException(ex);
			}
		}

		/// <summary>
		/// Both strings are forwarded unchanged, and the string that obj returns is passed back as
		/// is.
		/// </summary>
		public string DoAction(string actionID, string actionParams)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			try
			{
				return obj.DoAction(actionID, actionParams);
			}
			catch (SecureBlackboxException2 ex)
			{
				throw new SecureBlackboxSOAPVerifierException(ex);
			}
		}

		/// <summary>
		/// The XPath expression is not checked here; evaluating it, and rejecting it if needed, is
		/// left to obj.
		/// </summary>
		public string GetInnerXML(string XPath)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			try
			{
				return obj.GetInnerXML(XPath);
			}
			catch (SecureBlackboxException2 ex)
			{
				throw new SecureBlackboxSOAPVerifierException(ex);
			}
		}

		#region Async facilities

		public delegate void OnGetInnerXMLCompletedHandler(object sender, SOAPVerifierAsyncCompletedEventArgs e);
		public System.Threading.Tasks.Task<string> GetInnerXMLAsync(string XPath)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "GetInnerXMLAsync";
			// StartNew with a string lambda produces a Task of string whose Result is the value
			// the lambda returns.
			return System.Threading.Tasks.Task.Factory.StartNew<string>(() =>
		{
			SecureBlackboxException2 exception = null;
			// Stays null unless GetInnerXML returns normally; it is the value the task yields on
			// the path that falls through past the finally block.
			string returnValue = null;
			try 
			{
				// Returning from inside try still runs the finally block, so the completion event
				// fires on success as well. On failure, control falls through past the finally
				// block: the task faults when no handler is attached, otherwise its result is null.
				returnValue = obj.GetInnerXML(XPath); return returnValue;
			}
			catch(SecureBlackboxException2 e)
			{
				exception = e;
			}
			finally
			{
				asyncMethodName = "";
				if (GetInnerXMLCompleted != null) 
				{
					SOAPVerifierAsyncCompletedEventArgs e = new SOAPVerifierAsyncCompletedEventArgs();
					if (exception != null) 
					{
						e._ErrorCode = exception.GetErrorCode();
						e._Description = exception.GetDescription();
					}
					GetInnerXMLCompleted(this, e);
				}
			}
			if (exception != null && GetInnerXMLCompleted == null) throw new SecureBlackboxSOAPVerifierException(exception);
			return returnValue;
	});
		}
		
		/// <summary>
		/// Raised after every GetInnerXMLAsync run. The returned text is not in the args, so a
		/// handler gets it from the task's Result.
		/// </summary>
		public event OnGetInnerXMLCompletedHandler GetInnerXMLCompleted;
		
		#endregion

		/// <summary>
		/// Same forwarding as GetInnerXML, using GetOuterXML on obj.
		/// </summary>
		public string GetOuterXML(string XPath)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			try
			{
				return obj.GetOuterXML(XPath);
			}
			catch (SecureBlackboxException2 ex)
			{
				throw new SecureBlackboxSOAPVerifierException(ex);
			}
		}

		#region Async facilities

		public delegate void OnGetOuterXMLCompletedHandler(object sender, SOAPVerifierAsyncCompletedEventArgs e);
		/// <summary>
		/// Follows the GetInnerXMLAsync pattern. Example: when GetOuterXML throws and no
		/// GetOuterXMLCompleted handler is attached, asyncMethodName is cleared and the task faults
		/// with SecureBlackboxSOAPVerifierException. With a handler attached, the handler sees
		/// ErrorCode and Description, and the task completes with a null Result.
		/// </summary>
		public System.Threading.Tasks.Task<string> GetOuterXMLAsync(string XPath)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "GetOuterXMLAsync";
			return System.Threading.Tasks.Task.Factory.StartNew<string>(() =>
		{
			SecureBlackboxException2 exception = null;
			string returnValue = null;
			try 
			{
				// Returning from inside try still runs the finally block, so the completion
				// handler fires on success too, with no error fields set.
				returnValue = obj.GetOuterXML(XPath); return returnValue;
			}
			catch(SecureBlackboxException2 e)
			{
				exception = e;
			}
			finally
			{
				asyncMethodName = "";
				if (GetOuterXMLCompleted != null) 
				{
					SOAPVerifierAsyncCompletedEventArgs e = new SOAPVerifierAsyncCompletedEventArgs();
					if (exception != null) 
					{
						e._ErrorCode = exception.GetErrorCode();
						e._Description = exception.GetDescription();
					}
					GetOuterXMLCompleted(this, e);
				}
			}
			if (exception != null && GetOuterXMLCompleted == null) throw new SecureBlackboxSOAPVerifierException(exception);
			return returnValue;
	});
		}
		
		public event OnGetOuterXMLCompletedHandler GetOuterXMLCompleted;
		
		#endregion

		/// <summary>
		/// sigLabel and refIndex are passed on unchecked, so an unknown label or an out-of-range
		/// index is left to obj to handle. The method returns nothing itself.
		/// </summary>
		public void GetSignedData(string sigLabel, int refIndex)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			try
			{
				obj.GetSignedData(sigLabel, refIndex);
			}
			catch (SecureBlackboxException2 ex)
			{
				throw new SecureBlackboxSOAPVerifierException(ex);
			}
		}

		#region Async facilities

		public delegate void OnGetSignedDataCompletedHandler(object sender, SOAPVerifierAsyncCompletedEventArgs e);
		/// <summary>
		/// Shares the single asyncMethodName slot with every other async method, so it throws
		/// InvalidOperationException while any of them is still running.
		/// </summary>
		public System.Threading.Tasks.Task GetSignedDataAsync(string sigLabel, int refIndex)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "GetSignedDataAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxException2 exception = null;
			try 
			{
				obj.GetSignedData(sigLabel, refIndex);
			}
			catch(SecureBlackboxException2 e)
			{
				exception = e;
			}
			finally
			{
				asyncMethodName = "";
				if (GetSignedDataCompleted != null) 
				{
					SOAPVerifierAsyncCompletedEventArgs e = new SOAPVerifierAsyncCompletedEventArgs();
					if (exception != null) 
					{
						e._ErrorCode = exception.GetErrorCode();
						e._Description = exception.GetDescription();
					}
					GetSignedDataCompleted(this, e);
				}
			}
			if (exception != null && GetSignedDataCompleted == null) throw new SecureBlackboxSOAPVerifierException(exception);
	});
		}
		
		public event OnGetSignedDataCompletedHandler GetSignedDataCompleted;
		
		#endregion

		/// <summary>
		/// Forwards to GetTextContent on obj and returns its string unchanged.
		/// </summary>
		public string GetTextContent(string XPath)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			try
			{
				return obj.GetTextContent(XPath);
			}
			catch (SecureBlackboxException2 ex)
			{
				throw new SecureBlackboxSOAPVerifierException(ex);
			}
		}

		#region Async facilities

		public delegate void OnGetTextContentCompletedHandler(object sender, SOAPVerifierAsyncCompletedEventArgs e);
		/// <summary>
		/// Follows the GetInnerXMLAsync pattern: on failure with a handler attached, the task
		/// completes with a null Result.
		/// </summary>
		public System.Threading.Tasks.Task<string> GetTextContentAsync(string XPath)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "GetTextContentAsync";
			return System.Threading.Tasks.Task.Factory.StartNew<string>(() =>
		{
			SecureBlackboxException2 exception = null;
			string returnValue = null;
			try 
			{
				returnValue = obj.GetTextContent(XPath); return returnValue;
			}
			catch(SecureBlackboxException2 e)
			{
				exception = e;
			}
			finally
			{
				asyncMethodName = "";
				if (GetTextContentCompleted != null) 
				{
					SOAPVerifierAsyncCompletedEventArgs e = new SOAPVerifierAsyncCompletedEventArgs();
					if (exception != null) 
					{
						e._ErrorCode = exception.GetErrorCode();
						e._Description = exception.GetDescription();
					}
					GetTextContentCompleted(this, e);
				}
			}
			if (exception != null && GetTextContentCompleted == null) throw new SecureBlackboxSOAPVerifierException(exception);
			return returnValue;
	});
		}
		
		public event OnGetTextContentCompletedHandler GetTextContentCompleted;
		
		#endregion

		/// <summary>
		/// Forwards to Open on obj and adds no state checks of its own, so whether Open may be
		/// called twice in a row is up to obj.
		/// </summary>
		public void Open()
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}

			try
			{
				obj.Open();
			}
			catch (SecureBlackboxException2 ex)
			{
				throw new SecureBlackboxSOAPVerifierException(ex);
			}
		}

		#region Async facilities

		public delegate void OnOpenCompletedHandler(object sender, SOAPVerifierAsyncCompletedEventArgs e);
		/// <summary>
		/// Open, Verify and the other async operations all use one asyncMethodName slot. So
		/// OpenAsync followed by VerifyAsync before the first task ends makes VerifyAsync throw
		/// InvalidOperationException.
		/// </summary>
		public System.Threading.Tasks.Task OpenAsync()
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "OpenAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxException2 exception = null;
			try 
			{
				obj.Open();
			}
			catch(SecureBlackboxException2 e)
			{
				exception = e;
			}
			finally
			{
				asyncMethodName = "";
				if (OpenCompleted != null) 
				{
					SOAPVerifierAsyncCompletedEventArgs e = new SOAPVerifierAsyncCompletedEventArgs();
					if (exception != null) 
					{
						e._ErrorCode = exception.GetErrorCode();
						e._Description = exception.GetDescription();
					}
					OpenCompleted(this, e);
				}
			}
			if (exception != null && OpenCompleted == null) throw new SecureBlackboxSOAPVerifierException(exception);
	});
		}
		
		public event OnOpenCompletedHandler OpenCompleted;
		
		#endregion

		/// <summary>
		/// Has no async variant and ignores asyncMethodName, so it can run while an async operation
		/// is still in flight.
		/// </summary>
		public void Reset()
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			try
			{
				obj.Reset();
			}
			catch (SecureBlackboxException2 ex)
			{
				throw new SecureBlackboxSOAPVerifierException(ex);
			}
		}

		/// <summary>
		/// Revalidate forwards to RevalidateSignature on obj with the label unchanged.
		/// </summary>
		public void Revalidate(string sigLabel)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			try
			{
				obj.RevalidateSignature(sigLabel);
			}
			catch (SecureBlackboxException2 ex)
			{
				throw new SecureBlackboxSOAPVerifierException(ex);
			}
		}

		#region Async facilities

		public delegate void OnRevalidateCompletedHandler(object sender, SOAPVerifierAsyncCompletedEventArgs e);
		/// <summary>
		/// Runs RevalidateSignature on a worker thread and reports the outcome through
		/// RevalidateCompleted, or by faulting the task when no handler is attached.
		/// </summary>
		public System.Threading.Tasks.Task RevalidateAsync(string sigLabel)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "RevalidateAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxException2 exception = null;
			try 
			{
				obj.RevalidateSignature(sigLabel);
			}
			catch(SecureBlackboxException2 e)
			{
				exception = e;
			}
			finally
			{
				asyncMethodName = "";
				if (RevalidateCompleted != null) 
				{
					SOAPVerifierAsyncCompletedEventArgs e = new SOAPVerifierAsyncCompletedEventArgs();
					if (exception != null) 
					{
						e._ErrorCode = exception.GetErrorCode();
						e._Description = exception.GetDescription();
					}
					RevalidateCompleted(this, e);
				}
			}
			if (exception != null && RevalidateCompleted == null) throw new SecureBlackboxSOAPVerifierException(exception);
	});
		}
		
		public event OnRevalidateCompletedHandler RevalidateCompleted;
		
		#endregion

		/// <summary>
		/// Forwards to RunSelectInfo; infoType is a plain integer passed through without range
		/// checks, and clearSelection is forwarded unchanged.
		/// </summary>
		public void SelectInfo(string entityLabel, int infoType, bool clearSelection)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			try
			{
				obj.RunSelectInfo(entityLabel, infoType, clearSelection);
			}
			catch (SecureBlackboxException2 ex)
			{
				throw new SecureBlackboxSOAPVerifierException(ex);
			}
		}

		#region Async facilities

		public delegate void OnSelectInfoCompletedHandler(object sender, SOAPVerifierAsyncCompletedEventArgs e);
		/// <summary>
		/// Captures all three arguments in the lambda, so their values are fixed when
		/// SelectInfoAsync is called.
		/// </summary>
		public System.Threading.Tasks.Task SelectInfoAsync(string entityLabel, int infoType, bool clearSelection)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "SelectInfoAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxException2 exception = null;
			try 
			{
				obj.RunSelectInfo(entityLabel, infoType, clearSelection);
			}
			catch(SecureBlackboxException2 e)
			{
				exception = e;
			}
			finally
			{
				asyncMethodName = "";
				if (SelectInfoCompleted != null) 
				{
					SOAPVerifierAsyncCompletedEventArgs e = new SOAPVerifierAsyncCompletedEventArgs();
					if (exception != null) 
					{
						e._ErrorCode = exception.GetErrorCode();
						e._Description = exception.GetDescription();
					}
					SelectInfoCompleted(this, e);
				}
			}
			if (exception != null && SelectInfoCompleted == null) throw new SecureBlackboxSOAPVerifierException(exception);
	});
		}
		
		public event OnSelectInfoCompletedHandler SelectInfoCompleted;
		
		#endregion

		/// <summary>
		/// Forwards to SetInnerXML on obj with both strings unchanged.
		/// </summary>
		public void SetInnerXML(string XPath, string value)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			try
			{
				obj.SetInnerXML(XPath, value);
			}
			catch (SecureBlackboxException2 ex)
			{
				throw new SecureBlackboxSOAPVerifierException(ex);
			}
		}

		#region Async facilities

		public delegate void OnSetInnerXMLCompletedHandler(object sender, SOAPVerifierAsyncCompletedEventArgs e);
		/// <summary>
		/// Both strings are captured at call time and applied later on the worker thread, after any
		/// synchronous calls made in the meantime.
		/// </summary>
		public System.Threading.Tasks.Task SetInnerXMLAsync(string XPath, string value)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "SetInnerXMLAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxException2 exception = null;
			try 
			{
				obj.SetInnerXML(XPath, value);
			}
			catch(SecureBlackboxException2 e)
			{
				exception = e;
			}
			finally
			{
				asyncMethodName = "";
				if (SetInnerXMLCompleted != null) 
				{
					SOAPVerifierAsyncCompletedEventArgs e = new SOAPVerifierAsyncCompletedEventArgs();
					if (exception != null) 
					{
						e._ErrorCode = exception.GetErrorCode();
						e._Description = exception.GetDescription();
					}
					SetInnerXMLCompleted(this, e);
				}
			}
			if (exception != null && SetInnerXMLCompleted == null) throw new SecureBlackboxSOAPVerifierException(exception);
	});
		}
		
		public event OnSetInnerXMLCompletedHandler SetInnerXMLCompleted;
		
		#endregion

		/// <summary>
		/// Forwards to SetTextContent on obj with both strings unchanged.
		/// </summary>
		public void SetTextContent(string XPath, string value)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			try
			{
				obj.SetTextContent(XPath, value);
			}
			catch (SecureBlackboxException2 ex)
			{
				throw new SecureBlackboxSOAPVerifierException(ex);
			}
		}

		#region Async facilities

		public delegate void OnSetTextContentCompletedHandler(object sender, SOAPVerifierAsyncCompletedEventArgs e);
		public System.Threading.Tasks.Task SetTextContentAsync(string XPath, string value)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "SetTextContentAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxException2 exception = null;
			try 
			{
				obj.SetTextContent(XPath, value);
			}
			catch(SecureBlackboxException2 e)
			{
				exception = e;
			}
			finally
			{
				asyncMethodName = "";
				if (SetTextContentCompleted != null) 
				{
					SOAPVerifierAsyncCompletedEventArgs e = new SOAPVerifierAsyncCompletedEventArgs();
					if (exception != null) 
					{
						e._ErrorCode = exception.GetErrorCode();
						e._Description = exception.GetDescription();
					}
					SetTextContentCompleted(this, e);
				}
			}
			if (exception != null && SetTextContentCompleted == null) throw new SecureBlackboxSOAPVerifierException(exception);
	});
		}
		
		public event OnSetTextContentCompletedHandler SetTextContentCompleted;
		
		#endregion

		/// <summary>
		/// Forwards to Unsign on obj; the label is passed on without being checked here.
		/// </summary>
		public void Unsign(string sigLabel)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			try
			{
				obj.Unsign(sigLabel);
			}
			catch (SecureBlackboxException2 ex)
			{
				throw new SecureBlackboxSOAPVerifierException(ex);
			}
		}

		#region Async facilities

		public delegate void OnUnsignCompletedHandler(object sender, SOAPVerifierAsyncCompletedEventArgs e);
		/// <summary>
		/// Same async pattern as the others, raising UnsignCompleted when it finishes or faulting
		/// the task when no handler is attached.
		/// </summary>
		public System.Threading.Tasks.Task UnsignAsync(string sigLabel)
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "UnsignAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxException2 exception = null;
			try 
			{
				obj.Unsign(sigLabel);
			}
			catch(SecureBlackboxException2 e)
			{
				exception = e;
			}
			finally
			{
				asyncMethodName = "";
				if (UnsignCompleted != null) 
				{
					SOAPVerifierAsyncCompletedEventArgs e = new SOAPVerifierAsyncCompletedEventArgs();
					if (exception != null) 
					{
						e._ErrorCode = exception.GetErrorCode();
						e._Description = exception.GetDescription();
					}
					UnsignCompleted(this, e);
				}
			}
			if (exception != null && UnsignCompleted == null) throw new SecureBlackboxSOAPVerifierException(exception);
	});
		}
		
		public event OnUnsignCompletedHandler UnsignCompleted;
		
		#endregion

		/// <summary>
		/// Runs Verify on obj, and any SecureBlackboxException2 it throws is rethrown as
		/// SecureBlackboxSOAPVerifierException. Handlers attached to the events above see their
		/// Fire* calls on the calling thread.
		/// </summary>
		public void Verify()
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			try
			{
				obj.Verify();
			}
			catch (SecureBlackboxException2 ex)
			{
				throw new SecureBlackboxSOAPVerifierException(ex);
			}
		}

		#region Async facilities

		public delegate void OnVerifyCompletedHandler(object sender, SOAPVerifierAsyncCompletedEventArgs e);
		/// <summary>
		/// Moves Verify onto a worker thread, so the verification events and VerifyCompleted are
		/// raised on that thread.
		/// </summary>
		public System.Threading.Tasks.Task VerifyAsync()
		{
			if (!rtk_pass)
			{
				RuntimeLicenseStore.ValidateLicense(924, typeof(SOAPVerifier), rtk);
				rtk_pass = true;
			}
			
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "VerifyAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxException2 exception = null;
			try 
			{
				obj.Verify();
			}
			catch(SecureBlackboxException2 e)
			{
				exception = e;
			}
			finally
			{
				asyncMethodName = "";
				if (VerifyCompleted != null) 
				{
					SOAPVerifierAsyncCompletedEventArgs e = new SOAPVerifierAsyncCompletedEventArgs();
					if (exception != null) 
					{
						e._ErrorCode = exception.GetErrorCode();
						e._Description = exception.GetDescription();
					}
					VerifyCompleted(this, e);
				}
			}
			if (exception != null && VerifyCompleted == null) throw new SecureBlackboxSOAPVerifierException(exception);
	});
		}
		
		public event OnVerifyCompletedHandler VerifyCompleted;
		
		#endregion

		#endregion


		#region Methods

		/// <summary>
		/// Every Fire* method does nothing when no handler is attached. Otherwise it sets the args'
		/// Charset from GetName on obj, copies the arguments in, and raises the event once.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
			if (OnSupercoreIntercept != null) 
			{
				SOAPVerifierSupercoreInterceptEventArgs e = new SOAPVerifierSupercoreInterceptEventArgs();
				
				e.Charset = obj.GetName();
				
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;

				// A handler exception never propagates out of a Fire* method. It is wrapped with
				// code -1 and a message naming the event, reported to OnError if a handler is
				// attached, and then stored on obj through SetError.
				try
				{
					OnSupercoreIntercept(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					// SetError runs whether or not an OnError handler is attached, and only after
					// OnError has been raised.
					obj.SetError(exc);
				}
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action)
		{
			if (OnChainElementDownload != null) 
			{
				SOAPVerifierChainElementDownloadEventArgs e = new SOAPVerifierChainElementDownloadEventArgs();
				
				e.Charset = obj.GetName();
				
				e._Kind = kind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				e._Location = location;
				// action is a one-element array used as an in/out slot: element 0 seeds the args,
				// and the handler's choice is written back to it after the event.
				e._Action = action[0];

				try
				{
					OnChainElementDownload(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
				// Copied back even when the handler threw, so any value it set before throwing is
				// kept. With no handler attached, the array is not touched at all.
				action[0] = e._Action;
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN)
		{
			if (OnChainElementNeeded != null) 
			{
				SOAPVerifierChainElementNeededEventArgs e = new SOAPVerifierChainElementNeededEventArgs();
				
				e.Charset = obj.GetName();
				
				e._Kind = kind;
				e._CertRDN = certRDN;
				// Has no in/out slot; this event only informs the handler, and nothing flows back
				// to the caller.
				e._CACertRDN = CACertRDN;

				try
				{
					OnChainElementNeeded(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireChainElementStore(int kind, byte[] body, string[] URI)
		{
			if (OnChainElementStore != null) 
			{
				SOAPVerifierChainElementStoreEventArgs e = new SOAPVerifierChainElementStoreEventArgs();
				
				e.Charset = obj.GetName();
				
				e._Kind = kind;
				e._Body = body;
				// Only URI[0] is exposed; the handler's value is written back to that same element
				// after the event.
				e._URI = URI[0];

				try
				{
					OnChainElementStore(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ChainElementStore event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
				URI[0] = e._URI;
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireChainValidated(int index, string entityLabel, string subjectRDN, int validationResult, int validationDetails, bool[] cancel)
		{
			if (OnChainValidated != null) 
			{
				SOAPVerifierChainValidatedEventArgs e = new SOAPVerifierChainValidatedEventArgs();
				
				e.Charset = obj.GetName();
				
				e._Index = index;
				e._EntityLabel = entityLabel;
				e._SubjectRDN = subjectRDN;
				e._ValidationResult = validationResult;
				e._ValidationDetails = validationDetails;
				// cancel[0] seeds the args' Cancel flag and receives the handler's value after the
				// event, whether or not the handler threw.
				e._Cancel = cancel[0];

				try
				{
					OnChainValidated(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
				cancel[0] = e._Cancel;
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action)
		{
			if (OnChainValidationProgress != null) 
			{
				SOAPVerifierChainValidationProgressEventArgs e = new SOAPVerifierChainValidationProgressEventArgs();
				
				e.Charset = obj.GetName();
				
				e._EventKind = eventKind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				// Seeds the handler with the caller's current action choice; the value is written
				// back after the event.
				e._Action = action[0];

				try
				{
					OnChainValidationProgress(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
				action[0] = e._Action;
			}
		}
		
		/// <summary>
		/// Unlike the other Fire* methods, a throwing Error handler is not reported to OnError
		/// again, which would call back into the handler that just failed. The failure goes to
		/// SetError only.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (OnError != null) 
			{
				SOAPVerifierErrorEventArgs e = new SOAPVerifierErrorEventArgs();
				
				e.Charset = obj.GetName();
				
				e._ErrorCode = errorCode;
				e._Description = description;

				try
				{
					OnError(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetError(exc);
				}
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireMessageLoaded(bool[] cancel)
		{
			if (OnMessageLoaded != null) 
			{
				SOAPVerifierMessageLoadedEventArgs e = new SOAPVerifierMessageLoadedEventArgs();
				
				e.Charset = obj.GetName();
				
				// The caller's cancel flag is seeded from element 0 and written back after the
				// event.
				e._Cancel = cancel[0];

				try
				{
					OnMessageLoaded(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the MessageLoaded event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
				cancel[0] = e._Cancel;
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
			if (OnNotification != null) 
			{
				SOAPVerifierNotificationEventArgs e = new SOAPVerifierNotificationEventArgs();
				
				e.Charset = obj.GetName();
				
				e._EventID = eventID;
				// Has no in/out slot; the two strings are passed on unchanged and nothing returns
				// to the caller.
				e._EventParam = eventParam;

				try
				{
					OnNotification(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireReferenceValidated(int referenceIndex, string ID, string URI, string refType, bool digestValid)
		{
			if (OnReferenceValidated != null) 
			{
				SOAPVerifierReferenceValidatedEventArgs e = new SOAPVerifierReferenceValidatedEventArgs();
				
				e.Charset = obj.GetName();
				
				e._ReferenceIndex = referenceIndex;
				e._ID = ID;
				e._URI = URI;
				e._RefType = refType;
				// digestValid is passed in read-only, so a handler cannot change the result
				// reported to the caller.
				e._DigestValid = digestValid;

				try
				{
					OnReferenceValidated(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ReferenceValidated event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireResolveReference(int referenceIndex, string URI)
		{
			if (OnResolveReference != null) 
			{
				SOAPVerifierResolveReferenceEventArgs e = new SOAPVerifierResolveReferenceEventArgs();
				
				e.Charset = obj.GetName();
				
				e._ReferenceIndex = referenceIndex;
				// Only the index and URI are passed in, and no value from the args is written back
				// here.
				e._URI = URI;

				try
				{
					OnResolveReference(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ResolveReference event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireSignatureFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain)
		{
			if (OnSignatureFound != null) 
			{
				SOAPVerifierSignatureFoundEventArgs e = new SOAPVerifierSignatureFoundEventArgs();
				
				e.Charset = obj.GetName();
				
				e._Index = index;
				e._EntityLabel = entityLabel;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				// Both flags are seeded from element 0 of their own arrays and written back after
				// the event, so the handler can change each one on its own.
				e._ValidateSignature = validateSignature[0];
				e._ValidateChain = validateChain[0];

				try
				{
					OnSignatureFound(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
				validateSignature[0] = e._ValidateSignature;
				validateChain[0] = e._ValidateChain;
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireSignatureValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult, bool[] cancel)
		{
			if (OnSignatureValidated != null) 
			{
				SOAPVerifierSignatureValidatedEventArgs e = new SOAPVerifierSignatureValidatedEventArgs();
				
				e.Charset = obj.GetName();
				
				e._Index = index;
				e._EntityLabel = entityLabel;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._ValidationResult = validationResult;
				// Only cancel flows back; the other values are passed to the handler for reading
				// only.
				e._Cancel = cancel[0];

				try
				{
					OnSignatureValidated(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
				cancel[0] = e._Cancel;
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireTimestampFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain)
		{
			if (OnTimestampFound != null) 
			{
				SOAPVerifierTimestampFoundEventArgs e = new SOAPVerifierTimestampFoundEventArgs();
				
				e.Charset = obj.GetName();
				
				e._Index = index;
				e._EntityLabel = entityLabel;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				e._ValidateTimestamp = validateTimestamp[0];
				// Handled like FireSignatureFound, with validateTimestamp in place of
				// validateSignature.
				e._ValidateChain = validateChain[0];

				try
				{
					OnTimestampFound(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
				validateTimestamp[0] = e._ValidateTimestamp;
				validateChain[0] = e._ValidateChain;
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireTimestampValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails, bool[] cancel)
		{
			if (OnTimestampValidated != null) 
			{
				SOAPVerifierTimestampValidatedEventArgs e = new SOAPVerifierTimestampValidatedEventArgs();
				
				e.Charset = obj.GetName();
				
				e._Index = index;
				e._EntityLabel = entityLabel;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._Time = time;
				e._ValidationResult = validationResult;
				e._ChainValidationResult = chainValidationResult;
				e._ChainValidationDetails = chainValidationDetails;
				// Of the ten arguments, only cancel flows back to the caller.
				e._Cancel = cancel[0];

				try
				{
					OnTimestampValidated(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
				cancel[0] = e._Cancel;
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames)
		{
			if (OnTLSCertNeeded != null) 
			{
				SOAPVerifierTLSCertNeededEventArgs e = new SOAPVerifierTLSCertNeededEventArgs();
				
				e.Charset = obj.GetName();
				
				e._Host = host;
				// Neither value is written back, so whatever the handler sets on these args does
				// not reach the caller through this method.
				e._CANames = CANames;

				try
				{
					OnTLSCertNeeded(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept)
		{
			if (OnTLSCertValidate != null) 
			{
				SOAPVerifierTLSCertValidateEventArgs e = new SOAPVerifierTLSCertValidateEventArgs();
				
				e.Charset = obj.GetName();
				
				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				// The handler's accept decision is written back to accept[0]. With no handler
				// attached, the array is untouched and the caller's initial value stands.
				e._Accept = accept[0];

				try
				{
					OnTLSCertValidate(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
				accept[0] = e._Accept;
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
		{
			if (OnTLSEstablished != null) 
			{
				SOAPVerifierTLSEstablishedEventArgs e = new SOAPVerifierTLSEstablishedEventArgs();
				
				e.Charset = obj.GetName();
				
				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				e._ConnectionId = connectionId;
				// abort[0] seeds the flag and receives the handler's value after the event, even
				// when the handler threw.
				e._Abort = abort[0];

				try
				{
					OnTLSEstablished(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
				abort[0] = e._Abort;
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort)
		{
			if (OnTLSHandshake != null) 
			{
				SOAPVerifierTLSHandshakeEventArgs e = new SOAPVerifierTLSHandshakeEventArgs();
				
				e.Charset = obj.GetName();
				
				e._Host = host;
				// Same abort handling as FireTLSEstablished, with only the host passed in.
				e._Abort = abort[0];

				try
				{
					OnTLSHandshake(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
				abort[0] = e._Abort;
			}
		}
		
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host)
		{
			if (OnTLSShutdown != null) 
			{
				SOAPVerifierTLSShutdownEventArgs e = new SOAPVerifierTLSShutdownEventArgs();
				
				e.Charset = obj.GetName();
				
				// Only the host is passed in, and nothing returns to the caller.
				e._Host = host;

				try
				{
					OnTLSShutdown(this, e);
				}
				catch (System.Exception ex)
				{
					SecureBlackboxException2 exc = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
					if (OnError != null) 
					{
						SOAPVerifierErrorEventArgs e_error = new SOAPVerifierErrorEventArgs();
						e_error._ErrorCode = exc.GetErrorCode();
						e_error._Description = exc.GetDescription();
						OnError(this, e_error);
					}
					obj.SetError(exc);
				}
			}
		}

		#endregion

		/// <summary>
		/// Fallback used by GetHttpContext when httpCtx is null; it returns null.
		/// </summary>
		private static object GetHttpContextBase()
		{
			return null;
		}
		
		/// <summary>
		/// Returns the static httpCtx when it is set, and otherwise the fallback. Any exception on
		/// either path turns into a null result.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx == null ? GetHttpContextBase() : httpCtx;
			}
			catch
			{
				return null;
			}
		}
	}
}
