/*
 * Builds OCSP requests for certificates issued by one issuer, and checks the OCSP responses that
 * come back. A caller sets the issuer and adds the certificates to check. It can also set a nonce,
 * a requestor name and a signing certificate. EncodeRequest then builds the request and records
 * one CertId per certificate in requestedCertIds. ParseResponse decodes a basic response and
 * checks its nonce, responder certificate and signature. It also requires the returned CertIds to
 * match the recorded ones in count and order, so it must follow EncodeRequest on the same
 * instance. SingleResponse holds each decoded status, and CertId encodes, decodes and compares
 * certificate identifiers.
 */
using System;

using Buffers;

namespace TlsHandshake
{
	internal class OcspRequest
	{
		#region Fields

		/// <summary>
		/// OID of the OCSP nonce extension; SetNonce stores the nonce under it, and
		/// ParseBasicResponse looks it up in both the request and the response extensions.
		/// </summary>
		public const string NonceOid = "1.3.6.1.5.5.7.48.1.2";

		private byte[] issuerCertificate = ByteArrays._Gyf;
		/// <summary>
		/// Filled by AddSerialNumber; each entry is parsed as a whole certificate in CreateCertId,
		/// which reads the CertId serial from it.
		/// </summary>
		private ObjectList serialNumbers = new ObjectList();
		private ObjectList requestExtensions = new ObjectList();
		/// <summary>
		/// Hash algorithm name used by CreateCertId for both CertId hashes; Reset restores "sha1".
		/// </summary>
		private string hashAlgorithm = "sha1";
		private string requestorName = "";
		private Certificate signingCertificate = null;

		private string responderId = "";
		private string producedAt = "";
		private ObjectList singleResponses = new ObjectList();
		private ObjectList responseExtensions = new ObjectList();

		/// <summary>
		/// CertIds in the order EncodeRequest wrote them; ParseResponse compares the response
		/// against this list entry by entry.
		/// </summary>
		private ObjectList requestedCertIds = new ObjectList();

		#endregion

		public void SetSigningCertificate(Certificate certificate)
		{
			// A certificate with an empty key from _bKb() is refused only when _bxG() is true;
			// otherwise it is stored unchecked.
			if (certificate._bxG() && certificate._bKb().Length <= 0)
				throw new HandshakeException(223, "Signing Certificate must have a private key ");
			signingCertificate = certificate;
		}

		public Certificate GetSigningCertificate()
		{
			return signingCertificate;
		}

		public void SetSignatureAlgorithm(string algorithm)
		{
			hashAlgorithm = algorithm;
		}

		public string GetSignatureAlgorithm()
		{
			return hashAlgorithm;
		}

		public ObjectList GetSingleResponses()
		{
			return singleResponses;
		}

		/// <summary>
		/// Returns the instance to its initial state so a new request can be built; response data
		/// is cleared through ResetResponse.
		/// </summary>
		public void Reset()
		{
			issuerCertificate = ByteArrays._Gyf;
			serialNumbers.Clear();
			requestExtensions.Clear();
			hashAlgorithm = "sha1";
			requestorName = "";
			signingCertificate = null;

			requestedCertIds.Clear();

			ResetResponse();
		}

		private void ResetResponse()
		{
			responderId = "";
			producedAt = "";
			// New lists are assigned instead of clearing the old ones, so a list returned earlier
			// by GetSingleResponses keeps its entries after a later parse.
			singleResponses = new ObjectList();
			responseExtensions = new ObjectList();
		}

		#region Prepare Request

		public void SetIssuerCertificate(byte[] certificate)
		{
			issuerCertificate = ByteArrayUtil._ygE(certificate);
		}

		public void AddSerialNumber(byte[] certificate)
		{
			serialNumbers.Add(certificate);
		}

		public void SetNonce(byte[] nonce)
		{ 
			Asn1Node gc = new Asn1Node();
			// 4 is the universal OCTET STRING tag number, so the nonce is wrapped before it
			// becomes the extension value.
			gc._8lc(nonce, 4);
			// SetExtension replaces an existing nonce with the same OID, so calling SetNonce twice
			// leaves only the last nonce.
			SetExtension(requestExtensions, new X509Extension(NonceOid, gc._WE(), false));
		}
		
