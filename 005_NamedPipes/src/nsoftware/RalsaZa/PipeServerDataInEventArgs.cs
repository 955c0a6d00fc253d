using System;

namespace nsoftware.RalsaZa{
	/// <summary>
	///	The event arguments for the PipeServerDataIn event.
	/// </summary>
	public class PipeServerDataInEventArgs : EventArgs {
		internal string Charset;

		internal string _ConnectionId;
		/// <summary>
		///	A unique identifier for the connection from which the data was sent.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		
		internal byte[] _TextB;
		/// <summary>
		///	The data that was sent.
		/// </summary>
		public byte[] TextB {
			get { return _TextB; }
		}
		
		/// <summary>
		///	Convenience property; returns the value of <b>TextB</b> as a string. Uses the value of the <b>Charset</b> property to decode the value.
		/// </summary>
		public string Text { 
			// The bytes are decoded with the charset the component set at the moment the event was
			// raised.
			get {return Transport.Streams.TextCodec.Decode(TextB, Charset);}
		}
		
		/// <summary>
		/// EOL is false when TextB holds a partial line, for example when the data arrived without
		/// a terminator.
		/// </summary>
		internal bool _EOL;
		/// <summary>
		///	True when the string pointed to by <b>TextB</b> is a complete line, ending with the <B>EOL</B> character.
		/// </summary>
		public bool EOL {
			get { return _EOL; }
		}
	}
}
