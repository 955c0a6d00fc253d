/*
 * Holds the TLS client configuration and per-connection state shared by HTTPS, socket-level TLS
 * and FTPS clients, and relays those clients' handshake events to abstract Report/Request hooks
 * that a subclass implements. Public setters copy the caller's lists into owned managed stores.
 * The native storages that ApplyCertValidatorSettings and the Apply*ClientSettings methods hand to
 * clients only pick up those changes when CopyStoresToNative runs. A connection is normally
 * prepared with an Apply*ClientSettings call and the matching Setup*ClientEvents call, after which
 * the client calls back into the validation, certificate-request, key, signing and session
 * handlers. Those handlers share HandshakeData, ReceivedStore, CertificateCursor and
 * CertValidatorHub, which is why each Apply call resets the cursor and the received list.
 */
#pragma warning disable RS1035

using System;

using SBBaseClasses;
using SBUtils;
using SBX509;
using SBPublicKeyCrypto;
using SBSimpleSSL;
using SBSimpleFTPS;
using SBCustomCertStorage;
using SBCertValidator;
using SBCRLStorage;
using SBOCSPStorage;
using SBOCSPClient;
using SBHTTPSClient;
using SBBufferUtils;
using SBSSLClient;
using SBSSLConstants;
using SBSocket;
using SBTypes;
using SBStrUtils;
using SBLists;
using SBSSLSessionCache;
using SBSSLCommon;
using SBSocketClient;
using nsoftware.SecureBlackbox;

namespace Core {
	public abstract class TlsClientSettingsBase : ProviderSettings {
		/// <summary>
		/// Each managed list has an Active* twin, and the public getters return that twin. It
		/// points at the owned list, or is null after a caller assigned null.
		/// </summary>
		protected internal CertificateList2 TrustedStore;
		protected internal CertificateList2 ActiveTrustedStore;
		protected internal CertificateList2 BlockedStore;
		protected internal CertificateList2 ActiveBlockedStore;
		protected internal CertificateList2 KnownStore;
		protected internal CertificateList2 ActiveKnownStore;
		protected internal CrlList KnownCrlStore;
		protected internal CrlList ActiveKnownCrlStore;
		protected internal OcspResponseList KnownOcspStore;
		protected internal OcspResponseList ActiveKnownOcspStore;
		/// <summary>
		/// Native storages read by the certificate validator and the clients. CopyStoresToNative
		/// fills them from the managed lists, and ClearNativeStores empties them.
		/// </summary>
		protected internal TElMemoryCertStorage FNativeTrustedCertificates;
		protected internal TElMemoryCertStorage FNativeBlockedCertificates;
		protected internal TElMemoryCertStorage FNativeKnownCertificates;
		protected internal TElMemoryCRLStorage FNativeKnownCRLs;
		protected internal TElOCSPResponseStorage FNativeKnownOCSPs;
		protected internal ProxyOptions ProtocolState;
		protected internal SocketSettingsStore SocketState;
		protected internal TlsSettingsData SessionState;
		/// <summary>
		/// Recreated by every ResetState call. It is attached to each validator between the
		/// prepared and finished validation events.
		/// </summary>
		protected internal CertValidatorBinding CertValidatorHub;
		protected internal CertificateList2 ClientChainStore;
		protected internal CertificateList2 ActiveChainStore;
		/// <summary>
		/// Collects the certificates presented by the server on the current connection. Each
		/// Apply*ClientSettings call clears it.
		/// </summary>
		protected internal CertificateList2 ReceivedStore;
		protected internal TElMemoryCertStorage FNativeClientChain;
		protected internal ConnectionInfoCore HandshakeData;
		protected internal ExternalCryptoSettings SigningState;
		/// <summary>
		/// A value of -1 means the subclass has not yet been asked for a client certificate on this
		/// connection. A value of 0 or more is the index of the next ClientChain entry to hand out.
		/// </summary>
		protected internal Int32 CertificateCursor;
		protected internal String PendingIdentity;
		protected internal Boolean TolerateMinorChainIssues;
		protected internal Boolean UseSystemCertificates;
		protected internal Boolean IgnoreSystemTrust;
		protected internal Boolean UseMicrosoftCtl;
		protected internal Boolean UseEnvStorages;
		protected internal Boolean EvaluateSystemTrust;
		/// <summary>
		/// A value of 1 selects complete CRLs. Any other value selects delta CRLs (see
		/// ApplyCertValidatorSettings).
		/// </summary>
		protected internal Int32 DeltaCrlPreference;
		/// <summary>
		/// These revocation cache limits are passed straight to the validator. The
		/// RevocationCacheAgePolicy config key also reads or writes all six together.
		/// </summary>
		protected internal Int32 CachedCrlOverlapTime;
		protected internal Int32 CachedOcspResponseOverlapTime;
		protected internal Int32 CachedCrlMaxAge;
		protected internal Int32 CachedOcspResponseMaxAge;
		protected internal Int32 CachedCrlMaxAgeRatio;
		protected internal Int32 CachedOcspResponseMaxAgeRatio;
		/// <summary>
		/// Hooks for the subclass. The Boolean[] and String[] parameters are result slots, and some
		/// callers read them back after the hook returns, for example the accept flag of
		/// ReportCertificateValidation or the signature of RequestSignature.
		/// </summary>
		protected internal abstract void RequestSignature(String p0, String p1, String p2, String p3, String[] p4);
		protected internal abstract void ReportCertificateValidation(String p0, String p1, Boolean[] p2);
		protected internal abstract void RequestClientCertificate(String p0, String p1);
		protected internal abstract void ReportPskIdentity(String p0, String p1);
		protected internal abstract void ReportSessionInit(String p0, Boolean[] p1);
		protected internal abstract void ReportHandshakeEstablished(String p0, String p1, String p2, Byte[] p3, Boolean[] p4);
		protected internal abstract void ReportSessionClosed(String p0);
		protected internal abstract void ReportOcspStatus(String p0, String p1);
		
		/// <summary>
		/// Returns every option and store to its defaults. The existing validator binding is
		/// disposed before a new one is built over the same ProtocolState, SocketState and
		/// SessionState objects, which are reset first. Clearing the lists leaves the Active*
		/// references as they are, so a store that was set to null is still reported as null.
		/// </summary>
		internal void ResetState() {
			ProtocolState.ResetDefaults();
			SocketState.ResetDefaults();
			SessionState.ResetToDefaults();
			if (CertValidatorHub != null) {
				Object a = CertValidatorHub;
				ValueUtilities.DisposeAndNull(ref a);
				CertValidatorHub = (CertValidatorBinding) a;
			}
			CertValidatorHub = new CertValidatorBinding(SocketState, ProtocolState, SessionState, null);
			TrustedStore.Clear();
			BlockedStore.Clear();
			KnownStore.Clear();
			KnownCrlStore.Clear();
			KnownOcspStore.Clear();
			FNativeTrustedCertificates.Clear();
			FNativeBlockedCertificates.Clear();
			FNativeKnownCertificates.Clear();
			FNativeKnownCRLs.Clear();
			FNativeKnownOCSPs.Clear();
			ClientChainStore.Clear();
			ReceivedStore.Clear();
			FNativeClientChain.Clear();
			HandshakeData.Initialize();
			SigningState.ResetDefaults();
			PendingIdentity = "";
			// Set to -1 so the next certificate request from a server prompts the subclass again.
			CertificateCursor = -1;
			TolerateMinorChainIssues = false;
			// Defaults: system certificates are used and system trust is evaluated, while every
			// other flag and cache limit is off or zero.
			UseSystemCertificates = true;
			IgnoreSystemTrust = false;
			UseMicrosoftCtl = false;
			UseEnvStorages = false;
			EvaluateSystemTrust = true;
			DeltaCrlPreference = 0;
			CachedCrlOverlapTime = 0;
			CachedOcspResponseOverlapTime = 0;
			CachedCrlMaxAge = 0;
			CachedOcspResponseMaxAge = 0;
			CachedCrlMaxAgeRatio = 0;
			CachedOcspResponseMaxAgeRatio = 0;
		}

