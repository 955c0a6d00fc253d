/*
 * Exception type that carries only a message, derived from the library's base error class.
 */
namespace sbx240K
{
	internal sealed class diX : SBBaseClasses.ESecureBlackboxError
	{
		public diX(string message) : base(message)
		{
		}
	}
}
