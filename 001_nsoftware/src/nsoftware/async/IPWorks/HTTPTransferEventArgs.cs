using System;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Common;
namespace nsoftware.@async.IPWorks {
	/// <summary>The event data for the HTTPTransfer event.</summary>
	///
	/// <remarks>
	/// This event is fired while a document transfers.
	/// 
	/// The total size of the data being transferred is given in
	/// <i>Total</i>.  Note, however, that the total size might be
	/// -1 if unknown.
	/// 
	/// <i>PercentDone</i> gives the current percentage of the document that
	/// has been transferred.  <i>BytesTransferred</i> gives the actual number
	/// of bytes transferred. 
	/// 
	/// If a text based response is required (rarely), <i>Text</i> may be used.
	/// </remarks>
  public  class HTTPTransferEventArgs : AsyncEventArgs {
		/// <summary>
		/// Charset controls how Text decodes TextB, so both must describe the same chunk.
		/// </summary>
		internal String Charset;
		internal int _Direction = 0;
		/// <summary>
		/// Held as long so that counts above 2,147,483,647 bytes do not overflow, as an int would.
		/// </summary>
		internal long _BytesTransferred = 0;
		/// <summary>
		/// Stays 0 for chunked transfers, so progress displays should fall back to BytesTransferred
		/// there.
		/// </summary>
		internal int _PercentDone = 0;
		/// <summary>
		/// Raw bytes of the received data. Text decodes them again on each read, so cache the
		/// string if it is read often.
		/// </summary>
		internal byte[] _TextB = null;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification="Event arg object requires properties to be settable.")]
		public HTTPTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

		/// <summary>0 (sending), or 1 (receiving).</summary>
		///
		/// <remarks>
		/// This is the direction of the transfer.
		/// </remarks>
		public int Direction { get { return _Direction; } }

		/// <summary>The total number of bytes transferred.</summary>
		///
		/// <remarks>
		/// This is the total number of bytes transferred.
		/// </remarks>
		public long BytesTransferred { get { return _BytesTransferred; } }

		/// <summary>The percent of the transfer that has completed.</summary>
		///
		/// <remarks>
		/// This is the percent of the document which has
		/// been transferred.  It can be used to effectively
		/// present the user with a progress indicator.
		/// 
		/// PercentDone always returns 0 for chunked transfers.
		/// </remarks>
		public int PercentDone { get { return _PercentDone; } }

		/// <summary>The document text received.</summary>
		///
		/// <remarks>
		/// The text received.  This parameter is
		/// only accurate for transfer of text-based
		/// documents such as HTML.
		/// </remarks>
		public byte[] TextB { get { return _TextB; } }

		/// <summary>The document text received.</summary>
		///
		/// <remarks>
		/// The text received.  This parameter is
		/// only accurate for transfer of text-based
		/// documents such as HTML.
		/// </remarks>
		public String Text { get { return TextCodec.DecodeText(TextB, Charset); } }
	}
}