		public byte[] EncodeRequest()
		{
			// Cleared on every encode so the list matches only the most recent request.
			requestedCertIds.Clear();

			Asn1Node gc = new Asn1Node();
			gc._MoA();
			if (!ByteArrayUtil._w4h(requestorName))
			{
				// 161 is context tag [1], the requestorName slot; it is written only for a
				// non-empty name.
				gc._Cl(161);
				WriteRequestorName(gc, requestorName);
				gc._3Ye();
			}

			gc._MoA();
			for (int i = 0; i < serialNumbers.Count; ++i)
			{
				gc._MoA();
				// The same issuer and hash algorithm are used for every entry, so one request
				// covers certificates from a single issuer.
				CertId ct = CreateCertId(hashAlgorithm, issuerCertificate, (byte[])serialNumbers[i]);
				gc._2BF(ct.Encode());
				requestedCertIds.Add(ct);
				gc._EgH();
			}
			gc._EgH();

			if (requestExtensions.Count > 0)
			{
				// 162 is context tag [2], holding the request extensions (the nonce, if set).
				gc._Cl(162);
				WriteExtensions(gc, requestExtensions);
				gc._3Ye();
			}
			gc._EgH();
			
			Asn1Node nd = new Asn1Node();
			nd._MoA();
			// These exact bytes are both embedded in the outer node and passed to WriteSignature,
			// so the signature covers what is sent.
			byte[] tbsRequest = gc._WE();
			nd._2BF(tbsRequest);
			if (signingCertificate != null)
			{
				// 160 is context tag [0], the optional signature; it is added only when a signing
				// certificate was set.
				nd._Cl(160);
				WriteSignature(nd, tbsRequest, signingCertificate);
				nd._3Ye();
			}
			nd._EgH();
			return nd._WE();
		}

		private static void WriteRequestorName(Asn1Node node, string name)
		{
			if (ByteArrayUtil._w4h(name))
				return;
			// The name must look like "type:value"; for example "dns:host.example" gives type
			// "dns", value "host.example", tag 2.
			int colon = name.IndexOf(':');
			if (colon < 0)
				throw new HandshakeException(202, "Bad format in RequestorName");
			string type = ByteArrayUtil._6db(name, 0, colon).ToLower(System.Globalization.CultureInfo.InvariantCulture);
			string value = ByteArrayUtil._sre(name, colon + 1);
			int tag = 0;
			AccessDescription generalName = new AccessDescription();
			generalName._imd = value;
			// Prefix checks on the lower-cased type, so "emailAddress" or "IPAddress" are accepted
			// as well; the tags follow GeneralName numbering.
			if (type.StartsWith("email", StringComparison.Ordinal))
				tag = 1;
			else if (type.StartsWith("uri", StringComparison.Ordinal))
				tag = 6;
			else if (type.StartsWith("dns", StringComparison.Ordinal))
				tag = 2;
			else if (type.StartsWith("rid", StringComparison.Ordinal))
				tag = 8;
			else if (type.StartsWith("ip", StringComparison.Ordinal))
				tag = 7;
			else
				throw new HandshakeException(202, type + " not supported.");
			// OR-ing 128 sets the context-specific class bit, so email becomes 129 and dns 130.
			generalName._uVB(tag | 128);
			node._2BF(generalName._zlG());
		}

		private static void WriteSignature(Asn1Node node, byte[] tbsRequest, Certificate certificate)
		{
			try
			{
				AlgorithmIdentifier algorithm = new AlgorithmIdentifier();
				KeyMaterial key = certificate._nZf()._xtB();
				// The signature algorithm is filled into algorithm by this call before algorithm
				// is encoded below.
				byte[] signature = ChainValidator._pf(tbsRequest, "SHA1", key, algorithm);
				node._MoA();
				node._2BF(algorithm._zlG());
				// 3 is the universal BIT STRING tag number used for the signature value.
				node._0gE(signature, 3);
				// Context tag [0] wraps the signer's certificate list, holding only this
				// certificate.
				node._Cl(160);

				node._MoA();
				node._2BF(certificate._6Pc());
				node._EgH();
				node._3Ye();
				node._EgH();
			}
			catch (HandshakeException e2)
			{
				throw e2;
			}
			catch (Exception e3)
			{
				// Wrapping every other exception means callers only ever see HandshakeException
				// from signing.
				throw new HandshakeException(e3);
			}
		}

