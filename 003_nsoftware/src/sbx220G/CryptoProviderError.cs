/*
 * Exception type carrying a numeric code and message, both passed unchanged to its base error.
 */
namespace sbx220G
{
    internal sealed class CryptoProviderError : SBBaseClasses.ESecureBlackboxError
    {
        public CryptoProviderError(int code, string message) : base(code, message)
        {
        }
    }
}
