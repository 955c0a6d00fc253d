/*
 * Holds the event ID and parameter PGPKeyring passes to OnNotification handlers, exposed
 * read-only; Charset is internal and set by the component.
 */
using System;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
public class PGPKeyringNotificationEventArgs : EventArgs {

  internal string Charset;
  internal string _EventID;
	internal string _EventParam;

  public string EventID {
    get { return _EventID; }
  }

  public string EventParam {
	  get { return _EventParam; }
  }

	public PGPKeyringNotificationEventArgs() {
	}
}

}
