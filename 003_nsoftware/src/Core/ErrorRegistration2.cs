/*
 * Registers a block of error messages with the error subsystem, defines several groups of integer
 * constants, and implements HttpsClientSettings, which connects an HTTPS client's TLS callbacks to
 * public .NET events and named settings. SetupHTTPClientEvents must run before a connection: it
 * resets the client-certificate cursor and subscribes every callback. During the handshake, one of
 * the validation callbacks copies the server certificates into chainCertStore. It lets
 * RemoteHostCertificateValidated override the verdict and, on acceptance, hands the active client
 * certificates to the SSL client, which CertificateNeeded then supplies one at a time. Handshake
 * results are stored in connectionState and read back through GetSetting.
 */
using System;
using SBErrors;
using SBCustomCertStorage;
using SBSimpleSSL;
using SBX509;
using SBCertValidator;
using SBSSLClient;
using SBHTTPSClient;
using SBBaseClasses;

namespace Core
{
	internal class ErrorRegistration2
	{
		/// <summary>
		/// The whole array is registered as one block, and the two code bounds passed below differ
		/// by five, so the span covers six codes, matching the six entries; reordering or resizing
		/// the array shifts that pairing.
		/// </summary>
		public static readonly string[] ErrorMessages = new string[6]
		{
			"The file was not found",
			"Invalid signing key",
			"",
			"No secret key is available",
			"",
			"The operation is not supported on a subkey"
		};

		public static void RegisterErrorMessages()
		{
			SBErrors.__Global.RegisterErrors((string[])(object)ErrorMessages, 27262977, 27262982);
		}
	}
	public class CustomerKind
	{
		public const int acsUnknown = 0;
		public const int acsIndividual = 1;
		public const int acsCommercial = 2;
	}
	public class ProtocolMode
	{
		public const int Disabled = 0;
		public const int Basic = 1;
		public const int Full = 2;
	}
	public class ResultCode2
	{
		public const int None = 0;
		public const int Warning = 1;
		public const int Error = 2;
		public const int Fatal = 3;
	}
	public class StatusCode2
	{
		public const int Ok = 0;
		public const int Pending = 1;
		public const int Failed = 2;
	}
	public class HttpsClientSettings : CertValidationSettings
	{
		protected internal ServerCertValidateEvent remoteHostValidateHandler;

		protected internal HostAbortEvent tlsPrepareHandler;

		protected internal TlsEstablishedEvent tlsEstablishedHandler;

		protected internal HostEventHandler tlsShutdownHandler;

		protected internal TlsCertificateNeededHandler certificateNeededHandler;

		/// <summary>
		/// Owned list that SetActiveCertStore copies into; created in the constructor and disposed
		/// in DisposeManaged, so the setter never keeps the caller's list itself.
		/// </summary>
		protected internal CertificateList2 clientCertStore;

		/// <summary>
		/// Set by SetActiveCertStore only to clientCertStore or null; null means no client
		/// certificates are offered.
		/// </summary>
		protected internal CertificateList2 activeCertStore;

		/// <summary>
		/// Receives the server certificates copied during validation.
		/// </summary>
		protected internal CertificateList2 chainCertStore;

		/// <summary>
		/// Native storage assigned to the SSL client as ClientCertStorage once the server is
		/// accepted, refilled from activeCertStore each time.
		/// </summary>
		protected internal TElMemoryCertStorage FNativeTLSClientChain;

		/// <summary>
		/// Holds per-connection results that the callbacks write and GetSetting reports.
		/// </summary>
		protected internal ConnectionInfoCore connectionState;

		protected internal bool forceValidCertificates;

		protected internal bool useValidatorSettings;

		/// <summary>
		/// Cursor into ActiveCertStore for client-certificate requests; -1 means CertificateNeeded
		/// has not yet been raised since SetupHTTPClientEvents.
		/// </summary>
		protected internal int certificateIndex;

		public bool ForceValidCertificates
		{
			get
			{
				return forceValidCertificates;
			}
			set
			{
				forceValidCertificates = value;
			}
		}

		public bool UseValidatorSettings
		{
			get
			{
				return useValidatorSettings;
			}
			set
			{
				useValidatorSettings = value;
			}
		}

