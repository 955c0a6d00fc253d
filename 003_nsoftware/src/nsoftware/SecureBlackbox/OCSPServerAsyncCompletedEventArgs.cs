using System;

namespace nsoftware.SecureBlackbox{ 
	/// <summary>
	/// Has no Charset or connection id, so the completion cannot be tied to a connection from these
	/// args alone.
	/// </summary>
	public class OCSPServerAsyncCompletedEventArgs : EventArgs {
		internal int _ErrorCode;
    internal String _Description;
		/// <summary>
		///   An error code, or a TLS alert code in case of a TLS alert.
		/// </summary>
		public int ErrorCode
		{
			get
			{
				return _ErrorCode;
			}
		}

		/// <summary>
		///   Error description, or a TLS alert description in case of a TLS alert.
		/// </summary>
		public string Description
		{
			get
			{
				return _Description;
			}
		}

	}
}
