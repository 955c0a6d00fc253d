/*
 * Connects an X.509 certificate validator, and the TLS clients of its CRL, certificate and OCSP
 * retrievers, to delegates the caller registers. AttachValidator subscribes the Handle* methods to
 * the validator's events. Before each delegate call, the validator-event handlers publish the
 * objects in play through the current-object fields, and they clear those fields in a finally
 * block. Before a retriever or OCSP client is used, its HTTP or LDAP TLS client gets the stored
 * TLS, socket and proxy settings, unless a setup delegate reports it handled that, and its TLS
 * events are routed here. Delegate decisions flow back through an action array or the validation
 * result fields. Entries found in the retrieved-data object after a delegate returns are copied
 * into the validator's CRL storage, its CA answer or its known OCSP responses.
 */
using System;
namespace sbx240K {
	/// <summary>
	/// Derives from Qf and overrides its vo. An instance is built around shared settings and a
	/// retrieved-data object, and is then attached to validators and TLS clients.
	/// </summary>
	public class ValidationEventBridge : Qf {
		/// <summary>
		/// Multicast delegates built by the Add*Handler methods. Each stays null until something is
		/// added, and every handler below checks for null before invoking.
		/// </summary>
		protected ddG resourceNeededHandler;
		protected ddr retrieverUseHandler;
		protected ddu validationEventHandler;
		protected ddX errorHandler;
		protected ddt tlsPrepareHandler;
		protected ddi tlsEstablishedHandler;
		protected ddw tlsShutdownHandler;
		protected ddB certificateRequestHandler;
		protected ddn tlsClientSetupHandler;
		/// <summary>
		/// Applied to each HTTP or LDAP TLS client before use unless the setup delegate marks it
		/// handled. vo sets them to null.
		/// </summary>
		protected @as tlsSettings;
		protected aY socketSettings;
		protected aw proxySettings;
		/// <summary>
		/// Read after delegate calls: its pK, pD and pH collections feed the CRL storage, the CA
		/// issuer search and the validator's known OCSP responses.
		/// </summary>
		protected ddp retrievedData;
		/// <summary>
		/// Validation result and details in delegate-facing form. They are loaded from the
		/// validator before processing and validation events and can be changed through the public
		/// setters during the call; the After* handlers write them back.
		/// </summary>
		protected int validationResult;
		protected int validationDetails;
		/// <summary>
		/// Non-null only while a delegate runs inside a validator handler. The GetCurrent* methods
		/// expose them.
		/// </summary>
		protected SBX509.TElX509Certificate currentCertificate;
		protected SBX509.TElX509Certificate currentCACertificate;
		protected SBCRL.TElAbstractCRL currentCRL;
		protected SBOCSPClient.TElOCSPResponse currentOCSPResponse;
		protected SBX509.TElX509Certificate currentOCSPSigner;
		/// <summary>
		/// One reusable certificate owned by this object. HandleCACertificateNeeded clones the
		/// matching issuer into it and returns this same instance, so each new match overwrites the
		/// previous one.
		/// </summary>
		protected SBX509.TElX509Certificate foundCACertificate;
		protected SBCustomCertStorage.TElMemoryCertStorage clientCertificates;
		/// <summary>
		/// A value of -1 means the certificate request delegate has not yet been consulted for the
		/// current TLS client. A value of 0 or more is the position of the next certificate in
		/// clientCertificates to hand out.
		/// </summary>
		protected int clientCertificateIndex;
		
		/// <summary>
		/// Sets all five current-object fields at once. Handlers call it with their arguments
		/// before a delegate and with all nulls in finally, so a delegate that throws leaves no
		/// stale objects behind.
		/// </summary>
		protected void SetCurrentObjects(SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, SBCRL.TElAbstractCRL crl, SBOCSPClient.TElOCSPResponse ocspResponse, SBX509.TElX509Certificate ocspSigner) {
			currentCertificate = certificate;
			currentCACertificate = caCertificate;
			currentCRL = crl;
			currentOCSPResponse = ocspResponse;
			currentOCSPSigner = ocspSigner;
		}
		
