using System;
namespace nsoftware.async.IPWorks
{
	using TlsHandshake;
	
	/// <summary>Fired to indicate changes in the connection state.</summary>
	/// <remarks>
	/// <para>
	/// The <b>ConnectionEvent</b> parameter will contain "Connected", "Connecting", or "Disconnected" as appropriate.</para>
	/// </remarks>
	public class LDAPConnectionStatusEventArgs : System.EventArgs
	{
		
		

		/// <summary>
		/// Set by the component before handlers run. Reassigning it does not alter the stored
		/// strings.
		/// </summary>
		private string valueCharset;
	/// <summary>The character set used.</summary>
	/// <remarks>
	/// <para>The character set used in strings returned by the component. Used by the component when converting strings to Unicode.</para>
	/// </remarks>
	public string Charset { get { return valueCharset; } set { valueCharset = value; } }


		

		/// <summary>
		/// A plain string, not an enum, so code comparing it must match the exact text.
		/// </summary>
		internal string _ConnectionEvent;
	/// <summary>A description of the status event.</summary>
	public string ConnectionEvent { get { return _ConnectionEvent; } }

		internal int _StatusCode;
	/// <summary>The numeric status code from the server.</summary>
	public int StatusCode { get { return _StatusCode; } }

		internal string _Description;
	/// <summary>The text description of the status code.</summary>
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
		internal LDAPConnectionStatusEventArgs(System.Threading.CancellationToken cancellationToken)
			: base()
		{
			this.cancellationTokenField = cancellationToken;
		}
		#endregion
		
	}

}
