namespace nsoftware.ZenviRio {
using System;
using System.Web;
using System.Windows.Forms;
using System.Drawing.Design;
using App.Transactions;

/// <summary>
///		QBWCServer ReceiveResponse event.
///	<para>The <b>ReceiveResponse</b> event is fired when the first piece of Quickbooks interation comes back to your solution.</para>
///	<para>This call is fired after we have sent in a request that has data in it. ReceiveResponse contains Quickbook's response to our request.
/// It can be as simple as a confirmation or a some complex data that you are attempting to retrieve.</para>
///	<para>The simplest possible approach is to call ParseResponse() and take it's response and respond with a return value.</para>
/// If you wish to handle the response yourself, you have a couple of options.
///	<list type = 'table'>
/// <item>
/// <term>-</term>
/// <term>Build your own response structures as a Collection.</term>
/// </item>
/// <item>
/// <term>-</term>
/// <term>Load the result that was sent from Quickbooks into XmlDocument and use the DOM to find information.</term>
/// </item>
/// <item>
/// <term>-</term>
/// <term>Assign Response in SendRequest and use QBXMLRP2 object model to check for results. This is a flexible and open approach.</term>
/// </item>
/// </list>
/// </summary>

public class QbwcserverReceiveResponseEventArgs : EventArgs  {

        internal string Charset = null;

	/// <summary>
	///	The session ticket that was sent to ReceiveResponse.
	/// <para>The message that the ticket has come back in. </para>
	/// </summary>
	public string SessionTicket { 
		get { return _SessionTicket; }
	}

	/// <summary>
	///	The actual QBXML request string.
	/// </summary>
	public string Response { 
		// Response returns the stored text exactly as held in _Response; this class neither parses
		// nor validates it.
		get { return _Response; }
	}

	/// <summary>
	///	The error code that was returned by QBWC client.
	/// <para>If there is no error, the value will be blank.</para>
	/// </summary>
	public string ErrorCode { 
		// The summary says this is blank when there is no error, but the field starts null, so
		// check for both null and empty.
		get { return _ErrorCode; }
	}

	/// <summary>
	///	The error message that was returned by QBWC client.
	/// <para>If there is no error, the value will be blank.</para>
	/// </summary>
	public string ErrorMessage { 
		get { return _ErrorMessage; }
	}

	/// <summary>
	///	The success of the received response.
	/// <para>This is useful when the application needs to responsively change its behavior after determining the success of a request.</para>
	/// </summary>
	public bool Success { 
		// Success is read-only and starts false, so an instance whose fields were never filled
		// reads as a failure.
		get { return _Success; }
	}

	/// <summary>
	///	Percentage completion of the application.
	/// <para>The QBWC will wait for a percentage from zero to one hundred.</para>
	/// <para>Upon receiving the number one hundred, QBWC understands that this application is finished with its work.</para>
	/// </summary> 
	public int PercentDone { 
		// PercentDone takes any int with no clamping, and it starts at 0. Values outside 0 to 100
		// are stored as given, so the handler must keep within that range itself.
		get { return _PercentDone; }
		set { _PercentDone = value; }
	}

	/// <summary>
	/// All fields start null, false or 0. Only _PercentDone has a public setter; the rest are
	/// filled by code in this assembly.
	/// </summary>
	internal string _SessionTicket = null;
	internal string _Response = null;
	internal string _ErrorCode = null;
	internal string _ErrorMessage = null;
	internal bool _Success = false;
	internal int _PercentDone = 0;

}

}
