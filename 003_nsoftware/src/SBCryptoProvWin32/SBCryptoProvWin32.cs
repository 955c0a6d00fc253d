/*
 * Win32 context operations and types, numbered like the built-in provider's, with no HMAC context
 * type.
 */
using System.Security.Cryptography;

namespace SBCryptoProvWin32
{
	public enum TSBWin32CryptoContextOperation
	{
		ccoUndefined = 0,
		ccoEncrypt = 1,
		ccoDecrypt = 2,
		ccoSign = 3,
		ccoVerify = 4,
		ccoSignDetached = 5,
		ccoVerifyDetached = 6,
		ccoHash = 7
	}

	public enum TSBWin32CryptoContextType
	{
		cctUndefined = 0,
		cctSymCrypto = 1,
		cctPKICrypto = 2,
		cctHash = 3
	}

}
