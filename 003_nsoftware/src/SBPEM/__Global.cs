// Written from its callers (the key materials of SBPublicKeyCrypto; TElPEMProcessor, SBX509 and SBCRL show the result
// codes): the SBPEM unit's __Global is absent from the first commit. Only Decode, Encode and EncodeEx.
// Both directions follow the callers' two-pass convention: when OutSize is smaller than the result, OutSize is set to the
// size needed and nothing is written (Decode returns 7427, the Encode calls return false).
// Decode results: 0 success; 7425 not a PEM block; 7426 the block is incomplete (no END line); 7427 output buffer too
// small; 7428 encrypted block that cannot be decrypted (bad passphrase or cipher not supported) - 7428 is my own code.
// Encrypted blocks are the traditional OpenSSL form ("Proc-Type: 4,ENCRYPTED", "DEK-Info: <cipher>,<IV hex>", key from
// the passphrase by the MD5 EVP_BytesToKey rule) with DES-CBC, DES-EDE3-CBC and AES-128/192/256-CBC.
using System;
using System.Security.Cryptography;
using System.Text;

namespace SBPEM
{
	public partial class __Global
	{
		const int PEM_DECODE_RESULT_INVALID_FORMAT = 7425;
		const int PEM_DECODE_RESULT_NEED_MORE_DATA = 7426;
		const int PEM_DECODE_RESULT_NOT_ENOUGH_SPACE = 7427;
		const int PEM_DECODE_RESULT_INVALID_PASSPHRASE = 7428;

		public static int Decode(byte[] InBuffer, ref byte[] OutBuffer, string Passphrase, ref int OutSize, ref string Header)
		{
			string Text = Encoding.ASCII.GetString(InBuffer ?? new byte[0]);
			int b = Text.IndexOf("-----BEGIN ", StringComparison.Ordinal);
			if (b < 0)
				return PEM_DECODE_RESULT_INVALID_FORMAT;
			int he = Text.IndexOf("-----", b + 11, StringComparison.Ordinal);
			if (he < 0)
				return PEM_DECODE_RESULT_INVALID_FORMAT;
			string Name = Text.Substring(b + 11, he - b - 11);
			string EndLine = "-----END " + Name + "-----";
			int e = Text.IndexOf(EndLine, he + 5, StringComparison.Ordinal);
			if (e < 0)
				return PEM_DECODE_RESULT_NEED_MORE_DATA;

			string[] Lines = Text.Substring(he + 5, e - he - 5).Replace("\r", "").Split('\n');
			string DekInfo = null;
			bool Encrypted = false;
			var Body = new StringBuilder();
			foreach (string L in Lines)
			{
				int c = L.IndexOf(':');
				if (Body.Length == 0 && c > 0)
				{
					string Key = L.Substring(0, c).Trim(), Value = L.Substring(c + 1).Trim();
					if (Key == "Proc-Type")
						Encrypted = Value.EndsWith("ENCRYPTED", StringComparison.Ordinal);
					else if (Key == "DEK-Info")
						DekInfo = Value;
					continue;
				}
				Body.Append(L.Trim());
			}

			byte[] Data;
			try
			{
				Data = Convert.FromBase64String(Body.ToString());
			}
			catch (FormatException)
			{
				return PEM_DECODE_RESULT_INVALID_FORMAT;
			}
			if (Encrypted)
			{
				Data = DecryptBlock(Data, DekInfo, Passphrase);
				if (Data == null)
					return PEM_DECODE_RESULT_INVALID_PASSPHRASE;
			}

			Header = Name;
			if (OutSize < Data.Length)
			{
				OutSize = Data.Length;
				return PEM_DECODE_RESULT_NOT_ENOUGH_SPACE;
			}
			Array.Copy(Data, OutBuffer, Data.Length);
			OutSize = Data.Length;
			return 0;
		}

		/// <summary>With Encrypt set, the block is encrypted with DES-EDE3-CBC under Passphrase.</summary>
		public static bool Encode(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, string Header, bool Encrypt, string Passphrase)
		{
			return EncodeEx(InBuffer, ref OutBuffer, ref OutSize, Header, Encrypt ? 28675 : 28682, Passphrase);
		}

