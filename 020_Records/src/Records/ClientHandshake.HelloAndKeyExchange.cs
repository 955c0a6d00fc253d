/*
 * Runs the record layer's handshake steps for reading and writing hello messages, taking client
 * key exchanges, and deriving keys. DeriveKeySchedule follows the TLS 1.3 key schedule, from the
 * early secret through the handshake secrets to the master secret and finished keys. It writes
 * each key and IV into currentState, then hands currentState to activeContext. The three
 * ProcessXxxClientKeyExchange methods each reduce a client key exchange to a pre-master secret for
 * ProcessPreMasterSecret. The two hello builders and BuildServerExtensions write length-prefixed
 * fields into a ByteBuffer, and ComputeVerifyData hashes the transcript held in handshakeLog.
 */
using System;

namespace Records {
  internal sealed partial class ClientHandshake : IRecordChannel {
    /// <summary>
    /// Derives every handshake traffic key in one pass, so currentState.v.W must already hold the
    /// negotiated suite and handshakeLog must hold the hello messages before it is called.
    /// </summary>
    private void DeriveKeySchedule() {
      // Clearing the PSK first means only the branch below decides it, either the resumption value
      // or the zero-filled fallback.
      currentState.daq = null;
      // cu() runs before cx() is read, and that result is the shared secret fed into the
      // handshake-secret extract further down.
      currentState.dao.cu();
      byte[] sharedSecret = currentState.dao.cx();
      LogHexDump("dhSecret", sharedSecret);
      currentState.d();
      CipherSuite suite = currentState.v.W;
      // A zero-filled array as long as the MAC output serves twice: as the salt for the
      // early-secret extract and as the input keying material for the master secret.
      byte[] zeroKey = new byte[suite.GetMacLength()];
      if (isRenegotiating) {
        // On renegotiation the PSK is expanded from resumptionSalt and resumptionContext to
        // exactly one MAC length, so it matches the size of the zero-key fallback.
        currentState.daq = CipherSuite.ComputeTlsPrf(suite.GetHashId(), resumptionSalt, Records.TextHelper.UO("resumption"), resumptionContext, suite.GetMacLength(), ChainResultCodes.yc);
      } else if (currentState.daq == null) {
        currentState.daq = zeroKey;
      }
      LogHexDump("PSK", currentState.daq);
      // early secret
      byte[] earlySecret = CipherSuite.ComputeHmac(suite.GetHashId(), zeroKey, currentState.daq);
      if (keyLogFile.Length > 0) WriteKeyLogEntry("CLIENT_EARLY_TRAFFIC_SECRET", currentState.daj, earlySecret);
      LogHexDump("Tls13_EarlySecret", earlySecret);
      // Early traffic material exists only when early data was asked for, and it is keyed to the
      // hash of helloRecord.X alone, not to the full transcript.
      if (earlyDataRequested) {
        // client early traffic secret
        byte[] earlyTrafficSecret = CipherSuite.ComputePrf(suite.GetHashId(), earlySecret, ChainResultCodes.T, HmacHelper.q(suite.GetHashName(), helloRecord.X), ChainResultCodes.yc);
        if (keyLogFile.Length > 0) WriteKeyLogEntry("CLIENT_EARLY_TRAFFIC_SECRET", currentState.daj, earlyTrafficSecret);
        LogHexDump("Tls13_ClientEarlyTrafficSecret", earlyTrafficSecret);
        // client early traffic key and iv
        currentState.m = CipherSuite.ComputeTlsPrf(suite.GetHashId(), earlyTrafficSecret, Records.TextHelper.UO("key"), EmptyArrays.a, suite.GetKeySize(), ChainResultCodes.yc);
        LogHexDump("Tls13_ClientEarlyTrafficKey", currentState.m);
        currentState.das = CipherSuite.ComputeTlsPrf(suite.GetHashId(), earlyTrafficSecret, Records.TextHelper.UO("iv"), EmptyArrays.a, suite.GetNonceLength(), ChainResultCodes.yc);
        LogHexDump("Tls13_ClientEarlyTrafficIV", currentState.das);
      }
      // handshake secrets
      byte[] emptyHash = HmacHelper.q(suite.GetHashName(), EmptyArrays.a);
      LogHexDump("h0", emptyHash);
      // The derived secret is expanded from the early secret over the empty-input hash and then
      // acts as the salt for the handshake extract on the next step.
      byte[] derivedSecret = CipherSuite.ComputePrf(suite.GetHashId(), earlySecret, ChainResultCodes.Z, emptyHash, ChainResultCodes.yc);
      LogHexDump("preHandshakeSecret", derivedSecret);
      byte[] handshakeSecret = CipherSuite.ComputeHmac(suite.GetHashId(), derivedSecret, sharedSecret);
      LogHexDump("Tls13_HandshakeSecret", handshakeSecret);
      if (allowEncryptThenMac) LogHexDump("h2 bytes:", handshakeLog.g());
      // Both handshake traffic secrets are bound to this one transcript hash, so a message logged
      // after this point does not affect them.
      byte[] helloHash = currentState.U(handshakeLog.g());
      LogHexDump("h2", helloHash);
      clientHandshakeSecret = CipherSuite.ComputePrf(suite.GetHashId(), handshakeSecret, ChainResultCodes.V, helloHash, ChainResultCodes.yc);
      if (keyLogFile.Length > 0) WriteKeyLogEntry("CLIENT_HANDSHAKE_TRAFFIC_SECRET", currentState.daj, clientHandshakeSecret);
      LogHexDump("Tls13_ClientHandshakeTrafficSecret", clientHandshakeSecret);
      // Despite its name, handshakeHash holds the server handshake traffic secret; the server key,
      // IV and finished key below are all expanded from it.
      handshakeHash = CipherSuite.ComputePrf(suite.GetHashId(), handshakeSecret, ChainResultCodes.l, helloHash, ChainResultCodes.yc);
      if (keyLogFile.Length > 0) WriteKeyLogEntry("SERVER_HANDSHAKE_TRAFFIC_SECRET", currentState.daj, handshakeHash);
      LogHexDump("Tls13_ServerHandshakeTrafficSecret", handshakeHash);
      byte[] clientHandshakeKey = CipherSuite.ComputeTlsPrf(suite.GetHashId(), clientHandshakeSecret, Records.TextHelper.UO("key"), EmptyArrays.a, suite.GetKeySize(), ChainResultCodes.yc);
      LogHexDump("Tls13_ClientHandshakeKey", clientHandshakeKey);
      byte[] clientHandshakeIv = CipherSuite.ComputeTlsPrf(suite.GetHashId(), clientHandshakeSecret, Records.TextHelper.UO("iv"), EmptyArrays.a, suite.GetNonceLength(), ChainResultCodes.yc);
      LogHexDump("Tls13_ClientHandshakeIV", clientHandshakeIv);
      // The client key and IV are also kept on dat and k, separately from the install call below.
      currentState.dat = clientHandshakeKey;
      currentState.k = clientHandshakeIv;
      byte[] serverHandshakeKey = CipherSuite.ComputeTlsPrf(suite.GetHashId(), handshakeHash, Records.TextHelper.UO("key"), EmptyArrays.a, suite.GetKeySize(), ChainResultCodes.yc);
      LogHexDump("Tls13_ServerHandshakeKey", serverHandshakeKey);
      byte[] serverHandshakeIv = CipherSuite.ComputeTlsPrf(suite.GetHashId(), handshakeHash, Records.TextHelper.UO("iv"), EmptyArrays.a, suite.GetNonceLength(), ChainResultCodes.yc);
      LogHexDump("Tls13_ServerHandshakeIV", serverHandshakeIv);
      // master secret
      byte[] masterDerived = CipherSuite.ComputePrf(suite.GetHashId(), handshakeSecret, ChainResultCodes.Z, emptyHash, ChainResultCodes.yc);
      currentState.P = CipherSuite.ComputeHmac(suite.GetHashId(), masterDerived, zeroKey);
      LogHexDump("MasterSecret", currentState.P);
      // U receives the client key and IV and A receives the server's; RestoreHandshakeState calls
      // them in the same order.
      currentState.U(clientHandshakeKey, clientHandshakeIv);
      currentState.A(serverHandshakeKey, serverHandshakeIv);
      // Each finished key is expanded to one MAC length from its side's handshake traffic secret.
      byte[] clientFinishedKey = CipherSuite.ComputeTlsPrf(suite.GetHashId(), clientHandshakeSecret, ChainResultCodes.D, EmptyArrays.a, suite.GetMacLength(), ChainResultCodes.yc);
      LogHexDump("client_finished_key", clientFinishedKey);
      byte[] serverFinishedKey = CipherSuite.ComputeTlsPrf(suite.GetHashId(), handshakeHash, ChainResultCodes.D, EmptyArrays.a, suite.GetMacLength(), ChainResultCodes.yc);
      LogHexDump("server_finished_key", serverFinishedKey);
      currentState.u = clientFinishedKey;
      currentState.x(clientFinishedKey, serverFinishedKey);
      currentState.I(clientHandshakeIv, serverHandshakeIv);
      // v and dap are each finished with p() only after every key is installed.
      currentState.v.p();
      currentState.dap.p();
      // The first derivation makes currentState the active context, and later ones pass it to the
      // existing context through n.
      if (activeContext == null) activeContext = currentState; else activeContext.n(currentState);
      return;
    }

