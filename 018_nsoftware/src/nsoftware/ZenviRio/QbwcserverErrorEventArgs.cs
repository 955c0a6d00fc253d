namespace nsoftware.ZenviRio {
using System;
using System.Web;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using App.Transactions;

/// <summary>
///		QBWCServer Error event.
///	<para>This event is fired in case the component encounters an error.  In addition, this event may be fired even if the operation is
/// otherwise successful, or only has warnings.  This can happen when the remote server (e.g. ftp server) notifies the component about an error
/// or a potential problem.  Such messages are classified as warnings.</para>
///	<para>In some cases the component may be able to recover from the error.  If this is not possible it will fail with the corresponding error
/// code.</para>
///	<para>The following descriptions are common instances of errors:</para>
///	<list type = 'table'>
/// <item>
/// <term>802</term>
/// <term>This error occurs when there is a Quickbooks specific error.  See the Description property for more information.</term>
/// </item>
/// <item>
/// <term>803</term>
/// <term>This error occurs when the component is unable to parse the response that Quickbooks sends (this error only fires in cases
/// where a different QBWC of SendRequestXML is in place of the default).</term>
/// </item>
/// </list>
/// </summary>

public class QbwcserverErrorEventArgs : EventArgs  {

        internal string Charset = null;

	/// <summary>
	///	The error code. 
	/// <para>See the Remarks for more information and descriptions of these codes.</para>
	/// </summary>
	public int ErrorCode { 
		// Unlike the string codes of the connection events, this ErrorCode is an int, so codes
		// such as 802 and 803 compare as numbers.
		get { return _ErrorCode; }
	}

	/// <summary>
	///	The error description. 
	/// <para>This is typically a string describing the error.</para>
	/// </summary>
	public string Description { 
		get { return _Description; }
	}

	/// <summary>
	/// 0 is also the value of a field that was never set, so a reader cannot tell "no code" apart
	/// from an explicit 0.
	/// </summary>
	internal int _ErrorCode = 0;
	internal string _Description = null;

}

}
