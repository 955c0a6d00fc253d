/*
 * Carries the HTTP version, status code and description from a WebForm response status line. The
 * cancellation token goes to the base class, and all three are read-only.
 */
namespace nsoftware.@async.IPWorks {
using System.Threading;
	
	public class WebFormStatusEventArgs : nsoftware.@async.IPWorks.AsyncEventArgs
	{
		internal string Charset;
		
		
		internal string _HTTPVersion;
		internal int _StatusCode;
		internal string _Description;
		
		public WebFormStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
		
		

		public string HTTPVersion { get { return _HTTPVersion; } }
		
		public int StatusCode { get { return _StatusCode; } }
		
		public string Description { get { return _Description; } }
		

		
	}
}