    /// <summary>
    /// Walks extensions until the byte budget in length is used up, and each step subtracts the 4
    /// header bytes plus the declared body length.
    /// </summary>
    private void ParseExtensions(ByteBuffer buffer, int length) {
      while (length > 0) {
        int extensionType = buffer.l();
        int extensionLength = buffer.l();
        switch (extensionType) {
          case 16:
          // Names carry a one-byte length prefix, so each name uses nameLength + 1 of the list;
          // for names of 2 and 8 bytes the list is 12, and the loop goes 12 to 9 to 0.
          int listLength = buffer.l();
          while (listLength > 0) {
            int nameLength = buffer.V();
            if (negotiatedProtocol.Length > 0) negotiatedProtocol += ",";
            negotiatedProtocol = Records.TextHelper.Ub(buffer.kN(nameLength));
            listLength -= nameLength + 1;
          }
          break;
          case 23:
          // Nothing is read for type 23, so the loop relies on its declared length being zero to
          // stay aligned.
          if (clientExtensions.com) {
            isRenegotiation = true;
          }
          break;
          default:
          // Unknown types are skipped by reading and dropping their bodies, which keeps the buffer
          // aligned with the budget.
          buffer.kN(extensionLength);
          break;
        }
        length -= 4 + extensionLength;
      }
      return;
    }

