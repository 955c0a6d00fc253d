/*
 * Runs an OCSP responder over HTTP(S). D accepts POSTs of application/ocsp-request at requestPath,
 * builds a TElOCSPServer for each request, and answers each certificate query through
 * HandleCertificateCheck. That handler looks the serial up in the revoked list first and the good
 * list second, then lets the hSb event sink change the result. W and k fill those lists from
 * certListStore, one entry per certificate, each stamped with the CA key hash and a window of
 * updatePeriod seconds. bt must run before start: it checks the certificates and loads
 * signingCertStorage, which D reads on every request, while e does the same work for a request
 * held in memory.
 */
using System;

#pragma warning disable 1591

namespace sbx240G
{
	public class hSE : 
		VV
	{
		/// <summary>
		/// Set by RN only when the source is an hSb, and every Fire call below checks it for null.
		/// Without a sink, requests get the lists' results unchanged and every leaf TLS client
		/// certificate is rejected.
		/// </summary>
		protected hSb eventSink;
		/// <summary>
		/// Owned copy made by L. bt and e load it into signingCertStorage, and that storage is what
		/// the OCSP engine is given.
		/// </summary>
		protected hdI signingCert;
		protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;
		protected hdI caCert;
		/// <summary>
		/// Taken from caCert.bU() in j and written into every entry that CreateEntry makes. j(null)
		/// leaves it at its last value, and it is null if j never received a certificate.
		/// </summary>
		protected byte[] caKeyHash;
		/// <summary>
		/// certListStore is the owned list. certList is either that same object or null after
		/// B(null), so callers of P must handle null.
		/// </summary>
		protected hdJ certListStore;
		protected hdJ certList;
		protected SBCustomCertStorage.TElMemoryCertStorage extraCertStorage;
		/// <summary>
		/// Each store/reference pair follows the certList pattern. HandleCertificateCheck searches
		/// the store fields, not the public references.
		/// </summary>
		protected bE goodEntriesStore;
		protected bE goodEntries;
		protected bE revokedEntriesStore;
		protected bE revokedEntries;
		protected string requestPath;
		/// <summary>
		/// Seconds between an entry's current time and its next-update time. ResetSettings sets
		/// 86400, which is one day.
		/// </summary>
		protected int updatePeriod;

		/// <summary>
		/// Returns the configuration to its defaults. The stores are cleared in place rather than
		/// replaced, so public references that point at them stay valid. Called from the
		/// constructor and from Fm.
		/// </summary>
		private void ResetSettings()
		{
			L((hdI)null);
			j((hdI)null);
			certListStore.Clear();
			extraCertStorage.Clear();
			signingCertStorage.Clear();
			revokedEntriesStore.Clear();
			goodEntriesStore.Clear();
			requestPath = "/";
			updatePeriod = 86400;
		}
		
		/// <summary>
		/// Only an hSb source becomes the event sink; any other source leaves the current sink
		/// unchanged.
		/// </summary>
		protected override void RN(object source, object context)
		{
			if (source is hSb)
				this.eventSink = ((hSb)source);
		}
		
		/// <summary>
		/// Creates the HTTPS transport and keeps a typed reference in eii, which D uses for request
		/// headers, bytes and responses.
		/// </summary>
		protected override SBSSLServer.TElSimpleSSLServer by()
		{
			SBSSLServer.TElSimpleSSLServer server = new SBHTTPSServer.TElSimpleHTTPSServer();
			this.eii = server as SBHTTPSServer.TElSimpleHTTPSServer;
			this.eii.HomePage = "/";
			return server;
		}
		
		/// <summary>
		/// Builds a fresh entry for cert. Two time fields get the current UTC time and a third gets
		/// that time plus updatePeriod; with 86400, the next update falls exactly 24 hours after
		/// now.
		/// </summary>
		protected bb CreateEntry(hdI cert)
		{
			bb entry = new bb();
			// A single clock reading feeds all three times, so they agree with each other.
			System.DateTime now = SBDateUtils.__Global.DateTimeUtcNow();
			System.DateTime nextUpdate = SBDateUtils.__Global.DateTimeAddSeconds(now, updatePeriod);
			entry.f(YF.X(now));
			entry.Y(YF.X(nextUpdate));
			entry.Q(1);
			entry.h(cert.br());
			entry.A(caKeyHash);
			entry.B(GetIssuerNameBytes(cert));
			entry.n(YF.X(now));
			return entry;
		}
		
		/// <summary>
		/// Encodes the certificate's issuer RDN as an ASN.1 tag and returns the encoded bytes.
		/// SaveToBuffer runs twice with YF.S in between: the first call starts from a null buffer
		/// and size 0, and its size result sets up the buffer for the second call.
		/// </summary>
		protected byte[] GetIssuerNameBytes(hdI cert)
		{
			SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				cert.Xy().IssuerRDN.SaveToTag(tag);
				int size = 0;
				byte[] buffer = null;
				tag.SaveToBuffer(ref buffer, ref size);
				buffer = YF.S(buffer, size);
				tag.SaveToBuffer(ref buffer, ref size);
				buffer = YF.S(buffer, size);
				return buffer;
			}
			finally
			{
				// The finally block passes the tag to YF.Y even when encoding throws. The same
				// pattern follows every temporary object in this file.
				object disposed = tag;
				YF.Y(ref disposed);
				tag = (SBASN1Tree.TElASN1ConstrainedTag)disposed;
			}
		}
		
