/*
 * Drives elliptic-curve signing, verification, encryption, decryption and shared-secret derivation
 * for one component, keeping every setting, key, input and result in fields between calls. Each
 * public operation loads a key into the QiX wrapper, opens input and output through OpenStreams
 * (from a supplied stream, a file or an in-memory buffer), does its work, and closes through
 * CloseStreams. Results stay in hashValue, hashSignature, sharedSecret or outputData until read or
 * reset by QI. QiX forwards each call to whichever of jHG or jbk it wraps, and refuses some calls
 * for jHG.
 */
namespace ipc220B {
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;
	
	#pragma warning disable 1591

	/// <summary>
	/// Per-instance state for one operation at a time: setters store inputs, operation methods read
	/// them, and results stay in fields until QI clears them.
	/// </summary>
	internal sealed class QiS : jAQ {
		private QiX eccKey;
		private int hashAlgorithm;
		private int sharedSecretKdf;
		private bool useHex;
		private int encryptionAlgorithm;
		private int kdfHashAlgorithm;
		private int macAlgorithm;
		private int encryptionKeySize;
		private int hmacKeySize;
		private bool overwrite;
		private bool closeOutputStream;
		private bool useOldKeyDerivation;
		private bool useAesGcm;
		private bool aesGcmZeroIv;
		/// <summary>
		/// Total input size for progress; OpenStreams sets it to -1 when the size can't be read,
		/// which makes nd report percent as -1.
		/// </summary>
		private long inputLength = 0;
		private long bytesProcessed = 0;
		/// <summary>
		/// Applies only to caller-supplied streams; streams opened here from a file or buffer are
		/// always closed.
		/// </summary>
		private bool closeInputStream = true;
		private int signatureFormat;
		private Qip key = new Qip();
		private Qip signerKey = new Qip();
		private Qip recipientKey = new Qip();
		private jEW hashSignature = new jEW();
		private jEW hashValue = new jEW();
		private jEW sharedSecret = new jEW();
		private jEW eciesIv = new jEW();
		private jEW kdfName = new jEW();
		private jEW outputData = new jEW();
		private jEW outputFile = new jEW();
		/// <summary>
		/// Stays null unless the constructor's first argument is a Qvm, in which case FireError and
		/// progress reports are forwarded to it; otherwise they are dropped.
		/// </summary>
		private Qvm owner = null;
		private QEE inputStream = null;
		private QEE outputStream = null;
		/// <summary>
		/// Set by OpenStreams for each run and read by CloseStreams, so an operation closes only
		/// the streams it opened or was allowed to close.
		/// </summary>
		private bool closeOutput = false;
		private jEW inputFile = new jEW();
		private jEW inputData = new jEW();
		private jGH keyCertificate = null;
		private jGH signerCertificate = null;
		private bool closeInput = false;
		private jEW prependSecret = new jEW();
		private jEW appendSecret = new jEW();
		private jEW hmacKey = new jEW();
		private jEW tlsLabel = new jEW();
		private jEW tlsSeed = new jEW();
		private jEW cngKeyBuffer = new jEW();
		private jEW concatAlgorithmId = new jEW();
		private jEW concatPartyUInfo = new jEW();
		private jEW concatPartyVInfo = new jEW();
		private jEW concatSuppPubInfo = new jEW();
		private jEW concatSuppPrivInfo = new jEW();
		private jEW concatHashAlgorithm = new jEW();
		private jEW kdfOptionalInfo = new jEW();
		private jEW hmacOptionalInfo = new jEW();
		/// <summary>
		/// Byte-field setters are cleared first, then numeric defaults are set. OA(false) picks the
		/// default backend, and QI resets keys, inputs and remaining defaults.
		/// </summary>
		public QiS(object b, object q) : base(q) {
			if (b is Qvm) {
				owner = (Qvm)b;
			}
			
			appendSecret.a();
			prependSecret.a();
			hmacKey.a();
			tlsSeed.a();
			this.tlsLabel.a();
			concatAlgorithmId.a();
			concatPartyUInfo.a();
			concatPartyVInfo.a();
			concatSuppPubInfo.a();
			concatSuppPrivInfo.a();
			concatHashAlgorithm.a();
			signatureFormat = 0;
			encryptionKeySize = 256;
			this.hmacKeySize = 0;
			closeInputStream = true;
			closeOutputStream = true;
			useOldKeyDerivation = false;
			useAesGcm = false;
			aesGcmZeroIv = false;
			
			
			this.eccKey = new QiX(Qvj.T("ecdsa"));
			this.OA(false);
			
			QI();
		}
		
		//properties
		
		public byte[] Q() {
			return hashValue.H();
		}
		
		/// <summary>
		/// Supplying a hash directly clears every input source, so ComputeHashIfNeeded keeps this
		/// value and signs or verifies it unchanged.
		/// </summary>
		public void G(byte[] b) {
			this.inputStream = null;
			this.inputData.a();
			this.inputFile.a();
			
			this.hashValue.p(b);
		}
		
		public byte[] s() {
			return this.hashSignature.H();
		}
		
		public void O(byte[] b) {
			this.hashSignature.p(b);
		}
		
		public byte[] L() {
			return sharedSecret.H();
		}
		
		public int B() {
			return this.hashAlgorithm;
		}
		
		public void p(int b) {
			this.hashAlgorithm = b;
		}
		
		public int Y() {
			return this.encryptionAlgorithm;
		}
		
		public void M(int b) {
			this.encryptionAlgorithm = b;
		}
		
		public string r() {
			return kdfName.Q();
		}
		
		public void Y(string b) {
			this.kdfName.W(b);
		}
		
		public int W() {
			return this.macAlgorithm;
		}
		
