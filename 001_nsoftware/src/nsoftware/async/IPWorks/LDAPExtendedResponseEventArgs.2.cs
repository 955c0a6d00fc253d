using System;
namespace nsoftware.async.IPWorks
{
	using TlsHandshake;
	
	/// <summary>
	/// This event is fired for Lightweight Directory Access Protocol (LDAP) V3 extended responses.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Use this event to examine the extended response value.
	/// </para>
	/// </remarks>
	public class LDAPExtendedResponseEventArgs : System.EventArgs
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

		/// <summary>
		/// The response name is a string as received. It can be null when the caller passed null.
		/// </summary>
		internal string _ResponseName;
	/// <summary>The unique identifier of the extended response.</summary>
	public string ResponseName { get { return _ResponseName; } }

		/// <summary>
		/// This is the same array the component passed in, not a copy. A handler's writes are seen
		/// by later handlers and by the caller, and the value may be null.
		/// </summary>
		internal byte[] _ResponseValueB;
	/// <summary>The value of the extended response data.</summary>
	public byte[] ResponseValueB { get { return _ResponseValueB; } }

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
		internal LDAPExtendedResponseEventArgs(System.Threading.CancellationToken cancellationToken)
			: base()
		{
			this.cancellationTokenField = cancellationToken;
		}
		#endregion
		
	}

}
