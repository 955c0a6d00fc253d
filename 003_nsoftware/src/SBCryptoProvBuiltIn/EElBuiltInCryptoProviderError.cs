// Written for the build: the built-in provider's error class is absent from the first commit; the constructors its
// callers use (the built-in keys, cryptos and key-container elements).
using SBCryptoProv;

namespace SBCryptoProvBuiltIn
{
	public class EElBuiltInCryptoProviderError : EElCryptoProviderError
	{
		public EElBuiltInCryptoProviderError(string AMessage) : base(AMessage) { }
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElBuiltInCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
	}
}
