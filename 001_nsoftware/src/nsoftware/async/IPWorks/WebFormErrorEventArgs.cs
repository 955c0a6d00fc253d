/*
 * Carries an error code and its description for a WebForm error event. The cancellation token goes
 * to the base class, and both values are read-only to handlers.
 */
namespace nsoftware.@async.IPWorks {
using System.Threading;
	
	public class WebFormErrorEventArgs : nsoftware.@async.IPWorks.AsyncEventArgs
	{
		internal string Charset;
		
		
		internal int _ErrorCode;
		internal string _Description;
		
		public WebFormErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
		
		

		public int ErrorCode { get { return _ErrorCode; } }
		
		public string Description { get { return _Description; } }
		

		
	}
}
