using System;
using System.Threading;


namespace nsoftware.@async.IPWorks {
/// <summary>
/// Carries one field from the head section of an OPML document and its value. Both are read-only to
/// handlers.
/// </summary>
public class RSSOPMLHeaderEventArgs : AsyncEventArgs {
internal String Charset;

	internal String _Field;
	internal String _Value;

	public RSSOPMLHeaderEventArgs(CancellationToken cancellationToken) : base(cancellationToken)  {
	}

	/// <summary>
	/// The name of the header field.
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
