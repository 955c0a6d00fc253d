/*
 * Progress event data with read-only Total and Current counts held as long values, plus a Cancel
 * flag that handlers can write.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

	public class ImapclientProgressEventArgs : System.EventArgs
	{
		internal string Charset = null;
				internal long _Total = 0;
				internal long _Current = 0;
				internal bool _Cancel = false;

		public long Total       { get { return _Total; } }
		public long Current       { get { return _Current; } }
		/// <summary>
		/// Writable so a handler can ask for cancellation; it starts as false.
		/// </summary>
		public bool Cancel       { 
			get { return _Cancel; }
			set { _Cancel = value; }
		}


	}
}
