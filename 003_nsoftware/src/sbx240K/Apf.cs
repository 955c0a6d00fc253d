using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;


namespace sbx240k {
	/// <summary>
	/// A class that implements certificate validator to be used with ExternalCrypto API.
	/// </summary>
	public class Apf : fC {
		/// <summary>
		/// Holds the value of OnBeforeConnect event handler.
		/// </summary>
		protected Apd epa;

		/// <summary>
		/// Holds the value of OnBeforeOpenURL event handler.
		/// </summary>
		protected ApC i;

		/// <summary>
		/// Holds the value of OnCertValidationEvent event handler.
		/// </summary>
		protected Apj epb;

		/// <summary>
		/// Holds the value of OnError event handler.
		/// </summary>
		protected Aph G;

		/// <summary>
		/// Holds the value of OnTLSPrepare event handler.
		/// </summary>
		protected ApM n;

		/// <summary>
		/// Holds the value of OnTLSEstablished event handler.
		/// </summary>
		protected Apo epc;

		/// <summary>
		/// Holds the value of OnTLSShutdown event handler.
		/// </summary>
		protected ApS epd;

		/// <summary>
		/// Holds the value of OnClientCertificateNeeded event handler.
		/// </summary>
		protected Apl epe;

		/// <summary>
		/// Holds the TLS Proxy Settings instance.
		/// </summary>
		protected IB epf;

		/// <summary>
		/// Holds the HTTP Proxy Settings instance.
		/// </summary>
		protected lC epg;

		/// <summary>
		/// Holds the FTP Proxy Settings instance.
		/// </summary>
		protected lz eph;

		/// <summary>
		/// Holds the certificate validator object.
		/// </summary>
		protected ApI p;

		/// <summary>
		/// Last result of certificate processing.
		/// </summary>
		protected int epi;

		/// <summary>
		/// Last result of certificate verification.
		/// </summary>
		protected int A;

		/// <summary>
		/// certificate
		/// </summary>
		protected SBX509.TElX509Certificate epj;

		/// <summary>
		/// Issuer certificate
		/// </summary>
		protected SBX509.TElX509Certificate epk;

		/// <summary>
		/// currentCRL
		/// </summary>
		protected SBCRL.TElAbstractCRL epl;

		/// <summary>
		/// currentOCSPResponse
		/// </summary>
		protected SBOCSPClient.TElOCSPResponse epm;

		/// <summary>
		/// currentIssuerOrNextCert
		/// </summary>
		protected SBX509.TElX509Certificate B;

		/// <summary>
		/// Holds a copy of a located CA certificate.
		/// </summary>
		protected SBX509.TElX509Certificate Q;

		/// <summary>
		/// Stores information on a list of certificates.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage epn;

		/// <summary>
		/// Index of the currently verified certificate in the chain.
		/// </summary>
		protected int epo;

		/// <summary>
		/// Stores the current validation context in the internal variables.
		/// </summary>
		/// <param name="b">certificate</param>
		/// <param name="c">Issuer certificate</param>
		/// <param name="e">CRL</param>
		/// <param name="g">OCSP response</param>
		/// <param name="q">CA certificate</param>
		protected void E(SBX509.TElX509Certificate b, SBX509.TElX509Certificate c, SBCRL.TElAbstractCRL e, SBOCSPClient.TElOCSPResponse g, SBX509.TElX509Certificate q) {
			epj = b;
			epk = c;
			epl = e;
			epm = g;
			B = q;
		}



