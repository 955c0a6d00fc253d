/*
 * Serves OCSP responses over HTTPS, and can also answer one OCSP request passed in as bytes. Both
 * paths create a TElOCSPServer per request and hook HandleCertificateCheck. That handler looks the
 * certificate up first in the revoked list, then in the good list, and lets the owning Qff
 * override the answer through FireStatusRequest. The lists are rebuilt by l() and E() from the own
 * certificate list, with CreateResponse stamping each entry. Iw runs its CA and private-key checks
 * and loads signingStorage before the base start, and the HTTP handler relies on that storage. The
 * remaining overrides forward socket, TLS and error events to the owner when one is set.
 */
using System;

using sbw;
using zp;

using sbx220w;
using nsoftware.async;

namespace sbx220w {
	public class QfU : xv {
		private const int HttpMethodPost = 1;
		
		/// <summary>
		/// Set only by kG, and only when the component is a Qff. Every forwarder checks it for
		/// null, so without an owner, events are dropped and status answers come only from the
		/// lists.
		/// </summary>
		protected Qff owner;
		protected Qnc signingCert;
		/// <summary>
		/// Holds at most the signing certificate. It is refilled in Iw and in b(), and handed to
		/// the OCSP server only when non-empty.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage signingStorage;
		protected Qnc caCert;
		/// <summary>
		/// Taken from caCert.GA() in U and passed into every entry that CreateResponse builds.
		/// </summary>
		protected byte[] caData;
		/// <summary>
		/// The own* fields are the lists this class creates and releases in Lu. Each matching
		/// public field points at its own list, or is null after a null assignment through a
		/// setter.
		/// </summary>
		protected QnT ownCertificates;
		protected QnT certificates;
		protected SBCustomCertStorage.TElMemoryCertStorage extraStorage;
		protected bs ownGoodResponses;
		protected bs goodResponses;
		protected bs ownRevokedResponses;
		protected bs revokedResponses;
		protected string requestPath;
		/// <summary>
		/// Seconds added to the current time to get the second timestamp in CreateResponse; the
		/// constructor sets 86400.
		/// </summary>
		protected int updatePeriod;
		
		/// <summary>
		/// Captures the owning component only when it is a Qff; any other component leaves owner
		/// null.
		/// </summary>
		protected override void kG(object component, object context) {
			if (component is Qff)
				owner = (Qff)component;
		}
		
		/// <summary>
		/// Keeps the server in u as the HTTPS type, so that the request handler e can read request
		/// headers and bytes and write the response through it.
		/// </summary>
		protected override SBSSLServer.TElSimpleSSLServer Ih() {
			SBSSLServer.TElSimpleSSLServer server = new SBHTTPSServer.TElSimpleHTTPSServer();
			u = server as SBHTTPSServer.TElSimpleHTTPSServer;
			u.HomePage = "/";
			return server;
		}
		
		/// <summary>
		/// Fills a new bp for one certificate with the current UTC time, that time plus
		/// updatePeriod seconds (12:00 plus 86400 gives 12:00 the next day), the constant 1,
		/// cert.GB(), caData and the encoded issuer name. The current time is passed twice, through
		/// n and f.
		/// </summary>
		protected bp CreateResponse(Qnc cert) {
			bp response = new bp();
			DateTime now = SBDateUtils.__Global.DateTimeUtcNow();
			DateTime next;
			next = SBDateUtils.__Global.DateTimeAddSeconds(now, updatePeriod);
			response.n(zE.M(now));
			response.O(zE.M(next));
			response.U(1);
			response.K(cert.GB());
			response.a(caData);
			response.J(this.GetIssuerNameBytes(cert));
			response.f(zE.M(now));
			return response;
		}
		
		/// <summary>
		/// Encodes the certificate's issuer RDN into ASN.1 bytes. The save runs twice: the first
		/// pass starts from a null buffer and a size of 0, and the second writes into the buffer
		/// that zE.g returns for the size left by the first pass.
		/// </summary>
		protected byte[] GetIssuerNameBytes(Qnc cert) {
			SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try {
				byte[] buffer;
				buffer = null;
				int size;
				cert.A.IssuerRDN.SaveToTag(tag);
				size = 0;
				tag.SaveToBuffer(ref buffer, ref size);
				buffer = zE.g(buffer, size);
				tag.SaveToBuffer(ref buffer, ref size);
				buffer = zE.g(buffer, size);
				
				return buffer;
			} finally {
				object tagObj = tag;
				zE.J(ref tagObj);
				tag = (SBASN1Tree.TElASN1ConstrainedTag)tagObj;
			}
		}
		
