using System;
#pragma warning disable CS1591

namespace nsoftware.IPWorks {
	/// <summary>
	///   This event is fired when a document starts transferring (after the headers).
	/// </summary>
	/// <remarks>
	///   This event fires when a document starts transferring in either direction. 
	///   
	///   Assuming the transfer initiates correctly, the OnTransfer event will follow and indicate the document transfer progress.
	/// </remarks>
	public class CardDAVStartTransferEventArgs : EventArgs {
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
		/// The direction of the transfer.
		/// </summary> 
		public CardDAVDirections Direction { get { return (CardDAVDirections) _Direction;} }

		/// <summary>
		/// Stored as int and cast on read. A value with no matching CardDAVDirections member comes
		/// back as that raw number.
		/// </summary>
		internal int _Direction;

		/// <summary>Internal constructor for specialized StartTransfer event.</summary>
		internal CardDAVStartTransferEventArgs() {
		}

		/// <exclude/>
		public CardDAVStartTransferEventArgs(int direction) {
			_Direction = direction;
		}
		/// <exclude/>
		public CardDAVStartTransferEventArgs StartTransferEventArgs {
		  // Copies direction only. Charset is not carried over.
		  get { return new CardDAVStartTransferEventArgs(_Direction); }
		}
	}
}
