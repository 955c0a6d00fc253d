using System;

using SBConstants;
using SBUtils;
using Core;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Raised by the PGP reader. The internal constructor wraps a library error object.
	/// </summary>
	[Serializable]
	public class SecureBlackboxPGPReaderException : 
		SecureBlackboxException
	{
		#region Constructors

		/// <summary>
		/// Class constructor.
		/// </summary>
		public SecureBlackboxPGPReaderException() 
			:base()
		{
		}

		/// <summary>
		/// Class constructor.
		/// </summary>
		public SecureBlackboxPGPReaderException(string msg) 
			:base(msg)
		{
		}

		/// <summary>
		/// Class constructor.
		/// </summary>
		public SecureBlackboxPGPReaderException(string msg, Exception e)
			:base(msg, e)
		{
		}

		#endregion

		/// <summary>
		/// Class constructor.
		/// </summary>
		internal SecureBlackboxPGPReaderException(SecureBlackboxErrorBase e)
			:base(e)
		{			
		}
	}

}
