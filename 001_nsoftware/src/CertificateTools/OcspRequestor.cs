/*
 * Builds OCSP requests and checks OCSP responses. Callers set the issuer certificate, add the
 * certificates to check and optionally a nonce, requestor name and signing certificate, then call
 * Encode. The reply bytes go to ParseResponse. It requires a successful basic response, checks the
 * nonce, finds and checks the responder certificate, verifies the signature and confirms that
 * every single response matches the request at the same index. Results stay in fields until
 * ClearResponse or Reset.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Asn1Support;
namespace CertificateTools {
  internal class OcspRequestor
  {
      /// <summary>
      /// This is the standard OCSP nonce extension OID. AddNonce writes it into the request and
      /// VerifyResponse looks it up in the response.
      /// </summary>
      public const string NonceOid = "1.3.6.1.5.5.7.48.1.2";
      /// <summary>
      /// Issuer certificate bytes. They feed every CertID's name and key hashes and also serve as
      /// the fallback signature verifier.
      /// </summary>
      private byte[] issuerCertificate = ByteConstants.Empty;
      /// <summary>
      /// Each entry is a full certificate encoding, not a bare serial: CreateCertificateId parses
      /// it as a certificate to take its serial number.
      /// </summary>
      private ObjectList certificates = new ObjectList();
      private ObjectList additionalCertificates = new ObjectList(); 
      private List<ResponseExtension> requestExtensions = new List<ResponseExtension>();
      private Certificate2 signingCertificate;
      /// <summary>
      /// Hash used for request CertIDs, as a name understood by CryptoFacade and OidUtil.
      /// </summary>
      private string hashAlgorithm = "sha1";
      private string requestorName = "";
      private string responderId = "";
      private string producedAt = "";
      private List<OcspSingleResponse> singleResponses = new List<OcspSingleResponse>();
      private List<ResponseExtension> responseExtensions = new List<ResponseExtension>();

      
      public void SetSigningCertificate(Certificate2 certificate)
      {
          // The certificate is accepted only if it has a private key or non-empty PEM text.
          if (!certificate.HasPrivateKey() && certificate.GetPemText().Length <= 0)
          {
            throw new NativeException(223, "Signing Certificate must have a private key ");
          }
          signingCertificate = certificate;
      }

      public Certificate2 GetSigningCertificate()
      {
          return signingCertificate;
      }

      public void SetHashAlgorithm(string algorithm)
      {
          hashAlgorithm = algorithm;
      }

      public string GetHashAlgorithm()
      {
          return hashAlgorithm;
      }

      public List<OcspSingleResponse> GetSingleResponses()
      {
          return singleResponses;
      }

      public void Reset()
      {
          // Reset clears the request settings and also the last parsed response.
          issuerCertificate = ByteConstants.Empty;
          certificates.Clear();
          additionalCertificates.Clear();
          requestExtensions = new List<ResponseExtension>();
          hashAlgorithm = "sha1";
          requestorName = "";
          signingCertificate = null;
          ClearResponse();
      }

      private void ClearResponse()
      {
          responderId = "";
          producedAt = "";
          singleResponses = new List<OcspSingleResponse>();
          responseExtensions = new List<ResponseExtension>();
      }

      public void SetResponderKey(byte[] certificate)
      {
          // The input is copied, so later changes to the caller's array do not affect encoding or
          // verification.
          issuerCertificate = StringUtil.CopyBytes(certificate);
      }

      public void AddSerialNumber(byte[] certificate)
      {
          certificates.Add(certificate);
      }

      public void AddNonce(byte[] nonce)
      {
          ResponseExtension extension = new ResponseExtension();
          extension.Oid = NonceOid;
          DerWriter writer = new DerWriter();
          // The nonce is wrapped as an OCTET STRING (tag 4) inside the extension value.
          // SetExtension then replaces any nonce added earlier, so only one is sent.
          writer.WriteOctets(nonce, 4);
          extension.Value = writer.ToArray();
          SetExtension(requestExtensions, extension);
      }

      public byte[] Encode()
      {
          // Builds TBSRequest: an optional [1] requestorName, the requestList, and optional [2]
          // requestExtensions. Tags 161 and 162 are the constructed context tags 0xA1 and 0xA2.
          DerWriter request = new DerWriter();
          request.BeginSequence();
          if (!StringUtil.IsNullOrEmpty(requestorName))
          {
              request.BeginTagged(161);
              WriteRequestorName(request, requestorName);
              request.EndTagged();
          }
          request.BeginSequence();
          // Each Request is a SEQUENCE holding only the CertID, with no per-request extensions.
          for (int i = 0; i < certificates.Count; i++) {
            request.BeginSequence();
            CertificateId certId = CreateCertificateId(hashAlgorithm, issuerCertificate, (byte[])certificates[i]);
            AsnBuilder builder = new AsnBuilder();
            certId.Encode(builder);
            request.WriteRaw(builder.GetEncoded());
            request.EndSequence();
          }
          request.EndSequence();
          if (requestExtensions.Count > 0)
          {
              request.BeginTagged(162);
              WriteExtensions(request, requestExtensions);
              request.EndTagged();
          }
          request.EndSequence();
          DerWriter result = new DerWriter();
          result.BeginSequence();
          // The exact TBSRequest bytes are kept so the optional signature covers what was emitted.
          byte[] tbsRequest = request.ToArray();
          result.WriteRaw(tbsRequest);
          if (signingCertificate != null)
          {
              // Tag 160 (0xA0) wraps the optional signature. It is written only when a signing
              // certificate was set.
              result.BeginTagged(160);
              WriteSignature(result, tbsRequest, signingCertificate);
              result.EndTagged();
          }
          result.EndSequence();
          return result.ToArray();
      }

      /// <summary>
      /// Looks through a parsed response for the entry matching certificate and issuer. Each
      /// candidate CertID is rebuilt with that entry's own hash algorithm, so SHA-1 and other
      /// hashes both compare correctly. On a match it copies status and revocation info into the
      /// buffers and returns true; with no match the buffers are left as they were.
      /// </summary>
      public static bool FindSingleResponse(OcspResponse response, Certificate2 certificate, Certificate2 issuer, TextBuffer status, TextBuffer revocationInfo)
      {
          for (int count = response.ResponseBytes.BasicResponse.TbsResponseData.Responses.Count, i = 0; i < count; i++)
          {
              OcspSingleResponse single = response.ResponseBytes.BasicResponse.TbsResponseData.Responses[i];
              if (CertificateIdsEqual(CreateCertificateId(OidUtil.GetHashName(single.CertId.HashAlgorithm.Oid), issuer.GetCertificateBytes(), certificate.GetCertificateBytes()), single.CertId))
              {
                  status.SetText(single.CertStatus);
                  revocationInfo.SetText(single.RevocationInfo);
                  return true;
              }
          }
          return false;
      }

      /// <summary>
      /// Expects "type:value" with a type prefix of email, uri, dns, rid or ip. For example,
      /// "dns:ocsp.test" is written with GeneralName tag 2 | 128 = 130. A missing colon or an
      /// unknown type throws code 202.
      /// </summary>
      private static void WriteRequestorName(DerWriter writer, string name)
      {
          if (StringUtil.IsNullOrEmpty(name))
          {
              return;
          }
          int separator = name.IndexOf(':');
          if (separator < 0)
          {
            throw new NativeException(202, "Bad format in RequestorName");
          }
          // The type is lowercased with the invariant culture, so "DNS:" and "dns:" are treated
          // the same.
          string type = StringUtil.Substring(name, 0, separator).ToLower(System.Globalization.CultureInfo.InvariantCulture);
          string value = StringUtil.SubstringFrom(name, separator + 1);

          int tag = 0;
          GeneralName generalName = new GeneralName();
          generalName.Value = value;
          if (type.StartsWith("email", StringComparison.Ordinal))
          {
              tag = 1;
          }
          else if (type.StartsWith("uri", StringComparison.Ordinal))
          {
              tag = 6;
          }
          else if (type.StartsWith("dns", StringComparison.Ordinal))
          {
              tag = 2;
          }
          else if (type.StartsWith("rid", StringComparison.Ordinal))
          {
              tag = 8;
          }
          else if (type.StartsWith("ip", StringComparison.Ordinal))
          {
              tag = 7;
          }
          else
          {
              throw new NativeException(202, type + " not supported.");
          }
          // Setting bit 128 turns the GeneralName choice number into a context-specific tag.
          generalName.SetTag(tag | 128);
          writer.WriteRaw(generalName.ToDer());
      }

      private static void WriteSignature(DerWriter writer, byte[] data, Certificate2 certificate)
      {
          try {
            AlgorithmIdentifier algorithm = new AlgorithmIdentifier();
            // The algorithm identifier is fixed and the data is always signed with SHA1, whatever
            // hashAlgorithm is set to.
            algorithm.Algorithm.Value = "1.2.840.113549.1.1.5";
            byte[] signature = SignatureService.SignDataWithOptions(certificate, data, "SHA1", false, true, 1);
            writer.BeginSequence();
            writer.WriteRaw(algorithm.ToDer());
            // The signature is written as a BIT STRING (tag 3). The [0] block that follows carries
            // the signing certificate in a SEQUENCE.
            writer.WriteBits(signature, 3);
            writer.BeginTagged(160);
            writer.BeginSequence();
            writer.WriteRaw(certificate.GetCertificateBytes());
            writer.EndSequence();
            writer.EndTagged();
            writer.EndSequence();
          }
          catch (NativeException nativeError) {
            throw nativeError;
          } catch (Exception error) {
              throw new NativeException(error);
          }
      }

      private static void WriteExtensions(DerWriter writer, List<ResponseExtension> extensions)
      {
          if (extensions.Count == 0)
          {
              return;
          }
          ExtensionBuilder builder = new ExtensionBuilder();
          for (int i = 0; i < extensions.Count; i++)
          {
              ResponseExtension extension = extensions[i];
              string oid = extension.Oid;
              ExtensionEntry entry = new ExtensionEntry();
              entry.ExtensionId.Value = oid;
              entry.ExtensionValue.Bytes = extension.Value;
              // Every extension is written as non-critical, whatever its OID.
              entry.Critical.Value = false;
              builder.Add(entry);
          }
          writer.WriteRaw(builder.ToDer());
      }

      /// <summary>
      /// Builds a CertID: a hash of the issuer's raw subject name, a hash of the content read from
      /// the issuer's public key encoding, and the serial taken from the checked certificate. The
      /// hash algorithm OID is derived from the same algorithm name used for hashing.
      /// </summary>
      private static CertificateId CreateCertificateId(string algorithm, byte[] issuerBytes, byte[] certificateBytes)
      {
          CertificateEntry issuerEntry = new CertificateEntry(issuerBytes);
          CertificateEntry certificateEntry = new CertificateEntry(certificateBytes);
          CertificateInfo2 issuerInfo = issuerEntry.Certificate.TbsCertificate.Info;
          CertificateInfo2 certificateInfo = certificateEntry.Certificate.TbsCertificate.Info;
          byte[] nameHash, keyHash;

          try {
            nameHash = CryptoFacade.ComputeHash(algorithm, issuerInfo.Subject.RawBytes);
            DerWriter keyReader = new DerWriter(issuerInfo.SubjectPublicKeyInfo.PublicKey.ToDer());
            keyHash = CryptoFacade.ComputeHash(algorithm, keyReader.ReadContent());
          } catch (NativeException nativeError) {
            throw nativeError;
          } catch (Exception error) {
              throw new NativeException(error);
          }

          return new CertificateId() {
              HashAlgorithm = {Oid = OidUtil.GetHashOid(algorithm)},
              IssuerKeyHash = keyHash,
              IssuerNameHash = nameHash,
              SerialNumber = certificateInfo.SerialNumber.Bytes
          };
      }

      public void ParseResponse(byte[] data)
      {
          // Results from an earlier response are cleared first, so a failed parse never leaves
          // stale data in these fields.
          ClearResponse();
          OcspResponse response = new OcspResponse();
          response.Decode(new AsnParser(data));
          // Anything but status 0 (successful) throws with the responder's status text.
          if (response.Status != 0)
          {
            throw new NativeException(280, response.GetStatusText());
          }
          if (response.ResponseBytes == null)
          {
              throw new NativeException(280, "ResponseTypes field is missed");
          }
          // Only the basic OCSP response type is accepted.
          if (!response.ResponseBytes.ResponseType.Equals("1.3.6.1.5.5.7.48.1.1"))
          {
              throw new NativeException(280, "Unknown ResponseType: " + response.ResponseBytes.ResponseType);
          }
          VerifyResponse(response.ResponseBytes.BasicResponse);
          // The response must hold exactly one single response per requested certificate. They are
          // matched by position, so the order must match too.
          if (singleResponses.Count != certificates.Count)
          {
              throw new NativeException(280, "Invalid response");
          }
          for (int i = 0; i < singleResponses.Count; i++)
          {
              OcspSingleResponse single = singleResponses[i];
              // The expected CertID is rebuilt with the hash the responder used, not
              // hashAlgorithm.
              CertificateId expected = CreateCertificateId(OidUtil.GetHashName(single.CertId.HashAlgorithm.Oid), issuerCertificate, (byte[])certificates[i]);
              if (!CertificateIdsEqual(single.CertId, expected))
              {
                  throw new NativeException(280, "Invalid response");
              }
          }
      }

      private void VerifyResponse(ResponseData data)
      {
          // Responder fields are filled before any check, so they stay set even if verification
          // then throws.
          if (data.TbsResponseData.ResponderName != null)
          {
              responderId = data.TbsResponseData.ResponderName.ToString();
          }
          else
          {
              // With no responder name, the id is the hex of the responder key hash. A SHA-1 key
              // hash of 20 bytes gives 40 characters, which the loop below relies on.
              responderId = StringUtil.ToHex(data.TbsResponseData.ResponderKeyHash);
          }
          producedAt = data.TbsResponseData.ProducedAt;
          singleResponses = data.TbsResponseData.Responses;
          responseExtensions = data.TbsResponseData.Extensions;
          ResponseExtension requestNonce = FindExtension(requestExtensions, NonceOid);
          // The nonce is only checked when the request carried one. The response must then hold
          // the same bytes.
          if (requestNonce != null)
          {
              ResponseExtension responseNonce = FindExtension(responseExtensions, NonceOid);
              if (responseNonce == null || !StringUtil.BytesEqual(requestNonce.Value, responseNonce.Value))
              {
                  throw new NativeException(280, "Invalid response Nonce");
              }
          }
          byte[] responderCertificate = null;
          // Chooses the first embedded certificate that matches the responder id. A 40-character
          // id is compared against the SHA-1 of the certificate's public key; any other id must be
          // contained in the certificate's subject. A candidate that throws is skipped.
          for (int i = 0; data.Certificates != null && i < data.Certificates.Count; i++)
          {
              try
              {
                  CertificateInfo candidate = data.Certificates[i];
                  if (responderId.Length == 40)
                  {
                      if (!StringUtil.ToHex(CryptoFacade.ComputeHash("SHA1", candidate.TbsCertificate.SubjectPublicKeyInfo.PublicKeyBytes)).Equals(responderId))
                      {
                          continue;
                      }
                  }
                  else if (!KeyCodec.DistinguishedNameContains(data.Certificates[i].TbsCertificate.Subject.ToString(), responderId))
                  {
                      continue;
                  }
                  AsnBuilder builder = new AsnBuilder();
                  candidate.Encode(builder);
                  responderCertificate = builder.GetEncoded();
              }
              catch (Exception)
              {
                  continue;
              }
              // The break is reached only after a certificate has matched, ending the search.
              break;
          }
          if (responderCertificate != null)
          {
              VerifyResponderCertificate(responderCertificate, issuerCertificate);
          }
          else
          {
              // With no embedded match, the response must be signed by the issuer certificate
              // itself.
              responderCertificate = issuerCertificate;
          }
          if (responderCertificate == null)
          {
              throw new NativeException(280, "No certificate founded to verify the signature of the response");
          }
          Certificate2 verifier = new Certificate2(responderCertificate);
          try
          {
              if (!KeyCodec.VerifySignature(verifier, data.Signature, data.TbsBytes, data.SignatureAlgorithm))
              {
                  throw new NativeException(280, "Invalid signature");
              }
          }
          catch (NativeException nativeError)
          {
          throw nativeError;
          }
          catch (Exception)
          {
          // Any non-native failure during signature checking is reported as an invalid signature
          // value.
          throw new NativeException(280, "Invalid signature value");
          }
      }

      private static void VerifyResponderCertificate(byte[] responderBytes, byte[] issuerBytes) {
        try {
          Certificate2 responder = new Certificate2(responderBytes);
          Certificate2 issuer = new Certificate2(issuerBytes);
          // A responder certificate identical to the issuer needs no delegation checks.
          if (StringUtil.BytesEqual(responderBytes, issuerBytes))
          {
              return;
          }
          // A delegated responder must have the OCSP signing extended key usage, its name must
          // contain the issuer's identifier, and it must match the issuer through
          // MatchesCertificate.
          if (!responder.GetEnhancedKeyUsage().Contains("1.3.6.1.5.5.7.3.9"))
          {
              throw new NativeException(280, "Untrusted certificate is used to sign the response");
          }
          if (!KeyCodec.DistinguishedNameContains(responder.GetDistinguishedName(), issuer.GetIdentifier()))
          {
              throw new NativeException(280, "Untrusted certificate is used to sign the response");
          }
          if (!responder.MatchesCertificate(issuer))
          {
              throw new NativeException(280, "Untrusted certificate is used to sign the response");
          }
        } catch (Exception) {
        throw new NativeException(280, "Failed to verify the signing certificate");
        }
      }

      private ResponseExtension FindExtension(List<ResponseExtension> extensions, string oid)
      {
          for (int i = 0; i < extensions.Count; i++)
          {
              // Returns the first extension with the OID, compared exactly and case-sensitively,
              // or null.
              if (extensions[i].Oid.Equals(oid))
              {
                  return extensions[i];
              }
          }
          return null;
      }

      /// <summary>
      /// Replaces an extension with the same OID in place, keeping its position, or appends a new
      /// one. Each OID therefore appears at most once.
      /// </summary>
      private static void SetExtension(List<ResponseExtension> extensions, ResponseExtension extension)
      {
          for (int i = 0; i < extensions.Count; i++)
          {
              if (extensions[i].Oid.Equals(extension.Oid))
              {
                  extensions[i] = extension;
                  return;
              }
          }
          extensions.Add(extension);
      }

      private static bool CertificateIdsEqual(CertificateId first, CertificateId second)
      {
          // Two CertIDs are equal only when the hash OID and all three byte fields match.
          return first.HashAlgorithm.Oid.Equals(second.HashAlgorithm.Oid) && 
                  StringUtil.BytesEqual(first.IssuerNameHash, second.IssuerNameHash) && 
                  StringUtil.BytesEqual(first.IssuerKeyHash, second.IssuerKeyHash) && 
                  StringUtil.BytesEqual(first.SerialNumber, second.SerialNumber);
      }


  }
}
