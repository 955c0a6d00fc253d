/*
 * FireDo sets OptionCode and Charset, then raises OnDo; handlers only read them.
 */
using System;


namespace nsoftware.IPWorks {
	public class TelnetDoEventArgs : EventArgs {

		public int @_OptionCode;
		public int OptionCode {
			get {
				return @_OptionCode;
			}
		}

		public String Charset;
	}
}