		public CertificateList2 ActiveCertStore
		{
			get
			{
				return activeCertStore;
			}
			set
			{
				SetActiveCertStore(value);
			}
		}

		public CertificateList2 ChainCertStore => chainCertStore;

		public ConnectionInfoCore ConnectionState => connectionState;

		/// <summary>
		/// Delegate.Combine and Delegate.Remove rebuild the backing field; removing the last
		/// handler leaves it null, which the callbacks test before invoking.
		/// </summary>
		public event ServerCertValidateEvent RemoteHostCertificateValidated
		{
			add
			{
				remoteHostValidateHandler = Delegate.Combine(remoteHostValidateHandler, (Delegate)value) as ServerCertValidateEvent;
			}
			remove
			{
				remoteHostValidateHandler = Delegate.Remove(remoteHostValidateHandler, (Delegate)value) as ServerCertValidateEvent;
			}
		}

		public event HostAbortEvent TlsPrepare
		{
			add
			{
				tlsPrepareHandler = Delegate.Combine(tlsPrepareHandler, (Delegate)value) as HostAbortEvent;
			}
			remove
			{
				tlsPrepareHandler = Delegate.Remove(tlsPrepareHandler, (Delegate)value) as HostAbortEvent;
			}
		}

		public event TlsEstablishedEvent TlsEstablished
		{
			add
			{
				tlsEstablishedHandler = Delegate.Combine(tlsEstablishedHandler, (Delegate)value) as TlsEstablishedEvent;
			}
			remove
			{
				tlsEstablishedHandler = Delegate.Remove(tlsEstablishedHandler, (Delegate)value) as TlsEstablishedEvent;
			}
		}

		public event HostEventHandler TlsShutdown
		{
			add
			{
				tlsShutdownHandler = Delegate.Combine(tlsShutdownHandler, (Delegate)value) as HostEventHandler;
			}
			remove
			{
				tlsShutdownHandler = Delegate.Remove(tlsShutdownHandler, (Delegate)value) as HostEventHandler;
			}
		}

		public event TlsCertificateNeededHandler CertificateNeeded
		{
			add
			{
				certificateNeededHandler = Delegate.Combine(certificateNeededHandler, (Delegate)value) as TlsCertificateNeededHandler;
			}
			remove
			{
				certificateNeededHandler = Delegate.Remove(certificateNeededHandler, (Delegate)value) as TlsCertificateNeededHandler;
			}
		}

		/// <summary>
		/// Assigning the current reference does nothing. A non-null list is copied into the owned
		/// clientCertStore, which becomes active; null empties clientCertStore and leaves no active
		/// store, so later certificate requests return nothing.
		/// </summary>
		protected internal void SetActiveCertStore(CertificateList2 a)
		{
			if (a != activeCertStore)
			{
				if (StreamUtils.IsNotNull((ObjectCollection)a))
				{
					clientCertStore.CopyFrom((ObjectCollection)a);
					activeCertStore = clientCertStore;
				}
				else
				{
					clientCertStore.Clear();
					activeCertStore = null;
				}
			}
		}