		public void I(int b) {
			this.macAlgorithm = b;
		}
		
		public int p() {
			return this.kdfHashAlgorithm;
		}
		
		public void W(int b) {
			this.kdfHashAlgorithm = b;
		}
		
		public byte[] G() {
			return this.inputData.H();
		}
		
		/// <summary>
		/// Setting input data clears hashValue so the next sign or verify hashes this input rather
		/// than reusing an old hash.
		/// </summary>
		public void e(byte[] b) {
			this.hashValue.a();
			this.inputData.p(b);
		}
		
		public byte[] I() {
			return this.outputData.H();
		}
		
		public String O() {
			return this.inputFile.Q();
		}
		
		/// <summary>
		/// Like setting input data, a new input file clears any stored hash so it is recomputed.
		/// </summary>
		public void r(String b) {
			this.hashValue.a();
			this.inputFile.W(b);
		}
		
		public String U() {
			return this.outputFile.Q();
		}
		
		public void U(String b) {
			this.outputFile.W(b);
		}
		
		public bool Qm() {
			return this.overwrite;
		}
		
		public void d(bool b) {
			this.overwrite = b;
		}
		
		public void x(byte[] b) {
			this.eciesIv.p(b);
		}
		
		public byte[] QQ() {
			return this.eciesIv.H();
		}
		
		public void OG(int b) {
			this.eccKey.I(b);
		}

		public int QD() {
			return this.eccKey.I();
		}
		
		public bool Qs() {
			return this.useHex;
		}
		
		public void OO(bool b) {
			this.useHex = b;
		}
		
		public void On(int b) {
			this.sharedSecretKdf = b;
		}
		
		public int QL() {
			return this.sharedSecretKdf;
		}
		
		public void Op(string b) {
			this.SetBytesFromString(b, this.hmacKey);
		}
		
		/// <summary>
		/// Returns the HMAC key encoded with Qvj.p, which SetBytesFromString can decode back when
		/// the value is set again.
		/// </summary>
		public String Qh() {
			jEW hexKey = new jEW();
			Qvj.p(this.hmacKey.H(), this.hmacKey.N(), hexKey);
			return hexKey.Q();
		}
		
		/// <summary>
		/// Builds key material from text. When the first two characters pass Qvj.V, the whole
		/// string is decoded with Qvj.M into keyData and eccKey is reset. Otherwise keyData stays a
		/// fresh jbD. The loaded material is copied into key (with true) only when keyData.n is
		/// non-empty, and always into signerKey and recipientKey (with false).
		/// </summary>
		public void OJ(string b) {
			jEW keyText = new jEW();
			jbD keyData = new jbD();
			
			keyText.W(b);
			if (keyText.N() >= 2 && Qvj.V(keyText.QG(0)) && Qvj.V(keyText.QG(1))) {
				keyText.a();
				Qvj.M(b, keyText);
				keyData.a(keyText.H());
				this.eccKey.Q();
			}
			try {
				this.eccKey.O(keyData);
				if (keyData.n != null && keyData.n.Length != 0) {
					this.key.W(keyData, true);
				}
				this.signerKey.W(keyData, false);
				this.recipientKey.W(keyData, false);
			}
			catch (CryptographicException cx) {
				throw new jAv((Exception)cx);
			}
		}
		
		/// <summary>
		/// Exports the current eccKey in a form chosen by the two flags, then encodes those bytes
		/// in place with Qvj.p before returning them as text.
		/// </summary>
		public String G(bool b, bool q) {
			cngKeyBuffer.p(this.eccKey.d(b, q));
			Qvj.p(cngKeyBuffer.H(), cngKeyBuffer.N(), cngKeyBuffer);
			return cngKeyBuffer.Q();
		}
		
		public void OM(string b) {
			 this.SetBytesFromString(b, tlsSeed);
		}
		
		/// <summary>
		/// Key size in bits from the key type: jbD.oh gives a byte count that is multiplied by 8,
		/// so 32 bytes gives 256. Type 2 returns 521 instead.
		/// </summary>
		public int QC() {
			int b = jbD.oh(this.QD());
			return (this.QD() == 2 ? 521 : b * 8);
		}
		
		public void Oq(byte[] b) {
			concatAlgorithmId.p(b);
		}
		public void OC(string b) {
			this.SetBytesFromString(b, concatAlgorithmId);
		}
		
		public void Ot(byte[] b) {
			concatPartyUInfo.p(b);
		}
		
		public void OS(string b) {
			 this.SetBytesFromString(b, concatPartyUInfo);
		}
		
		public void OY(byte[] b) {
			concatPartyVInfo.p(b);
		}
		
		public void Ov(string b) {
			this.SetBytesFromString(b, concatPartyVInfo);
		}
		
		public void OI(byte[] b) {
			 concatSuppPubInfo.p(b);
		}
		
		public void Ol(string b) {
			this.SetBytesFromString(b, concatSuppPubInfo);
		}
		
		public void Ok(byte[] b) {
			concatSuppPrivInfo.p(b);
		}
		
		public void OW(string b) {
			this.SetBytesFromString(b, concatSuppPrivInfo);
		}
		
		public void Oe(string b) {
			this.SetBytesFromString(b, kdfOptionalInfo);
		}
		
		public void Or(string b) {
			this.SetBytesFromString(b, hmacOptionalInfo);
		}
		
		/// <summary>
		/// Decodes the text through SetBytesFromString and hands the bytes to eccKey; QiX ignores
		/// them unless the wrapped algorithm is a jbk.
		/// </summary>
		public void OU(string b) {
			jEW context = new jEW();
			this.SetBytesFromString(b, context);
			eccKey.H(context.H());
		}
		
		public void Od(bool b) {
			this.eccKey.a(b);
		}
		