		private static void WriteExtensions(Asn1Node node, ObjectList extensions)
		{
			if (extensions.Count == 0)
				return;
			Asn1Sequence sequence = new Asn1Sequence();
			for (int i = 0; i < extensions.Count; ++i)
			{
				X509Extension att = (X509Extension)extensions[i];
				string oid = att._W2();
				ExtensionEntry entry = new ExtensionEntry();
				entry._3QH._Pve = oid;
				entry._nte._C3A = att._w();
				// Every request extension is written with the critical flag false.
				entry._MYb._qfb = false;
				sequence._W6A(entry);
			}
			node._2BF(sequence._zlG());
		}

		private static CertId CreateCertId(string algorithm, byte[] issuerBytes, byte[] certificateBytes)
		{
			CertificateParser issuer = new CertificateParser(issuerBytes);

			AlgorithmIdentifier hashAlgorithmId = new AlgorithmIdentifier();
			hashAlgorithmId._YeH._Pve = OidRegistry._1Fh(algorithm);

			byte[] nameHash;
			byte[] keyHash;
			CertificateParser certificate = new CertificateParser(certificateBytes);

			TbsCertificate issuerTbs = issuer._WLe._FfA._ykg;
			TbsCertificate certificateTbs = certificate._WLe._FfA._ykg;

			try
			{
				// Both hashes use the same algorithm name and come from the issuer's TBS data;
				// only the serial comes from certificateBytes.
				nameHash = HmacFactory._gMg(algorithm, issuerTbs._lrC._mnb);

				Asn1Node publicKey = new Asn1Node(issuerTbs._Pag._9Kf._zlG());
				keyHash = HmacFactory._gMg(algorithm, publicKey._oFE());
			}
			catch (HandshakeException e3)
			{
				throw e3;
			}
			catch (Exception e4)
			{
				throw new HandshakeException(e4);
			}

			// The serial is taken from the checked certificate's own TBS data.
			return new CertId(hashAlgorithmId, nameHash, keyHash, certificateTbs._iBd._C3A);
		}

		#endregion

		#region Read Response

		public void ParseResponse(byte[] response)
		{
			ResetResponse();
			Asn1Node gc = new Asn1Node(response);
			// A response status other than 0 (successful) is turned into a message. For example,
			// status 3 gives "Try again later", and any unlisted value, such as 4, gives "Unknown
			// response status: 4".
			gc._h2C();
			int status = (int)gc._V3c(0)._YGc();
			if (status != 0)
			{
				string m = "Unknown response status: " + status;
				switch (status)
				{
					case 1: m = "Illegal confirmation request"; break;
					case 2: m = "Internal error in issuer"; break;
					case 3: m = "Try again later"; break;
					case 5: m = "Must sign the request"; break;
					case 6: m = "Request unauthorized"; break;
				}
				throw new HandshakeException(280, m);
			}

			// A successful response needs exactly two elements, the status and the response bytes.
			if (gc._Qz() != 2)
				throw new HandshakeException(280, "ResponseTypes field is missed");

			gc = gc._V3c(1)._V3c(0);
			string responseType = gc._V3c(0)._sFg();
	
			gc = gc._V3c(1)._5Je();
			byte[] respData = gc._CvH;
			// Only the basic response type is decoded; any other type is rejected.
			if (!responseType.Equals("1.3.6.1.5.5.7.48.1.1"))
				throw new HandshakeException(280, "Unknown ResponseType: " + responseType);
			ParseBasicResponse(respData);

			// Each single response must match the requested CertId at the same index. Reordered,
			// missing or extra entries are all rejected, and so is any non-empty response when
			// EncodeRequest was never called.
			if (singleResponses.Count != requestedCertIds.Count)
				throw new HandshakeException(280, "Invalid response");

			for (int i = 0; i < singleResponses.Count; ++i)
				if (!((SingleResponse)singleResponses[i]).certId.Equals(requestedCertIds[i]))
					throw new HandshakeException(280, "Invalid response");
		}

