using System;
using System.Threading;


namespace nsoftware.@async.IPWorks {
/// <summary>
/// Event data for transfer progress. BytesTransferred is a long, so counts past the int range do
/// not overflow.
/// </summary>
public class RSSTransferEventArgs : AsyncEventArgs {
/// <summary>Part of the feed being retrieved, or the feed after it has been retrieved.</summary>
internal byte[] _TextB;

	internal String Charset;

	internal int _Direction;
	internal long _BytesTransferred;
	internal int _PercentDone;

	public RSSTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken)  {
	   // Feed bytes start null until the library fills them in.
	   this._TextB = null;
	}

	/// <summary>
	/// The direction of the transfer.
	/// 
	/// </summary>
	public int Direction {
		get { return _Direction;}
	}

	/// <summary>
	/// The number of bytes transferred so far in the operation.
	/// 
	/// </summary>
	public long BytesTransferred {
		get { return _BytesTransferred;}
	}

	/// <summary>
	/// The percentage of the file that has been transferred.
	/// 
	/// </summary>
	public int PercentDone {
		get { return _PercentDone;}
	}

	/// <summary>
	/// Part of the feed being retrieved, or the feed after it has been retrieved.
	/// 
	/// </summary>
	public byte[] TextB {
		get { return _TextB;}
	}
	/// <summary>
	/// Part of the feed being retrieved, or the feed after it has been retrieved.
	/// 
	/// </summary>
	public String Text {
		// Decoded from TextB with Charset on every read, so Charset must be set before the string
		// is read.
		get { return Common.TextCodec.DecodeText(TextB, Charset); }
	}

}
}
