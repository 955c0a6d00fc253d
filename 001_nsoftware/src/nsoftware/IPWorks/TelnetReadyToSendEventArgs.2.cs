/*
 * FireReadyToSend raises OnReadyToSend with this; it sets only Charset and carries nothing more.
 */
using System;


namespace nsoftware.IPWorks {
	public class TelnetReadyToSendEventArgs : EventArgs {

		public String Charset;
	}
}
