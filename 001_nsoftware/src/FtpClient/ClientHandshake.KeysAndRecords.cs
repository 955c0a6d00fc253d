/*
 * Assembles the extension block of a ClientHello and turns a pre-master secret into a master
 * secret and key block. It also computes Finished verify data and per-record MACs, and builds or
 * checks pre-shared-key binders for resumption. Most asynchronous steps of the handshake are short
 * starters that pass their arguments to a separate state-machine type, which holds the real logic.
 * The transcript in handshakeBuffer is shared: ComputeVerifyData and the extended branch of
 * ComputeMasterSecret both hash whatever it holds when they run, so their results depend on call
 * order. DeriveMasterSecret writes into currentContext, while WriteRecord and EncryptRecord read
 * context, so each field must point at the right state at each step.
 */
namespace FtpClient {
internal partial class ClientHandshake : ISocketClient {

    /**
    * 
    * Builds the extensions offered in the ClientHello.
    * @param   None
    * @return  ByteBuffer2
    *
    **/
    private ByteBuffer2 BuildExtensions() {
      // Entries are appended in a fixed order, each gated by its own setting. The buffer is
      // returned with no outer length, so the caller must frame it.
      ByteBuffer2 extensions = new ByteBuffer2();

      // The host-name entry is written only when IsIpAddress returns true, which here means
      // serverName is non-empty and does not parse as an IP address.
      if (IsIpAddress(serverName)) {
        byte[] hostBytes = StringUtil._aAB(serverName);

        // Three length values come before the name. For a 9-byte name the values are 0, then 14
        // (9+1+2+2), then 12 (9+1+2), then the 0 from _Std and 9, followed by the nine name bytes.
        extensions._pxG(0);
        extensions._pxG(hostBytes.Length + 1 + 2 + 2);
        extensions._pxG(hostBytes.Length + 1 + 2);
        extensions._Std(0);
        extensions._pxG(hostBytes.Length);
        extensions._Ri(hostBytes);

      }

      // The test reads preferredGroups, but the list that is written comes from namedGroups. Each
      // comma-separated name there is mapped to an id by TlsConstants._23h.
      if (CipherSuiteNames._Rtd(preferredGroups)) {
        ByteBuffer2 groups = new ByteBuffer2();
        foreach (string groupName in StringUtil._ssF(namedGroups, ",", true, false)) {
          int groupId = TlsConstants._23h(groupName);
          groups._pxG(groupId);
        }

        // groups is written once as a vector with length argument 2. It is then cleared with _AjI
        // and refilled from ScratchInts for a second vector of type 11 with argument 1, so the
        // clear must stay between the two writes.
        WriteVectorField(extensions, StateConnected, groups._uyA(), 2);
        groups._AjI();
        for (int i = 0; i < ScratchInts.Length; i++) {
          groups._Std(ScratchInts[i]);
        }
        WriteVectorField(extensions, 11, groups._uyA(), 1);
      }

      // Emitted only when the mask allows it and the configured list is not blank. If
      // ParseSignatureAlgorithms recognises no pair, nothing is written rather than an empty
      // vector.
      if (HasSignatureMask() && !StringUtil.IsBlank(signatureAlgorithms)) {
        byte[] algorithms = ParseSignatureAlgorithms(signatureAlgorithms);
        if (algorithms.Length != 0)
        {
          extensions._pxG(13);
          // The outer length is the list length plus 2 for the inner length field. For
          // "sha256-rsa,sha1-rsa" the list is 4 bytes, so 6 and then 4 are written.
          extensions._pxG(algorithms.Length + 2);
          extensions._pxG(algorithms.Length);
          extensions._Ri(algorithms);
        }
      }

      if (!StringUtil.IsBlank(applicationProtocol)) {
        string[] protocols = StringUtil._XEG(applicationProtocol, ",");
        if (protocols.Length != 0) {
          ByteBuffer2 protocolList = new ByteBuffer2();
          int   i;
          for (i = 0; i < protocols.Length; i++) {
            // Each name's length is stored in one byte, so names over 255 characters are skipped.
            // If every name is skipped, the entry is still written with an empty list.
            if (protocols[i].Length > 255)
              continue;

            // For "ftp" this adds the byte 3 followed by the three characters.
            protocolList._WvG((byte) (protocols[i].Length & 255));
            protocolList._Ri(StringUtil._1Xg(protocols[i]));
          }

          byte [] protocolBytes = protocolList._uyA();
          // With the single protocol "ftp" the list is 4 bytes, so 16, 6 and 4 are written before
          // it.
          extensions._pxG(16);
          extensions._pxG(protocolBytes.Length + 2);
          extensions._pxG(protocolBytes.Length);
          extensions._Ri(protocolBytes);
        }
      }

      // A fixed four-byte entry with type bytes 00 17 and a zero-length body.
      if (extensionFlags._JAG) {
        extensions._Ri(new byte[]{0x00,0x17,0x00,0x00});
      }

      if (allowUnsafeLegacy) {
        // clientKeyShare is written under type 65281 with length argument 1, only when
        // allowUnsafeLegacy is set.
        WriteVectorField(extensions, 65281, clientKeyShare, 1);
      }

      // applicationSettings is written as-is after a single length, so it must already be the
      // complete body of type 57.
      if (alpnEnabled && applicationSettings != null) {
        extensions._pxG(57);
        extensions._pxG(applicationSettings.Length);
        extensions._Ri(applicationSettings);
      }

      // rawExtensions are appended verbatim after the built entries and before the type-35 entry,
      // with no check of their layout.
      if (rawExtensions != null && rawExtensions.Length != 0)
        extensions._Ri(rawExtensions);

      // The stored ticket is sent only when resumption is allowed, the ticket is non-empty and
      // _thh is false. Otherwise 00 23 00 00 is sent (0x23 is 35) with an empty body, so a type-35
      // entry is always present.
      if (CanResumeSession() && keyExchange._JlB().Length != 0 && !keyExchange._thh()) {
        extensions._pxG(35);
        // Unlike most entries here, only one length value comes before the ticket bytes.
        extensions._pxG(keyExchange._JlB().Length);
        extensions._Ri(keyExchange._JlB());
      }
      else
        extensions._Ri(new byte[] {0x00, 0x23, 0x00, 0x00});

      return extensions;
    }

