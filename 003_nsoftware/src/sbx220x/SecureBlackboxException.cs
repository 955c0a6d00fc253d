using SBBaseClasses;

namespace sbx220x {
	/// <summary>
	/// The class for exceptions raised after the operation failed.
	/// </summary>
	sealed internal class OperationFailedError : ESecureBlackboxError
	{
		public OperationFailedError(int code, string message) : base(code, message) {}
	}

	/// <summary>
	/// Failure error that takes an optional third detail text, passed to the base type as is.
	/// </summary>
	sealed internal class LibraryError : ESecureBlackboxError
	{
		public LibraryError(int code, string message) : base(code, message) {}
		/// <summary>
		/// Overload for when extra detail text accompanies the code and message.
		/// </summary>
		public LibraryError(int code, string message, string details) : base(code, message, details) {}
	}
}

//end of SecureBlackboxException.cs
