using System;

namespace nsoftware.@async.IPWorksEncrypt {
	/// <summary>
	/// 	Provides data for an error event.
	/// </summary>
	/// <remarks>
	/// 	The ErrorCode and Description parameters indicate the error that occurred.
	/// </remarks>
	public class TripleDESErrorEventArgs : EventArgs {

		internal string Charset = null;
		
		/// <summary>
		/// Handlers can only read these fields, through ErrorCode and Description. A
		/// default-constructed instance reports code 0 and a null description.
		/// </summary>
		internal int _ErrorCode = 0;
		internal string _Description = null;
        
        /// <summary>
		/// 	Initializes a new instance of the <see cref="TripleDESErrorEventArgs"/> class with default parameters.
		/// </summary>
        public TripleDESErrorEventArgs() {
		}
    
		/// <summary>
		/// 	The error code describing the error that occurred.
		/// </summary>
		public int ErrorCode {
			get {
				return this._ErrorCode;
			}
		}
		/// <summary>
		/// 	A string describing the error that occurred.
		/// </summary>
		public string Description {
			get {
				return this._Description;
			}
		}
	}
}
