using System;
using System.Threading;


namespace nsoftware.@async.IPWorks {
/// <summary>
/// Carries one header field and its value. Both are read-only to handlers.
/// </summary>
public class RSSHeaderEventArgs : AsyncEventArgs {
internal String Charset;

	internal String _Field;
	internal String _Value;

	public RSSHeaderEventArgs(CancellationToken cancellationToken) : base(cancellationToken)  {
	}

	/// <summary>
	/// The name of the field being sent.
	/// 
	/// </summary>
	public String Field {
		get { return _Field;}
	}

	/// <summary>
	/// The value for the field.
	/// 
	/// </summary>
	public String Value {
		get { return _Value;}
	}

}
}
