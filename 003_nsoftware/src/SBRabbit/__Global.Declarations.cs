// Minimal declaration: the Rabbit stream cipher functions of the SBRabbit unit are absent from the first commit. Only the
// members the first-commit TElBuiltInRabbitSymmetricCrypto (SBBuiltInCryptoEngines.cs, built for its DES/3DES classes) calls; they
// raise "Unsupported algorithm". Rabbit is not registered with the built-in factory.
namespace SBRabbit
{
	public partial class __Global
	{
		public static void Rabbit_Init(ref Rabbit_Context Context, byte[] Key)
		{
			throw new SBSymmetricCrypto.EElSymmetricCryptoError(88081, "Unsupported algorithm");
		}

		public static void Rabbit_IVInit(ref Rabbit_Context Context, byte[] IV)
		{
			throw new SBSymmetricCrypto.EElSymmetricCryptoError(88081, "Unsupported algorithm");
		}

		public static void Rabbit_Cipher(ref Rabbit_Context Context, byte[] Input, ref byte[] Output)
		{
			throw new SBSymmetricCrypto.EElSymmetricCryptoError(88081, "Unsupported algorithm");
		}
	}
}
