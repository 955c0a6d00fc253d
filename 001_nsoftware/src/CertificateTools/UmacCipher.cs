/*
 * Exposes a block cipher with 64-bit blocks and 128-bit keys, defaulting to CBC without padding.
 * CreateEncryptor and CreateDecryptor pass the chosen mode, padding, inner key bits and round
 * count to transforms that hand block work to _vAF routines.
 */
using System.Security.Cryptography;
using CertificateTools;

namespace CertificateTools {
	internal class UmacCipher : BlockCipher {
		public const int OptionZero = 0;
		public const int OptionOne = 1;

		private int _innerKeyBits;
		private int _roundCount;

		public UmacCipher() {
			LegalKeySizesValue = new[] { new KeySizes(128, 128, 0) };
			LegalBlockSizesValue = new[] { new KeySizes(64, 64, 0) };
			// Defaults to 64 inner key bits. _roundCount stays 0 until SetRoundCount is called.
			_innerKeyBits = 64;
			BlockSizeValue = 64;
			FeedbackSizeValue = 64;
			KeySizeValue = 128;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override void GenerateKey() {
			// Draws KeySizeValue/8 = 16 random bytes.
			_lHb(CryptoRandom._zHj(KeySizeValue / 8));
		}

		public override void GenerateIV() {
			_rVI(CryptoRandom._zHj(BlockSizeValue / 8));
		}

		/// <summary>
		/// Both settings are copied into each transform at creation, so they affect only transforms
		/// created afterwards.
		/// </summary>
		public void SetInnerKeyBits(int bits) {
			_innerKeyBits = bits;
		}

		public void SetRoundCount(int rounds) {
			_roundCount = rounds;
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
			return new UmacBlockEncryptor(key, iv, ModeValue, PaddingValue, _innerKeyBits, _roundCount, FeedbackSizeValue);
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
			return new UmacBlockDecryptor(key, iv, ModeValue, PaddingValue, _innerKeyBits, _roundCount, FeedbackSizeValue);
		}
	}

	internal class UmacBlockEncryptor : CngEncryptorBase   //CryptoTransform
	{
		private int _roundCount;
		private uint[] _key = new uint[4]; // 128 bit key
		private int _innerKeyBits = 0x00000020;
		/// <summary>
		/// The base is given 8-byte blocks, and the key is converted into four words by _vAF._ImD.
		/// The field initialiser value is always replaced here.
		/// </summary>
		internal UmacBlockEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int innerKeyBits, int roundCount, int feedbackSize)
			: base(iv, 8, 8, mode, padding, feedbackSize) {
			_vAF._ImD(key, _key);
			_innerKeyBits = innerKeyBits;
			_roundCount = roundCount;
			_EtI = true;
			_9fj = true;
		}

		protected override void ProcessBlocks() {
			_vAF._vye(_Qfe, _key, _innerKeyBits, _roundCount);
		}
	}

	internal class UmacBlockDecryptor : CngDecryptorBase   // CryptoTransform
	{
		private int _roundCount;
		private uint[] _key = new uint[4]; // 128 bit key
		private int _innerKeyBits = 0x00000020;

		internal UmacBlockDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int innerKeyBits, int roundCount, int feedbackSize)
			: base(iv, 8, 8, mode, padding, feedbackSize) {
			_vAF._ImD(key, _key);
			_innerKeyBits = innerKeyBits;
			_roundCount = roundCount;
			_EtI = true;
			_9fj = true;
		}

		protected override void ProcessBlocks() {
			// CFB and OFB use only the cipher's forward direction, even for decryption, so they
			// call the same routine as the encryptor. Other modes call _OKH.
			if (_gYG == CipherMode.CFB || _gYG == CipherMode.OFB) {
				_vAF._vye(_Qfe, _key, _innerKeyBits, _roundCount);
			} else {
				_vAF._OKH(_Qfe, _key, _innerKeyBits, _roundCount);
			}
		}
	}
}
