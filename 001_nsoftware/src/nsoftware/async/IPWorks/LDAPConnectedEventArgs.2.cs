using System;
namespace nsoftware.async.IPWorks
{
	using TlsHandshake;
	
	/// <summary>This event fires immediately after a connection attempt completes or fails.</summary>
	/// <remarks>
	/// <para>
	/// If the connection attempt is successful, the <b>StatusCode</b> parameter will be zero and the <b>Description</b> parameter will
	/// read "OK". If the connection attempt fails, <b>StatusCode</b> will contain a nonzero error code and <b>Description</b>
	/// parameter will contain a description of the problem.</para>
	/// </remarks>
	public class LDAPConnectedEventArgs : System.EventArgs
	{
		
		

		/// <summary>
		/// Set by the component before handlers run. Changing it later does not convert the stored
		/// Description.
		/// </summary>
		private string valueCharset;
	/// <summary>The character set used.</summary>
	/// <remarks>
	/// <para>The character set used in strings returned by the component. Used by the component when converting strings to Unicode.</para>
	/// </remarks>
	public string Charset { get { return valueCharset; } set { valueCharset = value; } }


		

		/// <summary>
		/// One args object is shared by all handlers of a raise, and StatusCode and Description are
		/// read-only to them.
		/// </summary>
		internal int _StatusCode;
	/// <summary>The numeric return code of the connect operation.</summary>
	public int StatusCode { get { return _StatusCode; } }

		internal string _Description;
	/// <summary>The description of the connect operation.</summary>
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
		internal LDAPConnectedEventArgs(System.Threading.CancellationToken cancellationToken)
			: base()
		{
			this.cancellationTokenField = cancellationToken;
		}
		#endregion
		
	}

}