		/// <summary>
		/// Copies the trust configuration onto a validator that a client has just prepared.
		/// CryptoHelpers.ApplySettings receives the native storages, so edits to the managed lists
		/// only take effect here after CopyStoresToNative.
		/// </summary>
		protected internal void ApplyCertValidatorSettings(TElX509CertificateValidator CertValidator) {
			CryptoHelpers.ApplySettings(CertValidator, SessionState.RevocationCheck, false, TolerateMinorChainIssues, 0, UseSystemCertificates, IgnoreSystemTrust, UseMicrosoftCtl, FNativeTrustedCertificates, FNativeKnownCertificates, FNativeKnownCRLs, FNativeKnownOCSPs, FNativeBlockedCertificates, SessionState.UseSessionResumption, SessionState.AuxiliaryText, SessionState.HandshakeTimeout);
			CertValidator.UseEnvStorages = UseEnvStorages;
			CertValidator.EvaluateSystemTrust = EvaluateSystemTrust;
			// One flag drives all three system-trust evaluation switches.
			CertValidator.EvaluateSystemTrustForSSL = EvaluateSystemTrust;
			CertValidator.EvaluateSystemTrustForSelfSignedCertificates = EvaluateSystemTrust;
			// Example: DeltaCRLPreference 1 gives dcpPreferCompleteCRL, while the default 0, or
			// any other value such as 2, gives dcpPreferDeltaCRL.
			if (DeltaCrlPreference == 1) {
				CertValidator.DeltaCRLPreference = TSBDeltaCRLPreference.dcpPreferCompleteCRL;
			}
			else {
				CertValidator.DeltaCRLPreference = TSBDeltaCRLPreference.dcpPreferDeltaCRL;
			}
			CertValidator.CachedCRLOverlapTime = CachedCrlOverlapTime;
			CertValidator.CachedOCSPResponseOverlapTime = CachedOcspResponseOverlapTime;
			CertValidator.CachedCRLMaxAge = CachedCrlMaxAge;
			CertValidator.CachedOCSPResponseMaxAge = CachedOcspResponseMaxAge;
			CertValidator.CachedCRLMaxAgeRatio = CachedCrlMaxAgeRatio;
			CertValidator.CachedOCSPResponseMaxAgeRatio = CachedOcspResponseMaxAgeRatio;
		}

		/// <summary>
		/// HTTPS clients take the general TLS path, which recognises the HTTPS type and applies
		/// proxy settings, and then get cookie caching set up.
		/// </summary>
		protected internal void ApplyHTTPClientSettings(TElHTTPSClient Client) {
			TlsClientSettingsBase a = this;
			a.ApplyTLSClientSettings((TElCustomSimpleSSLClient) Client);
			SetupCookieCaching(Client);
		}

		protected internal void ApplyTLSClientSettings(TElCustomSimpleSSLClient Client) {
			TlsClientSettingsBase a = this;
			// HTTPS clients get proxy-aware settings plus the TLS extension string on their inner
			// client. Every other simple client gets the generic settings.
			if (Client is TElHTTPSClient) {
				HttpProxyConfigurator.ApplySettings((Object) Client as TElHTTPSClient, SocketState, ProtocolState, SessionState);
				TlsSettingsApplier.ApplyTLSExtensions(Client.Client, SessionState.Extensions);
			}
			else {
				TlsSettingsApplier.ApplySettings(Client, SocketState, ProtocolState, SessionState);
			}
			// Remote signing is wired only when the signing policy reports version 2, and the
			// client then signs certificate index 0 through the callback. Otherwise the index is
			// -1 and the handler is removed. Removing a freshly built delegate works because
			// delegate equality compares the method and the target.
			if (a.SigningPolicy.GetVersion() == 2) {
				Client.RemoteSigningParams.CertificateIndex = 0;
				Client.OnRemoteSign += new TSBSSLRemoteSignEvent(tsbsslRemoteSignEventCallback);
			}
			else {
				Client.RemoteSigningParams.CertificateIndex = -1;
				Client.OnRemoteSign -= new TSBSSLRemoteSignEvent(tsbsslRemoteSignEventCallback);
			}
			// Per-connection reset: the next certificate request prompts again, and ReceivedStore
			// holds only this connection's server certificates.
			CertificateCursor = -1;
			ReceivedStore.Clear();
			// The client reads its certificates from the native chain, which CopyStoresToNative
			// fills and the validation callbacks refresh on acceptance.
			Client.ClientCertStorage = FNativeClientChain;
		}

		/// <summary>
		/// Socket-level variant: TLS settings go to the client and socket options go to the
		/// separate socket. The signing and per-connection steps match the simple-client overload.
		/// </summary>
		protected internal void ApplyTLSClientSettings(TElSSLClient Client, TElSocket Socket) {
			TlsClientSettingsBase a = this;
			TlsSettingsApplier.ApplySettings(Client, SessionState);
			TlsSettingsApplier.ApplySocketSettings(Socket, SocketState);
			if (a.SigningPolicy.GetVersion() == 2) {
				Client.RemoteSigningParams.CertificateIndex = 0;
				Client.OnRemoteSign += new TSBSSLRemoteSignEvent(tsbsslRemoteSignEventCallback);
			}
			else {
				Client.RemoteSigningParams.CertificateIndex = -1;
				Client.OnRemoteSign -= new TSBSSLRemoteSignEvent(tsbsslRemoteSignEventCallback);
			}
			CertificateCursor = -1;
			ReceivedStore.Clear();
			Client.ClientCertStorage = FNativeClientChain;
		}

		/// <summary>
		/// FTPS variant: it also binds the data channel to the configured local address. It uses
		/// the FTPS remote-sign event, whose callback forwards to the SSL one.
		/// </summary>
		protected internal void ApplyFTPClientSettings(TElSimpleFTPSClient Client) {
			TlsClientSettingsBase a = this;
			TlsSettingsApplier.ApplySettings(Client, SessionState);
			TlsSettingsApplier.ApplySocketSettings((TElBaseSocketClient) Client, SocketState, ProtocolState);
			Client.DataSocketBinding.LocalIntfAddress = SocketState.LocalAddress;
			if (a.SigningPolicy.GetVersion() == 2) {
				Client.RemoteSigningParams.CertificateIndex = 0;
				Client.OnRemoteSign += new TSBFTPSRemoteSignEvent(tsbftpsRemoteSignEventCallback);
			}
			else {
				Client.RemoteSigningParams.CertificateIndex = -1;
				Client.OnRemoteSign -= new TSBFTPSRemoteSignEvent(tsbftpsRemoteSignEventCallback);
			}
			CertificateCursor = -1;
			ReceivedStore.Clear();
			Client.ClientCertStorage = FNativeClientChain;
		}

		/// <summary>
		/// HTTPS clients share the simple-client event wiring.
		/// </summary>
		protected internal void SetupHTTPClientEvents(TElHTTPSClient Client) {
			TlsClientSettingsBase a = this;
			a.SetupTLSClientEvents((TElCustomSimpleSSLClient) Client);
		}

		/// <summary>
		/// Subscribes the shared handlers. Each call adds further subscriptions, so wiring the same
		/// client twice makes every handler run twice per event.
		/// </summary>
		protected internal void SetupTLSClientEvents(TElCustomSimpleSSLClient Client) {
			Client.OnCertificateValidate += new TSBCertificateValidateEvent(tsbCertificateValidateEventCallback);
			Client.OnCertValidatorPrepared += new TSBSSLCertValidatorPreparedEvent(tsbsslCertValidatorPreparedEventCallback);
			Client.OnCertValidatorFinished += new TSBSSLCertValidatorFinishedEvent(tsbsslCertValidatorFinishedEventCallback);
			Client.OnKeyNeeded += new TSBClientKeyNeededEvent(HandleKeyNeeded);
			Client.OnCertificateNeededEx += new TSBCertificateNeededExEvent(tsbCertificateNeededExEventCallback);
			Client.OnTLSPrepare += new TSBTLSPrepareEvent(HandleTlsPrepare);
			Client.OnTLSEstablished += new TSBTLSEstablishedEvent(HandleTlsEstablished);
			Client.OnTLSShutdown += new TSBTLSShutdownEvent(HandleTlsShutdown);
			Client.OnCiphersNegotiated += new TSBCiphersNegotiatedEvent(HandleCiphersNegotiated);
			Client.OnCertificateStatus += new TSBCertificateStatusEvent(tsbCertificateStatusEventCallback);
			Client.OnExtensionsReceived += new TSBExtensionsReceivedEvent(tsbExtensionsReceivedEventCallback);
		}

