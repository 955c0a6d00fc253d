/*
 * Event data with no public members, holding only an internal Charset field.
 */
using System;
namespace nsoftware.IPWorks {
public class TelnetReadyToSendEventArgs : EventArgs {
	internal String Charset;
}
}
