namespace nsoftware.ZenviRio {
using System;
using System.Web;
using System.Windows.Forms;
using System.Drawing.Design;
using App.Transactions;

/// <summary>
///		QBWCServer InteractiveDone event.
///	<para>The <b>InteractiveDone</b> event is fired when the QBWC tells Web Connector that the browser is finishing.</para>
///	<para>Each time QBWC finishes an interactive session (through a calss to GetInteractiveURL), it calls 
/// ClientInteractiveDone, which allows you to continue the synchronization.</para>
/// </summary>

public class QbwcserverInteractiveDoneEventArgs : EventArgs  {

        internal string Charset = null;

	/// <summary>
	///	The Session Ticket to be used to find this session.
	/// </summary>
	public string SessionTicket { 
		// SessionTicket is read-only and identifies which interactive session has finished.
		get { return _SessionTicket; }
	}

	/// <summary>
	///	The response that the user has selcted from the Interactive window.
	/// </summary>
	public string Response { 
		// Response is writable. A handler's assignment overwrites the field's content, and the
		// field starts null.
		get { return _Response; }
		set { _Response = value; }
	}

	internal string _SessionTicket = null;
	internal string _Response = null;

}

}
