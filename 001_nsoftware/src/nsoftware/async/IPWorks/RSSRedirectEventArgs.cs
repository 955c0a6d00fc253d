using System;
using System.Threading;


namespace nsoftware.@async.IPWorks {
/// <summary>
/// Event data for a redirect. Accept is the only writable value: a handler sets it to choose
/// whether the redirect to Location is followed.
/// </summary>
public class RSSRedirectEventArgs : AsyncEventArgs {
internal String Charset;

	internal String _Location;
	internal bool _Accept;

	public RSSRedirectEventArgs(CancellationToken cancellationToken) : base(cancellationToken)  {
	}

	/// <summary>
	/// The location that is being redirected to. This is set by the control.
	/// 
	/// </summary>
	public String Location {
		get { return _Location;}
	}

	/// <summary>
	/// Indicates whether it is acceptable for the control to follow the forwarding. The user can choose to change it.
	/// 
	/// </summary>
	public bool Accept {
		get { return _Accept;}
		set {_Accept = value;}
	}

}
}
