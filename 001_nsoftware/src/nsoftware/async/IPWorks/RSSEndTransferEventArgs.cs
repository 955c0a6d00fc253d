/*
 * Carries the direction of a transfer that has ended to an RSS handler; handlers can read the
 * direction but not set it.
 */
using System;
using System.Threading;


namespace nsoftware.@async.IPWorks {
public class RSSEndTransferEventArgs : AsyncEventArgs {
internal String Charset;

	internal int _Direction;

	public RSSEndTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken)  {
	}

	/// <summary>
	/// The direction of the transfer.
	/// 
	/// </summary>
	public int Direction {
		get { return _Direction;}
	}

}
}