		private void ParseBasicResponse(byte[] data)
		{
			Asn1Node d = new Asn1Node(data);
			d._CXd();
			byte[] b = d._V3c(0)._CvH;
			byte[] b2 = d._V3c(1)._CvH;
			// The first three elements are the signed response data, the signature algorithm and
			// the signature value; a fourth, when present, carries certificates.
			byte[] sig = d._V3c(2)._CvH;

			ObjectList certs = new ObjectList();
			if (d._Qz() == 4)
			{
				Asn1Node asn1certs = new Asn1Node(d._V3c(3)._CvH);
				asn1certs._h2C();
				asn1certs = asn1certs._V3c(0);
				for (int i = 0; i < asn1certs._Qz(); ++i)
					certs.Add(asn1certs._V3c(i)._CvH);
			}

			d = new Asn1Node(b);
			d._h2C();
			int pos = 0;
			// When d._eVb(160) finds the optional version, every later field shifts by one. With
			// the version present, the responder ID is at 1, producedAt at 2, responses at 3 and
			// extensions at 4.
			if (d._eVb(160) != null)
				pos = 1;
			// Tag 161 marks a responder identified by name, and 162 one identified by key hash.
			if (d._V3c(pos)._rrE() == 161)
			{
				ResponderName byName = new ResponderName();
				byName._sOd(d._V3c(pos)._V3c(0)._CvH);
				responderId = ChainValidator._vIh(byName._HRe);
			}
			else if (d._V3c(pos)._rrE() == 162)
			{
				responderId = ByteArrayUtil._WXA(d._V3c(pos)._V3c(0)._Pxb());
			}
			else
			{
				throw new HandshakeException(280, "Unknown ResponseID");
			}
			producedAt = ParseTime(d._V3c(++pos)._CvH);
			++pos;

			int count = d._V3c(pos)._Qz();
			for (int i = 0; i < count; ++i)
			{
				SingleResponse sr = ParseSingleResponse(d._V3c(pos)._V3c(i)._CvH);
				singleResponses.Add(sr);
			}
			++pos;

			responseExtensions.Clear();
			// Extensions are read only if an element remains after the responses.
			if (d._Qz() > pos)
			{
				Asn1Sequence sequence = new Asn1Sequence();
				sequence._sOd(d._V3c(pos)._V3c(0)._CvH);
				responseExtensions = ChainValidator._rHf(sequence);
			}

			X509Extension rt = FindExtension(requestExtensions, NonceOid);
			// The nonce is checked only if the request carried one, and then the response must
			// echo the same bytes.
			if (rt != null)
			{
				X509Extension retat = FindExtension(responseExtensions, NonceOid);
				if (retat == null || !ByteArrayUtil._P1h(rt._w(), retat._w()))
					throw new HandshakeException(280, "Invalid response Nonce");
			}

			byte[] cert = null;
			for (int i = 0; i < certs.Count; ++i)
			{
				try
				{
					CertificateParser parsed = new CertificateParser((byte[])certs[i]);
					// A 40-character responderId is treated as a key-hash ID, compared with _WXA
					// of the SHA1 hash of each certificate's key bits; otherwise it is compared as
					// a name.
					if (responderId.Length == 40)
					{
						if (!ByteArrayUtil._WXA(HmacFactory._gMg("SHA1", parsed._WLe._FfA._ykg._Pag._hg._C3A)).Equals(responderId))
							continue;
					}
					else if (!ChainValidator._uoh(ChainValidator._vIh(parsed._WLe._FfA._ykg._lrC._HRe), responderId))
						continue;

					cert = (byte[])certs[i];
				}
				catch (Exception) { continue; }
				break;
			}

			// An embedded responder certificate must pass VerifyResponderCertificate; without a
			// match, the issuer certificate itself is used to verify the signature.
			if (cert != null)
				VerifyResponderCertificate(cert, issuerCertificate);
			else
				cert = issuerCertificate;

			if (cert == null)
				throw new HandshakeException(280, "No certificate founded to verify the signature of the response");

			AlgorithmIdentifier asi = new AlgorithmIdentifier();
			asi._sOd(b2);
			Certificate xCert = new Certificate(cert);
			try
			{
				// The signature is verified over b, the raw signed response data, using the OID
				// from the response's own algorithm identifier.
				ChainValidator._HBH(sig, b, asi._YeH._Pve, xCert);
			}
			catch (HandshakeException ex)
			{
				throw ex;
			}
			catch (Exception)
			{
				throw new HandshakeException(280, "Invalid signature value");
			}
		}

