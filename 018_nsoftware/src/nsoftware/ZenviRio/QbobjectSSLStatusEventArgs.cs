using System;
using System.Drawing.Design;

namespace nsoftware.ZenviRio {
	/// <summary>Shows the progress of the secure connection.</summary>
	public class QbobjectSSLStatusEventArgs : EventArgs {

		private String __Message;

		/// <summary>This parameter contains information about the connection's secure layer, such as protocol version and cipher details.</summary>
		public string _Message {
			get { return __Message; }
			set { __Message = value; }
		}
		#region Other Properties
		internal string Charset;
		internal string Language {
			// Converts only a message already set, so assign _Message first.
			set {
				Charset = ZenviRioUtils.GetCharset(value);
				if(__Message != null) {
					__Message = ZenviRioUtils.ConvertString(__Message, Charset);
				}
			}
		}
		#endregion
	}
}