		public bool Qt() {
			return this.eccKey.a();
		}
		
		public Qip QB() {
			return this.key;
		}
		
		public void Oh(Qip b) {
			this.key = b;
		}
		
		public Qip QY() {
			return this.signerKey;
		}
		
		public void OF(Qip b) {
			this.signerKey = b;
		}
		
		public Qip Qr() {
			return this.recipientKey;
		}
		
		public void Ox(Qip b) {
			this.recipientKey = b;
		}

		/// <summary>
		/// Switches backend only when the request differs from base.s(). After r(!b), a set jAQ.kvn
		/// leaves eccKey unchanged. Otherwise true builds eccKey from jvY.JJ("ecdsa", 4), wrapping
		/// a CryptographicException as jAv 101, and false builds it from Qvj.T("ecdsa"). Replacing
		/// eccKey discards any key loaded into the old one.
		/// </summary>
		public void OA(bool b) {
			if (base.s() != !b) {
				this.r(!b);
				if (jAQ.kvn) return;
				if (b) {
					try {
						this.eccKey = new QiX(jvY.JJ("ecdsa", 4));
					}
					catch (CryptographicException cx) {
						throw new jAv(101, cx.Message);
					}
				}
				else {
					this.eccKey = new QiX(Qvj.T("ecdsa"));
					return;
				}
			}
			else {
				return;
			}
		}

		public void Ob(bool b) {
			this.eccKey.N(b);
		}
		
		public bool QW() {
			return this.eccKey.N();
		}
		
		/// <summary>
		/// Named-setting dispatcher. For most names, b.H() true returns the current value as text;
		/// otherwise the value from b is stored and "" is returned. Some names are handled only in
		/// one direction. Names not matched fall through to base.wX.
		/// </summary>
		protected internal override string wX(jAT b) {
			if (b.B("CloseInputStreamAfterProcessing")) {
				if (b.H()) {
					return this.closeInputStream+"";
				}
				else {
					closeInputStream = b.Y();
				}
			}
			else if (b.B("CloseOutputStreamAfterProcessing")) {
				if (b.H()) return this.closeOutputStream+"";
				closeOutputStream = b.Y();
			}
			else if (b.H() && b.B("Curve")) {
				return GetCurveName();
			}
			else if (b.H() && b.B("KeySize")) {
				return this.QC().ToString();
			}
			else if (b.B("PrependSecret")) {
				if (b.H()) {
					return prependSecret.Q();
				}
				prependSecret.W(b.O());
			}
			else if (b.B("AppendSecret")) {
				if (b.H()) {
					return appendSecret.Q();
				}
				appendSecret.W(b.O());
			}
			else if (b.B("TLSLabel")) {
				if (b.H()) {
					return this.tlsLabel.Q();
				}
				this.tlsLabel.W(b.O());
			}
			else if (b.B("HMACKey")) {
				if (b.H()) {
					return Qh();
				}
				this.Op(b.N());
			}
			else if (b.B("TLSSeed") && !b.H()) {
				this.OM(b.N());
			}
			else if (b.B("HMACKey") && !b.H()) {
				this.Op(b.N());
			}
			else if (b.B("CNGECDSAKey")) {
				if (b.H()) {
					return G(false, false);
				}
				this.OJ(b.N());
			}
			else if (b.B("CNGECDHKey")) {
				if (b.H()) {
					return G(false, true);
				}
				this.OJ(b.N());
			}
			else if (b.B("UseFIPSCompliantAPI")) {
				if (b.H()) return base.wX(b);
				if (jAQ.kvn != b.Y()) {
					base.wX(b);
					this.eccKey = new QiX(Qvj.T("ecdsa"));
				}
			}
			else if (b.B("ConcatAlgorithmId") && !b.H()) {
				this.OC(b.N());
			}
			else if (b.B("ConcatPartyUInfo") && !b.H()) {
				this.OS(b.N());
			}
			else if (b.B("ConcatPartyVInfo") && !b.H()) {
				this.Ov(b.N());
			}
			else if (b.B("ConcatSuppPubInfo") && !b.H()) {
				this.Ol(b.N());
			}
			else if (b.B("ConcatSuppPrivInfo") && !b.H()) {
				this.OW(b.N());
			}
			else if (b.B("ConcatHashAlgorithm")) {
				if (b.H()) return concatHashAlgorithm.Q();
				concatHashAlgorithm.W(b.N());
			}
			else if (b.B("UseInternalSecurityAPI")) {
				// The setting is inverted when stored: OA receives !b.Y(), so true for
				// UseInternalSecurityAPI selects OA(false).
				if (b.H()) return kvv+"";
				this.OA(!b.Y());
			}
			else if (b.B("ECDSASignatureFormat")) {
				if (b.H()) {
					return signatureFormat+"";
				}
				this.signatureFormat = b.e();
			}
			else if (!b.H() && b.B("KDFOptionalInfo")) {
				Oe(b.N());
			}
			else if (!b.H() && b.B("HMACOptionalInfo")) {
				Or(b.N());
			}
			else if (b.B("StrictKeyValidation")) {
				if (b.H()) return this.QW()+"";
				this.Ob(b.Y());
			}
			else if (b.B("EncryptionKeySize")) {
				if (b.H()) return encryptionKeySize+"";
				encryptionKeySize = b.e();
			}
			else if (b.B("HMACKeySize")) {
				if (b.H()) return this.hmacKeySize+"";
				this.hmacKeySize = b.e();
			}
			else if (!b.H() && b.B("EdDSAContext")) {
				this.OU(b.N());
			}
			else if (b.B("useECIESOldKeyDerivation")) {
				if (b.H()) return useOldKeyDerivation+"";
				useOldKeyDerivation = b.Y();
			}
			else if (b.B("UseAESGCM")) {
				if (b.H()) return useAesGcm+"";
				useAesGcm = b.Y();
			}
			else if (b.B("AESGCMUseAllZeroIV")) {
				if (b.H()) return aesGcmZeroIv+"";
				aesGcmZeroIv = b.Y();
			}
			else {
				return base.wX(b);
			}
			return "";
		}
		

		
		public void Oz(string b) {
			int algorithm = this.ParseKeyAlgorithm(b);
			this.nG(algorithm);
		}
		