    private void ProcessRsaClientKeyExchange(ByteBuffer message, int length) {
      LogMessage("ClientKeyExchange message with rsa encrypted pre-master-secret received");
      int secretLength = length;
      // When T() holds, the encrypted secret carries its own length prefix; otherwise the whole
      // message body is the encrypted secret.
      if (currentState.T()) {
        secretLength = message.l();
      }
      byte[] encryptedSecret = message.kN(secretLength);
      byte[] preMasterSecret = null;
      try {
        // Decryption failures are swallowed and leave preMasterSecret null, so they meet the same
        // check as a wrong version.
        preMasterSecret = currentState.r(encryptedSecret);
      } catch (Exception) {
      }
      // check the version number
      byte majorVersion = (byte)((currentState.dah >> 8) & 0xff);
      byte minorVersion = (byte)(currentState.dah & 0xff);
      if (preMasterSecret == null || preMasterSecret[0] != majorVersion || preMasterSecret[1] != minorVersion) {
        // A 48-byte substitute keeps the handshake on the same path as success, instead of raising
        // here, and the two sides then hold different secrets.
        preMasterSecret = HmacHelper.wt(48);
        LogMessage("Failed to decrypt Client RSA pre-master-secret, generating new random one");
      }
      ProcessPreMasterSecret(preMasterSecret);
      // The pre-master secret is cleared once ProcessPreMasterSecret has used it.
      ClearBuffer(preMasterSecret);
      return;
    }
    private void ProcessDhClientKeyExchange(ByteBuffer message, int length) {
      LogMessage("ClientKeyExchange with client's diffie-hellman public key received");
      // The public key carries a two-byte length prefix read by l(), and an empty key means the
      // client sent none.
      byte[] publicKey = message.kN(message.l());
      if (publicKey.Length > 0) {
        currentState.dao.cL(publicKey);
      } else {
        // With no key sent, error 276 covers a client without a certificate (R null), and 278
        // covers one whose certificate would have to supply fixed DH keys.
        if (currentState.R == null) throw new TlsException(276, "Client has no certificate and didn't provide DH keys");
        throw new TlsException(278, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
      }
      byte[] sharedSecret = currentState.dao.cw();
      // The raw shared secret goes through HelloParameters.s before use, and the untransformed
      // array is what gets cleared afterwards.
      ProcessPreMasterSecret(HelloParameters.s(sharedSecret));
      ClearBuffer(sharedSecret);
    }
    private void ProcessEcdhClientKeyExchange(ByteBuffer message) {
      LogMessage("ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received");
      // ECDH points use a one-byte length, and masking with 0xff keeps it in the range 0–255.
      int keyLength = message.V() & 0xff;
      byte[] publicKey = message.kN(keyLength);
      if (publicKey.Length > 0) {
        currentState.dao.cL(publicKey);
      } else {
        if (currentState.R == null) throw new TlsException(276, "Client has no certificate and didn't provide ECDH keys");
        throw new TlsException(278, "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
      }
      // For key exchange types 13 and 14 the certificate taken from keyCredentials is handed to
      // the group before the shared secret is computed.
      if (currentState.v.W.GetKeyExchange() == 14 || currentState.v.W.GetKeyExchange() == 13) {
        CertificateEntry3 certificate = (CertificateEntry3)CertificateUtil.h(keyCredentials);
        ((GroupBase)currentState.dao).s(certificate);
      }
      byte[] sharedSecret = currentState.dao.cw();
      ProcessPreMasterSecret(sharedSecret);
      ClearBuffer(sharedSecret);
    }

    /// <summary>
    /// Writes version, random, session id, suite list, one null compression method and extensions,
    /// and its layout is the one BuildClientHello produces through ClientHelloMessage.
    /// </summary>
    private ByteBuffer BuildServerHello() {
      ByteBuffer message = CreateSimpleMessage(1);
      message.kk(currentState.dah);
      message.U(currentState.daj);
      if (currentState.dai != null) {
        // The session id uses a one-byte length, and a missing id is written as a single zero
        // byte.
        message.r(currentState.dai.Length);
        message.U(currentState.dai);
      } else {
        message.r(0);
      }
      // Each suite takes two bytes, so three suites give a length field of 6.
      message.kM(cipherSuites.Length * 2);
      for (int i = 0; i < cipherSuites.Length; i++) {
        message.kM(cipherSuites[i]);
      }
      message.r(1);
      message.r(0);
      ByteBuffer extensions = BuildServerExtensions();
      // The extensions length is always written, even when zero, but the body only when non-empty.
      message.kM(extensions.X());
      if (extensions.X() > 0) {
        message.U(extensions.g());
      }
      return message;
    }
    private ByteBuffer BuildClientHello() {
      ByteBuffer message = CreateSimpleMessage(1);
      ClientHelloMessage hello = new ClientHelloMessage();
      hello.B = currentState.dah;
      hello.dbm = currentState.daj;
      hello.W = currentState.dai;
      hello.G = cipherSuites;
      hello.y = new byte[1];
      HelloExtension versionsExtension = new HelloExtension();
      CertificateCollection versions = new CertificateCollection();
      // The first version is listed unconditionally, and each other version follows in descending
      // order only if its flag is set.
      versions.Add((object)772);
      if (HasCipherFlagD()) versions.Add((object)771);
      if (HasCipherFlagC()) versions.Add((object)770);
      if (HasCipherFlagB()) versions.Add((object)769);
      if (HasCipherFlagA()) versions.Add((object)768);
      versionsExtension.B(versions);
      hello.dbn.B(versionsExtension);
      // Groups and key shares are built while either list is empty; the group list is built
      // afresh, so a second hello lists each group once.
      if (clientCipherSuites.Count == 0 || serverCipherSuites.Count == 0) {
        serverCipherSuites.Clear();
        string[] groupNames = Records.TextHelper.Q(cipherSuiteNames, ",", true, false);
        for (int i = 0; i < groupNames.Length; i++) {
          string groupName = groupNames[i];
          // With EmptyArrays.c set, a name is skipped unless it appears as a substring of the
          // fixed comma list.
          if (EmptyArrays.c && !"ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192".Contains(groupName)) continue;
          int groupId = ChainResultCodes.n(groupName);
          serverCipherSuites.Add((object)groupId);
          // No keyshare configured => check if the server prefers one
          bool useForKeyShare = keyShareGroups.Contains(groupName);
          // When c is set, only the group matching currentState.day gets a key share, replacing
          // the keyShareGroups test.
          if (currentState.c) {
            useForKeyShare = (groupId == currentState.day);
          }
          if (useForKeyShare) {
            EcGroup keyShare;
            // EC groups are built through GroupBase and generated with r(); other groups are built
            // through V with the group id.
            if (IsEcdhGroup(groupId)) {
              keyShare = EcGroup.n();
              GroupBase dheGroup = (GroupBase)keyShare;
              dheGroup.X(groupId, true);
              dheGroup.r();
            } else {
              keyShare = EcGroup.K();
              keyShare.V(false, groupId, true);
            }
            clientCipherSuites.Add((object)keyShare);
            if (currentState.c) {
              // The break ends the whole loop, so groups after the matching one are neither listed
              // nor shared.
              break;
            }
          }
        }
      }
      HelloExtension groupsExtension = new HelloExtension();
      groupsExtension.M(serverCipherSuites);
      hello.dbn.B(groupsExtension);
      CertificateCollection groupIds = new CertificateCollection();
      CertificateCollection publicKeys = new CertificateCollection();
      // groupIds and publicKeys are filled in the same order, so entry i of each describes the
      // same share.
      for (int shareIndex = 0; shareIndex < clientCipherSuites.Count; shareIndex++) {
        EcGroup share = (EcGroup)clientCipherSuites[shareIndex];
        byte[] publicKey = (share.cI());
        groupIds.Add((object)share.M());
        publicKeys.Add((object)publicKey);
        LogHexDump("send keyshare pbk", publicKey);
      }
      HelloExtension keyShareExtension = new HelloExtension();
      keyShareExtension.B(groupIds, publicKeys);
      hello.dbn.B(keyShareExtension);
      // The stored value daz is echoed only on a hello sent when c is set.
      if (currentState.c && currentState.daz != null) {
        HelloExtension cookieExtension = new HelloExtension();
        cookieExtension.s(currentState.daz);
        hello.dbn.B(cookieExtension);
      }
      hello.dbn.B(new HelloExtension(45, new byte[] {1}, 1));
      if (IsHostName(hostName)) {
        HelloExtension serverNameExtension = new HelloExtension();
        serverNameExtension.l(hostName);
        hello.dbn.B(serverNameExtension);
      }
      HelloExtension algorithmsExtension = new HelloExtension();
      algorithmsExtension.U(serverName);
      hello.dbn.B(algorithmsExtension);
      if (!Records.TextHelper.NN(applicationProtocols)) {
        HelloExtension alpnExtension = new HelloExtension();
        alpnExtension.X(applicationProtocols);
        hello.dbn.B(alpnExtension);
      }
      if (clientExtensions.com) {
        hello.dbn.B(new HelloExtension(23, EmptyArrays.a));
      }
      if (isReadOnly && quicParameters != null) {
        hello.dbn.B(new HelloExtension(57, (byte[])quicParameters));
      }
      // The resumption branch needs a non-empty ticket and U() true; BuildServerExtensions takes
      // the opposite U() case.
      if (CanResumeSession() && authenticationHandler.A().Length > 0 && authenticationHandler.U()) {
        byte[] ticket = authenticationHandler.A();
        ByteBuffer pskData = new ByteBuffer();
        // Identities length is 2 for the ticket length, the ticket, and 4 for the value written by
        // ks; a 100-byte ticket gives 106.
        pskData.kM(2 + ticket.Length + 4);
        pskData.kM(ticket.Length);
        pskData.U(ticket);
        pskData.ks(sequenceNumber);
        // The binder list is one length byte plus clientRandom, so a 32-byte value gives 33.
        pskData.kM(1 + clientRandom.Length);
        pskData.r(clientRandom.Length);
        pskData.U(clientRandom);
        hello.dbn.B(new HelloExtension(41, pskData.g()));
      } else {
        hello.dbn.B(new HelloExtension(35, EmptyArrays.a));
      }
      message.U(hello.A());
      return message;
    }
    /// <summary>
    /// The outer length counts the inner length field too: 12 data bytes with lengthSize 1 give 13,
    /// then a single byte 12, then the data.
    /// </summary>
    private void WriteExtension(ByteBuffer buffer, int extensionType, byte[] data, int lengthSize) {
      buffer.kM(extensionType);
      buffer.kM((int)data.Length + lengthSize);
      // Any lengthSize other than 1 writes a two-byte inner length.
      if (lengthSize == 1) {
        buffer.r(data.Length);
      } else {
        buffer.kM(data.Length);
      }
      buffer.U(data);
    }
    private ByteBuffer BuildServerExtensions() {
      // server_name extension
      ByteBuffer extensions = new ByteBuffer();
      if (IsHostName(hostName)) {
        byte[] hostBytes = Records.TextHelper.Ut(hostName);
        extensions.kM(0);
        // Three nested lengths wrap the host name: for an 11-byte name the outer is 16, the list
        // is 14, then name type 0 and a two-byte 11.
        extensions.kM(hostBytes.Length + 1 + 2 + 2);
        extensions.kM(hostBytes.Length + 1 + 2);
        extensions.r(0);
        extensions.kM(hostBytes.Length);
        extensions.U(hostBytes);
      }
      // supported_groups extension
      bool hasEccSuites = CipherSuite.ContainsEccSuite(cipherSuites);
      // Group and point-format lists are sent only when at least one ECC suite is offered.
      if (hasEccSuites) {
        ByteBuffer groupList = new ByteBuffer();
        string[] curveNames = Records.TextHelper.Q(namedCurves, ",", true, false);
        int index = 0;
        for (; index < curveNames.Length; index++) {
          int curveId = ChainResultCodes.n(curveNames[index]);
          groupList.kM(curveId);
        }
        WriteExtension(extensions, 10, groupList.g(), 2);
        // The same buffer is reused for the second list after r().
        groupList.r();
        index = 0;
        for (; index < defaultCipherSuites.Length; index++) {
          groupList.r(defaultCipherSuites[index]);
        }
        WriteExtension(extensions, 11, groupList.g(), 1);
      }
      // signature_algorithms extension
      if (HasCipherFlagD() && !Records.TextHelper.NN(signatureAlgorithmList)) {
        byte[] algorithms = ParseSignatureAlgorithmList(signatureAlgorithmList);
        if (algorithms.Length > 0) {
          extensions.kM(13);
          extensions.kM(algorithms.Length + 2);
          extensions.kM((int)algorithms.Length);
          extensions.U(algorithms);
        }
      }
      // alpn extension
      if (!Records.TextHelper.NN(applicationProtocols)) {
        string[] protocols = Records.TextHelper.E(applicationProtocols, ",");
        if (protocols.Length > 0) {
          ByteBuffer protocolList = new ByteBuffer();
          for (int protocolIndex = 0; protocolIndex < protocols.Length; protocolIndex++) {
            // Each protocol name has a one-byte length prefix, so names over 255 characters are
            // left out instead of overflowing it.
            if (protocols[protocolIndex].Length > 255) {
              continue;
            }
            protocolList.j((byte)(protocols[protocolIndex].Length & 0xff));
            protocolList.U(Records.TextHelper.UO(protocols[protocolIndex]));
          }
          byte[] protocolData = protocolList.g();
          extensions.kM(16);
          extensions.kM(protocolData.Length + 2);
          extensions.kM(protocolData.Length);
          extensions.U(protocolData);
        }
      }
      // extended_master_secret extension
      if (clientExtensions.com) {
        // A prebuilt header for type 23 with zero length, written only when clientExtensions.com
        // is set.
        extensions.U(new byte[] {0, 23, 0, 0});
      }
      // renegotiation_info extension
      if (earlyDataAccepted) {
        // The stored client verify data goes out with a one-byte inner length only when
        // earlyDataAccepted is set.
        WriteExtension(extensions, 65281, clientFinishedVerify, 1);
      }
      if (isReadOnly && quicParameters != null) {
        extensions.kM(57);
        extensions.kM(quicParameters.Length);
        extensions.U(quicParameters);
      }
      // custom extensions
      if (extraExtensionData != null && extraExtensionData.Length > 0) extensions.U(extraExtensionData);
      // session ticket
      if (CanResumeSession() && authenticationHandler.A().Length > 0 && !authenticationHandler.U()) {
        extensions.kM(35);
        extensions.kM(authenticationHandler.A().Length);
        extensions.U(authenticationHandler.A());
      } else {
        extensions.U(new byte[] {0, 35, 0, 0});
      }
      return extensions;
    }

    private void RestoreHandshakeState(HelloParameters state) {
      state.v.Y(state.v.W.GetSuiteId());
      state.dap.Y(state.dap.W.GetSuiteId());
      state.U(state.W, state.b);
      state.A(state.dau, state.V);
      state.I(state.b, state.V);
      state.v.p();
      state.dap.p();
    }

    private byte[] GetHandshakeMessages() {
      return handshakeLog.g();
    }

    /// <summary>
    /// Picks one of three ways to compute verify data; label is used only by the first and last,
    /// and isClient only by the middle one.
    /// </summary>
    private byte[] ComputeVerifyData(HelloParameters state, byte[] label, bool isClient) {
      byte[] masterSecret = (byte[])state.P;
      byte[] handshakeMessages = (byte[])(GetHandshakeMessages());
      LogHexDump("masterSecret", masterSecret);
      LogHexDump("data for hsMessages", handshakeMessages);
      // When O() holds, the raw message bytes and master secret go straight to
      // ComputeCertificateVerifyHash without hashing first.
      if (state.O()) {
        return ComputeCertificateVerifyHash(label, masterSecret, handshakeMessages);
      } else if (state.Q()) {
        // Here the transcript hash is MACed by the suite that M picks for the given side, using
        // that suite's MAC key.
        byte[] hash = state.U(handshakeMessages);
        LogHexDump("hash", hash);
        CipherSuite suite = state.M(isClient);
        LogHexDump("cipher hmac base key", suite.GetMacKey());
        return suite.ComputeMac(hash);
      } else {
        byte[] hash = state.U(handshakeMessages);
        // The suite priority comes from dap, falling back to v when dap has no suite, and
        // activeContext must be set for this branch.
        CipherSuite suite = state.dap.W;
        if (suite == null) suite = state.v.W;
        return activeContext.n(masterSecret, label, hash, suite.GetPriority());
      }
    }
  }
}
