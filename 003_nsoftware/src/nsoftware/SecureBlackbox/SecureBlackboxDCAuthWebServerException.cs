/*
 * Serializable exception for this component, with the usual message and inner-exception
 * constructors plus one that wraps a core exception.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	[Serializable]
	public class SecureBlackboxDCAuthWebServerException : SecureBlackboxException
	{
		public SecureBlackboxDCAuthWebServerException()
		{
		}
		public SecureBlackboxDCAuthWebServerException(string msg) : base(msg)
		{
		}
		public SecureBlackboxDCAuthWebServerException(string msg, Exception e) : base(msg, e)
		{
		}
		/// <summary>
		/// This constructor is internal, so only code in this assembly can build the exception from
		/// a core exception.
		/// </summary>
		internal SecureBlackboxDCAuthWebServerException(Core.SecureBlackboxException2 e) : base(e)
		{
		}
	}
}
