/*
 * Exception type that carries only a message, derived from the library's base error class.
 */
namespace sbx240K
{
	internal sealed class diG : SBBaseClasses.ESecureBlackboxError
	{
		public diG(string message) : base(message)
		{
		}
	}
}
