using System;
namespace nsoftware.async.IPWorks
{
	using TlsHandshake;
	
	/// <summary>Fires once for every page of entries that matches the specified criteria.</summary>
	/// <remarks>
	/// <para>This event provides paged search notifications to the client. The size of each page is specified by the <b>PageSize</b> property.  The <b>CancelSearch</b> parameter can be used to stop the search operation at the time of notification.</para>
	/// </remarks>
	public class LDAPSearchPageEventArgs : System.EventArgs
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
		/// The only writable value apart from Charset. It is seeded from the caller's
		/// cancelSearch[0] and copied back after all handlers have run, so the last handler to set
		/// it decides.
		/// </summary>
		internal bool _CancelSearch;
	/// <summary>Whether the search should be cancelled.</summary>
	public bool CancelSearch { get { return _CancelSearch; } set { _CancelSearch = value; } }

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
		internal LDAPSearchPageEventArgs(System.Threading.CancellationToken cancellationToken)
			: base()
		{
			this.cancellationTokenField = cancellationToken;
		}
		#endregion
		
	}

}
