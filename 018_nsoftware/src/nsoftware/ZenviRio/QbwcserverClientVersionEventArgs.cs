namespace nsoftware.ZenviRio {
using System;
using System.Web;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using App.Transactions;

/// <summary>
///		QBWCServer ClientVersion event.
///	<para>The <b>ClientVersion</b> event is the second call that occurs in a Web Connector Web Service call.</para>
///	<para>It is fired after <b>Authenticate</b> and before <b>SendRequest</b>.  ClientVersion is a chance for the event handler to
///	display possible warnings or errors back to the user.  The client version will be displayed in an error dialog in Quickbooks.</para>
/// </summary>

public class QbwcserverClientVersionEventArgs : EventArgs  {

        internal string Charset = null;

	/// <summary>
	///	The Client version that the QBWC has provided.
	/// </summary>
	public string ClientVersion { 
		// ClientVersion is read-only to handlers and can only be filled through _ClientVersion by
		// code in this assembly.
		get { return _ClientVersion; }
	}

	/// <summary>
	///	An alternate version that the QBWC should be.
	/// <para>Set this property to an empty string to ignore.  If there is a value in this string and <b>ErrorMessage</b> 
	/// is also not empty, Web Connector will display an error dialog.
	/// User at this point can click <i>Upgrade Now</i> to go to the URL specified in SendRequest (set its
	/// OwnerID or FileID field).  This URL is for the upgrade of QBWC Client.  In IPWorks Server component will
	/// be a link to fetch a new version of a file specified with SetFile or through logic you write in the
	/// SendRequest event handler.</para>
	/// </summary>
	public string RequiredVersion { 
		get { return _RequiredVersion; }
		set { _RequiredVersion = value; }
	}

	/// <summary>
	///	An alternate error message that will be displayed to the user from QBWC.
	/// <para>Set this property to an empty string to ignore.  If there is a value in this string and <b>RequiredVersion</b> 
	/// is not empty, Web Connector will display an error dialog before <b>SendRequest</b> event is fired.
	/// User at this point can click <i>Upgrade Now</i> to go to the URL specified in SendRequest (set its
	/// OwnerID or FileID field).  This URL is for the upgrade of QBWC Client.  In IPWorks Server component will
	/// be a link to fetch a new version of a file specified with SetFile or through logic you write in the
	/// SendRequest event handler.</para>
	/// </summary>
	public string ErrorMessage { 
		get { return _ErrorMessage; }
		set { _ErrorMessage = value; }
	}

	/// <summary>
	///	An alternate warning message that will be displayed to the user from QBWC.
	/// <para>Set this property to an empty string to ignore.  If there is a value in this string and both <b>RequiredVersion</b>
	/// and <b>ErrorMessage</b> are empty Web Connector will display a warning dialog before
	/// <b>SendRequest</b> event is fired.  If <b>ErrorMessage</b> is set, it takes precedence over the <b>WarningMessage</b>.</para>
	/// </summary>
	public string WarningMessage { 
		// This setter neither reads nor clears ErrorMessage. Any precedence between the two
		// messages is decided wherever these values are read, not in this class.
		get { return _WarningMessage; }
		set { _WarningMessage = value; }
	}

	/// <summary>
	/// All four strings start null rather than empty. The setters store whatever they are given,
	/// null included, so code reading them back must handle both null and empty.
	/// </summary>
	internal string _ClientVersion = null;
	internal string _RequiredVersion = null;
	internal string _ErrorMessage = null;
	internal string _WarningMessage = null;

}

}
