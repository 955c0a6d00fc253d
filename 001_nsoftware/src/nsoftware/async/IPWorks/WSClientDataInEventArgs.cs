/*
 * Event data for one chunk of received data, with its format and end-of-message and end-of-line
 * flags, which handlers read but cannot change.
 */
using System.Threading;
using Common;

namespace nsoftware.@async.IPWorks {

	public class WSClientDataInEventArgs : AsyncEventArgs {

		internal string Charset;

		// constructor 
		public WSClientDataInEventArgs(CancellationToken cancellationToken): base(cancellationToken) {
		}

		// property accessors

		internal int _DataFormat; 
		public int DataFormat
		{
			get { return _DataFormat; }
		}

		internal byte[] _TextB; 
		public byte[] TextB
		{
			get { return _TextB; }
		}

		/// <summary>
		/// Decoded again on every read from TextB using the Charset field, so a handler wanting the
		/// raw bytes should read TextB instead.
		/// </summary>
		public string Text
		{
			get { return TextCodec.DecodeText(TextB, Charset); }
		}

		internal bool _EOM; 
		public bool EOM
		{
			get { return _EOM; }
		}

		internal bool _EOL; 
		public bool EOL
		{
			get { return _EOL; }
		}


	}

}
