using System;
#pragma warning disable CS1591

namespace nsoftware.IPWorks {
	/// <summary>
	///   Fired while a document transfers (delivers document).
	/// </summary>
	/// <remarks>
	///   When delivering (or receiving) a document, this event fires to report the document delivery progress. HTTP is a connectionless protocol and event only one Transfer event will ever fire.
	///   
	///   Direction indicates the direction of the transfer (i.e. up or down).  BytesTransferred indicates the total number of bytes transferred.  PercentDone indicates what percent of the document has been transferred.  If LocalFile has been specified, then Text will be empty. If no local file is specified, then the contents of Text will reflect the data that have been transferred. After this event is fired, a call to the DoEvents method must be made in order for the next Read or Write operation to succeed.
	/// </remarks>
	public class CardDAVTransferEventArgs : EventArgs {
		/// <summary>
		/// Set by the component when raising the event. The public constructor and the copy
		/// property leave it null.
		/// </summary>
		private String _charset;

		/// <summary>
		/// The character set used by the control. UTF-8 is used if no value is set. Other commonly used values include Windows-1252 and ISO-8859-1.
		/// </summary>
		public String Charset { get { return _charset; } set { _charset = value; } }

	  

		/// <summary>
		/// Specifies the direction of the transfer.
		/// </summary> 
		public CardDAVDirections Direction { get { return (CardDAVDirections) _Direction;} }

		/// <summary>
		/// The total number of bytes transferred.
		/// </summary> 
		public long BytesTransferred { get { return _BytesTransferred;} }

		/// <summary>
		/// The percent of the transfer that has completed.
		/// </summary> 
		public int PercentDone { get { return _PercentDone;} }

		/// <summary>
		/// The text that was transferred, if no file is specified.
		/// </summary> 
		public string Text { get { return Asn1Support.EncodingHelper.ToText(_TextB, _charset); } }
		/// <summary>
		/// Kept as bytes. Text decodes them with Charset on every read.
		/// </summary>
		internal byte[] _TextB;

		internal int _Direction;
		/// <summary>
		/// long, so counts above int.MaxValue (about 2 GB) do not overflow.
		/// </summary>
		internal long _BytesTransferred;
		/// <summary>
		/// A whole percentage. For 512 of 2048 bytes this is 25.
		/// </summary>
		internal int _PercentDone;

		/// <summary>Internal constructor for specialized Transfer event.</summary>
		internal CardDAVTransferEventArgs() {
		}

		/// <exclude/>
		public CardDAVTransferEventArgs(int direction, long bytesTransferred, int percentDone, byte[] text) {
			_Direction = direction;
			_BytesTransferred = bytesTransferred;
			_PercentDone = percentDone;
			// Stores the array reference, so the args and the caller share one buffer.
			this._TextB = text;
		}
		/// <exclude/>
		public CardDAVTransferEventArgs TransferEventArgs {
		  // The copy shares the same byte array and drops Charset, so its Text decodes with a null
		  // charset.
		  get { return new CardDAVTransferEventArgs(_Direction, _BytesTransferred, _PercentDone, _TextB); }
		}
	}
}
