/*
 * Cipher contract: InitializeCipher takes the algorithm name, key, IV, direction, CipherMode,
 * PaddingMode and an options string, and the other members process buffer ranges, each with a
 * final flag.
 */
using System.Security.Cryptography;

namespace TlsHandshake {
public interface ICipherOps {
	void InitializeCipher(string algorithm, byte[] key, byte[] iv, bool encrypt, CipherMode cipherMode, PaddingMode paddingMode, string options);
	byte[] Encrypt(byte[] buffer, int offset, int count, bool final);
	byte[] Decrypt(byte[] buffer, int offset, int count, bool final);
	/// <summary>
	/// ProcessBlock writes into a caller-supplied output array instead of returning a new one.
	/// </summary>
	void ProcessBlock(byte[] input, int offset, byte[] output, bool final);
	byte[] EncryptBlock(byte[] buffer, int offset, int count, bool final);
	byte[] DecryptBlock(byte[] buffer, int offset, int count, bool final);
}
}
