/*
 * Builds DER-encoded OCSP requests for one or more certificates from a single issuer, and parses
 * and checks the responder's reply. The request side collects state through the setters and
 * AddNonce, and Encode serialises it: the optional requestor name and extensions, one CertID per
 * certificate, and an optional signature. ParseResponse decodes a reply and validates it against
 * that same request state: nonce, responder certificate, signature, and one matching CertID per
 * requested certificate in order. Reset clears both sides; ParseResponse clears only the response
 * side, so the request fields must stay unchanged between Encode and ParseResponse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using Common;
namespace TlsHandshake
{
	#region OcspRequest
	internal class OcspRequest
	{
		private byte[] _issuerCertificate = LicenseChecker.Empty;
		/// <summary>
		/// Raw certificate byte arrays in the order added; index i must line up with the i-th
		/// single response when a reply is checked.
		/// </summary>
		private ObjectList _requestCertificates = new ObjectList();
		private ObjectList _issuerNames = new ObjectList();
		private List<ExtensionEntry> _requestExtensions = new List<ExtensionEntry>();
		private string _hashAlgorithm = "sha1";
		private string _requestorName = "";
		public const string NonceOid = "1.3.6.1.5.5.7.48.1.2";
		private Certificate2 _signingCertificate;

		/// <summary>
		/// Accepts a certificate only if it reports a private key or carries PEM data; either is
		/// enough to pass.
		/// </summary>
		public void SetSigningCertificate(Certificate2 certificate) { if (!certificate.HasPrivateKey() && certificate.GetPemData().Length <= 0) throw new MailException(223, "Signing Certificate must have a private key "); _signingCertificate = certificate; }//signing certificate

		public Certificate2 GetSigningCertificate() { return _signingCertificate; }

		public void SetHashAlgorithm(string algorithm) { _hashAlgorithm = algorithm; }//hash algorithm for request;

		public string GetHashAlgorithm() { return _hashAlgorithm; }

		private string _responderId = "";
		private string _producedAt = "";
		private List<OcspSingleResponse> _singleResponses = new List<OcspSingleResponse>();
		private List<ExtensionEntry> _responseExtensions = new List<ExtensionEntry>();

		public List<OcspSingleResponse> GetSingleResponses() { return _singleResponses; }

		/// <summary>
		/// Returns the object to its initial state, including the SHA-1 default hash, so it can
		/// build a new request.
		/// </summary>
		public void Reset()
		{
			_issuerCertificate = LicenseChecker.Empty;
			_requestCertificates.Clear();
			_issuerNames.Clear();
			_requestExtensions = new List<ExtensionEntry>();
			_hashAlgorithm = "sha1";
			_requestorName = "";
			_signingCertificate = null;
			ResetResponse();
		}

		/// <summary>
		/// Clears only the parsed reply, leaving the request fields that ParseResponse compares
		/// against.
		/// </summary>
		private void ResetResponse()
		{
			_responderId = "";
			_producedAt = "";
			_singleResponses = new List<OcspSingleResponse>();
			_responseExtensions = new List<ExtensionEntry>();
		}

		/// <summary>
		/// Stores a copy through StringUtil.Clone and does not keep the caller's array.
		/// </summary>
		public void SetIssuerCertificate(byte[] certificate) { _issuerCertificate = StringUtil.Clone(certificate); }

		public void AddRequestCertificate(byte[] certificate) { _requestCertificates.Add(certificate); }

		/// <summary>
		/// Wraps the nonce in an OCTET STRING (tag 4) as the extension value. SetExtension replaces
		/// an earlier nonce, so calling this twice keeps only the latest one.
		/// </summary>
		public void AddNonce(byte[] nonce)
		{
			ExtensionEntry extension = new ExtensionEntry();
			extension.Oid = NonceOid;
			Asn1Node writer = new Asn1Node();
			writer.WritePrimitive(nonce, 4);
			extension.Value = writer.ToArray();
			SetExtension(_requestExtensions, extension);
		}

		/// <summary>
		/// Builds the TBSRequest first and then wraps it, because the optional signature is
		/// computed over the exact DER bytes of that TBSRequest.
		/// </summary>
		public byte[] Encode()
		{
			Asn1Node writer = new Asn1Node();
			writer.BeginSequence();
			if (!StringUtil.IsNullOrEmpty(_requestorName)) {
				// Context tag [1], constructed, around the requestor GeneralName; it is written
				// only when a name is set.
				writer.BeginTagged(161);
				WriteRequestorName(writer, _requestorName);
				writer.EndTagged();
			}
			writer.BeginSequence();
			// Every CertID uses the same issuer certificate and the configured hash, so every
			// requested certificate must come from that one issuer.
			for (int index = 0; index < _requestCertificates.Count; index++) {
				writer.BeginSequence();
				CertIdentifier certId = CreateCertId(_hashAlgorithm, _issuerCertificate, (byte[])_requestCertificates[index]);
				AsnBuilder builder = new AsnBuilder();
				certId.EncodeTo(builder);
				writer.WriteRaw(builder.GetEncoded());
				writer.EndSequence();
			}
			writer.EndSequence();

			if (_requestExtensions.Count > 0) {
				// Context tag [2], constructed, holding the request extensions; it is left out
				// entirely when there are none.
				writer.BeginTagged(162);
				WriteExtensions(writer, _requestExtensions);
				writer.EndTagged();
			}
			writer.EndSequence();
			Asn1Node outer = new Asn1Node();
			outer.BeginSequence();
			byte[] tbsRequest = writer.ToArray();
			outer.WriteRaw(tbsRequest);
			if (_signingCertificate != null) {
				// Context tag [0], constructed, holding the optional signature block; it is added
				// only after SetSigningCertificate.
				outer.BeginTagged(160);
				WriteSignature(outer, tbsRequest, _signingCertificate);
				outer.EndTagged();
			}
			outer.EndSequence();
			return outer.ToArray();
		}

		/// <summary>
		/// Finds the status of one certificate in an already decoded response. The CertID is
		/// rebuilt with the hash algorithm that each single response names, so a match does not
		/// depend on the hash used in the request. It appends the first match to the buffers and
		/// returns true, or returns false with the buffers unchanged.
		/// </summary>
		public static bool TryGetCertStatus(OcspResponse response, Certificate2 certificate, Certificate2 issuer, TextBuffer status, TextBuffer detail)
		{
			for (int count = response.ResponseBytes.BasicResponse.TbsResponseData.Responses.Count, index = 0; index < count; index++) {
				OcspSingleResponse single = response.ResponseBytes.BasicResponse.TbsResponseData.Responses[index];
				if (CertIdsEqual(CreateCertId(OidResolver.GetName(single.CertId.HashAlgorithm.Oid), issuer.GetRawCertificate(), certificate.GetRawCertificate()), single.CertId)) {
					status.Append(single.CertStatus);
					detail.Append(single.RevocationInfo);
					return true;
				}
			}
			return false;
		}

		private static void WriteRequestorName(Asn1Node writer, string requestorName)
		{
			if (StringUtil.IsNullOrEmpty(requestorName)) {
				return;
			}
			int num = requestorName.IndexOf(':');
			if (num < 0) {
				throw new MailException(202, "Bad format in RequestorName");
			}
			string text = StringUtil.Substring(requestorName, 0, num).ToLower(CultureInfo.InvariantCulture);
			string nameValue = StringUtil.SubstringFrom(requestorName, num + 1);
			int tagNo = 0;
			GeneralName name = new GeneralName();
			name.NameValue = nameValue;
			if (text.StartsWith("email", StringComparison.OrdinalIgnoreCase)) {
				tagNo = 1;
			} else if (text.StartsWith("uri", StringComparison.OrdinalIgnoreCase)) {
				tagNo = 6;
			} else if (text.StartsWith("dns", StringComparison.OrdinalIgnoreCase)) {
				tagNo = 2;
			} else if (text.StartsWith("rid", StringComparison.OrdinalIgnoreCase)) {
				tagNo = 8;
			} else if (text.StartsWith("ip", StringComparison.OrdinalIgnoreCase)) {
				tagNo = 7;
			} else if (text.StartsWith("dirname", StringComparison.OrdinalIgnoreCase)) {
				throw new MailException(202, text + " not supported.");
			} else {
				throw new MailException(202, text + " not supported.");
			}
			// Sets the context-specific class bit on the GeneralName choice number, giving tags
			// [1] email, [2] dns, [6] uri, [7] ip and [8] rid.
			name.SetTag(tagNo | 128);
			writer.WriteRaw(name.ToDer());
		}


		/// <summary>
		/// Writes SEQUENCE{ algorithm, BIT STRING signature, [0] SEQUENCE{ signer certificate } }.
		/// The algorithm is fixed to the SHA-1 with RSA identifier to match the "SHA1" signing
		/// call.
		/// </summary>
		private static void WriteSignature(Asn1Node writer, byte[] data, Certificate2 certificate)
		{
			try {
				AlgorithmIdentifier algorithm = new AlgorithmIdentifier();
				algorithm.Algorithm.Id = "1.2.840.113549.1.1.5";
				byte[] signature = MessageSigner.SignDataWithOptions(certificate, data, "SHA1", false, true, 1);
				writer.BeginSequence();
				writer.WriteRaw(algorithm.ToDer());
				writer.WriteBits(signature, 3);
				writer.BeginTagged(160);
				writer.BeginSequence();
				writer.WriteRaw(certificate.GetRawCertificate());
				writer.EndSequence();
				writer.EndTagged();
				writer.EndSequence();
			} catch (MailException ex) {
				throw ex;
			} catch (Exception ex2) {
				throw new MailException(ex2);
			}
		}

		private static void WriteExtensions(Asn1Node writer, List<ExtensionEntry> extensions)
		{
			if (extensions.Count == 0) {
				return;
			}
			// Every extension is emitted as non-critical, whatever its OID.
			ExtensionList list = new ExtensionList();
			for (int index = 0; index < extensions.Count; index++) {
				ExtensionEntry entry = extensions[index];
				string oid = entry.Oid;
				Extension extension = new Extension();
				extension.ExtensionId.Id = oid;
				extension.ExtensionValue.Value = entry.Value;
				extension.Critical.Value = false;
				list.Add(extension);
			}
			writer.WriteRaw(list.ToDer());
		}

		/// <summary>
		/// Derives a CertID: hashes of the issuer name bytes and issuer key bytes, plus the subject
		/// certificate's serial. The hash name is mapped to its OID, so the same name must be
		/// understood by both CryptoProvider and OidResolver.
		/// </summary>
		private static CertIdentifier CreateCertId(string hashAlgorithm, byte[] issuerCertificate, byte[] certificate)
		{
			CertificateData issuerData = new CertificateData(issuerCertificate);
			SignerInfo2 issuerInfo = issuerData.Certificate.Body.TbsCertificate;
			CertificateData certificateData = new CertificateData(certificate);
			SignerInfo2 certificateInfo = certificateData.Certificate.Body.TbsCertificate;
			byte[] nameHash;
			byte[] keyHash;
			try {
				nameHash = CryptoProvider.ComputeHash(hashAlgorithm, issuerInfo.UnsignedAttributes.RawBytes);
				// Hashes only the content bytes of the encoded public key, not the surrounding tag
				// and length.
				keyHash = CryptoProvider.ComputeHash(hashAlgorithm, new Asn1Node(issuerInfo.SignatureKeyInfo.PublicKey.ToDer()).GetContentBytes());
			} catch (MailException ex) {
				throw ex;
			} catch (Exception ex2) {
				throw new MailException(ex2);
			}
			return new CertIdentifier {
				HashAlgorithm = {
					Oid = OidResolver.GetOid(hashAlgorithm)
				},
				IssuerKeyHash = keyHash,
				IssuerNameHash = nameHash,
				SerialNumber = certificateInfo.SignerIdentifier.Value
			};
		}

		#endregion
		#region Responses

		/// <summary>
		/// Validates in a fixed order: transport status, presence and type of the basic response,
		/// then nonce and signature inside ProcessBasicResponse, then the CertIDs. Any failure
		/// throws error 280, and the fields parsed so far are left in place.
		/// </summary>
		public void ParseResponse(byte[] data)
		{
			ResetResponse();
			OcspResponse response = new OcspResponse();
			response.Decode(new AsnParser(data));
			if (response.Status != 0) {
				throw new MailException(280, response.GetStatusText());
			}
			if (response.ResponseBytes == null) {
				throw new MailException(280, "ResponseTypes field is missed");
			}
			// Only the basic OCSP response type is accepted.
			if (!response.ResponseBytes.ResponseType.Equals("1.3.6.1.5.5.7.48.1.1")) {
				throw new MailException(280, "Unknown ResponseType: " + response.ResponseBytes.ResponseType);
			}
			ProcessBasicResponse(response.ResponseBytes.BasicResponse);
			// Requires exactly one single response per requested certificate. For example, two
			// certificates requested and three responses returned is rejected.
			if (_singleResponses.Count != _requestCertificates.Count) {
				throw new MailException(280, "Invalid response");
			}
			// Checks pairwise by position. If the responder returns the right certificates in
			// swapped order, the check still fails.
			for (int index = 0; index < _singleResponses.Count; index++) {
				OcspSingleResponse single = _singleResponses[index];
				CertIdentifier expected = CreateCertId(OidResolver.GetName(single.CertId.HashAlgorithm.Oid), _issuerCertificate, (byte[])_requestCertificates[index]);
				if (!CertIdsEqual(single.CertId, expected)) {
					throw new MailException(280, "Invalid response");
				}
			}
		}

		private void ProcessBasicResponse(ResponseData basicResponse)
		{
			// The responder ID becomes either the hex of its key hash or the text of its name; the
			// search below relies on that distinction.
			_responderId = ((basicResponse.TbsResponseData.ResponderName == null) ? StringUtil.ToHex(basicResponse.TbsResponseData.ResponderKeyHash) : basicResponse.TbsResponseData.ResponderName.ToString());
			_producedAt = basicResponse.TbsResponseData.ProducedAt;
			_singleResponses = basicResponse.TbsResponseData.Responses;
			_responseExtensions = basicResponse.TbsResponseData.Extensions;

			// The nonce is enforced only if the request carried one. A nonce in the reply to a
			// request without one is ignored.
			ExtensionEntry requestNonce = FindExtension(_requestExtensions, NonceOid);
			if (requestNonce != null) {
				ExtensionEntry responseNonce = FindExtension(_responseExtensions, NonceOid);
				if (responseNonce == null || !StringUtil.BytesEqual(requestNonce.Value, responseNonce.Value))
					throw new MailException(280, "Invalid response Nonce");
			}
			byte[] responderCertificate = null;
			for (int index = 0; basicResponse.Certificates != null && index < basicResponse.Certificates.Count; index++) {
				try {
					PublicKeyInfo candidate = basicResponse.Certificates[index];
					// A 40-character ID is taken to be a hex key hash; any other length is
					// compared against subject names.
					if (_responderId.Length == 40) //20 byte SHA1 hex-encoded
					{
						if (!StringUtil.ToHex(CryptoProvider.ComputeHash("SHA1", candidate.TbsCertificate.SubjectPublicKeyInfo.KeyBytes)).Equals(_responderId)) {
							continue;
						}
					} else if (!CertificateHelper.DnContains(basicResponse.Certificates[index].TbsCertificate.Subject.ToString(), _responderId)) {
						continue;
					}
					AsnBuilder builder = new AsnBuilder();
					candidate.EncodeTo(builder);
					responderCertificate = builder.GetEncoded();
					break;
				} catch (Exception) {
				}
			}
			if (responderCertificate != null) {
				VerifyResponderCertificate(responderCertificate, _issuerCertificate);
			} else {
				// If no embedded certificate matched, the issuer certificate itself is expected to
				// have signed the reply.
				responderCertificate = _issuerCertificate;
			}
			if (responderCertificate == null) {
				throw new MailException(280, "No certificate founded to verify the signature of the response");
			}
			Certificate2 signer = new Certificate2(responderCertificate);
			try {
				if (!CertificateHelper.VerifySignedData(signer, basicResponse.TbsBytes, basicResponse.Signature, basicResponse.SignatureAlgorithm))
					throw new MailException(280, "Invalid signature");
			} catch (MailException ex) {
				throw ex;
			} catch (Exception) {
				throw new MailException(280, "Invalid signature value");
			}
		}

		/// <summary>
		/// Accepts the responder either as the issuer itself (same name and same public key) or as
		/// a delegate. A delegate must list the OCSP-signing purpose OID, name the issuer as its
		/// issuer, and chain to the issuer's key. Every failure, including the explicit rejections,
		/// surfaces as the single "Failed to verify the signing certificate" error.
		/// </summary>
		private static void VerifyResponderCertificate(byte[] responderCertificate, byte[] issuerCertificate)
		{
			try {
				Certificate2 responder = new Certificate2(responderCertificate);
				Certificate2 issuer = new Certificate2(issuerCertificate);
				X509Certificate2 responderX509 = new X509Certificate2(responderCertificate);
				X509Certificate2 issuerX509 = new X509Certificate2(issuerCertificate);
				if (CertificateHelper.DnContains(responder.GetKeyName(), issuer.GetKeyName()) && StringUtil.BytesEqual(responderX509.GetPublicKey(), issuerX509.GetPublicKey())) {
					return;
				}
				if (!responder.GetPolicies().Contains("1.3.6.1.5.5.7.3.9")) {
					throw new MailException(280, "Untrusted certificate is used to sign the response");
				}
				if (!CertificateHelper.DnContains(responder.GetIssuer(), issuer.GetKeyName())) {
					throw new MailException(280, "Untrusted certificate is used to sign the response");
				}
				if (!IsIssuedBy(responderX509, issuerX509)) {
					throw new MailException(280, "Untrusted certificate is used to sign the response");
				}
			} catch (Exception) {
				throw new MailException(280, "Failed to verify the signing certificate");
			}
		}

		/// <summary>
		/// Uses the platform chain builder only to find the issuer link. Revocation checks are off
		/// and AllFlags ignores most trust errors. Only a bad signature on the first two elements,
		/// or a second element with a different key, returns false.
		/// </summary>
		private static bool IsIssuedBy(X509Certificate2 certificate, X509Certificate2 issuer)
		{
			X509Chain chain = new X509Chain();
			chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
			chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllFlags;
			chain.ChainPolicy.ExtraStore.Add(issuer);
			chain.Build(certificate);
			// Fewer than two elements means no issuer was found for the certificate.
			if (chain.ChainElements.Count < 2) {
				return false;
			}
			for (int index = 0; index < 2; index++) {
				foreach (X509ChainStatus status in chain.ChainElements[index].ChainElementStatus) {
					if (status.Status == X509ChainStatusFlags.NotSignatureValid) {
						return false;
					}
				}
			}
			return StringUtil.BytesEqual(chain.ChainElements[1].Certificate.GetPublicKey(), issuer.GetPublicKey());
		}

		/// <summary>
		/// Returns the first entry with the OID, or null when none matches or the list is empty.
		/// </summary>
		private ExtensionEntry FindExtension(List<ExtensionEntry> extensions, string oid)
		{
			for (int index = 0; index < extensions.Count; index++) {
				if (extensions[index].Oid.Equals(oid)) {
					return extensions[index];
				}
			}
			return null;
		}

		/// <summary>
		/// Keeps at most one entry per OID by replacing in place, so the position of the first
		/// occurrence is kept.
		/// </summary>
		private static void SetExtension(List<ExtensionEntry> extensions, ExtensionEntry extension)
		{
			for (int index = 0; index < extensions.Count; index++) {
				if (extensions[index].Oid.Equals(extension.Oid)) {
					extensions[index] = extension;
					return;
				}
			}
			extensions.Add(extension);
		}

		/// <summary>
		/// All four CertID fields must match; the hash algorithm is compared by OID, not by name.
		/// </summary>
		private static bool CertIdsEqual(CertIdentifier first, CertIdentifier second)
		{
			return first.HashAlgorithm.Oid.Equals(second.HashAlgorithm.Oid) && StringUtil.BytesEqual(first.IssuerNameHash, second.IssuerNameHash) && StringUtil.BytesEqual(first.IssuerKeyHash, second.IssuerKeyHash) && StringUtil.BytesEqual(first.SerialNumber, second.SerialNumber);
		}
		#endregion
	}
}
