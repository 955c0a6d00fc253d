	using System;

	namespace nsoftware.SecureBlackbox 
	{
		
		/// <summary>
		/// The exception that is thrown when an error occurs in SecureBlackboxPOP3Client.
		/// </summary>
		[System.Serializable]
		public class SecureBlackboxPOP3ClientException: SecureBlackboxException
		{
			
			/// <summary>
			/// The parameterless and message overloads keep the usual exception constructor set, so
			/// callers can throw and wrap this type like any other exception.
			/// </summary>
			public SecureBlackboxPOP3ClientException() {}

			public SecureBlackboxPOP3ClientException(String msg) : base(msg) {}

			public SecureBlackboxPOP3ClientException(String msg, Exception e) : base(msg, e) {}
			
			/// <summary>
			/// Internal so only the library can wrap its own error objects; callers use the
			/// message-based overloads.
			/// </summary>
			internal SecureBlackboxPOP3ClientException(Core.SecureBlackboxErrorBase e) : base(e) {}

		}
	}
