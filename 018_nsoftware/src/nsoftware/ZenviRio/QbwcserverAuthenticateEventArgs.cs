namespace nsoftware.ZenviRio {
using System;
using System.Web;
using System.Windows.Forms;
using System.Drawing.Design;
using App.Transactions;

/// <summary>
///		QBWCServer Authenticate event.
///	<para>The <b>Authenticate</b> event is fired when a QBWC connects to the server.  This function will not be called if no QBWC is
/// trying to connect.</para>
///	<para>During this method, the event handler must validate the QBWC by checking the user and password (and optionally set a response
///	message).  If this validation fails, the event handler should set Accept to <b>false</b>.</para>
/// </summary>

public class QbwcserverAuthenticateEventArgs : EventArgs  {

        internal string Charset = null;

	/// <summary>
	///	The User that the QBWC has provided.
	/// </summary>
	public string User { 
		get { return _User; }
	}

	/// <summary>
	///	The Password that the QBWC has provided.
	/// </summary>
	public string Password { 
		get { return _Password; }
	}

	/// <summary>
	///	Set to <b>true</b> if the QuickBooks user and password matches what is expected.
	/// <para>Leave at <b>false</b> (the default) to prevent the QBWC from connecting.</para>
	/// </summary>
	public bool Accept { 
		get { return _Accept; }
		set { _Accept = value; }
	}

	/// <summary>
	///	Set to <b>true</b> if the server is busy.
	/// <para>The default should be left at <b>false</b>.  The QBWC will idle for <b>UpdateInterval</b> seconds before it calls Authenticate to 
	///	check if the server is busy or not.  Set this property to <b>true</b> and make the proper return value to <i>getLastError</i> if
	///	the server is busy.</para>
	/// </summary>
	public bool Busy { 
		// Accept, Busy and NoWork are separate fields with no check between them, so a handler can
		// set any combination of the three.
		get { return _Busy; }
		set { _Busy = value; }
	}

	/// <summary>
	///	Set to <b>true</b> if this server wants to prevent the QBWC from connecting.
	/// <para>The default should be left at <b>false</b>.  The QBWC will idle for <b>UpdateInterval</b> seconds before it calls Authenticate to 
	///	check if the server wants to ignore QBWC.  Set this property to <b>true</b> if
	///	the server wants to not be updated.</para>
	/// </summary>
	public bool NoWork { 
		get { return _NoWork; }
		set { _NoWork = value; }
	}

	/// <summary>
	///	The session ticket that the QBWC server will return with <i>SendRequest</i>.
	/// <para>By default, this property is an empty string.</para>
	/// </summary>
	public string SessionTicket { 
		get { return _SessionTicket; }
		set { _SessionTicket = value; }
	}

	/// <summary>
	///	The company file(s) that the QBWC Server will return with <i>SendRequest</i>.
	/// <para>Set this property to blank to allow QBWC to auto-detect the file.</para>
	/// </summary>
	public string CompanyFile { 
		get { return _CompanyFile; }
		set { _CompanyFile = value; }
	}

	/// <summary>
	///	The time in <i>seconds</i> that the QBWC server will return with <i>SendRequest</i>.
	/// </summary>
	public int UpdateDelay { 
		get { return _UpdateDelay; }
		set { _UpdateDelay = value; }
	}

	/// <summary>
	///	The update interval in <i>seconds</i> that the QBWC server will return with <i>SendRequest</i>.
	/// </summary>
	public int UpdateInterval { 
		get { return _UpdateInterval; }
		set { _UpdateInterval = value; }
	}

	/// <summary>
	/// User and Password have no public setter. Only code inside this assembly can fill them,
	/// through these internal fields; a handler can only read them.
	/// </summary>
	internal string _User = null;
	internal string _Password = null;
	/// <summary>
	/// Accept starts false, so a handler that never assigns it leaves the QBWC rejected.
	/// </summary>
	internal bool _Accept = false;
	internal bool _Busy = false;
	internal bool _NoWork = false;
	/// <summary>
	/// SessionTicket and CompanyFile start null, not empty. Code that reads them back must allow
	/// for null when the handler sets neither.
	/// </summary>
	internal string _SessionTicket = null;
	internal string _CompanyFile = null;
	/// <summary>
	/// Both intervals start at zero. The setters take any int, negative values included, with no
	/// range check.
	/// </summary>
	internal int _UpdateDelay = 0;
	internal int _UpdateInterval = 0;

}

}