		/// <summary>
		/// The socket-level client reports session start, open and close through OnInitSession,
		/// OnOpenSession and OnCloseSession. The simple clients use the prepare, established and
		/// shutdown events instead.
		/// </summary>
		protected internal void SetupTLSClientEvents(TElSSLClient Client) {
			Client.OnCertificateValidate += new TSBCertificateValidateEvent(tsbCertificateValidateEventCallback);
			Client.OnCertValidatorPrepared += new TSBSSLCertValidatorPreparedEvent(tsbsslCertValidatorPreparedEventCallback);
			Client.OnCertValidatorFinished += new TSBSSLCertValidatorFinishedEvent(tsbsslCertValidatorFinishedEventCallback);
			Client.OnKeyNeeded += new TSBClientKeyNeededEvent(HandleKeyNeeded);
			Client.OnCertificateNeededEx += new TSBCertificateNeededExEvent(tsbCertificateNeededExEventCallback);
			Client.OnExtensionsReceived += new TSBExtensionsReceivedEvent(tsbExtensionsReceivedEventCallback);
			Client.OnInitSession += new TSBSSLInitSessionEvent(HandleSessionInit);
			Client.OnOpenSession += new TSBSSLOpenSessionEvent(HandleSessionOpen);
			Client.OnCloseSession += new TSBSSLCloseSessionEvent(HandleSessionClose);
			Client.OnCiphersNegotiated += new TSBCiphersNegotiatedEvent(HandleCiphersNegotiated);
			Client.OnCertificateStatus += new TSBCertificateStatusEvent(tsbCertificateStatusEventCallback);
		}

		/// <summary>
		/// Same as the simple-client wiring, but without the extensions-received event.
		/// </summary>
		protected internal void SetupFTPClientEvents(TElSimpleFTPSClient Client) {
			Client.OnCertificateValidate += new TSBCertificateValidateEvent(tsbCertificateValidateEventCallback);
			Client.OnCertValidatorPrepared += new TSBSSLCertValidatorPreparedEvent(tsbsslCertValidatorPreparedEventCallback);
			Client.OnCertValidatorFinished += new TSBSSLCertValidatorFinishedEvent(tsbsslCertValidatorFinishedEventCallback);
			Client.OnKeyNeeded += new TSBClientKeyNeededEvent(HandleKeyNeeded);
			Client.OnCertificateNeededEx += new TSBCertificateNeededExEvent(tsbCertificateNeededExEventCallback);
			Client.OnTLSPrepare += new TSBTLSPrepareEvent(HandleTlsPrepare);
			Client.OnTLSEstablished += new TSBTLSEstablishedEvent(HandleTlsEstablished);
			Client.OnTLSShutdown += new TSBTLSShutdownEvent(HandleTlsShutdown);
			Client.OnCiphersNegotiated += new TSBCiphersNegotiatedEvent(HandleCiphersNegotiated);
			Client.OnCertificateStatus += new TSBCertificateStatusEvent(tsbCertificateStatusEventCallback);
		}

		/// <summary>
		/// Returns a two-entry array of remote host and remote IP for the three supported client
		/// types, or two empty strings for any other object. When b is true it also records whether
		/// the server asked for client authentication, and gives the client the native chain
		/// storage if it has none.
		/// </summary>
		protected internal String[] ExtractEndpoints(Object a, Boolean b) {
			TElCustomSimpleSSLClient c;
			TElSSLClient d;
			TElSimpleFTPSClient e;
			String[] f = default(String[]);
			SBUtils.__Global.SetLength(ref f, 2);
			if (a is TElCustomSimpleSSLClient) {
				c = a as TElCustomSimpleSSLClient;
				f[0] =  c.RemoteHost;
				f[1] =  c.RemoteIP;
				if (b) {
					HandshakeData.ClientAuthRequested2 = c.ConnectionInfo.ClientAuthRequested;
					// A storage the client already has is kept, and only a missing one is
					// replaced.
					if (!StreamUtils.IsNotNull(c.ClientCertStorage)) {
						c.ClientCertStorage = FNativeClientChain;
					}
				}
			}
			else if (a is TElSSLClient) {
				d = a as TElSSLClient;
				f[0] =  d.RemoteHost;
				f[1] =  d.RemoteIP;
				if (b) {
					HandshakeData.ClientAuthRequested2 = d.ConnectionInfo.ClientAuthRequested;
					if (!StreamUtils.IsNotNull(d.ClientCertStorage)) {
						d.ClientCertStorage = FNativeClientChain;
					}
				}
			}
			else if (a is TElSimpleFTPSClient) {
				e = a as TElSimpleFTPSClient;
				f[0] =  e.RemoteHost;
				f[1] =  e.RemoteIP;
				if (b) {
					// FTPS reads the authentication request from its control connection.
					HandshakeData.ClientAuthRequested2 = e.ControlConnectionInfo.ClientAuthRequested;
					if (!StreamUtils.IsNotNull(e.ClientCertStorage)) {
						e.ClientCertStorage = FNativeClientChain;
					}
				}
			}
			else {
				f[0] = "";
				f[1] = "";
			}
			return f;
		}

		/// <summary>
		/// Always passes true, so every validation callback also refreshes ClientAuthRequested2 and
		/// the client's certificate storage.
		/// </summary>
		protected internal String[] GetConnectionEndpoints(Object a) {
			TlsClientSettingsBase c = this;
			String[] b = c.ExtractEndpoints(a, true);
			return b;
		}

		/// <summary>
		/// Empties all six native storages and leaves the managed lists untouched.
		/// </summary>
		protected internal void ClearNativeStores() {
			FNativeTrustedCertificates.Clear();
			FNativeBlockedCertificates.Clear();
			FNativeKnownCertificates.Clear();
			FNativeKnownCRLs.Clear();
			FNativeKnownOCSPs.Clear();
			FNativeClientChain.Clear();
		}

		/// <summary>
		/// Mirrors each managed list, the client chain included, into its native counterpart. Run
		/// it after changing the lists and before applying settings to a client, because the
		/// validator and the clients read only the native side.
		/// </summary>
		protected internal void CopyStoresToNative() {
			StorageCopier.CopyCertificates(TrustedStore, FNativeTrustedCertificates, true);
			StorageCopier.CopyCertificates(BlockedStore, FNativeBlockedCertificates, true);
			StorageCopier.CopyCertificates(KnownStore, FNativeKnownCertificates, true);
			StorageCopier.CopyCRLs(KnownCrlStore, FNativeKnownCRLs, true);
			StorageCopier.CopyOCSPs(KnownOcspStore, FNativeKnownOCSPs, true);
			StorageCopier.CopyCertificates(ClientChainStore, FNativeClientChain, true);
		}

		/// <summary>
		/// Empty virtual hooks for subclasses; the event callbacks below forward to them.
		/// </summary>
		protected internal virtual void HandleExtensionsReceived(Object Sender, TSBSSLExtensionDisposition Disposition) {
		}

		protected internal virtual void NotifyCiphersNegotiated(Object a) {
		}

		protected internal virtual void LogTlsParameter(String a, String b) {
		}

		/// <summary>
		/// Called by the client for each certificate it validates. Only the leaf, meaning a
		/// certificate that heads its own chain or has no chain, is copied to ReceivedStore and
		/// offered to ReportCertificateValidation. Other chain members are set to cvOk here without
		/// a report.
		/// </summary>
		protected internal void tsbCertificateValidateEventCallback(Object Sender, TElX509Certificate X509Certificate, ref TSBCertificateValidity Validity, ref Int32 Reason) {
			TlsClientSettingsBase k = this;
			String[] a = k.GetConnectionEndpoints(Sender);
			String b = "";
			String c = "";
			String[] f = a;
			Int32 g;
			// ExtractEndpoints always returns two entries, so b becomes the host and c the IP.
			// Both are empty for unsupported client types.
			if (a != null) {
				g = ((System.Array) f).Length;
			}
			else {
				g = 0;
			}
			if (g >= 1) {
				b = a[0];
				String[] h = a;
				Int32 i;
				if (a != null) {
					i = ((System.Array) h).Length;
				}
				else {
					i = 0;
				}
				if (i >= 2) {
					c = a[1];
				}
			}
			bool cond1c = (X509Certificate.Chain != null ? X509Certificate.Chain[0].Equals(X509Certificate) : true);
			if (cond1c) {
				StorageCopier.CopyCertificates(X509Certificate, ReceivedStore, true);
				Boolean[] d;
				// The library verdict is boxed so the subclass can overturn it, and the value read
				// back decides the outcome. Example: cvInvalid packs false, the handler writes
				// true, and the certificate ends as cvOk.
				bool e = (Validity == TSBCertificateValidity.cvOk);
				d = ValueUtilities.PackBool(e);
				ReportCertificateValidation(b, c, d);
				if (ValueUtilities.UnpackBool(d)) {
					Validity = TSBCertificateValidity.cvOk;
					// On acceptance the native client chain is refreshed from the current
					// ClientChain, or emptied if the chain was set to null, so a later certificate
					// request sees the latest chain.
					if (ActiveChainStore != null) {
						StorageCopier.CopyCertificates(ActiveChainStore, FNativeClientChain, true);
					}
					else {
						FNativeClientChain.Clear();
					}
				}
				else {
					Validity = TSBCertificateValidity.cvInvalid;
				}
			}
			else {
				Validity = TSBCertificateValidity.cvOk;
			}
		}

