using System;
namespace nsoftware.async.IPWorks
{
	using TlsHandshake;
	
	/// <summary>The ComputerList event is fired for each computer entry returned.</summary>
	/// <remarks>
	/// <para>During a ListComputers operation, this event fires for every entry that matches the specified criteria.</para>
	/// </remarks>
	public class LDAPComputerListEventArgs : System.EventArgs
	{
		
		

		/// <summary>
		/// The component sets Charset before any handler runs. A handler may also assign it, but
		/// doing so does not change strings already stored here.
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

		internal string _operatingSystem;
	/// <summary>The computer's operating system.</summary>
	public string operatingSystem { get { return _operatingSystem; } }

		internal string _lastLogon;
	/// <summary>The computer's last logon date.</summary>
	/// <remarks>
	/// <para>Note: Not all LDAP servers return this attribute, especially if the attribute has never been set.</para>
	/// </remarks>
	public string lastLogon { get { return _lastLogon; } }

		/// <summary>
		/// An int, so unlike the string fields it is never null. It is 0 when the component passes
		/// 0.
		/// </summary>
		internal int _logonCount;
	/// <summary>The number of times the computer has logged on.</summary>
	public int logonCount { get { return _logonCount; } }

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
		/// Internal constructor: only the component creates these, and it fills every internal
		/// field before any handler sees the object.
		/// </summary>
		internal LDAPComputerListEventArgs(System.Threading.CancellationToken cancellationToken)
			: base()
		{
			this.cancellationTokenField = cancellationToken;
		}
		#endregion
		
	}

}
