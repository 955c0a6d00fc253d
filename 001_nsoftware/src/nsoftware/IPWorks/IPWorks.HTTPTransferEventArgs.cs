/*
 * Transfer progress data: direction, byte count, percent done and the raw bytes for this event.
 */
using System;
namespace nsoftware.IPWorks {
	public class HTTPTransferEventArgs : EventArgs
	{
		internal string Charset;
		internal int _Direction;
		internal long _BytesTransferred;
		internal int _PercentDone;
		internal byte[] _TextB;

		public int Direction { get { return _Direction; } }
		public long BytesTransferred { get { return _BytesTransferred; } }
		public int PercentDone { get { return _PercentDone; } }
		public byte[] TextB { get { return _TextB; } }
		public string Text {
			get {
				// Decodes TextB with Charset on every read; TextB itself returns the stored array,
				// not a copy.
				return Asn1Support.EncodingHelper.ToText(TextB, Charset);
			}
		}
	}
}
