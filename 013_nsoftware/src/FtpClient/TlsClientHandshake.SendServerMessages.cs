/*
 * Writes the server-side TLS handshake messages and the ChangeCipherSpec and alert records, one
 * method per message. Most methods start a message with TL, append fields with ByteReader calls,
 * pass it to Td and then log through TP. The negotiated state in bkf (protocol version, hash
 * choice, key-exchange type from readState.y.j(), key data) decides each message's optional
 * fields. SendDhServerKeyExchangeAsync stores its key share in bkf.CustomKeyInfo, while
 * SendEcdhServerKeyExchangeAsync reads an EcdheKeyShare that must already be there.
 * SendChangeCipherSpecAsync hands bkf's write state over to bke.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace FtpClient
{
  internal sealed partial class TlsClientHandshake : IEncryptionStream
  {
    private async Task SendServerHelloDoneAsync()
    {
      ByteReader Message = this.TL(14);
      await this.Td(Message);
      this.TP("ServerHelloDone message sent");
    }

    private async Task SendCertificateRequestAsync()
    {
      // The three single-byte writes below are fixed, whatever the protocol version; only TLS 1.2
      // adds the algorithm list.
      ByteReader message = this.TL(13);
      message.sx(2);
      message.sx(1);
      message.sx(2);
      if (this.bkf.IsTls12())
      {
        byte[] signatureAlgorithms = TlsClientHandshake.IR("sha256-rsa,sha1-dsa");
        // The list's length goes in before its bytes, so the peer can tell where the list ends.
        message.sj(signatureAlgorithms.Length);
        message.B(signatureAlgorithms);
      }
      CaCertificateSource caListBuilder = new CaCertificateSource();
      ObjectList caList = caListBuilder.j();
      // lengthOffset is read before the zero placeholder from sj(0), and is later passed with the
      // real total to message.l.
      int lengthOffset = message.Jy();
      message.sj(0);
      int caListLength = 0;
      for (int index = 0; index < caList.Count; ++index)
      {
        byte[] caEntry = (byte[]) caList[index];
        // Entries are added only while the running size stays within 16384; the first entry that
        // would overflow ends the loop, so later entries are dropped, not skipped.
        if (message.Jy() + caEntry.Length + 2 > 16384)
        {
          this.TP("CA certificates list exceeds 16K. The list will be truncated.");
          break;
        }
        message.sj(caEntry.Length);
        message.B(caEntry);
        // Each entry counts as its length plus 2, so a 1000-byte entry adds 1002 to the total.
        caListLength += caEntry.Length + 2;
      }
      message.l(lengthOffset, (long) caListLength);
      await this.Td(message);
      // bkg is set only after the message has gone to Td.
      this.bkg = 3;
      this.TP("CertificateRequest message sent");
    }

    private async Task SendCertificateRequestWithExtensionsAsync()
    {
      ByteReader message = this.TL(13);
      // A null bkf.Signature gives a count of 0, and then no bytes follow it.
      int certificateTypeCount = this.bkf.Signature != null ? this.bkf.Signature.Length : 0;
      message.sx(certificateTypeCount);
      if (certificateTypeCount > 0)
        message.B(this.bkf.Signature);
      ByteReader namesBuffer = new ByteReader();
      namesBuffer.sj(13);
      string[] names = ByteSlicer.X(this.blf, ",", true, false);
      // Two values are written per name, so two names give 6 and then 4, each followed by one
      // HostnameMatcher.C value per name.
      namesBuffer.sj(names.Length * 2 + 2);
      namesBuffer.sj(names.Length * 2);
      for (int index = 0; index < names.Length; ++index)
        namesBuffer.sj(HostnameMatcher.C(names[index]));
      message.sj(namesBuffer.JR());
      message.B(namesBuffer.Jl());
      await this.Td(message);
      this.TP("CertificateRequest message sent");
    }

    private async Task SendChangeCipherSpecAsync()
    {
      ByteReader message = new ByteReader();
      message.sx(1);
      // The record goes out through y before the write state changes hands below, so the switch
      // does not apply to this record.
      await this.y((byte) 20, this.bkf.ProtocolVersion, message);
      // When bka is set, the new session goes into x and gets this.r; otherwise it is passed to
      // Ia.
      if (this.bka)
      {
        this.x = new ResumableSession(this.bkf.ClientRandom, this.bkf.ServerRandom);
        this.x.r(this.r);
      }
      else
        this.Ia(new ResumableSession(this.bkf.ClientRandom, this.bkf.ServerRandom));
      // bke keeps its current object only when bka is set and bke already exists; in every other
      // case it becomes bkf.
      if (!this.bka || this.bke == null)
        this.bke = this.bkf;
      this.bke.writeState = this.bkf.writeState;
      this.bke.writeState.K();
      this.TP("ChangeCipherSpec message sent. Switching write context");
    }

    private async Task SendFinishedAsync(TlsSecurityParameters keyMaterial)
    {
      byte[] encodedKey = keyMaterial.GetLabelBytes(true);
      ByteReader message = this.TL(20);
      // Both branches compute the same X result from the same label bytes; K() only chooses
      // whether it is kept in blt or blu.
      if (this.K())
      {
        this.blt = this.X(keyMaterial, encodedKey, true);
        message.B(this.blt);
      }
      else
      {
        this.blu = this.X(keyMaterial, encodedKey, true);
        message.B(this.blu);
      }
      await this.Td(message);
      this.TP("Finished message sent");
    }

    private async Task SendAlertAsync(int alertLevel, int alertDescription)
    {
      ByteReader message = new ByteReader(2);
      message.sx(alertLevel);
      message.sx(alertDescription);
      // bkf is preferred, with bke as the fallback; when both are null, this line throws
      // NullReferenceException.
      short recordVersion = this.bkf != null ? this.bkf.ProtocolVersion : this.bke.ProtocolVersion;
      await this.y((byte) 21, recordVersion, message);
    }

    private async Task SendCertificateAsync()
    {
      ByteReader message = this.TL(11);
      // When blc is set, the length-prefixed Signature bytes come first, and each certificate
      // below is followed by a zero extensions length.
      if (this.blc)
      {
        message.sx(this.bkf.Signature == null ? 0 : this.bkf.Signature.Length);
        if (this.bkf.Signature != null)
          message.B(this.bkf.Signature);
      }
      int index;
      if (this.bki == null)
      {
        // With no certificate in bki, an empty list is sent.
        message.so(0);
        if (this.bkf.isClient && this.bkf.isExportable)
          this.TP("Client certificate is not specified.");
      }
      else
      {
        ByteReader certificateListBuffer = new ByteReader();
        CertificateHandle2[] chain = null;
        try
        {
          chain = this.bki.V(this.bkz);
        }
        catch (EngineException chainException)
        {
          // If the chain cannot be built, only bki itself is sent.
          this.R(279, "Could not get certificate chain for our certificate");
          chain = new CertificateHandle2[1]{ this.bki };
        }
        // The last element is left out unless it is the only one: a chain of 3 sends indices 0 and
        // 1, while a chain of 1 sends index 0.
        for (index = 0; chain != null && index < chain.Length && (index != chain.Length - 1 || index <= 0); ++index)
        {
          byte[] certificateDer = chain[index].XG();
          // Null or empty encodings are skipped, so they add nothing to the list.
          if (certificateDer != null && certificateDer.Length != 0)
          {
            certificateListBuffer.so(certificateDer.Length);
            certificateListBuffer.B(certificateDer);
            if (this.blc)
            {
              int extensionsLength = 0;
              certificateListBuffer.sj(extensionsLength);
            }
          }
        }
        message.so(certificateListBuffer.JR());
        message.F(certificateListBuffer.Jf(), 0, certificateListBuffer.JR());
      }
      await this.Td(message);
      if (this.bki != null)
        this.TP("Certificate sent to peer");
    }

    private async Task SendServerKeyExchangeAsync()
    {
      // Only the listed key types send a message; for any other value this method sends nothing.
      int keyType = this.bkf.readState.y.j();
      switch (keyType)
      {
        case 2:
          // Type 2 sends a message only when NeedsSmallKey() is true.
          if (this.bkf.NeedsSmallKey())
            await this.SendRsaServerKeyExchangeAsync();
          break;
        case 5:
        case 6:
        case 7:
        case 8:
        case 9:
        case 10:
          await this.SendDhServerKeyExchangeAsync();
          break;
        case 11:
        case 12:
        case 15:
          await this.SendEcdhServerKeyExchangeAsync();
          break;
      }
    }

    private async Task SendRsaServerKeyExchangeAsync()
    {
      // A temporary RSA key is both advertised here and stored in bkf, so later key exchange uses
      // the same pair.
      RSAParameters rsaParameters = TlsSecurityParameters.GetTemporaryRsaKey();
      byte[] modulus = TlsSecurityParameters.TrimLeadingZero(rsaParameters.Modulus);
      byte[] exponent = TlsSecurityParameters.TrimLeadingZero(rsaParameters.Exponent);
      this.bkf.SetRsaParameters(rsaParameters);
      ByteReader keyBuffer = new ByteReader(modulus.Length + exponent.Length + 4);
      keyBuffer.sj(modulus.Length);
      keyBuffer.B(modulus);
      keyBuffer.sj(exponent.Length);
      keyBuffer.B(exponent);
      byte[] keyBytes = keyBuffer.Jl();
      ByteReader message = this.TL(12);
      message.B(keyBytes);
      // Before TLS 1.2 the hash is MD5SHA1 when cX() is true and SHA1 otherwise.
      bool useMd5Sha1 = this.bkf.readState.y.cX();
      string hashName = useMd5Sha1 ? "MD5SHA1" : "SHA1";
      // Under TLS 1.2 the hash is SHA1 unless cX() is true and hashAlgorithm is 1 (SHA256) or 2
      // (SHA384).
      if (this.bkf.IsTls12())
      {
        string signatureAlgorithm = "sha1";
        hashName = "SHA1";
        if (useMd5Sha1 && this.bkf.hashAlgorithm == 1)
        {
          signatureAlgorithm = "sha256";
          hashName = "SHA256";
        }
        if (useMd5Sha1 && this.bkf.hashAlgorithm == 2)
        {
          signatureAlgorithm = "sha384";
          hashName = "SHA384";
        }
        message.B(TlsClientHandshake.IR(signatureAlgorithm + (useMd5Sha1 ? "-rsa" : "-dsa")));
      }
      // Only the encoded key parameters are passed to Dp for signing, not the whole message.
      byte[] signature = await this.Dp(keyBytes, hashName);
      message.sj(signature.Length);
      message.B(signature);
      await this.Td(message);
      this.TP("ServerKeyExchange message with ephemeral RSA keys sent");
    }

    private async Task SendDhServerKeyExchangeAsync()
    {
      KeyShareFactory dhKeys = KeyShareFactory.M();
      dhKeys.S(this.bkf.readState.y.cj(), this.bku, false);
      byte[] prime = TlsSecurityParameters.TrimLeadingZero(dhKeys.F());
      // Unlike the prime and the public key, the generator is not trimmed of a leading zero.
      byte[] generator = dhKeys.N();
      byte[] publicKey = TlsSecurityParameters.TrimLeadingZero(dhKeys.Ha());
      ByteReader buffer = new ByteReader(prime.Length + generator.Length + publicKey.Length + 6);
      buffer.sj(prime.Length);
      buffer.B(prime);
      buffer.sj(generator.Length);
      buffer.B(generator);
      buffer.sj(publicKey.Length);
      buffer.B(publicKey);
      byte[] serverParams = buffer.Jl();
      ByteReader message = this.TL(12);
      message.B(serverParams);
      // When cU() is true, no signature is added.
      if (!this.bkf.readState.y.cU())
      {
        bool useMd5Sha1 = this.bkf.readState.y.cX();
        string hashName = useMd5Sha1 ? "MD5SHA1" : "SHA1";
        if (this.bkf.IsTls12())
        {
          string signatureAlgorithm = "sha1";
          hashName = "SHA1";
          if (useMd5Sha1 && this.bkf.hashAlgorithm == 1)
          {
            signatureAlgorithm = "sha256";
            hashName = "SHA256";
          }
          if (useMd5Sha1 && this.bkf.hashAlgorithm == 2)
          {
            signatureAlgorithm = "sha384";
            hashName = "SHA384";
          }
          message.B(TlsClientHandshake.IR(signatureAlgorithm + (useMd5Sha1 ? "-rsa" : "-dsa")));
        }
        byte[] signature = await this.Dp(serverParams, hashName);
        message.sj(signature.Length);
        message.B(signature);
      }
      // The key share is stored before sending, because later key derivation reads it from
      // CustomKeyInfo.
      this.bkf.CustomKeyInfo = dhKeys;
      await this.Td(message);
      this.TP("ServerKeyExchange message with Diffie-Hellman keys sent");
    }

    private async Task SendEcdhServerKeyExchangeAsync()
    {
      // The cast throws InvalidCastException unless an EcdheKeyShare was stored in CustomKeyInfo
      // first.
      EcdheKeyShare ecdhKey = (EcdheKeyShare) this.bkf.CustomKeyInfo;
      ecdhKey.S();
      byte[] publicPoint = ecdhKey.Ha();
      ByteReader buffer = new ByteReader();
      buffer.sx(3);
      buffer.sj(ecdhKey.o());
      buffer.sx(publicPoint.Length);
      buffer.B(publicPoint);
      byte[] encodedPoint = buffer.Jl();
      ByteReader message = this.TL(12);
      message.B(encodedPoint);
      if (!this.bkf.readState.y.cU())
      {
        string hashName = "MD5SHA1";
        if (this.bkf.IsTls12())
        {
          // hashAlgorithm 1 writes 4 and uses sha256, 2 writes 5 and uses sha384, and any other
          // value writes 2 and uses sha1.
          int curveType;
          if (this.bkf.hashAlgorithm == 1)
          {
            curveType = 4;
            hashName = "sha256";
          }
          else if (this.bkf.hashAlgorithm == 2)
          {
            curveType = 5;
            hashName = "sha384";
          }
          else
          {
            curveType = 2;
            hashName = "sha1";
          }
          // The second byte is 3 for key type 11 and 1 for types 12 and 15.
          int signatureAlgorithm = this.bkf.readState.y.j() == 11 ? 3 : 1;
          message.sx(curveType);
          message.sx(signatureAlgorithm);
        }
        byte[] hash = await this.Dp(encodedPoint, hashName);
        message.sj(hash.Length);
        message.B(hash);
      }
      await this.Td(message);
      this.TP("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent");
    }
  }
}
