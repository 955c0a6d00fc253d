using System;
namespace nsoftware.async.IPWorks
{
	using TlsHandshake;
	
	/// <summary>This event fires when a reference is returned from the server during a search operation.</summary>
	/// <remarks>
	/// <para>Use this event to re-issue a search operation at other URLs that the server specifies.</para>
	/// <para>LDAP URLs in RFC 2251 take this form: ldap://servername[:port]/BaseDN.</para>
	/// </remarks>
	public class LDAPSearchResultReferenceEventArgs : System.EventArgs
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

		/// <summary>
		/// The URL exactly as received. It is not parsed or checked here.
		/// </summary>
		internal string _LdapUrl;
	/// <summary>The URL found in the search result reference.</summary>
	public string LdapUrl { get { return _LdapUrl; } }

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
		internal LDAPSearchResultReferenceEventArgs(System.Threading.CancellationToken cancellationToken)
			: base()
		{
			this.cancellationTokenField = cancellationToken;
		}
		#endregion
		
	}

}
