/*
 * Decrypting IDEA transform with 8-byte blocks and IV; ProcessBlock runs IdeaCore.CipherBlock on
 * the base Block using the schedule built here.
 */
using System.Security.Cryptography;

namespace CertificateTools
{
	/// <summary>
	/// Implementation of IDEA algorithm (decryption), despite its name; IdeaCipher.CreateDecryptor returns it.
	/// </summary>
	internal class IdeaEncryptor : CngDecryptorBase
	{
		private ushort[] _keySchedule = new ushort[52];
		
		internal IdeaEncryptor(byte[] key, byte[] iv, CipherMode cipherMode, PaddingMode paddingMode, int feedbackSize) : base(iv, 8, 8, cipherMode, paddingMode, feedbackSize) {
			// OFB and CFB only encrypt the feedback, so they need the forward schedule.
			if (Mode == CipherMode.OFB || Mode == CipherMode.CFB) {
				IdeaCore.ExpandKey(key, _keySchedule);
			}
			else {
				IdeaCore.InvertKey(key, _keySchedule);
			}
			
			IsKeySet = true;
			IsInitialized = true;
		}

		protected override void ProcessBlock() {
			IdeaCore.CipherBlock(Block, _keySchedule);
		}
	}
}