		/// <summary>
		/// Resets eccKey, sets key type b, then has eccKey produce key material with Q(true) and
		/// stores it in key with the private flag set. A CryptographicException is rethrown wrapped
		/// in jAv.
		/// </summary>
		public void nG(int b) {
			this.eccKey.Q();
			this.eccKey.I(b);
			try {
				jbD keyData = this.eccKey.Q(true);
				this.key.W(keyData, true);
			}
			catch (CryptographicException cx) {
				throw new jAv((Exception)cx);
			}
		}
		
		public void Qp() {
			QI();
		}
		
		/// <summary>
		/// Signs with the own key. Types 3 and 4 without the Qt option sign the raw input in one
		/// piece; every other case hashes the input if needed and signs the hash.
		/// </summary>
		public void Qk() {
			this.LoadKey();
			if (this.IsEdDsaWithoutPrehash()) {
				this.SignInputDirect();
			}
			else {
				this.ComputeHashIfNeeded();
				this.SignHash();
			}
		}
		
		/// <summary>
		/// Verifies with signerKey or its certificate, using the same choice between raw-input
		/// verification and hash verification as signing.
		/// </summary>
		public bool QG() {
			this.LoadSignerOrRecipientKey(false);
			if (this.IsEdDsaWithoutPrehash()) {
				return this.VerifyInputDirect();
			}
			else {
				this.ComputeHashIfNeeded();
				return this.VerifyHash();
			}
		}
		
		public void QJ() {
			this.EncryptData();
		}
		
		public void QF() {
			this.DecryptData();
		}
		
		/// <summary>
		/// Derives a shared secret from the own key and recipientKey's public data. With
		/// sharedSecretKdf 13 the concat fields and concatHashAlgorithm name are passed. Otherwise
		/// the kdf number goes through, with tlsLabel and tlsSeed replacing prependSecret and
		/// appendSecret when it is 12, and hmacKey always passed. The result is encoded in place
		/// when useHex is set.
		/// </summary>
		public void Qv() {
			this.CheckFipsAllowed(false);
			jbD keyData = new jbD();
			LoadKey();
			if (recipientKey.K()) {
				throw new jAv(102, "No recipientKey specified.");
			}
			recipientKey.x(ref keyData, false);
			byte[] secret = null;
			try {
				if (sharedSecretKdf == 13) {
					secret = eccKey.L(keyData, concatHashAlgorithm.Q(), concatAlgorithmId.H(), concatPartyUInfo.H(), concatPartyVInfo.H(), concatSuppPubInfo.H(), concatSuppPrivInfo.H());
				}
				else {
					secret = eccKey.L(keyData, sharedSecretKdf, sharedSecretKdf == 12 ? this.tlsLabel.H() : prependSecret.H(), sharedSecretKdf == 12 ? tlsSeed.H() : appendSecret.H(), hmacKey.H());
				}
			}
			catch (CryptographicException cx) {
				throw new jAv((Exception)cx);
			}
			sharedSecret.p(secret);
			if (useHex) {
				Qvj.p(sharedSecret.H(), sharedSecret.N(), sharedSecret);
			}
		}
		
		/// <summary>
		/// A supplied input stream replaces the file and data sources in OpenStreams and clears
		/// hashValue so it gets hashed.
		/// </summary>
		public void nO(QEE b) {
			hashValue.a();
			inputStream = b;
		}
		
		public void np(QEE b) {
			outputStream = b;
		}
		
		/// <summary>
		/// Any failure extracting key data from the certificate, including a failed cast to jbD,
		/// becomes jAv 121.
		/// </summary>
		public static jbD nM(jGH b) {
			try {
				jbD keyData = (jbD)jGv.e(b);
				return keyData;
			}
			catch (Exception) {
				throw new jAv(121, "The specified certificate is not suitable for this operation.");
			}
		}
		
		//private methods
		protected internal void QI() {
			eccKey.Q();
			key.s();
			signerKey.s();
			recipientKey.s();
			hashValue.a();
			hashSignature.a();
			sharedSecret.a();
			inputData.a();
			inputFile.a();
			outputFile.a();
			eciesIv.a();
			this.Od(false);
			CloseStreams();
			this.encryptionAlgorithm = 0;
			this.kdfHashAlgorithm = 2;
			this.kdfName.W("KDF2");
			this.macAlgorithm = 2;
			this.sharedSecretKdf = 1;
			this.hashAlgorithm = 2;
			inputLength = 0;
			bytesProcessed = 0;
			useHex = false;
			overwrite = false;
		}
		
		/// <summary>
		/// Loads the own key into eccKey. The certificate is used only when one is set and key.K()
		/// is true; otherwise key supplies the data with its private flag. The key type is set
		/// through OG before loading, so eccKey.O sees the right curve.
		/// </summary>
		private void LoadKey() {
			bool hasCertificate = this.keyCertificate != null;
			if (!hasCertificate && key.p()) {
				throw new jAv(102, "No Key specified.");
			}
			jbD keyData = new jbD();

			if (hasCertificate && key.K()) {
				keyData = nM(this.keyCertificate);
				this.OG(keyData.kqs);
			} else {
				key.x(ref keyData, true);
				this.OG(key.O());
			}
			try {
				this.eccKey.O(keyData);
			} catch(CryptographicException cx) {
				throw new jAv((Exception)cx);
			}
		}
		