		/// <summary>
		/// Hashes the whole buffer with the algorithm given by the OID. A null buffer is passed
		/// with length 0.
		/// </summary>
		protected byte[] ComputeHash(byte[] data, byte[] algorithmOid) {
			byte[] result;
			SBHashFunction.TElHashFunction hashFunction;
			
			hashFunction = new SBHashFunction.TElHashFunction(algorithmOid, (SBCryptoProv.TElCustomCryptoProvider)null);
			try {
				int length;
				if (data != null) {
					length = data.Length;
				} else {
					length = 0;
				}
				hashFunction.Update(data, 0, length);
				result = hashFunction.Finish();
				return result;
			} finally {
				object hashObj = hashFunction;
				zE.J(ref hashObj);
				hashFunction = (SBHashFunction.TElHashFunction)hashObj;
			}
		}
		
		/// <summary>
		/// Linear scan that returns the first entry whose H() equals the serial and whose U() and
		/// g() values, hashed with the request's algorithm, equal the request's name and key
		/// hashes. Serials are compared first, so hashing runs only for candidate entries. Returns
		/// null when nothing matches or the list is empty.
		/// </summary>
		protected bp FindResponse(bs responses, byte[] hashAlgorithm, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] serial) {
			bp found;
			
			found = null;
			int last, index, count;
			// When K() is 0, last is -1 and the loop body never runs.
			last = responses.K() - 1;
			index = 0;
			if (index <= last) {
				count = last + 1;
				do {
					bp response;
					response = responses.E(index) as bp;
					if (SBBufferUtils.__Global.CompareContent(serial, response.H())) {
						byte[] nameHash, keyHash;
						nameHash = this.ComputeHash(response.U(), hashAlgorithm);
						keyHash = this.ComputeHash(response.g(), hashAlgorithm);
						if (SBBufferUtils.__Global.CompareContent(nameHash, issuerNameHash) && SBBufferUtils.__Global.CompareContent(keyHash, issuerKeyHash)) {
							found = response;
							return found;
						}
					}
					index = index + 1;
				} while (index != count);
			}
			return found;
		}
		
		public Qnc R() {
			return signingCert;
		}
		
		/// <summary>
		/// Passes the old certificate through zE.J, then stores a clone of value in a new Qnc, so
		/// the caller's object is not kept. With null, no new certificate is created.
		/// </summary>
		public void S(Qnc value) {
			object certObj = signingCert;
			zE.J(ref certObj);
			signingCert = (Qnc)certObj;
			if (value != null) {
				signingCert = new Qnc();
				value.A.Clone((SBX509.TElX509Certificate)signingCert.A, true);
			}
			
		}
		
		public Qnc x() {
			return caCert;
		}
		
		/// <summary>
		/// Works like S, and also refreshes caData from the clone. A null value leaves caData at
		/// its previous value.
		/// </summary>
		public void U(Qnc value) {
			object certObj = caCert;
			zE.J(ref certObj);
			caCert = (Qnc)certObj;
			if (value != null) {
				caCert = new Qnc();
				value.A.Clone((SBX509.TElX509Certificate)caCert.A, true);
				caData = caCert.GA();
			}
			
		}
		
		public QnT O() {
			return certificates;
		}
		
		/// <summary>
		/// A value that is neither the current list nor the own list is copied into ownCertificates
		/// through ku, so a list is never copied into itself. Null clears the own list and sets the
		/// public field to null.
		/// </summary>
		public void M(QnT value) {
			if (value != certificates && value != ownCertificates) {
				if (value != null) {
					ownCertificates.ku((zm)value);
					certificates = ownCertificates;
				} else {
					ownCertificates.Clear();
					certificates = null;
				}
			}
			
		}
		
		public bs b() {
			return goodResponses;
		}
		
