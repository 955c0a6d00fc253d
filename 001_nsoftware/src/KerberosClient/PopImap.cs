/*
 * Receives line-oriented HTTP-style requests over TCP, queues or forwards them to a host callback,
 * and builds and checks OCSP certificate-status messages. HttpServer creates one
 * HttpRequestHandler per socket. The handler turns each GET line, or each body sized by
 * Content-Length, into a Forward call that reaches IServerHost.OnRequest. RequestBatch keeps the
 * same three values in parallel lists and hands them all to the host on Flush. OcspRequest encodes
 * a request from an issuer certificate plus the queued subject certificates. ParseResponse then
 * checks a response against those same certificates, in the same order, and verifies the response
 * signature.
 */
using System;

using IPWorks.KeyChecks;

namespace KerberosClient {
	/// <summary>
	/// Per-connection parser: in line mode it collects bytes until the end of a line, and after a
	/// blank line that follows a Content-Length header it switches to raw mode to read the body.
	/// </summary>
	internal class HttpRequestHandler : ServerConnection {
		/// <summary>
		/// True only between the blank line ending the headers and the moment the body is complete.
		/// </summary>
		private bool _readingBody;
		private int _contentLength;
		private HttpServer _server;
		/// <summary>
		/// _body collects raw body bytes and _line collects the current header or request line;
		/// each is cleared after use so no state carries into the next request.
		/// </summary>
		private ParseLogger _body = new ParseLogger(), _line = new ParseLogger();
        internal HttpRequestHandler(HttpServer server, System.Net.Sockets.Socket socket, object syncRoot, string connectionId) : base (server, socket, syncRoot, connectionId) {
			_server = server;
		}
		/// <summary>
		/// Gets each chunk the server passes on; endOfLine tells whether a line terminator has been
		/// reached, and calls without it only add to the buffer.
		/// </summary>
		public void OnDataReceived(byte[] data, bool endOfLine) {
			if (_readingBody) {
				_body.Append(data);
				// Forwards once the buffer reaches the declared length, with "/" as the path;
				// whatever was buffered, including any bytes past the declared length, becomes the
				// body, and line mode is restored for the next request.
				if (_body.Length() >= _contentLength && _contentLength > 0) {
					string requestBody = _body.GetString();
					_body.Clear();
					_readingBody = false;
					_contentLength = 0;
					SetLineMode (true);
					_server.Forward(ConnectionId, "/", requestBody);
				}
				return;
			}
			_line.Append(data);
			// A partial line stays in _line until a later chunk completes it.
			if (!endOfLine)return;
			if (_line.StartsWith("GET ")) {
				// "GET /" is five characters, so this needs at least one more character plus a
				// later space; a shorter or space-less GET line is dropped.
				if (_line.Length() > 5 && _line.IndexOf(" ", 5) >= 0) {
					_line.Slice(4, _line.LastIndexOf(" "));
					_server.Forward(ConnectionId, _line.GetString(), "");
				} else { _line.Clear(); return; }
			}
			// A GET line has already been cut down to its target here, so it no longer matches
			// this prefix and falls through to the clear below.
			if (_line.StartsWith("Content-Length:")) {
				// Skips the 15-character header name and one separating space, so "Content-Length:
				// 42" leaves "42".
				_line.Consume(16);
				_contentLength = _line.ToInt();
			}
			// An empty line ends the headers; with no positive Content-Length it does nothing, so
			// the request ends without a body.
			if (_line.Length() == 0 && _contentLength > 0) {
				_readingBody = true;
				SetLineMode (false);
			}
			// Cleared in every line-mode path, so each line is parsed alone.
			_line.Clear();
		}
	}

	/// <summary>
	/// Listener that starts a handler per accepted socket and passes received data to it only while
	/// accepting is on.
	/// </summary>
	internal class HttpServer : TcpServer {
		private IServerHost _host;
		private bool _accepting;
		public HttpServer(IServerHost host, object syncRoot) : base (host, syncRoot) {
			_host = host;
			SetLineMode (true);
			SetMaxLineLength(65536);
		}

