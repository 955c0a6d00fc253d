namespace nsoftware.ZenviRio {
using System;
using System.Web;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using App.Transactions;

/// <summary>
///		QBWCServer SendRequest event.
///	<para>The <b>SendRequest</b> event's main jobs it to send request XML to be serviced by the QBWC.</para>
///	<para>After QBWC sends feedback to the developer after interating with the Quickbooks Interface, we tell QBWC what to do.  In order
/// to send instructions to Quickbooks, we simply build a request and assign it to the <b>Request</b> parameter.</para>
///	<para>Web Connector will respond with three strings:  Company Response, Quickbooks Host Response, and Prefrences Response.  These
/// can all be saved to use later with QBXMLPROCESS DDK, or process them yourself!</para>
///	<para><font color='red'><b>Building Requests</b></font></para>
///	<para>Building requests can be as simple as storing in a simple text string that is predefined, or we can use the qbxmlrp2 object
/// to build our request.  For more information, search for QBXMLRP2, ZenviRio, and Samples.</para>
///	<para>When looking for Quickbook's Object Model, use the HTML version of the SDK documentation.</para>
///	<para>Accepted values for OnError field are: <b>ContinueOnError, StopOnError and DoNotContinue</b>.</para>
///	<para>If you are doing Web Connector only access, the response will be returned in the ReceiveResponse event.  Each Request should
/// have its own ReceiveResponse event.  You can set the <b>Responses.References.PassAlong</b> field to some value to be able to unique
/// identify returned response or use <b>Responses.Attributes.RequestID</b> field which is unique identifier of each request on return
/// of process request XML.  If you have no Responses data in the QBWC query, no response will be given.</para>
/// </summary>

public class QbwcserverSendRequestEventArgs : EventArgs  {

        internal string Charset = null;

	/// <summary>
	///	The Session Ticket to be used to find this session.
	/// </summary>
	public string SessionTicket { 
		get { return _SessionTicket; }
	}

	/// <summary>
	///	The first string from Web Connector.
	///	<para>This string represents information about the Quickbooks company file for this session.</para>
	/// </summary>
	public string CompanyResponse { 
		// CompanyResponse, HostResponse and PrefsResponse are the first, second and third strings
		// from Web Connector. All three are read-only to handlers and start null.
		get { return _CompanyResponse; }
	}

	/// <summary>
	///	The second string from Web Connector.
	///	<para>This string is a Quickbooks Host Response Request for this session.  It includes Quickbook's version and other useful information.
	/// </para>
	/// </summary>
	public string HostResponse { 
		get { return _HostResponse; }
	}

	/// <summary>
	///	The third string from Web Connector.
	///	<para>This string is a Quickbooks Prefrerences Request for this session.  It includes Quickbook's prefrerences, like sales shipped date
	/// preferences or 0-30 days past due settings.
	/// </para>
	/// </summary>
	public string PrefsResponse { 
		get { return _PrefsResponse; }
	}

	/// <summary>
	///	The company file that is selected in the QuickBooks File Not Open Window.
	/// </summary>
	public string CompanyFile { 
		// Here CompanyFile is read-only, unlike the writable CompanyFile in the Authenticate and
		// ConnectionError event data.
		get { return _CompanyFile; }
	}

	/// <summary>
	///	The paremeter specifies the country version of QuickBooks that the QBFC application supports.
	/// </summary>
	public string QBXMLCountry { 
		// QBXMLCountry is kept as plain text with no check on its value, and it starts null.
		get { return _QBXMLCountry; }
	}

	/// <summary>
	///	QBXML Major Version.
	///	<para>E.g.  If the component is supporting <i>QBXMLMinorVersion="2.0"</i> the return value will be 2.</para>
	/// </summary>
	public int QBXMLMajorVersion { 
		// The major and minor versions are separate ints: for a version written "2.0" they are 2
		// and 0. Both start at 0, so 0.0 also means the fields were never filled.
		get { return _QBXMLMajorVersion; }
	}

	/// <summary>
	///	QBXML Minor Version.
	///	<para>E.g.  If the component is supporting <i>QBXMLMinorVersion="2.0"</i> the return value will be 0.</para>
	/// </summary>
	public int QBXMLMinorVersion { 
		get { return _QBXMLMinorVersion; }
	}

	/// <summary>
	///	A request string to be returned to Web Connector.
	///	<para>This is where QBXML requests are built or used to be passed back to the QBWC.</para>
	/// </summary>
	public string Request { 
		// Request is the only writable member of this class. It starts null and is stored without
		// any check, so an unset or malformed request reaches the reader as it is.
		get { return _Request; }
		set { _Request = value; }
	}

	/// <summary>
	/// The fields are internal so that code in this assembly can fill the read-only values and read
	/// Request back. Handlers see them only through the properties.
	/// </summary>
	internal string _SessionTicket = null;
	internal string _CompanyResponse = null;
	internal string _HostResponse = null;
	internal string _PrefsResponse = null;
	internal string _CompanyFile = null;
	internal string _QBXMLCountry = null;
	internal int _QBXMLMajorVersion = 0;
	internal int _QBXMLMinorVersion = 0;
	internal string _Request = null;

}

}
