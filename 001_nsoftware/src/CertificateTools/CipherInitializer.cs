/*
 * Picks a symmetric algorithm by name, applies options from a comma-separated name=value string,
 * loads key and IV, and stores an encrypting or decrypting transform in the inherited Algorithm
 * and Transform properties. When ByteConstants.IsFipsMode() is true, some AES and Triple-DES
 * combinations use CngAesAlgorithm or TripleDesManaged instead of the platform factories, and
 * "aes-gcm" is accepted only then.
 */
using System;
using System.Security.Cryptography;

namespace CertificateTools
{
	internal class CipherInitializer : PlatformAes
	{
		private const CipherMode CtsMode = (CipherMode)6;
		private const CipherMode XtsMode = (CipherMode)7;

		public override void ConfigureCipher(string algName, byte[] keyBytes, byte[] ivBytes, bool forDecryption, CipherMode cipherMode, PaddingMode paddingMode, string cryptAlgDetails)
		{
			// Cleared first so the null checks below can tell whether a FIPS branch already chose
			// a class.
			Algorithm = null;
			string algLower = algName.ToLower();
    		if (algLower.Equals("aes"))
    		{
				if (ByteConstants.IsFipsMode())
				{
					// Example: CFB with an empty details string meets the first clause, since
					// Contains is false, so CngAesAlgorithm is used; CBC with PKCS7 meets none and
					// falls through to Aes.Create().
					if ((cipherMode == CipherMode.CFB && (!cryptAlgDetails.Contains("FeedbackSize=8"))) || (cipherMode == CipherMode.CFB && cryptAlgDetails.Contains("FeedbackSize=8") && paddingMode == PaddingMode.None) || (cipherMode == CtsMode || cipherMode == XtsMode || paddingMode == PaddingMode.Zeros))
					{
						if (cipherMode == XtsMode && !CngBlockEngine.XtsSupported)
						{
							throw new CryptographicException("AES-XTS is not supported in this version of Windows when operating in FIPS mode.");
						}
						Algorithm = new CngAesAlgorithm();
					}
				}
				if (Algorithm == null)
				{
					Algorithm = Aes.Create();
				}
    		}
			else if ((algLower.Equals("3des") || algLower.Equals("tripledes")))
    		{
				if (ByteConstants.IsFipsMode())
				{
				    if ((cipherMode == CipherMode.CFB && (!cryptAlgDetails.Contains("FeedbackSize=8"))) || (cipherMode == CipherMode.CFB && cryptAlgDetails.Contains("FeedbackSize=8") && paddingMode == PaddingMode.None) || paddingMode == PaddingMode.Zeros)
				    {
						Algorithm = new TripleDesManaged();
				    }
				}
				if (Algorithm == null)
				{
					Algorithm = TripleDES.Create();
				}
    		}
    		else if (algLower.Equals("aes-gcm") && ByteConstants.IsFipsMode())
    		{
				Algorithm = new CngAesGcmAlgorithm();
    		}
			
			// Reached for unknown names and for "aes-gcm" when IsFipsMode() is false.
			if (Algorithm == null) {
				throw new CryptographicException("Could not create symmetric algorithm: \"" + algName + "\" not supported.");
			}
			
			long initialTweak = 0;
			int dataUnitLength = 0;
			if (cryptAlgDetails.Length > 0)
			{
				// Names match case-insensitively; entries that do not split into exactly two
				// parts, and unknown names, are skipped. cryptAlgDetails must be non-null because
				// Length is read unconditionally.
				String[] vals = StringUtil.Split(cryptAlgDetails, ",");
				foreach (String pairStr in vals)
				{
					String[] pair = StringUtil.Split(pairStr, "=");
					if (pair.Length == 2)
					{
						TextBuffer psN = new TextBuffer();
						TextBuffer psV = new TextBuffer();
						psN.Set(pair[0]);
						psV.Set(pair[1]);
						if (psN.EqualsIgnoreCase("AESXTSInitialTweak"))
						{
							initialTweak = psV.ToLong();
						}
						else if (psN.EqualsIgnoreCase("AESXTSDataUnitLength"))
						{
							dataUnitLength = psV.ToInt();
						}
						else if (psN.EqualsIgnoreCase("BlockSize"))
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
			
			if (Algorithm is BlockCipher)
			{
				((BlockCipher)Algorithm).SetKey(keyBytes);
				if (ivBytes.Length > 0)
				{
					((BlockCipher)Algorithm).SetIv(ivBytes);
				}
			}
			else
			{
				Algorithm.Key = keyBytes;
				if (ivBytes.Length > 0)
				{
					Algorithm.IV = ivBytes;
				}
			}
			// Zero keeps the algorithm's default, since neither enum has a member at zero.
			if (cipherMode > 0)
			{
				Algorithm.Mode = cipherMode;
			}
			if (paddingMode > 0)
			{
				Algorithm.Padding = paddingMode;
			}
			IsDecrypting = forDecryption;
			if (forDecryption)
			{
				Transform = Algorithm.CreateDecryptor();
			}
			else
			{
				Transform = Algorithm.CreateEncryptor();
			}
			// The tweak and data-unit length are forwarded only when positive and only to a
			// CngCryptoTransform; otherwise the parsed values are dropped.
			if (Transform is CngCryptoTransform)
			{
				if (initialTweak > 0)
				{
					((CngCryptoTransform)Transform).SetInitialTweak(initialTweak);
				}
				if (dataUnitLength > 0)
				{
					((CngCryptoTransform)Transform).SetDataUnitLength(dataUnitLength);
				}
			}
		}
	}
}