		/// <summary>
		/// _accepting starts false and Start2 does not set it, so this must be called with true
		/// before any data reaches the handlers.
		/// </summary>
		public void SetAccepting(bool accepting) { _accepting = accepting; }
		public bool IsAccepting() { return _accepting; }
		/// <summary>
		/// Calls Stop first, so restarting on a new host or port closes existing connections before
		/// settings are reset and the listener reopens.
		/// </summary>
		public void Start2(string localHost, int port) {
			Stop();
			ResetSettings();
			if (!TextUtil.IsNullOrEmpty(localHost)) SetLocalHost(localHost);
			SetLocalPort(port);
			SetAuthenticationRequired(true);
			SetActive(true);
			SetListening(true);
		}

		/// <summary>
		/// Blocks the caller until every connection is closed; turning off accepting and receiving
		/// first keeps new data from being forwarded while the loop drains.
		/// </summary>
		public void Stop() {
			_accepting = false;
			SetListening(false);
			SetReceiving(false, false);
			// Each pass pumps host events and applies a 20-unit timeout to all connections so that
			// open ones end and the loop can finish.
			while (!AllConnectionsClosed()) {
				_host.DoEvents(); SetTimeoutForAll(20);
			}
			SetActive(false);
		}

		public void Forward(string connectionId, string path, string body) {
			_host.OnRequest(connectionId, path, body);
		}

		protected internal override EndpointBase CreateConnection(System.Net.Sockets.Socket socket, string connectionId) {
			return new HttpRequestHandler(this, socket, SyncRoot, connectionId);
		}
	
		protected internal override void StartConnection(object connection) {
			HttpRequestHandler handler = (HttpRequestHandler) connection;
			lock (handler.GetLock()) {
				handler.SetReceiving(true, false); 
			}
		}

		/// <summary>
		/// Data that arrives while not accepting is dropped here, not buffered.
		/// </summary>
		protected internal override void OnDataReceived(string connectionId, byte[] data, bool endOfLine) {
			if (_accepting) GetHandler(connectionId).OnDataReceived(data, endOfLine);
		}

		/// <summary>
		/// Every connection request is accepted; there is no filter on host or port.
		/// </summary>
		protected internal override bool CanAcceptConnection() { return true; }
		protected internal override void OnConnectionRequest(string host, int port, bool[] accept) { accept[0] = true; }

		private HttpRequestHandler GetHandler(object connectionId) {
			return (HttpRequestHandler)GetConnectionById(connectionId); 
		}
	}

	/// <summary>
	/// Parallel lists hold pending requests, one index per request, until Flush sends them to the
	/// host and empties them.
	/// </summary>
	internal class RequestBatch {
		private const int StateIdle = 0;
		private const int StatePending = 1;
		private IServerHost _host;
		private object _syncRoot;
		private int _state;
		private IPWorks.KeyChecks.ObjectList _connectionIds = new IPWorks.KeyChecks.ObjectList(), _paths = new IPWorks.KeyChecks.ObjectList(), _bodies = new IPWorks.KeyChecks.ObjectList();

		internal RequestBatch(IServerHost host, object syncRoot) { _host = host; _syncRoot = syncRoot; }

		/// <summary>
		/// Runs under the shared lock and wakes every thread waiting on it in the finally, whether
		/// dispatch succeeds or throws.
		/// </summary>
		internal void Flush() {
			lock (_syncRoot) {
				// State is reset to idle before dispatch, so a throwing host still leaves the
				// batch reported empty.
				int state = _state;
				_state = 0;
				try {
				if (state == StatePending) {
					try {
					for (int i = 0; i < _paths.Count; i++)
						_host.OnRequest(_connectionIds[i].ToString(), _paths[i].ToString(), _bodies[i].ToString());
					} finally {
					// Clearing in a finally means a failure part-way through the loop drops the
					// requests not yet dispatched.
					_paths.Clear(); _bodies.Clear(); _connectionIds.Clear();
					}
				}
				} finally {
				PlatformHelper.PulseAll(_syncRoot);
				}
			}
		}

		/// <summary>
		/// Reflects the state flag, not the list counts.
		/// </summary>
		internal bool IsEmpty() { return _state == StateIdle; }

