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
	}
}
