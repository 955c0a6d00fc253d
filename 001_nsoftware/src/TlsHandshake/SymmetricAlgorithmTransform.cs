/*
 * Wraps a framework symmetric algorithm chosen by name. InitializeCipher builds it, applies
 * options, key, IV, mode and padding, and stores either a decryptor or an encryptor for the base
 * class to run. Decrypt strips trailing zero bytes from the final output under zero padding, and
 * IsSupported reports which name and mode pairs are accepted.
 */
using System;
using System.Security.Cryptography;

namespace TlsHandshake
{
	internal class SymmetricAlgorithmTransform : SymmetricCipherWrapper
	{
		public override void InitializeCipher(string algorithm, byte[] key, byte[] iv, bool decrypt, CipherMode mode, PaddingMode padding, string options)
		{
			// Names are compared after lower-casing, so "AES" and "aes" both match.
			var algorithmName = algorithm.ToLower();
			if(algorithmName.Equals("aes"))
			{
				symmetricAlgorithm = Aes.Create();
			}
			else if(algorithmName.Equals("3des") || algorithmName.Equals("tripledes"))
			{
				symmetricAlgorithm = TripleDES.Create();
			}
			else if(algorithmName.Equals("des"))
			{
				symmetricAlgorithm = DES.Create();
			}
			else if(algorithmName.Equals("rc2"))
			{
				symmetricAlgorithm = RC2.Create();
			}
			else
			{
				throw new CryptographicException("Could not create symmetric algorithm: \"" + algorithm + "\" not supported.");
			}
			// Options are comma-separated Name=Value pairs such as "BlockSize=128,FeedbackSize=8",
			// and any pair that does not split into exactly two parts or has another name is
			// ignored. They are applied before the IV because setting BlockSize discards any IV
			// already set.
			if(options.Length > 0)
			{
				foreach (var param in StringUtil.Split(options, ","))
				{
					var parts = StringUtil.Split(param, "=");
					if (parts.Length == 2)
					{
						var name = new TextBuffer();
						var value = new TextBuffer();
						name.Append(parts[0]);
						value.Append(parts[1]);
						if(name.Matches("BlockSize"))
							symmetricAlgorithm.BlockSize = value.ToInt32();
						else if(name.Matches("FeedbackSize"))
							symmetricAlgorithm.FeedbackSize = value.ToInt32();
					}
				}
			}
			
			symmetricAlgorithm.Key = key;
			// An empty IV leaves the algorithm's own IV in place.
			if(iv.Length != 0)
				symmetricAlgorithm.IV = iv;
			// CipherMode and PaddingMode values start at 1, so 0 keeps the algorithm's default.
			if(mode > 0)
				symmetricAlgorithm.Mode = mode;
			if(padding > 0)
				symmetricAlgorithm.Padding = padding;
			isDecrypting = decrypt;
			if(decrypt)
				transform = symmetricAlgorithm.CreateDecryptor();
			else
				transform = symmetricAlgorithm.CreateEncryptor();
		}

		protected static readonly Type AesProviderType = Type.GetType("System.Security.Cryptography.AesCryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

		public override byte[] Decrypt(byte[] input, int offset, int count, bool isFinal)
		{
			// Zero padding cannot be told apart from trailing zero plaintext, so the final output
			// is cut after its last nonzero byte.
			if (isFinal && symmetricAlgorithm.Padding == PaddingMode.Zeros)
			{
				var res =  base.Decrypt(input, offset, count, isFinal);
				var i = res.Length - 1;
				if (i > 0)
				{
					// The loop stops at index 0, so at least one byte always remains: [5,7,0,0]
					// becomes [5,7] and [0,0,0] becomes [0].
					for (; i > 0; i--)
					{
						if (res[i] != 0)
							break;
					}
					var retval = new byte[i + 1]; 
					Array.Copy(res, 0, retval, 0, i + 1);
					return retval;
				}
				return res;
			}
			return base.Decrypt(input, offset, count, isFinal);
		}


		/// <summary>
		/// Determines if combination of algorithm and cipher mode is supported.
		/// </summary>
		public static bool IsSupported(string algorithm, CipherMode mode)
		{
			// These modes are rejected for every algorithm.
			if (mode == CipherMode.CFB ||
				mode == CipherMode.OFB ||
				mode == CipherMode.CTS ||
				mode == (CipherMode)6 ||
				mode == (CipherMode)7)
				return false;
			// Names are compared exactly here, so "AES" returns false.
			if(algorithm == "aes" || 
				algorithm == "3des" || 
				algorithm == "tripledes" || 
				algorithm == "des" || 
				algorithm == "rc2")
				return true;
			return false;
		}
	}
}
