/*
 * Derives and applies QUIC packet protection from a traffic secret. Create expands the secret into
 * a packet key, IV and header key and picks an AEAD cipher from the suite code. Seal and Open run
 * that cipher over payloads, and ComputeHeaderMask turns a ciphertext sample into the header mask.
 * UpdateKeys builds the next key generation from the current secret, and the stored version only
 * chooses between the "quic" and "quicv2" labels.
 */
using System;
using System.Security.Cryptography;
using Common;

namespace TlsHandshake
{
	internal class PacketProtector
	{
		private CipherSuite cipher;
		private long version;

		public byte[] Secret = LicenseChecker.Empty;
		public byte[] Key = LicenseChecker.Empty;
		public byte[] Iv = LicenseChecker.Empty;
		public byte[] HeaderKey = LicenseChecker.Empty;
		public long LastPacketNumber = -1;
		private CryptoProvider headerCipher = new CryptoProvider();

		private PacketProtector()
		{
		}

		public void SetKeyGeneration(long generation)
		{
			version = generation;
		}

		// Computes the header protection mask from a ciphertext sample.
		public byte[] ComputeHeaderMask(byte[] sample)
		{
			// For the suite made by CreateChaCha20Poly1305, the first four sample bytes become the
			// initial counter and bytes from offset 4 the nonce. The cipher is then re-initialized
			// on every call and encrypts five zero bytes, so the mask is raw keystream. Otherwise
			// AES is set up in ECB once, on first use, and encrypts the sample itself.
			if (cipher.GetCode() == 4867) {
				long counter = StringUtil.ReadInteger(sample, 0, 4, true);
				byte[] nonce = StringUtil.Slice(sample, 4, 12);
				headerCipher.InitializeSymmetricWithOptions("chacha20", HeaderKey, nonce, false, CipherMode.CBC, PaddingMode.None, "ChaChaInitialCounter=" + Convert.ToString(counter));
				sample = new byte[5];
			} else if (headerCipher.IsEmpty()) {
				headerCipher.InitializeSymmetric("aes", HeaderKey, LicenseChecker.Empty, false, CipherMode.ECB, PaddingMode.None);
			}
			return headerCipher.EncryptSymmetric(sample, 0, sample.Length, true);
		}

		// Encrypts the payload with the packet cipher.
		public byte[] Seal(byte[] payload, byte[] header, byte[] nonce, byte[] extra)
		{
			// Parameters are set on every call because one cipher object serves all packets.
			cipher.SetParameters(nonce, header, extra);
			return cipher.Encrypt(payload);
		}

		// Decrypts the payload with the packet cipher.
		public byte[] Open(byte[] payload, byte[] header, byte[] nonce)
		{
			cipher.SetParameters(nonce, header, null);
			return cipher.Decrypt(payload);
		}

		// Derives the packet protection key, IV and header key from the given secret.
		public static PacketProtector Create(byte[] secret, CipherSuite suite, long generation)
		{
			PacketProtector protector = new PacketProtector();
			// A null suite falls back to 16-byte keys, 12-byte IVs, hash algorithm 3 and code
			// 4865, as in CreateAes128Gcm, so the throw below needs a non-null suite.
			int keyLength = (suite == null) ? 16 : suite.GetKeyLength();
			int hashAlgorithm = (suite == null) ? 3 : suite.GetHashAlgorithm();
			int ivLength = (suite == null) ? 12 : suite.GetIvLength();
			protector.Secret = secret;
			protector.Key = HkdfExpandLabel(hashAlgorithm, secret, KeyLabel(generation), keyLength);
			protector.Iv = HkdfExpandLabel(hashAlgorithm, secret, IvLabel(generation), ivLength);
			protector.HeaderKey = HkdfExpandLabel(hashAlgorithm, secret, HeaderKeyLabel(generation), keyLength);
			protector.SetKeyGeneration(generation);
			int code = (suite == null) ? 4865 : suite.GetCode();
			if (code == 4865 || code == 4866) {
				// The cipher is a fresh CipherSuite, not the passed suite; a 16-byte key selects
				// AES-128-GCM and any other length AES-256-GCM.
				protector.cipher = ((keyLength == 16) ? CreateAes128Gcm() : CreateAes256Gcm());
				protector.cipher.Initialize(protector.Key, LicenseChecker.Empty);
				return protector;
			}
			if (code == 4867) {
				protector.cipher = CreateChaCha20Poly1305();
				protector.cipher.Initialize(protector.Key, LicenseChecker.Empty);
				return protector;
			}
			throw new MailException(202, "Unsupported cipher: " + suite.GetName());
		}

		// Derives the next key generation; the header key is carried over.
		public static PacketProtector UpdateKeys(PacketProtector current)
		{
			// The new secret is the current one expanded with the key-update label to its own
			// length, and Create derives a fresh key and IV from it. The header key Create derives
			// is then replaced by a copy of the current one, so header protection stays unchanged
			// across generations.
			PacketProtector next = Create(HkdfExpandLabel(current.cipher.GetHashAlgorithm(), current.Secret, KeyUpdateLabel(current.version), current.Secret.Length), current.cipher, current.version);
			next.HeaderKey = StringUtil.Clone(current.HeaderKey);
			return next;
		}

		// Derives secret for QUIC packet protection.
		public static byte[] HkdfExpandLabel(int hashAlgorithm, byte[] secret, string label, int length)
		{
			return CipherSuite.ExpandLabel(hashAlgorithm, secret, StringUtil.EncodeLabel(label), LicenseChecker.Empty, length, TlsConstants.LabelPrefix);
		}

		// Returns CipherSuite object for TLS_AES_128_GCM_SHA256. 
		public static CipherSuite CreateAes128Gcm()
		{
			return new CipherSuite("TLS_AES_128_GCM_SHA256", 4865, 0, 3, "AES-GCM", 128, 1, 0, 772);
		}

		// Returns CipherSuite object for TLS_AES_256_GCM_SHA384.
		public static CipherSuite CreateAes256Gcm()
		{
			return new CipherSuite("TLS_AES_256_GCM_SHA384", 4866, 0, 4, "AES-GCM", 256, 1, 0, 772);
		}

		// Returns CipherSuite object for TLS_CHACHA20_POLY1305_SHA256.
		public static CipherSuite CreateChaCha20Poly1305()
		{
			return new CipherSuite("TLS_CHACHA20_POLY1305_SHA256 ", 4867, 0, 3, "CHACHA20-POLY1305", 256, 1, 0, 772);
		}

		/// <summary>
		/// Only the value 1798521807 switches this label and the three below to the "quicv2"
		/// prefix.
		/// </summary>
		private static string KeyLabel(long generation)
		{
			return (generation != 1798521807) ? "quic key" : "quicv2 key";
		}

		private static string IvLabel(long generation)
		{
			return (generation != 1798521807) ? "quic iv" : "quicv2 iv";
		}

		private static string HeaderKeyLabel(long generation)
		{
			return (generation != 1798521807) ? "quic hp" : "quicv2 hp";
		}

		private static string KeyUpdateLabel(long generation)
		{
			return (generation != 1798521807) ? "quic ku" : "quicv2 ku";
		}
	}
}
