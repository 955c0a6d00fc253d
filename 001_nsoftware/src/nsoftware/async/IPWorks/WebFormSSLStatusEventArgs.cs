/*
 * Carries one SSL status message for a WebForm connection. The cancellation token goes to the base
 * class, and Message is read-only.
 */
namespace nsoftware.@async.IPWorks {
using System.Threading;
	
	public class WebFormSSLStatusEventArgs : nsoftware.@async.IPWorks.AsyncEventArgs
	{
		internal string Charset;
		
		
		internal string _Message;
		
		public WebFormSSLStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
		
		

		public string Message { get { return _Message; } }
		

		
	}
}
