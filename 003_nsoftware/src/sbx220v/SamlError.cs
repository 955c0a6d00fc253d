/*
 * Declares a SAML exception type that only forwards its message to ESecureBlackboxError.
 */
namespace sbx220v
{
	internal sealed class SamlError : SBBaseClasses.ESecureBlackboxError
	{
		public SamlError(string message)
			: base(message)
		{
		}
	}
}
