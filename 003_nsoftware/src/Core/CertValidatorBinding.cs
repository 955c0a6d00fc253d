/*
 * Connects a certificate validator, and the TLS clients its retrievers use, to a set of
 * host-facing events. Attach subscribes the callbacks to the validator's events. Each callback
 * exposes the certificate, CA, CRL or OCSP objects it received through the ChainCurrent*
 * properties for the span of one host event, then clears them in a finally block. Before a CRL,
 * certificate or OCSP retriever runs, its HTTP or LDAP TLS client gets the stored socket, proxy
 * and TLS settings and is hooked up, so its handshake and client-certificate requests also reach
 * the host. Host replies come back through one-element arrays and through the CertificateValidity
 * and ValidationReason properties, and they can change the validator's outcome.
 */
using System;

using SBX509;
using SBX509Ext;
using SBCRL;
using SBCRLStorage;
using SBOCSPClient;
using SBCustomCertStorage;
using SBCertValidator;
using SBCertRetriever;
using SBHTTPCRL;
using SBHTTPOCSPClient;
using SBHTTPSClient;
using SBHTTPCertRetriever;
using SBLDAPCRL;
using SBLDAPCertRetriever;
using SBSimpleSSL;
using SBSSLClient;
using SBBaseClasses;

namespace Core
{
	/// <summary>
	/// Owns FKnownCert and FClientChain, which the constructor creates and DisposeManaged disposes.
	/// The three option objects are only referenced, and are set to null on dispose.
	/// ChainCacheStore is referenced and left as is. There is a single set of current-element
	/// fields, so one instance reports one callback at a time.
	/// </summary>
	public class CertValidatorBinding: DisposableBase
	{
		/// <summary>
		/// Backing delegates for the public events at the end of the class. Each stays null until a
		/// handler is added, and the callbacks skip the host call when the sink they would raise is
		/// null.
		/// </summary>
		protected internal ChainElementEvent ChainEventSink;
		protected internal ElementEventHandler RetrievalEventSink;
		protected internal ChainValidationProgressEvent ProgressEventSink;
		protected internal ErrorEventHandler ErrorEventSink;
		protected internal TlsHandshakeHandler TlsPrepareSink;
		protected internal TlsEstablishedEventHandler TlsEstablishedSink;
		protected internal TlsHostEvent TlsShutdownSink;
		protected internal HostCaNamesEvent CertificateNeededSink;
		protected internal SslClientHandledEvent ClientSettingsSink;
		/// <summary>
		/// Applied to each HTTP or LDAP TLS client a retriever is about to use, unless the host
		/// cancels through ClientSettingsSink.
		/// </summary>
		protected internal SocketSettingsStore ClientOptions;
		protected internal ProxyOptions SessionOptions;
		protected internal TlsSettingsData CertificateOptions;
		/// <summary>
		/// Host-supplied known certificates, CRLs and OCSP responses. It is read when the validator
		/// asks for a CA or a CRL, and pushed back into the validator when a retrieval event
		/// changes a count. May be null.
		/// </summary>
		protected internal CertValidationSettings ChainCacheStore;
		/// <summary>
		/// Validity and reason exchanged with the host through CertificateValidity and
		/// ValidationReason: loaded before a progress event and, in the after-callbacks, read back
		/// after it. Detach resets them to 3 and 0.
		/// </summary>
		protected internal int ValidityResult;
		protected internal int ReasonCode;
		/// <summary>
		/// Exposed to host handlers while an event is in progress, then reset to null. Outside an
		/// event raised here they are null.
		/// </summary>
		protected internal TElX509Certificate FChainCurrentCert;
		protected internal TElX509Certificate FChainCurrentCACert;
		protected internal TElAbstractCRL FChainCurrentCRL;
		protected internal TElOCSPResponse FChainCurrentOCSP;
		protected internal TElX509Certificate FChainCurrentOCSPSigner;
		/// <summary>
		/// Reused buffer that a matching known CA is cloned into, so the validator receives this
		/// instance rather than the ChainCacheStore entry. The next match overwrites its contents.
		/// </summary>
		protected internal TElX509Certificate FKnownCert;
		/// <summary>
		/// Client certificates handed to a TLS client one per request. The store is cleared each
		/// time a TLS client is attached or detached.
		/// </summary>
		protected internal TElMemoryCertStorage FClientChain;
		/// <summary>
		/// -1 means the host has not been asked yet; 0 or more is the position of the next
		/// certificate in FClientChain to return.
		/// </summary>
		protected internal int ClientChainIndex;

		/// <summary>
		/// Sets all five fields together. Callers pass null for anything their event does not
		/// carry, and pass all nulls in finally so no object stays exposed after a handler throws.
		/// </summary>
		protected internal void SetCurrentChainElements(TElX509Certificate Cert, TElX509Certificate CACert, TElAbstractCRL Crl, TElOCSPResponse Ocsp, TElX509Certificate OcspSigner)
		{
			this.FChainCurrentCert = Cert;
			this.FChainCurrentCACert = CACert;
			this.FChainCurrentCRL = Crl;
			this.FChainCurrentOCSP = Ocsp;
			this.FChainCurrentOCSPSigner = OcspSigner;
		}