		/// <summary>
		/// Loads recipientKey when forRecipient is set; otherwise loads signerCertificate when
		/// present and signerKey.K() is true, else signerKey. The public flag (false) is passed in
		/// both key paths.
		/// </summary>
		private void LoadSignerOrRecipientKey(bool forRecipient) {
			bool hasCertificate = signerCertificate != null;
			if (forRecipient && recipientKey.K()) {
				throw new jAv(102, "No RecipientKey specified.");
			}
			if (! forRecipient && !hasCertificate && signerKey.K()) {
				throw new jAv(102, "No SignerKey specified.");
			}
			jbD keyData = new jbD();
			if (forRecipient) {
				recipientKey.x(ref keyData, false);
				this.OG(recipientKey.O());
			}
			else {
				if (hasCertificate && signerKey.K()) {
					keyData = nM(signerCertificate);
					this.OG(keyData.kqs);
				}
				else {
					signerKey.x(ref keyData, false);
					this.OG(signerKey.O());
				}
			}
			try {
				this.eccKey.O(keyData);
			} catch(CryptographicException cx) {
				throw new jAv((Exception)cx);
			}
		}
		
		/// <summary>
		/// Any input source forces a fresh hash that overwrites hashValue. With no source, a
		/// previously supplied hashValue is required, else jAv 113.
		/// </summary>
		private void ComputeHashIfNeeded() {
			if ((this.inputFile.N() > 0 || this.inputData.N() > 0) || this.inputStream != null) {
				HashInput(this.hashValue);
				if (this.useHex) {
					Qvj.p(this.hashValue.H(), this.hashValue.N(), this.hashValue);
				}
			}
			else if (this.hashValue.N() <= 0) {
				throw new jAv(113, "Input data or HashValue must be specified.");
			}
		}
		
		/// <summary>
		/// Input priority is the supplied stream, then inputFile, then inputData, so an empty
		/// inputData still yields an empty stream. The overwrite check runs only when output goes
		/// to a named file.
		/// </summary>
		private void OpenStreams() {
			this.inputLength = 0L;
			this.bytesProcessed = 0L;
			if (this.outputStream == null && this.outputFile.N() > 0 && !this.overwrite && Qvj.W(this.outputFile.Q())) {
				throw new jAv(111, "OutputFile already exists and Overwrite is False.");
			}
			this.closeInput = (this.closeOutput = false);
			bool fromFile = false;
			if (this.inputStream == null) {
				this.closeInput = true;
				if (this.inputFile.N() > 0) {
					fromFile = true;
					try {
						this.inputStream = new QES(this.inputFile.Q());
					}
					catch (FileNotFoundException fx) {
						throw new jAv(305, "An I/O exception has occurred: " + jAv.d(fx));
					}
				}
				else {
					this.inputStream = new QEG(this.inputData.H());
				}
			}
			else {
				this.closeInput = this.closeInputStream;
			}
			// Failing to read the length is not fatal; -1 only turns off percentages in nd.
			try {
				if (fromFile) {
					this.inputLength = Qvj.s(this.inputFile.Q());
				}
				else {
					this.inputLength = this.inputStream.vg();
				}
			}
			catch (Exception) {
				this.inputLength = -1L;
			}
			// With no stream and no output file, output goes to a QEA buffer whose bytes
			// CloseStreams copies into outputData.
			if (this.outputStream == null) {
				this.closeOutput = true;
				if (this.outputFile.N() > 0) {
					try {
						this.outputStream = new QEX(this.outputFile.Q());
						return;
					}
					catch (FileNotFoundException exception) {
						// Closes any input already opened above before reporting the output-file
						// failure.
						CloseStreams();
						throw new jAv(306, "An I/O exception has occurred: " + jAv.d(exception));
					}
				}
				this.outputStream = new QEA();
				return;
			}
			else {
				this.closeOutput = this.closeOutputStream;
				return;
			}
		}
		
		/// <summary>
		/// Nulls each stream it closes, so the next operation reopens from file or data; streams
		/// left open by the flags keep their reference. outputData is filled from QEA before that
		/// stream is closed.
		/// </summary>
		private void CloseStreams() {
			try {
				if (this.closeInput && this.inputStream != null) {
					this.inputStream.vP();
					this.inputStream = null;
				}
				if (this.closeOutput && this.outputStream != null) {
					if (this.outputStream is QEA) {
						this.outputData.p(((QEA)this.outputStream).T());
					}
					this.outputStream.vP();
					this.outputStream = null;
				}
			}
			catch (IOException) {
				throw new jAv(304, "Error writing data.");
			}
		}

		/// <summary>
		/// Streams the input through the named hash in 262144-byte reads, reporting progress after
		/// each read. A final call with an empty buffer and the true flag completes the digest into
		/// output. Streams are closed even on failure.
		/// </summary>
		private void HashInput(jEW output) {
			string hashAlg = GetHashAlgorithmName(this.hashAlgorithm);
			byte[] array = new byte[262144];
			int num = 0;
			OpenStreams();
			try {
				HashAlgorithm msm = jvY.W(hashAlg);
				do {
					num = this.inputStream.ow(array);
					if (num > 0) {
						Qvj.Q(msm, array, num, false, output);
					}
					nd((long)num);
				}
				while (num > 0);
				Qvj.Q(msm, jAQ.A, 0, true, output);
			}
			catch (IOException iox) {
				throw new jAv(104, "An I/O exception has occurred: " + jAv.d(iox));
			}
			catch (CryptographicException ex) {
				throw new jAv(106, jAv.d(ex));
			}
			finally {
				CloseStreams();
			}
		}
		
