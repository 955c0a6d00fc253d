/*
 * Derives key bytes with PBKDF2 over an HMAC chosen by name. DeriveKey passes the stored settings
 * to DeriveBytes, which splits the requested length into HMAC-sized blocks. ComputeBlock produces
 * each block by iterating the HMAC and XOR-ing every output into it.
 */
namespace CertificateTools {
	using System;

	internal class Pbkdf2Generator {
		public const int DerivedKeyErrorCode = 200;
		private String hashName = "HMACSHA1";
		private byte[] password = new byte[0]; // Password
		private byte[] salt = new byte[0]; // Salt
		private int iterations; // Iterations
		private int keySize; // KeySize
		private byte[] derivedKey; // Resulting key
		public String GetHashName() {
			return hashName;
		}
		public void SetHashName(String value) {
			hashName = value;
		}
		public byte[] GetPassword() {
			return password;
		}
		public void SetPassword(byte[] value) {
			password = value;
		}
		public byte[] GetSalt() {
			return salt;
		}
		public void SetSalt(byte[] value) {
			salt = value;
		}
		public int GetIterationCount() {
			return iterations;
		}
		public void SetIterationCount(int value) {
			iterations = value;
		}
		public int GetKeySize() {
			return keySize;
		}
		public void SetKeySize(int value) {
			keySize = value;
		}
		public byte[] DeriveKey() {
			return DeriveBytes(GetHashName(), GetPassword(), GetSalt(), GetIterationCount(), GetKeySize());
		}
		/// <summary>
		/// keyBits is in bits and is truncated to whole bytes. Example: 256 bits with a 20-byte
		/// HMAC gives 32 bytes, BlockCount 2 and a 40-byte output buffer. The first 32 bytes of
		/// that buffer are then handed to ThreadWaiter._bob with derivedKey as the target.
		/// </summary>
		public byte[] DeriveBytes(String hmacName, byte[] passwordBytes, byte[] saltBytes, int iterationCount, int keyBits) {
			keyBits = keyBits / 8;
			int hmacLength = CryptoFacade.GetHmacOutputSizeByName(hmacName);
			// Limit the key length for the algorithm selected,
			derivedKey = new byte[keyBits];
			if (keyBits > (System.Math.Pow(2.0, 32.0) - 1.0) * hmacLength) {
				throw new NativeException(DerivedKeyErrorCode, "derived key too long");
			}
			if (passwordBytes == null) {
				passwordBytes = new byte[0];
			}
			if (saltBytes == null) {
				saltBytes = new byte[0];
			}
			int blockCount = BlockCount(keyBits, hmacLength);
			byte[] output = new byte[blockCount * hmacLength];
			int outputOffset = 0;
			for (int block = 0; block < blockCount; block++) {
				ComputeBlock(hmacName, passwordBytes, saltBytes, iterationCount, block, output, outputOffset);
				outputOffset += hmacLength;
			}
            ThreadWaiter._bob(output, 0, derivedKey, 0, keyBits);
			return derivedKey;
		}
		private static void ComputeBlock(String hmacName, byte[] passwordBytes, byte[] saltBytes, int iterationCount, int blockIndex, byte[] output, int outputOffset) {
			// Block numbers are 1-based and written big-endian after the salt, so the first HMAC
			// input is the salt followed by 00 00 00 01.
			blockIndex++;
			byte[] current = new byte[saltBytes.Length + 4];
            ThreadWaiter._bob(saltBytes, 0, current, 0, saltBytes.Length);
			current[saltBytes.Length] = (byte)((blockIndex & 4278190080L) >> 24);
			current[saltBytes.Length + 1] = (byte)((blockIndex & 16711680) >> 16);
			current[saltBytes.Length + 2] = (byte)((blockIndex & 65280) >> 8);
			current[saltBytes.Length + 3] = (byte)(blockIndex & 255);
			// The block starts as all zeros, and with an iteration count of 0 or less it stays
			// zero.
			byte[] block = new byte[CryptoFacade.GetHmacOutputSizeByName(hmacName)];
			HmacFunction hmac = new HmacFunction();
			hmac.Update(hmacName, passwordBytes);
			// Each round restarts the HMAC and hashes the previous round's output, so current
			// holds the salt-and-index input only in the first round.
			for (int iq = 0; iq < iterationCount; iq++) {
				hmac.CompleteDigest();
				hmac.Write(current, true);
				current = hmac.GetDigest();
				XorInto(block, current);
			}
            ThreadWaiter._bob(block, 0, output, outputOffset, block.Length);
		}
		private static void XorInto(byte[] target, byte[] source) {
			for (int i = 0; i < target.Length; i++) {
				target[i] ^= source[i];
			}
		}
		/// <summary>
		/// Ceiling division: 32 bytes with 20-byte blocks gives 1 + 1 = 2.
		/// </summary>
		private int BlockCount(int length, int blockLength) {
			return (int)(length / blockLength + ((length % blockLength > 0) ? 1 : 0));
		}
	}
}