		/// <summary>
		/// Answers the validator's request for CRLs. A null storage is replaced with a new memory
		/// CRL storage even when no delegate is registered, so the validator gets a non-null
		/// storage back through the ref parameter.
		/// </summary>
		protected void HandleCRLNeeded(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, ref SBCRLStorage.TElCustomCRLStorage crls) {
			ValidationEventBridge self = this;
			if (crls == null) crls = new SBCRLStorage.TElMemoryCRLStorage();
			if ((object)resourceNeededHandler != null) {
				self.SetCurrentObjects(certificate, caCertificate, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				try {
					// Passes 2 as the first argument, the same value HandleBeforeCRLRetrieverUse
					// passes to the retriever delegate.
					resourceNeededHandler.Invoke(2, dda.W(certificate), dda.W(caCertificate));
					// The conditional is true only when retrievedData and its pK collection exist
					// and the collection holds at least one entry. In that case the collection and
					// the storage go to dfY.b.
					if (!((retrievedData != null) && (retrievedData.pK() != null)) ? false : retrievedData.pK().get_Count() > 0) dfY.b(retrievedData.pK(), crls, false);
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
			}
		}
		
		/// <summary>
		/// Sets caCertificate to null first, so the validator receives null unless a delegate is
		/// registered and a matching issuer turns up.
		/// </summary>
		protected void HandleCACertificateNeeded(object sender, SBX509.TElX509Certificate certificate, ref SBX509.TElX509Certificate caCertificate) {
			ValidationEventBridge self = this;
			caCertificate = null;
			if ((object)resourceNeededHandler != null) {
				self.SetCurrentObjects(certificate, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				try {
					// Passes 1 with an empty second argument, since no CA certificate is known
					// yet.
					resourceNeededHandler.Invoke(1, dda.W(certificate), "");
					if ((retrievedData != null) && (!(retrievedData.pD() == null))) {
						int last = retrievedData.pD().get_Count() - 1;
						int index = 0;
						// Indices run from 0 to Count - 1. last is raised by one so the do-while
						// stops when index reaches Count. With Count 3 it visits 0, 1 and 2; with
						// Count 0 the if skips the loop.
						if (index <= last) {
							last++;
							do {
								// The first entry whose certificate is an issuer of the
								// certificate being checked wins, and later entries are not
								// examined.
								if (SBCustomCertStorage.__Global.IsIssuerCertificate(certificate, retrievedData.pD().E(index).fL(), true)) {
									// Clones the entry into the bridge-owned foundCACertificate
									// instead of handing the validator the entry's own object.
									retrievedData.pD().E(index).fL().Clone(foundCACertificate, false);
									caCertificate = foundCACertificate;
									break;
								}
								index++;
							}
							 while (index != last);
						}
					}
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
			}
		}
		
		/// <summary>
		/// Runs before the validator uses a CRL retriever. It first prepares the TLS client of an
		/// HTTP or LDAP retriever, then lets the retriever delegate act and possibly cancel the
		/// retriever.
		/// </summary>
		protected void HandleBeforeCRLRetrieverUse(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, SBX509Ext.TSBGeneralName location, string locationText, ref SBCRLStorage.TElCustomCRLRetriever retriever) {
			ValidationEventBridge self = this;
			SBHTTPSClient.TElHTTPSClient httpClient;
			bool handled;
			// The HTTP case is tried first. A retriever that is neither HTTP nor LDAP, or has no
			// client, gets no TLS setup but still reaches the delegate step below.
			if ((((retriever as SBHTTPCRL.TElHTTPCRLRetriever) != null) && (!((retriever as SBHTTPCRL.TElHTTPCRLRetriever).HTTPClient == null)))) {
				httpClient = (retriever as SBHTTPCRL.TElHTTPCRLRetriever).HTTPClient;
				handled = false;
				// The setup delegate receives the client and can set handled to true to take over
				// configuration. When delegates are combined, each sees the handled value left by
				// the one before it.
				if ((object)tlsClientSetupHandler != null) tlsClientSetupHandler.Invoke(httpClient, ref handled);
				if (!handled) {
					// Applies the stored TLS, socket and proxy settings and then routes the
					// client's TLS events here. AttachTLSClient also empties any client
					// certificates gathered for an earlier client.
					LY.m(httpClient, tlsSettings, socketSettings, proxySettings);
					self.AttachTLSClient((SBSimpleSSL.TElCustomSimpleSSLClient)httpClient);
				}
			}
			 else if ((((retriever as SBLDAPCRL.TElLDAPCRLRetriever) != null) && (!((retriever as SBLDAPCRL.TElLDAPCRLRetriever).LDAPSClient == null)))) {
				SBSimpleSSL.TElCustomSimpleSSLClient ldapClient = (retriever as SBLDAPCRL.TElLDAPCRLRetriever).LDAPSClient;
				handled = false;
				if ((object)tlsClientSetupHandler != null) tlsClientSetupHandler.Invoke(ldapClient, ref handled);
				if (!handled) {
					// The LDAPS client goes through dfC.W instead of LY.m, with the same three
					// settings objects.
					dfC.W(ldapClient, tlsSettings, socketSettings, proxySettings);
					self.AttachTLSClient(ldapClient);
				}
			}
			// Needs both a delegate and a retriever; a null retriever skips the delegate entirely.
			if (((object)retrieverUseHandler != null) && (retriever != null)) {
				self.SetCurrentObjects(certificate, caCertificate, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				try {
					int countBefore;
					// Comparing the pK count before and after the delegate shows whether the
					// delegate changed the collection. A missing retrievedData or collection
					// counts as 0.
					if ((retrievedData != null) && (!(retrievedData.pK() == null))) countBefore = retrievedData.pK().get_Count();
					else countBefore = 0;
					int[] action = Qe.vX(0);
					retrieverUseHandler.Invoke(2, dda.W(certificate), dda.W(caCertificate), locationText, action);
					int countAfter;
					if ((retrievedData != null) && (!(retrievedData.pK() == null))) countAfter = retrievedData.pK().get_Count();
					else countAfter = 0;
					// pY runs only when the count changed and is not zero. Going from 0 to 2
					// triggers it; 2 to 2 and 2 to 0 do not.
					if ((retrievedData != null) && (!(countAfter == countBefore)) && (!(countAfter == 0))) retrievedData.pY();
					int result = Qe.vt(action);
					// An action of 2 replaces the retriever with null through the ref parameter.
					// Any other value leaves the validator's retriever in place.
					if (result == 2) retriever = null;
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
			}
		}
		
		/// <summary>
		/// Follows HandleBeforeCRLRetrieverUse for certificate retrievers, passing 1, an empty CA
		/// argument, and the pD collection in place of pK.
		/// </summary>
		protected void HandleBeforeCertificateRetrieverUse(object sender, SBX509.TElX509Certificate certificate, SBX509Ext.TSBGeneralName location, string locationText, ref SBCertRetriever.TElCustomCertificateRetriever retriever) {
			ValidationEventBridge self = this;
			SBHTTPSClient.TElHTTPSClient httpClient;
			bool handled;
			if ((((retriever as SBHTTPCertRetriever.TElHTTPCertificateRetriever) != null) && (!((retriever as SBHTTPCertRetriever.TElHTTPCertificateRetriever).HTTPClient == null)))) {
				httpClient = (retriever as SBHTTPCertRetriever.TElHTTPCertificateRetriever).HTTPClient;
				handled = false;
				if ((object)tlsClientSetupHandler != null) tlsClientSetupHandler.Invoke(httpClient, ref handled);
				if (!handled) {
					LY.m(httpClient, tlsSettings, socketSettings, proxySettings);
					self.AttachTLSClient((SBSimpleSSL.TElCustomSimpleSSLClient)httpClient);
				}
			}
			 else if ((((retriever as SBLDAPCertRetriever.TElLDAPCertificateRetriever) != null) && (!((retriever as SBLDAPCertRetriever.TElLDAPCertificateRetriever).LDAPSClient == null)))) {
				SBSimpleSSL.TElCustomSimpleSSLClient ldapClient = (retriever as SBLDAPCertRetriever.TElLDAPCertificateRetriever).LDAPSClient;
				handled = false;
				if ((object)tlsClientSetupHandler != null) tlsClientSetupHandler.Invoke(ldapClient, ref handled);
				if (!handled) {
					dfC.W(ldapClient, tlsSettings, socketSettings, proxySettings);
					self.AttachTLSClient(ldapClient);
				}
			}
			if (((object)retrieverUseHandler != null) && (retriever != null)) {
				self.SetCurrentObjects(certificate, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				try {
					int countBefore;
					if ((retrievedData != null) && (!(retrievedData.pD() == null))) countBefore = retrievedData.pD().get_Count();
					else countBefore = 0;
					int[] action = Qe.vX(0);
					retrieverUseHandler.Invoke(1, dda.W(certificate), "", locationText, action);
					int countAfter;
					if ((retrievedData != null) && (!(retrievedData.pD() == null))) countAfter = retrievedData.pD().get_Count();
					else countAfter = 0;
					// pC is called under the same changed-and-non-zero rule that gates pY in the
					// CRL path.
					if ((retrievedData != null) && (!(countAfter == countBefore)) && (!(countAfter == 0))) retrievedData.pC();
					int result = Qe.vt(action);
					if (result == 2) retriever = null;
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
			}
		}
		
		/// <summary>
		/// Follows the same pattern for OCSP clients. Only HTTP OCSP clients get TLS setup, since
		/// there is no LDAP branch here.
		/// </summary>
		protected void HandleBeforeOCSPClientUse(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, string locationText, ref SBOCSPClient.TElOCSPClient client) {
			ValidationEventBridge self = this;
			if ((((client as SBHTTPOCSPClient.TElHTTPOCSPClient) != null) && (!((client as SBHTTPOCSPClient.TElHTTPOCSPClient).HTTPClient == null)))) {
				SBHTTPSClient.TElHTTPSClient httpClient = (client as SBHTTPOCSPClient.TElHTTPOCSPClient).HTTPClient;
				bool handled = false;
				if ((object)tlsClientSetupHandler != null) tlsClientSetupHandler.Invoke(httpClient, ref handled);
				if (!handled) {
					LY.m(httpClient, tlsSettings, socketSettings, proxySettings);
					self.AttachTLSClient((SBSimpleSSL.TElCustomSimpleSSLClient)httpClient);
				}
			}
			if (((object)retrieverUseHandler != null) && (client != null)) {
				self.SetCurrentObjects(certificate, caCertificate, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				try {
					int countBefore;
					if ((retrievedData != null) && (!(retrievedData.pH() == null))) countBefore = retrievedData.pH().get_Count();
					else countBefore = 0;
					int[] action = Qe.vX(0);
					// Passes 3 here, where the CRL and certificate paths pass 2 and 1.
					retrieverUseHandler.Invoke(3, dda.W(certificate), dda.W(caCertificate), locationText, action);
					int countAfter;
					if ((retrievedData != null) && (!(retrievedData.pH() == null))) countAfter = retrievedData.pH().get_Count();
					else countAfter = 0;
					int last, index;
					// When the pH count changed and is non-zero, the C value of every entry goes
					// to the validator's AddKnownOCSPResponses, including entries present before
					// the delegate ran. Going from 1 to 3 entries adds indices 0, 1 and 2.
					if ((retrievedData != null) && (!(countAfter == countBefore)) && (!(countAfter == 0))) {
						last = retrievedData.pH().get_Count() - 1;
						index = 0;
						if (index <= last) {
							last++;
							do {
								(sender as SBCertValidator.TElX509CertificateValidator).AddKnownOCSPResponses(retrievedData.pH().b(index).C);
								index++;
							}
							 while (index != last);
						}
					}
					int result = Qe.vt(action);
					// An action of 2 replaces the OCSP client with null through the ref parameter.
					if (result == 2) client = null;
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
			}
		}
		
		/// <summary>
		/// Lets the delegate overrule the validator's verdict on a certificate after processing.
		/// Nothing changes when no validation delegate is registered.
		/// </summary>
		protected void HandleAfterCertificateProcessing(object sender, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason, ref bool doContinue) {
			ValidationEventBridge self = this;
			if ((object)this.validationEventHandler != null) {
				int[] action = Qe.vX(0);
				// Converts validity and reason into the fields before the call, so a delegate can
				// read or replace them through the public getters and setters while it runs.
				this.validationResult = dda.h(validity);
				validationDetails = dda.V(reason);
				self.SetCurrentObjects(certificate, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				try {
					this.validationEventHandler.Invoke("CertProcessingCompleted", dda.W(certificate), "", action);
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
				int result = Qe.vt(action);
				// Whatever the fields hold after the delegate is converted back and overwrites
				// validity and reason, even if the delegate left them as they were.
				validity = dda.k(this.validationResult);
				reason = dda.R(validationDetails);
				// Action 1 forces continuation and 2 stops it. 0 or any other value keeps the
				// validator's doContinue.
				if (result == 1) doContinue = true;
				else if (result == 2) doContinue = false;
			}
		}
		
		/// <summary>
		/// Works like HandleAfterCertificateProcessing for the validation step, additionally
		/// publishing the CA certificate and passing it to the delegate.
		/// </summary>
		protected void HandleAfterCertificateValidation(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, ref SBX509.TSBCertificateValidity validity, ref int reason, ref bool doContinue) {
			ValidationEventBridge self = this;
			if ((object)this.validationEventHandler != null) {
				int[] action = Qe.vX(0);
				this.validationResult = dda.h(validity);
				validationDetails = dda.V(reason);
				self.SetCurrentObjects(certificate, caCertificate, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				try {
					this.validationEventHandler.Invoke("CertValidationCompleted", dda.W(certificate), dda.W(caCertificate), action);
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
				int result = Qe.vt(action);
				validity = dda.k(this.validationResult);
				reason = dda.R(validationDetails);
				if (result == 1) doContinue = true;
				else if (result == 2) doContinue = false;
			}
		}
		
		/// <summary>
		/// Hands client certificates to a TLS client, one per call. On the first call after
		/// AttachTLSClient (index -1), if a request delegate is registered, it gathers the
		/// acceptable CA names and asks the delegate, which can fill the storage returned by
		/// GetClientCertificates.
		/// </summary>
		protected void HandleCertificateNeededEx(object sender, ref SBX509.TElX509Certificate certificate) {
			// certificate starts as null, so an empty or exhausted storage answers with no
			// certificate.
			certificate = null;if ((clientCertificateIndex < 0) && (certificateRequestHandler != null)) {
				string remoteAddress = dfm.XK.gz().W(sender);
				string caNames = "";
				// The loop covers 0 to AcceptableCACount - 1 with the same raised-bound do-while.
				// With no acceptable CAs, caNames stays empty.
				int last = (sender as SBSimpleSSL.TElCustomSimpleSSLClient).Extensions.AcceptableCACount - 1;
				int index = 0;
				if (index <= last) {
					last++;
					do {
						// Each DN string is followed by a carriage return and line feed, so two
						// CAs give two lines, each ending in that pair.
						caNames = caNames + (sender as SBSimpleSSL.TElCustomSimpleSSLClient).Extensions[index].SaveToDNString() + "\r\n";
						index++;
					}
					 while (index != last);
				}
				certificateRequestHandler.Invoke(remoteAddress, caNames);
				// Setting the index to 0 means the delegate is asked once per attached client, not
				// on later calls for the same client.
				clientCertificateIndex = 0;
			}
			// Without a request delegate the index still moves off -1, so certificates already in
			// the storage are handed out.
			if (clientCertificateIndex < 0) clientCertificateIndex = 0;
			// Example: with 2 certificates stored, the first call returns index 0 and the second
			// index 1. The third returns null because the index has reached Count.
			if (clientCertificateIndex < clientCertificates.Count) {
				certificate = clientCertificates[clientCertificateIndex];
				clientCertificateIndex++;
			}
		}
		
		/// <summary>
		/// Passes the remote address obtained from the sender via dfm.XK.gz().W to the prepare
		/// delegate.
		/// </summary>
		protected void HandleTLSPrepare(object sender) {
			if ((object)this.tlsPrepareHandler != null) {
				string remoteAddress = dfm.XK.gz().W(sender);
				bool[] abort = Qe.vq(false);
				this.tlsPrepareHandler.Invoke(remoteAddress, abort);
			}
		}
		
		/// <summary>
		/// Fills a new dfH from the sender through dfm.XK.gz().d and passes four of its fields to
		/// the delegate. The finally step hands the dfH to Qe.G even if filling it or the delegate
		/// throws.
		/// </summary>
		protected void HandleTLSEstablished(object sender) {
			if ((object)tlsEstablishedHandler != null) {
				dfH info = new dfH();
				try {
					dfm.XK.gz().d(sender, info);
					bool[] abort = Qe.vq(false);
					tlsEstablishedHandler.Invoke(info.q, info.J, info.x, info.l, abort);
				} finally {
					object disposable = info;
					Qe.G(ref disposable);
					info = (dfH)disposable;
				}
			}
		}
		
		/// <summary>
		/// Passes the sender's remote address, obtained the same way as in HandleTLSPrepare, to the
		/// shutdown delegate.
		/// </summary>
		protected void HandleTLSShutdown(object sender) {
			if ((object)tlsShutdownHandler != null) {
				string remoteAddress = dfm.XK.gz().W(sender);
				tlsShutdownHandler.Invoke(remoteAddress);
			}
		}
		
		/// <summary>
		/// Publishes the certificate, CA certificate and CRL as current objects for the
		/// CRLRetrieved delegate call.
		/// </summary>
		protected void HandleCRLRetrieved(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, SBX509Ext.TSBGeneralName location, string locationText, SBCRL.TElAbstractCRL crl) {
			ValidationEventBridge self = this;
			if ((object)this.validationEventHandler != null) {
				self.SetCurrentObjects(certificate, caCertificate, crl, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				try {
					int[] action = Qe.vX(0);
					this.validationEventHandler.Invoke("CRLRetrieved", dda.W(certificate), dda.W(caCertificate), action);
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
			}
		}
		
		/// <summary>
		/// Puts the retrieved certificate in the CA slot, so GetCurrentCACertificate returns it
		/// during CertRetrieved.
		/// </summary>
		protected void HandleCACertificateRetrieved(object sender, SBX509.TElX509Certificate certificate, SBX509Ext.TSBGeneralName location, string locationText, SBX509.TElX509Certificate caCertificate) {
			ValidationEventBridge self = this;
			if ((object)this.validationEventHandler != null) {
				self.SetCurrentObjects(certificate, caCertificate, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				try {
					int[] action = Qe.vX(0);
					this.validationEventHandler.Invoke("CertRetrieved", dda.W(certificate), dda.W(caCertificate), action);
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
			}
		}
		
		/// <summary>
		/// Loads validity and reason into the fields so the delegate can read them during
		/// CertProcessingStarted. Unlike the After* handlers, nothing is written back to the
		/// validator.
		/// </summary>
		protected void HandleBeforeCertificateProcessing(object sender, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason) {
			ValidationEventBridge self = this;
			if ((object)this.validationEventHandler != null) {
				self.SetCurrentObjects(certificate, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				try {
					int[] action = Qe.vX(0);
					this.validationResult = dda.h(validity);
					validationDetails = dda.V(reason);
					this.validationEventHandler.Invoke("CertProcessingStarted", dda.W(certificate), "", action);
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
			}
		}
		
		/// <summary>
		/// Publishes the certificate and its CA for the CertValidationStarted delegate call.
		/// </summary>
		protected void HandleBeforeCertificateValidation(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate) {
			ValidationEventBridge self = this;
			if ((object)this.validationEventHandler != null) {
				self.SetCurrentObjects(certificate, caCertificate, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				try {
					int[] action = Qe.vX(0);
					this.validationEventHandler.Invoke("CertValidationStarted", dda.W(certificate), dda.W(caCertificate), action);
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
			}
		}
		
		/// <summary>
		/// Decides whether the validator uses a located CA certificate. Without a delegate the
		/// answer is true. With one, action 1 or 2 forces true or false, and any other value keeps
		/// the incoming useCertificate.
		/// </summary>
		protected void HandleCACertificateFound(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, bool trusted, ref bool useCertificate) {
			ValidationEventBridge self = this;
			if ((object)this.validationEventHandler != null) {
				self.SetCurrentObjects(certificate, caCertificate, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				try {
					int[] action = Qe.vX(0);
					this.validationEventHandler.Invoke("CACertLocated", dda.W(certificate), dda.W(caCertificate), action);
					int result = Qe.vt(action);
					if (result == 1) useCertificate = true;
					else if (result == 2) useCertificate = false;
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
			}
			 else useCertificate = true;
		}
		
		/// <summary>
		/// Publishes the CRL alongside both certificates for the CRLCheckCompleted delegate call.
		/// </summary>
		protected void HandleAfterCRLUse(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, SBCRL.TElAbstractCRL crl) {
			ValidationEventBridge self = this;
			if ((object)this.validationEventHandler != null) {
				self.SetCurrentObjects(certificate, caCertificate, crl, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				try {
					int[] action = Qe.vX(0);
					this.validationEventHandler.Invoke("CRLCheckCompleted", dda.W(certificate), dda.W(caCertificate), action);
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
			}
		}
		
		/// <summary>
		/// Puts the OCSP response in the current-response slot, so GetCurrentOCSPResponse returns
		/// it during OCSPCheckCompleted.
		/// </summary>
		protected void HandleAfterOCSPResponseUse(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, SBOCSPClient.TElOCSPResponse response) {
			ValidationEventBridge self = this;
			if ((object)this.validationEventHandler != null) {
				self.SetCurrentObjects(certificate, caCertificate, (SBCRL.TElAbstractCRL)null, response, (SBX509.TElX509Certificate)null);
				try {
					int[] action = Qe.vX(0);
					this.validationEventHandler.Invoke("OCSPCheckCompleted", dda.W(certificate), dda.W(caCertificate), action);
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
			}
		}
		
		/// <summary>
		/// Decides whether a non-compliant OCSP signer is accepted. Without a delegate, the
		/// validator's IgnoreBadOCSPChains setting is the answer.
		/// </summary>
		protected void HandleOCSPResponseSignerValid(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, SBOCSPClient.TElOCSPResponse response, SBX509.TElX509Certificate signer, ref bool signerValid) {
			ValidationEventBridge self = this;
			if ((object)this.validationEventHandler != null) {
				self.SetCurrentObjects(certificate, caCertificate, (SBCRL.TElAbstractCRL)null, response, signer);
				try {
					int[] action;
					// The action starts at 1 when IgnoreBadOCSPChains is set, so a delegate that
					// leaves it alone yields signerValid true. A start of 0 left unchanged keeps
					// signerValid as the validator passed it.
					if ((sender as SBCertValidator.TElX509CertificateValidator).IgnoreBadOCSPChains) action = Qe.vX(1);
					else action = Qe.vX(0);
					this.validationEventHandler.Invoke("NonCompliantOCSPIssuer", dda.W(certificate), dda.W(caCertificate), action);
					int result = Qe.vt(action);
					if (result == 1) signerValid = true;
					else if (result == 2) signerValid = false;
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
			}
			 else signerValid = (sender as SBCertValidator.TElX509CertificateValidator).IgnoreBadOCSPChains;
		}
		
		/// <summary>
		/// Reports CRL errors to the error delegate. Without a delegate nothing happens, including
		/// the logging below.
		/// </summary>
		protected void HandleCRLError(object sender, SBX509.TElX509Certificate certificate, string location, SBCRLStorage.TElCustomCRLRetriever retriever, int errorCode) {
			ValidationEventBridge self = this;
			if ((object)errorHandler != null) {
				// For error code 1003 with an HTTP retriever, the HTTP status code and reason
				// phrase are added to the validator's internal log before the delegate runs.
				if (errorCode == 1003) {
					SBCertValidator.TElX509CertificateValidator validator = (SBCertValidator.TElX509CertificateValidator)sender;
					if ((retriever as SBHTTPCRL.TElHTTPCRLRetriever) != null) validator.InternalLogger.AddLogEntry("HTTP CRL retriever status code: " + SBStrUtils.__Global.IntToStr((retriever as SBHTTPCRL.TElHTTPCRLRetriever).HTTPClient.ServerStatusCode) + ", reason: " + (retriever as SBHTTPCRL.TElHTTPCRLRetriever).HTTPClient.ServerReasonPhrase);
				}
				self.SetCurrentObjects(certificate, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				try {
					// Example: error code 1003 at location L gives the message "CRL error 1003
					// (location: L)".
					errorHandler.Invoke(28311556, "CRL error " + SBStrUtils.__Global.IntToStr(errorCode) + " (location: " + location + ")");
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
			}
		}
		
		/// <summary>
		/// Follows the HandleCRLError flow for OCSP. Code 2003 triggers the HTTP status logging,
		/// and its own error number goes to the delegate.
		/// </summary>
		protected void HandleOCSPError(object sender, SBX509.TElX509Certificate certificate, string location, SBOCSPClient.TElOCSPClient client, int errorCode) {
			ValidationEventBridge self = this;
			if ((object)errorHandler != null) {
				if (errorCode == 2003) {
					SBCertValidator.TElX509CertificateValidator validator = (SBCertValidator.TElX509CertificateValidator)sender;
					if ((client as SBHTTPOCSPClient.TElHTTPOCSPClient) != null) validator.InternalLogger.AddLogEntry("HTTP OCSP client status code: " + SBStrUtils.__Global.IntToStr((client as SBHTTPOCSPClient.TElHTTPOCSPClient).HTTPClient.ServerStatusCode) + ", reason: " + (client as SBHTTPOCSPClient.TElHTTPOCSPClient).HTTPClient.ServerReasonPhrase);
				}
				self.SetCurrentObjects(certificate, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				try {
					errorHandler.Invoke(28311557, "OCSP error " + SBStrUtils.__Global.IntToStr(errorCode) + " (location: " + location + ")");
				} finally {
					self.SetCurrentObjects((SBX509.TElX509Certificate)null, (SBX509.TElX509Certificate)null, (SBCRL.TElAbstractCRL)null, (SBOCSPClient.TElOCSPResponse)null, (SBX509.TElX509Certificate)null);
				}
			}
		}
		
		/// <summary>
		/// Removes this object's four TLS handlers from the client. AttachTLSClient calls it first
		/// so that repeated attachment does not stack duplicate subscriptions.
		/// </summary>
		protected void DetachTLSClient(SBSimpleSSL.TElCustomSimpleSSLClient client) {
			client.OnTLSPrepare -= new SBSSLClient.TSBTLSPrepareEvent(this.HandleTLSPrepare);
			client.OnTLSEstablished -= new SBSSLClient.TSBTLSEstablishedEvent(HandleTLSEstablished);
			client.OnTLSShutdown -= new SBSSLClient.TSBTLSShutdownEvent(this.HandleTLSShutdown);
			client.OnCertificateNeededEx -= new SBSSLClient.TSBCertificateNeededExEvent(HandleCertificateNeededEx);
			// Emptying the storage and setting the index to -1 makes the next certificate request
			// consult the request delegate again.
			clientCertificates.Clear();
			clientCertificateIndex = -1;
		}
		
		/// <summary>
		/// Runs for every retriever or OCSP client that gets default TLS setup, so each use starts
		/// with an empty client-certificate storage.
		/// </summary>
		protected void AttachTLSClient(SBSimpleSSL.TElCustomSimpleSSLClient client) {
			ValidationEventBridge self = this;
			self.DetachTLSClient(client);
			client.OnTLSPrepare += new SBSSLClient.TSBTLSPrepareEvent(this.HandleTLSPrepare);
			client.OnTLSEstablished += new SBSSLClient.TSBTLSEstablishedEvent(HandleTLSEstablished);
			client.OnTLSShutdown += new SBSSLClient.TSBTLSShutdownEvent(this.HandleTLSShutdown);
			client.OnCertificateNeededEx += new SBSSLClient.TSBCertificateNeededExEvent(HandleCertificateNeededEx);
			clientCertificates.Clear();
			clientCertificateIndex = -1;
		}
		
		/// <summary>
		/// Keeps the settings and retrievedData references as given. Only foundCACertificate and
		/// clientCertificates are created here and owned by this object. clientCertificateIndex
		/// keeps its default 0 until AttachTLSClient sets it to -1.
		/// </summary>
		public ValidationEventBridge(@as tlsSettings, aY socketSettings, aw proxySettings, ddp retrievedData)
			: base(){
			this.tlsSettings = tlsSettings;
			this.socketSettings = socketSettings;
			this.proxySettings = proxySettings;
			this.retrievedData = retrievedData;
			this.validationResult = 0;
			validationDetails = 0;
			currentCertificate = null;
			currentCACertificate = null;
			currentCRL = null;
			currentOCSPResponse = null;
			currentOCSPSigner = null;
			foundCACertificate = new SBX509.TElX509Certificate(null);
			clientCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
		}
		
		/// <summary>
		/// Drops the settings references, then passes each object the constructor created to Qe.G
		/// by reference and keeps what it leaves in the field, before calling the base vo.
		/// </summary>
		public override void vo() {
			tlsSettings = null;
			socketSettings = null;
			proxySettings = null;
			object disposable = foundCACertificate;
			Qe.G(ref disposable);
			foundCACertificate = (SBX509.TElX509Certificate)disposable;
			disposable = clientCertificates;
			Qe.G(ref disposable);
			clientCertificates = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
			base.vo();
		}
		
		/// <summary>
		/// Subscribes all seventeen handlers to the validator. A null validator is ignored, and
		/// detaching first keeps a second attach from subscribing twice.
		/// </summary>
		public void AttachValidator(SBCertValidator.TElX509CertificateValidator validator) {
			ValidationEventBridge self = this;
			if (validator == null) return ;
			self.DetachValidator(validator);
			validator.OnCRLNeeded += new SBCertValidator.TSBCRLNeededEvent(HandleCRLNeeded);
			validator.OnCRLRetrieved += new SBCertValidator.TSBCRLRetrievedEvent(HandleCRLRetrieved);
			validator.OnBeforeCRLRetrieverUse += new SBCertValidator.TSBBeforeCRLRetrieverUseEvent(HandleBeforeCRLRetrieverUse);
			validator.OnBeforeCertificateRetrieverUse += new SBCertValidator.TSBBeforeCertificateRetrieverUseEvent(HandleBeforeCertificateRetrieverUse);
			validator.OnCACertificateRetrieved += new SBCertValidator.TSBCACertificateRetrievedEvent(HandleCACertificateRetrieved);
			validator.OnBeforeOCSPClientUse += new SBCertValidator.TSBBeforeOCSPClientUseEvent(this.HandleBeforeOCSPClientUse);
			validator.OnBeforeCertificateProcessing += new SBCertValidator.TSBBeforeCertificateProcessingEvent(HandleBeforeCertificateProcessing);
			validator.OnAfterCertificateProcessing += new SBCertValidator.TSBAfterCertificateProcessingEvent(this.HandleAfterCertificateProcessing);
			validator.OnBeforeCertificateValidation += new SBCertValidator.TSBBeforeCertificateValidationEvent(HandleBeforeCertificateValidation);
			validator.OnAfterCertificateValidation += new SBCertValidator.TSBAfterCertificateValidationEvent(HandleAfterCertificateValidation);
			validator.OnCACertificateNeeded += new SBCertValidator.TSBCACertificateNeededEvent(this.HandleCACertificateNeeded);
			validator.OnCACertificateFound += new SBCertValidator.TSBCACertificateFoundEvent(this.HandleCACertificateFound);
			validator.OnAfterCRLUse += new SBCertValidator.TSBAfterCRLUseEvent(HandleAfterCRLUse);
			validator.OnAfterOCSPResponseUse += new SBCertValidator.TSBAfterOCSPResponseUseEvent(this.HandleAfterOCSPResponseUse);
			validator.OnOCSPResponseSignerValid += new SBCertValidator.TSBOCSPResponseSignerValidEvent(HandleOCSPResponseSignerValid);
			validator.OnCRLError += new SBCertValidator.TSBCertificateValidatorCRLErrorEvent(HandleCRLError);
			validator.OnOCSPError += new SBCertValidator.TSBCertificateValidatorOCSPErrorEvent(HandleOCSPError);
		}
		
		/// <summary>
		/// Resets validationResult to 3 and details to 0 before the null check, so even a call with
		/// null resets them. Because AttachValidator calls this method, every attach resets them
		/// too.
		/// </summary>
		public void DetachValidator(SBCertValidator.TElX509CertificateValidator validator) {
			this.validationResult = 3;
			validationDetails = 0;
			if (validator == null) return ;
			validator.OnCRLNeeded -= new SBCertValidator.TSBCRLNeededEvent(HandleCRLNeeded);
			validator.OnCRLRetrieved -= new SBCertValidator.TSBCRLRetrievedEvent(HandleCRLRetrieved);
			validator.OnBeforeCRLRetrieverUse -= new SBCertValidator.TSBBeforeCRLRetrieverUseEvent(HandleBeforeCRLRetrieverUse);
			validator.OnBeforeCertificateRetrieverUse -= new SBCertValidator.TSBBeforeCertificateRetrieverUseEvent(HandleBeforeCertificateRetrieverUse);
			validator.OnCACertificateRetrieved -= new SBCertValidator.TSBCACertificateRetrievedEvent(HandleCACertificateRetrieved);
			validator.OnBeforeOCSPClientUse -= new SBCertValidator.TSBBeforeOCSPClientUseEvent(this.HandleBeforeOCSPClientUse);
			validator.OnBeforeCertificateProcessing -= new SBCertValidator.TSBBeforeCertificateProcessingEvent(HandleBeforeCertificateProcessing);
			validator.OnAfterCertificateProcessing -= new SBCertValidator.TSBAfterCertificateProcessingEvent(this.HandleAfterCertificateProcessing);
			validator.OnBeforeCertificateValidation -= new SBCertValidator.TSBBeforeCertificateValidationEvent(HandleBeforeCertificateValidation);
			validator.OnAfterCertificateValidation -= new SBCertValidator.TSBAfterCertificateValidationEvent(HandleAfterCertificateValidation);
			validator.OnCACertificateNeeded -= new SBCertValidator.TSBCACertificateNeededEvent(this.HandleCACertificateNeeded);
			validator.OnCACertificateFound -= new SBCertValidator.TSBCACertificateFoundEvent(this.HandleCACertificateFound);
			validator.OnAfterCRLUse -= new SBCertValidator.TSBAfterCRLUseEvent(HandleAfterCRLUse);
			validator.OnAfterOCSPResponseUse -= new SBCertValidator.TSBAfterOCSPResponseUseEvent(this.HandleAfterOCSPResponseUse);
			validator.OnOCSPResponseSignerValid -= new SBCertValidator.TSBOCSPResponseSignerValidEvent(HandleOCSPResponseSignerValid);
			validator.OnCRLError -= new SBCertValidator.TSBCertificateValidatorCRLErrorEvent(HandleCRLError);
			validator.OnOCSPError -= new SBCertValidator.TSBCertificateValidatorOCSPErrorEvent(HandleOCSPError);
		}
		
		/// <summary>
		/// Returns the certificate published by the handler that is running a delegate, or null
		/// outside such a call.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
public SBX509.TElX509Certificate GetCurrentCertificate() {
			return currentCertificate;
		}
		
		/// <summary>
		/// Holds the issuer or retrieved CA certificate only during delegate calls that pass one;
		/// otherwise null.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
public SBX509.TElX509Certificate GetCurrentCACertificate() {
			return currentCACertificate;
		}
		
		/// <summary>
		/// Non-null only during the CRLRetrieved and CRLCheckCompleted delegate calls.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
public SBCRL.TElAbstractCRL GetCurrentCRL() {
			return currentCRL;
		}
		
		/// <summary>
		/// Non-null only during the OCSPCheckCompleted and NonCompliantOCSPIssuer delegate calls.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
public SBOCSPClient.TElOCSPResponse GetCurrentOCSPResponse() {
			return currentOCSPResponse;
		}
		
		/// <summary>
		/// Non-null only during the NonCompliantOCSPIssuer delegate call.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
public SBX509.TElX509Certificate GetCurrentOCSPSigner() {
			return currentOCSPSigner;
		}
		
		/// <summary>
		/// Returns the bridge-owned storage itself, so certificate-request code can add the
		/// certificates HandleCertificateNeededEx will hand out. AttachTLSClient and
		/// DetachTLSClient empty it.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
public SBCustomCertStorage.TElMemoryCertStorage GetClientCertificates() {
			return clientCertificates;
		}
		
		/// <summary>
		/// Meaningful to a delegate during validator events: the processing and validation handlers
		/// load it, and the After* handlers convert whatever it holds back into the validator's
		/// validity.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
public int GetValidationResult() {
			return this.validationResult;
		}
		
		/// <summary>
		/// A value set here during an After* delegate call replaces the validator's validity once
		/// the delegate returns.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
public void SetValidationResult(int value) {
			this.validationResult = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
public int GetValidationDetails() {
			return validationDetails;
		}
		
		/// <summary>
		/// A value set here during an After* delegate call replaces the validator's reason once the
		/// delegate returns.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
public void SetValidationDetails(int value) {
			validationDetails = value;
		}
		
		/// <summary>
		/// Combining with a null field yields just the new handler; later additions run after
		/// earlier ones on each invocation.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
public void AddResourceNeededHandler(ddG handler) {
			this.resourceNeededHandler = System.Delegate.Combine(this.resourceNeededHandler, handler) as ddG;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
public void AddRetrieverUseHandler(ddr handler) {
			this.retrieverUseHandler = System.Delegate.Combine(this.retrieverUseHandler, handler) as ddr;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
public void AddValidationEventHandler(ddu handler) {
			this.validationEventHandler = System.Delegate.Combine(this.validationEventHandler, handler) as ddu;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
public void AddErrorHandler(ddX handler) {
			this.errorHandler = System.Delegate.Combine(this.errorHandler, handler) as ddX;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
public void AddTLSPrepareHandler(ddt handler) {
			this.tlsPrepareHandler = System.Delegate.Combine(this.tlsPrepareHandler, handler) as ddt;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
public void AddTLSEstablishedHandler(ddi handler) {
			this.tlsEstablishedHandler = System.Delegate.Combine(this.tlsEstablishedHandler, handler) as ddi;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
public void AddTLSShutdownHandler(ddw handler) {
			this.tlsShutdownHandler = System.Delegate.Combine(this.tlsShutdownHandler, handler) as ddw;
		}
		
		/// <summary>
		/// The combined request delegates are invoked together, once per attached TLS client.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
public void AddCertificateRequestHandler(ddB handler) {
			this.certificateRequestHandler = System.Delegate.Combine(this.certificateRequestHandler, handler) as ddB;
		}
		
		/// <summary>
		/// Combined setup delegates share the ref handled flag. If any of them sets it to true, the
		/// default TLS configuration is skipped, unless a later delegate sets it back.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
public void AddTLSClientSetupHandler(ddn handler) {
			this.tlsClientSetupHandler = System.Delegate.Combine(this.tlsClientSetupHandler, handler) as ddn;
		}
		}

}