		/// <summary>
		/// The signature format is applied before signing. With useHex, hashValue is decoded before
		/// signing and the signature is encoded afterwards, so both stay encoded in their fields.
		/// </summary>
		private void SignHash() {
			this.hashSignature.a();
			this.eccKey.Y(signatureFormat);
			jEW output = new jEW();
			if (useHex) {
				Qvj.M(hashValue.Q(), output);
			}
			else {
				output.c(hashValue.H(), hashValue.N());
			}
			try {
				this.hashSignature.p(this.eccKey.e(output.H()));
			}
			catch (CryptographicException cx) {
				throw new jAv((Exception)cx);
			}
			if (useHex) {
				Qvj.p(hashSignature.H(), hashSignature.N(), hashSignature);
			}
		}

		/// <summary>
		/// Requires a stored signature (jAv 124 otherwise). With useHex, both the hash and
		/// signature text are decoded before eccKey.L compares them; a false result is returned,
		/// not thrown.
		/// </summary>
		private bool VerifyHash() {
			bool result = false;
			jEW hash = new jEW();
			jEW signature = new jEW();

			if (this.hashSignature.N() <= 0) {
				throw new jAv(124, "HashSignature must be specified.");
			}
			if (this.useHex) {
				Qvj.M(this.hashValue.Q(), hash);
				Qvj.M(this.hashSignature.Q(), signature);
			}
			else {
				hash.c(this.hashValue.H(), this.hashValue.N());
				signature.c(this.hashSignature.H(), this.hashSignature.N());
			}
			try {
				result = this.eccKey.L(hash.H(), signature.H());
			}
			catch (CryptographicException cx) {
				throw new jAv((Exception)cx);
			}
			return result;
		}
		
		/// <summary>
		/// Reads the entire input into memory before signing, since eccKey.s takes one byte array;
		/// large inputs are held whole.
		/// </summary>
		private void SignInputDirect() {
			this.hashSignature.a();
			jEW data = new jEW();
			OpenStreams();
			Qvj.e(this.inputStream, data);
			try {
				this.hashSignature.p(this.eccKey.s(data.H()));
				if (this.useHex) {
					Qvj.p(this.hashSignature.H(), this.hashSignature.N(), this.hashSignature);
				}
			}
			catch (CryptographicException cx) {
				throw new jAv((Exception)cx);
			}
			finally {
				this.CloseStreams();
			}
		}
		
		private bool VerifyInputDirect() {
			jEW data = new jEW();
			jEW signature = new jEW();
			this.LoadSignerOrRecipientKey(false);
			if (this.hashSignature.N() <= 0) {
				throw new jAv(124, "HashSignature must be specified.");
			}
			if (this.useHex) {
				Qvj.M(this.hashSignature.Q(), signature);
			}
			else {
				signature.c(this.hashSignature.H(), this.hashSignature.N());
			}
			try {
				this.OpenStreams();
				Qvj.e(this.inputStream, data);
				return this.eccKey.x(data.H(), signature.H());
			}
			catch (CryptographicException cx) {
				throw new jAv((Exception)cx);
			}
			finally {
				this.CloseStreams();
			}
		}
		
		/// <summary>
		/// Maps kdfName to the number ProcessEcies passes to eccKey; any name other than the two
		/// checked gives jAv 101.
		/// </summary>
		private int GetKdfAlgorithm() {
			if (this.kdfName.Qm("KDF2"))				return 1;
			if (this.kdfName.Qm("KDF1"))				return 0;
			throw new jAv(101, "Unsupported KDF.");
		}
		
		/// <summary>
		/// Mode is encryptionAlgorithm, except 0 with useAesGcm becomes 3. Mode 2 reads all input
		/// and processes it in one call. Other modes stream 262144-byte chunks, then append the
		/// final block from O() or Y(). When encrypting, output is encoded under useHex; when
		/// decrypting, input is decoded under useHex and output is written raw.
		/// </summary>
		private void ProcessEcies(bool encrypt) {
			jEW decoded = new jEW();
			jEW buffer = new jEW();
			try {
				byte[] result, chunk;
				int num;
				int keyAgreeMode = this.encryptionAlgorithm;
				if (useAesGcm && this.encryptionAlgorithm == 0) {
					keyAgreeMode = 3;
				}
				this.OpenStreams();
				int kdfAlgorithm = this.GetKdfAlgorithm();
				// Must run after OpenStreams and before any chunk is processed, because it
				// configures eccKey for this direction with the IV, key sizes, MAC, KDF and option
				// flags.
				this.eccKey.m(this.eciesIv.H(), this.encryptionKeySize, this.hmacKeySize, keyAgreeMode, this.macAlgorithm, this.kdfHashAlgorithm, this.hmacOptionalInfo.H(), kdfAlgorithm, this.kdfOptionalInfo.H(), false, encrypt, useOldKeyDerivation, aesGcmZeroIv);
				if (keyAgreeMode == 2) {
					Qvj.e(this.inputStream, buffer);
					if (encrypt) {
						result = this.eccKey.K(buffer.H());
						this.WriteOutput(result, this.useHex, this.outputStream);
					}
					else {
						if (this.useHex) {
							decoded.QB(buffer);
							buffer.a();
							Qvj.M(decoded.Q(), buffer);
						}
						result = this.eccKey.p(buffer.H());
						this.WriteOutput(result, false, this.outputStream);
					}
				}
				else {
					buffer.QJ(262144);
					chunk = buffer.H();
					do {
						num = this.inputStream.ow(chunk);
						if (num > 0) {
							if (encrypt) {
								result = this.eccKey.tq(chunk, 0, num);
								this.WriteOutput(result, this.useHex, this.outputStream);
							}
							else {
								byte[] array;
								if (this.useHex) {
									decoded.a();
									// Each chunk is decoded on its own, replacing num with the
									// decoded length passed to tD.
									Qvj.Q(chunk, 0, num, decoded);
									array = decoded.H();
									num = decoded.N();
								}
								else {
									array = chunk;
								}
								result = this.eccKey.tD(array, 0, num);
								this.WriteOutput(result, false, this.outputStream);
							}
						}
					}
					while (num > 0);
					if (encrypt) {
						result = this.eccKey.O();
					}
					else {
						result = this.eccKey.Y();
					}
					this.WriteOutput(result, encrypt && this.useHex, this.outputStream);
				}
			}
			catch (IOException iox) {
				throw new jAv(104, "An I/O exception has occurred: " + jAv.d(iox));
			}
			catch (CryptographicException cx) {
				throw new jAv((Exception)cx);
			}
			finally {
				this.CloseStreams();
			}
		}
		
