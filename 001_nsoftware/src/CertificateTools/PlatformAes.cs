using System;
using System.Security.Cryptography;

namespace CertificateTools
{
	/// <summary>
	/// The symmetric engine over the framework's own algorithms (Aes, TripleDES, DES, RC2).
	/// CipherInitializer overrides ConfigureCipher to route the FIPS cases to the CNG classes.
	/// </summary>
	internal class PlatformAes : SymmetricTransformBase
	{
		protected bool IsDecrypting
		{
			get { return Decrypting; }
			set { Decrypting = value; }
		}

		public override void SetCipherParams(string algName, byte[] keyBytes, byte[] ivBytes, bool forDecryption, CipherMode cipherMode, PaddingMode paddingMode, string cryptAlgDetails)
		{
			ConfigureCipher(algName, keyBytes, ivBytes, forDecryption, cipherMode, paddingMode, cryptAlgDetails);
		}

		/// <summary>
		/// Details are comma-separated name=value pairs ("BlockSize=128,FeedbackSize=8"); pairs
		/// without exactly one '=' and unknown names are ignored. BlockSize is applied before the
		/// IV, since changing it discards the IV.
		/// </summary>
		public virtual void ConfigureCipher(string algName, byte[] keyBytes, byte[] ivBytes, bool forDecryption, CipherMode cipherMode, PaddingMode paddingMode, string cryptAlgDetails)
		{
			string algLower = algName.ToLower();
			if (algLower.Equals("aes"))
			{
				Algorithm = Aes.Create();
			}
			else if (algLower.Equals("3des") || algLower.Equals("tripledes"))
			{
				Algorithm = TripleDES.Create();
			}
			else if (algLower.Equals("des"))
			{
				Algorithm = DES.Create();
			}
			else if (algLower.Equals("rc2"))
			{
				Algorithm = RC2.Create();
			}
			else
			{
				throw new CryptographicException("Could not create symmetric algorithm: \"" + algName + "\" not supported.");
			}

			if (cryptAlgDetails.Length > 0)
			{
				foreach (string pairStr in StringUtil.Split(cryptAlgDetails, ","))
				{
					string[] pair = StringUtil.Split(pairStr, "=");
					if (pair.Length == 2)
					{
						TextBuffer psN = new TextBuffer();
						TextBuffer psV = new TextBuffer();
						psN.Set(pair[0]);
						psV.Set(pair[1]);
						if (psN.EqualsIgnoreCase("BlockSize"))
						{
							Algorithm.BlockSize = psV.ToInt();
						}
						else if (psN.EqualsIgnoreCase("FeedbackSize"))
						{
							Algorithm.FeedbackSize = psV.ToInt();
						}
					}
				}
			}

			Algorithm.Key = keyBytes;
			// An empty IV leaves the IV the algorithm generated itself.
			if (ivBytes.Length > 0)
			{
				Algorithm.IV = ivBytes;
			}
			// 0 is no CipherMode or PaddingMode member, so it keeps the algorithm's default.
			if (cipherMode > 0)
			{
				Algorithm.Mode = cipherMode;
			}
			if (paddingMode > 0)
			{
				Algorithm.Padding = paddingMode;
			}
			IsDecrypting = forDecryption;
			Transform = forDecryption ? Algorithm.CreateDecryptor() : Algorithm.CreateEncryptor();
		}

		/// <summary>
		/// With zero padding the trailing zero bytes of the final output are stripped, keeping at
		/// least one byte.
		/// </summary>
		public override byte[] DecryptBlock(byte[] source, int offset, int count, bool eof)
		{
			byte[] res = base.DecryptBlock(source, offset, count, eof);
			if (eof && Algorithm.Padding == PaddingMode.Zeros && res.Length > 1)
			{
				int i = res.Length - 1;
				while (i > 0 && res[i] == 0) i--;
				byte[] trimmed = new byte[i + 1];
				Array.Copy(res, 0, trimmed, 0, i + 1);
				return trimmed;
			}
			return res;
		}

		/// <summary>
		/// The framework algorithms take the block modes only: CFB, OFB, CTS and the extra values 6
		/// and 7 (GCM, XTS) go to the CNG or managed engines. Names are compared as given
		/// (callers pass them lowercased).
		/// </summary>
		public static bool SupportsMode(string algorithm, CipherMode mode)
		{
			if (mode == CipherMode.CFB || mode == CipherMode.OFB || mode == CipherMode.CTS || mode == (CipherMode)6 || mode == (CipherMode)7)
			{
				return false;
			}
			return algorithm == "aes" || algorithm == "3des" || algorithm == "tripledes" || algorithm == "des" || algorithm == "rc2";
		}
	}
}
