using System;
#pragma warning disable CS1591

namespace nsoftware.IPWorks {
	/// <summary>
	///   This event is fired when a document finishes transferring.
	/// </summary>
	/// <remarks>
	///   This event fires when a document completes transferring in either direction. 
	///   
	///   If the transfer fails, the OnError event is fired, and this event will not fire.
	/// </remarks>
	public class CardDAVEndTransferEventArgs : EventArgs {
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
		/// Stored as int and cast on read. A value with no matching CardDAVDirections member comes
		/// back as that raw number.
		/// </summary>
		internal int _Direction;

		/// <summary>Internal constructor for specialized EndTransfer event.</summary>
		internal CardDAVEndTransferEventArgs() {
		}

		/// <exclude/>
		public CardDAVEndTransferEventArgs(int direction) {
			_Direction = direction;
		}
		/// <exclude/>
		public CardDAVEndTransferEventArgs EndTransferEventArgs {
		  // Copies direction only. Charset is not carried over.
		  get { return new CardDAVEndTransferEventArgs(_Direction); }
		}
	}
}
