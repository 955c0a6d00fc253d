// Minimal declaration: the first-commit TElECIESCrypto stays out (it rests on the absent ECIES common/constant units, SBAEAD,
// SBEncryptedKeyInfo and others); only the members Core.CryptoEngine names. The settings are held; every encryption and decryption
// call raises "unsupported": ECIES is not in the build.
namespace SBECIESCrypto
{
	public class TElECIESCrypto : SBBaseClasses.TSBDisposableBase
	{
		public SBPublicKeyCrypto.TElECKeyMaterial KeyMaterial;
		public SBSymmetricCrypto.TSBSymmetricCipherPadding Padding;
		public SBSymmetricCrypto.TSBSymmetricCryptoEncoding InputEncoding, OutputEncoding;
		public event SBTypes.TSBProgressEvent OnProgress;

		public TElECIESCrypto(int Algorithm, int EncAlgorithm, int HashAlgorithm, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
		}

		static void Unsupported()
		{
			throw new System.NotSupportedException("ECIES is not in the build");
		}

		public void Encrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize) { Unsupported(); }
		public void Encrypt(System.IO.Stream Source, System.IO.Stream Dest) { Unsupported(); }
		public void Decrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize) { Unsupported(); }
		public void Decrypt(System.IO.Stream Source, System.IO.Stream Dest, long Count) { Unsupported(); }
		public void InitializeEncryption() { Unsupported(); }
		public void InitializeDecryption() { Unsupported(); }
		public void EncryptUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize) { Unsupported(); }
		public void DecryptUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize) { Unsupported(); }
		public void FinalizeEncryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize) { Unsupported(); }
		public void FinalizeDecryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize) { Unsupported(); }
	}
}
