namespace nsoftware.ZenviRio {
using System;
using System.Web;
using System.Windows.Forms;
using System.Drawing.Design;
using App.Transactions;

/// <summary>
///		QBWCServer GetLastError event.
///	<para>This is the second call that is made that will allow you to respond to something going wrong on the last iterative update.</para>
///	<para>Both <b>GetLastError</b> and <b>ConnectionError</b> provide means of responding to issues arising from Quickbooks processing errors.
/// As opposed to <b>ConnectionError</b>, when you receive a this error, you can set useful attributes on the Web Connector 
/// connection. Web Connector also expects a return value here that indicates whether or not it should continue your
/// application, take it down for a while, or switch to interactive mode.</para>
/// </summary>

public class QbwcserverGetLastErrorEventArgs : EventArgs  {

        internal string Charset = null;

	/// <summary>
	///	The session ticket that was returned in SendRequest.
	/// <para>By using this ticket you could remember something about the session for a future call.</para>
	/// </summary>
	public string SessionTicket { 
		get { return _SessionTicket; }
	}

	/// <summary>
	///	Set this property to request that a session be ended soon
	///	<para>Setting this property to <b>true</b> tells Web Connector that your application has encountered and error from Quickbooks
	/// that it does not know how to handle. You can set this property after analyzing the error message from Quickbooks.</para>
	/// <para>The default is <b>false</b>. Your application can determine what the next action is and can interact with the 
	/// connection through the session ticket.</para>
	/// </summary>
	public bool Pause { 
		// Pause and InteractiveMode are independent flags. This class neither stops both from
		// being true nor chooses which one wins.
		get { return _Pause; }
		set { _Pause = value; }
	}

	/// <summary>
	///	Request that this step of the update should have humanistic interaction with the Quickbooks user session.
	///	<para>Setting this property to <b>true</b> tells Web Connector that you need to have an interactive session.</para>
	/// <para>The default is <b>false</b>.</para>
	/// </summary>
	public bool InteractiveMode { 
		get { return _InteractiveMode; }
		set { _InteractiveMode = value; }
	}

	/// <summary>
	///	An error that has occur on the last iteration.
	///	<para>Modeled after the window API function GetLastError() the returned string contains the error message of the last error seen
	/// by the QBWC.</para>
	/// </summary>
	public string ErrorMessage { 
		// ErrorMessage has a setter as well as a getter, so whatever a handler assigns replaces
		// the field's content. It starts null.
		get { return _ErrorMessage; }
		set { _ErrorMessage = value; }
	}

	/// <summary>
	/// The defaults are false and null, so a handler that sets nothing asks for neither a pause nor
	/// interactive mode.
	/// </summary>
	internal string _SessionTicket = null;
	internal bool _Pause = false;
	internal bool _InteractiveMode = false;
	internal string _ErrorMessage = null;

}

}
