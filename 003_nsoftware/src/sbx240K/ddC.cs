/*
 * Runs an HTTP(S) OCSP responder and answers each certificate status query from two in-memory
 * lists of entries, raising events on the owner (ffg) around every connection, request and status
 * decision. Entries are built from the certificates held in ffk, one list filled by y() and the
 * other by J(), and q searches the y() list first. go() checks the CA and signing certificates and
 * loads the signing storage before the server starts; o then handles each matching HTTP request
 * with a fresh TElOCSPServer. s() runs the same OCSP processing on a raw request without HTTP. dmG
 * holds IMAP mailbox state counters, and dmX is a list of dmu items.
 */
namespace sbx240K
{
	/// <summary>
	/// A class that implements an OCSP Responder.
	/// </summary>
	public class dmC : Kf
	{
	
		/// <summary>
		/// Owner that receives every Fire* event; it is set only by Ym when the owner is a dmm, and
		/// each handler skips its event while it is null.
		/// </summary>
		protected dmm ffg;
		
		protected ddf C;
		
		/// <summary>
		/// Signing certificate storage given to each TElOCSPServer; go() and s() refill it with
		/// only the signing certificate C, and it is passed on only when non-empty.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage ffh;
		
		protected ddf ffi;
		
		/// <summary>
		/// Bytes taken from the CA certificate by dB() in J(ddf); every entry built by P copies
		/// them.
		/// </summary>
		protected System.Byte[] ffj;
		
		/// <summary>
		/// Owned certificate list; ffl either points to it or is null, and the setter M copies into
		/// it instead of keeping the caller's object.
		/// </summary>
		protected ddH ffk;
		
		protected ddH ffl;
		
		protected SBCustomCertStorage.TElMemoryCertStorage ffm;
		
		/// <summary>
		/// Owned entry list filled by J() and searched second by q; ffo aliases it the same way ffl
		/// aliases ffk.
		/// </summary>
		protected LK ffn;
		
		protected LK ffo;
		
		/// <summary>
		/// Owned entry list filled by y() and searched first by q; g aliases it or is null.
		/// </summary>
		protected LK v;
		
		protected LK g;
		
		protected System.String ffp;
		
		/// <summary>
		/// Seconds added to the current time to get each entry's next update; ResetSettings sets
		/// 86400, so an entry built at 12:00 UTC gets 12:00 UTC the following day.
		/// </summary>
		protected System.Int32 ffq;
		
		/// <summary>
		/// Restores defaults: clears both certificates through their setters, empties the owned
		/// lists and storages, and sets the path to "/" and the interval to one day; the
		/// constructor and ve() both call it.
		/// </summary>
		private  void  ResetSettings()
		{
			dmC self = this;
			self.Q(null);
			self.J((ddf)null);
			self.ffk.Clear();
			self.ffm.Clear();
			self.ffh.Clear();
			self.v.Clear();
			self.ffn.Clear();
			self.ffp = "/";
			self.ffq = 86400;
		}
		
		protected internal override  void  Ym(System.Object owner, System.Object context)
		{
			if (owner is dmm)
				this.ffg = (dmm)owner;
		}
		
		/// <summary>
		/// Creates the listening server as an HTTPS server, keeps a typed reference in eqp for the
		/// request handlers, and sets its home page to "/".
		/// </summary>
		protected internal override SBSSLServer.TElSimpleSSLServer gH()
		{
			SBSSLServer.TElSimpleSSLServer server;
			server = new SBHTTPSServer.TElSimpleHTTPSServer();
			this.eqp = server as SBHTTPSServer.TElSimpleHTTPSServer;
			this.eqp.HomePage = "/";
			return server;
		}
		
		/// <summary>
		/// Builds one list entry for a certificate, stamping two fields with the current UTC time
		/// and one with now plus ffq seconds, and copying the certificate's dO() value, the CA
		/// bytes ffj and the issuer name bytes from E.
		/// </summary>
		protected  Lv P(ddf certificate)
		{
			dmC self = this;
			Lv entry = new Lv();
			System.DateTime now, nextUpdate;
			now = SBDateUtils.__Global.DateTimeUtcNow();
			nextUpdate = SBDateUtils.__Global.DateTimeAddSeconds(now, self.ffq);
			entry.E(Qe.M(now));
			entry.N(Qe.M(nextUpdate));
			entry.G(1);
			entry.u(certificate.dO());
			entry.O(self.ffj);
			entry.R(self.E(certificate));
			entry.L(Qe.M(now));
			return entry;
		}
		
