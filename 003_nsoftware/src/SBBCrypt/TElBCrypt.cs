// Written from its caller (TElSymmetricKeyMaterial.DeriveKeyWithAlgorithm): the SBBCrypt unit's TElBCrypt and its exception are
// absent from the first commit (only EncryptRaw). EncryptRaw is the raw 24-byte bcrypt (EksBlowfish) output over BouncyCastle for
// cost Cost (2^Cost rounds) and a 16-byte salt.
namespace SBBCrypt
{
	public class EElBCryptException : SBBaseClasses.ESecureBlackboxError
	{
		public EElBCryptException(string AMessage) : base(AMessage) { }
	}

	public class TElBCrypt
	{
		public static byte[] EncryptRaw(int Cost, byte[] Password, byte[] Salt)
		{
			return Org.BouncyCastle.Crypto.Generators.BCrypt.Generate(Password ?? new byte[0], Salt, Cost);
		}

		/// <summary>Minimal declaration (issue 21; the SSH key storage's bcrypt_pbkdf calls it for passphrase-protected OpenSSH keys):
		/// the 32-byte bcrypt_hash block of OpenBSD's bcrypt_pbkdf is written nowhere and no served library exposes it, so it raises.</summary>
		public static void EncryptRaw32(byte[] SHA2Pass, byte[] SHA2Salt, ref byte[] Output)
		{
			throw new EElBCryptException("Unsupported operation: bcrypt_hash");
		}
	}
}