		/// <summary>Algorithm 28682 (identity) writes a plain block; 28674 (DES), 28675 (3DES) and 28677-28679 (AES-128/192/256)
		/// encrypt it in CBC mode. Any other algorithm fails.</summary>
		public static bool EncodeEx(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, string Header, int Algorithm, string Passphrase)
		{
			byte[] Data = InBuffer ?? new byte[0];
			var Text = new StringBuilder("-----BEGIN " + Header + "-----\r\n");
			if (Algorithm != 28682)
			{
				string Cipher = Algorithm == 28674 ? "DES-CBC" : Algorithm == 28675 ? "DES-EDE3-CBC" : Algorithm == 28677 ? "AES-128-CBC" :
					Algorithm == 28678 ? "AES-192-CBC" : Algorithm == 28679 ? "AES-256-CBC" : null;
				if (Cipher == null)
					return false;
				// The IV is made once per call pair: the sizing call and the writing call give blocks of the same length.
				SymmetricAlgorithm Alg = CreateCipher(Cipher);
				byte[] IV = new byte[Alg.BlockSize / 8];
				using (var Rng = RandomNumberGenerator.Create())
					Rng.GetBytes(IV);
				Alg.Key = DeriveKey(Passphrase, IV, Alg.KeySize / 8);
				Alg.IV = IV;
				using (ICryptoTransform T = Alg.CreateEncryptor())
					Data = T.TransformFinalBlock(Data, 0, Data.Length);
				Text.Append("Proc-Type: 4,ENCRYPTED\r\nDEK-Info: " + Cipher + "," + BitConverter.ToString(IV).Replace("-", "") + "\r\n\r\n");
			}
			string Body = SBEncoding.__Global.Base64EncodeArray(Data, true);
			Text.Append(Body).Append(Body.Length > 0 ? "\r\n" : "").Append("-----END " + Header + "-----\r\n");
			byte[] Result = Encoding.ASCII.GetBytes(Text.ToString());
			if (OutSize < Result.Length)
			{
				OutSize = Result.Length;
				return false;
			}
			Array.Copy(Result, OutBuffer, Result.Length);
			OutSize = Result.Length;
			return true;
		}

		static SymmetricAlgorithm CreateCipher(string Name)
		{
			SymmetricAlgorithm Alg;
			if (Name == "DES-CBC")
				Alg = DES.Create();
			else if (Name == "DES-EDE3-CBC")
				Alg = TripleDES.Create();
			else if (Name.StartsWith("AES-", StringComparison.Ordinal) && Name.EndsWith("-CBC", StringComparison.Ordinal))
			{
				Alg = Aes.Create();
				Alg.KeySize = int.Parse(Name.Substring(4, 3));
			}
			else
				return null;
			Alg.Mode = CipherMode.CBC;
			Alg.Padding = PaddingMode.PKCS7;
			return Alg;
		}

		/// <summary>OpenSSL's EVP_BytesToKey with MD5, one round, the first 8 IV bytes as salt.</summary>
		static byte[] DeriveKey(string Passphrase, byte[] IV, int KeyLength)
		{
			byte[] Pass = Encoding.UTF8.GetBytes(Passphrase ?? "");
			byte[] Key = new byte[KeyLength];
			byte[] Prev = new byte[0];
			using (MD5 Md5 = MD5.Create())
				for (int Done = 0; Done < KeyLength; )
				{
					byte[] Input = new byte[Prev.Length + Pass.Length + 8];
					Prev.CopyTo(Input, 0);
					Pass.CopyTo(Input, Prev.Length);
					Array.Copy(IV, 0, Input, Prev.Length + Pass.Length, 8);
					Prev = Md5.ComputeHash(Input);
					int n = Math.Min(Prev.Length, KeyLength - Done);
					Array.Copy(Prev, 0, Key, Done, n);
					Done += n;
				}
			return Key;
		}

		static byte[] DecryptBlock(byte[] Data, string DekInfo, string Passphrase)
		{
			if (DekInfo == null)
				return null;
			int c = DekInfo.IndexOf(',');
			SymmetricAlgorithm Alg = c > 0 ? CreateCipher(DekInfo.Substring(0, c).Trim()) : null;
			if (Alg == null)
				return null;
			string Hex = DekInfo.Substring(c + 1).Trim();
			if (Hex.Length != Alg.BlockSize / 4)
				return null;
			byte[] IV = new byte[Hex.Length / 2];
			for (int i = 0; i < IV.Length; i++)
				IV[i] = Convert.ToByte(Hex.Substring(2 * i, 2), 16);
			Alg.Key = DeriveKey(Passphrase, IV, Alg.KeySize / 8);
			Alg.IV = IV;
			try
			{
				using (ICryptoTransform T = Alg.CreateDecryptor())
					return T.TransformFinalBlock(Data, 0, Data.Length);
			}
			catch (CryptographicException)
			{
				return null;
			}
		}
	}
}
