namespace nsoftware.ZenviRio {
using System;
using System.Web;
using System.Windows.Forms;
using System.Drawing.Design;
using App.Transactions;

/// <summary>
///		QBWCServer ServerVersion event.
///	<para>The <b>ServerVersion</b> event is fired to return the version number of the server.</para>
/// </summary>

public class QbwcserverServerVersionEventArgs : EventArgs  {

        internal string Charset = null;

	/// <summary>
	///	The version of the WQBC Server.
	/// </summary>
	public string Version { 
		get { return _Version; }
		// Version starts null and is stored as given, so a handler that sets nothing leaves it
		// null.
		set { _Version = value; }
	}

	internal string _Version = null;

}

}
