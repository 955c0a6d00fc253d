/*
 * Carries the direction of a transfer that is starting to an RSS handler; handlers can read the
 * direction but not set it.
 */
using System;
using System.Threading;


namespace nsoftware.@async.IPWorks {
public class RSSStartTransferEventArgs : AsyncEventArgs {
internal String Charset;

	internal int _Direction;

	public RSSStartTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken)  {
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