		/// <summary>
		/// Only a certificate with no chain, or one heading its own chain, gets a real decision;
		/// any other is passed as cvOk. Example: ForceValidCertificates false and Validity
		/// cvInvalid give a false flag; a handler that sets it true turns Validity into cvOk and
		/// installs the client certificates.
		/// </summary>
		protected internal void tsbCertificateValidateEventCallback(object Sender, SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			HttpsClientSettings self = this;
			if (Sender is TElCustomSimpleSSLClient)
			{
				TElCustomSimpleSSLClient tElCustomSimpleSSLClient = Sender as TElCustomSimpleSSLClient;
				// Records whether the server asked for a client certificate.
				connectionState.ClientAuthRequested2 = tElCustomSimpleSSLClient.ConnectionInfo.ClientAuthRequested;
				if ((X509Certificate.Chain == null) ? true : X509Certificate.Chain[0].Equals(X509Certificate))
				{
					StorageCopier.CopyCertificates(X509Certificate, chainCertStore, true);
					bool[] array;
					bool isValid;
					if (self.ForceValidCertificates)
					{
						isValid = true;
					}
					else
					{
						isValid = Validity == SBX509.TSBCertificateValidity.cvOk;
					}
					// The verdict is packed into a bool array so the handler can change it, and
					// UnpackBool reads the possibly changed value back.
					array = ValueUtilities.PackBool(isValid);
					if (remoteHostValidateHandler != null)
					{
						remoteHostValidateHandler(tElCustomSimpleSSLClient.RemoteHost, tElCustomSimpleSSLClient.RemoteIP, array);
					}
					if (ValueUtilities.UnpackBool(array))
					{
						Validity = SBX509.TSBCertificateValidity.cvOk;
						// Rebuilding the native storage from the active store, or clearing it,
						// keeps certificates from an earlier connection from being offered.
						if (activeCertStore != null)
						{
							StorageCopier.CopyCertificates(activeCertStore, (SBCustomCertStorage.TElCustomCertStorage)FNativeTLSClientChain, true);
						}
						else
						{
							FNativeTLSClientChain.Clear();
						}
						tElCustomSimpleSSLClient.ClientCertStorage = FNativeTLSClientChain;
					}
					else
					{
						Validity = SBX509.TSBCertificateValidity.cvInvalid;
					}
				}
				else
				{
					Validity = SBX509.TSBCertificateValidity.cvOk;
				}
			}
		}

		/// <summary>
		/// Validator settings are applied only when UseValidatorSettings is true. Attach here pairs
		/// with Detach in the finished callback, so both must run for each validator.
		/// </summary>
		protected internal void tsbsslCertValidatorPreparedEventCallback(object Sender, ref TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert)
		{
			HttpsClientSettings self = this;
			if (self.UseValidatorSettings)
			{
				self.ApplyCertValidatorSettings(CertValidator);
			}
			ChainStateStore.Attach(CertValidator);
		}

		/// <summary>
		/// Certificate starts null, so returning without a match offers nothing. On the first
		/// request after setup (cursor -1), the handler gets the host and CA names and may fill
		/// ActiveCertStore, then the cursor moves to 0. With two stored certificates, successive
		/// calls return items 0, 1, then null.
		/// </summary>
		protected internal void tsbCertificateNeededExEventCallback(object Sender, ref SBX509.TElX509Certificate Certificate)
		{
			HttpsClientSettings self = this;
			Certificate = null;
			if (certificateIndex < 0 && certificateNeededHandler != null)
			{
				string target = (string)TlsClientSettingsBase.ClientHelper.Instance2.GetHostName((object)Sender);
				string target2 = (string)TlsClientSettingsBase.ClientHelper.Instance2.FormatCaNamesOf((object)Sender);
				certificateNeededHandler(target, target2);
				certificateIndex = 0;
			}
			// Covers the case where no CertificateNeeded handler is subscribed, starting at the
			// first stored certificate.
			if (certificateIndex < 0)
			{
				certificateIndex = 0;
			}
			if (self.ActiveCertStore != null && certificateIndex < self.ActiveCertStore.Count)
			{
				Certificate = self.ActiveCertStore[certificateIndex].NativeCertificate;
				certificateIndex++;
			}
		}

		/// <summary>
		/// Raises TlsPrepare with the host name and a flag packed as false.
		/// </summary>
		protected internal void HandleTlsPrepare(object a)
		{
			if (tlsPrepareHandler != null)
			{
				string target = (string)TlsClientSettingsBase.ClientHelper.Instance2.GetHostName(a);
				bool[] array = ValueUtilities.PackBool(false);
				tlsPrepareHandler(target, array);
			}
		}

		protected internal void HandleTlsEstablished(object a)
		{
			if (tlsEstablishedHandler != null)
			{
				// The context is filled from the client and connectionState, and the finally block
				// disposes it even if the handler throws.
				TlsCallContext context = new TlsCallContext();
				try
				{
					TlsClientSettingsBase.ClientHelper.Instance2.FillHandshakeInfo(a, context, connectionState);
					bool[] array = ValueUtilities.PackBool(false);
					tlsEstablishedHandler(context.PeerAddress, context.ProtocolVersion, context.CipherSuiteName, context.SessionId, array);
				}
				finally
				{
					object disposable = context;
					ValueUtilities.DisposeAndNull(ref disposable);
					context = (TlsCallContext)disposable;
				}
			}
		}

