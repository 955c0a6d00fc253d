using System;
namespace nsoftware.async.IPWorks
{
	using TlsHandshake;
	
	/// <summary>This event is fired on a group by group basis.</summary>
	/// <remarks>
	/// <para>This event fires for each group entry returned.</para>
	/// <para>No event will fire if no group entries exist.</para>
	/// </remarks>
	public class LDAPGroupListEventArgs : System.EventArgs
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


		

		internal string _name;
	/// <summary>The name of the entry.</summary>
	public string name { get { return _name; } }

		internal string _description;
	/// <summary>The description of the group entry.</summary>
	public string description { get { return _description; } }

		/// <summary>
		/// Every field is read-only to handlers. One args object serves all handlers of a single
		/// group entry.
		/// </summary>
		internal string _dn;
	/// <summary>The distinguished name of the entry.</summary>
	public string dn { get { return _dn; } }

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
		internal LDAPGroupListEventArgs(System.Threading.CancellationToken cancellationToken)
			: base()
		{
			this.cancellationTokenField = cancellationToken;
		}
		#endregion
		
	}

}
