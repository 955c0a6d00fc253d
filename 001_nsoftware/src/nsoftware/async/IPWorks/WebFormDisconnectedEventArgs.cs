/*
 * Carries the status code and description reported when a WebForm connection ends. The
 * cancellation token goes to the base class, and both values are read-only to handlers.
 */
namespace nsoftware.@async.IPWorks {
using System.Threading;
	
	public class WebFormDisconnectedEventArgs : nsoftware.@async.IPWorks.AsyncEventArgs
	{
		internal string Charset;
		
		
		internal int _StatusCode;
		internal string _Description;
		
		public WebFormDisconnectedEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
		
		

		public int StatusCode { get { return _StatusCode; } }
		
		public string Description { get { return _Description; } }
		

		
	}
}