		/// <summary>
		/// Writes data to target, encoding it first with Qvj.p when hex is set; the encoded
		/// buffer's length comes from encoded.N(), not data.Length.
		/// </summary>
		private void WriteOutput(byte[] data, bool hex, QEE target) {
			if (hex) {
				jEW encoded = new jEW();
				Qvj.p(data, data.Length, encoded);
				target.Fk(encoded.H(), 0, encoded.N());
			}
			else {
				target.Fk(data, 0, data.Length);
			}
		}
		
		/// <summary>
		/// Encryption uses only recipientKey's public data, loaded straight into eccKey; decryption
		/// instead loads the own key through LoadKey.
		/// </summary>
		private void EncryptData() {
			this.CheckFipsAllowed(false);
			if (recipientKey.K()) {
				throw new jAv(102, "No recipientKey specified.");
			}
			jbD keyData = new jbD();
			this.recipientKey.x(ref keyData, false);
			try {
				eccKey.O(keyData);
			}
			catch (CryptographicException cx) {
				throw new jAv((Exception)cx);
			}
			ProcessEcies(true);
		}
		
		private void DecryptData() {
			this.CheckFipsAllowed(false);

			LoadKey();
			ProcessEcies(false);
		}
		
		/// <summary>
		/// Types 3 and 4 with the Qt option get a fixed hash regardless of algorithm; otherwise
		/// indices 0 to 9 map to names and anything else gives "".
		/// </summary>
		private string GetHashAlgorithmName(int algorithm) {
			int keyType = this.QD();

			if (keyType == 3 && Qt()) {
				return "SHA512";
			} else if (keyType == 4 && Qt()) {
				return "SHAKE256";
			} else {
				switch (algorithm) {
					case 0:
						return "SHA1";
					case 1:
						return "SHA224";
					case 2:
						return "SHA256";
					case 3:
						return "SHA384";
					case 4:
						return "SHA512";
					case 5:
						return "MD2";
					case 6:
						return "MD4";
					case 7:
						return "MD5";
					case 8:
						return "MD5SHA1";
					case 9:
						return "RIPEMD160";
				}
			}
			return "";
		}

		/// <summary>
		/// jbD.oo returns -1 for names it doesn't know, turned into jAv 101 here.
		/// </summary>
		private int ParseKeyAlgorithm(string name) {
			int result = jbD.oo(name);
			if (result == -1) {
				throw new jAv(101, "Invalid key algorithm.");
			}
			return result;
		}

		/// <summary>
		/// Types 3 and 5 report "curve25519", 4 and 6 "curve448"; every other type is named by
		/// jbD.oi.
		/// </summary>
		private string GetCurveName() {
			int curve = this.QD();
			if ((curve == 3) || (curve == 5)) {
				return "curve25519";
			} else if ((curve == 4) || (curve == 6)) {
				return "curve448";
			} else 	return jbD.oi(curve);
		}
		
		/// <summary>
		/// Stores the text as given; when its first two characters pass Qvj.V, the whole string is
		/// decoded with Qvj.M instead. Strings shorter than two characters are always kept as text.
		/// </summary>
		private void SetBytesFromString(string value, jEW target) {
			target.W(value);
			if (target.N() >= 2 && Qvj.V(target.QG(0)) && Qvj.V(target.QG(1))) {
				target.a();
				Qvj.M(value, target);
			}
		}
		
		private bool IsEdDsaWithoutPrehash() {
			int curveType = this.QD();
			return (
				(curveType == 3 || curveType == 4)
				&& !Qt());
		}
		
		/// <summary>
		/// Passing false refuses the call whenever jAQ.kvn is set; every shown caller passes false.
		/// </summary>
		private void CheckFipsAllowed(bool allowed) {
			if (jAQ.kvn && allowed == false) {
				throw new jAv(101, "This operation is not supported in FIPS compliance mode.");
			}
		}

		/// <summary>
		/// Adds b to the running total and reports a percent capped at 100: 131072 bytes of 262144
		/// gives 50. A zero or negative b reports nothing, and an unknown length (0 or -1) reports
		/// -1.
		/// </summary>
		public void nd(long b) {
			if (b <= 0L) {
				return;
			}
			this.bytesProcessed += b;
			int percent = -1;
			if (this.inputLength > 0L) {
				percent = (int)(this.bytesProcessed * 100L / this.inputLength);
				if (percent > 100) {
					percent = 100;
				}
			}
			p(this.bytesProcessed, percent);
		}

		public override void FireError(int b, string q) {
			if (owner != null) {
				owner.FireError(b, q);
			}
		}

		public void p(long b, int q) {
			if (owner != null) {
				owner.FireProgress(b, q);
			}
		}
	}

