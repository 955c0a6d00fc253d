/*
 * Reports the direction of a WebForm transfer that is starting. The cancellation token goes to the
 * base class, and Direction is read-only.
 */
namespace nsoftware.@async.IPWorks {
using System.Threading;
	
	public class WebFormStartTransferEventArgs : nsoftware.@async.IPWorks.AsyncEventArgs
	{
		internal string Charset;
		
		
		internal int _Direction;
		
		public WebFormStartTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
		
		

		public int Direction { get { return _Direction; } }
		

		
	}
}