		private static void VerifyResponderCertificate(byte[] responderBytes, byte[] issuerBytes)
		{
			try
			{
				Certificate c1 = new Certificate(responderBytes);
				Certificate c2 = new Certificate(issuerBytes);
				// A responder certificate that is the issuer itself is accepted as is. Any other
				// certificate must carry the OCSP signing extended key usage, name the issuer as
				// its issuer and be signed by it.
				if (ByteArrayUtil._P1h(responderBytes, issuerBytes))
					return;

				// All three checks throw inside the try, so any failure reaches the caller only as
				// "Failed to verify the signing certificate".
				if (!c1._lCD().Contains("1.3.6.1.5.5.7.3.9"))
					throw new HandshakeException(280, "Untrusted certificate is used to sign the response");
				if (!ChainValidator._uoh(c1._Roc(), c2._off()))
					throw new HandshakeException(280, "Untrusted certificate is used to sign the response");
				if (!CertificateHelper.VerifyCertificateBytes(responderBytes, issuerBytes))
					throw new HandshakeException(280, "Untrusted certificate is used to sign the response");
			}
			catch (Exception)
			{
				throw new HandshakeException(280, "Failed to verify the signing certificate");
			}
		}

		private static SingleResponse ParseSingleResponse(byte[] data)
		{
			SingleResponse result = new SingleResponse();

			Asn1Node sr = new Asn1Node(data);
			sr._h2C();
			result.certId = CertId.Decode(sr._V3c(0)._CvH);
			// 128 is [0] (good), 161 is the constructed [1] holding revocation details, and 130 is
			// [2] (unknown).
			int type = sr._V3c(1)._rrE();
			if (type == 128)
			{
				result.status = SingleResponse.StatusGood;
			}
			else if (type == 161)
			{
				result.status = SingleResponse.StatusRevoked;
				Asn1Node revokedInfo = sr._V3c(1);
				revokedInfo._CXd();
				result.revocationTime = ParseTime(revokedInfo._V3c(0)._CvH);
				// revocationReason is set only when a reason follows the time; otherwise it keeps
				// 0, which equals ReasonUnspecified.
				if (revokedInfo._Qz() == 2)
					result.revocationReason = (int)revokedInfo._V3c(1)._YGc();
			}
			else if (type == 130)
			{
				result.status = SingleResponse.StatusUnknown;
			}
			else
			{
				throw new HandshakeException(280, "Unknown CertStatus");
			}
			result.thisUpdate = ParseTime(sr._V3c(2)._CvH);
			
			// Optional fields after thisUpdate are matched by tag, so either may be absent; an
			// absent one leaves nextUpdate or singleExtensions null.
			for (int i = 3; i < sr._Qz(); ++i)
			{
				if (sr._V3c(i)._rrE() == 160)
				{
					result.nextUpdate = ParseTime(sr._V3c(i)._V3c(0)._CvH);
				}
				else if (sr._V3c(i)._rrE() == 161)
				{
					result.singleExtensions = new Asn1Sequence();
					result.singleExtensions._sOd(sr._V3c(i)._V3c(0)._CvH);
				}
			}

			return result;
		}

		private static string ParseTime(byte[] data)
		{
			Asn1StringReader reader = new Asn1StringReader();
			reader._sOd(data);
			return reader._JfB();
		}

		/// <summary>
		/// Returns the first extension with the given OID, or null when none matches.
		/// </summary>
		private X509Extension FindExtension(ObjectList extensions, string oid)
		{
			for (int i = 0; i < extensions.Count; ++i)
			{
				X509Extension att = (X509Extension)extensions[i];
				if (att._W2().Equals(oid))
					return att;
			}
			return null;
		}

