using System;
using System.Threading;


namespace nsoftware.@async.IPWorks {
/// <summary>
/// Event data for one cookie the server asks to set. Expires, Domain and Path are optional, so
/// handlers must allow for them being absent.
/// </summary>
public class RSSSetCookieEventArgs : AsyncEventArgs {
internal String Charset;

	internal String _Name;
	internal String _Value;
	internal String _Expires;
	internal String _Domain;
	internal String _Path;
	/// <summary>
	/// True when the cookie carries the security flag.
	/// </summary>
	internal bool _Secure;

	public RSSSetCookieEventArgs(CancellationToken cancellationToken) : base(cancellationToken)  {
	}

	/// <summary>
	/// The cookie's name.
	/// 
	/// </summary>
	public String Name {
		get { return _Name;}
	}

	/// <summary>
	/// The cookie's value.
	/// 
	/// </summary>
	public String Value {
		get { return _Value;}
	}

	/// <summary>
	/// An optional expiration date.
	/// 
	/// </summary>
	public String Expires {
		get { return _Expires;}
	}

	/// <summary>
	/// An optional domain.
	/// 
	/// </summary>
	public String Domain {
		get { return _Domain;}
	}

	/// <summary>
	/// An optional path.
	/// 
	/// </summary>
	public String Path {
		get { return _Path;}
	}

	/// <summary>
	/// Whether the security flag is set.
	/// 
	/// </summary>
	public bool Secure {
		get { return _Secure;}
	}

}
}
