using System;
namespace nsoftware.async.IPWorks
{
	using TlsHandshake;
	
	/// <summary>This event is fired for every server response, except for search responses.</summary>
	/// <remarks>
	/// <para>
	/// The result code returned in this event indicates the exit status of the operation.  Result codes are described in RFC 2251.
	/// </para>
	/// </remarks>
	public class LDAPResultEventArgs : System.EventArgs
	{
		
		

		/// <summary>
		/// Set by the component before handlers run.
		/// </summary>
		private string valueCharset;
	/// <summary>The character set used.</summary>
	/// <remarks>
	/// <para>The character set used in strings returned by the component. Used by the component when converting strings to Unicode.</para>
	/// </remarks>
	public string Charset { get { return valueCharset; } set { valueCharset = value; } }


		

		/// <summary>
		/// MessageId, DN, ResultCode and ResultDescription are read-only to handlers. When several
		/// requests are outstanding, MessageId is what tells their results apart.
		/// </summary>
		internal int _MessageId;
	/// <summary>The message ID of the server response.</summary>
	public int MessageId { get { return _MessageId; } }

		internal string _DN;
	/// <summary>The distinguished name returned from the server.</summary>
	public string DN { get { return _DN; } }

		internal int _ResultCode;
	/// <summary>The numeric result code returned from the server.</summary>
	public int ResultCode { get { return _ResultCode; } }

		internal string _ResultDescription;
	/// <summary>The server result description.</summary>
	public string ResultDescription { get { return _ResultDescription; } }

		#region IPWorks-internal



		private System.Threading.CancellationToken cancellationTokenField;
		/// <summary>This provides access to the CancellationToken that was provided by the call that caused this event.</summary>
		public System.Threading.CancellationToken CancellationToken
		{
			get { return cancellationTokenField; }
		}

		/// <summary>
		/// Only the component constructs these, and it fills the internal fields right after
		/// construction.
		/// </summary>
		internal LDAPResultEventArgs(System.Threading.CancellationToken cancellationToken)
			: base()
		{
			this.cancellationTokenField = cancellationToken;
		}
		#endregion
		
	}

}
