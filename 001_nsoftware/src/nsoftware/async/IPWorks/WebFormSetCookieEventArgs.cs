/*
 * Carries one cookie received by WebForm: its name, value, expiry, domain, path and secure flag.
 * Every value is held as text, apart from the boolean secure flag. The cancellation token goes to
 * the base class, and all values are read-only to handlers.
 */
namespace nsoftware.@async.IPWorks {
using System.Threading;
	
	public class WebFormSetCookieEventArgs : nsoftware.@async.IPWorks.AsyncEventArgs
	{
		internal string Charset;
		
		
		internal string _Name;
		internal string _Value;
		internal string _Expires;
		internal string _Domain;
		internal string _Path;
		internal bool _Secure;
		
		public WebFormSetCookieEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
		
		

		public string Name { get { return _Name; } }
		
		public string Value { get { return _Value; } }
		
		public string Expires { get { return _Expires; } }
		
		public string Domain { get { return _Domain; } }
		
		public string Path { get { return _Path; } }
		
		public bool Secure { get { return _Secure; } }
		

		
	}
}
