using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEncrypt {
	/// <summary>
    ///   Event arguments supplied in OnError events of Smime related classes.
    /// </summary>

	public class SmimeErrorEventArgs : EventArgs
	{
		// Members
		internal string Charset = null;
		
		// Class data members
		internal int _ErrorCode = 0;
		internal string _Description = null;
		
		/// <summary>
		/// Fields are filled internally after construction. Both properties are read-only to
		/// handlers.
		/// </summary>
		public SmimeErrorEventArgs() : base () { }

		/// <summary>
    ///   The error code associated with the exception.
    /// </summary>
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}

		/// <summary>
    ///   A description of the error.
    /// </summary>
		public string Description {
			get {
				// Null if no description was set.
				return _Description;
			}
		}
		
	}
}
