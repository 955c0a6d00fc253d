namespace Core
{
	/// <summary>
	/// Internal error strings
	/// </summary>
	internal class ErrorMessageRegistry2
	{
		/// <summary>
		/// Order matters: the array maps onto the code range passed below, so the entry at index 0
		/// takes 16777217 and the last of the eight takes 16777224.
		/// </summary>
		public static readonly string[] Messages = { "Unsupported level", "", "Unsupported signature type", "Unsupported extraction mode", "The input file does not exist", "The output file with this name already exists", "The document has already been signed once during this session", "The document is not signed" };
		
		public static void RegisterMessages()
		{
			// The first and last codes span exactly eight values, one per message; changing the
			// array length requires changing this range.
			SBErrors.__Global.RegisterErrors(ErrorMessageRegistry2.Messages, 16777217, 16777224);
		}
	}

	/// <summary>
	/// Describes the authentication error constants.
	/// </summary>
	public class AuthErrorCodes
	{
		public const int SB_ERROR_AUTH_SUCCESS = 0; // Authentication succeeded
		/// <summary>
		/// Returned when a sign-in step cannot proceed without input supplied by the user.
		/// </summary>
		public const int SB_ERROR_AUTH_NO_INPUT = 50331649; // Unable to perform authentication without user-supplied input
	}

	public class SaIdentifiers
	{
		public const int SB_SA_ID_AUTH_BASE = 9728;
		public const int SB_SA_ID_AUTH_INFO = 9729;
		public const int SB_SA_ID_AUTH_AUTHENTICATOR = 9730;
	}

	/// <summary>
	/// Contains the user authentication parameters that are supported by the product.
	/// </summary>
	public class AuthMethodNames
	{
		// Authenticates the user with a password
		public const string PasswordMethod = "password";
		/// <summary>
		/// Values stored in AuthMethod; SetLastResult compares against PasswordMethod to decide how
		/// the token is stored.
		/// </summary>
		public const string OtpHashMethod = "otp-h";
		public const string OtpTokenMethod = "otp-t";
		public const string DcAuthMethod = "dcauth";
	}

	/// <summary>
	/// Represents the basic types of authentication result.
	/// </summary>
	[ClassName("AuthResult")]
	public class AuthResultCode
	{
		/// <summary>
		/// Numeric values passed as the result to SetLastResult and saved in AuthResult.
		/// </summary>
		public const int Succeeded = 0;
		public const int Failed = 1;
		public const int Cancelled = 2;
	}

	
}
