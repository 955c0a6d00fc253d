using System;

using Core;

namespace nsoftware.SecureBlackbox{
///<summary><p>This event is fired when the asynchronous operation is over.</p></summary>
///<remarks><p>This event is fired when the asynchronous operation is over.</p></remarks>
public class SOAPQuickSignerAsyncCompletedEventArgs : EventArgs {
	///<summary>
	///<p>If the operation was successful.</p>
	///</summary>
	///<remarks>
	///<p>If the operation was successful.</p>
	///</remarks>
	public int ErrorCode {
	  get {
		return _ErrorCode;
	  }
	}
	/// <summary>
	/// Set by the library when the operation ends; the type and the property text do not say which
	/// value means success.
	/// </summary>
	internal int _ErrorCode;

	///<summary>
	///<p>The message returned from the server.</p>
	///</summary>
	///<remarks>
	///<p>The message returned from the server.</p>
	///</remarks>
	public string Description {
	  // Read-only result text that comes with ErrorCode.
	  get {
		return _Description;
	  }
	}
	internal string _Description;

}
}
