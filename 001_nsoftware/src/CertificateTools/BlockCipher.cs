using System;
using System.Security.Cryptography;

namespace CertificateTools {
	// Absent base of the engines' own ciphers (AES, IDEA, UMAC, the AEAD modes, the CNG-style ones),
	// written from its callers: a SymmetricAlgorithm that takes its key and IV through SetKey/SetIv,
	// makes a random key and IV of its sizes, and routes the transform factories to the *Core hooks
	// that the CNG-style subclasses override. The "with IV" factories take key and nonce per call.
	internal abstract class BlockCipher : SymmetricAlgorithm {
		public virtual void SetKey(byte[] key) {
			KeyValue = (byte[])key.Clone();
			KeySizeValue = key.Length * 8;
		}
		public void _lHb(byte[] key) { SetKey(key); }
		public virtual void SetIv(byte[] iv) { IVValue = (byte[])iv.Clone(); }
		public void _rVI(byte[] iv) { SetIv(iv); }

		public override void GenerateKey() { SetKey(RandomBytes(KeySizeValue / 8)); }
		public override void GenerateIV() { GenerateIv(); }
		public virtual void GenerateIv() { SetIv(RandomBytes(BlockSizeValue / 8)); }

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) { return CreateEncryptorCore(key, iv); }
		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) { return CreateDecryptorCore(key, iv); }
		public virtual ICryptoTransform CreateEncryptorCore(byte[] key, byte[] iv) { throw new NotSupportedException(GetType().Name + " has no encryptor."); }
		public virtual ICryptoTransform CreateDecryptorCore(byte[] key, byte[] iv) { throw new NotSupportedException(GetType().Name + " has no decryptor."); }
		public virtual ICryptoTransform CreateEncryptorWithIv(byte[] key, byte[] nonce) { return CreateEncryptor(key, nonce); }
		public virtual ICryptoTransform CreateDecryptorWithIv(byte[] key, byte[] nonce) { return CreateDecryptor(key, nonce); }

		protected static byte[] RandomBytes(int n) {
			byte[] b = new byte[n];
			using (RandomNumberGenerator g = RandomNumberGenerator.Create()) g.GetBytes(b);
			return b;
		}
	}
}
