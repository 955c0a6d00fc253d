using System;
namespace nsoftware.async.IPWorks
{
	using TlsHandshake;
	
	/// <summary>
	/// This event provides detailed information about the interaction with the server.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This event is fired when an LDAP message is sent or received to and from the server.
	/// </para>
	/// </remarks>
	public class LDAPPITrailEventArgs : System.EventArgs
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
		/// An int rather than an enum, so values are compared as numbers.
		/// </summary>
		internal int _Direction;
	/// <summary>The direction of the data (0 = incoming; 1 = outgoing).</summary>
	public int Direction { get { return _Direction; } }

		internal string _Description;
	/// <summary>A text description of the request / response.</summary>
	public string Description { get { return _Description; } }

		internal string _Message;
	/// <summary>The message to/from the Directory server as ASCII text.</summary>
	public string Message { get { return _Message; } }

		#region IPWorks-internal



		private System.Threading.CancellationToken cancellationTokenField;
		/// <summary>This provides access to the CancellationToken that was provided by the call that caused this event.</summary>
		public System.Threading.CancellationToken CancellationToken
		{
			get { return cancellationTokenField; }
		}

		/// <summary>
		/// Only the component constructs these, and it fills the internal fields right after
		/// construction, once per traced message.
		/// </summary>
		internal LDAPPITrailEventArgs(System.Threading.CancellationToken cancellationToken)
			: base()
		{
			this.cancellationTokenField = cancellationToken;
		}
		#endregion
		
	}

}
