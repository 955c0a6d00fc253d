/*
 * Reports WebForm transfer progress: the direction, bytes moved so far, percent done and the raw
 * chunk of data.
 */
namespace nsoftware.@async.IPWorks {
using System.Threading;
	
	public class WebFormTransferEventArgs : nsoftware.@async.IPWorks.AsyncEventArgs
	{
		internal string Charset;
		
		
		internal int _Direction;
		internal long _BytesTransferred;
		internal int _PercentDone;
		internal byte[] _TextB;
		
		public WebFormTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
		
		

		public int Direction { get { return _Direction; } }
		
		public long BytesTransferred { get { return _BytesTransferred; } }
		
		public int PercentDone { get { return _PercentDone; } }
		
		public byte[] TextB { get { return _TextB; } }

		/// <summary>
		/// Decoded from TextB with Charset on every read, so TextB stays the raw form and this is a
		/// text view of it.
		/// </summary>
		public string Text { get { return Common.TextCodec.DecodeText(TextB, Charset); } }
		

		
	}
}
