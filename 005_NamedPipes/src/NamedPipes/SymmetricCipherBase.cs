/*
 * Drives a wrapped SymmetricAlgorithm through its current ICryptoTransform in chunks. EncryptBlock
 * configures IV, tag length, additional data and mode on the cipher, which must be an
 * AeadAlgorithmBase, then builds Transform for the direction in IsDecrypting; the chunk methods
 * need Transform set first. On the final chunk, DecryptBlock appends the transform's tag to the
 * output, while ProcessFinal strips the tag off the end of the input and hands it to the transform
 * before finishing.
 */
using System;
using System.Security.Cryptography;

namespace NamedPipes
{
	internal abstract class SymmetricCipherBase : ISymmetricCipher
	{
		protected SymmetricAlgorithm Cipher;

		protected ICryptoTransform Transform;

		protected bool IsDecrypting;

		public abstract void Initialize(string algorithm, byte[] key, byte[] iv, bool decrypting, CipherMode mode, PaddingMode padding, string options);

		public byte[] Encrypt(byte[] input, int offset, int count, bool isFinal)
		{
			byte[] ret;
			if (isFinal) {
				ret = Transform.TransformFinalBlock(input, offset, count);
			} else {
				byte[] output = new byte[count];
				int written = Transform.TransformBlock(input, offset, count, output, 0);
				// A non-final TransformBlock may report fewer bytes than count, so the result is
				// trimmed; 20 in and 16 written give 16 bytes.
				if (written != count) {
					byte[] trimmed = new byte[written];
					Array.Copy(output, 0, trimmed, 0, written);
					output = trimmed;
				}
				ret = output;
			}
			return ret;
		}

        public virtual byte[] Decrypt(byte[] input, int offset, int count, bool isFinal)
        {
			byte[] ret;
			if (isFinal) {
				ret = Transform.TransformFinalBlock(input, offset, count);
			} else {
				byte[] output = new byte[count];
				int written = Transform.TransformBlock(input, offset, count, output, 0);
				if (written != count) {
					byte[] trimmed = new byte[written];
					Array.Copy(output, 0, trimmed, 0, written);
					output = trimmed;
				}
				ret = output;
			}
			return ret;
		}

        public void EncryptBlock(byte[] iv, int tagLength, byte[] additionalData, bool setMode)
        {
			// An empty IV leaves the current one in place; tag length arrives in bytes and is set
			// in bits, so 16 becomes 128.
			if (iv.Length != 0) {
				if (Cipher is SymmetricAlgorithmBase) {
					((SymmetricAlgorithmBase)Cipher).SetIv(iv);
				} else {
					Cipher.IV = iv;
				}
			}
			((AeadAlgorithmBase)Cipher).SetTagLength(tagLength * 8);
			((AeadAlgorithmBase)Cipher).SetAdditionalData(additionalData);
			// Mode is switched only when the cipher implements IModeSettable and setMode is true.
			if (Cipher is IModeSettable & setMode) {
				((IModeSettable)Cipher).SetMode(true);
			}
			if (IsDecrypting) {
				Transform = Cipher.CreateDecryptor();
			} else {
				Transform = Cipher.CreateEncryptor();
			}
		}

		public byte[] DecryptBlock(byte[] input, int offset, int count, bool isFinal)
        {
			byte[] ret;
			if (isFinal) {
				byte[] output = Transform.TransformFinalBlock(input, offset, count);
				byte[] tag = ((ICipherTransform)Transform).GetFinalBlock();
				// Output and tag are joined; 10 bytes plus a 16-byte tag give 26.
				ret = new byte[output.Length + tag.Length];
				Array.Copy(output, 0, ret, 0, output.Length);
				Array.Copy(tag, 0, ret, output.Length, tag.Length);
			} else {
				byte[] output = new byte[count];
				int written = Transform.TransformBlock(input, offset, count, output, 0);
				if (written != count) {
					byte[] trimmed = new byte[written];
					Array.Copy(output, 0, trimmed, 0, written);
					output = trimmed;
				}
				ret = output;
			}
			return ret;
		}

		public byte[] ProcessFinal(byte[] input, int offset, int count, bool isFinal)
        {
			byte[] ret;
			if (isFinal) {
				// The last GetTagLength()/8 bytes are the tag: with a 128-bit tag and count 42,
				// bytes 26 to 41 go to SetFinalBlock and only the first 26 are transformed.
				byte[] tag = new byte[((AeadAlgorithmBase)Cipher).GetTagLength() / 8];
				Array.Copy(input, offset + count - tag.Length, tag, 0, tag.Length);
				((ICipherTransform)Transform).SetFinalBlock(tag);
				ret = Transform.TransformFinalBlock(input, offset, count - tag.Length);
			} else {
				byte[] output = new byte[count];
				int written = Transform.TransformBlock(input, offset, count, output, 0);
				if (written != count) {
					byte[] trimmed = new byte[written];
					Array.Copy(output, 0, trimmed, 0, written);
					output = trimmed;
				}
				ret = output;
			}
			return ret;
		}
	}
}
