using System;
namespace nsoftware.async.IPWorks
{
	using TlsHandshake;
	
	/// <summary>Information about errors during data delivery.</summary>
	/// <remarks>
	/// <para>
	/// The <b>Error</b> event is fired in case of exceptional conditions during the operation of the component.</para>
	/// </remarks>
	public class LDAPErrorEventArgs : System.EventArgs
	{
		
		

		/// <summary>
		/// FireError sets Charset. ReportEventError does not, so for handler failures it stays
		/// null.
		/// </summary>
		private string valueCharset;
	/// <summary>The character set used.</summary>
	/// <remarks>
	/// <para>The character set used in strings returned by the component. Used by the component when converting strings to Unicode.</para>
	/// </remarks>
	public string Charset { get { return valueCharset; } set { valueCharset = value; } }


		

		/// <summary>
		/// ErrorCode and Description are read-only to handlers.
		/// </summary>
		internal int _ErrorCode;
	/// <summary>The code associated with the error.</summary>
	public int ErrorCode { get { return _ErrorCode; } }

		internal string _Description;
	/// <summary>A text description of the error.</summary>
	public string Description { get { return _Description; } }

		#region IPWorks-internal



		private System.Threading.CancellationToken cancellationTokenField;
		/// <summary>This provides access to the CancellationToken that was provided by the call that caused this event.</summary>
		public System.Threading.CancellationToken CancellationToken
		{
			get { return cancellationTokenField; }
		}

		/// <summary>
		/// Built both by FireError and by ReportEventError. Both fill ErrorCode and Description
		/// before any handler runs.
		/// </summary>
		internal LDAPErrorEventArgs(System.Threading.CancellationToken cancellationToken)
			: base()
		{
			this.cancellationTokenField = cancellationToken;
		}
		#endregion
		
	}

}
