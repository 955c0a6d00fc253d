namespace nsoftware.ZenviRio {
using System;
using System.Web;
using System.Windows.Forms;
using System.Drawing.Design;
using App.Transactions;

/// <summary>
///		QBWCServer InteractiveRejected event.
///	<para>The <b>InteractiveRejected</b> event is fired when the QBWC tells Web Connector that the interactive session is rejected.</para>
/// </summary>

public class QbwcserverInteractiveRejectedEventArgs : EventArgs  {

        internal string Charset = null;

	/// <summary>
	///	The session ticket to be used to find this session.
	/// </summary>
	public string SessionTicket { 
		get { return _SessionTicket; }
	}

	/// <summary>
	///	The message to determine the reason for rejection.
	/// </summary>
	public string ReasonMessage { 
		// ReasonMessage is read-only. Only ResponseMessage can be set by a handler, and it starts
		// null with no default text.
		get { return _ReasonMessage; }
	}

	/// <summary>
	///	System to respond to any rejection message from the QBWC.
	/// </summary>
	public string ResponseMessage { 
		get { return _ResponseMessage; }
		set { _ResponseMessage = value; }
	}

	internal string _SessionTicket = null;
	internal string _ReasonMessage = null;
	internal string _ResponseMessage = null;

}

}
