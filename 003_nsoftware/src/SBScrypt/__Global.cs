// Written from its caller (TElSymmetricKeyMaterial.DeriveKeyWithAlgorithm): the SBScrypt unit is absent from the first commit
// (only scrypt). scrypt (RFC 7914) over BouncyCastle; the password goes in as its UTF-8 bytes.
namespace SBScrypt
{
	public partial class __Global
	{
		public static byte[] scrypt(string Password, byte[] Salt, ulong N, ulong r, ulong p, uint dkLen)
		{
			return Org.BouncyCastle.Crypto.Generators.SCrypt.Generate(SBStrUtils.__Global.StrToUTF8(Password), Salt ?? new byte[0], (int)N, (int)r, (int)p, (int)dkLen);
		}
	}
}
