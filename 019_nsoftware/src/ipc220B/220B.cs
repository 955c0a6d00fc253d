/*
 * Models OpenPGP packet bodies for a public-key encrypted session key (Qmo) and a public key
 * (QmR), with Qmf reusing all of QmR's encoding. Each class reads its fields in gP and writes them
 * in Db in the same order. A one-byte public-key algorithm value selects which big-number fields
 * are present. Qmo's O encrypts a session key with an RSA, ElGamal or ECDH key, and G reverses
 * that; both send the ECDH case through the static E for key derivation and key wrapping. QmR
 * converts between its stored fields and key objects, and derives a fingerprint and a key ID from
 * them.
 */
using System;
using ipz505C;
using System.Security.Cryptography;
using jvA5;
using jmi9;

namespace ipc220B {
	internal sealed class Qmo : QmD {
		private int version;
		private int publicKeyAlgorithm;
		private byte symmetricAlgorithm;
		private jEW keyId = new jEW();
		/// <summary>
		/// The two ciphertext slots are used per algorithm. ElGamal fills both. The RSA branch
		/// fills only field 1 and leaves field 2 empty. Algorithm 18 stores the ephemeral public
		/// point in field 1, and in field 2 a one-byte length followed by the wrapped key.
		/// </summary>
		private jEW encryptedField1 = new jEW();
		private jEW encryptedField2 = new jEW();
		/// <summary>
		/// Holds only the bare key bytes. The algorithm byte and the two checksum bytes are
		/// stripped by G before the key is stored here.
		/// </summary>
		private jEY sessionKey = new jEY();
		public Qmo()
			: base() {
			B(1);
			version = 3;
			publicKeyAlgorithm = 1;
			symmetricAlgorithm = 3;
		}

		public int d() {
			this.e();
			return this.version;
		}

		public byte[] L() {
			this.e();
			return this.keyId.H();
		}

		/// <summary>
		/// Skips the update and the base.r() call when keyId.W reports that the bytes already
		/// match. O and p below always call base.r().
		/// </summary>
		public void G(byte[] data, int length) {
			if (!this.keyId.W(data, length)) {
				this.keyId.c(data, length);
				// base.r() is written out because Qmo declares its own r() that returns a length.
				// A plain this.r() would not reach the base member.
				base.r();
			}
		}

		public int x() {
			this.e();
			return this.publicKeyAlgorithm;
		}

		public void a(int algorithm) {
			if (!(this.publicKeyAlgorithm == algorithm)) {
				this.publicKeyAlgorithm = algorithm;
				base.r();
			}
		}

		public byte[] c() {
			this.e();
			return this.encryptedField1.H();
		}

		public int M() {
			this.e();
			return this.encryptedField1.N();
		}

		public void O(byte[] data, int length) {
			this.encryptedField1.c(data, length);
			base.r();
		}

		public byte[] V() {
			this.e();
			return this.encryptedField2.H();
		}

		public int r() {
			this.e();
			return this.encryptedField2.N();
		}

		public void p(byte[] data, int length) {
			this.encryptedField2.c(data, length);
			base.r();
		}

		public byte N() {
			return this.symmetricAlgorithm;
		}

		public void d(byte algorithm) {
			if (!(this.symmetricAlgorithm == algorithm)) {
				this.symmetricAlgorithm = algorithm;
				base.r();
			}
		}

		public byte[] a() {
			return this.sessionKey.p();
		}

		public int W() {
			return this.sessionKey.U();
		}

		public void M(byte[] data, int length) {
			if (!this.sessionKey.tb(data, length)) {
				this.sessionKey.to(data, length);
				base.r();
			}
		}

