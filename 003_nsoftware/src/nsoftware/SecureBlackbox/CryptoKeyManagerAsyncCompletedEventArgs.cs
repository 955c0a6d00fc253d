using System;

namespace nsoftware.SecureBlackbox

{
	#region Event arg classes

	/// <summary>
	/// Carries the result of an asynchronous operation. ErrorCode and Description are filled in
	/// internally and cannot be changed by handlers.
	/// </summary>
	public class CryptoKeyManagerAsyncCompletedEventArgs : System.EventArgs
	{
		internal int _ErrorCode;

		/// <summary>
		/// Contains the error code of the completed operation.
		/// </summary>

		public int ErrorCode
		{
			get
			{
				return this._ErrorCode;
			}
		}

		internal string _Description;

		/// <summary>
		/// Provides a description of the completed operation.
		/// </summary> 

		public string Description
		{
			get
			{
				return this._Description;
			}
		}
	}

	#endregion Event arg classes

}