		/// <summary>
		/// Raises TlsShutdown with the host name only when a handler is subscribed.
		/// </summary>
		protected internal void HandleTlsShutdown(object a)
		{
			if (tlsShutdownHandler != null)
			{
				string obj = (string)TlsClientSettingsBase.ClientHelper.Instance2.GetHostName(a);
				tlsShutdownHandler(obj);
			}
		}

		/// <summary>
		/// Records the validator's log, result and reason in connectionState before deciding. Only
		/// when AutoValidate is on does it repeat the accept-or-override logic of the validate
		/// callback; otherwise Validity stays as the validator set it. Detach runs whenever the
		/// sender is an SSL client.
		/// </summary>
		protected internal void tsbsslCertValidatorFinishedEventCallback(object Sender, TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			HttpsClientSettings self = this;
			if (!(Sender is TElCustomSimpleSSLClient))
			{
				return;
			}
			TElCustomSimpleSSLClient tElCustomSimpleSSLClient = Sender as TElCustomSimpleSSLClient;
			// The log is appended, not replaced, so several validations on the same state
			// accumulate their text.
			connectionState.ValidationLog2 += CertValidator.InternalLogger.Log.Text;
			connectionState.ChainValidationResultValue = CryptoHelpers.ConvertCertificateValidity(Validity);
			connectionState.ChainValidationDetailsValue = CryptoHelpers.PassThroughInt(Reason);
			connectionState.ClientAuthRequested2 = tElCustomSimpleSSLClient.ConnectionInfo.ClientAuthRequested;
			StorageCopier.CopyCertificates(Cert, chainCertStore, true);
			if (self.NetworkSettingsState.AutoValidate)
			{
				bool[] array;
				bool isValid;
				if (self.ForceValidCertificates)
				{
					isValid = true;
				}
				else
				{
					isValid = Validity == SBX509.TSBCertificateValidity.cvOk;
				}
				array = ValueUtilities.PackBool(isValid);
				if (remoteHostValidateHandler != null)
				{
					remoteHostValidateHandler(tElCustomSimpleSSLClient.RemoteHost, tElCustomSimpleSSLClient.RemoteIP, array);
				}
				if (ValueUtilities.UnpackBool(array))
				{
					Validity = SBX509.TSBCertificateValidity.cvOk;
					if (activeCertStore != null)
					{
						StorageCopier.CopyCertificates(activeCertStore, (SBCustomCertStorage.TElCustomCertStorage)FNativeTLSClientChain, true);
					}
					else
					{
						FNativeTLSClientChain.Clear();
					}
					tElCustomSimpleSSLClient.ClientCertStorage = FNativeTLSClientChain;
				}
				else
				{
					Validity = SBX509.TSBCertificateValidity.cvInvalid;
				}
			}
			ChainStateStore.Detach(CertValidator);
		}

		/// <summary>
		/// The active store starts as the empty owned list, so certificate requests return nothing
		/// until certificates are added.
		/// </summary>
		public HttpsClientSettings()
		{
			clientCertStore = new CertificateList2();
			activeCertStore = clientCertStore;
			chainCertStore = new CertificateList2();
			FNativeTLSClientChain = new TElMemoryCertStorage((TSBComponentBase)null);
			connectionState = new ConnectionInfoCore();
			forceValidCertificates = false;
			useValidatorSettings = false;
		}

		/// <summary>
		/// activeCertStore is cleared first because it may point at clientCertStore, which is
		/// disposed next.
		/// </summary>
		public override void DisposeManaged()
		{
			activeCertStore = null;
			object a = clientCertStore;
			ValueUtilities.DisposeAndNull(ref a);
			clientCertStore = (CertificateList2)a;
			a = chainCertStore;
			ValueUtilities.DisposeAndNull(ref a);
			chainCertStore = (CertificateList2)a;
			a = FNativeTLSClientChain;
			ValueUtilities.DisposeAndNull(ref a);
			FNativeTLSClientChain = (TElMemoryCertStorage)a;
			a = connectionState;
			ValueUtilities.DisposeAndNull(ref a);
			connectionState = (ConnectionInfoCore)a;
			base.DisposeManaged();
		}

