// Absent from the first commit, written from their caller, the first-commit TElSSHKey.ParsePuttyPrivateKey: the
// PuTTY key file's names and helpers, and the writer of the same form (SavePrivateKey in kfPuTTY/kfPuTTY3). A PuTTY key
// file is "Name: value" lines ("PuTTY-User-Key-File-2/3: <algorithm>", Encryption, Comment, Public-Lines with the base64 public blob, for version 3 with encryption the Argon2 key derivation
// fields, Private-Lines with the base64 private blob, Private-MAC). Version 2: the AES-256-CBC key is SHA-1(0,0,0,0 |
// passphrase) | SHA-1(0,0,0,1 | passphrase) cut to 32 bytes with a zero IV; the MAC is HMAC-SHA1 under SHA-1("putty-private-
// key-file-mac-key" | passphrase). Version 3: Argon2 gives 80 bytes (key, IV, MAC key); the MAC is HMAC-SHA256 (empty key
// when the file is not encrypted). The private blob holds, by algorithm: RSA mpint d, p, q, iqmp; DSA mpint x; ECDSA mpint d;
// EdDSA string k.
using System;
using System.Security.Cryptography;
using SBBaseClasses;
using SBTypes;
using SBPublicKeyCrypto;

namespace SBSSHKeyStorage
{
	public partial class TElSSHKey
	{
		static readonly byte[] PUTTYKEY_ID_V2 = Name("PuTTY-User-Key-File-2: "), PUTTYKEY_ID_V3 = Name("PuTTY-User-Key-File-3: ");
		static readonly byte[] PUTTYKEY_ALG_RSA = Name("ssh-rsa"), PUTTYKEY_ALG_DSS = Name("ssh-dss"), PUTTYKEY_ALG_ED25519 = Name("ssh-ed25519"),
			PUTTYKEY_ALG_ECDSA = Name("ecdsa-sha2-"), PUTTYKEY_ALG_MLDSA_44 = Name("ssh-mldsa-44"), PUTTYKEY_ALG_MLDSA_65 = Name("ssh-mldsa-65"),
			PUTTYKEY_ALG_MLDSA_87 = Name("ssh-mldsa-87"), PUTTYKEY_ALG_MLDSA_GENERIC_NONSTANDARD = Name("ssh-mldsa");
		static readonly byte[] PUTTYKEY_ENCRYPTION_AES = Name("aes256-cbc"), PUTTYKEY_ENCRYPTION_NONE = Name("none");
		static readonly byte[] PUTTYKEY_FIELD_ENCRYPTION = Name("Encryption: "), PUTTYKEY_FIELD_COMMENT = Name("Comment: "),
			PUTTYKEY_FIELD_PUBLICLINES = Name("Public-Lines: "), PUTTYKEY_FIELD_PRIVATELINES = Name("Private-Lines: "),
			PUTTYKEY_FIELD_PRIVATEMAC = Name("Private-MAC: "), PUTTYKEY_FIELD_KEYDERIVE = Name("Key-Derivation: "),
			PUTTYKEY_FIELD_ARGON2MEMORY = Name("Argon2-Memory: "), PUTTYKEY_FIELD_ARGON2PASSES = Name("Argon2-Passes: "),
			PUTTYKEY_FIELD_ARGON2PARALLELISM = Name("Argon2-Parallelism: "), PUTTYKEY_FIELD_ARGON2SALT = Name("Argon2-Salt: ");

		static byte[] Name(string S) { return System.Text.Encoding.ASCII.GetBytes(S); }

		/// <summary>The line "FieldName value" at Index (Size bytes available): Value is the text up to the line end; the result is
		/// the number of bytes the line takes with its line end, 0 when the line is not this field.</summary>
		static int ReadPacket(byte[] Buffer, int Index, int Size, byte[] FieldName, ref byte[] Value)
		{
			if (Size < FieldName.Length || !SBBufferUtils.__Global.CompareMem(Buffer, Index, FieldName, 0, FieldName.Length))
				return 0;
			int E = Index + FieldName.Length, End = Index + Size;
			while (E < End && Buffer[E] != 13 && Buffer[E] != 10)
				E++;
			Value = SBBufferUtils.__Global.CloneArray(Buffer, Index + FieldName.Length, E - Index - FieldName.Length);
			if (E < End && Buffer[E] == 13)
				E++;
			if (E < End && Buffer[E] == 10)
				E++;
			return E - Index;
		}

