/*
 * Wraps an ICryptoTransform from an AeadAlgorithm so data can be fed in chunks, with the last
 * chunk finishing the stream. EncryptBlock sets the algorithm's IV, tag length and associated data
 * and then creates the transform, so it must run before any of the processing methods. On the
 * encrypting side, DecryptBlock appends the tag to the final output. ProcessFinal expects that
 * same layout: it strips the trailing tag and hands it to the transform before the last call.
 */
using System;
using System.Security.Cryptography;

namespace AeadCipher
{
	internal abstract class AeadTransformer : IBlockCipher
	{
		protected SymmetricAlgorithm Algorithm;

		/// <summary>
		/// Null until EncryptBlock runs. Encrypt, Decrypt, DecryptBlock and ProcessFinal all use
		/// it.
		/// </summary>
		protected ICryptoTransform transform;

		/// <summary>
		/// EncryptBlock reads this to decide whether to create a decryptor or an encryptor.
		/// </summary>
		protected bool decrypting;

		public byte[] Encrypt(byte[] input, int offset, int count, bool final)
		{
			byte[] result;
			if (final)
			{
				result = this.transform.TransformFinalBlock(input, offset, count);
			}
			else
			{
				// TransformBlock may write fewer bytes than it reads, so the buffer is sized to
				// the input and then trimmed to the count actually written.
				result = new byte[count];
				int written = this.transform.TransformBlock(input, offset, count, result, 0);
				if (written != count)
				{
					byte[] trimmed = new byte[written];
					Array.Copy(result, 0, trimmed, 0, written);
					result = trimmed;
				}
			}
			return result;
		}

		public virtual byte[] Decrypt(byte[] input, int offset, int count, bool final)
		{
			byte[] result;
			if (final)
			{
				result = this.transform.TransformFinalBlock(input, offset, count);
			}
			else
			{
				result = new byte[count];
				int written = this.transform.TransformBlock(input, offset, count, result, 0);
				if (written != count)
				{
					byte[] trimmed = new byte[written];
					Array.Copy(result, 0, trimmed, 0, written);
					result = trimmed;
				}
			}
			return result;
		}

		public void EncryptBlock(byte[] iv, int tagLength, byte[] associatedData, bool configureMode)
		{
			// An empty IV keeps the algorithm's current one. The tag length arrives in bytes and
			// is stored in bits, so 16 becomes 128, and an invalid nonzero size throws from
			// SetTagLength.
			if (iv.Length != 0)
			{
				if (this.Algorithm is SymmetricAlgorithmBase)
				{
					((SymmetricAlgorithmBase)this.Algorithm).SetIv(iv);
				}
				else
				{
					this.Algorithm.IV = iv;
				}
			}
			((AeadAlgorithm)this.Algorithm).SetTagLength(tagLength * 8);
			((AeadAlgorithm)this.Algorithm).SetAssociatedData(associatedData);
			// _GDB is called only when the caller asks for it and the algorithm implements
			// IGcmMode.
			if (this.Algorithm is IGcmMode & configureMode)
			{
				((IGcmMode)this.Algorithm)._GDB(true);
			}
			if (this.decrypting)
			{
				// The transform is built last so it picks up the IV, tag length and associated
				// data set above.
				this.transform = this.Algorithm.CreateDecryptor();
				return;
			}
			this.transform = this.Algorithm.CreateEncryptor();
		}

		public abstract void Initialize(string algorithm, byte[] key, byte[] iv, bool decrypt, CipherMode mode, PaddingMode padding, string options);

		public byte[] DecryptBlock(byte[] input, int offset, int count, bool final)
		{
			byte[] result;
			if (final)
			{
				byte[] output = this.transform.TransformFinalBlock(input, offset, count);
				// The transform must implement IDecryptor. The result is the final bytes followed
				// by the tag, so a 5-byte tail with a 16-byte tag gives 21 bytes.
				byte[] tag = ((IDecryptor)this.transform).GetFinalBlock();
				result = new byte[output.Length + tag.Length];
				Array.Copy(output, 0, result, 0, output.Length);
				Array.Copy(tag, 0, result, output.Length, tag.Length);
			}
			else
			{
				result = new byte[count];
				int written = this.transform.TransformBlock(input, offset, count, result, 0);
				if (written != count)
				{
					byte[] trimmed = new byte[written];
					Array.Copy(result, 0, trimmed, 0, written);
					result = trimmed;
				}
			}
			return result;
		}

		public byte[] ProcessFinal(byte[] input, int offset, int count, bool final)
		{
			byte[] result;
			if (final)
			{
				// Example: 40 final bytes with a 128-bit tag take bytes 24 to 39 as the tag and
				// transform only the first 24. Input shorter than the tag makes the copy index
				// negative and throws.
				byte[] tag = new byte[((AeadAlgorithm)this.Algorithm).GetTagLength() / 8];
				Array.Copy(input, offset + count - tag.Length, tag, 0, tag.Length);
				((IDecryptor)this.transform).SetFinalBlock(tag);
				result = this.transform.TransformFinalBlock(input, offset, count - tag.Length);
			}
			else
			{
				result = new byte[count];
				int written = this.transform.TransformBlock(input, offset, count, result, 0);
				if (written != count)
				{
					byte[] trimmed = new byte[written];
					Array.Copy(result, 0, trimmed, 0, written);
					result = trimmed;
				}
			}
			return result;
		}
	}
}