		/// <summary>
		/// Adds five case-insensitive names to those the base recognizes.
		/// </summary>
		public override bool IsKnownSetting(string a)
		{
			bool result = base.IsKnownSetting(a) || ValueUtilities.EqualsIgnoreCase(a, "UseValidatorSettingsForTLSValidation") || ValueUtilities.EqualsIgnoreCase(a, "TLSClientAuthRequested") || ValueUtilities.EqualsIgnoreCase(a, "TLSValidationLog") || ValueUtilities.EqualsIgnoreCase(a, "TLSChainValidationResult") || ValueUtilities.EqualsIgnoreCase(a, "TLSChainValidationDetails");
			return result;
		}

		public override string GetSetting(string a)
		{
			HttpsClientSettings self = this;
			// Unmatched names fall through to the base; the TLS result names format values taken
			// from ConnectionState.
			string result = (!ValueUtilities.EqualsIgnoreCase(a, "TLSClientAuthRequested")) ? ((!ValueUtilities.EqualsIgnoreCase(a, "TLSValidationLog")) ? ((!ValueUtilities.EqualsIgnoreCase(a, "TLSChainValidationResult")) ? ((!ValueUtilities.EqualsIgnoreCase(a, "TLSChainValidationDetails")) ? ((!ValueUtilities.EqualsIgnoreCase(a, "UseValidatorSettingsForTLSValidation")) ? base.GetSetting(a) : ComponentBase.ValueConverter.Default.FormatBool(self.useValidatorSettings)) : ComponentBase.ValueConverter.Default.FormatLong(self.ConnectionState.ChainValidationDetailsValue)) : ComponentBase.ValueConverter.Default.FormatLong(self.ConnectionState.ChainValidationResultValue)) : ComponentBase.ValueConverter.Default.FormatString(self.ConnectionState.ValidationLog2)) : ComponentBase.ValueConverter.Default.FormatBool(self.ConnectionState.ClientAuthRequested);
			return result;
		}

		public override void SetSetting(string a, string b)
		{
			// Only this name is stored here; every other name, including the result names
			// GetSetting reports, goes to the base.
			if (ValueUtilities.EqualsIgnoreCase(a, "UseValidatorSettingsForTLSValidation"))
			{
				useValidatorSettings = ComponentBase.ValueConverter.Default.ParseBoolValue(b);
			}
			else
			{
				base.SetSetting(a, b);
			}
		}

		/// <summary>
		/// Also empties the native client storage so it cannot outlive the cleared stores.
		/// </summary>
		public override void ClearStores()
		{
			base.ClearStores();
			FNativeTLSClientChain.Clear();
		}

		public void SetupHTTPClientEvents(TElHTTPSClient HTTPClient)
		{
			// Resetting the cursor makes the next certificate request raise CertificateNeeded
			// again. Each callback is removed before being added, so repeated calls on the same
			// client leave one subscription each instead of duplicates.
			certificateIndex = -1;
			HTTPClient.OnCertificateValidate -= tsbCertificateValidateEventCallback;
			HTTPClient.OnCertValidatorPrepared -= tsbsslCertValidatorPreparedEventCallback;
			HTTPClient.OnCertValidatorFinished -= tsbsslCertValidatorFinishedEventCallback;
			HTTPClient.OnTLSPrepare -= HandleTlsPrepare;
			HTTPClient.OnTLSEstablished -= HandleTlsEstablished;
			HTTPClient.OnTLSShutdown -= HandleTlsShutdown;
			HTTPClient.OnCertificateNeededEx -= tsbCertificateNeededExEventCallback;
			HTTPClient.OnCertificateValidate += tsbCertificateValidateEventCallback;
			HTTPClient.OnCertValidatorPrepared += tsbsslCertValidatorPreparedEventCallback;
			HTTPClient.OnCertValidatorFinished += tsbsslCertValidatorFinishedEventCallback;
			HTTPClient.OnTLSPrepare += HandleTlsPrepare;
			HTTPClient.OnTLSEstablished += HandleTlsEstablished;
			HTTPClient.OnTLSShutdown += HandleTlsShutdown;
			HTTPClient.OnCertificateNeededEx += tsbCertificateNeededExEventCallback;
		}
	}
}