		/// <summary>
		/// A routine which is called when a CRL needs to be located.
		/// </summary>
		/// <param name="b">A sender component.</param>
		/// <param name="c">Certificate the CRL is being found for.</param>
		/// <param name="e">CRL issuer certificate.</param>
		/// <param name="g">List of CRL storages to search the CRL in.</param>
		protected void j(object b, SBX509.TElX509Certificate c, SBX509.TElX509Certificate e, ref SBCRLStorage.TElCustomCRLStorage g) {
			Apf self = this;
			// The validator receives a memory storage even when it passed none in, so the copy
			// below always has a target.
			if (g == null) g = new SBCRLStorage.TElMemoryCRLStorage();

			// The context fields are set only for the duration of the host callback, so a handler
			// can read the certificate and issuer through the getters; the finally block clears
			// them again even if the callback throws, so stale references never outlive the event.
			if (epa != null) {
				self.E(c, e, null, null, null);
				try {
					epa(2, AAQ.s(c), AAQ.s(e));
					// Certificate revocation lists that the host added during the callback are
					// copied into the storage handed back to the validator; when the list is null
					// or empty the storage stays as created above.
					if (p != null && p.Md() != null && p.Md().get_Count() > 0) AAY.h(p.Md(), g, false);
				}
				finally {
					self.E(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// A routine which is called when an external CA certificate is needed.
		/// </summary>
		/// <param name="b">A sender component.</param>
		/// <param name="c">Certificate the issuer is being found for.</param>
		/// <param name="e">Issuer certificate.</param>
		protected void d(object b, SBX509.TElX509Certificate c, ref SBX509.TElX509Certificate e) {
			Apf self = this;
			// The result starts as null, so when no handler is attached or nothing matches, the
			// validator sees no issuer.
			e = null;
			if (epa != null) {
				self.E(c, null, null, null, null);
				try {
					// The first argument tells the host which kind of lookup this is: 1 here for
					// an issuer lookup, 2 for a revocation list lookup, matching the kind codes
					// passed to the open-URL handler.
					epa(1, AAQ.s(c), "");
					if (p != null && !(p.Mh() == null)) {
						int last = p.Mh().get_Count() - 1;
						int index = 0;
						if (index <= last) {
							// The bound is raised by one so the do-while stops after the last
							// element; together with the check above, an empty list runs the body
							// zero times.
							last++;
							do {
								// The first stored certificate that qualifies as the issuer wins;
								// later matches are not examined.
								if (SBCustomCertStorage.__Global.IsIssuerCertificate(c, p.Mh().BU(index).GT(), true)) {
									// The match is cloned into the single reusable certificate
									// held in Q, so the returned reference is the same object on
									// every call and is overwritten by the next lookup.
									p.Mh().BU(index).GT().Clone(Q, false);
									e = Q;
									break;
								}
								index++;
							} while (index != last);
						}
					}
				}
				finally {
					self.E(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// A routine that is called when a URL is opened.
		/// </summary>
		/// <param name="b">A sender component.</param>
		/// <param name="c">Certificate the URL is being opened for.</param>
		/// <param name="e">Issuer certificate.</param>
		/// <param name="g">Location as a URI.</param>
		/// <param name="q">Location as a string.</param>
		/// <param name="s">A CRL retriever object destined to open the URL.</param>
		protected void X(object b, SBX509.TElX509Certificate c, SBX509.TElX509Certificate e, SBX509Ext.TSBGeneralName g, string q, ref SBCRLStorage.TElCustomCRLRetriever s) {
			Apf self = this;
			// Proxy settings and the secure-connection hooks are applied to the retriever's client
			// before the host callback runs, so the host sees an already configured fetcher.
			if (s is SBHTTPCRL.TElHTTPCRLRetriever && ((SBHTTPCRL.TElHTTPCRLRetriever) s).HTTPClient != null) {
				Cl.U(((SBHTTPCRL.TElHTTPCRLRetriever) s).HTTPClient, epf, epg, eph);
				// Attaching re-subscribes the handlers and resets the client-certificate cursor
				// for this client.
				self.BV((SBSimpleSSL.TElCustomSimpleSSLClient) ((SBHTTPCRL.TElHTTPCRLRetriever) s).HTTPClient);
			}
			else if (s is SBLDAPCRL.TElLDAPCRLRetriever && ((SBLDAPCRL.TElLDAPCRLRetriever) s).LDAPSClient != null) {
				AAC.j(((SBLDAPCRL.TElLDAPCRLRetriever) s).LDAPSClient, epf, epg, eph);
				self.BV((SBSimpleSSL.TElCustomSimpleSSLClient) ((SBLDAPCRL.TElLDAPCRLRetriever) s).LDAPSClient);
			}
			if (i != null && s != null) {
				self.E(c, e, null, null, null);
				try {
					int countBefore;
					// The count is taken before and after the callback so that a refresh runs only
					// when the host changed the list.
					if (p != null && p.Md() != null) countBefore = p.Md().get_Count(); else countBefore = 0;
					// The action is passed in a one-element array so the host callback can write
					// its decision back; it starts at 0.
					int[] action = fo.y(0);
					i(2, AAQ.s(c), AAQ.s(e), q, action);
					int countAfter;
					if (p != null && p.Md() != null) countAfter = p.Md().get_Count(); else countAfter = 0;
					// A refresh runs only when the count changed and the list is not empty;
					// clearing the list to zero triggers no refresh.
					if (p != null && countAfter != countBefore && countAfter > 0) p.q();
					int result = fo.b(action);
					// An action value of 2 drops the retriever, so the validator does no network
					// fetch for this location; any other value leaves it in place.
					if (result == 2) s = null;
				}
				finally {
					self.E(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// A routine that is called when a URL is opened.
		/// </summary>
		/// <param name="b">A sender component.</param>
		/// <param name="c">Certificate the URL is being opened for.</param>
		/// <param name="e">Location as a URI.</param>
		/// <param name="g">Location as a string.</param>
		/// <param name="q">An instance of certificate retriever to open the URL.</param>
		protected void U(object b, SBX509.TElX509Certificate c, SBX509Ext.TSBGeneralName e, string g, ref SBCertRetriever.TElCustomCertificateRetriever q) {
			Apf self = this;
			if (q is SBHTTPCertRetriever.TElHTTPCertificateRetriever && ((SBHTTPCertRetriever.TElHTTPCertificateRetriever) q).HTTPClient != null) {
				Cl.U(((SBHTTPCertRetriever.TElHTTPCertificateRetriever) q).HTTPClient, epf, epg, eph);
				self.BV((SBSimpleSSL.TElCustomSimpleSSLClient) ((SBHTTPCertRetriever.TElHTTPCertificateRetriever) q).HTTPClient);
			}
			else if (q is SBLDAPCertRetriever.TElLDAPCertificateRetriever && ((SBLDAPCertRetriever.TElLDAPCertificateRetriever) q).LDAPSClient != null) {
				AAC.j(((SBLDAPCertRetriever.TElLDAPCertificateRetriever) q).LDAPSClient, epf, epg, eph);
				self.BV((SBSimpleSSL.TElCustomSimpleSSLClient) ((SBLDAPCertRetriever.TElLDAPCertificateRetriever) q).LDAPSClient);
			}
			if (i != null && q != null) {
				self.E(c, null, null, null, null);
				try {
					int countBefore;
					// This path watches the certificate list, whereas the revocation-list path
					// above watches a different list and calls a different refresh.
					if (p != null && !(p.Mh() == null)) countBefore = p.Mh().get_Count(); else countBefore = 0;
					int[] action = fo.y(0);
					i(1, AAQ.s(c), "", g, action);
					int countAfter;
					if (p != null && !(p.Mh() == null)) countAfter = p.Mh().get_Count(); else countAfter = 0;
					if (p != null && countAfter != countBefore && countAfter > 0) p.x();
					int result = fo.b(action);
					if (result == 2) q = null;
				}
				finally {
					self.E(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// A routine that is called when an OCSP request is sent.
		/// </summary>
		/// <param name="b">A sender component.</param>
		/// <param name="c">Certificate being verified.</param>
		/// <param name="e">Certificate issuer.</param>
		/// <param name="g">Responder URL.</param>
		/// <param name="q">An instance of OCSP client to use.</param>
		protected void V(object b, SBX509.TElX509Certificate c, SBX509.TElX509Certificate e, string g, ref SBOCSPClient.TElOCSPClient q) {
			Apf self = this;
			if (q is SBHTTPOCSPClient.TElHTTPOCSPClient && ((SBHTTPOCSPClient.TElHTTPOCSPClient) q).HTTPClient != null) {
				Cl.U(((SBHTTPOCSPClient.TElHTTPOCSPClient) q).HTTPClient, epf, epg, eph);
				self.BV((SBSimpleSSL.TElCustomSimpleSSLClient) ((SBHTTPOCSPClient.TElHTTPOCSPClient) q).HTTPClient);
			}
			if (i != null && q != null) {
				self.E(c, e, null, null, null);
				try {
					int countBefore;
					if (p != null && p.MU() != null) countBefore = p.MU().get_Count(); else countBefore = 0;
					int[] action = fo.y(0);
					i(3, AAQ.s(c), AAQ.s(e), g, action);
					int countAfter;
					if (p != null && p.MU() != null) countAfter = p.MU().get_Count(); else countAfter = 0;
					// Each stored status response is added to the validator again whenever the
					// count changed, including entries that were present before the callback. The
					// sender is cast to the validator type, so a different sender type throws
					// here.
					if (p != null && countAfter != countBefore && countAfter > 0) {
						int last = p.MU().get_Count() - 1;
						int index = 0;
						if (index <= last) {
							last++;
							do {
								((SBCertValidator.TElX509CertificateValidator) b).AddKnownOCSPResponses(p.MU().v(index).p);
								index++;
							} while (index != last);
						}
					}
					int result = fo.b(action);
					if (result == 2) q = null;
				}
				finally {
					self.E(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// A routine that is called when a certificate has been processed.
		/// </summary>
		/// <param name="b">A sender component.</param>
		/// <param name="c">Certificate that has been processed.</param>
		/// <param name="e">Certificate validity.</param>
		/// <param name="g">Certificate validation result.</param>
		/// <param name="q">Whether to continue processing with the certificate.</param>
		protected void d(object b, SBX509.TElX509Certificate c, ref SBX509.TSBCertificateValidity e, ref int g, ref bool q) {
			Apf self = this;
			if (epb != null) {
				int[] action = fo.y(0);
				// The validity and result are converted into the fields exposed by the getters and
				// setters, so a handler can read and overwrite them during the callback.
				epi = AAQ.e(e);
				this.A = AAQ.T(g);
				self.E(c, null, null, null, null);
				try {
					epb("CertProcessingCompleted", AAQ.s(c), "", action);
				}
				finally {
					self.E(null, null, null, null, null);
				}
				// The action is read only after the context has been cleared, which does not
				// affect these fields because they are held separately.
				int result = fo.b(action);
				// Whatever the handler left in the fields, changed or not, is converted back and
				// written to the validator's by-ref arguments.
				e = AAQ.i(epi);
				g = AAQ.W(this.A);
				// Action 1 forces processing to continue and 2 stops it; 0 or any other value
				// leaves the validator's own choice untouched.
				if (result == 1) q = true; else if (result == 2) q = false;
			}
		}

		/// <summary>
		/// A routine that is called when a certificate has been verified.
		/// </summary>
		/// <param name="b">A sender component.</param>
		/// <param name="c">Certificate that has been verified.</param>
		/// <param name="e">Issuer certificate.</param>
		/// <param name="g">Certificate validity.</param>
		/// <param name="q">Certificate validation result.</param>
		/// <param name="s">Whether to continue processing with the certificate.</param>
		protected void w(object b, SBX509.TElX509Certificate c, SBX509.TElX509Certificate e, ref SBX509.TSBCertificateValidity g, ref int q, ref bool s) {
			Apf self = this;
			if (epb != null) {
				int[] action = fo.y(0);
				epi = AAQ.e(g);
				this.A = AAQ.T(q);
				self.E(c, e, null, null, null);
				try {
					epb("CertValidationCompleted", AAQ.s(c), AAQ.s(e), action);
				}
				finally {
					self.E(null, null, null, null, null);
				}
				int result = fo.b(action);
				g = AAQ.i(epi);
				q = AAQ.W(this.A);
				if (result == 1) s = true; else if (result == 2) s = false;
			}
		}

		/// <summary>
		/// TLS callback wrapper for OnCertificateNeeded.
		/// </summary>
		/// <param name="b">The sender object.</param>
		/// <param name="c">Certificate to be used.</param>
		protected void Ah(object b, ref SBX509.TElX509Certificate c) {
			c = null;

			// A negative cursor means the host has not yet been asked for this connection; after
			// asking, the cursor starts at 0 and the certificates are handed out one per call.
			if (epo < 0 && epe != null) {
				string id = AAd.wQ.m().Bo(b);
				string caNames = "";

				// The loop bound comes from AcceptableCACount, while the items are read by index
				// from Extensions.
				int last = ((SBSimpleSSL.TElCustomSimpleSSLClient) b).Extensions.AcceptableCACount - 1;
				int index = 0;
				if (index <= last) {
					last++;
					do {
						// Each acceptable issuer name is written on its own line ending in CRLF,
						// for example two names give "name1\r\nname2\r\n"; with no names the
						// string stays empty.
						caNames = caNames
							+ ((SBSimpleSSL.TElCustomSimpleSSLClient) b).Extensions[index].SaveToDNString()
							+ "\r\n";
						index++;
					} while (index != last);
				}

				epe(id, caNames);
				epo = 0;
			}

			// Once every stored certificate has been handed out, the result stays null, which ends
			// the offers to the server.
			if (epo < 0) epo = 0;
			if (epo < epn.Count) {
				c = epn[epo];
				epo++;
			}
		}

		/// <summary>
		/// TLS callback wrapper for OnTLSPrepare.
		/// </summary>
		/// <param name="b">The sender object.</param>
		protected void Bt(object b) {
			if (n != null) {
				string id = AAd.wQ.m().Bo(b);
				// The flag array is created but never read back, so whatever the handler writes
				// has no effect.
				bool[] flag = fo.HA(false);
				n(id, flag);
			}
		}

		/// <summary>
		/// TLS callback wrapper for OnTLSEstablished.
		/// </summary>
		/// <param name="b">The sender object.</param>
		protected void Br(object b) {
			if (epc != null) {
				AAV info = new AAV();
				try {
					AAd.wQ.m().H(b, info);
					bool[] flag = fo.HA(false);
					epc(info.m, info.l, info.s, info.X, flag);
				}
				finally {
					// The information object is released in finally even if the handler throws.
					object obj = info;
					fo.v(ref obj);
					info = (AAV) obj;
				}
			}
		}

		/// <summary>
		/// TLS callback wrapper for OnTLSShutdown.
		/// </summary>
		/// <param name="b">The sender object.</param>
		protected void BE(object b) {
			if (epd != null) {
				string id = AAd.wQ.m().Bo(b);
				epd(id);
			}
		}

		/// <summary>
		/// A routine that is called when a CRL needs to be located.
		/// </summary>
		/// <param name="b">A sender component.</param>
		/// <param name="c">Certificate the CRL is being found for.</param>
		/// <param name="e">CRL issuer certificate.</param>
		/// <param name="g">Location as a URI.</param>
		/// <param name="q">Location as a string.</param>
		/// <param name="s">CRL retrieved.</param>
		protected void Y(object b, SBX509.TElX509Certificate c, SBX509.TElX509Certificate e, SBX509Ext.TSBGeneralName g, string q, SBCRL.TElAbstractCRL s) {
			Apf self = this;
			if (epb != null) {
				self.E(c, e, s, null, null);
				try {
					int[] action = fo.y(0);
					epb("CRLRetrieved", AAQ.s(c), AAQ.s(e), action);
				}
				finally {
					self.E(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// A routine that is called when a CA certificate has been located.
		/// </summary>
		/// <param name="b">A sender component.</param>
		/// <param name="c">Certificate for which the CA certificate has been located.</param>
		/// <param name="e">Location as a URI.</param>
		/// <param name="g">Location as a string.</param>
		/// <param name="q">A CA certificate.</param>
		protected void C(object b, SBX509.TElX509Certificate c, SBX509Ext.TSBGeneralName e, string g, SBX509.TElX509Certificate q) {
			Apf self = this;
			if (epb != null) {
				self.E(c, q, null, null, null);
				try {
					int[] action = fo.y(0);
					epb("CertRetrieved", AAQ.s(c), AAQ.s(q), action);
				}
				finally {
					self.E(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// A routine which is called at a beginning of a certificate processing.
		/// </summary>
		/// <param name="b">A sender component.</param>
		/// <param name="c">Certificate we are starting to process.</param>
		/// <param name="e">Certificate validity as supplied by validator.</param>
		/// <param name="g">Current validation result.</param>
		protected void h(object b, SBX509.TElX509Certificate c, SBX509.TSBCertificateValidity e, int g) {
			Apf self = this;
			if (epb != null) {
				self.E(c, null, null, null, null);
				try {
					int[] action = fo.y(0);
					epi = AAQ.e(e);
					this.A = AAQ.T(g);
					epb("CertProcessingStarted", AAQ.s(c), "", action);
				}
				finally {
					self.E(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// A routine which is called at a beginning of certificate validation.
		/// </summary>
		/// <param name="b">A sender component.</param>
		/// <param name="c">Certificate we are starting to verify.</param>
		/// <param name="e">Issuer certificate we are verifying with.</param>
		protected void C(object b, SBX509.TElX509Certificate c, SBX509.TElX509Certificate e) {
			Apf self = this;
			if (epb != null) {
				self.E(c, e, null, null, null);
				try {
					int[] action = fo.y(0);
					epb("CertValidationStarted", AAQ.s(c), AAQ.s(e), action);
				}
				finally {
					self.E(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// A routine which is called when an external CA certificate is found.
		/// </summary>
		/// <param name="b">A sender component.</param>
		/// <param name="c">Certificate the issuer is being found for.</param>
		/// <param name="e">Issuer certificate.</param>
		/// <param name="g">Whether the CA certificate is trusted.</param>
		/// <param name="q">Whether to continue searching.</param>
		protected void j(object b, SBX509.TElX509Certificate c, SBX509.TElX509Certificate e, bool g, ref bool q) {
			Apf self = this;
			if (epb != null) {
				self.E(c, e, null, null, null);
				try {
					int[] action = fo.y(0);
					epb("CACertLocated", AAQ.s(c), AAQ.s(e), action);
					int result = fo.b(action);
					// With a handler, an action of 0 leaves the search flag as the validator
					// passed it.
					if (result == 1) q = true; else if (result == 2) q = false;
				}
				finally {
					self.E(null, null, null, null, null);
				}
			}
			else q = true;
		}

		/// <summary>
		/// A routine that is called when a CRL has been checked.
		/// </summary>
		/// <param name="b">The sender component.</param>
		/// <param name="c">Certificate being verified.</param>
		/// <param name="e">Certificate issuer.</param>
		/// <param name="g">CRL that has been used.</param>
		protected void M(object b, SBX509.TElX509Certificate c, SBX509.TElX509Certificate e, SBCRL.TElAbstractCRL g) {
			Apf self = this;
			if (epb != null) {
				self.E(c, e, g, null, null);
				try {
					int[] action = fo.y(0);
					epb("CRLCheckCompleted", AAQ.s(c), AAQ.s(e), action);
				}
				finally {
					self.E(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// A routine that is called when an OCSP response has been received and verified.
		/// </summary>
		/// <param name="b">A sender component.</param>
		/// <param name="c">Certificate being verified.</param>
		/// <param name="e">Certificate issuer.</param>
		/// <param name="g">OCSP response.</param>
		protected void o(object b, SBX509.TElX509Certificate c, SBX509.TElX509Certificate e, SBOCSPClient.TElOCSPResponse g) {
			Apf self = this;
			if (epb != null) {
				self.E(c, e, null, g, null);
				try {
					int[] action = fo.y(0);
					epb("OCSPCheckCompleted", AAQ.s(c), AAQ.s(e), action);
				}
				finally {
					self.E(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// A routine that is called when a signer's certificate of OCSP response is considered valid.
		/// </summary>
		/// <param name="b">A sender component.</param>
		/// <param name="c">Certificate being verified.</param>
		/// <param name="e">Certificate issuer.</param>
		/// <param name="g">OCSP response.</param>
		/// <param name="q">Responder certificate.</param>
		/// <param name="s">Whether to treat the certificate as valid.</param>
		protected void k(object b, SBX509.TElX509Certificate c, SBX509.TElX509Certificate e, SBOCSPClient.TElOCSPResponse g, SBX509.TElX509Certificate q, ref bool s) {
			Apf self = this;
			if (epb != null) {
				self.E(c, e, null, g, q);
				try {
					int[] action;
					// The default action mirrors IgnoreBadOCSPChains: 1 to accept, 0 to leave
					// unchanged, so a handler that does nothing keeps the validator's policy.
					if (((SBCertValidator.TElX509CertificateValidator) b).IgnoreBadOCSPChains) action = fo.y(1); else action = fo.y(0);
					epb("NonCompliantOCSPIssuer", AAQ.s(c), AAQ.s(e), action);
					int result = fo.b(action);
					if (result == 1) s = true; else if (result == 2) s = false;
				}
				finally {
					self.E(null, null, null, null, null);
				}
			}
			else s = ((SBCertValidator.TElX509CertificateValidator) b).IgnoreBadOCSPChains;
		}

		/// <summary>
		/// A routine that is called when an error occurs during CRL retrieval.
		/// </summary>
		/// <param name="b">A sender component.</param>
		/// <param name="c">Certificate being verified.</param>
		/// <param name="e">CRL location.</param>
		/// <param name="g">CRL retriever object.</param>
		/// <param name="q">Error code.</param>
		protected void h(object b, SBX509.TElX509Certificate c, string e, SBCRLStorage.TElCustomCRLRetriever g, int q) {
			Apf self = this;
			if (G != null) {
				self.E(c, null, null, null, null);
				try {
					// The message takes the form "CRL error 5 (location: url)", where 5 is the
					// retriever's error code.
					G(28311556, "CRL error " + SBStrUtils.__Global.IntToStr(q) + " (location: " + e + ")");
				}
				finally {
					self.E(null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// A routine that is called when an error occurs during OCSP request sending.
		/// </summary>
		/// <param name="b">A sender component.</param>
		/// <param name="c">Certificate being verified.</param>
		/// <param name="e">Responder location.</param>
		/// <param name="g">OCSP client object.</param>
		/// <param name="q">Error code.</param>
		protected void M(object b, SBX509.TElX509Certificate c, string e, SBOCSPClient.TElOCSPClient g, int q) {
			Apf self = this;
			if (G != null) {
				self.E(c, null, null, null, null);
				try {
					G(28311557, "OCSP error " + SBStrUtils.__Global.IntToStr(q) + " (location: " + e + ")");
				}
				finally {
					self.E(null, null, null, null, null);
				}
			}
		}
		/// <summary>
		/// Dissociates component from a client.
		/// </summary>
		/// <param name="b">The ssl client.</param>
		protected void BU(SBSimpleSSL.TElCustomSimpleSSLClient b) {
			// Every handler is removed before it is added again, so attaching the same client
			// twice never leaves duplicate subscriptions.
			b.OnTLSPrepare -= Bt;
			b.OnTLSEstablished -= Br;
			b.OnTLSShutdown -= BE;
			b.OnCertificateNeededEx -= Ah;

			// Detaching also empties the client certificates and resets the cursor to -1, so the
			// host is asked again on the next request.
			epn.Clear();
			epo = -1;
		}

		/// <summary>
		/// Associate the component wiht a client.
		/// </summary>
		/// <param name="b">The client to associate.</param>
		protected void BV(SBSimpleSSL.TElCustomSimpleSSLClient b) {
			Apf self = this;
			// BV calls BU first, which makes re-attachment repeatable without piling up handlers.
			self.BU(b);

			b.OnTLSPrepare += Bt;
			b.OnTLSEstablished += Br;
			b.OnTLSShutdown += BE;
			b.OnCertificateNeededEx += Ah;

			epn.Clear();
			epo = -1;
		}
		public Apf(IB b, lC c, lz e, ApI g) : base() {
			epf = b;
			epg = c;
			eph = e;
			this.p = g;

			epi = 0;
			this.A = 0;

			epj = null;
			epk = null;
			epl = null;
			epm = null;
			B = null;
			// A single certificate object is created up front and reused as the clone target for
			// every issuer lookup.
			Q = new SBX509.TElX509Certificate(null);
			epn = new SBCustomCertStorage.TElMemoryCertStorage(null);
		}

		public override void BV() {
			epf = null;
			epg = null;
			eph = null;

			object obj = Q;
			// The shared helper releases the object and writes the result back through ref, so the
			// fields follow whatever it leaves there.
			fo.v(ref obj);
			Q = (SBX509.TElX509Certificate) obj;

			obj = epn;
			fo.v(ref obj);
			epn = (SBCustomCertStorage.TElMemoryCertStorage) obj;

			// Owned objects are released before the base teardown runs.
			base.BV();
		}

		/// <summary>
		/// Associate with a certificate validator.
		/// </summary>
		/// <param name="b">The certificate validator to associate.</param>
		public void Bd(SBCertValidator.TElX509CertificateValidator b) {
			Apf self = this;
			if (b == null) return;

			// Detaching first keeps one subscription per event when the same validator is attached
			// more than once.
			self.BC(b);

			b.OnCRLNeeded += j;
			b.OnCRLRetrieved += Y;
			b.OnBeforeCRLRetrieverUse += X;
			b.OnBeforeCertificateRetrieverUse += U;
			b.OnCACertificateRetrieved += C;
			b.OnBeforeOCSPClientUse += V;

			b.OnBeforeCertificateProcessing += h;
			b.OnAfterCertificateProcessing += d;
			// Overloads sharing a name bind to different events by delegate signature; adding or
			// changing a parameter can silently move a handler to another event.
			b.OnBeforeCertificateValidation += C;
			b.OnAfterCertificateValidation += w;
			b.OnCACertificateNeeded += d;
			b.OnCACertificateFound += j;
			b.OnAfterCRLUse += M;
			b.OnAfterOCSPResponseUse += o;
			b.OnOCSPResponseSignerValid += k;
			b.OnCRLError += h;
			b.OnOCSPError += M;
		}

		/// <summary>
		/// Dissociate from a certificate validator.
		/// </summary>
		/// <param name="b">The certificate validator to dissociate.</param>
		public void BC(SBCertValidator.TElX509CertificateValidator b) {
			// Detaching resets the last processing result to 3 and the verification result to 0
			// even when the validator is null.
			epi = 3;
			this.A = 0;
			if (b == null) return;

			b.OnCRLNeeded -= j;
			b.OnCRLRetrieved -= Y;
			b.OnBeforeCRLRetrieverUse -= X;
			b.OnBeforeCertificateRetrieverUse -= U;
			b.OnCACertificateRetrieved -= C;
			b.OnBeforeOCSPClientUse -= V;

			b.OnBeforeCertificateProcessing -= h;
			b.OnAfterCertificateProcessing -= d;
			b.OnBeforeCertificateValidation -= C;
			b.OnAfterCertificateValidation -= w;
			b.OnCACertificateNeeded -= d;
			b.OnCACertificateFound -= j;
			b.OnAfterCRLUse -= M;
			b.OnAfterOCSPResponseUse -= o;
			b.OnOCSPResponseSignerValid -= k;
			b.OnCRLError -= h;
			b.OnOCSPError -= M;
		}
		//----- Property and event handler wrappers (public because of inheritance) -----
		[System.Runtime.CompilerServices.SpecialName]
		public SBX509.TElX509Certificate H() {
			//GetCertificate = H
			return epj;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public SBX509.TElX509Certificate P() {
			//GetIssuer = P
			return epk;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public SBCRL.TElAbstractCRL L() {
			//GetCurrentCRL = L
			return epl;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public SBOCSPClient.TElOCSPResponse a() {
			//GetCurrentOCSPResponse = a
			return epm;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public SBX509.TElX509Certificate N() {
			//GetCurrentIssuerCert = N
			return B;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public SBCustomCertStorage.TElMemoryCertStorage y() {
			//GetCertificates = y
			return epn;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int T() {
			//GetLastProcessingResult = T
			return epi;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Bj(int b) {
			//SetLastProcessingResult = Bj
			epi = b;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int m() {
			//GetLastVerificationResult = m
			return this.A;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Bh(int b) {
			//SetLastVerificationResult = Bh
			this.A = b;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void BM(Apd b) {
			//AddOnBeforeConnect = BM
			epa = Delegate.Combine(epa, b) as Apd;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Bo(ApC b) {
			//AddOnBeforeOpenURL = Bo
			i = Delegate.Combine(i, b) as ApC;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void BS(Apj b) {
			//AddOnCertValidationEvent = BS
			epb = Delegate.Combine(epb, b) as Apj;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Bl(Aph b) {
			//AddOnError = Bl
			G = Delegate.Combine(G, b) as Aph;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void BI(ApM b) {
			//AddOnTLSPrepare = BI
			n = Delegate.Combine(n, b) as ApM;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Bf(Apo b) {
			//AddOnTLSEstablished = Bf
			epc = Delegate.Combine(epc, b) as Apo;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Bz(ApS b) {
			//AddOnTLSShutdown = Bz
			epd = Delegate.Combine(epd, b) as ApS;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Qp(Apl b) {
			//AddOnClientCertificateNeeded = Qp
			epe = Delegate.Combine(epe, b) as Apl;
		}
	}

	/// <summary>
	/// Registers the HTTP and LDAP retriever factories once per process.
	/// </summary>
	public class Apz {
		private bool initialized;

		private void RegisterFactories() {
			Apz self = this;
			// Registration runs only when this check passes; otherwise s still marks the work
			// done.
			if (Iz.K().a()) {
				//HTTP Cert Retriever
				try {
					self.RegisterHTTPCertificateRetriever();
				}
				catch (System.Exception) {
				}

				//HTTP CRL Retriever
				try {
					self.RegisterHTTPCRLRetriever();
				}
				catch (System.Exception) {
				}

				//HTTP OCSP Client
				try {
					self.RegisterHTTPOCSPClient();
				}
				catch (System.Exception) {
				}

				//LDAP Cert Retriever
				try {
					self.RegisterLDAPCertificateRetriever();
				}
				catch (System.Exception) {
				}

				//LDAP CRL Retriever
				try {
					self.RegisterLDAPCRLRetriever();
				}
				catch (System.Exception) {
				}
			}
		}

		public Apz() {
		}

		public void s() {
			Apz self = this;
			// Double-checked under the global lock: the first test skips the lock in the common
			// case, and the second stops two threads from both registering.
			if (!initialized) {
				SBUtils.__Global.AcquireGlobalLock();
				try {
					if (!initialized) {
						try {
							self.RegisterFactories();
							// The flag is set only when RegisterFactories returns normally;
							// because every step inside it catches its own errors, this nearly
							// always happens.
							initialized = true;
						}
						catch (System.Exception) {
						}
					}
				}
				finally {
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
		}

		public static Apz e() {
			// The shared instance is created lazily under the global lock, with a second test
			// inside it, and registered as a global object.
			if (AAn.Y == null) {
				SBUtils.__Global.AcquireGlobalLock();
				try {
					if (AAn.Y == null) {
						AAn.Y = new Apz();
						SBUtils.__Global.RegisterGlobalObject(AAn.Y);
					}
				}
				finally {
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}

			return AAn.Y;
		}

		private void RegisterHTTPCertificateRetriever() {
			SBHTTPCertRetriever.__Global.RegisterHTTPCertificateRetrieverFactory();
		}

		private void RegisterHTTPCRLRetriever() {
			SBHTTPCRL.__Global.RegisterHTTPCRLRetrieverFactory();
		}

		private void RegisterHTTPOCSPClient() {
			SBHTTPOCSPClient.__Global.RegisterHTTPOCSPClientFactory();
		}

		private void RegisterLDAPCertificateRetriever() {
			SBLDAPCertRetriever.__Global.RegisterLDAPCertificateRetrieverFactory();
		}

		private void RegisterLDAPCRLRetriever() {
			SBLDAPCRL.__Global.RegisterLDAPCRLRetrieverFactory();
		}
	}

	/// <summary>
	/// A class representing a trusted certificate record.
	/// </summary>
	[fw("ExternalCrypto", 286, "")]
	public class AAp : fh {
		/// <summary>
		/// URI in the file store or IP of the PKCS11 slot.
		/// </summary>
		public string r;

		/// <summary>
		/// Password for storage or pin code for PKCS11
		/// </summary>
		public string epp;

		/// <summary>
		/// Temporary (temporary password to open a store) or permanent (pin for pkcs11)
		/// </summary>
		public int epq;

		/// <summary>
		/// Can be one of th TSBExternalCALookupFlags flags
		/// </summary>
		public int U;

		/// <summary>
		/// Type of the external cert source. Read only, set automatically. Can be one of the TSBExternalCALocationType.
		/// </summary>
		public int epr;

		/// <summary>
		/// Directory which stores certificates or filter (for LDAP)
		/// </summary>
		public string G;

		/// <summary>
		/// Client certificate path for LDIAPS
		/// </summary>
		public string eps;

		/// <summary>
		/// use client certificate for LDIAPS
		/// </summary>
		public bool t;

		/// <summary>
		/// Allow to use certificates from this location only when processing signing\encrypting operations.
		/// </summary>
		public int Y;

		/// <summary>
		/// Description
		/// </summary>
		public string L;

		public override fh BU() {
			return new AAp();
		}

		public override void Ad(fh a) {
			// Copying from a different item type goes to fo.x first. All settings of the record
			// are copied.
			if (!(a is AAp)) fo.x();
			r = ((AAp) a).r;
			epp = ((AAp) a).epp;
			epq = ((AAp) a).epq;
			epr = ((AAp) a).epr;
			U = ((AAp) a).U;
			G = ((AAp) a).G;
			eps = ((AAp) a).eps;
			t = ((AAp) a).t;
			Y = ((AAp) a).Y;
			L = ((AAp) a).L;
		}

		public void u() {
			r = "";
			epp = "";
			// The password kind defaults to the code used again in N when given empty input, so
			// the setter and the reset agree.
			epq = 28932;
			// The lookup flags start with all fifteen low bits set (32767).
			U = 32767;
			epr = 0;
			G = "";
			eps = "";
			t = false;
			Y = 0;
			L = "";
		}

		public string y() {
			return r;
		}

		public string v() {
			return epp;
		}

		public void H(string a) {
			r = a;
		}

		public void s(string a) {
			epp = a;
		}

		public string R() {
			return AAQ.lJ(epq);
		}

		public void N(string a) {
			// Empty input, as judged by fo.H, resets the kind to the default code instead of
			// converting the text.
			if (fo.H(a)) epq = 28932; else epq = AAQ.lQ(a);
		}

		public int T() {
			return epr;
		}

		public void T(int a) {
			epr = a;
		}

		public string q() {
			return G;
		}

		public void R(string a) {
			G = a;
		}

		public string D() {
			return eps;
		}

		public void v(string a) {
			eps = a;
		}

		public string K() {
			return AAQ.lK(U);
		}

		public void g(string a) {
			U = AAQ.lO(a);
		}

		public bool s() {
			return t;
		}

		public void D(bool a) {
			t = a;
		}

		public int i() {
			return Y;
		}

		public void O(int a) {
			Y = a;
		}

		public string O() {
			return L;
		}

		public void K(string a) {
			L = a;
		}

		public AAp() {
			AAp self = this;
			self.u();
		}

		public override void BV() {
			base.BV();
		}

		//----- Property and event handler wrappers (public because of inheritance) -----
		[System.Runtime.CompilerServices.SpecialName]
		public string e() {
			AAp self = this;
			return self.y();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string c() {
			AAp self = this;
			return self.v();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int H() {
			AAp self = this;
			return self.T();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Z() {
			AAp self = this;
			return self.q();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void J(string a) {
			AAp self = this;
			self.R(a);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool un() {
			AAp self = this;
			return self.s();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int uu() {
			AAp self = this;
			return self.i();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void P(int a) {
			AAp self = this;
			self.O(a);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string uj() {
			AAp self = this;
			return self.O();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void y(string a) {
			AAp self = this;
			self.K(a);
		}
	}

	/// <summary>
	/// A list of TElExternalCryptoCAItem items.
	/// </summary>
	[fk("ExternalCryptoList", "ExternalCrypto")]
	public class AAA : fM, IList {
		public override fM Bd() {
			return new AAA();
		}

		public override fh BC() {
			return new AAp();
		}

		public AAA() {
		}

		public override void BV() {
			base.BV();
		}

		public override void AC(fM a) {
			if (!(a is AAA)) fo.x();
			base.AC(a);
		}
	}

	/// <summary>
	/// A component that implements a simple URL-parsing and element's retrieval.
	/// </summary>
	public class AAB : fC {
		/// <summary>
		/// Holds the value of the Scheme property.
		/// </summary>
		protected string ept;

		/// <summary>
		/// Holds the value of the Host property.
		/// </summary>
		protected string l;

		/// <summary>
		/// Holds the value of the Path property.
		/// </summary>
		protected string s;

		/// <summary>
		/// Holds the value of the Server property.
		/// </summary>
		protected string r;

		/// <summary>
		/// Holds the value of the Port property.
		/// </summary>
		protected int epu;

		/// <summary>
		/// Holds the value of the Login property.
		/// </summary>
		protected string e;

		/// <summary>
		/// Holds the value of the Query property.
		/// </summary>
		protected string G;

		/// <summary>
		/// Holds the value of the Password property.
		/// </summary>
		protected string i;

		/// <summary>
		/// Holds a list of parameter names.
		/// </summary>
		protected SBStringList.TElStringList C;

		/// <summary>
		/// Holds a list of parameter values.
		/// </summary>
		protected SBStringList.TElStringList epv;

		protected void m() {
			ept = "";
			l = "";
			s = "";
			r = "";
			epu = 0;
			e = "";
			G = "";
			i = "";
			C.Clear();
			epv.Clear();
		}

		public AAB() {
			AAB self = this;
			C = new SBStringList.TElStringList();
			epv = new SBStringList.TElStringList();
			self.m();
		}

		public override void BV() {
			Object obj = C;
			fo.v(ref obj);
			C = (SBStringList.TElStringList) obj;
			obj = epv;
			fo.v(ref obj);
			epv = (SBStringList.TElStringList) obj;
			base.BV();
		}

		public void y(string a) {
			AAB self = this;
			ushort port = 0;
			// Everything is cleared first, so leftover parameters from a previous address never
			// mix with the new ones.
			self.m();
			SBStrUtils.__Global.ParseURL(a, true, ref ept, ref l, ref s, ref r, ref port, ref e, ref i, ref G);
			epu = port;
			string query = G;
			// One leading question mark is removed; for example "?a=1&b" yields the names "a" and
			// "b" with values "1" and "".
			if (SBStrUtils.__Global.StringStartsWith(query, "?")) query = SBStrUtils.__Global.StringSubstring(query, 1);
			string[] pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
			int last = (pairs != null ? pairs.Length : 0) - 1;
			int index = 0;
			if (index <= last) {
				last++;
				do {
					string name, value;
					// A part with no '=' becomes a name with an empty value.
					if (!SBStrUtils.__Global.StringSplitPV(pairs[index], out name, out value, '=')) {
						name = pairs[index];
						value = "";
					}

					// Names and values are added in step, so the same index refers to one pair;
					// duplicate names are all kept.
					C.Add(name);
					epv.Add(value);
					index++;
				} while (index != last);
			}
		}

		/// <summary>
		/// Retrieves a parameter value by its name.
		/// </summary>
		/// <param name="a">Parameter name.</param>
		/// <param name="b">Default return value if a parameter is not found.</param>
		/// <returns>A parameter value.</returns>
		public string u(string a, string b) {
			// Only the first matching name is found, so for "a=1&a=2" the result is "1"; a name
			// that is absent returns the supplied default.
			int index = C.IndexOf(a);
			if (index >= 0) return epv[index];
			else return b;
		}
	}
}