	/// <summary>
	/// Holds one AsymmetricAlgorithm and forwards each call to it as jHG or jbk. Most forwards
	/// treat it as jHG whenever jAQ.kvn is set, otherwise by its actual type. The jbk-only calls
	/// throw jAv 702 for jHG.
	/// </summary>
	internal sealed class QiX {
		private AsymmetricAlgorithm algorithm = null;
		internal QiX(AsymmetricAlgorithm b) {
			algorithm = b;
		}
		public void I(int b) {
			if (jAQ.kvn|| algorithm is jHG) {
				((jHG)algorithm).j(b);
			} else {
				((jbk)algorithm).L(b);
			}
		}

		public int I() {
			if (jAQ.kvn|| algorithm is jHG) {
				return ((jHG)algorithm).Q();
			} else {
				return ((jbk)algorithm).O();
			}
		}
		
		/// <summary>
		/// Resets the key by calling T on the jbD returned by H().
		/// </summary>
		public void Q() {
			this.H().T();
		}

		public jbD Q(bool b) {
			if (jAQ.kvn|| algorithm is jHG) {
				return ((jHG)algorithm).U(b);
			} else {
				return ((jbk)algorithm).r(b);
			}
		}

		public jbD H() {
			if (algorithm is jHG) return ((jHG)algorithm).L(); else return ((jbk)algorithm).M();
		}

		public byte[] d(bool b, bool c) {
			return this.H().r(b, c);
		}

		/// <summary>
		/// Silently ignored unless the algorithm is a jbk.
		/// </summary>
		public void H(byte[] b) {
			if (algorithm is jbk) {
				((jbk)algorithm).B(b);
			}
		}

		/// <summary>
		/// Reports false for any algorithm that isn't a jbk.
		/// </summary>
		public bool a() {
			if (algorithm is jbk) {
				return ((jbk)algorithm).p();
			} else {
				return false;
			}
		}

		/// <summary>
		/// Ignored when jAQ.kvn is set or the algorithm is not a jbk, so the option stays off
		/// there.
		/// </summary>
		public void a(bool b) {
			if (jAQ.kvn) return;
			if (algorithm is jbk) {
				((jbk)algorithm).Y(b);
			}
		}

		public void N(bool b) {
			if (algorithm is jHG) {
				((jHG)algorithm).Q(b);
			}
			else ((jbk)algorithm).s(b);
		}

		public bool N() {
			if (algorithm is jHG) return ((jHG)algorithm).s(); else return ((jbk)algorithm).G();
		}

		public void O(jbD b) {
			if (jAQ.kvn|| algorithm is jHG) {
				((jHG)algorithm).H(b);
			} else {
				((jbk)algorithm).W(b);
			}
		}

		public void Y(int b) {
			if (jAQ.kvn|| algorithm is jHG) {
				((jHG)algorithm).T(b);
			} else {
				((jbk)algorithm).Q(b);
			}
		}

		public byte[] e(byte[] b) {
			if (jAQ.kvn|| algorithm is jHG) {
				return ((jHG)algorithm).N(b);
			} else {
				return ((jbk)algorithm).G(b);
			}
		}

		public bool L(byte[] b, byte[] c) {
			if (jAQ.kvn|| algorithm is jHG) {
				return ((jHG)algorithm).d(b, c);
			} else {
				return ((jbk)algorithm).Q(b, c);
			}
		}

		public byte[] L(jbD b, string c, byte[] g, byte[] h, byte[] i, byte[] k, byte[] l) {
			if (jAQ.kvn|| algorithm is jHG) {
				return ((jHG)algorithm).P(b, c, g, h, i, k, l);
			} else {
				return ((jbk)algorithm).F(b, c, g, h, i, k, l);
			}
		}

		public byte[] L(jbD b, int c, byte[] g, byte[] h, byte[] i) {
			if (jAQ.kvn|| algorithm is jHG) {
				return ((jHG)algorithm).y(b, c, g, h, i);
			} else {
				return ((jbk)algorithm).G(b, c, g, h, i);
			}
		}

		public byte[] s(byte[] b) {
			this.EnsureNotCng();
			return ((jbk)algorithm).QD(b);
		}

		public bool x(byte[] b, byte[] c) {
			this.EnsureNotCng();
			return ((jbk)algorithm).O(b, c);
		}

		/// <summary>
		/// Must be called before the chunk methods tq and tD and the final O or Y; the thirteen
		/// values go to jbk.G in order.
		/// </summary>
		public void m(byte[] b, int c, int g, int h, int i, int k, byte[] l, int n, byte[] o, bool q, bool r, bool t, bool u) {
			this.EnsureNotCng();
			((jbk)algorithm).G(b, c, g, h, i, k, l, n, o, q, r, t, u);
		}

		public byte[] K(byte[] b) {
			this.EnsureNotCng();
			return ((jbk)algorithm).O(b);
		}

		public byte[] p(byte[] b) {
			this.EnsureNotCng();
			return ((jbk)algorithm).U(b);
		}

		public byte[] tq(byte[] b, int c, int g) {
			this.EnsureNotCng();
			return ((jbk)algorithm).O(b, c, g);
		}

		public byte[] tD(byte[] b, int c, int g) {
			this.EnsureNotCng();
			return ((jbk)algorithm).p(b, c, g);
		}

		public byte[] O() {
			this.EnsureNotCng();
			return ((jbk)algorithm).I();
		}

		public byte[] Y() {
			this.EnsureNotCng();
			return ((jbk)algorithm).W();
		}

		/// <summary>
		/// Guards the jbk-only methods, throwing jAv 702 before any cast when the wrapped algorithm
		/// is a jHG.
		/// </summary>
		private void EnsureNotCng() {
			if (algorithm is jHG) throw new jAv(702, "Function not available in CNG.");
		}
	}

	#pragma warning restore 1591
}
