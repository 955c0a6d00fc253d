using System.Security.Cryptography;

namespace CertificateTools
{
	/// <summary>
	/// IDEA symmetric encryption algorithm.
	/// </summary>
	internal class IdeaCipher : BlockCipher
	{
		public IdeaCipher()
		{
			// Key and block sizes are fixed at 128 and 64 bits. The defaults are CBC with no
			// padding.
			LegalKeySizesValue = new KeySizes[1] { new KeySizes(128, 128, 0) };
			LegalBlockSizesValue = new KeySizes[1] { new KeySizes(64, 64, 0) };

			BlockSizeValue = 64;
			FeedbackSizeValue = 64;
			KeySizeValue = 128;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		#region SymmetricAlgorithm implementation
		///<summary>
		///Derived from SymmetricAlgorithm base class. 
		///</summary>
		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) {
			// Mode, padding and feedback size are passed by value, so later changes do not affect
			// transforms already created. IdeaDecryptor is the encrypting transform (encryptor base,
			// forward key schedule); IdeaEncryptor is the decrypting one.
			return new IdeaDecryptor(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
		}
		
		///<summary>
		///Derived from SymmetricAlgorithm base class. 
		///</summary>
		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
			return new IdeaEncryptor(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
		}

		///<summary>
		///Derived from SymmetricAlgorithm base class. 
		///</summary>
		public override void GenerateKey() {
			// 16 random bytes for the 128-bit key.
			SetKey(CryptoRandom.GetBytes(KeySizeValue / 8));
		}
		
		///<summary>
		///Derived from SymmetricAlgorithm base class. 
		///</summary>
		public override void GenerateIV() {
			// 8 random bytes, one 64-bit block.
			SetIv(CryptoRandom.GetBytes(BlockSizeValue / 8));
		}

		///<summary>
		///Sets the key of the algorithm. 
		///</summary>
		public override void SetKey(byte[] key) {
			base.SetKey(key);
		}
		#endregion
	}
}
