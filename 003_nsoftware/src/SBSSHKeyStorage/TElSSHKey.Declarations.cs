// Minimal declarations (issue 21): the TElSSHKey members and SBSSHKeyStorage helpers the first-commit partials name for the
// key forms this build does not read or write: PuTTY key files (field reader, key derivation, MAC, private blob), the IETF
// (SSH.com) envelope, SSH1, PKCS#8/PEM private keys, OpenSSH certificates and security-key (SK) and ML-DSA keys. The parsers
// answer "not this form" (false), the loaders/generators raise or return the unit's "unsupported format" code.
using System;
using SBBaseClasses;
using SBTypes;

namespace SBSSHKeyStorage
{
	public partial class TElSSHKey
	{
		static readonly byte[] PUTTYKEY_ID_V3 = Name("PuTTY-User-Key-File-3: ");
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

		static ESecureBlackboxError Unsupported(string What)
		{
			return new ESecureBlackboxError(ErrorUnsupportedKeyFormat, "Unsupported key format: " + What);
		}

		int ReadPacket(byte[] Buffer, int Index, int Size, byte[] FieldName, ref byte[] Value) { throw Unsupported("PuTTY"); }
		int ReadBin64(byte[] Buffer, int Index, int Size, int Lines, ref byte[] Value) { throw Unsupported("PuTTY"); }
		static void Val(string S, ref int Value, ref int Code) { throw Unsupported("PuTTY"); }
		bool DecryptData(byte[] Buffer, int Index, int Size, byte[] Key, byte[] IV) { throw Unsupported("PuTTY"); }
		void ParsePrivateKeyData(byte[] Buffer, int Index, int Size) { throw Unsupported("PuTTY"); }
		static bool ByteArrayToDigest256(byte[] Buffer, int Index, ref TMessageDigest256 Digest) { throw Unsupported("PuTTY"); }
		static bool StrToDigest160(string S, ref TMessageDigest160 Digest) { throw Unsupported("PuTTY"); }
		static bool CompareMD256(TMessageDigest256 A, TMessageDigest256 B) { throw Unsupported("PuTTY"); }

		protected internal bool ParsePublicKeySSH1(byte[] Buffer, int Size) { return false; }
		protected internal bool ParseIETFEnvelopedKey(byte[] Buffer, int Size, bool IsPublic, string Passphrase) { return false; }
		protected internal bool ParseSSHCert(byte[] Blob, int Size) { return false; }
		protected internal bool ParsePublicKeyMLDSA(byte[] Blob, int Size) { return false; }
		protected internal bool ParsePublicKeyECDSASK(byte[] Blob, int Size) { return false; }
		protected internal bool ParsePublicKeyEdDSASK(byte[] Blob, int Size) { return false; }

		/// <summary>Private keys other than OpenSSH files (PuTTY, IETF, PEM/PKCS#8, SSH1).</summary>
		int LoadOtherPrivateKey(byte[] Buffer, int Size, string Passphrase) { return ErrorUnsupportedKeyFormat; }

		public void GenerateMLDSA(int ParamSet) { throw Unsupported("ML-DSA"); }
		public void GenerateCert(int Algorithm, int BitsOrCurve, bool NewKey, TElSSHKey SigningKey) { throw Unsupported("OpenSSH certificate"); }
		public void Import(SBX509.TElX509Certificate Certificate) { throw Unsupported("X.509"); }
	}

	public partial class __Global
	{
		public static byte[] PuTTYDeriveKey(string Passphrase) { throw new ESecureBlackboxError(3333, "Unsupported key format: PuTTY"); }
		public static byte[] PuTTYDeriveKeyV3(string Passphrase, uint Argon2Type, int Passes, int Memory, int Parallelism, byte[] Salt) { throw new ESecureBlackboxError(3333, "Unsupported key format: PuTTY"); }
		public static TMessageDigest160 PuTTYHMACSimple(string Passphrase, byte[] Data) { throw new ESecureBlackboxError(3333, "Unsupported key format: PuTTY"); }
		public static TMessageDigest256 PuTTYHMACSimpleV3(byte[] Key, byte[] Data) { throw new ESecureBlackboxError(3333, "Unsupported key format: PuTTY"); }
	}
}
