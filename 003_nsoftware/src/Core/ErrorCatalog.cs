/*
 * Supplies the texts for ten consecutive error codes and registers them with the global error
 * table in one call.
 */
namespace Core
{
	internal class ErrorCatalog
	{
		public static void RegisterErrors()
		{
			// The bounds 24117249..24117258 cover exactly the array's ten entries, in the order
			// their inline labels show.
			SBErrors.__Global.RegisterErrors(ErrorMessages, 24117249, 24117258);
		}

		public static readonly string[] ErrorMessages = new string[]
		{
			/* 24117249 */ "The input file does not exist",
			/* 24117250 */ "Unsupported document format",
			/* 24117251 */ "The document cannot be signed",
			/* 24117252 */ "",
			/* 24117253 */ "The document is already encrypted",
			/* 24117254 */ "The document cannot be encrypted",
			/* 24117255 */ "The document is not encrypted",
			/* 24117256 */ "Unsupported encryption type",
			/* 24117257 */ "Invalid password",
			/* 24117258 */ "No signature found to complete the asynchronous signing"
		};
	}
}
