using System.Threading;
using nsoftware.@async.IPWorks;
using Common;

namespace nsoftware.@async.IPWorks {
///<summary>The event arguments for the LDAPSearchPage event.</summary>
public class LDAPSearchPageEventArgs : AsyncEventArgs {
	/// <summary>Creates a new instance of this type.</summary>
	public LDAPSearchPageEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
	}
	/// <summary>
	/// Every field except _CancelSearch is filled by the component and exposed read-only.
	/// </summary>
	internal string Charset;
	internal int _MessageId;
	internal string _DN;
	internal int _ResultCode;
	internal string _ResultDescription;
	/// <summary>
	/// This is the one value handlers write back; the component reads it after the handler returns.
	/// </summary>
	internal bool _CancelSearch;
	/// <summary>The function to which this is a response.
	///</summary>
	/// <remarks>
	/// An identifier that indicates the Search method to which this is a response.
	///</remarks>
	public int MessageId {
		get {
			return _MessageId;
		}
	}
	/// <summary>The distinguished name, if any, being inserted or updated.
	///</summary>
	/// <remarks>
	/// The distinguished name, if any, being inserted or updated.
	///</remarks>
	public string DN {
		get {
			return _DN;
		}
	}
	/// <summary>The result status code.
	///</summary>
	/// <remarks>
	/// The result status code.
	///</remarks>
	public int ResultCode {
		get {
			return _ResultCode;
		}
	}
	/// <summary>The result description.
	///</summary>
	/// <remarks>
	/// The result description.
	///</remarks>
	public string ResultDescription {
		get {
			return _ResultDescription;
		}
	}
	/// <summary>Whether or not to cancel the search.
	///</summary>
	/// <remarks>
	/// Used to cancel the search operation.
	///<para>This parameter is an openly exposed event parameter. If this parameter is set to true when the event exits, the search operation will be cancelled.</para>
	///	///</remarks>
	public bool CancelSearch {
		get {
			return _CancelSearch;
		}
		// Only stores the value. Setting it true asks for the search to stop, but nothing else
		// happens at this point.
		set {
			this._CancelSearch = value;
		}
	}
}
}
