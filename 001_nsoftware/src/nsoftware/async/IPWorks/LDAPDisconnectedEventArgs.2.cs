using System;
namespace nsoftware.async.IPWorks
{
	using TlsHandshake;
	
	/// <summary>This event fires when a connection is closed.</summary>
	public class LDAPDisconnectedEventArgs : System.EventArgs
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
		/// StatusCode and Description are read-only to handlers and shared by all of them within
		/// one raise.
		/// </summary>
		internal int _StatusCode;
	/// <summary>The numeric return code of the operation.</summary>
	public int StatusCode { get { return _StatusCode; } }

		internal string _Description;
	/// <summary>The description of the return code.</summary>
	public string Description { get { return _Description; } }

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
		internal LDAPDisconnectedEventArgs(System.Threading.CancellationToken cancellationToken)
			: base()
		{
			this.cancellationTokenField = cancellationToken;
		}
		#endregion
		
	}

}