		/// <summary>
		/// Encodes the certificate's issuer RDN into an ASN.1 tag and returns the bytes saved from
		/// it; the tag is released in finally even if encoding throws.
		/// </summary>
		protected  System.Byte[] E(ddf certificate)
		{
			SBASN1Tree.TElASN1ConstrainedTag tag =
				SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			
			System.Byte[] result = null;
			int size;
			
			try
			{
				certificate.fL().IssuerRDN.SaveToTag(tag);
				size = 0;
				// The tag is saved twice: the first call starts from a null buffer and size 0, and
				// after each call the buffer goes through Qe.P with the size reported.
				tag.SaveToBuffer(ref result, ref size);
				result = Qe.P(result, size);
				tag.SaveToBuffer(ref result, ref size);
				result = Qe.P(result, size);
			}
			finally
			{
				System.Object tempObj = tag;
				Qe.G(ref tempObj);
				tag = (SBASN1Tree.TElASN1ConstrainedTag)tempObj;
			}
			
			return result;
		}
		
		/// <summary>
		/// Hashes a byte array with the algorithm given by OID, which is how n compares stored
		/// bytes with the hashes carried in a request; a null array is hashed as zero bytes.
		/// </summary>
		protected  System.Byte[] d(System.Byte[] data, System.Byte[] hashAlgorithm)
		{
			SBHashFunction.TElHashFunction hash =
				new SBHashFunction.TElHashFunction(hashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);

			try
			{
				hash.Update(data, 0, data == null?0:((System.Array)data).Length);
				return hash.Finish();
			}
			finally
			{
				System.Object tempObj = hash;
				Qe.G(ref tempObj);
				hash = (SBHashFunction.TElHashFunction)tempObj;
			}
		}
		
		/// <summary>
		/// Linear search for the first entry whose serial equals the requested one and whose two
		/// stored byte values, hashed with the request's algorithm, equal the issuer name and key
		/// hashes; returns null on an empty list or no match.
		/// </summary>
		protected  Lv n(LK list, System.Byte[] hashAlgorithm, System.Byte[] issuerNameHash, System.Byte[] issuerKeyHash, System.Byte[] serialNumber)
		{
			dmC self = this;
			Lv found = null;
			// list.P() serves as the count; for a list of 3, last becomes 2, then 3 after the
			// increment, so the loop visits indexes 0, 1 and 2.
			int last = list.P() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do 
				{
					Lv entry = list.Q(index) as Lv;
					// The serial is compared first, so the two hashes are computed only for
					// entries with a matching serial.
					if (SBBufferUtils.__Global.CompareContent(serialNumber, entry.L()))
					{
						System.Byte[] nameHash = self.d(entry.O(), hashAlgorithm);
						System.Byte[] keyHash = self.d(entry.J(), hashAlgorithm);
						if (SBBufferUtils.__Global.CompareContent(nameHash, issuerNameHash) && SBBufferUtils.__Global.CompareContent(keyHash, issuerKeyHash))
						{
							found = entry;
							return found;
						}
					}
					index++;
				}
				while (index != last);
			}
			return found;
		}
		
		/// <summary>
		/// The certificate used to sign responses; it must have a private key.
		/// </summary>
		public ddf X()
		{
			return this.C;
		}
		
		/// <summary>
		/// The certificate used to sign responses; it must have a private key.
		/// </summary>
		public  void  Q(ddf certificate)
		{
			// The old certificate is handed to Qe.G by reference and the field keeps what that
			// leaves; a new one is stored only when zs.dB accepts the argument, and then as a deep
			// copy made with Clone.
			object oldCertificate = this.C;
			Qe.G(ref oldCertificate);
			this.C = (ddf)oldCertificate;
			if (zs.dB(certificate))
			{
				this.C = new ddf();
				certificate.fL().Clone(this.C.fL(), true);
			}
		}
		
		/// <summary>
		/// The CA certificate.
		/// </summary>
		public ddf V()
		{
			return ffi;
		}
		
		/// <summary>
		/// The CA certificate.
		/// </summary>
		public  void  J(ddf certificate)
		{
			// Same replace-and-copy rule as Q, for the CA certificate.
			object oldCertificate = ffi;
			Qe.G(ref oldCertificate);
			ffi = (ddf)oldCertificate;
			if (zs.dB(certificate))
			{
				ffi = new ddf();
				certificate.fL().Clone(ffi.fL(), true);
				// ffj is refreshed only when a new CA certificate is stored, so entries built
				// later by P carry bytes from this certificate.
				ffj = ffi.dB();
			}
		}
		
		public ddH O()
		{
			return ffl;
		}
		
