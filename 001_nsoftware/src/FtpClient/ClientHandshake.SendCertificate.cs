/*
 * Builds and sends this client's TLS handshake messages that deal with certificates (Certificate,
 * CertificateRequest, CertificateVerify) and alerts, and parses incoming key-exchange data,
 * extension lists and fragmented input. All methods share the partial class's state, mainly
 * SecurityParams, LocalCertificate and HandshakeState. Each outgoing message is started with
 * CreateHandshakeMessage, using TLS handshake type 11, 13 or 15, filled in, and then passed to
 * SendHandshakeMessage. Both certificate senders complete the local chain the same way: the local
 * certificate and any ExtraCertificates first, then the system CA bundles when the chain does not
 * end in a certificate that reports MatchesSelf.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Threading.Tasks;
using FtpLogging;
namespace FtpClient {
  partial class ClientHandshake : ISocketClient {
    /// <summary>
    /// Reads an RSA modulus and exponent, each with a 16-bit length prefix. The server's signature
    /// over exactly those bytes is checked before the key is stored and the key exchange is
    /// computed.
    /// </summary>
    private async Task ProcessRsaKeyExchange(ByteBuffer2 input) {
      RSAParameters rsaParameters = default(RSAParameters);
      int start = input.GetPosition();
      rsaParameters.Modulus = input.ReadBytes(input.ReadUInt16());
      rsaParameters.Exponent = input.ReadBytes(input.ReadUInt16());
      int end = input.GetPosition();
      // The signed range runs from start to end, so for a 256-byte modulus and a 3-byte exponent
      // it covers 2+256+2+3 = 263 bytes.
      await VerifyServerSignature(input.GetRange(start, (end - start)), input, "MD5SHA1", false);
      SecurityParams.SetServerRsaKey(rsaParameters);
      KeyExchangeResult = ComputeKeyExchange(SecurityParams.KeyMaterial, "MD5SHA1", false);
    }
    
    /// <summary>
    /// Hands fragments to ProcessFragment one at a time, moving the offset forward by each
    /// fragment's length, until ReadFragment returns null or an empty fragment.
    /// </summary>
    async Task ReadFragments(ByteBuffer2 input) {
      int offset = 0;
      do {
        ByteBuffer2 fragment = ReadFragment(input, offset);
        if (fragment == null || fragment.GetLength() == 0) {
          return;
        }
        offset += fragment.GetLength();
        await ProcessFragment(fragment);
      } while(true);
    }
    /// <summary>
    /// Walks an extension block that starts with a 16-bit total length. The return value is the
    /// bytes consumed plus those 2 length bytes, so one extension with 3 data bytes gives 4+3+2 =
    /// 9.
    /// </summary>
    async Task<int>ParseExtensions(ByteBuffer2 input) {
      int end = input.ReadUInt16();
      int consumed = 0;
      while (consumed < end) {
        // Each extension has a 4-byte header (type and length), which is why 4 is added to
        // consumed before the body is read.
        int type = (input.ReadUInt16() & 65535), length = input.ReadUInt16();
        consumed += (4 + length);
        switch (type) {
          case 0:
            // Type 0 is skipped without an alert.
            input.Skip(length);
            break;
          case 1:
            input.Skip(length);
            await AbortWithAlert(47, "Unsupported extension: EXT_MAX_FRAGMENT_LENGTH");
            break;
          case 10:
            // The parsed list must use up exactly the declared extension length, or the handshake
            // is aborted.
            if (ReadList(input, 2, 2, new ObjectList()) != length) {
              await AbortWithAlert(50, "Invalid EXT_SUPPORTED_GROUPS size.");
            }
            break;
          case 14:
            input.Skip(length);
            await AbortWithAlert(47, "Unsupported extension: EXT_USE_SRTP");
            break;
          case 15:
            input.Skip(length);
            await AbortWithAlert(47, "Unsupported extension: EXT_HEARTBEAT");
            break;
          case 16:
            // Skips the 16-bit protocol-list length; position starts at 2 to account for it.
            input.ReadUInt16();
            int position = 2;
            AlpnProtocols = "";
            while (position < length) {
              // Each protocol name has a 1-byte length. Zero-length names still advance position
              // by 1 but are not added to the comma-separated AlpnProtocols.
              int size = input.ReadByte() & 255;
              if (size > 0) {
                if (AlpnProtocols.Length > 0) {
                  AlpnProtocols += ",";
                }
                AlpnProtocols += StringUtil.BytesToString(input.ReadBytes(size));
              }
              position += size + 1;
            }
            break;
          case 19:
            input.Skip(length);
            await AbortWithAlert(47, "Unsupported extension: EXT_CLIENT_CERTIFICATE_TYPE");
            break;
          case 42:
            input.Skip(length);
            await AbortWithAlert(47, "Unsupported extension: EXT_EARLY_DATA");
            break;
          case 57:
            QuicTransportParameters = input.ReadBytes(length);
            break;
          default:
            input.Skip(length);
            await AbortWithAlert(47, "Unsupported extension: " + type);
            break;
        }
      }
      // After extensions, a resumed session moves to state 8; otherwise the handshake waits for a
      // certificate.
      HandshakeState = ResumingSession ? 8 : StateWaitCertificate;
      return (consumed + 2);
    }
    
    async Task SendAlert(int major, int minor) {
      ByteBuffer2 alert = new ByteBuffer2(2);
      alert.WriteByte(major);
      alert.WriteByte(minor);
      // Falls back to the pending parameters' version when no security parameters are active yet.
      short version = SecurityParams != null ? SecurityParams.Version : PendingSecurityParams.Version;
      // Sends the two alert bytes as a record of type 21, the TLS alert content type.
      await SendRecord(21, version, alert);
    }
    
    /// <summary>
    /// Builds the Certificate message through CertificateMessage. With no local certificate, an
    /// empty message is still sent, and a log entry is written if the server both requested and
    /// required client authentication.
    /// </summary>
    async Task SendCertificate() {
      ByteBuffer2 message = CreateHandshakeMessage(11);
      CertificateMessage certificateMessage = new CertificateMessage(true);
      // Uses the configured protocol version when there is one, otherwise the default version.
      certificateMessage.Version = SecurityParams.ConfiguredVersion == null ? (int) Defaults.Version : (int) SecurityParams.ConfiguredVersion;
      if (LocalCertificate == null) {
        if (SecurityParams.ClientAuthRequested && SecurityParams.ClientAuthRequired) {
          Log("Client certificate is not specified.");
        }
      }
      else {
        StoredCertificate[] chain = new StoredCertificate[0];
        try {
          ObjectList knownCertificates = new ObjectList();
          if (!StringUtil.IsBlank(ExtraCertificates)) {
            PfxBuilder builder = new PfxBuilder();
            builder.Load(ExtraCertificates);
            ObjectList holders = builder.GetCertificates();
            // The index starts at -1 and is post-incremented in the test, so with count 2 the body
            // runs for indexes 0 and 1 and then stops.
            int index = 0 - 1;
            int count = holders.Count;
            while (index++ < count - 1) {
              StoredCertificate certificate = new StoredCertificate(((CertificateHolder) holders[index]).GetEncoded());
              knownCertificates.Add(certificate);
            }
          }
          chain = LocalCertificate.BuildChain(knownCertificates);
          // The chain is completed only when it is empty or its last certificate does not report
          // MatchesSelf. The pool holds system CA bundle certificates followed by the extra
          // certificates.
          if (chain.Length == 0 || !chain[chain.Length - 1].MatchesSelf()) {
            List<StoredCertificate> pool = new List<StoredCertificate>();
            List<StoredCertificate> systemCertificates = CertificateHelper.LoadCertificates("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);
            for (long i = 0; i < systemCertificates.Count; i++) {
              pool.Add(systemCertificates[(int) i]);
            }
            for (long j = 0; j < knownCertificates.Count; j++) {
              pool.Add((StoredCertificate) knownCertificates[(int) j]);
            }
            List<StoredCertificate> chainList = new List<StoredCertificate>();
            for (long k = 0; k < chain.Length; k++) {
              chainList.Add(chain[k]);
            }
            // A partly completed chain is still used after the warning.
            if (!CertificateHelper.CompleteChain(chainList, pool)) {
              LogMessage(WarningLevel, "Could not get certificate chain for our certificate");
            }
            chain = chainList.ToArray();
          }
        }
        catch (OAuthException ) {
          LogMessage(WarningLevel, "Could not get certificate chain for our certificate");
          chain = new StoredCertificate[]{
LocalCertificate          };
        }
        for (int index = 0; (chain != null && index < chain.Length); index++) {
          // The last chain entry is left out when there is more than one, so a chain of three
          // sends entries 0 and 1, while a single certificate is always sent.
          if (index == (chain.Length - 1) && index > 0) {
            break;
          }
          certificateMessage.Certificates.Add(chain[index].GetCertificateBytes());
        }
        // The local public key is recorded only when a certificate was supplied.
        LocalPublicKey = LocalCertificate.GetPublicKeyValue();
      }
      message.Write(certificateMessage.ToBytes());
      await SendHandshakeMessage(message);
      if (LocalCertificate != null) {
        Log("Certificate sent to peer");
      }
    }
    
    /// <summary>
    /// Writes the Certificate message by hand: a 24-bit total list length followed by 24-bit
    /// length-prefixed certificates. The chain is built the same way as in SendCertificate.
    /// </summary>
    async Task SendCertificateBytes() {
      ByteBuffer2 message = CreateHandshakeMessage(11);
      // if no certificate, send an empty message
      if (LocalCertificate == null) {
        // An empty certificate list is just a 24-bit zero length.
        message.WriteUInt24(0);
        if (SecurityParams.ClientAuthRequested && SecurityParams.ClientAuthRequired) {
          Log("Client certificate is not specified.");
        }
      }
      else {
        // first, determine buffer size
        ByteBuffer2 certificateList = new ByteBuffer2();
        StoredCertificate[] chain = new StoredCertificate[0];
        try {
          ObjectList knownCertificates = new ObjectList();
          if (!StringUtil.IsBlank(ExtraCertificates)) {
            PfxBuilder builder = new PfxBuilder();
            builder.Load(ExtraCertificates);
            ObjectList holders = builder.GetCertificates();
            int index = 0 - 1;
            int count = holders.Count;
            while (index++ < count - 1) {
              StoredCertificate certificate = new StoredCertificate(((CertificateHolder) holders[index]).GetEncoded());
              knownCertificates.Add(certificate);
            }
          }
          chain = LocalCertificate.BuildChain(knownCertificates);
          if (chain.Length == 0 || !chain[chain.Length - 1].MatchesSelf()) {
            List<StoredCertificate> pool = new List<StoredCertificate>();
            List<StoredCertificate> systemCertificates = CertificateHelper.LoadCertificates("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);
            for (long i = 0; i < systemCertificates.Count; i++) {
              pool.Add(systemCertificates[(int) i]);
            }
            for (long j = 0; j < knownCertificates.Count; j++) {
              pool.Add((StoredCertificate) knownCertificates[(int) j]);
            }
            List<StoredCertificate> chainList = new List<StoredCertificate>();
            for (long k = 0; k < chain.Length; k++) {
              chainList.Add(chain[k]);
            }
            if (!CertificateHelper.CompleteChain(chainList, pool)) {
              LogMessage(WarningLevel, "Could not get certificate chain for our certificate");
            }
            chain = chainList.ToArray();
          }
        }
        catch (OAuthException ) {
          LogMessage(WarningLevel, "Could not get certificate chain for our certificate");
          chain = new StoredCertificate[]{
LocalCertificate          };
        }
        for (int index = 0; (chain != null && index < chain.Length); index++) {
          if (index == (chain.Length - 1) && index > 0) {
            break;
          }
          byte[] certificateBytes = chain[index].GetCertificateBytes();
          // Certificates whose encoding is null or empty are skipped rather than written with a
          // zero length.
          if (certificateBytes != null && certificateBytes.Length > 0) {
            certificateList.WriteUInt24(certificateBytes.Length);
            certificateList.Write(certificateBytes);
          }
        }
        // now, print data to the final buffer
        message.WriteUInt24(certificateList.GetLength());
        message.WriteRange(certificateList.GetBuffer(), 0, certificateList.GetLength());
        LocalPublicKey = LocalCertificate.GetPublicKeyValue();
      }
      await SendHandshakeMessage(message);
      if (LocalCertificate != null) {
        Log("Certificate sent to peer");
      }
    }
    
    async Task SendCertificateRequest() {
      ByteBuffer2 message = CreateHandshakeMessage(13);
      CertificateRequestMessage request = new CertificateRequestMessage();
      request.Version = SecurityParams.ConfiguredVersion ?? (int) Defaults.Version;
      CertificateRequestBody body = new CertificateRequestBody();
      body.SetSignatureAlgorithms(SignatureAlgorithms);
      request.Extensions.Add(body);
      message.Write(request.ToBytes());
      await SendHandshakeMessage(message);
      Log("CertificateRequest message sent");
    }
    
    /// <summary>
    /// Writes a CertificateRequest by hand with a two-entry certificate type list holding the
    /// values 1 and 2. The signature algorithm list is added only when the negotiated parameters
    /// support it.
    /// </summary>
    async Task SendCertificateRequestDetails() {
      ByteBuffer2 message = CreateHandshakeMessage(13);
      message.WriteByte(2);
      message.WriteByte(1);
      message.WriteByte(2);
      if (SecurityParams.SupportsSignatureAlgorithms()) {
        byte[] algorithms = EncodeSignatureAlgorithms("sha256-rsa,sha1-dsa");
        message.WriteUInt16(algorithms.Length);
        message.Write(algorithms);
      }
      List<StoredCertificate> authorities = CertificateHelper.LoadCertificates("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);
      //CA certificates list
      int listPosition = message.GetPosition();
      // Writes a placeholder length that is overwritten once the distinguished names have been
      // written.
      message.WriteUInt16(0);
      int listLength = 0;
      for (long i = 0; i < authorities.Count; i++) {
        byte[] name = Asn1Encoder.Encode(authorities[(int) i].GetDistinguishedName());
        // Stops adding names before the message would exceed MaxCaListSize. Names already written
        // stay, so the list is cut short rather than rejected.
        if (((message.GetPosition() + name.Length) + 2) > MaxCaListSize) {
          Log("CA certificates list exceeds 16K. The list will be truncated.");
          break;
        }
        message.WriteUInt16(name.Length);
        message.Write(name);
        // Each entry adds its DER length plus 2 for its own length prefix.
        listLength += (name.Length + 2);
      }
      message.SetUInt16At(listPosition, listLength);
      await SendHandshakeMessage(message);
      // Moves the handshake to state 3 only after the request has been sent.
      HandshakeState = 3;
      Log("CertificateRequest message sent");
    }
    
    /// <summary>
    /// Sends nothing when there is no local certificate, because there is no key to sign with.
    /// </summary>
    async Task SendCertificateVerify() {
      if (LocalCertificate == null) {
        return;
      }
      ByteBuffer2 message = CreateHandshakeMessage(15);
      byte[] handshakeMessages = GetHandshakeMessages();
      LogBytes("Calc certificate verify, hsMessages:", handshakeMessages);
      // The signed data is derived from the accumulated handshake messages, so this must run after
      // every message it has to cover has been added to them.
      byte[] toVerify = SecurityParams.ComputeVerifyData(handshakeMessages,true);
      LogBytes("Calc certificate verify, toVerify:", toVerify);
      string hashName = TlsConstants.GetHashName(SecurityParams.SignatureScheme);
      // The hash and the PSS choice both come from the negotiated signature scheme, which is also
      // written into the message so the peer can verify with the same scheme.
      bool isPss = SecurityParams.IsPssScheme(SecurityParams.SignatureScheme);
      byte[] signature = SecurityParams.Sign(toVerify, hashName, isPss);
      LogBytes("Calc certificate verify, signature:", signature);
      CertificateVerifyMessage verifyMessage = new CertificateVerifyMessage(true);
      verifyMessage.SignatureScheme = SecurityParams.SignatureScheme;
      verifyMessage.Signature = signature;
      message.Write(verifyMessage.ToBytes());
      await SendHandshakeMessage(message);
    }
    
  }
  
}
