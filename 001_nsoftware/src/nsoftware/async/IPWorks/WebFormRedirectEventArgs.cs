/*
 * Carries the target location of a WebForm redirect. A handler can use Accept to answer whether
 * the redirect is taken.
 */
namespace nsoftware.@async.IPWorks {
using System.Threading;
	
	public class WebFormRedirectEventArgs : nsoftware.@async.IPWorks.AsyncEventArgs
	{
		internal string Charset;
		
		
		internal string _Location;
		internal bool _Accept;
		
		public WebFormRedirectEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
		
		

		public string Location { get { return _Location; } }
		
		/// <summary>
		/// Accept is the only settable member, so a handler's choice stays in _Accept for the code
		/// that raised the event.
		/// </summary>
		public bool Accept { set { _Accept = value; } get { return _Accept; } }
		

		
	}
}
