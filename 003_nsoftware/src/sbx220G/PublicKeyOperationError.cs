/*
 * Error for public key operations; it carries only a message.
 */
namespace sbx220G
{
	internal sealed class PublicKeyOperationError : SBBaseClasses.ESecureBlackboxError
	{
		public PublicKeyOperationError(string message)
			: base(message)
		{
		}
	}
}
