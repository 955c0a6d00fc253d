using System;
namespace nsoftware.async.IPWorks
{
	using TlsHandshake;
	
	/// <summary>This event is fired for every entry returned from a search operation.</summary>
	/// <remarks>
	/// <para>If no matches are found, no events will fire.</para>
	/// </remarks>
	public class LDAPSearchResultEventArgs : System.EventArgs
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
		/// Read-only to handlers. One args object is built per entry returned.
		/// </summary>
		internal int _MessageId;
	/// <summary>The message ID of the server response.</summary>
	public int MessageId { get { return _MessageId; } }

		internal string _DN;
	/// <summary>The distinguished name returned from the server.</summary>
	public string DN { get { return _DN; } }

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
		internal LDAPSearchResultEventArgs(System.Threading.CancellationToken cancellationToken)
			: base()
		{
			this.cancellationTokenField = cancellationToken;
		}
		#endregion
		
	}

}
