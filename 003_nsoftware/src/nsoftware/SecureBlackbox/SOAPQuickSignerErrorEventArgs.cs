using System;

using Core;

namespace nsoftware.SecureBlackbox{
///<summary><p>This event is fired in case of an error.</p></summary>
///<remarks><p>This event is fired in case of an error.</p></remarks>
public class SOAPQuickSignerErrorEventArgs : EventArgs {
	/// <summary>
	/// Internal and not exposed, so handlers cannot see or change the encoding used for the error
	/// strings.
	/// </summary>
	internal string Charset;

	///<summary>
	///<p>BlackBox error code.</p>
	///</summary>
	///<remarks>
	///<p>Contains BlackBox error code.</p>
	///</remarks>
	public int ErrorCode {
	  get {
		return _ErrorCode;
	  }
	}
	/// <summary>
	/// Only the library assigns the code; handlers read it to tell one failure from another.
	/// </summary>
	internal int _ErrorCode;

	///<summary>
	///<p>Contains human-readable description of the error.</p>
	///</summary>
	///<remarks>
	///<p>Contains human-readable description of the error.</p>
	///</remarks>
	public string Description {
	  get {
		return _Description;
	  }
	}
	internal string _Description;

}
}
