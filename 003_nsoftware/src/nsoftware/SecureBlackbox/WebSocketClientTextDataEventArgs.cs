namespace nsoftware.SecureBlackbox {
  using System;

  using nsoftware.SecureBlackbox;

	/// <summary>
	/// Text can be split across events; join the pieces until Last is true.
	/// </summary>
	public class WebSocketClientTextDataEventArgs : EventArgs {

		internal string Charset;
		internal string _Text;
		internal bool _Last;

		/// <summary>Received data.</summary>
		public string Text {
			get { return _Text; }
		}

		/// <summary>Last portion of the message?</summary>
		public bool Last {
			get { return _Last; }
		}

		/// <summary>Creates a new WebSocketClientTextDataEventArgs</summary>
		public WebSocketClientTextDataEventArgs() {

		}
	}
}