      /// <summary>
      /// Starts SendServerHelloState with state as its Context. State -1 marks it as not yet
      /// started, and Builder.Start runs it synchronously up to its first await. The returned Task
      /// completes when that type finishes, and the starters below follow the same pattern with
      /// other types.
      /// </summary>
      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendServerHelloState))]
      private System.Threading.Tasks.Task ProcessServerHelloAsync(VersionPolicy state) {
        SendServerHelloState stateMachine = new SendServerHelloState();
        stateMachine.Builder       = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.Context      = state;
        stateMachine.State       = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ServerHelloSender))]
      private System.Threading.Tasks.Task SendClientHelloAsync(VersionPolicy state) {
        ServerHelloSender stateMachine = new ServerHelloSender();
        stateMachine.builder      = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine.owner = this;
        stateMachine.identity     = state;
        stateMachine.state      = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendServerHelloDoneState))]
      private System.Threading.Tasks.Task ReadServerFinishedAsync() {
        SendServerHelloDoneState stateMachine = new SendServerHelloDoneState();
        stateMachine.Builder  = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.State  = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendCertificateRequestDetailsState))]
      private System.Threading.Tasks.Task WaitForServerCertificateAsync() {
        SendCertificateRequestDetailsState stateMachine = new SendCertificateRequestDetailsState();
        stateMachine.Builder    = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.State     = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendCertificateRequestState))]
      private System.Threading.Tasks.Task ProcessCertificateVerifyAsync() {
        SendCertificateRequestState stateMachine = new SendCertificateRequestState();
        stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendChangeCipherSpec))]
      private System.Threading.Tasks.Task ReceiveApplicationDataAsync() {
        SendChangeCipherSpec stateMachine = new SendChangeCipherSpec();
        stateMachine._FLb  = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine._D3H = this;
        stateMachine._bBH  = -1;
        stateMachine._FLb.Start(ref stateMachine);
        return stateMachine._FLb.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(FinishedSender))]
      private System.Threading.Tasks.Task SendClientKeyExchangeAsync(VersionPolicy state) {
        FinishedSender stateMachine = new FinishedSender();
        stateMachine.builder      = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine.owner = this;
        stateMachine.identity     = state;
        stateMachine.state      = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
      }

	/// <summary>
	/// Each record state first gets _8EC applied to its own cipher's _jje() value. The stored
	/// values _5FC, _I5H, _ox and _wCe are then passed to the three setters. _WNd runs on both
	/// states last, after every setter.
	/// </summary>
	private void ActivateKeys(VersionPolicy pending) {
		pending._4JI._8EC(pending._4JI._oXh._jje());
		pending._8R._8EC(pending._8R._oXh._jje());
		pending._beH(pending._5FC, pending._I5H);
		pending._j3h(pending._ox, pending._wCe);
		pending._TWg(pending._I5H, pending._wCe);
		pending._4JI._WNd();
		pending._8R._WNd();
	}

    		[System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendAlertState))]
    		private System.Threading.Tasks.Task SendAlertAsync(int major, int minor) {
    			SendAlertState stateMachine = new SendAlertState();
    			stateMachine.Builder       = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
    			stateMachine.Owner  = this;
    			stateMachine.Major   = major;
    			stateMachine.Minor   = minor;
    			stateMachine.State       = -1;
    			stateMachine.Builder.Start(ref stateMachine);
    			return stateMachine.Builder.Task;
    		}

    /**
    * Returns the handshake messages collected so far.
    * @param    None
    * @return   byte[]
    *
    **/
    private byte[] GetHandshakeMessageBytes() {
      // ComputeVerifyData and ComputeMasterSecret hash this buffer. Whatever has been appended
      // before the call therefore decides their output.
      return handshakeBuffer._uyA();
    }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendCertificateBytesState))]
      private System.Threading.Tasks.Task ReadFinishedMessageAsync() {
        SendCertificateBytesState stateMachine = new SendCertificateBytesState();
        stateMachine.Builder       = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine.Owner  = this;
        stateMachine.State       = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendCertificateState))]
      private System.Threading.Tasks.Task SendFinishedAsync() {
        SendCertificateState stateMachine = new SendCertificateState();
        stateMachine.Builder  = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.State  = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendCertificatesState))]
      private System.Threading.Tasks.Task ReadChangeCipherSpecAsync() {
        SendCertificatesState stateMachine = new SendCertificatesState();
        stateMachine.Builder        = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine.Owner   = this;
        stateMachine.State        = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ServerKeyExchangeRsaSender))]
      private System.Threading.Tasks.Task ReadCertificateRequestAsync() {
        ServerKeyExchangeRsaSender stateMachine = new ServerKeyExchangeRsaSender();
        stateMachine.builder     = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine.owner = this;
        stateMachine.state      = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(EmptyStateMachine))]
      private System.Threading.Tasks.Task SendCertificateAsync() {
        EmptyStateMachine stateMachine = new EmptyStateMachine();
        stateMachine.builder           = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine._UsH     = this;
        stateMachine._62f            = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ServerKeyExchangeEcdhSender))]
      private System.Threading.Tasks.Task ReadNewSessionTicketAsync() {
        ServerKeyExchangeEcdhSender stateMachine = new ServerKeyExchangeEcdhSender();
        stateMachine.builder        = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine.owner   = this;
        stateMachine.state        = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ProcessServerFlight))]
      private System.Threading.Tasks.Task SendChangeCipherSpecAsync() {
        ProcessServerFlight stateMachine = new ProcessServerFlight();
        stateMachine._gge       = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine._hiG  = this;
        stateMachine._xlI        = -1;
        stateMachine._gge.Start(ref stateMachine);
        return stateMachine._gge.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientKeyExchangeSender))]
      private System.Threading.Tasks.Task ReadServerHelloDoneAsync() {
        ClientKeyExchangeSender stateMachine = new ClientKeyExchangeSender();
        stateMachine.builder      = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine.owner = this;
        stateMachine.state       = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendEcdhClientKeyExchange))]
      private System.Threading.Tasks.Task ReadServerKeyExchangeAsync() {
        SendEcdhClientKeyExchange stateMachine = new SendEcdhClientKeyExchange();
        stateMachine._4Rd = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine._cme = this;
        stateMachine._ahB  = -1;
        stateMachine._4Rd.Start(ref stateMachine);
        return stateMachine._4Rd.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendDhClientKeyExchange))]
      private System.Threading.Tasks.Task ReadServerHelloAsync() {
        SendDhClientKeyExchange stateMachine = new SendDhClientKeyExchange();
        stateMachine._Kmc      = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine._pXA = this;
        stateMachine._QYe       = -1;
        stateMachine._Kmc.Start(ref stateMachine);
        return stateMachine._Kmc.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendCertificateVerify))]
      private System.Threading.Tasks.Task ReadCertificateAsync() {
        SendCertificateVerify stateMachine = new SendCertificateVerify();
        stateMachine._zi       = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine._5jI  = this;
        stateMachine._kui        = -1;
        stateMachine._zi.Start(ref stateMachine);
        return stateMachine._zi.Task;
      }

      [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendCertificateVerifyState))]
      private System.Threading.Tasks.Task HandleHelloRetryAsync() {
        SendCertificateVerifyState stateMachine = new SendCertificateVerifyState();
        stateMachine.Builder     = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.State      = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
      }

    /**
    * Calculates the Finished verify data depending on the protocol version.
    * @param    VersionPolicy state, byte[] label, bool
    * @return   byte[]
    *
    **/
    private byte[] ComputeVerifyData(VersionPolicy state, byte[] label, bool isServer) {
      byte[]  masterSecret   = state._fSi;
      byte[]  messages    = GetHandshakeMessageBytes();

      LogHexDump("masterSecret", masterSecret);
      LogHexDump("data for hsMessages", messages);

      // When _bUB holds, label is used as the sender value mixed into the legacy two-digest hash.
      if (state._bUB())
        return ComputeLegacyFinishedHash(label, masterSecret, messages);

      // In this branch label is ignored. The transcript hash goes to the cipher that _QMB picks
      // for isServer, and its _V2B result is the verify data.
      if (state._BmD()) {
        byte[] hash = state._zmE(messages);
        LogHexDump("hash", hash);
        CipherSuiteNames cipher = state._QMB(isServer);
        LogHexDump("cipher hmac base key", cipher._e1e());
        return cipher._V2B(hash);
      }

      byte[]  messageHash   = state._zmE(messages);
      // Otherwise the PRF in context._LMG gets the _PlC() value of _8R's cipher when set, falling
      // back to _4JI's.
      CipherSuiteNames suite = (state._8R._oXh != null ? state._8R._oXh : state._4JI._oXh);
      return context._LMG(masterSecret, label, messageHash, suite._PlC());
    }

    /**
    * Calculates a SSLv3 Finished hash.
    * @param    byte[] sender, byte[] masterSecret, byte[] messages
    * @return   byte[]
    *
    **/
    private byte[] ComputeLegacyFinishedHash(byte[] sender, byte[] masterSecret, byte[] messages) {
      // MD5 = MD5(masterSecret + pad2 + MD5(handshake_messages + Sender + masterSecret + pad1))
      // SHA-1 = SHA-1(masterSecret + pad2 + SHA-1(handshake_messages + Sender + masterSecret + pad1))
      ByteBuffer2 inner = new ByteBuffer2();
      // Transcript, optional sender and master secret are joined once, and the same bytes feed
      // both inner hashes. A null sender is simply left out.
      inner._Ri(messages);
      if (sender != null)
        inner._Ri(sender);
      inner._Ri(masterSecret);

      CryptoUtil md5 = new CryptoUtil();
      md5._tdE("MD5");
      md5._rfi(inner._uyA());
      md5._rfi(CipherSuiteNames._eXc, true);
      byte[]  innerHash = md5._t2F();

      // The same CryptoUtil is reset with _ZKb and reused for the outer MD5. Its inner result must
      // be read with _t2F before the reset.
      md5._ZKb();
      md5._rfi(masterSecret);
      md5._rfi(CipherSuiteNames._hEE);
      md5._rfi(innerHash, true);
      CryptoUtil sha1 = new CryptoUtil();

      // SHA-1 = SHA-1(masterSecret + pad2 + SHA-1(handshake_messages + Sender + masterSecret + pad1))
      sha1._tdE("SHA1");
      sha1._rfi(inner._uyA());
      sha1._rfi(CipherSuiteNames._PbC, true);
      innerHash = sha1._t2F();

      sha1._ZKb();
      sha1._rfi(masterSecret);
      sha1._rfi(CipherSuiteNames._HnB);
      sha1._rfi(innerHash, true);
      // The MD5 digest comes first, then the SHA-1 digest, joined by _myd.
      return TlsConstants._myd(md5._t2F(), sha1._t2F());
    }

    /**
    * Calculates the SSLv3 or TLS master secret.
    * @param    byte[]
    * @return   None
    *
    **/
    private void DeriveMasterSecret(byte[] preMasterSecret) {
      LogHexDump("pre-master-secret", preMasterSecret);
      // _Z0A picks the labelled derivation or the legacy one; both store the result into
      // currentContext._fSi.
      if (currentContext._Z0A()) {
        currentContext._fSi = ComputeMasterSecret(preMasterSecret);
      } else {
        currentContext._fSi = ComputeLegacyMasterSecret(preMasterSecret);
      }

      // The key-log line is written only when caFile is non-empty. It comes after _fSi is set,
      // since that is the value logged.
      if (caFile.Length > 0)
        WriteKeyLogEntry("CLIENT_RANDOM", currentContext._pYC, currentContext._fSi);

      LogHexDump("master-secret", currentContext._fSi);
      FireStatus("Master Secret Key generated");
    }

    /**
    * Calculates the TLS master secret.
    * @param    byte[]
    * @return   byte[]
    *
    **/
    private byte[] ComputeMasterSecret(byte[] preMasterSecret) {
      //"extended master secret"

      if (extendedMasterSecret) {
        FireStatus("Use extended master secret");

        // The seed is the label _kmb, a hash of the transcript as it stands now, and
        // Defaults.Standard. Adding messages before or after this call changes the secret.
        byte[] messages = GetHandshakeMessageBytes();
        byte[] sessionHash = currentContext._zmE(messages);

        byte[] seed = TlsConstants._egB(TlsConstants._kmb, sessionHash, Defaults.Standard);

        LogHexDump("calc Session hash, hsMessages", messages);
        LogHexDump("seed", seed);

        return currentContext._xUA(preMasterSecret, seed, MaskHashAlgorithm);
      }

      //"master secret"
      byte[]  label  = TlsConstants._pxD;
      byte[]  clientRandom    = currentContext._pYC;
      LogHexDump("client-random", clientRandom);
      byte[]  serverRandom   = currentContext._o2h;
      LogHexDump("server-random", serverRandom);
      // Seed order is label, client random, server random; swapping the randoms gives a different
      // secret.
      byte[]  seedBytes   = TlsConstants._egB(label, clientRandom, serverRandom);

      return currentContext._xUA(preMasterSecret, seedBytes, MaskHashAlgorithm);
    }

    /**
    * Computes the master secret for legacy protocol versions.
    * @param    byte[]
    * @return   byte[]
    *
    **/
    private byte[] ComputeLegacyMasterSecret(byte[] preMasterSecret) {
      byte[]  clientRandom   = currentContext._pYC;
      LogHexDump("client-random", clientRandom);
      byte[]  serverRandom   = currentContext._o2h;
      LogHexDump("server-random", serverRandom);

      // No label is used: the seed is the client random followed by the server random.
      byte[]  seed   = TlsConstants._myd(clientRandom, serverRandom);

      return currentContext._xUA(preMasterSecret, seed, MaskHashAlgorithm);
    }

    /**
    * Creates the handshake state for a new protocol negotiation.
    * @param    None
    * @return   VersionPolicy
    *
    **/
    private VersionPolicy CreateClientHelloState() {
      VersionPolicy state = new VersionPolicy();
      state._6zH   = isClientSide;
      // Starts at 769, which GetVersionName names TLS1.0, until negotiation sets another value.
      state._6pi = 769;
      state._Hsh  = certificateInfo;
      // Session id, _NhI and master secret carry over from the existing context when there is one.
      if (context != null) {
        state._P4c  = context._P4c;
        state._NhI = context._NhI;
        state._fSi = context._fSi;
      }

      // A stored session replaces them only if all four checks pass: keyExchange exists, _Lfh
      // holds, checkRevocation is set, and _SMc accepts serverName.
      if (keyExchange != null && keyExchange._Lfh() && checkRevocation && keyExchange._SMc(serverName)) {
        state._P4c = keyExchange._PmD();
        state._fSi = keyExchange._JYG();
        FireStatus("Resuming previous SSL session.");
      }

      // Create randoms
      ByteBuffer2 random = new ByteBuffer2();
      // The clock value divided by 1000 is written, then _9Rd(28). Only the local side's random is
      // filled; the peer's stays null until its hello is processed.
      random._9fE(FtpLogging.Clock._6eB() / 1000);
      random._9Rd(28);
      if (isClientSide)
        state._pYC = random._uyA();
      else
        state._o2h = random._uyA();
      return state;
    }

    /**
    * Derives the TLS security parameters based on both sides' hello messages.
    * @param    VersionPolicy state
    * @return   None
    *
    **/
    private void DeriveKeyBlock(VersionPolicy state) {
      byte[]  masterSecret   = state._fSi;
      CipherSuiteNames suite = state._4JI._oXh;
      // The seed puts the server random first, the reverse of the master-secret seed.
      byte[]  label   = (state._bUB() ? Defaults.Standard : TlsConstants._a3D);
      byte[]  seed   = TlsConstants._myd(state._o2h, state._pYC);

      // _JoD suites take no MAC keys. The block is (key length + 4) × 2 bytes, so a 16-byte key
      // gives 40 bytes, read as 16, 16, 4 and 4. The keys get Defaults.Standard as IV here, and
      // the two 4-byte values go to _TWg.
      if (suite._JoD()) {
        byte[] block = state._LMG(masterSecret, label, seed, (suite._1D() + 4) * 2);
        LogHexDump("Key Block", block);
        ByteBuffer2 reader = new ByteBuffer2(block);

        byte[] clientKey = reader._8Oc(suite._1D());
        byte[] serverKey = reader._8Oc(suite._1D());
        byte[] clientIv = reader._8Oc(4);
        byte[] serverIv = reader._8Oc(4);

        state._beH(clientKey, Defaults.Standard);
        state._j3h(serverKey, Defaults.Standard);
        state._TWg(clientIv, serverIv);
        return;
      }

      // Other suites take a fixed 256-byte block, read front to back as two MAC keys, two
      // encryption keys and two IVs. With 20-byte MACs, 16-byte keys and 16-byte IVs, 104 bytes
      // are used.
      byte[]  keyBlockBytes   = state._LMG(masterSecret, label, seed, 256);
      LogHexDump("Key Block", keyBlockBytes);

      ByteBuffer2 blockReader = new ByteBuffer2(keyBlockBytes);
      byte[] clientMacKey = blockReader._8Oc(suite._O2c());
      LogHexDump("Client MAC Key", clientMacKey);
      byte[] serverMacKey = blockReader._8Oc(suite._O2c());
      LogHexDump("Server MAC Key", serverMacKey);
      byte[]  clientEncryptionKey   = blockReader._8Oc(suite._1D());
      byte[]  serverEncryptionKey  = blockReader._8Oc(suite._1D());

      // _GcA suites replace both keys with values derived from the block keys and a
      // client-then-server seed. The IVs then come from a new PRF output of _2sC × 2 bytes, not
      // from the key block.
      if (suite._GcA()) {
        // Export encryption modes calculate export keys from additional random data.
        // http://tools.ietf.org/html/rfc2246#section-6.3.1
        seed = TlsConstants._myd(state._pYC, state._o2h);

        clientEncryptionKey = state._LMG(clientEncryptionKey, TlsConstants._pNb, seed, suite._9JG());
        serverEncryptionKey = state._LMG(serverEncryptionKey, TlsConstants._zvb, seed, suite._9JG());
        blockReader = new ByteBuffer2(state._LMG(Defaults.Standard, TlsConstants._7HH, seed, suite._2sC() * 2));
      }

      byte[] clientIvBytes = blockReader._8Oc(suite._2sC());
      byte[] serverIvBytes = blockReader._8Oc(suite._2sC());
      LogHexDump("Client Encryption Key", clientEncryptionKey);
      LogHexDump("Server Encryption Key", serverEncryptionKey);
      LogHexDump("Client IV", clientIvBytes);
      LogHexDump("server IV", serverIvBytes);
      // MAC keys are installed before the two key and IV pairs.
      state._jQF(clientMacKey, serverMacKey);
      state._beH(clientEncryptionKey, clientIvBytes);
      state._j3h(serverEncryptionKey, serverIvBytes);
    }
    /**
    * Determines if the current handshake will match all version, cipher and
    * key specification options.
    * @param    short
    * @return   bool
    *
    **/
    private bool IsVersionAcceptableForServer(short version) {
      // Each version is tied to one mask check. The final line also accepts any version _PKg
      // accepts, and 771, when the protocol mask is on. So 771 with only the protocol mask passes
      // here but not in IsVersionEnabled.
      if (version == MaskKeyExchange && HasHashAlgorithmMask())
        return true;

      if (version == 769 && HasCipherModeMask())
        return true;

      if (version == 770 && HasKeyExchangeMask())
        return true;

      if (version == 771 && HasSignatureMask())
        return true;

      return HasProtocolMask() && (VersionPolicy._PKg(version) || version == 771);
    }

    /// <summary>
    /// Same per-version checks, but only exact matches count: 772 needs the protocol mask, and any
    /// other value returns false.
    /// </summary>
    private bool IsVersionEnabled(short version) {
      if (version == MaskKeyExchange && HasHashAlgorithmMask())
        return true;

      if (version == 769 && HasCipherModeMask())
        return true;

      if (version == 770 && HasKeyExchangeMask())
        return true;

      if (version == 771 && HasSignatureMask())
        return true;

      if (version == 772 && HasProtocolMask())
        return true;

      return false;
    }

        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(DownloadCertificateStateMachine))]
        private System.Threading.Tasks.Task<string> GetSessionNameAsync(StoredCertificate certificate, string host) {
          DownloadCertificateStateMachine stateMachine = new DownloadCertificateStateMachine();
          stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<string>.Create();
          stateMachine.owner  = this;
          stateMachine.certificate  = certificate;
          stateMachine.host    = host;
          stateMachine.state         = -1;
          stateMachine.builder.Start(ref stateMachine);
          return stateMachine.builder.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(VerifyChainStateMachine))]
        private System.Threading.Tasks.Task<bool> VerifyCertificatesAsync(StoredCertificate certificate, FtpLogging.ObjectList chain) {
          VerifyChainStateMachine stateMachine = new VerifyChainStateMachine();
          stateMachine.Builder       = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<bool>.Create();
          stateMachine.Owner = this;
          stateMachine.Certificate  = certificate;
          stateMachine.Chain   = chain;
          stateMachine.State        = -1;
          stateMachine.Builder.Start(ref stateMachine);
          return stateMachine.Builder.Task;
        }

    /**
    * @param   byte[] data, ByteBuffer2 output, long sequence, byte contentType
    * @return  void
    */
    private void WriteRecord(byte[] data, ByteBuffer2 output, long sequence, byte contentType) {
      // Always uses context._8R and the whole data array; the result is appended to output.
      byte[] record = EncryptRecord(context._8R, data, 0, data.Length, sequence, contentType);
        output._Ri(record);
    }

    /**
    * @param    RecordState writeState, byte[] data, int offset, int length, long sequence, byte contentType
    * @return   byte[]
    *
    **/
    private byte[] EncryptRecord(RecordState writeState, byte[] data, int offset, int length, long sequence, byte contentType) {
      // _Z0A on context, not on writeState, selects the path.
      if (context._Z0A())
        return EncryptRecordTls13(writeState, data, offset, length, sequence, contentType);

      return EncryptRecordLegacy(writeState, data, offset, length, sequence, contentType);
    }

    /**
    * @param    RecordState writeState, byte[] data, int offset, int length, long sequence, byte contentType
    * @return   byte[]
    *
    **/
    private byte[] EncryptRecordTls13(RecordState writeState, byte[] data, int offset, int length, long sequence, byte contentType) {
      // The 13 bytes before the data hold sequence, type, version and length. The version comes
      // from context._6pi, and the whole buffer goes through the cipher's _V2B.
      ByteBuffer2 buffer = new ByteBuffer2(13 + length); 
      buffer._8eB(sequence);
      buffer._WvG(contentType);
      buffer._NtD(context._6pi);
      buffer._pxG(length);
      buffer._b9A(data, offset, length);

      return writeState._oXh._V2B(buffer._uyA());
    }

    /**
    * @param    RecordState writeState, byte[] data, int offset, int length, long sequence, byte contentType
    * @return   byte[]
    *
    **/
    private byte[] EncryptRecordLegacy(RecordState writeState, byte[] data, int offset, int length, long sequence, byte contentType) {
      CipherSuiteNames cipher = writeState._oXh;
      byte[] macKey = cipher._e1e();
      byte[] innerPad = cipher._YZf();

      // Capacity is MAC key plus pad plus 11 header bytes plus data.
      ByteBuffer2 buffer = new ByteBuffer2(macKey.Length + 8 + 1 + 2 + length + innerPad.Length);

      // The inner input is MAC key, the _YZf pad, sequence, type, length and data, with no version
      // field.
      buffer._Ri(macKey);
      buffer._Ri(innerPad);
      buffer._8eB(sequence);
      buffer._WvG(contentType);
      buffer._pxG(length);
      buffer._b9A(data, offset, length);

      string hashName = cipher._Pq();
      byte[] 	innerHash	= CryptoUtil._5xF(hashName, buffer._uyA());
      // The outer hash covers MAC key, the _ksf pad and the inner hash, using the algorithm named
      // by _Pq(). Only this digest is returned, not the data.
      byte[]	outerData			= TlsConstants._egB(macKey, cipher._ksf(), innerHash);
      byte[]	mac 		= CryptoUtil._5xF(hashName, outerData);

      return mac;
    }

        /// <summary>
        /// payload, signer, algorithm and verifyFlag are copied into KeyExchangeStateMachine before
        /// it starts.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(KeyExchangeStateMachine))]
        private System.Threading.Tasks.Task SignAndSendAsync(byte[] payload, ByteBuffer2 signer, string algorithm, bool verifyFlag) {
          KeyExchangeStateMachine stateMachine = new KeyExchangeStateMachine();
          stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
          stateMachine.Owner   = this;
          stateMachine.Payload  = payload;
          stateMachine.Signer  = signer;
          stateMachine.Algorithm  = algorithm;
          stateMachine.VerifyFlag = verifyFlag;
          stateMachine.State       = -1;
          stateMachine.Builder.Start(ref stateMachine);
          return stateMachine.Builder.Task;
        }

    private byte[] ComputeVerifyDataForLabel(byte[] label, string hashName) {
      // Seed order is client random, server random, then label; _m7d gets false as its last
      // argument.
      byte[]  seed   = TlsConstants._egB(currentContext._pYC, currentContext._o2h, label);

      return currentContext._m7d(seed, hashName, false);
    }

    /**
    * Builds the signature scheme name from the certificate's key algorithm
    * and the given hash name.
    * @param    StoredCertificate
    * @param    string
    * @param    bool
    * @return   string
    *
    **/
    private string BuildSessionKeyName(StoredCertificate certificate, string hashName, bool usePss) {
      // A missing certificate yields an empty name rather than an exception.
      if (certificate == null)
        return "";

      // If GetKeyAlgorithmName returns "RSA", "sha256" with usePss gives "RSA_SHA256_PSS". The
      // invariant culture keeps the uppercasing the same under any locale.
      return certificate.GetKeyAlgorithmName() + "_" + hashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture) + (usePss ? "_PSS" : "");
    }

    /**
    * Returns a 32-byte randomized byte array for use in secure negotiation.
    * @param    None
    * @return   byte[]
    **/
    private byte[] GenerateClientRandom() {
      return CryptoUtil._dMd(AsciiPrintableStart);
    }

    /**
    * Clears off bytes from a given byte[].
    * @Param    byte[]
    * @return   void
    *
    **/
    private void ZeroizeBuffer(byte[] buffer) {
      // Overwrites every byte in place; a null buffer throws.
      for (int i = 0; i < buffer.Length; i++) {
        buffer[i] = 0x00;
      }
    }

    /**
    * Add the session to the array of previous sessions.
    * @param    SessionState
    * @return   None
    *
    **/
    private void StoreSession(SessionState session) {
      // With no clientCertificate the session is not stored anywhere.
      if (clientCertificate != null)
        clientCertificate._OVE(session);
    }

    /**
    * Retrieve a cached session from the array of previous sessions.
    * @param    byte[]
    * @return   SessionState
    *
    **/
    private SessionState LookupSession(byte[] sessionId) {
      // With no clientCertificate every lookup returns null.
      if (clientCertificate != null)
        return clientCertificate._TdF(sessionId);

      return null;
    }

    /**
    * Returns the most favourable protocol version to use.
    * @param    None
    * @return   short
    **/
    private short GetMaxSupportedVersion() {
      // Checked from highest version down. A signature or protocol mask gives 771, and this method
      // never returns 772. HasHashAlgorithmMask is not consulted, so with only that mask set it
      // throws.
      if (HasSignatureMask() || HasProtocolMask())
        return 771;

      if (HasKeyExchangeMask())
        return 770;

      if (HasCipherModeMask())
        return 769;

      throw new OAuthException(ErrorCodeHandshake, "No supported protocol versions enabled");
    }

    /**
    * Returns the least favourable protocol version to use.
    * @param    None
    * @return   short
    **/
    private short GetMinSupportedVersion() {
      // Checked from lowest up, the reverse of GetMaxSupportedVersion, with the same throw when
      // none of the four masks is set.
      if (HasCipherModeMask())
        return 769;

      if (HasKeyExchangeMask())
        return 770;

      if (HasSignatureMask() || HasProtocolMask())
        return 771;

      throw new OAuthException(ErrorCodeHandshake, "No supported protocol versions enabled");
    }

    private string GetVersionName(short version) {
      int value = version;
      switch (value) {
      // MaskKeyExchange is used as a case label, so it must stay a constant.
      case MaskKeyExchange: return "SSL3.0";
      case 769: return "TLS1.0";
      case 770: return "TLS1.1";
      case 771: return "TLS1.2";
      case 772: return "TLS1.3";
      default: return "Unknown SSL/TLS version";
      }
    }

	[System.Runtime.CompilerServices.AsyncStateMachine(typeof(NegotiateVersionState))]
	private System.Threading.Tasks.Task<short> NegotiateVersionAsync(short clientVersion) {
		NegotiateVersionState stateMachine = new NegotiateVersionState();
		stateMachine.Builder      = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<short>.Create();
		stateMachine.Owner = this;
		stateMachine.ClientVersion     = clientVersion;
		stateMachine.State       = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(NegotiateSslVersionState))]
    private System.Threading.Tasks.Task<short> ProcessHelloMessageAsync(ClientHelloMessage connection, bool isHandshakeOnly) {
      NegotiateSslVersionState stateMachine = new NegotiateSslVersionState();
      stateMachine.Builder    = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<short>.Create();
      stateMachine.Owner = this;
      stateMachine.Connection  = connection;
      stateMachine.IsHandshakeOnly  = isHandshakeOnly;
      stateMachine.State        = -1;
      stateMachine.Builder.Start(ref stateMachine);
      return stateMachine.Builder.Task;
    }

    private bool CanResumeSession() {
      // Short-circuit order matters: keyExchange is null-checked before _Lfh is called.
      return checkRevocation && keyExchange != null && keyExchange._Lfh();
    }

    private void PrepareResumptionPsk() {
      try {
        // A temporary 772 state exists only to turn the stored suite into a cipher. _vS runs
        // before _oXh is read.
        VersionPolicy state = new VersionPolicy{_6pi = 772};
        state._4JI._8EC(keyExchange._BYF());
        state._vS();
        CipherSuiteNames suite = state._4JI._oXh;
        // Create client PSK binder now to avoid parsing our Client Hello afterwards.
        emptyBytes = new byte[suite._O2c()]; // Initialize PSK binder for later verification.

        pskTicketTimestamp             = keyExchange._pBd();
        // emptyBytes must already hold a placeholder of _O2c bytes here, so the hello is built
        // with the binder's final size. CalcPskBinder then cuts off exactly those bytes, and the
        // real binder replaces the placeholder afterwards.
        ByteBuffer2 clientHello = BuildClientHello();
        // The record header is removed so the binder covers the handshake message alone.
        TrimRecordHeader(clientHello);

        emptyBytes = CalcPskBinder(clientHello._uyA(), suite, keyExchange._JYG(), keyExchange._idD());

        // These fields are set only after the binder is computed. Any earlier failure leaves them
        // unchanged and is rethrown as OAuthException.
        keyBlock	  = keyExchange._idD();
        resumptionSecret	= keyExchange._JYG();
      }
      catch (System.Exception e) {
        throw new OAuthException(e);
      }
    }

    private byte[] CalcPskBinder(byte[] clientHello, CipherSuiteNames suite, byte[] resumption, byte[] nonce) {
      LogHexDump("CalcPSKBinder ClientHello", clientHello);
      LogHexDump("CalcPSKBinder Cipher", StringUtil._1Xg(suite._Fwg()));
      LogHexDump("CalcPSKBinder ResumptionSecret", resumption);
      LogHexDump("CalcPSKBinder Nonce", nonce);

      // Copy the Partial ClientHello while removing the length of the binder; and necessary headers.
      ByteBuffer2 partialHello  = new ByteBuffer2(clientHello, 0, clientHello.Length - (3 + suite._O2c()));

      // With a 32-byte _O2c, 35 bytes are cut from the end. The chain is: a psk from the
      // resumption secret and nonce, an early secret from a new hash-length array and the psk, a
      // binder key using the hash of Defaults.Standard, then a finished key. The binder is the
      // HMAC of the partial-hello hash under that key.
      byte[] psk       = CipherSuiteNames._g6(suite._oui(), resumption, TlsConstants._4kG, nonce, suite._O2c(), TlsConstants._8mc);
      byte[] earlySecret       = CipherSuiteNames._gXA(suite._oui(), new byte[suite._O2c()], psk);
      byte[] binderKey    = CipherSuiteNames._Ish(suite._oui(), earlySecret, TlsConstants._5TE, CryptoUtil._5xF(suite._Pq(), Defaults.Standard), TlsConstants._8mc);
      byte[] helloHash      = CryptoUtil._5xF(suite._Pq(), partialHello._uyA());

      byte[]  finishedKey    = CipherSuiteNames._g6(suite._oui(), binderKey, TlsConstants._Dde, Defaults.Standard, suite._O2c(), TlsConstants._8mc);

      CryptoUtil hmac = new CryptoUtil();
      hmac._mvi(CipherSuiteNames._SSe(suite._oui()), finishedKey);
      hmac._HXG(helloHash, true);
      return hmac._5qf();
    }

    private SessionTicketInfo SelectPskIdentity(byte[] extension, byte[] clientHello, int[] selectedIndex) {
      try {
        FtpLogging.ObjectList identities = new FtpLogging.ObjectList();
        FtpLogging.ObjectList ticketAges = new FtpLogging.ObjectList();
        FtpLogging.ObjectList binders = new FtpLogging.ObjectList();

        ByteBuffer2 reader = new ByteBuffer2(extension);
        // Each identity is a length, its bytes and a _ZGd value, and 2 + length + 4 is taken from
        // the total. One 100-byte identity gives a total of 106 and ends the loop after one pass.
        int remaining    = reader._ccC();

        while (remaining > 0) {
          int identityLength = reader._ccC();
          identities.Add(reader._8Oc(identityLength));
          ticketAges.Add(reader._ZGd());

          remaining -= (2 + identityLength + 4);
        }

        // Binders follow with one-byte lengths, so one 32-byte binder takes 33 from the total.
        remaining = reader._ccC();
        while (remaining > 0) {
          int binderLength = reader._J4F();
          binders.Add(reader._8Oc(binderLength));
          remaining -= 1 + binderLength;
        }

        // This throw is inside the try, so the caller sees it wrapped in a second OAuthException.
        if (identities.Count != binders.Count)
          throw new OAuthException(ErrorCodeInvalidPacket, "Invalid Pre-Shared Key extension");


        for (int i = 0; i < identities.Count; i++) {
          SessionTicketInfo ticket = new SessionTicketInfo();

          try {
            // Identities that _yKg cannot parse are skipped rather than failing the whole
            // extension.
            ticket._yKg((byte[]) identities[i]);
          }
          catch (System.Exception) {
            continue;
          }

          // Skip expired tickets.
          if (StringUtil._hWi() - ticket._yAF > 604800) // 1 week. TLS should advertise in the NewSessionTicket message.
            continue;

          // Each ticket's own suite decides the hash for its binder check. The binder is
          // recomputed over clientHello with an empty nonce and compared with _5fH.
          VersionPolicy state = new VersionPolicy{_6pi = 772};
          state._4JI._8EC(ticket._ssb);
          state._vS();
          CipherSuiteNames suite = state._4JI._oXh;

          if (!StringUtil._5fH(CalcPskBinder(clientHello, suite, ticket._gdD, new byte[0]), (byte[]) binders[i]))
            continue;

          // The first matching identity wins. selectedIndex needs at least one slot and gets -1
          // when nothing matches.
          selectedIndex[0] = i;
          return ticket;
        }
      }
      catch (System.Exception e) {
        throw new OAuthException(e);
      }

      selectedIndex[0] = -1;
      return null;
    }

    private void WriteKeyLogEntry(string label, byte[] clientRandom, byte[] secret) {
      // The file is created if missing, then opened for append with ReadWrite sharing. Each call
      // adds one line: the label, the _OVg text of the client random, the _OVg text of the secret,
      // and a newline.
      if (!System.IO.File.Exists(caFile))
        System.IO.File.Create(caFile).Close();

      System.IO.FileStream stream = System.IO.File.Open(caFile, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
      byte[] line = StringUtil._1Xg( label + " " + StringUtil._OVg(clientRandom) + " " + StringUtil._OVg(secret) + "\n");
      stream.Write(line, 0, line.Length);
      stream.Close();
    }

    internal static bool IsIpAddress(string host) {
      // Null or empty gives false. Otherwise the result is true when IPAddress.Parse throws and
      // false when it succeeds.
      if (host == null || host.Length == 0)
        return false;

      try {
        System.Net.IPAddress.Parse(host);
        return false;
      }
      catch {
        return true;
      }
    }

    internal static byte[] ParseSignatureAlgorithms(string list) {
      // "sha256-rsa, sha1-ecdsa" gives the bytes 4 1 2 3. Names are trimmed and lowercased with
      // the invariant culture. Entries that do not split into exactly two parts, or that have an
      // unknown name on either side, are dropped.
      string[] entries = StringUtil._ssF(list, ",", true, true);

      ByteCollector		result = new ByteCollector();

      for (int i = 0; i < entries.Length; i++) {
        string[] parts = StringUtil._ssF(entries[i], "-", true, true);
        if (parts.Length != 2) continue;

        int hash    = -1;
        int signature = -1;
        string hashName  = parts[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
        string signatureName  = parts[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);

        if      (hashName.Equals("none"   )) { hash =   0; }
        else if (hashName.Equals("md5"    )) { hash =   1; }
        else if (hashName.Equals("sha1"   )) { hash =   2; }
        else if (hashName.Equals("sha224" )) { hash =   3; }
        else if (hashName.Equals("sha256" )) { hash =   4; }
        else if (hashName.Equals("sha384" )) { hash =   5; }
        else if (hashName.Equals("sha512" )) { hash =   6; }
        else if (hashName.Equals("all"    )) { hash = 255; }

        if      (signatureName.Equals("anonymous")) { signature =  0; }
        else if (signatureName.Equals("rsa"      )) { signature =  1; }
        else if (signatureName.Equals("dsa"      )) { signature =  2; }
        else if (signatureName.Equals("ecdsa"    )) { signature =  3; }
        else if (signatureName.Equals("all"      )) { signature = 255; }

        if (hash >= 0 && signature >= 0) {
          result._uZB(new byte[]{(byte)hash, (byte)signature});
        }
      }

      return result._ddF();
    }

    internal static string GetHashAlgorithmName(int scheme) {
      // Only bits 8 to 15 are used, so 0x0401 gives 4, which is SHA256; 0 and values above 6 give
      // "".
      int hash = ((scheme & 0xFF00) >> 8);
      if (hash == 0)
        return "";

      if (hash == 1) return "MD5";
      if (hash == 2) return "SHA1";
      if (hash == 3) return "SHA224";
      if (hash == 4) return "SHA256";
      if (hash == 5) return "SHA384";
      if (hash == 6) return "SHA512";

      return "";
    }

    internal static string FormatCipherSuites(int[] suites) {
      FtpLogging.TextBuilder text = new FtpLogging.TextBuilder();
      // Two suites yield the header, the first name, then ";" with a line break and indent, then
      // the second name. An empty array gives only the header.
      text._jvF("Cipher Suites:\r\n    ");

      for (int i = 0; i < suites.Length; i++) {
        if (i > 0)
          text._jvF(";\r\n    ");
        text._jvF(CipherSuiteNames._AEA(suites[i]));
      }

      return text._DHf();
    }
  }
}
