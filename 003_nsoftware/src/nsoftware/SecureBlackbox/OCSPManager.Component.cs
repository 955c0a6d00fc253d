/*
 * Wraps an internal OCSPManager2 object as a component that creates, imports, exports, downloads,
 * generates and validates OCSP responses and reports certificate status. Each property and
 * operation forwards to obj and rethrows the wrapped error type it raises as a public exception.
 * Each operation method first runs the license check once, guarded by rtk_pass. obj is built with
 * a reference to this component, which implements the event interfaces. The public Fire methods
 * raise the events, send handler exceptions to OnError and obj.SetError, and copy answers back
 * through one-element arrays. The Async methods run the same calls on a task, allow one running
 * async call at a time through asyncMethodName, and report through the Completed events.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;
using System.Web;
using System.IO;

using Core;

#pragma warning disable 1591

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	///   <para> Checks the status of certificates with OCSP. </para>
	/// </summary>
	public class OCSPManager : IDisposable, ITlsClientEvents, ISupercoreEvents
	{
		/// <summary>
		/// The inner object that every property and operation forwards to. It stays null if
		/// OCSPManager2's constructor throws the error type that the constructor swallows, which is
		/// why MyDispose tests it for null.
		/// </summary>
		private OCSPManager2 obj;
		/// <summary>
		/// Handed to OCSPManager2 when it is built. SyncRoot reads and writes obj's context rather
		/// than this field, so assigning SyncRoot leaves this reference unchanged.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// The runtime license key, or null when none has been given or fetched. It is filled by
		/// the key constructor, by the RuntimeLicense setter, or by the RuntimeLicense getter's
		/// fetch, and it is passed to every deferred CheckLicense call.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Once true, the operation methods skip CheckLicense. The constructor sets it when
		/// FeatureFlags.IsSupported() is true or when a key was passed and checked; otherwise the
		/// first operation method whose CheckLicense call returns sets it.
		/// </summary>
		private bool rtk_pass;
		/// <summary>
		/// Disposed and cleared by MyDispose when it is non-null.
		/// </summary>
		private License lob;
		
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// A static context that GetHttpContext prefers over GetHttpContextBase's result whenever
		/// it is non-null.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Returns null in every case as written, so GetHttpContext returns null unless httpCtx is
		/// set.
		/// </summary>
		private static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// Returns httpCtx if it is set, and otherwise the base lookup. Any exception from either
		/// step is swallowed and yields null, so callers never see a throw from this method.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// The three shorter constructors all delegate to the full one and pass null for the
		/// container, the key, or both.
		/// </summary>
		public OCSPManager() : this(null, null) {}

		public OCSPManager(string rtk) : this(null, rtk) {}

		public OCSPManager(IContainer container) : this(container, null) {}
		
		/// <summary>
		/// An empty string means no async operation is running. Each of the six Async methods
		/// stores its own name here before starting its task, and the task's finally block resets
		/// it to "". A second Async call made in between throws InvalidOperationException naming
		/// the running one. The synchronous methods never read this field.
		/// </summary>
		private string asyncMethodName = "";

		/// <summary>
		/// The steps run in a fixed order: container registration, the supercore connection,
		/// creation of the inner object, then the license decision. Because the license step comes
		/// last, a key that fails CheckLicense leaves obj already created.
		/// </summary>
		public OCSPManager(IContainer container, string rtk)
		{
			// Adds a ContainerHandle that wraps this component to the container, rather than
			// adding the component itself. With no container, this step is skipped.
			if (container != null)
				container.Add(new ContainerHandle(this));

			// Runs before OCSPManager2 is created and before any key is passed to SetRtk.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

			// An error of the wrapped type thrown by either the OCSPManager2 constructor or
			// SetDirty is swallowed, so construction does not fail on it. If the constructor
			// threw, obj stays null; if only SetDirty threw, obj is set.
			try
			{
				syncObj = new object();
				obj = new OCSPManager2(this, syncObj);
				// Starts FIPSMode, which reads GetDirty, at false, matching that property's
				// DefaultValue(false).
				obj.SetDirty(false);
			}
			catch (SecureBlackboxErrorBase)
			{
			}

			// When the feature flag reports support, the method returns before the key branch. A
			// key passed in that case is not stored in rtk and is not sent to SetRtk.
			if (FeatureFlags.IsSupported())
			{
				rtk_pass = true;
				return;
			}
			else if(rtk != null)
			{
				// With a key, it is stored, checked at once, and only then passed to SetRtk, so a
				// key that fails CheckLicense by throwing is never forwarded. With no key and no
				// flag support, rtk_pass stays false and the check is deferred to the first
				// operation, which uses whatever rtk holds by then.
				this.rtk = rtk;
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			}
		}
		
		/// <summary>
		/// Releases lob first and nulls it, so a second call skips it. obj is disposed but the
		/// field keeps its reference.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}

			if (obj != null)
				obj.Dispose();
		}

		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OCSPManager")]
		public string RuntimeLicense
		{
			get
			{
				// Returns the cached key only when it is non-empty. Otherwise it asks
				// RuntimeKeyStore for one, discards devStatus, and swallows any exception from the
				// lookup.
				if ((rtk != null) && (rtk.Length > 0))
					return rtk;
				try
				{
					int devStatus = 0;
					// If the lookup returns an empty string, rtk holds "" afterwards. The next
					// read fetches again, because the cache test at the top requires a length
					// above zero.
					rtk = RuntimeKeyStore.GetRuntimeLicense(267, typeof(OCSPManager), ref devStatus);
				}
				catch (Exception)
				{
				}
				// Only a non-empty fetched key is pushed to the endpoint. An empty or null result
				// leaves the endpoint as it was.
				if (!String.IsNullOrEmpty(rtk))
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				if (rtk != null)
					return rtk;
				// Null is mapped to "", so the getter never returns null.
				return "";
			}
			set
			{
				// "-" is a sentinel: it clears rtk to null and sets the endpoint key to "". A null
				// or empty value matches neither branch, so the stored key is left as it is.
				if (value == "-")
				{
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
				}
				else if (value != null && value.Length > 0)
				{
					// Storing a key does not reset rtk_pass. If a check has already passed, later
					// operations do not run CheckLicense against the new key.
					rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}

		/// <summary>
		/// Only the disposing path releases anything; called with false, this method does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing) 
		{
			if (disposing)
			{
				MyDispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Tells the runtime not to finalize this instance once resources have been released
			// explicitly.
			GC.SuppressFinalize(this);
		}

		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		[Description("Information about errors during OCSP (Online Certificate Status Protocol) response management.")]
		public event OnErrorHandler OnError;
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
		[Description("Notifies the application about the PSK key exchange.")]
		public event OnTLSPSKHandler OnTLSPSK;
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;

		public event OnCreateNewCompletedHandler CreateNewCompleted;
		public event OnDownloadCompletedHandler DownloadCompleted;
		public event OnGenerateCompletedHandler GenerateCompleted;
		public event OnGetStatusCompletedHandler GetStatusCompleted;
		public event OnImportFromFileCompletedHandler ImportFromFileCompleted;
		public event OnValidateCompletedHandler ValidateCompleted;

		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			get
			{
				// Returns the context object that obj holds, not the syncObj field.
				return obj.GetContext();
			}
			set
			{
				obj.SetContext(value);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
			// Builds the args only when a handler is attached, so with no subscriber the call does
			// nothing. Each Fire method below follows this pattern, with Charset taken from
			// obj.GetName().
			if (OnSupercoreIntercept != null)
			{
				OCSPManagerSupercoreInterceptEventArgs e = new OCSPManagerSupercoreInterceptEventArgs();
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
					// A handler exception becomes an error with code -1 and a prefixed message. It
					// is reported first to OnError and then stored through obj.SetError.
					SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					// OnError is called directly here rather than through FireError. An exception
					// thrown by that OnError handler is therefore not caught here, and it
					// propagates out before SetError runs.
					if (OnError != null)
					{
						OCSPManagerErrorEventArgs errArgs = new OCSPManagerErrorEventArgs();
						errArgs._ErrorCode = err.GetErrorCode();
						errArgs._Description = err.GetDescription();
						OnError(this, errArgs);
					}
					obj.SetError(err);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			// Unlike the other Fire methods, a throwing handler here is not reported back to
			// OnError, which avoids re-entering the handler that just failed. The error only goes
			// to obj.SetError.
			if (OnError != null)
			{
				OCSPManagerErrorEventArgs e = new OCSPManagerErrorEventArgs();
				e.Charset = obj.GetName();
				e._ErrorCode = errorCode;
				e._Description = description;
				try
				{
					OnError(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetError(err);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			// signedData is an in/out array whose element 0 carries the value. The handler sees
			// the incoming value and may replace it.
			if (OnExternalSign != null)
			{
				OCSPManagerExternalSignEventArgs e = new OCSPManagerExternalSignEventArgs();
				e.Charset = obj.GetName();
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
					SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null)
					{
						OCSPManagerErrorEventArgs errArgs = new OCSPManagerErrorEventArgs();
						errArgs._ErrorCode = err.GetErrorCode();
						errArgs._Description = err.GetDescription();
						OnError(this, errArgs);
					}
					obj.SetError(err);
				}
				// Runs after the try/catch, so the handler's value is copied back even when the
				// handler threw, as long as OnError did not throw too. With no handler attached,
				// signedData[0] is left untouched.
				signedData[0] = e._SignedData;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
			// The same raise-and-report pattern as above; nothing is copied back from the args.
			if (OnNotification != null)
			{
				OCSPManagerNotificationEventArgs e = new OCSPManagerNotificationEventArgs();
				e.Charset = obj.GetName();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try
				{
					OnNotification(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null)
					{
						OCSPManagerErrorEventArgs errArgs = new OCSPManagerErrorEventArgs();
						errArgs._ErrorCode = err.GetErrorCode();
						errArgs._Description = err.GetDescription();
						OnError(this, errArgs);
					}
					obj.SetError(err);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames)
		{
			// Nothing is copied back from the args after the handler runs; the handler only
			// receives the host and the CA names.
			if (OnTLSCertNeeded != null)
			{
				OCSPManagerTLSCertNeededEventArgs e = new OCSPManagerTLSCertNeededEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				e._CANames = CANames;
				try
				{
					OnTLSCertNeeded(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
					if (OnError != null)
					{
						OCSPManagerErrorEventArgs errArgs = new OCSPManagerErrorEventArgs();
						errArgs._ErrorCode = err.GetErrorCode();
						errArgs._Description = err.GetDescription();
						OnError(this, errArgs);
					}
					obj.SetError(err);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept)
		{
			if (OnTLSCertValidate != null)
			{
				OCSPManagerTLSCertValidateEventArgs e = new OCSPManagerTLSCertValidateEventArgs();
				e.Charset = obj.GetName();
				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				// accept[0] seeds the args, so a handler that leaves Accept alone keeps the
				// caller's decision. For example, if accept[0] starts false and the handler sets
				// Accept to true, accept[0] becomes true.
				e._Accept = accept[0];
				try
				{
					OnTLSCertValidate(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if (OnError != null)
					{
						OCSPManagerErrorEventArgs errArgs = new OCSPManagerErrorEventArgs();
						errArgs._ErrorCode = err.GetErrorCode();
						errArgs._Description = err.GetDescription();
						OnError(this, errArgs);
					}
					obj.SetError(err);
				}
				// With no handler attached, this line is not reached and accept[0] keeps its
				// incoming value.
				accept[0] = e._Accept;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
		{
			if (OnTLSEstablished != null)
			{
				OCSPManagerTLSEstablishedEventArgs e = new OCSPManagerTLSEstablishedEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				// The args receive the same array reference as connectionId, so changes the
				// handler makes to its elements are visible to the caller.
				e._ConnectionId = connectionId;
				e._Abort = abort[0];
				try
				{
					OnTLSEstablished(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
					if (OnError != null)
					{
						OCSPManagerErrorEventArgs errArgs = new OCSPManagerErrorEventArgs();
						errArgs._ErrorCode = err.GetErrorCode();
						errArgs._Description = err.GetDescription();
						OnError(this, errArgs);
					}
					obj.SetError(err);
				}
				// abort[0] returns the handler's decision. It is also written after a handler
				// exception, provided OnError did not throw.
				abort[0] = e._Abort;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort)
		{
			// Works like FireTLSEstablished: abort[0] seeds the args and is copied back after the
			// handler.
			if (OnTLSHandshake != null)
			{
				OCSPManagerTLSHandshakeEventArgs e = new OCSPManagerTLSHandshakeEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				e._Abort = abort[0];
				try
				{
					OnTLSHandshake(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
					if (OnError != null)
					{
						OCSPManagerErrorEventArgs errArgs = new OCSPManagerErrorEventArgs();
						errArgs._ErrorCode = err.GetErrorCode();
						errArgs._Description = err.GetDescription();
						OnError(this, errArgs);
					}
					obj.SetError(err);
				}
				abort[0] = e._Abort;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(string host, string hint)
		{
			// Nothing is copied back from the args after the handler runs.
			if (OnTLSPSK != null)
			{
				OCSPManagerTLSPSKEventArgs e = new OCSPManagerTLSPSKEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				e._Hint = hint;
				try
				{
					OnTLSPSK(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
					if (OnError != null)
					{
						OCSPManagerErrorEventArgs errArgs = new OCSPManagerErrorEventArgs();
						errArgs._ErrorCode = err.GetErrorCode();
						errArgs._Description = err.GetDescription();
						OnError(this, errArgs);
					}
					obj.SetError(err);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host)
		{
			// Reports only the host; no values flow back to the caller.
			if (OnTLSShutdown != null)
			{
				OCSPManagerTLSShutdownEventArgs e = new OCSPManagerTLSShutdownEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				try
				{
					OnTLSShutdown(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
					if (OnError != null)
					{
						OCSPManagerErrorEventArgs errArgs = new OCSPManagerErrorEventArgs();
						errArgs._ErrorCode = err.GetErrorCode();
						errArgs._Description = err.GetDescription();
						OnError(this, errArgs);
					}
					obj.SetError(err);
				}
			}
		}

		/// <summary>
		///   <para> The certificates that must be rejected as trust anchors. </para>
		/// </summary>
		[Category("OCSPManager")]
		[Description("The certificates that must be rejected as trust anchors.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList BlockedCertificates
		{
			get
			{
				try
				{
					// Each read builds a new CertificateList wrapper around obj's list. Null from
					// obj gives null. The list-typed properties rethrow as
					// SecureBlackboxException, while the single-object properties use
					// SecureBlackboxOCSPManagerException.
					CertificateList2 list = obj.GetBlockedCertificates();
					return list == null ? null : new CertificateList(list, false, 0);;
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException (ex);
				}
			}
			set
			{
				try
				{
					// Null is passed through as null. Otherwise the wrapper's underlying object is
					// cast to CertificateList2, which is the type the getter wraps.
					obj.SetBlockedCertificates(value == null ? null : (CertificateList2)value.GetUnderlyingObject());
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException (ex);
				}
			}
		}

		/// <summary>
		///   <para> The Certificate Authority (CA) certificate of the responder. </para>
		/// </summary>
		[Category("OCSPManager")]
		[Description("The Certificate Authority (CA) certificate of the responder.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Certificate CACertificate
		{
			get
			{
				try
				{
					// Maps to obj's primary entry. Each read creates a new Certificate around it.
					CertificateEntry cert = obj.GetPrimary();
					return cert == null ? null : new Certificate(cert);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOCSPManagerException(ex);
				}
			}
			set
			{
				try
				{
					// Assigning null passes null to SetPrimary. Otherwise the value is unwrapped
					// to its inner entry.
					obj.SetPrimary(value == null ? null : value.Unwrap());
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOCSPManagerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCACertificate()
		{
			// The designer serializes the property only while a certificate is set. Each check
			// reads the property, which builds a wrapper.
			return CACertificate != null;
		}

		/// <summary>
		///   <para> The certificate a status for which needs to be checked. </para>
		/// </summary>
		[Category("OCSPManager")]
		[Description("The certificate a status for which needs to be checked.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Certificate Certificate
		{
			get
			{
				try
				{
					// Maps to obj's secondary entry, while CACertificate uses the primary one.
					CertificateEntry cert = obj.GetSecondary();
					return cert == null ? null : new Certificate(cert);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOCSPManagerException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSecondary(value == null ? null : value.Unwrap());
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOCSPManagerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate()
		{
			return Certificate != null;
		}

		/// <summary>
		///   <para> Returns the details of the underlying network connection. </para>
		/// </summary>
		[Category("OCSPManager")]
		[Description("Returns the details of the underlying network connection.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public TLSConnectionInfo ConnectionInfo
		{
			get
			{
				try
				{
					// Read-only: it wraps obj's handshake info, and returns null when obj has
					// none.
					ConnectionInfoCore info = obj.GetHandshakeInfo();
					return info == null ? null : new TLSConnectionInfo(info);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOCSPManagerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo()
		{
			// Always false, so the designer never writes this property out.
			return false;
		}

		/// <summary>
		///   <para> OCSP response entries. </para>
		/// </summary>
		[Category("OCSPManager")]
		[Description("OCSP response entries.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CRLEntryInfoList Entries
		{
			get
			{
				try
				{
					// obj's OcspEntryList is exposed as a CRLEntryInfoList. The setter casts back
					// to OcspEntryList.
					OcspEntryList list = obj.GetActiveEntries();
					return list == null ? null : new CRLEntryInfoList(list, false, 0);;
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException (ex);
				}
			}
			set
			{
				try
				{
					obj.SetActiveEntries(value == null ? null : (OcspEntryList)value.GetUnderlyingObject());
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException (ex);
				}
			}
		}

		/// <summary>
		///   <para> Provides access to external signing and DC parameters. </para>
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OCSPManager")]
		[Description("Provides access to external signing and DC parameters.")]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto
		{
			get
			{
				try
				{
					// Has no setter. Each read wraps obj's signing-policy object in a new
					// ExternalCrypto.
					ExternalCryptoSettings ext = obj.GetSigningPolicy();
					return ext == null ? null : new ExternalCrypto(ext);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOCSPManagerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto()
		{
			return false;
		}

		/// <summary>
		///   <para> Additional certificates for chain validation. </para>
		/// </summary>
		[Category("OCSPManager")]
		[Description("Additional certificates for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList KnownCertificates
		{
			get
			{
				try
				{
					// Uses the same wrap-on-read and unwrap-on-write pattern as
					// BlockedCertificates.
					CertificateList2 list = obj.GetKnownCertificates();
					return list == null ? null : new CertificateList(list, false, 0);;
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException (ex);
				}
			}
			set
			{
				try
				{
					obj.SetKnownCertificates(value == null ? null : (CertificateList2)value.GetUnderlyingObject());
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException (ex);
				}
			}
		}

		/// <summary>
		///   <para> Additional CRLs for chain validation. </para>
		/// </summary>
		[Category("OCSPManager")]
		[Description("Additional CRLs for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CRLList KnownCRLs
		{
			get
			{
				try
				{
					// CRLs use the CrlList type, cast in the setter and wrapped as CRLList in the
					// getter.
					CrlList crls = obj.GetKnownCrls();
					return crls == null ? null : new CRLList(crls, false, 0);;
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException (ex);
				}
			}
			set
			{
				try
				{
					obj.SetKnownCrls(value == null ? null : (CrlList)value.GetUnderlyingObject());
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException (ex);
				}
			}
		}

		/// <summary>
		///   <para> Additional OCSP responses for chain validation. </para>
		/// </summary>
		[Category("OCSPManager")]
		[Description("Additional OCSP responses for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public OCSPResponseList KnownOCSPs
		{
			get
			{
				try
				{
					// Wraps OcspResponseList as OCSPResponseList and casts it back when set.
					OcspResponseList ocsps = obj.GetKnownOcsps();
					return ocsps == null ? null : new OCSPResponseList(ocsps, false, 0);;
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException (ex);
				}
			}
			set
			{
				try
				{
					obj.SetKnownOcsps(value == null ? null : (OcspResponseList)value.GetUnderlyingObject());
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException (ex);
				}
			}
		}

		/// <summary>
		///   <para> Contains information about the OCSP response. </para>
		/// </summary>
		[Category("OCSPManager")]
		[Description("Contains information about the OCSP response.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public OCSPResponse OCSPResponse
		{
			get
			{
				try
				{
					// Each read wraps obj's current response holder in a new OCSPResponse.
					OcspResponseHolder ocspR = obj.GetResponse();
					return ocspR == null ? null : new OCSPResponse(ocspR);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOCSPManagerException(ex);
				}
			}
			set
			{
				try
				{
					// Null clears the response through SetResponse(null). Otherwise the value is
					// unwrapped to its holder.
					obj.SetResponse(value == null ? null : value.Unwrap());
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOCSPManagerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeOCSPResponse()
		{
			return OCSPResponse != null;
		}

		/// <summary>
		///   <para> The proxy server settings. </para>
		/// </summary>
		[Category("OCSPManager")]
		[Description("The proxy server settings.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public ProxySettings Proxy
		{
			get
			{
				try
				{
					// Read-only: it wraps obj's protocol settings in a new ProxySettings on each
					// read.
					ProxyOptions proxy = obj.GetProtocolSettings();
					return proxy == null ? null : new ProxySettings(proxy);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOCSPManagerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy()
		{
			return false;
		}

		/// <summary>
		///   <para> Manages network connection settings. </para>
		/// </summary>
		[Category("OCSPManager")]
		[Description("Manages network connection settings.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public SocketSettings SocketSettings
		{
			get
			{
				try
				{
					// Read-only: it wraps obj's socket settings store in a new SocketSettings on
					// each read.
					SocketSettingsStore settings = obj.GetSocketSettings();
					return settings == null ? null : new SocketSettings(settings);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOCSPManagerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings()
		{
			return false;
		}

		/// <summary>
		///   <para> The TLS client certificate chain. </para>
		/// </summary>
		[Category("OCSPManager")]
		[Description("The TLS client certificate chain.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TLSClientChain
		{
			get
			{
				try
				{
					// The client chain is read and written through GetClientChain and
					// SetClientChain.
					CertificateList2 chain = obj.GetClientChain();
					return chain == null ? null : new CertificateList(chain, false, 0);;
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException (ex);
				}
			}
			set
			{
				try
				{
					obj.SetClientChain(value == null ? null : (CertificateList2)value.GetUnderlyingObject());
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException (ex);
				}
			}
		}

		/// <summary>
		///   <para> The TLS server's certificate chain. </para>
		/// </summary>
		[Category("OCSPManager")]
		[Description("The TLS server's certificate chain.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CertificateList TLSServerChain
		{
			get
			{
				try
				{
					CertificateList2 chain = obj.GetReceivedCertificates();
					// Read-only: it comes from GetReceivedCertificates. Unlike the other list
					// properties, it passes true as the second wrapper argument, and it is marked
					// Visible for designer serialization.
					return chain == null ? null : new CertificateList(chain, true, 0);;
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException (ex);
				}
			}
		}

		/// <summary>
		///   <para> Manages TLS layer settings. </para>
		/// </summary>
		[Category("OCSPManager")]
		[Description("Manages TLS layer settings.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public TLSSettings TLSSettings
		{
			get
			{
				try
				{
					// Read-only: it wraps obj's session settings in a new TLSSettings on each
					// read.
					TlsSettingsData tlss = obj.GetSessionSettings();
					return tlss == null ? null : new TLSSettings(tlss);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOCSPManagerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings()
		{
			return false;
		}

		/// <summary>
		///   <para> A list of trusted certificates for chain validation. </para>
		/// </summary>
		[Category("OCSPManager")]
		[Description("A list of trusted certificates for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TrustedCertificates
		{
			get
			{
				try
				{
					CertificateList2 list = obj.GetTrustedCertificates();
					// Uses the same wrap and unwrap pattern as the other certificate lists, over
					// GetTrustedCertificates.
					return list == null ? null : new CertificateList(list, false, 0);;
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException (ex);
				}
			}
			set
			{
				try
				{
					obj.SetTrustedCertificates(value == null ? null : (CertificateList2)value.GetUnderlyingObject());
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException (ex);
				}
			}
		}

		/// <summary>
		///   <para> Reserved. </para>
		/// </summary>
		[Category("OCSPManager")]
		[Description("Reserved.")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool FIPSMode
		{
			get
			{
				try
				{
					// Reads the flag through GetDirty, the same flag the constructor sets to
					// false.
					return obj.GetDirty();
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOCSPManagerException(ex);
				}
			}
			set
			{
				try
				{
					// Writes through SetDirty; any errors are rethrown as
					// SecureBlackboxOCSPManagerException.
					obj.SetDirty(value);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOCSPManagerException(ex);
				}
			}
		}

		/// <summary>
		///   <para> Adds a new certificate entry (info, i.e. OCSP status). </para>
		/// </summary>
		/// <param name="status"> OCSP Certificate Status value (value of the <c>CRLEntryInfo.Status</c> property). </param>
		/// <param name="revocationDate"> Revocation date of the certificate (value of the <c>CRLEntryInfo.RevocationDate</c> property). </param>
		/// <param name="revocationReason"> Revocation reason of the certificate (value of the <c>CRLEntryInfo.RevocationReason</c> property). </param>
		/// <returns>Returns the zero-based index of the added entry in the <c>Entries</c> collection.</returns>
		public int AddCertificate(int status, string revocationDate, int revocationReason)
		{
			// Every operation method begins with this lazy check: CheckLicense runs with the
			// current rtk only while rtk_pass is false, then rtk_pass is set so later calls skip
			// it. The properties do not run it.
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			try
			{
				// Returns whatever index AddEntry reports for the new entry.
				return obj.AddEntry(status, revocationDate, revocationReason);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		/// <summary>
		///   <para> Resets the component. </para>
		/// </summary>
		public void Clear()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			try
			{
				// Forwards to ClearResponse. CreateNew instead calls ResetResponse, and Reset
				// calls obj.Reset, so the three are separate operations on obj.
				obj.ClearResponse();
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		/// <summary>
		///   <para> Sets or retrieves a configuration setting. </para>
		/// </summary>
		/// <param name="configurationString"> Configuration setting name and value. </param>
		/// <returns></returns>
		public string Config(string configurationString)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			// This exact, case-sensitive match is answered locally from NodeInfo without
			// consulting obj. Any other string, including "nodeid", goes to HandleConfig.
			if (configurationString == "NodeID")
				return NodeInfo.NodeIdentity.GetNodeId();
			try
			{
				return obj.HandleConfig(configurationString);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		/// <summary>
		///   <para> Creates a new OCSP request. </para>
		/// </summary>
		public void CreateNew()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			try
			{
				// Forwards to ResetResponse, the same call that CreateNewAsync runs on its task.
				obj.ResetResponse();
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		public Task CreateNewAsync()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			// The license and busy checks run on the calling thread. A concurrent-call violation
			// therefore throws InvalidOperationException directly, rather than through the
			// returned task.
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			// Set before the task starts, so a call made right after this method returns already
			// sees the busy state.
			asyncMethodName = "CreateNewAsync";
			return Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase asyncEx = null;
				try
				{
				obj.ResetResponse();
				}
				catch (SecureBlackboxErrorBase ex)
				{
					// A SecureBlackboxErrorBase is rethrown only when no CreateNewCompleted
					// handler is attached. Otherwise the task still completes normally, and the
					// error reaches the caller through the ErrorCode and Description of the
					// completion event args. Any other exception type faults the task, but the
					// finally block still clears the flag.
					asyncEx = ex;
					if (CreateNewCompleted == null) throw new SecureBlackboxOCSPManagerException(ex);
				}
				finally
				{
					// The flag is cleared before the completion event fires, so a
					// CreateNewCompleted handler may start another async call.
					asyncMethodName = "";
					if (CreateNewCompleted != null)
					{
						OCSPManagerAsyncCompletedEventArgs e = new OCSPManagerAsyncCompletedEventArgs();
						// On success the args keep their default error code and description; they
						// are filled only from a caught error.
						if (asyncEx != null)
						{
							e._ErrorCode = asyncEx.GetErrorCode();
							e._Description = asyncEx.GetDescription();
						}
						CreateNewCompleted(this, e);
					}
				}
			});
		}

		/// <summary>
		///   <para> Performs an action with the underlying provider. </para>
		/// </summary>
		/// <param name="actionID"> Action name. </param>
		/// <param name="actionParams"> A list of actionParams, separated with CRLF. </param>
		/// <returns></returns>
		public string DoAction(string actionID, string actionParams)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			try
			{
				return obj.DoAction(actionID, actionParams);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		/// <summary>
		///   <para> Downloads a response from the specified URL. </para>
		/// </summary>
		/// <param name="URL"> The URL to API depository (a Certification Authority's server). </param>
		/// <returns>Returns true if the response was downloaded successfully, or false otherwise.</returns>
		public bool Download(string URL)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			try
			{
				// Returns RetrieveResponses' result unchanged.
				return obj.RetrieveResponses(URL);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		public Task<bool> DownloadAsync(string URL)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "DownloadAsync";
			return Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase asyncEx = null;
				// Stays false if RetrieveResponses throws, so a failed download completes with
				// false when DownloadCompleted is handled.
				bool r = false;
				try
				{
					r = obj.RetrieveResponses(URL);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					asyncEx = ex;
					if (DownloadCompleted == null) throw new SecureBlackboxOCSPManagerException(ex);
				}
				finally
				{
					asyncMethodName = "";
					if (DownloadCompleted != null)
					{
						OCSPManagerAsyncCompletedEventArgs e = new OCSPManagerAsyncCompletedEventArgs();
						if (asyncEx != null)
						{
							e._ErrorCode = asyncEx.GetErrorCode();
							e._Description = asyncEx.GetDescription();
						}
						DownloadCompleted(this, e);
					}
				}
				// Returned after the finally block has cleared the flag and raised
				// DownloadCompleted.
				return r;
			});
		}

		/// <summary>
		///   <para> Returns the contents of the component in a byte array. </para>
		/// </summary>
		/// <returns></returns>
		public byte[] ExportBytes()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			try
			{
				// Forwards to SaveEntriesToBytes; ExportToFile and ExportToStream use the file and
				// stream variants of the same save.
				return obj.SaveEntriesToBytes();
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		/// <summary>
		///   <para> Saves the contents of the component to a file. </para>
		/// </summary>
		/// <param name="fileName"> The path to the file. </param>
		public void ExportToFile(string fileName)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			try
			{
				// The path is passed to obj unchanged; errors come back as
				// SecureBlackboxOCSPManagerException.
				obj.SaveEntriesToFile(fileName);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		/// <summary>
		///   <para> Saves the contents of the component to a .NET stream. </para>
		/// </summary>
		/// <param name="stream"> A System.IO.Stream object. </param>
		public void ExportToStream(System.IO.Stream stream)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			try
			{
				// The caller's stream is passed through to SaveEntriesToStream.
				obj.SaveEntriesToStream(stream);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		/// <summary>
		///   <para> Generates an OCSP request. </para>
		/// </summary>
		public void Generate()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			try
			{
				// Forwards to BuildSelfSignedResponse; GenerateAsync runs the same call on a task.
				obj.BuildSelfSignedResponse();
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		/// <summary>
		/// Follows the same busy check, license check, error and completion flow as CreateNewAsync,
		/// reported through GenerateCompleted.
		/// </summary>
		public Task GenerateAsync()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "GenerateAsync";
			return Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase asyncEx = null;
				try
				{
				obj.BuildSelfSignedResponse();
				}
				catch (SecureBlackboxErrorBase ex)
				{
					asyncEx = ex;
					if (GenerateCompleted == null) throw new SecureBlackboxOCSPManagerException(ex);
				}
				finally
				{
					asyncMethodName = "";
					if (GenerateCompleted != null)
					{
						OCSPManagerAsyncCompletedEventArgs e = new OCSPManagerAsyncCompletedEventArgs();
						if (asyncEx != null)
						{
							e._ErrorCode = asyncEx.GetErrorCode();
							e._Description = asyncEx.GetDescription();
						}
						GenerateCompleted(this, e);
					}
				}
			});
		}

		/// <summary>
		///   <para> Retrieves an index for an ETR entry that matches certificate serial. </para>
		/// </summary>
		/// <param name="serialNumber"> Certificate serial number. </param>
		/// <returns>Index for an ETR entry.</returns>
		public int GetCertEntryIndex(byte[] serialNumber)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			try
			{
				// Returns FindEntryIndex's result for the given serial number unchanged.
				return obj.FindEntryIndex(serialNumber);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		/// <summary>
		///   <para> Checks the status of a certificate. </para>
		/// </summary>
		/// <returns>Returns certificate status.</returns>
		public int GetStatus()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			try
			{
				// Forwards to GetCertificateStatus; GetStatusAsync runs the same call on a task.
				return obj.GetCertificateStatus();
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		public Task<int> GetStatusAsync()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "GetStatusAsync";
			return Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase asyncEx = null;
				// Stays 0 if GetCertificateStatus throws. The error is visible in the
				// GetStatusCompleted args, or faults the task when no handler is attached.
				int r = 0;
				try
				{
					r = obj.GetCertificateStatus();
				}
				catch (SecureBlackboxErrorBase ex)
				{
					asyncEx = ex;
					if (GetStatusCompleted == null) throw new SecureBlackboxOCSPManagerException(ex);
				}
				finally
				{
					asyncMethodName = "";
					if (GetStatusCompleted != null)
					{
						OCSPManagerAsyncCompletedEventArgs e = new OCSPManagerAsyncCompletedEventArgs();
						if (asyncEx != null)
						{
							e._ErrorCode = asyncEx.GetErrorCode();
							e._Description = asyncEx.GetDescription();
						}
						GetStatusCompleted(this, e);
					}
				}
				// The task's result is the status, or 0 when the call failed and a
				// GetStatusCompleted handler absorbed the error.
				return r;
			});
		}

		/// <summary>
		///   <para> Imports an OCSP response. </para>
		/// </summary>
		/// <param name="respBytes"> Contents of an OCSP response. </param>
		public void ImportBytes(byte[] respBytes)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			try
			{
				// The bytes go straight to LoadResponseBytes. Unlike ImportFromFile, this has no
				// async counterpart.
				obj.LoadResponseBytes(respBytes);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		/// <summary>
		///   <para> Loads the contents of the component from a file. </para>
		/// </summary>
		/// <param name="path"> The full path to the file. </param>
		public void ImportFromFile(string path)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			try
			{
				// Forwards to LoadResponseFile, the same call that ImportFromFileAsync makes.
				obj.LoadResponseFile(path);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		/// <summary>
		/// Uses the same single-call guard and completion pattern as CreateNewAsync, reported
		/// through ImportFromFileCompleted.
		/// </summary>
		public Task ImportFromFileAsync(string path)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "ImportFromFileAsync";
			return Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase asyncEx = null;
				try
				{
				obj.LoadResponseFile(path);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					asyncEx = ex;
					if (ImportFromFileCompleted == null) throw new SecureBlackboxOCSPManagerException(ex);
				}
				finally
				{
					asyncMethodName = "";
					if (ImportFromFileCompleted != null)
					{
						OCSPManagerAsyncCompletedEventArgs e = new OCSPManagerAsyncCompletedEventArgs();
						if (asyncEx != null)
						{
							e._ErrorCode = asyncEx.GetErrorCode();
							e._Description = asyncEx.GetDescription();
						}
						ImportFromFileCompleted(this, e);
					}
				}
			});
		}

		/// <summary>
		///   <para> Loads the contents of the component from a .NET stream. </para>
		/// </summary>
		/// <param name="stream"> A System.IO.Stream object. </param>
		public void ImportFromStream(System.IO.Stream stream)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			try
			{
				// The caller's stream is passed through to LoadResponseStream.
				obj.LoadResponseStream(stream);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		/// <summary>
		///   <para> Resets the certificate and all the auxillary fields. </para>
		/// </summary>
		public void Reset()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			try
			{
				// Forwards to obj.Reset, which is separate from ClearResponse and ResetResponse.
				obj.Reset();
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		/// <summary>
		///   <para> Validates the certificate statuses passed in the Entries collection. </para>
		/// </summary>
		/// <returns>Operation result.</returns>
		public int Validate()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			try
			{
				// Returns obj.Validate's result unchanged.
				return obj.Validate();
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOCSPManagerException(ex);
			}
		}

		/// <summary>
		/// Runs obj.Validate on a task under the same busy guard, reporting through
		/// ValidateCompleted.
		/// </summary>
		public Task<int> ValidateAsync()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckLicense(267, typeof(OCSPManager), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "ValidateAsync";
			return Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase asyncEx = null;
				// Stays 0 if Validate throws. The error is visible in the ValidateCompleted
				// args, or faults the task when no handler is attached.
				int r = 0;
				try
				{
					r = obj.Validate();
				}
				catch (SecureBlackboxErrorBase ex)
				{
					asyncEx = ex;
					if (ValidateCompleted == null) throw new SecureBlackboxOCSPManagerException(ex);
				}
				finally
				{
					asyncMethodName = "";
					if (ValidateCompleted != null)
					{
						OCSPManagerAsyncCompletedEventArgs e = new OCSPManagerAsyncCompletedEventArgs();
						if (asyncEx != null)
						{
							e._ErrorCode = asyncEx.GetErrorCode();
							e._Description = asyncEx.GetDescription();
						}
						ValidateCompleted(this, e);
					}
				}
				// Returned after the finally block has cleared asyncMethodName and raised
				// ValidateCompleted.
				return r;
			});
		}

		/// <summary>
		/// Every Completed delegate takes the same OCSPManagerAsyncCompletedEventArgs, which
		/// carries an error code and description only after a failure.
		/// </summary>
		public delegate void OnCreateNewCompletedHandler(object sender, OCSPManagerAsyncCompletedEventArgs e);

		public delegate void OnDownloadCompletedHandler(object sender, OCSPManagerAsyncCompletedEventArgs e);

		/// <summary>
		///   <para> Information about errors during OCSP (Online Certificate Status Protocol) response management. </para>
		/// </summary>
		public delegate void OnErrorHandler(object sender, OCSPManagerErrorEventArgs e);

		/// <summary>
		///   <para> Handles remote or external signing initiated by the SignExternal method or other source. </para>
		/// </summary>
		public delegate void OnExternalSignHandler(object sender, OCSPManagerExternalSignEventArgs e);

		public delegate void OnGenerateCompletedHandler(object sender, OCSPManagerAsyncCompletedEventArgs e);

		public delegate void OnGetStatusCompletedHandler(object sender, OCSPManagerAsyncCompletedEventArgs e);

		public delegate void OnImportFromFileCompletedHandler(object sender, OCSPManagerAsyncCompletedEventArgs e);

		/// <summary>
		///   <para> This event notifies the application about an underlying control flow event. </para>
		/// </summary>
		public delegate void OnNotificationHandler(object sender, OCSPManagerNotificationEventArgs e);

		/// <summary>
		///   <para> Allows to work with underlying SBB component. </para>
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, OCSPManagerSupercoreInterceptEventArgs e);

		/// <summary>
		///   <para> Fires when a remote TLS party requests a client certificate. </para>
		/// </summary>
		public delegate void OnTLSCertNeededHandler(object sender, OCSPManagerTLSCertNeededEventArgs e);

		/// <summary>
		///   <para> This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance. </para>
		/// </summary>
		public delegate void OnTLSCertValidateHandler(object sender, OCSPManagerTLSCertValidateEventArgs e);

		/// <summary>
		///   <para> Fires when a TLS handshake with Host successfully completes. </para>
		/// </summary>
		public delegate void OnTLSEstablishedHandler(object sender, OCSPManagerTLSEstablishedEventArgs e);

		/// <summary>
		///   <para> Fires when a new TLS handshake is initiated, before the handshake commences. </para>
		/// </summary>
		public delegate void OnTLSHandshakeHandler(object sender, OCSPManagerTLSHandshakeEventArgs e);

		/// <summary>
		///   <para> Notifies the application about the PSK key exchange. </para>
		/// </summary>
		public delegate void OnTLSPSKHandler(object sender, OCSPManagerTLSPSKEventArgs e);

		/// <summary>
		///   <para> Reports the graceful closure of a TLS connection. </para>
		/// </summary>
		public delegate void OnTLSShutdownHandler(object sender, OCSPManagerTLSShutdownEventArgs e);

		/// <summary>
		/// Matches the other Completed delegates in signature; ValidateAsync raises it once, from
		/// its finally block.
		/// </summary>
		public delegate void OnValidateCompletedHandler(object sender, OCSPManagerAsyncCompletedEventArgs e);
	}

}
#pragma warning restore 1591
