using System;
using System.Threading;


namespace nsoftware.@async.IPWorks {
/// <summary>
/// Event data for one log entry. LogLevel and LogType together show how detailed the entry is. For
/// example, a Send entry is logged only at level 2 or higher, and SSL entries only at level 3.
/// </summary>
public class RSSLogEventArgs : AsyncEventArgs {
internal String Charset;

	internal int _LogLevel;
	internal String _Message;
	internal String _LogType;

	public RSSLogEventArgs(CancellationToken cancellationToken) : base(cancellationToken)  {
	}

	/// <summary>
	/// The log level of the message. Possible values are as follows (in increasing order of detail):
	/// 0 (None) - No events will be logged.
	/// 1 (Info) - Informational events will be logged.
	/// 2 (Verbose) - Detailed data will be logged.
	/// 3 (Debug) - Debug data including SSL logs will be logged.
	/// 
	/// </summary>
	public int LogLevel {
		get { return _LogLevel;}
	}

	/// <summary>
	/// A message describing the event or data logged.
	/// 
	/// </summary>
	public String Message {
		get { return _Message;}
	}

	/// <summary>
	/// The type of message being logged. Possible values are as follows:
	/// Info (logged at 1 and above) - Information such as timing information.
	/// Send (logged at 2 and above) - Data sent.
	/// Receive (logged at 2 and above) - Data received.
	/// Header (logged at 2 and above) - Headers as sent or received.
	/// 
	/// SSL Send (logged at 3 and above) - SSL packets sent.
	/// SSL Receive (logged at 3 and above) - SSL packets received.
	/// SSL Negotiate (logged at 3 and above) - SSL negotiation.
	/// 
	/// Debug (logged at 3 and above) - Debug logging.
	/// 
	/// </summary>
	public String LogType {
		get { return _LogType;}
	}

}
}
