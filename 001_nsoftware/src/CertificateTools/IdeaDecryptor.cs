using System.Security.Cryptography;

namespace CertificateTools
{
	/// <summary>
	/// Implementation of IDEA algorithm (encryption), despite its name; IdeaCipher.CreateEncryptor returns it.
	/// </summary>
	internal class IdeaDecryptor : CngEncryptorBase
	{
		/// <summary>
		/// 52 subkeys: six per round for eight rounds, plus four for the output step.
		/// </summary>
		private ushort[] _keySchedule = new ushort[52];
		
		internal IdeaDecryptor(byte[] key, byte[] iv, CipherMode cipherMode, PaddingMode paddingMode, int feedbackSize) : base(iv, 8, 8, cipherMode, paddingMode, feedbackSize) {
			// Always uses the forward schedule, whatever the mode.
			IdeaCore.ExpandKey(key, _keySchedule);

			IsKeySet = true;
			IsInitialized = true;
		}

		protected override void ProcessBlock() {
			IdeaCore.CipherBlock(Block, _keySchedule);
		}
	}
}
