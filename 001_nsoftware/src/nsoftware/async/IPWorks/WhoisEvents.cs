using System;
using System.ComponentModel;
using nsoftware;

namespace nsoftware.@async.IPWorks {

	/// <summary>The event args class of the Connected event of Whois.</summary>
	public class WhoisConnectedEventArgs : System.EventArgs
	{
		/// <include file='docs.xml' path='docs/members[@name="whoisconnectedeventargs"]/param[@name="statuscode"]/*' />
		public int StatusCode { get { return _StatusCode; } }
		/// <summary>
		/// The getter only reads this field, so StatusCode is 0 until code in the same assembly
		/// assigns it before raising Connected.
		/// </summary>
		internal int _StatusCode = 0;

		/// <include file='docs.xml' path='docs/members[@name="whoisconnectedeventargs"]/param[@name="description"]/*' />
		public string Description { get { return _Description; } }
		/// <summary>
		/// Description stays null, not empty, when no text is set, so handlers should check for
		/// null before using it.
		/// </summary>
		internal string _Description = null;

		/// <summary>
		/// Charset is internal and has no public accessor, so handlers never see it; it stays null
		/// unless code inside the assembly sets it.
		/// </summary>
		internal string Charset = null;
	}

	/// <summary>The event args class of the ConnectionStatus event of Whois.</summary>
	public class WhoisConnectionStatusEventArgs : System.EventArgs
	{
		/// <include file='docs.xml' path='docs/members[@name="whoisconnectionstatuseventargs"]/param[@name="connectionevent"]/*' />
		public string ConnectionEvent { get { return _ConnectionEvent; } }
		/// <summary>
		/// ConnectionEvent is null by default; only code inside the assembly can fill it, since the
		/// public property has no setter.
		/// </summary>
		internal string _ConnectionEvent = null;

		/// <include file='docs.xml' path='docs/members[@name="whoisconnectionstatuseventargs"]/param[@name="statuscode"]/*' />
		public int StatusCode { get { return _StatusCode; } }
		internal int _StatusCode = 0;

		/// <include file='docs.xml' path='docs/members[@name="whoisconnectionstatuseventargs"]/param[@name="description"]/*' />
		public string Description { get { return _Description; } }
		internal string _Description = null;

		internal string Charset = null;
	}

	/// <summary>The event args class of the Disconnected event of Whois.</summary>
	public class WhoisDisconnectedEventArgs : System.EventArgs
	{
		/// <include file='docs.xml' path='docs/members[@name="whoisdisconnectedeventargs"]/param[@name="statuscode"]/*' />
		public int StatusCode { get { return _StatusCode; } }
		internal int _StatusCode = 0;

		/// <include file='docs.xml' path='docs/members[@name="whoisdisconnectedeventargs"]/param[@name="description"]/*' />
		public string Description { get { return _Description; } }
		internal string _Description = null;

		internal string Charset = null;
	}

	/// <summary>The event args class of the Error event of Whois.</summary>
	public class WhoisErrorEventArgs : System.EventArgs
	{
		/// <include file='docs.xml' path='docs/members[@name="whoiserroreventargs"]/param[@name="errorcode"]/*' />
		public int ErrorCode { get { return _ErrorCode; } }
		/// <summary>
		/// ErrorCode defaults to 0, so a handler cannot tell an unset code from a reported 0.
		/// </summary>
		internal int _ErrorCode = 0;

		/// <include file='docs.xml' path='docs/members[@name="whoiserroreventargs"]/param[@name="description"]/*' />
		public string Description { get { return _Description; } }
		internal string _Description = null;

		internal string Charset = null;
	}
}
