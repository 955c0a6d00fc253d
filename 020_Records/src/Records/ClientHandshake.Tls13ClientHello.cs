/*
 * Parses a ClientHello and either carries on with TLS 1.3 or hands older versions to `l`. In the
 * TLS 1.3 path, the client's offered groups are matched against the comma-separated list in `bjt`
 * and a cipher suite is selected through `CipherSuite.SelectSuite`. The code then reads the
 * signature scheme, key share and pre-shared-key extensions and agrees on a signature scheme and a
 * key-share group. It answers with a HelloRetryRequest when no usable key share was sent, or sets
 * up `biq` and calls `wI`. A separate path handles SSL2-format hellos, and helpers write the
 * HelloRetryRequest and EncryptedExtensions messages.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;

using nsoftware.DraviNix;
using nsoftware.DraviNix.System;

namespace Records {
internal sealed partial class ClientHandshake : IRecordChannel {
  ///////////////////////////////////////////////////////////////////////////
  internal async Task ProcessTls13ClientHello(ByteBuffer input, int bodyOffset) {
    // Collects the groups that are both offered by the client and configured locally, kept in the
    // client's order; every later group choice reads from this list.
    CertificateCollection supportedGroups = new CertificateCollection();
    List<KeyShareEntry> keyShareEntries = new List<KeyShareEntry>();

    CertificateCollection peerSignatureSchemes = new CertificateCollection();
    CipherSuite selectedSuite = null;
    ClientHelloInfo clientHello = new ClientHelloInfo();

    // Starts by assuming TLS 1.3 is in use; any check below that fails clears the flag, and the
    // code branches on it after the version checks.
    this.IsMultiplexedRecords = true;
    // Clears the pre-shared-key results of any earlier hello so the extension-41 handling starts
    // from a clean state.
    this.bjz = -1;
    this.bkc = null;
    this.bke = clientHello;
    clientHello.X = TextHelper.M(input.g(), input.s() - 4, bodyOffset + 4);
    clientHello.M(input.B(), new int[] { input.s()});
    // `Gs` yields the protocol version that decides both which branch runs and which downgrade
    // sentinel is used.
    short protocolVersion = await Gs(clientHello, false);

    if (!HelloParameters.i(protocolVersion)) {
      this.IsMultiplexedRecords = false;
    }
    else {
      if (clientHello.dbn.M(10)) {
        CertificateCollection groups = clientHello.dbn.X(10).j();
        // Example: if `bjt` lists "ffdhe_2048,ecdhe_secp256r1" and the client offers secp256r1
        // then ffdhe_2048, `supportedGroups` ends up holding both, in the client's order.
        string[] configuredGroupNames = TextHelper.Q(this.bjt, ",", true, false);
        for (int groupIndex = 0; groupIndex < groups.Count; groupIndex++) {
          int peerGroup = (int)groups[groupIndex];
          for (int localGroupIndex = 0; localGroupIndex < configuredGroupNames.Length; localGroupIndex++) {
            // When `EmptyArrays.c` is set, configured names outside this fixed list are skipped
            // and never matched.
            if (EmptyArrays.c && !"ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192".Contains(configuredGroupNames[localGroupIndex])) {
              continue;
            }
            int localGroup = ChainResultCodes.n(configuredGroupNames[localGroupIndex]);
            if (localGroup == peerGroup) {
              supportedGroups.Add(peerGroup);
              break;
            }
          }
        }
        groups = null;
        configuredGroupNames = null;
      }
      selectedSuite = CipherSuite.SelectSuite(clientHello.G, this.v, supportedGroups, this.bja, this.bit, this.J, true, (int)protocolVersion);
      // A suite is found, but it belongs to a version other than 0x304, so the hello is handled by
      // the older-version path.
      if (selectedSuite != null && selectedSuite.GetProtocolVersion() != 0x304) {
        this.IsMultiplexedRecords = false;
      }
    }
    if (!this.IsMultiplexedRecords) {
      if (this.bix == 12288) {
        await SendAlert(2, 40);
        throw new TlsException(278, "Could not agree on tls version. Only tls 1.3 is accepted.");
      }
      byte[] downgradeSentinel = null;
      // For versions 771 and 770, a version-specific sentinel is copied over the last bytes of
      // `biq.dak` before `l` takes over.
      if (protocolVersion == 771) {
        downgradeSentinel = ChainResultCodes.yX;
      }
      else if (protocolVersion == 770) {
        downgradeSentinel = ChainResultCodes.ys;
      }
      if (downgradeSentinel != null) {
        Array.Copy(downgradeSentinel, 0, this.biq.dak, this.biq.dak.Length - downgradeSentinel.Length, downgradeSentinel.Length);
      }
      await l(input, bodyOffset);
    }
    else {
      // With `RecordVersion` 10 and `j()` false, a warning-level alert is sent and the hello is
      // ignored without a handshake failure.
      if (this.RecordVersion == 10 && !j()) {
        LogInfo("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
        await SendAlert(1, 100);
        return;
      }
      else if (this.RecordVersion != 10 && this.RecordVersion != 2) {
        await SendChangeCipherSpec("ClientHello");
      }
      LogInfo(bc());
      // client hello is received
      if (this.biq == null || !this.biq.c) {
        this.biq = CreateRecordContext();
      }
      this.biq.dah = (short)clientHello.B;
      this.biq.q = protocolVersion;
      this.biq.daj = clientHello.dbm;
      byte[] sessionId = clientHello.W;
      TlsCredentials resumedSession = SO(sessionId);
      if (resumedSession != null) LogInfo("Resuming previous SSL session.");

      LogInfo(SX(clientHello.G));
      // The compression methods must be exactly one entry with value 0; anything else aborts with
      // a fatal alert.
      if (clientHello.y.Length != 1 || clientHello.y[0] != 0) {
        await SendAlert(2, 40);
        throw new TlsException(278, "Could not agree on a compression method");
      }
      if (clientHello.dbn.M(13)) {
        peerSignatureSchemes = clientHello.dbn.X(13).T();
      }
      if (clientHello.dbn.M(51)) {
        keyShareEntries = clientHello.dbn.X(51).V();
      }
      if (clientHello.dbn.M(41)) {
        byte[] pskExtension = clientHello.dbn.X(41).dbl;
        // `pskIndex` is a one-element array, so `S` can report which offered identity it accepted;
        // -1 means none.
        byte[] pskBinder = input.G(5, bodyOffset + 4);
        int[] pskIndex = new int[] {-1};
        this.bkc = S(pskExtension, pskBinder, pskIndex);
        this.bka = this.bkc == null ? EmptyArrays.ContentLength : this.bkc.V;
        this.bkb = EmptyArrays.ContentLength;
        this.bjz = pskIndex[0];
        // Both flags follow from the PSK outcome: `bkd` also needs extension 42 and a positive
        // `bkc.n`, and it later makes `SendEncryptedExtensions` echo extension 42.
        this.UseExtendedMasterSecret = this.bjz >= 0;
        this.bkd = (this.UseExtendedMasterSecret && clientHello.dbn.M(42) && this.bkc.n > 0);
      }
	  if (clientHello.dbn.M(23)) {
	    if (this.ServerNameIndication.com) {
		  this.b = true;
		  }
	    }
      String cipherNames = "";
      String schemeNames = "";
      for (int m = 0; m < clientHello.G.Length; m++) {
        // The value 0xff in the suite list sets `D` and resets `bkj` and `bki`.
        if (clientHello.G[m] == (int)0xff) {
          this.D = true;
          this.bkj = this.bki = EmptyArrays.ContentLength;
        }
        String name = CipherSuite.NameOf(clientHello.G[m]);
        // Suites whose name starts with "Unknown" are left out of the comma list given to `f`.
        if (name.StartsWith("Unknown", StringComparison.Ordinal)) {
          continue;
        }
        if (cipherNames.Length > 0) cipherNames += ",";
        cipherNames += name;
      }
      for (int m = 0; m < peerSignatureSchemes.Count; m++) {
        String peerName = ChainResultCodes.U((int)peerSignatureSchemes[m]);
        // `U` returns the plain number for schemes it cannot name; those are left out of the list.
        if (peerName.Equals(((int)peerSignatureSchemes[m]).ToString())) {
          continue;
        }
        if (schemeNames.Length > 0) schemeNames += ",";
        schemeNames += peerName;
      }

      String certificateName = TextHelper.Uy(this.v.O());
      // Single-element arrays let `f` replace the certificate fields; any change is detected just
      // below.
      int[] certificateKeySizes = new int[] { this.v.g() };
      string[] certificateAlgorithms = new string[] { certificateName };
      string[] certificateSubjects = new string[] { this.v.C() };
      string[] certificateIssuers = new string[] { this.v.it() };

      f(cipherNames, schemeNames, certificateKeySizes, certificateAlgorithms, certificateSubjects, certificateIssuers);

      // The certificate is rebuilt only when all three strings are non-null and at least one of
      // the four values differs from the current certificate.
      if (certificateAlgorithms[0] != null && certificateSubjects[0] != null && certificateIssuers[0] != null
        && ((certificateKeySizes[0] != this.v.g() || !certificateAlgorithms[0].Equals(certificateName) || !certificateSubjects[0].Equals(this.v.C())) || !certificateIssuers[0].Equals(this.v.it()))) {
        this.v = new CertificateData(certificateKeySizes[0], certificateAlgorithms[0], certificateSubjects[0], certificateIssuers[0]);
        this.biq.dam = this.v;
        LogInfo("The certificate is changed in the event SSLConnectionRequest.");
      }


      int selectedScheme = 0;
      if (peerSignatureSchemes.Count > 0) {
        CertificateCollection peerSignatureList = ClientHandshake.Q(this.v, this.bjs);
        // Takes the first scheme in the client's order that is also in the local list from `Q`,
        // and stores it as both the peer and own scheme.
        for (int schemeIndex = 0; schemeIndex < peerSignatureSchemes.Count; schemeIndex++) {
          int peerScheme = (int)peerSignatureSchemes[schemeIndex];
          for (int listIndex = 0; listIndex < peerSignatureList.Count; listIndex++) {
            if (peerScheme == (int)peerSignatureList[listIndex]) {
              this.biq.dav = peerScheme;
              selectedScheme = peerScheme;
              break;
            }
          }
          if (selectedScheme != 0) {
            this.biq.dax = selectedScheme;
            break;
          }
        }
        if (this.IsDebugEnabled) {
          LogText("Selected Tls13_PeerSignatureScheme:" + ChainResultCodes.U(this.biq.dav));
          LogText("Selected Tls13_OurSignatureScheme:" + ChainResultCodes.U(this.biq.dax));
        }
        peerSignatureList = null;
      }
      if (selectedScheme == 0) {
        await SendExtensionMessage(40, "Cannot find a matching signature scheme.");
      }
      // The suite is checked for null here, after the signature-scheme work, so the scheme logs
      // come before a suite failure.
      if (selectedSuite == null) {
        await SendAlert(2, 40);
        throw new TlsException(278, "Could not agree on a cipher suite");
      }
      LogInfo(SE(protocolVersion));
      LogInfo("Selected Cipher Suite: " + selectedSuite);
      byte[] selectedGroupKey = null;
      int selectedGroup = 0;
      if (supportedGroups.Count == 0) {
        await SendAlert(2, 40);
        throw new TlsException(278, "Could not agree on a group");
      }
      // Picks the first client key share, in client order, whose group is in `supportedGroups`.
      for (int m = 0; m < keyShareEntries.Count; m++) {
        KeyShareEntry entry = keyShareEntries[m];
        for (int shareIndex = 0; shareIndex < supportedGroups.Count; shareIndex++) {
          if ((int)supportedGroups[shareIndex] == entry.M) {
            selectedGroupKey = entry.d;
            selectedGroup = entry.M;
            break;
          }
        }
        if (selectedGroupKey != null)
          break;
      }
      LogInfo("Selected Group: " + ChainResultCodes.Q(selectedGroup));

      // No usable key share and no retry sent yet: ask again with the client's most preferred
      // mutual group. A second hello still lacking a share reaches the extension message below
      // instead.
      if (selectedGroupKey == null && supportedGroups.Count > 0 && !this.biq.c) {
        this.biq.dai = sessionId;
        this.biq.v.F(selectedSuite);
        this.biq.d();
        // Replaces the buffered `bis` contents with a 0xfe header, two zero bytes, a one-byte
        // length and the value `biq.U` derived from the old contents, in the shape of the
        // synthetic message-hash transcript used after a retry.
        byte[] serverKeyShare = this.biq.U(this.bis.B());
        this.bis.r();
        this.bis.r(0xfe);
        this.bis.U(new byte[2]);
        this.bis.r(serverKeyShare.Length);
        this.bis.U(serverKeyShare);
        await SendHelloRetryRequest(this.biq, selectedSuite.GetSuiteId(), (int)supportedGroups[0]);
        return;
      }
      else if (selectedGroupKey == null) {
        await SendExtensionMessage(50, "Invalid key share for DHE group.");
      }
      KeyExchange2 keyExchangeInstance;
      // `SI` chooses between the `DheKeyExchange` set up with `X` and `r`, and the
      // `KeyExchange2.Q` instance set up with `V`; either way, the client's share is fed in
      // through `cL`.
      if (SI(selectedGroup)) {
        DheKeyExchange dheKeyShare = (DheKeyExchange)(keyExchangeInstance = KeyExchange2.n());
        dheKeyShare.X(selectedGroup, true);
        dheKeyShare.r();
      }
      else {
        keyExchangeInstance = KeyExchange2.Q();
        keyExchangeInstance.V(false, selectedGroup, true);
      }
      this.biq.dao = keyExchangeInstance;
      LogBytes("selectedKeyShare", selectedGroupKey);
      
      this.biq.dao.cL(selectedGroupKey);

      this.biq.dai = sessionId;
      this.biq.v.F(selectedSuite);
      this.biq.dap.F(selectedSuite);
      this.biq.d();
      // `wI` continues the handshake with the resumed credentials, or with null when no session
      // matched.
      await wI(resumedSession);
    }
  }
  internal async Task ProcessSsl2ClientHello(ByteBuffer input) {
    LogInfo("ClientHello (SSL2) message received");
    short version = input.l();
    // Versions below 768 are refused, so an SSL2-format hello is only accepted as a wrapper for a
    // newer version.
    if (version < 768) {
      throw new TlsException(278, "SSL2 not supported");
    }
    this.biq = CreateRecordContext();
    this.biq.dah = version;
    short readVersion = await SY(version);
    version = readVersion;
    this.biq.q = version;
    // The cipher list length is divided by 3 because each entry in this format takes three bytes,
    // read by `T`.
    int cipherCount = input.l() / 3;
    int sessionLength = input.l();
    int challengeLength = input.l();
    int[] cipherSuites = new int[cipherCount];
    for (int cipherIndex = 0; cipherIndex < cipherCount; cipherIndex++) {
      cipherSuites[cipherIndex] = input.T();
    }
    LogInfo(SX(cipherSuites));
    CipherSuite selectedSuite = CipherSuite.SelectSuite(cipherSuites, this.v, null, this.bja, this.bit, this.J, false, (int)version);
    if (selectedSuite == null) {
      await SendAlert(2, 40);
      throw new TlsException(278, "Could not agree on a cipher suite");
    }
    LogInfo(SE(version));
    LogInfo("Selected Cipher Suite: " + selectedSuite);
    byte[] sessionId = input.kN(sessionLength);
    // The session id is read only to advance past it; `bt()` supplies the id actually used.
    sessionId = bt();
    byte[] challenge = input.kN(challengeLength);
    if (challengeLength < 16) throw new TlsException(278, "SSL2 ClientHello challenge too short");
    // The challenge is right-aligned into 32 bytes with leading zeros; for example, a 16-byte
    // challenge fills bytes 16 to 31.
    if (challengeLength >= 16 && challengeLength < 32) {
      byte[] paddedChallenge = new byte[32];
      Array.Copy(challenge, 0, paddedChallenge, paddedChallenge.Length - challengeLength, challengeLength);
      challenge = paddedChallenge;
      paddedChallenge = null;
    }
    else if (challengeLength > 32) {
      byte[] trimmedChallenge = new byte[32];
      Array.Copy(challenge, challenge.Length - trimmedChallenge.Length, trimmedChallenge, 0, trimmedChallenge.Length);
      challenge = trimmedChallenge;
      trimmedChallenge = null;
    }

    this.biq.dai = sessionId;
    this.biq.daj = challenge;
    this.biq.v.F(selectedSuite);
    this.biq.dap.F(selectedSuite);
    // Both cipher states get `g(0)` before `d()` and `wI(null)`; the SSL2 path never resumes a
    // session.
    this.biq.v.g(0);
    this.biq.dap.g(0);
    this.biq.d();
    await wI(null);
  }
  private async Task SendHelloRetryRequest(HelloParameters parameters, int cipherSuite, int keyShareGroup) {
    ByteBuffer message = CreateTicketBuffer(2);
    // Builds the retry as message type 2, with legacy version 771, the random from
    // `ChainResultCodes.yr`, the echoed session id, the suite and the value from `v.r()`.
    message.kM(771);
    message.U(ChainResultCodes.yr);
    message.r(parameters.dai.Length);
    message.U(parameters.dai);
    message.kM(cipherSuite);
    message.r(parameters.v.r());
    ByteBuffer extensions = new ByteBuffer();
    // Only two extensions are written, each with a two-byte length of 2: the requested group (51)
    // and the chosen version (43).
    extensions.kM(51);
    extensions.kM(2);
    extensions.kM(keyShareGroup);
    extensions.kM(43);
    extensions.kM(2);
    extensions.kk(parameters.q);
    message.kM(extensions.X());
    message.U(extensions.g());
    await wJ(message);
    LogInfo("HelloRetryRequest message sent");
    // Setting `c` marks the context as having sent a retry, which makes the next ClientHello reuse
    // it and prevents a second retry.
    parameters.c = true;
  }
  private async Task SendEncryptedExtensions(HelloParameters context) {
    ByteBuffer message = CreateTicketBuffer(8);
    ExtensionBuilder extensions = new ExtensionBuilder();
    // The only extension ever added is 42 with an empty body, and only when the PSK handling set
    // `bkd`.
    if (this.bkd) {
      extensions.B(new HelloExtension(42, EmptyArrays.ContentLength));
    }
    message.U(extensions.W());
    await wJ(message);
    LogInfo("Encrypted Extensions message sent");
  }
}
}