		protected internal void tsbExtensionsReceivedEventCallback(Object Sender, TSBSSLExtensionDisposition Disposition) {
			HandleExtensionsReceived(Sender, Disposition);
		}

		/// <summary>
		/// Applies this object's trust settings to the validator the client created, then attaches
		/// it to the binding. The finished callback detaches it again.
		/// </summary>
		protected internal void tsbsslCertValidatorPreparedEventCallback(Object Sender, ref TElX509CertificateValidator CertValidator, TElX509Certificate Cert) {
			TlsClientSettingsBase a = this;
			a.ApplyCertValidatorSettings(CertValidator);
			CertValidatorHub.Attach(CertValidator);
		}

		/// <summary>
		/// Runs after the library validator finishes. It records the validation log, result and
		/// reason in HandshakeData and stores the certificate in ReceivedStore. The subclass is
		/// consulted only when AutoValidateCertificates is set in the session settings; otherwise
		/// the library verdict stands.
		/// </summary>
		protected internal void tsbsslCertValidatorFinishedEventCallback(Object Sender, TElX509CertificateValidator CertValidator, TElX509Certificate Cert, ref TSBCertificateValidity Validity, ref Int32 Reason) {
			TlsClientSettingsBase j = this;
			String[] a = j.GetConnectionEndpoints(Sender);
			String b = "";
			String c = "";
			String[] f = a;
			Int32 g;
			if (a != null) {
				g = ((System.Array) f).Length;
			}
			else {
				g = 0;
			}
			if (g >= 1) {
				b = a[0];
				String[] h = a;
				Int32 i;
				if (a != null) {
					i = ((System.Array) h).Length;
				}
				else {
					i = 0;
				}
				if (i >= 2) {
					c = a[1];
				}
			}
			// The log is appended rather than replaced, so it accumulates over every certificate
			// validated until HandshakeData is re-initialised.
			HandshakeData.ValidationLog2 =  HandshakeData.ValidationLog2 + CertValidator.InternalLogger.Log.Text;
			HandshakeData.ChainValidationResultValue = CryptoHelpers.ConvertCertificateValidity(Validity);
			HandshakeData.ChainValidationDetailsValue = CryptoHelpers.PassThroughInt(Reason);
			StorageCopier.CopyCertificates(Cert, ReceivedStore, true);
			if (j.SessionSettings.AutoValidateCertificates) {
				Boolean[] d;
				bool e = (Validity == TSBCertificateValidity.cvOk);
				d = ValueUtilities.PackBool(e);
				ReportCertificateValidation(b, c, d);
				if (ValueUtilities.UnpackBool(d)) {
					Validity = TSBCertificateValidity.cvOk;
					if (ActiveChainStore != null) {
						StorageCopier.CopyCertificates(ActiveChainStore, FNativeClientChain, true);
					}
					else {
						FNativeClientChain.Clear();
					}
				}
				else {
					Validity = TSBCertificateValidity.cvInvalid;
				}
			}
			// Pairs with the Attach in the prepared callback.
			CertValidatorHub.Detach(CertValidator);
		}

		protected internal void HandleCiphersNegotiated(Object a) {
			NotifyCiphersNegotiated(a);
		}

		/// <summary>
		/// Joins every OCSP response in Data into one string and reports it with the host name.
		/// Each response is saved twice: the first SaveFull with size 0 returns the needed size in
		/// b, the buffer is resized, and the second call fills it. Entries of other types are
		/// skipped.
		/// </summary>
		protected internal void tsbCertificateStatusEventCallback(Object Sender, TSBCertificateStatusType StatusType, ArrayList Data) {
			Int32 a, b;
			Byte[] c = null;
			String d;
			String e = ((TlsClientSettingsBase.ClientHelper) GetConverter()).GetHostName(Sender);
			String f = "";
			// g is the last index. For an empty list it is -1, so the loop is skipped and an empty
			// string is reported.
			Int32 g = Data.Count - 1;
			a = 0;
			if (a <= g) {
				g++;
				do {
					if (Data[a] is TElOCSPResponse) {
						b = 0;
						(Data[a] as TElOCSPResponse).SaveFull(ref c, 0, ref b);
						SBUtils.__Global.SetLength(ref c, b);
						(Data[a] as TElOCSPResponse).SaveFull(ref c, 0, ref b);
						d = SBBufferUtils.__Global.BinaryToString(c, 0, b);
						String h = f;
						Int32 i;
						if (f != null) {
							i = h.Length;
						}
						else {
							i = 0;
						}
						// Responses are joined with colons, so three responses give r1:r2:r3 with
						// no leading separator.
						if (i == 0) {
							f = f + d;
						}
						else {
							f = f + ":" + d;
						}
					}
					a++;
				} while (a != g);
			}
			ReportOcspStatus(e, f);
		}

		/// <summary>
		/// Pre-shared key callback. It records and logs the server's identity hint and shows it to
		/// the subclass, then answers with the configured identity as UTF-8, the configured key
		/// bytes, and the index of the configured PSK cipher suite.
		/// </summary>
		protected internal void HandleKeyNeeded(Object a, String b, ref Byte[] c, ref Byte[] d, ref Int32 e) {
			HandshakeData.PreSharedIdentityHintValue = b;
			LogTlsParameter("TLSExtensions.PreSharedIdentityHint", b);
			ReportPskIdentity(((TlsClientSettingsBase.ClientHelper) GetConverter()).GetHostName(a), b);
			c = SBStrUtils.__Global.StrToUTF8(SessionState.PreSharedIdentity);
			d = SBBufferUtils.__Global.CloneArray(SessionState.PreSharedKeyBytes);
			e = TlsSettingsApplier.FindCipherSuiteIndex(SessionState.PreSharedKeyCiphersuite);
		}

		/// <summary>
		/// Supplies the client certificate chain one certificate per call. The first call of a
		/// connection (cursor -1) asks the subclass through RequestClientCertificate, which may set
		/// ClientChain. Each later call returns the next entry, and a null result ends the chain.
		/// Example: with two certificates the calls return entry 0, entry 1, then null.
		/// </summary>
		protected internal void tsbCertificateNeededExEventCallback(Object Sender, ref TElX509Certificate Certificate) {
			TlsClientSettingsBase d = this;
			Certificate = null;
			if (CertificateCursor < 0) {
				String a = ((TlsClientSettingsBase.ClientHelper) GetConverter()).GetHostName(Sender);
				String b = ((TlsClientSettingsBase.ClientHelper) GetConverter()).FormatCaNamesOf(Sender);
				RequestClientCertificate(a, b);
				CertificateCursor = 0;
			}
			// A null ClientChain, or a cursor past its end, leaves Certificate null.
			bool cond1c = (d.ClientChain != null ? CertificateCursor < d.ClientChain.Count : false);
			if (cond1c) {
				Certificate = d.ClientChain.GetItem2(CertificateCursor).NativeCertificate;
				CertificateCursor++;
			}
		}

