/*
 * Exception type for internal library errors that carries only a message.
 */
using SBBaseClasses;
namespace sbx200N
{
	internal sealed class InternalSecureBlackboxError : ESecureBlackboxError
	{
		public InternalSecureBlackboxError(string message)
			: base(message)
		{
		}
	}
}
