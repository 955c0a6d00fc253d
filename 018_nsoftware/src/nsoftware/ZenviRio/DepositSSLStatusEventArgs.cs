using System;
namespace nsoftware.ZenviRio{

	/// <summary>
	/// The arguments to the <c>SSLStatus</c> event of the standalone Deposit class.
	/// </summary>
	public class DepositSSLStatusEventArgs : EventArgs {
		
		/// <summary>
		/// A message received from the SSL sub-system.
		/// </summary>
		public string Message{
			get{
				return _Message;
			}
		}
		
		/// <summary>
		/// Message is read-only to handlers and stays null until the component sets this internal
		/// field.
		/// </summary>
		internal string Charset=null;
		
		internal string _Message=null;

		/// <summary>
		/// All constructor.
		/// </summary>
		public DepositSSLStatusEventArgs(){}

	}
}
