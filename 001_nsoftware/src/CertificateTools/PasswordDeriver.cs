using System;
using System.Security.Cryptography;
using System.Text;

namespace CertificateTools {
	// Absent password key derivation of the transfer engine's legacy mode (EncryptionPasswordKdf 0),
	// written from its caller: key and IV bytes from the password, as OpenSSL's EVP_BytesToKey does
	// with MD5 (each block is MD5 of the previous block and the password, hashed count times; no salt
	// unless useSalt, then the 8 bytes set by SetSalt).
	internal class PasswordDeriver {
		private byte[] password = new byte[0];
		private byte[] salt = new byte[0];

		public void _e1b(string value) { password = Encoding.UTF8.GetBytes(value ?? ""); }
		public void SetSalt(byte[] value) { salt = value ?? new byte[0]; }

		public void _Z4h(int count, byte[] key, byte[] iv, bool useSalt) {
			byte[] output = new byte[key.Length + iv.Length];
			byte[] block = new byte[0];
			using (MD5 md5 = MD5.Create()) {
				for (int filled = 0; filled < output.Length; ) {
					byte[] input = new byte[block.Length + password.Length + (useSalt ? salt.Length : 0)];
					Buffer.BlockCopy(block, 0, input, 0, block.Length);
					Buffer.BlockCopy(password, 0, input, block.Length, password.Length);
					if (useSalt) Buffer.BlockCopy(salt, 0, input, block.Length + password.Length, salt.Length);
					block = md5.ComputeHash(input);
					for (int i = 1; i < count; i++) block = md5.ComputeHash(block);
					int n = Math.Min(block.Length, output.Length - filled);
					Buffer.BlockCopy(block, 0, output, filled, n);
					filled += n;
				}
			}
			Buffer.BlockCopy(output, 0, key, 0, key.Length);
			Buffer.BlockCopy(output, key.Length, iv, 0, iv.Length);
		}
	}
}
