/*
 * SubOptionB returns the same array FireSubOption stored, not a copy.
 */
using System;


namespace nsoftware.IPWorks {
	public class TelnetSubOptionEventArgs : EventArgs {

		public byte[] @_SubOptionB;
		public byte[] SubOptionB {
			get {
				return (byte[]) @_SubOptionB;
			}
		}

		public String Charset;
	}
}
