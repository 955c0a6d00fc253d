using System;


namespace nsoftware.IPWorks {
	public class TelnetDataInEventArgs : EventArgs {

		/// <summary>data received from the remote host.</summary>
		public byte[] @_TextB;
		/// <summary>
		/// Returns the same array the component passed in, without copying it.
		/// </summary>
		public byte[] TextB {
			get {
				return (byte[]) @_TextB;
			}
		}

		public String Charset;
	}
}
