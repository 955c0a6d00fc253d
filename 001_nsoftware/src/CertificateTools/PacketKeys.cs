/*
 * Per-direction packet protection material. CreateKeys expands one secret into key, IV and
 * header-protection key with labels chosen by version, then builds the matching cipher suite.
 * EncryptPayload and DecryptPayload use that suite for packet bodies, ProtectHeader computes the
 * header mask, and CreateNextKeys derives the next key generation from the current secret.
 */
namespace CertificateTools {
	internal class PacketKeys {
		public byte[] secret = ByteConstants._yQc;

		public byte[] key = ByteConstants._yQc;

		public byte[] iv = ByteConstants._yQc;

		public byte[] hpKey = ByteConstants._yQc;

		public long packetNumber = -1;

		CipherSuiteNames cipher;

		long version;

		CryptoFacade headerCipher = new CryptoFacade();

		PacketKeys() {}

		public void SetVersion(long e) {
			version = e;
		}

		/// <summary>
		/// For suite 4867 the first four sample bytes become the ChaCha20 initial counter and the
		/// bytes from _cQj(e, 4, 12) the nonce, so the cipher is rebuilt on every call and a new
		/// 5-byte buffer is encrypted. Other suites build an AES-ECB cipher from hpKey once and
		/// encrypt the sample itself.
		/// </summary>
		public byte[] ProtectHeader(byte[] e) {
			if (cipher._E9G() == 4867) {
				long o = StringUtil._OBj(e, 0, 4, true);
				byte[] @as = StringUtil._cQj(e, 4, 12);
				headerCipher.CreateSymmetricAlgorithmWithOptions("chacha20", hpKey, @as, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, "ChaChaInitialCounter=" + o.ToString());
				e = new byte[5];
			} else {
				if (headerCipher.IsEmpty()) {
					headerCipher.CreateSymmetricAlgorithm("aes", hpKey, ByteConstants._yQc, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None);
				}
			}
			return headerCipher.EncryptSymmetric(e, 0, e.Length, true);
		}

		/// <summary>
		/// _MD must run before each call because the one cipher object is shared by every packet
		/// protected with these keys.
		/// </summary>
		public byte[] EncryptPayload(byte[] e,byte[] o,byte[] @as,byte[] by) {
			cipher._MD(@as, o, by);
			return cipher._aKb(e);
		}

		public byte[] DecryptPayload(byte[] e,byte[] o,byte[] @as) {
			cipher._MD(@as, o, null);
			return cipher._jLH(e);
		}

		public static PacketKeys CreateKeys(byte[] e,CipherSuiteNames o,long @as) {
			PacketKeys by = new PacketKeys();
			// Without a suite the defaults apply (key length 16, hash id 3, IV length 12, suite
			// 4865), so a null o never reaches the throw below.
			int ce = ((o == null) ? 16 : o._Nhi());
			int dn = ((o == null) ? 3 : o._Ayg());
			int @do = ((o == null) ? 12 : o._ynA());
			by.secret = e;
			by.key = HkdfExpandLabel(dn, e, KeyLabel(@as), ce);
			by.iv = HkdfExpandLabel(dn, e, IvLabel(@as), @do);
			by.hpKey = HkdfExpandLabel(dn, e, HpLabel(@as), ce);
			by.SetVersion(@as);
			int id = ((o == null) ? 4865 : o._E9G());
			// For 4865 and 4866 the AES variant follows the key length rather than the suite id:
			// 16 bytes gives AES-128, and any other length gives AES-256.
			if (id == 4865 || id == 4866) {
				by.cipher = ((ce == 16) ? CreateAes128Cipher() : CreateAes256Cipher());
				by.cipher._uoD(by.key, ByteConstants._yQc);
				return by;
			}
			if (id == 4867) {
				by.cipher = CreateChaCha20Cipher();
				by.cipher._uoD(by.key, ByteConstants._yQc);
				return by;
			}
			throw new NativeException(202, "Unsupported cipher: " + o._zUH());
		}

		/// <summary>
		/// The new secret is expanded from the old one with the key-update label, at the old
		/// secret's length. Suite and version carry over, and hpKey comes from the old keys instead
		/// of the newly derived value.
		/// </summary>
		public static PacketKeys CreateNextKeys(PacketKeys e) {
			PacketKeys o = CreateKeys(HkdfExpandLabel(e.cipher._Ayg(), e.secret, KeyUpdateLabel(e.version), e.secret.Length), e.cipher, e.version);
			o.hpKey = StringUtil._npi(e.hpKey);
			return o;
		}

		public static byte[] HkdfExpandLabel(int e,byte[] o,string @as,int by) {
			return CipherSuiteNames._n2D(e, o, StringUtil._eXH(@as), ByteConstants._yQc, by, BitLength._E2d);
		}

		public static CipherSuiteNames CreateAes128Cipher() {
			return new CipherSuiteNames("TLS_AES_128_GCM_SHA256", 4865, 0, 3, "AES-GCM", 128, 1, 0, 772);
		}

		public static CipherSuiteNames CreateAes256Cipher() {
			return new CipherSuiteNames("TLS_AES_256_GCM_SHA384", 4866, 0, 4, "AES-GCM", 256, 1, 0, 772);
		}

		public static CipherSuiteNames CreateChaCha20Cipher() {
			return new CipherSuiteNames("TLS_CHACHA20_POLY1305_SHA256 ", 4867, 0, 3, "CHACHA20-POLY1305", 256, 1, 0, 772);
		}

		/// <summary>
		/// Version 1798521807 selects the quicv2 label and every other version the quic label; the
		/// label methods below follow the same rule.
		/// </summary>
		static string KeyLabel(long e) {
			if (e != 1798521807L) {
				return "quic key";
			}
			return "quicv2 key";
		}

		static string IvLabel(long e) {
			if (e != 1798521807L) {
				return "quic iv";
			}
			return "quicv2 iv";
		}

		static string HpLabel(long e) {
			if (e != 1798521807L) {
				return "quic hp";
			}
			return "quicv2 hp";
		}

		static string KeyUpdateLabel(long e) {
			if (e != 1798521807L) {
				return "quic ku";
			}
			return "quicv2 ku";
		}

	}
}
