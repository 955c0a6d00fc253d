using System;
namespace nsoftware.async.IPWorks
{
	using TlsHandshake;
	
	/// <summary>This event is fired upon completion of a search operation.</summary>
	/// <remarks>
	/// <para>The MessageId parameter can be used to identify the search being completed.</para>
	/// </remarks>
	public class LDAPSearchCompleteEventArgs : System.EventArgs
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
		/// Read-only to handlers. MessageId tells apart searches that finish while others are still
		/// running.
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
		internal LDAPSearchCompleteEventArgs(System.Threading.CancellationToken cancellationToken)
			: base()
		{
			this.cancellationTokenField = cancellationToken;
		}
		#endregion
		
	}

}
