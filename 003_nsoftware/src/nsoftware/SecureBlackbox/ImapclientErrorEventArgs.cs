/*
 * Event data reporting an error code and description; the code starts at zero and the description
 * at null until assembly code sets them.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

	public class ImapclientErrorEventArgs : System.EventArgs
	{
		internal string Charset = null;
				internal int _ErrorCode = 0;
				internal string _Description = null;

		public int ErrorCode       { get { return _ErrorCode; } }
		public String Description       { get { return _Description; } }


	}
}
