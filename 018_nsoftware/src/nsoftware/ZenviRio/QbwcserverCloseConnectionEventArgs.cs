namespace nsoftware.ZenviRio {
using System;
using System.Web;
using System.Windows.Forms;
using System.Drawing.Design;
using App.Transactions;

/// <summary>
///		QBWCServer CloseConnection event.
///	<para>The <b>CloseConnection</b> is the final web service call that QBWC makes into the server.</para>
///	<para>This method is called after  <b>ReceiveResponse</b> signals that there are no more requests.
/// Your implementation of this method can perform any cleanup routines that you need.</para>
/// </summary>

public class QbwcserverCloseConnectionEventArgs : EventArgs  {

        internal string Charset = null;

	/// <summary>
	///	The session ticket that the QBWC sent (so you can find this same session if you need to).
	/// </summary>
	public string SessionTicket { 
		// SessionTicket is read-only to handlers. It can serve as a key to match this final call
		// with earlier events of the same session.
		get { return _SessionTicket; }
	}

	/// <summary>
	///	The message that displays to the user in their Web Connector Event Log.
	///	<para>The default value is "OK".</para>
	/// </summary>
	public string ResponseMessage { 
		get { return _ResponseMessage; }
		set { _ResponseMessage = value; }
	}

	/// <summary>
	/// This class holds no default text for ResponseMessage. The field starts null, and the setter
	/// stores any value, null included.
	/// </summary>
	internal string _SessionTicket = null;
	internal string _ResponseMessage = null;

}

}