		public  void  M(ddH value)
		{
			// Passing the current alias or the owned list does nothing, which avoids copying the
			// list into itself; an accepted value is copied with Ya into ffk, while a rejected one
			// empties ffk and sets the alias to null.
			if (value != ffl && value != ffk)
			if (zs.dB(value))
			{
				ffk.Ya(value);
				ffl = ffk;
			}
			else
			{
				ffk.Clear();
				ffl = null;
			}
		}
		
		public LK s()
		{
			return ffo;
		}
		
		public  void  T(LK value)
		{
			// Same copy-or-clear rule as M, for the list filled by J().
			if (value != ffo && value != ffn)
			if (zs.dB(value))
			{
				ffn.Ya(value);
				ffo = ffn;
			}
			else
			{
				ffn.Clear();
				ffo = null;
			}
		}
		
		public LK k()
		{
			return g;
		}
		
		public  void  V(LK value)
		{
			// Same copy-or-clear rule as M, for the list filled by y().
			if (value != g && value != v)
			if (zs.dB(value))
			{
				v.Ya(value);
				g = v;
			}
			else
			{
				v.Clear();
				g = null;
			}
		}
		
		/// <summary>
		/// The request path at which OCSP requests are accepted.
		/// </summary>
		public System.String E()
		{
			return ffp;
		}
		
		/// <summary>
		/// The request path at which OCSP requests are accepted.
		/// </summary>
		public  void  h(System.String value)
		{
			ffp = value;
		}
		
		/// <summary>
		/// The number of seconds until the next update.
		/// </summary>
		public System.Int32 I()
		{
			return ffq;
		}
		
		/// <summary>
		/// The number of seconds until the next update.
		/// </summary>
		public  void  G(System.Int32 value)
		{
			ffq = value;
		}
		
		/// <summary>
		/// This is an event handler for the TElOCSPServer.OnCertificateCheck event.
		/// </summary>
		protected  void  q(System.Object sender, System.Byte[] hashAlgorithm, System.Byte[] issuerNameHash, System.Byte[] issuerKeyHash, System.Byte[] serialNumber, ref System.Int16 certStatus, ref System.Int32 reason, ref System.DateTime revocationTime, ref System.DateTime thisUpdate, ref System.DateTime nextUpdate)
		{
			// Answers one certificate status query: looks up the serial and issuer hashes in the
			// y() list, then the J() list, lets the owner override the result, and writes the
			// final values back through the ref parameters.
			dmC self = this;
			System.Int32 status = 0, reasonCode = 0;
			
			// A hit here sets status 2 and takes the reason code from the entry; only on a miss is
			// the second list searched, which yields status 1, and a miss in both leaves status
			// and reason at 0.
			Lv entry = self.n(self.v, hashAlgorithm, issuerNameHash, issuerKeyHash, serialNumber);
			if (entry != null)
			{
				status = 2;
				reasonCode = entry.X();
			}
			else
			{
				entry = self.n(self.ffn, hashAlgorithm, issuerNameHash, issuerKeyHash, serialNumber);
				if (entry != null)
					status = 1;
			}
			
			System.String[] revocationTimes, thisUpdates, nextUpdates;
			// The three times are wrapped as strings so the owner's event can replace them; when
			// no entry matched, each starts as an empty string.
			if (entry != null)
			{
				revocationTimes = Qe.vN(entry.u());
				thisUpdates = Qe.vN(entry.s());
				nextUpdates = Qe.vN(entry.G());
			}
			else
			{
				revocationTimes = Qe.vN("");
				thisUpdates = Qe.vN("");
				nextUpdates = Qe.vN("");
			}
			
			if (self.ffg != null)
			{
				// Status and reason are wrapped by Qe.vX and read back with Qe.vt after the event,
				// so whatever the owner's handler sets becomes the answer.
				System.Int32[] statusRef = Qe.vX(status);
				System.Int32[] reasonRef = Qe.vX(reasonCode);
				System.Int32 hashAlgorithmId = SBConstants.__Global.GetHashAlgorithmByOID(hashAlgorithm);
				System.String hashAlgorithmName;
				// When GetHashAlgorithmByOID returns 32767, the event gets the OID in string form
				// instead of an algorithm name.
				if (hashAlgorithmId != 32767)
					hashAlgorithmName = dda.Ly(hashAlgorithmId);
				else
					hashAlgorithmName = SBStrUtils.__Global.OIDToStr(hashAlgorithm);

				self.ffg.FireStatusRequest((sender as SBOCSPServer.TElOCSPServer).ConnectionId, hashAlgorithmName, issuerNameHash, issuerKeyHash, serialNumber, statusRef, reasonRef, revocationTimes, thisUpdates, nextUpdates);

				status = Qe.vt(statusRef);
				reasonCode = Qe.vt(reasonRef);
			}

			// Status and reason are mapped by dda.E and dda.P, and the time strings are converted
			// back to DateTime values, before they return to the OCSP server.
			certStatus = dda.E(status);
			reason = dda.P(reasonCode);
			revocationTime = Qe.N(Qe.va(revocationTimes));
			thisUpdate = Qe.N(Qe.va(thisUpdates));
			nextUpdate = Qe.N(Qe.va(nextUpdates));
		}
		
