namespace nsoftware.ZenviRio {
using System;
using System.Web;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using App.Transactions;

/// <summary>
///		QBWCServer ConnectionError event.
///	<para>The <b>ConnectionError</b> event occurs when there is an error opening a QB connection.</para>
///	<para>The following codes can be passed in from QBWC. The following HRESULT codes can be returned to Web Connector.</para>
///	<list type = 'table'>
/// <item>
/// <term>Error Code</term>
/// <term>Description</term>
/// </item>
/// <item>
/// <term>0x80040400</term>
/// <term>QuickBooks found an error when your Web Connector application tried to connect to the QuickBooks company file. 
/// In the QuickBooks File Not Open Window, no company file is opened or QuickBooks cannot find the company file in the specified location.</term>
/// </item>
/// <item>
/// <term>0x80040401</term>
/// <term>Could not start QuickBooks.</term>
/// </item>
/// <item>
/// <term>0x80040402</term>
/// <term>Unable to login.</term>
/// </item>
/// <item>
/// <term>0x80040403</term>
/// <term>QuickBooks is running in single-user mode.</term>
/// </item>
/// </list>
///	<para>Of the above errors the following actions can be taken to fix or process the error and set CompanyFile to the right company 
/// (or force switching to interactive):</para>
///	<list type = 'table'>
/// <item>
/// <term>0x80040400</term>
/// <term>If the path to CompanyFile is right change the CompanyFile property and return () otherwise set CompanyFile to the value expected
/// by the client. This will trigger QBWC to use a different company listed in the QBWC startup wiazard.</term>
/// </item>
/// <item>
/// <term>0x80040401</term>
/// <term>Call Activate() another time, within a reasonable timeframe. It will return 0x80040403 if there is no Interactive session and 
/// QB will be launched. This will fetch the next app from the QWC file or if need be will switch DCOM to interactive and the 
/// UI will appear.</term>
/// </item>
/// <item>
/// <term>0x80040401</term>
/// <term>Retry the operation in the next iteration. If there are no more iterations, tell your QBWC user to click Update again. It will 
/// clear up the error. This can be a fairly common occurence. QBWC will try to start QB, but there will be no interactive session 
/// (the Quickbooks File Not Open window). Unlike 0x85040400, please do not switch to interactive and do not show the UI to the user.
/// They have not done anything in Quickbooks to attempt to clear the error condition. If you do this often, users will hate you for it.
/// </term>
/// </item>
/// <item>
/// <term>0x80040402</term>
/// <term>Quickbooks has a popup that asks the user for additional authorization to use the Company File. If you return () with
/// 0x80040402 to the QBWC, QBWC will switch to interactive mode and display to the user. Please do not show them a web page or any other
/// interface at this point. Simply return with zero, and the user will interact with their Quickbooks session and enter a password
/// for your app. The error can also mean that the password was entered incorrectly.</term>
/// </item>
/// <item>
/// <term>0x80040404</term>
/// <term>The Amount and Transaction type in CompanyFile are for a state where Quickbooks is not open (waiting for the file to be 
/// selected).  Set the CompanyFile to nothing and return ().</term>
/// </item>
/// <item>
/// <term>0x81040405</term>
/// <term>Suggests that the prefrences are not set right for unattended mode retry later.</term>
/// </item>
/// </list>
/// </summary>

public class QbwcserverConnectionErrorEventArgs : EventArgs  {

        internal string Charset = null;

	/// <summary>
	///	The session ticket that the QBWC sent first from SendRequest (so you can find this same session if you need to).
	/// </summary>
	public string SessionTicket { 
		// SessionTicket, ErrorCode and ErrorMessage have no public setter, so a handler cannot
		// alter the values this event carries in.
		get { return _SessionTicket; }
	}

	/// <summary>
	///	The error code that was sent by QBWC on connection.
	///	<para>See the Remarks for more information and descriptions of these codes.</para>
	/// </summary>
	public string ErrorCode { 
		// ErrorCode is a string, not a number. Comparing it with the hex codes in the summary is a
		// text comparison, and this class does not fix its exact format.
		get { return _ErrorCode; }
	}

	/// <summary>
	///	The message that the QBWC provided for the error code.
	/// <para>By default, there is no message.</para>
	/// </summary>
	public string ErrorMessage { 
		// ErrorMessage starts null, so "no message" may reach the handler as null rather than as
		// an empty string.
		get { return _ErrorMessage; }
	}

	/// <summary>
	///	The company file(s) that Quickbooks will return.
	/// <para>Set this property to the company file that will be opened.</para>
	/// </summary>
	public string CompanyFile { 
		// CompanyFile is the only writable member and the handler's one way to pass a value back
		// from this event. It starts null and accepts any string.
		get { return _CompanyFile; }
		set { _CompanyFile = value; }
	}

	/// <summary>
	/// The fields are internal so that code elsewhere in this assembly can fill the read-only
	/// values and read CompanyFile back. Outside the assembly they are reachable only through the
	/// properties.
	/// </summary>
	internal string _SessionTicket = null;
	internal string _ErrorCode = null;
	internal string _ErrorMessage = null;
	internal string _CompanyFile = null;

}

}
