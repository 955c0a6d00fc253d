using System;

namespace nsoftware.@async.IPWorks {
	/// <summary> Shows the communication between the class and the server. </summary>
	public class HtmlmailerPITrailEventArgs : System.EventArgs {
		internal string Charset = null;

		/// <summary>Indicates the direction of the message: 
		/// 0 (ptSend) - the message was sent by the client, 
		/// 1 (ptReceive) - the message was sent by the server, 
		/// 2 (ptInfo) - the message is informational (like "connected").</summary>
		public int Direction {
			get { return _Direction; }
		}
		/// <summary>
		/// Direction defaults to 0, which reads as ptSend if the field is never assigned; values
		/// outside 0 to 2 are not checked here.
		/// </summary>
		internal int _Direction = 0;

		/// <summary>Contains the trail message.</summary>
		public string Message {
			get { return _Message; }
		}
		/// <summary>
		/// Message stays null until internal code sets it.
		/// </summary>
		internal string _Message = null;

		public HtmlmailerPITrailEventArgs() { }
	}
}