		protected internal override  void  vt(System.Object sender)
		{
			dmC self = this;
			if (self.ffg != null)
				self.ffg.FireTLSEstablished(self.A(sender));
		}
		
		protected internal override  void  Yf(System.Object sender, SBUtils.TSBCloseReason closeReason)
		{
			dmC self = this;
			if (self.ffg != null)
				self.ffg.FireTLSShutdown(self.A(sender));
		}
		
		/// <summary>
		/// Lets the owner veto an incoming connection by address and port; with no owner the accept
		/// value passes through unchanged.
		/// </summary>
		protected internal override  void  l(System.Object sender, SBSocket.TElSocket socket, ref System.Boolean accept)
		{
			if (this.ffg != null)
			{
				System.Boolean[] acceptRef = Qe.vq(accept);
				this.ffg.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
				accept = Qe.vj(acceptRef);
			}
		}
		
		protected internal override  void  f(System.Object sender, System.Int64 connectionId, SBSocket.TElSocket socket)
		{
			if (this.ffg != null)
				this.ffg.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
		}
		
		protected internal override  void  vz(System.Object sender)
		{
			dmC self = this;
			if (self.ffg != null)
				self.ffg.FireDisconnect(self.A(sender));
		}
		
		protected internal override  void  f(System.Object sender, System.Int32 errorCode, System.Boolean fatal, System.Boolean remote)
		{
			dmC self = this;
			if (self.ffg != null)
				self.ffg.FireError(self.A(sender), errorCode, fatal, remote, "");
		}
		
		protected internal override  void  r(System.Object sender, System.Int64 connectionId, System.Byte[] data)
		{
		}
		
		/// <summary>
		/// Certificate validation is left to the owner only for a certificate with no chain or one
		/// that is first in its own chain; acceptance starts false, so with no owner such a
		/// certificate is marked invalid, while any other certificate keeps the validity it came
		/// with.
		/// </summary>
		protected internal override  void  r(System.Object sender, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref System.Int32 reason)
		{
			dmC self = this;
			
			if (certificate.Chain == null || certificate.Chain[0].Equals(certificate))
			{
				System.Boolean[] acceptRef = Qe.vq(false);
				if (self.ffg != null)
					self.ffg.FireTLSCertValidate(self.A(sender), acceptRef);
				if (Qe.vj(acceptRef))
					validity = SBX509.TSBCertificateValidity.cvOk;
				else
					validity = SBX509.TSBCertificateValidity.cvInvalid;
			}
		}
		
		protected internal override  void  l(System.Object sender, System.Int64 connectionId, System.String text, System.Int32 number)
		{
		}
		
		/// <summary>
		/// Passes HTTP authentication details to the owner; with no owner the allow flag keeps its
		/// incoming value.
		/// </summary>
		protected internal override  void  Y(System.Object sender, System.Int64 connectionId, System.String httpMethod, System.String uri, System.String authMethod, System.String username, System.String password, ref System.Boolean allow)
		{
			System.Boolean[] allowRef = Qe.vq(allow);
			if (this.ffg != null)
				this.ffg.FireAuthAttempt(connectionId, httpMethod, uri, authMethod, username, password, allowRef);
			allow = Qe.vj(allowRef);
		}
		