		/// <summary>
		/// Recovers the session key with the recipient's private key. Each algorithm branch fills
		/// sessionData with the decrypted block, and the shared tail then checks and splits it.
		/// fingerprint and kdfParams are used only by the algorithm-18 branch. A key object whose
		/// type does not fit the algorithm raises jAv 508, and ElGamal is refused while QDT.N() is
		/// true.
		/// </summary>
		public void G(Object key, jEW fingerprint, jEW kdfParams) {
			jEW sessionData = new jEW();
			jEY checksum;
			jEY keyData;
			jEW computedChecksum;
			if (this.x() == 16) {
				if (QDT.N()) {
					throw new jAv(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				if (!(key is jmv)) {
					throw new jAv(508, "Mismatch key and algorithm, should not happen!");
				}
				jmU elGamal = (jmU) jvY.V("ElGamal");
				elGamal.wn((jmv) key);
				sessionData.p(elGamal.wo(new byte[][] {
					this.c(),
					this.V()
				}));
			} else if (QDT.TG(this.x())) {
				if (!(key is RSAParameters)) {
					throw new jAv(508, "Mismatch key and algorithm, should not happen!");
				}
				System.Security.Cryptography.RSA rsa = (System.Security.Cryptography.RSA) jvY.V("RSA");
				rsa.ImportParameters((RSAParameters) key);
				// With RSACryptoServiceProvider, Decrypt is called with fOAEP false, which selects
				// PKCS#1 v1.5 padding. Other RSA implementations go through DecryptValue.
				if (rsa is RSACryptoServiceProvider) {
					sessionData.p(((RSACryptoServiceProvider) rsa).Decrypt(this.c(), false));
				} else {
					sessionData.p(rsa.DecryptValue(this.c()));
				}
			} else if (this.x() == 18) {
				if (!(key is jbD)) {
					throw new jAv(508, "Mismatch key and algorithm, should not happen!");
				}
				jbD privateKey = (jbD) key;
				// Rebuilds the sender's ephemeral public key on the private key's curve from field
				// 1. The branch mirrors the two point encodings that O writes.
				jbD ephemeralKey = new jbD();
				ephemeralKey.kqs = privateKey.kqs;
				if (ephemeralKey.W()) {
					ephemeralKey.kqr = QDT.QG(this.c());
				} else {
					ephemeralKey.p(this.c());
				}
				// Field 2 holds a 1-byte length followed by the wrapped key; the length is skipped.
				jEW wrappedKey = new jEW();
				wrappedKey.O(this.V(), this.r());
				wrappedKey.QF(1);
				// Roles are the mirror of O: here the recipient's private key is the own key and
				// the ephemeral key is the peer. Both sides therefore derive the same
				// key-encryption key.
				E(sessionData, false, wrappedKey.H(), privateKey, ephemeralKey, fingerprint, kdfParams);
			} else {
				throw new jAv(508, "Unsupported asymmetric algorithm, should not happen!");
			}

			// Three bytes is the floor: one algorithm byte plus two checksum bytes, which leaves
			// room for an empty key.
			if (sessionData.N() < 3) {
				throw new jAv(508, "Invalid session key data, should not happen!");
			}
			// Layout traced for 35 bytes of session data: byte 0 is the symmetric algorithm, bytes
			// 1 to 32 are the key (35 − 3 = 32 bytes), and bytes 33 and 34 are the checksum.
			this.symmetricAlgorithm = sessionData.H()[0];
			checksum = new jEY();
			keyData = new jEY();
			computedChecksum = new jEW();
			checksum.to(sessionData.Qk(sessionData.N() - 2), 2);
			keyData.to(sessionData.Qk(1), sessionData.N() - 3);
			QDT.W(keyData.p(), keyData.U(), computedChecksum);
			// On a mismatch, sessionKey is left unchanged and jAv 130 is raised.
			if (!computedChecksum.W(checksum.p(), checksum.U())) {
				throw new jAv(130, "Invalid public key session key.");
			}
			this.sessionKey.j(keyData);
		}

		/// <summary>
		/// Builds the plaintext block in the layout G expects (algorithm byte, key bytes, then the
		/// checksum QDT.W derives from the key). It then encrypts the block for the public key and
		/// stores the result in fields 1 and 2.
		/// </summary>
		public void O(Object key, jEW fingerprint, jEW kdfParams) {
			jEW sessionData = new jEW();
			sessionData.I(this.N());
			sessionData.O(this.sessionKey.p(), this.sessionKey.U());
			QDT.W(this.sessionKey.p(), this.sessionKey.U(), sessionData);
			if (this.x() == 16) {
				if (QDT.N()) {
					throw new jAv(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				if (!(key is jmv)) {
					throw new jAv(508, "Mismatch key and algorithm, should not happen!");
				}
				jmU elGamal = (jmU) jvY.V("ElGamal");
				elGamal.wn((jmv) key);
				byte[][] parts = elGamal.wv(sessionData.H());
				this.O(parts[0], parts[0].Length);
				this.p(parts[1], parts[1].Length);
			} else if (QDT.TG(this.x())) {
				if (!(key is RSAParameters)) {
					throw new jAv(508, "Mismatch key and algorithm, should not happen!");
				}
				System.Security.Cryptography.RSA rsa = (System.Security.Cryptography.RSA) jvY.V("RSA");
				rsa.ImportParameters((RSAParameters) key);
				jEW encrypted = new jEW();
				if (rsa is RSACryptoServiceProvider) {
					encrypted.p(((RSACryptoServiceProvider) rsa).Encrypt(sessionData.H(), false));
				} else {
					encrypted.p(rsa.EncryptValue(sessionData.H()));
				}
				this.O(encrypted.H(), encrypted.N());
				// RSA output fits in field 1 alone, so field 2 is set to zero length. That is the
				// shape Db writes for this branch.
				this.p(jAi.u, 0);
			} else if (this.x() == 18) {
				if (!(key is jbD)) {
					throw new jAv(508, "Mismatch key and algorithm, should not happen!");
				}
				jbD recipientKey = (jbD) key;
				// The ECDH instance is set to the recipient's curve, and the ephemeral key pair it
				// returns supplies the other half of the agreement.
				jbk ecdh = (jbk) jvY.V("ECDH");
				jbD ephemeralKey;
				jEW wrapped = new jEW();
				ecdh.L(recipientKey.kqs);
				ephemeralKey = ecdh.r(true);
				E(wrapped, true, sessionData.H(), ephemeralKey, recipientKey, fingerprint, kdfParams);
				byte[] ephemeralPoint;
				if (ephemeralKey.W()) {
					ephemeralPoint = QDT.QQ(ephemeralKey.kqr);
				} else {
					ephemeralPoint = ephemeralKey.r(false);
				}
				this.O(ephemeralPoint, ephemeralPoint.Length);
				// sessionData is reused to build field 2: a single length byte, then the wrapped
				// bytes. A one-byte length limits the wrapped output to 255 bytes.
				sessionData.a();
				QmD.L(sessionData, wrapped.N(), 1);
				sessionData.O(wrapped.H(), wrapped.N());
				this.p(sessionData.H(), sessionData.N());
			} else {
				throw new jAv(508, "Unsupported asymmetric algorithm, should not happen!");
			}
		}

		/// <summary>
		/// Writes the version, key ID and algorithm, then the algorithm's fields. An empty field 1
		/// throws code 113 after the header bytes are already in output. Algorithm 18 writes field
		/// 2 without a further prefix, because it already begins with its own length byte.
		/// </summary>
		protected internal override void Db(jEW output) {
			QmD.L(output, this.version, 1);
			QmD.T(output, this.keyId.H(), this.keyId.N());
			QmD.L(output, this.publicKeyAlgorithm, 1);
			if (!(this.encryptedField1.N() > 0)) {
				throw new jAv(113, QDT.QH(113));
			}
			if (QDT.TG(this.publicKeyAlgorithm)) {
				QmD.Q(output, this.encryptedField1.H(), this.encryptedField1.N());
			} else if (this.publicKeyAlgorithm == 16) {
				QmD.Q(output, this.encryptedField1.H(), this.encryptedField1.N());
				QmD.Q(output, this.encryptedField2.H(), this.encryptedField2.N());
			} else if (this.publicKeyAlgorithm == 18) {
				QmD.Q(output, this.encryptedField1.H(), this.encryptedField1.N());
				output.O(this.encryptedField2.H(), this.encryptedField2.N());
			} else {
				jEW message = new jEW();
				message.W("Unsupport public-key algorithms: ");
				message.Q(QDT.Ty(this.publicKeyAlgorithm));
				throw new jAv(109, message.Q());
			}
		}

		/// <summary>
		/// Reads fields in the order Db writes them. Only version 3 is accepted. An algorithm value
		/// not listed here leaves both fields empty without an error, and Db rejects that value
		/// later.
		/// </summary>
		protected internal override void gP() {
			this.version = this.O(1);
			if (!(this.version == 3))
				throw new jAv(108, "Unsupport version of Public-Key Encrypted Session Key Packet.");
			this.keyId.a();
			this.K(this.keyId);
			this.publicKeyAlgorithm = this.O(1);
			this.encryptedField1.a();
			this.encryptedField2.a();
			if (QDT.TG(this.publicKeyAlgorithm)) {
				this.p(this.encryptedField1);
			} else if (this.publicKeyAlgorithm == 16) {
				this.p(this.encryptedField1);
				this.p(this.encryptedField2);
			} else if (this.publicKeyAlgorithm == 18) {
				this.p(this.encryptedField1);
				// The length byte is stored as the first byte of field 2, followed by that many
				// bytes. This keeps field 2 in the form that G skips past and Db writes raw.
				int wrappedLength = this.O(1);
				this.encryptedField2.G((char) wrappedLength);
				this.r(this.encryptedField2, wrappedLength);
			}
		}

		public override string ToString() {
			// The base call's return value is ignored; this method keeps appending to the shared
			// base.i and returns its final contents.
			base.ToString();
			base.i.Q("\r\n\tVersion: ");
			base.i.L(this.d());
			base.i.Q("\r\n\tKeyId: ");
			QDT.Oq(this.L(), 8, base.i);
			base.i.Q("\r\n\tPublic-key algorithm: ");
			base.i.Q(QDT.Ty(this.x()));
			base.i.Q("\r\n\tSymmetric algorithm: ");
			base.i.Q(QDT.TR(this.N()));
			if (QDT.TG(this.x())) {
				base.i.Q("\r\n\tField1: ");
				QDT.Oq(this.c(), this.M(), base.i);
			} else if (this.x() == 16) {
				base.i.Q("\r\n\tField1: ");
				QDT.Oq(this.c(), this.M(), base.i);
				base.i.Q("\r\n\tField2: ");
				QDT.Oq(this.V(), this.r(), base.i);
			} else {
				base.i.Q("\r\nUnsupported public-key algorithm!!!");
			}
			return base.i.Q();
		}

		/// <summary>
		/// Shared ECDH step for both directions. wrap true pads the data and wraps it; false
		/// unwraps it and strips the padding. Failures report code 123 when wrapping and 130 when
		/// unwrapping. kdfParams byte 2 is read as the hash algorithm and byte 3 as the symmetric
		/// algorithm, and only the listed values pass.
		/// </summary>
		public static void E(jEW output, bool wrap, byte[] data, jbD ownKey, jbD peerKey, jEW fingerprint, jEW kdfParams) {
			jEW buffer = new jEW();
			int dataLength = data.Length;
			int errorCode = wrap ? 123 : 130;
			int hashAlgorithm = kdfParams.QG(2);
			int kdfSymmetricAlgorithm = kdfParams.QG(3);
			if (kdfSymmetricAlgorithm != 7 && kdfSymmetricAlgorithm != 8 && kdfSymmetricAlgorithm != 9) {
				throw new jAv(errorCode, "Unsupported KDF symmetric algorithm.");
			}
			if (hashAlgorithm != 8 && hashAlgorithm != 9 && hashAlgorithm != 10) {
				throw new jAv(errorCode, "Unsupported KDF Hash algorithm.");
			}
			// buffer first holds the encoded curve OID, which goes into the KDF together with
			// algorithm byte 18, kdfParams, the fixed sender string and the fingerprint. buffer is
			// then reused for padding and for error text.
			byte[] curveOid = QDT.Qk(peerKey.kqs);
			QmD.B(buffer, curveOid);
			byte[] algorithmId = new byte[] {
				(byte) 18
			};
			byte[] senderId = jAU.vA("Anonymous Sender    ");
			string hashName = QDT.TA(hashAlgorithm);
			jEW keyEncryptionKey = new jEW();
			jbk ecdh = (jbk) jvY.V("ECDH");
			ecdh.W(ownKey);
			keyEncryptionKey.p(ecdh.F(peerKey, hashName, buffer.H(), algorithmId, kdfParams.H(), senderId, fingerprint.H()));
			keyEncryptionKey.QJ(QDT.QN(kdfSymmetricAlgorithm) / 8);
			if (wrap) {
				// Padding always adds 1 to 8 bytes, and each padding byte holds the pad count. For
				// example, 35 bytes of data gives 35 % 8 = 3, so 5 bytes of value 5 are added, for
				// 40 bytes in total. Data already a multiple of 8 gets a full 8 bytes.
				int padding = 8 - dataLength % 8;
				buffer.c(data, dataLength);
				for (int index = 0; index < padding; ++index) {
					buffer.G((char) padding);
				}
				data = buffer.H();
				dataLength = buffer.N();
			}
			jHz keyWrap = new jHz();
			jEW result = new jEW();
			try {
				if (wrap) {
					result.p(keyWrap.Q(keyEncryptionKey.H(), data, 0, dataLength));
				} else {
					result.p(keyWrap.s(keyEncryptionKey.H(), data, 0, dataLength));
				}
			} catch (Exception) {
				buffer.a();
				buffer.U("Failed to %s AES cipher", new Object[] {
					wrap ? "wrap" : "unwrap"
				});
				throw new jAv(errorCode, buffer.Q());
			}
			int resultLength = result.N();
			if (!wrap) {
				// Strips the padding after checking it. The block must be longer than 8 bytes, and
				// its last byte must not exceed 16 or the block length. For example, 40 bytes
				// ending in 5 yields 35.
				if (resultLength <= 8 || result.QG(resultLength - 1) > 16 || result.QG(resultLength - 1) > resultLength) {
					throw new jAv(508, "Invalid padded session key, should not happen!");
				}
				resultLength = resultLength - result.QG(resultLength - 1);
			}
			output.c(result.H(), resultLength);
		}
	}

	internal class QmR : QmD {
		private int version;
		private long creationTime;
		private int validDays;
		/// <summary>
		/// Public-key algorithm byte. It selects which of the number fields below Db writes, gP
		/// reads and Pg returns.
		/// </summary>
		protected internal byte nfg;
		/// <summary>
		/// Curve identifier, or -1 when no curve is set. gu uses the -1 to tell a curve key from an
		/// integer key.
		/// </summary>
		protected internal int m = -1;
		/// <summary>
		/// Cached fingerprint, filled by Y on first use and copied by s and wP.
		/// </summary>
		private jEY fingerprint = new jEY();
		/// <summary>
		/// Field roles as Pg, Db and ToString use them: nfh and nfi are the RSA n and e. J, M, C
		/// and t are p, q, g and y (ElGamal uses all but M). S is the EC point, and nfj is the KDF
		/// parameters for algorithm 18.
		/// </summary>
		protected internal jEW nfh = new jEW();
		protected internal jEW nfi = new jEW();
		protected internal jEW J = new jEW();
		protected internal jEW M = new jEW();
		protected internal jEW C = new jEW();
		protected internal jEW t = new jEW();
		protected internal jEW S = new jEW();
		protected internal jEW nfj = new jEW();
		public QmR()
			: base() {
			B(6);
			version = 4;
			creationTime = QDT.W();
			nfg = 1;
			validDays = 0;
			m = -1;
		}

		public int gl() {
			this.e();
			return this.version;
		}

		/// <summary>
		/// CheckVersion throws before anything changes, so an unsupported version leaves the packet
		/// untouched.
		/// </summary>
		public void I(int newVersion) {
			if (!(this.version == newVersion)) {
				this.CheckVersion(newVersion);
				this.version = newVersion;
				if (!(this.version > 3)) base.I(false);
				this.r();
			}
		}

		public long gX() {
			this.e();
			return this.creationTime;
		}

		public int gJ() {
			this.e();
			return this.validDays;
		}

		public void Q(int days) {
			if (!(this.validDays == days)) {
				this.validDays = days;
				this.r();
			}
		}

		public byte gC() {
			this.e();
			return this.nfg;
		}

		public void H(byte algorithm) {
			if (!(this.nfg == algorithm)) {
				this.nfg = algorithm;
				this.r();
			}
		}

		/// <summary>
		/// Returns a size in bits. A set curve takes its size from jbD.oh. Otherwise the size is
		/// counted from the RSA modulus, or from J when the modulus is empty, after skipping
		/// leading zero bytes. For example, a 257-byte modulus with one leading zero gives 256 × 8
		/// = 2048.
		/// </summary>
		public int gu() {
			this.e();
			if (!(this.m == -1)) {
				return jbD.oh(this.m) * 8;
			} else if (!(this.nfh.N() > 0) && !(this.J.N() > 0)) return 0;
			else {
				jEW number = this.nfh.N() > 0 ? this.nfh : this.J;
				int leadingZeros = 0;
				while (number.H()[leadingZeros] == 0) {
					++leadingZeros;
				}
				return (number.N() - leadingZeros) * 8;
			}
		}

		public byte[] gR() {
			this.e();
			return this.nfh.H();
		}

		public int gk() {
			this.e();
			return this.nfh.N();
		}

		public void Q(byte[] data, int length) {
			this.nfh.c(data, length);
			this.r();
		}

		public byte[] gz() {
			this.e();
			return this.nfi.H();
		}

		public int PA() {
			this.e();
			return this.nfi.N();
		}

		public void r(byte[] data, int length) {
			this.nfi.c(data, length);
			this.r();
		}

		public byte[] PF() {
			this.e();
			return this.J.H();
		}

		public int Pt() {
			this.e();
			return this.J.N();
		}

		public void N(byte[] data, int length) {
			this.J.c(data, length);
			this.r();
		}

		public byte[] PE() {
			this.e();
			return this.M.H();
		}

		public int Pi() {
			this.e();
			return this.M.N();
		}

		public void B(byte[] data, int length) {
			this.M.c(data, length);
			this.r();
		}

		public byte[] PS() {
			this.e();
			return this.C.H();
		}

		public int Pm() {
			this.e();
			return this.C.N();
		}

		public void L(byte[] data, int length) {
			this.C.c(data, length);
			this.r();
		}

		public byte[] Pw() {
			this.e();
			return this.t.H();
		}

		public int Po() {
			this.e();
			return this.t.N();
		}

		public void U(byte[] data, int length) {
			this.t.c(data, length);
			this.r();
		}

		public int Pv() {
			this.e();
			return this.m;
		}

		public void a(int curve) {
			this.m = curve;
			this.r();
		}

		public byte[] Pb() {
			this.e();
			return this.S.H();
		}

		public int Pn() {
			this.e();
			return this.S.N();
		}

		public void j(byte[] data, int length) {
			this.S.c(data, length);
			this.r();
		}

		public byte[] Pq() {
			this.e();
			return this.nfj.H();
		}

		public int PD() {
			this.e();
			return this.nfj.N();
		}

		public virtual int gy() {
			return O();
		}

		/// <summary>
		/// Builds a key object from the stored fields for the current algorithm. It is the inverse
		/// of Dn, and every unlisted algorithm throws jAv 109.
		/// </summary>
		public Object Pg() {
			this.CheckVersion(this.gl());

			switch (this.gC()) {
				case 1:
				case 2:
				case 3: {
						return new RSAParameters() {
							Modulus = this.gR(),
							Exponent = this.gz()
						};
					}
				case 16: {
						jmv elGamal = new jmv();
						elGamal.O = this.PF();
						elGamal.U = this.PS();
						elGamal.a = this.Pw();
						return elGamal;
					}
				case 17: {
						return new DSAParameters() {
							Y = this.Pw(),
							P = this.PF(),
							G = this.PS(),
							Q = this.PE()
						};
					}
				case 18:
				case 19:
				case 22: {
						jbD ecKey = new jbD();
						ecKey.kqs = this.Pv();
						if (ecKey.I()) {
							ecKey.kqr = QDT.QG(this.Pb());
						} else {
							ecKey.p(this.Pb());
						}
						return ecKey;
					}

				default: {
						jEW message = new jEW();
						message.W("Unsupport public-key algorithms: ");
						message.Q(QDT.Ty(this.gC()));
						throw new jAv(109, message.Q());
					}
			}
		}

		/// <summary>
		/// Stores a key object's parts into the matching fields, then sets the algorithm byte. Each
		/// setter it uses calls r().
		/// </summary>
		public virtual void Dn(Object key) {
			if (key is RSAParameters) {
				RSAParameters rsa = (RSAParameters) key;
				// Drops leading zero bytes so that the stored modulus length reflects its real
				// size. For example, a 257-byte modulus starting with 0 is stored as 256 bytes.
				while (rsa.Modulus[0] == 0) {
					byte[] trimmed = new byte[rsa.Modulus.Length - 1];
					jAb.d(rsa.Modulus, 1, trimmed, 0, trimmed.Length);
					rsa.Modulus = trimmed;
				}
				this.Q(rsa.Modulus, rsa.Modulus.Length);
				this.r(rsa.Exponent, rsa.Exponent.Length);
				this.H((byte) 1);
			} else if (key is DSAParameters) {
				DSAParameters dsa = (DSAParameters) key;
				this.U(dsa.Y, dsa.Y.Length);
				this.N(dsa.P, dsa.P.Length);
				this.L(dsa.G, dsa.G.Length);
				this.B(dsa.Q, dsa.Q.Length);
				this.H((byte) 17);
			} else if (key is jmv) {
				jmv elGamal = (jmv) key;
				this.N(elGamal.O, elGamal.O.Length);
				this.L(elGamal.U, elGamal.U.Length);
				this.U(elGamal.a, elGamal.a.Length);
				this.H((byte) 16);
			} else if (key is jbD) {
				jbD ecKey = (jbD) key;
				// For these EC kinds the point is stored raw.
				if (ecKey.c() || ecKey.W()) {
					this.a(ecKey.kqs);
					byte[] point = QDT.QQ(ecKey.kqr);
					this.j(point, point.Length);
					this.H(ecKey.W() ? (byte) 18 : (byte) 22);
				} else {
					this.a(ecKey.kqs);
					byte[] encodedPoint = ecKey.r(false);
					this.j(encodedPoint, encodedPoint.Length);
					this.H((byte) 19);
				}
			} else {
				jEW message = new jEW();
				message.W("Unsupport public-key algorithms: ");
				message.Q(QDT.Ty(this.gC()));
				throw new jAv(109, message.Q());
			}
		}

		/// <summary>
		/// For version 4, the key ID is the last 8 bytes of the fingerprint; a 20-byte fingerprint
		/// trimmed by 12 leaves those 8. Older versions use the last 8 bytes of the RSA modulus
		/// instead.
		/// </summary>
		public void N(jEW keyId) {
			this.CheckVersion(this.gl());
			jEW fingerprintData = new jEW();
			if (this.gl() == 4) {
				this.Y(fingerprintData);
				fingerprintData.QF(fingerprintData.N() - 8);
				keyId.O(fingerprintData.H(), 8);
			} else {
				this.e();
				keyId.O(this.nfh.Qk(this.nfh.N() - 8), 8);
			}
		}

		/// <summary>
		/// The file name is the text O writes for the key, with ".key" appended. Writing then goes
		/// through QDT.U.
		/// </summary>
		public void H(string path, jEW output) {
			jEW fileName = new jEW();
			this.O(fileName);
			fileName.Q(".key");
			QDT.U(path, fileName.Q(), output);
		}

		public void O(jEW output) {
			Object key = this.Pg();
			Qmv.G(key, output);
		}

		/// <summary>
		/// Computes the fingerprint only when the cache is empty or x() is true; otherwise it
		/// returns the cached bytes.
		/// </summary>
		public void Y(jEW output) {
			this.CheckVersion(this.gl());
			if (!(this.fingerprint.U() > 0) || this.x()) {
				jEW data = new jEW();
				if (this.gl() == 4) {
					// Version 4 hashes the byte 153, a two-byte body length from gy(), and then
					// that many body bytes. Versions 2 and 3 hash the RSA modulus and exponent
					// instead.
					data.I((byte) 153);
					QmD.L(data, this.gy(), 2);
				}
				HashAlgorithm hash = QDT.H(this.gl() == 4 ? 2 : 1);
				try {
					if (this.gl() == 4) {
						data.O(this.G(), this.gy());
					} else if (this.gl() == 2 || this.gl() == 3) {
						data.O(this.gR(), this.gk());
						data.O(this.gz(), this.PA());
					}
					QDT.O(hash, data.H(), data.N());
					QDT.U(hash, this.fingerprint);
				} catch (CryptographicException ex) {
					throw new jAv((Exception) ex);
				}
			}
			output.O(this.fingerprint.p(), this.fingerprint.U());
		}

		private void CheckVersion(int value) {
			if (!(value == 2 || value == 3 || value == 4)) {
				jEW message = new jEW();
				message.W("Do not support version ");
				message.L(value);
				message.Q(" public key or public-subkey packet");
				throw new jAv(108, message.Q());
			}
		}

		/// <summary>
		/// Mirrors gP. The validity days are written only for version 3, and the EC branch writes
		/// the curve OID before the point.
		/// </summary>
		protected internal override void Db(jEW output) {
			this.CheckVersion(this.version);
			QmD.L(output, this.version, 1);
			QmD.L(output, this.creationTime);
			if (this.version == 3) {
				QmD.L(output, this.validDays, 2);
			}
			QmD.L(output, (int) this.nfg, 1);
			switch (this.nfg) {
				case 1:
				case 2:
				case 3: {
						QmD.Q(output, this.nfh.H(), this.nfh.N());
						QmD.Q(output, this.nfi.H(), this.nfi.N());
						break;
					}
				case 17: {
						QmD.Q(output, this.J.H(), this.J.N());
						QmD.Q(output, this.M.H(), this.M.N());
						QmD.Q(output, this.C.H(), this.C.N());
						QmD.Q(output, this.t.H(), this.t.N());
						break;
					}
				case 16: {
						QmD.Q(output, this.J.H(), this.J.N());
						QmD.Q(output, this.C.H(), this.C.N());
						QmD.Q(output, this.t.H(), this.t.N());
						break;
					}
				case 18:
				case 19:
				case 22: {
						byte[] curveOid = QDT.Qk(this.Pv());
						QmD.B(output, curveOid);
						QmD.Q(output, this.S.H(), this.S.N());
						if (this.nfg == 18) {
							// KDF bytes other than exactly four are replaced by the default. Its
							// bytes 2 and 3 fall within the values E accepts for hash and
							// symmetric algorithm.
							if (this.nfj.N() == 4) {
								output.O(this.nfj.H(), 4);
							} else {
								byte[] defaultKdf = new byte[4];
								defaultKdf[0] = (byte) 3;
								defaultKdf[1] = (byte) 1;
								defaultKdf[2] = (byte) 8;
								defaultKdf[3] = (byte) 9;
								output.O(defaultKdf, 4);
							}
						}
						break;
					}

				default: {
						jEW message = new jEW();
						message.Q("Unsupport public-key algorithms: ");
						message.Q(QDT.Ty(this.nfg));
						throw new jAv(109, message.Q());
					}
			}
		}

		/// <summary>
		/// There is no default case. An unknown algorithm value leaves all number fields as they
		/// were, and Db throws for it later.
		/// </summary>
		protected internal override void gP() {
			this.version = this.O(1);
			this.CheckVersion(this.version);
			this.creationTime = this.OJ();
			if (this.version == 2 || this.version == 3) {
				this.validDays = this.O(2);
			}
			this.nfg = (byte) this.O(1);
			switch (this.nfg) {
				case 1:
				case 2:
				case 3: {
						this.nfh.a();
						this.nfi.a();
						this.p(this.nfh);
						this.p(this.nfi);
						break;
					}
				case 17: {
						this.J.a();
						this.M.a();
						this.C.a();
						this.t.a();
						this.p(this.J);
						this.p(this.M);
						this.p(this.C);
						this.p(this.t);
						break;
					}
				case 16: {
						this.J.a();
						this.C.a();
						this.t.a();
						this.p(this.J);
						this.p(this.C);
						this.p(this.t);
						break;
					}
				case 18:
				case 19:
				case 22: {
						jEW curveOid = new jEW();
						this.S.a();
						this.s(curveOid);
						this.p(this.S);
						this.m = QDT.Qi(curveOid.H());
						if (this.nfg == 18) {
							// The length byte is kept as nfj's first byte, so the total must be 4.
							// For example, a length of 3 gives [3, b1, b2, b3].
							int kdfLength = this.O(1);
							this.nfj.a();
							this.nfj.G((char) kdfLength);
							base.r(this.nfj, kdfLength);
							if (!(this.nfj.N() == 4)) {
								throw new jAv(145, "Invalid KDF parameters.");
							}
						}
						break;
					}

			}
		}

		/// <summary>
		/// Key ID and fingerprint are derived on every call; the fingerprint comes from the cache
		/// when Y allows it.
		/// </summary>
		public override string ToString() {
			base.ToString();
			this.i.Q("\r\n\tKeyId: ");
			jEW buffer = new jEW();
			N(buffer);
			QDT.Oq(buffer.H(), buffer.N(), this.i);
			this.i.Q("\r\n\tFingerPrint: ");
			buffer.a();
			this.Y(buffer);
			QDT.Oq(buffer.H(), buffer.N(), this.i);
			this.i.Q("\r\n\tVersion: ");
			this.i.L(this.gl());
			this.i.Q("\r\n\tCreated Time: ");
			QDT.OM(this.gX(), "dd-MMM-yyyy HH:mm:ss", this.i);
			if (this.gl() == 2 || this.gl() == 3) {
				this.i.Q("\r\n\tExpire Days: ");
				this.i.L(this.gJ());
			}
			this.i.Q("\r\n\tAlgorithm: ");
			this.i.Q(QDT.Ty(this.gC()));
			switch (this.gC()) {
				case 1:
				case 2:
				case 3: {
						this.i.Q("\r\n\tn: ");
						QDT.Oq(this.gR(), this.gk(), this.i);
						this.i.Q("\r\n\te: ");
						QDT.Oq(this.gz(), this.PA(), this.i);
						break;
					}
				case 17: {
						this.i.Q("\r\n\tp: ");
						QDT.Oq(this.PF(), this.Pt(), this.i);
						this.i.Q("\r\n\tq: ");
						QDT.Oq(this.PE(), this.Pi(), this.i);
						this.i.Q("\r\n\tg: ");
						QDT.Oq(this.PS(), this.Pm(), this.i);
						this.i.Q("\r\n\ty: ");
						QDT.Oq(this.Pw(), this.Po(), this.i);
						break;
					}
				case 16: {
						this.i.Q("\r\n\tp: ");
						QDT.Oq(this.PF(), this.Pt(), this.i);
						this.i.Q("\r\n\tg: ");
						QDT.Oq(this.PS(), this.Pm(), this.i);
						this.i.Q("\r\n\ty: ");
						QDT.Oq(this.Pw(), this.Po(), this.i);
						break;
					}
				case 18:
				case 19:
				case 22: {
						this.i.Q("\r\n\tCurve name: ");
						this.i.Q(QDT.Tu(this.Pv()));
						this.i.Q("\r\n\tEC point: ");
						QDT.Oq(this.Pb(), this.Pn(), this.i);
						break;
					}

				default: {
						this.i.Q("\r\n\tUnsupported public-key algorithm!!!");
						break;
					}
			}
			return this.i.Q();
		}

		/// <summary>
		/// Copies every field from another packet. When other.M() is 7 or 5, other.gy() is passed
		/// to I; otherwise -1 is passed.
		/// </summary>
		public void s(QmR other) {
			if (other.M() == 7 || other.M() == 5) {
				I((QmD) other, other.gy());
			} else {
				I((QmD) other, -1);
			}
			this.version = other.version;
			this.creationTime = other.creationTime;
			this.validDays = other.validDays;
			this.nfg = other.nfg;
			this.fingerprint.j(other.fingerprint);
			this.nfh.QB(other.nfh);
			this.nfi.QB(other.nfi);
			this.J.QB(other.J);
			this.M.QB(other.M);
			this.C.QB(other.C);
			this.t.QB(other.t);
			this.m = other.m;
			this.S.QB(other.S);
			this.nfj.QB(other.nfj);
		}

		public virtual void wP(QmR other) {
			H(other);
			this.version = other.version;
			this.creationTime = other.creationTime;
			this.validDays = other.validDays;
			this.nfg = other.nfg;
			this.fingerprint.j(other.fingerprint);
			this.nfh.QB(other.nfh);
			this.nfi.QB(other.nfi);
			this.J.QB(other.J);
			this.M.QB(other.M);
			this.C.QB(other.C);
			this.t.QB(other.t);
			this.m = other.m;
			this.S.QB(other.S);
			this.nfj.QB(other.nfj);
		}
	}

	/// <summary>
	/// Inherits all encoding and key handling from QmR unchanged. Only the constructor differs,
	/// passing 14 to B instead of 6.
	/// </summary>
	internal sealed class Qmf : QmR {
		public Qmf()
			: base() {
			B(14);
		}
	}
}
