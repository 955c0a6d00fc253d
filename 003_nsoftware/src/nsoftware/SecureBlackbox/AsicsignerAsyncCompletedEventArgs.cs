/*
 * Event data that exposes an integer error code and a text description, both read-only to
 * handlers.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class AsicsignerAsyncCompletedEventArgs : EventArgs
	{
	    /// <summary>
	    /// These fields are internal, so only code in the same assembly can set them.
	    /// </summary>
	    internal int _ErrorCode;
	    internal string _Description;

		public int ErrorCode
		{
			get
			{
				return _ErrorCode;
			}
		}
		public string Description
		{
			get
			{
				return _Description;
			}
		}
	}
}