		/// <summary>
		/// Handles HTTP requests: only method code 1 sent to exactly the configured path is treated
		/// as OCSP, and the body is processed by a new TElOCSPServer whose status queries go to q.
		/// </summary>
		protected internal override  void  o(System.Object sender, System.Int64 connectionId, SBHTTPSServer.TElHTTPServerRequestParams request, SBHTTPSServer.TElHTTPServerResponseParams response, ref System.Boolean handled)
		{
			System.Byte[] responseBytes = null;
			
			if ((int)request.Method == 1 && SBStrUtils.__Global.StringEquals(request.URL, this.ffp))
			{
				handled = true;
				System.String contentType = this.eqp.GetRequestHeader(connectionId, "Content-Type");
				// A request with any other Content-Type gets 415 and no OCSP processing, but is
				// still marked handled.
				if (!SBStrUtils.__Global.StringEquals(contentType, "application/ocsp-request"))
				{
					this.eqp.SetResponseStatus(connectionId, 415);
					return ;
				}
				
				SBOCSPServer.TElOCSPServer ocspServer = new SBOCSPServer.TElOCSPServer();
				try
				{
					ocspServer.OnCertificateCheck += new SBOCSPCommon.TSBCertificateOCSPCheckEvent(this.q);
					ocspServer.ConnectionId = connectionId;
					// The signing storage is attached only when go() put a signing certificate
					// into it.
					if (this.ffh.Count > 0)
						ocspServer.SigningCertStorage = this.ffh;
					
					System.Byte[] requestBytes = this.eqp.GetRequestBytes(connectionId);
					// A non-zero result becomes a 500 response with the code in its text; zero
					// returns 200 with the encoded OCSP response and its content type.
					System.Int32 result = ocspServer.ProcessRequest(requestBytes, ref responseBytes);
					if (result != 0)
					{
						this.eqp.SetResponseStatus(connectionId, 500);
						this.eqp.SetResponseString(connectionId, "Internal server error: " + Qe.Wv(result));
						return ;
					}
					else
					{
						this.eqp.SetResponseStatus(connectionId, 200);
						this.eqp.SetResponseHeader(connectionId, "Content-Type", "application/ocsp-response");
						this.eqp.SetResponseBytes(connectionId, responseBytes);
					}
				}
				finally
				{
					System.Object tempObj5 = ocspServer;
					Qe.G(ref tempObj5);
					ocspServer = (SBOCSPServer.TElOCSPServer)tempObj5;
				}
			}
			else
			{
				// Any other method or path gets 405 before the base handler is called, which may
				// still change the response.
				this.eqp.SetResponseStatus(connectionId, 405);
				base.o(sender, connectionId, request, response, ref handled);
			}
		}
		
		protected internal override  void  Yr(System.String address, System.Int32 port)
		{
			if (this.ffg != null)
				this.ffg.FireNotification("ListeningStarted", address + ":" + Qe.Wv(port));
		}
		
		protected internal override  void  Yq(System.String address, System.Int32 port)
		{
			if (this.ffg != null)
				this.ffg.FireNotification("ListeningStopped", address + ":" + Qe.Wv(port));
		}

		/// <summary>
		/// Reports a server-level exception to the owner as a fatal, local error with connection id
		/// -1, using the error's own code for the two known exception types and a fixed code for
		/// any other.
		/// </summary>
		protected internal override  void  gC(System.Exception error)
		{
			if (this.ffg != null)
			{
				int code;
				
				if (error is SBTCPServer.EElTCPServerError)
					code = ((SBTCPServer.EElTCPServerError) error).ErrorCode;
				else if (error is SBBaseClasses.ESecureBlackboxError)
					code = ((SBBaseClasses.ESecureBlackboxError) error).ErrorCode;
				else
					code = 425721857;

				this.ffg.FireError(-1, code, true, false, error.Message);
			}
		}

		/// <summary>
		/// Resets the base state first, then this class's settings.
		/// </summary>
		protected internal override  void  ve()
		{
			dmC self = this;
			base.ve();
			self.ResetSettings();
		}
		
		/// <summary>
		/// Creates the owned lists and storages and points each alias field at its owned list
		/// before ResetSettings, whose Clear calls need those objects to exist.
		/// </summary>
		public dmC(object owner, object context)
		: base(owner, context)
		{
			dmC self = this;
			self.C = null;
			self.ffi = null;
			self.ffk = new ddH();
			self.ffl = self.ffk;
			self.ffm = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			self.ffh = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			self.v = new LK();
			self.g = self.v;
			self.ffn = new LK();
			self.ffo = self.ffn;
			self.ResetSettings();
		}
		
		/// <summary>
		/// Hands each owned object to Qe.G and stores what comes back, before the base class does
		/// its part.
		/// </summary>
		public override void vo()
		{
			object field = this.C;
			Qe.G(ref field);
			this.C = (ddf)field;
			field = this.ffi;
			Qe.G(ref field);
			this.ffi = (ddf)field;
			field = this.ffk;
			Qe.G(ref field);
			this.ffk = (ddH)field;
			field = this.ffm;
			Qe.G(ref field);
			this.ffm = (SBCustomCertStorage.TElMemoryCertStorage)field;
			field = this.ffh;
			Qe.G(ref field);
			this.ffh = (SBCustomCertStorage.TElMemoryCertStorage)field;
			field = this.v;
			Qe.G(ref field);
			this.v = (LK)field;
			field = this.ffn;
			Qe.G(ref field);
			this.ffn = (LK)field;
			base.vo();
		}
		