		/// <summary>
		/// Ensures the validator gets a CRL storage to fill. With ChainEventSink set, it raises
		/// that event with kind 2 and the subject DNs of the certificate and its CA, then adds the
		/// known CRLs.
		/// </summary>
		protected internal void tsbcrlNeededEventCallback(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, ref TElCustomCRLStorage CRLs)
		{
			// Runs before the sink check, so a storage is created even when no host handler
			// exists.
			if (CRLs == null)
			{
				CRLs = new TElMemoryCRLStorage();
			}

			if (this.ChainEventSink != null) {
				this.SetCurrentChainElements(Certificate, CACertificate, null, null, null);
				try {
					this.ChainEventSink.Invoke(2, CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate));
					// The copy runs after the host handler, so CRLs the host added to KnownCRLs
					// during the event are included. An empty or missing list skips it.
					if (this.ChainCacheStore != null && this.ChainCacheStore.KnownCRLs != null && this.ChainCacheStore.KnownCRLs.Count > 0) {
						StorageCopier.CopyCRLs(this.ChainCacheStore.KnownCRLs, CRLs, false);
					}
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// The out CA starts as null, and it stays null unless a handler is present and a known
		/// certificate matches. Kind 1 is raised with an empty CA name because the issuer is what
		/// is being sought.
		/// </summary>
		protected internal void tsbcaCertificateNeededEventCallback(object Sender, TElX509Certificate Certificate, ref TElX509Certificate CACertificate)
		{
			CACertificate = null;

			if (this.ChainEventSink != null) {
				this.SetCurrentChainElements(Certificate, null, null, null, null);
				try {
					this.ChainEventSink.Invoke(1, CryptoHelpers.GetCertSubjectDNString(Certificate), "");
					if (this.ChainCacheStore != null && this.ChainCacheStore.KnownCertificates != null)
					{
						// Linear scan in list order: the first entry that IsIssuerCertificate
						// accepts wins, so with two matching entries the earlier one is used.
						for (int i = 0; i < this.ChainCacheStore.KnownCertificates.Count; i++) {
							if (SBCustomCertStorage.__Global.IsIssuerCertificate(Certificate, this.ChainCacheStore.KnownCertificates[i].NativeCertificate, true)) {
								// The copy goes into FKnownCert rather than passing the stored
								// entry, and the validator is handed that buffer.
								this.ChainCacheStore.KnownCertificates[i].NativeCertificate.Clone(this.FKnownCert, false);
								CACertificate = this.FKnownCert;
								break;
							}
						}
					}
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// Runs before the validator uses a CRL retriever. First it prepares the retriever's HTTP
		/// or LDAP TLS client, if it has one. Then, with RetrievalEventSink set, it raises kind 2
		/// with the location. The host may add CRLs to ChainCacheStore, or answer 2 to have a null
		/// retriever returned.
		/// </summary>
		protected internal void tsbBeforeCRLRetrieverUseEventCallback(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TSBGeneralName NameType, string Location, ref TElCustomCRLRetriever Retriever)
		{
			if ((Retriever is TElHTTPCRLRetriever) && ((TElHTTPCRLRetriever)(Retriever)).HTTPClient != null) {
				TElHTTPSClient tls = ((TElHTTPCRLRetriever)(Retriever)).HTTPClient;
				bool cancel = false;
				if (this.ClientSettingsSink != null) {
					// The host can set cancel to true here. Then neither the stored settings nor
					// the TLS event hooks are applied, and the client keeps whatever the host
					// configured.
					this.ClientSettingsSink.Invoke(tls, ref cancel);
				}
				if (!cancel) {
					// Settings go on before AttachToTLSClient, which detaches first and resets the
					// client chain. A client prepared twice ends up with one set of handlers.
					HttpProxyConfigurator.ApplySettings(tls, this.ClientOptions, this.SessionOptions, this.CertificateOptions);
					this.AttachToTLSClient(tls);
				}
			} else if ((Retriever is TElLDAPCRLRetriever) && ((TElLDAPCRLRetriever)(Retriever)).LDAPSClient != null)
			{
				TElCustomSimpleSSLClient sclient = ((TElLDAPCRLRetriever)(Retriever)).LDAPSClient;
				bool cancel = false;
				if (this.ClientSettingsSink != null) {
					this.ClientSettingsSink.Invoke(sclient, ref cancel);
				}
				if (!cancel) {
					TlsSettingsApplier.ApplySettings(sclient, this.ClientOptions, this.SessionOptions, this.CertificateOptions);
					this.AttachToTLSClient(sclient);
				}
			}

			// Retriever may already be null from the validator. In that case no host event is
			// raised.
			if ((this.RetrievalEventSink != null) && (Retriever != null)) {
				this.SetCurrentChainElements(Certificate, CACertificate, null, null, null);
				try {
					// Counting before and after the event detects CRLs the host added or removed
					// while handling it.
					int crlCount;
					if (this.ChainCacheStore != null && this.ChainCacheStore.KnownCRLs != null) {
						crlCount = this.ChainCacheStore.KnownCRLs.Count;
					} else {
						crlCount = 0;
					}
					// One-element array that the handler can overwrite; 0 is the default, and only
					// 2 is acted on below.
					int[] predefinedResponse = ValueUtilities.PackInt(0);
					this.RetrievalEventSink.Invoke(2, CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate), Location, predefinedResponse);
					int newCrlCount;
					if (this.ChainCacheStore != null && this.ChainCacheStore.KnownCRLs != null) {
						newCrlCount = this.ChainCacheStore.KnownCRLs.Count;
					} else {
						newCrlCount = 0;
					}
					// Example: 3 CRLs before and 4 after runs CopyKnownCrls, while 3 and 3, or 3
					// and 0, do not. A change that keeps the count equal does not trigger the
					// copy.
					if ((this.ChainCacheStore != null) && (newCrlCount != crlCount) && (newCrlCount != 0))
					{
						this.ChainCacheStore.CopyKnownCrls();
					}
					int r = ValueUtilities.UnpackInt(predefinedResponse);
					if (r == 2)
					{
						// The validator receives a null retriever for this location.
						Retriever = null;
					}
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// Same flow as the CRL case, but for certificate retrievers: kind 1, no CA name, and
		/// KnownCertificates re-synced through CopyKnownCerts when its count changes to a non-zero
		/// value.
		/// </summary>
		protected internal void tsbBeforeCertificateRetrieverUseEventCallback(object Sender, TElX509Certificate Certificate, TSBGeneralName NameType, string Location, ref TElCustomCertificateRetriever Retriever)
		{
			if ((Retriever is TElHTTPCertificateRetriever) && ((TElHTTPCertificateRetriever)(Retriever)).HTTPClient != null) {
				TElHTTPSClient tls = ((TElHTTPCertificateRetriever)(Retriever)).HTTPClient;
				bool cancel = false;
				if (this.ClientSettingsSink != null) {
					this.ClientSettingsSink.Invoke(tls, ref cancel);
				}
				if (!cancel) {
					HttpProxyConfigurator.ApplySettings(tls, this.ClientOptions, this.SessionOptions, this.CertificateOptions);
					this.AttachToTLSClient(tls);
				}
			} else if ((Retriever is TElLDAPCertificateRetriever) && ((TElLDAPCertificateRetriever)(Retriever)).LDAPSClient != null)
			{
				TElCustomSimpleSSLClient sclient = ((TElLDAPCertificateRetriever)(Retriever)).LDAPSClient;
				bool cancel = false;
				if (this.ClientSettingsSink != null) {
					this.ClientSettingsSink.Invoke(sclient, ref cancel);
				}
				if (!cancel) {
					TlsSettingsApplier.ApplySettings(sclient, this.ClientOptions, this.SessionOptions, this.CertificateOptions);
					this.AttachToTLSClient(sclient);
				}
			}

			if ((this.RetrievalEventSink != null) && (Retriever != null)) {
				this.SetCurrentChainElements(Certificate, null, null, null, null);
				try {
					int certCount;
					if (this.ChainCacheStore != null && this.ChainCacheStore.KnownCertificates != null) {
						certCount = this.ChainCacheStore.KnownCertificates.Count;
					} else {
						certCount = 0;
					}
					int[] predefinedResponse = ValueUtilities.PackInt(0);
					this.RetrievalEventSink.Invoke(1, CryptoHelpers.GetCertSubjectDNString(Certificate), "", Location, predefinedResponse);
					int newCertCount;
					if (this.ChainCacheStore != null && this.ChainCacheStore.KnownCertificates != null) {
						newCertCount = this.ChainCacheStore.KnownCertificates.Count;
					} else {
						newCertCount = 0;
					}
					if ((this.ChainCacheStore != null) && (newCertCount != certCount) && (newCertCount != 0))
					{
						this.ChainCacheStore.CopyKnownCerts();
					}
					int r = ValueUtilities.UnpackInt(predefinedResponse);
					if (r == 2)
					{
						Retriever = null;
					}
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// OCSP counterpart. Only an HTTP OCSP client gets the settings and TLS hooks, since there
		/// is no LDAP branch. The event uses kind 3, and a reply of 2 returns a null client.
		/// </summary>
		protected internal void tsbBeforeOCSPClientUseEventCallback(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, string OCSPLocation, ref TElOCSPClient OCSPClient)
		{
			if ((OCSPClient is TElHTTPOCSPClient) && ((TElHTTPOCSPClient)(OCSPClient)).HTTPClient != null) {
				TElHTTPSClient tls = ((TElHTTPOCSPClient)(OCSPClient)).HTTPClient;
				bool cancel = false;
				if (this.ClientSettingsSink != null) {
					this.ClientSettingsSink.Invoke(tls, ref cancel);
				}
				if (!cancel) {
					HttpProxyConfigurator.ApplySettings(tls, this.ClientOptions, this.SessionOptions, this.CertificateOptions);
					this.AttachToTLSClient(tls);
				}
			}

			if ((this.RetrievalEventSink != null) && (OCSPClient != null)) {
				this.SetCurrentChainElements(Certificate, CACertificate, null, null, null);
				try {
					int ocspCount;
					if (this.ChainCacheStore != null && this.ChainCacheStore.KnownOCSPs != null) {
						ocspCount = this.ChainCacheStore.KnownOCSPs.Count;
					} else {
						ocspCount = 0;
					}
					int[] predefinedResponse = ValueUtilities.PackInt(0);
					this.RetrievalEventSink.Invoke(3, CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate), OCSPLocation, predefinedResponse);
					int newOcspCount;
					if (this.ChainCacheStore != null && this.ChainCacheStore.KnownOCSPs != null) {
						newOcspCount = this.ChainCacheStore.KnownOCSPs.Count;
					} else {
						newOcspCount = 0;
					}
					// Unlike the CRL and certificate paths, every known OCSP response is added
					// straight into the sending validator, not only the new ones. Sender must be
					// the validator for this to work.
					if ((this.ChainCacheStore != null) && (newOcspCount != ocspCount) && (newOcspCount != 0))
					{
						for (int idx = 0; idx < this.ChainCacheStore.KnownOCSPs.Count; idx++)
						{
							(Sender as TElX509CertificateValidator).AddKnownOCSPResponses(this.ChainCacheStore.KnownOCSPs[idx].NativeResponse);
						}
					}
					int r = ValueUtilities.UnpackInt(predefinedResponse);
					if (r == 2)
					{
						OCSPClient = null;
					}
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// Passes the validator's verdict for one certificate through the host. Validity and reason
		/// are stored where the handler can read and change them through CertificateValidity and
		/// ValidationReason, and the possibly changed values are then written back.
		/// </summary>
		protected internal void tsbAfterCertificateProcessingEventCallback(object Sender, TElX509Certificate Certificate, ref TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue)
		{
			if (this.ProgressEventSink != null) {
				int[] predefinedResponse = ValueUtilities.PackInt(0);
				// Loaded before the event is raised, so a handler reading CertificateValidity sees
				// this certificate's values and not those left from an earlier one.
				this.ValidityResult = CryptoHelpers.ConvertCertificateValidity(Validity);
				this.ReasonCode = CryptoHelpers.PassThroughInt(Reason);
				this.SetCurrentChainElements(Certificate, null, null, null, null);
				try {
					this.ProgressEventSink.Invoke("CertProcessingCompleted", CryptoHelpers.GetCertSubjectDNString(Certificate), "", predefinedResponse);
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
				int r = ValueUtilities.UnpackInt(predefinedResponse);
				// Written back whether or not the host changed anything. The reason goes out
				// through PassThroughInt and comes back through NormalizeFlags.
				Validity = CryptoHelpers.ConvertCertificateValidity(this.ValidityResult);
				Reason = CryptoHelpers.NormalizeFlags(this.ReasonCode);

				// Reply 1 forces DoContinue to true and 2 forces it to false; 0 or any other value
				// keeps the validator's own choice.
				if (r == 1)
				{
					DoContinue = true;
				}
				else if (r == 2)
				{
					DoContinue = false;
				}
			}
		}

		/// <summary>
		/// Same round trip as after-processing, but with the CA certificate exposed and named. The
		/// values are written back, and a reply of 1 or 2 overrides DoContinue.
		/// </summary>
		protected internal void tsbAfterCertificateValidationEventCallback(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, ref TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue)
		{
			if (this.ProgressEventSink != null) {
				int[] predefinedResponse = ValueUtilities.PackInt(0);
				this.ValidityResult = CryptoHelpers.ConvertCertificateValidity(Validity);
				this.ReasonCode = CryptoHelpers.PassThroughInt(Reason);
				this.SetCurrentChainElements(Certificate, CACertificate, null, null, null);
				try {
					this.ProgressEventSink.Invoke("CertValidationCompleted", CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate), predefinedResponse);
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
				int r = ValueUtilities.UnpackInt(predefinedResponse);
				Validity = CryptoHelpers.ConvertCertificateValidity(this.ValidityResult);
				Reason = CryptoHelpers.NormalizeFlags(this.ReasonCode);

				if (r == 1)
				{
					DoContinue = true;
				}
				else if (r == 2)
				{
					DoContinue = false;
				}
			}
		}

		/// <summary>
		/// Returns the next client certificate to the TLS client on each call. Once the index
		/// reaches FClientChain.Count, or the store is empty, it returns null.
		/// </summary>
		protected internal void tsbCertificateNeededExEventCallback(object Sender, ref TElX509Certificate Certificate)
		{
			Certificate = null;
			// ClientChainIndex is -1 only right after AttachToTLSClient or DetachFromTLSClient. So
			// the host is asked for a client chain once per attached client, before the first
			// certificate is returned. Setting the index to 0 afterwards keeps later calls in the
			// same handshake from raising the event again. Without a CertificateNeededSink the
			// index is moved from -1 to 0 without asking, and certificates already in ClientChain
			// are still returned from index 0 upward.
			if (this.ClientChainIndex < 0 && this.CertificateNeededSink != null)
			{
				// The CA list has each acceptable CA's DN followed by CRLF: two CAs give
				// "DN1\r\nDN2\r\n", and none gives an empty string.
				string conn = TlsClientSettingsBase.ClientHelper.Instance2.GetHostName(Sender);
				string r = "";
				for (int i = 0; i <= (Sender as TElCustomSimpleSSLClient).Extensions.AcceptableCACount - 1; i++)
				{
					r = r + (Sender as TElCustomSimpleSSLClient).Extensions[i].SaveToDNString() + "\r\n";
				}
				this.CertificateNeededSink.Invoke(conn, r);
				this.ClientChainIndex = 0;
			}
			if (this.ClientChainIndex < 0)
			{
				this.ClientChainIndex = 0;
			}

			// Example: with two certificates, successive calls return entry 0, then entry 1, then
			// null.
			if (this.ClientChainIndex < this.FClientChain.Count)
			{
				Certificate = this.FClientChain[this.ClientChainIndex];
				this.ClientChainIndex++;
			}
		}

		/// <summary>
		/// Raises TlsPrepareSink with the host name of the TLS client that is about to handshake.
		/// </summary>
		protected internal void HandleTlsPrepare(object sender)
		{
			if (this.TlsPrepareSink != null)
			{
				string conn = TlsClientSettingsBase.ClientHelper.Instance2.GetHostName(sender);
				bool[] prepareOptions = ValueUtilities.PackBool(false);
				this.TlsPrepareSink.Invoke(conn, prepareOptions);
			}
		}

		/// <summary>
		/// Collects the peer address, protocol version, cipher suite name and session id into a
		/// temporary TlsCallContext and raises the event. The context is disposed in finally, even
		/// when the handler throws.
		/// </summary>
		protected internal void HandleTlsEstablished(object sender)
		{
			if (this.TlsEstablishedSink != null)
			{
				bool[] abort;
				TlsCallContext info = new TlsCallContext();
				try
				{
					TlsClientSettingsBase.ClientHelper.Instance2.FillHandshakeInfo(sender, info, null);
					abort = ValueUtilities.PackBool(false);
					this.TlsEstablishedSink.Invoke(info.PeerAddress, info.ProtocolVersion, info.CipherSuiteName, info.SessionId, abort);
				}
				finally
				{
					// DisposeAndNull takes an object ref, so the typed local goes through an
					// object temporary and is cast back. DisposeManaged uses the same pattern.
					object infoTmp = info;
					ValueUtilities.DisposeAndNull(ref infoTmp);
					info = (TlsCallContext)infoTmp;
				}
			}
		}

		/// <summary>
		/// Raises TlsShutdownSink with the host name of the closing TLS client.
		/// </summary>
		protected internal void HandleTlsShutdown(object sender)
		{
			if (this.TlsShutdownSink != null)
			{
				string conn = TlsClientSettingsBase.ClientHelper.Instance2.GetHostName(sender);
				this.TlsShutdownSink.Invoke(conn);
			}
		}

		/// <summary>
		/// Raises CRLRetrieved with the new CRL available as ChainCurrentCRL for the duration of
		/// the event.
		/// </summary>
		protected internal void tsbcrlRetrievedEventCallback(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TSBGeneralName NameType, string Location, TElAbstractCRL CRL)
		{
			if (this.ProgressEventSink != null) {
				this.SetCurrentChainElements(Certificate, CACertificate, CRL, null, null);
				try {
					int[] predefinedResponse = ValueUtilities.PackInt(0);
					this.ProgressEventSink.Invoke("CRLRetrieved", CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate), predefinedResponse);
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// Raises CertRetrieved with the retrieved CA exposed as ChainCurrentCACert.
		/// </summary>
		protected internal void tsbcaCertificateRetrievedEventCallback(object Sender, TElX509Certificate Certificate, TSBGeneralName NameType, string Location, TElX509Certificate CACertificate)
		{
			if (this.ProgressEventSink != null) {
				this.SetCurrentChainElements(Certificate, CACertificate, null, null, null);
				try {
					int[] predefinedResponse = ValueUtilities.PackInt(0);
					this.ProgressEventSink.Invoke("CertRetrieved", CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate), predefinedResponse);
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// Loads the incoming validity and reason before the event so the handler can read them.
		/// Validity and Reason are by-value parameters here, so host changes do not reach the
		/// validator from this callback.
		/// </summary>
		protected internal void tsbBeforeCertificateProcessingEventCallback(object Sender, TElX509Certificate Certificate, TSBCertificateValidity Validity, int Reason)
		{
			if (this.ProgressEventSink != null)
			{
				this.SetCurrentChainElements(Certificate, null, null, null, null);
				try {
					int[] predefinedResponse = ValueUtilities.PackInt(0);
					this.ValidityResult = CryptoHelpers.ConvertCertificateValidity(Validity);
					this.ReasonCode = CryptoHelpers.PassThroughInt(Reason);
					this.ProgressEventSink.Invoke("CertProcessingStarted", CryptoHelpers.GetCertSubjectDNString(Certificate), "", predefinedResponse);
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// Raises CertValidationStarted with both the certificate and its CA exposed.
		/// </summary>
		protected internal void tsbBeforeCertificateValidationEventCallback(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate)
		{
			if (this.ProgressEventSink != null)
			{
				this.SetCurrentChainElements(Certificate, CACertificate, null, null, null);
				try {
					int[] predefinedResponse = ValueUtilities.PackInt(0);
					this.ProgressEventSink.Invoke("CertValidationStarted", CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate), predefinedResponse);
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// Without a progress handler, Proceed is forced to true. With one, a reply of 1 or 2 sets
		/// Proceed, and 0 leaves the value the validator passed in.
		/// </summary>
		protected internal void tsbcaCertificateFoundEventCallback(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, bool Trusted, ref bool Proceed)
		{
			if (this.ProgressEventSink != null) {
				this.SetCurrentChainElements(Certificate, CACertificate, null, null, null);
				try {
					int[] predefinedResponse = ValueUtilities.PackInt(0);
					this.ProgressEventSink.Invoke("CACertLocated", CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate), predefinedResponse);
					int r = ValueUtilities.UnpackInt(predefinedResponse);
					if (r == 1)
					{
						Proceed = true;
					}
					else if (r == 2)
					{
						Proceed = false;
					}
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
			}
			else
			{
				Proceed = true;
			}
		}

		/// <summary>
		/// Raises CRLCheckCompleted with the CRL that was just used exposed as ChainCurrentCRL.
		/// </summary>
		protected internal void tsbAfterCRLUseEventCallback(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TElAbstractCRL CRL)
		{
			if (this.ProgressEventSink != null) {
				this.SetCurrentChainElements(Certificate, CACertificate, CRL, null, null);
				try {
					int[] predefinedResponse = ValueUtilities.PackInt(0);
					this.ProgressEventSink.Invoke("CRLCheckCompleted", CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate), predefinedResponse);
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// Raises OCSPCheckCompleted with the OCSP response exposed as ChainCurrentOCSP.
		/// </summary>
		protected internal void tsbAfterOCSPResponseUseEventCallback(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TElOCSPResponse Response)
		{
			if (this.ProgressEventSink != null) {
				this.SetCurrentChainElements(Certificate, CACertificate, null, Response, null);
				try {
					int[] predefinedResponse = ValueUtilities.PackInt(0);
					this.ProgressEventSink.Invoke("OCSPCheckCompleted", CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate), predefinedResponse);
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// Decides whether this OCSP response's signer is accepted. The response and the signer
		/// certificate are both exposed to the handler.
		/// </summary>
		protected internal void tsbocspResponseSignerValidEventCallback(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TElOCSPResponse Response, TElX509Certificate SignerCertificate, ref bool SignerValid)
		{
			if (this.ProgressEventSink != null) {
				this.SetCurrentChainElements(Certificate, CACertificate, null, Response, SignerCertificate);
				try {
					int[] predefinedResponse;
					// The default reply follows IgnoreBadOCSPChains. When it is on, a handler that
					// leaves the reply alone accepts the signer (1). When it is off, the reply
					// stays 0 and SignerValid keeps the validator's value.
					if ((Sender as TElX509CertificateValidator).IgnoreBadOCSPChains)
					{
						predefinedResponse = ValueUtilities.PackInt(1);
					}
					else
					{
						predefinedResponse = ValueUtilities.PackInt(0);
					}
					this.ProgressEventSink.Invoke("NonCompliantOCSPIssuer", CryptoHelpers.GetCertSubjectDNString(Certificate), CryptoHelpers.GetCertSubjectDNString(CACertificate), predefinedResponse);
					int r = ValueUtilities.UnpackInt(predefinedResponse);
					if (r == 1)
					{
						SignerValid = true;
					}
					else if (r == 2)
					{
						SignerValid = false;
					}
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
			}
			else
			{
				// Without a handler, acceptance is simply the validator's IgnoreBadOCSPChains
				// setting.
				SignerValid = (Sender as TElX509CertificateValidator).IgnoreBadOCSPChains;
			}
		}

		/// <summary>
		/// Runs only with ErrorEventSink set. For error code 1003 from an HTTP retriever, it first
		/// writes the server status code and reason phrase to the validator's internal log. It then
		/// raises the sink with a fixed code and a message such as "CRL error 1003 (location: …)".
		/// </summary>
		protected internal void tsbCertificateValidatorCRLErrorEventCallback(object Sender, TElX509Certificate Certificate, string Location, TElCustomCRLRetriever Retriever, int ErrorCode)
		{
			if (this.ErrorEventSink != null) {
				if (ErrorCode == 1003) {
					TElX509CertificateValidator validator = (TElX509CertificateValidator)Sender;
					if (Retriever is TElHTTPCRLRetriever) {
						validator.InternalLogger.AddLogEntry("HTTP CRL retriever status code: " + SBStrUtils.__Global.IntToStr(((TElHTTPCRLRetriever)Retriever).HTTPClient.ServerStatusCode) + ", reason: " + ((TElHTTPCRLRetriever)Retriever).HTTPClient.ServerReasonPhrase);
					}
				}
				this.SetCurrentChainElements(Certificate, null, null, null, null);
				try {
					this.ErrorEventSink.Invoke(28311556, "CRL error " + SBStrUtils.__Global.IntToStr(ErrorCode) + " (location: " + Location + ")");
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// OCSP counterpart of the CRL error handler: code 2003 from an HTTP client is logged with
		/// its HTTP status, then ErrorEventSink gets a fixed code and an "OCSP error N (location:
		/// …)" message.
		/// </summary>
		protected internal void tsbCertificateValidatorOCSPErrorEventCallback(object Sender, TElX509Certificate Certificate, string Location, TElOCSPClient Client, int ErrorCode)
		{
			if (this.ErrorEventSink != null) {
				if (ErrorCode == 2003) {
					TElX509CertificateValidator validator = (TElX509CertificateValidator)Sender;
					if (Client is TElHTTPOCSPClient) {
						validator.InternalLogger.AddLogEntry("HTTP OCSP client status code: " + SBStrUtils.__Global.IntToStr(((TElHTTPOCSPClient)Client).HTTPClient.ServerStatusCode) + ", reason: " + ((TElHTTPOCSPClient)Client).HTTPClient.ServerReasonPhrase);
					}
				}
				this.SetCurrentChainElements(Certificate, null, null, null, null);
				try {
					this.ErrorEventSink.Invoke(28311557, "OCSP error " + SBStrUtils.__Global.IntToStr(ErrorCode) + " (location: " + Location + ")");
				} finally {
					this.SetCurrentChainElements(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// Removes the four handlers; removing one that is not subscribed has no effect, which lets
		/// AttachToTLSClient call this unconditionally. Resetting the index to -1 makes the next
		/// certificate request ask the host again.
		/// </summary>
		protected internal void DetachFromTLSClient(TElCustomSimpleSSLClient Client)
		{
			Client.OnTLSPrepare -= new SBSSLCommon.TSBTLSPrepareEvent(HandleTlsPrepare);
			Client.OnTLSEstablished -= new SBSSLCommon.TSBTLSEstablishedEvent(HandleTlsEstablished);
			Client.OnTLSShutdown -= new SBSSLCommon.TSBTLSShutdownEvent(HandleTlsShutdown);
			Client.OnCertificateNeededEx -= new TSBCertificateNeededExEvent(tsbCertificateNeededExEventCallback);
			this.FClientChain.Clear();
			this.ClientChainIndex = -1;
		}

		/// <summary>
		/// Detaching first keeps a client that passes through a before-use callback twice from
		/// holding each handler twice. A doubled handler would raise each host event twice.
		/// </summary>
		protected internal void AttachToTLSClient(TElCustomSimpleSSLClient Client)
		{
			this.DetachFromTLSClient(Client);
			Client.OnTLSPrepare += new SBSSLCommon.TSBTLSPrepareEvent(HandleTlsPrepare);
			Client.OnTLSEstablished += new SBSSLCommon.TSBTLSEstablishedEvent(HandleTlsEstablished);
			Client.OnTLSShutdown += new SBSSLCommon.TSBTLSShutdownEvent(HandleTlsShutdown);
			Client.OnCertificateNeededEx += new TSBCertificateNeededExEvent(tsbCertificateNeededExEventCallback);
			this.FClientChain.Clear();
			this.ClientChainIndex = -1;
		}

		/// <summary>
		/// Stores the passed settings by reference and creates the two owned objects with no owner
		/// component. Attach must be called before any validator event reaches this instance.
		/// </summary>
		public CertValidatorBinding(SocketSettingsStore clientOptions, ProxyOptions sessionOptions, TlsSettingsData certificateOptions, CertValidationSettings chainCacheStore)
		{
			this.ClientOptions = clientOptions;
			this.SessionOptions = sessionOptions;
			this.CertificateOptions = certificateOptions;
			this.ChainCacheStore = chainCacheStore;
			this.ValidityResult = 0;
			this.ReasonCode = 0;
			this.FChainCurrentCert = null;
			this.FChainCurrentCACert = null;
			this.FChainCurrentCRL = null;
			this.FChainCurrentOCSP = null;
			this.FChainCurrentOCSPSigner = null;
			this.FKnownCert = new TElX509Certificate((TSBComponentBase)null);
			this.FClientChain = new TElMemoryCertStorage((TSBComponentBase)null);
		}

		/// <summary>
		/// Disposes only the objects this class created. The option references are dropped and left
		/// for their owners to dispose.
		/// </summary>
		public override void DisposeManaged()
		{
			this.ClientOptions = null;
			this.SessionOptions = null;
			this.CertificateOptions = null;
			object knownCertTmp = FKnownCert;
			ValueUtilities.DisposeAndNull(ref knownCertTmp);
			this.FKnownCert = (TElX509Certificate)knownCertTmp;
			object clientChainTmp = FClientChain;
			ValueUtilities.DisposeAndNull(ref clientChainTmp);
			this.FClientChain = (TElMemoryCertStorage)clientChainTmp;
			base.DisposeManaged();
		}

		/// <summary>
		/// A null validator is ignored. Calling Detach first leaves exactly one subscription per
		/// event when Attach runs twice on the same validator, and it also resets validity and
		/// reason.
		/// </summary>
		public void Attach(TElX509CertificateValidator Validator)
		{
			if (Validator == null)
			{
				return;
			}

			this.Detach(Validator);

			Validator.OnCRLNeeded += new TSBCRLNeededEvent(tsbcrlNeededEventCallback);
			Validator.OnCRLRetrieved += new TSBCRLRetrievedEvent(tsbcrlRetrievedEventCallback);
			Validator.OnBeforeCRLRetrieverUse += new TSBBeforeCRLRetrieverUseEvent(tsbBeforeCRLRetrieverUseEventCallback);
			Validator.OnBeforeCertificateRetrieverUse += new TSBBeforeCertificateRetrieverUseEvent(tsbBeforeCertificateRetrieverUseEventCallback);
			Validator.OnCACertificateRetrieved += new TSBCACertificateRetrievedEvent(tsbcaCertificateRetrievedEventCallback);
			Validator.OnBeforeOCSPClientUse += new TSBBeforeOCSPClientUseEvent(tsbBeforeOCSPClientUseEventCallback);
			Validator.OnBeforeCertificateProcessing += new TSBBeforeCertificateProcessingEvent(tsbBeforeCertificateProcessingEventCallback);
			Validator.OnAfterCertificateProcessing += new TSBAfterCertificateProcessingEvent(tsbAfterCertificateProcessingEventCallback);
			Validator.OnBeforeCertificateValidation += new TSBBeforeCertificateValidationEvent(tsbBeforeCertificateValidationEventCallback);
			Validator.OnAfterCertificateValidation += new TSBAfterCertificateValidationEvent(tsbAfterCertificateValidationEventCallback);
			Validator.OnCACertificateNeeded += new TSBCACertificateNeededEvent(tsbcaCertificateNeededEventCallback);
			Validator.OnCACertificateFound += new TSBCACertificateFoundEvent(tsbcaCertificateFoundEventCallback);
			Validator.OnAfterCRLUse += new TSBAfterCRLUseEvent(tsbAfterCRLUseEventCallback);
			Validator.OnAfterOCSPResponseUse += new TSBAfterOCSPResponseUseEvent(tsbAfterOCSPResponseUseEventCallback);
			Validator.OnOCSPResponseSignerValid += new TSBOCSPResponseSignerValidEvent(tsbocspResponseSignerValidEventCallback);
			Validator.OnCRLError += new TSBCertificateValidatorCRLErrorEvent(tsbCertificateValidatorCRLErrorEventCallback);
			Validator.OnOCSPError += new TSBCertificateValidatorOCSPErrorEvent(tsbCertificateValidatorOCSPErrorEventCallback);
		}

		public void Detach(TElX509CertificateValidator Validator)
		{
			// The reset happens before the null check, so even Detach(null) sets the values to 3
			// and 0.
			this.ValidityResult = 3;
			this.ReasonCode = 0;

			if (Validator == null)
			{
				return;
			}

			Validator.OnCRLNeeded -= new TSBCRLNeededEvent(tsbcrlNeededEventCallback);
			Validator.OnCRLRetrieved -= new TSBCRLRetrievedEvent(tsbcrlRetrievedEventCallback);
			Validator.OnBeforeCRLRetrieverUse -= new TSBBeforeCRLRetrieverUseEvent(tsbBeforeCRLRetrieverUseEventCallback);
			Validator.OnBeforeCertificateRetrieverUse -= new TSBBeforeCertificateRetrieverUseEvent(tsbBeforeCertificateRetrieverUseEventCallback);
			Validator.OnCACertificateRetrieved -= new TSBCACertificateRetrievedEvent(tsbcaCertificateRetrievedEventCallback);
			Validator.OnBeforeOCSPClientUse -= new TSBBeforeOCSPClientUseEvent(tsbBeforeOCSPClientUseEventCallback);
			Validator.OnBeforeCertificateProcessing -= new TSBBeforeCertificateProcessingEvent(tsbBeforeCertificateProcessingEventCallback);
			Validator.OnAfterCertificateProcessing -= new TSBAfterCertificateProcessingEvent(tsbAfterCertificateProcessingEventCallback);
			Validator.OnBeforeCertificateValidation -= new TSBBeforeCertificateValidationEvent(tsbBeforeCertificateValidationEventCallback);
			Validator.OnAfterCertificateValidation -= new TSBAfterCertificateValidationEvent(tsbAfterCertificateValidationEventCallback);
			Validator.OnCACertificateNeeded -= new TSBCACertificateNeededEvent(tsbcaCertificateNeededEventCallback);
			Validator.OnCACertificateFound -= new TSBCACertificateFoundEvent(tsbcaCertificateFoundEventCallback);
			Validator.OnAfterCRLUse -= new TSBAfterCRLUseEvent(tsbAfterCRLUseEventCallback);
			Validator.OnAfterOCSPResponseUse -= new TSBAfterOCSPResponseUseEvent(tsbAfterOCSPResponseUseEventCallback);
			Validator.OnOCSPResponseSignerValid -= new TSBOCSPResponseSignerValidEvent(tsbocspResponseSignerValidEventCallback);
			Validator.OnCRLError -= new TSBCertificateValidatorCRLErrorEvent(tsbCertificateValidatorCRLErrorEventCallback);
			Validator.OnOCSPError -= new TSBCertificateValidatorOCSPErrorEvent(tsbCertificateValidatorOCSPErrorEventCallback);
		}

		/// <summary>
		/// Set only while a callback raises a host event, and null otherwise. Read it from inside a
		/// handler.
		/// </summary>
		public TElX509Certificate ChainCurrentCert
		{
			get
			{
				return this.FChainCurrentCert;
			}
		}

		public TElX509Certificate ChainCurrentCACert
		{
			get
			{
				return this.FChainCurrentCACert;
			}
		}

		public TElAbstractCRL ChainCurrentCRL
		{
			get
			{
				return this.FChainCurrentCRL;
			}
		}

		public TElOCSPResponse ChainCurrentOCSP
		{
			get
			{
				return this.FChainCurrentOCSP;
			}
		}

		public TElX509Certificate ChainCurrentOCSPSigner
		{
			get
			{
				return this.FChainCurrentOCSPSigner;
			}
		}

		/// <summary>
		/// Certificates added here are what the certificate-needed callback returns. The store is
		/// cleared each time a TLS client is attached or detached, so entries added before that are
		/// lost.
		/// </summary>
		public TElMemoryCertStorage ClientChain
		{
			get
			{
				return this.FClientChain;
			}
		}

		/// <summary>
		/// A host handler may set this during the after-processing or after-validation progress
		/// events, and the new value is converted back and given to the validator.
		/// </summary>
		public int CertificateValidity
		{
			get
			{
				return this.ValidityResult;
			}
			set
			{
				this.ValidityResult = value;
			}
		}

		/// <summary>
		/// Changed values are passed back through NormalizeFlags in the same two after-callbacks.
		/// </summary>
		public int ValidationReason
		{
			get
			{
				return this.ReasonCode;
			}
			set
			{
				this.ReasonCode = value;
			}
		}

		/// <summary>
		/// Custom accessors keep handlers in the protected sink fields so the callbacks can invoke
		/// them directly. Removing the last handler leaves the sink null, and the related callbacks
		/// then skip the host call.
		/// </summary>
		public event ChainElementEvent ChainNeeded
		{
			add
			{
				ChainEventSink = (ChainElementEvent)Delegate.Combine(this.ChainEventSink, value);
			}
			remove
			{
				ChainEventSink = (ChainElementEvent)Delegate.Remove(this.ChainEventSink, value);
			}
		}

		/// <summary>
		/// Raised before CRL retrieval (kind 2), certificate retrieval (kind 1) and OCSP retrieval
		/// (kind 3); a reply of 2 returns a null retriever or client.
		/// </summary>
		public event ElementEventHandler RetrievalRequested
		{
			add
			{
				RetrievalEventSink = (ElementEventHandler)Delegate.Combine(this.RetrievalEventSink, value);
			}
			remove
			{
				RetrievalEventSink = (ElementEventHandler)Delegate.Remove(this.RetrievalEventSink, value);
			}
		}

		/// <summary>
		/// Receives a step name such as "CertValidationStarted" or "CRLRetrieved", the subject DNs,
		/// and a one-element reply array.
		/// </summary>
		public event ChainValidationProgressEvent ProgressChanged
		{
			add
			{
				ProgressEventSink = (ChainValidationProgressEvent)Delegate.Combine(this.ProgressEventSink, value);
			}
			remove
			{
				ProgressEventSink = (ChainValidationProgressEvent)Delegate.Remove(this.ProgressEventSink, value);
			}
		}

		/// <summary>
		/// Receives a fixed error code and a text naming the CRL or OCSP error number and its
		/// location.
		/// </summary>
		public event ErrorEventHandler ErrorRaised
		{
			add
			{
				ErrorEventSink = (ErrorEventHandler)Delegate.Combine(this.ErrorEventSink, value);
			}
			remove
			{
				ErrorEventSink = (ErrorEventHandler)Delegate.Remove(this.ErrorEventSink, value);
			}
		}

		/// <summary>
		/// Raised from HandleTlsPrepare with the host name of the TLS client.
		/// </summary>
		public event TlsHandshakeHandler TlsPrepareRequested
		{
			add
			{
				TlsPrepareSink = (TlsHandshakeHandler)Delegate.Combine(this.TlsPrepareSink, value);
			}
			remove
			{
				TlsPrepareSink = (TlsHandshakeHandler)Delegate.Remove(this.TlsPrepareSink, value);
			}
		}

		/// <summary>
		/// Raised once a retriever's TLS handshake completes, with peer address, protocol, cipher
		/// suite and session id.
		/// </summary>
		public event TlsEstablishedEventHandler TlsEstablishedRaised
		{
			add
			{
				TlsEstablishedSink = (TlsEstablishedEventHandler)Delegate.Combine(this.TlsEstablishedSink, value);
			}
			remove
			{
				TlsEstablishedSink = (TlsEstablishedEventHandler)Delegate.Remove(this.TlsEstablishedSink, value);
			}
		}

		/// <summary>
		/// Raised with the host name when a retriever's TLS connection shuts down.
		/// </summary>
		public event TlsHostEvent TlsShutdownRaised
		{
			add
			{
				TlsShutdownSink = (TlsHostEvent)Delegate.Combine(this.TlsShutdownSink, value);
			}
			remove
			{
				TlsShutdownSink = (TlsHostEvent)Delegate.Remove(this.TlsShutdownSink, value);
			}
		}

		/// <summary>
		/// Raised at most once per attached TLS client, with the host name and the CRLF-separated
		/// acceptable CA names. Fill ClientChain from here.
		/// </summary>
		public event HostCaNamesEvent ClientCertificateRequested
		{
			add
			{
				CertificateNeededSink = (HostCaNamesEvent)Delegate.Combine(this.CertificateNeededSink, value);
			}
			remove
			{
				CertificateNeededSink = (HostCaNamesEvent)Delegate.Remove(this.CertificateNeededSink, value);
			}
		}

		/// <summary>
		/// Raised before settings are applied to a retriever's TLS client; setting cancel to true
		/// skips both the settings and the TLS event hooks.
		/// </summary>
		public event SslClientHandledEvent ClientSettingsRequested
		{
			add
			{
				ClientSettingsSink = (SslClientHandledEvent)Delegate.Combine(this.ClientSettingsSink, value);
			}
			remove
			{
				ClientSettingsSink = (SslClientHandledEvent)Delegate.Remove(this.ClientSettingsSink, value);
			}
		}
	}
}
