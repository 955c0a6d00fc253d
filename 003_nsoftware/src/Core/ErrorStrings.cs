/*
 * Registers a one-entry error message table with the shared SBErrors registry through
 * RegisterErrorMessages.
 */
namespace Core
{
	internal class ErrorStrings
	{
		public static void RegisterErrorMessages()
		{
			SBErrors.__Global.RegisterErrors(Messages, 53477377, 53477377);
		}
		public static readonly string[] Messages = new string[] { "The input file does not exist" };
	}
}