		/// <summary>
		/// Hashes data with the algorithm named by the OID. Null data is hashed as zero bytes
		/// because the length passed is 0.
		/// </summary>
		protected byte[] HashBuffer(byte[] data, byte[] algorithmOid)
		{
			SBHashFunction.TElHashFunction hash = new SBHashFunction.TElHashFunction(algorithmOid, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				hash.Update(data, 0, ((data != null) ? ((System.Array)data).Length : 0));
				return hash.Finish();
			}
			finally
			{
				object disposed = hash;
				YF.Y(ref disposed);
				hash = (SBHashFunction.TElHashFunction)disposed;
			}
		}
		
		/// <summary>
		/// Linear search that returns the first entry whose serial equals serialNumber and whose
		/// entry.S() and entry.k() values, hashed with the request's algorithm, equal the request's
		/// issuer name and key hashes. It returns null for an empty list or when nothing matches.
		/// Hashes are computed per candidate, so the stored entries work with whatever algorithm
		/// the client chose.
		/// </summary>
		protected bb FindEntry(bE entries, byte[] hashAlgorithm, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] serialNumber)
		{
			bb found = null;
			// last is raised back to the count so that the do-while visits indexes 0 to count-1.
			// With 3 entries, last becomes 3 and the loop stops after index 2; an empty list gives
			// -1 and skips the loop.
			int last = entries.v() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					bb entry = entries.Q(index) as bb;
					// The serial is compared first, so only entries with a matching serial pay for
					// the two hash computations.
					if (SBBufferUtils.__Global.CompareContent(serialNumber, entry.X()))
					{
						byte[] nameHash = HashBuffer(entry.S(), hashAlgorithm);
						byte[] keyHash = HashBuffer(entry.k(), hashAlgorithm);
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
		
		public hdI M()
		{
			return this.signingCert;
		}
		
		/// <summary>
		/// Replaces the signing certificate. The old object is passed to YF.Y; for a non-null
		/// value, a new hdI receives a Clone of value's certificate, so the caller keeps its own
		/// object. null only clears the field.
		/// </summary>
		public void L(hdI value)
		{
			object oldCert = this.signingCert;
			YF.Y(ref oldCert);
			this.signingCert = (hdI)oldCert;
			if (value != null)
			{
				this.signingCert = new hdI();
				value.Xy().Clone((SBX509.TElX509Certificate)this.signingCert.Xy(), true);
			}
		}
		
		public hdI L()
		{
			return this.caCert;
		}
		
		/// <summary>
		/// Works like L for the CA certificate and also refreshes caKeyHash from the copy. Entries
		/// already built by W or k keep the old hash until those methods run again.
		/// </summary>
		public void j(hdI value)
		{
			object oldCert = this.caCert;
			YF.Y(ref oldCert);
			this.caCert = (hdI)oldCert;
			if (value != null)
			{
				this.caCert = new hdI();
				value.Xy().Clone((SBX509.TElX509Certificate)this.caCert.Xy(), true);
				caKeyHash = this.caCert.bU();
			}
		}
		
		public hdJ P()
		{
			return this.certList;
		}
		
		/// <summary>
		/// Copies value into certListStore through Rx and points certList at the store. Passing the
		/// current list or the store itself does nothing, which avoids copying a list onto itself;
		/// null clears the store and sets certList to null.
		/// </summary>
		public void B(hdJ value)
		{
			if (((value != this.certList) && (value != certListStore)))
			{
				if (value != null)
				{
					certListStore.Rx(value);
					this.certList = certListStore;
				}
				else
				{
					certListStore.Clear();
					this.certList = null;
				}
			}
		}
		
		public bE r()
		{
			return goodEntries;
		}
		
		/// <summary>
		/// Same copy-into-store rule as B, applied to the good entries.
		/// </summary>
		public void Y(bE value)
		{
			if (((value != goodEntries) && (value != goodEntriesStore)))
			{
				if (value != null)
				{
					goodEntriesStore.Rx(value);
					goodEntries = goodEntriesStore;
				}
				else
				{
					goodEntriesStore.Clear();
					goodEntries = null;
				}
			}
		}
		
		public bE B()
		{
			return revokedEntries;
		}
		
		/// <summary>
		/// Same copy-into-store rule as B, applied to the revoked entries.
		/// </summary>
		public void U(bE value)
		{
			if (((value != revokedEntries) && (value != revokedEntriesStore)))
			{
				if (value != null)
				{
					revokedEntriesStore.Rx(value);
					revokedEntries = revokedEntriesStore;
				}
				else
				{
					revokedEntriesStore.Clear();
					revokedEntries = null;
				}
			}
		}
		
		public string e()
		{
			return requestPath;
		}
		
		/// <summary>
		/// D compares requestPath to the request URL with StringEquals; no normalisation happens
		/// here.
		/// </summary>
		public void T(string value)
		{
			requestPath = value;
		}
		
		public int f()
		{
			return updatePeriod;
		}
		
		/// <summary>
		/// Affects only entries created afterwards by W or k.
		/// </summary>
		public void dA(int value)
		{
			updatePeriod = value;
		}
		
		/// <summary>
		/// Called by TElOCSPServer once per queried certificate. The revoked list wins: a serial
		/// found there gives status 2 and the entry's reason code, a serial found only in the good
		/// list gives 1, and no match leaves 0. The status, reason and the entry's three times go
		/// to the sink as one-element arrays, and the values the host leaves are mapped through
		/// hhS.j, hhS.Q and YF.g into the ref outputs.
		/// </summary>
		protected void HandleCertificateCheck(object sender, byte[] hashAlgorithm, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] serialNumber, ref short certStatus, ref int reason, ref System.DateTime revocationTime, ref System.DateTime thisUpdate, ref System.DateTime nextUpdate)
		{
			int status = 0;
			int reasonCode = 0;
			bb entry = FindEntry(revokedEntriesStore, hashAlgorithm, issuerNameHash, issuerKeyHash, serialNumber);
			if (entry != null)
			{
				status = 2;
				reasonCode = entry.o();
			}
			else
			{
				entry = FindEntry(goodEntriesStore, hashAlgorithm, issuerNameHash, issuerKeyHash, serialNumber);
				if (entry != null)
					status = 1;
			}
			string[] revocationTimeRef = null;
			string[] thisUpdateRef = null;
			string[] nextUpdateRef = null;
			if (entry != null)
			{
				revocationTimeRef = YF.CE(entry.j());
				thisUpdateRef = YF.CE(entry.Y());
				nextUpdateRef = YF.CE(entry.T());
			}
			else
			{
				revocationTimeRef = YF.CE("");
				thisUpdateRef = YF.CE("");
				nextUpdateRef = YF.CE("");
			}
			if (this.eventSink != null)
			{
				int[] statusRef = YF.L(status);
				int[] reasonRef = YF.L(reasonCode);
				// When GetHashAlgorithmByOID returns 32767, the OID's string form is reported
				// instead, so the host still sees which algorithm was requested.
				int hashAlgorithmId = (int)SBConstants.__Global.GetHashAlgorithmByOID(hashAlgorithm);
				string hashAlgorithmName;
				if ((hashAlgorithmId != 32767))
					hashAlgorithmName = hhS.AR(hashAlgorithmId);
				else
					hashAlgorithmName = SBStrUtils.__Global.OIDToStr(hashAlgorithm);
				// sender is cast back to TElOCSPServer to read the ConnectionId that D set; e sets
				// it to 0.
				this.eventSink.FireStatusRequest(((SBOCSPServer.TElOCSPServer)sender).ConnectionId, hashAlgorithmName, issuerNameHash, issuerKeyHash, serialNumber, statusRef, reasonRef, revocationTimeRef, thisUpdateRef, nextUpdateRef);
				status = YF.B(statusRef);
				reasonCode = YF.B(reasonRef);
			}
			certStatus = hhS.j(status);
			reason = hhS.Q(reasonCode);
			revocationTime = YF.g(YF.CO(revocationTimeRef));
			thisUpdate = YF.g(YF.CO(thisUpdateRef));
			nextUpdate = YF.g(YF.CO(nextUpdateRef));
		}
		
		protected override void FJ(object connection)
		{
			if (this.eventSink != null)
				this.eventSink.FireTLSEstablished(this.f(connection));
		}
		
		protected override void Ra(object connection, SBUtils.TSBCloseReason closeReason)
		{
			if (this.eventSink != null)
				this.eventSink.FireTLSShutdown(this.f(connection));
		}
		
		/// <summary>
		/// Lets the host veto an incoming socket. With no sink, accept keeps the value the
		/// transport passed in.
		/// </summary>
		protected override void N(object sender, SBSocket.TElSocket socket, ref bool accept)
		{
			if (this.eventSink != null)
			{
				bool[] acceptRef = YF.Cf(accept);
				this.eventSink.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
				accept = YF.CC(acceptRef);
			}
		}
		
		protected override void C(object sender, long connectionId, SBSocket.TElSocket socket)
		{
			if (this.eventSink != null)
				this.eventSink.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
		}
		
		protected override void Fz(object connection)
		{
			if (this.eventSink != null)
				this.eventSink.FireDisconnect(this.f(connection));
		}
		
		protected override void y(object connection, int errorCode, bool fatal, bool remote)
		{
			if (this.eventSink != null)
				this.eventSink.FireError(this.f(connection), errorCode, fatal, remote, "");
		}
		
		protected override void y(object sender, long connectionId, byte[] data)
		{
		}
		
		/// <summary>
		/// Only the leaf certificate (the first in its chain, or one with no chain) is put to the
		/// host. It is rejected unless the host sets accept, and with no sink every leaf is
		/// invalid. Other chain members are reported as cvOk, so the whole decision rests on that
		/// single call.
		/// </summary>
		protected override void a(object connection, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason)
		{
			if ((certificate.Chain != null) ? certificate.Chain[0].Equals(certificate) : true)
			{
				bool[] acceptRef = YF.Cf(false);
				if (this.eventSink != null)
					this.eventSink.FireTLSCertValidate(this.f(connection), acceptRef);
				if (YF.CC(acceptRef))
					validity = SBX509.TSBCertificateValidity.cvOk;
				else
					validity = SBX509.TSBCertificateValidity.cvInvalid;
			}
			else
				validity = SBX509.TSBCertificateValidity.cvOk;
		}
		
		protected override void C(object sender, long connectionId, string text, int value)
		{
		}
		
		/// <summary>
		/// allow starts at the transport's value and comes back as the host left it, or unchanged
		/// when there is no sink.
		/// </summary>
		protected override void R(object sender, long connectionId, string httpMethod, string uri, string authMethod, string userName, string password, ref bool allow)
		{
			bool[] allowRef = YF.Cf(allow);
			if (this.eventSink != null)
				this.eventSink.FireAuthAttempt(connectionId, httpMethod, uri, authMethod, userName, password, allowRef);
			allow = YF.CC(allowRef);
		}
		
		/// <summary>
		/// Serves only POSTs whose URL equals requestPath. A wrong Content-Type gives 415, an
		/// engine error gives 500 with the result code as text, and success gives 200 with an
		/// application/ocsp-response body. Any other method or path has 405 set before base.D runs.
		/// </summary>
		protected override void D(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams request, SBHTTPSServer.TElHTTPServerResponseParams response, ref bool handled)
		{
			byte[] reply = null;
			if (((request.Method == SBHTTPServer.THttpRequestMethod.hmPOST) && SBStrUtils.__Global.StringEquals(request.URL, requestPath)))
			{
				// handled is set before the Content-Type check, so a 415 reply also counts as
				// handled.
				handled = true;
				string contentType = this.eii.GetRequestHeader(connectionId, "Content-Type");
				if (!SBStrUtils.__Global.StringEquals(contentType, "application/ocsp-request"))
				{
					this.eii.SetResponseStatus(connectionId, 415);
					return;
				}
				// A new engine is created per request, so each request gets its own ConnectionId
				// and handler, and HandleCertificateCheck reads ConnectionId back from the sender.
				SBOCSPServer.TElOCSPServer server = new SBOCSPServer.TElOCSPServer();
				try
				{
					server.OnCertificateCheck += new SBOCSPCommon.TSBCertificateOCSPCheckEvent(this.HandleCertificateCheck);
					server.ConnectionId = connectionId;
					// The storage is loaded by bt or e. With no signing certificate it stays
					// empty, and the engine's SigningCertStorage is left unset.
					if (signingCertStorage.Count > 0)
						server.SigningCertStorage = signingCertStorage;
					byte[] requestBytes = this.eii.GetRequestBytes(connectionId);
					int result = server.ProcessRequest(requestBytes, ref reply);
					if ((result != 0))
					{
						this.eii.SetResponseStatus(connectionId, 500);
						this.eii.SetResponseString(connectionId, ("Internal server error: " + YF.CY(result)));
						return;
					}
					this.eii.SetResponseStatus(connectionId, 200);
					this.eii.SetResponseHeader(connectionId, "Content-Type", "application/ocsp-response");
					this.eii.SetResponseBytes(connectionId, reply);
				}
				finally
				{
					object disposed = server;
					YF.Y(ref disposed);
					server = (SBOCSPServer.TElOCSPServer)disposed;
				}
			}
			else
			{
				this.eii.SetResponseStatus(connectionId, 405);
				base.D(sender, connectionId, request, response, ref handled);
			}
		}
		
		protected override void Rt(string address, int port)
		{
			if (this.eventSink != null)
				this.eventSink.FireNotification("ListeningStarted", (address + (":" + YF.CY(port))));
		}
		
		protected override void Rx(string address, int port)
		{
			if (this.eventSink != null)
				this.eventSink.FireNotification("ListeningStopped", (address + (":" + YF.CY(port))));
		}
		
		/// <summary>
		/// Reports a server-level exception with connection id -1 and fatal set. The code comes
		/// from EElTCPServerError or ESecureBlackboxError; any other exception type gets a fixed
		/// code.
		/// </summary>
		protected override void bK(System.Exception error)
		{
			if (this.eventSink != null)
			{
				int errorCode;
				if (error is SBTCPServer.EElTCPServerError)
					errorCode = (error as SBTCPServer.EElTCPServerError).ErrorCode;
				else if (error is SBBaseClasses.ESecureBlackboxError)
					errorCode = (error as SBBaseClasses.ESecureBlackboxError).ErrorCode;
				else
					errorCode = 425721857;
				this.eventSink.FireError(-1, errorCode, true, false, error.Message);
			}
		}
		
		/// <summary>
		/// Base state is reset first, then this class's settings, including both certificates and
		/// all stores.
		/// </summary>
		protected override void Fm()
		{
			base.Fm();
			ResetSettings();
		}
		
		/// <summary>
		/// Each store is created, and its public reference aimed at it, before ResetSettings runs.
		/// ResetSettings calls Clear on these fields, which would throw on null.
		/// </summary>
		public hSE(object owner, object context)
			: base(owner, context)
		{
			this.signingCert = null;
			this.caCert = null;
			certListStore = new hdJ();
			this.certList = certListStore;
			extraCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(((SBBaseClasses.TSBComponentBase)(null)));
			signingCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(((SBBaseClasses.TSBComponentBase)(null)));
			revokedEntriesStore = new bE();
			revokedEntries = revokedEntriesStore;
			goodEntriesStore = new bE();
			goodEntries = goodEntriesStore;
			ResetSettings();
		}
		
		/// <summary>
		/// Passes every object this instance created, including both certificate copies, to YF.Y
		/// and stores the result back, then calls base.Ft last.
		/// </summary>
		public override void Ft()
		{
			object disposed = this.signingCert;
			YF.Y(ref disposed);
			this.signingCert = (hdI)disposed;
			disposed = this.caCert;
			YF.Y(ref disposed);
			this.caCert = (hdI)disposed;
			disposed = certListStore;
			YF.Y(ref disposed);
			certListStore = (hdJ)disposed;
			disposed = extraCertStorage;
			YF.Y(ref disposed);
			extraCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)disposed;
			disposed = signingCertStorage;
			YF.Y(ref disposed);
			signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)disposed;
			disposed = revokedEntriesStore;
			YF.Y(ref disposed);
			revokedEntriesStore = (bE)disposed;
			disposed = goodEntriesStore;
			YF.Y(ref disposed);
			goodEntriesStore = (bE)disposed;
			base.Ft();
		}
		
		/// <summary>
		/// Startup check: a CA certificate is required, and a signing certificate is optional but
		/// must carry a private key. signingCertStorage is rebuilt here, so a certificate set with
		/// L while the server runs reaches D only after bt or e runs again.
		/// </summary>
		public override void bt()
		{
			if (this.caCert == null)
				YF.A((int)1048578, "No CA certificate provided");
			if (((this.signingCert != null) && !this.signingCert.Xy().PrivateKeyExists))
				YF.A((int)1048581, "The certificate does not have an associated private key");
			signingCertStorage.Clear();
			if (this.signingCert != null)
				signingCertStorage.Add((SBX509.TElX509Certificate)this.signingCert.Xy(), true);
			this.d(0, "COCSPServer.BeforeStartServer.OCSPServer", etf);
			base.bt();
		}
		
		public override void bx()
		{
			this.d(0, "COCSPServer.BeforeStopServer.OCSPServer", etf);
			base.bx();
		}
		
		/// <summary>
		/// Rebuilds the revoked list from scratch by adding one CreateEntry result for each
		/// certificate in certListStore, so every listed certificate is reported revoked with fresh
		/// times. After B(null) the store is empty and the list ends up empty. YL exceptions pass
		/// through unchanged; others go to LE.M with a generic message.
		/// </summary>
		public void W()
		{
			try
			{
				revokedEntriesStore.Clear();
				// Same loop bounds as in FindEntry: last is raised back to the count, and an empty
				// list skips the loop.
				int last = certListStore.v() - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						revokedEntriesStore.e(CreateEntry(certListStore.Q(index)));
						index++;
					}
					while (index != last);
				}
			}
			catch (YL)
			{
				throw;
			}
			catch (System.Exception error)
			{
				LE.M(error, "Operation failed");
			}
		}
		
		/// <summary>
		/// Same as W but fills goodEntriesStore. Running both puts every certificate in both lists,
		/// and HandleCertificateCheck then reports them revoked because it checks that list first.
		/// </summary>
		public void k()
		{
			try
			{
				goodEntriesStore.Clear();
				int last = certListStore.v() - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						goodEntriesStore.e(CreateEntry(certListStore.Q(index)));
						index++;
					}
					while (index != last);
				}
			}
			catch (YL)
			{
				throw;
			}
			catch (System.Exception error)
			{
				LE.M(error, "Operation failed");
			}
		}
		
		/// <summary>
		/// Processes one encoded OCSP request without the network and returns the encoded reply. It
		/// repeats bt's checks, reloads signingCertStorage, uses connection id 0 and sets
		/// ProduceBasicRespOnly from basicResponseOnly. A non-zero engine result is thrown as YL
		/// carrying that code.
		/// </summary>
		public byte[] e(byte[] request, bool basicResponseOnly)
		{
			if (this.caCert == null)
				YF.A((int)1048578, "No CA certificate provided");
			if (((this.signingCert != null) && !this.signingCert.Xy().PrivateKeyExists))
				YF.A((int)1048581, "The certificate does not have an associated private key");
			byte[] reply = YF.X();
			try
			{
				SBOCSPServer.TElOCSPServer server = new SBOCSPServer.TElOCSPServer();
				try
				{
					server.OnCertificateCheck += new SBOCSPCommon.TSBCertificateOCSPCheckEvent(this.HandleCertificateCheck);
					server.ConnectionId = 0;
					signingCertStorage.Clear();
					if (this.signingCert != null)
						signingCertStorage.Add((SBX509.TElX509Certificate)this.signingCert.Xy(), true);
					if (signingCertStorage.Count > 0)
						server.SigningCertStorage = signingCertStorage;
					server.ProduceBasicRespOnly = basicResponseOnly;
					int result = server.ProcessRequest(request, ref reply);
					if ((result != 0))
						throw new YL(result, "Failed to create a response");
				}
				finally
				{
					object disposed = server;
					YF.Y(ref disposed);
					server = (SBOCSPServer.TElOCSPServer)disposed;
				}
			}
			catch (YL)
			{
				throw;
			}
			catch (System.Exception error)
			{
				LE.M(error, "Operation failed");
			}
			return reply;
		}
		
		public byte[] dd(long connectionId)
		{
			return this.A(connectionId, "");
		}
		
		public string dK(long connectionId)
		{
			return this.Q(connectionId, "");
		}
		
		/// <summary>
		/// Returns the shared factory that creates hSE instances.
		/// </summary>
		public override Yx.Ah FJ()
		{
			return hSE.Qw.Instance;
		}
		
		/// <summary>
		/// Factory type: a single instance is built in the static constructor, Fz reports hSE as
		/// the product type, and s constructs a new hSE with the given owner and context.
		/// </summary>
		public class Qw : Ak
		{
			
			internal static readonly hSE.Qw Instance;
			
			public Qw() : 
				base()
			{
			}
			
			public override System.Type Fz()
			{
				return typeof(hSE);
			}
			
			static Qw()
			{
				hSE.Qw.Instance = new hSE.Qw();
			}
			
			public override object s(object owner, object context)
			{
				return new hSE(owner, context);
			}

            public override void bK() => base.bK();
            public override void bR() => base.bR();
        }
	}
}

#pragma warning restore 1591
