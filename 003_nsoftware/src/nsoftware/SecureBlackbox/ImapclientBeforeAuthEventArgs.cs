/*
 * Event data for the IMAP client's before-authentication event; it holds only an internal Charset
 * field.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

	public class ImapclientBeforeAuthEventArgs : System.EventArgs
	{
		internal string Charset = null;
	
	}
}
