namespace nsoftware.ZenviRio {
using System;
using System.Web;
using System.Windows.Forms;
using System.Drawing.Design;
using App.Transactions;

/// <summary>
///		QBWCServer GetInteractiveURL event.
///	<para>The <b>GetInteractiveURL</b> event is fired when the QBWC needs to pass in a URL to view in an embedded browser within
/// the Web Connector process.</para>
///	<para>The interactive mode will allow the developer to show web pages to the Quickbooks user while Web Connector is
/// open.  This is useful for application registration and application instruction.  IPWorks Server Function will intelligently
/// shutdown the interactive mode and go back to background when interaction is no longer necessary.</para>
/// </summary>

public class QbwcserverGetInteractiveURLEventArgs : EventArgs  {

        internal string Charset = null;

	/// <summary>
	///	The Session Ticket to be used to find this session at another time.
	/// </summary>
	public string SessionTicket { 
		// SessionTicket is read-only and ties this URL request to the session it belongs to.
		get { return _SessionTicket; }
	}

	/// <summary>
	///	The URL to return to the QBWC to view in an emedded browser.
	/// </summary>
	public string URL { 
		// URL is stored as given, with no format check. It starts null, so a handler that sets
		// nothing leaves it null.
		get { return _URL; }
		set { _URL = value; }
	}

	internal string _SessionTicket = null;
	internal string _URL = null;

}

}