		/// <summary>Lines base64 lines at Index joined into Value; the result is the bytes taken, 0 when fewer lines are there.</summary>
		static int ReadBin64(byte[] Buffer, int Index, int Size, int Lines, ref byte[] Value)
		{
			var Text = new System.IO.MemoryStream();
			int P = Index, End = Index + Size;
			for (int L = 0; L < Lines; L++)
			{
				if (P >= End)
					return 0;
				int E = P;
				while (E < End && Buffer[E] != 13 && Buffer[E] != 10)
					E++;
				Text.Write(Buffer, P, E - P);
				if (E < End && Buffer[E] == 13)
					E++;
				if (E < End && Buffer[E] == 10)
					E++;
				P = E;
			}
			Value = Text.ToArray();
			return P - Index;
		}

		/// <summary>The number in S (Code 0), or Code 1 when S is no number.</summary>
		static void Val(string S, ref int Value, ref int Code)
		{
			Code = int.TryParse(S, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out Value) ? 0 : 1;
		}

		/// <summary>AES-256-CBC decryption in place, without padding.</summary>
		static bool DecryptData(byte[] Buffer, int Index, int Size, byte[] Key, byte[] IV)
		{
			if (Size % 16 != 0)
				return false;
			using (var A = Aes.Create())
			{
				A.Mode = CipherMode.CBC;
				A.Padding = PaddingMode.None;
				using (ICryptoTransform T = A.CreateDecryptor(Key, IV))
					T.TransformBlock(Buffer, Index, Size, Buffer, Index);
			}
			return true;
		}

		/// <summary>The private values from the (decrypted) private blob, by the algorithm the public blob set. A blob that does not
		/// parse (a wrong passphrase) leaves the values as they are: the caller's MAC check reports it.</summary>
		void ParsePrivateKeyData(byte[] Buffer, int Index, int Size)
		{
			try
			{
				ParsePrivateKeyValues(Buffer, Index, Index + Size);
			}
			catch (ESecureBlackboxError)
			{
			}
		}

		void ParsePrivateKeyValues(byte[] Buffer, int I, int End)
		{
			switch (FAlgorithm)
			{
				case KeyAlgorithmRsa:
				{
					FRSAPrivateExponent = Next(Buffer, ref I, End);
					FRSAP = Next(Buffer, ref I, End);
					FRSAQ = Next(Buffer, ref I, End);
					FRSAIQMP = Next(Buffer, ref I, End);
					TrimParams();
					var K = new TElRSAKeyMaterial();
					byte[] Blob = null;
					int L = 0;
					K.EncodePrivateKey(FRSAPublicModulus, 0, FRSAPublicModulus.Length, FRSAPublicExponent, 0, FRSAPublicExponent.Length, FRSAPrivateExponent, 0,
						FRSAPrivateExponent.Length, FRSAP, 0, FRSAP.Length, FRSAQ, 0, FRSAQ.Length, ref Blob, 0, ref L);
					Blob = new byte[L];
					K.EncodePrivateKey(FRSAPublicModulus, 0, FRSAPublicModulus.Length, FRSAPublicExponent, 0, FRSAPublicExponent.Length, FRSAPrivateExponent, 0,
						FRSAPrivateExponent.Length, FRSAP, 0, FRSAP.Length, FRSAQ, 0, FRSAQ.Length, ref Blob, 0, ref L);
					FKeyBlob = SBBufferUtils.__Global.CloneArray(Blob, 0, L);
					break;
				}
				case KeyAlgorithmDsa:
					DsaX = Next(Buffer, ref I, End);
					TrimParams();
					FKeyBlob = Cl(DsaX);
					break;
				case KeyAlgorithmEc:
					FECCD = Next(Buffer, ref I, End);
					TrimParams();
					FKeyBlob = Cl(FECCD);
					break;
				case KeyAlgorithmEd25519:
				{
					byte[] K = Next(Buffer, ref I, End);
					FECEdPrivate = SBBufferUtils.__Global.CloneArray(K, 0, Math.Min(K.Length, FCurveID == 13 ? 57 : 32));
					FKeyBlob = Cl(FECEdPrivate);
					break;
				}
				default:
					throw Unsupported("PuTTY private key of this algorithm");
			}
		}