		/// <summary>
		/// Remote signing callback. It builds a hash algorithm name and a semicolon-separated
		/// parameter string, encodes the hash, asks the subclass for the signature through
		/// RequestSignature, and decodes the answer into SignedHash. Example: RSA PKCS#1 crypto
		/// that takes a ready hash gives InputIsHash=1;Scheme=PKCS1. A null Crypto leaves both
		/// strings empty.
		/// </summary>
		protected internal void tsbsslRemoteSignEventCallback(Object Sender, TElPublicKeyMaterial KeyMaterial, TElPublicKeyCrypto Crypto, Byte[] Hash, ref Byte[] SignedHash) {
			try {
				String a, b;
				String c = "";
				b = "";
				if (Crypto != null) {
					b = CryptoHelpers.GetHashAlgorithmName(Crypto.HashAlgorithm);
					if (Crypto.InputIsHash) {
						c = "InputIsHash=1";
					}
					else {
						c = "InputIsHash=0";
					}
					if (Crypto is TElRSAPublicKeyCrypto) {
						if ((Crypto as TElRSAPublicKeyCrypto).CryptoType == TSBRSAPublicKeyCryptoType.rsapktSSL3) {
							c =  c + ";Scheme=SSL3";
						}
						else if ((Crypto as TElRSAPublicKeyCrypto).CryptoType == TSBRSAPublicKeyCryptoType.rsapktPSS) {
							c =  c + ";Scheme=PSS" + ";SaltSize=" + ValueUtilities.IntToString((Crypto as TElRSAPublicKeyCrypto).SaltSize) + ";TrailerField=" + ValueUtilities.IntToString((Crypto as TElRSAPublicKeyCrypto).TrailerField) + ";MGFAlgorithm=" + ValueUtilities.IntToString((Crypto as TElRSAPublicKeyCrypto).MGFAlgorithm) + ";StrLabel=" + (Crypto as TElRSAPublicKeyCrypto).StrLabel;
						}
						else {
							c =  c + ";Scheme=PKCS1";
						}
					}
				}
				// Signing policy versions 3 and 4 wrap the encoded hash in an async sign request
				// built from SigningState and unwrap the reply with ProcessAsyncSignResponse.
				// Other versions pass the encoded hash and the encoded reply directly.
				if (SigningState.Version == 3 || SigningState.Version == 4) {
					ExternalCryptoSettings f = SigningState;
					String g = "";
					String h = b;
					String i = c;
					Byte[] j = Hash;
					Int32 k = 0;
					Byte[] l = Hash;
					Int32 m;
					// A null hash is encoded with length 0.
					if (Hash != null) {
						m = ((System.Array) l).Length;
					}
					else {
						m = 0;
					}
					a = CryptoHelpers.BuildAsyncSignRequest(f, g, h, i, ValueUtilities.EncodeBytes(j, k, m));
				}
				else {
					Byte[] n = Hash;
					Int32 o = 0;
					Byte[] p = Hash;
					Int32 q;
					if (Hash != null) {
						q = ((System.Array) p).Length;
					}
					else {
						q = 0;
					}
					a = ValueUtilities.EncodeBytes(n, o, q);
				}
				// The subclass returns the encoded signature through this string slot, which
				// starts empty.
				String[] d = ValueUtilities.PackString("");
				RequestSignature("", b, c, a, d);
				if (SigningState.Version == 3 || SigningState.Version == 4) {
					SignedHash = ValueUtilities.DecodeBytes(CryptoHelpers.ProcessAsyncSignResponse(SigningState, ValueUtilities.UnpackString(d)));
				}
				else {
					SignedHash = ValueUtilities.DecodeBytes(ValueUtilities.UnpackString(d));
				}
			}
			catch (Exception) {
				// Any exception, whether in the hook or in decoding, yields an empty signature
				// instead of propagating into the client.
				SignedHash = SBUtils.__Global.EmptyArray();
			}
		}

		/// <summary>
		/// FTPS signing does not look at DataChannel and signs exactly as the SSL callback does.
		/// </summary>
		protected internal void tsbftpsRemoteSignEventCallback(Object Sender, Boolean DataChannel, TElPublicKeyMaterial KeyMaterial, TElPublicKeyCrypto Crypto, Byte[] Hash, ref Byte[] SignedHash) {
			TlsClientSettingsBase a = this;
			a.tsbsslRemoteSignEventCallback(Sender, KeyMaterial, Crypto, Hash, ref SignedHash);
		}

		/// <summary>
		/// Reports the start of a simple-client handshake. The flag passed in is not read back.
		/// </summary>
		protected internal void HandleTlsPrepare(Object a) {
			String b = ((TlsClientSettingsBase.ClientHelper) GetConverter()).GetHostName(a);
			Boolean[] c = ValueUtilities.PackBool(false);
			ReportSessionInit(b, c);
		}

		/// <summary>
		/// Fills a call context with the peer, protocol name, cipher suite and session id, loads
		/// HandshakeData in the same step, and reports them. The context is disposed in finally, so
		/// it is released even if the hook throws.
		/// </summary>
		protected internal void HandleTlsEstablished(Object a) {
			TlsCallContext b = new TlsCallContext();
			try {
				((TlsClientSettingsBase.ClientHelper) GetConverter()).FillHandshakeInfo(a, b, HandshakeData);
				Boolean[] c = ValueUtilities.PackBool(false);
				ReportHandshakeEstablished(b.PeerAddress, b.ProtocolVersion, b.CipherSuiteName, b.SessionId, c);
			} finally {
				Object d = b;
				ValueUtilities.DisposeAndNull(ref d);
				b = (TlsCallContext) d;
			}
		}

		protected internal void HandleTlsShutdown(Object a) {
			String b = ((TlsClientSettingsBase.ClientHelper) GetConverter()).GetHostName(a);
			ReportSessionClosed(b);
		}

		/// <summary>
		/// Socket-level session events are reported only when b is true.
		/// </summary>
		protected internal void HandleSessionInit(Object a, Boolean b) {
			if (b) {
				String c = ((TlsClientSettingsBase.ClientHelper) GetConverter()).GetHostName(a);
				Boolean[] d = ValueUtilities.PackBool(false);
				ReportSessionInit(c, d);
			}
		}

		protected internal void HandleSessionOpen(Object a, Boolean b) {
			if (b) {
				String c = ((TlsClientSettingsBase.ClientHelper) GetConverter()).GetHostName(a);
				Boolean[] d = ValueUtilities.PackBool(false);
				// Uses the values already held in HandshakeData rather than building a fresh call
				// context.
				ReportHandshakeEstablished(c, HandshakeData.Version, HandshakeData.Ciphersuite, HandshakeData.ConnectionId, d);
			}
		}

		protected internal void HandleSessionClose(Object a, Boolean b) {
			if (b) {
				String c = ((TlsClientSettingsBase.ClientHelper) GetConverter()).GetHostName(a);
				ReportSessionClosed(c);
			}
		}

		/// <summary>
		/// Returns no peer extensions unless overridden. GetConfig reports this value for
		/// TLSPeerExtensions.
		/// </summary>
		protected internal virtual String GetPeerExtensions() {
			String a = "";
			return a;
		}

		/// <summary>
		/// TLSExtensions config reads and writes go through these virtuals into
		/// SessionState.Extensions. The HTTPS path applies that value to the inner client.
		/// </summary>
		protected internal virtual String GetTlsExtensions() {
			String a = SessionState.Extensions;
			return a;
		}

		protected internal virtual void SetTlsExtensions(String a) {
			SessionState.Extensions = a;
		}

		public CertificateList2 GetTrustedCertificates() {
			CertificateList2 a = ActiveTrustedStore;
			return a;
		}

		/// <summary>
		/// Copies the given list into the owned TrustedStore and points the active reference at it.
		/// Null clears the store and makes the getter return null. Assigning back the list the
		/// getter returned does nothing, which avoids copying a list onto itself. The blocked,
		/// known, CRL, OCSP and client-chain setters below follow the same pattern.
		/// </summary>
		public void SetTrustedCertificates(CertificateList2 a) {
			if (a != ActiveTrustedStore) {
				if (StreamUtils.IsNotNull(a)) {
					TrustedStore.CopyFrom((ObjectCollection) a);
					ActiveTrustedStore = TrustedStore;
				}
				else {
					TrustedStore.Clear();
					ActiveTrustedStore = null;
				}
			}
		}

		public CertificateList2 GetBlockedCertificates() {
			CertificateList2 a = ActiveBlockedStore;
			return a;
		}

		public void SetBlockedCertificates(CertificateList2 a) {
			if (a != ActiveBlockedStore) {
				if (StreamUtils.IsNotNull(a)) {
					BlockedStore.CopyFrom((ObjectCollection) a);
					ActiveBlockedStore = BlockedStore;
				}
				else {
					BlockedStore.Clear();
					ActiveBlockedStore = null;
				}
			}
		}

		public CertificateList2 GetKnownCertificates() {
			CertificateList2 a = ActiveKnownStore;
			return a;
		}

		public void SetKnownCertificates(CertificateList2 a) {
			if (a != ActiveKnownStore) {
				if (StreamUtils.IsNotNull(a)) {
					KnownStore.CopyFrom((ObjectCollection) a);
					ActiveKnownStore = KnownStore;
				}
				else {
					KnownStore.Clear();
					ActiveKnownStore = null;
				}
			}
		}

		public CrlList GetKnownCrls() {
			CrlList a = ActiveKnownCrlStore;
			return a;
		}

		public void SetKnownCrls(CrlList a) {
			if (a != ActiveKnownCrlStore) {
				if (StreamUtils.IsNotNull(a)) {
					KnownCrlStore.CopyFrom((ObjectCollection) a);
					ActiveKnownCrlStore = KnownCrlStore;
				}
				else {
					KnownCrlStore.Clear();
					ActiveKnownCrlStore = null;
				}
			}
		}

		public OcspResponseList GetKnownOcsps() {
			OcspResponseList a = ActiveKnownOcspStore;
			return a;
		}

		public void SetKnownOcsps(OcspResponseList a) {
			if (a != ActiveKnownOcspStore) {
				if (StreamUtils.IsNotNull(a)) {
					KnownOcspStore.CopyFrom((ObjectCollection) a);
					ActiveKnownOcspStore = KnownOcspStore;
				}
				else {
					KnownOcspStore.Clear();
					ActiveKnownOcspStore = null;
				}
			}
		}

		public CertificateList2 GetClientChain() {
			CertificateList2 a = ActiveChainStore;
			return a;
		}