		/// <summary>
		/// Takes no lock itself; the three Add calls keep index i matching across the lists.
		/// </summary>
		internal void Enqueue(string connectionId, string path, string body) {
			_state = StatePending;
			_connectionIds.Add(connectionId);
			_paths.Add(path);
			_bodies.Add(body);
		}

	}
}


namespace KerberosClient {
    using System;
    using System.Text;
    using System.Collections.Generic;
    using System.Globalization;

    using IPWorks.KeyChecks;

    /// <summary>
    /// Name/value pair with a critical flag; the two shorter constructors default the flag to true.
    /// </summary>
    internal class ExtensionEntry : MailEntity {
        private bool _critical;
        private string _name;
        private string _value;

        public ExtensionEntry() : this("", "", true) { }

        public ExtensionEntry(string name, string value) : this(name, value, true) { }

        public ExtensionEntry(string name, string value, bool critical) {
            _name = name;
            _value = value;
            _critical = critical;
        }

        public string GetName() {
            return _name;
        }

        public string GetValue() {
            return _value;
        }

        public bool IsCritical() {
            return _critical;
        }

        public void SetName(string name) { _name = name; }
        public void SetValue(string value) { _value = value; }
        public void SetCritical(bool critical) { _critical = critical; }

        /// <summary>
        ///   Creates a copy of the <see cref="ExtensionEntry">ExtensionEntry</see> object.
        /// </summary>
        public override Object Clone() {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Builds an OCSP request for certificates issued by one issuer and validates the matching
    /// response. Call SetContent and AddRequest before EncodeRequest and before ParseResponse,
    /// because both rebuild CertIDs from the same stored certificates.
    /// </summary>
    internal class OcspRequest {
		/// <summary>
		/// Object identifier of the OCSP nonce extension, used both to add the nonce and to find it
		/// in the response.
		/// </summary>
		public const string NonceOid = "1.3.6.1.5.5.7.48.1.2";

		private Certificate _signingCert;
		/// <summary>
		/// Accepts a certificate that has either a private key or a non-empty PEM form; otherwise
		/// it throws error 223.
		/// </summary>
		public void SetSigningCertificate(Certificate cert) {
			if (!cert.HasPrivateKey() && (cert.GetPemCertificate().Length <= 0))
				throw new MailException(223, "Signing Certificate must have a private key ");
			_signingCert = cert; 
		}
		public Certificate GetSigningCertificate() { return _signingCert; }

		public void SetHashAlgorithm(string algorithm) { _hashAlgorithm = algorithm; }
		public string GetHashAlgorithm() { return _hashAlgorithm; }
		public List<SingleResponse> GetSingleResponses() { return _singleResponses; }

		/// <summary>
		/// Restores every request setting to its default, hash back to "sha1", and also drops any
		/// parsed response.
		/// </summary>
		public void Reset() {
			_issuerCert = PlatformInfo.EmptyBytes;
			_requestCerts.Clear();
			_extraCerts.Clear();
			_requestExtensions = new List<Extension>();
			_hashAlgorithm = "sha1";
			_requestorName = "";
			_signingCert = null;

            ClearResponse();
		}
		private void ClearResponse() {
			_responderId = "";
			_producedAt = "";
			_singleResponses = new List<SingleResponse>();
			_responseExtensions = new List<Extension>();
		}

		public void SetContent(byte[] issuerCert) {
			_issuerCert = TextUtil.Copy(issuerCert);
		}
		public void AddRequest(byte[] cert) {
			_requestCerts.Add(cert);
		}

		/// <summary>
		/// Wraps the nonce as an OCTET STRING (tag 4); SetExtension replaces an earlier nonce, so
		/// only the last one is sent and checked.
		/// </summary>
		public void AddNonce(byte[] nonce) {
			Extension id = new Extension();
			id.Oid = NonceOid; // NONCE
			Asn1Detector ie = new Asn1Detector();
			ie.WriteEncoded(nonce, 4);
			id.Value = ie.ToArray();
			SetExtension(_requestExtensions, id);
		}
		/// <summary>
		/// Produces OCSPRequest = SEQUENCE { TBSRequest, optional [0] signature }; 161, 162 and 160
		/// are the constructed context tags [1], [2] and [0].
		/// </summary>
		public byte[] EncodeRequest() {
			Asn1Detector out1 = new Asn1Detector();
			out1.BeginSequence();
			if (!TextUtil.IsNullOrEmpty(_requestorName)) {
				out1.BeginExplicit(161);
				WriteRequestorName(out1, _requestorName);
				out1.EndExplicit();
			}
			// One Request per queued certificate, in queue order, each wrapping a CertID built
			// with the current hash algorithm and issuer.
			out1.BeginSequence();
			for (int n = 0; n < _requestCerts.Count; n++) {
				out1.BeginSequence();
				CertificateId sp = BuildCertId(_hashAlgorithm, _issuerCert, (byte[])_requestCerts[n]);
				ByteWriter inp = new ByteWriter();
				sp.EncodeTo(inp);
				out1.WriteRaw(inp.ToArray());
				out1.EndSequence();
			}
			out1.EndSequence();
			if (_requestExtensions.Count > 0) {
				out1.BeginExplicit(162);
				WriteExtensions(out1, _requestExtensions);
				out1.EndExplicit();
			}
			out1.EndSequence();
			// These exact bytes are both embedded in the outer sequence and signed, so the
			// signature covers the encoded TBSRequest.
			byte[] reqTBS = out1.ToArray();
			Asn1Detector inpS = new Asn1Detector();
			inpS.BeginSequence();
			inpS.WriteRaw(reqTBS);
			if (_signingCert != null) {
				inpS.BeginExplicit(160);
				WriteSignature(inpS, reqTBS, _signingCert);
				inpS.EndExplicit();
			}
			inpS.EndSequence();
			return inpS.ToArray();
		}

		/// <summary>
		/// Returns the status and thisUpdate of the first single response whose CertID matches
		/// requestorCert as subject and sincerityCert as issuer; it returns false and leaves the
		/// outputs unset if none match.
		/// </summary>
		public static bool TryGetSingleResponse(OcspResponse incoming, Certificate requestorCert, Certificate sincerityCert, 
			ParseLogger verNum, ParseLogger genTime) {
			
			int asn = incoming.ResponseBytes.Response.TbsResponseData.Responses.Count;
			for (int i = 0; i < asn; i++) {
				SingleResponse signer = incoming.ResponseBytes.Response.TbsResponseData.Responses[i];
				// Uses the hash algorithm named in each response, so a match is found even if the
				// responder hashed with a different algorithm than the request.
				CertificateId sp = BuildCertId(
					HashAlgorithmNames.GetNameFromOid(signer.CertId.HashAlgorithm.Oid),
					sincerityCert.GetRawCertBytes(),
					requestorCert.GetRawCertBytes()
				);
				if (CertIdEquals(sp, signer.CertId)) {
					verNum.Set(signer.Status);
					genTime.Set(signer.ThisUpdate);
					return true;
				}
			}
			return false;
		}        
		
		/// <summary>
		/// Expects "type:value"; the type is split at the first colon, lower-cased and matched by
		/// prefix.
		/// </summary>
		private static void WriteRequestorName(Asn1Detector inp, string n) {
			if (TextUtil.IsNullOrEmpty(n)) return;

			int i = n.IndexOf(':');
			if (i < 0) {
				throw new MailException(202, "Bad format in RequestorName");
			}
			string tipde = TextUtil.Substring(n, 0, i).ToLower(CultureInfo.InvariantCulture);
			string dn = TextUtil.SubstringFrom(n, i + 1);
			int t = 0;
			AccessDescription gn = new AccessDescription();
			gn.Name = dn;

			// Tags are GeneralName choices: email 1, dns 2, uri 6, ip 7, rid 8; a directory name
			// and any other type throw error 202.
			if (tipde.StartsWith("email", StringComparison.Ordinal))
				t = 1;
			else if (tipde.StartsWith("uri", StringComparison.Ordinal))
				t = 6;
			else if (tipde.StartsWith("dns", StringComparison.Ordinal))
				t = 2;
			else if (tipde.StartsWith("rid", StringComparison.Ordinal))
				t = 8;
			else if (tipde.StartsWith("ip", StringComparison.Ordinal))
				t = 7;
			else if (tipde.StartsWith("dirname", StringComparison.Ordinal))
			{ throw new MailException(202, tipde + " not supported."); } //NOT supported
			else    //NOT supported
				throw new MailException(202, tipde + " not supported.");
			// OR-ing 128 sets the context-specific class bit, so "email:a@b" is written with tag
			// 0x81.
			gn.SetTag(t|128);
			inp.WriteRaw(gn.Encode());
		}

		/// <summary>
		/// Writes Signature = SEQUENCE { algorithm, BIT STRING, [0] SEQUENCE of the signer
		/// certificate }; the algorithm is always SHA-1 with RSA, whatever _hashAlgorithm holds.
		/// </summary>
		private static void WriteSignature(Asn1Detector inp, byte[] tbs, Certificate sk) {
			try { //This is raw signature over the request
				AlgorithmId alg2 = new AlgorithmId();
				alg2.Algorithm.Oid = "1.2.840.113549.1.1.5";  // sha1WithRSAEncryption
				byte[] signature = RsaOperations.Sign(
					sk,
					tbs,
					"SHA1",
					false, true, 1 //RawSignature
				);
				inp.BeginSequence();
				inp.WriteRaw(alg2.Encode());
				// Tag 3 puts the signature value in a BIT STRING.
				inp.WritePrimitive(signature, 3);
				inp.BeginExplicit(160);
				inp.BeginSequence();
				inp.WriteRaw(sk.GetRawCertBytes()); inp.EndSequence();
				inp.EndExplicit();
				inp.EndSequence();
			}
			catch (MailException ex) {
				throw ex;
			}
			catch (System.Exception ex) {
				throw new MailException(ex);
			}
		}

		/// <summary>
		/// Every extension is marked non-critical, whatever the caller intended.
		/// </summary>
		private static void WriteExtensions(Asn1Detector inp, List<Extension> exts) {
			if (exts.Count == 0) return;
			SignatureAlgorithmAsn all	= new SignatureAlgorithmAsn();
			for (int i = 0; i < exts.Count; i++) {
				Extension ext	= exts[i];
				string oid	= ext.Oid;
				ExtensionItem x	= new ExtensionItem();
				x.ExtnId.Oid			= oid;
				x.ExtnValue.Value			= ext.Value;
				x.Critical.Value			= false;
				all.Add(x);
			}
			inp.WriteRaw(all.Encode());
		}

		/// <summary>
		/// verKey is the issuer certificate and sigKey the subject: name and key hashes come from
		/// the issuer, the serial number from the subject.
		/// </summary>
		private static CertificateId BuildCertId(string hashAlg, byte[] verKey, byte[] sigKey) {
			CertificateHandle verCert = new CertificateHandle(verKey);
			CertificateHandle sigCert = new CertificateHandle(sigKey);

			byte[] issuerDn;
			byte[] certHash;

			TbsCertificate verInf	= verCert.Asn.Certificate.Tbs;
			TbsCertificate sigInf	= sigCert.Asn.Certificate.Tbs;

			try {
				// Hashes the raw DER of the issuer's subject name, which is the issuer name of the
				// certificates it signed.
				issuerDn = CertificateSigner.ComputeHash(
					hashAlg, verInf.Subject.RawData);

				// ReadValue drops the outer tag and length, so only the public key value is
				// hashed, not the whole encoding.
				Asn1Detector inp = new Asn1Detector(verInf.SubjectPublicKeyInfo.PublicKey.Encode());
				certHash = CertificateSigner.ComputeHash(hashAlg, inp.ReadValue());
			}
			catch (MailException ex) {
				throw ex;
			}
			catch (System.Exception ex) {
				throw new MailException(ex);
			}

			CertificateId sp = new CertificateId();
			sp.HashAlgorithm.Oid	= HashAlgorithmNames.GetOidFromName(hashAlg);
			sp.IssuerKeyHash		= certHash;
			sp.IssuerNameHash		= issuerDn;
			sp.SerialNumber		= sigInf.SerialNumber.Value;

			return sp;
		}

		/// <summary>
		/// Replaces any earlier parsed response; any status other than successful (0), a missing
		/// responseBytes, or a non-basic response type throws error 280.
		/// </summary>
		public void ParseResponse(byte[] rawData) {
			ClearResponse();

			OcspResponse resp = new OcspResponse();
			resp.Decode(new OctetReader(rawData));

			if (resp.Status != 0) {
				throw new MailException(280, resp.GetStatusText());
			}

			if (resp.ResponseBytes == null) {
				throw new MailException(280, "ResponseTypes field is missed");
			}

			if (!resp.ResponseBytes.ResponseType.Equals("1.3.6.1.5.5.7.48.1.1"))
				throw new MailException(280, "Unknown ResponseType: " + resp.ResponseBytes.ResponseType);

			ParseBasicResponse(resp.ResponseBytes.Response);

			// Responses must match the requests one-to-one and in the same order: the nth response
			// is checked against the nth queued certificate.
			if (_singleResponses.Count != _requestCerts.Count) {
				throw new MailException(280, "Invalid response");
			}
			int count = _singleResponses.Count;
			for (int n = 0; n < count; n++) {
				SingleResponse vr = _singleResponses[n];
				CertificateId re = BuildCertId(HashAlgorithmNames.GetNameFromOid(vr.CertId.HashAlgorithm.Oid),
					_issuerCert, (byte[])_requestCerts[n]);
				if (!CertIdEquals(vr.CertId, re))
					throw new MailException(280, "Invalid response");
			}
		}

		/// <summary>
		/// Stores the responder id, time and responses, checks the nonce, picks the certificate
		/// that verifies the signature, and then verifies it.
		/// </summary>
		private void ParseBasicResponse(ResponseData inner) {
			// A responder identified by key hash gets that hash as hex, 40 characters for a
			// 20-byte SHA-1 value, which the signer search below relies on.
			if (inner.TbsResponseData.ResponderName != null)
				_responderId = inner.TbsResponseData.ResponderName.ToString();
			else
				_responderId = TextUtil.ToHex(inner.TbsResponseData.ResponderKeyHash);

			_producedAt = inner.TbsResponseData.ProducedAt;
			_singleResponses = inner.TbsResponseData.Responses;
			_responseExtensions = inner.TbsResponseData.Extensions;
			// The nonce is checked only when the request carried one; then the response must hold
			// an equal nonce.
			Extension nonceReq = FindExtension(_requestExtensions, NonceOid);
			if (nonceReq != null) {
				Extension nonceResp = FindExtension(_responseExtensions, NonceOid);
				if (nonceResp == null ||
						!TextUtil.BytesEqual(nonceReq.Value, nonceResp.Value)) {
					throw new MailException(280, "Invalid response Nonce");
				}
			}

			// Get certificate of Signer
			byte[] cert = null;
			// Looks for the first embedded certificate whose SHA-1 key hash or subject name
			// matches the responder id; certificates that fail to parse are skipped.
			int cc = (inner.Certificates  == null) ? 0 : inner.Certificates.Count;
			for (int n = 0 ; n < cc; n++) {
				try {
					CertificateRequest cells = inner.Certificates[n];
					if (_responderId.Length == 40) {
						byte[] id1 = CertificateSigner.ComputeHash("SHA1", cells.TbsCertificate.SubjectPublicKeyInfo.PublicKeyBits);
						if (!TextUtil.ToHex(id1).Equals(_responderId))
							continue;
					}
					else {
						if (!CertificateHelper.CompareNames(inner.Certificates[n].TbsCertificate.Subject.
							ToString(), _responderId)) {
							continue;
						}
					}
					ByteWriter outp = new ByteWriter();
					cells.EncodeTo(outp);
					cert = outp.ToArray();
				}
				catch (System.Exception) {
					continue;
				}
				break;
			}

			// A delegated responder certificate must pass VerifyResponderCert; without one, the
			// issuer certificate itself must have signed the response.
			if (cert != null)
				VerifyResponderCert(cert, _issuerCert);
			else cert = _issuerCert;

			if (cert == null) {
				throw new MailException(280, "No certificate founded to verify the signature of the response");
			}

			Certificate v = new Certificate(cert);

			try {
				if (!CertificateHelper.VerifySignature(v, inner.SignedBytes, inner.SignatureAlgorithm, inner.Signature)) {
					throw new MailException(280, "Invalid signature");
				}
			}
			catch (MailException ex) {
				throw ex;
			}
			catch (System.Exception) {
				throw new MailException(280, "Invalid signature value");
			}
		}

		/// <summary>
		/// Identical certificates pass at once. Otherwise the responder needs the OCSP-signing
		/// extended key usage, an issuer name equal to the issuer's subject, and a passing
		/// MatchesCertificate. Any failure, including the specific messages above, ends up as the
		/// single "Failed to verify" error, because the catch takes every exception.
		/// </summary>
		private static void VerifyResponderCert(byte[] req, byte[] resp) {
			try {
				Certificate creq	= new Certificate(req);
				Certificate cresp	= new Certificate(resp);

				if (TextUtil.BytesEqual(req, resp))
					return;

				if (!creq.GetEnhancedKeyUsage().Contains("1.3.6.1.5.5.7.3.9"))
					throw new MailException(280, "Untrusted certificate is used to sign the response");
				if (!CertificateHelper.CompareNames(creq.GetIssuer(), cresp.GetSubject()))
					throw new MailException(280, "Untrusted certificate is used to sign the response");
				if (!creq.MatchesCertificate(cresp))
					throw new MailException(280, "Untrusted certificate is used to sign the response");

			}
			catch (System.Exception) {
				throw new MailException(280, "Failed to verify the signing certificate");
			}
		}

		/// <summary>
		/// Returns the first extension with an equal OID, or null if none has it.
		/// </summary>
		private Extension FindExtension(List<Extension> exts, string oid) {
			int eCount = exts.Count;
			for (int k = 0; k < eCount; k++) {
				if (exts[k].Oid.Equals(oid)) {
					return exts[k];
				}
			}
			return null;
		}

		/// <summary>
		/// Replaces in place and keeps the position, so adding through here leaves at most one
		/// extension per OID.
		/// </summary>
		private static void SetExtension(List<Extension> exts, Extension ext) {
			int count = exts.Count;
			for (int k = 0; k < count; k++) {
				if (exts[k].Oid.Equals(ext.Oid)) {
					exts[k] = ext;
					return;
				}
			}
			exts.Add(ext);
		}

		/// <summary>
		/// All four CertID fields must be equal, so IDs built with different hash algorithms never
		/// match.
		/// </summary>
		private static bool CertIdEquals(CertificateId a, CertificateId b) {
			return a.HashAlgorithm.Oid.Equals(b.HashAlgorithm.Oid) &&
				TextUtil.BytesEqual(a.IssuerNameHash, b.IssuerNameHash) &&
				TextUtil.BytesEqual(a.IssuerKeyHash, b.IssuerKeyHash) &&
				TextUtil.BytesEqual(a.SerialNumber, b.SerialNumber);
		}

		// Private data members: Not all are always applicable.
        private byte[] _issuerCert = PlatformInfo.EmptyBytes;

        /// <summary>
        /// Subject certificates in request order; ParseResponse matches responses to them by index.
        /// </summary>
        private ObjectList _requestCerts = new ObjectList();
        private ObjectList _extraCerts = new ObjectList();

        /// <summary>
        /// Request extensions are kept after encoding so the nonce can be compared in
        /// ParseBasicResponse.
        /// </summary>
        private List<Extension> _requestExtensions = new List<Extension>();
        private string _hashAlgorithm = "sha1";
        private string _requestorName = "";

        /// <summary>
        /// Response fields are filled by ParseResponse and reset by ClearResponse.
        /// </summary>
        private string _responderId = "";
        private string _producedAt = "";

        private List<SingleResponse> _singleResponses = new List<SingleResponse>();
        private List<Extension> _responseExtensions = new List<Extension>();
	}
}
