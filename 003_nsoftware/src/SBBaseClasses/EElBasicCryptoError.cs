// Written from their callers (SBECDSA): the basic crypto and not-implemented error classes of SBBaseClasses are absent from the
// first commit.
namespace SBBaseClasses
{
	public class EElBasicCryptoError : ESecureBlackboxError
	{
		public EElBasicCryptoError(string AMessage) : base(AMessage) { }
	}

	public class EElNotImplementedError : ESecureBlackboxError
	{
		public EElNotImplementedError(string AMessage) : base(AMessage) { }
	}
}