		public void SetClientChain(CertificateList2 a) {
			if (a != ActiveChainStore) {
				if (StreamUtils.IsNotNull(a)) {
					ClientChainStore.CopyFrom((ObjectCollection) a);
					ActiveChainStore = ClientChainStore;
				}
				else {
					ClientChainStore.Clear();
					ActiveChainStore = null;
				}
			}
		}

		/// <summary>
		/// Returns the live ReceivedStore, which each Apply*ClientSettings call clears.
		/// </summary>
		public CertificateList2 GetReceivedCertificates() {
			CertificateList2 a = ReceivedStore;
			return a;
		}

		public ProxyOptions GetProtocolSettings() {
			ProxyOptions a = ProtocolState;
			return a;
		}

		public SocketSettingsStore GetSocketSettings() {
			SocketSettingsStore a = SocketState;
			return a;
		}

		public TlsSettingsData GetSessionSettings() {
			TlsSettingsData a = SessionState;
			return a;
		}

		public ConnectionInfoCore GetHandshakeInfo() {
			ConnectionInfoCore a = HandshakeData;
			return a;
		}

		public ExternalCryptoSettings GetSigningPolicy() {
			ExternalCryptoSettings a = SigningState;
			return a;
		}

		/// <summary>
		/// These static helpers route through the shared ClientHelper instance.
		/// </summary>
		public static String GetPeerAddress(Object a) {
			return PickFirstEndpoint(TlsClientSettingsBase.ClientHelper.Instance2, a);
		}

		public static String GetCaNames(Object a) {
			return FormatCaNames(TlsClientSettingsBase.ClientHelper.Instance2, a);
		}

		public static String[] GetRemoteEndpoints(Object a) {
			return BuildEndpoints(TlsClientSettingsBase.ClientHelper.Instance2, a);
		}

		public static bool TryBuildHandshakeInfo(Object a, TlsCallContext b, ConnectionInfoCore c) {
			return BuildHandshakeInfo(TlsClientSettingsBase.ClientHelper.Instance2, a, b, c);
		}