		/// <summary>
		/// Before the server starts, a missing CA certificate raises an error, as does a signing
		/// certificate without a private key; the signing storage is then refilled so that o uses
		/// the current certificate.
		/// </summary>
		public override  void  go()
		{
			dmC self = this;
			if (self.ffi == null)
				Qe.y(1048578, "No CA certificate provided");
			if (self.C != null)
				if (!self.C.fL().PrivateKeyExists)
					Qe.y(1048581, "The certificate does not have an associated private key");
			
			self.ffh.Clear();
			if (self.C != null)
				self.ffh.Add(self.C.fL(), true);

			self.J(0, "COCSPServer.BeforeStartServer.OCSPServer", self.ezt);
			base.go();
		}
		
		public override  void  gn()
		{
			dmC self = this;
			self.J(0, "COCSPServer.BeforeStopServer.OCSPServer", self.ezt);
			base.gn();
		}
		
		/// <summary>
		/// Rebuilds the list searched first by q with one entry per certificate in ffk; Qr
		/// exceptions propagate as they are, and any other exception goes to zs.u with a generic
		/// message.
		/// </summary>
		public  void  y()
		{
			dmC self = this;
			try
			{
				self.v.Clear();
				int last = self.ffk.P() - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do 
					{
						// Each entry is stamped at the moment it is built, so rebuilding the list
						// refreshes every update time.
						self.v.df(self.P(self.ffk.A(index)));
						index++;
					}
					while (index != last);
				}
			}
			catch (Qr)
			{
				throw;
			}
			catch (System.Exception error)
			{
				zs.u(error, "Operation failed");
			}
		}
		
		/// <summary>
		/// Rebuilds the list searched second by q from the same certificates in ffk, with the same
		/// exception handling as y().
		/// </summary>
		public  void  J()
		{
			dmC self = this;
			try
			{
				self.ffn.Clear();
				int last = self.ffk.P() - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do 
					{
						self.ffn.df(self.P(self.ffk.A(index)));
						index++;
					}
					while (index != last);
				}
			}
			catch (Qr)
			{
				throw;
			}
			catch (System.Exception error)
			{
				zs.u(error, "Operation failed");
			}
		}
		
		/// <summary>
		/// Produces a response based on a given OCSP request.
		/// </summary>
		public  System.Byte[] s(System.Byte[] request, System.Boolean basicResponseOnly)
		{
			
			// Processes a raw OCSP request without HTTP, with the same certificate checks as go();
			// the signing storage is refilled here because go() may never have run.
			if (ffi == null)
				Qe.y(1048578, "No CA certificate provided");
			if (C != null)
				if (!C.fL().PrivateKeyExists)
					Qe.y(1048581, "The certificate does not have an associated private key");
			
			// The response starts from Qe.u() and is returned even when zs.u handles a non-Qr
			// exception, so the caller may receive that initial value.
			System.Byte[] response = Qe.u();
			try
			{
				SBOCSPServer.TElOCSPServer ocspServer = new SBOCSPServer.TElOCSPServer();
				try
				{
					ocspServer.OnCertificateCheck += new SBOCSPCommon.TSBCertificateOCSPCheckEvent(this.q);
					// Connection id 0 is what the owner's status event receives for requests made
					// this way.
					ocspServer.ConnectionId = 0;
					ffh.Clear();
					if (C != null)
						ffh.Add(C.fL(), true);
					
					if (ffh.Count > 0)
						ocspServer.SigningCertStorage = ffh;

					ocspServer.ProduceBasicRespOnly = basicResponseOnly;
					// A non-zero result is raised as a Qr with that code, and the catch below
					// rethrows it unchanged.
					int result = ocspServer.ProcessRequest(request, ref response);
					if (result != 0)
						throw new Qr(result, "Failed to create a response");
				}
				finally
				{
					System.Object tempObj4 = ocspServer;
					Qe.G(ref tempObj4);
					ocspServer = (SBOCSPServer.TElOCSPServer)tempObj4;
				}
			}
			catch (Qr)
			{
				throw;
			}
			catch (System.Exception error)
			{
				zs.u(error, "Operation failed");
			}
			
			return response;
		}
		
		public  System.Byte[] F(System.Int64 connectionId)
		{
			dmC self = this;
			return self.Yl(connectionId, "");
		}
		
		public  System.String I(System.Int64 connectionId)
		{
			dmC self = this;
			return self.Ya(connectionId, "");
		}
		
		/// <summary>
		/// Returns the shared iX instance that describes and creates this class.
		/// </summary>
		public override QH.Xe vl()
		{
			return dmC.iX.D;
		}
		
		/// <summary>
		/// Type descriptor and factory for dmC: vf reports the type and w builds a new instance for
		/// a given owner and context.
		/// </summary>
		public class iX:  Kf.Xt
		{
			
			/// <summary>
			/// Single shared instance, created once by the static constructor.
			/// </summary>
			internal static readonly dmC.iX D;
			
			public iX()
			{
			}
			
			public override System.Type vf()
			{
				return typeof(dmC);
			}
			
			static iX()
			{
				D = new dmC.iX();
			}
			
			public override System.Object w(System.Object owner, System.Object context)
			{
				return new dmC(owner, context);
			}
			
			public override  void  vr()
			{
				base.vr();
			}
			
			public override  void  vq()
			{
				base.vq();
			}
		}
	}

	/// <summary>
	/// Holds the state of one selected IMAP mailbox plus a command result code, filled from
	/// TElIMAPMailBoxState values or set field by field.
	/// </summary>
	public  class dmG:  Qm
	{
		
		/// <summary>
		/// Flags value converted by dnw.ni from the state's Flags.
		/// </summary>
		protected internal System.Int32 C = 0;

		/// <summary>
		/// A command execution status.
		/// </summary>
		protected internal System.String ffr;
		
		/// <summary>
		/// UIDNEXT value from SELECT response, (server may omit UIDNEXT), zero is unknown.
		/// </summary>
		protected internal System.Int32 ffs = 0;
		
		/// <summary>
		/// PERMANENTFLAGS as received
		/// </summary>
		protected internal System.Int32 fft = 0;
		
		/// <summary>
		/// Whether the mailbox is read-only.
		/// </summary>
		protected internal System.Boolean o = false;
		
		/// <summary>
		/// Number of messages have flag \Recent.
		/// </summary>
		protected internal System.Int32 v = 0;
		
		/// <summary>
		/// Number of messages in selected mail box folder
		/// </summary>
		protected internal System.Int32 ffu = 0;
		
		/// <summary>
		/// UIDValidity value from SELECT response
		/// </summary>
		protected internal System.Int32 X = 0;

		/// <summary>
		/// Number of unseen messages in the folder.
		/// </summary>
		protected internal System.Int32 i = 0;
		
		/// <summary>
		/// Zeroes every counter and flag but leaves ffr, the result code, as it is.
		/// </summary>
		protected internal  void  E()
		{
			this.C = 0;
			this.ffs = 0;
			this.fft = 0;
			this.o = false;
			this.v = 0;
			this.ffu = 0;
			this.X = 0;
			this.i = 0;
		}
		
		/// <summary>
		/// A null state resets everything; otherwise every field except the unseen count i is taken
		/// from the state, and o is the negation of ReadWrite.
		/// </summary>
		protected internal  void  E(SBIMAPClient.TElIMAPMailBoxState state)
		{
			dmG self = this;
			if (state == null)
			{
				self.E();
				return ;
			}
			
			self.C = dnw.ni(state.Flags);
			self.ffs = state.NextUID;
			self.fft = dnw.ni(state.PermanentFlags);
			self.o = !state.ReadWrite;
			self.v = state.RecentMessages;
			self.ffu = state.TotalMessages;
			self.X = state.UIDValidity;
		}
		
		/// <summary>
		/// Partial update: a null state leaves all fields alone, while a non-null one refreshes the
		/// next UID, recent, total, UID validity and unseen counts but not the flags or read-only
		/// status.
		/// </summary>
		protected internal  void  V(SBIMAPClient.TElIMAPMailBoxState state)
		{
			if (state == null)
				return ;
			
			this.ffs = state.NextUID;
			this.v = state.RecentMessages;
			this.ffu = state.TotalMessages;
			this.X = state.UIDValidity;
			this.i = state.UnseenMessages;
		}
		
		protected internal  void  A(System.Int32 value)
		{
			this.ffs = value;
		}
		
		protected internal  void  O(System.Int32 value)
		{
			this.v = value;
		}
		
		protected internal  void  y(System.Int32 value)
		{
			this.ffu = value;
		}
		
		protected internal  void  W(System.Int32 value)
		{
			this.X = value;
		}
		
		protected internal  void  J(System.Int32 value)
		{
			this.i = value;
		}
		
		/// <summary>
		/// Starts with the result code from Qe.G() and all counters zeroed.
		/// </summary>
		public dmG()
		:base()
		{
			dmG self = this;
			self.ffr = Qe.G();
			self.E();
		}
		
		public dmG(System.String resultCode):this()
		{
			this.ffr = resultCode;
		}
		
		public override void vo()
		{
			base.vo();
		}
		
		/// <summary>
		/// Copies another dmG field by field, including the result code; a null source only resets
		/// the counters, and a source of another type goes to Qe.Q() before anything is copied.
		/// </summary>
		public override void YB(Qm source)
		{
			dmG self = this;
			if (source == null)
			{
				self.E();
				return ;
			}
			
			if ((System.Object) (source as dmG) == null)
				Qe.Q();
			base.YB(source);
			self.C = (source as dmG).C;
			self.ffr = (source as dmG).ffr;
			self.ffs = (source as dmG).ffs;
			self.fft = (source as dmG).fft;
			self.o = (source as dmG).o;
			self.v = (source as dmG).v;
			self.ffu = (source as dmG).ffu;
			self.X = (source as dmG).X;
			self.i = (source as dmG).i;
		}
		
		public override Qm vS()
		{
			return new dmG();
		}
		
		public System.Int32 W()
		{
			return this.C;
		}
		
		public System.String c()
		{
			return this.ffr;
		}
		
		public System.Int32 h()
		{
			return this.ffs;
		}
		
		public System.Int32 G()
		{
			return this.fft;
		}
		
		public System.Boolean u()
		{
			return this.o;
		}
		
		public System.Int32 b()
		{
			return this.v;
		}
		
		public System.Int32 M()
		{
			return this.ffu;
		}
		
		public System.Int32 Q()
		{
			return this.X;
		}
		
		public System.Int32 T()
		{
			return this.i;
		}
		
		/// <spec>ResultCode implementation</spec>
		[System.Runtime.CompilerServices.SpecialName]
		public System.String F()
		{
			dmG self = this;
			return self.c();
		}
		
		/// <spec>ResultCode implementation</spec> 
		[System.Runtime.CompilerServices.SpecialName]
		public void  T(System.String value)
		{
			this.ffr = value;
		}
		
		/// <spec>NextUID implementation</spec>
		[System.Runtime.CompilerServices.SpecialName]
		public  void  b(System.Int32 value)
		{
			dmG self = this;
			self.A(value);
		}
		
		/// <spec>RecentMessages implementation</spec>
		[System.Runtime.CompilerServices.SpecialName]
		public  System.Int32 V()
		{
			dmG self = this;
			return self.b();
		}
		
		/// <spec>RecentMessages implementation</spec>
		[System.Runtime.CompilerServices.SpecialName]
		public  void  c(System.Int32 value)
		{
			dmG self = this;
			self.O(value);
		}
		
		/// <spec>TotalMessages implementation</spec>
		[System.Runtime.CompilerServices.SpecialName]
		public  System.Int32 A()
		{
			dmG self = this;
			return self.M();
		}
		
		/// <spec>TotalMessages implementation</spec>
		[System.Runtime.CompilerServices.SpecialName]
		public  void  nU(System.Int32 value)
		{
			dmG self = this;
			self.y(value);
		}
		
		/// <spec>UIDValidity implementation</spec>
		[System.Runtime.CompilerServices.SpecialName]
		public  void  nn(System.Int32 value)
		{
			dmG self = this;
			self.W(value);
		}
		
		/// <spec>UnseenMessages implementation</spec>
		[System.Runtime.CompilerServices.SpecialName]
		public  System.Int32 DE()
		{
			dmG self = this;
			return self.T();
		}
		
		/// <spec>UnseenMessages implementation</spec>
		[System.Runtime.CompilerServices.SpecialName]
		public  void  nl(System.Int32 value)
		{
			dmG self = this;
			self.J(value);
		}
	}

	/// <summary>
	/// Collection of dmu items that also exposes IList; vU supplies new dmu elements and vn new
	/// empty lists of this type.
	/// </summary>
	public  class dmX:  QC, System.Collections.IList
	{
		
		/// <summary>
		/// Returns the item at the index cast to dmu, or null when that item is of another type.
		/// </summary>
		protected internal dmu W(System.Int32 index)
		{
			dmX self = this;
			return self.Q(index) as dmu;
		}
		
		public dmX()
		{
		}
		
		public override void vo()
		{
			base.vo();
		}
		
		public override Qm vU()
		{
			return new dmu();
		}
		
		public override QC vn()
		{
			return new dmX();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public dmu F(System.Int32 index)
		{
			dmX self = this;
			return self.W(index);
		}
	}
}