		static bool ByteArrayToDigest256(byte[] Buffer, int Index, ref TMessageDigest256 Digest)
		{
			if (Buffer == null || Buffer.Length - Index != 32)
				return false;
			Digest.Bytes = SBBufferUtils.__Global.CloneArray(Buffer, Index, 32);
			return true;
		}

		/// <summary>A SHA-1 digest from its 40 hexadecimal digits.</summary>
		static bool StrToDigest160(string S, ref TMessageDigest160 Digest)
		{
			byte[] B = null;
			int Size = 0;
			SBUtils.__Global.StringToBinary(S, ref B, ref Size);
			B = new byte[Size];
			if (Size != 20 || !SBUtils.__Global.StringToBinary(S, ref B, ref Size))
				return false;
			Digest.Bytes = B;
			return true;
		}

		static bool CompareMD256(TMessageDigest256 A, TMessageDigest256 B)
		{
			return SBBufferUtils.__Global.CompareContent(A.Bytes, B.Bytes);
		}

		/// <summary>The key as a PuTTY key file, version 2 (AES-256-CBC with a passphrase) or 3 (Argon2id, 8192 KiB, 8 passes, one
		/// lane, random salt, with a passphrase); the padding of an encrypted private blob is random.</summary>
		byte[] WritePuTTYPrivateKey(string Passphrase, bool V3)
		{
			byte[] Priv;
			switch (FAlgorithm)
			{
				case KeyAlgorithmRsa: Priv = Cat(EncodeMpint(FRSAPrivateExponent), EncodeMpint(FRSAP), EncodeMpint(FRSAQ), EncodeMpint(FRSAIQMP)); break;
				case KeyAlgorithmDsa: Priv = EncodeMpint(DsaX); break;
				case KeyAlgorithmEc: Priv = EncodeMpint(FECCD); break;
				case KeyAlgorithmEd25519: Priv = EncodeString(FECEdPrivate); break;
				default: return null;
			}
			bool Encrypt = !string.IsNullOrEmpty(Passphrase);
			byte[] Alg = AlgorithmName(), Enc = Encrypt ? PUTTYKEY_ENCRYPTION_AES : PUTTYKEY_ENCRYPTION_NONE, Pub = GetPublicKeyBlob();
			var Text = new System.Text.StringBuilder();
			Text.Append(System.Text.Encoding.ASCII.GetString(V3 ? PUTTYKEY_ID_V3 : PUTTYKEY_ID_V2)).Append(SBStrUtils.__Global.UTF8ToStr(Alg)).Append("\r\n");
			Text.Append("Encryption: ").Append(System.Text.Encoding.ASCII.GetString(Enc)).Append("\r\n").Append("Comment: ").Append(Comment).Append("\r\n");
			AppendPuTTYLines(Text, "Public-Lines: ", Pub);
			byte[] MacKey = null, Key = null, IV = new byte[16];
			if (Encrypt)
			{
				byte[] Pad = new byte[(16 - Priv.Length % 16) % 16];
				SBRandom.__Global.SBRndGenerate(Pad, 0, Pad.Length);
				Priv = Cat(Priv, Pad);
				if (V3)
				{
					byte[] Salt = new byte[16];
					SBRandom.__Global.SBRndGenerate(Salt, 0, Salt.Length);
					byte[] K = __Global.PuTTYDeriveKeyV3(Passphrase, Argon2idType, 8, 8192, 1, Salt);
					Key = SBBufferUtils.__Global.CloneArray(K, 0, 32);
					IV = SBBufferUtils.__Global.CloneArray(K, 32, 16);
					MacKey = SBBufferUtils.__Global.CloneArray(K, 48, 32);
					Text.Append("Key-Derivation: Argon2id\r\nArgon2-Memory: 8192\r\nArgon2-Passes: 8\r\nArgon2-Parallelism: 1\r\n");
					Text.Append("Argon2-Salt: ").Append(BitConverter.ToString(Salt).Replace("-", "").ToLowerInvariant()).Append("\r\n");
				}
				else
					Key = __Global.PuTTYDeriveKey(Passphrase);
			}
			byte[] MacData = Cat(EncodeString(Alg), EncodeString(Enc), EncodeString(FComment ?? new byte[0]), EncodeString(Pub), EncodeString(Priv));
			byte[] Mac = V3 ? __Global.PuTTYHMACSimpleV3(MacKey, MacData).Bytes : __Global.PuTTYHMACSimple(Encrypt ? Passphrase : "", MacData).Bytes;
			if (Encrypt)
				using (var A = Aes.Create())
				{
					A.Mode = CipherMode.CBC;
					A.Padding = PaddingMode.None;
					using (ICryptoTransform T = A.CreateEncryptor(Key, IV))
						Priv = T.TransformFinalBlock(Priv, 0, Priv.Length);
				}
			AppendPuTTYLines(Text, "Private-Lines: ", Priv);
			Text.Append("Private-MAC: ").Append(BitConverter.ToString(Mac).Replace("-", "").ToLowerInvariant()).Append("\r\n");
			return System.Text.Encoding.UTF8.GetBytes(Text.ToString());
		}

