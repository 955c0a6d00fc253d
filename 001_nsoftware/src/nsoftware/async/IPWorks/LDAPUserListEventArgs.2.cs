using System;
namespace nsoftware.async.IPWorks
{
	using TlsHandshake;
	
	/// <summary>This event is fired for each user found in a listing.</summary>
	/// <remarks>
	/// <para>No event will fire if no such entries exist.</para>
	/// </remarks>
	public class LDAPUserListEventArgs : System.EventArgs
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
	/// <summary>The name of the user.</summary>
	public string name { get { return _name; } }

		internal string _description;
	/// <summary>The description of the user.</summary>
	public string description { get { return _description; } }

		internal string _lastLogon;
	/// <summary>Used in Active Directory Users.</summary>
	public string lastLogon { get { return _lastLogon; } }

		/// <summary>
		/// A single string. Any parsing of group names is left to the handler.
		/// </summary>
		internal string _memberOf;
	/// <summary>Used in Active Directory Users.</summary>
	public string memberOf { get { return _memberOf; } }

		/// <summary>
		/// Every field is read-only to handlers. One args object is built per user entry.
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
		internal LDAPUserListEventArgs(System.Threading.CancellationToken cancellationToken)
			: base()
		{
			this.cancellationTokenField = cancellationToken;
		}
		#endregion
		
	}

}
