/*
 * Carries the connection event text, status code and description of a WebForm connection status
 * change. The cancellation token goes to the base class, and each value is read-only to handlers.
 */
namespace nsoftware.@async.IPWorks {
using System.Threading;
	
	public class WebFormConnectionStatusEventArgs : nsoftware.@async.IPWorks.AsyncEventArgs
	{
		internal string Charset;
		
		
		internal string _ConnectionEvent;
		internal int _StatusCode;
		internal string _Description;
		
		public WebFormConnectionStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
		
		

		public string ConnectionEvent { get { return _ConnectionEvent; } }
		
		public int StatusCode { get { return _StatusCode; } }
		
		public string Description { get { return _Description; } }
		

		
	}
}