		static void AppendPuTTYLines(System.Text.StringBuilder Text, string Field, byte[] Data)
		{
			string B64 = Convert.ToBase64String(Data);
			int Lines = (B64.Length + 63) / 64;
			Text.Append(Field).Append(Lines).Append("\r\n");
			for (int i = 0; i < B64.Length; i += 64)
				Text.Append(B64, i, Math.Min(64, B64.Length - i)).Append("\r\n");
		}

		/// <summary>A PuTTY key file (version 2 or 3) or, failing that, a PKCS#8 key.</summary>
		int LoadOtherPrivateKey(byte[] Buffer, int Size, string Passphrase)
		{
			foreach (byte[] Id in new[] { PUTTYKEY_ID_V2, PUTTYKEY_ID_V3 })
				if (Size > Id.Length && SBBufferUtils.__Global.CompareMem(Buffer, 0, Id, 0, Id.Length))
				{
					ResetKey();
					FComment = null;
					int R;
					try
					{
						R = ParsePuttyPrivateKey(Buffer, 0, Size, Passphrase ?? "", Id);
					}
					catch (ESecureBlackboxError)
					{
						R = ErrorInvalidKeyData;
					}
					if (R != 0)
						return R;
					FIsPublic = true;
					FKeyMaterial = TryBuildKeyMaterial();
					return 0;
				}
			return LoadPKCS8PrivateKey(Buffer, Size, Passphrase);
		}
	}

	public partial class __Global
	{
		/// <summary>Version 2's AES-256 key: SHA-1 of (0,0,0,0 | passphrase) and of (0,0,0,1 | passphrase), cut to 32 bytes.</summary>
		public static byte[] PuTTYDeriveKey(string Passphrase)
		{
			byte[] P = System.Text.Encoding.UTF8.GetBytes(Passphrase ?? "");
			byte[] R = new byte[40];
			using (var H = SHA1.Create())
				for (int i = 0; i < 2; i++)
				{
					byte[] D = new byte[4 + P.Length];
					D[3] = (byte)i;
					P.CopyTo(D, 4);
					H.ComputeHash(D).CopyTo(R, 20 * i);
				}
			return SBBufferUtils.__Global.CloneArray(R, 0, 32);
		}

		/// <summary>Version 3's 80 bytes (key, IV, MAC key) by Argon2; Argon2Type is the file's (0 Argon2d, 1 Argon2i, 2 Argon2id).</summary>
		public static byte[] PuTTYDeriveKeyV3(string Passphrase, uint Argon2Type, int Passes, int Memory, int Parallelism, byte[] Salt)
		{
			int Variant = Argon2Type == 0 ? 1 : Argon2Type == 1 ? 0 : 2;
			return SBArgon2.__Global.Argon2Hash((uint)Passes, (uint)Memory, (uint)Parallelism, System.Text.Encoding.UTF8.GetBytes(Passphrase ?? ""), Salt, 80, Variant, 0x13);
		}

		public static TMessageDigest160 PuTTYHMACSimple(string Passphrase, byte[] Data)
		{
			byte[] Key;
			using (var H = SHA1.Create())
				Key = H.ComputeHash(System.Text.Encoding.UTF8.GetBytes("putty-private-key-file-mac-key" + (Passphrase ?? "")));
			using (var M = new HMACSHA1(Key))
				return new TMessageDigest160 { Bytes = M.ComputeHash(Data) };
		}

		public static TMessageDigest256 PuTTYHMACSimpleV3(byte[] Key, byte[] Data)
		{
			using (var M = new HMACSHA256(Key ?? new byte[0]))
				return new TMessageDigest256 { Bytes = M.ComputeHash(Data) };
		}
	}
}
