using System;

using Core;

namespace nsoftware.SecureBlackbox{
///<summary><p>This event is fired when the certificate store has been opened.</p></summary>
///<remarks><p>This event is fired when the certificate store has been opened.</p></remarks>
public class SOAPQuickSignerNotificationEventArgs : EventArgs {
	internal string Charset;

	///<summary>
	///<p>Notification event ID.</p>
	///</summary>
	///<remarks>
	///<p>Notification event ID:\n1: certificate store opened (unlocked)\n2: certificate store closed (locked).</p>
	///</remarks>
	public string EventID {
	  // The id is a string, not an int, so compare it as text, for example "1" for a store that
	  // was opened.
	  get {
		return _EventID;
	  }
	}
	internal string _EventID;

	///<summary>
	///<p>Optional notification parameters.</p>
	///</summary>
	///<remarks>
	///<p>Optional notification parameters. For CryptoModuleLoginNeeded (4) and CryptoKeyPasswordNeeded (5), this parameter will store the login/password hint.</p>
	///</remarks>
	public string EventParam {
	  get {
		return _EventParam;
	  }
	}
	/// <summary>
	/// Holds a login or password hint for the login and password notifications; it may be empty for
	/// others.
	/// </summary>
	internal string _EventParam;

}
}