		/// <summary>
		/// Same copy-into-own-list rule as M, applied to the good list.
		/// </summary>
		public void W(bs value) {
			if (value != goodResponses && value != ownGoodResponses) {
				if (value != null) {
					ownGoodResponses.ku((zm)value);
					goodResponses = ownGoodResponses;
				} else {
					ownGoodResponses.Clear();
					goodResponses = null;
				}
			}
			
		}
		
		public bs M() {
			return revokedResponses;
		}
		
		/// <summary>
		/// Same copy-into-own-list rule as M, applied to the revoked list.
		/// </summary>
		public void x(bs value) {
			if (value != revokedResponses && value != ownRevokedResponses) {
				if (value != null) {
					ownRevokedResponses.ku((zm)value);
					revokedResponses = ownRevokedResponses;
				} else {
					ownRevokedResponses.Clear();
					revokedResponses = null;
				}
			}
			
		}
		
		public string S() {
			return requestPath;
		}
		
		public void Y(string value) {
			requestPath = value;
		}
		
		public int K() {
			return updatePeriod;
		}
		
		public void V(int value) {
			updatePeriod = value;
		}
		
		/// <summary>
		/// Status starts at 0 for "not found", becomes 2 with the entry's M() reason when the
		/// certificate is in the revoked list, and 1 when it is in the good list. The revoked list
		/// is checked first, so a certificate present in both lists reports 2. Only the own lists
		/// are searched.
		/// </summary>
		protected void HandleCertificateCheck(object sender, byte[] hashAlgorithm, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] serial, ref short certStatus, ref int reason, ref DateTime revocationTime, ref DateTime thisUpdate, ref DateTime nextUpdate) {
			int status, reasonCode;
			status = 0;
			reasonCode = 0;
			bp response;
			response = this.FindResponse(ownRevokedResponses, hashAlgorithm, issuerNameHash, issuerKeyHash, serial);
			if (response != null) {
				status = 2;
				reasonCode = response.M();
			} else {
				response = this.FindResponse(ownGoodResponses, hashAlgorithm, issuerNameHash, issuerKeyHash, serial);
				if (response != null) {
					status = 1;
				}
			}
			
			// Single-element arrays let FireStatusRequest change the times; when no entry matched,
			// they start as empty strings.
			string[] revocationTimeRef, thisUpdateRef, nextUpdateRef;
			if (response != null) {
				revocationTimeRef = zE.Gc(response.d());
				thisUpdateRef = zE.Gc(response.a());
				nextUpdateRef = zE.Gc(response.f());
			} else {
				revocationTimeRef = zE.Gc("");
				thisUpdateRef = zE.Gc("");
				nextUpdateRef = zE.Gc("");
			}
			
			if (owner != null) {
				int[] statusRef = zE.GG(status);
				int[] reasonRef = zE.GG(reasonCode);
				int algorithm;
				string algorithmName;
				// A hash OID that the lookup maps to 32767 is reported to the owner as its
				// OIDToStr text instead of a name.
				algorithm = SBConstants.__Global.GetHashAlgorithmByOID(hashAlgorithm);
				if (!(algorithm == 32767)) {
					algorithmName = QOG.Yq(algorithm);
				} else {
					algorithmName = SBStrUtils.__Global.OIDToStr(hashAlgorithm);
				}
				
				// sender is the TElOCSPServer created in e or b, so its ConnectionId is the HTTP
				// connection, or 0 when called from b().
				owner.FireStatusRequest((sender as SBOCSPServer.TElOCSPServer).ConnectionId, algorithmName, issuerNameHash, issuerKeyHash, serial, statusRef, reasonRef, revocationTimeRef, thisUpdateRef, nextUpdateRef);
				status = zE.Gl(statusRef);
				reasonCode = zE.Gl(reasonRef);
			}
			
			// The converted values reach the OCSP server through the ref parameters, whether or
			// not an owner changed them.
			certStatus = QOG.l(status);
			reason = QOG.n(reasonCode);
			revocationTime = zE.i(zE.GA(revocationTimeRef));
			thisUpdate = zE.i(zE.GA(thisUpdateRef));
			nextUpdate = zE.i(zE.GA(nextUpdateRef));
		}
		
		/// <summary>
		/// Each of these forwarders passes Q(sender) to the owner and does nothing without one.
		/// </summary>
		protected override void Lu(object sender) {
			if (owner != null) owner.FireTLSEstablished(this.Q(sender));
		}
		
		protected override void ky(object sender, SBUtils.TSBCloseReason closeReason) {
			if (owner != null) owner.FireTLSShutdown(this.Q(sender));
		}
		
		/// <summary>
		/// The owner may change the decision through the array; without an owner, accept keeps its
		/// incoming value.
		/// </summary>
		protected override void G(object sender, SBSocket.TElSocket socket, ref bool accept) {
			if (owner != null) {
				bool[] acceptRef = zE.GP(accept);
				owner.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
				accept = zE.GQ(acceptRef);
			}
			
		}
		
		protected override void A(object sender, long connectionId, SBSocket.TElSocket socket) {
			if (owner != null) owner.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
		}
		
		protected override void Ly(object sender) {
			if (owner != null) owner.FireDisconnect(this.Q(sender));
		}
		
		/// <summary>
		/// Records ejx as 2 for fatal errors and 1 otherwise, and ejw as 1 for remote errors and 0
		/// for local ones, before the owner is told.
		/// </summary>
		protected override void m(object sender, int errorCode, bool fatal, bool remote) {
			if (fatal) {
				ejx = 2;
			} else {
				ejx = 1;
			}
			
			if (remote) {
				ejw = 1;
			} else {
				ejw = 0;
			}
			
			if (owner != null) owner.FireError(this.Q(sender), errorCode, "");
		}
		
		protected override void m(object sender, long connectionId, byte[] data) {
		}
		
		/// <summary>
		/// Only a certificate that stands alone or is first in its chain is put to the owner,
		/// starting from rejection. Without an owner, or if the owner leaves the flag false, it is
		/// marked invalid. Other chain members are marked valid here.
		/// </summary>
		protected override void o(object sender, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason) {
			if (certificate.Chain != null ? certificate.Chain[0].Equals(certificate) : true) {
				bool[] acceptRef;
				acceptRef = zE.GP(false);
				if (owner != null) owner.FireTLSCertValidate(this.Q(sender), acceptRef);
				if (zE.GQ(acceptRef)) {
					validity = SBX509.TSBCertificateValidity.cvOk;
				} else {
					validity = SBX509.TSBCertificateValidity.cvInvalid;
				}
				
			} else {
				validity = SBX509.TSBCertificateValidity.cvOk;
			}
			
		}
		
		protected override void A(object sender, long connectionId, string text, int value) {
		}
		
		/// <summary>
		/// The owner may flip allow through the array; without an owner, allow is left unchanged.
		/// </summary>
		protected override void F(object sender, long connectionId, string first, string second, string third, string fourth, string fifth, ref bool allow) {
			bool[] allowRef;
			allowRef = zE.GP(allow);
			if (owner != null) owner.FireAuthAttempt(connectionId, first, second, third, fourth, fifth, allowRef);
			allow = zE.GQ(allowRef);
		}
		
		protected override void e(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams requestParams, SBHTTPSServer.TElHTTPServerResponseParams responseParams, ref bool handled) {
			byte[] reply;
			reply = null;
			string contentType;
			// Only a POST whose URL equals requestPath is handled here. Any other method or path
			// gets 405 and then goes on to base.e.
			if ((int)requestParams.Method == HttpMethodPost && SBStrUtils.__Global.StringEquals(requestParams.URL, requestPath)) {
				handled = true;
				contentType = u.GetRequestHeader(connectionId, "Content-Type");
				// A Content-Type other than application/ocsp-request ends the request with 415
				// before any OCSP work is done.
				if (!SBStrUtils.__Global.StringEquals(contentType, "application/ocsp-request")) {
					u.SetResponseStatus(connectionId, 415);
					return;
				}
				
				SBOCSPServer.TElOCSPServer server;
				server = new SBOCSPServer.TElOCSPServer();
				try {
					server.OnCertificateCheck += new SBOCSPCommon.TSBCertificateOCSPCheckEvent(this.HandleCertificateCheck);
					server.ConnectionId = connectionId;
					// signingStorage was filled by Iw at start; when it is empty, the OCSP server
					// gets no signing storage.
					if (signingStorage.Count > 0) server.SigningCertStorage = signingStorage;
					byte[] request = u.GetRequestBytes(connectionId);
					// A nonzero result ends the request with 500 and the result appended to the
					// body text. Only a result of 0 sends the reply bytes with status 200.
					int result = server.ProcessRequest(request, ref reply);
					if (result != 0) {
						u.SetResponseStatus(connectionId, 500);
						u.SetResponseString(connectionId, "Internal server error: " + zE.Gi(result));
						return;
					}
					
					u.SetResponseStatus(connectionId, 200);
					u.SetResponseHeader(connectionId, "Content-Type", "application/ocsp-response");
					u.SetResponseBytes(connectionId, reply);
				} finally {
					object serverObj = server;
					zE.J(ref serverObj);
					server = (SBOCSPServer.TElOCSPServer)serverObj;
				}
			} else {
				u.SetResponseStatus(connectionId, 405);
				base.e(sender, connectionId, requestParams, responseParams, ref handled);
			}
			
		}
		
		protected override void kr(string host, int port) {
			if (owner != null) owner.FireNotification("ListeningStarted", host + ":" + zE.Gi(port));
		}
		
		protected override void kj(string host, int port) {
			if (owner != null) owner.FireNotification("ListeningStopped", host + ":" + zE.Gi(port));
		}
		
		/// <summary>
		/// A non-SecureBlackbox exception is reported with code 425721857. The connection id -1
		/// marks an error not tied to a connection.
		/// </summary>
		protected override void Lr(System.Exception exception) {
			if (owner != null) {
				int errorCode;
				if (exception is SBTCPServer.EElTCPServerError) {
					errorCode = ((SBTCPServer.EElTCPServerError)exception).ErrorCode;
				} else if (exception is SBBaseClasses.ESecureBlackboxError) {
					errorCode = ((SBBaseClasses.ESecureBlackboxError)exception).ErrorCode;
				} else {
					errorCode = 425721857;
				}
				
				owner.FireError(-1L, errorCode, exception.Message);
			}
			
		}
		
		/// <summary>
		/// Every public list field starts out pointing at its matching own list; the request path
		/// is "/" and the period is 86400 seconds.
		/// </summary>
		public QfU(object component, object context) : base(component, context) {
			signingCert = null;
			caCert = null;
			ownCertificates = new QnT();
			certificates = ownCertificates;
			extraStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			signingStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			ownRevokedResponses = new bs();
			revokedResponses = ownRevokedResponses;
			ownGoodResponses = new bs();
			goodResponses = ownGoodResponses;
			requestPath = "/";
			updatePeriod = 86400;
		}
		
		/// <summary>
		/// Releases only the objects this class created, including the own lists but not lists the
		/// caller passed in, then lets the base finish.
		/// </summary>
		public override void Lu() {
			object obj = signingCert;
			zE.J(ref obj);
			signingCert = (Qnc)obj;
			obj = caCert;
			zE.J(ref obj);
			caCert = (Qnc)obj;
			obj = ownCertificates;
			zE.J(ref obj);
			ownCertificates = (QnT)obj;
			obj = extraStorage;
			zE.J(ref obj);
			extraStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = signingStorage;
			zE.J(ref obj);
			signingStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = ownRevokedResponses;
			zE.J(ref obj);
			ownRevokedResponses = (bs)obj;
			obj = ownGoodResponses;
			zE.J(ref obj);
			ownGoodResponses = (bs)obj;
			base.Lu();
		}
		
		/// <summary>
		/// The CA certificate is required, and a signing certificate, if set, must carry a private
		/// key. Both checks run before signingStorage is rebuilt and before base.Iw starts the
		/// server.
		/// </summary>
		public override void Iw() {
			if (caCert == null) zE.R(1048578, "No CA certificate provided");
			if (signingCert != null && !signingCert.A.PrivateKeyExists) zE.R(1048581, "The certificate does not have an associated private key");
			signingStorage.Clear();
			if (signingCert != null) signingStorage.Add((SBX509.TElX509Certificate)signingCert.A, true);
			this.l(0, "COCSPServer.BeforeStartServer.OCSPServer", ejl);
			base.Iw();
		}
		
		public override void Ie() {
			this.l(0, "COCSPServer.BeforeStopServer.OCSPServer", ejl);
			base.Ie();
		}
		
		/// <summary>
		/// Rebuilds the revoked list so that every certificate in ownCertificates is revoked; an
		/// empty certificate list just leaves it cleared. zi errors pass through unchanged, and any
		/// other exception goes to Qys.H.
		/// </summary>
		public void l() {
			int last, index, count;
			try {
				ownRevokedResponses.Clear();
				last = ownCertificates.K() - 1;
				index = 0;
				if (index <= last) {
					count = last + 1;
					do {
						ownRevokedResponses.Add(this.CreateResponse(ownCertificates.S(index)));
						index = index + 1;
					} while (index != count);
				}
				
			} catch (zi) {
				throw;
			} catch (System.Exception ex) {
				Qys.H(ex, "Operation failed");
			}
			
		}
		
		/// <summary>
		/// Rebuilds the good list from every certificate in ownCertificates. After both l() and
		/// E(), each certificate sits in both lists, and HandleCertificateCheck reports it as
		/// revoked.
		/// </summary>
		public void E() {
			int last, index, count;
			try {
				ownGoodResponses.Clear();
				last = ownCertificates.K() - 1;
				index = 0;
				if (index <= last) {
					count = last + 1;
					do {
						ownGoodResponses.Add(this.CreateResponse(ownCertificates.S(index)));
						index = index + 1;
					} while (index != count);
				}
				
			} catch (zi) {
				throw;
			} catch (System.Exception ex) {
				Qys.H(ex, "Operation failed");
			}
			
		}
		
		/// <summary>
		/// Answers one OCSP request without HTTP, using connection id 0. signingStorage is refilled
		/// here because Iw may not have run. basicOnly sets ProduceBasicRespOnly, and a nonzero
		/// result is thrown as zi.
		/// </summary>
		public byte[] b(byte[] request, bool basicOnly) {
			if (caCert == null) zE.R(1048578, "No CA certificate provided");
			if (signingCert != null && !signingCert.A.PrivateKeyExists) zE.R(1048581, "The certificate does not have an associated private key");
			byte[] reply;
			reply = zE.d();
			try {
				SBOCSPServer.TElOCSPServer server = new SBOCSPServer.TElOCSPServer();
				try {
					server.OnCertificateCheck += new SBOCSPCommon.TSBCertificateOCSPCheckEvent(this.HandleCertificateCheck);
					server.ConnectionId = 0L;
					signingStorage.Clear();
					if (signingCert != null) signingStorage.Add((SBX509.TElX509Certificate)signingCert.A, true);
					if (signingStorage.Count > 0) server.SigningCertStorage = signingStorage;
					server.ProduceBasicRespOnly = basicOnly;
					int result = server.ProcessRequest(request, ref reply);
					if (result != 0) throw new zi(result, "Failed to create a response");
				} finally {
					object serverObj = server;
					zE.J(ref serverObj);
					server = (SBOCSPServer.TElOCSPServer)serverObj;
				}
			} catch (zi) {
				throw;
			} catch (System.Exception ex) {
				Qys.H(ex, "Operation failed");
			}
			
			return reply;
		}
		
		public byte[] l(long connectionId) {
			return this.n(connectionId, "");
		}
		
		public string Q(long connectionId) {
			return this.J(connectionId, "");
		}
		
		/// <summary>
		/// Returns the shared wm instance, created once in wm's static constructor.
		/// </summary>
		public override zp.GL Ly() {
			return QfU.wm.Instance;
		}
		
		/// <summary>
		/// Factory registered for QfU: Lr reports the type and kF builds a new QfU for the given
		/// component and context.
		/// </summary>
		public class wm : xv.Gp {
			internal static readonly wm Instance;
			
			public wm() {
			}
			
			public override Type Lr() {
				return typeof(QfU);
			}
			
			static wm() {
				Instance = new QfU.wm();
			}
			
			public override object kF(object component, object context) {
				return new QfU(component, context);
			}
			
			public override void Lz() {
				base.Lz();
			}
			
			public override void IF() {
				base.IF();
			}
		}
	}
}
