using System;
namespace nsoftware.ZenviRio{

	/// <summary>
	/// The arguments to the <c>Status</c> event of the standalone Deposit class.
	/// </summary>
	public class DepositStatusEventArgs : EventArgs {
		
		/// <summary>
		/// The status message sent from the server. 
		/// </summary>
		public string Message{
			get{
				return _Message;
			}
		}
		
		/// <summary>
		/// Message is read-only to handlers and stays null until the component assigns the internal
		/// field.
		/// </summary>
		internal string Charset=null;
		
		internal string _Message=null;

		/// <summary>
		/// All constructor.
		/// </summary>
		public DepositStatusEventArgs(){}

	}
}
