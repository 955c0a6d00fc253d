namespace nsoftware.SecureBlackbox
{
	using System;

	/// <summary>
	/// Carries the result of a finished asynchronous certificate action to its completion event.
	/// </summary>
	public class CertificatemanagerAsyncCompletedEventArgs : System.EventArgs
	{
		/// <summary>
		/// Set from inside the assembly; subscribers can only read it.
		/// </summary>
		internal int _ErrorCode;

		/// <summary>
		/// The error code reported by the asynchronous action reported by the event (or 0 if no errors were encountered).
		/// </summary>
		public int ErrorCode
		{
			get { return _ErrorCode; }
		}

		
		/// <summary>
		/// Set together with _ErrorCode and exposed read-only through Description.
		/// </summary>
		internal string _Description;

		/// <summary>
		/// A description of the error reported by the asynchronous action triggering the event (or an empty string if no error occurred).
		/// </summary>
		public string Description
		{
			get { return _Description; }
		}

	}
}
