using System;
namespace nsoftware.ZenviRio{

	/// <summary>
	/// The arguments to the <c>Warning</c> event of the standalone Deposit class.
	/// </summary>
	public class DepositWarningEventArgs : EventArgs {
		
		/// <summary>
		/// A code the indicates what the warning is about.
		/// </summary>
		public int Code{
			get{
				return _Code;
			}
		}
		
		/// <summary>
		/// A short description of the warning received from the SSL sub-system.
		/// </summary>
		public string Description{
			get{
				return _Description;
			}
		}
		
		internal string Charset=null;
	
		/// <summary>
		/// Code and Description are read-only to handlers and default to 0 and null until the
		/// component fills them.
		/// </summary>
		internal int _Code=0;
		
		internal string _Description=null;

		/// <summary>
		/// All constructor.
		/// </summary>
		public DepositWarningEventArgs(){}

	}
}
