/*
 * Supports a TLS/DTLS server through helpers that read and change the connection state held in the
 * TElSSLServer fields. The TLS 1.3 code expands per-direction traffic keys from handshake secrets
 * and installs new AEAD cipher objects in FInputCrypto and FOutputCrypto. It also checks a
 * pre-shared-key binder against a hash of the partial ClientHello. Record-level helpers check the
 * first byte of a DTLS record, resize the inbound buffer, and send an alert before reporting an
 * error and closing. Certificate selection scans FCertStorage or a certificate type handler for a
 * key that fits the negotiated key exchange, the signature algorithm and optionally the requested
 * server name, records the choice in FCertificateIndex, and copies DH, DSS or EC parameters.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBConstants;
using SBASN1Tree;
using SBCryptoProv;
using SBHashFunction;
using SBSymmetricCrypto;
using SBX509;
using SBX509Ext;
using SBSSLCommon;

namespace SBSSLServer
{
// TElSSLServer
public partial class TElSSLServer : TElSSLClass
{
  /// <summary>
  /// Client selects the inbound direction, whose keys from ClientSecret decrypt what the client
  /// sends, and Server selects the outbound one; either or both may be set. Each selected direction
  /// gets a key and IV expanded from its secret with the labels "key" and "iv", an empty context
  /// and the current suite's sizes. Its old cipher and key material are then freed, and a new
  /// cipher is created and initialized. If the factory yields no cipher, an illegal-parameter error
  /// is reported, the connection is closed and the method returns.
  /// </summary>
  protected void TLS13DeriveApplyEncryptionKeys(int HashAlg, byte[] ClientSecret, byte[] ServerSecret, bool Client, bool Server)
  {
    TElSSLServer Self = this;

    int OutputCryptoAlg;
    int InputCryptoAlg;
    TSBSymmetricCryptoMode CipherMode;
    int CipherTagSize;
    byte[] nonce = null;
    TElSymmetricCryptoFactory factory;

    // A tag size is set only for CCM suites. InputCryptoAlg is read only in the ChaCha20-Poly1305
    // case, the one case that passes two algorithm ids to the factory.
    CipherTagSize = 0;
    InputCryptoAlg = 32767;
    if (Client)
    {
      FTLS1SecureParams.ClientWriteKey = Self.HKDFExpandLabel(HashAlg, ClientSecret, SBStrUtils.__Global.StrToUTF8("key"), SBUtils.__Global.EmptyArray(), FTLS1SecureParams.CipherSuite.KeySize);
      FTLS1SecureParams.ClientWriteIV = Self.HKDFExpandLabel(HashAlg, ClientSecret, SBStrUtils.__Global.StrToUTF8("iv"), SBUtils.__Global.EmptyArray(), FTLS1SecureParams.CipherSuite.IVSize);
    }

    if (Server)
    {
      FTLS1SecureParams.ServerWriteKey = Self.HKDFExpandLabel(HashAlg, ServerSecret, SBStrUtils.__Global.StrToUTF8("key"), SBUtils.__Global.EmptyArray(), FTLS1SecureParams.CipherSuite.KeySize);
      FTLS1SecureParams.ServerWriteIV = Self.HKDFExpandLabel(HashAlg, ServerSecret, SBStrUtils.__Global.StrToUTF8("iv"), SBUtils.__Global.EmptyArray(), FTLS1SecureParams.CipherSuite.IVSize);
    }

    if (FTLS1SecureParams.CipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128GCM)
    {
      OutputCryptoAlg = 28677;
      CipherMode = TSBSymmetricCryptoMode.cmGCM;
    }
    else if (FTLS1SecureParams.CipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES256GCM)
    {
      OutputCryptoAlg = 28679;
      CipherMode = TSBSymmetricCryptoMode.cmGCM;
    }
    else if ((FTLS1SecureParams.CipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128CCM) || (FTLS1SecureParams.CipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128CCM8))
    {
      // Both CCM variants share one algorithm id and differ only in tag length: 8 bytes for CCM8
      // and 16 otherwise.
      OutputCryptoAlg = 28677;
      CipherMode = TSBSymmetricCryptoMode.cmCCM;
      if (FTLS1SecureParams.CipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128CCM8)
        CipherTagSize = 8;
      else
        CipherTagSize = 16;

      // The CCM nonce buffer is sized to the suite's IV length and is handed to both cipher
      // objects below.
      SBUtils.__Global.SetLength(ref nonce, (int)FTLS1SecureParams.CipherSuite.IVSize);
    }
    else if (FTLS1SecureParams.CipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaChaCha20Poly1305)
    {
      OutputCryptoAlg = 28708;
      InputCryptoAlg = 29462;
      CipherMode = TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305;
    }
    else
    {
      // Other encryption algorithms reach the factory with the default mode. A null result from
      // the factory is handled below as an illegal-parameter error.
      OutputCryptoAlg = 32767;
      CipherMode = TSBSymmetricCryptoMode.cmDefault;
    }

    object tmpObject;
    // Only the selected directions release their old objects, so rekeying one direction leaves the
    // other's cipher in place. Each FreeAndNil goes through an object temporary, and the null it
    // produces is written back into the field.
    if (Client)
    {
      if (FInputCrypto != null)
      {
        tmpObject = FInputCrypto;
        SBUtils.__Global.FreeAndNil(ref tmpObject);
        FInputCrypto = (TElSymmetricCrypto)tmpObject;
      }

      if (FInputKeyMaterial != null)
      {
        tmpObject = FInputKeyMaterial;
        SBUtils.__Global.FreeAndNil(ref tmpObject);
        FInputKeyMaterial = (TElSymmetricKeyMaterial)tmpObject;
      }
    }
    if (Server)
    {
      if (FOutputCrypto != null)
      {
        tmpObject = FOutputCrypto;
        SBUtils.__Global.FreeAndNil(ref tmpObject);
        FOutputCrypto = (TElSymmetricCrypto)tmpObject;
      }

      if (FOutputKeyMaterial != null)
      {
        tmpObject = FOutputKeyMaterial;
        SBUtils.__Global.FreeAndNil(ref tmpObject);
        FOutputKeyMaterial = (TElSymmetricKeyMaterial)tmpObject;
      }
    }

    // The factory is released in the finally block on every path, including the early returns
    // after a failed CreateInstance.
    factory = new TElSymmetricCryptoFactory();
    try
    {
      if (Server)
      {
        FOutputKeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
        factory.CryptoProviderManager = FCryptoProviderManager;
        if (CipherMode == TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305)
          FOutputCrypto = factory.CreateInstance(OutputCryptoAlg, InputCryptoAlg, TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305);
        else
          FOutputCrypto = factory.CreateInstance(OutputCryptoAlg, CipherMode);
        if (FOutputCrypto == null)
        {
          Self.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adIllegalParameter), true, false);
          Self.DoCloseConnection(SBUtils.TSBCloseReason.crError);
          return;
        }
        // Key material is attached to the cipher before its Key is filled. Padding is turned off
        // before InitializeEncryption so that record output is not padded.
        FOutputCrypto.KeyMaterial = FOutputKeyMaterial;
        FOutputKeyMaterial.Key = FTLS1SecureParams.ServerWriteKey;
        FOutputCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
        if (CipherMode == TSBSymmetricCryptoMode.cmCCM)
        {
          FOutputCrypto.Nonce = nonce;
          FOutputCrypto.TagSize = CipherTagSize;
        }

        FOutputCrypto.InitializeEncryption();

        // The outbound record sequence number restarts at 0 with the new key, because TLS 1.3
        // numbers records per traffic key.
        FServerSeqNum = 0;
      }
      // Mirrors the outbound setup, using ClientWriteKey and InitializeDecryption.
      if (Client)
      {
        FInputKeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
        if (CipherMode == TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305)
          FInputCrypto = factory.CreateInstance(OutputCryptoAlg, InputCryptoAlg, TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305);
        else
          FInputCrypto = factory.CreateInstance(OutputCryptoAlg, CipherMode);
        if (FInputCrypto == null)
        {
          Self.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adIllegalParameter), true, false);
          Self.DoCloseConnection(SBUtils.TSBCloseReason.crError);
          return;
        }
        FInputCrypto.KeyMaterial = FInputKeyMaterial;
        FInputKeyMaterial.Key = FTLS1SecureParams.ClientWriteKey;
        FInputCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
        if (CipherMode == TSBSymmetricCryptoMode.cmCCM)
        {
          FInputCrypto.Nonce = nonce;
          FInputCrypto.TagSize = CipherTagSize;
        }

        FInputCrypto.InitializeDecryption();

        // Only the inbound branch records the suite as PrevCipherSuite, and it does so after the
        // new decryptor is ready.
        FTLS1SecureParams.PrevCipherSuite = FTLS1SecureParams.CipherSuite;

        // Inbound sequence numbering restarts at 0 for the new client key.
        FClientSeqNum = 0;
      }
    }
    finally{
      object tmpfactory0 = factory;

      SBUtils.__Global.FreeAndNil(ref tmpfactory0);
      factory = (TElSymmetricCryptoFactory)tmpfactory0;
    }
  }

  /// <summary>
  /// Recomputes the PSK binder and returns whether it equals Identity.Binder. It hashes a 4-byte
  /// handshake header followed by PartialCHLen bytes of PartialCH starting at PartialCHIndex. It
  /// then derives a finished key from the PSK's early secret and takes an HMAC of that hash.
  /// FullCHLen, the length of the whole ClientHello, goes into the header even though only the
  /// partial bytes are hashed.
  /// </summary>
  protected bool TLS13VerifyPSKBinder(byte[] PartialCH, int PartialCHIndex, int PartialCHLen, int FullCHLen, TElSSLPSKIdentity Identity)
  {
    TElSSLServer Self = this;

    TElHashFunction hashFunction;
    byte[] dgst;
    byte[] header = null;
    SBUtils.__Global.SetLength(ref header, 4);
    header[0] = __Global.SSL3HandshakeTypes[1];
    // The length is written big-endian in 24 bits. For example, FullCHLen 300 (0x00012C) gives the
    // bytes 0x00, 0x01, 0x2C.
    header[1] = (byte)((FullCHLen >> 16));
    header[2] = (byte)(((FullCHLen >> 8) & 255));
    header[3] = (byte)((FullCHLen & 255));
    hashFunction = new TElHashFunction(Identity.HashAlgorithm, (TElCustomCryptoProvider)null);
    try
    {
      hashFunction.Update(header, 0, (header != null) ? ((byte[])header).Length : 0);
      hashFunction.Update(PartialCH, PartialCHIndex, PartialCHLen);
      dgst = hashFunction.Finish();
    }
    finally{
      object tmphashFunction0 = hashFunction;

      SBUtils.__Global.FreeAndNil(ref tmphashFunction0);
      hashFunction = (TElHashFunction)tmphashFunction0;
    }

    byte[] earlySecret;
    // The early secret comes only from the identity's own key and hash algorithm with an empty
    // argument, independent of any secret the connection already holds.
    earlySecret = Self.TLS13DerivePrincipalSecret(TSBTLS13SecrecyLevel.slEarly, Identity.HashAlgorithm, Identity.PreSharedKey, SBUtils.__Global.EmptyArray());
    string stepLabel;
    // Resumption PSKs and external PSKs use different labels, so a binder made for one kind does
    // not verify as the other.
    if (Identity.ResumptionPSK)
      stepLabel = "res binder";
    else
      stepLabel = "ext binder";

    byte[] binderKey;
    binderKey = Self.TLS13DeriveSecret(Identity.HashAlgorithm, earlySecret, SBStrUtils.__Global.StrToUTF8(stepLabel), SBUtils.__Global.EmptyArray());
    int digestSize;
    // Converts bits to bytes: a 256-bit hash gives a 32-byte finished key.
    digestSize = (TElHashFunction.GetDigestSizeBits(Identity.HashAlgorithm, (TElCustomCryptoProvider)null) >> 3);
    byte[] finishedKey;
    finishedKey = Self.HKDFExpandLabel(Identity.HashAlgorithm, binderKey, SBStrUtils.__Global.StrToUTF8("finished"), SBUtils.__Global.EmptyArray(), digestSize);
    byte[] verifyData = null;
    TElHMACKeyMaterial keyMaterial;
    keyMaterial = new TElHMACKeyMaterial((TElCustomCryptoProvider)null);
    try
    {
      keyMaterial.Key = finishedKey;
      // The HMAC form of the identity's hash algorithm is keyed with finishedKey through
      // keyMaterial. Both objects are freed in nested finally blocks.
      hashFunction = new TElHashFunction(SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(Identity.HashAlgorithm), keyMaterial);
      try
      {
        hashFunction.Update(dgst, 0, (dgst != null) ? ((byte[])dgst).Length : 0);
        verifyData = hashFunction.Finish();
      }
      finally{
        object tmphashFunction1 = hashFunction;

        SBUtils.__Global.FreeAndNil(ref tmphashFunction1);
        hashFunction = (TElHashFunction)tmphashFunction1;
      }

    }
    finally{
      object tmpkeyMaterial0 = keyMaterial;

      SBUtils.__Global.FreeAndNil(ref tmpkeyMaterial0);
      keyMaterial = (TElHMACKeyMaterial)tmpkeyMaterial0;
    }

    bool result = SBBufferUtils.__Global.CompareContent(verifyData, Identity.Binder);
    return result;
  }

  /// <summary>
  /// Sends the alert first, then reports the mapped error code, then closes. AlertLevel only goes
  /// into the alert record; closing depends on Fatal and CloseConnection. Fatal closes with crError
  /// and sets FError whatever CloseConnection says. A non-fatal alert closes with crClose only when
  /// CloseConnection is true and otherwise leaves the connection open.
  /// </summary>
  protected void SSLSendAlertAndClose(int AlertLevel, int AlertDescription, bool Fatal, bool Remote, bool CloseConnection)
  {
    TElSSLServer Self = this;

    Self.TLS1SendServerAlert(AlertLevel, AlertDescription);
    Self.DoError(__Global.ConvertAlertDescriptionToErrorCode2(AlertDescription), Fatal, Remote);
    if (Fatal)
    {
      Self.DoCloseConnection(SBUtils.TSBCloseReason.crError);
      FError = true;
    }
    else if (CloseConnection)
      Self.DoCloseConnection(SBUtils.TSBCloseReason.crClose);

  }

  /// <summary>
  /// Writes the client CA storage's subject names into Buffer at StartIndex. The layout is a 2-byte
  /// big-endian total length followed by entries, each a 2-byte length and the encoded subject RDN.
  /// On entry Size is the room available; on exit it is the number of bytes written. Example: names
  /// of 50 and 70 bytes become entries of 52 and 72 bytes, a header of 0x00 0x7C (124), and Size
  /// 126.
  /// </summary>
  protected void SaveCANames(ref byte[] Buffer, int StartIndex, ref int Size)
  {
    int BufferAvailable, Index;
    TElASN1ConstrainedTag RDN;
    int RDNSize, CANamesBufferSize;
    byte[] RDNBuffer = null;

    // With less than 2 bytes of room nothing is written and Size stays unchanged.
    if (Size < 2)
    {
      return;
    }

    // No storage yields an empty list: a zero length prefix and Size 2.
    if (FClientCertStorage == null)
    {
      Buffer[StartIndex] = 0;
      Buffer[StartIndex + 1] = 0;
      Size = 2;
      return;
    }

    BufferAvailable = Size - 2;
    Index = StartIndex + 2;
    CANamesBufferSize = 0;

    // Names are written in storage order. The first name that does not fit with its 2-byte prefix
    // ends the loop, so later names are left out even if they are smaller.
    for (int i = 0, _end_ = FClientCertStorage.Count - 1; i <= _end_; i++)
    {
      RDN = TElASN1ConstrainedTag.CreateInstance();
      try
      {
        FClientCertStorage[i].SubjectRDN.SaveToTag(RDN);
        // The first SaveToBuffer call, made with size 0, obtains RDNSize for the fit check. The
        // buffer is then sized and the tag is saved again.
        RDNSize = 0;
        RDN.SaveToBuffer(ref RDNBuffer, ref RDNSize);
        if (RDNSize + 2 > BufferAvailable)
          break;

        SBUtils.__Global.SetLength(ref RDNBuffer, RDNSize);
        RDN.SaveToBuffer(ref RDNBuffer, ref RDNSize);
        SBBufferUtils.__Global.SBMove(RDNBuffer, 0, Buffer, Index + 2, RDNSize);
      }
      finally{
        object tmpRDN0 = RDN;

        SBUtils.__Global.FreeAndNil(ref tmpRDN0);
        RDN = (TElASN1ConstrainedTag)tmpRDN0;
        SBUtils.__Global.ReleaseArray(ref RDNBuffer);
      }

      // The entry prefix is written after the name bytes, once RDNSize is known to fit.
      Buffer[Index] = (byte)(((RDNSize >> 8)) & 255);
      Buffer[Index + 1] = (byte)((RDNSize) & 255);
      Index += RDNSize + 2;
      BufferAvailable -= RDNSize + 2;
      CANamesBufferSize += RDNSize + 2;
    }

    // The total is written last and covers only the entries that fit.
    Buffer[StartIndex] = (byte)(((CANamesBufferSize >> 8)) & 255);
    Buffer[StartIndex + 1] = (byte)((CANamesBufferSize) & 255);
    Size = CANamesBufferSize + 2;
  }

  /// <summary>
  /// Checks the record held in FInBuffer before record-layer parsing. Its first byte must be one of
  /// the five content types 20 to 24, and FInBufferIndex must be at least 13. Otherwise a fatal
  /// unexpected-message alert is sent, the error is reported, the connection is closed and FError
  /// is set.
  /// </summary>
  protected void DTLSAnalyzeBuffer()
  {
    TElSSLServer Self = this;

    FRecordContentType = FInBuffer[0];
    bool validType;
    switch (FRecordContentType)
    {
      case 20:
      case 21:
      case 22:
      case 23:
      case 24:
        validType = true;
        break;
      default:
        validType = false;
        break;
    }

    if (!validType || (FInBufferIndex < 13))
    {
      Self.TLS1SendServerAlert(2, 10);
      Self.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adUnexpectedMessage), true, false);
      Self.DoCloseConnection(SBUtils.TSBCloseReason.crError);
      FError = true;
      return;
    }

    // FInBufferIndex bytes from offset 0 go to the DTLS record parser, which may replace FInBuffer
    // through the ref argument.
    Self.DTLSParseOnRecordLayer(ref FInBuffer, 0, FInBufferIndex);
  }

  /// <summary>
  /// Sizes FInBuffer for the next read from FInBufferNeeded. A need above the current length grows
  /// the buffer to exactly that size, up to 32768 bytes; a larger need closes the connection
  /// instead. Otherwise the buffer is set to the larger of the need and 16384, so a big buffer
  /// shrinks back. A 32768-byte buffer with a need of 100 becomes 16384 bytes, while a need of
  /// 20000 on a 16384-byte buffer grows it to 20000.
  /// </summary>
  protected void AdjustInBufferSize()
  {
    if (FInBufferNeeded >(FInBuffer != null ? ((byte[])FInBuffer).Length : 0))
    {
      if (FInBufferNeeded > 32768)
      {
        Close(false);
      }
      else
        SBUtils.__Global.SetLength(ref FInBuffer, FInBufferNeeded);
    }
    else
    {
      int newSize = Math.Max(FInBufferNeeded, 16384);
      if (((FInBuffer != null) ? ((byte[])FInBuffer).Length : 0) != newSize)
        SBUtils.__Global.SetLength(ref FInBuffer, newSize);
    }

  }

  /// <summary>
  /// Returns true when the certificate covers any host name in the server name extension. Each
  /// non-blank host name is tried in two forms, its Punycode ASCII conversion and its lowercased
  /// trimmed text. Both forms are checked against the certificate's DNS alternative names and then
  /// its subject common name.
  /// </summary>
  protected bool CertMatchesServerName(TElX509Certificate Cert, TElServerNameSSLExtension ServerName)
  {
    String name;
    String realName;
    String name1;
    bool matches;
    TElAlternativeNameExtension AltName;
    int curExt;
    int i;
    bool result = false;
    bool hostSeen = false;
    matches = false;
    for (int i1 = 0, _end_ = ServerName.Count - 1; i1 <= _end_; i1++)
    {
      if (ServerName[i1].NameType != TSBSSLServerNameType.ntHostName)
        continue;

      // Entries that are blank after trimming are skipped and do not count as a requested host.
      if (String.IsNullOrEmpty(SBStrUtils.__Global.StringTrim(ServerName[i1].Name)))
        continue;

      hostSeen = true;

      name = SBPunycode.__Global.ToASCII(SBStrUtils.__Global.StringTrim(ServerName[i1].Name));
      name1 = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(ServerName[i1].Name));
      // The subject alternative name extension is read only when bit 64 of the Included mask is
      // set.
      if ((Cert.Extensions.Included & 64) == 64)
      {
        AltName = Cert.Extensions.SubjectAlternativeName;
        if (AltName.Content.Count > 0)
        {
          curExt = 0;
          do
          {
            // FindNameByType searches from curExt onward. Each found index is kept in i so the
            // next search starts at i + 1, and a result of -1 ends the loop.
            curExt = AltName.Content.FindNameByType(TSBGeneralName.gnDNSName, curExt);
            if (curExt != -1)
            {
              realName = AltName.Content[curExt].DNSName;
              i = curExt;
              curExt = -1;
              realName = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(realName));
              if (SBStrUtils.__Global.DomainNameMatchesCertSN(name1, realName, null) ||
                  SBStrUtils.__Global.DomainNameMatchesCertSN(name, realName, null))
                matches = true;

              if (matches)
                break;


              curExt = i + 1;
            }
          }while (!(curExt == -1));
        }
      }

      // The common name is checked whenever no alternative DNS name matched, even if the
      // certificate has DNS alternative names.
      if (!matches)
      {
        realName = Cert.SubjectName.CommonName;
        realName = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(realName));
        matches = SBStrUtils.__Global.DomainNameMatchesCertSN(name1, realName, null) ||
          SBStrUtils.__Global.DomainNameMatchesCertSN(name, realName, null);

      }

      // The first matching host name ends the scan.
      if (matches)
        break;

    }
    // Without a requested host name there is nothing to refuse, so any certificate matches.
    result = matches || !hostSeen;
    return result;
  }

  /// <summary>
  /// Picks a server certificate for key exchange KA and signature algorithm SA. Suites that need no
  /// server certificate succeed at once with FCertificateIndex -1; all others scan FCertStorage in
  /// order. A candidate must hold a private key or be the remote-signing certificate. It must also
  /// fit KA and SA by its public key algorithm and, when NameExt is given, match the requested
  /// server name.
  /// </summary>
  protected bool CheckForCertificatePresense(TSBKeyExchangeAlgorithm KA, TSBSignatureAlgorithm SA, TElServerNameSSLExtension NameExt)
  {
    const int PkaRSA = 0;
    const int PkaDSA = 4;
    const int PkaDH = 6;
    const int PkaEC = 21;

    TElX509Certificate Cert;
    int selectedCert;
    bool result = false;
    // Anonymous and PSK-family exchanges are refused outright when FClientAuthentication is set.
    if ((KA == TSBKeyExchangeAlgorithm.kaDHanon) || (KA == TSBKeyExchangeAlgorithm.kaPSK) || (KA == TSBKeyExchangeAlgorithm.kaDHEPSK) || (KA == TSBKeyExchangeAlgorithm.kaECDHE_PSK))
      if (FClientAuthentication)
        return false;


    // SRP counts as certificate-less only with a null signature algorithm; signed SRP goes through
    // the scan below.
    if ((((KA == TSBKeyExchangeAlgorithm.kaDHanon) || (KA == TSBKeyExchangeAlgorithm.kaNULL) || (KA == TSBKeyExchangeAlgorithm.kaPSK) || (KA == TSBKeyExchangeAlgorithm.kaECDH_anon) || (KA == TSBKeyExchangeAlgorithm.kaDHEPSK) || (KA == TSBKeyExchangeAlgorithm.kaECDHE_PSK))) || ((KA == TSBKeyExchangeAlgorithm.kaSRP) && (SA == TSBSignatureAlgorithm.saNull)))
    {
      result = true;
      FCertificateIndex = -1;
      return result;
    }

    // Without storage, a suite that needs a certificate cannot be served.
    if (FCertStorage == null)
      return false;

    result = false;
    selectedCert = -1;
    for (int i = 0, _end_ = FCertStorage.Count - 1; i <= _end_; i++)
    {
      Cert = FCertStorage[i];
      if (Cert.PrivateKeyExists || (FRemoteSigningParams.CertificateIndex == i))
      {
        // RSA keys serve RSA and RSA-PSK directly, and DHE, ECDHE_RSA and SRP when SA is RSA. DSA
        // keys need SA DSA and any KA but static DH, and DH keys serve only static DH. EC keys
        // serve the ECDSA exchanges and ECDH_RSA, and RSA keys serve ECDHE_RSA; these cases also
        // require cct or ccs to pass.
        if (((Cert.PublicKeyAlgorithm == PkaRSA) &&
                 (((KA == TSBKeyExchangeAlgorithm.kaRSA) || (KA == TSBKeyExchangeAlgorithm.kaRSAPSK)) ||
                 ((SA == TSBSignatureAlgorithm.saRSA) && ((KA == TSBKeyExchangeAlgorithm.kaDHE) ||
              (KA == TSBKeyExchangeAlgorithm.kaECDHE_RSA) || (KA == TSBKeyExchangeAlgorithm.kaSRP))))) ||
          ((Cert.PublicKeyAlgorithm == PkaDSA) && (SA == TSBSignatureAlgorithm.saDSA) && (KA != TSBKeyExchangeAlgorithm.kaDH)) ||
              ((Cert.PublicKeyAlgorithm == PkaDH) && (KA == TSBKeyExchangeAlgorithm.kaDH)) ||
          ((Cert.PublicKeyAlgorithm == PkaEC) && (((KA == TSBKeyExchangeAlgorithm.kaECDH_ECDSA) || (KA == TSBKeyExchangeAlgorithm.kaECDHE_ECDSA))) && cct(Cert)) ||
          ((Cert.PublicKeyAlgorithm == PkaEC) && (KA == TSBKeyExchangeAlgorithm.kaECDH_RSA) && ccs(Cert)) ||
         ((Cert.PublicKeyAlgorithm == PkaRSA) && (KA == TSBKeyExchangeAlgorithm.kaECDHE_RSA) && ccs(Cert)))
          result = true;
        else
          result = false;

        if (!result && (selectedCert != i))
          continue;

        // A certificate that fits the algorithms but not the requested name is skipped, which lets
        // a later certificate be chosen.
        if ((NameExt != null) && !CertMatchesServerName(Cert, NameExt))
          continue;

        if (result || (selectedCert == i))
        {
          // FCertificateIndex is set first. The parameters matching the key type are then copied
          // from the certificate's key material into FDHParams, FDSSParams or FECParams before
          // returning.
          FCertificateIndex = i;
          if ((KA == TSBKeyExchangeAlgorithm.kaDH) && (Cert.PublicKeyAlgorithm == PkaDH))
          {
            FDHParams.Assign(Cert.KeyMaterial);
            if (result)
              return result;

          }
          else
            if ((SA == TSBSignatureAlgorithm.saDSA) && (Cert.PublicKeyAlgorithm == PkaDSA))
          {
            FDSSParams.Assign(Cert.KeyMaterial);
            if (result)
              return result;

          }
          else
            if ((Cert.PublicKeyAlgorithm == PkaEC) && ((KA == TSBKeyExchangeAlgorithm.kaECDH_ECDSA) || (KA == TSBKeyExchangeAlgorithm.kaECDHE_ECDSA) ||
                        (KA == TSBKeyExchangeAlgorithm.kaECDH_RSA) || (KA == TSBKeyExchangeAlgorithm.kaECDHE_RSA) || (KA == TSBKeyExchangeAlgorithm.kaECDH_anon)))
          {
            FECParams.Assign(Cert.KeyMaterial);
            if (result)
              return result;

          }
          else
            if (((KA == TSBKeyExchangeAlgorithm.kaRSA) || (KA == TSBKeyExchangeAlgorithm.kaRSAPSK) || (KA == TSBKeyExchangeAlgorithm.kaSRP) || (KA == TSBKeyExchangeAlgorithm.kaDHE) ||
                         (KA == TSBKeyExchangeAlgorithm.kaECDHE_RSA)) &&
                         (SA != TSBSignatureAlgorithm.saDSA) && result)
            return result;



        }
      }

    }
    return result;
  }

  /// <summary>
  /// Makes the same selection over the keys of a certificate type handler, without a server name
  /// check or EC keys. TH.KeyIndex is stepped through 0 to KeyCount-1 while testing and is restored
  /// to its original value on every exit after the null check. Here SRP is treated as
  /// certificate-less whatever SA is.
  /// </summary>
  protected bool CheckForHandlerCertificatePresense(TElSSLCertificateTypeHandler TH, TSBKeyExchangeAlgorithm KA, TSBSignatureAlgorithm SA)
  {
    const int PkaRSA = 0;
    const int PkaDSA = 4;
    const int PkaDH = 6;

    int ki;
    bool result = false;
    if ((KA == TSBKeyExchangeAlgorithm.kaDHanon) || (KA == TSBKeyExchangeAlgorithm.kaPSK) || (KA == TSBKeyExchangeAlgorithm.kaDHEPSK) || (KA == TSBKeyExchangeAlgorithm.kaECDHE_PSK))
      if (FClientAuthentication)
        return false;


    if ((((KA == TSBKeyExchangeAlgorithm.kaDHanon) || (KA == TSBKeyExchangeAlgorithm.kaNULL) || (KA == TSBKeyExchangeAlgorithm.kaPSK) ||
         (KA == TSBKeyExchangeAlgorithm.kaSRP) || (KA == TSBKeyExchangeAlgorithm.kaDHEPSK) || (KA == TSBKeyExchangeAlgorithm.kaECDHE_PSK))))
    {
      result = true;
      FCertificateIndex = -1;
      return result;
    }

    if (TH == null)
      return false;

    ki = TH.KeyIndex;
    for (int i = 0, _end_ = TH.KeyCount - 1; i <= _end_; i++)
    {
      TH.KeyIndex = i;
      // RSA keys fit RSA and RSA-PSK, or any KA when SA is RSA. DSA keys fit whenever SA is DSA,
      // and DH keys fit only static DH.
      result = ((TH.GetPublicKeyAlgorithm() == PkaRSA) &&
                    (((KA == TSBKeyExchangeAlgorithm.kaRSA) || (KA == TSBKeyExchangeAlgorithm.kaRSAPSK)) ||
                    (SA == TSBSignatureAlgorithm.saRSA)))
                    ||
                    ((TH.GetPublicKeyAlgorithm() == PkaDSA) && (SA == TSBSignatureAlgorithm.saDSA))
                    ||
                    ((TH.GetPublicKeyAlgorithm() == PkaDH) && (KA == TSBKeyExchangeAlgorithm.kaDH));
      if (!result)
        continue;

      if (result)
      {
        // A fitting key is recorded even when no return branch below applies. In that case the
        // scan continues and a later fitting key overwrites FCertificateIndex.
        FCertificateIndex = i;
        if ((KA == TSBKeyExchangeAlgorithm.kaDH) && (TH.GetPublicKeyAlgorithm() == PkaDH))
        {
          FDHParams.Assign(TH.GetKeyMaterial());
          TH.KeyIndex = ki;
          return result;
        }

        if ((SA == TSBSignatureAlgorithm.saDSA) && (TH.GetPublicKeyAlgorithm() == PkaDSA))
        {
          FDSSParams.Assign(TH.GetKeyMaterial());
          TH.KeyIndex = ki;
          return result;
        }

        if (((KA == TSBKeyExchangeAlgorithm.kaRSA) || (KA == TSBKeyExchangeAlgorithm.kaRSAPSK) || (KA == TSBKeyExchangeAlgorithm.kaSRP) || (KA == TSBKeyExchangeAlgorithm.kaDHE)) &&
            (SA != TSBSignatureAlgorithm.saDSA))
        {
          TH.KeyIndex = ki;
          return result;
        }

      }
    }

    // After the loop, the value returned is the result of the last key tested.
    TH.KeyIndex = ki;
    return result;
  }
}
}