		/// <summary>
		/// Keys are matched case-insensitively, and unknown keys fall through to the base class.
		/// TLSPeerExtensions can only be read here. TLSSessionPurgeInterval reads the process-wide
		/// session cache.
		/// </summary>
		protected internal override String GetConfig(String a) {
			String b;
			if (ValueUtilities.EqualsIgnoreCase(a, "TolerateMinorChainIssues")) {
				b = GetConverter().FormatBool(TolerateMinorChainIssues);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "UseSystemCertificates")) {
				b = GetConverter().FormatBool(UseSystemCertificates);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "IgnoreSystemTrust")) {
				b = GetConverter().FormatBool(IgnoreSystemTrust);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "UseMicrosoftCTL")) {
				b = GetConverter().FormatBool(UseMicrosoftCtl);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "UseEnvStorages")) {
				b = GetConverter().FormatBool(UseEnvStorages);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "EvaluateSystemTrust")) {
				b = GetConverter().FormatBool(EvaluateSystemTrust);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "DeltaCRLPreference")) {
				b = GetConverter().FormatLong(DeltaCrlPreference);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "RevocationCacheAgePolicy")) {
				// Packs the six revocation cache fields into one string, in the layout that
				// ApplyRevocationCachePolicy parses.
				b = GetConverter().FormatString(CryptoHelpers.FormatRevocationCachePolicy(0, 0, 0, 0, 0, 0, CachedCrlMaxAge, CachedCrlMaxAgeRatio, CachedCrlOverlapTime, CachedOcspResponseMaxAge, CachedOcspResponseMaxAgeRatio, CachedOcspResponseOverlapTime));
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "CachedCRLOverlapTime")) {
				b = GetConverter().FormatLong(CachedCrlOverlapTime);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "CachedOCSPResponseOverlapTime")) {
				b = GetConverter().FormatLong(CachedOcspResponseOverlapTime);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "CachedCRLMaxAge")) {
				b = GetConverter().FormatLong(CachedCrlMaxAge);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "CachedOCSPResponseMaxAge")) {
				b = GetConverter().FormatLong(CachedOcspResponseMaxAge);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "CachedCRLMaxAgeRatio")) {
				b = GetConverter().FormatLong(CachedCrlMaxAgeRatio);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "CachedOCSPResponseMaxAgeRatio")) {
				b = GetConverter().FormatLong(CachedOcspResponseMaxAgeRatio);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "TLSExtensions")) {
				b = GetTlsExtensions();
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "TLSPeerExtensions")) {
				b = GetConverter().FormatString(GetPeerExtensions());
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "TLSSessionGroup")) {
				b = GetConverter().FormatString(SessionState.AuxiliaryText);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "TLSSessionLifetime")) {
				b = GetConverter().FormatLong(SessionState.HandshakeTimeout);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "TLSSessionPurgeInterval")) {
				// This is the global session cache, so the value is shared by every instance.
				b = GetConverter().FormatLong(SBSSLSessionCache.__Global.SSLSessionCache().PurgeInterval);
			}
			else {
				b = base.GetConfig(a);
			}
			return b;
		}

		/// <summary>
		/// The converter parses each value. RevocationCacheAgePolicy sets all six cache fields at
		/// once through ApplyRevocationCachePolicy.
		/// </summary>
		protected internal override void SetConfig(String a, String b) {
			if (ValueUtilities.EqualsIgnoreCase(a, "TolerateMinorChainIssues")) {
				TolerateMinorChainIssues = GetConverter().ParseBoolValue(b);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "UseSystemCertificates")) {
				UseSystemCertificates = GetConverter().ParseBoolValue(b);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "IgnoreSystemTrust")) {
				IgnoreSystemTrust = GetConverter().ParseBoolValue(b);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "UseMicrosoftCTL")) {
				UseMicrosoftCtl = GetConverter().ParseBoolValue(b);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "UseEnvStorages")) {
				UseEnvStorages = GetConverter().ParseBoolValue(b);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "EvaluateSystemTrust")) {
				EvaluateSystemTrust = GetConverter().ParseBoolValue(b);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "DeltaCRLPreference")) {
				DeltaCrlPreference = GetConverter().ParseIntValue(b);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "RevocationCacheAgePolicy")) {
				ApplyRevocationCachePolicy(GetConverter().FormatRaw(b));
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "CachedCRLOverlapTime")) {
				CachedCrlOverlapTime = GetConverter().ParseIntValue(b);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "CachedOCSPResponseOverlapTime")) {
				CachedOcspResponseOverlapTime = GetConverter().ParseIntValue(b);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "CachedCRLMaxAge")) {
				CachedCrlMaxAge = GetConverter().ParseIntValue(b);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "CachedOCSPResponseMaxAge")) {
				CachedOcspResponseMaxAge = GetConverter().ParseIntValue(b);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "CachedCRLMaxAgeRatio")) {
				CachedCrlMaxAgeRatio = GetConverter().ParseIntValue(b);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "CachedOCSPResponseMaxAgeRatio")) {
				CachedOcspResponseMaxAgeRatio = GetConverter().ParseIntValue(b);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "TLSExtensions")) {
				SetTlsExtensions(GetConverter().FormatRaw(b));
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "TLSSessionGroup")) {
				SessionState.AuxiliaryText = GetConverter().FormatRaw(b);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "TLSSessionLifetime")) {
				SessionState.HandshakeTimeout = GetConverter().ParseIntValue(b);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "TLSSessionPurgeInterval")) {
				// Writes the global session cache, which affects every instance in the process.
				SBSSLSessionCache.__Global.SSLSessionCache().PurgeInterval = GetConverter().ParseIntValue(b);
			}
			else {
				base.SetConfig(a, b);
			}
		}

		/// <summary>
		/// Clears the base state first, then this class's state.
		/// </summary>
		protected internal override void ClearState() {
			TlsClientSettingsBase a = this;
			base.ClearState();
			a.ResetState();
		}

		/// <summary>
		/// Creates every owned list and native storage before ResetState clears them.
		/// CertValidatorHub starts null so that ResetState builds the first binding without
		/// disposing anything. The active references start out pointing at the owned lists.
		/// </summary>
		public TlsClientSettingsBase(Object a, Object b) : base(a, b) {
			TlsClientSettingsBase c = this;
			TrustedStore = new CertificateList2();
			BlockedStore = new CertificateList2();
			KnownStore = new CertificateList2();
			KnownCrlStore = new CrlList();
			KnownOcspStore = new OcspResponseList();
			ActiveTrustedStore = TrustedStore;
			ActiveBlockedStore = BlockedStore;
			ActiveKnownStore = KnownStore;
			ActiveKnownCrlStore = KnownCrlStore;
			ActiveKnownOcspStore = KnownOcspStore;
			FNativeTrustedCertificates = new TElMemoryCertStorage(null);
			FNativeBlockedCertificates = new TElMemoryCertStorage(null);
			FNativeKnownCertificates = new TElMemoryCertStorage(null);
			FNativeKnownCRLs = new TElMemoryCRLStorage();
			FNativeKnownOCSPs = new TElOCSPResponseStorage();
			ClientChainStore = new CertificateList2();
			ActiveChainStore = ClientChainStore;
			ReceivedStore = new CertificateList2();
			FNativeClientChain = new TElMemoryCertStorage(null);
			HandshakeData = new ConnectionInfoCore();
			SigningState = new ExternalCryptoSettings();
			ProtocolState = new ProxyOptions();
			SocketState = new SocketSettingsStore();
			SessionState = new TlsSettingsData();
			CertValidatorHub = null;
			c.ResetState();
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}

		/// <summary>
		/// Active references are cleared before the owned lists they alias are disposed. Each field
		/// goes through DisposeAndNull and the result is written back, and the base class is
		/// disposed last.
		/// </summary>
		public override void DisposeManaged() {
			ActiveChainStore = null;
			Object a = ClientChainStore;
			ValueUtilities.DisposeAndNull(ref a);
			ClientChainStore = (CertificateList2) a;
			a = ReceivedStore;
			ValueUtilities.DisposeAndNull(ref a);
			ReceivedStore = (CertificateList2) a;
			a = FNativeClientChain;
			ValueUtilities.DisposeAndNull(ref a);
			FNativeClientChain = (TElMemoryCertStorage) a;
			a = SigningState;
			ValueUtilities.DisposeAndNull(ref a);
			SigningState = (ExternalCryptoSettings) a;
			a = HandshakeData;
			ValueUtilities.DisposeAndNull(ref a);
			HandshakeData = (ConnectionInfoCore) a;
			a = CertValidatorHub;
			ValueUtilities.DisposeAndNull(ref a);
			CertValidatorHub = (CertValidatorBinding) a;
			a = FNativeTrustedCertificates;
			ValueUtilities.DisposeAndNull(ref a);
			FNativeTrustedCertificates = (TElMemoryCertStorage) a;
			a = FNativeBlockedCertificates;
			ValueUtilities.DisposeAndNull(ref a);
			FNativeBlockedCertificates = (TElMemoryCertStorage) a;
			a = FNativeKnownCertificates;
			ValueUtilities.DisposeAndNull(ref a);
			FNativeKnownCertificates = (TElMemoryCertStorage) a;
			a = FNativeKnownCRLs;
			ValueUtilities.DisposeAndNull(ref a);
			FNativeKnownCRLs = (TElMemoryCRLStorage) a;
			a = FNativeKnownOCSPs;
			ValueUtilities.DisposeAndNull(ref a);
			FNativeKnownOCSPs = (TElOCSPResponseStorage) a;
			ActiveTrustedStore = null;
			ActiveBlockedStore = null;
			ActiveKnownStore = null;
			ActiveKnownCrlStore = null;
			ActiveKnownOcspStore = null;
			a = TrustedStore;
			ValueUtilities.DisposeAndNull(ref a);
			TrustedStore = (CertificateList2) a;
			a = BlockedStore;
			ValueUtilities.DisposeAndNull(ref a);
			BlockedStore = (CertificateList2) a;
			a = KnownStore;
			ValueUtilities.DisposeAndNull(ref a);
			KnownStore = (CertificateList2) a;
			a = KnownCrlStore;
			ValueUtilities.DisposeAndNull(ref a);
			KnownCrlStore = (CrlList) a;
			a = KnownOcspStore;
			ValueUtilities.DisposeAndNull(ref a);
			KnownOcspStore = (OcspResponseList) a;
			a = ProtocolState;
			ValueUtilities.DisposeAndNull(ref a);
			ProtocolState = (ProxyOptions) a;
			a = SocketState;
			ValueUtilities.DisposeAndNull(ref a);
			SocketState = (SocketSettingsStore) a;
			a = SessionState;
			ValueUtilities.DisposeAndNull(ref a);
			SessionState = (TlsSettingsData) a;
			base.DisposeManaged();
		}

		/// <summary>
		/// Reset and release go through the shared factory instance.
		/// </summary>
		public static void ResetDefaultContext() {
			ResetProvider(TlsClientSettingsBase.ClientHelper.Instance2);
		}

		public static void ReleaseDefaultContext() {
			ReleaseProvider(TlsClientSettingsBase.ClientHelper.Instance2);
		}

		/// <summary>
		/// The certificate and revocation properties delegate to the Get/Set methods above, so they
		/// follow the copy-into-owned-store rules.
		/// </summary>
		public CertificateList2 TrustedCertificates {
			get {
				TlsClientSettingsBase a = this;
				return a.GetTrustedCertificates();
			}
			set {
				TlsClientSettingsBase a = this;
				a.SetTrustedCertificates(value);
			}
		}

		public CertificateList2 BlockedCertificates {
			get {
				TlsClientSettingsBase a = this;
				return a.GetBlockedCertificates();
			}
			set {
				TlsClientSettingsBase a = this;
				a.SetBlockedCertificates(value);
			}
		}

		public CertificateList2 KnownCertificates {
			get {
				TlsClientSettingsBase a = this;
				return a.GetKnownCertificates();
			}
			set {
				TlsClientSettingsBase a = this;
				a.SetKnownCertificates(value);
			}
		}

		public CrlList KnownCrls {
			get {
				TlsClientSettingsBase a = this;
				return a.GetKnownCrls();
			}
			set {
				TlsClientSettingsBase a = this;
				a.SetKnownCrls(value);
			}
		}

		public OcspResponseList KnownOcsps {
			get {
				TlsClientSettingsBase a = this;
				return a.GetKnownOcsps();
			}
			set {
				TlsClientSettingsBase a = this;
				a.SetKnownOcsps(value);
			}
		}

		public CertificateList2 ClientChain {
			get {
				TlsClientSettingsBase a = this;
				return a.GetClientChain();
			}
			set {
				TlsClientSettingsBase a = this;
				a.SetClientChain(value);
			}
		}

		/// <summary>
		/// Read-only, because the received list is filled during validation rather than set by
		/// callers.
		/// </summary>
		public CertificateList2 ReceivedCertificates {
			get {
				TlsClientSettingsBase a = this;
				return a.GetReceivedCertificates();
			}
		}

		public ProxyOptions ProtocolSettings {
			get {
				TlsClientSettingsBase a = this;
				return a.GetProtocolSettings();
			}
		}

		public SocketSettingsStore SocketSettings {
			get {
				TlsClientSettingsBase a = this;
				return a.GetSocketSettings();
			}
		}

		public TlsSettingsData SessionSettings {
			get {
				TlsClientSettingsBase a = this;
				return a.GetSessionSettings();
			}
		}

		public ConnectionInfoCore HandshakeInfo {
			get {
				TlsClientSettingsBase a = this;
				return a.GetHandshakeInfo();
			}
		}

		public ExternalCryptoSettings SigningPolicy {
			get {
				TlsClientSettingsBase a = this;
				return a.GetSigningPolicy();
			}
		}

		/// <summary>
		/// Every instance uses the one shared ClientHelper for value conversion and host lookups.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter() {
			return TlsClientSettingsBase.ClientHelper.Instance2;
		}

		/// <summary>
		/// Returns the remote host, or the remote IP when the host is empty. Example: an empty host
		/// with a known IP returns the IP. An unsupported client type returns an empty string.
		/// </summary>
		public static String PickFirstEndpoint(TlsClientSettingsBase.ClientHelper a, Object b) {
			String[] c;
			String d = "";
			c = a.GetEndpoints(b);
			String[] e = c;
			Int32 f;
			if (c != null) {
				f = ((System.Array) e).Length;
			}
			else {
				f = 0;
			}
			if (f >= 1) {
				d = c[0];
			}
			String g = d;
			Int32 h;
			if (d != null) {
				h = g.Length;
			}
			else {
				h = 0;
			}
			bool k;
			if (h == 0) {
				String[] i = c;
				Int32 j;
				if (c != null) {
					j = ((System.Array) i).Length;
				}
				else {
					j = 0;
				}
				k = j >= 2;
			}
			else {
				k = false;
			}
			if (k) {
				d = c[1];
			}
			return d;
		}

		/// <summary>
		/// Lists the distinguished names of the CAs the server said it accepts, each followed by CR
		/// LF. Example: two CAs give DN1, CR LF, DN2, CR LF. A count of 0, or an unsupported client
		/// type, gives an empty string.
		/// </summary>
		public static String FormatCaNames(TlsClientSettingsBase.ClientHelper a, Object b) {
			Int32 c;
			String d = "";
			Int32 e;
			if (b is TElCustomSimpleSSLClient) {
				// e is the last index, so the do-while runs only when there is at least one entry.
				e = (b as TElCustomSimpleSSLClient).Extensions.AcceptableCACount - 1;
				c = 0;
				if (c <= e) {
					e++;
					do {
						d =  d + (b as TElCustomSimpleSSLClient).Extensions[c].SaveToDNString() + "\x0d\x0a";
						c++;
					} while (c != e);
				}
			}
			else if (b is TElSSLClient) {
				e = (b as TElSSLClient).Extensions.AcceptableCACount - 1;
				c = 0;
				if (c <= e) {
					e++;
					do {
						d =  d + (b as TElSSLClient).Extensions[c].SaveToDNString() + "\x0d\x0a";
						c++;
					} while (c != e);
				}
			}
			else if (b is TElSimpleFTPSClient) {
				e = (b as TElSimpleFTPSClient).Extensions.AcceptableCACount - 1;
				c = 0;
				if (c <= e) {
					e++;
					do {
						d =  d + (b as TElSimpleFTPSClient).Extensions[c].SaveToDNString() + "\x0d\x0a";
						c++;
					} while (c != e);
				}
			}
			return d;
		}

		/// <summary>
		/// Builds the same two-entry host and IP array as ExtractEndpoints, but without touching
		/// HandshakeData or the client's certificate storage.
		/// </summary>
		public static String[] BuildEndpoints(TlsClientSettingsBase.ClientHelper a, Object b) {
			String[] c = default(String[]);
			SBUtils.__Global.SetLength(ref c, 2);
			if (b is TElCustomSimpleSSLClient) {
				c[0] =  (b as TElCustomSimpleSSLClient).RemoteHost;
				c[1] =  (b as TElCustomSimpleSSLClient).RemoteIP;
			}
			else if (b is TElSSLClient) {
				c[0] =  (b as TElSSLClient).RemoteHost;
				c[1] =  (b as TElSSLClient).RemoteIP;
			}
			else if (b is TElSimpleFTPSClient) {
				c[0] =  (b as TElSimpleFTPSClient).RemoteHost;
				c[1] =  (b as TElSimpleFTPSClient).RemoteIP;
			}
			else {
				c[0] = "";
				c[1] = "";
			}
			return c;
		}

		/// <summary>
		/// Fills the call context from a supported client with the peer address, protocol name,
		/// cipher suite name and session id, and loads d from the client's connection info when d
		/// is given. It returns false only for a null context. An unsupported client type still
		/// returns true, with empty fields and SSL 2 as the protocol name because g starts at 1.
		/// </summary>
		public static bool BuildHandshakeInfo(TlsClientSettingsBase.ClientHelper a, Object b, TlsCallContext c, ConnectionInfoCore d) {
			String e, f;
			Int16 g;
			bool h = false;
			if (c == null) {
				return h;
			}
			c.PeerAddress = "";
			c.ProtocolVersion = "";
			c.CipherSuiteName = "";
			c.SessionId = ValueUtilities.EmptyBytes();
			e = "";
			f = "";
			g = (Int16) 1;
			if (b is TElCustomSimpleSSLClient) {
				e = (b as TElCustomSimpleSSLClient).RemoteHost;
				f = (b as TElCustomSimpleSSLClient).RemoteIP;
				g = (b as TElCustomSimpleSSLClient).CurrentVersion;
				// The cipher suite value indexes the library's table of suite names.
				c.CipherSuiteName = SBSSLConstants.__Global.SSLCipherSuiteNames[(int) (b as TElCustomSimpleSSLClient).CipherSuite];
				c.SessionId = (b as TElCustomSimpleSSLClient).SessionID;
				if (d != null) {
					d.Load((b as TElCustomSimpleSSLClient).ConnectionInfo);
				}
			}
			else if (b is TElSSLClient) {
				e = (b as TElSSLClient).RemoteHost;
				f = (b as TElSSLClient).RemoteIP;
				g = (b as TElSSLClient).CurrentVersion;
				c.CipherSuiteName = SBSSLConstants.__Global.SSLCipherSuiteNames[(int) (b as TElSSLClient).CipherSuite];
				c.SessionId = (b as TElSSLClient).SessionID;
				if (d != null) {
					d.Load((b as TElSSLClient).ConnectionInfo);
				}
			}
			else if (b is TElSimpleFTPSClient) {
				e = (b as TElSimpleFTPSClient).RemoteHost;
				f = (b as TElSimpleFTPSClient).RemoteIP;
				g = (b as TElSimpleFTPSClient).Version;
				c.CipherSuiteName = SBSSLConstants.__Global.SSLCipherSuiteNames[(int) (b as TElSimpleFTPSClient).SSLClient.CipherSuite];
				c.SessionId = (b as TElSimpleFTPSClient).SSLClient.SessionID;
				if (d != null) {
					d.Load((b as TElSimpleFTPSClient).ControlConnectionInfo);
				}
			}
			String i = e;
			Int32 j;
			if (e != null) {
				j = i.Length;
			}
			else {
				j = 0;
			}
			// The host takes precedence, and an empty host falls back to the IP.
			if (j >= 1) {
				c.PeerAddress = e;
			}
			else {
				c.PeerAddress = f;
			}
			// Version flags map to names, for example 16 gives TLS 1.2 and 32 gives TLS 1.3. Any
			// unlisted value, such as 64, also gives TLS 1.2.
			switch (g) {
			case 1:
				c.ProtocolVersion = "SSL 2";
				break;
			case 2:
				c.ProtocolVersion = "SSL 3";
				break;
			case 4:
				c.ProtocolVersion = "TLS 1";
				break;
			case 8:
				c.ProtocolVersion = "TLS 1.1";
				break;
			case 16:
				c.ProtocolVersion = "TLS 1.2";
				break;
			case 32:
				c.ProtocolVersion = "TLS 1.3";
				break;
			default:
				c.ProtocolVersion = "TLS 1.2";
				break;
			}
			h = true;
			return h;
		}

		/// <summary>
		/// The converter argument is not used; both calls go to the factory singleton.
		/// </summary>
		public static void ResetProvider(ComponentBase.ValueConverter a) {
			ProviderSettings.ProviderFactory.Instance.Open2();
		}

		public static void ReleaseProvider(ComponentBase.ValueConverter a) {
			ProviderSettings.ProviderFactory.Instance.Close2();
		}

		/// <summary>
		/// Parses the policy string directly into the six cache fields by reference. GetConfig
		/// builds the same string with FormatRevocationCachePolicy.
		/// </summary>
		internal void ApplyRevocationCachePolicy(String a) {
			CryptoHelpers.ParseRevocationCachePolicy(a, 0, 0, 0, 0, 0, 0, ref CachedCrlMaxAge, ref CachedCrlMaxAgeRatio, ref CachedCrlOverlapTime, ref CachedOcspResponseMaxAge, ref CachedOcspResponseMaxAgeRatio, ref CachedOcspResponseOverlapTime);
		}

		/// <summary>
		/// Shared factory and converter for this class. The static constructor creates Instance2
		/// once, and every static helper and GetConverter use it.
		/// </summary>
		public class ClientHelper : ProviderSettings.ProviderFactory {
			public static readonly TlsClientSettingsBase.ClientHelper Instance2;
			protected internal ClientHelper() {
			}

			static ClientHelper() {
				Instance2 = new TlsClientSettingsBase.ClientHelper();
			}

			public override System.Type GetComponentType() {
				return typeof(TlsClientSettingsBase);
			}

			/// <summary>
			/// Instance entry points that subclasses can override. Each forwards to the matching
			/// static helper, passing this instance.
			/// </summary>
			public virtual String GetHostName(Object a) {
				return TlsClientSettingsBase.PickFirstEndpoint(this, a);
			}

			public virtual String FormatCaNamesOf(Object a) {
				return TlsClientSettingsBase.FormatCaNames(this, a);
			}

			public virtual String[] GetEndpoints(Object a) {
				return TlsClientSettingsBase.BuildEndpoints(this, a);
			}

			public virtual bool FillHandshakeInfo(Object a, TlsCallContext b, ConnectionInfoCore c) {
				return TlsClientSettingsBase.BuildHandshakeInfo(this, a, b, c);
			}

			/// <summary>
			/// Always throws, so this factory never creates components itself.
			/// </summary>
			public override Object CreateComponent(Object a, Object b) {
				throw new Exception("abstract method");
			}

			public override void Open2() {
				TlsClientSettingsBase.ResetProvider(this);
			}

			public override void Close2() {
				TlsClientSettingsBase.ReleaseProvider(this);
			}
		}
	}
}
