/*
 * Base for authenticated ciphers that stores a tag, a tag length in bits and associated data next
 * to the inherited key and IV. Every Create call is routed to two abstract core factories.
 * Encryptors and decryptors take whatever associated data and tag are stored at call time, so the
 * setters must run before any Create call. Static helpers map the two algorithm names to the codes
 * 0 and 1 and back.
 */
namespace TlsHandshake {
#pragma warning disable 1591

	using System;

	internal abstract class AeadSymmetricAlgorithm : BlockCipherBase {
		public const int ProviderCode = 2001;
		public const int AesGcmAlgorithm = 0;
		public const int ChaCha20Poly1305Algorithm = 1;
		public const int NoneAlgorithm = 2;
		public const string AesGcmAlgorithmName = "AES-GCM";
		public const string ChaCha20Poly1305AlgorithmName = "CHACHA20-POLY1305";
		public const string InvalidAlgorithmName = "Invalid";
		protected byte[] tag = new byte[0];
		private int tagLength;
		private byte[] associatedData = new byte[0];
		/// <summary>
		/// Accepted tag lengths in bits, read by IsValidTagSize; it is never assigned here, so a
		/// derived type must set it before SetTagLength gets a nonzero value.
		/// </summary>
		protected System.Security.Cryptography.KeySizes[] validTagSizes;

		public virtual void SetAssociatedData(byte[] value) {
			// Cloned, so later changes to the caller's array do not alter the stored data;
			// GetAssociatedData, by contrast, hands out the stored array itself.
			this.associatedData = ((byte[])(value.Clone()));
			return;
		}

		public virtual byte[] GetAssociatedData() {
			return this.associatedData;
		}

		public virtual void SetTag(byte[] value) {
			// Stored by reference, not copied; decryptors created afterwards receive this array as
			// the expected tag.
			this.tag = value;
			return;
		}

		public virtual byte[] GetTag() {
			return this.tag;
		}

		public virtual int GetTagLength() {
			return this.tagLength;
		}

		public virtual void SetTagLength(int value) {
			// Zero skips validation; any other value must match a listed size, so 128 passes a
			// range of 96 to 128 in steps of 8.
			if (((value != 0) && !this.IsValidTagSize(value))) {
				throw new System.Security.Cryptography.CryptographicException("Tag length is not valid.");
			}
			this.tagLength = value;
			return;
		}

		public override void SetIvValue(byte[] value) {
			this.IVValue = ((byte[])(value.Clone()));
			return;
		}

		public virtual bool TrySetIv(byte[] value) {
			// The length arrives in bytes but is checked in bits, so a 12-byte value is tested as
			// 96; the base check accepts every size.
			if (this.IsValidIvSize((value.Length * 8))) {
				this.IVValue = ((byte[])(value.Clone()));
				return true;
			}
			return false;
		}

		public override System.Security.Cryptography.ICryptoTransform CreateEncryptor() {
			// Only encryption generates a missing key; CreateDecryptor passes KeyValue through as
			// it is.
			if ((this.KeyValue == null)) {
				this.GenerateKey();
			}
			return this.CreateEncryptorWithAad(this.KeyValue, this.IVValue, this.associatedData);
		}

		public override System.Security.Cryptography.ICryptoTransform CreateDecryptor() {
			return this.CreateDecryptorWithAad(this.KeyValue, this.IVValue, this.associatedData);
		}

		public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
			return this.CreateEncryptorCore(key, iv, this.associatedData);
		}

		public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
			return this.CreateDecryptorCore(key, iv, this.associatedData, this.tag);
		}

		public ICryptoBlockTransform CreateEncryptorWithAad(byte[] key, byte[] iv, byte[] aad) {
			return this.CreateEncryptorCore(key, iv, aad);
		}

		public ICryptoBlockTransform CreateDecryptorWithAad(byte[] key, byte[] iv, byte[] aad) {
			return this.CreateDecryptorCore(key, iv, aad, this.tag);
		}

		public abstract ICryptoBlockTransform CreateEncryptorCore(byte[] p0, byte[] p1, byte[] p2);

		public abstract ICryptoBlockTransform CreateDecryptorCore(byte[] p0, byte[] p1, byte[] p2, byte[] p3);

		private bool IsValidTagSize(int bitLength) {
			for (int i = 0; (i < this.validTagSizes.Length); i += 1) {
				System.Security.Cryptography.KeySizes sizes = this.validTagSizes[i];
				// Steps from MinSize up to MaxSize by SkipSize; a SkipSize of zero tests MinSize
				// alone and breaks, which keeps the loop from running forever.
				for (int size = sizes.MinSize; (size <= sizes.MaxSize); size += sizes.SkipSize) {
					if ((size == bitLength)) {
						return true;
					}
					if ((sizes.SkipSize == 0)) {
						break;
					}
				}
			}
			return false;
		}

		protected virtual bool IsValidIvSize(int bitLength) {
			return true;
		}

		public static int ParseAlgorithm(string algorithm) {
			// Upper-casing with the invariant culture makes the match case-insensitive, so
			// "aes-gcm" yields 0.
			algorithm = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			if (AeadSymmetricAlgorithm.AesGcmAlgorithmName.Equals(algorithm)) {
				return 0;
			}
			if (AeadSymmetricAlgorithm.ChaCha20Poly1305AlgorithmName.Equals(algorithm)) {
				return 1;
			}
			throw new System.Security.Cryptography.CryptographicException(("Cryptographic algorithm " + (algorithm + " is not supported.")));
		}

		public static string GetAlgorithmName(int algorithm) {
			if ((algorithm == 0)) {
				return AeadSymmetricAlgorithm.AesGcmAlgorithmName;
			}
			if ((algorithm == 1)) {
				return AeadSymmetricAlgorithm.ChaCha20Poly1305AlgorithmName;
			}
			// Any other code, including NoneAlgorithm (2), has no name of its own.
			return AeadSymmetricAlgorithm.InvalidAlgorithmName;
		}


#pragma warning restore 1591
	}
}
