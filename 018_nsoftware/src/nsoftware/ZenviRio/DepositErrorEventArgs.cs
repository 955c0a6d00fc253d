using System;
namespace nsoftware.ZenviRio{

	/// <summary>
	/// The arguments to the <c>Error</c> event of the standalone Deposit class.
	/// </summary>
	public class DepositErrorEventArgs : EventArgs {
		
		/// <summary>
		/// The error code received from the server.
		/// </summary>
		public int ErrorCode{
			get{
				return _ErrorCode;
			}
		}
		
		/// <summary>
		/// The expanded description for the error.
		/// </summary>
		public string Description{
			get{
				return _Description;
			}
		}
		
		internal string Charset=null;
		
		/// <summary>
		/// Both values are read-only to handlers and stay 0 and null until the component fills
		/// these internal fields.
		/// </summary>
		internal int _ErrorCode=0;
		internal string _Description=null;

		/// <summary>
		/// All constructor.
		/// </summary>
		public DepositErrorEventArgs(){}

	}
}