		/// <summary>
		/// Replaces an extension with the same OID in place, keeping its position; otherwise
		/// appends it.
		/// </summary>
		private static void SetExtension(ObjectList extensions, X509Extension extension)
		{
			for (int i = 0; i < extensions.Count; ++i)
			{
				if (((X509Extension)extensions[i])._W2().Equals(extension._W2()))
				{
					extensions._Ob(extension, i);
					return;
				}
			}
			extensions.Add(extension);
		}

		#endregion
	}

	internal class SingleResponse
	{
		public const int StatusGood = 0;
		public const int StatusRevoked = 1;
		public const int StatusUnknown = 2;

		public const int ReasonUnspecified = 0; 	// unspecified
		public const int ReasonKeyCompromise = 1; 	// keyCompromise
		public const int ReasonCaCompromise = 2; 	// cACompromise
		public const int ReasonAffiliationChanged = 3; 	// affiliationChanged
		public const int ReasonSuperseded = 4; 	// superseded
		public const int ReasonCessationOfOperation = 5; 	// cessationOfOperation
        public const int ReasonCertificateHold = 6; 	// certificateHold
        // 7 not defined
        public const int ReasonRemoveFromCrl = 8; 	// removeFromCRL
        public const int ReasonPrivilegeWithdrawn = 9; 	// privilegeWithdrawn
        public const int ReasonAaCompromise = 10; 	// aACompromise

		internal CertId certId;
		/// <summary>
		/// Set only from ParseSingleResponse, using the Status constants above.
		/// </summary>
		internal int status; // 0 - good, 1 - revoked, 2 - unknown
		/// <summary>
		/// Times are kept as strings produced by ParseTime.
		/// </summary>
		internal string revocationTime;
		internal int revocationReason;
		internal string thisUpdate;
		internal string nextUpdate;
		internal Asn1Sequence singleExtensions;
	}

	internal class CertId
	{
		#region Fields

		internal AlgorithmIdentifier hashAlgorithm = new AlgorithmIdentifier();
		internal byte[] issuerNameHash = ByteArrays._Gyf;
		internal byte[] issuerKeyHash = ByteArrays._Gyf;
		internal byte[] serialNumber = ByteArrays._Gyf;

		#endregion
		#region Constructors

		public CertId() { }
		public CertId(AlgorithmIdentifier algorithm, byte[] nameHash, byte[] keyHash, byte[] serial)
		{
			hashAlgorithm = algorithm;
			issuerNameHash = nameHash;
			issuerKeyHash = keyHash;
			serialNumber = serial;
		}
		#endregion

		public byte[] Encode()
		{
			Asn1Node e = new Asn1Node();
			e._MoA();
			e._2BF(hashAlgorithm._zlG());
			e._8lc(issuerNameHash, 4);
			e._8lc(issuerKeyHash, 4);
			e._hKh(serialNumber);
			e._EgH();
			return e._WE();
		}

		public static CertId Decode(byte[] data)
		{
			Asn1Node d = new Asn1Node(data);
			d._h2C();

			AlgorithmIdentifier algorithm = new AlgorithmIdentifier();
			byte[] algorithmBytes = d._V3c(0)._CvH;
			algorithm._ivb(algorithmBytes, 0);
			byte[] nameHash = d._V3c(1)._Pxb();
			byte[] keyHash = d._V3c(2)._Pxb();
			byte[] serial = d._V3c(3)._5Je()._CvH;

			return new CertId(algorithm, nameHash, keyHash, serial);
		}

		/// <summary>
		/// Equality compares the hash algorithm OID and the three byte fields. ParseResponse relies
		/// on this to match response entries to requested ones.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == (object)this)
				return true;

			if (!(obj is CertId))
				return false;

			CertId ct = (CertId)obj;
			return hashAlgorithm._YeH._Pve.Equals(ct.hashAlgorithm._YeH._Pve) && ByteArrayUtil._P1h(issuerNameHash, ct.issuerNameHash) && ByteArrayUtil._P1h(issuerKeyHash, ct.issuerKeyHash) && ByteArrayUtil._P1h(serialNumber, ct.serialNumber);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
