/*
 * Carries one header field name and its value for a WebForm header event. The cancellation token
 * goes to the base class, and both are read-only.
 */
namespace nsoftware.@async.IPWorks {
using System.Threading;
	
	public class WebFormHeaderEventArgs : nsoftware.@async.IPWorks.AsyncEventArgs
	{
		internal string Charset;
		
		
		internal string _Field;
		internal string _Value;
		
		public WebFormHeaderEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
		
		

		public string Field { get { return _Field; } }
		
		public string Value { get { return _Value; } }
		

		
	}
}
