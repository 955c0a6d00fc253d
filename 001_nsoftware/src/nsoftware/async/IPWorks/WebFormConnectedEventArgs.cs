/*
 * Carries the status code and description of a WebForm connected event. The cancellation token
 * goes to the base class, and each field is exposed read-only.
 */
namespace nsoftware.@async.IPWorks {
using System.Threading;
	
	public class WebFormConnectedEventArgs : nsoftware.@async.IPWorks.AsyncEventArgs
	{
		internal string Charset;
		
		
		internal int _StatusCode;
		internal string _Description;
		
		public WebFormConnectedEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
		
		

		public int StatusCode { get { return _StatusCode; } }
		
		public string Description { get { return _Description; } }
		

		
	}
}
