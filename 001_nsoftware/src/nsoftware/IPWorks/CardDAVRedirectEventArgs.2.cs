using System;
#pragma warning disable CS1591

namespace nsoftware.IPWorks {
	/// <summary>
	///   Fired when a redirection is received from the server.
	/// </summary>
	/// <remarks>
	///   When the server responds with a status code in the 3xx range, this event is fired to give the caller a chance to approve a redirection to the URL specified in the Location parameter.
	///   
	///   Redirections can be automatically followed by setting the FollowRedirects property to all (see FollowRedirects for more details).
	/// </remarks>
	public class CardDAVRedirectEventArgs : EventArgs {
		/// <summary>
		/// Set by the component when raising the event. The public constructor and the copy
		/// property leave it null.
		/// </summary>
		private String _charset;

		/// <summary>
		/// The character set used by the control. UTF-8 is used if no value is set. Other commonly used values include Windows-1252 and ISO-8859-1.
		/// </summary>
		public String Charset { get { return _charset; } set { _charset = value; } }

	  

		/// <summary>
		/// The location of the new resource.
		/// </summary> 
		public string Location { get { return _Location;} }

		/// <summary>
		/// Indicates whether to accept the redirect or not.
		/// </summary> 
		public bool Accept { get { return _Accept; } set { _Accept = value; } }

		internal string _Location;
		/// <summary>
		/// Starts as the client's proposed answer. Whatever the handler leaves here is copied back
		/// and decides whether the redirect is followed.
		/// </summary>
		internal bool _Accept;

		/// <summary>Internal constructor for specialized Redirect event.</summary>
		internal CardDAVRedirectEventArgs() {
		}

		/// <exclude/>
		public CardDAVRedirectEventArgs(string location, bool accept) {
			_Location = location;
			_Accept = accept;
		}
		/// <exclude/>
		public CardDAVRedirectEventArgs RedirectEventArgs {
		  // The copy keeps Location and Accept but not Charset. Changing Accept on the copy does
		  // not affect the redirect.
		  get { return new CardDAVRedirectEventArgs(_Location, _Accept); }
		}
	}
}
