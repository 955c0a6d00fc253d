/*
 * Helper members for the client side of an SSL/TLS handshake. Each async entry point packs its
 * owner and arguments into a state struct, sets its state to -1 and starts it on its builder,
 * returning the builder's task. The synchronous helpers compute record MACs in a TLS or an SSL3
 * layout chosen by securityParameters, build a nested MD5 and SHA1 digest, and map enablement
 * flags to version numbers, which VersionName names 768 SSL3.0 through 772 TLS1.3. Static helpers
 * parse or validate comma-separated signature-algorithm and group settings, throwing MailException
 * 202 on bad entries, and build diagnostic text. PrepareResumptionAsync reads applicationHandler
 * and writes sendHash, sequenceNumber and both write keys for later handshake steps.
 */
using System.Runtime.CompilerServices;

namespace TlsHandshake {
	internal partial class ClientHandshake : HandshakeBase, ITlsConnection {
		/// <summary>
		/// The async wrappers all share one pattern: a default struct gets a fresh builder, this
		/// instance as Owner, any arguments, and state -1; Start runs it on the calling thread
		/// until its first real suspension, and the builder's Task is returned.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.SendServerKeyExchangeStateMachine))]
		private global::System.Threading.Tasks.Task SendServerKeyExchangeAsync() {
			ClientHandshake.SendServerKeyExchangeStateMachine machine = default(ClientHandshake.SendServerKeyExchangeStateMachine);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start<ClientHandshake.SendServerKeyExchangeStateMachine>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Same start pattern with no arguments; all work happens in
		/// SendEcdhKeyExchangeStateMachine against the owner's fields.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.SendEcdhKeyExchangeStateMachine))]
		private global::System.Threading.Tasks.Task SendEcdhKeyExchangeAsync() {
			ClientHandshake.SendEcdhKeyExchangeStateMachine machine = default(ClientHandshake.SendEcdhKeyExchangeStateMachine);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start<ClientHandshake.SendEcdhKeyExchangeStateMachine>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Same start pattern with no arguments; the alert details, if any, come from the owner's
		/// fields.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.AlertSendState))]
		private global::System.Threading.Tasks.Task SendAlertAsync() {
			ClientHandshake.AlertSendState machine = default(ClientHandshake.AlertSendState);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start<ClientHandshake.AlertSendState>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Same start pattern with no arguments.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.SendClientKeyExchangeStateMachine))]
		private global::System.Threading.Tasks.Task SendClientKeyExchangeAsync() {
			ClientHandshake.SendClientKeyExchangeStateMachine machine = default(ClientHandshake.SendClientKeyExchangeStateMachine);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start<ClientHandshake.SendClientKeyExchangeStateMachine>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Same start pattern; this struct names its state field StateIndex, but -1 still marks not
		/// yet started.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.EcdhClientKeyExchangeSender))]
		private global::System.Threading.Tasks.Task SendEcdhClientKeyExchangeAsync() {
			ClientHandshake.EcdhClientKeyExchangeSender machine = default(ClientHandshake.EcdhClientKeyExchangeSender);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.StateIndex = -1;
			machine.Builder.Start<ClientHandshake.EcdhClientKeyExchangeSender>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Same start pattern with StateIndex as the state field and no arguments.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.DhClientKeyExchangeSender))]
		private global::System.Threading.Tasks.Task SendDhClientKeyExchangeAsync() {
			ClientHandshake.DhClientKeyExchangeSender machine = default(ClientHandshake.DhClientKeyExchangeSender);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.StateIndex = -1;
			machine.Builder.Start<ClientHandshake.DhClientKeyExchangeSender>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Same start pattern with StateIndex and no arguments.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.CertificateVerifyBuilder))]
		private global::System.Threading.Tasks.Task SendCertificateVerifyAsync() {
			ClientHandshake.CertificateVerifyBuilder machine = default(ClientHandshake.CertificateVerifyBuilder);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.StateIndex = -1;
			machine.Builder.Start<ClientHandshake.CertificateVerifyBuilder>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Same start pattern with StateIndex and no arguments.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.CertificateVerifyLegacyBuilder))]
		private global::System.Threading.Tasks.Task SendCertificateVerifyLegacyAsync() {
			ClientHandshake.CertificateVerifyLegacyBuilder machine = default(ClientHandshake.CertificateVerifyLegacyBuilder);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.StateIndex = -1;
			machine.Builder.Start<ClientHandshake.CertificateVerifyLegacyBuilder>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// The struct's fields keep their names as they stand: _p9j is the builder, _IVG the owner,
		/// _8lc, _o0h and _Rdb carry state, data and isServer, and _kSE is the state, started at
		/// -1.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.ComputeFinishedAsyncState))]
		private global::System.Threading.Tasks.Task<byte[]> ComputeFinishedAsync(HandshakeState state, byte[] data, bool isServer) {
			ClientHandshake.ComputeFinishedAsyncState machine = default(ClientHandshake.ComputeFinishedAsyncState);
			machine._p9j = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder<byte[]>.Create();
			machine._IVG = this;
			machine._8lc = state;
			machine._o0h = data;
			machine._Rdb = isServer;
			machine._kSE = -1;
			machine._p9j.Start<ClientHandshake.ComputeFinishedAsyncState>(ref machine);
			return machine._p9j.Task;
		}

		/// <summary>
		/// Two-stage digest done twice, once with MD5 and once with SHA1, and joined by
		/// TlsConstants._tiB. The shared buffer holds handshakeMessages, then sender only when it
		/// is non-null, then masterSecret, in that order.
		/// </summary>
		private byte[] ComputeBinder(byte[] sender, byte[] masterSecret, byte[] handshakeMessages) {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer._IhC(handshakeMessages);
			if (sender != null) {
				buffer._IhC(sender);
			}
			buffer._IhC(masterSecret);
			// Inner MD5 digest: the buffer contents followed by CipherSuite._WYB. FinalizeHash
			// must be taken before FinishOperation, because the same object is then reused for the
			// outer digest.
			CryptoProvider md5 = new CryptoProvider();
			md5.SetAlgorithm("MD5");
			md5.AppendData(buffer._9RC(), false);
			md5.AppendData(CipherSuite._WYB, true);
			byte[] inner = md5.FinalizeHash();
			md5.FinishOperation();
			// Outer MD5 digest: masterSecret, then CipherSuite._jDD, then the inner digest; its
			// FinalizeHash is deferred to the return statement.
			md5.AppendData(masterSecret, false);
			md5.AppendData(CipherSuite._jDD, false);
			md5.AppendData(inner, true);
			// The SHA1 half repeats the MD5 steps on the same buffer contents, with
			// CipherSuite._0CD and _nO in place of the MD5 constants.
			CryptoProvider sha1 = new CryptoProvider();
			sha1.SetAlgorithm("SHA1");
			sha1.AppendData(buffer._9RC(), false);
			sha1.AppendData(CipherSuite._0CD, true);
			inner = sha1.FinalizeHash();
			sha1.FinishOperation();
			sha1.AppendData(masterSecret, false);
			sha1.AppendData(CipherSuite._nO, false);
			sha1.AppendData(inner, true);
			return TlsConstants._tiB(md5.FinalizeHash(), sha1.FinalizeHash());
		}

		/// <summary>
		/// Same start pattern; the pre-master secret array is stored on the struct by reference,
		/// not copied.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.MasterSecretState))]
		private global::System.Threading.Tasks.Task ProcessPreMasterSecretAsync(byte[] preMasterSecret) {
			ClientHandshake.MasterSecretState machine = default(ClientHandshake.MasterSecretState);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.preMasterSecret = preMasterSecret;
			machine.State = -1;
			machine.Builder.Start<ClientHandshake.MasterSecretState>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Same start pattern; returns the derived bytes computed from secret.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.MasterSecretDerivation))]
		private global::System.Threading.Tasks.Task<byte[]> DeriveMasterSecretAsync(byte[] secret) {
			ClientHandshake.MasterSecretDerivation machine = default(ClientHandshake.MasterSecretDerivation);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder<byte[]>.Create();
			machine.Owner = this;
			machine.Secret = secret;
			machine.State = -1;
			machine.Builder.Start<ClientHandshake.MasterSecretDerivation>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Same start pattern; returns the derived bytes computed from secret.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.KeyBlockDerivation))]
		private global::System.Threading.Tasks.Task<byte[]> DeriveKeyBlockAsync(byte[] secret) {
			ClientHandshake.KeyBlockDerivation machine = default(ClientHandshake.KeyBlockDerivation);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder<byte[]>.Create();
			machine.Owner = this;
			machine.Secret = secret;
			machine.State = -1;
			machine.Builder.Start<ClientHandshake.KeyBlockDerivation>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Same start pattern; resolves to a HandshakeState.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.ResumeSessionMachine))]
		private global::System.Threading.Tasks.Task<HandshakeState> ResumeSessionAsync() {
			ClientHandshake.ResumeSessionMachine machine = default(ClientHandshake.ResumeSessionMachine);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder<HandshakeState>.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start<ClientHandshake.ResumeSessionMachine>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Same start pattern; context is the HandshakeState the expansion works on.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.KeyExpansionState))]
		private global::System.Threading.Tasks.Task ExpandKeysAsync(HandshakeState context) {
			ClientHandshake.KeyExpansionState machine = default(ClientHandshake.KeyExpansionState);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Context = context;
			machine.State = -1;
			machine.Builder.Start<ClientHandshake.KeyExpansionState>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// The version is allowed when its own flag is set: KeyExchangeMask needs the signature
		/// flag, and 769, 770 and 771 need the hash, key-exchange and cipher flags in turn. With
		/// the AEAD flag any version accepted by HandshakeState._xpB also passes, and so does 771.
		/// For example, 771 with only the AEAD flag set is allowed here, while IsVersionEnabled
		/// rejects it.
		/// </summary>
		private bool IsVersionAllowed(short version) {
			if (version == KeyExchangeMask && HasSignatureFlag()) {
				return true;
			}
			if (version == 769 && HasHashFlag()) {
				return true;
			}
			if (version == 770 && HasKeyExchangeFlag()) {
				return true;
			}
			if (version == 771 && HasCipherFlag()) {
				return true;
			}
			return HasAeadFlag() && (HandshakeState._xpB(version) || version == 771);
		}

		/// <summary>
		/// Stricter than IsVersionAllowed: each version passes only through its own flag, and 772
		/// is the sole value the AEAD flag admits. Anything else, including values _xpB would
		/// accept, returns false.
		/// </summary>
		private bool IsVersionEnabled(short version) {
			if (version == KeyExchangeMask && HasSignatureFlag()) {
				return true;
			}
			if (version == 769 && HasHashFlag()) {
				return true;
			}
			if (version == 770 && HasKeyExchangeFlag()) {
				return true;
			}
			if (version == 771 && HasCipherFlag()) {
				return true;
			}
			if (version == 772 && HasAeadFlag()) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same start pattern; target and host are carried into the struct and the result is a
		/// string.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.LoadCertificateStateMachine))]
		private global::System.Threading.Tasks.Task<string> LoadCertificateAsync(Certificate2 target, string host) {
			ClientHandshake.LoadCertificateStateMachine machine = default(ClientHandshake.LoadCertificateStateMachine);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder<string>.Create();
			machine.Owner = this;
			machine.Target = target;
			machine.Host = host;
			machine.State = -1;
			machine.Builder.Start<ClientHandshake.LoadCertificateStateMachine>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Same start pattern; the peer certificate and the certificate list go in, and the result
		/// is a bool.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.VerifyCertificateStateMachine))]
		private global::System.Threading.Tasks.Task<bool> VerifyCertificateAsync(Certificate2 peerCertificate, Common.ObjectList certificates) {
			ClientHandshake.VerifyCertificateStateMachine machine = default(ClientHandshake.VerifyCertificateStateMachine);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder<bool>.Create();
			machine.Owner = this;
			machine.PeerCertificate = peerCertificate;
			machine.Certificates = certificates;
			machine.State = -1;
			machine.Builder.Start<ClientHandshake.VerifyCertificateStateMachine>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// The MAC covers the whole of data, from offset 0 through data.Length, uses the protection
		/// in securityParameters._3Nj, and is added to output after whatever it already holds.
		/// </summary>
		private void AppendMac(byte[] data, ByteBuffer2 output, long sequence, byte contentType) {
			byte[] mac = ComputeMac(securityParameters._3Nj, data, 0, data.Length, sequence, contentType);
			output._IhC(mac);
		}

		/// <summary>
		/// securityParameters._TNC() picks the layout; when it returns false the SSL3 form is used,
		/// which omits the version field.
		/// </summary>
		private byte[] ComputeMac(RecordProtection protection, byte[] data, int offset, int count, long sequence, byte contentType) {
			if (securityParameters._TNC()) {
				return ComputeTlsMac(protection, data, offset, count, sequence, contentType);
			}
			return ComputeSsl3Mac(protection, data, offset, count, sequence, contentType);
		}

		/// <summary>
		/// 13 is the size of the fields written ahead of the data: 8 bytes of sequence, 1 of
		/// content type, 2 of version and 2 of length, the same widths the SSL3 path counts plus
		/// the version. The keyed digest itself is left to CipherState._vdE.
		/// </summary>
		private byte[] ComputeTlsMac(RecordProtection protection, byte[] data, int offset, int count, long sequence, byte contentType) {
			ByteBuffer2 header = new ByteBuffer2(13 + count);
			header._0HC(sequence);
			header._UMc(contentType);
			header._4sE(securityParameters._4fG);
			header._AeF(count);
			header._NuA(data, offset, count);
			return protection.CipherState._vdE(header._9RC());
		}

		/// <summary>
		/// Inner input is the secret, the first pad, then sequence (8), type (1), length (2) and
		/// data; the capacity adds these same sizes. The outer digest hashes the secret,
		/// suite._Vaf() and the inner digest, all with the hash named by suite._EtB().
		/// </summary>
		private byte[] ComputeSsl3Mac(RecordProtection protection, byte[] data, int offset, int count, long sequence, byte contentType) {
			CipherSuite suite = protection.CipherState;
			byte[] secret = suite._D6c();
			byte[] pad = suite._xFF();
			ByteBuffer2 buffer = new ByteBuffer2(secret.Length + 8 + 1 + 2 + count + pad.Length);
			buffer._IhC(secret);
			buffer._IhC(pad);
			buffer._0HC(sequence);
			buffer._UMc(contentType);
			buffer._AeF(count);
			buffer._NuA(data, offset, count);
			string hashName = suite._EtB();
			byte[] innerHash = CryptoProvider.ComputeHash(hashName, buffer._9RC());
			byte[] outer = TlsConstants._bB(secret, suite._Vaf(), innerHash);
			return CryptoProvider.ComputeHash(hashName, outer);
		}

		/// <summary>
		/// Same start pattern; stores the signature, the key source buffer, the hash name and
		/// whether the signature came from the server.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.VerifyKeyExchangeStateMachine))]
		private global::System.Threading.Tasks.Task VerifyKeyExchangeAsync(byte[] signature, ByteBuffer2 keyProvider, string hashName, bool isServerSignature) {
			ClientHandshake.VerifyKeyExchangeStateMachine machine = default(ClientHandshake.VerifyKeyExchangeStateMachine);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.signature = signature;
			machine.keyProvider = keyProvider;
			machine.hashName = hashName;
			machine.isServerSignature = isServerSignature;
			machine.State = -1;
			machine.Builder.Start<ClientHandshake.VerifyKeyExchangeStateMachine>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// The signed input is handshakeState._a5h, then _D5g, then the parameters, joined by
		/// TlsConstants._bB in that order; changing the order changes the signature.
		/// </summary>
		private byte[] SignKeyExchangeParams(byte[] parameters, string hashName) {
			byte[] data = TlsConstants._bB(handshakeState._a5h, handshakeState._D5g, parameters);
			return handshakeState._pjB(data, hashName, false);
		}

		/// <summary>
		/// Returns an empty string for a null certificate; otherwise key algorithm, underscore,
		/// upper-cased hash and an optional _PSS suffix. For example, a key algorithm name of RSA
		/// with sha256 and usePss gives RSA_SHA256_PSS.
		/// </summary>
		private string GetSignatureAlgorithmName(Certificate2 certificate, string hashName, bool usePss) {
			if (certificate == null) {
				return "";
			}
			return certificate.GetKeyAlgorithmName() + "_" + hashName.ToUpper(global::System.Globalization.CultureInfo.InvariantCulture) + (usePss ? "_PSS" : "");
		}

		/// <summary>
		/// The random bytes come from CryptoProvider with WritingState as its argument.
		/// </summary>
		private byte[] GenerateRandom() {
			return CryptoProvider.GenerateRandomBytes(WritingState);
		}

		/// <summary>
		/// Overwrites the array in place so callers holding the same reference also see zeros; a
		/// null array throws NullReferenceException.
		/// </summary>
		private void ClearBytes(byte[] data) {
			for (int i = 0; i < data.Length; i++) {
				data[i] = 0;
			}
		}

		/// <summary>
		/// Does nothing when no certificateProvider is set, so sessions are kept only when one
		/// exists.
		/// </summary>
		private void StoreSession(ChangeCipherSpecMessage session) {
			if (certificateProvider != null) {
				certificateProvider._h8A(session);
			}
		}

		/// <summary>
		/// Returns null both when no certificateProvider is set and whenever the provider's _cZf
		/// returns null.
		/// </summary>
		private ChangeCipherSpecMessage FindSession(byte[] sessionId) {
			if (certificateProvider != null) {
				return certificateProvider._cZf(sessionId);
			}
			return null;
		}

		/// <summary>
		/// Checks flags from newest to oldest. The AEAD flag maps to 771, not 772, and the
		/// signature flag is not consulted, so a setup with only that flag throws.
		/// </summary>
		private short GetHighestEnabledVersion() {
			if (HasCipherFlag() || HasAeadFlag()) {
				return 771;
			}
			if (HasKeyExchangeFlag()) {
				return 770;
			}
			if (HasHashFlag()) {
				return 769;
			}
			throw new MailException(ErrorProtocolVersion, "No supported protocol versions enabled");
		}

		/// <summary>
		/// Checks flags from oldest to newest, the mirror of GetHighestEnabledVersion, with the
		/// same 771 result for AEAD and the same throw when none of the four flags is set.
		/// </summary>
		private short GetLowestEnabledVersion() {
			if (HasHashFlag()) {
				return 769;
			}
			if (HasKeyExchangeFlag()) {
				return 770;
			}
			if (HasCipherFlag() || HasAeadFlag()) {
				return 771;
			}
			throw new MailException(ErrorProtocolVersion, "No supported protocol versions enabled");
		}

		/// <summary>
		/// Any value other than 768 to 772 yields the fixed unknown-version text rather than
		/// throwing.
		/// </summary>
		private string VersionName(short version) {
			int value = version;
			switch (value) {
			case 768:
				return "SSL3.0";
			case 769:
				return "TLS1.0";
			case 770:
				return "TLS1.1";
			case 771:
				return "TLS1.2";
			case 772:
				return "TLS1.3";
			default:
				return "Unknown SSL/TLS version";
			}
		}

		/// <summary>
		/// Same start pattern with odd field names: _MEG is the builder, _CHj the owner, _x1G the
		/// requested version, _Pyc the state.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.SelectVersionAsyncState))]
		private global::System.Threading.Tasks.Task<short> SelectVersionAsync(short version) {
			ClientHandshake.SelectVersionAsyncState machine = default(ClientHandshake.SelectVersionAsyncState);
			machine._MEG = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder<short>.Create();
			machine._CHj = this;
			machine._x1G = version;
			machine._Pyc = -1;
			machine._MEG.Start<ClientHandshake.SelectVersionAsyncState>(ref machine);
			return machine._MEG.Task;
		}

		/// <summary>
		/// Same start pattern: _2JD builder, _d0F owner, _cmj the ClientHello, _lgC the option
		/// flag, _P2b the state.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.NegotiateVersionAsyncState))]
		private global::System.Threading.Tasks.Task<short> NegotiateProtocolVersionAsync(ClientHello hello, bool option) {
			ClientHandshake.NegotiateVersionAsyncState machine = default(ClientHandshake.NegotiateVersionAsyncState);
			machine._2JD = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder<short>.Create();
			machine._d0F = this;
			machine._cmj = hello;
			machine._lgC = option;
			machine._P2b = -1;
			machine._2JD.Start<ClientHandshake.NegotiateVersionAsyncState>(ref machine);
			return machine._2JD.Task;
		}

		/// <summary>
		/// All three must hold: peer certificate checking is on, an applicationHandler exists, and
		/// its _E9E() returns true.
		/// </summary>
		private bool CanResumeSession() {
			return checkPeerCertificate && applicationHandler != null && applicationHandler._E9E();
		}

		/// <summary>
		/// Sets up a 772 HandshakeState with the handler's cipher suite, sizes sendHash to
		/// suite._uQi() bytes before the request is built, and replaces it with the computed binder
		/// afterward.
		/// </summary>
		private async global::System.Threading.Tasks.Task PrepareResumptionAsync() {
			try {
				HandshakeState resumed = new HandshakeState();
				resumed._4fG = 772;
				resumed._fqf.SetCipherSuite(applicationHandler._NeB());
				resumed._kDd();
				CipherSuite suite = resumed._fqf.CipherState;
				sendHash = new byte[suite._uQi()];
				// sequenceNumber is taken from the handler before BuildRequestAsync runs, so the
				// request is built with that value.
				sequenceNumber = applicationHandler._4Ug();
				ByteBuffer2 request = await BuildRequestAsync().ConfigureAwait(false);
				TrimPadding(request);
				// The binder is computed over the padding-trimmed request bytes, with the
				// handler's _dGB() and _BiC() passed as client and server secrets.
				byte[] binder = await ComputePskBinderAsync(request._9RC(), suite, applicationHandler._dGB(), applicationHandler._BiC()).ConfigureAwait(false);
				sendHash = binder;
				// The write keys are set only after the binder succeeds; a failure earlier leaves
				// them as they were.
				serverWriteKey = applicationHandler._BiC();
				clientWriteKey = applicationHandler._dGB();
			} catch (global::System.Exception ex) {
				throw new MailException(ex);
			}
		}

		/// <summary>
		/// Same start pattern; the hello bytes, cipher suite and both secrets are held on the
		/// struct until it completes.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.CalcPskBinderAsyncState))]
		private global::System.Threading.Tasks.Task<byte[]> ComputePskBinderAsync(byte[] helloBytes, CipherSuite suite, byte[] clientSecret, byte[] serverSecret) {
			ClientHandshake.CalcPskBinderAsyncState machine = default(ClientHandshake.CalcPskBinderAsyncState);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder<byte[]>.Create();
			machine.Owner = this;
			machine.HelloBytes = helloBytes;
			machine.Suite = suite;
			machine.ClientSecret = clientSecret;
			machine.ServerSecret = serverSecret;
			machine.State = -1;
			machine.Builder.Start<ClientHandshake.CalcPskBinderAsyncState>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Same start pattern; selectedIndex is an array reference, so anything the machine writes
		/// into it is visible to the caller after the await.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.PskSelectionStateMachine))]
		private global::System.Threading.Tasks.Task<SessionTicketKey> SelectPskAsync(byte[] extensionData, byte[] psk, int[] selectedIndex) {
			ClientHandshake.PskSelectionStateMachine machine = default(ClientHandshake.PskSelectionStateMachine);
			machine._builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder<SessionTicketKey>.Create();
			machine._client = this;
			machine._extensionData = extensionData;
			machine._psk = psk;
			machine._selectedIndex = selectedIndex;
			machine._state = -1;
			machine._builder.Start<ClientHandshake.PskSelectionStateMachine>(ref machine);
			return machine._builder.Task;
		}

		/// <summary>
		/// Appends one line per call to the file at trustedCaPath, creating it first when absent.
		/// Each line is the label, the _uxe text of clientRandom and of secret, separated by single
		/// spaces and ending in a newline.
		/// </summary>
		private void WriteKeyLog(string label, byte[] clientRandom, byte[] secret) {
			if (!global::System.IO.File.Exists(trustedCaPath)) {
				global::System.IO.File.Create(trustedCaPath).Close();
			}
			// FileShare.ReadWrite lets other readers and writers keep the file open while this
			// line is appended.
			global::System.IO.FileStream stream = global::System.IO.File.Open(trustedCaPath, global::System.IO.FileMode.Append, global::System.IO.FileAccess.Write, global::System.IO.FileShare.ReadWrite);
			byte[] line = StringUtil.EncodeLabel(label + " " + StringUtil._uxe(clientRandom) + " " + StringUtil._uxe(secret) + "\n");
			stream.Write(line, 0, line.Length);
			stream.Close();
		}

		/// <summary>
		/// Same start pattern; only the host string is carried in.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.WriteMarkerAsyncState))]
		internal global::System.Threading.Tasks.Task StartHandshakeAsync(string host) {
			ClientHandshake.WriteMarkerAsyncState machine = default(ClientHandshake.WriteMarkerAsyncState);
			machine._w4D = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine._5oG = this;
			machine._cnB = host;
			machine._R2g = -1;
			machine._w4D.Start<ClientHandshake.WriteMarkerAsyncState>(ref machine);
			return machine._w4D.Task;
		}

		/// <summary>
		/// Same start pattern; the label and payload are stored on the struct as given.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.HexDumpStateMachine))]
		internal global::System.Threading.Tasks.Task DeriveSecretAsync(string label, byte[] payload) {
			ClientHandshake.HexDumpStateMachine machine = default(ClientHandshake.HexDumpStateMachine);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Label = label;
			machine.Payload = payload;
			machine.State = -1;
			machine.Builder.Start<ClientHandshake.HexDumpStateMachine>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Same start pattern; outgoing tells the machine the direction of the record.
		/// </summary>
		[global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClientHandshake.LogRecordMachine))]
		internal global::System.Threading.Tasks.Task ProcessRecordAsync(ByteBuffer2 record, ByteBuffer2 decrypted, bool outgoing) {
			ClientHandshake.LogRecordMachine machine = default(ClientHandshake.LogRecordMachine);
			machine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Record = record;
			machine.Decrypted = decrypted;
			machine.Outgoing = outgoing;
			machine.State = -1;
			machine.Builder.Start<ClientHandshake.LogRecordMachine>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Null or empty returns false. A string IPAddress.Parse accepts, such as a dotted IPv4 or
		/// IPv6 literal, also returns false; anything that makes Parse throw, such as localhost, is
		/// taken as a host name.
		/// </summary>
		internal static bool IsHostName(string host) {
			if (host == null || host.Length == 0) {
				return false;
			}
			try {
				global::System.Net.IPAddress.Parse(host);
				return false;
			} catch {
				return true;
			}
		}

		/// <summary>
		/// Each comma entry must split into exactly hash-signature; names are trimmed and
		/// lower-cased. Unknown names or wrong part counts are skipped silently, unlike
		/// ValidateTls12SignatureAlgorithms, which throws.
		/// </summary>
		internal static byte[] ParseSignatureAlgorithms(string value) {
			string[] entries = StringUtil._F2g(value, ",", true, true);
			ByteBuffer buffer = new ByteBuffer();
			for (int i = 0; i < entries.Length; i++) {
				string[] parts = StringUtil._F2g(entries[i], "-", true, true);
				if (parts.Length == 2) {
					int hashCode = -1;
					int signatureCode = -1;
					string hash = parts[0].Trim().ToLower(global::System.Globalization.CultureInfo.InvariantCulture);
					string signature = parts[1].Trim().ToLower(global::System.Globalization.CultureInfo.InvariantCulture);
					if (hash.Equals("none")) {
						hashCode = 0;
					} else if (hash.Equals("md5")) {
						hashCode = 1;
					} else if (hash.Equals("sha1")) {
						hashCode = 2;
					} else if (hash.Equals("sha224")) {
						hashCode = 3;
					} else if (hash.Equals("sha256")) {
						hashCode = 4;
					} else if (hash.Equals("sha384")) {
						hashCode = 5;
					} else if (hash.Equals("sha512")) {
						hashCode = 6;
					} else if (hash.Equals("all")) {
						hashCode = 255;
					}
					if (signature.Equals("anonymous")) {
						signatureCode = 0;
					} else if (signature.Equals("rsa")) {
						signatureCode = 1;
					} else if (signature.Equals("dsa")) {
						signatureCode = 2;
					} else if (signature.Equals("ecdsa")) {
						signatureCode = 3;
					} else if (signature.Equals("all")) {
						signatureCode = 255;
					}
					// Two bytes per accepted entry, hash code first. For example, "sha256-rsa,
					// sha1-ecdsa" yields 4,1,2,3, and "all-all" yields 255,255.
					if (hashCode >= 0 && signatureCode >= 0) {
						buffer.AppendBytes(new byte[]
						{
							(byte)hashCode,
							(byte)signatureCode
						});
					}
				}
			}
			return buffer.ToArray();
		}

		/// <summary>
		/// The hash code is the high byte of the scheme. For example, 1025 is 0x0401, giving 4 and
		/// SHA256; 0 and values above 6 give an empty string. The codes match those
		/// ParseSignatureAlgorithms writes.
		/// </summary>
		internal static string GetHashName(int scheme) {
			int hash = (scheme & 65280) >> 8;
			if (hash == 0) {
				return "";
			}
			if (hash == 1) {
				return "MD5";
			}
			if (hash == 2) {
				return "SHA1";
			}
			if (hash == 3) {
				return "SHA224";
			}
			if (hash == 4) {
				return "SHA256";
			}
			if (hash == 5) {
				return "SHA384";
			}
			if (hash == 6) {
				return "SHA512";
			}
			return "";
		}

		/// <summary>
		/// Names are separated by a semicolon plus CRLF and four spaces; an empty array yields only
		/// the heading line, and a null array throws.
		/// </summary>
		internal static string DescribeCipherSuites(int[] suites) {
			Common.TextBuilder builder = new Common.TextBuilder();
			builder.AppendString("Cipher Suites:\r\n    ");
			for (int i = 0; i < suites.Length; i++) {
				if (i > 0) {
					builder.AppendString(";\r\n    ");
				}
				builder.AppendString(CipherSuite._1uF(suites[i]));
			}
			return builder.ToText();
		}

		/// <summary>
		/// 772 has no case of its own: it reaches default and prints TLS1.3 only if
		/// HandshakeState._xpB accepts the low 16 bits, or else the Unknown text with the number.
		/// </summary>
		internal static string DescribeSelectedVersion(int version) {
			Common.TextBuilder builder = new Common.TextBuilder();
			builder.AppendString("Selected TLS Version: ");
			switch (version) {
			case 771:
				builder.AppendString("TLS1.2");
				break;
			case 770:
				builder.AppendString("TLS1.1");
				break;
			case 769:
				builder.AppendString("TLS1.0");
				break;
			case 768:
				builder.AppendString("SSL3.0");
				break;
			default:
				if (HandshakeState._xpB((short)(version & 65535))) {
					builder.AppendString("TLS1.3");
				} else {
					builder.AppendString("Unknown (" + version.ToString() + ")");
				}
				break;
			}
			return builder.ToText();
		}

		/// <summary>
		/// Lists versions newest first, each followed by a space except SSL3.0; with no flags set
		/// only the heading text is returned.
		/// </summary>
		internal string DescribeEnabledVersions() {
			Common.TextBuilder builder = new Common.TextBuilder();
			builder.AppendString("Enabling TLS versions: ");
			if (HasAeadFlag()) {
				builder.AppendString("TLS1.3 ");
			}
			if (HasCipherFlag()) {
				builder.AppendString("TLS1.2 ");
			}
			if (HasKeyExchangeFlag()) {
				builder.AppendString("TLS1.1 ");
			}
			if (HasHashFlag()) {
				builder.AppendString("TLS1.0 ");
			}
			if (HasSignatureFlag()) {
				builder.AppendString("SSL3.0");
			}
			return builder.ToText();
		}

		/// <summary>
		/// Plain membership test over four fixed codes plus the value of WaitingState.
		/// </summary>
		public static bool IsEcdheGroup(int group) {
			return group == 23 || group == 24 || group == 25 || group == 29 || group == WaitingState;
		}

		/// <summary>
		/// Plain membership test over three fixed codes.
		/// </summary>
		public static bool IsMlKemGroup(int group) {
			return group == 512 || group == 513 || group == 514;
		}

		/// <summary>
		/// Plain membership test over three fixed codes.
		/// </summary>
		public static bool IsHybridGroup(int group) {
			return group == 4588 || group == 4587 || group == 4589;
		}

		/// <summary>
		/// Null or blank input returns an empty string. Otherwise every comma entry must be exactly
		/// hash-signature drawn from the same names ParseSignatureAlgorithms knows; the first bad
		/// entry throws MailException 202, and on success the trimmed value is returned.
		/// </summary>
		public static string ValidateTls12SignatureAlgorithms(string value) {
			if (value == null) {
				return "";
			}
			value = value.Trim();
			if (value.Length == 0) {
				return "";
			}
			string[] entries = StringUtil._F2g(value, ",", true, false);
			for (int i = 0; i < entries.Length; i++) {
				string[] parts = StringUtil._F2g(entries[i], "-", true, false);
				if (parts.Length == 2) {
					string hash = parts[0].Trim().ToLower(global::System.Globalization.CultureInfo.InvariantCulture);
					string signature = parts[1].Trim().ToLower(global::System.Globalization.CultureInfo.InvariantCulture);
					if (!hash.Equals("none") && !hash.Equals("md5") && !hash.Equals("sha1") && !hash.Equals("sha224") && !hash.Equals("sha256") && !hash.Equals("sha384") && !hash.Equals("sha512") && !hash.Equals("all") || !signature.Equals("anonymous") && !signature.Equals("rsa") && !signature.Equals("dsa") && !signature.Equals("ecdsa") && !signature.Equals("all")) {
						throw new MailException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[i] + "'.");
					}
					continue;
				}
				throw new MailException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[i] + "'.");
			}
			return value;
		}

		/// <summary>
		/// Null or blank input returns an empty string; each comma entry must be found in
		/// DefaultSignatureSchemes, or MailException 202 names the first entry that is not.
		/// </summary>
		public static string ValidateTls13SignatureAlgorithms(string value) {
			if (value == null) {
				return "";
			}
			value = value.Trim();
			if (value.Length == 0) {
				return "";
			}
			string[] entries = StringUtil._F2g(value, ",", true, false);
			for (int i = 0; i < entries.Length; i++) {
				if (!ClientHandshake.DefaultSignatureSchemes.Contains(entries[i])) {
					throw new MailException(202, "Invalid TLS13SignatureAlgorithms value '" + entries[i] + "'.");
				}
			}
			return value;
		}

		/// <summary>
		/// allowAll chooses AllNamedGroups over DefaultNamedGroups. Both are strings, so Contains
		/// is a substring test: an entry passes if its text appears anywhere inside the chosen
		/// list.
		/// </summary>
		public static string ValidateSupportedGroups(string value, bool allowAll) {
			if (value == null) {
				return "";
			}
			value = value.Trim();
			if (value.Length == 0) {
				return "";
			}
			string[] entries = StringUtil._F2g(value, ",", true, false);
			string allowed = allowAll ? ClientHandshake.AllNamedGroups : ClientHandshake.DefaultNamedGroups;
			for (int i = 0; i < entries.Length; i++) {
				if (!allowed.Contains(entries[i])) {
					throw new MailException(202, "Invalid TLSSupportedGroups value '" + entries[i] + "'.");
				}
			}
			return value;
		}

		public static int[] defaultCodes = new int[1];

		[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto)]
		private partial struct CalcPskBinderAsyncState : global::System.Runtime.CompilerServices.IAsyncStateMachine {
			/// <summary>
			/// State starts at -1, set by ComputePskBinderAsync. Owner and the four argument fields
			/// carry its inputs across awaits, and awaiter holds the pending await while the
			/// machine is suspended.
			/// </summary>
			public int State;
			public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder<byte[]> Builder;
			public ClientHandshake Owner;
			public byte[] HelloBytes;
			public CipherSuite Suite;
			public byte[] ClientSecret;
			public byte[] ServerSecret;
			private global::System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
		}
	}
}
