/*
 * Event data for a notification: EventID names the event and EventParam carries its string
 * parameter, both read-only outside the assembly.
 */
using System;
namespace nsoftware.SecureBlackbox {
public class MessageVerifierNotificationEventArgs : EventArgs {

	internal string Charset;
	
	internal string _EventID;
	
	public string EventID { get { return _EventID; } }
	
	internal string _EventParam;
	
		/// <summary>The parameter passed together with the event.</summary>
	public string EventParam { get { return _EventParam; } }


	public MessageVerifierNotificationEventArgs() { 
	}

}
}
